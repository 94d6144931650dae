/*
 * Creates the local player's networked avatar, fills the room with bots, picks spawn points and
 * respawns ships, and rebuilds the player after a reconnect. Awake collects the enabled child
 * spawn points, and on the master client tells the other clients to go to the room. Start hooks
 * the reconnect events and runs SpawnProcess, which picks a team and instantiates the avatar over
 * Photon. AddBots tallies the teams from the players' custom properties into blueCount and
 * redCount, and BotSpawnProcess then adds bots to the smaller side until MaxPlayers is reached,
 * then calls MasterSpawner. SnapshotLocalPlayer fills myPlayerSaveData when the connection drops,
 * and RestoreLocalPlayer reads it back to re-instantiate the player and restore the ship slot and
 * stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using ExitGames.Client.Photon;

/// <summary>
/// Класс реализующий в себе логику респавна и перерождения игрока, а также создаёт локальный обьект игрока для дальнейшей работы в игре
/// </summary>
public  class RespawnManager : SingletonObject<RespawnManager>
{
    /// =========================================================================	
    //                                       VARS
    /// =========================================================================
    /// 
    [Serializable]
	public class BotUnit
	{
		/// <summary>
		/// Candidate prefabs for this Elo tier; GetBotPrefByElo returns one of them at random once
		/// the tier is chosen.
		/// </summary>
		[SerializeField]
		public GameObject[] BotPrefab;
		/// <summary>
		/// Compared by absolute difference with the requested Elo, so a tier counts as close from
		/// either side.
		/// </summary>
		[SerializeField]
		public int BotElo = 0;
	}
	[Header("SubSystems upgrades List")]
	public GameObject up_Engine;
	public GameObject up_Armor;
	public GameObject up_Control;
	public GameObject up_Radar;

	public GameObject BaseUpgrade;
    
    /// <summary>
    /// Задержка перерождения игрока
    /// </summary>
    public int respawnDelaySecond = 5;
    /// <summary>
    /// Размер боевого поля
    /// </summary>
    public Vector2 mapSize;

    /// <summary>
    /// Радиус боевой зоны
    /// </summary>
    public int mapRadius = 2000;
    /// <summary>
    /// Радиус боевой зоны с которого уже выдаётся предупреждение игроку при выходе за его пределы / 2.0
    /// </summary>
    public int mapRadiusWarning = 1500;

    /// <summary>
    /// Объект который инстанциируется на сервер при входе игрока
    /// </summary>
    public BaseNetworkAvatar photonViewPrefab;

    /// <summary>
    /// Список игроков
    /// </summary>
    protected BaseNetworkPlayer[] startPlayers;

    /// <summary>
    /// Upper bound for BotSpawnProcess, which adds bots from the room's current player count up to
    /// this number.
    /// </summary>
    public int MaxPlayers = 8;
    private bool FirstSpawnFlag = true;

    /// <summary>
    /// Written by SnapshotLocalPlayer on disconnect cleanup and read by RestoreLocalPlayer on
    /// restore. If restore runs before any snapshot, the defaults of a fresh PlayerSaveData are
    /// used.
    /// </summary>
    private PlayerSaveData myPlayerSaveData = new PlayerSaveData();
    /// <summary>
    /// When true, CreateLocalPlayer leaves the HUD mode alone instead of switching to the strategic
    /// mode.
    /// </summary>
    public bool isTutorialMode = false;
    
	
	
	/// <summary>
	/// Elo tiers searched by GetBotPrefByElo. Each entry pairs one Elo value with a set of prefabs.
	/// </summary>
	public BotUnit[]BotPrefabList;

    /// <summary>
    /// Team head counts shared by AddBots (one per player with a Team property), SpawnBot (one per
    /// bot) and GetTeam, which gives the next bot to the smaller side.
    /// </summary>
    private int blueCount;
    private int redCount;

    public SpawnPoint PreSpawnPoint;
    private bool oneBot;
    /// <summary>
    /// Overwritten by BotSpawnProcess with the prefab chosen for each bot, so after the loop it
    /// holds the last bot's prefab.
    /// </summary>
    public GameObject BotPrefab;
    public GameObject ZombieBotPrefab;

    /// <summary>
    /// Точки размножения
    /// </summary>
    public SpawnPoint[] points { get; private set; }

    /// <summary>
    /// Found by name in Awake; stays null if the scene has no object named "Center".
    /// </summary>
    public GameObject Center { get; protected set; }

    public SpawnPoint StartMatchSpawnPoint { get; set; }
    
    /// <summary>
    /// The base Awake runs first, then the scene lookups, then the master-only room message.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Center = GameObject.Find("Center");
        // Without the includeInactive flag, Unity skips components on inactive GameObjects, and
        // the Where filter also drops disabled ones. The resulting array order defines the indices
        // used by SpawnPointToNumber and NumberToSpawnPoint, so every client must build the same
        // list for the indices to match.
        points = GetComponentsInChildren<SpawnPoint>().Where(p => p.enabled).ToArray();

        // если это хост то отправляем сообщение всем игрокам отличным от хоста
        if (PhotonNetwork.isMasterClient)
        {
			Debug.Log("Call GoToRoom");
            // Only the master client sends this, and PhotonTargets.Others leaves the master itself
            // out.
            NetworkObjectManager.instance.RPC("GoToRoom", PhotonTargets.Others);
        }
    }

    /// <summary>
    /// Подписывается на восстановление соединения и запускает создание локального игрока
    /// </summary>
    protected virtual void Start()
    {
		// RestoreLocalPlayer runs from this handler after a reconnect and rebuilds the player from
		// the SnapshotLocalPlayer data taken when the connection dropped.
		PhotonReconnector.Instance.OnDisconnectCleanup += () =>
		{
			// The local player may already be destroyed at cleanup time; SnapshotLocalPlayer then
			// marks the save as spectator instead of reading the player.
			SnapshotLocalPlayer(SingletonObject<NetworkManager>.Instance.LocalPlayer);
		};
		PhotonReconnector.Instance.OnRestore += () =>
		{
			RestoreLocalPlayer();
			
		};
        // Turns Photon message dispatch back on, so queued incoming RPCs and instantiations are
        // processed before the local player is created.
        PhotonNetwork.isMessageQueueRunning = true;


		// The coroutine's body runs up to its first yield within this call, so the local player is
		// created during Start.
		StartCoroutine(SpawnProcess());
    }

    /// <summary>
    /// Создаёт обькт локального игрока
    /// </summary>
    protected virtual IEnumerator SpawnProcess()
    {
        // Collects the players already in the scene. GetFreeSpawnPoint later refreshes this array
        // from NetworkManager.
        startPlayers = FindObjectsOfType<BaseNetworkPlayer>();
		
		// Uses the Team property if the room assigned one; otherwise takes the side from the
		// parity of the player ID.
		TeamEnum team =  GetTeamOnStart();
		Debug.Log("GetTeamOnStart() team = " + team ); 
        FirstSpawnFlag = false;
		CreateLocalPlayer(team);
        // All the work is done before this yield; the coroutine ends on the next frame.
        yield return null;
    }

  
	
	/// <summary>
	/// Every player with a Team property is counted: Blue adds to blueCount and any other value
	/// adds to redCount. Players without the property are not counted. Example: two Blue players
	/// and one Red player give blue=2 and red=1 before any bot spawns.
	/// </summary>
	public virtual void AddBots(int BlueBotNeedElo, int RedBotNeedElo)
	{
		foreach(var player in PhotonNetwork.playerList) 
				{
					if(player.CustomProperties.ContainsKey(PlayerProperty.Team))
					{
					var team  = (TeamEnum)player.CustomProperties[PlayerProperty.Team];
					
					if (team == TeamEnum.Blue)
					{
						blueCount++;
					}
					else
					{
						redCount++;
					}
					}
					
				}
        StartCoroutine(BotSpawnProcess(BlueBotNeedElo, RedBotNeedElo));
	}
	
	/// <summary>
	/// Создаёт ботов до заполнения комнаты, после чего запускает спавн на мастере
	/// </summary>
	protected virtual IEnumerator BotSpawnProcess(int BlueBotNeedElo, int RedBotNeedElo)
	{
		// The bound comes from the room's player count, which does not include bots created as
		// scene objects. Example: 3 players and MaxPlayers 8 give 5 bots, one every 0.2 seconds.
		for (int i = PhotonNetwork.room.PlayerCount; i < MaxPlayers; i++)
		{
			yield return new WaitForSeconds(0.2f);
		// SpawnBot increments the count of the chosen side, so the sides even out. Example: blue=2
		// and red=1 give Red; then 2/2 gives Blue, because ties go to Blue; then 3/2 gives Red.
		TeamEnum team =  GetTeam();
		Debug.Log("Bot team = " + team );   
			if(team == TeamEnum.Blue)
			{	
				BotPrefab = GetBotPrefByElo(BlueBotNeedElo);
				SpawnBot(team, BotPrefab, BlueBotNeedElo);
				Debug.Log("Spawn Blue Bot with Elo: " + BlueBotNeedElo );   
			}
			// GetTeam returns only Blue or Red, so exactly one of the two branches runs for each
			// bot.
			if(team == TeamEnum.Red)
			{
				BotPrefab = GetBotPrefByElo(RedBotNeedElo);
				SpawnBot(team, BotPrefab,RedBotNeedElo);
				Debug.Log("Spawn Red Bot with Elo: " + RedBotNeedElo );
			}
			
		}
		// Runs once, after the last bot has been created.
		NetworkObjectManager.instance.MasterSpawner();
	}
	
	/// <summary>
	/// Picks the tier whose BotElo is closest to the request. The strict comparison keeps the
	/// earlier tier on a tie, and the starting gap of 9999 means a tier at 9999 or more from the
	/// request is never picked. Example: tiers 1000, 1500 and 2000 with a request of 1700 give gaps
	/// of 700, 200 and 300, so the 1500 tier wins.
	/// </summary>
	public GameObject GetBotPrefByElo(int BotElo)
	{
		int BotDif = 9999;
		BotUnit NeedBotPrefByElo = null;
		foreach(var Bot in BotPrefabList)
		{
			int ResultDif = Mathf.Abs(Bot.BotElo - BotElo);
			if(ResultDif < BotDif)
			{
				BotDif = ResultDif;
				NeedBotPrefByElo = Bot;
			}
		}
		if (NeedBotPrefByElo != null)
		{
			// The integer overload of Random.Range excludes its upper bound, so any index from 0
			// to Length-1 can come out.
			return NeedBotPrefByElo.BotPrefab[UnityEngine.Random.Range(0,NeedBotPrefByElo.BotPrefab.Length)];
		}
		else
		{
			// Reached when no tier is within 9999 of the request, including the case of an empty
			// list.
			Debug.LogWarning("Can't respawn bot. BotPrefab list is empty!");
			return null;
		}
	}
	
    /// <summary>
    /// Метод для получения наиболее удалённой от игроков точки респа
    /// </summary>
    public virtual SpawnPoint GetFreeSpawnPoint(TeamEnum team, bool considerTeam)
    {   
        Debug.Log("GetFreeSpawnPoint");
        // Each candidate's distance is set to the distance of its nearest player, or int.MaxValue
        // when there are no players. The point with the largest value wins. Example: point A is 50
        // from its nearest player and point B is 300, so B is returned. The candidates come from a
        // deferred LINQ query that runs twice, and the distance stored on each SpawnPoint carries
        // from the first pass into the sort.
        startPlayers = NetworkManager.Instance.Players.ToArray();
		// When considerTeam is true, only the points whose team matches are considered. If none
		// match, farthestPoint is null and the log line below dereferences it.
		var currentPoints = considerTeam ? points.Where(p => p.team == team) : points;
        // обновляем дистанцию для всех точек
        foreach (SpawnPoint point in currentPoints)
        {
            //  выбираем ближайшего игрока
            BaseNetworkPlayer nearestPlayer = startPlayers
			.OrderBy(a => Vector3.Distance(a.transform.position, point.transform.position)).FirstOrDefault();
            // проверяем на null. если на карте никого нет то записываем огромное значение
            if (nearestPlayer == null)
                point.distance = int.MaxValue;
            else
                point.distance = Vector3.Distance(nearestPlayer.transform.position, point.transform.position);
        }

        // выбираем наиболее удалённую точку от игроков
        SpawnPoint farthestPoint = currentPoints.OrderByDescending(o => o.distance).FirstOrDefault();
        Debug.Log("Point Name = " + farthestPoint.name);
        // The returned point keeps the distance computed here until the next call overwrites it.
        return farthestPoint;
    }

    /// <summary>
    /// Метод присваивающий игроку его команду
    /// </summary>
    protected virtual TeamEnum GetTeam()
    {
      // A tie goes to Blue, so with both counts at zero the first bot joins Blue.
      return blueCount <= redCount ? TeamEnum.Blue : TeamEnum.Red;
    }
	
	/// <summary>
	/// Reads the Team key from the local player's custom properties. This is not the PlayerTeam key
	/// that CreateLocalPlayer writes.
	/// </summary>
	private TeamEnum GetTeamOnStart()
	{
		Debug.Log("has key PlayerProperty.Team = " + PhotonNetwork.player.CustomProperties.ContainsKey(PlayerProperty.Team));
		if(PhotonNetwork.player.CustomProperties.ContainsKey(PlayerProperty.Team))
		{
			TeamEnum team =  (TeamEnum)PhotonNetwork.player.CustomProperties[PlayerProperty.Team];
			Debug.Log("GetTeamOnStart team = " + team);
			return team;
		}
		else
		{
			// Without a Team property the side alternates by ID: ID 1 gives 0, so Blue; ID 2 gives
			// Red; ID 3 gives Blue again.
			int result = PhotonNetwork.player.ID-1;
			return result % 2 == 0 ? TeamEnum.Blue : TeamEnum.Red;
		}
	}
       /// <summary>
    /// Метод создващий локальный экземпляр игрока
    /// </summary>
    public void CreateLocalPlayer(TeamEnum team)
    {
        // устанавливаем команду у сетевого игрока
        PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.PlayerTeam, (int) team);

        // создание экземляра на сервере
        object[] data = new object[] {(int)team};
        GameObject go = null;

        // The team goes in the instantiation data so that every client receives it with the
        // avatar. The spawn pose is the origin; the real position comes later with the PlayerSpawn
        // RPC.
        go = PhotonNetwork.Instantiate(photonViewPrefab.name, Vector3.zero,
            Quaternion.identity, 0, data);
		
		// Set only after the avatar exists, so other clients see IsLoaded together with a live
		// instance.
		PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.IsLoaded, true);

        // имя в окне карты и окне счёта
        go.name = PhotonNetwork.playerName;

        // обновление внешнего вида под цвета команды
        BaseNetworkPlayer playerNetwork = go.GetComponent<BaseNetworkPlayer>();
        // Applies the team on the local copy right away, before any network round trip.
        playerNetwork.SetTeam(team);
        CheckPointManager.instance.UpdateValue();
        if (!isTutorialMode)
        {
             // Tutorial mode keeps its own HUD, so the switch to strategic mode is skipped there.
             SingletonObject<HudManager>.Instance.SwitchHudMode(BattleHudTypeEnum.StrategicMode);
        }
        SingletonObject<LogManager>.Instance.Draw(LogMessageTypeEnum.Join, playerNetwork);
    }
	
	/// <summary>
	/// Adds a random offset of up to 100 units in x and z to the point's position; y is unchanged.
	/// Example: a point at (500, 20, -300) can place the ship anywhere from (400, 20, -400) to
	/// (600, 20, -200).
	/// </summary>
	public void Respawn(BaseNetworkPlayer networkPlayer, SpawnPoint spawnPoint)
	{
		Respawn(networkPlayer, spawnPoint.transform.position + GetRespPosRandDelta(), spawnPoint.transform.rotation);
	}

	
	 /// <summary>
	 /// Falls back to slot 0 when the current slot is empty, then announces the ship's class and
	 /// name. The ship JSON is stored in the owner's custom properties and also sent as an argument
	 /// of the PlayerSpawn RPC to all clients, including this one, together with the buff JSON.
	 /// </summary>
	 public void Respawn(BaseNetworkPlayer networkPlayer, Vector3 position, Quaternion rotation)
	{
		if(SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item == null)
		{
			SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(0);
		}
		// The "as" cast gives null when the slot item is not a ShipInventoryItem.
		var CurrentShip = (SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item as ShipInventoryItem);
		string CurrentClass = SingletonObject<InventoryManager>.Instance.GetClassLocalName(CurrentShip.classType);
		SingletonObject<StartMatchController>.Instance.TypeInfoText((CurrentClass + " " + CurrentShip.DisplayName).ToUpper());

        string shipJSON = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item).GetDataInJson();
		SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.owner.SetCustomPropertieValue(PlayerProperty.PlayerShipInfo, shipJSON);
		SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.owner.SetCustomPropertieValue(PlayerProperty.PlayerBuffInfo, BuffsManager.Instance.GetBuffInJson());
		SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.RPC("PlayerSpawn", PhotonTargets.All, shipJSON, position, rotation);
  } 
  
  Vector3 GetRespPosRandDelta()
  {
	 // Each axis is drawn independently from -100 to 100, so the offset falls in a square, not a
	 // circle.
	 return new Vector3(Random.Range(-100.0f,100.0f),0, Random.Range(-100.0f,100.0f));
  }

  /// <summary>
  /// Builds the ship from the tutorial's slot definition instead of the inventory. withBuffs set to
  /// false stores an empty JSON array as the buff list. Unlike Respawn, no random offset is added
  /// to the spawn point's position.
  /// </summary>
  public void TutorialRespawn (BaseNetworkPlayer networkPlayer,  SpawnPoint spawnPoint, int CurrentSlot, bool withBuffs = true)
		{
		    string shipJSON = TutorialController.Instance.createPlayerShip(CurrentSlot).GetDataInJson();
			SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.owner.SetCustomPropertieValue(PlayerProperty.PlayerShipInfo, shipJSON);
			if (withBuffs)
			{
				SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.owner.SetCustomPropertieValue(PlayerProperty.PlayerBuffInfo, BuffsManager.Instance.GetBuffInJson());
			}
			else
			{
				SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.owner.SetCustomPropertieValue(PlayerProperty.PlayerBuffInfo, "[]");
			}
			SingletonObject<NetworkManager>.Instance.LocalPlayer.photonView.RPC("PlayerSpawn", 
			PhotonTargets.All, shipJSON,
				spawnPoint.transform.position, spawnPoint.transform.rotation);
		}
		
		/// <summary>
		/// Tutorial bots always join Red with Elo 1500, and SpawnBot counts them in redCount.
		/// </summary>
		public GameObject SpawnTutorialBot(GameObject TutorialBotPrefab)
	{
		Debug.Log("Spawn bot = "+TutorialBotPrefab.name);
		TeamEnum team = TeamEnum.Red;
		GameObject bot = SpawnBot(team, TutorialBotPrefab, 1500);
	
		return bot;
	}
	
	/// <summary>
	/// Sends the bot back to the spawn point it already holds; no new point is chosen here.
	/// </summary>
	public void RespawnBot(BaseBotNetWork bot)
    {
        SpawnPoint point = bot.CurrentSpawnPoint;
        bot.Respawn(point);
    }
	
	/// <summary>
	/// The team counter is updated before the object is created, so GetTeam balances correctly on
	/// the next loop pass. The prefab is looked up by name, and the team and Elo travel in the
	/// instantiation data. Photon creates scene objects through the master client and keeps them in
	/// the room rather than tying them to one player.
	/// </summary>
	public GameObject SpawnBot(TeamEnum team, GameObject BotPref, int Elo)
	{
				if (team == TeamEnum.Blue)
				{
				blueCount++;
				}
				if (team == TeamEnum.Red)
				{
				redCount++;
				}
		object[] data = new object[] { (int)team , Elo};
		GameObject go = null;
		go = PhotonNetwork.InstantiateSceneObject(BotPref.name, Vector3.zero,
		   Quaternion.identity, 0, data);
		  
		return go;
	}
		
    /// <summary>
    /// Метод для получения номера точки по её экземпляру
    /// </summary>
    public int SpawnPointToNumber(SpawnPoint point)
    {
        // Linear search by reference over the points array, giving the same index order as Awake.
        // Returns -1 when the point is not in the array.
        int count = 0;
        foreach (SpawnPoint p in points)
        {
            if(p==point)
                return count;
            count++;
        }
        return -1;
    }
    /// <summary>
    /// Метод для получения экземпляра точки по её числу
    /// </summary>
    public SpawnPoint NumberToSpawnPoint(int SpawnPointNumber)
    {
        // Reverse of SpawnPointToNumber; a number outside the array's range throws
        // IndexOutOfRangeException.
        return points[SpawnPointNumber];
    }
	public void RestoreLocalPlayer()
    {
        // Uses only the fields that SnapshotLocalPlayer wrote; a spectator snapshot keeps the team
        // and pose from an earlier snapshot or from the defaults.
        int team = myPlayerSaveData.team;

        PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.PlayerTeam, team);

        // создание экземляра на сервере
        object[] data = new object[] { team };

        // Re-creates the avatar at the saved pose instead of the origin used by CreateLocalPlayer.
        GameObject go = PhotonNetwork.Instantiate(
            photonViewPrefab.name,
            myPlayerSaveData.position, myPlayerSaveData.rotation, 0, data);

        // Selects the first slot whose item id matches the saved ship. If no slot matches, the
        // current slot stays as it was.
        int slotIndex = 0;
        foreach (ShipSlot shipSlot in SingletonObject<ShipSlotManager>.Instance.Slots)
        {
            if (shipSlot.Item != null && shipSlot.Item.id == myPlayerSaveData.shipId)
            {
                SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(slotIndex);
                break;
            }
            slotIndex++;
        }

        // A dead player (hp 0 or below) or a spectator is sent to the map instead of being
        // respawned. Example: a snapshot with currentHp 0 skips Respawn and calls ToMap at the
        // end.
        bool needToGoToMap = myPlayerSaveData.currentHp <= 0 || myPlayerSaveData.isSpectator;
        if (!needToGoToMap)
        {
            // Calls the overload that takes a position, so the saved pose is used as is, with no
            // random offset.
            Respawn(
                SingletonObject<NetworkManager>.Instance.LocalPlayer, myPlayerSaveData.position, myPlayerSaveData.rotation);
        }

        // Copies the saved hp, score counters and GGcount back onto the new avatar's player
        // component and onto its cached link.
        go.ForComponent<BaseNetworkPlayer>(player =>
        {
            player.CurrentHp = myPlayerSaveData.currentHp;

            player.SetHP(myPlayerSaveData.currentHp, -9999);
            player.SetKills(myPlayerSaveData.kills);
            player.SetDeaths(myPlayerSaveData.deaths);
            player.SetAssists(myPlayerSaveData.assists);
            player.GGcount = myPlayerSaveData.GGcount;
            player.PlayerCachedLink.GGcount = myPlayerSaveData.GGcount;
        }, true);

        if (needToGoToMap)
        {
            KillCamUIManager.Instance.ToMap();
        }
    }

    /// <summary>
    /// A missing player only sets the spectator flag; the other fields keep their last values.
    /// shipId is cleared first so that a player without a ship does not keep the previous ship's
    /// id.
    /// </summary>
    public void SnapshotLocalPlayer(BaseNetworkPlayer player)
    {
        if (player.IsNullOrMissingReference())
        {
            myPlayerSaveData.isSpectator = true;
            return;
        }

        myPlayerSaveData.isSpectator = false;
        myPlayerSaveData.team = (int) player.Team;
        myPlayerSaveData.position = player.gameObject.transform.position;
        myPlayerSaveData.rotation = player.gameObject.transform.rotation;

        myPlayerSaveData.shipId = String.Empty;

        if (!player.CurrentShip.IsNullOrMissingReference())
        {
            myPlayerSaveData.shipId = player.CurrentShip.id;
        }
        myPlayerSaveData.currentHp = player.CurrentHp;
        myPlayerSaveData.kills = player.Kills;
        myPlayerSaveData.deaths = player.Deaths;
        myPlayerSaveData.assists = player.Assists;
        myPlayerSaveData.GGcount = player.GGcount;
    }
		
		
    public static string[] BotNames = new string[] {
            "Matrena", "LittleBig", "Piggy", "Pipka", "Dimka", "Alex1994", "Uasya", "Deadpool", "Destroyer", "Gigant", "Masha", "Pupochek", "Ilya", "Nikitos666", 
            "Hohol", "Vatnik", "Russian", "Batya", "Vanomas", "MasterYoda", "Putin", "Obama", "Nikolay1997", "Zzzzz", "Abcdefgh", "1941-1945", "Omich", "Lalala", 
            "Patrick", "SpoongeBob", "Kissssa", "Bob", "Petr1990", "OldBoy", "Ursa", "Sven", "Pudge", "Miles", "chemaaa", "Omega", "test0x01", "kachmaz", 
            "chh", "Zomboss", "Tracik", "Itchiga", "heh", "Cheshire", "HAEMHuK", "Tovarish", "Feodor488", "Flick", "ybuBaLLIko", "SPYKER", "peotr", "aLexx", 
            "omi", "nad1r", "Setsu", "Rekrut", "SamBacket", "Berlin", "KinaZy", "Exec", "Hokage", "WarKing", "vlob", "Adler", "ropbIHbI4", "Vziuh", 
            "iLex", "Dedushka", "TaKsIsT", "Samogon4eg", "Palka", "warhog", "GluKoBug", "PATRIK163rus", "PRO", "zverj", "AlexTimr", "gRaN1t", "Bullet", "SDip", 
            "Tauron", "Gunmen", "darklostsoul", "LiquidaToR", "DiabloDLC", "MoveShot", "xERIYSx", "Hard", "ark1", "Kroxa", "Lokotb", "Saiko", "HoboFreedom", "TaHk", 
            "Nines", "Igroman", "Shaman", "JimDi", "Asmaday", "MGNeo", "bettencourt", "Econ", "Balu", "JUN", "MONARX", "asasin", "Ares", "Stalk3r", 
            "CXZ", "sandrynas", "AKyHb", "DenBravo", "gromgold", "DIVERSANT", "Pers", "Gazlog", "Caprica", "FromHeLL", "Shtek", "Denzel", "Ancho", "Maynard", 
            "ViGi", "CroSS", "BAIKONUR", "TomThief", "Nevermour", "Collector", "Modern", "ser", "Zingel", "Warge", "Ajax", "Ziga", "Villa", "iceberg", 
            "BorsiBritva", "Blade", "WILSEN", "plevragor", "Nesovsemenot", "Gray95", "Amalkatrazz", "Hellsinger", "Marchiato", "hellsing", "Langolier", "Knife", "Dante", "BEZZ", 
            "Freaky", "RamP", "DEICIDE", "Andrei1551", "petushitel", "Syrus", "anton", "Froggy", "Akim97", "SEREGA", "Korbins", "Jason", "Yemet", "SHOOT", 
            "Volkodril", "everybodylies", "strelec116", "NeuromanceR", "froz", "spemm", "Venom", "Senee", "externator", "Devadao", "ridd1k", "Lakmus", "Falcon", "AmbRe11A", 
            "DeathCore", "Multicam", "Comrade", "Sariil", "KakTyCeHok", "Omqua", "Esprit", "xXxTePMuTxXx", "STALKER", "CMELLIAPUK", "Evgen44rus", "DenisBarbaris", "John117", "Mastersan", 
            "zZzRAULzZz", "GARRI", "Kirill", "Side", "Madus", "KPVarcTic", "KoT", "cultist", "Jolen", "SALVADOR", "LAGerMAN", "Avleriya", "RaffON", "pogart", 
            "Gekkon", "Xofan", "BbIHOCMO3GA", "Diamond", "Vayzen", "kostya38", "KiteFuchs", "allatriel", "WasP", "D92", "RadeonX1950", "Grabovshik", "fox", "Moertel", 
            "Nezavisimiy", "holilyja", "drakon", "Tankd", "Firefox62", "aLix", "wadocv", "Banzaika", "yobzhik", "FINN", "Zalation", "Agresan", "BIOSTOKER", "Arxangel", 
            "Nelson", "JasDI", "Quattro", "Lilin", "MMXTREM", "Edgar", "Dak", "XuMuk", "Den5333", "Drugdude", "Sarconis", "Looser", "underlexa", "Nosfeu", 
            "booyaka", "Simtix", "Gerrard", "ytux", "Homura", "Infiltrator", "suslon", "Kaban", "Detnaite", "GLAZZ", "VAMPIR", "Dar", "vovan4uk", "Runoved", 
            "AndarverT", "KEKC", "Loki", "Denis", "Avenged", "Justawave", "Ptica", "VasGenSGA", "VasGenGF", "Dikiy", "vogory", "Savro", "kolobok", "vantuz", 
            "onliner", "alekso", "katakuna", "Vader", "xZLOIx", "MRX007", "kiselll", "orel34rus", "Daer", "Kayron", "HulyGangster", "Swatoz", "ark2", "Dalphin", 
            "General", "Got", "Kesi", "DonVito", "GeneralMakarov", "Madgorilla", "Speedblade", "PRiNGLES", "Shock", "Colt", "neroangelo", "AndrewDawson", "ArhiLich", "Berserker", 
            "NORDMEN", "Lokai", "Basket", "Truekill", "Cardinal", "hjmhjm", "Borland", "Ruslord", "Infect", "InQbus", "slimm888", "nik", "Croge", "Ransom", 
            "zzCAPMATzz", "veli", "Cerber", "aldaros", "Mrak", "Spyu", "GHost7BR", "FranKSPb", "Dimon", "wq12", "GopTop", "Meth", "Lexx", "Rabbit", 
            "Amettie", "CAMO3BAHEZ", "PELMESHK0", "PsySurgeon", "MA3", "kyrsant", "Karagem", "Balamut", "Onimusha", "Scick", "VeniKs", "HiZ", "Hotch", "Dimos33", 
            "abrekosaXDD", "ARCHI", "Doomguard", "Mosk", "Nekrol", "NagaRe", "Gabriel", "Kimka", "Eeee", "progi", "CMEPTb", "Kast0r", "Poldox", "WeslomPo", 
            "NORDLING", "Poruchik", "Flipper", "rododendron88", "RMVPUPS", "Pioner", "Sultan", "Muwa", "slaventij335", "Serj", "MaxXx3000", "Delter", "SounDofF", "SEI", 
            "Burzui", "Crazy", "Floyd", "ATOMan", "SamSation", "west", "Doich", "HotSoul", "GanduraS", "Frosty", "PavaEl", "UFOLOG", "KAPPAM6A", "Zmey", 
            "Leanlon", "IMercury", "king1968", "chaos", "Skorpionsejbs", "NightDevil", "Punch", "Jarek", "CHARLZ", "Anakino", "kot7777", "GrelkaGangster", "RubTheRob", "gggg", 
            "Rulece", "XAPBAT", "Katano", "CrazzyNiga", "Eretick", "DEN2033", "Gorg", "Harbinger", "morfsky", "KiberPunk", "sasha", "GosNarkoControl", "mazai29", "Slavik777", 
            "IwNik", "Funtik", "killers666777", "BANKIR", "ALONE", "Gunslinger", "Pakemon", "Kashalot", "Maza", "Vagrant", "Phoenix", "leo", "StaRKilleR", "TotalWin", 
            "Overseer", "RanDoM4uK", "Dave", "Kendalf", "ChuveZ", "DuDe", "DevNull", "Shama", "telesh", "pes", "Kpytenb", "NooB", "Emerald", "Storm", 
            "FestEX", "LLIypuk", "Gordey", "GAS", "CrAcK", "shturman777", "xSvitx", "Minerva", "trll", "EvGMan", "Alfa", "DENSA", "Shumelka", "Wiedzmin", 
            "BETMEN", "Prago", "LoveBullet", "KeepOut", "virusv1977", "SilverNait", "airdigger", "Playman", "aa1311", "Ostin", "negreshnik", "Shark", "necrolegend", "ArtemKP", 
            "dxstuk", "Biohazard", "aa13112", "dfcz2010", "Pau4ok", "Futbik", "Adews", "gosha777", "ToniStark", "Implanta", "WinDep", "JoKeR", "truefalse", "machete", 
            "Opex", "MasterChif", "STALKEP", "SolventDreams", "Jimbo3", "Detective", "ZAKEH", "vushdrooge", "xDangeRouSx", "BlackJack", "DET", "Shum", "dimmddr", "nikadim", 
            "whiskase", "xeson", "Velliar", "Rufus", "Chebur", "Aksen", "xFOXx", "KOHTPA", "Klifard", "PAPAZOLL", "STRANNIK", "rash23", "Budweiser", "dopnep", 
            "dziga", "TTOJIOHE3", "Vyrtime", "xxxTROTILxxx", "Max", "CTAC9IHDPA", "Soldier", "Vintore3", "monowar71", "VILATTI", "baffer", "DeN", "olmat", "Logan", 
            "Firestikck", "DukeNukem", "factory", "Paranoik", "Swat", "qpPaePOk", "Silvio", "Danger", "iPower", "JohnyL", "IIIarovik", "Salner", "freemangr", "IGarikI", 
            "Gankat", "Tosha", "Barchieli", "Drey", "naTARAN", "Caledbolg", "AMEGO", "HuBaJI", "fremax", "Dragon", "Sniper", "trinit", "xelos", "Lyovachkin", 
            "Fiku", "FirstHacker", "Invader", "xxSNEGxx", "WhitePanzer", "CaHTeXHuK", "lexx1", "GERAS", "LEGION", "Vasyancheg", "xDARKMANx", "Living", "necros", "PariaH", 
            "play", "Xpenozavr", "Hddq", "alewakak", "Gremlin", "ZAVULON", "elzlaya", "BlackFox", "dedushko", "AHTOH", "Wastelander", "NoraN", "fedpo", "Glorious", 
            "IIoTpaIIIuTeJlb", "anahronizm", "YogurtMan", "SlaG", "SyFeR", "Sagara", "ShadBad", "TRON", "HabaHaba", "Mongo", "Maeon", "Shurikos", "Nuklear", "xBornx", 
            "Raven", "Kostolom", "Neposchlo", "ZmeR", "Rellador", "KPOT", "TRAST", "Maklai", "vlogvin", "KasRkinn", "Lich", "T51b", "Kor", "Primary", 
            "Primarytest", "demonuch", "Makc26", "Damperen", "Drap", "navarro", "Nuclear", "Vengos", "Shrek", "T45d", "Eclipse", "iguana", "Korran", "SPARTAN001", 
            "Docker", "SPARTAN003", "Rocksteady", "KaNdEbObRiK", "Criticall911", "JMan", "aLex", "KASTETUS", "KACTETYC", "Svobodnyi", "Kei", "Shichika", "werewolf", "Wander347", 
            "Bolshoy", "KoTMaTpOsKiN", "Duke", "SERREJGA", "sev13", "VikTor", "DudeNukem", "mauzerNb", "ASA", "ASA777", "Lazan", "Claymore", "SEREJGA", "uctepuka", 
            "XoPoH", "SacredFather", "AlfaSomecBleat", "radg", "FEN", "Xabber", "droll", "Shurup", "ILYA", "zloba", "Beast", "inbl4", "marschall", "HawkHitman", 
            "xXxFlasHxXx", "Marazm", "MY3bIKAHT", "limon", "OutLAW", "aleksone", "Yan", "NorfMan", "Hector", "ark3", "Konstantin", "Delta", "eks", "SERG", 
            "stanis", "h3o", "FreeZ", "urukhay", "region52", "Temsson", "MrSodom", "PostAp", "Hartman", "xxJokerxx", "Pillbox", "FOX521", "GhouL", "VIRUS", 
            "demik", "IIKeNoII", "nemo", "Shturman", "BoGaTbIRb", "Suprik", "Vandal", "Hits", "EzriL", "Deimos", "Myxa", "DEMOTIVATOR", "Arik", "Den1", 
            "Matias", "GREIIINIK", "SoldierOfFortune", "Dramtar", "Dziro", "kur0sak1", "Ichigo", "NatanReed", "Nach", "CANNIBAL", "Fetell", "mrBishop", "Knuckli", "Elelius", 
            "MadMax", "ProDoza", "cafeR", "HEKPOMAHT", "FeNiXxX", "DarksayD", "KRONOS", "furer", "SuperMa", "GopStop", "Patmop", "Morfey", "BuldoZZer", "Sulik", 
            "Hellion", "Gambit", "Fleshripper", "Venerable", "Spectr", "MoloCow", "Wikinger", "sagrif", "Slepoy", "PassedPawn", "Arkanzas", "Daiv", "STALKERik33", "ASSASIN", 
            "Oleg", "Zvirko", "MeTaTPoH", "CAMPER", "Ricardo", "Bergman", "Fly", "monk", "KFan", "zheka333", "GWOZD", "tralia", "Mpak26", "Snakekms", 
            "cROCK665", "n3td0g", "Asche", "Alenka", "Cerber244", "Mamay", "Razor", "Uno", "TheGod", "Melisa", "Guef", "YurikS", "Romiras", "Sirt", 
            "Insider", "Dynamite", "Punk", "Mortal", "CJiaBa", "Tassadar", "Ice", "Ezro", "Vasily", "SaMaeL", "Bard", "Renaissance", "w3rw4", "Yebc", 
            "BiggaN", "Ksandr", "NickOne", "TuxoH9l", "Duzh", "denny", "Barrrrracuda", "Yoda", "BapaBauKO", "Mahno", "ROO", "AMON", "sekemen", "Yarick", 
            "Demophob", "sawa812", "Monster", "Eliminator", "Sonniy", "Kolz", "SHIZ", "Vovanuch", "SkySlayers", "EpMak", "global", "KUBAR", "Zads", "Mahorkin", 
            "InFecTed", "Mahorkin777", "Dev1ce", "grivus", "Arn", "Caesar", "gotering", "Grant", "NOmad", "Alecsandr", "rezervist", "BFG", "GAPer", "Vizari", 
            "Andrey", "Paramon", "Koltrayne", "Pashka9000", "StunMaster", "LuckyStrike", "MATKA", "OddEye", "Krovosos", "ARMSPO", "Ramzes", "CaMx0HoToJIe", "TooBig", "David", 
            "Faustik", "andrey25", "HaxumoB", "ABORT", "Proba", "DizArt", "Butcher", "DotaForLife", "Orly", "XParamon", "XXParamon", "NordWind63", "Skif", "DeathFly", 
            "Maggy", "Jests", "cTpeMa4ok", "Tuz", "ColonelTim", "PTGRUS", "Egoist", "GIGAREK", "simetski", "world", "Elecktrock", "Shamer", "Ghost", "Steelw", 
            "DanMikhe", "DarkWolf", "PipBoy", "zZzBadBoYzZz", "metakon", "Ancar", "Patriot", "Armour", "Atomsk", "Bart", "Eagle", "Cobra163", "MephistofelINC", "Pa3Beg4uk", 
            "Fanater", "CYPOK", "SMERTNIKI", "kursk46rus", "Roman", "Vaultboy", "laitman", "Barger", "Kudea", "Marshal", "MassaD", "Buchifal", "Cheburator", "axe666", 
            "Lionel", "Zifirut", "Kelevra", "kranovoy", "Targitay", "tr4sh", "OwnedWay", "AIN", "SerenaKyrie", "PirAtikKIil", "Badlands", "Whitesmith", "Legolas", "Kijuh", 
            "bossik", "nikuBAN", "ArtjuhA", "kvn62", "xMERLINx", "neo", "xxxaid52xxx", "Tomatoff", "Marty", "Forester", "bait", "RESPEKT", "temper", "TomHagen", 
            "Freak", "Admin", "Plaksyk", "vacsok", "hotlol", "zloDei", "NetrofeN", "Belov", "Pavel", "VIPVoin", "Alekcandr", "MAROK", "Sharkyz", "JAFFyK", 
            "Mischa", "Larsen", "Havai", "Nofate", "kFk", "dos", "ManDrake", "zheka", "qwerty", "Antaris", "Dioaster", "jankoy71", "kusfu", "SNICKERS", 
            "Set", "STALKERroma", "Husky", "Svist", "Flamberg", "KAPACYH", "DJOKER", "Qyatro", "Rexx", "Kurt", "Takmen", "NoBu4eK", "SuperNova", "exstrosens", 
            "yeaaa", "Washington", "Tamp", "Mo3roED", "Radius", "Ganja23", "dantes1998", "add", "DOnaLDAk", "prikol", "Kill", "Matador", "ShelS", "Bratella", 
            "Rinat", "Maxline", "PROPOVEDNIK", "Pololo", "Sataan", "xxZeroCoolxx", "gadfly", "Largot", "tony", "HYLINAM", "Vurdolak", "Keith", "vredniy", "Dracula7", 
            "wehf", "Vzhick", "Dillinger125", "ceregga48", "SnovvCat", "Maxnem", "Dimaka", "Narajan", "nikita32313", "CTRELOK070", "ASHIK", "dkflcthzrjd", "Dormidont", "kilik", 
            "cemper1", "Manic", "ivanvip008", "aleksandrik", "July7x", "Silverin", "SKRYAGA", "bjn", "DenDendi", "Derxes", "tektonikus", "ReXiKoS", "REMDO", "killeasy", 
            "chacha", "Some1", "Kavabingo", "Reaver", "FogOfWar", "Cantide", "ninjanymous", "Oper", "flak" };


	}
