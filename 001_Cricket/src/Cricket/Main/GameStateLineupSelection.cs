using System;
using System.Collections.Generic;
using System.IO;

using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using System.Windows.Forms;

using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;

namespace Cricket.Main
{
    /// <summary>
    /// Picks the playing side of each team (parent.Expected players, in batting order) from its
    /// squad, and the wicketkeeper. The state works on the batting team and then hands over to a
    /// second one for the bowling team, which goes on to umpire selection. Computer sides get the
    /// default pick without the screen unless lineups are set to manual.
    /// </summary>
    public class GameStateLineupSelection : GameStateMenu
    {
        static Random r = new Random((int)DateTime.Now.Ticks);

        public bool faded = true;

        List<MenuOption> option;
        List<MenuList> list;
        /// <summary>
        /// Player names of the rows in list, in the same order, so a row index maps to its player.
        /// </summary>
        List<string> rows;

        /// <summary>
        /// The players picked so far, in batting order (the order they were clicked).
        /// </summary>
        List<string> chosen = new List<string>();

        int start;
        int lidx;
        int mouseOver = -1;

        string team;
        bool load;
        bool secondTeam;
        bool ready;
        bool finished;

        /// <summary>
        /// Lineups saved from the batting order screen (defaults.cfg), keyed by game mode and
        /// team. Read on the first frame when load is set.
        /// </summary>
        Dictionary<int, Dictionary<string, List<string>>> defaults;

        public GameStateLineupSelection(bool load)
        {
            this.load = load;

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("LINEUP - HERE");
        }

        private GameStateLineupSelection(bool load, bool secondTeam)
            : this(load)
        {
            this.secondTeam = secondTeam;
        }

        public int Max
        {
            get
            {
                Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
                int[] s = f.MeasureString("P");

                return (OpenGL.Height - 85 - 90 - s[1]) / (s[1] + 10);
            }
        }

        /// <summary>
        /// Picks both sides without the screen: a random side from each squad that always holds
        /// a wicketkeeper and any career player, batting in squad order.
        /// </summary>
        public void ChooseRandom()
        {
            string[] sides = { TeamManager.Instance.BattingTeam, TeamManager.Instance.BowlingTeam };

            foreach (string side in sides)
            {
                List<string> squad = BuildSquad(side);
                List<string> pick = new List<string>();
                List<string> keepers = new List<string>();

                foreach (string p in squad)
                {
                    if (PlayerDescriptionManager.Instance.List[p].IsPlayer)
                        pick.Add(p);
                    else if (PlayerDescriptionManager.Instance.List[p].Keeper)
                        keepers.Add(p);
                }

                if (keepers.Count > 0)
                    pick.Add(keepers[r.Next() % keepers.Count]);

                while (pick.Count < Math.Min(parent.Expected, squad.Count))
                {
                    string p = squad[r.Next() % squad.Count];
                    if (!pick.Contains(p))
                        pick.Add(p);
                }

                pick.Sort(delegate(string a, string b) { return squad.IndexOf(a).CompareTo(squad.IndexOf(b)); });

                SetLineup(side, pick);
            }
        }

        /// <summary>
        /// Makes sure the team has a squad to pick from. A missing or empty squad is built from
        /// the team's pool (unlocked players for international sides, else all its players), and
        /// a career player on the team is always added to it.
        /// </summary>
        private List<string> BuildSquad(string name)
        {
            Team t = TeamManager.Instance.TeamList[name];

            if (t.Squad == null || t.Squad.Count == 0)
            {
                t.Squad = new List<string>(t.Type == Team.TeamType.International ? t.UnlockedPlayers : t.Players);
            }

            foreach (string p in t.Players)
            {
                if (PlayerDescriptionManager.Instance.List[p].IsPlayer && !t.Squad.Contains(p))
                    t.Squad.Add(p);
            }

            return t.Squad;
        }

        /// <summary>
        /// The default pick: the saved default lineup for this mode and team when there is one,
        /// then any career player, then the squad from the top down until the side is full.
        /// </summary>
        private List<string> AutoSelect(string name)
        {
            List<string> squad = BuildSquad(name);
            List<string> pick = new List<string>();
            bool saved = defaults != null && defaults.ContainsKey((int)parent.Mode) && defaults[(int)parent.Mode].ContainsKey(name);

            if (saved)
            {
                foreach (string p in defaults[(int)parent.Mode][name])
                {
                    if (squad.Contains(p) && !pick.Contains(p) && pick.Count < parent.Expected)
                        pick.Add(p);
                }
            }

            foreach (string p in squad)
            {
                if (PlayerDescriptionManager.Instance.List[p].IsPlayer && !pick.Contains(p))
                {
                    if (pick.Count >= parent.Expected)
                        pick.RemoveAt(pick.Count - 1);
                    pick.Add(p);
                }
            }

            foreach (string p in squad)
            {
                if (pick.Count < parent.Expected && !pick.Contains(p))
                    pick.Add(p);
            }

            // Without a saved lineup the side bats in squad order.
            if (!saved)
                pick.Sort(delegate(string a, string b) { return squad.IndexOf(a).CompareTo(squad.IndexOf(b)); });

            return pick;
        }

