/*
 * Writes a match to text, either as a string or as a save file, and moves a domestic league on to
 * its next stage. SerializeGame and SaveGame write one value per line in a fixed order. Flag lines
 * ("1"/"0") and item counts come ahead of variable sections, and blank or ",0" lines stand in
 * where a team is absent, so a reader can take the lines in the same order. Both read the shared
 * TeamManager and PlayerDescriptionManager singletons and the Test-mode pitch grids.
 * NextDomesticStage ranks the old pools by points, resolves the next stage's placeholder entries
 * to qualified teams, rebuilds fixtures and game counters, then drops pools no longer in play.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /*
         * PROPERTIES
         * */

        public int Day
        {
            // Reads and writes the day field, which SerializeGame and SaveGame write only in Test
            // mode.
            get { return day; }
            set { day = value; }
        }

        /// <summary>
        /// Wraps ballAge, which is saved next to day and over in the Test-mode block of both
        /// serializers.
        /// </summary>
        public int BallAge
        {
            get { return ballAge; }
            set { ballAge = value; }
        }

        /// <summary>
        /// Returns the offset list itself, so callers that change its contents change the game's
        /// state; the setter swaps in a new list.
        /// </summary>
        public List<Vector2D> Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public List<float> WaitTimes { get; set; }

        /// <summary>
        /// Zero-pads the decimal form of v on the left until it has at least w characters; for
        /// example Pad(7, 2) gives "07", while Pad(123, 2) stays "123", since longer values are
        /// never cut.
        /// </summary>
        public string Pad(int v, int w)
        {
            var output = "" + v;

            while (output.Length < w)
            {
                output = "0" + output;
            }

            return output;
        }

        /// <summary>
        /// Builds an in-memory text snapshot of the match, one value per line, without the header,
        /// career or tournament data that SaveGame writes. The first line is the Test-mode flag, so
        /// a reader must check it before expecting the pitch block.
        /// </summary>
        public string SerializeGame()
        {
            var str = new StringBuilder();

            if (mode == GameMode.Test)
            {
                str.AppendLine("1");
                str.AppendLine("" + day);
                str.AppendLine("" + over);
                str.AppendLine("" + ballAge);
                str.AppendLine("" + inningBreak);
                str.AppendLine("" + lastInningBreak);

                str.AppendLine("" + deteriorate);

                // Walks the pitch grid with t1 outer and t2 inner, writing four lines per cell
                // (rough, roughImg and both roughOfs components), so the block is always ROUGH_W ×
                // ROUGH_H × 4 lines and must be read back in the same order.
                for (var t1 = 0; t1 < ROUGH_W; t1++)
                {
                    for (var t2 = 0; t2 < ROUGH_H; t2++)
                    {
                        str.AppendLine("" + rough[t1, t2]);
                        str.AppendLine("" + roughImg[t1, t2]);

                        str.AppendLine("" + roughOfs[t1, t2, 0]);
                        str.AppendLine("" + roughOfs[t1, t2, 1]);
                    }
                }
            }
            else
            {
                str.AppendLine("0");
            }

            // Serialize appends its match state between the pitch block and the team lists, so its
            // output fixes where the team flag lines start.
            Serialize(str);

            // "1", the team key and its first Expected player names are written only when the
            // batting team is set and known to TeamManager; otherwise a single "0" stands in,
            // telling the reader whether Expected + 1 more lines follow. The team must hold at
            // least Expected players.
            if (TeamManager.Instance.BattingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam))
            {
                str.AppendLine("1");
                str.AppendLine(TeamManager.Instance.BattingTeam);
                // batting

                for (var t = 0; t < Expected; t++)
                {
                    str.AppendLine(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t]);
                }
            }
            else
            {
                str.AppendLine("0");
            }

            // Same flag, key and names layout for the bowling team.
            if (TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam))
            {
                str.AppendLine("1");
                // bowling
                str.AppendLine(TeamManager.Instance.BowlingTeam);

                for (var t = 0; t < Expected; t++)
                {
                    str.AppendLine(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t]);
                }
            }
            else
            {
                str.AppendLine("0");
            }

            // Writes Expected pairs of "name,stamina" lines, the batting player then the bowling
            // player for each slot. Stamina uses the invariant culture, so the decimal separator
            // is always a point. Unless both teams are present, every pair becomes ",0" and ",0",
            // keeping the count at 2 × Expected lines either way.
            for (var t = 0; t < Expected; t++)
            {
                if (TeamManager.Instance.BattingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam) && TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam))
                {
                    // Each listed player name is looked up in PlayerDescriptionManager, so every
                    // player in both teams must have a description entry.
                    str.AppendLine(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t] + "," + PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t]].Stamina.ToString(CultureInfo.InvariantCulture));
                    str.AppendLine(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t] + "," + PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t]].Stamina.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    str.AppendLine(",0");
                    str.AppendLine(",0");
                }
            }

            // The active batsman and bowler close the snapshot, written with no presence flag.
            str.AppendLine(PlayerDescriptionManager.Instance.ActiveBatsman);
            str.AppendLine(PlayerDescriptionManager.Instance.ActiveBowler);

            return str.ToString();
        }

        /// <summary>
        /// Writes the full save file: header (ID, label, career and super-over flags), the career
        /// block when IsCareer, shared match settings, the Test-mode block, keepers and match
        /// state, team lists, and finally the tournament or series block. The StreamWriter is
        /// created here and closed only at the end of the switch.
        /// </summary>
        public void SaveGame(string filename)
        {
            var stream = new StreamWriter(filename);

            // UniqueID is the first line, ahead of the readable label.
            stream.WriteLine(UniqueID);

            // Exactly one label line is written: the branches cover career, plain match,
            // tournament and series, and the last branch is reached only when isSeries holds.
            // Hours and minutes are zero-padded, so 9:05 becomes "09:05".
            if (IsCareer)
            {
                stream.WriteLine(FindCareerPlayer() + " - " + tournamentName + " @ " + DateTime.Now.ToShortDateString() + " - " + Pad(DateTime.Now.Hour, 2) + ":" + Pad(DateTime.Now.Minute, 2));
            }
            else if (!isTournament && !isSeries)
            {
                // A plain match is labelled with both teams and the in-game clock from TimeManager
                // rather than the system date.
                stream.WriteLine(TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " - " + Pad("" + TimeManager.Instance.Hour, 2) + ":" + Pad("" + TimeManager.Instance.Minute, 2) + ":" + Pad("" + TimeManager.Instance.Second, 2));
            }
            else if (isTournament)
            {
                stream.WriteLine(tournamentName + " - " + tournamentLocation + " @ " + DateTime.Now.ToShortDateString() + " - " + Pad(DateTime.Now.Hour, 2) + ":" + Pad(DateTime.Now.Minute, 2));
            }
            else if (isSeries)
            {
                // A series label uses the domestic league name, or tournamentName when that is
                // null or empty.
                stream.WriteLine((domesticLeague != null && domesticLeague.Length > 0 ? domesticLeague : tournamentName) + " - " + tournamentLocation + " @ " + DateTime.Now.ToShortDateString() + " - " + Pad(DateTime.Now.Hour, 2) + ":" + Pad(DateTime.Now.Minute, 2));
            }

            // Booleans are stored as 1 or 0 throughout the file.
            stream.WriteLine(IsCareer ? 1 : 0);
            stream.WriteLine(IsSuperOver ? 1 : 0);

            // The career block: settings and both calendar dates, then count-prefixed lists of FTP
            // entries, sponsorships and items, then every player description and team.
            if (IsCareer)
            {
                stream.WriteLine(careerDifficulty);
                stream.WriteLine(ftpIndex);
                stream.WriteLine(toNational ? 1 : 0);
                stream.WriteLine((int)tournamentMode);
                stream.WriteLine(careerGame);
                stream.WriteLine(careerStage);
                stream.WriteLine(careerDay);
                stream.WriteLine(prevCareerDay);
                stream.WriteLine(calendarDay);
                stream.WriteLine(calendarMonth);
                stream.WriteLine(calendarYear);
                stream.WriteLine(calendarDay2);
                stream.WriteLine(calendarMonth2);
                stream.WriteLine(calendarYear2);

                // careerFTPTeams drives the loop, so careerFTPMode, careerFTPDay, careerFTPMonth
                // and careerFTPYear must hold at least as many entries; each entry takes five
                // lines.
                stream.WriteLine(careerFTPTeams.Count);

                for (var t = 0; t < careerFTPTeams.Count; t++)
                {
                    stream.WriteLine(careerFTPTeams[t]);
                    stream.WriteLine((int)careerFTPMode[t]);
                    stream.WriteLine(careerFTPDay[t]);
                    stream.WriteLine(careerFTPMonth[t]);
                    stream.WriteLine(careerFTPYear[t]);
                }

                stream.WriteLine(careerSponsorship.Count);

                for (var t = 0; t < careerSponsorship.Count; t++)
                {
                    // Each sponsorship takes four lines; Start is written through ToString, so
                    // loading must parse that same text form.
                    stream.WriteLine(careerSponsorship[t].Start.ToString());
                    stream.WriteLine(careerSponsorship[t].Duration);
                    stream.WriteLine(careerSponsorship[t].Amount);
                    stream.WriteLine(careerSponsorship[t].Name);
                }

                stream.WriteLine(careerItem.Count);

                for (var t = 0; t < careerItem.Count; t++)
                {
                    // Each item takes five lines, ending with Purchased in its ToString form.
                    stream.WriteLine(careerItem[t].Name);
                    stream.WriteLine(careerItem[t].Cost);
                    stream.WriteLine(careerItem[t].Paid);
                    stream.WriteLine(careerItem[t].Interest);
                    stream.WriteLine(careerItem[t].Purchased.ToString());
                }

                // Every player description is saved, not just those in this match; the key count
                // comes first so a loader knows how many records PlayerDescriptionManager.Save
                // wrote.
                stream.WriteLine(PlayerDescriptionManager.Instance.List.Keys.Count);

                foreach (var p in PlayerDescriptionManager.Instance.List.Keys)
                {
                    PlayerDescriptionManager.Instance.Save(stream, p);
                }

                stream.WriteLine(TeamManager.Instance.TeamList.Keys.Count);

                foreach (var p in TeamManager.Instance.TeamList.Keys)
                {
                    TeamManager.Instance.Save(stream, p);
                }

                // The backup data follows only when toNational is set, matching the flag written
                // earlier in this block, so a loader must read that flag to know whether it is
                // present.
                if (toNational)
                {
                    backup.Save(stream);
                }
            }

            // These settings are written for every save type, after the optional career block.
            stream.WriteLine(coneAngle);

            // officiatingUmpires must hold at least two entries; indexes 0 and 1 are written in
            // that order.
            stream.WriteLine(officiatingUmpires[0]);
            stream.WriteLine(officiatingUmpires[1]);

            stream.WriteLine(usedSim ? 1 : 0);

            stream.WriteLine(isSplit ? 1 : 0);
            stream.WriteLine(splitCount);

            #region NON CAREER STUFF

            // Test mode adds the commentary, day, inning and over start values and maxDays ahead
            // of the same fields and pitch grid that SerializeGame writes.
            if (mode == GameMode.Test)
            {
                stream.WriteLine("1");
                stream.WriteLine(commentaryStart);
                stream.WriteLine(dayStart);
                stream.WriteLine(inningNumberStart);
                stream.WriteLine(overStart);
                stream.WriteLine(day);
                stream.WriteLine(maxDays);
                stream.WriteLine(over);
                stream.WriteLine(ballAge);
                stream.WriteLine(inningBreak);
                stream.WriteLine(lastInningBreak);

                stream.WriteLine(deteriorate);

                for (var t1 = 0; t1 < ROUGH_W; t1++)
                {
                    for (var t2 = 0; t2 < ROUGH_H; t2++)
                    {
                        stream.WriteLine(rough[t1, t2]);
                        stream.WriteLine(roughImg[t1, t2]);

                        stream.WriteLine(roughOfs[t1, t2, 0]);
                        stream.WriteLine(roughOfs[t1, t2, 1]);
                    }
                }
            }
            else
            {
                stream.WriteLine("0");
            }

            // The switch on the constant 1 always takes case 1, so its body runs on every save.
            switch (1)
            {
                case 1:

                    // Each keeper slot always gets a line; a missing team leaves an empty line so
                    // later fields keep their positions.
                    if (TeamManager.Instance.BattingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam))
                    {
                        stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Keeper);
                    }
                    else
                    {
                        stream.WriteLine();
                    }
                    if (TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam))
                    {
                        stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper);
                    }
                    else
                    {
                        stream.WriteLine();
                    }
                    // Save writes its match state here, between the keepers and the team lists.
                    Save(stream);

                    // Team lists follow the same flag, key and Expected-names layout as in
                    // SerializeGame.
                    if (TeamManager.Instance.BattingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam))
                    {
                        stream.WriteLine("1");
                        stream.WriteLine(TeamManager.Instance.BattingTeam);
                        // batting

                        for (var t = 0; t < Expected; t++)
                        {
                            stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t]);
                        }
                    }
                    else
                    {
                        stream.WriteLine("0");
                    }

                    if (TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam))
                    {
                        stream.WriteLine("1");
                        // bowling
                        stream.WriteLine(TeamManager.Instance.BowlingTeam);

                        for (var t = 0; t < Expected; t++)
                        {
                            stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t]);
                        }
                    }
                    else
                    {
                        stream.WriteLine("0");
                    }

                    // Records the save type: 0 for a plain match, 1 for a tournament (which wins
                    // when both flags are set), 2 for a series.
                    if (!isTournament && !isSeries)
                    {
                        stream.WriteLine("0");
                    }
                    else if (isTournament)
                    {
                        stream.WriteLine("1");
                    }
                    else
                    {
                        stream.WriteLine("2");
                    }

                    // Stamina pairs follow SerializeGame's layout, including the ",0"
                    // placeholders.
                    for (var t = 0; t < Expected; t++)
                    {
                        if (TeamManager.Instance.BattingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam) && TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam))
                        {
                            stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t] + "," + PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[t]].Stamina.ToString(CultureInfo.InvariantCulture));
                            stream.WriteLine(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t] + "," + PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[t]].Stamina.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            stream.WriteLine(",0");
                            stream.WriteLine(",0");
                        }
                    }

                    // The tournament block is written for tournaments and series. seriesGames is
                    // present only for a series, so a loader needs the type flag written above.
                    if (isTournament || isSeries)
                    {
                        if (isSeries)
                        {
                            stream.WriteLine(seriesGames);
                        }

                        stream.WriteLine(tournamentLocation);
                        stream.WriteLine(knockoutStage);
                        stream.WriteLine(bestOf);



                        stream.WriteLine(SquadSize);

                        // prevTeams is nested three deep; each level writes its key count, then
                        // each key followed by its contents. Per team it writes control, points,
                        // BP, wins, losses, draws and a result count.
                        stream.WriteLine(prevTeams.Keys.Count);
                        foreach (var d in prevTeams.Keys)
                        {
                            stream.WriteLine(d);

                            stream.WriteLine(prevTeams[d].Keys.Count);
                            foreach (var g in prevTeams[d].Keys)
                            {
                                stream.WriteLine(g);
                                stream.WriteLine(prevTeams[d][g].Keys.Count);

                                foreach (var h in prevTeams[d][g].Keys)
                                {
                                    stream.WriteLine(h);
                                    stream.WriteLine((int)prevTeams[d][g][h].Control);

                                    stream.WriteLine(prevTeams[d][g][h]._Points);
                                    stream.WriteLine(prevTeams[d][g][h].BP);
                                    stream.WriteLine(prevTeams[d][g][h].Wins);
                                    stream.WriteLine(prevTeams[d][g][h].Losses);
                                    stream.WriteLine(prevTeams[d][g][h].Draws);
                                    stream.WriteLine(prevTeams[d][g][h].Result.Count);

                                    // Each result writes its Overs key count and, for each key,
                                    // the key plus its Runs, Wickets and Overs values, so Runs and
                                    // Wickets must contain every key found in Overs.
                                    for (var t = 0; t < prevTeams[d][g][h].Result.Count; t++)
                                    {
                                        stream.WriteLine(prevTeams[d][g][h].Result[t].Overs.Keys.Count);
                                        foreach (var l in prevTeams[d][g][h].Result[t].Overs.Keys)
                                        {
                                            stream.WriteLine(l);
                                            stream.WriteLine(prevTeams[d][g][h].Result[t].Runs[l]);
                                            stream.WriteLine(prevTeams[d][g][h].Result[t].Wickets[l]);
                                            stream.WriteLine(prevTeams[d][g][h].Result[t].Overs[l]);
                                        }
                                    }
                                }
                            }
                        }

                        // teams has two levels; each team name g must also exist in
                        // TeamManager.Instance.TeamList, since its squad is read from there.
                        stream.WriteLine(teams.Keys.Count);
                        foreach (var d in teams.Keys)
                        {
                            stream.WriteLine(d);

                            stream.WriteLine(teams[d].Keys.Count);
                            foreach (var g in teams[d].Keys)
                            {
                                stream.WriteLine(g);

                                // A null squad is written as a count of 0 with no names, the same
                                // as an empty one.
                                if (TeamManager.Instance.TeamList[g].Squad != null)
                                {
                                    stream.WriteLine(TeamManager.Instance.TeamList[g].Squad.Count);
                                    for (var t = 0; t < TeamManager.Instance.TeamList[g].Squad.Count; t++)
                                    {
                                        stream.WriteLine(TeamManager.Instance.TeamList[g].Squad[t]);
                                    }

                                }
                                else
                                {
                                    stream.WriteLine(0);
                                }

                                stream.WriteLine((int)teams[d][g].Control);

                                stream.WriteLine(teams[d][g]._Points);
                                stream.WriteLine(teams[d][g].BP);
                                stream.WriteLine(teams[d][g].Wins);
                                stream.WriteLine(teams[d][g].Losses);
                                stream.WriteLine(teams[d][g].Draws);
                                stream.WriteLine(teams[d][g].Result.Count);

                                for (var t = 0; t < teams[d][g].Result.Count; t++)
                                {
                                    stream.WriteLine(teams[d][g].Result[t].Overs.Keys.Count);
                                    foreach (var l in teams[d][g].Result[t].Overs.Keys)
                                    {
                                        stream.WriteLine(l);
                                        stream.WriteLine(teams[d][g].Result[t].Runs[l]);
                                        stream.WriteLine(teams[d][g].Result[t].Wickets[l]);
                                        stream.WriteLine(teams[d][g].Result[t].Overs[l]);
                                    }
                                }
                            }
                        }

                        // Fixtures are grouped per pool key: a count, then four lines per fixture.
                        stream.WriteLine(fixture.Keys.Count);
                        foreach (var d in fixture.Keys)
                        {
                            stream.WriteLine(d);
                            stream.WriteLine(fixture[d].Count);

                            for (var t = 0; t < fixture[d].Count; t++)
                            {
                                stream.WriteLine(fixture[d][t].Team1);
                                stream.WriteLine(fixture[d][t].Team2);
                                stream.WriteLine(fixture[d][t].Time);
                                stream.WriteLine(fixture[d][t].Venue);
                            }
                        }

                        // gameNumber maps each pool key to a counter and is written as key/value
                        // pairs after its count.
                        stream.WriteLine(gameNumber.Keys.Count);
                        foreach (var d in gameNumber.Keys)
                        {
                            stream.WriteLine(d);
                            stream.WriteLine(gameNumber[d]);
                        }

                        stream.WriteLine(TournamentKnockout ? 1 : 0);
                        stream.WriteLine(tournamentTeams);
                        stream.WriteLine(pools);
                        stream.WriteLine(TournamentTop);

                        // A current fixture writes five lines, starting with its pool; when there
                        // is none, only a single empty line is written.
                        if (currentFixture != null)
                        {
                            stream.WriteLine(currentFixture.Pool);
                            stream.WriteLine(currentFixture.Team1);
                            stream.WriteLine(currentFixture.Team2);
                            stream.WriteLine(currentFixture.Time);
                            stream.WriteLine(currentFixture.Venue);
                        }
                        else
                        {
                            stream.WriteLine();
                        }

                        stream.WriteLine(tournamentWinner);

                        stream.WriteLine(isTournamentDone ? 1 : 0);

                        stream.WriteLine(domesticLeague);
                        stream.WriteLine(domesticStage);
                        stream.WriteLine(domesticPool);

                        // tournamentStage is stored as its integer value, followed by the
                        // count-prefixed tournamentResult lines.
                        stream.WriteLine((int)tournamentStage);
                        stream.WriteLine(tournamentResult.Count);

                        for (var t = 0; t < tournamentResult.Count; t++)
                        {
                            stream.WriteLine(tournamentResult[t]);
                        }

                        // For each known player: the key, then 23 statistic lines from Runs to
                        // BowlingForm, with HighestNotOut as 1 or 0.
                        stream.WriteLine(PlayerDescriptionManager.Instance.List.Keys.Count);
                        foreach (var d in PlayerDescriptionManager.Instance.List.Keys)
                        {
                            stream.WriteLine(d);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Runs);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].BallsFaced);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Fours);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Sixes);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Hundreds);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Fifties);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].NotOuts);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].HighestScore);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].HighestNotOut ? 1 : 0);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Innings);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].RunsConceded);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Wickets);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Balls);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].MostWickets);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].MostRuns);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].FourWicketHauls);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].FiveWicketHauls);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].TenWicketHauls);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Catches);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Runouts);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].Stumpings);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].BattingForm);
                            stream.WriteLine(PlayerDescriptionManager.Instance.List[d].BowlingForm);
                        }
                    }
                    else
                    {
                        // A plain match writes 0 here in place of the tournament block.
                        stream.WriteLine(0);
                    }

                    // The writer is closed on this path, after the last line.
                    stream.Close();

                    break;
            }

            #endregion
        }

        /// <summary>
        /// Moves the current domestic league to the stage after domesticStage in its StageSequence
        /// and sets up that stage's pools. fixture and gameNumber are replaced at once, but
        /// TeamList keeps the old pools' standings, which the ranking below needs; those old pools
        /// are removed only at the end.
        /// </summary>
        public void NextDomesticStage()
        {
            fixture = new Dictionary<string, List<TournamentFixture>>();
            gameNumber = new Dictionary<string, int>();

            var s = DomesticManager.Instance.DomesticList[domesticLeague];
            var stage = domesticStage;

            // Stops one short of the end so t + 1 stays in range; if domesticStage is the last
            // entry or absent from the sequence, stage keeps its old value.
            for (var t = 0; t < s.StageSequence.Count - 1; t++)
            {
                if (s.StageSequence[t].CompareTo(stage) == 0)
                {
                    stage = s.StageSequence[t + 1];
                    break;
                }
            }

            // No later stage means the league is over: the done flag is set and fixture and
            // gameNumber stay empty.
            if (stage == domesticStage)
            {
                IsTouramentDone = true;
                return;
            }

            domesticStage = stage;

            // pools counts the pool keys the new stage defines, and each pool gets a zero game
            // counter and an empty fixture list.
            pools = s.Games[stage].Keys.Count;

            var pool = new List<String>();

            foreach (var p in s.Games[stage].Keys)
            {
                pool.Add(p);
                gameNumber.Add(p, 0);
                fixture.Add(p, new List<TournamentFixture>());

                // tops gathers this pool's qualified teams in order across all StageTop entries;
                // homeGround tracks venue alternation for those teams alone.
                var tops = new List<String>();
                var homeGround = new Dictionary<String, bool>();

                // Each StageTop entry maps a source pool key tp to how many of its top teams
                // advance.
                for (var t = 0; t < s.StageTop[stage].Count; t++)
                {
                    foreach (var tp in s.StageTop[stage][t].Keys)
                    {
                        var poolTeams = new List<String>();

                        foreach (var j in TeamList[tp].Keys)
                        {
                            poolTeams.Add(j);
                        }

                        var ranking = new List<int>();

                        for (var t2 = 0; t2 < poolTeams.Count; t2++)
                        {
                            ranking.Add(t2);
                        }

                        // Exchange sort of indices: whenever a later team has more Points the two
                        // swap, so ranking ends in descending order of points. Outside Test mode,
                        // equal points are broken by the higher net run rate over MaximumOvers; in
                        // Test mode tied teams keep their earlier order. For example, A on 4 and B
                        // and C on 6, with NRR 0.5 for B and 1.2 for C, ends as C, B, A.
                        for (var t2 = 0; t2 < poolTeams.Count; t2++)
                        {
                            for (var t3 = t2 + 1; t3 < poolTeams.Count; t3++)
                            {
                                if (TeamList[tp][poolTeams[ranking[t3]]].Points > TeamList[tp][poolTeams[ranking[t2]]].Points)
                                {
                                    var v = ranking[t2];

                                    ranking[t2] = ranking[t3];
                                    ranking[t3] = v;
                                }
                                else
                                {
                                    if (mode != GameMode.Test)
                                    {
                                        if (TeamList[tp][poolTeams[ranking[t3]]].Points == TeamList[tp][poolTeams[ranking[t2]]].Points && TeamList[tp][poolTeams[ranking[t3]]].CalculateNRR(MaximumOvers) > TeamList[tp][poolTeams[ranking[t2]]].CalculateNRR(MaximumOvers))
                                        {
                                            var v = ranking[t2];

                                            ranking[t2] = ranking[t3];
                                            ranking[t3] = v;
                                        }
                                    }
                                }
                            }
                        }

                        // Takes the top N ranked teams, so the source pool must hold at least N; a
                        // team already in homeGround would make Add throw.
                        for (var t2 = 0; t2 < s.StageTop[stage][t][tp]; t2++)
                        {
                            tops.Add(poolTeams[ranking[t2]]);
                            homeGround.Add(poolTeams[ranking[t2]], false);
                        }

                        // Game entries here are placeholders: a single character naming the source
                        // pool, followed by an index into tops, so with tp "A" the entry "A1"
                        // becomes tops[1]. Only a one-character tp can match, since just the first
                        // character is compared. The replacement is written into the league
                        // definition held by DomesticManager, so those entries contain team names
                        // afterwards.
                        for (var t2 = 0; t2 < s.Games[stage][p].Count; t2++)
                        {
                            if (s.Games[stage][p][t2][0][0].ToString() == tp)
                            {
                                var index = int.Parse(s.Games[stage][p][t2][0].Substring(1));
                                s.Games[stage][p][t2][0] = tops[index];
                            }
                            if (s.Games[stage][p][t2][1][0].ToString() == tp)
                            {
                                var index = int.Parse(s.Games[stage][p][t2][1].Substring(1));
                                s.Games[stage][p][t2][1] = tops[index];
                            }
                        }
                    }
                }

                // Builds one fixture per game. A qualified team1 whose flag is true hosts, and its
                // flag flips; otherwise the game goes to team2's ground if team2 qualified,
                // flipping its flag; if neither applies the venue stays "TBA". Flags start false,
                // so a qualified team listed first in its first game plays at team2's ground
                // whenever team2 qualified.
                for (var t = 0; t < s.Games[stage][p].Count; t++)
                {
                    var team1 = s.Games[stage][p][t][0];
                    var team2 = s.Games[stage][p][t][1];
                    var homeGroundN = "TBA";

                    if (homeGround.ContainsKey(team1) && homeGround[team1])
                    {
                        homeGroundN = TeamManager.Instance.TeamList[team1].HomeGround;
                        homeGround[team1] = !homeGround[team1];
                    }
                    else if (homeGround.ContainsKey(team2))
                    {
                        homeGroundN = TeamManager.Instance.TeamList[team2].HomeGround;
                        homeGround[team2] = !homeGround[team2];
                    }

                    var tempTourn = new TournamentFixture(p, team1, team2, homeGroundN, this);
                    fixture[p].Add(tempTourn);

                    // chosenTeams copies the dictionary structure of TeamList but shares its team
                    // objects; the AddTeam loop below runs over this copy rather than over
                    // TeamList.
                    var chosenTeams = new Dictionary<string, Dictionary<string, TournamentTeam>>();

                    foreach (var lt in TeamList.Keys)
                    {
                        chosenTeams.Add(lt, new Dictionary<string, TournamentTeam>());
                        foreach (var l in TeamList[lt].Keys)
                        {
                            chosenTeams[lt].Add(l, TeamList[lt][l]);
                        }
                    }

                    if (VERBOSE)
                    {
                        NOPLn("LOOKING FOR: " + team1 + " and " + team2);
                    }

                    // Adds each team to pool p with the Control found in every old pool that lists
                    // it, so AddTeam is called once per old pool containing that team.
                    foreach (var lt in chosenTeams.Keys)
                    {
                        if (chosenTeams[lt].ContainsKey(team1))
                        {
                            AddTeam(p, team1, chosenTeams[lt][team1].Control);
                            if (VERBOSE)
                            {
                                NOPLn("ADDED: " + team1);
                            }
                        }
                        if (chosenTeams[lt].ContainsKey(team2))
                        {
                            AddTeam(p, team2, chosenTeams[lt][team2].Control);
                            if (VERBOSE)
                            {
                                NOPLn("ADDED: " + team2);
                            }
                        }
                    }
                }
            }

            // Once all pools are set up, every TeamList key that is not a pool of the new stage is
            // removed. The keys are collected first so the dictionary is not changed while it is
            // being enumerated.
            var remove = new List<String>();
            foreach (var t in TeamList.Keys)
            {
                if (!pool.Contains(t))
                {
                    remove.Add(t);
                }
            }
            foreach (var t in remove)
            {
                TeamList.Remove(t);
            }
        }
    }
}
