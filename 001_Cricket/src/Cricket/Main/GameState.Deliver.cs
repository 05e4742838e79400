/*
 * Decides leg-before-wicket outcomes for the current delivery and records the dismissal. CheckLBW
 * gates on mode, an umpire-adjusted probability and whether the ball's last path point lies in
 * line with the stumps, may turn an idle batsman into a leave or duck, then applies a settledness
 * roll; CheckInline repeats only the line test. WicketLBW builds the BallStatistics record, queues
 * commentary and replaces the state stack with a fall-of-wicket state, or switches back to
 * choosing a delivery in practice. Both checks pick the officiating umpire by the parity of the
 * over count.
 */
namespace Cricket.Main
{
    using System;
    using System.Collections.Generic;
    using System.Media;
    using Cricket.Utility.Maths;
    using Cricket.Main.GameObject;
    using GameEngine.Resources.Sound;
    
    public partial class GameStateDeliver :
        GameState
    {
        /// <summary>
        /// The how prefix starts Aux, which is followed by the stripped bowler name, so the default
        /// gives "lbw|" plus the bowler.
        /// </summary>
        void WicketLBW(string how = "lbw|")
        {
            parent.Batsman[facing1].Alpha = 0.1f;
            // Facing is set to facing1 here, so the ID and power reset below use facing1, while
            // Batsman and Intro use ofacing.
            parent.InningStatistics[parent.InningNumber].Facing = facing1;
            parent.Camera.Velocity = new Vector2D();

            if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                GameInstance.NOPLn(("MOVED: " + moved + " OFFSET: " + offset));

            // Play the out signal once from its first frame; AnimationDone is cleared so
            // completion can be detected afresh.
            parent.Umpires[0].Animation = "out_up";
            parent.Umpires[0].RepeatAnimation = false;
            parent.Umpires[0].AnimationDone = false;
            parent.Umpires[0].Frame = 0;

            BallStatistics bs = new BallStatistics();
            // The first true flag wins in this order: leading edge, top edge, bottom edge, inside
            // edge, edge; with none set the result is None.
            bs.BResult = (leadingEdge ? BallStatistics.BatResult.LeadingEdge : topEdged ? BallStatistics.BatResult.TopEdged : bottomEdged ? BallStatistics.BatResult.BottomEdged : insideEdge ? BallStatistics.BatResult.Inside : edged ? BallStatistics.BatResult.Edged : BallStatistics.BatResult.None);
            bs.SpeedOffBat = offBat;
            bs.Batsman = parent.Batsman[ofacing].Name;
            bs.Intro = parent.Bowler.Name + " to " + Strip(parent.Batsman[ofacing].Name) + ":" + UpdateIntro();
            bs.Shot = sshot;
            this.UpdateField(hitPadAt, ref bs);

            // In beach mode the dismissal scores as a bounce costing 5 runs instead of an out.
            bs.Result = parent.Mode == GameInstance.GameMode.Beach ? BallStatistics.BallResult.Bounced : BallStatistics.BallResult.Out;
            bs.Runs = parent.Mode == GameInstance.GameMode.Beach ? -5 : 0;
            bs.ID = parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name;
            bs.Aux = how + Strip(parent.Bowler.Name);
            bs.Speed = Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;

            // The pad contact point is flattened to ground level on a copy, so hitPadAt itself
            // keeps its height.
            Vector3D tmpHitPadAt = this.hitPadAt.Copy();
            tmpHitPadAt.Z = 0;
            GameObject.Ball.Instance.Distance = this.CalculateDistance(tmpHitPadAt);

            if (this.runs > 0 && this.edged == false)
                GameObject.Ball.Instance.Solid = true;

            // Only a real match records stamina, replays, commentary and the wicket states;
            // practice just resets and re-bowls.
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                UpdateStamina();
                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0;
                parent.Fade = 0;

                UpdateReplays();

                // Commentary is built once per innings slot: a non-null FieldDescr or a quick
                // simulation skips it.
                if (parent.IsPracticing == GameInstance.PracticeMode.None && !parent.QuickSim && parent.InningStatistics[parent.InningNumber].FieldDescr == null)
                {
                    Queue<string> cQueue = new Queue<string>();

                    if (parent.InningStatistics[parent.InningNumber].FieldDescr == null)
                        parent.InningStatistics[parent.InningNumber].FieldDescr = CommentaryManager.Instance.GetFieldingCommentary(this.runs, this.sshot.Trim(), true, bs.Aux, this.edged, cQueue);

                    UpdateCommentary(ref cQueue);
                    InningStatistics.TransformQueue(ref cQueue);

                    SoundManager.Instance.ClearQueue();

                    // Sound is queued only when commentary volume is above 0.01, but the old queue
                    // is cleared either way.
                    if (GameObject.OptionsManager.Instance.CommentaryVolume > 0.01f)
                        SoundManager.Instance.Queue(cQueue);
                }

                // Clearing first drops the delivery state, so the fall-of-wicket state becomes the
                // base of the new stack.
                parent.State.Clear();
                
                GameState g = new GameStateFallOfWicket(bs, ofacing, this);
                g.Parent = this.Parent;

                parent.State.Push(g);

                // With auto replay on, the replay state is pushed after the fall-of-wicket state,
                // ahead of it on the stack.
                if (OptionsManager.Instance.AutoReplay)
                {
                    g = new GameStateReplay(bs, this);
                    g.Parent = this.Parent;

                    parent.State.Push(g);
                }
            }
            else
            {
                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0;
                parent.Fade = 0;

                this.SwitchState(true, new GameStateChooseDelivery());
            }
        }

