// The hangar's photo, promo code and developer parts, and the "Samples" scene that holds the sample
// and demo components no game scene uses.
using System.Linq;
using CodeStage.AntiCheat.Examples;
using QuickPool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Play
{
    public static partial class Scenes
    {
        public const string Samples = "Samples";

        static void RegisterMisc()
        {
            EngineLoop.RegisterScene(Samples, BuildSamples);
        }

        static partial void BuildHangarMisc(GameObject canvas)
        {
            var main = hangarWindows.windows.First(w => w.isMain).Panel;

            // Photo mode of the current ship (the window is the shop's).
            var photo = HangarWindow("PhotoMode").GetComponent<PhotoMode>();
            Ui.Button(main, "PhotoButton", "Photo").onClick.AddListener(photo.OpenCurrentPhotoMode);

            // Promo codes: the window is the message box's input field; used codes ride in the cloud snapshot.
            var promo = Ui.Child(canvas, "PromoCodes");
            var codes = promo.AddComponent<PromoCodesUIExample>();
            codes.defaultReward = new CurrencyCost(CurrencyType.Soft, 500);
            promo.AddComponent<AdditionalSerizableObjectsExample>();
            Ui.Button(main, "PromoCodesButton", "Promo code").onClick.AddListener(codes.OpenPromoCodes);

            // The developer tools: test battles, the battle list, the online statistics, the samples scene and the
            // tutorial's unlock, inside the top panel's debug panel, which the game shows only in a debug build.
            var dev = canvas.GetComponentInChildren<TopPanelViewer>(true).debugPanel;
            var debug = dev.AddComponent<DevDebug>();
            var stats = dev.AddComponent<StatsLog>();
            Ui.Button(dev, "TestBattleButton", "Test battle").onClick.AddListener(debug.StartTestBattle);
            Ui.Button(dev, "FastBattleButton", "Fast battle").onClick.AddListener(debug.StartFastBattle);
            Ui.Button(dev, "BattleListButton", "Battle list").onClick.AddListener(debug.OpenBattleList);
            Ui.Button(dev, "StatsButton", "Online stats").onClick.AddListener(stats.Log);
            Ui.Button(dev, "SamplesButton", "Samples").onClick.AddListener(() => UnityEngine.SceneManagement.SceneManager.LoadScene(Samples));
            Ui.Button(dev, "UnlockButton", "Unlock").onClick.AddListener(canvas.GetComponentInChildren<HangarTutorialViewer>(true).Unlock);

            // The logs viewer, drawn through its GUI forwarder.
            var reporter = new GameObject("Reporter");
            reporter.AddComponent<Reporter>();
            reporter.AddComponent<ReporterGUI>();
        }

        /// <summary>The samples: each demo component with what its code drives.</summary>
        static void BuildSamples()
        {
            var canvas = Ui.Canvas("Canvas");
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var scene = canvas.AddComponent<ExampleScene>();
            Ui.Button(canvas, "QuitButton", "Quit").onClick.AddListener(scene.quit);

            // The window shell sample: a main panel and one window.
            var root = Ui.Child(canvas, "Windows");
            var windows = root.AddComponent<MainMenuWindowsExample>();
            var main = Ui.Child(root, "Main");
            var window = Ui.Child(root, "Window", false);
            windows.windows = new[]
            {
                new MainMenuWindowsBase.WindowInfo { Panel = main, isMain = true },
                new MainMenuWindowsBase.WindowInfo { Panel = window },
            };
            Ui.Button(main, "OpenButton", "Open").onClick.AddListener(() => windows.OpenWindow("Window"));
            Ui.Button(window, "MainButton", "Main").onClick.AddListener(windows.GoMain);

            // A soft-masked image.
            var masked = Ui.Image(canvas, "SoftMask");
            masked.gameObject.AddComponent<SoftMaskScript>().AlphaMask = new Texture2D(1, 1);

            // The anti-cheat sample spinner.
            new GameObject("ActRotator").AddComponent<ActRotatorExample>();

            // The pool demo: a blank object spawned ten times a second.
            var prefab = new GameObject("PoolObject");
            EngineLoop.MakeAsset(prefab);
            new GameObject("PoolSpawner").AddComponent<PoolSpawner>().pool.prefab = prefab;

            // Objects the test enabler switches on at start.
            var enabler = new GameObject("TestEnabler").AddComponent<TestEnabler>();
            enabler.auto = true;
            enabler.objects = new[] { new GameObject("TestObject1"), new GameObject("TestObject2") };
            foreach (var go in enabler.objects) { go.transform.SetParent(enabler.transform); go.SetActive(false); }

            // The battle's developer panel (it has no behaviour).
            new GameObject("DevDebugBattle").AddComponent<DevDebugBattle>();
        }
    }
}
