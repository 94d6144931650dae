/*
 * Runs the in-battle HUD and the leave-match flow. On start it fades a full-screen overlay out and
 * plays ambient sound. It rebinds the shoot buttons to the local player's equipment on respawn,
 * flashes a collision warning, and edits the control, sensitivity and volume settings. The static
 * ExitInProgress flag is shared state: DisconnectLeaveMessage and ExitProcess set it, Awake clears
 * it, and Weapon.Update and the disconnect logging read it so they stop once leaving has begun.
 * ExitProcess runs only as a coroutine, started from the exit dialog or from CallExitProcess.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Bralavik;

public class BattleManager : SingletonObject<BattleManager> {
	public Text debugText;

    [Header ("Reconnected ui")]
    public GameObject reconnectObject;
    public CanvasGroup fadeCanvas;
    [Header("Battlefield area warnings")]
    public int returnToBattlefieldSeconds = 15;
	public Text returnToBattlefieldText;
	public Color returnBattlefieldColor;
	public Color returnBattlefieldWarningColor;
    public ShootButton[] shootButtons;

    protected float returnToBattlefieldTimer = -1f;

    /// <summary>
    /// Static, so it outlives this component; Awake clears it so a newly loaded battle does not
    /// inherit the true value left by the previous exit.
    /// </summary>
    public static bool ExitInProgress { get; protected set; }

    public Text aimDistanceText;
    public GameObject aimDistMax;
    public GameObject WarningIcon;
    public GameObject SettingPanel;
    public Button plusSens;
    public Button minusSens;
    public Text sensetivityText;
    /// <summary>
    /// True while the collision warning is on screen, so only one WaitAndHide coroutine runs at a
    /// time.
    /// </summary>
    bool showFlag;
    public Button plusVolumeButton;
    public Button minusVolumeButton;
    public Text volumeText;
    [Header("Settings UI")]
    public Sprite selectSprite;
    public Sprite notSelectSprite;
    public Color selectColor = Color.white;
    public Color notSelectColor = Color.white;

    public SettingsControlDrawable[] controlPanels;

    /// <summary>
    /// Ensures the leave rating change in DisconnectLeaveMessage is applied at most once for this
    /// instance.
    /// </summary>
    bool hasAdded = false;

    protected override void Awake () {
		base.Awake();
		ExitInProgress = false;
	}

	// Use this for initialization
	protected virtual void Start () {
		// Moving the overlay to the last sibling draws it above the rest of the canvas, so the
		// fade covers all other UI.
		fadeCanvas.transform.SetAsLastSibling();
		StartFadeScreen();

		//start ambient
		SingletonObject<SoundManager>.Instance.PlayAmbient();
	}

	public virtual void StartFadeScreen() {
		fadeCanvas.gameObject.SetActive(true);
		// Starts fully opaque; Update then fades it out.
		fadeCanvas.alpha = 1f;
	}

	public void OnMinePlayerRespawn(BaseEquipmentController equipmentController) {
		// Without a local player there is nothing to bind, and the buttons keep their previous
		// equipment.
		if (NetworkManager.Instance.LocalPlayer != null) {
            foreach (var shootButton in shootButtons)
            {
                shootButton.Init(equipmentController); 
            }
		}
	}

	public void ShootButton() {
		if (NetworkManager.Instance.LocalPlayer != null) {
			NetworkManager.Instance.LocalPlayer.GetComponent<BaseEquipmentController>().Shoot();
		}
	}

    protected virtual void Update()
    {
		// Lerp toward zero with factor deltaTime*3 decays alpha geometrically and never reaches
		// zero, hence the 0.05 cutoff. At 60 fps each frame keeps 95%, so alpha falls from 1 below
		// 0.05 in about 60 frames (0.95^60 ≈ 0.046), roughly one second.
		if (fadeCanvas.alpha > 0.05f) {
			fadeCanvas.alpha = Mathf.Lerp(fadeCanvas.alpha, 0f, Time.deltaTime * 3f);
		} else if(fadeCanvas.gameObject.activeSelf) {
			// The activeSelf check keeps the deactivation to a single call instead of one every
			// frame.
			fadeCanvas.gameObject.SwitchActive(false);
		}
    }

	public void OpenExitDialog() {
		// A missing EndMatch instance counts as false here, so outside a match the normal abort
		// text is shown.
		var messageKey = EndMatch.instance && EndMatch.instance.isTutorial ? "TUTORIAL_SKIP_MESSAGE" : "common/ABORT_MATCH_REQUEST";

		MessageBoxManager.Instance.ShowRequestMessage(I2.Loc.ScriptLocalization.Get("common/ABORT_MATCH").ToUpper(),
			I2.Loc.ScriptLocalization.Get(messageKey),
			delegate () {
                // Only the confirm button starts the exit; cancel passes null and just closes the
                // box.
                StartCoroutine(ExitProcess());
			},null, "common/OK", "common/CANCEL");
	}

	/// <summary>
	/// Выход из боя без возможности вернуться обратно
	/// </summary>
	public virtual void DisconnectLeaveMessage() {
		// Both exit paths set this flag, so a second disconnect notice, or one arriving during a
		// voluntary exit, is ignored.
		if (ExitInProgress) return;
		ExitInProgress = true;

		Debug.Log("DisconnectLeaveMessage");

		if (ShipIconManager.Instance.EloHasSub && !hasAdded)
		{
			PlayerInfo.Instance.Elo_v2 += EndMatch.LEAVE_RATING_PENALTY;

			hasAdded = true;
		}

		PlayerInfo.Instance.DisconnectCount++;

		MessageBoxManager.Instance.ShowMessageInfo(I2.Loc.ScriptLocalization.Get("common/Error").ToUpper(),
			I2.Loc.ScriptLocalization.Get("common/DisconnectedFromServer"), delegate ()
			{
				// The scene changes only after the player presses OK.
				SceneManager.Instance.LoadPreloader();
			}, "common/OK");
	}

    /// <summary>
    /// Photon calls this by name when a remote player leaves the room.
    /// </summary>
    protected void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("<color=red>OnPhotonPlayerDisconnected</color> " + otherPlayer.NickName);
        // While we are leaving, other players' departures are not written to the battle log.
        if (!ExitInProgress)
        {
            LogManager.Instance.Draw(LogMessageTypeEnum.Exit, NetworkManager.Instance.GetPlayerFromPhoton(otherPlayer));
        }
    }

    protected virtual IEnumerator ExitProcess() {
		// The flag is checked again here because OpenExitDialog starts this coroutine without
		// checking it.
		if (!ExitInProgress) {
			ExitInProgress = true;
            PhotonReconnector.IsExpectingDisconnect = true;

            if (EndMatch.instance && EndMatch.instance.isTutorial) {
                // A tutorial exit only records the current tutorial step for analytics and changes
                // no rating.
                AnalyticsHelper.AddEvent("TutorialLeave", "stage", Mission1_1.step);
            }
            else if (EndMatch.instance && !EndMatch.instance.isEndMatch) {
                if (ShipIconManager.Instance.EloHasSub)
                {
                    PlayerInfo.Instance.DeltaElo = -EndMatch.LEAVE_RATING_PENALTY;

                    // Rating is floored at 1000, and the shown change drops to zero. For example,
                    // if Elo_v2 is 990 it becomes 1000 and DeltaElo becomes 0.
                    if (PlayerInfo.Instance.Elo_v2 < 1000)
                    {
                        PlayerInfo.Instance.Elo_v2 = 1000;
                        PlayerInfo.Instance.DeltaElo = 0;
                    }
                }
                else
                {
                    PlayerInfo.Instance.DeltaElo = 0;
                }
                EndMatch.instance.AddMatchStats(EndMatch.MatchResultEnum.quit);
            }
			// Network objects are destroyed before disconnecting. The one-second wait and the
			// extra frame after Disconnect come before the preloader scene loads.
			Destroy(NetworkObjectManager.instance.gameObject);

			yield return new WaitForSeconds(1);

			PhotonNetwork.Disconnect();
			yield return null;

			SceneManager.Instance.LoadPreloader(true);
        }
		yield break;
	}

	public void CallExitProcess() {
		// Prevents starting a second exit coroutine.
		if (ExitInProgress) return;
		StartCoroutine(ExitProcess());
	}

	public void ShowCollisionWarning()
	{
		if (!showFlag)
		{
			WarningIcon.SetActive(true);
			showFlag = true;
			// Calls made during the one-second window are ignored, so the icon is not re-shown or
			// extended.
			StartCoroutine(WaitAndHide(1.0f));
		}
	}

	IEnumerator WaitAndHide(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		WarningIcon.SetActive(false);
		showFlag = false;
	}
	public void OpenSettingPanel()
	{
		SettingPanel.SetActive(true);
        // Zero deltas refresh the texts and button states from the stored values without changing
        // them.
        ChangeSensetivity(0);
        ChangeVolume(0);
        SelectControl((int)Settings.Instance.ControlType);
	}

	public void CloseSettingPanel()
	{
		SettingPanel.SetActive(false);
	}

	public void ChangeSensetivity(int delta)
	{
        // Sensitivity is stored as integer steps 0..20 and shown halved, so 13 displays as "6.5".
        // Each button disables itself at its end of the range.
        Settings.Instance.Sensetivity = Mathf.Clamp(Settings.Instance.Sensetivity + delta, 0, 20);//0..10 by 0.5
		sensetivityText.text = (Settings.Instance.Sensetivity / 2f).ToString("f1");
        plusSens.interactable = Settings.Instance.Sensetivity < 20;
        minusSens.interactable = Settings.Instance.Sensetivity > 0;
	}

	public void ChangeVolume(float delta)
    {
		// Volume is a 0..1 fraction applied to the sound manager at once and shown as a percent,
		// so 0.35 shows "35%".
		Settings.Instance.Volume = Mathf.Clamp(Settings.Instance.Volume + delta, 0, 1);
        SoundManager.Instance.SetVolume(Settings.Instance.Volume);
		volumeText.text = string.Format("{0}%", Mathf.RoundToInt(Settings.Instance.Volume * 100));
        minusVolumeButton.interactable = Settings.Instance.Volume > 0;
        plusVolumeButton.interactable = Settings.Instance.Volume < 1;
    }

	public void SelectControl(int intType)
    {
        // The int comes from the UI and is cast to the enum. The panel whose type matches gets the
        // selected colour and sprite, and every other panel is reset.
        ControlTypeEnum type = (ControlTypeEnum)intType;

        foreach (var panel in controlPanels)
        {
            panel.captionText.color = panel.type == type ? selectColor : notSelectColor;
            panel.selectedSprite.sprite = panel.type == type ? selectSprite : notSelectSprite;    
        }

        Settings.Instance.ControlType = type;
    }
}
