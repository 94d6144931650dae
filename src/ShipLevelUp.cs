/*
 * Fills the level-up window for the player's current ship. It shows the level reached, lists the
 * mount points and weapons that level unlocks, and shows a newly available ship if there is one.
 * The unlocked ship and weapon are kept in fields, so the buttons that lead to the Artillery or
 * Fleet window can preselect them; closing the window clears both. Callers set firstOpen before
 * OpenWindow so the ship is read again. Otherwise the cached ship is reused and the loop animation
 * plays again.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ShipLevelUp : BaseViewer
{
    public bool firstOpen { get; set; }

    public GameObject ShipLevelUpWindow;
    public GameObject newEquipPanel;
    public GameObject newShipPanel;
    public Text LevelText;
    public Text NewEquipText;
    public ShipItemDrawable ShipDrawable;
    /// <summary>
    /// Set in Awake. ShipProfileViewer.LevelUp sets firstOpen through this reference before it
    /// opens the window.
    /// </summary>
    public static ShipLevelUp Instance;

    public Animator animator;

    private InventoryInfoItem ship;

    private ShipShopItem unlockedShip;

    private WeaponShopItem unlockedWeapon;

    private void Awake()
    {
        Instance = this;
    }

    public override void OpenWindow()
    {
        // Only the first open after firstOpen is set reads the current ship. Later opens reuse the
        // ship cached then.
        if (firstOpen)
        {
            ship = InventoryManager.Instance.GetPlayerCurrentShipInfoItem();
            firstOpen = false;
        }
        else
        {
            animator.Play("levelup_loop");
        }
        var level = InventoryManager.Instance.GetLevelUpgradesInShip(ship.item);
        LevelText.text = level.ToString();
        string s = GetNewEquipForLevel(level);
        // newEquipPanel shows only for a level that unlocks equipment.
        if (s != string.Empty)
        {
            newEquipPanel.SetActive(true);
            NewEquipText.text = s;
        }
        else
        {
            newEquipPanel.SetActive(false);
        }
        ShipShopItem shopItem = ShopManager.Instance.ships.FirstOrDefault(x => x.item.id.Equals(ship.item.id));
        // Takes the first available ship whose IsNew returns true for the current ship's shop
        // entry.
        var newShip = ShopManager.Instance.GetAvailableShips().FirstOrDefault(x => x.IsNew(shopItem));
        if (newShip != null)
        {
            // The tutorial stage only moves forward. The new-ship message is shown only when the
            // player is still before OpenNewShip.
            if (PlayerInfo.Instance.CurrentTutorialStage < PlayerInfo.TutorialStage.OpenNewShip)
            {
                PlayerInfo.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.OpenNewShip;
                HangarTutorialViewer.Instance.ShowMessageAboutNewShip();
            }
            newShipPanel.SetActive(true);
            ShipDrawable.DrawShip((ShipInventoryItem)newShip.item);
            unlockedShip = newShip;
        }
        else
        {
            newShipPanel.SetActive(false);
            unlockedShip = null;
        }
    }

    /// <summary>
    /// Builds one line per equipment type that has mount points requiring exactly this level. For
    /// example, two such points that allow type 1 give "+2 " plus the localized
    /// "items/&lt;type&gt;" name. It then adds the display name of each weapon whose ShipLevel cost
    /// equals the level. unlockedWeapon is reset first and ends as the last matching weapon. The
    /// ship is read afresh here rather than taken from the cached field.
    /// </summary>
    private string GetNewEquipForLevel(int level)
    {
        InventoryInfoItem ship = InventoryManager.Instance.GetPlayerCurrentShipInfoItem();
        var equipment = PreviewPlayer.GetCurrentEquipment();
        var mountPoints = equipment.mountController.GetMountPoints();
        string s = string.Empty;
        // Indices 0 to 3 are cast to EquipmentTypes, so only the first four type values are
        // counted.
        for (int i = 0; i < 4; i++)
        {
            var num = mountPoints.Count(x => x.levelRequire == level && x.allowedTypes.Contains((EquipmentTypes)i));
            if (num > 0)
            {
                if (s != String.Empty) s += "\n";
                s += "+" + num + " " + I2.Loc.ScriptLocalization.Get("items/" + ((EquipmentTypes)i));
            }
        }
        var weapons = ShopManager.Instance.GetAvailableWeapons(ship.item);
        unlockedWeapon = null;
        foreach (var weapon in weapons)
        {
            var levelCost = weapon.cost.GetCost(CurrencyType.ShipLevel);
            if (levelCost != null && (int)levelCost.cost == level)
            {
                if (s != String.Empty) s += "\n";
                s += weapon.item.DisplayName;
                unlockedWeapon = weapon;
            }
        }
        return s;
    }

    public void CloseLevelUpWindow()
    {
        unlockedWeapon = null;
        unlockedShip = null;
        MainMenuWindowsBase.Instance.GoMain(true);
        MainMenuWindowsBase.Instance.OpenWindow("ShipProfile");
    }

    public void ToEquipWindow()
    {
        // When no ship was unlocked, the previous window is dropped from history before Artillery
        // opens.
        if (unlockedShip == null) MainMenuWindowsBase.Instance.ForgetLast();
        MainMenuWindowsBase.Instance.OpenWindow("Artillery");
        HangarTutorialViewer.Instance.OpenArtillery();
        if (unlockedWeapon != null)
        {
            // The current ship is selected in the ship shop first. Then the tab comes from the
            // weapon's first slot, and then the weapon itself.
            ShopShipsViewer.Instance.Selected(ShopManager.Instance.GetAvailableShips().FirstOrDefault(x => x.item.id.Equals(ship.item.id)), false);
            ShopWeaponsViewer.Instance.SelectCurrentType((int)unlockedWeapon.slots[0]);
            ShopWeaponsViewer.Instance.Selected(unlockedWeapon, false);
        }
    }

    public void ToFleetWindow()
    {
        // History is dropped when no weapon was unlocked or when the new-ship tutorial stage is
        // active.
        if (unlockedWeapon == null || PlayerInfo.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.OpenNewShip) MainMenuWindowsBase.Instance.ForgetLast();
        MainMenuWindowsBase.Instance.OpenWindow("Fleet");
        if (unlockedShip != null)
        {
            ShopShipsViewer.Instance.Selected(unlockedShip, false);
        }
    }
}
