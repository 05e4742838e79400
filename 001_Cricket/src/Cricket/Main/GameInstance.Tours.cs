/*
 * Runs the tournament, series and career tour side of the game instance. Teams sit in pools keyed
 * by pool name and then team name, and each pool has a fixture list and a counter of games played.
 * GetTopTeams ranks a pool by points and net run rate, and GetNextGame turns placeholder entries
 * in the fixture into real team names and a venue when the game comes up. CheckDone decides after
 * a game whether the tournament or series has finished or must move to the next domestic stage.
 * The career methods check parallel lists of tour teams, dates and modes against the calendar to
 * find and start the career player's national games.
 */
#define _DEBUG
#define _INSPECTOR

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Tao.OpenGl;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Cricket.Utility;


namespace Cricket.Main
{
    public partial class GameInstance
    {
        /// <summary>
        /// Builds three parallel lists of team name, points and net run rate, then orders them with
        /// an exchange sort: most points first, and net run rate breaks ties. Example: A 8 points
        /// with 0.5, B 12, C 8 with 1.2. At i=0, B beats A, giving B,A,C. At i=1, C ties A on
        /// points and has the higher rate, giving B,C,A. Because the tie test is &gt;=, an exact
        /// tie on both values also swaps.
        /// </summary>
        public String[] GetTopTeams(string pool)
        {
            List<String> pteams = new List<String>();
            List<float> ppoints = new List<float>();
            List<float> pnrr = new List<float>();

            foreach (string team in teams[pool].Keys)
            {
                pteams.Add(team);

                // Domestic leagues rank on _Points alone; a rate of 0 for every team leaves points
                // to decide.
                if (domesticLeague != null && domesticLeague.Length > 0)
                {
                    ppoints.Add((float)teams[pool][team]._Points);
                    pnrr.Add(0);
                }
                else
                {
                    ppoints.Add(teams[pool][team].Points);
                    // Test matches get no run rate, so teams level on points are ordered only by
                    // the swap rule.
                    if (mode == GameMode.Test)
                        pnrr.Add(0);
                    else
                        pnrr.Add(teams[pool][team].CalculateNRR(maximumOvers));
                }
            }

            for (int i = 0; i < pteams.Count; i++)
                for (int j = i + 1; j < pteams.Count; j++)
                    if (ppoints[j] > ppoints[i] || (ppoints[j] == ppoints[i] && pnrr[j] >= pnrr[i]))
                    {
                        // All three lists swap together so that each index still describes one
                        // team.
                        float tmpr = (float)ppoints[j];
                        ppoints[j] = ppoints[i];
                        ppoints[i] = tmpr;

                        string tmpt = pteams[j];
                        pteams[j] = pteams[i];
                        pteams[i] = tmpt;

                        float tmpnr = pnrr[j];
                        pnrr[j] = pnrr[i];
                        pnrr[i] = tmpnr;
                    }

            String[] s = new String[pteams.Count];

            for (int i = 0; i < pteams.Count; i++)
                s[i] = pteams[i];

            return s;
        }
        public bool TournamentKnockout { get; set; }
        public int TournamentTeams { get { return tournamentTeams; } set { tournamentTeams = value; } }
        public int TournamentTop { get; set; }
        public int TournamentPools { get { return pools; } set { pools = value; } }

        public bool IsTouramentDone { get { return isTournamentDone; } set { isTournamentDone = value; } }

        /// <summary>
        /// IsSeries and IsTournament exclude each other: setting either to true clears the other,
        /// but setting one to false leaves the other as it was.
        /// </summary>
        public bool IsSeries { get { return isSeries; } set { isSeries = value; if (isSeries) { isTournament = false; } } }
        public bool IsTournament { get { return isTournament; } set { isTournament = value; if (isTournament) isSeries = false; } }

        public TournamentFixture CurrentFixture { get { return currentFixture; } }

        /// <summary>
        /// Resets all tournament state to empty, not done and pool stage, giving AddTeam fresh
        /// dictionaries to fill.
        /// </summary>
        public void ClearTeam()
        {
            teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
            prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
            fixture = new Dictionary<string, List<TournamentFixture>>();
            gameNumber = new Dictionary<string,int>();
            isTournamentDone = false;
            tournamentStage = TournamentStages.Pool;
            tournamentResult = new List<string>();
        }

