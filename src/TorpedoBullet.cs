/*
 * A pooled torpedo: Init turns it by the firing angle and asks TorpedosDecalManager for a marker
 * decal in the ally or enemy color. Update moves it forward and lets it drop until it is below y
 * -1. When its lifetime ends, it shows a water hit effect unless forcedDeath is set, then
 * despawns. OnDespawn resets the motion state and despawns the decal.
 */
using UnityEngine;

public class TorpedoBullet : BaseBullet, IPoolObject
{
    private float LiveTime { get; set; }

    protected GameObject decalObject;

    public override void Init(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime = 10)
    {
        base.Init(owner, weapon, speed, damage, angle, liveTime);

        // Pitch and roll are zeroed, and angle is added to the current yaw.
        transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y + angle, 0);

        // The color depends on whether the owner is an enemy of the local player's team.
        decalObject = SingletonObject<TorpedosDecalManager>.Instance.CreateDecal(this, owner.isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team) ? SingletonObject<HudManager>.Instance.enemyTorpedoColor : SingletonObject<HudManager>.Instance.alliesTorpedoColor);
    }

    private float vSpeed  = 0;

    protected override void Update()
    {
        if (!init)
            return;

        base.Update();

        leftLiveTime -= Time.deltaTime;

        LiveTime += Time.deltaTime;

        if (leftLiveTime <= 0)
        {
            if(!forcedDeath)
                HitEffect(transform, shipHitEffects, Vector3.up * waterHitOffset, false);

            gameObject.Despawn();
        }

        // Activated becomes true only from the first Update after Init onward.
        Activated = true;

        if (stop)
            return;

        Vector3 tmpPos = transform.position + transform.forward * Speed * Time.deltaTime;

        if (transform.position.y > -1)
        {
            // This acts like gravity at 49 units/s²: after 0.5 s, vSpeed is 24.5. Once y drops to
            // -1 or below, the drop stops and the torpedo runs level.
            vSpeed += 1f * 49 * Time.deltaTime; // ускорение
            tmpPos -= transform.up * vSpeed * Time.deltaTime;
        }

        transform.position = tmpPos;

    }

    public void OnSpawn()
    {

    }

    public void OnDespawn()
    {
        init = false;
        stop = false;

        // With vSpeed cleared, a reused torpedo starts its dive from rest.
        vSpeed = 0;

        LiveTime = 0;

        if (decalObject != null)
        {
            decalObject.Despawn();
        }
    }
}
