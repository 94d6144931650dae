/*
 * Runs the hangar tutorial as a sequence of steps keyed on PlayerInfo.CurrentTutorialStage and the
 * TotalBattles stat. Start unlocks category buttons by battle count; ShowTutorial picks the next
 * step and highlights a button with a mask, arrow and typed briefing, and each click handler
 * advances the stage only when it matches the step it expects. Finished steps set EndTutorStep,
 * and when MainMenuWindowsBase reports all windows closed the viewer points an arrow at the battle
 * button. Other scripts reach it through the static Instance set in Awake.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class HangarTutorialViewer : MonoBehaviour
{
    public GameObject TutorialPanel;
    /// <summary>
    /// Set in Awake; holds the last viewer that woke.
    /// </summary>
    public static HangarTutorialViewer Instance;
    /// <summary>
    /// Starts true and is cleared when ShowTutorial finds no step or a briefing is hidden through
    /// HideTutorialMessage.
    /// </summary>
    public bool TutorialLock = true;
    public Text MessageText;
    public string[] MessagesKeyList;
    public GameObject FirstShipWindow;
    public GameObject MaskGO;
    public GameObject Mask2GO;
    public GameObject MaskForWeaponUpgrade;
    public GameObject MaskForNewShip;
    public GameObject MaskForFleet;
    public GameObject MaskForSlots;
    public GameObject MaskCamoGO;
    public GameObject MissionBriefingPanel;
    public GameObject MissionBriefingPanelSmall;
    public Text BriefingText;
    public Text SmallBriefingText;
    public Button CategoryFleet;
    public Button CategoryShipProfile;
    public Button CategoryArtillery;
    public Button CategoryCamo;
    public Button CategoryMission;
    public Button NewShipButton;
    public Button WeaponUpgradeButton;
    public Button DialogOkButton;
    public Button ArtilleryCloseButton;
    public Button Slot1;
    public Button Slot2;
    public Button Slot3;
    public Button BattleButton;
    /// <summary>
    /// Offset into the closing messages: NextMessage shows key 27 plus this value, then increments
    /// it.
    /// </summary>
    private int MessageNumber = 1;
    public GameObject BlockPanel;
    public bool BlockFlag = false;
    public UIAnimationTypewriter textTypeEffect;
    public UIAnimationTypewriter textTypeEffectForSmall;

    public Button BuySoftButton;
    public GameObject MaskForNext;

    void Awake()
    {
        Instance = this;
    }

    public void Unlock()
    {
        SetButtonState(CategoryFleet, true);
        SetButtonState(CategoryShipProfile, true);
        SetButtonState(CategoryArtillery, true);
        SetButtonState(CategoryCamo, true);
        SetButtonState(CategoryMission, true);
        // Adds 1000 experience and 5 battles, enough to pass every battle-count gate, 1 to 4,
        // checked in Start and ShowTutorial.
        SingletonObject<CurrencyManager>.Instance.AddCurrencyValue(CurrencyType.Expirience, 1000, true);
        SingletonObject<PlayerInfo>.Instance.AddPlayerStat(PlayerStatsEnum.TotalBattles, 5, true);
    }

    private void UnlockSlots()
    {
        // Slot1 only gets its interactable flag set; its lock icon is left as is, unlike the other
        // two slots.
        Slot1.interactable = true;
        UnlockSlot(Slot2);
        UnlockSlot(Slot3);
    }

    private void UnlockSlot(Button slot)
    {
        slot.interactable = true;
        // Transform.Find with a plain name searches direct children only, so each slot needs a
        // child named LockIcon.
        slot.transform.Find("LockIcon").gameObject.SetActive(false);
    }

    private void Start()
    {
        // The first-ship window appears only right after the tutorial battle and only if this
        // scene has one assigned.
        if (FirstShipWindow && SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.tutorialBattleFinished)
        {
            ShowFirstShip();
        }
        Debug.Log("HangarTutorialViewer Start");
        // Gates: ship profile opens at 1 battle, artillery at 2, camouflage at 3; fleet and slots
        // at 4, or earlier once the stage is past OpenNewShip.
        SetButtonState(CategoryShipProfile, SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 1 );
        SetButtonState(CategoryArtillery, SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 2);
        SetButtonState(CategoryCamo, SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 3);
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage > PlayerInfo.TutorialStage.OpenNewShip || SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 4)
        {
            SetButtonState(CategoryFleet, true);
            UnlockSlots();
        }
        // Ties ArrowToBattle and the fleet wrap-up to the moment every menu window closes.
        SingletonObject<MainMenuWindowsBase>.Instance.OnAllWindowsClosed += OnAllWindowsClosed;
    }

    #region Menu Logic

    public void SetButtonState(Button button, bool active)
    {
        button.interactable = active;
        // The lock icon shows exactly when the button is not interactable.
        button.transform.Find("LockIcon").gameObject.SetActive(!active);
    }

    /// <summary>
    /// Checks steps in order and starts the first whose stage and battle count match, returning
    /// true; when none match it clears TutorialLock and returns false.
    /// </summary>
    public bool ShowTutorial()
    {
        Debug.Log("ShowTutorial ");
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.waitingHangarTutorial && SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 1)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage++;
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
            SetButtonState(CategoryShipProfile, true);
            ShowMessageText(5);
            setMaskActive(MaskGO,true);
            TutorialAutoArrow.Instance.ShowArrow(CategoryShipProfile.transform, 0.3f);
            return true;
        }
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.UpgradeComplite && SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 2)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WeaponNeedUpgrade;
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
            SetButtonState(CategoryArtillery, true);
            ShowMessageText(7);
            setMaskActive(Mask2GO, true);
            TutorialAutoArrow.Instance.ShowArrow(CategoryArtillery.transform, 0.3f);
            return true;
        }
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WeaponUpgraded && SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 3)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WaitingClickToCamo;
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
            SetButtonState(CategoryCamo, true);
            ShowMessageText(9);
            setMaskActive(MaskCamoGO, true);
            TutorialAutoArrow.Instance.ShowArrow(CategoryCamo.transform, 0.3f);
            return true;
        }
        // Catch-up branch: any stage up to OpenNewShip with 4 or more battles jumps straight to
        // the fleet step, skipping unfinished earlier steps.
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage <= PlayerInfo.TutorialStage.OpenNewShip && SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) >= 4)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.OpenNewShip;
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
            SetButtonState(CategoryFleet, true);
            ShowMessageText(24);
            setMaskActive(MaskForFleet, true);
            TutorialAutoArrow.Instance.ShowArrow(CategoryFleet.transform, 0.3f);
            return true;
        }
        TutorialLock = false;
        return false;
    }
    #endregion

    public void ShowTutorialPanel(int messageNumber,Vector2 newPosition)
    {
        // Numbers past the key list are logged and ignored; callers must keep messageNumber
        // non-negative.
        if (messageNumber >= MessagesKeyList.Length)
        {
            Debug.LogWarning("Not exist message number!");
            return;
        }
        TutorialPanel.SwitchActive(true);
        // Moving it last among its siblings draws it over the other UI under the same parent.
        TutorialPanel.transform.SetAsLastSibling();
        // A zero vector means keep the panel where it is.
        if (newPosition != Vector2.zero)
        {
            TutorialPanel.transform.position = newPosition;
        }
        MessageText.text = ScriptLocalization.Get(MessagesKeyList[messageNumber]);
    }
    public void CloseMessage()
    {
        TutorialPanel.SwitchActive(false);
    }

    public void ShowFirstShip()
    {
        StartCoroutine(ShowFirstShipCor());
    }

    /// <summary>
    /// Set by finished steps and consumed by ArrowToBattle on the next all-windows-closed event.
    /// </summary>
    bool EndTutorStep = false;

    private System.Collections.IEnumerator ShowFirstShipCor()
    {
        // Three end-of-frame waits delay photo mode and the first-ship window until three frames
        // after ShowFirstShip.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        SingletonObject<PhotoMode>.Instance.OpenCurrentPhotoMode();
        FirstShipWindow.SwitchActive(true);
        // Sets the stage ShowTutorial's first branch waits for, and EndTutorStep so the next
        // all-windows-closed event points to battle.
        SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.waitingHangarTutorial;
        EndTutorStep = true;
    }

    #region first ship

    public void setMaskActive(GameObject mask, bool active)
    {
        mask.SetActive(active);
    }

    public void ClickToShipProfile()
    {
        
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.NeedUpgrade)
        {
            MaskGO.SetActive(false);
            BlockPanel.SetActive(true);
            ShowMessageText(6);
            SetBlock(true);
            TutorialAutoArrow.Instance.HideArrow();
            ShipInventoryItem currentship = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
            InventoryInfoItem invItem = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentship);
            // The tutorial always uses the first upgrade in the shop list.
            UpgradeItem upItem = SingletonObject<ShopManager>.Instance.upgrades[0].item as UpgradeItem;
            InventoryInfoItem infoItem = SingletonObject<InventoryManager>.Instance.GetUpgradeInShip(currentship, upItem);
            // A ship with none of this upgrade installed counts as zero, which prices the first
            // level.
            int count = infoItem == null ? 0 : (int) infoItem.count;
            CurrencyCost  SoftCost =
                SingletonObject<ShopManager>.Instance.GetSubsystemCurrencyCost(upItem.id, CurrencyType.Soft,
                    count, currentship);
            int expcost =
                SingletonObject<ShopManager>.Instance.GetSubsystemExpCost(
                    SingletonObject<InventoryManager>.Instance.GetTechUpgradesInCurrentShip(), currentship);
            // Raises ship experience to the required amount so experience cannot block the
            // tutorial upgrade.
            if (invItem.exp < expcost)
            {
                invItem.exp = expcost;
            }
            if (!SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(SoftCost))
            {
                // Passes the full soft cost, not the shortfall, when the player cannot pay it.
                SingletonObject<CurrencyManager>.Instance.AddCurrency(new CurrencyCost(CurrencyType.Soft, (int) SoftCost.cost), 1, true);
            }
           // Starts ShipProfileTutorial 0.3 seconds later, and only if that singleton exists then.
           this.Invoke(()=>{
               if (SingletonObject<ShipProfileTutorial>.Instance != null)
               {
                   SingletonObject<ShipProfileTutorial>.Instance.StartTutorial();
               }
           },0.3f);
            
        }
    }

    public void ClickToArtillery()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WeaponNeedUpgrade)
        {
            // Message 8 makes ArtilleryWindowOpen point the arrow at the weapon upgrade button.
            ArtilleryWindowOpen(8);
        }
    }

    public void ClickToCamo()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WaitingClickToCamo)
        {
            // Ends the camo prompt; CloseCamo later marks the step finished.
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.ClickedToCamo;
            ShowMessageText(10);
            setMaskActive(MaskCamoGO, false);
            TutorialAutoArrow.Instance.HideArrow();
        }
    }
    
    private void SetBlock ( bool active )
    {
        BlockFlag = active;
    }

    private void ShowMessageText(int messageNumber)
    {
        // Indexes MessagesKeyList without the bounds check ShowTutorialPanel has, so every number
        // passed must exist in the list.
        string message = ScriptLocalization.Get(MessagesKeyList[messageNumber]);
        MissionBriefingPanel.SetActive(true);
        textTypeEffect.StartEffect(message);
    }

    private void ShowSmallMessageText(int messageNumber)
    {
        string message = ScriptLocalization.Get(MessagesKeyList[messageNumber]);
        MissionBriefingPanelSmall.SetActive(true);
        textTypeEffectForSmall.StartEffect(message);
    }

    public void ClickToUpgrade()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.NeedUpgrade)
        {
            // Closes the ship profile step; ShowTutorial's artillery branch waits for
            // UpgradeComplite plus a second battle.
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.UpgradeComplite;
            SetBlock(false);
            BlockPanel.SetActive(false);
            HideTutorialMessage();
            EndTutorStep = true;
        }
    }

    public void ClickToWeaponUpgrade()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WeaponNeedUpgrade)
        {

        }
    }

    /// <summary>
    /// WeaponWasUpgraded and BuyAbility perform the same wrap-up, so either path ends the artillery
    /// step.
    /// </summary>
    public void WeaponWasUpgraded()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WaitingToWeaponUpgrad)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WeaponUpgraded;
            SetBlock(false);
            ArtilleryCloseButton.interactable = true;
            HideTutorialMessage();
            TutorialAutoArrow.Instance.HideArrow();
            setMaskActive(MaskForWeaponUpgrade, false);
            EndTutorStep = true;
        }
    }

    /// <summary>
    /// Blocks other input through SetBlock and points at NewShipButton; NewShipBougth releases the
    /// block.
    /// </summary>
    public void ShowMessageAboutNewShip()
    {
        ShowMessageText(25);
        setMaskActive(MaskForNewShip, true);
        SetBlock(true);
        TutorialAutoArrow.Instance.ShowArrow(this.NewShipButton.transform, 0.3f);
    }

    public void OpenArtillery()
    {
        
        Debug.Log("OpenArtillery: "+ SingletonObject<PlayerInfo>.Instance.HasWeaponUpgrade);
        Debug.Log("CurrentTutorialStage: "+ SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage);
        // Opens the artillery step when no weapon upgrade exists and the stage is still before
        // WaitingToWeaponUpgrad; message 11 points the arrow at the buy-soft button.
        if ( !SingletonObject<PlayerInfo>.Instance.HasWeaponUpgrade && SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage < PlayerInfo.TutorialStage.WaitingToWeaponUpgrad)
        {
            ArtilleryWindowOpen(11);
        }
    }

    private void ArtilleryWindowOpen(int messageNumber)
    {
        // Because this stage is set first, the guards in ClickToArtillery and OpenArtillery both
        // fail while it stays here, so the 1000 soft grant is not repeated.
        SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WaitingToWeaponUpgrad;
        SingletonObject<CurrencyManager>.Instance.AddCurrency(new CurrencyCost(CurrencyType.Soft, 1000), 1, true);
        if (messageNumber == 8)
        {
            TutorialAutoArrow.Instance.ShowArrow(WeaponUpgradeButton.transform, 0.3f);
        }
        if (messageNumber == 11)
        {
            TutorialAutoArrow.Instance.ShowArrow(BuySoftButton.transform, 0.3f);
        }
        SetBlock(true);
        setMaskActive(MaskForWeaponUpgrade, true);
        // The close button stays disabled until WeaponWasUpgraded or BuyAbility re-enables it.
        ArtilleryCloseButton.interactable = false;
        Mask2GO.SetActive(false);
        ShowMessageText(messageNumber);
    }

    public void BuyAbility()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WaitingToWeaponUpgrad)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WeaponUpgraded;
            SetBlock(false);
            ArtilleryCloseButton.interactable = true;
            HideTutorialMessage();
            TutorialAutoArrow.Instance.HideArrow();
            setMaskActive(MaskForWeaponUpgrade, false);
            EndTutorStep = true;
        }
    }

    public void CloseCamo()
    {
        SetBlock(false);
        HideTutorialMessage();
        TutorialAutoArrow.Instance.HideArrow();
        // The stage is left unchanged; outside fin the step counts as finished for ArrowToBattle.
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage != PlayerInfo.TutorialStage.fin)
        {
            EndTutorStep = true;
        }
    }

    public void ClickOnNewShip()
    {
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.OpenNewShip)
        {
            // Opens the fleet slots and swaps the fleet masks for MaskForNext, which Next clears.
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.WaitingForBuyNewShip;
            ShowMessageText(26);
            setMaskActive(MaskForNewShip, false);
            setMaskActive(MaskForFleet, false);
            setMaskActive(MaskForNext, true);
            SetButtonState(CategoryFleet, true);
            UnlockSlots();
            TutorialAutoArrow.Instance.HideArrow();
        }
    }

    public void Next()
    {
        // Shows key 27 and removes the MaskForNext set in ClickOnNewShip.
        ShowMessageText(27);

        setMaskActive(MaskForNext, false);
    }

    public void goToMenuAfterFleet()
    {
        // Runs on every all-windows-closed event but acts only in WaitingForBuyNewShip, moving to
        // goToMenuAfterFleet and starting the closing messages.
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WaitingForBuyNewShip)
        {
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.goToMenuAfterFleet;
            setMaskActive(MaskForSlots, true);
            TutorialAutoArrow.Instance.ShowArrow(Slot2.transform, 0.3f);
            NextMessage();
        }
    }

    public void NextMessage()
    {
        // Trace from MessageNumber 1: calls show keys 28, 29 and 30; the third call sees 3, sets
        // stage fin and hides the briefing.
        ShowMessageText(27+MessageNumber);

        if(MessageNumber>2)
        {
            setMaskActive(MaskForSlots, false);
            TutorialAutoArrow.Instance.HideArrow();
            HideTutorialMessage();
            EndTutorStep = true;
            SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.fin;
        }
        MessageNumber++;  
    }

    public void NewShipBougth()
    {
        // Only hides the prompt; the stage advances later in goToMenuAfterFleet once the windows
        // close.
        if (SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.WaitingForBuyNewShip)
        {
            setMaskActive(MaskForFleet, false);
            HideTutorialMessage();
            SetBlock(false);
        }
    }
    #endregion

    public bool IsHardcapReward()
    {
        // True only when exactly one battle has been played.
        return SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles) == 1;
    }

    protected virtual void OnAllWindowsClosed()
    {
        goToMenuAfterFleet();
        ArrowToBattle();
    }

    private void ArrowToBattle()
    {
        // One-shot: the flag is cleared after the arrow shows, so each finished step gives one
        // prompt.
        if (EndTutorStep)
        {
            TutorialAutoArrow.Instance.ShowArrow(BattleButton.transform, 0);
            // Turns the arrow to -240 degrees around Z and shifts it 80 units right, then shows
            // small message 31.
            TutorialAutoArrow.Instance.TutorialArrowGO.transform.rotation = Quaternion.Euler(0,0,-240);
            TutorialAutoArrow.Instance.TutorialArrowGO.transform.position += Vector3.right * 80;
            ShowSmallMessageText(31);
            EndTutorStep = false;
        }
    }

    public void HideArrowMessage()
    {
        TutorialAutoArrow.Instance.HideArrow();
        this.MissionBriefingPanelSmall.SetActive(false);
    }

    void HideTutorialMessage()
    {
        this.MissionBriefingPanel.SetActive(false);
        // Hiding a briefing this way also lifts TutorialLock; the small panel is closed separately
        // by HideArrowMessage.
        TutorialLock = false;
    }
}
