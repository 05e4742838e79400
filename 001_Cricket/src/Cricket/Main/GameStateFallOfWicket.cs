/*
 * Runs the pause after a dismissal. The bowler and fielders celebrate, and the scene keeps
 * animating and recording replay frames for 40 visual updates. A panel shows the batsman's name,
 * runs, dismissal text, balls faced and time in. ProcessInput records the ball and pushes the next
 * state. In quick simulation this happens at once; otherwise it waits for a key, a click, a
 * managed side or ten seconds. The next state is choosing a batsman (a delivery in Beach mode), an
 * innings break or the end of the match. A bottom menu bar shows while the mouse is near the
 * bottom and has moved recently.
 */
namespace Cricket.Main
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Cricket.Main.GameObject;
	using Cricket.Utility.Maths;

	using Tao.OpenGl;
	using Tao.Sdl;

	using global::Utility.Graphics;
	using global::Utility.Input;

	public class GameStateFallOfWicket : GameState
	{
		private bool first = true;

		private bool start;
		/// <summary>
		/// SDL tick count taken at construction, used for the 10000 ms timeout in ProcessInput.
		/// </summary>
		private int timer;

		private int facing1;
		/// <summary>
		/// Counts visual updates while the scene still animates. After 40, the players, ball and
		/// replay recording stop updating.
		/// </summary>
		private int frames;

		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Set to 3 by any mouse movement and lowered by ms/30 on each visual update. While it is
		/// positive, the cursor is drawn and the bottom bar can open. For example, at ms = 15 it
		/// drops by 0.5 per update, so it lasts six updates after the mouse stops.
		/// </summary>
		private float wakeup;

		/// <summary>
		/// Set when the dismissal text starts with "c " and the batsman at ofacing has a larger Y
		/// than the other batsman. When set, Facing is flipped before moving on, so 0 becomes 1.
		/// </summary>
		private bool crossed;

		/// <summary>
		/// Builds eight buttons only outside practice mode. Their starting coordinates are replaced
		/// by the layout loop below.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();
			if (this.parent.IsPracticing == GameInstance.PracticeMode.None)
			{
				option.Add(new MenuOptionImageOver((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, 200, true, "gui", "gui", "stats", (parent.ViewCommentary) ? "Hide commentary" : "Show commentary"));

				option.Add(new MenuOptionImageOver((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, 5, true, "gui", "gui", (parent.QuickSim) ? "action" : "simulate", (parent.QuickSim) ? "Play game" : "Simulate inning"));

				option.Add(new MenuOption((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, "S1", 100, true));

				option.Add(new MenuOption((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, "S5", 101, true));

				option.Add(new MenuOption((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, "S10", 102, true));

				option.Add(new MenuOption((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, "W", 110, true));

				option.Add(new MenuOptionImageOver((int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) - 15, 0, (int)(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2) + 15, 30, 6, true, "gui", "gui", "stats", "Go to statistics menu"));

				option.Add(new MenuOptionImageOver((int)(global::Utility.Graphics.OpenGL.Width / 2) - 15, 5, (int)(global::Utility.Graphics.OpenGL.Width / 2) + 15, 35, 0, true, "gui", "gui", "menu", "Go to menu"));

				// Works out the total bar width for buttons 30 wide placed 35 apart. With eight
				// buttons this is 7*35+30 = 275, so on an 800-wide screen the first button starts
				// at 400-137 = 263.
				int odif = (option.Count - 1) * 35 + 30;
				int nwidth = (global::Utility.Graphics.OpenGL.Width / 2) - (odif / 2);

				for (int i = 0; i < option.Count; i++)
				{
					// Keeps each button's height (30 for all eight) and puts its bottom edge on
					// the last screen row.
					int dif = option[i].y2 - option[i].y1;
					option[i].y1 = global::Utility.Graphics.OpenGL.Height - 1 - dif;
					option[i].x1 = nwidth;
					option[i].y2 = option[i].y1 + dif;
					option[i].x2 = nwidth + 30;
					nwidth += 35;
				}
			}
		}

		/// <summary>
		/// Record of the dismissal ball: ID names the batsman, and Aux holds the dismissal text
		/// with | between words.
		/// </summary>
		private BallStatistics Stat { get; set; }

		/// <summary>
		/// Index into parent.Batsman of the batsman who faced the delivery.
		/// </summary>
		private int ofacing { get; set; }

		private GameStateDeliver State { get; set; }
		/// <summary>
		/// Only in practice mode. An option with index 1000 shows the two right-edge toggles
		/// already exist, so calling this every frame adds them once. They are added only while
		/// ShowHUD is on.
		/// </summary>
		public void CreateMenu2()
		{
			if (this.parent.IsPracticing == GameInstance.PracticeMode.None)
				return;
			if (option == null)
				option = new List<MenuOption>();
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].Index == 1000)
					return;
			}

			if (Cricket.Main.GameObject.OptionsManager.Instance.ShowHUD)
			{
				option.Add(new MenuOptionImage((int)global::Utility.Graphics.OpenGL.Width - 25, 5, (int)global::Utility.Graphics.OpenGL.Width, 65, 1000, true, "gui", "gui", (parent.showBatsman) ? "next" : "prev"));
				option.Add(new MenuOptionImage((int)global::Utility.Graphics.OpenGL.Width - 25, 5 + 65, (int)global::Utility.Graphics.OpenGL.Width, 65 + 65, 1001, true, "gui", "gui", (parent.showBowler) ? "next" : "prev"));
			}
		}

		public GameStateFallOfWicket(BallStatistics stat, int _ofacing, GameStateDeliver _state) : base()
		{
			State = _state;
			ofacing = _ofacing;
			Stat = stat;

			// A clock-seeded random number picks one of two cheer sounds. At a volume of 0.01 or
			// less, no sound plays.
			Random rnd = new Random((int)DateTime.Now.Ticks);
			if (OptionsManager.Instance.SoundVolume > 0.01)
				GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(".\\sounds\\cheer" + (rnd.Next() % 2) + ".ogg", OptionsManager.Instance.SoundVolume, false);

			start = false;

			timer = Sdl.SDL_GetTicks();
			ao = true;
		}
		public override void ProcessInput(float ms)
		{

			// Fewer than three options means the full bar is not there, so it is built. Otherwise,
			// leaving the bottom strip or letting wakeup run out clears every option. CreateMenu2
			// below then adds its toggles back.
			if (global::Utility.Input.SDL.MouseY > global::Utility.Graphics.OpenGL.Height - 35 && wakeup > 0.0f)
			{
				if (option == null || option.Count < 3)
				{
					// Wake
					CreateMenu();
				}
			}
			else
			{
				if (global::Utility.Input.SDL.MouseY < global::Utility.Graphics.OpenGL.Height - 35 || wakeup <= 0.0f)
				{
					// Sleep
					option.Clear();
				}
			}

			if (ao)
			{
				if (Stat != null)
				{
					int inningsCount = Math.Min(parent.ExpectedInnings, parent.InningStatistics.Length);
					int shownInning = (parent.InningNumber < inningsCount) ? parent.InningNumber : inningsCount - 1;
					BallStatistics bh = Stat;
					string ID = bh.ID;
					string runString = "" + parent.InningStatistics[shownInning].Batsman[ID].Runs;
					string comment = bh.Aux.Replace("|", " ");
					if (comment.StartsWith("c ") && parent.Batsman[ofacing].Position.Y > parent.Batsman[(ofacing+1)%2].Position.Y)
					{
						crossed = true;
					}
					
				}
				// A bowler whose animation name contains stump is left as is. Otherwise the
				// bowler's action is stopped and switched to celebrating, with IgnoreSwitch raised
				// during the change.
				if (parent.Bowler.Animation.IndexOf("stump") == -1)
				{
					parent.Bowler.ForceStop();
					parent.Bowler.IgnoreSwitch = true;
					parent.Bowler.SubState = Cricket.Main.GameObject.Player.PlayerSubState.Celebrate;
					parent.Bowler.State = Cricket.Main.GameObject.Player.PlayerState.Celebrate;
					parent.Bowler.IgnoreSwitch = false;
				}
				ao = false;
			}

			parent.LastHand = Cricket.Main.GameObject.PlayerDescription.HandType.None;
			
			int inning = parent.InningNumber;
			CreateMenu2();

			// Quick simulation skips the pause: the ball is recorded and the next state chosen in
			// this same call.
			if (parent.QuickSim)
			{
				if (Stat != null)
				{
					// The ball is recorded before the innings-end tests below read CountValidBalls
					// and Wickets.
					parent.InningStatistics[parent.InningNumber].AddBall(Stat, ofacing, (parent.Mode == GameInstance.GameMode.Test) ? 0.975f : 0.5f, this.parent, State);
				}

				// A QuickSimEnd of 10101 turns quick simulation off after this ball.
				if (parent.QuickSim && parent.QuickSimEnd == 10101)
				{
					parent.QuickSim = false;
					parent.QuickSimEnd = -1;
				}
				// In Test matches, each simulated dismissal moves the clock and the innings time
				// on by 60.
				if (parent.Mode == GameInstance.GameMode.Test)
				{
					TimeManager.Instance.Time += 60.0f;
					parent.InningStatistics[parent.InningNumber].UpdateTime(60.0f);
				}
				parent.RemoveState();

				GameState state2 = (parent.Mode != GameInstance.GameMode.Beach) ? (GameState)new GameStateChooseBatsman(false) : new GameStateChooseDelivery();

				if (parent.Mode != GameInstance.GameMode.Test)
				{
					if (GameInstance.VERBOSE)
					{
						GameInstance.NOPLn("" + parent.InningStatistics[inning].CountValidBalls + " >= " + (parent.MaximumOvers * 6));
					}
					// The innings ends on overs used up or at the game's wicket limit; after the
					// first innings the match ends, otherwise there is an innings break.
					if (parent.InningStatistics[inning].CountValidBalls >= parent.MaximumOvers * 6 || parent.InningStatistics[inning].Wickets == parent.Wickets)
					{
						if (parent.InningNumber != 0)
						{
							state2 = new GameStateEndOfMatch();
							this.parent.AddState(state2, false);
							// AddState has pushed what comes next (the end of match, or a tie's super over).
							return;
						}
						else
						{
							parent.RemoveAllStates();
							state2 = new GameStateMatchState("INNINGS BREAK", true, false);
						}
						if (crossed)
						{
							parent.InningStatistics[parent.InningNumber].Facing = (parent.InningStatistics[parent.InningNumber].Facing + 1)%2;
						}
						SwitchState(true, state2);
						return;
					}
				}
				// Ten wickets here pushes an innings break on top of the stack instead of the next
				// batsman.
				if (parent.InningStatistics[parent.InningNumber].Wickets == 10)
				{
					state2 = new GameStateMatchState("INNINGS BREAK", true, false);
					this.parent.AddState(state2, false);
				}
				else
				{
					if (crossed)
					{
						parent.InningStatistics[parent.InningNumber].Facing = (parent.InningStatistics[parent.InningNumber].Facing + 1)%2;
					}
					state2.Parent = Parent;
					this.parent.State.Push(state2);
				}
				return;

			}
			// Without quick simulation, the pause ends on a key, a click, either side being
			// managed, or 10000 ticks since construction.
			if (SDL.KeyPressed || SDL.MouseClicked || TeamManager.Instance.IsManagedBowling() || TeamManager.Instance.IsManagedBatting() || (Sdl.SDL_GetTicks() - timer > 10000))
			{
				// Polls until the key and mouse are released, so the same press does not also act
				// in the next state.
				while (SDL.KeyPressed || SDL.MouseDown)
				{
					SDL.Update();
				}

				if (Stat != null)
				{
					parent.InningStatistics[parent.InningNumber].AddBall(Stat, ofacing, (parent.Mode == GameInstance.GameMode.Test) ? 0.975f : 0.5f, this.parent, State);
				}

				GameState state2 = (parent.Mode != GameInstance.GameMode.Beach) ? (GameState)new GameStateChooseBatsman(false) : new GameStateChooseDelivery();

				if (parent.Mode != GameInstance.GameMode.Test)
				{
					if (GameInstance.VERBOSE)
					{
						GameInstance.NOPLn("" + parent.InningStatistics[inning].CountValidBalls + " >= " + (parent.MaximumOvers * 6));
					}
					if (parent.InningStatistics[inning].CountValidBalls >= parent.MaximumOvers * 6 || parent.InningStatistics[inning].Wickets == parent.Wickets)
					{
						if (parent.InningNumber != 0)
						{
							
							state2 = new GameStateEndOfMatch();
							this.parent.AddState(state2, false);
						}
						else
						{
							parent.RemoveAllStates();
							state2 = new GameStateMatchState("INNINGS BREAK", true, false);
							this.SwitchState(true, state2);
						}
						if (GameInstance.VERBOSE)
						{
							GameInstance.NOPLn(state2.GetType());
						}
						return;
					}
				}
				else
				{
					// In Test mode there is no overs limit. The innings ends when the game's
					// wicket count is reached or passed.
					if (parent.InningStatistics[inning].Wickets >= parent.Wickets)
					{
						parent.RemoveAllStates();
						state2 = new GameStateMatchState("INNINGS BREAK", true, false);
					}
				}

				if (crossed)
				{
					parent.InningStatistics[parent.InningNumber].Facing = (parent.InningStatistics[parent.InningNumber].Facing + 1)%2;
				}
				SwitchState(true, state2);
			}

		}

		/// <summary>
		/// Adds one replay frame for the ball, both stumps, the bowler, the keeper, both batsmen,
		/// both umpires and each fielder. When GameObjectReplay.DoUpdate is set, it also stores
		/// that frame's camera offset and wait time.
		/// </summary>
		public void UpdateReplays()
		{
			if (GameObjectReplay.DoUpdate)
			{
				parent.Offset.Add(new Vector2D(parent.Camera.Offset.X, parent.Camera.Offset.Y));
				parent.WaitTimes.Add(parent.waitTime);
			}

			Ball.Instance.AddReplay();
			parent.Stumps[0].AddReplay();
			parent.Stumps[1].AddReplay();
			parent.Bowler.AddReplay();
			parent.WicketKeeper.AddReplay();
			parent.Batsman[0].AddReplay();
			parent.Batsman[1].AddReplay();
			parent.Umpires[0].AddReplay();
			parent.Umpires[1].AddReplay();
			for (int i = 0; i < parent.Fielders; i++)
			{
				parent.Fielder[i].AddReplay();
			}

		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// Draws nothing while another state is on top of the stack, such as an innings break
			// pushed by ProcessInput.
			if (parent.State != null && parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateFallOfWicket))
			{
				return;
			}

			if (parent.QuickSim)
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}

			int inningsCount = Math.Min(parent.ExpectedInnings, parent.InningStatistics.Length);
			// Continues when the innings number is past the usable range or that innings has
			// statistics. In the first case, shownInning falls back to the last usable innings.
			if (parent.InningNumber >= inningsCount || parent.InningStatistics[parent.InningNumber] != null)
			{
				int shownInning = (parent.InningNumber < inningsCount) ? parent.InningNumber : inningsCount - 1;
				
				BallStatistics bh = Stat;
				if (bh == null)
				{
					if (!parent.QuickSim)
					{
						Game.UpdateLoader(ms, true, 500, true);
					}
					return;
				}

				if (parent.InningNumber < inningsCount)
				{
					// Runs once per state. Fielders that are not diving, catching or picking up
					// switch to a looping celebration from frame 0.
					if (!start)
					{
						start = true;


						for (int i = 0; i < parent.Fielders; i++)
						{
							if (parent.Fielder[i].Animation.IndexOf("dive") == -1 && parent.Fielder[i].Animation.IndexOf("catch") == -1 && parent.Fielder[i].Animation.IndexOf("pick") == -1)
							{
								parent.Fielder[i].ForceStop();
								parent.Fielder[i].State = Player.PlayerState.Celebrating;
								parent.Fielder[i].Frame = 0;
								parent.Fielder[i].Moving = false;
								parent.Fielder[i].RepeatAnimation = true;
							}
							
						}
					}

					if (frames < 40)
					{
						for (int i = 0; i < this.parent.Fielders; i++)
						{
							this.parent.Fielder[i].Update(ms, false);
						}
						Ball.Instance.Update(false, ms, 0.0f, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, 0.0f, GameInstance.GameMode.None);
						if (bh != null)
						{
							if (!bh.Aux.StartsWith("c") && bh.Aux.StartsWith("lbw"))
							{
								this.parent.Camera.Apply();
								this.parent.Camera.Undo();
							}
						}
						parent.WicketKeeper.Update(ms, false);
						parent.Bowler.Update(ms, false);
						parent.Stumps[0].Update(ms, false);
						parent.Stumps[1].Update(ms, false);
						parent.Umpires[0].Update(ms, false);
						parent.Umpires[1].Update(ms, false);
						UpdateReplays();
						frames++;
					}
				}
				
				if (parent.Mode != GameInstance.GameMode.Beach)
				{
					Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

					Team bowlingTeam = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam];
					
					// Shifts the panel by -5 on y, and by a further -30 while the bottom bar
					// shows. Both shifts are undone after drawing.
					Gl.glTranslatef(0, -5, 0);
					Colour cync = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
					{
						string ID = bh.ID;
						
						string runString = "" + parent.InningStatistics[shownInning].Batsman[ID].Runs;
						string comment = bh.Aux.Replace("|", " ");
						// Adds one when the dismissed batsman is the one at ofacing. This counts
						// the dismissal ball, which ProcessInput has not yet passed to AddBall.
						string balls = "BALLS FACED " + (parent.InningStatistics[shownInning].Batsman[ID].Balls + ((parent.Batsman[ofacing].Name == ID) ? 1 : 0));
						string time = "TIME " + TimeManager.Instance.GetMinutes(parent.InningStatistics[shownInning].Batsman[ID].TimeIn) + "min"; 

						int sw = 320;
						if (option.Count > 2)
						{
							Gl.glTranslatef(0, -30, 0);
						}
						GameStateMenu.DrawButton6(OpenGL.Width / 2 - sw / 2 - 10, OpenGL.Height - 60 - 60, OpenGL.Width / 2 + sw / 2 + 10, OpenGL.Height - 60 + 60);
						OpenGL.DrawButton(OpenGL.Width / 2 - sw / 2, OpenGL.Height - 60 - 50, OpenGL.Width / 2 + sw / 2, OpenGL.Height - 60 - 10, cync);

						int[] l = font.MeasureString(ID);
						{
							GameState.DrawOutline(OpenGL.Width / 2 - sw / 2 + 10, ((OpenGL.Height - 60 - 50) + (OpenGL.Height - 10 - 60))/2 + l[1] / 2, ID, Colour.White, font);
						}

						l = font.MeasureString(runString);
						{
							GameStateMenu.DrawButton3(OpenGL.Width / 2 + sw / 2 - l[0] - 15, (OpenGL.Height - 60 - 50) + 5, OpenGL.Width / 2 + sw / 2 - 5, (OpenGL.Height - 60 - 10) - 3);
							GameState.DrawOutline(OpenGL.Width / 2 + sw / 2 - l[0] - 10, ((OpenGL.Height - 60 - 50) + (OpenGL.Height - 10 - 60))/2 + l[1] / 2, runString, Colour.White, font);
						}

						GameStateMenu.DrawButton6(OpenGL.Width / 2 - sw / 2, (OpenGL.Height - 60 - 8), OpenGL.Width / 2 + sw / 2, (OpenGL.Height - 60 + 50), cync);
						int[] l2 = font.MeasureString(time);
						int rq = (OpenGL.Height - 60 - 8) + (OpenGL.Height - 60 + 30);
						// The text rows use the height in l, measured from the runs string, as
						// their line height.
						GameState.DrawOutline(OpenGL.Width / 2 - sw / 2 + 10, (rq) / 2 + l[1]/2, comment, Colour.White, font);
						GameState.DrawOutline(OpenGL.Width / 2 - sw / 2 + 10, (rq) / 2 + l[1]/2 + l[1] + 5, balls, Colour.White, font);
						GameState.DrawOutline(OpenGL.Width / 2 + sw / 2 - 10 - l2[0], (rq) / 2 + l[1]/2 + l[1] + 5, time, Colour.White, font);


						if (option.Count > 2)
						{
							Gl.glTranslatef(0, 30, 0);
						}
						Gl.glTranslatef(0, 5, 0);
					}
				}
				else
				{
					// Beach mode shows only a -5 RUNS notice in the middle of the screen.
					Resources.Fonts.Font fontheaders = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\headerfont.png");
					string comment = "-5 RUNS";

					int[] dims = fontheaders.MeasureString(comment);
					
					GameStateMenu.DrawButton6(global::Utility.Graphics.OpenGL.Width / 2 - 120, global::Utility.Graphics.OpenGL.Height / 2 - dims[1] / 2 - 10, global::Utility.Graphics.OpenGL.Width / 2 + 120, global::Utility.Graphics.OpenGL.Height / 2 + dims[1] / 2 + 10);
					Gl.glColor3f(1.0f, 1.0f, 1.0f);
					fontheaders.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - dims[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + dims[1] / 2, comment, 0);
				}
			}

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(-1, ms);
			}
			if (SDL.DeltaX != 0 || SDL.DeltaY != 0)
			{
				wakeup = 3;
			}

			// The cursor is drawn only without a gamepad and only while wakeup is positive.
			if (!SDL.UseGamepad && wakeup > 0.0f)
			{
				wakeup -= ms / 30;
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			}
		}
		private static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 1.0f);
	}
}
