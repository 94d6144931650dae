/*
 * Shows one reload bar per weapon state of the local player's selected slot, plus a screen decal
 * per state when that slot is a main cannon. The listener in Start stores the slot from
 * switch-weapon events and toggles both containers. Update redraws in default and sniper HUD
 * modes. Decals are cloned in Awake from one template under the decal parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainCannonAimingHUD : SingletonObject<MainCannonAimingHUD> {

	public GameObject Aim;
	public GameObject mainCannonDecalsParent;
	public GameObject parentReloadBarsObject;

	public Color reloadColor = Color.yellow;
	public Color completeColor = Color.green;
	public Color blockedColor = Color.red;
	public Color halfReloadColor = Color.yellow;

	protected MainCannonDecal[] mainCannonDecals;
	protected ReloadBar[] bars;

	private WeaponEquipmentSlot currentSlot;

	protected override void Awake()
	{
		base.Awake();
		bars = parentReloadBarsObject.GetComponentsInChildren<ReloadBar>();
		// Capacity is fixed at ten, and UpdateDecals rejects more states than that. Awake needs
		// bars.Length to be ten or fewer.
		mainCannonDecals = new MainCannonDecal[10];
		mainCannonDecals[0] = mainCannonDecalsParent.GetComponentInChildren<MainCannonDecal>(true);
		//для одной прилетбязы хватает одной декалли, для сплешей нужно много
		for (int i = 0; i < bars.Length; i++) {
			// The first pass replaces index 0 with a clone of the template, so each used index
			// holds a clone.
			mainCannonDecals[i] = Instantiate(mainCannonDecals[0],mainCannonDecalsParent.transform);
		}
		mainCannonDecalsParent.SwitchActive(false);
	}

	protected virtual void Start ()
	{
		
		SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerSwitchWeaponMode, (par) => {

			var pars = (SignalSwitchWeaponParams)par;
			currentSlot = pars.slot;
			
			if (currentSlot == null || currentSlot.inventoryItem == null) {
				mainCannonDecalsParent.SwitchActive(false);
				parentReloadBarsObject.SwitchActive(false);
			} else {
				var equipType = currentSlot.inventoryItem.equipmentType;
				mainCannonDecalsParent.SwitchActive(equipType == EquipmentTypes.MainCannon);
				parentReloadBarsObject.SwitchActive(true);			
			}

			

		});

		for (int i = 0; i < bars.Length; i++) {
			// Moving each bar to the front in turn reverses their sibling order, leaving the last
			// bar first.
			bars [i].transform.SetAsFirstSibling ();
		}

	}

	protected virtual void Update () {

		if (HudManager.Instance.CurrentHudMode == BattleHudTypeEnum.Default || HudManager.Instance.CurrentHudMode == BattleHudTypeEnum.SniperMode) {
			UpdateDecals ();
		}

	}

	public virtual void UpdateDecals() {
		if (currentSlot == null || currentSlot.inventoryItem == null) {
			return;
		}

		var states = currentSlot.GetStates();
		// This guard covers only the decal array; states past bars.Length get no bar or decal.
		if (states.Count > mainCannonDecals.Length) {
			Debug.LogError("Not enought cannon decals!");
			return;
		}

		for (var i = 0; i < bars.Length; i++) {
			bars[i].gameObject.SwitchActive(i < states.Count);
			// A decal is visible only for an active state while a main cannon is selected.
			mainCannonDecals[i].gameObject.SwitchActive(i < states.Count && MainCanonIsSelected());
			if (i < states.Count) {
				if (MainCanonIsSelected()) {
					mainCannonDecals[i].Draw(states[i]);
				}

				bars[i].Draw(states[i]);
			}
		}
	}

	/// <summary>
	/// Relies on the caller having already checked that currentSlot and its item are non-null.
	/// </summary>
	private bool MainCanonIsSelected() {
		return currentSlot.inventoryItem.equipmentType == EquipmentTypes.MainCannon;
	}
}
