/*
 * Settles the end of a delivery for the deliver game state. NextBall handles a ball that ended
 * without a caught dismissal: it first offers a pending lbw review, then builds a BallStatistics
 * record (edge type, runs, extras, free hit), records it and switches to choosing the next
 * delivery. CheckWicket decides whether a catch stands and calls WicketCaught, which records the
 * out, credits the catch, queues commentary and pushes the fall-of-wicket state. The catch
 * decision uses a distance-based faint measure and the referral dialogs. Referral counters in
 * InningStatistics use index 0 for the batting side and index 1 for the bowling side, as the
 * dialog texts pair them. ReturnAll and ReturnFielders send fielders home, and GetSpeed scales
 * their walking speed by difficulty.
 */
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;
using GameEngine.Resources;
using GameEngine.Resources.Sound;

using Utility.Graphics;

using Environment = System.Environment;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cricket.Main
{
    public partial class GameStateDeliver : GameState
    {
        /// <summary>
        /// Puts fielders straight back by assigning OriginalPosition.Copy() to Position, with no
        /// MoveTo walk. NextBall calls it before it builds the ball record.
        /// </summary>
        public void ReturnAll()
        {
            for (Int32 a = 0; a < parent.Fielders; a++)
            {
                // IndexOf is a substring test, so any animation name containing "div", "pick" or
                // "catch" counts, not only exact names. A fielder in such an animation keeps its
                // current place.
                if (parent.Fielder[a].Animation.IndexOf("div") == -1 && 
                    parent.Fielder[a].Animation.IndexOf("pick") == -1 && 
                    parent.Fielder[a].Animation.IndexOf("catch") == -1)
                    parent.Fielder[a].Position = parent.Fielder[a].OriginalPosition.Copy();
            }
        }
        
        /// <summary>
        /// Walks fielders home through MoveTo instead of placing them. It skips the nominated and
        /// boundary-nominated fielders, the fielder at idx (the default -1 matches no index), any
        /// fielder whose animation contains "div", and any fielder named in dived.
        /// </summary>
        public void ReturnFielders(int idx = -1)
        {
            for (Int32 a = 0; a < parent.Fielders; a++)
            {
                if (nominated != a && boundaryNominated != a && idx != a && parent.Fielder[a].Animation.IndexOf("div") == -1 && !dived.Contains(parent.Fielder[a].Name))
                {
                    // heldBy stores a fielder's index plus 2, as WicketCaught sets it (0 is the
                    // keeper, 1 the bowler). So this skips the fielder holding the ball while
                    // Ball.State is Held.
                    if (nominated != a && boundaryNominated != a && (Ball.Instance.State != Ball.BallState.Held || heldBy != 2 + a))
                    {
                        // A fielder marked true in attacked and still moving keeps its current
                        // run. Every other fielder is reset to Waiting, facing north, and sent
                        // home.
                        if ((!attacked.ContainsKey(parent.Fielder[a].Name) || !attacked[parent.Fielder[a].Name] || !parent.Fielder[a].Moving))
                        {
                            parent.Fielder[a].state = Player.PlayerState.Waiting;
                            parent.Fielder[a].subState = Player.PlayerSubState.DirectionNorth;
                        
                            // Speed is FieldSpeed * (1 + GetSpeed). At difficulty 0, GetSpeed is
                            // 0.75, so a FieldSpeed of 2 gives 2 * 1.75 = 3.5.
                            parent.Fielder[a].MoveTo(lastMS, parent.Fielder[a].OriginalPosition,
                                PlayerDescriptionManager.Instance.List[parent.Fielder[a].Name].FieldSpeed * (1.0f + GetSpeed),
                                parent.Mode);
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// Splits only at the first lower-to-upper boundary and lowercases both halves. "SquareLeg"
        /// gives "square leg", and "LongOffDeep" gives "long offdeep". With no boundary the whole
        /// text is lowercased. An empty string returns empty, and a null txt throws at txt.Length.
        /// </summary>
        private System.String SplitCamelCaps(System.String txt)
        {
            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("SPLIT-CAMEL: " + txt);

            Int32 splitPos = -1;
            // Starting at 1 keeps txt[a - 1] inside the string.
            for (Int32 a = 1; a < txt.Length; a++)
            {
                if (Char.IsLower(txt[a - 1]) && Char.IsUpper(txt[a]))
                {
                    splitPos = a;
                    break;
                }
            }

            if (splitPos == -1)
            {
                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn("RESULT: " + txt.ToLower());
                return txt.ToLower();
            }

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("RESULT: " + txt.Substring(0, splitPos).ToLower() + " " + txt.Substring(splitPos).ToLower());
            return txt.Substring(0, splitPos).ToLower() + " " + txt.Substring(splitPos).ToLower();
        }

        /// <summary>
        /// Returns an empty string. NextBall and WicketCaught append it after the colon of
        /// bs.Intro, so the intro ends with ":".
        /// </summary>
        private System.String UpdateIntro()
        {
            return "";
        }
        
        private System.String UpdateIntro2()
        {
            return "";
        }
        
        /// <summary>
        /// Ends a delivery that was not a caught dismissal. It resolves an lbw review, builds and
        /// records the ball, then hands control to GameStateChooseDelivery. In practice mode it
        /// skips AddBall and the auto replay.
        /// </summary>
        private void NextBall()
        {
            // A review of an lbw not-out is offered only when allowLBW is set, lbwProb is positive
            // and the bowling side (index 1) still has referrals.
            if (allowLBW && (lbwProb > 0) && parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] > 0)
            {
                // A CPU bowling side always reviews. The dialog is built with false and its Show
                // result is ignored, and the referral is also written into the commentary.
                if (TeamManager.Instance.IsCPUBowling())
                {
                    parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                    
                    if (OptionsManager.Instance.IsPCPL)
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("[event]The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out lbw. " + TeamManager.Instance.BowlingTeam + " requests a referral.[/event]");
                    else
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("-- The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out lbw. " + TeamManager.Instance.BowlingTeam + " requests a referral.");

                    parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                    GameStateModalDialog gsmd = new GameStateModalDialog(
                        "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out lbw. " + TeamManager.Instance.BowlingTeam + " requests a referral.", false);
                    gsmd.Parent = Parent;
                    gsmd.Show();
                    // A true CheckUDRS_LBW overturns the not-out: it counts a success, calls
                    // WicketLBW and returns before any normal ball record. A false result costs
                    // one referral and counts one failure.
                    if (!CheckUDRS_LBW(false))
                    {
                        parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] -= 1;
                        parent.InningStatistics[parent.InningNumber].ReferralsFailed[(Int32)1] += 1;
                    }
                    else
                    {
                        parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[(Int32)1] += 1;
                        WicketLBW();
                        return;
                    }
                }
                else
                {
                    GameStateModalDialog gsmd = new GameStateModalDialog(
                        "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out lbw. " + TeamManager.Instance.BowlingTeam + " has " + parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] + " referrals left. Would you like to review it?", true);
                    gsmd.Parent = Parent;
                    // For a human bowling side, the review runs only if Show returns true for the
                    // yes/no dialog built with true.
                    if (gsmd.Show())
                    {
                        if (!CheckUDRS_LBW(false))
                        {
                            parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] -= 1;
                            parent.InningStatistics[parent.InningNumber].ReferralsFailed[(Int32)1] += 1;
                        }
                        else
                        {
                            parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[(Int32)1] += 1;
                            WicketLBW();
                            return;
                        }   
                    }
                }
            }

            // Stops any queued commentary audio when commentary volume is above 0.1, so older
            // lines do not carry into the next ball.
            if (OptionsManager.Instance.CommentaryVolume > 0.1 && SoundManager.Instance.AnyQueued)
                SoundManager.Instance.ClearQueue();

            Ball.Instance.State = Ball.BallState.None;

            ReturnAll();
            UpdateStamina();
            
            // A delivery flagged both wide and no-ball is scored as a no-ball only. Clearing
            // isWide keeps the wide branch below from running.
            if (isWide && isNoBall)
                isWide = false;

            // For a multi-word bowler name, the first word is cut to its initial, so "Abc Def"
            // becomes "A Def". A one-word name is used whole.
            String[] bowlerName = parent.Bowler.Name.Split(' ');
            String bowlerComment = "";

            if (bowlerName.Length > 1)
            {
                bowlerComment = bowlerName[0][0] + "";
                
                for (Int32 a = 1; a < bowlerName.Length; a++)
                    bowlerComment += " " + bowlerName[a];
            }
            else
                bowlerComment = parent.Bowler.Name;
            

            // Name parts after the first word of the batsman at ofacing are appended to
            // bowlerComment, each after a space.
            String[] batter2Name = parent.Batsman[ofacing].Name.Split(' ');

            if (batter2Name.Length > 1)
            {
                String.Concat(batter2Name[0][0]);

                for (Int32 a = 1; a < batter2Name.Length; a++)
                    bowlerComment += " " + batter2Name[a];
            }
            else
                String.Concat(parent.Batsman[ofacing].Name);

            BallStatistics bs = new BallStatistics();
            // The first true flag wins, in the order leading, top, bottom, inside, then plain
            // edge. With topEdged and edged both set the result is TopEdged, and with none set it
            // is Middled.
            bs.BResult = leadingEdge ? BallStatistics.BatResult.LeadingEdge :
                         topEdged ? BallStatistics.BatResult.TopEdged :
                         bottomEdged ? BallStatistics.BatResult.BottomEdged :
                         insideEdge ? BallStatistics.BatResult.InsideEdge :
                         edged ? BallStatistics.BatResult.Edged : BallStatistics.BatResult.Middled;
            bs.SpeedOffBat = offBat;
            // bs.Batsman and the intro use the player at ofacing, while bs.ID takes facing1's
            // name.
            bs.Batsman = parent.Batsman[ofacing].Name;
            bs.Shot = sshot;
            bs.ID = parent.Batsman[facing1].Name;
            
            bs.Intro = parent.Bowler.Name + " to " + Strip(parent.Batsman[ofacing].Name) + ":" + UpdateIntro();
            
            // Uses the pick-up point when the ball was fielded, otherwise the ball's current
            // position. bs goes by ref, so UpdateField can fill in the record.
            UpdateField(pickedUp != null ? pickedUp : Ball.Instance.Position, ref bs);

            bs.Speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;

            // Solid is set only when runs were scored and the edged flag is clear. A leading edge
            // with edged unset still counts.
            if (runs > 0 && !edged)
                Ball.Instance.Solid = true;
            
            if (runs > 0)
            {
                // Runs without bat contact become extras. For example, runs 2 with hit false and
                // hitPad true records a LegBye worth 2. With zero runs the result is Dot and
                // bs.Runs is left unset.
                bs.Result = hit ? BallStatistics.BallResult.Default :
                            (hitPad || hitBody) ? BallStatistics.BallResult.LegBye :
                                                  BallStatistics.BallResult.Bye;
                bs.Runs = runs;

                switch (runs)
                {
                    case ( 1) : { break; }
                    case ( 2) : { break; }
                    case ( 3) : { break; }
                }
            }
            else
                bs.Result = BallStatistics.BallResult.Dot;


            // Wide overrides the run result, and the next ball's free hit copies isFreehit.
            if (isWide)
            {
                bs.Result = BallStatistics.BallResult.Wide;
                Ball.Instance.FreeHit = isFreehit;
            }

            // NoBall overrides any earlier result but keeps bs.Runs. Outside Test mode, the next
            // ball is a free hit only when the ball was neither waist-high nor head-high.
            if (isNoBall)
            {
                bs.Result = BallStatistics.BallResult.NoBall;
                Ball.Instance.FreeHit = parent.Mode != GameInstance.GameMode.Test && !waistHigh && !headHigh;
                parent.AddMessage("NO BALL", new Colour(0.0f, 0.0f, 1.0f, 0.75f), 5);
            }

            // Test mode never carries a free hit, and this also overrides the value set in the
            // wide branch.
            if (parent.Mode == GameInstance.GameMode.Test)
                Ball.Instance.FreeHit = false;

            bs.IsNoBall = isNoBall;

            // Flattening pickedUp to the ground before CalculateDistance changes that vector
            // itself, not a copy.
            if (pickedUp != null)
            {
                pickedUp.Z = 0;
                Ball.Instance.Distance = CalculateDistance(pickedUp);
            }

            // The facing batsman gains 0.01 stamina and the other gains 0.025. (Facing + 1) % 2
            // maps 0 to 1 and 1 to 0.
            parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Stamina += 0.01f;

            parent.Batsman[(parent.InningStatistics[parent.InningNumber].Facing + 1) % 2].Stamina += 0.025f;

            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                UpdateReplays();
                UpdateStamina();

                // The ball is added to the innings with a mode factor of 0.975 in Test and 0.5
                // otherwise, along with this state for its use.
                parent.InningStatistics[parent.InningNumber].AddBall(bs, ofacing, parent.Mode == GameInstance.GameMode.Test ? 0.975f : 0.5f, parent, this);

                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0.0f;
                
                parent.Fade = 0.0f;

                // Power and Fade are reset before the switch, so the next delivery starts from
                // zero.
                SwitchState(true, new GameStateChooseDelivery());

                // An automatic replay is pushed after the switch when four or more runs came off
                // the ball or a catch was dropped, and only if AutoReplay is on.
                if ((bs.Runs > 3 || dropped) && OptionsManager.Instance.AutoReplay)
                {
                    GameState state = new GameStateReplay(bs, this);
                    state.Parent = Parent;
                    parent.State.Push(state);
                }
            }
            else
            {
                // In practice mode the ball is not added to InningStatistics, but replays, power
                // and fade still update.
                UpdateReplays();
                
                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0.0f;
                parent.Fade = 0.0f;

                SwitchState(true, new GameStateChooseDelivery());
            }
            

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn("\nCOMMENT: " + bs.Intro + "\n");
        }

        /// <summary>
        /// Records a caught dismissal and moves to the fall-of-wicket state. bc.Index 0 to 8 is a
        /// fielder, 9 is the wicket keeper and 10 is the bowler. heldBy is set to match, as
        /// ReturnFielders reads it.
        /// </summary>
        private void WicketCaught(BallCollision bc)
        {
            String name = "";
            String name2 = "";

            Ball.Instance.State = Ball.BallState.Held;

            if (bc.Index < 9)
            {   
                name = parent.Fielder[bc.Index].Name;
                name2 = name;

                heldBy = bc.Index + 2;
            }
            else if (bc.Index == 9)
            {
                name2 = parent.WicketKeeper.Name;
                // The keeper's scorecard name gets a "+" prefix. name2 keeps the plain name for
                // the PlayerDescriptionManager lookup.
                name = "+" + parent.WicketKeeper.Name;

                heldBy = 0;
            }
            else if (bc.Index == 10)
            {
                name = parent.Bowler.Name;
                name2 = name;

                heldBy = 1;
            }

            // Facing is set to facing1 before the record is built, so bs.ID and the power reset
            // below use that batsman.
            parent.InningStatistics[parent.InningNumber].Facing = facing1;
            BallStatistics bs = new BallStatistics();
            bs.BResult = leadingEdge ? BallStatistics.BatResult.LeadingEdge :
                         topEdged ? BallStatistics.BatResult.TopEdged :
                         bottomEdged ? BallStatistics.BatResult.BottomEdged :
                         insideEdge ? BallStatistics.BatResult.InsideEdge :
                         edged ? BallStatistics.BatResult.Edged : BallStatistics.BatResult.Middled;
            bs.SpeedOffBat = offBat;
            bs.Batsman = parent.Batsman[ofacing].Name;
            bs.Shot = sshot;
            
            bs.Intro = parent.Bowler.Name + " to " + Strip(parent.Batsman[ofacing].Name) + ":" + UpdateIntro();
            UpdateField(Ball.Instance.Position, ref bs);

            // In Beach mode a catch is recorded as a NoBall worth -5 runs instead of an Out.
            // Otherwise the result is Out with the runs taken.
            bs.Result = parent.Mode == GameInstance.GameMode.Beach ? BallStatistics.BallResult.NoBall : BallStatistics.BallResult.Out;
            bs.Runs = parent.Mode == GameInstance.GameMode.Beach ? -5 : runs;
            bs.ID = parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name;
            bs.Speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;

            if (runs > 0 && !edged)
                Ball.Instance.Solid = true;

            // Plays the umpire's "out_up" animation once, from frame 0.
            parent.Umpires[0].Animation = "out_up";
            parent.Umpires[0].RepeatAnimation = false;
            parent.Umpires[0].AnimationDone = false;
            parent.Umpires[0].Frame = 0;
            
            // A catch by anyone other than the bowler gives "c|fielder|b|bowler". A
            // caught-and-bowled gives "c & b|bowler". The catch is credited to name2 or to the
            // bowler.
            if (name.CompareTo(parent.Bowler.Name) != 0)
            {
                bs.Aux = "c|" + Strip(name) + "|b|" + Strip(parent.Bowler.Name);
                PlayerDescriptionManager.Instance.List[name2].Catches += 1;
            }
            else
            {
                bs.Aux = "c & b|" + Strip(parent.Bowler.Name);
                PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Catches += 1;
            }
            

            // When pickedUp is set, pickVec is that same vector, so zeroing Z also changes
            // pickedUp.
            Vector3D pickVec = pickedUp == null ? Ball.Instance.Position.Copy() : pickedUp;
            pickVec.Z = 0.0f;

            Ball.Instance.Distance = CalculateDistance(pickVec);

            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                UpdateStamina();
                
                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0.0f;
                parent.Fade = 0.0f;

                UpdateReplays();
                
                // Fielding commentary is built only outside quick simulation and only while the
                // innings' FieldDescr is still null. The audio lines pass through UpdateCommentary
                // and TransformQueue before replacing the sound queue.
                if (parent.IsPracticing == GameInstance.PracticeMode.None && !parent.QuickSim && parent.InningStatistics[parent.InningNumber].FieldDescr == null)
                {
                    Queue<String> audios = new Queue<string>();
                    parent.InningStatistics[parent.InningNumber].FieldDescr = CommentaryManager.Instance.GetFieldingCommentary(runs, sshot.Trim(), true, bs.Aux, edged, audios);
                    
                    UpdateCommentary(ref audios);
                    InningStatistics.TransformQueue(ref audios);
                    
                    SoundManager.Instance.ClearQueue();
                    
                    // Audio is queued only when commentary volume is above 0.01. Otherwise the
                    // queue stays cleared.
                    if (OptionsManager.Instance.CommentaryVolume > 0.01f)
                        SoundManager.Instance.Queue(audios);
                }

                // The state stack is cleared so nothing from the delivery remains. The
                // fall-of-wicket state is pushed first and the optional replay on top of it.
                parent.State.Clear();

                GameState state = new GameStateFallOfWicket(bs, ofacing, this);
                state.Parent = Parent;
                parent.State.Push(state);

                if (OptionsManager.Instance.AutoReplay)
                {
                    GameState replayState = new GameStateReplay(bs, this);
                    replayState.Parent = Parent;
                    parent.State.Push(replayState);
                }
            }
            else
            {
                UpdateReplays();
                
                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = 0.0f;
                parent.Fade = 0.0f;

                SwitchState(true, new GameStateChooseDelivery());
            }
        }
        
        /// <summary>
        /// Difficulty factor taken from the career difficulty or the options level, cast to an
        /// integer. Level 0 gives 0.75 and level 4 gives (1 + 4/40) * 0.75 = 0.825.
        /// </summary>
        public float GetSpeed
        {
            get
            {
                var diffLevel = (Int32) (parent.IsCareer ? ((OptionsManager.DifficultyLevel) parent.careerDifficulty) : OptionsManager.Instance.Level);
                
                return (1.0f + diffLevel  / 40.0f) * 0.75f;
            }
        }

        /// <summary>
        /// Faint measure from the horizontal (X, Z) gap between hitVec and faintVec. It is 1 - d *
        /// 10 * (1 + skill/100) plus the innings appeals ratio. With d = 0.05 and skill 50 that is
        /// 1 - 0.75 = 0.25 plus the ratio. The value is not clamped and is 0 when there was no
        /// faint or no hitVec.
        /// </summary>
        public float GetFaintProb()
        {
            var faintProb = 0.0f;

            if (faint && hitVec != null)
            {
                var signal = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100.0f;

                var c = hitVec.Sub(faintVec);
                
                var d = (Single) Math.Sqrt(c.X * c.X + c.Z * c.Z);
                faintProb = 1.0f - d  * 10.0f * (1.0f + signal);

                faintProb += parent.InningStatistics[parent.InningNumber].GetAppealsRatio();

                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn("DIFF: " + c + " P(FAINT) = " + faintProb);
            }

            return faintProb;
        }

        /// <summary>
        /// Same measure as GetFaintProb but without bowler skill. It returns true only when
        /// wasCaught and faint are set and r.NextDouble() exceeds faintProb. For example, d = 0.02
        /// gives 0.8 plus the appeals ratio.
        /// </summary>
        private bool CheckFaint()
        {
            var faintProb = 0.0f;

            if (faint && hitVec != null)
            {
                var c = hitVec.Sub(faintVec);
                
                var d = (Single) Math.Sqrt(c.X * c.X + c.Z * c.Z);
                faintProb = 1.0f - d  * 10.0f;

                faintProb += parent.InningStatistics[parent.InningNumber].GetAppealsRatio();

                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn("DIFF: " + c + " P(FAINT) = " + faintProb);
            }
            
            return wasCaught && faint && r.NextDouble() > faintProb;
        }

        /// <summary>
        /// Decides whether a catch stands. It returns true once a latched clean catch is judged
        /// while the ball is in the air, and false otherwise.
        /// </summary>
        private bool CheckWicket(BallCollision bc)
        {
            var faintProb = 0.0f;
            
            if (faint && hitVec != null)
            {
                Vector3D c = hitVec.Sub(faintVec);
            
                Single d = (Single) Math.Sqrt(c.X * c.X + c.Z * c.Z);
                // The sign is the reverse of GetFaintProb: a wider gap gives a larger value, and
                // the appeals ratio is subtracted. With d = 0.01 and ratio 0.2 the value is -0.1,
                // so the catch is judged not out. With d = 0.03 it is 0.1, so the catch stands.
                faintProb = d * 10.0f;

                faintProb -= parent.InningStatistics[parent.InningNumber].GetAppealsRatio();

                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn("DIFF: " + c + " P(FAINT) = " + faintProb);
            }
            
            // Only the first clean catch is latched. It must not be dropped, bounced, a no-ball or
            // a free hit, and caughtBy must still be empty. wasCaught changes only when the
            // catching index differs from the stored catchIdx.
            if (bc.Caught && !dropped && !Ball.Instance.Bounced && !isNoBall && !isFreehit && caughtBy == null)
            {

                if (catchIdx != bc.Index)
                    wasCaught = bc.Caught;

                caughtBy = bc;
                catchIdx = bc.Index;
            }

            // The catch is judged only while the ball is above the ground and has not bounced.
            if (caughtBy != null && Ball.Instance.Position.Z > 0.0f && !Ball.Instance.Bounced && !isNoBall && !isFreehit)
            {
                var caught = !faint || faintProb >= 0.0f;

                // When the bowling side is human or managed, an upheld catch returns true at once,
                // without a review, without WicketCaught and without setting notOut.
                if (caught && (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling()))
                    return true;

                // Without referred, the batting side (index 0) may review an out given on a faint.
                // With referred set, the bowling side (index 1) may review instead.
                if (!referred)
                {
                    if (caught && faint)
                    {
                        if (TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting() && parent.InningStatistics[parent.InningNumber].ReferralsLeft[0] > 0)
                        {
                            var batTiming = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Timing / 100.0f;
                            
                            // The chance of a CPU review grows with the batsman's timing and with
                            // wickets down. Timing 80 with 4 wickets gives 0.8 * (0.5 + 0.2) =
                            // 0.56. A review is requested only when faintProb is below 0.175.
                            var prob = batTiming * (0.5f + ((parent.InningStatistics[parent.InningNumber].Wickets / 10.0f) * 0.5f));

                            if (r.NextDouble() < prob && faintProb < 0.175f)
                            {
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("");

                                if (OptionsManager.Instance.IsPCPL)
                                    parent.InningStatistics[parent.InningNumber].Commentary.Add("[event]The umpire has adjudged " + parent.Batsman[facing1].Name + " to be out caught. " + TeamManager.Instance.BattingTeam + " requests a referral.[/event]");
                                else
                                    parent.InningStatistics[parent.InningNumber].Commentary.Add("-- The umpire has adjudged " + parent.Batsman[facing1].Name + " to be out caught. " + TeamManager.Instance.BattingTeam + " requests a referral.");

                                parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                                
                                GameStateModalDialog gsmd = new GameStateModalDialog(
                                    "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be out caught. " + TeamManager.Instance.BattingTeam + " requests a referral.", false);
                                gsmd.Parent = Parent;
                                gsmd.Show();
                                
                                // On this CPU-batting path a false CheckUDRS_Caught overturns the
                                // catch and counts the review as successful. A true result keeps
                                // the out and costs a referral.
                                if (!CheckUDRS_Caught())
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[0]++;
                                    caught = false;
                                }
                                else
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsLeft[0]--;
                                    parent.InningStatistics[parent.InningNumber].ReferralsFailed[0]++;
                                }
                            }
                        }
                        else if ((!TeamManager.Instance.IsCPUBatting() || TeamManager.Instance.IsManagedBatting()) && parent.InningStatistics[parent.InningNumber].ReferralsLeft[0] > 0)
                        {
                            GameStateModalDialog gsmd = new GameStateModalDialog(
                                "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be out caught. " + TeamManager.Instance.BattingTeam + " has " + parent.InningStatistics[parent.InningNumber].ReferralsLeft[0] + " referrals left. Would you like to review it?", true);
                            gsmd.Parent = Parent;

                            // The outcomes are the reverse of the bowling-side review paths here. A false
                            // CheckUDRS_Caught counts as a successful review and overturns the
                            // catch, and a true result costs the batting side a referral.
                            if (gsmd.Show())
                            {
                                if (!CheckUDRS_Caught())
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[0]++;
                                    caught = false;
                                }
                                else
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsLeft[0]--;
                                    parent.InningStatistics[parent.InningNumber].ReferralsFailed[0]++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling() && parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] > 0)
                    {
                        var batTiming = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Timing / 100.0f;
                        
                        var prob = batTiming * (0.5f + ((parent.InningStatistics[parent.InningNumber].Wickets / 10.0f) * 0.5f));

                        // The CPU bowling side reviews only on a faint with faintProb above 0.175,
                        // using the same timing-based chance.
                        if (r.NextDouble() < prob && faintProb > 0.175f && faint)
                        {
                            parent.InningStatistics[parent.InningNumber].Commentary.Add("");

                            if (OptionsManager.Instance.IsPCPL)
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("[event]The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out caught. " + TeamManager.Instance.BowlingTeam + " requests a referral.[/event]");
                            else
                                parent.InningStatistics[parent.InningNumber].Commentary.Add("-- The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out caught. " + TeamManager.Instance.BowlingTeam + " requests a referral.");
                            parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                            
                            GameStateModalDialog gsmd = new GameStateModalDialog(
                                "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out caught. " + TeamManager.Instance.BowlingTeam + " requests a referral.", false);
                            gsmd.Parent = Parent;
                            gsmd.Show();

                            // For the bowling side, a true CheckUDRS_Caught turns the decision
                            // into a catch and counts a success. A false result costs one referral
                            // and counts one failure.
                            if (!CheckUDRS_Caught())
                            {
                                parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] -= 1;
                                parent.InningStatistics[parent.InningNumber].ReferralsFailed[(Int32)1] += 1;
                            }
                            else
                            {
                                parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[(Int32)1] += 1;
                                caught = true;
                            }
                        }
                    }
                    else if (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
                    {
                        // For a human or managed bowling side, the dialog is offered only while
                        // referrals remain, and the review runs only if Show returns true.
                        if (parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] > 0)
                        {
                            GameStateModalDialog gsmd = new GameStateModalDialog(
                                "", "The umpire has adjudged " + parent.Batsman[facing1].Name + " to be not out caught. " + TeamManager.Instance.BowlingTeam + " has " + parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] + " referrals left. Would you like to review it?", true);
                            gsmd.Parent = Parent;

                            if (gsmd.Show())
                            {
                                if (!CheckUDRS_Caught())
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsLeft[(Int32)1] -= 1;
                                    parent.InningStatistics[parent.InningNumber].ReferralsFailed[(Int32)1] += 1;
                                }
                                else
                                {
                                    parent.InningStatistics[parent.InningNumber].ReferralsSuccessful[(Int32)1] += 1;
                                    caught = true;
                                }
                            }
                        }
                    }
                }

                // notOut is reset to 0 on every judged catch and set to -1 when the catch stands.
                notOut = 0;

                if (caught)
                {
                    if (TeamManager.Instance.IsCPUBowling())
                        parent.Bowler.SubState = r.NextDouble() > 0.5 ? Player.PlayerSubState.WTrigger1 : Player.PlayerSubState.WTrigger2;


                    notOut = -1;
                
                    // The umpire is chosen by Over.Count % 2, so the two officiating umpires
                    // alternate by over. The wicket is recorded when r.NextDouble() is below that
                    // umpire's Noball / 5 (Noball 1 gives 0.2) or CheckUDRS_NoBall returns false.
                    // True is returned either way.
                    if (r.NextDouble() < Cricket.Main.GameObject.UmpireManager.Instance.UmpireList[parent.OfficiatingUmpires[parent.InningStatistics[parent.InningNumber].Over.Count % 2]].Noball / 5.0f || !CheckUDRS_NoBall())
                        WicketCaught(bc);
                    
                    return true;
                }
            }
            // Reached when no catch is latched, or the ball is grounded, has bounced, or was a
            // no-ball or free hit.
            return false;
        }
    }
}
