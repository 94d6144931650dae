/*
 * Payload for a kill by the local player that describes the victim; EloSkillManager credits kills
 * only when isEnemy is true.
 */
using UnityEngine;

public class SignalKillParams : SignalParams
{
    public bool isRevenge;
    public int victimId;
    public string victimName;
    public bool isEnemy;
    public int targetLvl;
    public ShipClassEnum targetType;
    public string shipId;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerKill;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
