/*
 * Shows one quest entry, adding reset and cancel actions to the base achievement item, each behind
 * a confirmation box. A reset charges the current price, swaps the quest and rebuilds the quest
 * screen. A cancel frees the slot, after a message naming the wait, and rebuilds the screen.
 * Claiming pays only when the reward is ready.
 */
using Achievements;
using I2.Loc;
using UnityEngine;

public class QuestUIItem : AchievementUIItem {
    public GameObject buttonPanel;

    protected override void OnEnable() {
        base.OnEnable();
        if (this.Achievement == null) {
            return;
        }

        if (AchievementsManager.Instance == null) {
            return;
        }

        AchievementBase achievementBase = AchievementsManager.Instance.GetAchievement(this.Achievement);
        // Once the reward is claimable the button panel is hidden, so a finished quest cannot be
        // reset or cancelled from here.
        if (this.buttonPanel && achievementBase.CanTakeReward()) {
            this.buttonPanel.SwitchActive(false);
        }
    }

    public void OnResetButton() {
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(
            ScriptLocalization.Get("common/QuestReplace"),
            ScriptLocalization.Get("common/QuestReplaceQuestion"),
            delegate () {
                // The price is read before ResetQuest raises the reset count; read afterwards it
                // would already be doubled.
                SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(SingletonDontDestroy<QuestManager>.Instance.GetResetPriceForTemplate(this.Achievement), true);
                SingletonDontDestroy<QuestManager>.Instance.ResetQuest(this.Achievement);
                // The quest manager raises no list event on reset, so the screen is rebuilt here.
                SingletonObject<QuestUI>.Instance.FillAchievementsList();
            },
            null,
            SingletonDontDestroy<QuestManager>.Instance.GetResetPriceForTemplate(this.Achievement),
            "common/OK",
            "common/CANCEL");
    }

    public void OnCancelButton() {
        // The question is filled in with hoursStep, the wait before a new quest fills the slot.
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(
            ScriptLocalization.Get("common/QuestCancel"),
            string.Format(ScriptLocalization.Get("common/QuestCancelQuestion"), SingletonDontDestroy<QuestManager>.Instance.hoursStep),
            delegate () {
                SingletonDontDestroy<QuestManager>.Instance.CancelQuest(this.Achievement);
                // The screen is rebuilt directly, since cancelling raises no list event.
                SingletonObject<QuestUI>.Instance.FillAchievementsList();
            },
            null,
            "common/OK",
            "common/CANCEL",
            null);
    }

    public override void Claim() {
        AchievementBase achievementBase = AchievementsManager.Instance.GetAchievement(this.Achievement);
        if (achievementBase != null) {
            // The base claim runs only when the reward is ready; the list is rebuilt in every
            // case.
            if (achievementBase.CanTakeReward()) {
                base.Claim();
            }
        }

        SingletonObject<QuestUI>.Instance.FillAchievementsList();
    }
}
