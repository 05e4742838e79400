/*
 * Implements the in-game pause menu. It builds a list of centred MenuOption buttons that depends
 * on the match state: practice, tournament, Test, limited overs, or a fallback. Clicks are
 * dispatched on each option's Index, either pushing a sub-state onto the parent or acting on the
 * match directly. The menu is built lazily on the first ProcessInput call and rebuilt when the
 * buttons are found off-screen. ProcessVisual draws the backdrop, header, buttons and cursor, and
 * runs the entry animation whenever the animate flag is set. Quitting goes through a confirmation
 * dialog whose accept callback is ProcessQuit.
 */
#region

using System.Collections.Generic;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Resources.Fonts;
using TeamManager=Cricket.Main.GameObject.TeamManager;

#endregion

namespace Cricket.Main
{
	public class GameStateInGameMenu : GameStateMenu
	{
		/// <summary>
		/// Frame time captured on the first ProcessInput call; ProcessVisual draws with its own ms
		/// parameter instead.
		/// </summary>
		protected float ms;
		/// <summary>
		/// Buttons in top-to-bottom display order; CreateMenu replaces the whole list, and each
		/// option's Index is the value the click switch dispatches on.
		/// </summary>
		protected List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// While true, the next ProcessVisual runs AnimateIn and clears the flag; ProcessInput sets
		/// it again after rebuilding the list.
		/// </summary>
		private bool animate = true;

		public GameStateInGameMenu()
		{
			// Defers menu construction to the first ProcessInput, since CreateMenu reads the
			// parent's current match state.
			ao = true;
		}

