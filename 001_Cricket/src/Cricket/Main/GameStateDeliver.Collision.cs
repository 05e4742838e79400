/*
 * Resolves one frame of contact between the moving ball and the fielding side. It checks every
 * fielder first, then the wicket keeper, then the bowler, and decides whether each contact is a
 * catch, a clean stop, a fumble or a deflection. For each player the ball's path from
 * PreviousPosition to Position is split into ten points, and each point is tested against a box
 * around the player, so a fast ball cannot jump over a box between frames. The result is a
 * BallCollision whose Index is a fielder index, 9 for the keeper or 10 for the bowler, or null.
 * Many GameStateDeliver fields change as side effects (dazed, dazeTime, touched, toCheck, dropped,
 * nominated, pickedUp, heldBy, sch). A player who fumbles is added to dazed, so later calls of
 * this method skip them.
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
        /// Returns the collision recorded last across the three phases. Each new contact replaces
        /// newResult, and a fumble either restores the earlier contact from prev or clears it. A
        /// fielder who holds the ball outright (state Held, heldBy set) or fumbles makes the method
        /// return null at once. In that case the keeper and bowler phases and the closing
        /// bookkeeping (Recording, touched, glove sound, fieldedBy) are skipped. When ignoreZ is
        /// true the height limits are ignored, so any point inside a player's box counts however
        /// high the ball is.
        /// </summary>
        public BallCollision FindBallFielderCollision(float ms,
            bool ignoreZ)
        {
            // Kept across players and sub-steps, so a contact with a later player overwrites an
            // earlier one. The fumble paths can bring the earlier one back through prev.
            BallCollision newResult = null;
            // Start and end of this frame's ball movement. The sub-step points are interpolated
            // between them, and each phase reloads them before its own sweep.
            Vector3D prevPos = Ball.Instance.PreviousPosition.Copy();
            Vector3D newPos = Ball.Instance.Position.Copy();
            // Shared by all three phases; each phase resets them before sweeping.
            float steps = 0;
            Vector3D stepVec = null;
            Vector3D pointStep = null;

            // Fielder phase. Fielder indices run from 0 to parent.Fielders - 1 and go straight
            // into BallCollision.Index.
            for (int i = 0; i < parent.Fielders; i++)
            {
                // The dazed set is keyed by player name. A dazed fielder gets no contact test at
                // all in this call.
                if (!this.dazed.Contains(parent.Fielder[i].Name))
                {
                // Quick filter: only fielders within 64 units of the ball's current position are
                // swept. The distance is measured from the end of the frame's path, not from the
                // whole path.
                if (Ball.Instance.Position.Sub(
                    parent.Fielder[i].Position).Length() < 64)
                {
                // Example: prevPos (100,200,10) and newPos (110,180,10) give stepVec (1,-2,0). The
                // tested points are (100,200), (101,198) up to (109,182). newPos itself is never
                // tested, because pointStep starts at prevPos and advances only after each test.
                steps = 10.0f;
                stepVec = newPos.Sub(prevPos).Multiply(1.0f / steps);
                pointStep = prevPos.Copy();
                // dropped is set when this fielder fumbles. It stops further contact handling for
                // the rest of this fielder's sweep.
                dropped = false;
                // hitballman means this fielder has already settled the ball (held, deflected or
                // fumbled), which ends the sub-step loop on the next pass.
                bool hitballman = false;
                bool hitballman2 = false;

                for (int j = 0; j < steps; j++)
                {
                    // Stops stepping once the fielder is done with the ball. It also stops the
                    // fielder who threw a ball in the Thrown state from colliding with their own
                    // throw.
                    if (hitballman || dropped || (i == this.thrownBy && Ball.Instance.State == Ball.BallState.Thrown))
                    {
                        break;
                    }
                    bool test = false;
                    // flg is true when the fielder's animation name starts with "dive", ignoring
                    // case. It selects the sprite-based box and the harder catch penalty used
                    // below.
                    bool flg = parent.Fielder[i].Animation.ToLower().StartsWith("dive");

                    // A diving fielder never touches a thrown ball; stepping for that fielder ends
                    // here.
                    if (flg && Ball.Instance.State == Ball.BallState.Thrown)
                    {
                        hitballman2 = true;
                        break;
                    }

                    if (flg)
                    {
                        // A diving fielder's box comes from the sprite frame bounds at the
                        // fielder's angle. X and Y are one corner, and Z and W are used as the
                        // width and height to find the opposite corner.
                        Vector3D bounds =
                           Resources.Sprites.SpriteFrame.GetBounds(
                            parent.Fielder[i].Position.X,
                            parent.Fielder[i].Position.Y,
                            16.0f,
                            PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Height,
                            parent.Fielder[i].Angle);
                        int bx0 = (int)bounds.X;
                        int by0 = (int)bounds.Y;
                        float bZ = bounds.Z;
                        float bW = bounds.W;
                        int bx1 = bx0 + (int)bounds.Z;
                        int by1 = by0 + (int)bounds.W;
                        Vector3D vel = parent.Fielder[i].Velocity.Copy();

                        // Each axis is widened by 8 units on the side the fielder is moving
                        // toward. For example, velocity (-3, 2) moves bx0 8 units lower and by1 8
                        // units higher, and leaves bx1 and by0 unchanged. A zero velocity
                        // component widens nothing on that axis.
                        if (vel.X < 0)
                            bx0 += Math.Sign(vel.X) * 8;
                        if (vel.X > 0)
                            bx1 += Math.Sign(vel.X) * 8;
                        if (vel.Y < 0)
                            by0 += Math.Sign(vel.Y) * 8;
                        if (vel.Y > 0)
                            by1 += Math.Sign(vel.Y) * 8;


                        // The test is inclusive, so a point lying exactly on an edge counts as
                        // inside.
                        test = !(pointStep.X < bx0
                            || pointStep.X > bx1
                            || pointStep.Y < by0
                            || pointStep.Y > by1);
                    }
                    else
                    {
                      // A fielder who is not diving uses a fixed box 20 wide and 36 long, starting
                      // at their Position.
                      test = !(pointStep.X < parent.Fielder[i].Position.X
                        || pointStep.X > parent.Fielder[i].Position.X + 20
                        || pointStep.Y < parent.Fielder[i].Position.Y
                        || pointStep.Y > parent.Fielder[i].Position.Y + 36);
                   }

                    // Any point inside the box calls ClearPre, even when the height check below
                    // rejects the contact.
                    if (test)
                        Ball.Instance.ClearPre();

                    if (!dropped)
                    {

                        if (test)
                        {
                            // The ball must be lower than the fielder's Z plus 56, unless ignoreZ
                            // is set.
                            if ((ignoreZ ||
                                pointStep.Z < parent.Fielder[i].Position.Z + 56))
                            {
                                // pickedUp keeps the ball position from the first contact. Later
                                // contacts leave it as it is, until a deflection or fumble sets it
                                // back to null.
                                if (this.pickedUp == null)
                                    this.pickedUp = Ball.Instance.Position.Copy();

                                // Snapshot of the contact from an earlier player, so a fumble can
                                // return to it instead of losing it.
                                BallCollision prev = null;

                                if (newResult != null)
                                    prev = newResult.Copy();

                                newResult = new BallCollision();
                                newResult.Point = pointStep;
                                newResult.Index = i;
                                // A clean catch needs all of these: the ball was hit and is still
                                // in the Hit state, it has not bounced and was not thrown, and the
                                // contact point is above Z 1. test is always true at this point.
                                newResult.Caught = ((test && hit
                                    && Ball.Instance.State == Ball.BallState.Hit
                                    && !Ball.Instance.Bounced
                                    && !Ball.Instance.Thrown && pointStep.Z > 1));

                                // A diving fielder who meets a bounced ball is also marked Caught.
                                // The dive then goes through the same take-or-drop rolls below,
                                // and if no roll ends it, the result is returned with Caught set.
                                if (!hitballman && !newResult.Caught)
                                {
                                    if (parent.Fielder[i].Animation.ToLower().StartsWith("dive") &&
                                        Ball.Instance.Bounced)
                                    {
                                        newResult.Caught = true;
                                    }
                                }

                                if (newResult.Caught)
                                {
                                    // ex and ey are the fielder's offset from the pitch centre
                                    // divided by the boundary radii. Their length, edge, is 0 at
                                    // the centre and 1 on the boundary ellipse. Example: a fielder
                                    // halfway to the boundary along X and level with the centre in
                                    // Y gives edge 0.5.
                                    float ex = (float)(parent.Fielder[i].Position.X -
                                        (Pitch.Instance.Position.X +
                                        PitchDescription.PITCH_WIDTH / 2)) /
                                        Field.Instance.BoundaryRadiusW;
                                    float ey = (float)(parent.Fielder[i].Position.Y -
                                        (Pitch.Instance.Position.Y +
                                        PitchDescription.PITCH_LENGTH / 2)) /
                                        Field.Instance.BoundaryRadiusH;
                                    float edge = (float)Math.Sqrt(ex * ex + ey * ey);
                                    // ED has the same value as edge. ED feeds the speed penalty
                                    // and the close-in tests, while edge feeds the scale factor
                                    // and the deflection strength.
                                    float ED = (float)Math.Sqrt(ex * ex + ey * ey);
                                    // The catch quality falls with ball speed (twice as steeply
                                    // when diving) and with balls lower than Z 5. Example:
                                    // Accuracy 80, standing, ED 0.5, speed 4, Z 3 gives (80 - 2.5
                                    // - 2.5) / 100 = 0.75. The next line then subtracts 4/15,
                                    // leaving about 0.48.
                                    float randomValue = (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Accuracy - ((flg ? 2.5f : 1.25f) * ED * Ball.Instance.Velocity.Length())
                                        - 1.25f * Math.Max(0, 5 - Ball.Instance.Position.Z)) / 100.0f;

                                    // A flat speed penalty applies whatever the fielder's
                                    // distance: a speed of 15 alone costs a full 1.0.
                                    randomValue -= Ball.Instance.Velocity.Length() / 15;

                                    // Fielders whose position name contains "slip"
                                    // (case-sensitive) keep the full value. All others are scaled
                                    // between 0.5 at the centre and 1.0 at the boundary.
                                    // Continuing the example, 0.48 × 0.75 gives about 0.36.
                                    if (parent.Fielder[i].FieldPosition.IndexOf("slip") == -1)
                                        randomValue *= (0.50f + 0.50f * edge);

                                    // A ball on the ground is harder to take when it is fast and
                                    // near the centre. Example: ED 0.2 and speed 4 subtract 0.8 ×
                                    // 1 × 0.5 = 0.4.
                                    if (!Ball.Instance.InAir)
                                    {
                                        randomValue -= (1.0f - ED) * (Ball.Instance.Velocity.Length() / 4) * 0.50f;
                                    }

                                    // A rising ball near the pitch (ED below 0.25, upward Z speed
                                    // above 0.1) loses another sixteenth of its speed from the
                                    // value.
                                    if (ED < 0.25 && Ball.Instance.InAir && Ball.Instance.Velocity.Z > 0.1f)
                                    {
                                        randomValue -= (Ball.Instance.Velocity.Length() / 4) * 0.25f;
                                    }

                                    // Close in, a very poor value (below 0.10) means a fumble with
                                    // no random roll. The fielder is dazed, touched is cleared and
                                    // null is returned at once, so the keeper and bowler are never
                                    // checked this call.
                                    if (randomValue < 0.10f && ED < 0.25f && !thrown)
                                    {
                                        this.dazed.Add(parent.Fielder[i].Name);

                                        // dazeTime keeps only the first time the player was dazed,
                                        // taken from SDL_GetTicks (milliseconds since SDL
                                        // started).
                                        if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                            dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());


                                        newResult = null;
                                        touched = false;
                                        toCheck = true;
                                        hitballman = true;
                                        dropped = true;

                                        // Only a fielder who is not diving is switched to a fumble
                                        // state: FumbleLow below Z 15, FumbleHigh above.
                                        if (parent.Fielder[i].Animation.IndexOf("dive") == -1)
                                        {
                                            if (Ball.Instance.Position.Z < 15f)
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleLow;
                                            }
                                            else
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleHigh;
                                            }
                                        }

                                        // dropIdx records which fielder fumbled.
                                        dropIdx = i;

                                        return newResult;
                                    }

                                    // A diving fielder can hold the ball outright, with a chance
                                    // of half the catch value. Example: a value of 0.4 gives 20%.
                                    // The ball becomes Held, heldBy stores the fielder index plus
                                    // 2, and null is returned.
                                    if (parent.Fielder[i].Animation.ToLower().StartsWith("dive") &&
                                        !dazed.Contains(parent.Fielder[i].Name))
                                    {
                                        if (r.NextDouble() < randomValue * 0.5f)
                                        {
                                            Ball.Instance.State = Ball.BallState.Held;
                                            heldBy = 2 + i;

                                            newResult = null;
                                            touched = true;
                                            toCheck = true;
                                            hitballman = true;

                                            return newResult;
                                        }

                                        // A dive far from the pitch can knock the ball away. The
                                        // ellipse's radius factor is 0.75 - 0.25 × (speed/10 +
                                        // random × speed/5). For example, speed 5 with a random
                                        // draw of 0.5 gives 0.5. Faster balls shrink the ellipse,
                                        // so more dives fall outside it. Each radius takes its own
                                        // random draw, and a second roll under speed/5 is also
                                        // needed (always true from speed 5 up).
                                        if (!IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y,
                                            this.parent.PitchDescription.BoundarySizeW * (0.75f - 0.25f * (((Ball.Instance.Velocity.Length() / 10)) + (float)r.NextDouble() * (Ball.Instance.Velocity.Length() / 5))),
                                            this.parent.PitchDescription.BoundarySizeH * (0.75f - 0.25f * (((Ball.Instance.Velocity.Length() / 10)) + (float)r.NextDouble() * (Ball.Instance.Velocity.Length() / 5))),
                                            Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2,
                                            Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2) &&
                                            r.NextDouble() < Ball.Instance.Velocity.Length() / 5)
                                        {
                                            toCheck = true;

                                            if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                                dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                            this.nominated = -1;
                                            this.boundaryNominated = -1;

                                            // The incoming speed is kept so the deflected ball can
                                            // be given half of it.
                                            float pow = Ball.Instance.Velocity.Length();

                                            Vector3D ball = pp.Sub(Ball.Instance.Position);

                                            // The new direction mixes 75% of the fielder's running
                                            // direction with 25% of the direction from the ball
                                            // toward pp, then is normalised. Example: an incoming
                                            // speed of 6 leaves at 3.
                                            Ball.Instance.Velocity =
                                            parent.Fielder[i].Velocity.Normalize().Multiply(0.75f).Add(ball.Normalize().Multiply(0.25f)).Normalize().Multiply(pow / 2.0f);

                                            // The deflection does not return. Because hitballman
                                            // is now set, the drop check below is skipped and
                                            // control reaches the break after the Z adjustment.
                                            newResult = null;
                                            touched = true;
                                            toCheck = true;
                                            hitballman = true;
                                            pickedUp = null;
                                            Ball.Instance.Recording = false;
                                        }
                                    }

                                    // Ordinary drop roll: the ball is dropped when the draw
                                    // exceeds the catch value, but only when that value is below
                                    // 0.5, so 0.5 or better never drops here. Example: a value of
                                    // 0.36 drops 64% of the time. Thrown balls are exempt.
                                    if (!hitballman && r.NextDouble() > randomValue && randomValue < 0.5f &&
                                        !thrown)
                                    {
                                        if (GameInstance.VERBOSE)
                                            GameInstance.NOPLn("DROPPED");

                                        toCheck = true;

                                        this.dazed.Add(parent.Fielder[i].Name);

                                        if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                            dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                        newResult = null;
                                        touched = true;
                                        hitballman = true;

                                        // appealTime is reset unless the pad was hit, and only
                                        // when a human is bowling or the bowling is managed.
                                        if (!this.hitPad)
                                        {
                                            if (!TeamManager.Instance.IsCPUBowling() ||
                                                TeamManager.Instance.IsManagedBowling())
                                                this.appealTime = 0;
                                        }

                                        dropped = true;
                                        dropIdx = i;
                                        this.wasCaught = false;
                                        this.nominated = -1;
                                        this.boundaryNominated = -1;
                                        pickedUp = null;

                                        // All players are stopped and then set back in place after
                                        // the fumble.
                                        StopAll();
                                        ResetInPlace();

                                        if (parent.Fielder[i].Animation.IndexOf("dive") == -1)
                                        {
                                            if (Ball.Instance.Position.Z < 15f)
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleLow;
                                            }
                                            else
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleHigh;
                                            }
                                        }

                                        parent.Fielder[i].Velocity.Length();
                                        // A fielder not in the slips, not diving and away from the
                                        // centre (edge above 0.25) first pushes the ball a quarter
                                        // of its speed toward pp. The ball is then scaled by 0.25
                                        // × edge. Example: edge 0.8 keeps 20% of the combined
                                        // velocity.
                                        if (this.parent.Fielder[i].FieldPosition.ToLower().IndexOf("slip") ==
                                            -1 &&
                                            edge > 0.25f &&
                                            !parent.Fielder[i].Animation.ToLower().StartsWith("dive"))
                                        {
                                            Vector3D up = pp.Sub(Ball.Instance.Position);
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Add(up.Normalize().Multiply(Ball.Instance.Velocity.Length() * 0.25f));
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.25f - 0.25f * (1.0f - edge));
                                        }

                                        // There is a further chance, speed/5, that the ball runs
                                        // loose from the fumble.
                                        if (r.NextDouble() < Ball.Instance.Velocity.Length() / 5)
                                        {
                                            if (parent.Fielder[i].Animation.ToLower().StartsWith("dive"))
                                            {
                                                // A diving fumble rebounds a quarter of the time. A
                                                // third of the velocity is reversed, then a term is
                                                // added along the average of the fielder's and the
                                                // ball's directions, scaled by 1 + power/4. The
                                                // result is capped at half the incoming speed.
                                                if (r.NextDouble() < 0.25)
                                                {
                                                    Vector3D ov = Ball.Instance.Velocity.Copy();
                                                    float power = Ball.Instance.Velocity.Length();
                                                    Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(-0.33f);
                                                    Ball.Instance.Velocity = Ball.Instance.Velocity.Add(parent.Fielder[i].Velocity.Normalize().Add(ov.Normalize()).Multiply(0.5f).Multiply(1 + power / 4));

                                                    if (Ball.Instance.Velocity.Length() > power * 0.5f)
                                                        Ball.Instance.Velocity = Ball.Instance.Velocity.Normalize().Multiply(power * 0.5f);

                                                    pickedUp = null;
                                                    Ball.Instance.Recording = false;
                                                }
                                                else
                                                {
                                                    // Otherwise the ball carries on along the fielder's
                                                    // running direction at half its incoming speed plus
                                                    // a quarter of its old velocity, and is given an
                                                    // upward Z of 3.3% of its speed.
                                                    float ab = Ball.Instance.Velocity.Length() * 0.033f;
                                                    Vector3D ball = parent.Fielder[i].Velocity.Normalize();
                                                    float power = Ball.Instance.Velocity.Length();
                                                    Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.25f);
                                                    Ball.Instance.Velocity = Ball.Instance.Velocity.Add(ball.Normalize().Multiply(power * 0.5f));
                                                    Ball.Instance.Velocity.Z = ab;
                                                    pickedUp = null;
                                                    Ball.Instance.Recording = false;
                                                }
                                                newResult = null;
                                                toCheck = true;
                                                hitballman = true;
                                                touched = true;
                                            }
                                            else if (r.NextDouble() <
                                                (Ball.Instance.Velocity.Length() / 10))
                                            {
                                                Vector3D correct = parent.Fielder[i].Position.Sub(
                                                    parent.Fielder[i].OriginalPosition).Normalize().Add(
                                                    parent.Fielder[i].Velocity != null ? parent.Fielder[i].Velocity.Length() : 0f);

                                                Ball.Instance.Velocity = Ball.Instance.Velocity.Add(
                                                    correct).Multiply(0.25f);
                                                Ball.Instance.Recording = false;
                                            }
                                        }

                                        // Every path through this drop returns null. A ball still
                                        // faster than 4 clears both nominations and sets sch.
                                        newResult = null;
                                        toCheck = true;
                                        touched = true;

                                        if (Ball.Instance.Velocity.Length() > 4.0f)
                                        {
                                            this.nominated = -1;
                                            this.boundaryNominated = -1;
                                            sch = true;
                                        }

                                        return newResult;
                                    }

                                    // Catch completed, or a deflection already handled. An
                                    // unbounced ball gets a Z velocity of -1, and stepping stops
                                    // with newResult kept as it is.
                                    if (!Ball.Instance.Bounced)
                                        Ball.Instance.Velocity.Z = -1;

                                    break;
                                }
                                else if (parent.Fielder[i].Animation.ToLower().StartsWith("dive"))
                                {
                                    float ex = (float)(parent.Fielder[i].Position.X -
                                        (Pitch.Instance.Position.X +
                                        PitchDescription.PITCH_WIDTH / 2)) /
                                        Field.Instance.BoundaryRadiusW;
                                    float ey = (float)(parent.Fielder[i].Position.Y -
                                        (Pitch.Instance.Position.Y +
                                        PitchDescription.PITCH_LENGTH / 2)) /
                                        Field.Instance.BoundaryRadiusH;
                                    float edge = (float)Math.Sqrt(ex * ex + ey * ey);
                                    // Example: Accuracy 80, speed 3, bounced ball, edge 0.5 gives
                                    // (80 - 3 - 20 + 5) / 100 = 0.62. An unbounced ball adds twice
                                    // its height to the penalty. The outright hold chance is then
                                    // half of 0.62, which is 0.31.
                                    float randomValue = (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Accuracy - 1.0f * Ball.Instance.Velocity.Length()
                                        - (parent.Fielder[i].Animation.StartsWith("dive") ? (20.0f + (!Ball.Instance.Bounced ? Ball.Instance.Position.Z * 2 : 0)) : 0f)
                                        + edge * 10) / 100.0f;

                                    if (r.NextDouble() < randomValue * 0.5f)
                                    {
                                        Ball.Instance.State = Ball.BallState.Held;
                                        heldBy = 2 + i;

                                        newResult = null;
                                        touched = true;
                                        toCheck = true;
                                        hitballman = true;

                                        return newResult;
                                    }

                                    // A fast dive (speed above 3) outside the fixed 0.75 ellipse
                                    // sends the ball off at one eighth of its speed. Example:
                                    // speed 8 leaves at 1. The direction is split equally between
                                    // the fielder's run and the direction toward pp.
                                    if (parent.Fielder[i].Animation.ToLower().StartsWith("dive") &&
                                        Ball.Instance.Velocity.Length() > 3.0f &&
                                        !IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y,
                                        this.parent.PitchDescription.BoundarySizeW * 0.75f,
                                        this.parent.PitchDescription.BoundarySizeH * 0.75f,
                                        Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2,
                                        Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
                                    {
                                        toCheck = true;

                                        if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                            dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                        this.nominated = -1;
                                        this.boundaryNominated = -1;

                                        float pow = Ball.Instance.Velocity.Length();

                                        Vector3D ball = pp.Sub(Ball.Instance.Position);

                                        Ball.Instance.Velocity =
                                        parent.Fielder[i].Velocity.Normalize().Multiply(0.25f).Add(ball.Normalize().Multiply(0.25f)).Normalize().Multiply(pow * 0.125f);

                                        newResult = null;
                                        touched = true;
                                        toCheck = true;
                                        hitballman = true;
                                        pickedUp = null;
                                        Ball.Instance.Recording = false;
                                    }

                                    // Stepping ends when the ball was deflected, when a roll under
                                    // the value gives a clean stop (the contact is kept with
                                    // Caught false), when the ball is slow (2 or less), or when it
                                    // was thrown. Only the remaining cases fall through to a
                                    // fumble.
                                    if (hitballman || r.NextDouble() < randomValue ||
                                        Ball.Instance.Velocity.Length() <= 2.0f ||
                                        thrown)
                                    {
                                        break;
                                    }

                                    toCheck = true;

                                    if (!this.hitPad)
                                    {
                                        if (!TeamManager.Instance.IsCPUBowling() ||
                                            TeamManager.Instance.IsManagedBowling())
                                            this.appealTime = 0;
                                    }

                                    // Fumble bookkeeping. Pending throws to the keeper or bowler
                                    // are cancelled along with the nominations.
                                    dropped = true;
                                    dropIdx = i;
                                    this.wasCaught = false;
                                    this.thrownToBowler = false;
                                    this.thrownToKeeper = false;
                                    this.nominated = -1;
                                    this.boundaryNominated = -1;

                                    bool randomChoice = false;
                                    parent.Fielder[i].Velocity.Length();

                                    // With a chance of speed/10 the ball comes loose. Half of
                                    // those cases use the same rebound formula as above, with no
                                    // cap on speed. The other half push the ball toward pp, cut it
                                    // to a quarter and give it a small upward Z.
                                    if (r.NextDouble() < Ball.Instance.Velocity.Length() / 10 &&
                                        parent.Fielder[i].Animation.ToLower().StartsWith("dive"))
                                    {
                                        if (r.NextDouble() < 0.50f)
                                        {
                                            Vector3D ov = Ball.Instance.Velocity.Copy();
                                            float power = Ball.Instance.Velocity.Length();
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(-0.33f);
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Add(parent.Fielder[i].Velocity.Normalize().Add(ov.Normalize()).Multiply(0.5f).Multiply(1 + power / 4));
                                            randomChoice = true;
                                            Ball.Instance.Recording = false;
                                            pickedUp = null;
                                        }
                                        else
                                        {
                                            float ab = Ball.Instance.Velocity.Length() * 0.033f;
                                            Vector3D ball = pp.Sub(Ball.Instance.Position);
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Add(ball.Normalize().Multiply(Ball.Instance.Velocity.Length() * 0.25f));
                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Multiply(0.25f);
                                            Ball.Instance.Velocity.Z = ab;
                                            pickedUp = null;
                                        }
                                        newResult = null;
                                        touched = true;
                                        toCheck = true;
                                        hitballman = true;
                                    }

                                    // Returns to the contact from an earlier player, if there was
                                    // one, so that contact still counts; otherwise no contact is
                                    // reported.
                                    if (prev != null)
                                    {
                                        newResult = prev.Copy();
                                    }
                                    else
                                    {
                                        newResult = null;
                                        toCheck = true;
                                        touched = true;
                                    }

                                    toCheck = true;

                                    this.dazed.Add(parent.Fielder[i].Name);

                                    if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                        dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());
                                    // sch is set after every diving fumble, whatever the ball's
                                    // speed.
                                    sch = true;

                                    // After a rebound the fielder's target is logged in verbose
                                    // mode and stepping stops.
                                    if (randomChoice)
                                    {
                                    if (GameInstance.VERBOSE)
                                        GameInstance.NOPLn("TARGET: " + parent.Fielder[i].Target);

                                    if (GameInstance.VERBOSE)
                                        GameInstance.NOPLn();

                                    break;
                                    }

                                    // This check is case-sensitive on "div". A fielder whose
                                    // animation starts that way stops stepping without calling
                                    // Stop; any other fielder is stopped first.
                                    if (parent.Fielder[i].Animation.StartsWith("div"))
                                        break;

                                    parent.Fielder[i].Stop();

                                    break;
                                }
                                else
                                {
                                    // A standing fielder ignores balls thrown to the keeper or the
                                    // bowler, and dazed fielders are skipped as well.
                                    if (thrownToKeeper || thrownToBowler)
                                        break;

                                    if (dazed.Contains(parent.Fielder[i].Name))
                                        break;

                                    // Same elliptical distance from the pitch centre as above,
                                    // here named edgeDist.
                                    float ex = (float)(parent.Fielder[i].Position.X -
                                    (Pitch.Instance.Position.X +
                                    PitchDescription.PITCH_WIDTH / 2)) /
                                    Field.Instance.BoundaryRadiusW;
                                    float ey = (float)(parent.Fielder[i].Position.Y -
                                    (Pitch.Instance.Position.Y +
                                    PitchDescription.PITCH_LENGTH / 2)) /
                                    Field.Instance.BoundaryRadiusH;
                                    float edgeDist = (float)Math.Sqrt(ex * ex + ey * ey);
                                    // The dive term is always zero in this branch, because diving
                                    // fielders take the branch above. Example: Accuracy 80, speed
                                    // 5, edgeDist 0.6 gives (80 - 12.5 + 6) / 100 = 0.735.
                                    float randomValue = (PlayerDescriptionManager.Instance.List[parent.Fielder[i].Name].Accuracy - 2.5f * Ball.Instance.Velocity.Length()
                                        - (parent.Fielder[i].Animation.StartsWith("dive") ? (20.0f + (!Ball.Instance.Bounced ? Ball.Instance.Position.Z * 2 : 0)) : 0f)
                                        + edgeDist * 10) / 100.0f;

                                    // Fielders in the inner ring (edgeDist below 0.3) have their
                                    // stop chance halved.
                                    if (edgeDist < 0.3f)
                                        randomValue *= 0.5f;

                                    // A fumble needs all of these: a draw above the value, speed
                                    // above 4, a second draw above edgeDist, and a ball that was
                                    // not thrown. Example: value 0.735 and edgeDist 0.6 give a
                                    // fumble chance of 0.265 × 0.4, about 0.106.
                                    if (r.NextDouble() > randomValue &&
                                        Ball.Instance.Velocity.Length() > 4.0f  &&
                                        r.NextDouble() > edgeDist &&
                                        !thrown)
                                    {

                                        toCheck = true;

                                        if (!this.hitPad)
                                        {
                                            if (!TeamManager.Instance.IsCPUBowling() ||
                                                TeamManager.Instance.IsManagedBowling())
                                                this.appealTime = 0;
                                        }

                                        // Same fumble bookkeeping as in the dive branch, including
                                        // cancelling pending throws to the keeper and bowler.
                                        dropped = true;
                                        dropIdx = i;
                                        this.wasCaught = false;
                                        this.thrownToBowler = false;
                                        this.thrownToKeeper = false;
                                        this.nominated = -1;
                                        this.boundaryNominated = -1;

                                        if (!parent.Fielder[i].Animation.StartsWith("dive"))
                                        {
                                        StopAll();
                                        ResetInPlace();
                                        }

                                        // The fumble state is chosen by the ball's height:
                                        // FumbleLow below Z 15, FumbleHigh above.
                                        if (parent.Fielder[i].Animation.IndexOf("dive") == -1)
                                        {
                                            if (Ball.Instance.Position.Z < 15f)
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleLow;
                                            }
                                            else
                                            {
                                                parent.Fielder[i].State = Player.PlayerState.FumbleHigh;
                                            }
                                        }

                                        // Outfield fumbles (edgeDist above 0.3) always redirect
                                        // the ball; in the inner ring it happens only with a
                                        // chance of 0.1 × edgeDist. The ball is pulled toward the
                                        // fielder's OriginalPosition and scaled by max(0.125, (1 -
                                        // edgeDist) × 0.5). Example: edgeDist 0.6 gives 0.2, and
                                        // 0.9 hits the 0.125 floor.
                                        if (edgeDist > 0.3f || r.NextDouble() < 0.1f * edgeDist)
                                        {
                                            Vector3D correct = parent.Fielder[i].OriginalPosition.Sub(
                                                parent.Fielder[i].Position).Normalize();

                                            Ball.Instance.Velocity = Ball.Instance.Velocity.Add(
                                                correct).Multiply(Math.Max(0.125f, (1 - edgeDist) * 0.5f));
                                            Ball.Instance.Recording = false;
                                        }

                                        // The earlier player's contact is restored, or no contact
                                        // is reported.
                                        if (prev != null)
                                        {
                                            newResult = prev.Copy();
                                        }
                                        else
                                        {
                                            newResult = null;
                                            toCheck = true;
                                            touched = true;
                                        }


                                        this.dazed.Add(parent.Fielder[i].Name);

                                        if (!dazeTime.ContainsKey(parent.Fielder[i].Name))
                                            dazeTime.Add(parent.Fielder[i].Name, Tao.Sdl.Sdl.SDL_GetTicks());
                                        sch = true;
                                    }

                                    // Stepping ends for this fielder either way. Without a fumble,
                                    // newResult holds the stop with Caught false.
                                    break;
                                }
                            }
                        }
                    }

                    // Moves on to the next interpolated point of the frame's path.
                    pointStep =
                        pointStep.Add(stepVec);
                }
                }
                }
            }

                // Wicket keeper phase: the same frame path is swept again against the keeper.
                prevPos = Ball.Instance.PreviousPosition.Copy();
                newPos = Ball.Instance.Position.Copy();

                PlayerDescription.HandType batStyle = 
                PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand;

                steps = 10.0f;
                stepVec = newPos.Sub(prevPos).Multiply(1.0f / steps);
                pointStep = prevPos.Copy();
                // dropped is reset for the keeper's sweep.
                dropped = false;

                for (int j = 0; j < steps; j++)
                {
                    // The keeper's standing box is 20 by 36 from their Position, the same as a
                    // fielder's.
                    bool test = !(pointStep.X < parent.WicketKeeper.Position.X
                        || pointStep.X > parent.WicketKeeper.Position.X + 20
                        || pointStep.Y < parent.WicketKeeper.Position.Y
                        || pointStep.Y > parent.WicketKeeper.Position.Y + 36);

                    // While the delivery is still in the Bowled state, a contact counts only once
                    // the ball's current Y (not the sub-step point's) is below the first stump's
                    // Y.
                    if (Ball.Instance.State == Ball.BallState.Bowled)
                        test = test && Ball.Instance.Position.Y < parent.Stumps[0].Position.Y;

                    // A diving keeper uses the sprite box instead, widened 8 units toward the
                    // keeper's movement in the same way as for fielders. This name check is
                    // case-sensitive.
                    if (parent.WicketKeeper.Animation.StartsWith("dive"))
                    {
                        Vector3D bounds =
                           Resources.Sprites.SpriteFrame.GetBounds(
                            parent.WicketKeeper.Position.X,
                            parent.WicketKeeper.Position.Y,
                            16.0f,
                            PlayerDescriptionManager.Instance.List[parent.WicketKeeper.Name].Height,
                            parent.WicketKeeper.Angle);
                        int bx0 = (int)bounds.X;
                        int by0 = (int)bounds.Y;
                        float bZ = bounds.Z;
                        float bW = bounds.W;
                        int bx1 = bx0 + (int)bounds.Z;
                        int by1 = by0 + (int)bounds.W;
                        Vector3D vel = parent.WicketKeeper.Velocity;

                        if (vel.X < 0)
                            bx0 += Math.Sign(vel.X) * 8;
                        if (vel.X > 0)
                            bx1 += Math.Sign(vel.X) * 8;
                        if (vel.Y < 0)
                            by0 += Math.Sign(vel.Y) * 8;
                        if (vel.Y > 0)
                            by1 += Math.Sign(vel.Y) * 8;


                        test = !(pointStep.X < bx0
                            || pointStep.X > bx1
                            || pointStep.Y < by0
                            || pointStep.Y > by1);
                    }

                    if (test)
                        Ball.Instance.ClearPre();

                    if (!dropped)
                    {

                        if (test)
                        {
                            // The keeper's height limit is Z plus 64, unless ignoreZ is set.
                            if ((ignoreZ ||
                                pointStep.Z < parent.WicketKeeper.Position.Z + 64))
                            {
                                // A dazed keeper makes no contact.
                                if (!dazed.Contains(parent.WicketKeeper.Name))
                                {
                                    // hitKeeper is set on any contact within height, before any
                                    // catch roll.
                                    hitKeeper = true;

                                    if (this.pickedUp == null)
                                        this.pickedUp = Ball.Instance.Position.Copy();

                                    BallCollision prev = null;

                                    if (newResult != null)
                                        prev = newResult.Copy();

                                    newResult = new BallCollision();
                                    newResult.Point = pointStep;
                                    // 9 is the fixed index that marks the keeper in the result.
                                    newResult.Index = 9;
                                    newResult.Caught = ((test && hit
                                        && Ball.Instance.State == Ball.BallState.Hit
                                        && !Ball.Instance.Bounced
                                        && !Ball.Instance.Thrown && pointStep.Z > 1));

                                    // Rolls run for a clean-catch chance or for any contact on a
                                    // spin delivery. A ball in the Thrown state skips the rolls,
                                    // and stepping continues.
                                    if (newResult.Caught || spin)
                                    {
                                        if (Ball.Instance.State != Ball.BallState.Thrown)
                                        {
                                            // correct is 1 minus the ball's distance from
                                            // contactPoint divided by BoundaryRadius: close to 1
                                            // near the contact point and falling with distance. It
                                            // is 0 when there is no contactPoint. A spin delivery
                                            // that was hit fixes it at 0.1.
                                            float correct = contactPoint == null ? 0 :
                                                (Field.Instance.BoundaryRadius - contactPoint.Sub(Ball.Instance.Position).Length()) /
                                                Field.Instance.BoundaryRadius;

                                            if (spin && hit)
                                                correct = 0.1f;

                                            // Example: Accuracy 90, correct 0.9, speed 2, Z 4, not
                                            // diving gives (90 - (2.25 + 1.25)) / 100 = 0.865.
                                            // Subtracting 2/15 gives 0.732, and scaling by 0.95
                                            // gives about 0.695.
                                            float randomValue = (PlayerDescriptionManager.Instance.List[
                                               parent.WicketKeeper.Name].Accuracy -
                                               (1.25f * correct * Ball.Instance.Velocity.Length()
                                               + 1.25f * Math.Max(0, 5 - Ball.Instance.Position.Z)
                                               + (parent.WicketKeeper.Animation.StartsWith("dive") ? (parent.WicketKeeper.Velocity.Length() * 1f) : 0f))) / 100.0f;
                                            randomValue -= Ball.Instance.Velocity.Length() / 15;

                                            randomValue *= (0.50f + 0.50f * correct);

                                            // Spin with a low correct value (which includes any
                                            // hit spin ball): above Z 15 the value is forced to 0
                                            // if the ball was hit and to 1 if not. Lower down it
                                            // shrinks with speed, with X velocity and with
                                            // nearness to the ground. Example: speed 2, X velocity
                                            // 0.5, Z 4.5 multiply it by 0.5 × 0.5 × 0.5.
                                            if (spin && correct < 0.11f)
                                            {
                                                if (Ball.Instance.Position.Z > 15)
                                                {
                                                    if (hit)
                                                    {
                                                        randomValue = 0;
                                                    }
                                                    else
                                                        randomValue = 1;
                                                }
                                                else
                                                {
                                                    randomValue *= (1 - Ball.Instance.Velocity.Length() / 4) *
                                                        (1 - Math.Min(1, Ball.Instance.Velocity.X));

                                                    randomValue *= Math.Min(1, Ball.Instance.Position.Z / 9);
                                                }
                                            }

                                            // A bowled ball that reaches the keeper gets a value
                                            // of 1.
                                            if (Ball.Instance.State == Ball.BallState.Bowled)
                                            {
                                                randomValue = 1;
                                            }

                                            // An edged ball that is not a spin delivery doubles
                                            // the value.
                                            if (edged && !spin)
                                                randomValue *= 2;

                                            // The keeper drops the ball when InningStatistics.Rand
                                            // exceeds the value, unless the ball was thrown.
                                            if (InningStatistics.Rand > randomValue &&
                                                !thrown)
                                            {


                                                newResult.Caught = false;

                                                toCheck = true;

                                                if (!this.hitPad)
                                                {
                                                    if (!TeamManager.Instance.IsCPUBowling() ||
                                                        TeamManager.Instance.IsManagedBowling())
                                                        this.appealTime = 0;
                                                }

                                                dropped = true;
                                                this.wasCaught = false;
                                                this.nominated = -1;
                                                this.boundaryNominated = -1;

                                                StopAll();
                                                ResetInPlace();

                                                if (parent.WicketKeeper.Animation.IndexOf("dive") == -1)
                                                {
                                                    if (Ball.Instance.Position.Z < 15f)
                                                    {
                                                        parent.WicketKeeper.State = Player.PlayerState.FumbleLow;
                                                    }
                                                    else
                                                    {
                                                        parent.WicketKeeper.State = Player.PlayerState.FumbleHigh;
                                                    }
                                                }

                                            // The dropped ball is pulled toward the keeper's
                                            // OriginalPosition and cut to a quarter. If it is low
                                            // (or ignoreZ is set), its Z velocity is turned
                                            // downward and scaled by its old speed. Then, 95% of
                                            // the time, X is halved and Y almost removed, so it
                                            // drops nearly dead.
                                            float power = Ball.Instance.Velocity.Length();

                                                    Vector3D keeper = parent.WicketKeeper.OriginalPosition.Sub(parent.WicketKeeper.Position).Normalize();

                                                    Ball.Instance.Velocity =
                                                        Ball.Instance.Velocity.Add(keeper).Multiply(0.25f);
                                                        if (ignoreZ || Ball.Instance.Position.Z <
                                            parent.WicketKeeper.Position.Z + 6)
                                                    {
                                                    Ball.Instance.Velocity.Z = -Math.Abs(Ball.Instance.Velocity.Z) * power;
                                                    if (r.NextDouble() < 0.95f)
                                                    {
                                                        Ball.Instance.Velocity.X *= 0.5f;
                                                        Ball.Instance.Velocity.Y *= 0.01f;
                                                    }
                                                    }

                                            // The contact from an earlier player is restored, or
                                            // no contact is reported.
                                            if (prev != null)
                                                {
                                                    newResult = prev.Copy();
                                                }
                                                else
                                                {
                                                    newResult = null;
                                                    toCheck = true;
                                                    touched = true;
                                                }

                                        // If the ball still moves faster than 0.5, the keeper is
                                        // dazed and loses their target, everyone is reset, and the
                                        // result is cleared even if it was just restored.
                                        if (Ball.Instance.Velocity.Length() > 0.5f)
                                        {
                                                this.dazed.Add(parent.WicketKeeper.Name);

                                                parent.WicketKeeper.Target = null;

                                                if (!dazeTime.ContainsKey(parent.WicketKeeper.Name))
                                                    dazeTime.Add(parent.WicketKeeper.Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                                this.nominated = -1;
                                                this.boundaryNominated = -1;
                                                StopAll();
                                                ResetInPlace();
                                                sch = true;

                                                newResult = null;
                                            }
                                            }

                                            // Stepping ends after the rolls, whether the keeper
                                            // held or dropped the ball.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Moves on to the next interpolated point of the frame's path.
                    pointStep =
                        pointStep.Add(stepVec);
                }

                // Bowler phase: the same frame path is swept against the bowler.
                prevPos = Ball.Instance.PreviousPosition.Copy();
                newPos = Ball.Instance.Position.Copy();

                // During a delivery still in the Bowled state, the bowler is considered only after
                // the ball has hit the pad or the body.
                if (Ball.Instance.State != Ball.BallState.Bowled ||
                    hitPad || hitBody)
                {
                    if (!dazed.Contains(parent.Bowler.Name))
                    {
                        // The bowler is skipped during a run-out attempt whose last throw went to
                        // index 10, the bowler's result index.
                        if (!tryRunout || lastThrown != 10)
                        {
                            steps = 10.0f;
                            stepVec = newPos.Sub(prevPos).Multiply(1.0f / steps);
                            pointStep = prevPos.Copy();
                            dropped = false;

                            for (int j = 0; j < steps; j++)
                            {
                                // The bowler's box uses their own Width and Height instead of
                                // fixed sizes.
                                bool test = !(pointStep.X < parent.Bowler.Position.X
                                    || pointStep.X > parent.Bowler.Position.X + parent.Bowler.Width
                                    || pointStep.Y < parent.Bowler.Position.Y
                                    || pointStep.Y > parent.Bowler.Position.Y + parent.Bowler.Height);

                                if (test)
                                    Ball.Instance.ClearPre();

                                if (!dropped)
                                {
                                    // The ball must be lower than the Height in the bowler's
                                    // player description. This check does not depend on ignoreZ.
                                    if (test &&
                                        pointStep.Z <
                                        PlayerDescriptionManager.Instance.List[
                                        parent.Bowler.Name].Height)
                                    {
                                        if (this.pickedUp == null)
                                            this.pickedUp = Ball.Instance.Position.Copy();

                                        BallCollision prev = null;

                                        if (newResult != null)
                                            prev = newResult.Copy();

                                        newResult = new BallCollision();
                                        newResult.Point = pointStep;
                                        // 10 is the fixed index that marks the bowler in the
                                        // result.
                                        newResult.Index = 10;
                                        // The catch test uses the ball's actual height, not the
                                        // sub-step point's.
                                        newResult.Caught = ((test && hit
                                            && Ball.Instance.State == Ball.BallState.Hit
                                            && !Ball.Instance.Bounced
                                            && !Ball.Instance.Thrown && Ball.Instance.Position.Z > 1));

                                        // A return catch attempt, unless the ball was thrown.
                                        if (newResult.Caught && !thrown)
                                        {
                                            // A low, fast ball (Z 3 or below) is dropped with a
                                            // chance of (speed - 3)/2. Speed 3 or less never drops
                                            // here, speed 4 drops half the time, and speed 5 or
                                            // more always drops.
                                            if (r.NextDouble() <
                                                (Ball.Instance.Velocity.Length() - 3) / 2 &&
                                                Ball.Instance.Position.Z <= 3)
                                            {
                                                newResult.Caught = false;

                                                toCheck = true;

                                                if (!this.hitPad)
                                                {
                                                    if (!TeamManager.Instance.IsCPUBowling() ||
                                                        TeamManager.Instance.IsManagedBowling())
                                                        this.appealTime = 0;
                                                }

                                                dropped = true;
                                                this.wasCaught = false;
                                                this.nominated = -1;
                                                this.boundaryNominated = -1;

                                                ResetInPlace();

                                                if (parent.Bowler.Animation.IndexOf("dive") == -1)
                                                {
                                                    if (Ball.Instance.Position.Z < 15f)
                                                    {
                                                        parent.Bowler.State = Player.PlayerState.FumbleLow;
                                                    }
                                                    else
                                                    {
                                                        parent.Bowler.State = Player.PlayerState.FumbleHigh;
                                                    }
                                                }

                                                touched = true;
                                                newResult = null;

                                                // A ball still faster than 0.5 after the drop dazes
                                                // the bowler, clears their target and resets all
                                                // players.
                                                if (Ball.Instance.Velocity.Length() > 0.5f)
                                                {
                                                    this.dazed.Add(parent.Bowler.Name);

                                                    parent.Bowler.Target = null;

                                                    if (!dazeTime.ContainsKey(parent.Bowler.Name))
                                                        dazeTime.Add(parent.Bowler.Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                                    this.nominated = -1;
                                                    this.boundaryNominated = -1;

                                                    StopAll();
                                                    ResetInPlace();
                                                }

                                                // Stepping ends after this low drop.
                                                break;
                                            }

                                            float pow = Ball.Instance.Velocity.Length();

                                            float correct = contactPoint == null ? 0 :
                                                (Field.Instance.BoundaryRadius - contactPoint.Sub(Ball.Instance.Position).Length()) /
                                                Field.Instance.BoundaryRadius;

                                            // The bowler's catch value falls with the square of
                                            // the ball's speed. Example: Accuracy 80 at speed 1
                                            // gives 0.3, and at speed 1.3 it gives (80 - 84.5) /
                                            // 100, a negative value, so any non-negative Rand
                                            // drops it.
                                            float randomValue = (PlayerDescriptionManager.Instance.List[
                                                parent.Bowler.Name].Accuracy -
                                                (50 * pow * pow ))/ 100.0f;

                                            if (InningStatistics.Rand > randomValue)
                                            {
                                                newResult.Caught = false;

                                                toCheck = true;

                                                if (!this.hitPad)
                                                {
                                                    if (!TeamManager.Instance.IsCPUBowling() ||
                                                        TeamManager.Instance.IsManagedBowling())
                                                        this.appealTime = 0;
                                                }

                                                dropped = true;
                                                this.wasCaught = false;
                                                this.nominated = -1;
                                                this.boundaryNominated = -1;

                                                ResetInPlace();

                                                if (parent.Bowler.Animation.IndexOf("dive") == -1)
                                                {
                                                    if (Ball.Instance.Position.Z < 15f)
                                                    {
                                                        parent.Bowler.State = Player.PlayerState.FumbleLow;
                                                    }
                                                    else
                                                    {
                                                        parent.Bowler.State = Player.PlayerState.FumbleHigh;
                                                    }
                                                }

                                                // The dropped ball is pulled toward the bowler's
                                                // OriginalPosition and cut to a quarter.
                                                Vector3D correct2 = parent.Bowler.OriginalPosition.Sub(
                                                    parent.Bowler.Position).Normalize();

                                                Ball.Instance.Velocity = Ball.Instance.Velocity.Add(
                                                    correct2).Multiply(0.25f);

                                                // The contact from an earlier player is restored, or
                                                // no contact is reported.
                                                if (prev != null)
                                                {
                                                    newResult = prev.Copy();
                                                }
                                                else
                                                {
                                                    touched = true;
                                                    newResult = null;
                                                    toCheck = true;
                                                }

                                        // A ball still faster than 0.5 dazes the bowler and resets
                                        // all players.
                                        if (Ball.Instance.Velocity.Length() > 0.5f)
                                        {
                                                this.dazed.Add(parent.Bowler.Name);

                                                parent.Bowler.Target = null;

                                                if (!dazeTime.ContainsKey(parent.Bowler.Name))
                                                    dazeTime.Add(parent.Bowler.Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                                this.nominated = -1;
                                                this.boundaryNominated = -1;
                                                StopAll();
                                                ResetInPlace();
                                            }

                                                // Only on this drop path does an unbounced ball get
                                                // a Z velocity of -1.
                                                if (!Ball.Instance.Bounced)
                                                    Ball.Instance.Velocity.Z = -1;
                                            }

                                            // Stepping ends after a return catch attempt, held or
                                            // dropped.
                                            break;
                                        }

                                // Reached when the contact was not a clean catch, or the ball was
                                // thrown: this is the bowler's attempt to stop it.
                                float distCorrect = contactPoint == null ? 0 :
                                    (Field.Instance.BoundaryRadius - contactPoint.Sub(Ball.Instance.Position).Length()) /
                                    Field.Instance.BoundaryRadius;

                                // Same form as the fielders' catch value: accuracy minus a speed
                                // penalty weighted by closeness to contactPoint, and a penalty for
                                // balls below Z 5.
                                float chance = (PlayerDescriptionManager.Instance.List[
                                                parent.Bowler.Name].Accuracy - 2.5f * distCorrect * Ball.Instance.Velocity.Length()
                                                - 1.25f * Math.Max(0, 5 - Ball.Instance.Position.Z)) / 100.0f;

                                // Raising the value to a small power pushes it toward 1. Example:
                                // 0.7 at speed 4 uses exponent 0.05, giving about 0.98. A negative
                                // value with a fractional exponent gives NaN, and the comparison
                                // below is then false.
                                chance = (float)Math.Pow(chance,
                                    0.05f * (Ball.Instance.Velocity.Length() / 4.0f));

                                // Only a ball in the Hit state can be deflected here.
                                if (InningStatistics.Rand > chance && Ball.Instance.State == Ball.BallState.Hit)
                                {
                                    // The deflection keeps 10% of the X part of the direction
                                    // toward the bowler's OriginalPosition and forces its Y part
                                    // negative at 75%. Example: direction (0.6, 0.8) becomes
                                    // (0.06, -0.6).
                                    Vector3D correct = parent.Bowler.OriginalPosition.Sub(
    parent.Bowler.Position).Normalize();

                                    correct.X *= 0.10f;
                                    correct.Y = -Math.Abs(correct.Y) * 0.75f;

                                    Ball.Instance.Velocity = Ball.Instance.Velocity.Add(correct);

                                    // The contact from an earlier player is restored, or no
                                    // contact is reported.
                                    if (prev != null)
                                    {
                                        newResult = prev.Copy();
                                    }
                                    else
                                    {
                                        touched = true;
                                        newResult = null;
                                        toCheck = true;
                                    }

                                    // If the deflected ball is still faster than 0.5, a bowler who
                                    // is not yet dazed fumbles, is dazed and loses their target,
                                    // and all players are reset.
                                    if (Ball.Instance.Velocity.Length() > 0.5f &&
                                        !dazed.Contains(parent.Bowler.Name))
                                    {
                                        if (parent.Bowler.Animation.IndexOf("dive") == -1)
                                        {
                                            if (Ball.Instance.Position.Z < 15f)
                                            {
                                                parent.Bowler.State = Player.PlayerState.FumbleLow;
                                            }
                                            else
                                            {
                                                parent.Bowler.State = Player.PlayerState.FumbleHigh;
                                            }
                                        }

                                        this.dazed.Add(parent.Bowler.Name);

                                        parent.Bowler.Target = null;

                                        if (!dazeTime.ContainsKey(parent.Bowler.Name))
                                            dazeTime.Add(parent.Bowler.Name, Tao.Sdl.Sdl.SDL_GetTicks());

                                        this.nominated = -1;
                                        this.boundaryNominated = -1;

                                        StopAll();
                                        ResetInPlace();

                                        sch = true;
                                    }


                                    // Stepping stops only after a deflection. Otherwise later
                                    // points are still tested and newResult keeps the bowler's
                                    // contact.
                                    break;
                                        }
                                    }
                                }

                                // Moves on to the next interpolated point of the frame's path.
                                pointStep =
                                    pointStep.Add(stepVec);
                            }
                        }
                    }
                }

                // Any reported contact with an Index other than -1 stops ball recording and marks
                // the ball as touched.
                if (newResult != null)
                {
                    if (newResult.Index != -1)
                    {
                        Ball.Instance.Recording = false;
                        touched = true;
                    }
                }

                // The keeper's glove sound plays only when no one holds the ball and the keeper is
                // not in a catch, take, throw or base animation.
                if (newResult != null && newResult.Index == 9 &&
                    parent.WicketKeeper.Animation.IndexOf("catch") == -1 &&
                    parent.WicketKeeper.Animation.IndexOf("take") == -1 &&
                    this.heldBy == -1 &&
                    parent.WicketKeeper.Animation.IndexOf("throw") == -1 &&
                    parent.WicketKeeper.Animation.IndexOf("base") == -1 &&
                    OptionsManager.Instance.SoundVolume > 0.01)
                {
                    // The sound file number is min(3, (int)(speed/5 + 0.5)). Example: speed 7
                    // gives 1.9, which truncates to 1 (glove1), and speed 20 gives 4.5, which is
                    // capped at 3.
                    GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(
                        ".\\sounds\\glove" +
                        (Convert.ToString(Math.Min(3,
                        (int)(Ball.Instance.Velocity.Length() / 5 + 0.5f)))) + ".ogg",
                        OptionsManager.Instance.SoundVolume, false);
                }

                // fieldedBy is written only while it is still empty, so it names the first player
                // reported as fielding the ball: the keeper for 9, the bowler for 10, otherwise
                // the fielder at that index.
                if (fieldedBy.Length == 0 && newResult != null)
                {
                    if (newResult.Index == 9)
                    {
                        fieldedBy = parent.WicketKeeper.Name;
                    }
                    else if (newResult.Index == 10)
                    {
                        fieldedBy = parent.Bowler.Name;
                    }
                    else
                    {
                        fieldedBy = parent.Fielder[newResult.Index].Name;
                    }
                }

                // The result is null whenever the last contact was cleared by a fumble or a hold,
                // even if earlier contacts happened this frame.
                return newResult;
            }
        }
    }
