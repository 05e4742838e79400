/*
 * Lets the player choose one of the profile's ".sv" squad files to store the current squad in
 * (type 0) or to refill the squad from, and to reset a file to "EMPTY". CreateMenu reads the
 * squads folder only while files is null, adds empty slots until there are 20 files, and on every
 * call rebuilds the buttons and the rows on screen. Clicks in ProcessInput set selected to an
 * absolute row index string, scroll the page, or call ProcessSave, ProcessLoad or a confirmation
 * dialog whose ProcessErase callback forces a rescan. Loading keeps any name that has a player
 * description, with no check against the team's players.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

using Tao.OpenGl;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    class GameStateSquadManagement : GameStateMenu
    {
        /// <summary>
        /// Full path of each listed file mapped to its first line, which is the row text; null
        /// forces a fresh read of the folder.
        /// </summary>
        Dictionary<String, String> files;
        /// <summary>
        /// Row position, counted in the order files were added, mapped to the file's full path; the
        /// parsed selected value is the key.
        /// </summary>
        private Dictionary<int, String> names;
        private List<MenuOption> option;
        private List<MenuList> list;

        /// <summary>
        /// Absolute row index of the chosen file as a string, "-1" meaning none.
        /// </summary>
        private String selected = "-1";
        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.50f);
        /// <summary>
        /// Absolute index of the top row on screen, shared with the track bar.
        /// </summary>
        private int start;
        /// <summary>
        /// On-screen slot under the mouse, or -1.
        /// </summary>
        private int lidx = -1;
        /// <summary>
        /// 1 after a file operation throws, which shows the error box until the next click.
        /// </summary>
        private int error = 0;
        private MenuTrackBar bar;

        /// <summary>
        /// Triggers a single fade-in on the first ProcessVisual.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// 0 is save mode, listing all slots; other values are load mode, listing only files whose
        /// header starts with this team.
        /// </summary>
        public int type;

        /// <summary>
        /// The caller's list itself, so a load refills the caller's squad in place.
        /// </summary>
        List<string> squad = new List<string>();
        string team = "";

        /// <summary>
        /// CreateMenu runs here so every list exists before input or drawing starts.
        /// </summary>
        public GameStateSquadManagement(int type, List<String> selected, String team)
            : base()
        {
            this.squad = selected;
            this.team = team;
            this.type = type;
            this.selected = "-1";

            CreateMenu();
        }

        #region Internal Public
        /// <summary>
        /// Resets the selected file to a single "EMPTY" line, drops the selection and sets files to
        /// null so the next CreateMenu reads every header again.
        /// </summary>
        public void ProcessErase()
        {
            try
            {
                StreamWriter sw = new StreamWriter(names[int.Parse(selected)]);

                sw.WriteLine("EMPTY");
                sw.Close();
            }
            catch (Exception e)
            {
                error = 1;
            }

            selected = "-1";
            files = null;
            CreateMenu();
        }

        public void ProcessNone()
        {
        }
        #endregion

        #region Internal Private
        /// <summary>
        /// Prefixes zeros until the text is w characters long; Pad(5, 2) gives "05", and longer
        /// values are left as they are.
        /// </summary>
        public string Pad(int v, int w)
        {
            String s = v + "";
            while (s.Length < w)
            {
                s = "0" + s;
            }
            return s;
        }

        public void ProcessSave()
        {
            try
            {
                // The file is the one shown in the selected row.
                StreamWriter sw = new StreamWriter(names[int.Parse(selected)]);

                // Header format: team, " - ", mode id, " @ ", short date, " - ", HH:MM; the part
                // before the first '-' is what load mode matches against team.
                sw.WriteLine(team + " - " + GameInstance.GAME_MODE_ID[(int)parent.Mode] + " @ " + DateTime.Now.ToShortDateString() + " - " + Pad(DateTime.Now.Hour, 2) + ":" + Pad(DateTime.Now.Minute, 2));
                for (int i = 0; i < squad.Count; i++)
                {
                    sw.WriteLine(squad[i]);
                }
                sw.Close();
            }
            catch (Exception e)
            {
                error = 1;
            }

            // The screen closes after the attempt, even when error was set.
            parent.RemoveState();
        }

        public void ProcessLoad()
        {
            try
            {
                StreamReader sr = new StreamReader(names[int.Parse(selected)]);
                // The first line is the header, not a player.
                sr.ReadLine();
                // Cleared before reading, so the squad ends up holding only the accepted names
                // from the file.
                squad.Clear();
                while (!sr.EndOfStream)
                {
                    String player = sr.ReadLine();
                    // Only names with a player description are kept; unknown lines are skipped.
                    if (PlayerDescriptionManager.Instance.List.ContainsKey(player) )
                    {
                        squad.Add(player);
                    }
                }
                sr.Close();
            }
            catch (Exception e)
            {
                error = 1;
            }

            parent.RemoveState();
        }

        /// <summary>
        /// Buttons are rebuilt every call to reflect the selection, while the folder is read only
        /// when files is null.
        /// </summary>
        public void CreateMenu()
        {
            #region Menu Options
            option = new List<MenuOption>();

            // These Index values select the ProcessInput case: 0 up, 1 down, 2 save, 3 load, 4
            // return, 5 erase.
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

            int left = OpenGL.Width / 2 - 155;
            if (type == 0)
            {
                // Passed true as the last argument while no row is chosen.
                option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "SAVE", 2, selected.CompareTo("-1") == 0));
                left += 105;
            }
            else
            {
                option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "LOAD", 3, selected.CompareTo("-1") == 0));
                left += 105;
            }
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "ERASE", 5, selected.CompareTo("-1") == 0));
            left += 105;
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "RETURN", 4, false));
            #endregion

            if (files == null)
            {
                // Squads are kept under the application folder in squads\ plus the profile name
                // with spaces replaced by underscores.
                if(!Directory.Exists(Game.APPFOLDER + "\\squads\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_')))
                {
                    Directory.CreateDirectory(Game.APPFOLDER + "\\squads\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_'));
                }

                DirectoryInfo di = new DirectoryInfo(Game.APPFOLDER + "\\squads\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_'));
                FileInfo[] fi = di.GetFiles();

                // Creates EMPTY files named squad0 onward to reach 20 files, skipping names that
                // already exist.
                if (fi.Length < 20)
                {
                    int count = fi.Length;
                    // i walks candidate names and count tracks the total; with squad1.sv alone
                    // present, count starts at 1, squad1 is skipped, and squad0 and squad2 to
                    // squad19 are written, stopping at count = 20.
                    for (int i = 0; count < 20; i++)
                    {
                        String path = Game.APPFOLDER + "\\squads\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_') + "\\squad" + i + ".sv";
                        if (File.Exists(path))
                        {
                            continue;
                        }
                        count++;
                        StreamWriter sw = new StreamWriter(path);

                        sw.WriteLine("EMPTY");
                        sw.Close();
                    }

                    // Reads the folder again so the created slots are picked up.
                    fi = di.GetFiles();
                }

                files = new Dictionary<string, string>();
                names = new Dictionary<int, string>();
                for (int i = 0; i < fi.Length; i++)
                {
                    if (fi[i].Extension.CompareTo(".sv") == 0)
                    {
                        String name = fi[i].FullName;

                        StreamReader sr = new StreamReader(name);
                        String entry = sr.ReadLine();
                        sr.Close();
                        // An empty file reads as null and is treated as "EMPTY".
                        if (entry == null)
                        {
                            entry = "EMPTY";
                        }

                        // The team is the header text up to the first '-', trimmed.
                        String t = entry.Split('-')[0].Trim();

                        if (type == 0 || team == t)
                        {
                            files.Add(name, entry);
                            // Keys follow insertion order: the first file added gets 0, the next
                            // 1, and so on.
                            names.Add(files.Count - 1, name);
                        }
                    }

                }
            }

            // Load files
            list = new List<MenuList>();
            int idx = 0;
            int j = 0;

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] hs = f.MeasureString("P");

            // Number of rows that fit: (screen height - 108) / (glyph height + 10); a 720-pixel
            // screen with 20-pixel glyphs gives 612 / 30 = 20 rows.
            int MAX = (OpenGL.Height - 58 - 50) / (hs[1] + 10);

            foreach (String key in files.Keys)
            {
                // Only absolute rows start to start + MAX - 1 get a MenuList; j is the on-screen
                // slot.
                if (idx >= start && idx < start + MAX)
                {
                    int[] size = f.MeasureString(key);

                    MenuList m = new MenuList(35, 58 + j * (hs[1] + 10), OpenGL.Width - 60, 58 + (j + 1) * (hs[1] + 10) - 2, files[key], j);
                    m.Center = false;
                    // Matching on the absolute index keeps the chosen file highlighted after
                    // scrolling.
                    if (idx == int.Parse(selected))
                    {
                        m.Selected = true;
                    }
                    list.Add(m);
                    j++;
                }

                idx++;
            }
        }
        #endregion

        #region GameState
        /// <summary>
        /// Works out the hovered button and row, then reacts to one click, waiting for release each
        /// time so the click is not repeated.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            #region Check Buttons
            if (error == 0)
            {
                aq = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        aq = option[i].Index;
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
            }

            // A row click takes priority over any button.
            if (SDL.LeftButton && lidx != -1 && error == 0)
            {
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                String value = list[lidx].Text;

                list[lidx].Selected = !list[lidx].Selected;

                if (list[lidx].Selected)
                {
                    // Slot plus start gives the absolute index; slot 0 with start 2 gives "2".
                    selected = (start + lidx) + "";
                }
                else
                {
                    selected = "-1";
                }

                CreateMenu();

            }
            else if(SDL.MouseClicked && SDL.LeftButton && aq != -1 && error == 0)
            {
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (aq)
                {
                    case 0: // Up
                        if (start > 0)
                        {
                            start--;
                            bar.SetValue(start);
                            CreateMenu();
                        } break;
                    case 1: //Down
                        Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                        int[] hs = font.MeasureString("P");

                        int MAX = (OpenGL.Height - 58 - 50) / (hs[1] + 10);
                        // The page only moves down while a row is still hidden below it, so start
                        // never exceeds the file count minus MAX.
                        if (start + MAX < files.Count)
                        {
                            start++;
                            bar.SetValue(start);
                            CreateMenu();
                        }
                        break;
                    case 2: // Save
                        ProcessSave();
                        return;
                    case 3: // Load
                        
                        ProcessLoad();
                        return;
                    case 4: // Return
                        ModalRenderFadeOut(120f);
                        parent.RemoveState();
                        return;
                    case 5: // Erase
                        // The erase dialog receives ProcessErase and ProcessNone as its callbacks
                        // and goes on the parent's state stack.
                        GameState gs = new GameStateDialog("WARNING!", "Are you sure you want to erase this squad?", new GameStateDialog.ProcessFunction(ProcessErase), new GameStateDialog.ProcessFunction(ProcessNone));
                        gs.Parent = Parent;
                        
                        parent.State.Push(gs);

                        // This call blocks, running the dialog's input and drawing until it leaves
                        // the top of the stack.
                        while (parent.State.Peek() == gs)
                        {
                            gs.ProcessInput(ms);
                            gs.ProcessVisual(ms, ms);
                            OpenGL.Update();
                            SDL.Update();

                            System.Windows.Forms.Application.DoEvents();
                        }
                        
                        return;
                }
            }
            else if (SDL.LeftButton && error != 0)
            {
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                error = 0;
            }
            #endregion

            // Keys
            if (SDL.Key(8))
            {
                ModalRenderFadeOut(120f);
                parent.RemoveState();
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While a different state is on top, this screen is drawn as plain black.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateSquadManagement))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            }

            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);

            OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour dark = new Colour(0.05f, 0.31f, 0.38f, 0.60f);
            Colour light = new Colour(0f, 0.69f, 0.73f, 0f);

            #region Blit
            int[] s = font.MeasureString("SAVED GAMES");
            DrawHeader("SELECT A SQUAD FILE");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, dark);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            for (int i = 0; i < list.Count; i++)
            {
                list[i].Draw();
            }

            int[] hs = font.MeasureString("P");
            int MAX = (OpenGL.Height - 58 - 50) / (hs[1] + 10);

            // Built lazily on the first draw, covering 0 to the listed file count with a page of
            // MAX rows.
            if (bar == null)
            {
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, files.Keys.Count, 0, MAX);
            }

            int t = bar.Update();
            // Anything but -1 from the bar becomes the new top row, and the rows are rebuilt.
            if (t != -1)
            {
                start = t;
                CreateMenu();
            }

            bar.Draw();

            // Errors
            switch (error)
            {
                // The error box is drawn after the rows so it covers them.
                case 1:
                    OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, black);
                    String er = "An error occurred.";
                    s = font.MeasureString(er);

                    OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, dark);

                    Gl.glColor3f(1f, 1f, 1f);
                    font.DrawString(OpenGL.Width / 2 - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, er, 0);
                    break;
            }

            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            #endregion

            if (faded)
            {
                faded = false;

                ModalRenderFadeIn(120f);
            }
        }
        #endregion
    }
}
