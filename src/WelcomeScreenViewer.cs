/*
 * Shows a splash window on the main menu that either presents the first-run benchmark panel or
 * loads the tutorial battle. A PlayerPrefs key records that the benchmark has been shown. A player
 * whose tutorial stage is tutorialStarted is sent into the tutorial. Starting the tutorial joins
 * Photon and creates a tutorial room, and SkipTutorial is handed to the join call as its second
 * callback.
 */
using Bralavik;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WelcomeScreenViewer : SingletonObject<WelcomeScreenViewer>
{
    public GameObject splashScreenWindow;
    public GameObject panelBenchmark;
    public Text benchmarkMessageText;

    public GameObject panelTutorial;
    public GameObject panelLoadingTutorial;

    protected override void Awake()
    {
        base.Awake();
        // The splash starts hidden, so only the Show methods reveal it.
        splashScreenWindow.SwitchActive(false);
    }

    private void Start()
    {
        // The first run shows the benchmark panel, and its key is set once it has run.
        if (!PlayerPrefs.HasKey("benchmarkInit"))
        {
            ShowBenchmarkWindow();
            PlayerPrefs.SetInt("benchmarkInit", 1);
        }
        // The key is set just above, so on a first run a player at tutorialStarted moves straight
        // on to the tutorial, whose panel switching replaces the benchmark panel.
        if (PlayerPrefs.HasKey("benchmarkInit") && SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage == PlayerInfo.TutorialStage.tutorialStarted)
        {
            ShowTutorialWelcomeWindow();
        }
    
    }

    public void ShowBenchmarkWindow()
    {
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Benchmark");

        splashScreenWindow.SwitchActive(true);

        panelTutorial.SwitchActive(false);
        panelLoadingTutorial.SwitchActive(false);
        panelBenchmark.SwitchActive(true);
    }

    public void ShowTutorialWelcomeWindow()
    {
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Benchmark");
        splashScreenWindow.SwitchActive(true);

        panelTutorial.SwitchActive(false);
        panelBenchmark.SwitchActive(false);
        panelLoadingTutorial.SwitchActive(true);

        StartTutorial();
    }

    /// <summary>
    /// Marks the tutorial as finished so the tutorialStarted check no longer matches, hides the
    /// splash, calls ForgetLast on the window manager, and moves the hangar tutorial on to the
    /// first ship.
    /// </summary>
    public void SkipTutorial()
    {
        SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.tutorialBattleFinished;
        splashScreenWindow.SwitchActive(false);
        SingletonObject<MainMenuWindowsBase>.Instance.ForgetLast();
        HangarTutorialViewer.Instance.ShowFirstShip();
        AnalyticsHelper.AddEvent("TutorialSkip");
    }

    public void StartTutorial()
    {
        panelLoadingTutorial.SwitchActive(true);
        panelTutorial.SwitchActive(false);
        // The room gets a random name with an Auto prefix. The tutorial stage is advanced as soon
        // as the room is requested, so later menu starts no longer match tutorialStarted.
        MainMenuConnector.Instance.JoinPhotonAndExecute(
                () =>
                {
                    SingletonObject<Matchmaking>.Instance.TestMode = true;
                    NetworkObjectManager.instance.isTutorial = true;
                    ServerGameSettings.CreateRoom(SingletonObject<global::Bralavik.SceneManager>.Instance.GetMapByNameNoFilter("Tutorial"), GameModeEnum.Tutorial,
                        "Auto" + Random.value, SingletonObject<Matchmaking>.Instance.PlayerTier, string.Empty, true, false, "0", "0");
                    SingletonObject<PlayerInfo>.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.tutorialBattleFinished;
                    AnalyticsHelper.AddEvent("TutorialEnter");
                }, 
                SkipTutorial
        );
    }

}
