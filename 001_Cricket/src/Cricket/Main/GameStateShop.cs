/*
 * Runs the in-game equipment shop screen where the career player buys bats, pads, gloves and
 * helmets. CreateMenu collects the item names of the current category (mode) into valid, sorts
 * them by cost and rebuilds the option widgets. ProcessVisual draws the scrolling item list and
 * tracks the hovered row in eIdx, which opens a YES/NO purchase dialog when clicked. ProcessInput
 * then acts on whichever widget is under the mouse. The list, the trackbar and the dialog share
 * start, mode, selected and eIdx, and the first ProcessInput call must build the menu before
 * widgets exist.
 */
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using System.Collections.Generic;
using System.IO;
using System;
using Cricket.Main.GameObject;
using Ionic.Zip;

namespace Cricket.Main
{
	public class GameStateShop:GameStateMenu
	{

		/// <summary>
		/// Translucent colours shared by shop screens; dark fills the purchase confirmation box.
		/// </summary>
		protected static Colour mselect = new Colour(0.0f, 0.69f, 0.73f, 0.5f);
		/// <summary>
		/// Item names of the current category, ordered by descending cost; rows, hover and
		/// selection indices all point into this list.
		/// </summary>
		List<string> valid;

		protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);

		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

		List<MenuOption> option;
		/// <summary>
		/// Index of the widget under the mouse this frame, or -1; option widgets draw themselves
		/// highlighted against it.
		/// </summary>
		int mselection = -1;
		bool needsUpdate;
		Colour black = new Colour(0, 0, 0, 0.25f);
		/// <summary>
		/// Position in valid of the first visible row; paging, the trackbar and mode changes reset
		/// or move it.
		/// </summary>
		int start = 0;
		/// <summary>
		/// Current equipment category, used both as a cast to EquipmentDescription.EQUIPMENT_TYPE
		/// and as a tab selector (0 bats, 1 pads, 2 gloves, 3 helmets).
		/// </summary>
		int mode;
		protected MenuList list;
		MenuTrackBar bar;
		List<MenuOption> option2;
		string time;
		string pool;
		int team;
		/// <summary>
		/// Overlay state: -1 none, 0 export success message, 1 export failure message; any click or
		/// key clears it in ProcessInput.
		/// </summary>
		int error = -1;

		/// <summary>
		/// Returns the position of time in the enumeration order of parent.PrevTeams keys, or -1 if
		/// it is not present.
		/// </summary>
		int GetTimeIndex(string time)
		{
			int index = 0;
			foreach (string t in parent.PrevTeams.Keys)
			{
				if (t.CompareTo(time) == 0) { return index; }
				index++;
			}
			return -1;
		}
		/// <summary>
		/// Inverse of GetTimeIndex: returns the key at position idx, or null when idx is past the
		/// end.
		/// </summary>
		string GetTime(int idx)
		{
			int index = 0;
			foreach (string t in parent.PrevTeams.Keys)
			{
				if (index == idx) { return t; }
				index++;
			}
			return null;
		}
		/// <summary>
		/// Equals -1 when PrevTeams is empty.
		/// </summary>
		int GetLastTimeIndex() { return parent.PrevTeams.Keys.Count - 1; }
		/// <summary>
		/// Same positional lookup as GetTimeIndex, over the pool keys of one time entry; time must
		/// be a valid key.
		/// </summary>
		int GetPoolIndex(string time, string pool)
		{
			int index = 0;
			foreach (string t in parent.PrevTeams[time].Keys)
			{
				if (t.CompareTo(pool) == 0) { return index; }
				index++;
			}
			return -1;
		}
		int GetLastPoolIndex(string time) { return parent.PrevTeams[time].Keys.Count - 1; }
		string GetPool(string time, int idx)
		{
			int index = 0;
			foreach (string t in parent.PrevTeams[time].Keys)
			{
				if (index == idx) { return t; }
				index++;
			}
			return null;
		}




