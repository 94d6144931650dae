/*
 * Shows one reward ribbon with the reward icon and an "x N" counter. It records when it was last
 * refreshed so RibbonUIManager can remove it after its lifetime. Create sets the ribbon up;
 * AddCounter bumps the count when the same reward repeats.
 */
using UnityEngine;
using UnityEngine.UI;
using Bralavik;

public class RibbonDecal : MonoBehaviour {
    /// <summary>
    /// Reset by both Create and AddCounter, so each repeat extends the ribbon's lifetime.
    /// </summary>
    public float CreatedTime {get; protected set; }

    public Image icon;
    public Text textCounter;
    public TooltipStarter tooltipStarter;
    public RewardManager.RewardType reward {
        get;
        set;
    }

    public int counter {
        get;
        set;
    }

    public void Create (RewardManager.RewardType reward, int count) {
        this.reward = reward;
        this.icon.sprite = reward.icon;
        this.counter = count;
        // The counter text is hidden for a single reward.
        if (count > 1)
        {
            this.textCounter.gameObject.SwitchActive(true);
            this.textCounter.text = "x " + this.counter;
        } else {
            this.textCounter.gameObject.SwitchActive(false);
        }

        CreatedTime = Time.time;

        if (Bralavik.SceneManager.Instance.IsBattle) {
            // In battle, the icon is shifted right by its own width and then bounces back to its
            // original spot over 0.7 s.
            var p = icon.transform.localPosition;
            this.icon.transform.localPosition += new Vector3(icon.transform.GetComponent<RectTransform>().sizeDelta.x, 0, 0);
            LeanTween.moveLocal(this.icon.gameObject, p, 0.7f).setEase(LeanTweenType.easeOutBounce);
    }

        if(this.tooltipStarter != null) {
            this.tooltipStarter.text = reward.type.ToString();
        }
    }

    public void AddCounter(int count) {
        textCounter.gameObject.SwitchActive(true);
        // The compound assignment updates counter before formatting: a counter of 2 plus 1 shows
        // "x 3".
        this.textCounter.text = "x " + (this.counter += count);
        CreatedTime = Time.time;
        // Pulses the ribbon from 1.3 back to normal size over 0.3 s.
        this.transform.localScale = new Vector3(1.3f,1.3f,1f);
        LeanTween.scale(this.gameObject, new Vector3(1,1,1),0.3f);
    }
}
