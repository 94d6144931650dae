using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the ship profile's level list: the level number, what that level unlocks, and
/// reached or not reached colours. Its LayoutElement gives the row height the list is sized by.
/// </summary>
[RequireComponent(typeof(LayoutElement))]
public class ExpLevelUI : MonoBehaviour
{
    public Text levelText;
    public Text desc;
    public Image background;
    public GameObject reachedMark;

    public Color reachedColor = Color.white;
    public Color notReachedColor = Color.gray;

    public void Draw(int level, string unlockText, bool reached)
    {
        levelText.text = level.ToString();
        desc.text = unlockText;
        ChangeColor(reached);
    }

    public void ChangeColor(bool reached)
    {
        var color = reached ? reachedColor : notReachedColor;
        if (background)
            background.color = color;
        levelText.color = color;
        desc.color = color;
        if (reachedMark)
            reachedMark.SwitchActive(reached);
    }
}
