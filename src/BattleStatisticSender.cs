using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends the statistics of a finished match (map, mode, duration, score and players) as an
/// analytics event; the master sends it when the match ends.
/// </summary>
public class BattleStatisticSender : SingletonObject<BattleStatisticSender>
{
    public void StartSend()
    {
        var players = NetworkManager.Instance.PlayersCachedList;
        AnalyticsHelper.AddEvent("MatchStatistic", new Dictionary<string, object>
        {
            { "map", Bralavik.SceneManager.GetCurrentSceneName() },
            { "mode", NetworkManager.Instance.CurrentMode.ToString() },
            { "time", ShipIconManager.Instance != null ? (int)ShipIconManager.Instance.Timer : 0 },
            { "blue", CheckPointManager.instance.BluePointCount },
            { "red", CheckPointManager.instance.RedPointCount },
            { "players", players.Count },
            { "bots", NetworkManager.Instance.Players.Count(p => p.isBot()) },
            { "kills", players.Sum(p => p.Kills) }
        });
    }
}
