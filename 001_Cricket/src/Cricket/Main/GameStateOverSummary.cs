/*
 * Shows an over-by-over summary of one innings as a table of over number, bowler, each ball's text
 * and a score, with buttons to step between innings and to scroll the rows. ProcessInput works out
 * the latest innings, builds the buttons once, maps the mouse to a hovered option and acts on
 * clicks. A click away from every control fades out and either pops this state or switches to
 * bowler selection. ProcessVisual measures the visible rows, draws the table and creates the
 * scroll bar lazily. The two methods share iIdx (innings shown), start (first visible over), max
 * (rows that fit) and idx (hovered control), and ProcessVisual relies on iIdx having been set by
 * an earlier ProcessInput call.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

using Utility;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;
using Cricket.Main.GameObject;

using Resources.Fonts;

#pragma warning disable 649

namespace Cricket.Main
{
    public class GameStateOverSummary : GameStateMenu
    {

        /// <summary>
        /// Static RGBA colours shared by every instance; the fourth component is alpha.
        /// </summary>
        protected static Colour select = new Colour(0.00f, 0.69f, 0.73f, 0.50f);

        protected static Colour light2 = new Colour(0.30f, 0.30f, 0.40f, 0.80f);
        protected static Colour dark2 = new Colour(0.10f, 0.10f, 0.15f, 0.80f);

        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.20f, 0.75f);

        protected List<PartnershipStatistics> p;

        /// <summary>
        /// Gates the one-time setup in ProcessInput that picks the starting innings and builds the
        /// buttons.
        /// </summary>
        private bool firstRun2 = true;

        private MenuTrackBar bar;

        /// <summary>
        /// Hovered control for this frame: -1 for none, 0, 1, 10 or 11 for a button, or 101 for the
        /// scroll bar.
        /// </summary>
        private int idx = -1;
        /// <summary>
        /// Index into the innings' Over list of the first row drawn; kept in step with the scroll
        /// bar's value.
        /// </summary>
        public int start = 0;
        /// <summary>
        /// Number of table rows that fit on screen, set by CreateMenu.
        /// </summary>
        private int max;
        /// <summary>
        /// Index into parent.InningStatistics of the innings being shown; stays -1 until the first
        /// ProcessInput call.
        /// </summary>
        private int iIdx = -1;

        /// <summary>
        /// Rebuilt by CreateMenu; each option's Index is the value the switch in ProcessInput
        /// matches.
        /// </summary>
        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Starts true so the first ProcessVisual frame runs the fade-in exactly once.
        /// </summary>
        public bool faded = true;

        public GameStateOverSummary() : base()
        {
            ao = true;
        }

        /// <summary>
        /// Recomputes the latest viewable innings, the row capacity and the four buttons; it is
        /// called again after every innings change or scroll step.
        /// </summary>
        private void CreateMenu()
        {
            // Clamps the innings number into the array, e.g. InningNumber 4 with Length 4 gives 3,
            // then steps back past null entries, never going below 0.
            int over = parent.InningNumber;
            while(over >= parent.InningStatistics.Length)
                over--;
            while(over > 0 && parent.InningStatistics[over] == null)
                over--;
            // In split mode the last innings that can be reached is capped at 1.
            if(parent.IsSplit && parent.SplitCount > 0)
                over = 1;

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] points = f.MeasureString("P");

            // Each row takes one font height plus 20 pixels below a 108-pixel header and margin,
            // e.g. Height 768 and a 20-pixel font give (768 - 108) / 40 = 16 rows.
            max = ((OpenGL.Height - 58 - 50) / (points[1] + 20));

            option = new List<MenuOption>();
            option.Add(new MenuOptionImage(155, 2, 155+185-5-150, 32, 0, (iIdx == 0), "gui", "gui", "prev"));
            // Buttons 0 and 1 step the innings back and forward, while 10 and 11 scroll up and
            // down at the right edge.
            option.Add(new MenuOptionImage(OpenGL.Width - 190+5, 2, OpenGL.Width - 190+35, 32, 1, (iIdx == over), "gui", "gui", "next"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 60+25, 10, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 80 + 25, 11, false, "gui", "gui", "down"));
        }

        public override void ProcessInput(float ms)
        {
            int over = parent.InningNumber;
            while(over >= parent.InningStatistics.Length)
                over--;
            while(over > 0 && parent.InningStatistics[over] == null)
                over--;
            // temp keeps the value from before the split-mode cap, so the first frame shows the
            // latest innings even when Next is limited to innings 1.
            int temp = over;
            if(parent.IsSplit && parent.SplitCount > 0)
                over = 1;

            if(this.firstRun2)
            {
                iIdx = temp;
                this.CreateMenu();
                firstRun2 = false;
            }

            // Hover is recomputed from scratch each frame and the first option under the cursor
            // wins.
            idx = -1;

            for(int i = 0;i < option.Count;i++)
            {
                if(option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = option[i].Index;
                    break;
                }
            }

            // The bar gets 101 so clicks on it are kept out of the button switch (idx < 100) and
            // also out of the leave-screen path (idx == -1).
            if(bar != null && bar.MouseOver(SDL.MouseX, SDL.MouseY))
                idx = 101;

            if(SDL.LeftButton)
            {
                if(idx != -1 && idx < 100)
                {
                    // Waits until the button is released so one click acts only once.
                    while(SDL.LeftButton)
                        SDL.Update();

                    switch(idx)
                    {
                        #region 0 - PREVIOUS INNING
                        case 0:
                        {
                            if(iIdx > 0)
                            {
                                iIdx--;
                                // Changing innings resets the scroll, and clearing bar makes
                                // ProcessVisual build a new one sized to the new innings' over
                                // count.
                                start = 0;
                                ao = true;
                                bar = null;
                                CreateMenu();
                            }
                            break;
                        }
                        #endregion
                        #region 1 - NEXT INNING
                        case 1:
                        {
                            if(iIdx < over)
                            {
                                iIdx++;
                                start = 0;
                                ao = true;
                                bar = null;
                                CreateMenu();
                            }
                            break;
                        }
                        #endregion
                        #region 10 - UP
                        case 10:
                        {
                            if(start > 0)
                            {
                                --start;
                                // bar is only created at the end of ProcessVisual, so this relies
                                // on a frame having been drawn first.
                                bar.SetValue(start);
                                CreateMenu();
                            }
                            break;
                        }
                        #endregion
                        #region 11 - DOWN
                        case 11:
                        {
                            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int[] points = f.MeasureString("P");

                            // Recomputes the row capacity locally; scrolling stops once the last
                            // over is visible, e.g. 20 overs and 16 rows let start reach 4. The
                            // Over list here lacks the in-progress over, which ProcessVisual only
                            // appends while drawing.
                            int max = ((OpenGL.Height - 58 - 50) / (points[1] + 20));
                            if(start + max < parent.InningStatistics[iIdx].Over.Count)
                            {
                                start++;
                                bar.SetValue(start);
                                CreateMenu();
                            }
                            break;
                        }
                        #endregion
                    }
                }

                // A click on empty space leaves the summary.
                if(idx == -1)
                {
                    // Waits until every key and mouse button is released so the press does not
                    // carry into the next state.
                    while(SDL.KeyPressed || (bool)SDL.MouseDown)
                        SDL.Update();

                    ModalRenderFadeOut(120.0f);

                    GameState[] states = parent.State.ToArray();

                    // Set when a match-end or match-state screen is somewhere on the state stack.
                    bool over_breaker = false;
                    for(int i = 0; i < states.Length; i++)
                        if(states[i].GetType() == typeof(GameStateEndOfMatch) || states[i].GetType() == typeof(GameStateMatchState))
                            over_breaker = true;

                    // Set when any state on the stack derives from GameStateMenu.
                    bool overState = false;
                    for(int i = 0; i < states.Length; i++)
                        if(states[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                            overState = true;

                    // && binds tighter than ||, so this reads (more than two states and a menu
                    // state present) or a match screen present.
                    if(states.Length > 2 && overState != false || over_breaker)
                    {
                        parent.RemoveState();
                    }
                    else
                    {
                        // Otherwise this state is replaced by the bowler selection screen.
                        SwitchState(true, new GameStateChooseBowler());
                    }
                }
            }

        }

        /// <summary>
        /// Draws the background, the team bar, buttons and table, then the scroll bar and cursor,
        /// and updates start and idx from the scroll bar.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state is on top, only the loader is drawn this frame.
            if(parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateOverSummary))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            // Paints white, centres the 833 by 644 logo, then dims everything with a translucent
            // overlay.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644 / 2, 833f, 644f);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // The innings' Team1 value is used both as the key into TeamList for the flag and as
            // the text drawn in the top bar.
            GameObject.Team team1 = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];

            Colour black_button = new Colour(0.05f, 0.31f, 0.38f, 0.60f);

            #region Coloured Bars
            //Main Bar
            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, black_button);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            GameState.DrawOutline(200, 25, this.parent.InningStatistics[iIdx].Team1, Colour.White, f);
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team1.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);
            #endregion

            #region Middle Section

            #region Box
            DrawButton6(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, black_button);
            #endregion

            #region Trackbar
            int temp;
            if(bar != null)
            {
                // Update returns -1 when the bar has not moved, or otherwise the new first row;
                // idx 101 keeps the bar highlighted.
                temp = bar.Update();
                if(temp != -1)
                {
                    this.start = temp;
                    CreateMenu();
                    idx = 101;
                }
            }
            #endregion

            #region Draw Options
            for(int i = 0;i < option.Count;i++)
                option[i].Draw(idx, ms);
            #endregion

            #region Draw Fixtures
            // Appends the unfinished over so it shows as a row; the matching removal further down
            // must come after all drawing that reads Over.
            if(parent.InningStatistics[iIdx].CurrentOver.Ball.Count > 0)
                parent.InningStatistics[iIdx].Over.Add(parent.InningStatistics[iIdx].CurrentOver);

            if(parent.InningStatistics[iIdx].Over.Count > 0)
            {
                int[] points = f.MeasureString("P");

                // Baseline of the header row, one font height below the top of the box.
                int y = 60 + points[1];

                int inningsWidth = 0;
                for(int i = 0;i < max;i++)
                {
                    if(this.start + i < parent.InningStatistics[iIdx].Over.Count)
                    {
                        int[] temppoints = f.MeasureString(this.Strip(parent.InningStatistics[iIdx].Over[start + i].Ball[0].Intro.Split(' ')[0]));
                        if(temppoints[0] > inningsWidth)
                            inningsWidth = temppoints[0];
                    }
                }

                int overWidth = 0;
                int bowlerWidth = 0;
                int resultWidth = 0;

                // Finds the widest over number and bowler name among the visible rows; a row with
                // no balls runs the inner loop zero times and adds nothing.
                for(int i = 0;i < max;i++)
                {
                    if(this.start + i < parent.InningStatistics[iIdx].Over.Count)
                    {
                        int rowWidth = 0;

                        for(int j = 0;j < parent.InningStatistics[iIdx].Over[start + i].Ball.Count;j++)
                        {
                            string overText = (start + i + 1).ToString();

                            int[] temppoints = f.MeasureString(overText);

                            if(temppoints[0] > overWidth)
                                overWidth = temppoints[0];

                            // The bowler name is the part of the first ball's intro before " to ",
                            // or the whole intro if that text is missing.
                            string bowlerName = this.Strip(parent.InningStatistics[iIdx].Over[start + i].Ball[0].Intro.Split(new[] { " to " }, StringSplitOptions.None)[0]);

                            temppoints = f.MeasureString(bowlerName);

                            if(temppoints[0] > bowlerWidth)
                                bowlerWidth = temppoints[0];

                            string ballText = parent.InningStatistics[iIdx].Over[start + i].Ball[j].ToString();

                            temppoints = f.MeasureString(ballText);

                            rowWidth += temppoints[0] + 10;
                        }
                        if(rowWidth > resultWidth)
                            resultWidth = rowWidth;
                    }

                }

                // Each ball position's cell width comes from every over in the innings, not only
                // the visible rows, so columns do not shift while scrolling.
                List<int> ballWidths = new List<int>();

                for(int i = 0;i < parent.InningStatistics[iIdx].Over.Count;i++)
                {
                    for(int j = 0;j < parent.InningStatistics[iIdx].Over[i].Ball.Count;j++)
                    {
                        if(j >= ballWidths.Count)
                            ballWidths.Add(0);

                        string ballText = parent.InningStatistics[iIdx].Over[i].Ball[j].ToString();

                        int cellWidth = f.MeasureString(ballText)[0] + 10;

                        if(cellWidth > ballWidths[j])
                            ballWidths[j] = cellWidth;
                    }
                }

                resultWidth = 0;

                for(int i = 0;i < ballWidths.Count;i++)
                    if(ballWidths[i] > resultWidth)
                        resultWidth = ballWidths[i];

                // All cells are then widened to the single widest, e.g. a widest text of 30 pixels
                // gives 40-pixel cells, and six positions give a total of 6 * 45 = 270.
                for(int i = 0;i < ballWidths.Count;i++)
                    ballWidths[i] = resultWidth;

                resultWidth = 0;

                for(int i = 0;i < ballWidths.Count;i++)
                    resultWidth += (ballWidths[i] + 5);

                // Table width is the widest row of over, bowler, ball cells and score with
                // 50-pixel gaps, and the table is centred on it.
                int width = 0;

                for(int i = 0;i < max;i++)
                {
                    if(this.start + i < parent.InningStatistics[iIdx].Over.Count)
                    {
                        string overText = (start + i + 1).ToString();
                        string bowlerName = this.Strip(parent.InningStatistics[iIdx].Over[start + i].Ball[0].Intro.Split(new[] { " to " }, StringSplitOptions.None)[0]);
                        // Runs and wickets are requested with the 1-based over number of the row.
                        string score = parent.InningStatistics[iIdx].CountRuns(start + i + 1) + " / " + parent.InningStatistics[iIdx].CountWickets(start + i + 1);

                        int tempWidth = overWidth + 50 + bowlerWidth + 50 + resultWidth + 50 + f.MeasureString(score)[0];
                        if(tempWidth > width)
                            width = tempWidth;
                    }
                }

                int x = (OpenGL.Width / 2 - width / 2);

                DrawOutline(x, y, "OVER", Colour.Yellow, f);
                DrawOutline(x + overWidth + 50, y, "BOWLER", Colour.Yellow, f);
                // The third heading is also "OVER" and sits above the ball cells.
                DrawOutline(x + overWidth + 50 + bowlerWidth + 50, y, "OVER", Colour.Yellow, f);
                DrawOutline(x + overWidth + 50 + bowlerWidth + 50 + resultWidth + 50, y, "SCORE", Colour.Yellow, f);

                y += points[1] + 5;

                int height = points[1];

                for(int i = 0; i < max; i++)
                {
                    if(this.start + i < parent.InningStatistics[iIdx].Over.Count)
                    {

                        // Rows alternate between two background styles by even or odd position on
                        // screen.
                        if(i % 2 == 0)
                            DrawButton4(x - 10, y - 2 - height, OpenGL.Width - x + 10, y + 12);
                        else
                            DrawButton3(x - 10, y - 2 - height, OpenGL.Width - x + 10, y + 12);

                        // The 5-pixel nudge is undone below, so each row advances by the font
                        // height plus 20, matching the row capacity.
                        y += 5;

                        string overText = (start + i + 1).ToString();
                        string bowlerName = this.Strip(parent.InningStatistics[iIdx].Over[start + i].Ball[0].Intro.Split(new[] { " to " }, StringSplitOptions.None)[0]);
                        string score = parent.InningStatistics[iIdx].CountRuns(start + i + 1) + " / " + parent.InningStatistics[iIdx].CountWickets(start + i + 1);

                        x = (OpenGL.Width / 2 - width / 2);
                        GameState.DrawOutline(x, y, overText, Colour.White, f);
                        x += overWidth + 50;

                        GameState.DrawOutline(x, y, bowlerName, Colour.White, f);
                        x += bowlerWidth + 50;

                        int offset = 0;

                        for(int j = 0;j < parent.InningStatistics[iIdx].Over[start + i].Ball.Count;j++)
                        {
                            string ballText = parent.InningStatistics[iIdx].Over[start + i].Ball[j].ToString();

                            int[] temppoints = f.MeasureString(ballText);

                            DrawButton3(x, y - temppoints[1] - 5, x + ballWidths[j], y + 5);

                            // Centres the text in its cell, e.g. x 300, cell 40 and text 20 give
                            // 310.
                            int x3 = (x + ballWidths[j] / 2 - temppoints[0] / 2);

                            // The tests run in order, so text starting with '4' stays red even if
                            // it also contains NB, and the W or "-5" yellow case applies only when
                            // neither NB nor WD matched.
                            if(ballText[0] == '4')
                                GameState.DrawOutline(x3, y, ballText, Colour.Red_, f);
                            else if(ballText[0] == '6')
                                GameState.DrawOutline(x3, y, ballText, Colour.Yellow, f);
                            else if(ballText.IndexOf("NB") != -1 || ballText.IndexOf("WD") != -1)
                                GameState.DrawOutline(x3, y, ballText, Colour.Blue_, f);
                            else if(ballText.IndexOf("W") != -1 || ballText.IndexOf("-5") != -1)
                                GameState.DrawOutline(x3, y, ballText, Colour.Yellow, f);
                            else
                                GameState.DrawOutline(x3, y, ballText, Colour.White, f);

                            x += ballWidths[j] + 5;
                            offset += (ballWidths[j] + 5);
                        }

                        // Pads short overs out to the full ball-column width so the score column
                        // lines up.
                        x += (resultWidth - offset);

                        x += 50;

                        GameState.DrawOutline(x, y, score, Colour.White, f);

                        y -= 5;

                        y += (points[1] + 20);
                    }
                }
            }
            else
            {
                // Shown when the innings has neither completed overs nor balls in its current
                // over.
                string str = "No overs have been completed yet.";
                int[] points = f.MeasureString(str);
                DrawButton6(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, black_button);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                GameState.DrawOutline(OpenGL.Width / 2 - points[0] / 2, OpenGL.Height / 2 + points[1] / 2, str, Colour.White, f);
            }
            
            // Takes the in-progress over back out so Over again holds only what it held before
            // drawing.
            if(parent.InningStatistics[iIdx].CurrentOver.Ball.Count > 0)
                parent.InningStatistics[iIdx].Over.Remove(parent.InningStatistics[iIdx].CurrentOver);

            // Built after the removal, so the bar is given the completed-over count along with
            // max; it is rebuilt after each innings change.
            if(bar == null)
                bar = new MenuTrackBar(global::Utility.Graphics.OpenGL.Width - 40 - 12, 90, global::Utility.Graphics.OpenGL.Width - 40 + 12, global::Utility.Graphics.OpenGL.Height - 85, 0, parent.InningStatistics[iIdx].Over.Count, 0, max);

            bar.Draw();

            #endregion

            #endregion

            #region MOUSE CURSOR
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            #endregion

            // Fades in on the first drawn frame only.
            if(faded)
            {
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }

    };
};
