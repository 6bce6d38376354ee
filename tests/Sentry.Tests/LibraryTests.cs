/*
 * Tests the parts the scenes rest on, one at a time. These are terrain height generation, camera
 * visibility, the Fade component, the Unity Ads button, the lands file round trip, world and land
 * naming, sentry and tree counts per land, and what may stand on a block or a rock. Most tests
 * construct a Driver only for its setup of the engine and the static ApplicationModel, and then
 * call the class under test directly. A few first play a land and press buttons to put items in
 * place.
 */
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Cloud.Analytics;
using Xunit;

namespace Sentry.Tests
{
    // The library parts, and the rules that the scenes rest on
    public class LibraryTests
    {
        [Fact]
        public void TerrainMapGeneratesHeights()
        {
            TerrainMap map = new TerrainMap();
            // A 16 by 16 map gives 256 heights, and each of them is above zero.
            map.Generate(50, 16, 16, 1.0, 8, 4);
            Assert.Equal(256, map.DataArray.Length);
            Assert.All(map.DataArray, v => Assert.True(v > 0));

            // The level data is 4 layers of 12 by 12, with every value between 1 and 7.
            float[,,] data = map.GenerateLevelData(12, 12, 30);
            Assert.Equal(new[] { 4, 12, 12 }, new[] { data.GetLength(0), data.GetLength(1), data.GetLength(2) });
            Assert.All(data.Cast<float>(), v => Assert.InRange(v, 1f, 7f));
        }

        [Fact]
        public void IsVisibleFromTellsWhetherTheCameraSeesTheRenderer()
        {
            // The Driver is built only for its setup; the camera and box are made by hand.
            new Driver();
            Camera cam = new GameObject("cam").AddComponent<Camera>();
            Renderer box = new GameObject("box").AddComponent<MeshRenderer>();
            // A default camera looks along +z, so the box is in front of it at z 5 and behind it
            // at z -5.
            box.transform.position = new Vector3(0, 0, 5);
            Assert.True(box.IsVisibleFrom(cam));
            box.transform.position = new Vector3(0, 0, -5);
            Assert.False(box.IsVisibleFrom(cam));
        }

        [Fact]
        public void FadeBringsACreatedItemInWithTheScenesOriginalColours()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            // The Guardian is marked absorbed so that nothing is drained during the fade.
            st.colGuardians[0].Absorbed = true;
            Driver.Select(st, Driver.EmptyBlock(st));
            d.Run("press CreateRock rock", "frames 1");
            // The object's own red colour is not kept: the fade ends at Rock_OriginalColours[0],
            // which is read after the rock is created.
            GameObject rock = new GameObject("rock_faded");
            rock.AddComponent<MeshRenderer>().materials = new[] { new Material { color = Color.red }, new Material(), new Material() };
            rock.AddComponent<Fade>();
            d.Run("frames 1");
            // Alpha starts at 0 and rises by 1/255 a frame, giving 3/255 after three more frames.
            // A full fade therefore takes 255 frames, which fits inside the 260 run next.
            Assert.Equal(0f, rock.GetComponent<Renderer>().materials[0].color.a);
            d.Run("frames 3");
            Color original = st.Rock_OriginalColours[0].itemColour;
            Assert.Equal(new Color(original.r, original.g, original.b, 3 / 255f), rock.GetComponent<Renderer>().materials[0].color);
            d.Run("frames 260");
            Assert.Equal(original, rock.GetComponent<Renderer>().materials[0].color);
        }

