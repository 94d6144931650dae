/*
 * Runs the strategic map's respawn screen. It splits the decals under decalsParent into
 * respawn-point markers and player markers, and draws the ship slots. It counts down the respawn
 * button and an auto-respawn, then sends the local player back into battle at the chosen point.
 * Update and SelectRespawnPoint use the decal arrays that Start fills. OpenWindow restarts the
 * countdowns each time the screen opens. RespawnButton, pressed or called by AutoRespawn, performs
 * the respawn and moves the current slot to another ship. Until the first respawn, FirstTime makes
 * Update mark spawn points instead of live players.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;

public class StrategicMap : SingletonObject<StrategicMap>
{
    /// <summary>
    /// Alpha passed with premiumSlotSprite to DrawPremium for premium slots while premium is
    /// inactive; it is a byte, so 0 to 255.
    /// </summary>
    public byte premiumSlotAlpha = 186;

    #region Slot settings
    [Header("Slot settings")]
    public Sprite selectedSprite;
    public Sprite notSelectedSprite;
    public Sprite premiumSlotSprite;
    public BattleShipSlotDrawable[] drawables;
    #endregion

    [Space(10)]
    public GameObject decalsParent;

    public Sprite respawnPointSprite;

    protected StrategicDecal[] playerDecals;
    protected StrategicDecal[] respawnDecals;

    public Button respawnButton;
    public Text respawnButtonText;
    public Text AutoResapwnText;
    public Text MapNameText;
    public Text GameModeText;
    public Text MapDescText;
    /// <summary>
    /// Indexed by slot index, with room for three slots. A slot's entry is set once its ship has
    /// been used for a respawn while more than one ship was available.
    /// </summary>
    protected bool[] OnRepairSelectSlotByIndex = new bool[3];

    protected int prevSelectSlotIndex = -1;
    /// <summary>
    /// Index into RespawnManager points. -1 means no choice yet: InitRespawnButtons then picks the
    /// first allied point, and RespawnButton returns early outside test mode.
    /// </summary>
    protected int currentSpawnPointIndex = -1;

    // Use this for initialization
    protected virtual void Start()
    {
        // Passing true includes inactive children, so every decal is found even though all are
        // hidden next.
        StrategicDecal[] decals = decalsParent.GetComponentsInChildren<StrategicDecal>(true);
        foreach (StrategicDecal decal in decals)
            decal.gameObject.SwitchActive(false);
        // The first N decals, where N is the number of spawn points, mark points with matching
        // indexes; the rest, taken from the end, mark players. For example, 10 decals and 4
        // points: decals 0 to 3 mark points and decals 9 down to 4 mark players.
        respawnDecals = decals.Take(SingletonObject<RespawnManager>.Instance.points.Length).ToArray();
        playerDecals = decals.Reverse().Take(decals.Length - respawnDecals.Length).ToArray();

        // Button wiring waits in a coroutine for the local player and the spawn phase.
        StartCoroutine(InitRespawnButtons());
        UpdateShipSlots();

        // Each label is optional; a missing one is skipped.
        if (MapNameText)
        {
            MapNameText.text = SingletonObject<Bralavik.SceneManager>.Instance.GetMapNameLocals();
        }
        if (GameModeText)
        {
            GameModeText.text = SingletonObject<Bralavik.SceneManager>.Instance.GetLocalizationGameModeName(SingletonObject<NetworkManager>.Instance.CurrentMode);
        }
        if (MapDescText)
        {
            MapDescText.text = SingletonObject<Bralavik.SceneManager>.Instance.GetLocalizationGameModeDesc(SingletonObject<NetworkManager>.Instance.CurrentMode);
        }
    }

    /// <summary>
    /// Kept so that reopening the window or respawning can stop a running auto-respawn before
    /// another starts.
    /// </summary>
    Coroutine AutoRespawnCoroutine;
    public virtual void OpenWindow()
    {
        UpdateShipSlots();

        // Before the match begins, the countdown is the wait for other players truncated to int
        // plus 3, so 10 gives 13. Later it is the configured respawn delay, and a random allied
        // point is preselected.
        if (!NetworkObjectManager.instance.GameHasBegun)
        {
            StartCoroutine(RespawnProcess((int)NetworkObjectManager.instance.WaitForOtherPlayers + 3));
        }
        else
        {
            StartCoroutine(RespawnProcess(SingletonObject<RespawnManager>.Instance.respawnDelaySecond));
            SelectRespawnPoint(RandomSpawnPointIndex());
        }

        if (AutoRespawnCoroutine != null)
            StopCoroutine(AutoRespawnCoroutine);
        AutoRespawnCoroutine = StartCoroutine(AutoRespawn());
    }

    /// <summary>
    /// Collects indexes of points on the local player's team that are not DisableForSelect; at
    /// least one must exist, since an empty list cannot be indexed.
    /// </summary>
    int RandomSpawnPointIndex()
    {
        var selectableIndexes = new System.Collections.Generic.List<int>();
        // select available spawnpoints
        var index = 0;
        foreach (SpawnPoint point in SingletonObject<RespawnManager>.Instance.points)
        {
            if (point.team == NetworkManager.Instance.LocalPlayer.Team && !point.DisableForSelect)
            {
                selectableIndexes.Add(index);
            }
            index++;
        }
        // The int overload of Random.Range excludes its max, so every listed index can be drawn.
        return selectableIndexes[UnityEngine.Random.Range(0, selectableIndexes.Count)];
    }

    /// <summary>
    /// Disables the button and shows the seconds left beside the localized label once per second.
    /// Delay 3 shows 3, 2, 1, then the plain label, and re-enables the button; a delay of zero or
    /// less enables it at once.
    /// </summary>
    protected virtual IEnumerator RespawnProcess(int RespDelay)
    {
        respawnButton.interactable = false;
        for (int i = RespDelay; i > 0; i--)
        {
            respawnButtonText.UpdateText(string.Format("{0} ({1})", I2.Loc.ScriptLocalization.Get("RESPAWN_BUTTON").ToUpper(), i));

            yield return new WaitForSeconds(1);
        }
        respawnButtonText.UpdateText(I2.Loc.ScriptLocalization.Get("RESPAWN_BUTTON").ToUpper());
        respawnButton.interactable = true;
    }

    protected virtual IEnumerator AutoRespawn()
    {
        // Counts from the moment the match hands out the spawn points (at once after a death).
        while (!NetworkObjectManager.instance.WaitingTimeComplited)
            yield return null;
        // The warning text is shown only for the last five seconds. With a limit of 8 it is hidden
        // at 8, 7 and 6, then shown from 5 down to 1; after that RespawnButton runs.
        for (int i = SingletonDontDestroy<Constants>.Instance.AutoRespawnTimeLimit; i > 0; i--)
        {
            if (i <= 5)
            {
                AutoResapwnText.gameObject.SetActive(true);
                // The localized format receives the current slot's ship name and the seconds left
                // as its two arguments.
                AutoResapwnText.UpdateText(string.Format(I2.Loc.ScriptLocalization.Get("AUTO_RESPAWN"), SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item.DisplayName, i));
            }
            else
                AutoResapwnText.gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
        }
        RespawnButton();
    }

    public virtual void SelectSlot(int slotIndex)
    {
        // Switching the slot first lets the redraw move the highlight to the new slot.
        SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(slotIndex);
        UpdateShipSlots();
    }

    public virtual void UpdateShipSlots()
    {
        // Loops over ShipSlotManager's slots, so drawables needs at least that many entries.
        // Locked premium slots get the premium look. Other slots show their ship, marked for
        // repair only while more than one ship exists, or show an empty slot.
        for (int i = 0; i < SingletonObject<ShipSlotManager>.Instance.Slots.Length; i++)
        {
            drawables[i].panelImage.UpdateSprite(i == SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex ? selectedSprite : notSelectedSprite);
            drawables[i].slotIndex = i;


            if (drawables[i].isPremiumSlot && !SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
            {
                drawables[i].DrawPremium(premiumSlotSprite, premiumSlotAlpha);
            }
            else
            {
                if (SingletonObject<ShipSlotManager>.Instance.Slots[i] != null)
                {
                    bool needRepair = OnRepairSelectSlotByIndex[i] && SingletonObject<ShipSlotManager>.Instance.GetShipCount() > 1;
                    drawables[i].DrawShip(SingletonObject<ShipSlotManager>.Instance.Slots[i].Item as ShipInventoryItem, needRepair);
                }
                else
                    drawables[i].DrawShip(null);
            }
        }
    }

    /// <summary>
    /// Waits for the local player and, outside the tutorial, for the spawn phase. It then adds a
    /// click Button to each respawn decal on the local team and selects the first such point if
    /// none is chosen yet.
    /// </summary>
    protected virtual IEnumerator InitRespawnButtons()
    {
        while (NetworkManager.Instance.LocalPlayer == null)
            yield return null;

        if (!EndMatch.instance.isTutorial)
        {
            while (!NetworkObjectManager.instance.WaitingTimeComplited)
            {
                yield return null;
            }

            // respawnDecals and RespawnManager points share indexes, as arranged in Start.
            for (int i = 0; i < respawnDecals.Length; i++)
            {
                if (SingletonObject<RespawnManager>.Instance.points[i].team == NetworkManager.Instance.LocalPlayer.Team)
                {
                    var button = respawnDecals[i].gameObject.AddComponent<Button>();
                    // Copied into a local so each listener keeps its own index instead of the loop
                    // variable's final value.
                    int pointIndex = i;
                    button.onClick.AddListener(() => SelectRespawnPoint(pointIndex));

                    if (currentSpawnPointIndex == -1)
                        SelectRespawnPoint(i);
                }
            }
        }
    }

    public virtual void SelectRespawnPoint(int indexPoint)
    {
        // The index is stored even before the decals exist, so a choice made early is still used
        // by RespawnButton.
        currentSpawnPointIndex = indexPoint;

        if (respawnDecals == null)
            return;
        for (int i = 0; i < respawnDecals.Length; i++)
        {
            // The chosen marker turns white; the others take the ally or enemy colour of their
            // point's team.
            if (i == indexPoint)
                respawnDecals[i].icon.color = Color.white;
            else
                respawnDecals[i].icon.color = SingletonObject<RespawnManager>.Instance.points[i].team == NetworkManager.Instance.LocalPlayer.Team ? SingletonObject<HudManager>.Instance.alliesColor : SingletonObject<HudManager>.Instance.enemyColor;
        }
    }

    public virtual void RespawnButton()
    {
        Debug.Log("RespawnButton");
        if (AutoRespawnCoroutine != null)
            StopCoroutine(AutoRespawnCoroutine);

        // In test mode a missing choice falls back to point 1. Otherwise, when there is no
        // PreSpawnPoint, the local player is asked for a spawn point before the index is checked.
        if (NetworkObjectManager.instance != null && NetworkObjectManager.instance.TestMode)
        {
            if (currentSpawnPointIndex < 0)
                currentSpawnPointIndex = 1;
        }
        else
        if (RespawnManager.Instance.PreSpawnPoint == null)
            NetworkManager.Instance.LocalPlayer.GetSpawnPoint();

        if (currentSpawnPointIndex < 0)
            return;

        SpawnPoint spawnPoint = SingletonObject<RespawnManager>.Instance.points[currentSpawnPointIndex];
        // The first respawn ignores the chosen point and uses PreSpawnPoint, or point 0 when that
        // is null. Clearing FirstTime then switches Update from spawn markers to live player
        // markers.
        if (FirstTime)
        {
            FirstTime = false;
            Debug.Log("<color=green>NetworkManager.Instance.LocalPlayer.Team = " + NetworkManager.Instance.LocalPlayer.Team + "</color>");
            if (RespawnManager.Instance.PreSpawnPoint != null)
                spawnPoint = RespawnManager.Instance.PreSpawnPoint;
            else
                spawnPoint = SingletonObject<RespawnManager>.Instance.points[0];
        }

        // The screen fade is started before the respawn request is made.
        SingletonObject<BattleManager>.Instance.StartFadeScreen();
        SingletonObject<RespawnManager>.Instance.Respawn(NetworkManager.Instance.LocalPlayer, spawnPoint);

        // With more than one ship, the ship just used is flagged for repair and the first
        // unflagged slot with a usable ship becomes current. The flags are never cleared here.
        if (SingletonObject<ShipSlotManager>.Instance.Slots.Where(s => s != null && s.Item != null).Count() > 1)
        {
            OnRepairSelectSlotByIndex[SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex] = true;
            // A usable ship here also excludes premium slots while premium is inactive, and
            // candidates are tried in drawables order.
            var item = drawables.FirstOrDefault(d => !OnRepairSelectSlotByIndex[d.slotIndex] && SingletonObject<ShipSlotManager>.Instance.Slots[d.slotIndex].Item != null && (!d.isPremiumSlot || SingletonObject<CurrencyManager>.Instance.PremiumIsActive));
            if (item != null)
                SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(item.slotIndex);
            else
                Debug.Log("No any ship to select");
        }
    }

    /// <summary>
    /// Cleared only by the first call to RespawnButton; TutorialRespawn leaves it set.
    /// </summary>
    bool FirstTime = true;
    /// <summary>
    /// Respawns at point 0 with the given ship number and buffs, then rotates the slot the same way
    /// RespawnButton does.
    /// </summary>
    public void TutorialRespawn(int ShipNumber, bool withBuffs)
    {
        Debug.Log("TutorialRespawn");
        SpawnPoint spawnPoint = SingletonObject<RespawnManager>.Instance.points[0];
        SingletonObject<RespawnManager>.Instance.TutorialRespawn(NetworkManager.Instance.LocalPlayer, spawnPoint, ShipNumber, withBuffs);
        if (SingletonObject<ShipSlotManager>.Instance.Slots.Where(s => s != null && s.Item != null).Count() > 1)
        {
            OnRepairSelectSlotByIndex[SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex] = true;
            var item = drawables.FirstOrDefault(d => !OnRepairSelectSlotByIndex[d.slotIndex] && SingletonObject<ShipSlotManager>.Instance.Slots[d.slotIndex].Item != null && (!d.isPremiumSlot || SingletonObject<CurrencyManager>.Instance.PremiumIsActive));
            if (item != null)
                SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(item.slotIndex);
            else
                Debug.Log("No any ship to select");
        }
    }
    protected virtual void Update()
    {
        // Does nothing outside strategic HUD mode. Respawn markers are drawn once the spawn phase
        // is reached; live player markers only after the first respawn.
        if (SingletonObject<HudManager>.Instance.CurrentHudMode != BattleHudTypeEnum.StrategicMode) return;

        if (NetworkObjectManager.instance.WaitingTimeComplited)
            UpdateRespawnsDecals();
        if (!FirstTime)
            UpdatePlayersDecals();
    }

    protected virtual void UpdateRespawnsDecals()
    {


        // Before the first respawn, the player decals mark the spawn points instead of players.
        if (FirstTime)
        {
            ShowPlayersDecalsOnStart();
        }
        else
            DrawRespawnPoints();
    }

    /// <summary>
    /// Each selectable point's marker becomes the first sibling, so it is drawn beneath later
    /// decals, and is shown at the point's world position. The selection colours are reapplied
    /// every frame.
    /// </summary>
    private void DrawRespawnPoints()
    {
        for (int i = 0; i < SingletonObject<RespawnManager>.Instance.points.Length; i++)
        {
            if (SingletonObject<RespawnManager>.Instance.points[i].DisableForSelect)
                continue;
            respawnDecals[i].transform.SetAsFirstSibling();
            respawnDecals[i].gameObject.SwitchActive(true);
            respawnDecals[i].DrawRespawnPoint(respawnPointSprite, SingletonObject<RespawnManager>.Instance.points[i].transform.position);
        }
        SelectRespawnPoint(currentSpawnPointIndex);
    }

    /// <summary>
    /// Player decal i marks point i: white for the match start point, otherwise the enemy or ally
    /// colour. Decals beyond the point count are left as they are, and all are hidden when there is
    /// no local player.
    /// </summary>
    protected virtual void ShowPlayersDecalsOnStart()
    {
        for (int i = 0; i < playerDecals.Length; i++)
        {
            if (NetworkManager.Instance.LocalPlayer != null)
            {
                if (i < SingletonObject<RespawnManager>.Instance.points.Length)
                {
                    playerDecals[i].gameObject.SwitchActive(true);

                    Color markerColor = Color.black;
                    if (SingletonObject<RespawnManager>.Instance.StartMatchSpawnPoint == SingletonObject<RespawnManager>.Instance.points[i])
                    {
                        markerColor = Color.white;
                    }
                    else
                    {
                        markerColor = NetworkManager.Instance.LocalPlayer.isEnemy(SingletonObject<RespawnManager>.Instance.points[i].team) ? SingletonObject<HudManager>.Instance.enemyColor : SingletonObject<HudManager>.Instance.alliesColor;
                    }
                    playerDecals[i].DrawPlayerDecalOnRespawnPoint(SingletonObject<RespawnManager>.Instance.points[i], markerColor);

                }
            }
            else
                playerDecals[i].gameObject.SwitchActive(false);
        }
    }

    protected virtual void UpdatePlayersDecals()
    {
        // Every frame each decal is hidden, then decal i is shown for Players[i] if that player is
        // alive and not the local one. Deathmatch colours everyone as an enemy; other modes use
        // team colours. Decals beyond the player count stay hidden.
        for (int i = 0; i < playerDecals.Length; i++)
        {
            playerDecals[i].gameObject.SwitchActive(false);
            if (NetworkManager.Instance.LocalPlayer != null)
            {
                if (i < NetworkManager.Instance.Players.Count)
                {
                    playerDecals[i].gameObject.SwitchActive(!NetworkManager.Instance.Players[i].photonView.isMine && NetworkManager.Instance.Players[i].isLife);

                    if (playerDecals[i].gameObject.activeSelf)
                    {
                        if (NetworkManager.Instance.CurrentMode == GameModeEnum.Deathmatch)
                        {
                            playerDecals[i].DrawPlayer(NetworkManager.Instance.Players[i], SingletonObject<HudManager>.Instance.enemyColor);
                        }
                        else
                        {
                            Color markerColor = NetworkManager.Instance.Players[i].isEnemy(NetworkManager.Instance.LocalPlayer.Team) ? SingletonObject<HudManager>.Instance.enemyColor : SingletonObject<HudManager>.Instance.alliesColor;
                            playerDecals[i].DrawPlayer(NetworkManager.Instance.Players[i], markerColor);
                        }
                    }
                }
            }
            else
                playerDecals[i].gameObject.SwitchActive(false);
        }
    }
}
