/*
 * Shows a scrollable list of the active profile's achievements, each with a ball icon, its name,
 * three tier stars and its point value, plus a slider comparing the earned score with the most
 * that could be earned. The first ProcessInput call loads the rows from the database and builds
 * the up, down and return options, so it must run before ProcessVisual, which reads those rows and
 * creates the track bar on its first frame. The field start holds the first visible row, and the
 * arrow options and the track bar each move it and then rebuild the menu. Return, or SDL.Key(8),
 * fades out and pops this state, and pushes the profile menu if no state is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Graphics;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Input;
using Cricket.Main.GameObject;
using Tao.OpenGl;

namespace Cricket.Main
{
    /// <summary>
    /// Rendering of the achievements menu.
    /// </summary>
    public class GameStateAchievements : GameStateMenu
    {
        #region Constructor

        /// <summary>
        /// No arguments needed.
        /// </summary>
        public GameStateAchievements()
        {
            // Setting ao makes the first ProcessInput pass load the achievement rows and build the
            // menu; ProcessInput clears it afterwards.
            this.ao = true;
            start = 0;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Return max amount of options that can be shown.
        /// Useful for scrolling
        /// </summary>
        public int Max
        {
            // Counts how many rows fit between the header and the score slider, using the glyph
            // height of "P" plus 10 pixels of spacing per row.
            get
            {
                Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
                int[] strLength = font.MeasureString("P");
                int yi = 95 - 30;

                yi += strLength[1];

                int iy = OpenGL.Height - 50 + 5 - 40;

                // Example: with a screen height of 600 and a glyph height of 20, yi is 85 and iy
                // is 515, so (515 - 85) / 30 gives 14.
                return (int)(((float)(iy - yi)) / (strLength[1] + 10));
            }
        }
        #endregion
        #region Variables

        /// <summary>
        /// Score slider whose range, value and bounds ProcessVisual sets again every frame before
        /// drawing it.
        /// </summary>
        private MenuSliderOutOf score = new MenuSliderOutOf(0, 0, 0, 0, 0f, 1f, 0f, 1f, "", "SCORE", true);

        /// <summary>
        /// Set from parent.FindFirstPool on the first input pass.
        /// </summary>
        private int pool;

        /// <summary>
        /// Index of the first achievement row shown. The arrows keep it between 0 and
        /// achievements.Count - Max, and the track bar can also set it.
        /// </summary>
        private int start;

        private float timer;
        private float[][][] point;

        private List<StarParticleSystem> particle;

        /// <summary>
        /// Bar to scroll merits through the page
        /// </summary>
        private MenuTrackBar bar;

        /// <summary>
        /// The achievements to display.
        /// </summary>
        private List<List<Object>> achievements;

        /// <summary>
        /// Clickable options rebuilt by CreateMenu. Each option's Index is what ProcessInput stores
        /// in aq and switches on.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Cleared after the first ProcessVisual frame so that the fade-in runs once.
        /// </summary>
        public bool faded = true;

        private static Random random = new Random((int)DateTime.Now.Ticks);

        protected static Colour select2 = new Colour(0f, 0.69f, 0.73f, 0.5f);
        #endregion
        #region Function

        // Quotes a text value for use in an SQL statement.
        private static string SqlText(string value)
        {
            // Doubles each single quote and wraps the result in quotes, with null treated as
            // empty; for example O'Neil becomes 'O''Neil'.
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Replaces the option list with up and down arrow images on the right edge and a centred
        /// RETURN button, using indices 3, 4 and 5 to match the switch in ProcessInput.
        /// </summary>
        private void CreateMenu()
        {
            this.option = new List<MenuOption>();

            // retrieve the fonts for menu options and box title
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            // temporary holders for field counts
            int size;
            int[] strLength = font.MeasureString("P");
            int yi = 90;
            int iy = OpenGL.Height - 50;

            size = 125;
            size -= 30;

            yi -= 30;

            int imgSize = 30;

            int max = Max;

            // Up arrow at indices 3, spanning y 60 to 90 in the 25-pixel column at Width - 50.
            option.Add(((MenuOption)new MenuOptionImage(OpenGL.Width - 50, yi, OpenGL.Width - 25, yi + imgSize, 3, false, "gui", "gui", "up")));
            // Down arrow at index 4, ending 50 pixels above the bottom of the screen.
            option.Add(((MenuOption)new MenuOptionImage(OpenGL.Width - 50, iy - imgSize, OpenGL.Width - 25, iy, 4, false, "gui", "gui", "down")));

            int wr = OpenGL.Width / 2 - 52;
            option.Add(((MenuOption)new MenuOption(wr, OpenGL.Height - 30, wr + 100, OpenGL.Height - 1, "RETURN", 5, false)));
        }

        /// <summary>
        /// Process input.
        /// </summary>
        /// <param name="ms"></param>
        public override void ProcessInput(float ms)
        {
            // The first pass runs here instead of in the constructor, so the query uses whichever
            // profile is active when the screen is first updated.
            if (ao)
            {
                this.achievements = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from achievements where profile=" + SqlText(ProfileManager.Instance.ActiveProfile.Name));
                this.ao = false;

                this.pool = this.parent.FindFirstPool();
                this.CreateMenu();
            }

            // Reset each frame. If options overlap, the last one under the cursor wins.
            this.aq = -1;
            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.option[i].MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
                {
                    this.aq = this.option[i].Index;
                }
            }

            if (global::Utility.Input.SDL.Key(8))
            {
                ModalRenderFadeOut(120f);
                // Popping may empty the state stack, so the profile menu is pushed to keep a state
                // active.
                this.parent.RemoveState();
                if (this.parent.State.Count == 0)
                    this.parent.AddState(new GameStateProfileMenu(), false);
                return;
            }
            if (global::Utility.Input.SDL.MouseClicked && global::Utility.Input.SDL.LeftButton && this.aq != -1)
            {
                // Polls until the button is released so that one click triggers one action and
                // does not repeat on the next frame.
                while (global::Utility.Input.SDL.LeftButton)
                    global::Utility.Input.SDL.Update();
                switch (this.aq)
                {
                    // Clicked up
                    case 3:
                        {
                            if (start > 0)
                            {
                                start--;
                            }
                            // bar is created by ProcessVisual, so this relies on at least one
                            // frame having been drawn. The bar is kept in step with start before
                            // the menu is rebuilt.
                            bar.SetValue(start);
                            CreateMenu();
                            break;
                        }
                    // Clicked down
                    case 4:
                        {
                            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
                            // temporary holders for field counts
                            int[] strLength = font.MeasureString("P");
                            int iy = global::Utility.Graphics.OpenGL.Height - 75 - 35;
                            int size = 125;
                            int length = ((iy - size) / (strLength[1] + 10));

                            // Stops once the last page is shown; for example, with 20 rows and Max
                            // at 14, start can go no higher than 6.
                            if (start < achievements.Count - Max)
                            {
                                start++;
                            }
                            bar.SetValue(start);
                            CreateMenu();

                            break;
                        }
                    // Clicked return
                    case 5:
                        {
                            ModalRenderFadeOut(120f);
                            this.parent.RemoveState();
                            if (this.parent.State.Count == 0)
                                this.parent.AddState(new GameStateProfileMenu(), false);

                            break;
                        }
                    default:
                        break;
                }

                return;
            }
        }

        /// <summary>
        /// Render.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Draws a white fill with the logo, then Game.black over the whole screen, as the
            // backdrop behind the dialog.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            // retrieve the fonts for menu options and box title
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour colour2 = new Colour(0f, 0.69f, 0.73f, 0f);

            // temporary holders for field counts
            int maxStringLength;
            int size;
            int selLocY;
            int[] strLength = font.MeasureString("P");
            int yi = 100;
            int iy = OpenGL.Height - 50;

            // box title
            int[] strLength2 = font.MeasureString("TOURNAMENT");
            DrawHeader("ACHIEVEMENTS");
            
            // dialog box
            OpenGL.DrawButton(10, 50, OpenGL.Width - 10, iy + 10, colour);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            yi = 100;
            yi -= 37;
            selLocY = yi + 5;
            iy = OpenGL.Height - 65;

            strLength = font.MeasureString("P");
            iy = OpenGL.Height - 50 - 40;
            yi = 125;

            yi -= 30;

            int max = Max;
            int tCount = this.parent.TournamentResult.Count;
            if (tCount == 0)
                tCount = 1;
            int sPos = OpenGL.Width;
            float clickableTop = (float)Math.Min(start, tCount) / tCount;
            int width = OpenGL.Width;
            float clickableBot = (float)Math.Min(start + max, tCount) / tCount;

            // Created on the first frame, once achievements has been loaded, with a range of 0 to
            // the row count and a page size of max.
            if (bar == null)
                bar = new MenuTrackBar(OpenGL.Width - 50, yi, OpenGL.Width - 25, iy + 5, 0, this.achievements.Count, 0, max);

            // Returns -1 when the bar did not move; otherwise the returned value becomes the first
            // visible row and the menu is rebuilt.
            int value = bar.Update();
            if (value != -1)
            {
                start = value;
                CreateMenu();
            }

            bar.Draw();

            yi = 95;

            yi -= 30;
            yi += strLength2[1];

            // Draw options.
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            int x;
            int iyy;

            int maxStringLength2 = 0;
            int minStringLength2 = int.MaxValue;

            float total = 0;
            float tempTotal = 0;
            // Sums over all rows, not just the visible ones, so the score slider covers the whole
            // profile.
            for (x = 0; x < achievements.Count; x++)
            {
                int points = int.Parse(achievements[x][5].ToString());
                int level = int.Parse(achievements[x][4].ToString());
                // Reduces the stored bit mask to a tier by its highest set pair: 0x10 or 0x20 give
                // 3, 0x4 or 0x8 give 2, 0x1 or 0x2 give 1. A mask with none of these bits, such as
                // 0, is left unchanged. For example, 0x5 gives 2.
                if ((level & 0x10) != 0 || (level & 0x20) != 0)
                    level = 3;
                else if ((level & 0x4) != 0 || (level & 0x8) != 0)
                    level = 2;
                else if ((level & 0x1) != 0 || (level & 0x2) != 0)
                    level = 1;

                // tempTotal is the full value of every achievement, while total weights each one
                // by its tier out of 3. For example, 30 points at mask 0x4 adds 20 to total and 30
                // to tempTotal.
                tempTotal += points;
                total += points * level / 3f;
            }
            

            // The visible window runs from start through start + max inclusive, so up to max + 1
            // rows; indices past the end are skipped.
            for (x = start; x <= start + max; x++)
            {
                if (x < achievements.Count)
                {
                    string str = (achievements[x][2]).ToString();
                    strLength = font.MeasureString(str);
                    // The right edge of the widest visible name, since names are drawn from x =
                    // 50.
                    if (strLength[0] + 50 > maxStringLength2)
                        maxStringLength2 = strLength[0] + 50;

                    str = (achievements[x][5]).ToString() + " pt";
                    strLength = font.MeasureString(str);
                    // The leftmost x of the right-aligned point labels, which end at Width - 65.
                    if (OpenGL.Width - 50 - 15 - strLength[0] < minStringLength2)
                        minStringLength2 = OpenGL.Width - 50 - 15 - strLength[0];
                }
            }

            // Draw the ball image.
            int imgWidth = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Width;
            int imgHeight = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Height;

            // Row pitch is strLength[1] + 10, where strLength holds the result of the last
            // MeasureString call above. i counts the rows drawn, starting from 0 at start.
            int i = 0;
            for (x = start; x <= start + max; x++)
            {
                if (x < achievements.Count)
                {
                    string temp = (achievements[x][2]).ToString();
                    // The ball box and icon are drawn 2 pixels lower, and yi is restored right
                    // after. The box for row i spans yi + (i - 1) * pitch + 5 to yi + i * pitch,
                    // and the ball is centred in it.
                    yi += 2;
                    DrawButton3(20, yi + (i - 1) * (strLength[1] + 10) + 5, 40,
                                    yi + (i) * (strLength[1] + 10));
                    int imgX = 30 - imgWidth / 2;
                    int imgY = yi + ((i - 1) * (strLength[1] + 10) + 5 + (i) * (strLength[1] + 10)) / 2 - imgHeight / 2;
                    SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "ball", 0, imgX, imgY);
                    yi -= 2;
                    // Outlines the name by drawing it in black one pixel off in each of four
                    // directions, then in white on top.
                    Gl.glColor3f(0f, 0f, 0f);
                    font.DrawString(49, yi + i * (strLength[1] + 10), temp);
                    font.DrawString(51, yi + i * (strLength[1] + 10), temp);
                    font.DrawString(50, yi + i * (strLength[1] + 10) - 1, temp);
                    font.DrawString(50, yi + i * (strLength[1] + 10) + 1, temp);
                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    font.DrawString(50, yi + i * (strLength[1] + 10), temp);

                    int level = int.Parse(achievements[x][4].ToString());
                    // The three stars are centred between the name column and the point column.
                    // For example, names up to 150 px give 200; a width of 800 with labels up to
                    // 35 px gives 730; so the stars sit at 438, 458 and 478.
                    int starX = (maxStringLength2 + minStringLength2) / 2 - 27;
                    // Each star tests its own bit pair, so a mask holding only 0x4 shows an empty
                    // bronze star and a filled silver one.
                    if ((level & 0x1) != 0 || (level & 0x2) != 0)
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_bronze", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);
                    else
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_empty", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);

                    starX += 20;

                    if ((level & 0x4) != 0 || (level & 0x8) != 0)
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_silver", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);
                    else
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_empty", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);

                    starX += 20;

                    if ((level & 0x10) != 0 || (level & 0x20) != 0)
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_gold", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);
                    else
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "star_empty", 0, starX, yi + (i - 1) * (strLength[1] + 10) + 12);

                    // Point labels are right-aligned to Width - 65 and outlined the same way as
                    // the names.
                    temp = (achievements[x][5]).ToString() + " pt";
                    int[] size2 = font.MeasureString(temp);
                    int x2 = OpenGL.Width - 50 - 15 - size2[0];
                    Gl.glColor3f(0f, 0f, 0f);
                    font.DrawString(x2 - 1, yi + i * (strLength[1] + 10), temp);
                    font.DrawString(x2 + 1, yi + i * (strLength[1] + 10), temp);
                    font.DrawString(x2, yi - 1 + i * (strLength[1] + 10), temp);
                    font.DrawString(x2, yi + 1 + i * (strLength[1] + 10), temp);
                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    font.DrawString(x2, yi + i * (strLength[1] + 10), temp);

                    i++;
                }
            }

            // Places the slider at Height - 80, below the list and the track bar, which ends at
            // Height - 85.
            iy += 10;

            score.Min = 0;
            score.Max = tempTotal;
            score.Value = total;
            score.X1 = 50;
            score.Y1 = iy;
            score.X2 = OpenGL.Width - 100;
            score.Y2 = iy + 30;
            score.Draw();

            // aq is passed so that the option under the cursor can be drawn highlighted.
            for (x = 0; x < this.option.Count; x++)
            {
                this.option[x].Draw(this.aq, ms);
            }

            // The cursor is drawn last so that it sits above everything else.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120f);
            }
        }
        #endregion
    }
}
