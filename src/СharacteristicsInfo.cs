using System;

/// <summary>
/// One stat value of an item; isMultiplier marks a value meant as a percentage bonus.
/// </summary>
[Serializable]
public class СharacteristicsInfo
{
    public CharacteristicsEnum type;
    public int value;
    public bool isMultiplier;

    public СharacteristicsInfo()
    {
    }

    public СharacteristicsInfo(CharacteristicsEnum type, int value, bool isMultiplier = false)
    {
        this.type = type;
        this.value = value;
        this.isMultiplier = isMultiplier;
    }
}

/// <summary>
/// An item with base stats whose values grow with the player's upgrades (ships and weapons).
/// </summary>
public interface IСharacteristicsItem
{
    СharacteristicsInfo[] BaseСharacteristics { get; }

    float GetValueСharacteristics(CharacteristicsEnum type, InventoryInfoItem itemInfo = null, UpgradeItem upgrade = null, int levelDelta = 0);
}