        public SortedDictionary<string, SortedDictionary<string, TournamentTeam>> TeamList { get { return teams; } set { teams = value; } }

        public Dictionary<string, List<TournamentFixture>> TournamentFixtures { get { return fixture; } }

        /// <summary>
        /// Creates the pool on first use. A team name already in the pool is ignored and the first
        /// entry is kept.
        /// </summary>
        public void AddTeam(string pool, string teamName, TeamManager.Control control)
        {
            TournamentTeam tm = new TournamentTeam(teamName, control);

            if (!teams.ContainsKey(pool))
                teams.Add(pool ,new SortedDictionary<string, TournamentTeam>());

            if (!teams[pool].ContainsKey(teamName))
                teams[pool].Add(teamName, tm);
        }

        /// <summary>
        /// Returns the pool's current fixture after filling in its teams and venue, or null once
        /// the tournament is done, the pool has no counter or every game has been played. The
        /// resolved names are written back into the fixture list, so later calls and fixtures that
        /// refer to this one see real teams.
        /// </summary>
        public TournamentFixture GetNextGame(string pool)
        {
            if (isTournamentDone)
                return null;

            if (!gameNumber.ContainsKey(pool)) return null;
            
            int g = gameNumber[pool];
            
            // A counter past the last index means the pool's games are finished.
            if (g > fixture[pool].Count - 1) return null;
            // Skips entries with an empty team and moves the stored counter forward too. It stops
            // at the last entry, so that entry is returned even if it is empty.
            while (g < fixture[pool].Count - 1 && (fixture[pool][g].Team1.Length == 0 || fixture[pool][g].Team2.Length == 0))
            {
                g++;
                gameNumber[pool]++;
            }

            if (fixture[pool].Count == 0)
                return null;

            int s = -1;
            // "W" or "L" followed by a number points at an earlier game in the same pool. "W3"
            // takes game 3's Winner; "L3" takes whichever side of game 3 did not win. If the rest
            // of the string is not an integer, as with a team name that starts with W or L, the
            // name is left as it is.
            if (fixture[pool][g].Team1.StartsWith("W") || fixture[pool][g].Team1.StartsWith("L"))
            {
                if (int.TryParse(fixture[pool][g].Team1.Substring(1), out s))
                {
                    if (fixture[pool][g].Team1.StartsWith("W"))
                        fixture[pool][g].Team1 = fixture[pool][s].Winner;
                    else if (fixture[pool][s].Winner.CompareTo(fixture[pool][s].Team1) == 0)
                        fixture[pool][g].Team1 = fixture[pool][s].Team2;
                    else
                        fixture[pool][g].Team1 = fixture[pool][s].Team1;
                    NOPLn("REPLACE T1 WITH: " + fixture[pool][g].Team1);
                }
            }

            if (fixture[pool][g].Team2.StartsWith("W") || fixture[pool][g].Team2.StartsWith("L"))
            {
                if (int.TryParse(fixture[pool][g].Team2.Substring(1), out s))
                {
                    if (fixture[pool][g].Team2.StartsWith("W"))
                        fixture[pool][g].Team2 = fixture[pool][s].Winner;
                    else if (fixture[pool][s].Winner.CompareTo(fixture[pool][s].Team2) == 0)
                        fixture[pool][g].Team2 = fixture[pool][s].Team1;
                    else
                        fixture[pool][g].Team2 = fixture[pool][s].Team2;
                    NOPLn("REPLACE T2 WITH: " + fixture[pool][g].Team2);
                }
            }

            // "N" followed by a number is a ranking place, resolved through GetTeamName after any
            // W or L replacement.
            if (fixture[pool][g].Team1.StartsWith("N"))
            {
                if (int.TryParse(fixture[pool][g].Team1.Substring(1), out s))
                {
                    fixture[pool][g].Team1 = GetTeamName(pool, int.Parse(fixture[pool][g].Team1.Substring(1)));
                }
            }

            if (fixture[pool][g].Team2.StartsWith("N"))
            {
                if (int.TryParse(fixture[pool][g].Team2.Substring(1), out s))
                {
                    fixture[pool][g].Team2 = GetTeamName(pool, int.Parse(fixture[pool][g].Team2.Substring(1)));
                }

            }

            // A venue of "TBA" becomes Team1's home ground, so Team1 must be known to TeamManager.
            if (fixture[pool][g].Venue.CompareTo("TBA") == 0)
                fixture[pool][g].Venue = TeamManager.Instance.TeamList[fixture[pool][g].Team1].HomeGround;

            return fixture[pool][g];
        }

