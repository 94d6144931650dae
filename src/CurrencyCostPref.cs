using UnityEngine;

/// <summary>
/// The price set on a prefab, such as a battle buff's.
/// </summary>
public class CurrencyCostPref : MonoBehaviour
{
    public CurrencyCost cost;
}
