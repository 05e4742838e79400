/*
 * Draws one menu entry as a rectangle on screen and reports whether the mouse is inside it. The
 * public bounds x1, y1, x2 and y2 drive both the hit test and the drawing. Draw calls MouseOver
 * while it runs, so drawing an entry also performs the hit test and can play the click sound. Draw
 * first paints a nine-slice frame from the "gui" sprite sheet when the entry is hovered or
 * selected, then paints the label with a one-pixel black outline. The constructors choose between
 * a centred label and a left-aligned label made of text2, a space, then text.
 */
using System;
using Utility.Input;
using Tao.OpenGl;
using Utility.Graphics;

namespace Cricket.Main
{
	using Resources.Fonts;
	using Resources.Sprites;

	public class MenuList
	{
		/// <summary>
		/// hilight tints the hover frame and select tints the selected frame. Draw passes them to
		/// glColor3f, so their fourth component has no effect there.
		/// </summary>
		protected static Colour normal= new Colour(0.05f,0.31f,0.38f,.6f);
		protected static Colour hilight= new Colour(0.75f,0.75f,0.75f,0);
		protected static Colour select= new Colour(0.73f,0.69f,0,0);

		/// <summary>
		/// When true, Draw paints the "box" frame and never calls MouseOver, because the &amp;&amp;
		/// in Draw stops at !selected.
		/// </summary>
		protected bool selected;
		/// <summary>
		/// Relative path of the sound MouseOver plays on a click inside the bounds.
		/// </summary>
		protected string sound = ".\\sounds\\list.ogg";

		public bool Selected
		{
			get{return selected;}
			set{selected=value;}
		}
		/// <summary>
		/// Centres the label horizontally within the bounds; Draw ignores it when justify is true.
		/// </summary>
		protected bool center;
		protected string text;
		protected string text2;
		/// <summary>
		/// When true, Draw writes text2, a space and text as one string from the left edge.
		/// </summary>
		protected bool justify;
		protected int idx;
		/// <summary>
		/// Screen rectangle; MouseOver treats every edge as inside. Draw shifts x1 and y1 while
		/// framing and restores them before the label is drawn.
		/// </summary>
		public int x1,y1,x2,y2;
		/// <summary>
		/// Only turns the label grey. MouseOver still reports hits and plays the sound.
		/// </summary>
		protected bool disabled;

		/// <summary>
		/// Leaves every field at its C# default: zero bounds, null text and text2, and center and
		/// justify false, so Draw takes the left-aligned branch.
		/// </summary>
		public MenuList()
		{
		}
		/// <summary>
		/// Centred single label, enabled, with text2 empty.
		/// </summary>
		public MenuList(int _x1,int _y1,int _x2, int _y2,string _text,int _idx)
		{
			selected=false;
			center=true;
			justify=false;
			text2="";
			x1=_x1;
			y1=_y1;
			x2=_x2;
			y2=_y2;
			text=_text;
			idx=_idx;
		} 
		/// <summary>
		/// Same as the previous constructor, with disabled taken from _d.
		/// </summary>
		public MenuList(int _x1,int _y1,int _x2, int _y2,string _text,int _idx,bool _d)
		{
			disabled=_d;
			selected=false;
			center=true;
			justify=false;
			text2="";
			x1=_x1;
			y1=_y1;
			x2=_x2;
			y2=_y2;
			text=_text;
			idx=_idx;
		} 
		/// <summary>
		/// Left-aligned label drawn as text2, a space, then text; center is turned off and justify
		/// on.
		/// </summary>
		public MenuList(int _x1, int _y1, int _x2, int _y2, string _text, string _text2, int _idx)
		{
			selected = false;
			center = false;
			justify = true;
			text2 = _text2;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			text = _text;
			idx = _idx;
		}
		/// <summary>
		/// Same as the previous constructor, with disabled taken from _d.
		/// </summary>
		public MenuList(int _x1, int _y1, int _x2, int _y2, string _text, string _text2, int _idx, bool _d)
		{
			selected = false;
			center = false;
			justify = true;
			text2 = _text2;
			disabled = _d;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			text = _text;
			idx = _idx;
		}
		public int Index
		{
			get{return idx;}
			set{idx=value;}
		}

		/// <summary>
		/// Tests whether the point lies in the rectangle, edges included. If it does, the left
		/// button is down and sound volume exceeds 0.01, the sound plays as a side effect. It plays
		/// on every call meeting those conditions, including each Draw while the button is held.
		/// The return value ignores the button and the volume.
		/// </summary>
		public bool MouseOver(int mx, int my)
		{
			if(mx>=x1 && my>=y1 && mx<=x2 && my<=y2&&
				SDL.LeftButton&&
				Main.GameObject.OptionsManager.Instance.SoundVolume>0.01)
			{
					GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(sound,Main.GameObject.OptionsManager.Instance.SoundVolume,false);
			}
			return (mx>=x1&&my>=y1&&mx<=x2&&my<=y2);
		}

