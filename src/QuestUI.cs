/*
 * Builds the full quest screen. It shows one entry per filled slot, one placeholder per free slot
 * up to the current capacity, and a premium panel for non-premium players. Counters show how many
 * challenge rewards are ready to claim. The list is rebuilt when QuestManager raises OnListChange
 * and when premium status changes. Both subscriptions are made in Start and removed in OnDestroy.
 * Each rebuild destroys the previous entries first.
 */
using System.Collections.Generic;
using System.Linq;
using Achievements;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class QuestUI : SingletonObject<QuestUI> {
    public GameObject SlotTemplate;
    public GameObject EmptySlotTemplate;
    public GameObject VipSlotPanel;
    public GameObject Container;
    public GameObject LockedPanel;
    public Text LockedPanelText;
    public UICounter[] rewardAvailableMarkers;

    private List<GameObject> uiAchievementItems = new List<GameObject>();

    void Start() {
        // Copies are activated one by one, so filling before the templates are hidden still shows
        // every entry.
        this.FillAchievementsList();
        this.SlotTemplate.SwitchActive(false);
        this.EmptySlotTemplate.SwitchActive(false);
        QuestManager.Instance.OnListChange += this.FillAchievementsList;

        UpdateReadyMarkers();

        SingletonObject<CurrencyManager>.Instance.eventPremiumChange += OnPremiumChange;
    }

    void OnDestroy() {
        if (QuestManager.Instance.OnListChange != null) {
            QuestManager.Instance.OnListChange -= this.FillAchievementsList;
        }

        SingletonObject<CurrencyManager>.Instance.eventPremiumChange -= OnPremiumChange;
    }

    protected void OnPremiumChange(bool start) {
        FillAchievementsList();
    }

    public void FillAchievementsList() {
        if (!SingletonDontDestroy<QuestManager>.Instance.IsUnlocked()) {
            this.LockedPanel.SwitchActive(true);
            this.LockedPanelText.text = string.Format(ScriptLocalization.Get("common/UnlockOnRank"), SingletonDontDestroy<QuestManager>.Instance.unlockFromLevel);
            return;
        }

        this.LockedPanel.SwitchActive(false);
        foreach (GameObject obj in this.uiAchievementItems) {
            Destroy(obj);
        }

        this.uiAchievementItems.Clear();
        var quest = SingletonDontDestroy<QuestManager>.Instance.questSlots;
        foreach (QuestManager.TimedQuestSlot questSlot in quest) {
            GameObject achUiItem = (GameObject)Instantiate(this.SlotTemplate, this.Container.transform.position, this.Container.transform.rotation);
            achUiItem.transform.SetParent(Container.transform, false);

            var achUi = achUiItem.GetComponent<AchievementUIItem>();
            if (achUi != null) {
                achUi.Achievement = questSlot.achievement.template;
            }

            achUiItem.gameObject.SetActive(true);
            this.uiAchievementItems.Add(achUiItem);
        }

        // One placeholder per free slot: with 1 quest and capacity 3, slots 1 and 2. The slot id
        // lets the placeholder ask QuestManager for its refill time.
        for (int i = quest.Count; i < SingletonDontDestroy<QuestManager>.Instance.maxQuests; i++) {
            GameObject achUiItem = (GameObject)Instantiate(this.EmptySlotTemplate, this.Container.transform.position, this.Container.transform.rotation);
            achUiItem.transform.SetParent(Container.transform, false);

            var achUi = achUiItem.GetComponent<QuestEmptyUIItem>();
            if (achUi != null) {
                achUi.slotId = i;
            }

            achUiItem.gameObject.SetActive(true);
            this.uiAchievementItems.Add(achUiItem);
        }

        // Shown for non-premium players while the list is not over capacity, and moved after every
        // slot.
        if (!SingletonObject<CurrencyManager>.Instance.PremiumIsActive && quest.Count <= SingletonDontDestroy<QuestManager>.Instance.maxQuests) {
            this.VipSlotPanel.gameObject.SwitchActive(true);
            this.VipSlotPanel.transform.SetAsLastSibling();
        } else {
            this.VipSlotPanel.gameObject.SwitchActive(false);
        }
    }

    public void UpdateReadyMarkers() {
        // Counts every claimable challenge or fixed-challenge achievement, not only those in quest
        // slots.
        int count = AchievementsManager.Instance.Achievements.Values.Count(x => (x.template.type == AchievementTemplate.AchType.challenge || x.template.type == AchievementTemplate.AchType.fixedChallenge) && x.CanTakeReward());

        foreach (UICounter counter in this.rewardAvailableMarkers) {
            counter.SetCounter(count);
        }
    }
}
