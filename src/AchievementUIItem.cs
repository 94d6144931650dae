/*
 * One row of the achievements list, filled from its Achievement template each time the object is
 * enabled. It sets the texts and the progress bar, picks an icon for the claimable, claimed or
 * locked state, shows up to two reward previews and runs a pulse effect while a reward waits.
 * Without a template the object turns itself off. Claim pays through the manager and shows the
 * reward box. Once nothing more is claimable, it redraws the row by calling OnEnable again.
 */
using System.Collections;
using System.Collections.Generic;
using Achievements;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIItem : MonoBehaviour
    {
        public Text CaptionName;
        public Text CaptionDesc;
        public Text CaptionCount;

        public GameObject progressUnderlay;
        public Image progressOverlay;

        public GameObject unlockedLabel;

        public Image Icon;
        public Achievements.AchievementTemplate Achievement { get; set; }

        public CurrencyDrawable RewardGroup1;
        public CurrencyDrawable RewardGroup2;

        public UIAnimationScale effect;
        
        public AudioClip ClaimSound;

        protected virtual void OnEnable()
        {
            // The effect is stopped first so a row redrawn in another state does not keep pulsing.
            // It is switched on again below only when a reward can be taken.
            if (effect != null)
            {
                effect.Reset();
                effect.enabled = false;
            }
            if (Achievement != null)
            {
                AchievementBase achievement = AchievementsManager.Instance.GetOrCreateAchievement(Achievement);
                CaptionName.text = Achievement.GetNameText();
                CaptionDesc.text = Achievement.GetDescriptionText();
                if (achievement != null)
                {
                    AchievementTemplate.ProgressionConfig config = achievement.GetCurrentLevel();
                    
                    // The counter text appears only for multi-step levels, such as "3/10". A
                    // one-step level leaves it empty.
                    CaptionCount.text = achievement.GetMaxCounter() > 1
                        ? string.Format("{0}", achievement.GetShortStatus())
                        : string.Empty;

                    if (!achievement.IsUnlocked() && !achievement.template.hideProgressInUI)
                    {
                        progressUnderlay.SetActive(true);
                        // Fraction of the current level: a counter of 3 out of 10 gives 0.3. A
                        // zero target shows a full bar.
                        progressOverlay.fillAmount = achievement.GetMaxCounter() != 0 ? (float)achievement.GetCounter() / (float)achievement.GetMaxCounter() : 1f;
                    }
                    else
                    {
                        progressUnderlay.SetActive(false);
                        // Together these two tests mean IsCompleted: the target is reached and the
                        // reward is taken.
                        if (achievement.IsUnlocked() && !achievement.CanTakeReward())
                        {
                            unlockedLabel.SetActive(true);
                        }
                    }
                    
                    // Each state's icon falls back to the overlay's default sprite when the level
                    // leaves it unset.
                    if (achievement.CanTakeReward())
                    {
                        Icon.sprite = config.unlockedIcon != null ? config.unlockedIcon : SingletonObject<AchievementsOverlay>.Instance.defaultUnlockedIcon;

                        if (effect != null)
                        {
                            effect.enabled = true;
                        }
                    }
                    else if (achievement.IsCompleted())
                    {
                        Icon.sprite = config.claimedIcon != null ? config.claimedIcon : SingletonObject<AchievementsOverlay>.Instance.defaultClaimedIcon;
                    }
                    else
                    {
                        Icon.sprite = config.lockedIcon != null ? config.lockedIcon : SingletonObject<AchievementsOverlay>.Instance.defaultLockedIcon;
                    }

                    // Reward previews come from the current level. Slots beyond the rewards array
                    // are hidden, so a single reward shows RewardGroup1 and hides RewardGroup2.
                    if (!achievement.IsCompleted())
                    {
                        CurrencyCost[] rewards = achievement.GetCurrentLevel().rewards;
                        if (rewards.Length > 0 && RewardGroup1)
                        {
                            RewardGroup1.Draw(rewards[0]);
                        }
                        else if (RewardGroup1)
                        {
                            RewardGroup1.gameObject.SetActive(false);
                        }

                        if (rewards.Length > 1 && RewardGroup2)
                        {
                            RewardGroup2.Draw(rewards[1]);
                        }
                        else if (RewardGroup2)
                        {
                            RewardGroup2.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (RewardGroup1)
                        {
                            RewardGroup1.gameObject.SetActive(false);
                        }

                        if (RewardGroup2)
                        {
                            RewardGroup2.gameObject.SetActive(false);
                        }
                    }

                    // AutoClaim yields nothing, so this coroutine ends at once.
                    if (Achievement.autoClaim && achievement.CanTakeReward())
                    {
                        StartCoroutine(AutoClaim());
                    }
                }
            }
            else
            {
                ExtensionMethods.SwitchActive(this.gameObject, false);
            }
        }

        private IEnumerator AutoClaim()
        {
           yield break;
        }

        public virtual void Claim()
        {
            // Uses GetAchievement rather than GetOrCreate, so a template with no progress entry
            // claims nothing.
            AchievementBase item =
                AchievementsManager.Instance.GetAchievement(Achievement);
            if (item != null && item.CanTakeReward())
            {
                // The box is shown from the current level before ClaimReward, because paying can
                // advance the entry to its next level.
                SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward(item.GetCurrentLevel().rewards, null, "common/OK");

                AchievementsManager.Instance.ClaimReward(Achievement.id);

                // Paying normally leaves nothing claimable. A next level starts again at counter
                // 0, and the last level is marked taken. So the row is redrawn, the sound played
                // and the effect stopped.
                if (!item.CanTakeReward())
                {
                    OnEnable();
                    if (ClaimSound != null)
                    {
                        SoundManager.Instance.PlayOneSound(ClaimSound, -1f);
                    }
                    if (effect)
                    {
                        effect.Reset();
                        effect.enabled = false;
                    }
                }
            }
            
        }
    }
