/*
 * Helpers for limiting camera angles and locking the mouse cursor.
 */
using UnityEngine;

public static class bl_CameraUtils
{
    /// <summary>
    /// Wraps the angle only once before clamping, so -370 becomes -10.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    public static void LockCursor(bool mLock)
    {
        if (mLock)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }

    public static bool GetCursorState
    {
        // True unless the cursor is both visible and not locked.
        get
        {
            if (Cursor.visible && Cursor.lockState != CursorLockMode.Locked)
            {
                return false;
            }
            return true;
        }
    }
}
