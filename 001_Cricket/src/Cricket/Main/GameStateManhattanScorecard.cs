/*
 * Draws a bar chart of runs per over for one innings, with previous and next buttons to step
 * between the innings played so far, and can save one such chart image per innings into a zip.
 * ProcessInput picks the innings shown in iIdx and rebuilds the two buttons through CreateMenu.
 * ProcessVisual reads iIdx to draw the chart. Extract reuses ProcessVisual by setting iIdx for
 * each innings and reading back the framebuffer. The last valid innings index is computed in the
 * same way in CreateMenu, ProcessInput and ProcessVisual, so a change to that rule must be made in
 * all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp;
using Resources;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateManhattanScorecard : GameStateMenu
    {
        #region Variables

        /// <summary>
        /// Index into option of the button under the mouse, or -1 when none is; ProcessInput sets
        /// it and ProcessVisual passes it to each option's Draw.
        /// </summary>
        int idx = -1;
        /// <summary>
        /// True until the first ProcessInput call, which then starts the view on the latest innings
        /// and builds the buttons once.
        /// </summary>
        bool modal;
        /// <summary>
        /// Index into parent.InningStatistics of the innings being drawn; kept between 0 and the
        /// last valid innings.
        /// </summary>
        int iIdx = -1;

        List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Cleared by the first ProcessVisual call that draws the cursor, so the fade-in runs only
        /// once.
        /// </summary>
        public bool faded = true;

        #endregion

        #region Constructors

        public GameStateManhattanScorecard()
        {
            modal = true;
        }

        #endregion

        #region Methods

        private void CreateMenu()
        {
            // Last valid innings: start at the current innings number, step down until it fits
            // inside the statistics array, then step past null entries, stopping at 0. In split
            // mode with a nonzero split count it is forced to 1.
            int maxInning = parent.InningNumber;
            while (maxInning >= parent.InningStatistics.Length) maxInning--;
            while (maxInning > 0 && parent.InningStatistics[maxInning] == null) maxInning--;

            if (parent.IsSplit && parent.SplitCount > 0) maxInning = 1;

            option = new List<MenuOption>();

            // The button at index 0 steps back one innings and the one at index 1 steps forward;
            // ProcessInput relies on these positions. The boolean argument is true when iIdx is
            // already at the first or at the last innings.
            option.Add(new MenuOptionImage(155, 2, 185, 32, 0, iIdx == 0, 
                "gui",
                "gui",
                "prev"));

            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, iIdx == maxInning,
                "gui",
                "gui",
                "next"));
        }

        /// <summary>
        /// Renders every innings that has statistics, up to the current innings number, and packs
        /// the JPEG images into a zip named after the batting and bowling teams and the given time.
        /// An exception at any step ends the export without reporting it. Afterwards iIdx is left
        /// on the last innings that was exported.
        /// </summary>
        public void Extract(DateTime now)
        {
            try
            {
                String path = Game.APPFOLDER;
                // Slashes and colons from the date text are replaced with '-' and '.' so the
                // timestamp can be used in a file name.
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(path + (@"\reports\" + Cricket.Main.GameObject.TeamManager.Instance.BattingTeam + " vs " + Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip").Replace('/', '-').Replace(':', '.'));

                String s = "manhattan";
                List<String> files = new List<String>();

                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (i < parent.InningStatistics.Length && parent.InningStatistics[i] != null)
                    {
                        iIdx = i;
                        String se = iIdx.ToString();
                        String filename = s + "-" + se;

                        // Passing 10 as ms draws the chart but skips the cursor and the fade-in,
                        // because both need ms below 10.
                        this.ProcessVisual(10.0f, 1.0f);
                        // A pack alignment of 1 keeps the RGBA rows tightly packed, so the buffer
                        // is exactly Width * Height * 4 bytes.
                        Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
                        byte[] data = new byte[OpenGL.Width * OpenGL.Height * 4];
                        Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data);
                        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                        {
                            System.Drawing.Imaging.BitmapData TargetBitmap =
                               bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
                            unsafe
                            {
                                byte* TargetBitmapScan0 = (byte*)TargetBitmap.Scan0.ToPointer();
                                int TargetBitmapPos = 0;
                                // glReadPixels returns the bottom row first, so row y is written
                                // to bitmap row Height - 1 - y to turn the image upright.
                                for (int y = 0; y < OpenGL.Height; y++)
                                {
                                    for (int x = 0; x < OpenGL.Width; x++)
                                    {
                                        // Source offsets +2, +1 and +0 take the blue, green and
                                        // red bytes of each RGBA pixel, and writing them in that
                                        // order gives the blue-green-red layout of a 24-bit GDI+
                                        // bitmap. The fourth, alpha byte is skipped by the step of
                                        // 4.
                                        Byte r = (Byte)Math.Min(data[TargetBitmapPos + 2] * 1.0f, 255);
                                        Byte g = (Byte)Math.Min(data[TargetBitmapPos + 1] * 1.0f, 255);
                                        Byte b = (Byte)Math.Min(data[TargetBitmapPos + 0] * 1.0f, 255);

                                        // The destination uses Stride rather than Width * 3,
                                        // because GDI+ rows can be padded.
                                        int idx = ((OpenGL.Height - 1) - y) * TargetBitmap.Stride + x * 3;
                                        TargetBitmapScan0[idx + 0] = r;
                                        TargetBitmapScan0[idx + 1] = g;
                                        TargetBitmapScan0[idx + 2] = b;

                                        TargetBitmapPos += 4;
                                    }
                                }
                            }
                            bitmap.UnlockBits(TargetBitmap);
                            // The image is saved under a relative name, so it lands in the current
                            // working directory. It is deleted only after the zip has been saved.
                            bitmap.Save(filename + ".jpg");
                        }

                        zip.AddFile(filename + ".jpg");
                        files.Add(filename + ".jpg");
                    }
                }

                zip.Save();

                foreach (String file in files)
                    System.IO.File.Delete(file);
            }
            catch (Exception)
            {
            }
        }

        public override void ProcessInput(float ms)
        {
            int maxInning = parent.InningNumber;
            while (maxInning >= parent.InningStatistics.Length) maxInning--;
            while (maxInning > 0 && parent.InningStatistics[maxInning] == null) maxInning--;

            if (parent.IsSplit && parent.SplitCount > 0) maxInning = 1;

            if (modal)
            {
                // On the first call the view opens on the most recent valid innings.
                iIdx = maxInning;
                this.CreateMenu();
                modal = false;
            }

            idx = -1;
            // Only the first option under the mouse counts.
            for (int i = 0; i < option.Count; i++)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = i;
                    break;
                }

            if (SDL.LeftButton && idx != -1)
            {
                while (SDL.LeftButton) SDL.Update();

                switch (idx)
                {
                    case 0: if (iIdx > 0) { iIdx--; this.CreateMenu(); } break;
                    case 1: if (iIdx < maxInning) { iIdx++; this.CreateMenu(); } break;
                }
            }

            // Any key, or a click that misses both buttons, closes the scorecard. Clicks on a
            // button leave idx at 0 or 1, so they never reach this branch.
            if (SDL.KeyPressed || (SDL.MouseClicked && idx == -1)) 
            {
                while (SDL.KeyPressed || SDL.MouseDown) SDL.Update();

                this.ModalRenderFadeOut(120);

                GameState[] gameStates = parent.State.ToArray();

                bool found = false;
                for (int i = 0; i < gameStates.Length; i++)
                    if (gameStates[i].GetType() == typeof(GameStateEndOfMatch) || 
                        gameStates[i].GetType() == typeof(GameStateMatchState))
                    {
                        found = true;
                    }

                // This class itself derives from GameStateMenu, so an instance of it on the stack
                // also sets menuFound.
                bool menuFound = false;
                for (int i = 0; i < gameStates.Length; i++)
                    if (gameStates[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                    {
                        menuFound = true;
                    }

                // The scorecard pops back when the stack holds an end-of-match or match-state
                // screen, or when it holds more than two states including a menu. Otherwise it
                // replaces itself with a new bowler-selection state.
                if ((gameStates.Length > 2 && menuFound != false) || found)
                {
                    //Return to main pitch view
                    parent.RemoveState();
                }
                else
                {
                    //when the scorecard is the first state, the stack is empty, 
                    //and the GameStateChooseBowler must load from scratch            
                    SwitchState(true, new GameStateChooseBowler());
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state is on top of the stack, only the loader is drawn.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != 
                typeof(GameStateManhattanScorecard))
            {
                Game.UpdateLoader(ms, true, 500, true);
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White,
                                Colour.White, Colour.White);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                SpritesheetManager.Instance.GetSpriteSheet(
                    "logo").BlitSpriteScale2D(
                    "logo", "base",
                    0,
                    (OpenGL.Width / 2) - 416,
                    (OpenGL.Height / 2) - 322,
                    833, 644);

                OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

                Font font = FontManager.Instance.GetFont(
                    ".\\textures\\font_default.png");

                var gi = parent.InningStatistics[iIdx];
                GameObject.Team team = GameObject.TeamManager.Instance.TeamList[gi.Team1];

                Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
                
                OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, c);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                DrawOutline(200, 25, gi.Team1, Colour.White, font);
                
                SpritesheetManager.Instance.GetSpriteSheet(
                    "flags").BlitSpriteScale2D(
                    "flags", team.Animation, 0,
                        OpenGL.Width - 195 - 37,
                        5.0f,
                        37.0f, 24.0f);

                OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, c);

                // Everything in the chart is shifted 10 pixels right; the matching translate of
                // -10 near the end undoes it before the buttons are drawn.
                Gl.glTranslated(10, 0, 0);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                List<int> scores = new List<int>();

                int prev = 0;
                int runTotal = 0;

                int ocnt = 0;
                // Worm holds running totals, one per ball. Every sixth entry closes an over, whose
                // runs are its total minus the previous over's total. For example, totals
                // 1,1,5,5,5,6,6,10 give over scores 6 and then 10-6 = 4 for the partial over.
                for (int i = 0; i < gi.Worm.Count; i++)
                {
                    runTotal = gi.Worm[i];

                    ocnt++;
                    if (ocnt == 6)
                    {
                        ocnt = 0;
                        scores.Add(runTotal - prev);
                        prev = runTotal;
                        runTotal = 0;
                    }
                }

                //Odd number of bowls?
                if (runTotal > 0) scores.Add(runTotal - prev);

                int max = 0;
                for (int i = 0; i < scores.Count; i++)
                    if (scores[i] > max) max = scores[i];

                //Max Limit
                if (max == 0) 
                    max = 6;

                for (; max % 5 != 0; max++) ;

                // labelStepX sets how many overs lie between vertical lines and x labels.
                // labelStepY is the number of horizontal bands.
                int labelStepX = 5, labelStepY = 5;
                if (parent.Mode == GameInstance.GameMode.Beach)
                {
                    labelStepX = 2;
                    labelStepY = 4;
                }
                else if (parent.Mode == GameInstance.GameMode.OneDay)
                {
                    labelStepX = 1;
                    labelStepY = parent.OldMaximumOvers;
                }

                // The plot spans Width - 70 pixels across OldMaximumOvers overs and Height - 113
                // pixels across max runs. For example, with a height of 768, max 15 and 5 bands,
                // each run is about 43.7 pixels, each band 131 pixels and each y label steps 3
                // runs: 0, 3, 6 … 15.
                float incrementX = (float)(OpenGL.Width - 70) / (float)parent.OldMaximumOvers;
                int val = max;
                float incrementY = val > 0 ? (float)(OpenGL.Height - 70 - 43) / (float)val : 0.0f;
                int val2 = labelStepY;
                float incrementLY = val > 0 ? (float)(OpenGL.Height - 70 - 43) / (float)val2 : 0.0f;
                float incrementLYV = val2 > 0 ? (float)max / (float)val2 : 2.0f;

                int[] size = font.MeasureString(val2.ToString());

                // The left margin is the measured width of the text of val2 plus 20 pixels.
                int marg = size[0] + 20;


                // yp is the baseline, 40 pixels above the bottom edge, and bars grow upward from
                // it.
                int yp = OpenGL.Height - 40;
                for (int j = 0; j <= val2; j++)
                    OpenGL.DrawLine(marg, yp - (int)(j * incrementLY), (int)(marg + parent.OldMaximumOvers * incrementX),
                            yp - (int)(j * incrementLY), Colour.White);

                for (int j = 0; j <= parent.OldMaximumOvers; j++)
                    if (j % labelStepX == 0)
                        OpenGL.DrawLine(marg + (int)(j * incrementX), yp,
                            marg + (int)(j * incrementX), yp - (int)(max * incrementY), Colour.White);

                Gl.glDisable(Gl.GL_BLEND);

                Gl.glColor4f(1.0f, 1.0f, 0.0f, 1.0f);
                for (int j = 0; j <= val2; j++)
                    DrawOutline(10, (int)(OpenGL.Height - 40 - incrementLY * j), ((int)(incrementLYV * j)).ToString(), Colour.Yellow, font);

                for (int j = 0; j <= parent.OldMaximumOvers; j++)
                    if (j % labelStepX == 0)
                    {
                        int[] sz = font.MeasureString(j.ToString());
                        DrawOutline(marg + (int)(j * incrementX) - sz[0] / 2, OpenGL.Height - 20, j.ToString(), Colour.Yellow, font);
                    }

                Colour wormColour = null;
                for (int i = 0; i <= parent.OldMaximumOvers; i++)
                {
                    // The first innings uses indian red and later innings use yellow-green. An
                    // over inside a slog range switches to blue.
                    if (iIdx == 0)
                        wormColour = Colour.IndianRed;
                    else
                        wormColour = Colour.YellowGreen;

                    //Super over has no slog overs?
                    int maxInning = parent.InningNumber;
                    while (maxInning >= parent.InningStatistics.Length) maxInning--;
                    while (maxInning > 0 && parent.InningStatistics[maxInning] == null) maxInning--;

                    if (parent.IsSplit && parent.SplitCount > 0) maxInning = 1;

                    if (parent.InningStatistics[maxInning].Slog != null && parent.InningStatistics[iIdx].Slog != null)
                    {
                        // Slog entries from index 1 onward are [start, end) over ranges. For
                        // example, [15, 20] colours overs 15 to 19. The check runs only when both
                        // this innings and the last valid innings have Slog lists.
                        for (int j = 1; j < parent.InningStatistics[iIdx].Slog.Count; j++)
                            if (i >= parent.InningStatistics[iIdx].Slog[j][0] && i < parent.InningStatistics[iIdx].Slog[j][1])
                            {
                                wormColour = new Colour(0.0f, 0.5f, 1.0f, 1.0f);
                                break;
                            }
                    }

                    // Overs with no score, or beyond the computed scores, get no bar. A bar spans
                    // from one pixel right of its over's gridline to the next one.
                    if (i < scores.Count && scores[i] > 0)
                        OpenGL.DrawBox(marg + (int)(i * incrementX) + 1, yp - 1, marg + (int)((i + 1) * incrementX), yp - (int)(scores[i] * incrementY),
                            wormColour, wormColour, wormColour, wormColour);
                }

                //Axis
                Gl.glColor4f(1.0f, 1.0f, 0.0f, 1.0f);
                // Yellow points mark each horizontal band on the y axis and each labelled over on
                // the x axis.
                for (int i = 0; i <= val2; i++)
                {
                    Gl.glPointSize(6.0f);
                    Gl.glBegin(Gl.GL_POINTS);
                    Gl.glVertex2i(marg, yp - (int)(i * incrementLY));
                    Gl.glEnd();
                }

                for (int i = 0; i <= parent.OldMaximumOvers; i++)
                    if (i % labelStepX == 0)
                    {
                        Gl.glPointSize(6.0f);
                        Gl.glBegin(Gl.GL_POINTS);
                        Gl.glVertex2i(marg + (int)(i * incrementX), yp);
                        Gl.glEnd();
                    }
                Gl.glDisable(Gl.GL_BLEND);
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
                Gl.glTranslated(-10, 0, 0);

                for (int i = 0; i < option.Count; i++)
                    option[i].Draw(idx, ms);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                // The cursor and the one-time fade-in are drawn only when ms is below 10, which
                // leaves them out of the images Extract captures.
                if (ms < 10.0f)
                    SpritesheetManager.Instance.GetSpriteSheet(
                        "gui").BlitSprite2D(
                        "gui", "cursor",
                        0, SDL.MouseX, SDL.MouseY);

                if (ms < 10.0f && faded)
                {
                    this.faded = false;
                    this.ModalRenderFadeIn(120);
                }
            }
        }

        #endregion
    }
}
