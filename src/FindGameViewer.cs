using UnityEngine;

/// <summary>
/// The custom game window ("CustomGame"): the rooms of the lobby, one row each, redrawn when the
/// list changes; a row joins its room (asking its password first).
/// </summary>
public class FindGameViewer : SingletonObject<FindGameViewer>
{
    public const string WindowName = "CustomGame";

    public GameObject roomRowPrefab;
    public Transform roomsPanel;
    public GameObject emptyListText;
    public GameObject spinner;

    /// <summary>
    /// The window opened: connects if needed and lists the rooms.
    /// </summary>
    protected virtual void OnEnable()
    {
        spinner.SwitchActive(true);
        emptyListText.SwitchActive(false);
        SingletonObject<MainMenuConnector>.Instance.JoinPhotonAndExecute(DrawRooms, () => spinner.SwitchActive(false));
    }

    public void OpenWindow()
    {
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow(WindowName);
    }

    protected virtual void OnReceivedRoomListUpdate()
    {
        DrawRooms();
    }

    protected virtual void DrawRooms()
    {
        spinner.SwitchActive(false);
        roomsPanel.DestroyAllChildrens();

        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        for (int i = 0; i < rooms.Length; i++)
        {
            GameObject row = Instantiate(roomRowPrefab, roomsPanel);
            row.SetActive(true);
            row.GetComponent<RoomRowDrawable>().Draw(i + 1, rooms[i]);
        }
        emptyListText.SwitchActive(rooms.Length == 0);
    }
}
