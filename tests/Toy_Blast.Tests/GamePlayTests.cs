/*
 * Plays single moves on hand-built boards and checks their effect on the grid, the goal counters,
 * the moves left and the star bar. Each test starts with NewPlayer, builds a board with Play from
 * rows of cell codes plus goal names and counts, taps a cell with TapCell, and, where pieces must
 * fall, waits with Settle before reading the matrices of GamePlay.Instance. Left reads how many of
 * a goal are still to collect, so its drop from the count given to Play is the number the tap
 * removed.
 */
using System.Linq;
using Shared;
using Xunit;
using static Toy_Blast.Tests.TestGame;

namespace Toy_Blast.Tests
{
    public class GamePlayTests
    {
        /// <summary>
        /// Single throws unless exactly one goal has this name, so every name passed here must be
        /// among the goals given to Play.
        /// </summary>
        static int Left(string name)
        {
            return GamePlay.Instance._list_of_target.Single(t => t.name == name).Level_display_count;
        }

        [Fact]
        public void Every_level_draws_every_kind_of_piece()
        {
            NewPlayer(LevelPage.Instance);
            GamePlay play = GamePlay.Instance;
            // Each level in valid_levels is loaded inside Run and drawn for two frames; crystals
            // are set to their cracked animation and every bomb counter other than -1 to 4, so
            // those states are drawn as well.
            foreach (int id in play.valid_levels)
            {
                Run(() =>
                {
                    play._list_of_target.Clear();
                    play.Initialize();
                    play.ReinitializeForLevelPage();
                    Code_Files.LevelMatrix.Instance.Level(id, play.ReadLevel(id));
                    GamePlay.levelNumber = id;
                    game.setCurrentScreen(play);
                    for (int i = 0; i < play.rows; i++)
                        for (int j = 0; j < play.cols; j++)
                        {
                            if (play._matrix[i, j] == "Move_Crystal") play._crystal_animation[i, j] = "Crystal_Crack";
                            if (play._bombMovesMatrix[i, j] != -1) play._bombMovesMatrix[i, j] = 4;
                        }
                });
                Frames(2);
            }
            // Each pass sets levelNumber to its id, so 20 here means the loop reached the last id
            // in the list.
            Assert.Equal(20, GamePlay.levelNumber);
        }

        [Fact]
        public void A_group_tap_removes_the_group_and_hits_the_obstacles_next_to_it()
        {
            NewPlayer(LevelPage.Instance);
            // Goal counts 5 to 3 and 2 to 1 show two of the first goal and one of the second
            // removed for one move, 10 to 9; after settling, the obstacle at (1, 1) is left with
            // one layer and the one at (1, 2) is cracked.
            GamePlay play = Play(10, new[] { "K11T", "2FC3", "4566" }, "Move_Block1", 5, "Move_Crab", 2);
            TapCell(0, 1);
            Assert.Equal(3, Left("Move_Block1"));
            Assert.Equal(1, Left("Move_Crab"));
            Assert.Equal(9, play.moves);
            Settle();
            Assert.Equal("Fixed_Box", play._matrix[1, 1]);
            Assert.Equal(1, play._list_of_fixed_items.Single().layers);
            Assert.Equal("Move_Crystal", play._matrix[1, 2]);
            Assert.Equal("Crystal_Crack", play._crystal_animation[1, 2]);
            Assert.DoesNotContain("Move_Toy", play._matrix.Cast<string>());
            Assert.DoesNotContain("Blank", play._matrix.Cast<string>());
        }

        [Fact]
        public void A_single_cube_does_nothing()
        {
            NewPlayer(LevelPage.Instance);
            // Neither neighbour of (0, 0) is coded 1, so the tap finds a group of one: no move is
            // spent and the cell keeps its cube.
            GamePlay play = Play(10, new[] { "123", "456", "112" }, "Move_Block1", 5);
            TapCell(0, 0);
            Assert.Equal(10, play.moves);
            Assert.Equal("Move_Block1", play._matrix[0, 0]);
        }

