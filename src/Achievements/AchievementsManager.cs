/*
 * Keeps the player's progress on the achievement templates and drives it from game signals.
 * AchievementBase holds one template's counter, its number of completed levels and whether the
 * current level's reward is taken. SimpledAchievementBase is the plain form of that state used for
 * saving and loading. AchievementsManager maps template ids to these entries and creates them on
 * first use. It raises counters when CallSignal matches a template, pays rewards through
 * AddRewardToPlayer and marks entries stored on Save. A completion sends its own signal back into
 * CallSignal, so one signal can lead to another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Achievements
{
    using UnityEngine;
    using UnityEngine.Events;
    using CodeStage.AntiCheat.ObscuredTypes;

    [Serializable]
    public class SimpledAchievementBase
    {
        public int id;
        /// <summary>
        /// As GetSimpledVersion maps them: n is the counter, taked the reward flag and cTime the
        /// number of completed levels.
        /// </summary>
        public int n;
        public bool taked;
        public int cTime;
    }

    public class AchievementBase
    {
        public int id;
        [NonSerialized] public AchievementTemplate template;
        /// <summary>
        /// Set by any change to the state below and cleared by Saved. IsRequireSave reads it.
        /// </summary>
        [NonSerialized] private bool needToSave;
        private ObscuredInt counter = 0;
        private ObscuredBool rewardTaked = false;
        private ObscuredInt completeTimes = 0;

        public AchievementBase(AchievementTemplate achievementTemplate)
        {
            template = achievementTemplate;
            id = template.id;
        }

        public AchievementBase(SimpledAchievementBase save, AchievementTemplate achievementTemplate)
        {
            template = achievementTemplate;
            id = template.id;
            counter = save.n;
            rewardTaked = save.taked;
            completeTimes = save.cTime;
        }


        /// <summary>
        /// Returns true only on the call that reaches the target. At or past the target it does
        /// nothing and returns false. The counter is capped at the target: with target 10, counter
        /// 9 and add 3, the result is 10 and OnCompleted runs.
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
                OnCompleted();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zeroes only the counter; completed levels and the reward flag stay.
        /// </summary>
        public void ResetCounter()
        {
            if (counter > 0)
            {
                counter = 0;
                needToSave = true;
            }
        }

        /// <summary>
        /// Returns the entry to its fresh state. needToSave is set only when a value actually
        /// changed.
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
            // With autoClaim, the reward is paid and saved before the completion signal goes out.
            if (template.autoClaim)
            {
                AddRewardToPlayer();
            }

            AchievementsManager.Instance.CallSignal(new SignalAchievementCompleteParams
                {achievementTemplate = template});
        }

        /// <summary>
        /// Advances a level: completeTimes rises by one. If another level exists, the counter and
        /// reward flag reset so the next level starts. Otherwise the reward is marked taken. For
        /// example, with three levels, going from 2 to 3 completions leaves no further level, so
        /// rewardTaked becomes true. reusable zeroes the counter first.
        /// </summary>
        private void AddRewardToPlayer(bool save = true)
        {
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

            // GiveReward passes false and saves only for the achievement type.
            if (save) AchievementsManager.Instance.Save();
            Debug.LogWarning(String.Format("<color=green>Reward claimed ({0})</color>", template.name));
        }

        /// <summary>
        /// IsUnlocked means the target is reached. CanTakeReward means reached and not taken;
        /// IsCompleted means reached and taken. After the last level is paid, GetCurrentLevel stays
        /// on that level, so IsCompleted remains true.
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
            AddRewardToPlayer(false);
            // Challenge types are cancelled from their quest slot and the quest markers refreshed.
            // Plain achievements save and refresh the achievement markers. Other types are only
            // paid, with no save here.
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

        public AchievementTemplate.ProgressionConfig GetCurrentLevel()
        {
            // The index is clamped: 0 completions gives the first level, and once every level is
            // done it stays on the last. An empty progressionConfigs list makes this throw.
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
            // Numbers the title from the second level on, and only for multi-level templates.
            // After one completion it reads "<name> 2".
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

    /// <summary>
    /// The bank of templates and the player's progress on each, keyed by template id. Game events
    /// reach it through CallSignal; the subclass stores the progress under SAVESTRING and pays the
    /// rewards.
    /// </summary>
    public class AchievementsManager : SingletonDontDestroy<AchievementsManager>
    {
        protected const string SAVESTRING = "achievements";

        public List<AchievementTemplate> achievementsBank = new List<AchievementTemplate>();

        public Dictionary<int, AchievementBase> Achievements = new Dictionary<int, AchievementBase>();

        /// <summary>
        /// Restores the saved progress. Saved ids with no template in the bank are dropped. A fresh
        /// profile has nothing stored, so LoadList is not asked.
        /// </summary>
        protected virtual void Start()
        {
            // Looks for the key in both the obscured and the plain prefs store.
            if (ObscuredPrefs.HasKey(SAVESTRING) || PlayerPrefs.HasKey(SAVESTRING))
            {
                foreach (SimpledAchievementBase save in LoadList())
                {
                    AchievementTemplate template = achievementsBank.Find(x => x.id == save.id);
                    if (template != null)
                    {
                        // The indexer assignment means a duplicated saved id keeps its last record
                        // instead of throwing.
                        Achievements[save.id] = new AchievementBase(save, template);
                    }
                }
            }

            // The handler is attached in Start, so scenes loaded before Start are not seen.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnBattleLoaded;
        }

        /// <summary>
        /// A battle scene holds an EndMatch. Templates counted in one battle start again from zero
        /// unless already reached.
        /// </summary>
        private void OnBattleLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (EndMatch.instance == null) return;

            foreach (AchievementBase achievement in Achievements.Values)
            {
                // Only existing entries are reset. A reached level keeps its counter, so its
                // reward stays claimable.
                if (achievement.template.oneBattle && !achievement.IsUnlocked())
                {
                    achievement.ResetCounter();
                }
            }

            // Saves on every battle load, even when no counter changed.
            Save();
        }

        /// <summary>
        /// The base class returns no records. The stored list is read by a subclass.
        /// </summary>
        protected virtual SimpledAchievementBase[] LoadList()
        {
            return new SimpledAchievementBase[0];
        }

        /// <summary>
        /// Marks every entry as stored and refreshes the cloud save. Subclasses write the local
        /// prefs first.
        /// </summary>
        public virtual void Save()
        {
            foreach (AchievementBase achievement in Achievements.Values)
            {
                achievement.Saved();
            }

            if (!SantaClaus.HidePresents)
            {
                BralaVik.SaveCloud.CloudSaveManager.CreateNewSave();
            }
        }

        /// <summary>
        /// True when any entry has changed since its last Saved call.
        /// </summary>
        protected bool IsRequireSave()
        {
            return Achievements.Values.Any(x => x.IsNeedToSave());
        }

        protected List<SimpledAchievementBase> GetAchievementsInDictonary()
        {
            return Achievements.Values.Select(x => x.GetSimpledVersion()).ToList();
        }

        /// <summary>
        /// Called once a level's reward is taken; the subclass adds the currency.
        /// </summary>
        public virtual void AddRewardToPlayer(AchievementBase ach)
        {
        }

        /// <summary>
        /// The enabled templates of the achievement type, as a new list the caller may sort.
        /// </summary>
        public List<AchievementTemplate> GetAchevementsList()
        {
            return achievementsBank.Where(x => x.isEnabled && x.type == AchievementTemplate.AchType.achievement).ToList();
        }

        /// <summary>
        /// Null when no template in the bank has this id.
        /// </summary>
        public AchievementBase GetOrCreateAchievement(int id)
        {
            AchievementBase achievement;
            // The dictionary is checked first, so an entry whose template has left the bank is
            // still returned.
            if (Achievements.TryGetValue(id, out achievement)) return achievement;

            AchievementTemplate template = achievementsBank.Find(x => x.id == id);
            return template != null ? GetOrCreateAchievement(template) : null;
        }

        public AchievementBase GetOrCreateAchievement(AchievementTemplate template)
        {
            AchievementBase achievement;
            // Keyed by template.id, so two templates with the same id share one entry.
            if (!Achievements.TryGetValue(template.id, out achievement))
            {
                achievement = new AchievementBase(template);
                Achievements.Add(template.id, achievement);
            }

            return achievement;
        }

        /// <summary>
        /// Null while the player has no progress on this template.
        /// </summary>
        public AchievementBase GetAchievement(AchievementTemplate template)
        {
            AchievementBase achievement;
            return Achievements.TryGetValue(template.id, out achievement) ? achievement : null;
        }

        /// <summary>
        /// Pays the current level only when it is reached and not yet taken.
        /// </summary>
        public void ClaimReward(int id)
        {
            // An unknown id yields null here, which the check below handles.
            AchievementBase achievement = GetOrCreateAchievement(id);
            if (achievement != null && achievement.CanTakeReward())
            {
                achievement.GiveReward();
            }
        }

        /// <summary>
        /// Raises the counter of every enabled template that listens for this signal and whose
        /// conditions the signal meets. Quest templates count only while they sit in a quest slot.
        /// </summary>
        public void CallSignal(SignalParams signal)
        {
            bool changed = false;
            foreach (AchievementTemplate template in achievementsBank)
            {
                if (!template.isEnabled || template.signalType != signal.GetSignalLoc()) continue;

                bool isQuest = template.type == AchievementTemplate.AchType.challenge ||
                               template.type == AchievementTemplate.AchType.fixedChallenge;
                // Without a QuestManager, quest templates never count.
                if (isQuest && (QuestManager.Instance == null || !QuestManager.Instance.IsActiveQuest(template))) continue;

                if (!signal.CheckConditions(template.parameters)) continue;

                AchievementBase achievement = GetOrCreateAchievement(template);
                // The level is read before RiseCounter. With autoClaim, completion can already
                // move the entry to its next level, but the sound and message must describe the
                // level just reached.
                AchievementTemplate.ProgressionConfig level = achievement.GetCurrentLevel();
                int before = achievement.GetCounter();
                bool completed = achievement.RiseCounter();
                // The completed flag catches cases the counter comparison misses. For example, a
                // target of 1 reached from 0 with autoClaim ends back at 0.
                if (completed || achievement.GetCounter() != before)
                {
                    changed = true;
                    Announce(achievement, level, completed);
                }
            }

            if (changed)
            {
                // One save covers every template this signal touched.
                Save();
                // The windows' claim markers follow a completion at once.
                if (AchievementUI.Instance != null) AchievementUI.Instance.UpdateReadyMarkers();
                if (QuestUI.Instance != null) QuestUI.Instance.UpdateReadyMarkers();
            }
        }

        /// <summary>
        /// Plays the level's unlock sound (or the overlay's default) on completion, and tells the
        /// player of the progress as the template's progressAnnounceType asks.
        /// </summary>
        private void Announce(AchievementBase achievement, AchievementTemplate.ProgressionConfig level, bool completed)
        {
            AchievementTemplate template = achievement.template;
            AchievementsOverlay overlay = SingletonObject<AchievementsOverlay>.Instance;
            if (completed && SoundManager.Instance != null)
            {
                // The level's sound is used first, then the overlay's default. With neither,
                // nothing plays.
                AudioClip sound = level.unlockSound != null ? level.unlockSound : (overlay != null ? overlay.defaultUnlockSound : null);
                if (sound != null)
                {
                    SoundManager.Instance.PlayOneSound(sound, -1f);
                }
            }

            NotificationManager notifications = SingletonObject<NotificationManager>.Instance;
            // Messages need a NotificationManager and an announce type other than None. The sound
            // above needs neither.
            if (notifications == null || template.progressAnnounceType == AchievementProgressAnnounceType.None) return;

            if (completed)
            {
                // Completion is announced even for secret templates. Step messages such as "<name>
                // 3/10" are not sent for secret templates.
                notifications.SendNotification(template.GetNameText());
            }
            else if (template.progressAnnounceType == AchievementProgressAnnounceType.EachStep && level.progressValueToUnlock > 1 && !template.isSecret)
            {
                notifications.SendNotification(template.GetNameText() + " " + achievement.GetCounter() + "/" + level.progressValueToUnlock);
            }
        }
    }
}
