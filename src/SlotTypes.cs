/// <summary>
/// Weapon slot of a ship; the ints are the loop indices of the artillery tabs and are saved in
/// InventoryInfoItem.slot.
/// </summary>
public enum SlotTypes
{
    first = 0,
    second = 1,
    third = 2,
}
