/*
 * Sets its height from the watched Text's estimated line count whenever that text changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel whose height follows the lines of its text.
/// </summary>
public class GrowablePanel : MonoBehaviour
{
    public Text text;
    public int charsPerLine = 40;
    public float lineHeight = 24f;
    public float padding = 20f;

    string lastText;

    void LateUpdate()
    {
        if (text == null || text.text == lastText) return;
        lastText = text.text;

        int lines = 0;
        foreach (var line in lastText.Split('\n'))
        {
            // Each newline-separated part counts as at least one line: Hi plus an 85-character
            // part at 40 per line gives 1 + 3 = 4 lines, so the height is 4 × 24 + 20 = 116.
            lines += Mathf.Max(1, Mathf.CeilToInt(line.Length / (float)charsPerLine));
        }
        ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lines * lineHeight + padding);
    }
}
