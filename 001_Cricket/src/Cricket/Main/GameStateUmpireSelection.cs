/*
 * Chooses the two umpires for a match and stores them in the parent's OfficiatingUmpires. When
 * both teams are CPU-controlled, or the game is a series, tournament or domestic league, the
 * umpires are picked at random without showing the screen. Otherwise the player toggles rows,
 * keeping at most two, or uses RANDOM, then confirms with OK. The first ProcessInput call records
 * the batting team and builds the menu; ProcessVisual creates the track bar. The next state is the
 * toss for tournaments and series, or venue selection otherwise.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
	internal class GameStateUmpireSelection : GameStateMenu
	{
		/// <summary>
		/// One shared generator used by both AutoSelect and GlobalAutoSelect.
		/// </summary>
		protected static Random r = new Random( (int)DateTime.Now.Ticks );

		protected static Colour disable = new Colour( 0.5f, 0.5f, 0.5f, 0.5f );

        private List<MenuOption> option;

        private List<MenuList> list;

        private int start;

		private int lidx = -1;

		/// <summary>
		/// Chosen umpire names in click order, never more than two after a click.
		/// </summary>
		private List<string> selected;

		/// <summary>
		/// Batting team captured on the first input call; opponents is always taken as the other of
		/// batting and bowling.
		/// </summary>
		private string team = "";

		private int done = 0;

		private MenuTrackBar bar;

		/// <summary>
		/// Rows that fit between y = 90 and Height - 85 less one glyph; e.g. Height 600 and glyph
		/// height 20 give (600 - 175 - 20) / 30 = 13.
		/// </summary>
		public int Max
		{
			get
			{
				Font f = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
				int[] ch = f.MeasureString( "P" );
				
				return ( OpenGL.Height - 85 - 90 - ch[1] ) / ( ch[1] + 10 );
			}
		}

		public void CreateMenu()
		{
			option = new List<MenuOption>();

            option.Add( new MenuOptionImage(OpenGL.Width - 50, 60, OpenGL.Width - 25, 85, 0, false, "gui", "gui", "up" ) );
			option.Add( new MenuOptionImage(OpenGL.Width - 50, OpenGL.Height - 80, OpenGL.Width - 25, OpenGL.Height - 55, 1, false, "gui", "gui", "down" ) );

            int xstart = OpenGL.Width / 2 - 72;

			option.Add( new MenuOption( xstart, OpenGL.Height - 30, xstart + 70, OpenGL.Height - 1, "RANDOM", 2, false ) );

			xstart += 75;

			// OK's flag is true unless exactly two umpires are chosen.
			option.Add( new MenuOption( xstart, OpenGL.Height - 30, xstart + 70, OpenGL.Height - 1, "OK", 3, selected.Count != 2 ) );

            list = new List<MenuList>();

            // Holds the same names as list, in the same order.
            listV = new List<string>();

			List<string> v = new List<string>();

			// Names come in the dictionary's key order, without sorting.
			foreach( string n in UmpireManager.Instance.UmpireList.Keys )
				v.Add( n );
			
			int idx = 0;
			int c = 0;
			Font f2 = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
			int[] ch2 = f2.MeasureString( "P" );
			int limit = Max;

			for( int j = 0; j < v.Count; j++ )
			{
                // The test uses <=, so rows run from start through start + limit inclusive.
                if ( idx >= start && idx <= start + limit )
                {
					int[] caps = f2.MeasureString( v[j] );
					
					// Each rating is divided by 5 for display; a rating of 4 becomes 0.8.
					float wide = UmpireManager.Instance.UmpireList[v[j]].Wide / 5f;
                    float noball = UmpireManager.Instance.UmpireList[v[j]].Noball / 5f;
                    float nick = UmpireManager.Instance.UmpireList[v[j]].Nick / 5f;
                    float lbw = UmpireManager.Instance.UmpireList[v[j]].Lbw / 5f;

                    // Each row is given the four ratings with their labels.
                    MenuList l = new MenuListValueColumns( 35, 90 + c * ( ch2[1] + 10 ), OpenGL.Width - 60, 90 + ( c + 1 ) * ( ch2[1] + 10 ) - 2, v[j], c, new string[] { "WIDE", "NO-BALL", "SNICK", "LBW" }, new float [] { wide, noball, nick, lbw }, null ); 
					
                    if ( selected.Contains( v[j] ) )
                        l.Selected = true;
                    
                    list.Add( l );

                    listV.Add( v[j] );

                    c++;
                }

                idx++;
		    }

			// Column headers line up with the first row's column layout, w wide with 5-pixel gaps;
			// index -1 matches no case in ProcessInput.
			int w = ( list[0] as MenuListValueColumns ).ColumnWidth;
			int xs = ( list[0] as MenuListValueColumns ).ColumnStart;

			option.Add( new MenuOption( xs, 60, xs + w, 85, "WIDE", -1, true ) );

			xs += w + 5;

			option.Add( new MenuOption( xs, 60, xs + w, 85, "NO-BALL", -1, true ) );

			xs += w + 5;
			
			option.Add( new MenuOption( xs, 60, xs + w, 85, "SNICK", -1, true ) );

			xs += w + 5;
			
			option.Add( new MenuOption( xs, 60, xs + w, 85, "LBW", -1, true ) );

			xs += w + 5;
		}

        private List<string> listV = new List<string>();
                      
		public bool faded = true;

		/// <summary>
		/// Constructor
		/// </summary>
        public GameStateUmpireSelection(bool load)
		{
			selected = new List<string>();
            
			// Setting ao defers building the menu to the first ProcessInput call, when the teams
			// are read.
			ao = true;

			if ( load == true )
				UmpireManager.Instance.Load( ".\\data\\umpires.bdb" );
			
            if ( GameInstance.VERBOSE )
                GameInstance.NOPLn( "LINEUP - HERE" );

            // Turns caching off for the "main" database.
            GameEngine.Database.DatabaseManager.Instance.SetCaching( "main", false );
		}

        private void AutoSelect()
        {
			string battingTeam = TeamManager.Instance.BattingTeam;
			string bowlingTeam = TeamManager.Instance.BowlingTeam;

			List<string> u = new List<string>();

			foreach( string name in UmpireManager.Instance.UmpireList.Keys )
			{
				// Candidates are umpires whose Country matches neither the batting nor the bowling
				// team name.
				if ( UmpireManager.Instance.UmpireList[name].Country.CompareTo( battingTeam ) != 0 && UmpireManager.Instance.UmpireList[name].Country.CompareTo( bowlingTeam ) != 0 )
					u.Add( name );
			}

			// The first pick is random; the second is redrawn until it differs from the first.
			string s1 = u[r.Next() % u.Count];

			string s2 = s1;

			// check for the same
			while ( s2.CompareTo( s1 ) == 0 )
			{
				s2 = u[r.Next() % u.Count];
			}

            if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( "UMPIRES:" );

            if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( s1 );

			if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( s2 );

			// Writes the pair to the parent and mirrors it in selected, so the next rebuild
			// highlights both rows.
			parent.OfficiatingUmpires[0] = s1;
			parent.OfficiatingUmpires[1] = s2;

			selected.Clear();
			selected.Add( s1 );
			selected.Add( s2 );
        }

		/// <summary>
		/// Same random pick as AutoSelect, for callers without an instance; it writes only to the
		/// given parent.
		/// </summary>
		public static void GlobalAutoSelect( GameInstance parent )
		{
			string battingTeam = TeamManager.Instance.BattingTeam;
			string bowlingTeam = TeamManager.Instance.BowlingTeam;

			List<string> u = new List<string>();

			foreach( string name in UmpireManager.Instance.UmpireList.Keys )
			{
				if ( UmpireManager.Instance.UmpireList[name].Country.CompareTo( battingTeam ) != 0 && UmpireManager.Instance.UmpireList[name].Country.CompareTo( bowlingTeam ) != 0 )
					u.Add( name );
			}

			string s1 = u[r.Next() % u.Count];

			string s2 = s1;

			// check for the same
			while ( s2.CompareTo( s1 ) == 0 )
			{
				s2 = u[r.Next() % u.Count];
			}

            if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( "UMPIRES:" );

            if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( s1 );

			if ( GameInstance.VERBOSE )
			    GameInstance.NOPLn( s2 );

			parent.OfficiatingUmpires[0] = s1;
			parent.OfficiatingUmpires[1] = s2;
		}

		public override void ProcessInput( float ms )
		{
			string opponents = "";

			// First call only: records teams, resets done and builds the menu.
			if ( ao == true )
			{
				team = TeamManager.Instance.BattingTeam;
				
				opponents = TeamManager.Instance.BowlingTeam;

				done = 0;
				
				CreateMenu();

				ao = false;
			}

			if ( team.CompareTo( TeamManager.Instance.BattingTeam ) == 0 )
				opponents = TeamManager.Instance.BowlingTeam;
			else
				opponents = TeamManager.Instance.BattingTeam;

			// Auto path: both sides CPU, or any series, tournament or non-empty domestic league;
			// the screen is removed without waiting for input.
			if ( ( TeamManager.Instance.Controls[team] == TeamManager.Control.CPU && TeamManager.Instance.Controls[opponents] == TeamManager.Control.CPU ) ||
				( parent.IsSeries || parent.IsTournament || ( parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 ) ) )
			{
				AutoSelect();
				
				parent.RemoveState();

				if ( parent.IsTournament || parent.IsSeries )
				{
					// The toss state is pushed straight onto the stack with Parent set by hand
					// instead of going through AddState.
					GameState gs = new GameStateToss();

					gs.Parent = parent;

					this.parent.State.Push( gs );
				}
				else
					this.parent.AddState( new GameStateVenueSelection(), false );

				return;
			}

			aq = -1;

			for( int i = 0; i < option.Count; i++ )
			{
				if ( option[i].MouseOver( SDL.MouseX, SDL.MouseY ) == true )
				{
					aq = option[i].Index;
					break;
				}
			}

			lidx = -1;
			for( int i = 0; i < list.Count; i++ )
			{
				if ( list[i].MouseOver( SDL.MouseX, SDL.MouseY ) == true )
				{
					lidx = i;
					break;
				}
			}

            if ( SDL.LeftButton == true && lidx != -1 )
			{
                // wait for release of left button
				while ( ( SDL.LeftButton == true ) )
					SDL.Update();
				
				string n = list[lidx].Text;

				// A trailing "*" is removed from the row text before it is matched against names.
				if ( n.EndsWith( "*" ) == true )
					n = n.Substring( 0, n.Length - 1 );

				list[lidx].Selected = !list[lidx].Selected;

				if ( list[lidx].Selected == true )
				{
					if ( selected.Contains( n ) == false )
						selected.Add( n );
				}
				else
				{
					if ( selected.Contains( n ) == true )
						selected.Remove( n );
				}

				// Keeps the two most recent picks; removing index 0 drops the oldest, e.g. picking
				// A, B, C leaves B and C.
				while ( selected.Count > 2 )
				{
					selected.RemoveAt( 0 );
				}

				CreateMenu();
			}
            else if ( SDL.MouseClicked == true && SDL.LeftButton == true && aq != -1 )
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
							// Uses the same row count as the list, so the down arrow stops where
							// the rows actually drawn end.
							int limit = Max;
							
							if ( start + limit < UmpireManager.Instance.UmpireList.Keys.Count )
							{
								start++;
								bar.SetValue( start );

				    			CreateMenu();
							}
						}
		        		break;
				    case 2:
						// RANDOM writes the pair to the parent at once and rebuilds so the picked
						// rows show as selected.
						AutoSelect();
						
						CreateMenu();
						
						break;
                    case 3:
						{
							// The two picks officiate, as RANDOM's do.
							parent.OfficiatingUmpires[0] = selected[0];
							parent.OfficiatingUmpires[1] = selected[1];

							// Errors during the transition are caught and printed only when both
							// OUT_DEBUG and VERBOSE are on.
							try
							{
								this.ModalRenderFadeOut( 120f );
								
								this.parent.RemoveState();
						
								if ( this.parent.IsTournament || parent.IsSeries )
								{
									GameState gs = null;

									gs = new GameStateToss();

									gs.Parent = parent;

									this.parent.State.Push( gs );
								}
								else
									this.parent.AddState( new GameStateVenueSelection(), false );
							}
							catch( Exception e )
							{
								if ( OptionsManager.Instance.OUT_DEBUG == true )
                                {
                                    if ( GameInstance.VERBOSE )
										GameInstance.NOPLn( e.Message );
                                }

								if ( OptionsManager.Instance.OUT_DEBUG == true )
                                {
                                    if ( GameInstance.VERBOSE )
										GameInstance.NOPLn( e.StackTrace );
                                }
							}
                		}
                		break;
		        }
            }
		}

		public override void ProcessVisual( float ms, float ms2 )
		{
			// When another state is on top of the stack, only a black screen is drawn.
			if ( parent.State.Count > 0 && parent.State.Peek().GetType() != typeof( GameStateUmpireSelection ) )
			{
				OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black );

				return;
			}

			string opponents = "";

			if ( team.CompareTo( TeamManager.Instance.BattingTeam ) == 0 )
				opponents = TeamManager.Instance.BowlingTeam;
			else
				opponents = TeamManager.Instance.BattingTeam;	
	
			// Nothing is drawn when both sides are CPU, matching the auto path in ProcessInput.
			if ( TeamManager.Instance.Controls[team] == TeamManager.Control.CPU && TeamManager.Instance.Controls[opponents] == TeamManager.Control.CPU )
			{				
				return;
			}

			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White );

			Gl.glColor3f( 1.0f, 1.0f, 1.0f );
			SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );

			OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Game.black );

			Colour light = new Colour( 0.05f, 0.31f, 0.38f, 0.6f ); // light blue
			
			GameStateMenu.DrawHeader( "SELECT UMPIRES" );


			OpenGL.DrawButton( 20, 50,  OpenGL.Width - 20, OpenGL.Height - 50, light ); 
		
		
			{
				for( int i = 0; i < option.Count; i++ )
				{
					option[i].Draw( aq, ms );
				}

                for( int i = 0; i < list.Count; i++ )
                {
                    list[i].Draw();
                }
			}

			int limit = Max;

			// Created once, spanning every umpire with a page of Max rows; a moved bar sets start
			// and rebuilds the list.
			if ( bar == null )
				bar = new MenuTrackBar( OpenGL.Width - 50, 90,  OpenGL.Width - 25, OpenGL.Height - 85, 0, UmpireManager.Instance.UmpireList.Keys.Count, 0, limit );
			
			int ret = bar.Update();

			if ( ret != -1 )
			{
				start = ret;
				
				CreateMenu();
			}

			bar.Draw();
			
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
