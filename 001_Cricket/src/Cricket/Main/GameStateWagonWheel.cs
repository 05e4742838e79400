/*
 * Shows a wagon wheel for one batter in one innings: eight coloured sectors with a count in each,
 * a row of how many times the batter scored 0 to 6, off and leg shares, and strike rate.
 * ProcessInput picks the innings and batter on its first call and then builds the arrow buttons
 * through CreateMenu. After that, arrow clicks step iIdx and playerIndex and rebuild the buttons,
 * while any other key or click fades out and leaves the screen. ProcessVisual draws whatever iIdx,
 * playerIndex and team currently hold. Extract reuses that drawing for every batter, reads each
 * frame back from OpenGL into a JPG file and packs the files into a zip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Cricket.Main.GameObject;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using Resources.Sprites;
using Ionic.Zip;

namespace Cricket.Main
{
    /// <summary>
    /// Menu screen whose selection state (iIdx, playerIndex, team) is shared by input handling,
    /// drawing and Extract; CreateMenu must run after iIdx is set because it reads that innings.
    /// </summary>
    class GameStateWagonWheel : GameStateMenu
    {
        /// <summary>
        /// Opaque white, used for the circle behind the sectors and for the spoke lines.
        /// </summary>
        private Colour colour = new Colour(1.0f, 1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Arrow buttons in a fixed order that matches the switch in ProcessInput: 0 previous
        /// innings, 1 next innings, 2 previous batter, 3 next batter.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Index into parent.InningStatistics of the innings on screen; stays -1 until the first
        /// ProcessInput call sets it.
        /// </summary>
        int iIdx = -1;
        /// <summary>
        /// Position in the innings' BattingOrder; values past the end of BattingOrder select team
        /// players who are not in the order yet (see ProcessVisual).
        /// </summary>
        int playerIndex = -1;
        /// <summary>
        /// Key into TeamManager.Instance.TeamList, taken from Team1 of the shown innings by
        /// CreateMenu and by Extract.
        /// </summary>
        private string team = "";
        /// <summary>
        /// Makes the one-time setup in ProcessInput run only on the first call.
        /// </summary>
        private bool firstRun = true;
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

        /// <summary>
        /// Fill colour for each of the eight 45-degree sectors, indexed by sector number in
        /// ProcessVisual; each component is divided by 256.
        /// </summary>
        private Colour[] slice = new Colour[] {
            new Colour(114f / 256f,  68f / 256f,  0.5f  / 256f),
            new Colour( 82.5f / 256f,  94.5f / 256f, 39.5f / 256f),
            new Colour( 13f / 256f,  74.5f / 256f,108.5f / 256f),
            new Colour(101.5f / 256f, 101f / 256f, 79f    / 256f),
            new Colour( 51f / 256f,  73.5f / 256f, 88f    / 256f),
            new Colour(119.5f / 256f,  47f / 256f, 19.5f / 256f),
            new Colour( 52f / 256f, 104.5f / 256f,114f    / 256f),
            new Colour(101.5f / 256f, 125.5f / 256f, 80f    / 256f)
        };

        /// <summary>
        /// Starts true so the first interactive frame runs the fade-in, then is cleared so it runs
        /// only once.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Constructor for GameStateWagonWheel
        /// </summary>
        public GameStateWagonWheel() {}

        /// <summary>
        /// Method will create menu options.
        /// </summary>
        private void CreateMenu()
        {
            // Requires iIdx to point at a non-null innings.
            team = parent.InningStatistics[this.iIdx].Team1;
            // Finds the last innings that can be shown: clamp to the array, then step back over
            // null entries, stopping at 0. Example: InningNumber 3 with entries [a, b, null, null]
            // gives 1.
            int maxInnings = parent.InningNumber;

            while (maxInnings >= parent.InningStatistics.Length) { maxInnings--; }

            while (maxInnings > 0 && parent.InningStatistics[maxInnings] == null) { maxInnings--; }

            // A split match with a positive SplitCount caps navigation at innings 1.
            if (parent.IsSplit && parent.SplitCount > 0) { maxInnings = 1; }

            this.option = new List<MenuOption>();
            // Innings arrows sit at x 155-185 and Width-185 to Width-155 on the top row; the
            // boolean argument is true at the first and last innings.
            this.option.Add( new MenuOptionImage(    155,  2, 185, 32, 0, iIdx  == 0,   "gui", "gui", "prev"));
            this.option.Add( new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, iIdx  == maxInnings, "gui", "gui", "next"));

            // Batter arrows use the same x positions on the second row (y 44-74); the next button
            // is flagged when playerIndex equals parent.ScrollWickets.
            this.option.Add( new MenuOptionImage(    155, 44, 185, 74, 2, playerIndex == 0, "gui", "gui", "prev"));
            this.option.Add( new MenuOptionImage(OpenGL.Width - 190 + 5, 44, OpenGL.Width - 190 + 35, 74, 3, playerIndex == parent.ScrollWickets, "gui", "gui", "next"));
        }

        /// <summary>
        /// Method will process the player input.
        /// </summary>
        /// <param name="ms">Number of milleseconds passed since the last time this method was called.</param>
        public override void ProcessInput(float ms)
        {
            // Same bound as in CreateMenu; latestInnings keeps the value from before the split
            // cap, so the first run opens on the latest real innings.
            int maxInnings = parent.InningNumber;
            while (maxInnings >= parent.InningStatistics.Length) { maxInnings--; }

            while (maxInnings > 0 && parent.InningStatistics[maxInnings] == null) { maxInnings--; }

            int latestInnings = maxInnings;

            if (parent.IsSplit && parent.SplitCount > 0) { maxInnings = 1; }

            // First pass only: selects the latest innings and the batter currently on strike. If
            // the facing batter is not in BattingOrder, playerIndex stays -1 and ProcessVisual turns it
            // into 0.
            if (firstRun)
            {
                firstRun = false;
                // The first run expects this innings entry to be present, because it reads Facing
                // and BattingOrder straight away.
                iIdx = latestInnings;
                playerIndex = -1;

                string playerNameFacing = "";
                // Facing 0 means Batter1 is on strike; any other value means Batter2.
                if (parent.InningStatistics[iIdx].Facing == 0) { playerNameFacing = parent.InningStatistics[iIdx].Batter1; }
                else { playerNameFacing = parent.InningStatistics[iIdx].Batter2; }

                for ( int i = 0; i < parent.InningStatistics[iIdx].BattingOrder.Count; i++)
                {
                    if (parent.InningStatistics[iIdx].BattingOrder[i].CompareTo(playerNameFacing) == 0)
                    {
                        playerIndex = i;
                        break;
                    }
                }
                // Called only after iIdx is set, because CreateMenu reads Team1 of that innings.
                CreateMenu();
            }

            // aq holds the hovered button index, or -1 for none; ProcessVisual passes it to each
            // option's Draw for highlighting.
            aq = -1;
            for ( int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    aq = i;
                    break;
                }
            }

            if (SDL.LeftButton && aq != -1)
            {
                // Spins until the button is released, so one press moves exactly one step.
                while (SDL.LeftButton) { SDL.Update(); }

                switch (aq) {
                    // Changing innings resets the batter to the first in the order.
                    case 0: if (iIdx > 0) { iIdx--; playerIndex = 0; CreateMenu(); } break;
                    case 1: if (iIdx < maxInnings) { iIdx++; playerIndex = 0; CreateMenu(); } break;
                    case 2: if (playerIndex > 0) { playerIndex--; CreateMenu(); } break;
                    // Batter index stays within 0..10, eleven slots; at 10 the next arrow does
                    // nothing.
                    case 3: if (playerIndex < 10) { playerIndex++; CreateMenu(); } break;
                }
                return;
            }
            
            // Any key or click that reaches this point leaves the screen. The arrow handling above
            // returns early, so the click that moved an arrow does not reach this point.
            if (!SDL.KeyPressed && !SDL.MouseClicked) { return; }
            // Waits for every key and button to be released so the press is not picked up by the
            // next state.
            while (SDL.KeyPressed || SDL.MouseDown) { SDL.Update(); }

            ModalRenderFadeOut(120);

            // Copy of the state stack, searched for a match-state screen and for any state derived
            // from GameStateMenu.
            GameState[] state = parent.State.ToArray();
            bool contains = false;

            for ( int i = 0; i < state.Length; i++)
            {
                if (state[i].GetType() == typeof(GameStateEndOfMatch) || state[i].GetType() == typeof(GameStateMatchState)) { contains = true; }
            }

            // jump back a multiple states
            bool subState = false;
            for ( int i = 0; i < state.Length; i++) {
                // This class derives from GameStateMenu, so its own entry sets subState if it is
                // on the stack.
                if (state[i].GetType().IsSubclassOf(typeof(GameStateMenu))) { subState = true; }
            }

            // Pops back when the stack has more than two states and one is a menu state, or when
            // an end-of-match or match-state screen exists; otherwise it moves on to bowler
            // selection.
            if ((state.Length > 2 && subState != false) || (contains)) {
                parent.RemoveState();
            } else {
                SwitchState(true, new GameStateChooseBowler());
            }
        }

        /// <summary>
        /// Extract all wagon wheel images to a zip file.
        /// </summary>
        /// <param name="now">Time stamp used in the name of the zip file.</param>
        public unsafe void Extract(DateTime now)
        {
            // Any failure stops the export silently; files written up to that point are neither
            // zipped nor deleted.
            try
            {
                string folder = Game.APPFOLDER;
                // Only the part after APPFOLDER is cleaned: '/' becomes '-' and ':' becomes '.',
                // which keeps DateTime.ToString output usable as a file name without touching the
                // folder path.
                ZipFile z = new ZipFile(folder + (@"\reports\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip").Replace('/', '-').Replace(':', '.'));
                // Prefix of the temporary images, which are written by relative path into the
                // current working directory.
                string temp = "wagonwheel";
                // Records every image added, so they can be deleted once the zip is saved.
                List<string> tempList = new List<string>();

                // Reuses the screen's own drawing. iIdx, playerIndex and team are overwritten for each
                // batter and are not restored afterwards.
                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (i < parent.InningStatistics.Length && parent.InningStatistics[i] != null)
                    {
                        this.iIdx = i;
                        this.team = parent.InningStatistics[this.iIdx].Team1;

                        // Only batters with an entry in Batsman are exported, and names missing
                        // from BattingOrder are skipped by the -1 check.
                        foreach (string name in parent.InningStatistics[i].Batsman.Keys)
                        {
                            // Gives files named like "wagonwheel-<batter>-<innings>.jpg".
                            string end = name + "-" + i;
                            string temp2 = temp + "-" + end;

                            this.playerIndex = -1;
                            for (int j = 0; j < parent.InningStatistics[i].BattingOrder.Count; j++)
                            {
                                if (parent.InningStatistics[i].BattingOrder[j].CompareTo(name) == 0)
                                {
                                    this.playerIndex = j;
                                    break;
                                }
                            }

                            if (playerIndex != -1)
                            {
                                // An ms of 10 fails both "ms < 10" tests in ProcessVisual, so the
                                // images contain no cursor and do not trigger the fade-in.
                                ProcessVisual(10, 1);

                                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);

                                // Four bytes per pixel for the RGBA read-back.
                                byte[] buffer = new byte[OpenGL.Width * OpenGL.Height * 4];
                                // OpenGL returns rows from the bottom of the screen upward.
                                Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, buffer);// Width and Height of the screen

                                using (System.Drawing.Bitmap bi = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))// Create a new bitmap
                                {
                                    System.Drawing.Imaging.BitmapData data = bi.LockBits(new System.Drawing.Rectangle(0, 0, bi.Width, bi.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bi.PixelFormat);

                                    byte* p = (byte*)(void*)data.Scan0;

                                    int length = 0;
                                    for (int y = 0; y < OpenGL.Height; y++)
                                    {
                                        for (int x = 0; x < OpenGL.Width; x++)
                                        {
                                            // Byte 2 of each RGBA pixel (blue) goes into the first
                                            // bitmap byte and byte 0 (red) into the third, because
                                            // 24-bit GDI+ rows store blue, green, red; multiplying
                                            // by 1 and clamping to 255 leaves each value as read.
                                            byte pixRed = (byte)Math.Min(buffer[length + 2] * 1f, 255);
                                            byte pixGreen = (byte)Math.Min(buffer[length + 1] * 1f, 255);
                                            byte pixBlue = (byte)Math.Min(buffer[length] * 1f, 255);

                                            // Flips the image vertically (GL row 0 becomes bitmap
                                            // row Height-1) and uses Stride because rows are
                                            // padded to 4 bytes; for example, a width of 1022
                                            // gives 3066 bytes per row and a stride of 3068.
                                            int offset = (OpenGL.Height - 1 - y) * data.Stride + x * 3;

                                            p[offset] = pixRed;
                                            p[offset + 1] = pixGreen;
                                            p[offset + 2] = pixBlue;
                                            // Advances past the alpha byte, which the 24-bit
                                            // bitmap has no room for.
                                            length += 4;
                                        }
                                    }

                                    bi.UnlockBits(data);
                                    bi.Save(temp2 + ".jpg");

                                    // The zip reads the file when Save runs, so the image must
                                    // stay on disk until then.
                                    z.AddFile(temp2 + ".jpg");
                                    tempList.Add(temp2 + ".jpg");
                                }
                            }
                        }
                    }

                }
                z.Save();

                // Temporary images are removed only after the zip has been written.
                foreach (string s in tempList)
                {
                    File.Delete(s);
                }
            }
            catch (Exception) { }

        }


        /// <summary>
        /// Method will process visual aspects of the game state.
        /// </summary>
        /// <param name="ms">Number of milleseconds that has passed since the last time this method was called.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            //Blank screen in starts
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateWagonWheel))
            {
                // When another state is on top of the stack, for example during an export started
                // elsewhere, only black is drawn.
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);

            OpenGL.DrawBox(0f, 0f, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font _font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // Reading team here depends on CreateMenu or Extract having set it.
            Team temp = TeamManager.Instance.TeamList[team];

            Colour opacity = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, opacity);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            GameState.DrawOutline(200, 25, team, Colour.White, _font);
            // Flag sprite chosen by the team's Animation name, drawn at the right end of the
            // header bar.
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", temp.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, opacity);

            string name = "";
            // The index selects from BattingOrder first, then from team players not in the order.
            // Example: with 4 names in the order, index 6 selects the third remaining player in
            // team-list order.
            if (playerIndex < parent.InningStatistics[iIdx].BattingOrder.Count)
            {
                if (playerIndex == -1) { playerIndex = 0; }
                // An empty BattingOrder gives an empty name, so nothing below is drawn except the
                // buttons and cursor.
                name = playerIndex < parent.InningStatistics[iIdx].BattingOrder.Count ? parent.InningStatistics[iIdx].BattingOrder[playerIndex] : "";
            }
            else
            {
                List<string> players = new List<string>();
                for ( int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
                {
                    bool contains = false;
                    for ( int j = 0; j < parent.InningStatistics[iIdx].BattingOrder.Count; j++)
                    {
                        if (TeamManager.Instance.TeamList[team].Players[i].CompareTo(parent.InningStatistics[iIdx].BattingOrder[j]) == 0) {
                            contains = true;
                            break;
                        }
                    }

                    if (!contains)
                    {
                        players.Add(TeamManager.Instance.TeamList[team].Players[i]);
                    }
                }
                name = players[playerIndex-parent.InningStatistics[iIdx].BattingOrder.Count];
            }

            if (name.Length > 0)
            {
                // Shortens every word but the last few to initials only for the first word: "Alpha
                // Beta Gamma" becomes "A Beta Gamma"; a single word is left unchanged.
                string[] nameArray = name.Split(' ');
                string nameString = "";

                if (nameArray.Length > 1)
                {
                    nameString = nameArray[0][0] + "";
                    for ( int i = 1; i < nameArray.Length; i++) { nameString += " " + nameArray[i]; }
                } else { nameString = name; }

                string statistics = nameString + " ";

                if (PlayerDescriptionManager.Instance.List[name].BattingHand == PlayerDescription.HandType.Left) { statistics += "(left)"; }
                else { statistics += "(right)"; }

                // Ten digit widths; the wheel is shifted this far left of the screen centre.
                int width = _font.MeasureString("0")[0] * 10;

                // Same last-innings bound as in ProcessInput, used to tell "did not bat" from
                // "still to bat".
                int maxInnings = parent.InningNumber;
                while (maxInnings >= parent.InningStatistics.Length) { maxInnings--; }

                while (maxInnings > 0 && parent.InningStatistics[maxInnings] == null) { maxInnings--; }

                if (parent.IsSplit && parent.SplitCount > 0) { maxInnings = 1; }

                try
                {
                    // True when the batter has an entry and has faced a ball or is one of the two
                    // current batters, so a batter at the crease who has not faced yet still shows
                    // figures.
                    bool contains = parent.InningStatistics[iIdx].Batsman.ContainsKey(name) && (parent.InningStatistics[iIdx].Batsman[name].Balls > 0 || name.CompareTo(parent.InningStatistics[iIdx].Batter1) == 0 || name.CompareTo(parent.InningStatistics[iIdx].Batter2) == 0);
                    if (contains)
                    {
                        statistics += " - " + parent.InningStatistics[iIdx].Batsman[name].Runs + " (" + parent.InningStatistics[iIdx].Batsman[name].Balls + ")";
                    } else {
                        // Innings before the last one say "did not bat"; the last one says "still
                        // to bat".
                        if (iIdx < maxInnings) { statistics += " - did not bat"; }
                        else { statistics += " - still to bat"; }
                    }

                    DrawButton6(190, 42, OpenGL.Width - 190, 77, opacity);
                    GameState.DrawOutline(OpenGL.Width / 2 - _font.MeasureString(statistics)[0] / 2, 67, statistics, Colour.White, _font);

                    int small = 100;
                    int large = 140;

                    // Circle of radius 142 drawn under 140-radius sectors, leaving a 2-pixel white
                    // rim.
                    OpenGL.DrawFilledCircle(OpenGL.Width / 2 - width, OpenGL.Height / 2, large + 2, colour, 32);

                    Gl.glLineWidth(2f);
                    for ( int i = 0; i < 8; i++)
                    {
                        // Sector i runs from i/8 to (i+1)/8 of a full turn in radians; for
                        // example, i = 2 covers pi/2 to 3pi/4.
                        float degrees1 = (i+0)/8.0f * 360.0f / 180.0f * (float)Math.PI;
                        float degrees2 = (i+1)/8.0f * 360.0f / 180.0f * (float)Math.PI;

                        OpenGL.DrawSlice(OpenGL.Width / 2 - width, OpenGL.Height / 2, large, degrees1, degrees2, slice[i], 4);
                    }

                    int legSide = 0;
                    int offSide = 0;

                    for ( int i = 0; i < 8; i++)
                    {
                        // Spokes are drawn at each sector edge out to radius 140; each count is
                        // placed at the sector's middle angle at radius 100. For i = 0 that is
                        // 22.5 degrees, about (92, 38) from the centre.
                        float degrees1 = i * 45;
                        float degrees2 = (i + 0.5f) * 45;

                        int aX = (int)(Math.Cos(degrees1 / 180.0f * Math.PI) * large);
                        int aY = (int)(Math.Sin(degrees1 / 180.0f * Math.PI) * large);
                        int bX = (int)(Math.Cos(degrees2 / 180.0f * Math.PI) * small);
                        int bY = (int)(Math.Sin(degrees2 / 180.0f * Math.PI) * small);

                        if (contains && parent.InningStatistics[iIdx].Batsman[name].Wheel.Length > 0)
                        {
                            // Sectors whose middle angle has a non-negative cosine (0, 1, 6, 7)
                            // add to legSide and sectors 2 to 5 add to offSide; a -1 entry
                            // subtracts one.
                            if (Math.Cos(degrees2 / 180.0f * Math.PI) >= 0) { legSide += parent.InningStatistics[iIdx].Batsman[name].Wheel[i]; }
                            else { offSide += parent.InningStatistics[iIdx].Batsman[name].Wheel[i]; }
                        }

                        OpenGL.DrawLine(OpenGL.Width / 2 - width, OpenGL.Height / 2, OpenGL.Width / 2 + aX - width, OpenGL.Height / 2 + aY, colour);

                        Gl.glDisable(Gl.GL_BLEND);
                        // A -1 count is shown as "?"; with no figures every sector shows "0".
                        if (contains) { GameState.DrawOutline(OpenGL.Width / 2 + bX - _font.MeasureString("0")[0] / 2 - width, OpenGL.Height / 2 + bY + _font.MeasureString("0")[1] / 2, parent.InningStatistics[iIdx].Batsman[name].Wheel[i] != -1 ? parent.InningStatistics[iIdx].Batsman[name].Wheel[i] + "" : "?", Colour.Yellow, _font); }
                        else { GameState.DrawOutline(OpenGL.Width / 2 + bX - _font.MeasureString("0")[0] / 2 - width, OpenGL.Height / 2 + bY + _font.MeasureString("0")[1] / 2, "0", Colour.Yellow, _font); }
                    }

                    Gl.glLineWidth(1.0f);

                    //Print percentages
                    int totalbls = legSide + offSide;
                    int xDiff = 100;
                    // Spacing of the seven run columns (0 to 6) across the width minus 100-pixel
                    // margins and one two-digit width. Example: width 1024 and a "00" width of 20
                    // give (824 - 20) / 6 = 134.
                    int diff2 = ((OpenGL.Width - xDiff - xDiff) - _font.MeasureString("00")[0]) / 6;
                    // Row height is the smaller of the width of "P" plus 20 and one eleventh of
                    // the height left after 105 pixels. Example: height 768 gives 663 / 11 = 60.
                    int spriteHeight = Math.Min(_font.MeasureString("P")[0] + 20, (OpenGL.Height - 40 - 65) / 11);

                    // The bottom table has a header row of run values with a row of counts below
                    // it, ending 8 pixels above the bottom edge.
                    int yDiff = OpenGL.Height - spriteHeight - 8;

                    DrawButton4(xDiff - 5, yDiff + 2 - spriteHeight, xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0], yDiff);
                    DrawButton3(xDiff - 5, yDiff + 2, xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0], yDiff + spriteHeight);

                    for ( int i = 0; i < 7; i++)
                    {
                        Gl.glColor3f(1, 1, 0);
                        GameState.DrawOutline(xDiff + diff2 * i, yDiff - 5, i + "", Colour.Yellow, _font);

                        // How many times the batter scored exactly i runs, or 0 when there is no
                        // entry or no figures.
                        int runCount = (contains) ? parent.InningStatistics[iIdx].Batsman[name].Breakdown.ContainsKey(i) ? parent.InningStatistics[iIdx].Batsman[name].Breakdown[i] : 0 : 0;

                        Gl.glColor3f(1, 1, 1);
                        GameState.DrawOutline(xDiff + diff2 * i, yDiff + spriteHeight - 5, runCount + "", Colour.White, _font);
                    }

                    // The side table has three rows (Off, Leg, SR), is 100 pixels wide, sits
                    // around mid-height and has the same right edge as the bottom table.
                    yDiff = (int)(OpenGL.Height / 2 - spriteHeight * 1.5f) + spriteHeight;

                    DrawButton4(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] -100, yDiff + 2 - spriteHeight, xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0], yDiff);
                    DrawButton3(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] -100, yDiff + 2, xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0], yDiff + spriteHeight);
                    DrawButton4(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] -100, yDiff + 2 + spriteHeight, xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0], yDiff + spriteHeight * 2);

                    Gl.glColor3f(1, 1, 0);
                    GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 95 , yDiff - 5, "Off", Colour.Yellow, _font);
                    GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 95, yDiff + spriteHeight - 5, "Leg", Colour.Yellow, _font);
                    GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 95, yDiff + spriteHeight*2 - 5, "SR", Colour.Yellow, _font);
                    
                    Gl.glColor3f(1, 1, 1);

                    // Integer percentages that truncate: 3 and 5 give 37% and 62%. With a total of
                    // 0 the raw sums are kept.
                    if (totalbls > 0)
                    {
                        legSide = legSide * 100 / totalbls;
                        offSide = offSide * 100 / totalbls;
                    }

                    // The "Off" row prints legSide and the "Leg" row prints offSide, so after this
                    // swap a right-hander's Off row shows the share of sectors 2 to 5 and a
                    // left-hander's shows the share of sectors 0, 1, 6 and 7.
                    if (PlayerDescriptionManager.Instance.List[name].BattingHand == PlayerDescription.HandType.Right)
                    {
                        int swap = offSide;
                        offSide = legSide;
                        legSide = swap;
                    }

                    // A negative share, which -1 entries can produce, is shown as "?".
                    GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 45, yDiff - 5, legSide >= 0 ? legSide + "%" : "?", Colour.White, _font);
                    GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 45, yDiff + spriteHeight - 5, offSide >= 0 ? offSide + "%" : "?", Colour.White, _font);

                    if (contains == true && parent.InningStatistics[iIdx].Batsman[name].Balls > 0)
                    {
                        // Strike rate is runs per 100 balls to two decimals: 37 runs off 50 balls
                        // gives 74.00.
                        GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 45, yDiff + spriteHeight * 2 - 5, (parent.InningStatistics[iIdx].Batsman[name].Runs * 100f / parent.InningStatistics[iIdx].Batsman[name].Balls).ToString("f2"), Colour.White, _font);
                    }
                    else
                    {
                        GameState.DrawOutline(xDiff + diff2 * 6 + 5 + _font.MeasureString("00")[0] - 45, yDiff + spriteHeight * 2 - 5, "0.00", Colour.White, _font);
                    }


                } catch (Exception ex) {
                    // Drawing errors are only logged, and only when VERBOSE is set; the buttons
                    // and cursor below are still drawn.
                    if (GameInstance.VERBOSE) GameInstance.NOPLn(ex.StackTrace);
                    if (GameInstance.VERBOSE) GameInstance.NOPLn(ex.Message);
                }
            }
            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            for ( int i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // Real frames pass a small ms and get the cursor; Extract passes 10 and does not.
            if (ms < 10)
            {
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            }

            // Fade-in runs on the first frame drawn with ms below 10 and is then disabled by
            // faded.
            if (ms < 10 && faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
