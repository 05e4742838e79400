/*
 * Lists the ".sv" save files in the active profile's save folder and lets the player save the
 * current game over one, load one or erase one, each after a confirmation dialog. CreateMenu
 * builds the buttons and the visible rows from the files and names maps, and rescans the folder
 * only when files is null. selected holds the chosen row's position among all files, and start
 * holds the first visible row, which the track bar also moves. ProcessInput turns clicks into
 * scrolling, selection or dialogs, and the dialogs' callbacks act on names[selected]. A failed
 * trial load sets error to 1, which shows a message until the next click.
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


using Cricket.Main.GameObject;

namespace Cricket.Main
{
	class GameStateFileMenu : GameStateMenu
	{
		/// <summary>
		/// UP and DOWN match the indices 0 and 1 given to the arrow image buttons, and the others
		/// are passed as each text button's index, so ProcessInput can switch on selectedIdx
		/// directly.
		/// </summary>
		private enum Option
		{
			UP = 0,
			DOWN = 1,
			SAVE = 2,
			LOAD = 3,
			RETURN = 4,
			ERASE = 5
		}

		/// <summary>
		/// Position among all files, not among visible rows, kept as text; it is passed to
		/// Int32.Parse wherever it is used, so it must always hold a valid integer.
		/// </summary>
		private string selected = "-1"; // not anything 
		/// <summary>
		/// Maps each save file's full path to the label shown for it; setting it to null makes the
		/// next CreateMenu rescan the folder.
		/// </summary>
		Dictionary<string, string> files;
		/// <summary>
		/// Maps each file's position in the scan (0, 1, 2, ...) to its path; selected is looked up
		/// here.
		/// </summary>
		Dictionary<int, string> names;
		private List<MenuOption> option;
		private List<MenuList> list;
		/// <summary>
		/// start is the first visible row, lidx the hovered visible row or -1, and error is 1 while
		/// the incompatibility message is shown.
		/// </summary>
		private int start, lidx, error;

		/// <summary>
		/// Half-transparent black laid over the whole menu behind the error message.
		/// </summary>
		private Colour black = new Colour( 0.0f, 0.0f, 0.0f, 0.5f );
		public bool faded = true;

		/// <summary>
		/// Built on the first ProcessVisual call, once the file count and page size are known.
		/// </summary>
		private MenuTrackBar bar = null;

		public GameStateFileMenu()
			: base()
		{
			this.selected = "-1";

			this.CreateMenu();
		}

		/// <summary>
		/// Overwrites the selected file with the single line "EMPTY", which CreateMenu then shows
		/// as its label; a failed write is ignored. Clearing files makes CreateMenu reread the
		/// folder, while selected is kept.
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

		public void ProcessNone()
		{
		}

		/// <summary>
		/// Runs from the SAVE dialog. With highlight saving on and a current inning present, the
		/// replay suite is closed and reopened on that inning's replay file with FileMode.Create,
		/// so that file is started anew. The game is then written to the selected path, the state
		/// stack is cleared, and the next state is chosen from the saved inning.
		/// </summary>
		public void ProcessSave()
		{
			if ( OptionsManager.Instance.SaveHighlights && this.parent.InningStatistics != null && this.parent.InningNumber > -1 && this.parent.InningNumber < this.parent.InningStatistics.Length && this.parent.InningStatistics[ this.parent.InningNumber ] != null ) {
				GameInstance.Suite.Close( false );
				GameInstance.Suite = new ReplaySuite( this.parent.InningStatistics[ this.parent.InningNumber ].ReplayFile, FileMode.Create );
			}

			this.parent.SaveGame( this.names[ Int32.Parse( this.selected ) ] );
			this.parent.RemoveAllStates();
			// A tournament or series with no current inning statistics returns to the tournament
			// view.
			if ( this.parent.IsTournament || this.parent.IsSeries ) {
				if ( this.parent.InningStatistics == null || this.parent.InningNumber < 0 || this.parent.InningStatistics[ this.parent.InningNumber ] == null) {
					this.parent.AddState( new GameStateTournamentView(), false );
					return;
				}
			}

			string prev = "";

			// The previous bowler is the text before " to " in the first ball's intro of the last
			// over in Over; an intro of "X to Y" gives "X". The intro must contain " to " for
			// Remove to get a valid index.
			if ( this.parent.InningStatistics[ this.parent.InningNumber ].Over.Count > 0 ) {
				int o = this.parent.InningStatistics[ this.parent.InningNumber ].Over.Count - 1;
				prev = this.parent.InningStatistics[ this.parent.InningNumber ].Over[ o ].Ball[ 0 ].Intro.Remove( this.parent.InningStatistics[ this.parent.InningNumber ].Over[ o ].Ball[ 0 ].Intro.IndexOf( " to " ) );

				this.parent.InningStatistics[ this.parent.InningNumber ].prevBowler = prev;
			}

			// A different bowler, or no overs yet (prev stays empty), goes to delivery choice. The
			// same bowler keeps bowling only if the current over has balls, fewer than 6 valid
			// ones, and the bowler is in the inning's Bowler map; otherwise a bowler must be
			// chosen.
			if ( this.parent.Bowler.Name != prev ) {
				this.parent.AddState( new GameStateChooseDelivery(), false );
			}
			else {
				if ( this.parent.Bowler.Name != null && this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver != null &&
					  this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver.Ball.Count > 0 && this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver.ValidBalls < 6 && 
					  this.parent.InningStatistics[ this.parent.InningNumber ].Bowler.ContainsKey( this.parent.Bowler.Name ) ) {
					this.parent.AddState( new GameStateChooseDelivery(), false );
				}
				else {
					this.parent.AddState( new GameStateChooseBowler(), false );
				}
			}
		}

		/// <summary>
		/// Runs from the LOAD dialog. After reloading the player and team databases, the file is
		/// first loaded into a throwaway GameInstance, so an exception only sets error to 1 and
		/// leaves the running game untouched; only then is it loaded into the parent.
		/// </summary>
		public void ProcessLoad()
		{
			PlayerDescriptionManager.Instance.Load( Game.APPFOLDER + "\\data\\players.bdb" );
			TeamManager.Instance.Load( Game.APPFOLDER + "\\data\\teams.bdb" );
			Stack<GameState> gs = this.parent.State;
			GameInstance gi = new GameInstance();
			this.error = 0;
			try {
				gi.NewInning();
				gi.LoadGame( this.names[ Int32.Parse( this.selected ) ], true, GameInstance.PracticeMode.None );
			}
			catch ( Exception ) {
				this.error = 1;
			}
			// The stack captured before the trial load is written back to OptionsManager whether
			// or not the load failed.
			OptionsManager.Instance.GameState = gs;
			if ( this.error != 1 ) {
				OptionsManager.Instance.Simulate = false;
				this.parent.NewInning();
				this.parent.LoadGame( this.names[ Int32.Parse( this.selected ) ], false, GameInstance.PracticeMode.None );
				this.parent.RemoveAllStates();
				if ( this.parent.IsTournament || this.parent.IsSeries ) {
					// && binds tighter than ||, so the last test means first inning with no overs
					// and no ball in the current over; any of these counts as a match not yet
					// started.
					if ( this.parent.InningStatistics == null || this.parent.InningNumber == -1 || this.parent.InningStatistics[ this.parent.InningNumber ] == null || this.parent.InningNumber == 0 && this.parent.InningStatistics[ this.parent.InningNumber ].Over.Count == 0 && this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver.Ball.Count == 0 ) {
						this.parent.AddState( new GameStateTournamentView(), false );
						return;
					}
				}
				// A current over with balls in it resumes at delivery choice; otherwise a bowler
				// is chosen.
				if ( this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver != null && this.parent.InningStatistics[ this.parent.InningNumber ].CurrentOver.Ball.Count > 0 ) {
					this.parent.AddState( new GameStateChooseDelivery(), false );
					return;
				}
				this.parent.AddState( new GameStateChooseBowler(), false );
			}
		}

		/// <summary>
		/// Rebuilds all buttons and visible rows, and runs after every change to selection, scroll
		/// position or file list. The last MenuOption argument is true exactly when no row is
		/// selected.
		/// </summary>
		public void CreateMenu()
		{
			this.option = new List<MenuOption>();
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up" ) );
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );

			// Four 100-px buttons with 5-px gaps span 415 px, so starting 207 px left of centre
			// centres them.
			int x = OpenGL.Width / 2 - 207;
			option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "SAVE", (int)Option.SAVE, this.selected.CompareTo( "-1" ) == 0 ) );
			x += 105;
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
						// An erased file shows its "EMPTY" first line, and a file with no lines
						// shows "EMPTY"; any other file is labelled with its second line.
						string data = sr.ReadLine() ?? "EMPTY";
						if ( data.IndexOf( "EMPTY" ) == -1 )
							data = sr.ReadLine();
						sr.Close();

						this.files.Add( name, data );
						// The key is the file's position among the ".sv" files, the same value
						// count reaches for it in the row loop below.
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
				// from 0 for placement.
				if ( count >= this.start && count < this.start + max ) {
					f.MeasureString( i );

					MenuList ml = new MenuList( 35, 58 + c * ( size[ 1 ] + 10 ), OpenGL.Width - 60, 58 + ( c + 1 ) * ( size[ 1 ] + 10 ) - 2, this.files[ i ], c );
					ml.Center = false;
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
		/// Hover is tracked only while no error is shown, and a click on a row is handled before
		/// any button. Each click handler spins SDL.Update until the button is released, so one
		/// press acts once.
		/// </summary>
		public override void ProcessInput( float ms )
		{
			if ( this.error == 0 ) {
				this.selectedIdx = -1;
				for ( int i = 0; i < this.option.Count; i++ ) {
					if ( this.option[ i ].MouseOver( SDL.MouseX, SDL.MouseY ) ) {
						this.selectedIdx = this.option[ i ].Index;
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

				switch ( this.selectedIdx ) {
					case (int)Option.UP:
						if ( this.start > 0 ) {
							this.start--;
							bar.SetValue( start );
							this.CreateMenu();
						}
						break;
					case (int)Option.DOWN:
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
					case (int)Option.SAVE:
						GameStateDialog gsd = new GameStateDialog( "WARNING!", "Are you sure you want to overwrite the selected game with your current one?",
							new GameStateDialog.ProcessFunction( this.ProcessSave ),
							new GameStateDialog.ProcessFunction( this.ProcessNone ) );
						// The dialog gets this menu's parent and is pushed on top of the stack; it
						// runs the first callback on yes and ProcessNone otherwise.
						gsd.Parent = this.Parent;
						this.parent.State.Push( gsd );
						return;
					case (int)Option.LOAD:
						GameStateDialog gsd2 = new GameStateDialog( "WARNING!", "Are you sure you want to quit your current game and load the selected one?",
							new GameStateDialog.ProcessFunction( this.ProcessLoad ),
							new GameStateDialog.ProcessFunction( this.ProcessNone ) );
						gsd2.Parent = this.Parent;
						this.parent.State.Push( gsd2 );
						return;
					case (int)Option.RETURN:
						this.ModalRenderFadeOut( 120.0f );
						this.parent.RemoveState();
						return;
					case (int)Option.ERASE:
						GameStateDialog gsd3 = new GameStateDialog( "WARNING!", "Are you sure you want to erase this game?",
							new GameStateDialog.ProcessFunction( this.ProcessErase ),
							new GameStateDialog.ProcessFunction( this.ProcessNone ) );
						gsd3.Parent = this.Parent;
						this.parent.State.Push( gsd3 );
						return;
				}
			}
			else if ( SDL.LeftButton && this.error != 0 ) {
				while ( SDL.LeftButton )
					SDL.Update();

				this.error = 0;
			}

			if ( SDL.Key( 8 ) ) {
				this.ModalRenderFadeOut( 120.0f );
				this.parent.RemoveState();
			}
		}

		/// <summary>
		/// While another state, such as a confirmation dialog, is on top of the stack, this menu
		/// only paints the screen black. Otherwise it layers a white fill, the centred logo, a
		/// Game.black wash, the header and panel, then buttons, rows and track bar, and draws the
		/// error box and cursor last so they sit on top.
		/// </summary>
		public override void ProcessVisual( float ms, float ms2 )
		{
			if ( this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof( GameStateFileMenu ) ) {
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height,
				Colour.Black, Colour.Black, Colour.Black, Colour.Black );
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

			GameStateMenu.DrawHeader( "SELECT A SAVED GAME" );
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
