/*
 * Shows the profile of the ship in the current slot: previous/next slot buttons, free experience,
 * class and specialization, level, a scroll list of what each level unlocks, and a progress bar of
 * subsystem (tech) upgrades toward the next ship level. When the bar animation reaches full,
 * LevelUp adds one level of baseUpgrade, refreshes the views, opens the level-up window, raises
 * UpgradeComplete and records analytics. While the bar animates, navigation, close and buy are
 * disabled, and EndProgressBarUpdate restores them. The fields ship, upType and level are reloaded
 * by OpenWindow and UpdateProgressFill and read by the other methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ShipProfileViewer : BaseViewer
{
    public static ShipProfileViewer Instance { get; private set; }
    [Space(10)]
    public CharacteristicViewer characteristicViewer;
    public GameObject actionsPanel;
    public Text actionsPanelText;
    public Text curLevelText;
    public Text GroupNameText;
    public GameObject ShipLevelUpPanel;
    public GameObject MaxLevelTextPanel;
    public GameObject MaxLevelBotPanel;
    [Space(10)]
    public Text ShipExpText;
    public Image ShipClassIcon; //спеиальность
    public Text ClassSpecText; //спеиальность
    public Text LevelText;
    public Color32 goodRestricton;
    public Color32 badRestricton;
    [Space(10)]
    public ShipItemDrawable shipIcon;
    public ExpLevelUI levelUiItem;
    public GameObject expLevelPanel;

    public ScrollRect scrollRect;

    private InventoryInfoItem ship;

    /// <summary>
    /// Entries built by CreateLevelUpItemsList, highest level first. OpenWindow destroys and clears
    /// them before rebuilding.
    /// </summary>
    private List<ExpLevelUI> levels = new List<ExpLevelUI>();

    private LevelUpgradeItem upType;

    public Image progressImage;

    public ProgressBarDrawable progressBarDrawable;

    public Button NextShip;
    public Button PrevShip;
    public Button CloseButton;
    public Button BuySoftButton;
    /// <summary>
    /// BuySoftButton's interactable state, saved before it is disabled and restored in
    /// EndProgressBarUpdate.
    /// </summary>
    bool buyButtonStoreState;

    public Text FreeExpText;

    /// <summary>
    /// Count of baseUpgrade items installed on the current ship, i.e. its ship level.
    /// </summary>
    private int level;
    /// <summary>
    /// Set in OpenWindow before CreateLevelUpItemsList reads it.
    /// </summary>
    private MountPoint[] points;

    private void Awake()
    {
        Instance = this;
    }

    protected void Start()
    {
    }

    public void _Test_addFreeExp()
    {
    }
    public void _Test_addExp()
    {
    }


    public void _Test_Reopen()
    {
        OpenWindow();
    }

    /// <summary>
    /// Moves only to an occupied previous slot, then reopens to redraw everything for that ship.
    /// </summary>
    public void PrevShipButtonClick()
    {
        int index = SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex;
        if (index - 1 >= 0 && SingletonObject<ShipSlotManager>.Instance.Slots[index - 1].Item != null)
        {
            SingletonObject<ShipSlotViewer>.Instance.SwitchCurrentSlot(index - 1);
            this.OpenWindow();
        }
    }
    public void NextShipButtonClick()
    {
        int index = SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex;
        if (index + 1 < SingletonObject<ShipSlotManager>.Instance.Slots.Length && SingletonObject<ShipSlotManager>.Instance.Slots[index + 1].Item != null)
        {
            SingletonObject<ShipSlotViewer>.Instance.SwitchCurrentSlot(index + 1);
            this.OpenWindow();
        }
    }

    /// <summary>
    /// Recolors existing entries without rebuilding them. Because the list is built highest first,
    /// the entry for level i+1 sits at index Length-i-1 and counts as reached when level &gt; i.
    /// For example, with 5 levels and level 2, indices 4 and 3 (levels 1 and 2) are reached. The
    /// list must already hold entries for this upType.
    /// </summary>
    private void UpdateLevelUpItemsList()
    {
        ship = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
        upType = ((ShipInventoryItem)ship.item).baseUpgrade;
        var info = ship.GetInsideItem(upType);
        if (info != null)
        {
            // With no upgrade info, level keeps its previous value.
            level = (int)info.count;
        }
        for (int i = 0; i < upType.levels.Length; i++)
        {
            Debug.Log("desc = " + levels[i].desc.text);
            levels[upType.levels.Length - i - 1].ChangeColor(level > i);
        }
    }

    /// <summary>
    /// Builds one entry per level, from Length down to 1, so the highest level is at the top. Each
    /// text lists the mount points that level adds, in the same format as ShipLevelUp. It then adds
    /// a localized "UNLOCK" line for each weapon whose ShipLevel cost equals that level. An entry
    /// is drawn as reached when level &gt;= i.
    /// </summary>
    private void CreateLevelUpItemsList()
    {
        for (int i = upType.levels.Length; i > 0; i--)
        {
            var levelUi = Instantiate(levelUiItem, expLevelPanel.transform, true);
            // The entry is created keeping world position, so its scale is reset to one under the
            // panel.
            levelUi.transform.localScale = Vector3.one;
            string s = string.Empty;
            for (int j = 0; j < 4; j++)
            {
                var num = points.Count(x => x.levelRequire == i && x.allowedTypes.Contains((EquipmentTypes)j));
                if (num > 0)
                {
                    if (s != String.Empty) s += "\n";
                    s += "+" + num + " " + I2.Loc.ScriptLocalization.Get("items/" + ((EquipmentTypes)j));
                }
            }
            var weapons = ShopManager.Instance.GetAvailableWeapons(ship.item);
            foreach (var weapon in weapons)
            {
                var levelCost = weapon.cost.GetCost(CurrencyType.ShipLevel);
                if (levelCost != null && (int)levelCost.cost == i)
                {
                    if (s != String.Empty) s += "\n";
                    s += string.Format(I2.Loc.ScriptLocalization.Get("UNLOCK"), I2.Loc.ScriptLocalization.Get("common/" + ((Weapon)weapon.item).equipmentType) + " '" + weapon.item.DisplayName + "'");
                }
            }
            levelUi.Draw(i, s, level >= i);
            levels.Add(levelUi);
        }
    }

    /// <summary>
    /// Order matters: ship and upType are loaded before drawing, and old entries are destroyed
    /// before the early return. A ship without baseUpgrade therefore shows an empty list. points
    /// must be read before the list is built.
    /// </summary>
    public override void OpenWindow()
    {
        Debug.Log("OpenWindow!!!");
        Currency FreeExp = SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.FreeExp);
        FreeExpText.text = FreeExp.value.ToString();
        int index = SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex;
        // Same rule as NextShipButtonClick: the button shows only if the next slot exists and is
        // occupied.
        if (index + 1 < SingletonObject<ShipSlotManager>.Instance.Slots.Length && SingletonObject<ShipSlotManager>.Instance.Slots[index + 1].Item != null)
        {
            NextShip.gameObject.SetActive(true);
        }
        else
        {
            NextShip.gameObject.SetActive(false);
        }
        if (index - 1 >= 0 && SingletonObject<ShipSlotManager>.Instance.Slots[index - 1].Item != null)
        {
            PrevShip.gameObject.SetActive(true);
        }
        else
        {
            PrevShip.gameObject.SetActive(false);
        }

        ship = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();

        upType = ((ShipInventoryItem)ship.item).baseUpgrade;
        shipIcon.DrawShip((ShipInventoryItem)ship.item);
        levels.ForEach(x => Destroy(x.gameObject));
        levels.Clear();
        if (upType == null)
        {
            return;
        }
        var curInfo = ship.GetInsideItem(upType);
        if (curInfo != null)
        {
            level = (int)curInfo.count;
        }
        else
        {
            level = 0;
        }
        // A level at or past the number of levels means the maximum is reached, so the max-level
        // text replaces the level-up panel.
        if (level >= upType.levels.Length)
        {
            ShipLevelUpPanel.SetActive(false);
            MaxLevelTextPanel.SetActive(true);
        }
        else
        {
            ShipLevelUpPanel.SetActive(true);
            MaxLevelTextPanel.SetActive(false);
        }
        MaxLevelBotPanel.SetActive(CurrentShipHasFullUpgrade());

        var equipController = PreviewPlayer.GetCurrentEquipment();
        points = equipController.mountController.GetMountPoints();

        ShipClassIcon.sprite = SingletonObject<CurrencyManager>.Instance.GetSpecialisationCurrencyIcon(((ShipInventoryItem)ship.item).classType);
        ClassSpecText.text = SingletonObject<InventoryManager>.Instance.GetSpecForBranch(ship.item).ToString();
        GroupNameText.text = ShopManager.Instance.GetShip(ship).GetMyBranchInfo().GetGroupName();
        var ts = ClassSpecText.GetComponentInParent<TooltipStarter>();
        ts.isLocalized = false;
        ts.text = string.Format(I2.Loc.ScriptLocalization.Get("spec_desc"), ShopManager.Instance.GetShip(ship).GetMyBranchInfo().GetName());
        LevelText.text = level.ToString();

        UpdateExpText();

        CreateLevelUpItemsList();

        var le = levelUiItem.GetComponent<LayoutElement>();
        var rt = (RectTransform)expLevelPanel.transform;
        // The panel height is sized to fit every entry. For example, preferred height 100, spacing
        // 10 and 5 entries give 550.
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (le.preferredHeight + expLevelPanel.GetComponent<VerticalLayoutGroup>().spacing) * levels.Count);

        // The scroll is moved to the bottom in the next Update rather than here.
        waitForScrollUpdate = true;
        SingletonObject<UpgradeViewer>.Instance.SelectLastUpgrade();

        // The saved state is taken now, so EndProgressBarUpdate below restores the buy button to
        // its current state.
        buyButtonStoreState = BuySoftButton.interactable;

        EndProgressBarUpdate();
        UpdateProgressFill(false);
    }

    private bool waitForScrollUpdate = false;

    void Update()
    {
        if (waitForScrollUpdate)
        {
            scrollRect.verticalNormalizedPosition = 0f;
            waitForScrollUpdate = false;
        }
    }

    /// <summary>
    /// Adds count to the ship's exp, spends the same count of FreeExp, then refreshes the free
    /// experience label.
    /// </summary>
    public void TransformFreeExpToShipExp(ShipInventoryItem Ship, int count)
    {
        InventoryInfoItem ShipInfoItem = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(Ship);
        ShipInfoItem.exp += count;
        CurrencyCost cost = new CurrencyCost(CurrencyType.FreeExp, count);
        SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(cost, true);
        Currency FreeExp = SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.FreeExp);
        FreeExpText.text = FreeExp.value.ToString();
    }

    /// <summary>
    /// Asks for confirmation. Accepting adds one baseUpgrade level to the ship read at call time,
    /// refreshes the slots, plays the effect and reopens the window. Declining does nothing.
    /// </summary>
    public void StartUpgrade()
    {
        var ship = InventoryManager.Instance.GetCurrentShip();
        MessageBoxManager.Instance.ShowRequestMessage(I2.Loc.ScriptLocalization.Get("common/IMPROVE_LABEL"), string.Format(I2.Loc.ScriptLocalization.Get("common/REALLY_UPGRADE"), this.ship.item.DisplayName),
            () =>
            {
                InventoryManager.Instance.AddUpgradeToShip(ship, upType, 1);
                ShipSlotViewer.Instance.UpdateViewer();
                PreviewPlayer.UpgradeEffect(ship);
                OpenWindow();
            },
            () => { });
    }

    /// <summary>
    /// Progress is tech upgrades minus those needed before the current level, over the level's
    /// subsystemLevel. For example, 7 upgrades, 4 needed before and 5 required give "…: 3/5" and an
    /// animated fill of 0.6, ending in EndProgressBarUpdate. A full bar, or lvlup, ends in LevelUp
    /// instead. At max level it returns early and leaves the buttons alone.
    /// </summary>
    public virtual void UpdateProgressFill(bool lvlup = false)
    {
        int techUpgrades = InventoryManager.Instance.GetTechUpgradesInCurrentShip();
        ship = SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem();
        upType = ((ShipInventoryItem)ship.item).baseUpgrade;
        var curShip = InventoryManager.Instance.GetCurrentShip();
        var curInfo = ship.GetInsideItem(upType);
        int curTargetLevel = 0;
        if (curInfo != null)
        {
            curTargetLevel = (int)curInfo.count;
        }
        if (curTargetLevel >= upType.levels.Length)
        {
            ShipLevelUpPanel.SetActive(false);
            MaxLevelTextPanel.SetActive(true);
            return;
        }
        int nextLevel = techUpgrades - curShip.GetNeedSubsystemCountBeforeCurrentLevel(curTargetLevel);
        curLevelText.text = I2.Loc.ScriptLocalization.Get("SubsystemForNextLevel") + ": " + nextLevel + "/" + upType.levels[curTargetLevel].subsystemLevel;
        // With no tech upgrades or a zero requirement, the fill is set to 0 without animation and
        // the controls stay unlocked. This also keeps a zero requirement out of the division.
        if (techUpgrades == 0 || (int)upType.levels[curTargetLevel].subsystemLevel == 0)
        {
            progressImage.fillAmount = 0;
            if ((int)upType.levels[curTargetLevel].subsystemLevel == 0)
            {
                Debug.LogWarning("upType.levels[level].subsystemLevel == 0");
            }
        }
        else
        {
            var fill = 1.0f * nextLevel / (int)upType.levels[curTargetLevel].subsystemLevel;
            // Controls stay locked until the animation callback runs EndProgressBarUpdate or
            // LevelUp.
            ProgressBarInProgress = true;
            NextShip.interactable = false;
            PrevShip.interactable = false;
            CloseButton.interactable = false;
            buyButtonStoreState = BuySoftButton.interactable;
            BuySoftButton.interactable = false;
            if (lvlup)
            {
                // Callbacks go through the static Instance rather than this.
                progressBarDrawable.UpdateTo(fill, () => { Instance.LevelUp(); });
            }
            else
            {
                if (fill >= 1.0f)
                {
                    progressBarDrawable.UpdateTo(fill, () => { Instance.LevelUp(); });
                }
                else
                {
                    progressBarDrawable.UpdateTo(fill, () => { Instance.EndProgressBarUpdate(); });
                }
            }
        }
    }

    public bool ProgressBarInProgress = false;
    public void EndProgressBarUpdate()
    {
        Debug.Log("EndprogressBarUpdate!");
        ProgressBarInProgress = false;
        NextShip.interactable = true;
        PrevShip.interactable = true;
        CloseButton.interactable = true;
        BuySoftButton.interactable = buyButtonStoreState;
    }

    /// <summary>
    /// Adds one level, refreshes the slots, icon and preview, and writes "level/max". It then
    /// unlocks the controls and recomputes progress, which chains another LevelUp if the bar is
    /// still full. Next it recolors the list and opens WindowLevelUp with firstOpen set, so
    /// ShipLevelUp reads the ship afresh. Finally it raises UpgradeComplete, with topLevel true
    /// when the maximum is reached, and updates the action text.
    /// </summary>
    public void LevelUp()
    {
        Debug.Log("ShipLevelUp!");
        ShipInventoryItem Ship = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        var newInfo = SingletonObject<InventoryManager>.Instance.AddUpgradeToShip(Ship, upType, 1);
        ShipSlotViewer.Instance.UpdateViewer();
        shipIcon.DrawShip((ShipInventoryItem)ship.item);

        PreviewPlayer.RestoreAll();

        var curTargetLevel = InventoryManager.Instance.GetLevelUpgradesInShip(ship.item);
        var maxLevel = ((LevelUpgradeItem)newInfo.item).levels.Length;
        // UpdateProgressFill below overwrites this text unless the ship is at max level, where it
        // returns early.
        curLevelText.text = curTargetLevel + "/" + maxLevel;

        ClassSpecText.text = SingletonObject<InventoryManager>.Instance.GetSpecForBranch(ship.item).ToString();

        EndProgressBarUpdate();
        UpdateProgressFill(false);

        UpdateLevelUpItemsList();

        ShipLevelUp.Instance.firstOpen = true;
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("WindowLevelUp");


        SingletonObject<GameEventManager>.Instance.RaiseEvent(GameEventTypeEnum.UpgradeComplete, new SignalUpgradeCompleteParams()
        {
            upgradeType = SignalUpgradeCompleteParams.UpgradeType.shipLevel,
            level = curTargetLevel,
            topLevel = curTargetLevel == maxLevel
        });
        OnSelectUpgrade();

        AnalyticsHelper.AddEvent("ShipUpgrade", "level", curTargetLevel);
    }

    /// <summary>
    /// Chooses the hint under the actions. Full subsystem upgrades hide it. Otherwise level indexes
    /// the next level's requirements. A specialization below that level's specialLevel hides the
    /// actions and shows the "spec_max" text. An already hidden actions panel shows
    /// "subsystem_max". Any other case hides the hint.
    /// </summary>
    public void OnSelectUpgrade()
    {
        if (ship == null) return;
        if (CurrentShipHasFullUpgrade())
        {
            actionsPanelText.gameObject.SwitchActive(false);
            return;
        }
        if (level < upType.levels.Length && SingletonObject<InventoryManager>.Instance.GetSpecForBranch(ship.item) < (int)upType.levels[level].specialLevel)
        {
            actionsPanel.SwitchActive(false);
            actionsPanelText.gameObject.SwitchActive(true);
            actionsPanelText.text = string.Format(I2.Loc.ScriptLocalization.Get("spec_max"), upType.levels[level].specialLevel);
        }
        else if (!actionsPanel.activeSelf)
        {
            actionsPanelText.gameObject.SwitchActive(true);
            actionsPanelText.text = I2.Loc.ScriptLocalization.Get("subsystem_max");
        }
        else
        {
            actionsPanelText.gameObject.SwitchActive(false);
        }
    }

    private void UpdateExpText()
    {
        var ship = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
        var shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(ship);
        ShipExpText.text = shipInfo.exp.ToString();

    }

    public bool CurrentShipHasFullUpgrade()
    {
        // The ship counts as full when tech upgrades reach four times subsystemMaxLevel; a max
        // level of 5, for example, needs 20.
        var maxTech = InventoryManager.Instance.GetCurrentShip().subsystemMaxLevel * 4;
        var curTech = InventoryManager.Instance.GetTechUpgradesInCurrentShip();
        return (curTech >= maxTech);
    }
}
