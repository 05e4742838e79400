/*
 * Draws a menu row with its label at the left and a row of bar gauges on the right, one per value,
 * each filled in proportion to its value. Column names are only measured: the widest one sets the
 * spacing. ColumnStart and ColumnWidth repeat that measurement so callers can line up headings
 * with the bars. Draw reuses the parent's frame style, but the hover frame also depends on the
 * feed flag, the frame is one pixel taller, and the label uses a caller-set colour. Values and
 * vertical bounds can be replaced between frames through the setters.
 */
using Utility.Input;
using System.Collections.Generic;
using Tao.OpenGl;
using Utility.Graphics;

namespace Cricket.Main
{
	using Resources.Fonts;
	using Resources.Sprites;

	public class MenuListValueColumns : MenuList
	{
		/// <summary>
		/// Inside Draw, the local string named colour hides this static field.
		/// </summary>
		protected static Colour colour=new Colour(0.5f,0.5f,0.1f,0.1f);
		/// <summary>
		/// Names set the spacing only; this class never draws them.
		/// </summary>
		protected List<string> columnName;
		/// <summary>
		/// Fill fractions for the bars. A value at or below 0 skips its column unless always is
		/// set.
		/// </summary>
		protected List<float> columnValue;
		/// <summary>
		/// Label colour; only its red, green and blue reach glColor3f. It replaces the parent's
		/// white or grey, so Disabled has no effect on this label.
		/// </summary>
		protected Colour textColour=new Colour(1.0f,1.0f,1.0f,1.0f);

		public bool Always
		{
			get{return always;}
			set{always=value;}
		}
		/// <summary>
		/// When true, columns with zero or negative values are still drawn.
		/// </summary>
		protected bool always;
		/// <summary>
		/// Optional per-column widths that replace the shared width in Draw. Draw indexes it by
		/// value position, so it needs at least as many entries as ColumnValues has.
		/// </summary>
		public float[] widths=null;
		/// <summary>
		/// When false, the hover frame is not drawn; a selected row still gets its frame.
		/// </summary>
		protected bool feed=true;

		public MenuListValueColumns()
		{
		}
		/// <summary>
		/// Copies names and values into new lists, so later changes to the arrays are not seen; cw
		/// is kept as the same array. cn and cv must not be null. center is set, but this class's
		/// Draw always left-aligns the label.
		/// </summary>
		public MenuListValueColumns(int _x1,int _y1,int _x2, int _y2,string _text,int _idx,string[] cn,float[] cv,float[] cw=null)
		{
			selected=false;
			center=true;
			justify=false;
			text2="";
			widths=cw;
			x1=_x1;
			y1=_y1;
			x2=_x2;
			y2=_y2;
			text=_text;
			idx=_idx;
			columnName=new List<string>();
			columnValue=new List<float>();
			for(int a=0;a<cn.Length;a++)
			{
				columnName.Add(cn[a]);
			}
			for(int a=0;a<cv.Length;a++)
			{
				columnValue.Add(cv[a]);
			}

		}
		public Colour TextColour
		{
			get{return textColour;}
			set{textColour=value;}
		}
		/// <summary>
		/// Write-only setters for the vertical bounds.
		/// </summary>
		public int Y1
		{
			set{y1=value;}
		}
		public int Y2
		{
			set{y2=value;}
		}
		/// <summary>
		/// The setter swaps the list object, and Draw reads whichever list is current.
		/// </summary>
		public List<float> ColumnValues
		{
			get{return columnValue;}
			set{columnValue=value;}
		}

