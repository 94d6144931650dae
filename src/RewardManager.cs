/*
 * Records reward events during a match and turns them into currency, experience and a possible
 * loot drop when the player claims them. On each scene load with an end-of-match object present,
 * listeners are added that append hit, kill, capture, death and spawn events and count GG and
 * wins. CalcLastRewardResults folds the events into per-ship, per-type totals with level scaling,
 * diminishing returns and ship bonuses, and rolls hard loot if enough was earned. ClaimReward
 * applies win, GG, premium or ad multipliers, credits everything, then clears the events, results
 * and win flag for the next match.
 */
using UnityEngine;
using MiniJson;
using Bralavik;
using System.Linq;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class RewardManager : SingletonDontDestroy<RewardManager>
{
    /// <summary>
    /// One inspector row per event type; GetRewardType finds a row by type, and a type with no row
    /// earns nothing.
    /// </summary>
    [Serializable]
    public class RewardType
    {
        public RewardTypeEnum type;
        public Sprite icon;
        public ObscuredFloat baseReward;
        /// <summary>
        /// Exp of this type per ship at which the diminishing multiplier has fallen by
        /// decreaseStepCoef; 0 turns diminishing off.
        /// </summary>
        public int decreaseStep;
        public bool showInMedals;
        public bool showInLog;
        /// <summary>
        /// Read by GetBagesForShip.
        /// </summary>
        public bool showInResults;
    }
    /// <summary>
    /// One event from the match; capture, death and spawn events keep power 1 and targetLvl 0, so
    /// their exp before other factors is just the base reward.
    /// </summary>
    public class RewardEvent
    {
        public RewardTypeEnum type;
        public string shipId;
        public int targetLvl;
        public ShipClassEnum targetType;

        public float power = 1.0f;
    }

    /// <summary>
    /// Totals for one ship and one event type; the exp total is scaled by softToExpMult at the end
    /// of CalcLastRewardResults.
    /// </summary>
    public class RewardResults
    {
        public RewardType type;
        public string shipId;

        public ObscuredInt summSoftReward;
        public ObscuredInt summExpReward;
        public ObscuredInt summHardReward;

        public WeightedLootResult loot;
    }

    public RewardType[] rewards;

    /// <summary>
    /// Fraction the reward drops per decreaseStep of exp already earned; see CalcLastRewardResults.
    /// </summary>
    public float decreaseStepCoef;

    public float lvlMult = 0.1f;
    /// <summary>
    /// Exp starts from the same value as soft and is then scaled by this: with 0.1, 300 soft comes
    /// with 30 exp.
    /// </summary>
    public float softToExpMult = 0.1f;
    /// <summary>
    /// Free exp is this fraction of the exp total, with no win, GG or premium multiplier.
    /// </summary>
    public float ExpToFExpMult = 0.05f;
    public float winMult = 1.5f;
    public float VIPMult = 1.5f;

    public float myGGMult = 0.3f;
    public float otherGGMult = 0.1f;

    [Space]
    public float eliteExpBonus = 0.5f;
    public float eliteSoftBonus = 0.1f;

    public WeightedLootTable hardLoot;

    /// <summary>
    /// The exp total across all events, before ship bonuses, must exceed this for a roll on
    /// hardLoot.
    /// </summary>
    public int hardCheckLimit = 100;

    /// <summary>
    /// Events collected since the last claim; only ClaimReward clears them.
    /// </summary>
    private List<RewardEvent> lastRewards = new List<RewardEvent>();

    /// <summary>
    /// Extra multiplier above 1 from GG and winning, set by CalcLastRewardResults.
    /// </summary>
    private ObscuredFloat bonusMult = 0f;

    /// <summary>
    /// Computed on first read; stays null while no events are pending, because the calculation
    /// returns early without assigning.
    /// </summary>
    public List<RewardResults> LastRewardResults
    {
        get
        {
            if (lastRewardResults == null)
            {
                CalcLastRewardResults();
            }
            return lastRewardResults;
        }
    }
    private List<RewardResults> lastRewardResults;

    public int GGLocal { get; private set; }
    public int GGOther { get; private set; }
    public bool isWin { get; private set; }

    /// <summary>
    /// Set by CalcLastRewardResults and consumed once by ClaimReward.
    /// </summary>
    public WeightedLootResult lastDrop;

    public float GetBonusMult => bonusMult;

    public bool NeedToShowReward()
    {
        return lastRewards.Count > 0;
    }

    /// <summary>
    /// With the default fields, two local and three other GG give 1 + 0.6 + 0.3 = 1.9.
    /// </summary>
    public float GetGGMult()
    {
        return 1f + GGLocal * myGGMult + GGOther * otherGGMult;
    }

    public void ClaimReward(bool ads)
    {
        if (lastRewardResults == null)
        {
            CalcLastRewardResults();
        }

        if (lastRewardResults != null)
        {
            // Hard currency and the loot drop get only the VIP factor; soft and exp also get
            // bonusMult. With bonusMult 0.9 and the default VIPMult, rewardMult is 1.9 without
            // premium or ads and 2.4 with either.
            var vipMult = ads || CurrencyManager.Instance.PremiumIsActive ? VIPMult : 1f;
            var rewardMult = ads || CurrencyManager.Instance.PremiumIsActive ? VIPMult + GetBonusMult : 1f + GetBonusMult;

            // Each total is cast to int before summing, and the product is truncated again.
            CurrencyManager.Instance.AddCurrencyValue(
                CurrencyType.Hard,
                (int)(lastRewardResults.Sum(lrr => (int)lrr.summHardReward) * vipMult)
            );

            CurrencyManager.Instance.AddCurrencyValue(
                CurrencyType.Soft, (int) (lastRewardResults.Sum(lrr => (int) lrr.summSoftReward)*rewardMult)
            );

            CurrencyManager.Instance.AddCurrencyValue(
                CurrencyType.Expirience, (int) (lastRewardResults.Sum(lrr => (int) lrr.summExpReward)*rewardMult)
            );

            // Rounded up: an exp total of 130 at 0.05 gives 6.5, credited as 7.
            CurrencyManager.Instance.AddCurrencyValue(
                CurrencyType.FreeExp, Mathf.CeilToInt(lastRewardResults.Sum(lrr => (int)lrr.summExpReward) * ExpToFExpMult)
            );

            if (lastDrop != null)
            {
                lastDrop.ClaimReward(vipMult);
                lastDrop = null;
            }

            // Each slotted ship gets its own exp results times rewardMult; ships not in a slot get
            // nothing here.
            foreach (var slot in ShipSlotManager.Instance.Slots)
            {
                if (slot.Item != null)
                {
                    var playerItem = InventoryManager.Instance.GetPlayerInfoItem(slot.Item);
                    playerItem.exp += (int)(lastRewardResults.Where(x => x.shipId == slot.Item.id).Sum(lrr => (int)lrr.summExpReward) * rewardMult);
                }
            }

            InventoryManager.Instance.SavePlayerItems();
        }

        // These run even when there were no results, so a claim ends the pending match state in
        // every case.
        lastRewards.Clear();
        lastRewardResults = null;
        isWin = false;
    }

    public void CalcLastRewardResults()
    {
        // Leaves lastRewardResults and lastDrop untouched when nothing was recorded.
        if (lastRewards.Count == 0)
        {
            return;
        }

        var results = new List<RewardResults>();
        int hardCheckSum = 0;
        Dictionary<string, float> decreaseSteps = new Dictionary<string, float>();
        foreach (var reward in lastRewards)
        {
            // Events without a ship are dropped.
            if (reward.shipId == null)
            {
                continue;
            }

            // Results are grouped by event type and ship, so ten main hits from one ship share one
            // entry.
            var curRR = results.Find(x => x.type.type == reward.type && x.shipId != null && x.shipId == reward.shipId);
            if (curRR == null)
            {
                curRR = new RewardResults { type = GetRewardType(reward.type), shipId = reward.shipId };
                results.Add(curRR);
            }

            // A type missing from the rewards table adds nothing, and its empty entry leaves the
            // results.
            if (curRR.type == null)
            {
                Debug.LogError($"WTF? curRR.type = null, reward.type = {reward.type}, reward.shipId = {reward.shipId}");
                results.Remove(curRR);
                continue;
            }

            // Example: base 10, damage 20 and target level 5 with lvlMult 0.1 give 10 × 20 × 1.5 =
            // 300.
            var exp = (float) curRR.type.baseReward * reward.power * (1f + lvlMult * reward.targetLvl);

            // Level-0 targets skip the class adjustment; otherwise Type1 targets pay 1.5 times, so
            // 300 becomes 450, and Type3 targets two thirds, so 200.
            if (reward.targetLvl != 0)
            {
                if (reward.targetType == ShipClassEnum.Type1)
                {
                    exp *= 1.5f;
                }
                else if (reward.targetType == ShipClassEnum.Type3)
                {
                    exp /= 1.5f;
                }
            }

            float decreaseMult = 1f;
            if (curRR.type.decreaseStep != 0)
            {
                // The key joins ship id and type name, so diminishing is tracked per ship and per
                // type, within this calculation only.
                string stepKey = $"{reward.shipId}{reward.type}";
                if (!decreaseSteps.ContainsKey(stepKey))
                {
                    decreaseSteps.Add(stepKey, 0f);
                }
                // The first event of a key gets 1. With coef 0.5 and step 1000, after 600 exp the
                // next event gets 1 − 0.5 × 0.6 = 0.7; from 1800 on it stays at the 0.1 floor.
                decreaseMult = 1f - decreaseStepCoef * (decreaseSteps[stepKey] / curRR.type.decreaseStep);
                decreaseMult = Mathf.Max(0.1f, decreaseMult);

                // The undiminished exp is added, so the multiplier falls with raw earnings, not
                // with what was paid.
                decreaseSteps[stepKey] += exp;
            }

            exp *= decreaseMult;
            // The loot check uses exp after diminishing but before ship bonuses, truncated per
            // event.
            hardCheckSum += (int) exp;
            
            var shipStatus = PreviewPlayer.GetShipInfo(reward.shipId);
            var expBonus = 1f;
            var softBonus = 1f;
            // A ship that is not found keeps both bonuses at 1.
            if (shipStatus == null)
            {
                Debug.LogError("Can't find ship " + reward.shipId + " in slots!!!");
            }
            else
            {
                expBonus = shipStatus.GetValueСharacteristics(CharacteristicsEnum.RewardExpBonus);
                softBonus = shipStatus.GetValueСharacteristics(CharacteristicsEnum.RewardSoftBonus);

                if (PreviewPlayer.GetCachedElite(reward.shipId))
                {
                    expBonus += eliteExpBonus;
                    softBonus += eliteSoftBonus;
                }
            }

            // Soft and exp start from the same value; only the bonuses differ here.
            curRR.summSoftReward += (int)(exp * softBonus);
            curRR.summExpReward += (int)(exp * expBonus);
        }

        // Example: GG multiplier 1.9 and a win with winMult 1.5 give 0.9 + 0.5 = 1.4.
        bonusMult = GetGGMult() - 1f + (isWin ? winMult - 1f : 0f);
        // With bonusMult 1.4 this becomes 2.4 × 10 − 1 = 23, so the factor 1 + bonusMult goes from
        // 2.4 to 24.
        if (PlayerInfo.Instance.DevPlay)
        {
            bonusMult = (1f + bonusMult) * 10f - 1f; // Test x10 exp fot devs
        }

        // Here the totals are replaced: the first entry gets 55 exp and 550 soft and all others
        // zero, a Death entry is added if none exist, and the softToExpMult scaling is skipped.
        if (HangarTutorialViewer.Instance.IsHardcapReward())
        {
            if (results.Count == 0)
            {
                results.Add(new RewardResults() { type = GetRewardType(RewardTypeEnum.Death), shipId = "Agano" });
            }

            results.ForEach(x => x.summExpReward = 0);
            results[0].summExpReward = 55;

            results.ForEach(x => x.summSoftReward = 0);
            results[0].summSoftReward = 550;
        }
        else
        {
            results.ForEach(x => x.summExpReward = (int)(x.summExpReward * softToExpMult));
        }

        // A new roll replaces any earlier unclaimed drop.
        if (hardCheckSum > hardCheckLimit)
        {
            lastDrop = hardLoot.Drop();
        }
        else
        {
            lastDrop = null;
        }

        lastRewardResults = results;
    }

    /// <summary>
    /// Events for this ship whose type is flagged for the results screen; a type missing from the
    /// rewards table is left out.
    /// </summary>
    public RewardEvent[] GetBagesForShip(InventoryItem ship)
    {
        return lastRewards.Where(x => x.shipId == ship.id && GetRewardType(x.type)?.showInResults == true).ToArray();
    }

    public Sprite GetIcon(RewardTypeEnum type)
    {
        // Null when the table has no row for the type.
        var reward = rewards.FirstOrDefault(x => x.type == type);
        if (reward != null)
        {
            return reward.icon;
        }
        return null;
    }

    public RewardType GetRewardType(RewardTypeEnum type)
    {
        // First matching row, or null when none; callers here treat null as a type that earns
        // nothing.
        return rewards.FirstOrDefault(x => x.type == type);
    }

    public enum RewardTypeEnum
    {
        HitMain,
        HitTorpedo,
        HitSub,
        HitCrit,
        Kill,
        Revange,
        Death,
        CaptureSolo,
        CaptureAssist,
        Win,
        Spawn
    }

    private void OnEnable()
    {
        // Every scene load then runs OnLevelFinishedLoading.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Scenes without an end-of-match object neither reset the GG counts nor add listeners.
        if (!EndMatch.instance)
        {
            return;
        }

        // GG counts reset for each such scene, but pending events and the win flag are cleared
        // only by ClaimReward.
        GGLocal = 0;
        GGOther = 0;

        if (EndMatch.instance && EndMatch.instance.isTutorial)
        {
            Debug.Log("Tutorial. Skip rewards.");
            return;
        }

        if (GameEventManager.Instance == null)
        {
            Debug.LogError("GameEventManager.Instanc was null.");
            Debug.LogException(new Exception($"GameEventManager.Instanc was null. LoadingMenu: {(Bralavik.SceneManager.Instance != null ? Bralavik.SceneManager.Instance.IsLodingMenu.ToString() : "null")}"));
            return;
        }

        // These listeners are added on every qualifying scene load.
        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerHit, (parameters) =>
        {
            var par = (SignalHitParams)parameters;
            var weaponType = par.weaponType;
            var criticalPart = par.isCritical;
            var enemyHit = par.isEnemy;

            // Hits on non-enemies earn nothing.
            if (!enemyHit)
            {
                return;
            }

            RewardEvent reward = null;
            
            // Only main-gun hits tell critical parts apart; weapon types not listed here produce
            // no event.
            if (weaponType == EquipmentTypes.Main)
            {
                if (criticalPart)
                {
                    reward = new RewardEvent { type = RewardTypeEnum.HitCrit };
                }
                else
                {
                    reward = new RewardEvent { type = RewardTypeEnum.HitMain };
                }
            }
            else if (weaponType == EquipmentTypes.Torpedo)
            {
                reward = new RewardEvent { type = RewardTypeEnum.HitTorpedo };
            }
            else if(weaponType == EquipmentTypes.SubCannons)
            {
                reward = new RewardEvent { type = RewardTypeEnum.HitSub };
            }

            if (reward != null)
            {
                // Damage becomes the power factor, so bigger hits pay proportionally more.
                reward.power = (float)par.damage;
                reward.targetLvl = par.targetLvl;
                reward.targetType = par.targetType;
                reward.shipId = par.shipId;

                lastRewards.Add(reward);
            }
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerKill, (par) =>
        {
            RewardEvent reward = null;
            var kill = (SignalKillParams)par;
            // Revenge is checked first, so a revenge kill is recorded as Revange whatever isEnemy
            // says; other non-enemy kills earn nothing.
            if (kill.isRevenge)
            {
                reward = new RewardEvent { type = RewardTypeEnum.Revange };
            }
            else
            if (kill.isEnemy)
            {
                reward = new RewardEvent { type = RewardTypeEnum.Kill };
            }else
            {
                return;
            }

            reward.targetLvl = kill.targetLvl;
            reward.shipId = kill.shipId;



            lastRewards.Add(reward);

        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerCapture, (par) =>
        {
            var capture = (SignalCaptureParams)par;
            // Captures recorded here are always solo.
            var reward = new RewardEvent { type = RewardTypeEnum.CaptureSolo, shipId = capture.shipId};

            lastRewards.Add(reward);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerWin, (par) =>
        {
            // Brings winMult into bonusMult on the next calculation.
            isWin = true;
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerDie, (par) =>
        {
            var death = (SignalDieParams)par;
            var reward = new RewardEvent { type = RewardTypeEnum.Death, shipId = death.shipId};

            lastRewards.Add(reward);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerSpawn, (par) =>
        {
            var spawn = (SignalSpawnParams)par;
            var reward = new RewardEvent { type = RewardTypeEnum.Spawn, shipId = spawn.shipId};

            lastRewards.Add(reward);
        });

        GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerGetGG, (par) =>
        {
            var gg = (SignalGetGGParams)par;
            // Own GG count at myGGMult and other players' at otherGGMult in GetGGMult.
            if (gg.isMe)
            {
                GGLocal++;
            }
            else
            {
                GGOther++;
            }
        });
    }
}
