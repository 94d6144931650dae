/*
 * Gives the scene a static handle whose StartBattle begins a matchmaking search unless the
 * matchmaking timer flag is already set.
 */
using UnityEngine;
using Bralavik;

public class StartBattleChecker : MonoBehaviour
{
    public static StartBattleChecker instance;

    // Use this for initialization
    void Awake ()
    {
        instance = this;
    }

    public void StartBattle ()
    {
        Debug.Log("Button 'Start Battle' click");
        if (!Matchmaking.Instance.ShowTimerFlag)
            Matchmaking.Instance.StartFindGame(true);
	}
}
