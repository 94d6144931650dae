/*
 * Fills a level-up window with the new level, the current rank's name and icon and its first
 * level-up reward, credits that reward to the player, and reports the level to analytics. Awake
 * stores the component in a static Instance, which lets other code open the window and then call
 * OpenPlayerLevelUpWindow to fill it. Closing the window returns to the main menu unless a hangar
 * tutorial is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Achievements;

public class PlayerLevelUp : MonoBehaviour
{
    public GameObject PlayerLevelUpWindow;
    public Text LevelText;
    public Text RewardText;
    public Text rankText;
    public Image rankIcon;
    public Image RewardIcon;
    public Text AdditionalText;
    public static PlayerLevelUp Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void OpenPlayerLevelUpWindow()
    {
        int currentLevel = SingletonObject<CurrencyManager>.Instance.CurrentLevel;
        // CurrentLevel is shown plus one, so a stored value of 4 displays as level 5. The quest
        // unlock check below uses the same offset.
        LevelText.text = ( currentLevel + 1 ).ToString();

        RankInfo rankInfo = SingletonObject<CurrencyManager>.Instance.GetRankInfo(-1);
        rankIcon.sprite = rankInfo.icon;
        rankText.text = rankInfo.RankName;

        CurrencyCost[] rewards = rankInfo.levelupReward;

        // Only the first entry of levelupReward is shown and credited, so the rank's reward array
        // needs at least one entry.
        RewardIcon.sprite = SingletonObject<CurrencyManager>.Instance.GetCurrency(rewards[0].type).icon;
        RewardText.text = rewards[0].cost.ToString();

        SingletonObject<CurrencyManager>.Instance.AddCurrencyValue(rewards[0].type, (int)rewards[0].cost, true);

        // The check is an exact match, so the daily-quest message and QuestManager.OnLevelup fire
        // only when the shown level equals unlockFromLevel.
        if (currentLevel + 1 == SingletonDontDestroy<QuestManager>.Instance.unlockFromLevel)
        {
            AdditionalText.gameObject.SwitchActive(true);
            AdditionalText.text = I2.Loc.ScriptLocalization.Get("achievements/daily_quest_unlocked");

            SingletonDontDestroy<QuestManager>.Instance.OnLevelup();
        }

        FacebookSDKManager.LogFacebookAchievedLevel( currentLevel );
        AnalyticsHelper.AddEvent("Levelup", "level", currentLevel);
        // Levels 1 and 2 also log the total battle count under their own event names.
        if (currentLevel == 1)
        {
            AnalyticsHelper.AddEvent("Levelup1", "battles", SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles));
        }
        else if(currentLevel == 2)
        {
            AnalyticsHelper.AddEvent("Levelup2", "battles", SingletonObject<PlayerInfo>.Instance.GetPlayerStat(PlayerStatsEnum.TotalBattles));
        }

    }

    public void CloseLevelUpWindow()
    {
        if (!HangarTutorialViewer.Instance.ShowTutorial())
        {
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
        }
    }
}
