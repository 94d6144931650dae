/*
 * Backs one row of a friend list. Init stores the name and shows it. Clicking the name writes it
 * into both FriendInviteViewer text fields and calls FindFrienRoom. Deleting asks the viewer to
 * drop the name, then destroys this row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Виджет строки списка друзей - вызывает FriendInviteViewer.Instance.DeleteFriendFromList(NameString) по кнопке DeleteButton.
/// </summary>
public class FriendListString : MonoBehaviour
{
    public Text NameText;
    public Button DeleteButton;
    public string NameString;

    public void Init(string Name)
    {
        NameString = Name;
        NameText.text = Name;
    }

    public void ClickToNick()
    {
        FriendInviteViewer.Instance.InputFieldText.text = NameString;
        FriendInviteViewer.Instance.InputField.text = NameString;

        FriendInviteViewer.Instance.FindFrienRoom();
    }

    public void ClickToDelete()
    {
        FriendInviteViewer.Instance.DeleteFriendFromList(NameString);
        Destroy(gameObject);
    }
}
