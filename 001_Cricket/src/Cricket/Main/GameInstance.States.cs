/*
 * Runs the per-frame flow of a match around a stack of game states. The type of the state on top
 * decides what each frame does. UpdateOnly either moves the 2D follow camera or steps and renders
 * the simulation, and Look builds the 3D view. Look picks its eye and target in a fixed priority:
 * run-out, LBW and no-ball review views first, then the career action camera, then the camera
 * chosen in options. That last camera eases from a fixed view to following the ball, using the
 * shared waiting and waitTime fields across frames. RemoveState restores the field when a delivery
 * choice is backed out, and the remaining members are drawing and geometry helpers.
 */
namespace Cricket.Main
{
	using System;
	using System.Data.SQLite;
	using System.Windows.Forms;

	using GameObject;
	using Resources.Textures;
	using global::Utility.Graphics;
	using Resources.Fonts;

	using Tao.OpenGl;
	using Tao.Sdl;

	using Cricket.Utility.Maths;
	
	// Manages the main game, when game is loaded everything is loaded into a variable of this class
	public partial class GameInstance
	{
		public bool ShowStats
		{
			get { return showStats; }
			set { showStats = value; }
		}

		// Removed all states to go back to Main Menu
		public void RemoveAllStates()
		{
			// Clear discards every state at once and skips the field, bowler and camera resets
			// that RemoveState performs for a delivery-choice state.
			state.Clear();
		}

		// Remove one State
		public void RemoveState()
		{
			// On an empty stack this method does nothing.
			if (state.Count > 0)
			{
				// Peek comes before Pop so the state about to be removed can be inspected and its
				// settings read back.
				GameState gameState = state.Peek();

				// if Bowl_Choose Delivery
				if (gameState.State == GameState.GameStateEnum.Bowl_ChooseDelivery)
				{
					// Reset Player and Fielders Position
					this.ResetField();
					// Puts every object back in its pre-delivery position before the
					// delivery-choice state is dropped, so the next state starts from a clean
					// field.
					this.ResetBowler();
					this.ResetBall();
					this.ResetKeeper();
					this.ResetStumps();
					this.ResetUmpires();
					this.ResetCamera();

					// The batsman is reset only while a practice mode is active.
					if (this.isPracticing != PracticeMode.None)
					{
						this.ResetBatsman();
					}

					// Set Bowler to look straight
					PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualElevation = (gameState as GameStateChooseDelivery).Elevation;
					// The casts rely on a state reporting Bowl_ChooseDelivery being a
					// GameStateChooseDelivery; its stored elevation, special and speed become the
					// bowler's actual values again.
					PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial = (gameState as GameStateChooseDelivery).Special;
					PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed = (gameState as GameStateChooseDelivery).Speed;
				}

				// The pop happens only after the resets, while gameState still refers to the
				// removed state.
				state.Pop();
			}
		}
		
		// Run Completed by two batman
		public float RunCompleted1
		{
			// Fraction of a run covered by batsman 0, measured along Y between 10 and 165 (a span
			// of 155). When Facing is 0 this batsman runs from 165 toward 10, so Y = 87.5 gives
			// (165 - 87.5) / 155 = 0.5. The result is not clamped to 0..1.
			get
			{
				if (this.inningStatistics[this.inningNumber].Facing == 0)
				{
					return (165 - this.batsman[0].Position.Y) / 155;
				}
				return (this.batsman[0].Position.Y - 10) / 155;
			}
		}

		/// <summary>
		/// Mirror of RunCompleted1 for batsman 1, who runs the opposite way: with Facing 0, Y =
		/// 87.5 gives (87.5 - 10) / 155 = 0.5.
		/// </summary>
		public float RunCompleted2
		{
			get
			{
				if (this.inningStatistics[this.inningNumber].Facing == 0)
				{
					return (this.batsman[1].Position.Y - 10) / 155;
				}
				return (165 - this.batsman[1].Position.Y) / 155;
			}
		}
		
