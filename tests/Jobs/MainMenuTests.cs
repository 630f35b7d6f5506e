using GM;
using Host;
using UI;
using UI.MainMenu;
using UnityEngine;
using Xunit;

namespace Tests.Jobs
{
    public class MainMenuTests
    {
        [Fact]
        public void TheAppStartsOnTheMainMenuWithTheFirstLevelAndThePlayersName()
        {
            var host = Play.Start();
            host.Do("wait 1");

            Assert.IsType<MainMenuUI>(UIManager.Instance.TopScreen);
            Assert.Equal("MainMenu", GameHost.StateName());
            Assert.Equal(1, Object.FindObjectOfType<MainMenuLevels>().SelectedLevel);
            Assert.Equal("Player", Play.Text("NameText"));
            // The next level needs one of its first plant, shown as the denominator "/1".
            Assert.Equal("/1", Play.Text("UnlockPlant1Need"));
        }

        [Fact]
        public void EachSwipeOnTheLevelListMovesOneLevelWithinBoundsAndTheBestBarFollows()
        {
            var save = Play.NewSavePath();
            var host = Play.Start(save);
            GameData.SetBestPercentLevel("level1", 42f);
            GameData.Instance.Save();
            // A second launch on the same save path reads the stored best share, so the menu shows
            // it from the start.
            host = Play.Start(save);
            var levels = Object.FindObjectOfType<MainMenuLevels>();
            host.Do("wait 1");
            Assert.Equal("Best 42%", Play.Text("BestText"));

            host.Do("drag LevelList -600", "wait 1");
            Assert.Equal(2, levels.SelectedLevel);
            // Level 2 has no recorded best share, so the bar is hidden there.
            Assert.False(Play.Shown("BestText"));
            // From level 2, two swipes reach only level 3: the second is stopped by the upper
            // bound.
            host.Do("drag LevelList -600", "drag LevelList -600");
            Assert.Equal(3, levels.SelectedLevel);
            // Three swipes back from level 3 stop at level 1, and level 1's best share shows
            // again.
            host.Do("drag LevelList 600", "drag LevelList 600", "drag LevelList 600", "wait 1");
            Assert.Equal(1, levels.SelectedLevel);
            Assert.Equal("Best 42%", Play.Text("BestText"));
        }
    }
}
