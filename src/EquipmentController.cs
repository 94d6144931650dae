/*
 * Builds and drives a ship's loadout. It instantiates the ship prefab, attaches MountController
 * and BuffController to it, fills up to three WeaponEquipmentSlot entries from shop defaults or
 * saved inventory, and applies camouflage, damage masks and flags. In battle it tracks the
 * selected main-mode slot and toggles the torpedo sight. It routes shots through Photon RPCs
 * (OnShootSlot, OnShootCannon) so every client fires the same weapon. The slots array is the
 * shared state every method walks; it is cleared on each respawn and on death, and the recovery
 * properties turn it into EquipmentRecovery records and back.
 */
using Bralavik;
using I2.Loc;
using MiniJson;
using Photon;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Snapshot of one slot: the item id, the per-weapon last shot times, each weapon's local Euler
/// angles, and the ability's last activation time.
/// </summary>
public struct EquipmentRecovery
{
    public string itemId;
    public float[] lastShootTime;
    public Vector3[] weaponAngle;
    public float lastAbilityActiveTime;

    public EquipmentRecovery(string id, float[] lastShootTime, Vector3[] weaponAngle, float lastAbilityActiveTime)
    {
        this.itemId = id;
        this.lastShootTime = lastShootTime;
        this.weaponAngle = weaponAngle;
        this.lastAbilityActiveTime = lastAbilityActiveTime;
    }
}

[RecoveryClassAttribute]
public class EquipmentController : BaseEquipmentController
{
    public GameObject torpedoSight;
    public ShipInventoryItem currentShip;
    /// <summary>
    /// Indexed by the numeric slot value, so slot values must be 0 to 2. Empty slots stay null,
    /// which is why every loop here checks for null.
    /// </summary>
    public WeaponEquipmentSlot[] slots = new WeaponEquipmentSlot[3];
    /// <summary>
    /// Both controllers are added to the spawned ship in Init and replaced on every spawn.
    /// </summary>
    public MountController mountController { get; protected set; }
    public BuffController buffController { get; protected set; }

    public WeaponEquipmentSlot CurrentMainMode { get; set; }

    /// <summary>
    /// Highest FiringRange across the first weapon of each slot, recomputed by UpdateMaxRange.
    /// </summary>
    public float MaxRange { get; internal set; }
    /// <summary>
    /// Exposes the selected slot as its id, or -1 when none is selected. Setting it reselects the
    /// slot with that id through SwitchMode, which passes null when no slot matches.
    /// </summary>
    private int CurrentMainModeRecoveryProperty {
        get {
            return this.CurrentMainMode == null ? -1 : this.CurrentMainMode.id;
        }
        set {
            this.SwitchMode(this.slots.FirstOrDefault(s => s != null && s.id == value));
        }
    }

    /// <summary>
    /// The getter packs every non-null slot into an EquipmentRecovery. The setter matches records
    /// back to slots by item id and skips records whose item has no slot.
    /// </summary>
    private EquipmentRecovery[] EquipmentRecoveryProperty {
        get {
            return this.slots == null ? null : this.slots.Where(s => s != null).Select(s => new EquipmentRecovery(s.inventoryItem.id, s.LastShootTimes, s.weapons.Where(x => x != null).Select(w => w.transform.localEulerAngles).ToArray(), s.GetLastAbilityActiveTime())).ToArray();
        }
        set {
            foreach (EquipmentRecovery equpRecovery in value)
            {
                WeaponEquipmentSlot slot = this.slots.FirstOrDefault(s => s != null && s.inventoryItem.id == equpRecovery.itemId);
                if (slot == null)
                    continue;
                slot.LastShootTimes = equpRecovery.lastShootTime;
                // Angles are applied by index into weapons, and only when the item requires
                // rotation.
                for (int i = 0; i < equpRecovery.weaponAngle.Length; i++)
                {
                    if (slot.inventoryItem.IsRequireRotation())
                    {
                        slot.weapons[i].transform.localEulerAngles = equpRecovery.weaponAngle[i];
                    }
                }

                // An ability slot keeps its ability in weapons[0], and that ability's active timer
                // is restored with this controller's network player.
                if (slot.inventoryItem.equipmentType == EquipmentTypes.Ability)
                {
                    if (slot.weapons.Count > 0)
                    {
                        (slot.weapons[0] as Ability).RestoreState(equpRecovery.lastAbilityActiveTime, this.currentNetworkPlayer);
                    }
                }
            }
        }
    }

