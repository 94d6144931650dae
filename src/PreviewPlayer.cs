using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The hangar's ship preview. It spawns the current ship with its equipment under its
/// EquipmentController, follows the shop's ship, weapon and customisation choices, and hands the
/// shown ship and equipment to the viewers through static calls. It also moves the preview camera
/// between the hangar and parade views and plays the upgrade and elite effects.
/// The slot ships' elite state is kept statically, so the battle's rewards can read it.
/// </summary>
public class PreviewPlayer : MonoBehaviour
{
    public EquipmentController equipment;

    [Header("Camera")]
    public Transform cameraTransform;
    public Transform defaultView;
    public Transform paradeView;

    [Header("Effects")]
    public GameObject upgradeEffect;
    public float upgradeEffectTime = 2f;
    public GameObject eliteEffect;

    private static PreviewPlayer instance;
    private static readonly Dictionary<string, bool> cachedElite = new Dictionary<string, bool>();

    void Awake()
    {
        instance = this;
        if (eliteEffect)
            eliteEffect.SwitchActive(false);
    }

    void Start()
    {
        if (ShopShipsViewer.Instance)
            ShopShipsViewer.Instance.switchItemEvent += OnShipSelected;
        if (ShopWeaponsViewer.Instance)
            ShopWeaponsViewer.Instance.switchWeaponEvent += OnWeaponSelected;
        if (ShopCustomizeViewer.Instance)
            ShopCustomizeViewer.Instance.switchEvent += OnCustomizeSelected;

        RestoreAll();
        ResetCamera();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static bool IsInited()
    {
        return instance != null && instance.equipment != null && instance.equipment.currentShip != null;
    }

    /// <summary>
    /// The ship on show: the current ship, or the one picked in the fleet shop, owned or not.
    /// </summary>
    public static ShipInventoryItem GetCurrentShip()
    {
        if (!IsInited())
            return null;
        var shown = instance.equipment.currentShip;
        return SingletonObject<InventoryManager>.Instance.GetItem(shown.id) as ShipInventoryItem;
    }

    public static EquipmentController GetCurrentEquipment()
    {
        return instance != null ? instance.equipment : null;
    }

    /// <summary>
    /// How the weapon sits on the shown ship: the mounts open at the ship's level out of all that
    /// take it, and its barrels, e.g. "2/3 x 2".
    /// </summary>
    public static string GetCurrentEquipmentDescription(Weapon weapon)
    {
        if (!IsInited() || weapon == null)
            return string.Empty;
        var points = instance.equipment.mountController.GetMountPoints().Where(p => p.allowedTypes.Contains(weapon.equipmentType)).ToArray();
        if (points.Length == 0)
            return string.Empty;
        var inventory = SingletonObject<InventoryManager>.Instance;
        var ship = GetCurrentShip();
        int level = inventory.GetPlayerInfoItem(ship) != null ? inventory.GetLevelUpgradesInShip(ship) : 0;
        return points.Count(p => p.levelRequire <= level) + "/" + points.Length + " x " + weapon.barrels;
    }

    public static string GetSlotCurrentDescription(int slot)
    {
        if (!IsInited() || slot < 0 || slot >= instance.equipment.slots.Length)
            return string.Empty;
        return instance.equipment.GetSlotDescription(slot);
    }

    /// <summary>
    /// The fleet slot's ship with that id, as the battle's rewards read its bonus characteristics.
    /// </summary>
    public static ShipInventoryItem GetShipInfo(string shipId)
    {
        var slots = SingletonObject<ShipSlotManager>.Instance;
        if (slots == null || slots.Slots == null)
            return null;
        var slot = slots.Slots.FirstOrDefault(s => s != null && s.Item != null && s.Item.id == shipId);
        return slot != null ? slot.Item as ShipInventoryItem : null;
    }

    /// <summary>
    /// Elite state as last seen in the hangar; a ship never seen there is read from the inventory.
    /// </summary>
    public static bool GetCachedElite(string shipId)
    {
        bool elite;
        if (cachedElite.TryGetValue(shipId, out elite))
            return elite;

        var inventory = SingletonObject<InventoryManager>.Instance;
        var info = inventory != null ? inventory.GetInventoryItem(shipId) : null;
        return info != null && info.IsEliteShip();
    }

    /// <summary>
    /// Rebuilds the shown ship from the inventory when the upgraded ship is the one on show, then
    /// plays the upgrade effect on it.
    /// </summary>
    public static void UpgradeEffect(ShipInventoryItem ship)
    {
        if (instance == null)
            return;
        RestoreAll();
        if (ship == null || !IsInited() || ship.id != instance.equipment.currentShip.id)
            return;
        if (instance.upgradeEffect)
        {
            var effect = Instantiate(instance.upgradeEffect, instance.equipment.currentShip.transform, false);
            Destroy(effect, instance.upgradeEffectTime);
        }
    }

    /// <summary>
    /// Shows the inventory's current ship again as it is saved, with its elite look.
    /// </summary>
    public static void RestoreAll()
    {
        if (instance == null)
            return;
        var inventory = SingletonObject<InventoryManager>.Instance;
        var shipInfo = inventory.GetPlayerCurrentShipInfoItem();
        if (shipInfo == null)
            return;

        instance.Spawn(() => instance.equipment.SwitchShip(shipInfo));
        instance.equipment.SetElite(shipInfo.IsEliteShip(), false);
        CacheElite();
    }

    public static void ResetCamera()
    {
        if (instance != null)
            instance.MoveCamera(instance.defaultView);
    }

    public static void SetParadeCamera()
    {
        if (instance != null)
            instance.MoveCamera(instance.paradeView);
    }

    public static void ShowEliteEffect()
    {
        if (instance != null && instance.eliteEffect)
            instance.eliteEffect.SwitchActive(true);
    }

    public static void StopEliteEffect()
    {
        if (instance != null && instance.eliteEffect)
            instance.eliteEffect.SwitchActive(false);
    }

    /// <summary>
    /// Elite state of every ship in the fleet slots.
    /// </summary>
    private static void CacheElite()
    {
        var slots = SingletonObject<ShipSlotManager>.Instance;
        if (slots == null || slots.Slots == null)
            return;
        foreach (var slot in slots.Slots)
        {
            if (slot == null || slot.Item == null)
                continue;
            var info = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(slot.Item);
            if (info != null)
                cachedElite[slot.Item.id] = info.IsEliteShip();
        }
    }

    /// <summary>
    /// The old model is taken away first, since the controller spawns the new one beside it.
    /// </summary>
    private void Spawn(System.Func<ShipInventoryItem> spawn)
    {
        if (equipment.currentShip != null)
        {
            equipment.currentShip.gameObject.SetActive(false);
            Destroy(equipment.currentShip.gameObject);
            equipment.currentShip = null;
        }
        spawn();
    }

    private void MoveCamera(Transform view)
    {
        if (cameraTransform == null || view == null)
            return;
        cameraTransform.position = view.position;
        cameraTransform.rotation = view.rotation;
    }

    /// <summary>
    /// A fleet shop pick: an owned ship shows with its saved fit-out, another with its default one.
    /// </summary>
    private void OnShipSelected(BaseShopItem item)
    {
        var ship = item as ShipShopItem;
        if (ship == null)
            return;
        var info = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(ship.item);
        if (info != null)
        {
            Spawn(() => equipment.SwitchShip(info));
            equipment.SetElite(info.IsEliteShip(), false);
        }
        else
        {
            Spawn(() => equipment.SwitchShip(ship));
        }
    }

    private void OnWeaponSelected(WeaponShopItem item, SlotTypes slot)
    {
        if (item != null && IsInited())
            equipment.SwitchEquipment(item, slot);
    }

    /// <summary>
    /// Camouflage goes on the hull; a flag or signal is hoisted, as owned when the ship carries it.
    /// </summary>
    private void OnCustomizeSelected(BaseShopItem item)
    {
        if (item == null || !IsInited())
            return;
        if (item.item is CamoInventoryItem)
        {
            equipment.SwitchCamo(item.item);
        }
        else if (item.item is FlagInventoryItem)
        {
            var shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(equipment.currentShip);
            bool hasItem = shipInfo != null && shipInfo.GetInsideItem(item.item) != null;
            equipment.UpdateFlag((FlagInventoryItem)item.item, hasItem);
        }
    }
}
