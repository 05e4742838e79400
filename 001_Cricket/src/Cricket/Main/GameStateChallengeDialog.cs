/*
 * A game state that unlocks challenges after one has been completed. On its first input pass, if
 * the game is registered, it reads every .inn file in the challenges folder, records the completed
 * challenge name in challenge_history, and collects titles whose prerequisite is that name and
 * that are not yet in the history. ProcessVisual draws the collected titles over the menu
 * background and posts to social services during its first drawn frame. A click, or an empty list,
 * removes the state and pushes the match menu from ProcessInput. ProcessVisual pushes the main
 * menu when it finds the list empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{ 
	public class GameStateChallengeDialog : GameStateMenu
	{
		#region Declarations
		/// <summary>
		/// Holds newly unlocked titles. ProcessInput fills it once and ProcessVisual draws it.
		/// </summary>
		List< string > challenges = new List< string >();
		/// <summary>
		/// True until the first full draw, which runs the fade-in once.
		/// </summary>
		public bool faded = true;
		bool first = true;
		#endregion

		#region Constructor and Destructor
		public GameStateChallengeDialog() : base()
		{
			// Setting ao arms the one-time scan in ProcessInput, which clears it.
			this.ao = true;
		}
		#endregion
		#region Helpers
		private static string Quote( string value )
		{
			// Builds a SQL string literal: wraps the value in single quotes and doubles any
			// embedded quote, and null becomes ''. For example, O'Neil becomes 'O''Neil'.
			return "'" + ( value ?? "" ).Replace( "'", "''" ) + "'";
		}
		#endregion
		#region Input
		public override void ProcessInput( float ms )
		{
			// Runs once. If the game is not registered, ao stays set and challenges stays empty,
			// so the state leaves on the same pass.
			if( ao && GameInstance.IsRegistered )
			{
				ao = false;
				string name = parent.ChallengeName;

				DirectoryInfo dir = new DirectoryInfo( ".\\challenges" );
				FileInfo[] files = dir.GetFiles();
				bool inserted = false;
		
				for( int i = 0; i < files.Length; i++ )
				{	
					if( files[ i ].Extension.CompareTo( ".inn" ) == 0 )
					{
						string filename = files[ i ].FullName;
						StreamReader dat = new StreamReader( filename );

						// Each file holds the prerequisite on line one and the challenge title on
						// line two. Line three is read and discarded.
						string prerequisite = dat.ReadLine();
						string challenge = dat.ReadLine();
						dat.ReadLine();

						dat.Close();
						
						//Add to prerequisties to the database
						//Don't set if it's already present
						bool present = false;
						
						// The query is the same for every file: it checks whether the completed
						// challenge is already in the history.
						List< List< object > > r = DatabaseManager.Instance.ExecuteQuery( "main", "select * from challenge_history where title = " + Quote( name ) );
				
						if( r != null && r.Count > 0 && r[ 0 ].Count > 0 )
						{
							present = true;
						}

						// Suppose the name was new when the scan began. The first file inserts it,
						// and later files find it present, but because inserted is set, present is
						// cleared again, so every file gets the unlock check. If the name was
						// already recorded before the scan, present stays true and nothing
						// unlocks.
						if( !present )
						{
							DatabaseManager.Instance.ExecuteCommand( "main", "insert into challenge_history values(null, " + Quote( name ) + ")" );
							inserted = true;
						}
						else if( inserted )
						{
							present = false;
						}
						
						// A title unlocks only when its prerequisite is non-empty and equals the
						// completed challenge name.
						if( !present && prerequisite.Length > 0 && prerequisite.CompareTo( name ) == 0 )
						{
							present = false;
							
							r = DatabaseManager.Instance.ExecuteQuery( "main", "select * from challenge_history where title = " + Quote( challenge ) );
				
							if( r != null && r.Count > 0 && r[ 0 ].Count > 0 )
							{
								present = true;
							}
						
							// Titles already in the history are not shown again.
							if( !present )
							{
								challenges.Add( challenge );
							}
						}
					}
				}
			}

			// Leaves on a click or when nothing was unlocked, waiting in a loop until the button
			// is released so the click doesn't reach the next state.
			if( SDL.LeftButton || challenges.Count == 0 )
			{
				while( SDL.LeftButton ) SDL.Update();
				this.ModalRenderFadeOut( 120 );

				parent.RemoveState();
				
				GameState state = new GameStateMatchMenu();
				state.Parent = parent;
				
				parent.State.Push( state );
			}
		}
		#endregion
		#region Visual Processing
		public override void ProcessVisual( float ms, float ms2 )
		{
			// While another state is on top, only the loader is drawn.
			if( parent.State.Count > 0 && parent.State.Peek().GetType() != typeof( GameStateChallengeDialog ) )
			{
				Game.UpdateLoader( ms, true, 500, true );
			}
			else
			{
				if( challenges.Count == 0 )
				{
					parent.RemoveState();

					GameState state = new GameStateMainMenu();
					state.Parent = parent;
					parent.State.Push( state );
				}
				else
				{
					OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White );
	
					Gl.glColor3f( 1.0f, 1.0f, 1.0f );
					
					SpritesheetManager.Instance.GetSpriteSheet( "logo" ).BlitSpriteScale2D( "logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644 );
					
					OpenGL.DrawBox( 0, 0, OpenGL.Width, OpenGL.Height, Game.black );
					
					Colour right = new Colour( 0.05f, 0.31f, 0.38f, 0.6f );
					Colour left = new Colour( 0.0f, 0.69f, 0.73f, 0.0f );
	
					//Status overlay
					Font small = FontManager.Instance.GetFont( ".\\textures\\font_default.png" );
					
					DrawHeader( "CHALLENGES UNLOCKED!" );
					
					int[] m = small.MeasureString( "P" );
					
					// The box height is the row step times (count - 1) plus one text height plus
					// 20 of padding. With a text height of 20 and 3 titles: 2*30 + 20 + 20 = 100.
					int h = ( challenges.Count - 1 ) * ( m[ 1 ] + 10 ) + m[ 1 ] + 20;
					int y = OpenGL.Height / 2 - h / 2;
					
					int w = 0;
	
					for( int i = 0; i < challenges.Count; i++ )
					{
						m = small.MeasureString( challenges[ i ] );
						
						if( m[ 0 ] > w )
						{
							w = m[ 0 ]; 
						}
					}
					
					// The box is the widest title plus 50, centred horizontally.
					w += 50;
					
					OpenGL.DrawButton( OpenGL.Width / 2 - w / 2, OpenGL.Height / 2 - h / 2, OpenGL.Width / 2 + w / 2, OpenGL.Height / 2 + h / 2, right );
					
					Gl.glColor3f( 1.0f, 1.0f, 1.0f );
					
					y += 10;
					int x = OpenGL.Width / 2 - w / 2 + 10;
					
					int x1 = x + 20;
					
					int size = (int)SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ "ball" ].Frames[ 0 ].Width;
					int size2 = (int)SpritesheetManager.Instance.GetSpriteSheet( "gui" ).Sprites[ "gui" ].Animations[ "ball" ].Frames[ 0 ].Height;

					// At this point m holds the size of the last title measured in the width loop,
					// and its height sets the row step.
					y += m[ 1 ];
					
					for( int i = 0; i < challenges.Count; i++ )
					{
						// y is raised by 2 for the marker and ball, then restored before the text
						// is drawn, so only the marker is shifted. Row i's marker spans from
						// y+(i-1)*step+5 to y+i*step.
						y += 2;
						DrawButton3( x, y + ( i - 1 ) * ( m[ 1 ] + 10 ) + 5, x1, y + ( i - 0 ) * ( m[ 1 ] + 10 ) );
						
						int x2 = ( x + x1 ) / 2 - size / 2;
						// Centres the ball sprite in the marker box, using the first frame's size.
						int y2 = ( y + ( i - 1 ) * ( m[ 1 ] + 10 ) + 5 + y + ( i - 0 ) * ( m[ 1 ] + 10 ) ) / 2 - size2 / 2;
	
						//Draw a ball
						SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "ball", 0, x2, y2 );
						y -= 2;
						
						small.DrawString( x1 + 10, y + ( i - 0 ) * ( m[ 1 ] + 10 ), challenges[ i ], 0 );
						
						// first is cleared after row 0, so only the first title is posted, and
						// only on the first drawn frame. Failures are swallowed so drawing carries
						// on.
						if( first )
						{
							if( OptionsManager.Instance.UseTwitter )
							{
								try{
									Social.PostTweet( " unlocked a new challenge: " + challenges[ i ] + "!" );
								}catch( Exception )
								{
								}
							}
							
							if( OptionsManager.Instance.UseFacebook )
							{
								try{
									Social.PostWall( " unlocked a new challenge: " + challenges[ i ] + "!" );
								}catch( Exception )
								{
								}
							}
						}
						
						first = false;
					}
					
					SpritesheetManager.Instance.GetSpriteSheet( "gui" ).BlitSprite2D( "gui", "cursor", 0, SDL.MouseX, SDL.MouseY );
				
					
					// Fades in once, after the first frame has been drawn.
					if( faded )
					{
						faded = false;
						this.ModalRenderFadeIn( 120 );
					}
				}
			}
		}
		#endregion
	}
}
