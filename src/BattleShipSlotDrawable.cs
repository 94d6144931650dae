/*
 * Draws one ship slot on the strategic map. It shows the repair label when asked, lets the slot's
 * Button be clicked only for an occupied slot that is not under repair, and disables it for a
 * premium slot; a selection is passed to StrategicMap by slot index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleShipSlotDrawable : ShipSlotDrawable
{
    public Text repairText;
    protected Button button;

    public ShipInventoryItem Ship { get; protected set; }

    public virtual void DrawShip(ShipInventoryItem ship, bool repair)
    {
        base.DrawShip(ship);
        this.Ship = ship;

        repairText.gameObject.SwitchActive(repair);

        // The Button is looked up once and cached, because both draw methods need it.
        if (button == null)
        {
            button = this.GetComponent<Button>();
        }
        button.interactable = !repair && ship != null;
    }

    public override void DrawPremium(Sprite icon, byte alpha)
    {
        base.DrawPremium(icon, alpha);

        repairText.gameObject.SwitchActive(false);

        if (button == null)
        {
            button = this.GetComponent<Button>();
        }
        button.interactable = false;
    }

    public override void Select()
    {
        SingletonObject<StrategicMap>.Instance.SelectSlot(slotIndex);
    }
}
