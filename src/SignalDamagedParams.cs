/*
 * Payload classes for four damage events: the local player's hits and damage taken, and bots' hits
 * and damage taken. Each one reports its event type through a static GetSignal that the
 * GetSignalLoc override forwards to. EloSkillManager reads their Elo, damage and max-HP fields.
 */
using UnityEngine;

public class SignalHitParams : SignalParams
{
    public EquipmentTypes weaponType;
    public string weaponId;
    public double damage;
    public bool isEnemy;
    public int targetLvl;
    public ShipClassEnum targetType;
    public string shipId;
    /// <summary>
    /// In EloSkillManager a negative value is used as its absolute value and cuts the hit's weight
    /// to a quarter.
    /// </summary>
    public int targetElo;
    public int targetMaxHP;
    public bool isCritical;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerHit;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
public class SignalBotDamagedParams : SignalParams
{
    public int BotElo;
    public int bullitOwnerElo;
    /// <summary>
    /// EloSkillManager negates this before dividing it by MaxHP.
    /// </summary>
    public double damage;
    public int MaxHP;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.BotDamaged;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
public class SignalBotHitParams : SignalParams
{
    public int BotElo;
    public int targetElo;
    public double damage;
    public int targetMaxHP;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.BotHit;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
public class SignalDamagedParams : SignalParams
{
    public double damage;
    public int bullitOwnerElo;
    public static GameEventTypeEnum GetSignal()
    {
        return GameEventTypeEnum.LocalPlayerDamaged;
    }
    public override GameEventTypeEnum GetSignalLoc()
    {
        return GetSignal();
    }
}