		/// <summary>
		/// Counts selectable team slots: one leading slot plus every TeamList name plus PrevTeams
		/// names not already seen in TeamList.
		/// </summary>
		int GetTeams()
		{
			//first add all the main teams

			List<string> added = new List<string>();
			// Starts at 1 so that slot 0 stands for all teams, matching the "ALL" file name in
			// Export.
			int teams = 1;


			foreach (string league in parent.TeamList.Keys)
			{
				foreach (string name in parent.TeamList[league].Keys)
				{
					teams++;
					added.Add(name);
				}
			}

			foreach (string time in parent.PrevTeams.Keys)
			{
				foreach (string pool in parent.PrevTeams[time].Keys)
				{
					foreach (string name in parent.PrevTeams[time][pool].Keys)
					{
						if (!added.Contains(name))
							teams++;
					}
				}
			}


			return teams;
		}




		/// <summary>
		/// Walks teams in the same order as GetTeams and returns the name whose 1-based position
		/// equals the team field; returns an empty string when no slot matches.
		/// </summary>
		string GetTeam(int teamNumber)
		{
			string mostWickets = string.Empty;
			int index = 0;
			List<string> added = new List<string>();
				foreach (string league in parent.TeamList.Keys)
				{
					foreach (string name in parent.TeamList[league].Keys)
					{
					added.Add(name);
					if (index + 1 == team)
						{
							mostWickets = name;
							break;
						}
						index++;
					}
					// Stops the league loop once the inner loop has found the match.
					if (mostWickets.Length > 0 && index + 1 == team)
						return mostWickets;
				}

			foreach (string time in parent.PrevTeams.Keys)
				{
					foreach (string pool in parent.PrevTeams[time].Keys)
					{
						foreach (string name in parent.PrevTeams[time][pool].Keys)
						{
						if (!added.Contains(name))
						{ 
							if (index + 1 == team)
							{
								mostWickets = name;
								break;
							}

							index++;
						}
						}
						if (mostWickets.Length > 0 && index + 1 == team)
							break;
					}
					if (mostWickets.Length > 0 && index + 1 == team)
						break;
				}
			return mostWickets;
		}

		/// <summary>
		/// Returns the team a player belongs to, checking TeamList rosters, then TeamList starting
		/// lineups, then PrevTeams rosters, and null if none lists the player.
		/// </summary>
		string FindTeam(string player)
		{
			foreach (string league in parent.TeamList.Keys)
			{
				foreach (string name in parent.TeamList[league].Keys)
				{
					foreach (string s in TeamManager.Instance.TeamList[name].Players)
					{
						if (s.CompareTo(player) == 0)
						{
							return name;
						}
					}
				}
			}
			foreach (string league in parent.TeamList.Keys)
			{
				foreach (string name in parent.TeamList[league].Keys)
				{
					foreach (string s in TeamManager.Instance.TeamList[name].StartingLineup)
					{
						if (s.CompareTo(player) == 0)
						{
							return name;
						}
					}
				}
			}


			foreach (string time in parent.PrevTeams.Keys)
			{
				foreach (string pool in parent.PrevTeams[time].Keys)
				{
					foreach (string name in parent.PrevTeams[time][pool].Keys)
					{
						foreach (string s in TeamManager.Instance.TeamList[name].Players)
						{
							if (s.CompareTo(player) == 0)
							{
								return name;
							}
						}
					}
				}
			}


			return null;
		}




