using System;
using System.Collections.Generic;
using Utility.Graphics;
using System.Threading;
using Tao.OpenGl;
using Resources.Fonts;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public partial class GameStateEndOfMatch : GameState
    {
        /// <summary>
        /// Doubles each double quote so the value can sit inside a double-quoted SQL literal, for
        /// example a"b becomes a""b; a null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Tests every achievement row in turn. w is compared with the human team's name, mt picks
        /// which win subcode can apply, and v is compared with that subcode's numeric target.
        /// Matching row indexes are appended to this.update, and then rows already recorded at
        /// their level or higher are removed from it.
        /// </summary>
        public void UpdateAchievements(string w, int mt, int v)
        {
            // Challenges, managed batting or bowling, simulated play and career matches earn no
            // achievements, so the method returns before touching the database.
            if (this.parent.IsChallenge || TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling() || this.parent.UsedSim || this.parent.IsCareer) return;
            // Every achievement row of the active profile is read; the profile name goes through
            // EscapeSql because it is placed inside the quoted literal.
            List<List<object>> results = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from achievements where profile=\"" + EscapeSql(ProfileManager.Instance.ActiveProfile.Name) + "\"");
            // A null result from the query ends the method with nothing added.
            if (results == null) return;
            bool simmed = false;
            // If any innings played so far was simulated or was simulated earlier, the whole match
            // is excluded.
            for (int i = 0; i < this.parent.InningNumber; i++)
            {
                if (this.parent.InningStatistics[i].Simulated || this.parent.InningStatistics[i].WasSimulated)
                {
                    simmed = true;
                    break;
                }
            }

            if (simmed) return;

            // res is the row's index in results, and that index is what goes into this.update and
            // is read back by the level check at the end.
            for (int res = 0; res < results.Count; res++)
            {
                // Column 3 holds the rule code; an empty code cannot be tested and is skipped.
                string code = results[res][3].ToString();
                if (code.Length == 0) continue;

                // A code that starts with a digit applies only when that digit equals the numeric
                // value of the current Mode; for example, a code beginning with 2 is tested only
                // in mode 2.
                if (Char.IsDigit(code[0]) && (int)this.parent.Mode == int.Parse("" + code[0]))
                {
                    // W codes need the human team to be w, the winner passed in; the third
                    // character then selects which value of mt the rule accepts.
                    if (code[1] == 'W' && !simmed)
                    {
                        if (TeamManager.Instance.HumanTeam.CompareTo(w) == 0)
                        {
                            if (code[2] == 'W')
                            {
                                // The target is the text after the first three characters; for
                                // example, 1WW50 gives target 50 and is added when mt is 0 and v
                                // is at least 50.
                                int target = int.Parse(code.Remove(0, 3));
                                if (mt == 0)
                                {
                                    if (v >= target) this.update.Add(res);
                                }
                            }
                            else if (code[2] == 'R')
                            {
                                int target = int.Parse(code.Remove(0, 3));
                                if (mt == 1)
                                {
                                    if (v >= target) this.update.Add(res);
                                }
                            }
                            else if (code[2] == 'I')
                            {
                                if (mt == 2)
                                {
                                    this.update.Add(res);
                                }
                            }
                        }
                    }
                    else if (code[1] == 'T' && !simmed)
                    {
                        // T codes carry a team total after two characters; for example, 3T200 is
                        // met when any innings the human team batted in, as Team1, reached 200
                        // runs or more.
                        int target = int.Parse(code.Remove(0, 2));
                        for (int i = 0; i < Math.Min(this.parent.InningStatistics.Length, this.parent.InningNumber); i++)
                        {
                            bool reached = false;
                            if (TeamManager.Instance.HumanTeam.CompareTo(this.parent.InningStatistics[i].Team1) == 0)
                            {
                                if (this.parent.InningStatistics[i].Runs >= target) reached = true;
                            }

                            if (reached)
                            {
                                this.update.Add(res);
                                break;
                            }
                        }
                    }
                }
                else if (code[0] == 'O')
                {
                    // O codes describe one over ball by ball from the third character on; Ob
                    // checks overs the human team batted, and any other second character checks
                    // overs it bowled.
                    if (code[1] == 'b')
                    {
                        // Only innings with the human team as Team1 are searched, and the first
                        // over that matches adds the row once.
                        for (int i = 0; i < Math.Min(this.parent.InningStatistics.Length, this.parent.InningNumber); i++)
                        {
                            if (TeamManager.Instance.HumanTeam.CompareTo(this.parent.InningStatistics[i].Team1) == 0)
                            {
                                bool overMatched = false;
                                for (int j = 0; j < this.parent.InningStatistics[i].Over.Count; j++)
                                {
                                    // k indexes the balls of the over and c counts the code
                                    // characters that matched; each character is compared with the
                                    // ball at the same position.
                                    int k = 0, c = 0;
                                    for (int rn = 2; rn < code.Length; rn++)
                                    {
                                        // A character matches when its digit equals the ball's
                                        // runs and the ball is not a wide, four wides, bye or leg
                                        // bye, so runs not scored off the bat never count; a
                                        // no-ball whose runs match does count.
                                        if (int.Parse("" + code[rn]) == this.parent.InningStatistics[i].Over[j].Ball[k].Runs &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.FourWides &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.Wide &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.LegBye &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.Bye)
                                        {
                                            c++;
                                        }
                                        else if (this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.FourWides &&
                                                this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.Wide &&
                                                this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.NoBall &&
                                                this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.FourNoBalls)
                                        {
                                            // Any other mismatch ends this over's comparison; a
                                            // wide or no-ball that does not match leaves c
                                            // unchanged but still uses up a character, because rn
                                            // and k both advance.
                                            break;
                                        }
                                        k++;
                                        // Comparison stops when the over runs out of balls, so an
                                        // over shorter than the code cannot reach the required
                                        // count.
                                        if (k > this.parent.InningStatistics[i].Over[j].Ball.Count - 1) break;
                                    }

                                    // The over matches only if every character matched in order
                                    // from its first ball; for Ob444, the first three balls must
                                    // each score 4 off the bat, giving c equal to 3.
                                    if (c == code.Length - 2)
                                    {
                                        overMatched = true;
                                        break;
                                    }
                                }

                                if (overMatched)
                                {
                                    this.update.Add(res);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The bowling side searches innings with the human team as Team2, where
                        // the human team is fielding.
                        for (int i = 0; i < Math.Min(this.parent.InningStatistics.Length, this.parent.InningNumber); i++)
                        {
                            if (TeamManager.Instance.HumanTeam.CompareTo(this.parent.InningStatistics[i].Team2) == 0)
                            {
                                bool overMatched = false;
                                for (int j = 0; j < this.parent.InningStatistics[i].Over.Count; j++)
                                {
                                    int k = 0, c = 0;
                                    for (int rn = 2; rn < code.Length; rn++)
                                    {
                                        // A W character wants a wicket, and any other character
                                        // wants a Default ball.
                                        BallStatistics.BallResult wanted = BallStatistics.BallResult.Default;
                                        if (code[rn] == 'W') wanted = BallStatistics.BallResult.Wicket;

                                        // A wicket whose Aux text contains run out, in any case,
                                        // does not count, so only dismissals not recorded as run
                                        // outs match W.
                                        if (wanted == this.parent.InningStatistics[i].Over[j].Ball[k].Result &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Aux.ToLower().IndexOf("run out") == -1)
                                        {
                                            c++;
                                        }
                                        else if (this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.FourWides &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.Wide &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.NoBall &&
                                            this.parent.InningStatistics[i].Over[j].Ball[k].Result != BallStatistics.BallResult.FourNoBalls)
                                        {
                                            break;
                                        }
                                        k++;
                                        if (k > this.parent.InningStatistics[i].Over[j].Ball.Count - 1) break;
                                    }

                                    if (c == code.Length - 2)
                                    {
                                        overMatched = true;
                                        break;
                                    }
                                }

                                if (overMatched)
                                {
                                    this.update.Add(res);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (code[0] == 'I')
                {
                    // IR codes are met when any batsman of the human team, in any innings it
                    // batted, made at least the target; for example, IR100 needs a single score of
                    // 100 or more.
                    if (code[1] == 'R')
                    {
                        int target = int.Parse(code.Remove(0, 2));
                        for (int i = 0; i < Math.Min(this.parent.InningStatistics.Length, this.parent.InningNumber); i++)
                        {
                            bool reached = false;
                            if (TeamManager.Instance.HumanTeam.CompareTo(this.parent.InningStatistics[i].Team1) == 0)
                            {
                                // Batsman is keyed by name, and the first batsman at or over the
                                // target is enough.
                                foreach (string key in this.parent.InningStatistics[i].Batsman.Keys)
                                {
                                    if (this.parent.InningStatistics[i].Batsman[key].Runs >= target)
                                    {
                                        reached = true;
                                        break;
                                    }
                                }
                            }

                            if (reached)
                            {
                                this.update.Add(res);
                                break;
                            }
                        }
                    }
                    else if (code[1] == 'W')
                    {
                        // IW codes are the bowling counterpart: some bowler of the human team took
                        // at least the target wickets in one innings where it was Team2.
                        int target = int.Parse(code.Remove(0, 2));
                        for (int i = 0; i < Math.Min(this.parent.InningStatistics.Length, this.parent.InningNumber); i++)
                        {
                            bool reached = false;
                            if (TeamManager.Instance.HumanTeam.CompareTo(this.parent.InningStatistics[i].Team2) == 0)
                            {
                                foreach (string key in this.parent.InningStatistics[i].Bowler.Keys)
                                {
                                    if (this.parent.InningStatistics[i].Bowler[key].Wickets >= target)
                                    {
                                        reached = true;
                                        break;
                                    }
                                }
                            }

                            if (reached)
                            {
                                this.update.Add(res);
                                break;
                            }
                        }
                    }
                }
            }

            // Walking backwards lets RemoveAt drop an entry without shifting the entries still to
            // be checked.
            for (int i = this.update.Count - 1; i >= 0; i--)
            {
                // Column 0 of the row is parsed as its id and column 4 as its level.
                int id = int.Parse(results[this.update[i]][0].ToString());
                int level = int.Parse(results[this.update[i]][4].ToString());
                // A count above zero means a row with this id for the profile already has this
                // level or higher, so the candidate is removed; a null or empty result leaves it
                // in the list.
                List<List<object>> newresults = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select count(*) from achievements where level >= " + level + " and id = " + id + " and profile=\"" + EscapeSql(ProfileManager.Instance.ActiveProfile.Name) + "\"");
                if (newresults != null)
                {
                    if (newresults.Count > 0)
                    {
                        if (newresults[0].Count > 0)
                        {
                            if (int.Parse(newresults[0][0].ToString()) > 0)
                            {
                                this.update.RemoveAt(i);
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread with the challenge id from param[0]. Any exception sets error to
        /// 1, and running is cleared in every case so the waiting loop in ReplyFBChallenge can end.
        /// </summary>
        private void ThreadUpdateChallenge()
        {
            try
            {
                service.UpdateChallenge((int)param[0], 1);
            }
            catch (Exception)
            {
                error = 1;
            }
            finally
            {
                running = false;
            }
        }

        /// <summary>
        /// Marks a challenge as beaten on the server, then posts a message about this match to the
        /// challenger's wall. The method blocks until the worker thread ends, while keeping the
        /// window responsive.
        /// </summary>
        private void ReplyFBChallenge(int id)
        {
            param = new object[] { id };

            // running is set before the thread starts; set after it, a fast worker could clear it
            // first and then have it set again, and the wait would never end.
            running = true;

            Thread updateChallenge = new Thread(ThreadUpdateChallenge);
            updateChallenge.Start();

            // One frame is drawn: the screen is cleared with a black box and a centred Contacting
            // server... panel and label are shown, then pushed with OpenGL.Update.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

            string temp = "Contacting server...";
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            int[] measure = font.MeasureString(temp);
            OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, colour);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            GameState.DrawOutline(OpenGL.Width / 2 - measure[0] / 2, OpenGL.Height / 2 + measure[1] / 2, temp, Colour.White, font);
            // The loop that follows pumps Windows messages until the worker clears running;
            // nothing is redrawn while it waits.
            OpenGL.Update();

            while (running) System.Windows.Forms.Application.DoEvents();

            // The poster text is split on commas, with the last name first and the first name
            // second; the lookups below use both parts.
            string[] poster = service.GetPoster(id).Split(',');
            string firstName = poster[1];
            string lastName = poster[0];

            user myself = null;
            user friend = null;

            // If either user lookup throws, error is set to 1 and the method returns without
            // posting.
            try
            {
                myself = Social.GetUser();
                friend = Social.GetFriend(firstName, lastName);
            }
            catch (Exception)
            {
                error = 1;
                return;
            }

            List<long> to = new List<long>();
            to.Add(friend.id);
            // The message describes innings index 1, the second innings, giving its runs, wickets,
            // overs summary from MaximumOvers times six balls, and both team names.
            string message = myself.first_name + " " + myself.last_name + " has beaten your challenge with a score of " + this.parent.InningStatistics[1].Runs + " / " + this.parent.InningStatistics[1].Wickets + " in " + this.parent.InningStatistics[1].Summary(this.parent.MaximumOvers * 6) + " overs as " + this.parent.InningStatistics[1].Team1 + " vs " + this.parent.InningStatistics[1].Team2 + "!";
            Social.PostWall(message, to);
        }

        /// <summary>
        /// Worker for a score upload. param must hold seven entries: the first three are sent as
        /// strings, and the last four must be boxed ints, because the casts unbox them. Failure and
        /// completion are reported through error and running, as in ThreadUpdateChallenge.
        /// </summary>
        private void ThreadAddScore()
        {
            try
            {
                service.AddScore(param[0].ToString(), param[1].ToString(), param[2].ToString(), (int)param[3], (int)param[4], (int)param[5], (int)param[6]);
            }
            catch (Exception)
            {
                error = 1;
            }
            finally
            {
                running = false;
            }
        }

        /// <summary>
        /// Rates a team's batting as the mean Timing, divided by 100, of its six best-timing
        /// players.
        /// </summary>
        public float GetBattingStrength(string team)
        {
            float strength = 0.0f;

            int[] byTiming = new int[TeamManager.Instance.TeamList[team].Players.Count];
            int[] bySkill = new int[TeamManager.Instance.TeamList[team].Players.Count];

            // byTiming and bySkill hold indices into the player list, so sorting them leaves the team's own
            // order untouched.
            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                byTiming[i] = i;
                bySkill[i] = i;
            }

            // Selection sort, descending: byTiming by Timing and bySkill by Skill, each on its own.
            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                string pt = TeamManager.Instance.TeamList[team].Players[byTiming[i]];
                string pb = TeamManager.Instance.TeamList[team].Players[bySkill[i]];

                for (int j = i + 1; j < TeamManager.Instance.TeamList[team].Players.Count; j++)
                {
                    string npt = TeamManager.Instance.TeamList[team].Players[byTiming[j]];
                    string npb = TeamManager.Instance.TeamList[team].Players[bySkill[j]];

                    if (PlayerDescriptionManager.Instance.List[npt].Timing > PlayerDescriptionManager.Instance.List[pt].Timing)
                    {
                        int temp = byTiming[i];
                        byTiming[i] = byTiming[j];
                        byTiming[j] = temp;
                        pt = npt;
                    }

                    if (PlayerDescriptionManager.Instance.List[npb].Skill > PlayerDescriptionManager.Instance.List[pb].Skill)
                    {
                        int temp = bySkill[i];
                        bySkill[i] = bySkill[j];
                        bySkill[j] = temp;
                        pb = npb;
                    }
                }
            }

            // Only the first six entries of the Timing order add to the sum.
            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                string batsman = TeamManager.Instance.TeamList[team].Players[byTiming[i]];

                if (i < 6)
                {
                    strength += PlayerDescriptionManager.Instance.List[batsman].Timing / 100.0f;
                }
            }

            // The divisor stays 6 even for a team with fewer players; for example, four players
            // with Timing 90 give 3.6 / 6 = 0.6, while six players with Timing 80 give 0.8.
            strength /= 6;

            return strength;
        }

        /// <summary>
        /// Rates bowling as the mean Skill, divided by 100, of up to six players in descending
        /// Skill order whose scaled Skill is at least 0.5. It uses the same index sort as
        /// GetBattingStrength.
        /// </summary>
        public float GetBowlingStrength(string team)
        {
            float strength = 0.0f;

            int bowlersCounted = 0;

            int[] byTiming = new int[TeamManager.Instance.TeamList[team].Players.Count];
            int[] bySkill = new int[TeamManager.Instance.TeamList[team].Players.Count];

            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                byTiming[i] = i;
                bySkill[i] = i;
            }

            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                string pt = TeamManager.Instance.TeamList[team].Players[byTiming[i]];
                string pb = TeamManager.Instance.TeamList[team].Players[bySkill[i]];

                for (int j = i + 1; j < TeamManager.Instance.TeamList[team].Players.Count; j++)
                {
                    string npt = TeamManager.Instance.TeamList[team].Players[byTiming[j]];
                    string npb = TeamManager.Instance.TeamList[team].Players[bySkill[j]];

                    if (PlayerDescriptionManager.Instance.List[npt].Timing > PlayerDescriptionManager.Instance.List[pt].Timing)
                    {
                        int temp = byTiming[i];
                        byTiming[i] = byTiming[j];
                        byTiming[j] = temp;
                        pt = npt;
                    }

                    if (PlayerDescriptionManager.Instance.List[npb].Skill > PlayerDescriptionManager.Instance.List[pb].Skill)
                    {
                        int temp = bySkill[i];
                        bySkill[i] = bySkill[j];
                        bySkill[j] = temp;
                        pb = npb;
                    }
                }
            }

            // The loop visits every player in Skill order, but once six qualifying bowlers are
            // counted, the rest add nothing.
            for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
            {
                string bowler = TeamManager.Instance.TeamList[team].Players[bySkill[i]];

                if (bowlersCounted < 6)
                {
                    // Only players reaching the 0.5 cutoff count toward bowlersCounted, the divisor below.
                    if (PlayerDescriptionManager.Instance.List[bowler].Skill / 100.0f >= 0.5f)
                    {
                        strength += PlayerDescriptionManager.Instance.List[bowler].Skill / 100.0f;
                        bowlersCounted++;
                    }
                }
            }

            // For example, Skills 90, 70, 60 and 40 count the first three, giving (0.9 + 0.7 +
            // 0.6) / 3, which is about 0.733.
            strength /= bowlersCounted;

            return strength;
        }
    }
}
