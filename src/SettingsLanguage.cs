/*
 * On Start, fills the language list with one clone of the LanguageItem template for each language
 * LocalizationManager knows. Each clone gets its highlight, a systemName for
 * SettingsLanguageDrawable.SetLanguage and a label in its own script, and then the template is
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SettingsLanguage : MonoBehaviour
{
	public GameObject LanguageItem;
	public RectTransform ScrollContent;

	void Start()
	{
		foreach (string language in LocalizationManager.GetAllLanguages())
		{
			GameObject item = Instantiate(LanguageItem.gameObject, ScrollContent.transform.position, ScrollContent.transform.rotation);
			// worldPositionStays false keeps the template's local layout under the scroll content
			// instead of its world placement.
			item.transform.SetParent(ScrollContent.transform, false);
			item.gameObject.SetActive(true);
			SettingsLanguageDrawable drawable = item.GetComponent<SettingsLanguageDrawable>();
			
			if(drawable != null) 
			{
				drawable.gameObject.SetActive(true);
				// Only the entry for the current language starts out with selectedSprite.
				drawable.highlight.sprite = ((language == LocalizationManager.CurrentLanguage) ? drawable.selectedSprite : drawable.noSelectedSprite);

				drawable.systemName = language;

				Debug.Log ("Added " + language);
				
				switch (language)
				{
				case "English":
					// name is the Text field declared on SettingsLanguageDrawable, which hides the
					// inherited object name, so this sets the visible label.
					drawable.name.text = "English";
					break;
				case "Russian":
					drawable.name.text = "Русский";
					break;
				case "French":
					drawable.name.text = "Français";
					break;
				case "German":
					drawable.name.text = "Deutsch";
					break;
				case "Italian":
					drawable.name.text = "Italiano";
					break;
				case "Japanese":
					drawable.name.text = "日本語";
					break;
				case "Korean":
					drawable.name.text = "한국어";
					break;
				case "Polish":
					drawable.name.text = "Polski";
					break;
				case "Spanish":
					drawable.name.text = "Español";
					break;
				case "Turkish":
					drawable.name.text = "Türkçe";
					break;
				case "Thai":
					drawable.name.text = "ภาษาไทย";
					break;
				case "Portuguese":
					drawable.name.text = "Português";
					break;
				case "Portugal":
					drawable.name.text = "Português";
					break;
				case "Czech":
					drawable.name.text = "Čeština";
					break;
				case "Chinese":
					drawable.name.text = "中文";
					break;
				case "Arabic":
					drawable.name.text = "اللغة العربية";
					break;

				default:
					// A language not listed here shows its system name unchanged.
					drawable.name.text = language;
					break;
				}

			}
			else
			{
				Debug.LogError("Failed to get SettingsLanguageDrawable Item");
			}
		}
		// This runs after the loop; the clones were activated one by one, so they stay visible
		// while the template is hidden.
		LanguageItem.gameObject.SetActive(false);
	}
}
