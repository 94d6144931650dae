/*
 * Ends a match once and applies the result to the local player's record. On the master, EndGame
 * guards against repeats, starts the statistics send and sends EndMatchRPC buffered to all
 * clients. EndMatchImplementation, marked as a PunRPC, sets isEndMatch, stops gameplay, opens the
 * score screen and, for a win or a loss, updates counts, Elo_v2 and the recent match history.
 * CheckEndGameByAllShipDestroyed ends a match through CheckPointManager by setting the surviving
 * team's score to the limit. setTeamElo averages team ratings and picks bot ratings to fill short
 * teams.
 */
using UnityEngine;
using System.Collections;

public class EndMatch : MonoBehaviour 
{
	public static EndMatch instance;
	public bool isEndMatch;
    public TeamEnum TeamWinner;
	public bool isTutorial;
    public const int MATCH_TIME_LIMIT = 600;
    /// <summary>
    /// Added to Elo_v2 in EndMatchImplementation when ShipIconManager reports EloHasSub.
    /// </summary>
    public const int LEAVE_RATING_PENALTY = 5;

    /// <summary>
    /// Becomes true CLOSE_TIMER seconds after EndMatchImplementation starts CloseTimerCur.
    /// </summary>
    public bool CloseFlag;
    private const float CLOSE_TIMER = 2f;
    private bool endGameSent;

	public int BlueTeamElo;
	public int RedTeamElo;
	/// <summary>
	/// Captured from TrueElo in Start and used only in the ChangeElo log line.
	/// </summary>
	private int StartPlayerElo;
	public int BlueBotNeedElo = 1500;
	public int RedBotNeedElo = 1500;
    


	void Awake () 
	{
		instance = this;
	}

    

    IEnumerator CloseTimerCur()
    {
        yield return new WaitForSeconds(CLOSE_TIMER);
        CloseFlag = true;
    }

    public enum MatchResultEnum
    {
        none ,
        win,
        loose,
		quit,
    }

   
    
	public void EndGame (TeamEnum TeamWin)
	{
	    if (Matchmaking.Instance.TestMode)
	        return;
		// endGameSent stops a second EndGame on the master before the buffered RPC sets isEndMatch.
		if (PhotonNetwork.isMasterClient && !isEndMatch && !endGameSent) 
		{
            endGameSent = true;
            if(ShipIconManager.Instance != null)
                AnalyticsHelper.AddEvent("MatchEnd", "time", (int)ShipIconManager.Instance.Timer);

            BattleStatisticSender.Instance.StartSend();
            NetworkObjectManager.instance.RPC ("EndMatchRPC", PhotonTargets.AllBufferedViaServer, (int)TeamWin);
		}
	}

