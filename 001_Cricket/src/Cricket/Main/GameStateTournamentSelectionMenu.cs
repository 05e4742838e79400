/*
 * A menu state that lists the non-series entries from SeriesDescriptionManager in a scrolling
 * window and lets the user pick one and start it. CreateMenu rebuilds the buttons and the visible
 * rows from start and selected, and is called again whenever either changes. Play copies the
 * chosen description into the parent's settings, splits its teams into lettered pools as CPU
 * teams, then moves on to pool selection, or to fixtures and control selection when there is one
 * pool. ProcessVisual draws the screen and creates and polls the track bar that also sets start.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
namespace Cricket.Main
{ 
	class GameStateTournamentSelectionMenu : GameStateMenu
	{
		#region Declarations
		
		private Colour black = new Colour( 0.0f, 0.0f, 0.0f, 0.5f );
		
		private Dictionary< string, string > files;
		private List< MenuOption > option;
		private List< MenuList > list;
		
		public bool faded = true;
		/// <summary>
		/// start is the index of the first visible tournament, and lidx is the hovered row or -1.
		/// </summary>
		int start;
		int lidx;
		/// <summary>
		/// While error is nonzero, hover tracking and menu clicks are skipped, and the next click
		/// resets it to zero.
		/// </summary>
		int error;
		/// <summary>
		/// The chosen tournament name, or empty when nothing is chosen.
		/// </summary>
		string selected;
		
		/// <summary>
		/// Created on the first ProcessVisual and kept in step with start by the scroll buttons.
		/// </summary>
		MenuTrackBar bar;
		#endregion

		#region Constructor and Destructor
		public GameStateTournamentSelectionMenu() : base()
		{
			// selected must be set before CreateMenu, because the Play button's final argument
			// reads selected.Length.
			selected = "";

			CreateMenu();
		}
		#endregion
		#region Accessors
		public void CreateMenu()
		{
			this.option = new List< MenuOption >();
			// Option indexes are 0 up, 1 down, 2 play, 4 custom and 3 return. The switch in
			// ProcessInput uses these indexes, not list positions.
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up" ) );
			this.option.Add( new MenuOptionImage( OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );
		
			int x = OpenGL.Width / 2 - 155;
			this.option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "PLAY", 2, selected.Length == 0 ) );
			x += 105;
			this.option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "CUSTOM", 4, !GameInstance.IsRegistered ) );
			x += 105;
			this.option.Add( new MenuOption( x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 3, false ) );
			
			this.list = new List< MenuList >();

			int j = 0;
			int k = 0;
			
			Font small = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			int[] h = small.MeasureString( "P" );
			
			// The number of visible rows is the space from y=58 to 50 above the bottom, divided by
			// the row step. At height 768 with a text height of 20, that is (768 - 108) / 30 = 22.
			int n = ( OpenGL.Height - 58 - 50 ) / ( h[ 1 ] + 10 );

			for( int i = 0; i < SeriesDescriptionManager.Instance.Tournaments.Count; i++ )
			{
				// j counts every tournament and k counts visible rows, so only indexes start
				// through start+n-1 are added, placed from y=58 down.
				if( j >= start && j < start + n )
				{
					string team = SeriesDescriptionManager.Instance.Tournaments[ i ].Name;

					int[] q = small.MeasureString( team );
					
					MenuList ml = new MenuList( 35, 58 + k * ( h[ 1 ] + 10 ), OpenGL.Width - 60, 58 + ( k + 1 ) * ( h[ 1 ] + 10 ) - 2, team, k );
					ml.Center = false;
					
					// Re-marks the row whose name matches selected, so the highlight survives each
					// rebuild.
					if( selected.CompareTo( team ) == 0 )
					{
						ml.Selected = true;
					}
	
					list.Add( ml );
					
					k++;
				}
				
				j++;
			}
		}
		#endregion
		#region Input
		public override void ProcessInput( float ms )
		{
			if( error == 0 )
			{
				// aq becomes the first hovered option's index, or -1 if none is hovered.
				aq = -1;
				
				for( int i = 0; i < option.Count; i++ )
				{
					if( option[ i ].MouseOver( SDL.MouseX, SDL.MouseY ) )
					{
						aq = option[ i ].Index;
						break;
					}
				}
					
				lidx = -1;
					
				for( int i = 0; i < list.Count; i++ )
				{
					if( list[ i ].MouseOver( SDL.MouseX, SDL.MouseY ) )
					{
						lidx = i;
						break;
					}
				}
			}
			
			// Row clicks are checked before option clicks. Toggling sets or clears selected, and
			// the rebuild then leaves at most that one row highlighted.
			if( SDL.LeftButton && lidx != -1 && error == 0 )
			{
				while( SDL.LeftButton ) SDL.Update();
				
				string name = list[ lidx ].Text;
							
				list[ lidx ].Selected = !list[ lidx ].Selected;
							
				if( list[ lidx ].Selected )
				{
					selected = name;
				}
				else
				{
					selected = "";
				}
							
				CreateMenu();
			}
			else if( SDL.MouseClicked && SDL.LeftButton && aq != -1 && error == 0 )
			{
				while( SDL.LeftButton ) SDL.Update();
				
				switch( aq )
				{
					case 0:
					{
						if( start > 0 )
						{
							// Scrolls up one row and moves the bar to match.
							start --;
							bar.SetValue( start );
							CreateMenu();
						}
					}
					break;
					case 1:
					{
						Font small = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
					
						int[] h = small.MeasureString( "P" );
						int n = ( OpenGL.Height - 58 - 50 ) / ( h[ 1 ] + 10 );
						
						// Scrolls down only while some tournament still lies below the window.
						if( start + n < SeriesDescriptionManager.Instance.Tournaments.Count )
						{
							start ++;
							bar.SetValue( start );
							CreateMenu();
						}
					}
					break;
					case 2: // Play
					{
					
						this.ModalRenderFadeOut( 120 );
					
						// Looks up the chosen tournament by name in the full dictionary.
						SeriesDescription sd = SeriesDescriptionManager.Instance.List[ selected ];
									
						parent.IsCustom = false;
			
						parent.InningNumber = 0;
						// The stored int is cast directly to GameMode.
						parent.Mode = (GameInstance.GameMode)sd.Mode;
						parent.TournamentPools = sd.Pools;
						parent.TournamentTeams = sd.Teams.Count;
						parent.SeriesGames = sd.Games;
						parent.TournamentLocation = sd.Location.ToUpper();
						parent.TournamentName = selected;
						parent.DomesticLeague = "";
						parent.KnockoutStage = 1;
						parent.BestOf = 1;
						parent.TournamentTop = -1;

						// These two modes use squads of 9, and all others use 15.
						if( parent.Mode == GameInstance.GameMode.HongKongSixes ||
							parent.Mode == GameInstance.GameMode.Beach )
						{
							parent.SquadSize = 9;
						}
						else
						{
							parent.SquadSize = 15;
						}

						int j = 0;
			
						// Teams are dealt into pools by integer division. With 8 teams and 2
						// pools, pools A and B get 4 each. With 9 teams and 2 pools, t is 4 and
						// the ninth team is not added.
						int t = sd.Teams.Count / parent.TournamentPools;
			
						parent.ClearTeam();
			
						for( int i = 0; i < parent.TournamentPools; i++ )
						{
							// Pool names are letters counted up from 65, so pool 0 is "A".
							string pool = "" + (char)(65 + i);
							
							for( int k = 0; k < t; k++ )
							{
								parent.AddTeam( pool, sd.Teams[ j ], TeamManager.Control.CPU );
								// Each added team's squad is emptied in TeamManager.
								TeamManager.Instance.TeamList[ sd.Teams[ j ] ].Squad.Clear();
								j ++;
							}
						}
								
						// With more than one pool, pool selection comes next. With a single pool,
						// fixtures are generated from the game count before control selection.
						if( parent.TournamentPools > 1 )
						{
							parent.RemoveState();
							parent.AddState( new GameStateTournamentPoolSelection(), false );
						}
						else
						{
							parent.RemoveState();
							parent.GenerateFixtures( sd.Games );
							parent.AddState( new GameStateTournamentControlSelection(), false );
						}
					}
					// Returning skips the key check at the end of the method after the state is
					// replaced.
					return;
					case 3:
					{
						this.ModalRenderFadeOut( 120 );
					
						parent.RemoveState();
						parent.AddState( new GameStateModeMenu(), false );
					}
					return;
					case 4:
					{
						this.ModalRenderFadeOut( 120 );

						parent.IsCustom = false;
						parent.RemoveState();
						// Custom marks the game as a tournament, not a series, and opens the
						// tournament setup menu.
						parent.IsTournament = true;
						parent.IsSeries = false;
						parent.AddState( new GameStateTournamentMenu(), false );
					}
					return;

					default:
					break;
				}
			}
			else if( SDL.LeftButton && error != 0 )
			{
				while( SDL.LeftButton ) SDL.Update();
				error = 0;
			}
			
			// Key code 8 goes back to the mode menu at any time, even while error is set.
			if( SDL.Key( 8 ) )
			{
				parent.RemoveState();
				parent.AddState( new GameStateModeMenu(), false );
			}
		}
		#endregion
		#region Visual Processing
		public override void ProcessVisual( float ms, float ms2 )
		{
			// While another state is on top, the screen is filled black.
			if( parent.State.Count > 0 && parent.State.Peek().GetType() != typeof( GameStateTournamentSelectionMenu ) )
			{
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black );
			}
			else
			{
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White );

				Gl.glColor3f( 1.0f, 1.0f, 1.0f );

				SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );
			
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Game.black );
				
				Font small = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			
				//Status overlay
				Colour right = new Colour( 0.05f, 0.31f, 0.38f, 0.6f );
				Colour left = new Colour( 0.0f, 0.69f, 0.73f, 0.0f );
				
				small.MeasureString( "SAVED GAMES" );
				DrawHeader( "SELECT TOURNAMENT" );
				
				OpenGL.DrawButton( 20, 50, OpenGL.Width - 20, OpenGL.Height - 50, right );
				
				for( int i = 0; i < option.Count; i++ )
				{
					option[ i ].Draw( aq, ms );
				}
				
				for( int i = 0; i < list.Count; i++ )
				{
					list[ i ].Draw();
				}
				
				int[] h = small.MeasureString( "P" );
				int n = ( OpenGL.Height - 58 - 50 ) / ( h[ 1 ] + 10 );
				
				int w = OpenGL.Width;
				int e = OpenGL.Height;
				
				float start1 = 1.0f * Math.Min( start, SeriesDescriptionManager.Instance.Tournaments.Count ) / SeriesDescriptionManager.Instance.Tournaments.Count;
				
				w = OpenGL.Width;
				e = OpenGL.Height;
			
				float end = 1.0f * Math.Min( start + n, SeriesDescriptionManager.Instance.Tournaments.Count ) / SeriesDescriptionManager.Instance.Tournaments.Count;
				
				// The bar is created once, with range 0 to the current tournament count and a page
				// size of n.
				if( bar == null ) bar = new MenuTrackBar( OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, SeriesDescriptionManager.Instance.Tournaments.Count, 0, n );
				
				// Update returns -1 when the bar hasn't moved. Otherwise its value becomes the new
				// start and the rows are rebuilt.
				int value = bar.Update();
				
				if( value != -1 )
				{
					start = value;
					CreateMenu();
				}
				
				bar.Draw();
				
				Gl.glColor3f( 1.0f, 1.0f, 1.0f );
				SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, SDL.MouseX, SDL.MouseY );
				
				// Fades in once, after the first full draw.
				if( faded )
				{
					faded = false;
					this.ModalRenderFadeIn( 120 );
				}
			}
		}
		#endregion
	}
}
