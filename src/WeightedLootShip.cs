/*
 * GiveReward goes through the InventoryManager and ShopManager singletons. The ship is added
 * first, then the shop's entry for the same item supplies the default items, each fitted and
 * marked as used.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Loot of a ship, given with its stock fit-out as a bought ship is. A ship already owned gives nothing more.
/// </summary>
public class WeightedLootShip : WeightedLootBase
{
    public ShipInventoryItem ship;

    public override bool ShowAsSpecial()
    {
        return true;
    }

    public override Sprite GetIcon()
    {
        return ship.GetIcon();
    }

    public override string GetDescription()
    {
        return ship.DisplayName;
    }

    public override string GetName()
    {
        return ship.DisplayName;
    }

    public override void GiveReward(int amount)
    {
        var inventory = SingletonObject<InventoryManager>.Instance;
        if (inventory.HasItem(ship))
        {
            return;
        }
        inventory.AddPlayerItem(ship, 1);
        // The shop entry is matched by item reference; a ship with no shop entry is given with
        // nothing fitted.
        var shopShip = SingletonObject<ShopManager>.Instance.ships.FirstOrDefault(x => x != null && x.item == ship);
        if (shopShip != null)
        {
            foreach (var itemInShip in shopShip.GetDefaultItems())
            {
                var fittedItem = inventory.AddItemToShip(ship, itemInShip.item, 1);
                fittedItem.isUsed = true;
                // Only weapons take the shop's slot; other fitted items keep the slot they were
                // given.
                if (itemInShip.item is Weapon)
                {
                    fittedItem.Slot = itemInShip.slot;
                }
            }
        }
    }
}
