/*
 * Checks that the preloader logo turns 2 degrees in one frame, so one frame is 1/50 second at 100
 * degrees a second, with the angle wrapped at 360.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PreloaderTests : GameTest
    {
        [Fact]
        public void LogoSpinsAtAHundredDegreesASecond()
        {
            StartGame();
            var logo = Play.Commands.Find("Canvas/Logo").transform;
            var before = logo.eulerAngles.y;
            Run("frames 1");
            Assert.Equal((before + 2f) % 360f, logo.eulerAngles.y, 3);
        }
    }
}
