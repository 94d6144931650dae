using System.Linq;
using UnityEngine;
using XmlConfigData;

namespace Bralavik
{
    /// <summary>
    /// Loads the game's scenes (the preloader, the main menu, the battle maps) and knows the maps.
    /// </summary>
    public class SceneManager : SingletonObject<SceneManager>
    {
        public string preloaderSceneName = "Preloader";
        public string mainMenuSceneName = "Hangar";

        /// <summary>
        /// The battle maps; their names are their scene names.
        /// </summary>
        public GameLevelInfo[] maps;

        static AsyncOperation menuLoading;

        /// <summary>
        /// True in a battle map's scene (the hangar also builds ships).
        /// </summary>
        public bool IsBattle
        {
            get { return GetMapByNameNoFilter(GetCurrentSceneName()) != null; }
        }

        /// <summary>
        /// True while the main menu is being loaded.
        /// </summary>
        public bool IsLodingMenu
        {
            get { return menuLoading != null && !menuLoading.isDone; }
        }

        public static string GetCurrentSceneName()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        public void LoadMainMenu()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(mainMenuSceneName);
        }

        /// <summary>
        /// Starts loading the main menu; its progress drives the preloader's bar.
        /// </summary>
        public AsyncOperation LoadMainMenuAsync()
        {
            menuLoading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(mainMenuSceneName);
            return menuLoading;
        }

        /// <summary>
        /// Back to the preloader, loaded in the background when asked.
        /// </summary>
        public void LoadPreloader(bool async = false)
        {
            if (async)
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(preloaderSceneName);
            else
                UnityEngine.SceneManagement.SceneManager.LoadScene(preloaderSceneName);
        }

        /// <summary>
        /// A map offered in the lists, by name.
        /// </summary>
        public GameLevelInfo GetMapByName(string name)
        {
            return maps.FirstOrDefault(m => m.isEnabled && m.LevelName == name);
        }

        public GameLevelInfo GetMapByNameNoFilter(string name)
        {
            return maps.FirstOrDefault(m => m.LevelName == name);
        }

        /// <summary>
        /// A random map offered for that mode that the player's rank opens, or null.
        /// </summary>
        public GameLevelInfo GetRandomMap(int playerLevel, GameModeEnum mode)
        {
            var available = maps.Where(m => m.isEnabled && m.requiredLevel <= playerLevel && m.modes.Contains(mode)).ToArray();
            if (available.Length == 0) return null;
            return available[Random.Range(0, available.Length)];
        }

        /// <summary>
        /// The localised name of the current map.
        /// </summary>
        public string GetMapNameLocals()
        {
            return I2.Loc.ScriptLocalization.Get("common/" + GetCurrentSceneName());
        }

        public string GetLocalizationGameModeName(GameModeEnum mode)
        {
            return I2.Loc.ScriptLocalization.Get("common/" + mode);
        }

        public string GetLocalizationGameModeDesc(GameModeEnum mode)
        {
            return I2.Loc.ScriptLocalization.Get("common/" + mode + "_desc");
        }
    }
}
