/*
 * Turns each frame's movement of a shell into a hit test; subclasses do the moving. One of the
 * Init overloads must run first, because Setup fills every damage value, clears the stop flags and
 * marks the start of the first swept segment. A pooled object reused without Init keeps its last
 * shot's state. Update sweeps from the last position to the current one and acts on the first hit
 * it accepts, through HitShip or HitWater. Both show a pooled effect and despawn the object.
 */
using UnityEngine;

/// <summary>
/// A pooled shell or torpedo in flight. Each frame it checks the path flown since the last frame:
/// an enemy ship takes the damage (dealt by the shooter's client, which credits the shooter), and
/// water or land ends the flight. CannonBullet and TorpedoBullet do the flying.
/// </summary>
public abstract class BaseBullet : MonoBehaviour
{
    [Header("Effects")]
    public GameObject[] shipHitEffects;
    public GameObject[] waterHitEffects;
    /// <summary>
    /// The height above the water's hit point at which the splash spawns.
    /// </summary>
    public float waterHitOffset;
    public GameObject deattachableTrail;

    /// <summary>
    /// Layers the flight stops on: ships, land and, for shells, the water.
    /// </summary>
    public LayerMask hitLayers = ~0;

    public BaseNetworkPlayer Owner { get; protected set; }
    public bool Activated;

    protected Equipment weapon;
    protected float Speed;
    protected float damage;
    protected float startAngle;
    protected float leftLiveTime;
    protected float baseDamageMult = 1f;
    protected float critDamageMult = 1f;
    protected float flameChance;
    protected float submersionChance;

    protected bool init;
    /// <summary>
    /// Set by the first hit, so any frames before the despawn takes effect test nothing more.
    /// </summary>
    protected bool stop;
    protected bool forcedDeath;

    /// <summary>
    /// The end of the last tested segment. Setup sets it to the spawn point so a reused object
    /// never sweeps from where it last died.
    /// </summary>
    private Vector3 lastPosition;

    public virtual void Init(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime = 10)
    {
        // The short form keeps both multipliers at 1 and both chances at 0. Random.value is never
        // below 0, so such a shot never sets fire or submerges.
        Setup(owner, weapon, speed, damage, angle, liveTime, 1f, 1f, 0f, 0f);
    }

    public virtual void Init(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime, float baseDamageMult, float critDamageMult, float flameChance, float submersionChance)
    {
        Setup(owner, weapon, speed, damage, angle, liveTime, baseDamageMult, critDamageMult, flameChance, submersionChance);
    }

    private void Setup(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime, float baseDamageMult, float critDamageMult, float flameChance, float submersionChance)
    {
        Owner = owner;
        this.weapon = weapon;
        Speed = speed;
        this.damage = damage;
        startAngle = angle;
        leftLiveTime = liveTime;
        this.baseDamageMult = baseDamageMult;
        this.critDamageMult = critDamageMult;
        this.flameChance = flameChance;
        this.submersionChance = submersionChance;

        lastPosition = transform.position;
        init = true;
        stop = false;
        forcedDeath = false;
    }

    protected virtual void Update()
    {
        if (!init)
            return;

        // After a lost connection every shell in the air is dropped.
        if (NetworkObjectManager.instance != null && NetworkObjectManager.instance.destroyAllBulletsOnUpdate)
        {
            forcedDeath = true;
            gameObject.Despawn();
            return;
        }

        if (stop)
            return;

        Vector3 from = lastPosition;
        lastPosition = transform.position;
        Vector3 path = lastPosition - from;
        // No movement since the last frame leaves nothing to test, as on the first frame after
        // Setup if the object has not moved yet.
        if (path == Vector3.zero)
            return;

        foreach (var hit in Physics.RaycastAll(from, path, path.magnitude, hitLayers))
        {
            // Any collider with no BaseNetworkPlayer above it, such as water or land, goes to
            // HitWater.
            var target = hit.collider.GetComponentInParent<BaseNetworkPlayer>();
            if (target != null)
            {
                // The shooter's own hull, and wrecks, let the shell through.
                if (target == Owner || !target.isLife)
                    continue;
                HitShip(target, hit);
            }
            else
            {
                HitWater(hit);
            }
            // Only one hit is handled per frame; the rest of the array is ignored.
            return;
        }
    }

