/*
 * Signal payload for the LocalPlayerGetGG event, carrying a count and an isMe flag.
 */
using UnityEngine;

public class SignalGetGGParams : SignalParams
{
    public bool isMe;
    public int GGcount;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerGetGG;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
