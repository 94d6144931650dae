/*
 * Builds the ship tree window. OpenWindow rebuilds the lines on every open: it groups the shop's
 * ships by branch id into lines stacked by index, draws each line, selects the current ship if
 * nothing is selected, and records the leaves that show a slot panel. The first Update afterwards
 * draws the connectors, sizes the scroll content and scrolls to the start line. Select shows a
 * ship's preview, class texts and characteristics, then refreshes the slotted leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class TreeViewer : BaseViewer
{
	/// <summary>
	/// Also shows disabled ships; the developer price-check switch has the same effect.
	/// </summary>
	public bool showUnreleased;

	public GameObject viewport;
	public GameObject window;
	public TreeBranch defaultBranch;
	public TreeDrawable defaultLeaf;
	public ShipItemDrawable shipPreview;
	public Text className;
	public Text classSubName;
	public Text classDesc;
	public CharacteristicViewer characteristicViewer;

	List<TreeBranch> branches = new List<TreeBranch>();

	private bool firstUpdated;
	private TreeDrawable lastSelected;

	/// <summary>
	/// Leaves whose slot panel is active. Select redraws them and drops those whose panel has
	/// turned off.
	/// </summary>
	List<TreeDrawable> slotedList = new List<TreeDrawable>();

	void Start()
	{
		defaultBranch.gameObject.SwitchActive(false);
		defaultLeaf.gameObject.SwitchActive(false);
	}

	public int horizontalStep;
	public int verticalStep;
	public int topOffset;

	public override void OpenWindow()
	{
		// Reset so the next Update redoes the connectors and layout for the new lines.
		firstUpdated = false;
		foreach (var a in branches)
		{
			Destroy(a.gameObject);
		}
		branches.Clear();

		// The lowest branch id shifts indices so the topmost line lands on row 0. At least one
		// ship must pass the filter, as Min throws on an empty sequence.
		int minBranchId = SingletonObject<ShopManager>.Instance.GetAvailableShips(-1).Where(x => x.isEnabled || showUnreleased || SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck).Min(x => x.branchId);

		foreach (var shopItem in SingletonObject<ShopManager>.Instance.GetAvailableShips(-1))
		{
			if (!showUnreleased && !shopItem.isEnabled && !SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck) continue;
			var branch = branches.FirstOrDefault(x => x.index == shopItem.branchId);
			if (branch == null)
			{
				branch = Instantiate(defaultBranch, viewport.transform);
				branch.gameObject.SwitchActive(true);

				branches.Add(branch);

				branch.index = shopItem.branchId;

				var targetPos = Vector3.zero;

				// Each line sits verticalStep lower per index. Example: minBranchId -1, index 1, step
				// 150, offset 40 gives y = -340.
				targetPos.y = -(branch.index + Mathf.Abs(minBranchId)) * verticalStep - topOffset;

				branch.transform.GetComponent<RectTransform>().localPosition = targetPos;
			}

			branch.AddShip(shopItem);
		}

		slotedList.Clear();

		// A selection that is still held is kept; otherwise the current ship's leaf becomes
		// selected.
		var currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
		foreach (var branch in branches)
		{
			branch.Draw(this);
			foreach (var item in branch.leaves)
			{
				if (lastSelected == null && item.item.item.id.Equals(currentShip.id))
				{
					Select(item);
				}

				if (item.shipDrawable.slotPanel.activeSelf)
				{
					slotedList.Add(item);
				}
			}
		}
	}

	private void Update()
	{
		// Connectors and content size are done one frame after opening, once leaf positions exist.
		// The scroll starts at the branch with index 0, or at the topmost one when none has it.
		if (!firstUpdated)
		{
			foreach (TreeBranch t in branches)
			{
				t.DrawArrow(branches);
			}

			var content = (RectTransform)viewport.transform;
			float minV = 0;
			float maxV = 0;
			float minH = 0;
			float maxH = 0;
			foreach (RectTransform item in viewport.transform)
			{
				minV = Mathf.Min(minV, item.offsetMin.y);
				maxV = Mathf.Max(maxV, item.offsetMax.y);

				minH = Mathf.Min(minH, item.offsetMin.x);
				maxH = Mathf.Max(maxH, item.offsetMax.x);
			}

			// The content covers the children's extent plus 50 units of horizontal and 20 of
			// vertical padding.
			content.sizeDelta = new Vector2(maxH - minH + 50, maxV - minV + 20);

			var firstBranch = branches.FirstOrDefault(x => x.index == 0) ?? branches.OrderBy(x => x.index).First();

			var scroll = window.GetComponentInChildren<ScrollRect>();
			// The vertical scroll is the start line's distance from the top plus 400, divided by
			// the content height.
			scroll.verticalNormalizedPosition =  (-firstBranch.transform.localPosition.y + 400) / content.sizeDelta.y;
			scroll.horizontalNormalizedPosition = 0;

			firstUpdated = true;
		}
	}

	public void Select(TreeDrawable drawable)
	{
		drawable.shipDrawable.SelectButton();
		if (lastSelected != null && lastSelected.gameObject != null)
		{
			lastSelected.shipDrawable.Selected(false);
		}
		lastSelected = drawable;
		lastSelected.shipDrawable.Selected(true);

		shipPreview.DrawShip(drawable.item, ShopShipsViewer.Instance);

		// The branch info for the ship's branch id is used without a null check, so every shown
		// branch needs one.
		var branchInfo = SingletonObject<InventoryManager>.Instance.branches.FirstOrDefault(x => x.index == drawable.item.branchId);
		className.text = branchInfo.GetName();
		classSubName.text = branchInfo.GetSubtitle();
		classDesc.text = branchInfo.GetDescription();

        if (characteristicViewer && drawable.item.item is IСharacteristicsItem)
        {
            characteristicViewer.SetName(drawable.item.item.DisplayName.ToUpper(), drawable.item.item.itemType == ItemTypeEnum.Ship);
            var item = drawable.item.item as IСharacteristicsItem;
            foreach (var f in item.BaseСharacteristics)
            {
                characteristicViewer.DrawCharacteristic(f.type, item);
            }
        }

		// Slotted leaves are redrawn after the selection changes. Those whose slot panel turned
		// off are dropped, and the new leaf is added if its panel shows.
		foreach (var item in slotedList)
		{
			item.shipDrawable.DrawShip(item.item, ShopShipsViewer.Instance);
		}
		slotedList.RemoveAll(x => !x.shipDrawable.slotPanel.activeSelf);
		if (drawable.shipDrawable.slotPanel.activeSelf)
		{
			slotedList.Add(drawable);
		}
	}

	public void Close()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.ForgetLast();
		ToShop();
	}

	/// <summary>
	/// Shows the selected ship in the fleet window, so a selection must exist. It is then cleared
	/// so the next open selects the current ship.
	/// </summary>
	public void ToShop()
	{
		SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Fleet");
		ShopShipsViewer.Instance.SelectCurrentType(-3);
		ShopShipsViewer.Instance.Selected(lastSelected.item, false);
		lastSelected = null;
	}
}
