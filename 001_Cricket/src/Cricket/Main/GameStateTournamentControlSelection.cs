using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;

using Resources.Sprites;
using Resources.Fonts;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
	/// <summary>
	/// Screen where each chosen team is assigned keyboard, management mode or computer control
	/// before squads and fixtures are set up.
	/// </summary>
	class GameStateTournamentControlSelection:GameStateMenu
	{
		List<MenuOption> option;
		List<MenuList> list;
		int start = 0;
		int lidx = -1;
		MenuTrackBar bar = null;
		
		public bool faded = true;
		
		public GameStateTournamentControlSelection()
		{
			CreateMenu();
		}


		private string Pad(string inp, int l, string p)
		{
			while(inp.Length < l)
				inp = inp + p;
			
			return inp;
		}

		private void CreateMenu()
		{
			option = new List<MenuOption>();
			list = new List<MenuList>();
			
			// Before the state is attached there is no parent, so the lists stay empty;
			// ProcessInput rebuilds them on the first frame.
			if(parent != null)
			{
				int c = 1;
				int ref_c = 0;
				
				int k = 0;
				
				Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
				int fh = font.MeasureString("P")[1];
				// Rows that fit between the top margin of 58 and the bottom 50 pixels, each a
				// glyph height plus 10. For example a 720-pixel screen with 16-pixel glyphs gives
				// 612 / 26 = 23 rows.
				int max = (int) (OpenGL.Height-58-50) / (fh+10);
				
				int mx = 0;
				
				foreach(string s in parent.TeamList.Keys)
				{
					foreach(string t in parent.TeamList[s].Keys)
					{
						// The widest "pool: team" label sets the pad width so every row's text
						// lines up.
						if((s+": "+t).Length > mx)
							mx = (s+": "+t).Length;
					}
				}
				
				foreach(string s in parent.TeamList.Keys)
				{
					foreach(string t in parent.TeamList[s].Keys)
					{
						// Every team still advances ref_c, so row indices stay global while only
						// the window from start to start + max is built.
						if(ref_c >= start && ref_c < start + max)
						{
							int kwid = 300;
							
							list.Add(new MenuListImageList(OpenGL.Width/2 - kwid/2 , 58 + k*(fh+10), OpenGL.Width/2 + kwid/2 - 25, 58 + (k+1)*(fh+10) - 2,Pad(s+": "+t,mx," "),ref_c,"gui","gui",new string[]{ "humankeyboard", "manage", "cpu" },(int) parent.TeamList[s][t].Control,new string[]{ "Keyboard", "Management mode", "Computer" }));
							k++;
						}
						c++;
						ref_c++;
					}
				}
				int ow = 205;
				int px = OpenGL.Width/2 - ow/2;
							
				option.Add(new MenuOption(px,OpenGL.Height - 30, px+100, OpenGL.Height-1,"OK", (int) 255,false));
				px+=105;
				option.Add(new MenuOption(px,OpenGL.Height - 30, px+100, OpenGL.Height-1,"RETURN", (int) 2, false));
				
				
				option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, (int) 0, false,"gui","gui","up"));
				option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height-55, (int) 1, false,"gui","gui","down"));
			}
		}
		
		public override void ProcessInput(float ms)
		{
			if(option.Count == 0)
			{
				CreateMenu();
			}
			
			selected = -1;
			for(int i = 0; i < option.Count; i++)
			{
				if(option[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					selected = option[i].Index;
					break;
				}
			}
			
			lidx = -1;
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					lidx = i;
				}
			}
			
			// The wait for release stops one click from being handled again on the next frame or
			// by the next screen.
			if(SDL.MouseClicked && SDL.LeftButton && selected != -1)
			{
				while(SDL.LeftButton)
					SDL.Update();
					
				switch(selected)
				{
					case 2:
						this.ModalRenderFadeOut(120.0f);
						parent.RemoveState();
						// Return goes back to whichever screen came before this one, checked in
						// the same order the setup flow branches.
						if(parent.TournamentPools>1)
						{
							parent.AddState(new GameStateTournamentPoolSelection());
						}
						else if(parent.IsCustom)
						{
							parent.AddState(new GameStateTournamentTeamSelection(parent.TournamentTeams));
						}
						else if(!string.IsNullOrEmpty(parent.DomesticLeague))
						{
							parent.AddState(new GameStateDomesticSelectionMenu());
						}
						else if(parent.IsSeries)
						{
							parent.AddState(new GameStateSeriesSelectionMenu());
						}
						else
						{
							parent.AddState(new GameStateTournamentSelectionMenu());
						}
					return;
					case 0:
						if(start > 0)
						{
							start--;
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					case 1:
						Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
						int i = font.MeasureString("P")[1];
						int max = (int) (OpenGL.Height-58-50) / (i+10);
						// Scrolling down stops once the last visible row reaches the team count.
						if(start + max < parent.TournamentTeams)
						{
							start++;
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					case 255:
						
						
						foreach(string pool in parent.Teams.Keys)
						{
							foreach(string name in parent.Teams[pool].Keys)
							{
								// Only teams without a squad are touched, so squads chosen earlier
								// are kept. Without a domestic league the squad screen is run
								// inline in its own loop until it reports Done; with one, every
								// player on the roster becomes the squad.
								if(TeamManager.Instance.TeamList[name].Squad.Count == 0)
								{
									if(string.IsNullOrEmpty(parent.DomesticLeague))
									{
										GameStateSquadSelection gsss = new GameStateSquadSelection(false,name,pool);
										gsss.Parent = this.Parent;
										while(!gsss.Done)
										{
											gsss.ProcessInput(ms);
											gsss.ProcessVisual(ms,ms);
											OpenGL.Update();
											SDL.Update();
											Application.DoEvents();
										}
									}
									else
									{
										TeamManager.Instance.TeamList[name].Squad = new List<string>();
										foreach(string player in TeamManager.Instance.TeamList[name].Players)
										{
											TeamManager.Instance.TeamList[name].Squad.Add(player);
										}
									}
								}
							}
						}
						this.ModalRenderFadeOut(120.0f);
						parent.RemoveState();
						{
							// Fixtures are generated only when no domestic league is set; a
							// domestic league keeps its own schedule.
							if(parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
							{
								parent.GenerateFixtures(parent.SeriesGames);
							}
							parent.AddState(new GameStateTournamentView());
						}
					return;
				}
			}
			
			// Escape does not go back a screen: it accepts the current controls and opens the
			// tournament view, but skips the squad filling that OK performs.
			if(SDL.Key(Sdl.SDLK_ESCAPE))
			{
				parent.RemoveState();
				{
					if(parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
					{
						parent.GenerateFixtures(parent.SeriesGames);
					}
					parent.AddState(new GameStateTournamentView());
				}
				return;
			}
			
			if(SDL.LeftButton && lidx != -1)
			{
				while(SDL.LeftButton)
					SDL.Update();
					
				// The row text is the padded "pool: team" label, so splitting on ':' gives the
				// pool key and the trailing-space-padded team name; Trim restores the dictionary
				// key. A team name containing ':' would be cut short here.
				string[] sp = list[lidx].Text.Split(':');
				string p = sp[0];
				string t = sp[1].Trim();
				
				// Control cycles through its first three values in the order the icons are listed:
				// Keyboard, then Management mode, then Computer, then back to Keyboard.
				parent.TeamList[p][t].Control = (TeamManager.Control) (((int) parent.TeamList[p][t].Control + 1) % 3);
				
				CreateMenu();
			}
		}
		
		public override void ProcessVisual(float ms, float ms2)
		{
			if(parent.State.Count > 0)
			if(parent.State.Peek().GetType() != typeof(GameStateTournamentControlSelection))
			{
				OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.Black,Colour.Black,Colour.Black,Colour.Black);
				return;
			}
		
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.White,Colour.White,Colour.White,Colour.White);
			
			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2 - 416, OpenGL.Height/2 - 322,833, 644);
			
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Game.black);
			
			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			
			Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour cs = new Colour(0.0f,0.69f,0.73f,0f);
			
			int w = font.MeasureString("SELECT CONTROLS")[0];
			DrawHeader("SELECT TEAM CONTROLS");
			
			OpenGL.DrawButton(20,50,OpenGL.Width-20, OpenGL.Height-50,c);
			for(int i = 0; i < option.Count; i++)
			{
				option[i].Draw(selected,ms);
			}
			for(int i = list.Count-1; i >= 0; i--)
			{
				list[i].Draw();
			}
			
			int size = font.MeasureString("P")[1];
			int max = (int) (OpenGL.Height-58-50) / (size+10);
			
			int cw = OpenGL.Width;
			int ch = OpenGL.Height;
			
			// These fractions give the visible window as a share of all teams; for example start
			// 10 of 40 gives 0.25.
			float ss = ((float) Math.Min(start,TeamManager.Instance.TeamList.Keys.Count)) / ((float) TeamManager.Instance.TeamList.Keys.Count);
			cw = OpenGL.Width;
			ch = OpenGL.Height;
			
			float ee = ((float) Math.Min(start+max,TeamManager.Instance.TeamList.Keys.Count)) / ((float) TeamManager.Instance.TeamList.Keys.Count);
			
			if(bar == null)
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height-85, 0, parent.TeamList.Keys.Count, 0, max);
				
			int x = bar.Update();
			if(x != -1)
			{
				start = x;
				CreateMenu();
			}
			bar.Draw();
			
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX, SDL.MouseY);
			
			// The fade-in runs once, on the first frame this screen is drawn.
			if(faded)
			{
				faded = false;
				this.ModalRenderFadeIn(120.0f);
			}
			
			
		}
	}
}