    ShipCamoApplier shipCamoApplier;
    /// <summary>
    /// Time of the previous shot from Shoot or BotShoot. Zero means no shot yet, which the barrage
    /// check treats as no recent shot.
    /// </summary>
    private float lastTime = 0;

    protected override void Awake()
    {
        base.Awake();

        currentNetworkPlayer = GetComponent<BaseNetworkPlayer>();
    }

    /// <summary>
    /// Saved-inventory path: stores the info item so SpawnWeapons receives it, then spawns the ship
    /// with its contained items.
    /// </summary>
    public ShipInventoryItem SwitchShip(InventoryInfoItem loadedShip)
    {
        this.currentShipItemInfo = loadedShip;
        return SpawnShip(loadedShip.item, loadedShip.containsItems.ToArray());
    }

    /// <summary>
    /// Shop path: clears currentShipItemInfo so weapons spawn without saved inventory data, then
    /// uses the shop's default items.
    /// </summary>
    public ShipInventoryItem SwitchShip(ShipShopItem newShip)
    {
        currentShipItemInfo = null;
        return SpawnShip(newShip.item, newShip.GetDefaultItems());
    }

    /// <summary>
    /// Instantiates the ship at the local origin under this transform, then adds and initialises
    /// MountController and BuffController on it. Both must exist before SpawnShipEquipment, which
    /// asks mountController to spawn weapons.
    /// </summary>
    private void Init(InventoryItem item)
    {
        currentShip = (ShipInventoryItem)Instantiate(item, transform, false);
        currentShip.transform.localPosition = Vector3.zero;

        mountController = currentShip.gameObject.AddComponent<MountController>();
        mountController.Init(this);

        buffController = currentShip.gameObject.AddComponent<BuffController>();
        buffController.Init(this);

        shipCamoApplier = currentShip.GetComponentInChildren<ShipCamoApplier>();
        // The camo applier is sized by the ship's base Size characteristic.
        if (shipCamoApplier)
            shipCamoApplier.SetSize(currentShip.GetBaseValueСharacteristics(CharacteristicsEnum.Size));
    }

    private ShipInventoryItem SpawnShip(InventoryItem item, InventoryInfoItem[] invEquipments)
    {
        // Returns null without spawning when either input is missing, so the current ship is left
        // as it was.
        if (item == null || invEquipments == null)
            return null;

        Init(item);

        SpawnShipEquipment(invEquipments);
        shipCamoApplier.Init();

        return currentShip;
    }


    private ShipInventoryItem SpawnShip(InventoryItem item, DefaultWeaponShopItem[] equipments)
    {
        if (item == null || equipments == null)
            return null;

        Init(item);

        SpawnShipEquipment(equipments);
        shipCamoApplier.Init();

        return currentShip;
    }

    /// <summary>
    /// Shop-defaults fill. It clears all slots, then for each weapon entry creates the slot if
    /// needed and spawns its weapons. A later entry for the same slot replaces the item and weapons
    /// but keeps the slot object. Slot 0 is passed to SwitchMode, and the last camo entry found is
    /// the one applied.
    /// </summary>
    private void SpawnShipEquipment(DefaultWeaponShopItem[] equipments)
    {
        InventoryItem camItem = null;
        for (int i = 0; i < slots.Length; i++)
            slots[i] = null;
        foreach (DefaultWeaponShopItem defItem in equipments)
        {
            if (defItem.item.itemType == ItemTypeEnum.Weapon)
            {
                Weapon weaponItem = defItem.item as Weapon;

                int slot = (int)defItem.slot;

                if (slots[slot] == null)
                    slots[slot] = new WeaponEquipmentSlot(slot, this);

                WeaponEquipmentSlot eqSlot = slots[slot];
                eqSlot.inventoryItem = weaponItem;
                eqSlot.weapons = mountController.SpawnWeapons(weaponItem, this.currentShipItemInfo);

                if (weaponItem.equipmentType == EquipmentTypes.Ability)
                {

                    if(eqSlot.weapons.Count > 1)
                    {
                        Debug.LogError("More then 1 ability point");
                    }
                }

                if (slot == 0)
                {
                    SwitchMode(eqSlot);
                }
            }
            else if (defItem.item.itemType == ItemTypeEnum.Camo)
            {
                camItem = defItem.item;
            }
        }


        // Camouflage and damage zones are applied only after every weapon exists, since both walk
        // all slot weapons.
        if (camItem)
            SwitchCamo(camItem);



        SetWeaponDamageZones();
    }

