/*
 * Lists ships in a shop panel filtered by category, keeps one ship selected, and fills the class,
 * weapon, slot and elite details for it. UpdateContent builds one drawable per ship that passes
 * the filter, ordered by tier and level, and makes the previewed or current inventory ship the
 * current item. OpenWindow then passes that item to Selected. Selected links the choice to the
 * ship slot system, keeps the branch field in step and redraws the detail texts. A purchase,
 * whether through the base class or through OnIAPPurchase, ends in CompleteBuy, which adds the
 * ship and its default items to the inventory, saves, and redraws.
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
/// View-controller for ship panel   
/// </summary>
public class ShopShipsViewer : BaseShopViewer
{
	/// <summary>
	/// Values from zero up are passed as ints to ShopManager.GetAvailableShips and
	/// panelManager.OpenPanel, and the negative values are also passed there; UpdateContent adds
	/// extra filtering for my and branch.
	/// </summary>
	enum ShopShipCategory
	{
		branch = -3,
		my = -2,
		all = -1,
		type1 = 0,
		type2 = 1,
		type3 = 2,
	}

	/// <summary>
	/// Starts as my, the panel Start opens, so a later SelectCurrentType with the my value changes
	/// nothing.
	/// </summary>
	private ShopShipCategory currentType = ShopShipCategory.my;

	[Space(10)]
	public List<ShipItemDrawable> shipDrawables;
	public Text classHint;
	public Text className;
	public Text[] weaponInfos;
	public Text[] specLevels;
	public Text slotName;

	public GrowablePanel descriptionPanel;

	[Header("Elite")]
	public GameObject buyedPanel;
	public Image gotoEvolutionBtn;
	public Sprite gotoEvolutionSpriteNormal;
	public Sprite gotoEvolutionSpriteElit;
	public Image gotoEquipBtn;
	public Sprite gotoEquipSpriteNormal;
	public Sprite gotoEquipSpriteElit;
	public Image gotoLookBtn;
	public Sprite gotoLookSpriteNormal;
	public Sprite gotoLookSpriteElit;
	public Text eliteProgressText;

	// Last selected branch
	private int branch = int.MinValue;

	/// <summary>
	/// Singletone access
	/// </summary>
	public static ShopShipsViewer Instance { get; private set; }

	/// <summary>
	/// Initialization
	/// </summary>
	protected virtual void Awake()
	{
		Instance = this;
	}

	protected override void Start()
	{
		base.Start();

		SingletonObject<UpgradesManager>.Instance.eventCompleteUpgrade += CompleteUpgrade;

		// Opens the owned-ships panel so the visible panel matches the initial currentType.
		panelManager.OpenPanel((int)ShopShipCategory.my);
	}

	/// <summary>
	/// Destroy
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Start subscribes once, so the handler is removed only when the viewer is destroyed.
		SingletonObject<UpgradesManager>.Instance.eventCompleteUpgrade -= CompleteUpgrade;
	}

	/// <summary>
	/// Update ship list 
	/// </summary>
	public override void UpdateContent()
	{
		base.UpdateContent();

		// Prepare drawables
		shipDrawables = new List<ShipItemDrawable>();

		// The ship shown in the preview wins; the inventory's current ship is used only when the
		// preview has none.
		ShipInventoryItem currentShip = PreviewPlayer.GetCurrentShip();
		if(currentShip == null)
		{
			currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		}

		// Sort key is tier * 100 + level: a tier 2 ship at level 3 gets 203 and comes after a tier
		// 1 ship at level 50 (150).
		foreach(var item in SingletonObject<ShopManager>.Instance.GetAvailableShips((int)currentType).OrderBy(x => ((ShipInventoryItem)x.item).tier * 100 + ((ShipInventoryItem)x.item).GetValueСharacteristics(CharacteristicsEnum.Level)))
		{
			// In the my category only owned ships are kept; in the branch category only ships
			// whose branchId equals the last selected branch.
			if(currentType == ShopShipCategory.my)
			{
				if(!SingletonObject<InventoryManager>.Instance.HasItem(item.item))
					continue;
			}
			else if(currentType == ShopShipCategory.branch && item.branchId != branch)
			{
				continue;
			}

			// A disabled ship stays hidden unless the player owns it or the dev price-check switch
			// is on.
			if(!item.isEnabled && !SingletonObject<InventoryManager>.Instance.HasItem(item.item) && !SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck)
				continue;

			// Create drawable prefab
			var obj = Instantiate(drawablePrefab, content);
			obj.gameObject.SwitchActive(true);
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.name = item.item.id;

			// Add ship drawable to list for better fast access
			var drawable = obj.GetComponent<ShipItemDrawable>();
			drawable.DrawShip(item, this);
			// The highlight and the currentItem choice below compare the item by reference with
			// the current ship.
			drawable.Selected(item.item == currentShip);
			shipDrawables.Add(drawable);

			// Select current ship
			if(item.item == currentShip)
			{
				// If the current ship was filtered out, currentItem keeps whatever value it had
				// before.
				currentItem = item;
			}
		}
	}

	public override void OpenWindow()
	{
		// The ship slot shop is refreshed before the list is rebuilt, then the current item is
		// selected without force.
		SingletonObject<ShipSlotViewer>.Instance.UpdateShop();
		UpdateContent();
		Selected(currentItem, false);
	}

	protected override void UpdatePrice(BaseShopItem item)
	{
		base.UpdatePrice(item);

		// An owned ship shows the bought panel and hides every IAP bonus object; for an unowned
		// ship only the bought panel is hidden here.
		var buyed = SingletonObject<InventoryManager>.Instance.HasItem(item.item);
		buyedPanel.SwitchActive(buyed);
		if(buyed)
		{
			foreach(var iap in iapBonuses)
				iap.gameObject.SwitchActive(false);
		}
	}

	/// <summary>
	/// Select ship by item
	/// </summary>
	public void Select(InventoryItem item)
	{
		// Switching to the all category rebuilds the list if needed, so the item can be found
		// among the drawables; the first match is selected through its button, and no match
		// selects nothing.
		SelectCurrentType((int)ShopShipCategory.all);

		foreach(var drawable in shipDrawables)
		{
			if(drawable.ShopItem.item == item)
			{
				drawable.SelectButton();
				Debug.Log("select");
				return;
			}
		}
	}

	public override void Selected(BaseShopItem item, bool force = false)
	{
		// A null item leaves every view and field untouched.
		if(item == null)
			return;

		// An owned ship is put into the ship slot viewer; otherwise the slot manager is asked to
		// pick a free slot.
		if(SingletonObject<InventoryManager>.Instance.HasItem(item.item))
		{
			SingletonObject<ShipSlotViewer>.Instance.SetCurrentShip(item.item);
		}
		else
		{
			SingletonObject<ShipSlotManager>.Instance.TrySelectFreeSlot();
		}

		// In branch view, choosing a ship of another branch switches the branch and rebuilds the
		// list; otherwise only the branch field is stored, so the branch lookup below always uses
		// the selected ship's branch.
		if(currentType == ShopShipCategory.branch && branch != (item as ShipShopItem).branchId)
		{
			SelectCurrentBranch((item as ShipShopItem).branchId);
		}
		else
		{
			branch = (item as ShipShopItem).branchId;
		}

		// update prices
		base.Selected(item, force);
		// Read after base.Selected, so the bought panel state checked here is the one that call
		// left; the description shows only if the key items/<name>_desc is localized.
		if(descriptionPanel)
		{
			bool isLocalized = ScriptLocalization.IsLocalized(string.Format("items/{0}_desc", item.item.name));
			descriptionPanel.gameObject.SwitchActive(!buyedPanel.activeInHierarchy && isLocalized);
			if(isLocalized)
				descriptionPanel.text.text = ScriptLocalization.Get(string.Format("items/{0}_desc", item.item.name));
		}

		// if this test ship highlight him
		foreach(var drawable in shipDrawables)
		{
			drawable.Selected(drawable.ShopItem == item);
		}

		// Branch data is matched by its index against the branch field set above.
		var branchItem = SingletonObject<InventoryManager>.Instance.branches.FirstOrDefault(x => x.index == branch);

		classHint.text = branchItem.GetSubtitle();
		className.text = branchItem.GetGroupName().ToUpper();

		// set weapon info titles
		for(int i = 0; i < 3; i++)
		{
			// Slots 0, 1 and 2 each own three consecutive entries in weaponInfos, so slot 1 writes
			// indices 3, 4 and 5; the third entry is written only when the array is long enough,
			// and a slot with no weapon keeps its old texts.
			var availableWeapons = SingletonObject<ShopManager>.Instance.GetAvailableWeapons(this.currentItem.item, (SlotTypes)i);

			if(!availableWeapons.Any())
				continue;

			var weapon = availableWeapons.First();
			if(weapon == null)
				continue;

			Weapon weaponObj = weapon.item as Weapon;

			// Abilities show only their display name and blank the other texts; other weapons show
			// category, equipment description and slot description.
			if(weaponObj is Ability)
			{
				weaponInfos[i * 3].text = weaponObj.DisplayName;
				weaponInfos[i * 3 + 1].text = string.Empty;
				if(weaponInfos.Length > i * 3 + 2) weaponInfos[i * 3 + 2].text = string.Empty;
			}
			else
			{
				weaponInfos[i * 3].text = weaponObj.GetCategoryLocalizedString();
				weaponInfos[i * 3 + 1].text = PreviewPlayer.GetCurrentEquipmentDescription(weaponObj);
				if(weaponInfos.Length > i * 3 + 2) weaponInfos[i * 3 + 2].text = PreviewPlayer.GetSlotCurrentDescription(i);
			}
		}

		// update slot info

		if(slotName)
		{
			// CurrentSlotIndex is zero-based, so index 0 is shown as slot 1.
			slotName.text = string.Format(ScriptLocalization.Get("common/SLOT_NAME"), SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex + 1).ToUpper();
		}

		// Each button takes its elite sprite only when the player model reports that area as
		// elite; with no model all three stay normal and the progress text is not changed.
		if(buyedPanel.activeInHierarchy)
		{
			var model = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentItem.item);

			// Elite status
			gotoEvolutionBtn.sprite = model != null && model.IsEliteSubsystems() ? gotoEvolutionSpriteElit : gotoEvolutionSpriteNormal;
			gotoEquipBtn.sprite = model != null && model.IsEliteWeapon() ? gotoEquipSpriteElit : gotoEquipSpriteNormal;
			gotoLookBtn.sprite = model != null && model.IsEliteCustomize() ? gotoLookSpriteElit : gotoLookSpriteNormal;

			if(model != null)
			{
				eliteProgressText.text = ScriptLocalization.Get("ElitProgress").ToUpper() + " " + model.GetElitePercent() + "%";
			}
		}
	}

	protected override void CompleteBuy(CurrencyCost cost)
	{
		SingletonObject<PhotoMode>.Instance.OpenPhotoMode(currentItem.item as ShipInventoryItem, false);

		// The ship is added to the player first, then each default item is added to that ship and
		// marked used, with weapons also given their slot.
		InventoryInfoItem shipInfoItem = SingletonObject<InventoryManager>.Instance.AddPlayerItem(currentItem.item, 1, 1, false, true);

		foreach(var defaultItem in ((currentItem as ShipShopItem).GetDefaultItems()))
		{
			InventoryInfoItem infoItem = SingletonObject<InventoryManager>.Instance.AddItemToShip(shipInfoItem.item, defaultItem.item, 1, 1);
			infoItem.isUsed = true;
			if(defaultItem.item is Weapon)
				infoItem.Slot = defaultItem.slot;
		}

		// The bought ship's drawable is found by id and redrawn, and UpdatePrice then turns the
		// bought panel on.
		var drawable = shipDrawables.FirstOrDefault(s => s.ShopItem.item.id == currentItem.item.id);

		if(drawable != null)
			drawable.DrawShip(drawable.ShopItem, this);

		UpdatePrice(currentItem);

		if(SingletonObject<ShipSlotViewer>.Instance != null && currentItem.item is ShipInventoryItem)
			SingletonObject<ShipSlotViewer>.Instance.BuyShip(currentItem.item);

		// The new ship becomes the inventory's current ship before base.CompleteBuy runs, and the
		// save follows that call.
		SingletonObject<InventoryManager>.Instance.SetCurrentShip(shipInfoItem.item);

		base.CompleteBuy(cost);

		SingletonObject<InventoryManager>.Instance.SavePlayerItems();

		SwitchItem();
	}

	/// <summary>
	/// upgrade selected item
	/// </summary>
	protected virtual void CompleteUpgrade(UpgradeProcess upgrade)
	{
		// Only a drawable whose item id matches the upgraded ship is redrawn; a ship not in the
		// current list is ignored.
		var drawable = shipDrawables.FirstOrDefault(s => s.ShopItem.item.id == upgrade.ship.id);

		if(drawable != null)
			drawable.DrawShip(drawable.ShopItem, this);
	}

	/// <summary>
	/// Set up equipment type for viewer
	/// </summary>
	public virtual void SelectCurrentType(int i)
	{
		// Passing the current category again neither rebuilds the list nor opens a panel.
		if((int)currentType != i)
		{
			currentType = (ShopShipCategory)i;
			UpdateContent();
			panelManager.OpenPanel(i);
		}
	}

	public virtual void SelectCurrentBranch(int i)
	{
		// Rebuilds when entering the branch category or changing branch; unlike SelectCurrentType
		// it opens no panel.
		if(currentType != ShopShipCategory.branch || branch != i)
		{
			currentType = ShopShipCategory.branch;
			branch = i;
			UpdateContent();
		}
	}

	public override void OnIAPPurchase(Product product, bool success, string info)
	{
		string productId = string.Empty;
		// Only purchases that pass OnPurchaseTest are handled, and the returned productId is
		// matched against the IAP item keys.
		if(IAPManager.OnPurchaseTest(product, success, info, out productId))
		{
			var iapkey = SingletonObject<IAPManager>.Instance.IAPItems.FirstOrDefault(x => x.IAPKey == productId);

			if(iapkey as InventoryIAPItem != null)
			{
				var shipinvitem = iapkey as InventoryIAPItem;
				InventoryItem shipToSelect = null;

				// The ship is the IAP item's own item, or, when that is null and the item is a
				// pack, the ship of the pack's first subitem.
				if(shipinvitem.item != null)
				{
					shipToSelect = shipinvitem.item;
				}
				else if(iapkey as PackIAPItem != null)
				{
					var pack = iapkey as PackIAPItem;
					if(pack.subitems != null && pack.subitems.Length > 0)
						shipToSelect = pack.subitems[0].ship;
				}

				if(shipToSelect != null)
				{
					// If that ship is not in the shop's ship list the method returns before
					// CompleteBuy and without confirming the pending purchase.
					var originalShip = SingletonObject<ShopManager>.Instance.ships.FirstOrDefault(x => x.item.id == shipToSelect.id);

					if(originalShip != null)
					{
						// The ship is selected with force before CompleteBuy(null), which works on
						// currentItem.
						Selected(originalShip, true);
						PreviewPlayer.RestoreAll();
					}
					else
					{
						return;
					}

				}

				CompleteBuy(null);
				// The pending purchase is confirmed only after CompleteBuy has run.
				SingletonObject<IAPManager>.Instance.ConfirmPendingPurchase(product);
			}
		}
	}

	public void Close()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);
		PreviewPlayer.RestoreAll();
		// If the current slot is empty after leaving, the viewer switches to slot 0.
		if(SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item == null)
			SingletonObject<ShipSlotViewer>.Instance.SwitchCurrentSlot(0);
	}

	public void ShowEliteMessage()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Elite");
	}
}
