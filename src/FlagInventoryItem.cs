using System.Linq;
using UnityEngine;

/// <summary>
/// A flag or signal flag hoisted on the ship; each gives stat bonuses while it is fitted.
/// </summary>
public class FlagInventoryItem : InventoryItem
{
    /// <summary>The model spawned on the ship's flag or signal mount points.</summary>
    [Space(10)]
    public GameObject flagGO;

    /// <summary>Bonuses in percent, e.g. 5 is +5%.</summary>
    public СharacteristicsInfo[] values = new СharacteristicsInfo[0];

    /// <summary>
    /// The bonus for type as a fraction, as UpgradeItem.GetValue gives it: 5% twice gives 0.1. A
    /// type the flag does not list gives 0.
    /// </summary>
    public float GetValue(CharacteristicsEnum type, int count)
    {
        var info = values.FirstOrDefault(v => v.type == type);
        return info != null ? info.value / 100f * count : 0f;
    }
}
