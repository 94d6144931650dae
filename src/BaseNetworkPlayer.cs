using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;

/// <summary>
/// A battle participant, human or bot: team, hit points, match stats and spawning. It sits on the
/// network avatar's object with the BoatAvatar and the EquipmentController. Hit points, stats and
/// GG reach every client through RPCs on this object's view; the owner of the view decides deaths
/// and counts them.
/// </summary>
public class BaseNetworkPlayer : Photon.MonoBehaviour
{
    public enum DotStatus
    {
        fire,
        submersion
    }

    /// <summary>
    /// Attacker id meaning "nobody": the hit points were set or restored, not shot away.
    /// </summary>
    public const int NO_ATTACKER = -9999;

    /// <summary>
    /// Parent of the hull colliders; MoveAnimation moves it down with the dive offset.
    /// </summary>
    public Transform Colliders;

    /// <summary>
    /// Collider zones that take critical damage; shown to an enemy in AP mode.
    /// </summary>
    public Collider[] criticalBlocks;

    /// <summary>
    /// Layer of the local player's hull colliders, which the camera's aim rays leave out.
    /// </summary>
    public int ownShipLayer = 8;

    public Vector3 startColPosition { get; protected set; }

    public EquipmentController equipmentController { get; protected set; }
    public MoveAnimation moveAnimation { get; protected set; }
    protected BoatAvatar avatar;

    public TeamEnum Team { get; protected set; } = TeamEnum.None;
    public bool isLife { get; set; }
    public int CurrentHp { get; set; }
    public int Kills { get; protected set; }
    public int Deaths { get; protected set; }
    public int Assists { get; protected set; }
    public int GGcount { get; set; }

    /// <summary>
    /// True while the ship is dived; it is then seen from half the distance.
    /// </summary>
    public bool IsUnderWater { get; set; }

    /// <summary>
    /// Local flag: AP mode is on and enemies' critical zones are shown.
    /// </summary>
    public bool setCriticalViewActive { get; set; }

    /// <summary>
    /// The spawned ship, null before the first spawn.
    /// </summary>
    public ShipInventoryItem CurrentShip { get; protected set; }

    /// <summary>
    /// The inventory record the current ship was spawned from (camo, flags, horn).
    /// </summary>
    public InventoryInfoItem CurrentItemInfo { get; protected set; }

    public PlayerCachedInfo PlayerCachedLink { get; protected set; }

    public SpawnPoint CurrentSpawnPoint { get; protected set; }

    /// <summary>
    /// JSON of the last spawned ship, resent to players that join later.
    /// </summary>
    protected string savedShipInfo;

    /// <summary>
    /// View ids of the players that damaged this ship during its current life.
    /// </summary>
    protected List<int> damagers = new List<int>();

    protected List<DotObject> dots = new List<DotObject>();

    private int liveCount = -1;

    /// <summary>
    /// View id of the player that last sank the local player, for revenge kills.
    /// </summary>
    protected static int lastKillerOfLocalPlayer = NO_ATTACKER;

    public virtual bool isBot()
    {
        return false;
    }

    public bool isMe
    {
        get { return photonView.isMine && !isBot(); }
    }

    public virtual int Level
    {
        get
        {
            if (photonView.isMine && CurrencyManager.Instance != null)
                return CurrencyManager.Instance.CurrentLevel;
            return this.GetValueFromProperty<int>(PlayerProperty.PlayerRank, 1);
        }
    }

    public virtual string PlayerName
    {
        get { return photonView.owner != null ? photonView.owner.NickName : gameObject.name; }
    }

    public virtual string deviceId
    {
        get { return this.GetValueFromProperty<string>(PlayerProperty.PlayerId, string.Empty); }
    }

    public virtual int GetElo()
    {
        if (photonView.isMine && PlayerInfo.Instance != null)
            return PlayerInfo.Instance.TrueElo;
        return this.GetValueFromProperty<int>(PlayerProperty.Elo, 1500);
    }

    public int MaxHp
    {
        get { return (int)GetShipValue(CharacteristicsEnum.Health); }
    }

