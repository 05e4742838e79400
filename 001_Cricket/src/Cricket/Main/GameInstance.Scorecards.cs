/*
 * Writes the current game's commentary, scorecards and match notes to a new text file in the
 * commentary folder under APPFOLDER. When OptionsManager.Instance.IsVALROLIX is set the output
 * uses bracket tags; otherwise it uses space-padded plain columns. DumpScorecards builds a file
 * name from the mode, day, interval and clock time, writes either a match header or a resume line,
 * then copies commentary starting at inningNumberStart and commentaryStart. After that it writes a
 * batting card, bowling card and extras for each innings, the result when gameOver, and a notes
 * section. The pitch Spin/Seam/Swing values and each innings' Partnership list are changed only
 * for the duration of a write and are put back before it finishes. Write emits one padded row of a
 * plain-text table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Cricket.Main;
using Cricket.Main.GameObject;
using Resources.Sprites;

namespace Cricket.Main
{
    public partial class GameInstance
    {

        /// <summary>
        /// dayOver chooses the "Welcome to the Nth day" opening for a Test resume, and gameOver
        /// adds the winner and result block. Outside Test mode, gameOver can also be switched on
        /// inside the method once the second innings is written.
        /// </summary>
        public void DumpScorecards(bool dayOver = false, bool gameOver = false)
        {

            // Outside Test mode, a dump that is flagged as game over writes no file at all when
            // the Interval option is 2 or 3.
            if (Mode != GameMode.Test)
            {
                if (gameOver)
                {
                    if (OptionsManager.Instance.Interval == 2 || OptionsManager.Instance.Interval == 3)
                    {
                        return;
                    }
                }
            }


            // This is the variable middle part of the file name. In Test mode it starts "Day N";
            // outside Test mode it starts empty and may gain " - Inning n".
            string filename = "";

            if (Mode == GameMode.Test)
            {
                // For example, day 2 with Interval 0 and inningBreak 1 gives "Day 2 - Lunch". With
                // Interval 1 and inningNumber 2 it gives "Day 2 - Inning 3".
                filename = "Day " + day;

                if (OptionsManager.Instance.Interval == 0)
                {
                    // The separator is added before the switch, so an inningBreak other than 1 or
                    // 2 leaves the name ending in " - ".
                    filename += " - ";

                    switch (inningBreak)
                    {
                        case 1: filename += "Lunch"; break;
                        case 2: filename += "Tea"; break;
                    }
                }

                if (OptionsManager.Instance.Interval == 1)
                {
                    filename += " - Inning " + (inningNumber + 1);
                }
            }
            else 
            {
                // Innings indexes 2 and above get no file outside Test mode, so only the first two
                // innings are dumped here.
                if (inningNumber + 1 > 2) { return; }

                if (OptionsManager.Instance.Interval == 1 || OptionsManager.Instance.Interval == 0)
                {
                    filename += " - Inning " + (inningNumber + 1);
                }
                // When the dump covers innings index 1 outside a super over, this sets gameOver so
                // the winner and result block is written at the end.
                if (inningNumber + 1 == 2 && !IsSuperOver || inningNumber + 1 == 4 && IsSuperOver)
                {
                    gameOver = true;
                }
            }


            // The name joins batting team, bowling team, mode id, the part built above and the
            // short time. Colons in the time are replaced with dots because Windows does not allow
            // ':' in file names. For example, 14:05 gives "... - 14.05.txt".
            StreamWriter file = new StreamWriter(APPFOLDER + "\\commentary\\" + TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam + " - " + GAME_MODE_ID[(int)Mode] + " - " + filename + " - " + System.DateTime.Now.ToShortTimeString().Replace(":", ".") + ".txt");

            // Counts how many innings each team has already had, so each scorecard can be labelled
            // "1st", "2nd" and so on. The counts only grow in Test mode; in other modes both stay
            // 0 and every card reads "1st INNING".
            Dictionary<string, int> inningsCount = new Dictionary<string, int>();
            inningsCount.Add(TeamManager.Instance.BattingTeam, 0);
            inningsCount.Add(TeamManager.Instance.BowlingTeam, 0);

            // These ordinal labels serve two purposes: innings labels, indexed by inningsCount,
            // and day labels, indexed by day - 1 in the Test resume line.
            List<string> inningsDesc = new List<string>();
            inningsDesc.Add("1st");
            inningsDesc.Add("2nd");
            inningsDesc.Add("3rd");
            inningsDesc.Add("4th");
            inningsDesc.Add("5th");

            int k;

            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[cricketheroes]");
                file.WriteLine("[event]");
            }
            // The full match header is written for the very first innings, or for a Test dump that
            // starts at the beginning of innings 0's commentary. Later dumps get a resume line
            // instead.
            if (inningNumber == 0 || (Mode == GameMode.Test && inningNumberStart == 0 && commentaryStart == 0))
            {
                // The current mode is saved here and restored by SetMode(tmpMode) after the
                // header, so the mode change made for the header does not outlast it.
                GameMode tmpMode = Mode;
                SetMode(GetMode());

                // Spin, seam and swing are saved so that the scaling below affects only the
                // printed levels. They are restored after the toss line.
                float tmp_spin = Pitch.Instance.Description.Spin;
                float tmp_seam = Pitch.Instance.Description.Seam;
                float tmp_swing = Pitch.Instance.Description.Swing;

                // Each value is divided by 0.5 + (PitchVariation - 1)/6 and multiplied by 0.5 +
                // PitchVariation/6. For example, PitchVariation 4 gives 1.0 and 1.1667, so a spin
                // of 0.9 is printed as about 1.05.
                float tmp_variation = (OptionsManager.Instance.PitchVariation - 1f) / 6f;
                float variation = (OptionsManager.Instance.PitchVariation - 0f) / 6f;
                float tmp;

                tmp = Pitch.Instance.Description.Spin / (1f + tmp_variation - 0.5f);
                Pitch.Instance.Description.Spin = tmp + tmp * (variation - 0.5f);
                
                tmp = Pitch.Instance.Description.Seam / (1f + tmp_variation - 0.5f);
                Pitch.Instance.Description.Seam = tmp + tmp * (variation - 0.5f);
                
                tmp = Pitch.Instance.Description.Swing / (1f + tmp_variation - 0.5f);
                Pitch.Instance.Description.Swing = tmp + tmp * (variation - 0.5f);


                file.WriteLine(TeamManager.Instance.BattingTeam + " vs " + TeamManager.Instance.BowlingTeam);
                file.WriteLine();
                file.WriteLine("FORMAT: " + GAME_MODE_ID[(int)Mode]);
                file.WriteLine("VENUE: " + this.PitchDescription.Name);
                file.WriteLine();
                file.WriteLine("PITCH:");
                file.WriteLine();

                // This scale has nine descriptive labels. The lines below turn a pitch value into
                // an index on it.
                string[] levels = new string[] { "NEGLIGIBLE", "LOW", "INSUBSTANTIAL", "BELOW AVERAGE", "AVERAGE", "ABOVE AVERAGE", "MODERATE", "HIGH", "MAXIMAL" };

                // The index is (value - 0.8) * (9 / 0.41), truncated, and Math.Min caps it at the
                // last label. For example, a bounce of 1.0 gives 0.2 * 21.95 = 4.39, so index 4,
                // "AVERAGE". A bounce of 1.3 gives 10.97, which is capped to 8, "MAXIMAL".
                file.WriteLine("BOUNCE : " + levels[Math.Min(levels.Length - 1, (int)(((Pitch.Instance.Description.Bounce - 0.8f) * (levels.Length / 0.41f)))) ]);
                file.WriteLine("SEAM   : " + levels[Math.Min(levels.Length - 1, (int)(((Pitch.Instance.Description.Seam - 0.8f) * (levels.Length / 0.41f)))) ]);
                file.WriteLine("SWING  : " + levels[Math.Min(levels.Length - 1, (int)(((Pitch.Instance.Description.Swing - 0.8f) * (levels.Length / 0.41f)))) ]);
                file.WriteLine("SPIN   : " + levels[Math.Min(levels.Length - 1, (int)(((Pitch.Instance.Description.Spin - 0.8f) * (levels.Length / 0.41f)))) ]);
                file.WriteLine();
                file.WriteLine("UMPIRES: " + this.OfficiatingUmpires[0] + " and " + this.OfficiatingUmpires[1]);
                file.WriteLine();
                // If the toss winner is Team1 of the first innings, it elected to bat; otherwise
                // it elected to field.
                file.WriteLine(TeamManager.Instance.WonToss + " won the toss and elected to " + (this.InningStatistics[0].Team1.CompareTo(TeamManager.Instance.WonToss) == 0 ? "bat" : "field") + " first");

                // The pitch values are put back so that later play sees the unscaled figures.
                Pitch.Instance.Description.Spin = tmp_spin;
                Pitch.Instance.Description.Seam = tmp_seam;
                Pitch.Instance.Description.Swing = tmp_swing;

                SetMode(tmpMode);
            }
            else if (Mode == GameMode.Test)
            {
                if (dayOver)
                {
                    file.Write("Welcome to the " + inningsDesc[day - 1] + " day of this " + GAME_MODE_ID[(int)Mode] + " match. ");
                }
                // CountWickets and CountRuns at overStart give the score at the point this dump
                // resumes from. If fewer than 10 wickets had fallen, the batting side resumes;
                // otherwise Team2 of that innings is said to start batting.
                if (inningStatistics[inningNumberStart].CountWickets(overStart) < 10)
                {
                    file.WriteLine(inningStatistics[inningNumberStart].Team1 + " will resume on " + inningStatistics[inningNumberStart].CountRuns(overStart) + " / " + inningStatistics[inningNumberStart].CountWickets(overStart) + ".");
                }
                else
                {
                    file.WriteLine(inningStatistics[inningNumberStart].Team2 + " will start their innings.");
                }
            }
            else
            {
                // Outside Test mode, any dump past the first innings announces a chase. The target
                // is the first innings' runs plus one, so 180 in the first innings gives "requires
                // 181 to win".
                file.WriteLine("Welcome to the 2nd inning of this match. " + TeamManager.Instance.BattingTeam + " requires " + (inningStatistics[0].Runs + 1) + " to win.");
            }
            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[/event]");
                file.WriteLine("[/cricketheroes]");
            }

            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[cricketheroes]");
            }

            // Commentary is copied from inningNumberStart up to and including InningNumber.
            // Indexes past the array or with no statistics yet are skipped.
            for (int i = inningNumberStart; i <= InningNumber; i++)
            {
                if (i < inningStatistics.Length && inningStatistics[i] != null)
                {
                    // In the first innings of this dump, lines before commentaryStart were written
                    // by an earlier dump, so copying starts at commentaryStart. Later innings are
                    // copied in full.
                    if (i == inningNumberStart)
                    {
                        for (int j = commentaryStart; j < inningStatistics[i].commentary.Count; j++)
                        {
                            file.WriteLine(inningStatistics[i].commentary[j]);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < inningStatistics[i].commentary.Count; j++)
                        {
                            file.WriteLine(inningStatistics[i].commentary[j]);
                        }
                    }
                }
            }
            
            file.WriteLine();

            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[/cricketheroes]");
            }


            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[scorecard]");
            }

            // In Test mode the innings each team batted before inningNumberStart are counted
            // first. That way a dump that starts mid-match still labels the next innings for that
            // team as "2nd" rather than "1st".
            if (Mode == GameMode.Test)
            {
    	        for(k = 0; k < inningNumberStart; k++)
                {
                    inningsCount[inningStatistics[k].Team1]++;
                }
            }

            // The loop covers every innings from inningNumberStart up to ExpectedInnings, clamped
            // to the array length. Innings with null statistics are skipped.
            for (k = inningNumberStart; k < Math.Min(ExpectedInnings, this.InningStatistics.Length) ; k++)
            {
                if (this.InningStatistics[k] != null)
                {
                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        // The tag carries the hex colour of the batting team's flag: the
                        // DominantColour of frame 0 of that team's animation on the "flags" sprite
                        // sheet.
                        file.WriteLine("[innings=\"" + global::Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[this.InningStatistics[k].Team1].Animation].Frames[0].DominantColour.GetHex() + "\"]");
                    }

                    // The label uses the count before the increment below, so a team's first
                    // listed innings reads "1st".
                    file.WriteLine(this.InningStatistics[k].Team1.ToUpper() + " " + inningsDesc[inningsCount[this.InningStatistics[k].Team1]] + " INNING");
                    file.WriteLine();
                    file.WriteLine("BATTING SCORECARD");
                    file.WriteLine();

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[/innings]");
                        file.WriteLine("[batting]");
                    }

                    if (Mode == GameMode.Test)
                    {
                        inningsCount[this.InningStatistics[k].Team1]++;
                    }

                    // The player column is made as wide as the longest name in the batting order.
                    // Three spaces of gap are added to it in the width arrays.
                    int maxLength = 0;
                    for (int i = 0; i < this.InningStatistics[k].BattingOrder.Count; i++)
                    {
                        if (this.InningStatistics[k].BattingOrder[i].Length > maxLength)
                        {
                            maxLength = this.InningStatistics[k].BattingOrder[i].Length;
                        }
                    }

                    // A dismissal text can have several parts separated by '|'. maxHowOut holds
                    // one width per part column, and maxHowOutLength is the largest number of
                    // parts any batter has.
                    List<int> maxHowOut = new List<int>();
                    int maxHowOutLength = 0;
                    for (int i = 0; i < this.InningStatistics[k].BattingOrder.Count; i++)
                    {
                        // Empty batting-order slots and batters without a dismissal text add
                        // nothing to the widths.
                        if (this.InningStatistics[k].BattingOrder[i].Length > 0 && this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut != null)
                        {
                            if (this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut.Split('|').Length > maxHowOutLength)
                            {
                                maxHowOutLength = this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut.Split('|').Length;
                            }
                        }
                    }

                    for (int i = 0; i < this.InningStatistics[k].BattingOrder.Count; i++)
                    {
                        if (this.InningStatistics[k].BattingOrder[i].Length > 0 && this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut != null)
                        {
                            string[] howOut = this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut.Split('|');

                            for (int j = 0; j < howOut.Length; j++)
                            {
                                // Parts are aligned from the right, so a batter's last part always
                                // falls in the last column. For example, with maxHowOutLength 2, a
                                // one-part text lands at index 2 - 1 + 0 = 1.
                                int index = maxHowOutLength - howOut.Length + j;

                                // The list is grown on demand with zero widths, so any index
                                // reached here exists before it is compared.
                                while (maxHowOut.Count <= index)
                                {
                                    maxHowOut.Add(0);
                                }

                                if (howOut[j].Length > maxHowOut[index])
                                {
                                    maxHowOut[index] = howOut[j].Length;
                                }
                            }
                        }
                    }

                    // The status column width is the sum of the part widths plus three spaces
                    // between parts. For example, widths 6 and 8 give 6 + 3 + 8 = 17.
                    int maxHowOutLength_ = 0;
                    for (int i = 0; i < maxHowOut.Count; i++)
                    {
                        maxHowOutLength_ += maxHowOut[i] + (i < maxHowOut.Count - 1 ? 3 : 0);
                    }

                    if (OptionsManager.Instance.IsVALROLIX == false)
                    {
                        Write(file, new string[] { "Player", "Status", "Runs", "Balls", "4s", "6s", "S/R" }, new int[] { maxLength + 3, maxHowOutLength_ + 3, 5, 6, 3, 3, 6 });
                    }

                    file.WriteLine();

                    for (int i = 0; i < this.InningStatistics[k].BattingOrder.Count; i++)
                    {
                        if (this.InningStatistics[k].BattingOrder[i].Length > 0)
                        {
                            // A null or empty HowOut leaves tmp unchanged, and an empty tmp is
                            // printed as "not out" below.
                            string tmp = this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut;

                            if (tmp != null && tmp.Length > 0)
                            {
                                string[] howOut = this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].HowOut.Split('|');
                                tmp = "";

                                // Blank cells are written first for the leading columns that a
                                // shorter dismissal lacks. Each real part then follows with a
                                // three-space gap, and TrimEnd removes the trailing gap.
                                for (int j = 0; j < maxHowOutLength - howOut.Length; j++)
                                {
                                    tmp += Pad(maxHowOut[j]) + Pad(3);
                                }

                                for (int j = 0; j < howOut.Length; j++)
                                {
                                    tmp += Pad2(howOut[j], maxHowOut[j]) + Pad(3);
                                }

                                tmp = tmp.TrimEnd();
                            }

                            if (OptionsManager.Instance.IsVALROLIX)
                            {
                                file.Write("[batsman=\"" + (tmp.Length > 0 ? "out" : "notout") + "\"]");
                                // The strike rate is runs per ball times 100, to two decimals, so
                                // 45 runs off 30 balls gives "150.00". With zero balls it prints
                                // "0.00" rather than dividing.
                                file.WriteLine("[col]" + this.InningStatistics[k].BattingOrder[i] + "[/col][col]" + (tmp.Length > 0 ? tmp : "not out") + "[/col][col]" + this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Runs + "[/col][col]" + this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls + "[/col][col]" + this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Fours + "[/col][col]" + this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Sixes + "[/col][col]" + (this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls > 0 ? ((float)this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Runs / (float)this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls * 100).ToString("f2") : "0.00") + "[/col][/batsman]");
                            }
                            else
                            {
                                Write(file, new string[] { this.InningStatistics[k].BattingOrder[i], (tmp.Length > 0 ? tmp : "not out"), this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Runs + "", this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls + "", this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Fours + "", this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Sixes + "", this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls > 0 ? ((float)this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Runs / (float)this.InningStatistics[k].Batsman[this.InningStatistics[k].BattingOrder[i]].Balls * 100).ToString("f2") : "0.00" }, new int[] { maxLength + 3, maxHowOutLength_ + 3, 5, 6, 3, 3, 6 });
                            }
                        }
                    }

                    // The did-not-bat list is written only while fewer than 10 wickets have
                    // fallen. It names every player of the batting team who is not in
                    // BattingOrder, separated by commas.
                    if (this.InningStatistics[k].Wickets < 10)
                    {
                        file.WriteLine();
                        
                        if (OptionsManager.Instance.IsVALROLIX)
                        {
                            file.Write("[dnb]");
                        }
                        else
                        {
                            file.Write("DNB: ");
                        }

                        bool first = true;
                        foreach (string s in TeamManager.Instance.TeamList[this.InningStatistics[k].Team1].Players)
                        {
                            if (this.InningStatistics[k].BattingOrder.Contains(s) == false)
                            {
                                file.Write((first == false ? ", " : "") + s);
                                first = false;
                            }
                        }

                        if (OptionsManager.Instance.IsVALROLIX)
                        {
                            file.Write("[/dnb]");
                        }

                        file.WriteLine();
                    }

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[/batting]");
                    }

                    file.WriteLine();

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.Write("[fow]");
                    }
                    else
                    {
                        file.Write("FOW: ");
                    }

                    // Each fall of wicket is printed as "n/value", right-aligned in 6 characters
                    // and followed by 5 spaces.
                    for (int i = 0; i < this.InningStatistics[k].FallOfWicket.Count; i++)
                    {
                        file.Write(PadLeft((i + 1) + "/" + this.InningStatistics[k].FallOfWicket[i], 6) + Pad(5));

                        // After the sixth entry (i == 5) the line breaks and the next line is
                        // indented by 5 spaces, so a full set of ten wickets takes two lines.
                        if (i == 5)
                        {
                            file.WriteLine();
                            file.Write(Pad(5));
                        }
                    }

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.Write("[/fow]");
                    }

                    file.WriteLine();
                    file.WriteLine();

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.Write("[total]");
                    }

                    // The total reads "runs / wickets", or "runs all out" at 10 wickets. Summary
                    // receives -1 in Test mode and MaximumOvers * 6 otherwise. The run rate is
                    // printed to two decimals.
                    file.WriteLine(this.InningStatistics[k].Team1 + " - " + this.InningStatistics[k].Runs + (this.InningStatistics[k].Wickets < 10 ? " / " + this.InningStatistics[k].Wickets : " all out") + Pad(5) + "Overs " + this.InningStatistics[k].Summary(Mode == GameMode.Test ? -1 : (MaximumOvers * 6) ) + Pad(5) + "RPO: " + this.InningStatistics[k].RunRate.ToString("f2"));

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.Write("[/total]");
                    }

                    file.WriteLine();

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[extras]" + this.InningStatistics[k].Extras + Pad(5) + "WD: " + this.InningStatistics[k].Wides + Pad(5) + "NB: " + this.InningStatistics[k].NoBalls + Pad(5) + "B: " + this.InningStatistics[k].Byes + Pad(5) + "LB: " + this.InningStatistics[k].LegByes + "[/extras]");
                    }
                    else
                    {
                        file.WriteLine("EXTRAS: " + this.InningStatistics[k].Extras + Pad(5) + "WD: " + this.InningStatistics[k].Wides + Pad(5) + "NB: " + this.InningStatistics[k].NoBalls + Pad(5) + "B: " + this.InningStatistics[k].Byes + Pad(5) + "LB: " + this.InningStatistics[k].LegByes);
                    }

                    // An unfinished stand that has faced at least one ball is added to the list
                    // temporarily so it is printed with the others. It is removed again after the
                    // section, which leaves the stored list as it was.
                    bool addedCurrentPartnership = false;
                    if (this.InningStatistics[k].CurrentPartnership != null && this.InningStatistics[k].CurrentPartnership.Balls > 0)
                    {
                        addedCurrentPartnership = true;
                        this.InningStatistics[k].Partnership.Add(this.InningStatistics[k].CurrentPartnership);
                    }

                    // The two name columns are sized to the longest first and second batter names.
                    // space is both plus 3, the width of the " / " between them.
                    int maxBatter1 = 0;
                    int maxBatter2 = 0;
                    int space = 0;

                    for (int i = 0; i < this.InningStatistics[k].Partnership.Count; i++)
                    {
                        if (this.InningStatistics[k].Partnership[i].Batter1.Length > maxBatter1)
                        {
                            maxBatter1 = this.InningStatistics[k].Partnership[i].Batter1.Length;
                        }

                        if (this.InningStatistics[k].Partnership[i].Batter2.Length > maxBatter2)
                        {
                            maxBatter2 = this.InningStatistics[k].Partnership[i].Batter2.Length;
                        }

                        space = maxBatter1 + maxBatter2 + 3;
                    }

                    file.WriteLine();
                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[partnerships]");
                    }
                    else
                    {
                        file.WriteLine("PARTNERSHIPS:");
                    }
                    file.WriteLine();

                    for (int i = 0; i < this.InningStatistics[k].Partnership.Count; i++)
                    {
                        if (OptionsManager.Instance.IsVALROLIX)
                        {
                            // The tagged form gives each batter's share of the stand as a whole
                            // percentage. For example, 30 and 15 out of 50 give 60 and 30.
                            int partnership1 = (int)(100 * this.InningStatistics[k].Partnership[i].Runs1 / (float)this.InningStatistics[k].Partnership[i].Runs);
                            int partnership2 = (int)(100 * this.InningStatistics[k].Partnership[i].Runs2 / (float)this.InningStatistics[k].Partnership[i].Runs);

                            file.WriteLine("[partnership][col]" + Pad2(Pad2(this.InningStatistics[k].Partnership[i].Batter1, maxBatter1) + " / " + Pad2(this.InningStatistics[k].Partnership[i].Batter2, maxBatter2), space) + "[/col][graph=" + partnership1 + "]" + partnership2 + "[/graph][col]" + this.InningStatistics[k].Partnership[i].Runs + " (" + this.InningStatistics[k].Partnership[i].Balls + ")[/col][/partnership]");
                        }
                        else
                        {
                            file.Write(Pad2(Pad2(this.InningStatistics[k].Partnership[i].Batter1, maxBatter1) + " / " + Pad2(this.InningStatistics[k].Partnership[i].Batter2, maxBatter2), space));

                            // The plain form draws a 10-cell bar: one 'o' per tenth scored by the
                            // first batter, one '*' per tenth by the second, and '.' for the rest.
                            // For example, 30 and 15 out of 50 gives "oooooo***.", with the
                            // remaining tenth covering runs credited to neither batter.
                            int partnership1 = (int)(10 * this.InningStatistics[k].Partnership[i].Runs1 / (float)this.InningStatistics[k].Partnership[i].Runs);
                            int partnership2 = (int)(10 * this.InningStatistics[k].Partnership[i].Runs2 / (float)this.InningStatistics[k].Partnership[i].Runs);
                            file.Write(Pad(10) + Pad2(Replicate('o', partnership1) + Replicate('*', partnership2) + Replicate('.', 10 - partnership1 - partnership2), 20));
                            file.Write(this.InningStatistics[k].Partnership[i].Runs + " (" + this.InningStatistics[k].Partnership[i].Balls + ")");
                            file.WriteLine();
                        }
                    }

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[/partnerships]");
                    }

                    file.WriteLine();

                    // The temporary current stand is taken back out, so repeated dumps do not add
                    // it to Partnership again.
                    if (addedCurrentPartnership)
                    {
                        this.InningStatistics[k].Partnership.Remove(this.InningStatistics[k].CurrentPartnership);
                    }

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        // The bowling card's tag uses the flag colour of Team2, the fielding side
                        // of this innings.
                        file.WriteLine("[innings=\"" + global::Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[this.InningStatistics[k].Team2].Animation].Frames[0].DominantColour.GetHex() + "\"]");
                    }

                    file.WriteLine();
                    file.WriteLine("BOWLING SCORECARD");
                    file.WriteLine();

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[/innings]");
                        file.WriteLine("[bowling]");
                    }

                    // maxLength is reused here and recomputed from the bowlers' names for the
                    // bowling card.
                    maxLength = 0;
                    for (int i = 0; i < this.InningStatistics[k].BowlingOrder.Count; i++)
                    {
                        if (this.InningStatistics[k].BowlingOrder[i].Length > maxLength)
                        {
                            maxLength = this.InningStatistics[k].BowlingOrder[i].Length;
                        }
                    }

                    if (OptionsManager.Instance.IsVALROLIX == false)
                    {
                        Write(file, new string[] { "Player", "Overs", "Mdns", "Runs", "Wkts", "E/R", "Wd", "NB" }, new int[] { maxLength + 3, 6, 5, 5, 5, 7, 3, 3 });
                    }

                    file.WriteLine();

                    for (int i = 0; i < this.InningStatistics[k].BowlingOrder.Count; i++)
                    {
                        if (OptionsManager.Instance.IsVALROLIX)
                        {
                            file.WriteLine("[bowler][col]" + this.InningStatistics[k].BowlingOrder[i] + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].OverSummary + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Maidens + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Runs + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Wickets + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Economy.ToString("f2") + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Wides + "[/col][col]" + this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].NoBalls + "[/col][/bowler]");
                        }
                        else
                        {
                            // In the plain form a null OverSummary is printed as an empty cell.
                            // The tagged form above writes it directly.
                            Write(file, new string[] { this.InningStatistics[k].BowlingOrder[i], this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].OverSummary ?? "", this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Maidens + "", this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Runs + "", this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Wickets + "", this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Economy.ToString("f2"), this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].Wides + "", this.InningStatistics[k].Bowler[this.InningStatistics[k].BowlingOrder[i]].NoBalls + "" }, new int[] { maxLength + 3, 6, 5, 5, 5, 7, 3, 3 });
                        }
                    }

                    if (OptionsManager.Instance.IsVALROLIX)
                    {
                        file.WriteLine("[/bowling]");
                    }

                    file.WriteLine();
                }
            }
            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[/scorecard]");
            }


            // The winner line comes from GameStateEndOfMatch.GetWinner, and the closing text from
            // CommentaryManager for that winner.
            if (gameOver)
            {
                string winner = GameStateEndOfMatch.GetWinner(this);
                string result = CommentaryManager.Instance.GetEOMEventCommentary(this, winner);

                if (OptionsManager.Instance.IsVALROLIX)
                {
                    file.WriteLine("[cricketheroes]");
                    file.WriteLine("[event][/event]");
                    file.WriteLine("[event]" + winner + "[/event]");
                    file.WriteLine("[event][/event]");
                    file.WriteLine("[event]" + result + "[/event]");
                    file.WriteLine("[event][/event]");
                    file.WriteLine("[/cricketheroes]");
                }
                else
                {
                    file.WriteLine(winner);
                    file.WriteLine("");
                    file.WriteLine(result);
                    file.WriteLine("");
                }
            }

            if (OptionsManager.Instance.IsVALROLIX)
            {
                file.WriteLine("[cricketheroes]");
                file.WriteLine("[event][/event]");
                file.WriteLine("[event]MATCH NOTES[/event]");
                file.WriteLine("[event][/event]");
                file.WriteLine();

                // The team-name column in the notes is sized to the longest Team1 name across all
                // listed innings, plus 3.
                int maxInningsLength = 0;
                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null && this.InningStatistics[i].Team1.Length > maxInningsLength)
                    {
                        maxInningsLength = this.InningStatistics[i].Team1.Length;
                    }
                }

                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null)
                    {
                        // Here "all out" is chosen by comparing wickets with the Wickets field,
                        // not with the literal 10 used on the scorecard total.
                        file.WriteLine("[event]" + Pad2(this.InningStatistics[i].Team1, maxInningsLength + 3) + " " + this.InningStatistics[i].Runs + (this.InningStatistics[i].Wickets < Wickets ? "/" + this.InningStatistics[i].Wickets : " all out" ) + " " + this.InningStatistics[i].Summary(Mode == GameMode.Test ? -1 : (MaximumOvers * 6)) + " overs" + "[/event]");
                        file.WriteLine("[event][/event]");

                        // Which batter(s) scored a lot - Batting Order
                        List<int> battingOrder = new List<int>();
                        for (int j = 0; j < InningStatistics[i].BattingOrder.Count; j++)
                        {
                            battingOrder.Add(j);
                        }
                        // For each position j, every later entry l is compared and swapped in when
                        // it scored more runs, or equal runs while not out (empty HowOut). For
                        // example, scores 40, 55 and 55* end up ordered 55*, 55, 40.
                        for (int j = 0; j < InningStatistics[i].BattingOrder.Count; j++)
                        {
                            for (int l = j + 1; l < InningStatistics[i].BattingOrder.Count; l++)
                            {
                                string player1 = InningStatistics[i].BattingOrder[battingOrder[j]];
                                string player2 = InningStatistics[i].BattingOrder[battingOrder[l]];

                                if (InningStatistics[i].Batsman.ContainsKey(player2) && InningStatistics[i].Batsman[player2].Runs > InningStatistics[i].Batsman[player1].Runs ||
                                    (InningStatistics[i].Batsman.ContainsKey(player2) && InningStatistics[i].Batsman.ContainsKey(player1) && InningStatistics[i].Batsman[player2].Runs == InningStatistics[i].Batsman[player1].Runs && string.IsNullOrEmpty(InningStatistics[i].Batsman[player2].HowOut)))
                                {
                                    int tmp = battingOrder[j];
                                    battingOrder[j] = battingOrder[l];
                                    battingOrder[l] = tmp;
                                }
                            }
                        }
                        // Which batter(s) scored a lot - End - Batting Order

                        for (int j = 0; j < Math.Min(battingOrder.Count, 3); j++)
                        {
                            string player = InningStatistics[i].BattingOrder[battingOrder[j]];

                            // A batter is listed only if their runs exceed a tenth of the innings
                            // total. For example, with a total of 200 they need at least 21. A '*'
                            // marks a batter with no dismissal text.
                            if (InningStatistics[i].Batsman[player].Runs > 0.1f * InningStatistics[i].Runs)
                            {
                                file.WriteLine("[event]" + player + "  " + InningStatistics[i].Batsman[player].Runs + (string.IsNullOrEmpty(InningStatistics[i].Batsman[player].HowOut) ? "*" : "") + " (" + InningStatistics[i].Batsman[player].Balls + ")" + "[/event]");
                            }
                        }

                        file.WriteLine("[event][/event]");

                        // Which bowler(s) bowled a lot - Bowling Order
                        List<int> bowlingOrder = new List<int>();
                        for (int j = 0; j < InningStatistics[i].BowlingOrder.Count; j++)
                        {
                            bowlingOrder.Add(j);
                        }
                        for (int j = 0; j < InningStatistics[i].BowlingOrder.Count; j++)
                        {
                            for (int l = j + 1; l < InningStatistics[i].BowlingOrder.Count; l++)
                            {
                                string player1 = InningStatistics[i].BowlingOrder[bowlingOrder[j]];
                                string player2 = InningStatistics[i].BowlingOrder[bowlingOrder[l]];

                                if (InningStatistics[i].Bowler.ContainsKey(player2) && InningStatistics[i].Bowler[player2].Wickets > InningStatistics[i].Bowler[player1].Wickets ||
                                    (InningStatistics[i].Bowler.ContainsKey(player2) && InningStatistics[i].Bowler.ContainsKey(player1) && InningStatistics[i].Bowler[player2].Wickets == InningStatistics[i].Bowler[player1].Wickets && InningStatistics[i].Bowler[player2].Runs < InningStatistics[i].Bowler[player1].Runs))
                                {
                                    int tmp = bowlingOrder[j];
                                    bowlingOrder[j] = bowlingOrder[l];
                                    bowlingOrder[l] = tmp;
                                }
                            }
                        }
                        // Which bowler(s) bowled a lot - End - Bowling Order

                        for (int j = 0; j < Math.Min(3, InningStatistics[i].BowlingOrder.Count); j++)
                        {
                            string player = InningStatistics[i].BowlingOrder[bowlingOrder[j]];

                            // A bowler is listed only if the runs they conceded exceed a tenth of
                            // the innings total. The line shows wickets / runs.
                            if (InningStatistics[i].Bowler[player].Runs > 0.1f * InningStatistics[i].Runs)
                            {
                                file.WriteLine("[event]" + player + "  " + InningStatistics[i].Bowler[player].Wickets + " / " + InningStatistics[i].Bowler[player].Runs + "[/event]");
                            }
                        }

                        file.WriteLine("[event][/event]");
                    }
                }

                // Each innings with notes gets its own block, headed by Team1, with every note
                // prefixed by ". ".
                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null && this.InningStatistics[i].Notes.Count > 0)
                    {
                        file.WriteLine("[event]" + this.InningStatistics[i].Team1 + "[/event]");
                        file.WriteLine("[event][/event]");

                        for (int j = 0; j < InningStatistics[i].Notes.Count; j++)
                        {
                            file.WriteLine("[event]. " + this.InningStatistics[i].Notes[j] + "[/event]");
                        }

                        file.WriteLine("[event][/event]");
                    }
                }

                file.WriteLine("[/cricketheroes]");
            }
            else
            {
                // The plain notes section repeats the same steps as the tagged branch, without
                // tags: the summary line, the top batters, the top bowlers, then the notes.
                file.WriteLine("");
                file.WriteLine("MATCH NOTES");
                file.WriteLine("-----------");
                file.WriteLine("");

                int maxInningsLength = 0;
                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null && this.InningStatistics[i].Team1.Length > maxInningsLength)
                    {
                        maxInningsLength = this.InningStatistics[i].Team1.Length;
                    }
                }

                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null)
                    {
                        file.WriteLine(Pad2(this.InningStatistics[i].Team1, maxInningsLength + 3) + " " + this.InningStatistics[i].Runs + (this.InningStatistics[i].Wickets < Wickets ? "/" + this.InningStatistics[i].Wickets : " all out" ) + " " + this.InningStatistics[i].Summary(Mode == GameMode.Test ? -1 : (MaximumOvers * 6)) + " overs");
                        file.WriteLine();

                        // Which batter(s) scored a lot - Batting Order
                        List<int> battingOrder = new List<int>();
                        for (int j = 0; j < InningStatistics[i].BattingOrder.Count; j++)
                        {
                            battingOrder.Add(j);
                        }
                        for (int j = 0; j < InningStatistics[i].BattingOrder.Count; j++)
                        {
                            for (int l = j + 1; l < InningStatistics[i].BattingOrder.Count; l++)
                            {
                                string player1 = InningStatistics[i].BattingOrder[battingOrder[j]];
                                string player2 = InningStatistics[i].BattingOrder[battingOrder[l]];

                                if (InningStatistics[i].Batsman.ContainsKey(player2) && InningStatistics[i].Batsman[player2].Runs > InningStatistics[i].Batsman[player1].Runs ||
                                    (InningStatistics[i].Batsman.ContainsKey(player2) && InningStatistics[i].Batsman.ContainsKey(player1) && InningStatistics[i].Batsman[player2].Runs == InningStatistics[i].Batsman[player1].Runs && string.IsNullOrEmpty(InningStatistics[i].Batsman[player2].HowOut)))
                                {
                                    int tmp = battingOrder[j];
                                    battingOrder[j] = battingOrder[l];
                                    battingOrder[l] = tmp;
                                }
                            }
                        }
                        // Which batter(s) scored a lot - End - Batting Order

                        for (int j = 0; j < Math.Min(battingOrder.Count, 3); j++)
                        {
                            string player = InningStatistics[i].BattingOrder[battingOrder[j]];

                            // This branch also checks that the batter has an entry in Batsman
                            // before reading their runs.
                            if (InningStatistics[i].Batsman.ContainsKey(player) && InningStatistics[i].Batsman[player].Runs > 0.1f * InningStatistics[i].Runs)
                            {
                                file.WriteLine(player + "  " + InningStatistics[i].Batsman[player].Runs + (string.IsNullOrEmpty(InningStatistics[i].Batsman[player].HowOut) ? "*" : "") + " (" + InningStatistics[i].Batsman[player].Balls + ")");
                            }
                        }

                        file.WriteLine();

                        // Which bowler(s) bowled a lot - Bowling Order
                        List<int> bowlingOrder = new List<int>();
                        for (int j = 0; j < InningStatistics[i].BowlingOrder.Count; j++)
                        {
                            bowlingOrder.Add(j);
                        }
                        for (int j = 0; j < InningStatistics[i].BowlingOrder.Count; j++)
                        {
                            for (int l = j + 1; l < InningStatistics[i].BowlingOrder.Count; l++)
                            {
                                string player1 = InningStatistics[i].BowlingOrder[bowlingOrder[j]];
                                string player2 = InningStatistics[i].BowlingOrder[bowlingOrder[l]];

                                // This plain-text ordering compares Bowler entries without the
                                // ContainsKey checks the tagged branch performs. It uses the same
                                // rule: more wickets first, then fewer runs.
                                if (InningStatistics[i].Bowler[player2].Wickets > InningStatistics[i].Bowler[player1].Wickets ||
                                    (InningStatistics[i].Bowler[player2].Wickets == InningStatistics[i].Bowler[player1].Wickets && InningStatistics[i].Bowler[player2].Runs < InningStatistics[i].Bowler[player1].Runs))
                                {
                                    int tmp = bowlingOrder[j];
                                    bowlingOrder[j] = bowlingOrder[l];
                                    bowlingOrder[l] = tmp;
                                }
                            }
                        }
                        // Which bowler(s) bowled a lot - End - Bowling Order

                        for (int j = 0; j < Math.Min(3, InningStatistics[i].BowlingOrder.Count); j++)
                        {
                            string player = InningStatistics[i].BowlingOrder[bowlingOrder[j]];

                            if (InningStatistics[i].Bowler[player].Runs > 0.1f * InningStatistics[i].Runs)
                            {
                                file.WriteLine(player + "  " + InningStatistics[i].Bowler[player].Wickets + " / " + InningStatistics[i].Bowler[player].Runs);
                            }
                        }

                        file.WriteLine();
                    }
                }

                for (int i = 0; i < Math.Min(ExpectedInnings, this.InningStatistics.Length); i++)
                {
                    if (this.InningStatistics[i] != null && this.InningStatistics[i].Notes.Count > 0)
                    {
                        file.WriteLine(this.InningStatistics[i].Team1);
                        file.WriteLine();
                        
                        for (int j = 0; j < InningStatistics[i].Notes.Count; j++)
                        {
                            file.WriteLine(". " + this.InningStatistics[i].Notes[j]);
                        }

                        file.WriteLine();
                    }
                }
            }

            // Closing the writer flushes the buffered text to the file and releases it.
            file.Close();
        }

        /// <summary>
        /// Writes one scorecard row: each column is padded on the right to its width and the row
        /// ends with a new line.
        /// </summary>
        private void Write(StreamWriter file, string[] columns, int[] widths)
        {
            // widths must have at least as many entries as columns, because each column reads the
            // width at its own index.
            for (int i = 0; i < columns.Length; i++)
            {
                file.Write(Pad2(columns[i], widths[i]));
            }
            file.WriteLine();
        }

    }
}