        /// <summary>
        /// Returns 1 for any n below 2. Values of n above 12 give results too large for an int.
        /// </summary>
        public int Factorial(int n)
        {
            int res = 1;

            for (int i = 2; i <= n; i++)
                res *= i;

            return res;
        }

        /// <summary>
        /// Moves a pool index one step down for a negative dir and otherwise up, clamped to the
        /// range 0 to pool count minus 1. Example: with 3 pools, idx 2 and dir +1 stays 2. An idx
        /// that matches no pool is returned unchanged.
        /// </summary>
        public int FindPool(int idx, int dir)
        {
            Dictionary<int, string> x = new Dictionary<int, string>();
            int j = 0;
            foreach (string s in teams.Keys)
            {
                if (idx == j)
                {
                    if (dir < 0)
                        idx = Math.Max(0, idx - 1);
                    else
                        idx = Math.Min(teams.Keys.Count - 1, idx + 1);
                    break;
                }
                j++;
            }

            return idx;
        }

        /// <summary>
        /// Returns the idx-th pool name in the sorted key order, or null when idx is out of range.
        /// </summary>
        public string GetPoolName(int idx)
        {
            int j = 0;
            foreach (string s in teams.Keys)
            {
                if (idx == j)
                {
                    return s;
                }
                j++;
            }

            return null;
        }

        public int FindFirstPool()
        {
            int i = 0;
            return i;
        }

        /// <summary>
        /// Splits a run total into counts of fours (res[0]) and sixes (res[1]) over the given
        /// balls. Example: 30 runs from 6 balls takes sixes while the rate is above 4 (30, 24, 18),
        /// and at 12 from 3 the rate is exactly 4, so fours follow (12, 8, 4). That gives 3 fours
        /// and 3 sixes. Zero or negative input returns {0,0}.
        /// </summary>
        public int[] DeriveScore(int runs, int balls)
        {
            int[] res = new int[2];

            res[0] = 0; res[1] = 0;

            while (runs > 0 && balls > 0)
            {
                // start by taking the rr
                float rr = (float)runs / (float)balls;

                // try and take all the sixes
                if (rr > 4 && runs >= 6)
                {
                    runs -= 6; balls--; res[1]++;
                }
                else if (rr > 3 && runs >= 4)
                {
                    runs -= 4; balls--; res[0]++;
                }
                else
                {
                    // At lower rates the rest is guessed: fours are 75 to 100 percent of runs/6,
                    // and sixes fall between 0 and runs/15 minus 1. Each six removes one four,
                    // down to zero. Example: 20 runs gives 2 or 3 fours and, since 20/15 is 1, no
                    // sixes.
                    int fours = (int)((rnd.NextDouble() * 0.25 + 0.75) * (runs / 6));
                    res[0] += fours;
                    int sixes = rnd.Next() % Math.Max(1, runs / 15);
                    res[1] += sixes;
                    res[0] -= Math.Min(sixes, res[0]);
                    // Setting runs to zero ends the loop after this random split.
                    runs = 0;
                }
            }

            return res;
        }

