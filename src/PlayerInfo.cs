/*
 * Keeps the local player's profile in one singleton: name, a list of stat counters, purchased
 * package ids, package timers, tutorial stage and a paid flag. GetDataInJson packs these into one
 * JSON string stored under PlayerInfoKey in ObscuredPrefs. LoadDataFromJson unpacks that string,
 * or creates and saves a fresh profile when nothing is stored. Most setters change a field and
 * then call SavePlayerInfo, which writes locally and then calls CloudSaveManager.CreateNewSave.
 * Several other settings live as separate ObscuredPrefs keys outside that JSON, and after each
 * scene load the singleton counts battles and hooks kill and death events into the stat list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using BralaVik.SaveCloud;
using MiniJson;
using I2.Loc;


public class PlayerInfo : SingletonObject<PlayerInfo>, ISerializableObjectJson
{
    /// <summary>
    /// Stages are saved as their int value, so renumbering a member changes how profiles that are
    /// already saved are read back. tutorialStarted is another name for zero, and reaching fin is
    /// what TutorialsFinished checks.
    /// </summary>
    public enum TutorialStage
    {
        zero = 0,
        tutorialStarted = zero,
        benchmark = 1,
        tutorialBattleFinished = 2,

        waitingHangarTutorial = 4,
        NeedUpgrade = 5,
        UpgradeComplite = 6,

        WeaponNeedUpgrade = 7,
        WaitingToWeaponUpgrad = 8,
        WeaponUpgraded = 9,

        WaitingClickToCamo = 10,
        ClickedToCamo = 11,


        OpenNewShip = 20,
        WaitingForBuyNewShip = 21,
        NewShipBougth = 22,

        goToMenuAfterFleet = 23,


        fin = 30,
    }

    /// <summary>
    /// Key of the single ObscuredPrefs entry that holds the JSON profile; the player.* keys below
    /// name fields inside that JSON, not separate prefs.
    /// </summary>
    public const string PlayerInfoKey = "player.info";
    public const string FriendListConst = "FriendList";
    
    protected const string PlayerNameKey = "player.name";
    protected const string PlayerIsRenamedKey = "player.renamed";
    protected const string PlayerStatsInfoKey = "player.stats";
    protected const string PlayerIAPKey = "player.iaps";
    protected const string PlayerTimersKey = "player.timers";
    protected const string TutorialStageKey = "player.TutorialStage";

    /// <summary>
    /// Stored as its own ObscuredPrefs entry, not inside the profile JSON.
    /// </summary>
    public const string FreeChestTimeKey = "FreeChestTime";
    protected const string PaidStageKey = "player.Paid";

    /// <summary>
    /// Part of the profile JSON, but setting it does not save by itself; the new value is written
    /// with the next SavePlayerInfo.
    /// </summary>
    public bool IsPaidUser { get; set; }
    protected string playerName = string.Empty;

    public string PlayerName
    {
        get { return playerName; }
        // Any assignment, even of the same name, marks the profile as renamed, saves it and then
        // notifies eventSwitchNickname listeners with the new name.
        set
        {
            playerName = value;
            playerNameIsRenamed = true;
            SavePlayerInfo();
            if (eventSwitchNickname != null) eventSwitchNickname(playerName);
        }
    }

    public delegate void SwitchNickname(string newNickname);
    public event SwitchNickname eventSwitchNickname;

    /// <summary>
    /// This and the other pref-backed properties below read and write ObscuredPrefs on every access
    /// and never go through SavePlayerInfo.
    /// </summary>
    public string LastMatchesStats
    {
        get { return ObscuredPrefs.GetString("LastMatchesStats", string.Empty); }
        set { ObscuredPrefs.SetString("LastMatchesStats", value); }
    }


    public int DisconnectCount
    {
        get { return ObscuredPrefs.GetInt("DisconnectCount", 0); }
        set { ObscuredPrefs.SetInt("DisconnectCount", value); }
    }

    public bool NeedConvertExpFlag
    {
        get { return ObscuredPrefs.GetBool("NeedConvertExpFlag", true); }
        set { ObscuredPrefs.SetBool("NeedConvertExpFlag", value); }
    }

    /// <summary>
    /// Every saving path in this class ends here; while SantaClaus.HidePresents is set, nothing is
    /// written, neither locally nor through CloudSaveManager.
    /// </summary>
    public virtual void SavePlayerInfo()
    {
        if (SantaClaus.HidePresents)
            return;

        ObscuredPrefs.SetString(PlayerInfoKey, GetDataInJson());
        CloudSaveManager.CreateNewSave();
    }

    public virtual void LoadPlayerInfo()
    {
        // An absent entry reads as an empty string, which LoadDataFromJson treats as a first run.
        LoadDataFromJson(ObscuredPrefs.GetString(PlayerInfoKey, string.Empty));
    }

    /// <summary>
    /// Rebuilt by GetDataInJson and replaced by LoadDataFromJson, so it holds the profile that was
    /// last packed or parsed.
    /// </summary>
    protected Dictionary<string, object> jsonDataDict;

    public virtual string GetDataInJson()
    {
        jsonDataDict = new Dictionary<string, object>();
        var piStats = new Dictionary<int, object>();

        // Stats are keyed by their enum int. Counters whose enum value is negative are left out,
        // so they never survive a save and load.
        foreach (var stat in playerStats)
        {
            if ((int)stat.statType < 0) continue;
            piStats[(int)stat.statType] = stat.count;
        }

        jsonDataDict.Add(PlayerNameKey, PlayerName);
        jsonDataDict.Add(PlayerIsRenamedKey, playerNameIsRenamed);
        // Stats and timers are serialized to strings first and stored as string values inside the
        // outer JSON, so loading has to parse them a second time.
        jsonDataDict.Add(PlayerStatsInfoKey, Json.Serialize(piStats));
        jsonDataDict.Add(PlayerIAPKey, iapBought);
        jsonDataDict.Add(PlayerTimersKey, Json.Serialize(iapTimers));
        // Stored as the text of the int, e.g. WeaponUpgraded becomes "9", which LoadDataFromJson
        // reads back with int.Parse.
        jsonDataDict.Add(TutorialStageKey, ((int)CurrentTutorialStage).ToString());
        jsonDataDict.Add(PaidStageKey, IsPaidUser);

        return Json.Serialize(jsonDataDict);
    }

    [HideInInspector]
    public bool playerNameIsRenamed = false;

    /// <summary>
    /// AddPlayerStat and UpdatePlayerStat look up a stat before adding it, so entries added through
    /// them stay one per stat type.
    /// </summary>
    public List<PlayerStatInfo> playerStats;
    /// <summary>
    /// Maps a package id to its end time in UTC, kept as DateTime text and parsed back by
    /// GetPackageEndTime.
    /// </summary>
    Dictionary<string, string> iapTimers = new Dictionary<string, string>();
    /// <summary>
    /// Space-separated list of "iap_" + package ids built by setIAPBought and saved as one string.
    /// </summary>
    string iapBought = string.Empty;

    TutorialStage currentTutorialStage = TutorialStage.zero;

    public virtual void LoadDataFromJson(string jsonData)
    {
        // Name, renamed flag, purchases, timers and stats are read with the indexer, so a profile
        // lacking any of them throws. Only the tutorial stage and the paid flag are optional; when
        // absent, they keep their current values.
        if (!string.IsNullOrEmpty(jsonData))
        {
            jsonDataDict = Json.Deserialize(jsonData) as Dictionary<string, object>;

            playerName = jsonDataDict[PlayerNameKey] as string;
            playerNameIsRenamed = Convert.ToBoolean(jsonDataDict[PlayerIsRenamedKey]);
            iapBought = jsonDataDict[PlayerIAPKey] as string;

            var iapTimerDict = Json.Deserialize(jsonDataDict[PlayerTimersKey] as string) as Dictionary<string, object>;

            this.iapTimers = iapTimerDict.ToDictionary(k => k.Key, k => k.Value.ToString());
            //WORKAROUND
            if (this.iapTimers == null)
            {
                iapTimers = new Dictionary<string, string>();
            }

            var piStats = Json.Deserialize(jsonDataDict[PlayerStatsInfoKey] as string) as Dictionary<string, object>;
            // Only stats present in the saved JSON are rebuilt. Keys come back as strings, e.g.
            // "7": 12 becomes a PlayerStatInfo for enum value 7 with count 12, clamped by its
            // constructor.
            playerStats = piStats.Select(s => new PlayerStatInfo((PlayerStatsEnum)Convert.ToInt32(s.Key), Convert.ToInt32(s.Value))).ToList();

            if (jsonDataDict.ContainsKey(TutorialStageKey))
            {
                currentTutorialStage = (TutorialStage)int.Parse(jsonDataDict[TutorialStageKey] as string);
            }

            if (jsonDataDict.ContainsKey(PaidStageKey))
            {
                IsPaidUser = Convert.ToBoolean(jsonDataDict[PaidStageKey] as object);
            }
        } else
        {
            // First run. The setter marks the name as renamed and saves, so the flag is cleared
            // right after. Random.Range excludes its int maximum, so names run from Player1000 to
            // Player9998.
            PlayerName = string.Format("Player{0}", UnityEngine.Random.Range(1000, 9999));
            playerNameIsRenamed = false;

            // Seeds one zeroed counter for every PlayerStatsEnum value, then saves again so the
            // cleared renamed flag is stored as well.
            var piStats = new List<PlayerStatInfo>();
            foreach (PlayerStatsEnum stat in Enum.GetValues(typeof(PlayerStatsEnum)))
            {
                piStats.Add(new PlayerStatInfo(stat));
            }
            playerStats = piStats.ToList();

            SavePlayerInfo();
        }
    }

    /// <summary>
    /// Adds count to the existing counter, clamped between zero and its maxCount, or creates the
    /// counter when it is absent. With save set to false, the change stays in memory until a later
    /// SavePlayerInfo.
    /// </summary>
    public virtual void AddPlayerStat(PlayerStatsEnum type, int count, bool save)
    {
        var stat = playerStats.FirstOrDefault(s => s.statType == type);

        if (stat != null)
        {
            stat.AddCount(count);
        }
        else
        {
            playerStats.Add(new PlayerStatInfo(type, count));
        }

        if (save) SavePlayerInfo();
    }

    /// <summary>
    /// Same lookup as AddPlayerStat, but it overwrites the counter; a value of -3, for example, is
    /// stored as 0 by SetCount.
    /// </summary>
    public virtual void UpdatePlayerStat(PlayerStatsEnum type, int count, bool save)
    {
        var stat = playerStats.FirstOrDefault(s => s.statType == type);

        if (stat != null)
        {
            stat.SetCount(count);
        }
        else
        {
            playerStats.Add(new PlayerStatInfo(type, count));
        }

        if (save) SavePlayerInfo();
    }

    /// <summary>
    /// The listed types are computed live, so counters stored under those types are ignored here.
    /// Every other type reads its stored counter, or 0 when it is missing.
    /// </summary>
    public virtual float GetPlayerStat(PlayerStatsEnum type)
    {
        switch (type)
        {
            // Adds one to CurrencyManager's level, so a CurrentLevel of 0 reports level 1.
            case PlayerStatsEnum.Level: return SingletonObject<CurrencyManager>.Instance.CurrentLevel + 1;
            case PlayerStatsEnum.KDRatio: return GetKDStat();
            case PlayerStatsEnum.OverallUpgradeLevel: return GetOverallUpgradeLevel();
            case PlayerStatsEnum.ShipCount: return GetShipsCount();
            // These inventory-based cases return 0 when no InventoryManager instance exists.
            case PlayerStatsEnum.DestroyerSpecLevel: return SingletonObject<InventoryManager>.Instance ? SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecDestroyer) : 0;
            case PlayerStatsEnum.CruiserSpecLevel: return SingletonObject<InventoryManager>.Instance ? SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecCruiser) : 0;
            case PlayerStatsEnum.BShipSpecLevel: return SingletonObject<InventoryManager>.Instance ? SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecBattleship) : 0;
            case PlayerStatsEnum.Elites: return SingletonObject<InventoryManager>.Instance ? SingletonObject<InventoryManager>.Instance.playerItems.Count(x => x.item.itemType == ItemTypeEnum.Ship && x.IsEliteShip()) : 0;
            default:
                var stat = playerStats.FirstOrDefault(s => s.statType == type);
                if (stat != null)
                {
                    return stat.count;
                }
                else
                {
                    return 0;
                }
        }
    }

    /// <summary>
    /// Zeroes counters in memory without saving. Counters with a negative stat type keep their
    /// value.
    /// </summary>
    public virtual void ClearPlayerInfo()
    {
        foreach (var stat in playerStats)
        {
            if ((int)stat.statType < 0) continue;
            stat.count = 0;
        }
    }

    /// <summary>
    /// Kills divided by deaths, rounded to two places, or plain kills when there are no deaths: 7
    /// kills and 3 deaths give 2.33, and 5 kills with 0 deaths give 5.
    /// </summary>
    protected virtual float GetKDStat()
    {
        float kills = GetPlayerStat(PlayerStatsEnum.PlayerKills);
        float deaths = GetPlayerStat(PlayerStatsEnum.PlayerDeaths);
        return (float)Math.Round(deaths > 0 ? kills / deaths : kills, 2);
    }

    /// <summary>
    /// Sums the counts of all upgrades on every owned ship; for example, one ship with upgrades of
    /// 3 and 2 plus another with 4 gives 9.
    /// </summary>
    protected int GetOverallUpgradeLevel()
    {
        var ships = SingletonObject<InventoryManager>.Instance.GetItemsFromType(ItemTypeEnum.Ship);

        int overalLevel = 0;

        foreach (var s in ships)
        {
            var upgrades = SingletonObject<InventoryManager>.Instance.GetAllUpgradesFromShip(s.item).ToList();
            overalLevel += upgrades.Sum(i => (int)i.count);
        }

        return overalLevel;
    }

    protected int GetShipsCount()
    {
        return SingletonObject<InventoryManager>.Instance.GetItemsFromType(ItemTypeEnum.Ship).ToList().Count;
    }

    /// <summary>
    /// Runs the base singleton setup first, then loads the saved profile, so the profile is in
    /// memory before any Start method in the scene runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        LoadPlayerInfo();
    }

    public string FriendList
    {
        get
        {
            return ObscuredPrefs.GetString(FriendListConst, string.Empty);
        }
        set
        {
            ObscuredPrefs.SetString(FriendListConst, value);
        }
    }

    /// <summary>
    /// Only the length is checked: after trimming, 3 to 10 characters pass, so "  ab " fails and
    /// "Captain" passes. It neither renames nor saves, and a null name throws on Trim.
    /// </summary>
    public virtual bool CheckNewNickaname(string newNickname, out string error)
    {
        string nicknameTrimmed = newNickname.Trim();

        if (nicknameTrimmed.Length < 3 || nicknameTrimmed.Length > 10)
        {
            error = ScriptLocalization.Get("common/INVALIDNICK");
            return false;
        }

        error = string.Empty;

        return true;
    }


    public bool NerfElo
    {
        get
        {
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("NerfElo", false);
        }
        set
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("NerfElo", value);
        }
    }

    public int WinCount
    {
        get { return (int)GetPlayerStat(PlayerStatsEnum.Wins); }
        set { UpdatePlayerStat(PlayerStatsEnum.Wins, value, true); }
    }

    public int LooseCount
    {
        get { return (int)GetPlayerStat(PlayerStatsEnum.Loose); }
        set { UpdatePlayerStat(PlayerStatsEnum.Loose, value, true); }
    }

    public int Elo
    {
        get
        {
            float elo = GetPlayerStat(PlayerStatsEnum.ELO);
            // Reading also makes sure an ELO counter exists in the list, without saving it.
            if (elo == 0)
            {
                UpdatePlayerStat(PlayerStatsEnum.ELO, 0, false);
            }
            return (int)GetPlayerStat(PlayerStatsEnum.ELO);
        }
        set { UpdatePlayerStat(PlayerStatsEnum.ELO, value, true); }
    }

    public int Elo_v2
    {
        get
        {
            float elo = GetPlayerStat(PlayerStatsEnum.ELOV2);
            // A missing or zero ELOV2 counter is set to 1500 in memory, so the first read returns
            // 1500; that value is saved only by a later SavePlayerInfo.
            if (elo == 0)
            {
                UpdatePlayerStat(PlayerStatsEnum.ELOV2, 1500, false);
            }
            return (int)GetPlayerStat(PlayerStatsEnum.ELOV2);
        }
        set { UpdatePlayerStat(PlayerStatsEnum.ELOV2, value, true); }
    }

    public int DeltaElo
    {
        get { return ObscuredPrefs.GetInt("DeltaElo", 0); }
        set { ObscuredPrefs.SetInt("DeltaElo", value); }
    }

    public int TrueElo
    {
        get
        {
            float elo = GetPlayerStat(PlayerStatsEnum.TrueElo);
            if (elo == 0)
            {
                UpdatePlayerStat(PlayerStatsEnum.TrueElo, 0, false);
            }
            return (int)GetPlayerStat(PlayerStatsEnum.TrueElo);
        }
        set { UpdatePlayerStat(PlayerStatsEnum.TrueElo, value, true); }
    }

    public bool HasWeaponUpgrade
    {
        get
        {
            return ObscuredPrefs.GetBool("HasWeaponUpgrade", false);
        }
        set
        {
            ObscuredPrefs.SetBool("HasWeaponUpgrade", value);
        }
    }

    public bool TutorialsFinished
    {
        get
        {
            return CurrentTutorialStage == TutorialStage.fin;
        }
    }

    public TutorialStage CurrentTutorialStage
    {
        get
        {
            return currentTutorialStage;
        }
        set
        {
            // Every stage change is saved at once.
            currentTutorialStage = value;
            SavePlayerInfo();
        }
    }

    public int ShowedRateUsCount
    {
        get { return ObscuredPrefs.GetInt("ShowedRateUsCount", 0); }
        set { ObscuredPrefs.SetInt("ShowedRateUsCount", value); }
    }

    public bool RateUs
    {
        get
        {
            return ObscuredPrefs.GetBool("Rated", false);
        }
        set
        {
            ObscuredPrefs.SetBool("Rated", value);
        }
    }

    public bool CanSeeBots
    {
        get
        {
            return ObscuredPrefs.GetBool("CanSeeBots", false);
        }
        set
        {
            ObscuredPrefs.SetBool("CanSeeBots", value);
        }
    }

    public bool DevPlay
    {
        get
        {
            return ObscuredPrefs.GetBool("DevPlay", false);
        }
        set
        {
            ObscuredPrefs.SetBool("DevPlay", value);
        }
    }

    public bool isIAPBought(string package)
    {
        // Searches for "iap_" + package anywhere in the combined purchase string.
        return iapBought.Contains("iap_"+package);
    }
    public void setIAPBought(string package)
    {
        // Appends with a leading space and then saves; buying "gold" and then "vip" yields "
        // iap_gold iap_vip".
        iapBought = iapBought +" iap_" + package;
        SavePlayerInfo();
    }

    public DateTime FreeChestTime
    {
        // Falls back to a fixed default date when nothing is stored. The value is written with
        // DateTime.ToString and read back with DateTime.Parse.
        get { return DateTime.Parse(ObscuredPrefs.GetString(FreeChestTimeKey, "2013-03-05")); }
        set { ObscuredPrefs.SetString(FreeChestTimeKey, value.ToString()); }
    }

    public void TryInitPackageTimer(string package, int hours)
    {
        // Only the first call for a package sets its end time, that many hours from now in UTC;
        // later calls keep the original deadline. The new entry is written with the next
        // SavePlayerInfo.
        if (!iapTimers.ContainsKey(package))
        {
            iapTimers.Add(package, DateTime.UtcNow.Add(new TimeSpan(0, hours, 0, 0)).ToString());
        }
    }

    public DateTime GetPackageEndTime(string package)
    {
        // An unknown package logs an error and reports an end one day from now, so its remaining
        // time reads about 24 hours instead of failing.
        if (!iapTimers.ContainsKey(package))
        {
            Debug.LogError("Uninited timed package + " + package);
            return DateTime.UtcNow.Add(new TimeSpan(1, 0, 0, 0));
        }

        return DateTime.Parse(iapTimers[package]);
    }

    public TimeSpan GetRemainingPackageTimer(string package)
    {
        // Turns negative once the end time has passed.
        return GetPackageEndTime(package).Subtract(DateTime.UtcNow);
    }

    public string GetRemainingStarterPackageTimerAsString(string package)
    {
        return GetRemainingPackageTimer(package).GetStringLeft(false);
    }

    public NetworkRegionOption NetworkRegion
    {
        // The option is one above the stored index: a PreferenceRegion of 0 reads as option value
        // 1, and setting option 3 stores 2.
        get { return (NetworkRegionOption)(SingletonDontDestroy<Constants>.Instance.PreferenceRegion + 1); }
        set { SingletonDontDestroy<Constants>.Instance.PreferenceRegion = (int)value - 1; }
    }

    void OnEnable()
    {
        // Subscribes on every enable; the handler below unsubscribes any instance that is not the
        // singleton.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // A copy that is not the singleton removes its handler and destroys only this component,
        // not its GameObject.
        if (SingletonObject<PlayerInfo>.Instance != this)
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            Destroy(this);
            return;
        }



        if (scene.name.Equals("Hangar"))
        {
            AnalyticsHelper.AddEvent("PortLoaded", null, null);
        }


        // Battle bookkeeping runs only when an EndMatch instance exists and it is not a tutorial
        // match.
        if (!EndMatch.instance || EndMatch.instance.isTutorial)
            return;

        // Counted and saved before the listeners are added, so the battle is recorded even when no
        // GameEventManager exists.
        AddPlayerStat(PlayerStatsEnum.TotalBattles, 1, true);

        if(!SingletonObject<GameEventManager>.Instance)
            return;

        // Each kill or death of the local player adds one to the matching counter and saves
        // straight away.
        SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerKill,
            par =>
            {
                SingletonObject<PlayerInfo>.Instance.AddPlayerStat(PlayerStatsEnum.PlayerKills, 1, true);
            });

        SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerDie,
            par =>
            {
                SingletonObject<PlayerInfo>.Instance.AddPlayerStat(PlayerStatsEnum.PlayerDeaths, 1, true);
            });

        // Reports the battle total, including the battle just counted.
        AnalyticsHelper.AddEvent("BattleLoaded", "count", GetPlayerStat(PlayerStatsEnum.TotalBattles));
    }
}
