// The preloader, the first scene: the persistent objects (kept across scene loads), the services
// each scene holds, and the loading screen with PhotonConnector, which loads the main menu.
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        static void BuildPreloader()
        {
            if (Constants.Instance == null) BuildPersistent();
            BuildSceneServices();

            var canvas = Ui.Canvas("Canvas");
            var loading = Ui.Child(canvas, "Loading").AddComponent<LoadingViewer>();
            loading.TimerText = Ui.Text(loading.gameObject, "TimerText", "");
            Ui.Child(canvas, "Logo").AddComponent<Rotate>();

            var connector = Ui.Child(canvas, "Connector").AddComponent<PhotonConnector>();
            connector.versionText = Ui.Text(connector.gameObject, "VersionText");
            connector.loadingProgressbar = Ui.Slider(connector.gameObject, "LoadingProgressbar");
            connector.spinner = Ui.Child(connector.gameObject, "Spinner", false);
            connector.errorConnectedText = Ui.Text(connector.gameObject, "ErrorText");
            connector.errorConnectedText.gameObject.SetActive(false);
            connector.buttonReconect = Ui.Button(connector.gameObject, "ReconnectButton", "Reconnect");
            connector.buttonReconect.gameObject.SetActive(false);
            connector.buttonReconect.onClick.AddListener(connector.ReconectButton);
        }

        /// <summary>
        /// The object the first scene brings and every later scene keeps: the constants (the settings' links
        /// from src/Resources/Shell/Links.json), the server clock, the window rotator and the cloud save.
        /// </summary>
        static void BuildPersistent()
        {
            var go = new GameObject("Persistent");
            var constants = go.AddComponent<Constants>();
            constants.photonId = string.Empty;
            constants.photonVersion = Application.version;
            constants.gameName = "naval";
            // The regions the general settings offer too (NetworkRegionOption).
            constants.availableRegions = new[] { CloudRegionCode.eu, CloudRegionCode.us, CloudRegionCode.asia };
            constants.defaultRegion = CloudRegionCode.eu;
            constants.connectToOnlyDefaultRegion = false;
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Shell/Links").text, constants);
            go.AddComponent<ServerTiming>();
            go.AddComponent<WindowRotator>();
            go.AddComponent<BralaVik.SaveCloud.GPServicesSaveLoad>();
        }

        /// <summary>
        /// The services every scene holds for itself: the settings, the scene manager with the
        /// maps (src/Resources/Shell/Maps.json) and the sound manager with its audio sources.
        /// </summary>
        public static void BuildSceneServices()
        {
            var services = new GameObject("Services");
            services.AddComponent<Settings>();
            var sceneManager = services.AddComponent<Bralavik.SceneManager>();
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Shell/Maps").text, sceneManager);

            var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
            sound.musicSource = Source(sound.gameObject, "Music");
            sound.soundSource = Source(sound.gameObject, "Sound");
            sound.engineSource = Source(sound.gameObject, "Engine");
            sound.waterSource = Source(sound.gameObject, "Water");
            sound.torpedoSignalSource = Source(sound.gameObject, "TorpedoSignal");
            sound.mainMusicTheme = Clip("MainTheme");
            sound.loadingMusicTheme = Clip("LoadingTheme");
            sound.matchmakingMusicTheme = Clip("MatchmakingTheme");
            sound.battleMusics = new[] { Clip("BattleTheme") };
            sound.mainAmbient = Clip("MainAmbient");
            sound.battleFinalMusic = Clip("BattleFinal");
            sound.sounds = new[]
            {
                new SoundManager.UniversalSound { type = SoundManager.UniversalSoundEnum.ok, sound = Clip("Ok") },
                new SoundManager.UniversalSound { type = SoundManager.UniversalSoundEnum.error, sound = Clip("Error") },
            };
        }

        static AudioSource Source(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<AudioSource>();
        }

        /// <summary>A blank placeholder sound of one second.</summary>
        public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
    }
}
