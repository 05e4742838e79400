/*
 * Runs the screen shown while a match is being simulated. ProcessInput returns early unless the
 * parent has a current innings entry, then sets the parent's quick-simulation fields (QuickSim,
 * QuickSimEnd as a target over count, QuickSimInn), builds the option lists, finds the hovered
 * option and acts on a click by its Index. ProcessVisual draws the dimmed logo, a progress bar
 * with percentage and estimated time left, the team and pitch headers, the options and the cursor.
 * The two methods share the option lists, idx (set on input, used to highlight when drawing) and
 * the start time used for the estimate.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;
using Resources.Sprites;
using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateSimulate : GameState
    {
        protected static Colour select = new Colour (0.0f, 0.69f, 0.73f, 0.5f);
        protected static Colour select2 = new Colour (0.0f, 0.0f, 0.5f, 0.0f);
        protected static Colour light2 = new Colour (0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour (0.1f, 0.1f, 0.15f, 0.8f);
        protected static Colour light = new Colour (0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour (0.15f, 0.15f, 0.2f, 0.75f);

        /// <summary>
        /// Quarter-alpha black laid over the whole screen to dim the logo background.
        /// </summary>
        private Colour black = new Colour (0.0f, 0.0f, 0.0f, 0.25f);

        /// <summary>
        /// Index of the option under the mouse, or -1 when none; recomputed on each input pass and
        /// passed to Draw for highlighting.
        /// </summary>
        private int idx = -1;

        private int iIdx = -1;

        private List<MenuOption> option = new List<MenuOption> ();
        private List<MenuOption> option2 = new List<MenuOption> ();

        public bool faded = true;

        private Random r = new Random (Sdl.SDL_GetTicks ());

        private List<TimeSpan> spans = new List<TimeSpan> ();
        /// <summary>
        /// Reference time for the remaining-time estimate; ProcessVisual resets it on every frame
        /// while progress is still zero.
        /// </summary>
        public DateTime start = DateTime.Now;

        public GameStateSimulate ()
            : base ()
        {
            ao = true;
        }

        /// <summary>
        /// Left-pads the number with zeros up to width w, e.g. Pad(7, 2) gives "07"; a value
        /// already w or more characters long is returned unchanged.
        /// </summary>
        public String Pad (int v, int w)
        {
            String r = "" + v;
            while (r.Length < w) r = "0" + r;
            return r;
        }

        private float ticks = (int)0.0f;
        /// <summary>
        /// Scroll position moved by the up and down arrows (indices 104 and 105); it stays at 0 or
        /// above and only rises while below count - maxCount.
        /// </summary>
        private int startIdx = 0;
        private int count = 0;
        private int maxCount = 0;

        private MenuTrackBar bar = null;

        /// <summary>
        /// Set by ProcessVisual when there is no usable innings or team to show, so the loader was
        /// drawn instead.
        /// </summary>
        public bool skipped = false;

        /// <summary>
        /// Builds a bottom-centred row of 30-px image buttons spaced 35 px apart, where x is half
        /// the row width: for two buttons (35 * 1 + 30) / 2 = 32, so they start at centre - 32 and
        /// centre + 3. Index 5 stops the simulation and index 2 opens the in-game menu.
        /// </summary>
        public void CreateMenu2 ()
        {
            option = new List<MenuOption> ();
            int line, x;

            if (parent.IsCareer)
            {
                if (parent.WasSelected)
                {
                    line = 2;
                    x = ((35 * (line - 1)) + 30) / 2;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 5, false, "gui", "gui", "action", "Live action"));

                    x -= 35;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 2, false, "gui", "gui", "menu", "Go to menu"));
                }
                else
                {
                    line = 1;
                    x = ((35 * (line - 1)) + 30) / 2;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 2, false, "gui", "gui", "menu", "Go to menu"));
                }
            }
            else
            {
                // The Play button is offered only for short runs: with 12 overs bowled, "+10"
                // gives 22 and shows both buttons, while "Sim All" gives 10012 and leaves only the
                // menu button.
                if (parent.QuickSimEnd < 1000)
                {
                    line = 2;
                    x = ((35 * (line - 1)) + 30) / 2;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 5, false, "gui", "gui", "action", "Play game"));

                    x -= 35;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 2, false, "gui", "gui", "menu", "Go to menu"));
                }
                else
                {
                    // Half of one 30-px button, so the single button sits exactly on the centre.
                    x = 15;
                    option.Add (new MenuOptionImageOver (OptionsManager.Instance.Width / 2 - x, OpenGL.Height - 35, OptionsManager.Instance.Width / 2 - x + 30, OpenGL.Height - 5, 2, false, "gui", "gui", "menu", "Go to menu"));
                }
            }
        }

        /// <summary>
        /// Builds one 100-px text button centred on the bottom 30 px with index 101: "Live Action"
        /// in a career only when WasSelected; otherwise, only when not simulating from the start,
        /// labelled "Stop" while QuickSim is on and "Sim All" when it is off. Also rebuilds the up
        /// and down scroll arrows at the right edge.
        /// </summary>
        public void CreateMenu ()
        {
            option = new List<MenuOption> ();

            int line = 2;

            int width = 100;
            int x = OpenGL.Width / 2 - width / 2;

            int y = ((35 * (line - 1)) + 30) / 2;

            bool sim = parent.QuickSim;
            bool simstart = parent.SimulateFromStart;

            if (parent.IsCareer)
            {
                if (parent.WasSelected)
                {
                    option.Add (new MenuOption (x, OpenGL.Height - 31, x + 100, OpenGL.Height - 1, "Live Action", 101, false));
                }
            }
            else
            {
                if (!parent.SimulateFromStart)
                {
                    option.Add (new MenuOption (x, OpenGL.Height - 31, x + 100, OpenGL.Height - 1, (sim ? "Stop" : "Sim All"), 101, (simstart)));
                }
            }

            option2 = new List<MenuOption> ();
            option2.Add (new MenuOptionImage (OpenGL.Width - 10 - 25, 60, OpenGL.Width - 10, 60 + 25, 104, false, "gui", "gui", "up"));
            option2.Add (new MenuOptionImage (OpenGL.Width - 10 - 25, OpenGL.Height - 60 - 25 + 5, OpenGL.Width - 10, OpenGL.Height - 55, 105, false, "gui", "gui", "down"));
        }

        public override void ProcessInput (float ms)
        {
            // Every later index into InningStatistics relies on this guard that the current
            // innings exists.
            if (parent == null || parent.InningNumber == -1 || parent.InningStatistics == null || parent.InningNumber > parent.InningStatistics.Length - 1 || parent.InningStatistics [parent.InningNumber] == null)
            {
                return;
            }

            if (parent.InningNumber < parent.InningStatistics.Length)
            {
                parent.InningStatistics [parent.InningNumber].Simulated = true;
            }

            // Runs on every pass while SimulateFromStart stays set: the end over is pushed 10000
            // past the current count (23 overs bowled gives 10023), and QuickSimInn is 3 in Test
            // mode and 1 otherwise.
            if (parent.SimulateFromStart && parent.InningNumber < parent.InningStatistics.Length)
            {
                parent.QuickSim = true;
                parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 10000;
                parent.QuickSimInn = (parent.Mode == GameInstance.GameMode.Test ? 3 : 1);
                parent.LastSimTime = TimeManager.Instance.Time;

                parent.LastSimOver = parent.InningStatistics [parent.InningNumber].Over.Count;

                OptionsManager.Instance.Simulate = false;
            }

            // When the last button still reads "Stop" but quick simulation has ended, the menu is
            // rebuilt so the label goes back to "Sim All".
            if (option != null && option.Count > 0 && option [option.Count - 1].Text != null && option [option.Count - 1].Text.CompareTo ("Stop") == 0 && !parent.QuickSim)
            {
                CreateMenu ();
            }

            // Only with more than two options: while playing or simulating, all but the last are
            // disabled; otherwise all are enabled.
            if (option != null && option.Count > 2 && option != null && option.Count > 0)
            {
                if (OptionsManager.Instance.Play || parent.QuickSim || parent.SimulateFromStart)
                {
                    for (int i = 0; i < option.Count - 1; i++)
                    {
                        option [i].Disabled = true;
                    }
                }
                else
                {
                    for (int i = 0; i < option.Count; i++)
                    {
                        option [i].Disabled = false;
                    }
                }
            }

            // ao is set in the constructor, so the first input pass records the innings and builds
            // the menu once, then clears the flag.
            if (ao)
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn (parent.QuickSim + " : " + parent.QuickSimInn);
                iIdx = parent.InningNumber;

                CreateMenu ();

                ao = false;
            }

            idx = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option [i].MouseOver (SDL.MouseX, SDL.MouseY))
                {
                    idx = option [i].Index;
                    break;
                }
            }

            // The arrows are checked after the main options, so an arrow under the mouse overrides
            // any earlier match.
            for (int i = 0; i < option2.Count; i++)
            {
                if (option2 [i].MouseOver (SDL.MouseX, SDL.MouseY))
                {
                    idx = option2 [i].Index;
                    break;
                }
            }

            if (SDL.LeftButton && idx != -1)
            {
                // Pumps SDL until the button is released, so one click acts once instead of
                // repeating on the next pass.
                while (SDL.LeftButton)
                {
                    SDL.Update ();
                }

                // Cases 0, 1, 99 and 100 share one pattern: mark the simulator used, start quick
                // simulation up to the current over count plus 1001, 1, 5 or 10, set QuickSimInn
                // to -1, clear SimulateFromStart and rebuild the menu.
                switch (idx)
                {
                    case 3:
                    case 4:
                        break;

                    case 0:
                        parent.UsedSim = true;
                        parent.QuickSim = true;

                        parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 1001;
                        OptionsManager.Instance.Simulate = false;

                        parent.QuickSimInn = -1;
                        parent.SimulateFromStart = false;

                        CreateMenu ();
                        return;

                    case 1:
                        {
                            parent.UsedSim = true;
                            parent.QuickSim = true;

                            parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 1;
                            OptionsManager.Instance.Simulate = false;

                            parent.QuickSimInn = -1;
                            parent.SimulateFromStart = false;

                            CreateMenu ();
                            return;
                        }

                    // Cases 2, 102 and 103 fade out, then hand over by adding a new state: the
                    // in-game menu for 2, the batting manager for 102 and 103.
                    case 2:
                        ModalRenderFadeOut (120.0f);
                        parent.AddState (new GameStateInGameMenu (), false);
                        return;
                    case 102:
                        ModalRenderFadeOut (120.0f);
                        parent.AddState (new GameStateBattingManager (), false);
                        return;
                    case 103:
                        ModalRenderFadeOut (120.0f);
                        parent.AddState (new GameStateBattingManager (), false);
                        return;
                    // Stops quick simulation without touching the target over count.
                    case 5:
                        OptionsManager.Instance.Simulate = false;
                        parent.QuickSim = false;
                        return;
                    case 99:
                        parent.UsedSim = true;
                        parent.QuickSim = true;

                        parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 5;
                        OptionsManager.Instance.Simulate = false;

                        parent.QuickSimInn = -1;
                        parent.SimulateFromStart = false;

                        CreateMenu ();
                        return;

                    case 100:
                        parent.UsedSim = true;
                        parent.QuickSim = true;

                        parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 10;
                        OptionsManager.Instance.Simulate = false;

                        parent.QuickSimInn = -1;
                        parent.SimulateFromStart = false;

                        CreateMenu ();
                        return;

                    case 101:
                        if (parent.IsCareer)
                        {
                            parent.liveAction = true;
                        }
                        else
                        {
                            parent.UsedSim = true;

                            // A click while simulating sets the end over one below the current
                            // count; QuickSim is cleared only for the CreateMenu call so the
                            // button is built as "Sim All", then set back to true.
                            if (parent.QuickSim)
                            {
                                parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count - 1;
                                parent.QuickSimInn = -1;
                                parent.QuickSim = false;

                                CreateMenu ();

                                parent.QuickSim = true;
                            }
                            else
                            {
                                // Starts a full run the same way as the SimulateFromStart path in
                                // ProcessInput, recording the time and over at which it began.
                                parent.QuickSim = true;
                                parent.QuickSimEnd = parent.InningStatistics [parent.InningNumber].Over.Count + 10000;
                                parent.QuickSimInn = (parent.Mode == GameInstance.GameMode.Test ? 3 : 1);
                                parent.LastSimTime = TimeManager.Instance.Time;

                                parent.LastSimOver = parent.InningStatistics [parent.InningNumber].Over.Count;
                                OptionsManager.Instance.Simulate = false;

                                CreateMenu ();
                            }

                            parent.SimulateFromStart = false;
                        }
                        return;

                    case 104:
                        {
                            if (startIdx > 0) startIdx--;

                            return;
                        }

                    case 105:
                        {
                            if (startIdx < count - maxCount) startIdx++;

                            return;
                        }
                }
            }
        }

        public void Render (float ms)
        {
            ProcessVisual (ms, 0.0f);
        }

        public override void ProcessVisual (float ms, float ms2)
        {
            iIdx = parent.InningNumber;

            skipped = false;

            // With no current innings, no statistics entry or a batting team missing from
            // TeamList, the loader is drawn in place of the screen.
            if (iIdx == -1 || parent.InningStatistics == null || iIdx >= parent.InningStatistics.Length || parent.InningStatistics [iIdx] == null || !TeamManager.Instance.TeamList.ContainsKey (parent.InningStatistics [iIdx].Team1))
            {
                skipped = true;
                Game.UpdateLoader (ms, true, 500, true);
                return;
            }

            String str = "";

            OpenGL.DrawBox (0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f (1.0f, 1.0f, 1.0f);
            // The 833x644 logo is centred on screen, then darkened by the full-screen Game.black
            // box.
            SpritesheetManager.Instance.GetSpriteSheet ("logo").BlitSpriteScale2D ("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
            OpenGL.DrawBox (0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont (".\\textures\\font_default.png");

            Team team = TeamManager.Instance.TeamList [parent.InningStatistics [iIdx].Team1];

            Colour c = new Colour (0.05f, 0.31f, 0.38f, 0.6f);
            // Swaps in the bottom button row only when option is null or holds more than two
            // entries.
            if (option == null || option.Count > 2)
            {
                CreateMenu2 ();
            }

            OpenGL.DrawBox (0, 0, OpenGL.Width, OpenGL.Height, black);

            str = "Simulation in progress...";

            int[] size = font.MeasureString (str);

            // Two 50-px panels with a 5-px gap, centred vertically; a third panel for the time
            // estimate sits 110 px below the top of the first.
            int h = 50 + 5 + 50;

            OpenGL.DrawButton (50, OpenGL.Height / 2 - h / 2, OpenGL.Width - 50, OpenGL.Height / 2 - h / 2 + 50, c);
            OpenGL.DrawButton (50, OpenGL.Height / 2 - h / 2 + 50 + 5, OpenGL.Width - 50, OpenGL.Height / 2 - h / 2 + 50 + 5 + 50, c);

            Gl.glColor3f (1.0f, 1.0f, 1.0f);

            float percent = 0;

            if (parent.Mode == GameInstance.GameMode.Test)
            {
                // Test mode counts 90 overs per day: day 2, over 30, 5 days gives (90 + 30) / 450,
                // about 0.27. Other modes use two innings of OldMaximumOvers: innings 1 with 20
                // overs of 50 gives (50 + 20) / 100 = 0.7.
                percent = (((((parent.Day - 1) * 90) + Math.Min (parent.Over, 90)))) / (float)(parent.MaxDays * 90);
            }
            else
            {
                percent = (parent.InningNumber * (parent.OldMaximumOvers) + parent.InningStatistics [parent.InningNumber].Over.Count) / (parent.OldMaximumOvers * 2.0f);
            }

            if (percent == 0) start = DateTime.Now;
            // Capped at 1 so the bar never runs past its panel.
            if (percent > 1) percent = 1.0f;
            // The bar fills the panel's inner width (screen width minus 110) and is drawn only
            // once it is at least 10 px wide.
            int w = (int)(percent * (OpenGL.Width - 100 - 10));

            if (w >= 10)
            {
                GameStateMenu.DrawButton (55, OpenGL.Height / 2 - h / 2 + 50 + 5 + 5, 55 + w, OpenGL.Height / 2 - h / 2 + 50 + 5 + 50 - 5);
            }

            Gl.glColor3f (1.0f, 1.0f, 1.0f);

            DrawOutline (OpenGL.Width / 2 - size [0] / 2, ((OpenGL.Height / 2 - h / 2 + OpenGL.Height / 2 - h / 2 + 50) / 2 + size [1] / 2), str, Colour.White, font);

            str = "" + (int)(percent * 100) + "%";
            size = font.MeasureString (str);
            DrawOutline (OpenGL.Width / 2 - size [0] / 2, ((OpenGL.Height / 2 - h / 2 + 50 + 5 + OpenGL.Height / 2 - h / 2 + 50 + 5 + 50) / 2 + size [1] / 2), str, Colour.White, font);

            // Remaining time is elapsed time scaled by progress: 30 s at 25% gives 30 / 0.25 *
            // 0.75 = 90 s.
            float nona = 1.0f - percent;
            int time = (int)((DateTime.Now.Subtract (start).TotalSeconds / percent) * (nona));

            OpenGL.DrawButton (50, OpenGL.Height / 2 - h / 2 + 100 + 10, OpenGL.Width - 50, OpenGL.Height / 2 - h / 2 + 100 + 10 + 50, c);

            if (time > 0)
            {
                Gl.glColor3f (1.0f, 1.0f, 1.0f);
                // 90 s splits into s = 30 and m = 1, shown as "01:30".
                int s = (time % 60);
                int m = (int)((time - s) / 60.0f);
                str = Pad (m, 2) + ":" + Pad (s, 2);
                size = font.MeasureString (str);
                DrawOutline (OpenGL.Width / 2 - size [0] / 2, ((OpenGL.Height / 2 - h / 2 + 100 + 10 + OpenGL.Height / 2 - h / 2 + 100 + 10 + 50) / 2 + size [1] / 2), str, Colour.White, font);
            }

            // When there is no positive estimate, the time panel shows "Calculating" instead.
            if (str.StartsWith ("-") || time <= 0)
            {
                if (!str.StartsWith ("Calculating"))
                {
                    str = "Calculating";
                }
                else
                {
                    str += ".";

                    if (str.EndsWith ("...."))
                    {
                        str = "Calculating";
                    }
                }

                size = font.MeasureString (str);
                DrawOutline (OpenGL.Width / 2 - size [0] / 2, ((OpenGL.Height / 2 - h / 2 + 100 + 10 + OpenGL.Height / 2 - h / 2 + 100 + 10 + 50) / 2 + size [1] / 2), str, Colour.White, font);
            }

            for (int i = 0; i < option.Count; i++)
            {
                option [i].Draw (idx, ms);
            }

            // The team name that compares greater goes first, so the header keeps one order
            // whichever side bats: batting "Beta" and bowling "Alpha" gives "Beta vs Alpha", and
            // so does the swap.
            String first = TeamManager.Instance.BattingTeam.CompareTo (TeamManager.Instance.BowlingTeam) > 0 ? TeamManager.Instance.BattingTeam : TeamManager.Instance.BowlingTeam;
            String second = first.CompareTo (TeamManager.Instance.BattingTeam) == 0 ? TeamManager.Instance.BowlingTeam : TeamManager.Instance.BattingTeam;

            str = first + " vs " + second;

            GameStateMenu.DrawHeader (str);

            // Shifts down 40 px to draw the pitch line under the team header, then shifts back so
            // later drawing is not offset.
            Gl.glTranslatef (0.0f, 40, 0.0f);
            str = Pitch.Instance.Description.Name + ", " + Pitch.Instance.Description.Location.ToUpper ();
            GameStateMenu.DrawHeader (str);
            Gl.glTranslatef (0.0f, -40, 0.0f);

            // Drawn last so the cursor sits above everything else.
            SpritesheetManager.Instance.GetSpriteSheet ("gui").BlitSprite2D ("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
    }
}
