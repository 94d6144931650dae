/*
 * Upgrade inventory item that maps characteristics to per-count values, optionally overridden per
 * ship class, and scales them by the number installed.
 */
using UnityEngine;
using System.Linq;

public class UpgradeItem : InventoryItem
{
	[Space(10)]
	public string descriptionTerm;
	public CharacteristicsEnum[] statlistInViewer;
	public UpgradeInfo[] values;
	public UpgradeInfoSpec[] overrideValuesByType;

	[Space(10)]
	public bool degradate = true;

	public float GetValue(CharacteristicsEnum type, int count)
	{
		return GetValue(values, type, count);
	}

    private float GetValue (UpgradeInfo[] valuesArray, CharacteristicsEnum type, int count)
    {
        // The first entry of the type wins, and a missing type gives 0. With degradate, each count
        // after the first costs 3%: valuePerCount 10 and count 3 give 10 × 0.94 × 3 = 28.2.
        UpgradeInfo info = valuesArray.FirstOrDefault(u => u.type == type);
        if (info != null)
        {
            if (degradate)
                return info.valuePerCount * (1f - 0.03f * (count - 1)) * count;
            else
                return info.valuePerCount * count;
        }
        return 0;
    }

    /// <summary>
    /// Uses the first override list for the ship class and falls back to values when none matches.
    /// An override list without the type gives 0, not the base value.
    /// </summary>
    public float GetValue(ShipClassEnum shipType, CharacteristicsEnum type, int count)
    {
        if (overrideValuesByType == null || overrideValuesByType.Length == 0)
            return GetValue(type, count);

        UpgradeInfoSpec overrideValues = overrideValuesByType.FirstOrDefault(x => x.shipType == shipType);
        if (overrideValues != null)
            return GetValue(overrideValues.values, type, count);

        return GetValue(type, count);
    }

    [System.Serializable]
    public class UpgradeInfoSpec
    {
        public ShipClassEnum shipType;
        public UpgradeInfo[] values;
    }


}
