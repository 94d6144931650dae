using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle chat: sends the player's line to everyone in the room and shows the lines that come
/// in (NetworkObjectManager.OnGetChatMessage), the newest last, keeping the last few.
/// </summary>
public class ChatController : SingletonObject<ChatController>
{
    public AudioClip MessageSound;

    public InputField messageInput;
    public Transform messagesPanel;
    public Text messagePrefab;
    public int maxMessages = 5;

    private readonly List<GameObject> lines = new List<GameObject>();

    public void ShowChatMessage(string text, Color color)
    {
        Text line = Instantiate(messagePrefab, messagesPanel);
        line.gameObject.SetActive(true);
        line.text = text;
        line.color = color;
        lines.Add(line.gameObject);

        while (lines.Count > maxMessages)
        {
            Destroy(lines[0]);
            lines.RemoveAt(0);
        }
    }

    /// <summary>
    /// Sends the typed line to all players of the room, this one included.
    /// </summary>
    public void SendChatMessage()
    {
        string text = messageInput.text.Trim();
        if (text == string.Empty)
            return;

        NetworkObjectManager.instance.RPC("OnGetChatMessage", PhotonTargets.All, text, PhotonNetwork.player.ID);
        messageInput.text = string.Empty;
    }
}