		/// <summary>
		/// Rebuilds option from scratch: item list for the current mode, scroll arrows, the
		/// player's current equipment and money, column headers and category tabs. Called after
		/// every change of mode, page, selection or hovered row.
		/// </summary>
		public void CreateMenu()
		{
			option = new List<MenuOption>();
			valid = new List<string>();

			try {
				// Keeps only the category whose enum value equals mode; an exception here is
				// printed and leaves valid partly or fully empty.
				foreach (EquipmentDescription.EQUIPMENT_TYPE t in EquipmentDescriptionManager.Instance.List.Keys)
				{
					if (mode == (int)t)
					{
						foreach (string e in EquipmentDescriptionManager.Instance.List[t].Keys)
						{
							valid.Add(e);
						}
					}
				}
			} catch (System.Exception e)
			{
				Console.WriteLine(e.Message);
			}


			//sort by price
			for (int i = 0; i < valid.Count; i++)
			{
				for (int j = i + 1; j < valid.Count; j++)
				{
					if (EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[j]].Cost > 
						EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[i]].Cost)
					{
						string s = valid[j];
						valid[j] = valid[i];
						valid[i] = s;
					}
				}
			}

			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			int height = f.MeasureString("P")[1];

			// Visible row count: screen height minus header and footer margins, divided by row
			// pitch. Example: height 768 and glyph height 19 give 603 / 24 = 25 rows.
			int entries = (OpenGL.Height - 77 - 88) / (height + 5);


			// Scroll arrows use indices 0 and 1, handled as page up and page down in ProcessInput;
			// the extra flag is true at the top or when the last item is already visible.
			option.Add(new MenuOptionImage(OpenGL.Width - 30 - 12, 60, OpenGL.Width - 30 + 12, 85, 0, start == 0, "gui", "gui", "up"));
			option.Add(new MenuOptionImage(OpenGL.Width - 30 - 12, OpenGL.Height - 70, OpenGL.Width -30+12, OpenGL.Height -45, 1, start + entries >= valid.Count, "gui", "gui", "down"));

			int x = 310;

			int centerStat = (int)(OpenGL.Width * 0.4f);

				PlayerDescription me = PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()];

				int y = 115;
				// Equipment slots 0 to 3 hold bat, pads, gloves and helmet names; displayed names
				// are cut to at most 20 characters.
				string v = me.Equipment[0];

				option.Add(new MenuOption(15, y, 75, y + 30, "BAT", 1000, false){disableHover = true});
				option.Add(new MenuOption(80, y, (10 + centerStat - 30), y + 30, v.Substring(0, Math.Min(20, v.Length)), 1000, true){disableHover = true});
				y += 35;
				v = me.Equipment[1];
				option.Add(new MenuOption(15, y, 75, y + 30, "PADS", 1000, false){disableHover = true});
				option.Add(new MenuOption(80, y, (10 + centerStat - 30), y + 30, v.Substring(0, Math.Min(20, v.Length)), 1000, true){disableHover = true});
				y += 35;
				v = me.Equipment[2];
				option.Add(new MenuOption(15, y, 75, y + 30, "GLOVES", 1000, false){disableHover = true});
				option.Add(new MenuOption(80, y, (10 + centerStat - 30), y + 30, v.Substring(0, Math.Min(20, v.Length)), 1000, true){disableHover = true});
				y += 35;
				v = me.Equipment[3];
				option.Add(new MenuOption(15, y, 75, y + 30, "HELMET", 1000, false){disableHover = true});
				option.Add(new MenuOption(80, y, (10 + centerStat - 30), y + 30, v.Substring(0, Math.Min(20, v.Length)), 1000, true){disableHover = true});
				y += 35;

				// Money is multiplied by the nationality's currency factor (second entry) and
				// prefixed with the first entry, then grouped by Split.
				v = RegionalDescriptionManager.Instance.currency[me.Nationality][0] + Split((int)(me.Money * (float)RegionalDescriptionManager.Instance.currency[me.Nationality][1]));

				// Preview of the balance after purchase: the row awaiting confirmation takes
				// priority over the hovered row. Example: money 1000, cost 300, factor 2 gives
				// "(1,400)".
				if (selected != -1)
					v += " (" + Split((int)((me.Money - EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[selected]].Cost) * (float)RegionalDescriptionManager.Instance.currency[me.Nationality][1])) + ")";
				else if (eIdx != -1)
					v += " (" + Split((int)((me.Money - EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[eIdx]].Cost) * (float)RegionalDescriptionManager.Instance.currency[me.Nationality][1])) + ")";

				option.Add(new MenuOption(15, OpenGL.Height - 45 - 30, 75, OpenGL.Height - 45, "MONEY", 1000, false){disableHover = true});
				option.Add(new MenuOption(80, OpenGL.Height - 45 - 30, (10 + centerStat - 30), OpenGL.Height - 45, v, 1000, true){disableHover = true});
				y += 35;

			y = 115;

			// Tooltips cover the same four equipment rows and show each modifier as a percent; a
			// modifier of 0.4 gives 0.4 * 0.25 * 100 = "+10%".
			option.Add(new ToolTip(15, y, 10 + centerStat - 30, y + 30, "+" + (int)(EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat][me.Equipment[0]].Modifier * 0.25f * 100) + "% TO TIMING", 1000, false));
			y += 35;
			option.Add(new ToolTip(15, y, 10 + centerStat - 30, y + 30, "+" + (int)(EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.pad][me.Equipment[1]].Modifier * 0.25f * 100) + "% TO PROTECTION", 1000, false));
			y += 35;
			option.Add(new ToolTip(15, y, 10 + centerStat - 30, y + 30, "+" + (int)(EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.gloves][me.Equipment[2]].Modifier * 0.25f * 100) + "% TO PROTECTION", 1000, false));
			y += 35;
			option.Add(new ToolTip(15, y, 10 + centerStat - 30, y + 30, "+" + (int)(EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.helmet][me.Equipment[3]].Modifier * 0.25f * 100) + "% TO PROTECTION", 1000, false));
			y += 35;

