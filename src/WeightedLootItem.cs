using UnityEngine;

/// <summary>
/// Loot of an item for a ship (a camouflage, flag, horn, signal flag…), fitted to the current ship's
/// items as a bought one is.
/// </summary>
public class WeightedLootItem : WeightedLootBase
{
    public InventoryItem item;
    public int count = 1;

    public override bool ShowAsSpecial()
    {
        return true;
    }

    public override Sprite GetIcon()
    {
        return item.GetIcon();
    }

    public override string GetDescription()
    {
        return item.DisplayName;
    }

    public override string GetName()
    {
        return item.DisplayName;
    }

    public override WeightedLootResultElement CreateElement()
    {
        var element = base.CreateElement();
        element.amount = count;
        return element;
    }

    public override void GiveReward(int amount)
    {
        var inventory = SingletonObject<InventoryManager>.Instance;
        inventory.AddItemToShip(inventory.GetCurrentShip(), item, amount, amount);
    }
}
