/*
 * Serializable entry pairing a UI object with the HUD modes that show it.
 */
using UnityEngine;

[System.Serializable]
public class HudObject {

    public GameObject uiObject;
	public BattleHudTypeEnum[] availableTypes;
}
