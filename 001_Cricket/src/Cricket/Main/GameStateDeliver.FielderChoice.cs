/*
 * Chooses which fielder chases the ball and where they should run, and detects when the ball's
 * latest movement passes through a fielder. The boundary logic predicts where the ball will cross
 * the boundary ellipse. It then gives each candidate fielder a turn through FindBest, hiding every
 * other player via the shared ignore set, and compares how long each would take to reach the ball.
 * The FindBest variants fill the shared lists fp, fs, fh, fi (and fn) with the position, speed,
 * height and index of each eligible player. They pass these to Ball.FindBestPosition, whose
 * returned point carries the chosen index in Z, and split that into a BallCollision. Every call
 * clears those lists first, so a nested call replaces whatever the caller had put in them.
 */
namespace Cricket.Main
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using Cricket.Main.GameObject;
	using Cricket.Utility.Maths;

	/// <summary>
	/// Play state
	/// </summary>
	public partial class GameStateDeliver : GameState
	{
		/// <summary>
		/// Returns the predicted boundary point in X,Y and the chosen fielder index in Z, or -1
		/// when no fielder is picked.
		/// </summary>
		private Vector3D MoveBoundaryFielders(float ms, bool update)
		{
			// Because && binds tighter than ||, ignoreBound on its own forces the (0,0,-1) early
			// exit whenever the ball is not thrown. The other route to that exit is a ball slower
			// than 2 units with pp inside the boundary ellipse.
			if (Ball.Instance.State != Ball.BallState.Thrown)
				if (Ball.Instance.Velocity.Length() < 2.0f && IsPointInsideEllipse(pp.X, pp.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2) || ignoreBound)
					return new Vector3D(0.0f, 0.0f, -1.0f);

			// Counts only the calls that get past the early exit.
			boundCount++;

			Vector3D p = Ball.Instance.FindBoundaryPosition(ms);
			// Z is cleared here because it is overwritten with the fielder index before returning.
			p.Z = 0.0f;

			BallCollision b = null;
			int newIdx = -1;

			// The search only runs when the predicted boundary point lies outside the ellipse;
			// otherwise newIdx stays -1.
			if (!IsPointInsideEllipse(p.X, p.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
			{
				// If ball is heading to a fielder, leave it be
				bool skip = false;
				// skip becomes true when a fielder already outside the ellipse lies in the ball's
				// direction of travel from pp on both axes. Later candidates are then limited to
				// fielders inside the ellipse.
				for (int k = 0; k < parent.Fielders; k++)
					if (!IsPointInsideEllipse(parent.Fielder[k].Position.X, parent.Fielder[k].Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
						if (Math.Sign(parent.Fielder[k].Position.X - pp.X) == Math.Sign(Ball.Instance.Velocity.X) && Math.Sign(parent.Fielder[k].Position.Y - pp.Y) == Math.Sign(Ball.Instance.Velocity.Y))
						{
							skip = true;
							break;
						}

				float min1 = float.MaxValue;
				float min2 = float.MaxValue;

				// Without update, only fielders already outside the ellipse qualify. A slip
				// fielder is excluded when the ball is edged, moving toward negative Y, and ahead
				// of that fielder or the keeper in Y.
				for (int i = 0; i < parent.Fielders; i++)
					if (i != nominated)
						if (update || !IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
							if (parent.Fielder[i].FieldPosition == null || parent.Fielder[i].FieldPosition.IndexOf("slip") == -1 || !edged || !(Ball.Instance.Velocity.Y < 0.0f) || !(Ball.Instance.Position.Y > parent.Fielder[i].Position.Y) && !(Ball.Instance.Position.Y > parent.WicketKeeper.Position.Y))
								if (!skip || !IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
								{
									// The ignore set hides indices 0 to 8 other than i, plus 9 and
									// 10, which FindBest uses for the keeper and bowler. The
									// following FindBest call therefore can only pick fielder i.
									ignore.Clear();
									for (int k = 0; k < 9; k++)
										if (k != i)
											ignore.Add(k);
									ignore.Add(9);
									ignore.Add(10);

									BallCollision b1 = FindBest(ms, false);
									ignore.Clear();

									// If fielder i can intercept, its time competes in min2;
									// otherwise its time to the boundary point competes in min1.
									// Time is distance divided by FieldSpeed*ms*(1+GetSpeed): for
									// example, 120 units at speed 2, ms 1 and GetSpeed 0.5 gives
									// 120/3 = 40.
									if (b1 != null && b1.Index == i)
									{
										if (b1.Point != null)
										{
											b1.Point.Z = 0.0f;
											float timeToReach = parent.Fielder[i].Position.Sub(b1.Point).Length() / (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * ms * (1.0f + GetSpeed));
											// newIdx is shared by both minima, so it ends up
											// holding whichever fielder updated either minimum
											// last in loop order.
											if (timeToReach < min2)
											{
												min2 = timeToReach;
												b = b1;
												newIdx = b1.Index;
											}
										}
									}
									else
									{
										float timeToReach = parent.Fielder[i].Position.Sub(p).Length() / (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * ms * (1.0f + GetSpeed));
										if (timeToReach < min1)
										{
											min1 = timeToReach;
											newIdx = i;
										}
									}
								}
			}

			// The best interceptor is sent to its point right away unless it is also the returned
			// index. The returned fielder is left to the caller through Z.
			if (b != null && b.Index != newIdx)
				parent.Fielder[b.Index].MoveTo(ms, b.Point, PlayerDescriptionManager.Instance.List[parent.Fielder[b.Index].Name].FieldSpeed * (1.0f + GetSpeed), parent.Mode);

			p.Z = newIdx;
			return p;
		}

		/// <summary>
		/// Scores each fielder by distance from pp divided by the boundary radius. A fielder must
		/// sit on the ball's side of the pitch centre on at least one axis. Each mismatched axis
		/// halves the score; for example, pd 0.8 with only X matching scores 0.4. The highest score
		/// wins, and Z is -1 if no fielder qualifies.
		/// </summary>
		private Vector3D MoveBoundaryFieldersBackup(float ms)
		{
			Vector3D p = Ball.Instance.FindBoundaryPosition(ms);
			p.Z = 0.0f;

			int bestFielder = -1;
			float bestScore = float.MinValue;

			for (int i = 0; i < parent.Fielders; i++)
			{
				float pd = parent.Fielder[i].Position.Sub(pp).Length() / Field.Instance.BoundaryRadius;
				float px = Math.Sign(parent.Fielder[i].Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2));
				float py = Math.Sign(parent.Fielder[i].Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2));

				if (!float.IsNaN(px) && !float.IsNaN(py) && !float.IsNaN(Ball.Instance.Velocity.X) && !float.IsNaN(Ball.Instance.Velocity.Y) && !float.IsNaN(pd) && pd > 0.0f)
					if (px == Math.Sign(Ball.Instance.Velocity.X) || py == Math.Sign(Ball.Instance.Velocity.Y))
					{
						float score = pd;

						if (px != Math.Sign(Ball.Instance.Velocity.X))
							score /= 2.0f;
						if (py != Math.Sign(Ball.Instance.Velocity.Y))
							score /= 2.0f;

						if (score > bestScore)
						{
							bestScore = score;
							bestFielder = i;
						}
					}
			}

			p.Z = bestFielder;
			return p;
		}

		/// <summary>
		/// Searches all eligible players for the earliest interception. The parameter ignore
		/// shadows the field this.ignore; when true, it excludes lastThrown and skips the keeper
		/// and bowler entirely.
		/// </summary>
		private BallCollision FindBest(float ms, bool ignore)
		{
			findCount++;

			BallCollision bc = new BallCollision();

			// Fielder state variables
			fp.Clear();
			fs.Clear();
			fh.Clear();
			fi.Clear();
			fn.Clear();

			// A slip fielder facing a ball moving toward negative Y and ahead of them in Y is
			// excluded. They stay in only when the ball is behind or level with them in Y, moving
			// at speed 2 or more, and has not hit pad or body.
			for (int i = 0; i < parent.Fielders; i++)
				if (!this.ignore.Contains(i))
					if (parent.Fielder[i].FieldPosition == null || parent.Fielder[i].FieldPosition.IndexOf("slip") == -1 || !(Ball.Instance.Velocity.Y < 0.0f) || !(Ball.Instance.Position.Y > parent.Fielder[i].Position.Y) && !(Ball.Instance.Velocity.Length() < 2.0f) && !hitPad && !hitBody)
						if (!parent.Fielder[i].Animation.StartsWith("dive"))
							if (!ignore || lastThrown != i)
							{
								fn.Add(parent.Fielder[i].FieldPosition);
								fp.Add(parent.Fielder[i].Position.Copy());
								fs.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1.0f + GetSpeed));
								fh.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Height);
								fi.Add(i);
							}

			if (!ignore)
			{
				// The keeper joins as index 9 and the bowler as index 10, but only if not dazed,
				// not diving or already dived, and not the target of the last throw.
				if (!this.ignore.Contains(9) && !dazed.Contains(parent.WicketKeeper.Name) && !thrownToKeeper && !parent.WicketKeeper.Animation.StartsWith("dive") && !dived.Contains(parent.WicketKeeper.Name))
				{
					fn.Add("keeper");
					fp.Add(parent.WicketKeeper.Position.Copy());
					fs.Add(PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1.0f + GetSpeed));
					fh.Add(PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].Height);
					fi.Add(9);
				}

				if (!this.ignore.Contains(10) && !dazed.Contains(parent.Bowler.Name) && !thrownToBowler && !parent.Bowler.Animation.StartsWith("dive") && !dived.Contains(parent.Bowler.Name))
				{
					fn.Add("bowler");
					fp.Add(parent.Bowler.Position.Copy());
					// The bowler is given half of their listed fielding speed.
					fs.Add(PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1.0f + GetSpeed) * 0.5f);
					fh.Add(PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Height);
					fi.Add(10);
				}
			}

			Vector3D bounce = null;
			Vector3D p;

			// If ball is epxected to bounce
			if (Ball.Instance.InAir && !bounced)
			{
				// Find bounce position
				bounce = Ball.Instance.FindBouncePosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count);

				// If bounce exists, adjust positions
				if (bounce != null)
				{
					// Target 16 unit higher than bounce
					bounce.Y -= 16.0f;

					// Find position
					p = Ball.Instance.FindBestPosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count, Ball.Instance.Position.Copy(), fp, fs, fh, fi, false, fn);

					// Fall back to the bounce position
					if (p != null && p.Z < bounce.Z)
					{
						// The fielder index from p is kept while the target point becomes the
						// shifted bounce position.
						float fielderIdx = p.Z;
						p = bounce.Copy();
						p.Z = fielderIdx;
					}
				}
				else
					p = Ball.Instance.FindBestPosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count, Ball.Instance.Position.Copy(), fp, fs, fh, fi, false, fn);
			}
			else
				p = Ball.Instance.FindBestPosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count, Ball.Instance.Position.Copy(), fp, fs, fh, fi, false, fn);

			// If no position is found, bc is returned without Index or Point being assigned here.
			int idx = -1;

			if (p != null)
			{
				idx = (int)p.Z;
				p.Z = 0.0f;

				bc.Index = idx;
				bc.Point = p;
			}

			return bc;
		}

		/// <summary>
		/// Restricts the search to fielder tIdx alone. Slips qualify only on an edge, with the
		/// position name compared in lower case. A throw to the bowler or keeper leaves the lists
		/// empty.
		/// </summary>
		private BallCollision FindBestOne(float ms, int tIdx)
		{
			BallCollision bc = new BallCollision();

			// Fielder state variables
			fp.Clear();
			fs.Clear();
			fh.Clear();
			fi.Clear();

			if (!thrownToBowler && !thrownToKeeper)
				for (int i = 0; i < parent.Fielders; i++)
					if (tIdx == i)
						if (parent.Fielder[i].FieldPosition == null || parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") == -1 || edged)
						{
							fp.Add(parent.Fielder[i].Position.Copy());
							fs.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1.0f + GetSpeed));
							fh.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Height);
							fi.Add(i);
						}

			Vector3D p;

			p = Ball.Instance.FindBestPosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count, Ball.Instance.Position.Copy(), fp, fs, fh, fi, false, null);

			int idx = -1;

			// Index is set to -1 explicitly, so callers can test for no interception.
			bc.Index = -1;
			if (p != null)
			{
				idx = (int)p.Z;
				p.Z = 0.0f;

				bc.Index = idx;
				bc.Point = p;
			}

			return bc;
		}

		/// <summary>
		/// Evaluates one fielder k with speed scaled by spd. When no interception is found, it
		/// falls back to the boundary point tagged with k.
		/// </summary>
		private BallCollision FindBestDive(int k, float ms, bool ignore, float spd)
		{
			BallCollision bc = new BallCollision();

			// Fielder state variables
			fp.Clear();
			fs.Clear();
			fh.Clear();
			fi.Clear();

			if (!thrownToBowler && !thrownToKeeper)
				if (!dazed.Contains(parent.Fielder[k].Name) && !parent.Fielder[k].Animation.StartsWith("dive"))
				{
					fp.Add(parent.Fielder[k].Position.Copy());
					fs.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[k].Name].FieldSpeed * spd * (1.0f + GetSpeed));
					fh.Add(PlayerDescriptionManager.Instance.List[parent.Fielder[k].Name].Height);
					fi.Add(k);
				}

			Vector3D p;

			p = Ball.Instance.FindBestPosition(ms, this.parent.InningStatistics[this.parent.InningNumber].Over.Count, Ball.Instance.Position.Copy(), fp, fs, fh, fi, false, null);

			if (p == null)
			{
				p = Ball.Instance.FindBoundaryPosition(ms);
				if (p != null)
					p.Z = k;
			}

			int idx = -1;

			if (p != null)
			{
				idx = (int)p.Z;
				p.Z = 0.0f;

				bc.Index = idx;
				bc.Point = p;
			}

			return bc;
		}

		/// <summary>
		/// Samples the ball's last movement segment in (int)(100*ms/1.5) steps: ms 1.5 gives 100
		/// steps and ms 3 gives 200. It returns the first non-dazed fielder whose hit box contains
		/// a sample, or -1.
		/// </summary>
		public int FindBallFielderCollision(float ms)
		{
			float divs = 0.0f;
			Vector3D intersection = null;
			Vector3D ballPreviousPosition = Ball.Instance.PreviousPosition.Copy();
			Vector3D ballPosition = Ball.Instance.Position.Copy();

			for (int i = 0; i < parent.Fielders; i++)
				if (!dazed.Contains(parent.Fielder[i].Name))
				{
					divs = (100) * (ms / 1.5f);
					// Compute ball movement
					float stepX = (ballPosition.X - ballPreviousPosition.X) / divs;
					float stepY = (ballPosition.Y - ballPreviousPosition.Y) / divs;
					// Reset intersection point
					intersection = ballPreviousPosition.Copy();
					// Reset dropped catch
					dropped = false;
					// foundball is reset for each fielder.
					bool foundball = false;

					for (int k = 0; (k < (int)divs); k++)
					{
						if (foundball)
							break;

						// Default for prone collision
						bool intersect = false;

						// If animation is dive
						bool dive = parent.Fielder[i].Animation.ToLower().StartsWith("dive");

						// Break if fielder is diving and ball has been thrown
						if (dive && Ball.Instance.State == Ball.BallState.Thrown)
							break;

						if (dive)
						{
							// Get sprite bounds
							Vector3D bounds = Resources.Sprites.SpriteFrame.GetBounds(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, 16.0f, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Height, parent.Fielder[i].Angle);

							// bounds holds X and Y as the corner and Z and W as width and height.
							int sxmin = (int)bounds.X, sxmax = (int)bounds.X + (int)bounds.Z, symin = (int)bounds.Y, symax = (int)bounds.Y + (int)bounds.W;

							Vector3D sv = parent.Fielder[i].Velocity.Copy();

							// The box is widened by 8 units only on the side the fielder is moving
							// toward. For example, a leftward velocity lowers sxmin by 8.
							if (sv.X < 0.0f)
								sxmin += Math.Sign(sv.X) * 8;
							if (sv.X > 0.0f)
								sxmax += Math.Sign(sv.X) * 8;

							if (sv.Y < 0.0f)
								symin += Math.Sign(sv.Y) * 8;
							if (sv.Y > 0.0f)
								symax += Math.Sign(sv.Y) * 8;

							// Find collision
							intersect = !(intersection.X < sxmin) && !(intersection.X > sxmax) && !(intersection.Y < symin) && !(intersection.Y > symax);
						}
						else
						{
							// A standing fielder's hit box is 20 wide and 36 tall, starting at
							// their position.
							intersect = !(intersection.X < parent.Fielder[i].Position.X) && !(intersection.X > parent.Fielder[i].Position.X + 20.0f) && !(intersection.Y < parent.Fielder[i].Position.Y) && !(intersection.Y > parent.Fielder[i].Position.Y + 36.0f);
						}

						if (intersect)
						{
							return i;
						}

						// Each step advances by the same stride, so the samples run from the
						// previous position toward the current one.
						intersection.X += stepX;
						intersection.Y += stepY;
					}
				}
			return -1;
		}
	}
}