	[PunRPC]
	public  void EndMatchImplementation (TeamEnum TeamWin)
	{
        PhotonReconnector.IsExpectingDisconnect = true;
        // isEndMatch is set early so CheckPointManager.UpdateValue and
        // CheckEndGameByAllShipDestroyed stop acting from here on.
        isEndMatch = true;
		TeamWinner = TeamWin;
        if(ShipIconManager.Instance.EloHasSub)
            PlayerInfo.Instance.Elo_v2 += LEAVE_RATING_PENALTY;
		SniperZoom.Instance.StopZoom ();
	    NetworkObjectManager.instance.GameHasBegun = false;
		GameScoresManager.Instance.OpenScores ();
        StartCoroutine(CloseTimerCur());

		// Any winner other than the local team counts as a loss here.
		if (NetworkManager.Instance.LocalPlayer.Team == TeamWin)
		{
            Debug.Log("Win!");
			GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerWin, new SignalWinParams());
			PlayerInfo.Instance.WinCount++;
			LogManager.Instance.Draw(LogMessageTypeEnum.Victory);
			ChangeElo (true);
			GameScoresManager.Instance.showVictory ();
			AddMatchStats (MatchResultEnum.win);
		}
		else
		{
            Debug.Log("Loose!");
			PlayerInfo.Instance.LooseCount++;
			LogManager.Instance.Draw(LogMessageTypeEnum.Defeat);
			ChangeElo (false);
			GameScoresManager.Instance.showDefeat ();
			AddMatchStats (MatchResultEnum.loose);
		}
	}

	public string MatchResultEnumToChar(MatchResultEnum WinLooseQuit)
	{
		string result = string.Empty;
		switch (WinLooseQuit) {
						case MatchResultEnum.win:
						result = "W";
				break;
						case MatchResultEnum.loose:
						result = "L";
				break;
						case MatchResultEnum.quit:
						result = "Q";
				break;
						default:
						result = "N";
				break;
				}

		return result;
	}

	public void AddMatchStats(MatchResultEnum WinLooseQuit)
	{

        // Drops the oldest entry once the history exceeds 20 characters. Entries are variable
        // length, such as "W12_3", so the cut is made where the next entry's letter starts.
        if (PlayerInfo.Instance.LastMatchesStats.Length > 20)
            PlayerInfo.Instance.LastMatchesStats = PlayerInfo.Instance.LastMatchesStats.Substring(PlayerInfo.Instance.LastMatchesStats.IndexOfAny(new[] { 'W', 'L', 'Q', 'N' }, 1));


		PlayerCachedInfo LocalPlayerCachedInfo = NetworkManager.Instance.LocalPlayer.GetPlayerCashedInfo();

		string WinLooseQuitStr = MatchResultEnumToChar (WinLooseQuit);
		
		// A win with 12 kills and 3 deaths appends "W12_3". The trim above runs before this append
		// and drops at most one entry, so the stored string can exceed 20 characters.
		string resultMatchStats = WinLooseQuitStr + LocalPlayerCachedInfo.Kills.ToString() + "_" + LocalPlayerCachedInfo.Deaths.ToString();
		
		PlayerInfo.Instance.LastMatchesStats += resultMatchStats;
	}

	/// <summary>
	/// For each team, the lives still left are summed as LiveCount minus deaths. A team at zero or
	/// less hands the other team MAX_VALUE, which the setter clamps to max_value; on the master,
	/// UpdateValue then calls EndGame. If both teams reach zero, Red is set first and EndGame
	/// blocks the later call.
	/// </summary>
	public void CheckEndGameByAllShipDestroyed()
	{
		if (isEndMatch)
			return;

		int BlueShipCount = 0;
		int RedShipCount = 0;

		foreach (var player in NetworkManager.Instance.Players)
		{
			if (player.Team == TeamEnum.Blue ) 
			{
				BlueShipCount +=  player.GetPlayerCashedInfo().LiveCount;

				BlueShipCount -= player.Deaths;
			}
				
			if (player.Team == TeamEnum.Red )
			{
				RedShipCount += player.GetPlayerCashedInfo().LiveCount;

				RedShipCount -= player.Deaths;
			}
				
		}



		if (BlueShipCount <=0)
			CheckPointManager.instance.RedPointCount = CheckPointManager.MAX_VALUE;

		if (RedShipCount<=0)
			CheckPointManager.instance.BluePointCount = CheckPointManager.MAX_VALUE;
	}
		

	public void setTeamElo()
	{
		int BlueTeamCount = 0;
		int RedTeamCount = 0;
		BlueTeamElo = 0;
		RedTeamElo = 0;

		// Players without a team property are skipped, and any team other than Blue is counted as
		// Red. The averages below use integer division, so 1400 and 1601 average to 1500.
		foreach (var player in PhotonNetwork.playerList) 
		{
			if(player.CustomProperties.ContainsKey(PlayerProperty.Team))
			{
				if ((TeamEnum)player.CustomProperties[PlayerProperty.Team] == TeamEnum.Blue  )
				{
					BlueTeamCount++;
					BlueTeamElo += (int)player.CustomProperties[PlayerProperty.Elo];
				}
						
				else
				{
					RedTeamCount++;
					RedTeamElo += (int)player.CustomProperties[PlayerProperty.Elo];
				}
						
			}
		}

		// Получаем реальные очки рейтинга в команде
		if (BlueTeamCount != 0)
			BlueTeamElo = BlueTeamElo / BlueTeamCount;
		
		if (RedTeamCount != 0)
			RedTeamElo = RedTeamElo / RedTeamCount;

		Debug.Log ("BlueTeamElo = " + BlueTeamElo + ", RedTeamElo = " + RedTeamElo);
		// Получаем реальные очки рейтинга в команде +  с учетом ботов. Перезаписываем BlueTeamElo и RedTeamElo - т.к. в PLAYERsINFO это поле не используется
		// так же мы получаем BotPref с подходяющим ELO и использем его

		int PlayerPerTeam = RespawnManager.instance.MaxPlayers / 2;

		// Blue is settled first because the Red bot target depends on the final BlueTeamElo. Blue
		// bots are chosen at the Blue average, and the average is then recomputed with the chosen
		// bot's actual rating.
		if (BlueTeamCount < PlayerPerTeam)
		{
			int BotsNeed = PlayerPerTeam - BlueTeamCount; // Ботов надо столько
			BlueBotNeedElo = BlueTeamElo;

			// Эречитываем BlueTeamElo
			int BotElo = RespawnManager.instance.GetBotPrefByElo(BlueBotNeedElo).GetComponent<BotEquip>().BotPrefElo;
			BlueTeamElo = ((BlueTeamElo * BlueTeamCount) + (BotElo * BotsNeed)) / PlayerPerTeam;

		}

		if (RedTeamCount < PlayerPerTeam)
		{
			// Ботов нам надо столько.
			int BotsNeed = PlayerPerTeam - RedTeamCount;

			// The bot rating is chosen so Red's total matches Blue's total. Example: with 3 per
			// team, Blue at 1500 and one Red player at 1200, the target is (4500 − 1200)/2 = 1650.
			RedBotNeedElo = ((BlueTeamElo * PlayerPerTeam) - (RedTeamElo * RedTeamCount)) / BotsNeed;

			// Перезаписываем RedTeamElo
			int BotElo = RespawnManager.instance.GetBotPrefByElo(RedBotNeedElo).GetComponent<BotEquip>().BotPrefElo;
			RedTeamElo = ((RedTeamElo * RedTeamCount) + (BotElo * BotsNeed)) / PlayerPerTeam;
		}
		
		
	}



	void Update () 
	{
	}

	public int GetEnemyTeamElo()
	{
		return (NetworkManager.Instance.LocalPlayer.Team == TeamEnum.Blue) ? RedTeamElo : BlueTeamElo;
		
	}

	void ChangeElo(bool winOrLoose)
	{
		Debug.Log("TrueElo change on Match = " + StartPlayerElo + " => " + PlayerInfo.Instance.TrueElo + " = " + (PlayerInfo.Instance.TrueElo - StartPlayerElo));

		double tempElo = PlayerInfo.Instance.Elo_v2	- 2000;

		// The scale factor is 1 at or below 2000 Elo_v2 and shrinks above it: at 3000 it is 0.5.
		float Diff = 1 / (1 + Mathf.Max(0, (float)(tempElo)/ 1000));

		// A win adds 20 × Diff and a loss adds −11 × Diff, truncated toward zero. For example, a
		// loss at 3000 gives −5.5, which becomes −5.
		int DeltaElo = (int)(((winOrLoose) ? 20 : -11) * Diff);

		PlayerInfo.Instance.Elo_v2 += DeltaElo;
		PlayerInfo.Instance.DeltaElo = DeltaElo;
        // Rating never drops below 1000; when clamped, the reported delta becomes 0.
        if (PlayerInfo.Instance.Elo_v2 < 1000)
        {
            PlayerInfo.Instance.Elo_v2 = 1000;
            PlayerInfo.Instance.DeltaElo = 0;
        }


        Debug.Log("<color=green>New fake Elo = " + PlayerInfo.Instance.Elo_v2 + ", Delta FakeElo =  " + DeltaElo + "</color>");
	}

	public float getWinRate ()
	{
		// Zero losses count as one, so 5 wins and 0 losses give 5.
		int looses = PlayerInfo.Instance.LooseCount == 0?1:PlayerInfo.Instance.LooseCount;
		return ((float)PlayerInfo.Instance.WinCount / looses);

	}

	void Start(){

		StartPlayerElo = PlayerInfo.Instance.TrueElo;

	}



}