        /// <summary>
        /// The ball's final path point must lie in a window from the stump X minus m to the stump X
        /// plus 5 plus m. With an umpire, m = (1 - Lbw) / 5 * 3; for Lbw 0.5, m = 0.3, giving stump
        /// X - 0.3 to stump X + 5.3. Without an umpire, m is 0.
        /// </summary>
        public bool CheckInline()
        {
            // BowlPath needs at least one point; an empty path gives index -1.
            int len = GameObject.Ball.Instance.BowlPath.Count - 1;
            bool inline = false;
            if (GameObject.Ball.Instance.BowlPath[len].X >= parent.Stumps[0].Position.X -
                (this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2] != null
                    ? ((1 - GameObject.UmpireManager.Instance.UmpireList[this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2]].Lbw) / 5f) * 3f
                    : 0f))

                if (GameObject.Ball.Instance.BowlPath[len].X <= parent.Stumps[0].Position.X + 5f +
                    (this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2] != null
                        ? ((1 - GameObject.UmpireManager.Instance.UmpireList[this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2]].Lbw) / 5f) * 3f
                        : 0f))

                    inline = true;

            return inline;
        }

        /// <summary>
        /// Returns true only when the batsman should be given out lbw. The check runs at most once
        /// per delivery, and only once the ball is in line.
        /// </summary>
        public bool CheckLBW()
        {

            // Practice and beach games never produce an lbw.
            if (parent.IsPracticing != GameInstance.PracticeMode.None || parent.Mode == GameInstance.GameMode.Beach)
                return false;

            float Prob = this.GetLBWProb();

            // A higher umpire Lbw rating lowers the chance; a rating of 2 subtracts 2 / 5 * 0.05 =
            // 0.02.
            if (this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2] != null)
                Prob -= 
                    GameObject.UmpireManager
                          .Instance.UmpireList[this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2]].Lbw
                          / 5f * 0.05f;

            // The appeals ratio for this innings is subtracted as well.
            Prob -= 
                this.parent.InningStatistics[this.parent.InningNumber].GetAppealsRatio();

            int len = GameObject.Ball.Instance.BowlPath.Count - 1;
            bool inline = false;
            // Same in-line window as CheckInline.
            if (GameObject.Ball.Instance.BowlPath[len].X >= parent.Stumps[0].Position.X -
                (this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2] != null
                    ? ((1 - GameObject.UmpireManager.Instance.UmpireList[this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2]].Lbw) / 5f) * 3f
                    : 0f))

                if (GameObject.Ball.Instance.BowlPath[len].X <= parent.Stumps[0].Position.X + 5f +
                    (this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2] != null
                        ? ((1 - GameObject.UmpireManager.Instance.UmpireList[this.parent.OfficiatingUmpires[this.parent.InningStatistics[this.parent.InningNumber].Over.Count % 2]].Lbw) / 5f) * 3f
                        : 0f))

                    inline = true;

            if (!this.checkedLBW && (!this.hit || this.refer) && inline)
            {
                // Set before deciding, so a failed appeal cannot be retried on later calls for the
                // same delivery.
                this.checkedLBW = true;

                float Providence = 0.5f;
                bool goToDecider = false;

                float Tim = 0.0f;
                float HowSettled = 0.0f;

                // Timing is capped at 80, scaled to 0 to 1 and capped at 0.95: timing 60 gives
                // 0.75, and 100 gives 0.95.
                Tim = GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing;
                if (Tim > 80f)
                    Tim = 80.0f;
                Tim /= 80f;
                if (Tim > 0.95f)
                    Tim = 0.95f;

                HowSettled = Tim;

                // When the batsman is not running, a base pose, or a non-shot animation without
                // "run", becomes a deliberate leave.
                if (!this.running && !this.runningBack)
                {
                    if (parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation.ToLower().IndexOf("base") != -1
                        || !Cricket.Main.GameObject.ShotDescriptionManager.Instance.ShotList.ContainsKey(parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation)
                        && (parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation.ToLower().IndexOf("run") == -1))
                    {
                        parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].state = Player.PlayerState.Hitting;
                        parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].subState = Player.PlayerSubState.ShotLeave;
                        // A ball at height 20 or more that is not spinning draws a duck instead of
                        // a leave.
                        if (GameObject.Ball.Instance.Position.Z >= 20 && this.spin == false)
                            parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation = "duck";
                        else
                            parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation = "leave";

                        this.locked = 0;
                    }

                    // IsValidHit decides whether the settledness roll below applies.
                    goToDecider = IsValidHit();
                }

                // Prob plus a tenth of bowlBias must reach 0.5, and no-balls and free hits are
                // exempt. With the roll active, NextDouble must exceed HowSettled * (0.9 +
                // GetSettled() * 0.1): HowSettled 0.75 and GetSettled 0.5 give a threshold of
                // 0.7125, so about 29% of rolls give out.
                if ((parent.Mode != GameInstance.GameMode.Beach && (!this.hit || this.refer) && (!this.isNoBall && !this.isFreehit)
                    && (Prob + this.bowlBias * 0.1f >= Providence) && !(goToDecider && !(r.NextDouble() > (HowSettled * (0.9f + GetSettled() * 0.1f))))))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
