/*
 * Serializable pair of a ship class and its icon, read by HudManager.
 */
using UnityEngine;

[System.Serializable]
public class ShipTypeIcon {

    public ShipClassEnum type;
    public Sprite icon;
}
