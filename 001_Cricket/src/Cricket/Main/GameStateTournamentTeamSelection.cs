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
	/// Screen for picking the competing teams, by category or at random, before they are split into
	/// pools.
	/// </summary>
	class GameStateTournamentTeamSelection:GameStateMenu
	{
		List<MenuOption> option;
		List<MenuList> list;
		int start = 0;
		int lidx = 0;
		List<string> selected;
		int teams;
		MenuTrackBar bar = null;
		
		public bool faded = true;
		
		Team.TeamType type = Team.TeamType.International;
		
		public void CreateMenu()
		{
			option = new List<MenuOption>();
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, (int) 0, false,"gui","gui","up"));
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height-55, (int) 1, false,"gui","gui","down"));
			int h = OpenGL.Width/2 - 207;
			option.Add(new MenuOption(h,OpenGL.Height - 30, h+100, OpenGL.Height-1,((type == Team.TeamType.International) ? "COUNTRY" : ((type == Team.TeamType.Domestic) ? "DOMESTIC" : "IPL")), 5, false));
			h+=105;
			option.Add(new MenuOption(h,OpenGL.Height - 30, h+100, OpenGL.Height-1,"RANDOM", 10, false));
			h+=105;
			// Start stays disabled until exactly the required number of teams is selected.
			option.Add(new MenuOption(h,OpenGL.Height - 30, h+100, OpenGL.Height-1,"START", 2, (selected.Count != teams)));
			h+=105;
			option.Add(new MenuOption(h,OpenGL.Height - 30, h+100, OpenGL.Height-1,"RETURN", 3, false));
			
			list = new List<MenuList>();
			
			Dictionary<string,Team> teamlist = TeamManager.Instance.UnlockedTeamList;
			int ref_i = 0;
			int vis_i = 0;
			
			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			int j = font.MeasureString("P")[1];
			
			int per = this.Max;
			int typeCount = 0;
			foreach(string tkey in TeamManager.Instance.TeamList.Keys)
			{
				if(TeamManager.Instance.TeamList[tkey].Type == type)
				{
					typeCount++;
				}
			}
			GameInstance.NOPLn("START: " + start + " MAX: "+per + " KEYS: "+typeCount);
			// Rows come from unlocked teams, but ref_i counts only teams of the current type, so
			// the scroll offset skips past earlier teams of that type only.
			foreach(string key in teamlist.Keys)
			{
				if(ref_i >= start && vis_i < per)
				{
					MenuList ml = new MenuList(35,58 + vis_i*(j+10), OpenGL.Width - 60, 58 + (vis_i+1)*(j+10) - 2 ,key,vis_i);
					if(selected.Contains(key))
					{
						ml.Selected = true;
					}
					if(TeamManager.Instance.TeamList[key].Type == type)
					{
						list.Add(ml);
						GameInstance.NOPLn("ADDED: " + key);
						vis_i++;
					}
				}
				if(TeamManager.Instance.TeamList[key].Type == type)
				{
					ref_i++;
				}
			}
		}
		
		public GameStateTournamentTeamSelection(int t)
		{
			teams = t;
			selected = new List<string>();
			CreateMenu();
		}
	
		public override void ProcessInput(float ms)
		{
			base.selected = -1;
			for(int i = 0; i < option.Count; i++)
			{
				if(option[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					base.selected = option[i].Index;
					break;
				}
			}
			
			lidx = -1;
			for(int i = 0; i < list.Count; i++)
			{
				if(list[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					lidx = i;
					break;
				}
			}
			
			if(SDL.LeftButton && lidx != -1)
			{
				while(SDL.LeftButton)
					SDL.Update();
					
				string name = list[lidx].Text;
				list[lidx].Selected = !list[lidx].Selected;
				if(list[lidx].Selected)
				{
					if(!selected.Contains(name))
						selected.Add(name);
				}
				else
				{
					if(selected.Contains(name))
						selected.Remove(name);
				}
				// Selecting beyond the required count drops the oldest picks first, so the list
				// never holds more than teams entries.
				while(selected.Count > this.teams)
					selected.RemoveAt(0);
				
				CreateMenu();
			}
			else if(SDL.LeftButton && base.selected != -1)
			{
				while(SDL.LeftButton)
					SDL.Update();
					
				switch(base.selected)
				{
					case 0:
						if(start > 0)
						{
							start--;
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					case 1:
						int max = Max;
						
						int typeCount = 0;
						foreach(string tkey in TeamManager.Instance.TeamList.Keys)
						{
							if(TeamManager.Instance.TeamList[tkey].Type == type)
							{
								typeCount++;
							}
						}
						if(start + max < typeCount)
						{
							start++;
							bar.SetValue(start);
							CreateMenu();
						}
					break;
					case 2:
						this.ModalRenderFadeOut(120.0f);
						// Teams are dealt in selection order into pools A, B, C and so on, per
						// teams each; with 8 teams and 2 pools, the first four go to A and the
						// next four to B. Any remainder from uneven division is left out. Every
						// team starts under computer control and with its squad cleared so it is
						// picked again later.
						int per = teams/parent.TournamentPools;
						int teamIndex = 0;
						
						parent.ClearTeam();
						
						for(int p = 0; p < parent.TournamentPools; p++)
						{
							// Pool names are consecutive letters starting at 'A'.
							string ppool = ""+(char) ('A'+p);
							for(int i2 = 0; i2 < per; i2++)
							{
								parent.AddTeam(ppool,selected[teamIndex],TeamManager.Control.CPU);
								TeamManager.Instance.TeamList[selected[teamIndex]].Squad.Clear();
								teamIndex++;
							}
						}
						if(parent.TournamentPools > 1)
						{
							parent.RemoveState();
							parent.AddState(new GameStateTournamentPoolSelection());
						}
						else
						{
							parent.RemoveState();
							{
								parent.GenerateFixtures(parent.SeriesGames);
								parent.AddState(new GameStateTournamentControlSelection());
							}
						}
					return;
					case 10:
						List<string> candidates = new List<string>();
						Dictionary<string,Team> teamlist = TeamManager.Instance.UnlockedTeamList;
						foreach(string key in teamlist.Keys)
						{
							if(!selected.Contains(key))
							{
								if(TeamManager.Instance.TeamList[key].Type == type)
								{
									candidates.Add(key);
								}
							}
						}
						
						// Seeding from the clock ticks gives a different draw each time the button
						// is pressed.
						Random rd = new Random((int) DateTime.Now.Ticks);
						while(selected.Count != teams && candidates.Count > 0)
						{
							// Picks are drawn without replacement from unselected teams of the
							// current type until the count is met or none are left, so fewer than
							// teams may end up selected.
							selected.Add(candidates[(rd.Next() % candidates.Count)]);
							candidates.Remove(selected[selected.Count-1]);
						}
						CreateMenu();
					return;
					case 3:
						this.ModalRenderFadeOut(120.0f);
						parent.RemoveState();
						parent.AddState(new GameStateTournamentMenu());
					return;
					case 5:
						// The category button cycles through the three team types; scroll position
						// resets and the track bar is rebuilt for the new count.
						type = (Team.TeamType) ((((int) type)+1)%3);
						start = 0;
						bar = null;
						
						CreateMenu();
					return;
				}
				
				// Escape is only checked while the button is held over an option that matches none
				// of the cases above.
				if(SDL.Key(Sdl.SDLK_ESCAPE))
				{
					this.ModalRenderFadeOut(120.0f);
					parent.RemoveState();
					parent.AddState(new GameStateTournamentMenu());
				}
			}
		}
		
		public int Max
		{
			get
			{
				Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
				int j = font.MeasureString("P")[1];
				// One row fewer than the other screen's formula, because a glyph height is taken
				// off before dividing. With a 720-pixel screen and 16-pixel glyphs, (612 - 16) /
				// 26 = 22 rows.
				return ((int) ((OpenGL.Height-58-50 - j)/ ((j+10))));
			}
		}
		
		public override void ProcessVisual(float ms, float ms2)
		{
			if(parent.State.Count > 0)
			if(parent.State.Peek().GetType() != typeof(GameStateTournamentTeamSelection))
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
			
			int w = font.MeasureString("SELECT TEAMS")[0];
			DrawHeader("SELECT TEAMS");
			
			OpenGL.DrawButton(20,50,OpenGL.Width-20, OpenGL.Height-50,c);
			for(int i = 0; i < option.Count; i++)
			{
				option[i].Draw(base.selected,ms);
			}
			for(int i = 0; i < list.Count; i++)
			{
				list[i].Draw();
			}
			
			font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			int j = font.MeasureString("P")[1];

			int max = this.Max;
			
			float ss = ((float) Math.Min(start,TeamManager.Instance.TeamList.Keys.Count)) / ((float) TeamManager.Instance.TeamList.Keys.Count);
			int cw = OpenGL.Width;
			int ch = OpenGL.Height;
			
			float ee = ((float) Math.Min(start+max,TeamManager.Instance.TeamList.Keys.Count)) / ((float) TeamManager.Instance.TeamList.Keys.Count);
			
			// The bar range is the count of teams of the current type; switching category clears
			// bar so it is rebuilt here.
			if(bar == null)
			{
				int typeCount = 0;
				foreach(string tkey in TeamManager.Instance.TeamList.Keys)
				{
					if(TeamManager.Instance.TeamList[tkey].Type == type)
					{
						typeCount++;
					}
				}
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height-85, 0, typeCount, 0, max);
			}
				
			int x = bar.Update();
			if(x != -1)
			{
				start = x;
				CreateMenu();
			}
			bar.Draw();
			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX, SDL.MouseY);
			
			if(faded)
			{
				faded = false;
				this.ModalRenderFadeIn(120.0f);
			}
			
			
		}
	}
}
