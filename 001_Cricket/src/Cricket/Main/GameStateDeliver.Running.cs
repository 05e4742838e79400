/*
 * Decides, during a delivery, whether the batsmen start a run (TakeRun) and whether they turn back
 * (WillRunBack). Both read the shared ball singleton and the partial class's fields such as
 * thrownFrom, runoutEnd, HitAt, timer and forceRunBack. They estimate the batsmen's time to
 * finish, timeF1, from the running distances and the slower batsman's stamina-scaled pitch speed.
 * They compare it with fielding times from FindTime, FindRingTime and FindChaseTime, which step
 * copies of the ball forward without touching the live ball. FindResponseTime adds a reaction
 * delay to each of those times, and the Distance helpers measure everything from the pitch centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Tao.OpenGl;
using Cricket.Main.GameObject;
using Cricket.Utility;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public partial class GameStateDeliver : GameState
    {
        #region Internal logic

        /// <summary>
        /// Takes the run.
        /// </summary>
        /// <param name="ms">The ms.</param>
        /// <returns>The answer.</returns>
        private bool TakeRun(float ms)
        {
            // A pending forced return overrides everything, so no new run starts while the batsmen
            // are being sent back.
            if (forceRunBack)
            {
                return false;
            }

            if (Ball.Instance.State == Ball.BallState.Held || Ball.Instance.State == Ball.BallState.Thrown)
            {
                return false;
            }

            if (Ball.Instance.Position.Sub(parent.Bowler.Position).Length() < 64)
            {
                return false;
            }

            // The substring "brok" matches any broken-stumps animation on either end; once a
            // wicket is broken no run is offered.
            if (parent.Stumps[0].Animation.IndexOf("brok") != -1 || parent.Stumps[1].Animation.IndexOf("brok") != -1)
            {
                return false;
            }

            // For an edge travelling mostly in negative Y, with |Vy| more than twice |Vx|, no run
            // is taken. For example, velocity (1, -3) qualifies because 3 > 2, while (2, -3) does
            // not.
            if (edged || bottomEdged)
            {
                if (Ball.Instance.Velocity.Y < 0 && Math.Abs(Ball.Instance.Velocity.Y) > 2*Math.Abs(Ball.Instance.Velocity.X))
                {
                    return false;
                }
            }

            bool overThrown = false;
            // Any fielder, the bowler or the keeper who is in a pick-up or catch animation is
            // about to control the ball, so running is refused.
            for (int i = 0; i < parent.Fielders; i++)
            {
                if (parent.Fielder[i].Animation.IndexOf("pick") != -1 || parent.Fielder[i].Animation.IndexOf("catch") != -1)
                {
                    return false;
                }
            }

            if (parent.Bowler.Animation.IndexOf("pick") != -1 || parent.Bowler.Animation.IndexOf("catch") != -1)
            {
                return false;
            }

            if (parent.WicketKeeper.Animation.IndexOf("pick") != -1 || parent.WicketKeeper.Animation.IndexOf("catch") != -1)
            {
                return false;
            }

            // A throw counts as overthrown when the ball's ground position has travelled farther
            // from thrownFrom than the throw's intended end point. For example, with the target
            // 100 units from the origin and the ball now 110 away, overThrown is true.
            if (Ball.Instance.State == Ball.BallState.Thrown)
            {
                Vector3D start = thrownFrom;
                Vector3D end = null;
                // The throw target is chosen in priority order: bowler, keeper, run-out point, and
                // otherwise whichever stumps the ball is currently nearer.
                if (thrownToBowler)
                {
                    end = parent.Bowler.Position.Copy();
                }
                else if (thrownToKeeper)
                {
                    end = parent.WicketKeeper.Position.Copy();
                }
                else if (tryRunout)
                {
                    end = runoutEnd.Copy();
                }
                else
                {
                    end = Ball.Instance.Position.Sub(parent.Stumps[0].Position).Length() < Ball.Instance.Position.Sub(parent.Stumps[1].Position).Length() ? parent.Stumps[0].Position.Copy() : parent.Stumps[1].Position.Copy();
                }

                float range = end.Sub(start).Length();

                Vector3D here = Ball.Instance.Position.Copy();
                // Z is zeroed so height does not inflate the distance. Only the ball's ground
                // position is compared with the flat throw range.
                here.Z = 0;

                float distance = here.Sub(start).Length();
                
                overThrown = distance > range;
            }

            // A held ball, or a throw that has not yet passed its target, blocks the run. Only an
            // overthrow lets play continue.
            if (Ball.Instance.State == Ball.BallState.Held || (Ball.Instance.State == Ball.BallState.Thrown && !overThrown))
            {
                return false;
            }

            // The near-pitch check box widens from 100 to 132 when the second set of stumps shows
            // a broken animation.
            int checkPosition = 100;

            if (parent.Stumps[1].Animation.IndexOf("broken") != -1)
            {
                checkPosition = 132;
            }

            // A ball lying near the pitch and moving slower than 2 units is too easy to gather, so
            // no run is taken.
            if (BallCloseToPitch(checkPosition, checkPosition) && Ball.Instance.Velocity.Length() < 2)
            {
                return false;
            }

            // A fielder who is not diving and stands within 32 units of the ball is treated as
            // already fielding it.
            for (int i = 0; i < parent.Fielders; i++)
            {
                if (parent.Fielder[i].Animation.IndexOf("div") == -1 && parent.Fielder[i].ActualPosition.Sub(Ball.Instance.Position).Length()  < 32)
                {
                    return false;
                }
            }

            // The ball's offset from the hit point is scaled by the boundary radii, so distanceF1
            // is in boundary units. For example, a ball half the boundary width away along X gives
            // 0.5.
            float diffXF1 = (Ball.Instance.Position.X - HitAt.X) / Field.Instance.BoundaryRadiusW;
            float diffYF1 = (Ball.Instance.Position.Y - HitAt.Y) / Field.Instance.BoundaryRadiusH;
            float distanceF1 = (float)Math.Sqrt(diffXF1 * diffXF1 + diffYF1 * diffYF1);
            float angleF1 = (float)Math.Atan2(Ball.Instance.Position.Y - HitAt.Y, Ball.Instance.Position.X - HitAt.X);
            float maxDistanceF1 = float.MaxValue;
            float maxAngleF1 = float.MaxValue;
            int which = -1;
            // Only fielders inside an ellipse of 0.75 times the boundary sizes, centred on the
            // pitch centre, and not in a dive animation are considered. Those whose bearing from
            // HitAt is within 15 degrees (about 0.262 rad) of the ball's bearing are tracked. The
            // one nearest the pitch centre, in boundary units, becomes which, and maxAngleF1 keeps
            // the smallest angular difference from Diff.
            for (int i = 0; i < parent.Fielders; i++)
            {
                bool isInF1 = IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
                if (isInF1 && !parent.Fielder[i].Animation.StartsWith("div"))
                {
                    float angleTemp = (float)Math.Atan2(parent.Fielder[i].ActualPosition.Y - HitAt.Y, parent.Fielder[i].ActualPosition.X - HitAt.X);
                    float diff = Diff(angleF1, angleTemp);
                    if (diff < ((+15f) * (float)Math.PI / 180f))
                    {
                        float diffX = (parent.Fielder[i].Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                        float diffY = (parent.Fielder[i].Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                        float distance = (float)Math.Sqrt(diffX * diffX + diffY * diffY);
                        if (distance < maxDistanceF1)
                        {
                            maxDistanceF1 = distance;
                            which = i;
                        }
                    }

                    if (diff < maxAngleF1)
                    {
                        maxAngleF1 = diff;
                    }
                }
            }

            // The bowler and keeper also compete for the smallest angular difference, so a ball
            // heading toward either of them lowers maxAngleF1.
            float angleB = (float)Math.Atan2(parent.Bowler.ActualPosition.Y - HitAt.Y, parent.Bowler.Position.X - HitAt.X);
            if (Diff(angleF1, angleB) < maxAngleF1)
            {
                maxAngleF1 = Diff(angleF1, angleB);
            }
            if (Diff(angleF1, angleB) < 0)
            {
                float diffX = (parent.Bowler.Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                float diffY = (parent.Bowler.Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                float distance = (float)Math.Sqrt(diffX * diffX + diffY * diffY);
                if (distance < maxDistanceF1)
                {
                    maxDistanceF1 = distance;
                    which = 9;
                }
            }

            float angleWK = (float)Math.Atan2(parent.WicketKeeper.ActualPosition.Y - HitAt.Y, parent.WicketKeeper.Position.X - HitAt.X);
            if (Diff(angleF1, angleWK) < maxAngleF1)
            {
                maxAngleF1 = Diff(angleF1, angleWK);
            }
            if (Diff(angleF1, angleWK) < 0)
            {
                float diffX = (parent.WicketKeeper.Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
                float diffY = (parent.WicketKeeper.Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                float distance = (float)Math.Sqrt(diffX * diffX + diffY * diffY);
                if (distance < maxDistanceF1)
                {
                    maxDistanceF1 = distance;
                    which = 9;
                }
            }

            if ((distanceF1 > 0.125f && distanceF1 > maxDistanceF1 + 0.05f && maxDistanceF1 <= 0.7f && Ball.Instance.Velocity.Length() > 1f) || maxAngleF1 > ((+10f) * (float)Math.PI / 180f))
            {
                if (which != -1)
                {
                    parent.Fielder[which].Animation.StartsWith("dive");
                }
            }

            // timeF1 is the larger of the two batsmen's remaining distances divided by the slower
            // batsman's speed. Speed is PitchSpeed * 2 * (0.9 + 0.01 * Stamina). For example,
            // PitchSpeed 3 and Stamina 5 give 3 * 2 * 0.95 = 5.7.
            float[] ans = GetToRunDistance();
            float distance1 = ans[0];
            float distance2 = ans[1];
            float speedF1 = Math.Min(PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[0].Name).PitchSpeed * 2*((parent.Batsman[0].Stamina / 10f) * 0.1f + 0.9f), PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[1].Name).PitchSpeed * 2*((parent.Batsman[1].Stamina / 10f) * 0.1f + 0.9f));
            float timeF1 = Math.Max(distance1, distance2) / speedF1;

            // For a managed batting side, the running aggression setting (0 to 100) shortens the
            // estimated running time by up to 10 percent. Aggression 50 multiplies timeF1 by 0.95,
            // which makes a run look safer.
            if (TeamManager.Instance.IsManagedBatting())
            {
                parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.Batsman[facing1].Name;
                if (parent.InningStatistics[parent.InningNumber].RunningAggression > 0)
                {
                    timeF1 *=  1f - 0.1f*parent.InningStatistics[parent.InningNumber].RunningAggression / 100f;                    
                }
            }

            // Possession is re-checked before the simulations because only an at-rest, bowled or
            // hit ball can be simulated forward.
            if (Ball.Instance.State == Ball.BallState.Held || (Ball.Instance.State == Ball.BallState.Thrown && !overThrown))
            {
                return false;
            }
            else if (Ball.Instance.State == Ball.BallState.AtRest || Ball.Instance.State == Ball.BallState.Bowled || Ball.Instance.State == Ball.BallState.Hit)
            {
                // The bowler's estimate blocks the run only when nominated equals 10. The keeper's
                // estimate always applies. Each fielding time gets BUFFER * ManagedBuffer() added
                // as a margin before it is compared with timeF1.
                float t1 = FindTime(parent.Bowler.Position, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                if (t1 + BUFFER * ManagedBuffer() < timeF1 && nominated == 10)
                {
                    return false;
                }

                float t2 = FindTime(parent.WicketKeeper.Position, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                if (t2 + BUFFER * ManagedBuffer() < timeF1)
                {
                    return false;
                }

                // Moving, non-diving fielders inside the half-boundary ellipse are timed with
                // FindRingTime. Those outside it, who have a target, are timed with FindChaseTime.
                // Any one who beats the batsmen stops the run.
                for (int i = 0; i < parent.Fielders; i++)
                {
                    bool isIn = IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
                    if (!parent.Fielder[i].Animation.StartsWith("div") && parent.Fielder[i].Moving)
                    {
                        if (isIn)
                        {
                            float r = FindRingTime(parent.Fielder[i].Position, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                            if (r + BUFFER * ManagedBuffer() < timeF1)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (parent.Fielder[i].Moving && parent.Fielder[i].Target != null)
                            {
                                float c = FindChaseTime(parent.Fielder[i].Position, parent.Fielder[i].Target, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                                if (c + BUFFER * ManagedBuffer() < timeF1)
                                {
                                    return false;
                                }
                            }

                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Wills the run back.
        /// </summary>
        /// <param name="ms">The ms.</param>
        /// <returns>The answer.</returns>
        private bool WillRunBack(float ms)
        {
            int checkPosition = 100;

            if (parent.Stumps[1].Animation.IndexOf("broken") != -1)
            {
                checkPosition = 132;
            }

            // With no runs yet, a slow ball near the pitch sends the batsmen back only when the
            // farther of them has covered at least 60 percent of (PITCH_LENGTH - 52).
            if (runs == 0 && BallCloseToPitch(checkPosition, checkPosition) && Ball.Instance.Velocity.Length() < 2)
            {
                float[] ans = GetRunningDistance();
                float distance1 = ans[0];
                float distance2 = ans[1];

                if (Math.Max(distance1, distance2) < (PitchDescription.PITCH_LENGTH - 52) * 0.6f)
                {
                    return false;
                }

                return true;
            }

            bool overThrown = false;

            // The same overthrow test as in TakeRun: the ball's flat position beyond the throw's
            // intended range means the throw has missed its target.
            if (Ball.Instance.State == Ball.BallState.Thrown)
            {
                Vector3D start = thrownFrom;
                Vector3D end = null;
                if (thrownToBowler)
                {
                    end = parent.Bowler.Position.Copy();
                }
                else if (thrownToKeeper)
                {
                    end = parent.WicketKeeper.Position.Copy();
                }
                else if (tryRunout)
                {
                    end = runoutEnd.Copy();
                }
                else
                {
                    end = Ball.Instance.Position.Sub(parent.Stumps[0].Position).Length() < Ball.Instance.Position.Sub(parent.Stumps[1].Position).Length() ? parent.Stumps[0].Position.Copy() : parent.Stumps[1].Position.Copy();
                }

                float range = end.Sub(start).Length();

                Vector3D here = Ball.Instance.Position.Copy();
                here.Z = 0;

                float distance = here.Sub(start).Length();

                overThrown = distance > range;
            }
            
            float[] ans2 = GetRunningDistance();
            float distance1z = ans2[0];
            float distance2z = ans2[1];

            // If even the farther batsman is under 60 percent of the run, they keep going,
            // whatever the fielding.
            if (Math.Max(distance1z, distance2z) < (PitchDescription.PITCH_LENGTH - 52) * 0.6f)
            {
                return false;
            }

            // If both batsmen are past halfway, a held ball or a throw still on target sends them
            // back. If either is short of halfway, a held or on-target ball does not turn them
            // around.
            if (Math.Min(distance1z, distance2z) > (PitchDescription.PITCH_LENGTH - 52) * 0.5f)
            {
                if ((Ball.Instance.State == Ball.BallState.Thrown && !overThrown) || Ball.Instance.State == Ball.BallState.Held)
                {
                    BallCloseToPitch(200, 200);
                    return true;
                }
            }
            else
            {
                if ((Ball.Instance.State == Ball.BallState.Thrown && !overThrown) || Ball.Instance.State == Ball.BallState.Held)
                {
                    return false;
                }
            }

            // Here the ball's distance is measured from the pitch centre, not from HitAt as in
            // TakeRun, and it is scaled by the boundary radii.
            float diffXF1 = (Ball.Instance.Position.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
            float diffYF1 = (Ball.Instance.Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
            float distanceF1 = (float)Math.Sqrt(diffXF1 * diffXF1 + diffYF1 * diffYF1);
            float speedF1 = Math.Min(PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[0].Name).PitchSpeed * 2 * ((parent.Batsman[0].Stamina / 10f) * 0.1f + 0.9f), PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[1].Name).PitchSpeed * 2 * ((parent.Batsman[1].Stamina / 10f) * 0.1f + 0.9f));
            float timeF1 = Math.Max(distance1z, distance2z) / speedF1;

            if (TeamManager.Instance.IsManagedBatting())
            {
                parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.Batsman[facing1].Name;
                if (parent.InningStatistics[parent.InningNumber].RunningAggression > 0)
                {
                    timeF1 *= 1f - 0.1f*parent.InningStatistics[parent.InningNumber].RunningAggression / 100f;                    
                }
            }

            float angleF1 = (float)Math.Atan2(Ball.Instance.Position.Y - HitAt.Y, Ball.Instance.Position.X - HitAt.X);
            float maxDistanceF1 = float.MaxValue;
            float maxAngleF1 = float.MaxValue;
            int which = -1;
            // This mirrors the fielder scan in TakeRun but with a 30-degree bearing window for
            // choosing which. maxAngleF1 still records the smallest angular difference among the
            // eligible fielders.
            for (int i = 0; i < parent.Fielders; i++)
            {
                bool isInF1 = IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
                if (isInF1 && !parent.Fielder[i].Animation.StartsWith("div"))
                {
                    float angleTemp = (float)Math.Atan2(parent.Fielder[i].ActualPosition.Y - HitAt.Y, parent.Fielder[i].ActualPosition.X - HitAt.X);
                    float diff = Diff(angleF1, angleTemp);                    
                    if (diff < ((30f) * (float)Math.PI / 180f))
                    {
                        float diffX = (parent.Fielder[i].Position.X  - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2))/ Field.Instance.BoundaryRadiusW;
                        float diffY = (parent.Fielder[i].Position.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
                        float distance = (float)Math.Sqrt(diffX * diffX + diffY * diffY); 
                        if (distance < maxDistanceF1)
                        {
                            maxDistanceF1 = distance;
                            which = i;
                        }
                    }

                    if (diff < maxAngleF1)
                    {
                        maxAngleF1 = diff;
                    }                    
                }
            }

            float angle = (float)Math.Atan2(parent.Bowler.ActualPosition.Y - HitAt.Y, parent.Bowler.Position.X - HitAt.X);
            if (Diff(angleF1, angle) < maxAngleF1)
            {
                maxAngleF1 = Diff(angleF1, angle);
            }
            
            angle = (float)Math.Atan2(parent.WicketKeeper.ActualPosition.Y - HitAt.Y, parent.WicketKeeper.Position.X - HitAt.X);
            if (Diff(angleF1, angle) < maxAngleF1)
            {
                maxAngleF1 = Diff(angleF1, angle);
            }

            // When no fielder, bowler or keeper lies within 15 degrees (about 0.262 rad) of the
            // ball's line from HitAt, nobody threatens the run and the batsmen continue.
            if (maxAngleF1 > ((15f) * (float)Math.PI / 180f))
            {
                return false;
            }

            // When the ball has passed the nearest in-line fielder by more than 0.05 boundary
            // units, and that fielder is within 0.7, the batsmen go back only if that fielder is
            // diving.
            if ((distanceF1 > maxDistanceF1 + 0.05f && maxDistanceF1 <= 0.7f) || maxAngleF1 > ((+15f) * (float)Math.PI / 180f))
            {
                if (which == -1 || !parent.Fielder[which].Animation.StartsWith("dive"))
                {
                    return false;
                }
            }

            // The fielding threats below only send the batsmen back when both have run more than
            // 60 percent of (PITCH_LENGTH - 52). Otherwise the method falls through to false.
            if (Math.Min(distance1z, distance2z) > (PitchDescription.PITCH_LENGTH - 52) * 0.6f)
            {
                for (int i = 0; i < parent.Fielders; i++)
                {
                    if (parent.Fielder[i].ActualPosition.Sub(Ball.Instance.Position).Length() < 32 && !parent.Fielder[i].Animation.StartsWith("div"))
                    {
                        return true;
                    }
                }                

                if (Ball.Instance.State == Ball.BallState.Held || (Ball.Instance.State == Ball.BallState.Thrown && !overThrown))
                {
                    // For a held or on-target thrown ball, arrival time is the remaining distance
                    // to the ball's target divided by its current speed. For example, 90 units at
                    // speed 3 gives 30. It is then compared with the running time plus the buffer
                    // term.
                    float ball = Ball.Instance.Target.Sub(Ball.Instance.Position).Length() / Ball.Instance.Velocity.Length();
                    if (ball + BUFFER/ManagedBuffer() < timeF1)
                    {
                        return true;
                    }
                }
                else if (Ball.Instance.State == Ball.BallState.Bowled || Ball.Instance.State == Ball.BallState.Hit || Ball.Instance.State == Ball.BallState.AtRest)
                {
                    // Unlike the other checks in this block, the bowler's time is compared with
                    // timeF1 without any buffer.
                    float t1 = FindTime(parent.Bowler.Position, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                    if (t1 < timeF1)
                    {
                        return true;
                    }

                    float t2 = FindTime(parent.WicketKeeper.Position, PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                    if (t2 + BUFFER/ManagedBuffer() < timeF1)
                    {
                        return true;
                    }

                    // Same split as in TakeRun: ring fielders are timed with FindRingTime, deeper
                    // moving fielders with a target are timed with FindChaseTime. Any of them
                    // beating timeF1 sends the batsmen back.
                    for (int i = 0; i < parent.Fielders; i++)
                    {
                        bool isIn = IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, parent.PitchDescription.BoundarySizeW * 0.5f, parent.PitchDescription.BoundarySizeH * 0.5f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
                        if (!parent.Fielder[i].Animation.StartsWith("dive") && parent.Fielder[i].Moving)
                        {
                            if (isIn)
                            {
                                float r = FindRingTime(parent.Fielder[i].Position, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                                if (r + BUFFER/ManagedBuffer() < timeF1)
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                if (parent.Fielder[i].Moving && parent.Fielder[i].Target != null)
                                {
                                    float c = FindChaseTime(parent.Fielder[i].Position, parent.Fielder[i].Target, PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].FieldSpeed * (1f + GetSpeed), ms, (int)timeF1);
                                    if (c + BUFFER / ManagedBuffer() < timeF1)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Find out how long it will normally take to "be alerted" to the state of the ball (from nomination)
        /// </summary>
        /// <returns>The answer</returns>
        private float FindResponseTime()
        {
            float limit = 0;

            if (hitVec != null)
            {
                limit += Math.Max(0, 4.5f - hitVec.Length()) * 2.5f;                
            }

            limit *= TeamManager.Instance.IsCPUBatting() ? 20 : 5;

            // Once the timer has passed the limit, the delay is spent and 0 is returned rather
            // than a negative value.
            if (timer >= limit)
            {
                return 0;
            }

            return (limit - timer) / 1f;
        }

        /// <summary>
        /// Finds the time.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="v1">The v1.</param>
        /// <param name="ms">The ms.</param>
        /// <param name="max">The max.</param>
        /// <param name="includeThrowTime">if set to <c>true</c> [include throw time].</param>
        /// <param name="minDist">The min dist.</param>
        /// <returns>The answer.</returns>
        private int FindTime(Vector3D p, float v1, float ms, int max, bool includeThrowTime = true, float minDist = 32)
        {
            // The step length is fixed at 1.5, so max counts 1.5-unit steps and the throw divisor
            // below becomes 4.5.
            ms = 1.5f;

            Ball b = Ball.Instance.Copy();
            Vector3D fp = p.Copy();

            int timer2 = -1;

            float test = DistanceFromPitch(p);
            float test2 = DistanceFromPitch(b.Position);

            for (int i = 0; i <= max; i++)
            {
                timer2 = i;

                Vector3D toball = b.Position.Sub(fp).Normalize().Multiply(v1);
                fp = fp.Add(toball.Multiply(ms));
                b.Update(parent.QuickSim, ms, 0, PlayerDescription.HandType.Left, null, false, false, parent.Cloud != null ? parent.Cloud.CloudCover : 0, GameInstance.GameMode.None);

                float distance = b.Position.Sub(fp).Length();
                // Besides the minDist radius, the ball also counts as reached when it lies in a
                // 16-by-32 box whose lower corner is the fielder's point.
                bool between = b.Position.X >= fp.X && b.Position.X <= fp.X + 16 && b.Position.Y >= fp.Y && b.Position.Y <= fp.Y + 32;

                // If the simulated ball leaves an ellipse of 0.99 times the boundary sizes, 1000
                // is returned as a very long time, so callers treat this fielder as unable to stop
                // it.
                if (!IsPointInsideEllipse(b.Position.X, b.Position.Y, parent.PitchDescription.BoundarySizeW * 0.99f, parent.PitchDescription.BoundarySizeH * 0.99f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
                {
                    return 1000;
                }

                if (distance < minDist || between)
                {
                    break;
                }
            }

            // The reaction delay is rounded up and added after the interception loop, so it does
            // not change where the fielder meets the ball.
            timer2 += (int)(Math.Ceiling(FindResponseTime()));

            if (includeThrowTime)
            {
                // Throw time assumes the ball covers 3 * ms = 4.5 units per step to the nearer of
                // bowler and keeper. For example, 90 units gives 20 steps. The integer cast
                // truncates the value.
                int timerD = (int)(fp.Sub(parent.Bowler.Position).Length() / (3 * ms));
                int timerD2 = (int)(fp.Sub(parent.WicketKeeper.Position).Length() / (3 * ms));
                return timer2 + Math.Min(timerD, timerD2);
            }
            else
            {
                return timer2;
            }
        }

        /// <summary>
        /// Finds the ring time.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="v1">The v1.</param>
        /// <param name="ms">The ms.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        private int FindRingTime(Vector3D p, float v1, float ms, int max)
        {
            ms = 1.5f;

            Ball b = Ball.Instance.Copy();
            Vector3D fp = p.Copy();

            int timer = -1;

            float test = DistanceFromPitch(p);
            float test2 = DistanceFromPitch(b.Position);

            // The timer stays at the last step index if the ball is never reached, so a miss costs
            // max plus the reaction and throw delays.
            for (int i = 0; i <= max; i++)
            {
                timer = i;

                Vector3D toball = b.Position.Sub(fp).Normalize().Multiply(v1);
                fp = fp.Add(toball.Multiply(ms));
                b.Update(parent.QuickSim, ms, 0, PlayerDescription.HandType.Left, null, false, false, parent.Cloud != null ? parent.Cloud.CloudCover : 0, GameInstance.GameMode.None);

                float distance = b.Position.Sub(fp).Length();
                bool between = b.Position.X >= fp.X && b.Position.X <= fp.X + 16 && b.Position.Y >= fp.Y && b.Position.Y <= fp.Y + 32;

                if (!IsPointInsideEllipse(b.Position.X, b.Position.Y, parent.PitchDescription.BoundarySizeW * 0.55f, parent.PitchDescription.BoundarySizeH * 0.55f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
                {
                    return 1000;
                }

                if (distance < 16 || between)
                {
                    break;
                }
            }

            int timerD = (int)(fp.Sub(parent.Bowler.Position).Length() / (3 * ms));
            int timerD2 = (int)(fp.Sub(parent.WicketKeeper.Position).Length() / (3 * ms));

            timer += (int)(Math.Ceiling(FindResponseTime()));

            return timer + Math.Min(timerD, timerD2);
        }

        /// <summary>
        /// Finds the chase time.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="t">The t.</param>
        /// <param name="v1">The v1.</param>
        /// <param name="ms">The ms.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        private int FindChaseTime(Vector3D p, Vector3D t, float v1, float ms, int max)
        {
            ms = 1.5f;

            Ball b = Ball.Instance.Copy();
            Vector3D fp = p.Copy();

            int timer = -1;

            for (int i = 0; i <= max; i++)
            {
                timer = i;

                float before = DistanceFromPitch(t) - DistanceFromPitch(b.Position);
                b.Update(parent.QuickSim, ms, 0, PlayerDescription.HandType.Left, null, false, false, parent.Cloud != null ? parent.Cloud.CloudCover : 0, GameInstance.GameMode.None);
                float after = DistanceFromPitch(t) - DistanceFromPitch(b.Position);

                if (!IsPointInsideEllipse(b.Position.X, b.Position.Y, parent.PitchDescription.BoundarySizeW * 0.99f, parent.PitchDescription.BoundarySizeH * 0.99f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
                {
                    return 1000;
                }

                // A change in the sign of before and after means the ball has crossed the circle
                // through t, centred on the pitch. A zero difference gives sign 0 and also counts
                // as a change.
                if (Math.Sign(before) != Math.Sign(after))
                {
                    break;
                }
            }

            int timer2 = -1;

            // The fielder's walk is simulated only when the ball crossed t's circle before max.
            // Otherwise timer2 stays -1 and the ball time alone decides.
            if (timer < max)
            {
                Vector3D toball = t.Sub(p).Normalize().Multiply(ms);

                for (int i = 0; i <= max; i++)
                {
                    timer2 = i;

                    float before = DistanceFromPitch(t) - DistanceFromPitch(fp);
                    fp = fp.Add(toball);
                    float after = DistanceFromPitch(t) - DistanceFromPitch(fp);

                    if (Math.Sign(before) != Math.Sign(after))
                    {
                        break;
                    }
                }
            }

            int timerD = (int)(t.Sub(parent.Bowler.Position).Length() / (3 * ms));
            int timerD2 = (int)(t.Sub(parent.WicketKeeper.Position).Length() / (3 * ms));

            // The reaction delay is added to the ball's time only, before the larger of the two
            // times is taken.
            timer += (int)(Math.Ceiling(FindResponseTime()));

            return Math.Max(timer, timer2) + Math.Min(timerD, timerD2);
        }

        /// <summary>
        /// Distances the from pitch.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns>The answer.</returns>
        private float DistanceFromPitch(Vector3D p)
        {
            float x1 = p.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2);
            float x2 = p.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
            return x1 * x1 + x2 * x2;
        }

        /// <summary>
        /// Normalized distances from pitch.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns></returns>
        private float NormalizedDistanceFromPitch(Vector3D p)
        {
            float x1 = (p.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2)) / Field.Instance.BoundaryRadiusW;
            float x2 = (p.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2)) / Field.Instance.BoundaryRadiusH;
            return (float)Math.Sqrt(x1 * x1 + x2 * x2); ;
        }

        /// <summary>
        /// Determines whether the specified target is chasing.
        /// </summary>
        /// <param name="p">The target.</param>
        /// <param name="o">The actual position.</param>
        /// <returns>The answer.</returns>
        private bool IsChasing(Vector3D p, Vector3D o)
        {
            float px = p.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2);
            float py = p.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
            float ox = o.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2);
            float oy = o.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
            return (px*px + py*py) < (ox*ox + oy*oy);
        }

        #endregion
    }
}
