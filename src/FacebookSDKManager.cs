using UnityEngine;

/// <summary>
/// Facebook app events. No Facebook SDK is linked in this build, so events go to the log.
/// </summary>
public static class FacebookSDKManager
{
    public static void LogFacebookAchievedLevel(int level)
    {
        Debug.Log("Facebook: achieved level " + level);
    }
}
