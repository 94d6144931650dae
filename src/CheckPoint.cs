using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A capture point. Every second the master counts the living ships of each team within
/// PointRange: a team alone on the point moves the progress one step its way (positive is Blue),
/// a point held by both does not move. At CAPTURE_POINT_LIMIT the team owns the point, and back at
/// zero it is neutral again. Owned points add a score point a second to their team.
/// </summary>
public class CheckPoint : Photon.MonoBehaviour
{
    public const float TICK_SECONDS = 1f;

    public string PointName;
    public float PointRange = 100f;

    public int DecalIndex { get; private set; }

    public PointStatus Status { get; private set; }

    /// <summary>Signed progress, -10..10.</summary>
    public int Progress { get; private set; }

    public GameObject CheckPointMark { get; set; }

    /// <summary>True while the local player is not on this point.</summary>
    public bool OutPoint { get; private set; } = true;

    /// <summary>True while the local player is on this point together with enemies.</summary>
    public bool isBlocked { get; private set; }

    private float tickTimer;

    private void Start()
    {
        DecalIndex = MiniMap.Instance.GetPointDecalNumber();
        CheckPointManager.instance.addPoint(this);
        MiniMap.Instance.ShowPointOnMap(this);
        Draw();
    }

    private void Update()
    {
        var localPlayer = NetworkManager.Instance.LocalPlayer;
        bool localInside = localPlayer != null && IsInside(localPlayer);
        OutPoint = !localInside;
        isBlocked = localInside && NetworkManager.Instance.Players.Any(p => p.isEnemy(localPlayer.Team) && IsInside(p));
        if (localInside)
            CheckPointManager.instance.UpdateFillPanel(Progress);

        if (!PhotonNetwork.isMasterClient || !NetworkObjectManager.instance.GameHasBegun || EndMatch.instance.isEndMatch)
            return;

        tickTimer += Time.deltaTime;
        if (tickTimer < TICK_SECONDS)
            return;
        tickTimer -= TICK_SECONDS;

        int blue = NetworkManager.Instance.Players.Count(p => p.Team == TeamEnum.Blue && IsInside(p));
        int red = NetworkManager.Instance.Players.Count(p => p.Team == TeamEnum.Red && IsInside(p));
        int progress = Progress;
        if (blue > 0 && red == 0)
            progress++;
        else if (red > 0 && blue == 0)
            progress--;
        progress = Mathf.Clamp(progress, -CheckPointManager.CAPTURE_POINT_LIMIT, CheckPointManager.CAPTURE_POINT_LIMIT);

        PointStatus status = Status;
        if (progress == CheckPointManager.CAPTURE_POINT_LIMIT)
            status = PointStatus.Blue;
        else if (progress == -CheckPointManager.CAPTURE_POINT_LIMIT)
            status = PointStatus.Red;
        else if (progress == 0)
            status = PointStatus.Neutral;

        if (progress != Progress || status != Status)
            photonView.RPC("SyncPoint", PhotonTargets.All, progress, (int)status);

        if (Status == PointStatus.Blue)
            CheckPointManager.instance.BluePointCount += 1;
        else if (Status == PointStatus.Red)
            CheckPointManager.instance.RedPointCount += 1;
    }

    private bool IsInside(BaseNetworkPlayer player)
    {
        if (player == null || !player.isLife || player.CurrentShip == null)
            return false;
        Vector3 offset = player.transform.position - transform.position;
        offset.y = 0f;
        return offset.magnitude <= PointRange;
    }

    /// <summary>
    /// Sends the status and progress to everyone again.
    /// </summary>
    public void ChangeStatus()
    {
        photonView.RPC("SyncPoint", PhotonTargets.All, Progress, (int)Status);
    }

    [PunRPC]
    private void SyncPoint(int progress, int status)
    {
        var newStatus = (PointStatus)status;
        var localPlayer = NetworkManager.Instance.LocalPlayer;
        bool captured = newStatus != Status && newStatus != PointStatus.Neutral;
        Progress = progress;
        Status = newStatus;
        Draw();

        if (captured && localPlayer != null && IsInside(localPlayer) && newStatus.ToString() == localPlayer.Team.ToString())
            GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.LocalPlayerCapture, new SignalCaptureParams { shipId = localPlayer.CurrentShip.id });
    }

    private void Draw()
    {
        if (NetworkManager.Instance.LocalPlayer != null)
            CheckPointManager.instance.PointColoring(Progress, this);
    }

    public void ChangePointMarkColor(Color color)
    {
        if (CheckPointMark == null)
            return;
        foreach (var image in CheckPointMark.GetComponentsInChildren<Image>(true))
            image.color = color;
    }
}
