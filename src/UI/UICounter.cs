using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge with a count (rewards waiting to be claimed): shown with the number, hidden at zero.
/// </summary>
public class UICounter : MonoBehaviour
{
    public Text counterText;

    public void SetCounter(int count)
    {
        gameObject.SwitchActive(count > 0);
        if (counterText) counterText.UpdateText(count.ToString());
    }
}