		/// <summary>
		/// Draws the text four times in black, shifted one unit left, right, up and down, and then
		/// once in colour c on top, which leaves a dark outline. The outline uses c's alpha.
		/// Blending is switched off and the colour reset to opaque white afterwards, so later
		/// drawing is not tinted.
		/// </summary>
		public static void DrawOutlineA(int x, int y, string txt, Colour c, Font f)
		{
			if (txt == null)
				return;
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			Gl.glColor4f(0, 0, 0, c.Alpha);
			f.DrawStringA(x - 1 , y, txt, 0);
			f.DrawStringA(x + 1 , y, txt, 0);
			f.DrawStringA(x, y - 1, txt, 0);
			f.DrawStringA(x, y + 1, txt, 0);
			Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
			f.DrawStringA(x, y, txt, 0);
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glColor4f(1, 1, 1, 1);
		}

		public float[,,] RoughOffset
		{
			set { this.roughOfs = value; }
			get { return this.roughOfs; }
		}

		/// <summary>
		/// Cosine easing between x and y. The weight f = (1 - cos(a·π)) / 2 is 0 at a = 0, 0.5 at a
		/// = 0.5 and 1 at a = 1. For example, x = 10, y = 20 and a = 0.25 gives f ≈ 0.146 and a
		/// result of about 11.46.
		/// </summary>
		public float CosInterpolate(float x, float y, float a)
		{
			double ft = a * Math.PI;
			float f = (1 - (float) Math.Cos(ft)) * 0.5f;
			return x * (1 - f) + y * f;
		}

		public float ConeAngle
		{
			set { coneAngle = value; }
			get { return coneAngle; }
		}
		
		// Can Enable/disable UDRS
		public bool IsUDRS
		{
			get { return this.udrs; }
			set { udrs = value; }
		}
		
		// Update only, update game and physics
		public void UpdateOnly(float ratio)
		{
			// On an empty state stack there is no top state, so the type is null.
			Type type = state.Count > 0 ? state.Peek().GetType() : null;
			// A message on top freezes the frame: neither the camera nor the simulation moves.
			if (state.Count > 0 && type == typeof(GameStateMessage))
				return;

			// if Not Summary and (not quick sim and not simulate or autobatting)
			if (!IsSummary && (!OptionsManager.Instance.QuickSimulation || ratio < 0) &&
			    ((type != null && type != typeof (GameStateEndOfMatch) &&
			      !type.IsSubclassOf (typeof (GameStateMenu)))) || type == typeof (GameStateReplay))
			{
				// Only while the ball is delivered and has not passed the stumps
				if ((type == typeof (GameStateDeliver) &&
				     (Ball.Instance.State != Ball.BallState.Bowled ||
				      Ball.Instance.Position.Y - Ball.Instance.Position.Z < stump[0].Position.Y)) &&
				    !float.IsNaN (Ball.Instance.Velocity.X) && 
				    !float.IsNaN(Ball.Instance.Velocity.Y) && 
				    !float.IsNaN(Ball.Instance.Velocity.Length()))
				{
					// Because || binds looser than &&, a replay on top always enters the outer
					// branch. The camera still moves only for a delivery whose ball is not yet
					// bowled or is short of stumps[0] and has a valid velocity. The follow target
					// is the ball scaled by zoom minus half the screen size, which centres the
					// ball.
					camera.Follow(
						Ball.Instance.Position.X*camera.Zoom - global::Utility.Graphics.OpenGL.Width/2, 
						Ball.Instance.Position.Y*camera.Zoom - global::Utility.Graphics.OpenGL.Height/2, 
						Ball.Instance.Velocity.Length()*camera.Zoom, ratio
					);
					// Update runs after Follow so the newly set target is applied in the same
					// frame.
					camera.Update (ratio);
				}
			}
			else
			{
				// If Un-managed Batting
				bool autoBatting = (TeamManager.Instance.IsCPUBatting () || this.QuickSim || OptionsManager.Instance.Simulate) &&
					(!TeamManager.Instance.IsManagedBatting () || (
						this.InningStatistics != null && this.InningNumber < this.InningStatistics.Length && 
						this.InningNumber > -1 && this.InningStatistics[this.InningNumber] != null && 
						this.InningStatistics[this.InningNumber].AutoBattingLineup));

				// If Un-managed Bowling
				bool autoBowling = (TeamManager.Instance.IsCPUBowling() || OptionsManager.Instance.Simulate) &&
					(!TeamManager.Instance.IsManagedBowling () || (
						this.InningStatistics != null && this.InningNumber < this.InningStatistics.Length && 
						this.InningNumber > -1 && this.InningStatistics[this.InningNumber] != null && 
						this.InningStatistics[this.InningNumber].AutoBowlingLineup));

				// An empty stack is tested first because type is null then. Otherwise the
				// simulation is stopped by any menu state, the listed match-flow states, and the
				// lineup and batting-order selections only while ManualSelect is on. Choosing a
				// bowler or batsman lets it run only under quick sim or the matching automatic
				// flag. autoBatting is set when the CPU bats, quick sim or Simulate is on, and the
				// side is unmanaged or the current inning uses an automatic lineup, with
				// InningNumber bounds-checked first.
				if (state.Count == 0 ||
					(!type.IsSubclassOf (typeof (GameStateMenu)) &&
					 (!OptionsManager.Instance.ManualSelect || 
					  !type.IsSubclassOf(typeof(GameStateLineupSelection)) &&
					    !type.IsSubclassOf(typeof(GameStateBattingOrder))) && 
					 type != typeof (GameStateMatchState) &&
					 type != typeof (GameStateEndOfMatch) &&
					 type != typeof (GameStateInningBreak) && 
					 type != typeof (GameStateMessage) &&
					 type != typeof (GameStateVersus) && 
					 (type != typeof (GameStateChooseBowler) || this.quickSim || autoBowling) &&
					 (type != typeof (GameStateChooseBatsman) || this.quickSim || autoBatting)))
				{
					// The simulation is stepped with the frame ratio and then rendered in the same
					// call.
					simulation.Update (ratio, 0);
					simulation.Render (ratio);
				}
			}
		}

