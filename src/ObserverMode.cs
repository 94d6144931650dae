/*
 * Picks the teammate a spectating player watches. When StartObserve is set, NextPlayer walks
 * NetworkManager.Instance.Players for the next living ally after the current one, and wraps to the
 * first living ally if none follows. SetObservePlayer turns animation off for every player, points
 * CameraControl at the chosen player's transform and turns its animation back on.
 */
using UnityEngine;

public class ObserverMode : MonoBehaviour
{
    public static ObserverMode Instance;
    public Transform CurrentObserveTarget { get; protected set; }
    public BaseNetworkPlayer CurrentObservePlayer { get; protected set; }

    public bool StartObserve;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// попробовать переключиться на следующего живого союзника, если такого нет переключиться на первого живого союзника
    /// </summary>
    public void NextPlayer()
    {
        if (!StartObserve)
        {
            return;
        }

        bool find = false;
        // Index of the currently observed player; it stays -1 until that player is passed, so
        // earlier entries are skipped in the first pass.
        int offset = -1;
        for (int i = 0; i < NetworkManager.Instance.Players.Count; i++)
        {
            if (NetworkManager.Instance.Players[i] == CurrentObservePlayer)
            {
                offset = i;
                continue;
            }

            // An ally is any player that is not an enemy of the local player's team.
            if (offset > -1 && i > offset && NetworkManager.Instance.Players[i].isLife && !NetworkManager.Instance.Players[i].isEnemy(NetworkManager.Instance.LocalPlayer.Team))
            {
                SetObservePlayer(NetworkManager.Instance.Players[i]);
                find = true;
                break;
            }
        }

        // Wrap-around pass: if the current player is the only living ally, it is picked again; if
        // there are no living allies, the target stays as it was.
        if (!find)
        {
            //ищем первого
            for (int i = 0; i < NetworkManager.Instance.Players.Count; i++)
            {
                if (NetworkManager.Instance.Players[i].isLife && !NetworkManager.Instance.Players[i].isEnemy(NetworkManager.Instance.LocalPlayer.Team))
                {
                    SetObservePlayer(NetworkManager.Instance.Players[i]);
                    find = true;
                    break;
                }
            }
        }
    }

    void SetObservePlayer(BaseNetworkPlayer player)
    {
        // Every player's animation is switched off first so that only the observed player's stays
        // on.
        foreach (var plr in NetworkManager.Instance.Players)
        {
            plr.TurnAmination(false);
        }

        CurrentObservePlayer = player;
        CurrentObserveTarget = player.transform;
        SingletonObject<CameraControl>.Instance.target = CurrentObserveTarget;
        player.TurnAmination(true);
    }
}
