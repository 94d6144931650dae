/*
 * While the main menu is shown, refreshes the premium badge every frame: it shows the time left
 * when premium is active, and a localized upper-case "get" label otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;

public class MainMenuViewer : MonoBehaviour
{
	public GameObject mainMenuObject;

	[Header("Premium info")]
	public PanelManager shopPanelManager;
	public GameObject premiumInfo;
	public Text premiumLeftText;
	public CanvasGroup premiumCanvasGroup;
	public Vector2 alphaSettings;

	protected virtual void Update()
	{
		if (!mainMenuObject.activeSelf)
			return;

		if (SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
			premiumLeftText.UpdateText(SingletonObject<CurrencyManager>.Instance.PremiumLeft.GetStringLeft());
		else
			premiumLeftText.UpdateText(ScriptLocalization.Get("common/GET").ToUpper());

		// alphaSettings.x is the group's alpha without premium, and y is its alpha with premium.
		premiumCanvasGroup.UpdateAlpha(SingletonObject<CurrencyManager>.Instance.PremiumIsActive ? alphaSettings.y : alphaSettings.x);
	}

}
