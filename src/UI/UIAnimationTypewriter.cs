/*
 * Reveals a message letter by letter through a coroutine, stopping any earlier one when a new
 * message comes in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types a text out into its Text, a few letters each moment.
/// </summary>
public class UIAnimationTypewriter : MonoBehaviour
{
    public Text text;
    public float charsPerSecond = 40f;

    Coroutine typing;

    public void StartEffect(string message)
    {
        if (typing != null) StopCoroutine(typing);
        // An inactive object cannot start coroutines, so the message is shown at once.
        if (!gameObject.activeInHierarchy)
        {
            text.text = message;
            return;
        }
        typing = StartCoroutine(Type(message ?? string.Empty));
    }

    IEnumerator Type(string message)
    {
        float shown = 0f;
        text.text = string.Empty;
        while (text.text.Length < message.Length)
        {
            shown += Time.deltaTime * charsPerSecond;
            // Fractions carry over: at 40 per second and 60 fps, a letter appears about every
            // other frame.
            text.text = message.Substring(0, Mathf.Min(message.Length, Mathf.FloorToInt(shown)));
            yield return null;
        }
        typing = null;
    }
}
