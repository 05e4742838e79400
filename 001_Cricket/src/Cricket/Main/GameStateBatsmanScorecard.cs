/*
 * Draws a batting scorecard for one innings at a time. Each batter in batting order gets a row
 * with how-out text, runs, balls, fours, sixes and strike rate, and a footer shows overs, score
 * and extras. ProcessVisual draws from parent.InningStatistics[iIdx]. The first ProcessInput pass
 * sets iIdx to the latest non-null innings and CreateMenu builds two arrow options that step iIdx
 * between innings. Show runs its own loop that ends on a click, key or five seconds, while
 * ProcessInput can close the scorecard and hand over to GameStateChooseBowler. Extract draws every
 * stored innings, reads each frame back and packs the images into a zip archive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Graphics;
using Utility.Input;
using Tao.Sdl;
using Tao.OpenGl;
using System.IO;
using Ionic.Zip;
using Resources.Sprites;
using GameEngine.Resources.Sound;
using Cricket.Main.GameObject;
using Resources.Fonts;
using System.Net.Cache;

namespace Cricket.Main
{
    /// <summary>
    /// Uses the inherited ao flag as a one-time setup trigger: the constructor sets it, and the
    /// first ProcessInput pass picks the starting innings, builds the arrows and clears it.
    /// </summary>
    public class GameStateBatsmanScorecard : GameStateMenu
    {
        protected static Colour select = new Colour(0.0f, 0.69f, 0.73f, 0.5f);
        protected static Colour select2 = new Colour(0.0f, 0.0f, 0.5f, 0.0f);
        protected static Colour light2 = new Colour(0.30f, 0.30f, 0.40f, 0.80f);
        protected static Colour dark2 = new Colour(0.10f, 0.10f, 0.15f, 0.80f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.20f, 0.75f);

        /// <summary>
        /// SDL tick count in milliseconds, taken when the scorecard is constructed.
        /// </summary>
        private long start;

        /// <summary>
        /// Copied from the constructor argument. When true, and no end-of-match or match-state
        /// screen is on the stack, closing the scorecard replaces it with a GameStateChooseBowler.
        /// </summary>
        private bool choose;

        /// <summary>
        /// Set by Show. While true, ProcessVisual draws the scorecard even when another state is on
        /// top of parent.State, instead of only updating the loader.
        /// </summary>
        public bool modal;

        /// <summary>
        /// idx is the option under the mouse this frame, or -1 for none. iIdx is the innings being
        /// drawn and stays -1 until ProcessInput's first pass or Extract sets it, so ProcessVisual
        /// needs one of those to run first.
        /// </summary>
        private int idx = -1, iIdx = -1;

        /// <summary>
        /// The previous and next innings arrows. CreateMenu rebuilds them whenever iIdx changes, so
        /// their iIdx-based flags stay current.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Cleared the first time ProcessVisual draws with ms under 10, so the fade-in plays once
        /// per instance.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Loop flag for Show, cleared by the left button, a key or the timeout.
        /// </summary>
        public bool running = true;

        /// <summary>
        /// Set when the object is constructed, not when Show starts, so Show's five-second timeout
        /// counts from construction.
        /// </summary>
        public DateTime time = DateTime.Now;

        public GameStateBatsmanScorecard(bool c)
        {
            start = Sdl.SDL_GetTicks();

            // Makes the next ProcessInput call choose the starting innings and build the arrow
            // options before anything reads iIdx.
            ao = true;

            choose = c;
        }
        
        public void Show()
        {
            // Quick simulation skips the screen entirely: nothing is drawn, no sound plays and no
            // fade-out runs.
            if (parent.QuickSim == true) return;

            // Lets ProcessVisual draw the scorecard even if this state is not on top of
            // parent.State.
            modal = true;

            // Marks the first frame so the alarm sound plays once.
            bool first = true;

            while (SDL.LeftButton || SDL.KeyPressed) SDL.Update();            

            // The loop above waits until the button or key that opened the screen is released;
            // without it the exit test below would pass on the first frame.
            while (running)
            {
                // ProcessInput clears ao on its first pass, so it runs here before the first draw
                // and sets iIdx. Later frames only draw unless ao is set again, so arrow clicks
                // are not handled in this loop and any left click ends it.
                if (ao == true) ProcessInput(2);

                // An ms of 2 is under 10, so the cursor is drawn and the first call starts the
                // fade-in.
                ProcessVisual(2, 2);

                if (first == true)
                {
                    // The sound is skipped at volumes of 0.01 or less.
                    if (OptionsManager.Instance.SoundVolume > 0.01)
                    {
                        SoundManager.Instance.PlaySound(".\\sounds\\alarm.ogg", OptionsManager.Instance.SoundVolume, false);
                    }

                    first = false;
                }

                // get input state
                SDL.Update();

                OpenGL.Update();

                // The left button, any key, or five seconds since time ends the loop. For example,
                // if time was set six seconds before Show is called, the loop ends after one
                // frame.
                if (SDL.LeftButton == true || SDL.KeyPressed == true || (DateTime.Now - time).TotalSeconds >= 5)
                {
                    running = false;
                }
            }

            // Fades out once after the loop, with the same 120 argument used for the fade-in.
            ModalRenderFadeOut(120);
        }

        /// <summary>
        /// Rebuilds both arrow options from iIdx and the last innings that can be shown.
        /// </summary>
        private void CreateMenu()
        {
            // inn2 is clamped to the last index of InningStatistics, then walked back past null
            // entries, stopping at 0. For example, InningNumber 3 with a length-3 array whose
            // entry 2 is null gives 1.
            int inn2 = parent.InningNumber;

            while (inn2 >= parent.InningStatistics.Length) inn2--;

            while (inn2 > 0 && parent.InningStatistics[inn2] == null) inn2--;

            // In a split match with SplitCount above 0, the last reachable innings is fixed at 1.
            // This matches the bound ProcessInput uses for the next arrow.
            if (parent.IsSplit == true && parent.SplitCount > 0) inn2 = 1;
            
            // A new list replaces the old one, so flags built from a previous iIdx are not kept.
            option = new List<MenuOption>();

            // Previous arrow spans 155,2 to 185,32 with option id 0. Its flag is true when iIdx is
            // at the first innings.
            option.Add(new MenuOptionImage(155, 2, 155 + 30, 32, 0, iIdx == 0, "gui", "gui", "prev"));
            // Next arrow mirrors it near the right edge, from Width-185 to Width-155, with option
            // id 1. Its flag is true when iIdx equals inn2. The ids match the switch cases in
            // ProcessInput.
            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, iIdx == inn2, "gui", "gui", "next"));
        }
        
        /// <summary>
        /// Draws each stored innings from 0 to InningNumber, reads the frame back and adds one
        /// image per innings to a zip archive. iIdx is left at the last exported innings.
        /// </summary>
        public void Extract(DateTime now)
        {
            // Any exception anywhere in the export is swallowed, so the caller gets no signal that
            // the archive was not written.
            try
            {
                // The name holds the batting and bowling team names and now.ToString(), whose
                // layout follows the current culture.
                String fName = "\\reports\\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip";

                // '/' and ':' are replaced before APPFOLDER is prepended, so a drive colon in
                // APPFOLDER is kept. A stamp shaped like a/b/c d:e:f becomes a-b-c d.e.f.
                fName = Game.APPFOLDER + fName.Replace('/', '-').Replace(':', '.');

                // DotNetZip archive that is written to fName only when Save is called.
                ZipFile zip = new ZipFile(fName);

                String name = "batting";
                
                // Image files to remove after the archive is saved. They must still exist when
                // zip.Save reads them.
                List<String> delete = new List<String>();

                // The bound is inclusive; indices past the array and null entries are skipped.
                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (i < parent.InningStatistics.Length && parent.InningStatistics[i] != null)
                    {
                        // ProcessVisual reads iIdx, so setting it selects which innings is drawn
                        // into the frame.
                        iIdx = i;

                        String in1 = "" + iIdx;

                        // A relative name such as batting-0, so the image is written to the
                        // process working directory.
                        String fileName = name + "-" + in1;

                        // An ms of 10 is not under 10, so neither the mouse cursor nor the fade-in
                        // ends up in the capture.
                        ProcessVisual(10, 1);

                        Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

                        Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

                        // Four bytes per pixel for the RGBA read. For example, 1024 by 768 needs
                        // 3,145,728 bytes.
                        byte[] data = new byte[OpenGL.Width * OpenGL.Height * 4];

                        // Reads the whole frame starting at OpenGL's bottom-left origin, so rows
                        // arrive bottom to top.
                        Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data);

                        // A 24-bit GDI+ bitmap has three bytes per pixel, so the alpha channel
                        // read above is dropped.
                        System.Drawing.Bitmap b = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        try
                        {
                            unsafe
                            {
                                // Locking gives a raw pointer to the pixel buffer. Rows are Stride
                                // bytes apart, which can exceed Width * 3 because rows are padded
                                // to four bytes; a width of 1366 gives 4098 data bytes and a
                                // stride of 4100.
                                System.Drawing.Imaging.BitmapData bitmapData = b.LockBits(new System.Drawing.Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, b.PixelFormat);

                                Byte* ptr = (Byte*)(void*)bitmapData.Scan0;

                                // index walks the RGBA source four bytes per pixel, in the same
                                // order as the two loops.
                                int index = 0;

                                for (int y = 0; y < OpenGL.Height; y++)
                                {
                                    for (int x = 0; x < OpenGL.Width; x++)
                                    {
                                        // The source order is R, G, B, A, while 24-bit bitmap
                                        // pixels are stored B, G, R. The channels are swapped here
                                        // and alpha is skipped.
                                        Byte b2 = (Byte)(Math.Min(data[index + 2] * 1.0f, 255));
                                        Byte g = (Byte)(Math.Min(data[index + 1] * 1.0f, 255));
                                        Byte r = (Byte)(Math.Min(data[index] * 1.0f, 255));

                                        // Rows are flipped: source row y goes to bitmap row Height
                                        // - 1 - y, turning OpenGL's bottom-up rows into the
                                        // bitmap's top-down rows. With height 768, source row 0
                                        // writes row 767.
                                        int loc = ((OpenGL.Height - 1 - y) * bitmapData.Stride) + (x * 3);

                                        ptr[loc] = b2;         // the blue component 
                                        ptr[loc + 1] = g;      // the green component 
                                        ptr[loc + 2] = r;      // the red component 
                                        index = index + 4;
                                    }
                                }
                                // Unlocking commits the written bytes to the bitmap before it is
                                // saved.
                                b.UnlockBits(bitmapData);
                            }

                            // Saved under a .jpg name in the working directory, then added to the
                            // archive by the same relative name.
                            b.Save(fileName + ".jpg");

                            zip.AddFile(fileName + ".jpg");

                            delete.Add(fileName + ".jpg");
                        }
                        finally
                        {
                            // Disposed in finally so the GDI+ bitmap is released even when saving
                            // or adding fails.
                            if (b != null)
                            {
                                ((IDisposable)b).Dispose();
                            }
                        }
                    }
                }

                // Writes the archive. The added image files are read at this point, which is why
                // they are deleted only afterwards.
                zip.Save();

                // Temporary images are removed only after Save succeeds; if Save throws, the catch
                // skips this loop and the images stay on disk.
                foreach (String s in delete)
                {
                    File.Delete(s);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles innings navigation and closing. Each call finds the last usable innings, picks
        /// the starting innings once, tracks the hovered arrow and steps iIdx on arrow clicks. On a
        /// key press or a click away from the arrows, it fades out and changes state.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // Same clamp-and-skip-nulls walk as CreateMenu.
            int inn = parent.InningNumber;

            while (inn >= parent.InningStatistics.Length) inn--;

            while (inn > 0 && parent.InningStatistics[inn] == null) inn--;
            
            // inn2 keeps the latest non-null innings from before the split override and is only
            // used as the starting iIdx. inn becomes the upper bound for the next arrow.
            int inn2 = inn; 

            if (parent.IsSplit == true && parent.SplitCount > 0) inn = 1;
            
            // One-time setup triggered by the constructor's ao flag. Clearing ao also keeps Show
            // from calling ProcessInput again.
            if (ao == true)
            {
                iIdx = inn2;

                CreateMenu();

                ao = false;
            }

            // The first option whose box contains the mouse wins; idx stays -1 when the mouse is
            // over neither arrow.
            idx = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = i;
                    break;
                }
            }

            // Waits for the button release so one click moves only one innings.
            if (SDL.LeftButton == true && idx != -1)
            {
                while (SDL.LeftButton) SDL.Update();

                switch (idx)
                {
                    case 0:
                        // Previous stops at 0 and next stops at inn; with inn 1 and iIdx 1, a next
                        // click does nothing. CreateMenu is rerun after each step so the arrow
                        // flags follow iIdx.
                        if (iIdx > 0)
                        {
                            iIdx--;
                            CreateMenu();
                        }
                        break;
                    case 1:
                        if (iIdx < inn)
                        {
                            iIdx++;
                            CreateMenu();
                        }
                        break;

                }
            }

            // Closing is only considered when the state on top of parent.State is a scorecard.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBatsmanScorecard)) return;

            // Returns unless a key is pressed or the mouse was clicked away from the arrows, so a
            // click on an arrow only navigates.
            if (SDL.KeyPressed == false && (SDL.MouseClicked == false || idx != -1)) return;

            while (SDL.KeyPressed == true || SDL.MouseDown == true) SDL.Update();

            // The wait above keeps the same press from reaching the next state; the scorecard then
            // fades out.
            ModalRenderFadeOut(120);

            // Check to see if this comes from end of innings
            bool fromEnd = false;

            // Snapshot of the stack taken before any state is removed; both checks below and the
            // choice of next state read it.
            GameState[] states = parent.State.ToArray();

            for (int i = 0; i < states.Length; i++)
            {
                // An end-of-match or match-state screen anywhere on the stack marks this as
                // reached from the end, so the scorecard is only popped.
                if (states[i].GetType() == typeof(GameStateEndOfMatch) || states[i].GetType() == typeof(GameStateMatchState))
                {
                    fromEnd = true;
                }
            }

            // Replaces this state with a new bowler-choice state whose Parent is copied from this
            // one.
            if (choose == true && fromEnd == false)
            {
                parent.RemoveState();

                var gs = new GameStateChooseBowler();

                gs.Parent = Parent;

                parent.State.Push(gs);
            }
            else
            {
                bool menu = false;

                for (int i = 0; i < states.Length; i++)
                {
                    // This class itself derives from GameStateMenu, so menu is true whenever a
                    // scorecard is in the snapshot. With the scorecard on top, the test below
                    // reduces to more than two states or fromEnd.
                    if (states[i].GetType().IsSubclassOf(typeof(GameStateMenu))) menu = true;
                }

                // For example, a stack of three states is popped, while a stack of two switches to
                // GameStateChooseBowler through SwitchState.
                if ((states.Length > 2 && menu == true) || fromEnd == true)
                {
                    parent.RemoveState();
                }
                else
                {
                    SwitchState(true, new GameStateChooseBowler());
                }
            }
        }

        /// <summary>
        /// Draws one frame of the scorecard for innings iIdx. An ms below 10 adds the mouse cursor
        /// and the one-time fade-in; Extract passes 10 to leave them out of captures.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When not modal and covered by another state, only the loader is updated and the
            // scorecard is not drawn.
            if (modal == false && parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBatsmanScorecard))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            // Backdrop: a white full-screen box, the centred logo, then a full-screen box in
            // Game.black over both.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            // 416 and 322 are half of 833 by 644, rounded down, which centres the logo on the
            // screen.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

            if (modal == false && parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBatsmanScorecard))
            {
                return;
            }
            
            int inn = parent.InningNumber;

            while (inn >= parent.InningStatistics.Length) inn--;

            while (inn > 0 && parent.InningStatistics[inn] == null) inn--;

            if (parent.IsSplit == true && parent.SplitCount > 0) inn = 1;

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // Team1 of the shown innings is both the team looked up here and the title drawn in
            // the header; its Players list drives the rows and the column measurements.
            Team team = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];

            Colour trans = new Colour(0.05f, 0.31f, 0.38f, 0.60f);

            // Header bar across the top between x 190 and Width - 190, leaving room for the arrows
            // at each end.
            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, trans);
            
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            DrawOutline(200, 25, parent.InningStatistics[iIdx].Team1, Colour.White, font);

            // Flag sprite chosen by team.Animation, 37 by 24, placed so its right edge is 5 pixels
            // inside the header bar's end.
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team.Animation, 0, OpenGL.Width - 190 - 5 - 37, 5, 37, 24);
            
            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, trans);

            // Starts as the size of "A" and is overwritten by later measurements. Only element 1,
            // the text height, is reused for row pitch and footer placement.
            int[] stringLength = font.MeasureString("A");

            // max1 is the widest how-out line. max2 to max6 are the widest fours, sixes, runs,
            // balls and strike-rate strings. max7 is the widest player name, and max8 the widest
            // how-out part in each aligned column.
            int max1 = 0;
            int max2 = 0;
            int max3 = 0;
            int max4 = 0;
            int max5 = 0;
            int max6 = 0;
            int max7 = 0;
            List<int> max8 = new List<int>();

            // maxHow is the largest number of '|'-separated parts in any batter's HowOut. An empty
            // HowOut still splits into one part.
            int maxHow = 0;

            for (int i = 0; i < team.Players.Count; i++)
            {
                // A player counts as having batted when Balls is above 0 or HowOut is non-empty;
                // the same test decides whether figures are drawn for a row.
                if (parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls > 0 || parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut.Length > 0)
                {
                    var howOut = parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut;

                    int j = howOut.Split('|').Length;

                    if (j > maxHow)
                    {
                        maxHow = j;
                    }
                }
            }

            for (int i = 0; i < team.Players.Count; i++)
            {
                // Names are measured for every player, including those who did not bat, so the
                // name column fits the whole team.
                if (font.MeasureString(team.Players[i])[0] > max7)
                {
                    max7 = font.MeasureString(team.Players[i])[0];
                }

                if (parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls > 0 || parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut.Length > 0)
                {
                    var howOut = parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut;

                    var split = howOut.Split('|');

                    int total = 0;

                    for (int j = 0; j < split.Length; j++)
                    {
                        stringLength = font.MeasureString(split[j]);
                        total += stringLength[0];

                        // Parts are right-aligned into columns: part j of an n-part entry goes to
                        // column maxHow - n + j. With maxHow 3, a 2-part entry fills columns 1 and
                        // 2, so the last parts of all entries line up.
                        int index = maxHow - split.Length + j;
                       
                        while (max8.Count <= index)
                        {
                            max8.Add(0);
                        }

                        if (stringLength[0] > max8[index])
                        {
                            max8[index] = stringLength[0];
                        }

                        // There are 25 pixels between parts and none after the last; parts 80 and
                        // 60 wide total 165.
                        if (j < split.Length - 1)
                        {
                            total += 25;
                        }
                    }

                    if (total > max1)
                    {
                        max1 = total;
                    }

                    stringLength = font.MeasureString("" + parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls);

                    if (stringLength[0] > max5)
                    {
                        max5 = stringLength[0];
                    }

                    stringLength = font.MeasureString("" + parent.InningStatistics[iIdx].Batsman[team.Players[i]].Runs);

                    if (stringLength[0] > max4)
                    {
                        max4 = stringLength[0];
                    }

                    stringLength = font.MeasureString("" + parent.InningStatistics[iIdx].Batsman[team.Players[i]].Sixes);

                    if (stringLength[0] > max3)
                    {
                        max3 = stringLength[0];
                    }

                    stringLength = font.MeasureString("" + parent.InningStatistics[iIdx].Batsman[team.Players[i]].Fours);

                    if (stringLength[0] > max2)
                    {
                        max2 = stringLength[0];
                    }

                    // Strike rate is runs * 100 / balls to two decimals, or "0" with no balls. For
                    // example, 45 off 30 gives 150.00.
                    stringLength = font.MeasureString(parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls > 0 ? (parent.InningStatistics[iIdx].Batsman[team.Players[i]].Runs * 100.0f / parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls).ToString("f2") : "0");

                    if (stringLength[0] > max6)
                    {
                        max6 = stringLength[0];
                    }
                }
            }

            // Numeric columns are at least three zero-widths wide, so a column of single digits
            // does not collapse.
            max2 = Math.Max(max2, 3 * font.MeasureString("0")[0]);
            max3 = Math.Max(max3, 3 * font.MeasureString("0")[0]);
            max4 = Math.Max(max4, 3 * font.MeasureString("0")[0]);
            max5 = Math.Max(max5, 3 * font.MeasureString("0")[0]);
            max6 = Math.Max(max6, 3 * font.MeasureString("0")[0]);

            int count = 0;

            // Shifts the table by 5 in y. The -5 pair before the footer and the +5 after it bring
            // the matrix back to where it started.
            Gl.glTranslatef(0, 5, 0);

            // done stops a name repeated in BattingOrder from getting a second row.
            List<String> done = new List<String>();

            // border is the gap between numeric columns. space is the header row's y and is
            // changed briefly for each row's text.
            int border = 20;

            int space = 60;

            // Band behind the column headers, sized from the text height.
            OpenGL.DrawButton(10, space - 2 - 30 + stringLength[1] - 4, OpenGL.Width - 10, space - 2 - 30 + stringLength[1] * 2, trans);

            // Headers are right-aligned at x values that step left from Width - 22, each step
            // being a measured width plus border. The row values below use the same x values.
            DrawOutline(OpenGL.Width - 22 - font.MeasureString("S/R")[0], space - 2, "S/R", Colour.Yellow, font);
            DrawOutline(OpenGL.Width - 22 - max6 - border - font.MeasureString("6s")[0], space - 2, "6s", Colour.Yellow, font);
            DrawOutline(OpenGL.Width - 22 - max6 - border - max5 - border - font.MeasureString("4s")[0], space - 2, "4s", Colour.Yellow, font);
            DrawOutline(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - font.MeasureString("B")[0], space - 2, "B", Colour.Yellow, font);
            DrawOutline(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - font.MeasureString("R")[0], space - 2, "R", Colour.Yellow, font);

            // s1 lies just right of the name column and s2 is the left edge of the leftmost
            // numeric column. max9 centres the widest how-out line between them: s1 200, s2 800
            // and max1 300 give 350.
            int s1 = 15 + max7 + border;
            int s2 = OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - max2 - border;

            int max9 = (s1 + s2) / 2 - max1 / 2;

            // The first pass lists batters in BattingOrder, skipping empty entries and repeats;
            // this pass has no row limit.
            for (int i = 0; i < parent.InningStatistics[iIdx].BattingOrder.Count; i++)
            {
                if (parent.InningStatistics[iIdx].BattingOrder[i].Length > 0)
                {
                    String tmp3 = parent.InningStatistics[iIdx].BattingOrder[i];

                    if (done.Contains(tmp3) == false)
                    {
                        // Row pitch p is the text height plus 20, capped so 11 rows fit in Height
                        // minus 105. Height 768 caps p at 60, and a 20-pixel font gives 40.
                        int p = Math.Min(stringLength[1] + 20, (OpenGL.Height - 40 - 65) / 11);

                        // DrawButton4 is used for entries that are missing from Batsman, out or
                        // yet to face, unless they are parent.Batsman[0] or [1]; all others get
                        // DrawButton3. Each band spans p - 2 pixels, leaving a 2-pixel gap between
                        // rows.
                        if ((parent.InningStatistics[iIdx].Batsman.ContainsKey(tmp3) == false || parent.InningStatistics[iIdx].Batsman[tmp3].HowOut.Length > 0 || parent.InningStatistics[iIdx].Batsman[tmp3].Balls < 1) && tmp3 != parent.Batsman[0].Name && tmp3 != parent.Batsman[1].Name)
                        {
                            DrawButton4(10, space + 2 + p + (count - 1) * p, OpenGL.Width - 10, space + p + count * p);
                        }
                        else
                        {
                            DrawButton3(10, space + 2 + p + (count - 1) * p, OpenGL.Width - 10, space + p + count * p);
                        }

                        done.Add(tmp3);

                        // Multi-word names are shortened to the first word's initial, so "Ab Cd
                        // Ef" becomes "A Cd Ef"; single-word names are unchanged.
                        String name = tmp3;

                        String[] split = name.Split(' ');

                        if (split.Length > 1)
                        {
                            name = "" + split[0][0];

                            for (int j = 1; j < split.Length; j++)
                            {
                                name = name + " " + split[j];
                            }
                        }

                        // Appends * to the batter picked by Facing: 0 selects Batter1 and 1
                        // selects Batter2.
                        if (parent.InningStatistics[iIdx].Facing == 0 && parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0)
                        {
                            name = name + "*";
                        }
                        else if (parent.InningStatistics[iIdx].Facing == 1 && parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            name = name + "*";
                        }

                        // Batter1 and Batter2 are indented 10 pixels and drawn yellow. The
                        // translation is undone right after the name.
                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glTranslatef(10, 0, 0);
                        }

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        // Raises this row's text by 5 within its band; restored at the end of the
                        // row.
                        space -= 5;

                        // Four black copies offset by one pixel, then the coloured copy on top,
                        // give the text an outline. Every value below is drawn the same way.
                        font.DrawString(14, space + p + count * p - 2, name, 1);
                        font.DrawString(16, space + p + count * p - 2, name, 1);
                        font.DrawString(15, space + p + count * p - 1 - 2, name, 1);
                        font.DrawString(15, space + p + count * p + 1 - 2, name, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(15, space + p + count * p - 2, name, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glTranslatef(-10, 0, 0);
                        }

                        // Figures are drawn only for batters who faced a ball or have HowOut text.
                        if (parent.InningStatistics[iIdx].Batsman[tmp3].Balls > 0 || parent.InningStatistics[iIdx].Batsman[tmp3].HowOut.Length != 0)
                        {
                            String temp = null;

                            if (parent.InningStatistics[iIdx].Batsman[tmp3].Balls > 0)
                            {
                                temp = (parent.InningStatistics[iIdx].Batsman[tmp3].Runs * 100.0f / parent.InningStatistics[iIdx].Batsman[tmp3].Balls).ToString("f2");
                            }
                            else
                            {
                                temp = "0";
                            }

                            if (temp == null) temp = "";

                            stringLength = font.MeasureString(temp);

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            // Strike rate is right-aligned to Width - 22, the rightmost column.
                            font.DrawString(OpenGL.Width - 22 - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p - 2, temp, 1);

                            // Each later value is right-aligned at the x its header was given, so
                            // digits line up under the header's right edge.
                            temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Sixes;

                            stringLength = font.MeasureString(temp);

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                            temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Fours;

                            stringLength = font.MeasureString(temp);

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                            temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Balls;

                            stringLength = font.MeasureString(temp);

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                            temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Runs;

                            stringLength = font.MeasureString(temp);

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                            // Leading columns this entry does not use are skipped by adding their
                            // widths plus 25 each, so its parts land in the columns chosen in the
                            // measuring pass.
                            String howOut = parent.InningStatistics[iIdx].Batsman[tmp3].HowOut;

                            String[] split2 = howOut.Split('|');

                            Gl.glColor3f(0.0f, 0.0f, 0.0f);

                            int length = 0;

                            for (int j = 0; j < maxHow - split2.Length; j++)
                            {
                                length += max8[j] + 25;
                            }

                            for (int j = 0; j < split2.Length; j++)
                            {
                                font.DrawString(max9 - 1 + length, space + p + count * p - 2, split2[j], 1);
                                font.DrawString(max9 + 1 + length, space + p + count * p - 2, split2[j], 1);
                                font.DrawString(max9 + length, space + p + count * p - 1 - 2, split2[j], 1);
                                font.DrawString(max9 + length, space + p + count * p + 1 - 2, split2[j], 1);

                                length += max8[maxHow - split2.Length + j] + 25;
                            }

                            if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                            {
                                Gl.glColor3f(0.75f, 0.75f, 0.0f);
                            }
                            else
                            {
                                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            }

                            // The same offset is recomputed for the coloured pass, since length
                            // was advanced by the outline pass.
                            length = 0;

                            for (int j = 0; j < maxHow - split2.Length; j++)
                            {
                                length += max8[j] + 25;
                            }

                            for (int j = 0; j < split2.Length; j++)
                            {
                                font.DrawString(max9 + length, space + p + count * p - 2, split2[j], 1);

                                length += max8[maxHow - split2.Length + j] + 25;
                            }
                        }
                        // Undoes the 5-pixel raise before the next row.
                        space += 5;

                        count++;
                    }
                }
            }

            // The second pass adds team players missing from BattingOrder and stops once count
            // passes 10. The table holds at most 11 rows unless BattingOrder alone has more; 7
            // ordered batters leave room for 4.
            for (int i = 0; i < team.Players.Count; i++)
            {
                if (count > 10)
                {
                    break;
                }

                String tmp3 = team.Players[i];

                if (parent.InningStatistics[iIdx].BattingOrder.Contains(tmp3) == false)
                {
                    // Same row pitch as the first pass, so both passes share one grid.
                    int p = Math.Min(stringLength[1] + 20, (OpenGL.Height - 40 - 65) / 11);

                    // DrawButton6 is used when the player has figures; DrawButton3 is used
                    // otherwise, or when the player is absent from Batsman.
                    if (parent.InningStatistics[iIdx].Batsman.ContainsKey(tmp3))
                    {
                        if (parent.InningStatistics[iIdx].Batsman[tmp3].Balls > 0 || parent.InningStatistics[iIdx].Batsman[tmp3].HowOut.Length > 0)
                        {
                            DrawButton6(10, space + 2 + p + (count - 1) * p, OpenGL.Width - 10, space + p + count * p);
                        }
                        else
                        {
                            DrawButton3(10, space + 2 + p + (count - 1) * p, OpenGL.Width - 10, space + p + count * p);
                        }
                    }
                    else
                    {
                        DrawButton3(10, space + 2 + p + (count - 1) * p, OpenGL.Width - 10, space + p + count * p);
                    }
                    
                    done.Add(tmp3);

                    String name = tmp3;

                    String[] split = name.Split(' ');

                    if (split.Length > 1)
                    {
                        name = "" + split[0][0];

                        for (int j = 1; j < split.Length; j++)
                        {
                            name = name + " " + split[j];
                        }
                    }

                    if (parent.InningStatistics[iIdx].Facing == 0 && parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0)
                    {
                        name = name + "*";
                    }
                    else if (parent.InningStatistics[iIdx].Facing == 1 && parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                    {
                        name = name + "*";
                    }

                    if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                    {
                        Gl.glTranslatef(10, 0, 0);
                    }

                    Gl.glColor3f(0.0f, 0.0f, 0.0f);

                    // These rows raise the text by 10 instead of 5.
                    space -= 10;

                    font.DrawString(14, space + p + count * p - 2, name, 1);
                    font.DrawString(16, space + p + count * p - 2, name, 1);
                    font.DrawString(15, space + p + count * p - 1 - 2, name, 1);
                    font.DrawString(15, space + p + count * p + 1 - 2, name, 1);

                    if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                    {
                        Gl.glColor3f(0.75f, 0.75f, 0.0f);
                    }
                    else
                    {
                        Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    }

                    font.DrawString(15, space + p + count * p - 2, name, 1);

                    if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                    {
                        Gl.glTranslatef(-10, 0, 0);
                    }

                    if (parent.InningStatistics[iIdx].Batsman[tmp3].Balls > 0 || parent.InningStatistics[iIdx].Batsman[tmp3].HowOut.Length != 0)
                    {
                        // Unlike the first pass, strike rate here uses integer arithmetic with no
                        // decimals, so 10 off 3 shows 333.
                        String temp = "" + (parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls > 0 ? parent.InningStatistics[iIdx].Batsman[team.Players[i]].Runs * 100 / parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls : 0);

                        stringLength = font.MeasureString(temp);

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        font.DrawString(OpenGL.Width - 22 - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(OpenGL.Width - 22 - stringLength[0], space + p + count * p - 2, temp, 1);

                        temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Sixes;

                        stringLength = font.MeasureString(temp);

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(OpenGL.Width - 22 - max6 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                        temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Fours;

                        stringLength = font.MeasureString(temp);

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                        temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Balls;

                        stringLength = font.MeasureString(temp);

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                        temp = "" + parent.InningStatistics[iIdx].Batsman[tmp3].Runs;

                        stringLength = font.MeasureString(temp);

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0] - 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0] + 1, space + p + count * p - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p - 1 - 2, temp, 1);
                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p + 1 - 2, temp, 1);

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        font.DrawString(OpenGL.Width - 22 - max6 - border - max5 - border - max4 - border - max3 - border - stringLength[0], space + p + count * p - 2, temp, 1);

                        String howOut = parent.InningStatistics[iIdx].Batsman[tmp3].HowOut;

                        String[] split2 = howOut.Split('|');

                        Gl.glColor3f(0.0f, 0.0f, 0.0f);

                        int length = 0;

                        for (int j = 0; j < maxHow - split2.Length; j++)
                        {
                            length += max8[j] + 25;
                        }

                        for (int j = 0; j < split2.Length; j++)
                        {
                            font.DrawString(max9 - 1 + length, space + p + count * p - 2, split2[j], 1);
                            font.DrawString(max9 + 1 + length, space + p + count * p - 2, split2[j], 1);
                            font.DrawString(max9 + length, space + p + count * p - 1 - 2, split2[j], 1);
                            font.DrawString(max9 + length, space + p + count * p + 1 - 2, split2[j], 1);

                            length += max8[maxHow - split2.Length + j] + 25;
                        }

                        if (parent.InningStatistics[iIdx].Batter1.CompareTo(tmp3) == 0 || parent.InningStatistics[iIdx].Batter2.CompareTo(tmp3) == 0)
                        {
                            Gl.glColor3f(0.75f, 0.75f, 0.0f);
                        }
                        else
                        {
                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        }

                        length = 0;

                        for (int j = 0; j < maxHow - split2.Length; j++)
                        {
                            length += max8[j] + 25;
                        }

                        for (int j = 0; j < split2.Length; j++)
                        {
                            font.DrawString(max9 + length, space + p + count * p - 2, split2[j], 1);
                            length += max8[maxHow - split2.Length + j] + 25;
                        }
                    }

                    // Undoes the 10-pixel raise before the next row.
                    space += 10;

                    count++;
                }
            }

            Gl.glDisable(Gl.GL_BLEND);

            // Together with the next line, this undoes the earlier +5 and moves a further 5 the
            // other way for the footer.
            Gl.glTranslatef(0, -5, 0);

            Gl.glTranslatef(0, -5, 0);

            Gl.glDisable(Gl.GL_BLEND);
                        
            String temp2 = "OVERS " + parent.InningStatistics[iIdx].Summary(-1);

            // Footer: each field is a DrawLabelLeft box behind its yellow keyword and a
            // DrawLabelRight box behind its white value. OVERS sits at the left, starting at x 20.
            DrawLabelLeft("normal", 15, OpenGL.Height - 10 - stringLength[1], 20 + font.MeasureString("OVERS ")[0], OpenGL.Height - 5);

            DrawOutline(20, OpenGL.Height - 10, "OVERS", Colour.Yellow, font);

            // SCORE is right-aligned so the full "SCORE runs/wickets" text ends at Width - 20.
            temp2 = "SCORE " + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;

            int[] length2 = font.MeasureString(temp2);

            DrawLabelLeft("normal", OpenGL.Width - 20 - length2[0] - 5, OpenGL.Height - 10 - stringLength[1], OpenGL.Width - 20 - length2[0] - 5 + font.MeasureString("SCORE ")[0], OpenGL.Height - 5);

            DrawOutline(OpenGL.Width - 20 - length2[0], OpenGL.Height - 10, "SCORE", Colour.Yellow, font);

            // EXTRAS with its breakdown is centred. t1 keeps the full width so the keyword and the
            // value share one start x; width 1024 and t1 400 start it at 312.
            temp2 = "EXTRAS " + parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")";

            length2 = font.MeasureString(temp2);

            int t1 = length2[0];

            DrawLabelLeft("normal", OpenGL.Width / 2 - length2[0] / 2 - 5, OpenGL.Height - 10 - stringLength[1], OpenGL.Width / 2 - length2[0] / 2 + 5 + font.MeasureString("EXTRAS ")[0], OpenGL.Height - 5);

            DrawOutline(OpenGL.Width / 2 - length2[0] / 2, OpenGL.Height - 10, "EXTRAS", Colour.Yellow, font);

            length2 = font.MeasureString("OVERS ");

            // The value box starts where the "OVERS " keyword ends and is sized to Summary(-1)
            // plus padding.
            DrawLabelRight("disable", 15 + length2[0], OpenGL.Height - 10 - stringLength[1], 25 + length2[0] + font.MeasureString(parent.InningStatistics[iIdx].Summary(-1))[0], OpenGL.Height - 5);

            DrawOutline(20 + length2[0], OpenGL.Height - 10, "" + parent.InningStatistics[iIdx].Summary(-1), Colour.White, font);
            
            temp2 = "" + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;

            length2 = font.MeasureString(temp2);

            DrawLabelRight("disable", OpenGL.Width - 20 - length2[0] - 5, OpenGL.Height - 10 - stringLength[1], OpenGL.Width - 20 - length2[0] - 5 + 5 + 5 + font.MeasureString(temp2)[0], OpenGL.Height - 5);

            DrawOutline(OpenGL.Width - 20 - length2[0], OpenGL.Height - 10, "" + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets, Colour.White, font);
            
            temp2 = "EXTRAS ";

            length2 = font.MeasureString(temp2);

            // The value starts after "EXTRAS " measured from the shared centred start, so keyword
            // and value read as one line.
            DrawLabelRight("disable", OpenGL.Width / 2 - t1 / 2 + length2[0] - 5, OpenGL.Height - 10 - stringLength[1], OpenGL.Width / 2 - t1 / 2 + length2[0] + 5 + font.MeasureString(parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")")[0], OpenGL.Height - 5);

            DrawOutline(OpenGL.Width / 2 - t1 / 2 + length2[0], OpenGL.Height - 10, parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")", Colour.White, font);
           
            // Restores the matrix before the arrows are drawn at their own coordinates.
            Gl.glTranslatef(0, 5, 0);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            for (int i = 0; i < option.Count; i++)
            {
                // idx is passed so the hovered arrow can be drawn differently.
                option[i].Draw(idx, ms);
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            // The cursor is drawn only for live frames; Extract's ms of 10 leaves it out of the
            // captures.
            if (ms < 10)
            {
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            }

            // The fade-in runs on the first live frame only, because faded is cleared here.
            if (ms < 10 && faded == true)
            {
                faded = false;
                
                ModalRenderFadeIn(120);
            }
        }


    }
}
