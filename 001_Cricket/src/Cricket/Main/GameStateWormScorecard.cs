/*
 * Draws a run-progression chart (the worm) for the first two innings, with wicket markers, hover
 * tooltips and a team header, and can save one rendered frame as a JPEG inside a zip archive.
 * ProcessInput picks the innings index and handles clicks on the option list. On any key, or a
 * click elsewhere, it fades out and then either pops itself or switches to GameStateChooseBowler,
 * depending on what else is on the parent's state stack. ProcessVisual reads the parent's
 * InningStatistics each frame to draw grid, lines, markers and labels. Extract calls ProcessVisual
 * once with ms set to 10, so no cursor or fade is drawn, then reads back the framebuffer.
 */
namespace Cricket.Main
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cricket.Main.GameObject;
    using Cricket.Properties;
    using Ionic.Zip;
    using Resources.Fonts;
    using Resources.Sprites;
    using Tao.OpenGl;
    using global::Utility.Graphics;
    using global::Utility.Input;

    internal class GameStateWormScorecard : GameStateMenu
    {
        /// <summary>
        /// Half-grey, half-transparent colour; being static, one instance is shared by every
        /// scorecard.
        /// </summary>
        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 0.5f);
        /// <summary>
        /// Index into Option of the entry under the mouse, or -1 when none; recomputed on every
        /// ProcessInput and passed to each option's Draw for highlighting.
        /// </summary>
        private int Idx = -1;
        /// <summary>
        /// Selected innings index into parent.InningStatistics. ProcessVisual indexes with it, so
        /// it needs a valid value before drawing; the first ProcessInput or Extract supplies one.
        /// </summary>
        private int IIdx = -1;
        /// <summary>
        /// One-shot set-up flag, armed by the constructor and cleared once the first ProcessInput
        /// has chosen the starting innings.
        /// </summary>
        private bool NoCommentary;

        private List<MenuOption> Option = new List<MenuOption>();

        /// <summary>
        /// Whether the fade in transition has yet to be played.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Arms the first-input set-up, so IIdx is filled from the match state when input first
        /// runs rather than at construction.
        /// </summary>
        public GameStateWormScorecard()
        {
            this.NoCommentary = true;
        }

        /// <summary>
        /// Replaces Option with a new empty list; it runs on the first input pass and again
        /// whenever IIdx changes.
        /// </summary>
        private void CreateMenu()
        {
            this.Option = new List<MenuOption>();
        }

        /// <summary>
        /// This method processes input
        /// </summary>
        /// <param name="ms">How many milliseconds elapsed for logic</param>
        public override void ProcessInput(float ms)
        {
            // Upper innings bound: start at InningNumber, clamp to the last array slot, then step
            // down past null slots, stopping at 0 even if slot 0 is null. Example: InningNumber 3,
            // length 4, slots 2 and 3 null gives 1.
            int max = this.parent.InningNumber;
            while (max >= this.parent.InningStatistics.Length) max--;
            while (max > 0 && this.parent.InningStatistics[max] == null) max--;
            int lastInnings = max;

            // A split match with SplitCount above 0 caps navigation at innings 1; lastInnings
            // keeps the value found before this cap.
            if (this.parent.IsSplit && this.parent.SplitCount > 0)
            {
                max = 1;
            }

            // Only on the first pass, the view starts at the last filled innings.
            if (this.NoCommentary)
            {
                this.IIdx = lastInnings;
                this.CreateMenu();
                this.NoCommentary = false;
            }

            // Reset every call; the first option under the mouse wins.
            this.Idx = -1;

            for (int i = 0; i < this.Option.Count; i++)
            {
                if (this.Option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.Idx = i;
                    break;
                }
            }

            // Waits for the button to be released before acting, so one click moves exactly one
            // innings; SDL.Update refreshes the button state inside the loop.
            if (SDL.LeftButton && this.Idx != -1)
            {
                while (SDL.LeftButton) SDL.Update();

                switch (this.Idx)
                {
                    // Option 0 steps back one innings, never below 0.
                    case 0:
                        if (this.IIdx > 0)
                        {
                            this.IIdx--;
                            this.CreateMenu();
                        }
                        break;

                    // Option 1 steps forward, never past the bound computed above.
                    case 1:
                        if (this.IIdx < max)
                        {
                            this.IIdx++;
                            this.CreateMenu();
                        }
                        break;
                }
            }

            // Any key, or a click not on an option, closes the card; waiting for release keeps the
            // press from reaching the next state.
            if (SDL.KeyPressed || (SDL.MouseClicked && this.Idx == -1))
            {
                while (SDL.KeyPressed || SDL.MouseDown) SDL.Update();
                // Stop GameState: modal loop
                this.ModalRenderFadeOut(120);
                // Snapshot of the parent's stack, so both scans see the same states.
                GameState[] states = this.parent.State.ToArray();
                
                bool endOfMatch = false;
                // Exact type comparison: subclasses of these two states do not count.
                for(int i = 0; i < states.Length; i++)
                {
                    if (states[i].GetType() == typeof(GameStateEndOfMatch) || states[i].GetType() == typeof(GameStateMatchState))
                        endOfMatch = true;
                }

                bool isMenu = false;
                // Any state deriving from GameStateMenu counts, so this is true whenever an
                // instance of this class is itself on the stack.
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                        isMenu = true;
                }

                // With more than two states and a menu among them, or inside the end-of-match
                // flow, the card pops itself; otherwise it is replaced by bowler selection.
                if((states.Length > 2 && isMenu != false) || endOfMatch)
                {
                    this.parent.RemoveState(); // At the end of the match
                    return; // quit out 
                }
                else
                {
                    this.SwitchState(true, new GameStateChooseBowler());
                    return;
                }
            }
        }


        /// <summary>
        /// This method will export this GameStates visuals to a file
        /// </summary>
        public unsafe void Extract(System.DateTime now)
        {
            // Covers the whole export; an exception at any step ends it with nothing rethrown.
            try
            {
                // get zip
                string APPFOLDER = Game.APPFOLDER;
                // The character replacement covers only the part after APPFOLDER, turning slashes
                // and colons from the team names and time text into dashes and dots while leaving
                // any drive colon in APPFOLDER alone.
                ZipFile zip = new ZipFile(APPFOLDER + (@"\reports\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip").Replace('/', '-').Replace(':', '.'));
                List<string> lFilenames = new List<string>();
                string OpenDlgTitle = "worm";

                // ProcessVisual indexes InningStatistics with IIdx, so innings 0 is selected
                // before the frame is drawn.
                this.IIdx = 0;

                // ms of 10 fails both ms < 10 tests at the end of ProcessVisual, so the cursor is
                // not drawn and no fade-in starts in the captured frame.
                this.ProcessVisual(10, 1);

                // Makes glReadPixels write rows without padding, matching the Width*Height*4
                // buffer below.
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);

                // Four bytes per pixel for RGBA.
                byte[] data = new byte[OpenGL.Width * OpenGL.Height * 4];

                Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data);

                // For some reason the images are produced upside down, this fixes that.
                System.Drawing.Bitmap screenshot = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                try
                {
                    // Locking gives direct write access to the pixel memory; rows are Stride bytes
                    // apart.
                    System.Drawing.Imaging.BitmapData bits = screenshot.LockBits(new System.Drawing.Rectangle(0, 0, screenshot.Width, screenshot.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, screenshot.PixelFormat);

                    unsafe
                    {
                        byte* Scan0 = (byte*)bits.Scan0;

                        int datai = 0;
                        // OpenGL returns the bottom row first, so source row i goes to bitmap row
                        // Height-1-i; with a height of 720, row 0 lands in row 719.
                        for (int i = 0; i < OpenGL.Height; i++)
                        {
                            for (int j = 0; j < OpenGL.Width; j++)
                            {
                                // Byte 2 of each RGBA pixel (blue) goes to offset 0 and byte 0
                                // (red) to offset 2, matching the blue-green-red byte order of a
                                // 24bpp GDI+ bitmap; alpha is dropped.
                                byte r = (byte)Math.Min((data[datai + 2] * 1f), 255);
                                byte g = (byte)Math.Min((data[datai + 1] * 1f), 255);
                                byte b = (byte)Math.Min((data[datai + 0] * 1f), 255);

                                // Stride includes row padding to a multiple of four bytes: a width
                                // of 1021 gives 3063 pixel bytes but a stride of 3064.
                                int pos = (((OpenGL.Height - 1) - i) * bits.Stride) + j * 3;

                                Scan0[pos + 0] = (byte)r;
                                Scan0[pos + 1] = (byte)g;
                                Scan0[pos + 2] = (byte)b;
                                // Advances past all four source bytes, including the unused alpha.
                                datai += 4;
                            }
                        }

                    }

                    // The bits must be unlocked before the bitmap can be saved.
                    screenshot.UnlockBits(bits);


                    // save to a file
                    screenshot.Save(OpenDlgTitle + ".jpg");

                    // The JPEG is written to the working directory under a fixed name, and the zip
                    // entry takes that relative name.
                    zip.AddFile(OpenDlgTitle + ".jpg");
                    lFilenames.Add(OpenDlgTitle + ".jpg");
                }
                finally
                {
                    // Releases the bitmap whether or not saving succeeded.
                    if (screenshot != null) ((IDisposable)screenshot).Dispose();
                }

                // Temporary JPEGs are deleted only after the archive is written, so they still
                // exist when Save reads them.
                zip.Save();

                foreach (String f in lFilenames)
                {
                    System.IO.File.Delete(f);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method visualises
        /// </summary>
        /// <param name="ms">How many milliseconds elapsed for logic</param>
        /// <param name="ms2">How many milliseconds elapsed for real</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state is on top, this card only paints black and returns, leaving a
            // plain background beneath that state.
            if (this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof(GameStateWormScorecard))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            }

            Gl.glColor3f(1, 1, 1);

            // The 833x644 logo is centred by offsetting roughly half its size from the screen
            // centre, then covered by Game.black.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            int x, y, r, c, offset;

            Font DefaultBig = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Team team1 = TeamManager.Instance.TeamList[this.parent.InningStatistics[this.IIdx].Team1];
            Colour semi = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            // Total header width: each team name is followed by a 10 px gap and a 37 px flag, with
            // " VS " in between; Start centres it.
            int size = DefaultBig.MeasureString(TeamManager.Instance.BattingTeam)[0] + 10 + 37 + DefaultBig.MeasureString(" VS ")[0] + DefaultBig.MeasureString(TeamManager.Instance.BowlingTeam)[0] + 10 + 37;

            int Start = OpenGL.Width / 2 - size / 2;

            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, semi);
            Gl.glColor3f(1, 1, 1);

            GameState.DrawOutline(Start, 25, TeamManager.Instance.BattingTeam, Colour.White, DefaultBig);
            Start += DefaultBig.MeasureString(TeamManager.Instance.BattingTeam)[0] + 10;
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation, 0, Start, 5, 37, 24);
            Start += 37;
            Start += 10;


            GameState.DrawOutline(Start, 25, " VS ", Colour.White, DefaultBig);
            Start += DefaultBig.MeasureString(" VS ")[0] + 10;
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation, 0, Start, 5, 37, 24);
            // 47 px is the 37 px flag plus the 10 px gap before the bowling team's name.
            Start += 47;
            GameState.DrawOutline(Start, 25, TeamManager.Instance.BowlingTeam, Colour.White, DefaultBig);

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, semi);
            Gl.glColor3f(1, 1, 1);

            // Same innings bound as in ProcessInput; innings 1 is plotted only when it is above 0.
            int max = this.parent.InningNumber;
            while (max >= this.parent.InningStatistics.Length) max--;
            while (max > 0 && this.parent.InningStatistics[max] == null) max--;
            if (this.parent.IsSplit && this.parent.SplitCount > 0)
            {
                max = 1;
            }

            // ballslot is overs per vertical gridline and overslot the number of columns. For T20
            // with 20 overs, lines fall every 30 balls, at 0, 5, 10, 15 and 20 overs, spread
            // across 4 columns.
            int ballslot = 5, overslot = 5;
            if (this.parent.Mode == GameInstance.GameMode.Beach)
            {
                ballslot = 2;
                overslot = 4;
            }
            else if (this.parent.Mode == GameInstance.GameMode.Test)
            {
                ballslot = 1;
                overslot = this.parent.OldMaximumOvers;
            }
            else if (this.parent.Mode == GameInstance.GameMode.T20)
            {
                ballslot = 5;
                overslot = 4;
            }


            float runsi1_i1 = this.parent.InningStatistics[0].Runs;
            float runsi2_i1 = max > 0 ? this.parent.InningStatistics[1].Runs : 0;
            // Projected total: runs plus run rate times overs left. 120 runs after 15 of 20 overs
            // at 6 an over gives 150; the larger projection tops the y-axis.
            float maxi1 = runsi1_i1 + this.parent.InningStatistics[0].RunRate * (this.parent.OldMaximumOvers - this.parent.InningStatistics[0].Over.Count);
            float maxi2 = max > 0 ? runsi2_i1 + this.parent.InningStatistics[1].RunRate * (this.parent.OldMaximumOvers - this.parent.InningStatistics[1].Over.Count) : runsi2_i1;
            float Max = Math.Max(maxi1, maxi2);
            // The left margin is the width of the top axis label plus 20 px.
            int[] size2 = DefaultBig.MeasureString(((int)Max).ToString());
            float xi1 = size2[0] + 20;
            float xi2 = size2[0] + 20;
            int yi1 = OpenGL.Height - 40;
            int yi2 = OpenGL.Height - 40;
            // Horizontal pixels per ball across the plot width, which leaves 35 px on the right.
            float runsHeightsi1 = (OpenGL.Width - 35 - xi1) / (this.parent.OldMaximumOvers * 6);
            float ballsWidthi1 = (OpenGL.Width - 35 - xi2) / overslot;
            int MAX = 3;
            // Three horizontal divisions share the height, after 113 px are reserved above and
            // below.
            float scaleHeighti1 = (OpenGL.Height - 70 - 43) / MAX;
            // Pixels per run; zero when the innings has no runs, which also suppresses its drawing
            // below.
            float heighti1 = runsi1_i1 == 0 ? 0 : (OpenGL.Height - 70 - 43) / Max;
            float heighti2 = runsi2_i1 == 0 ? 0 : (OpenGL.Height - 70 - 43) / Max;

            // Runs per division for the axis labels; Max 150 gives 50, labelled 0, 50, 100, 150. A
            // step below 1 is forced to 2.
            float scale = Max / MAX;
            if (scale < 1) scale = 2;

            // xf and yf are the right and top edges of the grid.
            int xf = (int)(xi1 + ballsWidthi1 * overslot);
            int yf = (int)yi1 - (int)(MAX * scaleHeighti1);

            // r counts balls; a vertical line is drawn every ballslot*6 balls.
            for (r = 0; r <= this.parent.OldMaximumOvers * 6; r++)
            {
                if (r % (ballslot * 6) == 0)
                {
                    offset = (int)xi1 + (int)((r / (ballslot * 6)) * ballsWidthi1);
                    OpenGL.DrawLine(offset, yi1, offset, yf, Colour.White);
                }
            }
            OpenGL.DrawLine(xf, yi1, xf, yf, Colour.White);
            int mul;
            // MAX+1 horizontal lines, from the baseline up to yf.
            for (r = 0; r <= MAX; r++)
            {
                mul = (int)(OpenGL.Height - 40 - (scaleHeighti1 * r));
                OpenGL.DrawLine((int)xi1, mul, xf, mul, Colour.White);
            }



            Gl.glColor4f(1, 1, 1, 1);
            float tmpHi1, tmpHi2;
            // Innings 0 is drawn in IndianRed and innings 1 in YellowGreen. Each ball adds a
            // segment one ball wide, from the previous end height to the score Worm[r] scaled by
            // pixels per run.
            for (r = 0; r <= this.parent.OldMaximumOvers * 6; r++)
            {
                if (runsi1_i1 > 0 && r < this.parent.InningStatistics[0].Worm.Count)
                {
                    tmpHi1 = this.parent.InningStatistics[0].Worm[r] * heighti1;
                    Gl.glColor3f(0, 1, 0);
                    Gl.glLineWidth(5);
                    OpenGL.DrawLine((int)xi1, yi1, (int)(xi1 + runsHeightsi1), OpenGL.Height - 40 - (int)tmpHi1, Colour.IndianRed);
                    Gl.glLineWidth(1);
                    // x advances only from the second ball on, so the first two segments share a
                    // starting x.
                    if (r > 0) xi1 += runsHeightsi1;
                    yi1 = OpenGL.Height - 40 - (int)tmpHi1;
                }
                if (runsi2_i1 > 0 && r < this.parent.InningStatistics[1].Worm.Count)
                {
                    tmpHi2 = this.parent.InningStatistics[1].Worm[r] * heighti2;
                    Gl.glColor3f(1, 0, 0);
                    Gl.glLineWidth(5);
                    OpenGL.DrawLine((int)xi2, yi2, (int)(xi2 + runsHeightsi1), OpenGL.Height - 40 - (int)tmpHi2, Colour.YellowGreen);
                    Gl.glLineWidth(1);
                    if (r > 0) xi2 += runsHeightsi1;
                    yi2 = OpenGL.Height - 40 - (int)tmpHi2;
                }
            }
            // x is reset so the marker pass retraces the same points.
            xi1 = size2[0] + 20;
            xi2 = size2[0] + 20;
            Gl.glEnable(Gl.GL_POINT_SMOOTH);
            // d holds the nearest marker distance found so far, shared by both innings so the
            // closest marker overall sets the tooltip text.
            float d = Single.MaxValue;
            string display = "";
            // Running wicket totals per innings, used to number the markers.
            int iavoface = 0;
            int iavoface2 = 0;
            // Marks WormWicket entries already placed, so a wicket score is drawn once even when
            // the worm stays at that score for several balls; the arrays exist only when the
            // innings has wickets.
            bool[] consumed = null, consumed2 = null;

            if (this.parent.InningStatistics[0] != null && this.parent.InningStatistics[0].WormWicket.Count > 0)
            {
                consumed = new bool[this.parent.InningStatistics[0].WormWicket.Count];
            }
            if (this.parent.InningStatistics[1] != null && this.parent.InningStatistics[1].WormWicket.Count > 0)
            {
                consumed2 = new bool[this.parent.InningStatistics[1].WormWicket.Count];
            }

            for (r = 0; r <= this.parent.OldMaximumOvers * 6; r++)
            {
                if (runsi1_i1 > 0 && r < this.parent.InningStatistics[0].Worm.Count)
                {
                    tmpHi1 = this.parent.InningStatistics[0].Worm[r] * heighti1;
                    if (r > 0) xi1 += runsHeightsi1;
                    yi1 = OpenGL.Height - 40 - (int)tmpHi1;
                    c = 0;
                    offset = iavoface;
                    if (this.parent.InningStatistics[0].WormWicket.Count > 0)
                    {

                        // c counts the unplaced wickets that fell at this ball's score; offset
                        // keeps the total from before this ball.
                        for (x = 0; x < this.parent.InningStatistics[0].WormWicket.Count; x++)
                        {
                            if (this.parent.InningStatistics[0].WormWicket[x] == this.parent.InningStatistics[0].Worm[r] && !consumed[x])
                            {
                                consumed[x] = true;
                                c++;
                            }

                        }
                    }
                    iavoface += c;
                    if (c > 0)
                    {
                        Gl.glColor3f(1, 1, 0);
                        // Stacks c points 9 px apart, centred on the worm; c = 2 gives y = yi1 - 8
                        // (17/2 in integer division), with points at yi1 - 8 and yi1 + 1.
                        y = yi1 - ((((c - 1) * 9) + 8) / 2);


                        Gl.glPointSize(8);
                        Gl.glBegin(Gl.GL_POINTS);
                        for (x = 0; x < c; x++)
                        {
                            Gl.glVertex2f((int)xi1, (int)(y + x * 9));
                            float tx = SDL.MouseX - xi1;
                            float ty = SDL.MouseY - (y + x * 9);
                            float dx = (float)Math.Sqrt(tx * tx + ty * ty);
                            // A point counts as hovered only within 4 px of the mouse and nearer
                            // than any earlier one.
                            if (dx < d && dx < 4)
                            {
                                d = dx;
                                // Text is team, score and wicket number; with offset 3 and c = 2,
                                // the first point reads 5 and the second 4.
                                display = this.parent.InningStatistics[0].Team1 + " " + this.parent.InningStatistics[0].Worm[r] + " / " + (offset + (c - x));
                            }
                        }
                        Gl.glEnd();
                    }
                }
                // Innings 1 repeats the same marker logic with its own running total and consumed
                // array.
                if (runsi2_i1 > 0 && r < this.parent.InningStatistics[1].Worm.Count)
                {
                    tmpHi2 = this.parent.InningStatistics[1].Worm[r] * heighti2;
                    if (r > 0) xi2 += runsHeightsi1;
                    yi2 = OpenGL.Height - 40 - (int)tmpHi2;
                    c = 0;
                    offset = iavoface2;
                    if (this.parent.InningStatistics[1].WormWicket.Count > 0)
                    {
                        for (x = 0; x < this.parent.InningStatistics[1].WormWicket.Count; x++)
                        {
                            if (this.parent.InningStatistics[1].WormWicket[x] == this.parent.InningStatistics[1].Worm[r] && !consumed2[x])
                            {
                                consumed2[x] = true;
                                c++;
                            }
                        }
                    }
                    iavoface2 += c;
                    if (c > 0)
                    {
                        Gl.glColor3f(1, 1, 0);
                        y = yi2 - ((((c - 1) * 9) + 8) / 2);


                        Gl.glPointSize(8);
                        Gl.glBegin(Gl.GL_POINTS);
                        for (x = 0; x < c; x++)
                        {
                            Gl.glVertex2f((int)xi2, (int)(y + x * 9));
                            float tx = SDL.MouseX - xi2;
                            float ty = SDL.MouseY - (y + x * 9);
                            float dx = (float)Math.Sqrt(tx * tx + ty * ty);
                            if (dx < d && dx < 4)
                            {
                                d = dx;
                                display = this.parent.InningStatistics[1].Team1 + " " + this.parent.InningStatistics[1].Worm[r] + " / " + (offset + (c - x));
                            }
                        }


                        Gl.glEnd();
                    }
                }
            }
            Gl.glDisable(Gl.GL_POINT_SMOOTH);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 0, 1);

            xi1 = size2[0] + 20;
            yi1 = OpenGL.Height - 40;
            // The tooltip is centred on the mouse, then shifted left if its box would pass the
            // right screen edge.
            if (display.Length > 0)
            {
                size2 = DefaultBig.MeasureString(display);
                int px = SDL.MouseX - (size2[0] / 2) - 5;
                if (px + size2[0] + 10 > OpenGL.Width - 1) px = OpenGL.Width - 1 - size2[0] - 10;
                GameStateMenu.DrawButton4(px, SDL.MouseY - size2[1] / 2 - size2[1] / 2 - 2, px + 10, SDL.MouseY - size2[1] / 2 + 2);
                GameState.DrawOutline(px + 5, SDL.MouseY - size2[1] / 2 + 2, display, Colour.White, DefaultBig);
            }
            // Dots mark each vertical gridline on the baseline.
            for (r = 0; r <= this.parent.OldMaximumOvers * 6; r++)
            {
                if (r % (ballslot * 6) == 0)
                {
                    offset = (int)xi1 + (int)((r / (ballslot * 6)) * ballsWidthi1);
                    Gl.glPointSize(6);
                    Gl.glBegin(Gl.GL_POINTS);
                    Gl.glVertex2i(offset, yi1);
                    Gl.glEnd();

                }
            }

            for (r = 0; r <= MAX; r++)
            {
                mul = (int)(OpenGL.Height - 40 - (scaleHeighti1 * r));
                // size2 still holds the last measured string, the tooltip if one was shown, so its
                // height sets the label offset; labels read scale times r.
                GameState.DrawOutline(10, (int)(OpenGL.Height - 40 - (scaleHeighti1 * r)) + size2[1] / 2, ((int)(scale * r)).ToString(), Colour.Yellow, DefaultBig);
                Gl.glColor3f(1, 1, 0);
                Gl.glPointSize(6);
                Gl.glBegin(Gl.GL_POINTS);
                Gl.glVertex2i((int)xi1, mul);
                Gl.glEnd();
            }
            // Labels under each vertical gridline show overs (r/6), centred on the line; for T20
            // they read 0, 5, 10, 15, 20.
            for (r = 0; r <= this.parent.OldMaximumOvers * 6; r++)
            {
                if (r % (ballslot * 6) == 0)
                {
                    int[] size3 = DefaultBig.MeasureString((r / 6).ToString());

                    GameState.DrawOutline((int)xi1 + (int)((r / (ballslot * 6)) * ballsWidthi1) - size3[0] / 2, OpenGL.Height - 20, (r / 6).ToString(), Colour.Yellow, DefaultBig);
                }
            }

            Gl.glColor3f(1, 1, 1);

            for (r = 0; r < this.Option.Count; r++)
            {
                this.Option[r].Draw(this.Idx, ms);
            }



            Gl.glColor3f(1, 1, 1);
            // Extract passes ms 10, so the cursor is left out of exported frames.
            if (ms < 10)
            {
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            }
            // So as to not have any screen transition stuffing up our black background going the other way
            if (ms < 10 && this.faded != false)
            {
                this.faded = false;
                // Start GameState: modal render

                this.ModalRenderFadeIn(120);
            }
        }
    }
}
