/*
 * Draws one partial-class slice of the play screen: board cells, the borders and corners around
 * the playfield, the header with targets, score bar, stars, level and moves, the bottom power bar,
 * help overlays, the goal alert and the bonus or no-match dialogues. Every cell draw uses the same
 * grid mapping, with left x = leftGap + col * imageWidth and top y = upperGap + row * imageHeight,
 * adding half a cell to reach the centre. Cell contents are the strings in _matrix.
 * _image_mapping_data turns such a string into an image name, texture index and scale, and
 * _sprites turns the image name into a source rectangle, angle and origin. "None" and "Blank" mark
 * cells that are skipped. All drawing goes through the shared spriteBatch, so these methods must
 * run between its Begin and End calls.
 */
using System;
using Shared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MonoGame.Extended.BitmapFonts;
namespace Toy_Blast
{
    sealed partial class GamePlay : GameScreen
    {
        /// <summary>
        /// Centres SpriteArray[3] on the cell, because the origin is the texture centre, then
        /// nudges it right by 3 and down by 5 times scale_for_orientation. For example, with
        /// leftGap 10, imageWidth 60, col 2 and scale 1, x = 10 + 120 + 30 + 3 = 163. The sprite is
        /// sized by eyeScale.
        /// </summary>
        private void DrawEye(int _row, int _col)
        {
            spriteBatch.Draw(SpriteArray[3], 
                             new Vector2(leftGap + _col * imageWidth + imageWidth / 2 + 3*scale_for_orientation,
                                         upperGap + _row * imageHeight + imageHeight / 2 + 5*scale_for_orientation),
                             null, 
                             Color.White, 
                             0f, 
                             new Vector2(SpriteArray[3].Width / 2, 
                                         SpriteArray[3].Height / 2), 
                             eyeScale, 
                             SpriteEffects.None, 
                             0f);
        }
        /// <summary>
        /// Hands _hand_spine the unshifted centre of the cell at (_row, _col) as its draw point.
        /// </summary>
        private void DrawHand(int _row, int _col)
        {
            _hand_spine.Draw(spriteBatch, leftGap + _col * imageWidth + imageWidth / 2, upperGap + _row * imageHeight + imageHeight / 2);
        }
        /// <summary>
        /// Draws every cell whose value equals help_element exactly. The "None" guard means passing
        /// "None" draws nothing. Rows are scanned from the bottom up, so cells in higher rows are
        /// drawn later and overlap lower ones. DrawGems still skips "Blank" cells.
        /// </summary>
        private void Draw_Help_element(string help_element)
        {
            for (int i = rows - 1; i >= 0; i--)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j] != "None" && _matrix[i, j] == help_element)
                    {
                        DrawGems(i, j);
                    }
                }
            }
        }
        /// <summary>
        /// Uses two passes over the list. The first draws the base layer of every item whose
        /// Matrix_value matches, and the second draws their upper layers. This keeps each matching
        /// item's upper layer above the base layer of any matching item that comes later in the
        /// list.
        /// </summary>
        private void Draw_Help_Fixed_Items(string item_name)
        {
            for(int i=0;i< _list_of_fixed_items.Count;i++)
            {
                if (_list_of_fixed_items[i].Matrix_value == item_name)
                {
                    _list_of_fixed_items[i].Draw(spriteBatch);
                }
            }
            for (int i = 0; i < _list_of_fixed_items.Count; i++)
            {
                if (_list_of_fixed_items[i].Matrix_value == item_name)
                {
                    _list_of_fixed_items[i].DrawUpperLayer(spriteBatch);
                }
            }
        }
        /// <summary>
        /// Matches by substring rather than equality. For example, "Move_Block" selects
        /// "Move_Block1" as well as any other value containing that text. It has no "None" guard,
        /// so the result depends only on Contains.
        /// </summary>
        private void Draw_Help_Contains_String(string help_element)
        {
            for (int i = rows - 1; i >= 0; i--)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j].Contains(help_element))
                    {
                        DrawGems(i, j);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the same cells as the single-argument overload and also reports one match. The
        /// scan runs from row rows-1 down to 0 and from left to right, and later matches overwrite
        /// earlier ones. The outputs therefore end at the match with the smallest row index,
        /// rightmost within that row, or stay (-1, -1) when nothing matches.
        /// </summary>
        private void Draw_Help_element(string help_element, out int row, out int col)
        {
            row = -1;
            col = -1;
            for (int i = rows - 1; i >= 0; i--)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j] != "None" && _matrix[i, j] == help_element)
                    {
                        row = i;
                        col = j;
                        DrawGems(i, j);
                    }
                }
            }
        }
        /// <summary>
        /// Same search and result as the drawing overload, with the rightmost match in the
        /// lowest-index row or (-1, -1), but nothing is drawn. Because there is no "None" guard,
        /// "None" itself can be found here.
        /// </summary>
        private void Get_Help_element_Available(string help_element, out int row, out int col)
        {
            row = -1;
            col = -1;
            for (int i = rows - 1; i >= 0; i--)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j] == help_element)
                    {
                        row = i;
                        col = j;
                    }
                }
            }
        }
        /// <summary>
        /// The moves-bonus and you-win states take priority over the no-more-match message. Only
        /// one of the two branches is drawn per frame.
        /// </summary>
        private void DrawTextDialogue()
        {
            if (showMovesBonusText == true || show_you_win_text == true)
            {
                // Dims the whole screen with 70 percent black so the bonus panel stands out over
                // the board.
                spriteBatch.Draw(screenManager.blank, new Rectangle(0, 0, Device_Width, Device_Height), Color.Black*0.7f);

                _bonus_time.Draw(spriteBatch, screenManager, moves_bonus_position);
            }
            else if (noMoreMatchText)
            {
                // The origin is taken from the size of _assets[27], not from
                // _no_more_match._image. Position, colour and scale all come from the
                // _no_more_match object.
                spriteBatch.Draw(_no_more_match._image,
                                 _no_more_match.getPosition(),
                                 null,
                                 _no_more_match.getColor(),
                                 0f,
                                 new Vector2(_assets[27].Width / 2, _assets[27].Height / 2),
                                 _no_more_match.getScale(),
                                 SpriteEffects.None,
                                 0f);
                ShowScreen();
            }
        }
        /// <summary>
        /// Grants each of the three stars once the end of the filled bar, bar_start_x + score,
        /// reaches that star's _intersect_xy threshold. Because starImage[i] flips to 1, a star is
        /// never granted twice, while one call can grant several stars if the score jumps past more
        /// than one threshold. For example, with bar_start_x 100, score 150 and thresholds 200, 300
        /// and 400, only star 0 is granted.
        /// </summary>
        public void InterSectWithBar(float score)
        {
            for (int i = 0; i < 3; i++)
            {
                if (bar_start_x + score >= _intersect_xy[i] && starImage[i] == 0)
                {
                    AudioManager.PlaySound("star_earn");
                    // starImage doubles as the alpha multiplier for the filled star in DrawHeader,
                    // so 1 makes that star visible.
                    starImage[i] = 1;
                    star_length = (i + 1) * SimpleGem;
                    mono_particle_effects.Add(new MonoParticleEffect("star", new Vector2(_star_xy[i].X, _star_xy[i].Y), ""));
                    // Only earning the first star scales stepSize, down to 30 percent of its
                    // current value.
                    if (i == 0)
                    {
                        stepSize = 0.3f * stepSize;
                    }
                }
            }
        }
        /// <summary>
        /// Draws the goal alert. Background opacity comes from _tweenObject.Location.Y, and the
        /// panel's vertical slide comes from _tweenObject.Location.X, shifted by -150. _tweenObject
        /// is also read for the crystal fade in GemsTypeDraw.
        /// </summary>
        private void DrawGoalAlertScreen()
        {
            spriteBatch.Draw(screenManager.blank, new Rectangle(0, 0, Device_Width, Device_Height), Color.Black * _tweenObject.Location.Y);
            Vector2[] target_vector_position = new Vector2[4];
            // decrease_x and the four-slot position array limit _list_of_target.Count to 1 through
            // 4. Any other count indexes outside these arrays.
            float[] decrease_x = { 0, 0, 0, 12 };
            // Centres a row of targets spaced 75 apart. For example, with 2 targets, (230 - 100) /
            // 2 = 65 gives SimpleGem + 65. With 4 targets, (230 - 200) / 2 = 15, minus 12, gives
            // SimpleGem + 3.
            float target_starting_x = SimpleGem + (230 - _list_of_target.Count * 50) / 2 - decrease_x[_list_of_target.Count - 1];
            target_vector_position[0] = new Vector2(target_starting_x, 150);
            target_vector_position[1] = new Vector2(target_starting_x + 75, 150);
            target_vector_position[2] = new Vector2(target_starting_x + 150, 150);
            target_vector_position[3] = new Vector2(target_starting_x + 225, 150);
            // Overwrites the shared _assets[0] slot with SpriteArray[29]. Any other code reading
            // _assets[0] sees this texture after the call.
            _assets[0] = SpriteArray[29];
            // The margins give the panel's top-left corner from its unscaled size, so that the
            // target slots can be offset relative to the panel.
            float width_margin = (Device_Width - _assets[0].Width) / 2;
            float height_margin = (Device_Height - _assets[0].Height) / 2 + _tweenObject.Location.X - 150f;
            // The panel is drawn centred, at 0.8 scale, and slides with the same Location.X offset
            // used in height_margin.
            spriteBatch.Draw(_assets[0], new Vector2(Device_Width / 2, Device_Height / 2 + _tweenObject.Location.X - 150f), null, Color.White, 0f, new Vector2(_assets[0].Width / 2, _assets[0].Height / 2), 0.8f, SpriteEffects.None, 0f);
            for (int i = 0; i < _list_of_target.Count; i++)
            {
                _list_of_target[i].Draw(spriteBatch, target_vector_position[i] + new Vector2(width_margin, height_margin),1.5f);
                // Leaves the shared str_temp holding the display count of the last target in the
                // list.
                str_temp = "" + _list_of_target[i].Level_display_count;
            }


        }
        private void DrawHeader(GameTime gameTime)
        {
            // Centres the header sprite horizontally with its top at y = 0, since the origin is
            // the texture centre and the y position is half its height.
            spriteBatch.Draw(SpriteArray[11], new Vector2(Device_Width / 2, SpriteArray[11].Height / 2), null, Color.White, 0f, new Vector2(SpriteArray[11].Width / 2, SpriteArray[11].Height / 2), 1f, SpriteEffects.None, 0f);

            for (int i = 0; i < _list_of_target.Count; i++)
            {

                _list_of_target[i].Draw(spriteBatch, 1.30f);
            }
            // The source rectangle crops the bar texture to bar_length pixels wide, so the bar
            // grows by revealing more of the texture instead of stretching it.
            spriteBatch.Draw(_assets[24], new Vector2(bar_start_x, 87.5f), new Rectangle(0, 0, (int)bar_length, _assets[24].Height), Color.White);
            for (int i = 0; i < 3; i++)
            {
                // Draws the empty star slot first, then overlays the filled star. The filled
                // star's colour is multiplied by starImage[i], so it stays invisible at 0 and
                // fully shows at 1.
                spriteBatch.Draw(_assets[26], new Vector2(_star_xy[i].X, _star_xy[i].Y), null, Color.White, 0f, new Vector2(_assets[26].Width / 2, _assets[26].Height / 2), 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(LevelPage.Instance._textures[16], new Vector2(_star_xy[i].X, _star_xy[i].Y - 1), null, Color.White * starImage[i], 0f, new Vector2(LevelPage.Instance._textures[16].Width / 2, LevelPage.Instance._textures[16].Height / 2), 0.9f, SpriteEffects.None, 0f);

            }
            spriteBatch.Draw(_assets[29], new Vector2(40f, 90f), Color.White);
            // Centres the level number horizontally inside the _assets[29] box.
            spriteBatch.DrawString(level_font, "" + levelNumber, new Vector2(40f + (_assets[29].Width - level_font.MeasureString("" + levelNumber).Width) / 2f, 85f), Color.White);
            // Centres the moves count within a 100-pixel region that starts at x = 16, accounting
            // for the 0.9 text scale. For example, a width of 40 gives 16 + (100 - 36) / 2 = 48.
            spriteBatch.DrawString(moves_font, "" + moves, new Vector2(16f + (100 - 0.9f * moves_font.MeasureString("" + moves).Width) / 2, 35f), Color.White, 0f, new Vector2(0f, 0f), 0.9f, SpriteEffects.None, 0f);
            DrawPower(gameTime);
        }
        private void DrawPower(GameTime gameTime)
        {
            // Draws the power-bar background centred horizontally. bottom_powers_down_shift moves
            // the whole bar vertically.
            spriteBatch.Draw(SpriteArray[4], new Vector2(Device_Width / 2, 700f+bottom_powers_down_shift),null, Color.White, 0f, new Vector2(SpriteArray[4].Width / 2, SpriteArray[4].Height / 2), 0.7f, SpriteEffects.None, 0f);
            float [] power_scale = {0.38f, 0.35f, 0.34f, 0.30f, 0.35f};
            // x_shift and y_shift are fields, not locals, so other code that reads them after this
            // call sees these values.
            x_shift = -40f;
            y_shift = -3f + bottom_powers_down_shift;
            // Lays out five power slots at x = 88 + 77 * i - 40, which is 48, 125, 202, 279 and
            // 356. The per-slot icon scale comes from power_scale.
            for (int i = 0; i < 5; i++)
            {
                if (is_power_active[i])
                {
                    spriteBatch.Draw(_assets[30], new Vector2(88+77*i + x_shift, 705f + y_shift), null, Color.White, 0f, new Vector2(_assets[30].Width / 2, _assets[30].Height / 2), 0.6f, SpriteEffects.None, 0f);
                    spriteBatch.Draw(_assets[14 + i], new Vector2(88 + 77 * i + x_shift, 705f + y_shift), null, Color.White, 0f, new Vector2(_assets[14 + i].Width / 2, _assets[14 + i].Height / 2), power_scale[i], SpriteEffects.None, 0f);
                    // A power with a count of 0 shows the _assets[7] badge in place of a number.
                    // Otherwise the count from MainPage._power_count is drawn with DrawNumber.
                    if(MainPage._power_count[i] == 0)
                    {
                        spriteBatch.Draw(_assets[7], new Vector2(97 + 77 * i + x_shift, 710 + y_shift), null, Color.White, 0f, new Vector2(0, 0), 0.65f, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        str_temp = "" + MainPage._power_count[i];
                        DrawNumber(str_temp, "", new Vector2(105 + 77 * i + x_shift, 720 + y_shift), 0.5f, 20f);
                    }
                }
                else
                {
                    // Inactive powers show only the _assets[19] slot, with no icon or count.
                    spriteBatch.Draw(_assets[19], new Vector2(88 + 77 * i + x_shift, 705f + y_shift), null, Color.White, 0f, new Vector2(_assets[19].Width / 2, _assets[19].Height / 2), 0.6f, SpriteEffects.None, 0f);
                }
            }
            // The free-power slot sits where a sixth slot would be (88 + 77 * 5 = 473). It is
            // filled only when a video ad is available and _free_power_string names a sprite.
            // Otherwise it shows the same empty slot as an inactive power.
            if (screenManager.Is_Any_Vidoe_Ad_Available() && _free_power_string != "")
            {
                spriteBatch.Draw(_assets[30], new Vector2(473f + x_shift, 705f + y_shift), null, Color.White, 0f, new Vector2(_assets[30].Width / 2, _assets[30].Height / 2), 0.6f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_assets[13], new Vector2(473f + x_shift, 705f + y_shift), _sprites[_free_power_string]._source, Color.White, 0f, _sprites[_free_power_string].center, free_power_scale, SpriteEffects.None, 0f);
                spriteBatch.Draw(SpriteArray[18], new Vector2(473f + x_shift - 25f, 678f + y_shift), null, Color.White, 0f, new Vector2(SpriteArray[18].Width / 2, SpriteArray[18].Height / 2), 0.3f, SpriteEffects.None, 0f);
                // "FREE" is drawn twice: first offset by (-1, +1) in 70 percent black as a shadow,
                // then in white on top.
                spriteBatch.DrawString(gameFont, "FREE", new Vector2(473f + x_shift - 20f - 1f, 715f + y_shift + 1f), Color.Black*0.7f, 0f, new Vector2(0, 0), 0.325f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, "FREE", new Vector2(473f + x_shift - 20f, 715f + y_shift), Color.White, 0f, new Vector2(0, 0), 0.325f, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(_assets[19], new Vector2(473f + x_shift, 705f + y_shift), null, Color.White, 0f, new Vector2(_assets[19].Width / 2, _assets[19].Height / 2), 0.6f, SpriteEffects.None, 0f);
            }
           // Ring-tool colour blasts are drawn after the power bar so they appear over it.
           for(int i=0;i< _list_of_color_blast.Count; i++)
            {
                if (_list_of_color_blast[i].is_ring_tool)
                {
                    _list_of_color_blast[i].DrawOverRing(spriteBatch);
                }
            }
        }
        /// <summary>
        /// Scans the board in row-major order from the top-left for cells holding horizontal,
        /// vertical or bomb blast values and triggers them. With isColorGem false, only the first
        /// one found is triggered, and the method returns. With isColorGem true, every one found is
        /// triggered in scan order. canGoFurther is cleared before each trigger.
        /// </summary>
        private void FinalTryAnimation(bool isColorGem = false)
        {
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (_matrix[i, j] == "Move_Horizontal_Blast")
                    {
                        canGoFurther = false;
                        HorizontalGemRowBlast(i, j, false, true, true, 8, true, true);
                        if (isColorGem == false)
                        {
                            return;
                        }
                        else
                            continue;
                    }

                    else if (_matrix[i, j] == "Move_Vertical_Blast")
                    {
                        canGoFurther = false;
                        VerticalGemColumnBlast(i, j, false, true, true, 8, true, true);
                        if (isColorGem == false)
                        {
                            return;
                        }
                        else
                            continue;
                    }
                    else if (_matrix[i, j] == "Move_Bomb_Blast")
                    {
                        canGoFurther = false;
                        BombGemDeletion(i, j, false);
                        if (isColorGem == false)
                        {
                            return;
                        }
                        else
                            continue;
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Converts the current gesture position into cell indices by subtracting the board offsets
        /// and dividing by the cell size. For example, Y 250, upperGap 100 and imageHeight 60 give
        /// 150 / 60 = 2.5, which the cast truncates to row 2. The results are not range-checked
        /// here, so callers have to compare them with rows and cols.
        /// </summary>
        private void GetRowCols(out int row, out int col)
        {
            row = (int)((gesture.Position.Y-upperGap) / imageHeight);
            col = (int)((gesture.Position.X-leftGap) / imageWidth);
        }       
        private void ReArrangeMatrix(GameTime gametime)
        {
            // Passes the frame time straight to MatrixUpdate, which does all the work.
            MatrixUpdate(gametime);
        }
        /// <summary>
        /// textShadows[1] supplies the vertical 5-pixel strips and textShadows[0] the horizontal
        /// ones.
        /// </summary>
        public void DrawBorder(int i, int j)
        {
            int border_width = 5;
            // For a "None" cell, each side that touches a non-"None" neighbour gets a strip placed
            // just inside this empty cell. For example, the right-neighbour strip starts at
            // leftGap + (j + 1) * imageWidth - 5, so the playfield is outlined from the empty
            // side.
            if (borderMatrix[i, j] == "None")
            {
                if (j + 1 < cols)
                {
                    if (borderMatrix[i, j + 1] != "None")
                    {
                        spriteBatch.Draw(textShadows[1], new Rectangle(leftGap + (j + 1) * imageWidth - border_width, upperGap + i * imageHeight, border_width, imageHeight), _border_Color);
                    }
                }
                if (j - 1 >= 0)
                {
                    if (borderMatrix[i, j - 1] != "None")
                    {
                        spriteBatch.Draw(textShadows[1], new Rectangle(leftGap + j * imageWidth, upperGap + i * imageHeight, border_width, imageHeight), _border_Color);
                    }
                }
                if (i + 1 < rows)
                {
                    if (borderMatrix[i + 1, j] != "None")
                    {
                        spriteBatch.Draw(textShadows[0], new Rectangle(leftGap + j * imageWidth, upperGap + (i + 1) * imageHeight - border_width, imageWidth, border_width), _border_Color);
                    }
                }
                if (i - 1 >= 0)
                {
                    if (borderMatrix[i - 1, j] != "None")
                    {
                        spriteBatch.Draw(textShadows[0], new Rectangle(leftGap + j * imageWidth, upperGap + i * imageHeight, imageWidth, border_width), _border_Color);
                    }
                }
            }      
            // For a playfield cell on the grid edge, the strip is placed just outside the grid.
            // Because of the else-if, a single-column board gets only the right strip, and a
            // single-row board gets only the bottom strip.
            if (borderMatrix[i, j] != "None")
            {
                if (j == cols - 1)
                {
                    spriteBatch.Draw(textShadows[1], new Rectangle(leftGap + (j + 1) * imageWidth, upperGap + i * imageHeight, border_width, imageHeight), _border_Color);

                }
                else if (j == 0)
                {
                    spriteBatch.Draw(textShadows[1], new Rectangle(leftGap + j * imageWidth - border_width, upperGap + i * imageHeight, border_width, imageHeight), _border_Color);

                }
                if (i == rows - 1)
                {
                    spriteBatch.Draw(textShadows[0], new Rectangle(leftGap + j * imageWidth, upperGap + (i + 1) * imageHeight, imageWidth, border_width), _border_Color);
                }
                else if (i == 0)
                {
                    spriteBatch.Draw(textShadows[0], new Rectangle(leftGap + j * imageWidth, upperGap + i * imageHeight - border_width, imageWidth, border_width), _border_Color);
                }
            }
        }
        /// <summary>
        /// Places corner pieces by position: textCorner[4] at the cell's top-left (-5, -5), [5] at
        /// the top-right (width - 10, -5), [6] at the bottom-right (width - 10, height - 10) and
        /// [7] at the bottom-left (-5, height - 10).
        /// </summary>
        public void DrawCorner(int i, int j)
        {

            int border_width = 5;

            if (borderMatrix[i, j] != "None")
            {               
                // Cells in the edge column or row get a corner where the neighbour along that edge
                // is "None". The else-if chain means a cell in the last or first column skips the
                // row-edge checks.
                if (j == cols- 1)
                {
                    if (i - 1 >= 0)
                    {
                        if (borderMatrix[i - 1, j] == "None")
                        {
                            spriteBatch.Draw(textCorner[5], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + i * imageHeight - border_width), _border_Color);                           
                        }
                    }
                    if (i + 1 < rows)
                    {
                        if (borderMatrix[i + 1, j] == "None")
                        {
                            spriteBatch.Draw(textCorner[6], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + (i + 1) * imageHeight - 10), _border_Color);                           
                        }
                    }
                }
               else if(j==0)
                {
                    if (i - 1 >= 0)
                    {
                        if (borderMatrix[i - 1, j] == "None")
                        {
                            spriteBatch.Draw(textCorner[4], new Vector2(leftGap + j * imageWidth - border_width , upperGap + i * imageHeight - border_width), _border_Color);                         
                        }
                    }
                    if (i + 1 < rows)
                    {
                        if (borderMatrix[i + 1, j] == "None")
                        {
                            spriteBatch.Draw(textCorner[7], new Vector2(leftGap + j * imageWidth - border_width, upperGap + (i + 1) * imageHeight -10), _border_Color);                        }
                    }
                }
                else if(i==rows-1)
                {
                    if (j - 1 >= 0)
                    {
                        if (borderMatrix[i, j - 1] == "None")
                        {
                            spriteBatch.Draw(textCorner[7], new Vector2(leftGap + j * imageWidth - border_width, upperGap + (i+1) * imageHeight - 10), _border_Color); 
                        }
                    }
                    if (j + 1 < cols)
                    {
                        if (borderMatrix[i, j + 1] == "None")
                        {
                            spriteBatch.Draw(textCorner[6], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + (i + 1) * imageHeight - 10), _border_Color);
                        }
                    }
                }
                else if(i==0)
                {
                    if (j - 1 >= 0)
                    {
                        if (borderMatrix[i, j - 1] == "None")
                        {
                            spriteBatch.Draw(textCorner[4], new Vector2(leftGap + j * imageWidth - border_width, upperGap + i * imageHeight - border_width), _border_Color);                         
                        }
                    }
                    if (j + 1 < cols)
                    {
                        if (borderMatrix[i, j + 1] == "None")
                        {
                            spriteBatch.Draw(textCorner[5], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + i * imageHeight - border_width), _border_Color);
                        }
                    }
                }
                // These four checks add inner corners wherever both neighbours meeting at a corner
                // are "None". They can redraw a piece already drawn by the edge checks above, at
                // the same position.
                if(i>0 && j>0)
                {
                    if (borderMatrix[i, j] != "None" && borderMatrix[i - 1, j] == "None" && borderMatrix[i, j - 1] == "None")
                    {
                        spriteBatch.Draw(textCorner[4], new Vector2(leftGap + j * imageWidth - border_width, upperGap + i * imageHeight - border_width), _border_Color);                       
                    }
                }
                if (i > 0 && j < cols-1)
                {
                    if (borderMatrix[i, j] != "None" && borderMatrix[i - 1, j] == "None" && borderMatrix[i, j + 1] == "None")
                    {
                        spriteBatch.Draw(textCorner[5], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + i * imageHeight - border_width), _border_Color);
                    }
                }
                if (i+1<rows && j>0)
                {
                    if (borderMatrix[i, j] != "None" && borderMatrix[i, j - 1] == "None" && borderMatrix[i+1, j] == "None")
                    {
                        spriteBatch.Draw(textCorner[7], new Vector2(leftGap + j * imageWidth - border_width, upperGap + (i+1) * imageHeight - 10), _border_Color);
                    }
                }
                if (i+1<rows && j < cols - 1)
                {
                    if (borderMatrix[i, j] != "None" && borderMatrix[i, j + 1] == "None"  && borderMatrix[i + 1, j] == "None")
                    {
                        spriteBatch.Draw(textCorner[6], new Vector2(leftGap + (j + 1) * imageWidth - 10, upperGap + (i + 1) * imageHeight - 10), _border_Color);
                    }
                }
            }               
                      
        }
        /// <summary>
        /// Returns true for any value containing "Move_Block" anywhere, which is broader than the
        /// six exact names CheckSimpleBlock accepts.
        /// </summary>
        private bool CheckIndex(int i, int j)
        {
            if (_matrix[i, j].Contains("Move_Block"))
            {
                return true;
            }           
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts only the six exact names Move_Block1 to Move_Block6. Any other value, including
        /// longer names that merely contain these, returns false.
        /// </summary>
        public bool CheckSimpleBlock(int i, int j)
        {
            if(_matrix[i,j]== "Move_Block1" || _matrix[i,j]== "Move_Block2" || _matrix[i,j]== "Move_Block3" || _matrix[i,j]== "Move_Block4" || _matrix[i,j]== "Move_Block5" || _matrix[i,j]== "Move_Block6")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes one of three paths: toy cells, timer-bomb cells (where _bombMovesMatrix is not
        /// -1), and all others, which are split into crystal, crab and plain sprites. key_name
        /// starts with the _block_type_matrix prefix, and only the plain-sprite path uses that
        /// prefixed name.
        /// </summary>
        private void GemsTypeDraw(int i, int j)
        {
            var key_name = _block_type_matrix[i, j] + _image_mapping_data[_matrix[i, j]].image_name;
            var texture_index = _image_mapping_data[_matrix[i, j]].texture_index;
            var scale = _image_mapping_data[_matrix[i, j]].scale*scale_for_orientation;
            // Toy cells ignore the prefixed key and draw the mapped sprite 2 pixels below the cell
            // centre.
            if (_is_toy_matrix[i, j])
            {
                spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                             new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2+2),
                             _sprites[_image_mapping_data[_matrix[i, j]].image_name]._source,
                             Color.White,
                             _sprites[_image_mapping_data[_matrix[i, j]].image_name].angle,
                             _sprites[_image_mapping_data[_matrix[i, j]].image_name].center,
                             scale, 
                             SpriteEffects.None,
                             0f);
            }
            else
            {
                if (_bombMovesMatrix[i, j] != -1)
                {
                    // Timer bombs use the "Timer_" variant from texture 13 at a fixed 0.65 scale,
                    // instead of the mapped texture and scale.
                    key_name = "Timer_" + _image_mapping_data[_matrix[i, j]].image_name;
                    texture_index = 13;
                    spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                 new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2),
                                 _sprites[key_name]._source,
                                 Color.White, 
                                 _sprites[key_name].angle,
                                 _sprites[key_name].center, 
                                 0.65f*scale_for_orientation, 
                                 SpriteEffects.None, 
                                 0);

                    string str_bomb_moves = "" + _bombMovesMatrix[i, j];
                    // The last character of the cell value is parsed as a 1-based colour index.
                    // For example, a value ending in '3' selects
                    // _timer_bomb_moves_color_actual[2]. It has to be a digit within that array's
                    // range, or the conversion or the lookup fails.
                    int index = Convert.ToInt32(_matrix[i, j][_matrix[i, j].Length - 1].ToString());
                    // At 5 or fewer moves, isBomb_available is set and the count text gets the
                    // extra scal_bomb_effect factor. The centring formula uses the same factor so
                    // the text stays centred.
                    if (_bombMovesMatrix[i, j] <= 5)
                    {
                        isBomb_available = true;
                        spriteBatch.DrawString(GameScreen.gameFont, 
                                      str_bomb_moves, 
                                      new Vector2(leftGap + j * imageWidth + (imageWidth - 0.4f * scale_for_orientation * scal_bomb_effect * GameScreen.gameFont.MeasureString(str_bomb_moves).X) / 2, upperGap + i * imageHeight + (imageHeight - 0.4f * scale_for_orientation * scal_bomb_effect * GameScreen.gameFont.MeasureString(str_bomb_moves).Y) / 2 + 10 * scale_for_orientation), 
                                      _timer_bomb_moves_color_actual[index - 1],
                                      0, 
                                      new Vector2(0, 0), 
                                      0.4f*scale_for_orientation* scal_bomb_effect, 
                                      SpriteEffects.None, 
                                      0);
                    }
                    else
                    {
                        spriteBatch.DrawString(GameScreen.gameFont,
                                      str_bomb_moves,
                                      new Vector2(leftGap + j * imageWidth + (imageWidth - 0.4f * scale_for_orientation *GameScreen.gameFont.MeasureString(str_bomb_moves).X) / 2, upperGap + i * imageHeight + (imageHeight - 0.4f *scale_for_orientation*GameScreen.gameFont.MeasureString(str_bomb_moves).Y) / 2 + 10 * scale_for_orientation),
                                      _timer_bomb_moves_color_actual[index - 1],
                                      0,
                                      new Vector2(0, 0),
                                      0.4f*scale_for_orientation,
                                      SpriteEffects.None,
                                      0);
                    }
                }
                else
                {
                    if (_matrix[i, j].Contains("Crystal") == true)
                    {
                        key_name = _image_mapping_data[_matrix[i, j]].image_name;
                        texture_index = _image_mapping_data[_matrix[i, j]].texture_index;
                        spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                      new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2),
                                      _sprites[key_name]._source,
                                      ColorUpdate(255, 255, 255, 255),
                                      _sprites[key_name].angle,
                                      _sprites[key_name].center,
                                      scale, 
                                      SpriteEffects.None,
                                      0f);
                        // An empty string in _crystal_animation means no overlay. Otherwise the
                        // overlay sprite fades with _tweenObject.Location.X, and _crystal_star is
                        // drawn 5 pixels below the centre, rotated by its angle in degrees
                        // converted to radians.
                        if (_crystal_animation[i, j] != "")
                        {
                            key_name = _image_mapping_data[_crystal_animation[i, j]].image_name;
                            texture_index = _image_mapping_data[_crystal_animation[i, j]].texture_index;
                            spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                          new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2),
                                          _sprites[key_name]._source,
                                          Color.White * _tweenObject.Location.X,
                                          _sprites[key_name].angle,
                                          _sprites[key_name].center,
                                          scale, 
                                          SpriteEffects.None,
                                          0f);
                            spriteBatch.Draw(_crystal_star._image,
                                            new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2+5),
                                            null,
                                            _crystal_star.getColor(),
                                            MathHelper.ToRadians(_crystal_star.getRotation()),
                                            new Vector2(_crystal_star._image.Width / 2, _crystal_star._image.Height / 2),
                                            _crystal_star.getScale(), 
                                            SpriteEffects.None, 
                                            0f);
                        }
                    }
                    else
                    {

                        if (_matrix[i, j] == "Move_Crab")
                        {
                            // Crab cells are drawn by _butter_fly at 0.84 scale instead of from
                            // the sprite tables.
                            _butter_fly.Draw(spriteBatch, 0f, new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2), 0.84f);
                        }
                        else if(_sprites.ContainsKey(key_name))
                        {

                            spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                          new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2),
                                          _sprites[key_name]._source,
                                          Color.White, 
                                          _sprites[key_name].angle,
                                          _sprites[key_name].center,
                                          scale, 
                                          SpriteEffects.None, 
                                          0f);
                        }
                        else
                        {

                            spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                          new Vector2(leftGap + j * imageWidth + imageWidth / 2, upperGap + i * imageHeight + imageHeight / 2),
                                          _sprites[_image_mapping_data[_matrix[i, j]].image_name]._source,
                                          Color.White,
                                          _sprites[_image_mapping_data[_matrix[i, j]].image_name].angle,
                                          _sprites[_image_mapping_data[_matrix[i, j]].image_name].center, 
                                          scale, 
                                          SpriteEffects.None, 
                                          0f);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws an arbitrary cell value centred at _position, not at a grid cell, with bomb_count
        /// standing in for _bombMovesMatrix (-1 means not a timer bomb). Unlike GemsTypeDraw, it
        /// has no toy, crab or block-type-prefix handling, and the timer sprite uses 0.52 scale.
        /// </summary>
        private void GemsTypeDrawForNoMoreMatch(string matrixIndex, int row, int col, Vector2 _position, int bomb_count)
        {
            var key_name = _image_mapping_data[matrixIndex].image_name;
            var texture_index = _image_mapping_data[matrixIndex].texture_index;
            var scale = _image_mapping_data[matrixIndex].scale*scale_for_orientation;

            if (bomb_count != -1)
            {
                key_name = "Timer_" + _image_mapping_data[matrixIndex].image_name;
                texture_index =13;
                spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                             _position,
                             _sprites[key_name]._source,
                             Color.White, 
                             _sprites[key_name].angle,
                             _sprites[key_name].center,
                             0.52f*scale_for_orientation, SpriteEffects.None, 0f);

                string str_bomb_moves = "" + bomb_count;
                // As in GemsTypeDraw, the last character of the value must be a digit that gives a
                // valid 1-based colour index.
                int index = Convert.ToInt32(matrixIndex[matrixIndex.Length - 1].ToString());
                // The text offset is built with the same cell-centring formula as GemsTypeDraw,
                // then shifted back by half a cell, because _position is already the centre rather
                // than the cell's top-left.
                spriteBatch.DrawString(GameScreen.gameFont, 
                              str_bomb_moves, 
                              _position + new Vector2((imageWidth - 0.4f * scale_for_orientation * GameScreen.gameFont.MeasureString(str_bomb_moves).X) / 2 - imageWidth/2, (imageHeight - 0.4f * scale_for_orientation * GameScreen.gameFont.MeasureString(str_bomb_moves).Y)/ 2 + 10 * scale_for_orientation - imageHeight / 2), 
                              _timer_bomb_moves_color_actual[index - 1],
                              0, new Vector2(0, 0), 
                              0.4f * scale_for_orientation, 
                              SpriteEffects.None, 
                              0);
            }
            else
            {
                // Crystal values differ from plain ones here only in taking their colour from
                // ColorUpdate. No animation overlay or star is drawn.
                if (matrixIndex.Contains("Crystal") == true)
                {
                    key_name = _image_mapping_data[matrixIndex].image_name;
                    texture_index = _image_mapping_data[matrixIndex].texture_index;

                    spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                  _position,
                                  _sprites[key_name]._source,
                                  ColorUpdate(255, 255, 255, 255),
                                  _sprites[key_name].angle ,
                                  _sprites[key_name].center,
                                  scale, 
                                  SpriteEffects.None, 
                                  0f);
                }
                else
                {
                    spriteBatch.Draw(LevelPage.Instance._textures[texture_index],
                                  _position,
                                  _sprites[key_name]._source,
                                  Color.White,
                                  _sprites[key_name].angle ,
                                  _sprites[key_name].center,
                                  scale, 
                                  SpriteEffects.None, 
                                  0f);
                }
                
            }

        }


        /// <summary>
        /// Skips "Blank" cells and hands every other value to GemsTypeDraw, which expects the value
        /// to have an entry in _image_mapping_data.
        /// </summary>
        private void DrawGems(int i, int j)
        {
            if (_matrix[i, j] != "Blank")
            {
                GemsTypeDraw(i, j);
            }
        }
    }
}
