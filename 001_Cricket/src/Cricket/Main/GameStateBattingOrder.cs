using System;
using System.Collections.Generic;

using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using System.Windows.Forms;

using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;

namespace Cricket.Main
{
    public class GameStateBattingOrder : GameStateMenu
    {
        /// <summary>
        /// Set by both constructors so that the first ProcessInput call builds the menu, which
        /// needs the team name and the parent state to be in place.
        /// </summary>
        private bool activate;
        /// <summary>
        /// Cleared on the first drawn frame so the fade-in runs only once.
        /// </summary>
        public bool faded = true;

        List<MenuOption> option;
        List<MenuList> list;

        /// <summary>
        /// First player index shown in the list; rows from start to start + Max are built.
        /// </summary>
        int start;

        /// <summary>
        /// Index into list of the row under the mouse, or -1 when no row is under it.
        /// </summary>
        int lidx;

        /// <summary>
        /// Name of the highlighted player, without the keeper marker; null when nothing is
        /// selected.
        /// </summary>
        string selected;

        string team;

        /// <summary>
        /// Negative after RETURN and positive after OK; zero while the screen is still open.
        /// </summary>
        int done;
        public bool Canceled { get { return done < 0; } }
        public bool Done { get { return done > 0; } }

        /// <summary>
        /// Number of row pitches that fit between the 85 and 90 pixel margins after one glyph
        /// height is taken off. For example, a height of 768 and a glyph height of 20 give (768 -
        /// 85 - 90 - 20) / 30 = 19.
        /// </summary>
        public int Max
        {
            get
            {
                Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
                int[] r = f.MeasureString("P");

                return (OpenGL.Height - 85 - 90 - r[1]) / (r[1] + 10);
            }
        }

