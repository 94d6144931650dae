/*
 * Queues notification texts and hands them one at a time to a fixed set of NotificationDrawable
 * slots. SendNotification only enqueues. Each frame, Update scans the slots and fills at most one
 * free slot, one neither showing nor active, so a slot still fading out is skipped. It also counts
 * down the lifetime of showing slots, clearing IsShow when time runs out so the drawable fades
 * itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class NotificationInfo
{
    public string text;
    public Action action;
    public float lifeTime = 10.0f;

    public NotificationInfo(string text, float lifeTime, Action action)
    {
        this.text = text;
        this.lifeTime = lifeTime;
        this.action = action;
    }
}

public class NotificationManager : SingletonObject<NotificationManager>
{
    public NotificationDrawable[] drawables;

    protected Queue<NotificationInfo> queueNotifications;
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        queueNotifications = new Queue<NotificationInfo>();
    }

    public virtual void SendNotification(string text, float lifeTime = 10, Action action = null)
    {
        queueNotifications.Enqueue(new NotificationInfo(text, lifeTime, action));
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        for (int i = 0; i < drawables.Length; i++)
        {
            if (queueNotifications.Count > 0 && !drawables[i].IsShow && !drawables[i].gameObject.activeSelf)
            {
                drawables[i].Draw(queueNotifications.Dequeue());
                drawables[i].transform.SetAsLastSibling();
                // The break ends the scan, so slots after the filled one miss their countdown for
                // that frame.
                break;
            }

            if (drawables[i].IsShow && drawables[i].timer > 0)
            {
                drawables[i].timer -= Time.deltaTime;
                if (drawables[i].timer <= 0)
                {
                    drawables[i].IsShow = false;
                    drawables[i].timer = 0;
                }
            }
        }
    }
}