    protected virtual void HitShip(BaseNetworkPlayer target, RaycastHit hit)
    {
        stop = true;
        // The effect's offset is taken from the hit object's origin, and the effect is parented to
        // that object, so it stays on the ship.
        HitEffect(hit.transform, shipHitEffects, hit.point - hit.transform.position, true);

        // Every client shows the effect and despawns the shell. Damage, dots and events come only
        // from the client that owns the shooter, and only against an enemy team.
        if (Owner != null && Owner.photonView.isMine && target.isEnemy(Owner.Team))
        {
            bool critical = target.IsCriticalPoint(hit.point);
            // For example, damage 40 with critDamageMult 1.25 gives 50 on a critical point; with
            // baseDamageMult 1 it gives 40 elsewhere.
            int dealt = Mathf.RoundToInt(damage * (critical ? critDamageMult : baseDamageMult));
            RaiseHitEvents(target, dealt, critical);

            // The damage goes in as a negative amount, along with the shooter and weapon.
            target.AddSubHp(-dealt, Owner, weapon);

            // Fire and submersion are rolled separately, so one hit can start both.
            if (Random.value < flameChance)
                target.AddDot(Owner, BaseNetworkPlayer.DotStatus.fire);
            if (Random.value < submersionChance)
                target.AddDot(Owner, BaseNetworkPlayer.DotStatus.submersion);
        }

        gameObject.Despawn();
    }

    protected virtual void HitWater(RaycastHit hit)
    {
        stop = true;
        // Moving to the hit point first puts the splash on the surface, not wherever the shell got
        // to this frame.
        transform.position = hit.point;
        HitEffect(transform, waterHitEffects, Vector3.up * waterHitOffset, false);
        gameObject.Despawn();
    }

    private void RaiseHitEvents(BaseNetworkPlayer target, int dealt, bool critical)
    {
        // A hit by the local player shows the damage count on the target's decal and raises
        // LocalPlayerHit. A bot's hit raises BotHit, and other shooters raise nothing. shipId
        // falls back to an empty string when the shooter has no current ship.
        if (Owner.isMe)
        {
            var decal = HudManager.Instance.getPlayerDecal(target);
            if (decal != null) decal.ShowDamageCount();
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerHit, new SignalHitParams
            {
                weaponType = weapon.equipmentType,
                weaponId = weapon.id,
                damage = dealt,
                isEnemy = true,
                targetLvl = target.Level,
                targetType = target.CurrentShip.classType,
                shipId = Owner.CurrentShip != null ? Owner.CurrentShip.id : string.Empty,
                targetElo = target.GetElo(),
                targetMaxHP = target.MaxHp,
                isCritical = critical
            });
        }
        else if (Owner.isBot())
        {
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.BotHit, new SignalBotHitParams
            {
                BotElo = Owner.GetElo(),
                targetElo = target.GetElo(),
                damage = dealt,
                targetMaxHP = target.MaxHp
            });
        }
    }

    /// <summary>
    /// Shows one of the effects, picked at random, at the point; on a ship it moves with the ship.
    /// </summary>
    protected void HitEffect(Transform at, GameObject[] effects, Vector3 offset, bool onShip)
    {
        if (effects == null || effects.Length == 0)
            return;
        // Random.Range with ints leaves out the upper bound, so three effects give index 0, 1 or
        // 2.
        var effect = effects[Random.Range(0, effects.Length)];
        // An empty slot in the array shows nothing rather than failing.
        if (effect != null)
            QuickPool.PoolsManager.Spawn(effect, at.position + offset, Quaternion.identity, onShip ? at : null);
    }
}
