/*
 * Lets the player pick one of the profile's ".sv" lineup files and either write the current lineup
 * into it (type 0) or replace the current lineup with the players read from it, or reset a file to
 * an "EMPTY" slot. CreateMenu reads the per-profile folder into files and names only while files
 * is null, tops the folder up to 20 slots, and rebuilds the buttons and the visible page of rows
 * on every call. ProcessInput turns clicks into a selected absolute row index held as a string,
 * into scrolling, or into a call to ProcessSave or ProcessLoad or a confirmation dialog whose
 * ProcessErase callback forces a rescan. ProcessVisual draws the page, creates the track bar on
 * its first run and shows an overlay while error is 1.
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
    class GameStateLineupManagement : GameStateMenu
    {
        /// <summary>
        /// Maps each listed file's full path to its first line, which is the text shown in its row;
        /// null means the folder must be read again.
        /// </summary>
        Dictionary<String, String> files;
        /// <summary>
        /// Maps a row position, counted in the order files were added, to that file's full path;
        /// selected is parsed and looked up here.
        /// </summary>
        private Dictionary<int, String> names;
        private List<MenuOption> option;
        private List<MenuList> list;

        /// <summary>
        /// Absolute index of the chosen row as a string, or "-1" when no row is chosen; it is
        /// parsed with int.Parse wherever it is used.
        /// </summary>
        private String selected = "-1";
        /// <summary>
        /// Half-transparent black drawn over the whole screen behind the error message.
        /// </summary>
        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.50f);
        /// <summary>
        /// Absolute index of the first row on screen; kept in step with the track bar.
        /// </summary>
        private int start;
        /// <summary>
        /// On-screen slot of the row under the mouse, or -1.
        /// </summary>
        private int lidx = -1;
        /// <summary>
        /// Set to 1 when a file operation throws; while set, hover checks are skipped and the next
        /// click only clears it.
        /// </summary>
        private int error = 0;
        private MenuTrackBar bar;

        /// <summary>
        /// When true, the next ProcessVisual clears it and starts a fade-in, so the fade runs once.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// 0 selects save mode, which lists every slot; any other value selects load mode, which
        /// lists only files whose header names this team.
        /// </summary>
        public int type;

        /// <summary>
        /// Holds the caller's own list, so the Clear and Add calls in ProcessLoad change the list
        /// the caller passed in.
        /// </summary>
        List<string> lineup = new List<string>();
        string team = "";

        /// <summary>
        /// Builds the menu at once, so files, names, option and list exist before the first
        /// ProcessInput or ProcessVisual.
        /// </summary>
        public GameStateLineupManagement(int type, List<String> selected, String team)
            : base()
        {
            this.lineup = selected;
            this.team = team;
            this.type = type;
            this.selected = "-1";
            CreateMenu();
        }

        #region Internal Public
        /// <summary>
        /// Overwrites the selected file with one "EMPTY" line, then clears the selection and sets
        /// files to null so CreateMenu reads the folder again and rebuilds both maps and the rows.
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
        /// Left-pads the decimal text of v with zeros up to w characters; Pad(7, 2) gives "07",
        /// while Pad(123, 2) stays "123".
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
                // Writes to the file shown in the selected row.
                StreamWriter sw = new StreamWriter(names[int.Parse(selected)]);

                // The header is the team, " - ", the game mode id, " @ ", the short date, " - ",
                // then HH:MM; CreateMenu takes the text before the first '-' as the team when
                // filtering in load mode.
                sw.WriteLine(team + " - " + GameInstance.GAME_MODE_ID[(int)parent.Mode] + " @ " + DateTime.Now.ToShortDateString() + " - " + Pad(DateTime.Now.Hour, 2) + ":" + Pad(DateTime.Now.Minute, 2));
                for (int i = 0; i < lineup.Count; i++)
                {
                    sw.WriteLine(lineup[i]);
                }
                sw.Close();
            }
            catch (Exception e)
            {
                error = 1;
            }

            // The screen is closed whether or not the write succeeded.
            parent.RemoveState();
        }

        public void ProcessLoad()
        {
            try
            {
                // Allowed players are the team's unlocked players when its Type is 0, otherwise
                // all its players; a non-empty Squad replaces either set.
                List<string> players = (int)TeamManager.Instance.TeamList[team].Type == 0 ? TeamManager.Instance.TeamList[team].UnlockedPlayers : TeamManager.Instance.TeamList[team].Players;
                if (TeamManager.Instance.TeamList[team].Squad != null && TeamManager.Instance.TeamList[team].Squad.Count > 0)
                {
                    players = TeamManager.Instance.TeamList[team].Squad;
                }

                StreamReader sr = new StreamReader(names[int.Parse(selected)]);
                // Skips the header line written by ProcessSave.
                sr.ReadLine();
                lineup.Clear();
                while (!sr.EndOfStream)
                {
                    String player = sr.ReadLine();
                    // A name is kept only if it has a player description and is among the allowed
                    // players; any other line is dropped.
                    if (PlayerDescriptionManager.Instance.List.ContainsKey(player) && players.Contains(player))
                    {
                        lineup.Add(player);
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
        /// The buttons are rebuilt on every call so the SAVE, LOAD and ERASE flags follow the
        /// current selection.
        /// </summary>
        public void CreateMenu()
        {
            #region Menu Options
            option = new List<MenuOption>();

            // Button Index values drive the switch in ProcessInput: 0 up, 1 down, 2 save, 3 load,
            // 4 return, 5 erase.
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

            int left = OpenGL.Width / 2 - 155;
            if (type == 0)
            {
                // The last argument is true while selected is "-1", that is while no row is
                // chosen.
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
                // Files live under the application folder in lineups\ plus the active profile's
                // name with spaces turned into underscores.
                if(!Directory.Exists(Game.APPFOLDER + "\\lineups\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_')))
                {
                    Directory.CreateDirectory(Game.APPFOLDER + "\\lineups\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_'));
                }

                DirectoryInfo di = new DirectoryInfo(Game.APPFOLDER + "\\lineups\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_'));
                FileInfo[] fi = di.GetFiles();

                // Tops up the folder to 20 files by writing EMPTY slots named lineup0, lineup1 and
                // so on. Names that already exist are skipped, so existing slots are kept.
                if (fi.Length < 20)
                {
                    // i picks the next candidate name and n counts files in the folder; with only
                    // lineup0.sv and lineup3.sv present, n starts at 2 and lineup1, lineup2 and
                    // lineup4 to lineup19 are written, stopping at n = 20.
                    for (int i = 0, n = fi.Length; n < 20; i++)
                    {
                        String path = Game.APPFOLDER + "\\lineups\\" + ProfileManager.Instance.ActiveProfile.Name.Replace(' ', '_') + "\\lineup" + i + ".sv";
                        if (File.Exists(path))
                        {
                            continue;
                        }

                        StreamWriter sw = new StreamWriter(path);

                        sw.WriteLine("EMPTY");
                        sw.Close();
                        n++;
                    }

                    // Reads the folder again so the new slots are listed below.
                    fi = di.GetFiles();
                }

                files = new Dictionary<string, string>();
                names = new Dictionary<int, String>();
                for (int i = 0; i < fi.Length; i++)
                {
                    if (fi[i].Extension.CompareTo(".sv") == 0)
                    {
                        String name = fi[i].FullName;

                        StreamReader sr = new StreamReader(name);
                        String entry = sr.ReadLine();
                        sr.Close();
                        // A file with no first line is shown as "EMPTY".
                        if (entry == null)
                        {
                            entry = "EMPTY";
                        }

                        // Text before the first '-' is taken as the team; for "EMPTY" it is
                        // "EMPTY" itself.
                        String t = entry.Split('-')[0].Trim();

                        if (type == 0 || team == t)
                        {
                            files.Add(name, entry);
                            // The key is the count after adding minus one, so keys run 0, 1, 2 in
                            // the order files are added.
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
            int[] glyph = f.MeasureString("P");

            // Counts the rows that fit between the top at 58 and a bottom margin of 50, each a
            // glyph height plus 10 tall; a 600-pixel screen with 16-pixel glyphs gives 492 / 26 =
            // 18 rows.
            int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);

            foreach (String key in files.Keys)
            {
                // Only rows from start to start+rows-1 are built; j is the on-screen slot and idx
                // the absolute row index.
                if (idx >= start && idx < start + rows)
                {
                    int[] size = f.MeasureString(key);

                    // Slot j runs from 58 + j * (glyph height + 10) down to 2 pixels above the
                    // next slot; the text is the file's header line.
                    MenuList m = new MenuList(35, 58 + j * (glyph[1] + 10), OpenGL.Width - 60, 58 + (j + 1) * (glyph[1] + 10) - 2, files[key], j);
                    m.Center = false;
                    // Compares against the absolute index, so the highlight stays on the chosen
                    // file as the page scrolls.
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
        /// Finds the hovered button and row first, then handles at most one click per call.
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

            // Row clicks are checked first, so a click over a row never reaches the button switch.
            if (SDL.LeftButton && lidx != -1 && error == 0)
            {
                // Waits for release so a held button does not toggle the row again on the next
                // call.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                String value = list[lidx].Text;

                // Clicking the chosen row unselects it; clicking another selects it, and
                // CreateMenu then rebuilds the rows so only that one is highlighted.
                list[lidx].Selected = !list[lidx].Selected;

                if (list[lidx].Selected)
                {
                    // Turns the on-screen slot into an absolute index; slot 3 with start 5 gives
                    // "8".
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
                        int[] glyph = font.MeasureString("P");

                        int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);
                        // Scrolling down stops once the last row is on screen: with 20 files and
                        // 18 rows, start can rise to 2.
                        if (start + rows < files.Count)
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
                        // The confirmation dialog gets ProcessErase and ProcessNone as its two
                        // callbacks and is pushed onto the parent's state stack.
                        GameState gs = new GameStateDialog("WARNING!", "Are you sure you want to erase this lineup?", new GameStateDialog.ProcessFunction(ProcessErase), new GameStateDialog.ProcessFunction(ProcessNone));
                        gs.Parent = Parent;
                        
                        parent.State.Push(gs);

                        // Drives the dialog here, drawing and pumping window messages, until it is
                        // no longer on top of the stack.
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
                // While the error overlay is shown, a click only dismisses it once released.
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
            // When another state, such as the erase dialog, is on top, this screen only fills
            // itself with black.
            if(parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateLineupManagement))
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
            DrawHeader("SELECT A LINEUP FILE");

            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, dark);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            for (int i = 0; i < list.Count; i++)
            {
                list[i].Draw();
            }

            int[] glyph = font.MeasureString("P");
            int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);

            if (bar == null)
            {
                // The track bar is made on the first draw, spanning 0 to the number of listed
                // files with a page of rows.
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, files.Keys.Count, 0, rows);
            }

            int t = bar.Update();
            // A value other than -1 is taken as the new first row, and the rows are rebuilt.
            if (t != -1)
            {
                start = t;
                CreateMenu();
            }

            bar.Draw();

            // Errors
            switch (error)
            {
                // Drawn after the rows and the bar so the message sits above them.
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
            // The cursor is drawn last so it stays above everything.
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
