namespace Achievements
{
    /// <summary>
    /// How an achievement tells the player of its progress: not at all, only when a level is
    /// reached, or also at each step of a level that needs more than one.
    /// </summary>
    public enum AchievementProgressAnnounceType
    {
        None = 0,
        Unlock = 1,
        EachStep = 2,
    }
}
