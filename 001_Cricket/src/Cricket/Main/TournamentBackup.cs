/*
 * Takes a snapshot of a running tournament from a GameInstance and the shared player and team
 * managers, writes it as one value per line, reads it back, and applies it to a GameInstance
 * again. Copy fills the fields, Save writes them, Load reads them back and Restore pushes them
 * into the game, so the usual order is Copy then Save, and later Load then Restore. Every
 * collection is written as a count line followed by its entries, and nothing marks where one
 * section ends. Load and Save must therefore handle the fields in exactly the same order, and a
 * change to one needs the same change in the other. Load and Restore also write straight into the
 * PlayerDescriptionManager and TeamManager singletons, not only into this object's fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tao.Sdl;
using Cricket.Main.GameObject;
using System.IO;

namespace Cricket.Main
{
    /// <summary>
    /// Holds one copy of the tournament state. Save writes the fields in their order here, and Load
    /// reads them in that order. Each text value must fit on one line, because Load reads exactly
    /// one line for each of them.
    /// </summary>
    public class TournamentBackup
    {
        #region Properties

        /// <summary>
        /// Keyed by player name and then by game mode. Copy adds an entry for every player in
        /// PlayerDescriptionManager, even one whose career is empty, and Restore applies an entry
        /// only while that name is still a player there.
        /// </summary>
        public Dictionary<string, Dictionary<GameInstance.GameMode, CareerDescription>> career;

        /// <summary>
        /// Copy sets the date from the GameInstance, and Save and Load carry it. Restore never
        /// reads these three fields.
        /// </summary>
        public int calendarYear;
        public int calendarMonth;
        public int calendarDay;

        /// <summary>
        /// Save writes it on a tagged first line. A file written before that line existed loads
        /// without it, and then this keeps whatever value it held before.
        /// </summary>
        public GameInstance.GameMode mode;
        /// <summary>
        /// Copy sets this to true only when the game is a series and not a tournament as well.
        /// Restore uses its negation as the tournament flag.
        /// </summary>
        public bool isSeries;
        public string tournamentLocation;
        public int knockoutStage;
        public int bestOf;
        public int SquadSize;
        /// <summary>
        /// Three string keys lead to each team. Save writes every result of a team as a count line
        /// followed by name, runs, wickets and overs entries.
        /// </summary>
        public SortedDictionary<String, SortedDictionary<String, SortedDictionary<String, TournamentTeam>>> prevTeams;
        /// <summary>
        /// The inner key is a team name, and it must also be a key in
        /// TeamManager.Instance.TeamList, because Save reads that team's squad from there and Load
        /// writes it back there.
        /// </summary>
        public SortedDictionary<String, SortedDictionary<String, TournamentTeam>> teams;
        /// <summary>
        /// Each fixture's own pool is not written per entry. Load passes the list's key as the
        /// first constructor argument of every fixture in that list.
        /// </summary>
        public Dictionary<String, List<TournamentFixture>> fixture;
        public Dictionary<String, int> gameNumber;
        public bool TournamentKnockout;
        public int tournamentTeams;
        public int pools;
        public int TournamentTop;
        /// <summary>
        /// When this is null, Save writes a single blank line, and Load reads that as no current
        /// fixture.
        /// </summary>
        public TournamentFixture currentFixture;
        /// <summary>
        /// When this is null, StreamWriter writes it as an empty line, so it loads back as an empty
        /// string rather than null. The text fields below behave the same way.
        /// </summary>
        public string tournamentWinner;
        public bool isTournamentDone;
        public string domesticLeague;
        public string domesticStage;
        public int domesticPool;
        /// <summary>
        /// Stored in the file as the enum's integer value.
        /// </summary>
        public GameInstance.TournamentStages tournamentStage;
        public List<string> tournamentResult;

        /// <summary>
        /// Keyed by player name. These are the counters Copy takes from PlayerDescriptionManager,
        /// and Restore writes them back there. The two form values are not part of it.
        /// </summary>
        public Dictionary<string, TournamentStats> stats;
        #endregion

        /// <summary>
        /// Reads from the stream's current position in the format Save writes, and it must consume
        /// exactly what Save wrote, because every count line decides how many lines follow. A line
        /// that is out of step usually fails int.Parse or float.Parse with a FormatException.
        /// Squads and player counters go into the managers while the read is in progress, so a
        /// failure partway through leaves them partly updated.
        /// </summary>
        public void Load(StreamReader dat)
        {
            // Each collection is built again from nothing, so nothing from an earlier Load or Copy
            // survives.
            career = new Dictionary<string, Dictionary<GameInstance.GameMode, CareerDescription>>();
            // An older file has no mode line and starts with the career count.
            if (dat.Peek() == 'm')
            {
                // For the line "mode 3", Substring(5) skips the five characters "mode " and parses
                // "3".
                mode = (GameInstance.GameMode)int.Parse(dat.ReadLine().Substring(5));
            }
            // A player with two modes takes one name line, the count "2", and then for each mode a
            // mode line followed by the lines that CareerDescription writes.
            int limit = int.Parse(dat.ReadLine());
            for(int i = 0; i < limit; i++)
            {
                string name = dat.ReadLine();
                // Dictionary.Add throws an ArgumentException when the file repeats a player name.
                career.Add( name, new Dictionary<GameInstance.GameMode,CareerDescription>() );
                int subCount = int.Parse(dat.ReadLine());
                for(int j = 0; j < subCount; j++)
                {
                    // A cast from int to an enum does not check the value, so a number with no
                    // named mode still loads.
                    GameInstance.GameMode x = (GameInstance.GameMode)int.Parse(dat.ReadLine());
                    career[name].Add(x, new CareerDescription());
                    // CareerDescription.Load reads its own lines from the same reader. It has to
                    // stop exactly where CareerDescription.Save stopped, or every line after it is
                    // read out of place.
                    career[name][x].Load(dat);
                }
            }
            calendarYear = int.Parse(dat.ReadLine());
            calendarMonth = int.Parse(dat.ReadLine());
            calendarDay = int.Parse(dat.ReadLine());
            // Save writes the flag as 1 or 0. Any text other than "1" reads as false.
            isSeries = dat.ReadLine().CompareTo("1") == 0;
            tournamentLocation = dat.ReadLine();
            knockoutStage = int.Parse(dat.ReadLine());
            bestOf = int.Parse(dat.ReadLine());
            SquadSize = int.Parse(dat.ReadLine());

            // The outermost count of prevTeams. A level name and its count line come before each
            // nested level.
            int listCount = int.Parse(dat.ReadLine());
            prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
            for(int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                int listSubCount = int.Parse(dat.ReadLine());
                prevTeams.Add(listIndex, new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>());
                for(int j = 0; j < listSubCount; j++)
                {
                    string teamIndex = dat.ReadLine();
                    int teamCount = int.Parse(dat.ReadLine());
                    prevTeams[listIndex].Add(teamIndex, new SortedDictionary<string, TournamentTeam>());

                    for(int k = 0; k < teamCount; k++)
                    {
                        string teamIndex2 = dat.ReadLine();
                        // The team name comes first, then the integer value of its Control, and
                        // the constructor takes both.
                        TournamentTeam temp = new TournamentTeam(teamIndex2, (TeamManager.Control)int.Parse(dat.ReadLine()));
                        // float.Parse and StreamWriter both use the current culture, so decimal
                        // values round-trip when saving and loading run under the same culture.
                        temp._Points = float.Parse(dat.ReadLine());
                        temp.BP = float.Parse(dat.ReadLine());
                        temp.Wins = int.Parse(dat.ReadLine());
                        temp.Losses = int.Parse(dat.ReadLine());
                        temp.Draws = int.Parse(dat.ReadLine());

                        int resultCount = int.Parse(dat.ReadLine());
                        for(int m = 0; m < resultCount; m++)
                        {
                            // This line is the entry count that Save writes for every result. It
                            // is skipped because exactly two entries are read next, eight lines in
                            // all, so every previous-team result has to hold two keys.
                            dat.ReadLine();
                            TournamentResult result = new TournamentResult();
                            // Each entry is a key followed by its runs, wickets and overs, and the
                            // three dictionaries share that key. A repeated key throws from Add.
                            string ind = dat.ReadLine();
                            result.Runs.Add(ind, int.Parse(dat.ReadLine()));
                            result.Wickets.Add(ind, int.Parse(dat.ReadLine()));
                            result.Overs.Add(ind, float.Parse(dat.ReadLine()));
                            ind = dat.ReadLine();
                            result.Runs.Add(ind, int.Parse(dat.ReadLine()));
                            result.Wickets.Add(ind, int.Parse(dat.ReadLine()));
                            result.Overs.Add(ind, float.Parse(dat.ReadLine()));

                            temp.Result.Add(result);
                        }

                        prevTeams[listIndex][teamIndex].Add(teamIndex2, temp);
                    }
                }
            }

            listCount = int.Parse(dat.ReadLine());
            teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
            for (int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                int listSubCount = int.Parse(dat.ReadLine());
                teams.Add(listIndex, new SortedDictionary<string, TournamentTeam>());
                for (int j = 0; j < listSubCount; j++)
                {
                    // In this section the squad list comes between the team name and its Control
                    // line, which the prevTeams section does not have.
                    string teamIndex = dat.ReadLine();

                    List<string> squad = new List<string>();
                    int squadCount = int.Parse(dat.ReadLine());
                    // A count of zero gives an empty list. Save writes that count when the team's
                    // squad is null, so after a reload the squad is empty rather than null.
                    for(int k = 0; k < squadCount; k++)
                    {
                        squad.Add(dat.ReadLine());
                    }

                    TournamentTeam temp = new TournamentTeam(teamIndex, (TeamManager.Control)int.Parse(dat.ReadLine()));
                    // This replaces the live squad in TeamManager during the read. The team name
                    // must already be a key in TeamList.
                    TeamManager.Instance.TeamList[teamIndex].Squad = squad;
                    temp._Points = float.Parse(dat.ReadLine());
                    temp.BP = float.Parse(dat.ReadLine());
                    temp.Wins = int.Parse(dat.ReadLine());
                    temp.Losses = int.Parse(dat.ReadLine());
                    temp.Draws = int.Parse(dat.ReadLine());

                    int resultCount = int.Parse(dat.ReadLine());
                    for (int m = 0; m < resultCount; m++)
                    {
                        // This is the number of entries Save wrote for this result.
                        int count = int.Parse(dat.ReadLine());
                        TournamentResult result = new TournamentResult();
                        // Entries are read in pairs until the key count reaches the count. For a
                        // count of 2, the first pass reads two entries and the second pass breaks.
                        // For 4, two passes read four entries and the third breaks. For 0, the
                        // loop does not run.
                        for(int p = 0; p < count; p++)
                        {
                            if (result.Runs.Keys.Count == count)
                            {
                                break;
                            }
                            string ind = dat.ReadLine();
                            result.Runs.Add(ind, int.Parse(dat.ReadLine()));
                            result.Wickets.Add(ind, int.Parse(dat.ReadLine()));
                            result.Overs.Add(ind, float.Parse(dat.ReadLine()));
                            ind = dat.ReadLine();
                            result.Runs.Add(ind, int.Parse(dat.ReadLine()));
                            result.Wickets.Add(ind, int.Parse(dat.ReadLine()));
                            result.Overs.Add(ind, float.Parse(dat.ReadLine()));
                        }

                        temp.Result.Add(result);
                    }

                    teams[listIndex].Add(teamIndex, temp);
                }
            }

            listCount = int.Parse(dat.ReadLine());
            fixture = new Dictionary<string, List<TournamentFixture>>();
            for(int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                int listSubCount = int.Parse(dat.ReadLine());
                fixture.Add(listIndex, new List<TournamentFixture>());
                for (int j = 0; j < listSubCount; j++)
                {
                    String team1 = dat.ReadLine();
                    String team2 = dat.ReadLine();
                    int time = int.Parse(dat.ReadLine());
                    String venue = dat.ReadLine();

                    // The list's key becomes the fixture's first constructor argument, because
                    // Save writes only the teams, time and venue of each fixture.
                    TournamentFixture z = new TournamentFixture(listIndex, team1, team2);
                    z.Time = time;
                    z.Venue = venue;

                    fixture[listIndex].Add(z);
                }
            }

            listCount = int.Parse(dat.ReadLine());
            gameNumber = new Dictionary<string, int>();
            for(int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                int listSubCount = int.Parse(dat.ReadLine());
                // Each entry is a key line followed by one integer, which is stored as it is.
                gameNumber.Add(listIndex, listSubCount);
            }

            // Only the value 1 means true. Every other integer reads as false.
            TournamentKnockout = int.Parse(dat.ReadLine()) == 1;
            tournamentTeams = int.Parse(dat.ReadLine());
            pools = int.Parse(dat.ReadLine());
            TournamentTop = int.Parse(dat.ReadLine());
            // A zero-length line means there is no current fixture. Otherwise it is the fixture's
            // pool, and four more lines follow.
            String cfName = dat.ReadLine();
            if (cfName.Length > 0)
            {
                // C# evaluates arguments from left to right, so the first ReadLine gives the first
                // team and the second gives the second.
                currentFixture = new TournamentFixture(cfName, dat.ReadLine(), dat.ReadLine());
                currentFixture.Time = int.Parse(dat.ReadLine());
                currentFixture.Venue = dat.ReadLine();
            }
            tournamentWinner = dat.ReadLine();
            isTournamentDone = dat.ReadLine().CompareTo("1") == 0;

            domesticLeague = dat.ReadLine();
            domesticStage = dat.ReadLine();
            domesticPool = int.Parse(dat.ReadLine());
            // Cast from the stored integer with no range check.
            tournamentStage = (GameInstance.TournamentStages)int.Parse(dat.ReadLine());

            // One line for each result string, in the order the list held them.
            listCount = int.Parse(dat.ReadLine());
            tournamentResult = new List<string>();
            for(int i = 0; i < listCount; i++)
            {
                tournamentResult.Add(dat.ReadLine());
            }

            // This block holds the live counters that Save read from PlayerDescriptionManager, and
            // Load writes them straight into the matching players.
            listCount = int.Parse(dat.ReadLine());
            for(int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                // Only players known to the manager are updated. The name still has to be read
                // here to stay in step with the file.
                if (PlayerDescriptionManager.Instance.List.ContainsKey(listIndex))
                {
                    PlayerDescriptionManager.Instance.List[listIndex].Runs = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].BallsFaced = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Fours = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Sixes = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Hundreds = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Fifties = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].NotOuts = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].HighestScore = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].HighestNotOut = dat.ReadLine().CompareTo("1") == 0;
                    PlayerDescriptionManager.Instance.List[listIndex].Innings = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].RunsConceded = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Wickets = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Balls = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].MostWickets = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].MostRuns = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].FourWicketHauls = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].FiveWicketHauls = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].TenWicketHauls = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Catches = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Runouts = int.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].Stumpings = int.Parse(dat.ReadLine());
                    // Only this block carries the two form values. The stats block below does not.
                    PlayerDescriptionManager.Instance.List[listIndex].BattingForm = float.Parse(dat.ReadLine());
                    PlayerDescriptionManager.Instance.List[listIndex].BowlingForm = float.Parse(dat.ReadLine());
                }
                else
                {
                    Console.WriteLine("ERROR");
                    // 23 is the number of value lines Save writes per player, from Runs through
                    // BowlingForm. Skipping them keeps the reader aligned for a player the manager
                    // does not have, and adding or removing a player field means changing this
                    // number.
                    for (int j = 0; j < 23; j++)
                    {
                        dat.ReadLine();
                    }
                }
            }

            listCount = int.Parse(dat.ReadLine());
            // The stats snapshot goes into this object only. Restore is what later writes it into
            // the players.
            stats = new Dictionary<string, TournamentStats>();
            for (int i = 0; i < listCount; i++)
            {
                String listIndex = dat.ReadLine();
                stats.Add(listIndex, new TournamentStats());
                // These fields are read in alphabetical order of their names, which matches the
                // order Save writes them.
                stats[listIndex].balls = int.Parse(dat.ReadLine());
                stats[listIndex].ballsFaced = int.Parse(dat.ReadLine());
                stats[listIndex].catches = int.Parse(dat.ReadLine());
                stats[listIndex].fifties = int.Parse(dat.ReadLine());
                stats[listIndex].fiveWickets = int.Parse(dat.ReadLine());
                stats[listIndex].fours = int.Parse(dat.ReadLine());
                stats[listIndex].fourWickets = int.Parse(dat.ReadLine());
                stats[listIndex].highestNotOut = dat.ReadLine().CompareTo("1") == 0;
                stats[listIndex].highestScore = int.Parse(dat.ReadLine());
                stats[listIndex].hundreds = int.Parse(dat.ReadLine());
                stats[listIndex].innings = int.Parse(dat.ReadLine());
                stats[listIndex].mostRuns = int.Parse(dat.ReadLine());
                stats[listIndex].mostWickets = int.Parse(dat.ReadLine());
                stats[listIndex].notOuts = int.Parse(dat.ReadLine());
                stats[listIndex].runouts = int.Parse(dat.ReadLine());
                stats[listIndex].runs = int.Parse(dat.ReadLine());
                stats[listIndex].runsConceded = int.Parse(dat.ReadLine());
                stats[listIndex].sixes = int.Parse(dat.ReadLine());
                stats[listIndex].stumpings = int.Parse(dat.ReadLine());
                stats[listIndex].tenWickets = int.Parse(dat.ReadLine());
                stats[listIndex].wickets = int.Parse(dat.ReadLine());
            }
        }

        /// <summary>
        /// Writes every field in the order Load reads them. The collections must not be null, so
        /// Copy or Load has to run first. The player block is taken from PlayerDescriptionManager
        /// at the time of saving, not from this object. The stats block holds the values from the
        /// time of Copy, so the two blocks can differ if the players change in between.
        /// </summary>
        public void Save(StreamWriter dat)
        {
            // The mode is tagged, so Load can tell it from the career count that older files start
            // with. It is stored as its integer value, like the career modes below.
            dat.WriteLine("mode " + (int)mode);
            // Each player is written as a name line and a mode count, then each mode's integer
            // value followed by that CareerDescription's own lines.
            dat.WriteLine(career.Keys.Count);
            foreach(String c in career.Keys)
            {
                dat.WriteLine(c);
                dat.WriteLine(career[c].Keys.Count);
                foreach(GameInstance.GameMode i in career[c].Keys)
                {
                    dat.WriteLine((int)i);
                    career[c][i].Save(dat);
                }
            }
            dat.WriteLine(calendarYear);
            dat.WriteLine(calendarMonth);
            dat.WriteLine(calendarDay);
            // Booleans are written as 1 or 0, which is the form Load compares against "1".
            dat.WriteLine(isSeries ? 1 : 0);
            dat.WriteLine(tournamentLocation);
            dat.WriteLine(knockoutStage);
            dat.WriteLine(bestOf);
            dat.WriteLine(SquadSize);
            dat.WriteLine(prevTeams.Keys.Count);
            foreach (String i in prevTeams.Keys)
            {
                dat.WriteLine(i);
                dat.WriteLine(prevTeams[i].Keys.Count);
                foreach (String j in prevTeams[i].Keys)
                {
                    dat.WriteLine(j);
                    dat.WriteLine(prevTeams[i][j].Keys.Count);
                    foreach (String k in prevTeams[i][j].Keys)
                    {
                        dat.WriteLine(k);
                        // Control is written as an integer, straight after the team name, the same
                        // order in which Load passes both values to the TournamentTeam
                        // constructor.
                        dat.WriteLine((int)prevTeams[i][j][k].Control);
                        dat.WriteLine(prevTeams[i][j][k]._Points);
                        dat.WriteLine(prevTeams[i][j][k].BP);
                        dat.WriteLine(prevTeams[i][j][k].Wins);
                        dat.WriteLine(prevTeams[i][j][k].Losses);
                        dat.WriteLine(prevTeams[i][j][k].Draws);
                        dat.WriteLine(prevTeams[i][j][k].Result.Count);
                        for (int l = 0; l < prevTeams[i][j][k].Result.Count;l++ )
                        {
                            // Load skips this count line and then reads exactly two entries, so it
                            // takes this number only as a placeholder.
                            dat.WriteLine(prevTeams[i][j][k].Result[l].Overs.Keys.Count);
                            foreach (String m in prevTeams[i][j][k].Result[l].Overs.Keys)
                            {
                                dat.WriteLine(m);
                                dat.WriteLine(prevTeams[i][j][k].Result[l].Runs[m]);
                                dat.WriteLine(prevTeams[i][j][k].Result[l].Wickets[m]);
                                dat.WriteLine(prevTeams[i][j][k].Result[l].Overs[m]);
                            }
                        }
                    }
                }
            }

            dat.WriteLine(teams.Keys.Count);
            foreach (String i in teams.Keys)
            {
                dat.WriteLine(i);
                dat.WriteLine(teams[i].Keys.Count);
                foreach (String j in teams[i].Keys)
                {
                    dat.WriteLine(j);
                    // The squad is read from TeamManager by team name, not from the tournament
                    // team. A null squad is written as a count of 0.
                    if (TeamManager.Instance.TeamList[j].Squad != null)
                    {
                        dat.WriteLine(TeamManager.Instance.TeamList[j].Squad.Count);
                        for (int k = 0; k < TeamManager.Instance.TeamList[j].Squad.Count; k++)
                        {
                            dat.WriteLine(TeamManager.Instance.TeamList[j].Squad[k]);
                        }
                    }
                    else
                    {
                        dat.WriteLine(0);
                    }
                    dat.WriteLine((int)teams[i][j].Control);
                    dat.WriteLine(teams[i][j]._Points);
                    dat.WriteLine(teams[i][j].BP);
                    dat.WriteLine(teams[i][j].Wins);
                    dat.WriteLine(teams[i][j].Losses);
                    dat.WriteLine(teams[i][j].Draws);
                    dat.WriteLine(teams[i][j].Result.Count);
                    for (int k = 0; k < teams[i][j].Result.Count; k++)
                    {
                        // Load in the teams section reads entries in pairs until it has this many.
                        dat.WriteLine(teams[i][j].Result[k].Overs.Keys.Count);
                        foreach (String l in teams[i][j].Result[k].Overs.Keys)
                        {
                            dat.WriteLine(l);
                            dat.WriteLine(teams[i][j].Result[k].Runs[l]);
                            dat.WriteLine(teams[i][j].Result[k].Wickets[l]);
                            dat.WriteLine(teams[i][j].Result[k].Overs[l]);
                        }
                    }
                }
            }

            dat.WriteLine(fixture.Keys.Count);
            foreach(String i in fixture.Keys)
            {
                // The key is written once per list, and Load gives it to every fixture in that
                // list as its pool.
                dat.WriteLine(i);
                dat.WriteLine(fixture[i].Count);
                for (int j = 0; j < fixture[i].Count; j++)
                {
                    dat.WriteLine(fixture[i][j].Team1);
                    dat.WriteLine(fixture[i][j].Team2);
                    dat.WriteLine(fixture[i][j].Time);
                    dat.WriteLine(fixture[i][j].Venue);
                }
            }

            dat.WriteLine(gameNumber.Keys.Count);
            foreach (String i in gameNumber.Keys)
            {
                dat.WriteLine(i);
                dat.WriteLine(gameNumber[i]);
            }

            dat.WriteLine(TournamentKnockout ? 1 : 0);
            dat.WriteLine(tournamentTeams);
            dat.WriteLine(pools);
            dat.WriteLine(TournamentTop);
            // The pool comes first because Load uses that first line to decide whether a fixture
            // follows.
            if (currentFixture != null)
            {
                dat.WriteLine(currentFixture.Pool);
                dat.WriteLine(currentFixture.Team1);
                dat.WriteLine(currentFixture.Team2);
                dat.WriteLine(currentFixture.Time);
                dat.WriteLine(currentFixture.Venue);
            }
            else
            {
                // A blank line tells Load there is no current fixture, and no other fixture lines
                // follow it.
                dat.WriteLine();
            }
            dat.WriteLine(tournamentWinner);
            dat.WriteLine(isTournamentDone ? 1 : 0);

            dat.WriteLine(domesticLeague);
            dat.WriteLine(domesticStage);
            dat.WriteLine(domesticPool);
            dat.WriteLine((int)tournamentStage);

            dat.WriteLine(tournamentResult.Count);
            for (int i = 0; i < tournamentResult.Count; i++)
            {
                dat.WriteLine(tournamentResult[i]);
            }

            // Written from the live players at save time, with 23 value lines per player. This
            // matches the number of lines Load skips for an unknown name.
            dat.WriteLine(PlayerDescriptionManager.Instance.List.Keys.Count);
            foreach (String i in PlayerDescriptionManager.Instance.List.Keys)
            {
                dat.WriteLine(i);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Runs);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].BallsFaced);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Fours);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Sixes);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Hundreds);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Fifties);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].NotOuts);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].HighestScore);
                // HighestNotOut is saved as 1 or 0 because Load compares the line against "1".
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].HighestNotOut ? 1 : 0);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Innings);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].RunsConceded);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Wickets);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Balls);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].MostWickets);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].MostRuns);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].FourWicketHauls);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].FiveWicketHauls);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].TenWicketHauls);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Catches);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Runouts);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].Stumpings);
                // The form values appear only in this block, so Load restores them only from here.
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].BattingForm);
                dat.WriteLine(PlayerDescriptionManager.Instance.List[i].BowlingForm);
            }

            // The fields are written in alphabetical order of their names, which is the order Load
            // reads them.
            dat.WriteLine(stats.Keys.Count);
            foreach (String i in stats.Keys)
            {
                dat.WriteLine(i);
                dat.WriteLine(stats[i].balls);
                dat.WriteLine(stats[i].ballsFaced);
                dat.WriteLine(stats[i].catches);
                dat.WriteLine(stats[i].fifties);
                dat.WriteLine(stats[i].fiveWickets);
                dat.WriteLine(stats[i].fours);
                dat.WriteLine(stats[i].fourWickets);
                dat.WriteLine(stats[i].highestNotOut ? 1 : 0);
                dat.WriteLine(stats[i].highestScore);
                dat.WriteLine(stats[i].hundreds);
                dat.WriteLine(stats[i].innings);
                dat.WriteLine(stats[i].mostRuns);
                dat.WriteLine(stats[i].mostWickets);
                dat.WriteLine(stats[i].notOuts);
                dat.WriteLine(stats[i].runouts);
                dat.WriteLine(stats[i].runs);
                dat.WriteLine(stats[i].runsConceded);
                dat.WriteLine(stats[i].sixes);
                dat.WriteLine(stats[i].stumpings);
                dat.WriteLine(stats[i].tenWickets);
                dat.WriteLine(stats[i].wickets);
            }
        }

        /// <summary>
        /// Applies the snapshot to p and to the shared player list. Run it after Load or Copy,
        /// since it reads every collection field. New containers are built for p, so adding to or
        /// removing from p's dictionaries and lists does not change this object's.
        /// </summary>
        public void Restore(GameInstance p)
        {
            // Copies p's own current date into its second set of date fields. The backup's
            // calendar fields are not applied here.
            p.calendarYear2 = p.calendarYear;
            p.calendarMonth2 = p.calendarMonth;
            p.calendarDay2 = p.calendarDay;

            foreach (String i in career.Keys)
            {
                // Players that are no longer in the manager are skipped.
                if (PlayerDescriptionManager.Instance.List.ContainsKey(i))
                {
                    // The career is replaced rather than merged, so a player loses any mode that
                    // is missing from the backup.
                    PlayerDescriptionManager.Instance.List[i].career = new Dictionary<GameInstance.GameMode, CareerDescription>();
                    foreach (GameInstance.GameMode j in career[i].Keys)
                    {
                        // Each description goes through Copy, and the backup keeps its own entries
                        // for use in a later Restore.
                        PlayerDescriptionManager.Instance.List[i].career.Add(j, career[i][j].Copy());
                    }
                }
            }

            p.Mode = mode;
            p.isSeries = isSeries;
            // The two flags are always opposite after a restore. A backup taken when the game was
            // both a series and a tournament holds isSeries as false, and this sets isTournament
            // to true.
            p.isTournament = !isSeries;
            p.tournamentLocation = tournamentLocation;
            p.knockoutStage = knockoutStage;
            p.bestOf = bestOf;
            p.SquadSize = SquadSize;
            p.IsTouramentDone = false;
            // Each level gets a new SortedDictionary, and every team is added through its Copy
            // method.
            p.prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
            foreach (String i in prevTeams.Keys)
            {
                p.prevTeams.Add(i, new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>());
                foreach (String j in prevTeams[i].Keys)
                {
                    p.prevTeams[i].Add(j, new SortedDictionary<string, TournamentTeam>());
                    foreach (String k in prevTeams[i][j].Keys)
                    {
                        p.prevTeams[i][j].Add(k, prevTeams[i][j][k].Copy());
                    }
                }
            }

            p.teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
            foreach (String i in teams.Keys)
            {
                p.teams.Add(i, new SortedDictionary<string, TournamentTeam>());
                foreach (String j in teams[i].Keys)
                {
                    p.teams[i].Add(j, teams[i][j].Copy());
                }
            }

            p.fixture = new Dictionary<string, List<TournamentFixture>>();
            foreach (String i in fixture.Keys)
            {
                p.fixture.Add(i, new List<TournamentFixture>());
                for (int j = 0; j < fixture[i].Count; j++) 
                {
                    // Order within each fixture list is kept, because entries are added by index.
                    p.fixture[i].Add(fixture[i][j].Copy());
                }
            }

            p.gameNumber = new Dictionary<string, int>();
            foreach (String i in gameNumber.Keys)
            {
                p.gameNumber.Add(i, gameNumber[i]);
            }
            p.TournamentKnockout = TournamentKnockout;
            p.tournamentTeams = tournamentTeams;
            p.pools = pools;
            p.TournamentTop = TournamentTop;
            // A missing current fixture stays null, and any other is passed on through its Copy
            // method.
            p.currentFixture = currentFixture != null ? currentFixture.Copy() : null;
            p.tournamentWinner = tournamentWinner;
            p.isTournamentDone = isTournamentDone;

            p.domesticLeague = domesticLeague;
            p.domesticStage = domesticStage;
            p.domesticPool = domesticPool;
            p.tournamentStage = tournamentStage;

            p.tournamentResult = new List<string>();
            for (int i = 0; i < tournamentResult.Count; i++)
            {
                p.tournamentResult.Add(tournamentResult[i]);
            }
            // Unlike the career loop above, this has no ContainsKey check, so every key in stats
            // must still be a player in the manager. Copy builds stats from that same list's keys.
            // The form values are not touched here.
            foreach (String i in stats.Keys)
            {
                PlayerDescriptionManager.Instance.List[i].Wickets = stats[i].wickets;
                PlayerDescriptionManager.Instance.List[i].TenWicketHauls = stats[i].tenWickets;
                PlayerDescriptionManager.Instance.List[i].Stumpings = stats[i].stumpings;
                PlayerDescriptionManager.Instance.List[i].Sixes = stats[i].sixes;
                PlayerDescriptionManager.Instance.List[i].RunsConceded = stats[i].runsConceded;
                PlayerDescriptionManager.Instance.List[i].Runs = stats[i].runs;
                PlayerDescriptionManager.Instance.List[i].Runouts = stats[i].runouts;
                PlayerDescriptionManager.Instance.List[i].NotOuts = stats[i].notOuts;
                PlayerDescriptionManager.Instance.List[i].MostWickets = stats[i].mostWickets;
                PlayerDescriptionManager.Instance.List[i].MostRuns = stats[i].mostRuns;
                PlayerDescriptionManager.Instance.List[i].Innings = stats[i].innings;
                PlayerDescriptionManager.Instance.List[i].Hundreds = stats[i].hundreds;
                PlayerDescriptionManager.Instance.List[i].HighestScore = stats[i].highestScore;
                PlayerDescriptionManager.Instance.List[i].HighestNotOut = stats[i].highestNotOut;
                PlayerDescriptionManager.Instance.List[i].FourWicketHauls = stats[i].fourWickets;
                PlayerDescriptionManager.Instance.List[i].Fours = stats[i].fours;
                PlayerDescriptionManager.Instance.List[i].FiveWicketHauls = stats[i].fiveWickets;
                PlayerDescriptionManager.Instance.List[i].Fifties = stats[i].fifties;
                PlayerDescriptionManager.Instance.List[i].Catches = stats[i].catches;
                PlayerDescriptionManager.Instance.List[i].BallsFaced = stats[i].ballsFaced;
                PlayerDescriptionManager.Instance.List[i].Balls = stats[i].balls;
            }
        }

        /// <summary>
        /// Fills this object from p and from the shared player list, and replaces every collection
        /// field with new containers. This is the step before Save, or before a later Restore.
        /// </summary>
        public void Copy(GameInstance p)
        {
            career = new Dictionary<string, Dictionary<GameInstance.GameMode, CareerDescription>>();
            // Every player currently in the manager gets a career entry, copied one mode at a
            // time.
            foreach (String i in PlayerDescriptionManager.Instance.List.Keys)
            {
                if (!career.ContainsKey(i))
                {
                    career.Add(i, new Dictionary<GameInstance.GameMode, CareerDescription>());
                    foreach (GameInstance.GameMode j in PlayerDescriptionManager.Instance.List[i].career.Keys)
                    {
                        career[i].Add(j, PlayerDescriptionManager.Instance.List[i].career[j].Copy());
                    }
                }
            }

            calendarYear = p.calendarYear;
            calendarMonth = p.calendarMonth;
            calendarDay = p.calendarDay;

            mode = p.mode;
            // With IsSeries and IsTournament both true, this gives false. Restore then marks the
            // game as a tournament.
            isSeries = p.IsSeries && !p.IsTournament;
            tournamentLocation = p.TournamentLocation;
            knockoutStage = p.KnockoutStage;
            bestOf = p.BestOf;
            SquadSize = p.SquadSize;
            prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
            foreach (String i in p.PrevTeams.Keys)
            {
                prevTeams.Add(i, new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>());
                foreach (String j in p.PrevTeams[i].Keys)
                {
                    prevTeams[i].Add(j, new SortedDictionary<string, TournamentTeam>());
                    foreach (String k in p.PrevTeams[i][j].Keys)
                    {
                        prevTeams[i][j].Add(k, p.PrevTeams[i][j][k].Copy());
                    }
                }
            }

            teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
            foreach (String i in p.teams.Keys)
            {
                teams.Add(i, new SortedDictionary<string, TournamentTeam>());
                foreach (String j in p.teams[i].Keys)
                {
                    teams[i].Add(j, p.teams[i][j].Copy());
                }
            }

            fixture = new Dictionary<string, List<TournamentFixture>>();
            foreach (String i in p.fixture.Keys)
            {
                fixture.Add(i, new List<TournamentFixture>());
                for (int j = 0; j < p.fixture[i].Count; j++)
                {
                    fixture[i].Add(p.fixture[i][j].Copy());
                }
            }

            gameNumber = new Dictionary<string, int>();
            // The counts come from p's TournamentGameNumber, copied key by key.
            foreach (String i in p.TournamentGameNumber.Keys)
            {
                gameNumber.Add(i, p.TournamentGameNumber[i]);
            }
            TournamentKnockout = p.TournamentKnockout;
            tournamentTeams = p.tournamentTeams;
            pools = p.pools;
            TournamentTop = p.TournamentTop;
            // Null is kept as null. Otherwise the fixture is taken through its Copy method.
            currentFixture = p.currentFixture != null ? p.currentFixture.Copy() : null;
            tournamentWinner = p.TournamentWinner;
            isTournamentDone = p.IsTouramentDone;

            domesticLeague = p.DomesticLeague;
            domesticStage = p.DomesticStage;
            domesticPool = p.DomesticPool;
            tournamentStage = p.TournamentStage;

            tournamentResult = new List<string>();
            for (int i = 0; i < p.TournamentResult.Count; i++)
            {
                tournamentResult.Add(p.TournamentResult[i]);
            }

            // A stats entry is made for every player, with every counter but the two form values.
            // The form values reach the file only through the player block that Save writes.
            stats = new Dictionary<string, TournamentStats>();
            foreach (String i in PlayerDescriptionManager.Instance.List.Keys)
            {
                stats.Add(i, new TournamentStats());
                stats[i].wickets = PlayerDescriptionManager.Instance.List[i].Wickets;
                stats[i].tenWickets = PlayerDescriptionManager.Instance.List[i].TenWicketHauls;
                stats[i].stumpings = PlayerDescriptionManager.Instance.List[i].Stumpings;
                stats[i].sixes = PlayerDescriptionManager.Instance.List[i].Sixes;
                stats[i].runsConceded = PlayerDescriptionManager.Instance.List[i].RunsConceded;
                stats[i].runs = PlayerDescriptionManager.Instance.List[i].Runs;
                stats[i].runouts = PlayerDescriptionManager.Instance.List[i].Runouts;
                stats[i].notOuts = PlayerDescriptionManager.Instance.List[i].NotOuts;
                stats[i].mostWickets = PlayerDescriptionManager.Instance.List[i].MostWickets;
                stats[i].mostRuns = PlayerDescriptionManager.Instance.List[i].MostRuns;
                stats[i].innings = PlayerDescriptionManager.Instance.List[i].Innings;
                stats[i].hundreds = PlayerDescriptionManager.Instance.List[i].Hundreds;
                stats[i].highestScore = PlayerDescriptionManager.Instance.List[i].HighestScore;
                stats[i].highestNotOut = PlayerDescriptionManager.Instance.List[i].HighestNotOut;
                stats[i].fourWickets = PlayerDescriptionManager.Instance.List[i].FourWicketHauls;
                stats[i].fours = PlayerDescriptionManager.Instance.List[i].Fours;
                stats[i].fiveWickets = PlayerDescriptionManager.Instance.List[i].FiveWicketHauls;
                stats[i].fifties = PlayerDescriptionManager.Instance.List[i].Fifties;
                stats[i].catches = PlayerDescriptionManager.Instance.List[i].Catches;
                stats[i].ballsFaced = PlayerDescriptionManager.Instance.List[i].BallsFaced;
                stats[i].balls = PlayerDescriptionManager.Instance.List[i].Balls;
            }
        }
    }
}
