/*
 * Part of the delivery game state: public and private fields hold the per-ball flags, positions
 * and timers, and helper methods read the shared Ball, player-description and shot-description
 * singletons together with the parent game instance. UpdateCommentary turns several inputs into
 * tagged values passed to InningStatistics.UpdateQueue: the bowler's delivery type, the bowling
 * and batting hands, the bounce or hit point, and the bounce length. IsValidHit tests the ball's
 * position against a box built from the current shot's description and the batter's timing and
 * height. The angle helpers, HitAt, BallCloseToPitch and ManagedBuffer are small lookups over the
 * same shared objects. facing1 must index a batter and r must hold a generator before the
 * commentary and hit checks run.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Cricket.Main;
using Cricket.Main.GameObject;
using Resources.Models;
using Cricket.Utility.Maths;
using System.Linq;
using Cricket.Utility;

namespace Cricket.Main
{
    public partial class GameStateDeliver : GameState
    {
        private float px1, px2;
        private bool allowLBW;
        private float lbwProb;
        private bool bouncedOn;
        public bool readjust, showedSpeed, wasOverthrown;
        public int relayCount;
        public float horizVelocityAtBounce;
        public bool ran;
        public Vector3D predictedPosition;
        public float batY;
        public bool keeperChase;
        public DateTime lastFieldCheckTime;
        public float recheck, runRecheck;
        public bool touched;
        public bool waistHigh, headHigh;
        public bool keeperAtStumps, bowlerAtStumps;
        public GameObject.Splash puff;
        public Vector3D aim;
        public List<string> dazed, dived;
        public Dictionary<string, int> dazeTime;
        public bool back;
        public Vector3D contactPoint;
        public float timer;
        /// <summary>
        /// Random source that UpdateCommentary reads to vary its wording. It is used without a null
        /// check, so it has to be assigned before commentary is built.
        /// </summary>
        public MersenneTwister r;

        /// <summary>
        /// facing1 indexes parent.Batsman. It picks the batter whose name, hand, timing, height and
        /// position are read by the commentary, the hit test and ManagedBuffer.
        /// </summary>
        public int facing1, facing2, ofacing;
        public bool run;
        public int runs;
        public bool checkedMoveOut, checkedHeight;
        private bool makeRun, makeRunBack, makeShot;
        public GameObject.Ball ball;
        public bool atStumps1, atStumps2;
        public bool passed;
        
        public Vector3D finalPos;

        public bool hit, hitPad, didHit, hitBody, goodBouncer, hitStumps;
        public int lastNominated;
        public bool toStatic;
        private GameObject.Player.PlayerState prevBatState;
        public int nominated;
        public bool stumping, running, didRun;
        public int boundaryNominated;
        public bool forceRun, forceRunBack, runningBack;
        public Vector3D impact1, impact2;

        public Vector3D thrownTo;
        public Vector3D pickedUp;
        public bool sprinted;

        public bool backFoot;
        public int keyPressed;
        public bool checkHit;
        public float power;
        public bool bInPlace, kInPlace;
        public Vector3D ballDst;
        public float aggressiveness;
        public bool picked, dropped;
        public int lastThrown, thrownBy;
        public Vector3D thrownFrom;
        public int lastThrownTo;
        public bool chip, toLoft;
        public bool thrown, thrownToKeeper, selectShot, thrownToBowler;
        public Dictionary<string, bool> inPlace, attacked;
        public float lateness;
        public bool landed;
        public bool mishit, checkPadResult;
        public bool check, check2, check3;
        public bool shifted;
        public int xOfs;
        /// <summary>
        /// Exact, case-sensitive matches on cut, late_cut, upper_cut, hook and pull count as
        /// back-foot shots, and so does any shot name containing "back", such as "back_defense". A
        /// null shot fails every equality test and then throws at IndexOf.
        /// </summary>
        public bool IsBackfoot(string shot)
        {
            return shot == "cut" || shot == "late_cut" || shot == "upper_cut" || shot == "hook" || shot == "pull" || shot.IndexOf("back") != -1;
        }
        public Vector3D hd, bps;
        public int b1;
        public bool ranBack;
        public float ballSpd, initSpd;
        public bool edged;
        public bool wDived;
        public Ball wdBall;
        public int stumpTime;
        public Vector3D deliverFrom;
        public bool isNoBall, isWide, isOneForOver;
        public bool sch;
        public float bowlBias;
        public bool checkedLBW;
        public float batBias;
        public Vector3D obp;
        private bool keeperToStumps;
        private bool bowlerToStumps;
        private int boundCount;
        private bool ignoreBound;
        public int findCount;
        private bool updateBound;
        public float late2;
        public bool spin, slip;
        public bool hitKeeper;
        public float prevVelocity;
        public bool swing;
        public bool checkedNoBall;
        public int restFrames;
        public float timer3;
        public bool isFreehit;
        public bool moveOut;
        public bool gettingBall;
        public int dir;
        public int slideDir;
        private float wakeup;
        public float slide;
        private bool hide;
        public float offBat;
        public int moved;
        public float offset;
        public bool keeperDived;
        public bool paused;
        public float lastMS;
        public bool faint;
        public Vector3D initVel;
        public Vector3D faintVec;
        public float crr, err;
        public Vector3D hitVec;
        public bool stepped;
        public Vector3D beforeBound;
        /// <summary>
        /// Second choice in HitAt, used only when the ball has no HitPosition. When both are null,
        /// HitAt returns the facing batter's position instead.
        /// </summary>
        public Vector3D hitPadAt;
        public Vector3D velocityAtPad;
        public float appealTime;
        public bool wasCaught;
        public BallCollision caughtBy;
        public float properTiming;
        public float timingIndicator;
        public float finalTimingIndicator;
        public bool checkedWide;
        public bool canceled;
        public bool overrideCancel;
        public bool boundSet;
        public float hitAt, hitAt2;
        public float tmpSpd, dist2;
        public bool insideOrBottomEdge;
        public float ibeSkill;
        public float spinLeft;
        public bool playedShot, playedShotDone, tryRunout;
        public Vector3D runoutEnd;
        public Vector3D bowlerPos;
        public float dfe;
        public bool alertMiss;
        public bool refer, referred;
        public bool insideEdge;
        public float insideMag;
        public float probFaintEdge;
        public bool bounced, bottomEdged, leadingEdge, topEdged;
        public int bowledFrame;
        public float percent;
        public bool validPrac;
        public string overrideShot;
        public float timeTaken;
        public bool slowed, lofted;
        public Vector3D atRelease;
        public float lockTime;
        public GameObject.Particle lockLate;

        /// <summary>
        /// Picks which of two ball models to draw. In OneDay, Pro40, Pro45 and Split modes it
        /// alternates on the parity of the current inning's Over count, so counts 0, 2 and 4 give
        /// Model and 1, 3 and 5 give Model2. Every other mode uses Model.
        /// </summary>
        public GameObject.IsoModel GetBallModel()
        {
            GameObject.IsoModel model = null;

            if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Pro40 || parent.Mode == GameInstance.GameMode.Pro45 || parent.Mode == GameInstance.GameMode.Split)
            {
                model = ((parent.InningStatistics[parent.InningNumber].Over.Count % 2 == 0) ? GameObject.Ball.Instance.Model : GameObject.Ball.Instance.Model2);
            }
            else
            {
                model = GameObject.Ball.Instance.Model;
            }

            return model;
        }

        /// <summary>
        /// Atan2 gives an angle in (-PI, PI], and non-positive degrees are shifted by 360, so
        /// results fall in (0, 360] with zero mapped to 360. For example (1, 0) gives 360, (-1, 0)
        /// gives 180 and (0, -1) gives -90, which becomes 270.
        /// </summary>
        public float ToDegrees(float x, float y)
        {
            float angle = (float)Math.Atan2(y, x);
            float degrees = angle * (float)(180 / Math.PI);
            degrees = (degrees > 0 ? degrees : 360 + degrees);
            return degrees;
        }

        /// <summary>
        /// Folds an angle in radians toward the range -PI to PI. Inputs above PI first lose whole
        /// turns, then lose one more whole turn if still above PI. Inputs below -PI gain one whole turn
        /// only, so a value below -3PI stays below -PI.
        /// </summary>
        public float To180(float a)
        {
            while (a > Math.PI * 2)
            {
                a -= (float)(Math.PI * 2);
            }

            if (a > Math.PI)
            {
                a -= (float)(Math.PI * 2);
            }

            if (a < -Math.PI)
            {
                a += (float)(Math.PI * 2);
            }

            return a;
        }

        /// <summary>
        /// Tests whether angle v lies on the short arc between min and max, all in radians. Both
        /// ends are measured relative to v. If they lie on opposite sides and together span no more
        /// than PI, v is between them. Example: v 0, min -0.5, max 0.5 gives -0.5 and 0.5, so true.
        /// With v 1 both differences are negative, so false. With v PI the differences fold to 2.64
        /// and -2.64, whose span exceeds PI, so false.
        /// </summary>
        public bool IsInsideRange(float v, float min, float max)
        {
            float a1 = To180(min - v), a2 = To180(max - v);

            // Math.Sign of zero is zero, so an end lying exactly on v lands here only when both
            // ends are zero. The equality test still accepts v when it sits on a boundary.
            if (Math.Sign(a1) == Math.Sign(a2) || (Math.Abs(a1) + Math.Abs(a2) > Math.PI))
            {
                return a1 == 0 || a2 == 0;
            }

            return true;
        }

        public int validRun;
        /// <summary>
        /// Derives each commentary value from the bowler description, the facing batter's hand and
        /// the ball's bounce or hit point. The values are handed to InningStatistics.UpdateQueue in
        /// a fixed order: spin, direction, movement, stump_to, stump, length, type_alt, type and
        /// shot. Spaces in every value, and hyphens in the shot value, become underscores.
        /// </summary>
        public void UpdateCommentary(ref Queue<string> audioQueue)
        {
            // righty is set when the active bowler bowls right-handed; leftUser is set when the
            // facing batter's BattingHand is Right. The direction and line rules below depend on
            // both flags.
            bool righty = GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == GameObject.PlayerDescription.HandType.Right;
            bool leftUser = GameObject.PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == GameObject.PlayerDescription.HandType.Right;

            string pitch = "";

            // Only the five spin delivery types set a name here. Other delivery types leave pitch
            // empty.
            switch (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType)
            {
                case GameObject.PlayerDescription.BallType.OffSpin:
                    pitch = "offie";
                    break;

                case GameObject.PlayerDescription.BallType.LegSpin:
                    pitch = "leggie";
                    break;

                case GameObject.PlayerDescription.BallType.ArmBall:
                    pitch = "arm ball";
                    break;

                case GameObject.PlayerDescription.BallType.Flipper:
                    pitch = "flipper";
                    break;

                case GameObject.PlayerDescription.BallType.TopSpin:
                    pitch = "top spinner";
                    break;
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#spin", ("spin_" + pitch).Replace(' ', '_'));

            string dir = "";

            // Seam and swing share one table. Off types say "away" when righty and leftUser differ
            // and "in" when they match, and leg types do the reverse. Off spin says "into" when
            // the two flags match and "away from" when they differ, and leg spin does the reverse.
            // Any other delivery type leaves dir empty. The same dir value feeds both the
            // direction and the movement tags.
            switch (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType)
            {
                case GameObject.PlayerDescription.BallType.SeamOff:

                    if (righty)
                    {
                        if (!leftUser)
                        {
                            dir = "away";
                        }
                        else
                        {
                            dir = "in";
                        }
                    }
                    else
                    {
                        if (!leftUser)
                        {
                            dir = "in";
                        }
                        else
                        {
                            dir = "away";
                        }
                    }

                    break;

                case GameObject.PlayerDescription.BallType.SwingOff:

                    if (righty)
                    {
                        if (!leftUser)
                        {
                            dir = "away";
                        }
                        else
                        {
                            dir = "in";
                        }
                    }
                    else
                    {
                        if (!leftUser)
                        {
                            dir = "in";
                        }
                        else
                        {
                            dir = "away";
                        }
                    }

                    break;

                case GameObject.PlayerDescription.BallType.SeamLeg:

                    if (righty)
                    {
                        if (!leftUser)
                        {
                            dir = "in";
                        }
                        else
                        {
                            dir = "away";
                        }
                    }
                    else
                    {
                        if (!leftUser)
                        {
                            dir = "away";
                        }
                        else
                        {
                            dir = "in";
                        }
                    }

                    break;

                case GameObject.PlayerDescription.BallType.SwingLeg:

                    if (righty)
                    {
                        if (!leftUser)
                        {
                            dir = "in";
                        }
                        else
                        {
                            dir = "away";
                        }
                    }
                    else
                    {
                        if (!leftUser)
                        {
                            dir = "away";
                        }
                        else
                        {
                            dir = "in";
                        }
                    }

                    break;

                case GameObject.PlayerDescription.BallType.OffSpin:

                    if (leftUser)
                    {
                        if (righty)
                        {
                            dir = "into";
                        }
                        else
                        {
                            dir = "away from";
                        }
                    }
                    else
                    {
                        if (!righty)
                        {
                            dir = "into";
                        }
                        else
                        {
                            dir = "away from";
                        }
                    }

                    break;

                case GameObject.PlayerDescription.BallType.LegSpin:

                    if (leftUser)
                    {
                        if (righty)
                        {
                            dir = "away from";
                        }
                        else
                        {
                            dir = "into";
                        }
                    }
                    else
                    {
                        if (!righty)
                        {
                            dir = "away from";
                        }
                        else
                        {
                            dir = "into";
                        }
                    }

                    break;
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#direction", ("direction_" + dir).Replace(' ', '_'));

            InningStatistics.UpdateQueue(ref audioQueue, "#movement", ("movement_" + dir).Replace(' ', '_'));

            string pos = "";

            // The line is judged at the bounce point if there is one, otherwise at the bat contact
            // point, and as a last resort at the ball's current position.
            Vector3D d = GameObject.Ball.Instance.BouncedAt != null ? GameObject.Ball.Instance.BouncedAt : GameObject.Ball.Instance.HitPosition;

            if (d == null)
            {
                d = GameObject.Ball.Instance.Position;
            }

            // The stump width is split into thirds. The middle band is 4 units wide and centred on
            // the first third's edge. Example: x1 0 and width 9 give w 3, so 0 to 1 is the first
            // band, 1 to 5 is middle, and 5 to 9 is the far band. The leftUser flag decides
            // whether the first band is called off or leg.
            float x1 = parent.Stumps[0].Position.X;
            float x2 = parent.Stumps[0].Position.X + parent.Stumps[0].Width;
            float w = (parent.Stumps[0].Width / 3f);

            if (leftUser)
            {
                if (d.X >= x1 && d.X <= (x1 + w - 2))
                {
                    pos = "on off";
                }
                else if (d.X >= (x1 + w - 2) && d.X <= (x1 + w + 2))
                {
                    pos = "on middle";
                }
                else if (d.X >= (x1 + w + 2) && d.X <= x2)
                {
                    pos = "on leg";
                }
                else if (d.X < x1)
                {
                    if (d.X >= x1 - 5)
                    {
                        pos = "just outside off";
                    }
                    else if (d.X >= x1 - 8)
                    {
                        pos = "outside off";
                    }
                    else if (d.X >= x1 - 11)
                    {
                        pos = "wide of off";
                    }
                    else if (d.X >= x1 - 14)
                    {
                        pos = "well wide of off";
                    }
                }
                else
                {
                    if (d.X <= (x2 + 5))
                    {
                        pos = "just outside leg";
                    }
                    else if (d.X <= (x2 + 8))
                    {
                        pos = "outside leg";
                    }
                    else if (d.X <= (x2 + 11))
                    {
                        pos = "wide of leg";
                    }
                    else if (d.X <= (x2 + 14))
                    {
                        pos = "well wide of leg";
                    }
                }
            }
            else
            {
                if (d.X >= x1 && d.X <= (x1 + w - 2))
                {
                    pos = "on leg";
                }
                else if (d.X >= (x1 + w - 2) && d.X <= (x1 + w + 2))
                {
                    pos = "on middle";
                }
                else if (d.X >= (x1 + w + 2) && d.X <= x2)
                {
                    pos = "on off";
                }
                else if (d.X < x2 - 2)
                {
                    if (d.X >= x1 - 5)
                    {
                        pos = "just outside leg";
                    }
                    else if (d.X >= x1 - 8)
                    {
                        pos = "outside leg stump";
                    }
                    else if (d.X >= x1 - 11)
                    {
                        pos = "wide of leg";
                    }
                    else if (d.X >= x1 - 14)
                    {
                        pos = "well wide of leg";
                    }
                }
                else
                {
                    if (d.X <= (x1 + 5))
                    {
                        pos = "just outside off";
                    }
                    else if (d.X <= (x1 + 8))
                    {
                        pos = "outside off";
                    }
                    else if (d.X <= (x1 + 11))
                    {
                        pos = "wide of off";
                    }
                    else if (d.X <= (x1 + 14))
                    {
                        pos = "well wide of off";
                    }

                    pos = "outside off";
                }
            }

            string stumpTo = "";

            // stumpTo comes from the words in pos. An empty or unmatched pos falls through to
            // "leg".
            if (pos.IndexOf("off") != -1)
            {
                stumpTo = "off";
            }
            else if (pos.IndexOf("middle") != -1)
            {
                stumpTo = "middle";
            }
            else
            {
                stumpTo = "leg";
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#stump_to", ("stump_to_" + stumpTo).Replace(' ', '_'));

            InningStatistics.UpdateQueue(ref audioQueue, "#stump", ("stump_" + pos).Replace(' ', '_'));

            string len = "";

            float lengthFull = 0f;
            float lengthMid = 0f;

            // Spin bowlers, detected by "spin" in their type name, get longer full and good zones
            // than other bowlers. Both limits are offset from the stump Y by 24. If PITCH_LENGTH
            // were 400 with stumps at Y 0, pace would give full up to 64 and good up to 104, and
            // spin would give 114 and 124.
            if (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") != -1)
            {
                lengthFull = ((float)(0.225) * GameObject.PitchDescription.PITCH_LENGTH);
                lengthMid = ((float)(0.25) * GameObject.PitchDescription.PITCH_LENGTH);

                lengthFull += (parent.Stumps[0].Position.Y + 24);
                lengthMid += (parent.Stumps[0].Position.Y + 24);
            }
            else
            {
                lengthFull = ((float)(0.1) * GameObject.PitchDescription.PITCH_LENGTH);
                lengthMid = ((float)(0.2) * GameObject.PitchDescription.PITCH_LENGTH);

                lengthFull += (parent.Stumps[0].Position.Y + 24);
                lengthMid += (parent.Stumps[0].Position.Y + 24);
            }

            // A delivery with no bounce point is called full.
            if (GameObject.Ball.Instance.BouncedAt != null)
            {
                if (GameObject.Ball.Instance.BouncedAt.Y <= lengthFull)
                {
                    len = "full";
                }
                else if (GameObject.Ball.Instance.BouncedAt.Y <= lengthMid)
                {
                    len = "good";
                }
                else
                {
                    len = "short";
                }
            }
            else
            {
                len = "full";
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#length", ("length_" + len).Replace(' ', '_'));

            string type2 = "";

            // One uniform draw picks the wording. Swing uses the thresholds 0.3, 0.6 and 0.9, and
            // seam uses quarters, so a draw of 0.55 gives "curves" for swing and "jags" for seam.
            // Other delivery types leave type2 empty.
            float run = (float)r.NextDouble();

            switch (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType)
            {
                case GameObject.PlayerDescription.BallType.SwingLeg:
                case GameObject.PlayerDescription.BallType.SwingOff:
                    if (run < 0.3f)
                    {
                        type2 = "swings";
                    }
                    else if (run < 0.6f)
                    {
                        type2 = "curves";
                    }
                    else if (run < 0.9f)
                    {
                        type2 = "curls";
                    }
                    else
                    {
                        type2 = "bends";
                    }
                    break;
                case GameObject.PlayerDescription.BallType.SeamLeg:
                case GameObject.PlayerDescription.BallType.SeamOff:
                    if (run < 0.25f)
                    {
                        type2 = "seams";
                    }
                    else if (run < 0.5f)
                    {
                        type2 = "moves";
                    }
                    else if (run < 0.75f)
                    {
                        type2 = "jags";
                    }
                    else
                    {
                        type2 = "cuts";
                    }
                    break;
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#type_alt", ("type_alt_" + type2).Replace(' ', '_'));

            string type = "";

            switch (GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType)
            {
                case GameObject.PlayerDescription.BallType.SwingLeg:
                case GameObject.PlayerDescription.BallType.SwingOff:
                    type = "swing";
                    break;
                case GameObject.PlayerDescription.BallType.SeamLeg:
                case GameObject.PlayerDescription.BallType.SeamOff:
                    type = "movement";
                    break;
            }

            InningStatistics.UpdateQueue(ref audioQueue, "#type", ("type_" + type).Replace(' ', '_'));

            // The shot tag is added only when sshot names a shot. Its UIName is looked up in
            // ShotList, so sshot must be a key there.
            if (!String.IsNullOrEmpty(sshot))
            {
                string shot = ShotDescriptionManager.Instance.ShotList[sshot].UIName;

                InningStatistics.UpdateQueue(ref audioQueue, "#shot", ("shot_" + shot).Replace(' ', '_').Replace('-', '_'));
            }
        }

        /// <summary>
        /// Returns true when the ball's current position falls inside a box built around the batter
        /// from the current shot's description. The box is bounded across by the shot's MinX and a
        /// scaled width, along the pitch by the batter's Y and height, and vertically by the shot's
        /// MinHeight and MaxHeight scaled for the batter's height.
        /// </summary>
        public bool IsValidHit()
        {
            // Timing is divided by 100 to give a timing factor. Later it widens the hit window and
            // shortens its far Y limit.
            float plrSpeed = (GameObject.PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Timing / 100);

            float minHeight = GameObject.ShotDescriptionManager.Instance.ShotList[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation].MinHeight;
            float maxHeight = GameObject.ShotDescriptionManager.Instance.ShotList[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation].MaxHeight;
            // The width is scaled by 0.5 plus a random term that grows with timing and with slower
            // balls. The speed factor is 2 minus the ball speed, clamped between 1 and 1.75.
            // Example: Width 10, Rand 0.5, plrSpeed 0.8 and ball speed 0.5 give a factor of 1.5
            // and a scale of 0.5 + 0.5 × 0.5 × 0.8 × 1.5 = 0.8, so width is 8.
            float width = ((GameObject.ShotDescriptionManager.Instance.ShotList[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation].Width) * (0.5f + ((((float)InningStatistics.Rand) * 0.5f) * (plrSpeed * Math.Min(1.75f, Math.Max(1f, 2f - GameObject.Ball.Instance.Velocity.Length()))))));

            float ofs = 0f;

            ofs = GameObject.ShotDescriptionManager.Instance.ShotList[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation].MinX;

            Vector3D pp = parent.Batsman[facing1].Position.Copy();
            pp.Z = GameObject.PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].Height / 2;

            GameObject.ShotDescription desc = GameObject.ShotDescriptionManager.Instance.ShotList[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Animation];

            float x1 = 0, x2 = 0;

            bool rightH = GameObject.PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == GameObject.PlayerDescription.HandType.Right;
            Vector3D bs = desc.Direction.Copy();

            // Right-handers use [ofs, ofs + width]. Left-handers mirror this to [-ofs - width,
            // -ofs] about the batter's X.
            if (rightH)
            {
                x1 = ofs;
                x2 = ofs + width;
            }
            else
            {
                x2 = -ofs;
                x1 = -ofs - width;
            }

            // Any defence animation replaces the shot window with a fixed one. For right-handers
            // it runs from -4 to 6, for left-handers from 10 to 14, and the random width is
            // ignored.
            if (parent.Batsman[facing1].Animation.StartsWith("defense"))
            {
                if (rightH)
                {
                    x1 = -4;
                    x2 = x1 + 10;
                }
                else
                {
                    x1 = 10;
                    x2 = x1 + 4;
                }
            }

            // The bounds are kept ordered so the range test below works whatever values the shot
            // data holds.
            if (x1 > x2)
            {
                float tmp2 = x1;
                x1 = x2;
                x2 = tmp2;
            }

            Vector3D p = GameObject.Ball.Instance.Position.Copy();

            float height = GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Height;
            float ideal = 32;

            // The X and Y values are truncated to int before comparing, so a fractional difference
            // of less than one unit is ignored. The Y window starts 12 units below the batter's
            // height offset when a non-defence shot has a positive Y direction, and 16 units
            // otherwise. It ends 32 + 4 × (1 - plrSpeed) units past the batter. Z is compared with
            // Min and MaxHeight scaled by height / 32, with one unit of slack, so a 36-unit batter
            // and a MinHeight of 8 give a lower Z limit of 8.
            if ((int)p.X >= (int)(pp.X + x1) && (int)p.X <= (int)(pp.X + x2) && (int)p.Y >= (int)parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y + GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Height - ((!parent.Batsman[facing1].Animation.StartsWith("defense") && bs.Y > 0) ? 12 : 16) && (int)p.Y <= (int)(parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y + 32f + 4f * (1 - plrSpeed)) && p.Z >= minHeight * (1 + ((height - ideal) / ideal)) - 1 && p.Z <= maxHeight * (1 + ((height - ideal) / ideal)) + 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the best known contact point: the ball's HitPosition, then the pad contact
        /// point, then the facing batter's position.
        /// </summary>
        public Vector3D HitAt
        {
            get
            {
                if (GameObject.Ball.Instance.HitPosition != null)
                {
                    return GameObject.Ball.Instance.HitPosition;
                }
                else if (hitPadAt != null)
                {
                    return hitPadAt;
                }

                return parent.Batsman[facing1].Position;
            }
        }

        /// <summary>
        /// Inclusive box test around the pitch centre, with half-widths borderX and borderY. With
        /// the pitch at X 100 and borderX 10, X values from 90 to 110 pass, and Y is checked only
        /// after X passes.
        /// </summary>
        private bool BallCloseToPitch(int borderX, int borderY)
        {
            float x = GameObject.Ball.Instance.Position.X;
            float y = GameObject.Ball.Instance.Position.Y;

            if (x >= (GameObject.Pitch.Instance.Position.X - borderX) && x <= (GameObject.Pitch.Instance.Position.X + borderX))
            {
                if (y >= (GameObject.Pitch.Instance.Position.Y - borderY) && y <= (GameObject.Pitch.Instance.Position.Y + borderY))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a multiplier for running decisions. It is 1 unless batting is managed and the
        /// inning's RunningAggression is positive, in which case it is 1 plus the aggression as a
        /// fraction, so an aggression of 25 gives 1.25.
        /// </summary>
        private float ManagedBuffer()
        {
            if (GameObject.TeamManager.Instance.IsManagedBatting())
            {
                // Under managed batting, the facing batter is recorded as ManagePlayer before the
                // aggression is checked, even when the multiplier stays at 1.
                parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.Batsman[facing1].Name;

                if (parent.InningStatistics[parent.InningNumber].RunningAggression > 0)
                {
                    return 1f + (((float)parent.InningStatistics[parent.InningNumber].RunningAggression) / 100f);
                }
            }

            return 1f;
        }
    }
}
