using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Achievements
{
    using UnityEngine;
    using UnityEngine.Events;
    using CodeStage.AntiCheat.ObscuredTypes;

    /// <summary>
    /// Save form of AchievementBase: n is the counter, taked is the claimed flag, cTime is the
    /// number of completed levels.
    /// </summary>
    [Serializable]
    public class SimpledAchievementBase
    {
        public int id;
        public int n;
        public bool taked;
        public int cTime;
    }

    /// <summary>
    /// The player's progress on one template. completeTimes selects the current progression level
    /// and is clamped to the last one.
    /// </summary>
    public class AchievementBase
    {
        public int id;
        [NonSerialized] public AchievementTemplate template;
        [NonSerialized] private bool needToSave;
        private ObscuredInt counter = 0;
        private ObscuredBool rewardTaked = false;
        private ObscuredInt completeTimes = 0;

        public AchievementBase(AchievementTemplate achievementTemplate)
        {
            template = achievementTemplate;
            id = template.id;
        }

        /// <summary>
        /// Restores progress from a save. needToSave stays false because the state already matches
        /// what was stored.
        /// </summary>
        public AchievementBase(SimpledAchievementBase save, AchievementTemplate achievementTemplate)
        {
            template = achievementTemplate;
            id = template.id;
            counter = save.n;
            rewardTaked = save.taked;
            completeTimes = save.cTime;
        }


        /// <summary>
        /// Returns true only on the call that reaches the threshold. Once the counter is at the
        /// threshold, later calls change nothing and return false. The counter is capped, so 8 + 5
        /// against 10 stores 10.
        /// </summary>
        public bool RiseCounter(int add = 1)
        {
            AchievementTemplate.ProgressionConfig config = GetCurrentLevel();

            if (counter >= config.progressValueToUnlock) return false;

            counter = counter + add;

            Debug.LogWarning(String.Format("<color=green>Achevement {0} ++</color>", template.name));
            needToSave = true;
            if (counter >= config.progressValueToUnlock)
            {
                counter = config.progressValueToUnlock;
                // Completion runs only after the counter is capped, so an auto-claim sees the
                // exact threshold.
                OnCompleted();
                return true;
            }

            return false;
        }

        public void ResetCounter()
        {
            if (counter > 0)
            {
                counter = 0;
                needToSave = true;
            }
        }

        /// <summary>
        /// Resets every field, but marks the state dirty only when a value actually changed.
        /// </summary>
        public void Clear()
        {
            if (counter != 0)
            {
                counter = 0;
                needToSave = true;
            }

            if (completeTimes != 0)
            {
                completeTimes = 0;
                needToSave = true;
            }

            if (rewardTaked)
            {
                rewardTaked = false;
                needToSave = true;
            }
        }

        public bool IsNeedToSave()
        {
            return needToSave;
        }

        public void Saved()
        {
            needToSave = false;
        }

        private void OnCompleted()
        {
            if (template.autoClaim)
            {
                AddRewardToPlayer();
            }

            AchievementsManager.Instance.CallSignal(new SignalAchievementCompleteParams
                {achievementTemplate = template});
        }

        /// <summary>
        /// Order matters here: completeTimes is raised before it is compared with the level count.
        /// With 3 levels, the first two claims zero the counter and unclaim for the next level. The
        /// third claim sets rewardTaked instead.
        /// </summary>
        private void AddRewardToPlayer(bool save = true)
        {
            // For reusable templates the counter restarts even after the final level.
            if (template.reusable)
            {
                counter = 0;
            }

            AchievementsManager.Instance.AddRewardToPlayer(this);
            needToSave = true;
            completeTimes++;
            if (template.GetLevelCount() > completeTimes)
            {
                counter = 0;
                rewardTaked = false;
            }
            else
            {
                rewardTaked = true;
                
            }

            if (save) AchievementsManager.Instance.Save();
            Debug.LogWarning(String.Format("<color=green>Reward claimed ({0})</color>", template.name));
        }

        /// <summary>
        /// True only when the threshold is reached and the reward is claimed. CanTakeReward covers
        /// the reached-but-unclaimed state.
        /// </summary>
        public bool IsCompleted()
        {
            return counter >= GetCurrentLevel().progressValueToUnlock && rewardTaked;
        }

        public bool IsUnlocked()
        {
            return counter >= GetCurrentLevel().progressValueToUnlock;
        }

        public bool CanTakeReward()
        {
            return counter >= GetCurrentLevel().progressValueToUnlock && !rewardTaked;
        }

        public void GiveReward()
        {
            // Saving is left to the type branches below rather than done inside AddRewardToPlayer.
            AddRewardToPlayer(false);
            if (template.type == AchievementTemplate.AchType.challenge ||
                template.type == AchievementTemplate.AchType.fixedChallenge)
            {
                QuestManager.Instance.CancelQuest(template);
                QuestUI.Instance.UpdateReadyMarkers();
            }
            else if (template.type == AchievementTemplate.AchType.achievement)
            {
                AchievementsManager.Instance.Save();
                AchievementUI.Instance.UpdateReadyMarkers();
            }
        }

        public int GetCounter()
        {
            return counter;
        }

        public int GetCompleteTimes()
        {
            return completeTimes;
        }

        public int GetMaxCounter()
        {
            return GetCurrentLevel().progressValueToUnlock;
        }

        /// <summary>
        /// Clamped so a finished achievement keeps reporting its last level: with 3 levels and
        /// completeTimes 3, index 2 is used.
        /// </summary>
        public AchievementTemplate.ProgressionConfig GetCurrentLevel()
        {
            return template.progressionConfigs[Math.Min(this.completeTimes, template.progressionConfigs.Count - 1)];
        }

        public string GetStatus()
        {
            return template.name + "(" + template.id + "): " + counter + "/" + GetCurrentLevel().progressValueToUnlock +
                   " (" + completeTimes + ")" + " | " +
                   template.GetNameText() + " | " + template.GetDescriptionText();
        }

        public string GetNameText()
        {
            // The level number is appended from the second level on, so completeTimes 1 shows
            // "Name 2".
            if ((completeTimes > 0) && (template.progressionConfigs.Count > 1))
            {
                return template.GetNameText() + " " + (completeTimes + 1);
            }

            return template.GetNameText();
        }

        public string GetShortStatus()
        {
            return counter + "/" + GetCurrentLevel().progressValueToUnlock;
        }

        public SimpledAchievementBase GetSimpledVersion()
        {
            return new SimpledAchievementBase {id = id, cTime = completeTimes, n = counter, taked = rewardTaked};
        }
    }
}
