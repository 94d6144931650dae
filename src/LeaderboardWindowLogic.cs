/*
 * Fetches a season's Elo leaderboard from the web database, fills a list with one row per player,
 * then shows the local player's place. UpdateLeaderboardTableOnce checks the player's level, shows
 * the loading indicator and requests the table. Its success callback passes the JSON to
 * RebuildWindow, which parses it into playerRecords and clones a row template for each record. If
 * the local player is among the returned records, their place comes from the list index; otherwise
 * a second request asks the server for it. workingMode picks the current or last season for both
 * requests and for the localized place text.
 */
using System;
using System.Collections.Generic;
using Achievements;
using I2.Loc;
using MiniJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class LeaderboardWindowLogic : MonoBehaviour
{
    public enum AnimationType
    {
        NONE        = 0,
        ON_WINDOW_OPEN = 1,
    }
    
    /// <summary>
    /// Selects which season id GetWorkingSeasonId returns; its name is also appended to the
    /// localization key in DisplayMyPlaceInLeaderboard.
    /// </summary>
    public enum WorkingMode
    {
        CURRENT_SEASON      = 0,
        LAST_SEASON         = 1,
    }

    /// <summary>
    /// One leaderboard entry parsed from the reply; idMD5 is compared with the MD5 of the local
    /// player's GUID to find the local player's row.
    /// </summary>
    [Serializable]
    class PlayerRecord
    {
        public string       idMD5;
        public string       nickname;
        public int          rank;
        public int          elo;
    }
    
    public         WorkingMode  workingMode;
    
    public         GameObject   elementsRoot;
    public         GameObject   elementPrefab;
    public         GameObject   loadingBuzzer;
    public         GameObject   loadingError;
    public         Text         myPlaceInLeaderboardText;
    public         GameObject   lederboardRestriction;
    
    /// <summary>
    /// Set only at the end of RebuildWindow. A refused level check or a failed request leaves it
    /// false, so the next call tries again; once a reply has been handled, even an unparsable one,
    /// later calls return at once.
    /// </summary>
    private        bool         windowRefreshed = false;
    public         Color        myPlayerColor;

    /// <summary>
    /// Null until a reply is parsed, and set back to null when parsing yields nothing; the success
    /// callback checks it right after RebuildWindow.
    /// </summary>
    private        PlayerRecord[] playerRecords;

    public int GetWorkingSeasonId()
    {
        switch (workingMode)
        {
            case WorkingMode.CURRENT_SEASON:
                return SingletonPersistent<SeasonsManager>.Instance.GetCurrentSeasonId();


            case WorkingMode.LAST_SEASON:
                return SingletonPersistent<SeasonsManager>.Instance.GetLastSeasonId();
                

            default:
                throw new ArgumentOutOfRangeException(nameof(workingMode));
        }
    }

    /// <summary>
    /// Repeated calls before a reply arrives each clear the list and start a new request, because
    /// the guard flag is set only once a reply is handled.
    /// </summary>
    public void UpdateLeaderboardTableOnce()
    {
        if (windowRefreshed)
        {
            return;
        }
        
        // destroy all instances and set loading workspace
        elementsRoot.transform.DestroyAllChildrens();
        
        elementPrefab.SetActive(false);
        loadingBuzzer.SetActive(true);
        loadingError.SetActive(false);
        
        myPlaceInLeaderboardText.gameObject.SetActive(false);

        // Players below level 3 see the restriction panel instead. For example, level 2 fails the
        // check, which hides both the loading and error panels and sends no request.
        const    int        MINIMUM_ALLOWED_LEVEL = 3;
        bool playerCanEnterLeaderboard = SingletonObject<CurrencyManager>.Instance.CurrentLevel >= MINIMUM_ALLOWED_LEVEL;
        
        lederboardRestriction.SetActive(!playerCanEnterLeaderboard);

        if (!playerCanEnterLeaderboard)
        {
            loadingBuzzer.SetActive(false);
            loadingError.SetActive(false);
            return;
        }
        
        // GetValues is run as a coroutine with the table name, the query name, its arguments, then
        // the success and failure callbacks.
        StartCoroutine(
            SingletonPersistent<WebDatabase>.Instance.GetValues(
                "seasons",
                "GET_ELO_LEADERBOARD_FOR_SEASON",
                new[] { "20", GetWorkingSeasonId().ToString() },
                // success callback
                (leaderboardAsJSON) =>
                {
                    loadingBuzzer.SetActive(false);
                    loadingError.SetActive(false);
                    
                    RebuildWindow(leaderboardAsJSON, AnimationType.ON_WINDOW_OPEN);
                    // A reply that failed to parse left no records, and the error panel is up.
                    if (playerRecords == null)
                    {
                        return;
                    }
                    
                    // check if this player have a record in received leaderboard. In this case no need to request aditional GET_POSITION_IN_ELO_LEADERBOARD_FOR_SEASON request
                    int  localPlayerIndex = 1;
                    // The leaderboard carries MD5 hashes of player GUIDs, so the local GUID is
                    // hashed before comparing.
                    string localPlayerGuidMD5 = WebDatabase.PlayerGUID.MD5();
                    foreach (var playerRecord in playerRecords)
                    {
                        if (playerRecord.idMD5 == localPlayerGuidMD5)
                        {
                            DisplayMyPlaceInLeaderboard(localPlayerIndex);
                            return;
                        }
                        
                        ++localPlayerIndex;
                    }
                    
                    if (playerCanEnterLeaderboard)
                    {
                        // The position query sends the raw GUID rather than its hash.
                        StartCoroutine(
                            SingletonPersistent<WebDatabase>.Instance.GetValues(
                                "seasons",
                                "GET_POSITION_IN_ELO_LEADERBOARD_FOR_SEASON",
                                new[] { WebDatabase.PlayerGUID, GetWorkingSeasonId().ToString() },
                                // success callback
                                (myPlaceInLeaderboardAsJSON) =>
                                {
                                    var answerMap = Json.Deserialize(myPlaceInLeaderboardAsJSON) as Dictionary<string, object>;
                                    // A reply without a position key, or one that isn't a JSON
                                    // object, leaves the place text hidden.
                                    if ((answerMap != null) && answerMap.ContainsKey("position"))
                                    {
                                        DisplayMyPlaceInLeaderboard((long)answerMap["position"]);
                                    }
                                }));
                    }
                },
                // fail callback
                (errorMessage) =>
                {
                    loadingBuzzer.SetActive(false);
                    loadingError.SetActive(true);
                })
            );
    }

    /// <summary>
    /// Places of zero or below are ignored, leaving the text hidden. The localization key ends with
    /// the workingMode name, e.g. common/YOUR_POSITION_IN_LEADERBOARD_LAST_SEASON; its first
    /// placeholder receives the place, and the result is upper-cased.
    /// </summary>
    private void DisplayMyPlaceInLeaderboard(long place)
    {
        if (place <= 0)
        {
            return;
        }
        
        myPlaceInLeaderboardText.text = string.Format(ScriptLocalization.Get("common/YOUR_POSITION_IN_LEADERBOARD_" + workingMode), place).ToUpper();
        myPlaceInLeaderboardText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Parses the reply and rebuilds every row. An exception during parsing shows the error panel;
    /// an exception while filling one row destroys just that row. Either way the template is
    /// deactivated and windowRefreshed is set.
    /// </summary>
    private void RebuildWindow(string leaderboardAsJSON, AnimationType animationType)
    {
        try
        {
            playerRecords = JsonHelper.getJsonArray<PlayerRecord>(leaderboardAsJSON);
            if (playerRecords == null)
            {
                throw new Exception("Leaderboard not parsed");
            }
            
            // destroy all instances
            elementsRoot.transform.DestroyAllChildrens();
            // The template is activated while it is cloned so the copies start active; it is
            // deactivated again after the loop, on the error path too.
            elementPrefab.SetActive(true);
            
            int createdElementsCount = 0;
            string myPlayerGuidMD5 = WebDatabase.PlayerGUID.MD5();
            foreach (var playerRecord in playerRecords)
            {
                GameObject newElement = Object.Instantiate(elementPrefab, elementsRoot.transform);

                try
                {
                    var isMyPlayer = (playerRecord.idMD5 == myPlayerGuidMD5);

                    var playerRank = SingletonObject<CurrencyManager>.Instance.GetRankInfo(playerRecord.rank);
                       
                    // Writes a value into the Text on the named child and tints it with
                    // myPlayerColor on the local player's row; the rank description set below is
                    // not tinted.
                    var setupComponent = new UnityAction<string, string>((fieldName, value) =>
                    {
                        newElement.FindInChildren(fieldName).ForComponent<Text>((component) =>
                        {
                            component.text = value;
                            if (isMyPlayer)
                            {
                                component.color = myPlayerColor;
                            }
                        });
                    });
                    
                    // Place numbers follow createdElementsCount, which also advances past a row
                    // destroyed in the catch below, so the next row keeps its own position number.
                    setupComponent.Invoke("Place", (createdElementsCount + 1).ToString());
                    newElement.FindInChildren("RankIcon").ForComponent<Image>((component) =>
                    {
                        component.sprite = playerRank.icon;
                    });
                    
                    setupComponent.Invoke("Nickname", playerRecord.nickname);
                    newElement.FindInChildren("RankDescription").ForComponent<Text>((component) =>
                    {
                        component.text = playerRank.RankName;
                    });

                    // The league icon and the Elo text both use the league-corrected Elo rather
                    // than the raw value from the record.
                    SingletonPersistent<LeaguesManager>.Instance.ForLeagueBasedOnElo(
                        SingletonPersistent<LeaguesManager>.Instance.GetSummaryEloCorrectedForLeagues(playerRecord.elo),
                        (leagueSettings) =>
                        {
                            newElement.FindInChildren("LeagueIcon").ForComponent<Image>((component) =>
                            {
                                component.sprite = leagueSettings.icon;
                            });
                        });
                    
                    setupComponent.Invoke("Elo", SingletonPersistent<LeaguesManager>.Instance.GetSummaryEloCorrectedForLeagues(playerRecord.elo).ToString());

                    // Rows fade in one after another: at 0.055 s per row, the tenth row (index 9)
                    // starts after 0.495 s.
                    if (animationType == AnimationType.ON_WINDOW_OPEN)
                    {
                        newElement.ForComponent<UIAnimationAlpha>((component) =>
                        {
                            component.Delay = createdElementsCount * /*<- delay per each element*/ 0.055f;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A row that failed while being filled is removed rather than shown half set
                    // up.
                    Debug.LogError($"Malicious player found, removing from leaderboard");
                    Destroy(newElement);
                }
                
                createdElementsCount++;
            }
        }
        catch (Exception ex)
        {
            loadingBuzzer.SetActive(false);
            loadingError.SetActive(true);
        }
        
        elementPrefab.SetActive(false);

        windowRefreshed = true;
    }
}
