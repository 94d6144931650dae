/*
 * Drives a free-chest button: once per second it compares server time with the last claim time
 * plus four hours and shows either a claim label or the time left. SetGetChestTime records a
 * claim; while server time is unavailable the button is disabled and the label blank.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class FreeChestTimer : MonoBehaviour
{
    public Text text;

    public Button FreeChestButton;
    public int slotId { get; set; }

    const double HOURS_STEP = 4;
    [Header ("ForMainPage")]
    [Space]
    public bool ForMain;
    public UIAnimationScale UIAnimationScaleScript;
    /// <summary>
    /// Starts at 1 so the first Update with a positive frame time passes the check and refreshes at
    /// once.
    /// </summary>
    float timer = 1;
    public void SetGetChestTime()
    {
        // On the main page the button stays clickable during the wait; elsewhere it locks until
        // the wait expires.
        FreeChestButton.interactable = ForMain ;
        SingletonObject<PlayerInfo>.Instance.FreeChestTime = ServerTiming.Instance.dateTime;

    }

    DateTime GetFreeChestTime()
    {
        return SingletonObject<PlayerInfo>.Instance.FreeChestTime.AddHours(HOURS_STEP);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > 1)
        {
            timer = 0;
            if ((ServerTiming.Instance == null) || (ServerTiming.Instance.isInitilized == false))
            {
                text.text = string.Empty;
                FreeChestButton.interactable = false;
                return;
            }
            // Example: a claim at 10:00 server time makes the chest claimable once server time
            // passes 14:00.
            if (GetFreeChestTime() < ServerTiming.Instance.dateTime)
            {   

                if (ForMain)
                {
                    text.text = ScriptLocalization.Get("common/button_text_claim");
                    UIAnimationScaleScript.enabled = true;
                }
                else
                {
                    text.text = ScriptLocalization.Get("common/button_text_claim");
                }

                FreeChestButton.interactable = true;              
            }
            else
            {
                FreeChestButton.interactable = ForMain;
                if (ForMain)
                {
                    UIAnimationScaleScript.enabled = false;
                }
                text.text = GetFreeChestTime().Subtract(ServerTiming.Instance.dateTime).GetStringLeftTime();
            }
        }


    }

}
