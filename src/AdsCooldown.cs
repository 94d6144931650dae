using System;

/// <summary>
/// The pause between two rewarded ads offered after a battle.
/// </summary>
public static class AdsCooldown
{
    public static TimeSpan cooldown = TimeSpan.FromMinutes(5);

    static DateTime lastShown = DateTime.MinValue;

    public static bool IsCooldownPassed()
    {
        return DateTime.Now - lastShown >= cooldown;
    }

    public static void StartCooldown()
    {
        lastShown = DateTime.Now;
    }
}
