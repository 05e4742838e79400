/*
 * Shows a scrollable list of series, ordered by location, and lets the player pick one and start
 * it. CreateMenu rebuilds every button and row from the current scroll offset and the selected
 * name. ProcessInput tracks the hovered item, reacts to clicks and calls CreateMenu after each
 * change. ProcessVisual draws the screen and creates the track bar on its first run; the arrow
 * buttons call that bar's SetValue, so ProcessVisual must run before they are clicked. PLAY copies
 * the chosen series into the parent GameInstance, builds its single pool of CPU teams and
 * fixtures, then swaps in the next state.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;

using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
	public class GameStateSeriesSelectionMenu : GameStateMenu
	{
		private Colour black = new Colour( 0.0f, 0.0f, 0.0f, 0.5f );

        private Dictionary<string, string> files;

        private List<MenuOption> option;

        private List<MenuList> list;

		/// <summary>
		/// Sorted position of the first visible row; the arrows and the track bar change it.
		/// </summary>
		private int start;

		/// <summary>
		/// Index into list of the row under the mouse, or -1 when no row is hovered.
		/// </summary>
		private int lidx = -1;

		/// <summary>
		/// While this is nonzero, hover tracking and clicks on rows and buttons are ignored, and
		/// the next left click only resets it to 0.
		/// </summary>
		private int error = 0;

        /// <summary>
        /// Name of the chosen series, or empty when nothing is chosen; PLAY uses it as the lookup
        /// key.
        /// </summary>
        private string selected;

		private MenuTrackBar bar;

		public void CreateMenu()
		{
			option = new List<MenuOption>();
            
			// The last numeric argument is the index ProcessInput switches on: 0 and 1 are the
			// arrows, 2 PLAY, 4 CUSTOM, 3 RETURN.
			option.Add( new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up" ) );
			option.Add( new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );

            int xstart = OpenGL.Width / 2 - 155;

			// The flag is true while no series is chosen, so PLAY follows the selection state.
			option.Add( new MenuOption( xstart, OpenGL.Height - 30, xstart + 100, OpenGL.Height - 1, "PLAY", 2, selected.Length == 0 ) );

            xstart += 105;

			option.Add( new MenuOption( xstart, OpenGL.Height - 30, xstart + 100, OpenGL.Height - 1, "CUSTOM", 4, ( GameInstance.IsRegistered == false ) ) );

            xstart += 105;

			option.Add( new MenuOption( xstart, OpenGL.Height - 30, xstart + 100, OpenGL.Height - 1, "RETURN", 3, false ) );

            list = new List<MenuList>();
			
			int idx = 0;
			int c = 0;
			Font f2 = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			int[] ch2 = f2.MeasureString( "P" );
			// Rows that fit between y = 58 and Height - 50, each one glyph high plus 10 pixels;
			// e.g. Height 600 and glyph height 20 give 492 / 30 = 16 rows.
			int limit = ( OpenGL.Height - 58 - 50 ) / ( ch2[1] + 10 );

			// Only this index list is reordered; the manager's Series list keeps its own order.
			List<int> index = new List<int>();

			for( idx = 0; idx < SeriesDescriptionManager.Instance.Series.Count; idx++ )
				index.Add( idx );

			// Exchange sort by Location: any later entry that compares smaller is swapped into
			// position idx, so after the pass for idx that slot holds the smallest remaining
			// location.
			for( idx = 0; idx < SeriesDescriptionManager.Instance.Series.Count; idx++ )
			{
				for( c = idx + 1; c < SeriesDescriptionManager.Instance.Series.Count; c++ )
				{
					if ( SeriesDescriptionManager.Instance.Series[index[c]].Location.CompareTo( SeriesDescriptionManager.Instance.Series[index[idx]].Location ) < 0 )
					{
						int temp = index[c];

						index[c] = index[idx];
						index[idx] = temp;
					}
				}
			}

			idx = 0;
			c = 0;

			// idx and j advance together, so only sorted positions start to start + limit - 1
			// become rows; c is the row slot that sets each row's y position.
			for( int j = 0; j < SeriesDescriptionManager.Instance.Series.Count; j++ )
			{
                if ( idx >= start && idx < start + limit )
                {
					string n = SeriesDescriptionManager.Instance.Series[index[j]].Name;

					f2.MeasureString( n );
					
					// The flag sprite is picked by the lower-cased location of the series.
					MenuList l = new MenuListImage( 35, 58 + c * ( ch2[1] + 10 ), OpenGL.Width - 60, 58 + ( c + 1 ) * ( ch2[1] + 10 ) - 2, n, c, "flags", "flags", SeriesDescriptionManager.Instance.Series[index[j]].Location.ToLower() ); 
					
                    l.Center = false;

					// Re-marks the chosen row on every rebuild; only the row whose name matches
					// selected is highlighted.
					if ( selected.CompareTo( n ) == 0 )
						l.Selected = true;
                    
                    list.Add( l );

                    c++;
                }

                idx++;
		    }
		}

		public bool faded = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public GameStateSeriesSelectionMenu()
		{
			// selected must be set before CreateMenu, which reads its Length.
			this.selected = "";
            
			CreateMenu();
		}

		public override void ProcessInput( float ms )
		{
			if ( this.error == 0 )
			{
				aq = -1;

				for( int i = 0; i < option.Count; i++ )
				{
					if ( option[i].MouseOver( SDL.MouseX, SDL.MouseY ) == true )
					{
						aq = option[i].Index;
						break;
					}
				}

				this.lidx = -1;
				for( int i = 0; i < list.Count; i++ )
				{
					if ( list[i].MouseOver( SDL.MouseX, SDL.MouseY ) == true )
					{
						this.lidx = i;
						break;
					}
				}
			}
			
			if ( SDL.LeftButton == true && this.lidx != -1 && this.error == 0 )
			{
				// Waits until the button is released, so one press acts only once.
				while ( ( SDL.LeftButton == true ) )
					SDL.Update();

				string n = list[this.lidx].Text;
				
				// Clicking a row toggles it; choosing another row replaces the name, and the
				// rebuild then clears the old highlight.
				list[lidx].Selected = !list[lidx].Selected;

				if ( list[lidx].Selected == true )
					selected = n;
				else
					selected = "";

				CreateMenu();
			}
            else if ( SDL.MouseClicked == true && SDL.LeftButton == true && aq != -1 && this.error == 0 )
            {
                // wait for release of left button
                while ( ( SDL.LeftButton == true ) )
                    SDL.Update();

		        switch( aq )
		        {
		            case 0:
						if ( start > 0 )
						{
							start--;
							bar.SetValue( start );

				    		CreateMenu();
						}
		        	break;
                    case 1:
						
						{
							Font f2 = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
							
							int[] ch = f2.MeasureString( "P" );
							
							int limit = ( OpenGL.Height - 58 - 50 ) / ( ch[1] + 10 );
							
							// Scrolls down only while rows remain past the last visible one.
							if ( start + limit < SeriesDescriptionManager.Instance.Series.Count )
							{
								start++;
								bar.SetValue( start );

				    			CreateMenu();
							}
						}
		        		break;
				    case 2:
						{
							this.ModalRenderFadeOut( 120f );

							// Looks up the chosen series by name; PLAY is built with the flag set
							// while the name is empty.
							SeriesDescription s = SeriesDescriptionManager.Instance.List[selected];

							this.parent.IsCustom = false;
							
							this.parent.InningNumber = 0;
		
							this.parent.Mode = (GameInstance.GameMode)s.Mode;

							// With one pool, martix equals the team count, every team goes into
							// pool "A" as CPU, and the else branch below runs.
							this.parent.TournamentPools = 1;						
							this.parent.TournamentTeams = s.Teams.Count;
							this.parent.SeriesGames = s.Games;
							this.parent.TournamentLocation = s.Location.ToUpper();
							this.parent.TournamentName = selected;

							this.parent.DomesticLeague = "";

							this.parent.KnockoutStage = 1;

							this.parent.BestOf  = 1;

							// These two modes use squads of 9; every other mode uses 15.
							if ( this.parent.Mode == GameInstance.GameMode.HongKongSixes || this.parent.Mode == GameInstance.GameMode.Beach )
								this.parent.SquadSize = 9;
							else
								this.parent.SquadSize = 15;

							int idx = 0;
							int martix = s.Teams.Count / this.parent.TournamentPools;

							this.parent.ClearTeam();

							for( int i = 0; i < this.parent.TournamentPools; i++ )
							{
								// 65 is 'A', so pool 0 is "A", pool 1 is "B", and so on.
								string pool = "" + (char)( 65 + i );

								for( int j = 0; j < martix; j++ )
								{
									this.parent.AddTeam( pool, s.Teams[idx], TeamManager.Control.CPU );

									idx++;
								}
							}

							if ( this.parent.TournamentPools > 1 )
							{
								this.parent.RemoveState();

								this.parent.AddState( new GameStateTournamentPoolSelection(), false );
							}
							else
							{
								this.parent.RemoveState();

								// Fixtures are generated from the series game count before the
								// control-selection state is added.
								this.parent.GenerateFixtures( s.Games );

								this.parent.AddState( new GameStateTournamentControlSelection(), false );
							}
                		}
                		return;
					case 3:
						this.ModalRenderFadeOut( 120f );
						
						this.parent.RemoveState();

						this.parent.AddState( new GameStateModeMenu(), false );
						
						return;
					case 4:
						this.ModalRenderFadeOut( 120f );

						this.parent.IsCustom = false;
						
						this.parent.RemoveState();

						this.parent.IsTournament = false;
						this.parent.IsSeries = true;

						this.parent.AddState( new GameStateTournamentMenu(), false );

						return;
		        }
            }
            else if ( SDL.LeftButton == true && this.error != 0 )
            {
                // wait for release of left button
                while ( ( SDL.LeftButton == true ) )
                    SDL.Update();

				this.error = 0;
			}

			// Backspace returns to the mode menu even while an error is pending.
			if ( SDL.Key( (int)Sdl.SDLK_BACKSPACE ) == true )
			{
				this.ModalRenderFadeOut( 120f );

				this.parent.RemoveState();

				this.parent.AddState( new GameStateModeMenu(), false );
			}			
		}

		public override void ProcessVisual( float ms, float ms2 )
		{
			// When another state is on top of the stack, only a black screen is drawn.
			if ( parent.State.Count > 0 && parent.State.Peek().GetType() != typeof( GameStateSeriesSelectionMenu ) )
			{
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black );

				return;
			}

			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White );

			Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );

			// The translucent overlay dims the logo drawn under it.
			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Game.black );

			Font def = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );

			Colour light = new Colour( 0.05f, 0.31f, 0.38f, 0.6f ); // light blue
			Colour green = new Colour( 0.00f, 0.69f, 0.73f, 0.0f ); // green
			
			int[] wsd = def.MeasureString( "SAVED GAMES" );

			GameStateMenu.DrawHeader( "SELECT SERIES" );


			OpenGL.DrawButton( 20, 50,  OpenGL.Width - 20, OpenGL.Height - 50, light ); 
		
		
			{
				for( int i = 0; i < option.Count; i++ )
				{
					option[i].Draw( aq, ms );
				}

				for( int i = 0; i < this.list.Count; i++ )
				{
					this.list[i].Draw();
				}
			}

			int[] dc = def.MeasureString( "P" );
			int limit = ( OpenGL.Height - 58 - 50 ) / ( dc[1] + 10 );

			float startPos = (float)Math.Min( this.start, SeriesDescriptionManager.Instance.Series.Count ) / SeriesDescriptionManager.Instance.Series.Count;
			float endPos = (float)Math.Min( this.start + limit, SeriesDescriptionManager.Instance.Series.Count ) / SeriesDescriptionManager.Instance.Series.Count;

			// Created once, spanning all series with a page of limit rows; its value feeds back
			// into start below.
			if ( this.bar == null )
				this.bar = new MenuTrackBar( OpenGL.Width - 40 - 12, 90,  OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, SeriesDescriptionManager.Instance.Series.Count, 0, limit );
			
			int ret = this.bar.Update();

			// Anything other than -1 means the bar was moved, so the list is rebuilt from the new
			// offset.
			if ( ret != -1 )
			{
				this.start = ret;
				
				CreateMenu();
			}

			this.bar.Draw();
			
			Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, SDL.MouseX, SDL.MouseY );

			// The fade-in runs only on the first drawn frame.
			if ( faded == true )
			{
				faded = false;

				this.ModalRenderFadeIn( 120f );
			}
		}
	}
}
