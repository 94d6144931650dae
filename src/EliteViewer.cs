/*
 * Elite progress window for the current ship. OpenWindow assigns roles to six slot drawables and
 * draws the matching weapon or cosmetic item in each. It then shows either the upgrade progress
 * bar or the congratulation panel, depending on whether the ship is already elite. The window also
 * listens for upgrade-complete events to recheck elite status. Its preview button opens photo mode
 * with the elite look applied only until photo mode closes.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EliteViewer : BaseViewer
{
	public GameObject[] slotPanels;
	public Sprite emptyIcon;
	public Text titleText;
	public Image progressbarImage;
	public Text progressbarText;
	public GameObject subsystemPanel;
	public GameObject bonusPanel;
	public GameObject congratulationPanel;


	bool lastElite = false;



	/// <summary>
	/// Filled in Start from the children of slotPanels in hierarchy order. OpenWindow indexes it
	/// from 0 to 5, so at least six drawables are required.
	/// </summary>
	List<InventoryItemDrawable> slots = new List<InventoryItemDrawable>();
	public static EliteViewer Instance { get; private set; }

	protected void Awake()
	{
		// Assigned on every Awake, so the static points to the most recently awakened instance.
		Instance = this;
	}

	void Start()
	{
		foreach (GameObject go in slotPanels)
		{
			InventoryItemDrawable[] drawables = go.GetComponentsInChildren<InventoryItemDrawable>();
			foreach (InventoryItemDrawable drawable in drawables)
			{
				slots.Add(drawable);
			}
		}

		SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.UpgradeComplete, OnUpgrade);
	}
	public void OnUpgrade(SignalParams parameters)
	{
		PreviewPlayer.GetCurrentEquipment().RecheckElite();
	}
	void OnDestroy()
	{
		// The manager may already be destroyed when this window is torn down, so it is checked
		// before the listener is removed.
		if (SingletonObject<GameEventManager>.Instance)
		{
			SingletonObject<GameEventManager>.Instance.RemoveListener(GameEventTypeEnum.UpgradeComplete, OnUpgrade);
		}

	}

	public override void OpenWindow()
	{
		InventoryInfoItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShipItem();
		lastElite = currentShip.IsEliteShip();

		slots[0].slot = SlotTypes.first;
		slots[1].slot = SlotTypes.second;
		slots[2].slot = SlotTypes.third;

		slots[0].itemType = ItemTypeEnum.Weapon;
		slots[1].itemType = ItemTypeEnum.Weapon;
		slots[2].itemType = ItemTypeEnum.Weapon;
		
		slots[3].itemType = ItemTypeEnum.Camo;
		slots[4].itemType = ItemTypeEnum.Horn;
		slots[5].itemType = ItemTypeEnum.Flag;

		int maxLevel = (currentShip.item as ShipInventoryItem).subsystemMaxLevel;

		SetWeapon(0, maxLevel, SlotTypes.first, currentShip);
		SetWeapon(1, maxLevel, SlotTypes.second, currentShip);
		SetWeapon(2, maxLevel, SlotTypes.third, currentShip);

		// Ordering by isUsed descending puts an equipped item first. With no item of the type,
		// FirstOrDefault passes null to Draw.
		slots[3].Draw(
			currentShip.containsItems
			.Where(x => x.item.itemType == ItemTypeEnum.Camo)
			.OrderByDescending(x => x.isUsed)
			.FirstOrDefault(), 
			this
		);
		slots[4].Draw(
			currentShip.containsItems
			.Where(x => x.item.itemType == ItemTypeEnum.Horn)
			.OrderByDescending(x => x.isUsed)
			.FirstOrDefault(), 
			this
		);
		slots[5].Draw(
			currentShip.containsItems
			.Where(x => x.item.itemType == ItemTypeEnum.Flag)
			.OrderByDescending(x => x.isUsed)
			.FirstOrDefault(), 
			this
		);

		subsystemPanel.SwitchActive(!lastElite);
		bonusPanel.SwitchActive(!lastElite);
		congratulationPanel.SwitchActive(lastElite);

		if (!lastElite)
		{
			// Each subsystem level needs four upgrades. For example, subsystemMaxLevel 2 gives a
			// max of 12, and holding 9 upgrades shows "9/12" with a fill of 0.75.
			int max = ((currentShip.item as ShipInventoryItem).subsystemMaxLevel + 1) * 4;
			int haveCount = currentShip.containsItems.Where(x => x.item.itemType == ItemTypeEnum.Upgrade).Sum(x => (int)x.count);
			progressbarText.text = haveCount + "/" + max;
			progressbarImage.fillAmount = (float)haveCount / (float)max;
		}
		titleText.text = I2.Loc.ScriptLocalization.Get("ElitProgress").ToUpper() + " " + currentShip.GetElitePercent() + "%";
	}

	private void SetWeapon(int id, int upsMax, SlotTypes slot, InventoryInfoItem ship)
	{
		// Among the weapons in this slot, the one whose contained items have the highest total
		// count is chosen.
		InventoryInfoItem weapon = ship.containsItems
		.Where(x => x.item.itemType == ItemTypeEnum.Weapon && x.Slot == slot)
			.OrderByDescending(x => x.containsItems.Sum(y => (int)y.count)).FirstOrDefault();
		if (weapon == null)
		{
			weapon = ship.containsItems
				.Where(x => x.item.itemType == ItemTypeEnum.Weapon && x.Slot == slot && x.isUsed).FirstOrDefault();
		}

		slots[id].Draw(weapon, this);
	}

	public void OnSubsystemsClick()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("ShipProfile");
	}

	public void OnPreviewClick()
	{
		SingletonObject<PhotoMode>.Instance.OpenCurrentPhotoMode();
		PreviewPlayer.SetParadeCamera();

		if (!lastElite)
		{
			// A ship that is not yet elite is shown with the elite look during the preview, and it
			// is switched back when photo mode closes.
			PreviewPlayer.GetCurrentEquipment().SetElite(true, false);
			SingletonObject<PhotoMode>.Instance.SetOnCloseEvent(
				() =>
				{
					PreviewPlayer.GetCurrentEquipment().SetElite(false, false);
				}
			);

		}

	}

	public void OnCloseClick()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);
	}

	public void OnAchieveElite()
	{
		PreviewPlayer.SetParadeCamera();
		SingletonObject<PhotoMode>.Instance.OpenCurrentPhotoModeElite();

		// The elite effect runs only while photo mode is open, and closing photo mode stops it.
		PreviewPlayer.ShowEliteEffect();
		SingletonObject<PhotoMode>.Instance.SetOnCloseEvent(
				() =>
				{
					PreviewPlayer.StopEliteEffect();
				}
			);
	}
}
