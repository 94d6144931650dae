/*
 * Manages the weapon mounts of one vehicle. Init gathers every MountPoint below this object and
 * stores the owning EquipmentController. SpawnWeapons instantiates an equipment prefab on each
 * point that allows its type and keeps the results in a list. The rotate methods turn mounted
 * equipment toward a world target or direction by passing a yaw relative to each point to
 * MountPoint.RotateTo, with unreachable angles clamped. Init must run before spawning or rotating,
 * because the point list starts empty. On destroy, the owner's torpedo sight is hidden and moved
 * back under the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MountController : MonoBehaviour
{
    /// <summary>
    /// Mount points found by Init; cleared and rebuilt on each Init call.
    /// </summary>
    List<MountPoint> points = new List<MountPoint>();
    /// <summary>
    /// Weapons spawned and not yet removed. GetAllEquipment returns this same list, so callers
    /// share it.
    /// </summary>
    List<Equipment> equipments = new List<Equipment>();

    public EquipmentController ownerEquipmentController { get; private set; }

    public void Init(EquipmentController eq)
    {
        points.Clear();
        MountPoint[] allPoints = GetComponentsInChildren<MountPoint>();
        foreach (var cur in allPoints)
        {
            points.Add(cur);
        }
        ownerEquipmentController = eq;
        // A null owner is still stored, and weapons initialised later receive it.
        if (eq == null)
            Debug.LogError("null");
    }

    public List<Equipment> GetAllEquipment()
    {
        return equipments;
    }

    /// <summary>
    /// Destroys and drops the equipment that appears in weapons. Items that are not Weapon cast to
    /// null, so they are removed too if weapons contains a null entry.
    /// </summary>
    public void removeItems(List<Weapon> weapons)
    {
        foreach (var cur in equipments)
        {
            if(weapons.Contains(cur as Weapon))
                Destroy(cur.gameObject);
        }
        equipments.RemoveAll(x => weapons.Contains(x as Weapon));
    }

    /// <summary>
    /// Level is the count of the LevelUpgradeItem inside itemInfo, or 0 when there is none. Without
    /// itemInfo level is -1, which skips the level check, so every allowed point is filled.
    /// Example: level 1 with points requiring 0, 1 and 2 fills the first two; the third hides its
    /// default visual and keeps no weapon.
    /// </summary>
    public List<Weapon> SpawnWeapons(Equipment equip, InventoryInfoItem itemInfo = null)
    {
        List<Weapon> result = new List<Weapon>();
        int level = 0;
        if (itemInfo != null)
        {
            var upgradeCount = itemInfo.containsItems.FirstOrDefault(x => x.item is LevelUpgradeItem);
            if (upgradeCount != null)
                level = upgradeCount.count;
        }
        else
            level = -1;

        foreach (var point in points)
        {
            if (point.allowedTypes.Contains(equip.equipmentType))
            {
                // The weapon is created before the level check; a locked point's instance is
                // destroyed again.
                Weapon weapon = Instantiate(equip, point.transform, false) as Weapon;
                // Starting yaw is the point's default angle around local Y.
                weapon.transform.localRotation = Quaternion.Euler(0, point.angleDefault, 0);
                weapon.OwnerInfoItem = itemInfo;
                if (itemInfo != null)
                    weapon.MyInfoItem = itemInfo.GetInsideItem(equip);

                if (point.levelRequire > level && level != -1)
                {
                    if (point.defaultVisual != null)
                    {
                        point.defaultVisual.SwitchActive(false);
                    }
                    Destroy(weapon.gameObject);
                    continue;
                }

                weapon.Init(point.angleDefault, ownerEquipmentController, point);
                point.equipment = weapon;

                // With its own visual, the weapon spawns its model and the default visual is
                // hidden and parented back under the point. Without one, the point's default
                // visual is shown and reparented onto the weapon with zero rotation, so it turns
                // with the weapon.
                if (equip.visual != null)
                {
                    if (point.defaultVisual != null)
                    {
                        point.defaultVisual.transform.SetParent(point.transform);
                        point.defaultVisual.SwitchActive(false);
                    }
                    // The argument is true only with no itemInfo (level -1) on a point that
                    // requires a level above 0.
                    weapon.SpawnModel(level == -1 && point.levelRequire > 0);
                }
                else if (point.defaultVisual != null)
                {
                    point.defaultVisual.SwitchActive(true);
                    point.defaultVisual.transform.SetParent(weapon.gameObject.transform);
                    point.defaultVisual.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

                result.Add(weapon);
                equipments.Add(weapon);
            }
        }
        return result;
    }

    /// <summary>
    /// The target's world yaw minus the point's own world yaw gives the local angle. Example: a
    /// target bearing of 90 and a point yaw of 30 give 60. RotateTo adds 360 to negative results.
    /// </summary>
    public void RotateAllTo(Vector3 target)
    {
        foreach (var point in points)
        {
            if (point.equipment == null) continue;
            Vector3 pos = target - point.transform.position;
            Quaternion rotation = Quaternion.LookRotation(pos);
            point.RotateTo(rotation.eulerAngles.y - point.transform.rotation.eulerAngles.y, false);
            point.equipment.TargetPos = target;
        }
    }

    /// <summary>
    /// Same as RotateAllTo, but only for equipment of the given type.
    /// </summary>
    public void RotateTypeTo(Vector3 target, EquipmentTypes Types)
    {
        foreach (var point in points)
        {
            if (point.equipment == null || point.equipment.equipmentType != Types) continue;
            Vector3 pos = target - point.transform.position;
            Quaternion rotation = Quaternion.LookRotation(pos);
            point.RotateTo(rotation.eulerAngles.y - point.transform.rotation.eulerAngles.y, false);
            point.equipment.TargetPos = target;
        }
    }

    /// <summary>
    /// True as soon as any torpedo mount is within 10 degrees of the target, measured on the
    /// point's forward vector.
    /// </summary>
    public bool TorpedoIsRotated(Vector3 target)
    {
        foreach (var point in points)
        {
            if (point.equipment == null || point.equipment.equipmentType != EquipmentTypes.Torpedo) continue;
            Vector3 pos = target - point.transform.position;
            float angle = Vector3.Angle(pos, point.transform.forward);
            if (angle < 10)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Points without equipment are passed as well; RotateTo returns early for them.
    /// </summary>
    public void RotateAllToDirection(Vector3 dir)
    {
        foreach (var point in points)
        {
            Quaternion rotation = Quaternion.LookRotation(dir);
            point.RotateTo(rotation.eulerAngles.y - point.transform.rotation.eulerAngles.y, false);
        }
    }

    /// <summary>
    /// Returns (points with no level requirement, all points) for the type, counting a point once
    /// per matching entry in allowedTypes.
    /// </summary>
    public Vector2 GetMountCount(EquipmentTypes type)
    {
        int reachableCount = 0;
        int count = 0;
        foreach (var point in points)
        {
            foreach (var p in point.allowedTypes)
            {
                if (p == type)
                {
                    count++;
                    if (point.levelRequire == 0)
                        reachableCount++;
                }
            }
        }

        return new Vector2(reachableCount, count);
    }

    public MountPoint[] GetMountPoints()
    {
        return points.ToArray();
    }

    protected virtual void OnDestroy()
    {
        // Unity's bool check also treats an owner that has already been destroyed as false.
        if (ownerEquipmentController && ownerEquipmentController.torpedoSight)
        {
            Debug.Log("torpedoSight SwitchActive(false)");
            ownerEquipmentController.torpedoSight.SwitchActive(false);
            ownerEquipmentController.torpedoSight.transform.parent = ownerEquipmentController.transform;
        }
    }
}
