using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Tao.OpenGl;

using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	/// <summary>
	/// Base of the menu screens. GameInstance treats a GameStateMenu as a menu (menu music, no
	/// match logic on AddState, no in-game menu on Escape). It holds the fields its screens share
	/// and the static drawing helpers for headers, buttons, labels and bars, all drawn from the
	/// nine-piece frame sets ("normal", "select", "box", "disable") that the "gui" sheet builds
	/// from its gen_button_* animations.
	/// </summary>
	public class GameStateMenu : GameState
	{
		/// <summary>
		/// The screen's ProcessVisual, handed to AnimateIn/AnimateOut so they can redraw it.
		/// </summary>
		public delegate void Render(float ms, float ms2);

		#region Shared screen fields

		protected bool First;
		protected int Hover = -1;
		protected bool _fade;
		protected int active = -1;
		protected bool ap;
		protected int aq;
		protected bool block;
		protected bool first;
		protected int hover = -1;
		protected int idx = -1;
		protected int index;
		protected int ix;
		protected int mouseover = -1;
		protected int selected = -1;
		protected int selectedIdx = -1;
		protected int selectedIndex;
		protected int selection;
		protected bool skip;
		protected int state;

		#endregion

		/// <summary>Length of one option's slide, in milliseconds.</summary>
		const float SLIDE_TIME = 250.0f;
		/// <summary>Delay between two options starting their slide, in milliseconds.</summary>
		const float SLIDE_STAGGER = 30.0f;

		public GameStateMenu()
		{
		}

		#region Frame drawing

		/// <summary>
		/// Draws the nine-piece frame set of the "gui" sheet stretched over x1,y1-x2,y2 with the
		/// current GL colour. Without leftCap/rightCap the side's corners and edge are left out and
		/// the middle runs to that side's edge, so two half labels can be joined.
		/// </summary>
		static void DrawFrameSet(string set, int x1, int y1, int x2, int y2, bool leftCap, bool rightCap)
		{
			if (x2 <= x1 || y2 <= y1)
				return;

			Spritesheet sheet = SpritesheetManager.Instance.GetSpriteSheet("gui");
			SpriteFrame corner = sheet.Sprites["gui"].Animations[set + "_topleft"].Frames[0];

			// Corners keep their size unless the frame is too small to hold two of them.
			float cw = Math.Min(corner.Width, (x2 - x1) / 2.0f);
			float ch = Math.Min(corner.Height, (y2 - y1) / 2.0f);
			float lw = leftCap ? cw : 0;
			float rw = rightCap ? cw : 0;
			float midw = (x2 - x1) - lw - rw;
			float midh = (y2 - y1) - 2 * ch;

			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			if (leftCap)
			{
				sheet.BlitSpriteScale2D("gui", set + "_topleft", 0, x1, y1, cw, ch);
				sheet.BlitSpriteScale2D("gui", set + "_left", 0, x1, y1 + ch, cw, midh);
				sheet.BlitSpriteScale2D("gui", set + "_bottomleft", 0, x1, y2 - ch, cw, ch);
			}
			sheet.BlitSpriteScale2D("gui", set + "_top", 0, x1 + lw, y1, midw, ch);
			sheet.BlitSpriteScale2D("gui", set + "_middle", 0, x1 + lw, y1 + ch, midw, midh);
			sheet.BlitSpriteScale2D("gui", set + "_bottom", 0, x1 + lw, y2 - ch, midw, ch);
			if (rightCap)
			{
				sheet.BlitSpriteScale2D("gui", set + "_topright", 0, x2 - cw, y1, cw, ch);
				sheet.BlitSpriteScale2D("gui", set + "_right", 0, x2 - cw, y1 + ch, cw, midh);
				sheet.BlitSpriteScale2D("gui", set + "_bottomright", 0, x2 - cw, y2 - ch, cw, ch);
			}

			Gl.glDisable(Gl.GL_BLEND);
			Gl.glColor4f(1, 1, 1, 1);
		}

		static void DrawFrameSet(string set, int x1, int y1, int x2, int y2, Colour c)
		{
			Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
			DrawFrameSet(set, x1, y1, x2, y2, true, true);
		}

		#endregion

		#region Buttons

		/// <summary>Highlight / fill button ("select" set) in the current GL colour.</summary>
		public static void DrawButton(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("select", x1, y1, x2, y2, true, true);
		}

		/// <summary>Plain button ("normal" set) in the current GL colour; a striped row.</summary>
		public static void DrawButton3(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("normal", x1, y1, x2, y2, true, true);
		}

		/// <summary>Neutral button ("box" set) in the current GL colour; the other striped row.</summary>
		public static void DrawButton4(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("box", x1, y1, x2, y2, true, true);
		}

		public static void DrawButton4(int x1, int y1, int x2, int y2, Colour c)
		{
			DrawFrameSet("box", x1, y1, x2, y2, c);
		}

		/// <summary>Greyed button ("disable" set): disabled entries, tool tips, track bar knobs.</summary>
		public static void DrawButton5(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("disable", x1, y1, x2, y2, true, true);
		}

		public static void DrawButton5(int x1, int y1, int x2, int y2, Colour c)
		{
			DrawFrameSet("disable", x1, y1, x2, y2, c);
		}

		/// <summary>Panel ("normal" set) tinted by the given colour.</summary>
		public static void DrawButton6(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("normal", x1, y1, x2, y2, true, true);
		}

		public static void DrawButton6(int x1, int y1, int x2, int y2, Colour c)
		{
			DrawFrameSet("normal", x1, y1, x2, y2, c);
		}

		/// <summary>Small tag ("box" set) in the current GL colour, which the caller makes translucent.</summary>
		public static void DrawButton7(int x1, int y1, int x2, int y2)
		{
			DrawFrameSet("box", x1, y1, x2, y2, true, true);
		}

		/// <summary>Menu panel ("normal" set) at the given opacity; OpenGL.DrawButton draws with it.</summary>
		public static void DrawButtonA2(int x1, int y1, int x2, int y2, float a)
		{
			Gl.glColor4f(1, 1, 1, a);
			DrawFrameSet("normal", x1, y1, x2, y2, true, true);
		}

		/// <summary>Indicator ("box" set) filled with the given colour, with no hover fade.</summary>
		public static void DrawButtonStatic(int x1, int y1, int x2, int y2, Colour c)
		{
			DrawFrameSet("box", x1, y1, x2, y2, c);
		}

		#endregion

		#region Labels and titles

		/// <summary>Whole label ("box" set) in the given colour.</summary>
		public static void DrawLabelFull(int x1, int y1, int x2, int y2, Colour c)
		{
			DrawFrameSet("box", x1, y1, x2, y2, c);
		}

		/// <summary>
		/// Left half of a two-part label: the set's left corners and edge, open on the right so a
		/// DrawLabelRight starting at x2 closes it.
		/// </summary>
		public static void DrawLabelLeft(string set, int x1, int y1, int x2, int y2)
		{
			Gl.glColor4f(1, 1, 1, 1);
			DrawFrameSet(set, x1, y1, x2, y2, true, false);
		}

		/// <summary>Right half of a two-part label: open on the left, closed on the right.</summary>
		public static void DrawLabelRight(string set, int x1, int y1, int x2, int y2)
		{
			Gl.glColor4f(1, 1, 1, 1);
			DrawFrameSet(set, x1, y1, x2, y2, false, true);
		}

		/// <summary>
		/// Screen title: a translucent bar across the top with the outlined title centred in the
		/// header font. Screens start their content at about y = 40.
		/// </summary>
		public static void DrawHeader(string header)
		{
			if (header == null) return;

			Font font = FontManager.Instance.GetFont(".\\textures\\headerfont.png");
			int[] l = font.MeasureString(header);

			int h = Math.Max(35, l[1] + 10);
			int x1 = 5;
			int x2 = OpenGL.Width - 5;
			int y1 = 2;
			int y2 = y1 + h;

			Gl.glColor4f(1, 1, 1, 0.4f);
			DrawButton(x1, y1, x2, y2);

			DrawOutline((x1 + x2) / 2 - l[0] / 2, (y1 + y2) / 2 + l[1] / 2, header, Colour.White, font);
		}

		/// <summary>
		/// Outlined title in the header font, scale times its size, centred on x,y.
		/// </summary>
		public static void DrawScaledTitle(int x, int y, string title, int scale)
		{
			if (title == null) return;

			Font font = FontManager.Instance.GetFont(".\\textures\\headerfont.png");
			int[] l = font.MeasureString(title);

			Gl.glPushMatrix();
			Gl.glTranslatef(x, y, 0);
			Gl.glScalef(scale, scale, 1);
			DrawOutline(-l[0] / 2, l[1] / 2, title, Colour.White, font);
			Gl.glPopMatrix();
			Gl.glColor4f(1, 1, 1, 1);
		}

		/// <summary>
		/// Gauge from min to max: a "normal" frame with a "select" fill for value, and the value
		/// as a percentage of the range in the middle.
		/// </summary>
		public static void DrawBar(int x1, int y1, int x2, int y2, int min, int max, int value)
		{
			float ratio = max > min ? (value - min) / (float)(max - min) : 0;
			ratio = Math.Max(0, Math.Min(1, ratio));

			Gl.glColor4f(1, 1, 1, 1);
			DrawFrameSet("normal", x1, y1, x2, y2, true, true);
			if (ratio > 0)
			{
				Gl.glColor4f(1, 1, 1, 1);
				DrawFrameSet("select", x1 + 2, y1 + 2, x1 + 2 + (int)(ratio * (x2 - x1 - 4)), y2 - 2, true, true);
			}

			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			string text = (int)(ratio * 100) + "%";
			int[] l = font.MeasureString(text);
			DrawOutline((x1 + x2) / 2 - l[0] / 2, (y1 + y2) / 2 + l[1] / 2, text, Colour.White, font);
		}

		#endregion

		#region Option animations

		/// <summary>
		/// Slides the options in from the left edge, one after another, to the places they were
		/// built at. Blocks until done, redrawing the screen through render every frame.
		/// </summary>
		public static void AnimateIn(List<MenuOption> options, Render render)
		{
			Animate(options, render, true);
		}

		/// <summary>
		/// Slides the options out past the left edge and leaves them there (x1 negative), which
		/// is how the screens know to rebuild them when they are shown again.
		/// </summary>
		public static void AnimateOut(List<MenuOption> options, Render render)
		{
			Animate(options, render, false);
		}

		static void Animate(List<MenuOption> options, Render render, bool sliding_in)
		{
			if (options == null || options.Count == 0)
				return;

			int n = options.Count;
			int[] home1 = new int[n];
			int[] home2 = new int[n];
			int[] distance = new int[n];
			for (int i = 0; i < n; i++)
			{
				// When sliding in, the options stand at their built places; when sliding out,
				// they stand wherever they are now.
				home1[i] = options[i].x1;
				home2[i] = options[i].x2;
				distance[i] = Math.Max(0, options[i].x2) + 10;
			}

			float total = SLIDE_TIME + SLIDE_STAGGER * (n - 1);
			Stopwatch clock = Stopwatch.StartNew();
			float t = 0;
			while (true)
			{
				for (int i = 0; i < n; i++)
				{
					float p = (t - i * SLIDE_STAGGER) / SLIDE_TIME;
					p = Math.Max(0, Math.Min(1, p));
					// Ease out when arriving, ease in when leaving.
					float e = sliding_in ? 1 - (1 - p) * (1 - p) * (1 - p) : p * p * p;
					int offset = (int)((sliding_in ? 1 - e : e) * distance[i]);
					options[i].x1 = home1[i] - offset;
					options[i].x2 = home2[i] - offset;
				}

				if (t >= total)
					break;

				if (render != null)
					render(1, 1);
				SDL.Update();
				OpenGL.Update();
				Thread.Sleep(16);
				t = (float)clock.Elapsed.TotalMilliseconds;
			}
		}

		#endregion
	}
}
