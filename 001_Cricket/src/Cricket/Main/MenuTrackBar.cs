/*
 * A slider or scrollbar whose thumb spans from value to value plus size within the range min to
 * max. The rectangle sets the orientation for both dragging and drawing: wider than tall means
 * horizontal, otherwise vertical. Callers poll Update each frame for a new value and call Draw to
 * render the track and thumb.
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
	///     MenuTrackBar.
	/// </summary>
	public class MenuTrackBar
	{
		public int x1;
		public int y1;
		public int x2;
		public int y2;
		public int min;
		public int max;

		/// <summary>
		/// Start of the thumb; Update keeps it between min and max - size.
		/// </summary>
		private int value;
		private int size;
		private string sound = ".\\sounds\\click.ogg";

		#region Constructor

		/// <summary>
		///     Initializes a new instance of the <see cref="MenuTrackBar" /> class.
		/// </summary>
		public MenuTrackBar( int _x1, int _y1, int _x2, int _y2, int m1, int m2, int v, int s )
		{
			// The thumb can't be longer than max, so max 100 with size 150 gives 100.
			this.size = Math.Min( m2, s );
			this.x1 = _x1;
			this.y1 = _y1;
			this.x2 = _x2;
			this.y2 = _y2;
			this.min = m1;
			this.max = m2;
			this.value = v;
		}

		#endregion

		#region Method

		/// <summary>
		///     Mouses the over.
		/// </summary>
		/// <param name="mx">The mx.</param>
		/// <param name="my">The my.</param>
		public virtual bool MouseOver( int mx, int my )
		{
			return mx >= this.x1 && my >= this.y1 && mx <= this.x2 && my <= this.y2;
		}

		/// <summary>
		///     Updates the value from the mouse position.
		/// </summary>
		public int Update()
		{
			// Returns -1 unless the left button is down inside the bar, so callers treat -1 as no
			// change.
			if (this.MouseOver( SDL.MouseX, SDL.MouseY ) && SDL.LeftButton)
			{
				if (this.x2 - this.x1 > this.y2 - this.y1)
				{
					// Maps the pointer's offset along the bar onto the range, then clamps so the
					// thumb's end stays within max. With x from 100 to 300, range 0 to 100 and
					// size 10, x 250 gives 75, while x 300 gives 100, which is clamped to 90.
					this.value = ( int ) ( ( float ) ( SDL.MouseX - this.x1 ) / ( float ) ( this.x2 - this.x1 ) * ( this.max - this.min ) + this.min );
					this.value = Math.Min( this.value, this.max - this.size );
					this.value = Math.Max( this.value, this.min );
				}
				else
				{
					this.value = ( int ) ( ( float ) ( SDL.MouseY - this.y1 ) / ( float ) ( this.y2 - this.y1 ) * ( this.max - this.min ) + this.min );
					this.value = Math.Min( this.value, this.max - this.size );
					this.value = Math.Max( this.value, this.min );
				}
				return this.value;
			}
			return -1;
		}

		public void SetMin( int v )
		{
			this.min = v;
		}

		public void SetMax( int v )
		{
			this.max = v;
		}

		public void SetSize( int v )
		{
			this.size = v;
		}

		/// <summary>
		///     Sets the value.
		/// </summary>
		/// <param name="v">The v.</param>
		public void SetValue( int v )
		{
			this.value = v;
			// Clamps the lower end to 0, not to min, and the upper end to max - size.
			this.value = Math.Max( 0, Math.Min( this.value, this.max - this.size ) );
		}
		private static global::Utility.Graphics.Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
		private static global::Utility.Graphics.Colour select = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

		/// <summary>
		///     Draws the track bar.
		/// </summary>
		public void Draw()
		{
			GameStateMenu.DrawButton3( this.x1, this.y1, this.x2, this.y2 );

			int dbx1 = -1;
			int dby1 = -1;
			int dbx2 = -1;
			int dby2 = -1;

			if (this.x2 - this.x1 > this.y2 - this.y1)
			{
				// The thumb's ends in pixels sit inside a 2-pixel inset. They come from value and
				// from value plus size, with size capped by max.
				dbx1 = ( int ) ( this.x1 + 2 + ( this.x2 - this.x1 - 4 ) * ( ( float ) ( this.value - this.min ) / ( float ) ( this.max - this.min ) ) );
				dbx2 = ( int ) ( this.x1 + 2 + ( this.x2 - this.x1 - 4 ) * ( ( float ) ( this.value + Math.Min( this.max, this.size ) - this.min ) / ( float ) ( this.max - this.min ) ) );
				dby1 = this.y1 + 2;
				dby2 = this.y2 - 2;
			}
			else
			{
				dbx1 = this.x1 + 2;
				dbx2 = this.x2 - 2;
				dby1 = ( int ) ( this.y1 + 2 + ( this.y2 - this.y1 - 4 ) * ( ( float ) ( this.value - this.min ) / ( float ) ( this.max - this.min ) ) );
				dby2 = ( int ) ( this.y1 + 2 + ( this.y2 - this.y1 - 4 ) * ( ( float ) ( this.value + Math.Min( this.max, this.size ) - this.min ) / ( float ) ( this.max - this.min ) ) );
			}
			// The thumb is widened to at least 10 pixels along x, in both orientations.
			int w = dbx2 - dbx1 + 1;
			if (w < 10) w = 10;
			dbx2 = dbx1 + w;
			GameStateMenu.DrawButton5( dbx1, dby1, dbx2, dby2 );
		}

		#endregion
	}
}
