/*
 * Entry point to batting net practice; it does all its work on the first ProcessInput call. It
 * first loads the batting tutorial save into a throwaway GameInstance in test mode and logs any
 * failure. It then sets the parent's practice and simulation flags, loads the same save into the
 * parent for batting practice, clears the state stack and resets the first batsman and the ball.
 * Finally it pushes one next screen, a tournament view, delivery choice or bowler choice,
 * depending on the loaded innings. ProcessVisual draws nothing.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Cricket.Utility.Maths;
using Utility.Graphics;
using Utility.Input;
using Resources;
using Resources.Sprites;
using Resources.Models;
using Resources.Fonts;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Net Practice.
    /// </summary>
    public class GameStateNetPractice : GameStateMenu
    {
        /// <summary>
        /// Initializes a new instance of the GameStateNetPractice.
        /// </summary>
        public GameStateNetPractice()
            : base()
        {
            this.ao = true;
        }

        /// <summary>
        /// Nothing
        /// </summary>
        public void ProcessNone()
        {
            return;
        }

        /// <summary>
        /// Process Input, and update all states.
        /// </summary>
        /// <param name="ms">Time in Milliseconds since last update.</param>
        public override void ProcessInput(float ms)
        {
            if (ao)
            {
                // The parent's state stack is held here so it can be stored in
                // OptionsManager.Instance.GameState once the trial load is done.
                Stack<GameState> temp = parent.State;
                GameInstance temp2 = new GameInstance();

                try
                {
                    temp2.Test = true;
                    // Test is set to true only around the trial load.
                    temp2.LoadGame(".\\tutorials\\batting.sv", true, GameInstance.PracticeMode.None);
                    temp2.Test = false;
                    this.parent.length = Ball.LengthState.Any;
                    this.parent.line = Ball.LineState.Any;
                    this.parent.QuickSim = false;
                    this.parent.QuickSimEnd = -1;
                    this.parent.QuickSimInn = -1;
                }
                catch (Exception err)
                {
                    // A failure of the trial load is written out only when VERBOSE is on; the real
                    // load below runs either way.
                    if (GameInstance.VERBOSE) GameInstance.NOPLn(err.Message);
                    if (GameInstance.VERBOSE) GameInstance.NOPLn(err.StackTrace);
                    if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE) GameInstance.NOPLn(err.StackTrace);
                }

                OptionsManager.Instance.GameState = temp;
                this.parent.netHistory.Clear();
                this.parent.SimulateUntilGame = false;
                OptionsManager.Instance.Simulate = false;
                this.parent.SimulateFromStart = false;
                this.parent.QuickSim = false;
                this.parent.isPracticing = GameInstance.PracticeMode.Batting;
                // The real load, into the parent, in batting practice mode.
                this.parent.LoadGame(".\\tutorials\\batting.sv", false, GameInstance.PracticeMode.Batting);
                parent.RemoveAllStates();
                this.parent.IsPracticing = GameInstance.PracticeMode.Batting;
                this.parent.Batsman[0].Hit = 0;
                this.parent.Batsman[0].Faced = 0;
                // The old ball's models are cleared before a fresh Ball replaces the shared
                // instance.
                Ball.Instance.Model = null;
                Ball.Instance.Model2 = null;
                Ball.Instance = new Ball();

                // A negative innings number is raised to 0 so it can index InningStatistics below.
                if (parent.InningNumber < 0)
                {
                    parent.InningNumber = 0;
                }

                // Tournament or series without batters yet: show the overview.
                if (parent.IsTournament || parent.IsSeries)
                {
                    // && binds tighter than ||, so the last test needs both batter lists to be
                    // empty. The null checks come first, so the lookups after them never read a
                    // null entry.
                    if (parent.InningStatistics == null ||
                        parent.InningStatistics[parent.InningNumber] == null ||
                        parent.InningStatistics[parent.InningNumber].Batter1.Length == 0 && parent.InningStatistics[parent.InningNumber].Batter2.Length == 0)
                    {
                        parent.AddState(new GameStateTournamentView(), false);
                        return;
                    }
                }

                // An over is already under way: continue with the next delivery.
                if (parent.InningStatistics[parent.InningNumber].CurrentOver != null && parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count > 0)
                {
                    // Each branch returns, so only one next state is added.
                    parent.AddState(new GameStateChooseDelivery(), false);
                    return;
                }

                parent.AddState(new GameStateChooseBowler(), false);
            }
        }

        /// <summary>
        /// Process Visual, and Render all models, menus and other graphics to the frame buffer.
        /// </summary>
        /// <param name="ms">Time in Milliseconds since last update.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
        }

    }//class
}//namespace
