using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The defaults an achievement level falls back to when it sets no icon or unlock sound of its
    /// own.
    /// </summary>
    public class AchievementsOverlay : SingletonObject<AchievementsOverlay>
    {
        public Sprite defaultLockedIcon;
        public Sprite defaultUnlockedIcon;
        public Sprite defaultClaimedIcon;
        public AudioClip defaultUnlockSound;
    }
}