    /// <summary>
    /// Saved-inventory fill. It works like the shop variant, but only entries with isUsed set
    /// count, and each weapon entry creates a fresh slot. It also recomputes MaxRange and passes
    /// the used Flag and Signal items to UpdateFlags.
    /// </summary>
    private void SpawnShipEquipment(InventoryInfoItem[] equipments)
    {
        InventoryItem camItem = null;

        for (int i = 0; i < slots.Length; i++)
            slots[i] = null;

        foreach (InventoryInfoItem defItem in equipments)
        {
            if (defItem.item.itemType == ItemTypeEnum.Weapon && defItem.isUsed == true)
            {
                Weapon weaponItem = defItem.item as Weapon;

                int slot = (int)defItem.slot;

                slots[slot] = new WeaponEquipmentSlot(slot, this);

                WeaponEquipmentSlot eqSlot = slots[slot];
                eqSlot.inventoryItem = weaponItem;
                eqSlot.weapons = mountController.SpawnWeapons(weaponItem, this.currentShipItemInfo);

                if (weaponItem.equipmentType == EquipmentTypes.Ability)
                {

                    if (eqSlot.weapons.Count > 1)
                    {
                        Debug.LogError("More then 1 ability point");
                    }
                }

                if (slot == 0)
                {
                    SwitchMode(eqSlot);
                    // Also assigned directly, because SwitchMode leaves CurrentMainMode unchanged
                    // outside battle or on a controller that is not the local player's.
                    this.CurrentMainMode = eqSlot;
                }
            }
            else if (defItem.item.itemType == ItemTypeEnum.Camo && defItem.isUsed == true)
            {
                camItem = defItem.item;
            }
        }

        this.UpdateMaxRange();

        if (camItem)
            SwitchCamo(camItem);

        SetWeaponDamageZones();

        // Flag and Signal items are both cast to FlagInventoryItem.
        this.UpdateFlags(equipments.Where(x => x.isUsed == true && ((x.item.itemType == ItemTypeEnum.Flag) || (x.item.itemType == ItemTypeEnum.Signal))).Select(x => (FlagInventoryItem)x.item).ToArray());

    }

    /// <summary>
    /// Replaces the weapon in slot et, and does nothing if item.slots is null or et is past the
    /// array. An empty slot is first filled with the new item, after which the equality check
    /// returns early. Otherwise the old weapons are removed through mountController and the new
    /// ones are spawned. Each new weapon then gets the ship size and the current camouflage.
    /// </summary>
    public void SwitchEquipment(WeaponShopItem item, SlotTypes et)
    {
        if (item.slots != null && slots.Length > (int)et)
        {
            if (slots[(int)et] == null)
            {
                Weapon weaponItem = item.item as Weapon;
                WeaponEquipmentSlot eqSlot = new WeaponEquipmentSlot((int)et, this);
                slots[(int)et] = eqSlot;
                eqSlot.inventoryItem = weaponItem;
                eqSlot.weapons = mountController.SpawnWeapons(weaponItem, this.currentShipItemInfo);
            }
            WeaponEquipmentSlot slot = slots[(int)et];

            if (slot.inventoryItem == item.item)
                return;

            mountController.removeItems(slot.weapons);

            slot.inventoryItem = item.item as Weapon;
            slot.weapons = mountController.SpawnWeapons(item.item as Equipment, this.currentShipItemInfo);

            int shipSize = currentShip.GetBaseValueСharacteristics(CharacteristicsEnum.Size);
            foreach (Weapon w in slot.weapons)
            {
                if (w.CamoApplier && shipCamoApplier)
                {
                    w.CamoApplier.size = shipSize;
                    if (shipCamoApplier.Camouflage)
                        w.CamoApplier.Camouflage = shipCamoApplier.Camouflage;
                }
            }
        }
    }

    /// <summary>
    /// Resets to 0 and keeps the largest FiringRange found on the first weapon of each slot; slots
    /// without that key are ignored. For example, ranges of 450, none and 700 give 700, and a ship
    /// with no weapons gives 0.
    /// </summary>
    public void UpdateMaxRange()
    {
        this.MaxRange = 0;
        foreach (WeaponEquipmentSlot slot in this.slots)
        {
            if (slot != null && slot.weapons != null && slot.weapons.Count > 0 && slot.weapons[0].CachedCharacteristics.ContainsKey(CharacteristicsEnum.FiringRange))
            {
                if (this.MaxRange < slot.weapons[0].CachedCharacteristics[CharacteristicsEnum.FiringRange])
                {
                    this.MaxRange = slot.weapons[0].CachedCharacteristics[CharacteristicsEnum.FiringRange];
                }
            }
        }

    }

