using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using SentryHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sentry.Tests
{
    // Runs the game through the host as a fresh start would, with its saves in a folder of its own
    public class Driver
    {
        public readonly string Folder;
        public readonly StringWriter Output = new StringWriter();
        public Game Game;

        public Driver(string folder = null)
        {
            // A new GUID folder per driver, so no two drivers share saves unless Restart passes
            // the folder on.
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "sentry-tests", Guid.NewGuid().ToString("N"));
            // A new start of the program: its static state as it is when the program loads
            ApplicationModel.AlreadyReadSettings = ApplicationModel.AlreadyReadWorlds = false;
            ApplicationModel.HeightMapGenerated = ApplicationModel.GPSSignedIn = ApplicationModel.WasSignedIntoGPS = false;
            ApplicationModel.LastLandPlayed = 0;
            ApplicationModel.LandSelected = ApplicationModel.WorldSelected = 1;
            ApplicationModel.StartingEnergyReward = 0;
            ApplicationModel.LandCollection.Clear();
            // The platform instance is static and outlives each test, so a sign-in must not carry
            // over; shared static state like this is why the assembly runs its tests one at a
            // time.
            PlayGamesPlatform.Instance.SignOut();
            Game = new Game(Folder, Output);
        }

        // The same save folder, as the next start of the program finds it
        public Driver Restart()
        {
            return new Driver(Folder);
        }

        public string Saved(string file)
        {
            // Trim undoes the newline that Save appends, so a saved text compares equal to the
            // string that was written.
            return File.ReadAllText(Path.Combine(Folder, file)).Trim();
        }

        public void Save(string file, string text)
        {
            File.WriteAllText(Path.Combine(Folder, file), text + "\n");
        }

        public T Control<T>() where T : Component
        {
            return GameObject.Find("Control").GetComponent<T>();
        }

        public T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        public string Text(string name)
        {
            return Find<UnityEngine.UI.Text>(name).text;
        }

        public void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Game.Run(command);
            }
            // Errors are checked once, after every command has run, so a failure does not say
            // which command caused it.
            Assert.Empty(Game.Errors);
        }

        // Runs frames until the scene is loaded
        public void WaitFor(string scene, int frames = 200)
        {
            // Stops as soon as the scene is reached; the assertions after it make a timeout fail
            // with the scene's name.
            for (int i = 0; i < frames && Game.Scene != scene; i++)
            {
                Game.Frame();
            }
            Assert.Equal(scene, Game.Scene);
            Assert.Empty(Game.Errors);
        }

        // The title screen, as the splash leaves it
        public Driver Title()
        {
            Game.Load(Scenes.Splash);
            WaitFor(Constants.cstScene_Title);
            Game.Frames(2);
            return this;
        }

        // The play scene of LAND, as the level select's Play button loads it, its opening flyover skipped
        public Setup Play(int land = 1)
        {
            Title();
            ApplicationModel.LandSelected = land;
            // 25 lands to a world: land 26 gives world 2.
            ApplicationModel.WorldSelected = Assets.Scripts.Utilities.GetWorldNumber(land);
            Game.Load(Constants.cstScene_Play);
            Run("frames 2");
            // On the flat placeholder land every block is both highest and lowest: the player may start on the
            // Guardian's block, a land conquered at the first hyperspace. Load it again then.
            while (Control<Setup>().PlayerStartingBlock == Control<Setup>().GuardianStartingBlock)
            {
                Game.Load(Constants.cstScene_Play);
                Run("frames 2");
            }
            // The tap skips the opening flyover, as the next assertion checks.
            Run("tap", "frames 2");
            Setup st = Control<Setup>();
            Assert.False(st.StartLevelFlyover);
            return st;
        }

        // Selects an item as a tap on it does
        public static void Select(Setup st, object item)
        {
            // Deselect first, so only one item is ever selected.
            st.DeselectItem();
            // The item needs a public settable Selected property; without one, GetProperty gives
            // null and this throws.
            item.GetType().GetProperty("Selected").SetValue(item, true);
            st.ItemSelected = item;
        }

        // The blocks with nothing on them: no item, no guardian, not the player's
        public static IEnumerable<Block> EmptyBlocks(Setup st)
        {
            UIButtons buttons = st.GetComponent<UIButtons>();
            // BlockIsEmpty alone lets through the Guardian's starting block and blocks with a
            // guardian standing on them, hence the two extra tests.
            return st.colBlocks.Where(b => buttons.BlockIsEmpty(st, b.Position) && b != st.GuardianStartingBlock
                                           && st.colGuardians.All(g => st.GetGuardianBlock(g.BlockTransform.position) != b));
        }

        public static Block EmptyBlock(Setup st, int skip = 0)
        {
            // SKIP picks the next empty blocks in order; First throws if fewer than SKIP + 1 are
            // left.
            return EmptyBlocks(st).Skip(skip).First();
        }
    }
}
