using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;
using GameEngine.Database;
using Utility.Graphics;
using Utility.Input;
using Resources.Sprites;
using Resources.Fonts;

using Tao.OpenGl;
namespace Cricket.Main
{
	/// <summary>
	/// Match records for one game mode: the ten best batting innings, bowling figures or team
	/// totals, read from batting_history, bowling_history and innings_history.
	/// </summary>
	class GameStateMatchRecords : GameStateMenu
	{
		/// <summary>
		/// Index into GameInstance.GAME_MODE_ID; the prev and next buttons keep it within 0 to 3.
		/// </summary>
		private int mode;
		/// <summary>
		/// 0 batting, 1 bowling, 2 team totals.
		/// </summary>
		private int view;
		private int over = -1;
		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// The rows shown, one string per column, rebuilt by LoadRecords when the mode or view
		/// changes.
		/// </summary>
		private List<string[]> rows = new List<string[]>();

		private static string[] VIEW_NAME = { "BATTING", "BOWLING", "TEAM TOTALS" };
		private static string[][] HEADINGS = {
			new string[] { "RANK", "PLAYER", "VERSUS", "RUNS", "BALLS" },
			new string[] { "RANK", "PLAYER", "VERSUS", "WICKETS", "RUNS" },
			new string[] { "RANK", "TEAM", "VERSUS", "RUNS", "WICKETS" } };
		private static int[] COLUMN = { 0, 60, 300, 480, 570 };

		protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

		public GameStateMatchRecords()
		{
			CreateMenu();
			LoadRecords();
		}

		private void CreateMenu()
		{
			option = new List<MenuOption>();

			option.Add(new MenuOptionImage(OpenGL.Width / 2 - 130, OpenGL.Height - 30, OpenGL.Width / 2 - 105, OpenGL.Height - 1, 2, mode == 0, "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width / 2 + 105, OpenGL.Height - 30, OpenGL.Width / 2 + 130, OpenGL.Height - 1, 3, mode == 3, "gui", "gui", "next"));

			option.Add(new MenuOption(OpenGL.Width / 2 - 255, OpenGL.Height - 30, OpenGL.Width / 2 - 135, OpenGL.Height - 1, VIEW_NAME[view], 0, false));
			option.Add(new MenuOption(OpenGL.Width / 2 + 135, OpenGL.Height - 30, OpenGL.Width / 2 + 235, OpenGL.Height - 1, "RETURN", 1, false));
		}

		/// <summary>
		/// Reads the ten best rows of the current view for the current mode, best first: most
		/// runs (fewest balls on a tie), most wickets (fewest runs), or highest total (fewest
		/// wickets). The mode is matched on the rows read.
		/// </summary>
		private void LoadRecords()
		{
			string sql;
			if (view == 0)
				sql = "select player, team, runs, balls, not_out, mode from batting_history order by runs desc, balls asc";
			else if (view == 1)
				sql = "select player, team, wickets, runs, mode from bowling_history order by wickets desc, runs asc";
			else
				sql = "select team1, team2, runs, wickets, mode from innings_history order by runs desc, wickets asc";

			rows = new List<string[]>();

			List<List<object>> data = DatabaseManager.Instance.ExecuteQuery("main", sql);
			if (data == null)
				return;

			for (int i = 0; i < data.Count && rows.Count < 10; i++)
			{
				List<object> d = data[i];
				if (d[d.Count - 1].ToString() != mode.ToString())
					continue;

				string first = d[2].ToString();
				// A not-out innings is marked with a star, as on the scorecards.
				if (view == 0 && d[4].ToString() == "1")
					first += "*";

				rows.Add(new string[] { "" + (rows.Count + 1), d[0].ToString(), d[1].ToString(), first, d[3].ToString() });
			}
		}

		public override void ProcessInput(float ms)
		{
			over = -1;
			for (int n = 0; n < option.Count; n++)
			{
				if (option[n].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					over = option[n].Index;
				}
			}
			if (SDL.LeftButton && over != -1)
			{
				// Waits for the button to be released so one click is not handled again on later
				// frames.
				while (SDL.LeftButton)
				{
					SDL.Update();
				}
				switch (over)
				{
					case 0:
						view = (view + 1) % VIEW_NAME.Length;
						CreateMenu();
						LoadRecords();
						break;

					case 1:
						parent.RemoveState();
						break;

					case 2:
						if (mode > 0) {
							mode--;
						}
						CreateMenu();
						LoadRecords();
						break;

					case 3:
						if (mode < 3) {
							mode++;
						}
						CreateMenu();
						LoadRecords();
						break;
				}
			}
			else if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
			{
				parent.RemoveState();
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			Colour a = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			GameStateMenu.DrawHeader("TOP 10 " + VIEW_NAME[view]);
			for (int n = 0; n < option.Count; n++)
			{
				option[n].Draw(over, ms);
			}
			OpenGL.DrawButton(60, 40, OpenGL.Width - 60, OpenGL.Height - 35, a);

			int[] l = font.MeasureString("RECORDS");
			int[] m = font.MeasureString("99999");
			// Table width: the last column's offset plus the widest expected number; height: the
			// heading and ten rows, each a line plus 10 pixels, plus one more line.
			int p = COLUMN[COLUMN.Length - 1] + m[0];
			int q = (l[1] + 10) * 11 + l[1];
			int r = OpenGL.Width / 2 - p / 2;
			int s = 40 + (OpenGL.Height - 55 - 40) / 2 - q / 2;

			for (int c = 0; c < COLUMN.Length; c++)
			{
				DrawOutline(r + COLUMN[c], s, HEADINGS[view][c], Colour.Yellow, font);
			}

			if (rows.Count == 0)
			{
				DrawOutline(r, s + (l[1] + 10), "No data.", Colour.White, font);
			}

			for (int j = 0; j < rows.Count; j++)
			{
				// Alternating bands behind the rows, as on the team records.
				OpenGL.DrawBox(r - 10, s + (l[1] + 10) + ((j - 1) * (l[1] + 10)) + 2, r + p + 10, s + (l[1] + 10) + (j * (l[1] + 10)), j % 2 == 0 ? light : dark, j % 2 == 0 ? light2 : dark2);
				for (int c = 0; c < COLUMN.Length; c++)
				{
					DrawOutline(r + COLUMN[c], s + (l[1] + 10) + (j * (l[1] + 10)), rows[j][c], Colour.White, font);
				}
			}

			string s2 = GameInstance.GAME_MODE_ID[mode];
			l = font.MeasureString(s2);
			OpenGL.DrawButton(OpenGL.Width / 2 - 100, OpenGL.Height - 30, OpenGL.Width / 2 + 100, OpenGL.Height - 1, a);
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			DrawOutline(OpenGL.Width / 2 - l[0] / 2, OpenGL.Height - 15 + l[1] / 2, s2, Colour.White, font);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
