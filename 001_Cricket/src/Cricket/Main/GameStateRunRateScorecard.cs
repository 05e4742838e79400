/*
 * Shows a run-rate graph for one innings at a time and can export every innings' graph as an image
 * inside a zip report. On its first call ProcessInput builds rr, a per-over run rate for each
 * innings with statistics, and starts on the latest innings; the prev and next arrows change iIdx
 * and rebuild the arrows. ProcessVisual scales and draws the graph from rr[iIdx] and the parent's
 * match settings. Extract reuses ProcessVisual to render each innings in turn, reads the frame
 * back from OpenGL and writes it into a 24-bit bitmap. Any key, or a click away from the arrows,
 * leaves either by popping this state or by moving to bowler selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Input;
using Resources.Sprites;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Font = Resources.Fonts.Font;
using Utility.Graphics;
using Tao.OpenGl;
using Ionic.Zip;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace Cricket.Main
{
    public class GameStateRunRateScorecard : GameStateMenu
    {
        /// <summary>
        /// Position in option of the hovered arrow: 0 is prev, 1 is next, -1 is none.
        /// </summary>
        int idx = -1;
        /// <summary>
        /// The innings being shown; the arrow handlers keep it between 0 and the last innings that
        /// has statistics.
        /// </summary>
        int iIdx = -1;

        /// <summary>
        /// One list per innings; element j is the run rate after over j+1.
        /// </summary>
        List<List<float>> rr = new List<List<float>>();
        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Starts true so the first frame drawn with ms below 10 fades the screen in; cleared after
        /// the fade starts.
        /// </summary>
        public bool faded = true;

        public GameStateRunRateScorecard()
        {
            ao = true;
        }

        /// <summary>
        /// The zip is named after the batting and bowling teams and the given time, with '/' turned
        /// to '-' and ':' to '.' so a time such as 12:30 becomes 12.30. Any exception is caught and
        /// discarded. iIdx and rr are left at the last innings exported.
        /// </summary>
        public unsafe void Extract(DateTime now)
        {
            try
            {
                var zip = new ZipFile(Game.APPFOLDER + (@"\reports\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip").Replace('/', '-').Replace(':', '.'));
                String name = @"runrate";

                List<String> paths = new List<String>();

                // Uses the same loop bound and null skip as ProcessInput, so innings without
                // statistics produce no image.
                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (i >= parent.InningStatistics.Length || parent.InningStatistics[i] == null)
                        continue;

                    iIdx = i;
                    // rr is rebuilt on each pass; only rr[iIdx] is drawn.
                    rr = new List<List<float>>();

                    for (int m = 0; m <= parent.InningNumber; m++)
                    {
                        if (m >= parent.InningStatistics.Length || parent.InningStatistics[m] == null)
                            continue;

                        rr.Add(new List<float>());

                        for (int j = 0; j < parent.InningStatistics[m].Over.Count; j++)
                        {
                            // The first value GetProgress returns for over j+1 is divided by j+1;
                            // a value of 24 at over 3 gives 8.0.
                            rr[m].Add((float)parent.InningStatistics[m].GetProgress(j + 1, 0)[0] / (float)(j + 1));
                        }
                    }

                    String index = iIdx + "";

                    String path = name + "-" + index;

                    // An ms of 10 fails the ms < 10 tests in ProcessVisual, so the cursor and the
                    // fade-in are left out of the captured frame.
                    ProcessVisual(10f, 1);

                    Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

                    // Four bytes per pixel, matching the GL_RGBA and GL_UNSIGNED_BYTE read below.
                    byte[] bytes = new byte[OpenGL.Width * OpenGL.Height * 4];
                    Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, bytes);

                    using (Bitmap bmp = new Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);

                        byte* ptr = (byte*)(void*)data.Scan0;

                        int j = 0;

                        // Rescale to 24 bit depth
                        for (int r = 0; r < OpenGL.Height; r++)
                        {
                            // OpenGL rows run bottom-up and bitmap rows run top-down, so row r
                            // goes to bitmap row Height-1-r; at 800x600, the pixel at c=2, r=0
                            // reads bytes 8 to 11 and writes at 599*Stride+6.
                            for (int c = 0; c < OpenGL.Width; c++)
                            {
                                // Bytes j+2, j+1 and j go to bitmap bytes 0, 1 and 2;
                                // Format24bppRgb stores blue, green, red in memory, so this
                                // reorders RGBA into that layout, and byte j+3 is dropped.
                                byte alpha = (byte)(bytes[j + 2] * 1.0f);
                                byte red = (byte)(bytes[j + 1] * 1.0f);
                                byte green = (byte)(bytes[j + 0] * 1.0f);

                                int stride = (OpenGL.Height - 1 - r) * data.Stride + c * 3;

                                ptr[stride] = (byte)Math.Min((int)alpha, 255);
                                ptr[stride + 1] = (byte)Math.Min((int)red, 255);
                                ptr[stride + 2] = (byte)Math.Min((int)green, 255);

                                j += 4;
                            }
                        }

                        bmp.UnlockBits(data);

                        // Each image is written to a relative path, added to the zip, and deleted
                        // once the zip has been saved.
                        bmp.Save(path + ".jpg");

                        zip.AddFile(path + ".jpg");
                        paths.Add(path + ".jpg");
                    }
                }

                zip.Save();

                foreach (String str in paths)
                    File.Delete(str);
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// max is InningNumber lowered to fit the InningStatistics array, then lowered past null
        /// entries down to 0; split matches with SplitCount above zero force it to 1. For example,
        /// InningNumber 3 with an array of length 2 gives 1, and if entry 1 is null, 0.
        /// </summary>
        private void CreateMenu()
        {
            int max = parent.InningNumber;
            while (max >= parent.InningStatistics.Length) max--;
            while (max > 0 && parent.InningStatistics[max] == null) max -= 1;
            if (parent.IsSplit && parent.SplitCount > 0) max = 1;

            option = new List<MenuOption>();

            // The prev arrow is flagged on the first innings and the next arrow on the last.
            option.Add(new MenuOptionImage(155, 2, 155 + 30, 32, 0, iIdx == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, iIdx == max, "gui", "gui", "next"));
        }

        public override void ProcessInput(float ms)
        {
            int max = parent.InningNumber;
            while (max >= parent.InningStatistics.Length) max--;
            while (max > 0 && parent.InningStatistics[max] == null) max -= 1;
            if (parent.IsSplit && parent.SplitCount > 0) max = 1;

            if (ao)
            {
                // Start on the latest innings.
                iIdx = max;
                CreateMenu();
                ao = false;

                rr = new List<List<float>>();

                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (i >= parent.InningStatistics.Length || parent.InningStatistics[i] == null)
                        continue;

                    rr.Add(new List<float>());

                    for (int j = 0; j < parent.InningStatistics[i].Over.Count; j++)
                    {
                        rr[i].Add((float)parent.InningStatistics[i].GetProgress(j + 1, 0)[0] / (float)(j + 1));
                    }
                }
            }

            idx = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = i;
                    break;
                }
            }

            #region Mouse Input
            if (SDL.LeftButton && idx != -1)
            {
                while (SDL.LeftButton)
                    SDL.Update();

                switch (idx)
                {
                    case 0:
                        #region Previous score card
                        if (iIdx > 0)
                        {
                            iIdx--;
                            CreateMenu();
                        }
                        #endregion

                        break;
                    case 1:
                        #region Next Score Card
                        if (iIdx < max)
                        {
                            iIdx++;
                            CreateMenu();
                        }
                        #endregion
                        break;
                }
            }
            #endregion

            // Any key, or a click away from both arrows, leaves after the input is released and a
            // half-second fade.
            if (SDL.KeyPressed || (SDL.MouseClicked && idx == -1))
            {
                while (SDL.KeyPressed || SDL.MouseDown)
                    SDL.Update();

                ModalRenderFadeOut(OpenGL.FPS / 2f);

                GameState[] states = parent.State.ToArray();

                bool STATE_BYPASS = false;
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i].GetType() == typeof(GameStateEndOfMatch) || states[i].GetType() == typeof(GameStateMatchState))
                    {
                        STATE_BYPASS = true;
                    }
                }

                bool IS_MENU = false;
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                    {
                        IS_MENU = true;
                    }
                }

                // && binds before ||, so this pops when the stack holds more than two states
                // including a GameStateMenu subclass, or whenever an end-of-match or match-state
                // screen is on the stack.
                if (states.Length > 2 && IS_MENU != false || STATE_BYPASS)
                {
                    parent.RemoveState();

                    return;
                }

                // Otherwise play continues with bowler selection.
                SwitchState(true, new GameStateChooseBowler());
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // Once another state is on top, a loader is drawn instead of the graph.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateRunRateScorecard))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1, 1, 1);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 833 / 2, (OpenGL.Height / 2) - 644 / 2, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            // The header shows the selected innings' Team1 name and that team's flag.
            Team team = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];

            Colour cBG = new Colour(13.0f / 255, 80.0f / 255, 98.0f / 255f, 0.6f);
            OpenGL.DrawButton(155 + 35, 0, OpenGL.Width - 190, 35, cBG);
            Gl.glColor3f(1, 1, 1);
            DrawOutline(155 + 35 + 10, 25, parent.InningStatistics[iIdx].Team1, Colour.White, font);
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, cBG);
            Gl.glColor3f(1, 1, 1);

            // The vertical scale is the highest run rate in the shown innings, or 6 if none is
            // above zero.
            float max = 0;

            for (int i = 0; i < rr[iIdx].Count; i++)
            {
                if (rr[iIdx][i] > max)
                    max = rr[iIdx][i];
            }

            if (max == 0) max = 6;

            // wickets is the x-axis label step in overs (5, 2 for Beach, 1 for Test); oW is the
            // number of horizontal gridline gaps (5, 4 for Beach, OldMaximumOvers for Test).
            int wickets = 5;
            int oW = 5;

            if (parent.Mode == GameInstance.GameMode.Beach)
            {
                wickets = 2;
                oW = 4;
            }
            else if (parent.Mode == GameInstance.GameMode.Test)
            {
                wickets = 1;
                oW = parent.OldMaximumOvers;
            }

            int maxWackets = oW;

            int[] textLength = font.MeasureString("00.00");
            int borderLimit = textLength[0] + 20;

            // Pixels per over: with a 1024 pixel wide screen, a 60 pixel label border and 50
            // overs, w = (1024-35-60)/50, about 18.6.
            float w = (float)((OpenGL.Width - 35 - borderLimit) / (float)parent.OldMaximumOvers);
            float mL = max;
            float mH = (mL > 0 ? (OpenGL.Height - 70 - 43) / (float)mL : 0);
            float mW = (mL > 0 ? (float)((OpenGL.Height - 70 - 43) / (float)maxWackets) : 0);
            // mW*oW and mH*max both equal the plot height, so the top gridline lines up with the
            // peak; with max 7.5 and oW 5, the labels read 0.00, 1.50 up to 7.50.
            float sRR = (maxWackets > 0 ? max / maxWackets : 2);

            int yB = OpenGL.Height - 40;
            for (int i = 0; i <= maxWackets; i++)
                OpenGL.DrawLine(borderLimit, yB - (int)(i * mW), (int)(borderLimit + parent.OldMaximumOvers * w), yB - (int)(i * mW), Colour.White);

            for (int i = 0; i <= parent.OldMaximumOvers; i++)
                if (i % wickets == 0)
                    OpenGL.DrawLine(borderLimit + (int)(i * w), yB, borderLimit + (int)(i * w), yB - (int)(max * mH), Colour.White);

            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 0, 1);
            
            for (int i = 0; i <= maxWackets; i++)
                DrawOutline(10, (int)(OpenGL.Height - 40 - mW * i), (sRR * i).ToString("f2"), Colour.Yellow, font);

            for (int i = 0; i <= parent.OldMaximumOvers; i++)
                if (i % wickets == 0)
                {
                    int[] length = font.MeasureString(i.ToString());
                    DrawOutline(borderLimit + (int)(i * w) - length[0] / 2, OpenGL.Height - 20, i.ToString(), Colour.Yellow, font);
                }

            Colour color = null;

            int max2 = parent.InningNumber;
            while (max2 >= parent.InningStatistics.Length) max2--;
            while (max2 > 0 && parent.InningStatistics[max2] == null) max2 -= 1;
            if (parent.IsSplit && parent.SplitCount > 0) max2 = 1;

            int bottom = 0;
            // The first segment starts at over 0's height, so it is drawn flat from the axis to
            // the first point.
            if (rr[iIdx].Count > 0)
                bottom = yB - (int)(rr[iIdx][0] * mH);

            Gl.glLineWidth(5);
            for (int i = 0; i <= parent.OldMaximumOvers; i++)
            {
                #region Select colour of this plot
                // The first innings is drawn in IndianRed and every later innings in YellowGreen.
                if (iIdx == 0)
                {
                    color = Colour.IndianRed;
                }
                else
                {
                    color = Colour.YellowGreen;
                }
                #endregion

                // Over i ends at x = (i+1)*w; zero or negative rates are skipped without moving
                // bottom, so the next segment joins from the last drawn point.
                if (i >= rr[iIdx].Count || rr[iIdx][i] <= 0) continue;

                OpenGL.DrawLine(borderLimit + (int)(i * w), bottom, borderLimit + (int)((i + 1) * w), yB - (int)(rr[iIdx][i] * mH), color);

                bottom = yB - (int)(rr[iIdx][i] * mH);
            }
            Gl.glLineWidth(1);

            Gl.glColor4f(1, 1, 0, 1);
            for (int i = 0; i <= maxWackets; i++)
            {
                Gl.glPointSize(6);
                Gl.glBegin(Gl.GL_POINTS);
                Gl.glVertex2i(borderLimit, yB - (int)(mW * i));
                Gl.glEnd();
            }

            for (int i = 0; i <= parent.OldMaximumOvers; i++)
                if (i % wickets == 0)
                {
                    Gl.glPointSize(6);
                    Gl.glBegin(Gl.GL_POINTS);
                    Gl.glVertex2i(borderLimit + (int)(i * w), yB);
                    Gl.glEnd();
                }

            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(idx, ms);
            }

            Gl.glColor3f(1, 1, 1);
            // The cursor and fade-in appear only when ms is below 10, which keeps them out of
            // Extract's snapshots.
            if (ms < 10) SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (ms < 10 && faded)
            {
                faded = false;
                ModalRenderFadeIn(OpenGL.FPS / 2f);
            }
        }
    }
}
