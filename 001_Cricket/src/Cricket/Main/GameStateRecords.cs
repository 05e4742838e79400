/*
 * Shows the records menu: a centred RETURN button and a MATCHES button drawn over the logo, with
 * clicks and Escape acting on the parent's state stack. ProcessInput stores the hovered option's
 * index in active and acts on a click, while ProcessVisual draws the screen and plays the intro
 * animation once while animate is set. Each way out animates the options away before the state
 * stack changes.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;
using Utility.Graphics;
using Utility.Input;
using Resources.Sprites;
using Resources.Fonts;

using Tao.OpenGl;
namespace Cricket.Main
{
	public class GameStateRecords : GameStateMenu
	{
		private List<MenuOption> option = new List<MenuOption>();

		private bool animate = true;
		private bool input_wait;

		public GameStateRecords()
		{
			CreateMenu();
		} 
		private void CreateMenu()
		{ 
			option = new List<MenuOption>(); 

			// Both buttons are 200 wide and 30 tall around the screen centre, 35 apart; on an
			// 800x600 screen RETURN spans x 300–500, y 285–315 and MATCHES y 320–350.
			int y = OpenGL.Height / 2 - 15;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "RETURN", 0, false)); 
			y = y + 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "MATCHES", 1, false));
		}

		public override void ProcessInput(float ms) 
		{
			// Once the first button lies left of the screen and the intro has already played, the
			// buttons are rebuilt at their home positions and the intro is re-armed for the next
			// draw.
			if (option[0].x1 < 0 && !animate) {
				CreateMenu();
				animate = true;
			}

			if (!input_wait) {
				active = -1;
				for (int n = 0; n < option.Count; n++)
				{
					if (option[n].MouseOver(SDL.MouseX, SDL.MouseY))
					{
						active = option[n].Index;
					}
				}
				if (SDL.Key(Tao.Sdl.Sdl.SDLK_ESCAPE)) {
					GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
					// Pops this screen; if that empties the stack, the profile menu is pushed so a
					// state remains to run.
					parent.RemoveState();
					if (parent.State.Count == 0) {
						parent.AddState(new GameStateProfileMenu(), false);
					}
				}
				else if (SDL.LeftButton)
				{
					if (active != -1)
					{
						// Polls until the button is released so the same press is not read again
						// by the next state.
						while (SDL.LeftButton)
						{
							SDL.Update();
						}

						switch (active)
						{
							case 0:
								GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
								parent.RemoveState();
								if (parent.State.Count == 0) {
									parent.AddState(new GameStateProfileMenu(), false);
								}
								break;
							case 1:
								GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
								parent.AddState(new GameStateMatchRecords(), false);
								break;
							case 2:
								GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
								parent.AddState(new GameStateTeamRecords(), false);
								break;
							case 6:
								GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
								parent.AddState(new GameStateOnlineRecords(), false);
								break;
						}
					}
				}
			}
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
            {
                GameStateMenu.AnimateOut(option, new Render(ProcessVisual));
                parent.RemoveAllStates();
            }
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");

			font.MeasureString("RECORDS");
			GameStateMenu.DrawHeader("RECORDS"); 
			for (int n = 0; n < option.Count; n++) {
				option[n].Draw(active, ms);
			}

			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY); 

			// The flag is cleared before AnimateIn receives ProcessVisual as its renderer, so any
			// draw made through that delegate skips this block.
			if (animate) {
				animate = false; 
				GameStateMenu.AnimateIn(option, new Render(ProcessVisual)); 
			}
		}
	}
}
