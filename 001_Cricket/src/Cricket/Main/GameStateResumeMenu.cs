/*
 * Lists the ".sv" saves of the active profile so the player can resume or erase one. CreateMenu
 * builds the arrow and text buttons and the visible rows from the files and names maps, rescanning
 * the folder only when files is null. selected holds the chosen row's position among all files as
 * text, and start holds the first visible row, shared with the track bar. LOAD runs straight from
 * ProcessInput without a dialog: a trial load into a throwaway GameInstance decides between
 * showing the incompatibility message and loading into the parent. RETURN and key 8 replace this
 * menu with the match menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Input;
using Utility.Graphics;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using System.IO;
using System.Diagnostics;


using Cricket.Main.GameObject;

namespace Cricket.Main
{
	public class GameStateResumeMenu : GameStateMenu
	{
		/// <summary>
		/// Text button indices start at 2 because 0 and 1 belong to the arrow image buttons, named
		/// in MenuOptions; ProcessInput switches on both enums.
		/// </summary>
		private enum Option
		{
			LOAD = 2,
			RETURN = 3,
			ERASE = 4
		}
		private enum MenuOptions { UP, DOWN }

		/// <summary>
		/// Position among all files, not among visible rows; it is passed to Int32.Parse wherever
		/// it is used, so it must always hold a valid integer.
		/// </summary>
		private string selected = "-1"; // not anything 
		/// <summary>
		/// Maps each save file's full path to its label; null forces a folder rescan.
		/// </summary>
		Dictionary<string, string> files;
		/// <summary>
		/// Maps each file's position in the scan (0, 1, 2, ...) to its path.
		/// </summary>
		Dictionary<int, string> names;
		private List<MenuOption> option;
		private List<MenuList> list;
		/// <summary>
		/// start is the first visible row, lidx the hovered visible row or -1, and error is 1 while
		/// the incompatibility message is shown.
		/// </summary>
		private int start, lidx, error;

		private Colour black = new Colour( 0.0f, 0.0f, 0.0f, 0.5f );
		public bool faded = true;

		/// <summary>
		/// Built on the first ProcessVisual call, once the file count and page size are known.
		/// </summary>
		private MenuTrackBar bar = null;

		public GameStateResumeMenu()
			: base()
		{
			this.selected = "-1";

			this.CreateMenu();
		}

		public void ProcessNone()

		{
		}

		/// <summary>
		/// Runs from the ERASE dialog. Overwrites the selected file with the line "EMPTY", which
		/// becomes its label; a failed write is ignored. Clearing files forces a rescan so the new
		/// label shows, while selected is kept.
		/// </summary>
		public void ProcessErase()
		{
			try {
				StreamWriter sw = new StreamWriter( this.names[ Int32.Parse( this.selected ) ] );
				sw.WriteLine( "EMPTY" );
				sw.Close();
			}
			catch ( Exception ) {
			}

			this.files = null;
			this.CreateMenu();
		}
	
		public void CreateMenu()
		{
			this.option = new List<MenuOption>();
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up" ) );
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );

			// Three 100-px buttons with 5-px gaps span 310 px, so starting 155 px left of centre
			// centres them.
			int x = OpenGL.Width / 2 - 155;
			option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "LOAD", (int)Option.LOAD, this.selected.CompareTo( "-1" ) == 0 ) );
			x += 105;
			option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "ERASE", (int)Option.ERASE, this.selected.CompareTo( "-1" ) == 0 ) );
			x += 105;
			option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", (int)Option.RETURN, false ) );

			if ( this.files == null ) {
				DirectoryInfo d = new DirectoryInfo( Game.APPFOLDER + "\\saves\\" + ProfileManager.Instance.ActiveProfile.Name.Replace( ' ', '_' ) );
				FileInfo[] fi = d.GetFiles();

				this.files = new Dictionary<string, string>();
				this.names = new Dictionary<int, string>();
				for ( int i = 0; i < fi.Length; i++ ) {
					if ( fi[ i ].Extension.CompareTo( ".sv" ) == 0 ) {
						string name = fi[ i ].FullName;
						StreamReader sr = new StreamReader( name );
						string data = sr.ReadLine() ?? "EMPTY";
						// Only the first line is shown for an erased save, which holds "EMPTY".
						// For any other save the second line is used as the label. A file with no
						// lines is shown as "EMPTY" too.
						if ( data.IndexOf( "EMPTY" ) == -1 )
							data = sr.ReadLine();
						sr.Close();

						this.files.Add( name, data );
						this.names.Add( this.files.Count - 1, name );
					}
				}
			}

			this.list = new List<MenuList>();
			int count = 0;
			int c = 0;

			Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			int[] size = f.MeasureString( "P" );
			// Rows fit between y=58 and 50 px above the bottom, each the glyph height plus 10 px;
			// at a height of 768 with a 20-px glyph, 660 / 30 = 22 rows.
			int max = ( OpenGL.Height - 58 - 50 ) / ( size[ 1 ] + 10 );
			foreach ( string i in this.files.Keys ) {
				// Only positions in [start, start + max) get a row, and c numbers the visible rows
				// from 0.
				if ( count >= this.start && count < this.start + max ) {
					f.MeasureString( i );

					MenuList ml = new MenuList( 35, 58 + c * ( size[ 1 ] + 10 ), OpenGL.Width - 60, 58 + ( c + 1 ) * ( size[ 1 ] + 10 ) - 2, this.files[ i ], c );
					ml.Center = false;
					if ( GameInstance.VERBOSE )
						GameInstance.NOPLn( "SEL: " + this.selected );
					// With nothing selected, "-1" parses to -1 and matches no row.
					if ( count == Int32.Parse( this.selected ) )
						ml.Selected = true;

					this.list.Add( ml );

					c++;
				}

				count++;
			}
		}

		/// <summary>
		/// While the error message is shown, a left click or any key press clears it, and no other
		/// input is handled that frame.
		/// </summary>
		public override void ProcessInput( float ms )
		{
			if ( this.error != 0 ) {
				if ( SDL.LeftButton || SDL.KeyPressed ) {
					this.error = 0;
					while ( SDL.LeftButton )
						SDL.Update();
				}

				return;
			}

			if ( this.error == 0 ) {
				this.selectedIdx = -1;
				for ( int i = 0; i < this.option.Count; i++ ) {
					if ( (this.option[ i ] ).MouseOver( SDL.MouseX, SDL.MouseY ) ) {
						this.selectedIdx = (this.option[ i ] ).Index;
						break;
					}
				}

				this.lidx = -1;
				for ( int i = 0; i < this.list.Count; i++ ) {
					if ( this.list[ i ].MouseOver( SDL.MouseX, SDL.MouseY ) ) {
						this.lidx = i;
						break;
					}
				}
			}

			if ( SDL.LeftButton && this.lidx != -1 && this.error == 0 ) {
				while ( SDL.LeftButton )
					SDL.Update();

				this.list[ this.lidx ].Selected = !this.list[ this.lidx ].Selected;

				if ( this.list[ this.lidx ].Selected ) {
					// lidx counts visible rows, so start is added to get the position among all
					// files.
					this.selected = ( this.start + this.lidx ) + "";
				}
				else {
					this.selected = "-1";
				}
				this.CreateMenu();
			}
			else if ( SDL.MouseClicked && SDL.LeftButton && this.selectedIdx != -1 && this.error == 0 ) {
				while ( SDL.LeftButton )
					SDL.Update();

				GameStateDialog gsd;
				switch ( this.selectedIdx ) {
					case (int)MenuOptions.UP:
						if ( this.start > 0 ) {
							this.start--;
							bar.SetValue( start );

							this.CreateMenu();
						}
						break;
					case (int)MenuOptions.DOWN:
						Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
						int[] size = f.MeasureString( "P" );
						int max = ( OpenGL.Height - 58 - 50 ) / ( size[ 1 ] + 10 );
						// Scrolling down stops once the last file is on the visible page.
						if ( this.start + max < this.files.Count ) {
							this.start++;
							bar.SetValue( start );
							this.CreateMenu();
						}
						break;
					case (int)Option.LOAD:
						// After reloading the player and team databases, the file is loaded with
						// Test set into a throwaway GameInstance. Any exception is logged when
						// verbose and sets error to 1, leaving the running game untouched.
						PlayerDescriptionManager.Instance.Load( Game.APPFOLDER + "\\data\\players.bdb" );
						TeamManager.Instance.Load( Game.APPFOLDER + "\\data\\teams.bdb" );
						Stack<GameState> gs = this.parent.State;
						GameInstance gi = new GameInstance();
						this.error = 0;
						try {
							gi.Test = true;
							gi.LoadGame( this.names[ Int32.Parse( this.selected ) ], true, GameInstance.PracticeMode.None );
							gi.Test = false;
						}
						catch ( Exception e ) {
							if ( GameInstance.VERBOSE )
								GameInstance.NOPLn( e.Message );

							if ( GameInstance.VERBOSE )
								GameInstance.NOPLn( e.StackTrace );

							this.error = 1;

							if ( OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE )
								GameInstance.NOPLn( e.StackTrace);
						}
						// The stack captured before the trial load is written back to
						// OptionsManager whether or not the load failed.
						OptionsManager.Instance.GameState = gs;
						if ( this.error != 1 ) {
							this.ModalRenderFadeOut( 120.0f );
							OptionsManager.Instance.Simulate = false;
							this.parent.LoadGame( this.names[ Int32.Parse( this.selected ) ], false, GameInstance.PracticeMode.None );
							this.parent.RemoveAllStates();
							// A negative inning number is raised to 0 so it can index
							// InningStatistics below.
							if ( this.parent.InningNumber < 0 )
								this.parent.InningNumber = 0;
							if ( this.parent.IsTournament || this.parent.IsSeries ) {
								// In a tournament or series, missing statistics or a current
								// inning where Batter1 and Batter2 both have length zero counts as
								// a match not yet begun.
								if ( this.parent.InningStatistics == null || this.parent.InningStatistics[ this.parent.InningNumber ] == null || this.parent.InningStatistics[ this.parent.InningNumber ].Batter1.Length == 0 && this.parent.InningStatistics[ this.parent.InningNumber ].Batter2.Length == 0 ) {
									this.parent.AddState( new GameStateTournamentView(), false );
									return;
								}
							}
							// A current over resumes at delivery choice unless the bowler's name
							// is "Player"; that case, or no current over, goes to bowler choice.
							if ( this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver != null && this.parent.Bowler.Name != "Player" ) {
								this.parent.AddState( new GameStateChooseDelivery(), false );
							}
							else {
								this.parent.AddState( new GameStateChooseBowler(), false );
							}
						}
						return;
					case (int)Option.RETURN:
						ModalRenderFadeOut( 120.0f );
						this.parent.RemoveState();
						// This menu is replaced by the match menu rather than just removed.
						this.parent.AddState( new GameStateMatchMenu(), false );
						return;
					case (int)Option.ERASE:
						gsd = new GameStateDialog( "WARNING!", "Are you sure you want to erase this game?",
							new GameStateDialog.ProcessFunction( this.ProcessErase ),
							new GameStateDialog.ProcessFunction( this.ProcessNone ) );
						gsd.Parent = this.Parent;
						this.parent.State.Push( gsd );
						return;
				}
			}
			else if ( SDL.LeftButton && this.error != 0 ) {
				while ( SDL.LeftButton )
					SDL.Update();

				this.error = 0;
			}

			if ( SDL.Key( 8 ) ) {
				this.parent.RemoveState();
				this.parent.AddState( new GameStateMatchMenu(), false );
			}
		}

		public override void ProcessVisual( float ms, float ms2 )
		{
			// While another state is on top of the stack, the loader is updated instead of drawing
			// this menu.
			if ( this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof( GameStateResumeMenu ) ) {
				Game.UpdateLoader( ms, true, 500, true );
				return;
			}

			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height,
				Colour.White, Colour.White, Colour.White, Colour.White );

			Gl.glColor3f( 1.0f, 1.0f, 1.0f );

			SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0,
				OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );

			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height,
				Game.black );

			Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );

			Colour c = new Colour( 0.05f, 0.31f, 0.38f, 0.6f );
			int[] size = f.MeasureString( "SAVED GAMES" );

			GameStateMenu.DrawHeader( "SELECT GAME TO RESUME" );
			OpenGL.DrawButton( 20, 50, OpenGL.Width - 20, OpenGL.Height - 50, c );

			for ( int i = 0; i < this.option.Count; ++i ) {
				this.option[ i ].Draw( this.selectedIdx, ms );
			}

			for ( int i = 0; i < this.list.Count; ++i ) {
				this.list[ i ].Draw();
			}

			size = f.MeasureString( "P" );
			int max = ( OpenGL.Height - 58 - 50 ) / ( size[ 1 ] + 10 );

			if ( this.bar == null )
				this.bar = new MenuTrackBar( OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, this.files.Keys.Count, 0, max );

			// Update returns -1 when the bar was not moved; otherwise it returns the new first
			// row, and the rows are rebuilt from it.
			int newPos = this.bar.Update();
			if ( newPos != -1 ) {
				this.start = newPos;
				CreateMenu();
			}
			this.bar.Draw();

			switch ( this.error ) {
				case 1:
					OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, this.black );
					string t = "The selected game is incompatible with this version of Cricket Heroes.";
					size = f.MeasureString( t );
					OpenGL.DrawButton( 50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c );
					Gl.glColor3f( 1.0f, 1.0f, 1.0f );
					f.DrawString( OpenGL.Width / 2 - size[ 0 ] / 2, OpenGL.Height / 2 + size[ 1 ] / 2, t, 0 );
					break;
			}
			
			Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, SDL.MouseX, SDL.MouseY );

			// The fade-in runs once, on the first frame drawn.
			if ( this.faded ) {
				this.faded = false;
				this.ModalRenderFadeIn( 120.0f );
			}
		}
	}
}
