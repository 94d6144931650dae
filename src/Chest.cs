using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public enum ChestType
{
    Simple,
    Epic,
    Legendary
}

/// <summary>
/// A chest of the shop: a Simple chest costs soft currency, Epic and Legendary cost hard; opening
/// it drops from its loot table.
/// </summary>
public class Chest : MonoBehaviour
{
    public ChestType chestType;
    public ObscuredInt SoftCost;
    public ObscuredInt HardCost;
    public WeightedLootTable LootTable;
}
