/*
 * Runs the umpire decision reviews for a delivery (run out, front-foot no ball and LBW) and
 * records a run-out wicket. Each review plays back recorded frames by setting every object's
 * replay index, redrawing through parent.Display and drawing coloured status buttons. Between
 * frames it pumps Windows events and sleeps, so each call blocks its caller until the playback
 * ends. During playback the static GameInstance flags checkRunout, checkNoBall and checkLBW are
 * set, and they are cleared afterwards. CheckUDRS_LBW runs the no-ball check first, and
 * WicketRunout runs the run-out review before it records the dismissal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using System.Threading;
using GameEngine.Resources.Sound;

using global::Utility.Graphics;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;
using Tao.OpenGl;

namespace Cricket.Main
{
	public partial class GameStateDeliver : GameState
	{
        /// <summary>
        /// Returns -1 when no review is possible or neither batsman is near the broken end, 0 when
        /// the replay shows the batsman in, and 1 when it shows him out. The caller WicketRunout
        /// treats both -1 and 1 as a run out.
        /// </summary>
        public int CheckUDRS_RunOut()
        {
        	// Without models (2D) the batsmen have no bounding boxes to review: the decision stands.
        	if (this.parent.Batsman[0].GetBoundingBox()[0] == null)
        	{
        		return -1;
        	}
        	// Picks the end whose stumps show a "broke" animation, trying stumps 0 first.
        	int end = (this.parent.Stumps[0].Animation.IndexOf("broke") != -1 ? 0 : 1);
        	// If neither set is broken, the end falls back to whichever stumps are nearer the
        	// ball.
        	if (this.parent.Stumps[end].Animation.IndexOf("broke") == -1)
        	{
        		end = (GameObject.Ball.Instance.Position.Sub(this.parent.Stumps[0].Position).Length() < GameObject.Ball.Instance.Position.Sub(this.parent.Stumps[1].Position).Length() ? 0 : 1);
        	}
        	
        	
        	// Replay recording is forced on for the extra frames and restored to the caller's
        	// setting afterwards.
        	bool update = GameObject.GameObjectReplay.DoUpdate;
        	GameObject.GameObjectReplay.DoUpdate = true;
			// Advances every player and both stumps 20 more frames and records them, so the replay
			// runs on past the moment of the break.
			for (int i = 0; i < 20; i++)
			{
        		this.parent.Batsman[0].Update(this.lastMS, false);
        		this.parent.Batsman[0].AddReplay();
        		this.parent.Batsman[1].Update(this.lastMS, false);
        		this.parent.Batsman[1].AddReplay();
        		this.parent.Bowler.Update(this.lastMS, false);
        		this.parent.Bowler.AddReplay();
        		this.parent.WicketKeeper.Update(this.lastMS, false);
        		this.parent.WicketKeeper.AddReplay();
        		// Stumps are advanced through Render with no target, not Update, before their
        		// frames are stored.
        		this.parent.Stumps[0].Render(this.lastMS, null);
        		this.parent.Stumps[1].Render(this.lastMS, null);
        		this.parent.Stumps[0].AddReplay();
        		this.parent.Stumps[1].AddReplay();
			}
        	GameObject.GameObjectReplay.DoUpdate = update;
			
			int ro = -1;
			if (end == 0)
			{
				// End 0 is the negative-Y end. A batsman qualifies if he is running toward it and
				// his near edge lies within 20 units past the point 27 units in from that end,
				// while his far edge is still inside the other limit.
				if ((parent.Batsman[1].Velocity.Y < 0 && parent.Batsman[1].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 27 && parent.Batsman[1].GetBoundingBox()[0].Y < -PitchDescription.PITCH_LENGTH /2 + 27 + 20 && parent.Batsman[1].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH /2 - 27) ||
					(parent.Batsman[0].Velocity.Y < 0 && parent.Batsman[0].GetBoundingBox()[0].Y >-PitchDescription.PITCH_LENGTH /2 + 27  && parent.Batsman[0].GetBoundingBox()[0].Y < -PitchDescription.PITCH_LENGTH /2 + 27 + 20 && parent.Batsman[0].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH /2 - 27))
				{
					ro = 0;
				}
			}
			else if (end == 1)
			{
				// Mirror of the end-0 test for the positive-Y end, using a 24-unit inset: the
				// batsman's leading edge must lie between 24 and 44 units short of that end.
				if ((parent.Batsman[0].Velocity.Y > 0 && parent.Batsman[0].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH/2 - 24 && parent.Batsman[0].GetBoundingBox()[1].Y > PitchDescription.PITCH_LENGTH/2 - 24 - 20 && parent.Batsman[0].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 24) ||
					(parent.Batsman[1].Velocity.Y > 0 && parent.Batsman[1].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH/2 - 24 && parent.Batsman[1].GetBoundingBox()[1].Y > PitchDescription.PITCH_LENGTH/2 - 24 - 20 && parent.Batsman[1].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 24))
				{
					ro = 1;
				}
			}

			// With no batsman in the window, no third-umpire replay is shown and the original
			// decision stands.
			if (ro == -1)
			{
				return -1;
			}
			
			// Publishes the end under review for other code while the replay is shown. It is reset
			// to -1 before returning.
			GameInstance.checkRunout = ro;
			
			int s = -1;
			int e = -1;
			// s becomes the first recorded frame in which the reviewed stumps are broken.
			for (int i = 0; i < this.parent.Stumps[end].Replay.Count; i++)
			{
				if (this.parent.Stumps[end].Replay[i] != null && this.parent.Stumps[end].Replay[i].Animation.IndexOf("broke") != -1 && s == -1)
				{
					s = i;
				}
			}
			// Playback starts five frames before the break. For example, a break at frame 30
			// starts it at 25, and when no break is found s stays -1 and becomes 0.
			s = Math.Max(0, s - 5);
			// Playback runs to the longer of the bowler and stumps recordings, e.g. 120 bowler
			// frames against 100 stumps frames gives 120.
			e = Math.Max(this.parent.Bowler.Replay.Count, this.parent.Stumps[end].Replay.Count);

        	bool isOut = false;
        	Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");		// Used to get correct font

        	// Setting replay frames on the ball can change its state, so the live state is saved
        	// here and restored after playback.
        	Ball.BallState oldState = GameObject.Ball.Instance.state;
        	
			// Each object only takes frame i if its recording is that long. A shorter recording
			// stays on its last frame.
			for (int i = s; i < e; i++)
			{
				if (i < this.parent.Bowler.Replay.Count)
				{
					this.parent.Bowler.SetReplay(i);
				}
				if (i < this.parent.Batsman[0].Replay.Count)
				{
					this.parent.Batsman[0].SetReplay(i);
				}
				if (i < this.parent.Batsman[1].Replay.Count)
				{
					this.parent.Batsman[1].SetReplay(i);
				}
				if (i < this.parent.WicketKeeper.Replay.Count)
				{
					this.parent.WicketKeeper.SetReplay(i);
				}
				if (i < this.parent.Stumps[end].Replay.Count)
				{
					this.parent.Stumps[end].SetReplay(i);
				}
				if (i < GameObject.Ball.Instance.Replay.Count)
				{
					GameObject.Ball.Instance.SetReplay(i);
				}
				// Redraws the whole scene for the frame that was just set, then overlays the RUN
				// OUT indicator.
				this.parent.Display(1);
				Gl.glColor4f(1f, 1f, 1f, 1f);
				                
				// Compute the menu button's dimension.
				int xMin = OpenGL.Width - 50 - 200, yMin = OpenGL.Height / 2 - 15, xMax = 200, yMax = 30;
				// The button sits on the right for end 0 and moves to the left for end 1.
				if (end == 1)
				{
					// Make the button on the left
					xMin = 50;
				}
				int[] mszStr = new int[2]; 
				mszStr = font.MeasureString("RUN OUT");	// Make the text

				// Draw the button
				
				if (!isOut)
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
				}
				else
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
				}
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "RUN OUT", Colour.White, font);

                // Each frame stays on screen about 200 ms while window events keep being
                // processed.
                OpenGL.Update();
                for (int j = 0; j < 20; j++) 
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                if (i <= e)
                {
	                // Once the verdict turns to out it stays out, and the button stays red for the
	                // rest of the playback.
	                if (!isOut)
	                {
	                	// A verdict is only taken on frames where the reviewed stumps are already
	                	// broken.
	                	if (this.parent.Stumps[end].Animation.IndexOf("broke") != -1)
	                	{
							if (end == 0)
							{
								// Same creases as the candidate test, but without the 20-unit
								// window: any batsman still running toward this end and not past
								// its crease line counts as out.
								if ((parent.Batsman[1].Velocity.Y < 0 && parent.Batsman[1].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 27 && parent.Batsman[1].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH /2 - 27) ||
									(parent.Batsman[0].Velocity.Y < 0 && parent.Batsman[0].GetBoundingBox()[0].Y >-PitchDescription.PITCH_LENGTH /2 + 27 && parent.Batsman[0].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH /2 - 27))
								{
									isOut = true;
								}
							}
							if (end == 1)
							{
								if ((parent.Batsman[0].Velocity.Y > 0 && parent.Batsman[0].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH/2 - 24 && parent.Batsman[0].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 24) ||
									(parent.Batsman[1].Velocity.Y > 0 && parent.Batsman[1].GetBoundingBox()[1].Y < PitchDescription.PITCH_LENGTH/2 - 24 && parent.Batsman[1].GetBoundingBox()[0].Y > -PitchDescription.PITCH_LENGTH /2 + 24))
								{
									isOut = true;
								}
							}
	                	}
						// Holds the first out frame an extra 200 ms before playback continues.
						if (isOut)
			            {
			                for (int j = 0; j < 20; j++) 
			                {
			                    Application.DoEvents();
			                    Thread.Sleep(10);
			                }
			            }			
				    }
				}
			}
			
			// Restores only the ball state. Players and stumps are left on their last replay
			// frame.
			GameObject.Ball.Instance.state = oldState;
			
            // Clears the review marker, then holds the final frame for about two seconds.
            GameInstance.checkRunout = -1;
            for (int i = 0; i < 20; i++) 
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
			if (!isOut)
			{
				return 0;
			}
			return 1;
        }
        
        /// <summary>
        /// Only the first call does anything. Later calls return false at once until checkedNoBall
        /// is reset elsewhere. Returns true when a no ball is called, after applying the umpire
        /// signal, free hit and messages.
        /// </summary>
        public bool CheckUDRS_NoBall()
        {
			if (checkedNoBall)
        	{
        		return false;
        	}
			checkedNoBall = true;
			GameInstance.checkNoBall = true;
			
			int s = -1, e = -1;
			// s becomes the first frame with a "bowl" animation, and e becomes the first later
			// frame without one, i.e. the end of the bowling action.
			for (int i = 0; i < this.parent.Bowler.Replay.Count; i++)
			{
				if (this.parent.Bowler.Replay[i] != null && this.parent.Bowler.Replay[i].Animation.IndexOf("bowl") != -1)
				{
					if (s == -1)
					{
						s = i;
					}
				}
				else if (s != -1 && this.parent.Bowler.Replay[i] != null && this.parent.Bowler.Replay[i].Animation.IndexOf("bowl") == -1 && e == -1)
				{
					e = i;
				}
			}
			// Playback starts five frames before the action and runs to ten frames after it ends,
			// capped at the recording length.
			s = Math.Max(0, s - 5);

        	bool isOut = false;
        	Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");		// Used to get correct font
			for (int i = s; i < Math.Min(this.parent.Bowler.Replay.Count, e + 10); i++)
			{
				this.parent.Bowler.SetReplay(i);
				
				this.parent.Display(1);
				Gl.glColor4f(1f, 1f, 1f, 1f);
				                
				// Compute the menu button's dimension.
				int xMin = OpenGL.Width - 50 - 200, yMin = OpenGL.Height / 2 - 15, xMax = 200, yMax = 30;
				// The button moves to the left when the bowler is on the far side of stumps 1 in
				// X.
				if (this.parent.Bowler.Position.X > this.parent.Stumps[1].Position.X)
				{
					// Make the button on the left
					xMin = 50;
				}
				int[] mszStr = new int[2]; 
				mszStr = font.MeasureString("NO BALL");	// Make the text
	
				// Draw the button
				if (!isOut)
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
				}
				else
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
				}
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "NO BALL", Colour.White, font);
				
                OpenGL.Update();
                for (int j = 0; j < 20; j++) 
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                
                if (i <= e && this.parent.Bowler.Replay[i] != null)
            	{
	                // Above crease
	                if (this.parent.Bowler.Replay[i].Position.Y + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height - 14 < Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH - 26)
	                {
						// Uses the umpire for this over, chosen by over count parity. The chance
						// of calling it is 1 - Noball/5, so a rating of 2 gives 0.6 per judged
						// frame and a rating of 5 never calls it. With no umpire the chance is 0.
						if (this.r.NextDouble() < (this.parent.OfficiatingUmpires[(this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2)] != null ? 1.0f - UmpireManager.Instance.UmpireList[this.parent.OfficiatingUmpires[(this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2)]].Noball / 5f : 0.0f))
						{
							isOut = true;
						}
	                }
            	}
			}
			
			GameInstance.checkNoBall = false;
			// The review flag is already cleared, so the dialog and messages below draw normally.
			if (isOut)
			{
				// Umpire 0 plays the no-ball signal once.
				this.parent.Umpires[0].Animation = "noball_up";
				this.parent.Umpires[0].RepeatAnimation = false;
				this.parent.Umpires[0].AnimationDone = false;
				
				// The text message is only replaced if the delivery was not already a no ball.
				if (!this.isNoBall)
				{
					this.parent.Message = new String[]{"NO BALL"};
				}

				this.isNoBall = true;
				
            	// Only these four modes give a free hit. In any other mode the flag is cleared.
            	GameObject.Ball.Instance.FreeHit = this.parent.Mode == GameInstance.GameMode.OneDay || 
            									   this.parent.Mode == GameInstance.GameMode.T20 || 
            									   this.parent.Mode == GameInstance.GameMode.Test || 
            									   this.parent.Mode == GameInstance.GameMode.Beach;
			
				this.parent.AddMessage("NO BALL", new Colour(1, 0, 0, 0.75f), 5);
				
				// Stop the velocity vector from displaying
            	GameObject.Ball.Instance.Stipple = false;
				
				// Returns true straight after showing the dialog. The two-second hold below only
				// runs when no no ball was found.
				GameStateModalDialog m = new GameStateModalDialog("", this.parent.Bowler.Name+" has delivered a front-foot no ball.", false);
				m.Parent = this.Parent;
				m.Show();
				return true;
			}
            for (int i = 0; i < 20; i++) 
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
			return false;
        }
        
        /// <summary>
        /// isOut is the on-field decision and only matters for the umpire's-call case at the end. A
        /// no ball found first ends the review as not out.
        /// </summary>
        public bool CheckUDRS_LBW(bool isOut)
        {
			if (CheckUDRS_NoBall())
			{
				return false;
			}
			
        	// The ball is put in the Bowled state for the tracking animation, and the saved state
        	// is restored at the end.
        	Ball.BallState oldState = GameObject.Ball.Instance.State;
			GameObject.Ball.Instance.state = Ball.BallState.Bowled;
        	
        	GameInstance.checkLBW = true;
			GameObject.Ball.Instance.Stipple = true;
        	Vector3D ballVel = GameObject.Ball.Instance.Velocity.Copy();
        	// Camera offset, trail, position and velocity are saved here because the tracking
        	// animation moves the ball along its path.
        	this.referred = true;
        	
        	// Initialise the variables
        	Vector2D oldOffset = this.parent.Camera.Offset.Copy();
        	int bowlIdx = -1;					// The index at which the ball is released
        	int batIdx = -1;					// Where the batsman should start

        	// Shows the first recorded stumps frame during the tracking.
        	for (int i = 0; i < this.parent.Stumps[0].Replay.Count; i++)
			{
				if (this.parent.Stumps[0].Replay[i] != null)
				{
					this.parent.Stumps[0].SetReplay(i);
					break;
				}
			}
			
			// Make the bowler and batsman revert until the point where they were the same
			// (the batsman is getting ready for a shot, and the bowler is getting ready)
			for (int i = 0; i < this.parent.Bowler.Replay.Count - 1; i++)
			{
				// If the index of the bowl animation is sufficient, and is less than the
				// index of the batsman, take it
				if (bowlIdx == -1 && this.parent.Bowler.Replay[i] != null && this.parent.Bowler.Replay[i].Animation.IndexOf("bowl") != -1)
				{
					this.parent.Bowler.SetReplay(i);
					bowlIdx = i;
				}
				// The facing batsman's replay is read with the bowler's index i, so his recording
				// must be at least as long.
				if (batIdx == -1 && this.parent.Batsman[facing1].Replay[i] != null && IsShot(this.parent.Batsman[facing1].Replay[i].Animation))
				{
					this.parent.Batsman[facing1].SetReplay(i);
					batIdx = i;
				}
				if (bowlIdx != -1 && batIdx != -1)
				{
					break;
				}
			}
			
        	Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont( ".\\textures\\font_default.png" );		// Used to get correct font
        	Vector3D oldBallPos = GameObject.Ball.Instance.Position.Copy();
        	Vector3D oldBallVel = GameObject.Ball.Instance.Velocity.Copy();
            
            bool hitsStumps = false;						// Will the ball hit the stumps on the same side?
        	bool pitched = false;							// Has pitched in line
        	float crease = -100;							// Bouncing 1m from crease
        	int ballIdx = 0;								// Index at which the ball is at
        	
        	bool rightH = PlayerDescriptionManager.Instance.List[this.parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right;
        	
            this.parent.IsUDRS = true;
            // HitPadReplay is set when the bat did not hit the ball.
            this.parent.HitPadReplay = !this.hit;
            
            // A ball that struck the pad without bouncing uses the pad impact point as its bounce
            // position.
            if (GameObject.Ball.Instance.BouncedAt == null)
            {
            	GameObject.Ball.Instance.BouncedAt = this.hitPadAt.Copy();
            }
            
        	List<Vector3D> trail = GameObject.Ball.Instance.Trail;
        	List<Vector3D> path = new List<Vector3D>();
        	for (int i = 0; i < GameObject.Ball.Instance.BowlPath.Count; i++)
        	{
        		if (i < GameObject.Ball.Instance.BowlPath.Count - 1)
        		{
					// Despite its name, hitsStumps drives the PITCHED ON button. A right-hander's
					// ball passes if it bounced no more than 6 units past the stumps' X, and a
					// left-hander's if it bounced at or beyond it. BouncedAt does not change
					// inside this loop, so every iteration gives the same result.
					if (rightH &&
							GameObject.Ball.Instance.BouncedAt.X <= this.parent.Stumps[0].Position.X + 6 || 
							!rightH && 
							GameObject.Ball.Instance.BouncedAt.X >= this.parent.Stumps[0].Position.X)
	        		{
	        			hitsStumps = true;
	        		}
        		}
        		
        		// The first phase stops at the first path point at ground height (Z <= 1). ballIdx
        		// keeps the last point above it.
        		if (GameObject.Ball.Instance.BowlPath[i].Z <= 1)
        		{
        			break;
        		}
        		ballIdx = i;
        		path.Add(GameObject.Ball.Instance.BowlPath[i]);
        		GameObject.Ball.Instance.Trail = path;
        		GameObject.Ball.Instance.Position = GameObject.Ball.Instance.BowlPath[i].Copy();
        		this.parent.Display(10);
                Gl.glColor4f(1f, 1f, 1f, 1f);
                
                // Compute the menu button's dimension.
                int xMin = 50, yMin = OpenGL.Height / 2 - 55, xMax = 200, yMax = 30;
				int[] mszStr = new int[2]; 
				mszStr = font.MeasureString("PITCHED ON");	// Make the text

                // The PITCHED ON result is only coloured on the frame just before the bounce.
                // Until then the neutral button is drawn.
                if (i < GameObject.Ball.Instance.BowlPath.Count - 1 && GameObject.Ball.Instance.BowlPath[i+1].Z <= 1)
                {
					if (!hitsStumps)
					{
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
					}
					else
					{
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
					}
                }
                else
                {
	                GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);
                }
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "PITCHED ON", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("IN LINE");	// Make the text
				GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);
				
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "IN LINE", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("HITTING");	// Make the text
				GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);

				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "HITTING", Colour.White, font);
                
				OpenGL.Update();
                for (int j = 0; j < 15; j++) 
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
        	}
			// Pauses 500 ms on the bounce before the path after it is drawn.
			for (int j = 0; j < 50; j++) 
            {
            	Application.DoEvents();
            	Thread.Sleep(10);
            }

            // The second phase continues the path from the bounce point to the end of the recorded
            // delivery.
            for (int i = ballIdx; i < GameObject.Ball.Instance.BowlPath.Count; i++)
        	{
            	int iA = GameObject.Ball.Instance.BowlPath.Count - 1;
            	if (iA == i)
            	{
					// The IN LINE result (the pitched flag) is true when the last path point's X
					// lies within 7 units from the stumps' X.
					if (GameObject.Ball.Instance.BowlPath[iA].X >= this.parent.Stumps[0].Position.X && 
						GameObject.Ball.Instance.BowlPath[iA].X <= this.parent.Stumps[0].Position.X + 7)
	        		{
	        			pitched = true;
	        		}
            	}
        		
        		path.Add(GameObject.Ball.Instance.BowlPath[i]);
        		GameObject.Ball.Instance.Trail = path;
        		GameObject.Ball.Instance.Position = GameObject.Ball.Instance.BowlPath[i].Copy();
        		this.parent.Display(10);
                Gl.glColor4f(1f, 1f, 1f, 1f);
                
                // Compute the menu button's dimension.
                int xMin = 50, yMin = OpenGL.Height / 2 - 55, xMax = 200, yMax = 30;
				int[] mszStr = new int[2]; 
				mszStr = font.MeasureString("PITCHED ON");	// Make the text

				if (!hitsStumps)
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
				}
				else
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
				}
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "PITCHED ON", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("IN LINE");	// Make the text
				
            	if (iA == i)
            	{
					if (!pitched)
					{
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
					}
					else
					{
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
					}
				}
				else
				{
					GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);
				}
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "IN LINE", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("HITTING");	// Make the text
				GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);

				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "HITTING", Colour.White, font);
                
                for (int j = 0; j < 15; j++) 
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
				OpenGL.Update();
        	}
			
			for (int j = 0; j < 50; j++) 
            {
				Application.DoEvents();
                Thread.Sleep(10);
            }
        	
			// A copy of the ball is launched with its velocity at the pad to project where it
			// would have gone. It steps until it is 5 units past the stumps.
			Ball fakeBall = GameObject.Ball.Instance.Copy();
			fakeBall.Velocity = this.velocityAtPad.Copy();
			
			// The stumps' box is widened by 0.5 on both X sides and on top only for the
			// intersection test, and restored right after in both branches.
			Vector3D[] bb = this.parent.Stumps[0].GetBoundingBox();
			while (fakeBall.Position.Y > this.parent.Stumps[0].Position.Y - 5)
			{
				fakeBall.Update(this.parent.QuickSim, 1, 50, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, this.parent.Stumps[0].Position, true, 
				this.parent.IsFlipped, this.parent.Cloud != null ? this.parent.Cloud.CloudCover : 0, this.parent.Mode);
				GameObject.Ball.Instance.Position = fakeBall.Position.Copy();
				bb[0].X -= 0.5f;
				bb[1].X += 0.5f;
				bb[1].Z += 0.5f;
				// A hit on the widened box whose centre falls outside the true box gives 0.5
				// (clipping, orange). A centre inside gives 1.0 (red). A later frame overwrites an
				// earlier result.
				if (GameObject.IsoModel.Intersects(GetBallModel().GetBoundingBox(fakeBall.Position), bb))
				{
					bb[0].X += 0.5f;
					bb[1].X -= 0.5f;
					bb[1].Z -= 0.5f;
					if (fakeBall.Position.X < bb[0].X || fakeBall.Position.X > bb[1].X || fakeBall.Position.Z > bb[1].Z)
					{
						crease = 0.5f;
					}
					else
					{
						crease = 1.0f;
					}
				}
				else
				{
					bb[0].X += 0.5f;
					bb[1].X -= 0.5f;
					bb[1].Z -= 0.5f;
				}
				// prev is true when one more step at the pad velocity would carry the ball past
				// the stumps, so the HITTING verdict is revealed on the last frame.
				bool prev = fakeBall.Position.Y + velocityAtPad.Y < this.parent.Stumps[0].Position.Y - 5;
				
				this.parent.Display(10);
                Gl.glColor4f(1f, 1f, 1f, 1f);

                // Compute the menu button's dimension.
                int xMin = 50, yMin = OpenGL.Height / 2 - 55, xMax = 200, yMax = 30;
				int[] mszStr = new int[2]; 
				mszStr = font.MeasureString("PITCHED");	// Make the text
                
    			if (!hitsStumps)
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
				}
				else
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
				}
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "PITCHED", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("IN LINE");	// Make the text
				if (!pitched)
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
				}
				else
				{
					GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
				}
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "IN LINE", Colour.White, font);

				yMin += 40;
				mszStr = font.MeasureString("HITTING");	// Make the text
				// HITTING is grey when the ball never touched the box (crease still -100), orange
				// for clipping and red for a full hit.
				if (prev)
				{
	                if (crease < 0)
	                {
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Grey);
	                }
	                else if (crease < 1)
	                {
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Orange_);
	                }
	                else
	                {
						GameStateMenu.DrawButtonStatic(xMin, yMin, xMin + xMax, yMin + yMax, Colour.Red_);
	                }
				}
				else
				{
					GameStateMenu.DrawButton3(xMin, yMin, xMin + xMax, yMin + yMax);
				}
				
				GameState.DrawOutline(xMin + 5, yMin + 5 + mszStr[1], 1, "HITTING", Colour.White, font);

                OpenGL.Update();
                for (int j = 0; j < 15; j++) 
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                
                if (prev)
                {
                	break;
                }
			}
			
			// Holds the completed projection for about two seconds before restoring the ball and
			// camera.
			for (int j = 0; j < 200; j++) 
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
			
			GameObject.Ball.Instance.Trail = trail;
			GameObject.Ball.Instance.Position = oldBallPos.Copy();
			GameObject.Ball.Instance.Velocity = ballVel;
			
			this.parent.Camera.Offset = oldOffset.Copy();
            
			this.parent.IsUDRS = false;
            this.parent.HitPadReplay = false;

            GameObject.Ball.Instance.Stipple = false;
        	GameInstance.checkLBW = false;
        	GameObject.Ball.Instance.State = oldState;
        	// Not out when the ball misses, when it only clips and the on-field call was not out,
        	// or when either of the first two checks fails. For example, crease 0.5 with isOut
        	// true gives out.
        	if (crease < 0 || (crease < 1 && !isOut) || !hitsStumps || !pitched)
        	{
				GameStateModalDialog dm = new GameStateModalDialog("", 
				"The umpire has decided that there is insufficient evidence to award the lbw decision. "+this.parent.Batsman[facing1].Name+" will continue batting.", false);
				dm.Parent = this.Parent;
				dm.Show();
				return false;
			}
        	GameObject.Ball.Instance.Velocity = ballVel;
			// On an out decision the stumps show their last recorded frame.
			for (int i = this.parent.Stumps[0].Replay.Count - 1; i >= 0; i--)
			{
				if (this.parent.Stumps[0].Replay[i] != null)
				{
					this.parent.Stumps[0].SetReplay(i);
					break;
				}
			}
			GameStateModalDialog d = new GameStateModalDialog("", 
				"The umpire has decided that there is sufficient evidence to award the lbw decision. "+this.parent.Batsman[facing1].Name+" has been given out.", false);
			d.Parent = this.Parent;
			d.Show();
			return true;
        }
        /// <summary>
        /// ro is used as a player name key for the run-out credit and the dismissal text. idx
        /// selects the dismissed batsman.
        /// </summary>
        private void WicketRunout(string ro, int idx)
        {
			// Only a review result of 0 cancels the wicket. -1 (no review possible) and 1 both go
			// on to record the run out.
			int v = CheckUDRS_RunOut();
			
			if (v == 0)
			{
				return;
			}
			
			bool rightHand = PlayerDescriptionManager.Instance.List[this.parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right;

        	// Swaps which batsman is recorded as facing.
        	this.parent.InningStatistics[this.parent.InningNumber].Facing = (this.parent.InningStatistics[this.parent.InningNumber].Facing + 1) % 2;
        	
        	// The bat result takes the first edge flag that is set, in this order, and falls back
        	// to Miss.
        	BallStatistics.BatResult br = BallStatistics.BatResult.Miss;
			if (this.leadingEdge)
			{
				br = BallStatistics.BatResult.LeadingEdge;
			}
			else if (this.topEdged)
			{
				br = BallStatistics.BatResult.TopEdge;
			}
			else if (this.bottomEdged)
			{
				br = BallStatistics.BatResult.BottomEdge;
			}
			else if (this.insideEdge)
			{
				br = BallStatistics.BatResult.InsideEdge;
			}
			else if (this.edged)
			{
				br = BallStatistics.BatResult.Edge;
			}
			
			// Create the ball statistics
			BallStatistics ballStat = new BallStatistics{BResult = br, SpeedOffBat = offBat, Batsman = this.parent.Batsman[ofacing].Name, 
				Intro = this.parent.Bowler.Name + " to " + Strip(this.parent.Batsman[ofacing].Name) + ":" + UpdateIntro()};
			
        	// Field placement comes from the pick-up point when the ball was fielded, otherwise
        	// from the ball's current position.
        	UpdateField(this.pickedUp != null ? this.pickedUp : GameObject.Ball.Instance.Position, ref ballStat);
        	
        	ballStat.Shot = this.sshot;
        	ballStat.Runs = this.runs;
			// In Beach mode five runs are deducted and the result is recorded as a Miss instead of
			// a run out.
			if (this.parent.Mode == GameInstance.GameMode.Beach)
			{
				ballStat.Runs -= 5;
			}
			ballStat.Result = (this.parent.Mode == GameInstance.GameMode.Beach ? BallStatistics.BallResult.Miss : BallStatistics.BallResult.RunOut);
			ballStat.ID = this.parent.Batsman[idx].Name;
			// The player named by ro is credited with a run out.
			PlayerDescriptionManager.Instance.List[ro].Runouts++;

			this.parent.Umpires[1].Animation = rightHand ? "out_left" : "out_right";
			ballStat.Aux = "run out|("+Strip(ro) + ")";
			ballStat.IsNoBall = this.isNoBall;
        	ballStat.Speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;
			// catchPos refers to the same object as pickedUp, so zeroing Z here also flattens the
			// stored pick-up point before the distance is measured.
			Vector3D catchPos = this.pickedUp;
			if (catchPos != null)
			{
				catchPos.Z = 0;
				GameObject.Ball.Instance.Distance = this.CalculateDistance(catchPos);
			}

			if (this.runs > 0 && !this.edged)
			{
				GameObject.Ball.Instance.Solid = true;
			}
			
			// Stamina, replays, commentary and the result screens are skipped while practising.
			if (this.parent.IsPracticing == GameInstance.PracticeMode.None)
			{
				UpdateStamina();
	        	this.parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0;
				this.parent.Fade = 0;
				
				UpdateReplays();

				// This gets the commentary for each ball.
				if (this.parent.IsPracticing == GameInstance.PracticeMode.None)
				{
					if (!this.parent.QuickSim)
					{
						// Fielding commentary is generated only once per innings statistics entry.
						// Spoken commentary is queued only when its volume is above 0.01.
						if (this.parent.InningStatistics[this.parent.InningNumber].FieldDescr == null)
						{
							Queue<string> comms = new Queue<string>();
							if (this.parent.InningStatistics[this.parent.InningNumber].FieldDescr == null)
							{
								this.parent.InningStatistics[this.parent.InningNumber].FieldDescr = CommentaryManager.Instance.GetFieldingCommentary(this.runs, this.sshot.Trim(), true, ballStat.Aux, this.edged, comms);
							}
   							UpdateCommentary(ref comms);
							InningStatistics.TransformQueue(ref comms);
							
							SoundManager.Instance.ClearQueue();
							
							if (OptionsManager.Instance.CommentaryVolume > 0.01f)
								SoundManager.Instance.Queue(comms);
						}
					}
				}

				// Clears out any non-important states for display
				this.parent.State.Clear();
				
				// Cricinfo like display
				GameState gR = new GameStateFallOfWicket(ballStat, ofacing, this);
				gR.Parent = this.Parent;
				this.parent.State.Push(gR);    		

				// With auto replay on, the replay state is pushed after the fall-of-wicket state,
				// so it sits on top of it.
				if (OptionsManager.Instance.AutoReplay)
        		{
					GameState g = new GameStateReplay(ballStat, this);
					g.Parent = this.Parent;
					this.parent.State.Push(g);
        		}
			}
        }
    }
}
