/*
 * Menu state that lets the player pick a starting time of day. Choosing DAY, DAY/NIGHT or NIGHT
 * sets the shared TimeManager clock, plays the exit animation and replaces this state with team
 * selection. RETURN or Backspace goes back to the format menu. A caller can force a choice through
 * overrideIdx; in that case the state only removes itself and adds nothing new.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

namespace Cricket.Main
{
	class GameStateTimeMenu : GameStateMenu
	{
		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Set while the intro animation is still due; ProcessVisual plays it on the next draw and
		/// then clears it.
		/// </summary>
		private bool animate = true;

		public GameStateTimeMenu()
		{
			CreateMenu();
		}

		private void CreateMenu()
		{
			option = new List<MenuOption>();
			// Centres the four 30-pixel rows, spaced 35 apart, in the screen below a 20-pixel
			// band; with a height of 768 the first row starts at 20 + 374 - 70 + 3 = 327.
			int ypos = 20 + (global::Utility.Graphics.OpenGL.Height - 20) / 2 - 2 * 35 + 3;
			option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 100,
							ypos,
							global::Utility.Graphics.OpenGL.Width / 2 + 100,
							ypos + 30, "RETURN", 3, false));
			ypos += 35;
			option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 100,
							ypos,
							global::Utility.Graphics.OpenGL.Width / 2 + 100,
							ypos + 30, "DAY", 0, false));
			ypos += 35;
			option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 100,
							ypos,
							global::Utility.Graphics.OpenGL.Width / 2 + 100,
							ypos + 30, "DAY/NIGHT", 1, false));
			ypos += 35;
			option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 100,
							ypos,
							global::Utility.Graphics.OpenGL.Width / 2 + 100,
							ypos + 30, "NIGHT", 2, false));
		}

		/// <summary>
		/// overrideIdx, when not -1, replaces whatever the mouse is over, so a caller can pick an
		/// option without a click.
		/// </summary>
		public void Process(float ms, int overrideIdx)
		{
			// If the first button's left edge sits off the left of the screen after the intro has
			// already played, the layout is rebuilt and the intro is armed again.
			if (option[0].x1 < 0 && !animate)
			{
				CreateMenu();
				animate = true;
			}

			// hover holds a button's Index, not its position in the list, so RETURN, which is
			// listed first, reports 3.
			hover = -1;

			for (int i = 0; i < option.Count; i++)
			{
                if (option[i].MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
				{
					hover = option[i].Index;
				}
			}

			if (overrideIdx != -1)
			{
				hover = overrideIdx;
			}

            if (global::Utility.Input.SDL.LeftButton && hover != -1)
			{
				// Try to release the left mouse down (for slow computers)
				while (global::Utility.Input.SDL.LeftButton)
				{
					global::Utility.Input.SDL.Update();
				}

				switch (hover)
				{
					case 0:
						// Day starts at 10:30, day/night at 14:30 and night at 18:00.
						GameObject.TimeManager.Instance.SetTime(10, 30, 0);
						GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
                        parent.RemoveState();
                        if (overrideIdx == -1)
						{
							parent.AddState(
								new GameStateTeamSelection(), false);
						}
						return;
					case 1:
						GameObject.TimeManager.Instance.SetTime(14, 30, 0);
						GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
						parent.RemoveState();
                        if (overrideIdx == -1)
						{
							parent.AddState(
								new GameStateTeamSelection(), false);
						}
						return;
					case 2:
						GameObject.TimeManager.Instance.SetTime(18, 0, 0);
						GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
						parent.RemoveState();
                        if (overrideIdx == -1)
						{
							parent.AddState(
								new GameStateTeamSelection(), false);
						}
						return;
					case 3:
						GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
						parent.RemoveState();
                        if (overrideIdx == -1)
						{ 
							parent.AddState(
								new GameStateFormatMenu(), false);
						}
						return;
				}
			}

            if (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
			{
				GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
				parent.RemoveState();
				parent.AddState(
					new GameStateFormatMenu(), false);
			}
		}

		public override void ProcessInput(float ms)
		{
			Process(ms, -1);
		}

		public override void ProcessVisual(float ms, float ms2)
		{
            // Layers are drawn back to front, with the cursor last so it stays on top of the
            // buttons.
            global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height,
                global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);

            Gl.glColor3f(1, 1, 1);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D(
				"logo", "base", 0,
                (global::Utility.Graphics.OpenGL.Width / 2) - (833 / 2),
                (global::Utility.Graphics.OpenGL.Height / 2) - (644 / 2),
                (float)833,
                (float)644);

            global::Utility.Graphics.OpenGL.DrawBox(0, 0, (float)global::Utility.Graphics.OpenGL.Width, (float)global::Utility.Graphics.OpenGL.Height, Game.black);

			Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
			GameStateMenu.DrawHeader("SELECT STARTING TIME");

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(hover, ms);
			}

            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);

			if (animate)
			{
				// The flag is cleared before AnimateIn, which receives ProcessVisual as its render
				// callback, so a redraw made through that callback skips this block and does not
				// start the animation again.
				animate = false;
				GameStateMenu.AnimateIn(option, new Render(ProcessVisual));
			}
		}
	}
}
