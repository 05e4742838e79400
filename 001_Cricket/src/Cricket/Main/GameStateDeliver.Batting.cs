#region

using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Utility.Input;

#endregion

namespace Cricket.Main {
    public partial class GameStateDeliver : GameState {
        /// <summary>
        /// Re-steers outfield fielders each tick, then the keeper (index 9) and the bowler (index
        /// 10). Only those whose chase is accepted get an entry set to true in attacked.
        /// </summary>
        private void Readjust(float ms) {
            // todas os players que nao o kepper
            for (var i = 0; i < parent.Fielders; i++) {
                var fielder = parent.Fielder[i];
                // esta nomeado ?
                if (i == nominated && i != boundaryNominated && !fielder.Moving) {
                    // o objetivo esta dentro do limite do boudary ?
                    if (IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.51f, parent.PitchDescription.BoundarySizeH * 0.51f, ppr.X, ppr.Y)) {
                        // ok, corremos para la
                        if (!attacked.ContainsKey(fielder.Name)) {
                            attacked.Add(fielder.Name, true);
                        } else {
                            attacked[fielder.Name] = true;
                        }
                        // The nominated fielder keeps its run while the target ppr stays within
                        // 0.51 of the boundary size. If ppr leaves that zone, nomination is
                        // dropped and the fielder falls through to the checks below.
                        continue;
                    }
                    // os objetivos saiu do limite
                    nominated = -1;
                }
                // se e nomeado pela segunda vez para o lado do boundary
                // entao deve se movimentar enquanto houver necessidade
                if (i == boundaryNominated || !IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, ppr.X, ppr.Y)) {
                    // A fielder in a dive animation is never redirected.
                    if (fielder.Animation.IndexOf("div") == -1) {
                        var obj = FindBestOne(ms, i);
                        // Only indices 0 to 8 are accepted. The keeper (9) and bowler (10) are
                        // handled after the loop, and -1 means no candidate.
                        if (obj != null && obj.Index != -1 && obj.Index < 9) {
                            // Targets are flattened to ground level before moving.
                            obj.Point.Z = 0.0f;
                            fielder.MoveTo(lastMS, obj.Point, PlayerDescriptionManager.Instance.List[fielder.Name].FieldSpeed * (1.0f + GetSpeed), parent.Mode);
                            // The boundary nomination is consumed once it yields a move, so it
                            // applies to a single redirect.
                            boundaryNominated = -1;
                            continue;
                        }
                    }
                }
                // verifica se onde esta indo, nao pode chegar mais rapido do que a bola
                if (fielder.Animation.IndexOf("div") == -1 && fielder.Moving && fielder.Target != null) {
                    if (IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.51f, parent.PitchDescription.BoundarySizeH * 0.51f, ppr.X, ppr.Y)) {
                        var b1 = ppr;
                        var w1 = fielder.Target.Sub(b1).Length();
                        var b2 = Ball.Instance.Position.Copy();
                        b2.Z = 0.0f;
                        var w2 = b2.Sub(b1).Length();
                        var w3 = fielder.Position.Sub(b1).Length();
                        // realmente esta indo para o lugar errado, o lugar de destino esta mais longe que a bola
                        if (w2 > w1 || w2 > w3) {
                            var obj = FindBestOne(ms, i);
                            // se for um melhor caminho, move ele, se nao deixa so ele em paz
                            if (obj != null && obj.Index != -1 && obj.Index < 9) {
                                obj.Point.Z = 0.0f;
                                fielder.MoveTo(lastMS, obj.Point, PlayerDescriptionManager.Instance.List[fielder.Name].FieldSpeed * (1.0f + GetSpeed), parent.Mode);
                            } else {
                                // vamos para lá
                                if (!attacked.ContainsKey(fielder.Name)) {
                                    attacked.Add(fielder.Name, true);
                                } else {
                                    attacked[fielder.Name] = true;
                                }
                            }
                        }
                    }
                }
            }
            // se o fielder for o kepper e ele estiver saindo da area do wicket
            if (nominated == 9 && parent.WicketKeeper.Animation.IndexOf("div") == -1) {
                // The keeper chases only if FindBestOne picks the keeper itself.
                var b1 = parent.WicketKeeper.Target.Sub(pp).Length();
                var b2 = Ball.Instance.Position.Copy();
                b2.Z = 0.0f;
                var w = b2.Sub(pp).Length();
                if (w > b1 || !parent.WicketKeeper.Moving) {
                    var objW = FindBestOne(ms, nominated);
                    if (objW != null && objW.Index == nominated) {
                        if (!attacked.ContainsKey(parent.WicketKeeper.Name)) {
                            attacked.Add(parent.WicketKeeper.Name, true);
                        } else {
                            attacked[parent.WicketKeeper.Name] = true;
                        }
                    }
                }
            }
            // The bowler is checked when nominated or when already marked as attacking, so a chase
            // that has started keeps being re-evaluated.
            if (nominated == 10 || attacked.ContainsKey(parent.Bowler.Name) && attacked[parent.Bowler.Name]) {
                if (parent.Bowler.Animation.IndexOf("div") == -1) {
                    var b1 = parent.Bowler.Target.Sub(pp).Length();
                    var b2 = Ball.Instance.Position.Copy();
                    b2.Z = 0.0f;
                    var w = b2.Sub(pp).Length();
                    if (w > b1 || !parent.Bowler.Moving) {
                        // ok, corremos para la
                        if (!attacked.ContainsKey(parent.Bowler.Name)) {
                            attacked.Add(parent.Bowler.Name, true);
                        } else {
                            attacked[parent.Bowler.Name] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The shot for a direction key, front foot or back foot, as the key help lists them.
        /// dirKey: 0 left, 1 right, 2 up, 3 down, 4 run2, 5 runback3, 6 dab, 7 runback2.
        /// </summary>
        private static readonly Player.PlayerSubState[] FRONT_SHOTS = {
            Player.PlayerSubState.ShotSquareDrive, Player.PlayerSubState.ShotLegGlance, Player.PlayerSubState.ShotStraightDrive, Player.PlayerSubState.ShotForwardDefensive,
            Player.PlayerSubState.ShotLateCut, Player.PlayerSubState.ShotSweep, Player.PlayerSubState.ShotCoverDrive, Player.PlayerSubState.ShotOnDrive };
        private static readonly Player.PlayerSubState[] BACK_SHOTS = {
            Player.PlayerSubState.ShotCut, Player.PlayerSubState.ShotPull, Player.PlayerSubState.ShotStraightDriveBack, Player.PlayerSubState.ShotBackfootDefensive,
            Player.PlayerSubState.ShotUpperCut, Player.PlayerSubState.ShotHook, Player.PlayerSubState.ShotCoverDriveBack, Player.PlayerSubState.ShotOnDriveBack };

        private float endTimer = -1;

        /// <summary>
        /// Starts the stroke: the batsman's sub-state picks the shot animation.
        /// </summary>
        private void PlayShot(Player.PlayerSubState shot)
        {
            Player bat = parent.Batsman[facing1];
            bat.State = Player.PlayerState.Hitting;
            bat.SubState = shot;
            bat.RepeatAnimation = false;
            bat.AnimationDone = false;
            bat.Frame = 0;
            playedShot = true;
            selectShot = true;
            backFoot = IsBackfoot(bat.Animation);
            // A stroke counts on its foot for the match-end rise of the footwork ratings.
            if (shot != Player.PlayerSubState.ShotLeave && shot != Player.PlayerSubState.ShotDuck)
            {
                if (backFoot) PlayerDescriptionManager.Instance.ActiveBatsmanDescription.backFoot++;
                else PlayerDescriptionManager.Instance.ActiveBatsmanDescription.frontFoot++;
            }
            toLoft = locked == 2 || locked == 3;
        }

        /// <summary>
        /// The human batsman: the stroke keys (B1 front foot, B2 back foot, B3/B4 lofted) held with
        /// a direction key play a shot; the run key alone leaves the ball.
        /// </summary>
        private void ReadBattingKeys()
        {
            if (SDL.Key(OptionsManager.Instance.KeyB1)) locked = 0;
            else if (SDL.Key(OptionsManager.Instance.KeyB2)) locked = 1;
            else if (SDL.Key(OptionsManager.Instance.KeyB3)) locked = 2;
            else if (SDL.Key(OptionsManager.Instance.KeyB4)) locked = 3;

            int[] keys = { OptionsManager.Instance.KeyA, OptionsManager.Instance.KeyD, OptionsManager.Instance.KeyW, OptionsManager.Instance.KeyX,
                OptionsManager.Instance.KeyZ, OptionsManager.Instance.KeyC, OptionsManager.Instance.KeyQ, OptionsManager.Instance.KeyE };
            int dirKey = -1;
            for (int i = 0; i < keys.Length && dirKey == -1; i++)
                if (SDL.Key(keys[i])) dirKey = i;

            bool shotKey = SDL.Key(OptionsManager.Instance.KeyB1) || SDL.Key(OptionsManager.Instance.KeyB2) || SDL.Key(OptionsManager.Instance.KeyB3) || SDL.Key(OptionsManager.Instance.KeyB4);
            if (shotKey && dirKey != -1 && locked != -1)
                PlayShot((locked % 2 == 0) ? FRONT_SHOTS[dirKey] : BACK_SHOTS[dirKey]);
            else if (SDL.Key(OptionsManager.Instance.KeyS))
                PlayShot(Ball.Instance.Position.Z >= 20 ? Player.PlayerSubState.ShotDuck : Player.PlayerSubState.ShotLeave);
        }

        /// <summary>
        /// The CPU batsman picks a stroke from the ball's line and bounce once it is within reach:
        /// short balls are cut or pulled, full ones driven, and wide ones sometimes left.
        /// </summary>
        private void ChooseCPUShot()
        {
            Player bat = parent.Batsman[facing1];
            if (Ball.Instance.Position.Y - bat.Position.Y > 40 + Ball.Instance.Velocity.Length() * 8)
                return;

            bool left = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Left;
            float dx = Ball.Instance.Position.X - (parent.Stumps[0].Position.X + 3);
            if (left) dx = -dx;
            int dirKey;
            if (dx < -6) dirKey = r.NextDouble() < 0.3 ? 0 : 6;      // off side
            else if (dx > 6) dirKey = r.NextDouble() < 0.5 ? 1 : 7;  // leg side
            else dirKey = r.NextDouble() < 0.4 ? 3 : 2;              // at the stumps

            if (dx < -12 && r.NextDouble() < 0.5)
            {
                PlayShot(Player.PlayerSubState.ShotLeave);
                return;
            }

            locked = (Ball.Instance.Bounced && Ball.Instance.Position.Z > 12) ? 1 : 0;
            if (r.NextDouble() < aggressiveness * 0.5f) locked += 2;
            PlayShot((locked % 2 == 0) ? FRONT_SHOTS[dirKey] : BACK_SHOTS[dirKey]);
        }

        /// <summary>
        /// Bat meets ball: the ball leaves along the shot's direction at the shot's power, scaled
        /// by how well it was timed; a poorly timed stroke takes an edge.
        /// </summary>
        private void MakeHit()
        {
            Player bat = parent.Batsman[facing1];
            ShotDescription desc = ShotDescriptionManager.Instance.ShotList[bat.Animation];

            float skill = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f;
            float timing = (float)Math.Min(1.0, Math.Max(0.0, skill * 0.6 + r.NextDouble() * 0.6 - ((float)bat.Frame / Math.Max(1, bat.Frames) - 0.5f) * 0.5f));

            // The shot table reads from the batsman's side (+X his off side, -Y towards the bowler);
            // on the field the bowler is at +Y and a right-hander's off side at -X (AimFor). The
            // stroke leaves at an angle drawn from the shot's range (degrees from behind the bat:
            // 90 his off side, 180 the bowler), which holds the table's direction.
            Vector3D dir = desc.Direction.Copy();
            double angle = (desc.minAngle + r.NextDouble() * (desc.maxAngle - desc.minAngle)) * Math.PI / 180;
            dir.X = (float)Math.Sin(angle);
            dir.Y = -(float)Math.Cos(angle);
            if (PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand != PlayerDescription.HandType.Left)
                dir.X = -dir.X;
            if (dir.Length() > 0)
                dir = dir.Normalize();

            edged = timing < 0.15f;
            // Net practice tallies the stroke for its TIMED (clean strokes of those faced) and
            // RATING (mean timing) display, and its timing for the last six results shown.
            if (parent.IsPracticing == GameInstance.PracticeMode.Batting)
            {
                bat.Faced++;
                bat.Hit += edged ? 0 : 1;
                bat.Score += timing;
                bat.ScoreCount++;
                parent.netHistory.Add(timing);
            }
            if (edged)
            {
                // An edge carries on behind the wicket at a fraction of the ball's pace.
                dir = Ball.Instance.Velocity.Copy().Normalize();
                dir.X += (float)(r.NextDouble() - 0.5);
                dir.Z = Math.Abs(dir.Z) * 0.5f;
            }

            // The shot's power is a share of what the batsman's own power (0-100) puts behind it.
            float pw = (desc.Power > 0 ? desc.Power : 3f) * (0.4f + 0.6f * timing) * (1f + PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Power / 50f) * (toLoft ? 1.1f : 1f);
            Vector3D v = dir.Multiply(pw);
            if (toLoft && !edged) v.Z = Math.Max(v.Z, pw * 0.35f);

            hitAt = Ball.Instance.Position.Y;
            hitVec = v.Copy();
            contactPoint = Ball.Instance.Position.Copy();
            Ball.Instance.Velocity = v;
            Ball.Instance.State = Ball.BallState.Hit;
            Ball.Instance.Bounced = false;
            hit = true;
            didHit = true;
            offBat = v.Length();
            sshot = bat.Animation;
            // The boundary's commentary names the stroke by its sub-state (ShotCoverDrive ...).
            sshot2 = bat.SubState.ToString();
            aggressiveness = oldAggro;
        }

        /// <summary>
        /// A run: the batsmen set off as RunBack sends them, running (a shot's sub-state would
        /// carry a runner through his crease, Player.Update), each to the crease at the other
        /// end. Each stops at his crease; once both are in, the run counts and the strike
        /// changes. TakeRun decides whether they go again; a run WillRunBack finds cannot be made
        /// sends them back (RunBack) and counts nothing.
        /// </summary>
        private void UpdateRunning(float ms)
        {
            Player b0 = parent.Batsman[0], b1 = parent.Batsman[1];
            InningStatistics inning = parent.InningStatistics[parent.InningNumber];
            if (!running)
            {
                if ((forceRun || TakeRun(ms)) && Ball.Instance.State != Ball.BallState.Held)
                {
                    forceRun = false;
                    didRun = true;
                    // RunBack sends each batsman to the crease at his own end; with the strike
                    // turned for the call, to the crease at the other end. (A quick simulation's
                    // strike stays put until AddBall, so its runs so far turn it as well.)
                    int facing = inning.Facing;
                    inning.Facing = (facing + 1 + (parent.QuickSim ? runs : 0)) % 2;
                    RunBack();
                    inning.Facing = facing;
                    runningBack = false;
                }
                return;
            }

            // Quick simulation keeps its path: a run once started is made (no throw, run out or
            // turning back).
            if (!runningBack && !parent.QuickSim && WillRunBack(ms))
                RunBack();
            // A step can carry a batsman past his crease: there he stops.
            foreach (Player b in parent.Batsman)
                if (b.Moving && (b.Target.Y - b.Position.Y) * b.Velocity.Y <= 0)
                    b.Stop();
            if (!b0.Moving && !b1.Moving)
            {
                running = false;
                // A quick simulation's strike changes once for the ball's odd runs, in InningStatistics.AddBall.
                if (!runningBack && !parent.QuickSim)
                    inning.Facing = (inning.Facing + 1) % 2;
                runs += runningBack ? 0 : 1;
                runningBack = false;
            }
        }

        /// <summary>
        /// While the batsmen run, a run-out throw through the stumps it was aimed at, or the keeper
        /// or the bowler with the ball at his stumps (where Throw sends him), breaks the wicket:
        /// a batsman still running to that end is run out.
        /// </summary>
        private bool CheckRunout()
        {
            int end = -1;
            string by = null;
            // Where this step of the ball crosses the line of the stumps it was thrown at (the
            // throw is aimed along the ground: its height is the step's end).
            Stumps s = parent.Stumps[runoutEnd != null && runoutEnd.Y > 0 ? 1 : 0];
            Vector3D a = Ball.Instance.PreviousPosition, b = Ball.Instance.Position;
            Vector3D c = a.Add(b.Sub(a).Multiply(b.Y != a.Y ? (s.Position.Y - a.Y) / (b.Y - a.Y) : 0));
            if (Ball.Instance.State == Ball.BallState.Thrown && tryRunout && Math.Sign(a.Y - s.Position.Y) != Math.Sign(b.Y - s.Position.Y) &&
                c.X >= s.Position.X && c.X <= s.Position.X + s.Width && b.Z <= s.Height)
            {
                end = s == parent.Stumps[0] ? 0 : 1;
                by = lastThrown < 9 ? parent.Fielder[lastThrown].Name : lastThrown == 9 ? parent.WicketKeeper.Name : parent.Bowler.Name;
            }
            else if (heldBy == 1 && keeperAtStumps && parent.WicketKeeper.Position.Sub(parent.Stumps[0].Position).Length() < 64)
            {
                end = 0;
                by = parent.WicketKeeper.Name;
            }
            else if (heldBy == 0 && bowlerAtStumps && parent.Bowler.Position.Sub(parent.Stumps[1].Position).Length() < 64)
            {
                end = 1;
                by = parent.Bowler.Name;
            }
            int idx = -1;
            for (int i = 0; i < 2 && end != -1; i++)
                if (parent.Batsman[i].Moving && (parent.Batsman[i].Velocity.Y < 0) == (end == 0))
                    idx = i;
            if (idx == -1)
                return false;
            parent.Stumps[end].Animation = "broken";
            WicketRunout(by, idx);
            return true;
        }

        /// <summary>
        /// The delivery, frame by frame: the ball and the players move in small steps, the batsman
        /// (human keys or the CPU) plays his stroke, bat, pad and fielders are checked, and the
        /// ball ends in the hand-offs the fragments hold: WicketLBW / WicketCaught (fall of
        /// wicket), GameStateBoundary, or NextBall (statistics, then ChooseDelivery).
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (paused)
                return;

            lastMS = ms;

            if (ao)
            {
                ao = false;
                // Quick simulation leaves the run-up at once: the ball is put in the bowler's hand
                // (20 ahead, at his height) here.
                if (parent.QuickSim)
                    Ball.Instance.Position = parent.Bowler.Position.Copy().Add(new Vector3D(0f, 20f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height));
                facing1 = parent.InningStatistics[parent.InningNumber].Facing;
                facing2 = (facing1 + 1) % 2;
                ofacing = facing1;
                ball = Ball.Instance;
                oldAggro = aggressiveness;
                deliverFrom = Ball.Instance.Position.Copy();
                CreateMenu();
                CreateMenu2();

                // Release: the pace the run-up used (ActualSpeed / 40 towards the batsman), across
                // to the aimed spot, and the upward speed the run-up's landing search found for a
                // computer bowler (a user's ball, which the search skips, and quick simulation, which
                // has none: straight down to the spot, a spinner's raised for the dip Ball.Update
                // gives his flight).
                PlayerDescription desc = PlayerDescriptionManager.Instance.ActiveBowlerDescription;
                float vy = -desc.ActualSpeed / 40f;
                float steps = vy != 0 ? (desc.ActualPosition.Y - Ball.Instance.Position.Y) / vy : 0;
                bool spinner = desc.Type == PlayerDescription.BowlerType.LegSpin || desc.Type == PlayerDescription.BowlerType.OffSpin;
                float toSpot = steps > 0 ? -Ball.Instance.Position.Z / steps + (spinner ? 0.00491f * Ball.Instance.CalculateDip() * steps : 0f) : 0f;
                Ball.Instance.Velocity = new Vector3D(steps > 0 ? (desc.ActualPosition.X - Ball.Instance.Position.X) / steps : 0f, vy, desc.VZ > -1000f && !parent.QuickSim && TeamManager.Instance.IsCPUBowling() ? desc.VZ : toSpot);
                Ball.Instance.State = Ball.BallState.Bowled;
                initVel = Ball.Instance.Velocity.Copy();

                // Quick simulation draws nothing, so ProcessVisual's clock stands still: each ball
                // takes its share of the day's 90 overs between the 9:30 start and the 18:00 close.
                if (parent.QuickSim)
                    MoveClock((18 * 3600 - (9 * 3600 + 30 * 60)) / (90 * 6f) / GameInstance.TIME_UPDATE);
            }

            if (parent.State.Count == 0 || parent.State.Peek() != this)
                return;

            if (!playedShot && Ball.Instance.State == Ball.BallState.Bowled)
            {
                if (TeamManager.Instance.IsCPUBatting() || parent.QuickSim)
                    ChooseCPUShot();
                else
                    ReadBattingKeys();
            }
            else if (hit && !TeamManager.Instance.IsCPUBatting() && SDL.Key(OptionsManager.Instance.KeyS))
            {
                forceRun = true;
            }

            int n = Math.Max(1, (int)Math.Ceiling(ms / 2f));
            float dt = ms / n;
            for (int i = 0; i < n; i++)
            {
                if (parent.Mode == GameInstance.GameMode.Test)
                    Ball.Instance.UpdateTest(false, dt, parent.BallAge, parent.Day, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, parent.Cloud != null ? parent.Cloud.CloudCover : 0f);
                else
                    Ball.Instance.Update(false, dt, parent.InningStatistics[parent.InningNumber].Over.Count, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, parent.Cloud != null ? parent.Cloud.CloudCover : 0f, parent.Mode);

                parent.Batsman[0].Update(dt, false);
                parent.Batsman[1].Update(dt, false);
                parent.Bowler.Update(dt, false);
                parent.WicketKeeper.Update(dt, false);
                parent.Umpires[0].Update(dt, false);
                parent.Umpires[1].Update(dt, false);
                parent.Stumps[0].Update(dt, false);
                parent.Stumps[1].Update(dt, false);
                for (int f = 0; f < parent.Fielders; f++)
                    parent.Fielder[f].Update(dt, true);

                if (!hit && playedShot && Ball.Instance.State == Ball.BallState.Bowled &&
                    ShotDescriptionManager.Instance.ShotList.ContainsKey(parent.Batsman[facing1].Animation) && IsValidHit())
                {
                    MakeHit();
                }

                // A pad hit that the umpire gives out ends the ball with the fall of wicket. The pad
                // boxes come from the batsman's 3D model, so without models (2D) there is no pad test.
                if (!hit && parent.Batsman[facing1].GetBoundingBox()[0] != null && CheckPad(dt) && CheckLBW())
                {
                    WicketLBW();
                    return;
                }

                // Missed and into the stumps (Width across from their Position, Height high): out
                // bowled, through the same fall of wicket as lbw.
                if (willHitStumps == -1 && !hit && Ball.Instance.Position.Y <= parent.Stumps[0].Position.Y)
                {
                    Vector3D b = Ball.Instance.Position;
                    willHitStumps = b.X >= parent.Stumps[0].Position.X && b.X <= parent.Stumps[0].Position.X + parent.Stumps[0].Width && b.Z <= parent.Stumps[0].Height ? 1 : 0;
                    if (willHitStumps == 1)
                    {
                        hitStumps = true;
                        parent.Stumps[0].Animation = "broken";
                        hitPadAt = b.Copy();
                        WicketLBW("b|");
                        return;
                    }
                }

                // Over the rope: the boundary state scores it. (ppr is the pitch's centre; a throw's
                // FindEnd moves pp to the thrower.)
                if (hit && !IsPointInsideEllipse(Ball.Instance.Position.X, Ball.Instance.Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, ppr.X, ppr.Y))
                {
                    StopAll();
                    SwitchState(true, new GameStateBoundary(hitPad, hitBody, edged, hit, ofacing, contactPoint, sshot, sshot2, isWide, isNoBall, offBat, runs, this));
                    return;
                }

                // Once the ball is past the bat or hit, the fielding side goes after it; a catch
                // hands over to the fall of wicket.
                if (hit || hitPad || Ball.Instance.Position.Y < parent.Batsman[facing1].Position.Y - 8)
                {
                    // A held ball is left to its holder (the collision search would find him
                    // touching it on every step and start his pick-up over again).
                    bool settled = Ball.Instance.State != Ball.BallState.Held && DoFielding(dt, true);
                    if (parent.State.Count == 0 || parent.State.Peek() != this)
                        return;
                    if (settled && heldBy != -1 && Ball.Instance.State != Ball.BallState.Held)
                        Ball.Instance.State = Ball.BallState.Held;
                    // A ball in someone's hands keeps no speed of its own (Update leaves a held ball
                    // alone, so the fielding look-aheads would follow a moving held ball forever).
                    if (heldBy != -1 && Ball.Instance.State == Ball.BallState.Held)
                        Ball.Instance.Stop();
                    // While the batsmen run, the holder (heldBy 0 the bowler, 1 the keeper, 2 + i
                    // fielder i) throws it in; Throw waits out his pick-up and throw animations.
                    if (running && !parent.QuickSim && heldBy != -1 && Ball.Instance.State == Ball.BallState.Held)
                        Throw(heldBy < 2 ? 10 - heldBy : heldBy - 2);
                    if (running && !parent.QuickSim && CheckRunout())
                        return;
                }

                // Nobody fields in practice (DoFielding) to end a run, so the batsmen stay in their
                // ground and a hit ball is dead once it comes to rest.
                if (hit && parent.IsPracticing == GameInstance.PracticeMode.None)
                    UpdateRunning(dt);

                UpdateReplays();
            }

            // The ball is dead once it is held or at rest and the batsmen are in their ground.
            if (!running && (Ball.Instance.State == Ball.BallState.Held || Ball.Instance.State == Ball.BallState.AtRest ||
                (!hit && Ball.Instance.Position.Y < parent.Stumps[0].Position.Y - 40)))
            {
                if (endTimer < 0)
                    endTimer = 0;
                endTimer += ms;
                if (endTimer > 30f)
                {
                    Ball.Instance.Recording = false;
                    NextBall();
                }
            }
        }
    }
}
