/*
 * Detects, once per frame, whether the delivered ball strikes the facing batsman's pads or body,
 * and if so rewrites the ball's velocity, marks it as hit, stops fielders, bowler and keeper, and
 * adds injury to the batsman. Only right-handed and switch batsmen are tested; the right-handed
 * path and the switch path use mirrored pad padding. The hitPad and hitBody flags, cached body
 * bounds (boundSet, boundLeft, boundRight) and fields such as velocityAtPad, hitPadAt and impact1
 * are shared with the rest of the delivery state. CheckPad returns true only for a pad contact
 * without bat, outside a free hit, with a positive LBW probability.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
	public partial class GameStateDeliver : GameState
	{
		/// <summary>
		/// Seeded from the low bits of the current tick count, so each run rolls differently;
		/// shared by the pad-deflection roll, the body roll and the NaN fallback velocity below.
		/// </summary>
		private MersenneTwister random = new MersenneTwister((int)DateTime.Now.Ticks);

		/// <summary>
		/// ms is passed straight to Ball.Calculate. A true result means the ball struck the pad
		/// without bat contact and an LBW decision is possible; every other outcome, including a
		/// body hit, returns false.
		/// </summary>
		public bool CheckPad(float ms)
		{
			// Once hitPad or hitBody is set, the whole check is skipped, so each delivery produces
			// at most one pad or body contact.
			if (Ball.Instance.State != Ball.BallState.AtRest && Ball.Instance.State != Ball.BallState.Caught && Ball.Instance.State != Ball.BallState.Thrown && !hitPad && !hitBody)
			{
				// Batsmen with any other batting hand fall straight through to return false.
				if (PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right || PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Switch)
				{
					// The whole-body X extent is read once and then kept for as long as boundSet
					// stays true, even if the batsman moves afterwards.
					if (!boundSet)
					{
						boundSet = true;
						Vector3D[] boundingBox = parent.Batsman[facing1].GetBoundingBox();
						boundLeft = boundingBox[0].X;
						boundRight = boundingBox[1].X;
					}
					Vector3D step = Ball.Instance.Position.Sub(Ball.Instance.PreviousPosition).Multiply(1f);
					Vector3D initialVelocity = Ball.Instance.Velocity.Copy();
					// Only the Y of this position is used, as the reference height in the low and
					// high deflection formulas further down.
					Vector3D batsmanPosition = parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Copy();
					Vector3D[] padBox = parent.Batsman[facing1].GetBoundingBox("pads");
					float padLeft = padBox[0].X;
					float padRight = padBox[1].X;
					// Taking the larger Z of the two corners makes padTop independent of the
					// corner order in the pad box.
					float padTop = Math.Max(padBox[0].Z, padBox[1].Z);
					// The loop runs only with i = 0, so ballPosition is PreviousPosition plus a
					// zero step. The continue at the end of the pad branch simply ends the loop.
					for (int i = 0; i < 1; i++)
					{
						Vector3D ballPosition = Ball.Instance.PreviousPosition.Add(step.Multiply(i));
						bool missesPad = false;
						int leftMargin = 0;
						int rightMargin = 0;
						Vector3D[] ballBox = GetBallModel().GetBoundingBox(ballPosition);
						float ballLeft = ballBox[0].X;
						float ballRight = ballBox[1].X;
						float offset = 0f;
						// Right-handed: the pad is widened by 1 on the low-X side and 0.5 on the
						// high-X side, and the switch branch mirrors this. After clean bat contact
						// the span shrinks by 6 on each side. For example, pad X 10..20 becomes
						// 9..20.5, then 15..14.5, and the swap gives 14.5..15.
						if (PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right)
						{
							padLeft = padBox[0].X - 1f;
							padRight = padBox[1].X + 0.5f;
							if (hit && !edged && !insideEdge && !bottomEdged)
							{
								padRight -= 6f;
								padLeft += 6f;
							}
							if (padLeft > padRight)
							{
								float swap = padLeft;
								padLeft = padRight;
								padRight = swap;
							}
							// A miss means the ball is wholly past either X side of the padded
							// span, or the bottom of the ball is above the Z of the pad box's
							// second corner.
							missesPad = (ballLeft > padRight || ballRight < padLeft + leftMargin || ballBox[0].Z > padBox[1].Z);
						}
						else
						{
							padLeft = padBox[0].X - 0.5f;
							padRight = padBox[1].X + 1f;
							if (hit && !edged && !insideEdge && !bottomEdged)
							{
								padLeft += 6f;
								padRight -= 6f;
							}
							if (padLeft > padRight)
							{
								float swap = padLeft;
								padLeft = padRight;
								padRight = swap;
							}
							missesPad = (ballLeft > padRight + rightMargin || ballRight < padLeft || ballBox[0].Z > padBox[1].Z);
						}
						// Any positive Y velocity counts as a miss, whatever the geometry.
						if (Ball.Instance.Velocity.Y > 0f)
						{
							missesPad = true;
						}
						bool wasCheckingBody = checkBody;
						float padChance = (float)random.NextDouble();
						// The bouncer flags are set only while a body check is pending and the
						// ball lines up with the pad at Z 8 or higher.
						if (wasCheckingBody && !missesPad && ballPosition.Z >= 8f)
						{
							goodBouncer = true;
							Ball.Instance.Bouncer = true;
						}
						bool canHitPad = true;
						// After a pad miss, pad contact is ruled out. The test is repeated against
						// the cached whole-body X bounds, without the height condition, and that
						// result decides whether the body check further down may run.
						if (missesPad)
						{
							canHitPad = false;
							padLeft = padBox[0].X;
							padRight = padBox[1].X;
							if (PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right)
							{
								padLeft = boundLeft;
								padRight = boundRight;
								if (padLeft > padRight)
								{
									float swap = padLeft;
									padLeft = padRight;
									padRight = swap;
								}
								missesPad = (ballLeft > padRight || ballRight < padLeft + leftMargin);
							}
							else
							{
								padLeft = boundLeft;
								padRight = boundRight;
								if (padLeft > padRight)
								{
									float swap = padLeft;
									padLeft = padRight;
									padRight = swap;
								}
								missesPad = (ballLeft > padRight + rightMargin || ballRight < padLeft);
							}
						}
						// Pad contact also needs the ball's Y span to overlap the pad's, with the
						// top trimmed by 2 unless the bat made contact, the ball at or below
						// padTop, and Y velocity no more than 0.3.
						if (!hitPad && canHitPad && ballBox[0].Y <= padBox[1].Y - (hit ? 0 : 2) && ballBox[1].Y >= padBox[0].Y && ballPosition.Z <= padTop && !missesPad && Ball.Instance.Velocity.Y <= 0.3f)
						{
							checkPad = false;
							checkBody = false;
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"HIT PAD @ " + ballPosition.Z + " WITH P = " + padChance
								});
							}
							keeperChase = false;
							Ball.Instance.State = Ball.BallState.Hit;
							Ball.Instance.Calculate(ms, parent.InningStatistics[parent.InningNumber].Over.Count, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, (parent.Cloud != null) ? parent.Cloud.CloudCover : 0f);
							parent.WicketKeeper.Stop();
							parent.Bowler.Stop();
							// When the bat missed, the appeal window opens only if a human is
							// bowling or the bowling is managed, and never in Beach mode.
							if (!hit && (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling()) && parent.Mode != GameInstance.GameMode.Beach)
							{
								appealTime = MAX_TIME;
							}
							// Only the first recorded contact sets velocityAtPad and hitPadAt;
							// later writes are skipped while velocityAtPad is non-null.
							if (velocityAtPad == null)
							{
								velocityAtPad = Ball.Instance.Velocity.Copy();
								hitPadAt = ballPosition.Copy();
							}
							// Below Z 9 the injury counts as low, otherwise as mid. Speed 10 adds
							// 10/5*0.05 = 0.1 to that part and 0.02 to overall Injury.
							if (Ball.Instance.Position.Z < 9f)
							{
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].InjuryLow += Ball.Instance.Velocity.Length() / 5f * 0.05f;
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Injury += Ball.Instance.Velocity.Length() / 5f * 0.01f;
							}
							else
							{
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].InjuryMid += Ball.Instance.Velocity.Length() / 5f * 0.05f;
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Injury += Ball.Instance.Velocity.Length() / 5f * 0.01f;
							}
							hitPad = true;
							didHit = hit;
							aggressiveness = oldAggro;
							isWide = false;
							nominated = -1;
							boundaryNominated = -1;
							lastNominated = -1;
							for (int j = 0; j < parent.Fielders; j++)
							{
								if (parent.Fielder[j].Moving)
								{
									parent.Fielder[j].Stop();
								}
							}
							if (parent.Bowler.Moving)
							{
								parent.Bowler.Stop();
							}
							if (parent.WicketKeeper.Moving)
							{
								parent.WicketKeeper.Stop();
							}
							percent = 0f;
							parent.HitPadReplay = true;
							Ball.Instance.Solid = false;
							Ball.Instance.Calculate(ms, parent.InningStatistics[parent.InningNumber].Over.Count, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, (parent.Cloud != null) ? parent.Cloud.CloudCover : 0f);
							Ball.Instance.BackSpin = 0f;
							Ball.Instance.SideSpin = 0f;
							bool inLine = false;
							bool rightHanded = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right;
							// A ball that never bounced is treated as having pitched at the pad
							// contact point, so the line test below still has a pitch position.
							if (Ball.Instance.BouncedAt == null)
							{
								Ball.Instance.BouncedAt = ballPosition.Copy();
							}
							// The pitch-line test is at or below stumps X+6 for right-handers and
							// at or above stumps X otherwise. The impact must then lie within 2 of
							// the span stumps X..X+6. With stumps X = 0, an impact at X 7 passes
							// (5 ≤ 6) and one at X 9 fails.
							if (rightHanded && Ball.Instance.BouncedAt.X <= parent.Stumps[0].Position.X + 6f)
							{
								inLine = true;
							}
							else if (!rightHanded && Ball.Instance.BouncedAt.X >= parent.Stumps[0].Position.X)
							{
								inLine = true;
							}
							inLine = (inLine && ballPosition.X + 2f >= parent.Stumps[0].Position.X && ballPosition.X - 2f <= parent.Stumps[0].Position.X + 6f);
							// For a full toss the line comes from the impact X: below stumps+4,
							// above stumps+12, or between them as Middle. Switch batsmen get
							// Leg/Off in the opposite order to right-handers, and the length is
							// always Full.
							if (!Ball.Instance.Bounced)
							{
								if (PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[facing1].Name).BattingHand == PlayerDescription.HandType.Switch)
								{
									if (ballPosition.X < parent.Stumps[0].Position.X + 4f)
									{
										Ball.Instance.LastLine = Ball.LineState.Leg;
									}
									else if (ballPosition.X > parent.Stumps[0].Position.X + 12f)
									{
										Ball.Instance.LastLine = Ball.LineState.Off;
									}
									else
									{
										Ball.Instance.LastLine = Ball.LineState.Middle;
									}
								}
								else if (ballPosition.X < parent.Stumps[0].Position.X + 4f)
								{
									Ball.Instance.LastLine = Ball.LineState.Off;
								}
								else if (ballPosition.X > parent.Stumps[0].Position.X + 12f)
								{
									Ball.Instance.LastLine = Ball.LineState.Leg;
								}
								else
								{
									Ball.Instance.LastLine = Ball.LineState.Middle;
								}
								Ball.Instance.LastLength = Ball.LengthState.Full;
							}
							parent.Bowler.Stop();
							parent.Bowler.State = Player.PlayerState.Celebrating;
							parent.Bowler.Frame = 0;
							parent.Bowler.Moving = false;
							parent.Bowler.RepeatAnimation = false;
							Vector3D currentVelocity = Ball.Instance.Velocity.Copy();
							Vector3D deflection = null;
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"V1: " + initialVelocity + " TV1: " + currentVelocity
								});
							}
							// Below Z 5 the deflection points downward at the full ball speed;
							// higher impacts point upward at 0.75 of it. The X part is the ball's
							// offset from the pad centre.
							if (ballPosition.Z <= 5f)
							{
								deflection = new Vector3D(((ballLeft + ballRight) / 2f - (padLeft + padRight) / 2f) / 4f, (-ballPosition.Y + (batsmanPosition.Y + 8f)) / 16f, -Math.Abs(ballPosition.Z - Ball.Instance.PreviousPosition.Z)).Normalize().Multiply(Ball.Instance.Velocity.Length());
							}
							else
							{
								deflection = new Vector3D(((ballLeft + ballRight) / 2f - (padLeft + padRight) / 2f) / 2f, (ballPosition.Y - (batsmanPosition.Y + 5f)) / 16f, Math.Abs(ballPosition.Z - Ball.Instance.PreviousPosition.Z)).Normalize().Multiply(Ball.Instance.Velocity.Length() * 0.75f);
							}
							float padWeight = 0.3f;
							float deflectionWeight = 0.2f;
							float velocityWeight = 0.5f;
							// Incoming Y is cut to an eighth. The weights actually applied are
							// 0.75 for the direction away from the pad centre, 0 for deflection
							// and 0.25 for the incoming velocity.
							currentVelocity.Y *= 0.125f;
							Vector3D ballCentre = new Vector3D((ballLeft + ballRight) / 2f, (ballBox[0].Y + ballBox[1].Y) / 2f, (ballBox[0].Z + ballBox[1].Z) / 2f);
							// The pad centre is lowered by 4 in Y and fixed at Z 10, so the
							// direction away from it depends on where on the pad the ball struck.
							Vector3D padCentre = new Vector3D((padLeft + padRight) / 2f, (padBox[0].Y + padBox[1].Y - 8f) / 2f, 10f);
							Vector3D awayFromPad = ballCentre.Sub(padCentre).Normalize();
							Vector3D deflectionPart = deflection;
							Vector3D incomingPart = currentVelocity;
							padWeight = 0.75f;
							deflectionWeight = 0f;
							velocityWeight = 0.25f;
							float oldVelocityX = Ball.Instance.Velocity.X;
							// The rebound speed is 35% of the pre-frame speed; an incoming speed
							// of 8 leaves at 2.8.
							Ball.Instance.Velocity = awayFromPad.Multiply(padWeight).Add(deflectionPart.Multiply(deflectionWeight).Add(incomingPart.Multiply(velocityWeight))).Normalize().Multiply(initialVelocity.Length() * 0.35f);
							// After bat contact, a high impact that is heading down is turned into
							// a small upward Z, a tenth of its size.
							if (hit && ballPosition.Z > 7f && Ball.Instance.Velocity.Z < 0f)
							{
								Ball.Instance.Velocity.Z = Math.Abs(Ball.Instance.Velocity.Z) * 0.1f;
							}
							// The X direction follows the side of pad centre the ball struck. It
							// is flipped back when the offset is opposite to the incoming X and
							// smaller in size: offset -1 with old X 2 keeps a positive X.
							offset = (ballLeft + ballRight) / 2f - (padLeft + padRight) / 2f;
							Ball.Instance.Velocity.X = Math.Sign(offset) * Math.Abs(Ball.Instance.Velocity.X);
							if (Math.Sign(offset) != 0 && Math.Sign(offset) != Math.Sign(oldVelocityX) && Math.Abs(offset / 4f) < Math.Abs(oldVelocityX) / 4f)
							{
								Ball.Instance.Velocity.X = -Math.Sign(offset) * Math.Abs(Ball.Instance.Velocity.X);
							}
							// With Z above 0.1, a positive Y divides the velocity by 1+Z.
							// Otherwise the velocity is scaled by 0.9*Z, so Z 0.5 multiplies it by
							// 0.45.
							if (Ball.Instance.Velocity.Z > 0.1f)
							{
								if (Ball.Instance.Velocity.Y > 0f)
								{
									Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(1f / (1f + Ball.Instance.Velocity.Z));
								}
								else
								{
									Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(Math.Abs(Ball.Instance.Velocity.Z) * 0.9f);
								}
							}
							if (hit)
							{
								// hitBoost ranges from 2 to 4 and is 4 whenever the incoming speed
								// is at least 1.
								float hitBoost = Math.Min(2f, 1f + initialVelocity.Length() / 1f) * 2f;
								Ball.Instance.Velocity.X *= hitBoost;
								Ball.Instance.Velocity.Y *= hitBoost;
								if (Ball.Instance.Position.Z >= padTop * 0.75f)
								{
									Ball.Instance.Velocity.Z += 0.5f / initialVelocity.Length();
								}
							}
							// For a horizontal speed under 1, the no-bat case multiplies X by
							// about 3.33 and lowers Z by 0.3. The bat case uses shortfall s: with
							// a horizontal speed of 0.6, s = 0.4, Z drops by 0.8 and X and Y grow
							// by 1.8 times.
							if (!hit && (float)Math.Sqrt((double)(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y * Ball.Instance.Velocity.Y)) < 1f)
							{
								Ball.Instance.Velocity.X /= 0.3f;
								Ball.Instance.Velocity.Z -= 0.3f;
							}
							else if (hit && (float)Math.Sqrt((double)(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y * Ball.Instance.Velocity.Y)) < 1f)
							{
								float shortfall = 1f - (float)Math.Sqrt((double)(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y * Ball.Instance.Velocity.Y));
								Ball.Instance.Velocity.Z -= 1f * (1f - shortfall * 0.5f);
								Ball.Instance.Velocity.X *= 1f + (1f - shortfall * 0.5f);
								Ball.Instance.Velocity.Y *= 1f + (1f - shortfall * 0.5f);
							}
							// When Y dominates and is positive after bat contact, the velocity is
							// divided by 1+|Y|.
							if (hit && Ball.Instance.Velocity.Y > 0f && Math.Abs(Ball.Instance.Velocity.Y) > Math.Abs(Ball.Instance.Velocity.X))
							{
								Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(1f / (1f + Math.Abs(Ball.Instance.Velocity.Y)));
							}
							bool wouldHitStumps = false;
							// A copy of the ball steps along its new velocity, for at most 100
							// steps or until it passes -PITCH_LENGTH/2 in Y. It counts as hitting
							// the stumps inside X stumps-4..stumps+6, Y stumps+7..stumps+11 and Z
							// ≤ 7.
							if (inLine && !hit)
							{
								int steps = 0;
								impact1 = ballPosition.Copy();
								Ball projection = Ball.Instance.Copy();
								while (projection.Position.Y > -(PitchDescription.PITCH_LENGTH / 2) && steps < 100)
								{
									projection.Position = projection.Position.Add(projection.Velocity.Multiply(1f));
									steps++;
									if (projection.Position.X + 4f >= parent.Stumps[0].Position.X && projection.Position.Y >= parent.Stumps[0].Position.Y + 7f && projection.Position.X <= parent.Stumps[0].Position.X + 6f && projection.Position.Y <= parent.Stumps[0].Position.Y + 11f && projection.Position.Z <= 7f)
									{
										wouldHitStumps = true;
										break;
									}
									if (wouldHitStumps)
									{
										break;
									}
								}
							}
							// Below Z 6, Y is always replaced by |Y|/speed, a value from 0 to 1.
							// Otherwise the chance is 1-Z/7, plus 0.25 for a stump-bound
							// projection; Z 6.5 on the stumps gives about 0.32.
							if (random.NextDouble() < 1f - ballPosition.Z / 7f + (wouldHitStumps ? 0.25f : 0f) || ballPosition.Z < 6f)
							{
								Ball.Instance.Velocity.Y = Math.Abs(Ball.Instance.Velocity.Y) / Ball.Instance.Velocity.Length();
							}
							// If the division produced NaN, for example from a zero-length
							// velocity, the ball gets a small random velocity with X in ±0.125, Y
							// up to 0.125 and Z between -0.75 and -0.25.
							if (float.IsNaN(Ball.Instance.Velocity.Y))
							{
								Ball.Instance.Velocity = new Vector3D(-0.125f + (float)random.NextDouble() * 0.25f, (float)random.NextDouble() * 0.125f, -0.25f - (float)random.NextDouble() * 0.5f);
								if (GameInstance.VERBOSE)
								{
									GameInstance.NOPLn(new object[]
									{
										"ERROR"
									});
								}
							}
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"PAD HEIGHT: " + ballPosition.Z
								});
							}
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"HIT PAD: " + Ball.Instance.Velocity.ToString()
								});
							}
							if (GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"INLINE: " + inLine + " HIT: " + hit
								});
							}
							// Clearing history restarts the ball's recorded trail from the pad.
							Ball.Instance.history.Clear();
							// Returning true leaves hitPad set and the ball state Hit. Otherwise
							// spin is cleared and the single loop pass ends, falling through to
							// return false.
							if (!hit && !isFreehit && GetLBWProb() > 0f)
							{
								return true;
							}
							Ball.Instance.BackSpin = 0f;
							Ball.Instance.SideSpin = 0f;
							continue;
						}
						// The body check runs only when the pad branch did not fire. It needs the
						// ball's Y span strictly inside the pad's with 6 trimmed from the top, a
						// bottom Z no higher than 32 and Y velocity no more than 0. The roll
						// always passes without bat contact and 1 time in 1000 with it.
						if (!missesPad && ballBox[0].Y > padBox[0].Y && ballBox[1].Y < padBox[1].Y - 6f && ballBox[1].Z <= 32f && Ball.Instance.Velocity.Y <= 0f && random.NextDouble() < ((!hit) ? 1f : 0.001f))
						{
							if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"P(BODY): " + 0.1f * ((!insideOrBottomEdge) ? (0.05f / ((Ball.Instance.Velocity.Y + 1f) * 2f) * (1f - Math.Min(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 80f, 0.95f))) : (0.1f * ibeSkill))
								});
							}
							// At Z 22.4 or higher the batsman plays HitHigh. Head injury is
							// divided by EffectHelmet, and Durability[3] loses a truncated
							// 50*speed/5; speed 10 removes 100.
							if (ballPosition.Z >= 22.4f)
							{
								parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].RepeatAnimation = false;
								parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].State = Player.PlayerState.Hitting;
								parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].SubState = Player.PlayerSubState.HitHigh;
								parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[facing1].Name].ReduceSettledness(Ball.Instance.Velocity.Length() / 5f * 0.5f);
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].InjuryHigh += Ball.Instance.Velocity.Length() / 5f * 0.05f / PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].EffectHelmet();
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Injury += Ball.Instance.Velocity.Length() / 5f * 0.01f;
								PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Durability[3] -= (int)(50f * Ball.Instance.Velocity.Length() / 5f);
							}
							else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed > 115f)
							{
								if (ballPosition.Z >= 16f)
								{
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].RepeatAnimation = false;
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].State = Player.PlayerState.Hitting;
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].SubState = Player.PlayerSubState.HitMid;
									parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[facing1].Name].ReduceSettledness(Ball.Instance.Velocity.Length() / 5f * 0.25f);
									PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].InjuryMid += Ball.Instance.Velocity.Length() / 5f * 0.05f;
									PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Injury += Ball.Instance.Velocity.Length() / 5f * 0.01f;
								}
								else if (ballBox[0].X >= padBox[0].X && ballBox[1].X <= padBox[1].X && ballBox[0].Z > padBox[1].Z)
								{
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].RepeatAnimation = false;
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].State = Player.PlayerState.Hitting;
									parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].SubState = Player.PlayerSubState.HitLow;
									PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].InjuryLow += Ball.Instance.Velocity.Length() / 5f * 0.05f / PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].EffectPads();
									PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Injury += Ball.Instance.Velocity.Length() / 5f * 0.01f;
								}
							}
							// The body path stores velocityAtPad if it is still null, but leaves
							// hitPadAt untouched.
							if (velocityAtPad == null)
							{
								velocityAtPad = Ball.Instance.Velocity.Copy();
							}
							hitBody = true;
							keeperChase = false;
							Ball.Instance.State = Ball.BallState.Hit;
							aggressiveness = oldAggro;
							parent.WicketKeeper.Stop();
							parent.Bowler.Stop();
							isWide = false;
							nominated = -1;
							boundaryNominated = -1;
							lastNominated = -1;
							for (int k = 0; k < parent.Fielders; k++)
							{
								if (parent.Fielder[k].Moving)
								{
									parent.Fielder[k].Stop();
								}
							}
							if (parent.Bowler.Moving)
							{
								parent.Bowler.Stop();
							}
							if (parent.WicketKeeper.Moving)
							{
								parent.WicketKeeper.Stop();
							}
							percent = 0f;
							Vector3D bodyDeflection = null;
							float bodySpeed = Ball.Instance.Velocity.Length();
							// The direction comes from the ball centre's offsets from the pad
							// centre (halved in X and Y) and its height against 1.5 times the
							// pad's corner Z (quartered), scaled to the current speed.
							bodyDeflection = new Vector3D(((ballLeft + ballRight) / 2f - (padLeft + padRight) / 2f) / 2f, ((ballBox[0].Y + ballBox[1].Y) / 2f - (padBox[0].Y + padBox[1].Y - 8f) / 2f) / 2f, (ballPosition.Z - padBox[1].Z * 1.5f) / 4f).Normalize().Multiply(Ball.Instance.Velocity.Length());
							// Without bat contact, a deflection that is not strongly backward in Y
							// halves the speed; every other case keeps 0.75 of it.
							if (!hit && (bodyDeflection.Y >= 0f || Math.Abs(bodyDeflection.Y) <= Math.Abs(bodyDeflection.X)))
							{
								bodySpeed *= 0.5f;
							}
							else
							{
								bodySpeed *= 0.75f;
							}
							float bodyDeflectionWeight = 0.75f;
							float incomingWeight = 0.25f;
							Vector3D bodyDirection = bodyDeflection.Copy().Normalize().Multiply(bodyDeflectionWeight);
							Ball.Instance.Velocity.Normalize().Multiply(incomingWeight);
							if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"RATIO: " + bodySpeed
								});
							}
							float oldVelocityY = Ball.Instance.Velocity.Y;
							Vector3D oldVelocity = Ball.Instance.Velocity.Copy();
							Ball.Instance.Velocity = bodyDirection.Normalize().Multiply(bodySpeed);
							if (oldVelocityY > 0f)
							{
								Ball.Instance.Velocity.Y = Math.Abs(Ball.Instance.Velocity.Y);
							}
							if (hit && Ball.Instance.Velocity.Length() < 1f)
							{
								Ball.Instance.Velocity.X /= 0.3f;
								Ball.Instance.Velocity.Z -= 0.5f;
							}
							// heightFactor grows linearly to 1 at Z 50; Z 25 gives 0.5. The X sign
							// now follows the offset from the cached whole-body centre rather than
							// the pad centre.
							float heightFactor = Math.Min(1f, ballPosition.Z / 50f);
							offset = (ballLeft + ballRight) / 2f - (boundLeft + boundRight) / 2f;
							if (Math.Sign(offset) != 0)
							{
								Ball.Instance.Velocity.X = Math.Sign(offset) * Math.Abs(Ball.Instance.Velocity.X);
							}
							parent.InningStatistics[parent.InningNumber].Batsman[parent.Batsman[facing1].Name].ReduceSettledness(heightFactor * 0.25f * oldVelocity.Length() / 5f);
							// The scale is (1+max(0,Z))·(1+|X|)·(1-heightFactor)·min(1,
							// oldSpeed/2)². Z 0.2, X 0.5, heightFactor 0.5 and old speed 1 give
							// 1.2·1.5·0.5·0.25 = 0.225. At Z 50 or higher the ball stops dead.
							Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply((1f + Math.Max(0f, Ball.Instance.Velocity.Z)) * (1f + Math.Abs(Ball.Instance.Velocity.X)) * (1f - heightFactor) * (float)Math.Pow((double)Math.Min(1f, oldVelocity.Length() / 2f), 2.0));
							if (hit && (float)Math.Sqrt((double)(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y * Ball.Instance.Velocity.Y)) < 1f)
							{
								float shortfall = 1f - (float)Math.Sqrt((double)(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y * Ball.Instance.Velocity.Y));
								Ball.Instance.Velocity.Z -= 1f * (1f - shortfall * 0.5f);
								Ball.Instance.Velocity.X *= 1f + (1f - shortfall * 0.5f);
								Ball.Instance.Velocity.Y *= 1f + (1f - shortfall * 0.5f);
							}
							// Upward Z is capped at 1.25 so a body rebound cannot loop too high.
							if (Ball.Instance.Velocity.Z > 1.25f)
							{
								Ball.Instance.Velocity.Z = 1.25f;
							}
							Ball.Instance.history.Clear();
							Ball.Instance.Solid = false;
							if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
							{
								GameInstance.NOPLn(new object[]
								{
									"HIT BODY: " + Ball.Instance.Velocity.ToString()
								});
							}
							// A body contact never offers an LBW result.
							return false;
						}
					}
				}
			}
			return false;
		}
	}
}
