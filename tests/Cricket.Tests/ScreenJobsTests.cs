using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cricket.Main;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Tao.Sdl;
using Xunit;
using SDL = global::Utility.Input.SDL;
using Gl = Tao.OpenGl.Gl;
using OpenGL = global::Utility.Graphics.OpenGL;

namespace Cricket.Tests
{
    /// <summary>
    /// Statistics and graph export, text reports and recordings, highlights, profile statistics,
    /// editors and option screens, and screenshots, each through the game's own screens and
    /// managers on the game's window (run under xvfb-run).
    /// </summary>
    [Collection("Game singletons")]
    public class ScreenJobsTests
    {
        const string PROFILE = "Screen Jobs";

        static GameInstance Start() { return MatchJobsTests.Start(PROFILE); }

        static readonly BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Field(object o, string name) { return MatchJobsTests.Field(o, name); }
        static void SetInput(string name, object value) { MatchJobsTests.SetInput(name, value); }
        static void Frame(GameInstance gi) { MatchJobsTests.Frame(gi); }

        /// <summary>Moves the pointer over the screen's option with this text (or index) and presses the left button.</summary>
        static void Click(GameInstance gi, string text, int index = -1, string list = "option")
        {
            MenuOption o = ((IEnumerable)Field(gi.State.Peek(), list)).Cast<MenuOption>().FirstOrDefault(m => index == -1 ? m.Text == text : m.Index == index);
            Assert.True(o != null, gi.State.Peek().GetType().Name + " has no option " + (text ?? index + ""));
            SDL.UseGamepad = false;
            SDL.Update();
            SetInput("mouseX", (o.x1 + o.x2) / 2);
            SetInput("mouseY", (o.y1 + o.y2) / 2);
            gi.State.Peek().ProcessInput(16f);
            SetInput("leftButton", true);
            SetInput("oldLeftButton", false);
            Frame(gi);
        }

        static void StartMatch(GameInstance gi) { MatchJobsTests.StartMatch(gi); }

        /// <summary>The first offline challenge, loaded by its menu's PLAY: a match with a finished first innings.</summary>
        static void LoadChallenge(GameInstance gi)
        {
            GameInstance._isRegistered = true;
            gi.RemoveAllStates();
            GameStateChallengeMenu menu = new GameStateChallengeMenu();
            gi.AddState(menu, true);
            typeof(GameStateChallengeMenu).GetField("selected", ANY).SetValue(menu, "FIRST CHASE");
            menu.CreateMenu();
            Frame(gi);
            Click(gi, "PLAY");
            Assert.Equal(1, gi.InningNumber);
        }

        [Fact]
        public void StatisticsScreensShowAndGraphsOptionWritesZip()
        {
            GameInstance gi = Start();
            try
            {
                LoadChallenge(gi);
                gi.IsChallenge = false;
                GameStateStatsMenu stats = new GameStateStatsMenu(true, false);
                gi.AddState(stats, true);
                Frame(gi);
                foreach (string view in new[] { "BATTING", "BOWLING", "PARTNERSHIP", "RUN RATE", "WORM", "MANHATTAN", "WAGON WHEEL", "SPIDER", "OVER", "PITCH MAP", "OVER BREAKDOWN", "INNING", "BALL SHAPE" })
                {
                    Click(gi, view);
                    Assert.True(stats != gi.State.Peek(), view + " " + Field(stats, "mouseselect") + " " + SDL.MouseX + "," + SDL.MouseY + " " + gi.State.Count);
                    Frame(gi);
                    while (gi.State.Peek() != stats)
                        gi.RemoveState();
                    Frame(gi);
                }

                // REPORTS options: GRAPHS on, then the match end writes the graphs zip.
                OptionsManager.Instance.SaveGraphs = false;
                gi.AddState(new GameStateCommentaryOptionsMenu(), true);
                Frame(gi);
                Click(gi, null, 601);
                Assert.True(OptionsManager.Instance.SaveGraphs);
                gi.RemoveState();
                foreach (string f in Directory.GetFiles(Game.APPFOLDER + "\\reports", "*.zip"))
                    File.Delete(f);
                gi.SaveHighlights();
                string zip = Directory.GetFiles(Game.APPFOLDER + "\\reports", "*.zip").Single();
                using (Ionic.Zip.ZipFile z = Ionic.Zip.ZipFile.Read(zip))
                {
                    Assert.Contains(z.EntryFileNames, e => e.StartsWith("batting-"));
                    Assert.Contains(z.EntryFileNames, e => e.StartsWith("bowling-"));
                }
            }
            finally
            {
                OptionsManager.Instance.SaveGraphs = false;
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        /// <summary>
        /// Puts the desktop's opener on PATH, here a script that writes down what it was given to
        /// the file named by the returned path.
        /// </summary>
        static string Opener()
        {
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "opener")).FullName, opened = Path.Combine(bin, "opened");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            File.Delete(opened);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            return opened;
        }

