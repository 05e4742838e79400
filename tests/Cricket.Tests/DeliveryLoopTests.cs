using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Main;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Xunit;
using Xunit.Abstractions;

namespace Cricket.Tests
{
    /// <summary>
    /// The delivery loop through the real states: ChooseDelivery (the computer sets its field and
    /// chooses the ball), RunUp, Deliver (release, the batsman's stroke, fielding and running),
    /// and back to ChooseDelivery through NextBall, until an over is bowled.
    /// </summary>
    [Collection("Game singletons")]
    public class DeliveryLoopTests
    {
        readonly ITestOutputHelper output;

        public DeliveryLoopTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        [Fact]
        public void TheComputerBowlsAnOverAndTheInningsRecordsIt()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            Assert.Empty(inning.Over.Where(o => o.ValidBalls > 0));
            string bowler = null;

            // Frames of the loop until the first over has six legal balls and the next over begins.
            Type last = null;
            int frames = 0;
            for (; frames < 20000; frames++)
            {
                if (gi.State.Peek().GetType() != last)
                {
                    last = gi.State.Peek().GetType();
                    output.WriteLine(frames + " " + last.Name + " overs " + inning.Over.Count + " balls " + inning.Over.Sum(o => o.ValidBalls) + " runs " + inning.Runs);
                }
                if (bowler == null && gi.State.Peek() is GameStateDeliver)
                    bowler = PlayerDescriptionManager.Instance.ActiveBowler;
                if (inning.Over.Count > 0 && inning.Over[0].ValidBalls >= 6 && gi.State.Peek() is GameStateChooseDelivery)
                    break;
                // "Press any key for next delivery...": the run-up waits for a key, which the
                // test gives every other frame (a press is a key down that was up).
                global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, gi.State.Peek() is GameStateRunUp && frames % 2 == 0);
                MatchJobsTests.Frame(gi);
            }
            Assert.True(inning.Over.Count > 0 && inning.Over[0].ValidBalls == 6, "an over of six legal balls after " + frames + " frames");
            OverStatistics over = inning.Over[0];
            Assert.NotNull(bowler);
            BowlerStatistics figures = inning.Bowler[bowler];
            Assert.Equal(over.ValidBalls, figures.Balls);
            Assert.Equal(over.Runs, figures.Runs + inning.Extras - figures.Wides - figures.NoBalls);
            Assert.Equal(over.Runs, inning.Runs);
            Assert.Equal(over.Wickets, inning.Wickets);
        }

        [Fact]
        public void TheUserBatsAnOverWithTheShotKeys()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            string team = TeamManager.Instance.BattingTeam;
            TeamManager.Instance.Controls[team] = TeamManager.Control.HumanKeyboard;
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            OptionsManager o = OptionsManager.Instance;
            int deliveries = 0, strokes = 0, chosen = 0;
            object last = null;
            for (int frames = 0; frames < 20000 && !(inning.Over.Count > 0 && gi.State.Peek() is GameStateChooseDelivery); frames++)
            {
                GameState s = gi.State.Peek();
                Player bat = gi.Batsman[inning.Facing];
                // Each ball is bowled at the striker standing at his crease.
                if (s != last && s is GameStateDeliver && ++deliveries > 0)
                    Assert.Equal(gi.Stumps[0].Position.Y + 5, bat.Position.Y);
                // The stroke the keys ask for, once per delivery (when it meets the ball, a run can
                // start within the frame and change the sub-state: the hit keeps its stroke).
                if (s is GameStateDeliver && (bat.SubState == Player.PlayerSubState.ShotStraightDrive || (string)MatchJobsTests.Field(s, "sshot") == "drive_straight") && (bool)MatchJobsTests.Field(s, "playedShot") && strokes < deliveries)
                    strokes++;
                last = s;
                // The front-foot key with "up" held as the ball comes within reach (in a 16 ms frame
                // the ball moves 0.4 times the bowler's ActualSpeed): a straight drive.
                bool near = s is GameStateDeliver && Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y - bat.Position.Y < 120;
                global::Utility.Input.SDL.SetKey(o.KeyB1, near);
                global::Utility.Input.SDL.SetKey(o.KeyW, near);
                global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, !(s is GameStateDeliver || s is GameStateChooseBatsman) && frames % 2 == 0);
                if (ClickNextBatsman(s, team, inning, frames % 2 == 0))
                    chosen++;
                MatchJobsTests.Frame(gi);
            }
            output.WriteLine("deliveries " + deliveries + " strokes " + strokes + " wickets " + inning.Wickets + " runs " + inning.Runs);
            Assert.Equal(6, inning.Over[0].ValidBalls);
            Assert.Equal(inning.Over[0].ValidBalls, inning.Batsman.Values.Sum(b => b.Balls));
            Assert.Equal(deliveries, strokes);
            Assert.Equal(2 + inning.Wickets, inning.BattingOrder.Count);
            Assert.True(inning.Wickets == 0 || chosen > 0, "the user chose the next batsman");
        }

        [Fact]
        public void ABackFootStrokeWithTheKeysCountsOnTheStrikersBackFoot()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
            ScreenJobsTests.PlayToFirstDelivery(gi);
            global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, false);
            GameStateDeliver d = (GameStateDeliver)gi.State.Peek();
            Player bat = gi.Batsman[gi.InningStatistics[gi.InningNumber].Facing];
            PlayerDescription striker = PlayerDescriptionManager.Instance.List[bat.Name];
            int front = striker.frontFoot, back = striker.backFoot;
            // The back-foot key with "up" held as the ball comes within reach: a back-foot straight drive.
            for (int i = 0; i < 2000 && !d.playedShot; i++)
            {
                bool near = Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y - bat.Position.Y < 120;
                global::Utility.Input.SDL.SetKey(OptionsManager.Instance.KeyB2, near);
                global::Utility.Input.SDL.SetKey(OptionsManager.Instance.KeyW, near);
                MatchJobsTests.Frame(gi);
            }
            global::Utility.Input.SDL.SetKey(OptionsManager.Instance.KeyB2, false);
            global::Utility.Input.SDL.SetKey(OptionsManager.Instance.KeyW, false);
            Assert.Equal(Player.PlayerSubState.ShotStraightDriveBack, bat.SubState);
            Assert.Equal(back + 1, striker.backFoot);
            Assert.Equal(front, striker.frontFoot);
        }

        /// <summary>After a wicket the user clicks the first player of his side who has not batted (press: the button goes down).</summary>
        static bool ClickNextBatsman(GameState s, string team, InningStatistics inning, bool press)
        {
            if (!(s is GameStateChooseBatsman) || MatchJobsTests.Field(s, "list") == null)
                return false;
            MenuList list = (MenuList)MatchJobsTests.Field(s, "list");
            int row = TeamManager.Instance.TeamList[team].Players.FindIndex(p => !inning.Batsman.ContainsKey(p) || inning.Batsman[p].Balls == 0 && inning.Batsman[p].HowOut.Length == 0 && p != inning.Batter1 && p != inning.Batter2);
            MatchJobsTests.SetInput("mouseX", (list.x1 + list.x2) / 2);
            MatchJobsTests.SetInput("mouseY", 80 + row * Math.Min(40, (global::Utility.Graphics.OpenGL.Height - 85) / 11) + 15);
            MatchJobsTests.SetInput("leftButton", press);
            return press;
        }

        [Fact]
        public void EveryDeliveryOfALiveMatchBattedWithTheKeysEnds()
        {
            GameInstance gi = MatchJobsTests.Start();
            OptionsManager o = OptionsManager.Instance;
            int[] strokeKeys = { o.KeyB1, o.KeyB2, o.KeyB3, o.KeyB4 };
            int[] dirKeys = { o.KeyA, o.KeyD, o.KeyW, o.KeyX, o.KeyZ, o.KeyC, o.KeyQ, o.KeyE };
            Random rnd = new Random(22);
            InningStatistics inning = null;
            string team = null;
            GameState ball = null;
            int balls = 0, runs = 0, ran = 0, ranBalls = 0, start = 0, stroke = 0, dir = 0;
            float at = 0;
            // 60 balls of quick T20s with the user batting (a new match when his side is all out),
            // a random stroke and direction held from a random moment of each ball, stepped as
            // GameInstance.Loop steps a drawn live match at the default speed (2.04 ms a frame).
            for (int frames = 0; balls < 60; frames++)
            {
                if (inning == null || inning.Wickets == 10)
                {
                    runs += inning == null ? 0 : inning.Runs;
                    MatchJobsTests.StartMatch(gi);
                    team = TeamManager.Instance.BattingTeam;
                    TeamManager.Instance.Controls[team] = TeamManager.Control.HumanKeyboard;
                    inning = gi.InningStatistics[gi.InningNumber];
                }
                GameState s = gi.State.Peek();
                if (s is GameStateDeliver && s != ball)
                {
                    ball = s;
                    start = frames;
                    balls++;
                    stroke = strokeKeys[rnd.Next(strokeKeys.Length)];
                    dir = dirKeys[rnd.Next(dirKeys.Length)];
                    at = 60 + (float)rnd.NextDouble() * 100;
                }
                // The balls on which the batsmen set off for a run.
                if (s == ball && ((GameStateDeliver)s).running && ran < balls)
                {
                    ran = balls;
                    ranBalls++;
                }
                // A delivery lasts seconds of game time; 15000 frames are half a minute.
                if (s == ball && frames - start > 15000)
                    Assert.True(false, "ball " + balls + " has not ended: the ball " + Ball.Instance.State + ", running " + ((GameStateDeliver)s).running);
                bool near = s is GameStateDeliver && Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y - gi.Batsman[inning.Facing].Position.Y < at;
                global::Utility.Input.SDL.SetKey(stroke, near);
                global::Utility.Input.SDL.SetKey(dir, near);
                global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, !(s is GameStateDeliver || s is GameStateChooseBatsman) && frames % 2 == 0);
                ClickNextBatsman(s, team, inning, frames % 2 == 0);
                MatchJobsTests.Frame(gi, 2.04f);
            }
            runs += inning.Runs;
            output.WriteLine("balls " + balls + " runs " + runs + " balls run on " + ranBalls);
            Assert.True(ranBalls > 0, "the batsmen ran");
        }

        [Fact]
        public void AThrowThatBreaksTheWicketRunsOutTheBatsmanShortOfHisGround()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            ScreenJobsTests.PlayToFirstDelivery(gi);
            GameStateDeliver d = (GameStateDeliver)gi.State.Peek();
            MatchJobsTests.Frame(gi, 2.04f);
            // The ball is struck to a fielder 50 in front of the striker's stumps and the run key
            // sends the batsmen off (in a frame of one step, before turning back is weighed).
            Player f = gi.Fielder[0];
            f.Position = new Vector3D(20, gi.Stumps[0].Position.Y + 50, 0);
            d.hit = true;
            Ball.Instance.State = Ball.BallState.Hit;
            Ball.Instance.Position = f.Position.Copy();
            Ball.Instance.Velocity = new Vector3D();
            d.forceRun = true;
            MatchJobsTests.Frame(gi, 1f);
            Assert.True(d.running);
            // Half way, too far on to turn back, the fielder has the ball: he throws it at the
            // stumps of the batsman with further to go, and the throw breaks the wicket.
            Player home = gi.Batsman.First(b => b.Velocity.Y < 0);
            home.Position.Y = -5;
            gi.Batsman.First(b => b != home).Position.Y = 0;
            Ball.Instance.State = Ball.BallState.Held;
            d.heldBy = 2;
            int runouts = PlayerDescriptionManager.Instance.List[f.Name].Runouts;
            for (int i = 0; i < 3000 && gi.State.Contains(d); i++)
                MatchJobsTests.Frame(gi, 2.04f);
            Assert.Equal("broken", gi.Stumps[0].Animation);
            Assert.Equal(runouts + 1, PlayerDescriptionManager.Instance.List[f.Name].Runouts);
            // Past the fall of wicket the ball is recorded: the batsman short of his ground is out.
            for (int i = 0; i < 200 && !(gi.State.Peek() is GameStateChooseBatsman); i++)
            {
                global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, i % 2 == 0);
                MatchJobsTests.Frame(gi);
            }
            BallStatistics last = inning.CurrentOver.Ball.Last();
            Assert.Equal(BallStatistics.BallResult.RunOut, last.Result);
            Assert.Equal(home.Name, last.ID);
            Assert.StartsWith("run out|(", inning.Batsman[home.Name].HowOut);
        }

        [Fact]
        public void TheTimingBarMarkerStopsWhereTheStrokeMetTheBall()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
            OptionsManager o = OptionsManager.Instance;
            bool bar = o.TimingBar;
            o.TimingBar = true;
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            // The red target's pixels left showing in the bar's row (the marker is drawn over it):
            // all of them unless the marker overlaps it, which reads PERFECT!.
            int w = 240, h = 60;
            byte[] px = new byte[w * h * 3];
            string marker = null, plain = null;
            Func<int> target = () =>
            {
                Tao.OpenGl.Gl.glReadPixels(global::Utility.Graphics.OpenGL.Width / 2 - 120, global::Utility.Graphics.OpenGL.Height - h, w, h, Tao.OpenGl.Gl.GL_RGB, Tao.OpenGl.Gl.GL_UNSIGNED_BYTE, px);
                return Enumerable.Range(0, h).Max(y => Enumerable.Range(0, w).Count(x => px[(y * w + x) * 3] > 100 && px[(y * w + x) * 3 + 1] < 50));
            };
            int early = -1, met = -1;
            float contact = 99, place = -1;
            try
            {
                for (int frames = 0; frames < 60000 && met == -1; frames++)
                {
                    GameState s = gi.State.Peek();
                    Player bat = gi.Batsman[inning.Facing];
                    // A forward defence played as soon as the ball is bowled, well before it reaches the
                    // contact height, stepped finer than the game's loop (about 2 ms a frame) as it comes on.
                    bool bowled = s is GameStateDeliver && Ball.Instance.State == Ball.BallState.Bowled;
                    bool played = bowled && (bool)MatchJobsTests.Field(s, "playedShot");
                    global::Utility.Input.SDL.SetKey(o.KeyB1, bowled);
                    global::Utility.Input.SDL.SetKey(o.KeyX, bowled);
                    global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, !(s is GameStateDeliver) && frames % 2 == 0);
                    MatchJobsTests.Frame(gi, bowled ? 0.5f : 16f);
                    float height = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Height;
                    if (early == -1 && !played && bowled && (bool)MatchJobsTests.Field(s, "playedShot") && Ball.Instance.Position.Y - bat.Position.Y - height > 64)
                    {
                        early = target();
                        place = ((GameStateDeliver)s).finalTimingIndicator;
                        // In the bar's row through the target: the marker's place and the bar right of the target.
                        int y = Enumerable.Range(0, h).First(r => px[(r * w + w / 2) * 3 + 1] < 50);
                        marker = BitConverter.ToString(px, (y * w + 6) * 3, 3);
                        plain = BitConverter.ToString(px, (y * w + w - 4) * 3, 3);
                    }
                    // The frame in which the stroke meets the ball at the contact height.
                    if (bowled && (bool)MatchJobsTests.Field(s, "hit") && Math.Abs(((GameStateDeliver)s).hitAt - bat.Position.Y - height) < 2)
                    {
                        met = target();
                        contact = ((GameStateDeliver)s).hitAt - bat.Position.Y - height;
                    }
                }
            }
            finally
            {
                o.TimingBar = bar;
            }
            output.WriteLine("early " + early + " at " + place + " (marker " + marker + ", bar " + plain + "), met at " + contact + ": " + met);
            // Played well before: the marker at the bar's left end, clear of the target (EARLY), in
            // its own colour, not the bar's.
            Assert.Equal(0f, place);
            Assert.True(early > 0, "the target shows");
            Assert.NotEqual(plain, marker);
            // Met at the contact height: the marker stops over the target (PERFECT!).
            Assert.InRange(met, 0, early - 1);
        }

        [Fact]
        public void AQuickSimulatedTestDayEndsAtTheClose()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi, GameInstance.GameMode.Test);
            Assert.Equal(1, gi.Day);
            // Simulated from five minutes before the 18:00 close, the day's breaks taken, stepped
            // as GameInstance.Loop steps a quick simulation (update only, no drawing): the balls
            // move the clock on, and stumps brings the second day.
            TimeManager.Instance.Time = 18 * 3600 - 300;
            gi.InningBreak = gi.lastInningBreak = 3;
            for (int i = 0; i < 20000 && gi.Day < 2; i++)
            {
                GameState s = gi.State.Peek();
                gi.QuickSim = true;
                gi.UpdateOnly(2f);
                s.ProcessInput(2f);
                gi.Simulation.ProcessInput(2f);
                global::Utility.Input.SDL.Update();
            }
            Assert.Equal(2, gi.Day);
            Assert.Contains(gi.InningStatistics[gi.InningNumber].Notes, n => n.StartsWith("At stumps: "));
        }

        [Fact]
        public void AQuickSimulatedTestInningsAllOutGoesToTheInningsBreak()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi, GameInstance.GameMode.Test);
            // The tenth wicket falls in a quick simulation: the delivery leaves only the wicket
            // screen on the stack, which is stepped as GameInstance.Loop steps a quick simulation.
            gi.InningStatistics[0].Wickets = 10;
            gi.QuickSim = true;
            gi.State.Clear();
            gi.AddState(new GameStateFallOfWicket(null, 0, null), true);
            for (int i = 0; i < 5 && gi.State.Count > 0 && gi.InningNumber == 0; i++)
            {
                GameState s = gi.State.Peek();
                gi.UpdateOnly(2f);
                s.ProcessInput(2f);
                gi.Simulation.ProcessInput(2f);
                global::Utility.Input.SDL.Update();
            }
            Assert.Equal(1, gi.InningNumber);
            Assert.IsType<GameStateMatchState>(gi.State.Peek());
        }

        [Fact]
        public void AQuickSimulatedOddRunChangesTheStrike()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            // S5 as the match screens set it, stepped as GameInstance.Loop steps a quick simulation.
            gi.QuickSim = true;
            gi.QuickSimEnd = 5;
            bool twoRuns = false;
            for (int i = 0; i < 20000 && inning.Over.Count < 5; i++)
            {
                GameState s = gi.State.Peek();
                gi.UpdateOnly(2f);
                s.ProcessInput(2f);
                gi.Simulation.ProcessInput(2f);
                global::Utility.Input.SDL.Update();
                // The first ball hit is run twice (forceRun, as the S key calls a run): the second
                // run takes each batsman back to his own end, the striker to the striker's.
                if (!twoRuns && s is GameStateDeliver d && d.hit && !d.running)
                {
                    if (d.runs < 2)
                        d.forceRun = true;
                    else
                    {
                        twoRuns = true;
                        Assert.True(gi.Batsman[inning.Facing].Position.Y < 0);
                    }
                }
            }
            Assert.True(twoRuns);
            // Within an over, the ball after an odd number of runs (not out) is faced by the other batsman.
            var pairs = inning.Over.SelectMany(o => o.Ball.Take(o.Ball.Count - 1).Select((b, k) => new { b, next = o.Ball[k + 1] }))
                .Where(p => p.b.Runs % 2 == 1 && (p.b.Result == BallStatistics.BallResult.Default || p.b.Result == BallStatistics.BallResult.Bye || p.b.Result == BallStatistics.BallResult.LegBye)).ToList();
            Assert.NotEmpty(pairs);
            Assert.All(pairs, p => Assert.NotEqual(p.b.Batsman, p.next.Batsman));
        }

        [Fact]
        public void UmpiresPickedByHandOfficiateTheMatch()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
            gi.OfficiatingUmpires[0] = gi.OfficiatingUmpires[1] = null;
            gi.State.Clear();
            GameStateUmpireSelection screen = new GameStateUmpireSelection(false);
            gi.AddState(screen, true);
            MatchJobsTests.Frame(gi);
            // The user clicks the second and third umpires of the list, then OK.
            List<MenuList> rows = (List<MenuList>)MatchJobsTests.Field(screen, "list");
            string[] picks = { rows[1].Text, rows[2].Text };
            CompetitionJobsTests.ClickAt(gi, rows[1].x1 + 10, (rows[1].y1 + rows[1].y2) / 2);
            CompetitionJobsTests.ClickAt(gi, rows[2].x1 + 10, (rows[2].y1 + rows[2].y2) / 2);
            MenuOption ok = ((List<MenuOption>)MatchJobsTests.Field(screen, "option")).First(o => o.Text == "OK");
            CompetitionJobsTests.ClickAt(gi, (ok.x1 + ok.x2) / 2, (ok.y1 + ok.y2) / 2);
            Assert.IsType<GameStateVenueSelection>(gi.State.Peek());
            Assert.Equal(picks, gi.OfficiatingUmpires);
        }

        [Fact]
        public void TheControlScreenLabelsTheUsersAndTheComputersSide()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
            gi.State.Clear();
            GameStateControlSelection screen = new GameStateControlSelection();
            gi.AddState(screen, true);
            MatchJobsTests.Frame(gi);
            // Each side's row shows the icon and hover label its control picks.
            List<MenuOptionImageList> rows = ((List<MenuOption>)MatchJobsTests.Field(screen, "option")).OfType<MenuOptionImageList>().ToList();
            Func<MenuOptionImageList, string> label = r => ((string[])MatchJobsTests.Field(r, "animation"))[r.Current] + " " + ((string[])MatchJobsTests.Field(r, "tooltip"))[r.Current];
            Assert.Equal("humankeyboard Keyboard", label(rows.Single(r => r.Text == TeamManager.Instance.BattingTeam)));
            Assert.Equal("cpu Computer", label(rows.Single(r => r.Text == TeamManager.Instance.BowlingTeam)));
        }

        [Fact]
        public void TheComputerMeetsTheBallTheUserBowls()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.HumanKeyboard;
            InningStatistics inning = gi.InningStatistics[gi.InningNumber];
            Func<string, bool> seam = p => !PlayerDescriptionManager.Instance.List[p].Type.ToString().Contains("Spin");
            GameState met = null;
            int contacts = 0;
            // Two overs stepped as GameInstance.Loop steps a drawn live match: S locks in each of a
            // ball's five choices, a key starts the run-up, and at the over the pointer runs down the
            // bowler list to click a seam bowler (a spinner's ball drops onto the stroke either way).
            for (int frames = 0; frames < 30000 && inning.Over.Count < 2; frames++)
            {
                GameState s = gi.State.Peek();
                if (s is GameStateDeliver d && d.hit && s != met && seam(PlayerDescriptionManager.Instance.ActiveBowler))
                {
                    met = s;
                    contacts++;
                }
                Bowl(s, frames, seam);
                MatchJobsTests.Frame(gi, 2.04f);
            }
            output.WriteLine("overs " + inning.Over.Count + " seam balls met " + contacts + " runs " + inning.Runs);
            Assert.Equal(2, inning.Over.Count);
            Assert.True(contacts > 0, "the computer's batsman met a seam bowler's ball");
        }

        [Fact]
        public void TheUsersSpinnerPitchesTheBallWhereHeAimsIt()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi);
            TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.HumanKeyboard;
            Func<string, bool> spin = p => PlayerDescriptionManager.Instance.List[p].Type.ToString().Contains("Spin");
            PlayerDescription bowler = null;
            // An over bowled with the chosen defaults (S locks each choice in), a spinner clicked at
            // the over, and the first ball he bowls, up to its bounce.
            for (int frames = 0; frames < 90000 && !(bowler != null && Ball.Instance.Bounced && gi.State.Peek() is GameStateDeliver); frames++)
            {
                GameState s = gi.State.Peek();
                if (s is GameStateRunUp && spin(PlayerDescriptionManager.Instance.ActiveBowler))
                    bowler = PlayerDescriptionManager.Instance.ActiveBowlerDescription;
                Bowl(s, frames, spin);
                MatchJobsTests.Frame(gi, 2.04f);
            }
            // The ball, which drops as it flies (Ball.Update), pitches on the spot he aimed at.
            output.WriteLine("aimed " + bowler.ActualPosition.Y + ", pitched " + Ball.Instance.BouncedAt.Y);
            Assert.InRange(Ball.Instance.BouncedAt.Y - bowler.ActualPosition.Y, -6f, 6f);
        }

        /// <summary>
        /// The user's bowling inputs for one frame: S locks in each of a ball's five choices, a key
        /// starts the run-up, and at the over the pointer runs down the bowler list to click a
        /// bowler that pick accepts.
        /// </summary>
        static void Bowl(GameState s, int frames, Func<string, bool> pick)
        {
            global::Utility.Input.SDL.SetKey(OptionsManager.Instance.KeyS, s is GameStateChooseDelivery && frames % 2 == 0);
            global::Utility.Input.SDL.SetKey(Tao.Sdl.Sdl.SDLK_SPACE, !(s is GameStateDeliver || s is GameStateChooseDelivery) && frames % 2 == 0);
            MatchJobsTests.SetInput("mouseX", global::Utility.Graphics.OpenGL.Width / 2);
            MatchJobsTests.SetInput("mouseY", 80 + frames / 2 % 400);
            MatchJobsTests.SetInput("leftButton", s is GameStateChooseBowler && frames % 2 == 1 && (int)MatchJobsTests.Field(s, "idx") > -1 && pick((string)MatchJobsTests.Field(s, "player")));
        }

        [Fact]
        public void AFielderOnNoTeamIsDrawnInALoadedTestMatch()
        {
            GameInstance gi = MatchJobsTests.Start();
            MatchJobsTests.StartMatch(gi, GameInstance.GameMode.Test);
            Player p = gi.Fielder[0];
            foreach (Team t in TeamManager.Instance.TeamList.Values)
            {
                t.Players.Remove(p.Name);
                t.Squad?.Remove(p.Name);
            }
            try
            {
                p.Test = true; // as loading a Test match's save sets it
                Assert.True(p.UpdateSheets());
            }
            finally
            {
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
                gi.RemoveAllStates();
            }
        }
    }
}
