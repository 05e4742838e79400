/*
 * Runs a profile submenu that stacks five buttons in the centre of the screen. Clicking a button
 * animates the buttons out and replaces this state with the chosen screen, except RETURN, which
 * clears every state back to the main menu. The buttons are created on the first input frame, not
 * in the constructor. ProcessVisual runs the slide-in animation once each time the animate flag is
 * re-armed.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;


using GameEngine;
using Resources.Fonts;
using Resources.Sprites;

using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateProfileMenu : GameStateMenu
	{
		private List<MenuOption> option = new List<MenuOption>();

		/// <summary>
		/// True until ProcessVisual has played AnimateIn. It is re-armed when the layout is
		/// rebuilt.
		/// </summary>
		private bool animate = true;

        public GameStateProfileMenu()
            : base()
		{
            ao = true;
        }

        /// <summary>
        /// Buttons are 200 pixels wide and 30 high, centred horizontally, with a 35-pixel pitch.
        /// The first top edge is 20 + (Height − 20)/2 − 85; for Height 600 that is 225, so the
        /// buttons start at 225, 260, 295, 330 and 365. The last number of each MenuOption is the
        /// Index that ProcessInput switches on.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();

            int sy = 20 + (OpenGL.Height - 20) / 2 - 85;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, sy, OpenGL.Width / 2 + 100, sy + 30, "RETURN", 3, false));
            sy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, sy, OpenGL.Width / 2 + 100, sy + 30, "LEADERBOARDS", 5, false));
            sy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, sy, OpenGL.Width / 2 + 100, sy + 30, "ACHIEVEMENTS", 6, false));
            sy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, sy, OpenGL.Width / 2 + 100, sy + 30, "CUMULATIVE", 7, false));
            sy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, sy, OpenGL.Width / 2 + 100, sy + 30, "RECORDINGS", 8, false));
            sy += 35;
        }

        public void ProcessNone()
        {

        }

        /// <summary>
        /// Plays the exit animation, then swaps this state for team selection.
        /// </summary>
        public void ProcessSynch()
        {
            GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

            parent.RemoveState();
            parent.AddState(new GameStateSynchTeamSelection(), false);
        }

        public override void ProcessInput(float ms)
        {
			// The menu is built on the first input frame, so option is empty until ProcessInput
			// has run once.
			if (ao)
			{
				ao = false;
                CreateMenu();
			}

			// If the first button's left edge is below zero and the entry animation has already
			// played, the layout is rebuilt and ProcessVisual animates it in again.
			if (option[0].x1 < 0 && animate == false)
			{
                CreateMenu();
				animate = true;
			}

			selection = -1;
			for (int i = 0; i < option.Count; i++)
			{
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					selection = option[i].Index;
				}
			}

            // The held button is not checked against the previous frame. Waiting for release makes
            // a click act only once.
            if (SDL.LeftButton && selection != -1)
			{
				while (SDL.LeftButton)
					SDL.Update();

				switch (selection)
				{
                    case 0:
                        // Each branch plays AnimateOut with this state's own drawing first, then
                        // changes the state stack, so the buttons leave the screen before the next
                        // screen appears.
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);
                        break;
                    case 1:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateResumeMenu(), false);
                        break;
                    case 2:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateOptionsMenu(), false);
                        break;
                    // RETURN clears the whole stack instead of popping one state, so the main menu
                    // becomes the only state.
                    case 3:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveAllStates();
                        parent.AddState(new GameStateMainMenu(), false);

                        break;
                    case 5:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateLeaderboards(), false);
                        break;
                    case 6:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateAchievements(), false);
                        break;
                    case 4:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveAllStates();
                        parent.Mode = GameInstance.GameMode.None;
                        break;
                    case 10:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateNetPractice(), false);
                        break;
                    case 30:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateKeyHelp(), false);
                        break;
                    case 40:
                        Game.Open("http://www.studio.example/Downloads.html");
                        break;
                    case 8:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateRecordings(), false);
                        break;
                    case 7:
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));

                        parent.RemoveState();
                        parent.AddState(new GameStateCumulative(), false);
                        break;
				}
			}
        }

        public override void ProcessVisual(float ms, float ms2)
        {
			// Draws the same white backdrop, logo and darkening overlay as the other menu states,
			// with the header and buttons on top and the cursor last.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1, 1, 1);

			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font fnt = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour buttonColour = new Colour(0.05f, 0.31f, 0.38f, 0.60f);
            Colour buttonColour2 = new Colour(0, (float)0xB0 / (float)0xFF, (float)0xBA / (float)0xFF, 0);

            fnt.MeasureString("MAIN");

            DrawHeader("PROFILE DATA");

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(selection, ms);
			}

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			// AnimateIn runs inside the first frame drawn after the flag is armed. The flag is
			// cleared first, so it runs once.
			if (animate)
			{
				animate = false;
				GameStateMenu.AnimateIn(option, new GameStateMenu.Render(this.ProcessVisual));
			}
        }
	}
}
