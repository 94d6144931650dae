/*
 * Lists the weapons the current ship can mount in one slot type, buys one into that slot and
 * upgrades an owned one with soft currency. UpdateContent rebuilds one drawable per available
 * weapon, fills the slot headers and selects the weapon the ship uses, or else the first listed
 * one. Selected highlights its drawable, fills characteristics and level info, and, when an
 * upgrade is possible, calls ShowUpgrade, which stores the cost StartUpgrade later spends.
 * currentType, the slot type, is shared by the listing, buying and the switch event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

using I2.Loc;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Weapon shop view
/// Display all weapon that apropriate by category for current ship
/// </summary>
public class ShopWeaponsViewer : BaseShopViewer
{
	/// <summary>
	/// Info for barrel
	/// </summary>
	[Space(10)]
	public Text barrelsInfo;
	public Text upgradePriceText;
	public Text maxLevelText;
	
	public GameObject buyedPanel;
	public Text curLevelText;

	public GameObject upgradePanel;
	public Text nextLevelText;

	/// <summary>
	/// Entry i is the header for slot type i.
	/// </summary>
	public Text[] slotsHeaders;

	public List<WeaponItemDrawable> drawables;
    
    /// <summary>
    /// current weapon type
    /// </summary>
    public SlotTypes currentType { get; protected set; }
	public UpgradeDrawable weaponUpgrade;
    /// <summary>
    /// Set by ShowUpgrade and spent by StartUpgrade, so StartUpgrade uses the cost of the last
    /// weapon ShowUpgrade handled.
    /// </summary>
    private CurrencyCost currentUpgradeCost;

	/// <summary>
	/// Singletone access
	/// </summary>
	public static ShopWeaponsViewer Instance { get; private set; }

	/// <summary>
	/// Initialization
	/// </summary>
	protected void Awake()
	{
		Instance = this;
		// Listing begins with the first slot type.
		currentType = SlotTypes.first;
	}

	public virtual void SelectCurrentType(int i)
	{
		// The list is rebuilt only when the slot type changes, but the panel is opened on every
		// call when a panel manager exists.
		if((int)currentType != i)
		{
			currentType = (SlotTypes)i;
			UpdateContent();
		}

		if(panelManager)
		{
			panelManager.OpenPanel(i);
		}
	}

	public override void OpenWindow()
	{
		UpdateContent();
	}

	/// <summary>
	/// Get selected item
	/// </summary>
	public override void UpdateContent()
	{
		base.UpdateContent();

		// Prepare drawables
		drawables = new List<WeaponItemDrawable>();
		ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		InventoryInfoItem currentShipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
		bool hasShip = SingletonObject<InventoryManager>.Instance.HasItem(currentShip);

		// Buy buttons are visible only when the player owns the current ship.
		buyButtonsPanel.SwitchActive(hasShip);

		BaseShopItem lastItem = null;
		// Prepare drawables
		foreach(var weapon in SingletonObject<ShopManager>.Instance.GetAvailableWeapons(currentShip, currentType))
		{
			// Create drawable prefab
			var obj = Instantiate(drawablePrefab, content);
			obj.gameObject.SwitchActive(true);
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.name = weapon.item.id;

			// Add weapon drawable to list for better fast access
			var drawable = obj.GetComponent<WeaponItemDrawable>();
			drawable.DrawWeapon(weapon, this);
			drawables.Add(drawable);

			// When the ship is owned, the first listed weapon that the ship holds and marks as
			// used becomes the selection.
			if(hasShip && lastItem == null)
			{
				var info = currentShipInfo.containsItems.Find(x => x.item == weapon.item);
				if(info != null && info.isUsed)
				{
					lastItem = weapon;
				}
			}
		}

		UpdateHeaders();

		// Falls back to the first drawable when no used weapon was found; selection is forced.
		Selected(lastItem ?? drawables[0].ShopItem, true);
	}

	/// <summary>
	/// Select active item
	/// </summary>
	public override void Selected(BaseShopItem item, bool force = false)
	{
		base.Selected(item, force);

		// currentItem is set after base.Selected, so the code below reads the new item.
		currentItem = item;

		foreach(var drawable in drawables)
		{
			drawable.Selected(drawable.ShopItem == item);
		}

		var currentShipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();

		if(barrelsInfo)
		{
			var weapon = (Weapon)currentItem.item;
			barrelsInfo.text = PreviewPlayer.GetCurrentEquipmentDescription(weapon);
		}

		characteristicViewer.CreateAutoCounters(SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem(), (currentItem.item as Weapon).GetCharacteristicsForShop());

		var info = currentShipInfo.containsItems.Find(x => x.item == currentItem.item);

		// The upgrade panel is hidden first and only ShowUpgrade turns it on again.
		upgradePanel.SwitchActive(false);
		// Level info needs the weapon on the ship and an upgrade item; with no upgrade record the
		// level reads 0 and the bar fills as 0 of 1.
		if(info != null && ((Weapon)currentItem.item).upgrade != null)
		{
			buyedPanel.SwitchActive(true);
			InventoryInfoItem currentWeaponInfo = SingletonObject<InventoryManager>.Instance.GetUpgradeInCurrentShipInventoryItem(currentItem.item, ((Weapon)currentItem.item).upgrade);
			curLevelText.text = currentWeaponInfo != null ? currentWeaponInfo.count.ToString() : 0.ToString();
			weaponUpgrade.DrawUpgrade(((Weapon)currentItem.item).upgrade);
			if(currentWeaponInfo != null)
				weaponUpgrade.UpdateProgressFill((int)currentWeaponInfo.count, SingletonObject<InventoryManager>.Instance.GetCurrentShip().subsystemMaxLevel);
			else
				weaponUpgrade.UpdateProgressFill(0, 1);
		}
		else
		{
			buyedPanel.SwitchActive(false);
		}

		// Offering the upgrade also requires the shop item not to be locally locked.
		if(info != null && ((Weapon)currentItem.item).upgrade != null && !currentItem.IsLocalLocked())
		{
			Debug.Log("ShowUpgrade");
			ShowUpgrade();
		}
	}

	/// <summary>
	/// Raises the switch event with the current item and slot type instead of running the base
	/// switch.
	/// </summary>
	protected override void SwitchItem()
	{
		// tell subscribers that weapon switch
		if(switchWeaponEvent != null)
			switchWeaponEvent(currentItem as WeaponShopItem, currentType);
	}

	protected override void CompleteBuy(CurrencyCost cost)
	{
		// Ship info is fetched before the purchase is added to the current ship.
		InventoryInfoItem shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<InventoryManager>.Instance.GetCurrentShip());

		// buy item: add to player
		InventoryInfoItem boughtWeapon = SingletonObject<InventoryManager>.Instance.AddItemToShip(SingletonObject<InventoryManager>.Instance.GetCurrentShip(), currentItem.item, 1, 1);

		// remove from  exist item same type
		foreach(InventoryInfoItem weapon in shipInfo.containsItems)
		{
			// Every used weapon in this slot is cleared, then the bought record is marked used in
			// the slot, so it ends as the used weapon there.
			if(weapon.isUsed && weapon.item.itemType == ItemTypeEnum.Weapon && weapon.Slot == ShopWeaponsViewer.Instance.currentType)
				weapon.isUsed = false;
		}

		// select current weapon
		boughtWeapon.isUsed = true;
		boughtWeapon.Slot = ShopWeaponsViewer.Instance.currentType;

		// update prices
		UpdatePrice(currentItem);

		base.CompleteBuy(cost);

		// save
		SingletonObject<InventoryManager>.Instance.SavePlayerItems();

		// redraw weapons
		foreach(var weaponDrawable in drawables)
		{
			// Only the bought weapon's drawable refreshes its lock.
			if(weaponDrawable.ShopItem == currentItem)
				weaponDrawable.UpdateLock();
		}

		PreviewPlayer.UpgradeEffect(SingletonObject<InventoryManager>.Instance.GetCurrentShip());

		// A forced reselect refreshes the level and upgrade panels for the bought weapon.
		Selected(currentItem, true);
	}

	public void ShowUpgrade()
	{
		ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		int maxLevel = currentShip.subsystemMaxLevel;
		UpgradeItem upgradeItem = (( Weapon )currentItem.item).upgrade;

		InventoryInfoItem currentWeaponInfo = SingletonObject<InventoryManager>.Instance.GetUpgradeInCurrentShipInventoryItem(currentItem.item, upgradeItem);
		// The level is the upgrade record's count, or 0 without one; at the ship's maximum the
		// method returns with the panel still hidden.
		int upgradeLevel = currentWeaponInfo != null ? ( int ) currentWeaponInfo.count : 0;

		if(upgradeLevel >= maxLevel)
		{
			return;
		}

		characteristicViewer.DrawCharacteristicUpgradeItem(upgradeItem, SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem(), currentItem.item as Weapon);

		upgradePanel.SwitchActive(true);
		// At level 2 the text reads "2 -> 3" and the soft cost is looked up for level 2.
		nextLevelText.text = string.Concat(upgradeLevel, " -> ", (upgradeLevel + 1).ToString());
		currentUpgradeCost = SingletonObject<ShopManager>.Instance.GetCostItem(upgradeItem).GetCost(CurrencyType.Soft, upgradeLevel);
		upgradePriceText.text = currentUpgradeCost.cost.ToString();
	}

	public void StartUpgrade()
	{
		// Without enough money the soft-currency shop opens and nothing is spent.
		if(!SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(currentUpgradeCost))
		{
			SingletonObject<MainMenuWindowsBase>.Instance.OpenBuySoft();
			return;
		}

		ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();

		SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(ScriptLocalization.Get("common/IMPROVE_LABEL"),
		string.Format(ScriptLocalization.Get("common/REALLY_UPGRADE"), currentItem.item.DisplayName), () =>
		{
			// spend SD for get next level
			SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(currentUpgradeCost, true);

			// After the player confirms, one upgrade level is added with the ship's max level
			// passed along, and the list is rebuilt before the event reports whether the new count
			// equals that max.
			InventoryInfoItem newItem = SingletonObject<InventoryManager>.Instance.AddItemToItem(currentShip, currentItem.item, ((Weapon)currentItem.item).upgrade, 1, currentShip.subsystemMaxLevel);

			HangarTutorialViewer.Instance.WeaponWasUpgraded();
			SingletonObject<PlayerInfo>.Instance.HasWeaponUpgrade = true;

			PreviewPlayer.UpgradeEffect(currentShip);

			UpdateContent();

			SingletonObject<GameEventManager>.Instance.RaiseEvent(GameEventTypeEnum.UpgradeComplete, new SignalUpgradeCompleteParams()
			{
				upgradeType = SignalUpgradeCompleteParams.UpgradeType.weapon, 
				level = (int)newItem.count, 
				topLevel = (int)newItem.count == currentShip.subsystemMaxLevel
			});
		}, () =>
		{
		},
		"common/OK", "common/CANCEL", null);
	}

	/// <summary>
	/// Fill slot1/slot2/slot2 texts
	/// </summary>
	private void UpdateHeaders()
	{
		// An empty header array is skipped; each non-null header shows the category of the first
		// weapon available for its slot index.
		if(slotsHeaders.Length == 0)
			return;
		var currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		for(int i = 0; i < slotsHeaders.Length; i++)
		{
			var availableWeapons = SingletonObject<ShopManager>.Instance.GetAvailableWeapons(currentShip, (SlotTypes)i);
			if(slotsHeaders[i] != null)
			{
				var weapon = availableWeapons.First().item as Weapon;
				slotsHeaders[i].text = weapon.GetCategoryLocalizedString().ToUpper();
			}
		}
	}

	public void Close()
	{
		PreviewPlayer.ResetCamera();
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the static access when this viewer is destroyed.
		Instance = null;
	}

	/// <summary>
	/// Subscribers receive the selected weapon item and the slot type it was chosen for.
	/// </summary>
	public delegate void SwitchWeaponItemDelegate(WeaponShopItem item, SlotTypes type);
	public event SwitchWeaponItemDelegate switchWeaponEvent;
}
