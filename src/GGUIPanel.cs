/*
 * Shows the local player's GG level and a button to buy the next level with hard currency, up to
 * three. The button state is refreshed on enable, after a purchase and whenever hard currency
 * changes, and ClickGG repeats the same checks before spending.
 */
using UnityEngine;
using UnityEngine.UI;

public class GGUIPanel : MonoBehaviour
{
    public Image slotBase;
    public Sprite[] levelImages;
    public GameObject ggIcon;
    public Button BuyButton;
    public CurrencyDrawable GGPrice;

    // Use this for initialization
    void Start()
    {
        CurrencyManager.Instance.eventCurrencyValueChange += OnChangeCurrency;
    }

    private void OnEnable()
    {
        var localPlayer = NetworkManager.Instance.LocalPlayer;
        // levelImages is indexed by GGcount, which runs from 0 to 3 here, so it needs at least
        // four sprites.
        slotBase.sprite = levelImages[localPlayer.GGcount];
        UpdateGGButton();
    }

    public void UpdateGGButton()
    {
        GGPrice.Draw(CurrencyType.Hard, (int)ShopManager.Instance.priceGGHard);

        // Three GG is the cap; the button is disabled while either condition fails.
        if (NetworkManager.Instance.LocalPlayer.GGcount >= 3 || !CurrencyManager.Instance.HaveMoneyForCost(CurrencyType.Hard, (int)ShopManager.Instance.priceGGHard))
        {
            BuyButton.interactable = false;
            GGPrice.Fade();
        }
        else
        {
            BuyButton.interactable = true;
            GGPrice.FadeOut();
        }
    }

    public void ClickGG()
    {
        var localPlayer = NetworkManager.Instance.LocalPlayer;

        // Rechecked here so a click on a button that is still interactable cannot spend past the
        // cap or without enough funds.
        if (localPlayer.GGcount >= 3 || !CurrencyManager.Instance.HaveMoneyForCost(CurrencyType.Hard, (int)ShopManager.Instance.priceGGHard))
        {
            return;
        }

        CurrencyManager.Instance.SpendCurrencyValue(CurrencyType.Hard, (int)ShopManager.Instance.priceGGHard);
        localPlayer.GGcount++;
        // Uses the incremented count: going from 1 to 2 shows levelImages[2].
        slotBase.sprite = levelImages[localPlayer.GGcount];
        iTween.PunchScale(ggIcon, new Vector3(1, 1), 1f);
        localPlayer.AddGGCount();
        UpdateGGButton();

        AnalyticsHelper.AddEvent("BuyGG", "count", localPlayer.GGcount);

    }

    private void OnChangeCurrency(CurrencyType type, int value)
    {
        if (type == CurrencyType.Hard)
        {
            UpdateGGButton();
        }
    }
    private void OnDestroy()
    {
        CurrencyManager.Instance.eventCurrencyValueChange -= OnChangeCurrency;
    }
}
