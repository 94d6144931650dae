/*
 * Shows kill-feed style event messages and plays their sounds. Draw looks up the per-type settings
 * in icons, spawns a LogMessage under rectObject unless the type is audio-only, and queues it. The
 * queue keeps creation order, so its head is always the oldest message. Update removes that
 * message once it has been shown for drawTimeSeconds, and Draw drops it when messageLimitCount is
 * exceeded.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class LogManager : SingletonObject<LogManager>
{
    /// <summary>
    /// Per-event-type settings; the first entry whose type matches is the one used.
    /// </summary>
    [Serializable]
    public class LogIcon
    {
        public LogMessageTypeEnum type;
        public Sprite icon;
        public bool onlyAudio;
        public AudioClip sound;

		public bool withComment;
    }

    public LogIcon[] icons;

    public int drawTimeSeconds = 5;
    public int messageLimitCount;

    public LogMessage logMessagePrefab;

    public Transform rectObject;

    public AudioClip killMe;
    public AudioClip kill;

    protected Queue<LogMessage> messages;

    protected override void Awake()
    {
        base.Awake();
        messages = new Queue<LogMessage>();
    }

    public Sprite GetIcon(LogMessageTypeEnum type)
    {
        return icons.FirstOrDefault(i => i.type == type).icon;
    }

	public LogIcon GetTypeDesc(LogMessageTypeEnum type)
	{
		return icons.FirstOrDefault(i => i.type == type);
	}

    public virtual void Draw(LogMessageTypeEnum type, BaseNetworkPlayer player1 = null, BaseNetworkPlayer player2 = null)
    {
        if (logMessagePrefab == null || NetworkManager.Instance.LocalPlayer == null)
            return;

		// Logins and exits change the roster, so the score board is redrawn; that call does
		// nothing unless the board is open.
		if (type == LogMessageTypeEnum.Exit || type == LogMessageTypeEnum.Login)
		{
			GameScoresManager.Instance.DrawScores();
		}

		LogIcon icon = GetTypeDesc(type);
		if (icon.onlyAudio == false)
		{
			var messageGO = Instantiate(logMessagePrefab.gameObject, Vector3.zero, Quaternion.identity, rectObject);
			messageGO.SwitchActive(true);
			messageGO.transform.localScale = new Vector3 (1, 1, 1);

			var message = messageGO.GetComponent<LogMessage>();
			message.Draw(type,player1,player2);

			messages.Enqueue(message);
			// With a limit of 3, the fourth message destroys the oldest one immediately.
			if (messages.Count > messageLimitCount)
			{
				Destroy(messages.Dequeue().gameObject);
			}
		}

        // Sounds are chosen by priority: first the local player's kill, then the local player's
        // death or suicide, then a used horn item for GG (which replaces the type sound), and
        // finally the type's own sound.
        if (type == LogMessageTypeEnum.Kill && player1.isMe)
        {
            SoundManager.Instance.PlayOneSourceSound(kill);
        }
        else if ((type == LogMessageTypeEnum.Kill && player2.isMe) || (type == LogMessageTypeEnum.Suicide && player1.isMe))
        {
            SoundManager.Instance.PlayOneSourceSound(killMe);
        }
		else if (type == LogMessageTypeEnum.GG)
		{
			if (player1.CurrentItemInfo != null)
			{
				var horn = player1.CurrentItemInfo.containsItems.FirstOrDefault (x => x.isUsed && x.item is HornInventoryItem);
				if (horn != null)
				{
					SoundManager.Instance.PlayOneSourceSound (((HornInventoryItem)horn.item).sound);
					return;
				}
			}
			if (icon.sound != null)
				SoundManager.Instance.PlayOneSourceSound (icon.sound);
		}
		else
		{
			if (icon.sound != null)
				SoundManager.Instance.PlayOneSourceSound (icon.sound);
		}
    }

    void Update()
    {
        // At most one expired message is removed per frame.
        if (messages.Count > 0 && Time.time - messages.Peek().CreatedTime >= drawTimeSeconds)
        {
            var message = messages.Dequeue();
            Destroy(message.gameObject);
        }
    }
}
