/*
 * A menu screen for choosing one wicketkeeper for a team, which then stores the choice on that
 * team. CreateMenu builds an OK button and one row for each keeper-flagged player inside the
 * visible window, with column headers. ProcessInput builds that menu on its first call, tracks the
 * hovered button and row, and toggles a row on click before rebuilding. Clicking OK writes the
 * choice and raises Done. The `selected` field is what carries the choice across each rebuild, and
 * ProcessVisual draws whatever the last build produced.
 */
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateSelectKeeper : GameStateMenu
    {
        /// <summary>
        /// Buttons and column headers; a hovered entry's Index becomes Hover, so headers built with
        /// index -1 never trigger an action.
        /// </summary>
        private List<MenuOption> option;
        /// <summary>
        /// Player rows in display order; lidx indexes into this list.
        /// </summary>
        private List<MenuList> list;

        private int start = 0;
        private int lidx;

        /// <summary>
        /// Chosen player's name without the trailing star, or null when nothing is chosen; OK
        /// stores this value as is, null included.
        /// </summary>
        private string selected;

        private string team;

        public bool faded = true;

        /// <summary>
        /// Only the OK branch in ProcessInput sets done, to 1.
        /// </summary>
        private int done; public Boolean Done { get { return done > 0; } }

        public int Max
        {
            get
            {
                Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

                int[] ss = font.MeasureString("P");

                // Rows that fit between the list top at y 90 and an 85-pixel bottom margin, each
                // row being letter height plus 10; e.g. height 600, letter 20: (515 - 90 - 20) /
                // 30 = 13.
                return ((OpenGL.Height - 85) - 90 - ss[1]) / (ss[1] + 10);
            }
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            int l = OpenGL.Width / 2 - 35;

            // Index 3 is the value the switch in ProcessInput acts on as OK.
            option.Add(new MenuOption(l, OpenGL.Height - 30, l + 70, OpenGL.Height - 1, "OK", 3, (selected == null)));
            l += 75;

            list = new List<MenuList>();
            List<string> players = TeamManager.Instance.TeamList[team].Players;

            int c = 0;
            int j = 0;
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] ss = font.MeasureString("P");

            int max = Max;

            for (int i = 0; i < players.Count; i++)
            {
                // c counts every player, not only keepers, so the window covers player positions
                // start to start+max inclusive, and non-keepers inside it take no row.
                if (c >= start && c <= start + max)
                {
                    string s = "";
                    if (PlayerDescriptionManager.Instance.List[players[i]].Keeper)
                    {
                        // Only keepers get rows, so every row text ends with this star, which
                        // ProcessInput strips before using the name.
                        s = "*";

                        int[] dd = font.MeasureString(players[i] + s);

                        MenuList m = null;

                        if (parent.IsSeries || parent.IsTournament)
                        {
                            // BattingForm is used as stored, while the other values are divided by
                            // 100.
                            float form = PlayerDescriptionManager.Instance.List[players[i]].BattingForm;
                            float timing = PlayerDescriptionManager.Instance.List[players[i]].Timing / 100.0f;
                            float accuracy = PlayerDescriptionManager.Instance.List[players[i]].Accuracy / 100.0f;

                            // Row j spans from 90 + j*(h+10) to 2 pixels short of the next row's
                            // top, leaving a gap between rows.
                            m = new MenuListValueColumns(35, 90 + (j * (ss[1] + 10)), OpenGL.Width - 60, 90 + ((j + 1) * (ss[1] + 10)) - 2, players[i] + s, j, new string[] { "KEEPING", "BAT SKILL", "BAT FORM" }, new float[] { accuracy, timing, form }, null);
                        }
                        else
                        {
                            float timing = PlayerDescriptionManager.Instance.List[players[i]].Timing / 100.0f;
                            float skill = PlayerDescriptionManager.Instance.List[players[i]].Skill / 100.0f;
                            float accuracy = PlayerDescriptionManager.Instance.List[players[i]].Accuracy / 100.0f;

                            m = new MenuListValueColumns(35, 90 + (j * (ss[1] + 10)), OpenGL.Width - 60, 90 + ((j + 1) * (ss[1] + 10)) - 2, players[i] + s, j, new string[] { "KEEPING", "BAT SKILL" }, new float[] { accuracy, timing }, null);
                        }

                        // Rows are recreated on every rebuild, so the selection mark is restored
                        // here from the stored name.
                        if (selected != null && selected.CompareTo(players[i]) == 0) m.Selected = true;

                        list.Add(m);

                        j++;
                    }
                }

                c++;
            }

            // With no keeper rows there are no column headers either, and the screen shows only
            // the OK button.
            if (list.Count == 0) return;

            // Headers reuse the first row's column geometry so they line up above the value
            // columns.
            int w = ((MenuListValueColumns)list[0]).ColumnWidth;
            int left = ((MenuListValueColumns)list[0]).ColumnStart;
            option.Add(new MenuOption(left, 60, left + w, 85, "KEEPING", -1, true));
            left += w + 5;
            option.Add(new MenuOption(left, 60, left + w, 85, "BATTING", -1, true));
            left += w + 5;

            if (parent.IsSeries || parent.IsTournament)
            {
                option.Add(new MenuOption(left, 60, left + w, 85, "BAT FORM", -1, true));
                left += w + 5;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public GameStateSelectKeeper(string _team)
        {
            team = _team;
            selected = null;
            // Defers CreateMenu to the first ProcessInput call.
            First = true;
        }

        public GameStateSelectKeeper(Boolean load)
        {
            team = TeamManager.Instance.BattingTeam;
            selected = null;
            First = true;

            // Reloads all teams from the data file before this screen reads them.
            if (load)
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
        }

        /// <summary>
        /// Process user input
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // Must run before anything is drawn, since option and list stay null until CreateMenu
            // has run.
            if (First)
            {
                CreateMenu();
                First = false;
            }

            Hover = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    Hover = option[i].Index;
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

            // Waits for release so one press toggles a row only once.
            if (SDL.LeftButton && lidx != -1)
            {
                while (SDL.LeftButton) SDL.Update();

                string chosen = list[lidx].Text;
                if (chosen.EndsWith("*")) chosen = chosen.Substring(0, chosen.Length - 1);

                // Selecting a row replaces the stored name. Deselecting clears it when the stored
                // name contains the clicked one. The rebuild then leaves only the stored player's
                // row marked, so a previously marked row loses its mark.
                list[lidx].Selected = !list[lidx].Selected;
                if (list[lidx].Selected) selected = chosen;
                else if (selected.Contains(chosen)) selected = null;

                CreateMenu();

                return;
            }

            // Process user clicks
            if (SDL.MouseClicked && SDL.LeftButton && Hover != -1)
            {
                while (SDL.LeftButton) SDL.Update();

                // Only the OK index has an action; header indices are -1 and so never reach here.
                switch (Hover)
                {
                    case 3:
                        TeamManager.Instance.TeamList[team].Keeper = selected;
                        done = 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Render visuals
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // CPU-controlled teams draw nothing here unless manual selection is switched on in the
            // options.
            if (TeamManager.Instance.Controls[team] == TeamManager.Control.CPU && !OptionsManager.Instance.ManualSelect) return;

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            // Render background

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // Centres the 833x644 logo. The black box drawn next sits over it as an overlay.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour background = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour background2 = new Colour(0, 0.69f, 0.73f, 0);

            int[] ss = font.MeasureString("SELECT KEEPER");
            DrawHeader("SELECT KEEPER");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, background);

            // Render options
            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(Hover, ms);
            }

            for (int i = 0; i < list.Count; i++)
                list[i].Draw();

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // Fade in
            if (faded)
            {
                // Cleared before the fade so the fade-in plays only on the first drawn frame.
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }
    }
}
