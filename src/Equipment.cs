using UnityEngine;

/// <summary>
/// An item fitted to a ship (guns, torpedoes, abilities). This part holds what the shop and the
/// inventory read; the mount and aiming members used in battle live in the other part.
/// </summary>
public partial class Equipment : InventoryItem
{
    /// <summary>Kind of equipment; mount points accept only their allowed kinds.</summary>
    public EquipmentTypes equipmentType;

    /// <summary>Small icon on the ability and buff buttons.</summary>
    public Sprite pictogram;
}
