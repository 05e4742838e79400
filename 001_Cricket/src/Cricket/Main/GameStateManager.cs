/*
 * A management menu screen that lists RETURN, CAPTAINCY and, depending on TeamManager, BATTING and
 * BOWLING as buttons. ProcessInput tracks the hovered option each frame and, on a click, animates
 * the buttons out before closing this state or pushing a sub-manager state onto the parent.
 * ProcessVisual draws the backdrop, header, buttons and cursor, and plays the entry animation once
 * whenever the shared animate flag is set.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using System.Web.UI;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Cricket.Main;
using System.Xml.Serialization;


namespace Cricket.Main
{
    #region Manager
    public class GameStateManager : GameStateMenu {
		#region Variables
		List<MenuOption> option = new List<MenuOption>();
		bool animate = true;
		/// <summary>
		/// Holds the Index of the hovered option rather than its list position, or -1 when none is
		/// hovered.
		/// </summary>
		int current_option = -1;
		#endregion

		#region Create
		public GameStateManager() {
			CreateMenu();
		}
		private void CreateMenu() {
			option = new List<MenuOption>();
			int amount = 3;
			// Centres a block of (amount - 1) * 35 + 30 pixels below a 20-pixel top band, e.g.
			// Height 620 gives 20 + 300 - 50 = 270.
			int y1 = 20 + (OpenGL.Height - 20) / 2 - ((amount - 1) * 35 + 30) / 2;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y1, OpenGL.Width / 2 + 100, y1 + 30, "RETURN", 1, false));
			if (TeamManager.Instance.IsManagedBatting()) {
				y1 += 35;
				option.Add(new MenuOption(OpenGL.Width / 2 - 100, y1, OpenGL.Width / 2 + 100, y1 + 30, "BATTING", 0, false));
			}
			if (TeamManager.Instance.IsManagedBowling()) {
				y1 += 35;
				option.Add(new MenuOption(OpenGL.Width / 2 - 100, y1, OpenGL.Width / 2 + 100, y1 + 30, "BOWLING", 2, false));
			}
			y1 += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y1, OpenGL.Width / 2 + 100, y1 + 30, "CAPTAINCY", 4, false));
		}
		#endregion

		#region Input
		public override void ProcessInput(float ms) {
			// A negative left edge on the first button with no animation pending triggers a
			// rebuild, and the entry animation plays on the next draw.
			if(option[0].x1 < 0 && !animate) {
				CreateMenu();
				animate = true;
			}

			current_option = -1;
			// Each hovered button overwrites the result, so the last one in the list wins.
			for (int j = 0; j < this.option.Count; j++) {
				if (this.option[j].MouseOver(SDL.MouseX, SDL.MouseY)) {
					current_option = this.option[j].Index;
				}
			}
			if (SDL.Key(8)) {
				this.parent.RemoveState();
			}
			else if (SDL.LeftButton && current_option != -1) {
				// Polls until the mouse button is released, so one press cannot also reach the
				// next state.
				while (SDL.LeftButton) {
					SDL.Update();
				}
				// Cases follow the Index passed to each MenuOption, not its position in the list.
				switch (current_option) {
					case 1:
						AnimateOut(option, ProcessVisual);
						this.parent.RemoveState();
						break;
					case 0:
						AnimateOut(option, ProcessVisual);
						this.parent.AddState(new GameStateBattingManager(), false);
						break;
					case 2:
						AnimateOut(option, ProcessVisual);
						this.parent.AddState(new GameStateBowlingManager(), false);
						break;
					case 3:
						AnimateOut(option, ProcessVisual);
						this.parent.AddState(new GameStateFieldingManager(), false);
						break;
					case 4:
						AnimateOut(option, ProcessVisual);
						this.parent.AddState(new GameStateCaptaincyManager(), false);
						break;
				}
			}
		}
		#endregion

		#region Process Visual
		public override void ProcessVisual(float ms, float ms2) {
			// Background
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1, 1, 1);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

			// Draw Menu Header
			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour font_colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour font_colour_select = new Colour(0.00f, 0.69f, 0.73f, 0f);
			font.MeasureString("GAME MODE");
			DrawHeader("MANAGEMENT");

			// Draw Menu Options
			for (int i = 0; i < this.option.Count; i++) {
				option[i].Draw(current_option, ms);
			}

			// Mouse Cursor
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			// Cleared before AnimateIn runs so the entry animation plays only once per rebuild.
			if (animate) {
				animate = false;
				AnimateIn(option, ProcessVisual);
			}
		}
		#endregion
	}
    #endregion
}
