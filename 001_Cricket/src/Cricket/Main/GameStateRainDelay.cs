/*
 * Draws a centred "RAIN DELAY" panel and moves the game clock forward each frame it is drawn.
 * ProcessInput ignores all input, so nothing in this state ends it.
 */
using System;
using Tao.Sdl;
using Tao.OpenGl;
using Resources.Textures;
using Resources.Fonts;
using Utility.Graphics;
using Utility.Input;
using Cricket.Utility.Maths;
using Cricket.Main;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
	public class GameStateRainDelay : GameState
	{
		public GameStateRainDelay()
		{
		}
		
		public override void ProcessInput(float ms)
		{
		}
		
		public override void ProcessVisual(float ms, float ms2)
		{
			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			
			GameStateMenu.DrawButton(OpenGL.Width / 2 - 120, OpenGL.Height / 2 - 20, OpenGL.Width / 2 + 120, OpenGL.Height / 2 + 20);
            int[] size = font.MeasureString("RAIN DELAY");
            font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, "RAIN DELAY", 0);
            
            // Time advances by 1.33 × (150 to 450) × 40 per second of ms. For example, a 16 ms
            // frame adds about 128 to 383, or 255 on average.
            Cricket.Main.GameObject.TimeManager.Instance.Time += 1.33f * (150 + (float)r.NextDouble() * 300f) * 40f * (ms / 1000.0f);
		}
		
		private static MersenneTwister r = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));
	}
}
