using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fire button of one weapon slot: pressing it fires the slot (or makes it the aiming mode first),
/// the fill shows the reload of the slot's quickest weapon, or the time left of an active ability.
/// </summary>
public class ShootButton : MonoBehaviour
{
    public int slot;
    public Button button;
    public Image icon;
    public Image reloadFill;

    private BaseEquipmentController equipmentController;

    private void Awake()
    {
        if (button == null)
            button = GetComponent<Button>();
        button.onClick.AddListener(Shoot);
    }

    /// <summary>
    /// Ties the button to the local player's weapons after a spawn; a ship without this slot hides
    /// it.
    /// </summary>
    public void Init(BaseEquipmentController controller)
    {
        equipmentController = controller;
        var weaponSlot = GetSlot();
        gameObject.SwitchActive(weaponSlot != null);
        if (weaponSlot != null && icon != null)
        {
            var weapon = weaponSlot.inventoryItem;
            icon.sprite = weapon.pictogram != null ? weapon.pictogram : weapon.Icon;
        }
    }

    public void Shoot()
    {
        if (equipmentController != null)
            equipmentController.Shoot(slot);
    }

    private WeaponEquipmentSlot GetSlot()
    {
        var controller = equipmentController as EquipmentController;
        if (controller == null || slot >= controller.slots.Length)
            return null;
        var weaponSlot = controller.slots[slot];
        return weaponSlot != null && weaponSlot.inventoryItem != null ? weaponSlot : null;
    }

    private void Update()
    {
        var weaponSlot = GetSlot();
        if (weaponSlot == null || reloadFill == null)
            return;

        float fill = 0f;
        foreach (var weapon in weaponSlot.weapons)
        {
            if (weapon == null)
                continue;
            var ability = weapon as Ability;
            if (ability != null && ability.active)
            {
                fill = ability.ActiveState;
                break;
            }
            fill = Mathf.Max(fill, weapon.ReloadingState);
        }
        reloadFill.fillAmount = fill;
    }
}
