/*
 * Shows a top-10 team leaderboard for the active profile and one of four game modes, read from the
 * team_ranking table of the "main" database. Each row gets an arrow from comparing its position
 * with the team's stored rank in prev_team_ranking. The prev and next buttons step the mode, CLEAR
 * deletes the current mode's rows, and RETURN turns caching off and pops the state. The firstWrite
 * flag makes the first draw after construction, a mode change or a clear insert a 1000-point row
 * for any team lacking one, done with caching off; later draws only query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cricket.Main.GameObject;
using GameEngine.Database;
using Utility.Graphics;
using Utility.Input;
using Resources.Sprites;
using Resources.Fonts;

using Tao.OpenGl;
namespace Cricket.Main
{ 
	class GameStateTeamRecords : GameStateMenu
	{ 
		private int mode; 
		private List<MenuOption> option = new List<MenuOption>(); 
		private bool firstWrite = true; 
		private bool animate;

		/// <summary>
		/// Row stripes: even rows use light and light2, odd rows dark and dark2.
		/// </summary>
		protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

		public GameStateTeamRecords()
		{ 
			animate = true; 
			CreateMenu(); 
			DatabaseManager.Instance.Clear("main"); 
			DatabaseManager.Instance.SetCaching("main", true); 
		} 
		/// <summary>
		/// Doubles each double quote so a name can sit inside the double-quoted SQL literals built
		/// below; a"b becomes a""b, and null is returned unchanged.
		/// </summary>
		private static string Escape(string value)
		{
			return value == null ? value : value.Replace("\"", "\"\"");
		}
		private void CreateMenu()
		{ 
			option = new List<MenuOption>(); 

			// Option indices match the switch in ProcessInput: CLEAR 0, RETURN 1, prev 2, next 3.
			// The image buttons get a flag for whether mode is at its lower or upper end, so
			// CreateMenu is rerun after each mode change to refresh it.
			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 130, OpenGL.Height - 30, OpenGL.Width / 2 - 105, OpenGL.Height - 1, 2, mode == 0, "gui", "gui", "prev")); 
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 105, OpenGL.Height - 30, OpenGL.Width / 2 + 130, OpenGL.Height - 1, 3, mode == 3, "gui", "gui", "next")); 

			option.Add(new MenuOption(OpenGL.Width / 2 - 235, OpenGL.Height - 30, OpenGL.Width / 2 - 135, OpenGL.Height - 1, "CLEAR", 0, false)); 
			option.Add(new MenuOption(OpenGL.Width / 2 + 135, OpenGL.Height - 30, OpenGL.Width / 2 + 235, OpenGL.Height - 1, "RETURN", 1, false));
		}
		private void ClearRecords()
		{
			DatabaseManager.Instance.Clear("main");

			// Only rows for the current mode and active profile are deleted; resetting firstWrite
			// makes the next draw reseed each team at 1000 points.
			DatabaseManager.Instance.ExecuteCommand("main", "delete from team_ranking where mode = " + mode + " and profile=\"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\""); 
			DatabaseManager.Instance.ExecuteCommand("main", "delete from prev_team_ranking where mode = " + mode + " and profile=\"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\""); 

			firstWrite = true; 
		}

		public override void ProcessInput(float ms)
		{
			if (animate)
			{
				animate = false; 
			}
			active = -1;
			for (int n = 0; n < option.Count; n++)
			{
				if (option[n].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					active = option[n].Index; 
				}
			}
			if (SDL.LeftButton)
			{
				if (active != -1)
				{
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }
                    switch (active)
					{
						case 0:
							ClearRecords(); 
							break;

						case 1:
							DatabaseManager.Instance.SetCaching("main", false); 
							parent.RemoveState();
							break;

						case 2:
							// Mode stays within 0 to 3; a click at either end still reseeds and
							// rebuilds the menu.
							if (mode > 0) {
								mode--; 
							}
							firstWrite = true; 
							CreateMenu();
							break;

						case 3:
							if (mode < 3) {
								mode++; 
							}
							firstWrite = true; 
							CreateMenu();
							break;
					}
				}
			}
		}
		public override void ProcessVisual(float ms, float ms2)
		{
			// When another state is on top of the parent's stack, only a black fill is drawn.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateTeamRecords))
			{
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
			}
			else
			{
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
				Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
				Colour a = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
				int[] l, m;
				l = font.MeasureString("RECORDS");
				GameStateMenu.DrawHeader("TOP 10 TEAMS");
				for (int num = 0; num < option.Count; num++)
				{
					option[num].Draw(active, ms);
				}
                OpenGL.DrawButton(60, 40, OpenGL.Width - 60, OpenGL.Height - 35, a);
                m = font.MeasureString("9999.99");
				Gl.glColor3f(1.0f, 1.0f, 0.0f);
				// p is the table width, since POINTS starts 255 past the left edge; q is eleven
				// rows (header plus ten) of text height plus 10, plus one text height. With
				// 20-pixel text q = 30 * 11 + 20 = 350, and on a 600-high screen s = 40 + 505 / 2
				// - 175 = 117, centring the table between y 40 and 545.
				int p = 255 + m[0];
				int q = (l[1] + 10) * 11 + l[1];
				int r = OpenGL.Width / 2 - p / 2;
				int s = 40 + (OpenGL.Height - 55 - 40) / 2 - q / 2;
				DrawOutline(r, s, "RANK", Colour.Yellow, font);
				DrawOutline(r + 100, s, "TEAM", Colour.Yellow, font);
				DrawOutline(r + 100 + 155, s, "POINTS", Colour.Yellow, font);
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				List<List<object>> data = null;
				Spritesheet sheet;
				int j, t;
				List<List<object>> data2;
				int change;

				string s2;
				if (firstWrite)
				{
					firstWrite = false; 

					DatabaseManager.Instance.SetCaching("main", false); 
					data = DatabaseManager.Instance.ExecuteQuery("main", "select * from team_ranking where mode = " + mode + " and profile=\"" +
						Escape(ProfileManager.Instance.ActiveProfile.Name) + "\" order by score desc limit 10;") as List<List<object>>;

					// Seeding runs only when fewer than ten rows exist for this mode and profile.
					if (data == null || data.Count < 10) {
						foreach (string name in TeamManager.Instance.TeamList.Keys) {
							List<List<object>> ranks = DatabaseManager.Instance.ExecuteQuery("main", 
								"select * from team_ranking where team = \"" + Escape(name) + "\" and mode = " + mode + " and profile=\"" +
							Escape(ProfileManager.Instance.ActiveProfile.Name) + "\"") as List<List<object>>;

							// A team counts as missing when the query gives no rows or an empty
							// first column.
							if (ranks == null || ranks.Count == 0 || ranks[0][0].ToString().Length == 0) {
								DatabaseManager.Instance.ExecuteCommand("main", "insert into team_ranking values(null, \"" + Escape(ProfileManager.Instance.ActiveProfile.Name) + "\", \"" + Escape(name) + "\", 1000, " + mode + ")"); 
							}
						}
					}

					DatabaseManager.Instance.SetCaching("main", true); 
				}
				data = DatabaseManager.Instance.ExecuteQuery("main", "select team, score from team_ranking where mode = " + mode + " and profile=\"" +
						Escape(ProfileManager.Instance.ActiveProfile.Name) + "\" order by score desc limit 10;") as List<List<object>>;

				sheet = SpritesheetManager.Instance.GetSpriteSheet("gui");

				if (data != null)
				{
					for (j = 0; j < data.Count; j++)
					{
						data2 = DatabaseManager.Instance.ExecuteQuery("main", "select rank from prev_team_ranking where mode = " + mode + " and profile=\"" +
								Escape(ProfileManager.Instance.ActiveProfile.Name) + "\" and team=\"" + Escape(data[j][0].ToString()) + "\"") as List<List<object>>;
						change = 0;
						if (data2 != null && data2.Count > 0 && data2[0][0].ToString().Length > 0) {
							// The stored previous rank minus the zero-based row j: a previous rank
							// of 5 on row 2 gives 3 and an up arrow; a negative value gives a down
							// arrow, and zero or no stored rank gives the "dec" sprite.
							change = int.Parse(data2[0][0].ToString()) - (j); 
						}
						if (change > 0) {
							t = (int)sheet.Sprites["gui"].Animations["up"].Frames[0].Height;
							// Row j's text sits at s + (j + 1) * (text height + 10); subtracting
							// half the text height and half the sprite height centres the icon on
							// that line.
							sheet.BlitSprite2D("gui", "up", 0, r + 50, s + (l[1] + 10) + (j * (l[1] + 10)) - l[1] / 2 - t / 2);
						} else if (change < 0) {
							t = (int)sheet.Sprites["gui"].Animations["down"].Frames[0].Height;
							sheet.BlitSprite2D("gui", "down", 0, r + 50, s + (l[1] + 10) + (j * (l[1] + 10)) - l[1] / 2 - t / 2);
						} else {
							t = (int)sheet.Sprites["gui"].Animations["dec"].Frames[0].Height;
							sheet.BlitSprite2D("gui", "dec", 0, r + 50, s + (l[1] + 10) + (j * (l[1] + 10)) - l[1] / 2 - t / 2);
						}
						// Each stripe spans from 2 pixels below the previous row's text line to
						// this row's line.
						OpenGL.DrawBox(r - 10, s + (l[1] + 10) + ((j - 1) * (l[1] + 10)) + 2, r + p + 10, s + (l[1] + 10) + (j * (l[1] + 10)), j % 2 == 0 ? light : dark, j % 2 == 0 ? light2 : dark2);
						DrawOutline(r, s + (l[1] + 10) + (j * (l[1] + 10)), "" + (j + 1), Colour.White, font);
						DrawOutline(r + 100, s + (l[1] + 10) + (j * (l[1] + 10)), data[j][0].ToString(), Colour.White, font);
						DrawOutline(r + 100 + 155, s + (l[1] + 10) + (j * (l[1] + 10)), float.Parse(data[j][1].ToString()).ToString("f2"), Colour.White, font);
					}
				}

				// GAME_MODE_ID is indexed by mode, and the label is centred in the box between the
				// arrows.
				s2 = GameInstance.GAME_MODE_ID[mode];
				l = font.MeasureString(s2);
				OpenGL.DrawButton(OpenGL.Width / 2 - 100, OpenGL.Height - 30, OpenGL.Width / 2 + 100, OpenGL.Height - 1, a);
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				GameState.DrawOutline(OpenGL.Width / 2 - l[0] / 2, OpenGL.Height - 15 + l[1] / 2, s2, Colour.White, font);
				sheet.BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			}
		} 
	}    
}
