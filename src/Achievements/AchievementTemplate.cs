/*
 * Configures one achievement as a component. It sets which game event it counts and which
 * parameters the signal must satisfy. Its flags cover per-battle reset, auto-claim, reuse, secrecy
 * and hidden progress. It also holds an ordered list of levels, each with a target value, currency
 * rewards, optional icons and an unlock sound. Name and description are looked up in localization
 * under the "achievements/" prefix. AchievementReward wraps a single CurrencyCost.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class AchievementReward
{
    [Header("Reward")]
    public CurrencyCost currencyReward;
}

namespace Achievements
{
    public class AchievementTemplate : MonoBehaviour
    {
        [Serializable]
        public struct ProgressionConfig
        {
            /// <summary>
            /// ObscuredInt from the anti-cheat library keeps the target masked in memory, while
            /// comparing and converting like an int.
            /// </summary>
            public ObscuredInt progressValueToUnlock;
            [Header("Reward in currency")] public CurrencyCost[] rewards;
            [Header("Icons. Will use default, if not set")] public Sprite lockedIcon;
            public Sprite unlockedIcon;
            public Sprite claimedIcon;
            [Header("Sound. Will use default, if not set")] public AudioClip unlockSound;
        }

        public enum AchType
        {
            achievement = 0, // Обычное достижение
            challenge = 1,
            fixedChallenge = 2,
            medal = 3,
            stats = 4,
        }

        public int id;
        public bool isEnabled;

        public string localizeNameKey;
        public string localizeDescKey;
        public AchType type;

        [Header("Conditions")] public GameEventTypeEnum signalType;
        public List<AchievementSingalParameters> parameters;


        [Header("Reset counter in battle")] public bool oneBattle = false;

        [Header("Reward")]
        public bool autoClaim = false;

        public bool reusable = false;

        [Header("Player can't read title and description of achievement if secret")]
        public bool isSecret = false;

        [Header("Will announce progress to player, if progress is not instant")]
        public AchievementProgressAnnounceType progressAnnounceType;

        [Header("Need to hide progress in UI? Used for \"Kill N in one battle\" type")]
        public bool hideProgressInUI = false;

        /// <summary>
        /// Entry i is the level that follows i completions.
        /// </summary>
        [Header("Progression levels for this achievement. Like \"Kill 10, 50, 100 enemies\"")]
        public List<ProgressionConfig> progressionConfigs = new List<ProgressionConfig>();

        public string GetDescriptionText()
        {
            // An empty key gives empty text without a lookup. Other keys are read as
            // achievements/<key>_desc.
            if (localizeDescKey == String.Empty) return string.Empty;

            return ScriptLocalization.GetFirstCapital("achievements/" + localizeDescKey + "_desc");
        }

        public string GetNameText()
        {
            // Without a name key, the name of the signalType enum value is used as the key.
            if (localizeNameKey == String.Empty)
                return ScriptLocalization.GetFirstCapital("achievements/" + signalType.ToString());
            return ScriptLocalization.GetFirstCapital("achievements/" + localizeNameKey);
        }

        public int GetLevelCount()
        {
            return progressionConfigs.Count;
        }

        public void ForEachProgressionConfig(UnityAction<ProgressionConfig> callback)
        {
            foreach (ProgressionConfig config in progressionConfigs)
            {
                callback.Invoke(config);
            }
        }
    }
}
