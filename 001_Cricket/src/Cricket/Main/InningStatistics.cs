/*
 * Keeps the running record of one cricket innings: per-ball, per-over, per-batsman and per-bowler
 * figures, partnerships, scoring arcs, fielding layouts, manager settings and the text commentary.
 * AddBall is the central path: for each delivery it fills a commentary template, updates team,
 * partnership and player totals, records milestones and wickets, and closes the over after six
 * legal balls or ten wickets, moving it from currentOver into the over list. Queries such as
 * GetProgress, Dots, Extras and RunRate recompute their values by walking the stored overs, and
 * some also walk the over in progress. Save/Read and Serialize/Deserialize write and read one
 * value per line and must keep the same field order. AddBall indexes player entries without
 * checking for them, so Start (or a load) must first create entries for the batsmen at the crease
 * and for the bowler.
 */
#region Using Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using global::Utility.Input;
using global::Utility.Graphics;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

#endregion

namespace Cricket.Main{
    public class InningStatistics{

        #region Data Members
        /// <summary>
        /// Per-instance random source, seeded from the clock in the constructor; EdgeRoll,
        /// LateEdgeRoll, EdgeRoll2 and the #TYPE_ALT word choice in AddBall draw from it, while the
        /// static Rand property uses the separate static generator.
        /// </summary>
        protected MersenneTwister r;
        protected float lastAggro;
        /// <summary>
        /// The four interruption lists are only stored, exposed through properties and carried
        /// through Save and Read here; Read replaces each with a new list, so a reference taken
        /// before Read no longer sees the loaded values.
        /// </summary>
        protected List<int> interruptionOver;
        protected List<int> interruptionWickets;
        protected List<int> interruptionTime;
        protected List<int> interruptionLeft;
        /// <summary>
        /// Names in the order they were added; all four save/load methods carry this list, and both
        /// readers append to it rather than replace it.
        /// </summary>
        protected List<string> battingList;
        /// <summary>
        /// Completed overs only. The over in progress lives in currentOver and is appended here
        /// when AddBall closes it; most totals (Dots, Wides, Extras, CountValidBalls, Balls) read
        /// only this list, so they do not include the over in progress.
        /// </summary>
        protected List<OverStatistics> over;
        /// <summary>
        /// Finished partnerships; AddBall appends currentPartnership here at each wicket and at a
        /// HongKongSixes retirement, then starts a new one.
        /// </summary>
        protected List<PartnershipStatistics> partnership;
        /// <summary>
        /// Created empty and exposed through Manhattan; nothing in this class fills it or writes it
        /// in Save.
        /// </summary>
        protected List<int> manhattan;
        /// <summary>
        /// Team total after each ball for which AddBall leaves inc set, which excludes wides,
        /// no-balls and the five-run extras; entry n is the total after the (n+1)th such ball.
        /// </summary>
        protected List<int> worm;
        /// <summary>
        /// Team total at each wicket, appended alongside fow.
        /// </summary>
        protected List<int> wormWicket;
        /// <summary>
        /// Keyed by player name. AddBall reads the entries for both names at the crease without a
        /// ContainsKey check, so those entries must exist before a ball is added.
        /// </summary>
        protected Dictionary<string, BatsmanStatistics> batsman;
        protected Dictionary<string, BowlerStatistics> bowler;
        /// <summary>
        /// Bowler name to the completed-over count stored by SetLastBowled.
        /// </summary>
        protected Dictionary<string, int> lastBowled;
        /// <summary>
        /// Balls of the over in progress; replaced by a new OverStatistics when AddBall closes the
        /// over or EndOver runs.
        /// </summary>
        protected OverStatistics currentOver;
        protected PartnershipStatistics currentPartnership;
        protected bool simulated;
        protected int runs;
        protected int wickets;
        /// <summary>
        /// Incremented only when an over completes with six legal balls, not when the tenth wicket
        /// closes a short over.
        /// </summary>
        protected int overs;
        /// <summary>
        /// Every delivery passed to AddBall, extras included.
        /// </summary>
        protected int balls;
        /// <summary>
        /// Index, 0 or 1, of the striker; flipped at each completed over and by EndOver, and on odd
        /// runs during quick simulation.
        /// </summary>
        protected int facing;
        /// <summary>
        /// Legal balls in the over in progress; set back to 0 when an over closes, when EndOver
        /// runs, or when an empty over is assigned through CurrentOver.
        /// </summary>
        protected int validBalls;
        /// <summary>
        /// Set by AddBall to 1 when batsman1 is dismissed and to 2 when batsman2 is.
        /// </summary>
        protected int lastFacing;
        protected string lastWicket;
        /// <summary>
        /// Names at the crease; a dismissal sets the name to the empty string until a replacement
        /// is assigned.
        /// </summary>
        protected string batsman1;
        protected string batsman2;
        protected string bowler1;
        /// <summary>
        /// Bowler of the most recently closed over.
        /// </summary>
        protected string lastBowler;
        /// <summary>
        /// Read only by the end-of-over scorecard, which shows it when it names a bowler with an
        /// entry.
        /// </summary>
        public string prevBowler;
        /// <summary>
        /// Batting and bowling team names, taken from TeamManager when the instance is constructed.
        /// </summary>
        protected string t1;
        protected string t2;
        /// <summary>
        /// True just after a ball completed a six-ball over; AddBall clears it at every ball before
        /// deciding. Save writes it inverted.
        /// </summary>
        protected bool overEnd;
        protected BallStatistics lastBall;
        /// <summary>
        /// Team total at each dismissal, in order.
        /// </summary>
        private List<int> fow;
        /// <summary>
        /// Indexed by completed overs divided by 5 and padded with zeros on demand, so entry 2
        /// covers overs 11 to 15.
        /// </summary>
        protected List<int> runsPerPatch;
        protected List<int> wicketsPerPatch;
        /// <summary>
        /// border backs BowlingOrder and border2 backs BattingOrder.
        /// </summary>
        protected List<string> border;
        protected List<string> border2;
        protected int cloneField;
        /// <summary>
        /// When true, the manager properties read and write the shared fields below; when false
        /// they use the per-player dictionaries keyed by managePlayer.
        /// </summary>
        protected bool genericManage;
        protected int fieldAggression;
        protected int battingAggression;
        protected int runningAggression;
        protected int bowlingAggression;
        protected bool keepStrike;
        protected bool takeQuickSingle;
        /// <summary>
        /// X/Y positions only; Read always sets Z to 0.
        /// </summary>
        public List<Vector3D> simpleField;
        public Dictionary<string, List<Vector3D>> intermField;
        /// <summary>
        /// Lines in display order; AddBall appends ball lines, wicket summaries, event notices,
        /// blank separators and end-of-over blocks.
        /// </summary>
        public List<string> commentary;

        /// <summary>
        /// Indicates whether the statistics for this innings were simulated using the "Insta Simulate" option
        /// </summary> 
        public bool WasSimulated{
            get;
            set;
        } 

        /// <summary>
        /// The replay for the "Insta Simulate" option
        /// </summary> 
        public string ReplayFile{
            get;
            set;
        } 

        /// <summary>
        /// Adds the elapsed time to both batsmen at the crease
        /// </summary> 
        /// <param name="time">The time interval to add</param>
        public void UpdateTime(float time){
            // Adds the interval to each name at the crease that has an entry; a name with none,
            // such as the empty string left after a dismissal, is skipped unless an entry exists
            // under it.
            if(batsman.ContainsKey(batsman1)){
                batsman[batsman1].TimeIn += time;
            }

            if(batsman.ContainsKey(batsman2)){
                batsman[batsman2].TimeIn += time;
            }
        }


        #region Backup/Restore Data