		public string Text
		{
			get{return text;}
		}
		public bool Center
		{
			get{return center;}
			set{center=value;}
		}
		public bool Disabled
		{
			get{return disabled;}
		}
		/// <summary>
		/// Paints the frame, then the label. An unselected entry under the mouse gets "normal"
		/// sprites tinted hilight. A selected entry gets "box" sprites tinted select. Any other
		/// entry gets no frame.
		/// </summary>
		public virtual void Draw()
		{
			string colour;
			if(!selected&&MouseOver(SDL.MouseX,SDL.MouseY))
			{
				colour="normal";
				float rightWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width;
				float leftWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topleft"].Frames[0].Width;
				// Grow the frame 5 pixels left and 1 up; this is undone at the end of the branch
				// so the label keeps the original bounds.
				y1--;
				x1-=5;
				Gl.glColor3f(hilight.Red,hilight.Green,hilight.Blue);
				// Nine-slice layout: the corners are drawn at native size and the edges and middle
				// are stretched between them. The middle and side pieces are inset by the
				// top-right corner's width and height.
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topleft", 0, x1, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_topright", 0, x2 - rightWidth, y1);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", colour + "_bottomright", 0, x2 - rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_top", 0, x1 + leftWidth, y1, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_top"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_bottom", 0, x1 + rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_bottom"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", colour + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Height);
				y1++;
				x1+=5;
			}
			else if(selected)
			{
				// Same layout as the hover frame, using the "box" sprite set and the select tint.
				colour="box";
				float rightWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topright"].Frames[0].Width;
				float leftWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[colour + "_topleft"].Frames[0].Width;
				y1--;
				x1-=5;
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
				y1++;
				x1+=5;
			}

			string s = text;
			// The font is looked up by path on every Draw.
			Font f=FontManager.Instance.GetFont(@".\textures\font_default.png");

			int[] dim;
			if(!justify)
			{
				if(!center)
				{
					dim= f.MeasureString(s);
					// Draw shadow text first
					Gl.glColor3f(0.0f, 0.0f, 0.0f);
					// The baseline y is the vertical middle plus half the text height, using
					// integer division: y1=50, y2=80 and height 12 give 65+6=71. The left edge
					// sits 3 pixels inside x1. Four black copies shifted one pixel left, right, up
					// and down form an outline, and the coloured string is drawn last so it lies
					// on top.
					f.DrawString(x1+3-1,(y1+y2)/2+dim[1]/2,s,1);
					f.DrawString(x1+3+1,(y1+y2)/2+dim[1]/2,s,1);
					f.DrawString(x1+3,(y1+y2)/2+dim[1]/2-1,s,1);
					f.DrawString(x1+3,(y1+y2)/2+dim[1]/2+1,s,1);
					Gl.glColor3f(1.0f, 1.0f, 1.0f);
					if(disabled)
					{
						// Disabled entries replace the white with grey before the final pass.
						Gl.glColor3f(0.5f,0.5f,0.5f);
					}
					f.DrawString(x1+3,(y1+y2)/2+dim[1]/2,s,1);
				}
				else
				{
					dim= f.MeasureString(s);
					// Draw shadow text first
					Gl.glColor3f(0.0f, 0.0f, 0.0f);
					// Horizontal centre is the midpoint minus half the measured width: x1=100,
					// x2=300 and width 60 give 200-30=170. The outline copies shift from there.
					f.DrawString((x2+x1)/2-dim[0]/2 - 1,(y1+y2)/2+dim[1]/2,s,1);
					f.DrawString((x2+x1)/2-dim[0]/2 + 1,(y1+y2)/2+dim[1]/2,s,1);
					f.DrawString((x2+x1)/2-dim[0]/2,(y1+y2)/2+dim[1]/2 - 1,s,1);
					f.DrawString((x2+x1)/2-dim[0]/2,(y1+y2)/2+dim[1]/2 + 1,s,1);
					Gl.glColor3f(1.0f, 1.0f, 1.0f);
					if(disabled)
					{
						Gl.glColor3f(0.5f,0.5f,0.5f);
					}
					f.DrawString((x2+x1)/2-dim[0]/2,(y1+y2)/2+dim[1]/2,s,1);
				}
			}
			else
			{
				// The prefix and label are measured and drawn as one string; an empty text2 still
				// leaves a leading space.
				dim=f.MeasureString(text2+" "+s);
				// Draw shadow text first
				Gl.glColor3f(0.0f, 0.0f, 0.0f);
				f.DrawString(x1+3-1,(y1+y2)/2+dim[1]/2,text2+" "+s,1);
				f.DrawString(x1+3+1,(y1+y2)/2+dim[1]/2,text2+" "+s,1);
				f.DrawString(x1+3,(y1+y2)/2+dim[1]/2-1,text2+" "+s,1);
				f.DrawString(x1+3,(y1+y2)/2+dim[1]/2+1,text2+" "+s,1);
				Gl.glColor3f(1.0f, 1.0f, 1.0f);
				if(disabled)
				{
					Gl.glColor3f(0.5f,0.5f,0.5f);
				}
				f.DrawString(x1+3,(y1+y2)/2+dim[1]/2,text2+" "+s,1);
			}
		}
	}
}
