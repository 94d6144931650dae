using System;
using UnityEngine;

/// <summary>
/// Local push notifications of the device. This build has no notification service, so an armed
/// notification is only logged.
/// </summary>
public static class OSNotificationManager
{
    public enum TaskId
    {
        timedQuests,
    }

    /// <summary>
    /// Arms the notification of that task to fire after the delay, while notifications are on.
    /// </summary>
    public static void ArmNotification(TaskId task, TimeSpan delay)
    {
        if (SingletonObject<Settings>.Instance != null && !SingletonObject<Settings>.Instance.NotificationsEnabled)
            return;
        Debug.Log(string.Format("Notification {0} armed in {1}", task, delay));
    }

    /// <summary>
    /// Cancels every armed notification.
    /// </summary>
    public static void DisableNotifications()
    {
        Debug.Log("Notifications disabled");
    }
}
