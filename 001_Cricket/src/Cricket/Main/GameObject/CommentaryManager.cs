/*
 * Builds cricket commentary text from tables read out of a comma-separated file, and queues the
 * names of matching audio clips. Load fills description tables for bowling, batting, fielding and
 * match events, plus an audio table beside each of the first three, and reads CommentaryKey
 * records once a NEW line appears. Each description list and its audio list are filled in step, so
 * one random index picks both a line of text and its clip (or null). The getters read the live
 * match through the TeamManager, PlayerDescriptionManager, Ball and Pitch singletons and index the
 * tables directly, so Load must run before any of them. End-of-match text also scores players for
 * a man of the match and rates the two squads against each other.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Keeps every commentary table in memory. Getters that have audio push the chosen clip name
    /// onto a queue that the caller supplies.
    /// </summary>
    public class CommentaryManager
    {
        /// <summary>
        /// Backing field for Instance, created on first read. The constructor is public, so code
        /// can also build separate instances, each with its own empty tables.
        /// </summary>
        private static CommentaryManager manager;

        public static CommentaryManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new CommentaryManager();
                }

                return manager;
            }
        }

        public int COMMENT_OFF = 1;
        public int COMMENT_LEG = 2;
        public int COMMENT_PACE;

        /// <summary>
        /// Load fills this as [third BOWL field][second BOWL field][range]. GetBowlingCommentary
        /// reads it as [part][bowler kind 0/1/2][range]. Range keys are float[] arrays, which
        /// compare by reference, so a lookup only works with an array taken from Keys. That is why
        /// Load reuses a near-equal key and the getters scan Keys instead of building new arrays.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<float[], List<string>>>> ballDescr;
        /// <summary>
        /// Maps a result id to speed ranges and their lines. GetBattingCommentary also uses the
        /// ranges 10–16 as fixed slots for shot categories such as a duck, a leave or a defensive
        /// shot.
        /// </summary>
        private Dictionary<int, Dictionary<float[], List<string>>> batDescr;
        /// <summary>
        /// Maps runs to lines. Dismissals use negative keys: -1 caught, -10 caught off an edge, -2
        /// bowled, -3 lbw, -4 stumped and -5 run out. Four or more runs that were not a boundary
        /// use -20 downward.
        /// </summary>
        private Dictionary<int, List<string>> fieldDescr;
        /// <summary>
        /// Maps an event id to lines. Ids 0–16 serve per-ball events and 17–24 the end-of-match
        /// summary. Lines under id 21 start with a digit used as a filter, and lines under id 6
        /// have the form "low-high;text".
        /// </summary>
        private Dictionary<int, List<string>> eventDescr;

        /// <summary>
        /// Same shape as ballDescr. Each entry lines up by index with a description line and is
        /// null when the file line gave no audio field.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<float[], List<string>>>> ballAudio;
        private Dictionary<int, Dictionary<float[], List<string>>> batAudio;
        private Dictionary<int, List<string>> fieldAudio;

        /// <summary>
        /// Records read after the NEW marker. GetCommentary scans them in file order and the first
        /// match wins.
        /// </summary>
        private List<CommentaryKey> commentary = new List<CommentaryKey>();

        public CommentaryManager()
        {
            ballDescr = new Dictionary<int, Dictionary<int, Dictionary<float[], List<string>>>>();
            batDescr = new Dictionary<int, Dictionary<float[], List<string>>>();
            fieldDescr = new Dictionary<int, List<string>>();
            eventDescr = new Dictionary<int, List<string>>();
            ballAudio = new Dictionary<int, Dictionary<int, Dictionary<float[], List<string>>>>();
            batAudio = new Dictionary<int, Dictionary<float[], List<string>>>();
            fieldAudio = new Dictionary<int, List<string>>();
        }

        /// <summary>
        /// Turns the edge flags into one EdgeType, checked in this order: bottom, inside, top,
        /// leading, then any edge. If several flags are set, the earliest wins. For example, edged
        /// and topEdged both true gives Top.
        /// </summary>
        private EdgeType Map(GameStateDeliver state)
        {
            if (state.bottomEdged == true)
            {
                return EdgeType.Bottom;
            }
            else if (state.insideEdge == true)
            {
                return EdgeType.Inside;
            }
            else if (state.topEdged == true)
            {
                return EdgeType.Top;
            }
            else if (state.leadingEdge == true)
            {
                return EdgeType.Leading;
            }
            else if (state.edged == true)
            {
                return EdgeType.Outside;
            }
            else
            {
                return EdgeType.None;
            }
        }


        /// <summary>
        /// Left-pads with zeros up to width w, so ("7", 3) gives "007". A string already w long or
        /// longer comes back unchanged.
        /// </summary>
        public string Pad(string v, int w)
        {
            while (v.Length < w)
            {
                v = "0" + v;
            }

            return v;
        }

        /// <summary>
        /// Turns the short form made by Strip back into a full squad name. The batting side is
        /// searched first, then the bowling side, and the first match is returned. For example, "J
        /// Smith" finds "John Smith". If two players share a short form, the one earlier in that
        /// order wins. If nothing matches, the result is null.
        /// </summary>
        public string FindPlayer(string shrt)
        {
            foreach (string team in TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players)
            {
                if (Strip(team) == shrt)
                {
                    return team;
                }
            }

            foreach (string team2 in TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players)
            {
                if (Strip(team2) == shrt)
                {
                    return team2;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the Text of the first CommentaryKey that matches this delivery on every field,
        /// or null when none does, because text is never assigned.
        /// </summary>
        public string GetCommentary(GameStateDeliver state, BallStatistics stat)
        {
            string text = null;
            for (int j = 0; j < commentary.Count; j++)
            {
                // The movement, speed and timing ranges are half-open [low, high), while the run
                // range includes both ends. Hit matches only when its value equals whether the
                // ball left the bat with positive speed.
                if (commentary[j].BowlerType == PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type &&
                    commentary[j].DeliveryType == PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType &&
                    commentary[j].EdgeType == Map(state) &&
                    commentary[j].LengthType == Ball.Instance.LastLength &&
                    commentary[j].LineType == Ball.Instance.LastLine &&
                    commentary[j].LineType2 == Ball.Instance.LastLine2 &&
                    commentary[j].Shot == state.sshot && 
                    commentary[j].Result == stat.Result && 
                    commentary[j].Hit == stat.SpeedOffBat > 0f && 
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial >= commentary[j].MovementRange[0] && 
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial < commentary[j].MovementRange[1] && 
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed >= commentary[j].SpeedRange[0] && 
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed < commentary[j].SpeedRange[1] &&
                    state.runs >= commentary[j].RunRange[0] && state.runs <= commentary[j].RunRange[1] &&
                    state.offBat >= commentary[j].TimingRange[0] && state.offBat < commentary[j].TimingRange[1])
                {
                    return commentary[j].Text;
                }
            }

            return text;
        }

        /// <summary>
        /// Chooses a man of the match for limited-overs games; a Test always returns "". Only the
        /// second innings (index 1) is scored, and the current BattingTeam is taken as the side
        /// that batted in it. Batsmen get 2 points a run, catchers 1 a catch and bowlers 50 a
        /// wicket. The winning side's points are then doubled.
        /// </summary>
        public string GetMOM( GameInstance instance)
        {
            string momHandle = "";
            
            if (instance.Mode != GameInstance.GameMode.Test)            
            {
                string bowlTeam = TeamManager.Instance.BowlingTeam;
                string batTeam = TeamManager.Instance.BattingTeam;
                Team batting = TeamManager.Instance.TeamList[batTeam];
                Team bowling = TeamManager.Instance.TeamList[bowlTeam];
                int max = int.MinValue;
                int min = int.MinValue;

                Dictionary<string, int> fieldingScore = new Dictionary<string,int>();

                Dictionary<string, int> battingScore = new Dictionary<string,int>();

                // Walks the first Expected players of the batting squad. Each of them must have an
                // entry in the second innings' Batsman table.
                for (int i = 0; i < instance.Expected; i++)
                {
                    if (instance.InningStatistics[1].Batsman[batting.Players[i]].Runs < min)
                    {
                        min = instance.InningStatistics[1].Batsman[batting.Players[i]].Runs;
                    }
                    if (instance.InningStatistics[1].Batsman[batting.Players[i]].Runs > max)
                    {
                        max = instance.InningStatistics[1].Batsman[batting.Players[i]].Runs;
                    }
                    if (!battingScore.ContainsKey(batting.Players[i]))
                    {
                        battingScore.Add(batting.Players[i], 0);
                    }
                    battingScore[batting.Players[i]] += instance.InningStatistics[1].Batsman[batting.Players[i]].Runs * 2;
                    
                    // A caught dismissal is parsed for the catcher's name. For example,
                    // "c|A|Lee|b|Khan" loses its "c|", becomes "A Lee b Khan" once bars turn to
                    // spaces, and is cut at " b " to give "A Lee". The text must contain " b " for
                    // that cut.
                    if (instance.InningStatistics[1].Batsman[batting.Players[i]].HowOut != null &&
                        instance.InningStatistics[1].Batsman[batting.Players[i]].HowOut.StartsWith("c|"))
                    {
                        string fielder = instance.InningStatistics[1].Batsman[batting.Players[i]].HowOut.Remove(0, 2);
                        fielder = fielder.Replace('|', ' ');
                        fielder = fielder.Substring(0, fielder.IndexOf(" b "));

                        // Removes every '+' from the name before looking it up.
                        while (fielder.IndexOf("+") != -1)
                        {
                            fielder = fielder.Remove(fielder.IndexOf("+"), 1);
                        }
                        
                        // A catcher whose short form matches no squad player earns no fielding
                        // points.
                        fielder = FindPlayer(fielder);
                        if (fielder != null)
                        {
                            if (!fieldingScore.ContainsKey(fielder))
                            {
                                fieldingScore.Add(fielder, 0);
                            }
                        }
                        if (fielder != null)
                        {
                            fieldingScore[fielder] ++;
                        }
                    }
                }

                // Adds 50 points for each wicket taken by the first Expected bowling players. Each
                // of them needs an entry in the Bowler table, even with no wickets.
                for (int i = 0; i < instance.Expected; i++)
                {
                    if (!fieldingScore.ContainsKey(bowling.Players[i]))
                    {
                        fieldingScore.Add(bowling.Players[i],0);
                    }
                    fieldingScore[bowling.Players[i]] += instance.InningStatistics[1].Bowler[bowling.Players[i]].Wickets * 50;
                }

                // The target is the Duckworth–Lewis figure unless it is -1, and otherwise the
                // first-innings total. If the target is 250, a chase of 240 doubles the fielding
                // side's points and a chase of 251 doubles the batting side's. A chase of exactly
                // 250 doubles neither.
                int target = instance.DuckworthLewisRuns != -1 ? instance.DuckworthLewisRuns : instance.InningStatistics[0].Runs;
                if (target > instance.InningStatistics[1].Runs)
                {
                    // The keys are copied first so the values are changed while looping over a
                    // separate list, not while enumerating the dictionary itself.
                    List<string> keys = new List<string>();
                    foreach (string key in fieldingScore.Keys)
                    {
                        keys.Add(key);
                    }

                    for (int i = 0; i < keys.Count; i++)
                    {
                        fieldingScore[keys[i]] *= 2;
                    }
                }
                else if (instance.InningStatistics[1].Runs > target)
                {
                    List<string> keys = new List<string>();
                    foreach (string key in battingScore.Keys)
                    {
                        keys.Add(key);
                    }

                    for (int i = 0; i < keys.Count; i++)
                    {
                        battingScore[keys[i]] *= 2;
                    }
                }

                // Starting from 0 means a player needs a positive score to be chosen. If nobody
                // scores, the result stays "".
                int bestScore = 0;
                foreach (string key in fieldingScore.Keys)
                {
                    if (fieldingScore[key] > bestScore)
                    {
                        bestScore = fieldingScore[key]; 
                        momHandle = key;
                    }
                }

                // Batsmen are compared after fielders and must score strictly higher to take the
                // award, so a tie goes to the fielding-side player found first.
                foreach (string key in battingScore.Keys)
                {
                    if (battingScore[key] > bestScore)
                    {
                        bestScore = battingScore[key];
                        momHandle = key;
                    }
                }
            }

            return momHandle;
        }

        /// <summary>
        /// Averages (1 − factor) over the pitch's swing, seam and spin. For example, swing 1.0,
        /// seam 0.7 and spin 1.3 give (0 + 0.3 − 0.3) / 3 = 0. Factors below 1 push the result up
        /// and factors above 1 push it down.
        /// </summary>
        public float GetPitchEase()
        {
            float prob = 0.0f;
            int count = 0;
            prob += 1.0f - Pitch.Instance.Description.Swing;
            count++;
            prob += 1.0f - Pitch.Instance.Description.Seam;
            count++;
            prob += 1.0f - Pitch.Instance.Description.Spin;
            count++;

            if (count <= 0)
            {
                return 0.0f;
            }
            
            return prob / count;
        }

        /// <summary>
        /// Builds the end-of-match summary from the result line in text. For limited-overs games it
        /// adds a margin line and a pitch line. For every game it parses the winner and margin,
        /// names the pitch's weak and strong disciplines, rates both squads, adds a verdict line,
        /// fills placeholders and capitalises after full stops.
        /// </summary>
        public string GetEOMEventCommentary(GameInstance instance, string text)
        {
            string actualText = "";

            // The seed is the clock tick count cut to an int. Calls that read the same tick value
            // get the same seed and so the same picks.
            Random rand = new Random((int) DateTime.Now.Ticks);
            if (instance.Mode != GameInstance.GameMode.Test)
            {
                int wickets = -1;
                int runs = -1;

                // "wickets" is checked before "runs", so text containing both takes the wickets
                // branch. The number is the second-to-last word, or the third-to-last when the
                // text ends in ')'. For example, "X wins by 4 wickets (note)" gives "4".
                if (text.IndexOf("wickets") != -1)
                {
                    if (text.EndsWith(")"))
                    {
                        wickets = int.Parse(text.Split(' ')[text.Split(' ').Length - 3]);
                    }
                    else
                    {
                        wickets = int.Parse(text.Split(' ')[text.Split(' ').Length - 2]);
                    }

                    // A margin of more than 5 wickets draws from id 17, 3–5 wickets from 18, and
                    // 0–2 from 19.
                    if (wickets > 5)
                    {
                        actualText += " " + eventDescr[17][rand.Next() % eventDescr[17].Count];
                    }
                    else if (wickets > 2)
                    {
                        actualText += " " + eventDescr[18][rand.Next() % eventDescr[18].Count];
                    }
                    else
                    {
                        actualText += " " + eventDescr[19][rand.Next() % eventDescr[19].Count];
                    }

                }
                else if (text.IndexOf("runs") != -1)
                {
                    if (text.EndsWith(")"))
                    {
                        runs = int.Parse(text.Split(' ')[text.Split(' ').Length - 3]);
                    }
                    else
                    {
                        runs = int.Parse(text.Split(' ')[text.Split(' ').Length - 2]);
                    }

                    // A margin of 60 runs or more draws from id 17, 20–59 from 18, and under 20
                    // from 19, the same ids as the wicket margins.
                    if (runs > 59)
                    {
                        actualText += " " + eventDescr[17][rand.Next() % eventDescr[17].Count];
                    }
                    else if (runs > 19)
                    {
                        actualText += " " + eventDescr[18][rand.Next() % eventDescr[18].Count];
                    }
                    else
                    {
                        actualText += " " + eventDescr[19][rand.Next() % eventDescr[19].Count];
                    }
                }
                else
                {
                    // A result with neither word, such as a tie or a draw, uses id 20.
                    actualText += " " + eventDescr[20][rand.Next() % eventDescr[20].Count];
                }


                // Maps pitch ease to a digit capped at 3. Ease of 0 or more gives 3. An ease of
                // -0.1 gives ceil((-0.5 + 1) × 3) = 2, -0.15 gives ceil(0.75) = 1, and -0.2 gives
                // 0.
                int prob = Math.Min(3, (int)Math.Ceiling(((GetPitchEase() / 0.2f + 1) * 3)));
                List<string> probs = new List<string>();
                for (int i = 0; i < eventDescr[21].Count; i++)
                {
                    if (eventDescr[21][i].StartsWith(prob + ""))
                    {
                        probs.Add(eventDescr[21][i].Substring(1));
                    }
                }

                // At least one id-21 line must start with the computed digit. That digit is
                // removed before the line is used.
                actualText += " " + probs[rand.Next() % probs.Count];
            }

            string winner = null;
            string margin = null;

            // For "Team A wins by 4 wickets", the winner is every word before "wins" ("Team A")
            // and the margin is every word after "by" ("4 wickets"). A drawn result leaves both
            // null, and the later Replace calls then remove #WINNER and #RESULT.
            if (text.IndexOf("drawn") == -1)
            {
                string bit = text;
                string[] t = bit.Split(' ');
                winner = "";

                for (int i = 0; i < t.Length; i++)
                {
                    if (t[i].Equals("wins"))
                    {
                        break;
                    }

                    winner += t[i] + " ";
                }

                winner = winner.Trim();

                margin = null;
                for (int i = 0; i < t.Length; i++)
                {
                    if (t[i].Equals("by"))
                    {
                        margin = "";
                        continue;
                    }
                    else if (margin != null)
                    {
                        margin += t[i] + " ";
                    }
                }

                if (margin != null)
                {
                    margin = margin.Trim();
                }
            }

            // Lists the disciplines whose pitch factor is below 1. For example, swing and spin
            // give "swing or spin", and all three give "swing, seam or spin". A factor of exactly
            // 1 appears in neither this list nor the one below.
            string iSwing = "";

            if (Pitch.Instance.Description.Swing < 1.0f)
            {
                iSwing += ",swing";
            }
            if (Pitch.Instance.Description.Seam < 1.0f)
            {
                iSwing += ",seam";
            }
            if (Pitch.Instance.Description.Spin < 1.0f)
            {
                iSwing += ",spin";
            }


            if (iSwing.StartsWith(","))
            {
                iSwing = iSwing.Substring(1);
            }

            // A single discipline splits into one piece and is left as it is. Only two or more are
            // joined.
            if (iSwing.Split(',').Length > 1)
            {
                string[] list = iSwing.Split(',');

                string joined = "";
                for (int i = 0; i < list.Length; i++)
                {
                    if (i == list.Length - 1)
                    {
                        joined += " or " + list[i];
                    }
                    else if (i == 0)
                    {
                        joined += list[i];
                    }
                    else
                    {
                        joined += ", " + list[i];
                    }
                }

                iSwing = joined;
            }
            // Empty means no factor is below 1.
            if (iSwing == null || iSwing.Trim().Length == 0)
            {
                iSwing = "any of the disciplines";
            }

            // Same build as above, for factors above 1, joined with "and" and falling back to "all
            // of the disciplines".
            string oSwing = "";
            if (Pitch.Instance.Description.Swing > 1.0f)
            {
                oSwing += ",swing";
            }
            if (Pitch.Instance.Description.Seam > 1.0f)
            {
                oSwing += ",seam";
            }
            if (Pitch.Instance.Description.Spin > 1.0f)
            {
                oSwing += ",spin";
            }


            if (oSwing.StartsWith(","))
            {
                oSwing = oSwing.Substring(1);
            }

            if (oSwing.Split(',').Length > 1)
            {
                string[] list = oSwing.Split(',');

                string joined = "";
                for (int i = 0; i < list.Length; i++)
                {
                    if (i == list.Length - 1)
                    {
                        joined += " and " + list[i];
                    }
                    else if (i == 0)
                    {
                        joined += list[i];
                    }
                    else
                    {
                        joined += ", " + list[i];
                    }
                }

                oSwing = joined;
            }
            if (oSwing == null || oSwing.Trim().Length == 0)
            {
                oSwing = "all of the disciplines";
            }

            string better = "";
            string worse = "";

            string bowlTeam = TeamManager.Instance.BowlingTeam;
            string batTeam = TeamManager.Instance.BattingTeam;
            Team batting = TeamManager.Instance.TeamList[batTeam];
            Team bowling = TeamManager.Instance.TeamList[bowlTeam];

            // Each side gets three scores: the mean Timing/100 of its five best timers, the mean
            // Skill/100 of its best bowlers (four in a Test, five otherwise), and the mean
            // Accuracy/100 of every player.
            List<float> bowlingSideScores = new List<float>();
            List<float> battingSideScores = new List<float>();
            bowlingSideScores.Add(0.0f);
            bowlingSideScores.Add(0.0f);
            bowlingSideScores.Add(0.0f);
            int count = 0;
            // Index arrays into the squad list. Both start as the identity order 0..n-1 and are
            // then sorted.
            int[] byTiming = new int[TeamManager.Instance.TeamList[bowlTeam].Players.Count];
            int[] bySkill = new int[TeamManager.Instance.TeamList[bowlTeam].Players.Count];
            for (int i = 0; i < TeamManager.Instance.TeamList[bowlTeam].Players.Count; i++)
            {
                byTiming[i] = i;
                bySkill[i] = i;
            }
            // This is a selection-style sort on two index arrays at once. byTiming ends up ordered by
            // Timing and bySkill by Skill, both highest first.
            for (int i = 0; i < TeamManager.Instance.TeamList[bowlTeam].Players.Count; i++)
            {
                string bestByTiming = TeamManager.Instance.TeamList[bowlTeam].Players[byTiming[i]];
                string bestBySkill = TeamManager.Instance.TeamList[bowlTeam].Players[bySkill[i]];

                for (int j = i + 1; j < TeamManager.Instance.TeamList[bowlTeam].Players.Count; j++)
                {
                    string candidateByTiming = TeamManager.Instance.TeamList[bowlTeam].Players[byTiming[j]];
                    string candidateBySkill = TeamManager.Instance.TeamList[bowlTeam].Players[bySkill[j]];

                    // The strict comparison keeps the earlier index ahead when two players are
                    // level.
                    if (PlayerDescriptionManager.Instance.List[candidateByTiming].Timing > PlayerDescriptionManager.Instance.List[bestByTiming].Timing)
                    {
                        int temp = byTiming[i];
                        byTiming[i] = byTiming[j];
                        byTiming[j] = temp;
                        bestByTiming = TeamManager.Instance.TeamList[bowlTeam].Players[byTiming[i]];
                    }
                    if (PlayerDescriptionManager.Instance.List[candidateBySkill].Skill > PlayerDescriptionManager.Instance.List[bestBySkill].Skill)
                    {
                        int temp = bySkill[i];
                        bySkill[i] = bySkill[j];
                        bySkill[j] = temp;
                        bestBySkill = TeamManager.Instance.TeamList[bowlTeam].Players[bySkill[i]];
                    }
                }
            }

            for (int i = 0; i < TeamManager.Instance.TeamList[bowlTeam].Players.Count; i++)
            {
                string bowler = TeamManager.Instance.TeamList[bowlTeam].Players[bySkill[i]];
                string batsman = TeamManager.Instance.TeamList[bowlTeam].Players[byTiming[i]];

                // The sum is divided by 5 even if the squad has fewer players. For example,
                // timings of 80, 70, 60, 50 and 40 give 3.0 / 5 = 0.6.
                if (i < 5)
                {
                    bowlingSideScores[0] += PlayerDescriptionManager.Instance.List[batsman].Timing / 100.0f;
                }

                // count records how many bowlers were added so that score[1] is their mean.
                if (i < (instance.Mode == GameInstance.GameMode.Test ? 4 : 5))
                {
                    count++;
                    bowlingSideScores[1] += PlayerDescriptionManager.Instance.List[bowler].Skill / 100.0f;
                }

                // Accuracy is summed over the whole squad, so the sort order does not affect it.
                bowlingSideScores[2] += PlayerDescriptionManager.Instance.List[bowler].Accuracy / 100.0f;
            }

            bowlingSideScores[0] /= 5.0f;
            bowlingSideScores[1] /= count;
            bowlingSideScores[2] /= TeamManager.Instance.TeamList[bowlTeam].Players.Count;

            battingSideScores.Add(0.0f);
            battingSideScores.Add(0.0f);
            battingSideScores.Add(0.0f);
            count = 0;
            // The batting side's index arrays take their size from the bowling squad, so both
            // squads are expected to list the same number of players.
            byTiming = new int[TeamManager.Instance.TeamList[bowlTeam].Players.Count];
            bySkill = new int[TeamManager.Instance.TeamList[bowlTeam].Players.Count];
            for (int i = 0; i < TeamManager.Instance.TeamList[bowlTeam].Players.Count; i++)
            {
                byTiming[i] = i;
                bySkill[i] = i;
            }
            for (int i = 0; i < TeamManager.Instance.TeamList[batTeam].Players.Count; i++)
            {
                string bestByTiming = TeamManager.Instance.TeamList[batTeam].Players[byTiming[i]];
                string bestBySkill = TeamManager.Instance.TeamList[batTeam].Players[bySkill[i]];

                for (int j = i + 1; j < TeamManager.Instance.TeamList[batTeam].Players.Count; j++)
                {
                    string candidateByTiming = TeamManager.Instance.TeamList[batTeam].Players[byTiming[j]];
                    string candidateBySkill = TeamManager.Instance.TeamList[batTeam].Players[bySkill[j]];

                    if (PlayerDescriptionManager.Instance.List[candidateByTiming].Timing > PlayerDescriptionManager.Instance.List[bestByTiming].Timing)
                    {
                        int temp = byTiming[i];
                        byTiming[i] = byTiming[j];
                        byTiming[j] = temp;
                        bestByTiming = TeamManager.Instance.TeamList[batTeam].Players[byTiming[i]];
                    }
                    if (PlayerDescriptionManager.Instance.List[candidateBySkill].Skill > PlayerDescriptionManager.Instance.List[bestBySkill].Skill)
                    {
                        int temp = bySkill[i];
                        bySkill[i] = bySkill[j];
                        bySkill[j] = temp;
                        bestBySkill = TeamManager.Instance.TeamList[batTeam].Players[bySkill[i]];
                    }
                }
            }

            for (int i = 0; i < TeamManager.Instance.TeamList[batTeam].Players.Count; i++)
            {
                string bowler = TeamManager.Instance.TeamList[batTeam].Players[bySkill[i]];
                string batsman = TeamManager.Instance.TeamList[batTeam].Players[byTiming[i]];

                if (i < 5)
                {
                    battingSideScores[0] += PlayerDescriptionManager.Instance.List[batsman].Timing / 100.0f;
                }

                if (i < (instance.Mode == GameInstance.GameMode.Test ? 4 : 5))
                {
                    count++;
                    battingSideScores[1] += PlayerDescriptionManager.Instance.List[bowler].Skill / 100.0f;
                }

                battingSideScores[2] += PlayerDescriptionManager.Instance.List[bowler].Accuracy / 100.0f;
            }

            battingSideScores[0] /= 5.0f;
            battingSideScores[1] /= count;
            battingSideScores[2] /= TeamManager.Instance.TeamList[batTeam].Players.Count;

            // Timing and skill each weigh 0.45 and accuracy 0.1.
            float bowlScore = bowlingSideScores[0] * 0.45f + bowlingSideScores[1] * 0.45f + bowlingSideScores[2] * 0.1f;
            float batScore = battingSideScores[0] * 0.45f + battingSideScores[1] * 0.45f + battingSideScores[2] * 0.1f;

            // Equal scores make the batting side the better one.
            if (bowlScore > batScore)
            {
                better = bowlTeam;
                worse = batTeam;
            }
            else
            {
                better = batTeam;
                worse = bowlTeam;
            }

            // If the two ratings are within 0.1, for example 0.62 against 0.55, id 24 is used
            // whatever the result. Otherwise the better side winning draws from id 22, the worse
            // side from id 23, and any other winner name from id 20. A draw that is not close adds
            // no verdict.
            if (Math.Abs(bowlScore - batScore) < 0.1f)
            {
                actualText += " " + eventDescr[24][rand.Next() % eventDescr[24].Count];
            }
            else if (winner != null)
            {
                if (winner.Equals(better))
                {
                    actualText += " " + eventDescr[22][rand.Next() % eventDescr[22].Count];
                }
                else if (winner.Equals(worse))
                {
                    actualText += " " + eventDescr[23][rand.Next() % eventDescr[23].Count];
                }
                else
                {
                    actualText += " " + eventDescr[20][rand.Next() % eventDescr[20].Count];
                }
            }

            // Load splits lines on commas, so file text cannot hold a comma. Each '<' here becomes
            // one.
            actualText = actualText.Replace("<", ",");
            actualText = actualText.Replace("#MOM", GetMOM(instance));
            actualText = actualText.Replace("#RESULT", margin);
            actualText = actualText.Replace("#WINNER", winner);
            // A null winner from a draw fails the Equals check, so #LOSER then becomes the batting
            // team.
            actualText = actualText.Replace("#LOSER", TeamManager.Instance.BattingTeam.Equals(winner) ? TeamManager.Instance.BowlingTeam : TeamManager.Instance.BattingTeam);
            actualText = actualText.Replace("#NO_ASSISTANCE", iSwing);
            actualText = actualText.Replace("#ASSISTANCE", oSwing);
            actualText = actualText.Replace("#WORSE", worse);
            actualText = actualText.Replace("#BETTER", better);
            // One pass only: three spaces shrink to two, not one.
            actualText = actualText.Replace("  ", " ");

            string buffer = "";
            bool upper = false;

            // After a '.', the next lowercase letter is capitalised. Any other letter or digit
            // cancels this, so ". the" becomes ". The" but ". 5 runs" is unchanged. The first
            // character is never raised because upper starts false.
            for (int i = 0; i < actualText.Length; i++)
            {
                if (actualText[i] == '.')
                {
                    upper = true;
                }

                if (char.IsLetter(actualText[i]) && char.IsLower(actualText[i]) && upper != false)
                {
                    buffer += char.ToUpper(actualText[i]);
                    upper = false;
                }
                else
                {
                    buffer += actualText[i];

                    if (char.IsLetterOrDigit(actualText[i]))
                    {
                        upper = false;
                    }
                }
            }

            actualText = buffer;

            // Removes the leading space that each appended part carries.
            actualText = actualText.Trim();

            return actualText;
        }

        /// <summary>
        /// Cuts the first word to its initial: "John Smith" becomes "J Smith" and "Mary Ann Lee"
        /// becomes "M Ann Lee". A single word comes back unchanged.
        /// </summary>
        public string Strip(string n)
        {
            string[] p = n.Split(' ');
            if (p.Length > 1)
            {
                string newName = "" + p[0][0];

                for (int i = 1; i < p.Length; i++)
                {
                    newName += " " + p[i];
                }

                return newName;
            }
            else
            {
                return n;
            }
        }

        /// <summary>
        /// Picks a random line for event idx and fills #BOWLER, #BATSMAN (the facing batsman),
        /// #KEEPER and #UMPIRE, each shortened with Strip.
        /// </summary>
        public string GetEventCommentary(int idx, GameInstance instance)
        {
            Random rand = new Random((int)DateTime.Now.Ticks);
            string actualText = eventDescr[idx][rand.Next() % eventDescr[idx].Count];
            actualText = actualText.Replace("#BOWLER", Strip(PlayerDescriptionManager.Instance.ActiveBowler));
            actualText = actualText.Replace("#BATSMAN", Strip(instance.Batsman[instance.InningStatistics[instance.InningNumber].Facing].Name));
            actualText = actualText.Replace("#KEEPER", Strip(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper));
            // The umpire alternates with the innings' over count: an even count uses the first
            // officiating umpire and an odd count the second.
            actualText = actualText.Replace("#UMPIRE", Strip(instance.OfficiatingUmpires[instance.InningStatistics[instance.InningNumber].Over.Count % 2]));

            return actualText;
        }

        /// <summary>
        /// Gathers event ids for the ball just bowled and returns their lines, or null when there
        /// are none. It reads totals that already include this ball, since it recovers the earlier
        /// values by subtracting the ball's runs, so the ball must be recorded before the call.
        /// </summary>
        public List<string> GetEventCommentary(BallStatistics ball, GameInstance instance)
        {
            List<int> events = new List<int>();

            // The active bowler must already have an entry in this innings' Bowler table.
            BowlerStatistics bowlerStats = instance.InningStatistics[instance.InningNumber].Bowler[PlayerDescriptionManager.Instance.ActiveBowler];

            // For a wicket that is not a run out, counts the bowler's run of wickets backward over
            // every over. Wides and no-balls are skipped without ending the run; any other ball,
            // including a run out, ends it. A run of 3 adds id 4 and a run of 4 adds id 5. A
            // longer run adds neither.
            if (ball.Result == BallStatistics.BallResult.Wicket && ball.Aux.IndexOf("run out") == -1)
            {
                int wicketCount = 0;

                bool streakGoing = true;
                for (int i = bowlerStats.Over.Count - 1; i >= 0; i--)
                {
                    for (int j = bowlerStats.Over[i].Ball.Count - 1; j >= 0; j--)
                    {
                        if (bowlerStats.Over[i].Ball[j].Result == BallStatistics.BallResult.Wicket && bowlerStats.Over[i].Ball[j].Aux.IndexOf("run out") == -1)
                        {
                            wicketCount++;
                        }
                        else if (bowlerStats.Over[i].Ball[j].Result != BallStatistics.BallResult.FourNoBalls &&
                                 bowlerStats.Over[i].Ball[j].Result != BallStatistics.BallResult.FourWides &&
                                 bowlerStats.Over[i].Ball[j].Result != BallStatistics.BallResult.NoBall &&
                                 bowlerStats.Over[i].Ball[j].Result != BallStatistics.BallResult.Wide)
                        {
                            streakGoing = false;
                            break;
                        }
                    }

                    if (!streakGoing)
                    {
                        break;
                    }
                }

                if (wicketCount == 3)
                {
                    events.Add(4);
                }
                else if (wicketCount == 4)
                {
                    events.Add(5);
                }

                // The bowler's total wickets add id 0 at exactly four and id 1 at exactly five.
                if (bowlerStats.Wickets == 4)
                {
                    events.Add(0);
                }
                else if (bowlerStats.Wickets == 5)
                {
                    events.Add(1);
                }
            }
            else if (ball.Result == BallStatistics.BallResult.Runs || ball.Result == BallStatistics.BallResult.NoBall ||
                     ball.Result == BallStatistics.BallResult.Wicket)
            {
                if (ball.Runs > 0)
                {
                    string facing = ball.Batsman;
                    int oldRun = instance.InningStatistics[instance.InningNumber].Batsman[facing].Runs - ball.Runs;
                    int newRun = instance.InningStatistics[instance.InningNumber].Batsman[facing].Runs;

                    // Checks whether this ball crossed a batting milestone. Going from 48 to 52
                    // crosses 50 and adds id 3. Going from 98 to 102 crosses 100 and adds id 2,
                    // which takes priority. Going from 148 to 152 crosses 150 only and adds id 3.
                    if ((oldRun / 100) != (newRun / 100))
                    {
                        events.Add(2);
                    }
                    else if ((oldRun / 50) != (newRun / 50))
                    {
                        events.Add(3);
                    }
                }
            }



            // Counts the facing batsman's latest run of fours in this bowler's spell, scanning
            // backward. Balls faced by the other batsman are passed over. The first ball to this
            // batsman that is not a four ends the count, so a 2 on this ball gives 0. A count of
            // 3, 4, 5 or 6 adds id 9, 10, 11 or 12.
            if (ball.Runs > 0)
            {
                int maxRun = 0;
                string facing = ball.Batsman;
                for (int i = bowlerStats.Over.Count - 1; i >= 0; i--)
                {
                    bool streakGoing = true;
                    for (int j = bowlerStats.Over[i].Ball.Count - 1; j >= 0; j--)
                    {
                        if (bowlerStats.Over[i].Ball[j].Batsman == facing)
                        {
                            if (bowlerStats.Over[i].Ball[j].Result == BallStatistics.BallResult.Runs &&
                                bowlerStats.Over[i].Ball[j].Runs == 4)
                            {
                                maxRun++;
                            }
                            else
                            {
                                streakGoing = false;
                                break;
                            }
                        }
                    }

                    if (!streakGoing)
                    {
                        break;
                    }
                }

                if (maxRun == 3)
                {
                    events.Add(9);
                }
                else if (maxRun == 4)
                {
                    events.Add(10);
                }
                else if (maxRun == 5)
                {
                    events.Add(11);
                }
                else if (maxRun == 6)
                {
                    events.Add(12);
                }

                maxRun = 0;
                // Same scan for sixes, mapping runs of 3 to 6 onto ids 13 to 16.
                for (int i = bowlerStats.Over.Count - 1; i >= 0; i--)
                {
                    bool streakGoing = true;
                    for (int j = bowlerStats.Over[i].Ball.Count - 1; j >= 0; j--)
                    {
                        if (bowlerStats.Over[i].Ball[j].Batsman == facing)
                        {
                            if (bowlerStats.Over[i].Ball[j].Result == BallStatistics.BallResult.Runs &&
                                bowlerStats.Over[i].Ball[j].Runs == 6)
                            {
                                maxRun++;
                            }
                            else
                            {
                                streakGoing = false;
                                break;
                            }
                        }
                    }

                    if (!streakGoing)
                    {
                        break;
                    }
                }

                if (maxRun == 3)
                {
                    events.Add(13);
                }
                else if (maxRun == 4)
                {
                    events.Add(14);
                }
                else if (maxRun == 5)
                {
                    events.Add(15);
                }
                else if (maxRun == 6)
                {
                    events.Add(16);
                }

                // Partnership milestones: 100 boundaries add id 7, otherwise 50 boundaries add id
                // 8. A no-ball's extra run is also taken off. For example, a partnership of 101
                // after 2 runs off a no-ball came from 98, so id 7 is added.
                int oldRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs - ball.Runs;
                if (ball.Result == BallStatistics.BallResult.NoBall)
                {
                    oldRun2--;
                }
                int newRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs;
                if ((oldRun2 / 100) != (newRun2 / 100))
                {
                    events.Add(7);
                }
                else if ((oldRun2 / 50) != (newRun2 / 50))
                {
                    events.Add(8);
                }
            }
            else if (ball.Result == BallStatistics.BallResult.FourNoBalls ||
                 ball.Result == BallStatistics.BallResult.FourWides)
            {
                // These results are only reached when the ball scored no runs. Four byes or wides
                // count as 5 here and a plain no-ball or wide as 1.
                int oldRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs - 5;
                int newRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs;

                if ((oldRun2 / 100) != (newRun2 / 100))
                {
                    events.Add(7);
                }
                else if ((oldRun2 / 50) != (newRun2 / 50))
                {
                    events.Add(8);
                }
            }
            else if (ball.Result == BallStatistics.BallResult.NoBall ||
                    ball.Result == BallStatistics.BallResult.Wide )
            {
                int oldRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs - 1;
                int newRun2 = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs;

                if ((oldRun2 / 100) != (newRun2 / 100))
                {
                    events.Add(7);
                }
                else if ((oldRun2 / 50) != (newRun2 / 50))
                {
                    events.Add(8);
                }
            }

            // Adds the spell-summary event when the bowler's latest over has six legal balls in a
            // limited-overs game, once he has bowled at least MaximumOvers/5 overs. With integer
            // division, that is 10 of 50 or 4 of 20.
            if (bowlerStats.Over[bowlerStats.Over.Count - 1].ValidBalls == 6 && instance.Mode != GameInstance.GameMode.Test && (bowlerStats.Over.Count >= (instance.MaximumOvers / 5)))
            {
                events.Add(6);
            }

            if (events.Count == 0)
            {
                return null;
            }

            Random rand = new Random((int)DateTime.Now.Ticks);
            List<string> actualText = new List<string>();

            for (int i = 0; i < events.Count; i++)
            {
                if (events[i] != 6)
                {   
                    int idx = (rand.Next() % eventDescr[events[i]].Count);
                    actualText.Add(eventDescr[events[i]][idx]);
                }
                else
                {
                    // Lines under id 6 read "low-high;text". A line is a candidate when the
                    // bowler's economy lies within its band, both ends included.
                    List<string> candidates = new List<string>();
                    float economy = bowlerStats.Economy;
                    if (economy < 0.0f)
                    {
                        economy = 0.0f;
                    }
                    // Economy is scaled before matching: divided by 1.5 for Beach, BlastT20 and
                    // HongKongSixes, and by 1.25 for T20. For example, 9.0 in a T20 becomes 7.2
                    // and matches a band such as 7-8.
                    if ((instance.Mode == GameInstance.GameMode.Beach) || (instance.Mode == GameInstance.GameMode.BlastT20) ||
                          (instance.Mode == GameInstance.GameMode.HongKongSixes))
                    {
                        economy /= 1.5f;
                    }
                    else if (instance.Mode == GameInstance.GameMode.T20)
                    {
                        economy /= 1.25f;
                    }

                    for (int j = 0; j < eventDescr[6].Count; j++)
                    {
                        string band = eventDescr[6][j].Split(';')[0];
                        // float.Parse follows the current culture, so the band's decimal separator
                        // must suit it.
                        float low = float.Parse(band.Split('-')[0]);
                        float high = float.Parse(band.Split('-')[1]);

                        if (economy >= low && economy <= high)
                        {
                            candidates.Add(eventDescr[6][j].Split(';')[1]);
                        }
                    }
                    // At least one band must contain the scaled economy.
                    int pos = (rand.Next() % candidates.Count);
                    actualText.Add(candidates[pos]);

                    // After the chosen line come a blank line, the bowler's figures and another
                    // blank line, which set the summary apart.
                    actualText.Add("");
                    actualText.Add(instance.Bowler.Name + "  " + bowlerStats.Wickets + " / " + bowlerStats.Runs + "  in " + bowlerStats.OverSummary + " overs, " + bowlerStats.Maidens + " maidens");
                    actualText.Add("");
                }
            }


            return actualText;
        }

        /// <summary>
        /// Picks a fielding line for the ball's outcome. A dismissal recorded in aux replaces the
        /// runs with its negative key. An aux that matches no prefix leaves runs as given.
        /// </summary>
        public string GetFieldingCommentary(int runs, string sshot, bool hit, string aux, bool edged, Queue<string> queue)
        {
            if (aux != null)
            {
                if (aux.StartsWith("c|"))
                {
                    if (edged)
                    {
                        runs = -10;
                    }
                    else
                    {
                        runs = -1;
                    }
                }
                else if (aux.StartsWith("b|"))
                {
                    runs = -2;
                }
                else if (aux.StartsWith("lbw|"))
                {
                    runs = -3;
                }
                else if (aux.StartsWith("st|"))
                {
                    runs = -4;
                }
                else if (aux.StartsWith("run"))
                {
                    runs = -5;
                }
            }

            Random rand = new Random((int)DateTime.Now.Ticks);

            // Four or more runs that did not reach the boundary move to their own keys: 4 becomes
            // -20 and 5 becomes -21. Dismissal keys are negative and never reach this branch.
            if (!Ball.Instance.WasBoundary && runs > 3)
            {
                runs = -20 - (runs - 4);
            }

            // The key must exist, and fieldDescr and fieldAudio always share keys because Load
            // adds them together.
            int index = rand.Next() % fieldDescr[runs].Count;

            // When the ball was not hit, only the first one or two lines under the key can be
            // chosen.
            if (hit == false)
            {
                index = rand.Next() % Math.Min(fieldDescr[runs].Count, 2);
            }

            // A null entry means the file gave no clip for that line, so nothing is queued.
            if (fieldAudio[runs][index] != null)
            {
                queue.Enqueue(fieldAudio[runs][index]);
            }

            return fieldDescr[runs][index];
        }


        /// <summary>
        /// Returns the first range under this result that fully contains [s1, s2], or null.
        /// GetBattingCommentary uses it to reach the fixed slots 10–16.
        /// </summary>
        private float[] FindBattingRange(int result, float s1, float s2)
        {
            foreach (float[] f in batDescr[result].Keys)
            {
                if (s1 >= f[0] && s2 <= f[1])
                {
                    return f;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns "" when the result has no lines. Otherwise it picks a line by bat speed, or by a
        /// shot category that overrides the speed choice, and queues its clip. sshot must not be
        /// null, since IndexOf runs on it before the empty checks.
        /// </summary>
        public string GetBattingCommentary(float speed, int result, string sshot, bool hit, bool wicket, bool wide, Queue<string> queue)
        {
            if (!batDescr.ContainsKey(result))
            {
                return "";
            }

            // The first key range containing the speed wins, with both ends included.
            float[] range = null;
            foreach (float[] f in batDescr[result].Keys)
            {
                if (speed >= f[0] && speed <= f[1])
                {
                    range = f;
                    break;
                }
            }

            // Categories are tried in order: duck (10–11), leave (11–12), a shot played but missed
            // and not a wide (12–13), no shot and not hit (13–14), front defence (14–15) and back
            // defence (15–16). A category whose slot is missing sets range to null.
            if (sshot.IndexOf("duck") != -1)
            {
                range = FindBattingRange(result, 10.0f, 11.0f);
            }
            else if (sshot.IndexOf("leave") != -1)
            {
                range = FindBattingRange(result, 11.0f, 12.0f);
            }
            else if (!string.IsNullOrEmpty(sshot) && hit == false && wide == false)
            {
                range = FindBattingRange(result, 12.0f, 13.0f);
            }
            else if (string.IsNullOrEmpty(sshot) && hit == false)
            {
                range = FindBattingRange(result, 13.0f, 14.0f);
            }
            else if (sshot.IndexOf("defense_front") != -1)
            {
                range = FindBattingRange(result, 14.0f, 15.0f);
            }
            else if (sshot.IndexOf("defense_back") != -1)
            {
                range = FindBattingRange(result, 15.0f, 16.0f);
            }

            if (range == null)
            {
                return "";
            }

            Random rand = new Random((int)DateTime.Now.Ticks);

            int pos = -1;
            // While a wicket fell, any line starting with '0' is redrawn, whatever the slot. The
            // check inside the loop does the same for the front-defence slot alone. So with a
            // wicket, the slot must hold at least one line that does not start with '0'.
            do
            {
                pos = (rand.Next() % batDescr[result][range].Count);

                if (range[0] == 14 && range[1] == 15)
                {
                    if (wicket)
                    {
                        if (batDescr[result][range][pos][0] == '0')
                        {
                            pos = -1;
                        }
                    }
                }
            }
            while ((pos == -1) || (batDescr[result][range][pos][0] == '0' && wicket == true));

            string bit = batDescr[result][range][pos];

            // A leading digit is a marker, not text, and is removed.
            if (Char.IsDigit(bit[0]))
            {
                bit = bit.Substring(1);
            }

            if (batAudio[result][range][pos] != null)
            {
                queue.Enqueue(batAudio[result][range][pos]);
            }

            return bit;
        }

        /// <summary>
        /// Picks a bowling line and queues its clip. Pace and other kinds use kind 0, off-spin uses
        /// 1 and leg-spin uses 2. Part 0 is chosen by actual speed and any other part by actual
        /// special movement. Returns "" when the part or kind has no table.
        /// </summary>
        public string GetBowlingCommentary(int part, Queue<string> queue)
        {
            int type = 0;
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
            {
                type = 1;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)
            {
                type = 2;
            }

            if (!ballDescr.ContainsKey(part) || !ballDescr[part].ContainsKey(type))
            {
                return "";
            }

            float[] range = null;
            // If no range contains the speed, the nearest end is used instead. With ranges 120–130
            // and 130–140, a speed of 145 takes 130–140 and 115 takes 120–130. The fallback
            // trackers start at 0 and 1000, so a range ending at or below 0, or starting at or
            // above 1000, is never chosen by them.
            if (part == 0)
            {
                float speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;

                float max = 0.0f;
                float min = 1000.0f;
                float[] bmax = null;
                float[] bmin = null;

                foreach (float[] f in ballDescr[part][type].Keys)
                {
                    if (speed >= f[0] && speed <= f[1])
                    {
                        range = f;
                        break;
                    }

                    if (f[1] > max)
                    {
                        max = f[1];
                        bmax = f;
                    }

                    if (f[0] < min)
                    {
                        min = f[0];
                        bmin = f;
                    }
                }

                if (range == null)
                {
                    if (speed > max)
                    {
                        range = bmax;
                    }
                    else if (speed < min)
                    {
                        range = bmin;
                    }
                }
            }
            else
            {
                float special = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial;

                float max = 0.0f;
                float[] bmax = null;

                foreach (float[] f in ballDescr[part][type].Keys)
                {
                    if (special >= f[0] && special <= f[1])
                    {
                        range = f;
                        break;
                    }

                    if (f[1] > max)
                    {
                        max = f[1];
                        bmax = f;
                    }
                }

                // For movement, a value outside every range always falls back to the range with
                // the highest upper bound, even when the value is below all ranges. With ranges
                // 0–0.3 and 0.3–0.6, a value of 0.8 takes 0.3–0.6.
                if (range == null)
                {
                    range = bmax;
                }
            }

            Random rand = new Random((int)DateTime.Now.Ticks);

            int pos = (rand.Next() % ballDescr[part][type][range].Count);

            if (ballAudio[part][type][range][pos] != null)
            {
                queue.Enqueue(ballAudio[part][type][range][pos]);
            }

            return ballDescr[part][type][range][pos];
        }

        /// <summary>
        /// Reads the commentary file line by line, splitting each line on commas.
        /// BOWL,a,b,from,to,text[,audio] lands in ballDescr[b][a]. FIELD,runs,text[,audio],
        /// EVENT,id,text and BAT,id,from,to,text[,audio] fill their own tables. A line that throws
        /// while parsing is dropped, and reading goes on with the next line.
        /// </summary>
        public void Load(string filename)
        {
            //Load commentary file
            StreamReader f = new StreamReader(filename);
            bool loadFirst = false;
            while (!f.EndOfStream)
            {
                // After NEW, the rest of the stream is handed to CommentaryKey.Load over and over
                // until it reaches the end.
                if (loadFirst)
                {
                    List<CommentaryKey> x = CommentaryKey.Load(f);
                    commentary.AddRange(x);

                    continue;
                }

                string str = "";
                try
                {
                    str = f.ReadLine();
                    // Because fields are split on commas, extra commas in a line move the audio
                    // field out of place. Such a line keeps only the first text field and gets no
                    // clip.
                    string[] tokens = str.Split(',');

                    if (tokens[0].CompareTo("BOWL") == 0)
                    {
                        
                        int id = int.Parse(tokens[1]);
                        int type = int.Parse(tokens[2]);

                        float fr = float.Parse(tokens[3]);
                        float tr = float.Parse(tokens[4]);
                        string comment = tokens[5];

                        if (!ballDescr.ContainsKey(type))
                        {
                            ballDescr.Add(type, new Dictionary<int, Dictionary<float[], List<string>>>());
                        }
                        if (!ballDescr[type].ContainsKey(id))
                        {
                            ballDescr[type].Add(id, new Dictionary<float[], List<string>>());
                        }
                        if (!ballAudio.ContainsKey(type))
                        {
                            ballAudio.Add(type, new Dictionary<int, Dictionary<float[], List<string>>>());
                        }
                        if (!ballAudio[type].ContainsKey(id))
                        {
                            ballAudio[type].Add(id, new Dictionary<float[], List<string>>());
                        }

                        // A range within 0.1 of an existing key at both ends reuses that key's
                        // array. This keeps one shared list per range, since float[] keys compare
                        // by reference.
                        float[] range = null;
                        foreach (float[] range2 in ballDescr[type][id].Keys)
                        {
                            if (Math.Abs(fr - range2[0]) < 0.1f && Math.Abs(tr - range2[1]) < 0.1f)
                            {
                                range = range2;
                                break;
                            }
                        }

                        if (range == null)
                        {
                            range = new float[2] { fr, tr };
                            ballDescr[type][id].Add(range, new List<string>());
                            ballAudio[type][id].Add(range, new List<string>());
                        }

                        ballDescr[type][id][range].Add(comment);
                        // A clip counts only when the line has exactly seven fields. Otherwise
                        // null is stored, so the audio list stays aligned by index with the text
                        // list.
                        if (tokens.Length == 7)
                        {
                            ballAudio[type][id][range].Add(tokens[6]);
                        }
                        else
                        {
                            ballAudio[type][id][range].Add(null);
                        }
                        
                    }
                    else if (tokens[0].CompareTo("FIELD") == 0)
                    {
                        // FIELD keys are the same integers GetFieldingCommentary computes,
                        // including the negative dismissal and non-boundary codes.
                        int runs = int.Parse(tokens[1]);
                        string comment = tokens[2];

                        if (!fieldDescr.ContainsKey(runs))
                        {
                            fieldDescr.Add(runs, new List<string>());
                            fieldAudio.Add(runs , new List<string>());
                        }

                        fieldDescr[runs].Add(comment);
                        if (tokens.Length == 4)
                        {
                            fieldAudio[runs].Add(tokens[3]);
                        }
                        else
                        {
                            fieldAudio[runs].Add(null);
                        }
                    }
                    else if (tokens[0].CompareTo("EVENT") == 0)
                    {
                        // EVENT lines have no audio field, and no event getter queues a clip.
                        int id = int.Parse(tokens[1]);
                        string comment = tokens[2];

                        if (!eventDescr.ContainsKey(id))
                        {
                            eventDescr.Add(id, new List<string>());
                        }
                        
                        eventDescr[id].Add(comment);
                    }
                    else if (tokens[0].CompareTo("BAT") == 0)
                    {
                        // A clip counts only when the BAT line has exactly six fields; otherwise
                        // null keeps the two lists aligned.
                        int id = int.Parse(tokens[1]);
                        
                        float fr = float.Parse(tokens[2]);
                        float tr = float.Parse(tokens[3]);
                        string comment = tokens[4];

                        if (!batDescr.ContainsKey(id))
                        {
                            batDescr.Add(id, new Dictionary<float[], List<string>>());
                        }
                        if (!batAudio.ContainsKey(id))
                        {
                            batAudio.Add(id, new Dictionary<float[], List<string>>());
                        }

                        float[] range = null;
                        foreach (float[] range2 in batDescr[id].Keys)
                        {
                            if (Math.Abs(fr - range2[0]) < 0.1f && Math.Abs(tr - range2[1]) < 0.1f)
                            {
                                range = range2;
                                break;
                            }
                        }

                        if (range == null)
                        {
                            range = new float[2] { fr, tr };
                            batDescr[id].Add(range, new List<string>());
                            batAudio[id].Add(range, new List<string>());
                        }

                        batDescr[id][range].Add(comment);
                        if (tokens.Length == 6)
                        {
                            batAudio[id][range].Add(tokens[5]);
                        }
                        else
                        {
                            batAudio[id][range].Add(null);
                        }
                    }
                    else if (tokens[0].CompareTo("NEW") == 0)
                    {
                        // Marks that the lines that follow are CommentaryKey records, not table
                        // lines.
                        loadFirst = true;
                    }
                }
                catch (Exception)
                {
                }
                
            }

            f.Close();
        }
    }
}
