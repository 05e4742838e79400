/*
 * Lets the player choose who controls the batting and bowling teams and whether the match is
 * simulated, then moves on to lineup selection or back to team selection. CreateMenu rebuilds the
 * whole option list from TeamManager's current Controls and the simulate flag, so each change is
 * shown by rebuilding rather than by editing options in place. Process finds the hovered option,
 * waits for the mouse button to be released, then acts on that option's Index. ProcessInput calls
 * it with -1, so the next state is always pushed. ProcessVisual draws the screen and starts the
 * entry animation on its first frame.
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
    public class GameStateControlSelection : GameStateMenu
    {
        /// <summary>
        /// Toggled on this screen and copied to parent.SimulateFromStart only when START is
        /// clicked.
        /// </summary>
        bool simulate = false;
        /// <summary>
        /// Delays building the menu until the first Process call instead of doing it in the
        /// constructor.
        /// </summary>
        bool firstRun = true;

        List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// True until ProcessVisual has started the entry animation; set again whenever the menu is
        /// rebuilt after sliding off screen.
        /// </summary>
        bool animate = true;

        public GameStateControlSelection()
        {
        }

        /// <summary>
        /// Gives one side to the computer and the other to the keyboard with even odds, seeded from
        /// the clock. Controls is cleared first, so the two Add calls start from an empty mapping
        /// and entries for any other team are dropped.
        /// </summary>
        public void ChooseRandom()
        {
            Random r = new Random((int)DateTime.Now.Ticks);
            TeamManager.Instance.Controls.Clear();

            if (r.NextDouble() < 0.5)
            {
                TeamManager.Instance.Controls.Add(TeamManager.Instance.BattingTeam, TeamManager.Control.CPU);
                TeamManager.Instance.Controls.Add(TeamManager.Instance.BowlingTeam, TeamManager.Control.HumanKeyboard);
            }
            else
            {
                TeamManager.Instance.Controls.Add(TeamManager.Instance.BowlingTeam, TeamManager.Control.CPU);
                TeamManager.Instance.Controls.Add(TeamManager.Instance.BattingTeam, TeamManager.Control.HumanKeyboard);
            }
        }

        private void CreateMenu()
        {
            this.option = new List<MenuOption>();
            // Top of the first row, centred below a 20-pixel band; for a 600-pixel-high window
            // this is 20 + 290 - 85 = 225. Each later row sits 35 pixels lower and is 30 tall.
            int a = 20 + (OpenGL.Height - 20) / 2 - 85;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, a, OpenGL.Width / 2 + 115, a + 30, "RETURN", 4, false));
            a += 35;
            // The team's current Control, cast to int, selects which of the three images and
            // labels is shown, so these arrays must stay in the same order as the Control values
            // that Process cycles through.
            this.option.Add(new MenuOptionImageList(OpenGL.Width / 2 - 115, a, OpenGL.Width / 2 + 115, a + 30, TeamManager.Instance.BattingTeam, 0, false, "gui", "gui", new string[] { "humankeyboard", "manage", "cpu" }, (int)TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam], new string[] { "Keyboard", "Management mode", "Computer" }));
            a += 35;
            this.option.Add(new MenuOptionImageList(OpenGL.Width / 2 - 115, a, OpenGL.Width / 2 + 115, a + 30, TeamManager.Instance.BowlingTeam, 1, false, "gui", "gui", new string[] { "humankeyboard", "manage", "cpu" }, (int)TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam], new string[] { "Keyboard", "Management mode", "Computer" }));
            a += 35;

            // The two arrows receive opposite values of simulate, and clicking either one (Index
            // 20 or 21) toggles the setting.
            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, a, OpenGL.Width / 2 - 120, a + 30, 20, !simulate, "gui", "gui", "prev"));
            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, a, OpenGL.Width / 2 + 145, a + 30, 21, simulate, "gui", "gui", "next"));
            // The SIMULATION label (Index 100) and the ON/OFF text (Index 10000) match no case in
            // Process, so clicking them does nothing.
            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, a, OpenGL.Width / 2 - 5, a + 30, "SIMULATION", 100, true));
            this.option.Add(new MenuOption(OpenGL.Width / 2, a, OpenGL.Width / 2 + 115, a + 30, simulate ? "ON" : "OFF", 10000, false));
            a += 35;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, a, OpenGL.Width / 2 + 115, a + 30, "START", 2, false));
        }

        public void Process(float ms, int overrideIdx)
        {
            // CreateMenu indexes Controls by both teams, so both BattingTeam and BowlingTeam must
            // already have entries before the first call.
            if (this.firstRun)
            {
                this.firstRun = false;
                this.CreateMenu();
            }

            // When the first option lies left of the screen after an exit animation and the entry
            // animation has already run, the menu is rebuilt in place and the entry animation is
            // queued again.
            if (this.option[0].x1 < 0 && !this.animate)
            {
                this.CreateMenu();
                this.animate = true;
            }

            this.aq = -1;
            // Every option is tested without breaking out, so where options overlap, the last one
            // in the list wins; -1 means nothing is hovered.
            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.aq = this.option[i].Index;
                }
            }

            if (SDL.LeftButton && this.aq != -1)
            {
                // Spins until the button is released, so one click acts once instead of on every
                // frame the button is held.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (this.aq)
                {
                    case 0:
                        // Cycles through the three control values; for example, 2 becomes (2 + 1)
                        // % 3 = 0. The menu is then rebuilt so the shown image matches.
                        TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = (TeamManager.Control)(((int)TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] + 1) % 3);
                        CreateMenu();
                        break;
                    case 1:
                        TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = (TeamManager.Control)(((int)TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] + 1) % 3);
                        CreateMenu();
                        break;
                    case 2:
                        // The exit animation runs before this state is removed. A caller passing
                        // an overrideIdx other than -1 must push the next state itself.
                        parent.SimulateFromStart = simulate;
                        GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        if (overrideIdx == -1)
                        {
                            parent.AddState(new GameStateLineupSelection(true), false);
                        }
                        return;
                    case 20:
                    case 21:
                        simulate = !simulate;
                        CreateMenu();
                        return;
                    case 4:
                        GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        if (overrideIdx == -1)
                        {
                            parent.AddState(new GameStateTeamSelection(), false);
                        }
                        return;
                }

            }

            // Key 8 always returns to team selection, whatever the overrideIdx.
            if (SDL.Key(8))
            {
                GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(this.ProcessVisual));
                parent.RemoveState();
                parent.AddState(new GameStateTeamSelection(), false);
            }
        }

        public override void ProcessInput(float ms)
        {
            Process(ms, -1);
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font lucidiaBlue = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour boxColour = new Colour(0.050f, 0.310f, 0.380f, 0.6f);
            Colour subBoxColour = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int[] h;

            h = lucidiaBlue.MeasureString("ASSIGN CONTROLS");
            GameStateMenu.DrawHeader("ASSIGN CONTROLS");

            for (int i = 0; i < this.option.Count; i++)
            {
                // Options that are not hovered are drawn first and the hovered one last, so it
                // appears on top.
                if (this.aq != this.option[i].Index)
                {
                    this.option[i].Draw(this.aq, ms);
                }
            }
            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.aq == this.option[i].Index)
                {
                    this.option[i].Draw(this.aq, ms);
                }
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (this.animate)
            {
                // Cleared before AnimateIn, which takes this method as its render callback, so a
                // nested call back into ProcessVisual cannot start the animation again.
                this.animate = false;
                GameStateMenu.AnimateIn(this.option, new GameStateMenu.Render(this.ProcessVisual));
            }
        }
    }
}
