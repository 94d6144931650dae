/*
 * Drives one shared dialog window that switches between a plain message, a currency-reward list
 * and a text-input layout, each a child object matched by type. Each Show method fills captions,
 * sets up the OK and No buttons through SetButtonSettings, stores their callbacks in fields, and
 * ends in SetWindowObject. SetWindowObject activates the window, checks prices, picks the layout
 * and spaces the visible buttons. The public OkButton, NoButton and CloseButton handlers close the
 * window, then run the stored callback once through ExecuteAction. Awake must run before any Show
 * call, since it caches the input field, reward slots and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using System.Linq;

/// <summary>
/// Pairs a layout object with a message type; SetWindowObject shows each entry whose type matches
/// and hides all others.
/// </summary>
[Serializable]
public class MessageBoxObject
{
    public MessageBoxTypeEnum type;
    public GameObject gameObject;
}

/// <summary>
/// Класс для управления диалоговым окном, содержит разные типы окон и методы для их вызова и закрытия.
/// </summary>
public class MessageBoxManager : SingletonObject<MessageBoxManager>
{
    /// <summary>
    /// Текст заголовка окна.
    /// </summary>
    [Header("Text settings")]
    public Text captionText;
    /// <summary>
    /// Текст основного сообщения в окне.
    /// </summary>
    public Text messageInfoText;
    /// <summary>
    /// Текст с информацией рядом с полем ввода.
    /// </summary>
    public Text editTextInfo;
    /// <summary>
    /// Текст на кнопке согласия.
    /// </summary>
    public Text okButtonText;
    /// <summary>
    /// Текст на кнопке отказа.
    /// </summary>
    public Text noButtonText;

    /// <summary>
    /// cost shows a single price, while doublePricePanel with doubleCost1 and doubleCost2 shows
    /// two; SetWindowObject picks between them.
    /// </summary>
    [Header("Price info")]
    public CurrencyDrawable cost;
    public GameObject doublePricePanel;

    public CurrencyDrawable doubleCost1;
    public CurrencyDrawable doubleCost2;

    [Header("Window settings")]
    /// <summary>
    /// Объект окна сообщения.
    /// </summary>
    public GameObject mainMessageBoxObject;
    /// <summary>
    /// Грид лайзаут для кнопок.
    /// </summary>
    public GridLayoutGroup buttonsGrid;

    public MessageBoxObject[] messageBoxObjects;

    /// <summary>
    /// Filled in Awake from the CurrencyReward layout's children, inactive ones included;
    /// ShowCurrencyReward fills these slots in order.
    /// </summary>
    CurrencyDrawable[] currencyDrawables;
    /// <summary>
    /// Found in Awake under the InputField layout; placeHolder is its child named Placeholder,
    /// which also shows the rejection text from checkInput.
    /// </summary>
    InputField inputField;
    Text placeHolder;

    /// <summary>
    /// Callback для окна с полем ввода.
    /// </summary>
    Action<string> okEditAction;
    /// <summary>
    /// Callback для кнопки Ok.
    /// </summary>
    Action okAction;
    /// <summary>
    /// Callback для кнопки No.
    /// </summary>
    Action noAction;

    /// <summary>
    /// Found in Awake as the parents of okButtonText and noButtonText; whether those parents are
    /// active decides which buttons show.
    /// </summary>
    Button okButton;
    Button noButton;

    /// <summary>
    /// Кэшированный callback для проверки введенного текста.
    /// </summary>
    CheckInput checkInput;

    /// <summary>
    /// Set by SetWindowObject and read by OkButton and CloseButton to choose the callback and the
    /// sound.
    /// </summary>
    MessageBoxTypeEnum currentMessageType;

    /// <summary>
    /// Вернет true если окно сообщений активно в данный момент.
    /// </summary>
    public bool MessageBoxIsActive
    {
        get
        {
            return mainMessageBoxObject.gameObject.activeSelf;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Null when no InputField layout is listed; the input-field window relies on both fields
        // found here.
        MessageBoxObject field = messageBoxObjects.FirstOrDefault(m => m.type == MessageBoxTypeEnum.InputField);
        if (field != null)
        {
            inputField = field.gameObject.GetComponentInChildren<InputField>(true);
            placeHolder = inputField.transform.Find("Placeholder").GetComponent<Text>();
        }

        MessageBoxObject rewards = messageBoxObjects.FirstOrDefault(m => m.type == MessageBoxTypeEnum.CurrencyReward);
        if (rewards != null)
        {
            currencyDrawables = rewards.gameObject.GetComponentsInChildren<CurrencyDrawable>(true);
        }

        // Each label's direct parent is taken to carry its Button.
        okButton = okButtonText.transform.parent.GetComponent<Button>();
        noButton = noButtonText.transform.parent.GetComponent<Button>();
    }

    /// <summary>
    /// Returns true to accept the text; on false, result is shown as the placeholder and the window
    /// stays open.
    /// </summary>
    public delegate bool CheckInput(string text, out string result);

    public void ShowMessageInfo(string caption, string message, Action okAction, string okButtonTerm = "common/OK")
    {
        // The null no-action becomes CloseWindow in noAction; because the No button is then
        // hidden, CloseButton falls through to okAction.
        ShowRequestMessage(caption, message, okAction, null, okButtonTerm, "common/CANCEL", null);
        // Runs after ShowRequestMessage so the one-button layout overrides the cancel button it
        // enabled; the window is then laid out again for the one button.
        noButtonText.transform.parent.gameObject.SwitchActive(false);
        SetWindowObject(MessageBoxTypeEnum.Message, null);
    }

    public void ShowRequestMessage(string caption, string message, Action okAction, Action noAction, CurrencyCost cost, string okButtonTerm = "common/OK", string noButtonTerm = "common/CANCEL")
    {
        ShowRequestMessage(caption, message, okAction, noAction, okButtonTerm, noButtonTerm, cost);
    }

    public void ShowRequestMessage(string caption, string message, Action okAction, Action noAction, string okButtonTerm = "common/OK", string noButtonTerm = "common/CANCEL", CurrencyCost cost = null)
    {
        captionText.text = caption;
        messageInfoText.text = message;

        // A null okAction hides the OK button; otherwise its caption is localized from
        // okButtonTerm and upper-cased.
        SetButtonSettings(okButtonText, okAction, out this.okAction, okButtonTerm);
        // With no noAction the No button still shows and only closes the window; NoButton closes
        // it before CloseWindow runs again.
        SetButtonSettings(noButtonText, noAction == null ? CloseWindow : noAction, out this.noAction, noButtonTerm);

        SetWindowObject(MessageBoxTypeEnum.Message, cost);
    }

    public void ShowDoublePriceRequestMessage(string caption, string message, Action okAction, Action noAction, CurrencyCost cost1, CurrencyCost cost2, string okButtonTerm = "common/OK", string noButtonTerm = "common/CANCEL")
    {
        captionText.text = caption;
        messageInfoText.text = message;

        SetButtonSettings(okButtonText, okAction, out this.okAction, okButtonTerm);
        SetButtonSettings(noButtonText, noAction == null ? CloseWindow : noAction, out this.noAction, noButtonTerm);

        // Both prices feed the OK check; see the Hard-currency case in SetWindowObject.
        SetWindowObject(MessageBoxTypeEnum.Message, cost1, cost2);
    }

    public void ShowCurrencyReward(CurrencyCost reward, Action okAction = null, string okButtonTerm = "common/OK")
    {
        ShowCurrencyReward(ScriptLocalization.Get("common/Reward"), new CurrencyCost[] { reward }, okAction, okButtonTerm);
    }

    public void ShowCurrencyReward(string caption, CurrencyCost reward, Action okAction = null, string okButtonTerm = "common/OK")
    {
        ShowCurrencyReward(caption, new CurrencyCost[] { reward }, okAction, okButtonTerm);
    }

    public void ShowCurrencyReward(CurrencyCost[] rewards, Action okAction = null, string okButtonTerm = "common/OK")
    {
        ShowCurrencyReward(ScriptLocalization.Get("common/Reward"), rewards, okAction, okButtonTerm);
    }

    public void ShowCurrencyReward(string caption, CurrencyCost[] rewards, Action okAction = null, string okButtonTerm = "common/OK")
    {
        // Null rewards log an error and leave the window untouched; an empty array shows the
        // layout with every slot hidden.
        if (rewards == null)
        {
            Debug.LogError("Error. Rewards = Null. Return");
            return;
        }

        captionText.text = caption.ToUpper();

        // A null okAction becomes CloseWindow, so a reward window always shows OK; the No button
        // is hidden.
        SetButtonSettings(okButtonText, okAction == null ? CloseWindow : okAction, out this.okAction, okButtonTerm);
        noButtonText.transform.parent.gameObject.SwitchActive(false);

        // Slots past the reward count are hidden, and rewards past the slot count are not shown;
        // for example, 3 slots and 2 rewards draw two slots and hide the third.
        for (int i = 0; i < currencyDrawables.Length; i++)
        {
            if (i < rewards.Length)
            {
                currencyDrawables[i].gameObject.SwitchActive(true);
                currencyDrawables[i].Draw(rewards[i]);
            }
            else
            {
                currencyDrawables[i].gameObject.SwitchActive(false);
            }
        }
        
        SetWindowObject(MessageBoxTypeEnum.CurrencyReward, null);
    }

    public void ShowInputFieldWindow(string caption, string infoText, string placeHolderText, Action<string> okAction, Action noAction, CheckInput checkAction, string okButtonTerm = "common/OK", string noButtonTerm = "common/CANCEL", CurrencyCost cost = null)
    {
        captionText.text = caption;
        editTextInfo.text = infoText;
        placeHolder.text = placeHolderText;
        inputField.text = string.Empty;

        okEditAction = okAction;

        this.okAction = null;
        // OK gets CloseWindow only so the button is shown; on this layout OkButton hands the text
        // to okEditAction and never runs okAction.
        SetButtonSettings(okButtonText, CloseWindow, out this.okAction, okButtonTerm);
        SetButtonSettings(noButtonText, noAction == null ? CloseWindow : noAction, out this.noAction, noButtonTerm);
        checkInput = checkAction;
        SetWindowObject(MessageBoxTypeEnum.InputField, cost);
    }

    /// <summary>
    /// Stores the callback through the out parameter. The button's parent shows with the localized,
    /// upper-cased term only when the callback is non-null.
    /// </summary>
    void SetButtonSettings(Text text, Action action, out Action resAction, string term)
    {
        resAction = action;
        if (action != null)
        {
            text.text = ScriptLocalization.Get(term).ToUpper();
            text.transform.parent.gameObject.SwitchActive(true);
        }
        else
        {
            text.transform.parent.gameObject.SwitchActive(false);
        }
    }

    /// <summary>
    /// Shared last step of every Show method: records the type, shows the window above its
    /// siblings, sets whether OK is clickable from the prices, chooses the price panel and layout,
    /// and spaces the buttons.
    /// </summary>
    void SetWindowObject(MessageBoxTypeEnum type, CurrencyCost cost, CurrencyCost cost2 = null)
    {
        currentMessageType = type;

        mainMessageBoxObject.SwitchActive(true);
        mainMessageBoxObject.transform.SetAsLastSibling();

        bool enable = true;
        if (cost != null)
        {
            // A first price the player cannot pay makes OK non-interactable.
            enable = enable && SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(cost);
            this.cost.Draw(cost);

            if (doubleCost1)
            {
                // doubleCost1 is drawn whenever a first price exists, but it is visible only
                // inside doublePricePanel.
                doubleCost1.Draw(cost);
            }
        }

        if (cost2 != null)
        {
            enable = enable && SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(cost2);

            if (cost2.type == CurrencyType.Hard)
            {
                // Example: cost1 is affordable but cost2, of Hard type, is not, so enable is
                // false. OK is rewired to OpenBuyHard and then forced clickable. Because enable
                // combines both checks, an unaffordable first price also triggers this.
                if (!enable)
                {
                    okAction = () => {
                        SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyHard();
                    };
                }
                enable = true;
            }

            if (doubleCost2)
            {
                doubleCost2.Draw(cost2);
            }
        }

        okButton.interactable = enable;
        
        if (doublePricePanel)
        {
            doublePricePanel.gameObject.SwitchActive(cost2 != null);
        }

        // The single price shows only when there is no second price; with cost2, the double panel
        // takes its place.
        this.cost.gameObject.SwitchActive(cost != null && cost2 == null);

        foreach (var m in messageBoxObjects)
        {
            m.gameObject.SwitchActive(m.type == type);
        }

        // Counts visible children of the grid. For example, with two button children, both shown
        // gives spacing 10 and one hidden gives 30.
        int cnt = 0;
        foreach (Transform tr in buttonsGrid.transform)
        {
            if (tr.gameObject.activeSelf)
            {
                cnt++;
            }
        }

        buttonsGrid.spacing = new Vector2(cnt == buttonsGrid.transform.childCount ? 10 : 30, 0);
    }

    void CloseWindow()
    {
        mainMessageBoxObject.SwitchActive(false);
    }

    public void OkButton()
    {
        if (currentMessageType == MessageBoxTypeEnum.InputField)
        {
            string res = string.Empty;
            // Rejected text is cleared and the reason shown in the placeholder; returning here
            // keeps the window open for another try.
            if (!checkInput(inputField.text, out res))
            {
                inputField.text = string.Empty;
                placeHolder.text = res;
                return;
            }
        } else if (currentMessageType == MessageBoxTypeEnum.Message || currentMessageType == MessageBoxTypeEnum.CurrencyReward)
        {
            // Only message and reward windows play the close sound on OK.
            SingletonObject<SoundManager>.Instance.PlayOneSound(closeButton);
        }

        // The window closes before the callback runs, so a callback can open a new box that stays
        // visible.
        CloseWindow();

        if (currentMessageType == MessageBoxTypeEnum.InputField)
        {
            // okEditAction is not cleared. It reads the field after the window closes, and the
            // field still holds the accepted text.
            okEditAction(inputField.text);
        } else
        {
            ExecuteAction(ref okAction);
        }
    }

    public void NoButton()
    {
        CloseWindow();
        // Same order as OK: close first, then run and clear noAction.
        ExecuteAction(ref noAction);
    }

    /// <summary>
    /// Кнопка закрытия диалогового окна, вызывается отказ по умолчанию.
    /// </summary>
    public void CloseButton()
    {
        CloseWindow();
        // Reward windows confirm on close. Otherwise closing acts as No when the No button is
        // shown, and as OK when only OK is shown, as with ShowMessageInfo.
        if (currentMessageType == MessageBoxTypeEnum.CurrencyReward)
        {
            ExecuteAction(ref okAction);
        } else if (noButtonText.transform.parent.gameObject.GetActive())
        {
            ExecuteAction(ref noAction);
        } else
        {
            ExecuteAction(ref okAction);
        }
    }

    void ExecuteAction(ref Action action)
    {
        if (action != null)
        {
            Action run = action;
            // Cleared before running so a callback cannot fire twice for one window, and a box the
            // callback opens keeps its own callbacks.
            action = null;
            run();
        }
    }

    /// <summary>
    /// Played by OkButton for message and reward windows.
    /// </summary>
    [Space(10)]
    public AudioClip closeButton;

    void Update()
    {
    }
}
