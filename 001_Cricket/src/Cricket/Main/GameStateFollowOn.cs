/*
 * Handles the follow-on decision with two options. ENFORCE keeps the current batting team, and BAT
 * swaps the batting and bowling teams first. Every outcome increments parent.InningNumber. While
 * it stays below 4, the code builds and starts a fresh InningStatistics for the new pair, calls
 * NewInning, clears the state stack and pushes the next state; at 4 or more it pushes
 * GameStateEndOfMatch instead. A simulated CPU-batting match decides automatically by comparing
 * runs between innings. Otherwise the player clicks an option, and ProcessVisual draws the menu
 * and runs AnimateIn once.
 */
using System;
using System.Collections.Generic;
using Tao.Sdl;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Resources.Textures;
using Resources.Fonts;
using Resources.Sprites;
using Cricket.Main;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
	public class GameStateFollowOn : GameStateMenu
	{
		/// <summary>
		/// Cleared when the automatic decision path is entered, so that path runs at most once per
		/// instance.
		/// </summary>
		private bool ProcessAI;
		/// <summary>
		/// Index of the option under the cursor, or -1 when none is.
		/// </summary>
		private int SelectedOption = -1;
		/// <summary>
		/// When done is true, input switches to the any-key path, which applies the stored enforce
		/// choice instead of reading the menu.
		/// </summary>
		private bool done = false;
		private bool enforce = false;
		private List<MenuOption> option = new List<MenuOption>();
		private bool animate = true; // Whether or not we should be animating in.
		
		public GameStateFollowOn()
		{
			CreateMenu();
			ProcessAI = true; // allow us to handle the CPU decision during the ProcessAI / ProcessInput phase
		}
		
		private void CreateMenu()
		{
			option = new List<MenuOption>();
			
			int offsetY = 20;
			int screenH = OpenGL.Height - 20;
			// Layout example: with Height 600, location is 20 + 290 - 32 = 278. ENFORCE spans y
			// 278–308 and BAT spans 313–343, both 200 wide and centred. Their indexes 0 and 1
			// match the switch cases below.
			int location = offsetY + screenH / 2 - 32;
			option.Add(new MenuOption(OpenGL.Width/2 - 100, location, OpenGL.Width/2 + 100, location + 30, "ENFORCE", 0, false));
			location += 35;
			option.Add(new MenuOption(OpenGL.Width/2 - 100, location, OpenGL.Width/2 + 100, location + 30, "BAT", 1, false));
		}
		
		public override void ProcessInput(float ms)
		{
			// A negative x1 means the first option now lies left of the screen. The menu is
			// rebuilt at its layout positions and animate is set, so ProcessVisual replays
			// AnimateIn.
			if(option[0].x1 < 0 && !animate)
			{
				CreateMenu();
				animate = true;
			}
			if (ProcessAI)
			{
                // && binds tighter than ||. Simulated matches always enter this branch; otherwise
                // it needs managed batting with AutoDecisions on for the current inning.
                if(GameObject.TeamManager.Instance.IsSimulated() || GameObject.TeamManager.Instance.IsManagedBatting() && parent.InningStatistics[parent.InningNumber].AutoDecisions)
                {
                	ProcessAI = false; // only ever do this once
                	
                	MersenneTwister rand = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));
					// Only CPU batting is decided here. Any other case falls through to the mouse
					// path.
					if(GameObject.TeamManager.Instance.IsCPUBatting()) // CPU VS CPU
					{
						// calculate absolute confidence
						bool shouldEnforce = false;
						// Ratio of this inning's runs to the previous inning's runs. For example,
						// 150 against 300 is below 0.6, so the follow-on is enforced.
						double largeC = parent.InningStatistics[parent.InningNumber].Runs / parent.InningStatistics[parent.InningNumber-1].Runs;
						if(largeC < 0.6)
						{
							shouldEnforce = true;
						}
						// Only simulated matches act on the computed choice. A managed but
						// unsimulated match goes on to the menu.
						if(GameObject.TeamManager.Instance.IsSimulated())
						{
							if(shouldEnforce)
							{
								// The increment comes first, so the checks and the new statistics
								// use the new inning's index. Innings 0 to 3 exist, and reaching 4
								// ends the match.
								parent.InningNumber++;
								AnimateOut(option, ProcessVisual);
								if(parent.InningNumber < 4)
								{
									// The new inning keeps the current batting team. Its players
									// become the batting list, and Start runs before
									// parent.NewInning.
									parent.InningStatistics[parent.InningNumber] = new InningStatistics();
									parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
									parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
									parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
									parent.InningStatistics[parent.InningNumber].Start();
									// Clearing the stack makes the pushed state replace the
									// follow-on screen rather than sit above it.
									parent.State.Clear();
									parent.NewInning();
									AnimateOut(option, ProcessVisual);
									GameState state = new GameStateMatchState("END OF INNING", true, false);
									state.Parent = Parent;
									parent.State.Push(state);
									return;
								}
								else
								{
									parent.State.Clear();
									AnimateOut(option, ProcessVisual);
									GameState state = new GameStateEndOfMatch();
									state.Parent = Parent;
									parent.State.Push(state);
									return;
								}
							}
							else // bowling team takes it -> reverse innings
							{
								parent.InningNumber++;
								AnimateOut(option, ProcessVisual);
								if(parent.InningNumber < 4)
								{
									// Swapping through temp makes the side that bowled bat in the
									// new inning.
									string temp = GameObject.TeamManager.Instance.BattingTeam;
									GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
									GameObject.TeamManager.Instance.BowlingTeam = temp;
									
									parent.InningStatistics[parent.InningNumber] = new InningStatistics();
									parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
									parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
									parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
									parent.InningStatistics[parent.InningNumber].Start();
									parent.State.Clear();
									parent.NewInning();
									AnimateOut(option, ProcessVisual);
									GameState state = new GameStateMatchState("END OF INNING", true, false);
									state.Parent = Parent;
									parent.State.Push(state);
									return;
								}
								else
								{
									parent.State.Clear();
									AnimateOut(option, ProcessVisual);
									GameState state = new GameStateEndOfMatch();
									state.Parent = Parent;
									parent.State.Push(state);
									return;
								}
							}
						}
					}
                }
			}
			
			// Mouse path: the last option reporting MouseOver sets SelectedOption to that option's
			// Index.
			if(!done)
			{
				SelectedOption = -1;
				for (int i = 0; i < option.Count; i++ )
				{
					if(option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					{
						SelectedOption = option[i].Index;
					}
				}
				if (SDL.LeftButton && SelectedOption != -1)
		        {
		            // Until they release the mouse, do nada
		            while(SDL.LeftButton)
		            {
		            	SDL.Update();
		            }
		            switch(SelectedOption)
		            {
		            	// Enforce: the teams are unchanged and the player goes straight to
		            	// choosing a bowler.
		            	case 0: // enforce
		            		parent.InningNumber++;
		            		if(parent.InningNumber < 4)
							{
								parent.InningStatistics[parent.InningNumber] = new InningStatistics();
								parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
								parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
								parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
								parent.InningStatistics[parent.InningNumber].Start();
								parent.State.Clear();
								parent.NewInning();
								// Clearing again after NewInning leaves GameStateChooseBowler as
								// the only state on the stack.
								parent.State.Clear();
								GameState state = new GameStateChooseBowler();
								state.Parent = Parent;
								parent.State.Push(state);
								return;
							}
							else
							{
								parent.State.Clear();
								AnimateOut(option, ProcessVisual);
								GameState state = new GameStateEndOfMatch();
								state.Parent = Parent;
								parent.State.Push(state);
								return;
							}
		            	// Bat: the teams are swapped before the new inning is built, then play
		            	// moves to choosing a bowler.
		            	case 1: // bat
		            		parent.InningNumber++;
		            		if(parent.InningNumber < 4)
							{
								string temp = GameObject.TeamManager.Instance.BattingTeam;
								GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
								GameObject.TeamManager.Instance.BowlingTeam = temp;
								
								parent.InningStatistics[parent.InningNumber] = new InningStatistics();
								parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
								parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
								parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
								parent.InningStatistics[parent.InningNumber].Start();
								parent.State.Clear();
								parent.NewInning();
								parent.State.Clear();
								GameState state = new GameStateChooseBowler();
								state.Parent = Parent;
								parent.State.Push(state);
								return;
							}
							else
							{
								parent.State.Clear();
								AnimateOut(option, ProcessVisual);
								GameState state = new GameStateEndOfMatch();
								state.Parent = Parent;
								parent.State.Push(state);
								return;
							}
		            }
		        }
			}
			else
			{
				// Any key or mouse button, once all are released, applies the stored enforce flag,
				// using the same inning setup as the menu cases.
				if(SDL.KeyPressed || SDL.RightButton || SDL.LeftButton)
				{
					while (SDL.KeyPressed || SDL.RightButton || SDL.LeftButton)
					{
					   SDL.Update();
					}
					if(enforce)
					{
						parent.InningNumber++;
	            		if(parent.InningNumber < 4)
						{
							parent.InningStatistics[parent.InningNumber] = new InningStatistics();
							parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
							parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
							parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
							parent.InningStatistics[parent.InningNumber].Start();
							parent.State.Clear();
							parent.NewInning();
							parent.State.Clear();
							GameState state = new GameStateChooseBowler();
							state.Parent = Parent;
							parent.State.Push(state);
							return;
						}
						else
						{
							parent.State.Clear();
							AnimateOut(option, ProcessVisual);
							GameState state = new GameStateEndOfMatch();
							state.Parent = Parent;
							parent.State.Push(state);
							return;
						}
					}
					else
					{
						parent.InningNumber++;
	            		if(parent.InningNumber < 4)
						{
							string temp = GameObject.TeamManager.Instance.BattingTeam;
							GameObject.TeamManager.Instance.BattingTeam = GameObject.TeamManager.Instance.BowlingTeam;
							GameObject.TeamManager.Instance.BowlingTeam = temp;
							
							parent.InningStatistics[parent.InningNumber] = new InningStatistics();
							parent.InningStatistics[parent.InningNumber].BattingList = GameObject.TeamManager.Instance.TeamList[GameObject.TeamManager.Instance.BattingTeam].Players;
							parent.InningStatistics[parent.InningNumber].Team1 = GameObject.TeamManager.Instance.BattingTeam;
							parent.InningStatistics[parent.InningNumber].Team2 = GameObject.TeamManager.Instance.BowlingTeam;
							parent.InningStatistics[parent.InningNumber].Start();
							parent.State.Clear();
							parent.NewInning();
							parent.State.Clear();
							GameState state = new GameStateChooseBowler();
							state.Parent = Parent;
							parent.State.Push(state);
							return;
						}
						else
						{
							parent.State.Clear();
							AnimateOut(option, ProcessVisual);
							GameState state = new GameStateEndOfMatch();
							state.Parent = Parent;
							parent.State.Push(state);
							return;
						}
					}
				}
			}
		}
		
		public override void ProcessVisual(float ms, float ms2)
		{
			// Nothing is drawn for simulated matches or in summary mode.
			if(GameObject.TeamManager.Instance.IsSimulated() || parent.IsSummary)
			{
				return;
			}
			// Draw logo placeholder
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The logo is drawn centred at 833×644, and the next call covers the whole screen with
            // Game.black.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);	
            
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour colour2 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);
            
            int[] size = font.MeasureString("FOLLOW ON");

            DrawHeader("FOLLOW ON");
            
            // Options are drawn only while no decision is stored; the done path shows a message
            // panel instead.
            if(!done)
			{
				for (int i = 0; i < option.Count; i++)
				{
					option[i].Draw(SelectedOption, ms);
				}
			}
            else
            {
				OpenGL.DrawButton(50, 50, OpenGL.Width - 50, OpenGL.Height - 50, colour);
				Gl.glColor3f(1.0f, 1.0f, 1.0f);

				string text = "";
				if(enforce)
				{
					text = GameObject.TeamManager.Instance.BowlingTeam + " has enforced the follow-on.";
				}
				else
				{
					text = GameObject.TeamManager.Instance.BattingTeam + " has enforced the follow-on.";
				}

				size = font.MeasureString(text);
				font.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2, text, 0);
            }
            
            // Draw Cursor
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            // The flag is cleared before AnimateIn, so the intro runs once for each time animate
            // is set.
            if(animate)
			{
            	animate = false;
				AnimateIn(option, ProcessVisual);
			}
		}
	}
}
