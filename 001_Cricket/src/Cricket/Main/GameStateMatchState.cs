/*
 * Draws an innings or match summary screen that lists the leading batsmen and bowlers for each
 * innings, and decides which game state comes after it. The constructor stores the title and
 * flags, then blocks until any key or button that opened the screen is released. The first
 * ProcessInput call builds the buttons and may skip the screen during quick simulation or push a
 * GameStatePostFBChallenge; later calls track which button is hovered. Leaving the screen fades
 * out, then either pops back to a menu state lower on the parent's stack or switches to
 * GameStateChooseBowler. ProcessVisual stacks two innings for limited-overs modes and lays out up
 * to four innings in two columns for Test mode.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Utility.Input;
using Utility.Graphics;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
	public class GameStateMatchState : GameStateMenu
	{
		/// <summary>
		/// Buttons that are drawn and hit-tested each frame; the list stays empty unless done is
		/// true, because only CreateMenu fills it.
		/// </summary>
		List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// When true, the screen shows Next and statistics buttons and only Next advances; when
		/// false, any mouse press advances.
		/// </summary>
		bool done = false;
		/// <summary>
		/// Index of the option under the mouse this frame, or -1; it is recomputed at the start of
		/// every ProcessInput and passed to each option's Draw.
		/// </summary>
		int lidx = -1;
		string title = "";
		
		/// <summary>
		/// Set through the constructor; when true, ProcessInput skips the QuickSim shortcut and the
		/// screen waits for input.
		/// </summary>
		public bool manual = false;
		
		/// <summary>
		/// Starts true so that the first ProcessVisual call runs ModalRenderFadeIn once and then
		/// clears it.
		/// </summary>
		public bool faded = true;

		public GameStateMatchState(string _title, bool _done, bool _manual = false) : base()
		{
			manual = _manual;
			done = _done;
			title = _title;
			// ao is inherited; setting it makes the next ProcessInput run its one-time setup
			// block.
			ao = true;
			// Spins SDL.Update until keys and mouse are released, so the press that opened this
			// screen is not read as a click on it.
			if (SDL.KeyPressed || SDL.MouseClicked) while (SDL.KeyPressed || SDL.MouseDown) {
					SDL.Update();
				}
		}
		
		/// <summary>
		/// Called from the first ProcessInput; it rebuilds option from scratch, but only when done
		/// is set.
		/// </summary>
		void CreateMenu()
		{
			// Without done no buttons exist, and ProcessInput treats any mouse press as Next.
			if (done)
			{
				option = new List<MenuOption>();
				
				Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
				// Buttons sit one text line plus 2 pixels above the bottom edge, each 30 pixels
				// tall and centred at Height - 5 - gap; a 16 pixel font gives gap 18 and a centre
				// 23 pixels up.
				int height = f.MeasureString("P")[1];
				int gap = height+2;
				
				// Index 0 is Next on the left, 100 pixels wide from x 70; ProcessInput maps index
				// 0 to proceeding.
				option.Add(
					new MenuOption(
						70, 
						OpenGL.Height - 5 - gap - 15, 
						70 + 100, 
						OpenGL.Height - 5 - gap + 15, 
						"Next", 
						0,
					   false
					)
				);
				
				// Index 1 mirrors Next against the right edge of OptionsManager's width and opens
				// the statistics menu.
				option.Add(
					new MenuOptionImageOver(
						OptionsManager.Instance.Width - 70 - 100, 
						OpenGL.Height - 5 - gap - 15, 
						OptionsManager.Instance.Width - 70, 
						OpenGL.Height - 5 - gap + 15, 
						1,
					   false,
						"gui",
						"gui",
						"stats",
						"Go to statistics menu"
					)
				);
			}
		}
		
		/// <summary>
		/// Runs once per frame. The ao block runs only on the first call. After that the hovered
		/// option is found, and leaving the screen is triggered by a click on Next, a press
		/// anywhere when not done, or SimulateUntilGame. The stats button adds a state and returns
		/// without removing or switching this one.
		/// </summary>
		public override void ProcessInput(float ms)
		{	
			if (ao)
			{
				ao = false;
				
				CreateMenu();
				
				// In quick simulation the screen is passed over at once instead of waiting for
				// input, unless it was created as manual.
				if (!manual && parent.QuickSim)
				{
					// The scan starts at index 1 and skips the first entry, which is the top when
					// State is a Stack; any state there that is a strict subclass of GameStateMenu
					// counts as a menu, including another GameStateMatchState.
					GameState[] states = parent.State.ToArray();
					bool isMenu = false;
					for (int i = 1; i < states.Length; i++)
					{
						if (states[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
						{
							isMenu = true;
							break;
						}
					}
					// With a menu state underneath, this screen is just removed so that state
					// resumes; otherwise it is replaced with bowler selection.
					if (states.Length > 1)
					{
						if (isMenu)
						{
							parent.RemoveState();
				
							return;
						}
					}
					
					SwitchState(true, new GameStateChooseBowler());
					
					return;
				}
				
				// Checked only on the first frame. The challenge is pushed above this state when
				// the first innings' Team1 is neither CPU nor Manage controlled, InningNumber is
				// above zero, and UseFacebook is on with a non-empty FacebookUser.
				if (done)
				{
					if (TeamManager.Instance.Controls[parent.InningStatistics[0].Team1] != TeamManager.Control.CPU && 
					TeamManager.Instance.Controls[parent.InningStatistics[0].Team1] != TeamManager.Control.Manage && 
					parent.InningNumber > 0 && 
					OptionsManager.Instance.UseFacebook &&
					OptionsManager.Instance.FacebookUser.Length > 0
					)
					{
						GameState state = new GameStatePostFBChallenge();
						// The new state gets this state's Parent before being pushed, and
						// returning skips this frame's hover and click handling.
						state.Parent = Parent;
						parent.State.Push(state);	
						return;
					}
				}
			}
						
			// The first option whose MouseOver holds wins; with no buttons, lidx stays -1.
			if (option != null)
			{
				lidx = -1;
				for (int i = 0; i < option.Count; i++)
				{
					if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					{
						lidx = option[i].Index;
						break;	
					}
				}
			}
			
			bool proceed = false;
			// During SimulateUntilGame the screen advances on the same frame without any input.
			if (parent.SimulateUntilGame)
			{
				proceed = true;
			}
			
			if (SDL.LeftButton)
			{
				if (lidx != -1)
				{
					// Waits for the button to be released before acting, so the next state does
					// not see the click again.
					while (SDL.LeftButton){
						SDL.Update();
					}				
					switch(lidx)
					{
						case 0:	
							proceed = true;
							break;
							
						// Fades out and adds the statistics menu, then returns without proceeding,
						// so this state is neither removed nor switched.
						case 1:
							ModalRenderFadeOut(120);
							parent.AddState(new GameStateStatsMenu(true, true), false);
							return;
					}
				}
			}
			// When done is false there are no buttons, so a held mouse button anywhere advances,
			// not just a fresh click.
			if (proceed || (!done && SDL.MouseDown))
			{
				// Drains held keys and buttons so the next state does not start with them pressed.
				while (SDL.KeyPressed || SDL.MouseDown){
					SDL.Update();
				}
				ModalRenderFadeOut(120);
	
				// Same exit rule as the quick-simulation path: pop back to a menu state found
				// below the top, otherwise switch to GameStateChooseBowler.
				GameState[] states = parent.State.ToArray();
				bool isMenu = false;
				for (int i = 1; i < states.Length; i++)
				{
					if (states[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
					{
						isMenu = true;
						break;
					}
				}
				if (states.Length > 1)
				{
					if (isMenu)
					{
						parent.RemoveState();
					
						return;
					}
				}
				
				SwitchState(true, new GameStateChooseBowler());
			}
		}
		
		/// <summary>
		/// Draws the summary each frame. Only the loader is shown while SimulateUntilGame is set or
		/// while a different state type is on top of the stack, such as the
		/// GameStatePostFBChallenge pushed from ProcessInput.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{		
			if (parent.SimulateUntilGame)
			{
				Game.UpdateLoader(ms, true);
				return;
			}
			
			if (parent.State.Count > 0)
			{
				// Compares the exact type, so a subclass of this class on top also gets the
				// loader.
				if (parent.State.Peek().GetType() != typeof(GameStateMatchState))
				{
					Game.UpdateLoader(ms, true);
					return;
				}	
			}

			// The background is a white fill, then the logo centred (416 and 322 are half of its
			// 833 by 644 size, rounded down), then a full-screen Game.black box over it.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);	
			Gl.glColor3f(1, 1, 1);
			Spritesheet sheet = SpritesheetManager.Instance.GetSpriteSheet("logo");
			sheet.BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			
			Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			
			Colour barColour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			f.MeasureString(title);
			int height = f.MeasureString("P")[1];
			int gap = height+2;
			DrawHeader(title.ToUpper());
			// Panel behind the text, inset 60 pixels at each side and running from y 40 to the
			// bottom.
			OpenGL.DrawButton(60, 40, OpenGL.Width - 60, OpenGL.Height - 1, barColour);

			// Every mode except Test uses the two-block layout: first innings header at y 60, the
			// second below it.
			if (parent.Mode != GameInstance.GameMode.Test)
			{
				string t1 = "";
				string t2 = "";
				string st = "";
				string st2 = "";
				// Set when only the first innings exists, so the later block that reads
				// InningStatistics[1] is skipped.
				bool firstInningsOnly = false;
				
				List<string> t1bat = new List<string>();
				List<string> t2bat = new List<string>();
				List<string> t1bowl = new List<string>();
				List<string> t2bowl = new List<string>();
				if (parent.InningNumber == 0)
				{
					// Only innings zero exists here, and split matches are included only before
					// any split; team names come from TeamManager's current batting and bowling
					// sides.
					if (!parent.IsSplit || parent.SplitCount == 0)
					{
						t1 = TeamManager.Instance.BattingTeam;
						t2 = TeamManager.Instance.BowlingTeam;
						st = parent.InningStatistics[0].Runs + "";
						// The score text is the runs, then ' / ' and the wickets (or ' all out' at
						// 10 or more), then ' in ' and Summary over MaximumOvers * 6 balls. Beach
						// mode prints '*' plus GetBeachWickets instead of the wicket count. For
						// example, 132 runs for 4 wickets starts '132 / 4 in '.
						if (parent.InningStatistics[0].Wickets < 10){
							st += " / " + (parent.Mode == GameInstance.GameMode.Beach ? ("*" + parent.InningStatistics[0].GetBeachWickets()) : (parent.InningStatistics[0].Wickets + ""));
						}else{
							st += " all out";
						}
						st += " in " + parent.InningStatistics[0].Summary(parent.MaximumOvers * 6) + " overs";
						// The second side has no innings yet, so its header shows only its name.
						st2 = "";
								
						Team team1 = TeamManager.Instance.TeamList[t1];
						Team team2 = TeamManager.Instance.TeamList[t2];
						int maxBatRuns = int.MinValue;
						int minBatRuns = int.MinValue;
						for (int j = 0; j < parent.Expected; j++)
						{
							if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs < minBatRuns)
							{
								minBatRuns = parent.InningStatistics[0].Batsman[team1.Players[j]].Runs;
							}
							if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs > maxBatRuns)
							{
								maxBatRuns = parent.InningStatistics[0].Batsman[team1.Players[j]].Runs;
							}
						}
								
						int batThreshold = (minBatRuns + maxBatRuns) / 2 + 1;
						
						// Batsmen among the batting side's first Expected players whose runs
						// exceed batThreshold form the candidate list.
						for (int j = 0; j < parent.Expected; j++)
						{
							if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs > batThreshold)
							{
								t1bat.Add(team1.Players[j]);
							}
						}
								
						// Exchange sort by runs, highest first: for each slot j, any later entry
						// with more runs is swapped in, so slot j ends holding the best of the
						// remainder.
						for (int j = 0; j < t1bat.Count; j++)
						{
							for (int k = j + 1; k < t1bat.Count; k++)
							{
								if (parent.InningStatistics[0].Batsman[t1bat[k]].Runs > parent.InningStatistics[0].Batsman[t1bat[j]].Runs)
								{
									string t = t1bat[k];
									t1bat[k] = t1bat[j];
									t1bat[j] = t;
								}	
							}	
						}
								
						// Candidate bowlers are the fielding side's first Expected players with at
						// least one wicket.
						for (int j = 0; j < parent.Expected; j++)
						{
							if (parent.InningStatistics[0].Bowler[team2.Players[j]].Wickets > 0)
							{
								t1bowl.Add(team2.Players[j]);
							}
						}
								
						// Orders bowlers by wickets descending, with ties broken by fewer runs
						// conceded; 3/15, 3/20 and 2/10 end up in that order.
						for (int j = 0; j < t1bowl.Count; j++)
						{
							for (int k = j + 1; k < t1bowl.Count; k++)
							{
								if (parent.InningStatistics[0].Bowler[t1bowl[k]].Wickets > parent.InningStatistics[0].Bowler[t1bowl[j]].Wickets)
								{
									string t = t1bowl[k];
									t1bowl[k] = t1bowl[j];
									t1bowl[j] = t;
								}
								else if (parent.InningStatistics[0].Bowler[t1bowl[k]].Wickets == parent.InningStatistics[0].Bowler[t1bowl[j]].Wickets)
								{
									if (parent.InningStatistics[0].Bowler[t1bowl[k]].Runs < parent.InningStatistics[0].Bowler[t1bowl[j]].Runs)
									{
										string t = t1bowl[k];
										t1bowl[k] = t1bowl[j];
										t1bowl[j] = t;
									}
								}
							}	
						}
						
						firstInningsOnly = true;
					}
				}
				
				// Two innings exist; the second block's batsmen come from InningStatistics[1] with
				// the sides swapped.
				if (!firstInningsOnly)
				{
					t1 = parent.InningStatistics[0].Team1;
					t2 = parent.InningStatistics[0].Team2;
					
					// In split matches at SplitCount 2, or 4 and above, the header names follow
					// TeamManager's current batting and bowling sides instead of innings zero's
					// Team1 and Team2.
					if (parent.IsSplit)
					{
						if (parent.SplitCount == 2 || parent.SplitCount >= 4)
						{
							t1 = TeamManager.Instance.BattingTeam;
							t2 = TeamManager.Instance.BowlingTeam;
						}
					}
					st = parent.InningStatistics[0].Runs + "";
					if (parent.InningStatistics[0].Wickets < 10){
						st += " / " + (parent.Mode == GameInstance.GameMode.Beach ? ("*" + parent.InningStatistics[0].GetBeachWickets()) : (parent.InningStatistics[0].Wickets + ""));
					}else{
						st += " all out";
					}
					st += " in " + parent.InningStatistics[0].Summary(parent.MaximumOvers * 6) + " overs";
					// With a super over, innings 2 and 3 hold its scores, shown in brackets marked
					// S/O; innings 3 is appended only when it is not null.
					if (parent.IsSuperOver)
					{
						st = st + " (" + parent.InningStatistics[2].Runs + " / " + parent.InningStatistics[2].Wickets + " S/O)";
					}
					st2 = parent.InningStatistics[1].Runs + "";
					if (parent.InningStatistics[1].Wickets < 10){
						st2 += " / " + (parent.Mode == GameInstance.GameMode.Beach ? ("*" + parent.InningStatistics[1].GetBeachWickets()) : (parent.InningStatistics[1].Wickets + ""));
					}else{
						st2 += " all out";
					}
					st2 += " in " + parent.InningStatistics[1].Summary(parent.MaximumOvers * 6) + " overs";		
					if (parent.IsSuperOver && parent.InningStatistics[3] != null)
					{
						st2 = st2 + " (" + parent.InningStatistics[3].Runs + " / " + parent.InningStatistics[3].Wickets + " S/O)";
					}
						
							
					Team team1 = TeamManager.Instance.TeamList[t1];
					Team team2 = TeamManager.Instance.TeamList[t2];
					int maxBatRuns = int.MinValue;
					int minBatRuns = int.MinValue;
					// An exception in this scan is caught and only writes an empty console line,
					// so drawing goes on with whatever values the scan had reached.
					try{
						for (int j = 0; j < parent.Expected; j++)
						{
							if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs < minBatRuns)
							{
								minBatRuns = parent.InningStatistics[0].Batsman[team1.Players[j]].Runs;
							}
							if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs > maxBatRuns)
							{
								maxBatRuns = parent.InningStatistics[0].Batsman[team1.Players[j]].Runs;
							}
						}
					}catch(Exception)
					{
						Console.WriteLine("");	
					}
					
					int batThreshold = (minBatRuns + maxBatRuns) / 2 + 1;
					
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[0].Batsman[team1.Players[j]].Runs > batThreshold)
						{
							t1bat.Add(team1.Players[j]);
						}
					}
							
					for (int j = 0; j < t1bat.Count; j++)
					{
						for (int k = j + 1; k < t1bat.Count; k++)
						{
							if (parent.InningStatistics[0].Batsman[t1bat[k]].Runs > parent.InningStatistics[0].Batsman[t1bat[j]].Runs)
							{
								string t = t1bat[k];
								t1bat[k] = t1bat[j];
								t1bat[j] = t;
							}	
						}	
					}
							
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[0].Bowler[team2.Players[j]].Wickets > 0)
						{
							t1bowl.Add(team2.Players[j]);
						}
					}
							
					for (int j = 0; j < t1bowl.Count; j++)
					{
						for (int k = j + 1; k < t1bowl.Count; k++)
						{
							if (parent.InningStatistics[0].Bowler[t1bowl[k]].Wickets > parent.InningStatistics[0].Bowler[t1bowl[j]].Wickets)
							{
								string t = t1bowl[k];
								t1bowl[k] = t1bowl[j];
								t1bowl[j] = t;
							}
							else if (parent.InningStatistics[0].Bowler[t1bowl[k]].Wickets == parent.InningStatistics[0].Bowler[t1bowl[j]].Wickets)
							{
								if (parent.InningStatistics[0].Bowler[t1bowl[k]].Runs < parent.InningStatistics[0].Bowler[t1bowl[j]].Runs)
								{
									string t = t1bowl[k];
									t1bowl[k] = t1bowl[j];
									t1bowl[j] = t;
								}
							}
						}	
					}
					
					
					// For the second innings the roles swap: t2's players bat and t1's players
					// bowl.
					team1 = TeamManager.Instance.TeamList[t2];
					team2 = TeamManager.Instance.TeamList[t1];
					maxBatRuns = int.MinValue;
					minBatRuns = int.MinValue;
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[1].Batsman[team1.Players[j]].Runs < minBatRuns)
						{
							minBatRuns = parent.InningStatistics[1].Batsman[team1.Players[j]].Runs;
						}
						if (parent.InningStatistics[1].Batsman[team1.Players[j]].Runs > maxBatRuns)
						{
							maxBatRuns = parent.InningStatistics[1].Batsman[team1.Players[j]].Runs;
						}
					}
					
					batThreshold = (minBatRuns + maxBatRuns) / 2 + 1;
					
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[1].Batsman[team1.Players[j]].Runs > batThreshold)
						{
							t2bat.Add(team1.Players[j]);
						}
					}
							
					for (int j = 0; j < t2bat.Count; j++)
					{
						for (int k = j + 1; k < t2bat.Count; k++)
						{
							if (parent.InningStatistics[1].Batsman[t2bat[k]].Runs > parent.InningStatistics[1].Batsman[t2bat[j]].Runs)
							{
								string t = t2bat[k];
								t2bat[k] = t2bat[j];
								t2bat[j] = t;
							}	
						}	
					}
							
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[1].Bowler[team2.Players[j]].Wickets > 0)
						{
							t2bowl.Add(team2.Players[j]);
						}
					}
							
					for (int j = 0; j < t2bowl.Count; j++)
					{
						for (int k = j + 1; k < t2bowl.Count; k++)
						{
							if (parent.InningStatistics[1].Bowler[t2bowl[k]].Wickets > parent.InningStatistics[1].Bowler[t2bowl[j]].Wickets)
							{
								string t = t2bowl[k];
								t2bowl[k] = t2bowl[j];
								t2bowl[j] = t;
							}
							else if (parent.InningStatistics[1].Bowler[t2bowl[k]].Wickets == parent.InningStatistics[1].Bowler[t2bowl[j]].Wickets)
							{
								if (parent.InningStatistics[1].Bowler[t2bowl[k]].Runs < parent.InningStatistics[1].Bowler[t2bowl[j]].Runs)
								{
									string t = t2bowl[k];
									t2bowl[k] = t2bowl[j];
									t2bowl[j] = t;
								}
							}
						}	
					}
				}
				
				// The first block's header is drawn in yellow at x Width / 2 - 112.
				Gl.glColor4f(1, 1, 0, 1);
				GameState.DrawOutline(
					OptionsManager.Instance.Width / 2 - 112, 
					60, 
					t1 + " " + st, 
					Colour.Yellow, 
					f
				);
			
				Gl.glColor4f(1, 1, 1, 1);
				// posy steps down one text line per drawn row; n counts only batsmen actually
				// drawn, so those on zero runs do not use up one of the three places.
				int posy = 80;
				int posdelta = gap;
				int n = 0;
				for (int i = 0; i < t1bat.Count; i++)
				{
					if (n >= 3)
					{
						break;
					}
					if (parent.InningStatistics[0].Batsman[t1bat[i]].Runs > 0)
					{
						string notOut = "";
						if (parent.InningStatistics[0].Batsman[t1bat[i]].HowOut.Length == 0)
						{
							// An empty HowOut marks the batsman not out, shown with a trailing
							// '*', as in '57 (41)*'.
							notOut = "*";	
						}
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 - 112, 
							posy, 
							Strip(t1bat[i]),
							Colour.White, 
							f
						);
						
						string figures = parent.InningStatistics[0].Batsman[t1bat[i]].Runs + " (" + parent.InningStatistics[0].Batsman[t1bat[i]].Balls + ")" + notOut;
						
						// Figures are centred on x Width / 2 + 112 by shifting left half their
						// measured width.
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 + 112 - f.MeasureString(figures)[0] / 2, 
							posy, 
							figures,
							Colour.White, 
							f
						);
						
						posy += posdelta;
						n++;
					}
				}
				// A blank line separates batsmen from bowlers; at most the first three bowlers in
				// the sorted list are shown, as 'wickets / runs'.
				posy += posdelta;
				for (int i = 0; i < Math.Min(3, t1bowl.Count); i++)
				{
					if (parent.InningStatistics[0].Bowler[t1bowl[i]].Wickets > 0)
					{
						
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 - 112, 
							posy, 
							Strip(t1bowl[i]),
							Colour.White, 
							f
						);
						
						string t = parent.InningStatistics[0].Bowler[t1bowl[i]].Wickets + " / " + parent.InningStatistics[0].Bowler[t1bowl[i]].Runs;
							
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 + 112 - f.MeasureString(t)[0] / 2, 
							posy, 
							t,
							Colour.White, 
							f
						);
						posy += posdelta;
					}
				}
				
				// The second header goes one line plus 5 pixels below the last row, whether or not
				// the second innings exists yet.
				posy += posdelta + 5;
				
				Gl.glColor4f(1, 1, 0, 1);
				GameState.DrawOutline(
					OptionsManager.Instance.Width / 2 - 112, 
					posy, 
					t2 + " " + st2, 
					Colour.Yellow, 
					f
				);	
			
				Gl.glColor4f(1, 1, 1, 1);
				
				// Second-innings rows appear only once InningNumber is above zero, starting 20
				// pixels below their header.
				if (parent.InningNumber > 0)
				{
					posy += 20;
					n = 0;
					for (int i = 0; i < t2bat.Count; i++)
					{
						if (n >= 3)
						{
							break;
						}
						if (parent.InningStatistics[1].Batsman[t2bat[i]].Runs > 0)
						{
							string notOut = "";
							if (parent.InningStatistics[1].Batsman[t2bat[i]].HowOut.Length == 0)
							{
								notOut = "*";	
							}
							GameState.DrawOutline(
								OptionsManager.Instance.Width / 2 - 112, 
								posy, 
								Strip(t2bat[i]),
								Colour.White, 
								f
							);
							
							string figures = parent.InningStatistics[1].Batsman[t2bat[i]].Runs + " (" + parent.InningStatistics[1].Batsman[t2bat[i]].Balls + ")" + notOut;
							
							GameState.DrawOutline(
								OptionsManager.Instance.Width / 2 + 112 - f.MeasureString(figures)[0] / 2, 
								posy, 
								figures,
								Colour.White, 
								f
							);
							
							posy += posdelta;
							n++;
						}
					}
					posy += posdelta;					
					// t2bowl holds only bowlers with wickets, as built above, so no wicket check
					// is repeated here.
					for (int i = 0; i < Math.Min(3, t2bowl.Count); i++)
					{
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 - 112, 
							posy, 
							Strip(t2bowl[i]),
							Colour.White, 
							f
						);
						
						string t = parent.InningStatistics[1].Bowler[t2bowl[i]].Wickets + " / " + parent.InningStatistics[1].Bowler[t2bowl[i]].Runs;
						
						GameState.DrawOutline(
							OptionsManager.Instance.Width / 2 + 112 - f.MeasureString(t)[0] / 2, 
							posy, 
							t,
							Colour.White, 
							f
						);
						posy += posdelta;
					}
				}
			}else{
				//test match
				
				List<List<string>> batListInning = new List<List<string>>();
				List<List<string>> bowlListInning = new List<List<string>>();
				
				// Test layout: each innings so far, up to four (indices 0 to 3), gets a header at
				// x 65, then batsmen on the left and bowlers on the right, with maxY tracking the
				// next free row.
				int maxY = 60;
				// The first pass builds the per-innings batsman and bowler lists, sorted as in the
				// other modes; the second pass draws them.
				for (int i = 0; i <= Math.Min(parent.InningNumber, 3); i++)
				{	
					batListInning.Add(new List<string>());
					bowlListInning.Add(new List<string>());
					string t1 = parent.InningStatistics[i].Team1;
					string t2 = parent.InningStatistics[i].Team2;
							
					Team team1 = TeamManager.Instance.TeamList[t1];
					Team team2 = TeamManager.Instance.TeamList[t2];
					int maxBatRuns = int.MinValue;
					int minBatRuns = int.MinValue;
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[i].Batsman[team1.Players[j]].Runs < minBatRuns)
						{
							minBatRuns = parent.InningStatistics[i].Batsman[team1.Players[j]].Runs;
						}
						if (parent.InningStatistics[i].Batsman[team1.Players[j]].Runs > maxBatRuns)
						{
							maxBatRuns = parent.InningStatistics[i].Batsman[team1.Players[j]].Runs;
						}
					}
					
					int batThreshold = (minBatRuns + maxBatRuns) / 2 + 1;
					
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[i].Batsman[team1.Players[j]].Runs > batThreshold)
						{
							batListInning[i].Add(team1.Players[j]);
						}
					}
							
					for (int j = 0; j < batListInning[i].Count; j++)
					{
						for (int k = j + 1; k < batListInning[i].Count; k++)
						{
							if (parent.InningStatistics[i].Batsman[batListInning[i][k]].Runs > parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs)
							{
								string t = batListInning[i][k];
								batListInning[i][k] = batListInning[i][j];
								batListInning[i][j] = t;
							}	
						}	
					}
							
					for (int j = 0; j < parent.Expected; j++)
					{
						if (parent.InningStatistics[i].Bowler[team2.Players[j]].Wickets > 0)
						{
							bowlListInning[i].Add(team2.Players[j]);
						}
					}
							
					for (int j = 0; j < bowlListInning[i].Count; j++)
					{
						for (int k = j + 1; k < bowlListInning[i].Count; k++)
						{
							if (parent.InningStatistics[i].Bowler[bowlListInning[i][k]].Wickets > parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Wickets)
							{
								string t = bowlListInning[i][k];
								bowlListInning[i][k] = bowlListInning[i][j];
								bowlListInning[i][j] = t;
							}
							else if (parent.InningStatistics[i].Bowler[bowlListInning[i][k]].Wickets == parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Wickets)
							{
								if (parent.InningStatistics[i].Bowler[bowlListInning[i][k]].Runs < parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Runs)
								{
									string t = bowlListInning[i][k];
									bowlListInning[i][k] = bowlListInning[i][j];
									bowlListInning[i][j] = t;
								}
							}
						}	
					}
				}
				for (int i = 0; i <= Math.Min(parent.InningNumber, 3); i++)
				{
					int topgap = 65;
					Gl.glColor4f(1, 1, 0, 1);
					
					// Innings before the current one, and below index 3, that ended with fewer
					// than 10 wickets are marked ' (decl)'. Summary is called with -1 here rather
					// than with a ball count.
					string txt = parent.InningStatistics[i].Team1 + " " + parent.InningStatistics[i].Runs + (parent.InningStatistics[i].Wickets < 10 ? (" / " + parent.InningStatistics[i].Wickets + (parent.InningStatistics[i].Wickets < 10 && i < parent.InningNumber && i < 3 ? " (decl)" : "")) : " all out") + " in " + parent.InningStatistics[i].Summary(-1) + " overs";
					GameState.DrawOutline(
						topgap, 
						maxY, 
						txt,
						Colour.Yellow, 
						f
					);
					Gl.glColor4f(1, 1, 1, 1);
							
					maxY += gap;		
					int topgapLeft = maxY;
					
					// Each column is half of the width left after 130 pixels of margin and a 50
					// pixel gutter; at 1024 pixels wide that is 422, putting the right column at
					// 65 + 422 + 50 = 537.
					float width = (float)(OpenGL.Width - 130 - 50) / 2f;
					
					int n = 0;
					for (int j = 0; j < batListInning[i].Count; j++)
					{
						// Listing stops at the first batsman that fails one of these tests: three
						// rows already drawn, zero runs, or fewer than 50 runs that are also under
						// 20% of the innings total. With 300 in the innings, 45 runs (15%) stops
						// the list while 60 runs is shown. Because the list is sorted, no later
						// batsman could pass. The zero-runs test comes first, so the division
						// never runs with a zero innings total.
						if (n > 2 || parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs == 0 || (parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs < 50 && ((float)parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs / (float)parent.InningStatistics[i].Runs) < 0.2f))
						{
							break;
						}
						if (parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs > 0)
						{
							string notOut = "";
							if (parent.InningStatistics[i].Batsman[batListInning[i][j]].HowOut.Length == 0)
							{
								notOut = "*";	
							}
							GameState.DrawOutline(
								topgap, 
								maxY, 
								Strip(batListInning[i][j]),
								Colour.White, 
								f
							);
							
							string figures = parent.InningStatistics[i].Batsman[batListInning[i][j]].Runs + " (" + parent.InningStatistics[i].Batsman[batListInning[i][j]].Balls + ")" + notOut;
							
							// Batting figures are right-aligned to the left column's right edge.
							GameState.DrawOutline(
								topgap + (int)width - f.MeasureString(figures)[0], 
								maxY, 
								figures,
								Colour.White, 
								f
							);
							
							maxY += gap;
							n++;
						}
					}
					int topgapRight = topgap + (int)width + 50;
					
					// rightY1 keeps the left column's bottom while maxY is reset, so bowlers start
					// level with the first batsman.
					int rightY1 = maxY;
					
					maxY = topgapLeft;
					
					for (int j = 0; j < Math.Min(3, bowlListInning[i].Count); j++)
					{
						if (parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Wickets > 0)
						{
							GameState.DrawOutline(
								topgapRight, 
								maxY, 
								Strip(bowlListInning[i][j]),
								Colour.White, 
								f
							);
						
							string t = parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Wickets + " / " + parent.InningStatistics[i].Bowler[bowlListInning[i][j]].Runs;
							GameState.DrawOutline(
								topgapRight + (int)width - f.MeasureString(t)[0], 
								maxY, 
								t,
								Colour.White, 
								f
							);
							
							maxY += gap;
						}
					}
					
					// The next innings starts one line below the taller of the two columns.
					if (maxY > rightY1)
					{
						rightY1 = maxY;
					}
					
					maxY = rightY1 + gap;
				}
			}
			
			// Only done screens have options; each Draw receives lidx from the latest
			// ProcessInput.
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(lidx, ms);
			}
			Gl.glColor3f(1, 1, 1);
			// The cursor sprite is drawn last so it sits above the panel and buttons.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
			
			// faded is cleared before fading in, so the fade runs only on the first drawn frame.
			if (faded)
			{
				faded = false;
				ModalRenderFadeIn(120);	
			}
		}
	}
}
