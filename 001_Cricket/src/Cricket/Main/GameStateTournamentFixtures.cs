/*
 * Shows a scrollable list of tournament fixtures for one pool at a time, as a game state on the
 * parent's state stack, and can export the fixtures of every pool to a CSV report. ProcessInput
 * builds the buttons with CreateMenu on first use, records the hovered button in aq and acts on
 * clicks: paging pools, scrolling one row, exporting or popping the state. ProcessVisual draws the
 * header, the stage label, the track bar that also sets the scroll offset start, and the visible
 * rows, each coloured by comparing its index with the parent's TournamentGameNumber. In career
 * mode each row also gets a date, projected forward from the career calendar. The error field
 * links the two methods: the result of an export is shown as an overlay until the next click or
 * key press.
 */
using System;
using Tao.OpenGl;
using System.IO;

using Utility.Graphics;
using Utility.Input;

using Cricket.Main.GameObject;
using Cricket;
using System.Collections.Generic;
using Resources.Sprites;
using Resources.Fonts;
using Microsoft.Win32;

namespace Cricket.Main
{
    class GameStateTournamentFixtures : GameStateMenu
    {
        /// <summary>
        /// Quarter-alpha black, laid over the whole screen behind the export success or failure
        /// message.
        /// </summary>
        Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.25f);
        /// <summary>
        /// Index of the pool being shown; it is turned into a key for TournamentFixtures,
        /// TournamentGameNumber and TeamList through parent.GetPoolName.
        /// </summary>
        int pool;
        /// <summary>
        /// When true, the next ProcessVisual starts a fade-in once and then clears the flag; it is
        /// public so other states can set it.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// Export message state: -1 means no message, 0 means the export succeeded, 1 means it
        /// threw. While it is not -1, ProcessInput only waits for a click or key to dismiss it.
        /// </summary>
        int error = -1;

        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Row text colours: played games at half brightness, the current game yellow, later games
        /// white.
        /// </summary>
        Colour playedColour = Colour.White.Multiply(0.5f);
        Colour currentColour = Colour.Yellow;
        Colour upcomingColour = Colour.White;

        public GameStateTournamentFixtures()
        {
            // ao marks first use; the first ProcessInput resets pool to parent.FindFirstPool(), so
            // a pool passed to the other constructor is replaced at that point.
            ao = true;
            start = 0;
        }

        public GameStateTournamentFixtures(int _pool)
        {
            ao = true;
            pool = _pool;
            start = 0;
        }
        
        static Random r = new Random((int)DateTime.Now.Ticks);

