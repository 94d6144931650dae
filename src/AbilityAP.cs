/*
 * A toggle ability that puts every main cannon on the owner's equipment into an armour-piercing
 * mode. Its damage multipliers are read from characteristics given as percentages. For the local
 * player only, it also shows critical zones on living enemies. Turning it off resets both
 * multipliers to 1 and hides the zones, and death turns it off while a battle manager exists. Its
 * shop listing shows only the two damage characteristics.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AbilityAP : Ability
{
    public float baseDamageMult { get; set; }
    public float critDamageMult { get; set; }
    /// <summary>
    /// Forced to toggle whatever the active time, so each Shoot flips it on or off.
    /// </summary>
    public override bool IsToggle { get { return true; } }

    public override void Init(int angleDefault, BaseEquipmentController eq, MountPoint mountPoint = null)
    {
        base.Init(angleDefault, eq);

        if (CachedCharacteristics.ContainsKey(CharacteristicsEnum.NonCritDamage))
        {
            // A percentage becomes a multiplier: 150 gives 1.5.
            baseDamageMult = CachedCharacteristics[CharacteristicsEnum.NonCritDamage] * 0.01f;
        }
        if (CachedCharacteristics.ContainsKey(CharacteristicsEnum.CritDamage))
        {
            critDamageMult = CachedCharacteristics[CharacteristicsEnum.CritDamage] * 0.01f;
        }
    }

    protected override void Activate(bool startTimer)
    {
        base.Activate(startTimer);
        // The critical zones change only what this client sees, so they follow the local player's
        // ability alone.
        if (SingletonObject<NetworkManager>.Instance.LocalPlayer == owner)
        {
            CriticalZonesSetActive(true);
        }
        // Each weapon in the main cannon slot is switched; the controller is cast to
        // EquipmentController to reach the slot lookup.
        foreach (MainCannon mc in ((EquipmentController)ownerEquipmentController).GetSlotByWeaponType(EquipmentTypes.MainCannon).weapons)
        {
            mc.SetAPMode(true, baseDamageMult, critDamageMult);
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();
        if (SingletonObject<NetworkManager>.Instance.LocalPlayer == owner)
        {
            CriticalZonesSetActive(false);
        }
        foreach (MainCannon mc in ((EquipmentController)ownerEquipmentController).GetSlotByWeaponType(EquipmentTypes.MainCannon).weapons)
        {
            // Multipliers of 1 leave cannon damage unchanged.
            mc.SetAPMode(false, 1, 1);
        }
    }

    public override void OnDeath()
    {
        base.OnDeath();
        if (SingletonObject<BattleManager>.Instance != null) Deactivate();
    }

    public override bool ShootingAvailable
    {
        //В отличии от обычных способностей эту можно включать и выключать без перезарядки
        get { return true; }
    }

    private void CriticalZonesSetActive(bool active)
    {
        SingletonObject<NetworkManager>.Instance.LocalPlayer.setCriticalViewActive = active;
        // Only enemies alive at the moment of the switch are changed.
        foreach (BaseNetworkPlayer bnp in SingletonObject<NetworkManager>.Instance.Players)
        {
            if (bnp.isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team) && bnp.isLife)
            {
                bnp.SetCriticalBlocksActive(active);
            }
        }
    }

    public override СharacteristicsInfo[] GetCharacteristicsForShop()
    {
        List<СharacteristicsInfo> characteristicsInfos = new List<СharacteristicsInfo>();

        // The raw characteristic values are listed, flagged as multipliers.
        characteristicsInfos.Add(new СharacteristicsInfo(CharacteristicsEnum.CritDamage, (int)GetValueСharacteristics(CharacteristicsEnum.CritDamage), true));
        characteristicsInfos.Add(new СharacteristicsInfo(CharacteristicsEnum.NonCritDamage, (int)GetValueСharacteristics(CharacteristicsEnum.NonCritDamage), true));

        return characteristicsInfos.ToArray();
    }
}