    public void SwitchCamo(CamoShopItem item)
    {
        SwitchCamo(item.item);
    }

    /// <summary>
    /// Ignores null and non-camo items. It finds the ship's camo applier lazily if needed, sets the
    /// camouflage, and copies it with the ship size to every weapon's applier.
    /// </summary>
    public void SwitchCamo(InventoryItem item)
    {
        if (item != null && item is CamoInventoryItem)
        {
            if (shipCamoApplier == null)
                shipCamoApplier = currentShip.GetComponentInChildren<ShipCamoApplier>();

            shipCamoApplier.Camouflage = item as CamoInventoryItem;
            int shipSize = currentShip.GetBaseValueСharacteristics(CharacteristicsEnum.Size);
            foreach (WeaponEquipmentSlot slot in slots)
            {
                if (slot != null && slot.weapons != null)
                {
                    foreach (Weapon w in slot.weapons)
                    {
                        if (w.CamoApplier)
                        {
                            w.CamoApplier.size = shipSize;
                            w.CamoApplier.Camouflage = shipCamoApplier.Camouflage;
                        }
                    }
                }
            }
        }
    }

    public void SetElite(bool isElite, bool final)
    {
        shipCamoApplier.SetElite(isElite, final);
    }

    /// <summary>
    /// Compares the applier's elite flag before and after reading the player's ship info.
    /// OnAchieveElite fires only when the flag goes from false to true.
    /// </summary>
    public void RecheckElite()
    {
        bool wasElite = shipCamoApplier.IsElite();
        bool nowElite = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(this.currentShip).IsEliteShip();
        shipCamoApplier.SetElite(nowElite, false);

        if (!wasElite && nowElite)
            EliteViewer.Instance.OnAchieveElite();
    }

    private void SetWeaponDamageZones()
    {
        // The damage mask maps the mount's local z across the ship length to 0..1. With Size 100,
        // z of -50 gives 0, z of 0 gives 0.5 and z of 50 gives 1. shipSize/2 is integer division.
        int shipSize = currentShip.GetBaseValueСharacteristics(CharacteristicsEnum.Size);
        foreach (WeaponEquipmentSlot slot in slots)
        {
            if (slot != null && slot.weapons != null)
            {
                foreach (Weapon w in slot.weapons)
                {
                    if (w.CamoApplier)
                        w.CamoApplier.SetDamageMask((w.mountPoint.transform.localPosition.z + shipSize/2)/shipSize);
                }
            }
        }
    }

    public void UpdateFlags(FlagInventoryItem[] flags)
    {
        // FlagPoints is looked up on the current ship at every call.
        FlagPoints flagPoints = this.currentShip.GetComponentInChildren<FlagPoints>();
        flagPoints.SpawnFlags(flags);
        
    }

    /// <summary>
    /// Returns the transform that FlagPoints.SwitchFlag gives for this flag and hasItem.
    /// </summary>
    public Transform UpdateFlag(FlagInventoryItem flag, bool hasItem)
    {
        FlagPoints flagPoints = this.currentShip.GetComponentInChildren<FlagPoints>();
        return flagPoints.SwitchFlag(flag, hasItem);

    }


    /// <summary>
    /// RPC run on every client: finds the slot by id and fires it, crediting the player who owns
    /// the sending view.
    /// </summary>
    [PunRPC]
    public void OnShootSlot(int slot, bool useBarrage, PhotonMessageInfo info)
    {
        WeaponEquipmentSlot eqSlot = slots.FirstOrDefault(x => x != null && x.id == slot);

        if (eqSlot != null)
        {
            eqSlot.Shoot(SingletonObject<NetworkManager>.Instance.GetPlayerFromPhoton(info.photonView), useBarrage);
        }
        else
        {
            Debug.LogError("No wapons in " + slot + " slot");
        }
        
    }