		/// <summary>
		/// Left edge of the column area, right-aligned 10 pixels inside x2. Each column except the
		/// last takes maxWidth+15 and the last takes maxWidth+10. Three names with widest 40 and
		/// x2=500 give totalSize 2*55+50=160 and start 330. Draw puts the first bar centre at start
		/// plus half of maxWidth+10, here 355. With no names the result is x2-5.
		/// </summary>
		public int ColumnStart
		{
			get
			{
				int maxWidth=0;
				Font f=FontManager.Instance.GetFont(@".\textures\font_default.png");
				for(int a=0;a<columnName.Count;a++)
				{
					int[] d =f.MeasureString(columnName[a]);
					if(d[0]>maxWidth)
					{
						maxWidth=d[0];
					}
				}

				int totalSize = (columnName.Count-1)*(maxWidth+15)+maxWidth+10;
				int start = x2-10-totalSize;

				return start;
			}
		}
		/// <summary>
		/// Width of one bar, maxWidth+10; it equals col2 in Draw when widths is null.
		/// </summary>
		public int ColumnWidth
		{
			get
			{
				int maxWidth=0;
				Font f=FontManager.Instance.GetFont(@".\textures\font_default.png");
				for(int a=0;a<columnName.Count;a++)
				{
					int[] d =f.MeasureString(columnName[a]);
					if(d[0]>maxWidth)
					{
						maxWidth=d[0];
					}
				}

				int col = maxWidth+10;

				return col;
			}
		}
		public bool Feed
		{
			get{return feed;}
			set{feed=value;}
		}
		/// <summary>
		/// Hides the parent's read-only Text with a settable one. Code holding a MenuList reference
		/// still uses the parent getter, which reads the same field.
		/// </summary>
		public string Text
		{
			get{return text;}
			set{text=value;}
		}
		/// <summary>
		/// Draws the frame, then the label, then the bars. The label is always left-aligned in
		/// textColour, whatever center, justify or disabled hold.
		/// </summary>
		public override void Draw ()
		{
			string colour;
			if(!selected&&MouseOver(SDL.MouseX,SDL.MouseY)&&feed)
			{
				colour="normal";
				float rightWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width;
				float leftWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topleft"].Frames[0].Width;
				// The frame grows 5 pixels left, 1 up and 1 down; all three are restored at the
				// end of the branch.
				x1-=5;
				y1--;
				y2++;
				Gl.glColor3f(hilight.Red,hilight.Green,hilight.Blue);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topleft", 0, x1, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topright", 0, x2 - rightWidth, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomright", 0, x2 - rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_top", 0, x1 + leftWidth, y1, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_top"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_bottom", 0, x1 + rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_bottom"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				y2--;
				y1++;
				x1+=5;
			}
			else if(selected)
			{
				colour="box";
				float rightWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width;
				float leftWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topleft"].Frames[0].Width;
				x1-=5;
				y1--;
				y2++;
				Gl.glColor3f(select.Red,select.Green,select.Blue);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topleft", 0, x1, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topright", 0, x2 - rightWidth, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomright", 0, x2 - rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_top", 0, x1 + leftWidth, y1, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_top"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_bottom", 0, x1 + rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_bottom"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				y2--;
				y1++;
				x1+=5;
			}

			string s = text;
			Font f=FontManager.Instance.GetFont(@".\textures\font_default.png");

			// Same baseline rule and four-way black outline as the parent's left-aligned branch.
			int[] dim = f.MeasureString(s);
			// Draw shadow text first
			Gl.glColor3f(0.0f, 0.0f, 0.0f);
			f.DrawString(x1+3-1,(y1+y2)/2+dim[1]/2,s,1);
			f.DrawString(x1+3+1,(y1+y2)/2+dim[1]/2,s,1);
			f.DrawString(x1+3,(y1+y2)/2+dim[1]/2-1,s,1);
			f.DrawString(x1+3,(y1+y2)/2+dim[1]/2+1,s,1);
			Gl.glColor3f(textColour.Red, textColour.Green, textColour.Blue);
			f.DrawString(x1+3,(y1+y2)/2+dim[1]/2,s,1);

			// Recomputes the widest name the same way ColumnStart does; both formulas must stay in
			// step or headings and bars drift apart.
			int maxWidth=0;
			for(int a=0;a<columnName.Count;a++)
			{
				int[] d =f.MeasureString(columnName[a]);
				if(d[0]>maxWidth)
				{
					maxWidth=d[0];
				}
			}

			// col is the step between bar centres, the bar width plus a 5-pixel gap. col2 is the
			// bar width, and start is the first bar's centre.
			int totalSize = (columnName.Count-1)*(maxWidth+15)+maxWidth+10;
			int col = maxWidth+15;
			int col2 = maxWidth+10;
			int start = x2-10-totalSize+col2/2;
			for(int a=0;a<columnValue.Count;a++)
			{
				// Skipped columns still advance start, so later bars keep their slots.
				if(columnValue[a]>0||always)
				{
					// With widths set, col and col2 are reloaded only for columns that are drawn;
					// a skipped column advances by the col last set.
					if(widths!=null)
					{
						col2=(int)widths[a]+10;
						col=(int)widths[a]+15;
					}

					// The outer bar is col2 wide, centred on start, and inset 4 pixels from the
					// top and bottom of the row.
					GameStateMenu.DrawButton5(start-col2/2,y1+4,start+col2/2,y2-4);
					// The inner fill is inset 4 pixels on each side and is (col2-8)*value pixels
					// wide, truncated. It is drawn only when that product is at least 8: col2=50
					// and value 0.2 give 8.4, drawn 8 wide, while value 0.15 gives 6.3 and is
					// skipped.
					if(columnValue[a]*(col2-8)>=8)
						GameStateMenu.DrawButton(start-col2/2 + 4, y1+8, start-col2/2 + 4 + (int)((col2-8)*columnValue[a]), y2-8);

					// Blending is switched off after each drawn column and stays off when Draw
					// returns.
					Gl.glDisable(Gl.GL_BLEND);
				}
				start+=col;
			}
		}
	}
}
