/*
 * Describes one weapon mount: its arc from angleMin to angleMax in local yaw degrees, dead zones
 * where the weapon may turn but not fire, a level requirement and allowed equipment types.
 * RotateTo clamps a requested angle into the arc, picks the turning direction, flags dead zones
 * and hands the result to the mounted Equipment. Arcs may wrap past 360, so IsAngleBetween treats
 * a1 greater than a2 as a range through 0. ExecuteInEditMode makes Start compute AvailableZones in
 * the editor too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MountPoint : MonoBehaviour
{
    public int angleMin;
    public int angleMax;
    public int angleDefault;

    [Serializable]
    public class IntPair
    {
        public int angleMin;
        public int angleMax;
    }

    [Tooltip("Зоны, в которые можно повернуться, но нельзя стрелять")]
    public IntPair[] deadZones;

    /// <summary>
    /// Firing arcs between dead zones, built by CalculateAvailableZones in Start; null before then.
    /// </summary>
    public List<IntPair> AvailableZones { get; private set; }

    public GameObject defaultVisual;
    public Equipment equipment { get; set; }
    public int levelRequire;

    public EquipmentTypes[] allowedTypes;

    private void Start()
    {
        CalculateAvailableZones();
    }

    /// <summary>
    /// targetAngle is a local yaw. When the angle lies outside the arc, onlyReachable makes the
    /// call do nothing instead of clamping to an edge.
    /// </summary>
    public void RotateTo(float targetAngle, bool onlyReachable)
    {        
        if (equipment == null || !equipment.IsRequireAngles())
            return;

        if (targetAngle < 0) targetAngle += 360;

        float newAngle = targetAngle;
        bool deadZone = false;

        bool direct = true;

        if (!IsAngleBetween(angleMin, angleMax, targetAngle))
        {
            deadZone = true;
            if (onlyReachable)
                return;

            // Outside the arc the nearer edge is chosen. Example: arc 300..60 and target 200 give
            // a distance of 140 from angleMax, which exceeds half of dif(60,300)=240, so newAngle
            // becomes angleMin, 300.
            if (GetAngleDif(angleMax, targetAngle) > GetAngleDif(angleMax, angleMin) * 0.5)
            {
                newAngle = angleMin;
            }
            else
            {
                newAngle = angleMax;
            }
        }

        var curAngle = equipment.transform.localEulerAngles.y;
        // direct is true when turning by increasing angle is the shorter way; for example cur 350
        // and new 10 give 340 > 180, so direct.
        if (newAngle > curAngle)
        {
            direct = newAngle - curAngle < 180;
        }
        else
        {
            direct = curAngle - newAngle > 180;
        }

        // For a limited arc, if the chosen way passes just below angleMin on the blocked side, the
        // direction is flipped so the turn goes through the arc.
        if (angleMax != angleMin && angleMax != 360)
            if (direct && IsAngleBetween(curAngle, newAngle, angleMin - 2) || !direct && IsAngleBetween(newAngle, curAngle, angleMin - 2))
                direct = !direct;

        if (!deadZone)
            deadZone = GetInDeadZoneForAngle(newAngle);
        
        // Dead-zone state of the current angle, so the equipment knows whether it starts inside
        // one.
        bool currentInDeadZone = GetInDeadZoneForAngle2(curAngle);
        
       
        equipment.RotateTo(newAngle, direct, deadZone, currentInDeadZone, targetAngle);
    }

    public bool GetInDeadZoneForAngle(float CurAngle)
    {
        if (deadZones != null && deadZones.Length > 0)
        {
            foreach (var deadZone in deadZones)
            {
                if (IsAngleBetween(deadZone.angleMin, deadZone.angleMax, CurAngle))
                    return true;
            }
        }

        return false;
    }
    public bool GetInDeadZoneForAngle2(float CurAngle)
    {
        if (deadZones != null && deadZones.Length > 0)
        {
            foreach (var deadZone in deadZones)
            {
                bool result =IsAngleBetween(deadZone.angleMin, deadZone.angleMax, CurAngle);
               
                if (result)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Splits the arc at each dead zone, taking dead zones in listed order. Example: arc 0..180
    /// with dead zones 40..60 and 100..120 yields 0..40, 60..100 and 120..180. When angleMin and
    /// angleMax are both 0 the arc is a full circle: it starts from the last dead zone's end and
    /// adds no closing piece.
    /// </summary>
    public void CalculateAvailableZones()
    {
        List<IntPair> newResult = new List<IntPair>();
        if (deadZones.Length > 0)
        {
            int curAngle;
            if (angleMin == 0 && angleMax == 0)
                curAngle = deadZones[deadZones.Length - 1].angleMax;
            else
                curAngle = angleMin;
            foreach (var p in deadZones)
            {
                if(curAngle != p.angleMin)
                    newResult.Add(new IntPair() { angleMin = curAngle, angleMax = p.angleMin });
                curAngle = p.angleMax;
            }
            if (angleMin != 0 || angleMax != 0)
            {
                if (curAngle != angleMax)
                    newResult.Add(new IntPair() { angleMin = curAngle, angleMax = angleMax });
            }
        }
        else
        {
            newResult.Add(new IntPair() { angleMin = angleMin, angleMax = angleMax });
        }
        AvailableZones = newResult;
    }

    public static float GetAngleDif(float a1, float a2)
    {
        // Distance from a1 going up to a2, wrapping at 360; equal angles give 360. Example: (300,
        // 60) gives 120.
        return a2 > a1 ? a2 - a1 : 360 - a1 + a2;
    }

    public static bool IsAngleBetween(float a1, float a2, float aCheck) //aCheck should be in a1->a2 range 
    {
        if (aCheck < 0) aCheck += 360;

        // When a1 > a2 the range wraps through 0; for example 300..60 contains 10 and 350 but not
        // 200.
        if (a1 < a2)
            return aCheck >= a1 && aCheck <= a2;

        return aCheck <= a2 || aCheck >= a1;
    }
}
