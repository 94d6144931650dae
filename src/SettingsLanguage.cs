using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Builds one list entry per language by cloning the LanguageItem template.
/// </summary>
public class SettingsLanguage : MonoBehaviour
{
	public GameObject LanguageItem;
	public RectTransform ScrollContent;

	void Start()
	{
		foreach (string language in LocalizationManager.GetAllLanguages())
		{
			GameObject item = Instantiate(LanguageItem.gameObject, ScrollContent.transform.position, ScrollContent.transform.rotation);
			// Passing false keeps the clone's local layout values under the scroll content.
			item.transform.SetParent(ScrollContent.transform, false);
			item.gameObject.SetActive(true);
			SettingsLanguageDrawable side = item.GetComponent<SettingsLanguageDrawable>();
			
			if(side != null) 
			{
				side.gameObject.SetActive(true);
				// Only the current language starts highlighted.
				side.highlight.sprite = ((language == LocalizationManager.CurrentLanguage) ? side.selectedSprite : side.noSelectedSprite);

				// systemName keeps the manager's language name, while name.text shows the
				// language's own name.
				side.systemName = language;

				Debug.Log ("Added " + language);
				
				switch (language)
				{
				case "English":
					side.name.text = "English";
					break;
				case "Russian":
					side.name.text = "Русский";
					break;
				case "French":
					side.name.text = "Français";
					break;
				case "German":
					side.name.text = "Deutsch";
					break;
				case "Italian":
					side.name.text = "Italiano";
					break;
				case "Japanese":
					side.name.text = "日本語";
					break;
				case "Korean":
					side.name.text = "한국어";
					break;
				case "Polish":
					side.name.text = "Polski";
					break;
				case "Spanish":
					side.name.text = "Español";
					break;
				case "Turkish":
					side.name.text = "Türkçe";
					break;
				case "Thai":
					side.name.text = "ภาษาไทย";
					break;
				case "Portuguese":
					side.name.text = "Português";
					break;
				// Both Portuguese and Portugal display the same label.
				case "Portugal":
					side.name.text = "Português";
					break;
				case "Czech":
					side.name.text = "Čeština";
					break;
				case "Chinese":
					side.name.text = "中文";
					break;
				case "Arabic":
					side.name.text = "اللغة العربية";
					break;

				// Languages not listed here show their system name.
				default:
					side.name.text = language;
					break;
				}

			}
			else
			{
				Debug.LogError("Failed to get SettingsLanguageDrawable Item");
			}
		}
		// The template is hidden only after cloning, so the clones stay active.
		LanguageItem.gameObject.SetActive(false);
	}
}
