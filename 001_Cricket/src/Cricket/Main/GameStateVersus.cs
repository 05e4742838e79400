/*
 * Shows the pre-match versus screen for the batting and bowling teams, then a page of both
 * line-ups, before handing over to the weather state. ProcessInput advances a step counter on a
 * click, a key press or after 30 seconds, fading out and clearing the cached flag meshes. On the
 * second advance, or after 3 seconds in quick simulation, it replaces itself on the parent's state
 * stack with GameStateShowWeather. ProcessVisual draws the page that step selects: step 0 shows
 * headers, waving flags and three rating bars per team, which are computed once from player
 * descriptions and cached; step 1 lists both squads beside smaller flags. RenderFlag keeps each
 * flag's 32 by 32 point grid and wave timer between frames through ref parameters. The faded flag
 * ties the two methods together, so a fade-in runs on the first frame after each fade-out.
 */
using Utility.Graphics;
using Resources.Textures;
using Resources.Sprites;
using Utility;
using Utility.Input;
using Tao.Sdl;
using Tao.OpenGl;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Derives from GameStateMenu, which supplies the inherited DrawButton, DrawOutline,
    /// DrawScaledTitle and modal fade helpers used below.
    /// </summary>
    class GameStateVersus : GameStateMenu
    {
        /// <summary>
        /// Random source for the shake jitter: r.Next() % 8 minus 4 gives offsets from -4 to 3
        /// pixels.
        /// </summary>
        private System.Random r = new System.Random();
        /// <summary>
        /// sX and sY are the shake offset applied through glTranslatef to the whole step 0 page;
        /// shake is the milliseconds of shake left and counts down by the frame time.
        /// </summary>
        private float sX = 0f, sY = 0f, shake = 0f;
        private int pool;
        /// <summary>
        /// How many of the three step 0 elements are shown: 0 is the batting header and flag, 1
        /// adds VS, and 2 adds the bowling side. It starts at 2, so all three appear at once, and
        /// the shake handler only raises it while it is below 2.
        /// </summary>
        private int stage = 2;
        /// <summary>
        /// Set when a fade-in is due; ProcessVisual clears it and fades in after drawing. It starts
        /// true, so the first frame fades in.
        /// </summary>
        public bool faded = true;
        private bool waitForUpdate = true;

        /// <summary>
        /// Tick count from SDL_GetTicks when the current step began; it is reset on each advance,
        /// so the 30 second timeout counts per step.
        /// </summary>
        private int start;
        /// <summary>
        /// Batting side cache: t1s holds the three rating sliders and t1v holds the batting,
        /// bowling and fielding averages in that order; both lists are filled once, while empty.
        /// </summary>
        private System.Collections.Generic.List<MenuSlider> t1s = new System.Collections.Generic.List<MenuSlider>();
        private System.Collections.Generic.List<float> t1v = new System.Collections.Generic.List<float>();
        /// <summary>
        /// timer1 holds the milliseconds gathered toward the next flag wave shift. point1 is the
        /// flag's grid of x, y and depth values; null makes RenderFlag rebuild it.
        /// </summary>
        private float timer1 = 0;
        private float[][][] point1;
        /// <summary>
        /// Same cache for the bowling side.
        /// </summary>
        private System.Collections.Generic.List<MenuSlider> t2s = new System.Collections.Generic.List<MenuSlider>();
        private System.Collections.Generic.List<float> t2v = new System.Collections.Generic.List<float>();
        private float timer2 = 0;
        private float[][][] point2;

        private bool synched = false;
        private bool sameScreen = false;
        /// <summary>
        /// Page index: 0 is the versus page, 1 is the line-ups, and above 1 only black is drawn.
        /// </summary>
        private int step = 0;
        private System.DateTime lastCheck = System.DateTime.Now;

        public GameStateVersus() : base()
        {
            // Start time for the 3 second quick simulation exit and the 30 second timeout.
            this.start = Sdl.SDL_GetTicks();
            ao = true;
        }

        public override void ProcessInput(float ms)
        {
            if (ao) { ao = false; }
            // Check if in the 'Quick Simulation mode and after quick time, exit Versus interlude
            if (OptionsManager.Instance.QuickSimulation)
            {
                // In quick simulation the screen leaves once 3000 ms of the current step have
                // passed, with no fade and without waiting for input.
                int now = Sdl.SDL_GetTicks();
                if (now - start > 3000)
                {
                    GameState gamestate = null;

                    gamestate = new GameStateShowWeather();

                    // The weather state replaces this one instead of stacking on top of it; its
                    // Parent is set before it is pushed.
                    this.parent.RemoveState();
                    gamestate.Parent = this.parent;
                    this.parent.State.Push(gamestate);
                    // Return so the click handling below does not run on a state already removed
                    // from the stack.
                    return;
                }
            }

            // Continue when clicked or 30 seconds have passed
            if (SDL.LeftButton || SDL.KeyPressed || Sdl.SDL_GetTicks() - start > 30 * 1000)
            {
                // Wait until the mouse button is released
                while (SDL.LeftButton)
                    SDL.Update();

                // The busy-wait on SDL.Update until the button is released makes one click advance
                // only one step; the fade-out then runs before step changes.
                ModalRenderFadeOut(120.0f);

                // Step 0 to 1 switches to the line-up page; faded makes the next ProcessVisual
                // fade back in.
                step = step + 1;
                faded = true;

                // Reset timers
                start = Sdl.SDL_GetTicks();
                // Clearing the meshes makes RenderFlag rebuild them, because step 1 draws the
                // flags at y 75 with 3 px cells instead of at a quarter height with a
                // width-derived cell size.
                point1 = null;
                point2 = null;

                // On the second advance a second fade-out runs and the weather state takes this
                // state's place.
                if (step > 1)
                { // On second click, change game state
                    ModalRenderFadeOut(120.0f);
                    GameState a = null;

                    a = new GameStateShowWeather();

                    this.parent.RemoveState();
                    a.Parent = this.parent;
                    this.parent.State.Push(a);
                }
            }
        }

        /// <summary>
        /// Draws a team flag as a grid of textured, shaded quads with a travelling wave. point1 and
        /// timer1 are refs to the caller's fields, so each flag's mesh and timer persist between
        /// frames; these parameters shadow the fields of the same names. t1 keys TeamManager's
        /// TeamList, whose Animation names the frame in the flags sheet.
        /// </summary>
        private void RenderFlag(float x1, float y1, int size, ref float[][][] point1, string t1, ref float timer1, float ms)
        {
            int x = (int)x1;
            int y = (int)y1;

            // count points per side give count-1 quads per side. With f and a, column w gets a
            // phase of w/f*a degrees, which is 11.25 degrees per column, so one full sine cycle
            // spans exactly 32 columns.
            int count = 32;
            float f = 4.0f;       // Frequency
            float a = 45.0f;       // Amplitude

            // Frame time builds up here and is used up by the shift below in 5 ms steps.
            timer1 = timer1 + ms;

            string category = "flags";
            string name = TeamManager.Instance.TeamList[t1].Animation;

            Gl.glColor4f(1, 1, 1, 1);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // The texture is bound before glBegin, because binding is not allowed between glBegin
            // and glEnd.
            Gl.glBindTexture(Gl.GL_TEXTURE_2D,
                TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(category).Texture).ID);

            Gl.glBegin(Gl.GL_QUADS);

            // These are the first frame's rectangle in texture pixels; below they are divided by
            // the texture width and height to give 0 to 1 texture coordinates.
            float x1f = SpritesheetManager.Instance.GetSpriteSheet(category).Sprites[category].Animations[name].Frames[0].X1;
            float y1f = SpritesheetManager.Instance.GetSpriteSheet(category).Sprites[category].Animations[name].Frames[0].Y1;
            float x2 = SpritesheetManager.Instance.GetSpriteSheet(category).Sprites[category].Animations[name].Frames[0].X2;
            float y2 = SpritesheetManager.Instance.GetSpriteSheet(category).Sprites[category].Animations[name].Frames[0].Y2;
            float width = TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(category).Texture).Width;
            float height = TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(category).Texture).Height;

            if (point1 == null)
            {
                // Render new flag
                point1 = new float[count][][];

                for (int v = 0; v < count; v++)
                {
                    point1[v] = new float[count][];

                    for (int w = 0; w < count; w++)
                    {
                        point1[v][w] = new float[3];

                        // Grid points are spaced size apart, starting count/2 cells up and left of
                        // (x, y). With x 200 and size 10, columns run from 40 to 350, so the grid
                        // reaches 16 cells left of centre and 15 to the right.
                        point1[v][w][0] = x - (count / 2) * size + w * size;
                        point1[v][w][1] = y - (count / 2) * size + v * size;
                        // Depth is sin(w * 11.25 degrees) * 5, so it ranges from -5 to 5; for w 8
                        // it is sin(90 degrees) * 5 = 5.
                        point1[v][w][2] = (float)System.Math.Sin(((double)w / f) * a / 360.0f * System.Math.PI * 2) * 5.0f;
                    }
                }
            }
            else if (timer1 > 5.0f)
            {
                // Animate flag

                timer1 = timer1 - 5.0f;

                // Shift the wave depth of each row by one marker
                for (int w = 0; w < (int)count; w++)
                {
                    // Each row's depths rotate left by one column, with the first value wrapped to
                    // the end; because the wave has a 32 column period, the wrap is seamless. Only
                    // one shift happens per call, and any extra time stays in timer1 for later
                    // calls. Here w indexes rows, the opposite of the build loop.
                    float temp = point1[w][0][2];

                    for (int v = 0; v < (int)count - 1; v++)
                    {
                        point1[w][v][2] = point1[w][v + 1][2];
                    }

                    point1[w][(int)count - 1][2] = temp;
                }
            }

            // Render
            float distance = 60.0f;
            // Quad (v, w) uses its corners in the order (v,w), (v,w+1), (v+1,w+1), (v+1,w).
            for (int v = 0; v < count - 1; v++)
            {
                for (int w = 0; w < count - 1; w++)
                {
                    // Texture coordinates step across the frame rectangle by 1/count per cell, in
                    // texture pixels.
                    float xF1p = ((float)w) / (float)count * (x2 - x1f) + x1f;
                    float yF1p = ((float)v) / (float)count * (y2 - y1f) + y1f;
                    float xF2p = ((float)(w + 1)) / (float)count * (x2 - x1f) + x1f;
                    float yF2p = ((float)(v + 1)) / (float)count * (y2 - y1f) + y1f;

                    // Each point moves toward the flag centre (x, y) by depth/distance of its
                    // offset from it. A point 120 px left of centre at depth 5 moves 120*5/60 = 10
                    // px toward the centre; at depth -5 it moves 10 px away.
                    float xP1p = (-point1[v][w][0] + x) * (point1[v][w][2]) / (distance)+point1[v][w][0];
                    float yP1p = (-point1[v][w][1] + y) * (point1[v][w][2]) / (distance)+point1[v][w][1];
                    float xP2p = (-point1[v][w + 1][0] + x) * (point1[v][w + 1][2]) / (distance)+point1[v][w + 1][0];
                    float yP2p = (-point1[v][w + 1][1] + y) * (point1[v][w + 1][2]) / (distance)+point1[v][w + 1][1];
                    float xP3p = (-point1[v + 1][w + 1][0] + x) * (point1[v + 1][w + 1][2]) / (distance)+point1[v + 1][w + 1][0];
                    float yP3p = (-point1[v + 1][w + 1][1] + y) * (point1[v + 1][w + 1][2]) / (distance)+point1[v + 1][w + 1][1];
                    float xP4p = (-point1[v + 1][w][0] + x) * (point1[v + 1][w][2]) / (distance)+point1[v + 1][w][0];
                    float yP4p = (-point1[v + 1][w][1] + y) * (point1[v + 1][w][2]) / (distance)+point1[v + 1][w][1];

                    // Shade = 1 - clamp((depth+5)/10, 0, 0.75). Depth -5 gives 1.0, depth 0 gives
                    // 0.5, and depth 2.5 or more gives 0.25, so vertex colours range from a
                    // quarter to full brightness.
                    float pp = 1.0f - System.Math.Min(0.75f, System.Math.Max(0.0f, (point1[v][w][2] + 5.0f) / 10.0f));
                    float p2p = 1.0f - System.Math.Min(0.75f, System.Math.Max(0.0f, (point1[v][w + 1][2] + 5.0f) / 10.0f));
                    float p3p = 1.0f - System.Math.Min(0.75f, System.Math.Max(0.0f, (point1[v + 1][w + 1][2] + 5.0f) / 10.0f));
                    float p4p = 1.0f - System.Math.Min(0.75f, System.Math.Max(0.0f, (point1[v + 1][w][2] + 5.0f) / 10.0f));

                    Gl.glColor3f(pp, pp, pp);
                    Gl.glTexCoord2f(xF1p / width, yF1p / height);
                    Gl.glVertex2f(xP1p, yP1p);

                    Gl.glColor3f(p2p, p2p, p2p);
                    Gl.glTexCoord2f(xF2p / width, yF1p / height);
                    Gl.glVertex2f(xP2p, yP2p);

                    Gl.glColor3f(p3p, p3p, p3p);
                    Gl.glTexCoord2f(xF2p / width, yF2p / height);
                    Gl.glVertex2f(xP3p, yP3p);

                    Gl.glColor3f(p4p, p4p, p4p);
                    Gl.glTexCoord2f(xF1p / width, yF2p / height);
                    Gl.glVertex2f(xP4p, yP4p);
                }
            }

            Gl.glEnd();
            // Texturing is switched off again, so later untextured drawing is not textured.
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }

        /// <summary>
        /// Draws a translucent bar with outlined header text centred in it. The bar spans x1 to x2
        /// narrowed by 35 on each side, and it is widened when the text plus a 50 px margin does
        /// not fit.
        /// </summary>
        public static void DrawHeader(string header, int x1, int y1, int x2)
        {
            x1 += 35;
            x2 -= 35;

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\headerfont.png");
            int[] l = font.MeasureString(header);

            // Example: x1 100 and x2 340 become 135 and 305, an inclusive width of 171. Text 200
            // px wide needs 250, so size is 79 and each side moves out by 79/2 = 39, giving 96 to
            // 344.
            if (x2 - x1 + 1 < l[0] + 50)
            {
                int size;
                size = l[0] + 50 - (x2 - x1 + 1);
                x1 -= size / 2;
                x2 += size / 2;
            }

            // Bar height is the larger of 35 and the text height plus 20, plus 5: text 20 px high
            // gives 45, so g is 22.
            int barHeight = System.Math.Max(35, l[1] + 20) + 5;

            int g = barHeight / 2;

            // The bar starts half a bar height below y1 and is half a bar height tall.
            y1 += g;

            int y2 = y1 + g;

            Gl.glColor4f(1, 1, 1, 0.4f);

            DrawButton(x1, y1, x2, y2);

            // The text is centred horizontally and placed at the bar's vertical centre plus half
            // the text height.
            DrawOutline((x1 + x2) / 2 - l[0] / 2, (y1 + y2) / 2 + l[1] / 2, header, Colour.White, font);
        }

        /// <summary>
        /// Draws one frame of the current step; ms is the frame time, which drives the flag timers,
        /// the shake and the sliders.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.SimulateUntilGame)
            { // Update loader in the background if the simulator is running until the game is loaded
                // Only the loader is updated in this case, and nothing of this page is drawn.
                Game.UpdateLoader(ms, true, 500, true);

                return;
            }

            // If the top of the parent's stack is no longer a GameStateVersus, only the loader is
            // updated.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateVersus))
            { // In the background, the simulator is running and the state has switched from Versus to Weather
                Game.UpdateLoader(ms, true, 500, true);

                return;
            }
            // Once step passes 1, only a black screen is drawn.
            if (step > 1)
            {
                Colour c = Colour.Black;
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, c,
                    c, c, c);
                return;
            }

            // Update backgrounds
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White,
                Colour.White, Colour.White, Colour.White);

            // Background: a white fill, then the 833 by 644 logo centred (416 and 322 are about
            // half of those sizes), then a full-screen box in Game.black over both.
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // Translucent blue-green used for the line-up panels on step 1.
            Colour color = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            // Get font
            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

            if (step == 0)
            {
                // Deal with flags
                string battingTeam = TeamManager.Instance.BattingTeam;
                string bowlingTeam = TeamManager.Instance.BowlingTeam;

                // Compute shake
                if (shake > 0)
                {
                    // While shake is positive, each frame subtracts ms and picks new offsets. When
                    // it runs out, the next stage gets 50 ms of shake until stage reaches 2, after
                    // which the offsets return to 0.
                    shake = shake - ms;

                    sX = -4 + (r.Next() % 8);
                    sY = -4 + (r.Next() % 8);

                    if (shake <= 0)
                    {
                        if (stage < 2)
                        {
                            shake = 50;
                            stage = stage + 1;
                        }
                        else
                        {
                            sX = 0;
                            sY = 0;
                            shake = 0;
                        }
                    }
                }

                // The matrix is pushed so the shake offset covers the headers, flags and sliders;
                // the glPopMatrix after the sliders undoes it.
                Gl.glPushMatrix();
                Gl.glTranslatef(sX, sY, 0);

                if (stage >= 0)
                {
                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    string show = battingTeam;
                    // Names of three or more words shrink to their uppercase initials, so 'Royal
                    // Cricket Club' becomes 'RCC'. One or two word names stay whole and are then
                    // uppercased.
                    if (show.Split(' ').Length > 2)
                    {
                        show = "";

                        for (int i = 0; i < battingTeam.Split(' ').Length; i++)
                        {
                            show = show + char.ToUpper(battingTeam.Split(' ')[i][0]);
                        }
                    }

                    // The header is centred on the left quarter and is 240 px wide before
                    // DrawHeader adjusts it. The flag uses a cell size of Width/3/42, so a width
                    // of 1280 gives 10 px cells and a flag about 310 px across.
                    DrawHeader(show.ToUpper(), OptionsManager.Instance.Width / 4 - 120, OptionsManager.Instance.Height / 2 - 20, OptionsManager.Instance.Width / 4 + 120);

                    RenderFlag(OptionsManager.Instance.Width / 4, OptionsManager.Instance.Height / 4, OptionsManager.Instance.Width / 3 / 42, ref point1, battingTeam, ref timer1, ms);
                }

                if (stage >= 1)
                {
                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    // VS title at the screen centre, drawn at scale 2.
                    GameStateMenu.DrawScaledTitle(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2 + 35, "VS", 2);
                }

                if (stage >= 2)
                {
                    Gl.glColor3f(1.0f, 1.0f, 1.0f);
                    string show = bowlingTeam;
                    if (show.Split(' ').Length > 2)
                    {
                        show = "";

                        for (int i = 0; i < bowlingTeam.Split(' ').Length; i++)
                        {
                            show = show + char.ToUpper(bowlingTeam.Split(' ')[i][0]);
                        }
                    }

                    // Mirrors the batting side on the right three-quarter point.
                    DrawHeader(show.ToUpper(), OptionsManager.Instance.Width * 3 / 4 - 120, OptionsManager.Instance.Height / 2 - 20, OptionsManager.Instance.Width * 3 / 4 + 120);

                    RenderFlag(OptionsManager.Instance.Width * 3 / 4, OptionsManager.Instance.Height / 4, OptionsManager.Instance.Width / 3 / 42, ref point2, bowlingTeam, ref timer2, ms);
                }

                // Compute team stats

                // Team 1
                if (t1v.Count == 0)
                {

                    // The three averages are computed only once; after that the non-empty list
                    // serves as a cache for later frames.
                    t1v.Add(0);
                    t1v.Add(0);
                    t1v.Add(0);

                    int count = 0;
                    // Two index permutations of the squad: battingOrder is ordered by Timing and
                    // bowlingOrder by Skill, both descending.
                    int[] battingOrder = new int[TeamManager.Instance.TeamList[battingTeam].Players.Count];
                    int[] bowlingOrder = new int[TeamManager.Instance.TeamList[battingTeam].Players.Count];

                    for (int j = 0; j < TeamManager.Instance.TeamList[battingTeam].Players.Count; j++)
                    {
                        battingOrder[j] = j;
                        bowlingOrder[j] = j;
                    }

                    // Selection sort: for each slot i, any later player with a strictly higher
                    // value is swapped in and p1 or p2 is updated to match, so slot i ends up
                    // holding the maximum of the rest. Ties keep the earlier index.
                    for (int i = 0; i < TeamManager.Instance.TeamList[battingTeam].Players.Count; i++)
                    {
                        string p1 = TeamManager.Instance.TeamList[battingTeam].Players[battingOrder[i]];
                        string p2 = TeamManager.Instance.TeamList[battingTeam].Players[bowlingOrder[i]];

                        for (int j = i + 1; j < TeamManager.Instance.TeamList[battingTeam].Players.Count; j++)
                        {
                            string p1R = TeamManager.Instance.TeamList[battingTeam].Players[battingOrder[j]];
                            string p2R = TeamManager.Instance.TeamList[battingTeam].Players[bowlingOrder[j]];

                            if (PlayerDescriptionManager.Instance.List[p1R].Timing > PlayerDescriptionManager.Instance.List[p1].Timing)
                            {
                                int temp = battingOrder[i];
                                battingOrder[i] = battingOrder[j];
                                battingOrder[j] = temp;
                                p1 = TeamManager.Instance.TeamList[battingTeam].Players[battingOrder[i]];
                            }
                            if (PlayerDescriptionManager.Instance.List[p2R].Skill > PlayerDescriptionManager.Instance.List[p2].Skill)
                            {
                                int temp = bowlingOrder[i];
                                bowlingOrder[i] = bowlingOrder[j];
                                bowlingOrder[j] = temp;
                                p2 = TeamManager.Instance.TeamList[battingTeam].Players[bowlingOrder[i]];
                            }
                        }
                    }

                    // Batting is the mean Timing/100 of the top five, always divided by 5. Bowling
                    // is the mean Skill/100 of the top four in Test mode and the top five
                    // otherwise. Fielding is the mean Accuracy/100 over the whole squad. Example:
                    // top Timing values 80, 70, 60, 50 and 40 sum to 3.0, and 3.0/5 = 0.6, shown
                    // as 60.00.
                    for (int i = 0; i < TeamManager.Instance.TeamList[battingTeam].Players.Count; i++)
                    {
                        string p2 = TeamManager.Instance.TeamList[battingTeam].Players[bowlingOrder[i]];
                        string p1 = TeamManager.Instance.TeamList[battingTeam].Players[battingOrder[i]];

                        if (i < 5)
                        {
                            t1v[0] = t1v[0] + PlayerDescriptionManager.Instance.List[p1].Timing / 100f;
                        }

                        // count records how many bowlers were added, so a squad smaller than the
                        // limit is averaged over the bowlers actually counted.
                        if (i < (parent.Mode == GameInstance.GameMode.Test ? 4 : 5))
                        {
                            count = count + 1;
                            t1v[1] = t1v[1] + PlayerDescriptionManager.Instance.List[p2].Skill / 100f;
                        }

                        t1v[2] = t1v[2] + PlayerDescriptionManager.Instance.List[p2].Accuracy / 100f;
                    }

                    t1v[0] /= 5;
                    t1v[1] /= count;
                    t1v[2] /= TeamManager.Instance.TeamList[battingTeam].Players.Count;
                }

                // Team 2
                if (t2v.Count == 0)
                {

                    // Same computation for the bowling team. Inside the summing loop, p1 and p2
                    // swap roles compared with team 1 but feed the same measures.
                    t2v.Add(0);
                    t2v.Add(0);
                    t2v.Add(0);

                    int count = 0;
                    int[] battingOrder = new int[TeamManager.Instance.TeamList[bowlingTeam].Players.Count];
                    int[] bowlingOrder = new int[TeamManager.Instance.TeamList[bowlingTeam].Players.Count];

                    for (int j = 0; j < TeamManager.Instance.TeamList[bowlingTeam].Players.Count; j++)
                    {
                        battingOrder[j] = j;
                        bowlingOrder[j] = j;
                    }
                    // If any lookup throws, the catch writes an empty line and the sums gathered
                    // so far are still averaged below.
                    try
                    {
                        for (int i = 0; i < TeamManager.Instance.TeamList[bowlingTeam].Players.Count; i++)
                        {
                            string p1 = TeamManager.Instance.TeamList[bowlingTeam].Players[battingOrder[i]];
                            string p2 = TeamManager.Instance.TeamList[bowlingTeam].Players[bowlingOrder[i]];

                            for (int j = i + 1; j < TeamManager.Instance.TeamList[bowlingTeam].Players.Count; j++)
                            {
                                string p1R = TeamManager.Instance.TeamList[bowlingTeam].Players[battingOrder[j]];
                                string p2R = TeamManager.Instance.TeamList[bowlingTeam].Players[bowlingOrder[j]];

                                if (PlayerDescriptionManager.Instance.List[p1R].Timing > PlayerDescriptionManager.Instance.List[p1].Timing)
                                {
                                    int temp = battingOrder[i];
                                    battingOrder[i] = battingOrder[j];
                                    battingOrder[j] = temp;
                                    p1 = TeamManager.Instance.TeamList[bowlingTeam].Players[battingOrder[i]];
                                }
                                if (PlayerDescriptionManager.Instance.List[p2R].Skill > PlayerDescriptionManager.Instance.List[p2].Skill)
                                {
                                    int temp = bowlingOrder[i];
                                    bowlingOrder[i] = bowlingOrder[j];
                                    bowlingOrder[j] = temp;
                                    p2 = TeamManager.Instance.TeamList[bowlingTeam].Players[bowlingOrder[i]];
                                }
                            }
                        }

                        for (int i = 0; i < TeamManager.Instance.TeamList[bowlingTeam].Players.Count; i++)
                        {
                            string p1 = TeamManager.Instance.TeamList[bowlingTeam].Players[bowlingOrder[i]];
                            string p2 = TeamManager.Instance.TeamList[bowlingTeam].Players[battingOrder[i]];

                            if (i < 5)
                            {
                                t2v[0] = t2v[0] + PlayerDescriptionManager.Instance.List[p2].Timing / 100f;
                            }

                            if (i < (parent.Mode == GameInstance.GameMode.Test ? 4 : 5))
                            {
                                count = count + 1;
                                t2v[1] = t2v[1] + PlayerDescriptionManager.Instance.List[p1].Skill / 100f;
                            }

                            t2v[2] = t2v[2] + PlayerDescriptionManager.Instance.List[p1].Accuracy / 100f;
                        }
                    }
                    catch (System.Exception)
                    {
                        System.Console.WriteLine("");
                    }

                    t2v[0] /= 5;
                    t2v[1] /= count;
                    t2v[2] /= TeamManager.Instance.TeamList[bowlingTeam].Players.Count;
                }

                // Draw team stats bars
                if (t1s.Count == 0)
                {
                    // Slider colours come from the flag frame's dominant colour, with a variant
                    // 1.25 times brighter as the second colour.
                    Colour dc = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[battingTeam].Animation].Frames[0].DominantColour;
                    Colour dc2 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[battingTeam].Animation].Frames[0].DominantColour.Multiply(1.25f);

                    // Bar rows start 50 px above three quarters of the screen height; each row is
                    // 30 px tall and the rows are 35 px apart.
                    int y = OpenGL.Height * 3 / 4 - 50;

                    int[] o = font.MeasureString("" + (int)(t1v[0] * 100f));
                    font.DrawString((OptionsManager.Instance.Width * 3 / 4 - 100 + OptionsManager.Instance.Width * 3 / 4 + 100) / 2 - o[0] / 2, y + 20 + o[1], "" + (int)(t1v[0] * 100f), 0);

                    // Each slider spans 0 to 1 with the rating as its value, under the left
                    // quarter; the label shows the rating times 100 to two decimals.
                    t1s.Add(new MenuSlider(OptionsManager.Instance.Width / 4 - 100, y + 20, OptionsManager.Instance.Width / 4 + 100, y + 50, 0, 1, t1v[0], 0, "", "BATTING: " + (t1v[0] * 100f).ToString("f2"), dc, dc2));
                    t1s.Add(new MenuSlider(OptionsManager.Instance.Width / 4 - 100, y + 55, OptionsManager.Instance.Width / 4 + 100, y + 85, 0, 1, t1v[1], 0, "", "BOWLING: " + (t1v[1] * 100f).ToString("f2"), dc, dc2));
                    t1s.Add(new MenuSlider(OptionsManager.Instance.Width / 4 - 100, y + 90, OptionsManager.Instance.Width / 4 + 100, y + 120, 0, 1, t1v[2], 0, "", "FIELDING: " + (t1v[2] * 100f).ToString("f2"), dc, dc2));
                }

                if (t2s.Count == 0)
                {
                    Colour dc = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[bowlingTeam].Animation].Frames[0].DominantColour;
                    Colour dc2 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[bowlingTeam].Animation].Frames[0].DominantColour.Multiply(1.25f);

                    int y = OpenGL.Height * 3 / 4 - 50;

                    // Team 2's bars mirror these under the right three-quarter point.
                    t2s.Add(new MenuSlider(OptionsManager.Instance.Width * 3 / 4 - 100, y + 20, OptionsManager.Instance.Width * 3 / 4 + 100, y + 50, 0, 1, t2v[0], 0, "", "BATTING: " + (t2v[0] * 100f).ToString("f2"), dc, dc2));
                    t2s.Add(new MenuSlider(OptionsManager.Instance.Width * 3 / 4 - 100, y + 55, OptionsManager.Instance.Width * 3 / 4 + 100, y + 85, 0, 1, t2v[1], 0, "", "BOWLING: " + (t2v[1] * 100f).ToString("f2"), dc, dc2));
                    t2s.Add(new MenuSlider(OptionsManager.Instance.Width * 3 / 4 - 100, y + 90, OptionsManager.Instance.Width * 3 / 4 + 100, y + 120, 0, 1, t2v[2], 0, "", "FIELDING: " + (t2v[2] * 100f).ToString("f2"), dc, dc2));
                }

                // The sliders are built once but drawn every frame.
                for (int j = 0; j < t1s.Count; j++)
                {
                    t1s[j].Draw(-1, ms);
                }

                for (int j = 0; j < t2s.Count; j++)
                {
                    t2s[j].Draw(-1, ms);
                }

                // Undoes the shake translation pushed before the headers.
                Gl.glPopMatrix();

            }
            else
            {
                string battingTeam2 = TeamManager.Instance.BattingTeam;
                string bowlingTeam2 = TeamManager.Instance.BowlingTeam;

                // Render flags around object
                RenderFlag(OptionsManager.Instance.Width / 4, 75, 3, ref point1, battingTeam2, ref timer1, ms);
                // This call and the one above use 3 px cells, making each flag about 93 px across,
                // centred 75 px from the top above the panels.
                RenderFlag(OptionsManager.Instance.Width * 3 / 4, 75, 3, ref point2, bowlingTeam2, ref timer2, ms);

                // Row spacing fits 11 names between y 150 and 10 px from the bottom, capped at 40.
                // A height of 720 gives 550/11 = 50, capped to 40; a height of 480 gives 310/11 =
                // 28.
                int spacer = System.Math.Min(40, (OptionsManager.Instance.Height - 10 - 10 - 140 - 10) / 11);

                int maxWidth1 = 0;
                int maxWidth2 = 0;

                // Measure the widest player name of each team
                for (int i = 0; i < TeamManager.Instance.TeamList[battingTeam2].Players.Count; i++)
                {
                    // Names of more than one word become the first initial plus the remaining
                    // words, so 'John Smith' becomes 'J Smith' and 'Mary Ann Jones' becomes 'M Ann
                    // Jones'. The drawing loop below repeats the same shortening, so the measured
                    // and drawn strings match.
                    string[] m = TeamManager.Instance.TeamList[battingTeam2].Players[i].Split(' ');
                    string p1 = "";
                    if (m.Length > 1)
                    {
                        p1 = p1 + m[0][0];
                        for (int j = 1; j < m.Length; j++)
                        {
                            p1 = p1 + " " + m[j];
                        }
                    }
                    else
                    {
                        p1 = TeamManager.Instance.TeamList[battingTeam2].Players[i];
                    }

                    // Index i runs over the batting squad but also reads the bowling squad, so the
                    // bowling team must have at least as many players.
                    string[] n = TeamManager.Instance.TeamList[bowlingTeam2].Players[i].Split(' ');
                    string p2 = "";
                    if (n.Length > 1)
                    {
                        p2 = p2 + n[0][0];
                        for (int j = 1; j < n.Length; j++)
                        {
                            p2 = p2 + " " + n[j];
                        }
                    }
                    else
                    {
                        p2 = TeamManager.Instance.TeamList[bowlingTeam2].Players[i];
                    }

                    int[] size = font.MeasureString(p1);
                    if (size[0] > maxWidth1)
                    {
                        maxWidth1 = size[0];
                    }

                    size = font.MeasureString(p2);
                    if (size[0] > maxWidth2)
                    {
                        maxWidth2 = size[0];
                    }
                }

                // Both panels share one width, set by the longer of the two teams' widest names
                // plus 50, so the panels match.
                int width = System.Math.Max(maxWidth1, maxWidth2) + 50;

                // Panels run from y 140 to 10 px above the bottom, 10 px beyond width/2 on each
                // side of their column.
                OpenGL.DrawButton(OptionsManager.Instance.Width / 4 - width / 2 - 10, 140, OptionsManager.Instance.Width / 4 + width / 2 + 10, OpenGL.Height - 10, color);

                OpenGL.DrawButton(OptionsManager.Instance.Width * 3 / 4 - width / 2 - 10, 140, OptionsManager.Instance.Width * 3 / 4 + width / 2 + 10, OpenGL.Height - 10, color);

                // The height of 'P' is added to each row's y of 150 + i*spacer.
                int[] h = font.MeasureString("P");

                for (int i = 0; i < TeamManager.Instance.TeamList[battingTeam2].Players.Count; i++)
                {
                    string[] m = TeamManager.Instance.TeamList[battingTeam2].Players[i].Split(' ');
                    string p1 = "";
                    if (m.Length > 1)
                    {
                        p1 = p1 + m[0][0];
                        for (int j = 1; j < m.Length; j++)
                        {
                            p1 = p1 + " " + m[j];
                        }
                    }
                    else
                    {
                        p1 = TeamManager.Instance.TeamList[battingTeam2].Players[i];
                    }

                    string[] n = TeamManager.Instance.TeamList[bowlingTeam2].Players[i].Split(' ');
                    string p2 = "";
                    if (n.Length > 1)
                    {
                        p2 = p2 + n[0][0];
                        for (int j = 1; j < n.Length; j++)
                        {
                            p2 = p2 + " " + n[j];
                        }
                    }
                    else
                    {
                        p2 = TeamManager.Instance.TeamList[bowlingTeam2].Players[i];
                    }

                    // Each name is centred on its team's column.
                    DrawOutline(OptionsManager.Instance.Width / 4 - font.MeasureString(p1)[0] / 2, 150 + i * spacer + h[1], p1, Colour.White, font);
                    DrawOutline(OptionsManager.Instance.Width * 3 / 4 - font.MeasureString(p2)[0] / 2, 150 + i * spacer + h[1], p2, Colour.White, font);
                }
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The cursor is drawn last so it appears on top of the page.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                // faded is cleared before the fade-in, so the fade-in runs only once per step
                // change and after the frame has been drawn.
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }
    }
}
