/*
 * Turns combat signals into Elo rating changes, both for the local player (held in
 * PlayerInfo.TrueElo) and for bots (summed per bot in BotStats). Start subscribes one lambda per
 * event type to GameEventManager. Hit and damage events work out the damage as a fraction of max
 * HP. When the opposing Elo arrives negative, its sign is flipped and that fraction is cut to a
 * quarter. The result then goes to ChangeElo or BotChangeElo, and both of these get their raw
 * delta from CalcEloDelta. Kill, capture and spawn events only add configured multipliers to the
 * positiveActions and negativeActions counters. If GameEventManager.Instance is null at Start, no
 * listener is registered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class EloSkillManager : MonoBehaviour
{
    /// <summary>
    /// Inspector entry that pairs an action type with a multiplier; GetCfg looks entries up by
    /// type.
    /// </summary>
    [System.Serializable]
    public class EloActionsConfig
    {
        public EloActionsTypeEnum actionType;
        public float valueMult;
    }

    /// <summary>
    /// Set in Awake, so an object reading it before this Awake runs sees null, and when several
    /// instances exist the last one to wake wins.
    /// </summary>
    public static EloSkillManager Instance;

    /// <summary>
    /// Kill and capture listeners add their configured valueMult here; the spawn listener adds to
    /// negativeActions.
    /// </summary>
    private float positiveActions;
    private float negativeActions;
    private bool win;

    private float levelMult;

    public EloActionsConfig[] actions;


    public enum EloActionsTypeEnum
    {
        damageDone,
        damageTaked,
        kill,
        death,
        spawn,
        capture,
        win,
        loose
    }

    /// <summary>
    /// Keyed by the bot's Elo as a string, after the sign flip done in the listeners; each value is
    /// a boxed float holding the bot's accumulated delta.
    /// </summary>
    public Dictionary<string, object> BotStats;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        if (GameEventManager.Instance == null)
        {
            Debug.LogError("GameEventManager.Instanc was null.");
            Debug.LogException(new System.Exception("GameEventManager.Instanc was null. LoadingMenu: " + (Bralavik.SceneManager.Instance != null ? Bralavik.SceneManager.Instance.IsLodingMenu.ToString() : "null")));
            return;
        }

        BotStats = new Dictionary<string, object>();

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerHit, par =>
        {
            var parameters = (SignalHitParams)par;
            EquipmentTypes wepType = parameters.weaponType;

            // Hits on allies leave the rating untouched.
            if (!parameters.isEnemy)
                return;

            // Example: damage 700 on a target with 3500 max HP gives 0.2, which scales the full
            // win delta.
            float DoneDamagePercent = (float)(parameters.damage) / (parameters.targetMaxHP);

            int targetElo = parameters.targetElo;
            int MyElo = SingletonObject<PlayerInfo>.Instance.TrueElo;
            // A negative Elo is used as its absolute value, and the hit counts for only a quarter
            // of its weight.
            if (targetElo < 0)
            {
                targetElo = -targetElo;
                DoneDamagePercent *= 0.25f;
            }

            ChangeElo(MyElo, targetElo, true, DoneDamagePercent);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.BotHit, par =>
        {
            var parameters = (SignalBotHitParams)par;

            float DoneDamagePercent = (float)(parameters.damage) / (parameters.targetMaxHP);

            int targetElo = parameters.targetElo;
            int MyElo = parameters.BotElo;
            // BotElo is negated here, and the negated value is both the bot's rating in the
            // formula and its BotStats key.
            MyElo = -MyElo;
            if (targetElo < 0)
            {
                targetElo = -targetElo;
                DoneDamagePercent *= 0.25f;
            }

            BotChangeElo(MyElo, targetElo, true, DoneDamagePercent);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerKill, par =>
        {
            var parameters = (SignalKillParams)par;

            if (!parameters.isEnemy)
                return;

            positiveActions += GetCfg(EloActionsTypeEnum.kill).valueMult;
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerCapture, par =>
        {
            positiveActions += GetCfg(EloActionsTypeEnum.capture).valueMult;
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerSpawn, par =>
        {
            var parameters = (SignalSpawnParams)par;
            negativeActions += GetCfg(EloActionsTypeEnum.spawn).valueMult;
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.BotDamaged, par =>
        {
            var parameters = (SignalBotDamagedParams)par;

            // Damage is negated before dividing, so negative damage gives a positive fraction;
            // with winOrLoose false this lowers the bot's total.
            float DoneDamagePercent = (float)(-parameters.damage) / (parameters.MaxHP);

            int BotElo = -parameters.BotElo;
            int EnemyElo = parameters.bullitOwnerElo;
            if (EnemyElo < 0)
            {
                EnemyElo = -EnemyElo;
                DoneDamagePercent *= 0.25f;
            }

            BotChangeElo(BotElo, EnemyElo, false, DoneDamagePercent);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerDamaged, par =>
        {
            var parameters = (SignalDamagedParams)par;
            ShipClassEnum typ = ShipClassEnum.Type2;
            // Fallback max HP used when there is no local player.
            int MaxHealth = 35000;
            if(NetworkManager.Instance.LocalPlayer != null)
            {
                MaxHealth = NetworkManager.Instance.LocalPlayer.MaxHp;
                var Ship = NetworkManager.Instance.LocalPlayer.CurrentShip;
                if (Ship != null)
                {
                    typ = Ship.classType;
                }
            }

            // As with bots, damage is negated, and passing winOrLoose false makes the resulting
            // change a loss.
            float DoneDamagePercent = (float)(-parameters.damage) / (MaxHealth);

            int MyElo = SingletonObject<PlayerInfo>.Instance.TrueElo;
            int BullitOwnerElo = parameters.bullitOwnerElo;
            if (BullitOwnerElo < 0)
            {
                BullitOwnerElo = -BullitOwnerElo;
                DoneDamagePercent *= 0.25f;
            }

            ChangeElo(MyElo, BullitOwnerElo, false, DoneDamagePercent);
        });
    }

    private EloActionsConfig GetCfg(EloActionsTypeEnum type)
    {
        // Returns the first entry for the type, so a duplicate entry is ignored; if there is no
        // match, the result is null.
        return actions.FirstOrDefault(x => x.actionType == type);
    }

    /// <summary>
    /// Standard Elo update with K = 40. Example: at 1500 vs 1500 the expected score is 0.5, so a
    /// win gives 20 and a loss gives -20. At 1500 vs 1900 the exponent is 1 and the expected score
    /// is 1/11, so a win gives (int)36.36 = 36.
    /// </summary>
    public int CalcEloDelta(int MyElo, int EnemyElo, bool winOrLoose)
    {
        float actualScore = winOrLoose ? 1.0f : 0.0f;

        float exponent = (EnemyElo - MyElo) / 400.0f;
        float expectedScore = 1.0f / (1.0f + Mathf.Pow(10.0f, exponent));
        
        float kFactor = 40;

        // The cast truncates toward zero, so deltas below 1 in magnitude become 0 before the
        // percent is applied.
        int DeltaPointsRating = (int)(kFactor * (actualScore - expectedScore));

        return DeltaPointsRating;
    }

    /// <summary>
    /// Carries the fractional part of the player's rating change between calls, so small hits add
    /// up instead of being lost.
    /// </summary>
    float DeltaChange = 0;
    void ChangeElo(int myElo, int enemyElo, bool winOrLoose, float percent)
    {
        float DeltaPointsRating = CalcEloDelta(myElo, enemyElo, winOrLoose) * percent;
        DeltaChange += DeltaPointsRating;
        // The rating is applied only when the running sum passes ±1; then its integer part is
        // added. Example: 2.7 adds 2 and keeps 0.7.
        if (DeltaChange > 1.0f || DeltaChange < -1.0f)
        {
            var eloBefore = SingletonObject<PlayerInfo>.Instance.TrueElo;
            SingletonObject<PlayerInfo>.Instance.TrueElo += (int)DeltaChange;
            // The rating never goes below 1000.
            if (SingletonObject<PlayerInfo>.Instance.TrueElo < 1000)
            {
                SingletonObject<PlayerInfo>.Instance.TrueElo = 1000;
            }
            // Only the change actually applied is removed. Example: at 1000 with -3.4 pending, the
            // clamp cancels the drop, so the full -3.4 stays pending.
            DeltaChange -= SingletonObject<PlayerInfo>.Instance.TrueElo - eloBefore;
        }
    }

    void BotChangeElo(int myElo, int enemyElo, bool winOrLoose, float percent)
    {
        float DeltaPointsRating = CalcEloDelta(myElo, enemyElo, winOrLoose) * percent;
        // Bot totals are plain floats with no threshold or floor, unlike the player's rating.
        if(BotStats.ContainsKey(myElo.ToString()))
        {
            BotStats[myElo.ToString()] = (float)BotStats[myElo.ToString()] + DeltaPointsRating;
        }
        else
        {
            BotStats.Add(myElo.ToString(), DeltaPointsRating);
        }
    }
}
