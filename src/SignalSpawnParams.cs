/*
 * Signal payload for a local-player spawn; EloSkillManager adds its spawn multiplier to
 * negativeActions.
 */
using UnityEngine;

public class SignalSpawnParams : SignalParams
{
    public string shipId;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerSpawn;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }

}