    /// <summary>
    /// Fires a slot locally without an RPC. A bot component on this object is used as the shooter
    /// if present; otherwise the local player is.
    /// </summary>
    void LocalSoloShoot(WeaponEquipmentSlot s, bool useBarrage)
    {
        if (s != null)
        {
            if (this.GetComponent<BaseBotNetWork>() != null)
            {
                s.Shoot(this.GetComponent<BaseBotNetWork>(), useBarrage);
            }
            else
            {
                s.Shoot(SingletonObject<NetworkManager>.Instance.LocalPlayer, useBarrage);
            }
        }
    }

    /// <summary>
    /// RPC target of NetworkLaunch: fires one weapon, chosen by slot and index, with the sender's
    /// rotation, angle and dispersion, so all clients launch the same shot. It is ignored while
    /// leaving battle or when the ship is missing or not alive. Bots are credited to their own
    /// network player, and humans to the player behind the sending view.
    /// </summary>
    [PunRPC]
    public void OnShootCannon(int slot, int weaponNumber, Quaternion rotation, float angle, float maxDispersion, PhotonMessageInfo info)
    {
        if (BattleManager.ExitInProgress)
            return;

        if ((this.currentShip == null) || (!this.currentNetworkPlayer.isLife))
            return;

        WeaponEquipmentSlot eqSlot = slots.FirstOrDefault(x => x != null && x.id == slot);


        if (eqSlot != null && weaponNumber >= 0 && eqSlot.weapons.Count > weaponNumber)
        {
            Weapon w = eqSlot.weapons[weaponNumber];
            if (w != null)
            {
                if (this.currentNetworkPlayer.isBot())
                {
                    w.Launch(rotation, angle, maxDispersion, this.currentNetworkPlayer);
                }
                else
                {
                    w.Launch(rotation, angle, maxDispersion, SingletonObject<NetworkManager>.Instance.GetPlayerFromPhoton(info.photonView));
                }
            }
        }
        else
        {
            Debug.LogError("No weapon " + weaponNumber + " in " + slot + " slot on " + this.gameObject.name + "(" + (this.currentShip != null ? this.currentShip.name : string.Empty) +")");
        }
    }

    /// <summary>
    /// Finds the first slot containing weapon and sends its slot number and its index in that slot
    /// to all clients through OnShootCannon. The RPC goes through the bot's view on a bot and
    /// through the local player's view otherwise. Nothing is sent if no slot holds the weapon.
    /// </summary>
    public override void NetworkLaunch(Weapon weapon, Quaternion rotation, float angle, float maxDispersion)
    {
        for (int slotNumber = 0; slotNumber < this.slots.Length; slotNumber++)
        {
            if (this.slots[slotNumber] != null && this.slots[slotNumber].weapons.Contains(weapon))
            {
                if (this.GetComponent<BaseBotNetWork>() != null)
                {
                    this.GetComponent<BaseBotNetWork>().photonView.RPC("OnShootCannon", PhotonTargets.All, new object[]{slotNumber ,this.slots[slotNumber].weapons.IndexOf(weapon),rotation,angle,maxDispersion});
                }
                else
                {
                    SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.RPC("OnShootCannon", PhotonTargets.All, new object[] { slotNumber, this.slots[slotNumber].weapons.IndexOf(weapon), rotation, angle, maxDispersion });
                }

                break;
            }
        }
    }

    public void ActivateMainCannonAimongHUDDecals()
    {
        SwitchMode(slots[0]);
    }

    /// <summary>
    /// Bot version of Shoot without the main-mode check. Multi-weapon slots fire locally, with
    /// barrage when the previous shot was under 0.5 s ago; for example, shots at 10.0 s and 10.3 s
    /// give barrage. Single-weapon slots go through the OnShootSlot RPC on this bot's view, always
    /// without barrage.
    /// </summary>
    public void BotShoot(int slot)
    {
        bool useBarrage = false;

        if (currentShip == null)
            return;

        if ((slots.Length <= slot) || (slots[slot] == null))
        {
            Debug.Log("Empty slot " + slot);
            return;
        }

        if (this.slots[slot].weapons.Count > 1)
        {
            if (this.lastTime != 0 && Time.time - this.lastTime < 0.5f)
            {
                useBarrage = true;
            }

            LocalSoloShoot(slots[slot], useBarrage);
        }
        else
        {
            currentNetworkPlayer.photonView.RPC("OnShootSlot", PhotonTargets.All, slot, useBarrage);
        }
        // Updated after every shot, so each quick press in a series also counts as barrage.
        this.lastTime = Time.time;
        
    }

