/*
 * Field-free signal payload that maps to the LocalPlayerWin event.
 */
using UnityEngine;

public class SignalWinParams : SignalParams
{
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerWin;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
