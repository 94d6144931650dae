using System;
using Achievements;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder for an empty quest slot: shows how long until QuestManager fills it.
/// </summary>
public class QuestEmptyUIItem : MonoBehaviour
{
    public int slotId;
    public Text timerText;

    void Update()
    {
        // The refill check in QuestManager compares against the server clock, so the countdown
        // does too once that clock is known.
        ServerTiming timing = SingletonDontDestroy<ServerTiming>.Instance;
        TimeSpan left = SingletonDontDestroy<QuestManager>.Instance.GetTimeForSlot(slotId) - (timing != null && timing.isInitilized ? timing.dateTime : DateTime.Now);
        timerText.UpdateText(left.GetStringLeft(true));
    }
}