        /// <summary>
        /// Makes pick the team's playing side and names its wicketkeeper: the current keeper if he
        /// plays, else the first player marked as a keeper, else the best-rated keeper by
        /// accuracy.
        /// </summary>
        private void SetLineup(string name, List<string> pick)
        {
            Team t = TeamManager.Instance.TeamList[name];
            t.Players = new List<string>(pick);

            if (t.Keeper != null && pick.Contains(t.Keeper))
                return;

            string keeper = null;
            foreach (string p in pick)
            {
                if (keeper == null && PlayerDescriptionManager.Instance.List[p].Keeper)
                    keeper = p;
            }

            if (keeper == null)
            {
                foreach (string p in pick)
                {
                    if (keeper == null || PlayerDescriptionManager.Instance.List[p].Accuracy > PlayerDescriptionManager.Instance.List[keeper].Accuracy)
                        keeper = p;
                }
            }

            t.Keeper = keeper;
        }

        /// <summary>
        /// Leaves this screen: the batting team's lineup is followed by the bowling team's, and
        /// that one by umpire selection.
        /// </summary>
        private void Next()
        {
            finished = true;

            parent.RemoveState();

            if (!secondTeam)
                parent.AddState(new GameStateLineupSelection(load, true), false);
            else
                parent.AddState(new GameStateUmpireSelection(true), false);
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

            int x = OpenGL.Width / 2 - 110;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 140, OpenGL.Height - 1, "PICKED: " + chosen.Count + " / " + parent.Expected, -1, true));
            x += 150;
            // OK is only offered once the side is exactly full.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "OK", 3, chosen.Count != parent.Expected));

            list = new List<MenuList>();
            rows = new List<string>();

            List<string> squad = TeamManager.Instance.TeamList[team].Squad;

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            int[] s = f.MeasureString("P");
            int max = Max;

            int j = 0;
            for (int i = 0; i < squad.Count; i++)
            {
                if (i >= start && i <= start + max)
                {
                    string k = "";
                    if (PlayerDescriptionManager.Instance.List[squad[i]].Keeper)
                        k = "*";

                    float bs = (float)PlayerDescriptionManager.Instance.List[squad[i]].Timing / 100f;
                    float bk = (float)PlayerDescriptionManager.Instance.List[squad[i]].Skill / 100f;

                    MenuList l = new MenuListValueColumns(35, 90 + j * (s[1] + 10), OpenGL.Width - 60, 90 + (j + 1) * (s[1] + 10) - 2, squad[i] + k, j, new string[] { "BAT SKILL", "BOWL SKILL" }, new float[] { bs, bk }, null);

                    if (chosen.Contains(squad[i]))
                        l.Selected = true;

                    list.Add(l);
                    rows.Add(squad[i]);

                    j++;
                }
            }

            if (list.Count > 0)
            {
                int w = ((MenuListValueColumns)list[0]).ColumnWidth;
                int sw = ((MenuListValueColumns)list[0]).ColumnStart;
                option.Add(new MenuOption(sw, 60, sw + w, 85, "BATTING", -1, true));
                sw += w + 5;
                option.Add(new MenuOption(sw, 60, sw + w, 85, "BOWLING", -1, true));
            }
        }

        public override void ProcessInput(float ms)
        {
            if (!ready)
            {
                ready = true;

                team = secondTeam ? TeamManager.Instance.BowlingTeam : TeamManager.Instance.BattingTeam;

                if (load && File.Exists("defaults.cfg"))
                    defaults = parent.LoadDefaults("defaults.cfg");

                chosen = AutoSelect(team);

                // Computer sides take the default pick unless lineups are set to manual.
                if (TeamManager.Instance.Controls[team] == TeamManager.Control.CPU && !OptionsManager.Instance.ManualSelect)
                {
                    SetLineup(team, chosen);
                    Next();
                    return;
                }

                CreateMenu();
            }

            mouseOver = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    mouseOver = option[i].Index;
                    break;
                }
            }

            lidx = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    lidx = i;
                    break;
                }
            }

            if (SDL.LeftButton && lidx != -1)
            {
                while (SDL.LeftButton)
                    SDL.Update();

                // A click adds the player at the end of the batting order or takes him out.
                if (chosen.Contains(rows[lidx]))
                    chosen.Remove(rows[lidx]);
                else if (chosen.Count < parent.Expected)
                    chosen.Add(rows[lidx]);

                CreateMenu();
            }
            else if (SDL.MouseClicked && SDL.LeftButton && mouseOver != -1)
            {
                while (SDL.LeftButton)
                    SDL.Update();

                switch (mouseOver)
                {
                    case 0:
                        if (start > 0)
                        {
                            start--;
                            CreateMenu();
                        }
                        break;
                    case 1:
                        if (start + Max < TeamManager.Instance.TeamList[team].Squad.Count - 1)
                        {
                            start++;
                            CreateMenu();
                        }
                        break;
                    case 3:
                        SetLineup(team, chosen);

                        // The batting order screen runs in its own loop; RETURN there comes back
                        // to this selection.
                        GameStateBattingOrder order = new GameStateBattingOrder(team);
                        order.Parent = Parent;
                        while (!order.Done && !order.Canceled)
                        {
                            order.ProcessInput(ms);
                            order.ProcessVisual(ms, ms);
                            OpenGL.Update();
                            SDL.Update();
                            Application.DoEvents();
                        }

                        if (order.Canceled)
                        {
                            CreateMenu();
                            break;
                        }

                        SetLineup(team, TeamManager.Instance.TeamList[team].Players);
                        ModalRenderFadeOut(120f);
                        Next();
                        return;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            if (!ready || finished)
                return;

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1f, 1f, 1f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Colour light = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            DrawHeader("SELECT " + team.ToUpper() + " LINEUP");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, light);

            for (int i = 0; i < option.Count; i++)
                option[i].Draw(mouseOver, ms);

            for (int i = 0; i < list.Count; i++)
                list[i].Draw();

            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                faded = false;

                ModalRenderFadeIn(120f);
            }
        }
    }
}