        [Fact]
        public void Each_special_fires_its_pattern()
        {
            NewPlayer(LevelPage.Instance);
            Play(10, new[] { "1H11", "2323", "3232" }, "Move_Block1", 9);
            // The three cells coded 1 in row 0 beside the special are cleared: 9 - 3 = 6.
            TapCell(0, 1);
            Assert.Equal(6, Left("Move_Block1"));
            Play(10, new[] { "1232", "V323", "1232" }, "Move_Block1", 9);
            // Column 0 holds two cells coded 1, above and below the special: 9 - 2 = 7.
            TapCell(1, 0);
            Assert.Equal(7, Left("Move_Block1"));
            Play(10, new[] { "11111", "22222", "11B11", "22222", "11111" }, "Move_Block2", 9);
            // Rows 1 and 3 each have three cells coded 2 within one cell of the centre, so 9 - 6 =
            // 3 fits a 3-by-3 area; reaching the whole board would clear ten.
            TapCell(2, 2);
            Assert.Equal(3, Left("Move_Block2"));
            Play(10, new[] { "12121", "21D12", "12121" }, "Move_Block1", 9, "Move_Block2", 9);
            // All eight cells coded 1 go (9 - 8 = 1) while the goal for 2 stays at 9, so this
            // special clears one colour across the board.
            TapCell(1, 2);
            Assert.Equal(1, Left("Move_Block1"));
            Assert.Equal(9, Left("Move_Block2"));
            // Each Play call starts over with ten moves, so 9 is the one move of the last tap.
            Assert.Equal(9, GamePlay.Instance.moves);
        }

        [Fact]
        public void A_special_that_a_blast_reaches_fires_too()
        {
            NewPlayer(LevelPage.Instance);
            // The row clears the two cells coded 1 in row 0 (9 - 2 = 7); only the 3-by-3 area of
            // the special at (0, 2) reaches row 1, where (1, 1) and (1, 3) are coded 3 (9 - 2 =
            // 7), and the chain costs one move.
            Play(10, new[] { "1HB1", "2323", "3232" }, "Move_Block3", 9, "Move_Block1", 9);
            TapCell(0, 1);
            Assert.Equal(7, Left("Move_Block1"));
            Assert.Equal(7, Left("Move_Block3"));
            Assert.Equal(9, GamePlay.Instance.moves);
        }

        [Fact]
        public void Pieces_fall_into_blanks_new_cubes_come_in_at_the_top_and_under_holes_and_holes_stop_pieces()
        {
            NewPlayer(LevelPage.Instance);
            // Removing the pair coded 1 on row 2 drops column 0 by one row (the 4 to (2, 0), the 2
            // to (1, 0)); in column 1 the cell (1, 1) stays None and the 3 above it stays at (0,
            // 1), and no Blank may remain anywhere.
            GamePlay play = Play(10, new[] { "2326", "4N46", "1156" }, "Move_Block6", 5);
            TapCell(2, 0);
            Settle();
            Assert.Equal("Move_Block4", play._matrix[2, 0]);
            Assert.Equal("Move_Block2", play._matrix[1, 0]);
            Assert.Equal("Move_Block3", play._matrix[0, 1]);
            Assert.Equal("None", play._matrix[1, 1]);
            Assert.DoesNotContain("Blank", play._matrix.Cast<string>());
        }

        [Fact]
        public void Removed_pieces_meet_a_goal_and_fill_the_bar_to_a_star()
        {
            NewPlayer(LevelPage.Instance);
            // The pair at (0, 0) and (0, 1) meets the goal of 2 in one tap, which lights the first
            // star with the bar at 65.
            GamePlay play = Play(10, new[] { "1123", "2345", "3456" }, "Move_Block1", 2);
            TapCell(0, 0);
            Assert.Equal(0, Left("Move_Block1"));
            Assert.Equal(new[] { 1, 0, 0 }, play.starImage);
            Assert.Equal(65f, play.bar_length);
            Until(() => play.showMovesBonusText);
        }
    }
}
