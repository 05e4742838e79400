/*
 * A player statistics screen that lists every squad member of the teams in parent.TeamList and
 * parent.PrevTeams, optionally filtered to one team, and can export their records to a CSV file.
 * CreateMenu rebuilds the buttons, the filtered player list valid and the visible rows from the
 * fields team, start and mode. ProcessInput changes those fields and calls CreateMenu again.
 * ProcessVisual draws the result and lazily rebuilds the scroll bar, because CreateMenu resets bar
 * to null. ProcessInput's first call builds the menu, and ProcessVisual relies on option and list
 * already existing.
 */
namespace Cricket.Main
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using Tao.OpenGl;

	using global::Utility.Graphics;
	using global::Utility.Input;

	using Resources.Fonts;
	using Resources.Sprites;
	using Cricket.Main.GameObject;

	public class GameStateTournamentTeams : GameStateMenu
	{
		protected static Colour mselect		= new Colour(0.00f, 0.69f, 0.73f, 0.50f);
		protected static Colour light2		= new Colour(0.30f, 0.30f, 0.40f, 0.80f);
		protected static Colour dark2		= new Colour(0.10f, 0.10f, 0.15f, 0.80f);
		protected static Colour light		= new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark		= new Colour(0.15f, 0.15f, 0.20f, 0.75f);

		/// <summary>
		/// Players shown for the current team filter, without duplicates; it drives the rows, the
		/// scroll bar range and Export.
		/// </summary>
		List<string> valid = null;

		Colour black = new Colour(0, 0, 0, 0.25f);
		List<MenuOption> option = null;
		/// <summary>
		/// Set in the constructor so the first ProcessInput call only builds the menu.
		/// </summary>
		bool advance;
		/// <summary>
		/// Index in valid of the first visible row.
		/// </summary>
		int start = 0;
		/// <summary>
		/// -1 when nothing is pending; 0 after a successful Export and 1 after a failed one. While
		/// it is not -1, input only clears it.
		/// </summary>
		int error = -1;
		/// <summary>
		/// Mode 3 browses PrevTeams by time and pool and hides the scroll buttons.
		/// </summary>
		int mode = 0;
		MenuTrackBar bar = null;

		/// <summary>
		/// time and pool are keys into parent.PrevTeams, used only by the mode 3 buttons.
		/// </summary>
		string time;
		string pool;

		/// <summary>
		/// 0 means ALL; any other value is a 1-based position in the order GetTeam walks.
		/// </summary>
		int team;

		/// <summary>
		/// list holds the visible rows, and listV holds the player name of each row at the same
		/// index.
		/// </summary>
		List<MenuList> list = null;
		List<string> listV = new List<string>();

		/// <summary>
		/// Returns the position of time in the enumeration order of PrevTeams.Keys, or -1 when it
		/// is absent; GetTime does the reverse and returns null past the end.
		/// </summary>
		int GetTimeIndex(string time)
		{
			int index = 0;
			foreach (string key in parent.PrevTeams.Keys)
			{
				if (key.CompareTo(time) == 0) return index;
				index++;
			}

			return -1;
		}

		string GetTime(int idx)
		{
			int index = 0;
			foreach (string key in parent.PrevTeams.Keys)
			{
				if (index == idx) return key;
				index++;
			}

			return null;
		}

		int GetLastTimeIndex()
		{
			return (parent.PrevTeams.Keys.Count - 1);
		}

		/// <summary>
		/// Same positional lookup as GetTimeIndex, but over the pool keys under one time, which
		/// must exist in PrevTeams.
		/// </summary>
		int GetPoolIndex(string time, string pool)
		{
			int index = 0;
			foreach (string key in parent.PrevTeams[time].Keys)
			{
				if (key.CompareTo(pool) == 0) return index;
				index++;
			}

			return -1;
		}
		int GetLastPoolIndex(string time)
		{
			return (parent.PrevTeams[time].Keys.Count - 1);
		}

		string GetPool(string time, int idx)
		{
			int index = 0;
			foreach (string key in parent.PrevTeams[time].Keys)
			{
				if (index == idx) return key;
				index++;
			}

			return null;
		}

		/// <summary>
		/// The count starts at 1 for the ALL entry, adds each TeamList team, then each PrevTeams
		/// entry not found in TeamList. For example, TeamList {A, B} and PrevTeams {B, C} give 1 +
		/// 2 + 1 = 4, so team ranges 0 to 3.
		/// </summary>
		int GetTeams()
		{
			string name = string.Empty;
			List<string> team1 = new List<string>();

			int count = 1;
			foreach (string key1 in parent.TeamList.Keys)
			{
				foreach (string key2 in parent.TeamList[key1].Keys)
				{
					count++;
					team1.Add(key2);
				}
			}

			// team1 holds only TeamList names, so a PrevTeams name that appears under several
			// times or pools is counted once per appearance.
			foreach (string key1 in parent.PrevTeams.Keys)
			{
				foreach (string key2 in parent.PrevTeams[key1].Keys)
				{
					foreach (string key3 in parent.PrevTeams[key1][key2].Keys)
					{
						if (!team1.Contains(key3))
						{
							count++;
						}
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Walks the same order as GetTeams, comparing against the field team. With TeamList {A, B}
		/// and PrevTeams {B, C}, team 3 skips A and B, skips B in PrevTeams because it is in team1,
		/// and returns C. Team 0 never matches and returns an empty string.
		/// </summary>
		string GetTeam(int teamNumber)
		{
			string name = string.Empty;
			int count = 0;
			List<string> team1 = new List<string>();

			foreach (string key1 in parent.TeamList.Keys)
			{
				foreach (string key2 in parent.TeamList[key1].Keys)
				{
					team1.Add(key2);
					// count holds how many teams were passed, so count + 1 is the 1-based position
					// of key2.
					if (count + 1 == team)
					{
						name = key2;
						break;
					}
					count++;
				}

				if (name.Length > 0 && count + 1 == team) return name;
			}

			// Only PrevTeams names not already seen in TeamList take a position, matching
			// GetTeams.
			foreach (string key1 in parent.PrevTeams.Keys)
			{
				foreach (string key2 in parent.PrevTeams[key1].Keys)
				{
					foreach (string key3 in parent.PrevTeams[key1][key2].Keys)
					{
						if (!team1.Contains(key3))
						{
							if (count + 1 == team)
							{
								name = key3;
								break;
							}
							count++;
						}
					}

					if (name.Length > 0 && count + 1 == team) return name;
				}
			}

			return name;
		}

		/// <summary>
		/// Returns the first team, TeamList first and then PrevTeams, whose Players contains the
		/// name, or null when none does.
		/// </summary>
		string FindTeam(string player)
		{
			string name = string.Empty;

			foreach (string key1 in parent.TeamList.Keys)
			{
				foreach (string key2 in parent.TeamList[key1].Keys)
				{
					foreach (string key3 in TeamManager.Instance.TeamList[key2].Players)
					{
						if (key3.CompareTo(player) == 0)
						{
							return key2;
						}
					}
				}
			}

			foreach (string key1 in parent.PrevTeams.Keys)
			{
				foreach (string key2 in parent.PrevTeams[key1].Keys)
				{
					foreach (string key3 in parent.PrevTeams[key1][key2].Keys)
					{
						foreach (string key4 in TeamManager.Instance.TeamList[key3].Players)
						{
							if (key4.CompareTo(player) == 0)
							{
								return key3;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Rebuilds all buttons and rows from scratch and sets bar to null, so ProcessVisual
		/// recreates the track bar with the new valid.Count.
		/// </summary>
		public void CreateMenu()
		{
			option = new List<MenuOption>();

			// Scroll buttons carry indices 0x00 and 0x01, which match the UP and DOWN cases in
			// ProcessInput.
			if (mode != 3)
			{
				option.Add(new MenuOptionImage(OpenGL.Width  - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0x00, false, "gui", "gui", "up"));
				option.Add(new MenuOptionImage(OpenGL.Width  - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 0x01, false, "gui", "gui", "down"));
			}
			// RETURN -> 4
			int x = OpenGL.Width / 2 - 50;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 0x04));

			// Team select
			int teamNumber = GetTeams();

			x = OpenGL.Width / 2 - 135;
			// Previous and next team buttons use indices 102 and 103, which are 0x66 and 0x67.
			// They are disabled at team 0 and at the last index GetTeams allows.
			option.Add(new MenuOptionImage(x, 59, x + 30, 89, 102, team == 0, "gui", "gui", "prev"));
			x += 240;
			option.Add(new MenuOptionImage(x, 59, x + 30, 89, 103, team >= (teamNumber - 1), "gui", "gui", "next"));

			bar = null;

			// Players are gathered from TeamList and then PrevTeams. When a team is selected, only
			// squads whose team name equals GetTeam(team) are kept.
			valid = new List<string>();

			foreach (string key1 in parent.TeamList.Keys)
			{
				foreach (string key2 in parent.TeamList[key1].Keys)
				{
					foreach (string key3 in TeamManager.Instance.TeamList[key2].Squad)
					{
						if (team == 0)
						{
							if (!valid.Contains(key3)) valid.Add(key3);
						}
						else
						{
							if (key2 == GetTeam(team))
							{
								if (!valid.Contains(key3)) valid.Add(key3);
							}
						}
					}

				}
			}

			foreach (string key1 in parent.PrevTeams.Keys)
			{
				foreach (string key2 in parent.PrevTeams[key1].Keys)
				{
					foreach (string key3 in parent.PrevTeams[key1][key2].Keys)
					{
						foreach (string key4 in TeamManager.Instance.TeamList[key3].Squad)
						{
							if (team == 0)
							{
								if (!valid.Contains(key4)) valid.Add(key4);
							}
							else
							{
								if (key3 == GetTeam(team))
								{
									if (!valid.Contains(key4)) valid.Add(key4);
								}
							}
						}
					}
				}
			}

			list = new List<MenuList>();
			listV = new List<string>();

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			int[] measure = font.MeasureString("P");

			int available = (OpenGL.Height - 137 - 115);

			int square = measure[1] + 10;

			// m is the page size. For example, with a height of 768 and a glyph height of 16,
			// available = 516 and square = 26, so m = 19.
			int m = available / square;

			int ii = 0;
			int jj = 0;

			int columnStart = 35;

            for (int j = 0; j < valid.Count; j++)
			{
                // The bounds are inclusive, so up to m + 1 rows are built: rows start to start +
                // 19 in the example above.
                if (ii >= start && ii <= start + m)
				{


					string extra = "";
					// Keepers get an asterisk after their name in the row label.
					if (PlayerDescriptionManager.Instance.List[valid[j]].Keeper)
					{
						extra = "*";
					}

					int[] m1 = font.MeasureString(valid[j] + extra);

					MenuList li = null;

					if (parent.IsSeries || parent.IsTournament)
					{
						// Form is scaled into 0..1 between the MIN_FORM and MAX_FORM of
						// GameStateEndOfMatch. Timing and Skill are divided by 100 for the two
						// skill columns.
						float scale	= GameStateEndOfMatch.MAX_FORM - GameStateEndOfMatch.MIN_FORM;
						float value1  = (PlayerDescriptionManager.Instance.List[valid[j]].BattingForm - GameStateEndOfMatch.MIN_FORM) / scale;
						float value1B = (PlayerDescriptionManager.Instance.List[valid[j]].BowlingForm - GameStateEndOfMatch.MIN_FORM) / scale;

						float value2 = (PlayerDescriptionManager.Instance.List[valid[j]].Timing / 100.0f);
						float value3 = (PlayerDescriptionManager.Instance.List[valid[j]].Skill / 100.0f);

						li = new MenuListValueColumns(columnStart, 122 + jj * (measure[1] + 10), OpenGL.Width - 60, 122 + (jj + 1) * (measure[1] + 10) - 2, valid[j] + extra, jj, new string[] { "BAT SKILL", "BOWL SKILL", "BAT FORM", "BOWL FORM" }, new float[] { value2, value3, value1, value1B });
						(li as MenuListValueColumns).Always = true;
					}
					else
					{
						float value2 = (PlayerDescriptionManager.Instance.List[valid[j]].Timing / 100.0f);
						float value3 = (PlayerDescriptionManager.Instance.List[valid[j]].Skill / 100.0f);

						li = new MenuListValueColumns(columnStart, 122 + jj * (measure[1] + 10), OpenGL.Width - 60, 122 + (jj + 1) * (measure[1] + 10) - 2, valid[j] + extra, jj, new string[] { "BAT SKILL", "BOWL SKILL"}, new float[] { value2, value3 });
					}

					list.Add(li);
					listV.Add(valid[j]);
					jj++;
				}

				ii++;
            }

			// Column headers
			if (list.Count == 0) return;
			// Headers take their x positions and width from the first row's columns, so no headers
			// are added when no rows exist. Each header advances by the column width plus 5.
			int x2 = (list[0] as MenuListValueColumns).ColumnWidth;
			int x1 = (list[0] as MenuListValueColumns).ColumnStart;

			// Headers sit 28 pixels above the first row, which starts at y = 122.
			int y1 = 122 - 28;

			option.Add(new MenuOption(x1, y1, x1 + x2, y1 + 25, "BATTING", -1, true));
			x1 += x2 + 5;

			option.Add(new MenuOption(x1, y1, x1 + x2, y1 + 25, "BOWLING", -1, true));
			x1 += x2 + 5;

			if (parent.IsSeries || parent.IsTournament)
			{
				option.Add(new MenuOption(x1, y1, x1 + x2, y1 + 25, "BAT FORM", -1, true));
				x1 += x2 + 5;

				option.Add(new MenuOption(x1, y1, x1 + x2, y1 + 25, "BOWL FORM", -1, true));
				x1 += x2 + 5;
			}
		}

		/// <summary>
		/// advance makes the first ProcessInput call build the menu.
		/// </summary>
		public GameStateTournamentTeams()
		{
			advance = true;
		}

		public override void ProcessInput(float ms)
		{
			if (advance)
			{
				advance = false;
				CreateMenu();
				return;
			}

			// An export result is shown until any click or key press. Until then the screen
			// ignores other input.
			if (error != -1)
			{
				if (SDL.MouseClicked || SDL.KeyPressed)
				{
					error = -1;
				}

				return;
			}

			// index is the hovered option's Index, or -1 when none is hovered. ProcessVisual
			// passes it to each option's Draw.
			index = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					index = option[i].Index;
					break;
				}
			}

			// Key code 8 leaves the screen without the fade used by RETURN.
			if (SDL.Key(8))
			{
				parent.RemoveState();
				return;
			}

			if (SDL.MouseClicked && SDL.LeftButton)
			{
				if (index != -1)
				{
					while (SDL.LeftButton) SDL.Update();

					// The loop above waits for the left button to be released, so one click
					// triggers one action.
					switch (index)
					{
						// UP
						case 0x00:
						{
							Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
							int[] measure = font.MeasureString("P");

							int available = (OpenGL.Height - 137 - 115);

							int square = measure[1] + 10;

							int m = available / square;

							// Moves back one page of m rows and stops at 0. bar.SetValue runs
							// before CreateMenu nulls bar, so it relies on ProcessVisual having
							// rebuilt bar since the last rebuild.
							start -= m;

							if (start < 0) start = 0;
							bar.SetValue(start);
							CreateMenu();
						}
						break;

						// DOWN
						case 0x01:
						{
							Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
							int[] measure = font.MeasureString("P");

							int available = (OpenGL.Height - 137 - 115);

							int square = measure[1] + 10;

							int m = available / square;



							start += m;

							// Caps start at valid.Count - m + 1. For example, with 30 players and
							// m = 19, start goes from 0 to 19 and is then capped at 12. The check
							// against 0 covers lists shorter than a page.
							if (start > (valid.Count - m + 1)) start = valid.Count - m + 1;
							if (start < 0)  start = 0;
							bar.SetValue(start);
							CreateMenu();
						}
						break;

						// RETURN
						case 0x04:
						{
							// After this state is removed, the state below must be a
							// GameStateTournamentView, since its faded flag is set through an
							// as-cast.
							ModalRenderFadeOut(2 * 60);
							parent.RemoveState();
							(parent.State.Peek() as GameStateTournamentView).faded = true;
						}
						break;

						case 0x05:
						{
							mode = 0;
							start = 0;
							bar = null;
							CreateMenu();
						}
						break;

						case 0x06:
						{
							mode = 1;
							start = 0;
							bar = null;
							CreateMenu();
						}
						break;

						case 0x07:
						{
							mode = 2;
							start = 0;
							bar = null;
							CreateMenu();
						}
						break;

						case 0x09:
						{
							// Entering mode 3 selects the first time key and its first pool.
							time = GetTime(0);
							pool = GetPool(time, 0);
							mode = 3;
							start = 0;
							bar = null;
							CreateMenu();
						}
						break;

						case 0x08:
						{
							// Any exception from Export sets error to 1, and ProcessVisual then
							// stays in the error-pending state until dismissed.
							try
							{
								Export();
								error = 0;
							}
							catch (Exception)
							{
								error = 1;
							}
						}
						break;

						// POOL PREV
						case 0x64:
						{
							// Pool stepping is clamped between the first and last pool under the
							// current time.
							pool = GetPool(time, Math.Max(GetPoolIndex(time, pool) - 1, 0));
							CreateMenu();
						}
						break;

						// POOL NEXT
						case 0x65:
						{
							pool = GetPool(time, Math.Min(GetPoolIndex(time, pool) + 1, GetLastPoolIndex(time)));
							CreateMenu();
						}
						break;

						// TEAM PREV 0x66
						case 0x66:
						{
							// In mode 3 the team buttons step through time keys and reset to that
							// time's first pool. Otherwise they change the team filter, clamped to
							// 0 and GetTeams() - 1. Both paths scroll back to the top.
							if (mode == 3)
							{
								time = GetTime(Math.Max(GetTimeIndex(time) - 1, 0));
								pool = GetPool(time, 0);
							}
							else
							{
								team = Math.Max(0, team - 1);
							}

							start = 0;
							CreateMenu();
						}
						break;

						// TEAM NEXT 0x67
						case 0x67:
						{
							if (mode == 3)
							{
								time = GetTime(Math.Min(GetTimeIndex(time) + 1,  GetLastTimeIndex()));
								pool = GetPool(time, 0);
							}
							else
							{
								int num = GetTeams();
								team = Math.Min(num - 1, team + 1);
							}
							start = 0;
							CreateMenu();
						}
						break;
					}
				}
			}
		}

		public void Export()
		{
			// The file name is player_records-, then ALL or the team name with spaces as
			// underscores, then the short date with slashes turned into dashes, then .csv.
			StreamWriter file = new StreamWriter(".\\reports\\player_records-" + ((team == 0) ? "ALL" : GetTeam(team).Replace(" ", "_")) + "-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv");

			// Writes three sections: batting, bowling and fielding. Each starts with a NAME=count
			// line, and the column header and one row per player in valid are written only when
			// valid is not empty. Every filtered player is exported, not only the visible rows.
			for (int y = 0; y < 3; y++)
			{
				if (y == 0)
				{
					{
						file.WriteLine("BATTING=" + (valid.Count));

						if (valid.Count > 0)
						{
							file.WriteLine("Name,Inns,NO,Runs,HS,Ave,SR,100,50,4s,6s");
							foreach (string name in valid)
							{
								file.Write(name + "," + PlayerDescriptionManager.Instance.List[name].Innings + "," + PlayerDescriptionManager.Instance.List[name].NotOuts + "," + PlayerDescriptionManager.Instance.List[name].Runs + "," + PlayerDescriptionManager.Instance.List[name].HighestScore + (PlayerDescriptionManager.Instance.List[name].HighestNotOut ? "*" : ""));
								// A negative average is written as "-". Otherwise the value is
								// truncated by the int cast, so 45.8 is written as 45.
								if (PlayerDescriptionManager.Instance.List[name].BattingAverage >= 0)
								{	
									file.Write("," + ((int)PlayerDescriptionManager.Instance.List[name].BattingAverage).ToString());
								}
								else
								{
									file.Write(",-");
								}

								file.WriteLine("," + ((int)PlayerDescriptionManager.Instance.List[name].StrikeRate).ToString() + "," + PlayerDescriptionManager.Instance.List[name].Hundreds + "," + PlayerDescriptionManager.Instance.List[name].Fifties + "," + PlayerDescriptionManager.Instance.List[name].Fours + "," + PlayerDescriptionManager.Instance.List[name].Sixes);
							}
						}
					}
				}
				else if (y == 1)
				{
					file.WriteLine("BOWLING=" + (valid.Count));

					if (valid.Count > 0)
					{
						// Test mode reports 5 and 10 wicket hauls; other modes report 4 and 5
						// wicket hauls.
						file.Write("Name,Wkts,BBI,Ave,Econ,SR,");
						if (parent.Mode == GameInstance.GameMode.Test) file.WriteLine("5w,10w");
						else file.WriteLine("4w,5w"); 
						foreach (string name in valid)
						{
							// BBI is written as MostWickets/MostRuns, and the economy rate RPO is
							// written with one decimal place.
							file.Write(name + "," + PlayerDescriptionManager.Instance.List[name].Wickets + "," + PlayerDescriptionManager.Instance.List[name].MostWickets + "/" + PlayerDescriptionManager.Instance.List[name].MostRuns);
							if (PlayerDescriptionManager.Instance.List[name].BowlingAverage >= 0)
							{	
								file.Write("," + ((int)PlayerDescriptionManager.Instance.List[name].BowlingAverage).ToString());
							}
							else
							{
								file.Write(",-");
							}
							file.Write("," + PlayerDescriptionManager.Instance.List[name].RPO.ToString("f1"));
							if (PlayerDescriptionManager.Instance.List[name].StrikeRate2 >= 0)
							{	
								file.Write("," + ((int)PlayerDescriptionManager.Instance.List[name].StrikeRate2).ToString());
							}
							else
							{
								file.Write(",-");
							}
							if (parent.Mode == GameInstance.GameMode.Test) file.Write("," + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls + "," + PlayerDescriptionManager.Instance.List[name].TenWicketHauls);
							else file.Write("," + PlayerDescriptionManager.Instance.List[name].FourWicketHauls + "," + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls); 

							file.WriteLine();
						}
					}
				}
				else if (y == 2)
				{
					file.WriteLine("FIELDING=" + (valid.Count));

					if (valid.Count > 0)
					{
						file.WriteLine("Name,Catches,Runouts,Stumpings");
						foreach (string name in valid)
						{
							file.WriteLine(name + "," + PlayerDescriptionManager.Instance.List[name].Catches + "," + PlayerDescriptionManager.Instance.List[name].Runouts + "," + PlayerDescriptionManager.Instance.List[name].Stumpings);
						}
					}
				}
			}
			

			file.Close();
		}

		/// <summary>
		/// Keeps only the uppercase letters of the first word and then appends the remaining words
		/// unchanged. For example, "Ab Cd Ef" gives "A Cd Ef", and a first word with no capitals
		/// leaves a leading space.
		/// </summary>
		public string TrimName(string name)
		{
			string newName = "";

			string[] array = name.Split(' ');
			for (int i = 0; i < array[0].Length; i++)
			{
				if (Char.IsUpper(array[0][i])) newName += array[0][i];
			}
			for (int i = 1; i < array.Length; i++)
			{
				newName += " " + array[i];
			}

			return newName;
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// When another state sits on top of the stack, this screen only paints solid black.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateTournamentTeams))
			{
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
				return;
			}

			// Paints a white base, the centered logo and a darkening overlay before the panel,
			// options and rows.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1, 1, 1);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			///////////////////////////////////////////////////////////////

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

			Colour temp = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour temp2 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

			int[] measure = font.MeasureString("RECORDS");

			DrawHeader("PLAYER STATISTICS");

			OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, temp);
		
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(index, ms);
			}

			for (int i = 0; i < list.Count; i++)
			{
				list[i].Draw();
			}

			Font fontA = font;

			measure = font.MeasureString("P");

			int available = (OpenGL.Height - 137 - 115);

			int square = measure[1] + 10;

			int m = available / square;
		
			Gl.glColor3f(1, 1, 0);
			string teamSelected = string.Empty;
			if (team == 0)
			{
				teamSelected = "ALL";
			}
			else
			{
				teamSelected = GetTeam(team);
			}
			OpenGL.DrawButton(OpenGL.Width / 2 - 100, 59, OpenGL.Width / 2 + 100, 89, temp);
			measure = fontA.MeasureString(teamSelected);
			DrawOutline(OpenGL.Width / 2 - measure[0] / 2, 59 + 8 + measure[1] / 2 + 7, teamSelected, Colour.Yellow, fontA);

			// Bar
			if (bar == null)
			{
				// The bar covers 0 to valid.Count with a page of m. It is recreated here after
				// each CreateMenu, which sets bar to null.
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid.Count, 0, m);
			}
			bar.SetValue(start);

			// update mouse
			int v = bar.Update();

			// bar.Update returns -1 unless the user moved it. A new value becomes start, and the
			// menu is rebuilt.
			if (v != -1)
			{
				start = v;
				CreateMenu();
				// CreateMenu has just set bar to null, so the bar is recreated at once for the
				// Draw call below.
				if (bar == null)
				{
					bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid.Count, 0, m);
					bar.SetValue(start);
				}
			}

			bar.Draw();

			// Draw cursors
			Gl.glColor3f(1, 1, 1);
			// The cursor is drawn last so it appears above everything else.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
