/*
 * Base for input controls that publish a two-axis Value and can reset it.
 */
using UnityEngine;

public abstract class BaseAxisControl : MonoBehaviour
{
    public Vector2 Value { get; protected set; }
    public bool invertY;

	public abstract void Reset();

    public Vector2 sensitivity = new Vector2(1, 1);
}
