/*
 * Runs the visual-options screen, where the player switches between fullscreen and windowed mode,
 * steps through a fixed list of resolutions and toggles other render settings. The constructor
 * records the window settings in effect on entry and finds which list entry matches. The first
 * ProcessInput call builds the option rows. Each click after that changes OptionsManager or the
 * parent's shader flags, saves them to their config file and rebuilds the rows. On RETURN, a
 * changed size or mode shows a restart notice, which must be dismissed before the screen is
 * removed from the parent's state stack.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Game = Cricket.Main.Game;

namespace Cricket.Main
{
	internal class GameStateVideoOptionsMenu : GameStateMenu
	{
        private enum BallColour {
			Red = 0,
			Pink = 1,
			White = 2,
		}

		/// <summary>
		/// Never set to true in this class, so ProcessInput always takes the normal input branch
		/// rather than the final "press anything to go to the main menu" branch.
		/// </summary>
		private bool done;
		private string[] themes;
		/// <summary>
		/// Nonzero while the restart notice is shown; 1 is the only value drawn. While it is set,
		/// input only dismisses the notice.
		/// </summary>
		private int error;
		/// <summary>
		/// Set by the constructor so that the option rows are first built in ProcessInput, using
		/// the OpenGL.Width and Height in effect at that time.
		/// </summary>
		private bool stop;
		/// <summary>
		/// Fullscreen flag captured on entry; RETURN compares the current flag against it to decide
		/// whether a restart is needed.
		/// </summary>
		private bool full;
		private List<MenuSlider> list = new List<MenuSlider>();
		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Half-transparent black that dims the whole screen behind the restart notice.
		/// </summary>
		private Colour black = new Colour(0f, 0f, 0f, 0.5f);
		private bool animate = true;
		private string[] skip = new string[] { "NONE", "MINIMUM", "MODERATE", "MAXIMUM" };
		private string[] cameras = new string[] { "BATSMAN", "BOWLER", "BIRDS EYE", "NEAR BOUNDARY", "FAR BOUNDARY" };

		// RESOLUTIONS
		private List<int[]> resolution = new List<int[]>();
		/// <summary>
		/// Index into resolution for the size shown on the resolution row; -1 until the constructor
		/// resolves it.
		/// </summary>
		private int resIdx = -1;
		/// <summary>
		/// Active width and height captured on entry. The resolution buttons write these back so
		/// that only NewWidth/NewHeight carry the pending choice.
		/// </summary>
		private int width = -1;
		private int height = -1;
		private string[] detail = new string[] { "LOW", "MEDIUM", "HIGH" };
		private string[] detail2 = new string[] { "LOW", "HIGH" };

		public GameStateVideoOptionsMenu()
		{
			// Collects the GUI theme files matching set_gui_*.ss in the textures folder.
			this.themes = System.IO.Directory.GetFiles(".\\textures", "set_gui_*.ss");
			this.width = OptionsManager.Instance.Width;
			this.height = OptionsManager.Instance.Height;
			this.full = OptionsManager.Instance.Fullscreen;

			this.resolution.Add(new int[2] { 800, 600 });
			this.resolution.Add(new int[2] { 1024, 768 });
			this.resolution.Add(new int[2] { 1280, 800 });
			this.resolution.Add(new int[2] { 1366, 768 });
			this.resolution.Add(new int[2] { 1600, 900 });
			this.resolution.Add(new int[2] { 1680, 1050 });
			this.resolution.Add(new int[2] { 1920, 1080 });
			this.resolution.Add(new int[2] { 1920, 1200 });
			// Matches the active size first; a matching pending size (NewWidth/NewHeight) then
			// overrides it. For example, active 1024x768 gives index 1, but a pending 1920x1080
			// moves it to index 6.
			for (int i = 0; i < this.resolution.Count; i++)
			{
				if (OptionsManager.Instance.Width == this.resolution[i][0] && OptionsManager.Instance.Height == this.resolution[i][1])
				{
					this.resIdx = i;
					break;
				}
			}
			for (int j = 0; j < this.resolution.Count; j++)
			{
				if (OptionsManager.Instance.NewWidth == this.resolution[j][0] && OptionsManager.Instance.NewHeight == this.resolution[j][1])
				{
					this.resIdx = j;
					break;
				}
			}
			if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(OptionsManager.Instance.Width + " ; " + OptionsManager.Instance.Height);
			}
			// A size not in the list, such as 1440x900, leaves the index at -1. It falls back to
			// 800x600 so that CreateMenu can still index the list.
			if (this.resIdx == -1)
			{
				this.resIdx = 0;
			}
			this.stop=true;
		}

		/// <summary>
		/// Rebuilds both lists from scratch, so positions follow the current window size and labels
		/// reflect the current settings. Rows are 30 px tall and 35 px apart, centred horizontally.
		/// With a 600 px high window, startY = 20 + 290 - 50 = 260.
		/// </summary>
		private void CreateMenu()
		{
			this.option = new List<MenuOption>();
			this.list = new List<MenuSlider>();

			// RETURN
			int startY = 20 + (OpenGL.Height - 20) / 2 - 50;
			this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, startY, OpenGL.Width / 2 + 115, startY + 30, "RETURN", 0, false));
			startY += 35;

			// FULLSCREEN
			this.option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, startY, OpenGL.Width / 2 - 120, startY + 30, 2003, OptionsManager.Instance.Fullscreen, "gui", "gui", "prev"));
			this.option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, startY, OpenGL.Width / 2 + 145, startY + 30, 2004, !OptionsManager.Instance.Fullscreen, "gui", "gui", "next"));
			this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, startY, OpenGL.Width / 2 - 5, startY + 30, "VIDEO", 1, true));
			this.option.Add(new MenuOption(OpenGL.Width / 2, startY, OpenGL.Width / 2 + 115, startY + 30, (OptionsManager.Instance.Fullscreen ? "Fullscreen" : "Windowed").ToUpper(), 100, false));
			startY += 35;

			// RESOLUTION
			this.option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, startY, OpenGL.Width / 2 - 120, startY + 30, 103, this.resIdx == 0, "gui", "gui", "prev"));
			this.option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, startY, OpenGL.Width / 2 + 145, startY + 30, 104, this.resIdx == this.resolution.Count - 1, "gui", "gui", "next"));
			this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, startY, OpenGL.Width / 2 - 5, startY + 30, "RESOLUTION", 2, true));
			this.option.Add(new MenuOption(OpenGL.Width / 2, startY, OpenGL.Width / 2 + 115, startY + 30, this.resolution[this.resIdx][0] + " x " + this.resolution[this.resIdx][1], 105, false));
		}
		/// <summary>
		/// Handles one frame of input. It first does lazy and post-animation rebuilds, then handles
		/// the restart notice, hover tracking, Backspace and clicks in that order.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			if (this.stop)
			{
				this.CreateMenu();
				this.stop = false;
			}

			// Once the RETURN row has been moved past the left edge (x1 below zero) and no intro
			// is pending, the rows are rebuilt and ProcessVisual is asked to animate them in
			// again.
			if (this.option[0].x1 < 0 && !this.animate)
			{
				this.CreateMenu();
				this.animate = true;
			}

			// While the notice is up, a click or key dismisses it and closes this screen. If the
			// stack is then empty, the main menu is pushed.
			if (this.error != 0)
			{
				if (SDL.LeftButton || SDL.KeyPressed)
				{
					this.error = 0;
					// Spins until the button is released so the same press is not handled again on
					// later frames.
					while (SDL.LeftButton)
					{
						SDL.Update();
					}
					GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
					this.parent.RemoveState();
					if (this.parent.State.Count == 0)
					{
						this.parent.AddState(new GameStateMainMenu(), false);
					}
				}
				return;
			}
			
			if(!this.done)
			{
				// Hover is recomputed every frame. If options overlap, the last one in the list
				// under the cursor wins; -1 means none.
				this.index = -1;
				for (int i = 0; i < this.option.Count; i++)
				{
					if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					{
						this.index = this.option[i].Index;
					}
				}
				 
				// Backspace leaves without the restart check. If nothing remains underneath, it
				// falls back to the general options menu rather than the main menu.
				if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
				{
					GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
					this.parent.RemoveState();
					if (this.parent.State.Count == 0)
					{
						this.parent.AddState(new GameStateOptionsMenu(), false);
					}
					return;
				}
				
				if (SDL.LeftButton && this.index != -1)
				{
					while (SDL.LeftButton)
					{
						SDL.Update();
					}

					switch (this.index)
					{	
						case 0: // RETURN
							// A pending size only counts when both NewWidth and NewHeight are set.
							// A pending size or mode that differs from the one captured on entry
							// raises the notice instead of leaving.
							if (OptionsManager.Instance.NewWidth != -1 && OptionsManager.Instance.NewHeight != -1)
							{
								if (this.width != OptionsManager.Instance.NewWidth || this.height != OptionsManager.Instance.NewHeight)
								{
									this.error = 1;
									break;
								}
							}
							if (OptionsManager.Instance.Fullscreen != this.full)
							{
								this.error = 1;
								break;
							}
							GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
							this.parent.RemoveState();
							if (this.parent.State.Count == 0)
							{
								this.parent.AddState(new GameStateMainMenu(), false);
							}
							break;

						case 2: // ANIMATED CLOUDS
							// Every settings case follows the same pattern: change the value, save
							// options.ini at once, then rebuild so labels and arrow states match.
							OptionsManager.Instance.AnimatedClouds = !OptionsManager.Instance.AnimatedClouds;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 3: // GRASS DETAIL (-1)
							// Detail levels are clamped rather than wrapped: grass, cloud and
							// pitch detail stay in 0..5 and field detail in 0..1.
							OptionsManager.Instance.GrassDetail = Math.Max(OptionsManager.Instance.GrassDetail - 1, 0);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 4: // GRASS DETAIL (+1)
							OptionsManager.Instance.GrassDetail = Math.Min(OptionsManager.Instance.GrassDetail + 1, 5);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 5: // BALL COLOUR
							// Cycles through three values. For example, 2 + 1 = 3, and 3 % 3 wraps
							// back to 0.
							OptionsManager.Instance.BallColour = ((int) (OptionsManager.Instance.BallColour + 1))%3;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 6: // CLOUD DETAIL (-1)
							OptionsManager.Instance.CloudDetail = Math.Max(OptionsManager.Instance.CloudDetail - 1, 0);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 7: // CLOUD DETAIL (+1)
							OptionsManager.Instance.CloudDetail = Math.Min(OptionsManager.Instance.CloudDetail + 1, 5);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 120: // FRAME SKIP (-1)
							// Frame skip is clamped to 1..3.
							OptionsManager.Instance.FrameSkip = Math.Max(1, OptionsManager.Instance.FrameSkip - 1);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 121: // FRAME SKIP (+1)
							OptionsManager.Instance.FrameSkip = Math.Min(3, OptionsManager.Instance.FrameSkip + 1);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 102: // PERSPECTIVE
							OptionsManager.Instance.Perspective = !OptionsManager.Instance.Perspective;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 200: // BLOOMS
						// Both indices of each pair toggle the same flag. Shader flags live on the
						// parent and are saved to shader.cfg, not options.ini.
						case 201:
							parent.postBloom = !parent.postBloom;
							parent.SaveShaderConfig("shader.cfg");
							this.CreateMenu();
							break;

						case 203: // SSAO
						case 204:
							parent.postSSAO = !parent.postSSAO;
							parent.SaveShaderConfig("shader.cfg");
							this.CreateMenu();
							break;

						case 206: // DESATURATION
						case 207:
							parent.postDesaturate = !parent.postDesaturate;
							parent.SaveShaderConfig("shader.cfg");
							this.CreateMenu();
							break;

						case 209: // BLUR
						case 210:
							parent.postBlur = !parent.postBlur;
							parent.SaveShaderConfig("shader.cfg");
							this.CreateMenu();
							break;

						case 212: // TOON
						case 213:
							parent.postToon = !parent.postToon;
							parent.SaveShaderConfig("shader.cfg");
							this.CreateMenu();
							break;

						case 2003: // FULLSCREEN MODE 
						case 2004:
							// Only the saved flag changes here; the mode on entry stays in full,
							// so RETURN will show the restart notice.
							OptionsManager.Instance.Fullscreen = !OptionsManager.Instance.Fullscreen;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 103: // RESOLUTION (-1)
							// At index 0 the index stays put, but the entry is still written and
							// saved.
							if (this.resIdx > 0)
							{
								this.resIdx--;
							}
							// Uses Width/Height as scratch to copy the entry into
							// NewWidth/NewHeight, then restores the sizes captured on entry. For
							// example, stepping down from 1366x768 sets New to 1280x800 while
							// Width/Height stay as on entry.
							OptionsManager.Instance.Width = this.resolution[this.resIdx][0];
							OptionsManager.Instance.Height = this.resolution[this.resIdx][1];
							OptionsManager.Instance.NewWidth = OptionsManager.Instance.Width;
							OptionsManager.Instance.NewHeight = OptionsManager.Instance.Height;
							OptionsManager.Instance.Width = this.width;
							OptionsManager.Instance.Height = this.height;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						
						case 104: // RESOLUTION (+1)
							if (this.resIdx < this.resolution.Count - 1)
							{
								this.resIdx++;
							}
							OptionsManager.Instance.Width = this.resolution[this.resIdx][0];
							OptionsManager.Instance.Height = this.resolution[this.resIdx][1];
							OptionsManager.Instance.NewWidth = OptionsManager.Instance.Width;
							OptionsManager.Instance.NewHeight = OptionsManager.Instance.Height;
							OptionsManager.Instance.Width = this.width;
							OptionsManager.Instance.Height = this.height;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 106: // PITCH DETAIL (-1)
							OptionsManager.Instance.PitchDetail = Math.Max(OptionsManager.Instance.PitchDetail - 1, 0);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 107: // PITCH DETAIL (+1)
							OptionsManager.Instance.PitchDetail = Math.Min(OptionsManager.Instance.PitchDetail + 1, 5);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 108: // FIELD DETAIL (-1)
							OptionsManager.Instance.FieldDetail = Math.Max(OptionsManager.Instance.FieldDetail - 1, 0);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 109: // FIELD DETAIL (+1)
							OptionsManager.Instance.FieldDetail = Math.Min(OptionsManager.Instance.FieldDetail + 1, 1);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 110: // CAMERA VIEW (-1)
							// The camera index is kept within 0..cameras.Length-1, that is 0..4.
							if (OptionsManager.Instance.Camera > 0) OptionsManager.Instance.Camera -= 1;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 111: // CAMERA VIEW (+1)
							if (OptionsManager.Instance.Camera < this.cameras.Length-1) OptionsManager.Instance.Camera += 1;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
					}
				}
			}
			else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
			{
				GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
				this.done = false;
				while (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
				{
					SDL.Update();
				}
				// Clears the whole state stack, not just this screen, before pushing a fresh main
				// menu.
				this.parent.State.Clear();
				this.parent.AddState(new GameStateMainMenu(), true);
			}
		}

		/// <summary>
		/// Draws the white background, the centred 833x644 logo and a dark overlay. Then come the
		/// header, the rows (highlighting the hovered index), the sliders, the restart notice if
		/// one is raised and finally the cursor so that it sits on top.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1f, 1f, 1f);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
			OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);

			Resources.Fonts.Font small = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour colourFrom = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour colourTo = new Colour(0, 0.69f, 0.73f, 0f);
			int[] HEADERSZ = small.MeasureString("VISUAL");

			GameStateMenu.DrawHeader("VISUAL OPTIONS");

			for (int i = 0; i < this.option.Count; i++)
			{
				this.option[i].Draw(this.index, ms);
			}
			for (int i = 0; i < this.list.Count; i++)
			{
				this.list[i].Draw(-1, ms);
			}
			if (this.error != 0)
			{
				switch (this.error)
				{
					case 1:
						{
							OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, this.black);
							string s = "The changes will be applied after you restart the game.";
							// The notice text is centred horizontally on the screen using its
							// measured width, inside a bar with a 50 px side margin.
							HEADERSZ = small.MeasureString(s);
							OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, colourFrom);
							Gl.glColor3f(1f, 1f, 1f);
							small.DrawString(OpenGL.Width / 2 - HEADERSZ[0] / 2, OpenGL.Height / 2 + HEADERSZ[1] / 2, s, 0);
						}
						break;
				}
			}
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			if (this.animate)
			{
				// The flag is cleared before this method is passed as the render callback, so a
				// callback into it during AnimateIn does not start the animation again.
				this.animate = false;
				GameStateMenu.AnimateIn(this.option, new GameStateMenu.Render(this.ProcessVisual));
			}
		}
    }
}
