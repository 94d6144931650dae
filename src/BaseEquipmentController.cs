using Bralavik;
using UnityEngine;

/// <summary>
/// The weapons side of a network avatar: who owns it, which ship it fitted, and firing.
/// EquipmentController does the work.
/// </summary>
public abstract class BaseEquipmentController : RecoveryClass
{
    /// <summary>
    /// The player whose weapons these are.
    /// </summary>
    public BaseNetworkPlayer currentNetworkPlayer { get; protected set; }

    /// <summary>
    /// Inventory record of the spawned ship; null for a ship built from the shop.
    /// </summary>
    public InventoryInfoItem currentShipItemInfo { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Fires the current main mode, as the fire button does.
    /// </summary>
    public void Shoot()
    {
        var controller = this as EquipmentController;
        if (controller != null && controller.CurrentMainMode != null)
            Shoot(controller.CurrentMainMode.id);
    }

    public virtual void Shoot(int slot)
    {
    }

    /// <summary>
    /// Sends a weapon's shot to every client.
    /// </summary>
    public virtual void NetworkLaunch(Weapon weapon, Quaternion rotation, float angle, float maxDispersion)
    {
    }
}
