/// <summary>
/// Kind of an inventory item. The ints are saved and Camo, Horn, Flag and Signal are also the
/// Customize window's tab and panel indices.
/// </summary>
public enum ItemTypeEnum
{
    Ship = 0,
    Weapon = 1,
    Upgrade = 2,
    Camo = 3,
    Horn = 4,
    Flag = 5,
    Signal = 6,
    Port = 7,
    Gift = 8,
}

/// <summary>
/// Named item kinds compared against InventoryItem.itemType.
/// </summary>
public static class InventoryItemType
{
    /// <summary>A gift is granted with a pack and is not consumed by the store.</summary>
    public const ItemTypeEnum Gift = ItemTypeEnum.Gift;
}