        /// <summary>
        /// Gets or sets the backed up batmanship statistics
        /// </summary>
        /// <remarks>Used when all previous data should be wiped out prior to running a decision replay</remarks>
        private Dictionary<string, BatsmanStatistics> PrevBatsmanStats{
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the backed up bowling statistics
        /// </summary>
        /// <remarks>Used when all previous data should be wiped out prior to running a decision replay</remarks>
        private Dictionary<string, BowlerStatistics> PrevBowlerStats{
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Counts every ball, in the completed overs and the over in progress, whose Runs field
        /// holds -5; no other field is inspected.
        /// </summary>
        public int GetBeachWickets(){
            int count = 0;
                     
            for(int i = 0; i < over.Count; i++){
                for(int j = 0; j < over[i].Ball.Count; j++){
                    if(over[i].Ball[j].Runs == -5) count++;
                }
            }
            
            if(currentOver != null){
                for(int j = 0; j < currentOver.Ball.Count; j++){
                    if(currentOver.Ball[j].Runs == -5) count++;
                }
            }

            return(count);
        }

        /// <summary>
        /// Gets the current spell by the specified bowler
        /// </summary>
        /// <param name="name">The name of the bowler to find the spell for</param>
        /// <returns>The number of overs bowled so far</returns>
        public int GetSpell(string name){
            // Example: with five completed overs the loop checks overs 3 and 1; if both first
            // balls name the bowler asked for, the result is 2, and a mismatch at over 3 returns 0
            // without looking further. The last completed over is not examined, and each checked
            // over needs at least one ball.
            int count = 0;
            // Steps back two overs at a time, because a bowler bowls every other over. Stops at an
            // intro without " to " or a different bowler. Intro reads "bowler to batter".
            for(int i = over.Count - 2; i >= 0; i -= 2){
                if(Over[i].Ball[0].Intro.IndexOf(" to ") == -1) break;
                string bowler = Over[i].Ball[0].Intro.Remove(Over[i].Ball[0].Intro.IndexOf(" to "));
            
                if(bowler != name) break;
                
                count++;
            }
            return(count);
        }

        /// <summary>
        /// Gets the number of balls since the last wicket
        /// </summary>
        /// <returns>The number of balls since the last wicket</returns>
        public int BallsSinceLastWicket{
            get{
                // Counts back over every recorded ball, extras included, starting with the over in
                // progress, and returns how many follow the latest wicket, or -1 when there has
                // been none. Example: a wicket as the second ball of this over followed by a wide
                // and a dot gives 2; the wicket ball itself is not counted.
                int count = 0;
                for(int i = currentOver.Ball.Count - 1; i >= 0; i--){
                    if(currentOver.Ball[i].Result == BallStatistics.BallResult.Wicket) return(count);
                    count++;
                }
                
                for(int i = over.Count - 1; i >= 0; i--){
                    for(int j = over[i].Ball.Count - 1; j >= 0; j--){
                        if(over[i].Ball[j].Result == BallStatistics.BallResult.Wicket) return(count);
                        count++;
                    }
                }
                return(-1);
            }
        }

         #region Default values
        protected float softness = 1.0f;
        protected string managePlayer = "";
        /// <summary>
        /// Field initialisers run before the constructor body, which sets autoBattingLineup and
        /// autoBowlingLineup to false, so these two true values do not survive construction.
        /// </summary>
        protected bool autoBowlingLineup = true;
        protected bool autoBattingLineup = true;
        protected bool autoFielding = true;
        protected bool autoDecisions = true;
        protected int bowlingLine = -1;
        protected int bowlingLength = -1;
        /// <summary>
        /// Per-player settings keyed by the managePlayer name, used by the matching properties
        /// whenever genericManage is false; Save writes each as a count followed by name/value line
        /// pairs.
        /// </summary>
        public Dictionary<string, bool> sTakeQuickSingle = new Dictionary<string, bool>();
        public Dictionary<string, int> sFieldAggression = new Dictionary<string, int>();
        public Dictionary<string, int> sBattingAggression = new Dictionary<string, int>();
        public Dictionary<string, int> sRunningAggression = new Dictionary<string, int>();
        public Dictionary<string, bool> sKeepStrike = new Dictionary<string, bool>();
        public Dictionary<string, int> sBowlingAggression = new Dictionary<string, int>();
        public Dictionary<string, int> sBowlingLine = new Dictionary<string, int>();
        public Dictionary<string, int> sBowlingLength = new Dictionary<string, int>();
        #endregion
        
        /// <summary>
        /// The notes for this innings.
        /// </summary>
		public List<string> Notes {
			// AddBall appends a line here each time a batsman passes a multiple of fifty with runs
			// off the bat; Read replaces the whole list.
			get {return notes;}
			set {notes = value;}
		} public List<string> notes;

        /// <summary>
        /// Gets or sets the softness of the field
        /// </summary>
        public float Softness {
            get { return softness; }
            set { softness = value; }
        }

        /// <summary>
        /// The textual highlights of each over on the current innings.
        /// </summary>
		public List<string> Commentary {
			get {return commentary;}
			set {commentary = value;}
		}

        /// <summary>
        /// Gets or sets the number of appeals
        /// </summary>
        public int[] Appeals{
            // Two-element arrays, one entry per side, created in the constructor and again in
            // Read; GetAppealsRatio picks the entry by over.Count % 2, and Save/Read interleave
            // the four arrays per entry rather than writing one array after another.
            get{ return appeals; }
            set{ appeals = value; }
        } protected int[] appeals;

        /// <summary>
        /// Gets or sets the number of refreferral chances left for each side
        /// </summary>
        public int[] ReferralsLeft{
            get{ return referralsLeft; }
            set{ referralsLeft = value; }
        } protected int[] referralsLeft;

        /// <summary>
        /// Gets or sets the number of successful refreferrals for each side
        /// </summary>
        public int[] ReferralsSuccessful{
            get{ return referralsSuccessful; }
            set{ referralsSuccessful = value; }
        } protected int[] referralsSuccessful;

        /// <summary>
        /// Gets or sets the number of unsuccessful refreferrals for each side
        /// </summary>
        public int[] ReferralsFailed{
            get{ return referralsFailed; }
            set{ referralsFailed = value; }
        } protected int[] referralsFailed;


        /// <summary>
        /// Access to the intermediate fielding positions
        /// </summary>
		public Dictionary<string, List<Vector3D>> IntermField {
			get { return intermField; }
			set { intermField = value; }
		}

        /// <summary>
        /// Access to the simple fielding positions
        /// </summary>
		public List<Vector3D> SimpleField {
			get { return simpleField; }
			set { simpleField = value; }
		}
        

        /// <summary>
        /// Gets or sets whether fielding allocations should be cloned for keepers
        /// </summary>
        public int CloneField {
            get { return cloneField; }
            set { cloneField = value; }
        }

        /// <summary>
        /// Gets the over count recorded when the given bowler last bowled
        /// </summary>
        /// <param name="k">The bowlers name</param>
        /// <returns>The recorded over count, otherwise 0</returns>
        public int LastBowled(string k){
            // The null test comes first because Dictionary.ContainsKey throws on a null key.
            if(k != null && lastBowled.ContainsKey(k))
                return(lastBowled[k]);
            return(0);
        }

        public void SetLastBowled(string k){
            // Stores the number of completed overs at the time of the call, not the index of the
            // over being bowled; called during the 8th over it stores 7.
            if(!lastBowled.ContainsKey(k)) lastBowled.Add(k, 0);
            lastBowled[k] = over.Count;
        }

        public int GetNoBalls(string k){
            // Unknown names give 0. For the active bowler the stored NoBalls figure is topped up
            // from the over in progress, counting a ball once if it is flagged IsNoBall or has a
            // no-ball result; other bowlers get the stored figure only. A FourNoBalls ball adds 1
            // here, not 5.
            if(bowler.ContainsKey(k)){
                int count = 0;
                if(k == PlayerDescriptionManager.Instance.ActiveBowler){
                    for(int i = 0; i < currentOver.Ball.Count; i++){
                        if(currentOver.Ball[i].IsNoBall ||
                            currentOver.Ball[i].Result == BallStatistics.BallResult.NoBall ||
                            currentOver.Ball[i].Result == BallStatistics.BallResult.FourNoBalls
                            ) count++;
                    }
                }

                return(bowler[k].NoBalls + count);
            }

            return(0);
        }

        public float PartnershipRR{
            // Runs per six balls of the current partnership: 21 runs off 18 balls gives 7.0. The
            // division is done in float, so a partnership with no balls yields NaN (no runs) or
            // infinity rather than throwing.
            get{return(currentPartnership.Runs / (float)currentPartnership.Balls * 6);}
        }

        public int DotBalls{
            get{
                // Length of the current streak of balls, counted back from the latest, whose
                // result is dot, wicket, wide or no-ball. The over in progress is read first, and
                // completed overs only if every ball in it qualified. Example: a current over of
                // 1, dot, wide gives 2; a scoring ball, bye, leg bye or five-run extra ends the
                // streak.
                int count = 0;

                bool found = false;
                for(int i = currentOver.Ball.Count - 1; i >= 0; i--){
                    if(currentOver.Ball[i].Result == BallStatistics.BallResult.Dot ||
                        currentOver.Ball[i].Result == BallStatistics.BallResult.Wicket ||
                        currentOver.Ball[i].Result == BallStatistics.BallResult.Wide 
                        || currentOver.Ball[i].Result == BallStatistics.BallResult.NoBall
                      ) count++;
                    else {
                        found = true;
                        break;
                    }
                }
                if(!found){
                    // The !found condition stops the outer loop as soon as the inner loop has met
                    // a ball that ends the streak.
                    for(int i = over.Count - 1; i >= 0 && !found; i--){
                        for(int j = over[i].Ball.Count - 1; j >= 0; j--){
                            if(over[i].Ball[j].Result == BallStatistics.BallResult.Dot || 
                                over[i].Ball[j].Result == BallStatistics.BallResult.Wicket ||
                                over[i].Ball[j].Result == BallStatistics.BallResult.Wide ||
                                over[i].Ball[j].Result == BallStatistics.BallResult.NoBall
                              ) count++;
                            else {
                                found = true;
                                break;
                            }
                        }
                    }
                }
                return(count);
            }
        }

        /// <summary>
        /// Gets or sets whether the innings was simulated
        /// </summary>
        public bool Simulated{
            get{ return(simulated);}
            set{ simulated = value;}
        }

        /// <summary>
        /// Counts the number of valid balls sent down by adding up the balls from each over
        /// </summary>
        public int CountValidBalls{
            get{
                // Completed overs only; ProjectRuns briefly appends the current over so its legal
                // balls are counted too.
                int count = 0;

                for(int i = 0; i < over.Count; i++)
                    count += over[i].ValidBalls;

                return(count);
            }
        }

        /// <summary>
        /// Counts the number of balls sent down by adding up the balls from each over
        /// </summary>
        public int Balls{
            get{
                // Counts every stored ball entry in completed overs, extras included, so it can
                // exceed CountValidBalls; GetAppealsRatio divides by it.
                int count = 0;

                for(int i = 0; i < over.Count; i++)
                    count += over[i].Ball.Count;

                return(count);
            }
        }

        /// <summary>
        /// The current player being controlled in the "Play Spectate" mode.
        /// </summary>
        public string ManagePlayer{
            get{return(managePlayer);}
            set{managePlayer = value;}
        }

        /// <summary>
        /// Indicates whether the generic field should be used
        /// </summary>
        public bool GenericManage{
            get{return(genericManage);}
            set{genericManage = value;}
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool AutoFielding{
            get{ return(autoFielding); }
            set{ autoFielding = value; }
        }


        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool AutoBowlingLineup {
            get { return (autoBowlingLineup); }
            set { autoBowlingLineup = value; }
        }


        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool AutoBattingLineup{
            get{ return(autoBattingLineup); }
            set{ autoBattingLineup = value; }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool AutoDecisions{
            get{ return(autoDecisions); }
            set{ autoDecisions = value; }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int FieldAggression{
            get{
                // With genericManage on the shared field is used; otherwise the managePlayer
                // entry, falling back to the shared field when there is none. TakeQuickSingle,
                // KeepStrike and RunningAggression instead fall back to false or 0 when the entry
                // is missing.
                if(genericManage) return(fieldAggression);
                if(!sFieldAggression.ContainsKey(managePlayer)){
                    return(fieldAggression);
                }
                else return(sFieldAggression[managePlayer]);
            }
            set{
                // The setter writes only the store the getter would read: the shared field, or the
                // managePlayer entry, which is created on first write and then overwritten.
                if(genericManage) fieldAggression = value;
                else {
                    if(!sFieldAggression.ContainsKey(managePlayer))
                        sFieldAggression.Add(managePlayer, 0);
                    sFieldAggression[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool TakeQuickSingle {
            get { 
                // A missing per-player entry reads as false, not as the shared takeQuickSingle
                // value.
                if(genericManage) return(takeQuickSingle);
                if (!sTakeQuickSingle.ContainsKey(managePlayer))
                    return false;
                else return (sTakeQuickSingle[managePlayer]); 
                
            }
            set{
                if (genericManage) takeQuickSingle = value;
                else {
                    if (!sTakeQuickSingle.ContainsKey(managePlayer))
                        sTakeQuickSingle.Add(managePlayer, false);
                    sTakeQuickSingle[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public bool KeepStrike {
            get { 
                if(genericManage) return(keepStrike); 
                if(!sKeepStrike.ContainsKey(managePlayer)) 
                    return(false);
                return (sKeepStrike[managePlayer]); 
            }
            set {
                if (genericManage) keepStrike = value;
                else {
                    if (!sKeepStrike.ContainsKey(managePlayer))
                        sKeepStrike.Add(managePlayer, false);
                    sKeepStrike[managePlayer] = value;
                }
            }
        }
        
        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int RunningAggression {
            get {
                // A missing per-player entry reads as 0, not as the shared runningAggression
                // value.
                if (genericManage) return(runningAggression);
                if (!sRunningAggression.ContainsKey(managePlayer)) {
                    return (0);
                }
                else return (sRunningAggression[managePlayer]); 
                
            }
            set{
                if (genericManage) runningAggression = value;
                else {
                    if (!sRunningAggression.ContainsKey(managePlayer))
                        sRunningAggression.Add(managePlayer, 0);
                    sRunningAggression[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int BattingAggression {
            get {
                if (genericManage) return (battingAggression);
                if (!sBattingAggression.ContainsKey(managePlayer)) {
                    return (battingAggression);
                }
                else return (sBattingAggression[managePlayer]);

            }
            set {
                if (genericManage) battingAggression = value;
                else {
                    if (!sBattingAggression.ContainsKey(managePlayer))
                        sBattingAggression.Add(managePlayer, 0);
                    sBattingAggression[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int BowlingAggression {
            get {
                if (genericManage) return (bowlingAggression);
                if (!sBowlingAggression.ContainsKey(managePlayer)) {
                    return (bowlingAggression);
                }
                else return (sBowlingAggression[managePlayer]);
            }
            set {
                if (genericManage) bowlingAggression = value;
                else {
                    if (!sBowlingAggression.ContainsKey(managePlayer))
                        sBowlingAggression.Add(managePlayer, 0);
                    sBowlingAggression[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int BowlingLine {
            get {
                if (genericManage) return (bowlingLine);
                if (!sBowlingLine.ContainsKey(managePlayer)) {
                    return (bowlingLine);
                }
                else return (sBowlingLine[managePlayer]);
            }
            set {
                if (genericManage) bowlingLine = value;
                else {
                    if (!sBowlingLine.ContainsKey(managePlayer))
                        sBowlingLine.Add(managePlayer, 0);
                    sBowlingLine[managePlayer] = value;
                }
            }
        }

        /// <summary>
        /// GameState for the "Play Spectate" manager.
        /// </summary>
        public int BowlingLength {
            get {
                if (genericManage) return (bowlingLength);
                if (!sBowlingLength.ContainsKey(managePlayer)) {
                    return (bowlingLength);
                }
                else return (sBowlingLength[managePlayer]);
            }
            set {
                if (genericManage) bowlingLength = value;
                else {
                    if (!sBowlingLength.ContainsKey(managePlayer))
                        sBowlingLength.Add(managePlayer, 0);
                    sBowlingLength[managePlayer] = value;
                }
            }
        }

        
        /// <summary>
        /// Provides access to the number of batting power plays
        /// </summary>
        public int BattingPowerplays{
            get{ return(battingPowerPlays); }
            set{ battingPowerPlays = value; }
        } protected int battingPowerPlays = 0;


        /// <summary>
        /// Provides access to the number of bowling power plays
        /// </summary>
        public int BowlingPowerplays{
            get{ return(bowlingPowerPlays); }
            set{ bowlingPowerPlays = value; }
        } protected int bowlingPowerPlays = 0;

        /// <summary>
        /// Gets or sets the slog fields
        /// </summary>
        public List<int[]> Slog{
            get{return(slog);}
            set{ slog = value;}
        } protected List<int[]> slog;

        /// <summary>
        /// Returns a random floating point number between 0 and 1
        /// </summary>
        public static float Rand{
            // Takes the static generator's next integer modulo 1000 and scales it, giving steps of
            // 0.001; a raw value of 123456 gives 0.456.
            get{return(((float)(sr.Next()%1000))/1000.0f);}
        }

        /// <summary>
        /// Static and shared by all instances; seeded once from the clock ticks truncated to int.
        /// </summary>
        protected static MersenneTwister sr = new MersenneTwister((int)DateTime.Now.Ticks);



        public float LastAggro {
            get {
                return lastAggro;
            }
            set { lastAggro = value; }
        }


        /// <summary>
        /// Ends the current over
        /// </summary>
        public void EndOver(){
            // Resets the over state and swaps the striker. Unlike the over-closing path in
            // AddBall, it does not append currentOver to the over list or the bowler's overs and
            // leaves the overs counter alone, so balls already in the over in progress are left
            // out of those lists.
            overEnd = false;
            validBalls = 0;
            facing = (facing + 1) % 2;
            currentOver = new OverStatistics();
        }

        /// <summary>
        /// Gets the runs and wickets for the number of balls
        /// </summary>
        /// <param name="overs">The number of overs</param>
        /// <param name="balls">The number of balls</param>
        /// <returns>The runs and wickets by that time</returns>
        public int[] GetProgress(int overs, int balls){
            int[] retval = new int[2];
            // Target expressed in legal balls: overs 3 and balls 2 give 20.
            int bs = overs * 6 + balls;
           
            // These locals shadow the runs and wickets fields, so the innings totals are not
            // touched.
            int count = 0, runs = 0, wickets = 0;
            int i, j, k;
            for(i = 0; i < over.Count; i++){
                for(j = 0; j < over[i].Ball.Count; j++){
                    BallStatistics.BallResult result = over[i].Ball[j].Result;
                    // Default, Bye, LegBye, Dot and Wicket advance the legal-ball count; wides,
                    // no-balls and five-run extras add runs only. Example: an over holding a 1, a
                    // wide with no extra runs and a dot reaches count 2 with runs 2.
                    switch(result){
                    case BallStatistics.BallResult.Default: 
                    case BallStatistics.BallResult.Bye:
                    case BallStatistics.BallResult.LegBye:
                        ++count; runs += over[i].Ball[j].Runs; break;
                    case BallStatistics.BallResult.FourWides:
                    case BallStatistics.BallResult.FourNoBalls:
                        runs += 5; break;
                    case BallStatistics.BallResult.Wide:
                    case BallStatistics.BallResult.NoBall: 
                        runs += 1 + over[i].Ball[j].Runs; break;
                    case BallStatistics.BallResult.Dot: 
                        ++count; break;
                    case BallStatistics.BallResult.Wicket: 
                        ++count; runs += over[i].Ball[j].Runs; ++wickets; break;
                    }

                    // The cut is taken right after the ball that brings count to bs, so extras
                    // bowled after it are left out; with bs 0 the first ball is still included.
                    if(count >= bs){ retval[0] = runs; retval[1] = wickets; break; }
                }
                if(count >= bs) { retval[0] = runs; retval[1] = wickets; break;}
            }

            // Reached only when the completed overs held fewer legal balls than asked; if the
            // current over also falls short, retval stays {0, 0} rather than holding the partial
            // total.
            if(count < bs){
                for(k = 0; k < currentOver.Ball.Count; k++){
                    switch(currentOver.Ball[k].Result){
                    case BallStatistics.BallResult.Default: 
                    case BallStatistics.BallResult.Bye:
                    case BallStatistics.BallResult.LegBye:
                        ++count; runs += currentOver.Ball[k].Runs; break;
                    case BallStatistics.BallResult.FourWides:
                    case BallStatistics.BallResult.FourNoBalls:
                        runs += 5; break;
                    case BallStatistics.BallResult.Wide:
                    case BallStatistics.BallResult.NoBall: 
                        runs += 1 + currentOver.Ball[k].Runs; break;
                    case BallStatistics.BallResult.Dot: 
                        ++count; break;
                    case BallStatistics.BallResult.Wicket: 
                        ++count; runs += currentOver.Ball[k].Runs; ++wickets; break;
                    }

                    if(count >= bs){ retval[0] = runs; retval[1] = wickets; break; }
                }
            }

            return(retval);
        }

        public float GetAverageSpeed(string name){
            // Mean speed over every ball in the bowler's stored overs; the indexer throws
            // KeyNotFoundException for an unknown name, and a bowler with no balls gives 0.
            float speed = 0; int count = 0;

            for(int i = 0; i < bowler[name].Over.Count; i++){
                for(int j = 0; j < bowler[name].Over[i].Ball.Count; j++){
                    speed += bowler[name].Over[i].Ball[j].Speed;
                    count++;
                }
            }
            if(count > 0) return(speed/count);
            return(0);
        }

        public float GetSlowestBall(string name){
            // 200 is the starting value each ball is compared against; if no ball went below 199
            // the method reports 0, which also covers a bowler with no balls.
            float speed = 200;

            for(int i = 0; i < bowler[name].Over.Count; i++){
                for(int j = 0; j < bowler[name].Over[i].Ball.Count; j++){
                    if(bowler[name].Over[i].Ball[j].Speed < speed)
                        speed = bowler[name].Over[i].Ball[j].Speed;
                }
            }
            if(speed > 199) speed = 0;
            return(speed);
        }

        public float GetFastestBall(string name){
            // Starts at 0, so a bowler with no balls reports 0.
            float speed = 0;

            for(int i = 0; i < bowler[name].Over.Count; i++){
                for(int j = 0; j < bowler[name].Over[i].Ball.Count; j++){
                    if(bowler[name].Over[i].Ball[j].Speed > speed)
                        speed = bowler[name].Over[i].Ball[j].Speed;
                }
            }

            return(speed);
        }


        #region Craic Days

        /// <summary>
        /// Craic day regulation - interruption over stats
        /// </summary>
        public List<int> InterruptionOver{
            get{return(interruptionOver);}
            set{interruptionOver = value;}
        }

        /// <summary>
        /// Craic day regulation - interruption wickets stats
        /// </summary>
        public List<int> InterruptionWickets{
            get{return(interruptionWickets);}
            set{interruptionWickets = value;}
        }

        /// <summary>
        /// Craic day regulation - interruption time stats
        /// </summary>
        public List<int> InterruptionTime{
            get{return(interruptionTime);}
            set{interruptionTime = value;}
        }

        /// <summary>
        /// Craic day regulation - interruption left stats
        /// </summary>
        public List<int> InterruptionLeft{
            get{return(interruptionLeft);}
            set{interruptionLeft = value;}
        }

        #endregion

        /// <summary>
        /// Gets the number of wickets per 5 overs
        /// </summary>
        public List<int> WicketsPerPatch{
            get{return(wicketsPerPatch);}
        }

        /// <summary>
        /// Gets the runs per 5 overs
        /// </summary>
        public List<int> RunsPerPatch{
            get{return(runsPerPatch);}
        }

        /// <summary>
        /// Gets the list of fall of wickets stats
        /// </summary>
        public List<int> FallOfWicket{
            get{return(fow);}
        }

        /// <summary>
        /// Gets and sets the statistics of the current over
        /// </summary>
        public OverStatistics CurrentOver{
            get{return(currentOver);}
            set{
                currentOver = value;
                // Assigning an over with no balls also resets validBalls so the next ball is
                // numbered as the first of the over; a non-empty over leaves validBalls unchanged.
                if(currentOver.Ball.Count == 0){
                    validBalls = 0;
                }
            }
        }

        /// <summary>
        /// Save innings to file stream
        /// </summary>
        /// <param name="dat">The file stream to write the data to</param>
        public void Save(StreamWriter dat){
            // One value per line, consumed by Read in exactly this order; a field added here must
            // be added at the same point in Read, or every later line is misread. The replay path
            // comes first, as an empty line when unset.
            dat.WriteLine((ReplayFile == null || ReplayFile.Length == 0) ? "" : (ReplayFile));

            // Keeps a copy of the replay with a '.sv' suffix, replacing any older copy; Read
            // copies it back over the replay file when loading.
            if(ReplayFile != null && ReplayFile.Length > 0){
                if(File.Exists(ReplayFile + ".sv")) File.Delete(ReplayFile + ".sv");
                File.Copy(ReplayFile, ReplayFile + ".sv");
            }

            // Each ball model list is written as a count followed by one 'r;g;b' or 'x;y;z' line
            // per entry, or a single 0 when the list is null; these floats use the current
            // culture, which Read also uses to parse them.
            if(Ball.Instance.Model.baseColour != null){
                dat.WriteLine(Ball.Instance.Model.baseColour.Count);
                for(int i = 0; i < Ball.Instance.Model.baseColour.Count; i++){
                    Colour c = Ball.Instance.Model.baseColour[i];
                    dat.WriteLine(c.Red + ";" + c.Green + ";" + c.Blue);
                }
            }
            else dat.WriteLine(0);
            if(Ball.Instance.Model.Vertex != null){
                dat.WriteLine(Ball.Instance.Model.Vertex.Count);
                for(int i = 0; i < Ball.Instance.Model.Vertex.Count; i++){
                    Vector3D v = Ball.Instance.Model.Vertex[i];
                    dat.WriteLine(v.X + ";" + v.Y + ";" + v.Z);
                }
            }
            else dat.WriteLine(0);

            if(Ball.Instance.Model2.baseColour != null){
                dat.WriteLine(Ball.Instance.Model2.baseColour.Count);
                for(int i = 0; i < Ball.Instance.Model2.baseColour.Count; i++){
                    Colour c = Ball.Instance.Model2.baseColour[i];
                    dat.WriteLine(c.Red + ";" + c.Green + ";" + c.Blue);
                }
            }
            else dat.WriteLine(0);
            if(Ball.Instance.Model2.Vertex != null){
                dat.WriteLine(Ball.Instance.Model2.Vertex.Count);
                for(int i = 0; i < Ball.Instance.Model2.Vertex.Count; i++){
                    Vector3D v = Ball.Instance.Model2.Vertex[i];
                    dat.WriteLine(v.X + ";" + v.Y + ";" + v.Z);
                }
            }
            else dat.WriteLine(0);
        
            #region Save each stat
            // Booleans go out as 1 or 0; Read treats only '1' as true.
            dat.WriteLine(softness);
            dat.WriteLine((WasSimulated)?1:0);
            dat.WriteLine(cloneField);
            dat.WriteLine(bowlingPowerPlays);
            dat.WriteLine(battingPowerPlays);
            dat.WriteLine((simulated)?1:0);
            dat.WriteLine((autoBattingLineup)?1:0);
            dat.WriteLine((autoBowlingLineup)?1:0);
            dat.WriteLine((autoFielding)?1:0);
            dat.WriteLine((autoDecisions)?1:0);
            dat.WriteLine(battingAggression);
            dat.WriteLine(bowlingAggression);
            dat.WriteLine(fieldAggression);
            dat.WriteLine(runningAggression);
            dat.WriteLine((keepStrike)?1:0);
            dat.WriteLine((takeQuickSingle) ? 1 : 0);
            dat.WriteLine(bowlingLine);
            dat.WriteLine(bowlingLength);

            // Each per-player dictionary is a key count followed by alternating name and value
            // lines, in enumeration order; booleans among them are written as 1 or 0.
            dat.WriteLine((sFieldAggression != null) ? sFieldAggression.Keys.Count : 0);
            if(sFieldAggression != null){
                foreach(string s in sFieldAggression.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sFieldAggression[s]);
                }
            }

            dat.WriteLine((sBattingAggression != null) ? sBattingAggression.Keys.Count : 0);
            if(sBattingAggression != null){
                foreach(string s in sBattingAggression.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sBattingAggression[s]);
                }
            }

            dat.WriteLine((sRunningAggression != null) ? sRunningAggression.Keys.Count : 0);
            if(sRunningAggression != null){
                foreach(string s in sRunningAggression.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sRunningAggression[s]);
                }
            }

            dat.WriteLine((sKeepStrike != null) ? sKeepStrike.Keys.Count : 0);
            if(sKeepStrike != null){
                foreach(string s in sKeepStrike.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine((sKeepStrike[s]) ? 1 : 0);
                }
            }

            dat.WriteLine((sTakeQuickSingle != null) ? sTakeQuickSingle.Keys.Count : 0);
            if (sTakeQuickSingle != null) {
                foreach (string s in sTakeQuickSingle.Keys) {
                    dat.WriteLine(s);
                    dat.WriteLine((sTakeQuickSingle[s]) ? 1 : 0);
                }
            }

            dat.WriteLine((sBowlingAggression != null) ? sBowlingAggression.Keys.Count : 0);
            if(sBowlingAggression != null){
                foreach(string s in sBowlingAggression.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sBowlingAggression[s]);
                }
            }

            dat.WriteLine((sBowlingLine != null) ? sBowlingLine.Keys.Count : 0);
            if(sBowlingLine != null){
                foreach(string s in sBowlingLine.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sBowlingLine[s]);
                }
            }

            dat.WriteLine((sBowlingLength != null) ? sBowlingLength.Keys.Count : 0);
            if(sBowlingLength != null){
                foreach(string s in sBowlingLength.Keys){
                    dat.WriteLine(s);
                    dat.WriteLine(sBowlingLength[s]);
                }
            }

            dat.WriteLine(t1);
            dat.WriteLine(t2);

            // Lists are written as a count followed by one entry per line.
            dat.WriteLine(runsPerPatch.Count);
            for(int i = 0; i < runsPerPatch.Count; i++)
                dat.WriteLine(runsPerPatch[i]);
            
            dat.WriteLine(wicketsPerPatch.Count);
            for(int i = 0; i < wicketsPerPatch.Count; i++)
                dat.WriteLine(wicketsPerPatch[i]);
            

            // border2 (batting order) is written before border (bowling order), and Read follows
            // the same order.
            dat.WriteLine(border2.Count);
            for(int i = 0; i < border2.Count; i++)
                dat.WriteLine(border2[i]);

            dat.WriteLine(border.Count);
            for(int i = 0; i < border.Count; i++)
                dat.WriteLine(border[i]);
         
            dat.WriteLine(interruptionOver.Count);
            for(int i = 0; i < interruptionOver.Count; i++)
                dat.WriteLine(interruptionOver[i]);

            dat.WriteLine(interruptionWickets.Count);
            for(int i = 0; i < interruptionWickets.Count; i++)
                dat.WriteLine(interruptionWickets[i]);

            dat.WriteLine(interruptionTime.Count);
            for(int i = 0; i < interruptionTime.Count; i++)
                dat.WriteLine(interruptionTime[i]);

            dat.WriteLine(interruptionLeft.Count);
            for(int i = 0; i < interruptionLeft.Count; i++)
                dat.WriteLine(interruptionLeft[i]);

            dat.WriteLine(fow.Count);
            for(int i = 0; i < fow.Count; i++)
                dat.WriteLine(fow[i]);

            dat.WriteLine(worm.Count);
            for(int i = 0; i < worm.Count; i++)
                dat.WriteLine(worm[i]);

            dat.WriteLine(wormWicket.Count);
            for(int i = 0; i < wormWicket.Count; i++)
                dat.WriteLine(wormWicket[i]);

            dat.WriteLine(battingList.Count);
            for(int i = 0; i < battingList.Count; i++){
                dat.WriteLine(battingList[i]);
            }

            // Nested statistics objects write their own blocks through their Save methods, whose
            // layouts must match their Read methods.
            dat.WriteLine(over.Count);
             for(int i = 0; i < over.Count; i++)
                 over[i].Save(dat);

             dat.WriteLine(partnership.Count);
             for(int i = 0; i < partnership.Count; i++)
                 partnership[i].Save(dat);

             dat.WriteLine(batsman.Keys.Count);
             foreach(string s in batsman.Keys){
                 dat.WriteLine(s);
                 batsman[s].Save(dat);
             }

             dat.WriteLine(bowler.Keys.Count);
             foreach(string s in bowler.Keys){
                 dat.WriteLine(s);
                 bowler[s].Save(dat);
             }

            // The partnership and over in progress follow without a count line, since exactly one
            // of each is written.
            currentPartnership.Save(dat);
            
            currentOver.Save(dat);

            dat.WriteLine(runs);
            dat.WriteLine(wickets);
            dat.WriteLine(overs);
            dat.WriteLine(balls);
            dat.WriteLine(facing);
            dat.WriteLine(validBalls);
            dat.WriteLine(lastFacing);
            // Names may be empty after a dismissal and are then written as empty lines.
            dat.WriteLine(lastWicket);
            dat.WriteLine(batsman1);
            dat.WriteLine(batsman2);
            dat.WriteLine(bowler1);
            dat.WriteLine(lastBowler);
            // Written inverted: 0 when overEnd is true, 1 when false; Read maps 0 back to true.
            dat.WriteLine((overEnd)?0:1);

            // Each slog entry is its two integers joined by a comma.
            dat.WriteLine(slog.Count);
            for(int i = 0; i < slog.Count; i++)
                dat.WriteLine(slog[i][0] + "," + slog[i][1]);

            dat.WriteLine(lastBowled.Keys.Count);
            foreach(string s in lastBowled.Keys){
                dat.WriteLine(s);
                dat.WriteLine(lastBowled[s]);
            }

            // A placeholder is created when no ball has been bowled, so the block Read expects is
            // present.
            if(lastBall == null)
                lastBall = new BallStatistics();
            lastBall.Save(dat);

            // Field coordinates use InvariantCulture, so a decimal comma cannot clash with the ','
            // separator; only X and Y are written.
            dat.WriteLine(simpleField.Count);
            for(int i = 0; i < simpleField.Count; i++)
                dat.WriteLine(simpleField[i].X.ToString(CultureInfo.InvariantCulture) + "," + simpleField[i].Y.ToString(CultureInfo.InvariantCulture));

            dat.WriteLine(intermField.Keys.Count);
            foreach(string s in intermField.Keys){
                dat.WriteLine(s);
                dat.WriteLine(intermField[s].Count);
                for(int i = 0; i < intermField[s].Count; i++)
                    dat.WriteLine(intermField[s][i].X.ToString(CultureInfo.InvariantCulture) + "," + intermField[s][i].Y.ToString(CultureInfo.InvariantCulture));
            }

            // For each side the four counters are written together: referrals left, failed,
            // successful, then appeals.
            for(int i = 0; i < 2; i++){
                dat.WriteLine(referralsLeft[i]);
                dat.WriteLine(referralsFailed[i]);
                dat.WriteLine(referralsSuccessful[i]);
                dat.WriteLine(appeals[i]);
            }

            dat.WriteLine(commentary.Count);
            for(int i = 0; i < commentary.Count; i++)
                dat.WriteLine(commentary[i]);

            dat.WriteLine(notes.Count);
            for(int i = 0; i < notes.Count; i++)
                dat.WriteLine(notes[i]);
            #endregion
        }

        public void Serialize(StringBuilder dat){
            #region Save each stat
            
            // A shorter text form than Save: no replay path, ball models, manager settings,
            // interruption lists, field layouts, referrals, commentary or notes. Deserialize reads
            // these lines back in the same order.
            dat.AppendLine(bowlingPowerPlays.ToString());
            dat.AppendLine(battingPowerPlays.ToString());
            dat.AppendLine(t1);
            dat.AppendLine(t2);

            dat.AppendLine(runsPerPatch.Count.ToString());
            for(int i = 0; i < runsPerPatch.Count; i++)
                dat.AppendLine(runsPerPatch[i].ToString());

            dat.AppendLine(wicketsPerPatch.Count.ToString());
            for(int i = 0; i < wicketsPerPatch.Count; i++)
                dat.AppendLine(wicketsPerPatch[i].ToString());


            dat.AppendLine(border2.Count.ToString());
            for(int i = 0; i < border2.Count; i++)
                dat.AppendLine(border2[i]);

            dat.AppendLine(border.Count.ToString());
            for(int i = 0; i < border.Count; i++)
                dat.AppendLine(border[i]);


            dat.AppendLine(fow.Count.ToString());
            for(int i = 0; i < fow.Count; i++)
                dat.AppendLine(fow[i].ToString());

            dat.AppendLine(worm.Count.ToString());
            for(int i = 0; i < worm.Count; i++)
                dat.AppendLine(worm[i].ToString());

            dat.AppendLine(wormWicket.Count.ToString());
            for(int i = 0; i < wormWicket.Count; i++)
                dat.AppendLine(wormWicket[i].ToString());

            dat.AppendLine(battingList.Count.ToString());
            for(int i = 0; i < battingList.Count; i++){
                dat.AppendLine(battingList[i]);
            }

            dat.AppendLine(over.Count.ToString());
            for(int i = 0; i < over.Count; i++)
                over[i].Serialize(dat);


            dat.AppendLine(partnership.Count.ToString());
            for(int i = 0; i < partnership.Count; i++)
                partnership[i].Serialize(dat);


            dat.AppendLine(batsman.Keys.Count.ToString());
            foreach(string s in batsman.Keys){
                dat.AppendLine(s);
                batsman[s].Serialize(dat);
            }


            dat.AppendLine(bowler.Keys.Count.ToString());
            foreach(string s in bowler.Keys){
                dat.AppendLine(s);
                bowler[s].Serialize(dat);
            }

            currentPartnership.Serialize(dat);
            
            currentOver.Serialize(dat);

            dat.AppendLine(runs.ToString());
            dat.AppendLine(wickets.ToString());
            dat.AppendLine(overs.ToString());
            dat.AppendLine(balls.ToString());
            dat.AppendLine(facing.ToString());
            dat.AppendLine(validBalls.ToString());
            dat.AppendLine(lastFacing.ToString());
            dat.AppendLine(lastWicket);
            dat.AppendLine(batsman1);
            dat.AppendLine(batsman2);
            dat.AppendLine(bowler1);
            dat.AppendLine(lastBowler);
            // Same inverted encoding as Save: "0" when the over has ended.
            dat.AppendLine((overEnd)?"0":"1");
            dat.AppendLine(slog.Count.ToString());

            for(int i = 0; i < slog.Count; i++)
                dat.AppendLine(slog[i][0].ToString() + "," + slog[i][1].ToString());


            if(lastBall == null)
                lastBall = new BallStatistics();
            lastBall.Serialize(dat);
            #endregion
        }


        /// <summary>
        /// Read innings from file stream
        /// </summary>
        /// <param name="dat">The file stream to read from</param>
        public void Read(StreamReader dat){
            // Expects a freshly constructed instance: runsPerPatch, fow, worm, battingList, over,
            // partnership, batsman, bowler, slog and most per-player dictionaries are appended to
            // rather than replaced, and Dictionary.Add throws on a key already present.
            ReplayFile = dat.ReadLine();

            // Restores the replay from the '.sv' copy made by Save, replacing the current file;
            // file errors are printed to the console and loading carries on.
            if(ReplayFile != null && ReplayFile.Length > 0 && File.Exists(ReplayFile + ".sv")){
                try {
                    if(File.Exists(ReplayFile)) File.Delete(ReplayFile);
                    File.Copy(ReplayFile + ".sv", ReplayFile);
                }
                catch(Exception e){ 
                    Console.Write(e.Message);
                }
            }

            // A zero count leaves the existing model list as it is rather than clearing it.
            int count = int.Parse(dat.ReadLine());

            if(count > 0){
                // The list is filled with placeholders first so parsed entries can be assigned by
                // index.
                Ball.Instance.Model.baseColour = new List<Colour>();
                while(Ball.Instance.Model.baseColour.Count < count)
                    Ball.Instance.Model.baseColour.Add(new Colour());
                for(int i = 0; i < count; i++){
                    string s = dat.ReadLine();
                    string[] vals = s.Split(';');
                    Colour c = new Colour();
                    c.Red = float.Parse(vals[0]);
                    c.Green = float.Parse(vals[1]);
                    c.Blue = float.Parse(vals[2]);
                    Ball.Instance.Model.baseColour[i] = c;
                }
            }
            count = int.Parse(dat.ReadLine());
            if(count > 0){
                Ball.Instance.Model.Vertex = new List<Vector3D>();
                while(Ball.Instance.Model.Vertex.Count < count)
                    Ball.Instance.Model.Vertex.Add(new Vector3D());
                for(int i = 0; i < count; i++){
                    string s = dat.ReadLine();
                    string[] vals = s.Split(';');
                    Vector3D v = new Vector3D();
                    v.X = float.Parse(vals[0]);
                    v.Y = float.Parse(vals[1]);
                    v.Z = float.Parse(vals[2]);
                    Ball.Instance.Model.Vertex[i] = v;
                }
            }



            count = int.Parse(dat.ReadLine());

            if(count > 0){
                Ball.Instance.Model2.baseColour = new List<Colour>();
                while(Ball.Instance.Model2.baseColour.Count < count)
                    Ball.Instance.Model2.baseColour.Add(new Colour());
                for(int i = 0; i < count; i++){
                    string s = dat.ReadLine();
                    string[] vals = s.Split(';');
                    Colour c = new Colour();
                    c.Red = float.Parse(vals[0]);
                    c.Green = float.Parse(vals[1]);
                    c.Blue = float.Parse(vals[2]);
                    Ball.Instance.Model2.baseColour[i] = c;
                }
            }
            count = int.Parse(dat.ReadLine());
            if(count > 0){
                Ball.Instance.Model2.Vertex = new List<Vector3D>();
                while(Ball.Instance.Model2.Vertex.Count < count)
                    Ball.Instance.Model2.Vertex.Add(new Vector3D());
                for(int i = 0; i < count; i++){
                    string s = dat.ReadLine();
                    string[] vals = s.Split(';');
                    Vector3D v = new Vector3D();
                    v.X = float.Parse(vals[0]);
                    v.Y = float.Parse(vals[1]);
                    v.Z = float.Parse(vals[2]);
                    Ball.Instance.Model2.Vertex[i] = v;
                }
            }

        
            #region Read each stat
            // int.Parse and float.Parse throw on an empty or malformed line, which stops the load
            // part-way with earlier fields already replaced.
            softness = float.Parse(dat.ReadLine());
            WasSimulated = int.Parse(dat.ReadLine()) == 1;
            cloneField = int.Parse(dat.ReadLine());
            bowlingPowerPlays = int.Parse(dat.ReadLine());
            battingPowerPlays = int.Parse(dat.ReadLine());
            // These flags compare the raw line to "1", so any other text reads as false.
            simulated = (dat.ReadLine().CompareTo("1") == 0);
            autoBattingLineup = (dat.ReadLine().CompareTo("1") == 0);
            autoBowlingLineup = (dat.ReadLine().CompareTo("1") == 0);
            autoFielding = (dat.ReadLine().CompareTo("1") == 0);
            autoDecisions = (dat.ReadLine().CompareTo("1") == 0);
            battingAggression = int.Parse(dat.ReadLine());
            bowlingAggression = int.Parse(dat.ReadLine());
            fieldAggression = int.Parse(dat.ReadLine());
            runningAggression = int.Parse(dat.ReadLine());
            keepStrike = (dat.ReadLine().CompareTo("1") == 0);
            takeQuickSingle = (dat.ReadLine().CompareTo("1") == 0);
            bowlingLine = int.Parse(dat.ReadLine());
            bowlingLength = int.Parse(dat.ReadLine());


            // Only the field and batting aggression dictionaries are recreated here; the later
            // ones are added to in place.
            count = int.Parse(dat.ReadLine());
            sFieldAggression = new Dictionary<string, int>();
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sFieldAggression.Add(s, j);
            }

            count = int.Parse(dat.ReadLine());
            sBattingAggression = new Dictionary<string, int>();
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sBattingAggression.Add(s, j);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sRunningAggression.Add(s, j);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                bool b = (dat.ReadLine().CompareTo("1") == 0);
                sKeepStrike.Add(s, b);
            }

            count = int.Parse(dat.ReadLine());
            for (int i = 0; i < count; i++) {
                string s = dat.ReadLine();
                bool b = (dat.ReadLine().CompareTo("1") == 0);
                sTakeQuickSingle.Add(s, b);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sBowlingAggression.Add(s, j);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sBowlingLine.Add(s, j);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                sBowlingLength.Add(s, j);
            }

            t1 = dat.ReadLine();
            t2 = dat.ReadLine();

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                runsPerPatch.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                wicketsPerPatch.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            border2 = new List<string>();
            for(int i = 0; i < count; i++)
                border2.Add(dat.ReadLine());

            count = int.Parse(dat.ReadLine());
            border = new List<string>();
            for(int i = 0; i < count; i++)
                border.Add(dat.ReadLine());

            count = int.Parse(dat.ReadLine());
            interruptionOver = new List<int>();
            for(int i = 0; i < count; i++)
                interruptionOver.Add(int.Parse(dat.ReadLine()));
            
            count = int.Parse(dat.ReadLine());
            interruptionWickets = new List<int>();
            for(int i = 0; i < count; i++)
                interruptionWickets.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            interruptionTime = new List<int>();
            for(int i = 0; i < count; i++)
                interruptionTime.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            interruptionLeft = new List<int>();
            for(int i = 0; i < count; i++)
                interruptionLeft.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                fow.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                worm.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                wormWicket.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string name = dat.ReadLine();
                battingList.Add(name);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                OverStatistics os = new OverStatistics();
                os.Read(dat);
                over.Add(os);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                PartnershipStatistics p = new PartnershipStatistics();
                p.Read(dat);
                partnership.Add(p);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                BatsmanStatistics b = new BatsmanStatistics();
                b.Read(dat);
                batsman.Add(s, b);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                BowlerStatistics b = new BowlerStatistics();
                b.Read(dat);
                bowler.Add(s, b);
            }

            currentPartnership.Read(dat);
            
            currentOver.Read(dat);

            runs = int.Parse(dat.ReadLine());
            wickets = int.Parse(dat.ReadLine());
            overs = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());
            facing = int.Parse(dat.ReadLine());
            validBalls = int.Parse(dat.ReadLine());
            lastFacing = int.Parse(dat.ReadLine());
            lastWicket = dat.ReadLine();
            batsman1 = dat.ReadLine();
            batsman2 = dat.ReadLine();
            bowler1 = dat.ReadLine();
            lastBowler = dat.ReadLine();
            // Inverse of Save's encoding: a stored 0 means the over had ended.
            overEnd = (int.Parse(dat.ReadLine()) == 0);

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                string[] parts = s.Split(',');
                // Lines without a comma are skipped, so a malformed slog entry is dropped instead
                // of throwing.
                if(parts.Length > 1)
                    slog.Add(new int[]{int.Parse(parts[0]), int.Parse(parts[1])});
            }

            count = int.Parse(dat.ReadLine());
            // Recreated, so loaded entries replace whatever was recorded before.
            lastBowled = new Dictionary<string, int>();
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                int j = int.Parse(dat.ReadLine());
                lastBowled.Add(s, j);
            }

            // Always a new object, filled from the block Save wrote, placeholder or not.
            lastBall = new BallStatistics();
            lastBall.Read(dat);

            count = int.Parse(dat.ReadLine());
            if(GameInstance.VERBOSE) GameInstance.NOPLn(count);
            simpleField = new List<Vector3D>();
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                string[] parts = s.Split(',');
                // Only X and Y are stored; Z is fixed at 0.
                Vector3D v = new Vector3D(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), 0);
                
                simpleField.Add(v);
            }

            intermField = new Dictionary<string, List<Vector3D>>();
            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                intermField.Add(s, new List<Vector3D>());
                int count2 = int.Parse(dat.ReadLine());
                for(int j = 0; j < count2; j++){
                    string ss = dat.ReadLine();
                    string[] parts = ss.Split(',');
                    Vector3D v = new Vector3D(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), 0);
                    intermField[s].Add(v);
                }
            }
            // Reallocated and filled per side in the interleaved order Save used.
            referralsFailed = new int[2];
            referralsLeft = new int[2];
            referralsSuccessful = new int[2];
            appeals = new int[2];
            for(int i = 0; i < 2; i++){
                referralsLeft[i] = int.Parse(dat.ReadLine());
                referralsFailed[i] = int.Parse(dat.ReadLine());
                referralsSuccessful[i] = int.Parse(dat.ReadLine());
                appeals[i] = int.Parse(dat.ReadLine());
            }

            count = int.Parse(dat.ReadLine());
            commentary = new List<string>();
            for(int i = 0; i < count; i++)
                commentary.Add(dat.ReadLine());

            count = int.Parse(dat.ReadLine());
            notes = new List<string>();
            for(int i = 0; i < count; i++)
                notes.Add(dat.ReadLine());
            #endregion


  
        }

        public void Deserialize(StringReader dat){          
            #region Read each stat
            
            // Mirror of Serialize; it starts with the powerplay counts because Serialize writes
            // nothing before them.
            bowlingPowerPlays = int.Parse(dat.ReadLine());
            battingPowerPlays = int.Parse(dat.ReadLine());
            t1 = dat.ReadLine();
            t2 = dat.ReadLine();

            int count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                runsPerPatch.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                wicketsPerPatch.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            border2 = new List<string>();
            for(int i = 0; i < count; i++)
                border2.Add(dat.ReadLine());

            count = int.Parse(dat.ReadLine());
            border = new List<string>();
            for(int i = 0; i < count; i++)
                border.Add(dat.ReadLine());

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                fow.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                worm.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++)
                wormWicket.Add(int.Parse(dat.ReadLine()));

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string name = dat.ReadLine();
                battingList.Add(name);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                OverStatistics os = new OverStatistics();
                os.Deserialize(dat);
                over.Add(os);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                PartnershipStatistics p = new PartnershipStatistics();
                p.Deserialize(dat);
                partnership.Add(p);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                BatsmanStatistics b = new BatsmanStatistics();
                b.Deserialize(dat);
                batsman.Add(s, b);
            }

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                BowlerStatistics b = new BowlerStatistics();
                b.Deserialize(dat);
                bowler.Add(s, b);
            }

            currentPartnership.Deserialize(dat);
            
            currentOver.Deserialize(dat);

            runs = int.Parse(dat.ReadLine());
            wickets = int.Parse(dat.ReadLine());
            overs = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());
            facing = int.Parse(dat.ReadLine());
            validBalls = int.Parse(dat.ReadLine());
            lastFacing = int.Parse(dat.ReadLine());
            lastWicket = dat.ReadLine();
            batsman1 = dat.ReadLine();
            batsman2 = dat.ReadLine();
            bowler1 = dat.ReadLine();
            lastBowler = dat.ReadLine();

            count = int.Parse(dat.ReadLine());
            overEnd = (count == 0);

            count = int.Parse(dat.ReadLine());
            for(int i = 0; i < count; i++){
                string s = dat.ReadLine();
                string[] parts = s.Split(',');
                // Unlike Read, every slog line here must contain a comma and two integers, or the
                // parse throws.
                slog.Add(new int[]{int.Parse(parts[0]), int.Parse(parts[1])});
            }

            lastBall = new BallStatistics();
            lastBall.Deserialize(dat);
            #endregion


  
        }

        /// <summary>
        /// Gets the current appeals ratio
        /// </summary>
        /// <returns>The current appeals rate</returns>
        public float GetAppealsRatio() {
            // Returns 0 before any completed over. Otherwise the appeals of the side chosen by
            // over.Count % 2 are divided by all balls in completed overs: 3 appeals over 60 balls
            // gives 0.05.
            if(Balls <= 0) return 0;

            return (float)appeals[over.Count % 2] / (float)Balls;
        }

        /// <summary>
        /// Determines whether a batting edge occurs or not
        /// </summary>
        /// <param name="power">The bowler's attribute</param>
        /// <param name="power2">The batsman's attribute</param>
        /// <param name="ratio">A ratio that determines the difficulty of succeeding</param>
        /// <param name="type">The edge type; 3 averages five rolls, any other value uses a single roll</param>
        /// <returns>A ratio that the ball is caught (indicates a minima where lower is more likely)</returns>
        public float EdgeRoll(float power, float power2, float ratio, int type) {
            float result = 0;
            // Type 3 averages five uniform rolls, which pulls the result toward 0.5 and makes
            // extreme values rarer.
            int count = (type == 3) ? 5 : 1;

            for(int i = 0; i < count; i++){
                double random = r.NextDouble();
                result += (float)random;
            }
            result /= count;

            // The batsman-minus-bowler difference is clamped to ±0.5 and added to ratio, and the
            // exponent never drops below 0.1. As the roll is below 1, a larger exponent gives a
            // smaller result: roll 0.5, ratio 1 and difference 0.2 give 0.5^1.2 ≈ 0.435.
            float diff1 = power2 - power;
            if(diff1 > 0.5f) diff1 = 0.5f;
            if(diff1 < -0.5f) diff1 = -0.5f;

            return (float)(System.Math.Pow(result, System.Math.Max(0.1f, ratio + diff1)));            
        }

        /// <summary>
        /// Determines whether a batting edge occurs or not
        /// </summary>
        /// <param name="power">The bowler's attribute</param>
        /// <param name="power2">The batsman's attribute</param>
        /// <param name="ratio">A ratio that determines the difficulty of succeeding</param>
        /// <returns>A ratio that the ball is caught (indicates a minima where lower is more likely)</returns>
        public float LateEdgeRoll(float power, float power2, float ratio) {
            float result = (float)r.NextDouble();

            // Clamped to ±0.25 here. The exponent 1 - diff - ratio has no floor: at 0 the result
            // is 1 for any positive roll, and a negative exponent gives values above 1. Example:
            // roll 0.64, diff 0.1 and ratio 0.4 give 0.64^0.5 = 0.8.
            float diff1 = power2 - power;

            if(diff1 > 0.25f) diff1 = 0.25f;
            if(diff1 < -0.25f) diff1 = -0.25f;

            return (float)System.Math.Pow(result, 1 - diff1 - ratio);
        }

        /// <summary>
        /// Determines whether a batting edge occurs or not
        /// </summary>
        /// <param name="power">The exponent applied to the roll</param>
        /// <returns>A ratio that the ball is caught (indicates a minima where lower is more likely)</returns>
        public float EdgeRoll2(float power) {
            // A single roll raised to power; powers above 1 push results toward 0, so 0.25 with
            // power 2 gives 0.0625.
            double result = r.NextDouble();

            return (float)System.Math.Pow(result, power);
        }

        /// <summary>
        /// Back up the current data
        /// </summary>
        public void Backup(){
            // Copies the name-to-object mappings into new dictionaries. The statistics objects
            // themselves are shared, so later changes made through Batsman or Bowler to an
            // existing entry also show in the backup; only added or removed entries are kept
            // apart.
            PrevBowlerStats = new Dictionary<string, BowlerStatistics>();
            PrevBatsmanStats = new Dictionary<string, BatsmanStatistics>();
            foreach(string s in Bowler.Keys)
                PrevBowlerStats.Add(s, Bowler[s]);
            foreach(string s in Batsman.Keys)
                PrevBatsmanStats.Add(s, Batsman[s]);
        }

        /// <summary>
        /// Restore the backed up data
        /// </summary>
        public void Restore(){
            // Puts the backup dictionaries themselves in place, so afterwards Batsman and
            // PrevBatsmanStats are the same dictionary object, as are Bowler and PrevBowlerStats.
            Batsman = PrevBatsmanStats;
            Bowler = PrevBowlerStats;
        }
        #region Constructor
        /// <summary>
        /// Basic Constructor
        /// </summary>
        public InningStatistics(){
            // Per-instance generator seeded from clock ticks truncated to int.
            r = new MersenneTwister((int)DateTime.Now.Ticks);
            referralsFailed = new int[2];
            referralsLeft = new int[2];
            referralsSuccessful = new int[2];
            appeals = new int[2];

            overEnd = false;

            worm = new List<int>();
            wormWicket = new List<int>();
            manhattan = new List<int>();
            battingList = new List<string>();
            over = new List<OverStatistics>();
            partnership = new List<PartnershipStatistics>();
            simpleField = new List<Vector3D>();
            intermField = new Dictionary<string, List<Vector3D>>();
            batsman = new Dictionary<string, BatsmanStatistics>();
            bowler = new Dictionary<string, BowlerStatistics>();
            PrevBowlerStats = new Dictionary<string,BowlerStatistics>();
            PrevBatsmanStats = new Dictionary<string,BatsmanStatistics>();
            currentOver = new OverStatistics();
            currentPartnership = new PartnershipStatistics();

            lastBowled = new Dictionary<string, int>();

            runsPerPatch = new List<int>();
            wicketsPerPatch = new List<int>();
            slog = new List<int[]>();
            fow = new List<int>();
            
            batsman1 = "";
            batsman2 = "";
            bowler1 = "";
            lastBowler = "";

            validBalls = 0;
            facing = 0;

            interruptionOver = new List<int>();
            interruptionWickets = new List<int>();
            interruptionTime = new List<int>();
            interruptionLeft = new List<int>();

            border = new List<string>();
            border2 = new List<string>();

            // Team names are read from TeamManager here, so the batting and bowling teams for this
            // innings must already be set when the instance is created.
            t1 = TeamManager.Instance.BattingTeam;
            t2 = TeamManager.Instance.BowlingTeam;

            // Overrides the field initialisers, which set these two flags to true.
            autoBattingLineup = false;
            autoBowlingLineup = false;

            commentary = new List<string>();
            notes = new List<string>();
        }

        /// <summary>
        /// Gets or sets the name of the first team on the innings
        /// </summary>
        public string Team1{
            get{return(t1);}
            set{t1 = value;}
        }

        /// <summary>
        /// Gets or sets the name of the second team on the innings
        /// </summary>
        public string Team2{
            get{return(t2);}
            set{t2 = value;}
        }

        /// <summary>
        /// Gets or sets the batting order
        /// </summary>
        public List<string> BattingOrder{
            // BattingOrder is stored in border2, and BowlingOrder below in border.
            get{return(border2);}
            set{border2 = value;}
        }

        /// <summary>
        /// Gets or sets the bowling order
        /// </summary>
        public List<string> BowlingOrder{
            get{return(border);}
            set{border = value;}
        }

        /// <summary>
        /// Reset the innings stuff
        /// </summary>
        public void Fix(){
            // For each batting-team player who already has an entry, adds a zero for every field
            // position to RunsScored. Dictionary.Add throws if a position is already present, so
            // this suits entries whose RunsScored is still empty.
            validBalls = 0;
            facing = 0;
            
            BatsmanStatistics s;

            foreach(string item in TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players){
                if(batsman.ContainsKey(item)){
                    s = batsman[item];

                    foreach(string j in FieldSettingManager.Instance.Position.Keys){
                        s.RunsScored.Add(j, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Prepare the innings
        /// </summary>
        public void Start(){
            // Creates an entry, with RunsScored zeroed for every field position, for each
            // batting-team player who has none, and an empty entry for each bowling-team player;
            // existing entries are kept as they are. AddBall relies on these entries.
            validBalls = 0;
            facing = 0;

            BatsmanStatistics s;

            foreach(string item in TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players){
                s = new BatsmanStatistics();
                foreach(string j in FieldSettingManager.Instance.Position.Keys){
                    s.RunsScored.Add(j, 0);
                }
                if(!batsman.ContainsKey(item)){
                    batsman.Add(item, s);
                }
            }

            BowlerStatistics p;

            foreach(string item in TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players){
                p = new BowlerStatistics();
                if(!bowler.ContainsKey(item))
                    bowler.Add(item, p);
            }
        }

        #endregion

        #region Data Access
        /// <summary>
        /// Gets or set whether the over ended normally
        /// </summary>
        public bool OverEnd {
            get { return (overEnd); }
            set { overEnd = value; }
        }

        /// <summary>
        /// Gets the list of wickets per ball
        /// </summary>
        public List<int> WormWicket {
            get { return (wormWicket); }
            set { wormWicket = value; }
        }

        /// <summary>
        /// Gets the list of wickets per over (not including the current over)
        /// </summary>
        public List<int> Manhattan {
            get { return (manhattan); }
            set { manhattan = value; }
        }

        /// <summary>
        /// Gets the list of runs per ball
        /// </summary>
        public List<int> Worm {
            get { return (worm); }
            set { worm = value; }
        }


        /// <summary>
        /// Gets or sets the list of batting order
        /// </summary>
        public List<string> BattingList{
            get{return(battingList);}
            set{battingList = value;}
        }

        /// <summary>
        /// Gets or sets the list of overs
        /// </summary>
        public List<OverStatistics> Over{
            get{return(over);}
            set{over = value;}
        }
        
        /// <summary>
        /// Gets or sets the partnerships
        /// </summary>
        public List<PartnershipStatistics> Partnership{
            get{return(partnership);}
            set{partnership = value;}
        }

        /// <summary>
        /// Gets or sets the batting scores
        /// </summary>
        public Dictionary<string, BatsmanStatistics> Batsman{
            get{return(batsman);}
            set{batsman = value;}
        }

        /// <summary>
        /// Gets or sets the bowling scores
        /// </summary>
        public Dictionary<string, BowlerStatistics> Bowler{
            get{return(bowler);}
            set{bowler = value;}
        }

        /// <summary>
        /// Gets or sets the name of the first batsman at the crease
        /// </summary>
        public string Batter1{
            get{return(batsman1);}
            set{batsman1 = value;}
        }

        /// <summary>
        /// Gets or sets the name of the second batsman at the crease
        /// </summary>
        public string Batter2{
            get{return(batsman2);}
            set{batsman2 = value;}
        }

        /// <summary>
        /// Gets or sets the previous bowler
        /// </summary>
        public string LastBowler{
            get{return(lastBowler);}
            set{lastBowler = value;}
        }

        /// <summary>
        /// Gets or sets the current bowler
        /// </summary>
        public string Bowler1{
            get{return(bowler1);}
            set{bowler1 = value;}
        }

        /// <summary>
        /// Gets or sets the number of runs scored
        /// </summary>
        public int Runs{
            get{return(runs);}
            set{runs = value;}
        }

        /// <summary>
        /// Gets or sets the number of wickets taken
        /// </summary>
        public int Wickets{
            get{return(wickets);}
            set{wickets = value;}
        }

        /// <summary>
        /// Gets or sets whether the current batsman shall be facing
        /// </summary>
        public int Facing{
            get{return(facing);}
            set{facing = value;}
        }

        /// <summary>
        /// Gets or sets the current partnership
        /// </summary>
        public PartnershipStatistics CurrentPartnership{
            get{return(currentPartnership);}
            set{currentPartnership = value;}
        }

        /// <summary>
        /// Gets the number of dot balls
        /// </summary>
        public int Dots{
            get{
                // A net figure rather than a plain count: each dot, wide, no-ball, five-run extra
                // or wicket adds 1; each Default, Bye or LegBye ball subtracts 1, and one more
                // when it brought over 3 runs. Example: dot, dot, four, wide gives 1 + 1 - 2 + 1 =
                // 1. Only completed overs are read.
                int count = 0;
                for(int i = 0; i < over.Count; i++){
                    for(int j = 0; j < over[i].Ball.Count; j++){
                        switch(over[i].Ball[j].Result){
                        case BallStatistics.BallResult.Default:
                        case BallStatistics.BallResult.Bye:
                        case BallStatistics.BallResult.LegBye:
                            count--;
                            if(over[i].Ball[j].Runs > 3) count--;
                            break;
                        case BallStatistics.BallResult.Dot:
                        case BallStatistics.BallResult.Wide:
                        case BallStatistics.BallResult.FourWides:
                        case BallStatistics.BallResult.NoBall:
                        case BallStatistics.BallResult.FourNoBalls:
                        case BallStatistics.BallResult.Wicket:
                            count++; break;
                        }
                    }
                }

                return(count);
            }
        }

        /// <summary>
        /// Gets the number of wides
        /// </summary>
        public int Wides{
            get{
                // Counts wide runs rather than wide balls: 1 per Wide and 5 per FourWides; runs
                // stored on a Wide ball are not added.
                int count = 0;
                for(int i = 0; i < over.Count; i++){
                    for(int j = 0; j < over[i].Ball.Count; j++){
                        switch(over[i].Ball[j].Result){
                        case BallStatistics.BallResult.Wide:
                            count++; break;
                        case BallStatistics.BallResult.FourWides: 
                            count += 5; break;
                        }
                    }
                }

                return(count);
            }
        }

        /// <summary>
        /// Gets the number of noballs
        /// </summary>
        public int NoBalls{
            get{
                // Counts no-ball runs: 1 per NoBall and 5 per FourNoBalls; runs scored off a
                // no-ball are not added.
                int count = 0;

                for(int i = 0; i < over.Count; i++){
                    for(int j = 0; j < over[i].Ball.Count; j++){
                        switch(over[i].Ball[j].Result){
                        case BallStatistics.BallResult.NoBall:
                            count++; break;
                        case BallStatistics.BallResult.FourNoBalls:
                            count += 5; break;
                        }
                    }
                }

                return(count);
            }
        }

        /// <summary>
        /// Gets the number of leg byes
        /// </summary>
        public int LegByes{
            get{
                // Sums the Runs of LegBye balls in completed overs only.
                int count = 0;

                for(int i = 0; i < over.Count; i++){
                    for (int j = 0; j < over[i].Ball.Count; j++) {
                        BallStatistics.BallResult result = over[i].Ball[j].Result;
                        if(result == BallStatistics.BallResult.LegBye){
                            count += over[i].Ball[j].Runs;
                        }
                    }
                }

                return(count);
            }
        }

        /// <summary>
        /// Gets the total number of byes
        /// </summary>
        public int Byes{
            get{
                // Sums the Runs of Bye balls in completed overs only.
                int count = 0;

                for(int i = 0; i < over.Count; i++){
                    for(int j = 0; j < over[i].Ball.Count; j++){
                        BallStatistics.BallResult result = over[i].Ball[j].Result;
                        if(result == BallStatistics.BallResult.Bye){
                            count += over[i].Ball[j].Runs;
                        }
                    }
                }

                return(count);
            }
        }

        /// <summary>
        /// Gets the extra runs
        /// </summary>
        public int Extras{
            get{
                // Penalties plus byes and leg byes: a wide, a FourNoBalls and a 2-bye ball give 1
                // + 5 + 2 = 8. Runs scored off a wide or no-ball are not added.
                int count = 0;

                for(int i = 0; i < over.Count; i++){
                    for(int j = 0; j < over[i].Ball.Count; j++){
                        switch(over[i].Ball[j].Result){
                        case BallStatistics.BallResult.Wide:
                            count++;
                            break;
                        case BallStatistics.BallResult.FourWides:
                        case BallStatistics.BallResult.FourNoBalls:
                            count += 5;
                            break;
                        case BallStatistics.BallResult.NoBall:
                            count++;
                            break;
                        case BallStatistics.BallResult.Bye:
                        case BallStatistics.BallResult.LegBye:
                            count += over[i].Ball[j].Runs;
                            break;
                            
                        }

                        // A ball flagged IsNoBall but stored with another result adds the 1-run
                        // penalty; balls already counted as NoBall or FourNoBalls are excluded so
                        // it is not counted twice.
                        if(over[i].Ball[j].IsNoBall && over[i].Ball[j].Result != BallStatistics.BallResult.NoBall &&
                            over[i].Ball[j].Result != BallStatistics.BallResult.FourNoBalls
                            )
                                count++;
                    }
                }

                return(count);
            }
        }
        #endregion

        public float Diff2(float a1, float a2){
            // Angular distance in degrees folded into 0 to 180: 350 and 10 give a raw 340, which
            // becomes -20 and then 20.
            float diff = Math.Abs(a1-a2);
            while(diff < -180) diff += 360;
            while(diff > 180) diff -= 360;
            return(Math.Abs(diff));
        }

        public string FindPosition(float direction, float magnitude){
            // Returns the field position name nearest the given bearing (degrees) and distance (a
            // fraction of the boundary radii), or an empty string when no positions exist. Both
            // points are placed around the pitch centre using separate width and height radii;
            // only the target point is mirrored for a left-handed active batsman, not the listed
            // positions.
            string position = "";
            float min = float.MaxValue;

            float ex = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusW;
            if(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Left){
                ex = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - (float)Math.Cos(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusW;
            }
            float ey = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusH;
                
            foreach(string s in FieldSettingManager.Instance.Position.Keys){
                float a = FieldSettingManager.Instance.Position[s][0];
                float b = FieldSettingManager.Instance.Position[s][1];
                float x = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + (float)Math.Cos(a / 180 * Math.PI) * b * Field.Instance.BoundaryRadiusW;
                float y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 + (float)Math.Sin(a / 180 * Math.PI) * b * Field.Instance.BoundaryRadiusH;

                float dist = (float)Math.Sqrt((x - ex) * (x - ex) + (y - ey) * (y - ey));

                if(dist < min){
                    min = dist;
                    position = s;
                }
            }
            return(position);
        }

        public void CopyArcs(string bat){
            // An empty name returns at once; otherwise bat needs an entry with a non-null
            // RunsScored, and each batsman compared needs a PlayerDescriptionManager entry, or an
            // indexer throws.
            if(bat.Length == 0) return;

            int count = 0;
            // Seeds bat's scoring arcs from every other batsman of the same batting hand, adding
            // each position's value capped at 4. Example: two such batsmen holding 7 and 0.5 at a
            // position add 4 + 0.5 = 4.5.
            foreach(string s in batsman.Keys){
                if(bat.CompareTo(s) != 0 && batsman[s].RunsScored != null && PlayerDescriptionManager.Instance.List[s].BattingHand == PlayerDescriptionManager.Instance.List[bat].BattingHand){
                    count++;
                    foreach(string item in batsman[s].RunsScored.Keys){
                        if(!batsman[bat].RunsScored.ContainsKey(item)){
                            batsman[bat].RunsScored.Add(item, System.Math.Min(4, batsman[s].RunsScored[item]));
                        }
                        else {
                            batsman[bat].RunsScored[item] += System.Math.Min(4, batsman[s].RunsScored[item]);
                        }
                    }
                }
            }

            // If anyone contributed, positions strictly between 0 and 1 are raised to 1 so small
            // arcs are not lost; zeros stay zero. Keys are copied into a list first so values are
            // not reassigned while the key collection is being enumerated.
            if(count > 0){
                List<string> keys = new List<string>();
                foreach(string s in batsman[bat].RunsScored.Keys){
                    keys.Add(s);
                }

                for(int i = 0; i < keys.Count; i++){
                    float val = batsman[bat].RunsScored[keys[i]];
                    if(batsman[bat].RunsScored[keys[i]] < 1 && val > 0){
                        batsman[bat].RunsScored[keys[i]] = 1.0f;
                    }
                }
            }
        }

        public string Summary(int max){
            string retval = "";

            // Formats the legal balls of completed overs plus the over in progress as overs.balls,
            // optionally capped at max balls (-1 means no cap). Example: 27 balls gives "4.3", 24
            // gives "4", and max 20 turns 27 into "3.2".
            int vb = 0;
            for(int i = 0; i < over.Count; i++){
                vb += over[i].ValidBalls;
            }

            if(currentOver != null && currentOver.ValidBalls > 0)
                vb += currentOver.ValidBalls;

            if(max != -1)
                vb = System.Math.Min(max, vb);

            int o = vb / 6;
            vb = vb % 6;

            retval = o + "";
            if(vb > 0) retval += "." + vb;

            return(retval);
        }

        /// <summary>
        /// Records one scoring event for bat: wagon-wheel octant, runs breakdown, shot path, and
        /// the RunsScored weights per field position that describe where this batsman scores.
        /// Weights are spread over positions near the one closest to where the ball finished, and
        /// copied to a same-handed non-striker. mode selects scaling by game type and overs is the
        /// completed-over count.
        /// </summary>
        private void UpdateArcs(string bat, int runs, float atrophy, int mode, int overs, float runrate){
            // non is the other name at the crease; whenever bat is not batsman1, non is batsman1.
            string non = (bat.CompareTo(batsman1) == 0) ? batsman2 : batsman1;

            float direction = Ball.Instance.Direction;
            float magnitude = Ball.Instance.Distance;

            // Dots and singles are treated as half-radius shots for the spread below, whatever
            // distance the ball actually travelled.
            if(runs < 2) magnitude = 0.5f;

            // Octant of the bearing: 100 degrees gives 100 / 360 * 8 = 2.2, so octant 2. A Wheel
            // slot holding -1 is left alone.
            int quadrant = (int)(direction / 360 * 8) % 8;

            // A Breakdown key is created for every runs value, but only scoring balls are counted
            // here; AddBall counts zero-run balls itself.
            if(!batsman[bat].Breakdown.ContainsKey(runs))
                batsman[bat].Breakdown.Add(runs, 0);

            if(batsman[bat].Wheel[quadrant] != -1)
                batsman[bat].Wheel[quadrant] += runs;

            if(runs > 0){
                batsman[bat].Breakdown[runs]++;
            }
            if(GameInstance.VERBOSE) GameInstance.NOPLn(runs + " : " + batsman[bat].Breakdown[runs]);

            if(runs > 0){
                if(!batsman[bat].ScoringShots.ContainsKey(runs))
                    batsman[bat].ScoringShots.Add(runs, new List<List<Vector3D>>());

                batsman[bat].ScoringShots[runs].Add(Ball.Instance.Path);
            }

            // awm marks a grounded shot worth under four that went beyond half the radius; its
            // distance is clipped to 0.5, and positions between 0.25 and the unclipped distance
            // kept in distl get extra weight later.
            bool rhb = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Right;
            bool awm = false;
            float distl = magnitude;

            if(runs < 4 && !Ball.Instance.InAir && magnitude > 0.5f){
                magnitude = System.Math.Min(magnitude, 0.5f);
                awm = true;
            }

            // Estimated finishing point from bearing and distance, mirrored in X for a
            // left-hander; replaced below by the last point of the ball's path when one exists.
            float fx = Pitch.Instance.Position.X;
            float fy = Pitch.Instance.Position.Y + (float)Math.Sin(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusH;
            if(rhb){
                fx += (float)Math.Cos(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusW;
            }
            else {
                fx -= (float)Math.Cos(direction / 180 * Math.PI) * magnitude * Field.Instance.BoundaryRadiusW;
            }

            Vector3D v = Pitch.Instance.Position.Copy();
            v.X += PitchDescription.PITCH_WIDTH / 2;
            v.Y += PitchDescription.PITCH_LENGTH / 2;

            if(Ball.Instance.Path != null && Ball.Instance.Path.Count > 0){
                fx = Ball.Instance.Path[Ball.Instance.Path.Count - 1].X;
                fy = Ball.Instance.Path[Ball.Instance.Path.Count - 1].Y;

                // The path end is mirrored about the pitch centre for a left-hander, so both hands
                // share one layout of RunsScored positions.
                if(!rhb){
                    float r = (fx - v.X) / Field.Instance.BoundaryRadiusW;
                    fx = v.X - r * Field.Instance.BoundaryRadiusW;
                }
            }

            // From here coordinates are in units of the boundary radii.
            fx /= Field.Instance.BoundaryRadiusW;
            fy /= Field.Instance.BoundaryRadiusH;

            List<string> keys = new List<string>();
            
            foreach(string s in batsman[bat].RunsScored.Keys)
                keys.Add(s);

            // Applies only for 0 < atrophy < 1 on a scoring ball, decaying every weight by 10%
            // with a floor: weights above 1 never end below 2, others may fall toward 0. Examples:
            // 10 becomes 9, 2.1 becomes 2, 1.5 becomes 2, 0.5 becomes 0.45.
            if(atrophy < 1 && atrophy > 0 && runs > 0){
                for(int i = 0; i < keys.Count; i++){
                    float val = 0;

                    if(batsman[bat].RunsScored[keys[i]] > 1)
                        val = 2;

                    batsman[bat].RunsScored[keys[i]] = System.Math.Max(val, batsman[bat].RunsScored[keys[i]] * 0.9f);
                }
            }

            // The run rate is damped early so n and t stay near 1: in modes 0 and 1 after 3 overs
            // a rate of 8 becomes 8 * 0.125 * 3/6 = 0.5, giving n = max(1, 0.0625) * min(1, 1) =
            // 1. With no overs bowled modes 0 to 2 divide the rate by 4 and mode 3 uses 1; other
            // modes keep n and t at 1.
            float n = 1;
            if(mode == 0 || mode == 1){
                runrate = (overs < 6) ? (overs > 0) ? runrate * (0.125f * overs / 6f) : runrate / 4f : runrate;
            }
            else if(mode == 2){
                runrate = (overs < 10) ? (overs > 0) ? runrate * (0.1f * overs / 10f) : runrate / 4 : runrate;
            }
            else if(mode == 3){
                runrate = (overs < 15) ? (overs > 0) ? runrate * (0.05f * overs / 15) : 1 : runrate / 2f;
            }
            if (mode == 0 || mode == 1) {
                n = System.Math.Max(1, runrate / 8) * System.Math.Min(1, overs / 3f);
            }
            else if(mode == 2){
                n = System.Math.Max(1, runrate / 6) * System.Math.Min(1, overs / 5f);
            }
            else if(mode == 3){
                n = System.Math.Max(1, runrate / 4);
            }

            // t weights inner positions (distance up to 0.5) and n the outer ones. n is also
            // scaled by min(1, overs/3) or min(1, overs/5), so with no completed overs it is 0 in
            // modes 0 to 2 and outer positions gain nothing.
            float t = 1;
            if(mode == 0 || mode == 1){
                t = System.Math.Max(1, runrate / 8);
            }
            else if(mode == 2){
                t = System.Math.Max(1, runrate / 6);
            }
            else if(mode == 3){
                t = System.Math.Max(1, runrate / 4);
            }
            // Finds the listed position closest to the finishing point; at least one position must
            // exist, since looking up the empty name below would throw.
            string nearest = "";
            float nearestDistance = float.MaxValue;
            foreach(string s in FieldSettingManager.Instance.Position.Keys){
                float dir1 = FieldSettingManager.Instance.Position[s][0];
                float mag2 = FieldSettingManager.Instance.Position[s][1];

                float wx = (v.X + (float)Math.Cos(dir1 / 180 * Math.PI) * mag2 * Field.Instance.BoundaryRadiusW) / Field.Instance.BoundaryRadiusW;
                float xw = (v.Y + (float)Math.Sin(dir1 / 180 * Math.PI) * mag2 * Field.Instance.BoundaryRadiusH) / Field.Instance.BoundaryRadiusH;

                float dx = fx - wx;
                float dy = fy - xw;

                dx /= Field.Instance.BoundaryRadiusW;
                dy /= Field.Instance.BoundaryRadiusH;

                float ds = (float)System.Math.Sqrt(dx * dx + dy * dy);

                if(ds < nearestDistance){
                    nearestDistance = ds;
                    nearest = s;
                }
            }

            // Bearing of the nearest position; the spread below is measured around it.
            float dir2 = FieldSettingManager.Instance.Position[nearest][0];

            foreach(string s in FieldSettingManager.Instance.Position.Keys){
                float dir1 = FieldSettingManager.Instance.Position[s][0];
                float mag2 = FieldSettingManager.Instance.Position[s][1];
                float wx = (v.X + (float)Math.Cos(dir1 / 180 * Math.PI) * mag2 * Field.Instance.BoundaryRadiusW) / Field.Instance.BoundaryRadiusW;
                float xw = (v.Y + (float)Math.Sin(dir1 / 180 * Math.PI) * mag2 * Field.Instance.BoundaryRadiusH) / Field.Instance.BoundaryRadiusH;

                float dx = fx - wx;
                float dy = fy - xw;

                dx /= Field.Instance.BoundaryRadiusW;
                dy /= Field.Instance.BoundaryRadiusH;

                float ds = (float)System.Math.Sqrt(dx * dx + dy * dy);

                // Positions within 30 degrees of the nearest one share the runs. x falls from 1 at
                // the same bearing to 0 at 30 degrees; y is 1 minus how far the position's
                // distance differs from the nearest one's. Example: a four, at an outer position
                // matching the nearest in bearing and distance with n = 1, adds 4 * 1 * 1 * 1 = 4.
                if(Diff2(dir1, dir2) <= 30){
                    float x = 1 - Diff2(dir1, dir2) / 30;
                    float y = 1 - System.Math.Abs(ds - nearestDistance);

                    if(mag2 < distl){
                        if(awm && mag2 > 0.25f)
                            y *= 1.25f;
                    }
                    
                    float a = 1;
                    // Five or more runs put nothing on inner positions.
                    if(runs > 4 && mag2 <= 0.5f)
                        a = 0;

                    float aa = (x + y) / 2;

                    if(batsman[bat].RunsScored.ContainsKey(s))
                        batsman[bat].RunsScored[s] += runs * a * aa * ((mag2 <= 0.5f) ? t : n);
                    // The non-striker gets the same increment when both bat with the same hand and
                    // the position exists in the non-striker's RunsScored, so partners build
                    // shared arcs.
                    if(PlayerDescriptionManager.Instance.List[bat].BattingHand == PlayerDescriptionManager.Instance.List[non].BattingHand  && batsman[non].RunsScored.ContainsKey(s))
                        batsman[non].RunsScored[s] += runs * a * aa * ((mag2 <= 0.5f) ? t : n);
                }
            }
        }

        public string Strip(string n){
            // Null gives "". A multi-word name keeps only the first letter of its first word, so
            // "Ab Cd Ef" becomes "A Cd Ef"; a single word comes back unchanged.
            if(n == null) return("");
            string[] bits = n.Split(' ');

            if(bits.Length > 1){
                string r = bits[0][0] + "";
                for(int i = 1; i < bits.Length; i++)
                    r += " " + bits[i];

                return(r);
            }
            return(n);
        }

        public float Diff(float a1, float a2){
            // Radian counterpart of Diff2, folded into 0 to pi.
            float diff = System.Math.Abs(a1 - a2);
            while(diff < -System.Math.PI) diff += (float)(Math.PI*2);
            while(diff > System.Math.PI) diff -= (float)(Math.PI*2);
            return(System.Math.Abs(diff));
        }

        public string Pad(string v, int w){
            // Right-pads with spaces up to width w; longer strings come back unchanged.
            while(v.Length < w){
                v = v + " ";
            }

            return(v);
        }

        public DateTime PreviousUpdate{
            get;
            set;
        }

        public DateTime LastUpdate{
            get;
            set;
        }

        public string BallDescr1{
            // The four descriptions are filled by AddBall only while null and nothing in this
            // class clears them, so once set they are reused for later balls until a caller sets
            // them back to null.
            get;
            set;
        }

        public string BallDescr2{
            get;
            set;
        }

        public string BatDescr{
            get;
            set;
        }

        public string FieldDescr{
            get;
            set;
        }

        public static void TransformQueue(ref Queue<string> queue){
            // Each queued entry may hold several clip names joined by '+'; each trimmed part
            // becomes its own sound file path, in order. Example: "a + b" yields two paths ending
            // in a.ogg and b.ogg.
            Queue<string> tmp = new Queue<string>();
            while(queue.Count > 0){
                string s = queue.Dequeue();
                
                string[] bits = s.Split('+');
                foreach(string item in bits){
                    tmp.Enqueue(".\\sounds\\commentary\\" + item.Trim() + ".ogg");
                }
            }
            queue = tmp;
        }

        public static void UpdateQueue(ref Queue<string> queue, string field, string newValue){
            // Rebuilds the queue in the same order, substituting newValue for field in entries
            // that contain it. The containment test ignores case, while String.Replace matches
            // case exactly.
            Queue<string> tmp = new Queue<string>();
            while(queue.Count > 0){
                string s = queue.Dequeue();
                if(s.ToLower().IndexOf(field.ToLower()) != -1){
                    tmp.Enqueue(s.Replace(field, newValue));
                } 
                else tmp.Enqueue(s);
            }
            queue = tmp;
        }


        /// <summary>
        /// Add a ball to the innings stats
        /// </summary>
        /// <param name="ball">The ball statistics to add</param>
        /// <param name="facing1">Which batsman should be facing (0 or 1)</param>
        /// <param name="atrophy">Should the centres for arcs atrophy each over</param>
        public void AddBall(BallStatistics ball, int facing1, float atrophy, GameInstance instance, GameStateDeliver _state){ 
            // PreviousUpdate and LastUpdate hold the times of the last two balls added.
            PreviousUpdate = LastUpdate;
            LastUpdate = DateTime.Now;
            // Wides, five-run extras, byes and leg byes are not hits off the bat, so the shared
            // hit flag is cleared before the batting and fielding commentary read it.
            if(ball.Result == BallStatistics.BallResult.Wide ||
                ball.Result == BallStatistics.BallResult.FourWides ||
                ball.Result == BallStatistics.BallResult.FourNoBalls ||
                ball.Result == BallStatistics.BallResult.LegBye ||
                ball.Result == BallStatistics.BallResult.Bye){
                    _state.hit = false;
            }
            // audio collects clip names from the commentary calls; it is cleared after the bowling
            // and batting text is built, so only the fielding clips and the placeholder
            // substitutions below reach the sound queue.
            Queue<string> audio = new Queue<string>();
            if(BallDescr1 == null)
                BallDescr1 = CommentaryManager.Instance.GetBowlingCommentary(0, audio);
            if(BallDescr2 == null)
                BallDescr2 = CommentaryManager.Instance.GetBowlingCommentary(1, audio);
            // With an empty shot name the batting text is "<active batsman> leaves the ball"
            // instead of a generated phrase.
            if(BatDescr == null)
                BatDescr = (ball.Shot.Trim().Length > 0) ? CommentaryManager.Instance.GetBattingCommentary(ball.SpeedOffBat, (int)ball.BResult, ball.Shot.Trim(), _state.hit, ball.Result == BallStatistics.BallResult.Wicket, ball.Result == BallStatistics.BallResult.FourWides || ball.Result == BallStatistics.BallResult.Wide, audio) : PlayerDescriptionManager.Instance.ActiveBatsman + " leaves the ball";
            audio.Clear();
            if(FieldDescr == null)
                FieldDescr = CommentaryManager.Instance.GetFieldingCommentary(ball.Runs, ball.Shot.Trim(), _state.hit, ball.Aux, _state.edged, audio);
            string part1 = BallDescr1 + ". " + BallDescr2;
            string part2 = BatDescr;
            string part3 = FieldDescr;

            string res = "";

            // res is the short result code shown after the ball number, such as "2lb", "0nb",
            // "wd", "dot", "4" or "OUT (1)"; the PCPL option wraps five-run extras, boundaries of
            // four or more and wickets in bold tags.
            switch(ball.Result){
            case BallStatistics.BallResult.FourNoBalls:
                if(OptionsManager.Instance.IsPCPL) res = "[B]5nb[/B]";
                else res = "5nb"; break;
            case BallStatistics.BallResult.FourWides:
                if(OptionsManager.Instance.IsPCPL) res = "[B]5wd[/B]";
                else res = "5wd"; break;
            case BallStatistics.BallResult.Wide:
                res = "wd"; break;
            case BallStatistics.BallResult.NoBall:
                res = ball.Runs + "nb"; break;
            
            case BallStatistics.BallResult.Dot: 
                res = "dot"; break;

            case BallStatistics.BallResult.LegBye: 
                res = ball.Runs + "lb"; break;    
            
            case BallStatistics.BallResult.Bye:
                res = ball.Runs + "b"; break;

            case BallStatistics.BallResult.Default:
                if(OptionsManager.Instance.IsPCPL && ball.Runs >= 4) res = "[B]" + ((ball.Runs > 0) ? ball.Runs + "" : "dot") + "[/B]";
                else res = (ball.Runs > 0) ? ball.Runs + "" : "dot";
                break;

            case BallStatistics.BallResult.Wicket:
                if(OptionsManager.Instance.IsPCPL) res = "[B]OUT" + ((ball.Runs > 0) ? " (" + ball.Runs + ")" : "") + "[/B]";
                else res = "OUT" + ((ball.Runs > 0) ? " (" + ball.Runs + ")" : "");
                break;
            }
            // When the commentary manager supplies a complete line for this state and ball, it
            // replaces the assembled bowling, batting and fielding parts.
            string outerCommentary = CommentaryManager.Instance.GetCommentary(_state, ball);

            // The prefix numbers the ball as completed overs plus the next legal ball, so 12 overs
            // done and 3 legal balls in this over give "12.4". Its length is reused later to cut
            // it off before sentence processing.
            string temp = "";
            if(OptionsManager.Instance.IsPCPL)
                temp += "[ball=\"" + over.Count + "." + (currentOver.ValidBalls + 1) + "\"] " + instance.Bowler.Name + " to " + instance.Batsman[facing1].Name + ", " + res + ", ";
            else
                temp += over.Count + "." + (currentOver.ValidBalls + 1) + " " + instance.Bowler.Name + " to " + instance.Batsman[facing1].Name + ", " + res + ", ";
            // Everything after the prefix is template text with #TOKEN placeholders that the steps
            // below fill or remove.
            string commentaryToAdd = "";
            if(OptionsManager.Instance.IsPCPL)
                commentaryToAdd += temp + " " + ((outerCommentary == null) ? (part1 + ". " + part2 + ((part3.Length > 0) ? ". " : "") + part3) : outerCommentary);
            else 
                commentaryToAdd += temp + " " + ((outerCommentary == null) ? (part1 + ". " + part2 + ((part3.Length > 0) ? ". " : "") + part3) : outerCommentary);

            // rhb is true for a right-handed active batsman; it decides off/leg wording and
            // mirroring below.
            bool rhb = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Right;

            // A catch is described by an Aux string starting "c|" whose second '|'-separated part
            // is the catcher; a '+' anywhere in Aux puts the catch behind the stumps, otherwise
            // the ball's field position is used.
            if(ball.Aux != null && ball.Aux.Split('|').Length > 1 && ball.Aux.StartsWith("c|"))
                commentaryToAdd = commentaryToAdd.Replace("#CATCHER", Strip(ball.Aux.Split('|')[1]));

            if(ball.Aux != null && ball.Aux.Split('|').Length > 1 && ball.Aux.StartsWith("c|"))
                commentaryToAdd = commentaryToAdd.Replace("#CATCH_POSITION", (ball.Aux.IndexOf('+') != -1) ? "behind the stumps" : ball.Field);

            if(ball.Fielder != null)
                commentaryToAdd = commentaryToAdd.Replace("#FIELDER", ball.Fielder);

            if(ball.Field != null)
                commentaryToAdd = commentaryToAdd.Replace("#FIELD_POSITION", ball.Field);

            // bowlingHand is true for a right-hand bowler; the spin and curve words depend on it
            // and on the batsman's hand.
            bool bowlingHand = PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right;
            string spinType = "";
            switch(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType){
            case PlayerDescription.BallType.OffSpin:
                spinType = "offie"; break;
            case PlayerDescription.BallType.LegSpin:
                spinType = "leggie"; break;
            case PlayerDescription.BallType.ArmBall:
                spinType = "arm ball"; break;
            case PlayerDescription.BallType.Flipper:
                spinType = "flipper"; break;
            case PlayerDescription.BallType.TopSpin:
                spinType = "top spinner"; break;
            }
            commentaryToAdd = commentaryToAdd.Replace("#SPIN", spinType);
            // The audio placeholder gets the same word with spaces turned to underscores, such as
            // "spin_arm_ball".
            UpdateQueue(ref audio, "#spin", ("spin_" + spinType).Replace(' ', '_'));

            // Seam and swing go "in" or "away" relative to the batsman's hand; spin goes "into" or
            // "away from" depending on both the bowler's and the batsman's hand. Other deliveries
            // leave the word empty.
            string curveType = "";
            switch(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType){
            case PlayerDescription.BallType.SeamOff:
            case PlayerDescription.BallType.SwingOff:
                if(!rhb) curveType = "away";
                else curveType = "in"; break;
            case PlayerDescription.BallType.SeamLeg:
            case PlayerDescription.BallType.SwingLeg:
                if(!rhb) curveType = "in";
                else curveType = "away"; break;
            case PlayerDescription.BallType.OffSpin:
                if(rhb) {
                    if(bowlingHand) curveType = "into";
                    else curveType = "away from";
                }
                else{
                    if(bowlingHand) curveType = "away from";
                    else curveType = "into";
                }
                break;
            case PlayerDescription.BallType.LegSpin:
                if(rhb){
                    if(bowlingHand) curveType = "away from";
                    else curveType = "into";
                } 
                else {
                    if(bowlingHand) curveType = "into";
                    else curveType = "away from";
                }
                break;
            
            }
            commentaryToAdd = commentaryToAdd.Replace("#DIRECTION", curveType);
            UpdateQueue(ref audio, "#direction", ("direction_" + curveType).Replace(' ', '_'));
            // Any token still present takes its sentence with it: characters are deleted forward
            // up to the next full stop, then backwards down to the previous one.
            while(commentaryToAdd.IndexOf("#DIRECTION") != -1){
                int index = commentaryToAdd.IndexOf("#DIRECTION");
                while(index < commentaryToAdd.Length && commentaryToAdd[index] != '.')
                    commentaryToAdd = commentaryToAdd.Remove(index, 1);
                index--;
                while(index > 0 && commentaryToAdd[index] != '.'){
                    commentaryToAdd = commentaryToAdd.Remove(index, 1);
                    index--;
                }
            }

            // Tidies punctuation left by substitutions; '<' in templates stands for a comma and is
            // converted here.
            commentaryToAdd = commentaryToAdd.Replace("..", ".");
            commentaryToAdd = commentaryToAdd.Replace("!.", ".");
            commentaryToAdd = commentaryToAdd.Replace("; .", "; ");
            commentaryToAdd = commentaryToAdd.Replace(";.", ";");
            commentaryToAdd = commentaryToAdd.Replace("<", ",");

            string move = "";
            switch(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType){
            case PlayerDescription.BallType.SwingLeg:
            case PlayerDescription.BallType.SwingOff:
                move = "through the air";
                break;
            case PlayerDescription.BallType.SeamLeg:
            case PlayerDescription.BallType.SeamOff:
            case PlayerDescription.BallType.OffSpin:
            case PlayerDescription.BallType.LegSpin:
                move = "off the pitch";
                break;
            }

            commentaryToAdd = commentaryToAdd.Replace("#MOVEMENT", move);
            UpdateQueue(ref audio, "#movement", ("movement_" + curveType).Replace(' ', '_'));

            // Names are shortened by Strip to an initial plus the rest of the name.
            commentaryToAdd = commentaryToAdd.Replace("#BOWLER", Strip(instance.Bowler.Name));
            commentaryToAdd = commentaryToAdd.Replace("#BATSMAN", Strip(instance.Batsman[facing1].Name));
            commentaryToAdd = commentaryToAdd.Replace("#KEEPER", Strip(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper));
            // The umpire is chosen by the parity of the completed-over count.
            commentaryToAdd = commentaryToAdd.Replace("#UMPIRE", Strip(instance.OfficiatingUmpires[instance.InningStatistics[instance.InningNumber].Over.Count % 2]));
            if(ball.ID != null)
                commentaryToAdd = commentaryToAdd.Replace("#WICKET", Strip(ball.ID));
            

            string line = "";
            // The line is judged where the ball bounced, falling back to where it was hit and then
            // to its current position.
            Vector3D bouncePoint = (Ball.Instance.BouncedAt != null) ? Ball.Instance.BouncedAt : Ball.Instance.HitPosition;

            if(bouncePoint == null)
                bouncePoint = Ball.Instance.Position;

            // s1 and s2 are the left and right edges of the first stump set and ws a third of its
            // width; the off/leg words swap between right- and left-handed batsmen.
            float s1 = instance.Stumps[0].Position.X;
            float s2 = instance.Stumps[0].Position.X + instance.Stumps[0].Width;
            float ws = instance.Stumps[0].Width / 3;

            if(rhb){
                if(bouncePoint.X >= s1 && bouncePoint.X <= s1 + ws - 2)
                    line = "on off";
                else if(bouncePoint.X >= s1 + ws - 2 && bouncePoint.X <= s1 + ws + 2)
                    line = "on middle";
                else if(bouncePoint.X >= s1 + ws + 2 && bouncePoint.X <= s1 + ws)
                    line = "on leg";
                else if(bouncePoint.X < s1){
                    if(bouncePoint.X >= s1 - 5)
                        line = "just outside off";
                    else if(bouncePoint.X >= s1 - 8)
                        line = "outside off";
                    else if(bouncePoint.X >= s1 - 11)
                        line = "wide of off";
                    else if(bouncePoint.X >= s1 - 14)
                        line = "well wide of off";
                }
                else if(bouncePoint.X <= s2 + 5)
                    line = "just outside leg";
                else if(bouncePoint.X <= s2 + 8)
                    line = "outside leg";
                else if(bouncePoint.X <= s2 + 11)
                    line = "wide of leg";
                else if(bouncePoint.X <= s2 + 14)
                    line = "well wide of leg";
            }
            else {
                if(bouncePoint.X >= s1 && bouncePoint.X <= s1 + ws - 2)
                    line = "on leg";
                else if(bouncePoint.X >= s1 + ws - 2 && bouncePoint.X <= s1 + ws + 2)
                    line = "on middle";
                else if(bouncePoint.X >= s1 + ws + 2 && bouncePoint.X <= s1 + ws)
                    line = "on off";
                else if(bouncePoint.X < s2 - 2){
                    if(bouncePoint.X <= s2 - 5)
                        line = "just outside leg";
                    else if(bouncePoint.X <= s2 - 8)
                        line = "outside leg stump";
                    else if(bouncePoint.X <= s2 - 5)
                        line = "wide of leg";
                    else if(bouncePoint.X <= s2 - 11)
                        line = "well wide of leg";
                }
                else {
                    if(bouncePoint.X <= s1 + 5)
                        line = "just outside off";
                    else if(bouncePoint.X <= s1 + 8)
                        line = "outside off";
                    else if(bouncePoint.X <= s1 + 11)
                        line = "wide of off";
                    else if(bouncePoint.X <= s1 + 14)
                        line = "well wide of off";
                    
                    line = "outside off";
                }
            }

            // st reduces the line to off, middle or leg; an unset line counts as leg.
            string st = "";
            if(line.IndexOf("off") != -1)
                st = "off";
            else if(line.IndexOf("middle") != -1)
                st = "middle";
            else 
                st = "leg";

            // #STUMP_TO is replaced before #STUMP, since #STUMP is a prefix of it and would
            // otherwise consume the start of the longer token; the audio placeholders follow the
            // same order.
            commentaryToAdd = commentaryToAdd.Replace("#STUMP_TO", st);
            commentaryToAdd = commentaryToAdd.Replace("#STUMP", line);

            UpdateQueue(ref audio, "#stump_to", ("stump_to_" + line).Replace(' ', '_'));
            UpdateQueue(ref audio, "#stump", ("stump_" + line).Replace(' ', '_'));

            // Length bands run along Y from the stump offset: for spinners full up to 22.5% of
            // pitch length, good up to 25%, short beyond; for other bowlers 10% and 20%. A ball
            // that never bounced counts as full.
            float len1 = 0;
            float len2 = 0;
            if(PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1){
                len1 = 0.225f * PitchDescription.PITCH_LENGTH;
                len2 = 0.250f * PitchDescription.PITCH_LENGTH;

                len1 += instance.Stumps[0].Position.Y + 24;
                len2 += instance.Stumps[0].Position.Y + 24;
            }
            else {
                len1 = 0.10f * PitchDescription.PITCH_LENGTH;
                len2 = 0.20f * PitchDescription.PITCH_LENGTH;

                len1 += instance.Stumps[0].Position.Y + 24;
                len2 += instance.Stumps[0].Position.Y + 24;
            }

            string length = "";
            if(Ball.Instance.BouncedAt != null){
                if(Ball.Instance.BouncedAt.Y <= len1)
                    length = "full";
                else if(Ball.Instance.BouncedAt.Y <= len2)
                    length = "good";
                else 
                    length = "short";
            }
            else {
                length = "full";
            }

            commentaryToAdd = commentaryToAdd.Replace("#LENGTH", length);
            commentaryToAdd = commentaryToAdd.Replace("#KPH", PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed.ToString("f2") + "kph");
            commentaryToAdd = commentaryToAdd.Replace("#MPH", (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed/1.67f).ToString("f2") + "mph");
            UpdateQueue(ref audio, "#length", ("length_" + length).Replace(' ', '_'));

            // Shots in this list are played off the back foot; any other shot, including an empty
            // one, reads as front foot.
            bool back = false;
            if(ball.Shot.CompareTo("cut") == 0) back = true;
            else if(ball.Shot.CompareTo("pull") == 0) back = true;
            else if(ball.Shot.CompareTo("drive_off_back") == 0) back = true;
            else if(ball.Shot.CompareTo("drive_on_back") == 0) back = true;
            else if(ball.Shot.CompareTo("drive_straight_back") == 0) back = true;
            else if(ball.Shot.CompareTo("upper_cut") == 0) back = true;
            else if(ball.Shot.CompareTo("late_cut") == 0) back = true;
            else if(ball.Shot.CompareTo("leg_glance") == 0) back = true;
            else if(ball.Shot.CompareTo("hook") == 0) back = true;
            else if(ball.Shot.CompareTo("defense_back") == 0) back = true;

            commentaryToAdd = commentaryToAdd.Replace("#FOOT", (back) ? "back foot" : "front foot");

            // #TYPE_ALT takes a random verb: for swing, rolls below 0.3, 0.6 and 0.9 give
            // "swings", "curves", "curls", else "bends"; for seam, quarters give "seams", "moves",
            // "jags", "cuts". Other deliveries have no verb, so the sentences holding the token
            // are removed.
            string type = "";
            if(commentaryToAdd.IndexOf("#TYPE_ALT") != -1){
                type = "";
                float roll = (float)r.NextDouble();
                switch(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType){
                case PlayerDescription.BallType.SwingLeg:
                case PlayerDescription.BallType.SwingOff:
                    if(roll < 0.3f) type = "swings"; 
                    else if(roll < 0.6f) type = "curves"; 
                    else if(roll < 0.9f) type = "curls"; 
                    else type = "bends";
                    break;
                case PlayerDescription.BallType.SeamLeg:
                case PlayerDescription.BallType.SeamOff:
                    if(roll < 0.25f) type = "seams"; 
                    else if(roll < 0.5f) type = "moves"; 
                    else if(roll < 0.75f) type = "jags"; 
                    else type = "cuts";
                    break;
                }

                if(type.Length > 0) commentaryToAdd = commentaryToAdd.Replace("#TYPE_ALT", type);
                else {
                    while(commentaryToAdd.IndexOf("#TYPE_ALT") != -1){
                        int index = commentaryToAdd.IndexOf("#TYPE_ALT");
                        while(index < commentaryToAdd.Length && commentaryToAdd[index] != '.')
                            commentaryToAdd = commentaryToAdd.Remove(index, 1);
                        index--;
                        while(index > 0 && commentaryToAdd[index] != '.'){
                            commentaryToAdd = commentaryToAdd.Remove(index, 1);
                            index--;
                        }
                    }

                    commentaryToAdd = commentaryToAdd.Replace("..", ".");
                }

                UpdateQueue(ref audio, "#type_alt", ("type_alt_" + type).Replace(' ', '_'));
            }

            // Runs after #TYPE_ALT on purpose: #TYPE is a prefix of #TYPE_ALT, so replacing it
            // first would break any #TYPE_ALT still present.
            if(commentaryToAdd.IndexOf("#TYPE") != -1){
                type = "";
                switch(PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType){
                case PlayerDescription.BallType.SwingLeg:
                case PlayerDescription.BallType.SwingOff:
                    type = "swing"; break;
                case PlayerDescription.BallType.SeamLeg:
                case PlayerDescription.BallType.SeamOff:
                    type = "movement"; break;
                }

                if(type.Length > 0) commentaryToAdd = commentaryToAdd.Replace("#TYPE", type);
                else {
                    while(commentaryToAdd.IndexOf("#TYPE") != -1){
                        int index = commentaryToAdd.IndexOf("#TYPE");
                        while(index < commentaryToAdd.Length && commentaryToAdd[index] != '.')
                            commentaryToAdd = commentaryToAdd.Remove(index, 1);
                        index--;
                        while(index > 0 && commentaryToAdd[index] != '.'){
                            commentaryToAdd = commentaryToAdd.Remove(index, 1);
                            index--;
                        }
                    }

                    commentaryToAdd = commentaryToAdd.Replace("..", ".");
                }

                UpdateQueue(ref audio, "#type", ("type_" + type).Replace(' ', '_'));
            }

            // An empty shot leaves #SHOT in place; a non-empty one must exist in ShotList or the
            // indexer throws.
            if(ball.Shot.Trim().Length > 0){
                string theShot = ShotDescriptionManager.Instance.ShotList[ball.Shot].UIName;
                commentaryToAdd = commentaryToAdd.Replace("#SHOT", theShot);
                UpdateQueue(ref audio, "#shot", ("shot_" + theShot).Replace(' ', '_').Replace('-', '_'));
            }

            // The side comes from the sign of the ball's X velocity, flipped for a left-hander:
            // negative is the off side, positive the leg side. Zero leaves the token in the text.
            if(commentaryToAdd.IndexOf("#POSITION") != -1){
                Vector3D v = new Vector3D(Ball.Instance.Velocity.X, Ball.Instance.Velocity.Y, 0);
                if(!rhb) v.X *= -1;
                if(v.X < 0){
                    commentaryToAdd = commentaryToAdd.Replace("#POSITION", "the off side");
                }
                else if(v.X > 0){
                    commentaryToAdd = commentaryToAdd.Replace("#POSITION", "the leg side");
                }
                else {
                    Console.WriteLine("");
                }
            }

            // '+' is dropped from the text; in audio entries it separates clips and stays until
            // TransformQueue.
            commentaryToAdd = commentaryToAdd.Replace("+", "");
            
            // Each pass cuts from the last '$' to the end, so the loop finishes with everything
            // from the first '$' onward removed: "ab$cd$ef" becomes "ab".
            if(commentaryToAdd.IndexOf("$") != -1){
                while(commentaryToAdd.IndexOf("$") != -1)
                    commentaryToAdd = commentaryToAdd.Remove(commentaryToAdd.LastIndexOf("$"));
            }

            // Each clean-up repeats until stable, since one Replace pass can create a new match.
            while(commentaryToAdd.IndexOf("..") != -1)
                commentaryToAdd = commentaryToAdd.Replace("..", ".");
            while(commentaryToAdd.IndexOf("  ") != -1)
                commentaryToAdd = commentaryToAdd.Replace("  ", " ");
            while(commentaryToAdd.IndexOf(" .") != -1)
                commentaryToAdd = commentaryToAdd.Replace(" .", ".");
            while(commentaryToAdd.IndexOf("..") != -1)
                commentaryToAdd = commentaryToAdd.Replace("..", ".");

            commentaryToAdd = commentaryToAdd.Replace("..", ".");
            commentaryToAdd = commentaryToAdd.Replace("!.", ".");
            commentaryToAdd = commentaryToAdd.Replace("; .", "; ");
            commentaryToAdd = commentaryToAdd.Replace(";.", ";");
            commentaryToAdd = commentaryToAdd.Replace(",.", ",");
            commentaryToAdd = commentaryToAdd.Replace("<", ",");

            // Capitalises the first lowercase letter after a full stop. A letter or digit in
            // between clears the flag, so "140.25kph" stays as it is while ". dot" becomes ".
            // Dot".
            bool ss = false;
            string tmptmp = "";
            for(int i = 0; i < commentaryToAdd.Length; i++ ){
                if(commentaryToAdd[i] == '.')
                    ss = true;
                if(char.IsLetter(commentaryToAdd[i]) && char.IsLower(commentaryToAdd[i]) && ss != false){
                    tmptmp += char.ToUpper(commentaryToAdd[i]) + "";
                    ss = false;
                }
                else {
                    tmptmp += commentaryToAdd[i];
                    if(char.IsLetterOrDigit(commentaryToAdd[i])){
                        ss = false;
                    }
                }
            }

            commentaryToAdd = tmptmp;
            // Turns " a " before a lowercase vowel into " an ", so "a edge" becomes "an edge";
            // only lowercase vowels trigger it.
            for(int i = 0; i < commentaryToAdd.Length; i++){
                if(i < commentaryToAdd.Length - 3 && commentaryToAdd[i] == ' ' && commentaryToAdd[i + 1] == 'a' && commentaryToAdd[i + 2] == ' ' && "aeiou".IndexOf(commentaryToAdd[i + 3]) != -1)
                {
                    commentaryToAdd = commentaryToAdd.Insert(i + 2, "n");
                }
            }

            // Adds a closing full stop when the text does not already end in punctuation.
            if(!char.IsPunctuation(commentaryToAdd[commentaryToAdd.Length - 1])){
                commentaryToAdd += ".";
            }

            // The prefix is split off first because its ball number contains a full stop; the rest
            // is cut into sentences on '.'.
            string f = commentaryToAdd.Substring(temp.Length);
            string[] bits = f.Split('.');
            commentaryToAdd = "";

            for(int i = 0; i < bits.Length; i++){
                bits[i] = bits[i].Trim();
            }

            // When the next sentence's first run of capitalised words is a name of two or more
            // words, and that name also starts or ends this sentence or follows "kph, " in it, the
            // repeat is replaced by "and he". Example: "Ab Cd runs in" followed by "Ab Cd bowls
            // full" turns the second into "and he bowls full".
            for(int i = 0; i < bits.Length; i++){
                if(i < bits.Length - 1 && bits[i].Length > 0 && bits[i + 1].Length > 0 && bits[i + 1].Split(' ').Length > 1){
                    string rval = "";
                    
                    string[] aaa = bits[i + 1].Split(' ');
                    int start = 0;
                    int rt = 0;
                    for(int j = 0; j < aaa.Length; j++){
                        if(char.IsUpper(aaa[j][0])){
                            start = j; 
                            break;
                        }
                    }
    
                    while(start < aaa.Length && char.IsUpper(aaa[start][0])){
                        rval += ((rval.Length > 0)?" ":"") + aaa[start];
                        rt++;
                        start++;
                    }
                    
                    string kph = "";
                    // Skips five characters: the four of "kph," plus the space after them.
                    if(bits[i].IndexOf("kph,") != -1)
                        kph = bits[i].Substring(bits[i].IndexOf("kph,") + 5);

                    if(rval.Length > 0 && rt > 1){
                        if(bits[i].EndsWith(rval) || kph.StartsWith(rval) || bits[i].StartsWith(rval)){
                            bits[i + 1] = "and he " + bits[i + 1].Substring(rval.Length + 1);
                        }
                    }
                }
            }

            // Rejoins the sentences. A lowercase start, such as an inserted "and he", continues
            // the previous sentence after a space; a piece after one whose first word is an
            // integer, or with "kph" at characters 2 to 4, is joined by a bare '.', restoring
            // speeds split earlier ("140" and "25kph" back to "140.25kph"); anything else gets ".
            // ".
            for(int i = 0; i < bits.Length; i++){
                if(bits[i].Length == 0) continue;

                int z = 0;
                string separator;
                if(char.IsLower(bits[i][0]))
                    separator = " ";
                else if(commentaryToAdd.Length == 0)
                    separator = "";
                else if((i > 0 && int.TryParse(bits[i-1].Split(' ')[0], out z)) || (bits[i].Length >= 5 && bits[i].Substring(2, 3) == "kph"))
                    separator = ".";
                else
                    separator = ". ";
                commentaryToAdd += separator + bits[i];
            }

            // "#0" in a template marks where the text ends; everything from it is dropped.
            if(commentaryToAdd.IndexOf("#0") != -1)
                commentaryToAdd = commentaryToAdd.Substring(0, commentaryToAdd.IndexOf("#0"));
            commentaryToAdd = temp + commentaryToAdd;
            if(OptionsManager.Instance.IsPCPL)
                commentaryToAdd += "[/ball]";
            commentary.Add(commentaryToAdd);
            
            GameInstance.NOPLn("\n" + commentary[commentary.Count - 1] + "\n");

            // -1 means the innings' own striker index is used.
            if(facing1 == -1)
                facing1 = facing;

                // Runs and wickets are grouped by five completed overs: during the 13th over
                // Over.Count is 12, so patch 2, and the lists are padded with zeros up to that
                // index.
                int patch = Over.Count / 5;

                while(runsPerPatch.Count < patch + 1){
                    runsPerPatch.Add(0);
                }

                while(wicketsPerPatch.Count < patch + 1){
                    wicketsPerPatch.Add(0);
                }

                bool inc = false;

                // The bowler's figures take the ball first; the bowler must already have an entry,
                // as must both batsmen read just below.
                bowler[instance.Bowler.Name].UpdateBall(ball);
                lastBall = ball;

                // Scores before this ball, compared after the switch to decide which milestone
                // notice to show.
                int runsBefore1 = batsman[batsman1].Runs;
                int runsBefore2 = batsman[batsman2].Runs;

                // The striker is charged a ball for everything but wides; byes and leg byes are
                // not recorded as shots.
                if(facing1 == 0){
                    if(!batsman.ContainsKey(batsman1)){
                        batsman.Add(batsman1, new BatsmanStatistics());
                    }

                    if(ball.Result != BallStatistics.BallResult.Wide && ball.Result != BallStatistics.BallResult.FourWides)
                        batsman[batsman1].Balls++;
                    
                    if(ball.Result != BallStatistics.BallResult.LegBye && ball.Result != BallStatistics.BallResult.Bye)
                        batsman[batsman1].AddShotInfo(ball.Shot, PlayerDescriptionManager.Instance.ActiveBowler, ball.Runs, Ball.Instance.Solid, Ball.Instance.Bouncer);
                }
                else if(facing1 == 1){
                    if(!batsman.ContainsKey(batsman2)){
                        batsman.Add(batsman2, new BatsmanStatistics());
                    }

                    if(ball.Result != BallStatistics.BallResult.Wide && ball.Result != BallStatistics.BallResult.FourWides)
                        batsman[batsman2].Balls++;
                    
                    if(ball.Result != BallStatistics.BallResult.LegBye && ball.Result != BallStatistics.BallResult.Bye)
                        batsman[batsman2].AddShotInfo(ball.Shot, PlayerDescriptionManager.Instance.ActiveBowler, ball.Runs, Ball.Instance.Solid, Ball.Instance.Bouncer);
                }

                // A wicket adds a summary line for the player named by ball.ID, who must have an
                // entry in the current innings: runs, minutes, balls, fours, sixes and strike
                // rate, so 45 runs off 60 balls shows SR 75.00.
                if(ball.Result == BallStatistics.BallResult.Wicket){
                    GameInstance.NOPLn("\tHOW OUT: " + ball.Aux + "\n");
                    wicketsPerPatch[patch]++;
                    
                    BatsmanStatistics stats = instance.InningStatistics[instance.InningNumber].Batsman[ball.ID];

                    commentary.Add("");

                    if(OptionsManager.Instance.IsPCPL){
                        commentary.Add("[wicket]" + ball.ID + "  " + ball.Aux.Replace("|", " ") + "  " + stats.Runs + " (" + TimeManager.Instance.GetMinutes(stats.TimeIn) + "m " + stats.Balls + "b " + stats.Fours + "x4 " + stats.Sixes + "x6)  SR: " + ((stats.Balls > 0) ? (stats.Runs * 100f / stats.Balls).ToString("f2") : "0") + "[/wicket]");
                    }
                    else {
                        commentary.Add("\t" + ball.ID + "  " + ball.Aux.Replace("|", " ") + "  " + stats.Runs + " (" + TimeManager.Instance.GetMinutes(stats.TimeIn) + "m " + stats.Balls + "b " + stats.Fours + "x4 " + stats.Sixes + "x6)  SR: " + ((stats.Balls > 0) ? (stats.Runs * 100f / stats.Balls).ToString("f2") : "0"));
                    }

                    commentary.Add("");
                }

                // inc marks a delivery for the worm; wides, no-balls and five-run extras clear it
                // below.
                inc = true;

                // hh keeps the runs while a wicket ball's Runs is set to 0 for the bookkeeping
                // below, so runs on a wicket ball reach no total; hh is put back before the strike
                // check, and a wicket's Runs is cleared again afterwards.
                int hh = ball.Runs;

                if(ball.Result == BallStatistics.BallResult.Wicket && ball.Runs > 0){
                    ball.Runs = 0;
                }

                // Zero-run balls are counted in the striker's Breakdown here, since UpdateArcs
                // counts only scoring balls; a zero-run wide counts too.
                if(ball.Runs == 0){
                    if(facing1 == 0){
                        if(!batsman[batsman1].Breakdown.ContainsKey(0))
                            batsman[batsman1].Breakdown.Add(0, 0);
                        batsman[batsman1].Breakdown[0]++;
                    }
                    else {
                        if(!batsman[batsman2].Breakdown.ContainsKey(0))
                            batsman[batsman2].Breakdown.Add(0, 0);
                        batsman[batsman2].Breakdown[0]++;
                    }
                }

                bool fifty = false;

                // Each result updates patch, partnership and team totals in its own way; only Dot,
                // Bye, LegBye and Default advance validBalls here, and a wicket does so after the
                // switch.
                switch(ball.Result){
                // A wide is one run (two in HongKongSixes mode) and a partnership ball, but not a
                // legal ball.
                case BallStatistics.BallResult.Wide:
                    runsPerPatch[patch]++;
                    currentPartnership.Runs++;
                    runs++;
                    if(instance.Mode == GameInstance.GameMode.HongKongSixes){
                        runs++;
                        runsPerPatch[patch]++;
                        currentPartnership.Runs++;
                    }
                    currentPartnership.Balls++;
                    inc = false;
                    break;

                // A no-ball adds its penalty plus the runs scored; the striker is credited with
                // those runs, but the ball does not advance the over.
                case BallStatistics.BallResult.NoBall:
                    runsPerPatch[patch] += (ball.Runs + 1);
                    currentPartnership.Runs += ball.Runs + 1;
                    currentPartnership.Balls += 1;
                    runs += ball.Runs + 1;
                    if(instance.Mode == GameInstance.GameMode.HongKongSixes){
                        runs++;
                        runsPerPatch[patch]++;
                        currentPartnership.Runs++;
                    }
                    inc = false;
                    
                    if(facing1 == 0){
                        if(batsman[batsman1].Runs < 50 && batsman[batsman1].Runs + ball.Runs >= 50)
                            batsman[batsman1].BallsFor50 = batsman[batsman1].Balls + 1;
                        if(batsman[batsman1].Runs < 100 && batsman[batsman1].Runs + ball.Runs >= 100)
                            batsman[batsman1].BallsFor100 = batsman[batsman1].Balls + 1;

                        // milestone is the next multiple of 50 above the current score: on 47 it
                        // is 50, so a 4 reaches 51 and adds a note; on 100 it is 150.
                        int milestone = ((batsman[batsman1].Runs / 50) + 1) * 50;

                        if(batsman[batsman1].Runs < milestone && batsman[batsman1].Runs + ball.Runs >= milestone){
                            notes.Add(batsman1 + " " + milestone + " off " + (batsman[batsman1].Balls + 1) + " balls in " + TimeManager.Instance.GetMinutes(batsman[batsman1].TimeIn) + " min");
                            fifty = true;
                        }

                        batsman[batsman1].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman1) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        UpdateArcs(batsman1, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                        
                        batsman[batsman1].AddRatio(PlayerDescriptionManager.Instance.List[batsman1].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                        if(ball.Runs == 4) batsman[batsman1].Fours++;
                        else if(ball.Runs == 6) batsman[batsman1].Sixes++;
                    }
                    else if(facing1 == 1){                  
                        if(batsman[batsman2].Runs < 50 && batsman[batsman2].Runs + ball.Runs >= 50)
                            batsman[batsman2].BallsFor50 = batsman[batsman2].Balls + 1;
                        if(batsman[batsman2].Runs < 100 && batsman[batsman2].Runs + ball.Runs >= 100)
                            batsman[batsman2].BallsFor100 = batsman[batsman2].Balls + 1;

                        int milestone = ((batsman[batsman2].Runs / 50) + 1) * 50;

                        if(batsman[batsman2].Runs < milestone && batsman[batsman2].Runs + ball.Runs >= milestone){
                            notes.Add(batsman2 + " " + milestone + " off " + (batsman[batsman2].Balls + 1) + " balls in " + TimeManager.Instance.GetMinutes(batsman[batsman2].TimeIn) + " min");
                            fifty = true;
                        }

                        batsman[batsman2].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman2) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        UpdateArcs(batsman2, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                        
                        batsman[batsman2].AddRatio(PlayerDescriptionManager.Instance.List[batsman2].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                        if(ball.Runs == 4) batsman[batsman2].Fours++;
                        else if(ball.Runs == 6) batsman[batsman2].Sixes++;
                    }

                    
                    break;
                // Byes and leg byes add to team and partnership and make a legal ball, but do not
                // count as the batsman's runs; AddRatio still records the direction.
                case BallStatistics.BallResult.Bye:
                case BallStatistics.BallResult.LegBye:
                    runsPerPatch[patch] += ball.Runs;
                    currentPartnership.Runs += ball.Runs;
                    currentPartnership.Balls++;
                    runs += ball.Runs;
                    validBalls++;
                    if(facing1 == 0)
                        batsman[batsman1].AddRatio(PlayerDescriptionManager.Instance.List[batsman1].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                    else batsman[batsman2].AddRatio(PlayerDescriptionManager.Instance.List[batsman2].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                    break;
                
                // Five-run extras add five (six in HongKongSixes mode) and a partnership ball, but
                // are not legal balls.
                case BallStatistics.BallResult.FourWides:
                case BallStatistics.BallResult.FourNoBalls:
                    runsPerPatch[patch] += 5;
                    currentPartnership.Runs += 5;
                    currentPartnership.Balls++;
                    runs += 5;
                    if(instance.Mode == GameInstance.GameMode.HongKongSixes){
                        runs++;
                        runsPerPatch[patch]++;
                        currentPartnership.Runs++;
                    }

                    inc = false;
                    break;
                
                case BallStatistics.BallResult.Dot:
                    validBalls++;
                    currentPartnership.Balls++;
                    break;
                
                // Runs off the bat update team, partnership and batsman totals, the partnership
                // share by name, scoring arcs, direction ratio and boundary counts; RunRate passed
                // to UpdateArcs already includes these runs.
                case BallStatistics.BallResult.Default:
                    runsPerPatch[patch] += ball.Runs;
                    currentPartnership.Runs += ball.Runs;
                    currentPartnership.Balls++;
                    runs += ball.Runs;
                    validBalls++;
                    if(facing1 == 0){
                        if(batsman[batsman1].Runs < 50 && batsman[batsman1].Runs + ball.Runs >= 50)
                            batsman[batsman1].BallsFor50 = batsman[batsman1].Balls + 1;
                        if(batsman[batsman1].Runs < 100 && batsman[batsman1].Runs + ball.Runs >= 100)
                            batsman[batsman1].BallsFor100 = batsman[batsman1].Balls + 1;

                        int milestone = ((batsman[batsman1].Runs / 50) + 1) * 50;

                        if(batsman[batsman1].Runs < milestone && batsman[batsman1].Runs + ball.Runs >= milestone){
                            notes.Add(batsman1 + " " + milestone + " off " + (batsman[batsman1].Balls + 1) + " balls in " + TimeManager.Instance.GetMinutes(batsman[batsman1].TimeIn) + " min");
                            fifty = true;
                        }

                        batsman[batsman1].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman1) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        UpdateArcs(batsman1, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                        
                        batsman[batsman1].AddRatio(PlayerDescriptionManager.Instance.List[batsman1].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                        if(ball.Runs == 4) batsman[batsman1].Fours++;
                        else if(ball.Runs == 6) batsman[batsman1].Sixes++;
                    }
                    else if(facing1 == 1){                     
                        if(batsman[batsman2].Runs < 50 && batsman[batsman2].Runs + ball.Runs >= 50)
                            batsman[batsman2].BallsFor50 = batsman[batsman2].Balls + 1;
                        if(batsman[batsman2].Runs < 100 && batsman[batsman2].Runs + ball.Runs >= 100)
                            batsman[batsman2].BallsFor100 = batsman[batsman2].Balls + 1;

                        int milestone = ((batsman[batsman2].Runs / 50) + 1) * 50;

                        if(batsman[batsman2].Runs < milestone && batsman[batsman2].Runs + ball.Runs >= milestone){
                            notes.Add(batsman2 + " " + milestone + " off " + (batsman[batsman2].Balls + 1) + " balls in " + TimeManager.Instance.GetMinutes(batsman[batsman2].TimeIn) + " min");
                            fifty = true;
                        }

                        batsman[batsman2].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman2) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        UpdateArcs(batsman2, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                        
                        batsman[batsman2].AddRatio(PlayerDescriptionManager.Instance.List[batsman2].BattingHand == PlayerDescription.HandType.Right, Ball.Instance.Direction, ball.Runs);
                        if(ball.Runs == 4) batsman[batsman2].Fours++;
                        else if(ball.Runs == 6) batsman[batsman2].Sixes++;
                    }

                    // In HongKongSixes a batsman past 30 runs retires while more than one wicket
                    // remains: the partnership is closed, a modal batsman chooser runs for each
                    // retired batsman at the crease, and the retirement counts as a wicket before
                    // the batsmen are reset.
                    if(instance.Mode == GameInstance.GameMode.HongKongSixes){
                        bool gr = false;
                        if(wickets < instance.Wickets - 1){
                            if(batsman[batsman1].Runs > 30){
                                batsman[batsman1].HowOut = "retired";
                                gr = true; 
                            }

                            if(batsman[batsman2].Runs > 30){
                                batsman[batsman2].HowOut = "retired";
                                gr = true;
                            }
                        }

                        if(gr && wickets == instance.Wickets - 1){
                            for(int i = 0; i < BattingOrder.Count; i++){
                                if(batsman.ContainsKey(BattingOrder[i]) && batsman[BattingOrder[i]].HowOut != null && batsman[BattingOrder[i]].HowOut.CompareTo("retired") == 0)
                                    batsman[BattingOrder[i]].HowOut = "";
                            }
                        }

                        if(gr){
                            Partnership.Add(CurrentPartnership);
                            CurrentPartnership = new PartnershipStatistics();

                            for(int i = 0; i < 2; i++){
                                if(batsman[instance.Batsman[i].Name].HowOut != null && batsman[instance.Batsman[i].Name].HowOut.CompareTo("retired") == 0){
                                    GameStateChooseBatsman state = new GameStateChooseBatsman(false);
                                    state.Parent = instance;

                                    // Blocks AddBall, pumping input, graphics and window events,
                                    // until the chooser clears GameState.Modal.
                                    GameState.Modal = true;
                                    while(GameState.Modal){
                                        state.Update(1.5f, 1.5f);
                                        global::Utility.Input.SDL.Update();
                                        global::Utility.Graphics.OpenGL.Update();
                                        Application.DoEvents();
                                    }
                                }
                            }

                            CurrentPartnership.Batter1 = instance.Batsman[0].Name;
                            CurrentPartnership.Batter2 = instance.Batsman[1].Name;

                            wickets++;

                            instance.ResetBatsman();
                        }
                    }
                    break;
                }

                // If a name has no entry the lookup throws; the catch leaves -1, which never
                // passes the checks below.
                int runsAfter1 = -1, runsAfter2 = -1;
                try{
                    runsAfter1 = batsman[batsman1].Runs;
                    runsAfter2 = batsman[batsman2].Runs;
                }
                catch(Exception){}

                // Only the highest milestone crossed by either batsman raises a notice, checked
                // from 150 down; moving from 98 to 152 shows the 150 notice only.
                if((runsAfter1 > 149 && runsBefore1 < 150) || (runsAfter2 > 149 && runsBefore2 < 150)){
                    GameStateNotify state = new GameStateNotify(".\\textures\\notice150.bmp");
                    state.Parent = instance;
                    
                    instance.State.Push(state);
                }
                else if((runsAfter1 > 99 && runsBefore1 < 100) || (runsAfter2 > 99 && runsBefore2 < 100)){
                    GameStateNotify state = new GameStateNotify(".\\textures\\notice100.bmp");
                    state.Parent = instance;
                    
                    instance.State.Push(state);
                }
                else if((runsAfter1 > 49 && runsBefore1 < 50) || (runsAfter2 > 49 && runsBefore2 < 50)){
                    GameStateNotify state = new GameStateNotify(".\\textures\\notice50.bmp");
                    state.Parent = instance;
                    
                    instance.State.Push(state);
                }

                // balls counts every delivery; worm only records the total after balls that kept
                // inc set.
                balls++;
                if(inc) worm.Add(runs);

                // ball.Runs is 0 here for a wicket, so the batsman and team totals stay as they
                // were; the wicket still counts as a legal ball.
                if(ball.Result == BallStatistics.BallResult.Wicket){
                    currentPartnership.Balls++;
                    if(facing1 == 0){
                        if(batsman[batsman1].Runs < 50 && batsman[batsman1].Runs + ball.Runs >= 50)
                            batsman[batsman1].BallsFor50 = batsman[batsman1].Balls + 1;
                        if(batsman[batsman1].Runs < 100 && batsman[batsman1].Runs + ball.Runs >= 100)
                            batsman[batsman1].BallsFor100 = batsman[batsman1].Balls + 1;
                        
                        batsman[batsman1].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman1) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        if(runs > 0)
                            UpdateArcs(batsman1, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                    }
                    else if(facing1 == 1){
                        if(batsman[batsman2].Runs < 50 && batsman[batsman2].Runs + ball.Runs >= 50)
                            batsman[batsman2].BallsFor50 = batsman[batsman2].Balls + 1;
                        if(batsman[batsman2].Runs < 100 && batsman[batsman2].Runs + ball.Runs >= 100)
                            batsman[batsman2].BallsFor100 = batsman[batsman2].Balls + 1;

                        batsman[batsman2].Runs += ball.Runs;
                        if(currentPartnership.Batter1.CompareTo(batsman2) == 0)
                            currentPartnership.Runs1 += ball.Runs;
                        else currentPartnership.Runs2 += ball.Runs;
                        if(runs > 0)
                            UpdateArcs(batsman2, ball.Runs, atrophy, (int)instance.Mode, Over.Count, RunRate);
                    }

                    runs += ball.Runs;
                    currentPartnership.Runs += ball.Runs;
                    validBalls++;

                    // Closes the partnership, records the fall of wicket and matches ball.ID
                    // against the names at the crease; the matched name is cleared, its HowOut
                    // takes the Aux text and lastFacing marks the end. If ball.ID matches neither
                    // name the wicket still counts.
                    if(runs > -1){
                        partnership.Add(currentPartnership);
                        currentPartnership = new PartnershipStatistics();

                        wickets++;
                        fow.Add(runs);
                        wormWicket.Add(runs);
                        if(batsman1.CompareTo(ball.ID) == 0){
                            lastFacing = 1; lastWicket = batsman1; batsman[batsman1].HowOut = ball.Aux;
                            batsman1 = "";
                        }
                        else if(batsman2.CompareTo(ball.ID) == 0){
                            lastFacing = 2; lastWicket = batsman2; batsman[batsman2].HowOut = ball.Aux;
                            batsman2 = "";
                        }
                    }

                    // At the last wicket in HongKongSixes, retired batsmen get HowOut cleared so
                    // they can come back in.
                    if(instance.Mode == GameInstance.GameMode.HongKongSixes && wickets == instance.Wickets - 1){
                        for(int i = 0; i < BattingOrder.Count; i++){
                            if(batsman.ContainsKey(BattingOrder[i]) && batsman[BattingOrder[i]].HowOut != null && batsman[BattingOrder[i]].HowOut.CompareTo("retired") == 0)
                                batsman[BattingOrder[i]].HowOut = "";
                        }
                    }
                }

                ball.Path = Ball.Instance.BowlPath;

                currentOver.Ball.Add(ball);
                
                overEnd = false;

                ball.Runs = hh;

                // In quick simulation an odd run count swaps the striker at once, using the
                // restored runs: a 3 swaps, a 4 does not.
                if(ball.Runs > 0){
                    if(instance.QuickSim && ball.Runs % 2 != 0)
                        facing = (facing + 1) % 2;
                }
            
                if(ball.Result == BallStatistics.BallResult.Wicket){
                    if(ball.Runs > 0)
                        ball.Runs = 0;
                }

                // The over in progress joins the bowler's overs only long enough for Recalculate
                // and the event commentary to see this ball; it is removed again below and added
                // for good only when the over closes.
                bowler[instance.Bowler.Name].Over.Add(currentOver);
                bowler[instance.Bowler.Name].Recalculate();

                List<string> eventCommentary = CommentaryManager.Instance.GetEventCommentary(ball, instance);

                if(eventCommentary != null){
                    string batter = instance.Batsman[facing1].Name;
                    string hasHundred = "";
                    // Whole hundreds of the striker's score pick the word: 100 to 199 gives
                    // "hundred", up to "quadruple hundred" for 400 to 499; above that it stays
                    // empty.
                    if(instance.InningStatistics[instance.InningNumber].Batsman[batter].Runs > 99){
                        int hundredX = instance.InningStatistics[instance.InningNumber].Batsman[batter].Runs / 100;

                        if(hundredX == 1) hasHundred = "hundred";
                        else if(hundredX == 2) hasHundred = "double hundred";
                        else if(hundredX == 3) hasHundred = "triple hundred";
                        else if(hundredX == 4) hasHundred = "quadruple hundred";
                    }

                    string hasPHundred = "";
                    if(instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs > 99){
                        int hundredX = instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs / 100;

                        if(hundredX == 1) hasPHundred = "phundred";
                        else if(hundredX == 2) hasPHundred = "double phundred";
                        else if(hundredX == 3) hasPHundred = "triple phundred";
                        else if(hundredX == 4) hasPHundred = "quadruple phundred";
                    }
                    // Scores rounded down to a multiple of 50: 137 gives "100".
                    string py = (instance.InningStatistics[instance.InningNumber].Batsman[batter].Runs / 50 * 50) + "";
                    string pyp = (instance.InningStatistics[instance.InningNumber].CurrentPartnership.Runs / 50 * 50) + "";
                    commentary.Add("");
                    for(int qq = 0; qq < eventCommentary.Count; qq++){
                        eventCommentary[qq] = eventCommentary[qq].Replace("#HUNDRED", hasHundred);
                        eventCommentary[qq] = eventCommentary[qq].Replace("#PARTNERSHIP_HUNDRED", hasPHundred);
                        eventCommentary[qq] = eventCommentary[qq].Replace("#FIFTY", py);
                        eventCommentary[qq] = eventCommentary[qq].Replace("#PARTNERSHIP_FIFTY", pyp);
                    
                        eventCommentary[qq] = eventCommentary[qq].Replace("#BATSMAN", Strip(instance.Batsman[facing1].Name));
                        eventCommentary[qq] = eventCommentary[qq].Replace("#NONSTRIKER", Strip((instance.Batsman[0].Name.Equals(instance.Batsman[facing1].Name))?instance.Batsman[1].Name:instance.Batsman[0].Name));
                        eventCommentary[qq] = eventCommentary[qq].Replace("#BOWLER", Strip(instance.Bowler.Name));
                        eventCommentary[qq] = eventCommentary[qq].Replace("<", ",");

                        if(eventCommentary[qq].Length > 0){
                            if(OptionsManager.Instance.IsPCPL)
                                commentary.Add("[notice]" + eventCommentary[qq] + "[/notice]");
                            else
                                commentary.Add("* " + eventCommentary[qq]);
                        }
                    }
                    // A blank separator follows the notices unless the over or innings is ending,
                    // where the closing block adds its own.
                    if(validBalls < 6 && wickets < 10)
                        commentary.Add("");
                }


                bowler[instance.Bowler.Name].Over.Remove(currentOver);

                
                
                // Highlights are recorded only outside quick simulation; the replay file is
                // created on the first highlight, named from the game's unique ID and innings
                // number. At most one highlight is recorded per ball, in the order four, six,
                // wicket, milestone.
                if(OptionsManager.Instance.SaveHighlights && !instance.QuickSim){
                    if(GameInstance.Suite == null){
                        instance.InningStatistics[instance.InningNumber].ReplayFile = Game.APPFOLDER + "\\replays\\" + instance.UniqueID + "-" + instance.InningNumber + ".rep";
                        GameInstance.Suite = new ReplaySuite(instance.InningStatistics[instance.InningNumber].ReplayFile, FileMode.Create);
                    }

                    if((Ball.Instance.WasBoundary && !Ball.Instance.WasSix) || (ball.Result == BallStatistics.BallResult.FourNoBalls || ball.Result == BallStatistics.BallResult.FourWides))
                        GameInstance.Suite.Update(instance, ReplayBatch.Highlight.Four);
                    else if(Ball.Instance.WasBoundary && Ball.Instance.WasSix)
                        GameInstance.Suite.Update(instance, ReplayBatch.Highlight.Six);
                    else if(ball.Result == BallStatistics.BallResult.Wicket)
                        GameInstance.Suite.Update(instance, ReplayBatch.Highlight.Wicket);
                    else if(fifty)
                        GameInstance.Suite.Update(instance, ReplayBatch.Highlight.Milestone);
                }
                
                // The over closes on six legal balls or the tenth wicket. Only the six-ball case
                // counts a completed over and swaps the striker; an all-out short over is still
                // stored with its balls.
                if(validBalls >= 6 || wickets >= 10){

                    if(!bowler.ContainsKey(instance.Bowler.Name)){
                        bowler.Add(instance.Bowler.Name, new BowlerStatistics());
                    }

                    if(GameInstance.VERBOSE) GameInstance.NOPLn("UPDATED BOWLER: " + instance.Bowler.Name);
                    bowler[instance.Bowler.Name].Over.Add(currentOver);
                    lastBowler = instance.Bowler.Name;
                    if(validBalls >= 6){
                        overEnd = true;
                        validBalls = 0;
                        overs++;
                        facing = (facing + 1) % 2;
                    }

                    over.Add(currentOver);

                    currentOver = new OverStatistics();

                    // In these limited-overs modes the ball object and its models are replaced
                    // once the 34th over has been completed.
                    if(instance.Mode == GameInstance.GameMode.OneDay || instance.Mode == GameInstance.GameMode.Pro40 || instance.Mode == GameInstance.GameMode.Pro45){
                        if(over.Count == 34){
                            Ball.Instance.Model = null;
                            Ball.Instance.Model2 = null;
                            Ball.Instance = new Ball();
                        }
                    }

                 }
                 else overEnd = false;

                // In HongKongSixes with one wicket left, the striker index points to whichever of
                // the two batsmen is not out.
                if(instance.Mode == GameInstance.GameMode.HongKongSixes && wickets == instance.Wickets - 1){
                     if(String.IsNullOrEmpty(Batsman[instance.Batsman[0].Name].HowOut)){
                        facing = 0;
                    }
                    else {
                        facing = 1;
                    }
                }

                // Recalculated after the temporary over was removed or the closed over added, so
                // the figures match the stored overs.
                bowler[instance.Bowler.Name].Recalculate();

                if(overEnd){
                    // Over count, ball age and pitch deterioration advance only on a six-ball over
                    // end, not when the tenth wicket closes a short over.
                    instance.over++;
                    instance.BallAge += 1;
                    instance.deteriorate += instance.PitchDescription.Deteriorate / 90.0f;

                    string asks = "";

                    // Outside Test mode in a later innings, the required rate uses the static
                    // overload against the first innings' total and completed overs: chasing 250
                    // at 200 after 40 of 50 overs gives 50 * 6 / 60 = 5.00.
                    if(instance.Mode != GameInstance.GameMode.Test && instance.InningNumber > 0){
                        float required = RequiredRunRate(instance.InningStatistics[instance.InningNumber].Runs, instance.InningStatistics[0].Runs, instance.InningStatistics[instance.InningNumber].Over.Count * 6, instance.MaximumOvers * 6);
                        asks = ", RRR: " + required.ToString("f2");
                    }

                    commentary.Add("");
                    if(OptionsManager.Instance.IsPCPL)
                        commentary.Add("[overend]End of over " + (over.Count) + " (" + over[over.Count - 1].Runs + " runs) " + TeamManager.Instance.BattingTeam + " " + Runs + " / " + Wickets + " (RR: " + RunRate.ToString("f2") + asks + ")[/overend]");
                    else
                        commentary.Add("[ End of over " + (over.Count) + " (" + over[over.Count - 1].Runs + " runs) " + TeamManager.Instance.BattingTeam + " " + Runs + " / " + Wickets + " (RR: " + RunRate.ToString("f2") + asks + ") ]");

                    // The "requires N runs" line needs both a positive runs target and a positive
                    // required rate.
                    if(instance.Mode != GameInstance.GameMode.Test && instance.InningNumber > 0 && instance.InningStatistics[instance.InningNumber].RequiredRuns(instance) > 0 && instance.InningStatistics[instance.InningNumber].RequiredRunRate(instance) > 0){
                        string req = TeamManager.Instance.BattingTeam + " requires " + instance.InningStatistics[instance.InningNumber].RequiredRuns(instance) + " runs to win at " + instance.InningStatistics[instance.InningNumber].RequiredRunRate(instance).ToString("f2") + " runs per over";
                        if(OptionsManager.Instance.IsPCPL)
                            commentary.Add("[event]" + req + "[/event]");
                        else 
                            commentary.Add(req);
                    }

                    commentary.Add("");

                    // The scorecard lists both batsmen, the striker marked '*' and shown first,
                    // beside the current and previous bowler as overs-maidens-runs-wickets, each
                    // column padded to its longer entry.
                    string batStr = (!String.IsNullOrEmpty(batsman1))?Strip(batsman1):"";
                    string nonBatStr = (!String.IsNullOrEmpty(batsman2))?Strip(batsman2):"";
                    string bowStr = Strip(instance.Bowler.Name);
                    // The previous bowler appears only when prevBowler names a bowler with an
                    // entry.
                    string prevStr = Strip((prevBowler != null && Bowler.ContainsKey(prevBowler) && prevBowler.Length > 0)?prevBowler:"");

                    int batStrMax = System.Math.Max(batStr.Length, nonBatStr.Length) + 5;
                    int bowStrMax = System.Math.Max(bowStr.Length, prevStr.Length) + 5;

                    string stat11 = (Batsman.ContainsKey(batsman1))?(Pad(batsman1, batStrMax) + " " + Batsman[batsman1].Runs + ((facing == 0)?"*":"") + " (" + (Batsman[batsman1].Balls + "b " + Batsman[batsman1].Fours + "x4 " + Batsman[batsman1].Sixes + "x6") + ")"):"";
                    string stat12 = (Batsman.ContainsKey(batsman2))?(Pad(batsman2, batStrMax) + " " + Batsman[batsman2].Runs + ((facing == 1)?"*":"") + " (" + (Batsman[batsman2].Balls + "b " + Batsman[batsman2].Fours + "x4 " + Batsman[batsman2].Sixes + "x6") + ")"):"";
                    string stat13 = Pad(instance.Bowler.Name, bowStrMax) + " " + Bowler[instance.Bowler.Name].Over.Count + "-" + Bowler[instance.Bowler.Name].Maidens + "-" + Bowler[instance.Bowler.Name].Runs + "-" + Bowler[instance.Bowler.Name].Wickets;
                    string stat14 = (prevStr.Length > 0)?(Pad(prevBowler, bowStrMax) + " " + Bowler[prevBowler].Over.Count + "-" + Bowler[prevBowler].Maidens + "-" + Bowler[prevBowler].Runs + "-" + Bowler[prevBowler].Wickets):"";

                    if(facing == 1){
                        string tmp = stat11; stat11 = stat12; stat12 = tmp;
                    }

                    batStrMax = System.Math.Max(stat11.Length, stat12.Length);

                    stat11 = Pad(stat11, batStrMax);
                    stat12 = Pad(stat12, batStrMax);

                    string stat1 = stat11 + "     " + stat13;
                    string stat2 = stat12 + "     " + stat14;

                    bowStrMax = System.Math.Max(stat1.Length, stat2.Length);

                    stat1 = Pad(stat1, bowStrMax);
                    stat2 = Pad(stat2, bowStrMax);

                    if(OptionsManager.Instance.IsPCPL){
                        Commentary.Add("[scores]" + stat1);
                        Commentary.Add(stat2 + "[/scores]");
                    }
                    else {
                        Commentary.Add("[ " + stat1 + " ]");
                        Commentary.Add("[ " + stat2 + " ]");
                        commentary.Add("");
                    }

                }


            
            // Commentary audio is queued only in normal play outside quick simulation, and only
            // when the commentary volume is above 0.01.
            if(instance.IsPracticing == GameInstance.PracticeMode.None && !instance.QuickSim){
                TransformQueue(ref audio);
                if(OptionsManager.Instance.CommentaryVolume > 0.01f)
                    GameEngine.Resources.Sound.SoundManager.Instance.Queue(audio);
            }
        }
        #endregion
 
        #region Required Data Access
        /// <summary>
        /// Gets or sets whether the batsman who is facing has been changed due to a run out
        /// </summary>
        public int LastFacing{
            get{return(lastFacing);}
            set{lastFacing = value;}
        } 

        /// <summary>
        /// Gets or sets the name of the last batsperson to be dismissed
        /// </summary>
        public string LastWicket{
            get{return(lastWicket);}
            set{lastWicket = value;}
        } 

        /// <summary>
        /// Gets the last ball bowled
        /// </summary>
        public BallStatistics LastBall{
            get{return(lastBall);}
        }

        /// <summary>
        /// Gets or sets the number of balls bowled thus far
        /// </summary>
        public int ValidBalls{
            get{return(validBalls);}
            set{validBalls = value;}
        }

        /// <summary>
        /// Gets the current runrate for the innings thus far
        /// </summary>
        public float RunRate{
            get{
                // Runs per six legal balls, counting each completed over as six plus the legal
                // balls of the current over: 45 runs after 7.3 overs (45 balls) gives 6.00. No
                // balls gives 0.
                int b = over.Count * 6 + validBalls;
                if(b == 0) return(0);
                return((float)(runs * 6) / (float)b);
            }
        }

        /// <summary>
        /// Gets the current run rate of the last 30 balls
        /// </summary>
        public float WindowRunRate{
            get{
                // Runs of the last five completed overs per six balls, with the ball count capped
                // at 30: after 3 overs, 27 runs give 27 / 18 * 6 = 9.00.
                int b = System.Math.Min(30, over.Count * 6);

                int r = 0;
                for(int i = System.Math.Max(0, over.Count - 5); i < over.Count; i++){
                    r += over[i].Runs;
                }

                if(b == 0) return(0);

                return((float)r/(float)b*6);
            }
        }

        /// <summary>
        /// Projects the total score for the current batting team
        /// </summary>
        /// <param name="instance">The instance to use as a base</param>
        /// <returns>The projected score</returns>
        /// <remarks>Should the innings not be completed it calculates the projected score by the total equals overs remaining times current runrate</remarks>
        public int ProjectRuns(GameInstance instance){
            // The current over is appended so CountValidBalls includes its legal balls, then
            // removed again. Projection is runs plus runs per legal ball times balls left: 100
            // runs from 120 balls in a 50-over game gives 100 + 100/120 * 180 = 250. With no legal
            // balls it returns -1.
            Over.Add(currentOver);
            int b = instance.MaximumOvers * 6 - CountValidBalls;
            float proj = (CountValidBalls > 0) ? (int)(runs + (float)runs / (float)CountValidBalls * (float)(b)) : (-1f);
            Over.Remove(currentOver);
            return((int)proj);
        }

        /// <summary>
        /// Gets the number of runs required for the chasing team to win
        /// </summary>
        /// <param name="instance">The instance to use as a base</param>
        /// <returns>The number of runs required for the chasing team to win</returns>
        public int RequiredRuns(GameInstance instance){
            Over.Add(currentOver);
            // Target is the first innings' total plus one: 250 against 200 gives 51. Zero or below
            // means the target has been reached.
            int req = instance.InningStatistics[0].Runs + 1 - Runs;
            Over.Remove(currentOver);
            return(req);
        }

        /// <summary>
        /// Calculate the required runrate for the chasing team to win with all out / maximum overs
        /// </summary>
        /// <param name="instance">The instance to use as the base value</param>
        /// <returns>The required rate of runs per over to win</returns>
        /// <remarks>If the value is negative it indicates that the chasing team has already won</remarks>
        public float RequiredRunRate(GameInstance instance){
            int runsRemaining = RequiredRuns(instance);
            // Balls remaining come from completed overs only. Returns -1 when none remain;
            // otherwise runs needed per six balls, which turns negative once the target is passed.
            int ballsRemaining = instance.MaximumOvers * 6 - instance.InningStatistics[instance.InningNumber].CountValidBalls;
            if(ballsRemaining < 1)
                return(-1.0f);
            float req = ((float)runsRemaining / (float)ballsRemaining) * 6.0f;
            return(req);
        }

        #endregion

        #region Utility
        public static float RequiredRunRate(int runsScored, int runsTotal, int ballsBowled, int ballsTotal){
            // Runs still needed per six remaining balls: 250 and 200 with 240 of 300 balls bowled
            // gives 50 * 6 / 60 = 5.0. With no balls remaining it returns the run difference
            // itself.
            if(ballsTotal - ballsBowled > 0){
                return((float)((runsTotal - runsScored) * 6) / (float)(ballsTotal - ballsBowled));
            }
            return(runsTotal - runsScored);
        }
        
        /// <summary>
        /// Counts the number of runs scored from the specified over
        /// </summary>
        /// <param name="over">The number of runs to total</param>
        /// <returns>The runs scored from the specified over</returns>
        public int CountRuns(int over){
            int r = 0;
            // Sums the first over overs, capped at the number completed; 0 or a negative value
            // gives 0.
            for(int i = 0; i < System.Math.Min(Over.Count, over); i++)
                r += Over[i].Runs;
            return(r);
        }

        /// <summary>
        /// Counts the number of runs scored from the specified over
        /// </summary>
        /// <param name="start">The index to start at</param>
        /// <param name="overs">The number of overs to check</param>
        /// <returns>The runs scored during the specific overs</returns>
        public int CountRuns(int start, int overs){
            int r = 0;
            // A window of overs starting at start; indices past the end are skipped, so start 8
            // and overs 5 with 10 completed sums overs 8 and 9. start must not be negative.
            for(int i = start; i < start + overs; i++){
                if(i < Over.Count)
                    r += Over[i].Runs;
            }
            return(r);
        }

        public int CountWickets(int over){
            int r = 0;
            // Wicket counterpart of CountRuns: sums the first over overs, capped at the number
            // completed.
            for(int i = 0; i < System.Math.Min(Over.Count, over); i++)
                r += Over[i].Wickets;
            return(r);
        }

        /// <summary>
        /// Counts the number of wickets taken during the specified overs
        /// </summary>
        /// <param name="start">The index to start at</param>
        /// <param name="overs">The number of overs to check</param>
        /// <returns>The wickets taken during the specific overs</returns>
        public int CountWickets(int start, int overs){
            int r = 0;
            // A window of overs from start, skipping indices past the end; start must not be
            // negative.
            for(int i = start; i < start + overs; i++){
                if(i < Over.Count)
                    r += Over[i].Wickets;
            }
            return(r);
        }

        #endregion
    }
}
