/*
 * Drives the shop tab where the player picks and buys camo, horn, flag and signal items for the
 * current ship. UpdateContent fills the list with one drawable per available item of the current
 * type and selects one of them. Selected marks the chosen item as used on the ship and saves only
 * when a used flag changed. Buying takes a hard-currency price through the base class, or a
 * resource price that can be topped up with hard currency. CompleteBuy then equips the item. From
 * OpenWindow until Close unsubscribes, the resource counter is redrawn on every currency change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopCustomizeViewer : BaseShopViewer
{
	public List<BaseItemDrawable> drawables;
	public UnityEngine.UI.Text descriptionText;
	public GameObject playSoundPanel;
	public GameObject statsPanel;
	public CurrencyDrawable resourceCurrency;

	/// <summary>
	/// Hides the base class's Instance; set in Awake and cleared in OnDestroy.
	/// </summary>
	new public static ShopCustomizeViewer Instance
	{
		get; private set;
	}
	public ItemTypeEnum currentType
	{
		get; protected set;
	}

	/// <summary>
	/// Hides the base event; SwitchItem and CompleteBuy raise this one with the current item.
	/// </summary>
	public new event SwitchItemDelegate switchEvent;

	protected void Awake()
	{
		Instance = this;
		currentType = ItemTypeEnum.Camo;
		// currentType already equals Camo here, so this call skips the rebuild and only opens the
		// panel and sets the description text.
		SelectCurrentType((int)currentType);
	}

	protected override void SwitchItem()
	{
		if (switchEvent != null)
		{
			switchEvent(currentItem);
		}
	}

	public override void OpenWindow()
	{
		base.OpenWindow();
		UpdateContent();
		DrawResource();
		SingletonObject<CurrencyManager>.Instance.eventCurrencyValueChange += ChangeCurrency;
	}

	public override void UpdateContent()
	{
		base.UpdateContent();

		// A fresh list is built on each rebuild; Selected and CompleteBuy walk it to find
		// drawables.
		drawables = new List<BaseItemDrawable>();

		ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		InventoryInfoItem playerShip = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
		bool hasCurrentShip = SingletonObject<InventoryManager>.Instance.HasItem(currentShip);

		// Buy buttons are active only when the player owns the current ship.
		buyButtonsPanel.SwitchActive(hasCurrentShip);

		BaseShopItem itemForSelect = null;

		IEnumerable<BaseShopItem> shopItems = null;
		if (currentType == ItemTypeEnum.Camo)
		{
			shopItems = SingletonObject<ShopManager>.Instance.GetAvailableCamos(currentShip);
		}
		else if (currentType == ItemTypeEnum.Horn)
		{
			shopItems = SingletonObject<ShopManager>.Instance.GetAvailableHorns(currentShip);
		}
		else if (currentType == ItemTypeEnum.Flag)
		{
			shopItems = SingletonObject<ShopManager>.Instance.GetAvailableFlags(currentShip);
		}
		else if (currentType == ItemTypeEnum.Signal)
		{
			shopItems = SingletonObject<ShopManager>.Instance.GetAvailableSignalFlags(currentShip);
		}

		// Default items come first, then items from chests; the stable sort keeps the manager's
		// order within each group.
		shopItems = shopItems.OrderByDescending(x => x.isDefault).ThenByDescending(x => x.isFromChest);
		foreach (var shopItem in shopItems)
		{
			GameObject camoObject = Instantiate(drawablePrefab, content);
			camoObject.gameObject.SwitchActive(true);
			camoObject.transform.localScale = new Vector3(1, 1, 1);
			// Each drawable's object is named by its item id.
			camoObject.gameObject.name = shopItem.item.id;

			CamoItemDrawable camoItemDrawable = camoObject.GetComponent<CamoItemDrawable>();
			camoItemDrawable.Draw(shopItem, this);
			drawables.Add(camoItemDrawable);

			// On an owned ship, the first item in list order that is marked used becomes the
			// selection.
			if (hasCurrentShip && itemForSelect == null)
			{
				InventoryInfoItem itemInfo = playerShip.containsItems.Find(x => x.item == shopItem.item);
				if (itemInfo != null && itemInfo.isUsed)
				{
					itemForSelect = shopItem;
				}
			}
		}

		// If no item is marked used, the first default item in the list is chosen instead.
		if (itemForSelect == null)
		{
			foreach (BaseItemDrawable drawable in drawables)
			{
				if (drawable.ShopItem.isDefault)
				{
					itemForSelect = drawable.ShopItem;
					break;
				}
			}
		}

		// With neither a used nor a default item, the first drawable is selected; force is passed
		// on to the base Selected.
		Selected(((itemForSelect == null) ? drawables[0].ShopItem : itemForSelect) as BaseShopItem, true);
	}

	public virtual void SelectCurrentType(int i)
	{
		// Rebuilding happens only on a real type change, and currentItem is cleared first so the
		// new list chooses its own selection.
		if ((int)currentType != i)
		{
			currentItem = null;
			currentType = (ItemTypeEnum)i;
			UpdateContent();
			DrawResource();
		}

		if (panelManager)
		{
			panelManager.OpenPanel((int)i);
		}

		// The key is built from the enum name, for example items/Horn_desc.
		descriptionText.text = I2.Loc.ScriptLocalization.Get("items/" + currentType + "_desc");
	}

	public override void Selected(BaseShopItem item, bool force = false)
	{
		// Several signals may be used at once, so for signals the loop below only switches the
		// chosen one on. For other types it keeps exactly one used item by switching the rest off.
		bool signal = (currentType == ItemTypeEnum.Signal);
		base.Selected(item, force);
		currentItem = item;

		foreach (BaseItemDrawable drawable in drawables)
		{
			drawable.Selected(drawable.ShopItem == item);
		}

		InventoryInfoItem playerShip = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<InventoryManager>.Instance.GetCurrentShip());

		// Saving happens only if some used flag actually changed, so reselecting the equipped item
		// writes nothing.
		bool changeUse = false;
		foreach (InventoryInfoItem i in playerShip.containsItems.Where(i => i.item.itemType == currentType))
		{
			if (!signal)
			{
				if (i.item.id == currentItem.item.id && !i.isUsed)
				{
					i.isUsed = true;
					changeUse = true;
				}
				else if (i.item.id != currentItem.item.id && i.isUsed)
				{
					i.isUsed = false;
					changeUse = true;
				}
			}
			else
			{
				if (i.item.id == currentItem.item.id && !i.isUsed)
				{
					changeUse = true;
					i.isUsed = true;
				}
			}
		}

		playSoundPanel.SwitchActive(currentType == ItemTypeEnum.Horn && !currentItem.isDefault);
		// Stats are shown only for non-default flags and signals whose value list is not empty.
		statsPanel.SwitchActive((currentType == ItemTypeEnum.Flag || currentType == ItemTypeEnum.Signal) && !currentItem.isDefault && (currentItem.item as FlagInventoryItem).values.Length > 0);
		// activeInHierarchy also requires the panel's parents to be active, so counters are built
		// only when the stats are visible.
		if (statsPanel.activeInHierarchy)
		{
			FlagInventoryItem flag = currentItem.item as FlagInventoryItem;
			characteristicViewer.CreateAutoCounters(SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem(), flag.values);
		}

		// Selecting a horn plays its sound, including the forced selection made when the list is
		// rebuilt.
		if (currentType == ItemTypeEnum.Horn)
		{
			PlaySound();
		}

		if (changeUse)
		{
			SingletonObject<InventoryManager>.Instance.SavePlayerItems();
		}
	}

	public override void BuyHardButton()
	{
		CurrencyCost cost = null;
		// Camo, flag and horn items with a hard price go through the base purchase; otherwise
		// their resource price is used.
		if (currentType == ItemTypeEnum.Camo || currentType == ItemTypeEnum.Flag || currentType == ItemTypeEnum.Horn)
		{
			cost = currentItem.cost.GetCost(CurrencyType.Hard);
			if (cost != null)
			{
				base.BuyHardButton();
				return;
			}
			cost = currentItem.cost.GetResourceCost();
			// An item with neither price does nothing.
			if (cost == null) return;
			if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(cost))
			{
				BuyAction(cost);
			}
			else
			{
				int currencyAmount = SingletonObject<CurrencyManager>.Instance.GetCurrency(cost.type).value;
				var resourcePart = new CurrencyCost(cost.type, (int)currencyAmount);
				// The missing resource is converted at the currency's hardConvertCource and the
				// result is truncated. A cost of 100 with 60 held and a rate of 2 asks for 60 of
				// the resource plus 80 hard.
				float amountHard = ((int)cost.cost - (int)currencyAmount) * SingletonObject<CurrencyManager>.Instance.GetCurrency(cost.type).hardConvertCource;
				var hardPart = new CurrencyCost(CurrencyType.Hard, (int)amountHard);
				SingletonObject<MessageBoxManager>.Instance.ShowDoublePriceRequestMessage(
					I2.Loc.ScriptLocalization.Get("common/WARNING"),
					I2.Loc.ScriptLocalization.Get("BUY_ITEM_DOUBLE_REQUEST"),
					() =>
					{
						// On confirm, the held resource part goes to CompleteBuy and the hard part
						// is spent separately.
						CompleteBuy(resourcePart);
						SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(hardPart);
					},
					() => { },
					resourcePart, hardPart
				);
			}
		}
		else
		{
			base.BuyHardButton();
		}
	}

	protected override void CompleteBuy(CurrencyCost cost)
	{
		InventoryInfoItem playerShip = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<InventoryManager>.Instance.GetCurrentShip());
		// boughtItem is marked used only after the loop below, so it ends up equipped even if that
		// loop cleared it.
		InventoryInfoItem boughtItem = SingletonObject<InventoryManager>.Instance.AddItemToShip(SingletonObject<InventoryManager>.Instance.GetCurrentShip(), currentItem.item);

		// Non-signal types keep one used item, so the other items of the same type are unequipped;
		// signals stay stacked.
		if (currentItem.item.itemType != ItemTypeEnum.Signal)
		{
			foreach (InventoryInfoItem i in playerShip.containsItems)
			{
				if (currentItem.item.itemType == i.item.itemType && i.isUsed)
				{
					i.isUsed = false;
				}
			}
		}
		boughtItem.isUsed = true;

		UpdatePrice(currentItem);
		base.CompleteBuy(cost);

		if (switchEvent != null)
		{
			switchEvent(currentItem);
		}
		EliteViewer.Instance.OnUpgrade(null);

		foreach (BaseItemDrawable drawable in drawables)
		{
			if (drawable.ShopItem == currentItem)
			{
				// Only the bought item's drawable refreshes its lock state.
				drawable.UpdateLock();
			}
		}

		SingletonObject<InventoryManager>.Instance.SavePlayerItems();
	}

	public void PlaySound()
	{
		if (currentType == ItemTypeEnum.Horn)
		{
			HornInventoryItem horn = currentItem.item as HornInventoryItem;
			// The as cast gives null for anything that is not a HornInventoryItem, and this Unity
			// object test then skips it.
			if (horn)
			{
				SingletonObject<SoundManager>.Instance.PlayOneSourceSound(horn.sound);
			}
		}
	}
	public void DrawResource()
	{
		if (resourceCurrency)
		{
			resourceCurrency.gameObject.SwitchActive(true);
			if (currentType == ItemTypeEnum.Flag)
			{
				resourceCurrency.Draw(SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Flag));
			}
			else if (currentType == ItemTypeEnum.Camo)
			{
				resourceCurrency.Draw(SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Paint));
			}
			else if (currentType == ItemTypeEnum.Horn)
			{
                resourceCurrency.Draw(SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Horn));
			}
			else
			{
				// Any other type, such as Signal, hides the counter.
				resourceCurrency.gameObject.SwitchActive(false);
			}
		}
	}
	/// <summary>
	/// The arguments are ignored; any currency change redraws the resource for the current type.
	/// </summary>
	protected void ChangeCurrency(CurrencyType type, int value)
	{
		DrawResource();
	}

	public void Close()
	{
		PreviewPlayer.ResetCamera();
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
		// Removes the handler added in OpenWindow, so repeated openings do not stack it.
		SingletonObject<CurrencyManager>.Instance.eventCurrencyValueChange -= ChangeCurrency;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the static reference so it does not keep pointing at a destroyed object.
		Instance = null;
	}
}
