/*
 * Demonstrates each kind of MessageBoxManager dialog: info, yes/no requests with and without a
 * cost, one- and two-currency rewards, and a validated nickname input. The dialog callbacks only
 * log, except in the nickname window, where CheckNewNickanem stores the trimmed name in
 * tmpNickName and the confirm callback applies it through SetNewNickname, which updates both
 * nickName and nameText.
 */
using UnityEngine;
using QuickPool;
using UnityEngine.UI;

public class MessageBoxExample : MonoBehaviour
{
    public Text nameText;
    public string nickName = "RandomPlayerNickname";
    private string tmpNickName = string.Empty;

    void Start()
    {
        // Shows the inspector-set nickname in nameText as soon as the object starts.
        SetNewNickname(nickName);
    }

    public void ShowInfo()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowMessageInfo("Test info", "Test test test test test test test",
            () =>
            {
                Debug.LogError("Test action");
            }, "common/OK");
    }

    public void ShowRequest()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage("Test info", "Test test test test test test ???",
           () =>
           {
               Debug.LogError("Yes action");
           },
           () =>
           {
               Debug.LogError("No action");
           }, "common/OK", "common/CANCEL", null);
    }

    public void ShowRequstAndCost()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage("Test cost info", "Test test test test test test ???",
           () =>
           {
               Debug.LogError("Yes action");
           },
           () =>
           {
               Debug.LogError("No action");
           }, "OK", "NO", new CurrencyCost(CurrencyType.Soft, 133));
    }

    public void ShowCurrencyRewardOne()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward("common/Reward", new CurrencyCost[] {new CurrencyCost(CurrencyType.Soft, 100)},
            () =>
            {
                Debug.LogError("Add currences - soft");
            }, "common/OK");
    }

    public void ShowCurrencyRewardTwo()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward("common/Reward", new CurrencyCost[] { new CurrencyCost(CurrencyType.Soft, 100), new CurrencyCost(CurrencyType.Hard, 33) },
           () =>
           {
               Debug.LogError("Add currences - soft, hard");
           }, "common/OK");
    }

    public void ShowEditNickaname()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowInputFieldWindow("Edit nickame", "Please enter your nickname:", "Your new name..",
            (result) =>
            {
                // The result argument is not used; tmpNickName holds the name from the last
                // successful CheckNewNickanem call.
                SetNewNickname(tmpNickName);
            },
            null,
            CheckNewNickanem, "OK", "NO", new CurrencyCost(CurrencyType.Soft, 100));
    }

    public bool CheckNewNickanem(string newNickname, out string error)
    {
        // Length is checked after trimming, 3 to 10 inclusive: "  ab  " becomes "ab" (2) and
        // fails, while " Player " becomes "Player" (6), passes and is stored without the spaces.
        var checkText = newNickname.Trim();
        if(checkText.Length < 3 || checkText.Length > 10)
        {
            error = "Nickname suck";
            return false;
        }

        tmpNickName = checkText;
        error = string.Empty;
        return true;
    }

    public void SetNewNickname(string nickname)
    {
        nickName = nickname;
        nameText.UpdateText(nickname);
    }
}
