/*
 * Builds Photon room options for a new match and asks PhotonNetwork to create the room in a SQL
 * lobby named after Constants.gameName. The caller chooses level, mode, Elo, password, visibility,
 * bot mode and version range. Timing comes from Constants, the win limit from CheckPointManager
 * and the master name from the local player.
 */
using UnityEngine;
using Photon;
using XmlConfigData;

public static class ServerGameSettings
{
    public static bool CreateRoom(GameLevelInfo level, GameModeEnum mode, string name = null, int RoomElo = 1,
        string password = "", bool isVisible = true, bool VSbot = false, string CurrentVersion = "0", string MinVersion = "0")
    {
        RoomOptions roomOptions = new RoomOptions();

        // Bot rooms are always capped at four players, whatever the level allows.
        if (!VSbot)
        {
            roomOptions.MaxPlayers = level.maxPlayersCount;
        }
        else
        {
            roomOptions.MaxPlayers = 4;
        }

        Debug.Log("roomOptions.MaxPlayers = " + roomOptions.MaxPlayers);
        roomOptions.EmptyRoomTtl = 10;
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = isVisible;

            Debug.Log("Room Elo = " + RoomElo);
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable ();
            roomOptions.CustomRoomProperties.Add(RoomProperty.RedTeamScore, 0);
            roomOptions.CustomRoomProperties.Add(RoomProperty.BlueTeamScore, 0);
            // Both team scores start at zero.
            roomOptions.CustomRoomProperties.Add(RoomProperty.Map, level.LevelName);
            roomOptions.CustomRoomProperties.Add(RoomProperty.Mode, (int)mode);
            roomOptions.CustomRoomProperties.Add(RoomProperty.RoomElo, RoomElo);
            roomOptions.CustomRoomProperties.Add(RoomProperty.RoomPasword, password);
            roomOptions.CustomRoomProperties.Add(RoomProperty.MapLevelRequired, level.requiredLevel);
            roomOptions.CustomRoomProperties.Add(RoomProperty.WaitForBattleStart, SingletonDontDestroy<Constants>.Instance.battleStartTime);
            roomOptions.CustomRoomProperties.Add(RoomProperty.WinScoreLimit, CheckPointManager.MAX_VALUE);
            roomOptions.CustomRoomProperties.Add(RoomProperty.WaitPlayersTime, SingletonDontDestroy<Constants>.Instance.battleStartWaitForOtherPlayers);
            roomOptions.CustomRoomProperties.Add(RoomProperty.MasterName, PhotonNetwork.player.NickName);
            roomOptions.CustomRoomProperties.Add(RoomProperty.VSBot, VSbot );
            // Version strings are stored as the integers Matchmaking.VersionToInt returns.
            roomOptions.CustomRoomProperties.Add(RoomProperty.CurVersion, Matchmaking.VersionToInt(CurrentVersion));
            roomOptions.CustomRoomProperties.Add(RoomProperty.MinVersion, Matchmaking.VersionToInt(MinVersion));

            // Only these keys appear in lobby room lists; scores, required level and timing
            // settings are visible only after joining the room.
            roomOptions.CustomRoomPropertiesForLobby = new string[] { RoomProperty.Map, RoomProperty.Mode, RoomProperty.RoomElo, RoomProperty.RoomPasword,
                RoomProperty.MasterName, RoomProperty.VSBot, RoomProperty.CurVersion, RoomProperty.MinVersion};

            // A null or empty name falls back to the player's name plus " room", e.g. "Player1234
            // room".
            string roomName = !string.IsNullOrEmpty(name) ?
                name :
                string.Format("{0} room", SingletonObject<PlayerInfo>.Instance.PlayerName);

            // Returns PhotonNetwork.CreateRoom's result directly.
            return PhotonNetwork.CreateRoom(roomName, roomOptions,
                new TypedLobby(SingletonDontDestroy<Constants>.Instance.gameName, LobbyType.SqlLobby));
    }
}
