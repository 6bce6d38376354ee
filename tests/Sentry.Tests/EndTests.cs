/*
 * Drives whole games through the Driver's script commands to check how a land ends: conquering it
 * by hyperspacing from the Guardian's block, losing it to a game over with its ad offer, and the
 * flyover of conquered lands once the game is complete. Each test builds a fresh Driver and
 * reaches the Play scene or loads a scene directly. It forces the ending with button presses or
 * direct calls on Setup. It then reads the end screen texts, the saved lc.dat and st.dat strings,
 * the static ApplicationModel and the PlayGamesPlatform scores and achievements.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Sentry.Tests
{
    // How a land ends: conquered, game over, and the game complete flyover
    public class EndTests
    {
        [Fact]
        public void HyperspacingFromTheGuardiansBlockConquersTheLand()
        {
            Driver d = new Driver().Title();
            // Signs in through the title menu before the land is played; the Play Games score and
            // achievement are only checked after the conquest.
            d.Run("press ShowMenu 2", "press Achievements_SignIn", "frames 1");
            Setup st = d.Play();
            Robot player = st.GetPlayerRobot();

            // Absorb the Guardian, put a robot on its block and teleport into it
            Driver.Select(st, st.colGuardians.Single());
            // Energy trace: absorbing the Guardian adds 4 to the starting 15 (19), the robot costs
            // 3 (16), and the teleport costs another 3, which gives the 13 asserted below.
            d.Run("press Absorb", "frames 60");
            Driver.Select(st, st.GuardianStartingBlock);
            d.Run("press CreateRobot robot", "frames 1");
            Driver.Select(st, st.colRobots.Last());
            d.Run("press Teleport", "frames 70");
            Assert.Equal(st.GuardianStartingBlock, st.GetPlayerBlock(player.BlockTransform.position));
            Assert.Equal(13, player.EnergyLevel);

            // Hyperspace costs 3, so 13 becomes the 10 shown as energy remaining and posted to the
            // leaderboard.
            d.Run("press Hyperspace", "frames 2");
            Assert.True(st.LevelComplete);
            Assert.Equal("Meadow CONQUERED" + System.Environment.NewLine + "Energy remaining: 10", d.Text("uiGameComplete"));
            Assert.StartsWith("New best energy score for Land # 1", d.Text("uiGameCompleteExtra"));
            // lc.dat records read number|locked?played!first-play:best~, so land 1 is now played,
            // no longer first play, with best energy 10. Land 11's record reads unlocked and land
            // 10's locked.
            Assert.StartsWith("1|0?1!0:10~", d.Saved("lc.dat"));
            Assert.Contains("~11|0?0!1:0~", d.Saved("lc.dat"));
            Assert.Contains("~10|1?0!1:0~", d.Saved("lc.dat"));
            Assert.Equal(10L, PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID"]);
            Assert.Equal(100.0, PlayGamesPlatform.Instance.Achievements["ACHIEVEMENT_ID_WORLD_1"]);

            // The land is absorbed, then back to the level select (no network: no ad offer)
            d.Run("network off", "frames 700");
            // After 700 frames of the land being absorbed, only one robot is left in colRobots.
            Assert.Single(st.colRobots);
            d.WaitFor(Constants.cstScene_LevelSelect, 100);
        }

        [Fact]
        public void GameOverOffersAnAdForMoreStartingEnergyInTheNextGame()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            // At energy 3, StartHyperspace(true) ends in a game over two frames later, even though
            // the Hyperspace button refuses at 3 (see PlayTests).
            st.GetPlayerRobot().EnergyLevel = 3;
            st.StartHyperspace(true);
            d.Run("frames 2");
            Assert.True(st.GameOver);
            Assert.Equal("GAME OVER", d.Text("uiGameComplete"));
            Assert.Equal("Tap to continue", d.Text("uiInfoText"));

            // A tap on the game over screen slides the ads menu in.
            d.Run("tap");
            Assert.Equal("Menu_SlideIn", st.animAdsMenu.CurrentState);
            Assert.Equal("Want more starting energy?", st.AdTextTop.text);
            d.Run("press ShowVideoAd", "frames 1");
            Assert.Equal("Congratulations!", st.AdTextTop.text);
            Assert.Equal("Added 1 energy unit for your next game!", st.AdTextBottom.text);
            // The last st.dat field holds the pending starting-energy reward. It is 1 here, it
            // gives 15 + 1 = 16 in the next game, and it goes back to 0 once used.
            Assert.EndsWith("|1", d.Saved("st.dat"));

            // A second ShowVideoAd press, while the reward message shows, slides the menu out and
            // leads to level select.
            d.Run("press ShowVideoAd");
            Assert.Equal("Menu_SlideOut", st.animAdsMenu.CurrentState);
            d.WaitFor(Constants.cstScene_LevelSelect);
            // Loading Play directly with land 1 selected skips the level select taps.
            ApplicationModel.LandSelected = 1;
            d.Game.Load(Constants.cstScene_Play);
            d.Run("frames 1");
            Assert.Equal(16, d.Control<Setup>().GetPlayerRobot().EnergyLevel);
            Assert.EndsWith("|0", d.Saved("st.dat"));
        }

        [Fact]
        public void AGameOverWithAnAdSkippedOrDeclinedGivesNoReward()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            st.GetPlayerRobot().EnergyLevel = 3;
            st.StartHyperspace(true);
            d.Run("frames 260");   // 5 seconds on, the ad is offered by itself
            Assert.Equal("Menu_SlideIn", st.animAdsMenu.CurrentState);
            // A skipped ad leaves StartingEnergyReward at 0.
            d.Run("ad skipped", "press ShowVideoAd", "frames 1");
            Assert.Equal(0, ApplicationModel.StartingEnergyReward);
            d.WaitFor(Constants.cstScene_LevelSelect);

            st = d.Play();
            st.GetPlayerRobot().EnergyLevel = 3;
            st.StartHyperspace(true);
            // Declining through HideAdRewards also leaves the last st.dat field at 0.
            d.Run("frames 2", "tap", "press HideAdRewards");
            d.WaitFor(Constants.cstScene_LevelSelect);
            Assert.EndsWith("|0", d.Saved("st.dat"));
        }

        [Fact]
        public void GameCompleteFliesOverTheLandsWithTheirConqueredEnergy()
        {
            Driver d = new Driver();
            // Saves 100 played land records: land 100 with best energy 12 and every other land
            // with 5, so each flyover label has a known number.
            d.Save("lc.dat", string.Concat(Enumerable.Range(1, 100).Select(i => i + "|0?1!0:" + (i == 100 ? 12 : 5) + "~")));
            d.Title().Game.Load(Constants.cstScene_GameComplete);
            d.Run("frames 80");
            Assert.Equal("Land 100 - Sentinel" + System.Environment.NewLine + "Conquered energy: 12", GameObject.Find("LandInfo_Sentinel").GetComponent<TextMesh>().text);
            // The flyover starts on land 100, which is world 4 at 25 lands per world, and labels
            // land 99 after 300 more frames.
            Assert.Equal(100, ApplicationModel.LandSelected);
            Assert.Equal(4, ApplicationModel.WorldSelected);
            d.Run("frames 300");
            Assert.Equal("Land 99 - Perihelion" + System.Environment.NewLine + "Conquered energy: 5", GameObject.Find("LandInfo_Perihelion").GetComponent<TextMesh>().text);

            // A tap ends the flyover and returns to the title.
            d.Run("tap");
            d.WaitFor(Constants.cstScene_Title);
        }
    }
}
