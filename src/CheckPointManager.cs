/*
 * Tracks the two team scores of a checkpoint match and drives the HUD that shows them: score bars,
 * per-point capture flags, on-screen point marks and the capture progress panel. CheckPoint
 * objects register through addPoint, which gives each a screen mark and, in TeamDeathmatch or
 * Epicenter mode, a UI flag kept sorted by point name. Points then report progress through
 * PointColoring and UpdateFillPanel. Setting either score clamps it, redraws the bars and, on the
 * master client only, writes both scores to room properties, which a reconnecting client reads
 * back. Each frame Update places the marks and, once the game has begun, toggles the capture panel
 * and its sounds from the points' OutPoint and isBlocked flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public class CheckPointManager : Photon.MonoBehaviour
{

	public Image BlueBar;
	public Image RedBar;
	public Text BlueText;
	public Text RedText;
	public Text CapchureBlockedText;
	/// <summary>
	/// Set to 256 in Start and used by UpdateValue to place the score bars.
	/// </summary>
	private float BackGroundWidth;

	/// <summary>
	/// Fallback win limit used when the room has no WinScoreLimit property; max_value holds the
	/// limit actually in force.
	/// </summary>
	public const int MAX_VALUE = 1000;
	public int max_value;
	public static CheckPointManager instance;

	public GameObject TeamsPointPanel;

	public GameObject PointPanel;
	public GameObject PointPrefab;
	public List<CheckPoint> PointList;
	/// <summary>
	/// Holds one entry per point registered in TeamDeathmatch or Epicenter mode, kept sorted by
	/// PointName; PointColoring finds a point's flag here.
	/// </summary>
	private List<UICheckPoint> PointFlagsList; //check point flags

	/// <summary>
	/// Size of capture progress that counts as a full flag or a full fill panel: a count of ±10
	/// fills completely.
	/// </summary>
	public const int CAPTURE_POINT_LIMIT = 10;
	public Color BaseFlagColor;

	// Map With Checkpoint Marks
	public GameObject[] PointMarkList;
	public AudioClip CaptureSound;
	public AudioClip CaptureBlockedSound;

	public Sprite[] EpicenterMarkSpriteList;
	public GameObject[] EpicenterUICircles;
	public GameObject EpiWarningMark;
	public GameObject EpicenterCirclesPanel;

	public Color MarkAlliesColor = Color.green;
	public Color MarkEnemyColor = Color.red;
	public Color MarkNeutralColor = Color.white;
	/// <summary>
	/// Index of the last mark given to a point that does not get a lettered mark; it is incremented
	/// before use, so the first such point gets mark 0.
	/// </summary>
	private int MarkNumber = -1;

	/// <summary>
	/// Pairs a flag's GameObject, the Image whose color and fillAmount show capture progress, and
	/// the point it stands for.
	/// </summary>
	[Serializable]
	private class UICheckPoint
	{
		public GameObject GO;
		public Image Icon;
		public CheckPoint checkPoint;

		public UICheckPoint(GameObject _GO, Image _Icon, CheckPoint _checkPoint)
		{
			GO = _GO;
			Icon = _Icon;
			checkPoint = _checkPoint;
		}
	}


	/// <summary>
	/// Points named A, B or C get marks 0, 1 and 2 when at least three marks exist, with the
	/// Epicenter sprite swapped in for that mode. Any other point, or any point when fewer than
	/// three marks exist, takes the next mark in list order. For example, points "X" then "Y" get
	/// marks 0 and 1. Once the list runs out, the method logs a warning and returns null.
	/// </summary>
	private GameObject getCheckPointMark(CheckPoint point)
	{
		if (point.PointName == "A" || point.PointName == "B" || point.PointName == "C") // Если точка обозначена буквой
			if (PointMarkList.Length >= 3)
				switch (point.PointName)
				{
				case "A":

					if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
						PointMarkList [0].GetComponent<Image> ().sprite = EpicenterMarkSpriteList [0];
					return PointMarkList [0];
				
				case "B":
					if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
						PointMarkList [1].GetComponent<Image> ().sprite = EpicenterMarkSpriteList [1];		
					return PointMarkList [1];	
				case "C":
					if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
						PointMarkList [2].GetComponent<Image> ().sprite = EpicenterMarkSpriteList [2];
					return PointMarkList [2];
						
				}

		MarkNumber++;
		if (MarkNumber < PointMarkList.Length)
			return PointMarkList [MarkNumber];

		Debug.LogWarning ("MarkNumber = " + MarkNumber + " >= PointMarkList.Length = " + PointMarkList.Length);
		return null;
	}

	/// <summary>
	/// Hides every mark so only those that MarkVisibleUpdate turns on are shown. The lists are
	/// created here rather than in Start so addPoint works as soon as the instance exists.
	/// </summary>
	void Awake ()
	{
	    instance = this;
	    foreach (GameObject mark in PointMarkList)
	    {
	        mark.SwitchActive(false);
	    }

	    // Requires PhotonNetwork.room to be set, so this object has to wake while the client is in
	    // a room.
	    max_value = PhotonNetwork.room.CustomProperties.GetValue<int>(RoomProperty.WinScoreLimit,MAX_VALUE); // CheckPointManager MAX point
	    PointList = new List<CheckPoint>();
		PointFlagsList = new List<UICheckPoint>();
	}

	void Start ()
	{
        BackGroundWidth = 256;

		// The Epicenter circles appear only in Epicenter mode, and the flag panel only in
		// TeamDeathmatch.
		EpicenterCirclesPanel.SetActive(NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter);

		PointPanel.SetActive(NetworkManager.Instance.CurrentMode == GameModeEnum.TeamDeathmatch);


		// Only these two modes use the team score bars; every other mode hides the panel.
		if (NetworkManager.Instance.CurrentMode == GameModeEnum.TeamDeathmatch ||NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter )
		{
				BlueBar.color = HudManager.Instance.alliesColor; 
				RedBar.color = HudManager.Instance.enemyColor; 
				UpdateValue ();
		} else
		{
		    TeamsPointPanel.SetActive(false);
		}


	    // On disconnect cleanup, both scores are zeroed through their setters. On restore, they
	    // are read back from the room properties the master last wrote.
	    PhotonReconnector.Instance.OnDisconnectCleanup += delegate ()
	    {
	        Debug.Log("<color=yellow>Reconnect: resetting score points</color>");
	        BluePointCount = 0;
	        RedPointCount = 0;
	    };
	    PhotonReconnector.Instance.OnRestore += delegate ()
	    {
	        Debug.Log("<color=yellow>Reconnect: restoring score points</color>");
            RestorePointsFromHashTable();
	    };
	}

    /// <summary>
    /// Photon callback. Only on the master, while a match is running and has not ended, it calls
    /// ChangeStatus on every registered point.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer connectedPlayer)
    {
        if (PhotonNetwork.isMasterClient && NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch)
        {
            Debug.Log("<color=yellow>Reconnect: updating checkpoint status</color>");
            foreach (var point in PointList)
            {
                point.ChangeStatus();
            }
        }
    }






    /// <summary>
    /// The point is first added to PointList and given its mark, and only then a flag for the
    /// current mode. In other modes it gets no flag, so PointColoring returns without effect for
    /// it.
    /// </summary>
    public void addPoint (CheckPoint checkPoint)
	{
		PointList.Add (checkPoint);
		checkPoint.CheckPointMark = getCheckPointMark (checkPoint);

		if (NetworkManager.Instance.CurrentMode == GameModeEnum.TeamDeathmatch)
			AddCheckPointTeamDeathMatch (checkPoint);

		if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
			AddCheckPointEpicenter (checkPoint);

	}

	void AddCheckPointEpicenter (CheckPoint checkPoint)
	{
		// Requires the point to be named A, B or C, because any other name leaves Circle null for
		// the Add below.
		GameObject Circle = null;
		switch (checkPoint.PointName)
		{
		
		case "A":
				Circle = EpicenterUICircles [0];
			break;
		case "B":
				Circle = EpicenterUICircles [1];
			break;
		case "C":
				Circle = EpicenterUICircles [2];
			break;
		}
		
		PointFlagsList.Add(new UICheckPoint (Circle, Circle.transform.GetChild (0).GetComponent<Image> (), checkPoint));
		// After each add, the list is sorted by name and every flag's sibling index is reset to
		// match. For example, if C registers before A, A ends at index 0 and C at index 1.
		PointFlagsList = PointFlagsList.OrderBy (x => x.checkPoint.PointName).ToList ();
		for (int i = 0; i < PointFlagsList.Count; i++)
			PointFlagsList [i].GO.transform.SetSiblingIndex (i);
	}

	void AddCheckPointTeamDeathMatch(CheckPoint checkPoint)
	{
		// The flag is created under PointPanel. Its scale is reset because SetParent keeps world
		// scale by default. The prefab must have children named "PointIcon" and "Text".
		GameObject PointGameObject = GameObject.Instantiate (PointPrefab, Vector3.zero, Quaternion.identity);
		PointGameObject.transform.SetParent(PointPanel.transform);
		PointGameObject.transform.localScale = new Vector3 (1, 1, 1);
		PointFlagsList.Add(new UICheckPoint (PointGameObject, PointGameObject.transform.Find ("PointIcon").GetComponent<Image> (), checkPoint));
		PointGameObject.transform.Find ("Text").GetComponent<Text> ().text = checkPoint.PointName;
		
		PointFlagsList = PointFlagsList.OrderBy (x => x.checkPoint.PointName).ToList ();
		for (int i = 0; i < PointFlagsList.Count; i++)
			PointFlagsList [i].GO.transform.SetSiblingIndex (i);
	}

     
	private int bluePointCount;
    /// <summary>
    /// The setter clamps to 0..max_value, so with max_value 1000, 1200 stores 1000 and -5 stores 0.
    /// It then redraws and publishes the score. Because UpdateValue can end the match on the
    /// master, setting a score to max_value ends the game there.
    /// </summary>
    public int BluePointCount
	{
		get { return bluePointCount; }
		set
		{
            bluePointCount = Mathf.Clamp(value, 0, max_value);
			UpdateValue ();
		    UpdateHashTableCustomParamByServer();
		}
	}


	private int redPointCount;
    public int RedPointCount
	{
		get { return redPointCount; }
		set
		{
            redPointCount = Mathf.Clamp(value, 0, max_value);
			UpdateValue ();
		    UpdateHashTableCustomParamByServer();
		}
	}

    /// <summary>
    /// Runs only on the master and always writes both keys, "Bpoint" and "Rpoint", together.
    /// </summary>
    private void UpdateHashTableCustomParamByServer()
    {
        if (PhotonNetwork.isMasterClient)
        {
            Hashtable customProperties = new Hashtable();
            customProperties.Add("Bpoint", BluePointCount);
            customProperties.Add("Rpoint", RedPointCount);
            PhotonNetwork.room.SetCustomProperties(customProperties);
        }
    }

    private void RestorePointsFromHashTable()
    {
        // Each setter writes both scores into the room, so both are read before either is set.
        int bluePoints = PhotonNetwork.room.GetPropertyAsIntDef("Bpoint", 0);
        int redPoints = PhotonNetwork.room.GetPropertyAsIntDef("Rpoint", 0);
        BluePointCount = bluePoints;
        RedPointCount = redPoints;
    }



	/// <summary>
	/// The sign of count shows which side owns the progress and its size shows how far it has gone,
	/// out of CAPTURE_POINT_LIMIT. Example: count -4 for a local Red player gives the ally color,
	/// count becomes 4 and fillAmount 0.4. A count of zero paints the whole flag in BaseFlagColor.
	/// The same color and fill go to the minimap.
	/// </summary>
	public void PointColoring(int count, CheckPoint checkPoint)
	{
		UICheckPoint uiFlag = PointFlagsList.FirstOrDefault(x => x.checkPoint == checkPoint);

		if (uiFlag == null)
			return;

		Image uiFlagIcon = uiFlag.Icon;
		Color color = BaseFlagColor;
		if (count > 0) {
			// Если захватило союзное отряд сделает цвет зеленым :)
			if (NetworkManager.Instance.LocalPlayer.Team == TeamEnum.Blue) // У блю цвет зеленый
				color = ShipIconManager.Instance.AliesColor;
			else
				color = ShipIconManager.Instance.EnemyColor;
		}
		if (count < 0) {
			// Если вражеский отряд захватило сделает цвет красным :)

			if (NetworkManager.Instance.LocalPlayer.Team == TeamEnum.Red)   // У блю цвет зеленый
				color =  ShipIconManager.Instance.AliesColor;
			else
				color = ShipIconManager.Instance.EnemyColor;
			count = -count;
		}
		if (count == 0) {
			color = BaseFlagColor;		//Если цвет нейтральный, весь флаг закрасится.
			count = CAPTURE_POINT_LIMIT;
		}
		float t = (float)count / CAPTURE_POINT_LIMIT;
		uiFlagIcon.color = color;
		uiFlagIcon.fillAmount = t;

		MiniMap.Instance.PointColoring(checkPoint, color, t);
	}

	/// <summary>
	/// Marks are placed every frame, even before the game begins; capture checks and sounds run
	/// only after GameHasBegun.
	/// </summary>
	void Update ()
	{

	    MarkVisibleUpdate();

        if (!NetworkObjectManager.instance.GameHasBegun ) return;


	    bool isOutOfPoint = CheckOutOfPoint();
	    bool isCaptureBlocked = CheckInBlockedPoint();

	    if (isOutOfPoint) // на точке пусто!
        {
            HideCapturePanel();
	        // Clearing SoundRepeatBlock on leaving lets the capture sound play again the next time
	        // a point is entered; both audio objects are stopped and destroyed.
	        SoundRepeatBlock = false;
	        if (CaptureBlockedAudioSource != null)
	        {
                CaptureBlockedAudioSource.Stop();
	            Destroy(CaptureBlockedAudioSource.gameObject);
	            CaptureBlockedAudioSource = null;
	        }
	        if (CaptureAudioSource != null)
	        {
	            CaptureAudioSource.Stop();
	            Destroy(CaptureAudioSource.gameObject);
	            CaptureAudioSource = null;
	        }
	        if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
	        {
	            EpiWarningMark.SetActive(false);
	        }
        }
        else //Мы на точке. И не только мы
        {
            ShowCapturePanel();
            if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
            {
                EpiWarningMark.SetActive(isCaptureBlocked);               
            }
            // While blocked, the looping blocked sound replaces the capture sound.
            // SoundRepeatBlock is cleared so the capture sound can start again once the block
            // ends.
            if (isCaptureBlocked)
            {
                if (CaptureBlockedAudioSource == null)
                {
                    if (CaptureAudioSource != null)
                    {
                        CaptureAudioSource.Stop();
                        Destroy(CaptureAudioSource.gameObject);
                        CaptureAudioSource = null;
                    }
                    CaptureBlockedAudioSource = SoundManager.Instance.PlaySound(CaptureBlockedSound, transform, true, true, true);
                }
                SoundRepeatBlock = false;
            }
            else
            {
                if (CaptureAudioSource == null)
                {
                    if (CaptureBlockedAudioSource != null)
                    {
                        CaptureBlockedAudioSource.Stop();
                        Destroy(CaptureBlockedAudioSource.gameObject);
                        CaptureBlockedAudioSource = null;
                    }

                    // The capture sound starts once per stay on a point. SoundRepeatBlock is
                    // cleared only by leaving the point or by a block.
                    if (!SoundRepeatBlock)
                    {
                        CaptureAudioSource = SoundManager.Instance.PlaySound(CaptureSound, transform, true, true, false);
                        SoundRepeatBlock = true;
                    }
                }
            }
        }
	}
    /// <summary>
    /// Does nothing after the match ends or before the local player exists. BlueBar and BlueText
    /// always show the local team and RedBar the enemy, whatever their real colors.
    /// </summary>
    public void UpdateValue()
    {
      
        if (EndMatch.instance.isEndMatch) return;

        if (NetworkManager.Instance.LocalPlayer == null) return;
        int localTeampoints, enemyTeampoints;
        if (NetworkManager.Instance.LocalPlayer.Team == TeamEnum.Blue)
        {
            localTeampoints = BluePointCount;
            enemyTeampoints = RedPointCount;
        } else
        {
              localTeampoints = RedPointCount;
              enemyTeampoints = BluePointCount;
        }


        float RedBarValue = (float) enemyTeampoints/(float) max_value;
        float BlueBarValue = (float) localTeampoints/(float) max_value; 

        RedBar.transform.localScale = new Vector3(RedBarValue, 1, 1);
        BlueBar.transform.localScale = new Vector3(BlueBarValue, 1, 1);


        // Each bar's x scale is its share of max_value, and the bar is shifted by half the width
        // it loses. With width 256 and a share of 0.25, the scale is 0.25 and x is 128 − 32 = 96;
        // a full bar sits at x 0.
        BlueBar.transform.localPosition = new Vector3(BackGroundWidth / 2 - BackGroundWidth * BlueBarValue / 2, 0, 0);
        RedBar.transform.localPosition = new Vector3(BackGroundWidth / 2 - BackGroundWidth * RedBarValue / 2, 0, 0);

        BlueText.text = localTeampoints.ToString();
        RedText.text = enemyTeampoints.ToString();

        // Final music starts once either team reaches 80% of max_value. With max 1000 the
        // threshold is 800. The intensity passed is 1 − (1000 − lead)/201, so a lead of 800 gives
        // about 0.005, 900 about 0.50 and 1000 gives 1.
        int finalMusicThreshold = (max_value*4)/5;
        
        
        if(BluePointCount >= finalMusicThreshold || RedPointCount >=finalMusicThreshold )
            SoundManager.Instance.StartFinalMusic(1 - (max_value - Mathf.Max(BluePointCount, RedPointCount))/ (float)(1 + max_value - finalMusicThreshold));
	    
            // Only the master outside a tutorial ends the match. If both teams reach the limit,
            // both EndGame calls run, and EndGame itself stops the second one.
            if (!PhotonNetwork.isMasterClient) return;
                if (!EndMatch.instance.isTutorial)
                {
            if (BluePointCount >= max_value) EndMatch.instance.EndGame(TeamEnum.Blue);
            if (RedPointCount >= max_value) EndMatch.instance.EndGame(TeamEnum.Red);
        }

    }

	// При отсутствии захвата будет выигрывать та команда у кого большее количество очков
	public void EndGameByTime ()
	{
		if (BluePointCount > RedPointCount)
			EndMatch.instance.EndGame (TeamEnum.Blue);
		if (BluePointCount < RedPointCount)
			EndMatch.instance.EndGame (TeamEnum.Red);
	}

	/// <summary>
	/// The plane passes through the camera with its forward vector as the normal, so GetSide is
	/// true only for positions in front of the camera. Marks behind it, or any mark in
	/// StrategicMode, are hidden.
	/// </summary>
	void MarkVisibleUpdate ()
	{
		Plane frustumPlane = new Plane (Camera.main.transform.forward, Camera.main.transform.position);
		BaseNetworkPlayer localPlayer = NetworkManager.Instance.LocalPlayer;
		Vector2 offsetForIcon = new Vector2 (20, 66);
		foreach (var checkPoint in PointList) {
			Vector3 markPosition = checkPoint.transform.position;

			if (NetworkManager.Instance.CurrentMode == GameModeEnum.Epicenter)
			{
				// Large Epicenter points move their mark along world x by scale minus 200. For
				// example, a scale of 1500 shifts it 1300 units right.
				if (checkPoint.transform.localScale.x > 1000) //поправка для эпицентра
					markPosition = markPosition + Vector3.right * (checkPoint.transform.localScale.x - 200);
			}

			if (!frustumPlane.GetSide (markPosition) ||  HudManager.Instance.CurrentHudMode ==BattleHudTypeEnum.StrategicMode  ) {
				checkPoint.CheckPointMark.SwitchActive(false);							//Точка позади камеры
				continue;
			} else
            {
                checkPoint.CheckPointMark.SwitchActive(true);	
            }
			if (!checkPoint.gameObject.activeSelf || checkPoint.CheckPointMark == null) {

				checkPoint.CheckPointMark.SwitchActive(false);
				continue;
			}
			if (checkPoint.Status == PointStatus.Neutral)
				checkPoint.ChangePointMarkColor (MarkNeutralColor);
			else if (checkPoint.Status.ToString () == localPlayer.Team.ToString ())
				checkPoint.ChangePointMarkColor (MarkAlliesColor);
			else
				checkPoint.ChangePointMarkColor (MarkEnemyColor);
		  	// The viewport position is turned into screen pixels and the mark is raised 66 pixels
		  	// above the point.
		  	Vector3 viewportPosition = Camera.main.WorldToViewportPoint (markPosition);
			Vector2 screenPosition = new Vector2 (viewportPosition.x * Screen.width, Screen.height * viewportPosition.y);
		    checkPoint.CheckPointMark.transform.position = new Vector3 (screenPosition.x, screenPosition.y+offsetForIcon.y, 0);
		}
	}

	//проверка условий захвата точки союзными кораблями
	bool CheckOutOfPoint()
	{
		foreach (CheckPoint checkpoint in PointList)
		{
			if (!checkpoint.OutPoint) return false;
		}
		return true;

	}

	// Проверят, блокирована ли точка вражескими кораблями

	bool CheckInBlockedPoint ()
	{
		foreach (CheckPoint checkpoint in PointList) {
			if (checkpoint.isBlocked) {
				return true;
			}
		}

		return false;
	}

	//hide slider to player capture point

	void HideCapturePanel ()
	{
		FillPanel.SwitchActive(false);
	}

	//show slider to player capture point
	public void ShowCapturePanel ()
	{
		FillPanel.SwitchActive(true);
	}


	public GameObject FillPanel;
	public Image LeftFill;
	public Image RightFill;
	public GameObject Separator;
	/// <summary>
	/// Both sources come from SoundManager.PlaySound, and this class stops and destroys their
	/// GameObjects itself.
	/// </summary>
	private AudioSource CaptureAudioSource;
	private AudioSource CaptureBlockedAudioSource;
	private bool SoundRepeatBlock;
	/// <summary>
	/// Full width of the capture fill panel in local units; progress is scaled from
	/// CAPTURE_POINT_LIMIT into this range.
	/// </summary>
	private const float CAPTURE_MAX_VALUE = 300;

	/// <summary>
	/// Splits the signed capture progress into left and right values. Which sign goes where depends
	/// on the local team, so the local team's progress appears on the same side for both teams.
	/// Example: a local Blue player with -4 gets LeftValue 4, which is 120 units. RightFill is then
	/// scaled to 120, LeftFill to 0, and the separator sits at 150 − 120 = 30. At zero, both fills
	/// are 0 and the separator sits at -150.
	/// </summary>
	public void UpdateFillPanel (int PointForCaptureTeam)
	{
		int RightValue = 0;
		int LeftValue = 0;

		if (NetworkManager.Instance.LocalPlayer.Team == TeamEnum.Blue) //потому что если я синий, то наш флаг должен стоять слева
		{
			if (PointForCaptureTeam > 0) 
				RightValue = PointForCaptureTeam;
			if (PointForCaptureTeam < 0) 
				LeftValue = -PointForCaptureTeam;
		} 
		else
		{
			if (PointForCaptureTeam < 0) 
				RightValue = -PointForCaptureTeam;
			if (PointForCaptureTeam > 0)  
				LeftValue = PointForCaptureTeam;
		}

		float RightValueInUnits = RightValue * CAPTURE_MAX_VALUE / CAPTURE_POINT_LIMIT;
		float LeftValueInUnits = LeftValue * CAPTURE_MAX_VALUE / CAPTURE_POINT_LIMIT;

		RightFill.transform.localScale = new Vector3(LeftValueInUnits, 1, 1); // потому что синий захватывает от разделителя к правому краю панели
		LeftFill.transform.localScale = new Vector3(RightValueInUnits, 1, 1);

		if (LeftValue > 0)
		{
			float separatorLocalPosition = CAPTURE_MAX_VALUE/2 - LeftValueInUnits;
			Separator.transform.localPosition = new Vector3(separatorLocalPosition,0,0);
		}

		else
		{
			float separatorLocalPosition = RightValueInUnits - CAPTURE_MAX_VALUE/2;
			Separator.transform.localPosition = new Vector3(separatorLocalPosition, 0 , 0);
		}
			

	}
}
