/*
 * A pooled cannon shell whose Init sets it flying at a launch pitch and whose Update then arcs it
 * downward each frame until its lifetime runs out. Init marks it Activated before the base setup,
 * and OnDespawn clears init and stop so a reused shell stays idle until the next Init.
 */
using System;
using UnityEngine;

public class CannonBullet : BaseBullet, IPoolObject
{
    public override void Init(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime = 20f)
    {
        Activated = true;

        base.Init(owner, weapon, speed, damage, angle, liveTime);

        // A negative x Euler angle tilts the nose up, so a positive startAngle launches the shell
        // upward.
        transform.localRotation = Quaternion.Euler(-startAngle, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
    }

    public override void Init(BaseNetworkPlayer owner, Equipment weapon, float speed, float damage, float angle, float liveTime = 20, float baseDamageMult = 1, float critDamageMult = 1, float flameChance = 0, float submersionChance = 0)
    {
        Activated = true;

        base.Init(owner, weapon, speed, damage, angle, liveTime, baseDamageMult, critDamageMult, flameChance, submersionChance);

        transform.localRotation = Quaternion.Euler(-startAngle, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
    }

    protected override void Update()
    {
        if (!init)
            return;

        if (BattleManager.ExitInProgress) return;

        base.Update();

        leftLiveTime -= Time.deltaTime;

        if (leftLiveTime <= 0)
        {
            gameObject.Despawn();
        }

        // When stop is set the shell freezes in place while its lifetime still counts down.
        if (stop)
            return;

        Vector3 tmpRot = transform.localRotation.eulerAngles;

        // Unity reports an upward tilt of 10 degrees as 350, so adding to it moves toward 360,
        // meaning level, and past that the nose points down.
        double pitch = tmpRot.x;

        // Each frame the pitch drops by atan(SHELL_DROP * dt / Speed) degrees, bending the path down;
        // faster shells drop less. Speed 300 at dt 0.02 gives about 0.115 degrees.
        pitch += Math.Atan(MainCannon.SHELL_DROP * Time.deltaTime/ Speed) / Math.PI * 180;

        // The step uses the forward vector from the previous frame's pitch, and the new pitch
        // takes effect on the next frame.
        transform.SetPositionAndRotation(transform.position + transform.forward * (Speed * Time.deltaTime),  Quaternion.Euler((float)pitch, tmpRot.y, tmpRot.z));
    }

    public void OnSpawn()
    {
        
    }

    public void OnDespawn()
    {
        init = false;
        stop = false;
    }
}
