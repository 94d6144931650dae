/*
 * Shows a compact list of the current quest slots and rebuilds it each time the object is enabled.
 * While quests are locked, a panel states the required rank. Otherwise the previous entries are
 * destroyed and one copy of the slot template is made for each slot.
 */
using System.Collections.Generic;
using Achievements;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class QuestShortUI : MonoBehaviour {
    public GameObject SlotTemplate;
    public GameObject Container;
    public GameObject LockedPanel;
    public Text LockedPanelText;

    private List<GameObject> uiAchievementItems = new List<GameObject>();

    private void OnEnable() {
        // The template stays hidden and serves only as the source for copies.
        this.SlotTemplate.SwitchActive(false);
        this.LockedPanel.SwitchActive(false);
        this.FillAchievementsList();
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
            // Passing false keeps the template's local layout values instead of its world
            // position.
            achUiItem.transform.SetParent(Container.transform, false);

            var achUi = achUiItem.GetComponent<AchievementUIItem>();
            if (achUi != null) {
                // This relies on the slot's achievement having been rebuilt by QuestManager.Start.
                achUi.Achievement = questSlot.achievement.template;
            }

            achUiItem.gameObject.SetActive(true);
            this.uiAchievementItems.Add(achUiItem);
        }
    }
}
