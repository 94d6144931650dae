using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads: the reward callback runs only when the player watched the ad to the end.
/// </summary>
public class AdsVideo : SingletonObject<AdsVideo>
{
    public string rewardedPlacementId = "rewardedVideo";

    public bool IsRewardedVideoReady()
    {
        return Advertisement.IsReady(rewardedPlacementId);
    }

    /// <summary>
    /// place names the offer that showed the ad, for statistics. Without a ready ad onFail (which
    /// may be null) runs at once.
    /// </summary>
    public void ShowRewardedAd(Action onSuccess, Action onFail, string place)
    {
        if (!IsRewardedVideoReady())
        {
            Fail(onFail);
            return;
        }

        Advertisement.Show(rewardedPlacementId, new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    AdsCooldown.StartCooldown();
                    AnalyticsHelper.AddEvent("RewardedAd", "place", place);
                    onSuccess();
                }
                else
                {
                    Fail(onFail);
                }
            }
        });
    }

    static void Fail(Action onFail)
    {
        if (onFail != null)
        {
            onFail();
        }
    }
}
