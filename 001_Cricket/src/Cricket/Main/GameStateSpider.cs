/*
 * Shows a wagon-wheel screen for one batsman in one inning, and can export the same pictures for
 * every batsman into a zip archive. ProcessInput handles the arrow buttons and the exit,
 * CreateMenu rebuilds the four arrows, and ProcessVisual draws the selected batsman's scoring
 * shots over the field. All of them share the fields iIdx (inning index), iIdx2 (position in the
 * batting list) and team. Extract overwrites those same fields before each render and then reads
 * the back buffer. The first call to ProcessInput sets up the selection, so it must run before
 * ProcessVisual can draw a batsman.
 */
using System;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing;
using Ionic.Zip;

namespace Cricket.Main
{
    /// <summary>
    /// A menu-derived state, so the state-stack handling in ProcessInput treats it as one menu
    /// among others.
    /// </summary>
    public class GameStateSpider : GameStateMenu
    {
        Colour colour = new Colour(1.0f, 1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Shared across instances; of these four, only dark is read here, as the background of the
        /// batsman caption bar.
        /// </summary>
        protected static Colour light2 = new Colour(0.30f, 0.30f, 0.40f, 0.8f);
        protected static Colour dark2 = new Colour(0.10f, 0.10f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.20f, 0.75f);
        /// <summary>
        /// Arrow buttons in hit-test order. ProcessInput's switch relies on positions 0 to 3
        /// matching the ids passed when they are built.
        /// </summary>
        List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Selected inning index into parent.InningStatistics. It stays -1 until the first
        /// ProcessInput, and Extract leaves it at the last inning it exported.
        /// </summary>
        int iIdx = -1;
        /// <summary>
        /// Position of the shown batsman. Values below BattingOrder.Count index the batting order;
        /// larger values select from team players not yet in that order. -1 means no batsman chosen
        /// yet, and ProcessVisual turns it into 0.
        /// </summary>
        int iIdx2 = -1;
        /// <summary>
        /// Team1 of the selected inning, used as the key into TeamManager.Instance.TeamList for the
        /// flag and the not-yet-batted players.
        /// </summary>
        string team = "";
        /// <summary>
        /// Makes ProcessInput select the latest inning and the facing batsman once, on its first
        /// call.
        /// </summary>
        bool firstRun = true;
        /// <summary>
        /// Line colour per run value, indexed by the ScoringShots key: a 4 takes slice[4]. Shots
        /// are drawn only for keys below the length, 13, but the legend indexes this array
        /// directly.
        /// </summary>
        Colour[] slice = new Colour[] {
				new Colour(0, 0, 0, 0),
				new Colour(1, 1, 0, 1),
				new Colour(1, 1, 1, 1),
				new Colour(1, 1, 1, 1),	// runs should never get this high
				new Colour(0, 0, 1, 1),
				new Colour(0, 1, 0, 1),
				new Colour(1, 0, 0, 1),
				new Colour(1, 1, 0, 1),
				new Colour(1, 1, 1, 1),
				new Colour(1, 1, 1, 1),
				new Colour(0, 0, 1, 1),
				new Colour(0, 1, 0, 1),
				new Colour(1, 0, 0, 1)
			};
        /// <summary>
        /// Lets ProcessVisual start the fade-in only once, on its first interactive frame.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Rebuilds the arrow buttons for the current iIdx and iIdx2. It must be called after
        /// either index changes, because the last argument of each button is fixed when the button
        /// is built.
        /// </summary>
        private void CreateMenu()
        {
            // Refreshes the team as well, since inning arrows can move to an inning with a
            // different batting side.
            team = parent.InningStatistics[iIdx].Team1;
            int max = parent.InningNumber;
            // Finds the highest usable inning. The first step clamps InningNumber into the array,
            // and the second steps back over empty slots. Example: InningNumber 3 with a 2-slot
            // array gives 1, and if slot 1 is null it gives 0.
            while (max >= parent.InningStatistics.Length) { max--; }
            while (max > 0 && parent.InningStatistics[max] == null) { max--; }
            // In a split game that has already split, the inning range is capped at index 1.
            if (parent.IsSplit == true && parent.SplitCount > 0)
            {
                max = 1;
            }
            option = new List<MenuOption>();

            // Top row: inning back/forward (ids 0 and 1). The flag argument is true when iIdx is
            // already at either end of the range.
            option.Add(new MenuOptionImage(155, 2, 155 + 30, 2 + 30, 0, iIdx == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 5 + 30, 2 + 30, 1, iIdx == max, "gui", "gui", "next"));

            // Second row, 42 pixels lower: batsman back/forward (ids 2 and 3), with the flag tied
            // to iIdx2 and parent.ScrollWickets.
            option.Add(new MenuOptionImage(155, 2 + 42, 155 + 30, 2 + 30 + 42, 2, iIdx2 < 1, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2 + 42, OpenGL.Width - 190 + 5 + 30, 2 + 30 + 42, 3, iIdx2 == parent.ScrollWickets, "gui", "gui", "next"));
        }

        /// <summary>
        /// Handles one frame of input: first-run selection, arrow clicks, then any key or click to
        /// leave the screen.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // Same highest-inning search as CreateMenu. max2 keeps the unsplit value so the first
            // selection can still start on the latest inning.
            int max = parent.InningNumber;
            while (max >= parent.InningStatistics.Length) { max--; }
            while (max > 0 && parent.InningStatistics[max] == null) { max--; }

            int max2 = max;
            if (parent.IsSplit == true && parent.SplitCount > 0)
            {
                max = 1;
            }

            // On the first call, starts on the newest inning and the batsman on strike.
            if (firstRun == true)
            {
                firstRun = false;
                iIdx = max2;
                iIdx2 = -1; // jump out of current batsman if there is one

                {
                    // init with facing
                    string batsman = "";
                    // Facing 0 means Batter1 is on strike; any other value takes Batter2.
                    if (parent.InningStatistics[iIdx].Facing == 0)
                    {
                        batsman = parent.InningStatistics[iIdx].Batter1;
                    }
                    else
                    {
                        batsman = parent.InningStatistics[iIdx].Batter2;
                    }
                    // Turns the facing batsman's name into its batting-order position. If the name
                    // is absent, iIdx2 stays -1, and ProcessVisual later resets it to 0.
                    for (int i = 0; i < parent.InningStatistics[iIdx].BattingOrder.Count; i++)
                    {
                        if (parent.InningStatistics[iIdx].BattingOrder[i].CompareTo(batsman) == 0)
                        {
                            iIdx2 = i;
                            break;
                        }
                    }
                }

                // Builds the buttons only now, because their flags depend on the indices just
                // chosen.
                CreateMenu();
            }

            // aq becomes the index of the first button under the cursor, or -1. ProcessVisual also
            // passes it to each button's Draw.
            aq = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    aq = i;
                    break;
                }
            }
            if ((SDL.LeftButton == true && aq != -1))
            {
                // Busy-waits until the button is released, so one press moves exactly one step
                // instead of repeating every frame.
                while (SDL.LeftButton == true)
                {
                    SDL.Update();
                }
                switch (aq)
                {
                    // Moving to another inning resets to the first batsman in its order, since the
                    // old position may not exist there.
                    case 0: // inning--
                        if (iIdx > 0)
                        {
                            iIdx--;
                            iIdx2 = 0;
                            CreateMenu();
                        }
                        break;
                    case 1: // inning++
                        if (iIdx < max)
                        {
                            iIdx++;
                            iIdx2 = 0;
                            CreateMenu();
                        }
                        break;
                    case 2: // player--
                        if (iIdx2 > 0)
                        {
                            iIdx2--;
                            CreateMenu();
                        }
                        break;
                    case 3: // player++
                        // Stops at position 10, the last of eleven slots. Positions past the
                        // batting order show players still to bat.
                        if (iIdx2 < 10)
                        {
                            iIdx2++;
                            CreateMenu();
                        }
                        break;
                }
            }

