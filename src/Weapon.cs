/*
 * Base class for mounted weapons. Init caches upgraded characteristic values, and the reload
 * properties and Update read that cache, so Init must run before them. Start collects the fire
 * points. Update turns the weapon toward targetAngle each frame at the cached rotation speed.
 * Reload state comes only from LastShootTime, which Shoot stamps. Subclasses override the virtual
 * flags, Shoot and Launch.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public abstract class Weapon : Equipment, IСharacteristicsItem
{
    [Space(10)]
    public string descriptionTerm = string.Empty;

    /// <summary>
    /// Defaults per weapon. ReloadTime and RotationSpeed are in tenths, so 30 means 3 seconds and
    /// 1000 means 100 degrees per second.
    /// </summary>
    public СharacteristicsInfo[] baseСharacteristics = new[]
    {
        new СharacteristicsInfo(CharacteristicsEnum.FiringRange, 1000),
        new СharacteristicsInfo(CharacteristicsEnum.Dispersion, 300),
        new СharacteristicsInfo(CharacteristicsEnum.ReloadTime, 30),
        new СharacteristicsInfo(CharacteristicsEnum.RotationSpeed, 1000),
        new СharacteristicsInfo(CharacteristicsEnum.ShellDamage, 100),
    };

    public int barrels = 1;
    public UpgradeItem upgrade;
    public bool splitAlpha;

    public virtual bool UseBarrage => false;
    public virtual bool IsRequireMainMode => true;
    public virtual bool IsRequireSelection => false;

    public virtual bool IsToggle => false;

    public InventoryInfoItem OwnerInfoItem { get; set; }
    public InventoryInfoItem MyInfoItem { get; set; }

    public СharacteristicsInfo[] BaseСharacteristics
    {
        get
        {
            return baseСharacteristics;
        }

        set
        {
            baseСharacteristics = value;
        }
    }

    public int GetBaseValueСharacteristics(CharacteristicsEnum type)
    {
        // Uses the first entry of the requested type and returns 0 if the type is absent.
        var item = BaseСharacteristics.FirstOrDefault(t => t.type == type);
        return item != null ? item.value : 0;
    }

    public float GetValueСharacteristics(CharacteristicsEnum type, InventoryInfoItem itemInfo = null, UpgradeItem upgrade = null, int levelDelta = 0)
    {
        // The result is base × (1 + summed upgrade fractions). For example, base 100 with 0.15
        // from the embedded item and 0.10 from the ship gives 125.
        int baseValue = GetBaseValueСharacteristics(type);

        float upgradeValue = 0;

        var currentShipItem = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
        if (currentShipItem != null)
        {
            var embeddedItem = currentShipItem.GetInsideItem(this);
            if (embeddedItem != null)
            {
                upgradeValue = SingletonObject<InventoryManager>.Instance.GetUpgradeValueFromInventoryItem(embeddedItem, type);
            }
        }
        // The ship-level share is always added, even when the current ship has no entry for this
        // weapon. The upgrade and levelDelta arguments only affect this share.
        upgradeValue += SingletonObject<InventoryManager>.Instance.GetUpgradeValueFromShip(SingletonObject<InventoryManager>.Instance.GetCurrentShip(), type, upgrade, levelDelta);

        return (1f * baseValue) * (1 + upgradeValue);
    }

    public float LastShootTime { get; set; }
    public Dictionary<CharacteristicsEnum, float> CachedCharacteristics { get; protected set; }

    protected BaseEquipmentController ownerEquipmentController { get; private set; }
    public MountPoint mountPoint { get; private set; }
    protected List<Transform> firepoints = null;
    private float skipTimer = 0;

    protected Weapon() { }

    protected virtual void Start()
    {
        firepoints = new List<Transform>();

        //filter all firepoints
        Transform[] allChildren = this.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            // A child counts as a fire point by either its name or its tag.
            if (child.name == "FirePoint" || child.tag == "FirePoint")
                firepoints.Add(child);
        }
        //if there is no firepoints - shoot from the center
        if (firepoints.Count == 0)
            firepoints.Add(this.transform);
    }

    public virtual void Init(int angleDefault, BaseEquipmentController eq, MountPoint mountPoint = null)
    {
        this.mountPoint = mountPoint;
        // A far-past shot time makes the weapon start fully reloaded.
        LastShootTime = -9999.0f;
        base.Init(angleDefault);
        ownerEquipmentController = eq;
        // The cache is filled once per Init, so upgrade changes show only after the next Init. A
        // characteristic type listed twice makes Dictionary.Add throw.
        CachedCharacteristics = new Dictionary<CharacteristicsEnum, float>();
        foreach (СharacteristicsInfo info in baseСharacteristics)
        {
            CachedCharacteristics.Add(info.type, GetValueСharacteristics(info.type, MyInfoItem));
        }
    }

    public float AngleCenterOfZone()
    {
        // Returns the smallest angular distance from the current local yaw to any zone centre,
        // rounded up. It returns 90 without a mount point or zones, and 999 for an empty zone
        // list.
        float result = 999;
        if (mountPoint == null || mountPoint.AvailableZones == null) return 90;

        foreach (MountPoint.IntPair pair in mountPoint.AvailableZones)
        {
            if (pair.angleMin > pair.angleMax)
            {
                // A wrapping zone such as 300..60 becomes -60..60, with centre 0. The change is
                // written into the zone itself, so later calls find it already unwrapped. With yaw
                // 350 the delta 350 wraps to -10, giving 10.
                pair.angleMin -= 360;
            }
            float difference = Mathf.Abs(pair.angleMax - pair.angleMin);
            float center = (difference / 2) + pair.angleMin;
            float currentDelta = this.transform.localRotation.eulerAngles.y - center;
            if (currentDelta > 180)
            {
                currentDelta -= 360;
            }

            if (currentDelta < -180)
            {
                currentDelta += 360;
            }

            currentDelta = Mathf.Abs(currentDelta);

            if (result > currentDelta)
            {
                result = currentDelta;
            }
        }
        return Mathf.Ceil(result);
    }

    public bool CheckCurrentSide()
    {
        // True when the target angle lies within 90 degrees of the nearest zone centre. It is
        // false without a mount point or zones.
        var result = 999.0f;
        if (mountPoint == null || mountPoint.AvailableZones == null) return false;
        foreach (MountPoint.IntPair pair in mountPoint.AvailableZones)
        {
            if (pair.angleMin > pair.angleMax)
            {
                pair.angleMin -= 360;
            }

            var difference = Mathf.Abs(pair.angleMax - pair.angleMin);
            var center = (difference / 2f) + pair.angleMin;
            var currentDelta = center - GetTargetAngle();


            if (currentDelta > 180)
            {
                currentDelta -= 360;
            }

            if (currentDelta < -180)
            {
                currentDelta += 360;
            }

            currentDelta = Mathf.Abs(currentDelta);

            if (result > currentDelta)
            {
                result = currentDelta;
            }

        }

        return result < 90;
    }

    public virtual float ReloadingTime
    {
        get
        {
            if (IsToggle) return 0f;

            // Remaining reload seconds. With ReloadTime 30 (3 s), a shot at 10.0 and time now
            // 11.2, it returns 1.8. Toggle weapons never reload.
            var reloadTime = (CachedCharacteristics[CharacteristicsEnum.ReloadTime] / 10);
            return Mathf.Clamp(LastShootTime + reloadTime - Time.time, 0f, reloadTime);
        }
    }


    public float ReloadingState
    {
        get
        {
            if (IsToggle) return 1f;

            var reloadTime = (CachedCharacteristics[CharacteristicsEnum.ReloadTime] / 10);
            // The same reload expressed as a 0..1 fraction, so the example above gives 1 - 1.8/3 =
            // 0.4.
            return Mathf.Clamp(1f - (LastShootTime + reloadTime - Time.time) / reloadTime, 0f, 1f);
        }
    }

    /// <summary>
    /// Normal fire needs the turret on target and a finished reload. Torpedo fire only needs the
    /// current rotation not to be blocked.
    /// </summary>
    public virtual bool ShootingAvailable => IsRotated() && ReloadingTime == 0f;

    public virtual bool TorpedoShootingAvailable => !IsCurRotBlocked() && ReloadingTime == 0f;

    public virtual bool Reloaded => ReloadingTime == 0f;

    public virtual void Shoot(BaseNetworkPlayer owner)
    {
        // The base version only stamps the time that drives reloading; subclasses add the actual
        // firing.
        LastShootTime = Time.time;
    }

    protected virtual void Update()
    {
        if (!init) return;
        // Weapons freeze once a battle exit starts, unless a main menu singleton exists.
        if ((SingletonObject<MainMenuWindowsBase>.Instance == null) && BattleManager.ExitInProgress) return;

        // update rotation
        if (IsRequireRotation())
        {
            float deltaTime = 0;
            if (ownerEquipmentController.currentNetworkPlayer && !ownerEquipmentController.currentNetworkPlayer.isMe)
            {
                //Optimization for other player
                skipTimer += Time.deltaTime;
                if (skipTimer < 0.1f) return;
                deltaTime = skipTimer;
                skipTimer = 0;
            }
            else
            {
                deltaTime = Time.deltaTime;
            }

            float rotSpeed = CachedCharacteristics[CharacteristicsEnum.RotationSpeed];

            // This is approximation. Different because of smoothing in deltaTime
            float rotDelta = deltaTime * rotSpeed * (1.0f / 10.0f);

            var euler = transform.localEulerAngles;

            // minimal diff between current angle and aim angle
            float diff = Math.Abs(targetAngle - euler.y);

            // if we turn clockwise and going to cross 0
            if (rotClockwise && targetAngle - euler.y < 0) diff = targetAngle + 360 - euler.y;
            // if we turn counter-clockwise and going to cross 0
            if (!rotClockwise && targetAngle - euler.y > 0) diff = euler.y + 360 - targetAngle;

            // Don't rotate further than diff degrees
            rotDelta = Math.Min(rotDelta, diff);

            // If we rotate clockwise - +rotDelta, otherwise - -rotDelta
            rotDelta *= rotClockwise ? 1 : -1;

            // if aimAngle not yet achieved - rotate
            if (Math.Abs(targetAngle - euler.y) > 0.1)
            {
                transform.Rotate(Vector3.up, rotDelta);
            }
            else // if achieved - just set it
            {
                transform.localRotation = Quaternion.Euler(euler.x, targetAngle, euler.z);
            }
        }
    }

    public virtual void Launch(Quaternion rotation, float angle, float maxDispersion, BaseNetworkPlayer owner) { }

    public virtual float GetBaseDPS()
    {
        // Uses base values without upgrades. The defaults give 100 damage per 3 seconds, about
        // 33.3 per second.
        float dmg = GetBaseValueСharacteristics(CharacteristicsEnum.ShellDamage);
        float reloadTime = GetBaseValueСharacteristics(CharacteristicsEnum.ReloadTime) / 10f;
        return dmg / reloadTime;
    }

    public string GetCategoryLocalizedString()
    {
        // AP abilities get their own label; every other weapon uses "common/" plus its equipment
        // type name.
        if (equipmentType == EquipmentTypes.Ability && this is AbilityAP) return ScriptLocalization.Get("common/AP");
        return ScriptLocalization.Get("common/" + equipmentType);
    }

    public virtual СharacteristicsInfo[] GetCharacteristicsForShop()
    {
        // Shop values include current upgrades and are truncated to whole numbers.
        return BaseСharacteristics.Select(x => new СharacteristicsInfo(x.type, (int)GetValueСharacteristics(x.type))).ToArray();
    }

    public virtual void OnDeath() {}
}
