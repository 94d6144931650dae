/*
 * Holds the UI parts of a buy button and the ability and cost it stands for.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffBuyButton : MonoBehaviour
{
	public Button buyButton;
	public Text title;
	public Image icon;
	public CurrencyDrawable currencyDrawable;

	public Ability ability { get; set; }
	public CurrencyCost cost { get; set; }
}
