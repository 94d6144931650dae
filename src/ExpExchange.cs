/*
 * Exchange window that turns a ship's experience into free experience, paid for with hard
 * currency. OpenWindow shows a notice unless the current ship is fully upgraded. Otherwise it
 * bounds the slider by the ship's exp, and UpdateRecalculate turns the slider position into
 * amounts. ExhangeButton asks for confirmation, and AcceptExchange checks the balance and the exp
 * before moving any value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpExchange : MonoBehaviour
{
    [Header("Settings UI")]
	public GameObject ExpExchangeWindow;

	public Text hardValue;
	public Text ExpValue;
	public Text FreeExpValue;
	public Slider amountSlider;

	[Header("Exchange settings")]
	public int maxValue = 2000;
    public int minValue = 0;
	
	int hardCost;
	int Exp;
	int FreeExp;
	ShipInventoryItem currentShip;

	[Header("Sounds")]
	public AudioClip accept;
    public AudioClip wrong;

    public void UpdateRecalculate()
	{
		// The slider's 0 to 1 range maps linearly onto minValue..maxValue. With minValue 0,
		// maxValue 2000 and a slider value of 0.25, Exp is 500.
		Exp = (int)Mathf.Round((maxValue - minValue) * amountSlider.value) + minValue;
		FreeExp = Exp;
		// The hard price rounds up, so with a positive factor any positive Exp costs at least one
		// unit.
		hardCost = Mathf.CeilToInt(Exp * SingletonObject<CurrencyManager>.Instance.freeExpHardExchangeFactor);
        ExpValue.UpdateText((Exp).ToString());
        FreeExpValue.UpdateText((FreeExp).ToString());
        hardValue.UpdateText((hardCost).ToString());
	}

    public void ExhangeButton()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(I2.Loc.ScriptLocalization.Get("common/WARNING"),
            I2.Loc.ScriptLocalization.Get("common/BUY_ITEM_REQUEST"), () =>
            {
                AcceptExchange();
            }, () =>
            {
              
            }, "common/OK", "common/CANCEL", new CurrencyCost(CurrencyType.Hard, hardCost));
    }

    private void AcceptExchange()
    {
        // hardCost and Exp come from the last UpdateRecalculate call.
        if(SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(CurrencyType.Hard, hardCost))
        {
            InventoryInfoItem shipInfo = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentShip);
            // The ship's exp can change between opening the window and confirming. If it no longer
            // covers Exp, the window closes without charging anything.
            if (shipInfo.exp < Exp)
            {
                CloseWindow();
                return;
            }
            shipInfo.exp -= Exp;
            SingletonObject<CurrencyManager>.Instance.SpendCurrencyValue(CurrencyType.Hard, hardCost);
            SingletonObject<CurrencyManager>.Instance.AddCurrencyValue(CurrencyType.FreeExp, FreeExp);
            SingletonObject<SoundManager>.Instance.PlayOneSound(accept); //успешный обмен
            ShipProfileViewer.Instance.OpenWindow(); //обновляем плашку шипа
            CloseWindow();
        }
        else
        {
            SingletonObject<SoundManager>.Instance.PlayOneSound(wrong, -1); // ошибка
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyHard();
            CloseWindow();
          
        }
    }

    public void OpenWindow()
    {
      

        if (ShipProfileViewer.Instance.CurrentShipHasFullUpgrade())
        {
            NeedMaxLevelInfoPanel.SetActive(false);
            currentShip = SingletonObject<InventoryManager>.Instance.GetCurrentShip();
            InventoryInfoItem currentItem = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currentShip);
            // Bounding the slider by the ship's current exp means a slider value of 1 exchanges
            // all of it.
            maxValue = currentItem.exp;
            amountSlider.value = 0; //ресетим слайдер
            UpdateRecalculate(); //пересчитываем кости
            ExpExchangeWindow.SwitchActive(true);
            ExpExchangeWindow.transform.SetAsLastSibling();
        }
        else
        {
            ExpExchangeWindow.SwitchActive(true);
            ExpExchangeWindow.transform.SetAsLastSibling();
            NeedMaxLevelInfoPanel.SetActive(true);
        }
    }

    public void CloseWindow()
    {
        ExpExchangeWindow.SwitchActive(false);
    }

    public GameObject NeedMaxLevelInfoPanel;
}
