using UnityEngine;

/// <summary>
/// The tutorial battle's mission: once the battle starts the player gets the tutorial ship, a
/// target ship appears, and sinking it ends the tutorial and returns to port. step is the stage
/// reached, reported when the player leaves early.
/// </summary>
public class Mission1_1 : MonoBehaviour
{
    public static int step;

    public GameObject targetBotPrefab;

    /// <summary>Seconds between sinking the target and leaving the battle.</summary>
    public float exitDelay = 3f;

    private BaseNetworkPlayer target;
    private float exitTimer;

    private void Start()
    {
        step = 0;
    }

    private void Update()
    {
        var localPlayer = NetworkManager.Instance.LocalPlayer;
        switch (step)
        {
            case 0:
                if (NetworkObjectManager.instance.GameHasBegun && localPlayer != null)
                {
                    RespawnManager.Instance.TutorialRespawn(localPlayer, RespawnManager.Instance.points[0], 0, false);
                    step = 1;
                }
                break;
            case 1:
                if (localPlayer != null && localPlayer.isLife)
                {
                    target = RespawnManager.Instance.SpawnTutorialBot(targetBotPrefab).GetComponent<BaseNetworkPlayer>();
                    step = 2;
                }
                break;
            case 2:
                if (target == null || !target.isLife)
                    step = 3;
                break;
            case 3:
                exitTimer += Time.deltaTime;
                if (exitTimer >= exitDelay)
                {
                    step = 4;
                    BattleManager.Instance.CallExitProcess();
                }
                break;
        }
    }
}
