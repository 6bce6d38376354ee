/*
 * Plays land 1, or land 20 in one test, through the Driver to check the main game scene. It covers
 * setup and the opening flyover, selecting blocks through the cross hairs, and the energy costs of
 * creating, absorbing, teleporting and hyperspacing. It also covers the energy texts, the pause
 * menu with its sub menus, map view and looking around. Each test gets a Setup from the Driver,
 * moves the game with script commands, and reads Setup's public collections and flags and the UI
 * texts. Energy starts at 15 on land 1, and the asserted numbers trace each cost from there.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Sentry.Tests
{
    public class PlayTests
    {
        [Fact]
        public void LandIsSetUpWithAFlyoverThatATapSkips()
        {
            Driver d = new Driver().Title();
            // Land 20 is chosen so that a sentry stands beside the Guardian.
            ApplicationModel.LandSelected = 20;
            d.Game.Load(Constants.cstScene_Play);
            d.Run("frames 2");
            Setup st = d.Control<Setup>();
            Assert.True(st.StartLevelFlyover);
            Assert.Equal("Tap to skip", d.Text("uiInfoText"));
            // Land 20 lies in world 1, so the label joins the world name and the land name.
            Assert.Equal("Greenvale / Aspen", d.Text("uiWorldLandInfo"));

            // The Guardian on a highest block, a sentry from land 20 on, the player on a lowest block
            Assert.Equal(2, st.colGuardians.Count);
            Assert.Single(st.colGuardians, g => g.Primary);
            // Only heights are compared, so the Guardian stands on a block of the greatest y and
            // the player on one of the least; ties are allowed.
            Assert.Equal(st.colBlocks.Max(b => b.Position.y), st.GuardianStartingBlock.Position.y);
            Assert.Equal(st.colBlocks.Min(b => b.Position.y), st.PlayerStartingBlock.Position.y);
            Assert.Equal(st.PlayerStartingBlock, st.GetPlayerBlock(st.GetPlayerRobot().BlockTransform.position));
            // Land 20 starts with 2 more energy than land 1's 15.
            Assert.Equal(15 + 2, st.GetPlayerRobot().EnergyLevel);
            // Loading land 20 directly writes its record with played and first play set, while it
            // stays locked because level select was skipped.
            Assert.Contains("~20|1?1!1:0~", d.Saved("lc.dat"));

            // A tap ends the flyover, hands over to the player camera and leaves every tree fully
            // opaque.
            d.Run("tap", "frames 2");
            Assert.False(st.StartLevelFlyover);
            Assert.False(d.Find<Text>("uiInfoText").enabled);
            Assert.True(st.playerCamera.enabled);
            Assert.All(st.colTrees, t => Assert.Equal(1f, t.BlockTransform.GetComponent<Renderer>().materials[0].color.a));
        }

        [Fact]
        public void TheFlyoverEndsByItselfAfterTenSeconds()
        {
            Driver d = new Driver().Title();
            d.Game.Load(Constants.cstScene_Play);
            // After 480 frames the flyover is still on; 30 more frames end it without a tap.
            d.Run("frames 480");
            Assert.True(d.Control<Setup>().StartLevelFlyover);
            d.Run("frames 30");
            Assert.False(d.Control<Setup>().StartLevelFlyover);
        }

        [Fact]
        public void ATapSelectsWhatThePlayerCanSeeElseTheItemJumps()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            // An empty block in sight (the ray through its point on the screen reaches it), looking around for one
            Block near;
            // Drags the view round a step at a time until some empty block passes InSight, then
            // keeps that block.
            while ((near = st.colBlocks.FirstOrDefault(b => d.Control<UIButtons>().BlockIsEmpty(st, b.Position) && InSight(st.playerCamera, b.BlockTransform))) == null)
            {
                d.Run("drag 9 0");
            }

            // Without the cross hairs a tap looks around and selects nothing
            d.Run("tap " + near.BlockTransform.name, "frames 1");
            Assert.Null(st.ItemSelected);

            // With the cross hairs on, the same tap selects the block and sets its Selected flag.
            d.Run("press ToggleCrossHairs", "frames 1", "tap " + near.BlockTransform.name, "frames 1");
            Assert.Same(near, st.ItemSelected);
            Assert.True(near.Selected);

            // A block higher than the player's eye can't be selected: it jumps (a mouse click this time)
            near.Position = new Vector3(near.Position.x, 100, near.Position.z);
            near.Selected = false;
            st.ItemSelected = null;
            d.Run("click " + near.BlockTransform.name);
            Assert.Null(st.ItemSelected);
            Assert.True(near.IsJumping);
        }

        /// <summary>
        /// True when the top centre of the renderer's bounds is in front of the camera and inside
        /// the screen, and a ray through that screen point hits this same transform first. A block
        /// hidden behind another therefore fails.
        /// </summary>
        static bool InSight(Camera cam, Transform tr)
        {
            Bounds b = tr.GetComponent<Renderer>().bounds;
            // Adding extents.y aims at the middle of the top face instead of the centre of the
            // block.
            Vector3 point = cam.WorldToScreenPoint(b.center + new Vector3(0, b.extents.y, 0));
            RaycastHit hit;
            return point.z > 0 && point.x > 0 && point.x < Screen.width && point.y > 0 && point.y < Screen.height
                && Physics.Raycast(cam.ScreenPointToRay(point), out hit) && hit.transform == tr;
        }

        [Fact]
        public void CreatingCostsTheItemsWorthAndNotEnoughEnergyMakesTheIconJump()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            st.colGuardians[0].Absorbed = true;   // the Guardian keeps out of it: no drain of the rock
            int trees = st.colTrees.Count;
            Block b1 = Driver.EmptyBlock(st), b2 = Driver.EmptyBlock(st, 1);

            Driver.Select(st, b1);
            d.Run("press CreateTree tree", "frames 30");
            // A tree costs 1 (15 to 14) and fades fully in within 30 frames.
            Assert.Equal(14, st.GetPlayerRobot().EnergyLevel);
            Assert.Equal(trees + 1, st.colTrees.Count);
            Assert.Equal(1f, st.colTrees.Last().BlockTransform.GetComponent<Renderer>().materials[0].color.a);

            Driver.Select(st, b2);
            d.Run("press CreateRock rock", "frames 1");
            // A rock costs 2 (14 to 12).
            Assert.Equal(12, st.GetPlayerRobot().EnergyLevel);
            Rock rock = st.colRocks.Single();
            Driver.Select(st, rock);
            d.Run("press CreateRobot robot", "frames 1");
            // A robot on the rock costs 3 (12 to 9) and stands one unit above the rock's position;
            // Occupied stays false for it.
            Assert.Equal(9, st.GetPlayerRobot().EnergyLevel);
            Robot robot = st.colRobots.Last();
            Assert.Equal(rock.Position.y + 1, robot.BlockTransform.position.y);
            Assert.False(robot.Occupied);

            // A tree can't go on a rock
            d.Run("press CreateTree tree");
            Assert.Equal(9, st.GetPlayerRobot().EnergyLevel);

            // At 1 energy a tree can't be paid for: the icon jumps up, no tree is made, and after
            // 20 frames the icon is back at its height.
            st.GetPlayerRobot().EnergyLevel = 1;
            Driver.Select(st, Driver.EmptyBlock(st));
            float iconY = st.trIconTree.position.y;
            d.Run("press CreateTree tree", "frames 1");
            Assert.True(st.trIconTree.position.y > iconY);
            Assert.Equal(trees + 1, st.colTrees.Count);
            d.Run("frames 20");
            Assert.Equal(iconY, st.trIconTree.position.y);
        }

        [Fact]
        public void AbsorbingGainsTheItemsWorth()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Tree tree = st.colTrees[0];
            Driver.Select(st, tree);
            d.Run("press Absorb", "frames 30");
            // A tree gives back 1 (15 to 16), and the selection clears after absorbing.
            Assert.Equal(16, st.GetPlayerRobot().EnergyLevel);
            Assert.DoesNotContain(tree, st.colTrees);
            Assert.Null(st.ItemSelected);

            Guardian guardian = st.colGuardians[0];
            Driver.Select(st, guardian);
            d.Run("press Absorb");
            Assert.True(guardian.Absorbed);
            // The Guardian gives 4 (16 to 20) as soon as it is marked absorbed.
            Assert.Equal(20, st.GetPlayerRobot().EnergyLevel);
            d.Run("frames 60");
            Assert.Empty(st.colGuardians);
            // 60 frames later the Guardian has left colGuardians and its object is destroyed;
            // Unity's == null is true for a destroyed object.
            Assert.True(guardian.BlockTransform == null);
        }

        [Fact]
        public void TeleportSwapsPlacesWithTheSelectedRobot()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Robot player = st.GetPlayerRobot();
            Vector3 from = player.BlockTransform.position;
            Driver.Select(st, Driver.EmptyBlock(st));
            d.Run("press CreateRobot robot", "frames 1");
            Robot robot = st.colRobots.Last();
            Vector3 to = robot.BlockTransform.position;

            Driver.Select(st, robot);
            // Teleport costs 3: 15, less 3 for the robot and 3 for the jump, gives 9. The player
            // and the robot swap positions, and the field of view is 25 afterward.
            d.Run("press Teleport", "frames 70");
            Assert.False(st.Teleporting);
            Assert.Equal(to, player.BlockTransform.position);
            Assert.Equal(from, robot.BlockTransform.position);
            Assert.Equal(9, player.EnergyLevel);
            Assert.Equal(25f, st.playerCamera.fieldOfView);
        }

        [Fact]
        public void HyperspaceCostsThreeAndMovesToAnEmptyBlock()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Robot player = st.GetPlayerRobot();
            Block from = st.GetPlayerBlock(player.BlockTransform.position);
            // Hyperspace takes 15 to 12 and lands the player on a block other than the starting
            // one.
            d.Run("press Hyperspace", "frames 30");
            Assert.Equal(12, player.EnergyLevel);
            Assert.NotEqual(from, st.GetPlayerBlock(player.BlockTransform.position));
            Assert.False(st.GameOver);

            // Not enough energy: the button does nothing
            player.EnergyLevel = 3;
            // At exactly 3 the button refuses, so more than 3 is needed.
            d.Run("press Hyperspace");
            Assert.Equal(3, player.EnergyLevel);
        }

        [Fact]
        public void EnergyTextsShowThePlayerAndTheWorld()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            d.Run("frames 1");
            Assert.Equal("Player: 15", d.Text("uiPlayerEnergyText"));
            Assert.Equal("World: 100%", d.Text("uiWorldEnergyText"));
            // Robot, rock and tree counters before anything is created.
            Assert.Equal(new[] { "3", "5", "7" }, new[] { d.Text("uiRobotCount"), d.Text("uiRockCount"), d.Text("uiTreeCount") });
            Assert.Equal(100f, st.slEnergy.value);

            int trees = st.colTrees.Count;
            Driver.Select(st, Driver.EmptyBlock(st));
            d.Run("press CreateRobot robot", "frames 1");
            Assert.Equal("Player: 12", d.Text("uiPlayerEnergyText"));
            // The world text is (trees + 3) / trees as a rounded percent; with 20 trees, 23/20
            // gives 115%. The slider drops from 100 to 80.
            Assert.Equal("World: " + Mathf.Round((trees + 3f) / trees * 100) + "%", d.Text("uiWorldEnergyText"));
            Assert.Equal(80f, st.slEnergy.value);
            Assert.Equal(new[] { "3", "4", "6" }, new[] { d.Text("uiRobotCount"), d.Text("uiRockCount"), d.Text("uiTreeCount") });
        }

        [Fact]
        public void PauseMenuAndItsSubMenus()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            // Pausing slides the pause menu in and shows Paused.
            d.Run("press TogglePause", "frames 1");
            Assert.True(st.Paused);
            Assert.Equal("Menu_SlideIn", st.animPauseMenu.CurrentState);
            Assert.Equal("Paused", d.Text("uiInfoText"));

            // Menu 1 replaces the pause menu, and Escape brings the pause menu back. The audio
            // toggle is saved to st.dat with the values asserted below.
            d.Run("press ShowMenu 1", "frames 1", "press Settings_ToggleAudio", "frames 1");
            Assert.Equal("Menu_SlideIn", st.animSettingsMenu.CurrentState);
            Assert.Equal("Menu_SlideOut", st.animPauseMenu.CurrentState);
            d.Run("key Escape");
            Assert.Equal("Menu_SlideOut", st.animSettingsMenu.CurrentState);
            Assert.Equal("Menu_SlideIn", st.animPauseMenu.CurrentState);
            Assert.Equal("0|1|1|0|0", d.Saved("st.dat"));

            // Menu 2 shows the sign-in button.
            d.Run("press ShowMenu 2", "frames 1");
            Assert.Equal("Sign In", st.txtSignIn.text);
            // After menus 3 and 50 the enemies menu is in, and Escape returns to the pause menu.
            d.Run("key Escape", "press ShowMenu 3", "press ShowMenu 50", "frames 1");
            Assert.Equal("Menu_SlideIn", st.animEnemiesMenu.CurrentState);
            d.Run("key Escape", "frames 1");
            Assert.Equal("Menu_SlideIn", st.animPauseMenu.CurrentState);

            // The quit prompt stops time; cancel goes back to the pause menu
            d.Run("press ShowMenu -1");
            // Menu -1 is the quit prompt; time stops until it is cancelled or the game quits.
            Assert.Equal(0f, Time.timeScale);
            d.Run("press CancelQuit");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Menu_SlideIn", st.animPauseMenu.CurrentState);

            d.Run("press TogglePause", "frames 1");
            Assert.False(st.Paused);
            Assert.Equal("Menu_SlideOut", st.animPauseMenu.CurrentState);

            // Quitting from the prompt leads back to level select.
            d.Run("press TogglePause", "frames 1", "press ShowMenu -1", "press QuitGame");
            d.WaitFor(Constants.cstScene_LevelSelect);
        }

        [Fact]
        public void MapViewCrossHairsZoomAndLookingAround()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            // Map view swaps the map camera in for the player camera and names the land in the
            // info text.
            d.Run("press ToggleMapView", "frames 1");
            Assert.True(st.MapCamera.enabled);
            Assert.False(st.playerCamera.enabled);
            Assert.Equal("Map - Meadow", d.Text("uiInfoText"));
            // The zoom buttons are hidden: a press calls nothing
            d.Run("press ZoomIn");
            Assert.Contains("press ZoomIn: btnZoomIn is disabled", d.Output.ToString());
            d.Run("press ToggleMapView", "frames 1");
            Assert.False(st.MapCamera.enabled);
            Assert.True(st.playerCamera.enabled);

            Transform robot = st.GetPlayerRobot().BlockTransform;
            float y = robot.eulerAngles.y;
            d.Run("drag 1 0");
            // A one-step drag turns the player robot by -10 degrees about y. Mathf.Repeat keeps
            // the expected angle in 0 to 360, and the compare allows 0.01.
            Assert.Equal(Mathf.Repeat(y - 10, 360), robot.eulerAngles.y, 0.01);

            CanvasRenderer crossHairs = GameObject.Find("imgShowCrosshairs").GetComponent<CanvasRenderer>();
            Assert.Equal(0f, crossHairs.GetAlpha());
            d.Run("press ToggleCrossHairs", "frames 1");
            // Turning the cross hairs on raises the image alpha from 0 to 0.2.
            Assert.Equal(0.2f, crossHairs.GetAlpha());
            // No looking around while the cross hairs are on
            d.Run("drag 1 0");
            Assert.Equal(Mathf.Repeat(y - 10, 360), robot.eulerAngles.y, 0.01);
        }
    }
}
