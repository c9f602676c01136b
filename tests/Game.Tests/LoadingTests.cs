using System.Diagnostics;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LoadingTests : GameTest
    {
        [Fact]
        public void SplashLoadsTheMenuAfterOneSecond()
        {
            UsePrivateServer();
            Stopwatch clock = Stopwatch.StartNew();
            SceneManager.LoadScene("LoadingScene");

            Assert.True(RunUntil(() => ActiveScene == "MenuPC", 5f));
            Assert.True(clock.Elapsed.TotalSeconds >= 1.0);
            Assert.NotNull(Find<MainMenu>());
            AssertNoErrors();
        }
    }
}
