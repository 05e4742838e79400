/*
 * Chooses the bowler for the next over, either automatically or from a clickable list, and then
 * moves on to GameStateChooseDelivery. ProcessInput does the work. Its first call only syncs
 * player modes and the innings-break counter. Later calls may first divert to batsman selection,
 * then either score every eligible bowler with mode-dependent rules or commit the row the user
 * clicked. ProcessVisual draws that list each frame and sets idx and player to the row under the
 * mouse, which a later left click in ProcessInput commits. CanSelect and its recursive helper,
 * like both methods, read and write the shared innings statistics on parent.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    /// <summary>
    /// Pushed onto parent.State. It leaves by pushing GameStateChooseDelivery or
    /// GameStateChooseBatsman, and on some paths it calls parent.RemoveState first.
    /// </summary>
    public class GameStateChooseBowler : GameState
    {
        /// <summary>
        /// The state's kind, as State reports it.
        /// </summary>
        private GameStateEnum type
        {
            get { return s; }
            set { s = value; }
        }

        /// <summary>
        /// Translucent fill behind the hover box that ProcessVisual draws with the hovered bowler's
        /// figures for this innings.
        /// </summary>
        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 0.5f);
        protected static Colour hilight = new Colour(0.73f, 0.69f, 0.00f, 0.75f);

        /// <summary>
        /// Position of the chosen bowler in the bowling team's Players list, or -1 for none.
        /// ProcessVisual resets it every frame and sets it only for a selectable row under the
        /// mouse. The automatic branch of ProcessInput sets it from its scoring loop.
        /// </summary>
        int idx;
        /// <summary>
        /// Name of the selectable row under the mouse, saved by ProcessVisual together with idx.
        /// The left-click branch of ProcessInput installs this name as the bowler, and the hover
        /// box reads its figures.
        /// </summary>
        string player;
        
        /// <summary>
        /// Set once the automatic pick has been made. From then on ProcessInput only waits, timed
        /// from start, before it pushes the delivery state.
        /// </summary>
        bool done;
        /// <summary>
        /// SDL tick count in milliseconds taken when done was set. The wait after an automatic pick
        /// ends 2000 ms later, or sooner on a key or a click.
        /// </summary>
        long start;
        
        protected MenuOption option;
        protected MenuOption option2;
        protected MenuOption option3;
        protected MenuOption option4;
        protected MenuOption option5;
        protected MenuOption option6;
        protected MenuList list;
        protected MenuList list2;
        
        bool batsmanSelected;
        bool bowlerSelected;
        
        /// <summary>
        /// When true, ProcessVisual shows a message naming parent.HostName and the match behind it
        /// instead of the list. ProcessInput clears it after the start-of-innings batsman check.
        /// </summary>
        bool waitingForBatsman;
        /// <summary>
        /// When true, ProcessVisual shows the same kind of waiting message, worded for a bowler,
        /// instead of the list.
        /// </summary>
        bool waitingForBowler;

        bool sameScreen = false;

        /// <summary>
        /// Counts left clicks when the batting team has more than 11 players. At 0 the bowler list
        /// is shown. The first click (stage 1) applies the bowler and switches the header to
        /// leaving a player out. A later click (2 or more) removes the clicked player and moves on.
        /// Otherwise it stays 0.
        /// </summary>
        int stage = 0;

        /// <summary>
        /// Half-transparent black drawn over the whole screen behind the waiting messages.
        /// </summary>
        Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.5f);
        /// <summary>
        /// Fill for the waiting-message box and for the large panel behind the list.
        /// </summary>
        Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
        Colour select = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

        /// <summary>
        /// True until the first ProcessInput call. That call only does setup and returns, so
        /// selection starts on the second call.
        /// </summary>
        bool firstRun2 = true;

        /// <summary>
        /// Makes ProcessVisual start a fade-in on the first frame that draws the full list. It
        /// stays false after that.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Time the hovered row last changed. The figures box appears once the same row has been
        /// hovered for more than 500 ms.
        /// </summary>
        DateTime hoverStart = DateTime.Now;

        /// <summary>
        /// Row index hovered on the previous frame, -1 for none. ProcessVisual compares it with the
        /// current row to restart the hover timer.
        /// </summary>
        int lastIdx = -1;

        DateTime lastCheck = DateTime.Now;
        
        /// <summary>
        /// Starts with no bowler chosen and Play switched off, and marks both first-run flags so
        /// the setup pass runs on the first frame.
        /// </summary>
        public GameStateChooseBowler()
        {
            this.type = GameStateEnum.Bowl_ChooseBowler;
            
            idx = -1;
            
            OptionsManager.Instance.Play = false;
            
            firstRun = true;
            
            firstRun2 = true;
            
            if (GameInstance.VERBOSE)
            {
                GameInstance.NOPLn("\nHERE\n");
            }
            
            // Spins SDL.Update until the button that opened this state is released, so that click
            // is not taken as a pick in the list on the first frame.
            while (SDL.MouseClicked)
            {
                SDL.Update();
            }
            
            SDL.ResetMouse();
        }
        
        /// <summary>
        /// Depth-first search for one way to bowl all remaining overs. Each step gives the next
        /// over to a player who did not bowl the one before (curIdx != lastIdx), has OriginalSkill
        /// above 0, and whose overs so far plus tentative overs in used stay below maxOvers. count
        /// and finalCount both hold how many overs are assigned so far and are passed by value.
        /// valid is shared by ref and ends the whole search at the first full assignment.
        /// </summary>
        void RecurseSelect(int oversLeft,
                           int maxOvers,
                           int count,
                           int lastIdx,
                           int[] used,
                           int finalCount,
                           ref bool valid)
        {
            // Once any branch has succeeded, nothing further is tried at any depth.
            if (valid)
            {
                return;
            }
    
            // When every remaining over is already covered, the loop is skipped and only the final
            // check below runs. Example: oversLeft 1 with count 1 sets valid straight away.
            if (count < oversLeft)
            {
                // Only the first parent.Expected players of the bowling team are tried, and used
                // is indexed by those same positions.
                for (int j = 0; j < parent.Expected; j++)
                {
                    int curIdx = j;
                    
                    string player = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[curIdx];
                    
                    // Overs this player has already bowled this innings. A player with no Bowler
                    // entry counts as 0.
                    int s = parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(player) ? parent.InningStatistics[parent.InningNumber].Bowler[player].Over.Count : 0;
                    
                    // Example with oversLeft 2, maxOvers 10 and lastIdx 3. j = 0 passes, so count
                    // and finalCount become 2. The nested call skips its loop and sets valid, and
                    // the break below then ends this level.
                    if (!valid && curIdx != lastIdx &&
                        PlayerDescriptionManager.Instance.List[player].OriginalSkill > 0 &&
                        s + used[curIdx] < maxOvers)
                    {
                        used[curIdx]++;
                        count++;
                        finalCount++;
                        
                        // Recursion goes at most oversLeft - count levels deep, one level per
                        // remaining over, and each level loops over parent.Expected players.
                        RecurseSelect(oversLeft, maxOvers, count, curIdx, used, finalCount, ref valid);
                        
                        // The tentative over is undone whether or not the branch succeeded, so the
                        // caller's used array comes back unchanged.
                        used[curIdx]--;
                        
                        // finalCount at this level only reaches oversLeft if this step filled the
                        // last over. Otherwise both counters are rolled back before the next j. A
                        // success deeper down has already set valid, so the remaining j fail the
                        // test above.
                        if (finalCount >= oversLeft)
                        {
                            valid = true;
                            break;
                        }
                        else
                        {
                            count--;
                            finalCount--;
                        }
                    }
                }
            }
            
            // Also covers the call where the loop was skipped because the count was already
            // complete.
            if (finalCount >= oversLeft)
            {
                valid = true;
            }
        }
        
        /// <summary>
        /// Decides whether the player at position idx may bowl the next over in limited-overs
        /// games. The player must not have bowled the last over, must have OriginalSkill of at
        /// least 1, and must be below the per-bowler cap. RecurseSelect must also find a way to
        /// fill every remaining over without a bowler going twice in a row or past the cap. In Test
        /// mode every index is accepted. As a side effect it refreshes the prevBowler cached on the
        /// innings statistics.
        /// </summary>
        bool CanSelect(int idx)
        {
            if (parent.Mode == GameInstance.GameMode.Test)
            {
                return true;
            }
            
            int lastIdx = -1;
            string prevBowler = "";
            
            // The last over's bowler is the text before " to " in the first non-empty Intro of
            // that over. The outer loop breaks after one pass, so only the most recent over is
            // read. With no overs, prevBowler stays empty and matches no player.
            if (parent.InningStatistics[parent.InningNumber].Over.Count > 0)
            {
                for (int i = parent.InningStatistics[parent.InningNumber].Over.Count - 1; i >= 0; i--)
                {
                    for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                    {
                        if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to ") == -1) // This implies the ball is empty...
                            {
                                break;
                            }
                            
                            // Remove cuts the Intro at the first " to ", leaving the bowler's
                            // name.
                            prevBowler = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));

                            parent.InningStatistics[parent.InningNumber].prevBowler = prevBowler;
                            
                            break;
                        }
                    }
                    
                    break;
                }
            }
            
            // Maps the name back to a team position. lastIdx stays -1 when the previous bowler is
            // not among the first parent.Expected players, and then no index is refused on that
            // ground.
            for (int j = 0; j < parent.Expected; j++)
            {
                if (TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j].CompareTo(prevBowler) == 0)
                {
                    lastIdx = j;
                    
                    break;
                }
            }
            
            if (lastIdx == idx)
            {
                return false;
            }
            
            // The candidate is refused when their OriginalSkill is below 1.
            if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[idx]].OriginalSkill < 1)
            {
                return false;
            }
           
            // The candidate now counts as the one who just bowled, so RecurseSelect will not give
            // them the next over as well.
            lastIdx = idx;
            
            // Example: a 50-over innings with 12 overs bowled leaves 38 to cover, the candidate's
            // over included.
            int oversLeft = parent.MaximumOvers - parent.InningStatistics[parent.InningNumber].Over.Count;
            // Cap per bowler is a fifth of the overs, or a quarter in Beach mode, using integer
            // division. Example: 50 overs gives 10 and 20 overs gives 4.
            int maxOvers = parent.MaximumOvers / (parent.Mode == GameInstance.GameMode.Beach ? 4 : 5);
            
            if (!String.IsNullOrEmpty(parent.DomesticLeague) && parent.DomesticLeague == "Australia ODI")
            {
                // Example: 50 overs gives floor(12.5) = 12. The minimum of 1 keeps a very short
                // game from having a cap of 0.
                maxOvers = (int) Math.Max(1, Math.Floor(parent.MaximumOvers / 4.0f));
            }
            if (parent.Mode == GameInstance.GameMode.Test)
            {
                maxOvers = 9999;
            }
            
            // Tentative overs per team position during the search. The candidate's over is counted
            // here once, and RecurseSelect starts both counters at 1 for that same over.
            int[] used = new int[12];
            
            for (int i = 0; i < 12; i++)
            {
                used[i] = 0;
            }
            
            used[idx]++;
            
            bool valid = false;
            
            // A candidate already at the cap is refused before the search runs.
            if (parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[idx]) &&
                parent.InningStatistics[parent.InningNumber].Bowler[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[idx]].Over.Count >= maxOvers)
            {
                return false;
            }
            
            // Starts the search with the candidate as the last bowler, so the over after theirs
            // must go to someone else.
            RecurseSelect(oversLeft, maxOvers, 1, lastIdx, used, 1, ref valid);

            return valid;
        }
        
        /// <summary>
        /// Runs once per frame. The first call is a setup pass. At the start of an innings it may
        /// divert to batsman selection. Otherwise it takes one of three paths: finishing after an
        /// automatic pick, making the automatic pick, or committing a clicked row.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (firstRun2)
            {
                // Player descriptions carry a game mode, so every description is set to this
                // match's mode before any scoring reads them.
                foreach (string pl in PlayerDescriptionManager.Instance.List.Keys)
                {
                    PlayerDescriptionManager.Instance.List[pl].Mode = parent.Mode;
                }
                
                // Each setup pass moves InningBreak up at most one step, at the 45000, 54000 and
                // 63000 thresholds of the time plus 60. The else-if chain prevents a jump from 0
                // straight to 3.
                float time = TimeManager.Instance.Time + 60.0f;

                if (parent.InningBreak < 1 && time >= 45000)
                {
                    parent.InningBreak = 1;
                }

                else if (parent.InningBreak == 1 && time >= 54000)
                {
                    parent.InningBreak = 2;
                }

                else if (parent.InningBreak == 2 && time >= 63000)
                {
                    parent.InningBreak = 3;
                }
                firstRun2 = false;

                // Returning here leaves the actual selection to the next call.
                return;
            }

            // Only at the very start of an innings (no finished overs and no balls in the current
            // over) are both batsmen checked. Each must have a non-empty name that
            // PlayerDescriptionManager knows.
            if (parent.InningStatistics[parent.InningNumber].Over.Count == 0 && parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count == 0)
            {
                parent.InningStatistics[parent.InningNumber].LastFacing++;

                // LastFacing ends at 1 when the first batsman is missing, and both batter slots
                // are then cleared. It ends at 2 when only the second is missing, and at 3 when
                // both are present.
                if (!PlayerDescriptionManager.Instance.List.ContainsKey(parent.Batsman[0].Name) || parent.Batsman[0].Name.Length == 0)
                {
                    parent.InningStatistics[parent.InningNumber].Batter1 = "";
                    parent.InningStatistics[parent.InningNumber].Batter2 = "";

                    parent.InningStatistics[parent.InningNumber].LastFacing = 1;
                }

                else if (!PlayerDescriptionManager.Instance.List.ContainsKey(parent.Batsman[1].Name) || parent.Batsman[1].Name.Length == 0)
                {
                    parent.InningStatistics[parent.InningNumber].LastFacing = 2;
                }

                else
                {
                    parent.InningStatistics[parent.InningNumber].LastFacing = 3;
                }

                waitingForBatsman = false;
                
                // With a batsman missing, this state is replaced by the batsman chooser so batsmen
                // are picked before any bowler.
                if (parent.InningStatistics[parent.InningNumber].LastFacing < 3)
                {
                    parent.RemoveState();
                    
                    GameState state = new GameStateChooseBatsman(false);
                    state.Parent = parent;
                    
                    parent.State.Push(state);
                    
                    return;
                }
                else
                {
                    // Both batsmen are present, so LastFacing goes back to 1 and bowler selection
                    // carries on in this same call.
                    parent.InningStatistics[parent.InningNumber].LastFacing = 1;
                }
            }
            
            // Nothing is done while another state sits above this one, for example right after the
            // batsman chooser was pushed.
            if (parent.State.Count == 0 ||
                parent.State.Peek().GetType() != typeof(GameStateChooseBowler))
            {
                return;
            }

            // The pick is automatic for a managed side using its auto lineup, for quick
            // simulation, or for a CPU side that is not managed. The trailing && rules out all
            // three in a career game where the captain should bowl.
            bool auto = ((TeamManager.Instance.IsManagedBowling() && parent.InningStatistics[parent.InningNumber].AutoBowlingLineup) ||
                    (parent.QuickSim || (TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling()))) && (!parent.IsCareer || !parent.ShouldCaptainBowl);

            // After an automatic pick the screen holds for up to 2000 ms. A key, a click or quick
            // simulation cuts the wait short.
            if (done)
            {
                if (!SDL.KeyPressed && !SDL.MouseClicked && Tao.Sdl.Sdl.SDL_GetTicks() - start < 2000 && !parent.QuickSim)
                {
                    return;
                }

                // Waits for the key or button to be released, so the delivery state does not read
                // the same press.
                while (SDL.KeyPressed || SDL.MouseDown)
                {
                    SDL.Update();
                }
                
                // The over-end flag is cleared before delivery starts.
                parent.InningStatistics[parent.InningNumber].OverEnd = false;
                
                Ball.Instance.OneForOver = 0;

                GameState state = new GameStateChooseDelivery();
                
                // Only in challenge games is this state removed before the delivery state is
                // pushed. Otherwise it stays underneath.
                if (parent.IsChallenge)
                {
                    parent.RemoveState();
                }
                
                state.Parent = parent;
                
                parent.State.Push(state);
                
                return;
            }
            else if (auto)
            {
                // Automatic selection. Every player is scored and the highest score that passes
                // the stamina rules wins. Passes repeat with looser rules until idx is set.
                idx = -1;
                
                float bestExec = float.MinValue;
                
                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                {
                    GameInstance.NOPLn("BOWLING TEAM: " + TeamManager.Instance.BowlingTeam);
                }
                
                Team bowlingTeam = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam];
                
                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                {
                    GameInstance.NOPLn("LAST BOWLER: " + parent.InningStatistics[parent.InningNumber].LastBowler);
                }
                
                // In Beach mode a non-empty blacklist limits the pick to its members. An empty
                // list leaves everyone who passes the other checks in play.
                List<string> blacklist = new List<string>();
                
                string prevBowler = "";
                string prevBowler2 = "";
                
                // Reads the last over's bowler the same way as CanSelect and caches it on the
                // innings statistics.
                if (parent.InningStatistics[parent.InningNumber].Over.Count > 0)
                {
                    for (int i = parent.InningStatistics[parent.InningNumber].Over.Count - 1; i >= 0; i--)
                    {
                        for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                            {
                                if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to ") == -1) // This implies the ball is empty...
                                {
                                    break;
                                }
                                
                                prevBowler = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));

                                parent.InningStatistics[parent.InningNumber].prevBowler = prevBowler;
                                
                                break;
                            }
                        }
                        
                        break;
                    }
                }
                
                // Bowler of the over before last, read from that over's first ball, but only when
                // its Intro contains " to ".
                if (parent.InningStatistics[parent.InningNumber].Over.Count > 1)
                {
                    int i = parent.InningStatistics[parent.InningNumber].Over.Count - 2;
                    
                    if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to ") != -1)
                    {
                        prevBowler2 = parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to "));
                    }
                }
                
                if (parent.Mode == GameInstance.GameMode.Beach)
                {
                    // Beach: the last bowler stays listed while they have fewer than 2 overs, and
                    // so does every bowler in the order who has exactly 1 over.
                    if (!String.IsNullOrEmpty(parent.InningStatistics[parent.InningNumber].LastBowler))
                    {
                        if (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].LastBowler].Over.Count < 2)
                        {
                            blacklist.Add(parent.InningStatistics[parent.InningNumber].LastBowler);
                        }
                    }
                    
                    for (int j = 0; j < parent.InningStatistics[parent.InningNumber].BowlingOrder.Count; j++)
                    {
                        if (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[j]].Over.Count < 2 &&
                            parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[j]].Over.Count > 0 &&
                            !blacklist.Contains(parent.InningStatistics[parent.InningNumber].BowlingOrder[j]))
                        {
                            blacklist.Add(parent.InningStatistics[parent.InningNumber].BowlingOrder[j]);
                        }
                    }
                    
                    // If fewer than two players are listed, every non-keeper is added, which
                    // widens the limit to the whole side apart from the keeper.
                    if (blacklist.Count < 2)
                    {
                        for (int j = 0; j < TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Count; j++)
                        {
                            if (TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j] != TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper &&
                                !blacklist.Contains(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j]))
                            {
                                blacklist.Add(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j]);
                            }
                        }
                    }
                }
                
                // The last over's bowler is always taken out, so the list can never force the same
                // bowler into consecutive overs.
                for (int j = blacklist.Count - 1; j >= 0; j--)
                {
                    if (blacklist[j] == prevBowler)
                    {
                        blacklist.RemoveAt(j);
                    }
                }
                
                // Five quota slots, one per main bowler. They are filled below in limited-overs
                // games and stay 0 in Test mode.
                List<int> overs = new List<int>();
                
                for (int i = 0; i < 5; i++)
                {
                    overs.Add(0);
                }
                
                float seamBoost = 1;
                float spinBoost = 1;
                
                float seamAvg = 0;
                float spinAvg = 0;
                
                int seamCount = 0;
                int spinCount = 0;

                for (int i = 0; i < parent.InningStatistics[parent.InningNumber].BowlingOrder.Count; i++)
                {
                    if (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Over.Count > 0)
                    {
                        if (PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Type.ToString().ToLower().IndexOf("spin") != -1)
                        {
                            spinAvg += parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Runs /
                                       parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Over.Count;

                            spinCount++;
                        }
                        
                        else
                        {
                            seamAvg += parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Runs /
                                       parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[i]].Over.Count;
                            
                            seamCount++;
                        }
                    }
                }
                
                if (seamCount > 0)
                {
                    seamAvg /= seamCount;
                }
                
                if (spinCount > 0)
                {
                    spinAvg /= spinCount;
                }
                
                if (spinAvg > seamAvg)
                {
                    spinBoost -= (spinAvg - seamAvg) / 10;
                    seamBoost += (spinAvg - seamAvg) / 20;
                }
                
                else if (seamAvg > spinAvg)
                {
                    seamBoost -= (seamAvg - spinAvg) / 10;
                    spinBoost += (seamAvg - spinAvg) / 20;
                }

                if (spinBoost > 1)
                {
                    object[] dbg = new object[] {"here"}; GameInstance.NOP(dbg);
                }
                
                if (parent.Mode != GameInstance.GameMode.Test)
                {
                   // Deals the overs out one at a time across the five slots. Example: 23 overs
                   // give 5, 5, 5, 4, 4, and 50 overs give 10 each.
                   for (int i = 0; i < parent.MaximumOvers; )
                    {
                        int j;

                        for (j = 0; j < 5 && !(i + j >= parent.MaximumOvers); j++)
                        {
                            overs[j] = overs[j] + 1;
                        } 
                        
                        i += j;
                    }
                    
                    // Beach mode overwrites every slot with a quarter of the overs. Example: 8
                    // overs give 2 each.
                    if (parent.Mode == GameInstance.GameMode.Beach)
                    {
                        for (int k = 0; k < overs.Count; k++)
                        {
                            overs[k] = parent.MaximumOvers / 4;
                        }
                    }
                    
                    // Australia ODI overwrites every slot with floor(overs / 4), with a minimum of
                    // 1.
                    if (!String.IsNullOrEmpty(parent.DomesticLeague) && parent.DomesticLeague == "Australia ODI")
                    {
                        for (int k = 0; k < overs.Count; k++)
                        {
                            overs[k] = (int) Math.Max(1, Math.Floor(parent.MaximumOvers / 4.0f));
                        }
                    }
                    
                    // Strikes off one quota slot for each player who has already bowled at least
                    // the first remaining slot, rescanning after each removal. overs[0] ends as
                    // the quota still open to everyone else. Example: slots 4, 4, 4, 4, 4 with one
                    // player on 4 overs leave 4, 4, 4, 4.
                    List<int> finished = new List<int>();
                    
                    bool check;
                    
                    do
                    {
                        check = false;
                        
                        for (int k = 0; k < bowlingTeam.Players.Count; k++)
                        {
                            if (!finished.Contains(k))
                            {
                                // Every player gets a BowlerStatistics entry here, so in
                                // limited-overs games the Bowler lookups in the scoring loop
                                // always find one.
                                if (!parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(bowlingTeam.Players[k]))
                                {
                                    parent.InningStatistics[parent.InningNumber].Bowler.Add(bowlingTeam.Players[k], new BowlerStatistics());
                                }
                                
                                // The overs.Count check ends the strike-off once all five slots
                                // are gone.
                                if (overs.Count > 0 && parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]].Over.Count >= overs[0])
                                {
                                    check = true;
                                    
                                    finished.Add(k);
                                    overs.RemoveAt(0);
                                    
                                    break;
                                }
                            }
                        }
                    }
                    while (check);
                }
                
                // bound is a fallback pick that follows the list rules at the first gate below. It
                // is used when nobody clears the stamina tests in a pass.
                int bound = -1;
                float boundScore = -1;
                int pass = 0;
                int sc = 0;
                float ecoAvg = 0;
                float count = 0;
                
                // sc is the spell length used after each pass: 5 in Test, 3 in OneDay, 2 in T20,
                // and 0 otherwise, which disables that spell check.
                if (parent.Mode == GameInstance.GameMode.Test)
                {
                    sc = 5;
                }
                else if (parent.Mode == GameInstance.GameMode.OneDay)
                {
                    sc = 3;
                }
                else if (parent.Mode == GameInstance.GameMode.T20)
                {
                    sc = 2;
                }
                
                for (int p = 0; p < bowlingTeam.Players.Count; p++)
                {
                    if (parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(bowlingTeam.Players[p]) &&
                        parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[p]].Over.Count >= sc)
                    {
                        ecoAvg += parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[p]].Economy;
                        count++;
                    }
                }
                
                if (count > 0)
                {
                    ecoAvg /= count;
                }
                
                int runs = parent.InningStatistics[parent.InningNumber].Runs;
                int wickets = parent.InningStatistics[parent.InningNumber].Wickets;
                // Runs per wicket, with wickets floored at 1 so an innings without a wicket does
                // not divide by zero. Example: 160 for 3 gives 53.
                int ratio = (int) runs / Math.Max(wickets, 1);
                
                // Above 50 runs per wicket, players beyond the first parent.Expected may also
                // become the main pick.
                bool boost = ratio > 50;
                
                // Same per-bowler cap as CanSelect, with Test mode lifted to 9999.
                int maxOvers = parent.MaximumOvers / (parent.Mode == GameInstance.GameMode.Beach ? 4 : 5);

                if (!String.IsNullOrEmpty(parent.DomesticLeague) && parent.DomesticLeague == "Australia ODI")
                {
                    maxOvers = (int) Math.Max(1, Math.Floor(parent.MaximumOvers / 4.0f));
                }
                if (parent.Mode == GameInstance.GameMode.Test)
                {
                    maxOvers = 9999;
                }

                // Each pass scores every player. The pass number loosens the stamina tests, and
                // from the second pass the bowling-order limit just below no longer applies.
                while (idx == -1)
                {
                    for (int k = 0; k < bowlingTeam.Players.Count; k++)
                    {
                        if (parent.Mode == GameInstance.GameMode.Test)
                        {
                            // First pass only: once more than 4 bowlers (Test) or more than 5
                            // (other modes) have been used, only players already in the bowling
                            // order are considered.
                            if (parent.InningStatistics[parent.InningNumber].BowlingOrder.Count > 4 && pass == 0)
                            {
                                if (!parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(bowlingTeam.Players[k]))
                                {
                                    continue;
                                }
                            }
                        }
                        
                        else
                        {
                            if (parent.InningStatistics[parent.InningNumber].BowlingOrder.Count > 5 && pass == 0 &&
                                !parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(bowlingTeam.Players[k]))
                            {
                                continue;
                            }
                        }
                        
                        PlayerDescription desc = PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]];
                        
                        // Players with OriginalSkill of 0 or less are never scored.
                        if (desc.OriginalSkill > 0)
                        {
                            // A player who bowled the last over is skipped unless this is a super
                            // over.
                            if (bowlingTeam.Players[k].CompareTo(prevBowler) != 0 || parent.IsSuperOver)
                            {
                                // In limited-overs games CanSelect also checks that the rest of
                                // the innings can still be covered after this player bowls. Super
                                // overs bypass that check.
                                if (CanSelect(k) || parent.IsSuperOver)
                                {
                                    if (!parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(bowlingTeam.Players[k]) ||
                                        parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]].Over.Count < maxOvers)
                                    {
                                        // Limited-overs candidates must also be below overs[0],
                                        // the quota still open after the strike-off above.
                                        if (parent.Mode == GameInstance.GameMode.Test || parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(bowlingTeam.Players[k]))
                                        {
                                            if (parent.Mode == GameInstance.GameMode.Test || parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]].Over.Count < overs[0] || parent.IsSuperOver)
                                            {
                                                // Statistics are recalculated before Economy and
                                                // Over are read for the score.
                                                parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]].Recalculate();
                                            
                                                BowlerStatistics bowler = parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]];
                                                
                                                float bonus = 0.0f;
                
                                                // OneDay spin terms grow with overs bowled, reaching
                                                // twice their base weight at 20 overs. The next if
                                                // starts a separate chain, so a OneDay game also
                                                // reaches that chain's final else, and the value set
                                                // there is the one kept.
                                                if (parent.Mode == GameInstance.GameMode.OneDay)
                                                {
                                                    bonus = desc.MaxSeamOff / 20.0f +
                                                            desc.MaxSeamLeg / 20.0f +
                                                            desc.MaxSwingOff / 20.0f +
                                                            desc.MaxSwingLeg / 20.0f +
                                                            ((desc.MaxSpinOff / 20.0f) * ((float) parent.InningStatistics[parent.InningNumber].Over.Count / 10.0f)) +
                                                            ((desc.MaxSpinLeg / 20.0f) * ((float) parent.InningStatistics[parent.InningNumber].Over.Count / 10.0f));
                                                }

                                                // T20 and Limitless weigh every seam, swing and spin
                                                // maximum the same, at 1/20 each.
                                                if (parent.Mode == GameInstance.GameMode.T20 || parent.Mode == GameInstance.GameMode.Limitless)
                                                {
                                                    bonus = desc.MaxSeamOff / 20.0f +
                                                            desc.MaxSeamLeg / 20.0f +
                                                            desc.MaxSwingOff / 20.0f +
                                                            desc.MaxSwingLeg / 20.0f +
                                                            (desc.MaxSpinOff / 20.0f) +
                                                            (desc.MaxSpinLeg / 20.0f);
                                                }
                                                else if (parent.Mode == GameInstance.GameMode.Test)
                                                {
                                                    // Test weighs swing at 1/10 and scales spin by
                                                    // BallAge / 25, with the cap at 1 applied to leg
                                                    // spin only. Example: BallAge 50 gives off spin a
                                                    // factor of 2 and leg spin 1.
                                                    bonus = desc.MaxSeamOff / 20.0f +
                                                            desc.MaxSeamLeg / 20.0f +
                                                            desc.MaxSwingOff / 10.0f +
                                                            desc.MaxSwingLeg / 10.0f +
                                                            ((desc.MaxSpinOff / 20.0f) * ((float) parent.BallAge / 25.0f)) +
                                                            ((desc.MaxSpinLeg / 20.0f) * (float) Math.Min(1, (float) parent.BallAge / 25.0f));
                                                }
                                                else
                                                {
                                                    // Every other mode uses the Test weights, with the
                                                    // innings' over count in place of BallAge.
                                                    bonus = desc.MaxSeamOff / 20.0f +
                                                            desc.MaxSeamLeg / 20.0f +
                                                            desc.MaxSwingOff / 10.0f +
                                                            desc.MaxSwingLeg / 10.0f +
                                                            ((desc.MaxSpinOff / 20.0f) * ((float) parent.InningStatistics[parent.InningNumber].Over.Count / 25.0f)) +
                                                            ((desc.MaxSpinLeg / 20.0f) * (float) Math.Min(1, (float) parent.InningStatistics[parent.InningNumber].Over.Count / 25.0f));
                                                }
                                                
                                                // Each wicket recorded in the description adds 5 to
                                                // the bonus.
                                                bonus += desc.Wickets * 5;

                                                float penalty = 0.0f;
                                                
                                                if (parent.Mode != GameInstance.GameMode.Test)
                                                {
                                                    // Non-Test: every run of economy above 6 (8 in T20)
                                                    // adds 5 to the penalty, and economy below it lowers
                                                    // the penalty. Example: economy 9.5 in T20 adds 7.5.
                                                    int sk = 6;
                                                    
                                                    if (parent.Mode == GameInstance.GameMode.T20)
                                                    {
                                                        sk = 8;
                                                    }

                                                    if (bowler.Over.Count > 0)
                                                    {
                                                        penalty += (bowler.Economy - sk) * 5;
                                                    }
                                                    
                                                    // Applies only once a bowler has more than half the
                                                    // overs minus one. Example: MaximumOvers 6, a bowler
                                                    // on 3 overs and skill 80 give (1 - 3) / 6 × 80 =
                                                    // -26.7, which lowers the penalty.
                                                    if (bowler.Over.Count > (parent.MaximumOvers / 2) - 1)
                                                    {
                                                        penalty += (float) (Math.Max(1, parent.MaximumOvers / 5) - bowler.Over.Count) / (float) parent.MaximumOvers * desc.OriginalSkill;
                                                    }
                                                }
                                                
                                                else
                                                {
                                                    // Test: once the ball is more than 30 overs old, the
                                                    // penalty is this bowler's overs as a share of
                                                    // BallAge, times 75. Example: 12 overs at BallAge 60
                                                    // gives 15.
                                                    if (parent.BallAge > 30)
                                                    {
                                                        penalty += parent.BallAge > 0 ? (float) ((float) bowler.Over.Count / (float) parent.BallAge) * 75.0f : 0;
                                                    }
                                                }
                                                
                                                // The pitch factor follows the bowler's main weapon:
                                                // the spin value for spinners, swing when their best
                                                // swing beats their best seam, and seam otherwise.
                                                float executionFee = 1.0f;
                                                
                                                if (desc.Type == PlayerDescription.BowlerType.OffSpin ||
                                                    desc.Type == PlayerDescription.BowlerType.LegSpin)
                                                {
                                                    executionFee = Pitch.Instance.Description.Spin;
                                                }
                                                else if (Math.Max(desc.MaxSwingLeg, desc.MaxSwingOff) >
                                                         Math.Max(desc.MaxSeamLeg, desc.MaxSeamOff))
                                                {
                                                    executionFee = Pitch.Instance.Description.Swing;
                                                }
                                                else
                                                {
                                                    executionFee = Pitch.Instance.Description.Seam;
                                                }
                                                
                                                float exec = desc.OriginalSkill;
                                                
                                                // DAMP SPIN EFFECT IN FIRST 6, 12 OR 20 OVERS
                                                
                                                int overr = 0;
                                                
                                                // Length of the opening phase: 20 overs in Test, 6
                                                // in T20, and 12 in OneDay, Pro40, Pro45 and Split.
                                                // Other modes keep 0, which skips the damping below.
                                                if (parent.Mode == GameInstance.GameMode.Test)
                                                {
                                                    overr = 20;
                                                }
                                                else if (parent.Mode == GameInstance.GameMode.T20)
                                                {
                                                    overr = 6;
                                                }
                                                else if (parent.Mode == GameInstance.GameMode.OneDay ||
                                                         parent.Mode == GameInstance.GameMode.Pro40 ||
                                                         parent.Mode == GameInstance.GameMode.Pro45 ||
                                                         parent.Mode == GameInstance.GameMode.Split)
                                                {
                                                    overr = 12;
                                                }
                                                
                                                // Spinners are damped in the opening phase, where
                                                // exec becomes skill × (skill / 100) × (over /
                                                // overr). Example: T20, skill 80, at over 3 gives 80
                                                // × 0.8 × 0.5 = 32. At over 0 the score is 0.
                                                if (parent.InningStatistics[parent.InningNumber].Over.Count < overr)
                                                {
                                                    if (desc.Type == PlayerDescription.BowlerType.LegSpin ||
                                                        desc.Type == PlayerDescription.BowlerType.OffSpin)
                                                    {
                                                        exec *= ((desc.OriginalSkill / 100) * ((float) parent.InningStatistics[parent.InningNumber].Over.Count / (float) overr));
                                                    }
                                                }
                                                
                                                // Base score is skill scaled by the pitch factor,
                                                // plus bonus, minus penalty.
                                                exec = (exec * executionFee) + (bonus - penalty);
                                                
                                                // Limited overs: the score falls with overs already
                                                // bowled, measured against a fifth of the total.
                                                // Example: a 20-over game, 2 overs bowled and scale
                                                // 0.5 give 0.5 × 2 / 4 = 0.25, so exec loses a
                                                // quarter.
                                                if (parent.Mode != GameInstance.GameMode.Test && parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(bowlingTeam.Players[k]))
                                                {
                                                    float scale = 0.5f;
                                                    
                                                    if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Split ||
                                                        parent.Mode == GameInstance.GameMode.Pro40 || parent.Mode == GameInstance.GameMode.Pro45)
                                                    {
                                                        scale = 0.25f;
                                                    }
                                                    
                                                    exec -= exec * scale * (parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[k]].Over.Count / (float) (parent.MaximumOvers / 5.0f));
                                                }
                                                
                                                // First pass only: OneDay spinners are also scaled
                                                // by min(1, over / 20) and Test spinners by min(1,
                                                // over / 30). Example: OneDay at over 10 halves the
                                                // score.
                                                if (parent.Mode == GameInstance.GameMode.OneDay)
                                                {
                                                    if (pass == 0)
                                                    {
                                                        if (desc.Type == PlayerDescription.BowlerType.OffSpin ||
                                                            desc.Type == PlayerDescription.BowlerType.LegSpin)
                                                        {
                                                            exec *= Math.Min(1.0f, parent.InningStatistics[parent.InningNumber].Over.Count / 20.0f);
                                                        }
                                                    }
                                                }
                                                
                                                else if (parent.Mode == GameInstance.GameMode.Test)
                                                {
                                                    if (pass == 0)
                                                    {
                                                        if (desc.Type == PlayerDescription.BowlerType.OffSpin ||
                                                            desc.Type == PlayerDescription.BowlerType.LegSpin)
                                                        {
                                                            exec *= Math.Min(1.0f, parent.InningStatistics[parent.InningNumber].Over.Count / 30.0f);
                                                        }
                                                    }
                                                    
                                                    // Test also trims every bowler by stamina × skill,
                                                    // each divided by 100. Example: stamina 8 and skill
                                                    // 70 give a factor of 1 - 0.056.
                                                    exec *= 1.0f - ((PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina / 100.0f) * (PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].OriginalSkill / 100.0f));
                                                }
                                                
                                                // Career games. Death bowlers get 1 + (share of
                                                // overs gone - 0.5)², for example 1.16 at over 45 of
                                                // 50 and 1.0 at over 25. Others get 2.1 minus that
                                                // share, for example 2.1 at over 0 and 1.2 at over
                                                // 45.
                                                if (parent.Mode != GameInstance.GameMode.Test && parent.IsCareer)
                                                {
                                                    if (desc.DeathBowler)
                                                    {
                                                        float at = (parent.InningStatistics[parent.InningNumber].Over.Count / (float) parent.OldMaximumOvers) - 0.5f;
                                                        
                                                        exec *= 1.0f + (at * at);
                                                    }
                                                    else
                                                    {
                                                        float at = 1.1f - (parent.InningStatistics[parent.InningNumber].Over.Count / (float) parent.OldMaximumOvers);
                                                        
                                                        exec *= 1.0f + at;
                                                    }
                                                }
                                                
                                                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                                                {
                                                    GameInstance.NOP(bowlingTeam.Players[k] + " (" + desc.OriginalSkill + ") : " + exec);
                                                }
                                                
                                                if (parent.Mode != GameInstance.GameMode.Test)
                                                {
                                                    // Non-Test: each point of stamina below 10 takes 0.5
                                                    // off the score. Example: stamina 6 costs 2.
                                                    exec += -((10.0f - PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina) * 0.5f);
                                                }
                                                // Test spinners gain up to 50% as the ball ages past
                                                // 40. Example: BallAge 50 gives ×1.2, and 65 or more
                                                // gives ×1.5.
                                                if (parent.Mode == GameInstance.GameMode.Test)
                                                {
                                                    if (desc.Type == PlayerDescription.BowlerType.LegSpin ||
                                                        desc.Type == PlayerDescription.BowlerType.OffSpin)
                                                    {
                                                        exec *= 1.0f + Math.Min(0.5f, Math.Max(0, ((float) parent.BallAge - 40) / 50));
                                                    }
                                                }

                                                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                                                {
                                                    GameInstance.NOPLn(" -> " + exec + " : " + desc.MaxSpeed);
                                                }
                                                
                                                if (GameInstance.VERBOSE)
                                                {
                                                    GameInstance.NOPLn("\t" + bowlingTeam.Players[k] + " -> STAMINA: " + PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina + " SCORE: " + exec);
                                                }
                                                
                                                // && binds tighter than ||. With an empty blacklist,
                                                // the best score from anyone but the last over's
                                                // bowler becomes bound. A blacklisted player
                                                // replaces bound whatever their score, so the last
                                                // one examined wins.
                                                if (exec > boundScore && blacklist.Count == 0 && bowlingTeam.Players[k] != prevBowler || blacklist.Contains(bowlingTeam.Players[k]))
                                                {
                                                    boundScore = exec;
                                                    
                                                    bound = k;
                                                }
                                                
                                                // The same list rules decide who may compete for the
                                                // main pick in bestExec.
                                                if (blacklist.Count == 0 && prevBowler != bowlingTeam.Players[k] || blacklist.Contains(bowlingTeam.Players[k]))
                                                {
                                                    if (parent.Mode != GameInstance.GameMode.Test)
                                                    {
                                                        // Stamina thresholds: count3 is 8.5, or 9.0 in T20.
                                                        // Outside super overs a player must beat count3 on
                                                        // the first pass and count3 / pass after that, for
                                                        // example 8.5, then 8.5, then 4.25. The count2 arm
                                                        // only matters in super overs, because the last
                                                        // over's bowler was filtered out earlier.
                                                        float count2 = 8.0f;
                                                        float count3 = 8.5f;
                                                        
                                                        if (parent.Mode == GameInstance.GameMode.T20)
                                                        {
                                                            count3 = 9.0f;
                                                            count2 = 9.5f;
                                                        }
                                                        
                                                        // Players beyond the first parent.Expected qualify
                                                        // here only when boost is set.
                                                        if (exec > bestExec &&
                                                            ((prevBowler != null && prevBowler.CompareTo(bowlingTeam.Players[k]) == 0 ||
                                                            parent.IsSuperOver) &&
                                                            (pass > 0 || PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina > count2) ||
                                                            
                                                            (pass > 0 && PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina > (count3 / pass)) ||
                                                            
                                                            PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina > count3) &&
                                                            
                                                            (k < parent.Expected || boost))
                                                        {
                                                            bestExec = exec;
                                                            
                                                            idx = k;
                                                        }
                                                    }

                                                    else
                                                    {
                                                        // Test: on the first pass, stamina above 9.0 is
                                                        // needed outside super overs. From the second pass
                                                        // any stamina qualifies.
                                                        float count2 = 7.5f;
                                                        float count3 = 9.0f;
                                                        
                                                        if (exec > bestExec)
                                                        {
                                                            if ((prevBowler != null && prevBowler.CompareTo(bowlingTeam.Players[k]) == 0 || parent.IsSuperOver) && 
                                                                (pass > 0 || PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina > count2) ||
                                                                
                                                                (pass > 0 || PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Stamina > count3))
                                                            {
                                                                bestExec = exec;
                                                                
                                                                idx = k;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If nobody cleared the tests, the next pass runs with looser thresholds and
                    // without the bowling-order limit.
                    pass++;
                    
                    // A player whose GetSpell value is above 0 but below sc, and whom CanSelect
                    // allows, overrides this pass's pick. With sc at 0 this never applies.
                    for (int k = 0; k < parent.Expected; k++)
                    {
                        if (bowlingTeam.Players[k] != prevBowler &&
                            parent.InningStatistics[parent.InningNumber].GetSpell(bowlingTeam.Players[k]) > 0 &&
                            parent.InningStatistics[parent.InningNumber].GetSpell(bowlingTeam.Players[k]) < sc && CanSelect(k))
                        {
                            idx = k;
                            break;
                        }
                    }
                    
                    // With still no pick, the fallback bound is used. If bound is also -1, the
                    // while loop runs another pass.
                    if (idx == -1)
                    {
                        idx = bound;
                    }
                }
                
                // newBowl compares the pick with the prevBowler cached on the statistics. newOver
                // also needs that cached name to be set and the pick to differ from
                // parent.Bowler.Name.
                bool newBowl = parent.InningStatistics[parent.InningNumber].prevBowler == null ||
                    parent.InningStatistics[parent.InningNumber].prevBowler.CompareTo(bowlingTeam.Players[idx]) != 0;
                bool newOver = parent.InningStatistics[parent.InningNumber].prevBowler != null &&
                    parent.InningStatistics[parent.InningNumber].prevBowler.CompareTo(bowlingTeam.Players[idx]) != 0 &&
                    bowlingTeam.Players[idx].CompareTo(parent.Bowler.Name) != 0;

                // Test and OneDay only. If Over.Count minus LastBowled(prevBowler) is below
                // spacing × stamina / 10, the last over's bowler is kept on, provided they are
                // below overs[0]. Example: stamina 7 gives 5.6, so a gap of 3 keeps them.
                if (parent.Mode == GameInstance.GameMode.Test || parent.Mode == GameInstance.GameMode.OneDay)
                {
                    float spacing = 8.0f;
                    
                    if (parent.Mode == GameInstance.GameMode.T20 || parent.Mode == GameInstance.GameMode.Limitless)
                    {
                        spacing = 4.0f;
                    }
                    
                    if (newOver && parent.InningStatistics[parent.InningNumber].Over.Count -
                        parent.InningStatistics[parent.InningNumber].LastBowled(parent.InningStatistics[parent.InningNumber].prevBowler) <
                        spacing * (PlayerDescriptionManager.Instance.List.ContainsKey(parent.InningStatistics[parent.InningNumber].prevBowler) ? PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].prevBowler].Stamina / 10.0f : 1.0f))
                    {
                        for (int j = 0; j < parent.Expected; j++)
                        {
                            if (bowlingTeam.Players[j].CompareTo(parent.Bowler.Name) != 0 &&
                                bowlingTeam.Players[j].CompareTo(prevBowler) == 0 &&
                                parent.InningStatistics[parent.InningNumber].Bowler[bowlingTeam.Players[j]].Over.Count < overs[0] ||
                                parent.IsSuperOver)
                            {
                                if (GameInstance.VERBOSE)
                                {
                                    GameInstance.NOPLn("NOT DONE YET: " + bowlingTeam.Players[j] + " = " + (parent.InningStatistics[parent.InningNumber].Over.Count - parent.InningStatistics[parent.InningNumber].LastBowled(parent.InningStatistics[parent.InningNumber].prevBowler)) );
                                }
                                
                                // Keeping the same bowler on clears newOver, so SetLastBowled is
                                // not called for them below.
                                newOver = false;
                                
                                idx = j;
                                
                                break;
                            }
                        }
                    }
                }
                
                // A player new to the bowling order is swapped for the unused player with the
                // lowest PreferredBowlingPosition above 0 that is at most one past the current
                // order. Example: with 2 bowlers in the order, position 3 qualifies (3 - 1 ≤ 2)
                // and position 4 does not. If nobody qualifies, the pick stands.
                if (!parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(bowlingTeam.Players[idx]))
                {
                    int best = Int32.MaxValue;
                    
                    for (int j = 0; j < parent.Expected; j++)
                    {
                        if (!parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(bowlingTeam.Players[j]) &&
                            PlayerDescriptionManager.Instance.List[bowlingTeam.Players[j]].PreferredBowlingPosition > 0 &&
                            PlayerDescriptionManager.Instance.List[bowlingTeam.Players[j]].PreferredBowlingPosition < best &&
                            PlayerDescriptionManager.Instance.List[bowlingTeam.Players[j]].PreferredBowlingPosition - 1 <= parent.InningStatistics[parent.InningNumber].BowlingOrder.Count)
                        {
                            best = PlayerDescriptionManager.Instance.List[bowlingTeam.Players[j]].PreferredBowlingPosition;
                            
                            idx = j;
                            
                            // A swap through preferred positions always counts as both a new
                            // bowler and a new over.
                            newBowl = true;
                            newOver = true;
                        }
                    }
                }
                
                if (bowlingTeam.Players[idx] == prevBowler ||
                    prevBowler == null ||
                    prevBowler.Trim().Length == 0)
                {
                    System.Console.WriteLine("");
                }
                
                // The outgoing Bowler1 is cached as prevBowler before the new name is written to
                // every place that holds the current bowler.
                parent.InningStatistics[parent.InningNumber].prevBowler = parent.InningStatistics[parent.InningNumber].Bowler1;
                
                PlayerDescriptionManager.Instance.ActiveBowler = bowlingTeam.Players[idx];
                
                parent.InningStatistics[parent.InningNumber].Bowler1 = bowlingTeam.Players[idx];
                
                parent.InningStatistics[parent.InningNumber].LastBowler = bowlingTeam.Players[idx];
                
                parent.Bowler.Name = bowlingTeam.Players[idx];
                
                // Read before SetLastBowled below, so the gap since this bowler's previous spell
                // is still available for the ShotBalls adjustment.
                int oi = parent.InningStatistics[parent.InningNumber].LastBowled(parent.Bowler.Name);
                
                // REMOVE PLAYER IF IT SHOULD NOT BE THERE
                
                if (bowlingTeam.Players.Count > 11 && idx > 10)
                {
                    int timing = int.MaxValue;
                    
                    int lowest = -1;
                    
                    for (int k = 0; k < bowlingTeam.Players.Count; k++)
                    {
                        if (PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Timing < timing)
                        {
                            timing = (int) PlayerDescriptionManager.Instance.List[bowlingTeam.Players[k]].Timing;
                            
                            lowest = k;
                        }
                    }
                    
                    GameInstance.NOPLn("REMOVED: " + bowlingTeam.Players[lowest]);
                    
                    bowlingTeam.Players.Remove(bowlingTeam.Players[lowest]);
                }
                
                parent.InningStatistics[parent.InningNumber].OverEnd = false;
                
                // For a new bowler, each current batter's ShotBalls values against them rise by 2
                // per over since LastBowled, capped at 12 overs. Example: last over at 10 and now
                // 15 adds 10, while a gap of 20 adds 24.
                if (newBowl)
                {
                    if (parent.InningStatistics[parent.InningNumber].Batsman.ContainsKey(parent.InningStatistics[parent.InningNumber].Batter1) &&
                        parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter1].ShotBalls.ContainsKey(parent.Bowler.Name))
                    {
                        // Keys are copied first so the dictionary is not changed while its key
                        // collection is being enumerated.
                        List<string> keys = new List<string>();
                        
                        foreach (string s in parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter1].ShotBalls[parent.Bowler.Name].Keys)
                        {
                            keys.Add(s);
                        }
                        
                        foreach (string key in keys)
                        {
                            parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter1].ShotBalls[parent.Bowler.Name][key] =
                                parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter1].ShotBalls[parent.Bowler.Name][key] +
                                    (Math.Min(12, parent.InningStatistics[parent.InningNumber].Over.Count - oi) * 2);
                        }
                    }
                    
                    // Same adjustment for the second batter.
                    if (parent.InningStatistics[parent.InningNumber].Batsman.ContainsKey(parent.InningStatistics[parent.InningNumber].Batter2) &&
                        parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter2].ShotBalls.ContainsKey(parent.Bowler.Name))
                    {
                        List<string> keys = new List<string>();
                        
                        foreach (string s in parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter2].ShotBalls[parent.Bowler.Name].Keys)
                        {
                            keys.Add(s);
                        }

                        foreach (string key in keys)
                        {
                            parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter2].ShotBalls[parent.Bowler.Name][key] =
                                parent.InningStatistics[parent.InningNumber].Batsman[parent.InningStatistics[parent.InningNumber].Batter2].ShotBalls[parent.Bowler.Name][key] +
                                    (Math.Min(12, parent.InningStatistics[parent.InningNumber].Over.Count - oi) * 2);
                        }
                    }
                }
                
                // SetLastBowled is called only when this counts as a new over.
                if (newOver)
                {
                    parent.InningStatistics[parent.InningNumber].SetLastBowled(parent.Bowler.Name);
                }
                
                // prevBowler and prevBowler2 are re-read from the last two overs for the
                // commentary. Unlike the earlier reads, these test Ball[0] for " to ".
                if (parent.InningStatistics[parent.InningNumber].Over.Count > 0)
                {
                    int i = parent.InningStatistics[parent.InningNumber].Over.Count - 1;
                    
                    for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                    {
                        if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to ") == -1)
                            {
                                break;
                            }
                            
                            prevBowler = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));
                            parent.InningStatistics[parent.InningNumber].prevBowler = prevBowler;
                            
                            break;
                        }
                    }
                    
                    i = parent.InningStatistics[parent.InningNumber].Over.Count - 2;

                    if (i > -1)
                    {
                        for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                            {
                                if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to ") == -1)
                                {
                                    break;
                                }
                                
                                prevBowler2 = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));

                                break;
                            }
                        }
                    }
                }
                
                // Commentary. A first-time bowler is announced and added to BowlingOrder. A known
                // bowler who bowled neither of the last two overs is announced as starting a new
                // spell.
                if (!parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(parent.Bowler.Name))
                {
                    // With IsPCPL set, the line is wrapped in the [ball] and [i] tags shown.
                    if (OptionsManager.Instance.IsPCPL)
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("[ball=\"\"][i]The new bowler is " + parent.Bowler.Name + ".[/i][/ball]");
                    }

                    else
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("The new bowler is " + parent.Bowler.Name + ".");
                    }
                    
                    parent.InningStatistics[parent.InningNumber].BowlingOrder.Add(parent.Bowler.Name);
                }
                else if (parent.Bowler.Name != prevBowler && parent.Bowler.Name != prevBowler2)
                {
                    if (OptionsManager.Instance.IsPCPL)
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("[ball=\"\"][i]" + parent.Bowler.Name + " will start a new spell.[/i][/ball]");
                    }

                    else
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add(parent.Bowler.Name + " will start a new spell.");
                    }
                }
                
                // The next call takes the done branch, unless quick or simulated play below pushes
                // the delivery state right away.
                done = true;
                
                start = Tao.Sdl.Sdl.SDL_GetTicks();

                if (parent.QuickSim || TeamManager.Instance.IsSimulated())
                {
                    Ball.Instance.OneForOver = 0;
               
                    GameState state = new GameStateChooseDelivery();
                    state.Parent = parent;
                    
                    // In quick or simulated play this state is removed and delivery starts in the
                    // same call, with no wait.
                    parent.RemoveState();
                    
                    parent.State.Push(state);

                    return;
                }
            }
            else if (SDL.LeftButton)
            {
                // idx above -1 means ProcessVisual found a selectable row under the mouse on this
                // frame.
                if (idx > -1)
                {
                    // manualOverride depends on the size of the batting team, not the bowling team
                    // shown in the list.
                    bool manualOverride = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Count > 11;

                    if (manualOverride)
                    {
                        // Each click advances the stage only when the override applies.
                        stage++;
                    }

                    // A fade-out starts on every click, in both stages.
                    ModalRenderFadeOut(120.0f);

                    // Without the override, the click applies the bowler. With it, only the first
                    // click (stage 1) applies the bowler, and a later click removes the clicked
                    // player from the batting team.
                    if (!manualOverride || (manualOverride && stage == 1))
                    {
                        // tmp holds the previous LastBowler so a change between spin and pace can
                        // be detected for the field.
                        string tmp = parent.InningStatistics[parent.InningNumber].LastBowler;
                        // The cached prevBowler takes the outgoing ActiveBowler before the clicked
                        // name replaces it everywhere.
                        parent.InningStatistics[parent.InningNumber].prevBowler = PlayerDescriptionManager.Instance.ActiveBowler;
                        
                        PlayerDescriptionManager.Instance.ActiveBowler = player;
                        
                        parent.InningStatistics[parent.InningNumber].Bowler1 = player;
                        
                        parent.InningStatistics[parent.InningNumber].LastBowler = player;
                        
                        parent.Bowler.Name = player;

                        // UPDATE FIELD POSITIONS

                        if (!TeamManager.Instance.IsCPUBowling() && !OptionsManager.Instance.Simulate)
                        {
                            // The field is changed only when a human is bowling and the game is
                            // not simulated. Spin after pace, or after no bowler, pulls slip
                            // fielders in to a quarter of that slip's stored distance. Pace after
                            // spin, below, sends them back to the full distance.
                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin ||
                               PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                            {
                                if (tmp.Length == 0 || PlayerDescriptionManager.Instance.List[tmp].Type.ToString().ToLower().IndexOf("spin") == -1)
                                {
                                    for (int i = 0; i < parent.Fielders; i++)
                                    {
                                        // Each fielder becomes an angle of 0–360 degrees around
                                        // the pitch and a distance scaled by the boundary's width
                                        // and height radii, so 1.0 is on the boundary. Example: an
                                        // offset of (0.2 × BoundaryRadiusW, 0) gives 0 degrees and
                                        // 0.2.
                                        float x = parent.Fielder[i].Position.X - Pitch.Instance.Position.X;
                                        float y = parent.Fielder[i].Position.Y - Pitch.Instance.Position.Y;

                                        float theta = (float) Math.Atan2(y, x);

                                        if (theta < 0)
                                        {
                                            theta += (float) (Math.PI * 2);
                                        }

                                        float degrees = theta / (float) (Math.PI * 2) * 360.0f;

                                        x = x / Field.Instance.BoundaryRadiusW;
                                        y = y / Field.Instance.BoundaryRadiusH;

                                        float dist = (float) Math.Sqrt(x * x + y * y);

                                        // FindPosition names the field position at that angle and
                                        // distance. Only names containing "slip" are moved.
                                        string pos = parent.InningStatistics[parent.InningNumber].FindPosition(degrees, dist);

                                        if (pos.ToLower().IndexOf("slip") != -1)
                                        {
                                            // Element 1 of the stored position is used as a scaled
                                            // distance, here quartered for spin.
                                            dist = FieldSettingManager.Instance.Position[pos][1] / 4.0f;

                                            // The fielder keeps the same angle and is placed at
                                            // the new scaled distance, converted back through the
                                            // boundary radii.
                                            float fx = Pitch.Instance.Position.X + (float) Math.Cos(degrees / 180.0f * Math.PI) * dist * Field.Instance.BoundaryRadiusW;
                                            float fy = Pitch.Instance.Position.Y + (float) Math.Sin(degrees / 180.0f * Math.PI) * dist * Field.Instance.BoundaryRadiusH;

                                            parent.Fielder[i].Position = new Vector3D(fx, fy, 0.0f);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // tmp must name a spinner and the new bowler must not be one. A
                                // first bowler (empty tmp) leaves the field alone in this branch.
                                if (tmp != null && tmp.Length > 0 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") == -1 && PlayerDescriptionManager.Instance.List[tmp].Type.ToString().ToLower().IndexOf("spin") != -1)
                                {
                                    for (int i = 0; i < parent.Fielders; i++)
                                    {
                                        float x = parent.Fielder[i].Position.X - Pitch.Instance.Position.X;
                                        float y = parent.Fielder[i].Position.Y - Pitch.Instance.Position.Y;

                                        float theta = (float) Math.Atan2(y, x);

                                        if (theta < 0)
                                        {
                                            theta += (float) (Math.PI * 2);
                                        }

                                        float degrees = theta / (float) (Math.PI * 2) * 360.0f;

                                        x = x / Field.Instance.BoundaryRadiusW;
                                        y = y / Field.Instance.BoundaryRadiusH;

                                        float dist = (float) Math.Sqrt(x * x + y * y);

                                        string pos = parent.InningStatistics[parent.InningNumber].FindPosition(degrees, dist);

                                        if (pos.ToLower().IndexOf("slip") != -1)
                                        {
                                            // Full stored distance, which undoes the quartering
                                            // applied when a spinner came on.
                                            dist = FieldSettingManager.Instance.Position[pos][1];

                                            float fx = Pitch.Instance.Position.X + (float) Math.Cos(degrees / 180.0f * Math.PI) * dist * Field.Instance.BoundaryRadiusW;
                                            float fy = Pitch.Instance.Position.Y + (float) Math.Sin(degrees / 180.0f * Math.PI) * dist * Field.Instance.BoundaryRadiusH;

                                            parent.Fielder[i].Position = new Vector3D(fx, fy, 0.0f);
                                        }
                                    }
                                }
                            }
                        }

                        // Same commentary rules as after an automatic pick, with the clicked
                        // player's name.
                        string prevBowler = "";

                        if (parent.InningStatistics[parent.InningNumber].Over.Count > 0)
                        {
                            for (int i = parent.InningStatistics[parent.InningNumber].Over.Count - 1; i >= 0; i--)
                            {
                                for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                                {
                                    if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                                    {
                                        if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to ") == -1)
                                        {
                                            break;
                                        }
                                        
                                        prevBowler = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));
                                        parent.InningStatistics[parent.InningNumber].prevBowler = prevBowler;

                                        break;
                                    }
                                }

                                break;
                            }
                        }
                        
                        string prevBowler2 = "";

                        if (parent.InningStatistics[parent.InningNumber].Over.Count > 1)
                        {
                            int i = parent.InningStatistics[parent.InningNumber].Over.Count - 2;

                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to ") != -1)
                            {
                                prevBowler2 = parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[0].Intro.IndexOf(" to "));
                            }
                        }
                        
                        if (!parent.InningStatistics[parent.InningNumber].BowlingOrder.Contains(player))
                        {
                            if (OptionsManager.Instance.IsPCPL)
                            {
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("[ball=\"\"][i]The new bowler is " + player + ".[/i][/ball]");
                            }

                            else
                            {
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("The new bowler is " + player + ".");
                            }
                            
                            parent.InningStatistics[parent.InningNumber].BowlingOrder.Add(player);
                        }
                        else if (parent.Bowler.Name != prevBowler && parent.Bowler.Name != prevBowler2)
                        {
                            if (OptionsManager.Instance.IsPCPL)
                            {
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("[ball=\"\"][i]" + player + " will start a new spell.[/i][/ball]");
                            }

                            else
                            {
                                parent.InningStatistics[parent.InningNumber].Commentary.Add(player + " will start a new spell.");
                            }
                        }
                    }
                    else
                    {
                        // Second stage of the override: the clicked name leaves the batting team's
                        // Players list.
                        TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Remove(player);

                        GameInstance.NOPLn("REMOVED: " + player);
                    }

                    // Delivery follows on a plain click, or on the second click of the override.
                    // After the first override click the state stays for another choice.
                    if (!manualOverride || (manualOverride && stage > 1))
                    {
                        Ball.Instance.OneForOver = 0;

                        GameState state = new GameStateChooseDelivery();
                        state.Parent = parent;
                        
                        parent.RemoveState();

                        parent.State.Push(state);

                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Draws the bowler list, or a loader or waiting message when no choice is needed. While
        /// drawing each row it sets idx, player and the hover index for the row under the mouse,
        /// which a left click in ProcessInput then commits.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Quick simulation only shows the loader and never builds the list.
            if (parent.QuickSim)
            {
                Game.UpdateLoader(ms, true, 500, true);
                
                return;
            }
            
            // When another state is on top and no modal is showing, only the loader is drawn.
            if (!GameState.Modal && parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateChooseBowler))
            {
                if (!parent.QuickSim)
                {
                    Game.UpdateLoader(ms, true, 500, true);
                }

                return;
            }
            
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // Waiting overlays draw the match, dim it, and centre the message in a box across the
            // middle of the screen.
            if (waitingForBatsman)
            {
                parent.Display(ms);

                string str = "Waiting for " + parent.HostName + " to select batsmen...";
                
                OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, black);
                
                int[] extent = font.MeasureString(str);
                
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);
                
                Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                
                // The text is centred by half its measured width and height.
                font.DrawString(OpenGL.Width / 2 - extent[0] / 2, OpenGL.Height / 2 + extent[1] / 2, str, 0);
                
                return;
            }
            
            if (waitingForBowler)
            {
                parent.Display(ms);

                string str = "Waiting for " + parent.HostName + " to select a bowler...";
                
                OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, black);
                
                int[] extent = font.MeasureString(str);
                
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);
                
                Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                
                font.DrawString(OpenGL.Width / 2 - extent[0] / 2, OpenGL.Height / 2 + extent[1] / 2, str, 0);
                
                return;
            }
            
            // No list is drawn while a batter slot is empty, or when the bowling side's pick will
            // be made automatically.
            if (parent.InningStatistics[parent.InningNumber].Batter1.Length == 0 ||
                parent.InningStatistics[parent.InningNumber].Batter2.Length == 0 ||
                ((TeamManager.Instance.IsCPUBowling() || OptionsManager.Instance.Simulate) && !TeamManager.Instance.IsManagedBowling()) ||
                (TeamManager.Instance.IsManagedBowling() && parent.InningStatistics[parent.InningNumber].AutoBowlingLineup && (!parent.IsCareer || !parent.ShouldCaptainBowl)))
            {
                Game.UpdateLoader(ms, true, 500, true);
                
                return;
            }
            
            if (parent.State.Count == 0 ||
                parent.State.Peek().GetType() != typeof(GameStateChooseBowler))
            {
                Game.UpdateLoader(ms, true, 500, true);

                return;
            }

            // Unlike ProcessInput, this test applies the career captain rule only to the managed lineup.
            bool auto = (TeamManager.Instance.IsManagedBowling() && parent.InningStatistics[parent.InningNumber].AutoBowlingLineup && (!parent.IsCareer || !parent.ShouldCaptainBowl)) ||
                    ((parent.QuickSim || (TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())));
            
            if (auto)
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            
            // The background is a white box with the logo centred on it, then Game.black drawn
            // over both.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                    
            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
            
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833.0f, 644.0f);
            
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            
            Team team = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam];

            // The header follows stage: 0 for choosing the bowler, 1 or more for choosing who to
            // leave out.
            if (stage == 0)
            {
                GameStateMenu.DrawHeader("SELECT NEW BOWLER");
            }
            else
            {
                GameStateMenu.DrawHeader("SELECT PLAYER TO LEAVE OUT");
            }
            
            OpenGL.DrawButton(5, 5 + 40, OpenGL.Width - 5, OpenGL.Height - 5, normal);

            // Width and height of one character, used for column spacing and the hover box height.
            int[] size = font.MeasureString("P");
            
            // The list widget is built once and reused for every row. A FORM column is added for
            // series and tournaments.
            if (list == null)
            {
                if (parent.IsSeries || parent.IsTournament)
                {
                    list = new MenuListValueColumns(15,
                                                    0,
                                                    OpenGL.Width - 10,
                                                    size[0] - 2,
                                                    "",
                                                    0,
                                                    new string[] { "BOWLING", "STAMINA", "FORM" },
                                                    new float[3],
                                                    null);
                }

                else
                {
                    list = new MenuListValueColumns(15,
                                                    0,
                                                    OpenGL.Width - 10,
                                                    size[0] - 2,
                                                    "",
                                                    0,
                                                    new string[] { "BOWLING", "STAMINA" },
                                                    new float[2],
                                                    null);
                }
            }
            
            // Column headings are built once and placed from the list's column layout on that
            // frame. BOWLING sits at the first value column, and STAMINA and FORM one and two
            // column widths (plus 5 px each) to its right.
            if (option == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;
                                
                option = new MenuOption(x1 + 0, 50, x1 + width1, 75, "BOWLING", -1, true);
            }

            if (option2 == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;
                x1 += width1 + 5;
                
                option2 = new MenuOption(x1, 50, x1 + width1, 75, "STAMINA", -1, true);
            }
            
            if (option3 == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;
                x1 += (width1 + 5) * 2;
                
                option3 = new MenuOption(x1, 50, x1 + width1, 75, "FORM", -1, true);
            }
            
            // HAND, TYPE and PACE are placed right to left in front of BOWLING, 5 px apart. PACE
            // is sized to fit "FAST-MEDIUM" plus 10.
            if (option4 == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;
                
                x1 = option.x1 - 5 - width1;
                
                option4 = new MenuOption(x1, 50, x1 + width1, 75, "HAND", -1, true);
            }

            if (option5 == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;
                
                x1 = option4.x1 - 5 - (option4.x2 - option4.x1 + 1);
                
                option5 = new MenuOption(x1, 50, x1 + width1, 75, "TYPE", -1, true);
            }

            if (option6 == null)
            {
                int x1 = (list as MenuListValueColumns).ColumnStart;
                int width1 = (list as MenuListValueColumns).ColumnWidth;

                width1 = font.MeasureString("FAST-MEDIUM")[0] + 10;
                
                x1 = option5.x1 - 5 - width1;
                
                option6 = new MenuOption(x1, 50, x1 + width1, 75, "PACE", -1, true);
            }
            
            option.Draw(-1, ms);
            option2.Draw(-1, ms);
            option4.Draw(-1, ms);
            option5.Draw(-1, ms);
            option6.Draw(-1, ms);
            
            // The FORM heading is drawn only when the list has a FORM column.
            if (parent.IsSeries || parent.IsTournament)
            {
                option3.Draw(-1, ms);
            }
            
            // Row height is at most 40 px, shrunk so 11 rows fit below the header. Example: a 720
            // px screen gives 635 / 11 = 57, so 40.
            int height = Math.Min(40, (OpenGL.Height - 70 - 5 - 10) / 11);
            
            int indexx = -1;
            
            List<string> blacklist = new List<string>();
                    
            // Beach blacklist as in the automatic pick, except the last bowler is always listed
            // and the last over's bowler is not taken out. The hover test below still refuses
            // LastBowler.
            if (parent.Mode == GameInstance.GameMode.Beach)
            {
                if (!String.IsNullOrEmpty(parent.InningStatistics[parent.InningNumber].LastBowler) && !blacklist.Contains(parent.InningStatistics[parent.InningNumber].LastBowler))
                {
                    blacklist.Add(parent.InningStatistics[parent.InningNumber].LastBowler);
                }
                
                for (int j = 0; j < parent.InningStatistics[parent.InningNumber].BowlingOrder.Count; j++)
                {
                    if (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[j]].Over.Count < 2 &&
                        parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].BowlingOrder[j]].Over.Count > 0 &&
                        !blacklist.Contains(parent.InningStatistics[parent.InningNumber].BowlingOrder[j]))
                    {
                        blacklist.Add(parent.InningStatistics[parent.InningNumber].BowlingOrder[j]);
                    }
                }
                
                if (blacklist.Count < 2)
                {
                    for (int j = 0; j < TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Count; j++)
                    {
                        if (TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j] != TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper &&
                            !blacklist.Contains(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j]))
                        {
                            blacklist.Add(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[j]);
                        }
                    }
                }
            }
            
            // Per-bowler cap as in CanSelect. The hover test exempts Test mode and super overs
            // instead.
            int maxOvers = parent.MaximumOvers / (parent.Mode == GameInstance.GameMode.Beach ? 4 : 5);

            if (!String.IsNullOrEmpty(parent.DomesticLeague) && parent.DomesticLeague == "Australia ODI")
            {
                maxOvers = (int) Math.Max(1, Math.Floor(parent.MaximumOvers / 4.0f));
            }
            
            string prevBowler = "";
            
            // Refreshes the prevBowler cached on the innings statistics from the last over, as
            // CanSelect does.
            if (parent.InningStatistics[parent.InningNumber].Over.Count > 0)
            {
                for (int i = parent.InningStatistics[parent.InningNumber].Over.Count - 1; i >= 0; i--)
                {
                    for (int j = 0; j < parent.InningStatistics[parent.InningNumber].Over[i].Ball.Count; j++)
                    {
                        if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Length > 0)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to ") == -1) // This implies the ball is empty...
                            {
                                break;
                            }
                            
                            prevBowler = parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[i].Ball[j].Intro.IndexOf(" to "));

                            parent.InningStatistics[parent.InningNumber].prevBowler = prevBowler;
                            
                            break;
                        }
                    }
                    
                    break;
                }
            }
            
            // Cleared each frame so that only a row hovered now can be clicked.
            indexx = -1;
            idx = -1;
            
            for (int i = 0; i < team.Players.Count; i++)
            {
                // c truncates (skill - 10) / 20 toward zero, floored at 0. Skill below 30 gives 0,
                // so that row cannot be picked and shows no type labels. Example: skill 55 gives
                // 2.
                int c = (int) Math.Max(0, (PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).OriginalSkill - 10) / 20);
                float bowling = (PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).OriginalSkill / 100);
                // Stamina is shown out of 1 by dividing by 10, and bowling skill by dividing by
                // 100.
                float stamina = (PlayerDescriptionManager.Instance.List[team.Players[i]].Stamina / 10.0f);
                float skill = (PlayerDescriptionManager.Instance.List[team.Players[i]].BowlingForm);
                
                // The wicket keeper is never offered as a bowler.
                if (team.Players[i].CompareTo(parent.WicketKeeper.Name) == 0)
                {
                    c = 0;
                }
                
                (list as MenuListValueColumns).Text = team.Players[i];
                (list as MenuListValueColumns).ColumnValues[0] = bowling;
                (list as MenuListValueColumns).ColumnValues[1] = stamina;

                if (parent.IsSeries || parent.IsTournament)
                {
                    (list as MenuListValueColumns).ColumnValues[2] = skill;
                }

                (list as MenuListValueColumns).Y1 = 50 + 30 + i * height;
                (list as MenuListValueColumns).Y2 = 50 + 30 + i * height + 30;
                
                list.Index = i;
                
                // Text colour marks the last bowler first, then anyone at or past a fifth of the
                // overs, and everyone else in white.
                if (team.Players[i].CompareTo(parent.InningStatistics[parent.InningNumber].LastBowler) == 0)
                {
                    ((list as MenuListValueColumns).TextColour) = new Colour(0.50f, 0.00f, 0.00f, 1.00f);
                }
                
                else if (parent.InningStatistics[parent.InningNumber].Bowler[team.Players[i]].Over.Count >= parent.MaximumOvers / 5)
                {
                    ((list as MenuListValueColumns).TextColour) = new Colour(0.50f, 0.50f, 0.00f, 1.00f);
                }
                
                else
                {
                    ((list as MenuListValueColumns).TextColour) = new Colour(1.00f, 1.00f, 1.00f, 1.00f);
                }
                
                // A hovered row is selectable when the blacklist allows it and it is not the last
                // bowler (except in super overs). A human or manual-lineup side must be bowling, c
                // must be above 0, and the bowler must be under the cap; Test and super overs skip
                // the cap.
                if (list.MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    if (blacklist.Count == 0 || blacklist.Contains(team.Players[i]))
                    {
                        bool selectable = false;

                        if ((team.Players[i].CompareTo(parent.InningStatistics[parent.InningNumber].LastBowler) != 0 || parent.IsSuperOver) &&
                            (!TeamManager.Instance.IsCPUBowling() || (TeamManager.Instance.IsManagedBowling() && !parent.InningStatistics[parent.InningNumber].AutoBowlingLineup)))
                        {
                            if (c > 0)
                            {
                                if (parent.Mode == GameInstance.GameMode.Test || parent.InningStatistics[parent.InningNumber].Bowler[team.Players[i]].Over.Count < maxOvers ||
                                    parent.IsSuperOver)
                                {
                                    (list as MenuListValueColumns).Feed = true;
                                    // indexx drives the hover box, and idx with player is what a
                                    // left click commits.
                                    indexx = i;
                                    
                                    idx = i;

                                    player = team.Players[i];

                                    selectable = true;
                                }
                            }
                        }
                        
                        // A refused row clears the selection for a human-bowling side, so a click
                        // on it does nothing.
                        if (!selectable)
                        {
                            (list as MenuListValueColumns).Feed = false;
                            
                            if (!TeamManager.Instance.IsCPUBowling())
                            {
                                idx = -1;
                            }
                            
                            if (!TeamManager.Instance.IsCPUBowling())
                            {
                                indexx = -1;
                            }
                        }
                    }
                }
                
                list.Draw();
                
                // Labels for rows with c above 0. PACE comes from the bowler type. TYPE is swing
                // or seam for pace bowlers, whichever maximum is larger, or leg or off for
                // spinners. HAND comes from BowlingHand.
                if (c > 0)
                {
                    string hand = "";
                    string type = "";
                    string type2 = "";
                    
                    switch (PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).Type)
                    {
                        case PlayerDescription.BowlerType.Fast:
                        {
                            type2 = "fast";
                            
                            break;
                        }
                        
                        case PlayerDescription.BowlerType.FastMedium:
                        {
                            type2 = "fast-medium";
                            
                            break;
                        }
                        
                        case PlayerDescription.BowlerType.OffSpin:
                        case PlayerDescription.BowlerType.LegSpin:
                        {
                            type2 = "spin";
                            
                            break;
                        }
                        
                        case PlayerDescription.BowlerType.Medium:
                        {
                            type2 = "medium";
                            
                            break;
                        }

                        case PlayerDescription.BowlerType.MediumFast:
                        {
                            type2 = "medium-fast";
                            
                            break;
                        }
                    }
                    
                    switch (PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).Type)
                    {
                        case PlayerDescription.BowlerType.MediumFast:
                        case PlayerDescription.BowlerType.Fast:
                        case PlayerDescription.BowlerType.FastMedium:
                        case PlayerDescription.BowlerType.Medium:
                        {
                            PlayerDescription desc = PlayerDescriptionManager.Instance.List[team.Players[i]];
                            
                            // Ties go to seam, as in the pitch-factor choice during automatic
                            // scoring.
                            if (Math.Max(desc.MaxSwingLeg, desc.MaxSwingOff) > Math.Max(desc.MaxSeamLeg, desc.MaxSeamOff))
                            {
                                type = "swing";
                            }
                            else
                            {
                                type = "seam";
                            }
                            
                            break;
                        }
                        
                        case PlayerDescription.BowlerType.LegSpin:
                        {
                            type = "leg";
                            
                            break;
                        }
                        
                        case PlayerDescription.BowlerType.OffSpin:
                        {
                            type = "off";
                            
                            break;
                        }
                    }
                    
                    hand = PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).BowlingHand.ToString().ToUpper();

                    Colour nhilight2 = new Colour(0.75f, 1.00f, 0.75f, 1.00f);

                    // Label boxes span each heading's columns and sit 4 px inside the row.
                    GameStateMenu.DrawLabelFull(option4.x1, list.y1 + 4, option4.x2, list.y2 - 4, nhilight2);
                    GameStateMenu.DrawLabelFull(option5.x1, list.y1 + 4, option5.x2, list.y2 - 4, nhilight2);
                    GameStateMenu.DrawLabelFull(option6.x1, list.y1 + 4, option6.x2, list.y2 - 4, nhilight2);
                    
                    // Each label is centred under its heading by half its measured width.
                    GameState.DrawOutline((option4.x1 + option4.x2) / 2 - font.MeasureString(hand)[0] / 2, list.y1 + 7 + font.MeasureString("A")[1], hand, Colour.White, font);
                    GameState.DrawOutline((option5.x1 + option5.x2) / 2 - font.MeasureString(type.ToUpper())[0] / 2, list.y1 + 7 + font.MeasureString("A")[1], type.ToUpper(), Colour.White, font);
                    GameState.DrawOutline((option6.x1 + option6.x2) / 2 - font.MeasureString(type2.ToUpper())[0] / 2, list.y1 + 7 + font.MeasureString("A")[1], type2.ToUpper(), Colour.White, font);
                }
            }

            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            // Restarts the hover timer whenever the hovered row changes, including a change to
            // none.
            if (indexx != lastIdx)
            {
                lastIdx = indexx;
                hoverStart = DateTime.Now;
            }

            if (indexx != -1)
            {
                // Figures appear after 500 ms on one row, or at once while the right button is
                // held.
                if (SDL.RightButton || DateTime.Now.Subtract(hoverStart).TotalMilliseconds > 500)
                {

                    // The box opens 30 px right of the cursor, is 550 px wide and has room for two
                    // text lines.
                    int x1 = SDL.MouseX + 30;
                    int y1 = SDL.MouseY;
                    int x2 = x1 + 550;
                    int y2 = y1 + size[1] * 2 + 16;

                    // If the box would pass the bottom of the screen, it moves up by the overhang.
                    // Example: 20 px over moves both edges up 20.
                    if (y2 > OpenGL.Height)
                    {
                        y1 -= y2 - OpenGL.Height;
                        y2 -= y2 - OpenGL.Height;
                    }

                    GameStateMenu.DrawButton5(x1, y1, x2, y2, disable);

                    // Headings are 80 px apart and line up with the values drawn 15 px below them.
                    GameState.DrawOutline(x1 + 5, y1 + size[1] + 5, "OVERS", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 80, y1 + size[1] + 5, "MAIDENS", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 160, y1 + size[1] + 5, "RUNS", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 240, y1 + size[1] + 5, "WICKETS", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 320, y1 + size[1] + 5, "WD", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 400, y1 + size[1] + 5, "NB", Colour.Yellow, font);
                    GameState.DrawOutline(x1 + 5 + 480, y1 + size[1] + 5, "ECO", Colour.Yellow, font);

                    string bowlin = player;
                    
                    int innin = parent.InningNumber;
                    
                    // Uses player, the name saved for the hovered row, to look up this innings'
                    // figures.
                    BowlerStatistics bowler = parent.InningStatistics[innin].Bowler[bowlin];

                    GameState.DrawOutline(x1 + 5, y1 + 5 + size[1] + 15, bowler.OverSummary + "", Colour.White, font);
                    GameState.DrawOutline(x1 + 5 + 80, y1 + 5 + size[1] + 15, bowler.Maidens + "", Colour.White, font);
                    GameState.DrawOutline(x1 + 5 + 160, y1 + 5 + size[1] + 15, bowler.Runs + "", Colour.White, font);
                    GameState.DrawOutline(x1 + 5 + 240, y1 + 5 + size[1] + 15, bowler.Wickets + "", Colour.White, font);
                    GameState.DrawOutline(x1 + 5 + 320, y1 + 5 + size[1] + 15, bowler.Wides + "", Colour.White, font);
                    GameState.DrawOutline(x1 + 5 + 400, y1 + 5 + size[1] + 15, bowler.NoBalls + "", Colour.White, font);
                    // Economy is shown with two decimal places.
                    GameState.DrawOutline(x1 + 5 + 480, y1 + 5 + size[1] + 15, bowler.Economy.ToString("f2"), Colour.White, font);
                }
            }
            
            // The fade-in starts once, on the first frame that reaches the full list.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }
    }
}
