/*
 * Shows the tournament's teams grouped by pool as a scrolling list and lets the player rearrange
 * them before fixtures are built. CreateMenu rebuilds the visible rows and the button bar from the
 * parent's TeamList, starting at the scroll offset in start. ProcessInput calls CreateMenu again
 * after every change: scrolling, shuffling or moving a team. Clicking a row moves that team to the
 * next pool letter, RANDOM spreads every team across the pools again, and OK is offered only when
 * each pool holds exactly TournamentTeams / TournamentPools teams. ProcessVisual draws the screen,
 * creates the track bar on the first draw and feeds its position back into start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using Utility.Graphics;
using Cricket.Main.GameObject;
using Utility.Input;

namespace Cricket.Main
{
    class GameStateTournamentPoolSelection : GameStateMenu
    {
        /// <summary>
        /// Bottom buttons plus the two scroll arrows; each option's Index is the action code that
        /// ProcessInput switches on (0 up, 1 down, 2 back, 5 shuffle, 255 ok).
        /// </summary>
        private List<MenuOption> option;
        /// <summary>
        /// Holds only the rows currently in view; CreateMenu replaces it on every rebuild.
        /// </summary>
        private List<MenuList> list;
        /// <summary>
        /// Position, counted across all pools in sorted order, of the first team shown at the top
        /// of the list.
        /// </summary>
        private int start;
        /// <summary>
        /// Stays null until the first ProcessVisual call creates it.
        /// </summary>
        private MenuTrackBar bar;
        /// <summary>
        /// Position in list of the row under the mouse, or -1 when the mouse is over no row.
        /// </summary>
        private int lidx = -1;
        /// <summary>
        /// While true, the next ProcessVisual call runs the fade-in once and then clears it.
        /// </summary>
        public bool faded = true;

        public GameStateTournamentPoolSelection()
            : base()
        {
            this.CreateMenu();
        }
        private void CreateMenu()
        {
            //create
            this.option = new List<MenuOption>();

            this.list = new List<MenuList>();

            // When parent isn't set yet, both lists stay empty, and ProcessInput sees option.Count
            // == 0 and builds the menu on its first call.
            if (this.parent != null)
            {
                int idx = 0;

                // Top of the first row; each later row moves down by the glyph height plus 10.
                int yoff = 58;

                Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

                int[] m = f.MeasureString("P");

                // Rows that fit between y 58 and 50 pixels above the bottom, e.g. height 600 and
                // glyph height 20 give (600 - 108) / 30 = 16.
                int bmax = (OpenGL.Height - 58 - 50) / (m[1] + 10);

                // Pool keys are copied out and exchange-sorted into ascending CompareTo order, so
                // pools are listed as A, B, C…
                string[] poolKeys = new string[this.parent.TeamList.Keys.Count];

                this.parent.TeamList.Keys.CopyTo(poolKeys, 0);
                for (int i = 0; i < poolKeys.Length; i++)
                {
                    for (int j = i + 1; j < poolKeys.Length; j++)
                    {
                        if (poolKeys[j].CompareTo(poolKeys[i]) < 0)
                        {
                            string tmp = poolKeys[j];
                            poolKeys[j] = poolKeys[i];
                            poolKeys[i] = tmp;
                        }
                    }
                }

                // idx counts every team across all pools, and only teams with idx in [start, start
                // + bmax) become rows, so scrolling skips earlier teams without building rows for
                // them.
                foreach (string pool in poolKeys)
                {
                    foreach (string teamname in this.parent.TeamList[pool].Keys)
                    {
                        if (idx >= this.start && idx < this.start + bmax)
                        {
                            // Each row is 250 pixels wide, centred horizontally.
                            int rowWidth = 250;
                            // The "name : pool" text is parsed back by the move handler. A team
                            // name that contains ':' would split wrongly there.
                            MenuList ml = new MenuListValue(OpenGL.Width / 2 - (rowWidth / 2), yoff, OpenGL.Width / 2 + (rowWidth / 2), yoff + (m[1] + 10), teamname + " : " + pool, idx);
                            this.list.Add(ml);
                            yoff += m[1] + 10;
                        }
                        idx++;
                    }
                }

                // Per-pool quota by integer division, e.g. 16 teams in 4 pools gives 4, and 10 in
                // 4 gives 2.
                int teampool = this.parent.TournamentTeams / this.parent.TournamentPools;

                {
                    bool found = false;
                    idx = 0;
                    // Pools are named by letters counted up from 'A' (65); any pool whose team
                    // count differs from the quota sets found, which leaves the OK button out.
                    while (idx < this.parent.TournamentPools)
                    {
                        string pool = "" + (char)(idx + 65);
                        if (this.parent.TeamList[pool].Keys.Count != teampool)
                        {
                            found = true;
                            break;
                        }
                        idx++;
                    }

                    // Three 100-pixel buttons with 5-pixel gaps span 310 pixels, so starting at
                    // centre − 155 centres them; the two-button row spans 205, hence centre − 102.
                    if (!found)
                    {
                        //ok
                        int off = OpenGL.Width / 2 - 155;
                        this.option.Add(new MenuOption(off, OpenGL.Height - 30, off + 100, OpenGL.Height - 1, "RANDOM", 5, false));
                        off += 105;
                        this.option.Add(new MenuOption(off, OpenGL.Height - 30, off + 100, OpenGL.Height - 1, "OK", 255, false));
                        off += 105;
                        this.option.Add(new MenuOption(off, OpenGL.Height - 30, off + 100, OpenGL.Height - 1, "RETURN", 2, false));
                    }
                    else
                    {
                        int off = OpenGL.Width / 2 - 102;
                        this.option.Add(new MenuOption(off, OpenGL.Height - 30, off + 100, OpenGL.Height - 1, "RANDOM", 5, false));
                        off += 105;
                        this.option.Add(new MenuOption(off, OpenGL.Height - 30, off + 100, OpenGL.Height - 1, "RETURN", 2, false));
                    }
                    // Arrows at the right edge carry indices 0 and 1, which ProcessInput treats as
                    // scroll up and scroll down.
                    this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
                    this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));
                }
            }
        }

        /// <summary>
        /// Shared by all instances and seeded once from the clock's tick count.
        /// </summary>
        static Random r = new Random((int)DateTime.Now.Ticks);
        /// <summary>
        /// Runs each frame: hit-tests buttons and rows, then handles Escape, button clicks and row
        /// clicks, in that order.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (this.option.Count == 0)
            {
                this.CreateMenu();
            }
            // -1 means no button is under the mouse; the first option that matches wins.
            this.state = -1;
            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.state = this.option[i].Index;
                    break;
                }
            }

            // No break here, so if several rows matched, the last one would be kept.
            this.lidx = -1;
            for (int i = 0; i < this.list.Count; i++)
            {
                if (this.list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.lidx = i;
                }
            }

            // Escape chooses the previous screen by the custom and series flags, checking both
            // together first, which is a different order from the RETURN button's.
            if (SDL.Key(Tao.Sdl.Sdl.SDLK_ESCAPE))
            {
                this.parent.RemoveState();

                if (this.parent.IsCustom && this.parent.IsSeries)
                {
                    this.parent.AddState(new GameStateSeriesSelectionMenu(), false);
                }
                else if (this.parent.IsCustom)
                {
                    this.parent.AddState(new GameStateTournamentSelectionMenu(), false);
                }
                else
                {
                    this.parent.AddState(new GameStateTournamentTeamSelection(this.parent.TournamentTeams), false);
                }
                return;
            }
            else if (SDL.MouseClicked && SDL.LeftButton && this.state != -1)
            {
                // Polls SDL until the button is released, so one press triggers a single action
                // and isn't read again next frame.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }
                switch (this.state)
                {
                    case 3:
                        break;
                    case 4:
                        break;
                    case 2:
                        this.ModalRenderFadeOut(120);

                        //back
                        this.parent.RemoveState();
                        if (this.parent.IsCustom)
                        {
                            this.parent.AddState(new GameStateTournamentTeamSelection(this.parent.TournamentTeams), false);
                        }
                        else if (this.parent.IsSeries)
                        {
                            this.parent.AddState(new GameStateSeriesSelectionMenu(), false);
                        }
                        else
                        {
                            this.parent.AddState(new GameStateTournamentSelectionMenu(), false);
                        }
                        break;
                    // Scrolls up one row; the rebuild picks up the new start.
                    case 0:
                        if (this.start > 0)
                        {
                            this.start--;
                            this.bar.SetValue(this.start);
                            this.CreateMenu();
                        }
                        break;
                    // Recomputes bmax as CreateMenu does and stops scrolling once start + bmax
                    // reaches TournamentTeams, i.e. the last team is in view.
                    case 1:
                        {

                            Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

                            int[] m = f.MeasureString("P");

                            int bmax = (OpenGL.Height - 58 - 50) / (m[1] + 10);

                            if (this.start + bmax < this.parent.TournamentTeams)
                            {
                                this.start++;
                                this.bar.SetValue(this.start);
                                this.CreateMenu();
                            }
                        }
                        break;
                    case 5:
                        //shuffle teams
                        List<string> names = this.parent.TeamList.Values.SelectMany(d => d.Keys).ToList();
                        this.parent.TeamList.Clear();

                        for (int i = 0; i < names.Count; i++)
                        {
                            string tn = names[i];

                            int poolIndex;
                            string key;

                            do
                            {
                                // Redraws a random pool until it finds one below TournamentTeams /
                                // TournamentPools. If the teams outnumber pools times that quota,
                                // no pool ever qualifies and the loop never ends.
                                poolIndex = r.Next() % this.parent.TournamentPools;
                                // A pool's dictionary is created the first time its letter is
                                // drawn.
                                key = "" + (char)(poolIndex + 65);
                                if (!this.parent.TeamList.ContainsKey(key))
                                {
                                    this.parent.TeamList.Add(key, new System.Collections.Generic.SortedDictionary<string, TournamentTeam>());
                                }
                            }
                            while (this.parent.TeamList[key].Keys.Count >= this.parent.TournamentTeams / this.parent.TournamentPools);

                            // Each team gets a new TournamentTeam set to CPU control, replacing
                            // the object it had before the shuffle.
                            this.parent.TeamList[key].Add(tn, new TournamentTeam(tn, TeamManager.Control.CPU));
                        }

                        this.CreateMenu();
                        break;
                    case 255:
                        //ok
                        this.ModalRenderFadeOut(120);

                        this.parent.RemoveState();
                        // Fixtures are generated from the final pools with SeriesGames before the
                        // control-selection screen takes this state's place.
                        this.parent.GenerateFixtures(this.parent.SeriesGames);


                        this.parent.AddState(new GameStateTournamentControlSelection(), false);

                        break;
                }
            }
            // Row clicks act while the left button is held and then wait for release, so one click
            // moves a team only once.
            if (SDL.LeftButton && this.lidx != -1)
            {
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }
                //advance
                string[] parts = this.list[this.lidx].Text.Split(':');
                string teamName = parts[0].Trim();
                string fromPool = parts[1].Trim();

                // Turns the pool letter into an index and advances it with wrap-around, e.g. with
                // 4 pools "D" → 3 → (3 + 1) % 4 = 0 → "A".
                int i = (fromPool[0] - 65);
                i = (i + 1) % this.parent.TournamentPools;
                var key = "" + (char)(i + 65);

                // The same TournamentTeam object is moved, so unlike a shuffle its control setting
                // is kept; it is added to the new pool before being removed from the old one.
                this.parent.TeamList[key].Add(teamName, this.parent.TeamList[fromPool][teamName]);
                this.parent.TeamList[fromPool].Remove(teamName);
                // Rebuilding refreshes the row labels and re-checks the quotas that decide whether
                // OK is shown.
                this.CreateMenu();
            }
        }

        /// <summary>
        /// Draws the pool screen only while this state is on top of the parent's stack, or the
        /// stack is empty; otherwise it fills the screen with black.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (this.parent.State.Count == 0 || this.parent.State.Peek().GetType() == typeof(GameStateTournamentPoolSelection))
            {
                // A white background and the centred 833×644 logo are drawn first, then a
                // full-screen box in Game.black is drawn over them.
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);

                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

                Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

                Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
                Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.0f);

                f.MeasureString("SELECT POOLS");

                DrawHeader("TOURNAMENT POOLS");

                // Panel in c1 behind the list, inset 20 pixels at the sides and 50 at the top and
                // bottom.
                OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, c1);

                //options;
                for (int i = 0; i < this.option.Count; i++)
                {
                    this.option[i].Draw(this.state, ms);
                }

                for (int i = 0; i < this.list.Count; i++)
                {
                    this.list[i].Draw();
                }

                f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

                int[] m = f.MeasureString("P");

                int bmax = (OpenGL.Height - 58 - 50) / (m[1] + 10);
                int width = OpenGL.Width;
                int height = OpenGL.Height;

                float uvs = (float)Math.Min(this.start, TeamManager.Instance.TeamList.Keys.Count) / (float)TeamManager.Instance.TeamList.Keys.Count;
                width = OpenGL.Width;
                height = OpenGL.Height;
                float uve = (float)Math.Min(this.start + bmax, TeamManager.Instance.TeamList.Keys.Count) / (float)TeamManager.Instance.TeamList.Keys.Count;

                // Built once, on the first draw.
                if (this.bar == null)
                {
                    this.bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 60 + 30, OpenGL.Width - 40 + 12, OpenGL.Height - 60 - 25, 0, this.parent.TeamList.Keys.Count, 0, bmax);
                }
                // Any result other than -1 becomes the new start, and the rows are rebuilt from
                // it.
                int u = this.bar.Update();
                if (u != -1)
                {
                    this.start = u;
                    this.CreateMenu();
                }
                this.bar.Draw();

                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
                // Runs the fade-in once per time faded is set.
                if (this.faded)
                {
                    this.faded = false;
                    this.ModalRenderFadeIn(120);
                }
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
            }
        }
    }
}
