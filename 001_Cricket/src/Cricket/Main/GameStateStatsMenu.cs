/*
 * Builds and runs the statistics menu, a set of buttons chosen by game mode, challenge status and
 * whether the match has ended. Each button except RETURN opens a scorecard or chart screen, which
 * is added to the parent as a new state. ProcessInput builds the layout through CreateMenu on its
 * first call. After that it hit-tests the mouse each frame, and on a click plays the exit
 * animation and either removes this state or adds the chosen screen. ProcessVisual draws the
 * background, header, buttons and cursor, and plays the entry animation whenever the animate flag
 * is set. The two methods share the option list and that flag.
 */
using System;
using System.Collections.Generic;
using Cricket.Main;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	/// <summary>
	///     GameStateStatsMenu.
	/// </summary>
	public class GameStateStatsMenu : GameStateMenu
	{
		private bool ingame;
		/// <summary>
		/// When true, MATCH OVERVIEW is left out, HIGHLIGHTS becomes selectable and the first
		/// layout estimate counts one row fewer.
		/// </summary>
		private bool end;
		/// <summary>
		/// Holds the Index value of the option under the cursor, not its list position, and is -1
		/// when there is none, so no click is acted on.
		/// </summary>
		private int mouseselect = -1;
		private List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Starts true so the first ProcessVisual plays the entry animation, and ProcessInput sets
		/// it again after rebuilding the layout.
		/// </summary>
		private bool animate = true;

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the <see cref="GameStateStatsMenu" /> class.
		/// </summary>
		public GameStateStatsMenu()
		{
			// Setting first makes the next ProcessInput build the layout before anything reads the
			// option list. This constructor leaves end false.
			this.first = true;
		}

		/// <summary>
		///     Initializes a new instance of the <see cref="GameStateStatsMenu" /> class.
		/// </summary>
		public GameStateStatsMenu( bool _ingame, bool _end )
		{
			this.first = true;
			this.ingame = _ingame;
			this.end = _end;
		}

		#endregion

		#region Method

		/// <summary>
		///     Creates the menu.
		/// </summary>
		private void CreateMenu()
		{
			// Clamps below the array length, then steps back past empty slots. For example,
			// InningNumber 3 with a length-2 array gives 1, and if slot 1 is null, 0.
			int innings = this.parent.InningNumber; //limit innings to number of innings in the game
			while (innings >= this.parent.InningStatistics.Length) innings--;
			while (innings > 0 && this.parent.InningStatistics[ innings ] == null) innings--;

			// A split game with SplitCount above zero reads inning 1, overriding the search above.
			if (this.parent.IsSplit && this.parent.SplitCount > 0) innings = 1;

			string facingBatter = null;
			int facing = this.parent.InningStatistics[ innings ].Facing;
			if (facing == 0) facingBatter = this.parent.InningStatistics[ innings ].Batter1;
			else facingBatter = this.parent.InningStatistics[ innings ].Batter2;

			this.option = new List<MenuOption>();
			// This first vertical estimate centres a column of rows below a 20-pixel top band: 8
			// rows in Test mode and 11 otherwise, one fewer at the end, rows 35 apart and 30 high.
			// With a height of 600, non-Test and not ended, y = 20 + 290 - 385 / 2 - 15 = 103.
			// Every y set here is replaced by one of the two layout passes below.
			int y = 20 + ( OpenGL.Height - 20 ) / 2 - ( ( this.parent.Mode == GameInstance.GameMode.Test ? 8 : 11 ) - ( this.end ? 1 : 0 ) ) * 35 / 2 - 30 / 2;
			// The number after each label is the Index that ProcessInput switches on, and the last
			// argument disables the button.
			this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "RETURN", 0, false ) );
			y += 35;
			this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "BATTING", 1, false ) );
			y += 35;
			this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "BOWLING", 2, false ) );
			y += 35;
			this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "PARTNERSHIP", 3, false ) );
			y += 35;
			if (this.parent.Mode != GameInstance.GameMode.Test)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "RUN RATE", 12, false ) );
				y += 35;
			}
			if (this.parent.Mode != GameInstance.GameMode.Test)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "WORM", 4, false ) );
				y += 35;
			}
			if (this.parent.Mode != GameInstance.GameMode.Test)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "MANHATTAN", 5, false ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				// Challenge games leave out WAGON WHEEL, SPIDER, OVER, PITCH MAP, INNING, BALL
				// SHAPE and HIGHLIGHTS. Of these, all but INNING and HIGHLIGHTS are disabled while
				// fastSim is set.
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "WAGON WHEEL", 6, this.parent.fastSim ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "SPIDER", 9, this.parent.fastSim ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "OVER", 10, this.parent.fastSim ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "PITCH MAP", 11, this.parent.fastSim ) );
				y += 35;
			}
			if (this.parent.Mode != GameInstance.GameMode.Test)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "OVER BREAKDOWN", 7, false ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "INNING", 13, false ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "BALL SHAPE", 14, this.parent.fastSim ) );
				y += 35;
			}
			if (this.end == false)
			{
				this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "MATCH OVERVIEW", 8, false ) );
				y += 35;
			}
			if (this.parent.IsChallenge == false) this.option.Add( new MenuOption( OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "HIGHLIGHTS", 100, !this.end ) );

			// Up to 16 buttons can be added: four fixed, four non-Test, seven non-challenge and
			// one before the end. A Test match outside a challenge, before the end, already
			// reaches 12 and so takes two columns.
			if (this.option.Count > 11) //if too many need to split into columns
			{
				//calc new size
				int numOptions = this.option.Count; //number of options
				int numberCols = 2; //let's use two columns
				// Integer division puts the extra button of an odd count in the second column, so
				// 13 options give 6 and 7.
				int numOptionsInCol = numOptions / numberCols; //number per columns

				// The block size is taken from the first button, 201 pixels wide plus a 5-pixel
				// gap. For 16 options, w = 206 + 201 = 407 and h = 7 * 36 + 31 = 283, which centre
				// the block on the OptionsManager screen size.
				int w = ( numberCols - 1 ) * ( this.option[ 0 ].x2 - this.option[ 0 ].x1 + 1 + 5 ) + ( this.option[ 0 ].x2 - this.option[ 0 ].x1 + 1 );
				int h = ( numOptionsInCol - 1 ) * ( this.option[ 0 ].y2 - this.option[ 0 ].y1 + 1 + 5 ) + ( this.option[ 0 ].y2 - this.option[ 0 ].y1 + 1 );

				int xstart = OptionsManager.Instance.Width / 2 - w / 2;
				int ystart = OptionsManager.Instance.Height / 2 - h / 2;
				int y0 = ystart;

				//split into separath columns
				List<List<int>> split_options_index = new List<List<int>>();
				int currcol = 0;
				for (int col = 0; col < numberCols; col++) split_options_index.Add( new List<int>() );
				// Options are laid out top to bottom, 5 pixels apart. After the last row of the
				// first column, y returns to the top and x moves one button width plus 5 to the
				// right.
				for (int i = 0; i < this.option.Count; i++)
				{
					split_options_index[ currcol ].Add( i );
					int oldw = this.option[ i ].x2 - this.option[ i ].x1 + 1;
					int oldh = this.option[ i ].y2 - this.option[ i ].y1 + 1;
					this.option[ i ].x1 = xstart;
					this.option[ i ].y1 = ystart;
					this.option[ i ].x2 = xstart + oldw;
					this.option[ i ].y2 = ystart + oldh;
					ystart += oldh + 5;
					if (i == numOptionsInCol - 1)
					{
						ystart = y0;
						xstart += oldw + 5;
						currcol++;
					}
				}

				//recenter
				int maxitems = 0;
				for (int r = 0; r < split_options_index.Count; r++) if (split_options_index[ r ].Count > maxitems) maxitems = split_options_index[ r ].Count;
				int numbercols = 0;
				for (int c = 0; c < split_options_index.Count; c++)
					if (split_options_index[ c ].Count == maxitems)
						numbercols++;
				w = ( numbercols - 1 ) * ( this.option[ 0 ].x2 - this.option[ 0 ].x1 + 1 + 5 ) + ( this.option[ 0 ].x2 - this.option[ 0 ].x1 + 1 );
				xstart = OptionsManager.Instance.Width / 2 - w / 2;
				// Returning here keeps the single-column pass below from overwriting the column
				// positions.
				return;
			}
			// In a single column the rows are recentred on the real count, and x positions are
			// kept. With a height of 600 and 9 options, the start is 20 + 290 - 310 / 2 = 155, so
			// rows sit at 155, 190 and onward.
			int y2 = 20 + ( OpenGL.Height - 20 ) / 2 - ( ( this.option.Count - 1 ) * 35 + 30 ) / 2;
			for (int i = 0; i < this.option.Count; i++)
			{
				this.option[ i ].y1 = y2;
				this.option[ i ].y2 = y2 + 30;
				y2 += 35;
			}
		}

		/// <summary>
		///     Processes the input.
		/// </summary>
		/// <param name="ms">The ms.</param>
		public override void ProcessInput( float ms )
		{
			if (this.first)
			{
				// The list must be filled before the hit test below reads it.
				this.CreateMenu(); 
				this.first = false;
			}
			// If the first button's left edge is negative once the entry animation has run, the
			// layout is rebuilt so the next ProcessVisual animates it in again.
			if (this.option[ 0 ].x1 < 0 && this.animate == false)
			{
				this.CreateMenu();
				this.animate = true;
			}
			// This is recomputed every call, and where options overlap the last one in the list
			// wins. Disabled options never report hover, so they can't be picked.
			this.mouseselect = -1;
			for (int i = 0; i < this.option.Count; i++)
				if (this.option[ i ].MouseOver( SDL.MouseX, SDL.MouseY ))
					this.mouseselect = this.option[ i ].Index;

			// Key code 8 leaves the menu at once, without the exit animation.
			if (SDL.Key( 8 ))
			{
				this.parent.RemoveState();
				return;
			}

			if (SDL.LeftButton && this.mouseselect != -1)
			{
				while (SDL.LeftButton) SDL.Update();
				// Each case plays the exit animation before changing state. Index 0 removes this
				// menu, and the other indices add a screen.
				switch (this.mouseselect)
				{
					case 0:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.RemoveState();
						break;
					case 1:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateBatsmanScorecard( false ), false );
						break;
					case 2:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateBowlerScorecard( false ), false );
						break;
					case 3:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStatePartnershipScorecard(), false );
						break;
					case 4:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateWormScorecard(), false );
						break;
					case 5:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateManhattanScorecard(), false );
						break;
					case 6:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateWagonWheel(), false );
						break;
					case 7:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateBreakdown(), false );
						break;
					case 8:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateMatchState( "MATCH STATE", false, true ), false );
						break;
					case 9:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateSpider(), false );
						break;
					case 10:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateDeliverySummary(), false );
						break;
					case 11:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStatePitchMap(), false );
						break;
					case 12:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateRunRateScorecard(), false );
						break;
					case 13:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateOverSummary(), false );
						break;
					case 14:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateBallState(), false );
						break;
					case 100:
						GameStateMenu.AnimateOut( this.option, this.ProcessVisual );
						this.parent.AddState( new GameStateInGameHighlights(), false );
						break;
				}
			}
		}

		/// <summary>
		///     Processes the visual.
		/// </summary>
		/// <param name="ms">The ms.</param>
		public override void ProcessVisual( float ms, float ms2 )
		{
			// Draws a white background, the logo centred at 833 by 644, then a full-screen
			// Game.black box over both.
			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White );
			Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );
			OpenGL.DrawBox( 0.0f, 0.0f, OpenGL.Width, OpenGL.Height, Game.black );
			Font font = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			Colour shadowColour = new Colour( 0.05f, 0.31f, 0.38f, 0.6f );
			Colour focusColour = new Colour( 0.0f, 0.69f, 0.73f, 0.0f );
			int[] size = font.MeasureString( "STATISTICS" );
			GameStateMenu.DrawHeader( "STATISTICS" );
			for (int i = 0; i < this.option.Count; i++)
				this.option[ i ].Draw( this.mouseselect, ms );

			//draw the mouse cursor
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, SDL.MouseX, SDL.MouseY );

			if (this.animate)
			{
				// The flag is cleared before AnimateIn, which receives ProcessVisual as a
				// callback, so any call back into this method doesn't restart the animation.
				this.animate = false;
				GameStateMenu.AnimateIn( this.option, this.ProcessVisual );
			}
		}

		#endregion
	}
}
