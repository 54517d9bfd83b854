/*
 * Checks that a level's goals, move count and board cells come from its level file, both through
 * the level page's button and popup and by reading files straight into GamePlay. Every step runs
 * on the game thread through TestGame's Run, Tap and Frames. GamePlay and LevelPage are shared
 * singletons, so each test resets what it reads first.
 */
using Shared;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class LevelTests
    {
        [Fact]
        public void The_level_button_opens_the_popup_with_the_goals_of_the_level_file()
        {
            NewPlayer(LevelPage.Instance);
            // The level number is set before the page is entered again, and the later assertion on
            // calculateLevel expects this same 11.
            MainPage.LevelNumber = 11;
            Run(() => game.setCurrentScreen(LevelPage.Instance));
            Tap(330, 645);
            Assert.True(LevelPage.Instance.isPlayScreen);
            Assert.Equal(11, LevelPage.Instance.calculateLevel);
            // Joining each goal's name and count lets one assertion check order, names and counts
            // together.
            var goals = GamePlay.Instance._list_of_target.ConvertAll(t => t.name + " " + t._level_display_count);
            Assert.Equal(new[] { "Move_Crystal 8", "Move_Crab 4", "Move_Block5 12" }, goals);
            Assert.Equal(30, GamePlay.Instance.moves);
            // Forty frames pass before the tap near the popup's top, after which the popup is
            // expected closed.
            Frames(40);
            Tap(400, 195);
            Assert.False(LevelPage.Instance.isPlayScreen);
        }

        [Fact]
        public void A_level_file_reads_back_cell_by_cell()
        {
            GamePlay play = GamePlay.Instance;
            Run(() =>
            {
                // Goals from an earlier test are cleared first, since the GamePlay instance lives
                // across tests.
                play._list_of_target.Clear();
                play.Initialize();
                Toy_Blast.Code_Files.LevelMatrix.Instance.Level(20, play.ReadLevel(20));
            });
            Assert.Equal(9, play.rows);
            Assert.Equal(9, play.cols);
            Assert.Equal("None", play._matrix[0, 0]);
            Assert.Equal("None", play.borderMatrix[0, 4]);
            int toys = 0, timers = 0, boxes = 0;
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                {
                    toys += play._is_toy_matrix[i, j] ? 1 : 0;
                    Assert.Equal(play._is_toy_matrix[i, j], play._matrix[i, j] == "Move_Toy");
                    // A value of -1 marks a cell without a move timer, so level 20 has none.
                    timers += play._bombMovesMatrix[i, j] != -1 ? 1 : 0;
                    boxes += play._matrix[i, j] == "Fixed_Box" ? 1 : 0;
                }
            Assert.Equal(2, toys);
            Assert.Equal(0, timers);
            Assert.Equal(4, boxes);
            // The fixed-item list must match the four Fixed_Box cells counted in the matrix.
            Assert.Equal(4, play._list_of_fixed_items.Count);
            Run(() =>
            {
                play._list_of_target.Clear();
                // Level 8 is read over level 20 without Initialize, with only the goals cleared.
                Toy_Blast.Code_Files.LevelMatrix.Instance.Level(8, play.ReadLevel(8));
            });
            Assert.Equal("Move_Block1", play._matrix[0, 2]);
            // Cell [0,2] holds a block with a timer of 20 moves, while [0,0] has none.
            Assert.Equal(20, play._bombMovesMatrix[0, 2]);
            Assert.Equal(-1, play._bombMovesMatrix[0, 0]);
            Assert.Equal("", play.help_element);
            Assert.Equal(24, play.leftGap);
        }
    }
}
