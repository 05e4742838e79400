/*
 * A menu screen where the user picks teams from a scrolling list of unlocked teams and refreshes
 * their data online on a background thread. CreateMenu rebuilds the buttons and the visible rows
 * from the scroll offset start and the selected names, and every click, scroll or completed synch
 * calls it again. ProcessInput sets the hovered button (aq) and row (lidx) and acts on clicks.
 * ProcessVisual draws the screen and reads the track bar. ThreadSynch runs on a worker thread and
 * shares busy, progress, synchTeam and selected with the UI thread.
 */
using System;
using System.Collections.Generic;
using Cricket;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using System.Threading;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateSynchTeamSelection : GameStateMenu
	{
		/// <summary>
		/// Buttons by index: 0 scroll up, 1 scroll down, 2 synch, 3 return or cancel; ProcessInput
		/// switches on these indices.
		/// </summary>
		private List<MenuOption> option;
		public void CreateMenu()
		{
			//create the options menu
			option = new List<MenuOption>();
			
			//list handlers
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));
			
			int xx = OpenGL.Width/2 - 102;
			// The last argument is true when no team is selected or a synch is running, so the
			// button state depends on both.
			option.Add(new MenuOption(xx, OpenGL.Height - 30, xx + 100, OpenGL.Height - 1, "SYNCH", 2, selected.Count == 0 || busy));
			
			xx += 105;
			// The label reads CANCEL while busy, and ProcessInput case 3 checks busy to decide
			// which action to take.
			option.Add(new MenuOption(xx, OpenGL.Height - 30, xx + 100, OpenGL.Height - 1, (busy)?"CANCEL":"RETURN", 3, false));
			
			
			//create player list and selection
			list = new List<MenuList>();
			
			Dictionary<string, Team> tl = TeamManager.Instance.UnlockedTeamList;
			int i = 0;
			int count = 0;
			
			Font fn = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			int[] mL = fn.MeasureString("P");
			
			// Rows fit between y=58 and Height-50, each one glyph-height plus 10 pixels; for
			// example a height of 600 and a 20-pixel glyph give (600-108)/30 = 16 rows, using
			// integer division.
			int maxrows = (OpenGL.Height - 58 - 50)/(mL[1]+10);
			
			MenuList ml;
			
			foreach(string player in tl.Keys)
			{
				// i counts every team and count counts only the shown ones, so the first visible
				// row is drawn at y=58 whatever start is; row order follows the dictionary's key
				// order.
				if(i >= start && i < start + maxrows)
				{
					int[] m = fn.MeasureString(player);
					
					ml = new MenuList(35, 58 + count * (mL[1] + 10), OpenGL.Width - 60, 58 + (count + 1) * (mL[1] + 10) - 2, player, count);
					
					// Selection is kept by team name in selected, so a team stays marked after it
					// scrolls out of view and back in.
					if(selected.Contains(player))
						ml.Selected = true;
					
					list.Add(ml);
					count++;
				}
				
				i++;
			}
		}
			
		//define the visual colors
		public static Colour bc1 = new Colour(1.0f, 1.0f, 1.0f, 0.50f);
		public static Colour bc2 = new Colour(0.95f, 0.95f, 0.95f, 0.50f);
		public static Colour bc3 = new Colour(0.85f, 0.85f, 0.85f, 0.50f);
		public static Colour bc4 = new Colour(0.90f, 0.90f, 0.90f, 0.50f);
		
		//options
		private int start;
		
		/// <summary>
		/// Index into list of the row under the mouse, or -1.
		/// </summary>
		private int lidx;
		private List<MenuList> list = null;
		
		private List<string> selected;
		
		private int teams;

		private MenuTrackBar bar = null;
		
		private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.25f);
		
		//synch
		private Dictionary<string, string> url;
		
		//synch status
		private bool busy = false;
		
		private Thread thread;
		
		private MenuSliderOutOf progress = null;
		
		//info
		private string synchTeam = "";
		
		/// <summary>
		/// selected must exist before CreateMenu runs, because CreateMenu reads selected.Count and
		/// selected.Contains.
		/// </summary>
		public GameStateSynchTeamSelection ()
		{
			//create the selected list
			selected = new List<string>();
			
			//set up the team boxes
			CreateMenu();
		}
		
		/// <summary>
		/// Worker body that runs on its own thread. It loops over a snapshot array, so toggles on
		/// the UI thread can't break the enumeration. An exception for one team is logged only when
		/// VERBOSE is set, and the loop moves on to the next team.
		/// </summary>
		protected void ThreadSynch()
		{
			foreach(string select in selected.ToArray())
			{
				try
				{
					// A new slider is made for each team, scaled to that team's player count;
					// ProcessVisual assigns its on-screen bounds every frame.
					progress = new MenuSliderOutOf(0, 0, 0, 0, 0.0f, TeamManager.Instance.TeamList[select].Players.Count, 0.0f, 1.0f, "", "COMPLETED", true, 64);
					progress.Min = 0;
					progress.Max = TeamManager.Instance.TeamList[select].Players.Count;
					
					// synchTeam names the team shown in the progress text.
					synchTeam = select;
					TeamManager.Instance.UpdateOnline(url[select], select);
				}
				catch(Exception ioe)
				{
					if(GameInstance.VERBOSE)
						GameInstance.NOPLn(ioe.Message);
					if(GameInstance.VERBOSE)
						GameInstance.NOPLn(ioe.StackTrace);
				}
			}
			
			busy = false;
			
			// Both databases are saved after all teams are processed, whether or not a team
			// failed.
			TeamManager.Instance.Save(Game.APPFOLDER + "\\data\\teams.bdb");
			PlayerDescriptionManager.Instance.Save(Game.APPFOLDER + "\\data\\players.bdb");
			
			//clear the select list and rebuild
			selected.Clear();
			CreateMenu();
			
			parent.AddState(new GameStateMessage("SYNCH...", "Synch completed successfully!"), false);
		}
	
		/// <summary>
		/// Runs every frame and finds the hovered button and row before acting on a press.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			//reset the mouse over
			aq = -1;
			
			//get the mouse over
			for(int i = 0; i < option.Count; i++)
			{
				if(option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					aq = (option[i]).Index;
					break;
				}
			}
			
			lidx = -1;
			
			//check the list
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					lidx = i;
					break;
				}
			}
			
			//see if the LMB has been pressed
			if(SDL.LeftButton && lidx != -1)
			{
				// Waits here until the button is released, so one click toggles once rather than
				// once per frame.
				while(SDL.LeftButton)
					SDL.Update();
				
				string player = list[lidx].Text;
				
				list[lidx].Selected = !list[lidx].Selected;
				
				if(list[lidx].Selected)
				{
					// The Contains checks keep selected free of duplicates, matching the toggled
					// row state.
					if(!selected.Contains(player))
					{
						selected.Add(player);
					}
				}
				else
				{
					if(selected.Contains(player))
					{
						selected.Remove(player);
					}
				}
				
				// The rebuild refreshes the SYNCH button's state from the new selection count.
				CreateMenu();
			}
			else if(SDL.LeftButton && aq != -1)
			{
				while(SDL.LeftButton)
					SDL.Update();
				
				switch(aq)
				{
					case 0:
						//scroll up
						if(start > 0)
						{
							start -= 1;
							// Keeps the track bar in step with arrow scrolling.
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					
					case 1:
						Font fn = FontManager.Instance.GetFont(".\\textures\\font_default.png");
						int[] mL = fn.MeasureString("P");
						int maxrows = (OpenGL.Height - 58 - 50)/(mL[1]+10);
						
						//scroll down
						if(start + maxrows < TeamManager.Instance.TeamList.Keys.Count)
						{
							start += 1;
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					
					//synch
					case 2:
						//load the teams we want to update
						TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
						//set the counter to zero (players only)
						TeamManager.Instance.Count = 0;
						
						url = new Dictionary<string, string>();
						
						url.Add("South Africa", "http://teamdata.example/menursa.html");
						url.Add("Australia", "http://teamdata.example/menuaus.html");
						url.Add("New Zealand", "http://teamdata.example/menunze.html");
						url.Add("Zimbabwe", "http://teamdata.example/menuzim.html");
						url.Add("Pakistan", "http://teamdata.example/menupak.html");
						url.Add("Sri Lanka", "http://teamdata.example/menusri.html");
						url.Add("Bangladesh", "http://teamdata.example/menubng.html");
						url.Add("India", "http://teamdata.example/menuind.html");
						url.Add("England", "http://teamdata.example/menueng.html");
						url.Add("West Indies", "http://teamdata.example/menuwin.html");
						
						//activate the busy
						busy = true;
						
						// The worker runs while ProcessInput returns at once, so the screen keeps
						// drawing progress during the synch.
						thread = new Thread(ThreadSynch);
						thread.Start();
						
						CreateMenu();
					return;
					//return
					case 3:
						if(busy)
						{
							try
							{
								// Abort stops the worker and Join waits for it to end. Any
								// exception from either is ignored, and busy is then cleared so
								// the button reads RETURN again.
								thread.Abort();
								thread.Join();
							}
							catch(Exception)
							{
							}
							
							busy = false;
							CreateMenu();
						}
						else
						{
							parent.RemoveState();
						
							//add the main menu
							parent.AddState(new GameStateMainMenu(), false);
						}
					return;
				}
			}
			
			// This key does the same as button 3: it cancels a running synch or returns to the
			// main menu.
			if(SDL.Key(8))
			{
				if(busy)
				{
					try
					{
						thread.Abort();
						thread.Join();
					}
					catch(Exception)
					{
					}
					
					busy = false;
					CreateMenu();
				}
				else
				{
					parent.RemoveState();

					//add the main menu
					parent.AddState(new GameStateMainMenu(), false);
				}
			}
		}
		
		/// <summary>
		/// Draw order sets layering: background, logo, dim overlay, panel, buttons, rows, track
		/// bar, progress box, then the cursor last so it stays on top.
		/// </summary>
		public override void ProcessVisual (float ms, float ms2)
		{
			//draw the background
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			
			//set the colour
			Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
				
			//draw the logo
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width/2 - 416, OpenGL.Height/2 - 322, 833f, 644f);
			
			//draw the overlay
			OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);
			
			Font fn = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			
			//define the colours
			Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.9f);
			
			//draw the label
			int[] mS = fn.MeasureString("SELECT TEAMS");

			GameStateMenu.DrawHeader("SELECT TEAMS");
			
			OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, c1);
				
			for(int i = 0; i < option.Count; i++)
			{
				(option[i]).Draw(aq, ms);
			}
			
			for(int i = 0; i < list.Count; i++)
			{
				(list[i]).Draw();
			}
			
			//draw the information bar
			fn = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			
			//draw the scroll bar

			mS = fn.MeasureString("P");
			int maxrows = (OpenGL.Height - 58 - 50)/(mS[1]+10);
			
			if(bar == null)
			{
				// The bar is built on the first draw, once maxrows is known. Its range runs from 0
				// to the team count, with a visible window of maxrows.
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, TeamManager.Instance.TeamList.Keys.Count, 0 , maxrows);
			}

			// Update returns -1 when the bar has not moved; any other value becomes the new scroll
			// offset.
			int result = bar.Update();

			if(result != -1)
			{
				start = result;
				CreateMenu();
			}
			
			bar.Draw();

			// progress stays null until the worker starts its first team.
			if(busy && progress != null)
			{
				OpenGL.DrawButton(40, OpenGL.Height/2 - 53, OpenGL.Width - 40, OpenGL.Height/2 + 42 + 10, c2);
				OpenGL.DrawButton(50, OpenGL.Height/2 - 43, OpenGL.Width - 50, OpenGL.Height/2 + 7, c1);

				string p1 = "Updating data for " + synchTeam + "...";
				mS = fn.MeasureString(p1);

				//draw a black outline behind the text
				Tao.OpenGl.Gl.glColor3f(0.0f, 0.0f, 0.0f);
				
				// The four draws offset by one pixel left, right, up and down form a black outline
				// under the white text.
				fn.DrawString(OpenGL.Width/2 - mS[0]/2 - 1, OpenGL.Height/2 - 18 + mS[1]/2, p1, 0);
				fn.DrawString(OpenGL.Width/2 - mS[0]/2 + 1, OpenGL.Height/2 - 18 + mS[1]/2, p1, 0);
				fn.DrawString(OpenGL.Width/2 - mS[0]/2, OpenGL.Height/2 - 18 + mS[1]/2 - 1, p1, 0);
				fn.DrawString(OpenGL.Width/2 - mS[0]/2, OpenGL.Height/2 - 18 + mS[1]/2 + 1, p1, 0);
				
				//draw the text
				Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
				
				fn.DrawString(OpenGL.Width/2 - mS[0]/2, OpenGL.Height/2 - 18 + mS[1]/2, p1, 0);
				
				// The bar is set from TeamManager.Instance.Count against the Max that the worker
				// set for the current team.
				progress.Value = TeamManager.Instance.Count;
				
				progress.X1 = 100;
				progress.Y1 = OpenGL.Height/2 + 12;
				progress.X2 = OpenGL.Width - 100;
				progress.Y2 = OpenGL.Height/2 + 42;
				progress.Draw();
			}

			//set the colour to regular
			Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
			
			//draw the mouse
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
