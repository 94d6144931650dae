/*
 * Turns a set of stat buffs on for the owner when fired, and later takes them off. With a zero
 * active time it works as a toggle, and each shot flips it on or off. With a positive active time
 * a shot starts a timer that Update counts down; Deactivate then stamps LastShootTime. While the
 * timer runs, ReloadingTime reports the time left, so ShootingAvailable stays false until that
 * reaches zero and the inherited reload is also zero. RestoreState rebuilds a running timer for a
 * given owner without restarting it.
 */
using System.Linq;
using UnityEngine;

public class Ability : Weapon
{
    [Space(20)]
    protected float activeTime = 0;
    public AbilityTypeEnum AbilityType;
    /// <summary>
    /// The toggle case comes only from the duration: with no ActiveTime characteristic, activeTime
    /// stays 0.
    /// </summary>
    public override bool IsToggle { get { return activeTime == 0; } }
    public bool active { get; protected set; }
    public AudioClip activateSound, deactivateSound;
    [System.Serializable]
    public class Buff
    {
        public CharacteristicsEnum stat;
        public bool isMultiplier;
        public float value;
    }
    public Ability.Buff[] buffs;
    protected float power = 10.0f;
    public float LastActivateTime { get; protected set; }

    protected BaseNetworkPlayer owner;
    protected float currentActiveCounter;
    protected bool Destroyed;

    public override bool UseBarrage { get { return true; } }

    public override bool IsRequireMainMode
    {
        get { return false; }
    }

    public override bool IsRequireRotation()
    {
        return false;
    }

    public override bool IsRequireAngles()
    {
        return false;
    }

    public override void Init(int angleDefault, BaseEquipmentController eq, MountPoint mountPoint = null)
    {
        base.Init(angleDefault, eq);

        if (CachedCharacteristics.ContainsKey(CharacteristicsEnum.ActiveTime))
        {
            // The stored characteristic is in tenths of a second, so 50 gives a 5 second active
            // period.
            activeTime = CachedCharacteristics[CharacteristicsEnum.ActiveTime] / 10f;
        }
        if (CachedCharacteristics.ContainsKey(CharacteristicsEnum.ActivePower))
        {
            power = CachedCharacteristics[CharacteristicsEnum.ActivePower];
        }
        LastShootTime = -9999;
        currentActiveCounter = 0;
    }

    public override void Shoot(BaseNetworkPlayer owner)
    {
        this.owner = owner;
        base.Shoot(owner);

        // A timed ability ignores shots while it is active; only the timer in Update ends it.
        if (IsToggle)
        {
            if (!active)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        } else
        {
            if (!active)
            {
                Activate();
            }
        }
    }

    public override bool ShootingAvailable
    {
        get { return ReloadingTime == 0; }
    }

    public virtual float ActiveTime
    {
        get
        {
            // Seconds left in the active period. Activated at t=10 with activeTime 5, it gives 3
            // at t=12 and 0 from t=15 on; with activeTime 0 it is always 0.
            return Mathf.Clamp(LastActivateTime + activeTime - Time.time, 0, activeTime);
        }
    }
    public virtual float ActiveState
    {
        get
        {
            if (IsToggle) return active ? 1 : 0;
            // Fraction of the period left: 1 just after activation, falling to 0 at the end.
            return activeTime > 0 ? Mathf.Clamp(ActiveTime / activeTime, 0, 1) : 0;
        }
    }
    public override float ReloadingTime
    {
        get
        {
            // The remaining active time is reported as reload time, so the ability can't be fired
            // again until it has run out.
            if (ActiveTime != 0) return ActiveTime;
            return base.ReloadingTime;
        }
    }

    protected override void Update()
    {
        if (!init) return;

        // Owner death triggers Destroy once, and the Destroyed flag keeps later frames from
        // repeating it.
        if (owner != null && !Destroyed && !owner.isLife) Destroy();

        if (!IsToggle && active)
        {
            // Accumulates active seconds for subclasses that act at intervals; only Init resets it
            // here.
            currentActiveCounter += Time.deltaTime;
            if (ActiveTime == 0)
            {
                Deactivate();
            }
        }
    }

    protected virtual void Activate(bool startTimer = true)
    {
        Debug.Log("Ability " + name + " on " + owner.name + " activated");

        active = true;
        // Passing startTimer false keeps a LastActivateTime restored from elsewhere, so the
        // remaining time carries on instead of restarting.
        if (startTimer && activeTime != 0)
        {
            LastActivateTime = Time.time;
        }

        if (buffs.Length > 0)
        {
            foreach (var buff in buffs)
            {
                // Each buff added here is removed with the same stat, value and mode in
                // Deactivate, so the two lists must stay in step.
                owner.equipmentController.buffController.AddBuff(buff.stat, buff.value, buff.isMultiplier);
            }
        }

        if (activateSound && owner.isMe) SoundManager.Instance.PlayOneSound(activateSound);
    }

    protected virtual void Deactivate()
    {
        // Without a living owner only the flag is cleared; no buffs are removed and no sound
        // plays.
        if (owner == null || !owner.isLife)
        {
            active = false;
            return;
        }

        Debug.Log("Ability " + name + " on " + owner.name + " deactivated");

        if (activeTime != 0)
        {
            // Only timed abilities stamp the shot time here, at the end of their active period.
            LastShootTime = Time.time;
        }
        active = false;
        if (buffs.Length > 0)
        {
            foreach (var buff in buffs)
            {
                owner.equipmentController.buffController.RemoveBuff(buff.stat, buff.value, buff.isMultiplier);
            }
        }
        if (deactivateSound && owner.isMe) SoundManager.Instance.PlayOneSound(deactivateSound);

    }

    public void RestoreState(float lastAbilityActiveTime, BaseNetworkPlayer currentNetworkPlayer)
    {
        owner = currentNetworkPlayer;
        LastActivateTime = lastAbilityActiveTime;
        // For a toggle ActiveTime is always 0, so restoring never reactivates it.
        if (ActiveTime > 0)
        {
            Activate(false);
        }
    }

    public override float GetBaseDPS()
    {
        return 0;
    }

    protected virtual void Destroy()
    {
        Debug.Log("Ability DESTROY!");
        Destroyed = true;
        // Destroyed is set before Deactivate, so the check in Update cannot call Destroy a second
        // time.
        Deactivate();
    }

    public override СharacteristicsInfo[] GetCharacteristicsForShop()
    {
        // Multiplier buffs are shown as percentages: a value of 0.25 is listed as 25.
        return base.GetCharacteristicsForShop().Concat(
            buffs.Select(
                x => new СharacteristicsInfo(x.stat, x.isMultiplier ? (int)(x.value * 100) : (int)x.value, x.isMultiplier)
            )
        ).ToArray();
    }
}
