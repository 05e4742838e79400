/*
 * Starts the game and holds helpers its screens share. Main calls Start, which sets the current
 * directory to the executable's folder, creates the user folders under APPFOLDER, applies the
 * options, opens the window and loads fonts, sprite sheets, database tables and data files while
 * UpdateBar shows progress. Start then returns a GameInstance with the title state pushed; Loop
 * runs it and Stop shuts everything down. UpdateLoader keeps its dot animation and last present
 * time in static fields across calls. ListFiles, GetFile and GetProcessedShare work on the share
 * folder and the share.idx list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tao.OpenGl;
using Tao.Sdl;
using Utility.Graphics;
using Utility.Input;
using Resources.Fonts;
using Resources.Sprites;
using Resources.Logs;
using GameEngine.Database;
using GameEngine.Resources.Sound;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Entry point and shared helpers: the user data folder, the loading indicator and progress
    /// bar, the shared stats folder and the desktop's opener. The install files are read relative
    /// to the current directory, which Main sets to the folder of the executable.
    /// </summary>
    public static class Game
    {
        public const string VERSION = "0.9 beta";

        /// <summary>
        /// True when the install folder is writable, so the user data can live beside it.
        /// </summary>
        public static readonly bool PERMISSIONS = CanWrite(AppDomain.CurrentDomain.BaseDirectory);
        public static string APPFOLDER = GameData.APPFOLDER; // the tools' rule: "." when writable, else the user's application data

        /// <summary>
        /// Half-transparent black laid over the whole screen to dim the logo backdrop on both
        /// loading screens.
        /// </summary>
        public static Colour black = new Colour(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// Translucent blue-green fill of the empty progress bar track in UpdateBar.
        /// </summary>
        public static Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

        /// <summary>
        /// Milliseconds gathered by UpdateLoader over all its calls; it only grows and sets the dot
        /// count.
        /// </summary>
        private static float loader = 0;
        /// <summary>
        /// Time UpdateLoader last presented a frame; MinValue makes the first call present at once.
        /// </summary>
        private static DateTime presented = DateTime.MinValue;

        /// <summary>
        /// Lets callers write Game.PracticeMode.None for GameInstance.PracticeMode.None.
        /// </summary>
        public static class PracticeMode
        {
            public const GameInstance.PracticeMode None = GameInstance.PracticeMode.None;
        }

        /// <summary>
        /// Forwards to GameInstance.Ignore; while it is set, UpdateLoader draws nothing and returns
        /// at once.
        /// </summary>
        public static bool Ignore
        {
            get { return GameInstance.Ignore; }
            set { GameInstance.Ignore = value; }
        }

        private static bool CanWrite(string folder)
        {
            // Probes the folder by creating and deleting an empty file. Any exception, such as a
            // denied write, a missing folder or a failed delete, counts as not writable.
            try
            {
                string test = Path.Combine(folder, "permissions.tmp");
                File.WriteAllText(test, "");
                File.Delete(test);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Draws a loading indicator in place of a screen. backdrop draws the white page, logo and
        /// dimming first. The frame is presented at most once every period milliseconds.
        /// </summary>
        public static void UpdateLoader(float ms, bool backdrop, int period = 500, bool present = true)
        {
            if (Ignore) return;

            // Time is added even when no frame is presented, so the dots keep pace with real time
            // between presents.
            loader += ms;
            if (backdrop)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
            }

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // One dot per 30 ms, cycling 0 to 3: with 75 ms gathered, 75 / 30 = 2 and 2 % 4 = 2,
            // so the text is LOADING..
            string text = "LOADING" + new string('.', (int)(loader / 30) % 4);
            Gl.glColor3f(1f, 1f, 1f);
            // Placed by the width of the full three-dot text, 20 pixels in from the right edge, so
            // the text start stays fixed as dots come and go.
            f.DrawString(OpenGL.Width - f.MeasureString("LOADING...")[0] - 20, OpenGL.Height - 20, text);

            // Presenting and pumping events happen at most once per period, so many quick calls
            // during a load don't each flip the buffer; with present false the call only draws.
            if (present && (DateTime.Now - presented).TotalMilliseconds >= period)
            {
                presented = DateTime.Now;
                OpenGL.Update();
                Sdl.SDL_PumpEvents();
            }
        }

        /// <summary>
        /// Draws the loading screen with a bar filled to current/total and presents it at once.
        /// </summary>
        public static void UpdateBar(int current, int total, string text)
        {
            // A zero or negative total shows a full bar, and current beyond total is clamped; 1 of
            // 3 gives 0.333.
            float ratio = total > 0 ? Math.Min(1f, current / (float)total) : 1f;
            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

            OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);
            // The fill sits 5 pixels inside the track; at Width 1024 and 1 of 3 its right edge is
            // 55 + (int)(0.333 × 914) = 55 + 304 = 359.
            GameStateMenu.DrawButton(55, OpenGL.Height / 2 - 25 + 5, 55 + (int)(ratio * (OpenGL.Width - 110)), OpenGL.Height / 2 + 20);

            int[] size = f.MeasureString(text);
            // The text is drawn in black one pixel off in four directions, then in white on top,
            // which gives it a dark outline.
            Gl.glColor3f(0f, 0f, 0f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 - 1, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 + 1, text);
            Gl.glColor3f(1f, 1f, 1f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, text);
            // Presents at once with no throttle, unlike UpdateLoader, so each step shows.
            OpenGL.Update();
        }

        /// <summary>
        /// The shared stats folder: every profile's stats file as "share/owner-name".
        /// </summary>
        private static string SHARE { get { return APPFOLDER + "\\share"; } }

        public static List<string> ListFiles()
        {
            // Each entry is share/name, the form GetFilename and GetFile take; a missing folder
            // gives an empty list.
            List<string> files = new List<string>();
            if (Directory.Exists(SHARE))
            {
                foreach (string file in Directory.GetFiles(SHARE))
                {
                    files.Add("share/" + Path.GetFileName(file));
                }
            }
            return files;
        }

        public static string GetFilename(string remote)
        {
            // Keeps the part after the last slash; with no slash LastIndexOf gives -1, so the
            // whole string comes back.
            return remote.Substring(remote.LastIndexOf("/") + 1);
        }

        public static void GetFile(string remote)
        {
            // Copies the shared file into the current directory under its own name, overwriting
            // any file there.
            File.Copy(SHARE + "\\" + GetFilename(remote), GetFilename(remote), true);
        }

        /// <summary>
        /// Opens a page or a folder in the desktop's default handler. Mono from 6.6 no longer hands
        /// what is given to Process.Start to xdg-open (mono/mono#19836) and throws instead, so on
        /// Unix it is given to xdg-open itself.
        /// </summary>
        public static void Open(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + target + "\"");
            else
                System.Diagnostics.Process.Start(target);
        }

        public static List<string> GetProcessedShare()
        {
            // share.idx lives in the current directory and is created empty when absent, so the
            // first call returns an empty list.
            if (!File.Exists("share.idx"))
            {
                FileStream S = File.Create("share.idx");
                S.Close();
            }
            return new List<string>(File.ReadAllLines("share.idx"));
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Loop needs the window and data from Start, and Stop closes them once Loop returns.
            GameInstance game = Start();
            game.Loop();
            Stop();
        }

        /// <summary>
        /// Main's start steps up to the title screen: folders, options, window, input, art, data,
        /// and the game with GameStateTitle pushed, ready for Loop.
        /// </summary>
        internal static GameInstance Start()
        {
            // Must come first: every .\\ path below, share.idx and GetFile resolve against the
            // current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // CreateDirectory leaves an existing folder and its files as they are, so this runs on
            // every start.
            foreach (string folder in new string[] { "data", "textures", "models\\batsman", "models\\bowler", "models\\fielder", "models\\wicketkeeper", "saves", "squads", "lineups", "replays", "reports", "snaps", "commentary", "share" })
            {
                Directory.CreateDirectory(APPFOLDER + "\\" + folder);
            }
            // When user data lives apart from the install, the editable defaults are copied there;
            // a file already present is kept, so the user's changes survive.
            if (APPFOLDER != ".")
            {
                foreach (string file in new string[] { "data\\options.ini", "data\\players.bdb", "data\\teams.bdb", "textures\\set_pitch.ss", "textures\\pitch.png" })
                {
                    if (!File.Exists(APPFOLDER + "\\" + file))
                        File.Copy(".\\" + file, APPFOLDER + "\\" + file);
                }
            }

            OptionsManager options = OptionsManager.Instance;
            options.Load(APPFOLDER + "\\data\\options.ini");
            // A resolution chosen on the VISUAL screen is applied at this start and kept
            // as the size in use (-1: none pending).
            if (options.NewWidth != -1 && options.NewHeight != -1)
            {
                options.Width = options.NewWidth;
                options.Height = options.NewHeight;
                options.Save(APPFOLDER + "\\data\\options.ini");
            }

            OpenGL.Start(options.Width, options.Height, 32, false, options.Fullscreen);
            Sdl.SDL_WM_SetCaption("Cricket", "Cricket");
            OpenGL.Init2D();
            SDL.Start();

            // Each font is a texture with a .dat file of the same base name; the theme option
            // picks the simulate and clock fonts.
            foreach (string font in new string[] { "font_default.png", "headerfont.png", "header.png", "simulatefont_" + options.Theme + ".bmp", "clockfont_" + options.Theme + ".bmp" })
            {
                FontManager.Instance.AddFont(".\\textures\\" + font, ".\\textures\\" + Path.GetFileNameWithoutExtension(font) + ".dat");
            }
            foreach (string sheet in new string[] { "logo", "logo2", "gui_" + options.Theme, "flags", "ball", "overhead", "indicators", "pitch2", "pitch3", "weather_wind", "weather_temp", "weather_rain", "weather_cloud", "umpire", "batsman", "bowler", "fielder", "keeper" })
            {
                SpritesheetManager.Instance.AddSpriteSheet(".\\textures\\set_" + sheet + ".ss");
            }
            // Every set_ads_ sheet in the install textures folder is loaded, so adding such a file
            // adds a sheet with no code change.
            foreach (string sheet in Directory.GetFiles(".\\textures", "set_ads_*.ss"))
            {
                SpritesheetManager.Instance.AddSpriteSheet(".\\textures\\" + Path.GetFileName(sheet));
            }
            // Read from the user folder, where the copy made above lives when that folder is
            // separate.
            SpritesheetManager.Instance.AddSpriteSheet(APPFOLDER + "\\textures\\set_pitch.ss");

            UpdateBar(0, 3, "Loading [database]");
            // The third argument is true only when the database file doesn't exist yet.
            DatabaseManager.Instance.OpenConnection("main", APPFOLDER + "\\data\\cricket.db", !File.Exists(APPFOLDER + "\\data\\cricket.db"), true, false);
            foreach (string table in new string[] {
                "status(id integer primary key, user text, key text, serial text)",
                "unlocked(id integer primary key, profile text, type integer, title text, description text as (title))",
                "achievements(id integer, profile text, title text, code text, level integer, points integer)",
                "batting_history(id integer primary key, player text, team text, mode integer, runs integer, balls integer, fours integer, sixes integer, not_out integer)",
                "bowling_history(id integer primary key, player text, team text, mode integer, balls integer, runs integer, wickets integer)",
                "innings_history(id integer primary key, team1 text, team2 text, mode integer, runs integer, wickets integer, team text)",
                "team_ranking(id integer primary key, profile text, team text, score integer, mode integer)",
                "prev_team_ranking(id integer primary key, profile text, team text, rank integer, mode integer)",
                "challenge_history(id integer primary key, title text)" })
            {
                // Existing tables and their rows are left untouched, so a table added to this list
                // appears in an older database.
                DatabaseManager.Instance.ExecuteCommand("main", "create table if not exists " + table);
            }

            UpdateBar(1, 3, "Loading [data]");
            ShotDescriptionManager.Instance.Load(".\\data\\shots.bdb");
            CommentaryManager.Instance.Load(".\\data\\commentary.bdb");
            BallDescriptionManager.Instance.Load(".\\data\\balls.bdb");
            InjuryDescriptionManager.Instance.Load(".\\data\\injuries.bdb");
            EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
            RegionalDescriptionManager.Instance.Load(".\\data\\regional.bdb");
            SeriesDescriptionManager.Instance.Load(".\\data\\series.bdb");
            SponsorshipDescriptionManager.Instance.Load(".\\data\\sponsorship.bdb");
            NameManager.Instance.Load(".\\data\\names.bdb");
            SurnameManager.Instance.Load(".\\data\\surnames.bdb");
            SelectionPolicyManager.Instance.Load(".\\data\\selection.bdb");
            PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
            // Players and teams come from the user folder copies; the other data files are read
            // from the install.
            PlayerDescriptionManager.Instance.Load(APPFOLDER + "\\data\\players.bdb");
            TeamManager.Instance.Load(APPFOLDER + "\\data\\teams.bdb");
            DomesticManager.Instance.Load(".\\data\\domestic.bdb");
            UmpireManager.Instance.Load(".\\data\\umpires.bdb");

            UpdateBar(2, 3, "Loading [sounds]");
            SoundManager sound = SoundManager.Instance;

            GameInstance game = new GameInstance();
            // The camera config is always loaded; the shader config only when shader.cfg is in the
            // current directory.
            game.LoadCameraConfig(".\\data\\cameras.ini");
            if (File.Exists("shader.cfg"))
                game.LoadShaderConfig("shader.cfg");
            // The title state is pushed so Loop starts on the title screen.
            game.AddState(new GameStateTitle(), true);
            return game;
        }

        internal static void Stop()
        {
            // Sound, graphics, SDL and the log are closed in this order.
            SoundManager.Instance.Close();
            OpenGL.Stop();
            Sdl.SDL_Quit();
            LogManager.Instance.Close();
        }
    }
}
