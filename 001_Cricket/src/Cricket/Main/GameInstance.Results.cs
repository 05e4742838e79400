/*
 * Moves a tournament or career season forward one game at a time and records results. In career
 * mode, StartNextGame first generates more fixtures once the calendar passes the last scheduled
 * date. It then either starts the pool's next fixture or, when every pool has used up its
 * fixtures, builds the next stage: pools are paired into new groups, a single pool is cut down for
 * knockouts, or final-round fixtures are written, and finished pools are moved into prevTeams. The
 * teams, fixture and gameNumber dictionaries are keyed by pool name and change together here,
 * while isTournamentDone stops any further games. AddResult sets each fixture's Winner, which
 * later fixtures naming w or l placeholders read back. The remaining methods look up teams by
 * position, format numbers, and create or withdraw career sponsorship offers.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /// <summary>
        /// Each call does one of two things. It can start one fixture of pool and advance that
        /// pool's counter. Or, once the pool is out of fixtures, it waits for the other pools or
        /// sets up the next stage, and in that case it pushes a tournament view.
        /// </summary>
        public void StartNextGame(string pool, bool sim = false)
        {
            if (IsCareer)
            {
                // Finds the latest date among the career fixture entries, which are held as
                // parallel year, month and day lists sharing one index. With no entries it stays
                // at 1 January 1900, so any later calendar date triggers generation.
                DateTime lastDate = new DateTime(1900, 1, 1);

                for (int i = 0; i < careerFTPTeams.Count; i++)
                {
                    // Compares year, then month, then day, which orders dates the same way a
                    // DateTime comparison does.
                    if (careerFTPYear[i] > lastDate.Year ||
                        (careerFTPYear[i] == lastDate.Year && careerFTPMonth[i] > lastDate.Month) ||
                        ((careerFTPYear[i] == lastDate.Year) && careerFTPMonth[i] == lastDate.Month && careerFTPDay[i] > lastDate.Day))
                    {
                        lastDate = new DateTime(careerFTPYear[i], careerFTPMonth[i], careerFTPDay[i]);
                    }
                }

                DateTime currentDate = new DateTime(calendarYear, calendarMonth, calendarDay);

                // Generation happens only once the calendar is strictly past the last scheduled
                // date; on that date itself nothing is generated.
                if (currentDate.CompareTo(lastDate) > 0)
                {
                    GenerateNextFTP();
                }
            }

            // A finished tournament or series starts nothing more, even right after new career
            // fixtures were generated above.
            if (isTournamentDone)
            {
                return;
            }

            // gameNumber holds the index of the next fixture to play in each pool; it is raised
            // only after a game is started or skipped below.
            int game = gameNumber[pool];

            if (VERBOSE)
            {
                NOPLn("GAME: " + game);
            }

            if (VERBOSE)
            {
                NOPLn("FIXTURES IN POOL: " + "[" + pool + "] = " + fixture[pool].Count);
            }

            // An index past the end means this pool has used up its fixtures. Example: with three
            // fixtures, a gameNumber of 3 leads into stage handling.
            if (game > fixture[pool].Count - 1)
            {
                #region Completed current pool
                bool poolsPending = false;
                // The stage advances only when every pool has reached the same counter. Otherwise
                // the tournament view is pushed and later calls for the other pools keep playing.
                foreach (string p in teams.Keys)
                {
                    if (gameNumber[p] != game)
                        poolsPending = true;
                }

                if (!poolsPending)
                {
                    int pools = teams.Keys.Count;
                    int groupIndex = pools;
                    int nextGroupIndex = pools;
                    int countTeams = 0;

                    List<string> canPlay = new List<string>();

                    string lastPrevPool = string.Empty;

                    lastPool = -1;

                    // A two-team series in a single pool has no further stage to build, so it ends
                    // here.
                    if (pools == 1 && teams[GetPoolName(FindFirstPool())].Count == 2 && isSeries)
                    {
                        //end of series
                        isTournamentDone = true;
                        return;
                    }

                    if (VERBOSE)
                    {
                        NOPLn("CONTINUE WITH SERIES");
                    }

                    List<string> topTeams = new List<string>();

                    // Without a domestic league the next stage is built here; with one,
                    // NextDomesticStage takes over.
                    if ((domesticLeague == null) || domesticLeague.Length == 0)
                    {
                        #region End of pool

                        if (pools > 1)
                        {
                            #region Pools

                            List<string> finishedPools = new List<string>();
                            List<string> pairedPools = new List<string>();

                            canPlay = new List<string>();

                            // Pools are paired by their GetPoolName index, 0 with 1 and 2 with 3,
                            // giving pools/2 pairs and one new group per pair. canPlay gains two
                            // entries per pair, which later sends a four-team final group to
                            // semi-finals.
                            for (int p = 0; p < pools / 2; p++)
                            {
                                string pool1 = GetPoolName(p * 2);
                                string pool2 = GetPoolName(p * 2 + 1);

                                pairedPools.Add(pool1);
                                pairedPools.Add(pool2);

                                canPlay.Add(pool1);
                                canPlay.Add(pool2);
                            }

                            // New group letters start after the highest first letter in use, or at
                            // the pool count if that is higher. Example: pools A and B give 1 and
                            // 2, so nextGroupIndex stays 2 and the first new group is C.
                            foreach (string k in teams.Keys)
                            {
                                int v = k[0] - 'A';
                                if (v + 1 > nextGroupIndex)
                                    nextGroupIndex = v + 1;
                            }
                            groupIndex = nextGroupIndex;

                            for (int p = 0; p < pools / 2; p++)
                            {
                                string pool1 = pairedPools[p * 2];
                                string pool2 = pairedPools[p * 2 + 1];

                                if (!finishedPools.Contains(pool1)) finishedPools.Add(pool1);
                                if (!finishedPools.Contains(pool2)) finishedPools.Add(pool2);

                                // groupIndex rises by one per pair, so consecutive pairs fill
                                // consecutive letters.
                                string newGroup = ((char)((int)'A' + groupIndex)) + "";

                                // GetTopTeams is read by rank, [0] being each pool's best team.
                                // Each team carries its Control setting into the new group.
                                string[] pool1Top = GetTopTeams(pool1);
                                string[] pool2Top = GetTopTeams(pool2);

                                AddTeam(newGroup, pool1Top[0], teams[pool1][pool1Top[0]].Control);
                                AddTeam(newGroup, pool2Top[0], teams[pool2][pool2Top[0]].Control);

                                // topTeams interleaves the two pools rank by rank: first of pool1,
                                // first of pool2, second of pool1, and so on. The six-team fixture
                                // builders below rely on this order.
                                topTeams.Add(pool1Top[0]);
                                topTeams.Add(pool2Top[0]);

                                // With no TournamentTop limit, or outside the pool stage, pools of
                                // more than two teams send their top two. A two-pool event with
                                // knockoutStage 2 or 3 also sends third place, making a six-team
                                // group. Otherwise ranks 1 to TournamentTop-1 join rank 0, so
                                // TournamentTop teams advance per pool.
                                if ((TournamentTop == -1) || TournamentStage != TournamentStages.Pool)
                                {
                                    if (teams[pool1].Keys.Count > 2)
                                    {
                                        AddTeam(newGroup, pool1Top[1], teams[pool1][pool1Top[1]].Control);
                                        AddTeam(newGroup, pool2Top[1], teams[pool2][pool2Top[1]].Control);
                                        topTeams.Add(pool1Top[1]);
                                        topTeams.Add(pool2Top[1]);

                                        if ((pools == 2) && (knockoutStage == 2 || knockoutStage == 3))
                                        {
                                            AddTeam(newGroup, pool1Top[2], teams[pool1][pool1Top[2]].Control);
                                            AddTeam(newGroup, pool2Top[2], teams[pool2][pool2Top[2]].Control);
                                            topTeams.Add(pool1Top[2]);
                                            topTeams.Add(pool2Top[2]);
                                        }

                                    }
                                }
                                else
                                {
                                    for (int i = 1; i < TournamentTop; i++)
                                    {
                                        AddTeam(newGroup, pool1Top[i], teams[pool1][pool1Top[i]].Control);
                                        AddTeam(newGroup, pool2Top[i], teams[pool2][pool2Top[i]].Control);
                                        topTeams.Add(pool1Top[i]);
                                        topTeams.Add(pool2Top[i]);
                                    }
                                }

                                // Counts the groups created; a single group means the final rounds
                                // are built next.
                                countTeams++;
                                groupIndex++;
                            }

                            lastPrevPool = string.Empty;

                            // The next archive round key is the letter after the greatest key
                            // already in prevTeams, or A when there is none. Example: with rounds
                            // A and B present, this one is C.
                            foreach (string p in prevTeams.Keys)
                            {
                                if (p.CompareTo(lastPrevPool) > 0)
                                    lastPrevPool = p;

                            }
                            if (string.IsNullOrEmpty(lastPrevPool))
                                lastPrevPool = "A";
                            else
                                lastPrevPool = ((char)((int)lastPrevPool[0] + 1)).ToString();

                            prevTeams.Add(lastPrevPool, new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>());

                            // Each finished pool's standings move into that round. The pool is
                            // removed from teams, fixture and gameNumber together, so later
                            // lookups by its name no longer find it.
                            for (int p = finishedPools.Count - 1; p >= 0; p--)
                            {
                                string finishedPool = finishedPools[p];
                                prevTeams[lastPrevPool].Add(finishedPool, teams[finishedPool]);
                                teams.Remove(finishedPool);
                                fixture.Remove(finishedPool);
                                gameNumber.Remove(finishedPool);
                            }

                            #endregion
                        }
                        else
                        {
                            #region Knockout
                            // A single pool remains, so its ranking is cut down for the knockout.
                            string pt = GetPoolName(0);

                            string[] rankedTeams = GetTopTeams(pt);
                            if (rankedTeams.Length == 2)
                            {
                                Console.WriteLine("");
                            }
                            else if (rankedTeams.Length == 4)
                            {
                                // In knockoutStage 3 with four ranked teams, the latest non-drawn
                                // result decides who joins the top team. The word before "wins" is
                                // taken as the winner's abbreviation, and unless it is the top
                                // team's own, FindTeamName turns it into the second-placed team.
                                if (knockoutStage == 3 && tournamentResult[tournamentResult.Count - 1].ToLower().IndexOf("draw") == -1)
                                {
                                    string[] split = tournamentResult[tournamentResult.Count - 1].Split(' ');
                                    for (int word = 0; word < split.Length; word++)
                                    {
                                        if (split[word].Equals("wins", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (TeamManager.Instance.TeamList[rankedTeams[0]].Abbrev.Equals(split[word - 1], StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                break;
                                            }

                                            rankedTeams[1] = TeamManager.Instance.FindTeamName(split[word - 1]);
                                            break;
                                        }
                                    }
                                }

                            }
                            else if (rankedTeams.Length == 6)
                            {
                                // With six ranked teams in knockoutStage 3, the result five
                                // entries back sets the first finalist and the latest result sets
                                // the second. Each replaces its slot only when the winner differs
                                // from the team already there.
                                if (knockoutStage == 3)
                                {
                                    string[] split = tournamentResult[tournamentResult.Count - 5].Split(' ');
                                    for (int word = 0; word < split.Length; word++)
                                    {
                                        if (split[word].Equals("wins", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (TeamManager.Instance.TeamList[rankedTeams[0]].Abbrev.Equals(split[word - 1], StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                break;
                                            }

                                            rankedTeams[0] = TeamManager.Instance.FindTeamName(split[word - 1]);
                                            break;
                                        }
                                    }
                                    split = tournamentResult[tournamentResult.Count - 1].Split(' ');
                                    for (int word = 0; word < split.Length; word++)
                                    {
                                        if (split[word].Equals("wins", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (TeamManager.Instance.TeamList[rankedTeams[1]].Abbrev.Equals(split[word - 1], StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                break;
                                            }

                                            rankedTeams[1] = TeamManager.Instance.FindTeamName(split[word - 1]);
                                            break;
                                        }
                                    }

                                    Console.WriteLine("FINAL: " + rankedTeams[0] + " vs " + rankedTeams[1]);
                                }

                            }

                            // Half of the ranked teams move on, rounded down to an even number,
                            // and at least the top two, who meet in the final.
                            int teamCount = rankedTeams.Length / 2;
                            // Example: 6 ranked gives 3, reduced to 2; 8 gives 4; 2 gives 1,
                            // reduced to 0 and then raised to 2.
                            if ((teamCount % 2) != 0)
                                teamCount--;
                            teamCount = Math.Max(2, teamCount);

                            // Uses the same letter rule as the pool pairing: the new group takes
                            // the letter after the highest one in use.
                            foreach (string p in teams.Keys)
                            {
                                int v = p[0] - 'A';
                                if (v + 1 > nextGroupIndex)
                                    nextGroupIndex = v + 1;
                            }

                            string newGroup2 = ((char)(nextGroupIndex + (int)'A')).ToString();
                            // canPlay is emptied, so a four-team group formed here goes to
                            // semi-finals only for knockoutStage 1 or 3 and otherwise plays a
                            // round robin.
                            canPlay = new List<string>();

                            for (int i = 0; i < teamCount; i++)
                            {
                                // Teams are taken in the possibly reordered ranking, each keeping
                                // its Control.
                                AddTeam(newGroup2, rankedTeams[i], teams[pt][rankedTeams[i]].Control);
                            }

                            // Uses the same round-key rule as above; lastPrevPool is still empty
                            // at this point, so the greatest existing key is picked and then
                            // stepped on by one letter.
                            foreach (string p in prevTeams.Keys)
                            {
                                if (p.CompareTo(lastPrevPool) > 0)
                                    lastPrevPool = p;
                            }

                            if (string.IsNullOrEmpty(lastPrevPool))
                                lastPrevPool = "A";
                            else
                                lastPrevPool = ((char)((int)lastPrevPool[0] + 1)).ToString();

                            prevTeams.Add(lastPrevPool, new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>());
                            prevTeams[lastPrevPool].Add(pt, teams[pt]);
                            teams.Remove(pt);
                            fixture.Remove(pt);
                            gameNumber.Remove(pt);
                            // A single new group was made, so the final-round block below runs.
                            countTeams = 1;
                            #endregion
                        }

                        // SeriesGames is forced to one, so every builder below that repeats by
                        // SeriesGames writes each pairing once.
                        SeriesGames = 1;
                        TournamentPools = countTeams;

                        if (countTeams == 1)
                        {
                            // beginning of final rounds
                            string finalsGroup = ((char)(nextGroupIndex + (int)'A')).ToString();
                            fixture.Add(finalsGroup, new List<TournamentFixture>());

                            // T1 holds the first pool's top three by rank and T2 the second
                            // pool's, taken from the interleaved topTeams. The two winners meet
                            // first, then second meets third inside each pool.
                            if (teams[finalsGroup].Count == 6 && knockoutStage == 3)
                            {
                                string[] T1 = new string[3];
                                string[] T2 = new string[3];

                                T1[0] = topTeams[0];
                                T2[0] = topTeams[1];

                                T1[1] = topTeams[2];
                                T2[1] = topTeams[3];

                                T1[2] = topTeams[4];
                                T2[2] = topTeams[5];

                                fixture[finalsGroup].Add(new TournamentFixture(finalsGroup, T1[0], T2[0], this));
                                fixture[finalsGroup].Add(new TournamentFixture(finalsGroup, T1[1], T1[2], this));
                                fixture[finalsGroup].Add(new TournamentFixture(finalsGroup, T2[1], T2[2], this));

                                // A letter followed by a digit n names the winner (w) or loser (l)
                                // of the fixture n places earlier, resolved when the game is
                                // played. At index 3, w2 is the winner of fixture 1 and w1 the
                                // winner of fixture 2.
                                fixture[finalsGroup].Add(new TournamentFixture(finalsGroup, "w2", "w1", this));

                                // At index 4, l4 is the loser of fixture 0 (the pool winners'
                                // meeting) and w1 is the winner of fixture 3.
                                fixture[finalsGroup].Add(new TournamentFixture(finalsGroup, "l4", "w1", this));
                            }
                            else if (teams[finalsGroup].Count == 4)
                            {
                                // Semi-finals are played when the group came from paired pools or
                                // when knockoutStage is 1 or 3; otherwise the four teams play a
                                // round robin.
                                if (canPlay.Count > 1 || knockoutStage == 1 || knockoutStage == 3)
                                {
                                    // semi finals
                                    tournamentStage = TournamentStages.Semis;
                                    if (knockoutStage == 3)
                                    {
                                        // GetTeamName counts dictionary keys, so the pairings
                                        // follow key order, first against fourth and second
                                        // against third, rather than rank.
                                        string t11 = GetTeamName(finalsGroup, 0);
                                        string t12 = GetTeamName(finalsGroup, 1);
                                        string t22 = GetTeamName(finalsGroup, 2);
                                        string t21 = GetTeamName(finalsGroup, 3);

                                        TournamentFixture fixture1 = new TournamentFixture(finalsGroup, t11, t21, this);
                                        TournamentFixture fixture2 = new TournamentFixture(finalsGroup, t12, t22, this);

                                        // The third game sits at index 2: l2 is the loser of
                                        // fixture 0 and w1 the winner of fixture 1.
                                        TournamentFixture fixture3 = new TournamentFixture(finalsGroup, "l2", "w1", this);
                                        fixture[finalsGroup].Add(fixture1);
                                        fixture[finalsGroup].Add(fixture2);
                                        fixture[finalsGroup].Add(fixture3);
                                    }
                                    else
                                    {
                                        string t11 = GetTeamName(finalsGroup, 0);
                                        string t12 = GetTeamName(finalsGroup, 1);
                                        string t22 = GetTeamName(finalsGroup, 2);
                                        string t21 = GetTeamName(finalsGroup, 3);

                                        TournamentFixture fixture1 = new TournamentFixture(finalsGroup, t11, t21, this);
                                        TournamentFixture fixture2 = new TournamentFixture(finalsGroup, t12, t22, this);

                                        fixture[finalsGroup].Add(fixture1);
                                        fixture[finalsGroup].Add(fixture2);
                                    }
                                }
                                else
                                {
                                    // Every pair of the four meets once per SeriesGames pass,
                                    // giving six fixtures when SeriesGames is 1.
                                    string[] finalists = new string[4];
                                    finalists[0] = GetTeamName(finalsGroup, 0);
                                    finalists[1] = GetTeamName(finalsGroup, 1);
                                    finalists[2] = GetTeamName(finalsGroup, 2);
                                    finalists[3] = GetTeamName(finalsGroup, 3);
                                    for (int seriesGame = 0; seriesGame < SeriesGames; seriesGame++)
                                    {
                                        for (int home = 0; home < finalists.Length; home++)
                                        {
                                            for (int away = home + 1; away < finalists.Length; away++)
                                            {
                                                TournamentFixture f = new TournamentFixture(finalsGroup, finalists[home], finalists[away], this);
                                                fixture[finalsGroup].Add(f);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (teams[finalsGroup].Count == 2)
                            {
                                // Writes bestOf identical fixtures between the two finalists, with
                                // the first key as Team1 each time. Setting the Finals stage
                                // enables the early-finish check when games start.
                                for (int i = 0; i < bestOf; i++)
                                {
                                    tournamentStage = TournamentStages.Finals;
                                    string t1 = GetTeamName(finalsGroup, 0);
                                    string t2 = GetTeamName(finalsGroup, 1);
                                    TournamentFixture f = new TournamentFixture(finalsGroup, t1, t2, this);
                                    fixture[finalsGroup].Add(f);
                                }

                            }
                            else if (teams[finalsGroup].Count == 6 && knockoutStage == 2)
                            {
                                // Even topTeams slots hold the first pool's teams and odd slots
                                // the second's, and each game pairs one of each. It picks the even
                                // team with the fewest games (the first on ties), then the odd
                                // team with the fewest games it has not yet met. Trace: 0-1, 2-3,
                                // 4-5, then 0-3, giving nine games in which each team meets all
                                // three teams of the other pool.
                                int[] gamesPlayed = new int[topTeams.Count];
                                List<List<int>> opponentsMet = new List<List<int>>();
                                for (int i = 0; i < topTeams.Count; i++)
                                    opponentsMet.Add(new List<int>());

                                for (int i = 0; i < SeriesGames; i++)
                                {
                                    for (int j = 0; j < 9; j++)
                                    {
                                        int lowest = -1;
                                        int lowestScore = int.MaxValue;
                                        for (int k = 0; k < 3; k++)
                                        {
                                            if (gamesPlayed[k * 2] < lowestScore)
                                            {
                                                lowestScore = gamesPlayed[k * 2];
                                                lowest = k * 2;
                                            }
                                        }

                                        // After three opponents the history is cleared, so a
                                        // further SeriesGames pass could meet them again.
                                        if (opponentsMet[lowest].Count == 3)
                                            opponentsMet[lowest].Clear();

                                        int lowest2 = -1;
                                        int lowest2Score = int.MaxValue;
                                        for (int k = 0; k < 3; k++)
                                        {
                                            if (gamesPlayed[k * 2 + 1] < lowest2Score && !opponentsMet[lowest].Contains(k * 2 + 1))
                                            {
                                                lowest2Score = gamesPlayed[k * 2 + 1];
                                                lowest2 = k * 2 + 1;
                                            }
                                        }
                                        TournamentFixture f = new TournamentFixture(finalsGroup, topTeams[lowest], topTeams[lowest2], this);
                                        fixture[finalsGroup].Add(f);
                                        gamesPlayed[lowest]++;
                                        gamesPlayed[lowest2]++;

                                        opponentsMet[lowest].Add(lowest2);
                                    }
                                }
                            }

                            // Play in the new group starts at fixture 0.
                            gameNumber.Add(finalsGroup, 0);
                        }
                        else if (knockoutStage == 1)
                        {
                            // QUARTERS
                            if (countTeams == 2)
                                tournamentStage = TournamentStages.Quarters;

                            // In each group, first in key order meets last and second meets
                            // second-last; four teams give 0-3 and 1-2. The Quarters stage is set
                            // only when exactly two groups were formed.
                            foreach (string szPool in teams.Keys)
                            {
                                for (int i = 0; i < teams[szPool].Count / 2; i++)
                                {
                                    string team1 = GetTeamName(szPool, i);
                                    string team2 = GetTeamName(szPool, teams[szPool].Count - 1 - i);

                                    TournamentFixture fx = new TournamentFixture(szPool, team1, team2, this);
                                    fixture[szPool].Add(fx);
                                }
                            }
                        }
                        else
                        {
                            // Any other case starts a new round-robin pool stage with the single
                            // series game set above.
                            tournamentStage = TournamentStages.Pool;
                            GenerateFixtures(SeriesGames);
                        }

                        pools = countTeams;
                        #endregion
                    }
                    else
                    {
                        // A domestic league builds its next stage through NextDomesticStage
                        // instead.
                        NextDomesticStage();
                    }
                }

                // This view is pushed both after a stage is built and while other pools still have
                // games to play.
                GameStateTournamentView tmp = new GameStateTournamentView();
                tmp.Parent = this;
                State.Push(tmp);
                return;
                #endregion
            }
            else
            {
                string team1 = fixture[pool][game].Team1;
                string team2 = fixture[pool][game].Team2;

                // A two-character name with a digit second marks a placeholder. The resolved names
                // stay local, so fixture[pool][game] keeps its placeholders.
                if ((team1.Length == 2 && Char.IsDigit(team1[1])) || (team2.Length == 2 && Char.IsDigit(team2[1])))
                {
                    int team1Index = int.Parse(team1[1].ToString());
                    int team2Index = int.Parse(team2[1].ToString());
                    if (team1.ToLower()[0] == 'w')
                    {
                        // Example: at game 4, w1 reads the Winner of fixture 3, which AddResult
                        // recorded when that game ended.
                        team1 = fixture[pool][game - (team1Index)].Winner;
                    }
                    else if (team1.ToLower()[0] == 'l')
                    {
                        // The loser is whichever team of the referenced fixture is not its Winner.
                        team1 = fixture[pool][game - (team1Index)].Team1 == fixture[pool][game - (team1Index)].Winner ? fixture[pool][game - (team1Index)].Team2 : fixture[pool][game - (team1Index)].Team1;
                    }
                    if (team2.ToLower()[0] == 'w')
                    {
                        team2 = fixture[pool][game - (team2Index)].Winner;
                    }
                    else if (team2.ToLower()[0] == 'l')
                    {
                        team2 = fixture[pool][game - (team2Index)].Team1 == fixture[pool][game - (team2Index)].Winner ? fixture[pool][game - (team2Index)].Team2 : fixture[pool][game - (team2Index)].Team1;
                    }
                    Console.WriteLine(team1 + " : " + team2);
                }

                if (OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                {
                    NOPLn(team1 + " vs " + team2);
                }

                // A null or empty name, such as a Winner not yet recorded, skips the fixture: the
                // counter still advances and the view is shown instead.
                if (team1 != null && team2 != null && team1.Length > 0 && team2.Length > 0)
                {
                    currentFixture = fixture[pool][game];

                    // team1 starts batting and team2 bowling.
                    TeamManager.Instance.BattingTeam = team1;
                    TeamManager.Instance.BowlingTeam = team2;

                    // Controls is rebuilt for every game to hold just these two teams' settings
                    // from this pool.
                    TeamManager.Instance.Controls.Clear();
                    TeamManager.Instance.Controls.Add(team1, teams[pool][team1].Control);
                    TeamManager.Instance.Controls.Add(team2, teams[pool][team2].Control);

                    if (!IsCareer)
                    {
                        // Outside career mode, team data is reloaded from the application's teams
                        // file before each game.
                        TeamManager.Instance.Load(APPFOLDER + "\\data\\teams.bdb");
                    }

                    if (OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                    {
                        NOPLn("Starting lineup selection");
                    }
                    ResetMode();

                    // Test matches always start at 10:30. Other modes start at 10:30 when the
                    // fixture's Time is 0 and at 14:30 otherwise.
                    if (mode == GameMode.Test)
                    {
                        TimeManager.Instance.SetTime(10, 30, 0);
                    }
                    else
                    {
                        if (currentFixture.Time == 0)
                        {
                            TimeManager.Instance.SetTime(10, 30, 0);
                        }
                        else
                        {
                            TimeManager.Instance.SetTime(14, 30, 0);
                        }
                    }

                    // The new inning and lineup state are set up before the counter is raised, so
                    // the next call moves on to the following fixture.
                    NewInning();
                    GameState tmp = new GameStateLineupSelection(true);
                    tmp.Parent = this;
                    State.Push(tmp);
                    if (OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                    {
                        NOPLn("STATES: " + State.Count);
                    }
                    gameNumber[pool]++;
                    if (tournamentStage == TournamentStages.Finals)
                    {
                        string name = GetTeamName(pool, 0);
                        string name2 = GetTeamName(pool, 1);
                        float leftAmount = teams[pool][name].Points;
                        float rightAmount = teams[pool][name2].Points;
                        // Counts the game being started now. Example: with bestOf 5, the third
                        // game raises gameNumber to 3, so remainingTimes is 3. Points are as they
                        // stood before this game, and a win is worth the league's PointsForWin, or
                        // 4 with no league.
                        int remainingTimes = (bestOf - gameNumber[pool]+1);
                        float totalLeftAmount = leftAmount + ((domesticLeague != null && domesticLeague.Length > 0? DomesticManager.Instance.DomesticList[domesticLeague].PointsForWin : 4) * remainingTimes);
                        float totalRightAmount = rightAmount + ((domesticLeague != null && domesticLeague.Length > 0 ? DomesticManager.Instance.DomesticList[domesticLeague].PointsForWin : 4) * remainingTimes);
                        // The final is settled when it is a single game, this is its last game, or the
                        // trailing side cannot catch the leader even by winning every remaining
                        // game. Equal points never settle it early.
                        isTournamentDone = (bestOf == 1 || remainingTimes <= 1) || ((leftAmount > rightAmount && totalRightAmount < leftAmount) || ((rightAmount > leftAmount &&  totalLeftAmount < rightAmount)));
                    }
                    else
                    {
                        // Outside the finals, a series ends once its pool's fixtures are all
                        // started, unless a domestic league is still short of its FINAL stage.
                        if (this.isSeries && gameNumber[pool] >= fixture[pool].Count && (domesticLeague == null || domesticLeague.Length == 0 || domesticStage.ToUpper() == "FINAL"))
                        {
                            isTournamentDone = true;
                        }
                    }
                }
                else
                {
                    gameNumber[pool]++;
                    GameState tmp = new GameStateTournamentView();
                    tmp.Parent = this;
                    State.Push(tmp);
                }
            }

        }

        /// <summary>
        /// Adds the same result object to both teams' lists and records the winner on the fixture,
        /// which placeholder fixtures read later.
        /// </summary>
        public void AddResult(TournamentFixture fixture, TournamentResult result, string winner)
        {
            teams[fixture.Pool][fixture.Team1].Result.Add(result);
            teams[fixture.Pool][fixture.Team2].Result.Add(result);

            fixture.Winner = winner;
        }

        /// <summary>
        /// Returns the name at position idx in the pool's key order, or null when idx is outside
        /// the pool, including negative values.
        /// </summary>
        public string GetTeamName(string pool, int idx)
        {
            int c = 0;
            foreach (string szName in teams[pool].Keys)
            {
                if (c == idx)
                {
                    return szName;
                }
                c++;
            }
            return null;
        }

        /// <summary>
        /// Works the same way as GetTeamName over an archived round and pool in prevTeams.
        /// </summary>
        public string GetPrevTeamName(string round, string pool, int idx)
        {
            int c = 0;
            foreach (string szName in prevTeams[round][pool].Keys)
            {
                if (c == idx)
                {
                    return szName;
                }
                c++;
            }
            return null;
        }

        /// <summary>
        /// Handler for accepting the sponsorship dialog. The offer was already added to
        /// careerSponsorship before the dialog opened, so accepting keeps it with nothing more to
        /// do.
        /// </summary>
        public void ProcessSponsor()
        {
        }

        /// <summary>
        /// Drops the most recently appended sponsorship.
        /// </summary>
        public void ProcessNone()
        {
            careerSponsorship.RemoveAt(careerSponsorship.Count - 1);
        }

        /// <summary>
        /// Groups digits in threes from the right with commas. Trace: 1234567 is built right to
        /// left as 567, then ,567 with 4 prepended, giving 1,234,567.
        /// </summary>
        public string Split(int value)
        {
            string temp = value + "";
            string newValue = "";

            int count = 0;
            for (int i = temp.Length - 1; i >= 0; i--)
            {
                if (count > 0 && (count % 3) == 0)
                {
                    newValue = "," + newValue;
                }
                newValue = temp[i] + newValue;

                count++;
            }

            return newValue;

        }

        /// <summary>
        /// Goes through every known sponsor and may offer the career player each one not already
        /// listed in careerSponsorship.
        /// </summary>
        public void OfferSponsorship()
        {
            PlayerDescription x = PlayerDescriptionManager.Instance.List[FindCareerPlayer()];
            foreach (string p in SponsorshipDescriptionManager.Instance.List.Keys)
            {
                int sponIdx = -1;
                for (int i = 0; i < careerSponsorship.Count; i++)
                {
                    if (careerSponsorship[i].Name == p)
                    {
                        sponIdx = i;
                        break;
                    }
                }

                // Sponsors already held or on offer are skipped.
                if (sponIdx != -1)
                    continue;

                float val = 0;

                // Batting sponsors use Timing/100, bowling sponsors use Skill/100, and others use
                // the average of the two over 200.
                if (SponsorshipDescriptionManager.Instance.List[p].Type == SponsorshipDescription.SponsorshipType.Batting)
                    val = (float)x.Timing / 100;
                else if (SponsorshipDescriptionManager.Instance.List[p].Type == SponsorshipDescription.SponsorshipType.Bowling)
                    val = (float)x.Skill / 100;
                else
                    val = ((float)x.Timing + x.Skill) / 200;

                SponsorshipDescription s = SponsorshipDescriptionManager.Instance.List[p];
                float s1 = s.MinSkill;
                float s2 = s.MaxSkill;

                // The range is half-open: a value equal to MaxSkill gets no offer.
                if (val >= s1 && val < s2)
                {
                    Random rnd = new Random((int)DateTime.Now.Ticks);
                    // v is the player's position within the skill band. Example: a band of 0.4 to
                    // 0.8 with val 0.6 gives v 0.5. Durations of 6 to 12 then give 9 months, and
                    // an Amount of 1000 gives 500, since the amount never falls below half.
                    float v = (val - s1) / (s2 - s1);
                    int duration = (int)(s.MinDuration + ((s.MaxDuration - s.MinDuration) * v));
                    int amount = (int)(s.Amount * Math.Max(0.5f, v));

                    CareerSponsorship offered = new CareerSponsorship() { Amount = amount, Duration = duration, Name = p, Start = new DateTime(calendarYear, calendarMonth, calendarDay) };
                    // The offer is listed before the dialog appears, so accepting keeps it and
                    // declining removes it by reference.
                    careerSponsorship.Add(offered);
                    // The offer is shown with probability v, so players higher in the band see it
                    // more often.
                    if (rnd.NextDouble() < v)
                    {
                        // The total shown is the monthly amount times the duration, formatted by
                        // Split.
                        GameState g = new GameStateDialog("NOTICE!", p + " would like to offer you a " + duration + " month sponsorship for a total of R" + Split(amount * duration)+". Do you accept?", new GameStateDialog.ProcessFunction(ProcessSponsor), new GameStateDialog.ProcessFunction(() => { careerSponsorship.Remove(offered); }));
                        g.Parent = this;
                        State.Push(g);
                    }
                    else
                    {
                        // An offer that is not shown is removed again at once; it is still the
                        // last entry at this point.
                        careerSponsorship.RemoveAt(careerSponsorship.Count - 1);
                    }
                }
            }
        }
    }

}