    /// <summary>
    /// Player shot. If the slot requires main mode and is not the selected one, the first press
    /// only selects it. Otherwise it behaves like BotShoot, but the single-weapon RPC goes through
    /// the local player's view.
    /// </summary>
    public override void Shoot(int slot)
    {
        bool useBarrage = false;

        if(currentShip == null)
            return;
        
        if((slots.Length <= slot) || (slots[slot] == null))
        {
            Debug.Log("Empty slot " + slot);
            return;
        }
        
        if (this.slots[slot].inventoryItem.IsRequireMainMode && this.CurrentMainMode != this.slots[slot])
        {
            SwitchMode(slots[slot]);
            return;
        }

        if (this.slots[slot].weapons.Count > 1)
        {
            if (this.lastTime != 0 && Time.time - this.lastTime < 0.5f)
            {
                useBarrage = true;
            }

            LocalSoloShoot(slots[slot], useBarrage);
        }
        else
        { 
            SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.RPC("OnShootSlot", PhotonTargets.All, slot, useBarrage);
        }
        this.lastTime = Time.time;
    }

    /// <summary>
    /// Acts only in battle and only on the local player's controller. It stores the slot, where
    /// null hides the torpedo sight, and raises LocalPlayerSwitchWeaponMode. It selects the slot
    /// when its item requires selection and shows the torpedo sight only for torpedo items.
    /// </summary>
    public void SwitchMode(WeaponEquipmentSlot slot)
    {
        if (!SingletonObject<Bralavik.SceneManager>.Instance.IsBattle)
        {
            return;
        }

        if (SingletonObject<NetworkManager>.Instance == null || SingletonObject<NetworkManager>.Instance.LocalPlayer != currentNetworkPlayer)
        {
            return;
        }
        this.CurrentMainMode = slot;
        if (slot == null)
        {
            this.torpedoSight.gameObject.SwitchActive(false);
            return;
        }
        SingletonObject<GameEventManager>.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerSwitchWeaponMode, new SignalSwitchWeaponParams() { slot = slot });

        if(slot.inventoryItem.IsRequireSelection)
        {
            Debug.Log("slot.Select();");
            slot.Select();
        }

