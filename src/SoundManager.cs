/*
 * Plays the game's audio through a few AudioSources: looping music, one-shot interface sounds,
 * engine and water loops tied to the current ShipEffect, and a torpedo warning loop. Most volumes
 * are a base value times Settings.Instance.Volume, and Settings' sound and music switches gate
 * playback. Named themes go through PlayMusic, which also ends the battle-final fade.
 * StartFinalMusic begins that fade, and Update raises the volume toward a target each frame.
 * Torpedo warnings are driven by writing TorpedoSignalDistance, which LateUpdate turns into a
 * pitch and resets every frame.
 */
using UnityEngine;

/// <summary>
/// Менеджер для проигровывания всех звуков в игре.
/// </summary>
public class SoundManager : SingletonObject<SoundManager>
{
    [Header("Sources")]
    /// <summary>
    /// Источник звука для музыки.
    /// </summary>
    public AudioSource musicSource;
    /// <summary>
    /// Источник звука для интерфейса.
    /// </summary>
    public AudioSource soundSource;
    /// <summary>
    /// Источник звука для Двигателя корабля.
    /// </summary>
    public AudioSource engineSource;
    /// <summary>
    /// Источник звука для звука обтекаемой кораблем воды.
    /// </summary>
    public AudioSource waterSource;
    public AudioSource torpedoSignalSource;

    [Header("Clips")]
    /// <summary>
    /// Мелодия главного меню.
    /// </summary>
    public AudioClip mainMusicTheme;
    /// <summary>
    /// Мелодиия на экране загрузки.
    /// </summary>
    public AudioClip loadingMusicTheme;
    public AudioClip matchmakingMusicTheme;
    /// <summary>
    /// Мелодии для боевой сцены.
    /// </summary>
    public AudioClip[] battleMusics;
    /// <summary>
    /// Эмбиент-звук в главном меню.
    /// </summary>
    public AudioClip mainAmbient;
    public AudioClip battleFinalMusic;

    public UniversalSound[] sounds;

    public enum UniversalSoundEnum
    {
        ok,
        error,
    }
    /// <summary>
    /// Set only by PlayShipEffect; engine and water playback and SetVolume read it.
    /// </summary>
    private ShipEffect currentShipEffect;

    /// <summary>
    /// A nonzero value on a frame plays the warning; LateUpdate resets it to zero, so it must be
    /// written every frame to keep the signal on.
    /// </summary>
    public float TorpedoSignalDistance;
    /// <summary>
    /// Set by StartFinalMusic and cleared by any PlayMusic call; while true, Update drives the
    /// music volume.
    /// </summary>
    bool finalMusicPlaying = false;

    [System.Serializable]
    public class UniversalSound
    {
        public UniversalSoundEnum type;
        public AudioClip sound;
    }

    [Header("Sound settings")]
    public float soundVolume = 0.6f;
    public float musicVolume = 1;
    public float mainMenuAmbientVolume = 1;

    protected override void Awake()
    {
        base.Awake();
        if (musicSource == null)
        {
            Debug.LogError("Error. Music source = NULL");
        } else
        {
            // Keeps these sources silent until they are played explicitly.
            musicSource.playOnAwake = false;
        }

        if (soundSource == null)
        {
            Debug.LogError("Error. Sound source = NULL");
        } else
        {
            soundSource.playOnAwake = false;
        }
    }

    /// <summary>
    /// Перегруженная функция(в дочерних классах) для проигровывания музыки.
    /// Предыдущая мелодия останавливается и запускается новая.
    /// </summary>
    /// <param name="clip">Аудио клип с мелодией</param>
    public virtual void PlayMusic(AudioClip clip, float volume = -1)
    {
        if (clip != null && musicSource != null)
        {
            musicSource.Stop();
            musicSource.clip = clip;
            musicSource.loop = true;
            // Example: musicVolume 1 and Settings volume 0.5 give 0.5 by default; passing 0.8
            // gives 0.4.
            musicSource.volume = volume < 0? musicVolume * Settings.Instance.Volume : volume * Settings.Instance.Volume;
            // The clip and volume are set even with music off, so a later SwitchMusicState(true)
            // plays this clip.
            if (Settings.Instance.MusicEnabled)
            {
                musicSource.Play();
            }
        } else if (clip == null)
        {
            musicSource.Stop();
            musicSource.clip = clip;
        }

        // Every call, a null clip included, ends the final-music fade, so Update stops overriding
        // the volume.
        finalMusicPlaying = false;
    }

