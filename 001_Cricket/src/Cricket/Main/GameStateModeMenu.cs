/*
 * Shows the game-mode menu: a column of seven buttons is laid out from the current window size,
 * each frame the hovered button's Index is stored in aq, and a left click acts on that index.
 * Choosing a mode reloads team and player data from the application folder, sets the parent's mode
 * flags, and replaces this state on the parent's stack with the next menu. ProcessVisual draws the
 * background, header, buttons and cursor, and plays the slide-in animation on the first draw after
 * the buttons are built. The animate flag links the two methods: ProcessInput rebuilds the menu
 * and sets the flag again once the first button's left edge has gone negative.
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
	public class GameStateModeMenu : GameStateMenu
	{
		/// <summary>
		/// Buttons in display order. The switch in ProcessInput acts on each button's Index, not
		/// its position, so RETURN at the top carries index 1 and CAREER at the bottom carries 10.
		/// </summary>
		List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// True while the buttons still need their intro animation. ProcessVisual clears it after
		/// playing AnimateIn once, and ProcessInput sets it again after a rebuild.
		/// </summary>
		bool animate = true;

		public GameStateModeMenu()
		{
			CreateMenu();
		}

		/// <summary>
		/// Builds a new list on every call, so the layout follows the window size at the time of
		/// the call rather than at construction.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();

			// With a 600-pixel-high window, y starts at 20 + 290 - 102 = 208. Each button is 30
			// high on a 35-pixel step, so the seventh spans 418 to 448.
			int y = 20 + (OpenGL.Height - 20) / 2 - 102;

			// Every button is 200 pixels wide and centred horizontally.
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "RETURN", 1, false)); y += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "EXHIBITION", 0, false)); y += 35;
			// The final flag is !GameInstance.IsRegistered for DOMESTIC LEAGUE, SERIES, TOURNAMENT
			// and CHALLENGE, and false for the other three buttons.
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "DOMESTIC LEAGUE", 8, !GameInstance.IsRegistered)); y += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "SERIES", 3, !GameInstance.IsRegistered)); y += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "TOURNAMENT", 2, !GameInstance.IsRegistered)); y += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "CHALLENGE", 4, !GameInstance.IsRegistered)); y += 35;
			option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "CAREER", 10, false)); 
		}

		/// <summary>
		/// Clears the parent's quick-simulation settings on every call, so values set elsewhere do
		/// not survive while this menu handles input.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			this.parent.QuickSim = false;
			this.parent.SimulateFromStart = false;
			this.parent.QuickSimEnd = -1;

			// The first button's left edge is negative only when the buttons have been moved off
			// screen. In that case the menu is rebuilt at its normal positions and the intro
			// animation is armed again.
			if (this.option[0].x1 < 0 && !this.animate)
			{
				CreateMenu();
				this.animate = true;
			}

			// -1 means nothing is hovered. The loop does not break, so if buttons overlapped, the
			// last one in the list would win.
			aq = -1;
			for (int i = 0; i < this.option.Count; i++)
			{
				if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					aq = this.option[i].Index;
			}

			if (SDL.LeftButton && aq != -1)
			{
				// Spins until the button is released, so one click is consumed here and is not
				// seen by the state that replaces this one.
				while (SDL.LeftButton)
					SDL.Update();

				switch (aq)
				{
					case 0: // exhibition
						// Every branch keeps the same order: exit animation first, then teams.bdb
						// load, ClearSquads, players.bdb load and ResetSquads, then the mode
						// flags, and finally the state swap.
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = false;

						// Removing this state before adding the next one makes the new menu
						// replace this menu rather than sit on top of it.
						this.parent.RemoveState();
						this.parent.AddState(new GameStateFormatMenu(), false);
						return;

					// Index 1 belongs to the RETURN button. It clears every mode flag and goes to
					// GameStateMatchMenu.
					case 1:
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateMatchMenu(), false);
						return;

					case 2: // tournament
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = true;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateTournamentSelectionMenu(), false);
						return;

					case 3: // series
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = true;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateSeriesSelectionMenu(), false);
						return;

					case 4: // challenge
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = true;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateChallengeMenu(), false);
						return;

					case 6: // FB
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateFBChallengeMenu(), false);
						return;

					case 7: // career
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = true;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = false;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateCareerMenu(), false);
						return;

					// Sets IsSeries as well, and opens the domestic selection menu.
					case 8: // Domestic
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = false;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = true;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateDomesticSelectionMenu(), false);
						return;

					// CAREER is index 10. It differs from case 7 only in also setting IsSeries to
					// true.
					case 10: // career
						AnimateOut(option, new Render(ProcessVisual));

						TeamManager.Instance.Load(Game.APPFOLDER + @"\data\teams.bdb");
						TeamManager.Instance.ClearSquads();
						PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");
						TeamManager.Instance.ResetSquads();

						this.parent.IsHosting = false;
						this.parent.IsNetworked = false;
						this.parent.IsCareer = true;
						this.parent.IsPracticing = GameInstance.PracticeMode.None;
						this.parent.IsTournament = false;
						this.parent.IsSeries = true;
						this.parent.IsChallenge = false;

						this.parent.RemoveState();
						this.parent.AddState(new GameStateCareerMenu(), false);
						return;
				}
			}

			// Key code 8 leads to the same menu as RETURN. It reloads only players.bdb, with no
			// team reload or squad reset.
			if (SDL.Key(8))
			{
				AnimateOut(option, new Render(ProcessVisual));

				PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + @"\data\players.bdb");

				this.parent.IsHosting = false;
				this.parent.IsNetworked = false;
				this.parent.IsCareer = false;
				this.parent.IsPracticing = GameInstance.PracticeMode.None;
				this.parent.IsTournament = false;
				this.parent.IsSeries = false;
				this.parent.IsChallenge = false;

				this.parent.RemoveState();
				this.parent.AddState(new GameStateMatchMenu(), false);
			}
		}

		/// <summary>
		/// Draws in layers: a white fill, the logo scaled to 833 by 644 around the screen centre, a
		/// full-screen Game.black box over both, then the header and buttons, with the cursor last
		/// so it sits on top.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

			Colour box = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour box_border = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

			int[] s = font.MeasureString("GAME MODE");

			DrawHeader("SELECT GAME MODE");

			for (int i = 0; i < this.option.Count; i++)
				this.option[i].Draw(aq, ms);

			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			if (this.animate)
			{
				// Cleared before AnimateIn so that any call back into ProcessVisual through the
				// Render delegate does not start the animation again.
				this.animate = false;
				AnimateIn(this.option, new Render(ProcessVisual));
			}
		}
	}
}
