/*
 * Global multipliers shared through static fields, each starting at 1.
 */
using UnityEngine;

public static class BuffCoefs
{
    public static float SpeedBuffCoef = 1;
    public static float CanonRotationSpeedBuffCoef = 1;
    public static float RangeBuffCoef = 1;

}