        protected static Colour select2 = new Colour(0.0f, 0.69f, 0.73f, 0.5f);

        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);

        protected static Colour light = new Colour(0.35f, 0.35f,  0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

        /// <summary>
        /// Number of fixture rows that fit between the header block and the bottom bar, using the
        /// height of "P" plus 10 px per row. For example, with a 600 px window, a 20 px font and
        /// the pool stage: h = 67 + 20 + 30 = 117, n = 550, and (550 - 117) / 30 = 14.43, which
        /// truncates to 14.
        /// </summary>
        public int Max
        {
            get
            {
                Font t = FontManager.Instance.GetFont(@".\textures\font_default.png");
                int[] s = t.MeasureString("P");
                int h = 67 + s[1];

                if (parent.IsTournament && parent.TournamentStage == GameInstance.TournamentStages.Pool)
                {
                    // The pool stage has an extra pool name label with prev/next arrows, so 30 px
                    // less is left for rows.
                    h += 30;
                }

                int n = OpenGL.Height - 50;
                
                return (int)(((float)(n - h)) / (float)(s[1] + 10));
            }
        }

        /// <summary>
        /// Index of the first fixture shown; it is changed by the up/down buttons and by dragging
        /// the track bar, and reset to 0 when the pool changes.
        /// </summary>
        int start;
        float timer;

        float[][][] point;

        List<StarParticleSystem> particle;
        /// <summary>
        /// Scroll bar for the fixture list; it is created lazily in ProcessVisual from the current
        /// pool's fixture count and set to null on a pool change so that it is rebuilt for the new
        /// pool.
        /// </summary>
        MenuTrackBar bar;

        /// <summary>
        /// Rebuilds all buttons from scratch, so it is called again after any change to pool or
        /// scroll position. Option indices: 0 previous pool, 1 next pool, 3 scroll up, 4 scroll
        /// down, 10 export, 5 return.
        /// </summary>
        void CreateMenu()
        {
            option = new List<MenuOption>();

            if (parent.IsTournament && parent.TournamentStage == GameInstance.TournamentStages.Pool)
            {
                int s = OpenGL.Width / 2 - 85;
                // The boolean passed is pool == 0 for the previous arrow and last pool for the
                // next arrow, matching the guards in cases 0 and 1 of ProcessInput.
                option.Add(new MenuOptionImage(s, 59, s + 30, 89, 0, pool == 0, "gui", "gui", "prev")); s += 140;
                option.Add(new MenuOptionImage(s, 59, s + 30, 89, 1, pool >= parent.TournamentPools - 1, "gui", "gui", "next"));
            }

            // Once the tournament is done, no buttons are added apart from the pool arrows above,
            // and the list is not drawn.
            if (!parent.IsTouramentDone)
            {
                string d = parent.GetPoolName(pool);

                if (parent.TeamList.ContainsKey(d))
                {   
                    int g = 90;
                    int h = OpenGL.Height - 50;

                    if (parent.IsSeries)
                    {
                        // In a series the list starts 30 px higher, matching the shifts applied to
                        // x1 and bditch in ProcessVisual.
                        g -= 30;
                    }

                    option.Add(new MenuOptionImage(OpenGL.Width - 50, g, OpenGL.Width - 25, g + 30, 3, false, "gui", "gui", "up"));

                    option.Add(new MenuOptionImage(OpenGL.Width - 50, h - 30, OpenGL.Width - 25, h, 4, false, "gui", "gui", "down"));
                }

                int buttonX = OpenGL.Width / 2 - 102;

                // Its boolean is !GameInstance.IsRegistered, where the other buttons pass false.
                option.Add(new MenuOption(buttonX, OpenGL.Height - 30, buttonX + 100, OpenGL.Height - 1, "EXPORT", 10, !GameInstance.IsRegistered));

                buttonX += 105;

                option.Add(new MenuOption(buttonX, OpenGL.Height - 30, buttonX + 100, OpenGL.Height - 1, "RETURN", 5, false));
            }
        }

        /// <summary>
        /// Handles one frame of input; the cases that change pool or scroll return at once so that
        /// the key check at the end is skipped for that frame.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (ao)
            {
                ao = false;

                // On the first frame the shown pool is reset to the parent's first pool before any
                // buttons exist.
                pool = parent.FindFirstPool();
                CreateMenu();
            }

            // Check error message
            if (error != -1)
            {
                if (SDL.MouseClicked || SDL.KeyPressed)
                {
                    error = -1;
                }

                // While a message is up, hover and clicks on the buttons underneath are ignored.
                return;
            }

            // Move
            aq = -1;
            // aq is -1 when nothing is hovered; if buttons overlap, the later one in the list
            // wins.
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    aq = option[i].Index;
                }
            }

            // Left click
            if (SDL.MouseClicked && SDL.LeftButton && aq != -1)
            {
                // Wait until button is up again
                while (SDL.LeftButton)
                {
                    // Polls input until the left button is released, so a single click is not
                    // acted on again on the next frame.
                    SDL.Update();
                }

                switch (aq)
                {
                    case 0:
                        if (pool > 0)
                        {
                            // parent.FindPool is asked for the neighbouring pool in the given
                            // direction; the guard keeps it from stepping below the first pool.
                            pool = parent.FindPool(pool, -1);
                        }

                        // The bar is cleared so ProcessVisual rebuilds it with the new pool's
                        // fixture count, and the view scrolls back to the top.
                        bar = null;
                        start = 0;
                        CreateMenu();
                        return;

                    case 1:
                        if (pool < parent.TournamentPools - 1)
                        {
                            pool = parent.FindPool(pool, 1);
                        }

                        bar = null;
                        start = 0;
                        CreateMenu();
                        return;

                    case 3:
                        if (start > 0)
                        {
                            start--;
                        }

                        // The track bar is kept in step with the scroll offset set by the button.
                        bar.SetValue(start);

                        CreateMenu();

                        return;

                    case 4:
                        string poolName = parent.GetPoolName(pool);

                        int max = Max;

                        // Scrolling stops once the last fixture is on screen. For example, with 20
                        // fixtures and max 14, start can reach 6 at most.
                        if (start < parent.TournamentFixtures[poolName].Count - max)
                        {
                            start++;
                        }

                        bar.SetValue(start);

                        CreateMenu();
                        return;

                    case 5:
                        // Fades out, pops this state, and then flags the state now on top, cast to
                        // GameStateTournamentView, to fade back in on its next draw.
                        ModalRenderFadeOut(120.0f);

                        parent.RemoveState();

                        (parent.State.Peek() as GameStateTournamentView).faded = true;
                        return;

                    case 10:
                        try
                        {
                            Export();

                            // Any exception from Export, such as a report folder that cannot be
                            // written to, becomes error 1, and its message is passed to
                            // GameInstance.NOPLn.
                            error = 0;
                        }
                        catch (Exception e)
                        {
                            error = 1;

                            GameInstance.NOPLn(e.Message);
                        }
                        break;
                }
            }

            // Key code 8 also pops the state after a fade-out, but unlike RETURN it does not set
            // faded on the view beneath.
            if (SDL.Key(8))
            {
                ModalRenderFadeOut(120.0f);
                parent.RemoveState();
            }
        }

        /// <summary>
        /// Right-pads a string with spaces up to width w; strings already w long or longer are
        /// returned as they are.
        /// </summary>
        string Pad(string t, int w)
        {
            for (; t.Length < w; )
            {
                t += " ";
            }

            return t;
        }

        /// <summary>
        /// Writes every pool's fixtures, not just the one on screen, to a CSV in the reports
        /// folder, with the short date in the file name and its slashes turned into dashes. A first
        /// pass finds the longest Team1, Team2 and Venue over all pools, and a second pass pads
        /// each column to that width so the columns line up when viewed as plain text.
        /// </summary>
        public void Export()
        {
            StreamWriter sw = new StreamWriter(Game.APPFOLDER + @"\reports\tournament_fixtures-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv");
            sw.WriteLine("Pool,Team1,Team2,Venue,Time");

            int maxt1 = 0;
            int maxt2 = 0;
            int maxv = 0;

            foreach (string s in parent.TournamentFixtures.Keys)
            {
                for (int i = 0; i < parent.TournamentFixtures[s].Count; i++)
                {
                    TournamentFixture t = parent.TournamentFixtures[s][i];

                    if (t.Team1.Length > maxt1)
                    {
                        maxt1 = t.Team1.Length;
                    }

                    if (t.Team2.Length > maxt2)
                    {
                        maxt2 = t.Team2.Length;
                    }

                    if (t.Venue.Length > maxv)
                    {
                        maxv = t.Venue.Length;
                    }
                }
            }

            foreach (string s in parent.TournamentFixtures.Keys)
            {
                for (int i = 0; i < parent.TournamentFixtures[s].Count; i++)
                {
                    TournamentFixture t = parent.TournamentFixtures[s][i];

                    // Time is stored as hours times 100 plus minutes, so 1430 is written as 14h30.
                    sw.WriteLine(s + "," + Pad(t.Team1, maxt1) + "," + Pad(t.Team2, maxt2) + "," + Pad(t.Venue, maxv) + "," + (t.Time / 100) + "h" + (t.Time % 100));
                }
            }

            sw.Close();
        }

        /// <summary>
        /// Left-pads a number with zeros up to width w; for example, Pad(7, 2) gives "07", and
        /// Pad(123, 2) stays "123".
        /// </summary>
        public string Pad(int v, int w)
        {
            string val = ""+v;

            for (; val.Length < w; val = "0"+val)
            {
                
            }

            return val;
        }

        /// <summary>
        /// Draws one frame. If another state is on top of the stack, it only paints the screen
        /// black and returns.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateTournamentFixtures))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);

                return;
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // Logo centred on a fixed 833x644 area, then darkened by Game.black over the whole
            // screen.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            
            OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour cH = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            int[] s3 = font.MeasureString("TOURNAMENT");

            if (parent.IsCareer)
            {
                string p = parent.FindCareerPlayer();

                // In a career the header also shows the career player's level and the calendar
                // date as dd.mm.yy, using the zero-padding Pad.
                DrawHeader("FIXTURES - L" + PlayerDescriptionManager.Instance.List[p].Level + " - " + Pad(parent.calendarDay, 2) + "." + Pad(parent.calendarMonth, 2) + "." + Pad(parent.calendarYear % 100, 2));
            }
            else
            {
                DrawHeader("FIXTURES");
            }

            OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, cH);

            Gl.glColor3f(1.0f, 1.0f, 0.0f);

            string poolName = parent.GetPoolName(pool);

            if (parent.IsTournament)
            {
                // The stage label and the fixture rows are drawn 7 px lower through the GL
                // translation, which is undone after each block.
                Gl.glTranslatef(0, 7, 0);
                OpenGL.DrawButton(OpenGL.Width / 2 - 50, 52, OpenGL.Width / 2 + 50, 82, cH);

                switch (parent.TournamentStage)
                {
                    case GameInstance.TournamentStages.Pool:
                        s3 = font.MeasureString("POOL " + poolName);
                        DrawOutline(OpenGL.Width / 2 - s3[0] / 2, 67 + s3[1] / 2, "POOL " + poolName, Colour.Yellow, font); break;
                    case GameInstance.TournamentStages.Semis:
                        s3 = font.MeasureString("SEMI-FINALS");
                        DrawOutline(OpenGL.Width / 2 - s3[0] / 2, 67 + s3[1] / 2, "SEMI-FINALS", Colour.Yellow, font); break;
                    case GameInstance.TournamentStages.Finals:
                        s3 = font.MeasureString("FINALS");
                        DrawOutline(OpenGL.Width / 2 - s3[0] / 2, 67 + s3[1] / 2, "FINALS", Colour.Yellow, font); break;
                }

                Gl.glTranslatef(0, -7, 0);
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            int x1 = 100;

            if (parent.IsSeries)
            {
                x1 -= 30;
            }

            // If the current pool's name has no entry in TeamList, it falls back to the parent's
            // first pool before any fixture lookups.
            if (!parent.TeamList.ContainsKey(poolName))
            {
                pool = parent.FindFirstPool();

                poolName = parent.GetPoolName(pool);
            }

            if (!parent.IsTouramentDone)
            {
                int x = x1 + 5;
                int y = OpenGL.Height - 65;
                int[] s = font.MeasureString("P");

                y = OpenGL.Height - 50 - 40;

                // Top edge of the track bar, sitting level with the up button, which also moves up
                // 30 px in a series.
                int bditch = 125;

                if (parent.IsSeries)
                {
                    bditch -= 30;
                }

                int max = Max;

                if (bar == null)
                {
                    // Track bar range is 0 to the fixture count, with a page of max rows, starting
                    // at 0.
                    bar = new MenuTrackBar(OpenGL.Width - 50, bditch, OpenGL.Width - 25, y + 5, 0, parent.TournamentFixtures[poolName].Count, 0, max);
                }

                // Update returns -1 when the bar has not moved; otherwise its value becomes the
                // new scroll offset and the buttons are rebuilt.
                int newStart = bar.Update();

                if (newStart != -1)
                {
                    start = newStart;

                    CreateMenu();
                }

                bar.Draw();

                y -= 30;
                // Rows start below the stage label, using the height of the last string measured,
                // plus 30 px.
                y = 67 + s3[1];
                y += 30;
                x = OpenGL.Height - 50;

                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                DateTime d = DateTime.Now;

                Gl.glTranslatef(0, 7, 0);
                
                // m counts fixtures since the projected date last moved; it carries over from the
                // catch-up loop into the drawing loop, so both must step it the same way.
                int m = 0;

                if (parent.IsCareer)
                {
                    // Projected dates start from the career calendar; this loop replays the date
                    // steps for the fixtures above start so that the first visible row gets the
                    // same date it would have with no scrolling.
                    d = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);

                    for (int i = 0; i < start; i++)
                    {
                        int days = 1;

                        // From the third fixture on, days becomes 2 unless fixture i shares a team
                        // with either of the two fixtures before it; in that case it stays 1.
                        if (i > days)
                        {
                            bool a = false;

                            for (int j = 1; j <= 2; j++)
                            {
                                string u1 = parent.TournamentFixtures[poolName][i - j].Team1;
                                string u2 = parent.TournamentFixtures[poolName][i - j].Team2;

                                string v1 = parent.TournamentFixtures[poolName][i].Team1;
                                string v2 = parent.TournamentFixtures[poolName][i].Team2;

                                if (u1 == v1 || u1 == v2 || u2 == v1 || u2 == v2)
                                {
                                    a = true;

                                    break;
                                }
                            }

                            if (!a)
                            {
                                days++;
                            }
                        }

                        // Once more than days fixtures have been counted, the date moves on 3 days
                        // when the day of the month is a multiple of 6, and 2 days otherwise. For
                        // example, from the 12th it moves to the 15th, and from the 13th to the
                        // 15th. Both branches on MaximumOvers take the same steps.
                        if (m > days)
                        {
                            if (parent.MaximumOvers < 21)
                            {
                                if (d.Day % 6 == 0)
                                {
                                    d = d.AddDays(3);
                                }
                                else
                                {
                                    d = d.AddDays(2);
                                }
                            }
                            else
                            {
                                if (d.Day % 6 == 0)
                                {
                                    d = d.AddDays(3);
                                }
                                else
                                {
                                    d = d.AddDays(2);
                                }
                            }

                            m = 0;
                        }

                        m++;
                    }

                }

                int ps = 0;

                // Draws rows start through start + max inclusive, skipping indices past the end of
                // the pool's fixtures; ps is the on-screen row number.
                for (int i = start; i <= start + max; i++)
                {
                    if (i < parent.TournamentFixtures[poolName].Count)
                    {
                        string f = parent.TournamentFixtures[poolName][i].Team1 + " vs " + parent.TournamentFixtures[poolName][i].Team2 + " at " + parent.TournamentFixtures[poolName][i].Venue;
                        
                        // An empty team name marks a bye for the other team, so the venue is left
                        // out.
                        if (parent.TournamentFixtures[poolName][i].Team1.Length == 0)
                        {
                            f = parent.TournamentFixtures[poolName][i].Team2 + " : BYE";
                        }
                        else if (parent.TournamentFixtures[poolName][i].Team2.Length == 0)
                        {
                            f = parent.TournamentFixtures[poolName][i].Team1 + " : BYE";
                        }

                        // The y adjustments in each row add up to zero; the row is drawn 2 px
                        // higher than y.
                        y += 2;
                        
                        if (i < parent.TournamentGameNumber[poolName])
                        {
                            Gl.glColor4f(1.0f,1.0f,1.0f, 1.0f);
                        }
                        else if (i == parent.TournamentGameNumber[poolName])
                        {
                            Gl.glColor4f(1.0f, 1.0f, 0.0f, 1.0f);
                        }
                        else
                        {
                            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
                        }

                        y -= 2;

                        y -= 2;

                        int textX = 30;

                        // Career rows get a 60 px date cell on the left, and the fixture text
                        // moves 65 px to the right.
                        if (parent.IsCareer)
                        {   
                            if (i % 2 == 0)
                            {
                                // Cells alternate between two button styles by fixture index, so
                                // the stripes stay the same while scrolling. Each cell is one row
                                // high, from (ps - 1) to ps row heights below y.
                                DrawButton4(20, y + (ps - 1) * (s[1] + 10) + 2, 80, y + ps * (s[1] + 10));
                            }
                            else
                            {
                                DrawButton3(20, y + (ps - 1) * (s[1] + 10) + 2, 80, y + ps * (s[1] + 10));
                            }

                            // Every career row counts toward m, including played and current
                            // games, so the dates of later rows carry on the spacing.
                            m++;

                            if (i < parent.TournamentGameNumber[poolName])
                            {
                                DrawOutline(textX, y + ps * (s[1] + 10) - 2, "FIN", playedColour, font);
                            }
                            else if (i == parent.TournamentGameNumber[poolName])
                            {
                                // The current game shows today's calendar date; played games show
                                // FIN.
                                DrawOutline(textX, y + ps * (s[1] + 10) - 2, Pad(parent.calendarDay, 2) + "-" + Pad(parent.calendarMonth, 2), currentColour, font);
                            }
                            else
                            {
                                int days = 1;

                                if (i > days)
                                {
                                    bool a = false;

                                    for (int j = 1; j <= 2; j++)
                                    {
                                        string u1 = parent.TournamentFixtures[poolName][i - j].Team1;
                                        string u2 = parent.TournamentFixtures[poolName][i - j].Team2;

                                        string v1 = parent.TournamentFixtures[poolName][i].Team1;
                                        string v2 = parent.TournamentFixtures[poolName][i].Team2;

                                        if (u1 == v1 || u1 == v2 || u2 == v1 || u2 == v2)
                                        {
                                            a = true;

                                            break;
                                        }
                                    }

                                    if (!a)
                                    {
                                        days++;
                                    }
                                }

                                if (m > days)
                                {
                                    if (parent.MaximumOvers < 21)
                                    {
                                        if (d.Day % 6 == 0)
                                        {
                                            d = d.AddDays(3);
                                        }
                                        else
                                        {
                                            d = d.AddDays(2);
                                        }
                                    }
                                    else
                                    {
                                        if (d.Day % 6 == 0)
                                        {
                                            d = d.AddDays(3);
                                        }
                                        else
                                        {
                                            d = d.AddDays(2);
                                        }
                                    }

                                    m = 0;
                                }

                                // Upcoming games show the projected day and month, each padded to
                                // two digits.
                                DrawOutline(textX, y + ps * (s[1] + 10) - 2, Pad(d.Day, 2) + "-" + Pad(d.Month, 2), upcomingColour, font);
                            }

                            textX += 65;
                        }

                        if (i % 2 == 0)
                        {
                            DrawButton4(textX, y + (ps - 1) * (s[1] + 10) + 2, OpenGL.Width - 60, y + ps * (s[1] + 10));
                        }
                        else
                        {
                            DrawButton3(textX, y + (ps - 1) * (s[1] + 10) + 2, OpenGL.Width - 60, y + ps * (s[1] + 10));
                        }

                        textX += 10;

                        if (i < parent.TournamentGameNumber[poolName])
                        {
                            DrawOutline(textX, y + ps * (s[1] + 10) - 2, f, playedColour, font);
                        }
                        else if (i == parent.TournamentGameNumber[poolName])
                        {
                            DrawOutline(textX, y + ps * (s[1] + 10) - 2, f, currentColour, font);
                        }
                        else
                        {
                            DrawOutline(textX, y + ps * (s[1] + 10) - 2, f, upcomingColour, font);
                        }

                        y += 2;

                        ps++;
                    }
                }

                Gl.glTranslatef(0, -7, 0);
            }

            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

            // Buttons are drawn after the list and get aq so the hovered one can be shown
            // differently.
            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            // The export result is drawn over a dimmed screen until ProcessInput clears error on a
            // click or key press.
            if (error == 0)
            {   
                OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, black);

                string s1 = "Tournament results successfully exported!";
                s3 = font.MeasureString(s1);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, cH);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                font.DrawString(OpenGL.Width / 2 - s3[0] / 2, OpenGL.Height / 2 + s3[1] / 2, s1, 0);
            }
            else if (error == 1)
            {
                OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, black);

                string s1 = "Error exporting tournament results.";
                s3 = font.MeasureString(s1);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, cH);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                font.DrawString(OpenGL.Width / 2 - s3[0] / 2, OpenGL.Height / 2 + s3[1] / 2, s1, 0);
            }

            // The cursor is drawn last so that it sits above everything, including the message
            // overlay.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The fade-in runs once, on the first frame drawn after faded was set.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }
    }
}
