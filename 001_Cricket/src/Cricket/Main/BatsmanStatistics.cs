/*
 * Keeps one batsman's innings totals and a per-bowler memory of which shots worked, and uses that
 * memory to choose the next shot. AddShotInfo feeds three parallel tables keyed by bowler, then
 * shot name: balls, run score and hit score. GetShotInfo turns those tables into weights, adjusts
 * them for gaps, handedness and the ball's sideways offset, sorts them and draws a non-defence
 * shot from a static Mersenne Twister. Other recorders keep lateness, movement grouped by the
 * ball's current line and length, landing points and heights, which feed averages and
 * GetConfidence. Save and Read write and restore every collection as one value per line in a fixed
 * order, while Serialize and Deserialize handle a shorter sequence of totals, run counts, wheel
 * and breakdown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Cricket.Utility.Maths;
using LineState = Cricket.Main.GameObject.Ball.LineState;
using LengthState = Cricket.Main.GameObject.Ball.LengthState;
using Cricket.Main.GameObject;

namespace Cricket.Main
{

    /// <summary>
    /// Most fields are protected and exposed through plain get/set properties, so callers may swap
    /// whole collections. The shot tables shotBalls, shotRuns and shotHits are meant to hold the
    /// same bowler and shot keys: AddShotInfo creates all three entries together, and several
    /// readers index one table after checking only another.
    /// </summary>
    public class BatsmanStatistics
    {
        /**** Variables ****/
        protected int fours;
        protected int sixes;
        protected int runs;
        protected int balls;
        /// <summary>
        /// Balls taken to reach 50 and 100. Both start at -1 in the constructor and are changed
        /// only through BallsFor50 and BallsFor100; Save and Read do not carry them.
        /// </summary>
        protected int balls50;
        protected int balls100;
        protected Dictionary<int, int> runCount;
        protected string howOut;
        /// <summary>
        /// Keyed by an int, each entry is a list of point lists; Save and Read write each point as
        /// x;y;z on its own line.
        /// </summary>
        protected Dictionary<int, List<List<Vector3D>>> scoringShots;
        protected Dictionary<string, float> runsScored;
        protected Dictionary<string, Dictionary<string, int>> predict2;
        protected Dictionary<string, Dictionary<string, int>> shotBalls;
        protected Dictionary<string, Dictionary<string, float>> shotRuns;
        protected Dictionary<string, Dictionary<string, int>> shotHits;
        /// <summary>
        /// Movement samples grouped by the ball's line state, then length state, then bowler.
        /// AddMovementInfo and GetMovementInfo both pick the group from Ball.Instance.LastLine and
        /// LastLength at the moment of the call.
        /// </summary>
        protected Dictionary<LineState, Dictionary<LengthState, Dictionary<string, List<float>>>> movement;
        protected Dictionary<string, List<float>> lateness;
        protected Dictionary<string, List<float>> predict;
        protected Dictionary<string, List<Vector3D>> land;
        protected Dictionary<string, List<float>> height;
        /// <summary>
        /// Runs (offr, legr) and balls (offb, legb) on the off and leg side. AddRatio fills them
        /// and RatioOff and RatioLeg read them; they are not saved or read back.
        /// </summary>
        protected int offr;
        protected int legr;
        protected int offb;
        protected int legb;
        protected float timeIn;
        /// <summary>
        /// Static fields are initialized before any instance is built, so DIRS is already 8 here
        /// and every wheel has eight slots.
        /// </summary>
        protected int[] wheel = new int[DIRS]; //Where they hit shots.
        protected Dictionary<int, int> runBreakdown = new Dictionary<int, int>(); //How many of each run they get.
        private static int DIRS = 8; //Directions on wheel.

        /*** CONSTRUCTOR ***/
        public BatsmanStatistics()
        {
            timeIn = 0; //Time until I got out in seconds.
            howOut = ""; //How I got out.
            fours = 0; //Only used for adding shots.
            sixes = 0; //Only used for adding shots.
            runs = 0; //Runs they've scored.
            balls = 0; //Balls they've faced.
            runCount = new Dictionary<int, int>(); //Runs scored in each ball ie. 1 0 0 2 0 4 1 0 0.
            runsScored = new Dictionary<string, float>(); //Shot names and how many times they played them. eg. 'defense2,5' : '452'
            shotBalls = new Dictionary<string, Dictionary<string, int>>(); //How many times they face each shot for each player. eg. 'bowler' : { 'defense2' : 452 }
            shotRuns = new Dictionary<string, Dictionary<string, float>>(); //Runs for each shot for each player. eg. 'bowler' : { 'defense2' : 17 }
            shotHits = new Dictionary<string, Dictionary<string, int>>(); //Shots from me they chose for each player. eg. 'bowler' : { 'defense2' : 4 }
            movement = new Dictionary<LineState, Dictionary<LengthState, Dictionary<string, List<float>>>>();
            lateness = new Dictionary<string, List<float>>();
            predict = new Dictionary<string, List<float>>();
            predict2 = new Dictionary<string, Dictionary<string, int>>();
            land = new Dictionary<string, List<Vector3D>>();
            height = new Dictionary<string, List<float>>();
            scoringShots = new Dictionary<int, List<List<Vector3D>>>();
            // Both milestones hold -1 until a value is set through the properties.
            balls100 = -1;
            balls50 = -1;
        }

        public float TimeIn
        {
            get { return timeIn; }
            set { timeIn = value; }
        }

        /**** APIs ****/
        public void ModShotInfo(float mod)
        {
            // Scales every stored shot for every bowler. The run score is multiplied by mod and
            // the ball count by 1 + mod, truncated to an int. With mod 0.5, runs 10 becomes 5 and
            // balls 4 becomes (int)6.0 = 6, so the runs-over-balls-squared score used by
            // GetShotInfo drops from 10/16 to 5/36. Keys are copied into lists first so values can
            // be rewritten without looping over the dictionary being changed. Every shotRuns entry
            // must have a matching shotBalls entry.
            var bowlers = new List<string>();

            foreach (var k in shotRuns.Keys)
                bowlers.Add(k);

            foreach (var bowler in bowlers)
            {
                var keys = new List<string>();

                foreach (var k in shotRuns[bowler].Keys)
                    keys.Add(k);

                foreach (var k in keys)
                {
                    shotRuns[bowler][k] *= mod;
                    shotBalls[bowler][k] = (int)(shotBalls[bowler][k] * (1.0f + mod));
                }
            }
        }

        /// <summary>
        /// Records one ball for this bowler and shot; a null or empty shot name is ignored. When
        /// bouncer is true the bowler must be present in PlayerDescriptionManager's list, because
        /// their Skill is looked up to size the extra ball count.
        /// </summary>
        public void AddShotInfo(string shot, string bowler, int runs, bool solid, bool bouncer)
        {
            if (shot == null || shot.Length == 0)
                return;

            if (!shotBalls.ContainsKey(bowler))
                shotBalls[bowler] = new Dictionary<string, int>();

            if (!shotBalls[bowler].ContainsKey(shot))
                shotBalls[bowler][shot] = 0;

            shotBalls[bowler][shot]++;

            // A bouncer adds max(1, (int)(skill/100*2 + 0.5)) extra balls. Skill 80 gives
            // (int)(1.6 + 0.5) = 2, and skill 10 gives (int)0.7 = 0, raised to 1.
            if (bouncer)
                shotBalls[bowler][shot] += Math.Max(1, (int)((PlayerDescriptionManager.Instance.List[bowler].Skill / 100.0f * 2) + 0.5f));

            if (!shotRuns.ContainsKey(bowler))
                shotRuns[bowler] = new Dictionary<string, float>();

            if (!shotRuns[bowler].ContainsKey(shot))
                shotRuns[bowler][shot] = 0.0f;

            // The run score gains 1 + runs, so even a dot ball counts. A dot then shrinks the
            // whole running total by a quarter: a total of 3 becomes (3 + 1) * 0.75 = 3.0, while a
            // four takes it to 8.
            shotRuns[bowler][shot] += 1 + runs;

            if (runs == 0)
                shotRuns[bowler][shot] *= 0.75f;

            if (!shotHits.ContainsKey(bowler))
                shotHits[bowler] = new Dictionary<string, int>();

            if (!shotHits[bowler].ContainsKey(shot))
                shotHits[bowler][shot] = 0;

            // Leave and duck shots, matched anywhere in the name, gain a flat 50. Any other shot
            // gains Ball.Instance.Timing times 200 when timing is positive and times 50 otherwise.
            // Timing 0.5 adds 100 and timing -0.4 adds -20, so a hit score can fall below zero.
            if (shot.IndexOf("leave") != -1 || shot.IndexOf("duck") != -1)
                shotHits[bowler][shot] += 50;
            else
                shotHits[bowler][shot] += (int)(Ball.Instance.Timing * (Ball.Instance.Timing > 0 ? 200 : 50));
        }

        /// <summary>
        /// Scales hit scores and run scores by ratio and truncates both to whole numbers. With
        /// ratio 0.5, a hit score of 101 becomes 50 and a run score of 7.5 becomes 3. The first
        /// pass walks the shotBalls keys and expects matching shotHits entries; the second pass
        /// touches only run scores that exist.
        /// </summary>
        public void ReduceSettledness(float ratio)
        {
            foreach (var k in shotBalls.Keys)
                foreach (var k2 in shotBalls[k].Keys)
                    shotHits[k][k2] = (int)(shotHits[k][k2] * ratio);

            foreach (var k in shotHits.Keys)
                foreach (var k2 in shotHits[k].Keys)
                    if (shotRuns.ContainsKey(k) && shotRuns[k].ContainsKey(k2))
                        shotRuns[k][k2] = (int)(shotRuns[k][k2] * ratio);
        }

        /// <summary>
        /// Returns hits per ball capped at 1, or -1 when the bowler or shot is missing from either
        /// table.
        /// </summary>
        public float GetShotProbability(string bowler, string k)
        {
            if (shotHits.ContainsKey(bowler) && shotBalls.ContainsKey(bowler) && shotHits[bowler].ContainsKey(k) && shotBalls[bowler].ContainsKey(k))
            {
                var hitCount = shotHits[bowler][k];
                var ballCount = shotBalls[bowler][k];

                // A ball count below 1 is treated as 1 and a negative hit score as 0. So 150 hits
                // over 3 balls gives min(1, 50) = 1, and a hit score of -20 gives 0.
                if (ballCount < 1)
                    ballCount = 1;

                if (hitCount < 0)
                    hitCount = 0;

                return Math.Min(1.0f, (float)hitCount / ballCount);
            }

            return -1.0f;
        }

        /// <summary>
        /// Returns the raw run score for the pair, or 0 when the pair is missing from shotHits or
        /// shotBalls. It relies on AddShotInfo having created the shotRuns entry at the same time.
        /// </summary>
        public float GetShotProbability2(string bowler, string k)
        {
            if (shotHits.ContainsKey(bowler) && shotBalls.ContainsKey(bowler) && shotHits[bowler].ContainsKey(k) && shotBalls[bowler].ContainsKey(k))
                return shotRuns[bowler][k];

            return 0;
        }

        /// <summary>
        /// A single generator shared by all instances, seeded from SDL's millisecond tick count, so
        /// draws differ from one run of the program to the next.
        /// </summary>
        private static MersenneTwister random = new MersenneTwister(Tao.Sdl.Sdl.SDL_GetTicks());

        /// <summary>
        /// Chooses a shot from shotList against this bowler. Each known shot scores 0.1 plus runs
        /// divided by balls squared; an unknown shot gets 0.1 plus a random share of the spread of
        /// known scores. The weights are then normalised, scaled by the hit ratio, damped for
        /// positive-Direction.X shots when tdx points the other way, and sorted high to low, after
        /// which a non-defence shot is picked.
        /// </summary>
        public string GetShotInfo(string bowler, List<string> shotList, bool right, float tdx, float aggro)
        {
            List<float> probabilities = new List<float>(); // Record of probabilities of each shot
            List<string> shots = new List<string>();

            float total = 0.0f;
            float minScore = float.MaxValue;
            float maxScore = float.MinValue;

            foreach (var shot in shotList) //See what the player plays this bowler
            {
                shots.Add(shot);

                // Dividing runs by balls squared favours shots that return well from few balls: 6
                // runs over 2 balls scores 1.5, but the same runs over 6 balls score only 0.17.
                if (shotRuns.ContainsKey(bowler) && shotRuns[bowler].ContainsKey(shot))
                {
                    float f = shotRuns[bowler][shot] / (float)Math.Pow(shotBalls[bowler][shot], 2);

                    if (f < minScore)
                        minScore = f;

                    if (f > maxScore)
                        maxScore = f;
                }
            }

            // With no known shots the range defaults to 0..1, and equal scores are widened by 0.1,
            // so unknown shots always get some random spread.
            if (minScore == float.MaxValue)
                minScore = 0;

            if (maxScore == float.MinValue)
                maxScore = 1;

            if (minScore == maxScore)
                maxScore += 0.1f;

            float p;

            foreach (var shot in shotList) //See what the player plays this bowler
            {
                if (shotRuns.ContainsKey(bowler) && shotRuns[bowler].ContainsKey(shot))
                {
                    p = shotRuns[bowler][shot] / (float)Math.Pow(shotBalls[bowler][shot], 2);

                    probabilities.Add(0.1f + p);
                    total += probabilities[probabilities.Count - 1];
                }
                else
                {
                    // An unknown shot draws from 0.1 up to 0.1 plus 1.125 times the known spread;
                    // with known scores 0.2 and 1.0 that is 0.1 to 1.0.
                    probabilities.Add(0.1f + ((float)random.NextDouble() * 1.125f * (maxScore - minScore)));
                    total += probabilities[probabilities.Count - 1];
                }
            }

            // Normalises so the weights sum to 1. If the total is 0.1 or less, every weight is
            // replaced by a fresh uniform draw instead.
            if (total > 0.1f)
            {
                for (var i = 0; i < probabilities.Count; i++)
                    probabilities[i] /= total;
            }
            else
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn("NONE");

                for (var i = 0; i < probabilities.Count; i++)
                    probabilities[i] = (float)random.NextDouble();
            }

            for (var i = 0; i < probabilities.Count; i++)
            {
                // The scaling only applies when the bowler's entry for the shot exists in both
                // shotHits and shotBalls.
                if (shotHits.ContainsKey(bowler) && shotBalls.ContainsKey(bowler) && shotHits[bowler].ContainsKey(shotList[i]) && shotBalls[bowler].ContainsKey(shotList[i]))
                {
                    // Hits per ball multiplies the weight, floored at 0.01, so a shot with a zero
                    // or negative hit score is cut hard but not removed. For example, 100 hits
                    // over 4 balls multiplies the weight by 25, so after this step the weights no
                    // longer sum to 1.
                    float ratio = (float)shotHits[bowler][shotList[i]] / shotBalls[bowler][shotList[i]];

                    if (ratio < 0.01f)
                        ratio = 0.01f;

                    probabilities[i] *= ratio;
                }
            }

            // Shots with positive Direction.X are damped by max(0.1, 1 - |tdx|) cubed when tdx has
            // the opposite sign for this handedness. For a right-hander, tdx -0.5 gives 0.5^3 =
            // 0.125, while tdx -2 hits the floor at 0.1^3 = 0.001. Every shot name must exist in
            // ShotDescriptionManager's ShotList.
            if (right)
            {

                for (var i = 0; i < shots.Count; i++)
                    if (ShotDescriptionManager.Instance.ShotList[shots[i]].Direction.X > 0 && tdx < 0)
                        probabilities[i] *= (float)Math.Pow(Math.Max(0.1f, 1.0f + tdx), 3);

            }
            else
            {
                for (var i = 0; i < shots.Count; i++)
                    if (ShotDescriptionManager.Instance.ShotList[shots[i]].Direction.X > 0 && tdx > 0)
                        probabilities[i] *= (float)Math.Pow(Math.Max(0.1f, 1.0f - tdx), 3);
            }
            
            // Sorts weights from high to low by swapping each later, larger entry into place,
            // moving the shot names along so that shots[i] still matches probabilities[i]. From
            // here on, shotList no longer lines up with probabilities.
            for (var i = 0; i < probabilities.Count; i++)
            {
                for (var i2 = i + 1; i2 < probabilities.Count; i2++)
                {
                    if (probabilities[i2] > probabilities[i])
                    {
                        var sp = shots[i2];
                        shots[i2] = shots[i];
                        shots[i] = sp;

                        float s = probabilities[i2];
                        probabilities[i2] = probabilities[i];
                        probabilities[i] = s;
                    }
                }
            }

            // Counts defence shots case-insensitively, whereas the draws below test the "defense"
            // prefix exactly as written.
            var defenceCount = 0;

            for (var t = 0; t < probabilities.Count; t++)
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn(shots[t] + " : " + probabilities[t]);

                if (shots[t].ToLower().StartsWith("defense"))
                    defenceCount++;
            }

            // Entered with more than one shot and at least one non-defence shot; draws repeat
            // until one falls below a non-defence weight. Because the weights are sorted
            // descending, any draw below a later non-defence weight is also below the first one.
            // The shot returned is therefore always the highest-weighted non-defence shot, and the
            // draws only set how many tries it takes.
            if (probabilities.Count > 1 && defenceCount != probabilities.Count)
            {
                while (true)
                {
                    float draw = (float)random.NextDouble();

                    for (var t = 0; t < probabilities.Count; t++)
                    {
                        if (!shots[t].StartsWith("defense") && draw < probabilities[t])
                        {
                            if (GameInstance.VERBOSE) GameInstance.NOPLn("\t" + draw + " < P(" + shots[t] + ")\n");
                            return shots[t];
                        }
                    }
                }
            }

            // Reached with a single shot or with only defence shots. It returns the first
            // non-defence shot in sorted order, or else the top-weighted shot; an empty shotList
            // makes shots[0] throw.
            if (GameInstance.VERBOSE) GameInstance.NOPLn("SHOTS: " + probabilities.Count + " / " + shotList.Count + " DEF: " + defenceCount);

            for (var t = 0; t < probabilities.Count; t++)
            {
                if (!shots[t].StartsWith("defense"))
                {
                    if (GameInstance.VERBOSE) GameInstance.NOPLn("DEFAULT: " + shots[t]);
                    return shots[t];
                }
            }

            return shots[0];
        }

        /// <summary>
        /// Works like the other overload, with these differences. A shot whose ball count is 0 is
        /// treated as unknown, and unknown shots get the plain known spread without the 1.125
        /// factor. Each weight is also multiplied by the shot's share of the summed gaps values.
        /// Finally, the draw loop runs only when some non-defence shot has a weight above zero.
        /// </summary>
        public string GetShotInfo(string bowler, List<string> shotList, Dictionary<string, float> gaps, bool right, float tdx, float aggro)
        {
            List<float> probabilities = new List<float>(); // Record of probabilities of each shot
            List<string> shots = new List<string>();

            float total = 0.0f;
            float minScore = float.MaxValue;
            float maxScore = float.MinValue;

            foreach (var shot in shotList) //See what the player plays this bowler
            {
                shots.Add(shot);

                // Unlike the other overload, the 0.1 offset is included in minScore and maxScore
                // here, but the spread maxScore - minScore is unchanged by it.
                if (shotRuns.ContainsKey(bowler) && shotRuns[bowler].ContainsKey(shot) && shotBalls[bowler][shot] > 0)
                {
                    float f = 0.1f + (shotRuns[bowler][shot] / (float)Math.Pow(shotBalls[bowler][shot], 2));

                    if (f < minScore)
                        minScore = f;

                    if (f > maxScore)
                        maxScore = f;
                }
            }

            if (minScore == float.MaxValue)
                minScore = 0;

            if (maxScore == float.MinValue)
                maxScore = 1;

            if (minScore == maxScore)
                maxScore += 0.1f;

            float p;

            foreach (var shot in shotList) //See what the player plays this bowler
            {
                if (shotRuns.ContainsKey(bowler) && shotRuns[bowler].ContainsKey(shot) && shotBalls[bowler][shot] > 0)
                {
                    p = shotRuns[bowler][shot] / (float)Math.Pow(shotBalls[bowler][shot], 2);
                    probabilities.Add(0.1f + p);
                    total += probabilities[probabilities.Count - 1];
                }
                else
                {
                    // The random span here is exactly maxScore - minScore. Because both bounds
                    // include the 0.1 offset, the span is the same as the raw score spread.
                    probabilities.Add(0.1f + ((float)random.NextDouble() * (maxScore - minScore)));
                    total += probabilities[probabilities.Count - 1];
                }
            }

            if (total > 0.1f)
            {
                for (var i = 0; i < probabilities.Count; i++)
                    probabilities[i] /= total;
            }
            else
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn("NONE");

                for (var i = 0; i < probabilities.Count; i++)
                    probabilities[i] = (float)random.NextDouble();
            }

            for (var i = 0; i < probabilities.Count; i++)
            {
                // The extra ball-count test keeps zero-ball entries from dividing by zero,
                // matching the filter used when scoring above.
                if (shotHits.ContainsKey(bowler) && shotBalls.ContainsKey(bowler) && shotHits[bowler].ContainsKey(shotList[i]) && shotBalls[bowler].ContainsKey(shotList[i]) && shotBalls[bowler][shotList[i]] > 0)
                {
                    float ratio = (float)shotHits[bowler][shotList[i]] / shotBalls[bowler][shotList[i]];

                    if (ratio < 0.01f)
                        ratio = 0.01f;

                    probabilities[i] *= ratio;
                }
            }

            // The gaps values of the listed shots are summed, and each is rewritten in the
            // caller's dictionary as its share of that sum. With gaps 3 and 1 the shares become
            // 0.75 and 0.25, and the weights are multiplied by them. Shots missing from gaps keep
            // their weight.
            total = 0.0f;

            for (var i = 0; i < shotList.Count; i++)
                if (gaps.ContainsKey(shotList[i]))
                    total += gaps[shotList[i]];

            // If the listed shots have no positive gap total, every weight becomes a fresh random
            // draw, discarding all the scaling done so far.
            if (total > 0)
            {
                for (var i = 0; i < shotList.Count; i++)
                    if (gaps.ContainsKey(shotList[i]))
                    {
                        gaps[shotList[i]] /= total;
                        probabilities[i] *= gaps[shotList[i]];
                    }
            }
            else
                for (var i = 0; i < shotList.Count; i++)
                    probabilities[i] = (float)random.NextDouble();

            if (right)
            {

                for (var i = 0; i < shots.Count; i++)
                    if (ShotDescriptionManager.Instance.ShotList[shots[i]].Direction.X > 0 && tdx < 0)
                        probabilities[i] *= (float)Math.Pow(Math.Max(0.1f, 1.0f + tdx), 3);

            }
            else
            {
                for (var i = 0; i < shots.Count; i++)
                    if (ShotDescriptionManager.Instance.ShotList[shots[i]].Direction.X > 0 && tdx > 0)
                        probabilities[i] *= (float)Math.Pow(Math.Max(0.1f, 1.0f - tdx), 3);
            }

            for (var i = 0; i < probabilities.Count; i++)
            {
                for (var i2 = i + 1; i2 < probabilities.Count; i2++)
                {
                    if (probabilities[i2] > probabilities[i])
                    {
                        var sp = shots[i2];
                        shots[i2] = shots[i];
                        shots[i] = sp;

                        float s = probabilities[i2];
                        probabilities[i2] = probabilities[i];
                        probabilities[i] = s;
                    }
                }
            }

            var defenceCount = 0;
            // live means some non-defence shot has a weight above zero. A draw in [0,1) then
            // eventually falls below that weight, so the loop below always has a shot it can end
            // on.
            var live = false;

            for (var t = 0; t < probabilities.Count; t++)
            {
                if (GameInstance.VERBOSE) GameInstance.NOPLn(shots[t] + " : " + probabilities[t]);

                if (shots[t].ToLower().StartsWith("defense"))
                    defenceCount++;

                if (!shots[t].StartsWith("defense") && probabilities[t] > 0)
                    live = true;
            }

            // As in the other overload, the sort order means the first non-defence shot in sorted
            // order is the one returned.
            if (probabilities.Count > 1 && defenceCount != probabilities.Count && live)
            {
                while (true)
                {
                    float draw = (float)random.NextDouble();

                    for (var t = 0; t < probabilities.Count; t++)
                    {
                        if (!shots[t].StartsWith("defense") && draw < probabilities[t])
                        {
                            if (GameInstance.VERBOSE) GameInstance.NOPLn("\t" + draw + " < P(" + shots[t] + ")\n");
                            return shots[t];
                        }
                    }
                }
            }

            if (GameInstance.VERBOSE) GameInstance.NOPLn("SHOTS: " + probabilities.Count + " / " + shotList.Count + " DEF: " + defenceCount);

            // Reached with one shot, only defence shots, or no non-defence weight above zero. It
            // returns the first non-defence shot in sorted order, else shots[0].
            for (var t = 0; t < probabilities.Count; t++)
            {
                if (!shots[t].StartsWith("defense"))
                {
                    if (GameInstance.VERBOSE) GameInstance.NOPLn("DEFAULT: " + shots[t]);
                    return shots[t];
                }
            }

            return shots[0];
        }

        /**** PROPERTIES ****/

        public Dictionary<string, Dictionary<string, int>> Predict2
        {
            get { return predict2; }
            set { predict2 = value; }
        }

        /// <summary>
        /// Sums ball counts over every shot for this bowler, including bouncer extras and any
        /// ModShotInfo scaling; an unknown bowler gives 0.
        /// </summary>
        public int GetShotBalls(string bowler)
        {
            int total = 0;
            if (shotBalls.ContainsKey(bowler))
                foreach (var shot in shotBalls[bowler].Keys)
                   total += shotBalls[bowler][shot];

            return total;
        }

        public Dictionary<string, Dictionary<string, int>> ShotBalls
        {
            get { return shotBalls; }
            set { shotBalls = value; }
        }

        public Dictionary<string, Dictionary<string, float>> ShotRuns
        {
            get { return shotRuns; }
            set { shotRuns = value; }
        }

        public Dictionary<string, List<float>> Height
        {
            get { return height; }
            set { height = value; }
        }

        public Dictionary<string, List<Vector3D>> Land
        {
            get { return land; }
            set { land = value; }
        }

        public Dictionary<int, List<List<Vector3D>>> ScoringShots
        {
            get { return scoringShots; }
            set { scoringShots = value; }
        }

        public Dictionary<string, List<float>> Predict
        {
            get { return predict; }
            set { predict = value; }
        }

        /// <summary>
        /// Runs per ball on the off side, or 1 before any off-side ball is recorded.
        /// </summary>
        public float RatioOff
        {
            get
            {
                if (offb <= 0)
                    return 1;

                return (float)offr / offb;
            }
        }

        /// <summary>
        /// Runs per ball on the leg side, or 1 before any leg-side ball is recorded.
        /// </summary>
        public float RatioLeg
        {
            get
            {
                if (legb <= 0)
                    return 1;

                return (float)legr / legb;
            }
        }

        public int BallsFor50
        {
            get { return balls50; }
            set { balls50 = value; }
        }

        public int BallsFor100
        {
            get { return balls100; }
            set { balls100 = value; }
        }

        public Dictionary<string, float> RunsScored
        {
            get { return runsScored; }
            set { runsScored = value; }
        }

        public string HowOut
        {
            get { return howOut; }
            set { howOut = value; }
        }

        public int Fours
        {
            get { return fours; }
            set { fours = value; }
        }

        public int Sixes
        {
            get { return sixes; }
            set { sixes = value; }
        }

        /// <summary>
        /// Runs per 100 balls: 30 runs off 40 balls gives 75. Returns 0 before any ball is faced.
        /// </summary>
        public float StrikeRate
        {
            get
            {
                if (balls <= 0)
                    return 0;

                return (float)runs / balls * 100.0f;
            }
        }

        public int Runs
        {
            get { return runs; }
            set { runs = value; }
        }

        public int Balls
        {
            get { return balls; }
            set { balls = value; }
        }

        public Dictionary<int, int> RunCount
        {
            get { return runCount; }
            set { runCount = value; }
        }

        /// <summary>
        /// Appends to the named list, creating it on first use; lists are not trimmed.
        /// </summary>
        public void AddPredict(string name, float v)
        {
            if (!predict.ContainsKey(name))
                predict.Add(name, new List<float>());

            predict[name].Add(v);
        }

        /// <summary>
        /// Mean of every value recorded under name; 0 when the name is missing or has no values.
        /// </summary>
        public float GetPredict(string name)
        {
            if (!predict.ContainsKey(name) || predict[name].Count == 0)
                return 0;

            float sum = 0;

            for (var i = 0; i < predict[name].Count; i++)
                sum += predict[name][i];

            return sum / predict[name].Count;
        }

        /// <summary>
        /// Assigns a scoring stroke to the off or leg side by the cosine of dir, in radians as
        /// Math.Cos takes. A right-hander's shot is off side when cos &lt;= 0 and a left-hander's
        /// when cos &gt;= 0, so the same direction lands on opposite sides, and cos exactly 0
        /// counts as off for both. The two blocks are exclusive because they test right and !right.
        /// </summary>
        public void AddRatio(bool right, float dir, int runs)
        {
            if (right)
                if ((float)Math.Cos(dir) <= 0)
                {
                    offb++;
                    offr += runs;
                }
                else
                {
                    legb++;
                    legr += runs;
                }

            if (!right)
                if ((float)Math.Cos(dir) >= 0)
                {
                    offb++;
                    offr += runs;
                }
                else
                {
                    legb++;
                    legr += runs;
                }
        }

        public Dictionary<LineState, Dictionary<LengthState, Dictionary<string, List<float>>>> Movement
        {
            get { return movement; }
            set { movement = value; }
        }

        public Dictionary<string, List<float>> Lateness
        {
            get { return lateness; }
            set { lateness = value; }
        }

        /// <summary>
        /// Keeps only the six newest lateness values per bowler, dropping the oldest first.
        /// </summary>
        public void AddLateness(string bowler, float late)
        {
            if (!lateness.ContainsKey(bowler))
                lateness.Add(bowler, new List<float>());

            lateness[bowler].Add(late);

            while (lateness[bowler].Count > 6)
                lateness[bowler].RemoveAt(0);
        }

        /// <summary>
        /// Averages up to the seven newest entries, which covers the whole list when AddLateness
        /// has trimmed it to six. Returns -1 for a bowler with no list.
        /// </summary>
        public float GetLatenessInfo(string bowler)
        {
            if (!lateness.ContainsKey(bowler))
                return -1;

            float sum = 0;
            int count = 0;

            //Get the last N
            for (int x = lateness[bowler].Count - 1; x >= Math.Max(0, lateness[bowler].Count - 7); x--)
            {
                sum += lateness[bowler][x];
                count++;
            }

            return sum / count;
        }

        /// <summary>
        /// Files the sample under the current ball's LastLine and LastLength, so it must be called
        /// while Ball.Instance still describes the delivery being recorded. These lists are not
        /// trimmed.
        /// </summary>
        public void AddMovementInfo(string bowler, float move)
        {
            if (!movement.ContainsKey(Ball.Instance.LastLine))
                movement.Add(Ball.Instance.LastLine, new Dictionary<LengthState, Dictionary<string, List<float>>>());

            if (!movement[Ball.Instance.LastLine].ContainsKey(Ball.Instance.LastLength))
                movement[Ball.Instance.LastLine].Add(Ball.Instance.LastLength, new Dictionary<string, List<float>>());

            if (!movement[Ball.Instance.LastLine][Ball.Instance.LastLength].ContainsKey(bowler))
                movement[Ball.Instance.LastLine][Ball.Instance.LastLength].Add(bowler, new List<float>());

            movement[Ball.Instance.LastLine][Ball.Instance.LastLength][bowler].Add(move);
        }

        public float GetMovementInfo(string bowler) //Gets average of the most recent entries.
        {
            // Reads the group for the ball's current line and length, so the result changes with
            // whatever delivery Ball.Instance now holds. Returns 0 when that group or bowler has
            // no samples; otherwise it averages up to the seven newest.
            if (!movement.ContainsKey(Ball.Instance.LastLine) || !movement[Ball.Instance.LastLine].ContainsKey(Ball.Instance.LastLength)
                || !movement[Ball.Instance.LastLine][Ball.Instance.LastLength].ContainsKey(bowler) || movement[Ball.Instance.LastLine][Ball.Instance.LastLength][bowler].Count == 0)
                return 0;

            float sum = 0;
            int count = 0;

            //Get the last N
            for (int x = movement[Ball.Instance.LastLine][Ball.Instance.LastLength][bowler].Count - 1; x >= Math.Max(0, movement[Ball.Instance.LastLine][Ball.Instance.LastLength][bowler].Count - 7); x--)
            {
                sum += movement[Ball.Instance.LastLine][Ball.Instance.LastLength][bowler][x];
                count++;
            }

            if (count == 0)
                return 0;

            return sum / count;
        }

        public int[] Wheel
        {
            get { return wheel; }
            set { wheel = value; }
        }

        public Dictionary<int, int> Breakdown
        {
            get { return runBreakdown; }
            set { runBreakdown = value; }
        }

        //Get the confidence of dealing with this bowler, based on where we are now.
        public float GetConfidence(string bowler, Vector3D position)
        {
            const float lc = 6; //Number of relevant landings.
            const float r = 16.0f; //Length of 45-degree cyclinder of confidence centered on your landings (number of 'squares' the person is away from their spot).
            // Height window: a recorded height within 3 of position.Z counts toward confidence.
            const float h = 3;
            float conf = 0;
            float c2 = 0;

            // Each landing within distance r adds a weight of 1 and a score that falls linearly
            // from 1 at the spot to 0 at r, so a landing 8 away adds 0.5.
            if (land.ContainsKey(bowler) && land[bowler].Count > 0)
            {
                for (var l = 0; l < land[bowler].Count; l++)
                {
                    float dx = position.X - land[bowler][l].X;
                    float dy = position.Y - land[bowler][l].Y;
                    float dz = position.Z - land[bowler][l].Z;
                    float d = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);

                    if (d < r)
                    {
                        conf += (r - d) / r;
                        c2++;
                    }
                }
            }

            // Each height within h adds a weight of 0.5 and at most 0.25 score, so heights give at
            // most half the per-weight score of a landing and the result never exceeds 1.
            if (height.ContainsKey(bowler) && height[bowler].Count > 0)
            {
                for (var l = 0; l < height[bowler].Count; l++)
                {
                    float dh = Math.Abs(height[bowler][l] - position.Z);

                    if (dh < h)
                    {
                        conf += (((h - dh) / h) * 0.25f);
                        c2 += 0.5f;
                    }
                }
            }

            // Returns the weighted mean, reduced while the total weight is under lc. Landings at
            // distances 0 and 8 give 1.5 / 2 = 0.75, times 1 - 0.5*2/6 = 0.833, for 0.625. At
            // weight 6 or more the plain mean is returned, and with nothing in range the result is
            // 0.
            if (c2 > 0)
            {
                if (c2 < lc)
                    return (conf / c2) * (1.0f - ((0.5f * c2) / lc));
                else
                    return conf / c2;
            }

            return 0;
        }

        /// <summary>
        /// Writes every field that Read restores, one value per line, with each collection preceded
        /// by its count, in exactly the order Read consumes them. Changing one side without the
        /// other misaligns every later line.
        /// </summary>
        public void Save(StreamWriter dat)
        {
            dat.WriteLine(fours);
            dat.WriteLine(sixes);
            dat.WriteLine(runs);
            dat.WriteLine(balls);
            dat.WriteLine(timeIn);

            // Dictionaries are written as a key line followed by a value line, repeated count
            // times.
            dat.WriteLine(runCount.Keys.Count);
            foreach (var k in runCount.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(runCount[k]);
            }

            dat.WriteLine(howOut);

            dat.WriteLine(runsScored.Keys.Count);
            foreach (var k in runsScored.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(runsScored[k]);
            }

            dat.WriteLine(shotBalls.Keys.Count);
            foreach (var k in shotBalls.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(shotBalls[k].Keys.Count);

                foreach (var k2 in shotBalls[k].Keys)
                {
                    dat.WriteLine(k2);
                    dat.WriteLine(shotBalls[k][k2]);
                }
            }

            dat.WriteLine(shotRuns.Keys.Count);
            foreach (var k in shotRuns.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(shotRuns[k].Keys.Count);

                foreach (var k2 in shotRuns[k].Keys)
                {
                    dat.WriteLine(k2);
                    dat.WriteLine(shotRuns[k][k2]);
                }
            }

            dat.WriteLine(shotHits.Keys.Count);
            foreach (var k in shotHits.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(shotHits[k].Keys.Count);

                foreach (var k2 in shotHits[k].Keys)
                {
                    dat.WriteLine(k2);
                    dat.WriteLine(shotHits[k][k2]);
                }
            }

            dat.WriteLine(wheel.Length);
            for (var i = 0; i < wheel.Length; i++)
                dat.WriteLine(wheel[i]);

            dat.WriteLine(runBreakdown.Keys.Count);
            foreach (var k in runBreakdown.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(runBreakdown[k]);
            }

            dat.WriteLine(predict.Keys.Count);

            foreach (var k in predict.Keys)
            {
                dat.WriteLine(k);

                dat.WriteLine(predict[k].Count);
                for (var i = 0; i < predict[k].Count; i++)
                    dat.WriteLine(predict[k][i]);
            }

            dat.WriteLine(lateness.Keys.Count);

            foreach (var k in lateness.Keys)
            {
                dat.WriteLine(k);

                dat.WriteLine(lateness[k].Count);
                for (var i = 0; i < lateness[k].Count; i++)
                    dat.WriteLine(lateness[k][i]);
            }

            dat.WriteLine(movement.Keys.Count);

            foreach (var k in movement.Keys)
            {
                // Line and length enum values are written as their integer values and cast back in
                // Read.
                dat.WriteLine((int)k);

                dat.WriteLine(movement[k].Keys.Count);
                foreach (var k2 in movement[k].Keys)
                {
                    dat.WriteLine((int)k2);

                    dat.WriteLine(movement[k][k2].Keys.Count);
                    foreach (var k3 in movement[k][k2].Keys)
                    {
                        dat.WriteLine(k3);

                        dat.WriteLine(movement[k][k2][k3].Count);

                        for (var i = 0; i < movement[k][k2][k3].Count; i++)
                            dat.WriteLine(movement[k][k2][k3][i]);
                    }
                }
            }

            // Each stored shot is written as its point count, followed by one x;y;z line per
            // point.
            dat.WriteLine(scoringShots.Keys.Count);

            foreach (var k in scoringShots.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(scoringShots[k].Count);

                for (var i = 0; i < scoringShots[k].Count; i++)
                    if (scoringShots[k] != null)
                    {
                        dat.WriteLine(scoringShots[k][i].Count);
                        for (var i2 = 0; i2 < scoringShots[k][i].Count; i2++)
                            dat.WriteLine(scoringShots[k][i][i2].X + ";" + scoringShots[k][i][i2].Y + ";"+ scoringShots[k][i][i2].Z);
                    }
                    else
                    {
                        dat.WriteLine(0);
                    }
            }

            // Landing points use the same x;y;z text form, which Read splits on ';'.
            dat.WriteLine(land.Keys.Count);

            foreach (var k in land.Keys)
            {
                dat.WriteLine(k);
             
                dat.WriteLine(land[k].Count);
                for (var i2 = 0; i2 < land[k].Count; i2++)
                    dat.WriteLine(land[k][i2].X + ";" + land[k][i2].Y + ";" + land[k][i2].Z);
            }

            dat.WriteLine(height.Keys.Count);

            foreach (var k in height.Keys)
            {
                dat.WriteLine(k);

                dat.WriteLine(height[k].Count);
                for (var i2 = 0; i2 < height[k].Count; i2++)
                    dat.WriteLine(height[k][i2]);
            }

            // predict2 is written last, as bowler, entry count, then key and value pairs.
            dat.WriteLine(predict2.Keys.Count);
            foreach (var k in predict2.Keys)
            {
                dat.WriteLine(k);
                dat.WriteLine(predict2[k].Keys.Count);

                foreach (var k2 in predict2[k].Keys)
                {
                    dat.WriteLine(k2);
                    dat.WriteLine(predict2[k][k2]);
                }
            }
        }

        /// <summary>
        /// Writes a shorter sequence: totals without timeIn, run counts, how out and runs scored;
        /// then the three shot tables as one line per bowler; then wheel and breakdown. Appending a
        /// Dictionary to a string uses its ToString, so each shot-table line holds the object's
        /// text form rather than its entries.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {
            dat.AppendLine(fours + "");
            dat.AppendLine(sixes + "");
            dat.AppendLine(runs + "");
            dat.AppendLine(balls + "");

            dat.AppendLine(runCount.Keys.Count + "");
            foreach (var k in runCount.Keys)
            {
                dat.AppendLine(k + "");
                dat.AppendLine(runCount[k] + "");
            }

            dat.AppendLine(howOut);

            dat.AppendLine(runsScored.Keys.Count + "");
            foreach (var k in runsScored.Keys)
            {
                dat.AppendLine(k);
                dat.AppendLine(runsScored[k] + "");
            }

            dat.AppendLine(shotBalls.Keys.Count + "");
            foreach (var k in shotBalls.Keys)
            {
                dat.AppendLine(k);
                dat.AppendLine(shotBalls[k] + "");
            }

            dat.AppendLine(shotRuns.Keys.Count + "");
            foreach (var k in shotRuns.Keys)
            {
                dat.AppendLine(k);
                dat.AppendLine(shotRuns[k] + "");
            }

            dat.AppendLine(shotHits.Keys.Count + "");
            foreach (var k in shotHits.Keys)
            {
                dat.AppendLine(k);
                dat.AppendLine(shotHits[k] + "");
            }

            dat.AppendLine(wheel.Length + "");
            for (var i = 0; i < wheel.Length; i++)
                dat.AppendLine(wheel[i] + "");

            dat.AppendLine(runBreakdown.Keys.Count + "");
            foreach (var k in runBreakdown.Keys)
            {
                dat.AppendLine(k + "");
                dat.AppendLine(runBreakdown[k] + "");
            }
        }

        /// <summary>
        /// Restores what Save wrote, reading line by line in the same order. runCount, runsScored,
        /// the three shot tables, runBreakdown, predict and lateness are filled with Add into the
        /// existing collections, so Read expects a freshly constructed instance, and a key already
        /// present throws.
        /// </summary>
        public void Read(StreamReader dat)
        {
            fours = int.Parse(dat.ReadLine());
            sixes = int.Parse(dat.ReadLine());
            runs = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());
            timeIn = float.Parse(dat.ReadLine());

            int n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                int x = int.Parse(dat.ReadLine());
                int y = int.Parse(dat.ReadLine());
                runCount.Add(x, y);
            }

            // Dismissal text is one line, so it must not contain a line break when written.
            howOut = dat.ReadLine();

            // Turns the &amp; entity back into & and removes &dagger; from the loaded dismissal
            // text.
            howOut = howOut.Replace("&amp;", "&").Replace("&dagger;", "");

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                float v = float.Parse(dat.ReadLine());
                runsScored.Add(k, v);
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                int m = int.Parse(dat.ReadLine());

                shotBalls.Add(k, new Dictionary<string, int>());

                for (var i2 = 0; i2 < m; i2++)
                {
                    string k2 = dat.ReadLine();
                    int x = int.Parse(dat.ReadLine());

                    shotBalls[k].Add(k2, x);
                }
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                int m = int.Parse(dat.ReadLine());

                shotRuns.Add(k, new Dictionary<string, float>());

                for (var i2 = 0; i2 < m; i2++)
                {
                    string k2 = dat.ReadLine();
                    float x = float.Parse(dat.ReadLine());

                    shotRuns[k].Add(k2, x);
                }
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                int m = int.Parse(dat.ReadLine());

                shotHits.Add(k, new Dictionary<string, int>());

                for (var i2 = 0; i2 < m; i2++)
                {
                    string k2 = dat.ReadLine();
                    int x = int.Parse(dat.ReadLine());

                    shotHits[k].Add(k2, x);
                }
            }

            // The count comes from wheel.Length in Save, so it is 8. A larger count would index
            // past the eight slots.
            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
                wheel[i] = int.Parse(dat.ReadLine());

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                int x = int.Parse(dat.ReadLine());
                int y = int.Parse(dat.ReadLine());
                runBreakdown.Add(x, y);
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                int m = int.Parse(dat.ReadLine());

                predict.Add(k, new List<float>());

                for (var i2 = 0; i2 < m; i2++)
                {
                    float x = float.Parse(dat.ReadLine());
                    predict[k].Add(x);
                }
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                lateness.Add(k, new List<float>());

                // The loop header reads the count line once; m then counts up to it while each
                // lateness value is read.
                for (int i2 = int.Parse(dat.ReadLine()), m = 0; m < i2; m++)
                    lateness[k].Add(float.Parse(dat.ReadLine()));
            }

            n = int.Parse(dat.ReadLine());

            for (var i = 0; i < n; i++)
            {
                // The line state is cast back from the integer Save wrote.
                LineState line = (LineState)int.Parse(dat.ReadLine());

                for (int lengthCount = int.Parse(dat.ReadLine()), l = 0; l < lengthCount; l++)
                {
                    LengthState length = (LengthState)int.Parse(dat.ReadLine());

                    for (int bowlerCount = int.Parse(dat.ReadLine()), l5 = 0; l5 < bowlerCount; l5++)
                    {
                        string bowler = dat.ReadLine();

                        // Movement is merged rather than added, so a line, length or bowler
                        // already present has the loaded values appended to it.
                        if (!movement.ContainsKey(line))
                            movement.Add(line, new Dictionary<LengthState, Dictionary<string, List<float>>>());

                        if (!movement[line].ContainsKey(length))
                            movement[line].Add(length, new Dictionary<string, List<float>>());

                        if (!movement[line][length].ContainsKey(bowler))
                            movement[line][length].Add(bowler, new List<float>());

                        for (int moveCount = int.Parse(dat.ReadLine()), u = 0; u < moveCount; u++)
                            movement[line][length][bowler].Add(float.Parse(dat.ReadLine()));
                    }
                }
            }

            // scoringShots, land, height and predict2 are replaced with new dictionaries before
            // loading, so their earlier contents are discarded instead of merged.
            scoringShots = new Dictionary<int, List<List<Vector3D>>>();
            n = int.Parse(dat.ReadLine());

            for (var i = 0; i < n; i++)
            {
                int k = int.Parse(dat.ReadLine());
                if (!scoringShots.ContainsKey(k))
                    scoringShots.Add(k, new List<List<Vector3D>>());

                for (int m = int.Parse(dat.ReadLine()), m2 = 0; m2 < m; m2++)
                {
                    List<Vector3D> listx = new List<Vector3D>();

                    for (int i2 = int.Parse(dat.ReadLine()), i3 = 0; i3 < i2; i3++)
                    {
                        // Each point line is split on ';' into x, y and z, in the order Save wrote
                        // them.
                        string line = dat.ReadLine();
                        string[] points = line.Split(';');
                        listx.Add(new Vector3D(float.Parse(points[0]), float.Parse(points[1]), float.Parse(points[2])));
                    }

                    scoringShots[k].Add(listx);
                }
            }

            land = new Dictionary<string, List<Vector3D>>();
            height = new Dictionary<string, List<float>>();
            n = int.Parse(dat.ReadLine());

            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();

                land.Add(k, new List<Vector3D>());
                for (int i2 = int.Parse(dat.ReadLine()), i3 = 0; i3 < i2; i3++)
                {
                    string line = dat.ReadLine();
                    string[] points = line.Split(';');
                    land[k].Add(new Vector3D(float.Parse(points[0]), float.Parse(points[1]), float.Parse(points[2])));
                }
            }

            n = int.Parse(dat.ReadLine());

            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();

                height.Add(k, new List<float>());
                for (int i2 = int.Parse(dat.ReadLine()), i3 = 0; i3 < i2; i3++)
                    height[k].Add(float.Parse(dat.ReadLine()));
            }

            // The count is read before predict2 is replaced; only the stream position matters,
            // since the new dictionary starts empty either way.
            n = int.Parse(dat.ReadLine());
            predict2 = new Dictionary<string, Dictionary<string, int>>();

            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();

                predict2.Add(k, new Dictionary<string, int>());

                for (int i2 = int.Parse(dat.ReadLine()), i3 = 0; i3 < i2; i3++)
                {
                    string k2 = dat.ReadLine();
                    predict2[k].Add(k2, int.Parse(dat.ReadLine()));
                }
            }
        }

        /// <summary>
        /// Mirrors Serialize. It reads totals, run counts, how out and runs scored, then skips the
        /// shot-table lines without storing them, then fills wheel and breakdown. timeIn and the
        /// existing shot tables are left as they were.
        /// </summary>
        public void Deserialize(StringReader dat)
        {
            fours = int.Parse(dat.ReadLine());
            sixes = int.Parse(dat.ReadLine());
            runs = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());

            int n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                int x = int.Parse(dat.ReadLine());
                int y = int.Parse(dat.ReadLine());
                runCount.Add(x, y);
            }

            howOut = dat.ReadLine();

            howOut = howOut.Replace("&amp;", "&").Replace("&dagger;", "");

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                string k = dat.ReadLine();
                int v = int.Parse(dat.ReadLine());
                runsScored.Add(k, v);
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                // Each bowler takes a name line and a table line in Serialize's output; both are
                // read and dropped to keep later fields aligned.
                dat.ReadLine();
                dat.ReadLine();
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                dat.ReadLine();
                dat.ReadLine();
            }

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                dat.ReadLine();
                dat.ReadLine();
            }

            // Same wheel layout as Read: a count line, then one slot per line into the eight-slot
            // array.
            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
                wheel[i] = int.Parse(dat.ReadLine());

            n = int.Parse(dat.ReadLine());
            for (var i = 0; i < n; i++)
            {
                int x = int.Parse(dat.ReadLine());
                int y = int.Parse(dat.ReadLine());
                runBreakdown.Add(x, y);
            }
        }
    }

}