        [Fact]
        public void UnityAdsButtonShowsTheAdThenItsRewardMessage()
        {
            Driver d = new Driver().Title();
            Assert.True(Advertisement.isInitialized);
            Assert.Equal("YOUR_UNITY_ANALYTICS_PROJECT_ID", UnityAnalytics.ProjectId);
            UnityAdsButton button = new GameObject("ads").AddComponent<UnityAdsButton>();
            // Both result fields are private, so reflection reads them from the button added by
            // hand.
            FieldInfo result = typeof(UnityAdsButton).GetField("RewardResult", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo showing = typeof(UnityAdsButton).GetField("ShowingResult", BindingFlags.NonPublic | BindingFlags.Instance);

            // An ad skipped or failed earns no reward message
            d.Run("frames 2", "ad skipped", "click");
            // A skipped ad leaves RewardResult at 2 with no message showing. A finished ad sets it
            // to 1 and shows the message, and the next click hides the message again.
            Assert.Equal(2, result.GetValue(button));
            Assert.False((bool)showing.GetValue(button));
            d.Run("ad failed", "click");
            Assert.False((bool)showing.GetValue(button));
            d.Run("ad finished", "click");
            Assert.Equal(1, result.GetValue(button));
            Assert.True((bool)showing.GetValue(button));
            d.Run("click");
            Assert.False((bool)showing.GetValue(button));
        }

        [Fact]
        public void LandsFileIsReadAndWrittenBackTheSame()
        {
            Driver d = new Driver();
            // Land 1 is played with best 7.5, land 2 is locked, and lands 3 to 100 are locked
            // except land 40. The decimal best checks that a float survives the text round trip.
            string lands = "1|0?1!0:7.5~2|1?0!1:0~" + string.Concat(Enumerable.Range(3, 98).Select(i => i + "|" + (i == 40 ? 0 : 1) + "?0!1:0~"));
            d.Save("lc.dat", lands);
            d.Title();
            Land first = ApplicationModel.LandCollection[0];
            // From 1|0?1!0:7.5 the fields map to land number, locked, played, first play and best
            // energy, in that order.
            Assert.Equal(new object[] { 1, false, true, false, 7.5f }, new object[] { first.LandNumber, first.Locked, first.Played, first.FirstPlay, first.BestEnergyLeft });
            Assert.True(ApplicationModel.LandCollection[1].Locked);
            Assert.False(ApplicationModel.LandCollection[39].Locked);
            // Writing the list back gives exactly the string that was saved.
            Assert.Equal(lands, ApplicationModel.ConstructLandsDatafile(false));
        }

        [Fact]
        public void WorldsAreTwentyFiveLandsWithNamesFromTheResource()
        {
            new Driver().Title();
            // At 25 lands per world, land 25 is still world 1, land 26 starts world 2, and land
            // 100 is world 4.
            Assert.Equal(new[] { 1, 1, 2, 4 }, new[] { 1, 25, 26, 100 }.Select(Utilities.GetWorldNumber));
            Assert.Equal(new[] { "Greenvale", "Ashlands", "Frostmark", "Voidreach" }, ApplicationModel.WorldNames);
            Assert.Equal(100, ApplicationModel.LandNames.Count);
            Assert.Equal("Cinder", Utilities.GetLandName(26));
        }

        [Fact]
        public void SentriesComeFromLandTwentyOn()
        {
            new Driver();
            // The one Setup is reused, and only LandSelected changes between the calls.
            Setup st = new GameObject("setup").AddComponent<Setup>();
            int[] lands = { 19, 20, 30, 31, 50, 51, 70, 71, 90, 91, 100 };
            int[] sentries = lands.Select(l => { ApplicationModel.LandSelected = l; return st.GetMaxSentriesAllowed(); }).ToArray();
            // Each pair of lands brackets a step: none up to land 19, one from 20, then one more
            // from 31, 51, 71 and 91, up to five.
            Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5 }, sentries);
        }

        [Fact]
        public void TreesGrowInNumberEveryTenLands()
        {
            // 142 empty blocks: 15% of them up to land 10, 20% from land 11
            Assert.Equal(22, new Driver().Play(10).colTrees.Count);
            Assert.Equal(29, new Driver().Play(11).colTrees.Count);
        }

        [Fact]
        public void WhatStandsOnABlockOrARock()
        {
            Driver d = new Driver();
            Setup st = d.Play();
            st.colGuardians[0].Absorbed = true;
            UIButtons buttons = d.Control<UIButtons>();
            // A tree's block and the player's own block both count as not empty.
            Assert.False(buttons.BlockIsEmpty(st, st.colTrees[0].Position));
            Assert.False(buttons.BlockIsEmpty(st, st.GetPlayerRobot().BlockTransform.position));

            Block b = Driver.EmptyBlock(st);
            Assert.True(buttons.BlockIsEmpty(st, b.Position));
            Driver.Select(st, b);
            d.Run("press CreateRock rock", "frames 1");
            Rock bottom = st.colRocks.Single();
            Assert.False(buttons.BlockIsEmpty(st, b.Position));
            // A fresh rock counts as not empty for its block, yet RockIsEmpty is true while
            // nothing stands on the rock.
            Assert.True(buttons.RockIsEmpty(st, bottom.Position, false));

            Driver.Select(st, bottom);
            d.Run("press CreateRock rock", "frames 1");
            // Stacking a second rock makes the bottom rock occupied, while the new top rock is
            // still empty.
            Assert.False(buttons.RockIsEmpty(st, bottom.Position, false));
            Rock top = st.colRocks.Last();
            Assert.True(buttons.RockIsEmpty(st, top.Position, false));
            Driver.Select(st, top);
            d.Run("press CreateRobot robot", "frames 1");
            // After a robot is created on the top rock, RockIsEmpty reports that rock occupied.
            Assert.False(buttons.RockIsEmpty(st, top.Position, true));

            // A rock with a robot on it can't be absorbed
            float energy = st.GetPlayerRobot().EnergyLevel;
            Driver.Select(st, top);
            d.Run("press Absorb");
            Assert.Equal(energy, st.GetPlayerRobot().EnergyLevel);
        }
    }
}
