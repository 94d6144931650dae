/*
 * Switches the battle HUD between modes and draws a marker per player. SwitchHudMode turns each
 * configured UI object on or off by its mode list, sets the camera's strategic mode and opens the
 * strategic map. It is driven by the local spawn and death events, reconnect cleanup, SniperZoom
 * and SwitchToMap. UpdateHud redraws markers only in Default, SniperMode and Observer modes, with
 * marker slot i showing network player i. ShakeSniperUI shakes the sniper overlay with two linked
 * tweens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HudManager : SingletonObject<HudManager>
{
    [Header("HUD Settings")]
    public HudObject[] hudObjects;

	public BattleHudTypeEnum CurrentHudMode { get; private set; }

    public bool DrawDecals { get; set; }

    [Header("Player Decals")]
    public ShipTypeIcon[] shipIconTypes;
    public GameObject playerDecalsParent;

    public Color alliesColor = Color.blue;
    public Color enemyColor = Color.red;
    public Color alliesTorpedoColor = Color.green;
    public Color enemyTorpedoColor = Color.red;

    /// <summary>
    /// Built in Awake from shipIconTypes; Dictionary.Add throws if two entries share a ship class.
    /// </summary>
    public Dictionary<ShipClassEnum, Sprite> CachedShipTypeIcons { get; protected set; } 

    /// <summary>
    /// Slot i draws network player i, so slot order is the child order under playerDecalsParent.
    /// </summary>
    protected PlayerDecal[] playerDecals;

    public Transform ObservedPlayerDecalPosition;
    protected override void Awake()
    {
        base.Awake();
        
        InitShipTypeIcons();
        DrawDecals = true;

        // Passing true includes inactive children, which matters because decals are hidden by
        // deactivating them.
        playerDecals = playerDecalsParent.GetComponentsInChildren<PlayerDecal>(true);
    }

    public GameObject sniperZoomUI;

    protected virtual void Start()
    {
        SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerSpawn, delegate(SignalParams par) 
        {
            if (EndMatch.instance.isEndMatch) return;

            SwitchHudMode(BattleHudTypeEnum.Default);
            SingletonObject<CameraControl>.Instance.KillCamModeEnabled = false; 
        });
        SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerDie, delegate(SignalParams par) 
        {
            if (EndMatch.instance.isEndMatch) return;
 
            // StopZoom itself switches the HUD to Default, so the KillCam switch has to come after
            // it.
            SingletonObject<SniperZoom>.Instance.StopZoom();
            SwitchHudMode(BattleHudTypeEnum.KillCam); 
            SingletonObject<CameraControl>.Instance.KillCamModeEnabled = true; 
        });
		
		// After a disconnect, sniper mode is the only mode undone, so StopZoom restores the camera
		// speed and field of view.
		PhotonReconnector.Instance.OnDisconnectCleanup += () =>
		{
			if (CurrentHudMode == BattleHudTypeEnum.SniperMode)
				SingletonObject<SniperZoom>.Instance.StopZoom();
		};
    }

    protected void InitShipTypeIcons()
    {
        CachedShipTypeIcons = new Dictionary<ShipClassEnum, Sprite>();
        foreach (var shipIcon in shipIconTypes)
            CachedShipTypeIcons.Add(shipIcon.type, shipIcon.icon);
    }

    public virtual void SwitchHudMode(BattleHudTypeEnum mode)
    {
        CurrentHudMode = mode;

        // An object may list several modes and is active only when the new mode is among them.
        foreach (var obj in hudObjects)
            obj.uiObject.SwitchActive(obj.availableTypes.Contains(mode));
        
        // CameraControl may be absent; strategic mode is switched off for every other mode.
        if (SingletonObject<CameraControl>.Instance != null)
            SingletonObject<CameraControl>.Instance.SetStrategicMode(mode == BattleHudTypeEnum.StrategicMode);
        
        if (mode == BattleHudTypeEnum.StrategicMode)
            SingletonObject<StrategicMap>.Instance.OpenWindow();
    }

    public virtual void UpdateHud()
    {
        if (CurrentHudMode == BattleHudTypeEnum.Default || CurrentHudMode == BattleHudTypeEnum.SniperMode || CurrentHudMode == BattleHudTypeEnum.Observer) 
            UpdatePlayersDecals();
    }

    public PlayerDecal getPlayerDecal(BaseNetworkPlayer DecalOwner)
    {
        // Returns the decal at the owner's index in Players, or null with a warning when the owner
        // is not among the first playerDecals.Length players.
        for (int i = 0; i < playerDecals.Length; i++)
            if ( i < SingletonObject<NetworkManager>.Instance.Players.Count && SingletonObject<NetworkManager>.Instance.Players[i] == DecalOwner) 
        	{
            	return playerDecals[i];
        	}
        Debug.LogWarning("Player = " + DecalOwner + " has no PlayerDecal");
        return null;
    }

    protected virtual void UpdatePlayersDecals() {
        for (int i = 0; i < playerDecals.Length; i++)
        {
            // Checked per slot so every decal is hidden when drawing is off or there is no local
            // player.
            if (!DrawDecals || SingletonObject<NetworkManager>.Instance.LocalPlayer == null) 
            {
                playerDecals[i].gameObject.SwitchActive(false);
                continue;
            }
            
            if (i < SingletonObject<NetworkManager>.Instance.Players.Count)
            {
                // Only other, living players are drawn; dead ones get SetUpdateVisibleStatus and
                // are then hidden by the else branch below.
                bool isNeedDraw = SingletonObject<NetworkManager>.Instance.Players[i] != null && SingletonObject<NetworkManager>.Instance.Players[i] != SingletonObject<NetworkManager>.Instance.LocalPlayer && SingletonObject<NetworkManager>.Instance.Players[i].isLife;
                
                if (SingletonObject<NetworkManager>.Instance.Players[i] != null && SingletonObject<NetworkManager>.Instance.Players[i] != SingletonObject<NetworkManager>.Instance.LocalPlayer && !SingletonObject<NetworkManager>.Instance.Players[i].isLife) 
                {
                    playerDecals[i].SetUpdateVisibleStatus();
                }
                
                if (isNeedDraw)
                {
                    // In Deathmatch every other player counts as an enemy, so team is not checked.
                    if(SingletonObject<NetworkManager>.Instance.CurrentMode == GameModeEnum.Deathmatch)
                    {
                        playerDecals[i].Draw(SingletonObject<NetworkManager>.Instance.Players[i], enemyColor, true);
                    }
                    else 
                    {
                        bool isEnemy = SingletonObject<NetworkManager>.Instance.Players[i].isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team);
                        Color newColor = isEnemy ? enemyColor : alliesColor;
                        
                        playerDecals[i].Draw(SingletonObject<NetworkManager>.Instance.Players[i], newColor, isEnemy);
                    }
                }
                else
                {
                    playerDecals[i].gameObject.SwitchActive(false);
                }
            }
            else 
            {
                // Decal slots beyond the player count stay hidden.
                playerDecals[i].gameObject.SwitchActive(false);
            }
        }
    }



    public void SwitchToMap()
    {
        SwitchHudMode(BattleHudTypeEnum.StrategicMode);
    }

    /// <summary>
    /// Blocks a new shake until the value tween below completes and clears it.
    /// </summary>
    bool shaking;

    public float shakeSize = 50;

    public void ShakeSniperUI()
    {
        if (!shaking && sniperZoomUI)
        {
			shaking = true;
	        float delta = shakeSize * 0.2f;
	        float time = 0.25f;
	        float duration = 1.1f;
	
	        // With shakeSize 50 the overlay shakes toward x = 50, and the repeat count is ceil(1.1
	        // / 0.25) = 5.
	        var shakeTween = LeanTween.moveLocal(sniperZoomUI, new Vector3(shakeSize, 0,0), time);
			if (shakeTween != null)
	        {
				// Enough loops to outlast the decaying value tween below, which shrinks its target
				// toward zero; the last loop ends back at the start.
				shakeTween.setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(Mathf.CeilToInt(duration / time));
	        }
	 
	        // Each frame the shake target becomes (val, 0, 0), with val going from delta (10 for
	        // shakeSize 50) down to 0 over 1.1 s, so the shake fades.
	        LeanTween.value(sniperZoomUI, delta, 0, duration).setOnUpdate((float val) =>
	        {
				if (shakeTween != null)
	            {
					shakeTween.setTo(new Vector3(1, 0, 0) * val);
	            }
	        }
	        ).setEase(LeanTweenType.easeInOutBounce).setOnComplete(() =>
	        {
				shaking = false;
	        });
        }
    }
}
