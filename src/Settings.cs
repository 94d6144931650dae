using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs: controls, sensitivity, sound, music, volume,
/// notifications, graphics quality and the frame limit.
/// </summary>
public class Settings : SingletonObject<Settings>
{
    const string ControlTypeKey = "settings.control";
    const string InvertYKey = "settings.invertY";
    const string SensetivityKey = "settings.sensetivity";
    const string VolumeKey = "settings.volume";
    const string SoundKey = "settings.sound";
    const string MusicKey = "settings.music";
    const string NotificationsKey = "settings.notifications";
    const string LimitFPSKey = "settings.limitFPS";
    const string QualityKey = "settings.quality";

    public ControlTypeEnum ControlType
    {
        get { return (ControlTypeEnum)PlayerPrefs.GetInt(ControlTypeKey, (int)ControlTypeEnum.Stick); }
        set { PlayerPrefs.SetInt(ControlTypeKey, (int)value); }
    }

    public bool InvertY
    {
        get { return GetBool(InvertYKey, false); }
        set { SetBool(InvertYKey, value); }
    }

    /// <summary>
    /// Steps from 0 to 20; the camera takes (Sensetivity - 5) / 10.
    /// </summary>
    public int Sensetivity
    {
        get { return PlayerPrefs.GetInt(SensetivityKey, 10); }
        set { PlayerPrefs.SetInt(SensetivityKey, value); }
    }

    /// <summary>
    /// Music volume, 0 to 1.
    /// </summary>
    public float Volume
    {
        get { return PlayerPrefs.GetFloat(VolumeKey, 1f); }
        set { PlayerPrefs.SetFloat(VolumeKey, value); }
    }

    public bool SoundEnabled
    {
        get { return GetBool(SoundKey, true); }
        set { SetBool(SoundKey, value); }
    }

    public bool MusicEnabled
    {
        get { return GetBool(MusicKey, true); }
        set { SetBool(MusicKey, value); }
    }

    public bool NotificationsEnabled
    {
        get { return GetBool(NotificationsKey, true); }
        set { SetBool(NotificationsKey, value); }
    }

    /// <summary>
    /// On: 30 frames per second; off: 60.
    /// </summary>
    public bool LimitFPSEnabled
    {
        get { return GetBool(LimitFPSKey, false); }
        set { SetBool(LimitFPSKey, value); }
    }

    /// <summary>
    /// An index into QualitySettings.names (0 skips the ships' fire effects); the highest by default.
    /// </summary>
    public int Quality
    {
        get { return PlayerPrefs.GetInt(QualityKey, QualitySettings.names.Length - 1); }
        set { PlayerPrefs.SetInt(QualityKey, value); }
    }

    static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
