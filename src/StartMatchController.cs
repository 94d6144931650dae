/*
 * Drives the pre-match countdown labels and an info line. ShowText sets the header and, when
 * given, the seconds left; ShowStartMatchText shows the start prompt and clears both labels two
 * seconds later. TypeInfoText types a status line through the typewriter and hides it after five
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StartMatchController : SingletonObject<StartMatchController>
{
    public Text StartMatchText;      //Заголовок "Start match in"
    public Text TimeText;            // Cекунды до старта
    public Text InfoText;            // Положительные статусы типа "Бафф каюты абордажников"

    public UIAnimationTypewriter InfoTextTypewriter;

    private Coroutine hideInfoText;

    /// <summary>
    /// A time of zero or less leaves TimeText as it was, still showing any earlier number. With
    /// anim set, TimeText pops from 1.75 times its size back to normal over 0.3 seconds.
    /// </summary>
    public void ShowText(string text, bool anim = false, int time = -1)
    {
        StartMatchText.enabled = true;
        StartMatchText.text = text;
        if (time > 0 && TimeText)
        {
            TimeText.enabled = true;
            TimeText.text = time.ToString();
        }
        else
        {
          
        }

        if (anim && TimeText)
        {
            TimeText.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
            LeanTween.scale(TimeText.gameObject, new Vector3(1f, 1f, 1f), 0.3f);
        }
    }

    public void HideText()
    {
        StartMatchText.enabled = false;
        TimeText.enabled = false;
    }

    /// <summary>
    /// Hides the header and reuses TimeText for the start prompt, with the same pop-in scaling that
    /// ShowText uses.
    /// </summary>
    public void ShowStartMatchText()
    {
        StartMatchText.enabled = false;
        TimeText.enabled = true;
        TimeText.text = "Start!";
        TimeText.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
        LeanTween.scale(TimeText.gameObject, new Vector3(1f, 1f, 1f), 0.3f);
        StartCoroutine(WaitAndHide(2f));
    }

    public IEnumerator WaitAndHide(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        StartMatchText.enabled = false;
        TimeText.enabled = false;
    }

    public IEnumerator WaitAndHideInfoText(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        InfoText.enabled = false;
    }

    public void TypeInfoText(string text)
    {
        InfoText.enabled = true;

        // With DevPlay on, the given text is replaced by the player's TrueElo, Elo_v2 and
        // LastMatchesStats.
        if (SingletonObject<PlayerInfo>.Instance.DevPlay)
        {
            string info = "TrueElo = "+ SingletonObject<PlayerInfo>.Instance.TrueElo+", Elo = "+ SingletonObject<PlayerInfo>.Instance.Elo_v2 + ", Last 5 Mathes = "+ SingletonObject<PlayerInfo>.Instance.LastMatchesStats;

            InfoTextTypewriter.StartEffect(info);
        }
        else
        {
            InfoTextTypewriter.StartEffect(text);
        }

        // A newer text gets its own five seconds: the previous text's hide is dropped.
        if (hideInfoText != null)
            StopCoroutine(hideInfoText);
        hideInfoText = StartCoroutine(WaitAndHideInfoText(5f));
    }
}
