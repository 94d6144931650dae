/*
 * List entry that, when used, clears the highlight of every active entry under the same parent,
 * itself included. If LocalizationManager accepts systemName, it switches to that language, saves
 * it under the CurrentLanguage preference and highlights itself.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SettingsLanguageDrawable : MonoBehaviour
{
	[HideInInspector]
	public string systemName;
	public Text name;
	public Image highlight;

	public Sprite selectedSprite;
	public Sprite noSelectedSprite;

	public void SetLanguage()
	{
		foreach (SettingsLanguageDrawable entry in transform.parent.GetComponentsInChildren<SettingsLanguageDrawable>())
		{
			entry.highlight.sprite = noSelectedSprite;
		}

		// When this check fails, no entry is left highlighted.
		if (LocalizationManager.HasLanguage(systemName, true, true))
		{
			LocalizationManager.CurrentLanguage = systemName;
			Debug.Log("Set Language " + systemName);
			PlayerPrefs.SetString("CurrentLanguage", LocalizationManager.CurrentLanguage);
			highlight.sprite = selectedSprite;
		}
	}
}
