/*
 * Keeps every player's description in one name-keyed dictionary, reached through the lazily
 * created Instance, and moves those records between memory and three text formats. The formats are
 * a roster file (Load, Save(string)), a longer per-player record followed by career blocks
 * (LoadSingle, Save(StreamWriter, string)), and four CSV files joined on the player name (Import,
 * Export). Career totals are read from the batting_history and bowling_history tables, filtered by
 * player and game mode. TrainAll trains players outside the two named teams and may injure them.
 * The active bowler and batsman names resolve through GetDescription, which adds an empty
 * description for any unknown name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using GameEngine;
using GameEngine.Database;
using Cricket.Main;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Field positions in each text format are fixed by index, so a reader and its writer must
    /// change together: LoadSingle pairs with Save(StreamWriter, string), Load with Save(string),
    /// and Import with Export.
    /// </summary>
    public class PlayerDescriptionManager
    {
        #region Attributes

        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read. The constructor
        /// is public, so other instances can exist beside this one.
        /// </summary>
        private static PlayerDescriptionManager manager = null;
        /// <summary>
        /// Descriptions keyed by player name. Every loader skips empty names and keeps the first
        /// entry for a repeated name, while UpdatePlayer and Import with overwrite replace existing
        /// entries.
        /// </summary>
        protected Dictionary<string,PlayerDescription> list;
        /// <summary>
        /// Names of the current bowler and batsman. Both start empty, so reading the matching
        /// description before a name is set adds an entry under the empty name, which Save(string)
        /// later skips.
        /// </summary>
        private string activeBowler = "";
        private string activeBatsman = "";

        #endregion

        #region Accessors

        /// <summary>
        /// Doubles every double quote because the queries below wrap the name in double quotes; for
        /// example a"b becomes a""b. A null name becomes an empty string rather than throwing.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Counts this player's batting_history rows in the given mode whose not_out column is 0,
        /// so not-out rows are left out of the count. The mode is sent as its integer value.
        /// </summary>
        public int GetInnings(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main","select count(*) from batting_history where player = \"" + EscapeSql(name) + "\" and not_out = 0 and mode = " + (int)mode);
            // Reads the first column of the first row. A null result, no rows, or a value whose
            // text is empty all give 0, so int.Parse only sees non-empty text; every query method
            // below ends the same way.
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Sums runs over every batting_history row for the player and mode, with no not_out
        /// filter, unlike GetInnings.
        /// </summary>
        public int GetRuns(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select sum(runs) from batting_history where player = \"" + EscapeSql(name) + "\" and mode = " + (int)mode);
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Same query shape as GetRuns but over bowling_history, so the summed runs are those
        /// recorded against the player as a bowler.
        /// </summary>
        public int GetRunsConceded(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select sum(runs) from bowling_history where player = \"" + EscapeSql(name) + "\" and mode = " + (int)mode);
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Sums the wickets column of bowling_history for the player and mode.
        /// </summary>
        public int GetWickets(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select sum(wickets) from bowling_history where player = \"" + EscapeSql(name) + "\" and mode = " + (int)mode);
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Counts innings with 50 to 99 runs. The test runs&gt;49 and runs&lt;100 admits 50 and 99
        /// and leaves 100 to GetHundreds, so no score is counted by both.
        /// </summary>
        public int GetFifites(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select count(*) from batting_history where player = \"" + EscapeSql(name) + "\" and mode = " + (int)mode + " and runs>49 and runs<100");
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Counts innings of 100 runs or more; a score of 99 is counted by GetFifites instead.
        /// </summary>
        public int GetHundreds(string name, GameInstance.GameMode mode)
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select count(*) from batting_history where player = \"" + EscapeSql(name) + "\" and mode = " + (int)mode + " and runs>99");
            if (result != null && result.Count > 0 && result[0][0].ToString().Length > 0)
                return int.Parse(result[0][0].ToString());
            return 0;
        }

        /// <summary>
        /// Gets the singleton instance of Player Descriptions.
        /// </summary>
        /// <returns>PlayerDescriptionManager.</returns>
        public static PlayerDescriptionManager Instance
        {
            // Creates the shared manager on first access and returns the same object afterwards.
            // The new manager starts with an empty dictionary until a loader fills it.
            get
            {
                if (manager == null)
                    manager = new PlayerDescriptionManager();
                return manager;
            }
        }

        /// <summary>
        /// Trains every known player whose team is not Custom and who is in neither team1 nor
        /// team2, then rolls each of them for injury over the elapsed time. Both team names must be
        /// keys of TeamManager's TeamList, or the lookup throws.
        /// </summary>
        public void TrainAll(String team1,String team2, GameInstance parent)
        {
            // Iterates the singleton's dictionary through Instance, not this object's own list, so
            // it acts on the shared roster whichever manager it is called on.
            foreach ( string p in Instance.List.Keys )
            {
                string t = TeamManager.Instance.GetPlayerTeam(p);
                // Players with no team, where GetPlayerTeam returns null, and players on Custom
                // teams are skipped entirely.
                if ( t != null && TeamManager.Instance.TeamList[t].Type != Team.TeamType.Custom )
                {
                    bool active = false;
                    // Players in either team of this match are neither trained nor rolled for
                    // injury.
                    if ( TeamManager.Instance.TeamList[team1].Players.Contains(p) || TeamManager.Instance.TeamList[team2].Players.Contains(p) )
                        active = true;

                    if ( !active )
                    {
                        Instance.List[p].Train();

                        // Captured before ApplyInjury so that a new injury can be told apart from
                        // one the player already had.
                        string oldInjury = Instance.List[p].InjuryType;

                        // The elapsed time passed on is careerDay minus prevCareerDay divided by
                        // 7.0, so a difference of 14 gives 2.0 and a difference of 3 gives about
                        // 0.43.
                        Instance.List[p].ApplyInjury(parent.Mode,(parent.careerDay-parent.prevCareerDay)/7.0f,parent);
                        // Shows a notice only for a description with IsPlayer set whose injury
                        // type was null or empty before and differs now. The text adds "s" to week
                        // when InjuryTime is above 1, so 1 gives "1 week" and 3 gives "3 weeks".
                        if (String.IsNullOrEmpty(oldInjury) && oldInjury != Instance.List[p].InjuryType && Instance.List[p].IsPlayer )
                            parent.ModalMessage("["+p+"] has been injured: " + Instance.List[p].InjuryType + ". He will be out for " + Instance.List[p].InjuryTime + " week"+(Instance.List[p].InjuryTime>1?"s":"")+".", "NOTICE!");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the description of the player at the given index.
        /// </summary>
        /// <param name="idx">The player index.</param>
        /// <returns>PlayerDescription if found, null otherwise.</returns>
        public PlayerDescription GetDescription(int idx)
        {
            // Walks the keys in the dictionary's enumeration order until the counter reaches idx,
            // so each call costs up to one full pass. A negative or too-large idx falls through to
            // null.
            int at = 0;
            foreach ( string a in this.list.Keys )
            {
                if ( at == idx )
                    return this.list[a];
                at++;
            }
            return null;
        }

        /// <summary>
        /// Gets the name of the player at the given index.
        /// </summary>
        /// <param name="idx">The player index.</param>
        /// <returns>The player name if found, empty otherwise.</returns>
        public String GetPlayer(int idx)
        {
            // Same positional walk as GetDescription(int), so the same idx names the same entry
            // while the dictionary is unchanged. An index outside the range returns the empty
            // string instead of null.
            int at = 0;
            foreach (string a in this.list.Keys)
            {
                if (at == idx)
                    return a;
                at++;
            }
            return "";
        }

        #endregion

        #region Mutators

        /// <summary>
        /// Starts with an empty dictionary; nothing is present until one of the loaders or
        /// UpdatePlayer adds entries.
        /// </summary>
        public PlayerDescriptionManager()
            : base()
        {
            list = new Dictionary<string, PlayerDescription>();
        }

        /// <summary>
        /// Gets the description of the referenced player.
        /// </summary>
        /// <param name="name">The player name.</param>
        /// <returns>PlayerDescription if found, null otherwise.</returns>
        public PlayerDescription GetDescription(string name)
        {
            // Adds a fresh empty description for an unknown name. This overload therefore returns
            // a description for any non-null name and can grow the dictionary as a side effect.
            if (!list.ContainsKey(name))
                list.Add(name, new PlayerDescription());
            return list[name];
        }

        /// <summary>
        /// Gets or sets the list of player descriptions.
        /// </summary>
        public Dictionary<string, PlayerDescription> List
        {
            // Hands out the dictionary itself, so changes made through it affect this manager. The
            // setter replaces it wholesale, and every method here then works on the new
            // dictionary.
            get { return list; }
            set { list = value; }
        }

        /// <summary>
        /// Resolves the current bowler's name through GetDescription(string), so an unknown or
        /// empty name creates an entry rather than returning null.
        /// </summary>
        public PlayerDescription ActiveBowlerDescription
        {
            get { return GetDescription(activeBowler); }
        }

        public PlayerDescription ActiveBatsmanDescription
        {
            get { return GetDescription(activeBatsman); }
        }

        /// <summary>
        /// Stores only the name. The description is looked up each time ActiveBowlerDescription is
        /// read, so a later UpdatePlayer for that name is seen.
        /// </summary>
        public string ActiveBowler
        {
            get { return activeBowler; }
            set { activeBowler = value; }
        }

        public string ActiveBatsman
        {
            get { return activeBatsman; }
            set { activeBatsman = value; }
        }

        /// <summary>
        /// Updates the player.
        /// </summary>
        /// <param name="name">The name of the player.</param>
        /// <param name="player">The desciption of the player.</param>
        public void UpdatePlayer(string name, PlayerDescription player)
        {
            // Inserts or replaces, so the given object becomes the entry for the name either way.
            if (list.ContainsKey(name))
                list[name] = player;
            else
                list.Add(name, player);
        }

        /// <summary>
        /// Removes the player.
        /// </summary>
        /// <param name="name">The player name.</param>
        public void RemovePlayer(string name)
        {
            // Removing a name that is not held does nothing.
            if (list.ContainsKey(name))
                list.Remove(name);
        }

        /// <summary>
        /// Loads all player names from the provided file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>String[] of player names.</returns>
        public static List<String> LoadNames(string filename)
        {
            // Reads only names from a roster-style file. The first line holds the count of player
            // lines that follow, and the first comma-separated field of each, with quotes removed,
            // is taken as the name.
            List<String> names = new List<String>();
            StreamReader dat = new StreamReader(filename);
            // A non-numeric first line makes int.Parse throw. A file with fewer lines than the
            // count makes ReadLine return null, and the Split on it then throws.
            int numPlayers = int.Parse(dat.ReadLine());
            for (int i = 0; i < numPlayers; i++)
            {
                string[] sDat = dat.ReadLine().Split(new char[] { ',' });
                for (int t = 0; t < sDat.Length; t++)
                {
                    // Deletes every double-quote character, one at a time, from each field; for
                    // example "abc" becomes abc. The comma split has already happened, so a comma
                    // inside quotes still divides the field.
                    while (sDat[t].IndexOf("\"") != -1)
                        sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);
                }
                string name = sDat[0];
                // A line with an empty first field still counts toward numPlayers but adds no
                // name.
                if (name.Length > 0) names.Add(name);
            }
            dat.Close();
            return names;
        }

        /// <summary>
        /// Reads one player record as Save(StreamWriter, string) writes it: a comma-separated line
        /// of up to 74 fields, then a line with the number of careers and, for each career, a mode
        /// line followed by what CareerDescription.Load consumes. The caller owns the reader and
        /// its position.
        /// </summary>
        public void LoadSingle(StreamReader dat)
        {
            string line = dat.ReadLine();
            // A null, empty or comma-free line is treated as no record. Nothing else is read, so
            // any career lines that would follow are left unconsumed.
            if (line != null && line.Length > 0 && line.IndexOf(',') != -1)
            {
                string[] sDat = line.Split(new char[] { ',' });

                // Quote removal as in LoadNames, applied to every field before parsing.
                for (int t = 0; t < sDat.Length; t++)
                {
                    while (sDat[t].IndexOf("\"") != -1)
                        sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);
                }
                // Fields 0 to 21 must be present and parse. Fields from 22 on are read only when
                // the line is long enough and otherwise take the defaults shown, so shorter
                // records still load.
                string name = sDat[0];
                string bowlerType = sDat[1].ToLower();
                float minSpeed = float.Parse(sDat[2]);
                float maxSpeed = float.Parse(sDat[3]);
                float swingOff = float.Parse(sDat[4]);
                float swingLeg = float.Parse(sDat[5]);
                float seamOff = float.Parse(sDat[6]);
                float seamLeg = float.Parse(sDat[7]);
                float spinOff = float.Parse(sDat[8]);
                float spinLeg = float.Parse(sDat[9]);
                // Parsed as a float, truncated and capped at 100: "87.6" gives 87 and "140" gives
                // 100. Load parses the same field with int.Parse instead.
                int skill = (int)Math.Min(100, float.Parse(sDat[10]));
                float height = float.Parse(sDat[11]);
                String bowlingHand = sDat[12].ToLower();
                String battingHand = sDat[13].ToLower();
                float power = float.Parse(sDat[14]);
                // Timing is clamped to 5..100, so 2 loads as 5 and 130 loads as 100.
                float timing = Math.Max(5, Math.Min(100, float.Parse(sDat[15])));
                float pitchSpeed = float.Parse(sDat[16]);
                float accuracy = float.Parse(sDat[18]);
                float fieldSpeed = float.Parse(sDat[19]);
                // Field 17 is throwing strength and field 18 accuracy, the order in which Save
                // writes ThrowStrength before Accuracy.
                float throwingStrength = float.Parse(sDat[17]);
                float fitness = float.Parse(sDat[20]);
                float rash = 0;

                // Only the exact text 1 sets Lockable; any other value, including an empty field,
                // leaves it false.
                bool lock_ = (sDat[21].CompareTo("1") == 0);

                float vsPace = 1f;
                float vsSpin = 1f;
                // Without the versus fields, both modifiers default to 1.
                if (sDat.Length > 23)
                {
                    vsPace = float.Parse(sDat[23]);
                    vsSpin = float.Parse(sDat[24]);
                }

                // Default ODI strike rate used when the record has no field 25.
                float snODI = 80;
                if (sDat.Length > 25)
                    snODI = float.Parse(sDat[25]);

                // A value of -1 marks no preferred position. Both positions are read only when
                // field 27 exists.
                int preferredBattingPosition = -1;
                int preferredBowlingPosition = -1;

                if (sDat.Length > 27)
                {
                    preferredBattingPosition = int.Parse(sDat[26]);
                    preferredBowlingPosition = int.Parse(sDat[27]);
                }

                // Missing flags default to false and missing numbers to the values shown, for
                // instance placement 40 and reflexes 100.
                bool isIndian = sDat.Length > 28 && sDat[28].CompareTo("1") == 0;
                int skinColour = sDat.Length > 29 ? int.Parse(sDat[29]) : 0;
                float placement = sDat.Length > 30 ? float.Parse(sDat[30]) : 40;
                float reflexes = sDat.Length > 31 ? float.Parse(sDat[31]) : 100;
                bool isPlayer = sDat.Length > 32 ? sDat[32] == "1" : false;
                int level = sDat.Length > 33 ? int.Parse(sDat[33]) : 0;
                float xp = sDat.Length > 34 ? float.Parse(sDat[34]) : 0;
                float nextXp = sDat.Length > 35 ? float.Parse(sDat[35]) : 0;
                int points = sDat.Length > 36 ? int.Parse(sDat[36]) : 0;
                float offBack = sDat.Length > 37 ? float.Parse(sDat[37]) : 0;
                float offFront = sDat.Length > 38 ? float.Parse(sDat[38]) : 0;

                // Fields 39 to 45 hold the training allocation, in the order Save writes
                // TrainTime, TrainBatting, TrainBowling, TrainCardio, TrainFielding, TrainStretch
                // and TrainWeights.
                int time = sDat.Length > 39 ? int.Parse(sDat[39]) : 0;
                int batting = sDat.Length > 40 ? int.Parse(sDat[40]) : 0;
                int bowling = sDat.Length > 41 ? int.Parse(sDat[41]) : 0;
                int cardio = sDat.Length > 42 ? int.Parse(sDat[42]) : 0;
                int fielding = sDat.Length > 43 ? int.Parse(sDat[43]) : 0;
                int stretch = sDat.Length > 44 ? int.Parse(sDat[44]) : 0;
                int weights = sDat.Length > 45 ? int.Parse(sDat[45]) : 0;

                // Fields 46 to 53 carry form and injury state. An absent injury type loads as the
                // empty string.
                float batForm = sDat.Length > 46 ? float.Parse(sDat[46]) : 0;
                float bowlForm = sDat.Length > 47 ? float.Parse(sDat[47]) : 0;
                float injHigh = sDat.Length > 48 ? float.Parse(sDat[48]) : 0;
                float injMid = sDat.Length > 49 ? float.Parse(sDat[49]) : 0;
                float injLow = sDat.Length > 50 ? float.Parse(sDat[50]) : 0;
                float injury = sDat.Length > 51 ? float.Parse(sDat[51]) : 0;
                float injTime = sDat.Length > 52 ? float.Parse(sDat[52]) : 0;
                string injType = sDat.Length > 53 ? sDat[53] : "";

                int money = sDat.Length > 54 ? int.Parse(sDat[54]) : 0; ;
                // History, equipment, durability, max durability and the three injury fields are
                // ';'-joined lists as Store and Save build them; they are split further below.
                string history = sDat.Length > 55 ? sDat[55] : "";
                string equipment = sDat.Length > 56 ? sDat[56] : "";
                string durability = sDat.Length > 57 ? sDat[57] : "";
                float popularity = sDat.Length > 58 ? float.Parse(sDat[58]) : 0;
                float qualityOfLife = sDat.Length > 59 ? float.Parse(sDat[59]) : 0;
                string maxDurability = sDat.Length > 60 ? sDat[60] : "";
                float startXp = sDat.Length > 61 ? float.Parse(sDat[61]) : 0;
                float prevXp = sDat.Length > 62 ? float.Parse(sDat[62]) : 0;
                int age = sDat.Length > 63 ? int.Parse(sDat[63]) : 0;
                string nationality = sDat.Length > 64 ? sDat[64] : "";
                string injuryHistory = sDat.Length > 65 ? sDat[65] : "";
                string injuryDate = sDat.Length > 66 ? sDat[66] : "";
                string injuryDur = sDat.Length > 67 ? sDat[67] : "";
                float scoreBatting = sDat.Length > 68 ? float.Parse(sDat[68]) : 0;
                float scoreBowling = sDat.Length > 69 ? float.Parse(sDat[69]) : 0;
                bool isCap = sDat.Length > 70 ? sDat[70] == "1" : false;
                int captainMatches = sDat.Length > 71 ? int.Parse(sDat[71]) : 0;
                int bowlingAction = sDat.Length > 72 ? int.Parse(sDat[72]) : 0;
                bool deathBowler = sDat.Length > 73 ? sDat[73] == "1" : false;
                if (deathBowler)
                    Console.Write("");
                bool keeperN = false;
                // A keeper is marked by an asterisk in field 22. An empty or missing field means
                // not a keeper.
                if (sDat.Length > 22 && sDat[22].CompareTo("*") == 0)
                    keeperN = true;
                PlayerDescription player = new PlayerDescription();

                // The static PlayerDescription.Ignore flag is raised only for the type and hand
                // assignments and lowered straight after. A bowler type that matches none of the
                // six names leaves Type at its default.
                PlayerDescription.Ignore = true;
                if (bowlerType.CompareTo("fast") == 0)
                    player.Type = PlayerDescription.BowlerType.Fast;
                else if (bowlerType.CompareTo("mediumfast") == 0)
                    player.Type = PlayerDescription.BowlerType.MediumFast;
                else if (bowlerType.CompareTo("fastmedium") == 0)
                    player.Type = PlayerDescription.BowlerType.FastMedium;
                else if (bowlerType.CompareTo("medium") == 0)
                    player.Type = PlayerDescription.BowlerType.Medium;
                else if (bowlerType.CompareTo("offspin") == 0)
                    player.Type = PlayerDescription.BowlerType.OffSpin;
                else if (bowlerType.CompareTo("legspin") == 0)
                    player.Type = PlayerDescription.BowlerType.LegSpin;
                // After lower-casing, any hand text other than left becomes Right, including the
                // enum name Right as Save writes it.
                if (bowlingHand.CompareTo("left") == 0)
                    player.BowlingHand = PlayerDescription.HandType.Left;
                else
                    player.BowlingHand = PlayerDescription.HandType.Right;
                if (battingHand.CompareTo("left") == 0)
                    player.BattingHand = player.BattingHand = PlayerDescription.HandType.Left;
                else
                    player.BattingHand = PlayerDescription.HandType.Right;
                PlayerDescription.Ignore = false;

                // Swing, seam and spin values above 20 are divided by 5, so 60 loads as 12 and 25
                // as 5, while 20 and below are kept. Import applies the same rescale.
                if (seamLeg > 20)
                    seamLeg /= 5;
                if (seamOff > 20)
                    seamOff /= 5;
                if (swingLeg > 20)
                    swingLeg /= 5;
                if (swingOff > 20)
                    swingOff /= 5;
                if (spinLeg > 20)
                    spinLeg /= 5;
                if (spinOff > 20)
                    spinOff /= 5;

                player.BowlingAction = bowlingAction;
                // Both speeds are floored at 60, so 45 loads as 60 while 135 is kept.
                player.MinSpeed = Math.Max(minSpeed,60);
                player.MaxSpeed = Math.Max(maxSpeed,60);

                player.MaxSwingOff = swingOff;
                player.MaxSwingLeg = swingLeg;
                player.MaxSeamOff = seamOff;
                player.MaxSeamLeg = seamLeg;
                player.MaxSpinOff = spinOff;
                player.MaxSpinLeg = spinLeg;

                player.Skill = skill;
                // This loader sets Height to the constant 32.
                player.Height = 32;
                player.Power = power;
                // Strength takes the same value as Power.
                player.Strength = power;
                player.Placement = placement;
                player.Timing = timing;
                player.PitchSpeed = pitchSpeed;
                player.Accuracy = accuracy;
                player.FieldSpeed = fieldSpeed;
                player.ThrowStrength = throwingStrength;
                player.Keeper = keeperN;
                player.Fitness = fitness;
                player.Rash = rash;
                player.BowlingForm = bowlForm;
                player.BattingForm = batForm;
                player.Lockable = lock_;

                player.VersusPace = vsPace;
                player.VersusSpin = vsSpin;
                player.DefaultStrikeRateODI = snODI;

                player.PreferredBattingPosition = preferredBattingPosition;
                player.PreferredBowlingPosition = preferredBowlingPosition;
                player.IsIndian = isIndian;
                player.SkinColour = skinColour;
                player.Placement = placement;
                player.Reflexes = reflexes;
                player.IsPlayer = isPlayer;
                player.Level = level;
                player.Experience = xp;
                player.NextExperience = nextXp;
                player.Points = points;
                player.OffBackfoot = offBack;
                player.OffFrontfoot = offFront;

                player.TrainBatting = batting;
                player.TrainBowling = bowling;
                player.TrainCardio = cardio;
                player.TrainFielding = fielding;
                player.TrainStretch = stretch;
                player.TrainTime = time;
                player.TrainWeights = weights;

                player.InjuryHigh = injHigh;
                player.InjuryMid = injMid;
                player.InjuryLow = injLow;
                player.Injury = injury;
                player.InjuryTime = injTime;
                player.InjuryType = injType;
                player.Money = money;
                // History, Durability and Equipment get new lists here. MaxDurability and the
                // three injury lists are added to on the description as constructed.
                player.History = new List<string>();
                player.Durability = new List<int>();
                player.Equipment = new List<string>();
                player.Popularity = popularity;
                player.QualityOfLife = qualityOfLife;
                player.Nationality = nationality;

                player.scoreBatting = scoreBatting;
                player.scoreBowling = scoreBowling;

                player.IsCaptain = isCap;
                player.CaptainMatches = captainMatches;

                player.DeathBowler = deathBowler;

                // The field is split again on each pass of the loop, and every ';' item is added
                // in its saved order.
                for (int i = 0; i < history.Split(';').Length; i++)
                    player.History.Add(history.Split(';')[i]);
                for (int i = 0; i < equipment.Split(';').Length; i++)
                    player.Equipment.Add(equipment.Split(';')[i]);
                // An empty field splits into one empty item, which int.Parse cannot read, so an
                // empty field loads no values into these two lists. History and Equipment instead
                // get a single empty entry.
                if (durability.Length > 0)
                    for (int i = 0; i < durability.Split(';').Length; i++)
                        player.Durability.Add(int.Parse(durability.Split(';')[i]));
                if (maxDurability.Length > 0)
                    for (int i = 0; i < maxDurability.Split(';').Length; i++)
                        player.MaxDurability.Add(int.Parse(maxDurability.Split(';')[i]));

                // An empty field loads no injuries. Otherwise the date and duration strings must
                // have at least as many items as the history, or the parse or index throws.
                if (injuryHistory.Length > 0)
                {
                    for (int i = 0; i < injuryHistory.Split(';').Length; i++)
                    {
                        player.InjuryHistory.Add(injuryHistory.Split(';')[i]);
                        player.InjuryDate.Add(DateTime.Parse(injuryDate.Split(';')[i]));
                        player.InjuryDuration.Add(int.Parse(injuryDur.Split(';')[i]));
                    }
                }

                player.StartExperience = startXp;
                player.PreviousExperience = prevXp;
                player.Age = age;

                // Skin colour is bucketed to 2, 5 or 8: below 4 becomes 2, 4 to 7 becomes 5, and 8
                // or more becomes 8. So 0 gives 2, 6 gives 5 and 11 gives 8.
                if (player.SkinColour < 4)
                    player.SkinColour = 2;
                else if (player.SkinColour < 8)
                    player.SkinColour = 5;
                else
                    player.SkinColour = 8;

                // An empty name, or a name already held, is not added, and any existing entry is
                // kept. The careers below are still read into this new description, so the reader
                // ends after the whole record either way.
                if (name.Length > 0 && !list.ContainsKey(name))
                    this.list.Add(name, player);

                // The career count sits on its own line right after the record. A missing or
                // non-numeric line makes int.Parse throw.
                line = dat.ReadLine();
                int careerCount = int.Parse(line);
                for (int c = 0; c < careerCount; c++)
                {
                    // Each career starts with the mode's integer value on its own line, which is
                    // cast back to GameInstance.GameMode.
                    GameInstance.GameMode mode = (GameInstance.GameMode)int.Parse(dat.ReadLine());
                    player.career.Add(mode, new CareerDescription());
                    player.career[mode].Load(dat);
                }
            }
        }

        /// <summary>
        /// Loads all player descriptions from the provided file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public void Load(string filename)
        {
            // Replaces the whole roster. The dictionary is emptied first, so entries not in the
            // file are gone, including ones that GetDescription added.
            list.Clear();
            StreamReader dat = new StreamReader(filename);

            float totalPower = 0;

            // Reading stops at the end of the file or at the first empty or comma-free line, so
            // anything after a blank line is ignored.
            while (!dat.EndOfStream)
            {
                string line = dat.ReadLine();
                if (line != null && line.Length > 0 && line.IndexOf(',') != -1)
                {
                    string[] sDat = line.Split(new char[] { ',' });

                    for (int t = 0; t < sDat.Length; t++)
                    {
                        while (sDat[t].IndexOf("\"") != -1)
                            sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);
                    }
                    // Uses the roster layout written by Save(string). Fields 0 to 31 match
                    // LoadSingle's, but from 32 on they hold the four bat and bowl modifiers, then
                    // nationality, bowling action and age.
                    string name = sDat[0];
                    string bowlerType = sDat[1].ToLower();
                    float minSpeed = float.Parse(sDat[2]);
                    float maxSpeed = float.Parse(sDat[3]);
                    float swingOff = float.Parse(sDat[4]);
                    float swingLeg = float.Parse(sDat[5]);
                    float seamOff = float.Parse(sDat[6]);
                    float seamLeg = float.Parse(sDat[7]);
                    float spinOff = float.Parse(sDat[8]);
                    float spinLeg = float.Parse(sDat[9]);
                    // Unlike LoadSingle, skill goes through int.Parse, so a decimal such as 87.5
                    // throws here. Values over 100 are capped.
                    int skill = Math.Min(100,int.Parse(sDat[10]));
                    float height = float.Parse(sDat[11]);
                    String bowlingHand = sDat[12].ToLower();
                    String battingHand = sDat[13].ToLower();
                    float power = float.Parse(sDat[14]);
                    float timing = Math.Max(5,Math.Min(100,float.Parse(sDat[15])));
                    float pitchSpeed = float.Parse(sDat[16]);
                    float accuracy = float.Parse(sDat[18]);
                    float fieldSpeed = float.Parse(sDat[19]);
                    float throwingStrength = float.Parse(sDat[17]);
                    float fitness = float.Parse(sDat[20]);
                    float rash = 0;

                    bool lock_ = (sDat[21].CompareTo("1") == 0);

                    float vsPace = 1;
                    float vsSpin = 1;
                    if (sDat.Length > 23)
                    {
                        vsPace = float.Parse(sDat[23]);
                        vsSpin = float.Parse(sDat[24]);
                    }

                    float snODI = 80;
                    if (sDat.Length > 25)
                        snODI = float.Parse(sDat[25]);

                    int preferredBattingPosition = -1;
                    int preferredBowlingPosition = -1;

                    if (sDat.Length > 27)
                    {
                        preferredBattingPosition = int.Parse(sDat[26]);
                        preferredBowlingPosition = int.Parse(sDat[27]);
                    }

                    bool isIndian = sDat.Length > 28 && sDat[28].CompareTo("1") == 0;
                    int skinColour = sDat.Length > 29 ? int.Parse(sDat[29]) : 0;
                    float placement = sDat.Length > 30 ? float.Parse(sDat[30]) : 40;
                    float reflexes = sDat.Length > 31 ? float.Parse(sDat[31]) : 100;
                    // The modifiers come in the order Save(string) writes them, BatShortMod,
                    // BatLongMod, BowlShortMod and BowlLongMod, and they are assigned back to the
                    // same properties below.
                    int bsMod = sDat.Length > 32 ? int.Parse(sDat[32]) : 0;
                    int blMod = sDat.Length > 33 ? int.Parse(sDat[33]) : 0;
                    int bowlmod = sDat.Length > 34 ? int.Parse(sDat[34]) : 0;
                    int bowlsmod = sDat.Length > 35 ? int.Parse(sDat[35]) : 0;
                    string nationality = sDat.Length > 36 ? sDat[36] : "";
                    int bowlingAction = sDat.Length > 37 ? int.Parse(sDat[37]) : 0;
                    int age = sDat.Length > 38 ? int.Parse(sDat[38]) : 0;

                    bool keeperN = false;
                    if (sDat.Length > 22 && sDat[22].CompareTo("*") == 0)
                        keeperN = true;
                    PlayerDescription player = new PlayerDescription();

                    if (bowlerType.CompareTo("fast") == 0)
                        player.Type = PlayerDescription.BowlerType.Fast;
                    else if (bowlerType.CompareTo("mediumfast") == 0)
                        player.Type = PlayerDescription.BowlerType.MediumFast;
                    else if (bowlerType.CompareTo("fastmedium") == 0)
                        player.Type = PlayerDescription.BowlerType.FastMedium;
                    else if (bowlerType.CompareTo("medium") == 0)
                        player.Type = PlayerDescription.BowlerType.Medium;
                    else if (bowlerType.CompareTo("offspin") == 0)
                        player.Type = PlayerDescription.BowlerType.OffSpin;
                    else if (bowlerType.CompareTo("legspin") == 0)
                        player.Type = PlayerDescription.BowlerType.LegSpin;
                    if (bowlingHand.CompareTo("left") == 0)
                        player.BowlingHand = PlayerDescription.HandType.Left;
                    else
                        player.BowlingHand = PlayerDescription.HandType.Right;
                    if (battingHand.CompareTo("left") == 0)
                        player.BattingHand = player.BattingHand = PlayerDescription.HandType.Left;
                    else
                        player.BattingHand = PlayerDescription.HandType.Right;

                    // Among the loaders here, only this one sets Name on the description.
                    player.Name = name;
                    player.BowlingAction = bowlingAction;
                    player.MinSpeed = Math.Max(minSpeed,60);
                    player.MaxSpeed = Math.Max(maxSpeed,60);
                    
                    player.MaxSwingOff = swingOff;
                    player.MaxSwingLeg = swingLeg;
                    player.MaxSeamOff = seamOff;
                    player.MaxSeamLeg = seamLeg;
                    player.MaxSpinOff = spinOff;
                    player.MaxSpinLeg = spinLeg;
                    
                    player.Skill = skill;
                    player.Height = 32;
                    player.Power = power;
                    player.Placement = placement;
                    player.Timing = timing;
                    player.PitchSpeed = pitchSpeed;
                    player.Accuracy = accuracy;
                    player.FieldSpeed = fieldSpeed;
                    player.ThrowStrength = throwingStrength;
                    player.Keeper = keeperN;
                    // Fitness and both form values start at 1 for every roster entry.
                    player.Fitness = 1;
                    player.Rash = rash;
                    player.BowlingForm = 1;
                    player.BattingForm = 1;
                    player.Lockable = lock_;
                    if ( lock_ )
                        Console.Write("");

                    player.BatLongMod = (int)blMod;
                    player.BatShortMod = (int)bsMod;
                    player.BowlLongMod = bowlsmod;
                    player.BowlShortMod = bowlmod;

                    player.VersusPace = vsPace;
                    player.VersusSpin = vsSpin;
                    player.DefaultStrikeRateODI = snODI;

                    player.PreferredBattingPosition = preferredBattingPosition;
                    player.PreferredBowlingPosition = preferredBowlingPosition;
                    player.IsIndian = isIndian;
                    player.SkinColour = skinColour;
                    player.Placement = placement;
                    player.Reflexes = reflexes;
                    player.Nationality = nationality;
                    player.Age = age;
                    // The file holds no training state; Train divides by the career menu's 8 hours.
                    player.TrainTime = 8;

                    // Same skin-colour bucketing as LoadSingle: 0 gives 2, 6 gives 5, and 11 gives
                    // 8.
                    if (player.SkinColour < 4)
                        player.SkinColour = 2;
                    else if (player.SkinColour < 8)
                        player.SkinColour = 5;
                    else
                        player.SkinColour = 8;

                    totalPower += power;

                    // Empty and repeated names are skipped, so the first line for a name wins.
                    if ( name.Length > 0 && !list.ContainsKey(name))
                        this.list.Add(name, player);
                }
                else
                    break;
            }
            dat.Close();
        }

        /// <summary>
        /// Imports player descriptions from the general, bowling, batting and fielding CSV files.
        /// </summary>
        public int Import(bool overwrite)
        {
            // Returns how many players were added or replaced. On any exception the import stops,
            // logs the message and returns the count reached so far, and the players handled
            // before the failure stay in the dictionary.
            int importCount = 0;
            try
            {
                StreamReader dat;

                // Files are opened by bare name, so they resolve against the process's current
                // directory; these are the same paths Export writes.
                dat = new StreamReader("players-general.csv");
                // Skips the header row that Export writes.
                dat.ReadLine();

                while (!dat.EndOfStream)
                {
                    string line = dat.ReadLine();
                    string[] sDat = line.Split(new char[] { ',' });

                    for (int t = 0; t < sDat.Length; t++ )
                        while (sDat[t].IndexOf("\"") != -1)
                            sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);
                    // General columns are name, height, fitness and an Is Indian flag. The flag is
                    // compared with yes after lower-casing, which matches Export's Yes and No.
                    string name = sDat[0];
                    float height = float.Parse(sDat[1]);
                    float fitness = float.Parse(sDat[2]);
                    bool isIndian = sDat[3].ToLower().CompareTo("yes")==0;

                    // These defaults stay for a player with no row in one of the other files: a
                    // right-handed Fast bowler with zero ratings and -1 positions. The Fast
                    // default also selects the speeds in the switch below.
                    PlayerDescription.BowlerType bowlerType = PlayerDescription.BowlerType.Fast;
                    float skill = 0;
                    PlayerDescription.HandType bowlingHand = PlayerDescription.HandType.Right;
                    int preferredBowlingPosition = -1;
                    float minSpeed = 0;
                    float maxSpeed = 0;
                    float swingOff = 0;
                    float swingLeg = 0;
                    float seamOff = 0;
                    float seamLeg = 0;
                    float spinOff = 0;
                    float spinLeg = 0;
                    float timing = 0;
                    float power = 0;
                    PlayerDescription.HandType battingHand = PlayerDescription.HandType.Right;
                    int preferredBattingPosition = -1;
                    float defaultStrikeRate = 0;
                    float throwingStrength = 0;
                    float accuracy = 0;
                    float pitchSpeed = 0;
                    float versusSpin = 0;
                    float versusPace = 0;
                    float fieldingSpeed = 0;
                    bool keeper = false;

                    // Each of the three detail files is reopened and scanned from the top for
                    // every general row.
                    StreamReader dat2 = new StreamReader("players-bowling.csv");
                    dat2.ReadLine();

                    while (!dat2.EndOfStream)
                    {
                        line = dat2.ReadLine();
                        sDat = line.Split(new char[] { ',' });
                        for (int t = 0; t < sDat.Length; t++)
                            while (sDat[t].IndexOf("\"") != -1)
                                sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);
                        // Names are compared after lower-casing both sides, so a detail row may
                        // differ in case from the general row.
                        if (name.ToLower().CompareTo(sDat[0].ToLower()) == 0)
                        {
                            // Maps the lower-case names that Export writes to enum member names,
                            // because Enum.Parse as called here is case-sensitive. Other text
                            // reaches Enum.Parse unchanged, and text it cannot parse throws and
                            // ends the import.
                            if (sDat[1].CompareTo("fast") == 0)
                                sDat[1] = "Fast";
                            else if (sDat[1].CompareTo("medium") == 0)
                                sDat[1] = "Medium";
                            // This second chain is a separate if, so a value already mapped to
                            // Fast or Medium matches none of its cases and passes through.
                            if (sDat[1].CompareTo("mediumfast") == 0)
                                sDat[1] = "MediumFast";
                            else if (sDat[1].CompareTo("fastmedium") == 0)
                                sDat[1] = "FastMedium";
                            else if (sDat[1].CompareTo("offspin") == 0)
                                sDat[1] = "OffSpin";
                            else if (sDat[1].CompareTo("legspin") == 0)
                                sDat[1] = "LegSpin";

                            bowlerType = (PlayerDescription.BowlerType)Enum.Parse(typeof(PlayerDescription.BowlerType), sDat[1]);


                            skill = float.Parse(sDat[2]);
                            // Hand text equal to left in any case gives Left. Anything else,
                            // including Export's Right, gives Right.
                            bowlingHand = sDat[3].Equals("left", StringComparison.InvariantCultureIgnoreCase)
                                ? PlayerDescription.HandType.Left
                                : PlayerDescription.HandType.Right;
                            preferredBowlingPosition = int.Parse(sDat[4]);
                            minSpeed = float.Parse(sDat[5]);
                            maxSpeed = float.Parse(sDat[6]);
                            swingOff = float.Parse(sDat[7]);
                            swingLeg = float.Parse(sDat[8]);
                            seamOff = float.Parse(sDat[9]);
                            seamLeg = float.Parse(sDat[10]);
                            spinOff = float.Parse(sDat[11]);
                            spinLeg = float.Parse(sDat[12]);

                            // The scan stops at the first matching row, so a later row with the
                            // same name is never read.
                            break;
                        }
                    }

                    dat2.Close();

                    // The batting and fielding scans skip no header, so a header row is compared
                    // by name like any other row.
                    dat2 = new StreamReader("players-batting.csv");
                    while (!dat2.EndOfStream)
                    {
                        line = dat2.ReadLine();
                        sDat = line.Split(new char[] { ',' });
                        for (int t = 0; t < sDat.Length; t++)
                            while (sDat[t].IndexOf("\"") != -1)
                                sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);

                        // Columns follow Export's batting header: timing as batting skill, hand,
                        // order, power, running speed, versus spin, versus pace and strike rate.
                        if (name.ToLower().CompareTo(sDat[0].ToLower()) == 0)
                        {
                            timing = float.Parse(sDat[1]);
                            battingHand = sDat[2].Equals("left", StringComparison.InvariantCultureIgnoreCase)
                                ? PlayerDescription.HandType.Left
                                : PlayerDescription.HandType.Right;
                            preferredBattingPosition = int.Parse(sDat[3]);
                            power = float.Parse(sDat[4]);
                            pitchSpeed = float.Parse(sDat[5]);
                            versusSpin = float.Parse(sDat[6]);
                            versusPace = float.Parse(sDat[7]);
                            defaultStrikeRate = float.Parse(sDat[8]);
                            break;
                        }
                    }
                    dat2.Close();

                    dat2 = new StreamReader("players-fielding.csv");
                    while (!dat2.EndOfStream)
                    {
                        line = dat2.ReadLine();
                        sDat = line.Split(new char[] { ',' });
                        for (int t = 0; t < sDat.Length; t++)
                            while (sDat[t].IndexOf("\"") != -1)
                                sDat[t] = sDat[t].Remove(sDat[t].IndexOf("\""), 1);

                        // Only accuracy, throwing strength and the keeper flag in column 4 are
                        // read. Column 3, running speed, is not parsed.
                        if (name.ToLower().CompareTo(sDat[0].ToLower()) == 0)
                        {
                            accuracy = float.Parse(sDat[1]);
                            throwingStrength = float.Parse(sDat[2]);
                            // A matched fielding row sets field speed to 0.9725. A player with no
                            // fielding row keeps 0.
                            fieldingSpeed = 0.9725f;
                            keeper = sDat[4].ToLower().CompareTo("yes") == 0;

                            break;
                        }
                    }

                    dat2.Close();

                    // Same rescale as LoadSingle: values above 20 are divided by 5, so 60 becomes
                    // 12.
                    if (seamLeg > 20)
                        seamLeg /= 5;
                    if (seamOff > 20)
                        seamOff /= 5;
                    if (swingLeg > 20)
                        swingLeg /= 5;
                    if (swingOff > 20)
                        swingOff /= 5;
                    if (spinLeg > 20)
                        spinLeg /= 5;
                    if (spinOff > 20)
                        spinOff /= 5;

                    // Typical speeds for type
                    switch (bowlerType)
                    {
                        // For each of these six types, the speed range is fixed by type and
                        // replaces the speeds read from the bowling file. For example, a Medium
                        // bowler gets 90 to 120 whatever the row says.
                        case PlayerDescription.BowlerType.Fast: minSpeed = 120; maxSpeed = 150; break;
                        case PlayerDescription.BowlerType.MediumFast: minSpeed = 110; maxSpeed = 140; break;
                        case PlayerDescription.BowlerType.FastMedium: minSpeed = 100; maxSpeed = 130; break;
                        case PlayerDescription.BowlerType.Medium: minSpeed = 90; maxSpeed = 120; break;
                        case PlayerDescription.BowlerType.OffSpin:
                        case PlayerDescription.BowlerType.LegSpin: minSpeed = 70; maxSpeed = 90; break;
                    }

                    // Fitness, both forms and Stamina are set to fixed values rather than taken
                    // from the files.
                    PlayerDescription player = new PlayerDescription();
                    player.Accuracy = accuracy;
                    player.BattingHand = battingHand;
                    player.DefaultStrikeRateODI = defaultStrikeRate;
                    player.FieldSpeed = fieldingSpeed;
                    player.Height = height;
                    player.IsIndian = isIndian;
                    player.Keeper = keeper;
                    // Speeds and movement values are truncated to whole numbers, so a swing of 64
                    // first becomes 12.8 and then 12.
                    player.MaxSeamLeg = (int)seamLeg;
                    player.MaxSeamOff = (int)seamOff;
                    player.MaxSpeed = (int)maxSpeed;
                    player.MaxSpinLeg = (int)spinLeg;
                    player.MaxSpinOff = (int)spinOff;
                    player.MaxSwingLeg = (int)swingLeg;
                    player.MaxSwingOff = (int)swingOff;
                    player.MinSpeed = (int)minSpeed;
                    // Adds 0.0125 to the running speed read from the batting file, so 0.9 becomes
                    // 0.9125.
                    player.PitchSpeed = pitchSpeed+0.0125f;
                    player.Power = power;
                    player.PreferredBattingPosition = preferredBattingPosition;
                    player.PreferredBowlingPosition = preferredBowlingPosition;
                    player.Skill = skill;
                    player.ThrowStrength = throwingStrength;
                    player.Timing = timing;
                    player.Type = bowlerType;
                    player.VersusPace = versusPace;
                    player.VersusSpin = versusSpin;
                    player.BattingForm = 1;
                    player.BowlingForm = 1;
                    player.Stamina = 10;
                    player.Fitness = 1;
                    player.BowlingHand = bowlingHand;
                    player.BattingHand = battingHand;

                    // A new name is always added. An existing name is replaced only when overwrite
                    // is true, and only these two cases count toward the result.
                    if (!list.ContainsKey(name)||overwrite)
                    {
                        if ( !list.ContainsKey(name))
                            list.Add(name, player);
                        else
                            list[name] = player;
                        importCount++;
                    }
                    else
                        GameInstance.NOPLn("IGNORING: " + name);
                }
                dat.Close();
            }
            catch (Exception e) { GameInstance.NOPLn(e.Message); }
            return importCount;
        }

        /// <summary>
        /// Exports all player descriptions to the general, bowling, batting and fielding CSV files.
        /// </summary>
        public void Export()
        {
            // Overwrites the four CSV files in the current directory. Each gets a header row, then
            // one row per dictionary entry, in the column order Import reads.
            StreamWriter dat = new StreamWriter("players-general.csv");
            dat.WriteLine("Name,Height,Fitness,Is Indian");
            // The Is Indian column is written as Yes or No, the text that Import compares against.
            foreach (string name in list.Keys)
                dat.WriteLine(name + ',' + list[name].Height + ',' + list[name].Fitness + ',' + (list[name].IsIndian ? "Yes" : "No"));
            dat.Close();

            dat = new StreamWriter("players-bowling.csv");
            dat.WriteLine("Name,Bowler Type,Bowler Skill,Bowling Hand,Bowling Order,Minimum Speed,Maximum Speed,Maximum Swing (Off),Maximum Swing (Leg),Maximum Seam (Off),Maximum Seam (Leg),Maximum Spin (Off),Maximum Spin (Leg)");
            // Bowler type is written in lower case, which Import maps back to enum names. Hands
            // are written by enum name.
            foreach (string b in list.Keys)
                dat.WriteLine(b + ',' + list[b].Type.ToString().ToLower() + ',' + list[b].Skill + ',' +
                        list[b].BowlingHand + ',' + list[b].PreferredBowlingPosition + ',' +
                        list[b].MinSpeed + ',' + list[b].MaxSpeed + ',' +
                        list[b].MaxSwingOff + ',' + list[b].MaxSwingLeg + ',' +
                        list[b].MaxSeamOff + ',' + list[b].MaxSeamLeg + ',' +
                        list[b].MaxSpinOff + ',' + list[b].MaxSpinLeg);
            dat.Close();

            dat = new StreamWriter("players-batting.csv");
            dat.WriteLine("Name,Batting Skill,Batting Hand,Batting Order,Power,Running Speed,Modifier Versus Spin,Modifier versus Pace,Strike Rate");
            // Timing fills the Batting Skill column and PitchSpeed fills the Running Speed column.
            // Import reads both back into the same properties and adds 0.0125 to the running
            // speed.
            foreach (string b in list.Keys)
                dat.WriteLine(b + ',' + list[b].Timing + ',' +
                              list[b].BattingHand + ',' + list[b].PreferredBattingPosition + ',' +
                              list[b].Power + ',' + list[b].PitchSpeed + ',' +
                              list[b].VersusSpin + ',' + list[b].VersusPace + ',' +
                              list[b].DefaultStrikeRateODI
                            );
            dat.Close();

            dat = new StreamWriter("players-fielding.csv");
            dat.WriteLine("Name,Fielding Skill,Throwing Strength,Running Speed,Is Keeper");
            // Keeper is written as Yes or No in column 4, where Import looks for yes.
            foreach (string b in list.Keys)
                dat.WriteLine(b + ',' + list[b].Accuracy + ',' + list[b].ThrowStrength + ',' + list[b].FieldSpeed + ',' + (list[b].Keeper ? "Yes" : "No"));
            dat.Close();
        }

        /// <summary>
        /// Builds the same record fields as Save(StreamWriter, string) up to CaptainMatches, then
        /// DeathBowler, the career count, and a mode and CareerDescription.Store() pair for each
        /// career, all in one comma-joined string. BowlingAction is not included. An unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public string Store(string name)
        {
            string history = "";
            // Each list is joined with ';' and no trailing separator, so an empty list gives an
            // empty field and the items a and b give a;b.
            for (int i = 0; i < list[name].History.Count; i++)
                history += (i > 0 ? ";" : "") + list[name].History[i];
            string equipment = "";
            for (int i = 0; i < list[name].Equipment.Count; i++)
                equipment += (i > 0 ? ";" : "") + list[name].Equipment[i];
            string dur = "";
            for (int i = 0; i < list[name].Durability.Count; i++)
                dur += (i > 0 ? ";" : "") + list[name].Durability[i];
            string maxDur = "";
            for (int i = 0; i < list[name].MaxDurability.Count; i++)
                maxDur += (i > 0 ? ";" : "") + list[name].MaxDurability[i];

            // The three injury strings share one index over InjuryHistory, so InjuryDate and
            // InjuryDuration must hold at least as many items. Dates use DateTime's default text
            // form, which LoadSingle reads back with DateTime.Parse.
            string injHis = "", injDate = "", injDur = "";
            for (int i = 0; i < list[name].InjuryHistory.Count; i++)
            {
                injHis += (i > 0 ? ";" : "") + list[name].InjuryHistory[i];
                injDate += (i > 0 ? ";" : "") + list[name].InjuryDate[i];
                injDur += (i > 0 ? ";" : "") + list[name].InjuryDuration[i];
            }

            // Skill and timing are written from OriginalSkill and OriginalTiming, and the keeper
            // flag as * or empty, which are the forms LoadSingle reads.
            string save = "";
            save += name + ','+ list[name].Type.ToString().ToLower() +','
                + list[name].MinSpeed + ',' + list[name].MaxSpeed + ',' + list[name].MaxSwingOff + ',' + list[name].MaxSwingLeg + ','
                + list[name].MaxSeamOff + ',' + list[name].MaxSeamLeg + ',' + list[name].MaxSpinOff + ',' + list[name].MaxSpinLeg + ','
                + list[name].OriginalSkill + ',' + list[name].Height + ',' + list[name].BowlingHand + ',' + list[name].BattingHand + ','
                + list[name].Power + ',' + list[name].OriginalTiming + ',' + list[name].PitchSpeed + ',' + list[name].ThrowStrength + ','
                + list[name].Accuracy + ',' + list[name].FieldSpeed + ',' + list[name].Fitness + ',' + (list[name].Lockable ? "1" : "0") + ','
                + (list[name].Keeper ? "*" : "") + ',' + list[name].VersusPace + ',' + list[name].VersusSpin + ',' + list[name].DefaultStrikeRateODI + ','
                + list[name].PreferredBattingPosition + ',' + list[name].PreferredBowlingPosition + ',' + (list[name].IsIndian ? "1" : "0") + ','
                + list[name].SkinColour + ',' + list[name].Placement + ',' + list[name].Reflexes + ',' + (list[name].IsPlayer ? "1" : "0") + ','
                + list[name].Level + ',' + list[name].Experience + ',' + list[name].NextExperience + ',' + list[name].Points + ','
                + list[name].OffBackfoot + ',' + list[name].OffFrontfoot + ','
                +list[name].TrainTime + ',' + list[name].TrainBatting + ',' + list[name].TrainBowling + ',' + list[name].TrainCardio + ',' + list[name].TrainFielding + ',' + list[name].TrainStretch + ',' + list[name].TrainWeights + ','
                +list[name].BattingForm+","+list[name].BowlingForm+","
                +list[name].InjuryHigh+","+list[name].InjuryMid+","+list[name].InjuryLow+","+list[name].Injury+","+list[name].InjuryTime+","+list[name].InjuryType+","
                +list[name].Money+","+history+","+equipment+","+dur+","+list[name].Popularity+","+list[name].QualityOfLife+","+maxDur
                +","+list[name].StartExperience+","+list[name].PreviousExperience+","+list[name].Age+","+list[name].Nationality+","+injHis+","+injDate+","+injDur
                +","+list[name].scoreBatting+","+list[name].scoreBowling+","+(list[name].IsCaptain?1:0)+","+list[name].CaptainMatches
                +","+(list[name].DeathBowler?1:0);
            // The career count and the career entries follow on the same line, separated by
            // commas.
            save += "," + list[name].career.Keys.Count;

            // Each career adds its mode's integer value and then its stored text.
            foreach (GameInstance.GameMode mode in list[name].career.Keys )
            {
                save += "," + (int)mode;
                save += "," + list[name].career[mode].Store();
            }
            return save;
        }

        /// <summary>
        /// Writes the record that LoadSingle reads: one comma-separated line, then the career
        /// count, then for each career its mode's integer value and its own saved lines. The caller
        /// supplies and closes the stream, and a name not in the dictionary throws.
        /// </summary>
        public void Save(StreamWriter stream, string name)
        {
            // Same ';' joining as Store, so an empty list writes an empty field.
            string history = "";
            for (int i = 0; i < list[name].History.Count; i++)
                history += (i > 0 ? ";" : "") + list[name].History[i];
            string equipment = "";
            for (int i = 0; i < list[name].Equipment.Count; i++)
                equipment += (i > 0 ? ";" : "") + list[name].Equipment[i];
            string dur = "";
            for (int i = 0; i < list[name].Durability.Count; i++)
                dur += (i > 0 ? ";" : "") + list[name].Durability[i];
            string maxDur = "";
            for (int i = 0; i < list[name].MaxDurability.Count; i++)
                maxDur += (i > 0 ? ";" : "") + list[name].MaxDurability[i];

            // The injury strings follow the same shared-index rule as in Store.
            string injHis = "", injDate = "", injDur = "";
            for (int i = 0; i < list[name].InjuryHistory.Count; i++)
            {
                injHis += (i > 0 ? ";" : "") + list[name].InjuryHistory[i];
                injDate += (i > 0 ? ";" : "") + list[name].InjuryDate[i];
                injDur += (i > 0 ? ";" : "") + list[name].InjuryDuration[i];
            }
            
            // Field order must match the indices LoadSingle parses. BowlingAction sits at index 72
            // and DeathBowler at 73, and each flag is written as 1 or 0.
            stream.Write(name + ',' + list[name].Type.ToString().ToLower() + ','
                + list[name].MinSpeed + ',' + list[name].MaxSpeed + ',' + list[name].MaxSwingOff + ',' + list[name].MaxSwingLeg + ','
                + list[name].MaxSeamOff + ',' + list[name].MaxSeamLeg + ',' + list[name].MaxSpinOff + ',' + list[name].MaxSpinLeg + ','
                + list[name].OriginalSkill + ',' + list[name].Height + ',' + list[name].BowlingHand + ',' + list[name].BattingHand + ','
                + list[name].Power + ',' + list[name].OriginalTiming + ',' + list[name].PitchSpeed + ',' + list[name].ThrowStrength + ','
                + list[name].Accuracy + ',' + list[name].FieldSpeed + ',' + list[name].Fitness + ',' + (list[name].Lockable ? "1" : "0") + ','
                + (list[name].Keeper ? "*" : "") + ',' + list[name].VersusPace + ',' + list[name].VersusSpin + ',' + list[name].DefaultStrikeRateODI + ','
                + list[name].PreferredBattingPosition + ',' + list[name].PreferredBowlingPosition + ',' + (list[name].IsIndian ? "1" : "0") + ','
                + list[name].SkinColour + ',' + list[name].Placement + ',' + list[name].Reflexes + ',' + (list[name].IsPlayer ? "1" : "0") + ','
                + list[name].Level + ',' + list[name].Experience + ',' + list[name].NextExperience + ',' + list[name].Points + ','
                + list[name].OffBackfoot + ',' + list[name].OffFrontfoot + ','
                + list[name].TrainTime + ',' + list[name].TrainBatting + ',' + list[name].TrainBowling + ',' + list[name].TrainCardio + ',' + list[name].TrainFielding + ',' + list[name].TrainStretch + ',' + list[name].TrainWeights + ','
                + list[name].BattingForm + "," + list[name].BowlingForm + ","
                + list[name].InjuryHigh + "," + list[name].InjuryMid + "," + list[name].InjuryLow + "," + list[name].Injury + "," + list[name].InjuryTime + "," + list[name].InjuryType + ","
                + list[name].Money + "," + history + "," + equipment + "," + dur + "," + list[name].Popularity + "," + list[name].QualityOfLife + "," + maxDur
                + "," + list[name].StartExperience + "," + list[name].PreviousExperience + "," + list[name].Age + "," + list[name].Nationality + "," + injHis + "," + injDate + "," + injDur
                + "," + list[name].scoreBatting + "," + list[name].scoreBowling + "," + (list[name].IsCaptain ? 1 : 0) + "," + list[name].CaptainMatches
                + "," + list[name].BowlingAction 
                + "," + (list[name].DeathBowler ? 1 : 0));
            // Ends the record line so that the career count starts on its own line, as LoadSingle
            // expects.
            stream.WriteLine();

            // Each mode is written as its integer, which LoadSingle casts back to
            // GameInstance.GameMode before calling the career's Load.
            stream.WriteLine(list[name].career.Keys.Count);
            foreach (GameInstance.GameMode mode in list[name].career.Keys)
            {
                {
                    stream.WriteLine((int)mode);
                    list[name].career[mode].Save(stream);
                }
            }
        }

        /// <summary>
        /// Saves the specified filename.
        /// </summary>
        /// <param name="filename">The filename to save.</param>
        public void Save(string filename)
        {
            // Writes the roster layout that Load reads, one line per non-empty name, with no
            // career data or career-state fields. The file is overwritten.
            StreamWriter dat = new StreamWriter(filename);
            foreach (string b in list.Keys)
                if (b.Length > 0)
                {
                    // Writes the skill and timing fields, where Store writes OriginalSkill and
                    // OriginalTiming. Fields 32 to 35 are BatShortMod, BatLongMod, BowlShortMod
                    // and BowlLongMod, followed by nationality, bowling action and age.
                    dat.Write(b + ',' + list[b].Type.ToString().ToLower() + ',' + list[b].MinSpeed + ',' + list[b].MaxSpeed + ',' + list[b].MaxSwingOff + ',' + list[b].MaxSwingLeg + ',' + list[b].MaxSeamOff + ',' + list[b].MaxSeamLeg + ',' + list[b].MaxSpinOff + ',' + list[b].MaxSpinLeg + ',' + list[b].skill + ',' + list[b].Height + ',' + list[b].BowlingHand + ',' + list[b].BattingHand + ',' + list[b].Power + ',' + list[b].timing + ',' + list[b].PitchSpeed + ',' + list[b].ThrowStrength + ',' + list[b].Accuracy + ',' + list[b].FieldSpeed + ',' + list[b].Fitness + ',' + (list[b].Lockable ? "1" : "0") + ',' + (list[b].Keeper ? "*" : "") + "," + list[b].VersusPace + "," + list[b].VersusSpin + "," + list[b].DefaultStrikeRateODI + "," + list[b].PreferredBattingPosition + "," + list[b].PreferredBowlingPosition + "," + (list[b].IsIndian ? "1" : "0") + "," + list[b].SkinColour+","+list[b].Placement+","+list[b].Reflexes+","
                    +list[b].BatShortMod+","+list[b].BatLongMod+","+list[b].BowlShortMod+","+list[b].BowlLongMod+","+list[b].Nationality+","+list[b].BowlingAction
                    +","+list[b].Age);
                    dat.WriteLine();
                }
            dat.Close();
        }
        #endregion
    }
}
