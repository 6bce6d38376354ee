/*
 * Xunit tests that drive the splash and title scenes through a Driver harness. Each test builds a
 * Driver, reaches the title, runs scripted commands ("frames n", "press X", "tap", "key Escape")
 * and then checks UI state, the saved st.dat text, static ApplicationModel flags and what the
 * platform recorded. Restart starts a new run that reads back what the previous run saved.
 */
using System.Linq;
using GooglePlayGames;
using SentryHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Sentry.Tests
{
    public class TitleTests
    {
        [Fact]
        public void SplashFadesToBlackAfterOneSecondThenLoadsTheTitle()
        {
            Driver d = new Driver();
            d.Game.Load(Scenes.Splash);
            // After 55 frames the splash must still be showing, which is about one second at the
            // frame rate the test name implies.
            d.Run("frames 55");
            Assert.Equal(Scenes.Splash, d.Game.Scene);
            Image fade = d.Find<Image>("SceneFade");
            float alpha = 0f;
            // The loop stops at 60 frames or when the scene changes, so alpha holds the fade value
            // from the last splash frame. The scene may only switch once the fade is close to
            // opaque.
            for (int i = 0; i < 60 && d.Game.Scene == Scenes.Splash; i++)
            {
                alpha = fade.color.a;
                d.Game.Frame();
            }
            Assert.True(alpha >= 0.95f);
            d.WaitFor(Constants.cstScene_Title, 1);
            d.Run("frames 1");
            Assert.True(ApplicationModel.TitleLoaded);
        }

        [Fact]
        public void TitleShowsTheLandWithItsInhabitantsAndChangesLand()
        {
            Driver d = new Driver().Title();
            d.Run("frames 100");
            Assert.Equal("Meadow", d.Text("uiLandNumber"));
            Setup_Title title = d.Control<Setup_Title>();
            Assert.Equal(1f, title.Guardian.BlockTransform.GetComponent<Renderer>().materials[0].color.a);
            Assert.Equal(1f, title.colRobots[0].BlockTransform.GetComponent<Renderer>().materials[0].color.a);
            // The count of objects named "x…" is checked again after the land changes, so a land
            // change must replace these objects rather than add more.
            Assert.Equal(144, GameObject.SceneObjects.Count(g => g.name.StartsWith("x")));

            // Previous from Meadow gives Sentinel, and two presses of Next from Sentinel give
            // Brook, so Meadow sits between the two.
            d.Run("press Title_PreviousLand", "frames 1");
            Assert.Equal("Sentinel", d.Text("uiLandNumber"));
            d.Run("press Title_NextLand", "press Title_NextLand", "frames 1");
            Assert.Equal("Brook", d.Text("uiLandNumber"));
            Assert.Equal(144, GameObject.SceneObjects.Count(g => g.name.StartsWith("x")));
        }

        [Fact]
        public void MenusSlideInAndATapClosesThemThenGoesToLevelSelect()
        {
            Driver d = new Driver().Title();
            for (int menu = 1; menu <= 4; menu++)
            {
                d.Run("press ShowMenu " + menu, "frames 1");
                // Reflection picks the animator field that matches the menu number. Index 0 is an
                // empty placeholder so that menus 1 to 4 map straight onto the array.
                Animator anim = d.Control<Setup_Title>().GetType().GetField(new[] { "", "animSettingsMenu", "animAchievementsMenu", "animInstructionsMenu", "animCreditsMenu" }[menu]).GetValue(d.Control<Setup_Title>()) as Animator;
                Assert.Equal("Menu_SlideIn", anim.CurrentState);
                // While a menu is open, the main buttons are disabled. A tap closes the menu and
                // enables them again.
                Assert.False(GameObject.Find("btnSettings").GetComponent<Button>().enabled);
                d.Run("tap");
                Assert.Equal("Menu_SlideOut", anim.CurrentState);
                Assert.True(GameObject.Find("btnSettings").GetComponent<Button>().enabled);
            }
            // Opening menu 5 while menu 3 is open must slide menu 3 out.
            d.Run("press ShowMenu 3", "press ShowMenu 5", "frames 1");
            Assert.Equal("Menu_SlideOut", d.Control<Setup_Title>().animInstructionsMenu.CurrentState);
            Assert.Equal("Menu_SlideIn", d.Control<Setup_Title>().animEnemiesMenu.CurrentState);
            // Escape with a menu open only closes the menu and stays on the title, unlike the quit
            // case below.
            d.Run("key Escape");
            Assert.Equal("Menu_SlideOut", d.Control<Setup_Title>().animEnemiesMenu.CurrentState);
            Assert.Equal(Constants.cstScene_Title, d.Game.Scene);

            // With no menu open, a tap leaves the title for level select.
            d.Run("tap");
            d.WaitFor(Constants.cstScene_LevelSelect);
        }

        [Fact]
        public void EscapeWithNoMenuQuits()
        {
            Driver d = new Driver().Title();
            d.Run("key Escape");
            Assert.True(d.Game.Quit);
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAtTheNextStart()
        {
            Driver d = new Driver().Title();
            // Defaults before any change.
            Assert.Equal("0|1|1|1|0", d.Saved("st.dat"));
            d.Run("press ShowMenu 1", "press Settings_ToggleAudio", "frames 1", "press Settings_ToggleMusic", "frames 1",
                  "press Settings_SetGraphicsLevel 0", "frames 1");
            Assert.True(d.Control<Setup_Title>().tgGraphicsLow.isOn);
            d.Run("key Escape");
            // The three changes turn the middle three fields from 1 to 0. The later music toggle
            // moves only the third field back to 1, which shows that field holds the music
            // setting.
            Assert.Equal("0|0|0|0|0", d.Saved("st.dat"));

            Driver next = d.Restart().Title();
            Assert.False(ApplicationModel.PlayAudio);
            Assert.False(ApplicationModel.PlayMusic);
            Assert.Equal(0, ApplicationModel.GraphicsQuality);
            // No music starts while it is off
            Assert.False(GameObject.Find("AudioControl").GetComponent<AudioSource>().isPlaying);
            next.Run("press ShowMenu 1", "press Settings_ToggleMusic", "frames 1", "key Escape");
            Assert.Equal("0|0|1|0|0", next.Saved("st.dat"));
        }

        [Fact]
        public void AchievementsMenuSignsInAndOut()
        {
            Driver d = new Driver().Title();
            Setup_Title title = d.Control<Setup_Title>();
            d.Run("press ShowMenu 2", "frames 1");
            Assert.Equal("Sign In", title.txtSignIn.text);
            Assert.False(title.btnViewLeaderboard.enabled);

            d.Run("press Achievements_SignIn", "frames 1");
            Assert.Equal("Sign Out", title.txtSignIn.text);
            Assert.True(title.btnViewLeaderboard.enabled);
            // Signing in sets the first saved field to 1.
            Assert.StartsWith("1|", d.Saved("st.dat"));
            d.Run("press Achievements_ViewLeaderboard", "press Achievements_ViewAchievements");
            // TakeLast(2) checks the two most recent platform screens, in the order the buttons
            // were pressed.
            Assert.Equal(new[] { "leaderboard:LEADERBOARD_ID", "achievements" }, PlayGamesPlatform.Instance.ShownUI.TakeLast(2));

            // Signed in at the last start: signed in again at the next
            Driver next = d.Restart().Title();
            // The first field saved as 1 makes the new run sign in without any press, and pressing
            // the button then signs out and saves 0.
            Assert.True(PlayGamesPlatform.Instance.IsAuthenticated());
            next.Run("press ShowMenu 2", "press Achievements_SignIn", "frames 1");
            Assert.Equal("Sign In", next.Control<Setup_Title>().txtSignIn.text);
            Assert.StartsWith("0|", next.Saved("st.dat"));
        }

        [Fact]
        public void InstructionsOpenTheVideos()
        {
            Driver d = new Driver().Title();
            d.Run("press ShowMenu 3", "press ViewTutorial", "press ViewGameplay");
            // Each button records its video link, in the order it was pressed.
            Assert.Equal(new[] { "https://youtu.be/q8zWn1sDdj0", "https://youtu.be/oTKZ-Oqy--g" }, Application.OpenedURLs);
        }
    }
}
