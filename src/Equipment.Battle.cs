using UnityEngine;

/// <summary>
/// The mount and aiming part of Equipment: the turret's target angle and turn direction set by its
/// MountPoint, whether it has turned there, and the visual model on the mount.
/// </summary>
public partial class Equipment
{
    /// <summary>Model put on the mount point instead of the point's default visual.</summary>
    public GameObject visual;

    /// <summary>Camo of the spawned visual model, if it has one.</summary>
    public ShipCamoApplier CamoApplier { get; protected set; }

    /// <summary>Last point aimed at, in world space.</summary>
    public Vector3 TargetPos { get; set; }

    protected bool init;
    protected float targetAngle;
    protected bool rotClockwise;

    private float requestedAngle;
    private bool targetBlocked;
    private bool currentBlocked;

    public virtual void Init(int angleDefault)
    {
        targetAngle = angleDefault;
        requestedAngle = angleDefault;
        init = true;
    }

    /// <summary>
    /// Turns toward newAngle (local yaw), clockwise when direct. The flags tell whether the aim
    /// lies outside the arc or in a dead zone, and whether the turret points into one now.
    /// </summary>
    public void RotateTo(float newAngle, bool direct, bool targetInDeadZone, bool currentInDeadZone, float requestedAngle)
    {
        targetAngle = newAngle;
        rotClockwise = direct;
        targetBlocked = targetInDeadZone;
        currentBlocked = currentInDeadZone;
        this.requestedAngle = requestedAngle;
    }

    /// <summary>The angle the aim asked for, before the arc clamped it.</summary>
    public float GetTargetAngle()
    {
        return requestedAngle;
    }

    /// <summary>True once the turret points at its target and the target can be shot at.</summary>
    public bool IsRotated()
    {
        float difference = Mathf.Repeat(transform.localEulerAngles.y - targetAngle + 180f, 360f) - 180f;
        return !targetBlocked && Mathf.Abs(difference) < 1f;
    }

    /// <summary>True while the turret points into a dead zone or cannot reach its target.</summary>
    public bool IsCurRotBlocked()
    {
        return currentBlocked || targetBlocked;
    }

    public virtual bool IsRequireRotation()
    {
        return true;
    }

    public virtual bool IsRequireAngles()
    {
        return true;
    }

    /// <summary>
    /// Puts the visual model on this mount; a locked mount shows it in the draft look.
    /// </summary>
    public void SpawnModel(bool locked)
    {
        var model = Instantiate(visual, transform, false);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        CamoApplier = model.GetComponentInChildren<ShipCamoApplier>();
        if (CamoApplier != null && locked)
            CamoApplier.Highlight(true);
    }
}
