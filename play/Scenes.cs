// The scene builders: for each scene name the code loads, the objects that scene holds, with the
// game's real components and the references the inspector would set.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        public const string Preloader = "Preloader";
        public const string Hangar = "Hangar";

        public static void RegisterAll()
        {
            EngineLoop.RegisterScene(Preloader, BuildPreloader);
            EngineLoop.RegisterScene(Hangar, BuildHangar);
            RegisterBattleMaps();
            RegisterMisc();
        }

        /// <summary>The battle map scenes, one builder per map name.</summary>
        static partial void RegisterBattleMaps();

        /// <summary>The hangar (main menu): each part of the game adds its objects to the one canvas.</summary>
        static void BuildHangar()
        {
            var canvas = Ui.Canvas("Canvas");
            new GameObject("EventSystem").AddComponent<EventSystem>();
            BuildHangarShell(canvas);
            BuildHangarEconomy(canvas);
            BuildHangarUpgrades(canvas);
            BuildHangarPurchases(canvas);
            BuildHangarRewards(canvas);
            BuildHangarLobby(canvas);
            BuildHangarMisc(canvas);
        }

        static partial void BuildHangarShell(GameObject canvas);
        static partial void BuildHangarEconomy(GameObject canvas);
        static partial void BuildHangarUpgrades(GameObject canvas);
        static partial void BuildHangarPurchases(GameObject canvas);
        static partial void BuildHangarRewards(GameObject canvas);
        static partial void BuildHangarLobby(GameObject canvas);
        static partial void BuildHangarMisc(GameObject canvas);

        /// <summary>Loads the first scene and runs its first frame.</summary>
        public static void Start()
        {
            SceneManager.LoadScene(Preloader);
            EngineLoop.Frame();
        }
    }

    /// <summary>Blank placeholder UI objects, as a scene's canvas would hold them.</summary>
    public static class Ui
    {
        public static GameObject Canvas(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.AddComponent<Canvas>();
            return go;
        }

        public static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        public static Text Text(GameObject parent, string name, string text = "")
        {
            var t = Child(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(GameObject parent, string name) => Child(parent, name).AddComponent<Image>();

        public static Button Button(GameObject parent, string name, string label = null)
        {
            var b = Child(parent, name).AddComponent<Button>();
            b.gameObject.AddComponent<Image>();
            if (label != null) Text(b.gameObject, "Text", label);
            return b;
        }

        public static Slider Slider(GameObject parent, string name) => Child(parent, name).AddComponent<Slider>();
        public static Toggle Toggle(GameObject parent, string name) => Child(parent, name).AddComponent<Toggle>();
        public static InputField Input(GameObject parent, string name) => Child(parent, name).AddComponent<InputField>();
    }
}
