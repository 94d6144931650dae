/*
 * Turns button presses into a two-axis value: X follows the last press directly, while Y either
 * does the same or, in gearbox mode, steps through throttle notches and plays button animations.
 * Press handlers only store target axes. Update clamps them to -1..1 each frame, then either
 * copies them into Value or eases Value toward them at sensitivity units per second.
 */
using System;
using UnityEngine;

public class ButtonsControl : BaseAxisControl
{
	public bool absoluteValue;

	protected float axisX;
	protected float axisY;

    protected bool pressedX;
    protected bool pressedY;

	public bool gearbox = true;
    public float gearboxStepForward = 0.333f;
    public float gearboxStepBackward = 1f;

    public Animator buttonUp;
    public Animator buttonDown;

	public override void Reset()
	{
		Value = Vector2.zero;
		axisX = 0;
		axisY = 0;
	}

	/// <summary>
	/// The target is stored unclamped; Update limits it to -1..1.
	/// </summary>
	public virtual void AxisXChange(int mass)
	{
		axisX = mass;
	}

	/// <summary>
	/// In gearbox mode a held button counts once: pressedY latches on the first nonzero call and is
	/// cleared only by a call with zero. Forward throttle moves in forward steps and reverse in
	/// backward steps. With the defaults, pressing up from 0 gives 0.333, 0.666, 0.999, then 1
	/// after clamping, while pressing down from 0 jumps straight to -1. invertY is applied only
	/// outside gearbox mode.
	/// </summary>
	public virtual void AxisYChange(int mass)
	{
		if (gearbox)
		{
            if (mass != 0)
            {
                if (!pressedY)
                {
                    pressedY = true;

                    if (axisY > 0 || (axisY == 0 && mass > 0))
                    {
                        axisY += (mass > 0 ? 1 : -1) * gearboxStepForward;
                    }
                    else if (axisY < 0 || (axisY == 0 && mass < 0))
                    {
                        axisY += (mass > 0 ? 1 : -1) * gearboxStepBackward;
                    }

                    // Snaps leftovers of repeated float steps, such as 0.333 + 0.333 - 0.333 -
                    // 0.333, to exact neutral.
                    if(Math.Abs(axisY) < 0.1f)
                    {
                        axisY = 0;
                    }

                    if (mass > 0)
                    {
                        if (axisY > 0)
                        {
                            buttonUp.Play("FX");
                            buttonDown.Play("Normal");

                        }
                        else if (axisY < 0)
                        {
                            buttonUp.Play("Flash");
                            buttonDown.Play("Pressed");
                        }
                        else if (axisY == 0)
                        {
                            buttonUp.Play("Flash");
                            buttonDown.Play("Normal");
                        }
                    }
                    else if (mass < 0)
                    {
                        if (axisY < 0)
                        {
                            buttonDown.Play("FX");
                            buttonUp.Play("Normal");
                        }
                        else if (axisY > 0)
                        {
                            buttonDown.Play("Flash");
                            buttonUp.Play("Pressed");
                        }
                        else if (axisY == 0)
                        {
                            buttonDown.Play("Flash");
                            buttonUp.Play("Normal");
                        }

                    }

                }
            }
            else
            {
                pressedY = false;
            }
		}
		else
		{
			axisY = invertY ? mass * -1 : mass;
		}
    }
		
	protected virtual void Update()
	{
		axisX = Mathf.Clamp(axisX, -1f, 1f);
		axisY = Mathf.Clamp(axisY, -1f, 1f);

		if (absoluteValue)
		{
			Value = new Vector2(axisX, axisY);
		}
		else
		{
			// At sensitivity 1 and 60 fps, Value moves 1/60 per frame. ClampMagnitude keeps
			// diagonal values within the unit circle.
			Value = Vector2.ClampMagnitude(new Vector2(
				Mathf.MoveTowards(Value.x, axisX, Time.deltaTime * sensitivity.x),
				Mathf.MoveTowards(Value.y, axisY, Time.deltaTime * sensitivity.y)
			), 1f);
		}
	}
}
