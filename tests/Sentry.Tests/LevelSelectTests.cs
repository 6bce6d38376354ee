/*
 * Checks the level select scene: the 100 land blocks built from the lc.dat records, and choosing a
 * land by tap or by a held touch. It also covers locked lands that Play refuses until a fully
 * watched ad unlocks them, the back key and the hidden zoom buttons. The LevelSelect helper takes
 * a Driver from the title through a tap into the scene and lets two frames pass. Each test starts
 * from that helper, some after saving an lc.dat of their own that the scene then reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Sentry.Tests
{
    public class LevelSelectTests
    {
        /// <summary>
        /// Returns the same Driver, so a test can chain Run on it.
        /// </summary>
        static Driver LevelSelect(Driver d)
        {
            d.Title().Run("tap");
            d.WaitFor(Constants.cstScene_LevelSelect);
            d.Run("frames 2");
            return d;
        }

        [Fact]
        public void BlocksComeFromTheLandsFileAndATapSelectsALand()
        {
            Driver d = LevelSelect(new Driver());
            // A fresh Driver writes one '~'-ended record per land, with land 1 unlocked and land 2
            // locked.
            string lands = d.Saved("lc.dat");
            Assert.StartsWith("1|0?0!1:0~2|1?0!1:0~", lands);
            Assert.Equal(100, lands.Count(c => c == '~'));
            Assert.Equal(100, GameObject.SceneObjects.Count(g => g.name.StartsWith("_block_land")));
            Assert.Equal("Tap to skip", d.Text("uiInfoText"));

            // The first tap skips the intro and hides the info text; land 1 is then selected and
            // Play is enabled.
            d.Run("tap", "frames 30");
            Assert.False(d.Find<Text>("uiInfoText").enabled);
            Assert.Equal("Land: Meadow", d.Text("uiLandTitle"));
            Assert.Equal("World: Greenvale", d.Text("uiScreenTitle"));
            Assert.True(d.Control<Setup_LevelControl>().btnPlay.enabled);

            // A finger held still on a block is a tap only once it lifts
            Vector3 point = d.Game.ScreenPoint("x2.1y0z0").Value;
            // The assert at the top of each pass shows that Began and Stationary frames leave land
            // 1 selected; land 3 appears only after the Ended frame.
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Stationary, TouchPhase.Stationary, TouchPhase.Ended })
            {
                Assert.Equal(1, ApplicationModel.LandSelected);
                // Clearing first leaves exactly one touch in each frame.
                Input.Touches.Clear();
                Input.Touches.Add(new Touch { position = new Vector2(point.x, point.y), phase = phase });
                d.Run("frames 1");
            }
            Assert.Equal(3, ApplicationModel.LandSelected);

            // Land 2 is locked: Play does not play it
            d.Run("tap x1.05y0z0", "frames 2");
            Assert.Equal(2, ApplicationModel.LandSelected);
            Assert.Equal("Land: Brook", d.Text("uiLandTitle"));
            d.Run("press Play", "frames 200");
            Assert.Equal(Constants.cstScene_LevelSelect, d.Game.Scene);
            // Play on a locked land changes no record in lc.dat.
            Assert.StartsWith("1|0?0!1:0~2|1?0!1:0~", d.Saved("lc.dat"));
            // The selected block has finished stretching, and the icons above the blocks have faded in
            List<Block> blocks = (List<Block>)typeof(Setup_LevelControl).GetField("colBlocks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d.Control<Setup_LevelControl>());
            Assert.True(blocks[1].FinishedStretching);
            Assert.Equal(1f, d.Find<Image>("_img_land0").color.a);

            d.Run("tap x0y0z0", "frames 2", "press Play");
            d.WaitFor(Constants.cstScene_Play);
            Assert.Equal(1, ApplicationModel.LandSelected);
        }

        [Fact]
        public void PlayedLandShowsItsBestEnergyAndBackReturnsToTheTitle()
        {
            Driver d = new Driver();
            // Land 1 is played with best 9, and lands 2 to 100 are locked except land 5.
            d.Save("lc.dat", "1|0?1!0:9~" + string.Concat(Enumerable.Range(2, 99).Select(i => i + "|" + (i == 5 ? 0 : 1) + "?0!1:0~")));
            LevelSelect(d).Run("tap", "frames 2");
            // The highest unlocked land is selected
            Assert.Equal(5, ApplicationModel.LandSelected);
            d.Run("tap x0y0z0", "frames 2");
            // Land 1 is played, so its title adds its best energy of 9.
            Assert.Equal("Land: Meadow" + System.Environment.NewLine + "Best energy:9", d.Text("uiLandTitle"));

            d.Run("key Escape");
            d.WaitFor(Constants.cstScene_Title);
        }

        [Fact]
        public void WatchingAnAdToTheEndUnlocksTheLand()
        {
            Driver d = LevelSelect(new Driver());
            // Selects locked land 2 before the ad is offered.
            d.Run("tap", "frames 2", "tap x1.05y0z0", "frames 2");

            // Skipped and failed ads both leave land 2 locked.
            d.Run("ad skipped", "press ShowVideoAd", "frames 2");
            Assert.True(ApplicationModel.LandCollection[1].Locked);
            d.Run("ad failed", "press ShowVideoAd", "frames 2");
            Assert.True(ApplicationModel.LandCollection[1].Locked);

            d.Run("ad finished", "press ShowVideoAd", "frames 2");
            Assert.False(ApplicationModel.LandCollection[1].Locked);
            // The unlock is saved: land 2's record now reads unlocked.
            Assert.Contains("~2|0?0!1:0~", d.Saved("lc.dat"));
            Assert.True(d.Control<Setup_LevelControl>().btnPlay.enabled);
            // The last two analytics events are the ad start and then its result.
            Assert.Equal(new[] { "VideoAdStarted", "VideoAdResult" }, UnityEngine.Cloud.Analytics.UnityAnalytics.Events.TakeLast(2).Select(e => e.Key));
        }

        [Fact]
        public void ZoomButtonsAreHiddenAndLeaveTheCameraView()
        {
            Driver d = LevelSelect(new Driver());
            d.Run("tap", "frames 2");
            Camera cam = d.Control<Setup_LevelControl>().levelSelectCamera;
            float view = cam.fieldOfView;
            // Both zoom buttons are disabled, so neither press reaches a handler, the field of
            // view stays as it was, and the Driver writes the refusal to its output.
            d.Run("press ZoomIn", "press ZoomOut");
            Assert.Equal(view, cam.fieldOfView);
            Assert.Contains("press ZoomOut: btnZoomOut is disabled", d.Output.ToString());
        }
    }
}
