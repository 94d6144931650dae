/*
 * Extends the achievement manager for this game. It feeds game events to achievements as signals,
 * outside tutorial matches. It stores achievements in obscured prefs, pays currency rewards, and
 * animates a button while any reward can be claimed. UI ready markers are refreshed after each
 * scene load.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using BralaVik;
using BralaVik.SaveCloud;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Achievements {
    public class WUAchievementsManager : AchievementsManager {
        public UIAnimationScale button;

        protected override void Start() {
            base.Start();
            // The game event listener is attached on every scene load, taken off first so that an
            // event manager kept across loads holds it once; the scene already loaded gets it at once.
            SceneManager.sceneLoaded += OnSceneLoaded;
            OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            if (SingletonObject<GameEventManager>.Instance) {
                SingletonObject<GameEventManager>.Instance.RemoveUniversalListener(SignalListener);
                SingletonObject<GameEventManager>.Instance.AddUniversalListener(SignalListener);
            }

            // UI present in the new scene gets fresh ready markers.
            if (SingletonObject<AchievementUI>.Instance != null) {
                SingletonObject<AchievementUI>.Instance.UpdateReadyMarkers();
            }

            if (SingletonObject<QuestUI>.Instance != null) {
                SingletonObject<QuestUI>.Instance.UpdateReadyMarkers();
            }
        }

        private void SignalListener(GameEventTypeEnum type, SignalParams param) {
            if (param != null) {
                // If no end-match object exists, the event counts as non-tutorial and is passed
                // on.
                if (EndMatch.instance == null || !EndMatch.instance.isTutorial) {
                    this.CallSignal(param);
                }
            }
        }

        public override void Save() {
            // Nothing is written unless the base manager reports a save is required.
            if (!IsRequireSave()) {
                return;
            }

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(SAVESTRING, JsonHelper.ToJson(GetAchievementsInDictonary().ToArray()));
            base.Save();
        }

        protected override SimpledAchievementBase[] LoadList() {
            // When the obscured key is absent, the same key is read from plain PlayerPrefs.
            if (ObscuredPrefs.HasKey(SAVESTRING)) {
                return JsonHelper.FromJson<SimpledAchievementBase>(ObscuredPrefs.GetString(SAVESTRING));
            }

            return JsonHelper.FromJson<SimpledAchievementBase>(PlayerPrefs.GetString(SAVESTRING));
        }

        public override void AddRewardToPlayer(AchievementBase ach) {
            foreach (CurrencyCost reward in ach.GetCurrentLevel().rewards) {
                // Rewards with zero or negative cost are skipped; the base reward handling runs
                // afterwards either way.
                if (reward.cost <= 0) {
                    continue;
                }

                SingletonObject<CurrencyManager>.Instance.AddCurrency(reward, 1.0f, true);
            }

            base.AddRewardToPlayer(ach);
        }

        void Update() {
            if (this.button != null) {
                // Checked every frame. The first claimable achievement keeps the button enabled
                // and stops the scan; if none is claimable, the button is disabled.
                foreach (var item in this.Achievements) {
                    if (item.Value.CanTakeReward()) {
                        if (!this.button.enabled) {
                            this.button.enabled = true;
                        }

                        return;
                    }
                }

                if (this.button.enabled) {
                    this.button.enabled = false;
                }
            }
        }
    }
}
