/*
 * Keeps one bowler's record: the overs bowled with their per-ball results, running totals of
 * wickets, runs, maidens, wides and no-balls, and float scoring tables that rate each line,
 * length, delivery type, approach value and special value by how costly it has been. UpdateBall
 * feeds the scoring tables from the shared Ball and PlayerDescriptionManager singletons, while
 * Recalculate rebuilds the totals from the stored overs. There are two text formats: Serialize and
 * Deserialize carry only the overs and totals, while Save and Read also carry the scoring tables
 * and field placements, so each writer must be paired with its own reader. Economy, OverSummary,
 * Summary and Dots all derive their figures from the over list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public class BowlerStatistics
    {
        /// <summary>
        /// Overs bowled
        /// </summary>
        protected List<OverStatistics> over;

        /// <summary>
        /// Wickets taken
        /// </summary>
        protected int wickets;

        /// <summary>
        /// Runs conceded
        /// </summary>
        protected int runs;

        /// <summary>
        /// The number of maidens bowled
        /// </summary>
        protected int maidens;

        /// <summary>
        /// The number of wides bowled
        /// </summary>
        protected int wides;

        /// <summary>
        /// The number of no balls bowled
        /// </summary>
        protected int noballs;

        /// <summary>
        /// Scoring tables keyed by the line, length and delivery type of past balls; UpdateBall
        /// adds runs and result penalties to them, so a higher value marks a costlier choice.
        /// </summary>
        protected Dictionary<Ball.LineState, float> statLine;
        protected Dictionary<Ball.LengthState, float> statLength;
        protected Dictionary<PlayerDescription.BallType, float> statType;
        /// <summary>
        /// Keyed by the Ball.Instance.Approach value that UpdateBall reads at each delivery.
        /// </summary>
        protected Dictionary<int, float> statLand;
        /// <summary>
        /// Nested table holding, for each delivery type, a score for each Ball.Instance.Special
        /// value.
        /// </summary>
        protected Dictionary<PlayerDescription.BallType, Dictionary<int, float>> statSpecial;

        /// <summary>
        /// The fielding setup used by the bowler in his various matches
        /// </summary>
        protected Dictionary<string, List<Vector3D>> field;

        /// <summary>
        /// The runs conceded per over
        /// </summary>
        public float Economy
        {
            get
            {
                // Sums ValidBalls over all overs rather than using the Balls property; 30 runs off
                // 24 valid balls gives 30 / 24 * 6 = 7.5.
                int balls = 0;
                for (int i = 0; i < over.Count; ++i)
                    balls += over[i].ValidBalls;

                // With no valid balls yet, the economy is reported as 0 instead of dividing by
                // zero.
                if (balls == 0)
                    return 0.0f;
                else
                    return (float)runs / balls * 6.0f;
            }
        }

        /// <summary>
        /// Field placement getter/setter
        /// </summary>
        public Dictionary<string, List<Vector3D>> Field
        {
            // Maps a placement name to its fielder positions; both this setter and Read replace
            // the whole table.
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Per-key bowling state exposed through properties; neither Save nor Serialize writes
        /// these three tables, so they do not survive a save and load.
        /// </summary>
        protected Dictionary<string, int> approach;
        protected Dictionary<string, bool> lastLine;
        protected Dictionary<string, int> lineCount;

        public Dictionary<string, int> Approach
        {
            get { return approach; }
            set { approach = value; }
        }

        public Dictionary<string, bool> LastLine
        {
            get { return lastLine; }
            set { lastLine = value; }
        }

        public Dictionary<string, int> LineCount
        {
            get { return lineCount; }
            set { lineCount = value; }
        }

        /// <summary>
        /// Compact form: the over count, each over's own serialized block, then the five totals one
        /// per line; Deserialize reads exactly this order and nothing more.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {
            dat.AppendLine("" + over.Count);
            for (int i = 0; i < over.Count; ++i)
                over[i].Serialize(dat);

            dat.AppendLine("" + wickets);
            dat.AppendLine("" + runs);
            dat.AppendLine("" + maidens);
            dat.AppendLine("" + wides);
            dat.AppendLine("" + noballs);
        }

        /// <summary>
        /// Full form read back by Read: the same over and totals block as Serialize, then each
        /// scoring table as a count line followed by key and value line pairs, with enum keys
        /// written as their int values.
        /// </summary>
        public void Save(StreamWriter dat)
        {
            dat.WriteLine(over.Count);
            for (int i = 0; i < over.Count; ++i)
                over[i].Save(dat);

            dat.WriteLine(wickets);
            dat.WriteLine(runs);
            dat.WriteLine(maidens);
            dat.WriteLine(wides);
            dat.WriteLine(noballs);

            dat.WriteLine(statLine.Keys.Count);
            foreach (Ball.LineState key in statLine.Keys)
            {
                dat.WriteLine((int)key);
                dat.WriteLine(statLine[key]);
            }

            dat.WriteLine(statLength.Keys.Count);
            foreach (Ball.LengthState key in statLength.Keys)
            {
                dat.WriteLine((int)key);
                dat.WriteLine(statLength[key]);
            }

            dat.WriteLine(statType.Keys.Count);
            foreach (PlayerDescription.BallType key in statType.Keys)
            {
                dat.WriteLine((int)key);
                dat.WriteLine(statType[key]);
            }

            dat.WriteLine(statLand.Keys.Count);
            foreach (int key in statLand.Keys)
            {
                dat.WriteLine(key);
                dat.WriteLine(statLand[key]);
            }

            // Nested table layout: the type key, the inner count, then the inner key and value
            // pairs.
            dat.WriteLine(statSpecial.Keys.Count);
            foreach (PlayerDescription.BallType key in statSpecial.Keys)
            {
                dat.WriteLine((int)key);
                dat.WriteLine(statSpecial[key].Keys.Count);
                foreach (int key2 in statSpecial[key].Keys)
                {
                    dat.WriteLine(key2);
                    dat.WriteLine(statSpecial[key][key2]);
                }
            }

            // Each placement is written as its name, a point count, then one X;Y;Z line per point,
            // which Read splits on ';'.
            dat.WriteLine(field.Keys.Count);
            foreach (string key in field.Keys)
            {
                dat.WriteLine(key);
                dat.WriteLine(field[key].Count);
                for (int i = 0; i < field[key].Count; ++i)
                    dat.WriteLine(field[key][i].X + ";" + field[key][i].Y + ";" + field[key][i].Z);
            }
        }

        /// <summary>
        /// Reads the Save layout in the same order; a missing or non-numeric line makes Parse throw
        /// and leaves the object partly filled. Overs are appended to the current list and the flat
        /// tables use Add, which throws on a key already present, so it expects a freshly
        /// constructed instance.
        /// </summary>
        public void Read(StreamReader dat)
        {
            int len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                OverStatistics ostat = new OverStatistics();
                ostat.Read(dat);
                over.Add(ostat);
            }

            wickets = int.Parse(dat.ReadLine());
            runs = int.Parse(dat.ReadLine());
            maidens = int.Parse(dat.ReadLine());
            wides = int.Parse(dat.ReadLine());
            noballs = int.Parse(dat.ReadLine());

            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                int key = int.Parse(dat.ReadLine());
                float val = float.Parse(dat.ReadLine());
                statLine.Add((Ball.LineState)key, val);
            }

            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                int key = int.Parse(dat.ReadLine());
                float val = float.Parse(dat.ReadLine());
                statLength.Add((Ball.LengthState)key, val);
            }

            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                int key = int.Parse(dat.ReadLine());
                float val = float.Parse(dat.ReadLine());
                statType.Add((PlayerDescription.BallType)key, val);
            }

            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                int key = int.Parse(dat.ReadLine());
                float val = float.Parse(dat.ReadLine());
                statLand.Add(key, val);
            }

            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                PlayerDescription.BallType key = (PlayerDescription.BallType)int.Parse(dat.ReadLine());
                int len2 = int.Parse(dat.ReadLine());
                // Unlike the flat tables, this one merges: an existing type or inner key is kept
                // and its value overwritten instead of throwing.
                if (!statSpecial.ContainsKey(key))
                    statSpecial.Add(key, new Dictionary<int, float>());

                for (int j = 0; j < len2; ++j)
                {
                    int key2 = int.Parse(dat.ReadLine());
                    float val = float.Parse(dat.ReadLine());
                    if (!statSpecial[key].ContainsKey(key2))
                        statSpecial[key].Add(key2, 0.0f);

                    statSpecial[key][key2] = val;
                }
            }

            // The field table is replaced, not merged, so placements set before Read are
            // discarded.
            field = new Dictionary<string, List<Vector3D>>();
            len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                string placement = dat.ReadLine();
                field.Add(placement, new List<Vector3D>());
                int len2 = int.Parse(dat.ReadLine());
                for (int j = 0; j < len2; ++j)
                {
                    string pointLine = dat.ReadLine();
                    string[] xyz = pointLine.Split(';');
                    field[placement].Add(new Vector3D(float.Parse(xyz[0]), float.Parse(xyz[1]), float.Parse(xyz[2])));
                }
            }
        }

        /// <summary>
        /// Mirror of Serialize; it leaves the scoring tables and field untouched and appends to the
        /// existing over list.
        /// </summary>
        public void Deserialize(StringReader dat)
        {
            int len = int.Parse(dat.ReadLine());
            for (int i = 0; i < len; ++i)
            {
                OverStatistics ostat = new OverStatistics();
                ostat.Deserialize(dat);
                over.Add(ostat);
            }

            wickets = int.Parse(dat.ReadLine());
            runs = int.Parse(dat.ReadLine());
            maidens = int.Parse(dat.ReadLine());
            wides = int.Parse(dat.ReadLine());
            noballs = int.Parse(dat.ReadLine());
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BowlerStatistics()
        {
            // Every table starts empty and non-null so that UpdateBall, Read and the properties
            // can use them without null checks.
            statLine = new Dictionary<Ball.LineState, float>();
            statLength = new Dictionary<Ball.LengthState, float>();
            statType = new Dictionary<PlayerDescription.BallType, float>();
            statLand = new Dictionary<int, float>();
            statSpecial = new Dictionary<PlayerDescription.BallType, Dictionary<int, float>>();

            field = new Dictionary<string,List<Vector3D>>();
            approach = new Dictionary<string, int>();
            lastLine = new Dictionary<string, bool>();
            lineCount = new Dictionary<string, int>();

            over = new List<OverStatistics>();
            wickets = 0;
            runs = 0;
            maidens = 0;
            wides = 0;
            noballs = 0;
        }

        /// <summary>
        /// These getters hand out the live tables, so changes made by callers go straight into what
        /// Save writes.
        /// </summary>
        public Dictionary<Ball.LineState, float> StatLine
        {
            get { return statLine; }
        }

        public Dictionary<Ball.LengthState, float> StatLength
        {
            get { return statLength; }
        }

        public Dictionary<PlayerDescription.BallType, float> StatType
        {
            get { return statType; }
        }

        public Dictionary<PlayerDescription.BallType, Dictionary<int, float>> StatSpecial
        {
            get { return statSpecial; }
        }

        public Dictionary<int, float> StatLand
        {
            get { return statLand; }
        }

        /// <summary>
        /// Manages the statistics of a bowler
        /// </summary>
        /// <param name="ball">The ball to update the stats from</param>
        public void UpdateBall(BallStatistics ball)
        {
            // The delivery is described by the shared Ball.Instance, not by the ball argument,
            // which supplies only Runs and Result, so this must run while Ball.Instance still
            // holds the delivery being recorded. Missing keys are created at 0 first, so the
            // additions below never hit an absent key.
            if (!statLine.ContainsKey(Ball.Instance.LastLine))
                statLine.Add(Ball.Instance.LastLine, 0.0f);
            if (!statLength.ContainsKey(Ball.Instance.LastLength))
                statLength.Add(Ball.Instance.LastLength, 0.0f);
            // Every use of DeliveryType is guarded by a null check; without an active bowler
            // description only the line, length and landing tables are updated.
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null && !statType.ContainsKey(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType))
                statType.Add(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType, 0.0f);
            if (!statLand.ContainsKey(Ball.Instance.Approach))
                statLand.Add(Ball.Instance.Approach, 0.0f);
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null && !statSpecial.ContainsKey(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType))
                statSpecial.Add(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType, new Dictionary<int, float>());
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null && !statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType].ContainsKey(Ball.Instance.Special))
                statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType].Add(Ball.Instance.Special, 0.0f);

            // Each table gets the ball's runs plus a result penalty: a wide or no-ball adds 10, a
            // bye or leg bye adds 1, a wicket subtracts 5, and any other result adds nothing. A
            // wide with Runs of 1 adds 1 + 10 = 11 to each matching entry; a wicket for 0 runs
            // subtracts 5.
            statLine[Ball.Instance.LastLine] += ball.Runs;
            statLength[Ball.Instance.LastLength] += ball.Runs;
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                statType[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType] += ball.Runs;
            statLand[Ball.Instance.Approach] += ball.Runs;
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType][Ball.Instance.Special] += ball.Runs;

            switch (ball.Result)
            {
                default:
                    break;
                case BallStatistics.BallResult.Wide:
                case BallStatistics.BallResult.NoBall:
                    statLine[Ball.Instance.LastLine] += 10.0f;
                    statLength[Ball.Instance.LastLength] += 10.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statType[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType] += 10.0f;
                    statLand[Ball.Instance.Approach] += 10.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType][Ball.Instance.Special] += 10.0f;
                    break;
                case BallStatistics.BallResult.Bye:
                case BallStatistics.BallResult.LegBye:
                    statLine[Ball.Instance.LastLine] += 1.0f;
                    statLength[Ball.Instance.LastLength] += 1.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statType[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType] += 1.0f;
                    statLand[Ball.Instance.Approach] += 1.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType][Ball.Instance.Special] += 1.0f;
                    break;
                case BallStatistics.BallResult.Wicket:
                    statLine[Ball.Instance.LastLine] -= 5.0f;
                    statLength[Ball.Instance.LastLength] -= 5.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statType[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType] -= 5.0f;
                    statLand[Ball.Instance.Approach] -= 5.0f;
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                        statSpecial[PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType][Ball.Instance.Special] -= 5.0f;
                    break;
            }
        }

        public int Balls
        {
            // Counts six per stored over whatever it holds, so it can differ from the ValidBalls
            // sum used by Economy and OverSummary; a null list gives 0.
            get { return over == null ? 0 : over.Count * 6; }
        }

        public List<OverStatistics> Over
        {
            get { return over; }
            set { over = value; }
        }

        public int Wickets
        {
            get { return wickets; }
            set { wickets = value; }
        }

        public int Runs
        {
            get { return runs; }
            set { runs = value; }
        }

        public string OverSummary
        {
            get
            {
                int balls = 0;
                for (int i = 0; i < over.Count; ++i)
                    balls += over[i].ValidBalls;

                // Splits the ValidBalls total into whole overs and leftover balls; 27 valid balls
                // gives "4.3".
                return (balls / 6) + "." + (balls % 6);
            }
        }

        public int Maidens
        {
            get { return maidens; }
            set { maidens = value; }
        }

        public int Wides
        {
            get { return wides; }
            set { wides = value; }
        }

        public int NoBalls
        {
            get { return noballs; }
            set { noballs = value; }
        }

        /// <summary>
        /// Like OverSummary, but drops a zero ball count and adds a unit word. 14 valid balls gives
        /// "2.2 overs" and 6 gives "1 over"; the plural depends only on whole overs, so 8 gives
        /// "1.2 over".
        /// </summary>
        public string Summary()
        {
            string result = "";

            int balls = 0;
            for (int i = 0; i < over.Count; ++i)
                balls += over[i].ValidBalls;
            int numovers = balls / 6;
            balls %= 6;

            result = "" + numovers;
            if (balls > 0)
                result += "." + balls;

            result += numovers > 1 ? " overs" : " over";

            return result;
        }

        /// <summary>
        /// Returns the fraction of recent ball entries with zero runs, looking at no more than
        /// maxBalls of them. Overs are walked from the newest back, but the balls inside each over
        /// run from first to last, so a partial window takes the earliest balls of the oldest over
        /// reached. The limit is checked after counting, so at least one ball is taken whenever any
        /// exist, even when maxBalls is 0. With maxBalls 12 and 4 dots among 12 entries in the last
        /// two overs, it returns 4 / 12, about 0.33.
        /// </summary>
        public float Dots(int maxBalls)
        {
            int numberDots = 0;
            int balls = 0;
            for (int i = over.Count - 1; i >= 0; --i)
            {
                for (int j = 0; j < over[i].Ball.Count; ++j)
                {
                    if (over[i].Ball[j].Runs == 0)
                        ++numberDots;
                    ++balls;
                    if (balls >= maxBalls)
                        break;
                }

                if (balls >= maxBalls)
                    break;
            }

            if (balls > 0)
                return (float)numberDots / balls;
            else
                return 0.0f;
        }

        /// <summary>
        /// Rebuilds the five totals from scratch out of the stored balls, discarding any values set
        /// through the properties. Byes and leg byes add nothing to the bowler, wides and no-balls
        /// add their runs plus 1 (a wide with Runs of 2 adds 3), and results not named in the
        /// switch are ignored.
        /// </summary>
        public void Recalculate()
        {
            wickets = 0;
            runs = 0;
            maidens = 0;
            wides = 0;
            noballs = 0;

            for (int i = 0; i < over.Count; ++i)
            {
                int dotBalls = 0;
                for (int j = 0; j < over[i].Ball.Count; ++j)
                {
                    switch (over[i].Ball[j].Result)
                    {
                        case BallStatistics.BallResult.Bye:
                        case BallStatistics.BallResult.LegBye:
                            break;
                        case BallStatistics.BallResult.Dot:
                            ++dotBalls;
                            break;
                        case BallStatistics.BallResult.NoBall:
                            ++noballs;
                            runs += over[i].Ball[j].Runs + 1;
                            break;
                        case BallStatistics.BallResult.Wide:
                            ++wides;
                            runs += over[i].Ball[j].Runs + 1;
                            break;
                        case BallStatistics.BallResult.FourNoBalls:
                            // These results count as five wides or no-balls each and add five runs.
                            noballs += 5;
                            runs += 5;
                            break;
                        case BallStatistics.BallResult.FourWides:
                            wides += 5;
                            runs += 5;
                            break;
                        case BallStatistics.BallResult.Default:
                            runs += over[i].Ball[j].Runs;
                            if (over[i].Ball[j].Runs == 0)
                                ++dotBalls;
                            break;
                        case BallStatistics.BallResult.Wicket:
                            runs += over[i].Ball[j].Runs;
                            if (over[i].Ball[j].Runs == 0)
                                ++dotBalls;
                            // Run outs are not credited to the bowler; the test is a prefix match
                            // on the Aux text, which must not be null here.
                            if (!over[i].Ball[j].Aux.StartsWith("run out"))
                                ++wickets;
                            break;
                    }
                }

                // An over is a maiden only with exactly six dot balls, counting Dot results and
                // zero-run Default or Wicket results. Byes never count as dots, and wides and
                // no-balls do not reduce the count, so six dots plus a wide still make a maiden.
                if (dotBalls == 6)
                    ++maidens;
            }
        }
    }
}
