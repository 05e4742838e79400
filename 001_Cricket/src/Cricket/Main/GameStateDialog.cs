/*
 * A modal yes/no dialog drawn over the logo backdrop, with the title as header and the message in
 * a panel sized to its text. The constructor stores the yes and no callbacks in that order and
 * builds YES and NO buttons with indices 0 and 1 to match. A click on either button first removes
 * this state from the parent's stack, then invokes the matching callback if it is not null.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;
using Tao.Sdl;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateDialog : GameStateMenu
	{
		bool done = false;

		string msg; 
		string title; 
		
		List<MenuOption> option = new List<MenuOption>();

		public delegate void ProcessFunction();
		/// <summary>
		/// function[0] runs for YES and function[1] for NO; a button's Index selects the callback.
		/// </summary>
		ProcessFunction[] function;

		Colour black = new Colour(0.0f,0.0f,0.0f,0.5f);
		static MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

		int idx = -1;
		
		public GameStateDialog(string t, string m, ProcessFunction y, ProcessFunction n):base()
		{
			function = new ProcessFunction[]{y,n};
			
			title = t;
			msg = m;
						
			CreateMenu();
			
			block = true;
		}
		
		private void CreateMenu()
		{			
			option = new List<MenuOption>();
			
            int j = OpenGL.Height / 2 + 30;
            int k = 202;
            // Two 200-pixel buttons 5 pixels apart span Width/2-202 to Width/2+203, 30 pixels
            // below the vertical centre.
            int i = (int)OpenGL.Width / 2 - k;
            option.Add(new MenuOption(i, j, i + 200, j + 30, "YES", 0, false));
            i += 205;
            option.Add(new MenuOption(i, j, i + 200, j + 30, "NO", 1, false));
		}

		public override void ProcessInput(float ms)
        {
			// There is no break here, so if more than one option matched, the last one would win.
			idx = -1;
			for(int i=0;i<option.Count;i++)
			{
				if(option[i].MouseOver(SDL.MouseX,SDL.MouseY))
				{
					idx = option[i].Index;
				}
			}
			
			if(SDL.LeftButton && idx!=-1)
			{
				// Waits for the button to be released, so a single press triggers only one action.
				while(SDL.LeftButton) { SDL.Update();}
				switch(idx)
				{
				case 0:
					parent.RemoveState();
					if(function[0]!=null) function[0]();
				break;
				case 1:
					parent.RemoveState();
					if(function[1]!=null) function[1]();
				break;
				}
			}
		}

		public override void ProcessVisual(float ms,float ms2)
        {				
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Colour.White,Colour.White,Colour.White,Colour.White);
			
			Gl.glColor3f(1.0f,1.0f,1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo","base",0,OpenGL.Width/2-833/2,OpenGL.Height/2-644/2,833,644);
			
			OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height,Game.black);

			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			OpenGL.DrawBox(0,0,(float)OpenGL.Width,(float)OpenGL.Height,black);

			Colour c1 = new Colour(0.05f,0.31f,0.38f,0.6f);
			Colour c2 = new Colour(0.00f,0.69f,0.73f,0.0f);
			int[] d = f.MeasureString("COIN TOSS");
			DrawHeader(title);

			d = f.MeasureString(msg);
			
			// The panel is the measured message width plus 15 pixels on each side, and 50 pixels
			// tall around the centre.
			OpenGL.DrawButton(OpenGL.Width/2-d[0]/2-15,OpenGL.Height/2-25,OpenGL.Width/2+d[0]/2+15,OpenGL.Height/2+25,c1);
			Gl.glColor3f(1.0f,1.0f,1.0f);
			GameState.DrawOutline(OpenGL.Width/2-d[0]/2,OpenGL.Height/2+d[1]/2,msg,Colour.White,f);

			for(int i=0;i<option.Count;i++)
			{
				option[i].Draw(idx,ms);
			}
			
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui","cursor",0,SDL.MouseX,SDL.MouseY);
		}
	}
}