    /// <summary>
    /// How far away an enemy can spot this ship: as far as its own radar reaches, half that while
    /// dived.
    /// </summary>
    public float VisibleRange
    {
        get
        {
            float range = GetShipValue(CharacteristicsEnum.RadarRadius);
            return IsUnderWater ? range / 2f : range;
        }
    }

    protected float GetShipValue(CharacteristicsEnum type)
    {
        if (CurrentShip == null || CurrentShip.CachedCharacteristics == null || !CurrentShip.CachedCharacteristics.ContainsKey(type))
            return 0;
        return CurrentShip.CachedCharacteristics[type];
    }

    public bool isEnemy(TeamEnum other)
    {
        return Team != other;
    }

    protected virtual void Awake()
    {
        equipmentController = GetComponent<EquipmentController>();
        avatar = GetComponent<BoatAvatar>();
        if (Colliders != null)
        {
            startColPosition = Colliders.localPosition;
            if (isMe)
                foreach (var t in Colliders.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = ownShipLayer;
        }

        PlayerCachedLink = new PlayerCachedInfo();
        UpdateCachedInfo();
        if (NetworkManager.Instance != null)
            NetworkManager.Instance.AddPlayer(this);
    }

    protected virtual void OnDestroy()
    {
        if (NetworkManager.Instance != null)
            NetworkManager.Instance.RemovePlayer(this);
    }

    protected virtual void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Instantiation data carries the team at index 0.
        SetTeam((TeamEnum)(int)photonView.instantiationData[0]);
        isLife = false;

        // The local player's join line is drawn by RespawnManager.CreateLocalPlayer.
        if (!photonView.isMine && LogManager.Instance != null)
            LogManager.Instance.Draw(LogMessageTypeEnum.Join, this);

        if (TutorialController.Instance == null && photonView.isMine && SingletonObject<RecoveryManager>.Instance != null)
        {
            SingletonObject<RecoveryManager>.Instance.RecoveryClasses();
            SingletonObject<RecoveryManager>.Instance.CollectInstances();
        }
    }

