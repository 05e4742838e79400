/*
 * A pre-match screen state that prepares the match and then shows the ground conditions. On its
 * first input tick it loads pitch data, generates the weather and starts a new game. It then waits
 * for a key, a click or 30 seconds before fading out and pushing GameStateChooseBowler; quick
 * simulation skips the wait. Each frame draws a left panel of weather icons with values and a
 * right panel of bounce, seam, swing and spin bars. It also exposes score helpers that rebuild
 * both sides' totals from parent.InningStatistics on every read, so they always reflect the
 * current innings list.
 */
using System;

using Resources.Sprites;
using Resources.Fonts;

using Utility.Graphics;
using Utility.Input;

using Cricket.Main.GameObject;


using Tao.Sdl;

using Tao.OpenGl;

namespace Cricket.Main
{
    /// <summary>
    /// Shows the pitch
    /// </summary>
    public class GameStateShowWeather : GameStateMenu
    {
        private bool sameScreen = false;
        /// <summary>
        /// True until the first ProcessInput call, which runs the one-time setup and then clears
        /// it.
        /// </summary>
        private bool initial;

        /// <summary>
        /// Time this state was loaded at
        /// </summary>
        public int start = 0;

        private DateTime lastCheck = DateTime.Now;

        /// <summary>
        /// States whether this is the first time the state has run
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Initialises the game state
        /// </summary>
        public GameStateShowWeather()
            : base()
        {
            initial = true;
            // SDL ticks are milliseconds since SDL started; ProcessInput compares against this
            // value for its 30000 ms timeout.
            start = Sdl.SDL_GetTicks();
        }

