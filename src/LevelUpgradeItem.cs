/*
 * Upgrade item with per-level requirements set in the inspector (experience, subsystem and special
 * levels, cost), checked against experience values to detect level-ups.
 */
using UnityEngine;

public class LevelUpgradeItem : UpgradeItem
{
	[Space(10)]
	public UpgradeLevelRequirements[] levels;

	[System.Serializable]
	public class UpgradeLevelRequirements
	{
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt exp;
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt subsystemLevel;
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt specialLevel;
		public CurrencyCost cost = new CurrencyCost(CurrencyType.Soft, 0);
	}

	/// <summary>
	/// True if any level threshold falls in [currentExp, nextExp). For example, threshold 100 is a
	/// level-up from 90 to 120 but not from 120 to 150.
	/// </summary>
	public bool IsLevelUp(int currentExp, int nextExp)
	{
		foreach (UpgradeLevelRequirements lvl  in levels)
		{
			if(lvl.exp >= currentExp && lvl.exp < nextExp)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts a passed level i only when no upgrade item is given or that item's count equals i.
	/// </summary>
	public bool IsLevelUp(int currentExp, InventoryInfoItem upgradeItem)
	{
		for (int i = 0; i < levels.Length; i++)
		{
			if(levels[i].exp < currentExp)
			{
				if(upgradeItem == null || upgradeItem.count == i)
				{
					return true;
				}
			}
		}
		return false;
	}
}