		// Look At the particular Camera Vector
		public void LookAt(float ex, float ey, float ez, float tx, float ty, float tz, float ux, float uy, float uz)
		{
			// The old eye is saved before it is overwritten, so prevEye always holds the previous
			// call's eye.
			prevEye.X = eye.X;
			prevEye.Y = eye.Y;
			prevEye.Z = eye.Z;
			eye.X = ex;
			eye.Y = ey;
			eye.Z = ez;
			target.X = tx;
			target.Y = ty;
			target.Z = tz;
			up.X = ux;
			up.Y = uy;
			up.Z = uz;
			// gluLookAt multiplies the current matrix, so it relies on Look having just loaded the
			// identity.
			Tao.OpenGl.Glu.gluLookAt(ex, ey, ez, tx, ty, tz, ux, uy, uz);
		}
		
		// Look after camera changes
		public void Look(float ratio)
		{

			OpenGL.Init3D(60, 1, 6000);
			Gl.glDisable(Gl.GL_CULL_FACE);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			// The modelview is reset each frame; if no branch below calls LookAt, the view stays
			// at identity.
			Gl.glLoadIdentity();

			// checkRunout holds the stump index under review, or -1 when there is none; the review
			// views outrank every other camera.
			if (checkRunout != -1)
			{
				// The run-out camera sits 100 units to the side the bowler approached from and 50
				// high, looking at the stump's base offset 26 along Y.
				if (this.Bowler.LastApproach < Stumps[1].Position.X)
				{
					LookAt(Stumps[checkRunout].Position.X - 100, Stumps[checkRunout].Position.Y - 26, 50, Stumps[checkRunout].Position.X, Stumps[checkRunout].Position.Y - 26, 0, 0, 0, 1);
				}
				else 
				{
					LookAt(Stumps[checkRunout].Position.X + 100, Stumps[checkRunout].Position.Y - 26, 50, Stumps[checkRunout].Position.X, Stumps[checkRunout].Position.Y - 26, 0, 0, 0, 1);
				}
			}
			else if (checkLBW)
			{
				// LBW view: 15 units beyond the ball along Y at height 12, looking toward
				// stumps[0] at the same height.
				LookAt(0, Ball.Instance.Position.Y + 15, 12, 0, Stumps[0].Position.Y, 12, 0, 0, 1);
			}
			else if (checkNoBall)
			{
				// No-ball view: like the run-out view but closer (40 units) and always at
				// stumps[1].
				if (this.Bowler.LastApproach < Stumps[1].Position.X)
				{
					LookAt(Stumps[1].Position.X - 40, Stumps[1].Position.Y - 26, 50, Stumps[1].Position.X, Stumps[1].Position.Y - 26, 0, 0, 0, 1);
				}
				else 
				{
					LookAt(Stumps[1].Position.X + 40, Stumps[1].Position.Y - 26, 50, Stumps[1].Position.X, Stumps[1].Position.Y - 26, 0, 0, 0, 1);
				}
			}
			else
			{
				// The action camera applies only in career mode, outside quick sim, and with one
				// of the listed delivery-cycle states on top.
				if (actionCam && IsCareer && !quickSim &&
					state.Count > 0 && (
						state.Peek().GetType() == typeof(GameStateChooseDelivery) || 
						state.Peek().GetType() == typeof(GameStateChooseBatsman) || 
						state.Peek().GetType() == typeof(GameStateChooseBowler) || 
						state.Peek().GetType() == typeof(GameStateRunUp) || 
						state.Peek().GetType() == typeof(GameStateDeliver) || 
						state.Peek().GetType() == typeof(GameStateBoundary) ||
						state.Peek().GetType() == typeof(GameStateFallOfWicket)
					)
				)
				{
					// When the user neither plays nor bats off strike, the view depends only on
					// whether the user's team is batting.
					if (!ShouldPlay && !ShouldBatOffStrike)
					{
						if (ShouldBat || TeamManager.Instance.BattingTeam == this.FindPlayerTeam())
						{ // If the user is batting
							bool inRunUp = state.Peek().GetType() == typeof(GameStateRunUp);

							// Outside Test mode the eye sits 150 units inside the boundary and 50
							// high; in Test mode it sits at the boundary and 300 high. During the
							// run-up the target height is fixed at 32.
							if (mode != GameMode.Test)
							{
								LookAt(-Pitch.Instance.Description.BoundarySizeW + 150, 0, 50,
									-Ball.Instance.Position.X, Ball.Instance.Position.Y, (inRunUp ? 32 : Ball.Instance.Position.Z), 0, 0, 1);
							}
							else
							{
								LookAt(-Pitch.Instance.Description.BoundarySizeW, 0, 300,
									-Ball.Instance.Position.X, Ball.Instance.Position.Y, (inRunUp ? 32 : Ball.Instance.Position.Z), 0, 0, 1);
							}
						}
						else
						{ // The user is fielding
							// When WasSelected is false no LookAt is made here. Otherwise the
							// career player is found among the fielders by name, with the
							// wicketkeeper as the fallback.
							if (WasSelected)
							{
								// In case this user was a fielder.
								bool inRunUp = state.Peek().GetType() == typeof(GameStateRunUp);

								bool foundUser = false;
								string careerPlayer = this.FindCareerPlayer();
								for (int p = 0; p < Fielders; p++)
								{
									if (Fielder[p].Name == careerPlayer)
									{
										Vector3D fielderPosition = Fielder[p].Position.Add(Fielder[p].GetCenter());
										// Unit direction from the fielder's centre toward the
										// ball, scaled to 20; the eye is placed that far along it
										// at height 32.
										Vector3D cameraOffset = Ball.Instance.Position.Sub(fielderPosition).Normalize().Multiply(20);
										LookAt(-(fielderPosition.X) - (cameraOffset.X), (fielderPosition.Y) + (cameraOffset.Y), 32, -Ball.Instance.Position.X,
											Ball.Instance.Position.Y, (inRunUp ? 32 : Ball.Instance.Position.Z), 0, 0, 1);
										foundUser = true;
										break;
									}
								}
								if (!foundUser)
								{
									Vector3D keeperPosition = WicketKeeper.Position.Add(WicketKeeper.GetCenter());
									Vector3D keeperOffset = Ball.Instance.Position.Sub(keeperPosition).Normalize().Multiply(20);
									LookAt(-(keeperPosition.X) - (keeperOffset.X), (keeperPosition.Y) + (keeperOffset.Y), 32, -Ball.Instance.Position.X,
										Ball.Instance.Position.Y, (inRunUp ? 32 : Ball.Instance.Position.Z), 0, 0, 1);

								}
							}
						}
					}
					else
					{
						// inDeliver covers both choosing the delivery and the run-up.
						bool inDeliver = state.Peek().GetType() == typeof(GameStateChooseDelivery) || state.Peek().GetType() == typeof(GameStateRunUp);
						if (ShouldBat || ShouldBatOffStrike)
						{
							// If the user is batting
							int batterIndex = this.InningStatistics[this.InningNumber].Facing;
							// Off strike switches to the other batter: Facing 0 gives index 1, and
							// 1 gives 0.
							if (ShouldBatOffStrike)
								batterIndex = (batterIndex + 1) % 2;
							Vector3D batsmanPosition = this.Batsman[batterIndex].Position;
							batsmanPosition = batsmanPosition.Add(this.Batsman[batterIndex].GetCenter());

							Vector3D batsmanNotPosition = this.Batsman[(batterIndex + 1) % 2].Position;
							var batter = this.Batsman[batterIndex];
							// A batter counts as running once the Y speed exceeds 0.1 in either
							// direction.
							bool isRunning = batter.Velocity != null && Math.Abs (batter.Velocity.Y) > 0.1;
							// A standing non-striker gets the fixed direction (0, 1, 0) so the
							// look-ahead below has a usable direction.
							Vector3D batsmanVelocity = ShouldBatOffStrike && !isRunning ? new Vector3D(0, 1, 0) : this.Batsman[batterIndex].Velocity;
							Vector3D camera = Ball.Instance.Position.Sub(batsmanPosition).Normalize().Multiply(ShouldBatOffStrike ? 15 : 25);

							// Four cases in order. Running toward the ball along Y watches the
							// ball. Running while the ball is hit, thrown or held looks 100
							// velocity-lengths ahead along the run. A non-striker before or during
							// the delivery watches the other batter. Anything else watches the
							// ball, with the target height 0 while it is being delivered.
							if (isRunning
							    && Math.Sign (Ball.Instance.Position.Y - this.Batsman [batterIndex].Position.Y) ==
							    Math.Sign (batsmanVelocity.Y)
							   ) {
								LookAt(-(batsmanPosition.X) - (camera.X), (batsmanPosition.Y) + (camera.Y), 32, -Ball.Instance.Position.X,
									Ball.Instance.Position.Y, (inDeliver || Ball.Instance.State == Ball.BallState.Bowled) ? 0 : Ball.Instance.Position.Z, 0, 0, 1);
							} else if (isRunning && (Ball.Instance.State == Ball.BallState.Hit || Ball.Instance.State == Ball.BallState.Thrown || Ball.Instance.State == Ball.BallState.Held)) {
								LookAt(-(batsmanPosition.X) - (camera.X), (batsmanPosition.Y) + (batsmanVelocity.Y * (ShouldBatOffStrike ? 25 : 25)), 32, -(batsmanPosition.X + batsmanVelocity.X), batsmanPosition.Y + batsmanVelocity.Y * (100f), 20, 0, 0, 1);
							} else if ((inDeliver || Ball.Instance.State == Ball.BallState.Bowled) && ShouldBatOffStrike) {
								LookAt(-(batsmanPosition.X) - (camera.X), (batsmanPosition.Y) + (camera.Y), 32, -(batsmanNotPosition.X), (batsmanNotPosition.Y), 20, 0, 0, 1);
							} else {
								LookAt(-(batsmanPosition.X) - (camera.X), (batsmanPosition.Y) + (camera.Y), 32, -Ball.Instance.Position.X,
									Ball.Instance.Position.Y, (inDeliver || Ball.Instance.State == Ball.BallState.Bowled) ? 0 : Ball.Instance.Position.Z, 0, 0, 1);
							}
						}
						else if(ShouldBowl)
						{
							// For the bowler, a delivery still in flight as Bowled counts as
							// delivering, so the view stays on the stumps.
							inDeliver = inDeliver || (this.State.Peek().GetType() == typeof(GameStateDeliver) && Ball.Instance.State == Ball.BallState.Bowled);
							float bowlZ = this.Bowler.Position.Z;
							Vector3D bowlerPosition = this.Bowler.Position.Add(this.Bowler.GetCenter());
							// The raw bowler Z is kept instead of the centre-adjusted one.
							bowlerPosition.Z = bowlZ;
							Vector3D stumpsPosition = this.Stumps[0].Position;
							// While choosing a delivery the eye is pushed 30 units along Y for
							// this call; the offset is undone after LookAt.
							if (state.Peek().GetType () == typeof(GameStateChooseDelivery))
								bowlerPosition.Y += 30f;

							// The eye is at least 32 high. Targets are the stumps while delivering
							// and the ball otherwise, with the target height held at 32 or more.
							LookAt(-(bowlerPosition.X), (bowlerPosition.Y), this.State.Peek().GetType() == typeof (GameStateChooseDelivery) ? 32 : Math.Max(32,bowlerPosition.Z + 32), inDeliver ? -stumpsPosition.X : - Ball.Instance.Position.X, 
								inDeliver || Ball.Instance.State == Ball.BallState.Bowled ? stumpsPosition.Y : Ball.Instance.Position.Y, inDeliver ? 32 : Math.Max(32, Ball.Instance.Position.Z), 0, 0, 1);
							if (this.State.Peek ().GetType () == typeof(GameStateChooseDelivery))
								bowlerPosition.Y -= 30f;
						} else if(ShouldKeep)
						{
							Vector3D keeperPosition = WicketKeeper.Position.Add(WicketKeeper.GetCenter());
							// The keeper camera uses a shorter offset of 10 toward the ball.
							Vector3D keeperOffset = Ball.Instance.Position.Sub(keeperPosition).Normalize().Multiply(10);
							LookAt(-(keeperPosition.X) + keeperOffset.X, (keeperPosition.Y) + (keeperOffset.Y), 32, -Ball.Instance.Position.X, 
							       Ball.Instance.Position.Y, inDeliver ? 32 : Ball.Instance.Position.Z, 0, 0, 1);
						}
						else
						{
							int cam = OptionsManager.Instance.Camera;
							// A dynamic camera shifts both of its From positions by the ball's Y,
							// signed like From1, so it tracks the ball along the pitch.
							float DynZoom = cameras[cam].Dynamic ? Math.Sign(cameras[cam].From1) * Ball.Instance.Position.Y : 0;

							// The fixed view holds during the run-up, with no ball in play, or
							// once a bowled ball is within 32 units of the keeper's Y. Setting
							// waiting arms the transition that follows.
							if (state.Peek().GetType() == typeof(GameStateRunUp) || Ball.Instance.State == Ball.BallState.None ||
								(Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y > WicketKeeper.Position.Y - 32))
							{
								LookAt(0, cameras[cam].From1 + DynZoom, cameras[cam].Height1,
									   0, cameras[cam].From2 + DynZoom, cameras[cam].Height2,
									   0, 0, 1);
								waiting = true;
							}
							else
							{
								// The first frame after the fixed view sets waitTime to 50. The
								// weight w = waitTime / 50 then blends the fixed view (w = 1) into
								// a ball-following view (w = 0) with Back added to the eye's Y. At
								// waitTime 25 each coordinate is halfway between the two.
								float maxWait = 50;
								if (waiting)
								{
									waiting = false;
									waitTime = maxWait;
								}
								// Animate camera into position after ball delivery
								LookAt(0 * waitTime / maxWait - Ball.Instance.Position.X * ( 1 - waitTime / maxWait), (cameras[cam].From1 + DynZoom) * waitTime / maxWait + (Ball.Instance.Position.Y + cameras[cam].Back) * ( 1 - waitTime / maxWait), cameras[cam].Height1,
										0 * waitTime / maxWait - Ball.Instance.Position.X * ( 1 - waitTime / maxWait), (cameras[cam].From2 + DynZoom) * waitTime / maxWait + Ball.Instance.Position.Y * ( 1 - waitTime / maxWait), cameras[cam].Height2,
										0, 0, 1);
								// The countdown pauses during a replay and is clamped at 0. With
								// ratio 1 the move takes 50 frames.
								if (state == null || state.Count == 0 || state.Peek().GetType() != typeof(GameStateReplay))
								{
									waitTime -= ratio;
									if (waitTime < 0)
                                        waitTime = 0;
								}
							}
						}
					}
				}
				else 
				{
					// Default camera when not actioncam or not instant or not delivering
					int cam = OptionsManager.Instance.Camera;
					// Same fixed-to-follow camera as the action-camera fallback. Here the stack
					// may be empty, so Count is checked before Peek.
					float DynZoom = cameras[cam].Dynamic ? Math.Sign(cameras[cam].From1) * Ball.Instance.Position.Y : 0;

                    if ((state.Count > 0 && state.Peek().GetType() == typeof(GameStateRunUp)) || Ball.Instance.State == Ball.BallState.None ||
                        (Ball.Instance.State == Ball.BallState.Bowled && Ball.Instance.Position.Y > WicketKeeper.Position.Y - 32))
                    {
                        LookAt(0, cameras[cam].From1 + DynZoom, cameras[cam].Height1,
                               0, cameras[cam].From2 + DynZoom, cameras[cam].Height2,
                               0, 0, 1);
                        waiting = true;
                    }
                    else
                    {
                        float maxWait = 50;
                        if (waiting)
                        {
                            waiting = false;
                            waitTime = maxWait;
                        }
                        // Animate camera into position after ball delivery
                        LookAt(0 * waitTime / maxWait - Ball.Instance.Position.X * ( 1 - waitTime / maxWait), (cameras[cam].From1 + DynZoom) * waitTime / maxWait + (Ball.Instance.Position.Y + cameras[cam].Back) * ( 1 - waitTime / maxWait), cameras[cam].Height1,
                                0 * waitTime / maxWait - Ball.Instance.Position.X * ( 1 - waitTime / maxWait), (cameras[cam].From2 + DynZoom) * waitTime / maxWait + Ball.Instance.Position.Y * ( 1 - waitTime / maxWait), cameras[cam].Height2,
                                0, 0, 1);
                        if (state == null || state.Count == 0 || state.Peek().GetType() != typeof(GameStateReplay))
                        {
                            waitTime -= ratio;
                            if (waitTime < 0)
                                waitTime = 0;
                        }
                    }
                }
			}

			// Both matrices are read before the X mirror below, so the stored modelview does not
			// include it.
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, modelview);
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, projection);

