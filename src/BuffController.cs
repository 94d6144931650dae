/*
 * Applies stat buffs to the equipped ship and its weapons, and keeps the buff abilities it has
 * created. AddBuff and RemoveBuff change the ship's CachedCharacteristics in place, and for weapon
 * stats they also change each mounted weapon's CachedCharacteristics. When firing range changes,
 * they ask the owning EquipmentController to recompute MaxRange. SwitchBuffs takes buff ids,
 * creates any ability not yet held from the InventoryManager battleBuffs prefabs, and fires each
 * one with the current network player. Init must run first, because every other member reads the
 * owner controller it stores.
 */
using Bralavik;
using MiniJson;
using Photon;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BuffController: Photon.MonoBehaviour
{
    private EquipmentController ownerController;
    /// <summary>
    /// Abilities created so far under this object. It starts empty so the lookups in SwitchBuffs
    /// work before any buff exists, and it is replaced as a whole array rather than appended to.
    /// </summary>
    private Ability[] buffs = new Ability[] { };
    private BaseNetworkPlayer currentNetworkPlayer;

    public void Init(EquipmentController equipmentController)
    {
        this.ownerController = equipmentController;
        this.currentNetworkPlayer = equipmentController.GetComponent<BaseNetworkPlayer>();
    }

    /// <summary>
    /// Multiplies when isMultiplier is true and otherwise adds. A key the ship or weapon lacks is
    /// skipped rather than created. For example, a FiringRange multiplier of 1.2 turns a weapon
    /// range of 500 into 600 and then triggers UpdateMaxRange.
    /// </summary>
    public virtual void AddBuff(CharacteristicsEnum stat, float value, bool isMultiplier)
    {
        if (this.ownerController.currentShip.CachedCharacteristics.ContainsKey(stat))
        {
            if (isMultiplier == true)
            {
                this.ownerController.currentShip.CachedCharacteristics[stat] *= value;
            }
            else
            {
                this.ownerController.currentShip.CachedCharacteristics[stat] += value;
            }
        }

        // Set only when some weapon's FiringRange actually changed, so UpdateMaxRange runs once
        // after the loop instead of once per weapon.
        bool updateMaxRange = false;
        if (stat.IsWeapon())
        {
            foreach (Equipment e in this.ownerController.mountController.GetAllEquipment())
            {
                Weapon w = e as Weapon;
                if (w != null && w.CachedCharacteristics.ContainsKey(stat))
                {
                    if (isMultiplier == true)
                    {
                        w.CachedCharacteristics[stat] *= value;
                    }
                    else
                    {
                        w.CachedCharacteristics[stat] += value;
                    }
                    if (stat == CharacteristicsEnum.FiringRange)
                    {
                        updateMaxRange = true;
                    }
                }
            }
        }
        if(updateMaxRange)
        { 
            this.ownerController.UpdateMaxRange();
        }
    }

    /// <summary>
    /// Inverse of AddBuff: it divides or subtracts the same value, so calling it with the arguments
    /// of an earlier AddBuff returns the stat to its earlier value, up to float rounding. For
    /// example, 600 divided by 1.2 gives 500 again.
    /// </summary>
    public virtual void RemoveBuff(CharacteristicsEnum stat, float value, bool isMultiplier)
    {
        if (this.ownerController.currentShip.CachedCharacteristics.ContainsKey(stat))
        {
            if (isMultiplier == true)
            {
                this.ownerController.currentShip.CachedCharacteristics[stat] /= value;
            }
            else
            {
                this.ownerController.currentShip.CachedCharacteristics[stat] -= value;
            }
        }

        bool updateMaxRange = false;
        if (stat.IsWeapon())
        {
            foreach (Equipment e in this.ownerController.mountController.GetAllEquipment())
            {
                Weapon w = e as Weapon;
                if (w != null && w.CachedCharacteristics.ContainsKey(stat))
                {
                    if (isMultiplier == true)
                    {
                        w.CachedCharacteristics[stat] /= value;
                    }
                    else
                    {
                        w.CachedCharacteristics[stat] -= value;
                    }
                    if (stat == CharacteristicsEnum.FiringRange)
                    { 
                        updateMaxRange = true;
                    }
                }
            }
        }
        if (updateMaxRange)
        { 
            this.ownerController.UpdateMaxRange();
        }
    }

    /// <summary>
    /// Expects a JSON array whose elements are strings, such as ["a","b"]. Each element is cast to
    /// string before the array overload runs.
    /// </summary>
    public void SwitchBuffs(string json)
    {
        var data = Json.Deserialize(json);
        var list = data as List<object>;
        var array = list.Select(x => (string)x).ToArray();
        this.SwitchBuffs(array);
    }

    /// <summary>
    /// Each id is looked up among held abilities first, and only missing ones are created. New ones
    /// are parented to this transform and initialised with the owner controller. Every listed id is
    /// then fired with Shoot, whether it is new or reused.
    /// </summary>
    public void SwitchBuffs(string[] buffsIdList)
    {
        // Created lazily as a copy of buffs when the first missing id appears, so buffs is
        // reallocated only when something new was created.
        List<Ability> newBuffs = null;

        foreach (var id in buffsIdList)
        {
            Ability ability = this.buffs.FirstOrDefault(x => x.id == id);
            if(ability == null)
            {
                if(newBuffs == null)
                {
                    newBuffs = new List<Ability>();
                    newBuffs.AddRange(this.buffs);
                }

                Ability prefab = SingletonObject<InventoryManager>.Instance.battleBuffs.FirstOrDefault(x => x.id == id);
                ability = Instantiate(prefab, transform);
                ability.Init(0, this.ownerController, null);
                newBuffs.Add(ability);
            }

            ability.Shoot(currentNetworkPlayer);
        }

        if(newBuffs != null) //item has not added to this.buffs 
        {
            this.buffs = newBuffs.ToArray();
        }
    }

    /// <summary>
    /// Photon RPC handler: logs the buff id with the owner id of the sending view, then looks the
    /// id up among held abilities, skipping null entries.
    /// </summary>
    [PunRPC]
    public void OnBuffUsed(string id, PhotonMessageInfo info)
    {
        Debug.Log("Buff `" + id + "` to: " + info.photonView.ownerId);

        Ability ability = this.buffs.FirstOrDefault(x => x != null && x.id == id);
    }
}
