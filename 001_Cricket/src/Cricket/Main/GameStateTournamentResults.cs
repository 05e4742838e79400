/*
 * Shows the parent's TournamentResult strings as a scrolling list with alternating row shading,
 * and exports them to a CSV file. The constructor only sets block; the first ProcessInput call
 * clears it, finds the first pool and builds the buttons. The list, the arrows and the track bar
 * are drawn only while the tournament is not done. The offset start is shared by the arrows, the
 * bar and the row loop. error stays -1 normally, becomes 0 after a successful export and 1 after a
 * failed one, and either overlay holds back input until a click or key press.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Tao.OpenGl;
using Tao.Sdl;

using Cricket.Main.GameObject;

using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	class GameStateTournamentResults : GameStateMenu
	{
		List<MenuOption> option = new List<MenuOption>();
		
		static Random r = new Random((int)DateTime.Now.Ticks);

		int pool;
		int start;

		protected static Colour select2 = new Colour(0.00f,0.69f,0.73f,0.5f);
		protected static Colour light2 = new Colour(0.3f,0.3f,0.4f,0.8f);
		protected static Colour dark2 = new Colour(0.1f,0.1f,0.15f,0.8f);
		
		protected static Colour light = new Colour(0.35f,0.35f,0.35f,0.75f);
		protected static Colour dark = new Colour(0.15f,0.15f,0.2f,0.75f);

		float timer = 0.0f;
			
		float[][][] point;
		List<StarParticleSystem> particle;
		MenuTrackBar bar;
		Colour black = new Colour(0.0f,0.0f,0.0f,0.25f);
		/// <summary>
		/// -1 means no overlay, 0 means export succeeded, 1 means export failed.
		/// </summary>
		int error = -1;
		
		public bool faded = true;

		public GameStateTournamentResults():base()
		{
			block = true;
			start = 0;
		}
		
		/// <summary>
		/// Number of rows between the list top, 50+17+h, and Height-50. For example, Height 600
		/// with h=20 gives (550-87)/30 = 15.
		/// </summary>
		public int Max
		{
			get
			{
				Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
				int[] d = f.MeasureString("P");
				int y = 50+17+d[1];
				int my = OpenGL.Height-50;
				int m = (int)((float)(my-y)/(float)(d[1]+10));
				return m;
			}
		}
		
		private void CreateMenu()
		{			
            option = new List<MenuOption>();
            // Once the tournament is done, no buttons are built, which leaves Backspace as the
            // only way out.
            if (!parent.IsTouramentDone)
            {
                string s = parent.GetPoolName(pool);
                // The scroll arrows, with indices 3 and 4, are added only when the current pool's
                // name is a TeamList key.
                if (parent.TeamList.ContainsKey(s))
                {
                    Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
                    int[] d = f.MeasureString("P");
                    int y = 90;
                    int my = OpenGL.Height - 50;
                    y -= 30;
                    int m = Max;
                    option.Add(new MenuOptionImage(OpenGL.Width - 2 * 25, y, OpenGL.Width - 25, y + 30, 3, false, "gui", "gui", "up"));
                    option.Add(new MenuOptionImage(OpenGL.Width - 2 * 25, my - 30, OpenGL.Width - 25, my, 4, false, "gui", "gui", "down"));
                }
				
				int sx = OpenGL.Width/2-100-2;
				// EXPORT is 15 and RETURN is 5; EXPORT's last flag is true when the game is not
				// registered.
				option.Add(new MenuOption(sx,OpenGL.Height-30,sx+100,OpenGL.Height-1,"EXPORT",15,!GameInstance.IsRegistered));
				sx+=105;
				option.Add(new MenuOption(sx,OpenGL.Height-30,sx+100,OpenGL.Height-1,"RETURN",5,false));
			}
		}

		public override void ProcessInput(float ms)
        {	
			if(block)
			{
				block = false;
				pool = parent.FindFirstPool();
				CreateMenu();
			}
			
			if(error != -1)
			{
				if(SDL.MouseClicked || SDL.KeyPressed)
				{
					error = -1;
				}
				return;
			}

            // The last matching option wins.
            ix = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    ix = option[i].Index;
                }
            }

            if (SDL.MouseClicked && SDL.LeftButton && ix != -1)
            {
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }
                switch (ix)
                {
                    case 3:
                        // start is clamped at 0, and the bar is re-synced even when start did not
                        // change.
                        if (start > 0)
                        {
                            start--;
                        }
                        bar.SetValue(start);
                        CreateMenu();
                        return;

                    case 4:
                        Font f1 = FontManager.Instance.GetFont(@".\textures\font_default.png");
                        int[] d2 = f1.MeasureString("P");
                        string s = parent.GetPoolName(pool);
                        int my = OpenGL.Height;
                        int m = Max;
                        // start stops at Count - Max. For example, 20 results with Max 15 stop at
                        // start 5.
                        if (start < (parent.TournamentResult.Count - Max))
                        {
                            start++;
                        }
                        bar.SetValue(start);
                        CreateMenu();
                        return;
                    // Pops this state and sets faded on the state now on top, treated as
                    // GameStateTournamentView, so that state fades in.
                    case 5:
						ModalRenderFadeOut(120f);
                        parent.RemoveState();
                        (parent.State.Peek() as GameStateTournamentView).faded = true;
                        return;
					case 15:
						// Success or failure is shown through the error overlay.
						try
						{
							Export();
							error = 0;
						}
						catch (Exception ex)
						{
							error = 1;
							GameInstance.NOPLn(ex.Message);
						}
						break;
                }
            }

			if(SDL.Key(Sdl.SDLK_BACKSPACE))
			{
				ModalRenderFadeOut(120f);
				parent.RemoveState();
			}
		}

		public void Export() 
		{
			// Writes to reports\tournament_results-<short date with '/' replaced by '-'>.csv under
			// APPFOLDER. A second export on the same date overwrites the file.
			StreamWriter sw = new StreamWriter(Game.APPFOLDER + "\\reports\\tournament_results-" + DateTime.Now.ToShortDateString().Replace("/","-") + ".csv");
			sw.WriteLine("Team1,Team2,Result");
			for (int i = 0; i < parent.TournamentResult.Count; i++)
			{
				// Each result must look like "A vs B:Result". The text before the first colon is
				// split at " vs " (4 characters). Only the part between the first and second colon
				// becomes Result. A line without " vs " makes Substring throw, which the caller
				// turns into error 1.
				var res = parent.TournamentResult[i].Split(':')[0];
				var s1 = res.Substring(0,res.IndexOf(" vs "));
				var s2 = res.Substring(res.IndexOf(" vs ") + 4);
				var result = parent.TournamentResult[i].Split(':')[1];
				sw.WriteLine(s1 + "," + s2 + "," + result);
			}
			sw.Close();
		}

		public override void ProcessVisual(float ms,float ms2)
        {
			// While another state is on top of the stack, this state only fills the screen with
			// black.
			if(parent.State.Count>0 && parent.State.Peek().GetType()!=typeof(GameStateTournamentResults))
			{
				OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.Black,Colour.Black,Colour.Black,Colour.Black);
				return;
			}
		
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.White,Colour.White,Colour.White,Colour.White);
			
			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2-833/2,OpenGL.Height/2-644/2,833,644);
			
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Game.black);
	
			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			Colour c1 = new Colour(0.05f,0.31f,0.38f,0.6f);
			Colour c2 = new Colour(0.00f,0.69f,0.73f,0.0f);
			int[] d = f.MeasureString("TOURNAMENT");
			DrawHeader("RESULTS");
			
			OpenGL.DrawButton(10,50,OpenGL.Width-10,OpenGL.Height-40,c1);
			Gl.glColor3f(1.0f,1.0f,1.0f);
			
			int y = 100;
			y -= 30;
			
			if(!parent.IsTouramentDone)
			{
				int yt = y+5;
				int mx = OpenGL.Height-50-30+15;
				int[] d2 = f.MeasureString("P");
				mx = OpenGL.Height-50-40;
				yt = 125;
				yt -= 30;
				
				{
					int m = Max;
					
					int tc = parent.TournamentResult.Count;
					if(tc == 0)
					{
						tc = 1;
					}
				
					float t1 = (float)Math.Min(start,tc)/(float)tc;
					float w = (1.0f-t1)*OpenGL.Width;
					float h = (1.0f-t1)*OpenGL.Height;
								
					float t2 = (float)Math.Min(start+m,tc)/(float)tc;
					float x2 = (1.0f-t2)*OpenGL.Width;
					float y2 = (1.0f-t2)*OpenGL.Height;
					
					// Created once at first draw, with range 0 to Count and page size m.
					if(bar == null)
					{
						bar = new MenuTrackBar(OpenGL.Width-50,yt,OpenGL.Width-25,mx+5,0,parent.TournamentResult.Count,0,m);
					}

					int k = bar.Update();
					if(k!=-1)
					{
						start = k;
						CreateMenu();
					}

					bar.Draw();

					yt += d[1];
					yt -= 30;
					mx += 30;
				
					// Resets yt to the list top used by Max; d is the height measured on
					// "TOURNAMENT".
					yt = 50+17+d[1];
					mx = OpenGL.Height-50;
					Gl.glColor3f(1.0f,1.0f,1.0f);
					int xw = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Width;
					int yw = (int)SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations["ball"].Frames[0].Height;
					int c = 0;
    	    	    // Draws indices start to start+m inclusive, skipping any past the end. c
    	    	    // counts the rows drawn, choosing DrawButton4 for even rows and DrawButton3
    	    	    // for odd ones.
    	    	    for(int i=start;i<=start+m;i++)
					{
						if(i<parent.TournamentResult.Count)
						{					 
							string n = parent.TournamentResult[i];
							yt-=2;
							{ yt+=2;
							if(c%2==0)
							{
								// Row c spans yt+(c-1)*(h+10)+2 to yt+c*(h+10), and its text sits
								// 2 pixels above that bottom edge; the paired -2/+2 changes to yt
								// cancel out.
								DrawButton4(20,yt+(c-1)*(d2[1]+10)+2,OpenGL.Width-60,yt+(c)*(d2[1]+10));
							}
							else
							{
								DrawButton3(20,yt+(c-1)*(d2[1]+10)+2,OpenGL.Width-60,yt+(c)*(d2[1]+10));
							}
							yt-=2;
							DrawOutline(30,yt+c*(d2[1]+10)-2,n,Colour.White,f);
							yt+=2;
							}
							c++;
						}
					}
				}
			}
					
			// The empty-list notice is drawn whether or not the tournament is done.
			if(parent.TournamentResult.Count == 0)
			{
				String msg = "There are no results to show.";
				d = f.MeasureString(msg);
						
				OpenGL.DrawButton(75,OpenGL.Height/2-25,OpenGL.Width-75,OpenGL.Height/2+25,c1);
			
				Gl.glColor3f(1.0f,1.0f,1.0f);
				GameState.DrawOutline(OpenGL.Width/2-d[0]/2,OpenGL.Height/2+d[1]/2,msg,Colour.White,f);
			}


			for(int i=0;i<option.Count;i++)
			{
				option[i].Draw(ix,ms);
			}
	
			if(error == 0)
			{
				OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,black);
			
				String msg = "Tournament results successfully exported!";
				d = f.MeasureString(msg);

				OpenGL.DrawButton(50,OpenGL.Height/2-25,OpenGL.Width-50,OpenGL.Height/2+25,c1);
			
				Gl.glColor3f(1.0f,1.0f,1.0f);
				f.DrawString(OpenGL.Width/2-d[0]/2,OpenGL.Height/2+d[1]/2,msg,0);	
			}
			else if(error == 1)
			{
				OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,black);
			
				String msg = "Error exporting tournament results.";
				d = f.MeasureString(msg);
						
				OpenGL.DrawButton(50,OpenGL.Height/2-25,OpenGL.Width-50,OpenGL.Height/2+25,c1);
			
				Gl.glColor3f(1.0f,1.0f,1.0f);
				f.DrawString(OpenGL.Width/2-d[0]/2,OpenGL.Height/2+d[1]/2,msg,0);	
			}

			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX,SDL.MouseY);

			// Fades in once after this state is shown, or after something sets faded again.
			if(faded)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}

		}
	}
}
