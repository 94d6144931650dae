/*
 * Singleton that reads the move and aim values from two BaseAxisControl components. At start it
 * enables input and copies the saved Y inversion to the aim control. While input is enabled, each
 * frame writes both values, rounded to two decimals, to an optional debug text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputController : SingletonObject<InputController>
{
  public Text debugText;
  public BaseAxisControl moveController;
  public BaseAxisControl aimController;

  public bool InputEnabled { get; set; }

  public Vector2 MoveValue => this.moveController.Value;

  public Vector2 AimValue => this.aimController.Value;

  protected virtual void Start()
  {
    this.InputEnabled = true;
    // If no Settings instance exists, invertY keeps the value set on the aim control.
    if (SingletonObject<Settings>.Instance != null)
      this.aimController.invertY = SingletonObject<Settings>.Instance.InvertY;
  }

  protected virtual void Update()
  {
    if (!this.InputEnabled || this.debugText == null)
      return;
    this.debugText.text = string.Format("Move: {0}, {1}\nAim: {2}, {3}", Math.Round(this.MoveValue.x, 2), Math.Round(this.MoveValue.y, 2), Math.Round(this.AimValue.x, 2), Math.Round(this.AimValue.y, 2));
  }

  public virtual void Reset()
  {
    this.moveController.Reset();
    this.aimController.Reset();
  }
}
