/*
 * Draws horizontal slider bars for the menu: a framed button, a darkened track, a fill bar
 * proportional to where value sits between min and max, and a centred label with a one-pixel black
 * outline. MenuSlider builds its label from value and ratio, optionally as a fraction of the
 * range, while MenuSliderOutOf shows the value followed by " / " and max. Neither class handles
 * input: callers set Value, Min and Max, and the next Draw call reflects them. Every non-default
 * constructor also fills a gradient table with per-segment colour components.
 */
using Utility.Graphics;
using Tao.OpenGl;

namespace Cricket.Main
{
	public class MenuSlider : MenuOption
	{
		/// <summary>
		/// integer truncates the shown number with an int cast instead of two-decimal formatting;
		/// ratio scales the value for display and, when zero, hides it; convert chooses between
		/// showing value*ratio and the fraction of the range times ratio.
		/// </summary>
		bool integer;
		float min;
		float max;
		float value;
		float ratio;
		string unit;
		int segments = 20;
		string msg;

		/// <summary>
		/// segments rows of three float components, each already divided by 256 by the
		/// constructors.
		/// </summary>
		private float[][] gradient;

		/// <summary>
		/// Shared by all instances; normal is the colour of the outer button frame drawn by Draw.
		/// </summary>
		private static Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
		private static Colour select = new Colour(0.0f, 0.69f, 0.73f, 0f);

		private Colour c = new Colour();

		/// <summary>
		/// Set only by the overloads that take Colour arguments.
		/// </summary>
		Colour solid;
		Colour solid2;

		private Colour dark = new Colour(0.2f, 0.2f, 0.2f, 0.0f);
		private Colour dark2 = new Colour(0.2f, 0.2f, 0.2f, 0.25f);

		bool convert;

		public string Unit
		{
			get
			{
				return unit;
			}
		}

		public float Max
		{
			get
			{
				return max;
			}
			set
			{
				max = value;
			}
		}

		public float Min
		{
			get
			{
				return min;
			}
			set
			{
				min = value;
			}
		}

		/// <summary>
		/// The setter does not clamp; Draw treats a value below min as an empty fill.
		/// </summary>
		public float Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Leaves every field at its default, including gradient and msg; the MenuSliderOutOf
		/// constructors chain to this one.
		/// </summary>
		public MenuSlider()
		{
		}