        /// <summary>
        /// Sets isTournamentDone. A pool with no counter or no fixture list ends the tournament at
        /// once, which also keeps the final check below from indexing a missing key.
        /// </summary>
        public void CheckDone(String pool)
        {
            if (!gameNumber.ContainsKey(pool) || !fixture.ContainsKey(pool))
            {
                isTournamentDone = true;
            }
            else
            {
                // In the finals the top two teams play a best-of series. It ends when no games are
                // left or the trailer cannot catch the leader by winning every remaining game. A
                // win is worth the league's PointsForWin, or 4 outside a domestic league. Example:
                // best of 5 after 3 games, 12 points to 0: 0+4*2=8 is below 12, so it is done.
                if (tournamentStage == TournamentStages.Finals)
                {
                    string final1 = GetTeamName(pool, 0);
                    string final2 = GetTeamName(pool, 1);
                    float pointsFinal1 = teams[pool][final1].Points;
                    float pointsFinal2 = teams[pool][final2].Points;
                    int gamesLeft = this.bestOf - this.gameNumber[pool];

                    float possible1 = pointsFinal1 + (domesticLeague != null && domesticLeague.Length > 0 ? DomesticManager.Instance.DomesticList[domesticLeague].PointsForWin : 4) * gamesLeft;
                    float possible2 = pointsFinal2 + (domesticLeague != null && domesticLeague.Length > 0 ? DomesticManager.Instance.DomesticList[domesticLeague].PointsForWin : 4) * gamesLeft;
                    isTournamentDone = ((gamesLeft < 1) ||  ( ((pointsFinal1 > pointsFinal2) && (possible2 < pointsFinal1)) || ((pointsFinal2 > pointsFinal1) && (possible1 < pointsFinal2)) ) ) ? true : false;
                }
                else if (isSeries)
                {
                    // A series ends once every fixture is played, unless it belongs to a domestic
                    // league whose stage is not "FINAL".
                    if (gameNumber[pool] >= fixture[pool].Count)
                    {
                        if (String.IsNullOrEmpty(this.DomesticLeague) || this.domesticStage.ToUpper() == "FINAL")
                            isTournamentDone = true;
                    }
                }
            }

            // A domestic series that has played all its fixtures but is not finished moves on to
            // the next stage here.
            if (!isTournamentDone && isSeries && gameNumber[pool] >= fixture[pool].Count)
            {
                if (!String.IsNullOrEmpty(this.DomesticLeague))
                {
                    this.NextDomesticStage();
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a pool without a counter.
        /// </summary>
        public int Game(string pool)
        {
            return gameNumber[pool];
        }

        /// <summary>
        /// Describes the first tour entry dated from today up to 16 days ahead, since the upper
        /// bound today+17 is exclusive. Entries are "first,second" team strings. If the first team
        /// is the player's nation the text says home against the second team; otherwise it says
        /// away to the first team. Returns null when no entry falls in the window.
        /// </summary>
        public string NextFTP()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            DateTime dt = new DateTime(calendarYear, calendarMonth, calendarDay).AddDays(17);
            DateTime now = new DateTime(calendarYear, calendarMonth, calendarDay);

            for (int i = 0; i < careerFTPTeams.Count; i++)
            {
                if (careerFTPTeams[i] == null) { continue; }
                DateTime ftp = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                if (ftp.CompareTo(dt) < 0 && ftp.CompareTo(now) >= 0)
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat)
                    {
                        return " at home against " + s[1] + ".";
                    }
                    else
                    {
                        return " away to " + s[0] + ".";
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Like NextFTP, but it searches only after ftpIndex and requires the player's nation on
        /// either side. It returns the entry's index, or -1, and does not change ftpIndex.
        /// </summary>
        public int GetFTPIndex()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            DateTime dt = new DateTime(calendarYear, calendarMonth, calendarDay).AddDays(17);
            DateTime now = new DateTime(calendarYear, calendarMonth, calendarDay);

            for (int i = ftpIndex + 1; i < careerFTPTeams.Count; i++)
            {
                if (careerFTPTeams[i] == null) { continue; }
                DateTime ftp = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                if (ftp.CompareTo(dt) < 0 && ftp.CompareTo(now) >= 0)
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat || s[1] == nat)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// True when an entry in the 17-day window continues the entry before it. The previous
        /// entry must have the same teams string and mode and a date before today, meaning a
        /// multi-game tour is already under way. The first entry, and any entry whose predecessor
        /// is null, can never match.
        /// </summary>
        public bool HasFTPStarted()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            DateTime dt = new DateTime(calendarYear, calendarMonth, calendarDay).AddDays(17);
            DateTime now = new DateTime(calendarYear, calendarMonth, calendarDay);

            for (int i = 0; i < careerFTPTeams.Count; i++)
            {
                if (careerFTPTeams[i] == null || (i > 0 && careerFTPTeams[i - 1] == null)) { continue; }
                DateTime ftp = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                DateTime last = i > 0 ? new DateTime(careerFTPYear[i - 1], careerFTPMonth[i - 1], careerFTPDay[i - 1]) : ftp;
                if (ftp.CompareTo(dt) < 0 && ftp.CompareTo(now) >= 0 && 
                    i > 0 && last.CompareTo(now) < 0 && 
                    careerFTPTeams[i] == careerFTPTeams[i - 1] &&
                    careerFTPMode[i] == careerFTPMode[i - 1])
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat || s[1] == nat)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses a shorter window, today to today+12, and starts from ftpIndex, clamped to 0.
        /// </summary>
        public bool HasFTPGame()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            DateTime dt = new DateTime(calendarYear, calendarMonth, calendarDay).AddDays(13);
            DateTime now = new DateTime(calendarYear, calendarMonth, calendarDay);

            for (int i = Math.Max(0, ftpIndex); i < careerFTPTeams.Count; i++)
            {
                if (careerFTPTeams[i] == null) { continue; }
                DateTime ftp = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                if (ftp.CompareTo(dt) < 0 && ftp.CompareTo(now) >= 0)
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat || s[1] == nat)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool HasAnyFTPGame()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            // Adding one day below puts the last entry's own date inside the strict < test.
            int ind = careerFTPTeams.FindLastIndex(t => t != null);

            // The window runs to the last scheduled entry in the tour lists, so any game from today on
            // counts. This expects the lists to be ordered by date and not empty.
            DateTime dt = new DateTime(careerFTPYear[ind], careerFTPMonth[ind], careerFTPDay[ind]).AddDays(1);
            DateTime now = new DateTime(calendarYear, calendarMonth, calendarDay);

            for (int i = 0; i < careerFTPTeams.Count; i++)
            {
                if (careerFTPTeams[i] == null) { continue; }
                DateTime ftp = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                if (ftp.CompareTo(dt) < 0 && ftp.CompareTo(now) >= 0)
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat || s[1] == nat)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the first tour game dated exactly today that involves the player's nation, then
        /// stops. The calendar moves past the match: 5 days for a Test, 1 for OneDay or T20, none
        /// for any other mode. The career player joins the national squad, both teams are set to
        /// CPU control and the lineup selection state is pushed.
        /// </summary>
        public void StartNextFTPGame()
        {
            String pName = FindCareerPlayer();
            PlayerDescription p = PlayerDescriptionManager.Instance.List[pName];

            String nat = p.Nationality;

            for (int i = 0; i < careerFTPTeams.Count; i++)
            {
                if (careerFTPYear[i] == calendarYear && careerFTPMonth[i] == calendarMonth && careerFTPDay[i] == calendarDay)
                {
                    String[] s = careerFTPTeams[i].Split(',');

                    if (s[0] == nat || s[1] == nat)
                    {
                        DateTime next = new DateTime(calendarYear, calendarMonth, calendarDay);

                        if (careerFTPMode[i] == GameMode.Test)
                            next = next.AddDays(5);
                        else if (careerFTPMode[i] == GameMode.OneDay || careerFTPMode[i] == GameMode.T20)
                            next = next.AddDays(1);

                        calendarDay = next.Day;
                        calendarMonth = next.Month;
                        calendarYear = next.Year;

                        // Saves the current mode before the tour game's mode replaces it below.
                        tournamentMode = this.Mode;

                        TeamManager.Instance.TeamList[p.Nationality].Players.Add(pName);

                        // The first team in the entry bats first, whichever side is the player's
                        // nation.
                        TeamManager.Instance.BattingTeam = s[0];
                        TeamManager.Instance.BowlingTeam = s[1];
                        TeamManager.Instance.Controls.Clear();
                        TeamManager.Instance.Controls.Add(s[0], TeamManager.Control.CPU);
                        TeamManager.Instance.Controls.Add(s[1], TeamManager.Control.CPU);

                        this.Mode = careerFTPMode[i];

                        if (mode == GameMode.Test)
                            TimeManager.Instance.SetTime(10, 30, 0);
                        else
                        {
                            // Outside Tests the start time comes from currentFixture: a Time of 0
                            // means 10:30, and anything else means 14:30.
                            if (currentFixture.Time == 0)
                                TimeManager.Instance.SetTime(10, 30, 0);
                            else
                                TimeManager.Instance.SetTime(14, 30, 0);
                        }

                        // The innings is set up before the lineup selection state goes on the
                        // stack.
                        NewInning();

                        GameState gs = new GameStateLineupSelection(true);
                        gs.Parent = this;
                        State.Push(gs);
                        break;
                    }
                }
            }
        }
    }
}
