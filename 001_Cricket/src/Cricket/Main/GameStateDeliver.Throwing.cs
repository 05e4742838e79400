/*
 * Returns the ball from the fielding side after a pickup or catch, and moves the keeper and bowler
 * onto their stumps to receive it. Throw takes a thrower index: 0 to 8 for Fielder entries, 9 for
 * the wicket keeper and 10 for the bowler. It works over two calls. The first call starts the
 * throwing animation, picks a target through FindEnd or a run-out end, sets throwDir and keeps the
 * ball Held; a later call, once the animation has passed its release frame, works out pace, aim
 * spread and arc height and hands them to Ball.ThrowTo. Fields such as heldBy, thrownToBowler,
 * thrownToKeeper, tryRunout, nominated, inPlace and attacked carry the outcome between calls, and
 * MoveKeeperToStumps and MoveBowlerToStumps use them to walk the keeper to Stumps[0] and the
 * bowler to Stumps[1].
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Cricket.Utility;
using Cricket.Utility.Maths;
using Tao.Sdl;

namespace Cricket.Main
{
    public partial class GameStateDeliver : GameState
    {
        /// <summary>
        /// One call can do one of four things, depending on the ball state and the thrower's
        /// animation: only catch and hold the ball, only start a throw animation, release the ball,
        /// or move a holder onto the stumps.
        /// </summary>
        public void Throw(int idx)
        {
            // If the bowler (heldBy 0) or the keeper (heldBy 1) already holds the ball within 64
            // units of either set of stumps, nothing is thrown. The holder is walked onto the
            // stumps instead and the call ends. This method sets 0 and 1 when the bowler or the
            // keeper catches the ball.
            if (Ball.Instance.State == Ball.BallState.Held)
            {
                if (heldBy != -1)
                {
                    if (heldBy < 2)
                    {
                        if (heldBy == 0 && (parent.Bowler.Position.Sub(parent.Stumps[0].Position).Length() < 64 ||
                                            parent.Bowler.Position.Sub(parent.Stumps[1].Position).Length() < 64))
                        {
                            MoveBowlerToStumps(lastMS, false);
                            return;
                        }
                        if (heldBy == 1 && (parent.WicketKeeper.Position.Sub(parent.Stumps[0].Position).Length() < 64 ||
                                            parent.WicketKeeper.Position.Sub(parent.Stumps[1].Position).Length() < 64))
                        {
                            MoveKeeperToStumps(lastMS, false);
                            return;
                        }
                    }
                }
            }
            // The per-throw state is reset before the pick and catch checks below, so these fields
            // are cleared even on calls that then return without throwing.
            ignoreBound = false;
            thrown = true;
            needToDive = true;
            attacked = new Dictionary<string, bool>();
            wasOverthrown = false;
            // A thrower still in a pick-up or catch animation cannot throw yet, so this call ends
            // without a throw.
            if (idx < 9)
            {
                if (parent.Fielder[idx].Animation.IndexOf("pick") != -1 || parent.Fielder[idx].Animation.IndexOf("catch") != -1)
                {
                    return;
                }
            }
            if (idx == 9)
            {
                if ( parent.WicketKeeper.Animation.IndexOf("pick") != -1 || parent.WicketKeeper.Animation.IndexOf("catch") != -1)
                {
                    return;
                }
            }
            if (idx == 10)
            {
                if ( parent.Bowler.Animation.IndexOf("pick") != -1 || parent.Bowler.Animation.IndexOf("catch") != -1)
                {
                    return;
                }
            }
            // The old flight data and every player's Hit value are zeroed so the new throw starts
            // from a clean ball.
            Ball.Instance.ClearPre();
            Ball.Instance.Trail.Clear();
            for (int i = 0; i < parent.Fielders; i++)
            {
                parent.Fielder[i].Hit = 0;
            }
            parent.WicketKeeper.Hit = 0;
            parent.Bowler.Hit = 0;
            prev.Clear();
            Ball.Instance.InAir = false;
            prev = new List<Vector3D>();
            sch = true;
            ranBack = false;
            nominated = -1;
            boundaryNominated = -1;
            // A fielder in the middle of a dive keeps that animation; every other fielder is
            // stopped.
            for (int i = 0; i < parent.Fielders; i++)
            {
                if (!parent.Fielder[i].Animation.StartsWith("div"))
                {
                    parent.Fielder[i].Stop();
                }
            }
            parent.WicketKeeper.Stop();
            parent.Bowler.Stop();
            
            if(Ball.Instance.State!=Ball.BallState.Held)
                parent.Bowler.Stop();
            parent.WicketKeeper.Stop();


            lastCheck = -1;
            dazed.Clear();
            dazeTime.Clear();
            Ball.Instance.AngleInc = 0;
            Vector3D dst = null;
            thrownToBowler = false;
            thrownToKeeper = false;
            var caught = false;
            // pace starts as the thrower's ThrowStrength and is scaled further down, once the
            // throw is actually launched.
            float pace = 0;
            float dX = 0, dY = 0, dd;
            if (idx < 9)
            {
                pace =PlayerDescriptionManager.Instance.List[parent.Fielder[idx].Name].ThrowStrength;
            }
            else if (idx == 9)
            {
                pace = PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].ThrowStrength;
            }
            else
            {
                pace =  PlayerDescriptionManager.Instance.List[parent.Bowler.Name].ThrowStrength;
            }
            // src is a copy of the thrower's position at this call. It is used later to scale the
            // aim spread by how far from the pitch centre the throw starts.
            Vector3D src = null;
            Player p = null;
            tryRunout = false;
            var inAir = false;
            
            
            if (idx < 9)
            {
                p = parent.Fielder[idx];
                src = parent.Fielder[idx].Position.Copy();
                pace = PlayerDescriptionManager.Instance.List[parent.Fielder[idx].Name].ThrowStrength;
                var accuracy = PlayerDescriptionManager.Instance.List[parent.Fielder[idx].Name].Accuracy;
                var height =  PlayerDescriptionManager.Instance.List[parent.Fielder[idx].Name].Height;

                // A throw animation before frame 7 has not reached release yet. Returning here
                // waits for a later call. A 2D sprite's throw of 8 frames releases on frame 6:
                // Player.Update turns a throw on its last frame back to base at once.
                if (parent.Fielder[idx].Animation.IndexOf("throw") != -1 && parent.Fielder[idx].Frame < Math.Min(7, parent.Fielder[idx].Frames - 2))
                    return;
                
            }
            else if (idx == 9)
            {
                p = parent.WicketKeeper;
                src = parent.WicketKeeper.Position.Copy();
                pace = PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].ThrowStrength;
                var accuracy = PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].Accuracy;
                var height =  PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].Height;
                if (parent.WicketKeeper.Animation.IndexOf("throw") != -1 && parent.WicketKeeper.Frame < Math.Min(7, parent.WicketKeeper.Frames - 2))
                    return;
            }
            else if (idx == 10)
            {
                p = parent.Bowler;
                src = parent.Bowler.Position.Copy();
                pace =PlayerDescriptionManager.Instance.List[parent.Bowler.Name].ThrowStrength;
                var accuracy = PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Accuracy;
                var height =  PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Height;
                if (parent.Bowler.Animation.IndexOf("throw") != -1 && parent.Bowler.Frame < Math.Min(7, parent.Bowler.Frames - 2))
                    return;
            }
            // While the batsmen are running, the target is either one set of stumps for a run-out
            // attempt or, failing that, the keeper or the bowler.
            if(running || runningBack)
            {
                dst = null;
                var tRunout = false;
                dd = 0.0f;
                // GetRunningDistance yields two distances, d0 and d1. dd is the smaller one and
                // must exceed 30 for a run-out attempt.
                var ds=GetRunningDistance();
                var d0= ds[0];
                var d1= ds[1];
                dd = Math.Min(d0, d1);
                var dA = 0.0f;
                var dB = 0.0f;
                // The sign of batsman 0's Y velocity decides how the two distances are paired: dA
                // is then tested for Stumps[0] and dB for Stumps[1].
                if (parent.Batsman[0].Velocity.Y > 0)
                {
                    dA = d1;
                    dB = d0;
                }
                else
                {
                    dA = d0;
                    dB = d1;
                }
                var np = Ball.Instance.Position.Copy();
                np.Z = 0;
                // The larger of dA and dB is tried first, and only a distance above 20 selects its
                // end. Example: dA 45 and dB 12 pick Stumps[0]. dA 15 and dB 18 pick neither, so
                // tRunout stays false and dst stays null.
                if (dA > dB)
                {
                    if (dA > 20)
                    {
                        tRunout = true;
                        dst = parent.Stumps[0].Position.Copy();
                    }
                    else if (dB > 20)
                    {
                        tRunout = true;
                        dst = parent.Stumps[1].Position.Copy();

                    }
                }
                else
                {
                    if (dB > 20)
                    {
                        tRunout = true;
                        dst = parent.Stumps[1].Position.Copy();

                    }
                    else if (dA > 20)
                    {
                        tRunout = true;
                        dst = parent.Stumps[0].Position.Copy();

                    }
                }
                // ba is true when the ball lies inside the boundary ellipse. The ellipse is
                // centred on the middle of the pitch, and its half-axes are half the pitch
                // description's boundary width and height.
                var ba = IsPointInsideEllipse(Ball.Instance.Position.X, Ball.Instance.Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
                dX = (Ball.Instance.Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                dY = (Ball.Instance.Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                var D = Math.Sqrt(dX * dX + dY * dY);
                // A run-out throw needs three things: a chosen end, the ball inside the boundary,
                // and both running distances above 30.
                if (tryRunout || ((running || runningBack) && (tRunout && ba == true && dd>30)))
                {
                    tryRunout = true;
                    // Putting the thrower into the Throwing state sets inAir. The ball is then
                    // held below until a later call gets past the release frame.
                    if (idx < 9)
                    {
                        if (parent.Fielder[idx].Animation.IndexOf("throw") == -1)
                        {
                            parent.Fielder[idx].State = Player.PlayerState.Throwing;
                            inAir = true;
                        }
                    }
                    else if (idx == 9)
                    {
                        if (parent.WicketKeeper.Animation.IndexOf("throw") == -1)
                        {
                            parent.WicketKeeper.State = Player.PlayerState.Throwing;
                            inAir = true;
                        }
                    }
                    else if (idx == 10)
                    {
                        if (parent.Bowler.Animation.IndexOf("throw") == -1)
                        {
                            parent.Bowler.State = Player.PlayerState.Throwing;
                            inAir = true;
                        }
                    }
                }
                else
                {
                    // With no run-out, a fielder throws to whichever of the keeper and the bowler
                    // is nearer to them.
                    tryRunout = false;
                    var sp = (idx < 9) ? parent.Fielder[idx].Position.Copy() : (idx == 9) ? parent.WicketKeeper.Position.Copy() : parent.Bowler.Position.Copy();
                    var distN = sp.Sub(pp).Length();
                    if (idx < 9)
                    {
                        var distK = sp.Sub(parent.WicketKeeper.Position).Length();
                        var distB = sp.Sub(parent.Bowler.Position).Length();
                        // A keeper within 100 units of the thrower is treated as 10 units farther
                        // than the bowler, so short throws go to the bowler. Example: distK 80 and
                        // distB 300 make distK 310, and the bowler is chosen.
                        if (distK < 100)
                            distK = distB + 10;
                        if (distK < distB)
                        {
                            dst = parent.WicketKeeper.Position.Copy();
                            thrownToBowler = false;
                            thrownToKeeper = true;
                            // The receiver is stopped, and dst is its position at this moment.
                            parent.WicketKeeper.Stop();
                        }
                        else
                        {
                            dst = parent.Bowler.Position.Copy();
                            thrownToBowler = true;
                            thrownToKeeper = false;
                            parent.Bowler.Stop();
                        }
                        tryRunout = false;
                        Ball.Instance.State = Ball.BallState.Thrown;
                        readjust = false;
                        if (parent.Fielder[idx].Animation.IndexOf("throw") == -1)
                        {
                            parent.Fielder[idx].State = Player.PlayerState.Throwing;
                            inAir = true;
                        }
                    }
                    else
                    {
                        if (idx == 9 && parent.WicketKeeper.Animation.IndexOf("throw") == -1)
                        {
                            parent.WicketKeeper.State = Player.PlayerState.Throwing;
                            inAir = true;
                        }
                        // During running the bowler does not throw. He keeps the ball (heldBy 0),
                        // the trail is cleared, and pickedUpAt stores the SDL tick count in
                        // milliseconds.
                        if (idx == 10)
                        {
                            Ball.Instance.State = Ball.BallState.Held;
                            heldBy = 0;
                            Ball.Instance.Trail.Clear();
                            pickedUpAt = Sdl.SDL_GetTicks();
                            return;
                        }
                        else if (idx == 9)
                        {
                            // During running, the keeper's non-run-out throw always goes to the
                            // bowler.
                            Ball.Instance.State = Ball.BallState.Thrown;
                            readjust = false;
                            dst = parent.Bowler.Position.Copy();
                            thrownToBowler = true;
                            thrownToKeeper = false;
                        }
                    }
                }
                // Every running path that gets here leaves the ball Thrown. When inAir was set,
                // the block further down turns it back to Held until the release.
                Ball.Instance.State = Ball.BallState.Thrown;
                readjust = false;
            }
            else
            {
                // When nobody is running, a ball reaching the bowler is caught and kept, and the
                // call ends.
                if (idx == 10)
                {
                    // The ball's height picks the catch animation: Z of 25 or more gives a reverse
                    // catch, and anything lower gives a slip catch. A bowler whose animation
                    // contains "div" matches no branch and keeps that animation.
                    if (parent.Bowler.Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
                    {
                        parent.Bowler.Stop();
                        parent.Bowler.State = Player.PlayerState.CatchReverse;
                    }
                    else if (parent.Bowler.Animation.IndexOf("div") == -1)
                    {
                        parent.Bowler.Stop();
                        parent.Bowler.State = Player.PlayerState.CatchSlip;
                    }
                    else if (parent.Bowler.Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 10)
                    {
                        parent.Bowler.Stop();
                        parent.Bowler.State = Player.PlayerState.CatchOutfield;
                    }
                    else if (parent.Bowler.Animation.IndexOf("div") == -1)
                    {
                        parent.Bowler.Stop();
                        parent.Bowler.State = Player.PlayerState.CatchSlip;
                    }
                    Ball.Instance.State = Ball.BallState.Held;
                    heldBy = 0;
                    Ball.Instance.Trail.Clear();
                    pickedUpAt = Sdl.SDL_GetTicks();
                    return;
                }
                else if (idx == 9)
                {
                    // The keeper's first call catches the ball and holds it with heldBy 1. A later
                    // call, made with the ball already Held, starts the throw to the bowler.
                    if (Ball.Instance.State != Ball.BallState.Held)
                    {
                        if (parent.WicketKeeper.Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 25)
                        {
                            parent.WicketKeeper.Stop();
                            parent.WicketKeeper.State = Player.PlayerState.CatchReverse;
                        }
                        else if (parent.WicketKeeper.Animation.IndexOf("div") == -1)
                        {
                            parent.WicketKeeper.Stop();
                            parent.WicketKeeper.State = Player.PlayerState.CatchSlip;
                        }
                        else if (parent.WicketKeeper.Animation.IndexOf("div") == -1 && Ball.Instance.Position.Z >= 10)
                        {
                            parent.WicketKeeper.Stop();
                            parent.WicketKeeper.State = Player.PlayerState.CatchOutfield;
                        }
                        else if (parent.WicketKeeper.Animation.IndexOf("div") == -1)
                        {
                            parent.WicketKeeper.Stop();
                            parent.WicketKeeper.State = Player.PlayerState.CatchSlip;
                        }
                        Ball.Instance.State = Ball.BallState.Held;
                        heldBy = 1;
                        Ball.Instance.Trail.Clear();
                        pickedUpAt = Sdl.SDL_GetTicks();
                        return;
                    }
                    if (parent.WicketKeeper.Animation.IndexOf("throw") == -1)
                    {
                        parent.WicketKeeper.State = Player.PlayerState.Throwing;
                        inAir = true;
                    }
                    Ball.Instance.State = Ball.BallState.Thrown;
                    readjust = false;
                    dst = parent.Bowler.Position.Copy();
                    thrownToBowler = true;
                    thrownToKeeper = false;
                }
                else
                {
                    // A fielder's target is left null here; FindEnd chooses it below.
                    Ball.Instance.State = Ball.BallState.Thrown;
                    readjust = false;
                    if (parent.Fielder[idx].Animation.IndexOf("throw") == -1)
                    {
                        parent.Fielder[idx].State = Player.PlayerState.Throwing;
                        inAir = true;
                    }
                }
            }
            // If the thrower's animation was started on this call, the target is fixed now and
            // throwDir gets the unit vector from the thrower to it, but the ball stays Held. It is
            // launched on a later call, when the state is Thrown and the animation frame is past
            // release.
            if (Ball.Instance.State == Ball.BallState.Held || inAir)
            {
                if (inAir)
                {
                    // FindEnd also sets the ball to Thrown as a side effect; the assignment after
                    // this block overrides that.
                    if (dst == null)
                        dst = FindEnd(idx);
                    if (dst != null)
                    {
                        if (idx < 9)
                        {
                            parent.Fielder[idx].throwDir = dst.Sub(parent.Fielder[idx].Position).Normalize();
                        }
                        else if (idx == 9)
                        {
                            parent.WicketKeeper.throwDir = dst.Sub(parent.WicketKeeper.Position).Normalize();
                        }
                        else
                        {
                            parent.Bowler.throwDir =dst.Sub(parent.Bowler.Position).Normalize();
                        }
                    }
                }
                Ball.Instance.State = Ball.BallState.Held;
                
            }
            else
            {
                // Launch path: the thrower is past its release frame, or no throw animation was
                // needed.
                var nearBowler = false;
                if (dst == null)
                {
                    // In summary mode with no running, a throw with no target ends the delivery
                    // through NextBall. If the keeper or the bowler is still in a catch animation,
                    // the call returns and waits instead.
                    if (!caught && !running)
                        if (parent.IsSummary)
                        {
                            if (parent.WicketKeeper.Animation.IndexOf("catch") != -1 || parent.Bowler.Animation.IndexOf("catch") != -1)
                                return;
                            NextBall();
                            return;
                        }
                    dst = FindEnd(idx);
                    // nearBowler marks a target within 16 units of the bowler; it later sets
                    // lastThrownTo to 1. A null from FindEnd, as for the bowler, launches nothing.
                    if (dst != null)
                        if (dst.Sub(parent.Bowler.Position).Length() < 16)
                        {
                            nearBowler = true;
                        }
                    if (dst == null)
                        return;
                }
                float dist;
                // Run-out throws are 1.75 times faster and are aimed flat, at ground level.
                if (caught || tryRunout)
                {
                    pace *= 1.75f;
                    dst.Z = 0;
                }
                else
                {
                    // For other throws, pace is scaled by the throw length measured in boundary
                    // radii: pace = 2 × pace × (0.9 + 0.1 × dist). Example: ThrowStrength 10 and
                    // dist 0.5 give 2 × 10 × 0.95 = 19.
                    dX = (p.Position.X - dst.X) / Field.Instance.BoundaryRadiusW;
                    dY = (p.Position.Y - dst.Y) / Field.Instance.BoundaryRadiusH;
                    dist = (float)Math.Sqrt(dX * dX + dY * dY);
                    pace = 2 * (pace * (0.9f + dist * 0.1f));
                    // Throws between the keeper and the bowler are slowed to three quarters of
                    // that pace.
                    if (idx == 9)
                    {
                        if (thrownToBowler)
                        {
                            pace *= 0.75f;
                        }
                    }
                    if (idx == 10)
                    {
                        if (thrownToKeeper)
                        {
                            pace *= 0.75f;
                        }
                    }
                }
                if (tryRunout)
                {
                    // runoutEnd keeps a copy of the chosen end before the spread and the offsets
                    // below change dst.
                    runoutEnd = dst.Copy();
                }
                // scat grows by 7.5 per boundary radius of the thrower's distance from the pitch
                // centre, up to 15. It is raised for a diving thrower: by 2 for a fielder, 1.75
                // for the keeper and 1.5 for the bowler.
                dX = (p.Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                dY = (p.Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                float scat = (float)Math.Min(15, Math.Sqrt(dX * dX + dY * dY) * 7.5f);
                if (idx < 9)
                {
                    if (parent.Fielder[idx].Animation.StartsWith("div"))
                    {
                        scat *= 2;
                    }
                }
                else if (idx == 9)
                {
                    if (parent.WicketKeeper.Animation.StartsWith("div"))
                    {
                        scat *= 1.75f;
                    }
                }
                else if (idx == 10)
                {
                    if (parent.Bowler.Animation.StartsWith("div"))
                    {
                        scat *= 1.5f;
                    }
                }

                // Every launched throw leaves from height 26.
                Ball.Instance.Position.Z = 26;
                var rand = InningStatistics.Rand;
                float bonus = 0;
                dX = (src.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                dY = (src.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                // qqwe is the thrower's distance from the pitch centre in boundary radii, times 5
                // and capped at 5. Example: 0.6 radii gives 3.
                float qqwe = (float)Math.Min(5, Math.Sqrt(dX * dX + dY * dY) * 5);
                // A run-out aim is spread by up to ±bonus across the line of the throw. If the
                // throw runs mostly along X, Y is shifted; otherwise X is shifted. Example: bonus
                // 3 gives an offset in [-3, 3). The target is then set to ground level and moved 6
                // units in Y.
                if (tryRunout)
                {
                    bonus += qqwe;
                    if (GameInstance.VERBOSE)
                        GameInstance.NOPLn("TRY RUNOUT");
                    dX = dst.X - Ball.Instance.Position.X;
                    dY = dst.Y - Ball.Instance.Position.Y;
                    if (Math.Abs(dX) > Math.Abs(dY))
                    {
                        dst.Y += -bonus + ((float)r.NextDouble()) * bonus * 2;
                    }
                    else
                    {
                        dst.X += -bonus + ((float)r.NextDouble()) * bonus * 2;
                    }
                    dst.Z = 0;
                    dst.Y += 6;
                }
                else
                {
                    // Off the run-out path, bonus is scaled by 0.9 and set to 0 for the keeper and
                    // the bowler (idx above 8). It then feeds the same across-the-line spread.
                    bonus *= 0.9f;
                    if (idx > 8)
                        bonus = 0;
                    dX = dst.X - Ball.Instance.Position.X;
                    dY = dst.Y - Ball.Instance.Position.Y;
                    if (Math.Abs(dX) > Math.Abs(dY))
                    {
                        dst.Y += -bonus + ((float)r.NextDouble()) * bonus * 2;
                    }
                    else
                    {
                        dst.X += -bonus + ((float)r.NextDouble()) * bonus * 2;
                    }
                }
                // Every target is shifted 8 units in both X and Y before launch.
                dst.X += 8;
                dst.Y += 8;
                // For ordinary throws, the target Z grows with the square of the throw length in
                // boundary radii: 21 + 275 × dist². Example: dist 0.5 gives 89.75 and dist 0.2
                // gives 32. Run-out targets keep Z 0.
                if (!caught && !tryRunout)
                {
                    dX = (p.Position.X - dst.X) / Field.Instance.BoundaryRadiusW;
                    dY = (p.Position.Y - dst.Y) / Field.Instance.BoundaryRadiusH;
                    dist = (float)Math.Sqrt(dX * dX + dY * dY);
                    dst.Z = 21 + dist * dist * 275;
                }
                // ballDst keeps the final target, and landed is cleared for the new flight.
                ballDst = dst;
                landed = false;
                if (!tryRunout)
                    Ball.Instance.ThrowTo(dst, pace);
                else
                    Ball.Instance.ThrowTo(dst, pace);
                if (Math.Sqrt(Ball.Instance.Velocity.X * Ball.Instance.Velocity.X + Ball.Instance.Velocity.Y *
                                                                                    Ball.Instance.Velocity.Y) < 5.5)
                {
                    Console.Write("");
                }
                // The ball's history and both spins are cleared, so no spin from earlier play
                // carries into the throw.
                Ball.Instance.history.Clear();
                dX = (src.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                dY = (src.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                float scat2 = Math.Min(15, (float)Math.Sqrt(dX * dX + dY * dY) * 7.5f);
                Ball.Instance.State = Ball.BallState.Thrown;
                readjust = false;
                Ball.Instance.BackSpin = 0;
                Ball.Instance.SideSpin = 0;
                Ball.Instance.Thrown = true;
                // Both nominations are cleared, and ResetInPlace marks every inPlace entry false.
                nominated = -1;
                boundaryNominated = -1;
                ResetInPlace();
                boundaryNominated = -1;
                // lastThrown and thrownBy store the thrower index, and thrownFrom stores the
                // thrower's position at release.
                lastThrown = idx;
                thrownBy = lastThrown;
                if (thrownBy < 9)
                {
                    thrownFrom = parent.Fielder[thrownBy].Position.Copy();
                    // The thrower's own attacked and inPlace entries are set false. Both
                    // dictionaries are emptied once the launch bookkeeping is done.
                    if (attacked.ContainsKey(parent.Fielder[thrownBy].Name))
                    {
                        attacked[parent.Fielder[thrownBy].Name] = false;
                    }
                    if (inPlace.ContainsKey(parent.Fielder[thrownBy].Name))
                    {
                        inPlace[parent.Fielder[thrownBy].Name] = false;
                    }
                }
                else if (thrownBy == 9)
                {
                    thrownFrom = parent.WicketKeeper.Position.Copy();
                }
                else
                    thrownFrom = parent.Bowler.Position.Copy();
                // caught stays false throughout this method, so lastThrownTo ends as 1 for a
                // target beside the bowler and 2 otherwise.
                lastThrownTo = -1;
                if (nearBowler)
                    lastThrownTo = 1;
                else if (!caught)
                    lastThrownTo = 2;
                // heldBy -1 means nobody holds the ball. That also turns off the hold-at-stumps
                // check at the top of Throw.
                heldBy = -1;

                attacked.Clear();
                inPlace.Clear();
            }
        }

        public void ResetInPlace()
        {
            // The keys are copied into an array first, so the loop writes values without
            // enumerating the same dictionary's key collection at the same time. An empty inPlace
            // leaves nothing to change.
            string[] names = new string[inPlace.Keys.Count];
            int k = 0;
            foreach (string key in inPlace.Keys)
            {
                names[k++] = key;
            }
            for (int i = 0; i < names.Length;i++ )
            {
                inPlace[names[i]] = false;
            }
        }


        /// <summary>
        /// FindEnd picks the receiver of an ordinary throw and also sets thrownToBowler,
        /// thrownToKeeper, tryRunout and the ball state.
        /// </summary>
        private Vector3D FindEnd(int idx)
        {
            Vector3D dst=null;
            var cP = parent.WicketKeeper.Position.Copy();
            var bP = parent.Bowler.Position.Copy();
            if (idx < 9)
            {
                var pp = parent.Fielder[idx].Position.Copy();
                // The field pp keeps the thrower's position; Throw's running path measures distN
                // from it.
                this.pp = parent.Fielder[idx].Position.Copy();
                var dk = parent.WicketKeeper.Position.Sub(pp).Length();
                var db = parent.Bowler.Position.Sub(pp).Length();
                // A keeper within 100 units of the thrower counts as 10 farther than the bowler.
                // The keeper is chosen only when he is nearer and also within 32 units of
                // Stumps[0]; otherwise the bowler is chosen.
                if (dk < 100)
                    dk = db + 10;
                if (dk < db && parent.WicketKeeper.Position.Sub(parent.Stumps[0].Position).Length() < 32)
                {
                    dst = parent.WicketKeeper.Position.Copy();
                    thrownToBowler = false;
                    thrownToKeeper = true;
                    tryRunout = false;
                    parent.WicketKeeper.Stop();
                    Ball.Instance.State = Ball.BallState.Thrown;
                }
                else
                {
                    dst = parent.Bowler.Position.Copy();
                    thrownToKeeper = false;
                    thrownToBowler = true;
                    parent.Bowler.Stop();
                    tryRunout = false;
                    Ball.Instance.State = Ball.BallState.Thrown;
                }
            }
            else if (idx == 9)
            {
                // The keeper always throws to the bowler.
                dst = parent.Bowler.Position.Copy();
                thrownToBowler = true;
                thrownToKeeper = false;
                tryRunout = false;
                parent.Bowler.Stop();
                Ball.Instance.State = Ball.BallState.Thrown;
            }
            else if (idx == 10)
            {
                // The bowler keeps the ball: everyone is stopped, heldBy becomes 0, and dst stays
                // null. That null makes Throw's launch path return without throwing.
                Ball.Instance.State = Ball.BallState.Held;
                StopAll();
                heldBy = 0;
            }
            return dst;
        }

        /// <summary>
        /// Sends the keeper toward Stumps[0], or toward where an edged ball will pass, and sets
        /// keeperToStumps and keeperAtStumps. ms is read only for the pass-position prediction.
        /// </summary>
        private void MoveKeeperToStumps(float ms, bool runout)
        {
            // Once a throw is heading to the keeper, he stays where he is.
            if (thrownToKeeper)
            {
                return;
            }
            // For an edged ball still in play that the keeper is not diving for and that nobody is
            // nominated to field, the keeper runs to the predicted pass point instead of the
            // stumps. The prediction uses over count in limited-overs modes and ball age and day
            // in Test mode.
            if (edged && Ball.Instance.State == Ball.BallState.Hit && !parent.WicketKeeper.Animation.StartsWith("dive") &&
                nominated == -1 && boundaryNominated == -1)
            {
                Vector3D passPosition = null;
                if (parent.Mode != GameInstance.GameMode.Test)
                {
                    passPosition = Ball.Instance.FindPassPosition(ms, parent.InningStatistics[parent.InningNumber].Over.Count,
                                                                  PlayerDescription.HandType.Right, parent.WicketKeeper.Position.Y);
                }
                else
                {
                    passPosition = Ball.Instance.FindPassPositionTest(ms, parent.BallAge,
                                                                      parent.Day,
                                                                      PlayerDescription.HandType.Right, parent.WicketKeeper.Position.Y);
                }
                // The pass point is dropped to ground level and shifted 8 units in X before the
                // move.
                passPosition.Z = 0;
                passPosition.X -= 8;
                keeperToStumps = false;
                parent.WicketKeeper.MoveTo(lastMS, passPosition, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * 1 * (1 + GetSpeed), parent.Mode);
                return;
            }
            float sx;
            float sy;
            // When the bowler holds the ball (heldBy 0), the keeper aims exactly at Stumps[0].
            // Otherwise he aims at a point 20 units off it in X and Y, on the side away from the
            // ball. Example: ball X 500 and stump X 520 give sx 540.
            if (Ball.Instance.State == Ball.BallState.Held && heldBy == 0)
            {
                sx = parent.Stumps[0].Position.X;
                sy = parent.Stumps[0].Position.Y;
            }
            else
            {
                if (Ball.Instance.Position.X < parent.Stumps[0].Position.X)
                    sx = parent.Stumps[0].Position.X + 20;
                else
                    sx = parent.Stumps[0].Position.X - 20;
                if (Ball.Instance.Position.Y < parent.Stumps[0].Position.Y)
                    sy = parent.Stumps[0].Position.Y + 20;
                else
                    sy = parent.Stumps[0].Position.Y - 20;
            }
            Vector3D stumps = new Vector3D(sx, sy, 0);
            Vector3D dst = null;
            // The keeper leaves his attacking role when sent back.
            if (attacked.ContainsKey(parent.WicketKeeper.Name))
            {
                attacked[parent.WicketKeeper.Name] = false;
            }
            // More than 7 units away counts as not yet at the stumps. A keeper who is already
            // moving is not given a new target.
            if (parent.WicketKeeper.Position.Sub(stumps).Length() > 7)
            {
                if (!parent.WicketKeeper.Moving)
                {
                    keeperToStumps = true;
                    dst = stumps;
                    dst.Z = 0;
                    var op = parent.WicketKeeper.Position.Copy();
					// MoveTo is called, then the code checks whether the keeper stopped or moved
					// less than one step's worth (FieldSpeed × (1 + GetSpeed)). If so, he is
					// treated as already at the stumps.
					parent.WicketKeeper.MoveTo(lastMS, dst, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1 + GetSpeed), parent.Mode);
                    if (!parent.WicketKeeper.Moving || parent.WicketKeeper.Position.Sub(op).Length() < PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1 + GetSpeed))
                    {
                        keeperAtStumps = true;
                        keeperToStumps = false;
                    }
                    // The position saved before MoveTo is put back, so this call only sets the
                    // movement and the flags, not where the keeper stands.
                    parent.WicketKeeper.Position = op;
                }
            }
            else
            {
                // Within 7 units, the keeper counts as at the stumps and is stopped.
                keeperToStumps = false;
                keeperAtStumps = true;
                parent.WicketKeeper.Stop();
            }
        }

        /// <summary>
        /// Sends the bowler toward Stumps[1] and sets bowlerToStumps and bowlerAtStumps.
        /// </summary>
        private void MoveBowlerToStumps(float ms, bool runout)
        {
            // While a throw is in flight the bowler does not move. Any nomination pointing at the
            // bowler (index 10) is then dropped, and a bowler who is the target of a throw is
            // stopped to wait for it.
            if (Ball.Instance.State == Ball.BallState.Thrown)
            {
                return;
            }
            if (nominated == 10 || boundaryNominated == 10)
            {
                nominated = -1;
                boundaryNominated = -1;
            }
            if (thrownToBowler)
            {
                parent.Bowler.Stop();
                return;
            }
            float sx;
            float sy;
            // When the keeper holds the ball (heldBy 1), the bowler aims exactly at Stumps[1].
            // Otherwise he aims 20 units off it on the side away from the ball, as the keeper does
            // for Stumps[0].
            if (Ball.Instance.State == Ball.BallState.Held && heldBy == 1)
            {
                sx = parent.Stumps[1].Position.X;
                sy = parent.Stumps[1].Position.Y;
            }
            else
            {
                if (Ball.Instance.Position.X < parent.Stumps[1].Position.X)
                    sx = parent.Stumps[1].Position.X + 20;
                else
                    sx = parent.Stumps[1].Position.X - 20;
                if (Ball.Instance.Position.Y < parent.Stumps[1].Position.Y)
                    sy = parent.Stumps[1].Position.Y + 20;
                else
                    sy = parent.Stumps[1].Position.Y - 20;
            }
            Vector3D stumps = new Vector3D(sx, sy, 0);
            Vector3D dst = null;
            if (parent.Bowler.Position.Sub(stumps).Length() > 7)
            {
                bowlerToStumps = true;
                dst = stumps;
                dst.Z = 0;
                var op = parent.Bowler.Position.Copy();
                // The bowler moves at 0.375 of FieldSpeed × (1 + GetSpeed). Example: FieldSpeed 4
                // and GetSpeed 0 give 1.5.
                parent.Bowler.MoveTo(lastMS, dst, (PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed) * .5f * (1 + GetSpeed) * .75f, parent.Mode);
                // One Update step is run so the check below can see whether the bowler actually
                // moves. The saved position is then put back, so the step changes only the
                // movement and the flags.
                parent.Bowler.Update(1,false);
                // Stopping, or moving less than one full-speed step, counts as arriving at the
                // stumps.
                if (!parent.Bowler.Moving || parent.Bowler.Position.Sub(op).Length() < PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1 + GetSpeed))
                {
                    bowlerAtStumps = true;
                    bowlerToStumps = false;
                }
                parent.Bowler.Position = op;
            }
            else
            {
                bowlerAtStumps = true;
                bowlerToStumps = false;
                parent.Bowler.Stop();
            }
        }
    }
}
