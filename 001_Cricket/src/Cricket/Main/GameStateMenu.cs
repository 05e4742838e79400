/*
 * Two menu screens that run as states on a parent stack and return to the previous state when they
 * close. The fielding screen draws a summary of the current innings: the not-out batsmen, the
 * overs, score and extras, a slider for fielding aggression, and an ellipse map of the field that
 * places the nine fielders. The controls screen cycles the control mode of the batting team and of
 * the bowling team, which are stored in TeamManager.Controls. In each class, ProcessInput builds
 * the option list on its first call and turns clicks into actions. ProcessVisual draws the options
 * with the index under the mouse that ProcessInput last found.
 */
using System;
using System.Collections.Generic;
using System.Management;

using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;

namespace Cricket.Main
{
    #region GameStateFieldingManager

    /// <summary>
    /// Menu state for managing the fielding side. Its Return button and the Backspace key both fade
    /// the screen out and pop this state off the parent.
    /// </summary>
    public class GameStateFieldingManager : GameStateMenu
    {
        /// <summary>
        /// Tick count taken when the state is constructed.
        /// </summary>
        long start;

        /// <summary>
        /// idx is the Index of the option under the mouse, or -1 for none. iIdx is the innings
        /// whose statistics are drawn, read again from parent.InningNumber on every frame.
        /// </summary>
        private int idx = -1, iIdx = -1;

        /// <summary>
        /// Shared palette. The light/dark and light2/dark2 pairs alternate across the batsman rows
        /// in ProcessVisual.
        /// </summary>
        protected static Colour select = new Colour(0, 0.69f, 0.73f, 0.5f);
        protected static Colour select2 = new Colour(0, 0, 0.5f, 0);
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.10f, 0.10f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.20f, 0.75f); ///262633

        private Random r = new Random(Sdl.SDL_GetTicks());

        /// <summary>
        /// Rebuilt by CreateMenu, so any earlier list and its options are replaced as a whole.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Aggression slider, created on the first frame ProcessVisual draws and reused after that.
        /// </summary>
        MenuTrackBar barAggro1;

        /// <summary>
        /// While true, the next ProcessVisual call starts a fade-in and sets it back to false, so
        /// the fade runs once.
        /// </summary>
        public bool faded = true;

        public GameStateFieldingManager()
        {
            start = Sdl.SDL_GetTicks();
            // Sets ao so that the first ProcessInput call builds the menu and fixes the innings
            // index.
            ao = true;
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            // Centres one button 100 pixels wide, for example x 350 to 450 on an 800-pixel screen,
            // in the bottom 30 pixel rows (Height-31 to Height-1).
            int h = 100;
            int mid = OpenGL.Width / 2 - h / 2;

            option.Add(new MenuOption(mid, OpenGL.Height - 31, mid + 100, OpenGL.Height - 1, "RETURN", 0));
        }

        public override void ProcessInput(float ms)
        {
            // If the last option reads "Stop" and quick simulation is off, the menu is rebuilt
            // with only the Return button.
            if (option != null && option.Count > 0)
                if (option[option.Count - 1].Text.CompareTo("Stop") == 0 && !parent.QuickSim)
                    CreateMenu();

            // While play or quick simulation runs, every option except the last is disabled. With
            // only Return in the list the loop touches none, so Return stays usable.
            if (option != null && option.Count > 0)
                if (OptionsManager.Instance.Play || parent.QuickSim)
                {
                    for (int i = 0; i < option.Count - 1; i++)
                        option[i].Disabled = true;
                }
                else
                {
                    for (int i = 0; i < option.Count; i++)
                        option[i].Disabled = false;
                }
            
            // One-time setup on the first input pass, driven by the ao flag set in the
            // constructor.
            if (ao)
            {
                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn(parent.QuickSim + " : " + parent.QuickSimInn);

                iIdx = parent.InningNumber;
                CreateMenu();
                ao = false;
            }

            // process any actions
            idx = -1;
            // The first option under the mouse wins, because of the break.
            for (int i = 0; i < option.Count; ++i)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = option[i].Index;
                    break;
                }

