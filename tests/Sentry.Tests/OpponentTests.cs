/*
 * Plays lands to check the opponents. It covers when the Guardian turns, how it drains what it
 * sees from robot to rock to trees, how a drain stops, and how a drained player ends the game. It
 * also covers how a sentry that can't see the player's block makes a meanie. The helpers turn an
 * opponent toward a point and create a robot on an empty block off the Guardian's line to the
 * player. Tests then advance frames and read the opponent's Draining, Rotating and GetDrainItem
 * results and the Setup collections.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Sentry.Tests
{
    // The Guardian, its sentries and the meanies
    public class OpponentTests
    {
        // Turns the guardian to face a point, as its rotation would bring it round
        static void Face(Opponent o, Vector3 point)
        {
            // The target takes the opponent's own height, so only the heading on the ground
            // changes and the model is never tilted.
            o.BlockTransform.LookAt(new Vector3(point.x, o.BlockTransform.position.y, point.z));
        }

        // Selects an empty block that the guardian G doesn't see in line with the player
        static void SelectBlockAside(Setup st, Guardian g)
        {
            // player holds the offset from the Guardian to the player's robot.
            Vector3 at = g.BlockTransform.position, player = st.GetPlayerRobot().BlockTransform.position - at;
            // Takes the first empty block whose ground direction from the Guardian is more than 30
            // degrees off that offset; First throws if there is none.
            Driver.Select(st, Driver.EmptyBlocks(st).First(b =>
                Vector3.Angle(new Vector3(player.x, 0, player.z), new Vector3(b.Position.x - at.x, 0, b.Position.z - at.z)) > 30));
        }

        // A robot created on such a block: the land's energy goes out of balance
        static Robot CreateRobot(Driver d, Setup st, Guardian g = null)
        {
            // Falls back to the first Guardian when none is given.
            SelectBlockAside(st, g ?? st.colGuardians[0]);
            d.Run("press CreateRobot robot", "frames 1");
            // The new robot is the last entry in colRobots.
            return st.colRobots.Last();
        }

        [Fact]
        public void TheGuardianTurnsOnlyWhileTheLandIsOutOfBalance()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Guardian g = st.colGuardians[0];
            float angle = g.BlockTransform.eulerAngles.y;
            d.Run("frames 50");
            // With the land in balance, the heading stays put for 50 frames.
            Assert.Equal(angle, g.BlockTransform.eulerAngles.y);
            Assert.False(g.Rotating);

            g.BlockTransform.position -= new Vector3(0, 1, 0);   // it looks down on no block: nothing to drain
            CreateRobot(d, st);
            angle = g.BlockTransform.eulerAngles.y;
            d.Run("frames 50");
            Assert.True(g.Rotating);
            // 50 frames turn the Guardian 10 degrees in RotationDirection. Mathf.Repeat wraps the
            // sum, so 355 turning by +1 gives 5, and the compare allows 0.01.
            Assert.Equal(Mathf.Repeat(angle + g.RotationDirection * 10f, 360f), g.BlockTransform.eulerAngles.y, 0.01);
        }

        [Fact]
        public void TheGuardianDrainsARobotIntoARockAndATreeThenTheRockIntoTrees()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Guardian g = st.colGuardians[0];
            Robot robot = CreateRobot(d, st);
            Vector3 at = robot.BlockTransform.position;
            int trees = st.colTrees.Count;
            // Facing the robot starts a drain within two frames, and the Guardian and the robot
            // both report Draining.
            Face(g, at);
            d.Run("frames 2");
            Assert.True(g.Draining);
            Assert.Same(robot, g.GetDrainItem());
            Assert.True(robot.Draining);

            // Holds still while draining; the energy label counts down
            float angle = g.BlockTransform.eulerAngles.y;
            d.Run("frames 100");
            Assert.Equal(angle, g.BlockTransform.eulerAngles.y);
            Assert.Equal("83%", robot.DrainingLabel.text);

            // The drained robot leaves a rock on its place and one new tree, and the Guardian goes
            // on to the rock. This matches the creation costs in PlayTests: a robot at 3 equals a
            // rock at 2 plus a tree at 1.
            d.Run("frames 120");
            Rock rock = st.colRocks.Single();
            Assert.Equal(at, rock.BlockTransform.position);
            Assert.Same(rock, g.GetDrainItem());
            Assert.Equal(trees + 1, st.colTrees.Count);
            d.Run("frames 40");
            // The robot leaves colRobots 40 frames later.
            Assert.DoesNotContain(robot, st.colRobots);

            d.Run("frames 200");
            // The rock becomes two more trees, trees + 3 in all, and the drain moves off it.
            Assert.Empty(st.colRocks);
            Assert.Equal(trees + 3, st.colTrees.Count);
            Assert.NotSame(rock, g.GetDrainItem());
        }

        [Fact]
        public void ADrainStopsWhenTheItemMoves()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Guardian g = st.colGuardians[0];
            Robot robot = CreateRobot(d, st);
            Face(g, robot.BlockTransform.position);
            d.Run("frames 2");
            Assert.True(g.Draining);

            // Moving the robot one unit sideways ends the drain within a frame and clears both
            // flags and the drain item.
            robot.BlockTransform.position += new Vector3(1, 0, 0);
            d.Run("frames 1");
            Assert.False(g.Draining);
            Assert.False(robot.Draining);
            Assert.Null(g.GetDrainItem());
        }

        [Fact]
        public void ThePlayerDrainedToNoEnergyIsGameOver()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            Guardian g = st.colGuardians[0];
            Robot player = st.GetPlayerRobot();
            // The extra robot sets the Guardian turning; the robot itself is not used.
            CreateRobot(d, st);
            // With 1 energy left the drain takes the player to 0, which is game over.
            player.EnergyLevel = 1;
            Face(g, player.BlockTransform.position);
            d.Run("frames 2");
            Assert.Same(player, g.GetDrainItem());
            d.Run("frames 200");
            Assert.Equal(0, player.EnergyLevel);
            Assert.True(st.GameOver);
            Assert.Equal("GAME OVER", d.Text("uiGameComplete"));
        }

        [Fact]
        public void ASentrySeeingThePlayerButNotItsBlockMakesAMeanieThatForcesAHyperspace()
        {
            Driver d = new Driver();
            // Land 20 has exactly one sentry beside the Guardian; Single throws if that ever
            // changes.
            Setup st = d.Play(20);
            Guardian sentry = st.colGuardians.Single(a => !a.Primary);
            st.colGuardians.Single(a => a.Primary).Absorbed = true;   // only the sentry looks
            Robot player = st.GetPlayerRobot();
            // The sentry stands lower than the top of the player's block
            sentry.BlockTransform.position -= new Vector3(0, 1, 0);
            Face(sentry, player.BlockTransform.position);
            // The robot is created with the sentry already facing the player, and the sentry makes
            // a meanie instead of draining.
            CreateRobot(d, st);
            Assert.False(sentry.Draining);
            Meanie meanie = st.colMeanies.Single();
            // The meanie replaces the tree named in LastTreeForMeanie: swapping meanie for tree in
            // its name gives that tree's name.
            Assert.Equal(st.LastTreeForMeanie, meanie.BlockTransform.name.Replace("meanie", "tree"));

            // Once it faces the player the meanie forces a hyperspace and turns back into a tree
            Block from = st.GetPlayerBlock(player.BlockTransform.position);
            float energy = player.EnergyLevel;
            Face(meanie, player.BlockTransform.position);
            d.Run("frames 1");
            // The forced hyperspace costs 3, the same as the button.
            Assert.Equal(energy - 3, player.EnergyLevel);
            Assert.NotEqual(from, st.GetPlayerBlock(player.BlockTransform.position));
            Assert.Empty(st.colMeanies);
            Assert.Contains(st.colTrees, t => t.BlockTransform.position == meanie.BlockTransform.position);
        }

        [Fact]
        public void NothingIsCreatedOnARockThatASentryDrains()
        {
            Driver d = new Driver();
            Setup st = d.Play(20);
            Guardian sentry = st.colGuardians.Single(a => !a.Primary);
            st.colGuardians.Single(a => a.Primary).Absorbed = true;
            // The rock goes on a block off the sentry's line to the player.
            SelectBlockAside(st, sentry);
            d.Run("press CreateRock rock", "frames 1");
            Rock rock = st.colRocks.Single();
            Face(sentry, rock.BlockTransform.position);
            d.Run("frames 2");
            Assert.Same(rock, sentry.GetDrainItem());

            float energy = st.GetPlayerRobot().EnergyLevel;
            Driver.Select(st, rock);
            // Both presses on the drained rock are refused: there is still one rock, and no energy
            // is spent.
            d.Run("press CreateRock rock", "press CreateRobot robot", "frames 1");
            Assert.Single(st.colRocks);
            Assert.Equal(energy, st.GetPlayerRobot().EnergyLevel);
        }

        [Fact]
        public void NoMeaniesBeforeLandTen()
        {
            Driver d = new Driver();
            // Land 9 gets the same setup as the sentry test, yet no meanie appears and the
            // Guardian does not drain.
            Setup st = d.Play(9);
            Guardian g = st.colGuardians[0];
            Robot player = st.GetPlayerRobot();
            g.BlockTransform.position -= new Vector3(0, 1, 0);
            Face(g, player.BlockTransform.position);
            CreateRobot(d, st);
            d.Run("frames 20");
            Assert.Empty(st.colMeanies);
            Assert.False(g.Draining);
        }
    }
}
