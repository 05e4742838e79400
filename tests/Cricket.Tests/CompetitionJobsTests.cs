using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cricket.Main;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Resources.Fonts;
using Tao.Sdl;
using OpenGL = global::Utility.Graphics.OpenGL;
using SDL = global::Utility.Input.SDL;
using Xunit;

namespace Cricket.Tests
{
    /// <summary>
    /// Domestic league, series, tournament and career, each through the game's own states and
    /// managers on the game's window (run under xvfb-run). Jobs behind the licence check are tried
    /// with the registered state set by the test, as the brief allows; no key is made.
    /// </summary>
    [Collection("Game singletons")]
    public class CompetitionJobsTests
    {

        static GameInstance Start() { return MatchJobsTests.Start("Competition Jobs"); }

        [Fact]
        public void ATournamentBackupReadFromItsFileKeepsTheMode()
        {
            TournamentBackup backup = new TournamentBackup
            {
                mode = GameInstance.GameMode.T20,
                career = new Dictionary<string, Dictionary<GameInstance.GameMode, CareerDescription>>(),
                prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>(),
                teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>(),
                fixture = new Dictionary<string, List<TournamentFixture>>(),
                gameNumber = new Dictionary<string, int>(),
                tournamentResult = new List<string>(),
                stats = new Dictionary<string, TournamentStats>()
            };
            MemoryStream saved = new MemoryStream();
            StreamWriter writer = new StreamWriter(saved);
            backup.Save(writer);
            writer.Flush();
            string text = System.Text.Encoding.UTF8.GetString(saved.ToArray());
            Func<string, TournamentBackup> load = t =>
            {
                TournamentBackup b = new TournamentBackup();
                b.Load(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(t))));
                return b;
            };
            Assert.Equal(GameInstance.GameMode.T20, load(text).mode);
            // A file written before the mode was saved still loads.
            load(text.Substring(text.IndexOf('\n') + 1));
        }

        [Fact]
        public void DomesticSeriesTournamentAndCareerRunFromTheirScreens()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            try
            {
                // Domestic league: ModeMenu's DOMESTIC LEAGUE flags, then the selection menu's PLAY.
                gi.IsCareer = false; gi.IsTournament = false; gi.IsSeries = true;
                gi.RemoveAllStates();
                gi.AddState(new GameStateDomesticSelectionMenu(), true);
                Domestic d = DomesticManager.Instance.DomesticList["Twin Isles Cup"];
                gi.Mode = d.Type;
                gi.TournamentTeams = d.Teams.Count;
                gi.TournamentLocation = d.Location.ToUpper();
                gi.DomesticLeague = "Twin Isles Cup";
                gi.TournamentPools = d.Games[d.StageSequence[0]].Keys.Count;
                gi.ClearTeam();
                gi.IsCustom = false;
                gi.RemoveState();
                gi.GenerateDomesticFixtures();
                Assert.Equal(2, gi.TournamentFixtures["A"].Count);
                Assert.Equal("Avalon", gi.GetNextGame("A").Team1);
                GameStateTournamentView view = new GameStateTournamentView();
                gi.AddState(view, true);
                string standings = Game.APPFOLDER + "\\reports\\tournament_standings-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv";
                File.Delete(standings);
                view.Export();
                string csv = File.ReadAllText(standings);
                Assert.Contains("STAGE=League", csv);
                Assert.Contains("Avalon", csv);

                // Series and tournament descriptions, as their selection menus read them.
                Assert.Contains(SeriesDescriptionManager.Instance.Series, s => s.Name == "Twin Isles Series");
                SeriesDescription trophy = SeriesDescriptionManager.Instance.Tournaments.Single();
                gi.DomesticLeague = "";
                gi.IsSeries = true;
                gi.SeriesGames = 3;
                gi.ClearTeam();
                foreach (string t in trophy.Teams)
                    gi.AddTeam("A", t, TeamManager.Control.CPU);
                gi.GenerateFixtures(3);
                Assert.Equal(3, gi.TournamentFixtures["A"].Count);

                // Career: the career menu's START (player, academy, first domestic season).
                PlayerDescription pd = TeamManager.Instance.GeneratePlayer("Zed Hero", "Avalon", 0, 0.6f, 0.05f, true);
                TeamManager.Instance.GenerateCareer(null, null, "Avalon", 0, 0.6f, 0.05f, pd, "Zed Hero", 18, 4);
                gi.careerItem = new System.Collections.Generic.List<CareerItem>();
                gi.careerSponsorship = new System.Collections.Generic.List<CareerSponsorship>();
                gi.backup = new TournamentBackup();
                gi.calendarYear = 2026; gi.calendarMonth = 11; gi.calendarDay = 1;
                gi.RemoveAllStates();
                gi.GenerateNextDomesticSeries(GameInstance.GameMode.T20);
                Assert.IsType<GameStateTournamentView>(gi.State.Peek());
                Assert.Equal("Avalon Academy", gi.FindPlayerTeam());
                Assert.True(gi.TournamentFixtures["A"].Count >= 2);

                // Sponsorship offer, character sheet, and a shop purchase.
                gi.OfferSponsorship();
                Assert.True(gi.careerSponsorship.Count <= SponsorshipDescriptionManager.Instance.List.Count);
                gi.AddState(new GameStateCharSheet("Zed Hero"), true);
                PlayerDescription me = PlayerDescriptionManager.Instance.List[gi.FindCareerPlayer()];
                me.Money = 1000;
                int cost = EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat]["Willow Works Pro Bat"].Cost;
                me.AddEquipment("Willow Works Pro Bat", EquipmentDescription.EQUIPMENT_TYPE.bat);
                me.Money -= cost;
                Assert.Equal("Willow Works Pro Bat", me.Equipment[0]);
                Assert.Equal(1000 - cost, me.Money);
            }
            finally
            {
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        /// <summary>Points at (x, y) and presses the left button for one frame, as SDL.Update leaves it.</summary>
        internal static void ClickAt(GameInstance gi, int x, int y)
        {
            SDL.UseGamepad = false;
            SDL.Update();
            MatchJobsTests.SetInput("mouseX", x);
            MatchJobsTests.SetInput("mouseY", y);
            gi.State.Peek().ProcessInput(16f);
            MatchJobsTests.SetInput("leftButton", true);
            MatchJobsTests.SetInput("oldLeftButton", false);
            MatchJobsTests.Frame(gi);
        }

        static void Click(GameInstance gi, Func<MenuOption, bool> which)
        {
            MenuOption o = ((IEnumerable)MatchJobsTests.Field(gi.State.Peek(), "option")).Cast<MenuOption>().First(which);
            ClickAt(gi, (o.x1 + o.x2) / 2, (o.y1 + o.y2) / 2);
        }

        [Fact]
        public void CareerTrainsShopsAndSkipsAFixtureFromTheHub()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                StartCareer(gi);
                Assert.IsType<GameStateTournamentView>(gi.State.Peek());
                PlayerDescription me = PlayerDescriptionManager.Instance.List["Zed Hero"];

                // CAREER -> character sheet TRAIN: one slot moved from weights to batting.
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "CAREER");
                Assert.IsType<GameStateCharSheet>(gi.State.Peek());
                MatchJobsTests.Frame(gi);
                // Its BATTING FORM and BOWLING FORM sliders read inside the range they draw.
                List<MenuSlider> forms = ((List<MenuSlider>)MatchJobsTests.Field(gi.State.Peek(), "list")).FindAll(s => s.Min == GameStateEndOfMatch.MIN_FORM);
                Assert.Equal(2, forms.Count);
                Assert.All(forms, s => Assert.InRange(s.Value, s.Min, s.Max));
                Click(gi, o => o.Text == "TRAIN");
                int batting = me.TrainBatting;
                Click(gi, o => o.Index == 50);
                Click(gi, o => o.Index == 57);
                Assert.Equal(batting + 1, me.TrainBatting);

                // EQUIP -> SHOP: the first bat bought (YES), paid for, and shown on the sheet.
                me.Money = 1000;
                Click(gi, o => o.Text == "EQUIP");
                Click(gi, o => o.Text == "SHOP");
                Assert.IsType<GameStateShop>(gi.State.Peek());
                MatchJobsTests.Frame(gi);
                ClickAt(gi, OpenGL.Width - 100, 90 + FontManager.Instance.GetFont(".\\textures\\font_default.png").MeasureString("P")[1] / 2);
                string bat = ((List<string>)MatchJobsTests.Field(gi.State.Peek(), "valid"))[0];
                ClickAt(gi, OpenGL.Width / 2 - 52, OpenGL.Height / 2 + 18);
                Assert.Equal(bat, me.Equipment[0]);
                Assert.Equal(1000 - EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat][bat].Cost, me.Money);
                Click(gi, o => o.Text == "RETURN");
                Click(gi, o => o.Text == "EQUIP");
                Assert.Contains(((IEnumerable)MatchJobsTests.Field(gi.State.Peek(), "option")).Cast<MenuOption>(), o => o.Text == bat);
                Click(gi, o => o.Text == "RETURN");

                // SKIP: the next all-CPU fixture is quick-simulated through the match states and
                // the hub comes back with its result; the career player, not playing, trains.
                TournamentFixture first = gi.GetNextGame("A");
                float timing = me.OriginalTiming;
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "SKIP");
                for (int i = 0; i < 100000 && !(gi.State.Peek() is GameStateTournamentView && gi.TournamentResult.Count > 0); i++)
                {
                    GameState s = gi.State.Peek();
                    if (s is GameStateDialog)
                        Click(gi, o => o.Text == "NO");
                    else if (gi.QuickSim && !(s is GameStateMenu) && !(s is GameStateEndOfMatch))
                    {
                        // As GameInstance.Loop steps a quick simulation: update only, no drawing.
                        gi.UpdateOnly(2f);
                        s.ProcessInput(2f);
                        gi.Simulation.ProcessInput(2f);
                        SDL.Update();
                    }
                    else
                        MatchJobsTests.Frame(gi);
                }
                Assert.Single(gi.TournamentResult);
                Assert.NotSame(first, gi.GetNextGame("A"));
                Assert.True(gi.IsPlayerInTeam(gi.GetNextGame("A").Team1) || gi.IsPlayerInTeam(gi.GetNextGame("A").Team2));
                Assert.All(TeamManager.Instance.TeamList[first.Team1].Players, p => Assert.Equal(1, PlayerDescriptionManager.Instance.List[p].career[GameInstance.GameMode.T20].matches));
                Assert.True(me.OriginalTiming > timing);
                // The shipped and generated players of the sides not playing train too, each keeping a skill a bowler is picked by.
                Assert.All(PlayerDescriptionManager.Instance.List, p => Assert.True(p.Value.OriginalSkill > 0 && p.Value.OriginalTiming > 0, p.Key));
            }
            finally
            {
                done = true;
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }

        [Fact]
        public void CareerSeasonEndShortOfAMoveUpOffersAClubOfTheLeague()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                // The season put at its end with the player short of a move up but above the
                // other sides' batting: RETURN offers him the league's clubs, not the national
                // sides; he takes one and the next series has him in its fixtures.
                StartCareer(gi);
                PlayerDescription me = PlayerDescriptionManager.Instance.List["Zed Hero"];
                gi.Mode = GameInstance.GameMode.Test;
                gi.IsTouramentDone = true;
                me.Popularity = 1000; me.OriginalTiming = 69;
                string club = TakeOffer(gi);
                Assert.Equal(club, me.History.Last());
                Assert.Equal(Team.TeamType.Domestic, TeamManager.Instance.TeamList[club].Type);
                Assert.Contains(gi.TournamentFixtures["A"], f => f.Team1 == club || f.Team2 == club);
            }
            finally
            {
                done = true;
                EndCareer(gi);
            }
        }

        [Fact]
        public void CareerPlaysTheUsersOwnFixtureFromTheHub()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                // The academy's league is it and one club, so the first fixture is the user's own:
                // PLAY, and the match runs in the game's loop. The user presses a key (real X
                // input, which the loop reads) for the screens before the first ball and at each
                // ball his player faces, until an over is bowled (or two minutes have gone); then
                // the loop is let go.
                StartCareer(gi, "Borealis Rovers");
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "PLAY");
                Func<bool> bowled = () => gi.InningStatistics[0] != null && gi.InningStatistics[0].Over.Count > 0;
                Assert.False(bowled());
                DateTime giveUp = DateTime.Now.AddMinutes(2);
                Thread user = new Thread(() => { IntPtr dpy = GameStartTests.XOpenDisplay(null); uint space = GameStartTests.XKeysymToKeycode(dpy, GameStartTests.XStringToKeysym("space")); while (!done) { try { if (bowled() || DateTime.Now > giveUp) gi.RemoveAllStates(); else if (!(gi.State.Peek() is GameStateDeliver)) { GameStartTests.XTestFakeKeyEvent(dpy, space, true, 0); GameStartTests.XFlush(dpy); Thread.Sleep(100); GameStartTests.XTestFakeKeyEvent(dpy, space, false, 0); GameStartTests.XFlush(dpy); } } catch (InvalidOperationException) { } Thread.Sleep(100); } GameStartTests.XCloseDisplay(dpy); });
                user.IsBackground = true;
                user.Start();
                // A pass of the loop may still be under way when the stack is emptied.
                try { gi.Loop(); } catch (InvalidOperationException) when (bowled()) { }
                Assert.True(bowled());
                Assert.True(gi.IsPlayerInTeam(TeamManager.Instance.BattingTeam) || gi.IsPlayerInTeam(TeamManager.Instance.BowlingTeam));
            }
            finally
            {
                done = true;
                EndCareer(gi);
            }
        }

        [Fact]
        public void ACareerAcademySimulatedForTwentyOversRunsOnTenBalls()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                // The user's own fixture, simulated from the run-up, until it ends or the academy's
                // generated batsmen have run on ten balls: a ball is run when its GameStateDeliver
                // counts a run (runs, as they reach their creases); a boundary is scored by
                // GameStateBoundary and counts none there.
                StartCareer(gi, "Borealis Rovers");
                string academy = gi.FindPlayerTeam();
                HashSet<GameStateDeliver> run = new HashSet<GameStateDeliver>();
                PlaySeries(gi, () =>
                {
                    if (gi.State.Peek() is GameStateDeliver d && d.runs > 0 && TeamManager.Instance.BattingTeam == academy)
                        run.Add(d);
                    return run.Count >= 10 || gi.State.Peek() is GameStateTournamentView && gi.TournamentResult.Count > 0;
                });
                Assert.True(run.Count >= 10, academy + " ran on " + run.Count + " balls");
            }
            finally
            {
                done = true;
                EndCareer(gi);
            }
        }

        /// <summary>Leaves the career: the stack emptied and the install's players and teams back for the other tests in this host.</summary>
        static void EndCareer(GameInstance gi)
        {
            GameInstance._isRegistered = false;
            gi.RemoveAllStates();
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
        }

        /// <summary>Career menu: a name typed in, then START, to the career hub of a league without the clubs given.</summary>
        static void StartCareer(GameInstance gi, params string[] without)
        {
            gi.RemoveAllStates();
            GameStateCareerMenu menu = new GameStateCareerMenu();
            gi.AddState(menu, true);
            foreach (string club in without)
                TeamManager.Instance.TeamList.Remove(club);
            MatchJobsTests.Frame(gi);
            typeof(GameStateCareerMenu).GetField("n", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, "Zed Hero");
            typeof(GameStateCareerMenu).GetMethod("CreateMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null);
            Click(gi, o => o.Text == "START");
        }

        static volatile bool offering;

        /// <summary>RETURN at a career season's end with the offer screen's middle offer taken; the player's club after it.</summary>
        static string TakeOffer(GameInstance gi)
        {
            MatchJobsTests.Frame(gi);
            offering = true;
            Click(gi, o => o.Text == "RETURN");
            offering = false;
            return gi.FindPlayerTeam();
        }

        /// <summary>
        /// The game's modal notices (GameInstance.ModalMessage) wait for a click, which this gives;
        /// while offering, the transfer offer screen (its own loop) gets a real click on the middle
        /// offer row, then on ACCEPT.
        /// </summary>
        static void Clicker(GameInstance gi, Func<bool> done)
        {
            Thread clicker = new Thread(() => { IntPtr dpy = GameStartTests.XOpenDisplay(null); while (!done()) { try { if (gi.State.Peek() is GameStateMessage) MatchJobsTests.SetInput("leftButton", true); else if (offering) foreach (int[] at in new[] { new[] { OpenGL.Width / 2, OpenGL.Height / 2 - 25 }, new[] { OpenGL.Width / 2 - 52, OpenGL.Height - 15 } }) { GameStartTests.XTestFakeMotionEvent(dpy, -1, at[0], at[1], 0); GameStartTests.XTestFakeButtonEvent(dpy, 1, true, 0); GameStartTests.XFlush(dpy); Thread.Sleep(200); GameStartTests.XTestFakeButtonEvent(dpy, 1, false, 0); GameStartTests.XFlush(dpy); Thread.Sleep(200); } } catch (InvalidOperationException) { } Thread.Sleep(50); } GameStartTests.XCloseDisplay(dpy); });
            clicker.IsBackground = true;
            clicker.Start();
        }

        /// <summary>
        /// Plays the hub's fixtures as a user does until the series is done (or until the given
        /// point): SKIP when it may, else PLAY, and in the match the run-up's "Simulate inning"
        /// (career), after which the match is stepped as GameInstance.Loop steps a career match
        /// away from live action.
        /// </summary>
        static void PlaySeries(GameInstance gi, Func<bool> until = null)
        {
            for (int i = 0; i < 2000000 && !(until != null ? until() : gi.State.Peek() is GameStateTournamentView && gi.IsTouramentDone); i++)
            {
                GameState s = gi.State.Peek();
                bool play = s is GameStateChooseBowler || s is GameStateChooseBatsman || s is GameStateChooseDelivery || s is GameStateRunUp || s is GameStateDeliver || s is GameStateFallOfWicket;
                if (s is GameStateDialog)
                    Click(gi, o => o.Text == "YES");
                else if (s is GameStateTournamentView && !gi.SimulateUntilGame)
                {
                    MatchJobsTests.Frame(gi);
                    if (gi.State.Peek() == s && !gi.SimulateUntilGame && !gi.IsTouramentDone)
                        Click(gi, o => o.Text == (((IEnumerable)MatchJobsTests.Field(s, "option")).Cast<MenuOption>().First(m => m.Text == "SKIP").Disabled ? "PLAY" : "SKIP"));
                }
                else if ((s is GameStateMatchState || s is GameStateEndOfMatch) && !gi.QuickSim && ((ICollection)MatchJobsTests.Field(s, "option")).Count > 0)
                    Click(gi, o => o.Index == 0);
                else if (s is GameStateRunUp && gi.liveAction && ((IEnumerable)MatchJobsTests.Field(s, "option")).Cast<MenuOption>().Any(o => o.Index == 5))
                    Click(gi, o => o.Index == 5);
                else if ((gi.QuickSim || (play && !gi.liveAction)) && !(s is GameStateMenu) && !(s is GameStateEndOfMatch))
                {
                    bool q = gi.QuickSim;
                    gi.QuickSim = true;
                    gi.UpdateOnly(2f);
                    s.ProcessInput(2f);
                    gi.Simulation.ProcessInput(2f);
                    SDL.Update();
                    gi.QuickSim = q && gi.QuickSim;
                }
                else
                {
                    MatchJobsTests.SetInput("leftButton", s is GameStateMatchState && !gi.QuickSim);
                    SDL.SetKey(Sdl.SDLK_SPACE, i % 2 == 0);
                    MatchJobsTests.Frame(gi);
                }
            }
        }

        [Fact]
        public void CareerSeasonEndsInATransferAndTheNextSeries()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                // A shorter season: the academy's league is it and one club.
                StartCareer(gi, "Borealis Rovers");
                PlayerDescription me = PlayerDescriptionManager.Instance.List["Zed Hero"];
                me.Timing = 100;

                // T20 series to its end; RETURN brings the Pro45 series.
                PlaySeries(gi);
                Assert.Equal(GameInstance.GameMode.T20, gi.Mode);
                Assert.NotEmpty(gi.careerSponsorship);
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "RETURN");
                Assert.Equal(45, gi.MaximumOvers);
                Assert.False(gi.IsTouramentDone);

                // The Pro45 series is put at its end: RETURN brings the four-day series. Its first
                // match, played from the hub and simulated from the close of its last day, is
                // drawn, and the hub records the result.
                gi.IsTouramentDone = true;
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "RETURN");
                Assert.Equal(GameInstance.GameMode.Test, gi.Mode);
                PlaySeries(gi, () => gi.State.Peek() is GameStateChooseDelivery);
                gi.Day = gi.MaxDays;
                TimeManager.Instance.Time = 18 * 3600 - 300;
                gi.InningBreak = gi.lastInningBreak = 3;
                PlaySeries(gi, () => gi.State.Peek() is GameStateTournamentView && gi.TournamentResult.Count > 0);
                Assert.EndsWith("Match drawn", gi.TournamentResult.Single());
                Assert.Equal(1, gi.TeamList["A"][gi.FindPlayerTeam()].Draws);

                // The four-day series is put at its end, and RETURN ages the squads and offers
                // moves to clubs a level up (the player beats every baseline); one is accepted and
                // the next T20 series starts at the new club.
                gi.IsTouramentDone = true;
                me.Popularity = 1000; me.OriginalTiming = 99;
                string club = TakeOffer(gi);
                Assert.NotEqual("Avalon Academy", club);
                Assert.Equal(club, me.History.Last());
                Assert.Equal(GameInstance.GameMode.T20, gi.Mode);
                Assert.Contains(gi.TournamentFixtures["A"], f => f.Team1 == club || f.Team2 == club);
                MatchJobsTests.Frame(gi);
            }
            finally
            {
                done = true;
                EndCareer(gi);
            }
        }

        [Fact]
        public void CareerFinancesShowTheShareLeftOfASponsorshipPastItsMidpoint()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            bool done = false;
            Clicker(gi, () => done);
            try
            {
                // A four-month sponsorship three months in: CAREER -> FINANCES shows a quarter of it left.
                StartCareer(gi);
                gi.SimulateUntilGame = false; // as a SKIP in an earlier test may have left it
                gi.careerSponsorship.Clear();
                gi.careerSponsorship.Add(new CareerSponsorship() { Name = "Willow Works", Amount = 500, Duration = 4, Start = new DateTime(gi.calendarYear, gi.calendarMonth, gi.calendarDay).AddMonths(-3) });
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "CAREER");
                MatchJobsTests.Frame(gi);
                Click(gi, o => o.Text == "FINANCES");
                Assert.InRange(((List<MenuSlider>)MatchJobsTests.Field(gi.State.Peek(), "list")).Last().Value, 0.2f, 0.3f);
            }
            finally
            {
                done = true;
                EndCareer(gi);
            }
        }
    }
}
