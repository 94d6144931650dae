/*
 * Screen marker for one weapon state of the selected main cannon. Draw places it horizontally by
 * how far the weapon is rotated off centre. It then picks a display state with precedence blocked,
 * reloading, rotating, ready, using colours held by MainCannonAimingHUD.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class MainCannonDecal : MonoBehaviour {

	public Image icon;
	public bool clampX = true;
	public bool clampY = false;
	public float clampBorder = 12f;
	public Vector2 offset = new Vector2 (0, 0);

	private Vector3 defaultScale;
	/// <summary>
	/// The last applied state; colour and scale are rewritten only when it changes. It starts as
	/// no, which Draw never picks, so the first Draw always applies.
	/// </summary>
	private State state;

	enum State
	{
		no,
		ok,
		blocked,
		reloading,
		rotate
	}

	void Awake() {
		defaultScale = transform.localScale;
		gameObject.SwitchActive(false);
	}

	public virtual void Draw (WeaponEquipmentSlot.WeaponState state) {
		// Rotation is scaled by half the screen width: 0.5 on a 1920-wide screen gives x = 960 +
		// 480 = 1440. The y position stays at screen middle.
		Vector2 pos = new Vector2 (Screen.width/2+(state.rotated * Screen.width / 2.0f), Screen.height/2);
		if (clampX) {
			pos.x = Mathf.Clamp (pos.x, clampBorder, Screen.width - clampBorder);
		}
		if (clampY) {
			pos.y = Mathf.Clamp (pos.y, clampBorder, Screen.height - clampBorder);
		}

		State newState = State.no;

		if (state.blocked) {
			newState = State.blocked;
		} else if (state.reloading < 1.0f) {
			newState = State.reloading;
		} else if (Math.Abs(state.rotated) > 0.01) {
			newState = State.rotate;
		} else {
			newState = State.ok;
		}

		if (newState != this.state) {
			switch (newState) {
			case State.blocked:
				icon.color = MainCannonAimingHUD.Instance.blockedColor;
				transform.localScale = defaultScale * 0.9f;
				break;
			case State.reloading:
				icon.color = MainCannonAimingHUD.Instance.reloadColor;
				transform.localScale = defaultScale * 0.9f;
				break;
			case State.rotate:
				icon.color = MainCannonAimingHUD.Instance.halfReloadColor;
				transform.localScale = defaultScale * 0.9f;
				break;
			case State.ok:
				icon.color = MainCannonAimingHUD.Instance.completeColor;
				transform.localScale = defaultScale;
				break;
			default:
				break;
			}
		}
		// The fill tracks reload progress on every call, not only on state change.
		icon.fillAmount = state.reloading;
		// The offset is added after clamping, so it can move the marker past the border.
		transform.position = new Vector3 (pos.x + offset.x, pos.y, 0);
	}
}
