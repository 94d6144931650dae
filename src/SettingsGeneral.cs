/*
 * Runs the general settings panel: sound, music, notification and FPS-limit toggles, steppers for
 * volume, graphics quality and network region, outside links, and a Google Play sign-out. Each
 * handler writes to the Settings or PlayerInfo singleton, then redraws its label and disables a
 * stepper button when its value reaches that end of the range. OpenWindow refreshes the labels and
 * calls the steppers with zero deltas. Start applies the stored region and frame-rate limit and
 * shows the logout button only for an authenticated Play Games session.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;


public class SettingsGeneral : MonoBehaviour
{
    [Header("Sound settings")] public Text volumeText;
    public Button minusVolumeButton;
    public Button plusVolumeButton;
    public Text soundFxText;
    public Text musicText;
    [Space(10)] public Text notifText;

    public Text graphicsText;
    public Button minusGraphicsButton;
    public Button plusGraphicsButton;
    public Text limitFPSText;

    public Text versionText;

    [Header("Colors")] public Color onColor;
    public Color offColor;

    [Space(10)] public Button logOutButton;

    public Text RegionText;
    public Button minusRegionButton;
    public Button plusRegionButton;


    private void Start()
    {
        // A zero delta re-clamps and redraws the stored region without moving it.
        SelectRegion(0);

        ApplyFPSLimit(SingletonObject<Settings>.Instance.LimitFPSEnabled);

        logOutButton.gameObject.SwitchActive(false);

        // The null test comes first, so IsAuthenticated is never called on a missing platform
        // instance.
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.IsAuthenticated())
            logOutButton.gameObject.SwitchActive(true);
    }

    public void OnOffSound()
    {
        SingletonObject<Settings>.Instance.SoundEnabled = !SingletonObject<Settings>.Instance.SoundEnabled;
        soundFxText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.SoundEnabled ? "common/ON" : "common/OFF").ToUpper();
        soundFxText.color = SingletonObject<Settings>.Instance.SoundEnabled ? onColor : offColor;

        SingletonObject<SoundManager>.Instance.SwitchSoundState(SingletonObject<Settings>.Instance.SoundEnabled);
    }

    public void OnOffMusic()
    {
        SingletonObject<Settings>.Instance.MusicEnabled = !SingletonObject<Settings>.Instance.MusicEnabled;
        musicText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.MusicEnabled ? "common/ON" : "common/OFF").ToUpper();
        musicText.color = SingletonObject<Settings>.Instance.MusicEnabled ? onColor : offColor;

        SingletonObject<SoundManager>.Instance.SwitchMusicState(SingletonObject<Settings>.Instance.MusicEnabled);
    }

    public void OnOffNotifications()
    {
        SingletonObject<Settings>.Instance.NotificationsEnabled = !SingletonObject<Settings>.Instance.NotificationsEnabled;
        notifText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.NotificationsEnabled ? "common/ON" : "common/OFF").ToUpper();
        notifText.color = SingletonObject<Settings>.Instance.NotificationsEnabled ? onColor : offColor;

        // Only switching off acts here; switching on just stores the flag.
        if (!SingletonObject<Settings>.Instance.NotificationsEnabled)
            OSNotificationManager.DisableNotifications();
    }

    public void ChangeVolume(float delta)
    {
        // Volume stays between 0 and 1, so a step that would pass either end stops at it.
        SingletonObject<Settings>.Instance.Volume = Mathf.Clamp(SingletonObject<Settings>.Instance.Volume + delta, 0f, 1f);
        SingletonObject<SoundManager>.Instance.SetVolumeMusic(SingletonObject<Settings>.Instance.Volume);
        // Shown as a rounded percent: a volume of 0.35 displays as 35%.
        volumeText.text = string.Format("{0}%", ( Mathf.RoundToInt(SingletonObject<Settings>.Instance.Volume * 100f) ));
        minusVolumeButton.interactable = SingletonObject<Settings>.Instance.Volume > 0f;
        plusVolumeButton.interactable = SingletonObject<Settings>.Instance.Volume < 1f;
    }

    public void OpenWindow()
    {
        versionText.UpdateText(string.Format("v {0}", Application.version));

        ChangeVolume(0f);
        ChangeQuality(0);

        soundFxText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.SoundEnabled ? "common/ON" : "common/OFF").ToUpper();
        musicText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.MusicEnabled ? "common/ON" : "common/OFF").ToUpper();
        notifText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.NotificationsEnabled ? "common/ON" : "common/OFF").ToUpper();
        limitFPSText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.LimitFPSEnabled ? "common/ON" : "common/OFF").ToUpper();

        soundFxText.color = SingletonObject<Settings>.Instance.SoundEnabled ? onColor : offColor;
        musicText.color = SingletonObject<Settings>.Instance.MusicEnabled ? onColor : offColor;
        notifText.color = SingletonObject<Settings>.Instance.NotificationsEnabled ? onColor : offColor;
        limitFPSText.color = SingletonObject<Settings>.Instance.LimitFPSEnabled ? onColor : offColor;
    }

    public void ChangeQuality(int value)
    {
        // Quality is an index into QualitySettings.names, clamped to its bounds. The uppercased
        // level name forms the localization key, so a level named High reads common/HIGH.
        SingletonObject<Settings>.Instance.Quality = Mathf.Clamp(SingletonObject<Settings>.Instance.Quality + value, 0, QualitySettings.names.Length - 1);
        graphicsText.text = I2.Loc.ScriptLocalization.Get("common/" + QualitySettings.names[SingletonObject<Settings>.Instance.Quality].ToUpper());
        minusGraphicsButton.interactable = SingletonObject<Settings>.Instance.Quality > 0;
        plusGraphicsButton.interactable = SingletonObject<Settings>.Instance.Quality < QualitySettings.names.Length - 1;
    }

    public void OnOffLimitFPS()
    {
        SingletonObject<Settings>.Instance.LimitFPSEnabled = !SingletonObject<Settings>.Instance.LimitFPSEnabled;
        limitFPSText.text = I2.Loc.ScriptLocalization.Get(SingletonObject<Settings>.Instance.LimitFPSEnabled ? "common/ON" : "common/OFF").ToUpper();
        limitFPSText.color = SingletonObject<Settings>.Instance.LimitFPSEnabled ? onColor : offColor;

        ApplyFPSLimit(SingletonObject<Settings>.Instance.LimitFPSEnabled);
    }

    private void ApplyFPSLimit(bool value)
    {
        if (value)
        {
            // With the limit on the target is 30 frames per second; with it off, 60.
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        Debug.Log("targetFrameRate = " + Application.targetFrameRate);
    }

    public void OpenMoreGames()
    {
        Application.OpenURL(SingletonDontDestroy<Constants>.Instance.MoreGamesUrl);
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL(SingletonDontDestroy<Constants>.Instance.facebookUrl);
    }

    public void CloudServicesButton()
    {
    }

    public void FacebookServicesButton()
    {
    }

    public void LogOutButton()
    {
        // If the player confirms, the handler starts the purchase effect, signs out of Play Games,
        // destroys the cloud save helper and disables cloud autoload, then quits the app.
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(I2.Loc.ScriptLocalization.Get("LOGOUT").ToUpper(), I2.Loc.ScriptLocalization.Get("LOGOUT_EXIT_REQUEST").ToUpper(), 
            () =>
            {
                SingletonObject<IAPManager>.Instance.StartPurchaseEffect();
                PlayGamesPlatform.Instance.SignOut();
                BralaVik.SaveCloud.GPServicesSaveLoad.Instance.Destroy();
                BralaVik.SaveCloud.CloudSaveManager.enableAutoloadCloud = false;
                BralaVik.SaveCloud.GPServicesSaveLoad.doneAction = false;
                // Quit is deferred by one second through Invoke instead of being called at once.
                this.Invoke(() => { Application.Quit(); }, 1f);
            }, null, "common/CONTINUE", "common/BACK");
    }

    public void OpenFeedback()
    {
        Application.OpenURL(SingletonDontDestroy<Constants>.Instance.FeedbackURL());
    }

    public void SelectRegion(int value)
    {
        // The region index is clamped to 0..3 and cast back to NetworkRegionOption. A step past
        // either end keeps the current region.
        int intValue = Mathf.Clamp((int)SingletonObject<PlayerInfo>.Instance.NetworkRegion + value, 0, 3);

        SingletonObject<PlayerInfo>.Instance.NetworkRegion = (NetworkRegionOption)intValue;

        // The enum member's name forms the localization key after common/.
        RegionText.text = ScriptLocalization.Get("common/" + SingletonObject<PlayerInfo>.Instance.NetworkRegion).ToUpper();

        minusRegionButton.interactable = intValue > 0;
        plusRegionButton.interactable = intValue < 3;
    }
}
