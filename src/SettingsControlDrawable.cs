/*
 * Holds the inspector references for one control-scheme option that SettingsControls highlights.
 */
using UnityEngine;
using UnityEngine.UI;


public class SettingsControlDrawable : MonoBehaviour
{
    public ControlTypeEnum type;
    public Image selectedSprite;
    public Text captionText;
    public Text infoText;

    private CanvasGroup canvasGroup;

}