		/// <summary>
		/// m1 and m2 become min and max, v the starting value, r the display ratio and u the unit
		/// suffix; _i and _convert turn on integer display and range-fraction display.
		/// </summary>
		public MenuSlider(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg, bool _i, bool _convert)
		{
			convert = _convert;
			integer = _i;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			// With segments=20 the first ten rows step ii from 0.1 to 1.0, taking component 0 from
			// 254.1 down to 246, component 1 from 12.8 up to 128 and component 2 from 0.1 up to 1.
			// The last ten rows step ii again, taking component 0 from 217.6 down to 7 while the
			// other two stay at 128 and 1.
			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// Short form with optional _msg and _convert; integer display is always off. msg must not
		/// be null when r is nonzero, because Draw reads msg.Length.
		/// </summary>
		public MenuSlider(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg = "", bool _convert=false)
		{
			convert = _convert;
			integer = false;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// Same as the short form but stores _c in solid; convert and integer display are both off.
		/// </summary>
		public MenuSlider(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg, Colour _c)
		{
			convert = false;
			solid = _c;
			integer = false;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// Also stores _c2 in solid2.
		/// </summary>
		public MenuSlider(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg, Colour _c, Colour _c2)
		{
			convert = false;
			solid = _c;
			solid2 = _c2;
			integer = false;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// The parameters are not read; layout is recomputed from the fields on each call.
		/// </summary>
		public override void Draw(int index, float ms)
		{
			OpenGL.DrawButton(x1, y1, x2, y2, normal);
			OpenGL.DrawBox(x1 + 4, y1 + 4, x2 - 6, y2 - 4, dark2);

			float cx1 = x1 + 4;
			float cy1 = y1 + 4;
			float cy2 = y2 - 4;

			// rr is the distance above min, floored at 0; the fill is skipped when it is 0 or the
			// range is not positive, which also avoids dividing by zero.
			float rr = System.Math.Max(0, value - min);

			if (max - min > 0 && rr > 0)
			{
				// Fill width is the track width times the fraction, at least 8 pixels: x1=0,
				// x2=208, min 0, max 100, value 25 gives 200 * 0.25 = 50, ending at x=54, while
				// value 1 gives 2, widened to 8.
				GameStateMenu.DrawButton((int)cx1, (int)cy1, (int)(cx1 + System.Math.Max(8, (x2 - 4 - cx1) * rr / (max - min))), (int)cy2);
			}

			Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

			string s = msg;

			if (ratio != 0.0f)
			{
				if (msg.Length > 0)
					s += " : ";

				// With convert, min 0, max 200, value 50 and ratio 100 show 25.00 plus the unit;
				// without it, value 2.5 and ratio 10 also show 25.00. The integer branches cast,
				// so 24.9 shows as 24.
				if (convert)
				{
					if(!integer)
						s += string.Format("{0:0.00}", ((value - min) / (max - min) * ratio)) + unit;
					else
						s += (int)(((value - min) / (max - min) * ratio)) + unit;
				}
				else
				{
					if(!integer)
						s += string.Format("{0:0.00}", (value * ratio)) + unit;
					else
						s += (int)(value * ratio) + unit;
				}
			}

			// The result is used as width in [0] and height in [1]; subtracting half the width and
			// adding half the height to the rectangle's centre centres the text.
			int[] sb = f.MeasureString(s);

			// Four black passes offset by one pixel left, right, up and down form an outline, and
			// the white pass below is drawn on top at the exact position.
			Gl.glColor4f(0.0f, 0.0f, 0.0f, 1.0f);

			f.DrawString((x1 + x2) / 2 - sb[0] / 2 - 1, (y1 + y2) / 2 + sb[1] / 2, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2 + 1, (y1 + y2) / 2 + sb[1] / 2, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2 - 1, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2 + 1, s, 1);

			// Leaves the GL colour white for whatever draws next.
			Gl.glColor3f(1.0f, 1.0f, 1.0f);

			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2, s, 1);
		}
	}

	/// <summary>
	/// Redeclares its own slider and rectangle fields, hiding the base ones, and its constructors
	/// chain to the parameterless base constructor, so the base fields stay at their defaults. Its
	/// Draw() reads only these copies, while Draw(int, float) called through MenuOption runs the
	/// base method on the base fields.
	/// </summary>
	public class MenuSliderOutOf : MenuSlider
	{
		bool integer;
		float min;
		float max;
		float value;
		float ratio;
		string unit;
		public string msg;

		int x1;
		int x2;
		int y1;
		int y2;

		int segments = 20;

		private float[][] gradient;

		private static Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
		private static Colour select = new Colour(0.0f, 0.69f, 0.73f, 0f);

		private Colour c = new Colour();

		private Colour dark = new Colour(0.2f, 0.2f, 0.2f, 0.0f);
		private Colour dark2 = new Colour(0.2f, 0.2f, 0.2f, 0.25f);

		public MenuSliderOutOf(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg, bool _i)
		{
			integer = _i;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// segments is assigned before the table is allocated, so the table has _segs rows; with an
		/// odd count the first branch gets segments/2 rows, so 5 splits into 2 and 3.
		/// </summary>
		public MenuSliderOutOf(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg, bool _i, int _segs)
		{
			integer = _i;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;
			segments = _segs;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		public MenuSliderOutOf(int _x1, int _y1, int _x2, int _y2, float m1, float m2, float v, float r, string u, string _msg)
		{
			integer = false;
			unit = u;
			ratio = r;
			msg = _msg;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			min = m1;
			max = m2;
			value = v;

			gradient = new float[segments][];

			for (int i = 0; i < segments; i++)
			{
				gradient[i] = new float[3];

				if (i < segments / 2)
				{
					float ii = (float)(i + 1) / (float)(segments / 2);

					gradient[i][0] = 255.0f - 9.0f * ii;
					gradient[i][1] = 128.0f * ii;
					gradient[i][2] = 1.0f * ii;
				}
				else
				{
					float ii = (float)(i - segments / 2 + 1) / (float)(segments / 2);

					gradient[i][0] = 241.0f - 234.0f * ii;
					gradient[i][1] = 128.0f;
					gradient[i][2] = 1.0f;
				}

				gradient[i][0] /= 256.0f;
				gradient[i][1] /= 256.0f;
				gradient[i][2] /= 256.0f;
			}
		}

		/// <summary>
		/// These setters hide the base properties and write only this class's fields; setting
		/// through a MenuSlider reference reaches the base fields, which Draw() here does not read.
		/// </summary>
		public float Min
		{
			set
			{
				min = value;
			}
		}

		public float Max
		{
			set
			{
				max = value;
			}
		}

		public float Value
		{
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// The rectangle setters reposition the bar; the next Draw() call uses the new values.
		/// </summary>
		public int X1
		{
			set
			{
				x1 = value;
			}
		}

		public int Y1
		{
			set
			{
				y1 = value;
			}
		}
		
		public int X2
		{
			set
			{
				x2 = value;
			}
		}

		public int Y2
		{
			set
			{
				y2 = value;
			}
		}

		/// <summary>
		/// Takes no parameters, so it does not override the base Draw(int, float); it must be
		/// called on a MenuSliderOutOf reference.
		/// </summary>
		public void Draw()
		{
			OpenGL.DrawButton(x1, y1, x2, y2, normal);
			OpenGL.DrawBox(x1 + 4, y1 + 4, x2 - 6, y2 - 4, dark2);

			int cy1 = y1 + 4;
			int cy2 = y2 - 4;

			float rr = System.Math.Max(0, value - min);
			// Fraction of the range, 0 when max equals min; it is not clamped above 1.
			float idx = max != min ? (rr / (max - min)) : 0;

			// With x1=0, x2=208, min 0, max 60 and value 30, the track is 200 wide, the fraction
			// 0.5 and xx=100, so the fill runs from x=4 to x=100, measured from x1 rather than
			// from the track start.
			int xx = (int)(((x2 - 4) - (x1 + 4)) * idx);

			GameStateMenu.DrawButton(x1 + 4, cy1, x1 + xx, cy2);

			Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

			// The label is always msg, " : ", the scaled value with unit, " / " and max, and max
			// is neither scaled by ratio nor followed by unit: msg "Balls", value 3, max 6, ratio
			// 1 with integer display gives "Balls : 3 / 6".
			string s = msg;

			s += " : ";

			if (!integer)
				s += string.Format("{0:0.00}", (value * ratio)) + unit;
			else
				s += ((int)(value * ratio)) + unit;

			s += " / ";

			if (!integer)
				s += string.Format("{0:0.00}", (max));
			else
				s += ((int)max);

			int[] sb = f.MeasureString(s);

			Gl.glColor4f(0.0f, 0.0f, 0.0f, 1.0f);

			f.DrawString((x1 + x2) / 2 - sb[0] / 2 - 1, (y1 + y2) / 2 + sb[1] / 2, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2 + 1, (y1 + y2) / 2 + sb[1] / 2, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2 - 1, s, 1);
			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2 + 1, s, 1);

			Gl.glColor3f(1.0f, 1.0f, 1.0f);

			f.DrawString((x1 + x2) / 2 - sb[0] / 2, (y1 + y2) / 2 + sb[1] / 2, s, 1);
		}
	}
}
