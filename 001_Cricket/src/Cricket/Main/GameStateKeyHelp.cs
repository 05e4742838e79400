/*
 * Shows a paged key-help screen for batting and bowling, reached as a state on the parent's stack.
 * The help text is one flat list of lines, built once, in which each page ends with a "//END"
 * marker line. The start index and page number together track the current page: ProcessInput moves
 * them when the prev or next button is clicked, then rebuilds the buttons. ProcessVisual draws
 * lines from start until the next marker. Key icons are written into the text by casting Control
 * values to char.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

using Resources.Sprites;
using Resources.Fonts;

namespace Cricket.Main
{
	/// <summary>
	/// Batting and bowling controls of the help pages. Each value is the font's key-icon glyph of
	/// the key, as the key editor labels them: 0 A, 1 D, 2 X, 3 W, 4 Q, 5 E, 6 Z, 7 C, 8 S, 9-12
	/// B1-B4, 20/21 B5/B6, 24 B7. Cancel is 8, which as a key code is also backspace.
	/// </summary>
	public enum Control
	{
		Left = 0, Right = 1, Down = 2, Up = 3,
		Dab = 4, RunBack2 = 5, Run2 = 6, RunBack3 = 7,
		/// <summary>
		/// Because Run and Cancel share a value, both render as the same key icon in the help text.
		/// </summary>
		Run = 8, Cancel = 8,
		ExtFront1 = 9, ExtBack1 = 10, ExtFront2 = 11, ExtBack2 = 12,
		ExtFront3 = 20, ExtBack3 = 21, RunBack1 = 24
	}
	
	public class GameStateKeyHelp : GameStateMenu
	{
		/// <summary>
		/// Stays true until the first ProcessVisual, which starts a single fade-in and then clears
		/// it.
		/// </summary>
		public bool		faded				= true;
		
		/// <summary>
		/// Help lines for all pages in order. Every page, the last one included, must end with a
		/// "//END" line, because drawing and paging both scan forward for that marker.
		/// </summary>
		List<string>	msg					= new List<string>();
		
		List<MenuOption> option;
		/// <summary>
		/// Index in msg of the first line of the page now shown.
		/// </summary>
		int start=0;
		/// <summary>
		/// Zero-based page number, kept in step with start by the prev and next handlers.
		/// </summary>
		int page=0;

		/// <summary>
		/// Rebuilds the three buttons for the current page. Their indices 1, 2 and 3 are the cases
		/// that ProcessInput switches on.
		/// </summary>
		public void CreateMenu()
		{
			option = new List<MenuOption>();
			
			// The page count is the number of "//END" markers. CreateHelp adds five, so this gives
			// 5.
			int pageCount=0;
			for(int i=0;i<msg.Count;i++)
			{
				if(msg[i].CompareTo("//END")==0)	pageCount++;
			}
			
			// Centres the 100-pixel RETURN button. For example, a width of 800 gives a span from
			// 350 to 450.
			int menuLeft	= OpenGL.Width / 2 - 50;
			
			option.Add(new MenuOption(menuLeft, OpenGL.Height-30, menuLeft+100, OpenGL.Height-1, "RETURN", 1, false));
			
			// The sixth argument is start==0 for prev and page+1==pageCount for next, so it is
			// true only on the first and last page respectively.
			option.Add(new MenuOptionImage(OpenGL.Width/2-130,OpenGL.Height-65,OpenGL.Width/2-105,OpenGL.Height-35,2,start==0,"gui","gui","prev"));
			option.Add(new MenuOptionImage(OpenGL.Width/2+105,OpenGL.Height-65,OpenGL.Width/2+130,OpenGL.Height-35,3,page+1==pageCount,"gui","gui","next"));
		}
		
		void CreateHelp()
		{
			msg.Add("BATTING (right-handed)");
			msg.Add("");
			msg.Add((char)Control.Left	+ " - move left");
			msg.Add((char)Control.Right	+ " - move right");
			msg.Add((char)Control.Up	+ " - move down");
			msg.Add((char)Control.Down	+ " - move up");
			msg.Add("");
			msg.Add((char)Control.Run		+ " - run");
			msg.Add((char)Control.RunBack1	+ " - run back");
			msg.Add(((char)Control.Run)		+ " + " + ((char)Control.Run)		+ " - sprint");
			msg.Add(((char)Control.RunBack1)+ " + " + ((char)Control.RunBack1)	+ " - sprint back");
			msg.Add("");
			msg.Add((char)Control.ExtFront1		+ " - frontfoot shot");
			msg.Add((char)Control.ExtBack1		+ " - backfoot shot");
			msg.Add((char)Control.ExtFront2		+ " - lofted frontfoot shot");
			msg.Add((char)Control.ExtBack2		+ " - lofted backfoot shot");
			msg.Add((char)Control.ExtFront3		+ " - frontfoot dab");
			msg.Add((char)Control.ExtBack3		+ " - backfoot dab");
			msg.Add("");
			msg.Add((char)13	+ " Press a direction key to play a shot while "+(char)Control.ExtFront1+"/"+(char)Control.ExtBack1+"/"+(char)Control.ExtFront2+"/"+(char)Control.ExtBack2+"/"+(char)Control.ExtFront3+"/"+(char)Control.ExtBack3+" is held in");
			msg.Add("//END");
			
			msg.Add("BATTING (right-handed)");
			msg.Add("");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Left)	+ " - square drive");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Right)	+ " - leg lance");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Up)	+ " - straight drive");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Down)	+ " - forward defensive");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Run2)	+ " - late cut");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.RunBack3)+ " - sweep");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.Dab)	+ " - cover drive");
			msg.Add((char)Control.ExtFront1	+ " + " + ((char)Control.RunBack2)+ " - on drive");
			msg.Add("");
			msg.Add((char)Control.Cancel	+ " + " + ((char)Control.Down)	+ " - reverse sweep");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Down)	+ " - scoop");
			msg.Add("");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Left)	+ " - cut");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Right)	+ " - pull");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Up)	+ " - backfoot straight drive");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Down)	+ " - backfoot defensive");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Run2)	+ " - upper cut");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.RunBack3)+ " - hook");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.Dab)	+ " - backfoot cover drive");
			msg.Add((char)Control.ExtBack1	+ " + " + ((char)Control.RunBack2)+ " - backfoot on drive");
			msg.Add("//END");
			
			msg.Add("BATTING (right-handed)");
			msg.Add("");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Left)	+ " - lofted square drive");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Right)	+ " - lofted whip off legs");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Up)	+ " - lofted straight drive");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Run2)	+ " - guide over slips");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.RunBack3)+ " - slog sweep");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.Dab)	+ " - lofted cover drive");
			msg.Add((char)Control.ExtFront2	+ " + " + ((char)Control.RunBack2)+ " - lofted on drive");
			msg.Add("");
			msg.Add((char)Control.ExtBack2	+ " + " + ((char)Control.Left)	+ " - lofted cut");
			msg.Add((char)Control.ExtBack2	+ " + " + ((char)Control.Right)	+ " - lofted pull");
			msg.Add((char)Control.ExtBack2	+ " + " + ((char)Control.Up)	+ " - lofted backfoot straight drive");
			msg.Add((char)Control.ExtBack2	+ " + " + ((char)Control.Dab)	+ " - lofted backfoot cover drive");
			msg.Add((char)Control.ExtBack2	+ " + " + ((char)Control.RunBack2)+ " - lofted backfoot on drive");
			msg.Add("");
			msg.Add((char)Control.Run		+ " + " + ((char)Control.RunBack1)	+ " - Leave the ball/duck under the ball");
			msg.Add(((char)Control.Cancel)	+ " - Cancel shot and leave the ball");
			msg.Add("//END");
			
			msg.Add("BATTING (cone)");
			msg.Add("");
			msg.Add((char)13	+ " A cone indicating the shot direction is displayed in the fielding radar");
			msg.Add("");
			msg.Add((char)Control.Left	+ " - rotate left");
			msg.Add((char)Control.Right	+ " - rotate right");
			msg.Add((char)Control.Up	+ " - flip down");
			msg.Add((char)Control.Down	+ " - flip up");
			msg.Add("");
			msg.Add((char)13	+ " Hold in any of "+(char)Control.Run+"/"+(char)Control.RunBack1+"/"+(char)Control.ExtFront2+"/"+(char)Control.ExtBack2+"/"+(char)Control.ExtFront3+"/"+(char)Control.ExtBack3+" and press "+(char)Control.Cancel+" to play a shot");
			msg.Add((char)13	+ " The shot played is determined by the direction of the cone and the shot key");
			msg.Add("//END");
			
			msg.Add("BOWLING");
			msg.Add("");
			msg.Add((char)Control.Left	+ " - move target left");
			msg.Add((char)Control.Right	+ " - move target right");
			msg.Add((char)Control.Up	+ " - move target down / next delivery type");
			msg.Add((char)Control.Down	+ " - move target up / previous delivery type");
			msg.Add("");
			msg.Add((char)Control.Run		+ " - accept delivery type");
			msg.Add((char)Control.Run		+ " - charge amount of spin / swing / appeal");
			msg.Add("");
			msg.Add((char)13	+ " The bowler will deliver the ball automatically once he reaches the delivery crease");
			msg.Add((char)13	+ " No-balls are determined automatically by various external factors");
			msg.Add("//END");
		}
		
		public GameStateKeyHelp()
		{
			// This must come before CreateMenu, which counts pages from msg.
			CreateHelp();
			CreateMenu();
		}
		
		public override void ProcessInput(float ms)
		{
			// aq ends up as the index of the first option under the mouse, or -1 if there is none.
			aq=-1;
			for(int i=0;i<option.Count;i++)
			{
				if(option[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					aq=option[i].Index;
					break;
				}
			}
			
			// Key code 8 (Cancel) pops this state directly, with no fade.
			if(SDL.Key((int)Control.Cancel))
			{
				parent.RemoveState();
				return;
			}
			
			if(SDL.LeftButton)
			{
				while(SDL.LeftButton)	SDL.Update();
				
				switch(aq)
				{
					case 1:
						ModalRenderFadeOut(120.0f);
						parent.AddState(new GameStateMainMenu(), false);
						break;
						
					case 3:
						// Moves start past the current page's marker. For example, from page 0 the
						// marker is at index 20, so start becomes 21.
						while(msg[start].CompareTo("//END")!=0)
						{
							start++;
						}
						start++;
						page++;
						CreateMenu();
						break;
						
					case 2:
						// Stepping back two moves start from the first line of this page, over the
						// previous page's marker, onto that page's last text line. The loop then
						// walks back to the marker before it and steps one past it. For example,
						// from 44 the steps are 42, then 20, then 21. From 21 the steps are 19,
						// then 0, which is kept because index 0 starts the first page.
						start-=2;
						while(start>0 && msg[start].CompareTo("//END")!=0)
						{
							start--;
						}
						if(start>0)	start++;
						page--;
						CreateMenu();
						break;
				}
			}
		}
		
		public override void ProcessVisual(float ms,float ms2)
		{
			// While a different state type is on top of the parent's stack (for example, after
			// RETURN pushes the main menu), only the loader is updated for that frame.
			if(parent.State.Count>0 && parent.State.Peek().GetType()!=typeof(GameStateKeyHelp))
			{
				Game.UpdateLoader(ms,true,500,true);
				return;
			}
			
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			// The logo is centred by offsetting it by half of its 833×644 size, then the
			// Game.black box is drawn over it.
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2-833/2,OpenGL.Height/2-644/2,833, 644);			
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Font f=FontManager.Instance.GetFont(@".\textures\font_default.png");
			FontManager.Instance.GetFont(@".\textures\headerfont.png");
			
			Colour menuColour = new Colour(				0.05f,		0.31f,	0.38f, 0.6f);
			
			GameStateMenu.DrawHeader("HELP");
				
			OpenGL.DrawButton(50, 75, OpenGL.Width-50, OpenGL.Height-75, menuColour);
			
			// Lines that fit between the frame edges at 16 pixels each, rounded up. For example, a
			// height of 600 gives (600-145)/16 = 28.4375, which becomes 29.
			int linesPerPage = (int)Math.Ceiling((decimal)((OpenGL.Height-50-75-20)/16.0f));
			
			// This repeats CreateMenu's marker count on every frame to build the "Page n / total"
			// label.
			int pageCount=0;
			for(int i=0;i<msg.Count;i++)
			{
				if(msg[i].CompareTo("//END")==0)	pageCount++;
			}
			
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			String str="Page "+(page+1)+" / "+pageCount;
			int[] strSize=f.MeasureString(str);
			
			OpenGL.DrawButton(OpenGL.Width / 2 - 100, OpenGL.Height-65, OpenGL.Width / 2 + 100, OpenGL.Height-35, menuColour);
				
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			// Centres the label by subtracting half its measured width.
			DrawOutline(OpenGL.Width/2-strSize[0]/2,OpenGL.Height-35-6,str,Colour.White,f);
			
			
			for(int i=0;i<option.Count;i++)
			{
				option[i].Draw(aq,ms);
			}
			
			// At most linesPerPage lines are drawn, and drawing stops early at the page's marker.
			// A page longer than linesPerPage is cut off.
			for(int i=0;i<linesPerPage;i++)
			{
				if(msg[start+i].StartsWith("//END"))	break;
				
				// Four black copies, each offset by one pixel left, right, up or down, form an
				// outline beneath the white text. The first line sits at y = 101, and each
				// following line is 16 pixels lower.
				Gl.glColor3f(0.0f, 0.0f, 0.0f);
				f.DrawString(59, 75+(i+1)*16+10,msg[start+i],0);
				f.DrawString(61, 75+(i+1)*16+10,msg[start+i],0);
				f.DrawString(60, 75+(i+1)*16+10-1,msg[start+i],0);
				f.DrawString(60, 75+(i+1)*16+10+1,msg[start+i],0);
				
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				f.DrawString(60, 75+(i+1)*16+10,msg[start+i],0);
			}
			
			// The cursor is drawn last so it appears above the text and buttons.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX,SDL.MouseY);
			
			if(faded)
			{
				faded=false;
				ModalRenderFadeIn(120.0f);
			}
		}
	}
}
