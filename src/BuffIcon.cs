/*
 * Shows an icon for an active Ability or DotItem with a mm:ss countdown. When the time runs out it
 * asks BuffsManager to remove the matching icon. The countdown pauses while the local player is
 * missing or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffIcon : MonoBehaviour
{
    public Ability ability;
    public DotItem dotItem;

    Image Icon;
    public Text LiveTimerText;
    private float Timer;
    private bool TimerFlag;

    void Awake()
    {
        Icon = GetComponent<Image>();
        LiveTimerText.enabled = false;
    }

    public void Init(Ability ability)
    {
        this.ability = ability;
        SetIcon(ability.pictogram);
        // ActiveTime is stored in tenths of a second, so 150 gives a 15-second countdown.
        float liveTime = ability.GetBaseValueСharacteristics(CharacteristicsEnum.ActiveTime) / 10f;
        // A lifetime of zero or less never starts the timer, so this class never removes the icon
        // itself.
        if (liveTime > 0) StartWaitForRevomeBuff(liveTime);
    }

    public void Init(DotItem Item)
    {
        dotItem = Item;
        SetIcon(dotItem.Icon);
        float liveTime = dotItem.LiveTime;
        if (liveTime > 0) StartWaitForRevomeBuff(liveTime);
    }



    public void SetIcon(Sprite icon)
    {
        Icon.sprite = icon;
    }

    public void StartWaitForRevomeBuff(float LiveTime)
    {
        LiveTimerText.enabled = true;
        Timer = LiveTime;
        TimerFlag = true;
    }


    void Update()
    {
        // Returning early pauses the countdown instead of resetting it.
        if (!NetworkManager.Instance.LocalPlayer || !NetworkManager.Instance.LocalPlayer.isLife) return;
        if (TimerFlag)
        {
            Timer -= Time.deltaTime;
            if (Timer < 0)
            {
                LiveTimerText.enabled = false;
                TimerFlag = false;
                // Whichever Init set a reference decides which removal call is made.
                if (ability != null) BuffsManager.Instance.RemoveIcon(ability);
                if (dotItem != null) BuffsManager.Instance.RemoveDebuffIcon(dotItem);
            }
            else LiveTimerText.text = TimeFormater(Timer);
        }
    }

    private string TimeFormater(float TimeF)
    {
        // Example: 75.4 seconds gives 1 minute and 15 whole seconds, shown as "1:15". The fraction
        // is floored, not rounded.
        int minutes = Mathf.FloorToInt(TimeF / 60);
        int seconds = Mathf.FloorToInt(TimeF - minutes * 60);
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }
}
