/*
 * Drives the menus by tapping screen coordinates and pressing the back key, then checks which
 * screen is current. It also checks that the settings are saved to the database and that the exit
 * question is written to the console. Each test starts from a new player through NewPlayer, and
 * all game calls go through the game thread.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Shared;
using Toy_Blast.Code_Files;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void The_game_starts_on_the_main_page_and_its_play_button_opens_the_level_page()
        {
            NewPlayer(MainPage.Instance);
            Frames(10);
            Assert.Same(MainPage.Instance, game.current_screen);
            Tap(240, 540);
            Assert.Same(LevelPage.Instance, game.current_screen);
            // The background is read by reflection before leaving, so re-entering the page can be
            // checked to dispose this old texture.
            Texture2D background = Get<Texture2D>(LevelPage.Instance, "_backGround");
            Run(() => game.onBackKey());
            Tap(240, 540);
            Assert.True(background.IsDisposed);
        }

        [Fact]
        public void The_sound_and_music_buttons_flip_their_setting_and_save_it()
        {
            NewPlayer(LevelPage.Instance);
            Tap(117, 37);
            Tap(197, 37);
            // From a new player, one tap on each button turns both settings to 1.
            Assert.Equal(new[] { 1, 1 }, MainPage.settingArray);
            // Reloading from the database must give the same values, which shows that the taps
            // were saved.
            Run(() => new DBHelper.DatabaseHelperClass().LoadDatabaseInfo());
            Assert.Equal(new[] { 1, 1 }, MainPage.settingArray);
            Tap(117, 37);
            Assert.Equal(new[] { 0, 1 }, MainPage.settingArray);
        }

        [Fact]
        public void The_back_key_closes_a_popup_and_returns_to_the_screen_under_it_as_it_was()
        {
            NewPlayer(LevelPage.Instance);
            MainPage.LevelNumber = 2;
            Run(() => game.setCurrentScreen(LevelPage.Instance));
            Tap(205, 647);
            Tap(440, 40);
            Assert.Same(BuyCoinsScreen.Instance, game.current_screen);
            Run(() => game.onBackKey());
            Assert.Same(LevelPage.Instance, game.current_screen);
            // Back from the coin shop restores the level page with its private
            // current_level_number at 1.
            Assert.Equal(1, Get<int>(LevelPage.Instance, "current_level_number"));
            Run(() => game.onBackKey());
            Assert.Same(MainPage.Instance, game.current_screen);
            StringWriter output = new StringWriter();
            // Console output is captured and "No" is fed as input, so the exit question can be
            // read and answered.
            System.Console.SetOut(output);
            System.Console.SetIn(new StringReader("No\n"));
            Run(() => game.onBackKey());
            // The prompt appears on other threads, so the test waits up to five seconds for them.
            activity.WaitForUiThreads(System.TimeSpan.FromSeconds(5));
            Assert.Contains("Do you want to exit the game?", output.ToString());
        }
    }
}