        /// <summary>
        /// Rebuilds every button and row from the team's current player order. It is called again
        /// after each selection or reorder so the UP and DOWN flags and the highlight follow the
        /// list.
        /// </summary>
        public void CreateMenu()
        {
            option = new List<MenuOption>();

            // Buttons are 70 pixels wide on a 75-pixel stride. The number given to each is the
            // code that the switch in ProcessInput acts on.
            int x = OpenGL.Width / 2 - 260;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "SET", 1000, false));
            x += 75;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "SAVE", 4, false));
            x += 75;
            // The flag is set when OptionsManager has no default lineup for this team.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "LOAD", 5, !OptionsManager.Instance.DefaultLineups.ContainsKey(team)));
            x += 75;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "OK", 3, false));
            x += 75;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "RETURN", 10, false));
            x += 75;
            // The UP flag is set when nothing is selected or the selected player is already first.
            // DOWN uses the same test against the last slot.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "UP", 0, selected == null || TeamManager.Instance.TeamList[team].Players.IndexOf(selected) <= 0));
            x += 75;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "DOWN", 1, selected == null || TeamManager.Instance.TeamList[team].Players.IndexOf(selected) >= TeamManager.Instance.TeamList[team].Players.Count - 1));

            list = new List<MenuList>();

            List<string> pl = TeamManager.Instance.TeamList[team].Players;

            int idx = 0;
            int idx2 = 0;

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            int[] r = f.MeasureString("P");
            int max = Max;

            for (int i = 0; i < pl.Count; i++)
            {
                // The test uses <= on both ends, so max + 1 rows are built. With start 0 and max
                // 19, players 0 to 19 are shown.
                if (idx >= start && idx <= start + max)
                {
                    string k = "";
                    // A trailing "*" marks the keeper. ProcessInput strips it to get the player
                    // name back.
                    if (PlayerDescriptionManager.Instance.List[pl[i]].Keeper)
                        k = "*";
                    int[] x2 = f.MeasureString(pl[i] + k);

                    MenuList l = null;

                    // Series and tournament games add a batting form column next to skill. Skill
                    // is Timing scaled from 0–100 to 0–1.
                    if (parent.IsSeries || parent.IsTournament)
                    {
                        float bf = PlayerDescriptionManager.Instance.List[pl[i]].BattingForm;
                        float bs = (float)PlayerDescriptionManager.Instance.List[pl[i]].Timing / 100f;
                        // Rows are stacked from y = 90 at a pitch of glyph height + 10. The
                        // 2-pixel gap keeps neighbouring rows from touching.
                        l = new MenuListValueColumns(35, 90 + idx2 * (r[1] + 10), OpenGL.Width - 60, 90 + (idx2 + 1) * (r[1] + 10) - 2, pl[i] + k, idx2, new string[] { "BAT SKILL", "BAT FORM" }, new float[] { bs, bf }, null);
                    }
                    else
                    {
                        float bs = (float)PlayerDescriptionManager.Instance.List[pl[i]].Timing / 100f;
                        float bk = (float)PlayerDescriptionManager.Instance.List[pl[i]].Skill / 100f;
                        l = new MenuListValueColumns(35, 90 + idx2 * (r[1] + 10), OpenGL.Width - 60, 90 + (idx2 + 1) * (r[1] + 10) - 2, pl[i] + k, idx2, new string[] { "BAT SKILL" }, new float[] { bs }, null);
                    }

                    // Only the row that matches selected is marked. Rebuilding therefore clears
                    // any other highlight, and at most one row shows as selected.
                    if (selected != null && selected.CompareTo(pl[i]) == 0)
                        l.Selected = true;

                    list.Add(l);

                    idx2++;
                }

                idx++;
            }

            // The column headers line up with the first row's value columns, so at least one row
            // must have been built. The headers use code -1, so clicking them matches no case.
            int w = ((MenuListValueColumns)list[0]).ColumnWidth;
            int sw = ((MenuListValueColumns)list[0]).ColumnStart;
            option.Add(new MenuOption(sw, 60, sw + w, 85, "BATTING", -1, true));
            sw += w + 5;

            if (parent.IsSeries || parent.IsTournament)
            {
                option.Add(new MenuOption(sw, 60, sw + w, 85, "BAT FORM", -1, true));
                sw += w + 5;
            }
        }

        public GameStateBattingOrder(string _team)
        {
            this.team = _team;

            this.selected = null;

            this.activate = true;

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("BATTING ORDER - HERE");
        }

        /// <summary>
        /// Uses the current batting team. When load is true, it reloads the team data from
        /// teams.bdb before the menu is built.
        /// </summary>
        public GameStateBattingOrder(bool load)
        {
            this.team = TeamManager.Instance.BattingTeam;

            this.selected = null;

            this.activate = true;

            if (load)
                TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("LINEUP - HERE");
        }

        public override void ProcessInput(float ms)
        {
            if (activate)
            {
                CreateMenu();

                activate = false;
            }

            // The first option under the mouse wins. Hover stays -1 when no option is under it.
            hover = -1;

            for (int i = 0; i < option.Count; i++)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    hover = option[i].Index;
                    break;
                }

            lidx = -1;
            for (int i = 0; i < list.Count; i++)
                if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    lidx = i;
                    break;
                }

            if (SDL.LeftButton && lidx != -1)
            {
                // Waits until the button is released, so one press toggles a row only once.
                while (SDL.LeftButton)
                    SDL.Update();

                string n = list[lidx].Text;

                if (n.EndsWith("*"))
                    n = n.Substring(0, n.Length - 1);

                list[lidx].Selected = !list[lidx].Selected;

                // Selecting a row replaces any earlier selection. Clicking the same row again
                // clears it.
                if (list[lidx].Selected)
                    selected = n;
                else if (selected.Contains(n))
                    selected = null;

                // The list is not rebuilt once OK has been chosen.
                if (done != 1)
                    CreateMenu();
            }
            else if (SDL.MouseClicked && SDL.LeftButton && hover != -1)
            {
                while (SDL.LeftButton)
                    SDL.Update();

                switch (hover)
                {
                    case 1000:
                        // defaults.cfg maps the game mode to the team name and then to the batting
                        // order. Missing levels are created before the team's current Players list
                        // is stored and the file is written back.
                        Dictionary<int, Dictionary<string, List<string>>> defaults = this.parent.LoadDefaults("defaults.cfg");
                        
                        if (!defaults.ContainsKey((int)parent.Mode))
                            defaults.Add((int)parent.Mode, new Dictionary<string, List<string>>());
                        if (!defaults[(int)parent.Mode].ContainsKey(team))
                            defaults[(int)parent.Mode].Add(team, new List<string>());

                        defaults[(int)parent.Mode][team] = TeamManager.Instance.TeamList[team].Players;

                        this.parent.SaveDefaults("defaults.cfg",defaults);
                        break;
                    case 0:
                        // Swaps the selected player with the one above. When nothing is selected
                        // or the player is first, IndexOf gives -1 or 0 and id - 1 is out of
                        // range; the UP flag is set in exactly those cases. For example, [A, B, C]
                        // with C selected becomes [A, C, B].
                        int id = TeamManager.Instance.TeamList[team].Players.IndexOf(selected);

                        string tmp = TeamManager.Instance.TeamList[team].Players[id - 1];

                        TeamManager.Instance.TeamList[team].Players[id - 1] = selected;
                        TeamManager.Instance.TeamList[team].Players[id] = tmp;

                        CreateMenu();

                        break;
                    case 1:
                        // Mirror of the UP case: the player is swapped with the next slot, and id2
                        // + 1 is in range only when the player is not last.
                        int id2 = TeamManager.Instance.TeamList[team].Players.IndexOf(selected);

                        string tmp2 = TeamManager.Instance.TeamList[team].Players[id2 + 1];

                        TeamManager.Instance.TeamList[team].Players[id2 + 1] = selected;
                        TeamManager.Instance.TeamList[team].Players[id2] = tmp2;

                        CreateMenu();

                        break;
                    case 4:
                        // Runs the lineup screen in mode 0 on the state stack. It keeps pumping
                        // input, drawing, GL, SDL and window events until that screen pops itself,
                        // and only then returns here.
                        GameStateLineupManagement g4 = new GameStateLineupManagement(0, TeamManager.Instance.TeamList[team].Players, team);
                        g4.Parent = Parent;
                        parent.State.Push(g4);
                        while (parent.State.Peek() == g4)
                        {
                            g4.ProcessInput(ms);
                            g4.ProcessVisual(ms, ms);
                            OpenGL.Update();
                            SDL.Update();
                            Application.DoEvents();
                        }
                        break;
                    case 5:
                        // Same nested loop in mode 1. The menu is rebuilt afterwards because the
                        // player order may have changed.
                        GameStateLineupManagement g = new GameStateLineupManagement(1, TeamManager.Instance.TeamList[team].Players, team);
                        g.Parent = Parent;
                        parent.State.Push(g);
                        while (parent.State.Peek() == g)
                        {
                            g.ProcessInput(ms);
                            g.ProcessVisual(ms, ms);
                            OpenGL.Update();
                            SDL.Update();
                            Application.DoEvents();
                        }
                        CreateMenu();
                        break;
                    case 10:
                        this.done = -1;
                        break;
                    case 3:
                        this.done = 1;
                        break;
                    default:
                        break;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // CPU-controlled teams draw nothing here unless manual selection is turned on.
            if (TeamManager.Instance.Controls[team] == TeamManager.Control.CPU && !OptionsManager.Instance.ManualSelect)
                return;

            // The logo is drawn on white and then covered by a Game.black box, which dims it
            // behind the panel.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1f, 1f, 1f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour light = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour dark = new Colour(0.0f, 0.69f, 0.73f, 0.0f);
            int[] hr = f.MeasureString("SELECT BATTING ORDER");

            DrawHeader("SELECT BATTING ORDER");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, light);

            for (int i = 0; i < option.Count; i++)
                option[i].Draw(hover, ms);

            for (int i = 0; i < list.Count; i++)
                list[i].Draw();

            Gl.glColor3f(1f, 1f, 1f);
            // The cursor is drawn last so it stays above the panel, buttons and rows.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                faded = false;

                // Starts the fade-in on the first frame that is actually drawn.
                this.ModalRenderFadeIn(120);
            }
        }
    }
}
