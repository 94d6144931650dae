/*
 * Runs a networked bot player on top of the shared network player base. On Photon instantiation
 * the team and Elo are read from the instantiation data. The master client then builds the bot's
 * ship as JSON from its equipment and sends it through the PlayerBotSpawn RPC, which stores it in
 * savedShipInfo and spawns the ship. Respawn and reMakePlayerWhenLife rebuild that JSON from a
 * random slot. The owning client replays the stored JSON and current stats to players who join
 * mid-match. Awake must run before CurrentShipSlot is read, because it caches the slot count.
 */
using UnityEngine;
using Models;
using System;
using System.Linq;

public class BaseBotNetWork : BaseNetworkPlayer
{
    public BotEquip BotEquip_scr; 
   
    /// <summary>
    /// Cached once in Awake from the equipment's slot list; it is the exclusive upper bound of the
    /// random slot pick.
    /// </summary>
    private int ShipSlotsCount;
    public int BotElo;
    private string botName;

    private bool CanSeeBot;

    public override bool isBot() { return true; }

    /// <summary>
    /// Each read returns a fresh random slot index, so two reads in a row can differ. Values
    /// written to the setter are discarded.
    /// </summary>
    public int CurrentShipSlot
    {
        get { return UnityEngine.Random.Range(0, ShipSlotsCount); }
        set { }
    }


    public override int Level
    {
        get
        {
            // Integer division truncates toward zero: Elo 1500 gives 4, 1420 gives 0, and 1350
            // gives -2.
            return (BotElo - 1400) / 25;
        }
    }

    public override string PlayerName
    {
        get
        {
            var result = botName;
            // The suffix depends on the local player's CanSeeBots flag, which is captured in
            // Awake.
            if (CanSeeBot) {
                result += " (bot)";
            }
            return result;
        }
    }

    public override void reMakePlayerWhenLife(){
        // Rebuilds the ship from a random slot and spawns it only on this client, at the bot's
        // current transform.
        savedShipInfo = BotEquip_scr.createBotShip(CurrentShipSlot).GetDataInJson();
        Debug.Log("reMakePlayerWhenLife for Bot");
        PlayerBotSpawn(savedShipInfo, transform.position, transform.rotation);
    }
	
    public void Respawn(SpawnPoint spawnPoint)
    {
        // The life is spent before the check, so a bot with one life left reaches 0 here and gets
        // no respawn.
        BotEquip_scr.LifeCount--;

        Debug.Log("Respawn for Bot: CurrentShipSlot = " + CurrentShipSlot + ", BotEquip_scr.ShipSlots.Count = " + BotEquip_scr.ShipSlots.Count);
        if (BotEquip_scr.LifeCount <= 0)
        {
            Debug.Log("All bot's ships has been destroyed. Respawn is not available");
            return;
        }

        savedShipInfo = BotEquip_scr.createBotShip(CurrentShipSlot).GetDataInJson();

        isLife = true;
        // With no point given, a free spawn point for the bot's team is requested from
        // RespawnManager.
        if (spawnPoint == null) {
            spawnPoint = SingletonObject<RespawnManager>.Instance.GetFreeSpawnPoint (Team, true);
        }
        // AllBuffered keeps the call in the room buffer, so clients joining later also receive
        // this spawn.
        photonView.RPC("PlayerBotSpawn", PhotonTargets.AllBuffered, savedShipInfo, spawnPoint.transform.position, spawnPoint.transform.rotation);
    }

    protected override void HandlePhotonPlayerConnected(PhotonPlayer connectedPlayer)
    {
        // Only the owner answers a newcomer, and only during a running match. It sends the stored
        // ship to that one player and then pushes HP and score counters.
        if (this.photonView.isMine && NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch)
        {
            this.photonView.RPC("PlayerBotSpawn", connectedPlayer, this.savedShipInfo, this.transform.position, this.transform.rotation);
            SetHP((int)CurrentHp);
            SetKills((int)Kills);
            SetDeaths((int)Deaths);
            SetAssists((int)Assists);
        }
    }

