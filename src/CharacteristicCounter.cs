/*
 * Shows one ship stat with a localized title and either a single value or a current-to-next
 * comparison with an arrow. The title and tooltip text come from localization keys built from the
 * stat's enum name. SetValues shows the comparison with the next value in green. SetValue shows
 * only the next label in white and hides the arrow and current label. OnEnable forces the title to
 * refresh even if the stat did not change.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacteristicCounter : MonoBehaviour
{
    public CharacteristicsEnum  characteristics;
    public Text                 title;
    public IntLerpLabel         currentValue;
    public IntLerpLabel         nextValue;
    public Image                arrowImage;

    void Start()
    {
        var button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    void OnClick()
    {
        // The key is "stats/" plus the enum member name plus "_desc", so each stat needs its own
        // description entry in localization.
        SingletonObject<Tooltip>.Instance.Show(0, ScriptLocalization.Get("stats/" + Enum.GetName(typeof(CharacteristicsEnum), characteristics) + "_desc"), transform, TooltipStarter.Align.bottom_right, false);
    }

    public void SetValues(int currentValue, int nextValue, CharacteristicsEnum stat)
    {
        this.nextValue.SetColor(new Color32(29, 254, 0, 255));
        this.currentValue.SetValueFormat(currentValue, stat.GetFormat());
        this.nextValue.SetValueFormat(nextValue, stat.GetFormat());
        arrowImage.gameObject.SwitchActive(true);
        this.currentValue.gameObject.SwitchActive(true);
    }

    public void SetValue(int currentValue, CharacteristicsEnum stat, bool interpolation = true)
    {
        // A zero value leaves the counter exactly as it was, including any earlier comparison
        // display.
        if (currentValue == 0) return;
        nextValue.SetColor(Color.white);
        nextValue.SetValueFormat(currentValue, stat.GetFormat(), interpolation);
        if(arrowImage.gameObject.activeSelf) arrowImage.gameObject.SetActive(false);
        if(this.currentValue.gameObject.activeSelf)  this.currentValue.gameObject.SetActive(false);

        arrowImage.gameObject.SwitchActive(false);
        this.currentValue.gameObject.SwitchActive(false);
    }

    void OnEnable()
    {
        UpdateCharacteristic(characteristics, true);
    }

    public void UpdateCharacteristic(CharacteristicsEnum characteristic, bool forced = false)
    {
        // Without forced, re-assigning the same stat does nothing. OnEnable passes true so the
        // title is filled even for the stat set in the inspector.
        if (characteristic == characteristics && !forced)
            return;

        characteristics = characteristic;
        if (title)
            title.text = ScriptLocalization.Get("stats/" + Enum.GetName(typeof(CharacteristicsEnum), characteristics));
    }
}
