/*
 * One row in the room list. Draw caches the room and copies its custom properties into the row's
 * texts. JoinRoom uses the cached room to join by name, first asking for a password when the room
 * has one. Draw must run before JoinRoom, because both the password check and the join read
 * currentRoom.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RoomRowDrawable : MonoBehaviour
{
	public Text numberText;
	public Text roomNameText;
	public Text gameTypeText;
	public Text mapText;
	public Text playersText;
	public Image passwordIcon;
	public Text customText;
	
	protected RoomInfo currentRoom;
	protected bool needPassword;

	public virtual void Draw(int number, RoomInfo room)
	{
		currentRoom = room;
		// A room counts as protected whenever its password property is a non-empty string.
		needPassword = room.CustomProperties.GetValue(RoomProperty.RoomPasword, string.Empty) != string.Empty;

		ExtensionMethods.UpdateText(numberText,number.ToString());
		roomNameText.text = room.Name;
		// The mode is stored as an integer and turned into an enum name, so the localization term
		// is "common/" followed by that name.
		string modeTerm = string.Format("common/{0}", (GameModeEnum)room.CustomProperties.GetValue(RoomProperty.Mode, 0));
		gameTypeText.text = ScriptLocalization.Get(modeTerm);
		mapText.text = room.CustomProperties.GetValue(RoomProperty.Map, string.Empty);
		playersText.text = string.Format("{0}/{1}", room.PlayerCount, room.MaxPlayers);
		ExtensionMethods.SwitchActive(passwordIcon.gameObject, needPassword);
		// The extra column shows the room's RoomElo property, or 0 when the property is not set.
		customText.text = room.CustomProperties.GetValue(RoomProperty.RoomElo, 0).ToString();
	}

	public virtual void JoinRoom()
	{
		if (needPassword == true)
		{
			SingletonObject<MessageBoxManager>.Instance.ShowInputFieldWindow(ScriptLocalization.Get("common/WARNING").ToUpper(),
				ScriptLocalization.Get("common/ENTER PASSWORD"),
				// tip in input field
				ScriptLocalization.Get("common/Enter text..."),
				// accept result action
				(string result) =>
				{	
					// The entered text is not used here; the comparison is supplied separately as
					// CheckRoomPassword.
					JoinRoomProcess();
				},
				null,
				// CheckInput delegate
				CheckRoomPassword,
				// button text
				"common/OK", "common/CANCEL", null);
		}
		else
		{
			JoinRoomProcess();
		}
	}

	protected virtual void JoinRoomProcess()
	{
		// The callback reports a failed join with the room name and reopens the room search window
		// once the message is dismissed.
		SingletonObject<Matchmaking>.Instance.JoinRoomByName(currentRoom.Name, () =>
		{
			SingletonObject<MessageBoxManager>.Instance.ShowMessageInfo(ScriptLocalization.Get("common/WARNING"), string.Format(ScriptLocalization.Get("common/FAIL_JOIN_ROOM"), currentRoom.Name), 
				() =>
				{
					SingletonObject<FindGameViewer>.Instance.OpenWindow();

				}, "common/OK");
		});
	}
	
	protected bool CheckRoomPassword(string code, out string error)
	{
		// This is an exact, case-sensitive comparison with the room's stored password.
		if (code == currentRoom.CustomProperties.GetValue(RoomProperty.RoomPasword, string.Empty))
		{
			error = string.Empty;
			return true;
		}
		else
		{
			error = ScriptLocalization.Get("common/invalid password");
			return false;	
		}
	}
}