    protected override void Awake()
    {
        base.Awake();
		ShipSlotsCount = BotEquip_scr.ShipSlots.Count;
        CanSeeBot = SingletonObject<PlayerInfo>.Instance.CanSeeBots;
        

        // The seed uses only the view id and the room name, so clients that compute it the same
        // way pick the same bot name.
        int seedIndex = photonView.viewID + (PhotonNetwork.room.Name).GetHashCode();
        System.Random seeded = new System.Random(seedIndex);

        if (RespawnManager.BotNames.Length > 0)
        {
           int rand = seeded.Next(0, RespawnManager.BotNames.Length);

           botName = RespawnManager.BotNames[rand];
           gameObject.name = "Bot_" + botName;
        }
        else
        {
            // Next has an exclusive upper bound, so the number falls in 1000 to 9998.
            botName = "Player" + seeded.Next(1000, 9999); ;
            gameObject.name = "Bot_" + botName;
        }
    }
    

    public override string deviceId
    {
        get
        {
            return "Bot_" + gameObject.GetInstanceID();
        }
    }

    [PunRPC]
    public void PlayerBotSpawn(string shipInfo, Vector3 position, Quaternion rotation)
    {
        Debug.Log("Bot: PlayerBotSpawn");
        // Storing the JSON on every receiving client keeps savedShipInfo ready for replay to later
        // joiners.
        savedShipInfo = shipInfo;
        this.Spawn(shipInfo, position, rotation);
    }

    protected override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // The instantiation data must hold the team at index 0 and the Elo as an int at index 1,
        // or these casts throw.
        TeamEnum team = (TeamEnum)photonView.instantiationData[0];
        SetTeam (team);
        BotElo = (int)photonView.instantiationData [1];
        Debug.Log("Bot TEAM = " + (TeamEnum)photonView.instantiationData[0] + " Bot Elo = "+ BotElo);
        isLife = true;
        SingletonObject<LogManager>.Instance.Draw (LogMessageTypeEnum.Join, this);

        if ((TutorialController.Instance == null) && photonView.isMine && SingletonObject<RecoveryManager>.Instance != null)
        {
            SingletonObject<RecoveryManager>.Instance.RecoveryClasses();
            SingletonObject<RecoveryManager>.Instance.CollectInstances();
        }


        // Only the master client chooses the first ship; everyone else spawns it when the RPC
        // arrives.
        if (PhotonNetwork.isMasterClient)
        {
            BotEquip boatEquip = GetComponent<BotEquip>();
            string ShipInfo = boatEquip.createBotShip(CurrentShipSlot).GetDataInJson();
            photonView.RPC("PlayerBotSpawn", PhotonTargets.All, ShipInfo, transform.position, transform.rotation);
        }
    }

    public override int GetElo()
    {
        // Returns the equipment's preferred Elo negated, not BotElo; a BotPrefElo of 1500 gives
        // -1500.
        return -BotEquip_scr.BotPrefElo;
    }

    /// <summary>
    /// The object casts in the null checks avoid recursing into this operator. Two distinct
    /// instances with the same view id compare equal; Equals is used only when either photonView is
    /// missing.
    /// </summary>
    public static bool operator ==(BaseBotNetWork obj1, BaseBotNetWork obj2)
    {
        if (ReferenceEquals(obj1, obj2)) { return true; }
        if (((object)obj1 == null) || ((object)obj2 == null)) { return false; }

        if (obj1.photonView != null && obj2.photonView != null) {
            return obj1.photonView.viewID == obj2.photonView.viewID;
        }

        return obj1.Equals(obj2);
    }

    /// <summary>
    /// Mirrors == step by step, so the two operators always give opposite results.
    /// </summary>
    public static bool operator !=(BaseBotNetWork obj1, BaseBotNetWork obj2)
    {
        if (ReferenceEquals(obj1, obj2)) { return false; }
        if (((object)obj1 == null) || ((object)obj2 == null)) { return true; }

        if (obj1.photonView != null && obj2.photonView != null) {
            return !(obj1.photonView.viewID == obj2.photonView.viewID);
        }

        return !obj1.Equals(obj2);
    }

}
