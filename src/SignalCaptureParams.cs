/*
 * Signal payload for a capture by the local player; it carries a ship id and maps to
 * LocalPlayerCapture.
 */
using UnityEngine;

public class SignalCaptureParams : SignalParams
{
    public string shipId;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerCapture;
    }

    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