        [Fact]
        public void PreOrderOnTheMainMenuOpensItsPage()
        {
            GameInstance gi = Start();
            try
            {
                // FREE BETA on the registration screen puts PRE-ORDER on the main menu.
                TimeManager.Instance.IsBeta = true;
                string opened = Opener();
                gi.RemoveAllStates();
                gi.AddState(new GameStateMainMenu(), true);
                Frame(gi);
                Click(gi, "PRE-ORDER");
                Assert.IsType<GameStateMainMenu>(gi.State.Peek());
                for (int i = 0; i < 50 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(100);
                Assert.StartsWith("http://", File.ReadAllText(opened));
            }
            finally
            {
                TimeManager.Instance.IsBeta = false;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void ReportsIntervalOptionThenMatchReportIsWritten()
        {
            GameInstance gi = Start();
            int interval = OptionsManager.Instance.Interval;
            try
            {
                LoadChallenge(gi);
                // REPORTS options: the SCORECARDS interval arrows (registered only) step and save it.
                OptionsManager.Instance.Interval = 0;
                gi.AddState(new GameStateCommentaryOptionsMenu(), true);
                Frame(gi);
                Click(gi, null, 1001);
                Assert.Equal(1, OptionsManager.Instance.Interval);
                OptionsManager.Instance.Load(Game.APPFOLDER + "\\data\\options.ini");
                Assert.Equal(1, OptionsManager.Instance.Interval);
                gi.RemoveState();

                foreach (string f in Directory.GetFiles(Game.APPFOLDER + "\\commentary", "*.txt"))
                    File.Delete(f);
                // The report at the end of the first innings.
                gi.InningNumber = 0;
                gi.DumpScorecards(false, false);
                string report = File.ReadAllText(Directory.GetFiles(Game.APPFOLDER + "\\commentary", "*.txt").Single());
                Assert.Contains("BATTING SCORECARD", report);
                Assert.Contains(gi.InningStatistics[0].Team1.ToUpper() + " 1st INNING", report);

                // Profile -> RECORDINGS -> COMMENTARY hands the folder holding the report to the
                // desktop's opener.
                string opened = Opener();
                gi.RemoveAllStates();
                gi.AddState(new GameStateProfileMenu(), true);
                Frame(gi);
                Click(gi, "RECORDINGS");
                Frame(gi);
                Click(gi, "COMMENTARY");
                for (int i = 0; i < 50 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(100);
                Assert.Single(Directory.GetFiles(File.ReadAllText(opened).Trim(), "*.txt"));
            }
            finally
            {
                OptionsManager.Instance.Interval = interval;
                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void MatchEndWritesHistoryThatCumulativeShowsExportsAndClears()
        {
            GameInstance gi = Start();
            try
            {
                LoadChallenge(gi);
                foreach (string table in new[] { "batting_history", "bowling_history", "innings_history" })
                    DatabaseManager.Instance.ExecuteCommand("main", "delete from " + table);
                // The challenge's first innings holds no runs: the opener made 57 off 40 balls.
                InningStatistics first = gi.InningStatistics[0];
                string top = first.BattingOrder[0];
                first.Batsman[top].Runs = 57; first.Batsman[top].Balls = 40; first.Batsman[top].Fours = 6;
                first.Runs = 57;
                // It holds no bowling either: the first bowler bowled one over.
                BowlerStatistics bowler = new BowlerStatistics();
                bowler.Over.Add(new OverStatistics());
                first.Bowler[TeamManager.Instance.TeamList[first.Team2].Players[0]] = bowler;
                // Play on into the first delivery, so the second innings has its bowlers as at a match's end.
                PlayToFirstDelivery(gi);
                // The match end records every innings, batsman and bowler of the match.
                gi.AddState(new GameStateEndOfMatch(), true);
                Frame(gi);
                Assert.Equal(first.Batsman[top].Runs, PlayerDescriptionManager.Instance.GetRuns(top, gi.Mode));
                Assert.Equal(first.Runs + "", DatabaseManager.Instance.ExecuteQuery("main", "select runs from innings_history where team1 = \"" + first.Team1 + "\"")[0][0] + "");
                // The end screen draws under each of its buttons (it was left black), and STATISTICS opens where ProcessInput reads it.
                global::Utility.Graphics.OpenGL.Clear();
                gi.Display(1f);
                gi.State.Peek().ProcessVisual(16f, 1f);
                foreach (MenuOption o in (List<MenuOption>)Field(gi.State.Peek(), "option"))
                {
                    byte[] px = new byte[3];
                    Tao.OpenGl.Gl.glReadPixels((o.x1 + o.x2) / 2, global::Utility.Graphics.OpenGL.Height - (o.y1 + o.y2) / 2, 1, 1, Tao.OpenGl.Gl.GL_RGB, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, px);
                    Assert.NotEqual(0, px.Sum(b => b));
                }
                Click(gi, null, 1);
                Assert.IsType<GameStateStatsMenu>(gi.State.Peek());

                // PROFILE > ACHIEVEMENTS opens; CUMULATIVE lists the batsman for the match's format.
                gi.RemoveAllStates();
                gi.AddState(new GameStateProfileMenu(), true);
                Frame(gi);
                Click(gi, "ACHIEVEMENTS");
                Assert.IsType<GameStateAchievements>(gi.State.Peek());
                Frame(gi);
                Click(gi, "RETURN");
                Frame(gi);
                Click(gi, "CUMULATIVE");
                GameStateCumulative cumulative = Assert.IsType<GameStateCumulative>(gi.State.Peek());
                Frame(gi);
                while ((int)Field(cumulative, "format") != (int)gi.Mode)
                    Click(gi, null, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT);
                List<string> valid = (List<string>)Field(cumulative, "valid");
                Assert.Equal(first.Batsman[top].Runs, cumulative.batData[valid.IndexOf(top)].runs);

                // EXPORT writes the CSV; CLEAR (confirmed) empties the format's records.
                foreach (string f in Directory.GetFiles(Game.APPFOLDER + "\\reports", "cumulative-*.csv"))
                    File.Delete(f);
                Click(gi, "EXPORT");
                Assert.Contains(File.ReadAllLines(Directory.GetFiles(Game.APPFOLDER + "\\reports", "cumulative-bat-*.csv").Single()), l => l.StartsWith(top + ",") || l.Contains(top.Split(' ').Last()));
                Assert.Equal(0, (int)Field(cumulative, "error"));
                // BOWLING > EXPORT: the header has as many fields as a row.
                Click(gi, "BOWLING"); // the first click dismisses the export notice
                Click(gi, "BOWLING");
                Click(gi, "EXPORT");
                string[] bowl = File.ReadAllLines(Directory.GetFiles(Game.APPFOLDER + "\\reports", "cumulative-bowl-*.csv").Single());
                Assert.Equal(bowl[1].Split(',').Length, bowl[0].Split(',').Length);
                Click(gi, "CLEAR"); // the first click dismisses the export notice
                Click(gi, "CLEAR");
                Click(gi, "YES");
                Assert.Equal("0", DatabaseManager.Instance.ExecuteQuery("main", "select count(*) from batting_history where mode = " + (int)gi.Mode)[0][0] + "");
                Assert.Equal(0, PlayerDescriptionManager.Instance.GetRuns(top, gi.Mode));

                // The team records screen (hidden RECORDS index) opens on team_ranking.
                gi.RemoveAllStates();
                gi.AddState(new GameStateTeamRecords(), true);
                Frame(gi);
                Assert.IsType<GameStateTeamRecords>(gi.State.Peek());
            }
            finally
            {
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        /// <summary>Clears the career history, then adds one bowling row (one over) per bowler: team, format, wickets.</summary>
        static void BowlingHistory(params object[] rows)
        {
            foreach (string table in new[] { "batting_history", "bowling_history", "innings_history" })
                DatabaseManager.Instance.ExecuteCommand("main", "delete from " + table);
            for (int i = 0; i < rows.Length; i += 4)
                DatabaseManager.Instance.ExecuteCommand("main", "insert into bowling_history(player, team, mode, balls, runs, wickets) values(@p0, @p1, @p2, 6, 10, @p3)", rows[i], rows[i + 1], rows[i + 2], rows[i + 3]);
        }

        [Fact]
        public void CumulativeFormatViewTakesTheBowlerOfTheFormatChosenInTheBattingView()
        {
            GameInstance gi = Start();
            string team = TeamManager.Instance.TeamList.Keys.First();
            string t20 = TeamManager.Instance.TeamList[team].Players[0], odi = TeamManager.Instance.TeamList[team].Players[1];
            try
            {
                BowlingHistory(t20, team, 1, 3, odi, team, 2, 2);
                gi.RemoveAllStates();
                GameStateCumulative cumulative = new GameStateCumulative();
                gi.AddState(cumulative, true);
                Frame(gi);
                // BOWLING (T20), BATTING, the next format (ODI), then FORMAT: its bowler is the ODI one.
                Click(gi, "BOWLING");
                Click(gi, "BATTING");
                Click(gi, null, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT);
                Assert.Equal(2, (int)Field(cumulative, "format"));
                Click(gi, "FORMAT");
                Assert.Equal(new[] { odi }, (List<string>)Field(cumulative, "validBowl"));
            }
            finally
            {
                BowlingHistory();
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void CumulativeFormatViewTakesTheBowlerOfTheTeamTypeChosenInIt()
        {
            GameInstance gi = Start();
            string country = TeamManager.Instance.TeamList.Keys.First(k => TeamManager.Instance.TeamList[k].Type == Team.TeamType.Country);
            string domestic = TeamManager.Instance.TeamList.Keys.First(k => TeamManager.Instance.TeamList[k].Type == Team.TeamType.Domestic);
            string bowler = TeamManager.Instance.TeamList[country].Players[0], other = TeamManager.Instance.TeamList[country].Players[1];
            try
            {
                // The other bowler's wickets were taken for a domestic team.
                BowlingHistory(bowler, country, 1, 3, other, domestic, 1, 5);
                gi.RemoveAllStates();
                GameStateCumulative cumulative = new GameStateCumulative();
                gi.AddState(cumulative, true);
                Frame(gi);
                // FORMAT with ALL teams, then the team type COUNTRY: its bowler is the country's.
                Click(gi, "FORMAT");
                Click(gi, "ALL");
                Assert.Equal(new[] { bowler }, (List<string>)Field(cumulative, "validBowl"));
            }
            finally
            {
                BowlingHistory();
                gi.RemoveAllStates();
            }
        }

        /// <summary>Presses space through the screens before the first ball, up to its delivery.</summary>
        internal static void PlayToFirstDelivery(GameInstance gi)
        {
            for (int i = 0; i < 200 && !(gi.State.Peek() is GameStateDeliver); i++)
            {
                SDL.SetKey(Sdl.SDLK_SPACE, i % 2 == 0);
                Frame(gi);
            }
        }

        /// <summary>Moves the pointer over the screen's list row and presses the left button.</summary>
        static void ClickRow(GameInstance gi, int row, string list = "list")
        {
            MenuList m = ((IEnumerable)Field(gi.State.Peek(), list)).Cast<MenuList>().ElementAt(row);
            SDL.Update();
            SetInput("mouseX", (m.x1 + m.x2) / 2);
            SetInput("mouseY", (m.y1 + m.y2) / 2);
            gi.State.Peek().ProcessInput(16f);
            SetInput("leftButton", true);
            SetInput("oldLeftButton", false);
            Frame(gi);
        }

        [Fact]
        public void HighlightsAreSavedListedViewedAndErased()
        {
            GameInstance gi = Start();
            bool save = OptionsManager.Instance.SaveHighlights;
            try
            {
                foreach (string f in Directory.GetFiles(Game.APPFOLDER + "\\replays"))
                    File.Delete(f);
                // REPORTS options: HIGHLIGHTS on (saved); then each new innings opens its replay file and a four is kept in it.
                OptionsManager.Instance.SaveHighlights = false;
                gi.AddState(new GameStateCommentaryOptionsMenu(), true);
                Frame(gi);
                Click(gi, null, 501);
                LoadChallenge(gi);
                Assert.True(OptionsManager.Instance.SaveHighlights);
                // Play on into the first delivery: the bowler is chosen, the keeper named, and the ball recorded.
                PlayToFirstDelivery(gi);
                gi.InningStatistics[1].Commentary.Add("0.1 Carl Avery to Paul Barlow, FOUR");
                GameInstance.Suite.Update(gi, Cricket.Main.GameObject.ReplayBatch.Highlight.Four);
                Assert.True(File.Exists(gi.InningStatistics[1].ReplayFile));

                // MAIN MENU > HIGHLIGHTS lists the package; LOAD shows its innings; the innings lists the four.
                gi.RemoveAllStates();
                gi.AddState(new GameStateMainMenu(), true);
                Frame(gi);
                Click(gi, "HIGHLIGHTS");
                GameStateReplayMenu menu = Assert.IsType<GameStateReplayMenu>(gi.State.Peek());
                Frame(gi);
                ClickRow(gi, 0);
                Click(gi, "LOAD");
                Assert.IsType<GameStateGameHighlights>(gi.State.Peek());
                Frame(gi);
                Click(gi, "2nd INNING");
                Assert.IsType<GameStateHighlight>(gi.State.Peek());
                Frame(gi);
                ClickRow(gi, 0);
                Click(gi, "VIEW");
                Assert.IsType<GameStateReplay>(gi.State.Peek());
                for (int i = 0; i < 5; i++)
                    Frame(gi);

                // Back on the package list (still selected), ERASE (confirmed) deletes the replay and its index.
                while (gi.State.Peek() != menu)
                    gi.RemoveState();
                Frame(gi);
                Click(gi, "ERASE");
                Click(gi, "YES");
                Assert.Empty(Directory.GetFiles(Game.APPFOLDER + "\\replays", "*.rep"));
                Assert.Empty(Directory.GetFiles(Game.APPFOLDER + "\\replays", "*.idx"));
                // Nothing is selected after the erase: LOAD does nothing.
                Click(gi, "LOAD");
                Assert.Same(menu, gi.State.Peek());
            }
            finally
            {
                OptionsManager.Instance.SaveHighlights = save;
                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        /// <summary>Saves a 24-bit BMP (no "gui" in its name) to a temporary file; each pixel set by (x, y) => colour.</summary>
        static string SaveBmp(int w, int h, Func<int, int, System.Drawing.Color> colour)
        {
            string file = Path.Combine(Path.GetTempPath(), "tex-" + Guid.NewGuid() + ".bmp");
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        b.SetPixel(x, y, colour(x, y));
                b.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            return file;
        }

        [Fact]
        public void AMipmappedFileTextureMagnifiesLinearly()
        {
            Start();
            string file = SaveBmp(4, 4, (x, y) => System.Drawing.Color.White);
            try
            {
                global::Resources.Textures.Texture t = new global::Resources.Textures.Texture(file, null);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, t.ID);
                int mag;
                Gl.glGetTexParameteriv(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, out mag);
                Gl.glDeleteTextures(1, t.IDPtr);
                Assert.Equal(Gl.GL_LINEAR, mag);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void StoredDataOfA24BitTextureHoldsEachRowWithoutItsPadding()
        {
            Start();
            // 3 pixels make 9 bytes a row, which the locked bitmap pads to 12.
            string file = SaveBmp(3, 2, (x, y) => System.Drawing.Color.FromArgb(10 * x + 1, 100 * y + 2, 3));
            try
            {
                global::Resources.Textures.Texture t = new global::Resources.Textures.Texture(file, true, null);
                Gl.glDeleteTextures(1, t.IDPtr);
                // The second row's first pixel, blue-green-red, follows the first row's 9 bytes.
                Assert.Equal(new byte[] { 3, 102, 1 }, t.Data.Skip(9).Take(3).ToArray());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void AFlippedPerspectiveSpriteKeepsItsTopRowsAtTheTop()
        {
            Start();
            // A 64x64 texture, red in its top half (the sheet's first rows) and blue below.
            byte[] texels = new byte[64 * 64 * 3];
            for (int i = 0; i < 64 * 64; i++)
                texels[i * 3 + (i < 64 * 32 ? 0 : 2)] = 255;
            int[] id = new int[1];
            Gl.glGenTextures(1, id);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, id[0]);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, 64, 64, 0, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, texels);
            OpenGL.Clear();
            OpenGL.Init2D();
            foreach (int cap in new[] { Gl.GL_BLEND, Gl.GL_LIGHTING, Gl.GL_ALPHA_TEST, Gl.GL_CULL_FACE, Gl.GL_FOG })
                Gl.glDisable(cap);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glColor3f(1, 1, 1);
            new global::Resources.Sprites.SpriteFrame(0, 0, 0, 64, 64).BlitSprite2DFlipHorizPerspective(100, 100, 64, 64, new global::Utility.Graphics.Camera2D());
            OpenGL.Stop2D();
            // A pixel near the top of the quad and one near its bottom (GL counts rows from the bottom).
            byte[] top = new byte[3], bottom = new byte[3];
            Gl.glReadPixels(132, OpenGL.Height - 110, 1, 1, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, top);
            Gl.glReadPixels(132, OpenGL.Height - 154, 1, 1, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, bottom);
            Gl.glDeleteTextures(1, id);
            Assert.Equal(new byte[] { 255, 0, 0 }, top);
            Assert.Equal(new byte[] { 0, 0, 255 }, bottom);
        }

        [Fact]
        public void OverSummaryPagesBackAndOnToAnInningsWithNoBallBowled()
        {
            GameInstance gi = Start();
            try
            {
                LoadChallenge(gi);
                // The chase as it stands before its first bowler is chosen.
                gi.InningStatistics[1].BowlingOrder.Clear();
                gi.AddState(new GameStateDeliverySummary(), true);
                Frame(gi);
                Click(gi, null, 0);
                Click(gi, null, 1);
                Assert.Equal(1, (int)Field(gi.State.Peek(), "iIdx"));
                Frame(gi);
            }
            finally
            {
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void An8BitIndexedFileTextureLoadsAs32Bit()
        {
            Start();
            string file = Path.Combine(Path.GetTempPath(), "tex-" + Guid.NewGuid() + ".bmp");
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(2, 2, System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
            {
                System.Drawing.Imaging.ColorPalette p = b.Palette;
                p.Entries[0] = System.Drawing.Color.FromArgb(200, 100, 50);
                b.Palette = p;
                b.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            try
            {
                global::Resources.Textures.Texture t = new global::Resources.Textures.Texture(file, true, null);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, t.ID);
                int width;
                Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
                Gl.glDeleteTextures(1, t.IDPtr);
                Assert.Equal(2, width);
                Assert.Equal(new byte[] { 50, 100, 200, 255 }, t.Data.Take(4).ToArray());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void CumulativeBowlingBestFiguresAreTheFewestRunsForTheTeamChosen()
        {
            GameInstance gi = Start();
            string team = TeamManager.Instance.TeamList.Keys.First(), other = TeamManager.Instance.TeamList.Keys.Last();
            string bowler = TeamManager.Instance.TeamList[team].Players[0];
            GameInstance.GameMode mode = gi.Mode;
            try
            {
                // Three innings of three wickets: 3/10 for the other team, 3/40 and 3/20 for the team.
                BowlingHistory(bowler, other, 1, 3);
                foreach (int runs in new[] { 40, 20 })
                    DatabaseManager.Instance.ExecuteCommand("main", "insert into bowling_history(player, team, mode, balls, runs, wickets) values(@p0, @p1, 1, 6, @p2, 3)", bowler, team, runs);
                gi.RemoveAllStates();
                GameStateCumulative cumulative = new GameStateCumulative();
                gi.AddState(cumulative, true);
                Frame(gi);
                Click(gi, "BOWLING");
                Assert.Equal(10, cumulative.bowlData[0].bRuns);
                // The team's own best is 3/20.
                Click(gi, null, (int)GameState.MenuOptionID.CUMULATIVE_TEAM_LEFT);
                Assert.Equal(team, Field(cumulative, "steam"));
                Assert.Equal(20, cumulative.bowlData[0].bRuns);
                // In a Test, the 10w column counts the team's innings of ten wickets.
                gi.Mode = GameInstance.GameMode.Test;
                BowlingHistory(bowler, team, 3, 10);
                Click(gi, null, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT);
                Click(gi, null, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT);
                Assert.Equal(1, cumulative.bowlData[0].tens);
                // FORMAT has no surname box: a click where the lists have it, then backspace, edits nothing.
                Click(gi, "FORMAT");
                SetInput("mouseX", 100); SetInput("mouseY", 100); SetInput("leftButton", true); SetInput("oldLeftButton", false);
                Frame(gi);
                SDL.SetKey(Sdl.SDLK_BACKSPACE, true);
                Frame(gi);
            }
            finally
            {
                gi.Mode = mode;
                BowlingHistory();
                gi.RemoveAllStates();
            }
        }
    }
}
