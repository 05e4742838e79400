/*
 * Shared stats from other profiles are imported and the per-innings state is rebuilt; the per-ball
 * positions are then reset. When stat sharing is on, NewInning walks the listed shared files and
 * passes each line to ExecuteShared. ExecuteShared accepts only parameterised inserts into three
 * history tables, and share.idx (through GetProcessedShare) records which files are already done.
 * NewInning then refines the mode, fills the innings record, and recreates the ball, batsmen,
 * umpires, stumps, keeper, fielders, bowler, HUD markers and camera. The Reset methods need the
 * objects NewInning creates, and ResetBatsman also resets the stumps. ResetKeeper moves slip
 * fielders relative to the keeper, so the fielders must already be set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GameEngine.Database;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /// <summary>
        /// Runs one line of a shared stats file: an insert of plain values (numbers, quoted text or
        /// null) into one of the history tables, with the values bound as parameters. Any other
        /// line is skipped, so another profile's file adds its rows and changes nothing else.
        /// </summary>
        internal static void ExecuteShared(string line)
        {
            // Group 1 is the table, group 2 the optional column list (word characters only), and
            // group 3 the raw value text. For example, "INSERT INTO batting_history (a, b) VALUES
            // (1, 'x');" gives batting_history, "(a, b)" and "1, 'x'". The match ignores case, and
            // the trailing semicolon is optional.
            Match insert = Regex.Match(line, @"^\s*insert\s+into\s+(batting_history|bowling_history|innings_history)\s*(\(\s*\w+(?:\s*,\s*\w+)*\s*\))?\s*values\s*\((.*)\)\s*;?\s*$", RegexOptions.IgnoreCase);
            // Any line that is not such an insert, such as an update, a delete or another table,
            // returns here with nothing run.
            if (!insert.Success)
                return;
            string text = insert.Groups[3].Value;
            List<object> values = new List<object>();
            List<string> names = new List<string>();
            int end = 0;
            // \G anchors every match where the previous one ended, so parsing stops at the first
            // token that does not fit. Each token is a single-quoted or double-quoted string
            // (doubled quotes escape), a number with an optional minus sign and decimals, or null.
            // It is followed by a comma with more text after it, or by the end. For example, "1,
            // 'it''s', null" yields 1, it's and DBNull.
            foreach (Match v in Regex.Matches(text, @"\G\s*(?:'((?:[^']|'')*)'|""((?:[^""]|"""")*)""|(-?[0-9]+(?:\.[0-9]+)?)|(null))\s*(?:,(?=.)|$)", RegexOptions.IgnoreCase))
            {
                // Only one group can succeed per token. The quoted forms are unescaped, so ''
                // becomes ' and "" becomes ".
                if (v.Groups[1].Success)
                    values.Add(v.Groups[1].Value.Replace("''", "'"));
                else if (v.Groups[2].Success)
                    values.Add(v.Groups[2].Value.Replace("\"\"", "\""));
                else if (v.Groups[3].Success)
                    values.Add(v.Groups[3].Value.Contains(".") ? (object)double.Parse(v.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) : long.Parse(v.Groups[3].Value));
                else
                    values.Add(DBNull.Value);
                // Placeholders are numbered in value order, @p0, @p1 and so on, so names[i] binds
                // values[i].
                names.Add("@p" + names.Count);
                // end records where the last accepted token stopped. The check below uses it to
                // tell whether the whole value list was consumed.
                end = v.Index + v.Length;
            }
            // A partial parse is dropped whole. For example, "1, 2 x" stops after "1, ", so end is
            // shorter than the text, and "1," fails on its trailing comma. The SQL text holds only
            // the regex-limited table and column names; every value goes in as a parameter.
            if (end == text.Length && values.Count > 0)
                DatabaseManager.Instance.ExecuteCommand("main", "insert into " + insert.Groups[1].Value + insert.Groups[2].Value + " values(" + string.Join(", ", names.ToArray()) + ")", values.ToArray());
        }

        /// <summary>
        /// Update field for new innings
        /// </summary>
        public void NewInning()
        {
            // Shared stats are merged only when the option is on; otherwise the innings setup
            // starts straight away.
            if (GameObject.OptionsManager.Instance.ShareStats)
            {
                // Any exception in the shared pass lands in the catch below, which prints its
                // message and skips the remaining files. The innings setup still continues. A
                // digit string too long for long.Parse is one way to reach it.
                try
                {
                    var list = Cricket.Main.Game.ListFiles();
                    int i = 0;
                    int total = list.Count;
                    foreach (string file in list)
                    {
                        // The text after the last "/". When there is no "/", LastIndexOf gives -1
                        // and the whole string is used.
                        var filename = file.Substring(file.LastIndexOf("/") + 1);
                        // The owner is the part of the file name before the first '-', or the
                        // whole name if it has none.
                        string user = filename.Split('-')[0];
                        // A file is imported only when a profile is active and the file's owner
                        // differs from it, so the active profile's own files are never re-applied.
                        if (GameObject.ProfileManager.Instance.ActiveProfile != null && user != GameObject.ProfileManager.Instance.ActiveProfile.Name)
                        {
                            // This local path is both the key kept in share.idx and the file that
                            // is read and then deleted.
                            string local = Cricket.Main.Game.GetFilename(file);
                            // Have we already processed it?
                            var processed = GetProcessedShare();
                            if (!processed.Contains(local))
                            {
                                // The progress bar counts every listed file, including those
                                // skipped, so i runs up to total.
                                Cricket.Main.Game.UpdateBar(i, total, "Processing shared folder");
                                Cricket.Main.Game.GetFile(file);
                                // The local copy is read after GetFile, and each line is handled
                                // on its own; lines ExecuteShared rejects are simply ignored.
                                var commands = File.ReadAllLines(local);
                                for (int q = 0; q < commands.Length; q++)
                                {
                                    ExecuteShared(commands[q]);
                                }
                                // share.idx is rewritten after each file, so a failure in a later
                                // file still leaves the earlier ones marked as done.
                                processed.Add(local);
                                File.WriteAllLines("share.idx", processed.ToArray());
                            }
                            // The local file is removed whether it was just imported or already
                            // listed. File.Delete does not throw when the file is absent.
                            File.Delete(local);
                            // Remove file
                        }
                        // Incremented for every listed file, matched or not.
                        i++;
                    }
                }
                catch (Exception x) { Console.WriteLine(x.Message); }
            }

            // 270 degrees in radians, 3π/2 ≈ 4.712.
            coneAngle = 270f / 180f * (float)Math.PI;

            // Logs the seconds since the previous innings began, then restarts that timer.
            if (VERBOSE)
                NOPLn("\nNEW INNING: " + DateTime.Now.Subtract(startInning).TotalSeconds + "\n");
            startInning = DateTime.Now;
            // The wicket lists exposed by WicketsSkill and WicketsRuns start empty each innings.
            wicketsSkill = new List<float>();
            wicketsRuns = new List<int>();

            // A QuickSimInn of -1 means no innings-bound quick simulation, so quick simulation is
            // switched off.
            if (QuickSimInn == -1)
            {
                QuickSim = false;
                QuickSimEnd = -1;
                QuickSimInn = -1;
            }
            // These guards keep the index usable when NewInning runs without NewGame. A missing
            // array gets four records, and inningNumber is clamped to 0..Length-1. For example,
            // with two records an inningNumber of 3 becomes 1.
            if (inningStatistics == null)
                inningStatistics = new InningStatistics[4];
            if (inningNumber < 0) inningNumber = 0;
            if (inningNumber > inningStatistics.Length - 1)
                inningNumber = inningStatistics.Length - 1;
            if (inningNumber < inningStatistics.Length && inningStatistics[inningNumber] != null)
                inningStatistics[inningNumber].LastFacing = 0;
            // Test is narrowed by MaxDays: 4 gives Tag12, 3 gives Tag11 and 2 gives Tag10, and any
            // other value keeps Test. In a career, maxDays is forced to 4 first.
            if (Mode == GameMode.Test)
            {
                if (IsCareer) maxDays = 4;
                if (MaxDays == 4) Mode = GameMode.Tag12;
                else if (MaxDays == 3) Mode = GameMode.Tag11;
                else if (MaxDays == 2) Mode = GameMode.Tag10;
            }
            else if (Mode == GameMode.OneDay)
            {
                // One-day games map 40 overs to Pro40, and 45 to Pro45 or to Split when IsSplit is
                // set. Every other over count, and every other mode, goes to ResetMode.
                if (MaximumOvers == 40)
                    Mode = GameMode.Pro40;
                else if (MaximumOvers == 45)
                {
                    if (!IsSplit) Mode = GameMode.Pro45;
                    else Mode = GameMode.Split;
                }
                else ResetMode();
            }
            else ResetMode();

            // The record for this innings is created here if NewGame or an earlier step did not
            // create it.
            if (inningStatistics[inningNumber] == null)
                inningStatistics[inningNumber] = new InningStatistics();
            NOPLn("HERE");
            // Clone fielding is off (0) when the computer bowls a side that is not user-managed;
            // otherwise the option's value is used.
            inningStatistics[inningNumber].CloneField = GameObject.TeamManager.Instance.IsCPUBowling() && !GameObject.TeamManager.Instance.IsManagedBowling() ? 0 : GameObject.OptionsManager.Instance.CloneField;
            inningStatistics[inningNumber].BattingPowerplays = maxBattingPP;
            inningStatistics[inningNumber].BowlingPowerplays = maxBowlingPP;

            // Test sets 0.075 and the listed limited-overs modes set 0.1. Any other mode keeps
            // whatever Softness the record already held.
            if (mode == GameMode.Test)
                inningStatistics[inningNumber].Softness = 0.075f;
            else if (mode == GameMode.T20 || mode == GameMode.OneDay || mode == GameMode.Pro40 || mode == GameMode.Pro45 || mode == GameMode.Split)
                inningStatistics[inningNumber].Softness = 0.1f;

            // The old ball's models are cleared before it is replaced, so each innings starts with
            // a fresh Ball.
            GameObject.Ball.Instance.Model = null;
            GameObject.Ball.Instance.Model2 = null;
            GameObject.Ball.Instance = new GameObject.Ball();

            // && binds tighter than ||. Reviews are therefore set for a five-day Test, for a
            // one-day game over 45 overs, or whenever the Reviews option is on. Each of the two
            // sides gets 1 referral in OneDay and 2 otherwise; for example, a T20 with Reviews on
            // gives 2 each.
            if (mode == GameMode.Test && maxDays == 5 || mode == GameMode.OneDay && maximumOvers > 45 || GameObject.OptionsManager.Instance.Reviews)
            {
                for (int i = 0; i < 2; i++)
                {
                    inningStatistics[inningNumber].ReferralsLeft[i] = mode == GameMode.OneDay ? 1 : 2;
                    inningStatistics[inningNumber].ReferralsSuccessful[i] = 0;
                    inningStatistics[inningNumber].ReferralsFailed[i] = 0;
                    inningStatistics[inningNumber].Appeals[i] = 0;
                }
            }

            InningStatistics[InningNumber].WasSimulated = false;

            // Per-innings markers: no last hand, a new ball, no info, and -1 for no
            // Duckworth-Lewis target.
            lastHand = GameObject.PlayerDescription.HandType.None;
            ballAge = 0;
            info = -1;
            dlTargetRuns = -1;

            fieldSet.Clear();
            // Fresh arrays, so objects from the previous innings are dropped.
            batsman = new GameObject.Player[2];
            stump = new GameObject.Stumps[2];
            umpire = new GameObject.Player[2];

            // Overhead HUD Objects
            HUDpitch = new GameObject.GameObject();
            // The overhead pitch sits 10 from the left, with its bottom edge 20 above the screen
            // height option. With Height 600 and a frame 100 high, Y = 600 - 20 - 100 = 480.
            HUDpitch.Sheet = "overhead";
            HUDpitch.Sprite = "overhead";
            HUDpitch.Animation = "pitch";
            HUDpitch.Frame = 0;
            HUDpitch.Position = new Vector3D(10, GameObject.OptionsManager.Instance.Height - 20 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("overhead").Sprites["overhead"].Animations["pitch"].Frames[0].Height, 0);

            HUDbatsman = new GameObject.GameObject[2];
            HUDbatsman[0] = new GameObject.GameObject();
            HUDbatsman[0].Sheet = "overhead";
            HUDbatsman[0].Sprite = "overhead";
            HUDbatsman[0].Animation = "batsman";
            HUDbatsman[0].Frame = 0;
            // The two batsman markers are offset from the HUD pitch by (7, 8) and (35, 81), so
            // they follow it if it moves.
            HUDbatsman[0].Position = new Vector3D(HUDpitch.Position.X + 7, HUDpitch.Position.Y + 8, 0);

            HUDbatsman[1] = new GameObject.GameObject();
            HUDbatsman[1].Sheet = "overhead";
            HUDbatsman[1].Sprite = "overhead";
            HUDbatsman[1].Animation = "batsman";
            HUDbatsman[1].Frame = 0;
            HUDbatsman[1].Position = new Vector3D(HUDpitch.Position.X + 35, HUDpitch.Position.Y + 81, 0);

            if (pitch != null)
                PitchDescription = PitchDescription;

            umpire[0] = new GameObject.Player();
            umpire[0].Role = GameObject.Player.PlayerRole.Umpire;
            umpire[0].Sheet = "umpire";
            umpire[0].Sprite = "umpire";

            umpire[1] = new GameObject.Player();
            umpire[1].Role = GameObject.Player.PlayerRole.Umpire;
            umpire[1].Sheet = "umpire";
            umpire[1].Sprite = "umpire";

            stump[0] = new GameObject.Stumps();
            // The stumps sit at the two ends of the pitch, ±PITCH_LENGTH/2 on Y, both at X = -5.
            stump[0].Position = new Vector3D(0 - 5, (float)(-(GameObject.PitchDescription.PITCH_LENGTH / 2)), 0);

            stump[1] = new GameObject.Stumps();
            stump[1].Position = new Vector3D(0 - 5, (float)(GameObject.PitchDescription.PITCH_LENGTH / 2), 0);

            // These are starting spots only; ResetUmpires later moves umpire 0 another 4 to the
            // left and mirrors umpire 1 by batting hand. Umpire 1 stands at 45% of the boundary
            // width, level with stump 0.
            umpire[0].Position = new Vector3D(stump[0].Position.X, stump[1].Position.Y + 30, 0);
            umpire[0].Animation = "base_up";
            umpire[1].Position = new Vector3D(GameObject.Field.Instance.BoundaryRadiusW * 0.450f, stump[0].Position.Y, 0);
            umpire[1].Animation = "base_left";

            batsman[0] = new GameObject.Player();
            batsman[0].Sheet = "batsman";
            batsman[0].Sprite = "batsman";
            batsman[0].Animation = "base";
            batsman[0].Frame = 0;
            // The batsmen start at placeholder positions with empty names; ResetBatsman assigns
            // the real spots, names and the striker's timer.
            batsman[0].Position = new Vector3D(52, 5, 0);
            batsman[0].RepeatAnimation = true;
            batsman[0].Role = GameObject.Player.PlayerRole.Batsman;
            batsman[0].State = GameObject.Player.PlayerState.Waiting;
            batsman[0].Velocity = new Vector3D();
            batsman[0].MaxTimer = 5f;
            batsman[0].Name = "";

            batsman[1] = new GameObject.Player();
            batsman[1].Sheet = "batsman";
            batsman[1].Sprite = "batsman";
            batsman[1].Animation = "base2";
            batsman[1].Frame = 0;
            batsman[1].Position = new Vector3D(30, 165, 0);
            batsman[1].RepeatAnimation = true;
            batsman[1].Role = GameObject.Player.PlayerRole.Batsman;
            batsman[1].State = GameObject.Player.PlayerState.Waiting;
            batsman[1].Velocity = new Vector3D();
            batsman[1].MaxTimer = 10f;
            batsman[1].Name = "";

            wicketKeeper = new GameObject.Player();
            wicketKeeper.Sheet = "keeper";
            wicketKeeper.Sprite = "keeper";
            wicketKeeper.Animation = "base";
            wicketKeeper.Frame = 0;
            // A placeholder position; ResetKeeper sets the real one from the bowler type.
            wicketKeeper.Position = new Vector3D(52, -10, 0);
            wicketKeeper.Name = "";

            // Unlike NewGame, which keeps the array when the count matches, the fielders are
            // rebuilt on every innings.
            fielder = new GameObject.Player[Fielders];

            for (int i = 0; i < Fielders; i++)
            {
                fielder[i] = new GameObject.Player();
                fielder[i].Sheet = "fielder";
                fielder[i].Sprite = "fielder";
                Resources.Models.AnimatedModel model1 = null;
                model1 = Resources.Models.ModelCache.FetchModel("fielder");
                // Without a fielder model, the 2D sprite animation name is used instead.
                if (model1 == null)
                    fielder[i].Animation = "run_right";
                else
                    fielder[i].Animation = "run";
                fielder[i].Frame = 0;
            }

            // This runs before the new bowler is created below. Its bowler-name exclusion
            // therefore sees the previous bowler object, or null on the first game.
            ResetFielder(true);

            #region Input Data

            bowler = new GameObject.Player();
            bowler.Sheet = "bowler";
            bowler.Sprite = "bowler";
            bowler.Animation = "runup_fast";
            bowler.Frame = 0;
            // The bowler and the ball both start at half the OpenGL viewport height.
            bowler.Position = new Vector3D(0, (float)(global::Utility.Graphics.OpenGL.Height / 2), 0);

            GameObject.Ball ball = GameObject.Ball.Instance;
            ball.Sheet = "ball";
            ball.Sprite = "ball";
            ball.Animation = "base";
            ball.Frame = 0;
            ball.Position = new Vector3D(0, (float)(global::Utility.Graphics.OpenGL.Height / 2), 0);

            #endregion

            #region Camera Offsets

            // A new camera each innings; a damping of 0.95 and the offset below set its start.
            // ResetCamera later zeroes the offset.
            camera = new global::Utility.Graphics.Camera2D();
            camera.Damp = 0.95f;
            camera.Offset = new Vector2D(-260, -50);

            #endregion

            // Lets disable the cursor for now
            Tao.Sdl.Sdl.SDL_ShowCursor(0);

            // Only the first Expected players are refreshed (11, or 5 in Beach and 6 in Hong Kong
            // Sixes), or fewer if the team is smaller. Names missing from the description list are
            // skipped. Each refreshed player gets Stamina 10 and Rash 0.
            if (GameObject.TeamManager.Instance.TeamList.ContainsKey(GameObject.TeamManager.Instance.BattingTeam))
                for (int i = 0; i < Math.Min(Expected, GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players.Count); i++)
                {
                    if (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i]))
                        GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i]].Rash = 0;
                    if (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i]))
                        GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i]].Stamina = 10;
                }

            // The same refresh for the bowling side.
            if (GameObject.TeamManager.Instance.TeamList.ContainsKey(GameObject.TeamManager.Instance.BowlingTeam))
                for (int i = 0; i < Math.Min(Expected, GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players.Count); i++)
                {
                    if (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i]))
                        GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i]].Stamina = 10;
                    if (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i]))
                        GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i]].Rash = 0;
                }
            // Every participant now exists, so the Test flag reaches all of them here, including
            // those NewGame could not reach.
            if (mode == GameMode.Test)
            {
                for (int i = 0; i < Fielders; i++)
                {
                    if (fielder != null && fielder[i] != null)
                        fielder[i].Test = true;
                }
                if (batsman != null && batsman[0] != null)
                    batsman[0].Test = true;
                if (batsman != null && batsman[1] != null)
                    batsman[1].Test = true;
                if (bowler != null)
                    bowler.Test = true;
                if (wicketKeeper != null)
                    wicketKeeper.Test = true;
            }
            else
            {
                for (int i = 0; i < Fielders; i++)
                {
                    if (fielder != null && fielder[i] != null)
                        fielder[i].Test = false;
                }
                if (batsman != null && batsman[0] != null)
                    batsman[0].Test = false;
                if (batsman != null && batsman[1] != null)
                    batsman[1].Test = false;
                if (bowler != null)
                    bowler.Test = false;
                if (wicketKeeper != null)
                    wicketKeeper.Test = false;
            }

            NOPLn("HERE3");
            // Set up new suite procedure
            if (Suite != null)
                Suite.Close(false);
            // Any open suite was closed just above. For example, UniqueID 123 in innings 1 gives
            // replays\123-1.rep, which is opened with FileMode.Create.
            if (GameObject.OptionsManager.Instance.SaveHighlights)
            {
                InningStatistics[InningNumber].ReplayFile = APPFOLDER + "\\replays\\" + this.UniqueID + "-" + this.InningNumber + ".rep";
                Suite = new GameObject.ReplaySuite(InningStatistics[InningNumber].ReplayFile, System.IO.FileMode.Create);
            }
        }


        public Dictionary<string, bool> FieldSet
        {
            get { return fieldSet; }
            set { fieldSet = value; }
        }
        public bool Done
        {
            get
            {
                // True once the state collection has no entries.
                return state.Count == 0;
            }
        }
        /// <summary>
        /// Reset game settings before map is begun
        /// </summary>
        public void ResetField()
        {
            // The pitch singleton takes the game's description only when one is set; otherwise its
            // current description stays.
            if (PitchDescription != null)
                GameObject.Pitch.Instance.Description = PitchDescription;
        }
        /// <summary>
        /// Reset camera for restarts
        /// </summary>
        public void ResetCamera()
        {
            // The wait and offset lists are emptied, and the camera offset is zeroed. camera must
            // already exist, which NewInning ensures.
            WaitTimes = new List<float>();
            Offset = new List<Vector2D>();
            camera.Offset = new Vector2D(0, 0);
        }
        /// <summary>
        /// Reset the non-facing batsmen position
        /// </summary>
        public void ResetNonFacing()
        {
            // The non-striker's X base is 82 by default. A bowler left of stump 0 keeps 82, and
            // one more than 7 to its right gives 24. A bowler inside that 7-wide band also keeps
            // 82; for example, with stump X -5, bowler X 0 gives 82 and bowler X 5 gives 24.
            float it = 82;
            if (inningStatistics[inningNumber].Facing == 0)
            {
                if (bowler.Position.X < stump[0].Position.X) // Left
                    it = 82;
                else if (bowler.Position.X > (stump[0].Position.X + 7)) // Right
                    it = 24;

                // The non-striker stands at 170 from the stump-0 end, at base minus OFFSET. Facing
                // 0 means batsman 1 is the non-striker.
                batsman[1].Position = new Vector3D(it - GameObject.PitchDescription.OFFSET, 170 - (GameObject.PitchDescription.PITCH_LENGTH / 2), 0);
                batsman[1].Name = inningStatistics[InningNumber].Batter2;
                batsman[1].Animation = "base2";
                batsman[1].State = GameObject.Player.PlayerState.Waiting2;
                batsman[1].RepeatAnimation = false;
                batsman[1].AnimationDone = true;
                batsman[1].Frame = 0;
            }
            else
            {
                // The mirror case: batsman 1 faces, so batsman 0 is moved to the non-striker's
                // end.
                if (bowler.Position.X < stump[0].Position.X) // Left
                    it = 82;
                else if (bowler.Position.X > (stump[0].Position.X + 7)) // Right
                    it = 24;

                batsman[0].Position = new Vector3D(it - GameObject.PitchDescription.OFFSET, 170 - (GameObject.PitchDescription.PITCH_LENGTH / 2), 0);
                batsman[0].Name = inningStatistics[InningNumber].Batter1;
                batsman[0].Animation = "base2";
                batsman[0].State = GameObject.Player.PlayerState.Waiting2;
                batsman[0].RepeatAnimation = false;
                batsman[0].AnimationDone = true;
                batsman[0].Frame = 0;
            }
        }
        /// <summary>
        /// Reset both batsmen
        /// </summary>
        public void ResetBatsman()
        {
            // Get batsman to their original positions
            batsman[0].ResetTween();
            batsman[1].ResetTween();
            // The stumps are reset with the batsmen, so each new ball starts with both restored.
            ResetStumps();

            // For some reason, the 'player' role may be switched to a bowler 
            // as inningStatistics is opened, so we will make sure we correct this
            batsman[0].Role = GameObject.Player.PlayerRole.Batsman;
            batsman[1].Role = GameObject.Player.PlayerRole.Batsman;

            batsman[0].Alpha = 1f;
            batsman[1].Alpha = 1f;

            // Running state, power, movement and target are cleared so nothing carries over from
            // the previous ball.
            batsman[0].State = GameObject.Player.PlayerState.Waiting;
            batsman[0].Power = 0;
            batsman[1].State = GameObject.Player.PlayerState.Waiting;
            batsman[1].Power = 0;
            batsman[0].Stop();
            batsman[1].Stop();
            batsman[0].Target = null;
            batsman[1].Target = null;

            // The partnership names are filled only when it has none yet, so an existing
            // partnership keeps its pair.
            if (inningStatistics[inningNumber].CurrentPartnership.Batter1.Length == 0)
            {
                inningStatistics[inningNumber].CurrentPartnership.Batter1 = inningStatistics[inningNumber].Batter1;
                inningStatistics[inningNumber].CurrentPartnership.Batter2 = inningStatistics[inningNumber].Batter2;
            }
            // Initial batsmen placement should be based on this algorithm
            if (inningStatistics[inningNumber].Facing == 0)
            {
                // The striker stands at stump 0's X, 5 in from the -PITCH_LENGTH/2 end. The active
                // batsman's hand shifts X by -6.5 for left and -1 for right; with stump X -5 that
                // is -11.5 or -6.
                batsman[0].Position = new Vector3D(Stumps[0].Position.X, -(GameObject.PitchDescription.PITCH_LENGTH / 2) + 5, 0);
                if (GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == GameObject.PlayerDescription.HandType.Left)
                    batsman[0].Position.X += -6.5f;
                else
                    batsman[0].Position.X += -1f;
                batsman[0].OriginalPosition = batsman[0].Position.Copy();
                batsman[0].Name = inningStatistics[InningNumber].Batter1;
                batsman[0].MaxTimer = 10;
                float it = 82;
                // Here the side comes from the ball's Approach, not the bowler position. Anything
                // not more than 2 left of stump 0 gives 24, so there is no middle band as in
                // ResetNonFacing.
                if (GameObject.Ball.Instance.Approach < (Stumps[0].Position.X - 2)) // Left
                    it = 82;
                else // Right
                    it = 24;
                batsman[1].Position = new Vector3D(it - GameObject.PitchDescription.OFFSET, 170 - (GameObject.PitchDescription.PITCH_LENGTH / 2), 0);
                batsman[1].OriginalPosition = batsman[1].Position.Copy();
                batsman[1].Name = inningStatistics[InningNumber].Batter2;
                // The striker repeats its base pose, while the non-striker plays base2 once and is
                // marked done.
                batsman[0].Animation = "base";
                batsman[1].Animation = "base2";
                batsman[0].State = GameObject.Player.PlayerState.Waiting;
                batsman[1].State = GameObject.Player.PlayerState.Waiting2;
                batsman[0].RepeatAnimation = true;
                batsman[1].RepeatAnimation = false;
                batsman[0].AnimationDone = false;
                batsman[1].AnimationDone = true;
                batsman[0].Frame = 0;
                batsman[1].Frame = 0;
            }
            else
            {
                // The mirror case for Facing 1, with the roles of the two array slots swapped.
                batsman[1].Position = new Vector3D(Stumps[0].Position.X, -(GameObject.PitchDescription.PITCH_LENGTH / 2) + 5, 0);
                if (GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == GameObject.PlayerDescription.HandType.Left)
                    batsman[1].Position.X += -6.5f;
                else
                    batsman[1].Position.X += -1f;
                batsman[1].OriginalPosition = batsman[1].Position.Copy();
                batsman[1].Name = inningStatistics[InningNumber].Batter2;
                batsman[1].MaxTimer = 10;
                float it = 82;
                if (GameObject.Ball.Instance.Approach < (Stumps[0].Position.X - 2)) // Left
                    it = 82;
                else // Right
                    it = 24;
                batsman[0].Position = new Vector3D(it - GameObject.PitchDescription.OFFSET, 170 - (GameObject.PitchDescription.PITCH_LENGTH / 2), 0);
                batsman[0].OriginalPosition = batsman[0].Position.Copy();
                batsman[0].Name = inningStatistics[InningNumber].Batter1;
                batsman[1].Animation = "base";
                batsman[0].Animation = "base2";
                batsman[0].State = GameObject.Player.PlayerState.Waiting2;
                batsman[1].State = GameObject.Player.PlayerState.Waiting;
                batsman[1].RepeatAnimation = true;
                batsman[0].RepeatAnimation = false;
                batsman[1].AnimationDone = false;
                batsman[0].AnimationDone = true;
                batsman[0].Frame = 0;
                batsman[1].Frame = 0;
            }

            // Velocity is left null here, whereas NewInning gave the batsmen empty vectors.
            batsman[0].Velocity = null;
            batsman[1].Velocity = null;
        }
        /// <summary>
        /// Reset keeper to start a new ball
        /// </summary>
        public void ResetKeeper()
        {
            if (wicketKeeper != null)
            {
                wicketKeeper.IgnoreSwitch = true;
                wicketKeeper.Animation = "base";
                wicketKeeper.IgnoreSwitch = false;
                wicketKeeper.ResetTween();
                // The keeper's name is taken from the bowling team's Keeper on every ball.
                wicketKeeper.Name = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Keeper;
                NOPLn("KEEPER: " + wicketKeeper.Name);
                wicketKeeper.Role = GameObject.Player.PlayerRole.Keeper;
                wicketKeeper.Stop();
                // Without a pitch description or an active bowler description the position is not
                // changed. Other bowler types also keep the previous position.
                if (GameObject.Pitch.Instance.Description != null && GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription != null)
                {
                    switch (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
                    {
                        case GameObject.PlayerDescription.BowlerType.Fast:
                        case GameObject.PlayerDescription.BowlerType.MediumFast:
                        case GameObject.PlayerDescription.BowlerType.FastMedium:
                        case GameObject.PlayerDescription.BowlerType.Medium:
                            // For pace, the depth factor is min(-0.1, -min(1, MaxSpeed/130)),
                            // times BoundarySizeH * 0.11, behind the -L/2 end. With BoundarySizeH
                            // 1000, MaxSpeed 65 gives -0.5 * 110 = -55. A speed of 130 or more
                            // gives -110, and a very slow bowler is held at -0.1, giving -11.
                            wicketKeeper.Position = new Vector3D(52 - GameObject.PitchDescription.OFFSET, (Math.Min(-0.1f, -Math.Min(1, GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed / 130f)) * GameObject.Pitch.Instance.Description.BoundarySizeH * 0.11f) - (GameObject.PitchDescription.PITCH_LENGTH / 2), 0);
                            break;
                        case GameObject.PlayerDescription.BowlerType.LegSpin:
                        case GameObject.PlayerDescription.BowlerType.OffSpin:
                            // For spin, the keeper stands up close, 33 behind the -L/2 end.
                            wicketKeeper.Position = new Vector3D(52 - GameObject.PitchDescription.OFFSET, -25 - GameObject.PitchDescription.PITCH_LENGTH / 2 - 8, 0);
                            break;
                        default:
                            break;
                    }
                }
                // Slips move only for a listed bowler who is not a spinner, judged by
                // Bowler.Name's description rather than the active bowler description.
                if (GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(this.Bowler.Name) && GameObject.PlayerDescriptionManager.Instance.List[this.Bowler.Name].Type != GameObject.PlayerDescription.BowlerType.LegSpin && GameObject.PlayerDescriptionManager.Instance.List[this.Bowler.Name].Type != GameObject.PlayerDescription.BowlerType.OffSpin)
                {
                    // Counts the fielders whose position name contains "slip" in any case.
                    int slip = 0;
                    for (int i = 0; i < Fielders; i++)
                    {
                        if (Fielder[i].FieldPosition != null && Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
                        {
                            slip++;
                        }
                    }
                    for (int i = 0; i < Fielders; i++)
                    {
                        if (Fielder[i].FieldPosition != null && Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
                        {
                            // The first character of the position name is read as a number minus
                            // 2, so each slip name must begin with a digit or float.Parse throws.
                            // Y = keeper Y - slips * 25 + loc * 5; for example, 3 slips and a
                            // leading '1' gives keeper Y - 75 - 5. Both Position and
                            // OriginalPosition are set, so a later ResetPosition keeps the slip
                            // line.
                            var loc = float.Parse(Fielder[i].FieldPosition[0] + "") - 2;
                            Fielder[i].Position.Y = wicketKeeper.Position.Y - slip * 25 + loc * 5;
                            Fielder[i].OriginalPosition.Y = wicketKeeper.Position.Y - slip * 25 + loc * 5;
                        }
                    }
                }
                // The start position is saved only after the keeper's final spot is known.
                wicketKeeper.OriginalPosition = wicketKeeper.Position.Copy();
                wicketKeeper.Animation = "base";
            }
        }
        public GameObject.Player[] Umpires
        {
            get
            {
                return umpire;
            }
        }
        /// <summary>
        /// Reset umpires to start of ball
        /// </summary>
        public void ResetUmpires()
        {
            // Only the array is null-checked; both umpires must already exist, which NewInning
            // ensures.
            if (umpire != null)
            {
                // Umpire 0 stands 4 left of the stumps and 30 beyond the far end. Umpire 1 goes to
                // the side chosen by batting hand. With BoundaryRadiusW 400 that is X = 180 facing
                // left for a right-hander, or -180 facing right otherwise.
                umpire[0].Position = new Vector3D(stump[0].Position.X - 4, stump[1].Position.Y + 30, 0);
                umpire[0].Animation = "base_up";
                if (GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == GameObject.PlayerDescription.HandType.Right)
                {
                    umpire[1].Position = new Vector3D(GameObject.Field.Instance.BoundaryRadiusW * 0.450f, stump[0].Position.Y, 0);
                    umpire[1].Animation = "base_left";
                }
                else
                {
                    umpire[1].Position = new Vector3D(-GameObject.Field.Instance.BoundaryRadiusW * 0.450f, stump[0].Position.Y, 0);
                    umpire[1].Animation = "base_right";
                }
                umpire[0].RepeatAnimation = true;
                umpire[0].AnimationDone = false;
            }
        }
        /// <summary>
        /// Reset stumps to default positions
        /// </summary>
        public void ResetStumps()
        {
            if (stump != null)
            {
                stump[0].Reset();
                stump[1].Reset();
                stump[0].Animation = "base";
                stump[1].Animation = "base";
            }
        }
        /// <summary>
        /// Reset fielder to start a new ball
        /// </summary>
        /// <param name="updatePos">Whether to update fielder's position</param>
        public void ResetFielder(bool updatePos)
        {
            // Reset all the fielders to run towards their position at each ball

            List<int> sortedInd = new List<int>();
            List<float> sortedDist = new List<float>();
            List<Vector3D> sortedPos = new List<Vector3D>();

            for (int i = 0; i < Fielders; i++)
            {
                sortedInd.Add(i);
                // Each fielder's motion and tween are reset. One with no Position is placed at the
                // origin; otherwise it returns to its saved position through ResetPosition.
                fielder[i].Reset();
                fielder[i].ResetTween();
                if (fielder[i].Position == null)
                {
                    fielder[i].Position = new Vector3D();
                    sortedDist.Add(0f);
                }
                else
                {
                    fielder[i].ResetPosition();
                    float dist = GameObject.Pitch.Instance.Position.Sub(fielder[i].Position).Length();
                    sortedDist.Add(dist);
                }
                sortedPos.Add(fielder[i].Position.Copy());
                // Every fielder is left stopped, in the Running state, with the Fielder role and
                // the base pose.
                fielder[i].State = GameObject.Player.PlayerState.Running;
                fielder[i].Stop();

                fielder[i].Role = GameObject.Player.PlayerRole.Fielder;
                fielder[i].Animation = "base";
                fielder[i].AnimationDone = true;
                fielder[i].Frame = 0;
            }

            // The fielders are the bowling side's eleven less its keeper and the bowler.
            if (GameObject.TeamManager.Instance.BowlingTeam != null && GameObject.TeamManager.Instance.TeamList.ContainsKey(GameObject.TeamManager.Instance.BowlingTeam))
            {
                // Names are assigned only when the bowling team is set and listed.
                GameObject.Team team = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam];
                int k = 0;
                // Only the first 11 players are scanned, not Expected. Eligible players fill slots
                // in order until Fielders is reached; for example, with the keeper at index 0, the
                // bowler at 5 and 9 fielders, players 1-4 and 6-10 are used. Any slots left over
                // keep their previous Name.
                for (int i = 0; i < Math.Min(11, team.Players.Count) && k < Fielders; i++)
                {
                    if (team.Players[i] != team.Keeper && (bowler == null || team.Players[i] != bowler.Name))
                        fielder[k++].Name = team.Players[i];
                }
            }
        }
    }
}