    public virtual void SwitchMusicState(bool state)
    {
        if (musicSource != null)
        {
            if (state)
            {
                // Plays whatever clip is assigned; Settings' switches are not checked here.
                musicSource.Play();
            } else
            {
                musicSource.Stop();
            }
        }
    }

    public virtual void SwitchSoundState(bool state)
    {
        // Only the water source is toggled, and it also carries the menu ambient from PlayAmbient.
        if (waterSource != null)
        {
            if (state)
            {
                waterSource.Play();
            } else
            {
                waterSource.Stop();
            }
        }
    }

    /// <summary>
    /// Перегруженная функция(в дочерних классах) для настройки громкости музыки.
    /// </summary>
    /// <param name="volume">Значение громкости</param>
    public virtual void SetVolumeMusic(float volume)
    {
        if (musicSource != null)
        {
            // Replaces the music volume with the base volume times the given factor.
            musicSource.volume = musicVolume * volume;
        }
    }

    /// <summary>
    /// Перегруженная функция(в дочерних классах) для настройки громкости музыки, двигателя и звука воды.
    /// </summary>
    /// <param name="volume">Значение громкости</param>
    public virtual void SetVolume(float volume)
    {
        if (musicSource != null)
        {
            musicSource.volume = musicVolume * volume;
        }

        // Engine and water are rescaled only after a ship effect has been set.
        if (engineSource != null && currentShipEffect != null)
        {
            engineSource.volume = currentShipEffect.engineVolume * volume;
        }

        if (waterSource != null && currentShipEffect != null)
        {
            waterSource.volume = currentShipEffect.waterVolume * volume;
        }
    }

