/*
 * Drives the controls settings panel: it highlights the chosen control scheme among its option
 * panels, toggles inverted Y, and steps the look sensitivity. Each change is written straight to
 * the Settings singleton. OpenWindow redraws the panel from the stored settings, using
 * SelectControl and ChangeSensetivity(0) as refresh calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class SettingsControls : MonoBehaviour
{
    [Header("Settings UI")] public Sprite selectSprite;
    public Sprite notSelectSprite;

    [Header("Control settings")] public Text sensetivityText;
    public Text invertYText;
    public Button plusSens;
    public Button minusSens;

    [Header("Object UI")] public Text gamepadConnectedText;

    public SettingsControlDrawable[] controlPanels;

    public Color selectColor = Color.white;

    public Color notSelectColor = Color.white;


    public void OpenWindow()
    {
        gamepadConnectedText.UpdateText(I2.Loc.ScriptLocalization.Get("common/CONTROL_GAMEPAD_NOTFOUND"));

        // Selecting the stored type again redraws the highlights and writes back the same value.
        SelectControl((int) SingletonObject<Settings>.Instance.ControlType);

        invertYText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.InvertY ? "common/ON" : "common/OFF").ToUpper();
        invertYText.color = SingletonObject<Settings>.Instance.InvertY ? selectColor : notSelectColor;

        ChangeSensetivity(0);
    }

    public void SelectControl(int intType)
    {
        ControlTypeEnum type = (ControlTypeEnum) intType;

        // Each panel is compared with the chosen type, so only panels of that type get the
        // selected colour and sprite.
        foreach (var item in controlPanels)
        {
            item.captionText.color = item.type == type ? selectColor : notSelectColor;
            item.selectedSprite.sprite = item.type == type ? selectSprite : notSelectSprite;
        }

        SingletonObject<Settings>.Instance.ControlType = type;
    }

    public void ChangeSensetivity(int delta)
    {
        // Sensitivity is stored as a step from 0 to 20 and shown halved with one decimal, so a
        // step of 7 displays as 3.5.
        SingletonObject<Settings>.Instance.Sensetivity = Mathf.Clamp(SingletonObject<Settings>.Instance.Sensetivity + delta, 0, 20);

        sensetivityText.text = (SingletonObject<Settings>.Instance.Sensetivity / 2.0f).ToString("f1");
        // Each button is disabled at its end of the range, so repeated presses cannot push the
        // value past 0 or 20.
        plusSens.interactable = SingletonObject<Settings>.Instance.Sensetivity < 20;
        minusSens.interactable = SingletonObject<Settings>.Instance.Sensetivity > 0;
    }

    public void SwitchInvertY()
    {
        // After the toggle, the label and colour are redrawn the same way OpenWindow draws them.
        SingletonObject<Settings>.Instance.InvertY = !SingletonObject<Settings>.Instance.InvertY;
        invertYText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.InvertY ? "common/ON" : "common/OFF").ToUpper();
        invertYText.color = SingletonObject<Settings>.Instance.InvertY ? selectColor : notSelectColor;
    }
}