			// Flips X for everything drawn afterwards, which is why each X passed to LookAt above
			// is negated.
			Gl.glScaled(-1, 1, 1);
		}

		/// <summary>
		/// Builds an axis-aligned box between the two corners from six quads, one per face, each
		/// mapped to the full 0..1 texture range.
		/// </summary>
		public IsoModel CreatePipe(float x1, float y1, float z1, float x2, float y2, float z2, string tex)
		{
			IsoModel model = new IsoModel();

			// The texture is looked up by name through the shared texture manager.
			model.Texture = TextureManager.Instance.GetTexture(tex);

			model.AddQuad(0.000001f,
						new Vector3D(x1, y1, z1),
						new Vector3D(x2, y1, z1),
						new Vector3D(x2, y2, z1),
						new Vector3D(x1, y2, z1),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);

			model.AddQuad(0.000001f,
						new Vector3D(x1, y1, z2),
						new Vector3D(x2, y1, z2),
						new Vector3D(x2, y2, z2),
						new Vector3D(x1, y2, z2),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);

			model.AddQuad(0.000001f,
						new Vector3D(x1, y1, z1),
						new Vector3D(x2, y1, z1),
						new Vector3D(x2, y1, z2),
						new Vector3D(x1, y1, z2),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);

			model.AddQuad(0.000001f,
						new Vector3D(x1, y2, z1),
						new Vector3D(x2, y2, z1),
						new Vector3D(x2, y2, z2),
						new Vector3D(x1, y2, z2),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);

			model.AddQuad(0.000001f,
						new Vector3D(x1, y1, z1),
						new Vector3D(x1, y2, z1),
						new Vector3D(x1, y2, z2),
						new Vector3D(x1, y1, z2),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);

			model.AddQuad(0.000001f,
						new Vector3D(x2, y1, z1),
						new Vector3D(x2, y2, z1),
						new Vector3D(x2, y2, z2),
						new Vector3D(x2, y1, z2),
						new Vector2D(0.0f, 0.0f),
						new Vector2D(1.0f, 0.0f),
						new Vector2D(1.0f, 1.0f),
						new Vector2D(0.0f, 1.0f), 4);
			
		    // Triangulate returns a new model, so the result must be assigned back before it is
		    // returned.
		    model = model.Triangulate(0.0001F);
			return model;
		}
	}
}
