using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reload bar of one weapon of the selected slot: filled by the reload, coloured blocked,
/// reloading or ready with the aiming HUD's colours.
/// </summary>
public class ReloadBar : MonoBehaviour
{
    public Image fill;

    public void Draw(WeaponEquipmentSlot.WeaponState state)
    {
        fill.fillAmount = state.reloading;
        var hud = MainCannonAimingHUD.Instance;
        if (state.blocked)
            fill.color = hud.blockedColor;
        else if (state.reloading < 1f)
            fill.color = hud.reloadColor;
        else
            fill.color = hud.completeColor;
    }
}
