/*
 * Follows a level to its end states and to the gates before play: taps ignored while the goal
 * alert shows, the level-one help, a win that saves progress, losses by moves and by timer,
 * leftover moves turned into rockets, and the reshuffle when no group is left. Open leaves the
 * level's intro running, while Play is used where taps must work at once; Until steps frames until
 * a condition holds, and each test ends on the screen or saved state it expects.
 */
using System.Linq;
using DBHelper;
using Shared;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class LevelEndTests
    {
        static int Rockets()
        {
            return GamePlay.Instance._matrix.Cast<string>().Count(c => c == "Move_Horizontal_Blast" || c == "Move_Vertical_Blast");
        }

        [Fact]
        public void Taps_wait_until_the_goal_alert_is_gone()
        {
            NewPlayer(LevelPage.Instance);
            GamePlay play = Open(10, new[] { "1123", "2345", "3456" }, "Move_Block1", 5);
            Frames(5);
            Assert.True(play.is_goal_alert);
            // The tap during the alert is ignored, so moves stay at 10; the same tap after the
            // alert spends one.
            TapCell(0, 0);
            Assert.Equal(10, play.moves);
            Until(() => !play.is_goal_alert);
            TapCell(0, 0);
            Assert.Equal(9, play.moves);
        }

        [Fact]
        public void The_help_of_level_one_shows_until_its_element_is_tapped()
        {
            NewPlayer(LevelPage.Instance);
            Tap(330, 645);
            Frames(40);
            Tap(240, 600);
            GamePlay play = GamePlay.Instance;
            Until(() => !play.is_goal_alert && play.canGoFurther);
            Assert.True(play.is_help_shown);
            // The tap at (0, 1) while the help shows leaves 25 moves, so it is not taken; the tap
            // at (3, 3) closes the help and spends one, 25 to 24.
            TapCell(0, 1);
            Assert.Equal(25, play.moves);
            TapCell(3, 3);
            Assert.False(play.is_help_shown);
            Assert.Equal(24, play.moves);
        }

        [Fact]
        public void A_win_saves_the_stars_unlocks_the_next_level_opens_the_bunny_chest_and_flies_the_stars()
        {
            NewPlayer(LevelPage.Instance);
            // Both level numbers are set to 19 before the win; the reload must then show level 20
            // unlocked, the chest open and one star at index 18 for level 19.
            MainPage.LevelNumber = 19;
            GamePlay play = Play(1, new[] { "1123", "2345", "3456" }, "Move_Block1", 2);
            GamePlay.levelNumber = 19;
            TapCell(0, 0);
            Until(() => game.current_screen == LevelPage.Instance);
            Until(() => LevelPage.collected_star == 1);
            Run(() => new DatabaseHelperClass().LoadDatabaseInfo());
            Assert.Equal(20, MainPage.LevelNumber);
            Assert.True(LevelPage.isToonChestOpen);
            Assert.Equal(1, MainPage.Instance.adventure_starList_[18]);
            Assert.Equal(1, LevelPage.collected_star);
        }

        [Fact]
        public void Running_out_of_moves_or_a_timer_reaching_zero_loses()
        {
            NewPlayer(LevelPage.Instance);
            GamePlay play = Play(1, new[] { "1123", "2345", "3456" }, "Move_Block1", 5);
            // A level with one move lost on its only tap must raise retry_count by exactly one.
            int retries = play.retry_count;
            TapCell(0, 0);
            Until(() => game.current_screen == LevelPage.Instance);
            Assert.Equal(retries + 1, play.retry_count);
            // Three taps spend 3 of 10 moves, yet the level still ends after the third; with 7
            // moves left that is no loss by moves, and the first star slot stays 0.
            Play(10, new[] { "a233", "4455", "6611" }, "Move_Block1", 5);
            TapCell(0, 2);
            Settle();
            TapCell(1, 0);
            Settle();
            Assert.Same(play, game.current_screen);
            TapCell(2, 0);
            Until(() => game.current_screen == LevelPage.Instance);
            Assert.Equal(7, play.moves);
            Assert.Equal(0, MainPage.Instance.adventure_starList_[0]);
        }

        [Fact]
        public void Moves_left_turn_into_rockets_that_fire_before_the_win()
        {
            NewPlayer(LevelPage.Instance);
            GamePlay play = Play(4, new[] { "1123", "2345", "3456" }, "Move_Block1", 2);
            TapCell(0, 0);
            // After the goal is met with moves left, is_final_try comes on with moves already at
            // 0, and no rocket may remain once the win text shows.
            Until(() => play.is_final_try);
            Assert.Equal(0, play.moves);
            Until(() => play.show_you_win_text);
            Assert.Equal(0, Rockets());
            Until(() => game.current_screen == LevelPage.Instance);
        }

        [Fact]
        public void With_no_group_left_the_cubes_shuffle_into_a_board_with_a_group()
        {
            NewPlayer(LevelPage.Instance);
            // No two neighbours in this 3-by-3 board share a digit, across rows or down columns,
            // so no group exists and the shuffle must start.
            GamePlay play = Open(10, new[] { "123", "231", "312" }, "Move_Block1", 5);
            Until(() => play.noMoreMatchText);
            Until(() => !play.noMoreMatchText);
            // The last digit of each sorted name shows the shuffle kept the same nine cubes, three
            // of each; k from 0 to 8 maps to row k / 3, column k % 3, and at least one cell must
            // then be in a group larger than one.
            string[] cells = play._matrix.Cast<string>().OrderBy(c => c).ToArray();
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3, 3 }, cells.Select(c => c.Last() - '0'));
            Assert.Contains(Enumerable.Range(0, 9), k => play.FindGroup(k / 3, k % 3).Count > 1);
        }
    }
}
