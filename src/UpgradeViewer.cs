/*
 * Drives the ship subsystem upgrade window. It draws one UpgradeDrawable per shop upgrade, tracks
 * the selected upgrade, and shows that upgrade's soft-currency and ship-experience costs.
 * BuyCurrentUpgrade chooses between starting an upgrade, finishing the running one, or
 * accelerating a different one that blocks it. Each choice goes through a confirmation dialog that
 * spends currency and adds the upgrade to the ship. SelectUpgrade is the single refresh path: it
 * is called again with force after every purchase or completion, so texts, colors and progress
 * fills match the new counts.
 */
using System;
using System.Linq;
using Bralavik;
using UnityEngine;
using UnityEngine.UI;
using LocalizationManager = I2.Loc.LocalizationManager;
using ScriptLocalization = I2.Loc.ScriptLocalization;

public class UpgradeViewer : SingletonObject<UpgradeViewer>
{

    public UpgradeDrawable[] upgradeDrawables;

    [Space(10)]
    public GameObject windowObject;
    public Color selectedColor;
    public Color nonSelectedColor;

    [Space(10)]
    public CharacteristicViewer characteristicViewer;

    public CurrencyDrawable currencyDrawable;
    
    public Button buyButton;
    public GameObject actionsPanel;
    public Text upgradeTimeLeftText;
    public Text labelText;
    public Text maxLevelText;

    public Text ExpUpgradeCostText;
    public Text SoftUpgradeCostText;
    

    /// <summary>
    /// True only when an upgrade timer is running and it belongs both to the ship now shown and to
    /// the selected upgrade, matched by id. BuyCurrentUpgrade uses this to tell finishing this
    /// upgrade apart from being blocked by another one.
    /// </summary>
    protected bool CurrentUpgradeInProgress
    {
        get
        {
            var currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
            return (SingletonObject<UpgradesManager>.Instance.UpgradeInProcess &&
                    (currentShip.id == SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.ship.id) &&
                    (SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.item.id == currentUpgrade.id));
        }
    }

    public DropDownMenuViewer dropDownMenuViewer;
    public DropDownMenuViewer dropDownMenuViewerRegions;
    protected UpgradeItem currentUpgrade;
    /// <summary>
    /// Position in ShopManager.upgrades of the last selected upgrade. It stays -1 until
    /// SelectUpgrade finds a match, and SelectLastUpgrade treats -1 as invalid and falls back to
    /// position 0.
    /// </summary>
    private int SelectedUpgradeNumber = -1;

    protected virtual void Start()
    {
        SingletonObject<UpgradesManager>.Instance.eventCompleteUpgrade += CompleteUpgrade;

        // Fills the drawables in order with the shop upgrades and names each GameObject after its
        // upgrade id, then selects the first shop upgrade so the panel starts with a selection.
        for (int i = 0; i < SingletonObject<ShopManager>.Instance.upgrades.Count(x => x.isEnabled); ++i)
        {
            upgradeDrawables[i].DrawUpgrade(SingletonObject<ShopManager>.Instance.upgrades[i].item as UpgradeItem);
            upgradeDrawables[i].gameObject.name = SingletonObject<ShopManager>.Instance.upgrades[i].item.id;
        }
        SelectUpgrade(SingletonObject<ShopManager>.Instance.upgrades[0].item as UpgradeItem);
    }

    /// <summary>
    /// Unsubscribes when destroyed; Start subscribes once, so the completion event also reaches this
    /// viewer while its window is closed.
    /// </summary>
    private void OnDestroy()
    {
        SingletonObject<UpgradesManager>.Instance.eventCompleteUpgrade -= CompleteUpgrade;
    }
    
    /// <summary>
    /// Reselects by the stored position with force, so the panel is redrawn even when the same
    /// upgrade is already current. A position outside the drawable range falls back to the first
    /// shop upgrade.
    /// </summary>
    public virtual void SelectLastUpgrade()
    {
        if (SelectedUpgradeNumber >= 0 && SelectedUpgradeNumber < upgradeDrawables.Length)
        {
            SelectUpgrade(SingletonObject<ShopManager>.Instance.upgrades[SelectedUpgradeNumber].item as UpgradeItem, true);
        }
        else
        {
            Debug.Log("Subsystem number is invalid!");
            SelectUpgrade(SingletonObject<ShopManager>.Instance.upgrades[0].item as UpgradeItem, true);
        }
    }

