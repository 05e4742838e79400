/*
 * Runs the game's screens and singleton managers from xUnit tests that share one GameInstance,
 * which Start creates on its first call and then returns to every test in the "Game singletons"
 * collection, OnlineProfileTests included. Field reads private fields by reflection. SetInput
 * writes the SDL input statics. Frame advances the top screen by one pass of the loop. Click joins
 * these: it finds a MenuOption by its text, puts the pointer at the option's centre and runs a
 * frame with the left button newly down. StartMatch builds a CPU-against-CPU quick match through
 * the setup screens' own handlers and steps frames up to the first delivery screen, for the tests
 * that need a live match.
 */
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
using OpenGL = global::Utility.Graphics.OpenGL;
using SDL = global::Utility.Input.SDL;

namespace Cricket.Tests
{
    /// <summary>
    /// Save/resume, net practice and offline challenges, each through the game's own screens and
    /// managers on the game's window (run under xvfb-run). Clicks are given to the screens the way
    /// SDL.Update leaves them: pointer position and left button in the SDL input statics.
    /// </summary>
    [Collection("Game singletons")]
    public class MatchJobsTests
    {
        /// <summary>
        /// Stays null until the first Start and is then shared by every test in the process, so the
        /// profile argument of Start only has an effect on the first call.
        /// </summary>
        static GameInstance game;
        const string PROFILE = "Match Jobs";

        /// <summary>
        /// The game's own start (Game.Main up to its title screen), without the loop and the title,
        /// with a new local profile active, as the profile screen's PLAY leaves it.
        /// </summary>
        internal static GameInstance Start(string profile = PROFILE)
        {
            if (game != null)
                return game;
            game = Game.Start();
            // Drops whatever states the start left on the stack, so tests begin from an empty
            // stack and push their own screens.
            game.RemoveAllStates();
            ProfileManager.Instance.Recreate(profile);
            // First throws if Recreate left no profile with this name in ProfileList.
            ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList.First(p => p.Name == profile);
            return game;
        }