            // Any key press or mouse click leaves the screen. The loop waits for release so that
            // press does not carry into the next state.
            if (SDL.KeyPressed == true || SDL.MouseClicked == true)
            {
                while (SDL.KeyPressed == true || SDL.MouseDown == true)
                {
                    SDL.Update();
                }
                ModalRenderFadeOut(120);

                // s[0] is the state on top of the stack, so the search starts at 1 to look for
                // another menu below this screen.
                GameState[] s = parent.State.ToArray();
                bool found = false;
                for (int i = 1; i < s.Length; i++)
                {
                    if (s[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                    {
                        found = true;
                        break;
                    }
                }
                // If a menu lies underneath, popping returns to it; otherwise play goes on with a
                // new GameStateChooseBowler.
                if (s.Length > 1 && found == true)
                {
                    parent.RemoveState();
                }
                else
                {
                    this.SwitchState(true, new GameStateChooseBowler());
                }
            }
        }

        /// <summary>
        /// Renders the wagon wheel of every batsman in every recorded inning and packs the images
        /// into a zip named after the two teams and the given time. The zip is saved in the reports
        /// folder under Game.APPFOLDER.
        /// </summary>
        public void Extract(DateTime now)
        {
            try
            {
                string path = Game.APPFOLDER;
                // Slashes and colons in the teams or the timestamp would be read as path
                // separators or drive markers, so they are swapped for '-' and '.'.
                string zip = @"\reports\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip";
                zip = zip.Replace('/', '-').Replace(':', '.');
                ZipFile package = new ZipFile(path + zip);

                string texture = @"spider";

                List<string> reports = new List<string>();

                // Runs up to InningNumber inclusive, but skips indices beyond the array and empty
                // slots.
                for (int inning = 0; inning <= parent.InningNumber; inning++)
                {
                    if (inning < parent.InningStatistics.Length && parent.InningStatistics[inning] != null)
                    {
                        {
                            // init report
                            iIdx = inning;
                            team = parent.InningStatistics[iIdx].Team1;
                        }

                        foreach (string batsman in parent.InningStatistics[inning].Batsman.Keys)
                        {
                            // Names each image spider-<batsman>-<inning>, so a batsman who appears
                            // in two innings gets two distinct files.
                            string report = batsman + "-" + inning;
                            string fileName = texture + "-" + report;

                            // Only batsmen found in the batting order are rendered. A Batsman key
                            // missing from BattingOrder leaves -1 and is skipped.
                            iIdx2 = -1; // reset
                            for (int i = 0; i < parent.InningStatistics[inning].BattingOrder.Count; i++)
                            {
                                if (parent.InningStatistics[inning].BattingOrder[i].CompareTo(batsman) == 0)
                                {
                                    iIdx2 = i;
                                    break;
                                }
                            }
                            if (iIdx2 != -1)
                            {
                                // do with for every player in each inning
                                Gl.glDrawBuffer(Gl.GL_BACK);

                                {
                                    // report auto
                                    Gl.glClearColor(0, 0, 0, 0);
                                    Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

                                    // Renders into the cleared back buffer with ms = 10. Because
                                    // the cursor and fade-in need ms < 10, neither appears in the
                                    // exported image.
                                    ProcessVisual(10.0f, 1.0f);
                                }

                                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

                                // Four bytes per pixel to match the GL_RGBA / GL_UNSIGNED_BYTE
                                // read of the whole window.
                                byte[] bits = new byte[OpenGL.Width * OpenGL.Height * 4];
                                Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, bits);
                                // The output has three bytes per pixel, so alpha is dropped during
                                // the copy.
                                Bitmap b = new Bitmap(OpenGL.Width, OpenGL.Height, PixelFormat.Format24bppRgb);

                                try
                                {
                                    BitmapData bmd = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, b.PixelFormat);
                                    // Copies pixel by pixel. v walks the RGBA buffer 4 bytes at a
                                    // time, and each pixel is written as blue, green, red, the
                                    // byte order of a 24bpp GDI+ bitmap.
                                    unsafe
                                    {
                                        byte* p = (byte*)bmd.Scan0.ToPointer();

                                        int v = 0;
                                        for (int y = 0; y < OpenGL.Height; y++)
                                        {
                                            for (int x = 0; x < OpenGL.Width; x++)
                                            {
                                                byte blue = (byte)Math.Min((int)(bits[v + 2] * 1.0f), 255);
                                                byte green = (byte)(Math.Min((int)(bits[v + 1] * 1.0f), 255));
                                                byte red = (byte)(Math.Min((int)(bits[v + 0] * 1.0f), 255));

                                                // glReadPixels returns the bottom row first, so rows
                                                // are flipped: with Height 600, y = 0 goes to bitmap
                                                // row 599. Stride is used because GDI+ may pad each
                                                // row beyond 3 × Width bytes.
                                                int index = (OpenGL.Height - 1 - y) * bmd.Stride + 3 * x;

                                                p[index] = blue;
                                                p[index + 1] = green;
                                                p[index + 2] = red;

                                                v +=4;
                                            }
                                        }
                                    }
                                    b.UnlockBits(bmd);

                                    // move to zip
                                    b.Save(fileName + ".jpg");
                                    package.AddFile(fileName + ".jpg");
                                    reports.Add(fileName + ".jpg");
                                }
                                finally
                                {
                                    b.Dispose();
                                }
                            }
                        }
                    }
                }

                package.Save();
                // Deleting only after package.Save matters, because the zip reads the added files
                // when it is saved.
                foreach (string report in reports)
                {
                    System.IO.File.Delete(report);
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Draws the screen for the current iIdx/iIdx2. Extract calls it directly as an off-screen
        /// renderer as well.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state sits on top of the stack, this one only blacks out the window
            // underneath it.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateSpider))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
            try
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                // Centres the 833×644 logo on a white backdrop, then dims the whole window with
                // Game.black.
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644/2, 833, 644);
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);


