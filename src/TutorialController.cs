using System.Linq;
using UnityEngine;

/// <summary>
/// Present only in the tutorial battle: gives the player the fixed tutorial ships, fitted with
/// their default weapons. Mission1_1 runs the steps.
/// </summary>
public class TutorialController : MonoBehaviour
{
    /// <summary>Null outside the tutorial battle.</summary>
    public static TutorialController Instance { get; private set; }

    /// <summary>The ship of each slot of the tutorial.</summary>
    public InventoryItem[] ships;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// The tutorial ship of the slot with the weapons the shop fits to it by default.
    /// </summary>
    public InventoryInfoItem createPlayerShip(int slot)
    {
        var ship = ships[slot];
        var shipInfo = new InventoryInfoItem(ship, 1, 1, null);
        var shopItem = ShopManager.Instance.ships.FirstOrDefault(s => s.item == ship);
        if (shopItem != null)
        {
            foreach (var weapon in shopItem.GetDefaultItems())
            {
                var weaponInfo = new InventoryInfoItem(weapon.item, 1, 1, shipInfo);
                weaponInfo.isUsed = true;
                weaponInfo.slot = (int)weapon.slot;
                shipInfo.containsItems.Add(weaponInfo);
            }
        }
        return shipInfo;
    }
}
