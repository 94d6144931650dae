/*
 * Drives the in-match score board and its rows. Opening it records the current HUD mode, switches
 * to the scores HUD, shows the deathmatch or team layout for the current game mode and fills the
 * rows. Closing either restores the recorded mode or, after the match has ended, starts the exit
 * only when the end-of-match close flag is set. Rows are refilled from the cached player list
 * whenever DrawScores runs while the board is visible, including when Photon reports a change to
 * one of the followed player properties.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;

/*
 * Manager for score window, ranks playes in window, contains database of PlayerScoreRow prefabs
 */
public class GameScoresManager : SingletonObject<GameScoresManager>
{
    [Header("Settings object for game type")]
    public Text roomNameText;
	public PlayerScoreRow[] firstDataDrawables;
    public PlayerScoreRow[] secondDataDrawables;

	public GameObject[] deatmatchObjects;
    public GameObject[] teamDeatmatchObjects;

	public float minWidthDeatmatch = 600f;
	public float midWidthTeamDeatmatch = 500f;

	public LayoutElement mainScoreWindow;
    public LayoutElement enemyScoreWindow;
    public GameObject VictoryAnim;
    public GameObject DefeatAnim;


    /// <summary>
    /// Player property keys whose change triggers a redraw of the board.
    /// </summary>
    protected string[] followersProperty = { PlayerProperty.PlayerShipInfo, PlayerProperty.Kills, PlayerProperty.Deaths, PlayerProperty.Assists, PlayerProperty.GG};
	/// <summary>
	/// HUD mode to return to on close; it is set by each OpenScores call.
	/// </summary>
	private BattleHudTypeEnum previousHudMode;

	/*
	 * Switch HudManager to scores mode, initialize first(dead or activity) page of score window
	 */
	public virtual void OpenScores()
	{
		previousHudMode = HudManager.Instance.CurrentHudMode;
		HudManager.Instance.SwitchHudMode(BattleHudTypeEnum.Scores);
		Debug.Log ("HudManager.Instance.CurrentHudMode = " + HudManager.Instance.CurrentHudMode);
		OpenScores(NetworkManager.Instance.CurrentMode);
		DrawScores();
	}

	/*
	 * Switch HudManager to hud mode, that was Enabled before showing
	 */
	public virtual void CloseScores()
	{

        if (EndMatch.instance.isEndMatch)
        {
            if (EndMatch.instance.CloseFlag)
            {
                BattleManager.Instance.CallExitProcess();
            }
        }
        else
        {
            Debug.Log("previousHudMode = " + previousHudMode);
            // A board opened during pre-start closes into the default HUD instead.
            if (previousHudMode == BattleHudTypeEnum.PreStart)
            {
                previousHudMode = BattleHudTypeEnum.Default;
            }

            HudManager.Instance.SwitchHudMode(previousHudMode);
        }
	}

    /*
     * Switch gui elements for diferent game modes, sorce windows
	 */
    protected virtual void OpenScores(GameModeEnum mode)
    {
        foreach (var scoreObject in deatmatchObjects)
        {
            scoreObject.SwitchActive(mode == GameModeEnum.Deathmatch);   
        }

        foreach (var scoreObject in teamDeatmatchObjects)
        {
            // Epicenter uses the same two-sided layout as team deathmatch.
            scoreObject.SwitchActive(mode == GameModeEnum.TeamDeathmatch || mode == GameModeEnum.Epicenter);
        }

        // Half of five sixths of the screen width; at 1920 pixels this gives (1920 - 320) / 2 =
        // 800.
        midWidthTeamDeatmatch = (Screen.width - Screen.width / 6f) / 2;

		roomNameText.UpdateText (PhotonNetwork.room.Name);

	}

	/*
	 * Initialize score window depend on game mode
	 */
	public virtual void DrawScores()
    {
        
        // Calls made while the board is hidden do nothing, so the next OpenScores call refills it.
        if (HudManager.Instance.CurrentHudMode == BattleHudTypeEnum.Scores)
        {
            if (NetworkManager.Instance.CurrentMode == GameModeEnum.Deathmatch)
            {
                DrawDeatmatchScores();
            }
            else
            {
                DrawTeamDeatmatchScores();
            }
        }
    }