                Resources.Fonts.Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
                // Looks the team up by name. A name missing from TeamList throws, which the catch
                // below absorbs, leaving only the buttons drawn.
                Team team_ = TeamManager.Instance.TeamList[team];

                {
                    Colour bkColour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
                    OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, bkColour);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    GameState.DrawOutline(200, 25, team, Colour.White, font);
                    // The flag is drawn 37×24 at the right end of the title bar, using the team's
                    // Animation as the sprite name.
                    SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team_.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);

                    OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, bkColour);
                    {
                        // batsman
                        string batsman_base = "";
                        // Past the batting order, the batsman comes from team players not yet in
                        // it, kept in team list order. Example: with 4 in the order and iIdx2 = 6,
                        // the third such player is shown.
                        if (iIdx2 >= parent.InningStatistics[iIdx].BattingOrder.Count)
                        {
                            List<string> tobat = new List<string>();
                            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
                            {
                                bool add = true;
                                for (int j=0;j<parent.InningStatistics[iIdx].BattingOrder.Count;j++)
                                {
                                    if (TeamManager.Instance.TeamList[team].Players[i].CompareTo(parent.InningStatistics[iIdx].BattingOrder[j]) == 0)
                                    {
                                        add = false;
                                        break;
                                    }
                                }
                                if (add == true)
                                {
                                    tobat.Add(TeamManager.Instance.TeamList[team].Players[i]);
                                }
                            }
                            batsman_base = tobat[iIdx2 - parent.InningStatistics[iIdx].BattingOrder.Count];
                        }
                        else
                        {
                            // Resolves the -1 left by the first-run search to the first batsman.
                            if (iIdx2 == -1)
                            {
                                iIdx2 = 0;
                            }
                            batsman_base = iIdx2 < parent.InningStatistics[iIdx].BattingOrder.Count ? parent.InningStatistics[iIdx].BattingOrder[iIdx2] : "";
                        }
                        if (batsman_base.Length > 0)
                        {
                            string batsman = batsman_base;
                            // Shortens multi-word names to an initial plus the remaining words:
                            // "Alpha Beta Gamma" becomes "A Beta Gamma". A single word is shown
                            // unchanged.
                            string[] sn = batsman.Split(' ');
                            string display_batsman = "";
                            if (sn.Length > 1)
                            {
                                display_batsman += sn[0][0];
                                for (int i = 1; i < sn.Length; i++)
                                {
                                    display_batsman += " " + sn[i];
                                }
                            }
                            else
                            {
                                display_batsman = batsman_base;
                            }
                            string hand = display_batsman + " ";
                            if (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[batsman_base].BattingHand ==
                                Cricket.Main.GameObject.PlayerDescription.HandType.Left)
                            {
                                hand += "(left)";
                            }
                            else
                            {
                                hand += "(right)";
                            }

                            // Counts as batted if the batsman has statistics and either has faced
                            // a ball or is one of the two at the crease, so a new batsman on 0 (0)
                            // still shows a score.
                            bool batted = (parent.InningStatistics[iIdx].Batsman.ContainsKey(batsman_base) &&
                                (parent.InningStatistics[iIdx].Batsman[batsman_base].Balls > 0 ||
                                batsman_base.CompareTo(parent.InningStatistics[iIdx].Batter1) == 0 ||
                                batsman_base.CompareTo(parent.InningStatistics[iIdx].Batter2) == 0));

                            {
                                // Recomputes the highest inning so the caption can tell a finished
                                // inning from the current one.
                                int max = parent.InningNumber;
                                while (max >= parent.InningStatistics.Length) { max--; }
                                while (max > 0 && parent.InningStatistics[max] == null) { max--; }

                                if (parent.IsSplit == true && parent.SplitCount > 0)
                                {
                                    max = 1;
                                }
                                // A batsman with no innings reads "did not bat" in earlier innings
                                // and "still to bat" in the latest one.
                                if (batted)
                                {
                                    hand += " - " + parent.InningStatistics[iIdx].Batsman[batsman_base].Runs + " (" + parent.InningStatistics[iIdx].Batsman[batsman_base].Balls + ")";
                                }
                                else if (iIdx < max)
                                {
                                    hand += " - did not bat";
                                }
                                else
                                {
                                    hand += " - still to bat";
                                }
                            }
                            OpenGL.DrawButton(190, 42, OpenGL.Width - 190, 42 + 35, dark);
                            GameState.DrawOutline(OpenGL.Width / 2 - font.MeasureString(hand)[0] / 2, 42 + 25, hand, Colour.White, font);

                            // Looks at the field from above and to one side, shrunk to 75% in x
                            // and y so the boundary rope fits the panel.
                            OpenGL.Init3D(60.0f, 1.0f, 10000.0f);
                            parent.LookAt(0, Field.Instance.BoundaryRadiusH / 2.0f, 2600, 0, 0, 0, 0, 0, 1);
                            Gl.glScaled(0.75f, 0.75f, 1.0f);
                            Field.Instance.RenderRope();
                            Pitch.Instance.Render(ms, parent.Camera);

                            // Mirrors x before drawing the shot lines.
                            Gl.glScaled(-1.0f, 1.0f, 1.0f);
                            // Stays empty when the batsman has not batted, and that skips the
                            // legend below.
                            List<int> scoring = new List<int>();
                            if (batted == true)
                            {
                                Gl.glLineWidth(2);

                                if (parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots != null)
                                {
                                    // Sorts the run values in ascending order, so the shots are
                                    // drawn and the legend listed from lowest to highest.
                                    foreach (int key in parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots.Keys)
                                    {
                                        scoring.Add(key);
                                    }

                                    for (int i = 0; i < scoring.Count; i++)
                                    {
                                        for (int j = i + 1; j < scoring.Count; j++)
                                        {
                                            if (scoring[j] < scoring[i])
                                            {
                                                int temp = scoring[i];
                                                scoring[i] = scoring[j];
                                                scoring[j] = temp;
                                            }
                                        }
                                    }

                                    foreach (int key in scoring)
                                    {
                                        {
                                            // Each entry under a run value is one shot's path of
                                            // points, drawn as connected segments starting at
                                            // point 0.
                                            for (int i = 0; i < parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key].Count; i++)
                                            {
                                                if (parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i].Count > 0)
                                                {
                                                    int x = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][0].X;
                                                    int y = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][0].Y;
                                                    int z = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][0].Z;
                                                    // Only sixes keep their height. Other shots are
                                                    // flattened onto the ground (z = 0) so they read as
                                                    // ground paths.
                                                    if (key != 6)
                                                    {
                                                        z = 0;
                                                    }
                                                    for (int s = 1; s < parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i].Count; s++)
                                                    {
                                                        int x2 = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][s].X;
                                                        int y2 = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][s].Y;
                                                        int z2 = (int)parent.InningStatistics[iIdx].Batsman[batsman_base].ScoringShots[key][i][s].Z;
                                                        if (key != 6)
                                                        {
                                                            z2 = 0;
                                                        }
                                                        if (key < slice.Length)
                                                        {
                                                            OpenGL.DrawLine3D(x, y, z, x2, y2, z2, this.slice[key]);
                                                        }
                                                        // Carries the end point forward so the next segment
                                                        // starts where this one ended.
                                                        x = x2;
                                                        y = y2;
                                                        z = z2;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (PlayerDescriptionManager.Instance.List[batsman_base].BattingHand ==
                                        Cricket.Main.GameObject.PlayerDescription.HandType.Left)
                                {
                                    Gl.glScalef(-1.0f, 1.0f, 1.0f);
                                }
                                Gl.glLineWidth(1);
                            }

                            // Leaves 3D mode before drawing the 2D legend.
                            OpenGL.Stop3D();
                            {
                                if (scoring.Count > 0)
                                {
                                    Gl.glLineWidth(1);
                                    {
                                        // Lays the legend out as equal columns: width2 is the
                                        // width of "00" plus 50 pixels. Example: with 3 run values
                                        // and "00" 20 pixels wide, width = 2 × 70 + 20 = 160, so
                                        // the legend starts 80 pixels left of centre.
                                        int width = (scoring.Count - 1) * (font.MeasureString("00")[0] + 50) + font.MeasureString("00")[0];
                                        int xl = OpenGL.Width / 2 - width / 2;
                                        // Box height is the font-based height, capped so eleven
                                        // rows would fit in the window below the header.
                                        int boxHeight = Math.Min(font.MeasureString("P")[0] + 20, (OpenGL.Height - 40 - 65) / 11);
                                        int width2 = font.MeasureString("00")[0] + 50;
                                        int hl = OpenGL.Height - boxHeight - 8;
                                        // Two stacked boxes at the bottom of the window: the upper
                                        // one for run values and the lower one for how many shots
                                        // of each.
                                        GameStateMenu.DrawButton4(xl - 5, hl + 2 - boxHeight, xl + width + 5 + font.MeasureString("00")[0], hl);
                                        GameStateMenu.DrawButton3(xl - 5, hl + 2, xl + width + 5 + font.MeasureString("00")[0], hl + boxHeight);
                                        for (int i = 0; i < scoring.Count; i++)
                                        {
                                            Gl.glColor3f(1.0f, 1.0f, 0.0f);
                                            // The run value is drawn in its own line colour, so
                                            // the legend matches the shots.
                                            GameState.DrawOutline(xl + width2 * i, hl - 2, scoring[i].ToString(), this.slice[scoring[i]], font);
                                            int count = 0;
                                            if (batted == true)
                                            {
                                                // The count comes from Breakdown and stays 0 when
                                                // that value has no entry.
                                                if (parent.InningStatistics[iIdx].Batsman[batsman_base].Breakdown.ContainsKey(scoring[i]))
                                                {
                                                    count = parent.InningStatistics[iIdx].Batsman[batsman_base].Breakdown[scoring[i]];
                                                }
                                            }
                                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                                            GameState.DrawOutline(xl + width2 * i, hl + boxHeight - 2, count.ToString(), Colour.White, font);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn(e.StackTrace);
                if (GameInstance.VERBOSE) GameInstance.NOPLn(e.Message);
            }

            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            {
                // The buttons are drawn even after a failure above, so the screen can still be
                // navigated or left.
                for (int i = 0; i < option.Count; i++)
                {
                    option[i].Draw(aq, ms);
                }

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                // The cursor is drawn only on interactive frames; Extract passes ms = 10, so
                // exported images never show it.
                if (ms < 10)
                    SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

                // Fades in once, on the first interactive frame, and faded keeps it from
                // repeating.
                if (ms < 10 && faded == true)
                {
                    faded = false;
                    ModalRenderFadeIn(120);
                }
            }
        }
    }
}
