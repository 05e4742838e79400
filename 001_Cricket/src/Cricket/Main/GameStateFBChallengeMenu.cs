/*
 * Fetches the player's challenges from a web service, turns each into a loaded game, shows them in
 * a scrollable list and starts the one the player picks. On its first call, CreateMenu gets the
 * user, runs ThreadGetChallenges on a worker thread and pumps window events until that thread
 * clears running. It then decodes each returned row through a temporary file into a GameInstance
 * and files it under a descriptive key in three dictionaries. Every call rebuilds the visible rows
 * from the scroll offset start. ProcessInput handles hovering, selection, scrolling, launching and
 * leaving. ProcessVisual draws the screen and lazily creates the track bar, whose drag also moves
 * start.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;


using Tao.OpenGl;
using Tao.Sdl;

using Utility.Input;
using Utility.Graphics;

using Resources.Fonts;
using Resources.Sprites;

using Cricket.Main.Server;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateFBChallengeMenu : GameStateMenu
    {
        /// <summary>
        /// Index of the option button under the mouse (0 up, 1 down, 2 play, 3 return), or -1 when
        /// none is hovered; recomputed every input frame.
        /// </summary>
        private int cursor = -1;
        public static string SERVER_URI = "App_Data\\server.db";
        public static string LOCAL_URI = "server.db";

        /// <summary>
        /// files, datas and ids share the description keys built in CreateMenu; ids holds -1 for
        /// hidden challenges, which are listed but cannot be selected.
        /// </summary>
        Dictionary<String, GameInstance> files;
        Dictionary<String, string> datas;
        Dictionary<String, int> ids;
        List<MenuOption> option;
        List<MenuList> list;
        /// <summary>
        /// Index of the first entry shown in the list, changed by the arrows and the track bar.
        /// </summary>
        int start;
        int hoveredRow;
        /// <summary>
        /// 0 means no error; 1 means the user lookup failed, which shows a message until the next
        /// left click removes this state.
        /// </summary>
        int error;
        /// <summary>
        /// Key of the selected challenge, or empty when nothing is selected.
        /// </summary>
        String selected;
        Colour black = new Colour(0, 0, 0, 0.5f);
        CricketHeroesWebService service = new CricketHeroesWebService();
        MenuTrackBar bar;

        /// <summary>
        /// Written by the worker thread and read by CreateMenu only after running turns false.
        /// </summary>
        object[][] result;
        bool running;

        /// <summary>
        /// param[0] is the user's first and last name, sent to GetChallenges.
        /// </summary>
        object[] param;

        void ThreadGetChallenges() {
            try
            {
                // Any exception leaves result null, and the finally block clears running, so the
                // waiting loop in CreateMenu always ends.
                result = service.GetChallenges(param[0].ToString());
            }
            catch (Exception)
            {
                result = null;
            }
            finally
            {
                running = false;
            }
        }

        public GameStateFBChallengeMenu()
        {
            selected = "";
            CreateMenu();
        }

        /**
         * Create the menu
         */
        public void CreateMenu()
        {
            option = new List<MenuOption>();
            //up

            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false,
                "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false,
                "gui", "gui","down"));

            int x;
            x = OpenGL.Width / 2 - 102;
            // The last argument is true exactly when nothing is selected; CreateMenu reruns after
            // each selection change, so it stays current.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "PLAY", 2, selected.Length == 0));

            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 3, false));

            // files is non-null after the first call, so the server is asked only once per menu;
            // later calls only rebuild the rows.
            if (files == null)
            {
                files = new Dictionary<string, GameInstance>();
                datas = new Dictionary<string, string>();
                ids = new Dictionary<string, int>();

                user u = null;
                try
                {
                    u = Social.GetUser();
                }
                catch (Exception e)
                {
                    // Returning here leaves list unbuilt; ProcessInput returns early while error
                    // is set, and ProcessVisual checks list for null.
                    error = 1;
                    return;
                }

                param = new object[]{u.first_name + " " + u.last_name};

                // running is set before the thread starts, so the wait loop below cannot see a
                // stale false.
                running = true;
                Thread t = new Thread(new ThreadStart(this.ThreadGetChallenges));
                t.Start();

                // The main loop is blocked during the wait, so this frame is drawn and presented
                // by hand with OpenGL.Update.
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                String message = "Contacting server...";
                Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
                int[] size = font.MeasureString(message);
                // Draw the tooltip
                OpenGL.DrawButton(20 * 2 + 10, OpenGL.Height / 2 - 25,
                   OpenGL.Width - 20 * 2 - 10, OpenGL.Height / 2 + 25, c);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, message, 0);
                OpenGL.Update();

                // Busy-waits for the worker, and Application.DoEvents keeps the window responding
                // meanwhile.
                while (running)
                    Application.DoEvents();

                if (result != null && result.Length > 0)
                {
                    for (int i = 0; i < result.Length; ++i)
                    {
                        // Columns used per row: 0 id, 1 challenger, 3 compressed game data, 4 hide
                        // flag equal to "1"; column 2 is not read.
                        int id = int.Parse(result[i][0].ToString());
                        String challenger = result[i][1].ToString().Trim();
                        String data = result[i][3].ToString();
                        bool hide = result[i][4].ToString().CompareTo("1") == 0;

                        if (File.Exists("tmp.dat"))
                            File.Delete("tmp.dat");

                        // LoadGameFB takes a file path, so the decompressed data goes through
                        // tmp.dat.
                        StreamWriter sw = new StreamWriter("tmp.dat");
                        sw.WriteLine(Server.Client.Decompress(data));
                        sw.Close();
                        try
                        {
                            GameInstance g = new GameInstance();
                            g.Test = true;
                            g.LoadGameFB("tmp.dat");
                            g.Test = false;
                            // For example, 150 runs in the first innings gives "challenger - chase
                            // 150 with <Team2> vs <Team1> in a <mode>"; Team2 comes first because
                            // it is the side the human plays when launched.
                            String code = challenger + " - " +
                                "chase " + g.InningStatistics[0].Runs + " with " +
                                TeamManager.Instance.TeamList[g.InningStatistics[0].Team2].Animation.ToUpper() + " vs " +
                                TeamManager.Instance.TeamList[g.InningStatistics[0].Team1].Animation.ToUpper() + " in a " +
                                GameInstance.GAME_MODE_ID[(int)g.Mode];
                            // A second challenge with the same key makes files.Add throw before
                            // datas and ids are touched, so the catch drops it and the three
                            // dictionaries stay in step.
                            files.Add(code, g);
                            datas.Add(code, data);
                            ids.Add(code, hide ? -1 : id);
                        }
                        catch (Exception e)
                        {
                        }

                        // Runs whether or not loading succeeded, so tmp.dat does not outlive each
                        // row.
                        File.Delete("tmp.dat");
                    }
                }
            }

            list = new List<MenuList>();

            int count = 0;
            int index = 0;

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] glyph = f.MeasureString("P");
            // Rows that fit between the header and buttons; e.g. a 600 pixel height and a 14 pixel
            // glyph give (600-58-50)/24 = 20 rows.
            int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);

            foreach (String k in files.Keys)
            {
                // Only keys from start to start+rows-1 get a row, so start is the scroll offset
                // in entries.
                if (count >= start && count < start + rows)
                {
                    int[] size = f.MeasureString(k);
                    MenuList m;
                    {
                        m = null;
                        // Row i spans y 58+i*(glyph+10) down to 2 pixels above the next row; the
                        // last argument is true for hidden entries, and ProcessInput ignores rows
                        // whose Disabled is set.
                        m = new MenuList(35, 58 + index * (glyph[1] + 10), OpenGL.Width - 60, 58 + (index + 1) * (glyph[1] + 10) - 2, k, index, ids[k] == -1);
                        m.Center = false;
                        // Rebuilt rows are new objects, so the highlight of the selected key is
                        // restored here.
                        if (selected.CompareTo(k) == 0 && ids[k] != -1)
                            m.Selected = true;
                        list.Add(m);
                    }

                    ++index;
                }
                ++count;
            }
        }

        public override void ProcessInput(float ms)
        {
            // In the error state, the first left click leaves the menu and no other input is
            // handled.
            if (error > 0)
            {
                if (SDL.LeftButton)
                {
                	error = 0;
                    parent.RemoveState();
                }
                return;    
            }
            if (error == 0)
            {
                cursor = -1;
                for (int i = 0; i < option.Count; ++i)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        cursor = option[i].Index;
                        break;
                    }
                }

                hoveredRow = -1;
                for (int i = 0; i < list.Count; ++i)
                {
                    // Disabled rows are skipped for hovering, so they can never be toggled.
                    if (list[i].MouseOver(SDL.MouseX, SDL.MouseY) && !list[i].Disabled)
                    {
                        hoveredRow = i;
                        break;
                    }
                }
            }

            if (SDL.LeftButton && hoveredRow != -1 && error == 0)
            {
                //to make sure the button can't be pressed again
                while (SDL.LeftButton)
                    SDL.Update();
                String key = list[hoveredRow].Text;
                // Clicking toggles the row; a row that becomes unselected, or one with id -1,
                // clears selected.
                list[hoveredRow].Selected = !list[hoveredRow].Selected;
                if (list[hoveredRow].Selected && ids[key] != -1)
                    selected = key;
                else
                    selected = "";

                // Rebuilds the rows and the PLAY button so their state matches the new selection.
                CreateMenu();

            }
            else if (SDL.MouseClicked && SDL.LeftButton && cursor != -1 && error == 0)
            {
                //to make sure the button can't be pressed again
                while (SDL.LeftButton)
                    SDL.Update();

                switch (cursor)
                {
                    case 0://up
                        // Scrolling up stops at the first entry.
                        if (start > 0)
                        {
                            --start;
                            bar.SetValue(start);
                            CreateMenu();
                        }
                        break;
                    case 1://down
                        {
                            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int[] glyph = f.MeasureString("P");
                            int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);

                            // Scrolling down stops once the last entry is visible; e.g. 25 entries
                            // and 20 rows let start go up to 5.
                            if (start + rows < files.Count)
                            {
                                ++start;
                                bar.SetValue(start);
                                CreateMenu();
                            }
                            break;
                        }
                    case 2:
                        String data = datas[selected];

                        // The copy written during loading was deleted, so the selected challenge
                        // is decompressed into tmp.dat again for parent.LoadGame.
                        if (File.Exists("tmp.dat"))
                            File.Delete("tmp.dat");

                        StreamWriter sw = new StreamWriter("tmp.dat");
                        sw.WriteLine(Server.Client.Decompress(data));
                        sw.Close();

                        parent.LoadGame("tmp.dat", false, GameInstance.PracticeMode.None);
                        parent.IsChallenge = true;
                        // The challenge id is stored as text in ChallengeName.
                        parent.ChallengeName = ids[selected] + "";

                        // The challenger's Team1 is given to the CPU and Team2 to the keyboard
                        // player, who chases the first-innings total.
                        TeamManager.Instance.Controls[parent.InningStatistics[0].Team1] = TeamManager.Control.CPU;
                        TeamManager.Instance.Controls[parent.InningStatistics[0].Team2] = TeamManager.Control.HumanKeyboard;
                        OptionsManager.Instance.Simulate = false;

                        // After the stack is cleared, the next state is the tournament view,
                        // delivery choice if the current over already has balls, or else bowler
                        // choice.
                        parent.RemoveAllStates();
                        if (parent.IsTournament || parent.IsSeries)
                        {
                            parent.AddState(new GameStateTournamentView(), false);
                            return;
                        }
                        if (parent.InningStatistics[parent.InningNumber].CurrentOver != null &&
                            parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count > 0)
                        {
                            parent.AddState(new GameStateChooseDelivery(), false);
                            return;
                        }
                        parent.AddState(new GameStateChooseBowler(), false);
                        return;
                    case 3:
                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);
                        return;
                }
            }
            else if (SDL.LeftButton && error != 0)
            {
                while (SDL.LeftButton)
                    SDL.Update();
                error = 0;
            }

            // Escape acts like RETURN and goes back to the mode menu.
            if (SDL.Key(Sdl.SDLK_ESCAPE))
            {
                parent.RemoveState();
                parent.AddState(new GameStateModeMenu(), false);
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state sits on top of this menu, only the loader is drawn.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateFBChallengeMenu))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            // White fill, logo and a dark overlay make the backdrop behind the panel.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            // Draw the logo
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                OpenGL.Width / 2 - 416, OpenGL.Height / 2 - (322), 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            int[] size = font.MeasureString("FACEBOOK CHALLENGES");
            GameStateMenu.DrawHeader("FACEBOOK CHALLENGES");

             OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, c);

            for (int i = 0; i < option.Count; ++i)
            {
                option[i].Draw(cursor, ms);
            }

            // The row under the mouse is drawn last so it lies over its neighbours.
            int hovered = -1;
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                        hovered = i;
                    else
                        list[i].Draw();
                }

                if (hovered != -1)
                    list[hovered].Draw();
            }

            int[] glyph = font.MeasureString("P");
            int rows = (OpenGL.Height - 58 - 50) / (glyph[1] + 10);
            // Built on the first frame, after the challenge list is fixed, with a range from 0 to
            // the entry count and rows visible at once.
            if (bar == null)
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, files.Keys.Count, 0, rows);
            // A value other than -1 is the new scroll offset from a drag, which replaces start and
            // rebuilds the rows.
            int hit = bar.Update();
            if (hit != -1)
            {
                start = hit;
                CreateMenu();
            }
            bar.Draw();

            if (error > 0)
            {
                String message;
                switch (error)
                {
                    case 1:
                        OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                        message = "Could not connect to Facebook.";
                        size = font.MeasureString(message);
                        // Draw the tooltip
                        OpenGL.DrawButton(20 * 2 + 10, OpenGL.Height / 2 - 25,
                           OpenGL.Width - 20 * 2 - 10, OpenGL.Height / 2 + 25, c);
                        Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, message, 0);
                        break;
                }
            }

            //sprite
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The mouse cursor sprite is drawn last so it sits over everything else.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
    }
}
