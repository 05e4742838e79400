/*
 * Menu state that scans the replays folder for .rep highlight packages, groups them by the part of
 * the file name before the first '-', and lists one labelled row per group. CreateMenu rebuilds
 * the buttons and the visible rows from files, alias, start and selected, and rescans the disk
 * only while files is null. ProcessInput handles hover, row toggling, scrolling, loading, erasing
 * through a confirmation dialog, and returning to the main menu. ProcessVisual draws the screen,
 * creates the scroll bar on the first draw and feeds the bar's position back into start.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Utility.Input;
using Utility.Graphics;

using Resources;
using Resources.Sprites;
using Resources.Fonts;
using Cricket.Main.GameObject;

using Tao.Sdl;
using Tao.OpenGl;

namespace Cricket.Main {
    class GameStateReplayMenu : GameStateMenu {
        /// <summary>
        /// Maps each group id to the .rep paths that share it; null means CreateMenu must rescan
        /// the folder.
        /// </summary>
        private Dictionary<string, List<string>> files;
        /// <summary>
        /// Absolute row index of the chosen group, stored as a string and counted over all keys
        /// rather than the visible rows; "-1" means nothing is selected.
        /// </summary>
        private string selected = "-1";
        /// <summary>
        /// Maps each group id to the row label built from the first readable suite in that group.
        /// </summary>
        private Dictionary<string, string> alias;
        private List<MenuOption> option;
        private List<MenuList> list;
        /// <summary>
        /// start is the index of the first visible row; lidx is the hovered visible row, or -1.
        /// </summary>
        private int start, lidx;
        private Colour black = new Colour(0, 0, 0, 0.5f);
        /// <summary>
        /// A non-zero value shows an error overlay and blocks other input until a click; only the
        /// value 1 has a message in ProcessVisual.
        /// </summary>
        private int error;
        /// <summary>
        /// Group id behind selected, set by CreateMenu when the selected row is on screen.
        /// </summary>
        private string selectedId;
        private MenuTrackBar bar;
        /// <summary>
        /// When true, the next draw starts a fade-in and clears the flag.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Deletes every .rep file of the selected group along with its matching .idx file. The try
        /// wraps the whole loop, so the first failure is printed and the remaining files are left
        /// in place; the menu is then rebuilt from a fresh scan with no selection.
        /// </summary>
        public void ProcessErase() {
            try {
                foreach (string f in files[selectedId]) {
                    File.Delete(f);
                    File.Delete(f.Replace(".rep", ".idx"));
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }

            files = null;
            selected = "-1";
            selectedId = null;
            CreateMenu();
        }

        public void ProcessNone() {
        }

        /// <summary>
        /// Opens the highlights state with every file of the selected group.
        /// </summary>
        public void ProcessLoad() {
            parent.AddState(new GameStateGameHighlights(this.files[selectedId]), false);
        }

        /// <summary>
        /// Left-pads with zeros to width w; for example, Pad("7", 3) gives "007", and longer
        /// strings come back unchanged.
        /// </summary>
        private String Pad(String v, int w) {
            while (v.Length < w) {
                v = "0" + v;
            }

            return v;
        }

        public void CreateMenu() {
            this.option = new List<MenuOption>();
            // Option indices 0 and 1 are the scroll arrows; ProcessInput switches on these
            // indices, so the two must stay in step.
            this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 60 + 25, 0, false, "gui", "gui", "up"));
            this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 25 - 55, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

            // Three 100-pixel buttons with 5-pixel gaps span 310 pixels, so starting 155 pixels
            // left of centre centres the row.
            int x = OpenGL.Width / 2 - 155;

            this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "LOAD", 3, (selected.CompareTo("-1") == 0)));
            x += 105;

            this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "ERASE", 5, (selected.CompareTo("-1") == 0)));
            x += 105;

            this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 4, false));

            if (files == null) {
                DirectoryInfo rep = new DirectoryInfo(Game.APPFOLDER + "\\replays");
                FileInfo[] f = rep.GetFiles();

                files = new Dictionary<string, List<string>>();
                alias = new Dictionary<string, string>();

                for (int n = 0; n < f.Length; ++n) {
                    if (f[n].Extension.CompareTo(".rep") == 0) {
                        string filename = f[n].FullName;
                        // The file name without its extension, "<id>-<inning>".
                        string id = Path.GetFileNameWithoutExtension(filename);
                        // For example, "12-1.rep" and "12-2.rep" both yield "12" and land in one
                        // group.
                        string sid = id.Split('-')[0];

                        // If the suite held open by GameInstance is this file, it is closed before
                        // this file is opened. The match uses the suite's stored name without its
                        // first character, with backslashes turned into the platform separator,
                        // compared against the end of the path.
                        if ((GameInstance.Suite != null) && filename.EndsWith(GameInstance.Suite.Filename.Substring(1).Replace('\\', Path.DirectorySeparatorChar))) {
                            GameInstance.Suite.Close(false);
                        }

                        if (File.Exists(filename) == true) {
                            // Files that ReplaySuite.Open rejects with null are left out of the
                            // list; readable ones are closed again once their details are taken.
                            ReplaySuite suite = ReplaySuite.Open(filename);

                            if (suite != null) {
                                suite.Close(false);

                                if (files.ContainsKey(sid) == false) {
                                    files.Add(sid, new List<string>());
                                }

                                files[sid].Add(filename); ;

                                // The label comes from the first file read for a group; later
                                // files of the same group do not change it.
                                if (alias.ContainsKey(sid) == false) {
                                    alias.Add(sid, GameInstance.GAME_MODE_ID[(int)suite.Mode] + " - " + suite.Team1 + " vs " + suite.Team2 + " @ " + suite.Location);
                                }
                            }
                        }
                    }
                }
            }

            this.list = new List<MenuList>();
            int y = 0;
            int f1 = 0;
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] size = font.MeasureString("P");
            // Counts the rows that fit between y 58 and 50 pixels above the bottom, each one font
            // height plus 10 tall. Example: a height of 600 and a 20-pixel font give (600 - 108) /
            // 30 = 16 rows.
            int num = (OpenGL.Height - 58 - 50) / (size[1] + 10);

            foreach (string k in this.files.Keys) {
                // y counts all keys and f1 only the drawn rows, so the window shows keys start
                // through start + num - 1.
                if (y >= this.start && y < this.start + num) {
                    font.MeasureString(k);

                    MenuList m = new MenuList(35, 58 + f1 * (size[1] + 10), OpenGL.Width - 60, 58 + (f1 + 1) * (size[1] + 10) - 2, this.alias[k], f1);
                    m.Center = false;

                    // selected is absolute, so it is compared with y, not with f1.
                    if (y == int.Parse(this.selected)) {
                        m.Selected = true;
                        selectedId = k;
                    }
                    this.list.Add(m);
                    ++f1;
                }

                ++y;
            }
        }

        public GameStateReplayMenu() {
            selected = "-1";
            CreateMenu();
        }

        public override void ProcessInput(float ms) {
            if (error == 0) {
                // Hover is recomputed only while no error overlay is up; while one is shown, the
                // old mouseover and lidx stay.
                mouseover = -1;

                for (int o = 0; o < option.Count; ++o) {
                    if (option[o].MouseOver(SDL.MouseX, SDL.MouseY) == true) {
                        mouseover = option[o].Index;
                        break;
                    }
                }

                lidx = -1;

                for (int o = 0; o < list.Count; ++o) {
                    if (list[o].MouseOver(SDL.MouseX, SDL.MouseY) == true) {
                        lidx = o;
                        break;
                    }
                }
            }

            // Row clicks are checked before buttons and need only the button held down, not
            // MouseClicked.
            if ((SDL.LeftButton == true) && (lidx != -1) && (error == 0)) {
                // Spins until the button is released, so one press toggles the row only once.
                while (SDL.LeftButton == true) {
                    SDL.Update();
                }

                String _ = this.list[lidx].Text;

                this.list[lidx].Selected = !this.list[lidx].Selected;
                if (this.list[lidx].Selected == true) {
                    // Converts the visible row back to an absolute index; for example, start 4 and
                    // row 2 give "6".
                    selected = (this.start + lidx) + "";
                } else {
                    selected = "-1";
                }
                // Rebuilding applies the new selection to the rows and to the LOAD and ERASE
                // buttons, and sets selectedId.
                CreateMenu();
            } else if ((SDL.MouseClicked == true) && (SDL.LeftButton == true) && (mouseover != -1) && (error == 0)) {
                while (SDL.LeftButton == true) {
                    SDL.Update();
                }

                switch (mouseover) {
                    case 0: // UP
                        if (start > 0) {
                            --start;
                            bar.SetValue(start);
                            CreateMenu();
                        }
                        break;
                    case 1: // DOWN
                        Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                        int[] size = font.MeasureString("P");
                        int num = (OpenGL.Height - 58 - 50) / (size[1] + 10);

                        // Scrolls only while rows remain below the window: with 20 groups and 16
                        // rows, start can reach 4.
                        if (start + num < this.files.Count) {
                            ++start;
                            bar.SetValue(start);
                            CreateMenu();
                        }
                        break;
                    case 3: // LOAD
                        ProcessLoad();
                        return;
                    case 4: // RETURN
                        ModalRenderFadeOut(120);
                        parent.RemoveState();
                        parent.AddState(new GameStateMainMenu(), false);
                        return;
                    case 5: // ERASE
                        // The dialog gets ProcessErase and ProcessNone as its two callbacks and is
                        // pushed onto the parent's stack above this state.
                        GameState alert = new GameStateDialog("WARNING!", "Are you sure you want to erase this package?", new GameStateDialog.ProcessFunction(this.ProcessErase), new GameStateDialog.ProcessFunction(this.ProcessNone));
                        alert.Parent = this.Parent;
	                    this.parent.State.Push(alert);
                        return;
                }
            } else if ((SDL.LeftButton == true) && (error != 0)) {
                while (SDL.LeftButton == true) {
                    SDL.Update();
                }

                error = 0;
            }

            // Key code 8 leaves the menu without pushing another state, unlike RETURN.
            if ((SDL.Key(8) == true)) {
                ModalRenderFadeOut(120);
                parent.RemoveState();
            }
        }

        public override void ProcessVisual(float ms, float ms2) {
            // While another state, such as the erase dialog, is on top of the stack, this state
            // only paints black and skips the rest.
            if ((parent.State.Count > 0) && (parent.State.Peek().GetType() != typeof(GameStateReplayMenu))) {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            } else {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            }

            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour d = new Colour(0, 0.69f, 0.73f, 0);
            int[] size = f.MeasureString("SAVED GAMES");

            GameStateMenu.DrawHeader("SELECT A HIGHLIGHTS PACKAGE");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, c);

            for (int x = 0; x < option.Count; ++x) {
                option[x].Draw(this.mouseover, ms);
            }

            for (int x = 0; x < this.list.Count; ++x) {
                this.list[x].Draw();
            }

            int[] font_size = f.MeasureString("P");
            int num = (OpenGL.Height - 58 - 50) / (font_size[1] + 10);

            // The scroll bar is created on the first draw, ranging over the group count with num
            // rows per page.
            if (this.bar == null) {
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, files.Keys.Count, 0, num);
            }

            // Update returns -1 when the bar has not moved; otherwise it returns the new first
            // row, which triggers a rebuild.
            int newstart = bar.Update();
            if (newstart != -1) {
                start = newstart;
                CreateMenu();
            }
            bar.Draw();

            if (error != 0) {
                string title = "GAME VERSION MISMATCH!";

                switch (error) {
                    case 1:
                        OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                        title = "The selected game is incompatible with this version of Cricket Heroes.";
                        size = f.MeasureString(title);

                        OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c);

                        Gl.glColor3f(1, 1, 1);
                        f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, title);
                        break;
                }
            }

            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, (int)SDL.MouseX, (int)SDL.MouseY);

            // Runs once, on the first draw after faded was set.
            if (faded == true) {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
