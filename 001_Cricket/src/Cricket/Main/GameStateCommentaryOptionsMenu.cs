/*
 * Runs a report options screen with rows that toggle highlight saving, graph saving, PCPL format
 * and stats sharing, and a row that steps the scorecard interval through four settings. CreateMenu
 * lays out each row from the current OptionsManager values. On a click, ProcessInput applies the
 * change for the option under the mouse, saves options.ini at once and rebuilds the menu so the
 * labels show the new value. ProcessVisual draws the background, the header, the options and the
 * cursor, and starts the slide-in animation whenever the animate flag is set. Leaving slides the
 * options out and pops this state, and pushes a GameStateOptionsMenu if the state stack would
 * otherwise be empty.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;
using Resources.Fonts;
using Resources.Sprites;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
	public class GameStateCommentaryOptionsMenu : GameStateMenu
	{
		private bool inTransition;
		/// <summary>
		/// -1 when nothing is under the mouse; otherwise the Index of the hovered option,
		/// recomputed on every input pass.
		/// </summary>
		private int menuSelection = -1;
		private List<MenuSlider> list = new List<MenuSlider>();
		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Starts true so the first ProcessVisual slides the menu in; ProcessInput sets it again
		/// after rebuilding a menu that has slid away.
		/// </summary>
		private bool animate = true;

		public GameStateCommentaryOptionsMenu()
			:base()
		{
			CreateMenu();
		}


		/// <summary>
		/// SPEED, VARIATIONS, LEVEL, SCORE and BATTING are used here only for their Length, which
		/// caps or wraps the matching option value; INTERVAL also supplies the scorecard label
		/// text.
		/// </summary>
		private static string[] SPEED = { "VERY SLOW", "SLOW", "NORMAL", "FAST", "VERY FAST" };
		private static string[] VARIATIONS = { "A ROAD", "FLAT", "DRY", "NORMAL", "SPICEY", "DEVILISH" };
		private static string[] LEVEL = { "BEGINNER", "EASY", "NORMAL", "HARD", "PRO" };
		private static string[] SIM = { "SLOW", "NORMAL", "FAST" };
		private static string[] BATTING = { "STANDARD", "CONE" };
		private static string[] SCORE = { "AUSTRALIAN", "ENGLISH" };
		private static string[] INTERVAL = { "INTERVAL", "INNING", "DAY", "SUMMARY" };

		/// <summary>
		/// Replaces both lists with new ones, so every option is back at its laid-out position and
		/// shows the current settings. It is called from the constructor, after each change and
		/// when a menu that has slid off must be shown again.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();
			list = new List<MenuSlider>();

			// Centres a stack of rows 35 pixels apart and 30 pixels tall. For example, with a
			// height of 600 the first row is at y = 290 + 20 - 102 = 208, and the sixth row is at
			// 383.
			int y = (OpenGL.Height - 20) / 2 + 20 - 102;

			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 + 115, y + 30, "RETURN", 0, false));
			y += 35;

			// highlights
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, y, OpenGL.Width / 2 - 120, y + 30, 500, !OptionsManager.Instance.SaveHighlights, "gui", "gui", "prev"));
			// Each toggle row has prev/next arrow images at the outer edges, a label on the left
			// and a value box on the right. The flag given to an arrow is true when the setting
			// already sits at that arrow's end: off for prev, on for next.
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, y, OpenGL.Width / 2 + 145, y + 30, 501, OptionsManager.Instance.SaveHighlights, "gui", "gui", "next"));
			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 - 5, y + 30, "HIGHLIGHTS", 300, true));
			option.Add(new MenuOption(OpenGL.Width / 2, y, OpenGL.Width / 2 + 115, y + 30, OptionsManager.Instance.SaveHighlights ? "ON" : "OFF", 30000, false));
			y += 35;

			// graphs
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, y, OpenGL.Width / 2 - 120, y + 30, 600, !OptionsManager.Instance.SaveGraphs, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, y, OpenGL.Width / 2 + 145, y + 30, 601, OptionsManager.Instance.SaveGraphs, "gui", "gui", "next"));
			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 - 5, y + 30, "GRAPHS", 100, true));
			option.Add(new MenuOption(OpenGL.Width / 2, y, OpenGL.Width / 2 + 115, y + 30, OptionsManager.Instance.SaveGraphs ? "ON" : "OFF", 100, false));
			y += 35;

			// pcpl format
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, y, OpenGL.Width / 2 - 120, y + 30, 700, !OptionsManager.Instance.IsPCPL, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, y, OpenGL.Width / 2 + 145, y + 30, 701, OptionsManager.Instance.IsPCPL, "gui", "gui", "next"));
			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 - 5, y + 30, "PCPL FORMAT", 999, true));
			option.Add(new MenuOption(OpenGL.Width / 2, y, OpenGL.Width / 2 + 115, y + 30, OptionsManager.Instance.IsPCPL ? "ON" : "OFF", 99900, false));
			y += 35;

			// stats
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, y, OpenGL.Width / 2 - 120, y + 30, 800, !OptionsManager.Instance.ShareStats, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, y, OpenGL.Width / 2 + 145, y + 30, 801, OptionsManager.Instance.ShareStats, "gui", "gui", "next"));
			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 - 5, y + 30, "SHARE STATS", 10000, true));
			option.Add(new MenuOption(OpenGL.Width / 2, y, OpenGL.Width / 2 + 115, y + 30, OptionsManager.Instance.ShareStats ? "ON" : "OFF", 10001, false));
			y += 35;

			// When the game is not registered, both scorecard arrows get true; otherwise prev gets
			// true at interval 0 and next gets true at the last interval, 3.
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, y, OpenGL.Width / 2 - 120, y + 30, 1000, OptionsManager.Instance.Interval == 0 || (GameInstance.IsRegistered == false), "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, y, OpenGL.Width / 2 + 145, y + 30, 1001, OptionsManager.Instance.Interval == INTERVAL.Length - 1 || (GameInstance.IsRegistered == false), "gui", "gui", "next"));
			option.Add(new MenuOption(OpenGL.Width / 2 - 115, y, OpenGL.Width / 2 - 5, y + 30, "SCORECARDS", 1002, true));
			// Interval must lie within 0..3 here, or indexing INTERVAL throws.
			option.Add(new MenuOption(OpenGL.Width / 2, y, OpenGL.Width / 2 + 115, y + 30, INTERVAL[OptionsManager.Instance.Interval], 1002, true));
		}

		public override void ProcessInput(float ms)
		{
			// RETURN's left edge below zero means the options have slid off screen. Rebuilding
			// restores their positions, and the flag makes the next ProcessVisual slide them in
			// again.
			if (option[0].x1 < 0 && animate == false)
			{
				CreateMenu();
				animate = true;
			}

			if (inTransition == false)
			{
				menuSelection = -1;
				// The loop does not stop at the first hit, so if options overlap, the last one in
				// list order wins.
				for (int i = 0; i < option.Count; i++)
				{
					if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					{
						menuSelection = option[i].Index;
					}
				}

				// Key code 8 leaves exactly like the RETURN option: slide out first, then pop this
				// state.
				if (SDL.Key(8))
				{
					AnimateOut(option, ProcessVisual);

					parent.RemoveState();

					// Keeps at least one state on the stack by falling back to a new options menu.
					if (parent.State.Count == 0)
					{
						parent.AddState(new GameStateOptionsMenu(), false);
					}
					return;
				}

				if (SDL.LeftButton && menuSelection != -1)
				{
					while (SDL.LeftButton) SDL.Update();

					// The wait loop above spins until the button is released, so one click applies
					// one change and does not repeat across frames.
					switch (menuSelection)
					{
						case 0:
							AnimateOut(option, ProcessVisual);

							parent.RemoveState();

							if (parent.State.Count == 0)
							{
								parent.AddState(new GameStateOptionsMenu(), false);
							}
							break;

						case 2:
							// Clamped to 0..4. Decreasing from 0 stays at 0.
							OptionsManager.Instance.Speed = Math.Max(OptionsManager.Instance.Speed - 1, 0);
							// Every handler saves straight away and then rebuilds, so the file and
							// the labels both reflect each click.
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 3:
							OptionsManager.Instance.Speed = Math.Min(OptionsManager.Instance.Speed + 1, SPEED.Length - 1);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 5:
							// Level is clamped to 0..LEVEL.Length-1 through its integer value,
							// then cast back to the enum.
							OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)Math.Max((int)OptionsManager.Instance.Level - 1, 0);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 6:
							OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)Math.Min((int)OptionsManager.Instance.Level + 1, LEVEL.Length - 1);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 201:
							// Wraps between the two score styles: (1 + 1) % 2 = 0.
							OptionsManager.Instance.ScoreType = (OptionsManager.Instance.ScoreType + 1) % SCORE.Length;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 202:
							OptionsManager.Instance.ScoreType = (OptionsManager.Instance.ScoreType + 1) % SCORE.Length;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 7:
							OptionsManager.Instance.AutoReplay = !OptionsManager.Instance.AutoReplay;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 8:
							OptionsManager.Instance.AutoReplay = !OptionsManager.Instance.AutoReplay;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 9:
							// Cycles through levels, wrapping 4 back to 0.
							OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)((((int)OptionsManager.Instance.Level + 1)) % LEVEL.Length);
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 10:
							OptionsManager.Instance.WatchCPU = !OptionsManager.Instance.WatchCPU;

							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 11:
							OptionsManager.Instance.AutoReplay = !OptionsManager.Instance.AutoReplay;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 12:
							OptionsManager.Instance.QuickSimulation = !OptionsManager.Instance.QuickSimulation;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 13:
							OptionsManager.Instance.TimingBar = !OptionsManager.Instance.TimingBar;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 23:
							OptionsManager.Instance.ShowHUD = !OptionsManager.Instance.ShowHUD;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 16:
							OptionsManager.Instance.RunBar = !OptionsManager.Instance.RunBar;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 17:
							// Cycles 0, 1, 2, 0.
							OptionsManager.Instance.CloneField = (OptionsManager.Instance.CloneField + 1) % 3;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 14:
							// Keeps PitchVariation within 0..VARIATIONS.Length-1, which is 0..5.
							if (OptionsManager.Instance.PitchVariation > 0)
							{
								OptionsManager.Instance.PitchVariation -= 1;
							}
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 15:
							if (OptionsManager.Instance.PitchVariation < VARIATIONS.Length - 1)
							{
								OptionsManager.Instance.PitchVariation += 1;
							}
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 500:
							// Both arrows of a toggle row flip the same flag, so either arrow
							// switches it whatever its direction.
							OptionsManager.Instance.SaveHighlights = !OptionsManager.Instance.SaveHighlights;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 501:
							OptionsManager.Instance.SaveHighlights = !OptionsManager.Instance.SaveHighlights;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 600:
							OptionsManager.Instance.SaveGraphs = !OptionsManager.Instance.SaveGraphs;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 601:
							OptionsManager.Instance.SaveGraphs = !OptionsManager.Instance.SaveGraphs;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 700:
							OptionsManager.Instance.IsPCPL = !OptionsManager.Instance.IsPCPL;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 701:
							OptionsManager.Instance.IsPCPL = !OptionsManager.Instance.IsPCPL;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 20:
							OptionsManager.Instance.BattingMethod = (OptionsManager.Instance.BattingMethod + 1) % BATTING.Length;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 21:
							OptionsManager.Instance.ManualSelect = !OptionsManager.Instance.ManualSelect;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						case 22:
							OptionsManager.Instance.Reviews = !OptionsManager.Instance.Reviews;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						// The GRAPHS label and value box share index 100, so clicking either
						// toggles graph saving.
						case 100:
							OptionsManager.Instance.SaveGraphs = !OptionsManager.Instance.SaveGraphs;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
						// The HIGHLIGHTS label toggles the same flag as its arrows.
						case 300:
							OptionsManager.Instance.SaveHighlights = !OptionsManager.Instance.SaveHighlights;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						// The PCPL FORMAT label toggles the same flag as its arrows.
						case 999:
							OptionsManager.Instance.IsPCPL = !OptionsManager.Instance.IsPCPL;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						// Both share-stats arrows and its label toggle the flag.
						case 800:
						case 801:
						case 10000:
							OptionsManager.Instance.ShareStats = !OptionsManager.Instance.ShareStats;
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 1000:
							// Steps down but never below 0. Case 1001 steps up to at most 3, so at
							// 3 a further next leaves it at 3.
							if (OptionsManager.Instance.Interval > 0)
							{
								OptionsManager.Instance.Interval -= 1;
							}
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;

						case 1001:
							if (OptionsManager.Instance.Interval < INTERVAL.Length - 1)
							{
								OptionsManager.Instance.Interval += 1;
							}
							OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
							CreateMenu();
							break;
					}
				}
			}
			else if (SDL.LeftButton == true || SDL.RightButton == true || SDL.KeyPressed == true)
			{
				// While inTransition is true, any mouse button or key press clears the whole state
				// stack.
				parent.RemoveAllStates();
			}
		}

		/// <summary>
		/// Draws the white backdrop and the logo, then Game.black over the full screen, the header,
		/// the options, the sliders and the cursor. On the first frame after animate is set, it
		/// starts AnimateIn.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Tao.OpenGl.Gl.glColor3f(1, 1, 1);
			// The logo is scaled to 833x644 and centred by offsetting half of each size from the
			// screen centre.
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour labelColour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour labelColour2 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);
			int width = font.MeasureString("GAMEPLAY")[0];

			DrawHeader("REPORT OPTIONS");

			// Options receive the hovered index, while sliders always receive -1.
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(menuSelection, ms);
			}

			for (int i = 0; i < list.Count; i++)
			{
				list[i].Draw(-1, ms);
			}

			// The cursor is drawn after everything else, so it sits on top.
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			// The flag is cleared before AnimateIn, so the slide-in starts only once per rebuild.
			if (animate == true)
			{
				animate = false;
				AnimateIn(option, ProcessVisual);
			}
		}
	}
}
