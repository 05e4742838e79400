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
    /// <summary>
    /// Picks a tournament team's squad from its players. The caller runs it in its own loop until
    /// Done. A computer team takes every player without the screen unless lineups are set to
    /// manual; otherwise the user takes players out of (or back into) the squad, which must hold
    /// at least parent.Expected players, and can save or load squads.
    /// </summary>
    public class GameStateSquadSelection : GameStateMenu
    {
        public bool faded = true;

        List<MenuOption> option;
        List<MenuList> list;

        /// <summary>
        /// The players the team can choose from, in roster order; the rows show this list.
        /// </summary>
        List<string> pool;

        /// <summary>
        /// The players in the squad. Held by reference by the squad file screen, which refills it
        /// on LOAD.
        /// </summary>
        List<string> chosen = new List<string>();

        int start;
        int lidx;
        int mouseOver = -1;

        string team;
        string poolName;
        bool ready;

        public GameStateSquadSelection(bool load, string team, string pool)
        {
            this.team = team;
            this.poolName = pool;

            if (load)
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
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
        /// Stores the chosen players as the team's squad, in roster order, and ends the screen.
        /// </summary>
        private void Finish()
        {
            List<string> squad = new List<string>();
            foreach (string p in pool)
            {
                if (chosen.Contains(p))
                    squad.Add(p);
            }
            // Players loaded from a squad file that are not on the roster go last.
            foreach (string p in chosen)
            {
                if (!squad.Contains(p))
                    squad.Add(p);
            }

            TeamManager.Instance.TeamList[team].Squad = squad;
            Done = true;
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

            int x = OpenGL.Width / 2 - 185;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 140, OpenGL.Height - 1, "SQUAD: " + chosen.Count, -1, true));
            x += 150;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "SAVE", 4, false));
            x += 75;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "LOAD", 5, false));
            x += 75;
            // OK is only offered once the squad can field a full side.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 70, OpenGL.Height - 1, "OK", 3, chosen.Count < parent.Expected));

            list = new List<MenuList>();

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            int[] s = f.MeasureString("P");
            int max = Max;

            int j = 0;
            for (int i = 0; i < pool.Count; i++)
            {
                if (i >= start && i <= start + max)
                {
                    string k = "";
                    if (PlayerDescriptionManager.Instance.List[pool[i]].Keeper)
                        k = "*";

                    float bs = (float)PlayerDescriptionManager.Instance.List[pool[i]].Timing / 100f;
                    float bk = (float)PlayerDescriptionManager.Instance.List[pool[i]].Skill / 100f;

                    MenuList l = new MenuListValueColumns(35, 90 + j * (s[1] + 10), OpenGL.Width - 60, 90 + (j + 1) * (s[1] + 10) - 2, pool[i] + k, i, new string[] { "BAT SKILL", "BOWL SKILL" }, new float[] { bs, bk }, null);

                    if (chosen.Contains(pool[i]))
                        l.Selected = true;

                    list.Add(l);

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

                // The pool is the unlocked players of an international side, otherwise all of the
                // team's players; every one of them starts in the squad.
                Team t = TeamManager.Instance.TeamList[team];
                pool = new List<string>(t.Type == Team.TeamType.International ? t.UnlockedPlayers : t.Players);
                chosen = new List<string>(pool);

                if (parent.TeamList[poolName][team].Control == TeamManager.Control.CPU && !OptionsManager.Instance.ManualSelect)
                {
                    Finish();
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

                string p = pool[start + lidx];
                if (chosen.Contains(p))
                    chosen.Remove(p);
                else
                    chosen.Add(p);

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
                        if (start + Max < pool.Count - 1)
                        {
                            start++;
                            CreateMenu();
                        }
                        break;
                    case 4:
                    case 5:
                        // SAVE (type 0) and LOAD (type 1) run the squad file screen in its own
                        // loop until it removes itself.
                        GameStateSquadManagement g = new GameStateSquadManagement(mouseOver == 4 ? 0 : 1, chosen, team);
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
                    case 3:
                        ModalRenderFadeOut(120f);
                        Finish();
                        return;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            if (!ready || Done)
                return;

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1f, 1f, 1f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Colour light = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            DrawHeader("SELECT " + team.ToUpper() + " SQUAD");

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
