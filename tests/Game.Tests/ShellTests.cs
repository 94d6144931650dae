/*
 * Tests start-up, profile persistence, settings, localisation and the hangar's dialogs, toasts,
 * lerping labels and tooltip by driving the game with Run commands and reading UI text.
 * StartToHangar starts the game and waits for the main menu. Restart resets the engine loop, the
 * network and localisation but keeps PlayerPrefs, so a test can check what survives a new start.
 * Several tests hook logMessageReceived to observe calls and unhook it before asserting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start, the profile, the settings, the language and the hangar's dialogs, toasts and tooltip.</summary>
    public class ShellTests : GameTest
    {
        /// <summary>
        /// TextAt reads the Text component on the object at that path.
        /// </summary>
        static string TextAt(string path) => Play.Commands.Find(path).GetComponent<Text>().text;

        /// <summary>Starts the game and waits for the main menu.</summary>
        static void StartToHangar()
        {
            StartGame();
            // Five frames let the preloader load the Hangar scene before the main window is
            // opened.
            Run("frames 5");
            ToMainWindow();
        }

        /// <summary>A new start on the same saves, as after quitting the game.</summary>
        static void Restart()
        {
            // PlayerPrefs are not cleared here, so the saved name, stats, settings and language
            // carry into the new start. Reloading localisation makes the saved language take
            // effect again.
            EngineLoop.Reset();
            PhotonNetwork.ResetStandIn();
            I2.Loc.LocalizationManager.Reload();
            StartToHangar();
        }

        [Fact]
        public void PreloaderShowsTheVersionAndLoadsTheMainMenu()
        {
            StartGame();
            // The version label is filled before any frame runs.
            Assert.Equal("v " + Application.version, TextAt("Canvas/Connector/VersionText"));
            Run("frames 5");
            Assert.Equal("Hangar", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ReconnectButtonConnectsThroughPhotonConnector()
        {
            StartGame();
            // After the reconnect button and 100 frames, the peer reaches JoinedLobby, server
            // timing is initialised and the Hangar scene is active.
            Run("call PhotonConnector.ReconectButton");
            Run("frames 100");
            Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.networkingPeer.State);
            Assert.True(ServerTiming.Instance.isInitilized);
            Assert.Equal("Hangar", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ProfileAndStatsAreSavedAndReadBackOnTheNextStart()
        {
            StartToHangar();
            var name = PlayerInfo.Instance.PlayerName;
            Assert.StartsWith("Player", name);
            Run("call PlayerInfo.AddPlayerStat Wins 3 true");
            Run("call PlayerInfo.AddPlayerStat PlayerKills 4 true");

            Restart();
            Assert.Equal(name, PlayerInfo.Instance.PlayerName);
            Run("tap Canvas/Windows/Main/ProfileButton");
            Assert.Equal("3", TextAt("Canvas/Windows/Profile/Stats/Wins/Value"));
            // With four kills and no deaths recorded, the K/D cell shows the kill count, 4.
            Assert.Equal("4", TextAt("Canvas/Windows/Profile/Stats/KDRatio/Value"));
        }

        [Fact]
        public void EachStartOfTheProgramGivesANewPlayerAnotherName()
        {
            // A script file holding "frames 5" drives Program.Main twice. Clearing PlayerPrefs
            // before each run makes both runs new players, whose generated names must differ.
            var script = Path.GetTempFileName();
            File.WriteAllText(script, "frames 5\n");
            var names = new string[2];
            for (int run = 0; run < 2; run++)
            {
                EngineLoop.Reset();
                PhotonNetwork.ResetStandIn();
                PlayerPrefs.DeleteAll();
                Play.Program.Main(new[] { script });
                names[run] = PlayerInfo.Instance.PlayerName;
            }
            File.Delete(script);
            Assert.NotEqual(names[0], names[1]);
        }

        [Fact]
        public void ComputedStatsAreNeitherSavedNorCleared()
        {
            StartToHangar();
            PlayerInfo.Instance.UpdatePlayerStat(PlayerStatsEnum.Wins, 2, true);
            // The saved "player.stats" value is itself a JSON string, so it is parsed a second
            // time. Every key must be a non-negative number, which means stats with negative keys
            // are never saved.
            var saved = MiniJson.Json.Deserialize(PlayerInfo.Instance.GetDataInJson()) as System.Collections.Generic.Dictionary<string, object>;
            var stats = MiniJson.Json.Deserialize((string)saved["player.stats"]) as System.Collections.Generic.Dictionary<string, object>;
            Assert.All(stats.Keys, k => Assert.True(int.Parse(k) >= 0));
            // Clearing the player info resets Wins, set to 2 above, back to 0.
            PlayerInfo.Instance.ClearPlayerInfo();
            Assert.Equal(0, PlayerInfo.Instance.GetPlayerStat(PlayerStatsEnum.Wins));
        }

        [Fact]
        public void LanguageSwitchRelocalisesTextsAndIsKept()
        {
            StartToHangar();
            Run("tap Canvas/Windows/Main/SettingsButton");
            Assert.Equal("ON", TextAt("Canvas/Windows/Settings/General/SoundButton/Text"));
            Run("tap Canvas/Windows/Settings/LanguageTab");
            // The Russian entry is found by its systemName, and its label shows the language's own
            // name. It is clicked through OnPointerClick because it has no fixed tap path.
            var russian = Object.FindObjectsOfType<SettingsLanguageDrawable>().Single(d => d.systemName == "Russian");
            Assert.Equal("Русский", russian.name.text);
            russian.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));

            // Switching back to the General tab redraws the sound label in the new language. After
            // a restart the common OK term is still translated, so the choice was kept.
            Run("tap Canvas/Windows/Settings/GeneralTab");
            Assert.Equal("ВКЛ", TextAt("Canvas/Windows/Settings/General/SoundButton/Text"));
            Restart();
            Assert.Equal("ОК", I2.Loc.ScriptLocalization.Get("common/OK"));
        }

        [Fact]
        public void SetLanguageSwitchesKnownLanguagesOnly()
        {
            StartToHangar();
            var setter = new GameObject("Flag").AddComponent<I2.Loc.SetLanguage>();
            // An unknown language name leaves the current language unchanged, while a known one
            // switches it. A term that does not exist comes back as its name wrapped in # signs.
            setter._Language = "Klingon";
            setter.ApplyLanguage();
            Assert.Equal("Cancel", I2.Loc.ScriptLocalization.Get("common/CANCEL"));
            setter._Language = "Russian";
            setter.ApplyLanguage();
            Assert.Equal("Отмена", I2.Loc.ScriptLocalization.Get("common/CANCEL"));
            Assert.Equal("#common/NoSuchTerm#", I2.Loc.ScriptLocalization.Get("common/NoSuchTerm"));
        }

        [Fact]
        public void GeneralSettingsAreAppliedAndKept()
        {
            StartToHangar();
            Run("tap Canvas/Windows/Main/SettingsButton");
            // One tap each turns sound off, limits the frame rate to 30 and lowers the volume by
            // one step to 90%. All three read back the same after a restart.
            Run("tap Canvas/Windows/Settings/General/SoundButton");
            Run("tap Canvas/Windows/Settings/General/LimitFPSButton");
            Run("tap Canvas/Windows/Settings/General/VolumeMinus");
            Assert.Equal("OFF", TextAt("Canvas/Windows/Settings/General/SoundButton/Text"));
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal("90%", TextAt("Canvas/Windows/Settings/General/Volume"));

            Restart();
            Run("tap Canvas/Windows/Main/SettingsButton");
            Assert.Equal("OFF", TextAt("Canvas/Windows/Settings/General/SoundButton/Text"));
            Assert.Equal("ON", TextAt("Canvas/Windows/Settings/General/LimitFPSButton/Text"));
            Assert.Equal("90%", TextAt("Canvas/Windows/Settings/General/Volume"));
        }

        [Fact]
        public void TheSettingsLinksOpenTheirAddresses()
        {
            StartToHangar();
            var opened = new List<string>();
            // Each opened address is taken from a log line starting with "Application.OpenURL: ".
            // The prefix is 21 characters long, so Substring(21) leaves the address alone. Order
            // matters because the assert compares the list in tap order.
            Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text.Substring(21)); };
            Application.logMessageReceived += log;
            Run("tap Canvas/Windows/Main/SettingsButton");
            foreach (var link in new[] { "MoreGames", "Facebook", "Feedback" }) Run("tap Canvas/Windows/Settings/General/" + link + "Button");
            Application.logMessageReceived -= log;
            Assert.Equal(new[] { "https://example.com/more-games", "https://example.com/community", "https://example.com/feedback?version=" + Application.version }, opened);
        }

        [Fact]
        public void ControlSettingsAreKeptWithinTheirBounds()
        {
            StartToHangar();
            Run("tap Canvas/Windows/Main/SettingsButton");
            Run("tap Canvas/Windows/Settings/ControlsTab");
            Run("tap Canvas/Windows/Settings/Controls/SwapControl");
            Run("tap Canvas/Windows/Settings/Controls/InvertYButton");
            // Twelve taps run past the top. The label stops at 10.0 and the plus button is
            // disabled, while the stored Sensetivity read after the restart is 20.
            for (int i = 0; i < 12; i++) Run("tap Canvas/Windows/Settings/Controls/SensetivityPlus");
            Assert.Equal("10.0", TextAt("Canvas/Windows/Settings/Controls/Sensetivity"));
            Assert.False(Play.Commands.Find("Canvas/Windows/Settings/Controls/SensetivityPlus").GetComponent<Button>().interactable);

            Restart();
            Assert.Equal(ControlTypeEnum.Swap, Settings.Instance.ControlType);
            Assert.True(Settings.Instance.InvertY);
            Assert.Equal(20, Settings.Instance.Sensetivity);
        }

        [Fact]
        public void InputDialogKeepsAskingUntilTheNicknameIsValid()
        {
            StartToHangar();
            string result = null;
            // CheckNewNickaname validates each entry. "ab" is refused, so the box stays open with
            // the invalid-nickname placeholder. "Captain" is accepted, passed to the callback and
            // closes the box.
            MessageBoxManager.Instance.ShowInputFieldWindow("Rename", "Name:", "Your name", r => result = r, null, PlayerInfo.Instance.CheckNewNickaname);
            var input = Play.Commands.Find("Canvas/MessageBox/Window/InputField/Input").GetComponent<InputField>();
            input.text = "ab";
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.True(MessageBoxManager.Instance.MessageBoxIsActive);
            Assert.Equal(I2.Loc.ScriptLocalization.Get("common/INVALIDNICK"), TextAt("Canvas/MessageBox/Window/InputField/Input/Placeholder"));
            input.text = "Captain";
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.False(MessageBoxManager.Instance.MessageBoxIsActive);
            Assert.Equal("Captain", result);
        }

        [Fact]
        public void RequestDialogRunsTheAnswersCallbackOnce()
        {
            StartToHangar();
            int yes = 0, no = 0;
            MessageBoxManager.Instance.ShowRequestMessage("Leave", "Sure?", () => yes++, () => no++);
            Assert.Equal("Leave", TextAt("Canvas/MessageBox/Window/Caption"));
            // The Close tap after the No answer must not run any callback again, so the counts end
            // at no once and yes never.
            Run("tap Canvas/MessageBox/Window/Buttons/NoButton");
            Run("tap Canvas/MessageBox/Window/CloseButton");
            Assert.Equal((0, 1), (yes, no));
            Assert.False(MessageBoxManager.Instance.MessageBoxIsActive);

            // A cancel that asks again: the new box stays open and keeps its own answers.
            MessageBoxManager.Instance.ShowRequestMessage("Leave", "Sure?", () => yes++, () => MessageBoxManager.Instance.ShowRequestMessage("Stay", "Really?", () => yes++, () => no++));
            // The first box's No callback opens the second box. Closing the first must leave the
            // second open with its own caption, and its No counts a second no.
            Run("tap Canvas/MessageBox/Window/Buttons/NoButton");
            Assert.True(MessageBoxManager.Instance.MessageBoxIsActive);
            Assert.Equal("Stay", TextAt("Canvas/MessageBox/Window/Caption"));
            Run("tap Canvas/MessageBox/Window/Buttons/NoButton");
            Assert.Equal((0, 2), (yes, no));
        }

        [Fact]
        public void TopPanelShownAgainFollowsRenamesAndCurrency()
        {
            StartToHangar();
            var panel = Play.Commands.Find("Canvas/TopPanel");
            // Switching the panel off and on before the changes checks that a panel shown again
            // still follows rename and currency updates. The 200 frames let the lerping labels
            // reach their targets.
            panel.SetActive(false);
            panel.SetActive(true);
            PlayerInfo.Instance.PlayerName = "Bosun";
            CurrencyManager.Instance.AddCurrencyValue(CurrencyType.Soft, 100);
            Run("frames 200");
            Assert.Equal("Bosun", TextAt("Canvas/TopPanel/Nickname"));
            Assert.Equal(((int)CurrencyManager.Instance.GetCurrency(CurrencyType.Soft).value).ToString(), TextAt("Canvas/TopPanel/Soft"));
        }

        [Theory]
        [InlineData(false, -10, "-10")]
        [InlineData(true, 50, "50%")]
        public void LerpLabelReachesValuesBelowZeroAndShowsPercents(bool percent, int value, string shown)
        {
            StartToHangar();
            var label = Play.Commands.Find("Canvas/TopPanel/Soft").GetComponent<IntLerpLabel>();
            // SetValue reaches -10 and shows "-10", while SetPercentValue with 50 shows "50%".
            if (percent) label.SetPercentValue(value); else label.SetValue(value);
            Run("frames 200");
            Assert.Equal(shown, TextAt("Canvas/TopPanel/Soft"));
        }

        [Fact]
        public void RegionMenuThatDoesNotSlideFadesInWhenOpenedAndGoesWhenClosed()
        {
            StartToHangar();
            Run("frames 300");
            // With openLerpMove off, opening fades the menu in until its alpha passes 0.9 within
            // 50 frames. A second tap deactivates the menu.
            Play.Commands.Find("Canvas/RegionSwitcher").GetComponent<DropDownMenuViewer>().openLerpMove = false;
            Run("tap Canvas/RegionSwitcher/OpenButton");
            Run("frames 50");
            Assert.True(Play.Commands.Find("Canvas/RegionSwitcher/Menu").GetComponent<CanvasGroup>().alpha > 0.9f);
            Run("tap Canvas/RegionSwitcher/OpenButton");
            Run("frames 50");
            Assert.False(Play.Commands.Find("Canvas/RegionSwitcher/Menu").activeSelf);
        }

        [Fact]
        public void ToastShowsItsTextThenGoes()
        {
            StartToHangar();
            // A toast lasting one second appears in Toast0 within two frames and is inactive again
            // after 200 frames.
            NotificationManager.Instance.SendNotification("Welcome aboard", 1f);
            Run("frames 2");
            Assert.True(Play.Commands.Find("Canvas/Notifications/Toast0").activeSelf);
            Assert.Equal("Welcome aboard", TextAt("Canvas/Notifications/Toast0/Text"));
            Run("frames 200");
            Assert.False(Play.Commands.Find("Canvas/Notifications/Toast0").activeSelf);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TooltipShowsTheLocalisedHintNearItsTarget(bool paused)
        {
            StartToHangar();
            // A paused game (time scale zero) still shows the hint and takes it away.
            if (paused) Time.timeScale = 0;
            // Tapping the experience bar shows the localised hint at exactly the bar's position
            // within 20 frames. After 400 more frames the tooltip is hidden again.
            Run("tap Canvas/TopPanel/ExpProgress");
            Run("frames 20");
            var tooltip = Play.Commands.Find("Canvas/Tooltip");
            Assert.True(tooltip.activeSelf);
            Assert.Equal("Experience gained toward the next rank.", TextAt("Canvas/Tooltip/Label"));
            Assert.Equal(Play.Commands.Find("Canvas/TopPanel/ExpProgress").transform.position, tooltip.transform.position);
            Run("frames 400");
            Assert.False(Play.Commands.Find("Canvas/Tooltip").activeSelf);
        }
    }
}
