/*
 * Runs the fielding side of one frame of a delivery: it picks which player chases the ball, sends
 * the keeper and bowler back to the stumps, starts dives, and turns contact between ball and
 * player into a pickup, a catch or a caught wicket. Players are addressed by index: 0 to 8 are
 * parent.Fielder entries, 9 is the wicket keeper and 10 is the bowler. Fields such as nominated,
 * boundaryNominated, attacked, dived, keeperChase and wDived carry these decisions from one call
 * to the next. The shared ignore list is refilled just before each FindBest call, so its contents
 * depend on the step that filled it last.
 */
using System;
using System.Windows.Forms;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Tao.Sdl;
using System.Collections.Generic;

namespace Cricket.Main
{
	/// <summary>
	/// DeliverState is an ball delivery/batting game state.
	/// </summary>
	public partial class GameStateDeliver : GameState
	{
		/// <summary>
		/// Returns true at once in practice mode, and also after WicketCaught completes a catch or
		/// after a fielder 0 to 8 takes hold of the ball. Otherwise it returns rwrw2, which is true
		/// only when CheckWicket succeeded while the CPU bowls unmanaged. The update flag turns on
		/// the ray-interception pass that marks fielders as attacked and the periodic nomination
		/// through FindBest. Without it, only existing nominations, dives and contacts are handled.
		/// </summary>
		private bool DoFielding(float ms, bool update)
		{
			// In practice the method returns true at once and does no fielding work.
			if (parent.IsPracticing != GameInstance.PracticeMode.None)
			{
				return true;
			}
			// Both timers add up frame milliseconds. runRecheck only raises toCheck for later use.
			// recheck controls the nomination checks that follow.
			recheck += ms;
			runRecheck += ms;
			if (runRecheck > RUN_RECHECK_TIME)
			{
				// The timer is set to zero rather than reduced by RUN_RECHECK_TIME, so any time
				// past the threshold is not carried into the next period.
				runRecheck = 0f;
				// GOTTA RUN -> SO RE-EVALUATE!!
				this.toCheck = true;
			}
			if (recheck >= RECHECK_TIME)
			{
				// The reset works the same way: each recheck starts a fresh RECHECK_TIME period,
				// whatever the frame length.
				recheck = 0f;
				// A keeper (9) or bowler (10) nomination is dropped at every recheck, so it has to
				// be won again through FindBest. A fielder nomination is dropped only once the
				// ball has slowed below 1.5; for example, a velocity length of 1.2 frees the
				// fielder.
				if (nominated == 9 || nominated == 10) {
					nominated = -1;
				} else if (nominated < 9 && nominated != -1 && Ball.Instance.Velocity.Length() < 1.5f) {
					nominated = -1;
				}
				// The ball counts as heading toward the slips when it is edged, or when it moves
				// in negative Y with a Y speed more than 1.5 times its X speed. For example,
				// velocity (1, -2) qualifies because 2 > 1.5. A non-slip nominee then gives way if
				// some slip is already close to the ball.
				if (GameObject.Ball.Instance.State == Ball.BallState.Hit && 
				    (edged || Ball.Instance.Velocity.Y < 0f && Math.Abs(Ball.Instance.Velocity.Y) > 1.5f * Math.Abs(Ball.Instance.Velocity.X)) &&
				    nominated != -1 && nominated < 9 && parent.Fielder[nominated].FieldPosition.IndexOf("slip") == -1) {
					// CHECK THE SLIPS
					bool nearSlip = false;
					// A slip is near when the ball's Y is at most the slip's Y plus 10, or when
					// the ball is within 32 in X and 20 in Y of the slip while moving slower than
					// 2. The first slip that matches ends the search.
					for (int i = 0; i < parent.Fielders; i++)
					{
						if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
						{
							if (Ball.Instance.Position.Y <= parent.Fielder[i].Position.Y + 10f || 
							    (Math.Abs(Ball.Instance.Position.X - parent.Fielder[i].Position.X) < 32f && 
							    Ball.Instance.Position.Y <= parent.Fielder[i].Position.Y + 20f &&
							    Ball.Instance.Velocity.Length() < 2f))
							{
								nearSlip = true;
								break;
							}
						}
					}
					if (nearSlip)
					{
						nominated = -1;
					}
				}
				// This second pass covers clean hits moving in negative Y with no steepness limit,
				// using the same nearness test. Both passes can run in one recheck, and either one
				// can clear the nomination.
				if (GameObject.Ball.Instance.State == Ball.BallState.Hit &&
				    edged == false &&
				    Ball.Instance.Velocity.Y < 0f &&
				    nominated != -1 && nominated < 9 && parent.Fielder[nominated].FieldPosition.IndexOf("slip") == -1)
				{
					// CHECK THE SLIPS
					bool nearSlip = false;
					for (int i = 0; i < parent.Fielders; i++)
					{
						if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
						{
							if (Ball.Instance.Position.Y <= parent.Fielder[i].Position.Y + 10f || 
							    (Math.Abs(Ball.Instance.Position.X - parent.Fielder[i].Position.X) < 32f && 
							    Ball.Instance.Position.Y <= parent.Fielder[i].Position.Y + 20f &&
							    Ball.Instance.Velocity.Length() < 2f))
							{
								nearSlip = true;
								break;
							}
						}
					}
					if (nearSlip)
					{
						nominated = -1;
					}
				}
			}
			// MoveBoundaryFielders runs only while no boundary fielder is assigned and updateBound
			// is set. The vector it returns carries a target in X and Y and the chosen fielder's
			// index in Z, with -1 meaning no fielder.
			if (boundaryNominated == -1 && updateBound)
			{
				float thisMS = ms;
				Vector3D mtt = MoveBoundaryFielders(thisMS, (update && (DateTime.Now - lastFieldCheckTime).TotalMilliseconds >= 0d && boundaryNominated == -1));
				int rm = (int)mtt.Z;
				// A boundary fielder is taken only if it differs from the main nominee and is not
				// already marked attacked. Once taken, it stays boundaryNominated even when one of
				// the next checks stops it from moving.
				if (rm != -1 && nominated != rm)
				{
					if (!attacked.ContainsKey(parent.Fielder[rm].Name) || !attacked[parent.Fielder[rm].Name])
					{
						boundaryNominated = rm;
						// A fielder already in a dive animation, or flagged in inPlace, keeps
						// doing what it is doing. It is still recorded as boundaryNominated.
						if (!parent.Fielder[boundaryNominated].Animation.StartsWith("dive"))
						{
							if (!inPlace.ContainsKey(parent.Fielder[boundaryNominated].Name) || !inPlace[parent.Fielder[boundaryNominated].Name])
							{
								// When a boundary rider sets off on a clean hit, a moving keeper
								// is stopped and sent to the stumps. This does not happen if the
								// keeper is already heading there or is itself a nominee.
								if (!edged && !keeperToStumps && parent.WicketKeeper.Moving && nominated != 9 && boundaryNominated != 9)
								{
									parent.WicketKeeper.Stop();
									MoveKeeperToStumps(ms, false);
								}
								// The target is shifted by -8 in X and -16 in Y and flattened to
								// the ground. Every ball-chasing MoveTo in this method uses this
								// same offset.
								mtt.X -= 8f;
								mtt.Y -= 16f;
								mtt.Z = 0f;
								// The run speed is FieldSpeed scaled by 1 + GetSpeed; for example,
								// FieldSpeed 1.2 with GetSpeed 0.25 gives 1.5. The time argument
								// is lastMS, not the ms passed into this call.
								parent.Fielder[boundaryNominated].MoveTo(lastMS, mtt, PlayerDescriptionManager.Instance.List[parent.Fielder[boundaryNominated].Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
							}
						}
					}
				}
			}
			// Once the nominated keeper stops moving, it gets a new target. It is not sent while
			// an unbounced edge is still in flight.
			if (nominated == 9 && !parent.WicketKeeper.Moving)
			{
				if (!edged || Ball.Instance.Bounced)
				{
					// Putting every other index from 0 to 10 into ignore leaves FindBest only the
					// keeper to consider. If FindBest returns nothing usable, the nomination is
					// dropped.
					this.ignore.Clear();
					for (int i = 0; i < 11; i++)
					{
						if (i != nominated)
						{
							this.ignore.Add(i);
						}
					}
					var wk = FindBest(ms, false);

					if (wk != null && wk.Point != null)
                    {
						wk.Point.Z = 0f;
						parent.WicketKeeper.MoveTo(lastMS, wk.Point, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
					}
					else
                    {
						nominated = -1;
                    }
				}
			}
			// The nominated bowler is retargeted the same way once it stops, but at half speed.
			// For example, FieldSpeed 1.2 with GetSpeed 0 gives 0.6.
			if (nominated == 10 && !parent.Bowler.Moving)
			{
				this.ignore.Clear();
				for (int i = 0; i < 11; i++)
				{
					if (i != nominated)
					{
						this.ignore.Add(i);
					}
				}
				var bowl = FindBest(ms, false);
				if (bowl != null && bowl.Point != null)
                {
					bowl.Point.Z = 0f;
					parent.Bowler.MoveTo(lastMS, bowl.Point, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1f + GetSpeed) * 0.5f, parent.Mode);
				}
				else
                {
					nominated = -1;
                }
			}
			else if (nominated > -1 && nominated < 9 && !parent.Fielder[nominated].Moving)
			{
				// A stopped fielder nominee (0 to 8) gets a new target with the same
				// ignore-everyone-else setup. Because this is an else branch of the bowler test,
				// this runs in the same call as a keeper retarget only if the keeper is nominated,
				// which rules it out.
				this.ignore.Clear();
				for (int i = 0; i < 11; i++)
				{
					if (i != nominated)
					{
						this.ignore.Add(i);
					}
				}
				var res = FindBest(ms, false);
				if (res != null && res.Point != null)
                {
					res.Point.Z = 0f;
					parent.Fielder[nominated].MoveTo(lastMS, res.Point, PlayerDescriptionManager.Instance.List[parent.Fielder[nominated].Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
				}
				else
                {
					nominated = -1;
                }
			}
			// Whenever someone other than the bowler is nominated, a bowler who is not diving
			// heads back to the stumps. This call passes true as its flag, while every other
			// MoveBowlerToStumps call in the method passes false.
			if (nominated != -1 && nominated != 10 && !(parent.Bowler).Animation.StartsWith("div"))
			{
				MoveBowlerToStumps(ms, true);
			}
			if (nominated != -1 && nominated != 9 && !(parent.WicketKeeper).Animation.StartsWith("div"))
			{
				// The keeper goes back to the stumps only if the ball was not edged, has bounced,
				// or is more than 8 past the keeper in negative Y. The same test guards the other
				// MoveKeeperToStumps calls, so an edge still in the air never pulls the keeper out
				// of line.
				if (!edged || Ball.Instance.Bounced || Ball.Instance.Position.Y < parent.WicketKeeper.Position.Y - 8f)
				{
					MoveKeeperToStumps(ms, false);
				}
			}
			// For any edge moving in negative Y while still above the keeper's Y, the keeper
			// shuffles sideways with the ball. A slip already placed to take the catch stops this.
			if (edged || insideEdge || bottomEdged)
			{
				if (Ball.Instance.Position.Y > (parent.WicketKeeper).Position.Y && Ball.Instance.Velocity.Y < 0f && (parent.WicketKeeper).Animation.ToLower().IndexOf("div") == -1)
				{
					bool inside = false;
					int nomSlip = -1;
					// Each slip projects where the ball will pass it, falling back to the ball's
					// current position. It then finds the slip nearest in X to that point. A slip
					// that is its own nearest becomes nomSlip. The value parsed from FieldPosition
					// is always replaced, because the inner loop includes slip i itself.
					for (int i = 0; i < parent.Fielders; i++)
					{
						if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
						{
							// inside is reset for each slip, so after the loop it reflects only
							// the last slip examined, while nomSlip keeps the last slip that
							// passed.
							inside = false;
							int slip = int.Parse(string.Concat(parent.Fielder[i].FieldPosition[0]));
							int big = int.MaxValue;
							Vector3D catchingFrom = Ball.Instance.FindPassPosition(ms, parent.Fielder[i].Position);
							if (catchingFrom == null)
							{
								catchingFrom = Ball.Instance.Position.Copy();
							}
							for (int j = 0; j < parent.Fielders; j++)
							{
								if (parent.Fielder[j].FieldPosition.ToLower().IndexOf("slip") != -1)
								{
									int dd = (int)Math.Abs(catchingFrom.X - parent.Fielder[j].Position.X);
									if (dd < big)
									{
										big = dd;
										slip = j;
									}
								}
							}
							if (slip == i)
							{
								nomSlip = i;
								inside = true;
							}
						}
					}
					bool fineStay = false;
					if (inside)
					{
						// fineStay is set when the slip's catch point lies past that slip in the
						// ball's X direction. For example, a ball moving in -X with a catch point
						// at X 300 and the slip at X 320 qualifies, and the keeper then stays put.
						Vector3D vp = Ball.Instance.FindSlipCatchPosition(parent.Fielder[nomSlip].Position.Y, ms, 1);
						if ((Ball.Instance.Velocity.X < 0f && vp.X < parent.Fielder[nomSlip].Position.X) || 
						    (Ball.Instance.Velocity.X > 0f && vp.X > parent.Fielder[nomSlip].Position.X))
						{
							fineStay = true;
						}
					}
					if (fineStay == false && nominated == -1)
					{
						// The keeper target is the keeper's own position with X set to ball X - 8.
						// A shift of 4 or less leaves the keeper's current move alone, so it is
						// not restarted for small drifts.
						Vector3D np = (parent.WicketKeeper).Position.Copy();
						np.X = Ball.Instance.Position.X - 8f;
						if (edged || faint)
						{
							np.Y = (parent.WicketKeeper).Position.Y;
						}
						np.Z = 0f;
						if (Math.Abs(np.X - (parent.WicketKeeper).Position.X) > 4f)
						{
							parent.WicketKeeper.MoveTo(lastMS, np, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
						}
					}
				}
			}
			if (update)
			{
				// Every fielder not in a dive animation is marked attacked when its 16 by 32 box
				// crosses the ball's ray, a segment from the ball to the ball plus 1000 times its
				// velocity. Slips join only after a bounce. This loop only ever sets entries to
				// true.
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (! parent.Fielder[i].Animation.StartsWith("div"))
					{
						if ((parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") == -1) || Ball.Instance.Bounced)
						{
							if (this.LineIntersectsBox(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, 16f, 32f, Ball.Instance.Position.X, Ball.Instance.Position.Y, 
							                           Ball.Instance.Position.X + Ball.Instance.Velocity.X * 1000f, 
							                           Ball.Instance.Position.Y + Ball.Instance.Velocity.Y * 1000f)) {
								if (!attacked.ContainsKey(parent.Fielder[i].Name))
								{
									attacked.Add(parent.Fielder[i].Name, true);
								}
								else
								{
									attacked[parent.Fielder[i].Name] = true;
								}
							}
						}
					}
				}
				// Each attacked fielder runs to meet the ball. First the bowler is sent to the
				// stumps, and on a clean hit the keeper too, if they are not already there or
				// heading there. This loop tests the "dive" prefix, while the marking loop above
				// tests "div".
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (! parent.Fielder[i].Animation.StartsWith("dive"))
					{
						if (attacked.ContainsKey(parent.Fielder[i].Name) && attacked[parent.Fielder[i].Name])
						{
							if (!bowlerAtStumps && !bowlerToStumps)
							{
								parent.Bowler.Stop();
								MoveBowlerToStumps(ms, false);
							}
							if (!edged && !keeperAtStumps && !keeperToStumps && nominated != 9 && boundaryNominated != 9)
							{
								if (!edged || Ball.Instance.Bounced || Ball.Instance.Position.Y < parent.WicketKeeper.Position.Y - 8f)
								{
									parent.WicketKeeper.Stop();
									MoveKeeperToStumps(ms, false);
								}
							}
							Vector3D mtp;
							mtp = GameObject.Ball.Instance.Position.Copy();
							// Once the ball is higher than 8, the fielder aims for the predicted
							// catch point instead of where the ball is now. That point is computed
							// with the current over's ball count.
							if (GameObject.Ball.Instance.Position.Z > 8)
							{
								mtp = GameObject.Ball.Instance.FindCatchPosition(ms, parent.InningStatistics[parent.InningNumber].Over.Count);
							}
							mtp.X -= 8;
							mtp.Y -= 16;
							mtp.Z = 0;
							parent.Fielder[i].MoveTo(lastMS, mtp, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
						}
					}
				}
			}
			// Distances are divided by the boundary radii, which makes the elliptical field a unit
			// circle. The chase stops once the ball is farther from HitAt than the keeper. For
			// example, a ball at (0.5W, 0) gives 0.5 and a keeper at (0.3W, 0.3H) gives about
			// 0.42, so the keeper gives up and returns.
			if (keeperChase)
			{
				float speedRatio1 = (Ball.Instance.Position.X - HitAt.X) / Field.Instance.BoundaryRadiusW;
				float speedRatio2 = (Ball.Instance.Position.Y - HitAt.Y) / Field.Instance.BoundaryRadiusH;
				float rm = (float)Math.Sqrt(speedRatio1 * speedRatio1 + speedRatio2 * speedRatio2);
				float speedRatio5 = (parent.WicketKeeper.ActualPosition.X - HitAt.X) / Field.Instance.BoundaryRadiusW;
				float speedRatio6 = (parent.WicketKeeper.ActualPosition.Y - HitAt.Y) / Field.Instance.BoundaryRadiusH;
				float speedRatio = (float)Math.Sqrt(speedRatio5 * speedRatio5 + speedRatio6 * speedRatio6);
				if (rm > speedRatio && nominated != 9 && boundaryNominated != 9)
				{
					if (!edged || Ball.Instance.Bounced || Ball.Instance.Position.Y < parent.WicketKeeper.Position.Y - 8f)
					{
						keeperChase = false;
						parent.WicketKeeper.Stop();
						MoveKeeperToStumps(ms, false);
					}
				}
			}
			if (keeperChase)
			{
				// While still chasing, the keeper aims at ball X - 8. For Y it follows the ball
				// minus 16, except for an unbounced edge, where it keeps its own Y. Shifts of 4 or
				// less in X are ignored.
				Vector3D np = Ball.Instance.Position.Copy();
				np.X -= 8f;
				if (!edged || Ball.Instance.Bounced)
				{
					np.Y -= 16f;
				}
				else
				{
					np.Y = (parent.WicketKeeper).Position.Y;
				}
				np.Z = 0f;
				if (Math.Abs(np.X - (parent.WicketKeeper).Position.X) > 4f)
				{
					(parent.WicketKeeper).MoveTo(lastMS, np, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
				}
			}
			// The keeper considers a dive only once per delivery (wDived). The ball must be moving
			// in negative Y, at least 8 past the facing batsman, and still above the keeper's Y.
			if (!(parent.WicketKeeper).Animation.StartsWith("dive") && !wDived && 
			    Ball.Instance.Velocity.Y < 0f &&
			    Ball.Instance.Position.Y < (parent.Batsman[facing1]).Position.Y - 8f &&
			    Ball.Instance.Position.Y > (parent.WicketKeeper).Position.Y)
			{
				// check if any slips are between here and the ball
				float hitAngle = (float)Math.Atan2(Ball.Instance.Position.Y - HitAt.Y, Ball.Instance.Position.X - HitAt.X);
				// slipInside is tested only after a bounce. It becomes true when Diff between the
				// ball's bearing and a slip's bearing from HitAt comes out negative.
				bool slipInside = false;
				if (Ball.Instance.Bounced)
				{
					for (int i = 0; i < parent.Fielders; i++)
					{
						if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
						{
							float sliAngle = (float)Math.Atan2(parent.Fielder[i].Position.Y - HitAt.Y, parent.Fielder[i].Position.X - HitAt.X);
							if (Diff(hitAngle, sliAngle) < 0d)
							{
								slipInside = true;
								break;
							}
						}
					}
				}
				// vp is where the ball is predicted to cross the keeper's Y. Its W component is
				// truncated into time5, which later divides the lateral miss to get a dive speed.
				Vector3D vp = Ball.Instance.FindPassPosition(ms, 0f, PlayerDescription.HandType.Right, parent.WicketKeeper.Position.Y);
				int time5 = (int)vp.W;
				bool right = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right;
				float dd5 = Math.Abs(vp.X - parent.WicketKeeper.Position.X);
				// A dive is wanted when the ball is faster than 2, more than 16 above the keeper's
				// Y, not spin, and missing the keeper sideways by more than 10 - 2 times its
				// speed. The miss must also stay under 100 with this.slip set, or 150 without. For
				// example, speed 3 needs a miss over 4.
				bool go = Ball.Instance.Velocity.Length() > 2f && Ball.Instance.Position.Y > parent.WicketKeeper.Position.Y + 16f && dd5 > 10f - 2f * Ball.Instance.Velocity.Length() && dd5 < (this.slip ? 100 : 150) && !spin;
				// By C# precedence this reads (go && !slipInside) || vp.Z > 10. A crossing point
				// higher than 10 therefore turns go on regardless of the tests above.
				go = go && !slipInside || vp.Z > 10f;
				bool slipClose = false;
				bool anySlips = false;
				// Only the first slip found is compared. For a right-handed batsman, a crossing
				// point at lower X than that slip cancels the dive; for a left-hander, higher X
				// does. anySlips becomes true once that slip is found.
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
					{
						if ((right && vp.X < parent.Fielder[i].Position.X) || (!right && vp.X > parent.Fielder[i].Position.X))
						{
							go = false;
						}
						anySlips = true;
						break;
					}
				}
				// slipClose means that, on an edge, some slip is already in a dive animation or
				// already listed in dived.
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1 && edged &&
					    ((parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1 &&
					    parent.Fielder[i].Animation.StartsWith("div")) ||
					    dived.Contains(parent.Fielder[i].Name)))
					{
						slipClose = true;
						break;
					}
				}
				// With no slips, or no slip diving, any edge that misses the keeper at all turns
				// go back on, overriding the tests above. The ray check below can still cancel it.
				if (!anySlips || !slipClose)
				{
					if (edged && Math.Abs(dd5) > 0f)
					{
						go = true;
					}
				}
				// A slip whose box lies on the ball's ray is left to take it, so the keeper does
				// not dive.
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
					{
						if (LineIntersectsBox(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, 16f, 32f, 
						                      Ball.Instance.Position.X, Ball.Instance.Position.Y, Ball.Instance.Position.X + Ball.Instance.Velocity.X * 1000f, Ball.Instance.Position.Y + Ball.Instance.Velocity.Y * 1000f))
						{
							go = false;
							break;
						}
					}
				}
				if (!wDived && !slipClose && go && !spin &&
				    Ball.Instance.Position.Y > (parent.WicketKeeper).Position.Y &&
				    Ball.Instance.Position.Y < (parent.WicketKeeper).Position.Y + (spin ? 10 : 60))
				{
					// wDived keeps this block from firing again this delivery. Adding the keeper
					// to dived makes it count in the later dived checks.
					wDived = true;
					dived.Add(parent.WicketKeeper.Name);
					Vector3D np = vp.Copy();
					// The dive target is clamped to 30 either side of the keeper, then shifted -8
					// in X and -8 in Y, then pushed 25 further along the ball's X direction. For
					// example, keeper X 200 and vp.X 250 give 230, then 222, then 247 for a ball
					// moving in +X.
					if (np.X - (parent.WicketKeeper).Position.X < -30f)
					{
						np.X = (parent.WicketKeeper).Position.X - 30f;
					}
					if (np.X - (parent.WicketKeeper).Position.X > 30f)
					{
						np.X = (parent.WicketKeeper).Position.X + 30f;
					}
					np.X -= 8f;
					np.Y -= 8f;
					// For example, a miss of 40 with time5 10 and ms 16 gives 0.25. The result is
					// capped at 2.
					float time6 = Math.Min(2f, dd5 / (float)time5 / ms);
					if (Ball.Instance.Velocity.X < 0f)
					{
						np.X -= 25f;
					}
					else if (Ball.Instance.Velocity.X > 0f)
					{
						np.X += 25f;
					}
					bool firstArrive = false;
					int firstSlipIndx = -1;
					// This is the same nearest-slip search as the edge shadowing above.
					// firstArrive reflects only the last slip examined.
					for (int i = 0; i < parent.Fielders; i++)
					{
						if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
						{
							firstArrive = false;
							int slip = int.Parse(string.Concat(parent.Fielder[i].FieldPosition[0]));
							int big = int.MaxValue;
							Vector3D catchingFrom = Ball.Instance.FindPassPosition(ms, parent.Fielder[i].Position);
							if (catchingFrom == null)
							{
								catchingFrom = Ball.Instance.Position.Copy();
							}
							for (int j = 0; j < parent.Fielders; j++)
							{
								if (parent.Fielder[j].FieldPosition.ToLower().IndexOf("slip") != -1)
								{
									int dd = (int)Math.Abs(catchingFrom.X - parent.Fielder[j].Position.X);
									if (dd < big)
									{
										big = dd;
										slip = j;
									}
								}
							}
							if (slip == i)
							{
								firstSlipIndx = i;
								firstArrive = true;
							}
						}
					}
					bool inside = false;
					if (firstArrive)
					{
						Vector3D vp2 = Ball.Instance.FindSlipCatchPosition(parent.Fielder[firstSlipIndx].Position.Y, ms, 1);
						if ((Ball.Instance.Velocity.X < 0f && vp2.X < parent.Fielder[firstSlipIndx].Position.X) || 
						    (Ball.Instance.Velocity.X > 0f && vp2.X > parent.Fielder[firstSlipIndx].Position.X))
						{
							inside = true;
						}
					}
					// When no slip will take the ball, the keeper dives at speed time6 if time6 is
					// more than its scaled run speed, holding its own Y. Otherwise, for an edged
					// or faint ball, it walks across to the crossing point, and keeperToStumps is
					// cleared.
					if (!inside)
					{
						if (time6 > PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed))
						{
							np.Y = (parent.WicketKeeper).Position.Y;
							(parent.WicketKeeper).DiveTo(lastMS, np, time6);
							keeperDived = true;
						}
						else if (!keeperChase && (edged || faint))
						{
							vp.Z = 0f;
							keeperToStumps = false;
							if (edged)
							{
								vp.Y = (parent.WicketKeeper).Position.Y;
							}
							if (Math.Abs(vp.X - (parent.WicketKeeper).Position.X) > 4f)
							{
								(parent.WicketKeeper).MoveTo(lastMS, vp, 1f * PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
							}
						}
					}
				}
				else if (!keeperChase)
				{
					// When no dive fires and the keeper is not chasing, a ball outside a margin of
					// 40 around the pitch rectangle starts keeperChase. The keeperChase blocks
					// above then drive the keeper on later calls.
					int rra = 40;
					if (Ball.Instance.Position.X < Pitch.Instance.Position.X - rra || 
					    Ball.Instance.Position.X > Pitch.Instance.Position.X + rra + PitchDescription.PITCH_WIDTH || 
					    Ball.Instance.Position.Y < Pitch.Instance.Position.Y - rra ||
					    Ball.Instance.Position.Y > Pitch.Instance.Position.Y + rra + PitchDescription.PITCH_LENGTH)
					{
						keeperChase = true;
					}
				}
			}
			bool closeDive = false;
			for (int i = 0; i < parent.Fielders; i++)
			{
				if (IsPointInsideEllipse(Ball.Instance.Position.X, Ball.Instance.Position.Y, 
					parent.PitchDescription.BoundarySizeW * 0.6f, parent.PitchDescription.BoundarySizeH * 0.6f, 
					Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2) &&
				    !IsPointInsideEllipse(parent.Fielder[i].OriginalPosition.X, parent.Fielder[i].OriginalPosition.Y, 
					    parent.PitchDescription.BoundarySizeW * 0.7f, parent.PitchDescription.BoundarySizeH * 0.7f, 
					    Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2) && parent.Fielder[i].Moving)
				{
					int dx = Math.Sign(parent.Fielder[i].Position.X - HitAt.X);
					int dy = Math.Sign(parent.Fielder[i].Position.Y - HitAt.Y);
					float distance5 = (Ball.Instance.Position.X - parent.Stumps[0].Position.X) / Field.Instance.BoundaryRadiusW;
					float distance6 = (Ball.Instance.Position.Y - parent.Stumps[0].Position.Y) / Field.Instance.BoundaryRadiusH;
					float rsc = (float)Math.Atan2(distance6, distance5);
					distance5 = (parent.Fielder[i].Position.X - parent.Stumps[0].Position.X) / Field.Instance.BoundaryRadiusW;
					distance6 = (parent.Fielder[i].Position.Y - parent.Stumps[0].Position.Y) / Field.Instance.BoundaryRadiusH;
					float rc2 = (float)Math.Atan2(distance6, distance5);
					while (rsc < 0)
					{
						rsc += 2 * (float)Math.PI;
					}
					while (rc2 < 0)
					{
						rc2 += 2 * (float)Math.PI;
					}
					if (Diff(rsc, rc2) < Math.PI / 12 && Math.Sign(Ball.Instance.Velocity.Y) == dy &&  Math.Sign(Ball.Instance.Velocity.X) == dx)
					{
						closeDive = true;
						break;
					}
				}
			}
			// Dives by other fielders are skipped once the keeper has dived, or when the keeper is
			// within PI/36 (5 degrees) of the ball's bearing from HitAt.
			bool skip = keeperDived;
			float mr = (float)Math.Atan2(Ball.Instance.Position.Y - HitAt.Y, Ball.Instance.Position.X - HitAt.X);
			float mr2 = (float)Math.Atan2(parent.WicketKeeper.Position.Y - HitAt.Y, parent.WicketKeeper.Position.X - HitAt.X);
			if (Diff(mr2, mr) < Math.PI / 36)
			{
				skip = true;
			}
			// anySlipDive records whether some slip is already diving. The dive pass below can
			// also set it.
			bool anySlipDive = false;
			for (int i = 0; i < parent.Fielders; i++)
			{
				if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1 && parent.Fielder[i].Animation.ToLower().IndexOf("div") != -1)
				{
					anySlipDive = true;
					break;
				}
			}
			closeDive = false;
			if (!skip && needToDive)
			{
				// Box collection covers every fielder and the keeper, but not the bowler. Players
				// whose box or either of its corners is null are left out.
				boxes.Clear();
				for (int i = 0; i < parent.Fielders; i++)
				{
					Vector3D[] box = parent.Fielder[i].GetBoundingBox();
					if (box != null && box[0] != null && box[1] != null)
					{
						boxes.Add(box);
					}
				}
				Vector3D[] bb = parent.WicketKeeper.GetBoundingBox();
				if (bb != null && bb[0] != null && bb[1] != null)
				{
					boxes.Add(bb);
				}
				// If the ball's path already meets someone's bounding box, nobody needs to dive
				// for the rest of the delivery. Without models (2D) there are no boxes to meet, and
				// a held ball keeps its velocity but never moves, so the path is not followed.
				if (this.boxes.Count > 0 && Ball.Instance.WillField(this.boxes, ms, 1))
				{
					needToDive = false;
				}
			}

			if (!skip && needToDive)
			{
				// Fielders may dive only if they sit in the same quadrant around the pitch centre
				// as the ball, judged by the signs of the X and Y offsets, and have not dived this
				// delivery.
				float ax = Math.Sign(Ball.Instance.Position.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2));
				float by = Math.Sign(Ball.Instance.Position.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2));
				for (int i = 0; i < parent.Fielders; i++)
				{
					if (! parent.Fielder[i].Animation.StartsWith("dive")
						&& !dived.Contains(parent.Fielder[i].Name))
					{
						float distance8 = Math.Sign(parent.Fielder[i].ActualPosition.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2));
						float distance9 = Math.Sign(parent.Fielder[i].ActualPosition.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2));
						if (distance8 == ax && distance9 == by)
						{
							float distance10 = (parent.Fielder[i].ActualPosition.X - this.pp.X) / Field.Instance.BoundaryRadiusW;
							float distance11 = (parent.Fielder[i].ActualPosition.Y - this.pp.Y) / Field.Instance.BoundaryRadiusH;
							float distance12 = (Ball.Instance.Position.X - this.pp.X) / Field.Instance.BoundaryRadiusW;
							float distance13 = (Ball.Instance.Position.Y - this.pp.Y) / Field.Instance.BoundaryRadiusH;
							float distance14 = (float)Math.Sqrt(distance10 * distance10 + distance11 * distance11);
							float distance15 = (float)Math.Sqrt(distance12 * distance12 + distance13 * distance13);
							// The ball must not be farther from pp than the fielder in normalized
							// distance. A ball that has already passed the fielder produces no
							// dive.
							if (!(distance15 > distance14))
							{
								if (! dived.Contains(parent.Fielder[i].Name))
								{
									if (!closeDive || !IsPointInsideEllipse(parent.Fielder[i].ActualPosition.X, parent.Fielder[i].ActualPosition.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
									{
										if (needToDive)
										{
											if ((!dived.Contains(parent.Fielder[i].Name) && !dazed.Contains(parent.Fielder[i].Name))
												|| !parent.Fielder[i].Animation.StartsWith("dive"))
											{
												if (!(parent.Fielder[i].FieldPosition.IndexOf("slip") != -1 && keeperDived))
												{
													// inside marks close catchers: every slip, plus any
													// "short" position standing at lower Y than the
													// stumps. isSlipNominated is true only for the slip
													// nearest in X to where the ball passes it. A short
													// fielder always ends up with it false.
													bool inside = false;
													bool isSlipNominated = false;
													if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") != -1)
													{
														inside = true;
														isSlipNominated = false;
														int slip = int.Parse(string.Concat(parent.Fielder[i].FieldPosition[0]));
														int big = int.MaxValue;
														Vector3D cf = Ball.Instance.FindPassPosition(ms, parent.Fielder[i].Position);
														if (cf == null)
														{
															cf = Ball.Instance.Position.Copy();
														}
														for (int j = 0; j < parent.Fielders; j++)
														{
															if (parent.Fielder[j].FieldPosition.ToLower().IndexOf("slip") != -1)
															{
																int dd = (int)Math.Abs(cf.X - parent.Fielder[j].Position.X);
																if (dd < big)
																{
																	big = dd;
																	slip = j;
																}
															}
														}
														if (slip == i)
														{
															isSlipNominated = true;
														}
													}
													if (parent.Fielder[i].FieldPosition.ToLower().IndexOf("short") != -1 && parent.Fielder[i].ActualPosition.Y < parent.Stumps[0].Position.Y)
													{
														inside = true;
														isSlipNominated = false;
													}
													if (inside)
													{
														// A close catcher goes on only if it is the
														// nominated slip, no slip is diving yet, and the
														// ball has not bounced. The ball must also be some
														// kind of edge or be moving at least as fast in Y as
														// in X. Short fielders are therefore always skipped
														// here.
														if (skip || anySlipDive || !isSlipNominated || 
														    (!edged && !insideOrBottomEdge && !topEdged && Math.Abs(Ball.Instance.Velocity.Y) < Math.Abs(Ball.Instance.Velocity.X)) || 
														    Ball.Instance.Bounced)
														{
															if (GameInstance.VERBOSE)
															{
																GameInstance.NOPLn(new object[] { "IGNORING INNER SLIP" });
															}
															continue;
														}
													}
													if (!inside || edged || Ball.Instance.Bounced)
													{
														// shortDive is true when any non-slip fielder is
														// already diving. Fielders inside the half-size
														// ellipse around the pitch centre then hold back.
														bool shortDive = false;
														for (int j = 0; j < parent.Fielders; j++)
														{
															if (parent.Fielder[j].FieldPosition.ToLower().IndexOf("slip") == -1 && parent.Fielder[j].Animation.StartsWith("dive"))
															{
																shortDive = true;
															}
														}
														if (shortDive == false || !IsPointInsideEllipse(parent.Fielder[i].ActualPosition.X, parent.Fielder[i].ActualPosition.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
														{
															if (!inside || !parent.WicketKeeper.Animation.StartsWith("div"))
															{
																if (! inside)
																{
																	// A non-close fielder within 0.2 of the pitch centre
																	// in normalized distance does not dive at a bounced
																	// ball.
																	float distance17 = (parent.Fielder[i].ActualPosition.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
																	float distance18 = (parent.Fielder[i].ActualPosition.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
																	float distance19 = (float)Math.Sqrt(distance17 * distance17 + distance18 * distance18);
																	if (distance19 < 0.2f)
																	{
																		if (Ball.Instance.Bounced)
																		{
																			continue;
																		}
																	}
																}
																// The ball must move at least 2.5 for fielders
																// inside the 0.75 ellipse, or 1.25 for those farther
																// out.
																float distance20 = IsPointInsideEllipse(parent.Fielder[i].ActualPosition.X, parent.Fielder[i].ActualPosition.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2) ? 2.5f : 1.25f;
																if (Ball.Instance.Velocity.Length() >= distance20)
																{
																	// rg and rh are raw distances of the fielder and the
																	// ball from the pitch centre. A non-close fielder is
																	// considered only if the ball is no more than 50
																	// farther out. For example, with the fielder at 300,
																	// a ball at 340 passes and a ball at 360 does not.
																	float fv3 = parent.Fielder[i].ActualPosition.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2);
																	float fv4 = parent.Fielder[i].ActualPosition.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2);
																	float fv1 = Ball.Instance.Position.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2);
																	float fv2 = Ball.Instance.Position.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2);
																	float rg = (float)Math.Sqrt(fv3 * fv3 + fv4 * fv4);
																	float rh = (float)Math.Sqrt(fv1 * fv1 + fv2 * fv2);
																	
																	if (inside || !(rh - 50f > rg))
																	{
																		float timeToReach = 300f;
																		if (inside)
																		{
																			timeToReach = 100f;
																		}
																		fv1 = Ball.Instance.Velocity.X; 
																		fv2 = Ball.Instance.Velocity.Y;
																		// Close catchers use the pass point at their own
																		// position. A fielder facing an unbounced ball in
																		// the air with rg over 0.25 uses the predicted catch
																		// point, kept only if its height is between 2 and 5.
																		// All others use the pass point on the line from the
																		// batsman, with timeToReach 300.
																		Vector3D pv = null;
																		if (inside)
																		{
																			pv = Ball.Instance.FindPassPositionY(ms, parent.Fielder[i].ActualPosition);
																		} 
																		else if (!Ball.Instance.Bounced && Ball.Instance.InAir && rg > 0.25f)
																		{
																			pv = Ball.Instance.FindCatchPosition(ms, parent.InningStatistics[parent.InningNumber].Over.Count);
																			if (pv.Z > 5f || pv.Z < 2f)
																			{
																				pv = null;
																			}
																		}
																		else
																		{
																			pv = Ball.Instance.FindPassLinePosition2(ms, parent.Fielder[i].ActualPosition, parent.Batsman[facing1].ActualPosition, fv1, fv2, timeToReach);
																		}
																		float yHeight = pv != null ? pv.Z : 0;
																		Vector3D pv5 = (pv != null) ? pv.Copy() : null;
																		// For an unbounced ball, the original target is
																		// stored in divePos for this fielder before any
																		// later adjustment.
																		if (!Ball.Instance.Bounced && pv5 != null)
																		{
																			divePos[i] = pv5.Copy();
																		}
																		if (pv != null)
																		{
																			// Inside the 0.6 ellipse, a fielder more than 125
																			// from the point skips, and the dive goes ahead with
																			// probability speed/4. For example, speed 2 gives
																			// 50%. Outside it, the limits are 250 and speed/2.
																			if (!inside)
																			{
																				if (IsPointInsideEllipse(pv.X, pv.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.6f, parent.PitchDescription.BoundarySizeH * 0.6f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
																				{
																					float distance21 = pv.Sub(parent.Fielder[i].ActualPosition).Length();
																					if (distance21 > 125f)
																					{
																						continue;
																					}
																					if (this.r.NextDouble() > Ball.Instance.Velocity.Length() / 4f)
																					{
																						continue;
																					}
																				} 
																				else
																				{
																					float distance22 = pv.Sub(parent.Fielder[i].ActualPosition).Length();
																					if (distance22 > 250f || this.r.NextDouble() > Ball.Instance.Velocity.Length() / 2f)
																					{
																						continue;
																					}
																				}
																			}
																		}
																		if (pv != null)
																		{
																			// For a point beyond the 0.9 ellipse and an
																			// unbounced ball, pv is stepped by a vector of
																			// ball-speed length. This repeats until pv is at
																			// least as far from the ball as the fielder is.
																			if (!IsPointInsideEllipse(pv.X, pv.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.9f, parent.PitchDescription.BoundarySizeH * 0.9f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
																			{
																				float distance23 = Ball.Instance.Position.Sub(parent.Fielder[i].ActualPosition).Length();
																				float ballLX = Ball.Instance.Position.Sub(pv).Length();
																				if (!inside)
																				{
																					if (!Ball.Instance.Bounced)
																					{
																						while (ballLX < distance23)
																						{
																							Vector3D dir = Ball.Instance.Position.Add(pv).Normalize().Multiply(Ball.Instance.Velocity.Length());
																							pv = pv.Add(dir);
																							ballLX = Ball.Instance.Position.Sub(pv).Length();
																						}
																					}
																				}
																			}
																			// Reach limits are measured from pv5, the target
																			// before any stepping. The ball itself must be
																			// within 250 of the fielder, or 350 when the point
																			// is outside the 0.75 ellipse.
																			Vector3D tl2 = Ball.Instance.Position.Copy();
																			tl2.Z = 0f;
																			float distance25 = pv5.Sub(parent.Fielder[i].ActualPosition).Length();
																			float distance26 = tl2.Sub(parent.Fielder[i].ActualPosition).Length();
																			// divingLen is 150, plus 125 for a point outside the
																			// 0.75 ellipse or 75 otherwise, plus 75 times
																			// speed/4. For example, speed 4 outside gives 350.
																			// Close catchers use a flat 150.
																			float divingLen = 150 + (!IsPointInsideEllipse(pv.X, pv.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2) ? 125 : 75) + 75f * Ball.Instance.Velocity.Length() / 4f;
																			if (inside)
																			{
																				divingLen = 150f;
																			}
																			if (distance25 <= divingLen)
																			{
																				bool doDive = true;
																				doDive = doDive && distance26 < 250 + (!IsPointInsideEllipse(pv.X, pv.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2) ? 100 : 0);
																				if (doDive)
																				{
																					// Close catchers dive only while the ball's Y is
																					// below the stumps' Y.
																					if (! inside || Ball.Instance.Position.Y < parent.Stumps[0].Position.Y)
																					{
																						float minDiveSpeed = 1.25f;
																						// Fielders already marked attacked are running at
																						// the ball and skip the dive logic.
																						if (!attacked.ContainsKey(parent.Fielder[i].Name) || !attacked[parent.Fielder[i].Name])
																						{
																							distance25 = pv.Sub(parent.Fielder[i].ActualPosition).Length();
																							// A fielder within 32 of an airborne, unbounced
																							// ball's target is left to take it without a dive.
																							// Close catchers skip this check.
																							if (!Ball.Instance.InAir || Ball.Instance.Bounced || !(distance25 < 32) || inside)
																							{
																								// Take into account boundary + dumb chasing streangth!
																								if (! IsPointInsideEllipse(pv.X, pv.Y, 
									                                        parent.PitchDescription.BoundarySizeW * 0.995f, parent.PitchDescription.BoundarySizeH * 0.995f, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
																								{
																									// The target is scaled 2% toward the pitch centre on
																									// each axis. For example, a normalized X of 1.0
																									// becomes 0.98 times BoundaryRadiusW.
																									float xg = (pv.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
																									float yg = (pv.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
																									pv.X = xg * Field.Instance.BoundaryRadiusW * 0.98f + (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2);
																									pv.Y = yg * Field.Instance.BoundaryRadiusH * 0.98f + (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2);
																								}
																								// ppTime is how many frames the fielder needs to run
																								// to pv5. For example, distance 120 with FieldSpeed
																								// 1.5, ms 16 and GetSpeed 0.25 gives 120 / 30 = 4.
																								float ppTime = parent.Fielder[i].ActualPosition.Sub(pv5).Length() / (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * ms * (1f + GetSpeed));
																								Ball bc = Ball.Instance.Copy();
																								for (int k = 0; k < ppTime; k++)
																								{
																									bc.Update(false, ms, 1f, PlayerDescription.HandType.Left, null, false, false, 0f, GameInstance.GameMode.None);
																								}
																								bool noDive = false;
																								float divingSpeed = PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].PitchSpeed;
																								if (! Ball.Instance.Bounced)
																								{
																									GameInstance.NOPLn(new object[] { "HERE" });
																								}
																								float maxDiveSpeed = parent.Fielder[i].Moving ? 2.125f : 2f;
																								float balLen = pv.W;
																								// A fielder dives only if it cannot run there in
																								// time (ppTime greater than balLen), or if it is a
																								// close catcher. The dive speed is distance /
																								// (balLen * ms) times the scaled FieldSpeed, capped
																								// at maxDiveSpeed only in the too-late case. A
																								// fielder who can arrive in time gets noDive.
																								if (ppTime > balLen || inside)
																								{
																									if (ppTime < balLen)
																									{
																										divingSpeed = parent.Fielder[i].ActualPosition.Sub(pv5).Length() / (balLen * ms) * PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed);
																									} 
																									else
																									{
																										divingSpeed = parent.Fielder[i].ActualPosition.Sub(pv).Length() / (balLen * ms) * PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed);
																									}
																									if (ppTime > balLen && divingSpeed > maxDiveSpeed)
																									{
																										divingSpeed = maxDiveSpeed;
																									}
																								} 
																								else
																								{
																									noDive = true;
																								}
																								// An airborne ball whose bounce point lies outside
																								// the full boundary ellipse is not dived for, except
																								// by close catchers.
																								if (Ball.Instance.InAir && !inside)
																								{
																									Vector3D ct2 = Ball.Instance.FindBouncePosition(ms, parent.InningStatistics[parent.InningNumber].Over.Count);
																									if (! IsPointInsideEllipse(ct2.X, ct2.Y, 
									                                        parent.PitchDescription.BoundarySizeW, parent.PitchDescription.BoundarySizeH, 
									                                        GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2, GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2))
																									{
																										noDive = true;
																									}
																								}
																								// distance30 is the fielder's normalized distance
																								// from the pitch centre. The ball must be faster
																								// than 3.5 minus that distance; for example, a
																								// fielder at 0.8 needs speed above 2.7.
																								float bcx = (parent.Fielder[i].ActualPosition.X - (GameObject.Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
																								float bcy = (parent.Fielder[i].ActualPosition.Y - (GameObject.Pitch.Instance.Position.Y + GameObject.PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
																								float distance30 = (float)Math.Sqrt(bcx * bcx + bcy * bcy);
																								Vector3D bc11 = Ball.Instance.Position.Copy();
																								bc11.Z = 0;
																								// There is also no dive if the ball is already
																								// farther from pp than the dive point, or slower
																								// than 2.
																								if (bc11.Sub(pp).Length() > pv5.Sub(pp).Length() || Ball.Instance.Velocity.Length() < 2f) {
																									noDive = true;
																								}
																								if (! noDive && divingSpeed > minDiveSpeed && Ball.Instance.Velocity.Length() > 3.5f - distance30)
																								{
																									if (!edged)
																									{
																										// On a clean hit, p = factor times (1 - Reflexes/100
																										// + speed/5), with factor 1 in Test mode and 0.25
																										// otherwise. The fielder skips when the roll is at
																										// most p. For example, Reflexes 80 at speed 3
																										// outside Test gives p = 0.2, so an 80% chance to go
																										// on.
																										if (!(this.r.NextDouble() > (parent.Mode == GameInstance.GameMode.Test ? 1f : 0.25f) * (1f - PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Reflexes / 100f + Ball.Instance.Velocity.Length() / 5f)))
																										{
																											continue;
																										}
																									}
																									GameInstance.NOPLn(new object[] { "DIVING: " + ppTime + " > " + balLen + " = " + divingSpeed });
																									// For an unbounced ball, the dive aims at the
																									// original point again, dropping any stepping or
																									// boundary scaling applied above.
																									if (!Ball.Instance.Bounced)
																									{
																										pv = pv5.Copy();
																										GameInstance.NOPLn(new object[] { "HERE" });
																									}
																									if (inside)
																									{
																										anySlipDive = true;
																									}
																									// An aerial dive keeps a fifth of the predicted
																									// height, so a catch height of 4 becomes 0.8. Ground
																									// dives use height 0.
																									if (!Ball.Instance.Bounced && Ball.Instance.InAir)
																									{
																										pv.Z = yHeight / 5;
																									} 
																									else
																									{
																										pv.Z = 0f;
																									}
																									// The target is pushed 25 further along the
																									// direction from the fielder. For example, a fielder
																									// at (0,0) with the point at (30,40) aims at
																									// (45,60). A zero distance leaves the direction
																									// unnormalized.
																									float distance33 = pv.X - parent.Fielder[i].Position.X;
																									float ze = pv.Y - parent.Fielder[i].Position.Y;
																									float ffe = (float)Math.Sqrt(distance33 * distance33 + ze * ze);
																									float ty3 = 25;
																									if (ty3 > 0f)
																									{
																										if (ffe != 0f)
																										{
																											distance33 /= ffe;
																											ze /= ffe;
																										}
																										pv.X += distance33 * ty3;
																										pv.Y += ze * ty3;
																									}
																									// Only close catchers reach this branch. If the ball
																									// is within 16 above them in Y and WillCatch rejects
																									// their box, they dive at the ball's current spot at
																									// half the ball speed. Otherwise, unless ignored,
																									// they walk to the pass point and become nominated.
																									if (ppTime < balLen)
																									{
																										if (Ball.Instance.Position.Y < parent.Fielder[i].Position.Y + 16f && !Ball.Instance.WillCatch(parent.Fielder[i].GetBoundingBox(), ms, 1))
																										{
																											Vector3D tempPos = Ball.Instance.Position.Copy();
																											if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
																											{
																												tempPos.Y = parent.Fielder[i].Position.Y;
																												// The fielder's Y is raised by 25 for the pass-point
																												// query and then restored. For slips, the dive
																												// height is taken from that point's Z.
																												parent.Fielder[i].Position.Y += 25;
																												pv = Ball.Instance.FindPassPositionY(ms / 2f, parent.Fielder[i].Position);
																												parent.Fielder[i].Position.Y -= 25;
																												tempPos.Z = pv.Z;
																											}
																											parent.Fielder[i].DiveTo(lastMS, tempPos, Ball.Instance.Velocity.Length() / 2f);
																										}
																										else if (! ignore.Contains(i))
																										{
																											parent.Fielder[i].Position.Y += 25;
																											pv = Ball.Instance.FindPassPositionY(ms / 2f, parent.Fielder[i].Position);
																											parent.Fielder[i].Position.Y -= 25;
																											pv.Z = 0;
																											pv.X -= 16;
																											parent.Fielder[i].MoveTo(lastMS, pv, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed, parent.Mode);
																											nominated = i;
																										}
																									} 
																									else if (this.r.NextDouble() < PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Reflexes / 100f * (inside ? 1f : 0.65f))
																									{
																										if (parent.Fielder[i].FieldPosition.IndexOf("slip") != -1)
																										{
																											pv.Y = parent.Fielder[i].Position.Y;
																											parent.Fielder[i].Position.Y += 25;
																											Vector3D pos = Ball.Instance.FindPassPositionY(ms / 2f, parent.Fielder[i].Position);
																											parent.Fielder[i].Position.Y -= 25;
																											pv.Z = pos.Z;
																										}
																										parent.Fielder[i].DiveTo(lastMS, pv, divingSpeed);
																										if (!dived.Contains(parent.Fielder[i].Name))
																										{
																											dived.Add(parent.Fielder[i].Name);
																										}
																									}
																								}
																								else
																								{
																									GameInstance.NOPLn(new object[] { "MOVE" });
																								}
																							}
																						} 
																						else
																						{
																							if (GameInstance.VERBOSE)
																							{
																								GameInstance.NOPLn(new object[] { "DIVE SPEED" });
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Nomination runs when either role is free, but FindBest is only called while there is
			// no main nominee. lastFieldCheckTime is updated on every pass through this check.
			if (update && (DateTime.Now - lastFieldCheckTime).TotalMilliseconds >= 0d && (boundaryNominated == -1 || nominated == -1))
			{
				lastFieldCheckTime = DateTime.Now;
				sch = false;
				if (nominated == -1)
				{
					this.prev.Clear();
					this.ignore.Clear();
					for (int j = 0; j < parent.Fielders; j++)
					{
						if (hitVec != null)
						{
							// When hitVec is set, ignore excludes fielders below the pitch
							// origin's Y unless the ball hit pad or body or the hit flag is set.
							// It also excludes fielders below the stumps and within 60 of pp in X
							// once the ball is past the pitch origin.
							if (parent.Fielder[j].Position.Y < Pitch.Instance.Position.Y && !hitPad && !hitBody && !hit)
							{
								this.ignore.Add(j);
							} 
							else if (Ball.Instance.Position.Y > Pitch.Instance.Position.Y && parent.Fielder[j].Position.Y < parent.Stumps[0].Position.Y && Math.Abs(parent.Fielder[j].Position.X - this.pp.X) < 60f)
							{
								this.ignore.Add(j);
							}
							// Fielders below the pitch origin's Y are also excluded while the ball
							// is above it and moving in +Y.
							if (parent.Fielder[j].Position.Y < Pitch.Instance.Position.Y && Ball.Instance.Position.Y > Pitch.Instance.Position.Y && Ball.Instance.Velocity.Y > 0f)
							{
								this.ignore.Add(j);
							}
							// A fielder on the wrong X side of pp, compared with either the ball's
							// position or its X velocity, is excluded only if some other fielder
							// is on the ball's side in both X and Y and matches its X direction.
							if (Math.Sign(parent.Fielder[j].Position.X - this.pp.X) != Math.Sign(Ball.Instance.Position.X - this.pp.X) || 
							    Math.Sign(parent.Fielder[j].Position.X - this.pp.X) != Math.Sign(Ball.Instance.Velocity.X))
							{
								bool other = false;
								for (int fh = 0; fh < parent.Fielders; fh++)
								{
									if (j != fh && 
									    Math.Sign(parent.Fielder[fh].Position.Y - this.pp.Y) == Math.Sign(Ball.Instance.Position.Y - this.pp.Y) && 
									    Math.Sign(parent.Fielder[fh].Position.X - this.pp.X) == Math.Sign(Ball.Instance.Position.X - this.pp.X) && 
									    Math.Sign(parent.Fielder[fh].Position.X - this.pp.X) == Math.Sign(Ball.Instance.Velocity.X))
									{
										other = true;
										break;
									}
								}
								if (other)
								{
									this.ignore.Add(j);
								}
							}
						}
					}
					// In Beach and HongKongSixes modes all of these fielder exclusions are
					// dropped, but the later bowler and keeper rules still add entries.
					if (parent.Mode == GameInstance.GameMode.Beach || parent.Mode == GameInstance.GameMode.HongKongSixes)
					{
						this.ignore.Clear();
					}
					// The bowler is excluded while the ball is in the air and timer is below speed
					// times 20 times (2 minus the bowler's normalized distance from pp). For
					// example, speed 3 at distance 0.5 gives 90.
					float distance8 = (parent.Bowler.Position.X - this.pp.X) / Field.Instance.BoundaryRadiusW;
					float distance9 = (parent.Bowler.Position.Y - this.pp.Y) / Field.Instance.BoundaryRadiusH;
					float distance12 = (float)Math.Sqrt(distance8 * distance8 + distance9 * distance9);
					if (timer < Ball.Instance.Velocity.Length() * 20 * (2f - distance12) && Ball.Instance.InAir)
					{
						this.ignore.Add(10);
					}
					if (hitVec != null)
					{
						float distance10 = hitVec.Length() * 5f * (1.5f - NormalizedDistanceFromPitch(parent.Bowler.Position));
						// By precedence this reads (timer below the limit && ball more than 60
						// outside the pitch in X) || speed > 2.5. Any ball faster than 2.5
						// therefore excludes the bowler.
						if (timer < distance10 && (Ball.Instance.Position.X < Pitch.Instance.Position.X - 60f || 
						                           Ball.Instance.Position.X > Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH + 60f) || Ball.Instance.Velocity.Length() > 2.5f)
						{
							this.ignore.Add(10);
						}
					}
					// The keeper is excluded for an unbounced spin ball past the pitch origin's Y
					// minus 4, and for any unbounced edge.
					if ((Ball.Instance.Position.Y > Pitch.Instance.Position.Y - 4f && !Ball.Instance.Bounced && spin) || (edged && !Ball.Instance.Bounced))
					{
						this.ignore.Add(9);
					}
					if (Ball.Instance.Velocity.Length() > 1.5f)
					{
						// A ball faster than 1.5 outside the pitch width excludes the bowler. This
						// does not apply if a non-slip fielder stands inside the half-size ellipse
						// around pp on the ball's X side.
						bool nominateLater = false;
						for (int j2 = 0; j2 < parent.Fielders; j2++)
						{
							if (parent.Fielder[j2].FieldPosition.IndexOf("slip") == -1 && 
								IsPointInsideEllipse(parent.Fielder[j2].Position.X, parent.Fielder[j2].Position.Y, 
									parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, pp.X, pp.Y) &&
							    Math.Sign(parent.Fielder[j2].Position.X - pp.X) == Math.Sign(Ball.Instance.Velocity.X))
							{
								nominateLater = true;
								break;
							}
						}
						if (!nominateLater)
						{
							if (Ball.Instance.Position.X < Pitch.Instance.Position.X || 
							    Ball.Instance.Position.X > Pitch.Instance.Position.X + GameObject.PitchDescription.PITCH_WIDTH)
							{
								this.ignore.Add(10);
							}
						}
					}
					// FindBest is run again with true when it picked a dazed bowler, or a keeper
					// facing an edge below its Y. It is also rerun when the keeper is diving, at
					// the stumps or close to them, and the ball is moving in +Y or mostly
					// sideways.
					BallCollision wwera = FindBest(ms, false);
					if ((wwera.Index == 10 && dazed.Contains(parent.Bowler.Name)) || 
					    (wwera.Index == 9 && 
					     ((edged && Ball.Instance.Position.Y < parent.WicketKeeper.Position.Y) || 
					      (((parent.WicketKeeper).Animation.StartsWith("dive") || keeperAtStumps || Ball.Instance.Position.Y >= parent.Stumps[0].Position.Y - 11f) && 
					       (Ball.Instance.Velocity.Y >= 0f || Math.Abs(Ball.Instance.Velocity.Y) < Math.Abs(Ball.Instance.Velocity.X))))))
					{
						wwera = FindBest(ms, true);
					}
					// Only indices 0 to 10 are acted on. A fielder must not be attacked, because
					// attacked fielders already run at the ball.
					if (wwera.Index < 11 && wwera.Index != -1)
					{
						if (wwera.Index > 8 || !attacked.ContainsKey(parent.Fielder[wwera.Index].Name) || !attacked[parent.Fielder[wwera.Index].Name])
						{
							// KEEPER OR FIELDER
							if (wwera.Index < 9 && ! parent.Fielder[wwera.Index].Animation.StartsWith("dive"))
							{
								if (!attacked.ContainsKey(parent.Fielder[wwera.Index].Name) || !attacked[parent.Fielder[wwera.Index].Name])
								{
									if (!inPlace.ContainsKey(parent.Fielder[wwera.Index].Name) || !inPlace[parent.Fielder[wwera.Index].Name])
									{
										// The new nominee is also marked following, clears a
										// matching boundary nomination, and ReturnFielders is
										// called with its index. A moving keeper is then recalled
										// to the stumps under the usual edge test.
										wwera.Point.Z = 0f;
										parent.Fielder[wwera.Index].MoveTo(lastMS, wwera.Point, PlayerDescriptionManager.Instance.List[parent.Fielder[wwera.Index].Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
										nominated = wwera.Index;
										if (boundaryNominated == wwera.Index)
										{
											boundaryNominated = -1;
										}
										following[wwera.Index] = true;
										ReturnFielders(wwera.Index);
										if (!keeperToStumps && parent.WicketKeeper.Moving && nominated != 9 && boundaryNominated != 9)
										{
											if (!edged || Ball.Instance.Bounced || Ball.Instance.Position.Y < parent.WicketKeeper.Position.Y - 8f)
											{
												parent.WicketKeeper.Stop();
												MoveKeeperToStumps(ms, false);
											}
										}	
									}
								}
							}
							if (wwera.Index == 9 && !parent.WicketKeeper.Animation.StartsWith("dive") && !keeperAtStumps)
							{
								// The keeper is sent only while the ball is more than 11 below the
								// stumps' Y and not still in the Bowled state. It keeps its own Y
								// on an edge.
								if (Ball.Instance.Position.Y < parent.Stumps[0].Position.Y - 11f)
								{
									if (Ball.Instance.State != Ball.BallState.Bowled)
                                    {
										wwera.Point.Z = 0f;
										if (edged)
										{
											wwera.Point.Y = parent.WicketKeeper.Position.Y;
										}
										wwera.Point.X -= 8;
										keeperToStumps = false;
										parent.WicketKeeper.MoveTo(lastMS, wwera.Point, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), parent.Mode);
										nominated = wwera.Index;
										if (boundaryNominated == wwera.Index)
										{
											boundaryNominated = -1;
										}
										following[wwera.Index] = true;
                                    }
								}
							} 
							else if (wwera.Index == 10)
							{
								// The bowler nominee runs at half its scaled FieldSpeed, as in the
								// retarget step above.
								wwera.Point.Z = 0f;
								nominated = wwera.Index;
								if (boundaryNominated == wwera.Index)
								{
									boundaryNominated = -1;
								}
								parent.Bowler.MoveTo(lastMS, wwera.Point, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1f + GetSpeed) * 0.5f, parent.Mode);
								following[wwera.Index] = true;
							}
						}
					}
					// Clearing ignore here leaves later FindBest calls to fill it themselves.
					this.ignore.Clear();
				}
			}
			// td keeps the value of dropped from before the collision check. The drop block runs
			// only when dropped became true during FindBallFielderCollision and dropIdx names the
			// fielder.
			bool td = dropped;
			BallCollision cr = FindBallFielderCollision(ms, false);
			bool rwrw2 = false;
			if (!td && dropped && this.dropIdx != -1)
			{
				// The catch state is chosen in order. A bounced ball gives Pickup below height 15
				// and Catch otherwise. Then height 25 or more gives CatchReverse, a slip gives
				// CatchSlip, height 10 or more gives CatchOutfield, and anything else gives
				// CatchSlip. A diving fielder is left alone.
				if ((parent.Fielder[this.dropIdx]).Animation.IndexOf("div") == -1 && Ball.Instance.Bounced)
				{
					(parent.Fielder[this.dropIdx]).Stop();
					if (Ball.Instance.Position.Z < 15)
					{
						(parent.Fielder[this.dropIdx]).State = Player.PlayerState.Pickup;
					} 
					else
					{
						(parent.Fielder[this.dropIdx]).State = Player.PlayerState.Catch;
					}
				}
				else if ((parent.Fielder[this.dropIdx]).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
				{
					(parent.Fielder[this.dropIdx]).Stop();
					(parent.Fielder[this.dropIdx]).State = Player.PlayerState.CatchReverse;
				}
				else if ((parent.Fielder[this.dropIdx]).Animation.IndexOf("div") == -1 && (parent.Fielder[this.dropIdx]).FieldPosition.IndexOf("slip") != -1)
				{
					(parent.Fielder[this.dropIdx]).Stop();
					(parent.Fielder[this.dropIdx]).State = Player.PlayerState.CatchSlip;
				} 
				else if ((parent.Fielder[this.dropIdx]).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 10)
				{
					(parent.Fielder[this.dropIdx]).Stop();
					(parent.Fielder[this.dropIdx]).State = Player.PlayerState.CatchOutfield;
				}
				else if ((parent.Fielder[this.dropIdx]).Animation.IndexOf("div") == -1)
				{
					(parent.Fielder[this.dropIdx]).Stop();
					(parent.Fielder[this.dropIdx]).State = Player.PlayerState.CatchSlip;
				}
				// dropIdx is cleared so the same drop is not handled again next frame.
				dropIdx = -1;
			}
			if (cr != null && cr.Index != -1)
			{
				if (cr.Index < 9)
				{
					// The same state mapping is applied to whichever fielder the ball touched. For
					// example, an unbounced ball at height 12 reaching a non-slip fielder gives
					// CatchOutfield.
					if ((parent.Fielder[cr.Index]).Animation.IndexOf("div") == -1 && Ball.Instance.Bounced)
					{
						(parent.Fielder[cr.Index]).Stop();
						if (Ball.Instance.Position.Z < 15)
						{
							(parent.Fielder[cr.Index]).State = Player.PlayerState.Pickup;
						} 
						else
						{
							(parent.Fielder[cr.Index]).State = Player.PlayerState.Catch;
						}
					}
					else if ((parent.Fielder[cr.Index]).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
					{
						(parent.Fielder[cr.Index]).Stop();
						(parent.Fielder[cr.Index]).State = Player.PlayerState.CatchReverse;
					}
					else if ((parent.Fielder[cr.Index]).Animation.IndexOf("div") == -1 && (parent.Fielder[cr.Index]).FieldPosition.IndexOf("slip") != -1)
					{
						(parent.Fielder[cr.Index]).Stop();
						(parent.Fielder[cr.Index]).State = Player.PlayerState.CatchSlip;
					}
					else if ((parent.Fielder[cr.Index]).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 10)
					{
						(parent.Fielder[cr.Index]).Stop();
						(parent.Fielder[cr.Index]).State = Player.PlayerState.CatchOutfield;
					}
					else if ((parent.Fielder[cr.Index]).Animation.IndexOf("div") == -1)
					{
						(parent.Fielder[cr.Index]).Stop();
						(parent.Fielder[cr.Index]).State = Player.PlayerState.CatchSlip;
					}
				}
				else if (cr.Index == 9)
				{
					// The keeper has no slip or outfield cases, so any non-diving, unbounced take
					// below height 25 becomes CatchSlip.
					if ((parent.WicketKeeper).Animation.IndexOf("div") == -1 && Ball.Instance.Bounced)
					{
						(parent.WicketKeeper).Stop();
						if (Ball.Instance.Position.Z < 15)
						{
							(parent.WicketKeeper).State = Player.PlayerState.Pickup;
						} 
						else
						{
							(parent.WicketKeeper).State = Player.PlayerState.Catch;
						}
					}
					else if ((parent.WicketKeeper).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
					{
						(parent.WicketKeeper).Stop();
						(parent.WicketKeeper).State = Player.PlayerState.CatchReverse;
						
					}
					else if ((parent.WicketKeeper).Animation.IndexOf("div") == -1)
					{
						(parent.WicketKeeper).Stop();
						(parent.WicketKeeper).State = Player.PlayerState.CatchSlip;
					}
				}
				else if (cr.Index == 10)
				{
					// The bowler uses the same reduced mapping as the keeper.
					if ((parent.Bowler).Animation.IndexOf("div") == -1 && Ball.Instance.Bounced)
					{
						(parent.Bowler).Stop();
						if (Ball.Instance.Position.Z < 15)
						{
							(parent.Bowler).State = Player.PlayerState.Pickup;
						} 
						else
						{
							(parent.Bowler).State = Player.PlayerState.Catch;
						}
					}
					else if ((parent.Bowler).Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
					{
						(parent.Bowler).Stop();
						(parent.Bowler).State = Player.PlayerState.CatchReverse;
						
					}
					else if ((parent.Bowler).Animation.IndexOf("div") == -1)
					{
						(parent.Bowler).Stop();
						(parent.Bowler).State = Player.PlayerState.CatchSlip;
					}
				}
				if (CheckWicket(cr))
				{
					// For an edged or faint catch with a human or managed bowler, appealTime is
					// set to MAX_TIME before the wicket is recorded.
					if (edged || faint)
					{
						if (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
						{
							appealTime = MAX_TIME;
						}
					}
					// With a human or managed bowler, the catch is recorded through WicketCaught
					// at once and the method returns. Otherwise the wicket is only reported
					// through the return value.
					if (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
					{
						WicketCaught(cr);
						return true;
					}
					rwrw2 = true;
				}
				if (cr.Index == 9 && !(parent.WicketKeeper).Animation.StartsWith("dive"))
				{
					// A non-diving keeper holds the ball at once. heldBy encodes the holder as 0
					// for the bowler, 1 for the keeper and 2 plus the index for a fielder, so
					// fielder 4 gives 6.
					Ball.Instance.State = Ball.BallState.Held;
					this.pickedUpAt = Sdl.SDL_GetTicks();
					this.StopAll();
					heldBy = 1;
				} 
				else if (cr.Index == 10)
				{
					Ball.Instance.State = Ball.BallState.Held;
					this.pickedUpAt = Sdl.SDL_GetTicks();
					this.StopAll();
					heldBy = 0;
				} 
				else 
				{ 
					// Here the index is a fielder, or the keeper in a dive. A non-diving fielder
					// gathers the ball with probability speed/10; for example, speed 3 gives 30%.
					// A diving keeper always passes this test.
					if (!dropped && (cr.Index > 8 || (!(parent.Fielder[cr.Index]).Animation.StartsWith("div") && r.NextDouble() < Ball.Instance.Velocity.Length() / 10))) {
						if (cr.Index < 9 && (parent.Fielder[cr.Index]).Animation.IndexOf("pick") != -1 && (parent.Fielder[cr.Index]).Animation.IndexOf("catch") != -1)
						{
							if (Ball.Instance.Position.Z >= 12)
							{
								(parent.Fielder[cr.Index]).Stop();
								(parent.Fielder[cr.Index]).State = Player.PlayerState.Catch;
							} 
							else
							{
								(parent.Fielder[cr.Index]).Stop();
								(parent.Fielder[cr.Index]).State = Player.PlayerState.Pickup;
							}
						}
						// A fielder who is not dazed stops the ball, holds it and ends the call
						// with true.
						if (cr.Index < 9 && !this.dazed.Contains((parent.Fielder[cr.Index]).Name))
						{
							Ball.Instance.Stop();
							Ball.Instance.State = Ball.BallState.Held;
							pickedUpAt = Sdl.SDL_GetTicks();
							StopAll();
							heldBy = 2 + cr.Index;
							return true;
						}
						else
						{
							// A diving keeper, or a dazed fielder, stops everyone and sets heldBy
							// to 1 or 0, but the ball's state is not set to Held here.
							StopAll();
							if (cr.Index == 9)
							{
								heldBy = 1;
							}
							else 
							{
								heldBy = 0;
							}
							pickedUpAt = Sdl.SDL_GetTicks();
						}
					} 
					else if (!dropped && !(parent.Fielder[cr.Index]).Animation.StartsWith("div") && r.NextDouble() < Ball.Instance.Velocity.Length() / 10)
					{
						// This is reached after a failed first roll by a non-diving fielder. It
						// rolls again with the same chance, so two rolls at 30% give about 51%
						// overall. Within this branch the index is always a fielder, so heldBy
						// becomes 2 plus the index.
						Ball.Instance.Stop();
						Ball.Instance.State = Ball.BallState.Held;
						pickedUpAt = Sdl.SDL_GetTicks();
						StopAll();
						if (cr.Index == 9)
						{
							heldBy = 1;
						}
						else if (cr.Index == 10)
						{
							heldBy = 0;
						}
						else
						{
							heldBy = 2 + cr.Index;
						}
					}
				}
			}
			// rwrw2 is true only when CheckWicket succeeded but the CPU bowls unmanaged, so the
			// caller handles that wicket.
			return rwrw2;
		}
    }
}