// Column headers use index -1 so clicks on them fall through to the default case.
option.Add(new MenuOption(15, 55, 25 + f.MeasureString("CURRENT EQUIPMENT")[0], 80, "CURRENT EQUIPMENT", -1, true));
				x = 10 + centerStat - 20 + 5 + 5;
				option.Add(new MenuOption(x, 55, OpenGL.Width - 15 - 50 - 135 - 15 - 65 - 15, 80, "NAME", -1, true));
				x = OpenGL.Width - 15 - 50 - 65 - 15 - 65 - 15 + 15;
				option.Add(new MenuOption(x, 55, x + 65, 80, "BONUS", -1, true));
				x += 80;
				option.Add(new MenuOption(x, 55, x + 65, 80, "COST", -1, true));




			x = OpenGL.Width / 2 - 260;
			// Category tabs: indices 5, 7, 6 and 8 switch mode to 0, 1, 2 and 3; the last argument
			// highlights the active tab.
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "BATS", 5, mode == 0));
				x += 105;
				option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "PADS", 7, mode == 1));
			x += 105;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "GLOVES", 6, mode == 2));
			x += 105;
			option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "HELMETS", 8, mode == 3));
				x += 105;
				option.Add(new MenuOption(x, OpenGL.Height - 30, x+100, OpenGL.Height - 1, "RETURN", 4));



		}



		

		/// <summary>
		/// needsUpdate defers CreateMenu to the first ProcessInput call.
		/// </summary>
		public GameStateShop() : base()
		{
			needsUpdate = true;
		}

		/// <summary>
		/// Row under the mouse in the current frame, recomputed by ProcessVisual; -1 when none or
		/// when the row is unaffordable.
		/// </summary>
		public int eIdx = -1;
		
		/// <summary>
		/// eIdx from the previous frame, compared to detect hover changes.
		/// </summary>
		public int lIdx = -1;
		/// <summary>
		/// Row awaiting purchase confirmation, or -1; while set, input is routed to the dialog
		/// buttons.
		/// </summary>
		public int selected = -1;

		public override void ProcessInput(float ms)
		{

			// The first call only builds the menu, so widget lists exist before any hit testing.
			if (needsUpdate) {
				needsUpdate = false;
				CreateMenu ();
			}
			else if (error != -1)
			{
				if (SDL.MouseClicked || SDL.KeyPressed)
					error = -1;
			}
			else
			{
				//check for mouse and keyboard now
				mselection = -1;

				// With the dialog open only YES/NO are hit-tested, so list and tab widgets
				// underneath cannot be clicked.
				if (selected != -1)
				{
					for (int i = 0; i < option2.Count; i++)
					{
						if (option2[i].MouseOver(SDL.MouseX, SDL.MouseY))
						{
							mselection = option2[i].Index;
							break;
						}
					}
				}
				else
				{
					for (int i = 0; i < option.Count; i++)
					{
						if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
						{
							mselection = option[i].Index;
							break;
						}
					}
				}

				// Key code 8 leaves the shop immediately.
				if (SDL.Key(8))
				{
					parent.RemoveState();
					return;
				}
				else if (SDL.MouseClicked && SDL.LeftButton && mselection != -1)
				{
					// Blocks until the button is released, so the same press is not seen again by
					// the next state or frame.
					while (SDL.LeftButton)
						SDL.Update();

					switch (mselection)
					{
					case 2:
						break;
					case 3:
						break;
					// YES: adds the item to the player, deducts its base cost and rebuilds so the
					// current equipment and money refresh.
					case 5000:
						PlayerDescription mine = PlayerDescriptionManager.Instance.List [parent.FindCareerPlayer()];
						mine.AddEquipment (valid[selected], (EquipmentDescription.EQUIPMENT_TYPE)mode);
						mine.Money -= EquipmentDescriptionManager.Instance.List [(EquipmentDescription.EQUIPMENT_TYPE)mode] [valid [selected]].Cost;
						selected = -1;
						CreateMenu ();
						break;
					case 5001:
						selected = -1;
						break;
					case 0:
						Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
						int height = f.MeasureString("P")[1];

						int entries = (OpenGL.Height - 77 - 88) / (height + 5);

						// Page up by one screen of rows, clamped at 0.
						start -= entries;
						if (start < 0)
							start = 0;

						bar.SetValue(start);
						CreateMenu();


						break;
					case 1:

						Font f2 = FontManager.Instance.GetFont(@".\textures\font_default.png");
						int height2 = f2.MeasureString("P")[1];

						int entries2 = (OpenGL.Height - 77 - 88) / (height2 + 5);

						start += entries2;
						// Page down clamp. Example: 40 items and 25 rows: start 0 becomes 25, then
						// clamps to 40 - 25 + 1 = 16.
						if (start > valid.Count - entries2 + 1)
							start = valid.Count - entries2 + 1;
						if (start < 0)
							start = 0;
						// Keeps the trackbar thumb in step with the new start.
						bar.SetValue(start);
						CreateMenu();
						break;
					case 4:
						ModalRenderFadeOut(120);
						parent.RemoveState();
						break;
					case 5:
						mode = 0;
						start = 0;
						// Dropping the trackbar makes ProcessVisual recreate it sized for the new
						// category's item count.
						bar = null;
						CreateMenu();
						break;
					case 6:
						mode = 2;
						start = 0;
						bar = null;
						CreateMenu();
						break;
					case 7:
						mode = 1;
						start = 0;
						bar = null;
						CreateMenu();
						break;
					case 8:
						mode = 3;
						start = 0;
						bar = null;
						CreateMenu();
						break;
					// Steps pool within the current time, clamped to the first and last pool.
					case 100:
						pool = GetPool(time, Math.Max(GetPoolIndex(time, pool) - 1, 0));
						CreateMenu();
						break;
					case 101:
						pool = GetPool(time, Math.Min(GetPoolIndex(time, pool) + 1, GetLastPoolIndex(time)));
						CreateMenu();

						break;
					// In mode 3 steps time and resets pool to the first pool; otherwise lowers
					// team, not below 0.
					case 102:
						if (mode == 3)
						{
							time = GetTime(Math.Max(GetTimeIndex(time) - 1, 0));
							pool = GetPool(time, 0);
						}
						else
							team = Math.Max(0, team - 1);
						CreateMenu();
						break;
					// In mode 3 moves to the next time, clamped to the last; otherwise raises team
					// up to GetTeams() - 1.
					case 103:
						if (mode == 3)
						{
							time = GetTime(Math.Min(GetTimeIndex(time) + 1, GetLastTimeIndex()));
							pool = GetPool(time, 0);
						}
						else
						{
							int max = GetTeams();
							team = Math.Min(max - 1, team + 1);
						}
						CreateMenu();
						break;
					default:
						break;

					}
				}
			}
		}

		/// <summary>
		/// Writes a CSV of batting, bowling and fielding sections, each headed by a NAME=count
		/// line, looking up each name in valid as a player.
		/// </summary>
		public void Export()
		{
			// The file name uses ALL or the team name with spaces as underscores; slashes in the
			// date become dashes so they are not taken as directory separators.
			using (StreamWriter b = new StreamWriter(@".\reports\player_records-" + (team == 0?"ALL":GetTeam(team).Replace(" ", "_")) + "-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv"))
			{
				for (int u = 0; u < 3; u++)
				{
					if (u == 0)
					{
						b.WriteLine("BATTING=" + (valid.Count));

						if (valid.Count > 0)
						{
							b.WriteLine("Name,Inns,NO,Runs,HS,Ave,SR,100,50,4s,6s");

							foreach (string t in valid)
							{
								b.Write(t + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].Innings + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].NotOuts + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].Runs + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].HighestScore + "");
								if (PlayerDescriptionManager.Instance.List[t].HighestNotOut)
									b.Write("*");
								// Negative averages are written as "-".
								if (PlayerDescriptionManager.Instance.List[t].BattingAverage >= 0)
									b.Write("," + (int)PlayerDescriptionManager.Instance.List[t].BattingAverage);
								else
									b.Write(",-");
								b.WriteLine("," + (int)PlayerDescriptionManager.Instance.List[t].StrikeRate + ","
									+ PlayerDescriptionManager.Instance.List[t].Hundreds + ","
									+ PlayerDescriptionManager.Instance.List[t].Fifties + ","
									+ PlayerDescriptionManager.Instance.List[t].Fours + ","
									+ PlayerDescriptionManager.Instance.List[t].Sixes);
							}
						}
					}
					else if (u == 1)
					{
						b.WriteLine("BOWLING=" + (valid.Count));
						if (valid.Count > 0)
						{
							b.Write("Name,Wkts,BBI,Ave,Econ,SR");
							// Test mode reports five- and ten-wicket hauls; other modes report
							// four- and five-wicket hauls, matching the header chosen above.
							if (parent.Mode == GameInstance.GameMode.Test)
								b.WriteLine(",5w,10w");
							else
								b.WriteLine(",4w,5w");

							foreach (string t in valid)
							{
								b.Write(t + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].Wickets + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].MostWickets + "/" + PlayerDescriptionManager.Instance.List[t].MostRuns);
								if (PlayerDescriptionManager.Instance.List[t].BowlingAverage >= 0)
									b.Write("," + (int)PlayerDescriptionManager.Instance.List[t].BowlingAverage);
								else
									b.Write(",-");
								b.Write("," + PlayerDescriptionManager.Instance.List[t].RPO.ToString("f1"));
								if (PlayerDescriptionManager.Instance.List[t].StrikeRate2 >= 0)
									b.Write("," + (int)PlayerDescriptionManager.Instance.List[t].StrikeRate2);
								else
									b.Write(",-");

								if (parent.Mode == GameInstance.GameMode.Test)
									b.Write("," + PlayerDescriptionManager.Instance.List[t].FiveWicketHauls + "," + PlayerDescriptionManager.Instance.List[t].TenWicketHauls);
								else
									b.Write("," + PlayerDescriptionManager.Instance.List[t].FourWicketHauls + "," + PlayerDescriptionManager.Instance.List[t].FiveWicketHauls);

								b.WriteLine();
							}
						}
					}
					else if (u == 2)
					{
						b.WriteLine("FIELDING=" + (valid.Count));
						if (valid.Count > 0)
						{
							b.WriteLine("Name,Catches,Runouts,Stumpings");
							foreach (string t in valid)
							{
								b.Write(t + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].Catches + ",");
								b.Write(PlayerDescriptionManager.Instance.List[t].Runouts + ",");
								b.WriteLine(PlayerDescriptionManager.Instance.List[t].Stumpings);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Keeps only the capital letters of the first word and appends the remaining words, e.g.
		/// "John Smith" becomes "J Smith".
		/// </summary>
		public string TrimName(string name)
		{
			string ret = "";
			string[] s = name.Split(' ');
			for (int i = 0; i < s[0].Length; i++)
			{
				if (Char.IsUpper(s[0][i]))
					ret += s[0][i];
			}

			for (int i = 1; i < s.Length; i++)
				ret += " " + s[i];

			return ret;
		}

		/// <summary>
		/// Inserts a comma every three digits counting from the right, e.g. 1234567 becomes
		/// "1,234,567".
		/// </summary>
		public string Split(int value)
		{
			string s = value + "";

			string r = "";

			int index = 0;
			for (int i = s.Length - 1; i >= 0; i--)
			{
				if (index > 0 && index % 3 == 0)
					r = "," + r;
				r = s[i] + r;
				index++;
			}

			return r;
		}

		/// <summary>
		/// Draws the shop each frame, and also detects the hovered row and opens the purchase
		/// dialog, so input handling depends on this running.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			// When another state is on top of the stack, only a black screen is drawn.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateShop))
			{
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
				return;
			}

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1, 1, 1);

			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");

			Colour heading1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			int[] s = f.MeasureString("RECORDS");

			GameStateMenu.DrawHeader("SHOP");


			int size = (int)(OpenGL.Width * 0.4f);
			int height = f.MeasureString("P")[1];

			int seperator = OpenGL.Width - size;

			OpenGL.DrawButton(10, 50, 10 + size - 20, OpenGL.Height - 40, heading1);
			OpenGL.DrawButton(10 + size - 20 + 5, 50, 10 + size - 20 + 5 + seperator, OpenGL.Height - 40, heading1);

			// Same row count formula as CreateMenu and the paging cases; they must agree for
			// scrolling to line up.
			int entries = (OpenGL.Height - 77 - 88) / (height + 5);

				Gl.glColor3f(1f, 1f, 0f);
				if (valid.Count == 0)
				{
					string nnn = "There are no items to show.";
					s = f.MeasureString(nnn);

				OpenGL.DrawButton(305, OpenGL.Height / 2 - 25, OpenGL.Width - 10, OpenGL.Height / 2 + 25, heading1);
					Gl.glColor3f(1f, 1f, 1f);
					int px = (305 + OpenGL.Width - 10) / 2;
				GameState.DrawOutline(px - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, nnn, Colour.White, f);
				}

				entries = (OpenGL.Height - 77 - 88) / (height + 5);
		

					// Saves the last hovered row and clears it; the row loop sets it again if the
					// mouse is over an affordable row.
					lIdx = eIdx;
					eIdx = -1;

					PlayerDescription me = PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()];
					for (int i = start; i <= Math.Min(valid.Count - 1, start+entries - 1); i++)
					{
					int j = 10 + size - 20 + 5 + 10;
				
					Colour c = Colour.White;
					// Unaffordable rows are red and skip the hover test, so they can never become
					// eIdx or be selected.
					if (me.Money < EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[i]].Cost)
					{
						c = Colour.Red_;
					}
					else if (SDL.MouseY >= 90 + height + 5 + ((i - start) - 1) * (height + 5) && SDL.MouseY <= 90 + height + 5 + ((i - start + 1) - 1) * (height + 5) - 5 && SDL.MouseX >= j && SDL.MouseX <= OpenGL.Width - 15)
					{

					eIdx = i;
						DrawButton(j, 90 + height + 5 + ((i - start) - 1) * (height + 5) + 1, OpenGL.Width - 50, 90 + height + 5 + ((i - start + 1) - 1) * (height + 5) + 4);
					}
					else if (selected == i)
					{
						GameStateMenu.DrawButton4(j, 90 + height + 5 + ((i - start) - 1) * (height + 5) + 1, OpenGL.Width - 50, 90 + height + 5 + ((i - start + 1) - 1) * (height + 5) + 4);
					}

					GameState.DrawOutline(j + 5, 90 + height + 5 + (i - start) * (height + 5), valid[i], c, f);
					j = OpenGL.Width - 15 - 50 - 65 - 15 - 65 - 15 + 15;
					GameState.DrawOutline(j + 5, 90 + height + 5 + (i - start) * (height + 5), "+"+(int)(EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[i]].Modifier * 0.25f*100)+"%", c, f);
					j += 80;
					GameState.DrawOutline(j + 5, 90 + height + 5 + (i - start) * (height + 5), RegionalDescriptionManager.Instance.currency[me.Nationality][0] + Split((int)(EquipmentDescriptionManager.Instance.List[(EquipmentDescription.EQUIPMENT_TYPE)mode][valid[i]].Cost * (float)RegionalDescriptionManager.Instance.currency[me.Nationality][1])), c, f);
					
				}

			// Rebuilding on hover change refreshes the money preview in the equipment panel.
			if (eIdx != lIdx)
				CreateMenu();


			Gl.glColor4f(1, 1, 1, 1);

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(mselection, ms);
			}


			// The trackbar is created lazily with range 0 to the item count and a page of entries
			// rows.
			if (bar == null)
				bar = new MenuTrackBar(OpenGL.Width - 30 - 12, 90, OpenGL.Width - 30 + 12, OpenGL.Height - 85, 0, valid.Count, 0, entries);

			// Update returns a new start when the user drags the bar, or -1 when unchanged.
			int ns = bar.Update();
			if (ns != -1)
			{
				start = ns;
				CreateMenu();
			}

			bar.Draw();

			// Edge-triggered click: fires only on the frame the left button goes down.
			if (eIdx != -1 && SDL.LeftButton && !SDL.OldLeftButton)
			{
				selected = eIdx;

				// The YES/NO buttons are built once and reused for every later purchase.
				if (option2 == null)
				{
					option2 = new List<MenuOption>();


					int x = OpenGL.Width / 2 - 102;
					int y = OpenGL.Height / 2 - 32;

					y += 35;
					option2.Add(new MenuOption(x, y, x + 100, y + 30, "YES", 5000, false));
					x += 105;
					option2.Add(new MenuOption(x, y, x + 100, y + 30, "NO", 5001, false));
				}
			}


			if (selected != -1)
			{
				string s2 = "Purchase [" + valid[selected] + "]?";

				int wid = f.MeasureString(s2)[0];
				// The dialog is at least 300 pixels wide and grows with the item name.
				int widp = Math.Max(wid+20, 300);
				int x = OpenGL.Width / 2 - widp/2;
				int y = OpenGL.Height / 2 - 45;
			OpenGL.DrawButton(x, y, OpenGL.Width - (x), OpenGL.Height - (y), dark);

			GameState.DrawOutline(OpenGL.Width / 2 - f.MeasureString(s2)[0] / 2, OpenGL.Height / 2 - 32 + 20, s2, Colour.White, f);

			for (int i = 0; i < option2.Count; i++)
			{
				option2[i].Draw(mselection, ms);
			}

			}

			//error handling
			if (error == 0)
			{


				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

				string n = "Tournament results successfully exported!";
				s = f.MeasureString(n);
				OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, heading1);

				Gl.glColor3f(1, 1, 1);
				f.DrawString(OpenGL.Width / 2 - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, n, 0);
			}
			else if (error == 1)
			{

				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

				string n = "Error exporting tournament results.";
				s = f.MeasureString(n);
				OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, heading1);

				Gl.glColor3f(1, 1, 1);
				f.DrawString(OpenGL.Width / 2 - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, n, 0);
			}

			// The cursor is drawn last so it stays above every panel and overlay.
			Gl.glColor3f(1, 1, 1);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