            // Backspace closes the screen at once, before any click handling.
            if (SDL.Key(Sdl.SDLK_BACKSPACE))
            {
                ModalRenderFadeOut(120);
                parent.RemoveState();
                return;
            }
            if (SDL.LeftButton)
            {
                if (idx != -1)
                {
                    // Waits for the mouse button to be released so that one click is not handled
                    // again on later frames.
                    while (SDL.LeftButton)
                        SDL.Update();

                    switch (idx)
                    {
                        case 0: // return
                            ModalRenderFadeOut(120);
                            parent.RemoveState();
                            break;
                    }
                }
            }
        }

        public void Render(float ms)
        {
            ProcessVisual(ms, 0.0f);
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state type sits on top of the parent's stack, only the loader is
            // updated and nothing of this screen is drawn.
            if (parent.State.Count > 0 && (parent.State.Peek().GetType() != typeof(GameStateFieldingManager)))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            iIdx = parent.InningNumber;

            // Clears to white, draws the logo, then covers it with the Game.black overlay.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            // Looks up the team by the Team1 index of the current innings statistics.
            Team teama = Cricket.Main.GameObject.TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];
            Colour t = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            int yy_spacing = 30;
            int np = 100;

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, 40 + np, t);

            int yy = 0;

            #region outcomes

            int longest_how_out = 0;
            for (int i = 0; i < teama.Players.Count; i++)
            {
                // Only players who have faced a ball or have a dismissal text count here.
                if ((parent.InningStatistics[iIdx].Batsman.ContainsKey(teama.Players[i]) && (parent.InningStatistics[iIdx].Batsman[teama.Players[i]].Balls > 0 || parent.InningStatistics[iIdx].Batsman[teama.Players[i]].HowOut.Length != 0)))
                {
                    int[] tsize = font.MeasureString(parent.InningStatistics[iIdx].Batsman[teama.Players[i]].HowOut);
                
                    if (tsize[0] > longest_how_out)
                        longest_how_out = tsize[0];
                }
            }

            int j = 0;
            int ii = 0;
                        
            Gl.glLineWidth(1);
            Gl.glDisable(Gl.GL_BLEND);

            Gl.glTranslatef(0, yy + 5, 0);

            List<string> batted = new List<string>();
            
            // Walks the batting order and skips any name already seen. Only batsmen with an empty
            // HowOut, that is still in, get a row. The loop stops once two rows are drawn.
            for (int i = 0; i < parent.InningStatistics[iIdx].BattingOrder.Count; i++)
            {
                string batsmanName = parent.InningStatistics[iIdx].BattingOrder[i];

                if (batted.Contains(batsmanName))
                    continue;

                batted.Add(batsmanName);

                string nameActual = batsmanName;
                string[] split = batsmanName.Split(' ');

                // Shortens names with more than one word to an initial plus the other words, for
                // example "Alpha Beta Gamma" becomes "A Beta Gamma".
                if (split.Length > 1)
                {
                    batsmanName = "" + split[0][0];
                    for (int j2 = 1; j2 < split.Length; j2++)
                        batsmanName += " " + split[j2];
                }

                // Marks the striker with "*". Facing 0 must match Batter1 and Facing 1 must match
                // Batter2, and the comparison uses the full name, not the shortened one.
                if (parent.InningStatistics[iIdx].Batter1 != null && parent.InningStatistics[iIdx].Facing == 0 && string.Compare(parent.InningStatistics[iIdx].Batter1, nameActual) == 0)
                    batsmanName += "*";
                else if (parent.InningStatistics[iIdx].Batter2 != null && parent.InningStatistics[iIdx].Facing == 1 && string.Compare(parent.InningStatistics[iIdx].Batter2, nameActual) == 0)
                    batsmanName += "*";
                if (parent.InningStatistics[iIdx].Batsman[nameActual].HowOut.Length == 0)
                {
                    // Row ii covers y 42+30*(ii-1) to 70+30*ii, so row 0 spans 42 to 70 and row 1
                    // spans 72 to 100. Even and odd j alternate the colours.
                    OpenGL.DrawBox(13, 42 + yy_spacing + (ii - 1) * yy_spacing, OpenGL.Width - yy_spacing / 2, 40 + yy_spacing + ii * yy_spacing, (j % 2 == 0 ? light : dark), (j % 2 == 0 ? light2 : dark2));

                    Gl.glColor3f(1, 1, 1);

                    // The right-aligned text is runs with balls in brackets, followed by the
                    // centred boundary counts and the name on the left.
                    string end = (parent.InningStatistics[iIdx].Batsman[nameActual].Runs) + " (" + parent.InningStatistics[iIdx].Batsman[nameActual].Balls + ")";
                    int[] tsize = font.MeasureString(end);
                    GameState.DrawOutline(OpenGL.Width - 20 - tsize[0], 38 + yy_spacing + ii * yy_spacing, end, Colour.White, font);

                    end = "" + parent.InningStatistics[iIdx].Batsman[nameActual].Fours + "x4, " + parent.InningStatistics[iIdx].Batsman[nameActual].Sixes + "x6";
                    tsize = font.MeasureString(end);
                    GameState.DrawOutline(OpenGL.Width / 2 - tsize[0] / 2, 38 + yy_spacing + ii * yy_spacing, end, Colour.White, font);

                    GameState.DrawOutline(20, 38 + yy_spacing + ii * yy_spacing, batsmanName, Colour.White, font);

                    j++;
                    ii++;
                }
                if (j > 1)
                    break;
            }

            #endregion

            Gl.glTranslatef(0, -yy - 5, 0);
            Gl.glDisable(Gl.GL_BLEND);

            // 40 + 30 + 60 = 130, just below the two possible batsman rows.
            int yn = 40 + yy_spacing + 2 * yy_spacing;

            // OVERS, EXTRAS, SCORE
            Gl.glColor3f(1, 1, 0);
            // Each total is drawn as a yellow label first and a white value second. The value is
            // placed using the measured width of the full or partial string.
            string text = "OVERS " + parent.InningStatistics[iIdx].Over.Count;
            GameState.DrawOutline(15, yn, "OVERS", Colour.Yellow, font);
            text = "SCORE " + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
            int[] l = font.MeasureString(text);
            // The SCORE label starts where the whole "SCORE r/w" string would begin if
            // right-aligned 15 pixels from the edge. The value is then right-aligned on its own at
            // the same edge.
            GameState.DrawOutline(OpenGL.Width - 15 - l[0], yn, "SCORE", Colour.Yellow, font);
            text = "EXTRAS " + parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")";
            l = font.MeasureString(text);
            // The width of the full extras string is kept so the white value starts right after
            // "EXTRAS " inside that centred span.
            int extras = l[0];
            GameState.DrawOutline(OpenGL.Width / 2 - l[0] / 2, yn, "EXTRAS", Colour.Yellow, font);

            Gl.glColor3f(1, 1, 1);
            l = font.MeasureString("OVERS ");
            GameState.DrawOutline(15 + l[0], yn, "" + parent.InningStatistics[iIdx].Over.Count, Colour.White, font);
            text = "" + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
            l = font.MeasureString(text);
            GameState.DrawOutline(OpenGL.Width - 15 - l[0], yn, parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets, Colour.White, font);
            text = "EXTRAS ";
            l = font.MeasureString(text);
            int st = OpenGL.Width / 2 - extras / 2 + l[0];
            int yy2 = yn;
            GameState.DrawOutline(st, yy2, "" + parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")", Colour.White, font);

            OpenGL.DrawButton(5, yn + yy_spacing / 2, OpenGL.Width - 5, OpenGL.Height - 41, t);

            // Moves down by 20 plus the text height of "EXTRAS ", the last string measured.
            yn += 20 + l[1];

            // aggression of fielding players
            #region fielding aggro

            int fieldingplr = parent.InningStatistics[parent.InningNumber].Facing;
            // The batsman named here comes from the current innings' Facing index, and his name
            // labels the section. The same name becomes ManagePlayer further down.
            string name = parent.Batsman[fieldingplr].Name;

            int xx = 13;

            Gl.glColor3f(1, 1, 0);
            GameState.DrawOutline(xx, yn, "Fielding - " + name, Colour.Yellow, font);
            Gl.glColor3f(1, 1, 1);

            yn += yy_spacing;

            GameState.DrawOutline(xx, yn, "Fielding Aggressiveness", Colour.White, font);

            yn += 5;

            // The slider is made once, covering 0 to 50, and starts at half the stored
            // FieldAggression. Later values from Update are doubled before they are stored.
            if (barAggro1 == null)
                barAggro1 = new MenuTrackBar(xx, yn, OpenGL.Width / 2 - 10, yn + 20, 0, 50, parent.InningStatistics[parent.InningNumber].FieldAggression / 2, 1);

            // Leaves room below the slider before the field map.
            yn += yy_spacing + 10;

            Gl.glColor3f(1, 1, 1);
            barAggro1.Draw();

            int value = barAggro1.Update();
            if (value != -1)
            {
                // Slider values run 0 to 50, so FieldAggression is stored in the range 0 to 100.
                // For example, slider 30 is stored as 60.
                parent.InningStatistics[parent.InningNumber].FieldAggression = value * 2;
            }

            #endregion

            // the fielding rendering!
            int maxY = (OptionsManager.Instance.Height - yn - 46) / 2;
            // The map's radii are half of the space left: maxY comes from the height below yn
            // minus 46, and maxX from the width minus 20.
            int maxX = (OptionsManager.Instance.Width - 20) / 2;
            yn += yy_spacing + 10;

            Gl.glTranslatef(0, yn, 0);
            // If the height is too small for a 16:9 shape, maxX is reduced to match. For example,
            // maxY 180 and maxX 500 give 0.36, which is below 0.5625, so maxX becomes 320.
            if ((float)maxY / (float)maxX < 9f / 16f)
                maxX = (int) ((float)maxY * 16f / 9f);

            Colour FieldingZoneCol = new Colour(0, 0.25f, 0, 0.5f);
            Colour FieldingZoneCol2 = new Colour(0, 0.5f, 0, 0.5f);
            // Outer and inner ellipses share a centre at screen x Width/2 and map y maxY/2, with
            // the inner one at half the radii.
            OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, maxY / 2, maxX, maxY, FieldingZoneCol, 32);
            OpenGL.DrawFilledCircle(OptionsManager.Instance.Width / 2, maxY / 2, maxX / 2, maxY / 2, FieldingZoneCol2, 32);

            Gl.glLineWidth(2f);
            OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, maxY / 2, maxX, maxY, Colour.White, 32);
            OpenGL.DrawEllipse(OptionsManager.Instance.Width / 2, maxY / 2, maxX / 2, maxY / 2, Colour.Grey, 32);
            Gl.glLineWidth(1f);

            FieldingZoneCol = null; FieldingZoneCol2 = null;
            int x = (int)Pitch.Instance.Position.X, y = (int)Pitch.Instance.Position.Y, mx = (int)Field.Instance.BoundaryRadius, my = (int)Field.Instance.BoundaryRadius;
            int tmp = 0;

            Colour FieldingZoneCol3 = new Colour(0.95f, 0.5f, 0.5f, 1);
            var pitchScaleX = SpritesheetManager.Instance.GetSpriteSheet(Pitch.Instance.Sheet).Sprites[Pitch.Instance.Sprite].Animations[Pitch.Instance.Animation].Frames[0].Width / Field.Instance.BoundaryRadiusW;
            var pitchScaleY = SpritesheetManager.Instance.GetSpriteSheet(Pitch.Instance.Sheet).Sprites[Pitch.Instance.Sprite].Animations[Pitch.Instance.Animation].Frames[0].Height / Field.Instance.BoundaryRadiusH;
            // Converts the pitch rectangle from field units to map pixels by scaling x with
            // maxX/BoundaryRadiusW and y with maxY/BoundaryRadiusH.
            int minx = (int)((float)maxX / (float)Field.Instance.BoundaryRadiusW *
                            (Pitch.Instance.Position.X));
            int miny = (int)((float)maxY / (float)Field.Instance.BoundaryRadiusH *
                            (Pitch.Instance.Position.Y));
            int maxx = (int)((float)maxX / (float)Field.Instance.BoundaryRadiusW *
                            (Pitch.Instance.Position.X + (float)PitchDescription.PITCH_WIDTH));
            int maxy = (int)((float)maxY / (float)Field.Instance.BoundaryRadiusH *
                            (Pitch.Instance.Position.Y + (float)PitchDescription.PITCH_LENGTH));

            // Shifts the origin to the ellipse centre so the pitch coordinates are taken relative
            // to it, then shifts back.
            Gl.glTranslatef((float) OptionsManager.Instance.Width / 2f, (float) maxY / 2f, 0);
            SpritesheetManager.Instance.GetSpriteSheet("pitch").BlitSpriteScale2D("pitch",
                "base", 0, minx, miny, maxx - minx + 1, maxy - miny + 1);
            Gl.glTranslatef((float) -OptionsManager.Instance.Width / 2f, (float) -maxY / 2f, 0);
            
            BatsmanStatistics bstat = parent.InningStatistics[parent.InningNumber].Batsman[name];
            float max = 0;
            foreach(string key in bstat.RunsScored.Keys)
                if (bstat.RunsScored[key] > max)
                    max = bstat.RunsScored[key];


            Gl.glColor4f(1, 1, 1, 1);
            // Records the striker's name as ManagePlayer on the current innings statistics on
            // every frame.
            parent.InningStatistics[parent.InningNumber].ManagePlayer = name;
            // Shrink factor for fielder distances. Aggression 0 gives 1, 60 gives 0.85 and 100
            // gives 0.75, so more aggression draws fielders up to a quarter closer to the centre.
            float tf = 1f - 0.25f * ((float)parent.InningStatistics[parent.InningNumber].FieldAggression / 100f);
            
            // draw all the fielders
            for (int n = 0; n < 9; n++)
            {
                // can use y_adj and x_adj to determine it's distance from the center point of the map - then draw it around center point
                // all done with polar co-ords!
                float x_adj = parent.Fielder[n].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
                // Each fielder's offset from the middle of the pitch becomes an angle from Atan2,
                // moved into the range 0 to 2π, and a distance scaled by tf. These are then mapped
                // onto the ellipse with the same per-axis scale as the pitch. For example, an
                // offset of (0, 50) gives an angle of π/2, then 42.5 at tf 0.85, then y = maxY/2 +
                // 42.5/BoundaryRadiusH*maxY.
                float y_adj = parent.Fielder[n].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
                float dir = (float)Math.Atan2(y_adj, x_adj);
                if (dir < 0)
                    dir = dir + (float) Math.PI * 2f;
                float dist = (float) Math.Sqrt((x_adj * x_adj) + (y_adj * y_adj));
                float maxdist = dist / (float) Field.Instance.BoundaryRadius;
                dist = dist * tf;
                
                tmp = OpenGL.Width / 2 + (int) (Math.Cos(dir) * dist / (float) Field.Instance.BoundaryRadiusW * maxX);
                int fy = maxY / 2 + (int) (Math.Sin(dir) * dist / (float) Field.Instance.BoundaryRadiusH * maxY);

                OpenGL.DrawFilledCircle(tmp, fy, 6, Colour.Yellow, 6);
            }

            // Undoes the translation applied before the map, so the buttons and cursor are drawn
            // in screen coordinates.
            Gl.glTranslatef(0, -yn, 0);

            // render buttons
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(idx, ms);

            // render cursor
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // Triggers the one-time fade-in after the first full frame has been drawn.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }

    #endregion

    #region GameStateInGameControls

    /// <summary>
    /// Dialog for switching the human, management or computer control of the batting and bowling
    /// teams.
    /// </summary>
    public class GameStateInGameControls : GameStateMenu
    {
        private int idx2 = -1;
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// firstRun delays building the menu until the first ProcessInput call. animate asks the
        /// next ProcessVisual to play the slide-in.
        /// </summary>
        private bool firstRun = true;
        private bool animate = true;

        public GameStateInGameControls()
        {

        }

        /**
         * Creates the menu with the control mode of the batting and bowling team.
         **/
        private void CreateMenu()
        {
            option = new List<MenuOption>();

            // Stacks three 30-pixel rows 35 pixels apart, starting 50 pixels above the vertical
            // middle of the area below y 20. For example, a height of 620 gives rows at 270, 305
            // and 340.
            int y = 20 + (OpenGL.Height - 20) / 2 - 20 - 2 * 15;

            // Each image list shows three icons. It opens at the team's current Control value cast
            // to int, and its index doubles as the action code.
            option.Add(new MenuOptionImageList(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, TeamManager.Instance.BattingTeam, 0, false, "gui", "gui", new string[3] { "humankeyboard", "manage", "cpu" }, (int)TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam], new string[3] { "Keyboard", "Management mode", "Computer" }));
            y += 15 + 20;
            option.Add(new MenuOptionImageList(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, TeamManager.Instance.BowlingTeam, 1, false, "gui", "gui", new string[3] { "humankeyboard", "manage", "cpu" }, (int)TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam], new string[3] { "Keyboard", "Management mode", "Computer" }));
            y += 15 + 20;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "OK", 2));
        }

        /**
         * Main ogl update process, handles cursor visual and application state changes for next step(s).
         **/
        public override void ProcessInput(float ms)
        {
            if (firstRun)
            {
                firstRun = false;
                CreateMenu();
            }

            // When the first option's left edge lies left of the screen and no animation is
            // pending, the menu is rebuilt and animate is set again, so the dialog slides back in.
            if (option[0].x1 < 0 && !animate) // reset dialog box if animated in!
            {
                CreateMenu();
                animate = true;
            }

            // process any actions, handled by render
            idx2 = -1;
            // No break here, so if options overlap the last one under the mouse wins.
            for (int i = 0; i < option.Count; ++i)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    idx2 = option[i].Index;

            if (SDL.LeftButton)
            {
                if (idx2 != -1)
                {
                    while (SDL.LeftButton)
                        SDL.Update();

                    switch (idx2)
                    {
                        case 0:
                            // Steps to the next of the three control modes and wraps around, so 2
                            // goes to 0. The menu is then rebuilt so its image shows the new mode.
                            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = (TeamManager.Control)((((int)TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] + 1) % 3));
                            CreateMenu();
                            break;
                        case 1:
                            TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = (TeamManager.Control)((((int)TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] + 1) % 3));
                            CreateMenu();
                            break;
                        case 2:
                            // Slides the options out, redrawing with ProcessVisual, before popping
                            // this state.
                            AnimateOut(option, ProcessVisual);
                            parent.RemoveState();
                            break;
                    }
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2 = 0)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black); // black overhead for transition

            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour textField = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour selectOption = new Colour(0f, 0.69f, 0.73f, 0);

            int[] size = font.MeasureString("ASSIGN CONTROLS");
            GameStateMenu.DrawHeader("RE-ASSIGN CONTROLS");
            
            // Draws the options that are not hovered first and the hovered one last, so it appears
            // on top of the others.
            for (int i = 0; i < option.Count; i++)
            {
                if (idx2 != option[i].Index)
                    option[i].Draw(idx2, ms);
            }

            for (int i = 0; i < option.Count; i++)
            {
                if (idx2 == option[i].Index)
                    option[i].Draw(idx2, ms);
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            // Slide-in runs once, after the first frame is drawn, and ProcessVisual is passed in
            // so the animation can redraw the screen.
            if (animate)
            {
                animate = false;
                AnimateIn(option, this.ProcessVisual);
            }
        }
    }

    #endregion
}