    /// <summary>
    /// Перегруженная функция(в дочерних классах) для проигровывания звуков, смешивает семплы друг с другом,
    /// короткие звуки типа выстрелов стоит проигровать именно этой функцией.
    /// </summary>
    /// <param name="clip">Аудио клип со звуком</param>
    public virtual void PlayOneSound(AudioClip clip, float volume = -1)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return;
        }

        if (soundSource != null && clip != null)
        {
            // PlayOneShot lets clips overlap; for example, soundVolume 0.6 times Settings volume
            // 0.5 plays at 0.3.
            soundSource.PlayOneShot(clip, volume < 0 ? soundVolume * Settings.Instance.Volume : volume * Settings.Instance.Volume);
        }
    }
    public virtual void PlayOneSourceSound(AudioClip clip, float volume = -1)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return;
        }

        if (soundSource != null && clip != null)
        {
            // Unlike PlayOneSound, this replaces the source's clip and cuts the clip it was
            // playing.
            soundSource.Stop();
            soundSource.clip = clip;
            soundSource.volume = volume < 0 ? soundVolume * Settings.Instance.Volume : volume * Settings.Instance.Volume;
            soundSource.Play();
        }
    }

    public virtual void PlayOneSound(UniversalSoundEnum soundType)
    {
        // Uses the first entry in sounds with the requested type.
        PlayOneSound(System.Linq.Enumerable.FirstOrDefault(sounds, x => x.type == soundType).sound);
    }

    public virtual AudioSource PlaySound(AudioClip clip, Transform emitter, bool attachToParent = true, bool play = true, bool loop = false, float volume = -1)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return null;
        }

        // Creates a temporary object at the emitter's position. A played, non-looping source is
        // destroyed after clip.length; looping or unplayed ones stay with the caller. With sound
        // off, the method returns null.
        GameObject soundOBJ = new GameObject("Audio: " + clip.name);
        soundOBJ.transform.position = emitter.position;
        if (attachToParent)
        {
            soundOBJ.transform.parent = emitter;
        }
        AudioSource src = soundOBJ.AddComponent<AudioSource>();
        src.clip = clip;
        src.loop = loop;
        src.volume = volume < 0 ? soundVolume * Settings.Instance.Volume : volume * Settings.Instance.Volume;

        if (play)
        {
            src.Play();
            if (!loop)
            {
                Destroy(soundOBJ, clip.length);
            }
        }

        return src;
    }

    public virtual void PlayMain(float volume = -1)
    {
        Debug.Log("PlayMain");
        PlayMusic(mainMusicTheme, volume);
    }

    public virtual void PlayMatchmakingTheme(float volume = -1)
    {
        Debug.Log("PlayMatchmakingTheme");
        PlayMusic(matchmakingMusicTheme, volume);
    }

    public virtual void PlayLoadingMusic(float volume = -1)
    {
        PlayMusic(loadingMusicTheme, volume);
    }

    public virtual void PlayRandomBattleMusic(float volume = -1)
    {
        if (battleMusics != null && battleMusics.Length > 0)
        {
            // The int overload of Random.Range excludes its maximum, so any index from 0 to Length
            // - 1 can be picked.
            PlayMusic(battleMusics[Random.Range(0, battleMusics.Length)], volume);
        }
    }

    public void PlayEngine(ShipEffect shipEffect)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return;
        }
        // Plays the clip of currentShipEffect, so the effect must be stored first, as
        // PlayShipEffect does.
        if (currentShipEffect != null && currentShipEffect.engineSound != null)
        {
            engineSource.clip = currentShipEffect.engineSound;
            engineSource.volume = currentShipEffect.engineVolume * Settings.Instance.Volume;
            engineSource.Play();
        }
    }

    public void StopEngine()
    {
        engineSource.Stop();
    }

    public void setEngineSpeed(float currentSpeedRatio, ShipEffect shipEffect)
    {
        if (engineSource.isPlaying)
        {
            // Mathf.Lerp clamps the ratio to 0..1; for example, ratio 0.5 with pitches 0.8 and 1.2
            // gives 1.0. Pitch changes only while the engine is playing.
            engineSource.pitch = Mathf.Lerp(shipEffect.enginePitchMin, shipEffect.enginePitchMax, currentSpeedRatio);
        }
    }

    public void PlayShipEffect(ShipEffect shipEffect)
    {
        // Stored before playing, because PlayEngine and PlayWater read the field.
        currentShipEffect = shipEffect;
        PlayEngine(shipEffect);
        PlayWater(shipEffect);
    }

    public void PlayWater(ShipEffect shipEffect)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return;
        }
        if (currentShipEffect != null && currentShipEffect.engineSound != null)
        {
            waterSource.Stop();
            waterSource.clip = currentShipEffect.waterSound;
            waterSource.volume = currentShipEffect.waterVolume * Settings.Instance.Volume;
            waterSource.Play();
        }
    }

    public void PlayAmbient()
    {
        // Uses the water source, so the ambient and the ship's water sound replace each other.
        if (waterSource != null && mainAmbient != null)
        {
            waterSource.Stop();
            waterSource.clip = mainAmbient;
            waterSource.volume = mainMenuAmbientVolume * Settings.Instance.Volume;
            waterSource.Play();
        }
    }

    void LateUpdate()
    {
        if (TorpedoSignalDistance != 0)
        {
            // Pitch is 200 times the distance, clamped to 1..2; for example, 0.0025 gives 1,
            // 0.0075 gives 1.5, and 0.02 gives 2.
            PlayTorpedoSignal(Mathf.Clamp(200 * TorpedoSignalDistance, 1.0f, 2.0f));
        } else
        {
            StopTorpedoSignal();
        }
        // Cleared so the signal stops unless it is written again next frame.
        TorpedoSignalDistance = 0;
    }

    public void PlayTorpedoSignal(float pitch)
    {
        if (!Settings.Instance.SoundEnabled)
        {
            return;
        }
        torpedoSignalSource.pitch = pitch;
        // Repeated frames only change the pitch; volume is set and playback started just once.
        if (!torpedoSignalSource.isPlaying)
        {
            torpedoSignalSource.volume = Settings.Instance.Volume;
            torpedoSignalSource.Play();
        }
    }

    public void StopTorpedoSignal()
    {
        torpedoSignalSource.pitch = 1;
        torpedoSignalSource.Stop();
    }

    public float finalCoefficient { get; set; }
    public void StartFinalMusic(float coefficient)
    {
        // Adds 0.2 and caps at 1, so 0.5 becomes 0.7 and 0.9 becomes 1. It is updated before the
        // early return, so later calls move the fade target.
        finalCoefficient = Mathf.Min(coefficient + 0.2f, 1);
        if (finalMusicPlaying || !battleFinalMusic)
        {
            return;
        }
        finalMusicPlaying = true;
        if (Settings.Instance.MusicEnabled)
        {
            musicSource.Stop();
            // Starts silent and lets Update fade the volume in. With music off, the flag is still
            // set and Update still drives the volume.
            musicSource.volume = 0;
            musicSource.clip = battleFinalMusic;
            musicSource.Play();
        }
    }

    void Update()
    {
        if (finalMusicPlaying)
        {
            // A factor of deltaTime times 0.5 closes about 0.8% of the gap per frame at 60 frames
            // per second.
            musicSource.volume = Mathf.Lerp(musicSource.volume, finalCoefficient * musicVolume * Settings.Instance.Volume, Time.deltaTime * 0.5f);
        }
    }
}
