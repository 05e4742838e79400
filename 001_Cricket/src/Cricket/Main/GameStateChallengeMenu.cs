/*
 * Lists challenge scenario files from a challenges folder as a scrollable, selectable menu and
 * loads the chosen one. The first call to CreateMenu reads the first three lines of each .inn file
 * as prerequisite, name and description. An entry is unlocked when it has no prerequisite, or when
 * a challenge_history row's second column equals that prerequisite. Every call then rebuilds the
 * buttons and the visible rows from the start offset, and ProcessInput calls it again after each
 * selection or scroll change. A nonzero error draws a message overlay and holds back other input
 * until the next click or key press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Tao.OpenGl;
using Tao.Sdl;

using Cricket.Main.GameObject;

using GameEngine.Database;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{ 
	public class GameStateChallengeMenu : GameStateMenu
	{	
		/// <summary>
		/// Half-transparent black that dims the screen behind the error message.
		/// </summary>
		Colour black = new Colour(0.0f,0.0f,0.0f,0.5f);
		/// <summary>
		/// While true, the next ProcessVisual call starts a fade-in and clears the flag, so the
		/// fade runs once each time it is set.
		/// </summary>
		public bool faded = true;

		/// <summary>
		/// The three dictionaries share the same keys: the name line of each .inn file. A second
		/// file with the same name line makes Add throw.
		/// </summary>
		Dictionary<string,string> files;
		Dictionary<string, bool> unlocked;
		Dictionary<string, string> description;

		List<MenuOption> option;
		List<MenuList> list;
		
		/// <summary>
		/// Index, in files.Keys order, of the first row shown; the arrows and the track bar both
		/// change it.
		/// </summary>
		int start;
		
		/// <summary>
		/// Index into list of the unlocked row under the cursor, or -1.
		/// </summary>
		int lidx;
		/// <summary>
		/// 0 means no error; 1 is set when loading the selected scenario throws.
		/// </summary>
		int error;
		
		/// <summary>
		/// Name of the chosen challenge, or empty when none is chosen; it must be set before
		/// CreateMenu runs because CreateMenu reads it.
		/// </summary>
		string selected;
		
		/// <summary>
		/// Created on the first ProcessVisual call, once files is filled and the page size is
		/// known.
		/// </summary>
		MenuTrackBar bar;
		
		public void CreateMenu()
		{			
			option = new List<MenuOption>();
			
			// The up and down arrows sit at the right edge and carry indices 0 and 1; PLAY is 2
			// and RETURN is 3. These are the values the switch in ProcessInput matches.
			option.Add(new MenuOptionImage(OpenGL.Width-40-12,60,OpenGL.Width-40+12,85,0,false,"gui","gui","up"));
			option.Add(new MenuOptionImage(OpenGL.Width-40-12,OpenGL.Height-80,OpenGL.Width-40+12,OpenGL.Height-55,1,false,"gui","gui","down"));
			
			// Two 100-pixel buttons with a 5-pixel gap span Width/2-102 to Width/2+103, which
			// centres the pair. PLAY gets true as its last flag while nothing is selected.
			int ix = (int)OpenGL.Width/2-102;
			option.Add(new MenuOption(ix,OpenGL.Height-30,ix+100,OpenGL.Height-1,"PLAY",2,selected.Length==0));
			ix += 105;
			option.Add(new MenuOption(ix,OpenGL.Height-30,ix+100,OpenGL.Height-1,"RETURN",3,false));
			
			// The folder is scanned only once; later rebuilds reuse the three dictionaries.
			if(files==null)
			{
				DirectoryInfo di = new DirectoryInfo(@".\challenges");
				FileInfo[] fi = di.GetFiles();
				
				files = new Dictionary<string,string>();
				unlocked = new Dictionary<string, bool>();
				description = new Dictionary<string, string>();

				for(int i=0;i<fi.Length;i++)
				{
                    // Only an exact ".inn" extension passes; every other file in the folder is
                    // ignored.
                    if (fi[i].Extension.CompareTo(".inn") == 0)
                    {
                        var s = fi[i].FullName;
                        StreamReader sr= new StreamReader(s);
                        string prereq1 = sr.ReadLine();
                        string name = sr.ReadLine();
                        string desc = sr.ReadLine();
                        sr.Close();

                        // An empty first line means the challenge has no prerequisite.
                        if (prereq1.Length > 0)
                        {
                            var done = false;
                            var l = DatabaseManager.Instance.ExecuteQuery("main", "select * from challenge_history");

                            if (l != null && l.Count > 0)
                            {
                                for (var k = 0; k < l.Count; k++)
                                {
                                    // Empty rows are skipped; a match on column index 1 unlocks
                                    // the entry.
                                    if (l[k].Count > 0 && l[k][1].ToString().CompareTo(prereq1) == 0)
                                    {
                                        done = true;
                                        break;
                                    }
                                }
                            }
                            unlocked.Add(name, done);
                        }
                        else
                        {
                            unlocked.Add(name, true);
                        }
                        description.Add(name, desc);   
                        files.Add(name,s);
                    }
				}
			}
			
			list = new List<MenuList>();
			
			int x = 0; int y = 0;
			
			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			int[] d = f.MeasureString("P");
			// m is how many rows fit in the panel. For example, Height 600 with a glyph height of
			// 20 gives (600-108)/30 = 16.
			int m = (int)(OpenGL.Height-58-50)/(d[1]+10);

			foreach(string s in files.Keys)
			{
				// x counts every key, while y counts only the rows shown. With start 3 and m 16,
				// entries 3 to 18 are drawn in slots 0 to 15.
				if(x >= start && x < start+m)
				{
					int[] d2 = f.MeasureString(s);
					MenuList ls = null;
					if (unlocked[s])
					{
						// Each row is h+10 pixels tall, starting at y=58, with a 2-pixel gap below
						// it. Locked entries differ only in passing "locked" as the extra image
						// argument.
						ls = new MenuListImageTooltip(35,58+y*(d[1]+10),OpenGL.Width-60,58+(y+1)*(d[1]+10)-2,s,y,"gui","gui","",description[s]);
					}
					else
					{
						ls = new MenuListImageTooltip(35, 58 + y * (d[1] + 10), OpenGL.Width - 60, 58 + (y + 1) * (d[1] + 10) - 2, s, y, "gui", "gui", "locked", description[s]);
					}
					ls.Center = false;
                    // A locked row is never marked, even if its name equals selected.
                    if (selected.CompareTo(s) == 0 && unlocked[s])
					{
						ls.Selected = true;
					}
					
					list.Add(ls);
					
					y++;
				}	
				x++;
			}
		}

		public GameStateChallengeMenu():base()
		{
			selected = "";
			CreateMenu();
		}

		public override void ProcessInput(float ms)
        {
			if(error!=0)
			{
				if(SDL.LeftButton || SDL.KeyPressed) 
				{
					error = 0;
				}
				return;
			}
			else if(error == 0)
			{
				// The first option under the cursor wins.
				ix = -1;
				for(int i=0;i<option.Count;i++)
				{
					if(option[i].MouseOver(SDL.MouseX,SDL.MouseY))
					{
						ix = option[i].Index;
						break;
					}
				}
	
				lidx = -1;
				for(int i=0;i<list.Count;i++)
				{
                    // Locked rows are never hit, so they cannot be selected.
                    if (list[i].MouseOver(SDL.MouseX, SDL.MouseY) && unlocked[list[i].Text])
					{
						lidx = i;
						break;
					}
				}
			}
			// Row clicks are tested before button clicks. The busy-wait polls SDL until the button
			// is released, so one press is handled once.
			if(SDL.LeftButton && lidx!=-1 && error == 0)
			{
				while(SDL.LeftButton)
				{
					SDL.Update();
				}
				string s = list[lidx].Text;
				
				// Clicking the selected row clears the choice; clicking another row replaces it.
				// The rebuild then marks only the row that matches selected.
				list[lidx].Selected = !list[lidx].Selected;
				
				if(list[lidx].Selected)
				{
					selected = s;
				}
				else
				{
					selected = "";
				}
				
				CreateMenu();
			}
			else if(SDL.MouseClicked && SDL.LeftButton && ix != -1 && error == 0)
			{
				while (SDL.LeftButton)
				{
					SDL.Update();
				}

				switch(ix)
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
                    Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
                    int[] d = f.MeasureString("P");
                    // Scrolling down stops once the last page is reached. For example, with 20
                    // files and m 16, start stops at 4.
                    int m = (int)(OpenGL.Height - 58 - 50) / (d[1] + 10);
					if(start + m < files.Count)
					{
						start++;
						bar.SetValue(start);
						CreateMenu();
					}
				break;
				case 2:
						// Any exception from LoadScenario sets error 1 and logs details only when
						// VERBOSE is on; the fade-out runs only when the load succeeded.
						OptionsManager.Instance.Simulate = false;
						try
						{
							GameInstance.LoadScenario(files[selected],parent, true);
						}
						catch (Exception ex)
						{
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(ex.Message);
							}

							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(ex.StackTrace);
							}

							error = 1;
						}
						finally
						{
							if (error == 0)
							{
								ModalRenderFadeOut(120f);
							}
						}
				return;
				case 3:
					// Replaces this state with the mode menu after fading out.
					ModalRenderFadeOut(120f);
					parent.RemoveState();
					parent.AddState(new GameStateModeMenu(),false);
				return;
				}
			}
			else if(SDL.LeftButton && error!=0)
			{
				while(SDL.LeftButton)
				{
					SDL.Update();
				}

				error = 0;
			}
			
			// Backspace does the same as RETURN but without the fade.
			if(SDL.Key(Sdl.SDLK_BACKSPACE))
			{
				parent.RemoveState();
				parent.AddState(new GameStateModeMenu(),false);
			}
		}

		public override void ProcessVisual(float ms,float ms2)
        {	
			// While another state is on top of the parent's stack, this frame only advances the
			// loader and draws no menu.
			if(parent.State.Count > 0 && parent.State.Peek().GetType()!=typeof(GameStateChallengeMenu))
			{
                Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.White,Colour.White,Colour.White,Colour.White);
			
			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2-833/2,OpenGL.Height/2-644/2,833,644);
			
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Game.black);
	
			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			Colour c1 = new Colour(0.05f,0.31f,0.38f,0.6f);
			Colour c2 = new Colour(0.00f,0.69f,0.73f,0.0f);
			int[] d = f.MeasureString("CHALLENGES");
			DrawHeader("CHALLENGES");
			
			OpenGL.DrawButton(20,50,OpenGL.Width-20,OpenGL.Height-50,c1);
			
			for(int i=0;i<option.Count;i++)
			{
				option[i].Draw(ix,ms);
			}
			
			// The hovered row is drawn last so that it sits above its neighbours.
			int hidx = -1;
			for(int i=0;i<list.Count;i++)
			{
				if(list[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					hidx = i;
				}
				else
				{
					list[i].Draw();
				}
			}
			
			if(hidx != -1)
			{
				list[hidx].Draw();
			}

			int[] m2 = f.MeasureString("P");
			int m1 = (int)(OpenGL.Height-58-50)/(m2[1]+10);
				
			float t1 = (float)Math.Min(start,files.Keys.Count)/(float)files.Keys.Count;
			float w = (1.0f-t1)*OpenGL.Width;
			float h = (1.0f-t1)*OpenGL.Height;
						
			float t2 = (float)Math.Min(start+m1,files.Keys.Count)/(float)files.Keys.Count;
			float x2 = (1.0f-t2)*OpenGL.Width;
			float y2 = (1.0f-t2)*OpenGL.Height;

			// The bar's range is 0 to files.Count with page size m1. Update returns -1 when
			// nothing changed, otherwise the new start.
			if(bar == null)
			{
				bar = new MenuTrackBar(OpenGL.Width-40-12,90,OpenGL.Width-40+12,OpenGL.Height-85,0,files.Keys.Count,0,m1);
			}

			int k = bar.Update();
			if(k!=-1)
			{
				start = k;
				CreateMenu();
			}

			bar.Draw();

			if(error !=0 )
			{
				switch(error)
				{
				case 1:
						OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,black);
			
						String msg = "The selected challenge is incompatible with this version of Cricket Heroes.";
						d = f.MeasureString(msg);
						
						OpenGL.DrawButton(50,OpenGL.Height/2-25,OpenGL.Width-50,OpenGL.Height/2+25,c1);
			
						Gl.glColor3f(1.0f,1.0f,1.0f);
						f.DrawString(OpenGL.Width/2-d[0]/2,OpenGL.Height/2+d[1]/2,msg,0);	
				break;
				}
			}

			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX,SDL.MouseY);

			if(faded)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}
		}
	}
}
