/*
 * Runs the coin toss that decides which team chooses to bat or field, then moves on to
 * GameStateVersus or GameStateChooseBatOrField. When TeamManager reports a simulated match, the
 * first ProcessInput settles the toss at once and replaces this state with GameStateVersus.
 * Otherwise the player clicks HEADS or TAILS. The winner is then drawn with odds that depend on
 * which sides the computer controls, and the result is shown until the next key or mouse press.
 * The done flag switches both ProcessInput and ProcessVisual from the calling phase to the result
 * phase.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Cricket.Main;
using Cricket.Utility.Maths;
using Resources.Sprites;
using Resources.Fonts;
using Font = Resources.Fonts.Font;
using Cricket.Main.GameObject;

using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    class GameStateToss : GameStateMenu
    {
        bool done = false;

        List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Shared by all instances and seeded once from the clock, so repeated tosses within one
        /// run continue a single random sequence.
        /// </summary>
        static MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

        bool wait = true;
        bool animate = true;

        public GameStateToss()
        {
            this.CreateMenu();
            // Arms the one-time simulated toss in ProcessInput, which clears the flag before
            // acting.
            this.ao = true;
        }

        private void CreateMenu()
        {
            this.option = new List<MenuOption>();
            int a = 20 + (OpenGL.Height - 20) / 2 - 32;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, a, OpenGL.Width / 2 + 100, a + 30, "HEADS", 0, false));
            a += 35;
            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, a, OpenGL.Width / 2 + 100, a + 30, "TAILS", 1, false));
        }

        /// <summary>
        /// Picks the winner with even odds and always lets the computer make the bat-or-field
        /// choice. It does not touch done or the menu.
        /// </summary>
        public void Auto()
        {
            if (GameStateToss.r.NextDouble() > 0.5)
            {
                TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                TeamManager.Instance.MakeCPUChoose();
            }
            else
            {
                TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                TeamManager.Instance.MakeCPUChoose();
            }
        }

        public override void ProcessInput(float ms)
        {
            // Rebuilds the menu and queues the entry animation again when the first option has
            // been moved left of the screen.
            if (this.option[0].x1 < 0 && !this.animate)
            {
                this.CreateMenu();
                this.animate = true;
            }

            if (this.ao && TeamManager.Instance.IsSimulated())
            {
                this.ao = false;

                bool cpubat = TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] == TeamManager.Control.CPU;
                bool cpubow = TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] == TeamManager.Control.CPU;

                // Both sides are computer-controlled and neither is managed: the toss is even, and
                // the computer chooses for whichever side wins.
                if (TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] == TeamManager.Control.CPU && TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] == TeamManager.Control.CPU
                    && !TeamManager.Instance.IsManagedBatting() && !TeamManager.Instance.IsManagedBowling())
                {
                    if (GameStateToss.r.NextDouble() > 0.5)
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                        TeamManager.Instance.MakeCPUChoose();
                    }
                    else
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                        TeamManager.Instance.MakeCPUChoose();
                    }
                }
                else if (cpubat)
                {
                    // Computer bats: the bowling team wins when the draw exceeds 0.10, about 90%
                    // of the time, and MakeCPUChoose runs only when the batting team wins. This
                    // branch is also taken when both sides are CPU but one of them is managed.
                    if (r.NextDouble() > 0.10f)
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                    }
                    else
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                        TeamManager.Instance.MakeCPUChoose();
                    }
                }
                else if (cpubow)
                {
                    // Computer bowls: this mirrors the branch above, so the other side again wins
                    // about 90% of the time and the computer chooses only on its own 10% win.
                    if (r.NextDouble() < 0.10f)
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                        TeamManager.Instance.MakeCPUChoose();
                    }
                    else
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                    }
                }
                else
                {
                    // No computer side: the toss is even and no automatic choice is made.
                    if (GameStateToss.r.NextDouble() > 0.5)
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                    }
                    else
                    {
                        TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                    }
                }

                this.done = true;
                parent.RemoveState();
                // Parent is set by hand because the state is pushed straight onto parent.State
                // instead of through AddState.
                GameState toSummary = new GameStateVersus();
                toSummary.Parent = parent;
                parent.State.Push(toSummary);
                return;
            }
            else if (!this.done)
            {
                // Every option is tested, so the last hovered one wins; -1 means nothing is
                // hovered.
                this.aq = -1;
                for (int i = 0; i < this.option.Count; i++)
                {
                    if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.aq = this.option[i].Index;
                    }
                }

                if (SDL.LeftButton && this.aq != -1)
                {
                    // Waits for release so the click acts only once.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    switch (this.aq)
                    {
                        // HEADS and TAILS are handled alike; the call itself has no effect on the
                        // result.
                        case 0:
                        case 1:
                            bool cpubat = TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] == TeamManager.Control.CPU && !TeamManager.Instance.IsManagedBatting();
                            bool cpubow = TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] == TeamManager.Control.CPU && !TeamManager.Instance.IsManagedBowling();
                            // advantage is true only when both sides are computer-controlled and
                            // unmanaged; in that case no exit animation runs here.
                            bool advantage = TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] == TeamManager.Control.CPU && !TeamManager.Instance.IsManagedBatting() &&
                                TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] == TeamManager.Control.CPU && !TeamManager.Instance.IsManagedBowling();

                            if (!advantage)
                                GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                            if (advantage)
                            {
                                // Remainders 5 to 9 of r.Next() % 10 give the toss to the bowling
                                // team, an even split.
                                if (r.Next() % 10 > 4)
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                                }
                                else
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                                }
                                TeamManager.Instance.MakeCPUChoose();
                            }
                            else if (cpubat || cpubow)
                            {
                                // Remainders 2 to 9, about 80%, give the toss to the team opposite
                                // the one IsCPUBatting indicates. On 0 or 1 that team wins instead
                                // and the computer chooses.
                                if (r.Next() % 10 > 1)
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.IsCPUBatting() ? TeamManager.Instance.BowlingTeam : TeamManager.Instance.BattingTeam;
                                }
                                else
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.IsCPUBatting() ? TeamManager.Instance.BattingTeam : TeamManager.Instance.BowlingTeam;
                                    TeamManager.Instance.MakeCPUChoose();
                                }
                            }
                            else
                            {
                                // Neither side is computer-controlled: an even split with no
                                // automatic choice.
                                if (r.Next() % 10 > 4)
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.BattingTeam;
                                }
                                else
                                {
                                    TeamManager.Instance.WonToss = TeamManager.Instance.BowlingTeam;
                                }
                            }
                            // Enters the result phase. The button was already released above, so
                            // leaving the screen needs a fresh press.
                            this.done = true;

                            break;
                    }
                }
                return;
            }

            // Reached only once done is set and outside the simulated path. Waits until every key
            // and button is released before changing state.
            if (SDL.KeyPressed || SDL.RightButton || SDL.LeftButton)
            {
                while (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
                {
                    SDL.Update();
                }
                // The winner's Control name is lowercased and searched. For example, HumanKeyboard
                // gives humankeyboard and leads to the bat-or-field choice, while a name
                // containing neither human nor manage, such as CPU, goes straight to
                // GameStateVersus.
                if (TeamManager.Instance.Controls[TeamManager.Instance.WonToss].ToString().ToLower().IndexOf("human") != -1 || TeamManager.Instance.Controls[TeamManager.Instance.WonToss].ToString().ToLower().IndexOf("manage") != -1)
                {
                    parent.RemoveState();
                    parent.AddState(new GameStateChooseBatOrField(), false);
                }
                else
                {
                    parent.RemoveState();
                    parent.AddState(new GameStateVersus(), false);
                }
            }
        }
        public override void ProcessVisual(float ms, float ms2)
        {
            // Nothing is drawn for simulated matches or while the parent is showing a summary.
            if (TeamManager.Instance.IsSimulated() || parent.IsSummary)
            {
                return;
            }
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font lucidiaBlue = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour boxColour = new Colour(0.050f, 0.310f, 0.380f, 0.6f);
            Colour subBoxColour = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int[] h;

            h = lucidiaBlue.MeasureString("COIN TOSS");
            GameStateMenu.DrawHeader("CALL THE TOSS");

            if (!done)
            {
                for (int i = 0; i < this.option.Count; i++)
                {
                    this.option[i].Draw(this.aq, ms);
                }
            }
            else
            {
                // The computer's decision is shown only when the winner is a computer-controlled,
                // unmanaged side; it is read from Choices, with 0 shown as bat and any other value
                // as field.
                if ((TeamManager.Instance.WonToss.CompareTo(TeamManager.Instance.BattingTeam) == 0
                  && TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting()) ||
                    (TeamManager.Instance.WonToss.CompareTo(TeamManager.Instance.BowlingTeam) == 0
                    && TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling()))
                {
                    h = lucidiaBlue.MeasureString(TeamManager.Instance.CPUTeam + " has won the toss and will " + ((int)TeamManager.Instance.Choices == 0 ? "bat" : "field"));

                    // The box pads the measured text by 15 pixels on each side and is 50 pixels
                    // tall. With an 800-pixel-wide window and 200-pixel-wide text, it runs from x
                    // 285 to 515 and the text starts at 300.
                    OpenGL.DrawButton(OpenGL.Width / 2 - h[0] / 2 - 15, OpenGL.Height / 2 - 25, OpenGL.Width / 2 + h[0] / 2 + 15, OpenGL.Height / 2 + 25, boxColour);
                    Gl.glColor3f(1, 1, 1);
                    lucidiaBlue.DrawString(OpenGL.Width / 2 - h[0] / 2, OpenGL.Height / 2 + 6, TeamManager.Instance.CPUTeam + " has won the toss and will " + ((int)TeamManager.Instance.Choices == 0 ? "bat" : "field"), 0);
                }
                else
                {
                    // For a human or managed winner, only the winning team is named, since the
                    // choice is still to be made.
                    h = lucidiaBlue.MeasureString(TeamManager.Instance.WonToss + " has won the toss.");

                    OpenGL.DrawButton(OpenGL.Width / 2 - h[0] / 2 - 15, OpenGL.Height / 2 - 25, OpenGL.Width / 2 + h[0] / 2 + 15, OpenGL.Height / 2 + 25, boxColour);
                    Gl.glColor3f(1, 1, 1);
                    lucidiaBlue.DrawString(OpenGL.Width / 2 - h[0] / 2, OpenGL.Height / 2 + 6, TeamManager.Instance.WonToss + " has won the toss.", 0);
                }
            }
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // Cleared before AnimateIn, which takes this method as its render callback, so the
            // animation starts only once per menu build.
            if (this.animate)
            {
                this.animate = false;
                GameStateMenu.AnimateIn(this.option, new GameStateMenu.Render(this.ProcessVisual));
            }
        }
    }
}