        /// <summary>
        /// States whether the team batting is able to follow-on
        /// </summary>
        public bool CanFollowOn
        {
            get
            {
                // The side that batted in innings 0 is taken as team1; the second name is read but
                // discarded.
                string team1 = parent.InningStatistics[0].Team1,
                    _ = parent.InningStatistics[0].Team2;
                int score1 = 0,
                    score2 = 0;
                // score1 collects team1's runs and score2 the other side's; innings 1 is always
                // credited to the other side, and later innings are assigned by batting team name.
                if (parent.InningNumber >= 0) score1 += parent.InningStatistics[0].Runs;
                if (parent.InningNumber >= 1) score2 += parent.InningStatistics[1].Runs;
                if (parent.InningNumber >= 2)
                {
                    // CompareTo returning zero means the innings was batted by team1.
                    if (parent.InningStatistics[2].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[2].Runs;
                    else score2 += parent.InningStatistics[2].Runs;
                }
                if (parent.InningNumber >= 3)
                {
                    if (parent.InningStatistics[3].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[3].Runs;
                    else score2 += parent.InningStatistics[3].Runs;
                }

                // True only when the side now batting is not team1 and team1 leads by at least
                // 200; for example team1 on 350 and the other side on 140 gives a lead of 210, so
                // this is true.
                return parent.InningStatistics[parent.InningNumber].Team1.CompareTo(team1) != 0 && score1 - score2 >= 200;
            }
        }

        /// <summary>
        /// Total runs for first team
        /// </summary>
        public int Total1
        {
            get
            {
                string team1 = parent.InningStatistics[0].Team1,
                    _ = parent.InningStatistics[0].Team2;
                // Uses the same attribution as CanFollowOn with float accumulators, and returns
                // team1's total truncated to int.
                float score1 = 0,
                    score2 = 0;
                if (parent.InningNumber >= 0) score1 += parent.InningStatistics[0].Runs;
                if (parent.InningNumber >= 1) score2 += parent.InningStatistics[1].Runs;
                if (parent.InningNumber >= 2)
                {
                    if (parent.InningStatistics[2].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[2].Runs;
                    else score2 += parent.InningStatistics[2].Runs;
                }
                if (parent.InningNumber >= 3)
                {
                    if (parent.InningStatistics[3].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[3].Runs;
                    else score2 += parent.InningStatistics[3].Runs;
                }
                return (int)score1;
            }
        }

        /// <summary>
        /// Total runs for second team
        /// </summary>
        public int Total2
        {
            get
            {
                string team1 = parent.InningStatistics[0].Team1,
                    _ = parent.InningStatistics[0].Team2;
                // Same accumulation as Total1, but returns the other side's total.
                float score1 = 0,
                    score2 = 0;
                if (parent.InningNumber >= 0) score1 += parent.InningStatistics[0].Runs;
                if (parent.InningNumber >= 1) score2 += parent.InningStatistics[1].Runs;
                if (parent.InningNumber >= 2)
                {
                    if (parent.InningStatistics[2].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[2].Runs;
                    else score2 += parent.InningStatistics[2].Runs;
                }
                if (parent.InningNumber >= 3)
                {
                    if (parent.InningStatistics[3].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[3].Runs;
                    else score2 += parent.InningStatistics[3].Runs;
                }
                return (int)score2;
            }
        }

        /// <summary>
        /// States whether the game is over
        /// </summary>
        public bool IsGameDone
        {
            get
            {
                bool done = false;
                string team1 = parent.InningStatistics[0].Team1,
                    team2 = parent.InningStatistics[0].Team2;
                float score1 = 0,
                    score2 = 0;
                if (parent.InningNumber >= 0) score1 += parent.InningStatistics[0].Runs;
                if (parent.InningNumber >= 1) score2 += parent.InningStatistics[1].Runs;
                if (parent.InningNumber >= 2)
                {
                    if (parent.InningStatistics[2].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[2].Runs;
                    else score2 += parent.InningStatistics[2].Runs;
                }
                // The fourth innings is only counted once the current innings entry exists, so a
                // null slot is not dereferenced here.
                if (parent.InningNumber >= 3 && parent.InningStatistics[parent.InningNumber] != null)
                {
                    if (parent.InningStatistics[3].Team1.CompareTo(team1) == 0) score1 += parent.InningStatistics[3].Runs;
                    else score2 += parent.InningStatistics[3].Runs;
                }

                if (parent.InningNumber == 3)
                {
                    // This compares the total of the side batting fourth against the other side's. Every
                    // wicket falling ends the match whatever the scores are.
                    bool firstChasing = parent.InningStatistics[3].Team1.CompareTo(team1) == 0;
                    // For example, if team1 made 300 in all and team2 bats fourth and reaches 301,
                    // firstChasing is false, score2 > score1 holds and the match is done.
                    if ((firstChasing ? score1 > score2 : score2 > score1) || parent.InningStatistics[3].Wickets == parent.Wickets) done = true;
                }
                else if (parent.InningNumber == 2 && parent.InningStatistics[2].Team1.CompareTo(team1) == 0 && parent.InningStatistics[2].Wickets == parent.Wickets)
                {
                    // Team1 batted third and was all out still behind, so team2 wins without
                    // batting again.
                    if (score2 > score1) done = true;
                }
                else if (parent.InningNumber == 2 && parent.InningStatistics[2].Team1.CompareTo(team2) == 0 && parent.InningStatistics[2].Wickets == parent.Wickets)
                {
                    // Team2 batted third (following on) and was all out still behind team1's
                    // single innings, so the match ends.
                    if (score1 > score2) done = true;
                }
                // Innings 0 and 1, and any third innings not yet all out, always report false.
                return done;
            }
        }

        /// <summary>
        /// Balls faced
        /// </summary>
        public int Balls
        {
            get
            {
                int total_overs = 0;
                // Only innings before the current one are summed, and every entry in Over counts
                // as six balls; for example with InningNumber 2, 50 and 40 entries give 540.
                for (int x = 0; x < parent.InningNumber; x++)
                    total_overs += parent.InningStatistics[x].Over.Count * 6;
                return total_overs;
            }
        }

        /// <summary>
        /// Process the input events
        /// </summary>
        /// <param name="ms">Time since last tick</param>
        public override void ProcessInput(float ms)
        {
            // In a tournament the pitch comes from the fixture's venue and the clock from its
            // start time.
            if (initial && parent.IsTournament)
            {
                parent.PitchDescription = PitchDescriptionManager.Instance.PitchList[parent.CurrentFixture.Venue];
                Pitch.Instance.Description = parent.PitchDescription;

                // Time is stored as hhmm, so 1430 gives hour 14 and minute 30.
                int hour = parent.CurrentFixture.Time / 100;
                int minute = parent.CurrentFixture.Time % 100;
                TimeManager.Instance.SetTime(hour, minute, 0);
            }

            if (initial)
            {
                // Cleared first so the setup block runs only once per instance.
                initial = false;
                PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
                // Weather depends on the game mode and is generated on the current pitch
                // description.
                Pitch.Instance.Description.GenerateWeather(parent.Mode, parent);

                Field.Instance.SetInstance(parent);

                if (GameInstance.VERBOSE) GameInstance.NOPLn("\nGENERATING WEATHER\n");

                // Test is held false only while NewGame runs and is left true afterwards.
                parent.Test = false;
                parent.NewGame();
                parent.Test = true;

                SDL.UseGamepad = false;
            }

            // Any of the three flags starts a quick simulation that plays 4 innings in Test mode
            // and 2 otherwise.
            if (OptionsManager.Instance.QuickSimulation || parent.SimulateUntilGame || parent.QuickSim)
            {
                parent.QuickSim = true;
                if (parent.Mode == GameInstance.GameMode.Test) parent.QuickSimInn = 4;
                else parent.QuickSimInn = 2;
                parent.QuickSimEnd = 2000;
                // Clearing the option makes this a one-off request rather than a lasting setting.
                OptionsManager.Instance.QuickSimulation = false;
                SwitchState(true, new GameStateChooseBowler());
            }

            // Continues on a key press, a mouse click, or once 30000 ms have passed since the
            // constructor ran.
            if (SDL.KeyPressed || SDL.MouseClicked || Sdl.SDL_GetTicks() - start > 30000)
            {
                // Pumps input until every key and the mouse are released, so the same press does
                // not also act on the next screen.
                while (SDL.KeyPressed || SDL.MouseDown)
                    SDL.Update();

                // The fade-out finishes before the bowler-selection state is pushed.
                ModalRenderFadeOut(120.0f);

                SwitchState(true, new GameStateChooseBowler());
            }
        }

        /// <summary>
        /// Process the visual representation of the game state
        /// </summary>
        /// <param name="ms">Time since last tick</param>
        /// <param name="ms2">Unused parameter</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // While simulating until the user's game, only the loading display is drawn.
            if (parent.SimulateUntilGame)
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            // When another state sits on top of the stack, this state covers the screen in black
            // instead of drawing conditions.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateShowWeather))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }

            if (OptionsManager.Instance.QuickSimulation || (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateShowWeather)))
                return;
            // Nothing is drawn until a pitch description exists to read the weather from.
            if (Pitch.Instance.Description == null) return;

            // White backdrop, the centred logo, then a full-screen Game.black overlay on top.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 832 / 2, OpenGL.Height / 2 - 644 / 2, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(".\\textures\\headerfont.png");
            // col1 is the translucent fill used for both side panels.
            Colour col1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f),
                col2 = new Colour(0f, 0.69f, 0.73f, 0f);

            // Only the height, sizes[1], is used: it vertically centres every value label against
            // its icon or bar.
            int[] sizes = font.MeasureString("CONDITIONS");
            DrawHeader("CONDITIONS - " + Pitch.Instance.Description.Name);
            // Left and right panels split the screen in half with a 20 pixel gap between them.
            OpenGL.DrawButton(20, 50, OpenGL.Width / 2 - 10, OpenGL.Height - 30, col1);
            OpenGL.DrawButton(OpenGL.Width / 2 + 10, 50, OpenGL.Width - 20, OpenGL.Height - 30, col1);
            // Shifts all following drawing down 25 pixels; the matching translate at the end
            // restores it.
            Gl.glTranslated(0.0, 25.0, 0.0);

            // Wind speed is the wind vector's length times ten; its label width reserves space for
            // the text column.
            int[] sizes1 = font.MeasureString(((int)(Pitch.Instance.Description.Wind.Length() * 10.0f)).ToString() + "kph");
            int height = 0;
            // width becomes the widest of the four weather icons and oheight the tallest, so every
            // row shares one icon column.
            int width = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Width;
            width = Math.Max(width, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Width);
            width = Math.Max(width, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Width);
            width = Math.Max(width, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Width);
            int oheight = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Height;
            oheight = Math.Max(oheight, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Height);
            oheight = Math.Max(oheight, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Height);
            oheight = Math.Max(oheight, (int)SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Height);

            // Each row advances by its own icon height, read here separately.
            int iheight = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Height;
            int cheight = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Height;
            int rheight = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Height;
            int wheight = (int)SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Height;

            // swidth spans icon, 20 pixel gap and wind label, and is used to centre the column
            // horizontally.
            int swidth = width + 20 + sizes1[0];
            // Four rows of oheight with three 20 pixel gaps between them.
            height = (oheight + 20) * 3 + oheight;
            int tbpad = height / 4;
            // sX is the vertical start, centring the column on screen; sY is the horizontal start,
            // centred in the left half (for a width of 1280, 320 - swidth/2).
            int sX = OpenGL.Height / 2 - height / 2;
            int sY = OpenGL.Width / 4 - swidth / 2;

            // The icon sits in a box padded 5 pixels on each side, and its value is written 10
            // pixels right of the box.
            DrawButton(sY, sX, sY + width + 10, sX + iheight + 10);
            SpritesheetManager.Instance.GetSpriteSheet("weather_temp").BlitSprite2D("weather_temp", "base", 0, sY + 5, sX + 5);
            DrawOutline(sY + width + 20, sX + iheight / 2 + sizes[1] / 2, ((int)(Pitch.Instance.Description.Temperature)).ToString() + "C", Colour.White, font);

            // Moves down by this row's icon height plus a 20 pixel gap.
            sX += 20 + iheight;

            DrawButton(sY, sX, sY + width + 10, sX + cheight + 10);
            SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").BlitSprite2D("weather_cloud", "base", 0, sY + 5, sX + 5);
            // Cloud cover is shown as a percentage and falls back to 0 when parent.Cloud is null.
            DrawOutline(sY + width + 20, sX + cheight / 2 + sizes[1] / 2, (parent.Cloud != null ? (int)(parent.Cloud.CloudCover * 100f) : 0).ToString() + "%", Colour.White, font);

            sX += 20 + cheight;

            DrawButton(sY, sX, sY + width + 10, sX + wheight + 10);
            SpritesheetManager.Instance.GetSpriteSheet("weather_wind").BlitSprite2D("weather_wind", "base", 0, sY + 5, sX + 5);
            DrawOutline(sY + width + 20, sX + wheight / 2 + sizes[1] / 2, ((int)(Pitch.Instance.Description.Wind.Length() * 10.0f)).ToString() + "kph", Colour.White, font);

            sX += 20 + wheight;

            DrawButton(sY, sX, sY + width + 10, sX + rheight + 10);
            SpritesheetManager.Instance.GetSpriteSheet("weather_rain").BlitSprite2D("weather_rain", "base", 0, sY + 5, sX + 5);
            DrawOutline(sY + width + 20, sX + rheight / 2 + sizes[1] / 2, ((int)(Pitch.Instance.Description.Humidity)).ToString() + "%", Colour.White, font);


            // The right panel uses a fixed 460 pixel block, centred in the right half of the
            // screen and nudged up 20 pixels below.
            height = 460;
            swidth = OpenGL.Width / 2 - 60;
            sX = OpenGL.Height / 2 - height / 2;
            sY = OpenGL.Width * 3 / 4 - swidth / 2 - 5;

            sX -= 20;

            DrawOutline(sY + swidth / 2 - font.MeasureString("BOUNCE")[0] / 2, sX + 20 + sizes[1] / 2, "BOUNCE", Colour.White, font);
            sX += 60;
            // Each pitch factor is clamped to 0.8–1.2 and mapped to 0–1; a bounce of 1.0 gives
            // 0.5, a half-width bar and the text "50".
            float pitchBounce = parent.PitchDescription.Bounce;
            if (pitchBounce < 0.8f) pitchBounce = 0.8f;
            if (pitchBounce > 1.2f) pitchBounce = 1.2f;
            float fsize = ((pitchBounce - 0.8f) / 0.4f);
            OpenGL.DrawButton(sY, sX, sY + swidth, sX + 40, Game.normal);
            // The fill is skipped when it would be 9 pixels or narrower, so a clamped 0.8 shows an
            // empty bar; with swidth 580 and fsize 0.5 the fill is 285 pixels.
            if (fsize * (swidth - 10) > 9f) DrawButton(sY + 5, sX + 5, sY + 5 + (int)(fsize * (swidth - 10)), sX + 35);
            string txt = ((int)(fsize * 100)).ToString();
            DrawOutline(sY + swidth / 2 - font.MeasureString(txt)[0] / 2, sX + 20 + sizes[1] / 2, txt, Colour.White, font);


            sX += 60;
            DrawOutline(sY + swidth / 2 - font.MeasureString("SEAM")[0] / 2, sX + 20 + sizes[1] / 2, "SEAM", Colour.White, font);
            sX += 60;
            // Seam uses the same clamp, mapping and bar layout as bounce.
            float pitchSeam = parent.PitchDescription.Seam;
            if (pitchSeam < 0.8f) pitchSeam = 0.8f;
            if (pitchSeam > 1.2f) pitchSeam = 1.2f;
            fsize = ((pitchSeam - 0.8f) / 0.4f);
            OpenGL.DrawButton(sY, sX, sY + swidth, sX + 40, Game.normal);
            if (fsize * (swidth - 10) > 9f) DrawButton(sY + 5, sX + 5, sY + 5 + (int)(fsize * (swidth - 10)), sX + 35);
            txt = ((int)(fsize * 100)).ToString();
            DrawOutline(sY + swidth / 2 - font.MeasureString(txt)[0] / 2, sX + 20 + sizes[1] / 2, txt, Colour.White, font);

            sX += 60;
            DrawOutline(sY + swidth / 2 - font.MeasureString("SWING")[0] / 2, sX + 20 + sizes[1] / 2, "SWING", Colour.White, font);
            sX += 60;
            // Swing uses the same clamp, mapping and bar layout.
            float pitchSwing = parent.PitchDescription.Swing;
            if (pitchSwing < 0.8f) pitchSwing = 0.8f;
            if (pitchSwing > 1.2f) pitchSwing = 1.2f;
            fsize = ((pitchSwing - 0.8f) / 0.4f);
            OpenGL.DrawButton(sY, sX, sY + swidth, sX + 40, Game.normal);
            if (fsize * (swidth - 10) > 9f) DrawButton(sY + 5, sX + 5, sY + 5 + (int)(fsize * (swidth - 10)), sX + 35);
            txt = ((int)(fsize * 100)).ToString();
            DrawOutline(sY + swidth / 2 - font.MeasureString(txt)[0] / 2, sX + 20 + sizes[1] / 2, txt, Colour.White, font);

            sX += 60;
            DrawOutline(sY + swidth / 2 - font.MeasureString("SPIN")[0] / 2, sX + 20 + sizes[1] / 2, "SPIN", Colour.White, font);
            sX += 60;
            // Spin uses the same clamp, mapping and bar layout.
            float pitchSpin = parent.PitchDescription.Spin;
            if (pitchSpin < 0.8f) pitchSpin = 0.8f;
            if (pitchSpin > 1.2f) pitchSpin = 1.2f;
            fsize = ((pitchSpin - 0.8f) / 0.4f);
            OpenGL.DrawButton(sY, sX, sY + swidth, sX + 40, Game.normal);
            if (fsize * (swidth - 10) > 9f) DrawButton(sY + 5, sX + 5, sY + 5 + (int)(fsize * (swidth - 10)), sX + 35);
            txt = ((int)(fsize * 100)).ToString();
            DrawOutline(sY + swidth / 2 - font.MeasureString(txt)[0] / 2, sX + 20 + sizes[1] / 2, txt, Colour.White, font);
            sX += 60;

            // Undoes the earlier 25 pixel shift so later drawing is not offset.
            Gl.glTranslated(0.0, -25.0, 0.0);

            // The fade-in runs once, on the first frame that reaches this point.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }

        /// <summary>
        /// Seeded from the clock's tick count cast to int.
        /// </summary>
        private static Random r = new Random((int)DateTime.Now.Ticks);
    }
}
