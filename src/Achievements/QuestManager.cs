/*
 * Keeps a list of timed quest slots, each holding a random enabled challenge achievement, and
 * refills empty slots by server time at one quest per hoursStep hours. Start loads the saved slots
 * and date, rebuilds each slot's achievement from its id, then refreshes. Update refreshes once a
 * minute and subscribes to premium changes, which alter both capacity and step. A reset swaps a
 * slot's quest in place and doubles its next price; a cancel empties the slot and starts the
 * refill clock. Slots and the clock are saved as JSON to obscured prefs, then a cloud save is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using CodeStage.AntiCheat.ObscuredTypes;
using BralaVik;
using BralaVik.SaveCloud;
using I2.Loc;
using UnityEngine;

namespace Achievements {
    public class QuestManager : SingletonDontDestroy<QuestManager>, ISerializableObjectJson {
        public const int maxQuestsVip = 4;

        [Serializable]
        public class TimedQuestSlot {
            [SerializeField]
            public int achId;

            [SerializeField]
            public int resets;

            /// <summary>
            /// A property, so JsonUtility does not store it; after loading only achId is filled
            /// until Start rebuilds it.
            /// </summary>
            public AchievementBase achievement { get; set; }

            public bool IsActive() {
                // An achId of 0 marks an empty slot.
                return this.achId != 0;
            }
        }

        public List<TimedQuestSlot> questSlots = new List<TimedQuestSlot>();

        /// <summary>
        /// Hours between new quests: 6 with premium, 8 without.
        /// </summary>
        public int hoursStep {
            get {
                return SingletonObject<CurrencyManager>.Instance.PremiumIsActive ? 6 : 8;
            }
        }

        /// <summary>
        /// Slot capacity: 4 with premium, 3 without.
        /// </summary>
        public int maxQuests {
            get {
                return SingletonObject<CurrencyManager>.Instance.PremiumIsActive ? QuestManager.maxQuestsVip : 3;
            }
        }

        public AchievementTemplate cumulativeQuest;
        public CurrencyCost resetPrice;
        public int unlockFromLevel;

        private CurrencyManager attachedCurrencyManager;

        void Start() {
            // Loading must come first, since the loaded slots carry only ids for the loop below.
            this.Load();

            foreach (TimedQuestSlot slot in this.questSlots) {
                if (slot.achId != 0) {
                    slot.achievement = AchievementsManager.Instance.GetOrCreateAchievement(slot.achId);
                }
            }

            this.UpdateQuestList();
        }

        public Action OnListChange;

        /// <summary>
        /// MinValue means no refill is pending because the list was full. Otherwise the next quest
        /// is due hoursStep after this time.
        /// </summary>
        private DateTime timedQuestsDate = DateTime.MinValue;

        /// <summary>
        /// Starts near 60, so the first refresh comes about a second after start.
        /// </summary>
        private float minuteTimer = 59f;

        void Update() {
            if (SingletonObject<CurrencyManager>.Instance == null) {
                return;
            }

            // If the currency manager instance is replaced, the handler moves from the old one to
            // the new one, so it is subscribed on one instance only.
            if (this.attachedCurrencyManager == null || this.attachedCurrencyManager != SingletonObject<CurrencyManager>.Instance) {
                if (this.attachedCurrencyManager != null) {
                    this.attachedCurrencyManager.eventPremiumChange -= OnPremiumChange;
                }

                SingletonObject<CurrencyManager>.Instance.eventPremiumChange += OnPremiumChange;

                this.attachedCurrencyManager = SingletonObject<CurrencyManager>.Instance;
            }

            this.minuteTimer += Time.deltaTime;
            if (this.minuteTimer > 60f) {
                this.minuteTimer = 0f;
                UpdateQuestList();
            }
        }

        public bool IsUnlocked() {
            if (SingletonObject<CurrencyManager>.Instance == null) {
                return false;
            }

            // With unlockFromLevel 5, quests unlock once CurrentLevel reaches 4.
            return this.unlockFromLevel <= SingletonObject<CurrencyManager>.Instance.CurrentLevel + 1;
        }

        protected void OnPremiumChange(bool start) {
            UpdateQuestList();
        }

        private void UpdateQuestList() {
            if (!this.IsUnlocked()) {
                return;
            }

            if (SingletonDontDestroy<ServerTiming>.Instance == null) {
                return;
            }

            if (!SingletonDontDestroy<ServerTiming>.Instance.isInitilized) {
                return;
            }

            bool atleastOneNewAdded = false;

            int count = this.questSlots.Count;
            // Each pass over a free slot adds a quest only if a full step has passed, then moves
            // the clock one step, so missed steps are caught up. With step 8, max 3, one slot, and
            // a clock 17h old, both free slots fill. From MinValue every free slot fills, since
            // MinValue plus a few steps is always in the past.
            for (int i = 0; i < this.maxQuests - count; i++) {
                if (this.timedQuestsDate == DateTime.MinValue || this.timedQuestsDate.AddHours(hoursStep) <= SingletonDontDestroy<ServerTiming>.Instance.dateTime) {
                    var template = this.GenerateQuest();
                    this.AddNewQuest(template);
                    this.timedQuestsDate = this.timedQuestsDate.AddHours(hoursStep);
                    atleastOneNewAdded = true;
                    Debug.Log("QuestManager: added quest " + template.id);
                }
            }

            // Once full, the clock is cleared, so a later cancel starts a new wait from that
            // moment.
            if (this.questSlots.Count == this.maxQuests) {
                this.timedQuestsDate = DateTime.MinValue;
            }

            // Saving and the list event happen only when a quest was added.
            if (atleastOneNewAdded) {
                this.Save();

                if (this.OnListChange != null) {
                    this.OnListChange();
                }
            }
        }

        /// <summary>
        /// Picks uniformly among enabled challenge templates that no active slot holds.
        /// </summary>
        private AchievementTemplate GenerateQuest() {
            List<AchievementTemplate> questTemplates = AchievementsManager.Instance.achievementsBank;
            List<AchievementTemplate> candidates = new List<AchievementTemplate>();

            foreach (AchievementTemplate template in questTemplates) {
                if (!template.isEnabled || template.type != AchievementTemplate.AchType.challenge) {
                    continue;
                }

                bool alreadyInList = false;
                foreach (TimedQuestSlot quest in this.questSlots) {
                    if (quest != null && quest.IsActive() && template.id == quest.achId) {
                        alreadyInList = true;
                        break;
                    }
                }

                if (!alreadyInList) {
                    candidates.Add(template);
                }
            }

            // The integer Random.Range excludes its upper bound, so any candidate index can be
            // chosen.
            return candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }

        private void AddNewQuest(AchievementTemplate newQuest) {
            this.AddNewQuest(newQuest, -1);
        }

        /// <summary>
        /// A slot of -1 appends; any other value inserts at that index, so a replaced quest keeps
        /// its position.
        /// </summary>
        private void AddNewQuest(AchievementTemplate newQuest, int slot) {
            var newSlot = new TimedQuestSlot() {
                achievement = AchievementsManager.Instance.GetOrCreateAchievement(newQuest),
                achId = newQuest.id
            };

            if (slot == -1) {
                this.questSlots.Add(newSlot);
            } else {
                this.questSlots.Insert(slot, newSlot);
            }
        }

        /// <summary>
        /// Only the first active slot whose achievement id matches is reset.
        /// </summary>
        public void ResetQuest(AchievementTemplate achTemplate) {
            for (int i = 0; i < this.questSlots.Count; i++) {
                if (this.questSlots[i].IsActive() && this.questSlots[i].achievement.id == achTemplate.id) {
                    this.ResetQuest(i);
                    this.Save();

                    return;
                }
            }
        }

        private void ResetQuest(int slot) {
            // The new quest is drawn while the old slot is still in the list, so the replaced
            // quest cannot be drawn again.
            var newQuest = this.GenerateQuest();

            int resets = this.questSlots[slot].resets;

            // The old achievement's progress is cleared and achievements are saved before the slot
            // is dropped.
            this.questSlots[slot].achievement.Clear();
            AchievementsManager.Instance.Save();

            this.questSlots.RemoveAt(slot);
            this.AddNewQuest(newQuest, slot);

            // The reset count carries over plus one (2 becomes 3), which doubles the next reset
            // price.
            this.questSlots[slot].resets = resets += 1;
        }

        public void CancelQuest(AchievementTemplate achTemplate) {
            for (int i = 0; i < this.questSlots.Count; i++) {
                if (this.questSlots[i].IsActive() && this.questSlots[i].achievement.id == achTemplate.id) {
                    this.CancelQuest(i);
                    this.Save();
                    return;
                }
            }
        }

        private void CancelQuest(int slot) {
            this.questSlots[slot].achievement.Clear();
            AchievementsManager.Instance.Save();
            this.questSlots.RemoveAt(slot);

            // The clock starts now only if no refill was pending; otherwise the earlier schedule
            // is kept.
            if (this.timedQuestsDate == DateTime.MinValue) {
                this.timedQuestsDate = SingletonDontDestroy<ServerTiming>.Instance.dateTime;
            }

            // The notification is armed only when this cancel opened the first free slot. It fires
            // hoursStep hours later (days 0, hours hoursStep).
            if (this.questSlots.Count == this.maxQuests - 1) {
                OSNotificationManager.ArmNotification(OSNotificationManager.TaskId.timedQuests, new TimeSpan(0, this.hoursStep, 0, 0));
            }
        }

        public bool IsActiveQuest(AchievementTemplate template) {
            // True when any slot, active or not, holds this template's id.
            return this.questSlots.Count(x => x.achId == template.id) > 0;
        }

        public const string QuestKey = "quests";
        public const string TimedQuestDateKey = "timedDate";

        protected Dictionary<string, object> jsonDataDict;
        public virtual string GetDataInJson() {

            jsonDataDict = new Dictionary<string, object>();
            {
                // The date is written with ToString and read back with DateTime.Parse; both use
                // the current culture's format.
                this.jsonDataDict[TimedQuestDateKey] = this.timedQuestsDate.ToString();
                // The slot list is stored as a JSON string nested inside the MiniJson dictionary.
                this.jsonDataDict.Add(QuestKey, JsonHelper.ToJson(this.questSlots.ToArray()));
            }
            return MiniJson.Json.Serialize(jsonDataDict);
        }

        public virtual void LoadDataFromJson(string jsonData) {
            // An empty string, meaning nothing was saved, leaves the defaults in place.
            if (!string.IsNullOrEmpty(jsonData)) {
                jsonDataDict = MiniJson.Json.Deserialize(jsonData) as Dictionary<string, object>;
                if (jsonDataDict.ContainsKey(TimedQuestDateKey)) {
                    this.timedQuestsDate = DateTime.Parse(jsonDataDict[TimedQuestDateKey] as string);
                }
                {
                    // The whole list is replaced. Slot achievements stay unset until Start fills
                    // them.
                    this.questSlots = JsonHelper.FromJson<TimedQuestSlot>(jsonDataDict[QuestKey] as string).ToList();
                }
            }
        }

        #region serialization

        public virtual void Load() {
            // The prefs key and the JSON key share the name "quests".
            string jsonData = ObscuredPrefs.GetString(QuestKey, string.Empty);
            LoadDataFromJson(jsonData);
        }

        public virtual void Save() {
            // Nothing is written while SantaClaus.HidePresents is set.
            if (SantaClaus.HidePresents) {
                return;
            }

            string jsonData = this.GetDataInJson();
            ObscuredPrefs.SetString(QuestKey, jsonData);
            CloudSaveManager.CreateNewSave();
        }

        #endregion
        /// <summary>
        /// For a free slot this is when it fills: the clock plus steps counted from the first free
        /// index. With one filled slot, max 3 and step 8, slot 1 gets clock+8h and slot 2 gets
        /// clock+16h. Filled or out-of-range slots get the clock itself.
        /// </summary>
        public DateTime GetTimeForSlot(int slotId) {
            int count = this.questSlots.Count;
            int i = 0;
            while (count < this.maxQuests) {
                if (slotId == count) {
                    return this.timedQuestsDate.AddHours((1 + i) * hoursStep);
                }

                count++;
                i++;
            }

            return this.timedQuestsDate;
        }

        public void OnLevelup() {
            this.UpdateQuestList();
        }

        public CurrencyCost GetResetPriceForTemplate(AchievementTemplate achievement) {
            foreach (TimedQuestSlot quest in this.questSlots) {
                if (achievement.id == quest.achId) {
                    // The price is scaled by 2 to the power of resets: 0 resets gives the base
                    // price, 2 resets gives four times it.
                    return new CurrencyCost(SingletonDontDestroy<QuestManager>.Instance.resetPrice, Mathf.Pow(2f, quest.resets));
                }
            }

            return SingletonDontDestroy<QuestManager>.Instance.resetPrice;
        }
    }
}
