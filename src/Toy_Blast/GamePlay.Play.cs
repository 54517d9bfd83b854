/*
 * Runs one level of a tap-to-blast board game: a single shared instance keeps the board in
 * parallel [row, col] arrays (piece names, move timers, toy flags, crystal states), and Update
 * turns taps into PlayTap. PlayTap removes groups or fires specials through BlastCell and
 * ClearCell, which count goals and grow the score bar. Every blast sets canGoFurther false, which
 * blocks taps while Update calls ReArrangeMatrix; MatrixUpdate drops pieces one cell per step and
 * sets canGoFurther true once a step moves nothing. On a still board, Update checks for a win
 * (then the bonus rockets, the win text and Win), a loss (back to the level page) or no playable
 * cell (Shuffle). The goal alert, shuffle text and end-of-level states block input, and tween
 * timelines end them by finishing the callbacks that Update polls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MonoGame.Extended.BitmapFonts;
using Penguin_Rescue;
using Shared;
using SpriteReader;
using TweenAccesors;
using TweenEngine;

namespace Toy_Blast
{
    /// <summary>
    /// The playing half of the playing screen: the level's state, taps, blasts, falling pieces,
    /// goals, stars, win and lose.
    /// </summary>
    sealed partial class GamePlay
    {
        /// <summary>
        /// The one instance, made on first use of Instance and then kept, so board state carries
        /// over between levels unless ReinitializeForLevelPage or ReInitialize resets it.
        /// </summary>
        private static GamePlay gamePlay;
        public static Dictionary<string, SpriteFrame> _sprites = new Dictionary<string, SpriteFrame>();
        public static int levelNumber;
        /// <summary>
        /// Holds the levels 1 to 20; Win only uses its Length (20) as the level past which nothing
        /// more unlocks.
        /// </summary>
        public int[] valid_levels = Enumerable.Range(1, 20).ToArray();
        /// <summary>
        /// rows and cols bound every board array; moves drops by one in SpendMove; retry_count goes
        /// up each time a level is lost.
        /// </summary>
        public int rows, cols, moves, retry_count;
        /// <summary>
        /// In _matrix, "None" is a hole with no cell, "Blank" is an empty cell waiting to be
        /// filled, and any other value is the name of the piece in that cell.
        /// </summary>
        public string[,] _matrix, borderMatrix, _block_type_matrix, _crystal_animation;
        public bool[,] _is_toy_matrix;
        /// <summary>
        /// A move timer per cell: -1 means no timer, a positive value drops by one each move, and 0
        /// loses the level once the board is still.
        /// </summary>
        public int[,] _bombMovesMatrix;
        /// <summary>
        /// Cell (i, j) is drawn at x = leftGap + j * imageWidth and y = upperGap + i * imageHeight,
        /// so with 48-pixel cells, row 2 col 3 sits 144 pixels right of leftGap and 96 below
        /// upperGap.
        /// </summary>
        public int leftGap, upperGap, imageWidth = 48, imageHeight = 48;
        public float scale_for_orientation = 1f, eyeScale = 1f, scal_bomb_effect = 1.3f;
        public List<Target> _list_of_target = new List<Target>();
        public List<FixedItem> _list_of_fixed_items = new List<FixedItem>();
        public List<Color_Blast> _list_of_color_blast = new List<Color_Blast>();
        public List<MonoParticleEffect> mono_particle_effects = new List<MonoParticleEffect>();
        public Dictionary<string, ImageMapping> _image_mapping_data = new Dictionary<string, ImageMapping>();
        /// <summary>
        /// LoadContent fills asset0 to asset30 and sprite0 to sprite29; it loads only textCorner
        /// slots 4 to 7.
        /// </summary>
        public Texture2D[] _assets = new Texture2D[31], SpriteArray = new Texture2D[30], textShadows = new Texture2D[2], textCorner = new Texture2D[8];
        public BitmapFont level_font, moves_font;
        SpineAnimation _hand_spine, _bonus_time;
        Xml_Animation _butter_fly;
        TweenTexture2D _crystal_star, _no_more_match;
        TweenObject _tweenObject, _shuffle_tween;
        /// <summary>
        /// The tween timelines finish these callbacks, and Update polls is_finished on them to end
        /// the goal alert and the shuffle text.
        /// </summary>
        OnComlpete goal_alert_complete = new OnComlpete(), shuffle_complete = new OnComlpete();
        /// <summary>
        /// canGoFurther is true only while the board is still, and only then are taps played.
        /// </summary>
        public bool canGoFurther, showMovesBonusText, show_you_win_text, noMoreMatchText, isBomb_available;
        public bool is_goal_alert, is_help_shown, is_final_try;
        public bool[] is_power_active = new bool[5];
        public string _free_power_string = "", help_element = "";
        /// <summary>
        /// stepSize is how far the score bar grows per cleared piece; ReInitialize derives it from
        /// the goal counts.
        /// </summary>
        public float free_power_scale = 0.35f, bar_length, bar_start_x = 165f, stepSize, star_length, SimpleGem = 60f;
        public float bottom_powers_down_shift, x_shift, y_shift;
        /// <summary>
        /// The x positions of the three star marks on the score bar: 165 + 50 = 215, 165 + 100 =
        /// 265 and 165 + 150 - 5 = 310.
        /// </summary>
        float[] _intersect_xy = new float[3];
        /// <summary>
        /// Win sums these three entries into the level's star count.
        /// </summary>
        public int[] starImage = new int[3];
        Vector2[] _star_xy = new Vector2[3];
        /// <summary>
        /// For each shuffled cube, the pixel centre it starts from; cells that did not move stay
        /// null.
        /// </summary>
        Vector2?[,] _shuffle_from;
        Vector2 moves_bonus_position = new Vector2(240, 400);
        Color _border_Color = new Color(120, 160, 255);
        Color[] _timer_bomb_moves_color_actual = { Color.White, Color.Yellow, Color.White, Color.Black, Color.White, Color.Black };
        string str_temp;
        /// <summary>
        /// update_time paces the falling steps in MatrixUpdate; bonus_time paces the end-of-level
        /// steps in UpdateLevelEnd.
        /// </summary>
        float update_time, bonus_time;

        private GamePlay()
        {
            // Each cell name maps to a sprite name in atlas 13 at scale 1; LoadContent puts the
            // level page's texture 13 into that slot.
            string[,] mapping = { { "Move_Block1", "Block1" }, { "Move_Block2", "Block2" }, { "Move_Block3", "Block3" }, { "Move_Block4", "Block4" }, { "Move_Block5", "Block5" }, { "Move_Block6", "Block6" },
                { "Move_Horizontal_Blast", "Horizontal_Rocket" }, { "Move_Vertical_Blast", "Vertical_Rocket" }, { "Move_Bomb_Blast", "Bomb_Gem" }, { "Move_Color_Blast", "Color_Gem" },
                { "Move_Crystal", "Crystal" }, { "Crystal_Crack", "Crystal_Crack" }, { "Move_Crab", "Crab_0" }, { "Move_Toy", "Toy" }, { "Fixed_Box", "Box" } };
            for (int i = 0; i < mapping.GetLength(0); i++)
            {
                _image_mapping_data[mapping[i, 0]] = new ImageMapping { image_name = mapping[i, 1], texture_index = 13, scale = 1f };
            }
            for (int i = 0; i < 3; i++)
            {
                // Gives the star marks their x positions on the bar, all at y 95.
                _intersect_xy[i] = bar_start_x + 50 * (i + 1) - (i == 2 ? 5 : 0);
                _star_xy[i] = new Vector2(_intersect_xy[i], 95f);
            }
        }

        /// <summary>
        /// Creates the instance the first time it is read and hands back that same object
        /// afterwards.
        /// </summary>
        public static GamePlay Instance
        {
            get
            {
                if (gamePlay == null)
                {
                    gamePlay = new GamePlay();
                }
                return gamePlay;
            }
        }

        public override void LoadContent()
        {
            // Loads gamePage\asset0 to gamePage\asset30 by index, so the asset numbers used in
            // drawing match these file numbers.
            for (int i = 0; i < _assets.Length; i++)
            {
                _assets[i] = LoadAsset<Texture2D>("gamePage\\asset" + i);
            }
            for (int i = 0; i < SpriteArray.Length; i++)
            {
                SpriteArray[i] = LoadAsset<Texture2D>("gamePage\\sprite" + i);
            }
            textShadows[0] = LoadAsset<Texture2D>("gamePage\\shadow0");
            textShadows[1] = LoadAsset<Texture2D>("gamePage\\shadow1");
            for (int i = 4; i < textCorner.Length; i++)
            {
                textCorner[i] = LoadAsset<Texture2D>("gamePage\\corner" + i);
            }
            // Atlas 13 is the level page's own texture, so the level page must have loaded its
            // textures before this runs.
            _assets[13] = LevelPage.Instance._textures[13];
            // Both fonts are the same BitmapFont object, read from Content/fonts/numbers.fnt under
            // the app folder.
            level_font = moves_font = BitmapFont.FromFile(screenManager.GraphicsDevice, Path.Combine(AppContext.BaseDirectory, "Content", "fonts", "numbers.fnt"));
            _hand_spine = new SpineAnimation(Vector2(0f, 0f), "hand", 0, 0, true);
            _butter_fly = new Xml_Animation(4, 6, "Crab", true, false);
            _crystal_star = new TweenTexture2D(LevelPage.star[0], Vector2(0f, 0f), Vector2(0.25f, 0.25f), 0f, Color.White);
            _no_more_match = new TweenTexture2D(_assets[27], Vector2(240f, -100f), Vector2(1f, 1f), 0f, Color.White);
        }

        /// <summary>
        /// Makes new tween targets and empties the fixed-item and particle lists, so boxes and
        /// effects from a previous level do not carry over.
        /// </summary>
        public override void Initialize()
        {
            _tweenObject = new TweenObject();
            _shuffle_tween = new TweenObject();
            _list_of_fixed_items.Clear();
            mono_particle_effects.Clear();
        }

        /// <summary>
        /// Clears what a played level leaves behind, before the level page loads the next one.
        /// </summary>
        public void ReinitializeForLevelPage()
        {
            showMovesBonusText = show_you_win_text = noMoreMatchText = is_final_try = false;
            bar_length = 0f;
            starImage = new int[3];
            help_element = "";
        }

        /// <summary>
        /// Reads the level file by number, for example id 7 reads Levels/level_7.xml.
        /// </summary>
        public PList ReadLevel(int id)
        {
            PList data = new PList();
            data.Load("Levels/level_" + id + ".xml");
            return data;
        }

        /// <summary>
        /// Starts the level that the level page loaded: the picked boosters stand on the board, the
        /// goal alert slides in and out, then the help (if the level names one).
        /// </summary>
        public override void ReInitialize()
        {
            myGestureType = GestureType.Tap;
            // The booster order matches the level page's selected_power slots 0 to 2, and the
            // rocket in slot 0 gets a random direction.
            string[] boosters = { MainPage.ran.Next(2) == 0 ? "Move_Horizontal_Blast" : "Move_Vertical_Blast", "Move_Bomb_Blast", "Move_Color_Blast" };
            for (int k = 0; k < boosters.Length; k++)
            {
                // Each selected booster replaces one random simple cube; a booster is skipped when
                // no cube is left.
                List<Point> cubes = Cells(CheckSimpleBlock);
                if (LevelPage.Instance.selected_power[k] && cubes.Count > 0)
                {
                    Point p = cubes[MainPage.ran.Next(cubes.Count)];
                    _matrix[p.X, p.Y] = boosters[k];
                    // Setting -1 removes any move timer the replaced cube had.
                    _bombMovesMatrix[p.X, p.Y] = -1;
                }
            }
            // The bar gains 100 divided by the sum of all goal counts per cleared piece; for
            // example, goals of 20 and 30 give 2 per piece.
            stepSize = 100f / _list_of_target.Sum(t => t._level_display_count);
            // With canGoFurther false, Update runs ReArrangeMatrix before any tap is accepted.
            canGoFurther = false;
            is_help_shown = help_element != "";
            is_goal_alert = true;
            goal_alert_complete.is_finished = false;
            _tweenObject.Location = Vector2(-300f, 0f);
            // The goal alert slides in over 0.5 s to x = 150, holds for 1.2 s (same target), then
            // leaves over 0.5 s to x = 1100, so it shows for 2.2 s before goal_alert_complete
            // finishes.
            Timeline.createSequence().beginSequence()
                .push(Tween.to(_tweenObject, TweenObjectAccessor.XY, 0.5f).target(150f, 0.7f).ease(TweenEquations.easeOutBack))
                .push(Tween.to(_tweenObject, TweenObjectAccessor.XY, 1.2f).target(150f, 0.7f).ease(TweenEquations.easeNone))
                .push(Tween.to(_tweenObject, TweenObjectAccessor.XY, 0.5f).target(1100f, 0f).ease(TweenEquations.easeInBack)).end().start(screenManager.tweenManager).setCallback(goal_alert_complete);
        }

        /// <summary>
        /// Scans the board row by row and returns the cells that pass the test as points with X =
        /// row and Y = col.
        /// </summary>
        List<Point> Cells(Func<int, int, bool> test)
        {
            List<Point> cells = new List<Point>();
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (test(i, j))
                    {
                        cells.Add(new Point(i, j));
                    }
                }
            }
            return cells;
        }

        public override void Update(GameTime gameTime)
        {
            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _butter_fly.Update();
            _hand_spine.UpdatePosition(gameTime);
            _bonus_time?.UpdatePosition(gameTime);
            // A finished effect is removed, and i-- keeps the loop from skipping the entry that
            // moves into its index.
            for (int i = 0; i < mono_particle_effects.Count; i++)
            {
                if (mono_particle_effects[i].Update(seconds))
                {
                    mono_particle_effects.RemoveAt(i--);
                }
            }
            if (!canGoFurther)
            {
                ReArrangeMatrix(gameTime);
            }
            if (is_goal_alert && goal_alert_complete.is_finished)
            {
                is_goal_alert = false;
            }
            if (noMoreMatchText && shuffle_complete.is_finished)
            {
                noMoreMatchText = false;
            }
            // While an overlay or the level end is running, pending gestures are read and thrown
            // away, so taps made during it are not played afterwards.
            if (is_goal_alert || noMoreMatchText || showMovesBonusText || show_you_win_text || is_final_try)
            {
                UpdateLevelEnd(seconds);
                while (TouchPanel.IsGestureAvailable)
                {
                    TouchPanel.ReadGesture();
                }
                return;
            }
            if (canGoFurther)
            {
                // The win check comes before the loss check, so a last move that meets every goal
                // wins even when it leaves 0 moves.
                if (_list_of_target.All(t => t._level_display_count == 0))
                {
                    showMovesBonusText = true;
                    _bonus_time = new SpineAnimation(moves_bonus_position, "moves_bonus", 0, 0, true);
                    return;
                }
                // The level is lost when moves run out or any timer has reached 0; the retry is
                // counted and the level page takes over.
                if (moves == 0 || Cells((i, j) => _bombMovesMatrix[i, j] == 0).Count > 0)
                {
                    retry_count++;
                    screenManager.setCurrentScreen(LevelPage.Instance);
                    return;
                }
                // When no special is left and no simple cube has a same-colour neighbour, the
                // board is shuffled.
                if (Cells((i, j) => IsSpecial(i, j) || (CheckSimpleBlock(i, j) && FindGroup(i, j).Count > 1)).Count == 0)
                {
                    Shuffle();
                    return;
                }
            }
            if (is_help_shown)
            {
                // The help hides by itself once its element can no longer be found (help_row comes
                // back as -1).
                Get_Help_element_Available(help_element, out int help_row, out int help_col);
                is_help_shown = help_row != -1;
            }
            while (TouchPanel.IsGestureAvailable)
            {
                gesture = TouchPanel.ReadGesture();
                // Only taps are played, and only on a still board and not left of or above the
                // board.
                if (gesture.GestureType != GestureType.Tap || !canGoFurther || gesture.Position.X < leftGap || gesture.Position.Y < upperGap)
                {
                    continue;
                }
                GetRowCols(out int row, out int col);
                // Taps right of or below the last cell are ignored.
                if (row >= rows || col >= cols)
                {
                    continue;
                }
                // While the help shows, only a tap on the help cell is played, and that tap closes
                // the help.
                if (is_help_shown)
                {
                    Get_Help_element_Available(help_element, out int help_row, out int help_col);
                    if (row != help_row || col != help_col)
                    {
                        continue;
                    }
                    is_help_shown = false;
                }
                PlayTap(row, col);
            }
        }

        /// <summary>
        /// The end of a won level: each move left turns a cube into a rocket, the specials left
        /// fire one after another, the win text shows, then the level page.
        /// </summary>
        void UpdateLevelEnd(float seconds)
        {
            bonus_time += seconds;
            // Every 0.25 s one move left turns a random cube into a rocket; for example, 3 moves
            // give three rockets over about 0.75 s, and then the final try starts.
            if (showMovesBonusText && bonus_time > 0.25f)
            {
                bonus_time = 0f;
                List<Point> cubes = Cells(CheckSimpleBlock);
                if (moves > 0 && cubes.Count > 0)
                {
                    Point p = cubes[MainPage.ran.Next(cubes.Count)];
                    _matrix[p.X, p.Y] = MainPage.ran.Next(2) == 0 ? "Move_Horizontal_Blast" : "Move_Vertical_Blast";
                    _bombMovesMatrix[p.X, p.Y] = -1;
                    moves--;
                }
                else
                {
                    showMovesBonusText = false;
                    is_final_try = true;
                }
            }
            else if (is_final_try && canGoFurther)
            {
                FinalTryAnimation();
                if (canGoFurther)
                {
                    is_final_try = false;
                    show_you_win_text = true;
                    bonus_time = 0f;
                    _bonus_time = new SpineAnimation(moves_bonus_position, "you_win", 0, 0, true);
                }
            }
            else if (show_you_win_text && bonus_time > 1.5f)
            {
                show_you_win_text = false;
                Win();
            }
        }

        /// <summary>
        /// Saves the best stars, unlocks the next level that ships (and the bunny chest on each
        /// twentieth level) and lets the stars fly on the level page.
        /// </summary>
        void Win()
        {
            int stars = starImage.Sum();
            DatabaseHelperClass db = new DatabaseHelperClass();
            // A level's stars are saved only when they beat the stored best for that level.
            if (stars > MainPage.Instance.adventure_starList_[levelNumber - 1])
            {
                MainPage.Instance.adventure_starList_[levelNumber - 1] = stars;
                db.UpdatePowerInfo(levelNumber - 1, 1, stars + "");
            }
            // The next level unlocks only when this was the furthest level reached and it is below
            // 20; for example, winning level 19 unlocks 20, and since 20 % 20 == 0 the chest opens
            // too.
            if (levelNumber == MainPage.LevelNumber && levelNumber < valid_levels.Length)
            {
                MainPage.LevelNumber++;
                db.UpdatePowerInfo(1, 0, MainPage.LevelNumber + "");
                if (MainPage.LevelNumber % 20 == 0)
                {
                    LevelPage.isToonChestOpen = true;
                    db.UpdatePowerInfo(1, 5, "1");
                }
            }
            // The level page becomes current first, and then it receives the stars to animate.
            screenManager.setCurrentScreen(LevelPage.Instance);
            LevelPage.Instance.InitializeStar(stars, levelNumber);
        }

        bool IsSpecial(int i, int j)
        {
            return _matrix[i, j] == "Move_Horizontal_Blast" || _matrix[i, j] == "Move_Vertical_Blast" || _matrix[i, j] == "Move_Bomb_Blast" || _matrix[i, j] == "Move_Color_Blast";
        }

        /// <summary>
        /// The cells of the same-colour group around (row, col), 4-neighbour connected.
        /// </summary>
        public List<Point> FindGroup(int row, int col)
        {
            // Grows a list outward from the tapped cell; each cell added gets its own neighbours
            // checked, and the loop ends when no new match is added.
            List<Point> group = new List<Point> { new Point(row, col) };
            for (int k = 0; k < group.Count; k++)
            {
                foreach (Point n in Neighbours(group[k]))
                {
                    // Cells are compared with the start cell's name, and Contains stops a cell
                    // from being added twice. For example, three Block2 cubes in an L give 3
                    // cells, with the tapped one first.
                    if (_matrix[n.X, n.Y] == _matrix[row, col] && !group.Contains(n))
                    {
                        group.Add(n);
                    }
                }
            }
            return group;
        }

        IEnumerable<Point> Neighbours(Point p)
        {
            // Only the four side neighbours are checked, and cells off the board are left out, so
            // a corner cell has 2 neighbours.
            Point[] around = { new Point(p.X - 1, p.Y), new Point(p.X + 1, p.Y), new Point(p.X, p.Y - 1), new Point(p.X, p.Y + 1) };
            return around.Where(n => n.X >= 0 && n.X < rows && n.Y >= 0 && n.Y < cols);
        }

        /// <summary>
        /// A tap on a group of two or more cubes removes it and hits the obstacles next to it; a
        /// tap on a special fires it. Either costs a move.
        /// </summary>
        public void PlayTap(int row, int col)
        {
            // A special fires even when it stands alone.
            if (IsSpecial(row, col))
            {
                FireSpecial(row, col, true);
                return;
            }
            // A lone cube does nothing and costs no move.
            if (!CheckSimpleBlock(row, col) || FindGroup(row, col).Count < 2)
            {
                return;
            }
            AudioManager.PlaySound("click");
            List<Point> group = FindGroup(row, col);
            // A HashSet hits an obstacle only once per tap, even when it touches several cells of
            // the group.
            HashSet<Point> hit = new HashSet<Point>();
            foreach (Point p in group)
            {
                // Each group cell is cleared before its neighbours are collected, so cleared group
                // cells are "Blank" and do not count as obstacles.
                ClearCell(p.X, p.Y, true, true);
                hit.UnionWith(Neighbours(p).Where(n => _is_toy_matrix[n.X, n.Y] || _matrix[n.X, n.Y] == "Move_Crystal" || _matrix[n.X, n.Y] == "Move_Crab" || _matrix[n.X, n.Y] == "Fixed_Box"));
            }
            foreach (Point p in hit)
            {
                BlastCell(p.X, p.Y, false, true, true);
            }
            SpendMove();
        }

        /// <summary>
        /// Besides taking a move, this counts down every positive timer; a timer that reaches 0
        /// loses the level once the board is still.
        /// </summary>
        void SpendMove()
        {
            moves--;
            foreach (Point p in Cells((i, j) => _bombMovesMatrix[i, j] > 0))
            {
                _bombMovesMatrix[p.X, p.Y]--;
            }
            canGoFurther = false;
        }

        /// <summary>
        /// spend_move is true for a tapped special and false for specials fired by a chain, so a
        /// whole chain costs one move.
        /// </summary>
        void FireSpecial(int i, int j, bool spend_move)
        {
            switch (_matrix[i, j])
            {
                case "Move_Horizontal_Blast":
                    HorizontalGemRowBlast(i, j, spend_move, true, true, 8, true, true);
                    break;
                case "Move_Vertical_Blast":
                    VerticalGemColumnBlast(i, j, spend_move, true, true, 8, true, true);
                    break;
                case "Move_Bomb_Blast":
                    BombGemDeletion(i, j, spend_move);
                    break;
                case "Move_Color_Blast":
                    ColorGemDeletion(i, j, spend_move);
                    break;
            }
        }

        /// <summary>
        /// The rocket clears its row, reach cells to each side; specials it reaches fire when
        /// fire_chain is set.
        /// </summary>
        public void HorizontalGemRowBlast(int row, int col, bool spend_move, bool fire_chain, bool play_sound, int reach, bool count_targets, bool fill_bar)
        {
            // StartBlast clears the rocket's own cell first, so when the loop reaches that cell
            // BlastCell sees "Blank" and the rocket does not fire itself again.
            StartBlast(row, col, play_sound);
            // The row is clipped to the board; for example, col 2 with reach 8 and 9 columns
            // covers columns 0 to 8.
            for (int j = Math.Max(0, col - reach); j <= Math.Min(cols - 1, col + reach); j++)
            {
                BlastCell(row, j, fire_chain, count_targets, fill_bar);
            }
            EndBlast(spend_move);
        }

        public void VerticalGemColumnBlast(int row, int col, bool spend_move, bool fire_chain, bool play_sound, int reach, bool count_targets, bool fill_bar)
        {
            StartBlast(row, col, play_sound);
            // Like the row rocket, but down the column, clipped to rows 0 to rows - 1.
            for (int i = Math.Max(0, row - reach); i <= Math.Min(rows - 1, row + reach); i++)
            {
                BlastCell(i, col, fire_chain, count_targets, fill_bar);
            }
            EndBlast(spend_move);
        }

        public void BombGemDeletion(int row, int col, bool spend_move)
        {
            StartBlast(row, col, true);
            // Covers the 3x3 square around the bomb, clipped at the edges, so a corner bomb hits 4
            // cells; specials inside it always fire.
            for (int i = Math.Max(0, row - 1); i <= Math.Min(rows - 1, row + 1); i++)
            {
                for (int j = Math.Max(0, col - 1); j <= Math.Min(cols - 1, col + 1); j++)
                {
                    BlastCell(i, j, true, true, true);
                }
            }
            EndBlast(spend_move);
        }

        /// <summary>
        /// The colour gem removes every cube of the colour most cubes have.
        /// </summary>
        public void ColorGemDeletion(int row, int col, bool spend_move)
        {
            StartBlast(row, col, true);
            List<Point> cubes = Cells(CheckSimpleBlock);
            if (cubes.Count > 0)
            {
                // GroupBy keeps the order of first appearance and OrderByDescending keeps ties in
                // order, so on a tie the colour met first in the row-by-row scan wins; for
                // example, 5 Block1 and 5 Block3 with Block1 seen first gives Block1.
                string colour = cubes.GroupBy(p => _matrix[p.X, p.Y]).OrderByDescending(g => g.Count()).First().Key;
                foreach (Point p in cubes.Where(p => _matrix[p.X, p.Y] == colour))
                {
                    BlastCell(p.X, p.Y, true, true, true);
                }
            }
            EndBlast(spend_move);
        }

        /// <summary>
        /// The special's own cell is cleared with goal counting and bar growth, so a goal named
        /// after a special counts it.
        /// </summary>
        void StartBlast(int row, int col, bool play_sound)
        {
            if (play_sound)
            {
                AudioManager.PlaySound("blast");
            }
            ClearCell(row, col, true, true);
        }

        /// <summary>
        /// Any blast stops taps until the board is still again, even when it costs no move.
        /// </summary>
        void EndBlast(bool spend_move)
        {
            canGoFurther = false;
            if (spend_move)
            {
                SpendMove();
            }
        }

        /// <summary>
        /// A blast reaches a cell: a special fires (or goes), a whole crystal cracks, a box loses
        /// its upper layer, anything else is removed.
        /// </summary>
        void BlastCell(int i, int j, bool fire_chain, bool count_targets, bool fill_bar)
        {
            // Holes and already cleared cells are skipped, which also stops a cell from being hit
            // twice in one blast.
            if (_matrix[i, j] == "None" || _matrix[i, j] == "Blank")
            {
                return;
            }
            if (IsSpecial(i, j) && fire_chain)
            {
                FireSpecial(i, j, false);
                return;
            }
            // A whole crystal only cracks; a second hit finds the crack already set and removes
            // it.
            if (_matrix[i, j] == "Move_Crystal" && _crystal_animation[i, j] == "")
            {
                _crystal_animation[i, j] = "Crystal_Crack";
                return;
            }
            if (_matrix[i, j] == "Fixed_Box")
            {
                // Each Fixed_Box cell needs a matching entry in _list_of_fixed_items. A box with 2
                // layers stays after the first hit and is removed and cleared on the second.
                FixedItem item = _list_of_fixed_items.First(f => f.row == i && f.col == j);
                if (--item.layers > 0)
                {
                    return;
                }
                _list_of_fixed_items.Remove(item);
            }
            ClearCell(i, j, count_targets, fill_bar);
        }

        /// <summary>
        /// Removes the piece: it counts toward its goal and grows the score bar.
        /// </summary>
        void ClearCell(int i, int j, bool count_targets, bool fill_bar)
        {
            if (count_targets)
            {
                // Every goal with this piece's name that still needs pieces drops by one, so
                // counts stop at 0.
                foreach (Target target in _list_of_target.Where(t => t.name == _matrix[i, j] && t._level_display_count > 0))
                {
                    target._level_display_count--;
                }
            }
            if (fill_bar)
            {
                // The bar grows by stepSize but never past the width of asset 24.
                bar_length = Math.Min(bar_length + stepSize, _assets[24].Width);
                InterSectWithBar(bar_length);
            }
            // The effect is placed at the cell centre; with 48-pixel cells, row 1 col 2 gives
            // (leftGap + 120, upperGap + 72).
            mono_particle_effects.Add(new MonoParticleEffect("blast", new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2), ""));
            // All four arrays are reset, so when a piece falls into this cell it does not inherit
            // a timer, toy flag or crack.
            _matrix[i, j] = "Blank";
            _bombMovesMatrix[i, j] = -1;
            _is_toy_matrix[i, j] = false;
            _crystal_animation[i, j] = "";
        }

        /// <summary>
        /// One step of falling: each piece above a blank cell drops one cell, and a blank cell
        /// under a hole or the top edge gets a new cube. The board is still when nothing moves.
        /// </summary>
        private void MatrixUpdate(GameTime gameTime)
        {
            // Falling moves at most one step every 0.05 s.
            update_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (update_time < 0.05f)
            {
                return;
            }
            update_time = 0f;
            bool moved = false;
            // Working from the bottom row up lets a whole column slide one cell in a step, and a
            // piece moved down this step is never moved twice.
            for (int i = rows - 1; i >= 0; i--)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j] != "Blank")
                    {
                        continue;
                    }
                    // Holes, blanks and boxes do not fall, so a blank cell under a box stays empty
                    // until the box is gone.
                    if (i > 0 && _matrix[i - 1, j] != "None" && _matrix[i - 1, j] != "Blank" && _matrix[i - 1, j] != "Fixed_Box")
                    {
                        _matrix[i, j] = _matrix[i - 1, j];
                        _bombMovesMatrix[i, j] = _bombMovesMatrix[i - 1, j];
                        _is_toy_matrix[i, j] = _is_toy_matrix[i - 1, j];
                        _crystal_animation[i, j] = _crystal_animation[i - 1, j];
                        _matrix[i - 1, j] = "Blank";
                        _bombMovesMatrix[i - 1, j] = -1;
                        _is_toy_matrix[i - 1, j] = false;
                        _crystal_animation[i - 1, j] = "";
                        moved = true;
                    }
                    else if (i == 0 || _matrix[i - 1, j] == "None")
                    {
                        _matrix[i, j] = "Move_Block" + MainPage.ran.Next(1, 7);
                        moved = true;
                    }
                }
            }
            // The board counts as still only after a whole step in which nothing moved.
            canGoFurther = !moved;
        }

        /// <summary>
        /// No group and no special left: the cubes move to shuffled places (until a group stands)
        /// while the no-more-match text shows.
        /// </summary>
        void Shuffle()
        {
            List<Point> cubes = Cells(CheckSimpleBlock);
            _shuffle_from = new Vector2?[rows, cols];
            // Names and timers are captured together, so a cube's timer travels with it.
            string[] names = cubes.Select(p => _matrix[p.X, p.Y]).ToArray();
            int[] timers = cubes.Select(p => _bombMovesMatrix[p.X, p.Y]).ToArray();
            int[] order = Enumerable.Range(0, cubes.Count).ToArray();
            // Tries up to 100 random orders and keeps the first one that leaves a group of two or
            // more; if none does, the 100th order stays.
            for (int tries = 0; tries < 100; tries++)
            {
                order = order.OrderBy(k => MainPage.ran.Next()).ToArray();
                for (int k = 0; k < cubes.Count; k++)
                {
                    _matrix[cubes[k].X, cubes[k].Y] = names[order[k]];
                    _bombMovesMatrix[cubes[k].X, cubes[k].Y] = timers[order[k]];
                }
                if (cubes.Any(p => FindGroup(p.X, p.Y).Count > 1))
                {
                    break;
                }
            }
            for (int k = 0; k < cubes.Count; k++)
            {
                // The cube now at cubes[k] came from cubes[order[k]], so its flight starts from
                // that cell's centre.
                Point from = cubes[order[k]];
                _shuffle_from[cubes[k].X, cubes[k].Y] = new Vector2(leftGap + from.Y * imageWidth + imageWidth / 2, upperGap + from.X * imageHeight + imageHeight / 2);
            }
            noMoreMatchText = true;
            shuffle_complete.is_finished = false;
            _shuffle_tween.Location = Vector2(0f, 0f);
            _no_more_match.setPosition(Vector2(240f, -100f));
            // The text drops in over 0.4 s, then _shuffle_tween.Y goes from 0 to 1 over 0.8 s to
            // move the cubes, then the text leaves over 0.4 s and shuffle_complete finishes;
            // during the first 0.4 s the cubes still sit at their old places.
            Timeline.createSequence().beginSequence()
                .push(Tween.to(_no_more_match, TweenTexture2DAccessor.POSITION, 0.4f).target(240f, 400f).ease(TweenEquations.easeOutBack))
                .push(Tween.to(_shuffle_tween, TweenObjectAccessor.Y, 0.8f).target(1f).ease(TweenEquations.easeNone))
                .push(Tween.to(_no_more_match, TweenTexture2DAccessor.POSITION, 0.4f).target(240f, 900f).ease(TweenEquations.easeInBack)).end().start(screenManager.tweenManager).setCallback(shuffle_complete);
        }

        /// <summary>
        /// Draws the shuffled cubes on their way from their old places to their new ones.
        /// </summary>
        void ShowScreen()
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // Only cubes with a start point are drawn here, at the point the tween's Y
                    // value gives between start and end; for example, 0.5 puts a cube halfway.
                    if (_shuffle_from[i, j] is Vector2 from)
                    {
                        Vector2 to = new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2);
                        GemsTypeDrawForNoMoreMatch(_matrix[i, j], i, j, Microsoft.Xna.Framework.Vector2.Lerp(from, to, _shuffle_tween.Location.Y), _bombMovesMatrix[i, j]);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Layers are drawn back to front: background, cell tiles, borders and corners, pieces,
            // box tops, header, effects, overlays, and the text dialogue last.
            spriteBatch.Draw(_assets[20], new Rectangle(0, 0, Device_Width, Device_Height), Color.White);
            foreach (Point p in Cells((i, j) => borderMatrix[i, j] != "None"))
            {
                spriteBatch.Draw(_assets[21], new Rectangle(leftGap + p.Y * imageWidth, upperGap + p.X * imageHeight, imageWidth, imageHeight), Color.White);
            }
            foreach (Point p in Cells((i, j) => true))
            {
                DrawBorder(p.X, p.Y);
                DrawCorner(p.X, p.Y);
            }
            // Holes are not drawn, and while the shuffle text shows, the cubes in flight are left
            // out here.
            foreach (Point p in Cells((i, j) => _matrix[i, j] != "None" && (!noMoreMatchText || _shuffle_from[i, j] == null)))
            {
                DrawGems(p.X, p.Y);
            }
            foreach (FixedItem item in _list_of_fixed_items)
            {
                // Box tops are drawn after the pieces, so they cover the cells they stand on.
                item.DrawUpperLayer(spriteBatch);
            }
            DrawHeader(gameTime);
            foreach (MonoParticleEffect effect in mono_particle_effects)
            {
                effect.Draw(spriteBatch);
            }
            if (is_goal_alert)
            {
                DrawGoalAlertScreen();
            }
            else if (is_help_shown)
            {
                // The help dims the whole screen to 70% black before it draws the help element and
                // the hand.
                spriteBatch.Draw(screenManager.blank, new Rectangle(0, 0, Device_Width, Device_Height), Color.Black * 0.7f);
                Draw_Help_element(help_element, out int help_row, out int help_col);
                DrawHand(help_row, help_col);
            }
            DrawTextDialogue();
        }
    }

    /// <summary>
    /// How a cell name is drawn: its sprite, the atlas it is in and its scale.
    /// </summary>
    internal class ImageMapping
    {
        /// <summary>
        /// The sprite name inside the atlas.
        /// </summary>
        public string image_name;
        /// <summary>
        /// The index into _assets of the atlas the sprite is in.
        /// </summary>
        public int texture_index;
        public float scale;
    }
}