	/*
	 * Sort players for deatmatch mode
	 */
    protected virtual void DrawDeatmatchScores()
    {
		// Ranking puts more kills first, breaks ties by fewer deaths, then by more assists.
		var players = NetworkManager.Instance.PlayersCachedList.OrderByDescending(p => p.Kills).ThenBy(p => p.Deaths).ThenByDescending(p => p.Assists).ToArray();
		DrawRows(firstDataDrawables, players);
    }

	/*
	 * Sort players for team deatmatch mode
	 */
    protected virtual void DrawTeamDeatmatchScores()
    {
        // Players not counted as enemies of the local player's team fill the first column, and
        // enemies fill the second, each ranked the same way.
        var players = NetworkManager.Instance.PlayersCachedList.Where(p => p.isEnemy(NetworkManager.Instance.LocalPlayer.Team) == false).
                                                                        OrderByDescending(p => p.Kills).ThenBy(p => p.Deaths).ThenByDescending(p => p.Assists).ToArray();

        var enemyPlayers = NetworkManager.Instance.PlayersCachedList.Where(p => p.isEnemy(NetworkManager.Instance.LocalPlayer.Team) == true).
                                                                        OrderByDescending(p => p.Kills).ThenBy(p => p.Deaths).ThenByDescending(p => p.Assists).ToArray();


        DrawRows(firstDataDrawables, players);
        DrawRows(secondDataDrawables, enemyPlayers);
    }

    protected virtual void DrawRows(PlayerScoreRow[] rows, PlayerCachedInfo[] players)
    {
        // Rows beyond the player count are hidden, and players beyond the row count are not shown;
        // displayed positions start at 1.
        for (int i = 0; i < rows.Length; i++) 
		{
			rows[i].gameObject.SwitchActive(i < players.Length);
			if (i < players.Length)
			{
				rows[i].DrawPlayerScores(i + 1, players[i]);
			}
        }
    }

    void Update()
    {
    }

    public void showDefeat()
    {
        DefeatAnim.SetActive(true);
    }

    public void showVictory()
    {
        VictoryAnim.SetActive(true);
    }

    /// <summary>
    /// Photon callback whose element 1 holds the hashtable of changed properties; the board redraws
    /// only if one of those keys is in followersProperty.
    /// </summary>
    private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        ExitGames.Client.Photon.Hashtable props = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        
        if(props.Any(p=> followersProperty.Contains(p.Key)))
            DrawScores();
    }
}

public class PlayerScoreRow : MonoBehaviour
{
    [Header("Row objects")]
    public Image parentImage;
    public Text numberText;
    public Image rankImage;
    public Text playerNameText;
    public Text shipNameText;
    public Text killsText;
    public Text deathsText;
    public Text assistsText;
    public GameObject GGgameobject;
    public Text GGtext;

    [Header("Setting sprites")]
    public Sprite defaultSprite;
    public Sprite localPlayerSprite;

    /// <summary>
    /// Name color from the prefab, captured so that a row reused after showing a disconnected
    /// player can be restored.
    /// </summary>
    private Color32 defaultNameColor;

    void Awake()
    {
        defaultNameColor = playerNameText.color;
    }

    public virtual void DrawPlayerScores(int number, PlayerCachedInfo player)
    {
        parentImage.UpdateSprite(player.isMe ? localPlayerSprite : defaultSprite);
        numberText.UpdateText(number.ToString());
        rankImage.UpdateSprite(CurrencyManager.Instance.GetRankInfo(player.Level).icon);
        playerNameText.UpdateText(player.PlayerName);
        shipNameText.UpdateText(player.CurrentShip != null ? player.CurrentShip.DisplayName : string.Empty);
        killsText.UpdateText(player.Kills.ToString());
        deathsText.UpdateText(player.Deaths.ToString());
        assistsText.UpdateText(player.Assists.ToString());

        // The GG icon is hidden at zero, but its state is set for every count.
        GGgameobject.SetActive(player.GGcount > 0);
        GGgameobject.GetComponent<GGstate>().setIconState(player.GGcount);

        if (player.disconnected)
        {
            playerNameText.color = Color.gray;
        }
        else
        {
            playerNameText.color = defaultNameColor;
        }
    }
}
