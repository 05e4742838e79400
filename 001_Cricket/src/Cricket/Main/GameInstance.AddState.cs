/*
 * Pushes a game state onto the match's state stack, but unless ignoreAll is true or the state is a
 * menu other than GameStateMatchState, it first applies the rules for moving the match forward.
 * The limited-overs branch covers ordinary, split, super-over and beach matches. The Test branch
 * covers results, stumps, declarations, the follow-on, the new ball and lunch and tea. Along the
 * way it may record commentary, close an innings, swap the batting and bowling teams, advance
 * inningNumber and clear the stack. It may also replace newState with an innings break, bowler
 * choice, follow-on, stumps or end-of-match state. Some paths push their own state and return
 * early. Otherwise the method ends by pushing newState, and for a choose-delivery state it resets
 * the field objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cricket.Main
{
    public partial class GameInstance
    {

        /// <summary>
        /// Adds the specified game state to the stack
        /// </summary>
        /// <param name="newState">The game state to add</param>
        /// <param name="ignoreAll">Set to true to ignore all checks, false otherwise</param>
        public void AddState(GameState newState, bool ignoreAll = false)
        {
            // Debug trace for each choose-delivery request, printing the ignore flag, the valid
            // ball count and the over-end flag of the current innings; it prints only when both
            // OUT_DEBUG and VERBOSE are set.
            if (newState.GetType() == typeof(GameStateChooseDelivery) && GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                NOPLn("IGNORE: " + ignoreAll + " VALID: " + inningStatistics[inningNumber].ValidBalls + " END: " + inningStatistics[inningNumber].OverEnd);

            // ignoreAll is set to true when we want to explicity add a state
            if (ignoreAll == false)
            {
                // Menu states skip all of the match rules below and go straight to the push at the
                // end, except GameStateMatchState, which is a menu subclass but still passes
                // through the checks.
                if (newState.GetType().IsSubclassOf(typeof(GameStateMenu)) == false
                    || newState.GetType() == typeof(GameStateMatchState))
                {

                    // reset the camera so that it doesn't drift
                    camera.Velocity = new Utility.Maths.Vector2D();

                    // flag to signal to the match loop if the match is over
                    bool endOfMatch = false;

                    // commentary line before over ends
                    bool willStartPartnership = false;

                    // check if match is over, do this before adding the state
                    // since states are processed last in - first out and the current
                    // state stack will change by the time this is processed


                    // first - check that the current inning exists
                    if (this.inningNumber >= this.inningStatistics.Length || this.inningStatistics[this.inningNumber] == null)
                    {
                        // An inningNumber past the end of the array, or an empty slot, means no
                        // innings is left to play. The match is finished at once with a final
                        // scorecard dump, the highlights and an end-of-match state. The return
                        // skips the push and the field reset at the bottom of the method.
                        endOfMatch = true;
                        willStartPartnership = true;

                        // save timeline event log and scorecards
                        DumpScorecards(true, true);

                        // dump highlights
                        SaveHighlights();

                        // end of match state
                        newState = new GameStateEndOfMatch();
                        // The parent is set before the push here, because the early return
                        // bypasses the shared push-and-parent code at the end.
                        newState.Parent = this;

                        // add states to push
                        state.Push(newState);

                        // early exit
                        return;
                    }

                    
                    // not a test match, check conditions
                    if (this.mode != GameMode.Test)
                    {
                        // normal game check
                        if (this.isSplit == false)
                        {
                            // Super-over innings live in slots 2 and 3 of the four-slot array
                            // built when a T20 tie is found. Slot 2 is the first super-over
                            // innings and slot 3 the reply.
                            if (IsSuperOver)
                            {
                                if (inningNumber >= 3)
                                {
                                    // The reply ends the match once its runs exceed those of slot
                                    // 2, once it has more than one wicket down, or once its Over
                                    // list has any entry. For example, if slot 2 scored 12, the
                                    // reply finishes the match on reaching 13.
                                    if (this.InningStatistics[3].Runs > this.InningStatistics[2].Runs || this.InningStatistics[3].Wickets > 1 || this.InningStatistics[3].Over.Count > 0)
                                    {
                                        endOfMatch = true;
                                        willStartPartnership = true;
                                    }
                                }
                                // check to see if we can break second superover innings early
                                else if (inningNumber == 2)
                                {
                                    // The first super-over innings closes on the same wicket or
                                    // over test, but the match goes on so the other side can
                                    // reply.
                                    if (this.InningStatistics[2].Wickets > 1 || this.InningStatistics[2].Over.Count > 0)
                                    {
                                        willStartPartnership = true;
                                    }
                                }
                            }
                            // game is fully finished
                            // if the second inning has scored more runs than the first inning
                            // or if the second innings has all the wickets
                            // or if the the first and second innings have the same amount of runs and the second innings has used the
                            // maximumOvers limit
                            else if (inningNumber >= 1)
                            {
                                // second inning completed normally or non - target based game ends
                                if (((dlTargetRuns != -1 && this.InningStatistics[1].Runs > dlTargetRuns) || this.InningStatistics[1].Runs > this.InningStatistics[0].Runs) && this.Mode != GameMode.Beach
                                 || (this.InningStatistics[1].Wickets == this.Wickets || inningStatistics[inningNumber].Over.Count >= MaximumOvers && MaximumOvers > 0))
                                {
                                    // The && binds tighter than the ||, so the chase test applies
                                    // only outside Beach mode. That test passes when a D/L target
                                    // is set and beaten, or when the second innings passes the
                                    // first. Separately, the match also ends when the second
                                    // innings is all out, or when the current innings reaches
                                    // MaximumOvers and that limit is above zero. Example: 150 then
                                    // 151 ends the match; in Beach mode 151 does not, and only
                                    // wickets or overs finish it.
                                    endOfMatch = true;
                                    willStartPartnership = true;
                                }

                                // check for initial tied innings in T20
                                if (this.Mode == GameMode.T20 && inningStatistics[0].Runs == inningStatistics[1].Runs)
                                {
                                    // A finished T20 with level first and second innings totals
                                    // becomes a super over instead of a result. endOfMatch is
                                    // cleared, but willStartPartnership stays true, so the
                                    // innings-close code below still runs and moves inningNumber
                                    // on to 2.
                                    if (endOfMatch)
                                    {
                                        ModalMessage("The game is tied and will go into overtime with the Super Over!", "NOTE!");

                                        // The IsPCPL option selects commentary wrapped in [event]
                                        // tags; the other branch writes the same three lines as
                                        // plain text.
                                        if (GameObject.OptionsManager.Instance.IsPCPL)
                                        {
                                            inningStatistics[inningNumber].Commentary.Add("[event][/event]");
                                            inningStatistics[inningNumber].Commentary.Add("[event]SUPER OVER![/event]");
                                            inningStatistics[inningNumber].Commentary.Add("[event][/event]");
                                        }
                                        else
                                        {
                                            inningStatistics[inningNumber].Commentary.Add("");
                                            inningStatistics[inningNumber].Commentary.Add("SUPER OVER!");
                                            inningStatistics[inningNumber].Commentary.Add("");
                                        }

                                        IsSuperOver = true;
                                        endOfMatch = false;
                                        willStartPartnership = true;

                                        // The innings array grows from two to four slots. The two
                                        // completed innings are carried over, and slots 2 and 3
                                        // stay null until the new-innings code below fills them.
                                        InningStatistics[] inn = new InningStatistics[4];

                                        inn[0] = inningStatistics[0];
                                        inn[1] = inningStatistics[1];

                                        inningStatistics = inn;
                                    }
                                }

                            }
                            // game is completed with one inning
                            // if the first inning has no more wickets and no more overs
                            else if (inningNumber == 0)
                            {
                                // Only the first innings is running, so being all out or reaching
                                // the over limit just closes it; the match itself cannot end here.
                                if (inningStatistics[inningNumber].Wickets == this.Wickets || inningStatistics[inningNumber].Over.Count >= MaximumOvers && MaximumOvers > 0)
                                {
                                    willStartPartnership = true;
                                }
                            }
                        }
                        // split match check
                        else
                        {
                            // In a split match the two sides alternate in slots 0 and 1, and
                            // splitCount counts the segments already closed. Only the highest
                            // matching branch is tested. From the fourth segment on, slot 1
                            // passing slot 0 or reaching the over limit ends the match. In the
                            // third segment, slot 0 being ahead with slot 1 all out ends it. In
                            // the second, slot 1 being ahead with slot 0 all out ends it.
                            if (splitCount >= 3)
                            {
                                if (inningStatistics[1].Runs > inningStatistics[0].Runs || inningStatistics[inningNumber].Over.Count >= MaximumOvers && MaximumOvers > 0)
                                {
                                    endOfMatch = true;
                                    willStartPartnership = true;
                                }
                            }
                            else if (splitCount >= 2)
                            {
                                if (inningStatistics[0].Runs > inningStatistics[1].Runs && inningStatistics[1].Wickets == this.Wickets)
                                {
                                    endOfMatch = true;
                                    willStartPartnership = true;
                                }
                            }
                            else if (splitCount >= 1)
                            {
                                if (inningStatistics[1].Runs > inningStatistics[0].Runs && inningStatistics[0].Wickets == this.Wickets)
                                {
                                    endOfMatch = true;
                                    willStartPartnership = true;
                                }
                                
                            }

                            // Whatever the result tests above found, an all-out side or a full
                            // over quota closes the current segment.
                            if (inningStatistics[inningNumber].Wickets == this.Wickets || inningStatistics[inningNumber].Over.Count >= MaximumOvers && MaximumOvers > 0)
                            {
                                willStartPartnership = true;
                            }
                        }

                        // end inning at fixed number of overs or all out
                        // only for first two innings
                        if (inningNumber < 2)
                        {
                            // The over limit for the first two innings is only re-checked when an
                            // over has just finished.
                            if (inningStatistics[inningNumber].OverEnd)
                            {
                                // This check uses the field maximumOvers directly, not
                                // MaximumOvers, and a value of zero means no limit.
                                if (inningStatistics[inningNumber].Over.Count >= maximumOvers && maximumOvers > 0)
                                    willStartPartnership = true;
                            }                                
                        }

                        // For split matches the value 20 is compared with over counts. In the
                        // first two segments, 20 overs close the segment; in the second segment
                        // this happens only while slot 0 has fewer than 10 wickets down. The last
                        // two segments use maximumOvers instead. Example: with splitCount 0, slot
                        // 0 reaching 20 overs closes the first segment.
                        int maxHours = 20;

                        // adjust max value based on match type
                        if (isSplit)
                        {
                            if (splitCount == 0)
                            {
                                if (this.InningStatistics[0].Over.Count >= maxHours)
                                {
                                    willStartPartnership = true;
                                }
                            }
                            else if (splitCount == 1)
                            {
                                if (this.InningStatistics[1].Over.Count >= maxHours && this.InningStatistics[0].Wickets < 10)
                                {
                                    willStartPartnership = true;
                                }
                            }
                            else if (splitCount == 2)
                            {
                                if (this.InningStatistics[0].Over.Count >= maximumOvers)
                                {
                                    willStartPartnership = true;
                                }
                            }
                            else if (splitCount == 3)
                            {
                                if (this.InningStatistics[1].Over.Count >= maximumOvers)
                                {
                                    willStartPartnership = true;
                                }
                            }
                        }

                        // end the inning if all out
                        // or if the maximum number of overs are bowled
                        if (willStartPartnership)
                        {
                            // fatigue the players on the batting team
                            for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players.Count; ++i)
                            {
                                // Each player on the batting side gains injury of (10 - Stamina) /
                                // 10. A stamina of 10 adds nothing, and a stamina of 4 adds 0.6.
                                // Stamina is set back to 10 at stumps in the Test branch.
                                string s = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i];
                                GameObject.PlayerDescription p = GameObject.PlayerDescriptionManager.Instance.List[s];
                                p.Injury += (10f - p.Stamina) / 10f;
                            }

                            // fatigue the players on the bowling team
                            for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players.Count; ++i)
                            {
                                // The bowling side is fatigued in the same way, so both teams pay
                                // for the innings that has just closed.
                                string s = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i];
                                GameObject.PlayerDescription p = GameObject.PlayerDescriptionManager.Instance.List[s];
                                p.Injury += (10f - p.Stamina) / 10f;
                            }


                            if (this.mode == GameMode.Test)
                            {
                                GameObject.TimeManager.Instance.Time += 120f;
                            }

                            // only for a non - split play a new inning aside from the maximum amount of innings

                            if (this.isSplit == false)
                            {

                                // With IsPCPL set, a close-of-innings block goes into the
                                // commentary: the score line, then the top two batsmen and the top
                                // two bowlers. Without it, only a Notes line is written.
                                if (GameObject.OptionsManager.Instance.IsPCPL)
                                {
                                    // The score reads like "Team - 250 / 7" when fewer than 10
                                    // wickets have fallen, and "Team - 250 all out" otherwise.
                                    inningStatistics[inningNumber].Commentary.Add("[event]Close of innings: " + GameObject.TeamManager.Instance.BattingTeam + " - " + inningStatistics[inningNumber].Runs + ((inningStatistics[inningNumber].Wickets < 10) ? " / " + inningStatistics[inningNumber].Wickets : " all out") + "[/event]");
                                    // The scores list holds run totals here and wicket counts for
                                    // the bowler pass below.
                                    List<string> names = new List<string>();
                                    List<int> scores = new List<int>();
                                    // Names are gathered in the dictionary's key order, and that
                                    // order decides where the sort below leaves equal entries.
                                    foreach (string n in inningStatistics[inningNumber].Batsman.Keys)
                                    {
                                        names.Add(n);
                                        scores.Add(inningStatistics[inningNumber].Batsman[n].Runs);
                                    }

                                    // This is an in-place exchange sort, with runs in descending
                                    // order. On equal runs, a later batsman who is not out (empty
                                    // HowOut) is swapped ahead. For example, A 40 out and B 40 not
                                    // out end up as B then A.
                                    for (int i = 0; i < names.Count; ++i)
                                    {
                                        for (int j = i + 1; j < names.Count; ++j)
                                        {
                                            if (scores[j] > scores[i] || scores[j] == scores[i] && inningStatistics[inningNumber].Batsman[names[j]].HowOut.Length == 0)
                                            {
                                                string t = names[j];
                                                names[j] = names[i];
                                                names[i] = t;

                                                int t2 = scores[j];
                                                scores[j] = scores[i];
                                                scores[i] = t2;
                                            }
                                        }
                                    }

                                    inningStatistics[inningNumber].Commentary.Add("[event]");
                                    // At most the two leading batsmen are listed, and a zero score
                                    // is skipped. A line looks like "Name 45* (30)": the asterisk
                                    // marks a batsman not out, and the brackets hold balls faced.
                                    for (int i = 0; i < 2 && i < names.Count; ++i)
                                    {
                                        if (inningStatistics[inningNumber].Batsman[names[i]].Runs > 0)
                                        {
                                            inningStatistics[inningNumber].Commentary.Add(names[i] + " " + inningStatistics[inningNumber].Batsman[names[i]].Runs + ((inningStatistics[inningNumber].Batsman[names[i]].HowOut.Length == 0) ? "*" : "") + " (" + inningStatistics[inningNumber].Batsman[names[i]].Balls + ")");
                                        }
                                    }
                                    names.Clear();
                                    scores.Clear();

                                    // The same two lists are reused for the bowlers, with scores
                                    // now holding wicket counts.
                                    foreach (string n in inningStatistics[inningNumber].Bowler.Keys)
                                    {
                                        names.Add(n);
                                        scores.Add(inningStatistics[inningNumber].Bowler[n].Wickets);
                                    }
                                    // Bowlers are sorted by wickets in descending order; on equal
                                    // wickets the one conceding fewer runs goes first. For
                                    // example, 3 for 40 and 3 for 25 are listed as 3 for 25 first.
                                    for (int i = 0; i < names.Count; ++i)
                                    {
                                        for (int j = i + 1; j < names.Count; ++j)
                                        {
                                            if (scores[j] > scores[i] || scores[j] == scores[i] && inningStatistics[inningNumber].Bowler[names[j]].Runs < inningStatistics[inningNumber].Bowler[names[i]].Runs)
                                            {
                                                string t = names[j];
                                                names[j] = names[i];
                                                names[i] = t;

                                                int t2 = scores[j];
                                                scores[j] = scores[i];
                                                scores[i] = t2;
                                            }
                                        }
                                    }
                                    // Up to two bowlers are listed, only those with at least one
                                    // wicket, as "Name 3 / 25".
                                    for (int i = 0; i < 2 && i < names.Count; ++i)
                                    {
                                        if (inningStatistics[inningNumber].Bowler[names[i]].Wickets > 0)
                                        {
                                            inningStatistics[inningNumber].Commentary.Add(names[i] + " " + inningStatistics[inningNumber].Bowler[names[i]].Wickets + " / " + inningStatistics[inningNumber].Bowler[names[i]].Runs);
                                        }
                                    }

                                    inningStatistics[inningNumber].Commentary.Add("[/event]");
                                }
                                else
                                {
                                    inningStatistics[inningNumber].Notes.Add
                                        ("Close of innings: " + GameObject.TeamManager.Instance.BattingTeam + " - " + inningStatistics[inningNumber].Runs + ((inningStatistics[inningNumber].Wickets < 10) ? " / " + inningStatistics[inningNumber].Wickets : " all out"));
                                }

                                // The scorecard dump happens before inningNumber is advanced, so
                                // it covers the innings just closed. Interval 1 always dumps;
                                // Interval 0 dumps only outside Test mode.
                                if (GameObject.OptionsManager.Instance.Interval == 1 || (GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                    DumpScorecards(false, false);
                                    
                                ++this.inningNumber;

                                if (GameObject.OptionsManager.Instance.Interval == 1 || (GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                {
                                    inningNumberStart = inningNumber;
                                    overStart = 0;
                                    commentaryStart = 0;
                                }

                                // add a new inning
                                if (this.inningNumber < ((IsSuperOver) ? 4 : 2))
                                {
                                    // New innings are allowed up to slot 2 normally and up to slot
                                    // 4 during a super over. The teams swap sides through a
                                    // temporary before the new innings is built.
                                    string tmpTeam = GameObject.TeamManager.Instance.BattingTeam;
                                    GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
                                    GameObject.TeamManager.Instance.BowlingTeam = tmpTeam;

                                    // The new innings gets fresh statistics. Its batting list
                                    // comes from the new batting team's player list, and Start is
                                    // called before the state stack is cleared and NewInning runs.
                                    inningStatistics[inningNumber] = new InningStatistics();
                                    this.inningStatistics[inningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
                                    inningStatistics[inningNumber].Start();

                                    // The stack is cleared before NewInning, so no state left over
                                    // from the closed innings can be popped into the new one.
                                    state.Clear();
                                    NewInning();

                                    // Management options are copied whenever either side is
                                    // managed, so those settings apply to the new innings.
                                    if (GameObject.TeamManager.Instance.IsManagedBatting() || GameObject.TeamManager.Instance.IsManagedBowling())
                                    {
                                        CopyManagementOptions();
                                    }
                                }
                                else
                                {
                                    // The innings limit has been reached, so the match ends here
                                    // and the stack is emptied.
                                    endOfMatch = true;

                                    state.Clear();
                                }
                            }
                            else if (splitCount >= 3)
                            {
                                // splitCount is checked before its increment further down, so 3 or
                                // more means the fourth segment has just closed.
                                endOfMatch = true;
                                state.Clear();
                            }

                            // This repeats the super-over switch for a tie found while
                            // inningNumber is still below 2, which is the state a split match is
                            // in here because its inningNumber was not advanced above.
                            if (endOfMatch && mode == GameMode.T20 && this.inningNumber < 2 && inningStatistics[0].Runs == inningStatistics[1].Runs)
                            {
                                ModalMessage("The game is tied and will go into overtime with the Super Over!", "NOTE!");

                                if (GameObject.OptionsManager.Instance.IsPCPL)
                                {
                                    inningStatistics[inningNumber].Commentary.Add("[event][/event]");
                                    inningStatistics[inningNumber].Commentary.Add("[event]SUPER OVER![/event]");
                                    inningStatistics[inningNumber].Commentary.Add("[event][/event]");
                                }
                                else
                                {
                                    inningStatistics[inningNumber].Commentary.Add("");
                                    inningStatistics[inningNumber].Commentary.Add("SUPER OVER!");
                                    inningStatistics[inningNumber].Commentary.Add("");
                                }

                                IsSuperOver = true;
                                endOfMatch = false;

                                InningStatistics[] inn = new InningStatistics[4];

                                inn[0] = inningStatistics[0];
                                inn[1] = inningStatistics[1];

                                inningStatistics = inn;
                            }

                            // A finished match saves highlights and a final scorecard and gets the
                            // end-of-match state. Otherwise the stack is cleared and an innings
                            // break state is queued.
                            if (endOfMatch)
                            {
                                SaveHighlights();

                                DumpScorecards(true, true);

                                NOPLn("\nEND OF MATCH\n");

                                newState = new GameStateEndOfMatch();
                            }
                            else
                            {
                                state.Clear();

                                newState = new GameStateMatchState("INNINGS BREAK", true, false);
                            }

                            // A split match keeps playing in the same two slots. The quick-sim
                            // markers are reset first, but only while QuickSimEnd is below 10000:
                            // the end marker becomes the last over index of the current slot, and
                            // QuickSim is switched off.
                            if (isSplit)
                            {
                                if (QuickSimEnd < 10000)
                                {
                                    QuickSimEnd = this.InningStatistics[InningNumber].Over.Count - 1;
                                    QuickSimInn = -1;
                                    QuickSim = false;
                                }

                                // inningNumber toggles between 0 and 1 (0 becomes 1, 1 becomes 0),
                                // and the teams swap, so the next segment resumes the other side's
                                // slot.
                                ++splitCount;

                                inningNumber = (inningNumber + 1) % 2;

                                string tmpTeam = GameObject.TeamManager.Instance.BattingTeam;
                                GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
                                GameObject.TeamManager.Instance.BowlingTeam = tmpTeam;

                                // next innings
                                if (splitCount == 1)
                                {
                                    // Fresh statistics are created only after the first segment,
                                    // for slot 1. Later segments carry on with the existing slots,
                                    // adding to their totals. Example: after the second segment,
                                    // inningNumber returns to 0 and slot 0 continues.
                                    inningStatistics[inningNumber] = new InningStatistics();
                                    inningStatistics[inningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
                                    inningStatistics[inningNumber].Start();

                                    NewInning();

                                    if (GameObject.TeamManager.Instance.IsManagedBatting() || GameObject.TeamManager.Instance.IsManagedBowling())
                                    {
                                        CopyManagementOptions();
                                    }
                                }
                                if (endOfMatch)
                                {
                                    // On the end of a split match, inningNumber is set to 2 and
                                    // the teams are restored from slot 1's Team1 and Team2.
                                    // inningNumber 2 then makes isOver true and skips the later
                                    // checks that need it below 2.
                                    inningNumber = 2;

                                    GameObject.TeamManager.Instance.BattingTeam = inningStatistics[1].Team1;
                                    GameObject.TeamManager.Instance.BowlingTeam = inningStatistics[1].Team2;
                                }
                            }
                        }

                        // isOver blocks the beach retirement step once inningNumber reaches 2.
                        bool isOver = (this.InningNumber == 2);

                        // retirements for beach cricket
                        if (this.Mode == GameMode.Beach && !isOver && inningStatistics[inningNumber].OverEnd && !willStartPartnership && this.inningStatistics[inningNumber].Over.Count % 4 == 0)
                        {
                            // In Beach mode, at the end of every fourth over of a running innings,
                            // both batsmen at the crease retire. Example: this happens after overs
                            // 4, 8 and 12. The current partnership is stored and a fresh one is
                            // started before replacements are chosen.
                            string firstRetired = Batsman[0].Name;
                            string secondRetired = Batsman[1].Name;

                            inningStatistics[inningNumber].Batsman[firstRetired].HowOut = "retired";
                            inningStatistics[inningNumber].Batsman[secondRetired].HowOut = "retired";

                            inningStatistics[inningNumber].Partnership.Add(this.inningStatistics[inningNumber].CurrentPartnership);
                            inningStatistics[inningNumber].CurrentPartnership = new PartnershipStatistics();

                            for (int i = 0; i < 2; ++i)
                            {
                                // Each replacement is picked through a batsman chooser driven in a
                                // local loop. The loop updates the chooser, SDL input and OpenGL,
                                // and pumps Windows Forms events until the chooser clears
                                // GameState.Modal.
                                GameState g = new GameStateChooseBatsman(true);
                                g.Parent = this;
                                GameState.Modal = true;
                                while (GameState.Modal)
                                {
                                    g.Update(1.5f, 1.5f);
                                    global::Utility.Input.SDL.Update();
                                    global::Utility.Graphics.OpenGL.Update();

                                    System.Windows.Forms.Application.DoEvents();
                                }
                            }

                            // The new partnership names the two batsmen chosen by the loop above.
                            this.inningStatistics[inningNumber].CurrentPartnership.Batter1 = Batsman[0].Name;
                            this.inningStatistics[inningNumber].CurrentPartnership.Batter2 = Batsman[1].Name;
                        }

                        // When an over ends and the innings goes on, a scorecard is shown. It is
                        // the bowler card when the over count is a multiple of 5 (for example,
                        // after 10 overs) and the batsman card otherwise (for example, after 11).
                        // The bounds check guards the slot after inningNumber may have moved.
                        if (this.inningNumber < this.inningStatistics.Length && this.inningStatistics[inningNumber] != null)
                        {
                            if (this.inningStatistics[inningNumber].OverEnd && !endOfMatch && !willStartPartnership)
                            {
                                if (this.inningStatistics[inningNumber].Over.Count % 5 == 0)
                                {
                                    GameStateBowlerScorecard g = new GameStateBowlerScorecard(false);
                                    g.Parent = this;
                                    g.Show();
                                }
                                else
                                {
                                    GameStateBatsmanScorecard g = new GameStateBatsmanScorecard(false);
                                    g.Parent = this;
                                    g.Show();
                                }
                            }
                        }

                        // The over change is handled only for the first two innings and only when
                        // the innings is not closing. Three cases pick the next state. The
                        // choose-bowler replacement keeps a fall-of-wicket or choose-batsman
                        // request, so the wicket is dealt with before the new over.
                        if (!willStartPartnership && inningNumber < 2)
                        {
                            // if over end and the state is not a fall of wicket
                            if (state.Count > 0 && state.Peek().GetType() != typeof(GameStateChooseBatsman)
                                && state.Peek().GetType() != typeof(GameStateFallOfWicket)
                                && inningStatistics[inningNumber].OverEnd)
                            {
                                // First case: the stack holds a state that is neither a batsman
                                // choice nor a fall of wicket, and the over has ended. OverEnd is
                                // cleared, isFlipped toggles, and a normal request becomes a
                                // bowler choice.
                                if (VERBOSE)
                                    NOPLn("OVEREND!");

                                inningStatistics[inningNumber].OverEnd = false;
                                isFlipped = !isFlipped;

                                if (newState.GetType() != typeof(GameStateFallOfWicket)
                                && newState.GetType() != typeof(GameStateChooseBatsman))
                                {
                                    newState = new GameStateChooseBowler();
                                }
                                else if (GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                                    NOPLn("NEWSTATE: " + newState.GetType());

                                inningStatistics[inningNumber].OverEnd = false;
                            }
                            // if this is the first state and the new state is choose delivery
                            else if (state.Count == 0 && inningStatistics[inningNumber].OverEnd
                                && newState.GetType() == typeof(GameStateChooseDelivery))
                            {
                                // Second case: the stack is empty, the over has ended, and a
                                // delivery is requested. This is typically the first state after a
                                // break. It gets the same bowler-choice replacement and toggle.
                                if (VERBOSE)
                                    NOPLn("OVEREND2!");

                                if (VERBOSE)
                                    NOPLn("OLDSTATE: " + newState.GetType());

                                if (newState.GetType() != typeof(GameStateFallOfWicket)
                                && newState.GetType() != typeof(GameStateChooseBatsman))
                                {
                                    if (VERBOSE)
                                        NOPLn("CHANGED");
                                    newState = new GameStateChooseBowler();
                                }

                                if (VERBOSE)
                                    NOPLn("NEWSTATE: " + newState.GetType());

                                inningStatistics[inningNumber].OverEnd = false;
                                isFlipped = !isFlipped;
                            }
                            // over end and old state is fall of wicket/choose batsman
                            else if (inningStatistics[inningNumber].OverEnd)
                            {
                                // Third case: the over ended while a batsman choice or fall of
                                // wicket is on top of the stack. Only a fall-of-wicket request is
                                // kept; anything else, including a batsman choice, becomes a
                                // bowler choice.
                                if (VERBOSE)
                                    NOPLn("OVEREND3!");

                                inningStatistics[inningNumber].OverEnd = false;
                                if (newState.GetType() != typeof(GameStateFallOfWicket))
                                {
                                    newState = new GameStateChooseBowler();
                                }


                                isFlipped = !isFlipped;
                            }

                        }
                    }
                    // logic for playing a test match
                    // if STUMPS occurs - the day is about to end
                    // it also checks days logic
                    else
                    {
                        bool endOfDay = false;

                        // In the Test branch, team1 means the side that batted first (slot 0's
                        // Team1) and team2 the other side. Each later slot is credited to one of
                        // them by comparing its Team1 name.
                        string innTeam1 = inningStatistics[0].Team1;
                        string innTeam2 = inningStatistics[0].Team2;

                        float team1 = 0f;
                        float team2 = 0f;

                        int battingRuns = 0;
                        int bowlingRuns = 0;

                        // In this first pass, team1 and team2 hold run totals that include the
                        // innings in play. battingRuns and bowlingRuns count the completed innings
                        // of the first and second side, since a slot is counted only when
                        // inningNumber is past it. Example: for order A, B, A with inningNumber 3,
                        // team1 is runs[0]+runs[2], and the counts are 2 and 1.
                        if (this.inningNumber >= 0)
                        {
                            team1 += inningStatistics[0].Runs;

                            if (this.inningNumber > 0)
                                battingRuns += 1;
                        }

                        if (this.inningNumber >= 1)
                        {
                            team2 += inningStatistics[1].Runs;

                            if (this.inningNumber > 1)
                                bowlingRuns += 1;
                        }

                        if (this.inningNumber >= 2)
                        {
                            if (inningStatistics[2].Team1.CompareTo(innTeam1) == 0)
                            {
                                team1 += inningStatistics[2].Runs;

                                if (this.inningNumber > 2)
                                    battingRuns += 1;
                            }
                            else
                            {
                                team2 += inningStatistics[2].Runs;

                                if (this.inningNumber > 2)
                                    bowlingRuns += 1;
                            }
                        }

                        if (this.inningNumber >= 3)
                        {
                            if (inningStatistics[3].Team1.CompareTo(innTeam1) == 0)
                            {
                                team1 += inningStatistics[3].Runs;

                                if (this.inningNumber > 3)
                                    battingRuns += 1;
                            }
                            else
                            {
                                team2 += inningStatistics[3].Runs;

                                if (this.inningNumber > 3)
                                    bowlingRuns += 1;
                            }
                        }

                        // check for an end of match
                        if (this.inningNumber == 3)
                        {
                            // In the fourth innings the match ends when the side batting has
                            // overtaken the other with both completed-innings counts matching the
                            // order of play, or when the fourth innings is all out. Order A, B, A,
                            // B checks team2 > team1 with counts 2 and 1. Follow-on order A, B, B,
                            // A checks team1 > team2 with counts 1 and 2.
                            if (team2 > team1 && battingRuns == 2 && bowlingRuns == 1)
                            {
                                endOfMatch = true;
                            }
                            else if (team1 > team2 && battingRuns == 1 && bowlingRuns == 2)
                            {
                                endOfMatch = true;
                            }
                            else if (this.InningStatistics[3].Wickets == this.Wickets)
                            {
                                endOfMatch = true;
                            }
                        }
                        else if (this.inningNumber == 2)
                        {
                            // Third innings, all out, is an innings result. If the first side
                            // batted again (A, B, A) and still trails, the match is over. If the
                            // second side followed on (A, B, B) and still trails, the match is
                            // over. Example: A 400 against B 150 and 200 all out gives 400 > 350,
                            // so it ends.
                            if (this.InningStatistics[2].Team1.CompareTo(innTeam1) == 0 && this.InningStatistics[2].Wickets == this.Wickets)
                            {
                                if (team2 > team1)
                                {
                                    endOfMatch = true;
                                }
                            }
                            else if (this.InningStatistics[2].Team1.CompareTo(innTeam2) == 0 && this.InningStatistics[2].Wickets == this.Wickets)
                            {
                                if (team1 > team2)
                                {
                                    endOfMatch = true;
                                }
                            }
                        }
                        

                        // last day over
                        if (!endOfMatch)
                        {
                            // Time runs out when the day passes maxDays, or when the final day's
                            // over count reaches 90 plus the overs carried over in leftOver.
                            // Example: 85 overs yesterday leaves leftOver 5, so the last day
                            // allows 95.
                            if (day > this.maxDays || (day == this.maxDays && this.over >= 90 + this.leftOver))
                            {
                                endOfMatch = true;

                                if (VERBOSE)
                                    NOPLn("\nDRAW\n");
                            }
                        }

                        // do logic
                        bool isAllOut = false;
                        bool shouldDeclare = false;

                        if (!endOfMatch)
                        {
                            if (this.inningStatistics[inningNumber].Wickets == this.Wickets)
                            {
                                isAllOut = true;
                            }

                            // The close of play is checked only between deliveries at an over
                            // boundary, and only after 18:00. At exactly 18:00 Minute is 0, so it
                            // waits until 18:01. The clock is then set to 9 * 3600 + 30 * 60 =
                            // 34200, and on or after the last day this also ends the match.
                            if (this.inningStatistics[inningNumber].CurrentOver.ValidBalls == 0 || this.inningStatistics[inningNumber].OverEnd)
                            {
                                if (GameObject.TimeManager.Instance.Hour >= 18 && GameObject.TimeManager.Instance.Minute > 0)
                                {
                                    endOfDay = true;
                                    GameObject.TimeManager.Instance.Time = (60 * 60 * 9) + (60 * 30);

                                    if (day >= this.maxDays)
                                    {
                                        endOfMatch = true;

                                        if (VERBOSE)
                                            NOPLn("\nTIMES UP\n");
                                    }
                                }
                            }

                            // The second pass reuses the variables with new meanings. team1 and
                            // team2 now count innings started by each side, including the current
                            // one, and battingRuns and bowlingRuns hold the run totals of the
                            // first and second side. Example: order A, B, A in progress gives
                            // team1 2 and team2 1.
                            innTeam1 = inningStatistics[0].Team1;
                            innTeam2 = inningStatistics[0].Team2;

                            team1 = 0f;
                            team2 = 0f;

                            battingRuns = 0;
                            bowlingRuns = 0;

                            if (this.inningNumber >= 0)
                                team1 += 1f;

                            if (this.inningNumber >= 1)
                                team2 += 1f;

                            if (this.inningNumber >= 2)
                            {
                                if (inningStatistics[2].Team1.CompareTo(innTeam1) == 0)
                                {
                                    team1 += 1f;
                                }
                                else
                                {
                                    team2 += 1f;
                                }
                            }

                            if (this.inningNumber >= 3)
                            {
                                if (inningStatistics[3].Team1.CompareTo(innTeam1) == 0)
                                {
                                    team1 += 1f;
                                }
                                else
                                {
                                    team2 += 1f;
                                }
                            }

                            if (this.inningNumber >= 0)
                                battingRuns += inningStatistics[0].Runs;

                            if (this.inningNumber >= 1)
                                bowlingRuns += inningStatistics[1].Runs;

                            if (this.inningNumber >= 2)
                            {
                                if (inningStatistics[2].Team1.CompareTo(innTeam1) == 0)
                                {
                                    battingRuns += inningStatistics[2].Runs;
                                }
                                else
                                {
                                    bowlingRuns += inningStatistics[2].Runs;
                                }
                            }

                            if (this.inningNumber >= 3)
                            {
                                if (inningStatistics[3].Team1.CompareTo(innTeam1) == 0)
                                {
                                    battingRuns += inningStatistics[3].Runs;
                                }
                                else
                                {
                                    bowlingRuns += inningStatistics[3].Runs;
                                }
                            }

                            // The last-day window for a declaration opens at over 50 of the
                            // penultimate day, or any time on the final day.
                            bool lastDay = (day == this.maxDays - 1 && over >= 50) || day == maxDays;

                            // remainingOvers adds what is left of today to 90 overs for each
                            // further day. Example: maxDays 5, day 4, over 30 and leftOver 0 give
                            // 90 - 30 + 90 = 150.
                            int remainingOvers = 90 + leftOver - over + ((maxDays - day) * 90);
                            // These are the declaration thresholds: the lead for declaring
                            // outright, the smaller lead for a last-day declaration, and a base
                            // scoring rate. maxDays of 2, 3 and 4 each have their own values; any
                            // other length keeps 400, 250 and 4.0.
                            int minLead = 400;
                            int minChase = 250;
                            float scoringRate = 4.0f;

                            if (this.maxDays == 2)
                            {
                                minLead = 350;
                                minChase = 150;
                                scoringRate = 3.25f;
                            }
                            else if (this.maxDays == 3)
                            {
                                minLead = 400;
                                minChase = 200;
                                scoringRate = 3.5f;
                            }
                            else if (this.maxDays == 4)
                            {
                                minLead = 450;
                                minChase = 250;
                                scoringRate = 3.75f;
                            }

                            // used for the scoring rate when remainingOvers > 0
                            for (int i = 0; i < this.ExpectedInnings; ++i)
                            {
                                // The base rate is raised to the best run rate of any existing
                                // innings, up to ExpectedInnings, and then lifted by 5 percent.
                                // Example: base 3.5 and best innings 4.2 give 4.41.
                                if (i < inningStatistics.Length && inningStatistics[i] != null)
                                    scoringRate = (float)Math.Max(scoringRate, inningStatistics[i].RunRate);
                            }
                            // increase to 5% over top scoring rate
                            scoringRate = scoringRate * 1.05f;

                            // if we have overs remaining, calculate new scoring rate and possibly declare
                            if (remainingOvers > 0)
                            {
                                // new scoring rate
                                float runRate = (float)Math.Abs(bowlingRuns - battingRuns) / remainingOvers;

                                // declare when the lead is large enough for the remaining overs
                                if (team1 == 2f && team2 == 1f)
                                {
                                    // runRate is the lead divided by remainingOvers, the rate the
                                    // other side would need; 300 runs over 150 overs gives 2.0.
                                    // With order A, B, A and A batting, A declares once its lead
                                    // passes minLead. It also declares on the last day once the
                                    // lead passes minChase and runRate is at least the scoring
                                    // rate.
                                    if (this.InningStatistics[InningNumber].Team1.CompareTo(innTeam1) == 0)
                                    {
                                        // This is a verbose debug marker only and does not affect
                                        // the decision.
                                        if (lastDay && battingRuns - bowlingRuns > minChase && VERBOSE)
                                            NOPLn("HERE");

                                        if ((battingRuns - bowlingRuns) > minLead || ((lastDay && battingRuns - bowlingRuns > minChase) && runRate >= scoringRate))
                                        {
                                            shouldDeclare = true;
                                        }
                                    }
                                }
                                else if (team1 == 1f && team2 == 2f)
                                {
                                    // This mirrors the rule above for follow-on order A, B, B,
                                    // where the side batting is not slot 0's team and its lead is
                                    // bowlingRuns minus battingRuns.
                                    if (this.InningStatistics[InningNumber].Team1.CompareTo(innTeam1) != 0)
                                    {
                                        if (lastDay && bowlingRuns - battingRuns > minChase && runRate >= scoringRate && VERBOSE)
                                            NOPLn("HERE");

                                        if ((bowlingRuns - battingRuns) > minLead || ((lastDay && bowlingRuns - battingRuns > minChase) && runRate >= scoringRate))
                                        {
                                            shouldDeclare = true;
                                        }
                                    }
                                }

                                // declare in the first two innings once the innings has run too long
                                if (team1 + team2 < 3f)
                                {
                                    // In the first two innings, a declaration is forced once the
                                    // innings runs past ceil(36 * maxDays) overs. That is 180
                                    // overs for five days and 108 for three.
                                    if (inningStatistics[inningNumber].Over.Count > Math.Ceiling(36f * maxDays))
                                    {
                                        shouldDeclare = true;
                                    }
                                }

                                if (shouldDeclare && VERBOSE)
                                    NOPLn("\nDECLARING\n");
                            }
                        }

                        if (!endOfMatch)
                        {
                            // if all out, check for a follow on on the previous innings
                            if (isAllOut)
                            {
                                // When an innings ends all out, the follow-on test uses run totals
                                // for the side batting first and for the other side, including the
                                // innings just ended.
                                bool isFollowOn = false;

                                string aTeam1 = inningStatistics[0].Team1;

                                int aRuns1 = 0;
                                int aRuns2 = 0;

                                if (this.inningNumber >= 0)
                                {
                                    aRuns1 += inningStatistics[0].Runs;
                                }

                                if (this.inningNumber >= 1)
                                {
                                    aRuns2 += inningStatistics[1].Runs;
                                }

                                if (this.inningNumber >= 2)
                                {
                                    if (inningStatistics[2].Team1.CompareTo(aTeam1) == 0)
                                    {
                                        aRuns1 += inningStatistics[2].Runs;
                                    }
                                    else
                                    {
                                        aRuns2 += inningStatistics[2].Runs;
                                    }
                                }

                                if (this.inningNumber >= 3)
                                {
                                    if (inningStatistics[3].Team1.CompareTo(aTeam1) == 0)
                                    {
                                        aRuns1 += inningStatistics[3].Runs;
                                    }
                                    else
                                    {
                                        aRuns2 += inningStatistics[3].Runs;
                                    }
                                }

                                // The follow-on margin is 100 for two days, 150 for three or four,
                                // and 200 otherwise. Example: in a five-day match A makes 450 and
                                // B is all out for 240; the deficit of 210 is at least 200, so B
                                // follows on.
                                int minFollowOn = 200;

                                if (this.maxDays == 3)
                                    minFollowOn = 150;
                                else if (this.maxDays == 4)
                                    minFollowOn = 150;
                                else if (this.maxDays == 2)
                                    minFollowOn = 100;

                                // The follow-on is only possible when the side just bowled out is
                                // not slot 0's team.
                                if (inningStatistics[inningNumber].Team1.CompareTo(aTeam1) != 0 && (aRuns1 - aRuns2) >= minFollowOn)
                                    isFollowOn = true;

                                // add in commentary for end of the inning
                                if (!isFollowOn)
                                {
                                    // Without a follow-on, the innings closes with the same PCPL
                                    // summary or Notes line as in the limited-overs branch,
                                    // followed by the next innings.
                                    if (GameObject.OptionsManager.Instance.IsPCPL)
                                    {
                                        inningStatistics[inningNumber].Commentary.Add("[event]Close of innings: " + GameObject.TeamManager.Instance.BattingTeam + " - " + inningStatistics[inningNumber].Runs + ((inningStatistics[inningNumber].Wickets < 10) ? " / " + inningStatistics[inningNumber].Wickets : " all out") + "[/event]");
                                        List<string> names = new List<string>();
                                        List<int> scores = new List<int>();
                                        foreach (string n in inningStatistics[inningNumber].Batsman.Keys)
                                        {
                                            names.Add(n);
                                            scores.Add(inningStatistics[inningNumber].Batsman[n].Runs);
                                        }

                                        for (int i = 0; i < names.Count; ++i)
                                        {
                                            for (int j = i + 1; j < names.Count; ++j)
                                            {
                                                if (scores[j] > scores[i] || scores[j] == scores[i] && inningStatistics[inningNumber].Batsman[names[j]].HowOut.Length == 0)
                                                {
                                                    string t = names[j];
                                                    names[j] = names[i];
                                                    names[i] = t;

                                                    int t2 = scores[j];
                                                    scores[j] = scores[i];
                                                    scores[i] = t2;
                                                }
                                            }
                                        }

                                        inningStatistics[inningNumber].Commentary.Add("[event]");
                                        for (int i = 0; i < 2 && i < names.Count; ++i)
                                        {
                                            if (inningStatistics[inningNumber].Batsman[names[i]].Runs > 0)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add(names[i] + " " + inningStatistics[inningNumber].Batsman[names[i]].Runs + ((inningStatistics[inningNumber].Batsman[names[i]].HowOut.Length == 0) ? "*" : "") + " (" + inningStatistics[inningNumber].Batsman[names[i]].Balls + ")");
                                            }
                                        }
                                        names.Clear();
                                        scores.Clear();

                                        foreach (string n in inningStatistics[inningNumber].Bowler.Keys)
                                        {
                                            names.Add(n);
                                            scores.Add(inningStatistics[inningNumber].Bowler[n].Wickets);
                                        }
                                        for (int i = 0; i < names.Count; ++i)
                                        {
                                            for (int j = i + 1; j < names.Count; ++j)
                                            {
                                                if (scores[j] > scores[i] || scores[j] == scores[i] && inningStatistics[inningNumber].Bowler[names[j]].Runs < inningStatistics[inningNumber].Bowler[names[i]].Runs)
                                                {
                                                    string t = names[j];
                                                    names[j] = names[i];
                                                    names[i] = t;

                                                    int t2 = scores[j];
                                                    scores[j] = scores[i];
                                                    scores[i] = t2;
                                                }
                                            }
                                        }
                                        for (int i = 0; i < 2 && i < names.Count; ++i)
                                        {
                                            if (inningStatistics[inningNumber].Bowler[names[i]].Wickets > 0)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add(names[i] + " " + inningStatistics[inningNumber].Bowler[names[i]].Wickets + " / " + inningStatistics[inningNumber].Bowler[names[i]].Runs);
                                            }
                                        }

                                        inningStatistics[inningNumber].Commentary.Add("[/event]");
                                    }
                                    else
                                    {
                                        inningStatistics[inningNumber].Notes.Add
                                            ("Close of innings: " + GameObject.TeamManager.Instance.BattingTeam + " - " + inningStatistics[inningNumber].Runs + ((inningStatistics[inningNumber].Wickets < 10) ? " / " + inningStatistics[inningNumber].Wickets : " all out"));
                                    }

                                    // In this Test branch the Interval 0 part is false, so
                                    // scorecards are dumped here only for Interval 1, before
                                    // inningNumber is advanced.
                                    if (GameObject.OptionsManager.Instance.Interval == 1 || (GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                        DumpScorecards(false, false);

                                    ++this.inningNumber;

                                    if (GameObject.OptionsManager.Instance.Interval == 1 || (GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                    {
                                        inningNumberStart = inningNumber;
                                        overStart = 0;
                                        commentaryStart = 0;
                                    }

                                    // The clock moves on by 120 between innings.
                                    if (this.mode == GameMode.Test)
                                    {
                                        GameObject.TimeManager.Instance.Time += 120f;
                                    }

                                    // swap batting and bowling team
                                    // bowling team bats first
                                    if (this.inningNumber < 4)
                                    {
                                        // Up to four innings are played. The new innings stores
                                        // its batting and bowling team names in Team1 and Team2,
                                        // because every total in this branch identifies sides
                                        // through those names.
                                        string tmpTeam = GameObject.TeamManager.Instance.BattingTeam;
                                        GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
                                        GameObject.TeamManager.Instance.BowlingTeam = tmpTeam;

                                        this.inningStatistics[inningNumber] = new InningStatistics();
                                        this.inningStatistics[inningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
                                        inningStatistics[inningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
                                        inningStatistics[inningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;

                                        if (GameObject.TeamManager.Instance.IsManagedBatting() || GameObject.TeamManager.Instance.IsManagedBowling())
                                        {
                                            CopyManagementOptions();
                                        }

                                        inningStatistics[inningNumber].Start();

                                        // Innings started and run totals are worked out a third
                                        // time, now including the new slot. When both sides have
                                        // started two innings, the fourth innings has begun.
                                        int i_battingRuns = 0;
                                        int i_bowlingRuns = 0;

                                        int i_battingS = 0;
                                        int i_bowlingS = 0;

                                        if (inningNumber >= 0)
                                            i_battingS += 1;

                                        if (inningNumber >= 1)
                                            i_bowlingS += 1;

                                        if (inningNumber >= 2)
                                        {
                                            if (inningStatistics[2].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                            {
                                                i_battingS += 1;
                                            }
                                            else
                                            {
                                                i_bowlingS += 1;
                                            }
                                        }

                                        if (inningNumber >= 3)
                                        {
                                            if (inningStatistics[3].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                            {
                                                i_battingS += 1;
                                            }
                                            else
                                            {
                                                i_bowlingS += 1;
                                            }
                                        }

                                        if (inningNumber >= 0)
                                            i_battingRuns += inningStatistics[0].Runs;

                                        if (inningNumber >= 1)
                                            i_bowlingRuns += inningStatistics[1].Runs;

                                        if (inningNumber >= 2)
                                        {
                                            if (inningStatistics[2].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                            {
                                                i_battingRuns += inningStatistics[2].Runs;
                                            }
                                            else
                                            {
                                                i_bowlingRuns += inningStatistics[2].Runs;
                                            }
                                        }

                                        if (inningNumber >= 3)
                                        {
                                            if (inningStatistics[3].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                            {
                                                i_battingRuns += inningStatistics[3].Runs;
                                            }
                                            else
                                            {
                                                i_bowlingRuns += inningStatistics[3].Runs;
                                            }
                                        }

                                        // in the final innings, append the runs required to win
                                        // check if the last commentary is there
                                        if (i_battingS == 2 && i_bowlingS == 2 && inningStatistics[inningNumber].Commentary.Count > 0)
                                        {
                                            // The target text is added to the last commentary line
                                            // of the new innings and gives the difference between
                                            // the two totals. Example: 500 against 350 reads
                                            // "require 150 runs to win."
                                            if (i_battingRuns > i_bowlingRuns)
                                            {
                                                inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " require " + (i_battingRuns - i_bowlingRuns) + " runs to win.";
                                            }
                                            else
                                            {
                                                inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " require " + (i_bowlingRuns - i_battingRuns) + " runs to win.";
                                            }
                                        }

                                        // The stack is cleared and an innings-break state carrying
                                        // the day number replaces the request, then NewInning sets
                                        // up play.
                                        state.Clear();

                                        newState = new GameStateMatchState("INNINGS BREAK - DAY " + day, true, false);

                                        NewInning();
                                    }
                                    else
                                    {
                                        // inningNumber has reached 4 and no innings is left, so
                                        // the match finishes with the final dump and highlights.
                                        state.Clear();

                                        DumpScorecards(true, true);

                                        SaveHighlights();

                                        newState = new GameStateEndOfMatch();
                                    }
                                }
                                // otherwise still add in state to show that
                                else
                                {
                                    // For a follow-on the stack is cleared and the follow-on state
                                    // is queued without advancing inningNumber here.
                                    state.Clear();
                                    newState = new GameStateFollowOn();
                                }
                            }
                        }


                        // do regular logic
                        // only if we havent just all out and it is oversEND
                        if (!endOfMatch && !isAllOut && !endOfDay && inningNumber < 4)
                        {
                            // Ordinary over-end handling runs only while the match, the innings
                            // and the day all go on.
                            if (GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                                NOPLn("OVEREND: " + inningStatistics[inningNumber].OverEnd);

                            // show scorecards
                            if (this.inningNumber < this.inningStatistics.Length && this.inningStatistics[inningNumber] != null)
                            {
                                // This is the same scorecard choice as in limited overs: the
                                // bowler card every fifth over, otherwise the batsman card.
                                if (this.inningStatistics[inningNumber].OverEnd && !endOfMatch && !willStartPartnership)
                                {
                                    if (this.inningStatistics[inningNumber].Over.Count % 5 == 0)
                                    {
                                        GameStateBowlerScorecard g = new GameStateBowlerScorecard(false);
                                        g.Parent = this;
                                        g.Show();
                                    }
                                    else
                                    {
                                        GameStateBatsmanScorecard g = new GameStateBatsmanScorecard(false);
                                        g.Parent = this;
                                        g.Show();
                                    }
                                }
                            }

                            if (this.inningStatistics[inningNumber].OverEnd)
                            {
                                // The new ball is considered from a ball age of 80. A CPU bowling
                                // side adds up the wickets taken by leg and off spinners against
                                // those taken by everyone else. It takes the new ball when spin
                                // has not taken more. Example: spinners 2 and others 3 means it
                                // takes the ball; spinners 4 and others 3 means it does not.
                                if (this.ballAge >= 80)
                                {
                                    // check to see if the new ball needs taking
                                    if (GameObject.TeamManager.Instance.IsCPUBowling())
                                    {
                                        int spin = 0;
                                        int normal = 0;

                                        foreach (string n in inningStatistics[inningNumber].Bowler.Keys)
                                        {
                                            if (GameObject.PlayerDescriptionManager.Instance.List[n].Type == GameObject.PlayerDescription.BowlerType.LegSpin ||
                                                GameObject.PlayerDescriptionManager.Instance.List[n].Type == GameObject.PlayerDescription.BowlerType.OffSpin)
                                            {
                                                spin += inningStatistics[inningNumber].Bowler[n].Wickets;
                                            }
                                            else
                                            {
                                                normal += inningStatistics[inningNumber].Bowler[n].Wickets;
                                            }
                                        }

                                        if (spin <= normal)
                                        {
                                            TakeNewBall();

                                            // When the dialog is shown, the match resumes with a
                                            // delivery if fewer than 6 valid balls are bowled in
                                            // the current over, or a bowler choice otherwise. The
                                            // return skips the OverEnd reset and discards
                                            // newState.
                                            if (!GameObject.TeamManager.Instance.IsCPUBowling() || (GameObject.TeamManager.Instance.IsManagedBowling() && this.InningStatistics[this.InningNumber].AutoDecisions))
                                            {
                                                GameStateModalDialog d = new GameStateModalDialog("INFO", GameObject.TeamManager.Instance.BowlingTeam + " has taken the new ball.", false);
                                                d.Parent = this;
                                                d.Show();

                                                GameState g = null;

                                                if (this.inningStatistics[inningNumber].CurrentOver.ValidBalls < 6)
                                                {
                                                    g = new GameStateChooseDelivery();
                                                }
                                                else
                                                {
                                                    g = new GameStateChooseBowler();
                                                }
                                                g.Parent = this;
                                                this.State.Push(g);
                                                return;
                                            }
                                        }
                                    }
                                }
                                else if (this.ballAge == 80)
                                {
                                    // check to see if the new ball needs taking
                                    if (!GameObject.TeamManager.Instance.IsCPUBowling() && !shouldDeclare)
                                    {
                                        GameStateModalDialog d = new GameStateModalDialog("INFO", "The new ball is available.", false);
                                        d.Parent = this;
                                        d.Show();
                                    }
                                }

                                // The over is closed here and isFlipped toggles before the break
                                // check.
                                inningStatistics[inningNumber].OverEnd = false;
                                isFlipped = !isFlipped;

                                // inningBreak equal to lastInningBreak means that break has
                                // already been taken, so play moves to a normal new over.
                                // lastInningBreak is stored after a break is taken, so each break
                                // happens once. inningBreak goes back to 0 at stumps, so the next
                                // day's lunch (1) differs from the last break taken and runs
                                // again.
                                if (inningBreak < 1 || inningBreak == lastInningBreak)
                                {
                                    if (newState.GetType() != typeof(GameStateFallOfWicket)
                                    && newState.GetType() != typeof(GameStateChooseBatsman))
                                    {

                                        newState = new GameStateChooseBowler();
                                    }
                                    else if (GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                                        NOPLn("NEWSTATE: " + newState.GetType());
                                }
                                else
                                {
                                    switch (this.inningBreak)
                                    {
                                        case 1:
                                            if (GameObject.OptionsManager.Instance.IsPCPL)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("[event]Umpires call time. That's lunch.[/event]");
                                            }
                                            else
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's lunch.");
                                            }

                                            inningStatistics[inningNumber].Notes.Add("At lunch: " + inningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " in " + inningStatistics[inningNumber].Summary(-1) + " overs");

                                            // The lunch break runs in a local loop until it
                                            // reports Done, processing input and visuals and
                                            // pumping SDL, OpenGL and Windows Forms events each
                                            // pass.
                                            newState = new GameStateInningBreak("LUNCH BREAK", 30);
                                            newState.Parent = this;
                                            while (!newState.Done)
                                            {
                                                newState.ProcessInput(1f);
                                                newState.ProcessVisual(1f, 1f);
                                                global::Utility.Graphics.OpenGL.Update();
                                                global::Utility.Input.SDL.Update();
                                                System.Windows.Forms.Application.DoEvents();
                                            }

                                            // With Interval 0, the scorecard is dumped at lunch.
                                            // The start markers then move to the current over and
                                            // commentary counts, so the next dump begins after
                                            // lunch.
                                            if (GameObject.OptionsManager.Instance.Interval == 0)
                                            {
                                                DumpScorecards(false, false);
                                                inningNumberStart = inningNumber;
                                                overStart = inningStatistics[inningNumber].Over.Count;
                                                commentaryStart = inningStatistics[inningNumber].Commentary.Count;
                                            }

                                            // override state for the over end
                                            newState = new GameStateChooseBowler();
                                            break;
                                        case 2:
                                            if (GameObject.OptionsManager.Instance.IsPCPL)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("[event]Umpires call time. That's tea.[/event]");
                                            }
                                            else
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's tea.");
                                            }

                                            inningStatistics[inningNumber].Notes.Add("At tea: " + inningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " in " + inningStatistics[inningNumber].Summary(-1) + " overs");

                                            // Tea works like lunch: commentary and a note first,
                                            // then a blocking loop, an optional dump, and a bowler
                                            // choice for the new over.
                                            newState = new GameStateInningBreak("TEA BREAK", 15);
                                            newState.Parent = this;
                                            while (!newState.Done)
                                            {
                                                newState.ProcessInput(1f);
                                                newState.ProcessVisual(1f, 1f);
                                                global::Utility.Graphics.OpenGL.Update();
                                                global::Utility.Input.SDL.Update();
                                                System.Windows.Forms.Application.DoEvents();
                                            }

                                            if (GameObject.OptionsManager.Instance.Interval == 0)
                                            {
                                                DumpScorecards(false, false);
                                                inningNumberStart = inningNumber;
                                                overStart = inningStatistics[inningNumber].Over.Count;
                                                commentaryStart = inningStatistics[inningNumber].Commentary.Count;
                                            }

                                            // override state for the over end
                                            newState = new GameStateChooseBowler();
                                            break;
                                        case 3:
                                            // Break 3 only starts a new over with a bowler choice,
                                            // without commentary or a pause.
                                            newState = new GameStateChooseBowler();
                                            break;
                                    }

                                    lastInningBreak = inningBreak;
                                }

                                inningStatistics[inningNumber].OverEnd = false;
                            }
                                // first inning and end of over - add in over end states!
                                // skips over the rain delays, game states and fall of wickets
                            else if (state.Count == 0 && inningStatistics[inningNumber].OverEnd && newState.GetType() == typeof(GameStateChooseDelivery))
                            {
                                if (this.ballAge >= 80)
                                {
                                    // check to see if the new ball needs taking
                                    if (GameObject.TeamManager.Instance.IsCPUBowling())
                                    {
                                        int spin = 0;
                                        int normal = 0;

                                        foreach (string n in inningStatistics[inningNumber].Bowler.Keys)
                                        {
                                            if (GameObject.PlayerDescriptionManager.Instance.List[n].Type == GameObject.PlayerDescription.BowlerType.LegSpin ||
                                                GameObject.PlayerDescriptionManager.Instance.List[n].Type == GameObject.PlayerDescription.BowlerType.OffSpin)
                                            {
                                                spin += inningStatistics[inningNumber].Bowler[n].Wickets;
                                            }
                                            else
                                            {
                                                normal += inningStatistics[inningNumber].Bowler[n].Wickets;
                                            }
                                        }

                                        if (spin <= normal)
                                        {
                                            TakeNewBall();

                                            if (!GameObject.TeamManager.Instance.IsCPUBowling() && !shouldDeclare)
                                            {
                                                GameStateModalDialog d = new GameStateModalDialog("INFO", GameObject.TeamManager.Instance.BowlingTeam + "has taken the new ball.", false);
                                                d.Parent = this;
                                                d.Show();

                                                GameState g = null;

                                                if (this.inningStatistics[inningNumber].CurrentOver.ValidBalls < 6)
                                                {
                                                    g = new GameStateChooseDelivery();
                                                }
                                                else
                                                {
                                                    g = new GameStateChooseBowler();
                                                }
                                                g.Parent = this;
                                                this.State.Push(g);
                                                return;
                                            }
                                        }
                                    }
                                }
                                else if (this.ballAge == 80)
                                {
                                    // check to see if the new ball needs taking
                                    if (!GameObject.TeamManager.Instance.IsCPUBowling() && !shouldDeclare)
                                    {
                                        if (GameObject.OptionsManager.Instance.IsPCPL)
                                        {
                                            inningStatistics[inningNumber].Commentary.Add("[event]The new ball is now available.[/event]");
                                        }
                                        else
                                        {
                                            inningStatistics[inningNumber].Commentary.Add("-- The new ball is now available.");
                                        }

                                        GameStateModalDialog d = new GameStateModalDialog("INFO", "The new ball is available.", false);
                                        d.Parent = this;
                                        d.Show();

                                        return;
                                    }
                                }

                                if (inningBreak < 1 || inningBreak == lastInningBreak)
                                {
                                    if (newState.GetType() != typeof(GameStateFallOfWicket)
                                    && newState.GetType() != typeof(GameStateChooseBatsman))
                                    {
                                        newState = new GameStateChooseBowler();
                                    }
                                    else if (GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
                                    {
                                        NOPLn("NEWSTATE: " + newState.GetType());
                                    }
                                }
                                else
                                {
                                    switch (this.inningBreak)
                                    {
                                        case 1:
                                            if (GameObject.OptionsManager.Instance.IsPCPL)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's lunch.");
                                            }
                                            else
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's lunch.");
                                            }

                                            inningStatistics[inningNumber].Notes.Add("At lunch: " + inningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " in " + inningStatistics[inningNumber].Summary(-1) + " overs");

                                            newState = new GameStateInningBreak("LUNCH BREAK", 30);
                                            newState.Parent = this;
                                            while (!newState.Done)
                                            {
                                                newState.ProcessInput(1f);
                                                newState.ProcessVisual(1f, 1f);
                                                global::Utility.Graphics.OpenGL.Update();
                                                global::Utility.Input.SDL.Update();
                                                System.Windows.Forms.Application.DoEvents();
                                            }

                                            if (GameObject.OptionsManager.Instance.Interval == 0)
                                            {
                                                DumpScorecards(false, false);
                                                inningNumberStart = inningNumber;
                                                overStart = inningStatistics[inningNumber].Over.Count;
                                                commentaryStart = inningStatistics[inningNumber].Commentary.Count;
                                            }

                                            // override state for the over end
                                            newState = new GameStateChooseBowler();
                                            break;
                                        case 2:
                                            if (GameObject.OptionsManager.Instance.IsPCPL)
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("[event]Umpires call time. That's tea.[/event]");
                                            }
                                            else
                                            {
                                                inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's tea.");
                                            }

                                            inningStatistics[inningNumber].Notes.Add("At tea: " + inningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " in " + inningStatistics[inningNumber].Summary(-1) + " overs");

                                            newState = new GameStateInningBreak("TEA BREAK", 15);
                                            newState.Parent = this;
                                            while (!newState.Done)
                                            {
                                                newState.ProcessInput(1f);
                                                newState.ProcessVisual(1f, 1f);
                                                global::Utility.Graphics.OpenGL.Update();
                                                global::Utility.Input.SDL.Update();
                                                System.Windows.Forms.Application.DoEvents();
                                            }

                                            if (GameObject.OptionsManager.Instance.Interval == 0)
                                            {
                                                DumpScorecards(false, false);
                                                inningNumberStart = inningNumber;
                                                overStart = inningStatistics[inningNumber].Over.Count;
                                                commentaryStart = inningStatistics[inningNumber].Commentary.Count;
                                            }

                                            // override state for the over end
                                            newState = new GameStateChooseBowler();
                                            break;
                                        case 3:
                                            newState = new GameStateChooseBowler();
                                            break;
                                    }

                                    lastInningBreak = inningBreak;
                                }

                                inningStatistics[inningNumber].OverEnd = false;
                                isFlipped = !isFlipped;
                            }
                        }

                        // A pending declaration is carried out unless the match is ending or the
                        // side is all out. Declare takes over, and the return means newState is
                        // not pushed.
                        if (newState == null || newState.GetType() != typeof(GameStateEndOfMatch))
                        {
                            if (shouldDeclare && !isAllOut && !endOfMatch)
                            {
                                Declare();
                                return;
                            }
                        }

                        // add in stumps at the end of the day
                        if (!endOfMatch)
                        {
                            if (endOfDay)
                            {
                                if (newState != null)
                                {
                                    newState.Parent = this;
                                    state.Push(newState);
                                }

                                // At close of play the request becomes a stumps state labelled
                                // with the day. The commentary closing block is wrapped in [event]
                                // tags when IsPCPL is set.
                                newState = new GameStateMatchState("STUMPS - DAY " + day, false, false);
                                if (GameObject.OptionsManager.Instance.IsPCPL)
                                {
                                    inningStatistics[inningNumber].Commentary.Add("[event]");
                                }

                                inningStatistics[inningNumber].Commentary.Add("");

                                inningStatistics[inningNumber].Commentary.Add("That is the end of the day's play. " + inningStatistics[inningNumber].Team1 + " end the day on " + inningStatistics[inningNumber].Runs + ((inningStatistics[inningNumber].Wickets < 10) ? " / " + inningStatistics[inningNumber].Wickets : " all out") + ". ");

                                // The totals are worked out a fourth time for the stumps summary:
                                // innings started by each side and their run totals.
                                battingRuns = 0;
                                bowlingRuns = 0;

                                int battingS = 0;
                                int bowlingS = 0;

                                if (this.inningNumber >= 0)
                                    battingS += 1;

                                if (this.inningNumber >= 1)
                                    bowlingS += 1;

                                if (this.inningNumber >= 2)
                                {
                                    if (inningStatistics[2].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                    {
                                        battingS += 1;
                                    }
                                    else
                                    {
                                        bowlingS += 1;
                                    }
                                }

                                if (this.inningNumber >= 3)
                                {
                                    if (inningStatistics[3].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                    {
                                        battingS += 1;
                                    }
                                    else
                                    {
                                        bowlingS += 1;
                                    }
                                }

                                if (this.inningNumber >= 0)
                                    battingRuns += inningStatistics[0].Runs;

                                if (this.inningNumber >= 1)
                                    bowlingRuns += inningStatistics[1].Runs;

                                if (this.inningNumber >= 2)
                                {
                                    if (inningStatistics[2].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                    {
                                        battingRuns += inningStatistics[2].Runs;
                                    }
                                    else
                                    {
                                        bowlingRuns += inningStatistics[2].Runs;
                                    }
                                }

                                if (this.inningNumber >= 3)
                                {
                                    if (inningStatistics[3].Team1.CompareTo(inningStatistics[0].Team1) == 0)
                                    {
                                        battingRuns += inningStatistics[3].Runs;
                                    }
                                    else
                                    {
                                        bowlingRuns += inningStatistics[3].Runs;
                                    }
                                }




                                // In the fourth innings the summary gives runs required and
                                // wickets in hand, where wickets in hand is 10 minus wickets down.
                                // Example: 7 down gives 3 wickets in hand.
                                if (battingS == 2 && bowlingS == 2 && inningStatistics[inningNumber].Commentary.Count > 0)
                                {
                                    if (battingRuns > bowlingRuns)
                                    {
                                        inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " require " + (battingRuns - bowlingRuns) + " runs to win with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                    }
                                    else
                                    {
                                        inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " require " + (bowlingRuns - battingRuns) + " runs to win with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                    }
                                }
                                else if (inningStatistics[inningNumber].Commentary.Count > 0)
                                {
                                    // In other innings the side batting is said to lead or trail,
                                    // depending on which side is ahead and on whether the first
                                    // side has started its second innings. Example: in the second
                                    // innings, with A ahead, the batting side B is reported as
                                    // trailing by the difference.
                                    if (battingRuns > bowlingRuns)
                                    {
                                        if (battingS == 2)
                                            inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " lead by " + (battingRuns - bowlingRuns) + " runs with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                        else
                                            inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " trail by " + (battingRuns - bowlingRuns) + " runs with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                    }
                                    else
                                    {
                                        if (battingS == 2)
                                            inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " trail by " + (bowlingRuns - battingRuns) + " runs with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                        else
                                            inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] += inningStatistics[inningNumber].Team1 + " lead by " + (bowlingRuns - battingRuns) + " runs with " + (10 - inningStatistics[inningNumber].Wickets) + " wickets in hand.";
                                    }
                                }

                                // The sign-off is appended to the last commentary line, or added
                                // as its own line if the innings has no commentary yet.
                                if (inningStatistics[inningNumber].Commentary.Count > 0)
                                {
                                    inningStatistics[inningNumber].Commentary[inningStatistics[inningNumber].Commentary.Count - 1] +=  " Join us tomorrow for further coverage of this match.";
                                }
                                else
                                {
                                    inningStatistics[inningNumber].Commentary.Add(" Join us tomorrow for further coverage of this match.");
                                }

                                if (GameObject.OptionsManager.Instance.IsPCPL)
                                {
                                    inningStatistics[inningNumber].Commentary.Add("[/event]");
                                }

                                inningStatistics[inningNumber].Notes.Add("At stumps: " + inningStatistics[inningNumber].Runs + " / " + inningStatistics[inningNumber].Wickets + " in " + inningStatistics[inningNumber].Summary(-1) + " overs");

                                if (VERBOSE)
                                    NOPLn("\nTIME: " + this.lastSimTime + " : " + GameObject.TimeManager.Instance.Time);

                                if (VERBOSE)
                                    NOPLn("DAY: " + this.day + " OVER: " + this.over + "\n");

                                // With quickSim on, lastSimTime records the clock at stumps.
                                if (quickSim)
                                    lastSimTime = GameObject.TimeManager.Instance.Time;

                                // dayOvers keeps today's over count before over restarts at 1. It
                                // is needed below to carry missed overs forward.
                                int dayOvers = over;

                                over = 1;

                                // With Interval 2 or 0, scorecards are dumped at stumps and the
                                // start markers move to the current innings and over. The
                                // commentary marker is set after the close-of-day line is added
                                // below.
                                if (GameObject.OptionsManager.Instance.Interval == 2 || (GameObject.OptionsManager.Instance.Interval == 0))
                                    DumpScorecards(true, false);

                                // day and dayStart advance together. Everything below uses the new
                                // day number.
                                ++day;
                                ++dayStart;

                                if (GameObject.OptionsManager.Instance.Interval == 2 || (GameObject.OptionsManager.Instance.Interval == 0))
                                {
                                    inningNumberStart = inningNumber;
                                    overStart = inningStatistics[inningNumber].Over.Count;
                                }

                                // Swing and seam are scaled once per night: down by 2.5 percent
                                // when the new day is 1 or 2, and up by 2.5 percent when it is 3
                                // or 4. Example: a swing of 1.0 becomes 0.975 and then 0.950625
                                // over two nights.
                                if (this.day == 1 || this.day == 2)
                                {
                                    GameObject.Pitch.Instance.Description.Swing *= 0.975f;
                                    GameObject.Pitch.Instance.Description.Seam *= 0.975f;
                                }
                                else if (this.day == 3 || this.day == 4)
                                {
                                    GameObject.Pitch.Instance.Description.Swing *= 1.025f;
                                    GameObject.Pitch.Instance.Description.Seam *= 1.025f;
                                }

                                // The ordinal comes from the day value after the increment above.
                                // When day has just become 2, the text reads "2nd".
                                string dayOrdinal = "";

                                // Day numbers outside 1 to 5 leave dayOrdinal empty.
                                switch (day)
                                {
                                    case 1:
                                        dayOrdinal = "1st";
                                        break;
                                    case 2:
                                        dayOrdinal = "2nd";
                                        break;
                                    case 3:
                                        dayOrdinal = "3rd";
                                        break;
                                    case 4:
                                        dayOrdinal = "4th";
                                        break;
                                    case 5:
                                        dayOrdinal = "5th";
                                        break;
                                }

                                if (GameObject.OptionsManager.Instance.IsPCPL)
                                {
                                    inningStatistics[inningNumber].Commentary.Add("[event]Umpires call time. That's the end of the " + dayOrdinal + " days play.[/event]");
                                }
                                else
                                {
                                    inningStatistics[inningNumber].Commentary.Add("-- Umpires call time. That's the end of the " + dayOrdinal + " days play.");
                                }

                                if (GameObject.OptionsManager.Instance.Interval == 2 || (GameObject.OptionsManager.Instance.Interval == 0))
                                    commentaryStart = inningStatistics[inningNumber].Commentary.Count;

                                if (!endOfMatch)
                                {
                                    // do day generation here
                                    if (GameObject.OptionsManager.Instance.QuickSimulation == false && this.mode == GameMode.Test)
                                    {
                                        // Weather is regenerated for the next day unless quick
                                        // simulation is switched on in the options. The clouds are
                                        // rebuilt only when no simulation mode is active.
                                        GameObject.Pitch.Instance.Description.GenerateWeather(GameObject.Pitch.Instance.Description);

                                        if (this.quickSim == false && this.SimulateUntilGame == false && this.SimulateFromStart == false)
                                        {
                                            // Cloud thickness is max(0, 30 - temperature) / 20 +
                                            // humidity / 100, and the lighting value is max(0, 25
                                            // - temperature) / 25 + humidity / 100. Example: at 20
                                            // degrees and 60 humidity these give 1.1 and 0.8. Both
                                            // texture sizes passed to the clouds are 2^8 = 256.
                                            float cloudThickness = 0f + (Math.Max(0, 30f - GameObject.Pitch.Instance.Description.Temperature) / 20f + GameObject.Pitch.Instance.Description.Humidity / 100f) * 1f;
                                            float lightingPropensity = 0f + (Math.Max(0, 25f - GameObject.Pitch.Instance.Description.Temperature) / 25f + GameObject.Pitch.Instance.Description.Humidity / 100f) * 1f;

                                            clouds = new GameObject.Clouds(50000, (int)Math.Pow(2, 8), (int)Math.Pow(2, 8), cloudThickness, lightingPropensity, false);
                                        }
                                    }

                                    // The next day starts at 10:30 with no break taken yet.
                                    inningBreak = 0;
                                    GameObject.TimeManager.Instance.SetTime(10, 30, 0);


                                    // For each of today's scheduled overs (90 plus leftOver) that
                                    // was not bowled, the start time moves back by 60 * 4. Those
                                    // overs are also added to the next day's quota. Example: 85 of
                                    // 90 bowled moves the clock back 1200 and sets leftOver to 5.
                                    if (dayOvers < 90 + leftOver)
                                    {
                                        GameObject.TimeManager.Instance.Time -= (60 * 4) * ((90 + leftOver) - dayOvers);
                                    }

                                    leftOver = Math.Max(0, 90 + leftOver - dayOvers);
                                }

                                // The stack is emptied overnight, so play resumes only from the
                                // stumps state pushed at the end.
                                state.Clear();

                                // The two batsmen at the crease lose settledness overnight, but
                                // only if they already have entries in the innings statistics.
                                if (this.InningStatistics[this.InningNumber].Batsman.ContainsKey(this.Batsman[0].Name))
                                {
                                    this.InningStatistics[this.InningNumber].Batsman[this.Batsman[0].Name].ReduceSettledness(0.5f);
                                }
                                if (this.InningStatistics[this.InningNumber].Batsman.ContainsKey(this.Batsman[1].Name))
                                {
                                    this.InningStatistics[this.InningNumber].Batsman[this.Batsman[1].Name].ReduceSettledness(0.5f);
                                }

                                // Every player on both sides returns to full stamina, so the next
                                // innings-close fatigue adds nothing until stamina falls again.
                                for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players.Count; ++i)
                                {
                                    GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players[i]].Stamina = 10.0f;
                                }

                                for (int i = 0; i < GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players.Count; ++i)
                                {
                                    GameObject.PlayerDescriptionManager.Instance.List[GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BowlingTeam].Players[i]].Stamina = 10.0f;
                                }
                            }
                        }

                        // The end of a Test clears the stack, writes the final scorecards and
                        // highlights, and queues the end-of-match state.
                        if (endOfMatch)
                        {
                            state.Clear();

                            DumpScorecards(true, true);

                            SaveHighlights();

                            newState = new GameStateEndOfMatch();
                        }
                    }
                }
            }

            // The parent is set after the push. Any state reaching this point is the one chosen by
            // the rules above, or the original request when they were skipped.
            state.Push(newState);
            newState.Parent = this;

            // The field reset is decided by the state's State value rather than its type. It puts
            // field, bowler, ball, keeper, stumps, umpires and camera back for a new delivery, and
            // resets the batsman only in practice modes.
            if (newState.State == GameState.GameStateEnum.Bowl_ChooseDelivery)
            {
                this.ResetField();
                this.ResetBowler();
                this.ResetBall();
                this.ResetKeeper();
                this.ResetStumps();
                this.ResetUmpires();
                this.ResetCamera();

                if (this.isPracticing != PracticeMode.None)
                {
                    this.ResetBatsman();
                }
            }
        }
    }
}
