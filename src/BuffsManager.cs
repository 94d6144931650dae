/*
 * Builds one purchase button per battle buff from the inventory, shows or hides them by the local
 * player's death count, and tracks which buffs were bought. A click runs TryBuy, which checks for
 * a duplicate and for funds, then spends the cost, adds an icon and raises a buff-used game event.
 * Bought buffs can be read as a list or as a JSON array of ids, and ResetAllBuffs clears them
 * along with every icon. Buff and debuff icons share one list and one panel, and hard-currency
 * changes disable buttons the player can no longer afford.
 */
using Bralavik;
using MiniJson;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;


public class BuffsManager : MonoBehaviour
{
    public BuffBuyButton ButtonPref;
    public GameObject BuffIconPanel;
    public GameObject BuffIconPref;
    public GameObject DotObjectPref;
    public GameObject FireDotPref;
    public GameObject SubmDotPref;

    private List<BuffBuyButton> ButtonList;
    /// <summary>
    /// Bought abilities in purchase order; TryBuy refuses an ability already in this list, so each
    /// appears at most once.
    /// </summary>
    private List<Ability> buyedBufs = new List<Ability>();
    /// <summary>
    /// Holds both buff icons and debuff icons, so ResetAllBuffs removes both kinds.
    /// </summary>
    private List<BuffIcon> BuffIconList;
    public static BuffsManager Instance;


    private void Awake()
    {
        Instance = this;

        BuffIconList = new List<BuffIcon>();
        ButtonList = new List<BuffBuyButton>();

        var i = 0;
        // The template stays hidden; each clone is switched on after it is made.
        ButtonPref.gameObject.SwitchActive(false);
        foreach (var ability in InventoryManager.Instance.battleBuffs)
        {
            // A per-iteration copy of the counter; capturing i itself would make every click
            // handler see the final count instead of its own button's index.
            var index = i;            
            var newButton = Instantiate(ButtonPref, Vector3.zero, Quaternion.identity, transform);
            newButton.gameObject.SwitchActive(true);
            newButton.ability = ability;
            ButtonList.Add(newButton);
            newButton.buyButton.SetOnClickListener(() =>
            {
                TryBuy(index);
            });
            newButton.icon.sprite = ability.pictogram;
            newButton.title.text = ability.DisplayName;
            var costPref = ability.GetComponent<CurrencyCostPref>();
            newButton.cost = costPref.cost;
            newButton.currencyDrawable.Draw(costPref.cost);
            i++;
        }

        // Called here so the buttons get their visibility and affordability as soon as they exist.
        OnEnable();

        CurrencyManager.Instance.eventCurrencyValueChange += OnChangeCurrency;
    }

