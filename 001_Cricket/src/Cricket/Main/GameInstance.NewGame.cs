/*
 * Starts a fresh match and exposes a few match-level values. NewGame first cancels any running
 * simulation and resets flags. It then sets the ball, pitch, field, clouds and rough for the
 * chosen mode, rebuilds the fielder sprites, and resets the day, over and innings counters. Last,
 * it creates the first innings record, calls NewInning and, for managed sides, copies management
 * settings through CopyManagementOptions. That copy needs inningStatistics and inningNumber to be
 * set first. The properties below give innings and player counts per mode and a list read from
 * share.idx.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Main.GameObject;
using Cricket.Main;
using Cricket.Utility.Maths;
using Resources.Models;
using Resources.Sprites;
using Utility.Graphics;
using System.IO;
using Cricket;
using Utility.Input;
namespace Cricket.Main
{
    /// <summary>
    /// Game Instance
    /// </summary>
    public partial class GameInstance
    {
        /// <summary>
        /// Resets match state in a fixed order. The innings record at index 0 must exist before
        /// NewInning runs, and CopyManagementOptions reads the innings array built here, so these
        /// steps must stay after the array allocation.
        /// </summary>
        public void NewGame()
        {
            IsSuperOver = false;
           // A new value from the current clock's ticks (100 ns units) marks each new game; two
           // calls within the same tick would give the same value.
           UniqueID = DateTime.Now.Ticks;
            
            /*
             * If we are in the process of simulating
             */
            if(GameInstance.Suite != null)
            {
                // Suite is static, so an open suite from a previous game is closed before any
                // state is reset.
                GameInstance.Suite.Close(false);
            }
            // splitCount is cleared on every path; the IsSplit check below clears SplitCount as
            // well.
            splitCount = 0;
            OptionsManager.Instance.Simulate = false;
            QuickSim = false;

            // Reset to -1 here, and dlTargetRuns gets the same value at the end of the method.
            this.DuckworthLewisRuns = -1;

            /*
             * If we are not completing a competition then
             * load the list of players into the player manager and
             * restart from the beginning. This will allow members to
             * hotswap players in and out without taking other peoples
             * performance into account.
             */
            if (!this.isTournament && !this.isSeries)
            {
                // The player database path is built from APPFOLDER with backslash separators.
                PlayerDescriptionManager.Instance.Load(APPFOLDER + "\\data\\players.bdb");
            }

            /*
             * Select appropriate ball
             */
            OptionsManager.Instance.BallColour = 2;
            // Overrides the default colour set just above for the listed modes; any other mode
            // keeps the default.
            switch (mode)
            {
                // Slog and HongKongSixes share one branch and end with the same value as Beach.
                case GameInstance.GameMode.Slog:
                case GameInstance.GameMode.HongKongSixes:
                    OptionsManager.Instance.BallColour = 1;
                    break;
                case GameInstance.GameMode.Beach:
                    OptionsManager.Instance.BallColour = 1;
                    break;
                case GameInstance.GameMode.Test:
                    OptionsManager.Instance.BallColour = 0;
                    break;
                case GameInstance.GameMode.T20:
                    OptionsManager.Instance.BallColour = 2;
                    break;
                case GameInstance.GameMode.OneDay:
                    OptionsManager.Instance.BallColour = 2;
                    break;
                default:
                    break;
            }


           

            if (IsSplit)
            {
                this.SplitCount = 0;
            }

            
            /*
             * Build new pitch from generators when competing in a series or tournament,
             * ignore this if we are testing
             */
            if (!test && mode != GameMode.None && this.PitchDescription != null)
            {
                if (this.IsSeries || this.IsTournament)
                {
                    // A new pitch texture is generated from PitchDescription, and the pitch
                    // spritesheet is reloaded so the new texture is picked up.
                    this.PitchDescription.GeneratePitch(GameInstance.APPFOLDER + "\\textures\\pitch.png", false, false, OptionsManager.Instance.QuickSimulation, this.Mode);
                    SpritesheetManager.Instance.ReloadSpritesheet(GameInstance.APPFOLDER + "\\textures\\set_pitch.ss");
                    // Field and clouds are built only when nothing is being simulated (no quick
                    // sim, career play or simulate flags), or when either current team contains
                    // the user's player, so background matches skip this cost.
                    if (!(OptionsManager.Instance.QuickSimulation || this.CareerPlaying || this.SimulateUntilGame || this.SimulateFromStart) || this.IsPlayerInTeam(TeamManager.Instance.BattingTeam) || this.IsPlayerInTeam(TeamManager.Instance.BowlingTeam))
                    {
                        Field.Instance.Generate(this.PitchDescription, false, Mode);
                        // Both cloud factors grow as it gets colder below 40 and as humidity
                        // rises. Example: Temperature 20 and Humidity 50 give (20/20 + 0.5) = 1.5
                        // and (20/25 + 0.5) = 1.3; at 40 or above the temperature part is 0. The
                        // size arguments are 2^8 = 256.
                        clouds = new Clouds(50000, (int)Math.Pow(2, 8), (int)Math.Pow(2, 8), ((Math.Max(0f, 40f - Pitch.Instance.Description.Temperature) / 20f + Pitch.Instance.Description.Humidity / 100f)) * 1f, ((Math.Max(0f, 40f - Pitch.Instance.Description.Temperature) / 25f + Pitch.Instance.Description.Humidity / 100f)) * 1f, OptionsManager.Instance.QuickSimulation);
                        clouds.Update(this.camera, 1f);
                    }
                }
            }
            // Runs on every path, so a game outside a series or tournament still reloads the pitch
            // spritesheet; in the series branch it reloads a second time.
            SpritesheetManager.Instance.ReloadSpritesheet(GameInstance.APPFOLDER + "\\textures\\set_pitch.ss");
            /*
             * Build new rough
             */
            {
                // Every rough cell is cleared to zero wear and given a random position offset and
                // one of four image indices.
                for (int roughX = 0; roughX < GameInstance.ROUGH_W; roughX++)
                {
                    for (int roughY = 0; roughY < GameInstance.ROUGH_H; roughY++)
                    {
                        // Cell size is integer division, so PITCH_WIDTH must be at least ROUGH_W
                        // and ROUGH_H, or the modulo below divides by zero.
                        int pX = (PitchDescription.PITCH_WIDTH / ROUGH_W);
                        int pY = (PitchDescription.PITCH_WIDTH / ROUGH_H);
                        this.rough[roughX, roughY] = 0.0f;
                        // rnd.Next() is non-negative, so the offset spans -pX/2 to -pX/2 + pX - 1.
                        // Example: pX = 10 gives an offset from -5 to 4.
                        this.roughOfs[roughX, roughY, 0] = -pX / 2 + (rnd.Next() % pX);
                        this.roughOfs[roughX, roughY, 1] = -pY / 2 + (rnd.Next() % pY);
                        // Image index is 0 to 3.
                        this.roughImg[roughX, roughY] = (rnd.Next() % 4);
                    }
                }
            }

            /*
             * Load Player Sprites
             */
            if (this.fielder == null || this.Fielders != this.fielder.Length)
            {
                // Fielders are rebuilt only when the array is missing or the fielder count
                // changed; otherwise the existing Player objects, with their animation state, are
                // kept.
                fielder = new Player[this.Fielders];

                for (int i = 0; i < this.Fielders; i++)
                {
                    this.fielder[i] = new Player();
                    this.fielder[i].Sheet = "fielder";
                    this.fielder[i].Sprite = "fielder";

                    AnimatedModel model = null;
                    model = ModelCache.FetchModel("fielder");
                    // The animation name depends on whether a "fielder" model is cached: "run"
                    // with a model, "run_right" without one.
                    if (model == null)
                    {
                        this.fielder[i].Animation = "run_right";
                    }
                    else
                    {
                        this.fielder[i].Animation = "run";
                    }
                    this.fielder[i].Frame = 0;
                }
            }

            // The Test flag on all fielders, both batsmen, the bowler and the keeper is set to
            // match the mode. Null entries are skipped, so players that do not exist yet are left
            // alone.
            if (this.mode == GameMode.Test)
            {
                for (int i = 0; i < this.Fielders; i++)
                {
                    if (fielder != null && fielder[i] != null)
                    {
                        this.fielder[i].Test = true;
                    }
                }

                if (this.batsman != null && this.batsman[0] != null)
                {
                    this.batsman[0].Test = true;
                }
                if (this.batsman != null && this.batsman[1] != null)
                {
                    this.batsman[1].Test = true;
                }
                if (this.bowler != null)
                {
                    this.bowler.Test = true;
                }
                if (this.wicketKeeper != null)
                {
                    this.wicketKeeper.Test = true;
                }
            }
            else
            {
                for (int i = 0; i < this.Fielders; i++)
                {
                    if (fielder != null && fielder[i] != null)
                    {
                        this.fielder[i].Test = false;
                    }
                }

                if (this.batsman != null && this.batsman[0] != null)
                {
                    this.batsman[0].Test = false;
                }
                if (this.batsman != null && this.batsman[1] != null)
                {
                    this.batsman[1].Test = false;
                }
                if (this.bowler != null)
                {
                    this.bowler.Test = false;
                }
                if (this.wicketKeeper != null)
                {
                    this.wicketKeeper.Test = false;
                }
            }


            /*
             * Game variables:
             * inningNumber = Inning
             * day = day
             * inningStatistics contains all the relevant statistic info on the innings.
             */
            if (mode == GameInstance.GameMode.Test)
            {
                // Test mode replaces the ball singleton after clearing both model references on
                // the old one, and resets ball age, innings breaks, the clock (10:30:00) and pitch
                // deterioration. Limited-overs modes leave these as they were.
                Ball.Instance.Model = null;
                Ball.Instance.Model2 = null;
                Ball.Instance = new Ball();
                ballAge = 0;

                this.inningBreak = 0;
                this.lastInningBreak = 0;

                // Test matches count days from 1, while other modes use day 0.
                day = 1;
                dayStart = 1;
                commentaryStart = 0;
                inningNumberStart = 0;
                inningNumber = 0;
                overStart = 0;
                leftOver = 0;
                over = 1;
                // The array holds four innings in Test mode and two in any other mode; IsSuperOver
                // was cleared above, so a new game always starts with the two-innings layout
                // outside Test.
                inningStatistics = new InningStatistics[4];

                TimeManager.Instance.SetTime(10, 30, 0);
                deteriorate = 0.0f;

            }
            else
            {
                day = 0;
                leftOver = 0;
                over = 1;
                dayStart = 1;
                commentaryStart = 0;
                inningNumberStart = 0;
                inningStatistics = new InningStatistics[2];
            }

            // Water on the field is reset on every path.
            Field.Instance.ResetWater();

            /*
             * Create inningStatistics for this inning!
             */
            inningNumber = 0;
            // The first innings record is created before NewInning, with its BattingList pointing
            // at the batting team's Players collection rather than a separate list.
            inningStatistics[inningNumber] = new InningStatistics();
            inningStatistics[inningNumber].BattingList = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players;
            inningStatistics[inningNumber].Start();
            
            NewInning();

            // Management settings are copied only when the user manages the batting or bowling
            // side.
            if (TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling())
            {
                CopyManagementOptions();
            }
            
            // Clouds are built again here, under the same formula, whenever a mode is set, nothing
            // is being simulated, career play is off and a pitch description exists; this replaces
            // any clouds built in the series branch.
            started = true;
            /* Generate clouds!
             * 
             */
           
            if (mode != GameMode.None && !SimulateFromStart && !SimulateUntilGame && Pitch.Instance.Description != null && !OptionsManager.Instance.QuickSimulation && !this.CareerPlaying)
            {
                clouds = new Clouds(50000, (int)Math.Pow(2, 8), (int)Math.Pow(2, 8), ((Math.Max(0f, 40f - Pitch.Instance.Description.Temperature) / 20f + Pitch.Instance.Description.Humidity / 100f)) * 1f, ((Math.Max(0f, 40f - Pitch.Instance.Description.Temperature) / 25f + Pitch.Instance.Description.Humidity / 100f)) * 1f, OptionsManager.Instance.QuickSimulation);
                clouds.Update(this.camera, 1f);
            }
            dlTargetRuns = -1;
            // Gamepad input is switched off at the end of every new game.
            SDL.UseGamepad = false;
        }

        /// <summary>
        /// Carries the user's management choices (scalar settings and per-key dictionaries) into
        /// the current innings from an earlier innings, and returns without change when there is no
        /// earlier source.
        /// </summary>
        public void CopyManagementOptions()
        {
            int copy = -1;
            // Outside Test mode the source is always the previous innings. Scalar settings are
            // overwritten, but dictionary entries are only added when the key is missing, so
            // per-key values already set for this innings win. Example: inningNumber 1 copies from
            // inning 0.
            if (this.mode != GameInstance.GameMode.Test && this.inningNumber > 0)
            {
                this.inningStatistics[this.inningNumber].GenericManage = this.inningStatistics[this.inningNumber - 1].GenericManage;
                this.inningStatistics[this.inningNumber].ManagePlayer = this.inningStatistics[this.inningNumber - 1].ManagePlayer;
                this.inningStatistics[this.inningNumber].AutoBowlingLineup = this.inningStatistics[this.inningNumber - 1].AutoBowlingLineup;
                this.inningStatistics[this.inningNumber].AutoBattingLineup = this.inningStatistics[this.inningNumber - 1].AutoBattingLineup;
                this.inningStatistics[this.inningNumber].AutoFielding = this.inningStatistics[this.inningNumber - 1].AutoFielding;
                this.inningStatistics[this.inningNumber].AutoDecisions = this.inningStatistics[this.inningNumber - 1].AutoDecisions;
                this.inningStatistics[this.inningNumber].FieldAggression = this.inningStatistics[this.inningNumber - 1].FieldAggression;
                this.inningStatistics[this.inningNumber].BattingAggression = this.inningStatistics[this.inningNumber - 1].BattingAggression;
                this.inningStatistics[this.inningNumber].BowlingAggression = this.inningStatistics[this.inningNumber - 1].BowlingAggression;
                this.inningStatistics[this.inningNumber].RunningAggression = this.inningStatistics[this.inningNumber - 1].RunningAggression;
                this.inningStatistics[this.inningNumber].BowlingLine = this.inningStatistics[this.inningNumber - 1].BowlingLine;
                this.inningStatistics[this.inningNumber].BowlingLength = this.inningStatistics[this.inningNumber - 1].BowlingLength;
                this.inningStatistics[this.inningNumber].KeepStrike = this.inningStatistics[this.inningNumber - 1].KeepStrike;
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sBattingAggression.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sBattingAggression.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sBattingAggression.Add(key, this.inningStatistics[this.inningNumber - 1].sBattingAggression[key]);
                    }
                }
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sRunningAggression.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sRunningAggression.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sRunningAggression.Add(key, this.inningStatistics[this.inningNumber - 1].sRunningAggression[key]);
                    }
                }
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sKeepStrike.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sKeepStrike.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sKeepStrike.Add(key, this.inningStatistics[this.inningNumber - 1].sKeepStrike[key]);
                    }
                }
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sBowlingAggression.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sBowlingAggression.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sBowlingAggression.Add(key, this.inningStatistics[this.inningNumber - 1].sBowlingAggression[key]);
                    }
                }
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sBowlingLine.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sBowlingLine.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sBowlingLine.Add(key, this.inningStatistics[this.inningNumber - 1].sBowlingLine[key]);
                    }
                }
                foreach (string key in this.inningStatistics[this.inningNumber - 1].sBowlingLength.Keys)
                {
                    if (!this.inningStatistics[this.inningNumber].sBowlingLength.ContainsKey(key))
                    {
                        this.inningStatistics[this.inningNumber].sBowlingLength.Add(key, this.inningStatistics[this.inningNumber - 1].sBowlingLength[key]);
                    }
                }
            }
            else // Let's see if this team has already batted in an earlier innings! We can then copy their settings from that inning over
            {
                // Test mode, or innings 0, searches from innings 0 upward for the first earlier
                // innings whose Team1 compares equal to the current one; at innings 0 the loop
                // does not run, so copy stays -1.
                for(int i = 0; i < this.inningNumber; i++)
                {
                    if(this.inningStatistics[i].Team1.CompareTo(this.inningStatistics[this.inningNumber].Team1) == 0)
                    {
                        // The first match wins. Example: in Test innings 3 this is innings 1 if
                        // Team1 matches there, even when a later innings also matches.
                        copy = i;
                        break;
                    }
                }
                // Break out if we don't have any data..
                if (copy == -1)
                {
                    return;
                }
                this.inningStatistics[this.inningNumber].GenericManage = this.inningStatistics[copy].GenericManage;
                this.inningStatistics[this.inningNumber].ManagePlayer = this.inningStatistics[copy].ManagePlayer;
                this.inningStatistics[this.inningNumber].AutoBowlingLineup = this.inningStatistics[copy].AutoBowlingLineup;
                this.inningStatistics[this.inningNumber].AutoBattingLineup = this.inningStatistics[copy].AutoBattingLineup;
                this.inningStatistics[this.inningNumber].AutoFielding = this.inningStatistics[copy].AutoFielding;
                this.inningStatistics[this.inningNumber].AutoDecisions = this.inningStatistics[copy].AutoDecisions;
                this.inningStatistics[this.inningNumber].FieldAggression = this.inningStatistics[copy].FieldAggression;
                this.inningStatistics[this.inningNumber].BattingAggression = this.inningStatistics[copy].BattingAggression;
                this.inningStatistics[this.inningNumber].BowlingAggression = this.inningStatistics[copy].BowlingAggression;
                this.inningStatistics[this.inningNumber].RunningAggression = this.inningStatistics[copy].RunningAggression;
                this.inningStatistics[this.inningNumber].BowlingLine = this.inningStatistics[copy].BowlingLine;
                this.inningStatistics[this.inningNumber].BowlingLength = this.inningStatistics[copy].BowlingLength;
                this.inningStatistics[this.inningNumber].KeepStrike = this.inningStatistics[copy].KeepStrike;
                // Unlike the branch above, keys are added without a presence check, so the target
                // dictionaries are expected not to hold these keys yet.
                foreach(string key in this.inningStatistics[copy].sBattingAggression.Keys)
                {
                    this.inningStatistics[this.inningNumber].sBattingAggression.Add(key, this.inningStatistics[copy].sBattingAggression[key]);
                }
                foreach (string key in this.inningStatistics[copy].sRunningAggression.Keys)
                {
                    this.inningStatistics[this.inningNumber].sRunningAggression.Add(key, this.inningStatistics[copy].sRunningAggression[key]);
                }
                foreach (string key in this.inningStatistics[copy].sKeepStrike.Keys)
                {
                    this.inningStatistics[this.inningNumber].sKeepStrike.Add(key, this.inningStatistics[copy].sKeepStrike[key]);
                }
                foreach (string key in this.inningStatistics[copy].sBowlingAggression.Keys)
                {
                    this.inningStatistics[this.inningNumber].sBowlingAggression.Add(key, this.inningStatistics[copy].sBowlingAggression[key]);
                }
                foreach (string key in this.inningStatistics[copy].sBowlingLine.Keys)
                {
                    this.inningStatistics[this.inningNumber].sBowlingLine.Add(key, this.inningStatistics[copy].sBowlingLine[key]);
                }
                foreach (string key in this.inningStatistics[copy].sBowlingLength.Keys)
                {
                    this.inningStatistics[this.inningNumber].sBowlingLength.Add(key, this.inningStatistics[copy].sBowlingLength[key]);
                }
            }
        }

        /// <summary>
        /// Plain read/write access to the lastHand field.
        /// </summary>
        public PlayerDescription.HandType LastHand
        {
            get
            {
                return this.lastHand;
            }
            set
            {
                this.lastHand = value;
            }
        }

        /// <summary>
        /// Returns the field's list reference itself, so callers that change it change this
        /// instance's data.
        /// </summary>
        public List<float> WicketsSkill
        {
            get
            {
                return wicketsSkill;
            }
        }

        /// <summary>
        /// Returns the list held in the wicketsRuns field, so changes made through it show up in
        /// the instance.
        /// </summary>
        public List<int> WicketsRuns
        {
            get
            {
                return wicketsRuns;
            }
        }

        /// <summary>
        /// Four innings for Test or a super over, two for any other case.
        /// </summary>
        public int ExpectedInnings
        {
            get
            {
                if (this.Mode == GameMode.Test)
                {
                    return 4;
                }
                if (this.IsSuperOver)
                {
                    return 4;
                }
                return 2;
            }
        }

        /// <summary>
        /// 11 by default, 5 for Beach and 6 for HongKongSixes; the Pro40 branch gives the same 11
        /// as the default.
        /// </summary>
        public int Expected
        {
            get
            {
                int ret = 11;
                if(this.Mode == GameMode.Pro40)
                {
                    ret = 11;
                }
                else if(this.Mode == GameMode.Beach)
                {
                    ret = 5;
                }
                else if (this.Mode == GameMode.HongKongSixes)
                {
                    ret = 6;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the lines of share.idx, one string per line. The path is relative, so it
        /// resolves against the current working directory.
        /// </summary>
        public List<string> GetProcessedShare()
        {
            // Creates an empty file on first use so the read below does not fail; an empty file
            // gives an empty list.
            if(!File.Exists("share.idx"))
            {
                FileStream S = File.Create("share.idx");
                S.Close();
            }
            string[] IDS = File.ReadAllLines("share.idx");
            List<string> Ret = new List<string>();
            foreach(string en in IDS)
            {
                Ret.Add(en);
            }
            return Ret;
        }
    }
}
