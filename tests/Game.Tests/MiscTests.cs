// Photo mode, promo codes, the developer tools (in a debug build) and the samples scene, through the scenes the start builds.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MiscTests : GameTest
    {
        /// <summary>
        /// Path prefix of the message box window that the promo code steps use.
        /// </summary>
        const string Box = "Canvas/MessageBox/Window/";

        /// <summary>
        /// Soft currency value cut to an int, read again on each access.
        /// </summary>
        static int Soft => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Soft).value;

        /// <summary>
        /// Hides GameTest.ToHangar; with debugBuild true it sets GAME_DEBUG_BUILD to 1 before the
        /// start, so the start sees it.
        /// </summary>
        static void ToHangar(bool debugBuild = false)
        {
            if (debugBuild) System.Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", "1");
            GameTest.ToHangar();
        }

        /// <summary>
        /// Opens the promo code box, types the code and taps OK; the box that follows is left open
        /// for the caller to check.
        /// </summary>
        static void EnterCode(string code)
        {
            Run("tap Canvas/Windows/Main/PromoCodesButton");
            Run("type " + Box + "InputField/Input " + code);
            Run("tap " + Box + "Buttons/OkButton");
        }

        [Fact]
        public void PhotoModeWritesTheScreenshotAndHandsItToTheShareSheet()
        {
            ToHangar();
            // ShareCount is read first so the check counts exactly one new share.
            int shares = NativeShare.Instance.ShareCount;
            Run("tap Canvas/Windows/Main/PhotoButton");
            Run("tap Canvas/Windows/PhotoMode/Buttons/Screenshot");
            Run("frames 5");

            var path = Application.persistentDataPath + "/screenshot.png";
            // The first four bytes of the file written under persistentDataPath must match this
            // fixed signature.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(path).Take(4));
            Assert.Equal(shares + 1, NativeShare.Instance.ShareCount);
            Assert.Equal(path, NativeShare.Instance.LastFilePath);
            Assert.True(Find("Canvas/Windows/PhotoMode/Buttons").activeSelf);
        }

        [Fact]
        public void APromoCodeGivesItsRewardOnceAndIsRefusedTheSecondTime()
        {
            ToHangar();
            int soft = Soft;
            EnterCode("FULLSTEAM");
            // The reward box shows 500 for FULLSTEAM; soft currency only goes up once its OK is
            // tapped.
            Assert.Equal("500", Find(Box + "Reward/Reward0/Text").GetComponent<Text>().text);
            Run("tap " + Box + "Buttons/OkButton");
            Assert.Equal(soft + 500, Soft);
            Assert.Contains("FULLSTEAM", Find("Canvas/PromoCodes").GetComponent<AdditionalSerizableObjectsExample>().GetDataInJson());

            EnterCode("FULLSTEAM");
            // Entering the code a second time opens the box with OK and NO buttons and Code
            // already used as the placeholder, leaving the input ready for another code.
            Assert.Equal("OK", Text(Box + "Buttons/OkButton/Text"));
            Assert.Equal("NO", Text(Box + "Buttons/NoButton/Text"));
            Assert.Equal("Code already used", Find(Box + "InputField/Input/Placeholder").GetComponent<Text>().text);
            Run("type " + Box + "InputField/Input NOSUCHCODE");
            Run("tap " + Box + "Buttons/OkButton");
            Assert.Equal("Wrong code", Find(Box + "InputField/Input/Placeholder").GetComponent<Text>().text);
            // Neither the repeated code nor the wrong one changes soft currency.
            Assert.Equal(soft + 500, Soft);
        }

        [Fact]
        public void ANormalRunHidesTheDevToolsAndATapOnALockedButtonSaysSo()
        {
            ToHangar();
            // Run answers a refused tap with a text: not tappable for the hidden debug button, not
            // interactable for a disabled one.
            Assert.Equal("not tappable: Canvas/TopPanel/Debug/TestBattleButton", Run("tap Canvas/TopPanel/Debug/TestBattleButton"));
            Assert.Equal("not interactable: Canvas/Windows/Main/ShipProfileButton", Run("tap Canvas/Windows/Main/ShipProfileButton"));
        }

        [Fact]
        public void TheDebugPanelUnlocksTheHangarStartsATestBattleWithoutBotsAndTheLogsViewerIsDrawn()
        {
            ToHangar(debugBuild: true);
            // In a debug build the Reporter has drawn at least once by the time the hangar is up.
            Assert.True(Find("Reporter").GetComponent<Reporter>().DrawCount > 0);
            Run("tap Canvas/TopPanel/Debug/UnlockButton");
            Assert.True(Find("Canvas/Windows/Main/ShipProfileButton").GetComponent<Button>().interactable);

            // The same start settings as Sail in HudTests, set before the TestBattle tap.
            Constants.Instance.battleStartWaitForOtherPlayers = 1;
            Constants.Instance.battleStartTime = 0;
            Run("tap Canvas/TopPanel/Debug/TestBattleButton");
            Run("frames 250");
            Assert.Equal("Antilles", SceneManager.GetActiveScene().name);
            Assert.StartsWith("TestBattle", PhotonNetwork.room.Name);
            Assert.True(Matchmaking.Instance.TestMode);
            // A test battle begins with the player alone: no bots are added.
            Assert.True(NetworkObjectManager.instance.GameHasBegun);
            Assert.DoesNotContain(NetworkManager.Instance.Players, p => p.isBot());
        }

        [Fact]
        public void TheSamplesSpinSpawnEnableSwitchWindowsAndQuit()
        {
            ToHangar(debugBuild: true);
            Run("tap Canvas/TopPanel/Debug/SamplesButton");
            Run("frames 50");

            // The range allows for frame timing instead of expecting an exact angle after 50
            // frames.
            Assert.InRange(Find("ActRotator").transform.eulerAngles.y, 4.5f, 5.5f);
            // GetComponentsInChildren also returns the root's own Transform, hence the minus one;
            // 9 to 12 pooled objects are expected.
            Assert.InRange(Find("Instances/PoolObject_Root").GetComponentsInChildren<Transform>().Length - 1, 9, 12);
            Assert.True(Find("TestEnabler/TestObject1").activeSelf && Find("TestEnabler/TestObject2").activeSelf);

            Run("tap Canvas/Windows/Main/OpenButton");
            Assert.True(Find("Canvas/Windows/Window").activeSelf);
            Run("tap Canvas/Windows/Window/MainButton");
            Assert.True(Find("Canvas/Windows/Main").activeSelf);

            Run("tap Canvas/QuitButton");
            // The Quit tap only sets EngineLoop.QuitRequested, which the test reads.
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
