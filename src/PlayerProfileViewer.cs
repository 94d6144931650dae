/*
 * Shows the player's profile: nickname, current rank and icon, experience progress towards the
 * next rank, the next rank's reward, summed Elo and league icon. UpdatePlayerInfo fills all of it
 * and runs on Start and on each OpenWindow. The nickname alone also follows PlayerInfo's rename
 * event while the object is enabled. ShowEditNickaname opens an input box, rejects names the
 * profanity filter changes, and charges the rename price from the second rename on.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Events;

public class PlayerProfileViewer : BaseViewer
{
    [Header("Player info viewer")]
    public Text nicknameText;

    public Text currentExpProgress;
    //rank
    public Text rankName;
    public Image rankIcon;

    public Image imageExpProgress;
    public Text nextRankName;
    public CurrencyDrawable nextRankReward;

    public Image playerLeague;
    public Text playerElo;


   protected  virtual void Start()
    {  
        UpdatePlayerInfo();
    }

    private void OnEnable()
    {
        SingletonObject<PlayerInfo>.Instance.eventSwitchNickname += SwitchNickname;
    }

    protected virtual void UpdatePlayerInfo()
    {
        var currentRank = SingletonObject<CurrencyManager>.Instance.GetRankInfo();
        var nextRank = SingletonObject<CurrencyManager>.Instance.GetNextRankInfo();

        rankName.text = currentRank.RankName;
        nicknameText.UpdateText(SingletonObject<PlayerInfo>.Instance.PlayerName);

        rankIcon.sprite = currentRank.icon;

        ObscuredInt currentExpirience = SingletonObject<CurrencyManager>.Instance.GetCurrency(CurrencyType.Expirience).Value;
        int currentRankExp = currentRank.needExpirience;
        int nextRankExp = nextRank.needExpirience;

        // Progress is measured within the current rank. With 1500 experience, the current rank at
        // 1000 and the next at 2000, the fill is 0.5 and the label reads "500/1000". Multiplying
        // by 1f makes the division floating-point.
        float expValue = 1f * ((int)currentExpirience - currentRankExp) / (nextRankExp - currentRankExp);
        imageExpProgress.fillAmount = expValue;

        currentExpProgress.UpdateText(string.Format("{0}/{1}", (int)(currentExpirience) - currentRankExp, nextRankExp - currentRankExp));
        // The numeric label is hidden at max level, but the fill bar is still set.
        currentExpProgress.gameObject.SwitchActive(!SingletonObject<CurrencyManager>.Instance.isMaxLevel);

        nextRankName.text = nextRank.RankName;

        // Only the first entry of the next rank's level-up rewards is drawn.
        nextRankReward.Draw(nextRank.levelupReward[0]);
        playerElo.text = SingletonPersistent<LeaguesManager>.Instance.GetSummaryEloCorrectedForLeagues().ToString();

        // The league icon comes from the settings ForCurrentLeague passes to the callback; the
        // league index is not used.
        SingletonPersistent<LeaguesManager>.Instance.ForCurrentLeague((currentLeagueSettings, currentLeagueIndex) =>
        {
            playerLeague.sprite = currentLeagueSettings.icon;
        });
    }

    protected void SwitchNickname(string newNickname)
    {
        nicknameText.UpdateText(newNickname);
    }

    private void OnDisable()
    {
        SingletonObject<PlayerInfo>.Instance.eventSwitchNickname -= SwitchNickname;
    }

    public override void OpenWindow()
    {
        UpdatePlayerInfo();
    }

    public virtual void ShowEditNickaname()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowInputFieldWindow(ScriptLocalization.Get("common/RENAME_HEADER").ToUpper(), ScriptLocalization.Get("common/RENAME_INSTRUCTIONS"), ScriptLocalization.Get("common/Enter text..."), (result) =>
        {
            Debug.Log("<color=green>Profanity filter: "+ProfanityFilter.Filter(result, "***")+"</color>");
            // A name the filter alters contains a filtered word. The error box's callback reopens
            // the rename input, and the rename is not applied.
            if (ProfanityFilter.Filter(result, "***") != result)
            {
                SingletonObject<MessageBoxManager>.Instance.ShowMessageInfo(ScriptLocalization.Get("common/Error").ToUpper(), ScriptLocalization.Get("common/CURSE_WORDS_DETECTED"), () =>
                {
                    ShowEditNickaname();
                });

                return;
            }

            // Renaming costs currency only after the first rename; the same flag controls whether
            // the price is shown on the button. It is read before the name is set, which sets it.
            bool renamedBefore = SingletonObject<PlayerInfo>.Instance.playerNameIsRenamed;
            SingletonObject<PlayerInfo>.Instance.PlayerName = result;
            if (renamedBefore)
            {
                SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(SingletonObject<ShopManager>.Instance.priceRename);
            }
        }, null, SingletonObject<PlayerInfo>.Instance.CheckNewNickaname, cost: SingletonObject<PlayerInfo>.Instance.playerNameIsRenamed ? SingletonObject<ShopManager>.Instance.priceRename : null
        );
    }
}
