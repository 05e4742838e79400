	/*
	 * A clickable menu button: an inclusive screen rectangle with a label, an optional value, and
	 * disabled, editing and highlight flags. Menu states call MouseOver each frame to find the
	 * hovered option, and that call also plays the button sound while the left button is held.
	 * They then compare Index to decide what a click does. Draw renders a nine-slice frame from
	 * the gui sprite sheet and lays the select frame over it, with an opacity that fades toward
	 * the hovered state. It then writes an outlined label, either centred or left-aligned.
	 */
	using System;
	using Cricket.Main;
	using Cricket.Main.GameObject;
	using GameEngine.Resources.Sound;
	using Resources.Sprites;
	using Resources.Fonts;
	using Tao.OpenGl;
	using Utility.Graphics;
	using Utility.Input;

	namespace Cricket.Main
{
	/// <summary>
	///     MenuOption.
	/// </summary>
	public class MenuOption
	{
		/// <summary>
		/// When set on an enabled option, Draw tints the frame red and uses the box sprite set
		/// instead of normal.
		/// </summary>
		private bool light;
		public Boolean Light
		{
			get { return this.light; }
			set { this.light = value; }
		}

		/// <summary>
		/// Makes MouseOver report false wherever the cursor is, and skips the click sound.
		/// </summary>
		public bool disableHover = false;

		#region variables

		/// <summary>
		/// Played by MouseOver on a press over an enabled option.
		/// </summary>
		protected string sound = ".\\sounds\\button.ogg";
		/// <summary>
		/// A disabled option never reports hover, is drawn grey and has its highlight fade reset to
		/// zero.
		/// </summary>
		protected bool disabled;
		/// <summary>
		/// While true, Draw appends a bar after the text.
		/// </summary>
		protected bool editing;
		/// <summary>
		/// True from the label-only constructor and false from the one taking a value; it picks
		/// centred or left-aligned text.
		/// </summary>
		protected bool centered;
		protected string text;
		/// <summary>
		/// Shown after the label as text, colon, value when not empty. The exact value "*" draws
		/// the text red.
		/// </summary>
		protected string value;
		/// <summary>
		/// The identifier the owning menu compares against. GameStateStatsMenu uses values such as
		/// 12 or 100 rather than list positions.
		/// </summary>
		protected int index;
		/// <summary>
		/// Bounds are inclusive on both sides in MouseOver. Menus move buttons by rewriting these
		/// fields directly.
		/// </summary>
		public int x1;
		public int y1;
		public int x2;
		public int y2;
		public static Colour normal = new Colour( 0.05f, 0.31f, 0.38f, 0.6f );
		public static Colour select = new Colour( 0.0f, 0.69f, 0.73f, 0.0f );
		public static Colour disable = new Colour( 0.5f, 0.5f, 0.5f, 0.0f );
		/// <summary>
		/// Opacity of the select overlay, which Draw keeps between 0 and 1.
		/// </summary>
		protected float transition;
		protected float alpha;
		protected bool selectable;

		/// <summary>
		///     The option's index under the name the subclasses use.
		/// </summary>
		protected int idx
		{
			get { return this.index; }
			set { this.index = value; }
		}

		/// <summary>
		///     Option indices of the format and bat/field menus.
		/// </summary>
		public enum Option
		{
			Return, SlogFormat, BeachFormat, HongKongSixesFormat, T20Format, OneDayFormat, Pro40, Pro45, Split,
			TestFormat, TestSeriesTwoDays, TestSeriesThreeDays, TestSeriesFourDays, Bat, Field
		}

