/*
 * Lets the player pick two teams of the current TeamType from a scrolling page of unlocked teams.
 * The first pick becomes the batting side with keyboard control, and the second becomes the
 * bowling side under CPU control. The scroll position start is shared by the up and down buttons,
 * the track bar built in ProcessVisual and CreateMenu, and every change to start or to selected is
 * followed by CreateMenu. Process does the input work; an override index other than -1 stops it
 * pushing a next state on START or RETURN. ChooseRandom picks a balanced pair without user input.
 */
using System;
using System.Collections.Generic;

using Utility.Graphics;
using Utility.Input;

using Resources.Sprites;
using Resources.Fonts;

using Tao.OpenGl;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
	internal class GameStateTeamSelection : GameStateMenu
	{
		/// <summary>
		/// One generator, seeded from the clock's ticks, is shared by every instance.
		/// </summary>
		public static Random r = new Random((int)DateTime.Now.Ticks);

		List<MenuOption> option;
		List<MenuList> list;
		/// <summary>
		/// start is the position, among teams of the current type, of the first row on the page;
		/// lidx is the hovered row, or -1 when no row is hovered.
		/// </summary>
		int start;
		int lidx;

		/// <summary>
		/// Holds team names in pick order. Index 0 becomes the batting team and index 1 the bowling
		/// team.
		/// </summary>
		List<string> selected;
		MenuTrackBar bar;

		/// <summary>
		/// The constructor does not build the menu, so the first call to Process does; faded
		/// triggers a single fade-in on the first draw.
		/// </summary>
		bool firstRun = true;
		public bool faded = true;

		Team.TeamType type;
		public Team.TeamType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public GameStateTeamSelection()
		{
			this.selected = new List<string>();
		}

		public void ChooseRandom()
		{
			// Picks come only from the rows CreateMenu places on the current page, not from every
			// team.
			CreateMenu();

			this.selected = new List<string>();

			// With fewer than two rows, selected stays empty and neither team is set.
			if (this.list.Count < 2)
				return;

			while (this.selected.Count < 2)
			{
				// r.Next() is never negative, so the remainder is always a valid index.
				int idx = r.Next() % this.list.Count;
				if (!this.selected.Contains(this.list[idx].Text))
					this.selected.Add(this.list[idx].Text);
			}

			TeamManager.Instance.BattingTeam = selected[0];

			// Keeps selected[0] fixed and draws a new second team until the batting and bowling
			// strengths each differ by less than threshold. The threshold grows 0.01 per miss, so
			// after ten misses it is 0.15.
			float threshold = 0.05f;
			while (true)
			{
				TeamManager.Instance.BowlingTeam = selected[1];
				if (Math.Abs(TeamManager.Instance.GetBattingTeamStrength(selected[0]) - TeamManager.Instance.GetBattingTeamStrength(selected[1])) < threshold && Math.Abs(TeamManager.Instance.GetBowlingTeamStrength(selected[0]) - TeamManager.Instance.GetBowlingTeamStrength(selected[1])) < threshold)
					break;
				else
				{
					int idx = r.Next() % this.list.Count;
					if (!this.selected.Contains(this.list[idx].Text))
						this.selected[1] = this.list[idx].Text;
					threshold += 0.01f;
				}
			}
		}

		public void CreateMenu()
		{
			this.option = new List<MenuOption>();
			// The up and down arrows carry indices 0 and 1 and sit at the right edge above and
			// below the track bar.
			this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
			this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

			int x = OpenGL.Width / 2 - 155;

			string text = "COUNTRY";

			if (this.type == GameObject.Team.TeamType.Domestic)
				text = "DOMESTIC";
			else if (this.type == GameObject.Team.TeamType.IPL)
				text = "IPL";

			this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, text, 5, !GameInstance.IsRegistered));
			x += 105;
			// START gets a true flag unless exactly two teams are selected.
			this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "START", 2, this.selected.Count != 2));
			x += 105;
			this.option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 3, false));

			this.list = new List<MenuList>();

			Dictionary<string, Team> teamList = TeamManager.Instance.UnlockedTeamList;

			int j = 0;
			int c = 0;

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			int[] si = font.MeasureString("P");

			int max = this.Max;

			int count = 0;
			// Counts every team of this type in TeamList, locked or not, for the log line.
			foreach (string k in TeamManager.Instance.TeamList.Keys)
			{
				if (TeamManager.Instance.TeamList[k].Type == this.type)
					count++;
			}

			GameInstance.NOPLn("START: " + this.start + " MAX: " + max + " KEYS: " + count);
			// j counts matching teams seen so far, so rows begin at the start-th match; c counts
			// rows placed and stops at max. With a font 16 pixels high, row 0 spans 58 to 82 and
			// row 1 spans 84 to 108.
			foreach (string key in teamList.Keys)
			{
				if (j >= this.start && c < max)
				{
					MenuList menuList = new MenuList(35, 58 + c * (si[1] + 10), OpenGL.Width - 60, 58 + (c + 1) * (si[1] + 10) - 2, key, c);

					if (this.selected.Contains(key))
						menuList.Selected = true;

					if (TeamManager.Instance.TeamList[key].Type == this.type)
					{
						this.list.Add(menuList);
						GameInstance.NOPLn("ADDED: " + key);
						c = c + 1;
					}
				}

				if (TeamManager.Instance.TeamList[key].Type == this.type)
					j++;
			}
		}

		public void Process(float ms, int overrideIdx)
		{
			if (this.firstRun)
			{
				this.firstRun = false;
				CreateMenu();
			}

			aq = -1;
			for (int i = 0; i < this.option.Count; i++)
			{
				if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					aq = this.option[i].Index;

					break;
				}
			}

			this.lidx = -1;
			for (int i = 0; i < this.list.Count; i++)
			{
				if (this.list[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					this.lidx = i;
					break;
				}
			}

			// A click on a row takes precedence over the buttons because of the else-if below.
			if (SDL.LeftButton && this.lidx != -1)
			{
				while (SDL.LeftButton)
					SDL.Update();

				string key = this.list[this.lidx].Text;

				// Toggles the row and keeps selected in step with it, skipping duplicate adds and
				// absent removes.
				this.list[this.lidx].Selected = !this.list[this.lidx].Selected;

				if (this.list[this.lidx].Selected)
				{
					if (!this.selected.Contains(key))
						this.selected.Add(key);
				}
				else
				{
					if (this.selected.Contains(key))
						this.selected.Remove(key);
				}

				// Drops the oldest picks, so choosing C while A and B are selected leaves B and C.
				while (this.selected.Count > 2)
					this.selected.RemoveAt(0);

				CreateMenu();
			}
			else if (SDL.MouseClicked && SDL.LeftButton && aq != -1)
			{
				while (SDL.LeftButton)
					SDL.Update();

				switch (aq)
				{
					case 0:
						if (this.start > 0)
						{
							this.start--;

							this.bar.SetValue(this.start);
							CreateMenu();
						}
						break;

					case 1:
						int max = this.Max;

						int count = 0;
						foreach (string k in TeamManager.Instance.TeamList.Keys)
						{
							if (TeamManager.Instance.TeamList[k].Type == this.type)
								count++;
						}

						// Scrolling down stops once the last team fits on the page. With 12 teams
						// and 10 rows, start goes no higher than 2.
						if (this.start + max < count)
						{
							this.start++;

							this.bar.SetValue(this.start);
							CreateMenu();
						}
						break;

					case 2:
						TeamManager.Instance.BattingTeam = selected[0];
						TeamManager.Instance.BowlingTeam = selected[1];

						// remove existing controls
						TeamManager.Instance.Controls.Clear();

						// Controls is keyed by team name, and the earlier Clear keeps a previous
						// match's entries from remaining.
						TeamManager.Instance.Controls.Add(selected[0], TeamManager.Control.HumanKeyboard);
						TeamManager.Instance.Controls.Add(selected[1], TeamManager.Control.CPU);

						if (overrideIdx == -1)
						{
							ModalRenderFadeOut(120.0f);

							this.parent.RemoveState();
							this.parent.AddState(new GameStateControlSelection(), false);
						}
						return;

					case 3:
						this.ModalRenderFadeOut(120.0f);

						this.parent.RemoveState();
						if (overrideIdx == -1)
						{
							if (this.parent.Mode == GameInstance.GameMode.Test)
								parent.AddState(new GameStateFormatMenu(), false);
							else
								parent.AddState(new GameStateTimeMenu(), false);
						}

						return;

					case 5:
						// Steps type through the first three enum values, and IPL is replaced by
						// Domestic. Clearing bar makes ProcessVisual build a new one sized to the
						// new type's team count.
						this.type = (Team.TeamType)(((int)this.type + 1) % 3);

						if (this.type == GameObject.Team.TeamType.IPL)
							this.type = GameObject.Team.TeamType.Domestic;

						this.start = 0;
						this.bar = null;

						this.CreateMenu();
						return;
				}
			}

			// Key code 8 always pushes the time menu, whatever the mode or override index.
			if (SDL.Key(8))
			{
				this.ModalRenderFadeOut(120.0f);

				this.parent.RemoveState();
				this.parent.AddState(new GameStateTimeMenu(), false);
			}
		}

		public override void ProcessInput(float ms)
		{
			Process(ms, -1);
		}

		public int Max
		{
			get
			{
				Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
				int[] si = font.MeasureString("P");

				// Rows that fit between the header and the buttons. For a 600-pixel-high window
				// and a 16-pixel font, (600 - 58 - 50 - 16) / 26 = 18.
				return (OpenGL.Height - 58 - 50 - si[1]) / (si[1] + 10);
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// When another state is on top of the parent's stack, only a black screen is drawn.
			if (this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof(GameStateTeamSelection))
			{
				OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
				return;
			}

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

			Colour box = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			GameStateMenu.DrawHeader("SELECT TEAMS");
			OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, box);

			for (int i = 0; i < this.option.Count; i++)
				this.option[i].Draw(aq, ms);

			for (int i = 0; i < this.list.Count; i++)
				this.list[i].Draw();

			int max = this.Max;

			// The bar is built lazily with range 0 to the type's team count and a page of max
			// rows.
			if (this.bar == null)
			{
				int count = 0;
				foreach (string k in TeamManager.Instance.TeamList.Keys)
				{
					if (TeamManager.Instance.TeamList[k].Type == this.type)
						count++;
				}

				this.bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, count, 0, max);
			}

			// Update returns -1 when the bar has not moved; otherwise its value becomes the new
			// start and the page is rebuilt.
			int n = this.bar.Update();

			if (n != -1)
			{
				this.start = n;
				CreateMenu();
			}

			this.bar.Draw();

			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			if (this.faded)
			{
				this.faded = false;
				this.ModalRenderFadeIn(120.0f);
			}
		}
	}
}