    private void OnEnable()
    {
        var i = 0;
        foreach (var item in ButtonList)
        {
            // Button i shows once the player has died at least i times: button 0 is always shown,
            // button 2 only after two deaths.
            if (NetworkManager.Instance.LocalPlayer.Deaths >= i)
            {
                item.gameObject.SetActive(true);
                item.buyButton.interactable = CurrencyManager.Instance.HaveMoneyForCost(item.cost);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
            // The price is greyed whenever the button cannot be pressed.
            item.currencyDrawable.FadeSwitch(!item.buyButton.interactable);
            i++;
        }
    }

    public List<Ability> getBuffs()
    {
        return buyedBufs;
    }

    private void TryBuy(int number)
    {
        Debug.Log("TryBuy = " + number);

        var ability = ButtonList[number].ability;
        // A second click on an owned buff does nothing, not even the error sound.
        if (buyedBufs.Contains(ability))
            return;

        var cost = ButtonList[number].cost;
        if (!CurrencyManager.Instance.HaveMoneyForCost(cost))
        {
            SoundManager.Instance.PlayOneSound(SoundManager.UniversalSoundEnum.error);
            return;
        }

        SoundManager.Instance.PlayOneSound(SoundManager.UniversalSoundEnum.ok);
        // OnEnable may make this button pressable again if funds allow, and the Contains check
        // above then still blocks a repeat purchase.
        ButtonList[number].buyButton.interactable = false;

        AddBuffIcon(ability);

        buyedBufs.Add(ability);
        CurrencyManager.Instance.SpendCurrencyCost(cost);

        AnalyticsHelper.AddEvent("BuyBuff", "id", ability.id);

        GameEventManager.Instance.RaiseEvent(GameEventTypeEnum.BuffUsed, new SignalBuffUsedParams{buffId = ability.id});
    }

    public void ResetAllBuffs()
    {
        buyedBufs.Clear();
        // Iterates a copy because removing from BuffIconList while enumerating it would throw; the
        // buy buttons are left as they are.
        foreach (var icon in BuffIconList.ToArray())
        {
            BuffIconList.Remove(icon);
            Destroy(icon.gameObject);
        }
    }

    public string GetBuffInJson()
    {
        List<string> buffIds = new List<string>();
        foreach (var ability in buyedBufs)
        {
            buffIds.Add(ability.id);
        }
        // For bought ids a and b this gives a JSON array of those two strings; with nothing
        // bought, an empty array.
        var json = Json.Serialize(buffIds);
        return json;
    }

    public void AddBuffIcon(Ability ability)
    {
        var newPref = Instantiate(BuffIconPref, Vector3.zero, Quaternion.identity, BuffIconPanel.transform);
        var buffIcon = newPref.GetComponent<BuffIcon>();
        buffIcon.Init(ability);
        BuffIconList.Add(buffIcon);
    }

    public bool RemoveIcon(Ability ability)
    {
        // Only the first icon for this ability is removed, and returning right after Remove keeps
        // the foreach from continuing over the changed list; false means no icon matched.
        foreach (var icon in BuffIconList)
        {
            if (icon.ability == ability)
            {
                BuffIconList.Remove(icon);
                Destroy(icon.gameObject);
                return true;
            }
        }

        return false;
    }

    public void AddDebuffIcon(BaseNetworkPlayer.DotStatus dotstatus)
    {
        var newPref = Instantiate(BuffIconPref, Vector3.zero, Quaternion.identity, BuffIconPanel.transform);

        var buffIcon = newPref.GetComponent<BuffIcon>();

        // Statuses other than fire and submersion leave this null, and Init then receives null.
        DotItem dotItem = null;
        switch (dotstatus)
        {
            case BaseNetworkPlayer.DotStatus.fire:
                dotItem = FireDotPref.GetComponent<DotItem>();
                break;
            case BaseNetworkPlayer.DotStatus.submersion:
                dotItem = SubmDotPref.GetComponent<DotItem>();
                break;
            default:
                break;
        }

        buffIcon.Init(dotItem);
        BuffIconList.Add(buffIcon);

    }

    public bool RemoveDebuffIcon(DotItem DotItem)
    {
        // First match only, with the same early return as RemoveIcon.
        foreach (var icon in BuffIconList)
        {
            if (icon.dotItem == DotItem)
            {
                BuffIconList.Remove(icon);
                Destroy(icon.gameObject);
                Debug.Log("Removed Debuff: " + DotItem.DotType);
                return true;
            }
        }

        return false;
    }

    private void OnChangeCurrency(CurrencyType type, int value)
    {
        // Only hard-currency changes are handled, and they only disable buttons; a rise in funds
        // does not re-enable them until OnEnable runs.
        if (type == CurrencyType.Hard)
        {
            foreach (var item in ButtonList)
            {
                if (!CurrencyManager.Instance.HaveMoneyForCost(item.cost))
                {
                    item.currencyDrawable.Fade();
                    item.buyButton.interactable = false;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Pairs with the subscription made in Awake.
        CurrencyManager.Instance.eventCurrencyValueChange -= OnChangeCurrency;
    }
}
