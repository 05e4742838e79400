/*
 * Shows an online leaderboard screen with four tabs (batting, bowling, innings and achievements)
 * for one game mode at a time. ProcessInput loads the batting tab on its first call and turns
 * clicks into tab, game-mode, paging or return actions. Each Update method fills the shared valid
 * table from the web service, sets mode, resets the scroll position and rebuilds the buttons.
 * ProcessVisual draws the visible slice of valid as striped rows and builds the track bar from the
 * row count, which then drives start.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Cricket.Service;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateLeaderboards : GameStateMenu
	{
		/// <summary>
		/// Row stripe colours: even rows are drawn with light and light2, odd rows with dark and
		/// dark2.
		/// </summary>
		protected static Colour mselect = new Colour(0, 0.69f, 0.73f, 0.5f);
		protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
	
		/// <summary>
		/// Reads the active profile's achievement rows from the local "main" database, doubling any
		/// double quote in the name so it stays inside the quoted literal; a null name becomes an
		/// empty string. Only the row count is used, as the denominator of the achievements column.
		/// </summary>
		private List<List<object>> achievements = DatabaseManager.Instance.ExecuteQuery("main", "select * from achievements where profile=\"" + (ProfileManager.Instance.ActiveProfile.Name ?? "").Replace("\"", "\"\"") + "\"");
		/// <summary>
		/// Current tab's rows, each web-service record turned into strings; shared by the input
		/// paging logic and the drawing code.
		/// </summary>
		private List<List<string>> valid;
		private Colour black = new Colour(0,0,0,0.25f);
		/// <summary>
		/// While not -1, input is swallowed until a click or key press resets it.
		/// </summary>
		private int error = -1;
		private List<MenuOption> option;
		/// <summary>
		/// Index into valid of the first row drawn; the paging buttons and the track bar both move
		/// it.
		/// </summary>
		private int start;
		/// <summary>
		/// Selected tab: 0 batting, 1 bowling, 2 innings, 3 achievements; picks both the service
		/// query and the column layout.
		/// </summary>
		private int mode;
		/// <summary>
		/// Set to null whenever the data changes so ProcessVisual builds a new bar sized to the new
		/// row count.
		/// </summary>
		private MenuTrackBar bar;
		private GameInstance.GameMode gameMode = GameInstance.GameMode.T20;

		/// <summary>
		/// Rebuilds every button, because the mode label and the highlighted tab depend on gameMode
		/// and mode; the option indices are the values ProcessInput switches on.
		/// </summary>
		public void CreateMenu()
		{
			option = new List<MenuOption>();
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));
			int x = OpenGL.Width/2 - 342;
			option.Add(new MenuOptionImage(x, OpenGL.Height - 30, x+25, OpenGL.Height-1, 10, false, "gui", "gui", "prev"));
			x += 30;
			string mod = GameInstance.GAME_MODE_ID[(int)gameMode];
			// Shortened so the label fits the 60-pixel-wide button.
			if (mod == "Hong Kong 6's")
			{
				mod = "HK6";
			}
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 60, OpenGL.Height-1, mod, 99, true));
			x += 65;
			option.Add(new MenuOptionImage(x, OpenGL.Height - 30, x + 26, OpenGL.Height-1, 11, false, "gui", "gui", "next"));
			x += 30;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 110, OpenGL.Height-1, "BATTING", 5, mode == 0));
			x += 115;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 110, OpenGL.Height-1, "BOWLING", 6, mode == 1));
			x += 115;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 110, OpenGL.Height-1, "INNING", 7, mode == 2));
			x += 115;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 110, OpenGL.Height-1, "ACHIEVEMENTS", 8, mode == 3));
			x += 115;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 110, OpenGL.Height-1, "RETURN", 4, false));
		}
		
		public GameStateLeaderboards()
		{
			CreateMenu();
		}

		/// <summary>
		/// Reloads whichever tab is current, used after the game mode or the rank flag changes.
		/// </summary>
		private void UpdateValid()
		{
			switch (mode)
			{
				case 0:
					UpdateBatting();
					break;
				case 1:
					UpdateBowling();
					break;
				case 2:
					UpdateInning();
					break;
				case 3:
					UpdateAchievement();
					break;
			}
		}

		/// <summary>
		/// Set until the first ProcessInput call, which does the first service fetch.
		/// </summary>
		private bool first = true;
		/// <summary>
		/// Picks the ranked service queries over the plain ones for the batting, bowling and
		/// innings tabs.
		/// </summary>
		private bool rank = true;

		private void UpdateBatting()
		{
			// Cleared before the fetch, so a failed call leaves an empty table and the "no
			// records" message is drawn.
			valid = new List<List<string>>();
			try
			{
				// Bind our web service.
				Service.Service service = new Service.Service();
				object[][] records;
				if (rank)
				{
					records = service.GetRankedEfforts((int)gameMode, 0, 0, 25);
				}
				else
				{
					records = service.GetEfforts((int)gameMode, 0, 0, 25);
				}
				// If we have any records, then insert them into our list.
				if (records != null)
				{
					foreach (var record in records)
					{
						var result = new List<string>();
						foreach (var value in record)
						{
							result.Add(value.ToString());
						}
						valid.Add(result);
					}
				}
			}
			catch (Exception e)
			{
				// It failed to load them.
			}
			// The mode is set here rather than by the caller, so a tab click only has to call this
			// method; the scroll position and bar are reset for the new rows.
			mode = 0;
			start = 0;
			bar = null;
			CreateMenu();
		}

		private void UpdateBowling()
		{
			valid = new List<List<string>>();
			try
			{
				// Bind our web service.
				Service.Service service = new Service.Service();
				object[][] records;
				if (rank)
				{
					// Same call as batting except the second argument is 1 instead of 0.
					records = service.GetRankedEfforts((int)gameMode, 1, 0, 25);
				}
				else
				{
					records = service.GetEfforts((int)gameMode, 1, 0, 25);
				}
				// If we have any records, then insert them into our list.
				if (records != null)
				{
					foreach (var record in records)
					{
						var result = new List<string>();
						foreach (var value in record)
						{
							result.Add(value.ToString());
						}
						valid.Add(result);
					}
				}
			}
			catch (Exception e)
			{
				// It failed to load them.
			}
			mode = 1;
			start = 0;
			bar = null;
			CreateMenu();
		}

		private void UpdateInning()
		{
			valid = new List<List<string>>();
			try
			{
				// Bind our web service.
				Service.Service service = new Service.Service();
				object[][] records;
				if (rank)
				{
					// Innings use the match-score queries, whose rows have a different column
					// layout (see the mode 2 drawing code).
					records = service.GetRankedMatchScores((int)gameMode, 0, 25);
				}
				else
				{
					records = service.GetMatchScores((int)gameMode, 0, 25);
				}
				// If we have any records, then insert them into our list.
				if (records != null)
				{
					foreach (var record in records)
					{
						var result = new List<string>();
						foreach (var value in record)
						{
							result.Add(value.ToString());
						}
						valid.Add(result);
					}
				}
			}
			catch (Exception e)
			{
				// It failed to load them.
			}
			mode = 2;
			start = 0;
			bar = null;
			CreateMenu();
		}

		private void UpdateAchievement()
		{
			valid = new List<List<string>>();
			try
			{
				// Bind our web service.
				Service.Service service = new Service.Service();
				object[][] records;
				// Achievements
				records = service.GetEfforts(-1, 2, 0, 25);
				if (records != null)
				{
					foreach (var record in records)
					{
						var result = new List<string>();
						foreach (var value in record)
						{
							result.Add(value.ToString());
						}
						valid.Add(result);
					}
				}
			}
			catch (Exception e)
			{
				// It failed to load them.
			}
			mode = 3;
			start = 0;
			bar = null;
			CreateMenu();
		}

		public override void ProcessInput(float ms)
		{
			if (first)
			{
				first = false;
				// Update to batting.
				UpdateBatting();
			}
			// Swallows all other input until the flag is cleared.
			if (error != -1)
			{
				if (SDL.MouseClicked || SDL.KeyPressed)
				{
					error = -1;
				}
				return;
			}
			// aq is the index of the first button under the mouse, or -1; Draw also uses it to
			// highlight that button.
			aq = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					aq = option[i].Index;
					break;
				}
			}
			if (SDL.Key(8))
			{
				parent.RemoveState();
				return;
			}
			if (SDL.MouseClicked && SDL.LeftButton && aq != -1)
			{
				// Waits for the button to be released so one click isn't handled again on later
				// frames.
				while (SDL.LeftButton)
				{
					SDL.Update();
				}
				switch (aq)
				{
					case 0:

						Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
						int length = f.MeasureString("P")[1];
						// Page size is the number of rows that fit between the header and the
						// bottom bar. Example: height 600 and a 15-pixel line gives (600 - 135) /
						// 20 = 23 rows.
						int count = ((OpenGL.Height - 77 - 58) / (length + 5));
						start -= count;
						if (start < 0)
						{
							start = 0;
						}
						bar.SetValue(start);
						CreateMenu();
						return;
					case 1:
						f = FontManager.Instance.GetFont(@".\textures\font_default.png");
						length = f.MeasureString("P")[1];
						count = ((OpenGL.Height - 77 - 58) / (length + 5));
						start += count;
						// Clamps so the last page stays in view. Example: 25 rows with a page of
						// 23 moves start from 0 to 23, which is clamped to 3. The later check
						// keeps start at 0 when there are fewer rows than a page.
						if (start > valid.Count - count + 1)
						{
							start = valid.Count - count + 1;
						}
						if (start < 0)
						{
							start = 0;
						}
						bar.SetValue(start);
						CreateMenu();
						return;
					case 10:
						// Steps back to the previous mode flagged in VALID_MODE_ID, stopping at
						// index 0.
						var g = (int)gameMode;
						while (g > 0)
						{
							g--;
							if (GameInstance.VALID_MODE_ID[g])
							{
								break;
							}
						}
						gameMode = (GameInstance.GameMode)g;
						UpdateValid();
						CreateMenu();
						break;
					case 11:
						g = (int)gameMode;
						// Steps forward to the next flagged mode, stopping at the last GameMode
						// value.
						while (g < Enum.GetValues(typeof(GameInstance.GameMode)).Length - 1)
						{
							g++;
							if (GameInstance.VALID_MODE_ID[g])
							{
								break;
							}
						}
						gameMode = (GameInstance.GameMode)g;
						UpdateValid();
						CreateMenu();
						break;
					case 4:
						// After this state is popped, an empty stack gets a profile menu so the
						// game always has a state to run.
						ModalRenderFadeOut(120.0f);
						parent.RemoveState();
						if (parent.State.Count == 0)
						{
							parent.AddState(new GameStateProfileMenu(), false);
						}
						return;
					case 5:
						UpdateBatting();
						break;
					case 6:
						UpdateBowling();
						break;
					case 7:
						UpdateInning();
						break;
					case 8:
						UpdateAchievement();
						break;
					case 100:
						// Flips between ranked and unranked results and reloads the current tab.
						rank = !rank;
						UpdateValid();
						CreateMenu();
						break;
				}
			}
		}
		
		/// <summary>
		/// Keeps only the capital letters of the first word and then appends the other words, so
		/// "John Smith" becomes "J Smith" and "Sachin Ramesh Tendulkar" becomes "S Ramesh
		/// Tendulkar". An empty name returns an empty string.
		/// </summary>
		public string TrimName(string name)
		{
			String res = "";
			string[] words = name.Split(' ');
			for (int i = 0; i < words[0].Length; i++)
			{
				if (Char.IsUpper(words[0][i]))
				{
					res = res + words[0][i];
				}
			}
			for (int i = 1; i < words.Length; i++)
			{
				res = res + ' ' + words[i];
			}
			return res;
		}

		/// <summary>
		/// Triggers a fade-in on the first drawn frame only.
		/// </summary>
		public bool faded = true;

		public override void ProcessVisual(float ms, float ms2)
		{
			if (parent.State.Count > 0)
			{
				// When another kind of state is on top of the stack, only the loader is drawn and
				// this screen is skipped.
				if (parent.State.Peek().GetType() != typeof(GameStateLeaderboards))
				{
					Game.UpdateLoader(ms, true, 500, true);
					return;
				}
			}
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour cp = new Colour(0, 0.69f, 0.73f, 0);
			int[] tsize = f.MeasureString("RECORDS");
			GameStateMenu.DrawHeader("LEADERBOARD");
			OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, c);
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(aq, ms);
			}
			int by = 0;
			int c2 = 1;
			int length = f.MeasureString("P")[1];
			// Same page size as in ProcessInput, so the paging there matches the rows drawn here.
			int count = ((OpenGL.Height - 77 - 58) / (length + 5));
			String text;
			Gl.glColor3f(1f, 1f, 0f);
			if (mode == 0)
			{
				if (valid != null && valid.Count > 0)
				{
					int x = 35;
					int px = 0;
					int wid = OpenGL.Width - 50;
					by = 0;
					// Splits the usable width into five equal columns. Example: width 800 gives
					// (800 - 70) / 5 = 146 pixels each.
					int dist = (wid - 20) / 5;
					GameState.DrawOutline(x, 73, "Profile", Colour.Yellow, f);
					GameState.DrawOutline(x + dist, 73, "Batsman", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist, 73, "Score", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 2, 73, "Against", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 3, 73, "Rating", Colour.Yellow, f);
					Gl.glColor3f(1f, 1f, 1f);
					foreach (List<string> r in valid)
					{
						// Only rows whose index falls in [start, start + count) are drawn; c2
						// counts drawn rows from 1, so the first row sits one line below the
						// header at y 73.
						if (by >= start && by < start + count)
						{
							px++;
							if ((by % 2) == 0)
							{
								Gl.glColor3f(0f, 0f, 0.25f);
							}
							else
							{
								Gl.glColor3f(0f, 0.25f, 0f);
							}
							// The stripe follows the row's absolute index, not its position on
							// screen, so each row keeps its colour while scrolling.
							OpenGL.DrawBox(x - 5, 73 + c2 * (length + 5) - length - 2, OpenGL.Width - 60, 73 + c2 * (length + 5) + 2, (by % 2) == 0 ? light : dark, (by % 2) == 0 ? light2 : dark2);
							string name = r[0];
							string batsman = r[3];
							string wickets = r[7];
							string against = r[11];
							// Column 8 holds the rating, printed with three decimals; columns 3, 7
							// and 11 give the player, the score and the opponent.
							text = float.Parse(r[8]).ToString("f3");
							Gl.glColor3f(1f, 1f, 1f);
							GameState.DrawOutline(x, 73 + c2 * (length + 5), name, Colour.White, f);
							GameState.DrawOutline(x + dist, 73 + c2 * (length + 5), TrimName(batsman), Colour.White, f);
							GameState.DrawOutline(x + dist * 2, 73 + c2 * (length + 5), wickets, Colour.White, f);
							GameState.DrawOutline(x + dist * 3, 73 + c2 * (length + 5), against, Colour.White, f);
							GameState.DrawOutline(x + dist * 4, 73 + c2 * (length + 5), text, Colour.White, f);
							c2++;
						}
						by++;
					}
				}
				else
				{
					text = "There are no records to show.";
					tsize = f.MeasureString(text);
					OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, c);
					Gl.glColor3f(1f, 1f, 1f);
					GameState.DrawOutline(OpenGL.Width / 2 - tsize[0] / 2, OpenGL.Height / 2 + tsize[1] / 2, text, Colour.White, f);
				}
			}
			else if (mode == 1)
			{
				if (valid != null && valid.Count > 0)
				{
					int x = 35;
					int px = 0;
					int wid = OpenGL.Width - 50;
					by = 0;
					int dist = (wid - 20) / 5;
					GameState.DrawOutline(x, 73, "Profile", Colour.Yellow, f);
					GameState.DrawOutline(x + dist, 73, "Bowler", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist, 73, "Figures", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 2, 73, "Against", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 3, 73, "Rating", Colour.Yellow, f);
					Gl.glColor3f(1f, 1f, 1f);
					foreach (List<string> r in valid)
					{
						if (by >= start && by < start + count)
						{
							px++;
							if ((by % 2) == 0)
							{
								Gl.glColor3f(0f, 0f, 0.25f);
							}
							else
							{
								Gl.glColor3f(0f, 0.25f, 0f);
							}
							OpenGL.DrawBox(x - 5, 73 + c2 * (length + 5) - length - 2, OpenGL.Width - 60, 73 + c2 * (length + 5) + 2, (by % 2) == 0 ? light : dark, (by % 2) == 0 ? light2 : dark2);
							string name = r[0];
							string bowler = r[3];
							string wickets = r[7];
							string against = r[11];
							text = float.Parse(r[8]).ToString("f3");
							Gl.glColor3f(1f, 1f, 1f);
							GameState.DrawOutline(x, 73 + c2 * (length + 5), name, Colour.White, f);
							GameState.DrawOutline(x + dist, 73 + c2 * (length + 5), TrimName(bowler), Colour.White, f);
							GameState.DrawOutline(x + dist * 2, 73 + c2 * (length + 5), wickets, Colour.White, f);
							GameState.DrawOutline(x + dist * 3, 73 + c2 * (length + 5), against, Colour.White, f);
							GameState.DrawOutline(x + dist * 4, 73 + c2 * (length + 5), text, Colour.White, f);
							c2++;
						}
						by++;
					}
				}
				else
				{
					text = "There are no records to show.";
					tsize = f.MeasureString(text);
					OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, c);
					Gl.glColor3f(1f, 1f, 1f);
					GameState.DrawOutline(OpenGL.Width / 2 - tsize[0] / 2, OpenGL.Height / 2 + tsize[1] / 2, text, Colour.White, f);
				}
			}
			else if (mode == 2)
			{
				if (valid != null && valid.Count > 0)
				{
					int x = 35;
					int px = 0;
					int wid = OpenGL.Width - 50;
					by = 0;
					int dist = (wid - 20) / 5;
					GameState.DrawOutline(x, 73, "Profile", Colour.Yellow, f);
					GameState.DrawOutline(x + dist, 73, "Team", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist, 73, "Inning", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 2, 73, "Against", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist * 3, 73, "Rating", Colour.Yellow, f);
					Gl.glColor3f(1f, 1f, 1f);
					foreach (List<string> r in valid)
					{
						if (by >= start && by < start + count)
						{
							px++;
							if ((by % 2) == 0)
							{
								Gl.glColor3f(0f, 0f, 0.25f);
							}
							else
							{
								Gl.glColor3f(0f, 0.25f, 0f);
							}
							OpenGL.DrawBox(x - 5, 73 + c2 * (length + 5) - length - 2, OpenGL.Width - 60, 73 + c2 * (length + 5) + 2, (by % 2) == 0 ? light : dark, (by % 2) == 0 ? light2 : dark2);
							string name = r[0];
							string batsman = r[6];
							// Columns 3 and 4 are runs and wickets; "10" wickets reads as "all
							// out", otherwise like "150 / 7". Column 6 is the team name, shown as
							// it is, and the rating is in column 9 here.
							string wickets = r[3] + (r[4].CompareTo("10") == 0 ? " all out" : " / " + r[4]);
							string against = r[7];
							text = float.Parse(r[9]).ToString("f3");
							Gl.glColor3f(1f, 1f, 1f);
							GameState.DrawOutline(x, 73 + c2 * (length + 5), name, Colour.White, f);
							GameState.DrawOutline(x + dist, 73 + c2 * (length + 5), batsman, Colour.White, f);
							GameState.DrawOutline(x + dist * 2, 73 + c2 * (length + 5), wickets, Colour.White, f);
							GameState.DrawOutline(x + dist * 3, 73 + c2 * (length + 5), against, Colour.White, f);
							GameState.DrawOutline(x + dist * 4, 73 + c2 * (length + 5), text, Colour.White, f);
							c2++;
						}
						by++;
					}
				}
				else
				{
					text = "There are no records to show.";
					tsize = f.MeasureString(text);
					OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, c);
					Gl.glColor3f(1f, 1f, 1f);
					GameState.DrawOutline(OpenGL.Width / 2 - tsize[0] / 2, OpenGL.Height / 2 + tsize[1] / 2, text, Colour.White, f);
				}
			}
			else if (mode == 3)
			{
				if (valid != null && valid.Count > 0)
				{
					int x = 35;
					int px = 0;
					int wid = OpenGL.Width - 50;
					by = 0;
					// Only three columns on this tab, so each is a third of the width.
					int dist = (wid - 20) / 3;
					GameState.DrawOutline(x, 73, "Profile", Colour.Yellow, f);
					GameState.DrawOutline(x + dist, 73, "Achievements", Colour.Yellow, f);
					GameState.DrawOutline(x + dist + dist, 73, "Score", Colour.Yellow, f);
					Gl.glColor3f(1f, 1f, 1f);
					foreach (List<string> r in valid)
					{
						if (by >= start && by < start + count)
						{
							px++;
							if ((by % 2) == 0)
							{
								Gl.glColor3f(0f, 0f, 0.25f);
							}
							else
							{
								Gl.glColor3f(0f, 0.25f, 0f);
							}
							OpenGL.DrawBox(x - 5, 73 + c2 * (length + 5) - length - 2, OpenGL.Width - 60, 73 + c2 * (length + 5) + 2, (by % 2) == 0 ? light : dark, (by % 2) == 0 ? light2 : dark2);
							string name = r[0];
							string unlocked = r[7];
							string completion = r[4];
							Gl.glColor3f(1f, 1f, 1f);
							GameState.DrawOutline(x, 73 + c2 * (length + 5), name, Colour.White, f);
							// Column 7 is a comma-separated list whose item count is shown against
							// the number of local achievement rows. Example: "a,b,c" with 10 rows
							// gives "3 / 10".
							GameState.DrawOutline(x + dist, 73 + c2 * (length + 5), unlocked.Split(',').Length + " / " + achievements.Count, Colour.White, f);
							GameState.DrawOutline(x + dist * 2, 73 + c2 * (length + 5), completion, Colour.White, f);
							c2++;
						}
						by++;
					}
				}
				else
				{
					text = "There are no records to show.";
					tsize = f.MeasureString(text);
					OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, c);
					Gl.glColor3f(1f, 1f, 1f);
					GameState.DrawOutline(OpenGL.Width / 2 - tsize[0] / 2, OpenGL.Height / 2 + tsize[1] / 2, text, Colour.White, f);
				}
			}
			count = ((OpenGL.Height - 77 - 58) / (length + 5));
			if (bar == null)
			{
				// The range runs from 0 to the row count (1 if there is no table), with a page of
				// count rows.
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid != null ? valid.Count : 1, 0, count);
			}
			{
				// Update returns -1 unless the bar was moved; otherwise the new value becomes the
				// first visible row.
				int val = bar.Update();
				if (val != -1)
				{
					start = val;
					CreateMenu();
				}
				bar.Draw();
			}
			Gl.glColor3f(1f, 1f, 1f);
			// The cursor is drawn last so it stays above everything else.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			if (faded)
			{
				faded = false;
				ModalRenderFadeIn(120.0f);
			}
		}
	}
}