        if (slot.inventoryItem.equipmentType == EquipmentTypes.Torpedo)
        {
            this.torpedoSight.gameObject.SwitchActive(true);
        }
        else
        {
            if (this.torpedoSight != null && this.torpedoSight.gameObject != null)
                this.torpedoSight.gameObject.SwitchActive(false);
        }
            
    }

    /// <summary>
    /// Returns the first slot whose item has the given equipment type, or null.
    /// </summary>
    public WeaponEquipmentSlot GetSlotByWeaponType(EquipmentTypes type)
    {
        WeaponEquipmentSlot result = null;

        result = slots.FirstOrDefault(x=>x != null && x.inventoryItem != null && x.inventoryItem.equipmentType == type);
        
        return result;
    }

    public void SetDirection(Vector3 direction)
    {
        if (mountController != null)
        {
            mountController.RotateAllToDirection(direction);
        }
    }
    public void AimTo(Vector3 target)
    {
        if (mountController != null)
        {
            mountController.RotateAllTo(target);
        }
    }
    public void AimToForWeaponType(Vector3 target, EquipmentTypes Types)
    {
        if (mountController != null)
        {
            mountController.RotateTypeTo(target, Types);
        }
    }

    /// <summary>
    /// Returns false when there is no mountController; otherwise reports whether the torpedoes are
    /// rotated onto target.
    /// </summary>
    public bool TorpedosTargetIsLock(Vector3 target)
    {
        if (mountController != null)
        {
           return mountController.TorpedoIsRotated(target);
        }
        return false;
    }

    /// <summary>
    /// Only the owner of this view runs this in battle. It keeps the camera's torpedo mode in step
    /// with the main mode, reselects a torpedo main slot every frame, and ticks every slot.
    /// </summary>
    void Update()
    {
        if (BattleManager.ExitInProgress)
            return;

        if (SingletonObject<Bralavik.SceneManager>.Instance.IsBattle 
            && photonView != null)
        {
            if (photonView.isMine && photonView.owner != null)
            {
                if (this.CurrentMainMode != null && this.CurrentMainMode.inventoryItem.equipmentType == EquipmentTypes.Torpedo)
                {
                    SingletonObject<CameraControl>.Instance.TorpedoModActive = true;
                    this.CurrentMainMode.Select();
                }
                else
                {
                    SingletonObject<CameraControl>.Instance.TorpedoModActive = false;
                }

                foreach (WeaponEquipmentSlot slot in slots)
                {
                    if (slot != null)
                        slot.Update();
                }
            }
        }
    }


    /// <summary>
    /// Uses only the first weapon of the slot. DPS and alpha scale by weapon count and barrels,
    /// both are halved for SubCannon, and alpha is halved again for splitAlpha. For example, 2
    /// weapons with 3 barrels and shell damage 100 give alpha 600, which becomes 300 for a
    /// SubCannon and 150 if also split. Returns empty when DPS is not positive or the slot has no
    /// weapons.
    /// </summary>
    public string GetSlotDescription(int slotId)
    {
        string result = string.Empty;
        if (slots[slotId] != null)
        {
            foreach (Weapon w in slots[slotId].weapons)
            {
                float baseDPS = w.GetBaseDPS() * slots[slotId].weapons.Count * w.barrels;
                int baseAlpha = w.GetBaseValueСharacteristics(CharacteristicsEnum.ShellDamage) * slots[slotId].weapons.Count * w.barrels;
                int baseRange = w.GetBaseValueСharacteristics(CharacteristicsEnum.FiringRange);
                if (w is SubCannon)
                {
                    baseDPS /= 2;
                    baseAlpha /= 2;
                }
                if (w.splitAlpha)
                {
                    baseAlpha /= 2;
                }

                if (baseDPS > 0)
                    result = string.Format(ScriptLocalization.Get("stats/WEAPON_STAT"), (int)baseDPS, baseAlpha, baseRange);

                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Same first-weapon rule as GetSlotDescription, but without barrels. Returns 0 when the slot
    /// has no weapons.
    /// </summary>
    public float GetSlotBaseDPS(int slotId)
    {
        foreach (Weapon w in slots[slotId].weapons)
        {
            float baseDPS = w.GetBaseDPS() * slots[slotId].weapons.Count;
            if (w is SubCannon)
            {
                baseDPS /= 2;
            }
            return baseDPS;
        }
        return 0;
    }

    /// <summary>
    /// Alpha is halved only once even when both SubCannon and splitAlpha apply, unlike
    /// GetSlotDescription.
    /// </summary>
    public float GetSlotBaseAlpha(int slotId)
    {
        foreach (Weapon w in slots[slotId].weapons)
        {
            int baseAlpha = w.GetBaseValueСharacteristics(CharacteristicsEnum.ShellDamage) * slots[slotId].weapons.Count;
            if (w is SubCannon || w.splitAlpha)
            {
                baseAlpha /= 2;
            }
            return baseAlpha;
        }
        return 0;
    }

    /// <summary>
    /// Passes damageVector to the ship's camo applier and to every weapon's applier.
    /// </summary>
    public void SetDamageVisual(Vector3 damageVector)
    {
        ShipCamoApplier camo = currentShip.GetComponentInChildren<ShipCamoApplier>();
        camo.SetDamage(damageVector);
        foreach (WeaponEquipmentSlot slot in slots)
        {
            if (slot != null && slot.weapons != null)
            {
                foreach (Weapon w in slot.weapons)
                {
                    if (w.CamoApplier)
                        w.CamoApplier.SetDamage(damageVector);
                }
            }
        }
    }

    /// <summary>
    /// Highlights the weapons of the matching slot and turns highlighting off on all other slots.
    /// Passing false clears all of them.
    /// </summary>
    public void HighlightSlot(SlotTypes slot, bool on)
    {
        foreach (WeaponEquipmentSlot s in slots)
        {
            if (s == null || s.weapons == null)
                continue;
            foreach (Weapon w in s.weapons)
            {
                if (w.CamoApplier)
                    w.CamoApplier.Highlight(on && s.id == (int)slot);
            }
        }
    }

    /// <summary>
    /// Notifies every weapon, then empties the slots and passes null to SwitchMode, so nothing can
    /// fire until equipment is spawned again.
    /// </summary>
    public void OnDeath()
    {
        foreach (WeaponEquipmentSlot slot in slots)
        {
            if (slot != null && slot.weapons != null)
            {
                foreach (Weapon w in slot.weapons)
                {
                    if (w != null)
                        w.OnDeath();
                }
            }
        }

        for (int i = 0; i < slots.Length; i++)
            slots[i] = null;
        SwitchMode(null);
    }

}
