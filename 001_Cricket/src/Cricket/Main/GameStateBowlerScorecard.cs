/*
 * Draws a full-screen bowling scorecard for one innings held by parent, with prev/next image
 * buttons to step between innings. ProcessInput, on its first call (ao set), points iIdx at the
 * last non-null innings and builds the buttons through CreateMenu. ProcessVisual then draws
 * whichever InningStatistics entry iIdx selects, so iIdx must be set before the first draw. Show
 * runs the screen as a blocking modal loop, while as a pushed state ProcessInput picks the next
 * state on close. Extract reuses ProcessVisual to render every innings, reads the frame back and
 * packs JPEGs into a zip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Cricket.Main.GameObject;
using GameEngine.Resources.Sound;
using Resources.Sprites;
using Ionic.Zip;
using Resources.Fonts;
using Font = Resources.Fonts.Font;
using Resources.Sprites;
using Tao.OpenGl;
using Tao.Sdl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main {
	public class GameStateBowlerScorecard : GameStateMenu {
		private long timer=Sdl.SDL_GetTicks();
		/// <summary>
		/// When true, and no end-of-match state is on the stack, closing replaces this state with
		/// GameStateChooseBowler.
		/// </summary>
		private bool choose;
		protected static Colour select=new Colour(0f,0.69f,0.73f,0.5f);
		protected static Colour light2=new Colour(0.3f,0.3f,0.4f,0.8f);
		protected static Colour dark2=new Colour(0.1f,0.1f,0.15f,0.8f);
		protected static Colour light=new Colour(0.35f,0.35f,0.35f,0.75f);
		protected static Colour dark=new Colour(0.15f,0.15f,0.2f,0.75f);
		/// <summary>
		/// Set by Show; while true, ProcessVisual draws the card even when another state sits on
		/// top of the stack.
		/// </summary>
		public bool modal;
		/// <summary>
		/// Index into option of the button under the mouse, or -1 when none is hovered.
		/// </summary>
		private int idx=-1;
		/// <summary>
		/// Index into parent.InningStatistics of the innings being shown; stays -1 until
		/// ProcessInput or Extract sets it.
		/// </summary>
		private int iIdx=-1;
		private List<MenuOption> option=new List<MenuOption>();
		/// <summary>
		/// Lets ProcessVisual fade in only once, on its first interactive frame.
		/// </summary>
		public bool faded=true;
		public bool running=true;
		/// <summary>
		/// Set when the object is built, so Show's five-second timeout counts from construction
		/// rather than from the call to Show.
		/// </summary>
		public DateTime time=DateTime.Now;
		
		public GameStateBowlerScorecard(bool c) : base() {
			// Makes the first ProcessInput call pick the latest innings and build the buttons.
			ao=true;
			this.choose=c;
		}
		
		public void Show() {
			// Quick simulation skips the screen entirely.
			if (parent.QuickSim)
				return;
			modal=true;
			// Waits until any button or key still held from the previous screen is released;
			// otherwise the close check below would end the loop on its first frame.
			while (SDL.LeftButton||SDL.KeyPressed)
				SDL.Update();
                
			bool starter=true;
			while (running) {
				// ao is cleared by the first ProcessInput, so input runs only on the first frame
				// to set iIdx and the buttons; the modal loop does no innings navigation.
				if (ao)
					ProcessInput(2f);
				ProcessVisual(2f,2f);
             // The alarm plays once, on the first frame, and only when sound volume exceeds 0.01.
             if (starter) {
                        if(OptionsManager.Instance.SoundVolume >0.01 )
                        SoundManager.Instance.PlaySound(".\\sounds\\alarm.ogg",OptionsManager.Instance.SoundVolume,false);
                        starter=false;
                }
				SDL.Update();
				OpenGL.Update();

				// Any click or key, or five seconds since time, ends the loop.
				if ((SDL.LeftButton||SDL.KeyPressed)||(DateTime.Now - time).TotalSeconds >= 5)
					running=false;
			}
			ModalRenderFadeOut(120.0f);
		}
		
		private void CreateMenu() {
			// Finds the last usable innings. First it clamps to the array bounds, then it steps
			// back over null entries, never going below 0. Example: InningNumber 3, Length 4,
			// entry 3 null and entry 2 set gives end 2.
			int end=parent.InningNumber;
			for (; end >= parent.InningStatistics.Length; end--) ;
			for (; end > 0 && parent.InningStatistics[end]==null; end--) ;
			// In split mode with SplitCount above zero, navigation is capped at innings 1.
			if (parent.IsSplit&&parent.SplitCount > 0)
				end=1;
			option=new List<MenuOption>();

			// Option 0 is prev and option 1 is next, matching the switch in ProcessInput. The
			// boolean argument is true when iIdx is at the first innings for prev and at end for
			// next.
			option.Add(new MenuOptionImage(150+5,2,150+35,32,0,iIdx==0,"gui","gui","prev"));
			option.Add(new MenuOptionImage(OpenGL.Width - 190+5,2,OpenGL.Width - 190+35,32,1,iIdx==end,"gui","gui","next"));
		}

		public void Extract(DateTime now){
			try
			{
				// The zip name joins the batting and bowling team names with the local time text.
				// The '/' and ':' that date and time strings can contain are then swapped for '-'
				// and '.'.
				string filename = @"\reports\"+ TeamManager.Instance.BattingTeam+" vs "+TeamManager.Instance.BowlingTeam+" "+now.ToString() + ".zip";
                filename = filename.Replace('/', '-');
                filename = filename.Replace(':', '.');
                ZipFile z = new ZipFile(Game.APPFOLDER + filename);
                String fileat = "bowling";
                List<String> lStrFileToDel = new List<string>();
				// Every non-null innings up to InningNumber gets its own image. iIdx is left on
				// the last one drawn.
				for(int id=0;id<=parent.InningNumber;id++)
                {
                 if (id < parent.InningStatistics.Length && parent.InningStatistics[id] != null)
                    {
                        iIdx = id;
                        String IID = iIdx + "";
                        filename = fileat + "-" + IID;

                // ms of 10 keeps ProcessVisual from drawing the cursor or starting a fade, so
                // neither shows in the capture.
                ProcessVisual(10f, 1f);
                // Pack alignment 1 makes glReadPixels write tightly packed rows, so the RGBA
                // buffer is exactly Width*Height*4 bytes.
                Gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 1);
                byte[] pixels = new byte[OpenGL.Width*OpenGL.Height*4];
                Gl.glReadPixels(0,0,OpenGL.Width,OpenGL.Height,Gl.GL_RGBA,Gl.GL_UNSIGNED_BYTE,pixels);
                Bitmap nb = new Bitmap(OpenGL.Width, OpenGL.Height, PixelFormat.Format24bppRgb);
				try {
					BitmapData t = nb.LockBits(new Rectangle(0, 0, nb.Width, nb.Height), ImageLockMode.WriteOnly, nb.PixelFormat);
					unsafe {
						byte* pt = (byte*)(void*)t.Scan0;
						int i=0;
						// OpenGL returns rows bottom-up, so source row p is written to bitmap row
						// Height-1-p. Stride is used for the row start because bitmap rows can be
						// padded.
						for(int p=0;p<OpenGL.Height;p++) {
							for(int q=0;q<OpenGL.Width;q++) {
								// The Min with 255 never changes a byte value. Source byte 2
								// (blue) is written first because 24bpp bitmaps store pixels as
								// blue, green, red.
								byte nR =(byte)Math.Min(pixels[i+2]*1.0f,255);
								byte nG =(byte)Math.Min(pixels[i+1]*1.0f,255);
								byte nB =(byte)Math.Min(pixels[i]*1.0f,255);
								int sp = ((OpenGL.Height-1-p)*t.Stride) + (q*3);
								pt[sp]=nR;
								pt[sp+1]=nG;
								pt[sp+2]=nB;
								i+=4;
							}
						}
					}
					nb.UnlockBits(t);
					// The JPEG is written relative to the working directory, added to the zip, and
					// listed for deletion once the zip is saved.
					nb.Save(filename+".jpg");
					z.AddFile(filename+".jpg");
                    lStrFileToDel.Add(filename+".jpg");
				}
				finally {
					if (nb!=null)
						((IDisposable)nb).Dispose();
				}
                    }
                }
				// Temporary JPEGs are deleted only after z.Save has written them into the archive.
				z.Save();
                foreach (String sStrFilename in lStrFileToDel)
                {
                    File.Delete(sStrFilename);
                }

			}
            catch (Exception)
			{
			}
		}

		public override void ProcessInput(float ms) {
			int end=parent.InningNumber;
			for (; end >= parent.InningStatistics.Length; end--) ;
			for (; end > 0 && parent.InningStatistics[end]==null; end--) ;
			// end2 keeps the last non-null innings before the split cap, and the first call shows
			// that innings.
			int end2=end;
			if (parent.IsSplit&&parent.SplitCount > 0)
				end=1;
			if (ao) {
				iIdx=end2;
				CreateMenu();
				ao=false;
			}
			
			idx=-1;
			// The first option whose area contains the mouse wins.
			for (int j = 0; j < option.Count; j++) {
				if (option[j].MouseOver(SDL.MouseX, SDL.MouseY)) {
					idx=j;
					break;
				}
			}
			
			if (SDL.LeftButton && idx != -1) {
				// Waits for release so one click moves exactly one innings.
				while (SDL.LeftButton)
					SDL.Update();
				
				switch (idx) {
						case 0:
							// Prev and next keep iIdx within 0..end. CreateMenu is rerun so the
							// buttons' boundary flags match the new index.
							if (iIdx > 0) {
								iIdx--;
								CreateMenu();
							}
							break;
						case 1:
							if (iIdx < end) {
								iIdx++;
								CreateMenu();
							}
							break;
				}
			}
			// Closing is handled only while this state is on top of the stack, or when the stack
			// is empty.
			if (parent.State.Count > 0 && parent.State.Peek().GetType()!=typeof(GameStateBowlerScorecard))
				return;
			// Any key, or a click that misses both buttons, closes the scorecard.
			if ((SDL.KeyPressed || (SDL.MouseClicked&&idx==-1))) {
				while (SDL.KeyPressed || SDL.MouseDown)
					SDL.Update();
				ModalRenderFadeOut(120.0f);
                // Snapshot of the state stack, used to decide where control goes next.
                GameState[] state = parent.State.ToArray();
                bool endOfMatchOver = false;
                for (int i = 0; i < state.Length; i++)
                {
                    if (state[i].GetType() == typeof(GameStateEndOfMatch) || state[i].GetType() == typeof(GameStateMatchState))
                        endOfMatchOver = true;
                }
                // choose mode pops this state and pushes a fresh GameStateChooseBowler sharing the
                // same Parent.
                if (choose && !endOfMatchOver)
                {
                    parent.RemoveState();
                    GameState gs = new GameStateChooseBowler();
                    gs.Parent = Parent;
                    parent.State.Push(gs);
                }
                else if (parent.State.Count > 0)
                {
                    // Because this class derives from GameStateMenu, isMenu is true whenever this
                    // state is itself in the snapshot.
                    bool isMenu = false;
                    for (int i = 0; i < state.Length; i++)
                    {
                        if (state[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                            isMenu = true;
                    }
                    // With more than two states and a menu present, or at end of match, this state
                    // is popped. Otherwise it is swapped for GameStateChooseBowler.
                    if ((state.Length > 2 && isMenu != false) || endOfMatchOver)
                        parent.RemoveState();
                    else
                        SwitchState(true, new GameStateChooseBowler());
                }
                else
                    SwitchState(true, new GameStateChooseBowler());
			}
		}
		
		public override void ProcessVisual(float ms, float ms2) {
			// When shown as a pushed state but covered by another state, only the loader is drawn.
			if (!modal&&parent.State.Count > 0 && parent.State.Peek().GetType()!=typeof(GameStateBowlerScorecard)) {
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			// White fill, centred 833x644 logo, then a Game.black box over the whole screen form
			// the background.
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.White,Colour.White,Colour.White,Colour.White);
        Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width/2) - 416,(OpenGL.Height/2) - 322, 833, 644);
			OpenGL.DrawBox(0.0f,0.0f,OpenGL.Width,OpenGL.Height,Game.black);
		if (!modal && parent.State.Count > 0 && parent.State.Peek().GetType()!=typeof(GameStateBowlerScorecard)) {
				return;
			}
			Font font=FontManager.Instance.GetFont(".\\textures\\font_default.png");
			// The header shows the innings' Team2 name with its flag at the top right.
			Team btm=TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team2];

			Colour col=new Colour(0.05f,0.31f,0.38f,0.6f);
			OpenGL.DrawButton(190,0,OpenGL.Width-190,35,col);
			Gl.glColor3f(1f,1f,1f);
			DrawOutline(200,25,parent.InningStatistics[iIdx].Team2, Colour.White,font);
			SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags",btm.Animation,0,OpenGL.Width-195-37,5,37,24);
			OpenGL.DrawButton(5,40,OpenGL.Width-5,OpenGL.Height-5,col);
			
			// l1..l7 are the widest texts for overs, maidens, runs, wickets, economy, wides and
			// no-balls across all bowlers. Each is floored below at six or four widths of "0".
			int l1=0;
			int l2=0;
			int l3=0;
			int l4=0;
			int l5=0;
			int l6=0;
			int l7=0;
			for (int j = 0; j < parent.InningStatistics[iIdx].BowlingOrder.Count; j++) {
				string player = parent.InningStatistics[iIdx].BowlingOrder[j];

				int[] sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Over.Count);
				if (sz[0]>l1)
					l1=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Maidens);
				if (sz[0]>l2)
					l2=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Runs);
				if (sz[0]>l3)
					l3=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Wickets);
				if (sz[0]>l4)
					l4=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Economy.ToString("f2"));
				if (sz[0]>l5)
					l5=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].Wides);
				if (sz[0]>l6)
					l6=sz[0];
				sz=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[player].NoBalls);
				if (sz[0]>l7)
					l7=sz[0];
			}
			
			l1=Math.Max(l1,6*font.MeasureString("0")[0]);
			l2=Math.Max(l2,4*font.MeasureString("0")[0]);
			l3=Math.Max(l3,4*font.MeasureString("0")[0]);
			l4=Math.Max(l4,4*font.MeasureString("0")[0]);
			l5=Math.Max(l5,4*font.MeasureString("0")[0]);
			l6=Math.Max(l6,4*font.MeasureString("0")[0]);
			l7=Math.Max(l7,4*font.MeasureString("0")[0]);
			
			Gl.glTranslatef(0,5,0);
			
			int[] sh=font.MeasureString("B");
			int b=20;
			int yo=50;
			int y=60;
			int d=(OpenGL.Width-yo*2-150)/6;
				int me=10;
			OpenGL.DrawButton(me,y-2-30+sh[1]-4,OpenGL.Width-me,y-2-30+sh[1]*2,col);
			Gl.glColor3f(1f,1f,0f);
			// Headings are right-aligned leftward from Width-22, each offset by the running sum of
			// l1..l6 plus a 20-pixel gap b. The data rows use the same sums, so columns line up.
			// Example: l1=60 puts NB's right edge at Width-102.
			DrawOutline(OpenGL.Width-22-font.MeasureString("ECO")[0]   ,y-2,"ECO" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-font.MeasureString("NB")[0]   ,y-2,"NB" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-l2-b-font.MeasureString("WD")[0]   ,y-2,"WD" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-l2-b-l3-b-font.MeasureString("W")[0]   ,y-2,"W" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-l2-b-l3-b-l4-b-font.MeasureString("R")[0]   ,y-2,"R" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-l2-b-l3-b-l4-b-l5-b-font.MeasureString("M")[0],y-2,"M" ,Colour.Yellow,font);
			DrawOutline(OpenGL.Width-22-l1-b-l2-b-l3-b-l4-b-l5-b-l6-b-font.MeasureString("O")[0],y-2,"O" ,Colour.Yellow,font);
			Gl.glColor3f(1f,1f,1f);
			// Row height is the glyph height plus b, capped so 11 rows fit. Example: Height 768
			// gives (768-105)/11=60; a 16-pixel glyph gives lo=36.
			int lo=Math.Min(sh[1]+b, (OpenGL.Height-40-y-5) / (11));
			int j1=0;
			

			// Same last-innings search as CreateMenu. Here it chooses whose CurrentOver is treated
			// as in progress.
			int end=parent.InningNumber;
			for (; end >= parent.InningStatistics.Length; end--) ;
			for (; end > 0 && parent.InningStatistics[end]==null; end--) ;
			if (parent.IsSplit&&parent.SplitCount > 0)
				end=1;
			
			for (int j = 0; j < parent.InningStatistics[iIdx].BowlingOrder.Count; j++) {
				string o01=parent.InningStatistics[iIdx].BowlingOrder[j];
				string f01=o01;
				// Multi-word names become an initial plus the remaining words, e.g. "first middle
				// last" becomes "f middle last".
				string[] p01=f01.Split(' ');
				if (p01.Length > 1) {
					o01=p01[0][0]+"";
					for (int i = 1; i < p01.Length; i++) {
						o01+=" "+p01[i];
					}
				}
				// Only players with Skill above 0 are listed, and only if they have bowled an over
				// or the latest innings has a current over.
				if (PlayerDescriptionManager.Instance.GetDescription(f01).Skill>0) {
					if (parent.InningStatistics[iIdx].Bowler[f01].Over.Count>0 || parent.InningStatistics[end].CurrentOver!=null) {
						// Stripes alternate on j1, the count of rows actually drawn, so skipped
						// players do not break the pattern.
						if (j1 % 2 == 0) {
							DrawButton4(10,y+2+lo+ (j1-1)*lo,OpenGL.Width-10,y+lo+j1*lo);
						} else {
							DrawButton3(10,y+2+lo+ (j1-1)*lo,OpenGL.Width-10,y+lo+j1*lo);
						}
						Colour col2=Colour.White;
						y-=5;
						if (f01.CompareTo(PlayerDescriptionManager.Instance.ActiveBowler)==0) {
							col2=Colour.Yellow;
							DrawOutline(25  , y+lo+j1*lo-2,o01,col2        ,font);
							parent.InningStatistics[iIdx].Bowler[f01].Over.Add(parent.InningStatistics[end].CurrentOver);
						} else {
							DrawOutline(15  , y+lo+j1*lo-2,o01,col2        ,font);
						}
						parent.InningStatistics[iIdx].Bowler[f01].Recalculate();
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Economy.ToString("f2"));
						DrawOutline(OpenGL.Width-22-sh[0]   , y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].Economy.ToString("f2"),col2,font);
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].NoBalls);
						DrawOutline(OpenGL.Width-22-sh[0]-b-l1, y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].NoBalls,col2 ,font);
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Wides);
						DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2   , y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].Wides,col2       ,font);
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Wickets);
						DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2-b-l3, y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].Wickets,col2      ,font);
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Runs);
						DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2-b-l3-b-l4, y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].Runs,col2     ,font);
						sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Maidens);
						DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2-b-l3-b-l4-b-l5, y+lo+j1*lo-2, ""+parent.InningStatistics[iIdx].Bowler[f01].Maidens,col2,font);
						// The active bowler's overs column shows OverSummary instead of a
						// whole-over count.
						if (f01.CompareTo(PlayerDescriptionManager.Instance.ActiveBowler)==0) {
							sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].OverSummary);
							DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2-b-l3-b-l4-b-l5-b-l6, y+lo+j1*lo-2,parent.InningStatistics[iIdx].Bowler[f01].OverSummary ,col2,font);
							parent.InningStatistics[iIdx].Bowler[f01].Over.Remove(parent.InningStatistics[end].CurrentOver);
						} else {
							sh=font.MeasureString(""+parent.InningStatistics[iIdx].Bowler[f01].Over.Count);
							DrawOutline(OpenGL.Width-22-sh[0]-b-l1-b-l2-b-l3-b-l4-b-l5-b-l6, y+lo+j1*lo-2,""+parent.InningStatistics[iIdx].Bowler[f01].Over.Count ,col2,font);
						}
						y+=5;
						
						j1++;
					}
				}
			}

			Gl.glTranslatef(0,-5,0);
			
			int fbsh=15;
			int start=y+lo+j1*lo-2+lo;
			
			// The fall-of-wicket block is anchored to the screen bottom; the value computed just
			// above is replaced.
			start=OpenGL.Height-10-sh[1]-10-lo;
			DrawButton6(10, start+2-lo, OpenGL.Width-10, start, Colour.White);
			start-=5;
			DrawOutline(me+5,start-2,"FoW",Colour.Yellow,font);
			DrawButton4(10,start+2,OpenGL.Width-10,start+lo);
			start-=5;
			DrawOutline(fbsh ,start+lo-2,"SCORE",Colour.Yellow,font);
			start+=5;
			Gl.glColor3f(1f,1f,1f);
			
			fbsh=100;
			// Column width is the smaller of the space for nine columns past the 100-pixel caption
			// area and seven "0" widths.
			int width=Math.Min((OpenGL.Width-2*5-10-10-100)/(9),font.MeasureString("0")[0]*7);
			
			// Ten wicket slots are always labelled 1..10. A score appears under a slot only where
			// FallOfWicket has an entry, and entries past ten are not shown.
			for (int j = 0; j < 10; j++) {
				string st2=""+(j+1);
				DrawOutline(fbsh ,start-2,st2,Colour.White,font);
				if (j<parent.InningStatistics[iIdx].FallOfWicket.Count) {
					start-=5;
					string st3=""+parent.InningStatistics[iIdx].FallOfWicket[j];
					DrawOutline(fbsh ,start+lo-2,st3,Colour.White,font);
					start+=5;
				}
				fbsh+=width;
			}
			start+=5;
			
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glColor3f(1f,1,0f);
			Gl.glTranslatef(0,-5,0);
			Gl.glDisable(Gl.GL_BLEND);
			// The bottom bar has OVERS on the left, SCORE on the right and EXTRAS centred. This
			// pass draws the captions; the "disable" pass below draws each value just after its
			// caption.
			string str5="OVERS "+parent.InningStatistics[iIdx].Summary(-1);
			DrawLabelLeft("normal",15,OpenGL.Height-10-sh[1],20+font.MeasureString("OVERS ")[0],OpenGL.Height-5);
			DrawOutline(20,OpenGL.Height-10,"OVERS",Colour.Yellow,font);
			
			str5="SCORE "+parent.InningStatistics[iIdx].Runs+"/"+parent.InningStatistics[iIdx].Wickets;
			int[] w5=font.MeasureString(str5);
			DrawLabelLeft("normal",OpenGL.Width-20-w5[0]-5,OpenGL.Height-10-sh[1],OpenGL.Width-20-w5[0]-5+font.MeasureString("SCORE ")[0],OpenGL.Height-5);
			DrawOutline(OpenGL.Width-20-w5[0],OpenGL.Height-10,"SCORE",Colour.Yellow,font);
			
			str5="EXTRAS "+parent.InningStatistics[iIdx].Extras+" (WD "+parent.InningStatistics[iIdx].Wides+", NB "+parent.InningStatistics[iIdx].NoBalls+", B "+parent.InningStatistics[iIdx].Byes+", LB "+parent.InningStatistics[iIdx].LegByes+")";
			w5=font.MeasureString(str5);
			// xa keeps the full EXTRAS width so the value pass can centre on it after w5 is
			// reused.
			int xa=w5[0];
			DrawLabelLeft("normal",OpenGL.Width/2-w5[0]/2-5,OpenGL.Height-10-sh[1],OpenGL.Width/2-w5[0]/2+5+font.MeasureString("EXTRAS ")[0],OpenGL.Height-5);
			DrawOutline(OpenGL.Width/2-w5[0]/2,OpenGL.Height-10,"EXTRAS",Colour.Yellow,font);

			w5=font.MeasureString("OVERS ");
			DrawLabelRight("disable",15+w5[0],OpenGL.Height-10-sh[1],25+w5[0]+font.MeasureString(parent.InningStatistics[iIdx].Summary(-1))[0],OpenGL.Height-5);
			DrawOutline(20+w5[0],OpenGL.Height-10,parent.InningStatistics[iIdx].Summary(-1),Colour.White,font);
			
			str5=parent.InningStatistics[iIdx].Runs+"/"+parent.InningStatistics[iIdx].Wickets;
			w5=font.MeasureString(str5);
			DrawLabelRight("disable",OpenGL.Width-20-w5[0]-5,OpenGL.Height-10-sh[1],OpenGL.Width-20-w5[0]-5+5+5+font.MeasureString(str5)[0],OpenGL.Height-5);
			DrawOutline(OpenGL.Width-20-w5[0],OpenGL.Height-10,parent.InningStatistics[iIdx].Runs+"/"+parent.InningStatistics[iIdx].Wickets,Colour.White,font);
			
			str5="EXTRAS ";
			w5=font.MeasureString(str5);
			DrawLabelRight("disable",OpenGL.Width/2-xa/2-5+w5[0],OpenGL.Height-10-sh[1],OpenGL.Width/2-xa/2+5+w5[0]+font.MeasureString(parent.InningStatistics[iIdx].Extras+" (WD "+parent.InningStatistics[iIdx].Wides+", NB "+parent.InningStatistics[iIdx].NoBalls+", B "+parent.InningStatistics[iIdx].Byes+", LB "+parent.InningStatistics[iIdx].LegByes+")")[0],OpenGL.Height-5);
			DrawOutline(OpenGL.Width/2-xa/2+w5[0],OpenGL.Height-10,parent.InningStatistics[iIdx].Extras+" (WD "+parent.InningStatistics[iIdx].Wides+", NB "+parent.InningStatistics[iIdx].NoBalls+", B "+parent.InningStatistics[iIdx].Byes+", LB "+parent.InningStatistics[iIdx].LegByes+")",Colour.White,font);

			Gl.glTranslatef(0,5,0);
			
			for (int i = 0; i < option.Count; i++) {
				option[i].Draw(idx,ms);
			}
			
			Gl.glColor3f(1f,1,1);
			
			// The cursor is drawn only at ms below 10, so Show's 2f shows it and Extract's 10f
			// does not.
			if (ms<10f)
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor", 0,SDL.MouseX, SDL.MouseY);
			if (ms<10 && faded) {
				faded=false;
				ModalRenderFadeIn(120.0f);
			}
		}
	}
}
