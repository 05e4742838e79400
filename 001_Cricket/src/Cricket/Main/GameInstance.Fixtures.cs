/*
 * Builds the match schedules for a career game: a dated list of two-team series, a domestic round
 * robin, and league fixtures read from a domestic definition. GenerateNextFTP reads team names
 * from a data file and pairs them with a circle-method round robin. It expands each pairing into
 * T20, one-day and Test entries according to the weaker side's strength, then dates them in the
 * parallel careerFTP lists and nulls the entries it marks back to back. LoadFTP reads those lists
 * from ftpIndex, moves the calendar to the next series, applies injuries for the weeks that
 * passed, and rebuilds pool A with its fixtures. GenerateNextDomesticSeries uses the instance
 * GenerateFixtures round robin, GenerateDomesticFixtures copies a league's listed games, and the
 * static GenerateFixtures only prints pairings, while the calendar fields, the fixture and
 * gameNumber dictionaries and the careerFTP lists are the state these methods share.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;
using Cricket.Service;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /* Methods */
        public void GenerateNextFTP()
        {
            int i;
            int j;
            int k;

            // Setting ftpIndex to -1 makes LoadFTP start its scan at entry 0, because it begins at
            // Math.Max(0, ftpIndex).
            ftpIndex = -1;

            // Each line of the data file is one team name read from a path relative to the working
            // directory, and strengths and indexes stay aligned with teams by position.
            List<String> teams = new List<String>();
            List<float> strengths = new List<float>();
            List<int> indexes = new List<int>();
            System.IO.StreamReader reader = new System.IO.StreamReader(@".\data\ftp.bdb");
            while (!reader.EndOfStream)
            {
                teams.Add(reader.ReadLine());
                strengths.Add(TeamManager.Instance.GetTeamStrength(teams[teams.Count - 1]));
                indexes.Add(teams.Count - 1);
            }
            /* Sort in order of strength descending */
            for (i = 0; i < indexes.Count; i++)
            {
                for (j = i + 1; j < indexes.Count; j++)
                {
                    if (strengths[indexes[j]] > strengths[indexes[i]])
                    {
                        k = indexes[j];
                        indexes[j] = indexes[i];
                        indexes[i] = k;
                    } 
                } 
            } 

            reader.Close();

            int n = teams.Count;
            bool haveByeWeek = false;
            // An odd count is padded with a phantom index n-1 that stands for a rest slot, and any
            // pairing with it is skipped below. With a single team, n becomes 2 and the only
            // pairing involves the rest slot, so no entries are made.
            if (n % 2 == 1)
            {
                haveByeWeek = true;
                n++;
            }
            // With the circle method, n-1 rounds of n/2 games give every pair exactly one meeting,
            // so 4 teams give 3 days of 2 games.
            int days = n - 1;
            int gamesPerDay = n / 2;

            /* Generate the fixtures */
            string[][] master = new string[days][];
            for (i = 0; i < days; i++)
            {
                master[i] = new string[gamesPerDay];
            }

            for (i = 0; i < days; i++)
            {
                for (j = 0; j < gamesPerDay; j++)
                {
                    // Index n-1 stays fixed and the others rotate, and slot 0 always pairs team i
                    // with n-1. For n = 4 and i = 1, j = 0 computes 1 against 1 before the
                    // override sets away to 3, and j = 1 gives (1+1)%3 = 2 against (3-1+1)%3 = 0.
                    int home = (i + j) % (n - 1);
                    int away = (n - 1 - j + i) % (n - 1);
                    if (j == 0)
                    {
                        away = n - 1;
                    }
                    // Pairings are kept as "home:away" index strings and parsed back with Split
                    // later.
                    master[i][j] = home + ":" + away;
                }
            }
            /* Re-arrange the fixtures, so they are not in a circular pattern */
            string[][] rearranged = new string[days][];
            for (i = 0; i < days; i++)
            {
                rearranged[i] = new string[1];
            }
            // Even slots take rounds 0, 1, 2 and so on, and odd slots take rounds from n/2 upward,
            // which interleaves the two halves of the rotation. For n = 6 the order is 0, 3, 1, 4,
            // 2, so low stops at n/2 and high at n-1 and each round is used once.
            int low = 0;
            int high = n / 2;
            for (i = 0; i < master.Length; i++)
            {
                if (i % 2 == 0)
                {
                    rearranged[i] = master[low];
                    low++;
                }
                else
                {
                    rearranged[i] = master[high];
                    high++;
                }
            }
            master = rearranged;

            /* Swap home and away of the first game on every other day */
            for (i = 0; i < master.Length; i++)
            {
                // Slot 0 holds the fixed index's game, so flipping it on odd days alternates that
                // team between the first and second position.
                if (i % 2 == 1)
                {
                    string[] swap = master[i][0].Split(new char[] { ':' });
                    master[i][0] = swap[1] + ":" + swap[0];
                }
            }

            // Per-team state keyed by name: dates holds {month, year, day} of the team's last
            // dated match, and lastOpponent and lastMode hold its last opponent and format.
            Dictionary<String, int[]> dates = new Dictionary<String, int[]>();
            Dictionary<String, String> lastOpponent = new Dictionary<String, String>();
            Dictionary<String, GameMode> lastMode = new Dictionary<String, GameMode>();
            // The five careerFTP lists are parallel, so entry i of each describes the same match,
            // and every append below adds to all five so they stay the same length.
            careerFTPTeams = new List<string>();
            careerFTPMode = new List<GameMode>();
            careerFTPDay = new List<int>();
            careerFTPMonth = new List<int>();
            careerFTPYear = new List<int>();
            /* Sort fixtures out into match priority */
            for (i = 0; i < days; i++)
            {
                for (j = 0; j < gamesPerDay; j++)
                {
                    String[] splits = master[i][j].Split(new char[] { ':' });
                    int t1 = int.Parse(splits[0]);
                    int t2 = int.Parse(splits[1]);
                    // When the count was padded, index n-1 has no name in teams, so pairings with
                    // it are dropped before any lookup.
                    if (haveByeWeek && (t1 == n - 1 || t2 == n - 1)) { continue; }

                    float t1_strength = TeamManager.Instance.GetTeamStrength(teams[t1]);
                    float t2_strength = TeamManager.Instance.GetTeamStrength(teams[t2]);
                    int numberOfT20 = 0;
                    int numberOfODI = 0;
                    int numberOfTest = 0;
                    // The weaker side decides the mix of formats. Strengths 0.8 and 0.7 give a
                    // minimum of 0.7, hence 3 Tests, 3 one-day games and 2 T20s, while two sides
                    // at 0.75 or more get 5 Tests.
                    float minimum_strength = Math.Min(t1_strength, t2_strength);
                    if (minimum_strength < 0.6f)
                    {
                        numberOfTest = 2;
                        numberOfODI = 3;
                        numberOfT20 = 3;
                    }
                    else if (minimum_strength < 0.75f)
                    {
                        numberOfTest = 3;
                        numberOfODI = 3;
                        numberOfT20 = 2;
                    }
                    else
                    {
                        numberOfTest = 5;
                        numberOfODI = 3;
                        numberOfT20 = 2;
                    }

                    try
                    {
                        // Each pairing appends a T20 block, then a one-day block, then a Test
                        // block. Day, month and year stay -1 until the calendar pass fills them.
                        for (var n1 = 0; n1 < numberOfT20; n1++)
                        {
                            careerFTPTeams.Add(teams[t1] + "," + teams[t2]);
                            careerFTPMode.Add(GameMode.T20);
                            careerFTPDay.Add(-1);
                            careerFTPMonth.Add(-1);
                            careerFTPYear.Add(-1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    for (var n2 = 0; n2 < numberOfODI; n2++)
                    {
                        careerFTPTeams.Add(teams[t1] + "," + teams[t2]);
                        careerFTPMode.Add(GameMode.OneDay);
                        careerFTPDay.Add(-1);
                        careerFTPMonth.Add(-1);
                        careerFTPYear.Add(-1);
                    }
                    for (var n3 = 0; n3 < numberOfTest; n3++)
                    {
                        careerFTPTeams.Add(teams[t1] + "," + teams[t2]);
                        careerFTPMode.Add(GameMode.Test);
                        careerFTPDay.Add(-1);
                        careerFTPMonth.Add(-1);
                        careerFTPYear.Add(-1);
                    }
                }
            }
            /* Now adulterate the array to give us "calender points" */

            System.Random r = new Random((int)System.DateTime.Now.Ticks);
            // Entries are dated in list order. Each new date is the later of the two teams' last
            // dates plus a non-negative gap, so a team's dates never move backward from one of its
            // entries to the next.
            for (i = 0; i < careerFTPTeams.Count; i++)
            {
                // The loading screen is refreshed every fifth entry.
                if (i % 5 == 0)
                {
                    Cricket.Main.Game.UpdateLoader(1.0f, true, 500, true);
                }
                // home and away keep the generated order even when the stored entry is reversed
                // below, and all the per-team lookups that follow use these local names.
                String home = careerFTPTeams[i].Split(new char[] { ',' })[0];
                String away = careerFTPTeams[i].Split(new char[] { ',' })[1];
                int home_hemisphere = TeamManager.Instance.GetHemisphere(home);
                int away_hemisphere = TeamManager.Instance.GetHemisphere(away);
                float home_strength = TeamManager.Instance.GetTeamStrength(home);
                float away_strength = TeamManager.Instance.GetTeamStrength(away);
                /* hemisphere, proper calender point */
                int hemisphere = 0;
                int startMonth = 0;
                /* find the correct valid point on the calender */
                if (TeamManager.Instance.GetHemisphere(calendarMonth) == home_hemisphere)
                {
                    hemisphere = home_hemisphere;
                    startMonth = 4;
                    careerFTPTeams[i] = home + "," + away;
                }
                else
                {
                    hemisphere = away_hemisphere;
                    startMonth = 11;
                    careerFTPTeams[i] = away + "," + home;
                }
                /* Setup reference for teams */
                if (!lastOpponent.ContainsKey(home)) { lastOpponent.Add(home, null); }
                if (!lastOpponent.ContainsKey(away)) { lastOpponent.Add(away, null); }
                if (!lastMode.ContainsKey(home)) { lastMode.Add(home, GameMode.Slog); }
                if (!lastMode.ContainsKey(away)) { lastMode.Add(away, GameMode.Slog); }
                /* Put it into the calender */
                if (!dates.ContainsKey(home)) { dates.Add(home, new int[] { startMonth, calendarYear, 1 }); }
                if (!dates.ContainsKey(away)) { dates.Add(away, new int[] { startMonth, calendarYear, 1 }); }
                /* compare dates to see who is more important to play */
                var backToBackGame = false;
                // Only a side outside the chosen hemisphere is checked. If its last date is not
                // earlier than the other side's, the entry is marked back to back and
                // gets no date.
                if (home_hemisphere != hemisphere)
                {
                    if (dates[home][1] > dates[away][1])
                    {
                        backToBackGame = true;
                    }
                    else if (dates[home][1] == dates[away][1] && dates[home][0] > dates[away][0])
                    {
                        backToBackGame = true;
                    }
                    else if (dates[home][1] == dates[away][1] && dates[home][0] == dates[away][0] && dates[home][2] >= dates[away][2])
                    {
                        backToBackGame = true;
                    }
                }
                else if (away_hemisphere != hemisphere)
                {
                    if (dates[away][1] > dates[home][1])
                    {
                        backToBackGame = true;
                    }
                    else if (dates[away][1] == dates[home][1] && dates[away][0] > dates[home][0])
                    {
                        backToBackGame = true;
                    }
                    else if (dates[away][1] == dates[home][1] && dates[away][0] == dates[home][0] && dates[away][2] >= dates[home][2])
                    {
                        backToBackGame = true;
                    }
                }

                if (!backToBackGame)
                {
                    // The arrays hold {month, year, day}, so they are reordered into the (year,
                    // month, day) order that the DateTime constructor takes.
                    var homeDate = new DateTime(dates[home][1], dates[home][0], dates[home][2]);
                    var awayDate = new DateTime(dates[away][1], dates[away][0], dates[away][2]);
                    /* take the later of the two dates */
                    DateTime date = homeDate.CompareTo(awayDate) > 0 ? homeDate : awayDate;
                    /* Did either team last play someone else? */
                    if ((lastOpponent[home] != null && lastOpponent[home] != away) ||
                        (lastOpponent[away] != null && lastOpponent[away] != home))
                    {
                        // A different earlier opponent for either side brings a gap of 16 to 21
                        // days, since r.Next() % 6 is 0 to 5.
                        date = date.AddDays(16 + (r.Next() % 6));
                    }
                    else
                    {
                        /* determine how many days before the teams should play again */
                        int delay = 0;
                        // Repeat meetings of the same pair wait according to the home side's last
                        // format only: 2 to 3 days after a T20, 3 to 4 after a one-day game, and
                        // 10 to 12 after a Test. After a Test on the 10th, the next match falls on
                        // the 20th to the 22nd.
                        if (lastMode[home] == GameMode.T20) { delay = Math.Max(delay, 2 + (r.Next() % 2)); }
                        else if (lastMode[home] == GameMode.OneDay) { delay = Math.Max(delay, 3 + (r.Next() % 2)); }
                        else if (lastMode[home] == GameMode.Test) { delay = Math.Max(delay, 10 + (r.Next() % 3)); }
                        /* add the delay */
                        date = date.AddDays(delay);
                    }

                    /* Update careerFTP */
                    careerFTPDay[i] = date.Day;
                    careerFTPMonth[i] = date.Month;
                    careerFTPYear[i] = date.Year;

                    /* Update the mode as teams play against each other */
                    lastOpponent[home] = away;
                    lastOpponent[away] = home;
                    lastMode[home] = careerFTPMode[i];
                    lastMode[away] = careerFTPMode[i];
                    /* update the date of the match for the careerFTP list */
                    dates[home][0] = date.Month;
                    dates[home][1] = date.Year;
                    dates[home][2] = date.Day;
                    dates[away][0] = date.Month;
                    dates[away][1] = date.Year;
                    dates[away][2] = date.Day;
                }
                else
                {
                    // A back-to-back entry is nulled rather than removed, which keeps the five
                    // lists aligned, and LoadFTP skips null teams.
                    careerFTPTeams[i] = null;
                }
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Starts the next career series from the careerFTP lists. It zeroes the season stats,
        /// picks the series, advances the calendar, applies injuries and builds a two-team pool
        /// with one fixture per entry before showing the tournament view. The scan below has to
        /// land on a non-null entry, because every read after it uses ftpIndex as a list index.
        /// </summary>
        public void LoadFTP()
        {
            // Every player's per-series batting, bowling and fielding counters are zeroed before
            // the new series begins.
            foreach (var k in PlayerDescriptionManager.Instance.List.Keys)
            {
                var pd = PlayerDescriptionManager.Instance.List[k];
                pd.Innings = 0;
                pd.Runs = 0;
                pd.BallsFaced = 0;
                pd.HighestNotOut = false;
                pd.HighestScore = 0;
                pd.Fours = 0;
                pd.Sixes = 0;
                pd.Fifties = 0;
                pd.Hundreds = 0;
                pd.NotOuts = 0;
                pd.Wickets = 0;
                pd.Balls = 0;
                pd.RunsConceded = 0;
                pd.FourWicketHauls = 0;
                pd.FiveWicketHauls = 0;
                pd.TenWicketHauls = 0;
                pd.MostWickets = 0;
                pd.MostRuns = 0;
                pd.Catches = 0;
                pd.Stumpings = 0;
                pd.Runouts = 0;
            }

            var gm = Mode;
            // ftpIndex advances over scheduled entries that share the current Mode and stops on the
            // first scheduled entry with a different mode. If every remaining one matches, it ends
            // on the last scheduled index.
            for (var n = Math.Max(0, ftpIndex); n < careerFTPTeams.Count; n++)
            {
                if (careerFTPTeams[n] == null) { continue; }
                ftpIndex = n;
                if (careerFTPMode[n] != gm) { break; }
            }

            // The series is run as a one-pool tournament of two teams, in the format of the chosen
            // entry.
            IsSeries = true;
            IsTournament = false;
            Mode = careerFTPMode[ftpIndex];
            TournamentName = GAME_MODE_ID[(int)mode].ToUpper() + " SERIES";
            TournamentPools = 1;
            TournamentTeams = 2;

            // The old calendar date is captured before it is overwritten, so the gap to the new
            // date can drive the injury update.
            var previousDate = new DateTime(calendarYear, calendarMonth, calendarDay);
            /* next date */
            calendarYear = careerFTPYear[ftpIndex];
            calendarMonth = careerFTPMonth[ftpIndex];
            calendarDay = careerFTPDay[ftpIndex];
            /* injury them up */
            var future = new DateTime(calendarYear, calendarMonth, calendarDay);
            // Whole days between the old and new calendar dates. Dividing by 7 gives weeks, so 21
            // days becomes 3.0.
            var daysElapsed = (int)future.Subtract(previousDate).TotalDays;
            /* Go through all of the playerdescriptions
                * if a player is injured, injure him for the gamemode you are playing. */
            foreach (var k in PlayerDescriptionManager.Instance.List.Keys)
            {
                // The weeks are passed as a float, so part weeks count, and 10 days pass about
                // 1.43.
                PlayerDescriptionManager.Instance.List[k].ApplyInjury(mode, daysElapsed / 7.0f, this);
            }
            List<String> seriesTeams = new List<String>();
            // Entries hold "first,second" names, and the first name becomes the series' first
            // team.
            seriesTeams.Add(careerFTPTeams[ftpIndex].Split(new char[] { ',' })[0]);
            seriesTeams.Add(careerFTPTeams[ftpIndex].Split(new char[] { ',' })[1]);

            IsTouramentDone = false;
            SimulateUntilGame = false;
            TournamentPools = 1;
            TournamentTeams = 2;

            // poolSize is 2 / 1 = 2, so both series teams go into pool A.
            int poolSize = TournamentTeams / TournamentPools;
            ClearTeam();
            int teamIndexer = 0;
            for (int j = 0; j < TournamentPools; j++)
            {
                String poolName = "" + (char)('A' + j);
                for (int i = 0; i < poolSize; i++)
                {
                    AddTeam(poolName, seriesTeams[teamIndexer], TeamManager.Control.CPU);
                    teamIndexer++;
                }
            }
            RemoveState();

            /* Generate fixtures */
            String name = "" + 'A';
            // Only pool A is rebuilt here, and its game number is reset to 0 at the end.
            fixture.Clear();
            fixture.Add(name, new List<TournamentFixture>());
            /* Start from this date */
            for (var i = Math.Max(0, ftpIndex); i < careerFTPTeams.Count; i++)
            {
                // The mode check comes before the null check, so the run ends at the first entry
                // of a different mode even if that entry is null. For lists built by
                // GenerateNextFTP, such a run stays inside one pairing's block of one format.
                if (careerFTPMode[i] != careerFTPMode[ftpIndex])
                {
                    break;
                }
                if (careerFTPTeams[i] == null)
                {
                    continue;
                }

                // Venues come from the grounds of the team named first in entry i, found by that
                // team's Animation value upper-cased, and a null result falls back to the "RSA"
                // list.
                List<String> venues = new List<String>();
                foreach (String key in TeamManager.Instance.TeamList.Keys)
                {
                    if (key == careerFTPTeams[i].Split(new char[] { ',' })[0])
                    {
                        venues = PitchDescriptionManager.Instance.GetVenuesByTeam(TeamManager.Instance.TeamList[key].Animation.ToUpper());
                        break;
                    }
                }
                if (venues == null)
                {
                    venues = PitchDescriptionManager.Instance.GetVenuesByTeam("RSA");
                }

                // The venue rotates with the entry index, so with 3 venues entry 7 gets venues[1].
                String venue = venues[i % venues.Count];

                TournamentFixture done = new TournamentFixture(name, careerFTPTeams[i].Split(new char[] { ',' })[0],
                    careerFTPTeams[i].Split(new char[] { ',' })[1], venue, this);

                fixture[name].Add(done);
            }

            TournamentGameNumber.Clear();
            TournamentGameNumber.Add(name, 0);

            AddState(new GameStateTournamentView(), false);
        }

        /* Domestic Apperance */
        public void GenerateNextDomesticSeries(GameMode mode)
        {
            /* Upload Player Stats for Online Profile */
            if (IsRegistered)
            {
                // Starts a domestic tournament for the career. When the career is registered, a
                // profile is logged in and online play is on, the stats are uploaded first. This
                // happens before the counters below are zeroed, so the stored description still
                // holds the finished series.
                if (ProfileManager.Instance.LoggedIn && OptionsManager.Instance.Online)
                {
                    string globalPlayerName = FindCareerPlayer();
                    /* Attempt to upload career stats */
                    for (var i = 0; i < 3; ++i)
                    {
                        // Up to three attempts are made. A thrown exception shows a dialog with
                        // the attempt number and tries again, and a call that returns normally
                        // ends the loop. After three failures the method carries on without an
                        // upload.
                        try
                        {
                            Service.Service s = new Service.Service();
                            s.UpdateCareer(ProfileManager.Instance.ActiveProfile.Name, /* Username */
                                globalPlayerName,                                      /* Player */
                                PlayerDescriptionManager.Instance.Store(globalPlayerName), /* PlayerDescrition */
                                careerDifficulty /* int difficulty */);
                        }
                        catch (Exception ex)
                        {
                            GameStateModalDialog dialog = new GameStateModalDialog("ERROR!", "Error uploading career stats - try (" + (i + 1) + "/3)",
                                false);
                            dialog.Parent = this;
                            dialog.Show();
                            continue;
                        }
                        break;
                    }
                }
            }

            // The same season counters as in LoadFTP are zeroed for every player.
            foreach (var k in PlayerDescriptionManager.Instance.List.Keys)
            {
                var pd = PlayerDescriptionManager.Instance.List[k];
                pd.Innings = 0;
                pd.Runs = 0;
                pd.BallsFaced = 0;
                pd.HighestNotOut = false;
                pd.HighestScore = 0;
                pd.Fours = 0;
                pd.Sixes = 0;
                pd.Fifties = 0;
                pd.Hundreds = 0;
                pd.NotOuts = 0;
                pd.Wickets = 0;
                pd.Balls = 0;
                pd.RunsConceded = 0;
                pd.FourWicketHauls = 0;
                pd.FiveWicketHauls = 0;
                pd.TenWicketHauls = 0;
                pd.MostWickets = 0;
                pd.MostRuns = 0;
                pd.Catches = 0;
                pd.Stumpings = 0;
                pd.Runouts = 0;
            }

            // IsSeries is cleared here, so GenerateFixtures below repeats the rounds by its games
            // argument and not by SeriesGames.
            IsHosting = false;
            IsNetworked = false;
            IsCareer = true;
            IsPracticing = PracticeMode.None;
            IsTournament = true;
            IsSeries = false;
            IsChallenge = false;

            Mode = mode;
            TournamentName = GAME_MODE_ID[(int)mode].ToUpper() + " SERIES";
            TournamentPools = 1;
            // The count of all teams serves as an upper bound for the selection loop and is
            // replaced by the number actually picked.
            TournamentTeams = TeamManager.Instance.TeamList.Count;
            SeriesGames = 2;
            KnockoutStage = 1;
            BestOf = 1;

            // The series starts on the third Wednesday of the next month: AddMonths(1) moves a
            // month ahead, the day is reset to 1 and stepped forward to a Wednesday, and 14 days
            // are added. If the 1st falls on a Friday, the first Wednesday is the 6th and the
            // start is the 20th, and the day never passes 21.
            var previousDate = new DateTime(calendarYear, calendarMonth, calendarDay);
            var startDate = new DateTime(calendarYear, calendarMonth, calendarDay);
            startDate = startDate.AddMonths(1);
            calendarYear = startDate.Year;
            calendarMonth = startDate.Month;
            calendarDay = 1;
            while (new DateTime(calendarYear, calendarMonth, calendarDay).DayOfWeek != DayOfWeek.Wednesday)
            {
                calendarDay++;
            }
            calendarDay += 14;
            startDate = new DateTime(calendarYear, calendarMonth, calendarDay);

            // The days skipped drive the injury weeks the same way as in LoadFTP.
            var daysSkipped = (int)startDate.Subtract(previousDate).TotalDays;
            /* Go through all of the playerdescriptions
             * if a player is injured, injure him for the gamemode you are playing. */
            foreach (var k in PlayerDescriptionManager.Instance.List.Keys)
            {
                PlayerDescriptionManager.Instance.List[k].ApplyInjury(mode, daysSkipped / 7.0f, this);
            }
            List<String> domesticTeams = new List<String>();
            /* collect the domestic teams */
            foreach (var k in TeamManager.Instance.TeamList.Keys)
            {
                // Only teams of the Domestic type are candidates.
                if (TeamManager.Instance.TeamList[k].Type == Team.TeamType.Domestic)
                {
                    domesticTeams.Add(k);
                }
            }

            var random = new Random((int)DateTime.Now.Ticks);
            var selection = new List<String>();
            /* build a new list of teams per pool randomly */
            while (selection.Count != TournamentTeams && domesticTeams.Count > 0)
            {
                selection.Add(domesticTeams[random.Next() % domesticTeams.Count]);
                domesticTeams.Remove(selection[selection.Count - 1]);
            }
            
            var p = 0;
            // With a single pool, poolSize equals the number selected, and all of those teams go
            // into pool A.
            TournamentTeams = selection.Count;
            var poolSize = TournamentTeams / TournamentPools;
            ClearTeam();
            for (var j = 0; j < TournamentPools; j++)
            {
                var poolName = "" + (char)('A' + j);
                for (var i = 0; i < poolSize; i++)
                {
                    AddTeam(poolName, selection[p], TeamManager.Control.CPU);
                    p++;
                }
            }
            RemoveState();

            // The pools are played as a round robin repeated SeriesGames times, which is twice
            // here.
            GenerateFixtures(SeriesGames);
            AddState(new GameStateTournamentView(), false);
        }

        /// <summary>
        /// Rebuilds fixture and gameNumber for each pool in teams. Every pool gets the same
        /// circle-method round robin as GenerateNextFTP, with a rest slot when the pool size is
        /// odd, and the full set of rounds is repeated games times, or SeriesGames times when
        /// IsSeries is set. Team indexes are turned into names with GetTeamName for that pool.
        /// </summary>
        public void GenerateFixtures(int games)
        {
            fixture = new Dictionary<String, List<TournamentFixture>>();
            gameNumber = new Dictionary<string, int>();
            foreach (String key in teams.Keys)
            {
                gameNumber.Add(key, 0);
                fixture.Add(key, new List<TournamentFixture>());
                int n = teams[key].Count;
                bool haveByeWeek = false;
                if (n % 2 == 1)
                {
                    haveByeWeek = true;
                    n++;
                }
                int days = n - 1;
                int gamesPerDay = n / 2;

                string[][] master = new string[days][];
                for (int i = 0; i < days; i++)
                {
                    master[i] = new string[gamesPerDay];
                }

                //Each has a game with the another team each day
                for (int i = 0; i < days; i++)
                {
                    for (int j = 0; j < gamesPerDay; j++)
                    {
                        int home = (i + j) % (n - 1);
                        int away = (n - 1 - j + i) % (n - 1);
                        if (j == 0)
                        {
                            away = n - 1;
                        }
                        master[i][j] = home + ":" + away;
                    }
                }
                string[][] masterWithGames = new string[days][];
                for (int i = 0; i < days; i++)
                {
                    masterWithGames[i] = new string[games];
                }
                // The rounds are interleaved from the two halves of the rotation exactly as in
                // GenerateNextFTP, and the fixed team's game is flipped on odd days.
                int l = 0;
                int h = n / 2;
                for (int k = 0; k < master.Length; k++)
                {
                    if (k % 2 == 0)
                    {
                        masterWithGames[k] = master[l];
                        l++;
                    }
                    else
                    {
                        masterWithGames[k] = master[h];
                        h++;
                    }
                }
                master = masterWithGames;

                for (int j = 0; j < master.Length; j++)
                {
                    if (j % 2 == 1)
                    {
                        string[] temp = master[j][0].Split(new char[] { ':' });
                        master[j][0] = temp[1] + ":" + temp[0];
                    }
                }

                //run to play against each team multloke times
                for (int w = 0; w < (IsSeries ? SeriesGames : games); w++)
                {
                    // Each repeat replays the same rounds with the same sides at home and away.
                    for (int k = 0; k < days; k++)
                    {
                        for (int j = 0; j < gamesPerDay; j++)
                        {
                            String[] pair = master[k][j].Split(new char[] { ':' });
                            int home = int.Parse(pair[0]);
                            int away = int.Parse(pair[1]);
                            if (haveByeWeek)
                            {
                                if (home == n - 1 || away == n - 1)
                                {
                                    continue;
                                }
                            }

                            // The fourth argument is k*gamesPerDay + j + w, so with 3 games a day,
                            // day 2, slot 1 of repeat 1 gives 2*3+1+1 = 8.
                            TournamentFixture done = new TournamentFixture(key, GetTeamName(key, home),
                                GetTeamName(key, away), k * gamesPerDay + j + w, this);
                            
                            fixture[key].Add(done);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints one "a,b" line per match for numbered teams and leaves the instance state
        /// untouched. Teams are split into pools of teams / pools, and each pool's indexes are
        /// offset by its first number, so 10 teams in 2 pools print teams 5 to 9 for the second
        /// pool. Integer division drops the leftovers, so 7 teams in 2 pools print only teams 0 to
        /// 5.
        /// </summary>
        public static void GenerateFixtures(int games, int teams, int pools)
        {
            //Each "pool"
            for (int poolIndex = 0; poolIndex < pools; poolIndex++)
            {
                int poolSize = teams / pools;
                // The offset is taken before the pool is padded with a rest slot, so the padding
                // doesn't shift the next pool's numbers.
                int teamOffset = poolSize * poolIndex;
                bool haveByeWeek = false;
                if (poolSize % 2 == 1)
                {
                    haveByeWeek = true;
                    poolSize++;
                }
                int days = poolSize - 1;
                int gamesPerDay = poolSize / 2;

                string[][] master = new string[days][];
                for (int i = 0; i < days; i++)
                {
                    master[i] = new string[gamesPerDay];
                }

                //Each has a game with the another team each day
                for (int i = 0; i < days; i++)
                {
                    for (int j = 0; j < gamesPerDay; j++)
                    {
                        int home = (i + j) % (poolSize - 1);
                        int away = (poolSize - 1 - j + i) % (poolSize - 1);
                        if (j == 0)
                        {
                            away = poolSize - 1;
                        }
                        master[i][j] = home + ":" + away;
                    }
                }
                string[][] masterWithGames = new string[days][];
                for (int i = 0; i < days; i++)
                {
                    masterWithGames[i] = new string[games];
                }
                int l = 0;
                int h = poolSize / 2;
                for (int i = 0; i < master.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        masterWithGames[i] = master[l];
                        l++;
                    }
                    else
                    {
                        masterWithGames[i] = master[h];
                        h++;
                    }
                }
                master = masterWithGames;

                for (int j = 0; j < master.Length; j++)
                {
                    if (j % 2 == 1)
                    {
                        string[] temp = master[j][0].Split(new char[] { ':' });
                        master[j][0] = temp[1] + ":" + temp[0];
                    }
                }

                //run to play against each team multloke times
                for (int w = 0; w < (games); w++)
                {
                    for (int k = 0; k < days; k++)
                    {
                        for (int j = 0; j < gamesPerDay; j++)
                        {
                            String[] pair = master[k][j].Split(new char[] { ':' });
                            int home = int.Parse(pair[0]);
                            int away = int.Parse(pair[1]);
                            if (haveByeWeek)
                            {
                                if (home == poolSize - 1 || away == poolSize - 1)
                                {
                                    continue;
                                }
                            }
                            Console.WriteLine((teamOffset + home) + "," + (teamOffset + away));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds pools and fixtures from the first stage of the league chosen by domesticLeague,
        /// using the league's listed games in order and no generated round robin. It resets fixture
        /// and gameNumber and records that first stage in DomesticStage.
        /// </summary>
        public void GenerateDomesticFixtures()
        {
            fixture = new Dictionary<String, List<TournamentFixture>>();
            gameNumber = new Dictionary<string, int>();

            Domestic d = DomesticManager.Instance.DomesticList[domesticLeague];
            String firstStage = d.StageSequence[0];
            DomesticStage = firstStage;

            /* step 1, add teams */
            foreach (var k in d.Games[firstStage].Keys)
            {
                /* add to fixture, required game number info */
                gameNumber.Add(k, 0);
                fixture.Add(k, new List<TournamentFixture>());
                /* teams saving home-team mechanism */
                Dictionary<String, Boolean> saveHome = new Dictionary<string, bool>();
                /* add teams to the pool */
                for (var i = 0; i < d.Games[firstStage][k].Count; i++)
                {
                    // Both sides of every listed game are passed to AddTeam, so a team goes
                    // through as many calls as it has games. saveHome gets one flag per distinct
                    // team in this pool, and each flag starts false.
                    AddTeam(k, d.Games[firstStage][k][i][0], TeamManager.Control.CPU);
                    AddTeam(k, d.Games[firstStage][k][i][1], TeamManager.Control.CPU);
                
                    if (!saveHome.ContainsKey(d.Games[firstStage][k][i][0])) { saveHome.Add(d.Games[firstStage][k][i][0], false); }
                    if (!saveHome.ContainsKey(d.Games[firstStage][k][i][1])) { saveHome.Add(d.Games[firstStage][k][i][1], false); }
                }

                /* step 2, add fixtures */
                for (var i = 0; i < d.Games[firstStage][k].Count; i++)
                {
                    // A flag belongs to the home team and is shared across all its opponents. A
                    // team listed at home three times in a row therefore plays at the visitor's
                    // ground, then its own, then the visitor's again, whoever the visitors are.
                    String home = d.Games[firstStage][k][i][0];
                    String away = d.Games[firstStage][k][i][1];
                    /* step 3, save the location of the match by toggling the location between
                     * each of the teams place, as they play each other twice in the regular season */
                    String location = "";
                    // The home team's flag is toggled after each of its matches. When home's flag is
                    // set, that match goes to home's ground and clears the flag. This alternates
                    // venues between two teams that meet twice.
                    if (saveHome[home]) { location = TeamManager.Instance.TeamList[home].HomeGround; saveHome[home] = !saveHome[home]; }
                    else { location = TeamManager.Instance.TeamList[away].HomeGround; saveHome[home] = !saveHome[home]; }                    
                    /* step 4, mold the data in the TournamentFixture */
                    TournamentFixture f = new TournamentFixture(k, home, away, location, this);
                    /* add this teams fixture to the teams fixture list */
                    fixture[k].Add(f);
                    if (VERBOSE) { NOPLn("ADDED " + home + " vs " + away + " TO POOL: [" + k + "]"); }
                }

                if (VERBOSE) { NOPLn("GAMES IN POOL = " + fixture[k].Count); }
            }
        }
    }
}
