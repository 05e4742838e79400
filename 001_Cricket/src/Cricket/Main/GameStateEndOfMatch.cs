/*
 * Works out how a finished match ends and applies the consequences. It builds the result text, and
 * for series and tournaments it records the result, the win/loss/draw tallies and domestic league
 * points. It also computes team ranking scores and rating changes for batsmen and bowlers, writes
 * innings, batting and bowling history rows, and turns experience into levels and stat upgrades
 * for players outside professional teams. TeamManager's batting and bowling teams are read
 * throughout as the two sides of the match. Ranking updates set the batInc and bowlInc flags that
 * record which side's ranking score rose.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using GameEngine.Database;

namespace Cricket.Main
{
    public partial class GameStateEndOfMatch : GameState
    {
        #region Private Variables

        private List<string> updateDB = new List<string>();
        private bool writeUpdate = true;
        private int retries = 0;
        private int error = 0;
        private bool abandon = false;
        private bool callOff = false;
        private bool first = true;
        private bool write = true;
        private List<int> update = new List<int>();
        private string msg2 = "";
        private bool writeCommentary = true;
        private bool check = true;
        private bool done = false;
        /// <summary>
        /// Set by CalculateScores when the batting side's ranking score went up; bowlInc is the
        /// same flag for the bowling side. Neither is reset within CalculateScores.
        /// </summary>
        private bool batInc = false;
        private bool bowlInc = false;
        /// <summary>
        /// Player name compared in UpgradePlayers; the player with this exact name gets a
        /// popularity bonus.
        /// </summary>
        private string manOfMatch;
        private bool running = false;
        /// <summary>
        /// Black at quarter opacity.
        /// </summary>
        private global::Utility.Graphics.Colour black = new global::Utility.Graphics.Colour(0f, 0f, 0f, .25f);
        private object[] param;
        private CricketHeroesWebService service = new CricketHeroesWebService();
        private int lidx = -1;
        /// <summary>
        /// Rebuilt from scratch by CreateMenu each time it runs.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        private bool updateSeries = true;
        public bool faded = true;
        private bool firstWrite = true;

        #endregion Private Variables

        #region Accessors
        
        /// <summary>
        /// Whether to abandon or cancel result from editing
        /// </summary>
        public bool Abandon { get { return abandon; } set { abandon = value; } }

        /// <summary>
        /// Whether match is cancelled
        /// </summary>
        public bool CallOff { get { return callOff; } set { callOff = value; } }

        #endregion Accessors

        /// <summary>
        /// Spins on SDL.Update until every key and mouse button is released, so a press still held
        /// from the previous screen is not read as input by this state.
        /// </summary>
        public GameStateEndOfMatch()
        {
            ao = true;
            if (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseClicked)
            {
                while (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseDown)
                    global::Utility.Input.SDL.Update();
            }
        }

        #region Public Functions

        /// <summary>
        /// Returns the full roster entry matching shrt, either as written or after Strip. The
        /// batting team is searched before the bowling team, so a name on both sides resolves to
        /// the batting side. Returns null when neither roster matches.
        /// </summary>
        public string FindPlayer(string shrt)
        {
            foreach (string pass in TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players)
            {
                if (Strip(pass) == shrt || pass == shrt) { return pass; }
            }
            foreach (string pass in TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players)
            {
                if (Strip(pass) == shrt || pass == shrt) { return pass; }
            }
            return null;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// Builds a string of w copies of c one character at a time; zero or a negative w gives an
        /// empty string.
        /// </summary>
        private string Replicate(char c, int w)
        {
            string str = "";
            while (str.Length < w)
                str += c;

            return str;
        }

        /// <summary>
        /// Returns w spaces; zero or negative w gives an empty string.
        /// </summary>
        private string Pad(int w)
        {
            string str = "";
            while (str.Length < w)
                str += " ";

            return str;
        }

        private string PadLeft(int w)
        {
            string str = "";
            while (str.Length < w)
                str = " " + str;

            return str;
        }

        /// <summary>
        /// Appends spaces until t is w long; a t already w or longer comes back unchanged, never
        /// truncated.
        /// </summary>
        private string Pad(string t, int w)
        {
            string str = t;
            while (str.Length < w)
                str += " ";

            return str;
        }

        /// <summary>
        /// Prepends spaces so t is right-aligned in w characters; a longer t is returned as is.
        /// </summary>
        private string PadLeft(string t, int w)
        {
            string str = t;
            while (str.Length < w)
                str = " " + str;

            return str;
        }

        /// <summary>
        /// Lays out the two buttons on the bottom row. The row height is the measured height of "P"
        /// plus 2, and each button is 30 pixels tall, centred at Height - 5 - h2. "Next" spans x 70
        /// to 170; the stats image button sits 70 pixels from the right edge and is 100 wide.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] c = font.MeasureString("P");

            int h, h2;

            h = c[1];
            h2 = h + 2;

            option.Add(new MenuOption(70, global::Utility.Graphics.OpenGL.Height - 5 - h2 - 15, 170, global::Utility.Graphics.OpenGL.Height - 5 - h2 + 15, "Next", 0, false));
            option.Add(new Cricket.Main.MenuOptionImageOver(Cricket.Main.GameObject.OptionsManager.Instance.Width - 70 - 100, global::Utility.Graphics.OpenGL.Height - 5 - h2 - 15, Cricket.Main.GameObject.OptionsManager.Instance.Width - 70, global::Utility.Graphics.OpenGL.Height - 5 - h2 + 15, 1, false, "gui", "gui", "stats", "Go to statistics menu"));
        }
        
        /// <summary>
        /// Builds the result line for a limited-overs match from the innings figures. A
        /// Duckworth-Lewis target replaces the first-innings runs when DuckworthLewisRuns is not
        /// -1. The side batting now is credited when the chase goes past the target, and the side
        /// bowling now is credited when the chase falls short.
        /// </summary>
        public static string GetWinner(GameInstance instance)
        {
            string BowlingTeam = TeamManager.Instance.BowlingTeam;
            string BattingTeam = TeamManager.Instance.BattingTeam;

            string msg = "";

            // In Test mode nothing is appended, so the result is an empty string.
            if (instance.Mode != GameInstance.GameMode.Test)
            {
                // Super over: innings 2 and 3 are compared by runs. If they are level, the wickets
                // lost in innings 0 and 1 decide it, with the margin counted back from 10. If
                // those are level too, the message stays empty.
                if (instance.IsSuperOver == true)
                {
                    //SUPER OVER
                    if (instance.InningStatistics[3].Runs > instance.InningStatistics[2].Runs)
                    {
                        msg += BattingTeam + " wins by " + (instance.InningStatistics[3].Runs - instance.InningStatistics[2].Runs) + " runs (S/O)";
                    }
                    else if (instance.InningStatistics[2].Runs > instance.InningStatistics[3].Runs)
                    {
                        msg += BowlingTeam + " wins by " + (instance.InningStatistics[2].Runs - instance.InningStatistics[3].Runs) + " runs (S/O)";
                    }
                    else if (instance.InningStatistics[1].Wickets < instance.InningStatistics[0].Wickets)
                    {
                        msg += BattingTeam + " wins by " + (10 - instance.InningStatistics[1].Wickets) + " wickets (S/O)";
                    }
                    else if (instance.InningStatistics[0].Wickets < instance.InningStatistics[1].Wickets)
                    {
                        msg += BowlingTeam + " wins by " + (10 - instance.InningStatistics[0].Wickets) + " wickets (S/O)";
                    }
                }
                else if ((instance.DuckworthLewisRuns != -1 ? instance.DuckworthLewisRuns : instance.InningStatistics[0].Runs) > instance.InningStatistics[1].Runs)
                {
                    msg += BowlingTeam + " wins by " + ((instance.DuckworthLewisRuns != -1 ? instance.DuckworthLewisRuns : instance.InningStatistics[0].Runs) - instance.InningStatistics[1].Runs) + " runs";
                    if (instance.DuckworthLewisRuns != -1)
                        msg += " (D/L)";
                }
                else if (instance.InningStatistics[1].Runs > (instance.DuckworthLewisRuns != -1 ? instance.DuckworthLewisRuns : instance.InningStatistics[0].Runs))
                {
                    // Beach matches report a successful chase as a run margin over the first
                    // innings instead of wickets in hand.
                    if (instance.Mode == GameInstance.GameMode.Beach)
                    {
                        msg += BattingTeam + " wins by " + (instance.InningStatistics[1].Runs - instance.InningStatistics[0].Runs) + " runs";
                        if (instance.DuckworthLewisRuns != -1)
                            msg += " (D/L)";
                    }
                    else
                    {
                        // Margin is wickets in hand against the match's wicket limit. Example:
                        // Wickets 10 and 3 lost gives "wins by 7 wickets".
                        msg += BattingTeam + " wins by " + (instance.Wickets - instance.InningStatistics[1].Wickets) + " wickets";
                        if (instance.DuckworthLewisRuns != -1)
                            msg += " (D/L)";
                    }
                }
                else if ((instance.DuckworthLewisRuns != -1 ? instance.DuckworthLewisRuns : instance.InningStatistics[0].Runs) == instance.InningStatistics[1].Runs)
                {
                    msg += "Match tied";
                }
            }

            return msg;
        }

        /// <summary>
        /// Adds domestic league points for a limited-overs fixture, only when a league is set. Both
        /// sides get primary points from the result text. Then each innings in range gives both its
        /// teams secondary points.
        /// </summary>
        private void UpdateNonTest(string omsg)
        {
            if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0)
            {
                string msg = omsg;

                Domestic d = DomesticManager.Instance.DomesticList[parent.DomesticLeague];

                //Primary points
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam]._Points += d.CalculatePrimary(TeamManager.Instance.BattingTeam, msg);
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam]._Points += d.CalculatePrimary(TeamManager.Instance.BowlingTeam, msg);

                // Innings range is clamped by the expected innings, the array bound and the
                // innings reached. Example: ExpectedInnings 1, array length 4, InningNumber 3
                // gives numinn 1, so innings 0 and 1 are scored.
                int numinn = Math.Min(parent.ExpectedInnings, Math.Min(parent.InningStatistics.Length - 1, parent.InningNumber));

                //Secondary points
                for (int i = 0; i <= numinn; i++)
                {
                    if (parent.InningStatistics[i] != null)
                    {
                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team1]._Points += d.CalculateSecondary(parent.InningStatistics[i].Team1, msg, i, parent.InningStatistics);
                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team2]._Points += d.CalculateSecondary(parent.InningStatistics[i].Team2, msg, i, parent.InningStatistics);
                    }
                }
            }
        }

        /// <summary>
        /// The side that won a Test, or null for a draw: the side batting last wins once its runs
        /// pass both innings of the other side, and loses when it is all out still behind.
        /// </summary>
        private string TestWinner()
        {
            Dictionary<string, int> runs = new Dictionary<string, int>(), innings = new Dictionary<string, int>();
            InningStatistics last = null;
            // Sums runs and counts innings per batting side (Team1) over every innings played;
            // after the loop, last is the final innings.
            for (int i = 0; i <= parent.InningNumber; i++)
            {
                last = parent.InningStatistics[i];
                runs[last.Team1] = (runs.ContainsKey(last.Team1) ? runs[last.Team1] : 0) + last.Runs;
                innings[last.Team1] = (innings.ContainsKey(last.Team1) ? innings[last.Team1] : 0) + 1;
            }
            // Example: A scores 300 and 150, B 200 and then 251 in the last innings. B totals 451
            // against A's 450, and A has batted twice, so B wins. If the side in the field has not
            // batted at all, no win is possible.
            int behind = runs.ContainsKey(last.Team2) ? runs[last.Team2] : 0;
            if (runs[last.Team1] > behind && innings.ContainsKey(last.Team2) && innings[last.Team2] == 2)
                return last.Team1;
            // The last batting side loses only if it is behind and its wickets have reached the
            // match's wicket limit; every other case is a draw.
            if (runs[last.Team1] < behind && last.Wickets >= parent.Wickets)
                return last.Team2;
            return null;
        }

        /// <summary>
        /// Records a series or tournament Test result; other matches return at once. wStatus is
        /// matched against the bowling and batting team names, and any other value counts as a draw
        /// for both.
        /// </summary>
        private void UpdateTest(string wStatus, string msg)
        {
            if (GameInstance.VERBOSE) { GameInstance.NOPLn("HERE - UPDATE TEST"); }

            if (!parent.IsSeries && !parent.IsTournament)
                return;

            TournamentResult result = new TournamentResult();

            for (int i = 0; i <= parent.InningNumber; i++)
            {
                if (parent.InningStatistics[i] != null)
                {
                    // Figures are keyed "team,inningIndex". Overs are whole overs plus valid balls
                    // over six, e.g. 12 overs and 3 balls gives 12.5. An abandoned match stores
                    // zeros.
                    result.Runs.Add(parent.InningStatistics[i].Team1 + "," + i, abandon == true ? 0f : parent.InningStatistics[i].Runs);
                    result.Wickets.Add(parent.InningStatistics[i].Team1 + "," + i, abandon == true ? 0 : parent.InningStatistics[i].Wickets);
                    result.Overs.Add(parent.InningStatistics[i].Team1 + "," + i, abandon == true ? 0 : parent.InningStatistics[i].Over.Count + ((float)parent.InningStatistics[i].ValidBalls / 6f));
                }
            }
            
            parent.AddResult(parent.CurrentFixture, result, null);

            if (wStatus.CompareTo(TeamManager.Instance.BowlingTeam) == 0)
            {
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Wins += 1;
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Losses += 1;
            }
            else if (wStatus.CompareTo(TeamManager.Instance.BattingTeam) == 0)
            {
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Losses += 1;
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Wins += 1;
            }
            else
            {
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Draws += 1;
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Draws += 1;
            }

            // The stored line reads "BOWLING vs BATTING: result", using each team's Animation in
            // upper case. The league points below use the result without this prefix.
            string t1 = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation.ToUpper();
            string t2 = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation.ToUpper();
            string msg2 = msg;

            msg = t1 + " vs " + t2 + ": " + msg;

            parent.TournamentResult.Add(msg);

            if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0)
            {
                Domestic d = DomesticManager.Instance.DomesticList[parent.DomesticLeague];

                //Primary points
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam]._Points += d.CalculatePrimary(TeamManager.Instance.BattingTeam, msg2);
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam]._Points += d.CalculatePrimary(TeamManager.Instance.BowlingTeam, msg2);

                // BP receives the same primary and secondary amounts that are added to _Points.
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].BP += d.CalculatePrimary(TeamManager.Instance.BattingTeam, msg2);
                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].BP += d.CalculatePrimary(TeamManager.Instance.BowlingTeam, msg2);

                //Secondary points
                for (int i = 0; i <= parent.InningNumber; i++)
                {
                    if (parent.InningStatistics[i] != null)
                    {
                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team1]._Points += d.CalculateSecondary(parent.InningStatistics[i].Team1, msg2, i, parent.InningStatistics);
                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team2]._Points += d.CalculateSecondary(parent.InningStatistics[i].Team2, msg2, i, parent.InningStatistics);

                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team1].BP += d.CalculateSecondary(parent.InningStatistics[i].Team1, msg2, i, parent.InningStatistics);
                        parent.TeamList[parent.CurrentFixture.Pool][parent.InningStatistics[i].Team2].BP += d.CalculateSecondary(parent.InningStatistics[i].Team2, msg2, i, parent.InningStatistics);
                    }
                }
            }
        }

        /// <summary>
        /// Type 0 reads Timing and type 1 reads Skill, both scaled so 100 becomes 1000 (e.g. 65
        /// becomes 650). Any other type gives 0.
        /// </summary>
        private float GetPlayerScore(string player, int type)
        {
            float score=0f;
            
            if (type == 0)
            {
                score = PlayerDescriptionManager.Instance.List[player].Timing / 100f * 1000f;
            }
            else if (type == 1)
            {
                score = PlayerDescriptionManager.Instance.List[player].Skill / 100f * 1000f;
            }

            return score;
        }

        /// <summary>
        /// The bowler's rating rises by 20, minus 4 at home or plus 4 away, plus 5% of the gap to
        /// the opponent batsman's timing rating. The gain is floored at zero, so this never lowers
        /// the rating. Example: skill 60 (600) against timing 70 (700) at home gives 600 + 16 + 5 =
        /// 621.
        /// </summary>
        private float CalculateBowlerScore(string t1, string t2, bool home)
        {
            float score = GetPlayerScore(t1, 1);

            float opponentScore = GetPlayerScore(t2, 0);

            float homeAdjustment = 0;
            if (home == true)
                homeAdjustment = -4;
            else if (home == false)
                homeAdjustment = 4;

            score += Math.Max(0f, 20f + homeAdjustment + (opponentScore - score) * 0.05f);

            return score;
        }

        /// <summary>
        /// The rating can only fall here: it drops by 5% of how far the opponent strength, skill
        /// times 1000, is below it. Example: rating 600 with skill 0.5 (500) gives 595. A stronger
        /// opponent leaves it unchanged.
        /// </summary>
        private float CalculateBowlerScore2(string t1, float skill)
        {
            float score = GetPlayerScore(t1, 1);

            float opponentScore = skill * 1000f;

            if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
            {
                GameInstance.NOPLn(t1 + " : " + score + " vs " + opponentScore + " = " + (score + Math.Min(0f, (opponentScore - score) * 0.05f)));
            }

            score += Math.Min(0f, (opponentScore - score) * 0.05f);

            return score;
        }

        /// <summary>
        /// The batsman's timing rating rises by the runs scored, ±4 for home or away, plus 5% of
        /// the gap to the opponent strength (skill × 1000), floored at zero. Example: timing 50
        /// (500), 40 runs away, skill 0.6 gives 500 + 40 + 4 + 5 = 549.
        /// </summary>
        private float CalculateBatsmanScore(string t1, int runs, float skill, bool home)
        {
            float score = GetPlayerScore(t1, 0);
            
            float opponentScore = skill * 1000f;

            float homeAdjustment = 0;
            if (home == true)
                homeAdjustment = -4;
            else if (home == false)
                homeAdjustment = 4;

            score += Math.Max(0f, runs + homeAdjustment + (opponentScore - score) * 0.05f);

            return score;
        }

        /// <summary>
        /// Reads the ranking score for this team, mode and active profile. When no row exists, or
        /// the value is empty, it inserts a row with the default of 1000 and returns 1000, so later
        /// updates have a row to change.
        /// </summary>
        private float GetTeamScore(string team)
        {
            List<List<object>> team_ranking = DatabaseManager.Instance.ExecuteQuery("main", "select score from team_ranking where team = \"" + EscapeSql(team) + "\" and mode = " + (int)parent.Mode + " and profile=\"" + EscapeSql(ProfileManager.Instance.ActiveProfile.Name) + "\"");
            float score = 0f;
           
            if (team_ranking != null && team_ranking.Count > 0 && team_ranking[0][0].ToString().Length > 0)
            {
                score = float.Parse(team_ranking[0][0].ToString());
            }
            else
            {
                score = 1000f;
                // Column order here is an empty id, then profile, team, score, mode.
                DatabaseManager.Instance.ExecuteCommand("main", "insert into team_ranking values(null, \"" + EscapeSql(ProfileManager.Instance.ActiveProfile.Name) + "\", \"" + EscapeSql(team) + "\", " + score + ", " + (int)parent.Mode + ")");
            }
            
            return score;
        }

        /// <summary>
        /// Records each innings of the match, and each batsman's and bowler's figures in it, in
        /// the history tables that the cumulative records and player descriptions read.
        /// </summary>
        private void WriteHistory()
        {
            foreach (InningStatistics inning in parent.InningStatistics)
            {
                if (inning == null)
                    continue;
                // The team column repeats Team1, the batting side.
                DatabaseManager.Instance.ExecuteCommand("main", "insert into innings_history(team1, team2, mode, runs, wickets, team) values(@p0, @p1, @p2, @p3, @p4, @p0)", inning.Team1, inning.Team2, (int)parent.Mode, inning.Runs, inning.Wickets);
                foreach (KeyValuePair<string, BatsmanStatistics> b in inning.Batsman)
                    if (b.Value.Balls > 0 || !string.IsNullOrEmpty(b.Value.HowOut))
                        DatabaseManager.Instance.ExecuteCommand("main", "insert into batting_history(player, team, mode, runs, balls, fours, sixes, not_out) values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", b.Key, inning.Team1, (int)parent.Mode, b.Value.Runs, b.Value.Balls, b.Value.Fours, b.Value.Sixes, string.IsNullOrEmpty(b.Value.HowOut) ? 1 : 0);
                // Bowling rows go to Team2, the fielding side of that innings.
                foreach (KeyValuePair<string, BowlerStatistics> b in inning.Bowler)
                    DatabaseManager.Instance.ExecuteCommand("main", "insert into bowling_history(player, team, mode, balls, runs, wickets) values(@p0, @p1, @p2, @p3, @p4, @p5)", b.Key, inning.Team2, (int)parent.Mode, b.Value.Balls, b.Value.Runs, b.Value.Wickets);
            }
        }

        /// <summary>
        /// Only Professional teams have their stored ranking changed. The invariant culture keeps a
        /// '.' decimal separator in the SQL text.
        /// </summary>
        private void UpdateTeamScore(string team, float score)
        {
            if (TeamManager.Instance.TeamList[team].Type == Team.TeamType.Professional)
                DatabaseManager.Instance.ExecuteCommand("main", "update team_ranking set score = " + score.ToString(System.Globalization.CultureInfo.InvariantCulture) + " where team=\"" + EscapeSql(team) + "\" and mode = " + (int)parent.Mode + " and profile=\"" + EscapeSql(ProfileManager.Instance.ActiveProfile.Name) + "\"");
        }

        /// <summary>
        /// Returns the new ranking scores for t1 and t2, in that order. Reading either score
        /// inserts a default 1000 row when none exists. homeTeam is the side that gets the -4 home
        /// adjustment and win means t1 won. The results are never negative.
        /// </summary>
        private float[] CalculateScores(string t1, string t2, string homeTeam, bool win)
        {
            float score1 =  GetTeamScore(t1);
            float score2 = GetTeamScore(t2);

            float oldScore1 = score1;
            float oldScore2 = score2;

            int homeAdjustment;

            // On a win the home adjustment applies to t1's gain: -4 when t1 is home, +4 when t2 is
            // home, 0 otherwise.
            if (win == true)
            {
                homeAdjustment = 0;
                if (t1.CompareTo(homeTeam) == 0)
                {
                    homeAdjustment = -4;
                }
                else if (t2.CompareTo(homeTeam) == 0)
                {
                    homeAdjustment = 4;
                }

                score1 += Math.Max(0f, 20 + homeAdjustment + (score2 - score1) * 0.05f);
                // The loser drops by the same Math.Max formula, taken from the winner's new score
                // and without the home adjustment, so its score never rises. Example: score1 = 1000,
                // score2 = 1200, away winner gives score1 += 20 + 4 + 10 = 1034.
                homeAdjustment = 0;
                score2 -= Math.Max(0f, 20 + homeAdjustment + (score2 - score1) * 0.05f);
                if (score1 < 0f) score1 = 0f;
                if (score2 < 0f) score2 = 0f;
            }
            else
            {
                // Draw: step1 is -0.25 for the higher-rated t1 and +0.25 for the lower-rated one.
                // Example: t1 1200 against 1000 gives 20 + 10 = 30, so score1 falls by 7.5 to
                // 1192.5.
                float max = Math.Max(score1, score2);
                float min = Math.Min(score1, score2);

                float step1 = score1 > score2 ? -0.25f : score1 < score2 ? 0.25f : 0f;
                float step2 = score2 > score1 ? -0.25f : score2 < score1 ? 0.25f : 0f;

                homeAdjustment = 0;

                score1 += step1 * Math.Max(0f, 20 + homeAdjustment + (max - min) * 0.05f);
                score2 -= step2 * Math.Min(0f, 20 + homeAdjustment + (max - min) * 0.05f);

                if (score1 < 0f) score1 = 0f;
                if (score2 < 0f) score2 = 0f;
            }

            // The flags follow the sides by name against the current batting and bowling teams;
            // they are only ever set to true here.
            if (score1 > oldScore1)
            {
                if (t1.CompareTo(TeamManager.Instance.BattingTeam) == 0)
                {
                    batInc = true;
                }
                else if (t1.CompareTo(TeamManager.Instance.BowlingTeam) == 0)
                {
                    bowlInc = true;
                }
            }

            if (score2 > oldScore2)
            {
                if (t2.CompareTo(TeamManager.Instance.BattingTeam) == 0)
                {
                    batInc = true;
                }
                else if (t2.CompareTo(TeamManager.Instance.BowlingTeam) == 0)
                {
                    bowlInc = true;
                }
            }

            return new float[] { score1, score2 };
        }

        /// <summary>
        /// Spends a batsman's points once at least 5 are held, or always when ignore is true.
        /// Timing always gets 2, placement 1, and power and speed 0 or 1 each at random. When those
        /// add up to under 5, one foot point is added. With both foot changes starting at zero,
        /// that point always goes to the front foot. So 4 or 5 points are deducted.
        /// </summary>
        public void UpgradeBatsman(PlayerDescription pd, bool ignore = false)
        {
            Random r = new Random((int) DateTime.Now.Ticks);

            if (pd.Points >= 5 || ignore)
            {
                int timingChange = 2 * 1;
                int placementChange = 1 * 1;
                int powerChange = r.Next() % 2 * 1;
                int speedChange = r.Next() % 2 * 1;

                int onBackFootChange = 0;
                int onFrontFootChange = 0;

                if (timingChange + placementChange + powerChange + speedChange < 5)
                {
                    if (onBackFootChange > onFrontFootChange && r.NextDouble() < ((onBackFootChange - onFrontFootChange) / (float) onBackFootChange))
                        onBackFootChange = 1;
                    else
                        onFrontFootChange = 1;
                }

                // Near the power ceiling (120 minus a random 0 to 19), the power point goes to
                // timing instead; near the speed ceiling, the speed point goes to placement. The
                // total deducted is unchanged.
                if (pd.Power >= (120 - (r.Next() % 20)))
                {
                    timingChange += powerChange;
                    powerChange = 0;
                }

                if (pd.PitchSpeed >= (0.375 - (r.NextDouble() * 0.0125f)))
                {
                    placementChange += speedChange;
                    speedChange = 0;
                }

                pd.Points -= timingChange + placementChange + powerChange + speedChange + onFrontFootChange + onBackFootChange;
                // Each point converts at a fixed rate; e.g. a timingChange of 2 adds 1.0 Timing.
                pd.Timing += 0.5f * timingChange;
                pd.Placement += 0.25f * placementChange;
                pd.Power += 0.2f * powerChange;
                pd.ActualSpeed += 0.01f * speedChange;

                pd.OffFrontfoot += onFrontFootChange;
                pd.OffBackfoot += onBackFootChange;
            }
        }

        /// <summary>
        /// Spends a bowler's points once more than 3 are held, or always when ignore is true.
        /// </summary>
        public void UpgradeBowler(PlayerDescription pd, bool ignore = false)
        {
            Random r = new Random((int)DateTime.Now.Ticks);

            if (pd.Points > 3 || ignore)
            {
                // Taken before the spin deduction. Example: 5 points gives skillInc 3; an off
                // spinner then spends 1 on spin, leaving 4, and 3 on skill, leaving 1, with Skill
                // rising by 1.8.
                int skillInc = (int) (pd.Points * 0.6f);

                if (pd.Type == PlayerDescription.BowlerType.OffSpin)
                {
                    int baInc = 1;
                    pd.MaxSpinOff += 0.35f * baInc;
                    pd.Points -= baInc;
                }
                else if (pd.Type == PlayerDescription.BowlerType.LegSpin)
                {
                    // A leg spinner gains leg spin 75% of the time; otherwise nothing is spent on
                    // spin.
                    if (r.NextDouble() < 0.75f)
                    {
                        int blInc = 1;
                        pd.MaxSpinLeg += 0.35f * blInc;
                        pd.Points -= blInc;
                    }
                    else
                    {
                        int baInc = 0;
                        int blInc = 0;
                        pd.MaxSpinLeg += 0.35f * blInc;
                        pd.Points -= blInc;
                        pd.MaxSpinOff += 0.35f * baInc;
                        pd.Points -= baInc;
                    }
                }

                pd.Points -= skillInc;
                pd.Skill += 0.6f * skillInc;
            }   
            // Applied whether or not an upgrade ran, so Points never stays negative after this
            // call.
            if (pd.Points < 0)
                pd.Points = 0;
        }

        /// <summary>
        /// Applies experience to every described player whose team is known and not Professional.
        /// It raises popularity, shows notices for the player's own characters (IsPlayer), levels
        /// up and auto-spends points for the rest.
        /// </summary>
        public void UpgradePlayers()
        {
            foreach (string name in PlayerDescriptionManager.Instance.List.Keys)
            {
                string t = TeamManager.Instance.GetPlayerTeam(name);
                if (t != null && TeamManager.Instance.TeamList[t].Type != Team.TeamType.Professional)
                {
                    PlayerDescription pd = PlayerDescriptionManager.Instance.List[name];

                    if (manOfMatch == name)
                    {
                        pd.Popularity += 0.05f;
                    }

                    if (pd.PreviousExperience < pd.Experience)
                    {
                        if (pd.IsPlayer)
                        {
                            // Waits for the mouse buttons to be released so the click that got
                            // here does not dismiss the notice.
                            while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton)
                                global::Utility.Input.SDL.Update();

                            parent.ModalMessage("[" + name + "] has gained " + (pd.Experience - pd.PreviousExperience) + " experience points!", "NOTICE!");
                        }
                    }

                    bool doModal = false;

                    // Each threshold crossed since the last update gives a level, a point and
                    // popularity, and the threshold doubles. Example: next 100, previous 80,
                    // experience 250 gives levels at 100 and 200, and the next threshold becomes
                    // 400.
                    while (pd.PreviousExperience < pd.NextExperience && pd.Experience >= pd.NextExperience)
                    {
                        pd.StartExperience = pd.NextExperience;
                        pd.NextExperience = (int)(pd.NextExperience * 2);
                        pd.Level++;
                        if (pd.IsPlayer)
                            pd.Points++;
                        else
                            pd.Points++;
                        pd.Popularity += 0.025f;
                        if (pd.IsPlayer)
                            doModal = true;

                    }

                    if (doModal)
                    {
                        while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton)
                            global::Utility.Input.SDL.Update();
                        parent.ModalMessage("[" + name + "] has reached level " + pd.Level + "!", "NOTICE!");
                    }

                    // Marks the experience as counted, so the next call only reports new gains.
                    pd.PreviousExperience = pd.Experience;

                    if (!pd.IsPlayer)
                    {
                        // When both ratings are at least 30, the side ahead by more than 10% of
                        // the larger rating spends first, and the other is upgraded with ignore
                        // set. Example: Skill 50 and Timing 40 differ by 10, more than 5, so the
                        // bowler upgrades first. The order matters because the first upgrade uses
                        // up the points.
                        if (pd.Skill >= 30 && pd.Timing >= 30)
                        {
                            if (pd.Skill - pd.Timing > 0.1f * Math.Max(pd.Skill, pd.Timing))
                            {
                                UpgradeBowler(pd);
                                UpgradeBatsman(pd, true);
                            }
                            else if (pd.Timing - pd.Skill > 0.1f * Math.Max(pd.Skill, pd.Timing))
                            {
                                UpgradeBatsman(pd);
                                UpgradeBowler(pd, true);
                            }
                            else
                            {
                                UpgradeBatsman(pd);
                                UpgradeBowler(pd);
                            }
                        }
                        else if (pd.Skill > pd.Timing)
                        {
                            UpgradeBowler(pd);
                        }
                        else
                        {
                            UpgradeBatsman(pd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a comma every three digits from the right for non-negative values, e.g. 1234567
        /// becomes "1,234,567".
        /// </summary>
        public string Split(int value)
        {
            string digits = value.ToString();
            string grouped = "";
            int count = 0;

            for (int i = digits.Length - 1; i >= 0; i--)
            {
                if (count > 0 && (count % 3) == 0)
                {
                    grouped = "," + grouped;
                }

                grouped = digits[i] + grouped;
                count++;
            }

            return grouped;
        }

        #endregion Private Functions
    }
}
