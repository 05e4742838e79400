/*
 * Sets up and tracks the over-based rules of a match. ResetMode turns the stored mode into
 * concrete settings: over limits, AbandonOvers, fielder and leg-side limits, powerplay counts and
 * length, slog windows, field restriction windows and ball colour. Some variants are then stored
 * under a base mode, and GetMode rebuilds the variant from the saved over or day count. During an
 * innings, CanTakeBowlingPowerplay decides whether a bowling powerplay may start, and the two Next
 * methods record a powerplay by appending the same over range to several lists. IsPowerplay
 * reports the tag of the window the current over falls in. SetMode only stores a value, so
 * settings change only when ResetMode runs after it.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;

namespace Cricket.Main{
    public partial class GameInstance {
        /// <summary>
        /// Decides whether the bowling side may start a powerplay now. With a null or empty
        /// slogOver list it always refuses.
        /// </summary>
        public bool CanTakeBowlingPowerplay() {
            if (slogOver == null || slogOver.Count == 0)
                return false;

            // Over.Count is the number of overs bowled so far. The loop refuses while that count
            // lies inside any window's half-open range [start, end), and that includes windows
            // added by earlier powerplays.
            int oversBowled = inningStatistics[inningNumber].Over.Count;
            for (int n = 0; n < slogOver.Count; n++) {
                if (oversBowled >= slogOver[n][0] && oversBowled < slogOver[n][1])
                    return false;
            }

            // Overs still reserved for unused powerplays of both kinds. For example, one batting
            // and one bowling powerplay left with ppDuration 5 gives 10.
            int totalPP = inningStatistics[inningNumber].BattingPowerplays * ppDuration + inningStatistics[inningNumber].BowlingPowerplays * ppDuration;
            // All four tests must pass. With a first window {0,10}, ppDuration 5 and MaximumOvers
            // 50: Over.Count + 1 > 15 needs at least 15 overs bowled, and with 10 reserved overs
            // Over.Count + 10 <= 50 allows at most 40. The last two tests need a bowling powerplay
            // left and a current over whose Ball list is still empty.
            return (inningStatistics[inningNumber].Over.Count + 1) > slogOver[0][1] + ppDuration && (inningStatistics[inningNumber].Over.Count + totalPP) <= MaximumOvers && inningStatistics[inningNumber].BowlingPowerplays > 0 && inningStatistics[inningNumber].CurrentOver != null && inningStatistics[inningNumber].CurrentOver.Ball.Count == 0;
        }

        /// <summary>
        /// Returns the third value of the first slog window that contains the current over count,
        /// or -1 when no such window exists or inningNumber is past the array. Two-element windows
        /// are skipped and the search goes on, so a tagged window inside a base window is still
        /// found. The Next methods tag SlogOver windows 0 for batting and 1 for bowling.
        /// </summary>
        public int IsPowerplay {
            get {
                if (inningNumber < inningStatistics.Length) {
                    InningStatistics stats = inningStatistics[inningNumber];
                    for (int n = 0; n < slogOver.Count; n++) {
                        // stats is tested inside the loop, so a null innings entry makes every
                        // window fail and the result is -1.
                        if (stats != null && stats.Over.Count >= slogOver[n][0] && stats.Over.Count < slogOver[n][1] && slogOver[n].Length > 2)
                            return slogOver[n][2];
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Records a batting powerplay that starts at the current over count and lasts ppDuration
        /// overs. The same [Over.Count, Over.Count + ppDuration] range goes into the innings' Slog,
        /// SlogOver with tag 0, origSlogOver, and both field restriction lists with value 3. For
        /// example, taking it after 20 overs with ppDuration 5 adds {20, 25, 0} to SlogOver.
        /// </summary>
        public void NextBattingPowerplay() {
            // IsVALROLIX selects the tagged commentary form; otherwise a plain dash-prefixed line
            // is written.
            if (OptionsManager.Instance.IsVALROLIX)
                inningStatistics[inningNumber].Commentary.Add("[event]" + TeamManager.Instance.BattingTeam + " has taken the batting powerplay.[/event]");
            else
                inningStatistics[inningNumber].Commentary.Add("-- " + TeamManager.Instance.BattingTeam + " has taken the batting powerplay.");

            // The over in the note equals the start of the windows added below.
            inningStatistics[inningNumber].Notes.Add("Batting powerplay taken at over " + inningStatistics[inningNumber].Over.Count);
            // This count feeds totalPP in CanTakeBowlingPowerplay, so each powerplay taken shrinks
            // the overs reserved for later ones.
            inningStatistics[inningNumber].BattingPowerplays--;
            inningStatistics[inningNumber].Slog.Add(new int[2] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration
            });

            // The tag 0 lets IsPowerplay tell this window apart from bowling windows and from the
            // untagged base windows.
            SlogOver.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                0
            });
            origSlogOver.Add(new int[2] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration
            });

            FieldRestrictions.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                3
            });
            origFieldRestrictions.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                3
            });

            if(Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                NOPLn("\nTOOK BATTING POWERPLAY\n");
        }

        /// <summary>
        /// Works like NextBattingPowerplay for the bowling side. It names BowlingTeam, decrements
        /// BowlingPowerplays and tags its SlogOver window 1. Its field restriction entries match
        /// the batting ones.
        /// </summary>
        public void NextBowlingPowerplay() {
            if (OptionsManager.Instance.IsVALROLIX)
                inningStatistics[inningNumber].Commentary.Add("[event]" + TeamManager.Instance.BowlingTeam + " has taken the bowling powerplay.[/event]");
            else
                inningStatistics[inningNumber].Commentary.Add("-- " + TeamManager.Instance.BowlingTeam + " has taken the bowling powerplay.");

            inningStatistics[inningNumber].Notes.Add("Bowling powerplay taken at over " + inningStatistics[inningNumber].Over.Count);
            // CanTakeBowlingPowerplay requires this count to be positive, so once the last bowling
            // powerplay is used, later calls refuse.
            inningStatistics[inningNumber].BowlingPowerplays--;
            inningStatistics[inningNumber].Slog.Add(new int[2] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration
            });

            SlogOver.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                1
            });
            origSlogOver.Add(new int[2] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration
            });

            FieldRestrictions.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                3
            });
            origFieldRestrictions.Add(new int[3] {
                inningStatistics[inningNumber].Over.Count,
                inningStatistics[inningNumber].Over.Count + ppDuration,
                3
            });

            if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                NOPLn("\nTOOK BOWLING POWERPLAY\n");
        }

        /// <summary>
        /// Holds the over limit the last ResetMode set for the mode. GetMode reads the backing
        /// field to tell 40- and 45-over games apart after ResetMode has stored both as OneDay.
        /// </summary>
        public int OldMaximumOvers {
            get {
                return oldMaximumOvers;
            }
        }

        /// <summary>
        /// ResetMode sets this only for the Tag modes. GetMode reads it to find which Tag mode a
        /// Test game came from.
        /// </summary>
        public int MaxDays {
            set {
                maxDays = value;
            }
            get {
                return maxDays;
            }
        }

        /// <summary>
        /// Applies the stored mode and writes it to every player description. Pro40, Pro45, Split
        /// and the Tag modes are set up and then stored as OneDay or Test. The check near the top
        /// turns OneDay back into its variant, so calling ResetMode again keeps the same setup. For
        /// example, Pro45 is stored as OneDay with 45 overs and is chosen as Pro45 again on the
        /// next call.
        /// </summary>
        public void ResetMode() {
            if (inningStatistics == null) {
                inningStatistics = new InningStatistics[4];
            }

            isPracticing = PracticeMode.None;
            // inningNumber may be negative. It is clamped to 0 only so the current entry can be
            // created and written, and the saved value is put back at the end.
            int oldInningNumber = inningNumber;

            if (inningNumber < 0) {
                inningNumber = 0;
            }

            if (inningStatistics[inningNumber] == null) {
                inningStatistics[inningNumber] = new InningStatistics();
            }
            // When mode is OneDay, the current MaximumOvers overrides it. A previous 40 or 45 over setup is
            // reselected as its own variant rather than kept as OneDay.
            if (mode == GameMode.OneDay && MaximumOvers == 40) { // 40 over oneday
                mode = GameMode.Pro40;
            }else if (mode == GameMode.OneDay && MaximumOvers == 45){
                // IsSplit is read before isSplit is cleared below, and only the Split case sets it
                // true again.
                if (!IsSplit) {//45 over b12
                    mode = GameMode.Pro45;
                } else {//45 over b12 in split format
                    mode = GameMode.Split;
                }
            }

            isSplit = false;

            // The mode written here is the one before the switch, so descriptions can get a
            // variant such as Pro40 even though the game then stores OneDay.
            foreach (string s in PlayerDescriptionManager.Instance.List.Keys) {
                PlayerDescriptionManager.Instance.List[s].Mode = mode;
            }

            // Each case sets the over limit with oldMaximumOvers to match, AbandonOvers, the
            // powerplay counts and length, and rebuilds the working and orig window lists with the
            // same entries. Slog windows are {start, end}, and field restriction windows are
            // {start, end, value}.
            switch (mode) {
                case GameMode.T20:
                    MaxFielders = 9;
                    MaximumOvers = 20;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 10;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;
                    // The single window spans all 20 overs. With ppDuration 0, any powerplay
                    // window added later is an empty [n, n) range.
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        20
                    });
                    // The innings' Slog list is appended to, not replaced, so each reset within
                    // one innings adds another copy.
                    inningStatistics[inningNumber].Slog.Add(new int[2] {
                        0,
                        20
                    });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        20
                    });
                    maxLegField = 5;
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        6,
                        2
                    });
                    FieldRestrictions.Add(new int[3] {
                        7,
                        20,
                        5
                    });
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        6,
                        2
                    });
                    origFieldRestrictions.Add(new int[3] {
                        7,
                        20,
                        5
                    });
                    OptionsManager.Instance.BallColour = 2;
                    break;
                case GameMode.Slog:
                    MaxFielders = 9;
                    // The window ends at 6, past the 5-over limit, so every over of the innings
                    // lies inside it.
                    MaximumOvers = 5;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 1;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        6
                    });
                    inningStatistics[inningNumber].Slog.Add(new int[2] {
                        0,
                        6
                    });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        6
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        6,
                        5
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        6,
                        5
                    });
                    OptionsManager.Instance.BallColour = 1;
                    break;

                case GameMode.Beach:
                    MaxFielders = 9;
                    // Same pattern with 8 overs and a window to 9, which again covers every over.
                    MaximumOvers = 8;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 1;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;
                    if (inningStatistics == null) {
                        inningStatistics = new InningStatistics[2];
                        for (int i = 0; i < 2; i++) {
                            inningStatistics[i] = new InningStatistics();
                        }
                    }
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        9
                    });
                    inningStatistics[inningNumber].Slog.Add(new int[2] {
                        0,
                        9
                    });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        9
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        6
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        6
                    });
                    OptionsManager.Instance.BallColour = 1;
                    break;
                // The same setup as Beach except that MaximumOvers is 5.
                case GameMode.HongKongSixes:
                    MaxFielders = 9;
                    MaximumOvers = 5;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 1;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;
                    if (inningStatistics == null) {
                        inningStatistics = new InningStatistics[2];
                        for (int i = 0; i < 2; i++) {
                            inningStatistics[i] = new InningStatistics();
                        }
                    }
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        9
                    });
                    inningStatistics[inningNumber].Slog.Add(new int[2] {
                        0,
                        9
                    });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        9
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        6
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        6
                    });
                    OptionsManager.Instance.BallColour = 1;
                    break;
                case GameMode.OneDay:
                    MaxFielders = 9;
                    MaximumOvers = 50;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 25;
                    // This is the only case here that grants a batting powerplay. The first ten
                    // overs form the base window, and powerplays last 5 overs.
                    maxBattingPP = 1;
                    maxBowlingPP = 0;
                    ppDuration = 5;
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    if (inningStatistics[inningNumber]!=null)
                        inningStatistics[inningNumber].Slog.Add(new int[2] {
                            0,
                            10
                        });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    OptionsManager.Instance.BallColour = 2;
                    break;
                // Set up like OneDay but with 40 overs and no batting powerplay, then stored as
                // OneDay. oldMaximumOvers 40 lets GetMode and the next ResetMode recover Pro40.
                case GameMode.Pro40:
                    MaxFielders = 9;
                    MaximumOvers = 40;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 20;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 5;
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    if (inningStatistics[inningNumber]!=null)
                        inningStatistics[inningNumber].Slog.Add(new int[2] {
                            0,
                            10
                        });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    OptionsManager.Instance.BallColour = 2;
                    mode = GameMode.OneDay;
                    break;
                // Matches Pro45 except that isSplit is set. The next ResetMode picks Split again
                // from IsSplit.
                case GameMode.Split:
                    MaxFielders = 9;
                    MaximumOvers = 45;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 20;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 5;
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    if (inningStatistics[inningNumber]!=null)
                        inningStatistics[inningNumber].Slog.Add(new int[2] {
                            0,
                            10
                        });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    OptionsManager.Instance.BallColour = 2;
                    mode = GameMode.OneDay;
                    isSplit = true;
                    break;
                case GameMode.Pro45:
                    MaxFielders = 9;
                    MaximumOvers = 45;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 20;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 5;
                    SlogOver = new List<int[]>();
                    SlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    if (inningStatistics[inningNumber]!=null)
                        inningStatistics[inningNumber].Slog.Add(new int[2] {
                            0,
                            10
                        });
                    origSlogOver = new List<int[]>();
                    origSlogOver.Add(new int[2] {
                        0,
                        10
                    });
                    FieldRestrictions = new List<int[]>();
                    FieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    maxLegField = 5;
                    origFieldRestrictions = new List<int[]>();
                    origFieldRestrictions.Add(new int[3] {
                        0,
                        9,
                        2
                    });
                    OptionsManager.Instance.BallColour = 2;
                    mode = GameMode.OneDay;
                    break;
                // No windows are created. MaxDays keeps its previous value, and GetMode uses it to
                // decide whether to report a Tag mode.
                case GameMode.Test:
                    MaxFielders = 9;
                    MaximumOvers = 90;
                    oldMaximumOvers = MaximumOvers;
                    AbandonOvers = 1000;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;
                    SlogOver = new List<int[]>();
                    origSlogOver = new List<int[]>();
                    FieldRestrictions = new List<int[]>();
                    origFieldRestrictions = new List<int[]>();
                    maxLegField = 9;
                    OptionsManager.Instance.BallColour = 0;
                    break;
            }

            // No case above matches Tag values, so they are configured here.
            if (mode >= GameMode.Tag10 && mode <= GameMode.Tag12) {
                // The range test relies on enum order, so any value declared between Tag10 and
                // Tag12 gets this same setup.
                MaxFielders = 9;
                MaximumOvers = 90;
                oldMaximumOvers = MaximumOvers;
                AbandonOvers = 1000;
                maxBattingPP = 0;
                maxBowlingPP = 0;
                ppDuration = 0;
                SlogOver = new List<int[]>();
                origSlogOver = new List<int[]>();
                FieldRestrictions = new List<int[]>();
                origFieldRestrictions = new List<int[]>();
                maxLegField = 9;
                OptionsManager.Instance.BallColour = 0;
                // The day count comes from the enum value. GetMode maps days 2, 3 and 4 back to
                // Tag10, Tag11 and Tag12, so the round trip holds only where those values minus 8
                // give those counts.
                MaxDays = (int)mode - 8;
                mode = GameMode.Test;
            }

            // Puts back the caller's innings index, including a negative one that was clamped
            // above.
            inningNumber = oldInningNumber;
        }

        /// <summary>
        /// Rebuilds the variant from what ResetMode stored. OneDay with oldMaximumOvers 45 or 40
        /// becomes Pro45 or Pro40, and Test with MaxDays 4, 3 or 2 becomes Tag12, Tag11 or Tag10.
        /// Anything else, such as OneDay at 50 overs, is returned unchanged. A Split game also has
        /// 45 overs, so it is reported as Pro45.
        /// </summary>
        public GameInstance.GameMode GetMode() {
            if (mode == GameInstance.GameMode.OneDay) {
                if (oldMaximumOvers == 45)
                    return GameInstance.GameMode.Pro45;
                else if (oldMaximumOvers == 40)
                    return GameInstance.GameMode.Pro40;
            } else if (mode == GameInstance.GameMode.Test) {
                if (MaxDays == 4)
                    return GameInstance.GameMode.Tag12;
                if (MaxDays == 3)
                    return GameInstance.GameMode.Tag11;
                if (MaxDays == 2)
                    return GameInstance.GameMode.Tag10;
            }
            return mode;
        }

        /// <summary>
        /// Only stores the mode. Nothing is set up until ResetMode runs, and that call stores a
        /// variant set here as OneDay or Test.
        /// </summary>
        public void SetMode(GameInstance.GameMode mode) {
            this.mode = mode;
        }
    }
}
