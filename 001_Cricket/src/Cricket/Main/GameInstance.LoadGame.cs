/*
 * Restores a saved game from a line-based text file into this GameInstance's fields and into the
 * shared TeamManager and PlayerDescriptionManager singletons. Each value sits on its own line and
 * is read strictly in sequence, so the order of the ReadLine calls is itself the file format. The
 * sections are: a header, a career block only for career saves, match and pitch-wear state, the
 * section consumed by Read, optional lineups, stamina, and a tournament or series block. After the
 * reader is closed, the pitch texture, field, player objects and replay suite are rebuilt from the
 * restored state. A line that fails to parse throws partway through, and every field assigned
 * before that point keeps its new value.
 */
namespace Cricket.Main {
    using Cricket.Main.GameObject;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    public partial class GameInstance {

        /// <summary>
        /// Load the game from filename.
        /// </summary>
        /// <param name="filename">The name of the file to use to load the game.</param>

        public void LoadGame(string filename, bool test, PracticeMode pmode = GameInstance.PracticeMode.None) {
            // Session flags are cleared before reading. Simulation, networking, hosting and
            // tournament completion never carry over from whatever game was running; only the file
            // can set isTournamentDone again, near the end.
            SimulateUntilGame = false;
            TeamManager.Instance.ResetSquads();
            isTournamentDone = false;
            isNetworked = false;
            isHosting = false;

            // The pitch texture is removed at the working-directory path before any data is read.
            // It is written again only under the conditions checked after the reader closes.
            if (File.Exists(".\\textures\\pitch.png"))
                File.Delete(".\\textures\\pitch.png");

            // Both description databases are loaded before the save is read. For career saves the
            // player list is replaced further down with the players stored in the file, so these
            // loaded entries are dropped.
            PlayerDescriptionManager.Instance.Load(APPFOLDER + "\\data\\players.bdb");
            PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");

            StreamReader sr = new StreamReader(filename);

            // The header is four lines: the unique id, the raw tournament name, the career flag
            // and the super-over flag. Throughout the format a flag is true only when its line is
            // exactly "1"; any other text reads as false.
            UniqueID = Int64.Parse(sr.ReadLine());
            tournamentName = sr.ReadLine();
            
            IsCareer = sr.ReadLine().CompareTo("1") == 0;
            IsSuperOver = sr.ReadLine().CompareTo("1") == 0;

            if (IsCareer) {
                // Career saves always switch the action camera on, whatever setting was active
                // before loading.
                actionCam = true;
            }

            if (IsCareer) {
                // For career saves the name is taken from between the first and second '-' and cut
                // at '@', then trimmed. For example, "A - Cup @ B" splits to " Cup @ B", is cut to
                // " Cup " and trimmed to "Cup". The line must contain both '-' and '@', or Split's
                // index or Remove throws.
                tournamentName = tournamentName.Split('-')[1];
                tournamentName = tournamentName.Remove(tournamentName.IndexOf("@")).Trim();
            }
            else {
                // Non-career names keep everything before the first " -" and are not trimmed: "Cup
                // - save" becomes "Cup". If the line has no " -", IndexOf returns -1 and Remove
                // throws.
                tournamentName = tournamentName.Remove(tournamentName.IndexOf(" -"));
            }

            if (IsCareer) {
                // The career block begins with difficulty, the FTP index, the national flag, the
                // game mode and the game, stage and day counters. It then holds two calendar
                // dates, each stored as day, month and year on separate lines.
                careerDifficulty = Int32.Parse(sr.ReadLine());
                ftpIndex = Int32.Parse(sr.ReadLine());

                toNational = sr.ReadLine().CompareTo("1") == 0;
                tournamentMode = (GameMode)Int32.Parse(sr.ReadLine());
                careerGame = Int32.Parse(sr.ReadLine());
                careerStage = Int32.Parse(sr.ReadLine());
                careerDay = Int32.Parse(sr.ReadLine());
                prevCareerDay = Int32.Parse(sr.ReadLine());

                calendarDay = Int32.Parse(sr.ReadLine());
                calendarMonth = Int32.Parse(sr.ReadLine());
                calendarYear = Int32.Parse(sr.ReadLine());

                calendarDay2 = Int32.Parse(sr.ReadLine());
                calendarMonth2 = Int32.Parse(sr.ReadLine());
                calendarYear2 = Int32.Parse(sr.ReadLine());

                careerFTPTeams = new List<string>();
                careerFTPMode = new List<GameMode>();
                careerFTPDay = new List<int>();
                careerFTPMonth = new List<int>();
                careerFTPYear = new List<int>();
                Int32 i, j, k;

                // Each FTP entry takes five lines: team, mode, day, month and year. The five
                // parallel lists therefore share one index per fixture. With a count of 2, ten
                // lines are read and each list ends with two items.
                i = Int32.Parse(sr.ReadLine());
                for (j = 0; j < i; j++) {
                    careerFTPTeams.Add(sr.ReadLine());
                    careerFTPMode.Add((GameMode)Int32.Parse(sr.ReadLine()));
                    careerFTPDay.Add(Int32.Parse(sr.ReadLine()));
                    careerFTPMonth.Add(Int32.Parse(sr.ReadLine()));
                    careerFTPYear.Add(Int32.Parse(sr.ReadLine()));
                }

                Int32 i2;
                i2 = Int32.Parse(sr.ReadLine());
                careerSponsorship = new List<CareerSponsorship>();
                for (j = 0; j < i2; j++) {
                    CareerSponsorship cs = new CareerSponsorship();
                    // Each sponsorship takes four lines and each career item takes five.
                    // DateTime.Parse and Single.Parse here use the current culture, so these lines
                    // must match the locale the program runs under.
                    cs.Start = DateTime.Parse(sr.ReadLine());
                    cs.Duration = Int32.Parse(sr.ReadLine());
                    cs.Amount = Int32.Parse(sr.ReadLine());
                    cs.Name = sr.ReadLine();
                    careerSponsorship.Add(cs);
                }

                int i3;
                i3 = Int32.Parse(sr.ReadLine());
                careerItem = new List<CareerItem>();
                for (j = 0; j < i3; j++) {
                    CareerItem cs = new CareerItem();
                    cs.Name = sr.ReadLine();
                    cs.Cost = Int32.Parse(sr.ReadLine());
                    cs.Paid = Int32.Parse(sr.ReadLine());
                    cs.Interest = Single.Parse(sr.ReadLine());
                    cs.Purchased = DateTime.Parse(sr.ReadLine());
                    careerItem.Add(cs);
                }


                // Both dictionaries are replaced with empty ones, not cleared. After that the
                // player and team records stored in the career save are the only entries, and each
                // LoadSingle call reads its own record from the same reader.
                PlayerDescriptionManager.Instance.List = new Dictionary<string, PlayerDescription>();
                TeamManager.Instance.TeamList = new Dictionary<string, Team>();

                i = Int32.Parse(sr.ReadLine());
                for (j = 0; j < i; j++) {
                    PlayerDescriptionManager.Instance.LoadSingle(sr);
                }
                i = Int32.Parse(sr.ReadLine());
                for (k = 0; k < i; k++) {
                    TeamManager.Instance.LoadSingle(sr);
                }

                if (toNational) {
                    // A tournament backup follows only when the career is heading to a national
                    // side. Its Load reads from the same stream, so its position decides where the
                    // shared fields begin.
                    backup = new TournamentBackup();
                    backup.Load(sr);
                }
            }
            
            // Every save continues here with the cone angle, the two umpires, the simulation and
            // split flags, and the split count. Then comes one flag that says whether
            // match-progress and pitch-wear state follows.
            coneAngle = Single.Parse(sr.ReadLine());
            officiatingUmpires[0] = sr.ReadLine();
            officiatingUmpires[1] = sr.ReadLine();
            usedSim = sr.ReadLine().CompareTo("1") == 0;
            isSplit = sr.ReadLine().CompareTo("1") == 0;
            splitCount = Int32.Parse(sr.ReadLine());

            Boolean ok = sr.ReadLine().CompareTo("1") == 0;

            if (ok) {
                commentaryStart = Int32.Parse(sr.ReadLine());
                dayStart = Int32.Parse(sr.ReadLine());
                inningNumberStart = Int32.Parse(sr.ReadLine());
                overStart = Int32.Parse(sr.ReadLine());
                day = Int32.Parse(sr.ReadLine());
                maxDays = Int32.Parse(sr.ReadLine());
                over = Int32.Parse(sr.ReadLine());
                ballAge = Int32.Parse(sr.ReadLine());
                inningBreak = Int32.Parse(sr.ReadLine());
                lastInningBreak = Int32.Parse(sr.ReadLine());
                deteriorate = Single.Parse(sr.ReadLine());

                // The rough grid is stored cell by cell, with columns in the outer loop and rows
                // in the inner one. Each cell takes four lines: wear value, image index and two
                // offsets. A 2 by 3 grid would therefore take 24 lines.
                for (int i = 0; i < ROUGH_W; i++) {
                    for (int j = 0; j < ROUGH_H; j++) {
                        rough[i, j] = Single.Parse(sr.ReadLine());
                        roughImg[i, j] = Int32.Parse(sr.ReadLine());
                        roughOfs[i, j, 0] = Int32.Parse(sr.ReadLine());
                        roughOfs[i, j, 1] = Int32.Parse(sr.ReadLine());
                    }
                }
            }

            // This check uses the team names TeamManager holds at this moment, before Read and the
            // lineup blocks below. Two lines are always consumed so later reads stay aligned. Only
            // the batting team is checked, so the bowling team must also exist whenever the
            // batting team does.
            if (TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) {
                TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Keeper = sr.ReadLine();

                TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper = sr.ReadLine();
            }
            else {
                sr.ReadLine();
                sr.ReadLine();
            }

            // Read continues on the same reader. Its section must sit exactly here, between the
            // keeper lines and the lineup flags.
            Read(sr);

            // An optional lineup: a flag, a team name, then exactly Expected player lines. The
            // list is cleared first, so it ends with Expected entries. The named team must already
            // be in TeamList, or the indexer throws.
            if (sr.ReadLine().CompareTo("1") == 0) {

                TeamManager.Instance.BattingTeam = sr.ReadLine();

                TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Clear();

                for (Int32 i = 0; i < Expected; i++) {
                    TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Add(sr.ReadLine());
                }
            }

            if (sr.ReadLine().CompareTo("1") == 0) {

                TeamManager.Instance.BowlingTeam = sr.ReadLine();

                TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Clear();

                for (Int32 i = 0; i < Expected; i++) {
                    TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Add(sr.ReadLine());
                }
            }

            // A single line sets both modes. "1" marks a tournament, "2" a series, and anything
            // else neither, which also skips the whole block further down.
            String s = sr.ReadLine();

            isTournament = s.CompareTo("1") == 0;
            isSeries = s.CompareTo("2") == 0;


            // Stamina is stored as Expected * 2 lines of "id,value", covering both sides. Ids not
            // in the player list are skipped but their line is still consumed. The invariant
            // culture means a dot is the decimal separator here regardless of locale.
            for (Int32 i = 0; i < Expected * 2; i++) {
                String line = sr.ReadLine();
                String[] parts = line.Split(',');
                if (PlayerDescriptionManager.Instance.List.ContainsKey(parts[0])) {
                    PlayerDescriptionManager.Instance.List[parts[0]].Stamina = Single.Parse(parts[1], CultureInfo.InvariantCulture);
                }
            }

            // Clouds are generated only for normal play, not for practice or simulated loads. They
            // also need a pitch description for the weather values.
            if (pmode == PracticeMode.None && !SimulateUntilGame && !SimulateFromStart) {
                if (GameObject.Pitch.Instance.Description != null) {
                    // A new sky is made when none exists and an innings has begun, or on any
                    // non-test load whose current innings has statistics. In that second case any
                    // existing clouds are replaced.
                    if ((clouds == null && InningNumber > -1) || (!test && InningNumber > -1 && this.InningStatistics != null && this.InningStatistics[InningNumber] != null)) {
                        clouds = new Clouds();

                        // Both spreads grow as temperature drops below 40 and as humidity rises.
                        // At 40 degrees or more the temperature term is zero, so humidity alone
                        // sets the value. The vertical term divides by 20 and the horizontal one
                        // by 25, so the vertical spread reacts more to cold.
                        Single vert = Math.Max(0, 40 - GameObject.Pitch.Instance.Description.Temperature) / 20 + GameObject.Pitch.Instance.Description.Humidity / 100;

                        Single hori = Math.Max(0, 40 - GameObject.Pitch.Instance.Description.Temperature) / 25 + GameObject.Pitch.Instance.Description.Humidity / 100;

                        // Math.Pow(2, 8) is 256, so the generator is given the same size, 256, for
                        // both dimensions.
                        clouds.Generate(50000, (Int32)Math.Pow(2, 8), (Int32)Math.Pow(2, 8), vert * 1.0f, hori * 1.0f, false);
                    }
                }
            }

            if (isTournament || isSeries) {
                if (isSeries) {
                    // Only series saves carry the game count. The location, knockout stage,
                    // best-of value and squad size follow for both tournaments and series.
                    seriesGames = Int32.Parse(sr.ReadLine());
                }
                tournamentLocation = sr.ReadLine();
                knockoutStage = Int32.Parse(sr.ReadLine());
                bestOf = Int32.Parse(sr.ReadLine());
                SquadSize = Int32.Parse(sr.ReadLine());

                Int32 count, n;

                // Previous teams form three levels: key, then group, then team. Each level is
                // written as a count followed by its entries, so with counts of 1, 2 and 3 the
                // loops build one key holding two groups of three teams each.
                count = Int32.Parse(sr.ReadLine());
                prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
                for (n = 0; n < count; n++) {
                    String key = sr.ReadLine();
                    Int32 groupCount = Int32.Parse(sr.ReadLine());
                    prevTeams.Add(key, new SortedDictionary<string, SortedDictionary<String, TournamentTeam>>());
                    for (Int32 i = 0; i < groupCount; i++) {
                        String key2 = sr.ReadLine();
                        Int32 teamCount = Int32.Parse(sr.ReadLine());
                        prevTeams[key].Add(key2, new SortedDictionary<string, TournamentTeam>());
                        for (Int32 j = 0; j < teamCount; j++) {
                            String key3 = sr.ReadLine();
                            // Each team's control value is stored as an integer and cast to
                            // TeamManager.Control. It is followed by points, bonus points, wins,
                            // losses and draws.
                            TournamentTeam tournamentTeam = new TournamentTeam(key3, (TeamManager.Control)Int32.Parse(sr.ReadLine()));
                            tournamentTeam._Points = Single.Parse(sr.ReadLine());
                            tournamentTeam.BP = Single.Parse(sr.ReadLine());
                            tournamentTeam.Wins = Int32.Parse(sr.ReadLine());
                            tournamentTeam.Losses = Int32.Parse(sr.ReadLine());
                            tournamentTeam.Draws = Int32.Parse(sr.ReadLine());

                            Int32 resultCount = Int32.Parse(sr.ReadLine());
                            for (Int32 k = 0; k < resultCount; k++) {
                                // In previous-team results, each record starts with a line that is
                                // read and discarded. Exactly two innings follow, each as team
                                // name, runs, wickets and overs. Runs are parsed as integers and
                                // stored as Single.
                                sr.ReadLine();

                                String s2, s3;
                                TournamentResult value = new TournamentResult();
                                string key4 = s2 = sr.ReadLine();
                                Single value2 = (Single)Int32.Parse(sr.ReadLine());
                                value.Runs.Add(key4, value2);
                                value.Wickets.Add(s2, Int32.Parse(sr.ReadLine()));
                                value.Overs.Add(s2, Single.Parse(sr.ReadLine()));
                                string key5 = s3 = sr.ReadLine();
                                value2 = (Single)Int32.Parse(sr.ReadLine());
                                value.Runs.Add(key5, value2);
                                value.Wickets.Add(s3, Int32.Parse(sr.ReadLine()));
                                value.Overs.Add(s3, Single.Parse(sr.ReadLine()));
                                tournamentTeam.Result.Add(value);
                            }
                            prevTeams[key][key2].Add(key3, tournamentTeam);
                        }
                    }
                }

                count = Int32.Parse(sr.ReadLine());
                // Current tournament teams have two levels. Each team also carries its squad list,
                // which replaces the Squad of the same-named team in TeamList. That team must
                // already exist there, or the indexer throws.
                teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
                for (n = 0; n < count; n++) {
                    String key = sr.ReadLine();
                    Int32 teamCount = Int32.Parse(sr.ReadLine());
                    teams.Add(key, new SortedDictionary<string, TournamentTeam>());
                    for (Int32 i = 0; i < teamCount; i++) {
                        String key2 = sr.ReadLine();
                        List<String> list = new List<String>();

                        Int32 entries, k;

                        entries = Int32.Parse(sr.ReadLine());
                        for (k = 0; k < entries; k++) {
                            list.Add(sr.ReadLine());
                        }
                        TournamentTeam tournamentTeam2 = new TournamentTeam(key2, (TeamManager.Control)Int32.Parse(sr.ReadLine()));
                        TeamManager.Instance.TeamList[key2].Squad = list;
                        tournamentTeam2._Points = Single.Parse(sr.ReadLine());
                        tournamentTeam2.BP = Single.Parse(sr.ReadLine());
                        tournamentTeam2.Wins = Int32.Parse(sr.ReadLine());
                        tournamentTeam2.Losses = Int32.Parse(sr.ReadLine());
                        tournamentTeam2.Draws = Int32.Parse(sr.ReadLine());
                        Int32 resultCount = Int32.Parse(sr.ReadLine());
                        for (Int32 j = 0; j < resultCount; j++) {
                            // Unlike previous-team results, each current result starts with its
                            // own count of innings pairs. Each pair takes eight lines, four per
                            // team.
                            entries = Int32.Parse(sr.ReadLine());
                            TournamentResult tournamentResult2 = new TournamentResult();
                            for (k = 0; k < entries; k++) {
                                // Each result holds two entries per record read, keyed by team
                                // name. If the result already has that many keys, the loop stops early,
                                // and any records left unread in the file shift every later read.
                                if (tournamentResult2.Runs.Keys.Count == entries) {
                                    break;
                                }
                                String s4, s5;
                                string key3 = s4 = sr.ReadLine();
                                Single value;
                                value = (Single)Int32.Parse(sr.ReadLine());


                                tournamentResult2.Runs.Add(key3, value);
                                tournamentResult2.Wickets.Add(s4, Int32.Parse(sr.ReadLine()));
                                tournamentResult2.Overs.Add(s4, Single.Parse(sr.ReadLine()));
                                string key4 = s5 = sr.ReadLine();
                                value = (Single)Int32.Parse(sr.ReadLine());
                                tournamentResult2.Runs.Add(key4, value);
                                tournamentResult2.Wickets.Add(s5, Int32.Parse(sr.ReadLine()));
                                tournamentResult2.Overs.Add(s5, Single.Parse(sr.ReadLine()));
                            }
                            tournamentTeam2.Result.Add(tournamentResult2);
                        }
                        teams[key].Add(key2, tournamentTeam2);
                    }
                }

                // Fixtures are grouped by key. Each fixture takes four lines: two team names, an
                // integer time and a venue. The key is also passed to the fixture's constructor.
                count = Int32.Parse(sr.ReadLine());
                fixture = new Dictionary<string, List<TournamentFixture>>();
                for (n = 0; n < count; n++) {
                    String key = sr.ReadLine();
                    Int32 fixtureCount = Int32.Parse(sr.ReadLine());
                    fixture.Add(key, new List<TournamentFixture>());
                    for (Int32 i = 0; i < fixtureCount; i++) {
                        String team1 = sr.ReadLine();
                        String team2 = sr.ReadLine();
                        Int32 time = Int32.Parse(sr.ReadLine());
                        String venue = sr.ReadLine();
                        TournamentFixture item = new TournamentFixture(key, team1, team2, this);
                        item.Time = time;
                        item.Venue = venue;
                        fixture[key].Add(item);
                    }
                }

                // gameNumber maps a key to an integer, and each entry takes two lines. Its Add
                // means a key repeated in the file throws.
                count = Int32.Parse(sr.ReadLine());
                gameNumber = new Dictionary<String, Int32>();

                for (n = 0; n < count; n++) {
                    String key = sr.ReadLine();

                    Int32 val = Int32.Parse(sr.ReadLine());

                    gameNumber.Add(key, val);
                }

                TournamentKnockout = Int32.Parse(sr.ReadLine()) == 1;
                tournamentTeams = Int32.Parse(sr.ReadLine());
                pools = Int32.Parse(sr.ReadLine());
                TournamentTop = Int32.Parse(sr.ReadLine());

                // An empty line means there is no current fixture, and currentFixture keeps its
                // previous value. Otherwise this line is the fixture key, followed by the same
                // team, team, time and venue lines as a fixture entry.
                String s6 = sr.ReadLine();
                if (s6.Length > 0) {
                    currentFixture = new TournamentFixture(s6, sr.ReadLine(), sr.ReadLine(), this);
                    currentFixture.Time = Int32.Parse(sr.ReadLine());
                    currentFixture.Venue = sr.ReadLine();
                }
                tournamentWinner = sr.ReadLine();
                isTournamentDone = sr.ReadLine().CompareTo("1") == 0;
                domesticLeague = sr.ReadLine();
                domesticStage = sr.ReadLine();
                domesticPool = Int32.Parse(sr.ReadLine());
                // The stage is stored as an integer and cast to TournamentStages. Then comes a
                // counted list of result text lines, one line per result.
                tournamentStage = (TournamentStages)Int32.Parse(sr.ReadLine());
                count = Int32.Parse(sr.ReadLine());
                tournamentResult = new List<String>();

                Int32 numCount;

                for (numCount = 0; numCount < count; numCount++) {
                    tournamentResult.Add(sr.ReadLine());
                }

                count = Int32.Parse(sr.ReadLine());

                for (numCount = 0; numCount < count; numCount++) {
                    // Each player statistics record is an id followed by 23 lines, in this order:
                    // nine batting values, twelve bowling and fielding values, then the two form
                    // values.
                    String id = sr.ReadLine();

                    // Statistics for unknown ids are skipped by consuming their 23 lines, so the
                    // following reads stay aligned.
                    if (PlayerDescriptionManager.Instance.List.ContainsKey(id)) {
                        PlayerDescriptionManager.Instance.List[id].Runs = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].BallsFaced = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Fours = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Sixes = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Hundreds = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Fifties = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].NotOuts = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].HighestScore = Int32.Parse(sr.ReadLine());
                        // The highest-score not-out flag is trimmed and parsed as an integer. Only
                        // 1 counts as true, and a non-numeric line throws.
                        PlayerDescriptionManager.Instance.List[id].HighestNotOut = Int32.Parse(sr.ReadLine().Trim()) == 1;

                        PlayerDescriptionManager.Instance.List[id].Innings = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].RunsConceded = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Wickets = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Balls = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].MostWickets = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].MostRuns = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].FourWicketHauls = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].FiveWicketHauls = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].TenWicketHauls = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Catches = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Runouts = Int32.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].Stumpings = Int32.Parse(sr.ReadLine());

                        PlayerDescriptionManager.Instance.List[id].BattingForm = Single.Parse(sr.ReadLine());
                        PlayerDescriptionManager.Instance.List[id].BowlingForm = Single.Parse(sr.ReadLine());
                    } else {
                        for (int k = 0; k < 23; k++) {
                            sr.ReadLine();
                        }
                    }
                }
            }

            // Over-end is cleared for the first innings unconditionally, so inningStatistics and
            // its first entry must be set by this point. The second entry is touched only once a
            // later innings has begun.
            inningStatistics[0].OverEnd = false;
            if (inningNumber > 0)
                inningStatistics[1].OverEnd = false;

            // Every read is finished here. The steps after this only rebuild runtime objects from
            // the restored fields.
            sr.Close();

            // Outside test loads, the pitch texture deleted at the top is regenerated. The
            // spritesheet is reloaded and the field is rebuilt only after that new texture exists.
            if (!test && InningNumber > -1 && this.InningStatistics != null && this.InningStatistics[InningNumber] != null) {
                // The order matters here. The pitch image is written first, then the spritesheet
                // that uses it is reloaded, then the field is generated from the pitch description
                // and bound to this instance.
                PitchDescription.GeneratePitch(APPFOLDER + "\\textures\\pitch.png", false, isPracticing == PracticeMode.Batting, OptionsManager.Instance.QuickSimulation, Mode);
                Resources.Sprites.SpritesheetManager.Instance.ReloadSpritesheet(APPFOLDER + "\\textures\\set_pitch.ss");
                Field.Instance.Generate(PitchDescription, false, Mode);
                Field.Instance.SetInstance(this);
            }

            // The game is marked started and the field-set collection is emptied before the
            // players are configured and reset.
            started = true;

            FieldSet.Clear();

            // Each player object that exists gets its Test flag set to match whether the restored
            // mode is Test. Null arrays and null entries are skipped, so a partly built side does
            // not throw.
            if (mode == GameMode.Test) {
                for (Int32 i = 0; i < Fielders; i++) {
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
            else {
                for (Int32 i = 0; i < Fielders; i++) {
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

            // Gamepad input is switched off on every load, so it has to be enabled again
            // afterwards if wanted.
            global::Utility.Input.SDL.UseGamepad = false;

            // Objects are reset only once an innings has begun. The field is reset first and the
            // batsman last, after the camera, so each step follows the ones it may depend on.
            if (inningNumber > -1) {

                this.ResetField();

                this.ResetBowler();
                this.ResetBall();
                this.ResetKeeper();
                this.ResetFielder(true);
                this.ResetStumps();
                this.ResetUmpires();
                this.ResetCamera();

                this.ResetBatsman();
            }

            // The target-runs value is set to -1 on every load and is not read from the file.
            dlTargetRuns = -1;

            // A replay suite is opened only when the innings index is within bounds, its
            // statistics carry a replay file name, and saving highlights is switched on.
            if (inningNumber != -1 && inningStatistics != null && inningNumber < inningStatistics.Length && inningStatistics[inningNumber] != null && !String.IsNullOrEmpty(inningStatistics[inningNumber].ReplayFile)
                 && GameObject.OptionsManager.Instance.SaveHighlights) {

                // Any open replay suite is closed before a new one is made. The new one uses
                // FileMode.Create, which reopens the current innings' replay file and appends to it.
                if (Suite != null) {
                    Suite.Close(false);
                }
                Suite = new ReplaySuite(inningStatistics[inningNumber].ReplayFile, FileMode.Create);
            }

        }
    }
}