		#endregion

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the <see cref="MenuOption" /> class.
		/// </summary>
		public MenuOption()
		{
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="MenuOption" /> class.
		/// </summary>
		/// <param name="_text">The text.</param>
		/// <param name="_idx">The index.</param>
		public MenuOption( int _x1, int _y1, int _x2, int _y2, string _text, int _idx, bool _d = false )
		{
			// The optional flag lets a menu add a greyed-out button. Value stays null, so no
			// suffix is drawn.
			this.disabled = _d;
			this.editing = false;
			this.centered = true;
			this.x1 = _x1;
			this.y1 = _y1;
			this.x2 = _x2;
			this.y2 = _y2;
			this.text = _text;
			this.index = _idx;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="MenuOption" /> class.
		/// </summary>
		/// <param name="_text">The text.</param>
		/// <param name="_idx">The index.</param>
		public MenuOption( int _x1, int _y1, int _x2, int _y2, string _text, string _value, int _idx )
		{
			// Options made with a value start enabled and left-aligned, so label and value read
			// from the left edge.
			this.disabled = false;
			this.editing = false;
			this.centered = false;
			this.x1 = _x1;
			this.y1 = _y1;
			this.x2 = _x2;
			this.y2 = _y2;
			this.text = _text;
			this.index = _idx;
			this.value = _value;
		}

		#endregion

		#region Method

		public string Text
		{
			get { return this.text; }
		}

		public bool Editing
		{
			get { return this.editing; }
			set { this.editing = value; }
		}

		public bool Disabled
		{
			get { return this.disabled; }
			set { this.disabled = value; }
		}

		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Read-only here, though subclasses can still change the field through idx.
		/// </summary>
		public int Index
		{
			get { return this.index; }
		}

		/// <summary>
		///     Mouses the over.
		/// </summary>
		/// <param name="mx">The mx.</param>
		/// <param name="my">The my.</param>
		public virtual bool MouseOver( int mx, int my )
		{
			// Checked first, so an option with hover turned off neither plays the sound nor
			// reports hover.
			if (this.disableHover)
			{
				return false;
			}

			// The sound plays from inside the hit test. Each call made while the left button is
			// held over an enabled option plays it, but only when the volume is above 0.01.
			if (this.disabled == false && mx >= this.x1 && my >= this.y1 && mx <= this.x2 && my <= this.y2 && SDL.LeftButton && OptionsManager.Instance.SoundVolume > 0.01)
			{
				SoundManager.Instance.PlaySound( this.sound, OptionsManager.Instance.SoundVolume, false );
			}
			// Same inclusive test without the button check. An option from x 300 to 500 accepts
			// every x from 300 to 500, both ends included.
			return this.disabled == false && mx >= this.x1 && my >= this.y1 && mx <= this.x2 && my <= this.y2;
		}

		/// <summary>
		///     Draws the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public virtual void Draw( int index, float ms )
		{
			// The index argument is the Index of the hovered option, or -1 when none is hovered,
			// and ms is the frame time. spritebase names the frame set and spriteselect the
			// overlay set.
			string spritebase = "normal";
			string spriteselect = "select";

			if (this.disabled)
				this.transition = 0.0f;
			else if (this.index == index)
			{
				// Fades in at 0.025 per millisecond, so a full fade takes 40 ms. With 16 ms frames
				// the value goes 0.4, 0.8, then 1.0. Moving off the option fades it out at the
				// same rate.
				this.transition += ms * 0.025f;
				if (this.transition > 1.0f)
					this.transition = 1.0f;
			}
			else
			{
				this.transition -= ms * 0.025f;
				if (this.transition < 0.0f)
					this.transition = 0.0f;
			}

			// Sets the tint for the frame sprites: grey when disabled, red with the box set when
			// lit. Otherwise the current GL colour is left as it is.
			if (disabled)
			{
				Gl.glColor3f(0.5f, 0.5f, 0.5f);
			}
			else if (this.light == true)
			{
				Gl.glColor3f(1f, 0f, 0f);
				spritebase = "box";
			}

			// cw is the top-right corner's width and ch is the top-left corner's width. The edges
			// are stretched between them so the frame fits any rectangle size.
			float cw = SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width;
			float ch = SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topleft" ].Frames[ 0 ].Width;

			// Nine-slice frame: the corners keep their own size, top and bottom edges stretch
			// across, and left and right edges stretch down. The middle fills what remains, inset
			// by the top-right corner's size.
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", spritebase + "_topleft", 0, this.x1, this.y1 );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", spritebase + "_topright", 0, this.x2 - cw, this.y1 );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", spritebase + "_bottomleft", 0, this.x1, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", spritebase + "_bottomright", 0, this.x2 - cw, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSpriteScale2D( "gui", spritebase + "_top", 0, this.x1 + ch, this.y1, this.x2 - this.x1 - ch - cw, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_top" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSpriteScale2D( "gui", spritebase + "_bottom", 0, this.x1 + cw, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height, this.x2 - this.x1 - ch - cw, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_bottom" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSpriteScale2D( "gui", spritebase + "_middle", 0, this.x1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height, this.x2 - this.x1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSpriteScale2D( "gui", spritebase + "_left", 0, this.x1, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSpriteScale2D( "gui", spritebase + "_right", 0, this.x2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spritebase + "_topright" ].Frames[ 0 ].Height );

			// The same nine pieces from the select set are drawn with transition as their opacity,
			// so the highlight fades over the base frame rather than switching on.
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlpha2( "gui", spriteselect + "_topleft", 0, this.x1, this.y1, this.transition );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlpha2( "gui", spriteselect + "_topright", 0, this.x2 - cw, this.y1, this.transition );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlpha2( "gui", spriteselect + "_bottomleft", 0, this.x1, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlpha2( "gui", spriteselect + "_bottomright", 0, this.x2 - cw, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlphaScale2( "gui", spriteselect + "_top", 0, this.x1 + ch, this.y1, this.transition, this.x2 - this.x1 - ch - cw, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_top" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlphaScale2( "gui", spriteselect + "_bottom", 0, this.x1 + cw, this.y2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition, this.x2 - this.x1 - ch - cw, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_bottom" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlphaScale2( "gui", spriteselect + "_middle", 0, this.x1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Width, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition, this.x2 - this.x1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlphaScale2( "gui", spriteselect + "_left", 0, this.x1, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2DAlphaScale2( "gui", spriteselect + "_right", 0, this.x2 - SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Width, this.y1 + SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height, this.transition, SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Width, this.y2 - this.y1 - 2.0f * SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ spriteselect + "_topright" ].Frames[ 0 ].Height );
            
                Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			Font font = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );

			// Builds the shown string: text "OVERS" with value "20" while editing gives "OVERS:
			// 20|".
			string drawtext = this.text;
			if (this.value != null && this.value.Length > 0)
				drawtext = drawtext + ": " + this.value;

			if (this.editing == true)
				drawtext += "|";

			if (this.centered == false)
			{
				// Left-aligned text starts 8 pixels in, with its baseline half the measured
				// height, size[1], below the vertical centre.
				int[] size = font.MeasureString( drawtext );
				// Four black copies offset one pixel left, right, up and down form an outline
				// before the main copy is drawn on top.
				Gl.glColor3f( 0.0f, 0.0f, 0.0f );
				font.DrawString( this.x1 + 8 - 1, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
				font.DrawString( this.x1 + 8 + 1, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
				font.DrawString( this.x1 + 8, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2 - 1, drawtext, 1 );
				font.DrawString( this.x1 + 8, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2 + 1, drawtext, 1 );
				// Only the exact value "*" turns the main text red; every other string draws
				// white.
				if (this.value != null && this.value.CompareTo( "*" ) == 0)
					Gl.glColor3f( 1.0f, 0.0f, 0.0f );
				else
					Gl.glColor3f( 1.0f, 1.0f, 1.0f );
				font.DrawString( this.x1 + 8, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
			}
			else
			{
                // Centred x is the middle less half the measured width. For x1 300, x2 500 and a
                // width of 80, x = 400 - 40 = 360.
                int[] size = font.MeasureString( drawtext );
                Gl.glColor3f( 0.0f, 0.0f, 0.0f );
				font.DrawString( ( this.x2 + this.x1 ) / 2 - size[ 0 ] / 2 - 1, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
				font.DrawString( ( this.x2 + this.x1 ) / 2 - size[ 0 ] / 2 + 1, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
				font.DrawString( ( this.x2 + this.x1 ) / 2 - size[ 0 ] / 2, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2 - 1, drawtext, 1 );
				font.DrawString( ( this.x2 + this.x1 ) / 2 - size[ 0 ] / 2, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2 + 1, drawtext, 1 );
				if (this.value != null && this.value.CompareTo( "*" ) == 0)
					Gl.glColor3f( 1.0f, 0.0f, 0.0f );
				else
					Gl.glColor3f( 1.0f, 1.0f, 1.0f );
				font.DrawString( ( this.x2 + this.x1 ) / 2 - size[ 0 ] / 2, ( this.y1 + this.y2 ) / 2 + size[ 1 ] / 2, drawtext, 1 );
			}
		}

		#endregion
	}
}
