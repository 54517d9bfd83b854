/*
 * Drives the level page through taps at screen points and checks its state, the screens it opens
 * and what survives a reload: drawing states, the level arrows, booster toggles and the booster
 * shop, spending boosters on play, the star meter and chests, free coins, the coin shop, the
 * update dialog and the back key. Reload reads the database again so a saved value can be told
 * from one held only in memory. Dialog feeds an answer on console input and returns what was
 * printed once the activity's UI threads finish.
 */
using System;
using System.IO;
using System.Linq;
using DBHelper;
using Penguin_Rescue;
using Shared;
using Toy_Blast.Code_Files;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class LevelPageTests
    {
        static void Reload()
        {
            Run(() => new DatabaseHelperClass().LoadDatabaseInfo());
        }

        static string Dialog(string answer, Action open)
        {
            // Output is captured and one answer line queued before open runs, since the dialog's
            // text and the chosen button pass through Console.
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(answer + "\n"));
            open();
            // A false result means the UI work did not end within 5 seconds, which fails the test
            // instead of hanging it.
            Assert.True(activity.WaitForUiThreads(TimeSpan.FromSeconds(5)));
            return output.ToString();
        }

        static void OpenPopup()
        {
            Tap(330, 645);
            // _tweenObject is private, so Get reads it by name; the popup counts as open once its
            // Y reaches 0.
            Until(() => Get<TweenAccesors.TweenObject>(LevelPage.Instance, "_tweenObject").Location.Y == 0f);
        }

        [Fact]
        public void The_page_draws_in_every_state()
        {
            // Each block of settings is followed by frames, so the page is drawn with each chest
            // open, active boosters with counts, a selected booster and a coin reward in flight;
            // the only assertion is that the page is still current at the end.
            NewPlayer(LevelPage.Instance);
            LevelPage.isToonChestOpen = true;
            LevelPage.collected_star = 12;
            MainPage.TotalCoins = 30;
            Frames(2);
            LevelPage.isToonChestOpen = false;
            LevelPage.isStarChestOpen = true;
            LevelPage.Instance.is_active_power[0] = LevelPage.Instance.is_active_power[1] = true;
            LevelPage.Instance._power_count[0] = 2;
            OpenPopup();
            LevelPage.Instance.selected_power[1] = true;
            Frames(2);
            Run(() => game.RewardCoin(10, 1));
            Tap(410, 145);
            Frames(5);
            Assert.Same(LevelPage.Instance, game.current_screen);
        }

        [Fact]
        public void The_arrows_step_through_the_unlocked_levels()
        {
            NewPlayer(LevelPage.Instance);
            MainPage.LevelNumber = 3;
            Run(() => game.setCurrentScreen(LevelPage.Instance));
            // current_level_number is private, so Shown reads it through Get after each tap.
            int Shown() => Get<int>(LevelPage.Instance, "current_level_number");
            Assert.Equal(3, Shown());
            // With level 3 the highest unlocked, the right arrow stays at 3; two left taps go 3 to
            // 1, a third stays at 1, and a right tap goes back to 2.
            Tap(445, 647);
            Assert.Equal(3, Shown());
            Tap(205, 647);
            Tap(205, 647);
            Assert.Equal(1, Shown());
            Tap(205, 647);
            Assert.Equal(1, Shown());
            Tap(445, 647);
            Assert.Equal(2, Shown());
        }

        [Fact]
        public void A_booster_toggles_and_an_empty_one_opens_its_shop_which_sells_it_for_coins()
        {
            NewPlayer(LevelPage.Instance);
            LevelPage page = LevelPage.Instance;
            page.is_active_power[0] = page.is_active_power[1] = true;
            page._power_count[0] = 1;
            OpenPopup();
            // The first booster has a count of 1, so its taps toggle the selection on and off; the
            // second is active with a count of 0, so its tap opens the shop with _selected_power
            // 6.
            Tap(143, 480);
            Assert.True(page.selected_power[0]);
            Tap(143, 480);
            Assert.False(page.selected_power[0]);
            Tap(238, 480);
            Assert.Same(PowerAddScreen.Instance, game.current_screen);
            Assert.Equal(6, PowerAddScreen.Instance._selected_power);
            // With no coins the buy fails with a message; with 70 it returns to the page with the
            // popup open, and the reload shows 20 left, so the booster cost 70 - 20 = 50 and its
            // count became 1.
            Tap(240, 540);
            Assert.Equal("Not enough coins", PowerAddScreen.Instance.message);
            MainPage.TotalCoins = 70;
            Tap(240, 540);
            Assert.Same(page, game.current_screen);
            Assert.True(page.isPlayScreen);
            Reload();
            Assert.Equal(20, MainPage.TotalCoins);
            Assert.Equal(1, page._power_count[1]);
        }

        [Fact]
        public void Play_spends_the_picked_boosters_and_opens_the_level_with_them_on_the_board()
        {
            NewPlayer(LevelPage.Instance);
            LevelPage page = LevelPage.Instance;
            page.is_active_power[1] = true;
            page._power_count[1] = 2;
            OpenPopup();
            // The second booster, count 2, is picked before Play: level 1 opens with a bomb on the
            // board, and the reload shows the count spent, 2 to 1.
            Tap(238, 480);
            Tap(240, 600);
            Assert.Same(GamePlay.Instance, game.current_screen);
            Assert.Equal(1, GamePlay.levelNumber);
            Assert.Contains("Move_Bomb_Blast", GamePlay.Instance._matrix.Cast<string>());
            Reload();
            Assert.Equal(1, page._power_count[1]);
        }

        [Fact]
        public void Stars_fly_to_the_meter_and_the_twentieth_opens_the_star_chest()
        {
            NewPlayer(LevelPage.Instance);
            LevelPage.collected_star = 18;
            // 18 stars plus the 3 given here make 21; the meter opens the star chest at 20 and
            // keeps 21 - 20 = 1, and both survive the reload.
            Run(() => LevelPage.Instance.InitializeStar(3, 1));
            Until(() => LevelPage.Instance.isPlayScreen);
            Assert.Equal(1, LevelPage.collected_star);
            Assert.True(LevelPage.isStarChestOpen);
            Reload();
            Assert.True(LevelPage.isStarChestOpen);
            Assert.Equal(1, LevelPage.collected_star);
        }

        [Fact]
        public void Claiming_an_open_chest_adds_its_cards_saves_them_and_flies_the_coins_in()
        {
            NewPlayer(LevelPage.Instance);
            LevelPage page = LevelPage.Instance;
            LevelPage.isToonChestOpen = true;
            page.is_active_power[0] = page.is_active_power[1] = page.is_active_power[2] = true;
            // Claiming must add 5, 10 or 15 coins and two booster cards over the three active
            // boosters; the reload must give back the same coins and cards and a closed chest.
            Tap(168, 170);
            Frames(100);
            Tap(240, 675);
            Assert.False(LevelPage.isToonChestOpen);
            Assert.NotEmpty(game._coin_reward._coins);
            int coins = MainPage.TotalCoins;
            Assert.Contains(coins, new[] { 5, 10, 15 });
            Assert.Equal(2, page._power_count[0] + page._power_count[1] + page._power_count[2]);
            Reload();
            Assert.False(LevelPage.isToonChestOpen);
            Assert.Equal(coins, MainPage.TotalCoins);
            Assert.Equal(2, page._power_count[0] + page._power_count[1] + page._power_count[2]);
        }

        [Fact]
        public void Reaching_level_seven_unlocks_the_boosters_with_one_each()
        {
            NewPlayer(LevelPage.Instance);
            MainPage.LevelNumber = 7;
            Run(() => game.setCurrentScreen(LevelPage.Instance));
            Reload();
            Assert.Equal(new[] { true, true, true }, LevelPage.Instance.is_active_power);
            Assert.Equal(new[] { 1, 1, 1 }, LevelPage.Instance._power_count);
        }

        [Fact]
        public void Free_coins_pay_while_a_video_is_loaded_else_the_alert_says_there_is_none()
        {
            NewPlayer(LevelPage.Instance);
            Tap(165, 281);
            Assert.Equal(10, MainPage.TotalCoins);
            Assert.NotEmpty(game._coin_reward._coins);
            string said = Dialog("OK", () => Tap(165, 281));
            Assert.Contains("There is no free reward available", said);
            Reload();
            Assert.Equal(10, MainPage.TotalCoins);
        }

        [Fact]
        public void The_coin_shop_says_an_unpaid_purchase_did_not_go_through_and_the_exit_asks()
        {
            NewPlayer(LevelPage.Instance);
            Tap(440, 40);
            // Billing is unpaid by default, so the first buy shows the failure and keeps 0 coins;
            // SetPaid(true) around the second gives 500, and SetPaid(false) right after keeps the
            // static flag from reaching later tests.
            Tap(240, 440);
            Assert.Equal("The purchase did not go through", BuyCoinsScreen.Instance.message);
            Assert.Equal(0, MainPage.TotalCoins);
            Services.Billing.SetPaid(true);
            Tap(240, 440);
            Services.Billing.SetPaid(false);
            Assert.Equal(500, MainPage.TotalCoins);
            Tap(385, 225);
            Assert.Same(LevelPage.Instance, game.current_screen);
            // Dialog answers No to the exit question, and the test checks only that the question
            // was printed.
            Assert.Contains("Do you want to exit the game?", Dialog("No", () => Tap(37, 37)));
        }

        [Fact]
        public void A_newer_version_in_the_store_shows_the_update_dialog()
        {
            NewPlayer(LevelPage.Instance);
            Environment.SetEnvironmentVariable("STORE_LATEST_VERSION", "9.0");
            Run(() => game.CheckNewVersion());
            Environment.SetEnvironmentVariable("STORE_LATEST_VERSION", null);
            Assert.Contains("Update Available", Dialog("Update Now", () => Frames(1)));
            // Without the market scheme installed, Update Now starts no intent; once it is added
            // and the flag set again, the same answer starts the store intent checked below.
            Assert.Empty(activity.StartedIntents);
            activity.PackageManager.InstalledSchemes.Add("market");
            ScreenManager.isNewVersionAvailable = true;
            Dialog("Update Now", () => Frames(1));
            Assert.Equal("market://details?id=com.puzzle.blast", activity.StartedIntents[0].Data.ToString());
            ScreenManager.isNewVersionAvailable = true;
            // After the dialog is dismissed with May be later, the window must carry the
            // fullscreen flag.
            Dialog("May be later", () => Frames(1));
            Assert.True(activity.Window.Flags.HasFlag(Android.Views.WindowManagerFlags.Fullscreen));
            Run(() => game.CheckNewVersion());
            Assert.False(ScreenManager.isNewVersionAvailable);
        }

        [Fact]
        public void The_back_key_closes_the_goal_popup_else_returns_to_the_main_page()
        {
            NewPlayer(LevelPage.Instance);
            OpenPopup();
            // The first back key closes the goal popup and keeps the page; the second leaves for
            // the main page.
            Run(() => game.onBackKey());
            Assert.False(LevelPage.Instance.isPlayScreen);
            Assert.Same(LevelPage.Instance, game.current_screen);
            Run(() => game.onBackKey());
            Assert.Same(MainPage.Instance, game.current_screen);
        }
    }
}