    public void SetTeam(TeamEnum team)
    {
        Team = team;
        if (isMe)
            PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.PlayerTeam, (int)team);
        UpdateCachedInfo();
    }

    #region Spawn

    [PunRPC]
    public void PlayerSpawn(string shipJSON, Vector3 position, Quaternion rotation)
    {
        savedShipInfo = shipJSON;
        Spawn(shipJSON, position, rotation);
    }

    /// <summary>
    /// Builds the ship of shipJson at the point, restores full hit points and fits the buffs the
    /// owner bought ("player.buffinfo").
    /// </summary>
    public void Spawn(string shipJson, Vector3 position, Quaternion rotation)
    {
        var shipInfo = new InventoryInfoItem(shipJson);
        transform.SetPositionAndRotation(position, rotation);

        avatar.Spawn(shipInfo);
        CurrentItemInfo = shipInfo;
        CurrentShip = equipmentController.currentShip;
        moveAnimation = CurrentShip.GetComponentInChildren<MoveAnimation>(true);
        // The avatar's hull colliders are made for a ship of size 100.
        if (Colliders != null)
            Colliders.localScale = Vector3.one * GetShipValue(CharacteristicsEnum.Size) / 100f;

        string buffs = this.GetValueFromProperty<string>(PlayerProperty.PlayerBuffInfo, null);
        if (!string.IsNullOrEmpty(buffs))
            equipmentController.buffController.SwitchBuffs(buffs);

        damagers.Clear();
        isLife = true;
        CurrentHp = MaxHp;
        IsUnderWater = false;
        UpdateCachedInfo();

        if (isMe)
        {
            if (moveAnimation != null)
                moveAnimation.isMainPlayer = true;
            BattleManager.Instance.OnMinePlayerRespawn(equipmentController);
            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.target = transform;
                CameraControl.Instance.SetTargetShip((int)GetShipValue(CharacteristicsEnum.Size), equipmentController.MaxRange);
                CameraControl.Instance.SetForward();
            }
            if (MiniMap.Instance != null)
                MiniMap.Instance.SetTargetPlayer(this);
            if (avatar.moveVector != null)
                avatar.moveVector.OnSpawnShip(CurrentShip);
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerSpawn, new SignalSpawnParams { shipId = CurrentShip.id });
        }
        if (ShipIconManager.Instance != null && NetworkManager.Instance.LocalPlayer != null)
            ShipIconManager.Instance.AddIcon(this, Team, CurrentShip.classType);
    }

    /// <summary>
    /// Builds the current ship again in place while alive.
    /// </summary>
    public virtual void reMakePlayerWhenLife()
    {
        if (isLife && !string.IsNullOrEmpty(savedShipInfo))
            PlayerSpawn(savedShipInfo, transform.position, transform.rotation);
    }

    /// <summary>
    /// The master hands out start points; the number of the point reaches every client.
    /// </summary>
    public void setSpawnPoint(SpawnPoint point)
    {
        photonView.RPC("SyncSpawnPoint", PhotonTargets.AllBuffered, RespawnManager.Instance.SpawnPointToNumber(point));
    }

    [PunRPC]
    protected void SyncSpawnPoint(int number)
    {
        CurrentSpawnPoint = number >= 0 ? RespawnManager.Instance.NumberToSpawnPoint(number) : null;
        // Bots are already afloat when the points are handed out; they move to theirs.
        if (isBot() && isLife && CurrentSpawnPoint != null)
            transform.SetPositionAndRotation(CurrentSpawnPoint.transform.position, CurrentSpawnPoint.transform.rotation);
    }

    /// <summary>
    /// Takes the start point the master handed out as the first respawn point.
    /// </summary>
    public SpawnPoint GetSpawnPoint()
    {
        if (CurrentSpawnPoint != null)
        {
            RespawnManager.Instance.PreSpawnPoint = CurrentSpawnPoint;
            RespawnManager.Instance.StartMatchSpawnPoint = CurrentSpawnPoint;
        }
        return CurrentSpawnPoint;
    }

    protected void OnPhotonPlayerConnected(PhotonPlayer connectedPlayer)
    {
        HandlePhotonPlayerConnected(connectedPlayer);
    }

    /// <summary>
    /// The owner sends its ship and stats to a player who joins a running match.
    /// </summary>
    protected virtual void HandlePhotonPlayerConnected(PhotonPlayer connectedPlayer)
    {
        if (photonView.isMine && isLife && NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch)
        {
            photonView.RPC("PlayerSpawn", connectedPlayer, savedShipInfo, transform.position, transform.rotation);
            SetHP(CurrentHp);
            SetKills(Kills);
            SetDeaths(Deaths);
            SetAssists(Assists);
        }
    }

    #endregion

    #region Hit points, death and stats

    public void AddSubHp(int delta)
    {
        AddSubHp(delta, null, null);
    }

    /// <summary>
    /// Adds or takes hit points within 0..MaxHp; source is credited with the damage and the kill.
    /// </summary>
    public void AddSubHp(int delta, BaseNetworkPlayer source, Equipment weapon)
    {
        if (!isLife)
            return;
        int hp = Mathf.Clamp(CurrentHp + delta, 0, MaxHp);
        SetHP(hp, source != null ? source.photonView.viewID : NO_ATTACKER);
    }

    public void SetHP(int hp)
    {
        SetHP(hp, NO_ATTACKER);
    }

    public void SetHP(int hp, int attackerId)
    {
        photonView.RPC("SyncHP", PhotonTargets.All, hp, attackerId);
    }

    [PunRPC]
    protected void SyncHP(int hp, int attackerId)
    {
        int delta = hp - CurrentHp;
        CurrentHp = hp;
        BaseNetworkPlayer attacker = attackerId != NO_ATTACKER ? NetworkManager.Instance.GetPlayerFromPhoton(attackerId) : null;

        if (delta < 0 && isLife)
        {
            if (attacker != null && attacker != this && !damagers.Contains(attackerId))
                damagers.Add(attackerId);

            int attackerElo = attacker != null ? attacker.GetElo() : 0;
            if (isMe)
            {
                GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerDamaged, new SignalDamagedParams { damage = delta, bullitOwnerElo = attackerElo });
                if (CameraDamage.Instance != null)
                    CameraDamage.Instance.SetDamage();
            }
            if (isBot() && PhotonNetwork.isMasterClient)
                GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.BotDamaged, new SignalBotDamagedParams { BotElo = GetElo(), bullitOwnerElo = attackerElo, damage = delta, MaxHP = MaxHp });
        }

        if (CurrentShip != null && MaxHp > 0)
        {
            // Every hull section shows the share of hit points left.
            float health = (float)hp / MaxHp;
            equipmentController.SetDamageVisual(new Vector3(health, health, health));
        }

        if (hp <= 0 && isLife)
            Die(attacker);
    }

    /// <summary>
    /// Runs on every client. The owner of the sunk ship counts the death, the kill and the assists.
    /// </summary>
    protected virtual void Die(BaseNetworkPlayer killer)
    {
        isLife = false;
        bool suicide = killer == null || killer == this;

        if (photonView.isMine)
        {
            SetDeaths(Deaths + 1);
            if (!suicide)
                killer.SetKills(killer.Kills + 1);
            foreach (int id in damagers)
            {
                var helper = NetworkManager.Instance.GetPlayerFromPhoton(id);
                if (helper != null && helper != killer)
                    helper.SetAssists(helper.Assists + 1);
            }
        }

        if (suicide)
            LogManager.Instance.Draw(LogMessageTypeEnum.Suicide, this);
        else
            LogManager.Instance.Draw(LogMessageTypeEnum.Kill, killer, this);

        if (ShipIconManager.Instance != null)
            ShipIconManager.Instance.RemoveIcon(this);

        foreach (var dot in dots.ToArray())
            RemoveDotFromList(dot);

        avatar.Die();

        if (isMe)
        {
            lastKillerOfLocalPlayer = suicide ? NO_ATTACKER : killer.photonView.viewID;
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerDie, new SignalDieParams
            {
                suicide = suicide,
                shipId = CurrentShip.id,
                enemyShipId = !suicide && killer.CurrentShip != null ? killer.CurrentShip.id : string.Empty,
                killerId = suicide ? NO_ATTACKER : killer.photonView.viewID,
                killerName = suicide ? string.Empty : killer.PlayerName
            });
        }
        if (!suicide && killer.isMe)
        {
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerKill, new SignalKillParams
            {
                isRevenge = photonView.viewID == lastKillerOfLocalPlayer,
                victimId = photonView.viewID,
                victimName = PlayerName,
                isEnemy = isEnemy(killer.Team),
                targetLvl = Level,
                targetType = CurrentShip.classType,
                shipId = killer.CurrentShip.id
            });
            if (photonView.viewID == lastKillerOfLocalPlayer)
                lastKillerOfLocalPlayer = NO_ATTACKER;
        }

        if (PhotonNetwork.isMasterClient)
            EndMatch.instance.CheckEndGameByAllShipDestroyed();
    }

    public void SetKills(int kills)
    {
        photonView.RPC("SyncStats", PhotonTargets.All, kills, Deaths, Assists);
    }

    public void SetDeaths(int deaths)
    {
        photonView.RPC("SyncStats", PhotonTargets.All, Kills, deaths, Assists);
    }

    public void SetAssists(int assists)
    {
        photonView.RPC("SyncStats", PhotonTargets.All, Kills, Deaths, assists);
    }

    [PunRPC]
    protected void SyncStats(int kills, int deaths, int assists)
    {
        Kills = kills;
        Deaths = deaths;
        Assists = assists;
        UpdateCachedInfo();
        // The scoreboard follows these properties of the human players.
        if (isMe)
        {
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable
            {
                { PlayerProperty.Kills, kills }, { PlayerProperty.Deaths, deaths }, { PlayerProperty.Assists, assists }
            });
        }
    }

    /// <summary>
    /// Tells everyone the GG count, raised by GGUIPanel just before.
    /// </summary>
    public void AddGGCount()
    {
        photonView.RPC("SyncGG", PhotonTargets.All, GGcount);
    }

    [PunRPC]
    protected void SyncGG(int count)
    {
        GGcount = count;
        UpdateCachedInfo();
        if (isMe)
            PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.GG, count);
        LogManager.Instance.Draw(LogMessageTypeEnum.GG, this);
        GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerGetGG, new SignalGetGGParams { isMe = isMe, GGcount = count });
    }

    #endregion

    #region Damage over time

    /// <summary>
    /// Sets this ship burning or flooding; the damage is credited to the shooter.
    /// </summary>
    public void AddDot(BaseNetworkPlayer shooter, DotStatus status)
    {
        // The damage and its icon come from the buff manager's prefabs.
        if (!isLife || BuffsManager.Instance == null || dots.Any(d => d.DotType == status))
            return;
        var dot = Instantiate(BuffsManager.Instance.DotObjectPref, transform).GetComponent<DotObject>();
        dot.Init(shooter.photonView.viewID, this, status);
        dots.Add(dot);
        photonView.RPC("SyncDot", PhotonTargets.All, (int)status, true);
    }

    public void RemoveDotFromList(DotObject dot)
    {
        if (!dots.Remove(dot))
            return;
        Destroy(dot.gameObject);
        photonView.RPC("SyncDot", PhotonTargets.All, (int)dot.DotType, false);
    }

    [PunRPC]
    protected void SyncDot(int status, bool on)
    {
        if (!isMe)
            return;
        var dotStatus = (DotStatus)status;
        if (on)
        {
            BuffsManager.Instance.AddDebuffIcon(dotStatus);
        }
        else
        {
            var prefab = dotStatus == DotStatus.fire ? BuffsManager.Instance.FireDotPref : BuffsManager.Instance.SubmDotPref;
            BuffsManager.Instance.RemoveDebuffIcon(prefab.GetComponent<DotItem>());
        }
    }

    #endregion

    /// <summary>
    /// True when the point lies in one of the ship's critical zones.
    /// </summary>
    public bool IsCriticalPoint(Vector3 point)
    {
        return criticalBlocks != null && criticalBlocks.Any(c => c != null && c.enabled && c.ClosestPoint(point) == point);
    }

    public void SetCriticalBlocksActive(bool active)
    {
        if (criticalBlocks == null)
            return;
        foreach (var block in criticalBlocks)
        {
            var renderer = block.GetComponent<Renderer>();
            if (renderer != null)
                renderer.enabled = active;
        }
    }

    /// <summary>
    /// Turns the rocking of the observed ship on or off.
    /// </summary>
    public void TurnAmination(bool on)
    {
        if (moveAnimation != null)
            moveAnimation.isMainPlayer = on;
    }

    public PlayerCachedInfo GetPlayerCashedInfo()
    {
        UpdateCachedInfo();
        return PlayerCachedLink;
    }

    protected void UpdateCachedInfo()
    {
        if (PlayerCachedLink == null)
            return;
        PlayerCachedLink.PlayerName = PlayerName;
        PlayerCachedLink.Level = Level;
        if (CurrentShip != null)
            PlayerCachedLink.CurrentShip = CurrentShip;
        PlayerCachedLink.Team = Team;
        PlayerCachedLink.Kills = Kills;
        PlayerCachedLink.Deaths = Deaths;
        PlayerCachedLink.Assists = Assists;
        PlayerCachedLink.GGcount = GGcount;
        PlayerCachedLink.isMe = isMe;
        PlayerCachedLink.LiveCount = GetLiveCount();
    }

    /// <summary>
    /// Ships for the match: a bot's lives, else one per ship the owner brought, two with a single
    /// ship.
    /// </summary>
    protected int GetLiveCount()
    {
        // Counted once: a bot's LifeCount goes down as it respawns.
        if (liveCount < 0)
        {
            var botEquip = GetComponent<BotEquip>();
            if (botEquip != null)
            {
                liveCount = botEquip.LifeCount;
            }
            else
            {
                int ships = photonView.isMine && ShipSlotManager.Instance != null
                    ? ShipSlotManager.Instance.GetShipCount()
                    : this.GetValueFromProperty<int>(PlayerProperty.ShipCount, 1);
                liveCount = ships == 1 ? 2 : ships;
            }
        }
        return liveCount;
    }
}