		/// <summary>
		/// Exactly one branch runs, and each adds RETURN first, so the list is never empty. The y
		/// values computed inside the branches are provisional: the loop at the end reassigns every
		/// option's vertical position from the final count.
		/// </summary>
		public void CreateMenu()
		{
			option = new List<MenuOption>();

			// Work out if you are in the middle of a tournament
			bool tournament = (parent.State.Count > 1 && parent.State.ToArray()[1].GetType() == typeof (GameStateTournamentView));

			// Practice shows only RETURN and QUIT; matches get the branches below.
			if(parent.IsPracticing != GameInstance.PracticeMode.None)
			{
				// numOfItems only feeds this provisional position; the final layout loop ignores
				// it.
				int numOfItems = 1;

				int pos = 20 + ((OpenGL.Height - 20)/2) - ((numOfItems*35 + 30)/2);
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "RETURN", 0, false));
				pos += 35;
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "QUIT", 5, false));
			}
			else if(tournament)
			{
				#region Challenge Options

				int numOfItems = 4;

				int pos = 20 + ((OpenGL.Height - 20)/2) - ((numOfItems*35 + 30)/2);
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "RETURN", 0, false));
				pos += 35;
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "OPTIONS", 3, false));
				pos += 35;

				// In a challenge FILE is skipped but pos still advances; the final layout loop
				// closes that gap.
				if(!parent.IsChallenge)
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "FILE", 4, false));

				pos += 35;

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "QUIT", 5, false));

				#endregion
			}
			else if(parent.Mode == GameInstance.GameMode.Test)
			{
				#region Test Options

				int numOfItems = 11;

				// These adjustments estimate how many buttons the code below adds, but only the
				// provisional position uses the estimate.
				if(TeamManager.Instance.IsCPUBatting() || parent.InningNumber >= 3)
					numOfItems--;
				if(TeamManager.Instance.IsCPUBatting() || parent.BallAge < 90)
					numOfItems--;
				if(TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
					numOfItems--;

				if(TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling())
					numOfItems++;

				if(TeamManager.Instance.IsCPUBowling())
				{
					if(!TeamManager.Instance.IsManagedBowling())
						numOfItems--;
					else if(parent.InningStatistics[parent.InningNumber].AutoFielding)
						numOfItems--;
				}

				// Career games drop TEAM CONTROLS, so one row's height (35) is removed from the
				// block.
				int pos = 20 + ((OpenGL.Height - 20)/2) - ((numOfItems*35 + 30 - (parent.IsCareer ? 35 : 0))/2);
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "RETURN", 0, false));
				pos += 35;

				if(TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling())
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "MANAGE", 12, false));
					pos += 35;
				}
				if(!parent.IsCareer)
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "TEAM CONTROLS", 20, false));

				pos += 35;

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "CONDITIONS", 13, false));
				pos += 35;

				// DECLARE appears when a human or managed side is batting and only in innings
				// numbers below 3. Its final flag is set when the CPU is batting, which here means
				// managed batting.
				if((!TeamManager.Instance.IsCPUBatting() || TeamManager.Instance.IsManagedBatting()))
					if(parent.InningNumber < 3)
					{
						option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "DECLARE", 7, TeamManager.Instance.IsCPUBatting() && parent.InningNumber < 3));
						pos += 35;
					}

				if(!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
					if(parent.BallAge >= 79)
					{
						option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "TAKE NEW BALL", 8, false));
						pos += 35;
					}

				// Replay
				if(parent.Offset.Count > 0 && Ball.Instance.Replay.Count > 0)
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "REPLAY", 6, parent.Offset.Count == 0));
					pos += 35;
				}

				// Statistics
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "STATISTICS", 1, false));
				pos += 35;

				// Field
				bool isPitching = Ball.Instance.State != Ball.BallState.None;
				// FIELD is listed for a human bowling side, for managed bowling without auto
				// fielding, or when parent.ShouldBowl is set. Its flag is raised during a delivery
				// or when the CPU handles fielding.
				if(!TeamManager.Instance.IsCPUBowling() || (TeamManager.Instance.IsManagedBowling() && !parent.InningStatistics[parent.InningNumber].AutoFielding) || parent.ShouldBowl)
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "FIELD", 2,
					                          isPitching ||
					                          (TeamManager.Instance.IsCPUBowling() &&
					                           (!TeamManager.Instance.IsManagedBowling() || parent.InningStatistics[parent.InningNumber].AutoFielding))));
					pos += 35;
				}

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "OPTIONS", 3, false));
				pos += 35;
				if(!parent.IsChallenge)
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "FILE", 4, false));
				pos += 35;
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "QUIT", 5, false));

				#endregion
			}
			else if(parent.Mode != GameInstance.GameMode.None && parent.IsPracticing == GameInstance.PracticeMode.None)
			{
				#region Limited Overs Options

				int numOfItems = 11;

				if(TeamManager.Instance.IsCPUBatting() || !parent.CanTakeBattingPowerplay())
					numOfItems--;
				if(TeamManager.Instance.IsCPUBowling() || !parent.CanTakeBowlingPowerplay())
					numOfItems--;
				if(TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
					numOfItems--;

				int pos = 20 + ((OpenGL.Height - 20)/2) - ((numOfItems*35 + 30 - (parent.IsCareer ? 35 : 0))/2);
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "RETURN", 0, false));
				pos += 35;

				if(TeamManager.Instance.IsManagedBatting() || TeamManager.Instance.IsManagedBowling())
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "MANAGE", 12, false));
					pos += 35;
				}
				if(!parent.IsCareer)
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "TEAM CONTROLS", 20, false));

				pos += 35;

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "CONDITIONS", 13, false));
				pos += 35;

				// Batting Powerplay
				if((!TeamManager.Instance.IsCPUBatting() || TeamManager.Instance.IsManagedBatting()))
					if(parent.CanTakeBattingPowerplay())
					{
						option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "TAKE BATTING POWERPLAY", 10, false));
						pos += 35;
					}

				// Bowling Powerplay
				if(!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
					if(parent.CanTakeBowlingPowerplay())
					{
						option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "TAKE BOWLING POWERPLAY", 11, false));
						pos += 35;
					}


				// Replay
				if(parent.Offset.Count > 0 && Ball.Instance.Replay.Count > 0)
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "REPLAY", 6, parent.Offset.Count == 0));
					pos += 35;
				}

				// Statistics
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "STATISTICS", 1, false));
				pos += 35;

				// Field
				bool isPitching = Ball.Instance.State != Ball.BallState.None;
				// True when the ball's free-hit flag is set and the last ball of the current over
				// scored odd runs; for example, 1 run gives true and 4 runs gives false. The Count
				// > 0 test keeps an empty over from being indexed.
				bool isFreeHit = Ball.Instance.FreeHit && parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count > 0 && (parent.InningStatistics[parent.InningNumber].CurrentOver.Ball[parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count - 1].Runs%2 != 0);
				if(!TeamManager.Instance.IsCPUBowling() || (TeamManager.Instance.IsManagedBowling() && !parent.InningStatistics[parent.InningNumber].AutoFielding) || parent.ShouldBowl)
				{
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "FIELD", 2,
					                          isFreeHit || isPitching ||
					                          (TeamManager.Instance.IsCPUBowling() &&
					                           (!TeamManager.Instance.IsManagedBowling() || parent.InningStatistics[parent.InningNumber].AutoFielding))));
					pos += 35;
				}

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "OPTIONS", 3, false));
				pos += 35;
				if(!parent.IsChallenge)
					option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "FILE", 4, false));
				pos += 35;
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "QUIT", 5, false));

				#endregion
			}
			else
			{
				#region Default Options

				// Fixed offset for the three fallback buttons; the final layout loop overwrites it
				// anyway.
				int pos = 20 + ((OpenGL.Height - 20)/2) - (50);
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "RETURN", 0, false));
				pos += 35;

				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "OPTIONS", 3, false));
				pos += 35;
				option.Add(new MenuOption((OpenGL.Width/2) - 100, pos, (OpenGL.Width/2) + 100, pos + 30, "QUIT", 5, false));

				#endregion
			}

			// Centres the actual buttons vertically in rows 35 apart, each 30 tall. Example with
			// Height 620 and 4 options: 20 + 300 - (3*35+30)/2 = 320 - 67 = 253, giving rows at
			// 253, 288, 323 and 358.
			int pos2 = 20 + ((OpenGL.Height - 20)/2) - (((option.Count - 1)*35 + 30)/2);
			for(int i = 0; i < option.Count; i++)
			{
				option[i].y1 = pos2;
				option[i].y2 = pos2 + 30;
				pos2 += 35;
			}
		}

		/// <summary>
		/// Accept callback of the quit dialog. It clears practice mode, reloads the player
		/// descriptions file, turns simulation off and closes any open Suite. It then animates out,
		/// replaces the whole state stack with the main menu and finally sets the mode to None.
		/// </summary>
		public void ProcessQuit()
		{
			parent.IsPracticing = GameInstance.PracticeMode.None;
			PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
			OptionsManager.Instance.Simulate = false;
			if(GameInstance.Suite != null)
				GameInstance.Suite.Close(false);
			AnimateOut(option, ProcessVisual);
			parent.RemoveAllStates();
			parent.AddState(new GameStateMainMenu(), false);
			parent.Mode = GameInstance.GameMode.None;
		}

		/// <summary>
		/// Cancel callback for the quit dialog; dismissing the dialog needs no further action.
		/// </summary>
		public void ProcessNone()
		{
		}

		public override void ProcessInput(float ms)
		{
			// First call only: builds the menu now that the parent's state is available.
			if(ao)
			{
				this.ms = ms;
				CreateMenu();
				ao = false;
			}

			// A negative left edge on the first button after the entry animation has run triggers
			// a rebuild from current match state. animate is re-armed so the buttons animate in
			// again, for example when control returns from a sub-menu.
			if(option[0].x1 < 0 && !animate)
			{
				CreateMenu();
				animate = true;
			}

			// aq holds the Index of the hovered button, or -1; the first button containing the
			// mouse wins.
			aq = -1;
			for(int i = 0; i < option.Count; i++)
				if(option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					aq = option[i].Index;
					break;
				}

			// When SDL.Key(8) reports true, this menu state is removed and no click is handled
			// this frame.
			if(SDL.Key(8))
			{
				parent.RemoveState();
				return;
			}

			if(SDL.LeftButton && aq != -1)
			{
				// Spins until the button is released, so one click is not seen again by the state
				// pushed below.
				while(SDL.LeftButton)
					SDL.Update();

				switch(aq)
				{
					// These indices are accepted but do nothing.
					case 9:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
						break;
					case 0:
						AnimateOut(option, ProcessVisual);
						parent.RemoveState();
						break;
					case 1:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateStatsMenu(), false);
						break;
					case 2:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateFieldEditor(), false);
						break;
                    case 60:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateRecords(), false);
						break;
					case 3:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateOptionsMenu(), false);
						break;
					case 4:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateFileMenu(), false);
						break;
					case 5:
						// The dialog is given this state's Parent and pushed straight onto the
						// state stack; ProcessQuit or ProcessNone runs depending on the answer.
						GameState state = new GameStateDialog("WARNING!", "Are you sure you want to quit your game?", ProcessQuit, ProcessNone);
						state.Parent = Parent;
						parent.State.Push(state);
						break;
					case 6:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateReplay(), false);
						break;
					case 12: // Manage Batting/Bowling
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateManager(), false);
						break;
					case 13:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateConditions(), false);
						break;
					case 20:
						AnimateOut(option, ProcessVisual);
						parent.AddState(new GameStateInGameControls(), false);
						break;
					// Resets ball age and replaces the shared Ball instance; the menu stays open.
					case 8:
						parent.BallAge = 0;
						Ball.Instance = new Ball();
						break;
					// Both powerplay choices apply the change and close the menu straight away.
					case 10:
						parent.NextBattingPowerplay();
						parent.RemoveState();
						break;
					case 11:
						parent.NextBowlingPowerplay();
						parent.RemoveState();
						break;
					// Declaring leaves the menu open; the parent's Declare handles the innings
					// change.
					case 7:
						parent.Declare();
						break;
				}
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// The white fill, the centred 833x644 logo and then a full-screen Game.black box are
			// drawn in that order, so the overlay sits over the logo.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width/2 - 832/2, OpenGL.Height/2 - 644/2, 833, 644);

			OpenGL.DrawBox(0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black);

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.0f);

			float width = font.MeasureString("MAIN")[0];

			DrawHeader("CRICKET HEROES");
			for(int i = 0; i < option.Count; i++)
				option[i].Draw(aq, ms);

			// The cursor is drawn last so it stays above the buttons.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			// Runs once after the first frame with buttons, passing ProcessVisual so AnimateIn can
			// redraw during the animation.
			if(animate)
			{
				animate = false;
				AnimateIn(option, ProcessVisual);
			}
		}
	}
}
