/*
 * Fills the GamePlay singleton from one parsed level PList. The board is a list of strings, one
 * character per cell. Each cell sets the block, border, block type, crystal, toy and timer
 * matrices, all sized rows by cols. Fixed boxes are added to the fixed item list, and each target
 * becomes a goal icon in the top bar. Moves and the help element are read next, and the gaps that
 * centre the board come last because they depend on rows and cols.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpriteReader;

namespace Toy_Blast.Code_Files
{
    /// <summary>
    /// Fills GamePlay from a level file: the board from its rows of one-letter cell codes, the
    /// moves, the goals and the help element.
    /// </summary>
    internal class LevelMatrix
    {
        private static LevelMatrix levelMatrix;
        public static LevelMatrix Instance
        {
            get
            {
                if (levelMatrix == null)
                {
                    levelMatrix = new LevelMatrix();
                }
                return levelMatrix;
            }
        }

        /// <summary>
        /// N hole, . blank, 1-6 cubes, a-f timer cubes, H V B D the specials, C crystal, K crab,
        /// T toy, F box.
        /// </summary>
        static Dictionary<char, string> cell_codes = new Dictionary<char, string> {
            { 'N', "None" }, { '.', "Blank" }, { 'H', "Move_Horizontal_Blast" }, { 'V', "Move_Vertical_Blast" }, { 'B', "Move_Bomb_Blast" },
            { 'D', "Move_Color_Blast" }, { 'C', "Move_Crystal" }, { 'K', "Move_Crab" }, { 'T', "Move_Toy" }, { 'F', "Fixed_Box" } };

        public void Level(int id, PList data)
        {
            GamePlay game = GamePlay.Instance;
            List<object> board = (List<object>)data["board"];
            game.rows = board.Count;
            // The column count comes from the first row, so every later row must have at least
            // that many characters.
            game.cols = ((string)board[0]).Length;
            game._matrix = new string[game.rows, game.cols];
            game.borderMatrix = new string[game.rows, game.cols];
            game._block_type_matrix = new string[game.rows, game.cols];
            game._crystal_animation = new string[game.rows, game.cols];
            game._is_toy_matrix = new bool[game.rows, game.cols];
            game._bombMovesMatrix = new int[game.rows, game.cols];
            for (int i = 0; i < game.rows; i++)
            {
                for (int j = 0; j < game.cols; j++)
                {
                    char code = ((string)board[i])[j];
                    // -1 marks a cell without a timer; only the a-f codes overwrite it.
                    game._bombMovesMatrix[i, j] = -1;
                    if (code >= '1' && code <= '6')
                    {
                        // For example, '3' becomes "Move_Block3".
                        game._matrix[i, j] = "Move_Block" + code;
                    }
                    else if (code >= 'a' && code <= 'f')
                    {
                        // code - 'a' + 1 maps 'c' to 3, giving the same block as '3', but it also
                        // takes its countdown from timer_moves.
                        game._matrix[i, j] = "Move_Block" + (code - 'a' + 1);
                        game._bombMovesMatrix[i, j] = (int)data["timer_moves"];
                    }
                    else
                    {
                        // A character missing from cell_codes throws KeyNotFoundException.
                        game._matrix[i, j] = cell_codes[code];
                    }
                    // Only holes get no board background.
                    game.borderMatrix[i, j] = code == 'N' ? "None" : "Board";
                    game._block_type_matrix[i, j] = "";
                    game._crystal_animation[i, j] = "";
                    game._is_toy_matrix[i, j] = code == 'T';
                    if (code == 'F')
                    {
                        // Fixed boxes are also recorded with their row and column.
                        game._list_of_fixed_items.Add(new FixedItem { Matrix_value = "Fixed_Box", row = i, col = j });
                    }
                }
            }
            game.moves = (int)data["moves"];
            List<object> targets = (List<object>)data["targets"];
            for (int k = 0; k < targets.Count; k++)
            {
                PList target = (PList)targets[k];
                // Goal icons sit 58 pixels apart from x = 255 at y = 35, so the third is at 371.
                game._list_of_target.Add(new Target((string)target["name"], (int)target["count"], new Vector2(255 + k * 58, 35)));
            }
            // A level without a help key gets an empty string.
            game.help_element = data.ContainsKey("help") ? (string)data["help"] : "";
            // Centres the board horizontally. With an image width of 50 and 8 columns, (480 - 400)
            // / 2 gives 40.
            game.leftGap = (game.Device_Width - game.cols * game.imageWidth) / 2;
            // Boards shorter than 9 rows move down by half the missing height. With 7 rows and an
            // image height of 50 this gives 150 + 2*50/2 = 200.
            game.upperGap = 150 + (9 - game.rows) * game.imageHeight / 2;
        }
    }
}
