/*
 * Developer entry points for starting battles. StartTestBattle connects and then creates a test
 * mode room on a fixed map. StartFastBattle creates a first battle game, guarded by the
 * matchmaking flag. OpenBattleList turns on test mode and opens the custom game window.
 */
using Bralavik;
using System;
using UnityEngine;

public class DevDebug : MonoBehaviour
{
    public void StartTestBattle()
    {
        MainMenuConnector.Instance.JoinPhotonAndExecute(delegate
        {
            SingletonObject<Matchmaking>.Instance.TestMode = true;
            NetworkObjectManager.instance.TestMode = true;

            // Random.Range with int bounds excludes the upper bound, so the room name gets a
            // suffix from 1 to 999.
            ServerGameSettings.CreateRoom(SingletonObject<SceneManager>.Instance.GetMapByName("Antilles"), GameModeEnum.F8test, "TestBattle" + UnityEngine.Random.Range(1, 1000), SingletonObject<Matchmaking>.Instance.PlayerTier, string.Empty, true, false, "0", "0");
        }, null);
    }

    public void StartFastBattle()
    {
        if (!SingletonObject<Matchmaking>.Instance.MatchmakingIsProgress)
        {
            // The flag is set before the asynchronous connect, so further presses during
            // connection do nothing; it is cleared once room creation has been requested.
            SingletonObject<Matchmaking>.Instance.MatchmakingIsProgress = true;
            MainMenuConnector.Instance.JoinPhotonAndExecute(delegate
            {
                SingletonObject<Matchmaking>.Instance.CreateGameForFirstBattle();
                SingletonObject<Matchmaking>.Instance.MatchmakingIsProgress = false;
            }, null);
        }
    }

    public void OpenBattleList()
    {
        SingletonObject<Matchmaking>.Instance.TestMode = true;
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("CustomGame");
    }
}