    public virtual void SelectUpgrade(UpgradeItem upgrade, bool force = false)
    {
        var currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        maxLevelText.text = currentShip.subsystemMaxLevel.ToString();
        // The max-level text is refreshed before this early return, so reselecting the same
        // upgrade without force still shows the current ship's limit.
        if (currentUpgrade == upgrade && !force)
            return;

        currentUpgrade = upgrade;
        // Walks the drawables and the shop upgrades by the same index to record the selected
        // position. A drawable with both sprites assigned shows selection by swapping sprites;
        // otherwise its panelImage is tinted with selectedColor or nonSelectedColor.
        for (int i = 0; i < upgradeDrawables.Length; ++i)
        {
            if (SingletonObject<ShopManager>.Instance.upgrades[i].item as UpgradeItem == upgrade) SelectedUpgradeNumber = i;
            if (upgradeDrawables[i].selected != null && upgradeDrawables[i].notSelected != null)
            {
                if (upgradeDrawables[i].CurrentUpgrade == upgrade)
                {
                    upgradeDrawables[i].panelImage.sprite = upgradeDrawables[i].selected;
                }
                else
                {
                    upgradeDrawables[i].panelImage.sprite = upgradeDrawables[i].notSelected;
                }
            }
            else
            {
                upgradeDrawables[i].panelImage.color = upgradeDrawables[i].CurrentUpgrade == upgrade ? selectedColor : nonSelectedColor;
            }
        }
        characteristicViewer.DrawCharacteristicUpgrade(upgrade, currentShip);
        
        InventoryInfoItem info = SingletonObject<InventoryManager>.Instance.GetUpgradeInShip(currentShip, upgrade);
        // A ship without this upgrade yet counts as level 0, and reaching exactly
        // subsystemMaxLevel hides the buy controls.
        int currentCount = info == null ? 0 : (int)info.count;
        if (currentCount == currentShip.subsystemMaxLevel)
        {
            actionsPanel.gameObject.SwitchActive(false);
        }
        else
        {
            actionsPanel.gameObject.SwitchActive(true);

            // The soft cost depends on this upgrade's current level. The experience cost below is
            // looked up from the number of tech upgrades already in the ship, not from this
            // upgrade's level.
            CurrencyCost currentCost = SingletonObject<ShopManager>.Instance.GetSubsystemCurrencyCost(
                upgrade.id,
                CurrencyType.Soft,
                currentCount, 
                currentShip);

            int currentExpCost = SingletonObject<ShopManager>.Instance.GetSubsystemExpCost(
                SingletonObject<InventoryManager>.Instance.GetTechUpgradesInCurrentShip(), 
                currentShip);

            InventoryInfoItem shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentShip);
            int currentPlayerExp = (int)shipInfo.exp;

            ExpUpgradeCostText.text = currentPlayerExp + " / " + currentExpCost;
            SoftUpgradeCostText.text = currentCost.cost.ToString();

            // Each cost text is colored on its own, but the button also counts free experience.
            // For example, ship exp 300, free exp 200 and cost 400 color the exp text as lacking
            // yet leave Buy enabled, because StartUpgrade can convert the missing 100. Soft
            // currency does not affect the button; BuyCurrentUpgrade handles that case.
            int freeExp = (int)SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.FreeExp).value;
            ExpUpgradeCostText.color = currentPlayerExp >= currentExpCost ? ShipProfileViewer.Instance.goodRestricton : ShipProfileViewer.Instance.badRestricton;
            SoftUpgradeCostText.color = SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(currentCost) ? ShipProfileViewer.Instance.goodRestricton : ShipProfileViewer.Instance.badRestricton;
            buyButton.interactable = currentPlayerExp + freeExp >= currentExpCost;
        }

        for (int i = 0; i < upgradeDrawables.Length; i++)
        {
            upgradeDrawables[i].UpdateProgressFill();
        }
        ShipProfileViewer.Instance.OnSelectUpgrade();
    }

    /// <summary>
    /// When ship experience covers the cost, a single-price dialog asks for confirmation; otherwise
    /// a double-price dialog also shows the missing amount as FreeExp. In that case, confirming
    /// first converts the difference and then deducts the full cost, so cost 400 with exp 300
    /// converts 100 and then subtracts 400. ExpCost and shipInfo are captured when the dialog
    /// opens, so the amounts used are the ones shown and are not recomputed on confirmation.
    /// </summary>
    protected virtual void StartUpgrade(CurrencyCost currentCost, UpgradeShopItem shopUpgrade, int upgradeCount)
    {
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();

        int ExpCost = SingletonObject<ShopManager>.Instance.GetSubsystemExpCost( SingletonObject<InventoryManager>.Instance.GetTechUpgradesInCurrentShip(), currentShip); 
        InventoryInfoItem shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentShip);
        int currentPlayerExp = (int)shipInfo.exp;
        if (currentPlayerExp >= ExpCost)
        {
            SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(
                ScriptLocalization.Get("common/IMPROVE_LABEL"),
                string.Format(ScriptLocalization.Get("common/REALLY_UPGRADE"), currentUpgrade.DisplayName),
                () =>
                {
                    shipInfo.exp -= ExpCost;
                    DoUpgrade(currentShip, currentCost);
                },
                () => { },
                "common/OK",
                "common/CANCEL",
                currentCost
                );
        }
        else
        {
            int CostDelta = ExpCost - currentPlayerExp;
            CurrencyCost costFreeExp = new CurrencyCost(CurrencyType.FreeExp, CostDelta);
            SingletonObject<MessageBoxManager>.Instance.ShowDoublePriceRequestMessage(
                ScriptLocalization.Get("common/IMPROVE_LABEL"),
                string.Format(ScriptLocalization.Get("common/REALLY_UPGRADE"), currentUpgrade.DisplayName),
                () =>
                {
                    ShipProfileViewer.Instance.TransformFreeExpToShipExp(currentShip, CostDelta);
                    shipInfo.exp -= ExpCost;
                    DoUpgrade(currentShip, currentCost);
                },
                () => { },
                currentCost,
                costFreeExp,
                "common/OK",
                "common/CANCEL"
                );
        }
    }

    /// <summary>
    /// Shared confirmation step for both StartUpgrade dialogs. AddProgressToShipLevelUp must come
    /// after AddUpgradeToShip, because it redraws the panel and reads the ship's tech-upgrade
    /// count, which must already include the new level.
    /// </summary>
    private void DoUpgrade(ShipInventoryItem currentShip, CurrencyCost currentCost)
    {
        buyButton.interactable = true;
        SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(currentCost, true);
        SingletonObject<InventoryManager>.Instance.AddUpgradeToShip(currentShip, currentUpgrade, 1);
        AddProgressToShipLevelUp();
        PreviewPlayer.UpgradeEffect(currentShip);
        upgradeTimeLeftText.gameObject.SwitchActive(true);
        ShipProfileViewer.Instance.OpenWindow();
    }

    /// <summary>
    /// Used when a timer is running for a different upgrade or ship. The dialog names the blocking
    /// upgrade; confirming spends that upgrade's acceleration cost and completes it, but only if
    /// the money still suffices at that moment. Otherwise nothing happens, and the selected
    /// purchase is not started either way.
    /// </summary>
    protected virtual void StartReplace()
    {
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();

        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(
                ScriptLocalization.Get("common/IMPROVE_LABEL"), 
                string.Format(ScriptLocalization.Get("common/IMPROVE_BLOCKED"),
                SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.item.DisplayName),
                () =>
                {
                    if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost))
                    {
                        SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost, true);
                        SingletonObject<UpgradesManager>.Instance.CompleteCurrentUpgrade();
                    }
                },
                () => { },
                "common/OK",
                "common/CANCEL", 
                SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost
                );
    }

    /// <summary>
    /// Finishes the selected upgrade's own running timer. With enough money for the acceleration
    /// cost, a dialog spends it, completes the upgrade and forces a redraw; without enough money,
    /// the hard-currency purchase window opens instead.
    /// </summary>
    protected virtual void StartComplete(CurrencyCost currentCost, UpgradeShopItem shopUpgrade, int upgradeCount)
    {
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost))
        {
            SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(
                ScriptLocalization.Get("common/IMPROVE_DELIVER"),
                string.Format(ScriptLocalization.Get("common/FINISH_UPGRADE"), currentUpgrade.DisplayName),
                () =>
                {
                    SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost, true);
                    SingletonObject<UpgradesManager>.Instance.CompleteCurrentUpgrade();
                    SelectUpgrade(currentUpgrade, true);
                },
                () => { },
                "common/OK",
                "common/CANCEL",
                SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost
            );
        }
        else
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyHard();
        }
    }

    /// <summary>
    /// Clicks are ignored while the ship profile progress bar is animating. Soft currency is
    /// checked before any branch, so lacking it closes both dropdowns and opens the soft-currency
    /// shop even when the click would only have finished or replaced a running upgrade.
    /// </summary>
    public virtual void BuyCurrentUpgrade()
    {
        if ( ShipProfileViewer.Instance.ProgressBarInProgress)
            return;
        
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        var shopUpgrade = SingletonObject<ShopManager>.Instance.upgrades.FirstOrDefault(u => u.item.id == currentUpgrade.id);
        
        InventoryInfoItem info = SingletonObject<InventoryManager>.Instance.GetUpgradeInShip(currentShip, currentUpgrade);
        int currentCount = info == null ? 0 : (int)info.count;

        var currentCost = SingletonObject<ShopManager>.Instance.GetSubsystemCurrencyCost(currentUpgrade.id, CurrencyType.Soft, currentCount, currentShip);

        if (!SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(currentCost))
        {            
            dropDownMenuViewer.Close();
            dropDownMenuViewerRegions.Close();
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuySoft();
            return;
        }

        // With a timer running, the choice is between completing this upgrade or clearing the one
        // that blocks it; with no timer running, a new upgrade starts.
        if (SingletonObject<UpgradesManager>.Instance.UpgradeInProcess)
        {
            if (!CurrentUpgradeInProgress)
                StartReplace();
            else 
                StartComplete(currentCost, shopUpgrade, currentCount);
        }
        else
        {
            StartUpgrade(currentCost, shopUpgrade, currentCount);
        }
    }

    /// <summary>
    /// Overwritten on every AddProgressToShipLevelUp call and read only inside it.
    /// </summary>
    private InventoryInfoItem ship;
    private LevelUpgradeItem upType;

    /// <summary>
    /// Reads how many base levels the ship already has and redraws the panel. While levels remain,
    /// it compares the tech-upgrade count with the next level's subsystemLevel plus the subsystems
    /// needed before that level: for example, thresholds 3 and 5 need 8 installed upgrades for
    /// UpdateProgressFill(true), and fewer pass false. The completion event reports the level count
    /// and sets topLevel when every level is already taken, a case that skips the fill update.
    /// </summary>
    private void AddProgressToShipLevelUp()
    {
        ship = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
        upType = ((ShipInventoryItem)ship.item).baseUpgrade;
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        InventoryInfoItem levelInfo = ship.GetInsideItem(upType);
        int upgradecount = 0;
        if (levelInfo != null)
            upgradecount = (int)levelInfo.count;
        SelectUpgrade(currentUpgrade, true);

        for (int i = 0; i < upgradeDrawables.Length; i++)
        {
            upgradeDrawables[i].UpdateProgressFill();
        }

        if (upgradecount < upType.levels.Length)
        {
            if (SingletonObject<InventoryManager>.Instance.GetTechUpgradesInCurrentShip() >= (int)upType.levels[upgradecount].subsystemLevel + currentShip.GetNeedSubsystemCountBeforeCurrentLevel(upgradecount))
            {
                ShipProfileViewer.Instance.UpdateProgressFill(true);
            }
            else
            {
                ShipProfileViewer.Instance.UpdateProgressFill(false);
            }
        }
        SingletonObject<GameEventManager>.Instance.RaiseEvent(GameEventTypeEnum.UpgradeComplete, new SignalUpgradeCompleteParams()
        {
            upgradeType = SignalUpgradeCompleteParams.UpgradeType.subsystem,
            level = upgradecount,
            topLevel = upgradecount == currentShip.baseUpgrade.levels.Length,
        });
    }

    /// <summary>
    /// Runs every frame but returns at once unless the window is visible and a timer is running.
    /// Only when the running upgrade is the one being shown are its remaining time and acceleration
    /// cost redrawn.
    /// </summary>
    protected virtual void Update()
    {
        if (!windowObject.activeSelf || !SingletonObject<UpgradesManager>.Instance.UpgradeInProcess)
            return;
        ShipInventoryItem currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();

        if (
            currentShip.id == SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.ship.id &&
                (SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.item.id == currentUpgrade.id))
        {
            upgradeTimeLeftText.text = SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.TimeLeft.GetStringLeft(true);
            currencyDrawable.Draw(SingletonObject<UpgradesManager>.Instance.CurrentUpgrade.AccelerateCost);
        }
    }    

    /// <summary>
    /// Handler for UpgradesManager's completion event. It hides the countdown and adds the
    /// completed level to the ship named in the event, which may differ from the ship shown, then
    /// forces a redraw of the current selection.
    /// </summary>
    protected virtual void CompleteUpgrade(UpgradeProcess upgrade)
    {
        upgradeTimeLeftText.gameObject.SwitchActive(false);
        SingletonObject<InventoryManager>.Instance.AddUpgradeToShip(upgrade.ship, upgrade.item, 1);

        SelectUpgrade(currentUpgrade, true);
    }
}