        /// <summary>
        /// Covers public and non-public members, instance and static, so the reflection helpers and
        /// the tests' own GetField calls also reach private statics.
        /// </summary>
        static readonly BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static object Field(object o, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // the loop walks up the BaseType chain itself. The first type that declares the name
            // wins, so a field in a derived class hides a base field of the same name.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, ANY);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        internal static void SetInput(string name, object value)
        {
            // Passing null as the target works only for a static field. For a name SDL does not
            // declare, GetField returns null and SetValue throws a NullReferenceException.
            typeof(SDL).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>One frame of the loop for the screen on top: scene, input, screen (ms of game time).</summary>
        internal static void Frame(GameInstance gi, float ms = 16f)
        {
            // The top screen is captured before input runs. If ProcessInput pushes or pops a
            // state, the check below skips ProcessVisual for this frame, so a screen that has been
            // replaced or removed is not drawn.
            GameState s = gi.State.Peek();
            OpenGL.Clear();
            // Display reports whether it entered 2D mode. Stop2D further down runs only in that
            // case, so the two calls always pair up.
            bool done2D = gi.Display(1.0f);
            s.ProcessInput(ms);
            if (gi.State.Count > 0 && gi.State.Peek() == s)
                s.ProcessVisual(ms, 1.1f);
            OpenGL.Update();
            if (done2D)
                OpenGL.Stop2D();
            // Input is polled after the screen has run, as at the end of a loop pass. Values that
            // a test writes between frames are therefore what the next ProcessInput sees.
            SDL.Update();
        }

        /// <summary>Moves the pointer over the screen's option with this text and presses the left button.</summary>
        static void Click(GameInstance gi, string text)
        {
            // Reads the top screen's private "option" collection. First throws without naming the
            // screen if no option has this text.
            MenuOption o = ((IEnumerable)Field(gi.State.Peek(), "option")).Cast<MenuOption>().First(m => m.Text == text);
            SDL.UseGamepad = false;
            // The update runs before the pointer values are written. The writes then hold through
            // the ProcessInput and the frame below, until the frame's own SDL.Update at its end.
            SDL.Update();
            // Centre of the option's rectangle with integer division: x1 = 100 and x2 = 301 give
            // 200.
            SetInput("mouseX", (o.x1 + o.x2) / 2);
            SetInput("mouseY", (o.y1 + o.y2) / 2);
            // A pass with the pointer over the option but no button down lets the screen mark the
            // option as hovered before the press.
            gi.State.Peek().ProcessInput(16f);
            // The button is down now and was up before, so the screen sees a fresh press on the
            // next frame rather than a held button.
            SetInput("leftButton", true);
            SetInput("oldLeftButton", false);
            Frame(gi);
        }

        /// <summary>A quick match as GameStateQuickMatch sets it up, played by the CPU up to the first delivery.</summary>
        internal static void StartMatch(GameInstance gi, GameInstance.GameMode mode = GameInstance.GameMode.T20)
        {
            // ResetSquads runs only after the player data has been loaded between ClearSquads and
            // it.
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            TeamManager.Instance.ClearSquads();
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            TeamManager.Instance.ResetSquads();
            // Every mode flag is cleared because GameInstance is shared. Career, challenge or
            // practice state left by an earlier test would otherwise steer the setup screens
            // below.
            gi.IsCareer = false; gi.IsTournament = false; gi.IsSeries = false; gi.IsChallenge = false;
            gi.QuickSim = false; gi.SimulateFromStart = false; gi.SimulateUntilGame = false;
            gi.IsPracticing = GameInstance.PracticeMode.None;
            OptionsManager.Instance.QuickSimulation = false;
            // Each setup screen gets its Parent first and then has its handler called directly, so
            // no menu is drawn or clicked.
            GameStateFormatMenu format = new GameStateFormatMenu(); format.Parent = gi; format.Process(0, (int)mode);
            GameStateTimeMenu time = new GameStateTimeMenu(); time.Parent = gi; time.Process(0, 0);
            GameStateTeamSelection teams = new GameStateTeamSelection(); teams.Parent = gi; teams.ChooseRandom(); teams.ChooseRandom();
            TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Squad = null;
            TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Squad = null;
            new GameStateControlSelection().ChooseRandom();
            // The keys are copied with ToList first. Assigning through the indexer while
            // enumerating the live Keys collection would throw InvalidOperationException. Making
            // every side CPU lets the match play itself.
            foreach (string k in TeamManager.Instance.Controls.Keys.ToList())
                TeamManager.Instance.Controls[k] = TeamManager.Control.CPU;
            GameStateLineupSelection lineup = new GameStateLineupSelection(true); lineup.Parent = gi; lineup.ChooseRandom();
            GameStateUmpireSelection.GlobalAutoSelect(gi);
            GameStateVenueSelection venue = new GameStateVenueSelection(); venue.Parent = gi; venue.ChooseRandom();
            // The toss becomes the only state, so the loop below measures progress from the toss
            // alone.
            gi.State.Clear();
            gi.AddState(new GameStateToss(), true);
            // Runs for at most 200 frames. SPACE is down on even frames and up on odd frames, so
            // each down is a new press for any screen waiting on a key. If 200 frames are not
            // enough, the assertion after the loop fails.
            for (int i = 0; i < 200 && !(gi.State.Peek() is GameStateChooseDelivery); i++)
            {
                SDL.SetKey(Sdl.SDLK_SPACE, i % 2 == 0);
                Frame(gi);
            }
            Assert.IsType<GameStateChooseDelivery>(gi.State.Peek());
        }

        [Fact]
        public void SaveInMatchThenResumeFromMatchMenu()
        {
            GameInstance gi = Start();
            // The slot folder is named after the profile with spaces turned into underscores:
            // "Match Jobs" becomes "Match_Jobs".
            string slots = Game.APPFOLDER + "\\saves\\" + PROFILE.Replace(' ', '_');
            // The profile's save slot files must already exist before the match starts.
            Assert.NotEmpty(Directory.GetFiles(slots, "*.sv"));
            StartMatch(gi);
            string bat = TeamManager.Instance.BattingTeam, bowl = TeamManager.Instance.BowlingTeam;

            // In-game menu FILE -> slot -> SAVE, confirmed.
            GameStateFileMenu file = new GameStateFileMenu();
            gi.AddState(file, true);
            // The private selection is a string key, so "0" picks the first entry of names. The
            // save goes to that slot.
            typeof(GameStateFileMenu).GetField("selected", ANY).SetValue(file, "0");
            string slot = ((Dictionary<int, string>)Field(file, "names"))[0];
            file.ProcessSave();
            string[] saved = File.ReadAllLines(slot);
            // Line index 1 of the saved file must begin with the two sides as they stood at save
            // time.
            Assert.StartsWith(bat + " vs " + bowl + " - ", saved[1]);
            Assert.True(gi.State.Peek() is GameStateChooseDelivery || gi.State.Peek() is GameStateChooseBowler);

            // Match menu RESUME -> the saved row -> LOAD.
            gi.RemoveAllStates();
            // The sides are swapped before loading. The checks at the end then pass only if the
            // load puts the saved sides back.
            TeamManager.Instance.BattingTeam = bowl; TeamManager.Instance.BowlingTeam = bat;
            GameStateResumeMenu resume = new GameStateResumeMenu();
            gi.AddState(resume, true);
            Dictionary<int, string> names = (Dictionary<int, string>)Field(resume, "names");
            // Finds the menu row whose file is the slot just written. First throws if the resume
            // menu does not list it.
            int row = names.First(n => n.Value == slot).Key;
            typeof(GameStateResumeMenu).GetField("selected", ANY).SetValue(resume, "" + row);
            // Rebuilds the options after the selection was set behind the menu's back, so the LOAD
            // option exists where Click looks for it.
            resume.CreateMenu();
            Click(gi, "LOAD");
            // Zero in the private error field means the load recorded no error.
            Assert.Equal(0, (int)Field(resume, "error"));
            Assert.True(gi.State.Peek() is GameStateChooseDelivery || gi.State.Peek() is GameStateChooseBowler);
            Frame(gi); // the resumed match draws its pitch
            Assert.Equal(bat, TeamManager.Instance.BattingTeam);
            Assert.Equal(bowl, TeamManager.Instance.BowlingTeam);
        }

        [Fact]
        public void ASavedPlayerWithOneInjuryAndNoDurabilityLoadsBack()
        {
            Start();
            PlayerDescriptionManager players = PlayerDescriptionManager.Instance;
            players.Load(Game.APPFOLDER + "\\data\\players.bdb");
            string name = players.List.Keys.First();
            PlayerDescription p = players.List[name];
            // Both durability lists are emptied, so the saved player has injury entries but no
            // durability data at all.
            p.Durability.Clear();
            p.MaxDurability.Clear();
            p.InjuryHistory.Add("Hamstring");
            p.InjuryDate.Add(new DateTime(2020, 3, 14));
            p.InjuryDuration.Add(21);

            MemoryStream saved = new MemoryStream();
            StreamWriter w = new StreamWriter(saved);
            players.Save(w, name);
            // StreamWriter buffers its output. Without Flush the memory stream could still be
            // empty when it is read back.
            w.Flush();
            // The player is removed first, so the lookup after LoadSingle can only find the player
            // that the load added.
            players.List.Remove(name);
            // The stream is rewound to the start. After writing it sits at the end, and the reader
            // would see nothing.
            saved.Position = 0;
            players.LoadSingle(new StreamReader(saved));

            PlayerDescription back = players.List[name];
            Assert.Equal(new[] { "Hamstring" }, back.InjuryHistory);
            Assert.Equal(new[] { new DateTime(2020, 3, 14) }, back.InjuryDate);
            Assert.Equal(new[] { 21 }, back.InjuryDuration);
            Assert.Empty(back.Durability);
        }

        [Fact]
        public void ResumeMenuListsAZeroLengthSaveAsEmpty()
        {
            Start();
            string slot = Game.APPFOLDER + "\\saves\\" + PROFILE.Replace(' ', '_') + "\\interrupted.sv";
            // An empty file in the profile's save folder. The finally block deletes it, so the
            // slot lists that later tests see are unchanged.
            File.WriteAllText(slot, "");
            try
            {
                GameStateResumeMenu resume = new GameStateResumeMenu();
                // The constructor alone fills the private files map, with no frame run.
                Dictionary<string, string> files = (Dictionary<string, string>)Field(resume, "files");
                Assert.Equal("EMPTY", files.Single(f => f.Key.EndsWith("interrupted.sv")).Value);
            }
            finally
            {
                File.Delete(slot);
            }
        }

        [Fact]
        public void SquadSlotsAreFilledWithoutOverwritingASavedSquad()
        {
            Start();
            string folder = Game.APPFOLDER + "\\squads\\" + PROFILE.Replace(' ', '_');
            // The folder is deleted and recreated, so slot 0 below is the only file in it.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "\\squad0.sv", "India - T20 @ 1/1/2020 - 10:00\r\n");
            // Constructing the screen is enough to fill the slots. The assertions then require
            // slot 0's header to be kept and the folder to end up with 20 .sv files.
            new GameStateSquadManagement(0, new List<string>(), "India");
            Assert.Equal("India - T20 @ 1/1/2020 - 10:00", File.ReadAllLines(folder + "\\squad0.sv")[0]);
            Assert.Equal(20, Directory.GetFiles(folder, "*.sv").Length);
        }

        /// <summary>Match menu NET PRACTICE, up to the practice's first screen.</summary>
        static GameInstance StartNetPractice()
        {
            GameInstance gi = Start();
            gi.RemoveAllStates();
            gi.AddState(new GameStateMatchMenu(), true);
            // One frame first, so the menu's options have their rectangles before Click aims at
            // one.
            Frame(gi);
            Click(gi, "NET PRACTICE");
            // Gives the net practice screen up to 5 frames to hand over to the practice's first
            // screen. The loop stops as soon as another screen is on top.
            for (int i = 0; i < 5 && gi.State.Peek() is GameStateNetPractice; i++)
                Frame(gi);
            return gi;
        }

        [Fact]
        public void NetPracticeLoadsTheBattingTutorial()
        {
            GameInstance gi = StartNetPractice();
            Assert.Equal(GameInstance.PracticeMode.Batting, gi.IsPracticing);
            Assert.True(gi.State.Peek() is GameStateChooseBowler || gi.State.Peek() is GameStateChooseDelivery);
            Assert.Equal(TeamManager.Control.HumanKeyboard, TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam]);
            Assert.False(string.IsNullOrEmpty(gi.Batsman[0].Name));

            // Ball after ball batted with the stroke keys (front foot and "up" as it comes within
            // reach), stepped as the game's loop steps practice (about 1.5 ms of game time a
            // frame): each stroke that meets the ball counts towards TIMED, RATING and the last
            // results, and after each hit the next ball comes.
            Player bat = gi.Batsman[0];
            // At most 12000 frames of 1.5 ms each, which is 18000 ms of game time. The loop stops
            // as soon as three balls have been faced.
            for (int i = 0; i < 12000 && bat.Faced < 3; i++)
            {
                bool near = gi.State.Peek() is GameStateDeliver && Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y - bat.Position.Y < 120;
                // The stroke keys are released whenever the ball is not near, so each ball gets a
                // new press rather than one held from the ball before.
                SDL.SetKey(OptionsManager.Instance.KeyB1, near);
                SDL.SetKey(OptionsManager.Instance.KeyW, near);
                // SPACE is pressed on alternate frames only during the run-up, as in StartMatch.
                SDL.SetKey(Sdl.SDLK_SPACE, gi.State.Peek() is GameStateRunUp && i % 2 == 0);
                Frame(gi, 1.5f);
            }
            Assert.Equal(3, bat.Faced);
            // Three balls faced and three scoring strokes. A score of at most 3 allows anything
            // from no runs to one run a ball, and each ball adds one entry to netHistory.
            Assert.Equal(3, bat.ScoreCount);
            Assert.InRange(bat.Score, 0f, 3f);
            Assert.Equal(3, gi.netHistory.Count);
        }

        [Fact]
        public void QuitCancelledInNetPracticeLeavesThePracticeGoingOn()
        {
            GameInstance gi = StartNetPractice();
            // Escape in the nets, QUIT, then NO on the confirmation.
            gi.AddState(new GameStateInGameMenu(), false);
            Frame(gi);
            Click(gi, "QUIT");
            Click(gi, "NO");
            Assert.Equal(GameInstance.PracticeMode.Batting, gi.IsPracticing);
            // QUIT, then YES, leaves the practice for the main menu.
            Frame(gi);
            Click(gi, "QUIT");
            Click(gi, "YES");
            Assert.Equal(GameInstance.PracticeMode.None, gi.IsPracticing);
            Assert.IsType<GameStateMainMenu>(gi.State.Peek());
            gi.RemoveAllStates();
        }

        [Fact]
        public void RandomTeamsOfATypeWithNoTeamsChooseNone()
        {
            GameInstance gi = Start();
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            // The game's data has no IPL team, so the page of that type is empty.
            GameStateTeamSelection teams = new GameStateTeamSelection(); teams.Parent = gi; teams.Type = Team.TeamType.IPL;
            teams.ChooseRandom();
            // With no team of that type, the random choice leaves the private selection list
            // empty.
            Assert.Empty((List<string>)Field(teams, "selected"));
        }

        [Fact]
        public void ChallengesListPlayAndUnlock()
        {
            GameInstance gi = Start();
            // A static flag shared by all tests. It is set only inside the try, and the finally
            // block clears it even when an assertion fails.
            GameInstance._isRegistered = true;
            try
            {
                // Clearing the stored history leaves only the first challenge unlocked, as the
                // next assertions check.
                DatabaseManager.Instance.ExecuteCommand("main", "delete from challenge_history");
                gi.RemoveAllStates();
                GameStateChallengeMenu menu = new GameStateChallengeMenu();
                gi.AddState(menu, true);
                Dictionary<string, bool> unlocked = (Dictionary<string, bool>)Field(menu, "unlocked");
                Assert.True(unlocked["FIRST CHASE"]);
                Assert.False(unlocked["SECOND CHASE"]);

                // Select the first challenge and PLAY it.
                typeof(GameStateChallengeMenu).GetField("selected", ANY).SetValue(menu, "FIRST CHASE");
                menu.CreateMenu();
                Frame(gi);
                Click(gi, "PLAY");
                Assert.Equal(0, (int)Field(menu, "error"));
                Assert.True(gi.IsChallenge);
                Assert.Equal("FIRST CHASE", gi.ChallengeName);
                Assert.IsType<GameStateChooseBowler>(gi.State.Peek());
                Assert.Equal(1, gi.InningNumber);

                // Won: the end of match shows the challenge dialog, which stores the win and
                // unlocks the challenge that names it.
                GameStateChallengeDialog dialog = new GameStateChallengeDialog();
                dialog.Parent = gi;
                gi.State.Push(dialog);
                dialog.ProcessInput(16f);
                Assert.Contains("SECOND CHASE", (List<string>)Field(dialog, "challenges"));
                gi.RemoveAllStates();
                // A new menu reads the unlock state again at construction. This is how the test
                // shows the stored win unlocked the second challenge.
                menu = new GameStateChallengeMenu();
                gi.AddState(menu, true);
                Assert.True(((Dictionary<string, bool>)Field(menu, "unlocked"))["SECOND CHASE"]);
            }
            finally
            {
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void LineupSlotsAreToppedUpWithoutLosingASavedLineup()
        {
            Start();
            string slots = Game.APPFOLDER + "\\lineups\\" + PROFILE.Replace(' ', '_');
            Directory.CreateDirectory(slots);
            // Only the files are deleted, so the folder holds just the one saved lineup before the
            // screen tops up the slots to 20.
            foreach (string f in Directory.GetFiles(slots))
                File.Delete(f);
            File.WriteAllLines(slots + "\\lineup0.sv", new[] { "A - T20 @ 1/1/2020 - 10:00", "P1" });
            new GameStateLineupManagement(0, new List<string>(), "A");
            Assert.Equal("A - T20 @ 1/1/2020 - 10:00", File.ReadAllLines(slots + "\\lineup0.sv")[0]);
            Assert.Equal(20, Directory.GetFiles(slots, "*.sv").Length);
        }

        [Fact]
        public void ASimulatedTossIsWonByTheComputerBowlingSideAboutOneTimeInTen()
        {
            GameInstance gi = Start();
            StartMatch(gi);
            string managed = TeamManager.Instance.BattingTeam, cpu = TeamManager.Instance.BowlingTeam;
            // The batting side is put under management control for the tosses, and the finally
            // block gives it back to the CPU.
            TeamManager.Instance.Controls[managed] = TeamManager.Control.Manage;
            int cpuWins = 0;
            try
            {
                for (int i = 0; i < 200; i++)
                {
                    // Both sides are restored before each toss because a toss can change which
                    // side bats. A new toss state on a cleared stack then decides once, on a
                    // single ProcessInput.
                    TeamManager.Instance.BattingTeam = managed;
                    TeamManager.Instance.BowlingTeam = cpu;
                    gi.State.Clear();
                    gi.AddState(new GameStateToss(), true);
                    gi.State.Peek().ProcessInput(16f);
                    if (TeamManager.Instance.WonToss == cpu)
                        cpuWins++;
                }
                // Accepts between 1 and 50 CPU wins in 200 tosses, from 0.5% to 25%. This is a
                // wide band around the 20 wins that one in ten would give, so chance rarely fails
                // the test.
                Assert.InRange(cpuWins, 1, 50);
            }
            finally
            {
                TeamManager.Instance.Controls[managed] = TeamManager.Control.CPU;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void FileMenuListsAnEmptySaveFileAsEmpty()
        {
            Start();
            string empty = Game.APPFOLDER + "\\saves\\" + PROFILE.Replace(' ', '_') + "\\interrupted.sv";
            File.WriteAllText(empty, "");
            try
            {
                GameStateFileMenu file = new GameStateFileMenu();
                Assert.Contains((Dictionary<string, string>)Field(file, "files"), f => f.Key.EndsWith("interrupted.sv") && f.Value == "EMPTY");
            }
            finally
            {
                File.Delete(empty);
            }
        }

        [Fact]
        public void ANewInningAddsASharedStatsFilesRowsAndRunsNoOtherLine()
        {
            GameInstance gi = Start();
            StartMatch(gi);
            // The query counts only the two rows this test adds, so other rows in batting_history
            // do not affect the result.
            string shared = Game.APPFOLDER + "\\share\\Other-stats", rows = "select count(*) from batting_history where player in (\"Local Batsman\", \"Shared Batsman\")";
            // The index file is copied before the test and written back in finally. If it did not
            // exist, an empty file is left in its place.
            string[] idx = File.Exists("share.idx") ? File.ReadAllLines("share.idx") : new string[0];
            bool share = OptionsManager.Instance.ShareStats;
            try
            {
                DatabaseManager.Instance.ExecuteCommand("main", "insert into batting_history(player, team, mode, runs, balls, fours, sixes, not_out) values(\"Local Batsman\", \"Local XI\", 1, 10, 12, 1, 0, 0)");
                // Another profile's file: its new row, then the command its owner's cumulative CLEAR runs.
                File.WriteAllLines(shared, new[] { "insert into batting_history values(null, \"Shared Batsman\", \"Shared XI\", 1, 71, 50, 8, 1, 0)", "delete from batting_history where mode = 1" });
                OptionsManager.Instance.ShareStats = true;
                gi.NewInning();
                // A count of 2 means the local row is kept and the shared insert ran, while the
                // shared delete did not. The first cell is turned into a string, so the check does
                // not depend on the database's numeric type.
                Assert.Equal("2", DatabaseManager.Instance.ExecuteQuery("main", rows)[0][0] + "");
            }
            finally
            {
                OptionsManager.Instance.ShareStats = share;
                File.Delete(shared);
                File.WriteAllLines("share.idx", idx);
                DatabaseManager.Instance.ExecuteCommand("main", "delete from batting_history where player in (\"Local Batsman\", \"Shared Batsman\")");
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void BattingOrderBuiltToLoadTeamsListsTheBattingSide()
        {
            GameInstance gi = Start();
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            string bat = TeamManager.Instance.TeamList.Keys.First();
            TeamManager.Instance.BattingTeam = bat;
            TeamManager.Instance.Controls[bat] = TeamManager.Control.HumanKeyboard;
            gi.RemoveAllStates();
            gi.AddState(new GameStateBattingOrder(false), true);
            Frame(gi);
            // The first row of the private list must begin with the batting side's first player,
            // which shows the screen built its list from the loaded teams.
            Assert.StartsWith(TeamManager.Instance.TeamList[bat].Players[0], ((List<MenuList>)Field(gi.State.Peek(), "list"))[0].Text);
            gi.RemoveAllStates();
        }

        [Fact]
        public void SelectKeeperBuiltToLoadTeamsListsTheBattingSidesKeepers()
        {
            GameInstance gi = Start();
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            // Picks the first team that has at least one keeper. The lookup throws if a squad
            // names a player missing from the player list.
            string bat = TeamManager.Instance.TeamList.Keys.First(t => TeamManager.Instance.TeamList[t].Players.Any(p => PlayerDescriptionManager.Instance.List[p].Keeper));
            TeamManager.Instance.BattingTeam = bat;
            TeamManager.Instance.Controls[bat] = TeamManager.Control.HumanKeyboard;
            gi.RemoveAllStates();
            gi.AddState(new GameStateSelectKeeper(false), true);
            Frame(gi);
            Assert.NotEmpty((List<MenuList>)Field(gi.State.Peek(), "list"));
            gi.RemoveAllStates();
        }

        [Fact]
        public void ABowlersStateSentAfterHisRunUpReadsBackHisApproach()
        {
            GameInstance gi = Start();
            StartMatch(gi);
            // Frames run, up to 20000, until the delivery screen is on top and the ball has
            // bounced, which means the bowler has finished his run-up.
            for (int i = 0; i < 20000 && !(gi.State.Peek() is GameStateDeliver && Ball.Instance.Bounced); i++)
            {
                SDL.SetKey(Sdl.SDLK_SPACE, gi.State.Peek() is GameStateRunUp && i % 2 == 0);
                Frame(gi);
            }
            // The side he ran in on, as the delivery screen keeps it, in the state sent to the other side.
            gi.Bowler.LastApproach = 12.5f;
            System.Text.StringBuilder sent = new System.Text.StringBuilder();
            gi.Bowler.Serialize(sent);
            gi.Bowler.LastApproach = 0;
            gi.Bowler.Deserialize(new StringReader(sent.ToString()));
            Assert.Equal(12.5f, gi.Bowler.LastApproach);
            gi.RemoveAllStates();
        }

        [Fact]
        public void CloudNoiseWithHalfTheAmplitudeIsHalfAsStrong()
        {
            // The clouds' noise: 7 octaves from frequency 0.015 at persistence 0.65.
            PerlinNoise noise = new PerlinNoise(256, 256);
            int seen = 0;
            // Samples the diagonal, with x and y both equal to 0 to 255.
            for (int x = 0; x < 256; x++)
            {
                float full = noise.PerlinNoise2D(x, x, 0.015f, 0.65f, 7, 1f);
                // Only samples strictly between 0 and 1 are compared at half amplitude.
                if (full > 0 && full < 1)
                {
                    seen++;
                    // Equal to 5 decimal places, which allows float rounding across the octaves.
                    Assert.Equal(full / 2, noise.PerlinNoise2D(x, x, 0.015f, 0.65f, 7, 0.5f), 5);
                }
            }
            // At least one sample must have been compared, so the test cannot pass with no
            // comparisons made.
            Assert.NotEqual(0, seen);
        }
    }
}
