/*
 * Sets up the ball and bowler before a delivery, exposes the match objects, and runs the
 * Test-match actions of taking a new ball, declaring, and saving highlights and graphs. Declare
 * writes commentary and notes into the current InningStatistics entry, then advances inningNumber.
 * It then swaps batting and bowling teams, starts a fresh innings and leaves a bowler-choice state
 * alone on the state stack. SaveHighlights closes Suite, picks the last innings that exists, files
 * an unfinished over under the current bowler and, when the option is set, calls SaveGraphs. These
 * methods share inningNumber, the inningStatistics array, the state stack and the Ball.Instance
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Cricket.Main.GameObject;
using Utility.Graphics;
using Cricket.Utility;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /// <summary>
        /// Clears the ball's flight, bounce, throw and spin values and puts it at the bowler's
        /// position, so the next delivery starts from rest.
        /// </summary>
        public void ResetBall()
        {
            Ball.Instance.Velocity = new Vector3D();
            Ball.Instance.Bounced = false;
            Ball.Instance.Thrown = false;
            Ball.Instance.Position = this.bowler.Position.Copy();
            Ball.Instance.Angle = 0.0f;
            Ball.Instance.AngleInc = 0.0f;
            Ball.Instance.AngleInc2 = 0.0f;
            Ball.Instance.AngleInc3 = 0.0f;
        }

        /// <summary>
        /// Stops and resets the bowler and the ball before the role, state, run-up animation and
        /// start position are set, so nothing left from the last delivery overrides them. Bowler
        /// types not named in the switch keep whatever animation and position Reset left.
        /// </summary>
        public void ResetBowler()
        {
            this.bowler.ForceStop();
            this.bowler.ResetTween();
            Ball.Instance.Reset();
            this.bowler.Reset();
            this.bowler.Stop();
            this.bowler.Role = Player.PlayerRole.Bowler;
            this.bowler.State = Player.PlayerState.Waiting;
            switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
            {
                case PlayerDescription.BowlerType.Fast:
                case PlayerDescription.BowlerType.MediumFast:
                case PlayerDescription.BowlerType.FastMedium:
                case PlayerDescription.BowlerType.Medium:
                    bowler.Animation = "runup_fast";
                    // The run-up start grows with MaxSpeed. With MaxSpeed 100 the Y is 180 + 150 =
                    // 330 minus half the pitch length, while spinners always start at 225 minus
                    // half the pitch length.
                    bowler.Position = new Vector3D(10, 180 +150 * (PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed/100) - PitchDescription.PITCH_LENGTH/2, 0);
                    break;
                case PlayerDescription.BowlerType.OffSpin:
                case PlayerDescription.BowlerType.LegSpin:
                    bowler.Animation = "runup_slow";
                    bowler.Position = new Vector3D(15, 225 - PitchDescription.PITCH_LENGTH/2, 0);
                    break;
            }
            

            // Adjusts X by the bowler's LastApproach against the first stump. If it is left of the
            // stump the bowler goes to the pitch's X, and if it is more than 7 right of it he goes
            // to the pitch's X plus 70. A value inside that 7-unit band keeps the X of 10 or 15
            // set above.
            if (this.bowler.LastApproach < this.stump[0].Position.X) {
                this.bowler.Position.X = Pitch.Instance.Position.X;
            }
            else if (this.bowler.LastApproach > this.stump[0].Position.X + 7.0f) {
                this.bowler.Position.X = Pitch.Instance.Position.X + 70.0f;
            }
            this.bowler.Frame = 0;
            this.bowler.RepeatAnimation = true;
        }

        #region Properties

        public Main.GameObject.Player[] Fielder
        {
            get { return fielder; }
            set { fielder = value; }
        }

        public Main.GameObject.Player[] Batsman
        {
            get { return batsman; }
            set { batsman = value; }
        }

        public Main.GameObject.Player Bowler
        {
            get { return bowler; }
            set { bowler = value; }
        }

        public Main.GameObject.Stumps[] Stumps
        {
            get { return stump; }
            set { stump = value; }
        }

        public Camera2D Camera
        {
            get { return camera; }
        }

        public Main.GameObject.Player WicketKeeper
        {
            get { return wicketKeeper; }
            set { wicketKeeper = value; }
        }

        public InningStatistics[] InningStatistics
        {
            get { return inningStatistics; }
            set { inningStatistics = value; }
        }

        /// <summary>
        /// Always false for a game instance.
        /// </summary>
        public bool IsSummary
        {
            get { return false; }
        }

        #endregion

        #region Actions

        /// <summary>
        /// A new ball is offered only in Test mode and only once ballAge reaches 80. TakeNewBall
        /// sets ballAge back to 0.
        /// </summary>
        public bool CanTakeNewBall()
        {
            return mode == GameMode.Test && ballAge >= 80;
        }

        public void TakeNewBall()
        {
            // With IsVALROLIX set, commentary lines are wrapped in [event] tags; otherwise they
            // get a "-- " prefix.
            if (OptionsManager.Instance.IsVALROLIX)
            {
                inningStatistics[inningNumber].Commentary.Add("[event]" + TeamManager.Instance.BattingTeam +
                                                              " has taken the new ball.[/event]");
            }
            else
            {
                inningStatistics[inningNumber].Commentary.Add("-- " + TeamManager.Instance.BattingTeam +
                                                              " has taken the new ball.");
            }
            // Over.Count is used as the number of overs bowled in this innings.
            inningStatistics[inningNumber].Notes.Add("New ball taken after " + inningStatistics[inningNumber].Over.Count + " overs");
            // Drops both models held by the old ball before the singleton is replaced with a fresh
            // Ball.
            Ball.Instance.Model = null;
            Ball.Instance.Model2 = null;
            Ball.Instance = new Ball();
            ballAge = 0;
        }

        public bool CanDeclare()
        {
            int firstSideInnings = 0;
            int secondSideInnings = 0;
            string firstSide = inningStatistics[0].Team1;
            string secondSide = inningStatistics[0].Team2;

            // Counts how many innings so far, the current one included, each side has batted.
            // Team1 of innings 0 is firstSide. Any other batting side counts as the second side.
            for (int i = 0; i <= inningNumber; i++)
            {
                if (inningStatistics[i].Team1.CompareTo(firstSide) == 0) 
                {
                    firstSideInnings++;
                }
                else
                {
                    secondSideInnings++;
                }
            }
            // Allowed only in Test mode, when the side now batting has batted at most two innings,
            // the current one included. Example: A, B, A in innings 0 to 2 gives A a count of 2,
            // so A may declare in innings 2.
            return (this.mode == GameMode.Test && ((inningStatistics[inningNumber].Team1.CompareTo(firstSide) == 0 && firstSideInnings <= 2) || (inningStatistics[inningNumber].Team1.CompareTo(secondSide) == 0 && secondSideInnings <= 2)));
            
        }

        public void Declare()
        {
            if (OptionsManager.Instance.IsVALROLIX)
            {
                inningStatistics[inningNumber].Commentary.Add("[event]" + TeamManager.Instance.BattingTeam +
                                                              " has declared their inning.[/event]");
            }
            else
            {
                inningStatistics[inningNumber].Commentary.Add("-- " + TeamManager.Instance.BattingTeam +
                                                              " has declared their inning.");
            }

            if (OptionsManager.Instance.IsVALROLIX)
            {
                List<string> names = new List<string>();
                List<int> scores = new List<int>();

                // Collects each batsman's name and runs into parallel lists, which the exchange
                // sort below keeps in step.
                foreach (string name in inningStatistics[inningNumber].Batsman.Keys)
                {
                    names.Add(name);
                    scores.Add(inningStatistics[inningNumber].Batsman[name].Runs);
                }
                // Exchange sort by runs, highest first. On equal runs the later batsman moves
                // ahead when he is not out (empty HowOut), so 50 not out comes before 50 out.
                for (int i = 0; i < names.Count; i++)
                {
                    for (int j = i + 1; j < names.Count; j++)
                    {
                        if (scores[j] > scores[i] ||
                            (scores[j] == scores[i] &&
                             inningStatistics[inningNumber].Batsman[names[j]].HowOut.Length == 0))
                        {
                            string x = names[j];
                            names[j] = names[i];
                            names[i] = x;
                            int y = scores[j];
                            scores[j] = scores[i];
                            scores[i] = y;
                        }
                    }
                }

                inningStatistics[inningNumber].Commentary.Add("[event]");
                // Writes at most the top two batsmen with runs above zero, as "name 50* (72)",
                // where * marks not out and the bracket holds balls faced.
                for (int i = 0; i < 2 && i < names.Count; i++)
                {
                    if (inningStatistics[inningNumber].Batsman[names[i]].Runs > 0)
                    {
                        inningStatistics[inningNumber].Commentary.Add(names[i] + " " +
                                                                      inningStatistics[inningNumber].Batsman[names[i]].
                                                                          Runs +
                                                                      (inningStatistics[inningNumber].Batsman[names[i]].
                                                                           HowOut.Length == 0
                                                                           ? "*"
                                                                           : "") + " (" +
                                                                      inningStatistics[inningNumber].Batsman[names[i]].
                                                                          Balls + ")");
                    }
                }

                // The same lists are reused for the bowlers, keyed by wickets.
                names.Clear();
                scores.Clear();
                foreach (string name in inningStatistics[inningNumber].Bowler.Keys)
                {
                    names.Add(name);
                    scores.Add(inningStatistics[inningNumber].Bowler[name].Wickets);
                }
                // Orders bowlers by wickets, highest first, and on equal wickets puts fewer runs
                // conceded first.
                for (int i = 0; i < names.Count; i++)
                {
                    for (int j = i + 1; j < names.Count; j++)
                    {
                        if (scores[j] > scores[i] ||
                            (scores[j] == scores[i] &&
                             inningStatistics[inningNumber].Bowler[names[j]].Runs < inningStatistics[inningNumber].Bowler[names[i]].Runs))
                        {
                            string x = names[j];
                            names[j] = names[i];
                            names[i] = x;
                            int y = scores[j];
                            scores[j] = scores[i];
                            scores[i] = y;
                        }
                    }
                }
                // Writes at most the top two bowlers with at least one wicket, as "name 3 / 45",
                // meaning wickets / runs.
                for (int i = 0; i < 2 && i < names.Count; i++)
                {
                    if (inningStatistics[inningNumber].Bowler[names[i]].Wickets > 0)
                    {
                        inningStatistics[inningNumber].Commentary.Add(names[i] + " " +
                                                                      inningStatistics[inningNumber].Bowler[names[i]].
                                                                          Wickets + " / " +
                                                                      inningStatistics[inningNumber].Bowler[names[i]].
                                                                          Runs);
                    }
                }
                inningStatistics[inningNumber].Commentary.Add("[/event]");
            }

            inningStatistics[inningNumber].Notes.Add("Declare at " + this.InningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " after " + inningStatistics[inningNumber].Over.Count + " overs");

            // With Interval 1, or Interval 0 outside Test mode, scorecards are dumped before
            // inningNumber advances, so the declared innings is included.
            if (OptionsManager.Instance.Interval == 1 ||
                (OptionsManager.Instance.Interval == 0 && Mode != GameMode.Test))
            {
                DumpScorecards(false, false);
            }

            inningNumber++;

            // With the same setting, the start markers move to the new innings after the
            // increment, so later output begins there.
            if (OptionsManager.Instance.Interval == 1 ||
                (OptionsManager.Instance.Interval == 0 && Mode != GameMode.Test))
            {
                inningNumberStart = inningNumber;
                overStart = 0;
                commentaryStart = 0;
            }

            if (mode == GameMode.Test)
            {
                // A Test declaration adds 120 to the game time.
                TimeManager.Instance.Time += 120;
            }

            // A new innings is set up only while fewer than four have been played. This needs
            // inningStatistics to have room for index 3.
            if (inningNumber < 4)
            {
                // Swaps batting and bowling sides before the new innings reads BattingTeam for its
                // list and Team1.
                string x = TeamManager.Instance.BattingTeam;
                TeamManager.Instance.BattingTeam = TeamManager.Instance.BowlingTeam;
                TeamManager.Instance.BowlingTeam = x;
                inningStatistics[inningNumber] = new InningStatistics();
                inningStatistics[inningNumber].BattingList =
                    TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players;
                inningStatistics[inningNumber].Team1 = TeamManager.Instance.BattingTeam;
                inningStatistics[inningNumber].Team2 = TeamManager.Instance.BowlingTeam;
                if (TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling())
                {
                    this.CopyManagementOptions();
                }

                inningStatistics[inningNumber].Start();
                // The stack is cleared again after NewInning, so anything on it then is dropped
                // and the bowler-choice state ends up as the only state.
                state.Clear();
                this.NewInning();
                state.Clear();
                GameState gameState = new GameStateChooseBowler();
                gameState.Parent = this;
                state.Push(gameState);
            }

            // Shown only when the CPU is not batting. The teams have already been swapped, so
            // BowlingTeam here names the side that declared.
            if (!TeamManager.Instance.IsCPUBatting())
            {
                GameStateModalDialog dialog = new GameStateModalDialog("INFO",
                                                                       TeamManager.Instance.BowlingTeam +
                                                                       " has declared their inning.", false);
                dialog.Parent = this;
                dialog.Show();
            }
        }

        /// <summary>
        /// Closes Suite if one is open, then makes sure the last over with balls in it is recorded
        /// before graphs are saved.
        /// </summary>
        public void SaveHighlights()
        {
            if (Suite != null)
            {
                Suite.Close(false);
            }
            int inning = inningNumber;
            // A Test has four innings and other modes two. When inningNumber has moved past the
            // last one, the previous index is used: after a Test's fourth innings, 4 becomes 3.
            int inningCount = mode == GameMode.Test ? 4 : 2;
            if (inning > inningCount - 1)
            {
                inning = inning - 1;
            }

            // An over with at least one valid ball that the current bowler's list lacks is added,
            // so an unfinished over is not lost. The bowler's name must already be a key in the
            // Bowler dictionary.
            if (inningStatistics[inning].CurrentOver != null && inningStatistics[inning].CurrentOver.ValidBalls > 0 &&
                !(inningStatistics[inning].Bowler[this.bowler.Name].Over.Contains(inningStatistics[inning].CurrentOver)))
            {
                inningStatistics[inning].Bowler[this.bowler.Name].Over.Add(inningStatistics[inning].CurrentOver);
            }

            if (OptionsManager.Instance.SaveGraphs) SaveGraphs();
        }

        /// <summary>
        /// The REPORTS option GRAPHS: every graph screen writes its images for each innings into
        /// one zip under reports, named by the shared time. A screen draws only while it is on
        /// top, so each is pushed for its Extract and popped after.
        /// </summary>
        public void SaveGraphs()
        {
            // One timestamp is taken so that every graph's output shares the same name.
            DateTime now = DateTime.Now;
            foreach (GameState graph in new GameState[] { new GameStateBatsmanScorecard(false), new GameStateBowlerScorecard(false), new GameStateRunRateScorecard(), new GameStateWormScorecard(), new GameStateManhattanScorecard(), new GameStateWagonWheel(), new GameStateSpider(), new GameStatePitchMap() })
            {
                graph.Parent = this;
                state.Push(graph);
                // Extract is found by name through reflection and given the timestamp. Each graph
                // state must have a public Extract taking a DateTime, otherwise GetMethod returns
                // null and the call throws.
                graph.GetType().GetMethod("Extract").Invoke(graph, new object[] { now });
                state.Pop();
            }
        }

        #endregion
    }
}
