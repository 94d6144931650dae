using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One weapon slot of a ship (0 = main guns): the weapon fitted and its copies on the mount
/// points. A shot fires the copies that have reloaded and turned to the target; the ones still
/// reloading are refused.
/// </summary>
public class WeaponEquipmentSlot
{
    /// <summary>
    /// What the HUD shows of one copy: aim offset in half-screen widths (-1..1), reload 0..1, and
    /// whether it points into a dead zone.
    /// </summary>
    public class WeaponState
    {
        public float rotated;
        public float reloading;
        public bool blocked;
    }

    public int id;
    public Weapon inventoryItem;
    public List<Weapon> weapons = new List<Weapon>();

    private readonly EquipmentController owner;
    private readonly Queue<Weapon> queued = new Queue<Weapon>();
    private BaseNetworkPlayer queuedShooter;
    private readonly List<WeaponState> states = new List<WeaponState>();

    public WeaponEquipmentSlot(int id, EquipmentController owner)
    {
        this.id = id;
        this.owner = owner;
    }

    public float[] LastShootTimes
    {
        get { return weapons.Select(w => w.LastShootTime).ToArray(); }
        set
        {
            for (int i = 0; i < value.Length && i < weapons.Count; i++)
                weapons[i].LastShootTime = value[i];
        }
    }

    public float GetLastAbilityActiveTime()
    {
        var ability = weapons.Count > 0 ? weapons[0] as Ability : null;
        return ability != null ? ability.LastActivateTime : 0f;
    }

    /// <summary>
    /// Makes this slot the aiming mode: torpedoes show their sight along the tubes.
    /// </summary>
    public void Select()
    {
        if (inventoryItem.equipmentType == EquipmentTypes.Torpedo && owner.torpedoSight != null && weapons.Count > 0)
        {
            owner.torpedoSight.transform.rotation = Quaternion.Euler(0f, weapons[0].transform.eulerAngles.y, 0f);
        }
    }

    /// <summary>
    /// Fires the ready copies: all at once in a barrage, otherwise one after another, a copy a
    /// frame.
    /// </summary>
    public void Shoot(BaseNetworkPlayer shooter, bool useBarrage)
    {
        queued.Clear();
        queuedShooter = shooter;
        foreach (var weapon in weapons)
        {
            if (weapon == null || !IsReady(weapon))
                continue;
            if (useBarrage || inventoryItem.UseBarrage)
                weapon.Shoot(shooter);
            else
                queued.Enqueue(weapon);
        }
        Update();
    }

    private bool IsReady(Weapon weapon)
    {
        return weapon.equipmentType == EquipmentTypes.Torpedo ? weapon.TorpedoShootingAvailable : weapon.ShootingAvailable;
    }

    public void Update()
    {
        while (queued.Count > 0)
        {
            var weapon = queued.Dequeue();
            if (weapon != null && IsReady(weapon))
            {
                weapon.Shoot(queuedShooter);
                return;
            }
        }
    }

    public List<WeaponState> GetStates()
    {
        while (states.Count < weapons.Count)
            states.Add(new WeaponState());
        if (states.Count > weapons.Count)
            states.RemoveRange(weapons.Count, states.Count - weapons.Count);

        for (int i = 0; i < weapons.Count; i++)
        {
            var weapon = weapons[i];
            if (weapon == null)
                continue;
            states[i].reloading = weapon.ReloadingState;
            states[i].blocked = weapon.IsCurRotBlocked();
            states[i].rotated = ScreenOffset(weapon);
        }
        return states;
    }

    /// <summary>
    /// Where the copy points on the screen, at the distance of its target, from the centre.
    /// </summary>
    private float ScreenOffset(Weapon weapon)
    {
        var camera = Camera.main;
        if (camera == null)
            return 0f;
        float distance = Mathf.Max(1f, Vector3.Distance(weapon.transform.position, weapon.TargetPos));
        Vector3 viewport = camera.WorldToViewportPoint(weapon.transform.position + weapon.transform.forward * distance);
        if (viewport.z <= 0f)
            return 0f;
        return Mathf.Clamp((viewport.x - 0.5f) * 2f, -1f, 1f);
    }
}
