/*
 * Plays out a delivery after the ball has passed the boundary. Each input tick moves the ball on,
 * records replay frames and sends the ball back toward the field once it is well past the rope.
 * Once the ball settles, it is scored as a four or six, or as byes, leg byes, wides or no-balls,
 * and the result goes to the innings statistics. The constructor takes the delivery outcome from
 * the previous deliver state, ProcessInput does the movement and scoring, and ProcessVisual
 * advances the match clock and draws the distance readout, menu and cursor. The two methods share
 * the wakeup countdown and the option list, and the inherited ao flag makes the first ProcessInput
 * call store the facing batsman and the ball's starting velocity.
 */
using System;
using System.Collections.Generic;
using Utility.Graphics;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Utility.Input;
using GameEngine.Resources.Sound;
using Tao.Sdl;
using Tao.OpenGl;

namespace Cricket.Main
{
    public class GameStateBoundary : GameState
    {
        private bool up;
        private bool edged;
        private bool hitBody;
        private float offBat;
        /// <summary>
        /// Set once the ball is more than 70 units beyond the boundary radii and has been turned
        /// back toward the centre; it stops the turn-back from running a second time.
        /// </summary>
        private int ofacing;
        /// <summary>
        /// Set on the first low return inside the boundary after bounceBack, so the second slowdown
        /// is applied only once.
        /// </summary>
        private bool bounceBack;
        private bool bounceBack2;
        private bool back;
        private Vector3D contactPoint;
        private float timer;
        private MersenneTwister r;
        private int facing1, facing2, runs;
        private Ball ball;
        private bool atStumps1, atStumps2;
        private bool passed;
        private bool hit;
        private bool hitPad;
        private bool isWide;
        private bool hitStumps;
        private int lastNominated;
        private bool toStatic;
        private int nominated;
        private bool running;
        private int boundaryNominated;
        private bool runningBack;
        private Vector3D impact1, impact2;
        private Vector3D thrownTo;
        private bool sprinted;
        private bool backFoot;
        private int keyPressed;
        private float power;
        private bool bInPlace, kInPlace;
        private Vector3D ballDst;
        private float aggressiveness;
        private bool picked, dropped, playedShot;
        private int lastThrown;
        private bool toLoft;
        private bool thrownToKeeper, thrownToBowler;
        private Dictionary<string, bool> inPlace;
        /// <summary>
        /// Read from Ball.Bounced when this state is built: true means the ball landed before the
        /// rope (a four), false a six. It selects the cheer sound, WasSix and the runs awarded.
        /// </summary>
        private bool bounceInside, bouncedOnce;
        private string sshot;
        private string sshot2;
        private bool isNoBall;
        /// <summary>
        /// Ball state at construction; if the ball was Thrown, the boundary is added to the runs
        /// already run instead of replacing them.
        /// </summary>
        private Ball.BallState atBound;
        private GameStateDeliver prevState;
        /// <summary>
        /// Set to 3 on any mouse movement in ProcessVisual and lowered there by ms/30 per frame, so
        /// it lasts about 90 ms of frames; ProcessInput shows the bottom menu only while it is
        /// positive.
        /// </summary>
        float wakeup;

        /// <summary>
        /// Copied on the first ProcessInput call and written back onto the ball just before the
        /// result is added, so the velocity the ball had when this state began replaces the
        /// turned-back one.
        /// </summary>
        Vector3D initialVel;

        /// <summary>
        /// Tests a point against an axis-aligned ellipse with semi-axes w and h centred at (ex,
        /// ey), with points on the edge counting as inside. For example, (110, 0) against w 100
        /// centred at (10, 0) sums to 1.0 and returns true. A zero w or h makes the sum infinite or
        /// NaN, so the test is false.
        /// </summary>
        public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
        {
            float x = px - ex;
            float y = py - ey;

            return (x * x) / (w * w) + (y * y) / (h * h) <= 1.0f;
        }

        #region MenuOption crap
        /// <summary>
        /// Filled by the two menu builders, emptied by ProcessInput and drawn every frame by
        /// ProcessVisual.
        /// </summary>
        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Replaces the list with a bottom bar of eight buttons when not practising. In practice
        /// mode it leaves the list empty, and CreateMenu2 re-adds the side buttons later in the
        /// same ProcessInput call.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 200, true, "gui", "gui", "stats", parent.ViewCommentary ? "Hide commentary" : "Show commentary"));
                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, true,
                    "gui", "gui", parent.QuickSim ? "action" : "simulate",
                    parent.QuickSim ? "Play game" : "Simulate inning"));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S1", 100, true));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S5", 101, true));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S10", 102, true));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "W", 110, true));
                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 6, true, "gui", "gui", "stats", "Go to statistics menu"));
                option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, true, "gui", "gui", "menu", "Go to menu"));

                // Buttons are 30 pixels wide with a 5-pixel gap and centred: eight give
                // (8-1)*35+30 = 275 pixels, so the first starts at Width/2 - 137.
                int width = (option.Count - 1) * 35 + 30;
                int x = OpenGL.Width / 2 - width / 2;

                for (int i = 0; i < option.Count; i++)
                {
                    // Each button keeps its own height, but its rectangle is moved so its bottom
                    // edge is at Height-1; the x positions given above are overwritten.
                    int height = option[i].y2 - option[i].y1;
                    option[i].y1 = OpenGL.Height - 1 - height;
                    option[i].x1 = x;
                    option[i].y2 = option[i].y1 + height;
                    option[i].x2 = x + 30;

                    x += 35;
                }
            }
        }

        /// <summary>
        /// Adds two buttons at the right edge, 65 pixels apart, whose sprite follows showBatsman
        /// and showBowler, and only when the HUD is shown. It does nothing outside practice mode,
        /// and the scan for index 1000 keeps it from adding duplicates when called every tick.
        /// </summary>
        public void CreateMenu2()
        {
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
                return;

            if (option == null)
                option = new List<MenuOption>();

            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].Index == 1000)
                    return;
            }

            if (OptionsManager.Instance.ShowHUD)
            {
                option.Add(new MenuOptionImage(OpenGL.Width - 25, 5, OpenGL.Width, 5 + 60, 1000, true, "gui", "gui", parent.showBatsman ? "next" : "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width - 25, 5 + 65, OpenGL.Width, 5 + 60 + 65, 1001, true, "gui", "gui", parent.showBowler ? "next" : "prev"));
            }
        }
        #endregion

        /// <summary>
        /// hp, hb, e and h are pad, body, edge and bat contact, of is the facing batsman, ss and
        /// ss2 the shot names for the stats and commentary, w and nb wide and no-ball, ob the speed
        /// off the bat and runs those already run.
        /// </summary>
        public GameStateBoundary(bool hp, bool hb, bool e, bool h, int of, Vector3D cp, string ss, string ss2, bool w, bool nb, float ob, int runs, GameStateDeliver _state)
        {
            prevState = _state;
            atBound = Ball.Instance.State;

            this.runs = runs;

            edged = e;
            hitBody = hb;
            offBat = ob;
            isNoBall = nb;
            isWide = w;

            sshot = ss;
            sshot2 = ss2;

            ofacing = of;
            bounceBack = false;
            back = false;
            timer = 0;
            inPlace = new Dictionary<string, bool>();
            sprinted = false;
            toStatic = false;
            toLoft = false;
            dropped = false;
            playedShot = false;
            picked = false;
            backFoot = false;
            aggressiveness = 0;
            power = 0;
            keyPressed = -1;
            // Seeded from the clock, so the random commentary wording differs between runs.
            r = new MersenneTwister((int)DateTime.Now.Ticks);
            running = false;
            runningBack = false;

            an = GameState.GameStateEnum.Bowl_Deliver;

            hit = false;
            passed = false;
            hitStumps = false;
            hitPad = false;

            ball = null;

            nominated = -1;
            boundaryNominated = -1;

            contactPoint = cp;
            ofacing = of;
            hitPad = hp;
            hit = h;
            bounceInside = Ball.Instance.Bounced;

            // Recording is turned off here; frames are added explicitly by UpdateReplays on each
            // tick.
            Ball.Instance.Recording = false;

            // A bounce before the rope plays cheer0, a full six cheer1; volumes at or below 0.01
            // skip the sound.
            if (bounceInside)
            {
                if (OptionsManager.Instance.SoundVolume > 0.01)
                    SoundManager.Instance.PlaySound(@".\sounds\cheer0.ogg", OptionsManager.Instance.SoundVolume, false);
            }
            else
            {
                if (OptionsManager.Instance.SoundVolume > 0.01)
                    SoundManager.Instance.PlaySound(@".\sounds\cheer1.ogg", OptionsManager.Instance.SoundVolume, false);
            }

            ao = true;
        }
        private string[] DISTANCE_MESSAGE = { "BIG", "HUGE", "MONSTROUS!" };
        /// <summary>
        /// Lower-cases the text and inserts one space at the first lower-to-upper change only:
        /// "SquareCut" gives "square cut", "LegGlanceFine" gives "leg glancefine", and "Pull" gives
        /// "pull".
        /// </summary>
        private string SplitCamelCaps(string txt)
        {
            int p = -1;
            for (int i = 1; i < txt.Length; i++)
            {
                if (char.IsLower(txt[i - 1]) && char.IsUpper(txt[i]))
                {
                    p = i;
                    break;
                }
            }
            if (p == -1)
                return txt.ToLower();

            return txt.Substring(0, p).ToLower() + " " + txt.Substring(p).ToLower();
        }
        /// <summary>
        /// Builds the commentary after "bowler to batsman: ". With bat contact it names the shot
        /// and, with even chance, how hard it was struck, or says it was edged, then adds pad or
        /// body contact. Without contact it says the batsman missed or left the ball.
        /// </summary>
        private string UpdateIntro()
        {
            string result = "";
            if (this.hit)
            {
                if (sshot2.CompareTo("ShotCoverDriveBack") == 0)
                {
                    result += " cover-drives off the back foot ";
                }
                else if (sshot2.CompareTo("ShotOnDriveBack") == 0)
                {
                    result += " on-drives off the back foot ";
                }
                else if (sshot2.CompareTo("ShotStraightDriveBack") == 0)
                {
                    result += " straight-drives off the back foot ";
                }
                else if (sshot2.CompareTo("ShotForwardDefensive") == 0)
                {
                    result += " plays forward defensively ";
                }
                else if (sshot2.CompareTo("ShotBackfootDefensive") == 0)
                {
                    result += " goes back and defends ";
                }
                else
                    result += SplitCamelCaps(sshot2.Remove(0, 4)) + "s ";
                if (r.NextDouble() > 0.5 && (sshot2.CompareTo("ShotForwardDefensive") != 0 && sshot2.CompareTo("ShotBackfootDefensive") != 0) && !edged)
                {
                    string[] offBatString = { "mistimes", "places", "punches", "cracks", "hammers" };
                    // (offBat / 5) * 5 reduces to offBat, truncated and capped at 4: offBat 2.7
                    // gives "punches", and 4 or more gives "hammers".
                    result += " and " + offBatString[(int)Math.Min(offBatString.Length - 1, (offBat / 5.0f) * offBatString.Length)] + " it ";
                }
                else if (edged)
                    result += " and edges it ";
                if (hitPad)
                {
                    result += "into the pads";
                }
                else if (hitBody)
                {
                    result += "into the body";
                }
            }
            else
            {
                if (playedShot)
                {
                    if (sshot2.CompareTo("ShotCoverDriveBack") == 0)
                    {
                        result += " cover-drives off the back foot ";
                    }
                    else if (sshot2.CompareTo("ShotOnDriveBack") == 0)
                    {
                        result += " on-drives off the back foot ";
                    }
                    else if (sshot2.CompareTo("ShotStraightDriveBack") == 0)
                    {
                        result += " straight-drives off the back foot ";
                    }
                    else if (sshot2.CompareTo("ShotForwardDefensive") == 0)
                    {
                        result += " plays forward defensively ";
                    }
                    else if (sshot2.CompareTo("ShotBackfootDefensive") == 0)
                    {
                        result += " goes back and defends ";
                    }
                    else
                        result += SplitCamelCaps(sshot2.Remove(0, 4)) + "s ";
                    result += " and misses";
                }
                else
                    result += " leaves the ball";
                // Without bat contact, one of four verbs is picked at random for the pad or body
                // line.
                if (hitPad)
                {
                    string[] hit = { "thuds into", "hits", "strikes", "jams into" };
                    result += ", it " + hit[r.Next() % hit.Length] + " the pads";
                }
                else if (hitBody)
                {
                    string[] hit = { "thuds into", "hits", "strikes", "jams into" };
                    result += ", it " + hit[r.Next() % hit.Length] + " the body";
                }
            }
            return result;
        }
        /// <summary>
        /// Converts the ball position into a polar reading about Pitch.Instance.Position, not the
        /// centre used in ProcessInput. The angle runs from 0 to 360 degrees from atan2, and the
        /// distance is scaled by the Field boundary radii and halved, so a point on that ellipse
        /// reads 0.5. Example: a point straight along +Y at BoundaryRadiusH gives 90° and 0.5,
        /// which FindPosition turns into result.Field.
        /// </summary>
        private void UpdateField(Vector3D pos, ref BallStatistics result)
        {
            float dx = pos.X - Pitch.Instance.Position.X;
            float dy = pos.Y - Pitch.Instance.Position.Y;

            float angle = (float)Math.Atan2(dy, dx);
            if (angle < 0)
                angle += ((float)Math.PI * 2.0f);
            float angleDeg = (angle / ((float)Math.PI * 2.0f)) * 360.0f;

            dx /= (float)Field.Instance.BoundaryRadiusW;
            dy /= (float)Field.Instance.BoundaryRadiusH;

            float dist = (float)Math.Sqrt((dx * dx) + (dy * dy));
            dist /= 2.0f;

            result.Field = parent.InningStatistics[parent.InningNumber].FindPosition(angleDeg, dist);
        }

        /// <summary>
        /// Appends one replay frame per call for the ball, both stumps, bowler, keeper, both
        /// batsmen, both umpires and every fielder. Camera offset and wait time are appended only
        /// when GameObjectReplay.DoUpdate is set.
        /// </summary>
        public void UpdateReplays()
        {
            if (GameObjectReplay.DoUpdate)
            {
                parent.Offset.Add(new Vector2D(parent.Camera.Offset.X, parent.Camera.Offset.Y));
                parent.WaitTimes.Add(parent.waitTime);
            }

            Ball.Instance.AddReplay();
            parent.Stumps[0].AddReplay();
            parent.Stumps[1].AddReplay();
            parent.Bowler.AddReplay();
            parent.WicketKeeper.AddReplay();
            parent.Batsman[0].AddReplay();
            parent.Batsman[1].AddReplay();
            parent.Umpires[0].AddReplay();
            parent.Umpires[1].AddReplay();
            for (int i = 0; i < parent.Fielders; i++)
                parent.Fielder[i].AddReplay();
        }

        public override void ProcessInput(float ms)
        {
            // The bottom bar is built when the mouse is within 35 pixels of the bottom while
            // wakeup is positive. Count < 3 lets it be rebuilt when the list holds only the two
            // practice buttons.
            if (SDL.MouseY > OpenGL.Height - 35 && wakeup > 0.0f)
            {
                if ((option == null) || (option.Count < 3))
                    CreateMenu();
            }

            // Clearing also removes the practice buttons; CreateMenu2 below adds them again in the
            // same call.
            if (SDL.MouseY < OpenGL.Height - 35 || wakeup <= 0.0f)
            {
                option.Clear();
            }


            // ao was set by the constructor, so this block runs on the first call only.
            if (ao)
            {
                parent.InningStatistics[parent.InningNumber].Facing = ofacing;

                initialVel = Ball.Instance.Velocity.Copy();

                ao = false;
            }

            CreateMenu2();

            // The innings-end check runs on any key, click or managed side, or once SDL_GetTicks
            // minus timer passes 10000.
            if (SDL.KeyPressed || SDL.MouseClicked || TeamManager.Instance.IsManagedBowling() || TeamManager.Instance.IsManagedBatting() || Sdl.SDL_GetTicks() - timer > 10000f)
            {
                // Spins SDL.Update until keys and mouse are released, so the same press is not
                // seen again by the next state.
                while (SDL.KeyPressed || SDL.MouseDown)
                {
                    SDL.Update();
                }
                if (parent.Mode != GameInstance.GameMode.Test)
                {
                    GameState newState = null;
                    int curInn = parent.InningNumber;
                    // Outside Test mode an innings is over when its valid balls reach
                    // MaximumOvers*6 (20 overs gives 120) or its wickets equal parent.Wickets.
                    // After inning 0 all states are removed and an innings break is switched in;
                    // after a later inning the end-of-match state is added. Either way the call
                    // returns at once.
                    if (parent.InningStatistics[curInn].CountValidBalls >= parent.MaximumOvers * 6 || parent.InningStatistics[curInn].Wickets == parent.Wickets)
                    {
                        if (parent.InningNumber != 0)
                        {
                            newState = new GameStateEndOfMatch();
                            parent.AddState(newState, false);
                        }
                        else
                        {
                            parent.RemoveAllStates();
                            newState = new GameStateMatchState("INNINGS BREAK", true, false);
                            SwitchState(true, newState);
                        }
                        if (GameInstance.VERBOSE)
                            GameInstance.NOPLn(newState.GetType());
                        return;
                    }
                }
            }
            // If the inning index is past the statistics array or its slot is null, the state
            // removes itself and does nothing more.
            if (parent.InningNumber > parent.InningStatistics.Length - 1 || parent.InningStatistics[parent.InningNumber] == null)
            {
                parent.RemoveState();
                return;
            }

            Ball.Instance.WasBoundary = true;
            // WasSix follows bounceInside: a ball that did not land inside the rope counts as a
            // six.
            Ball.Instance.WasSix = !bounceInside;

            parent.Umpires[0].Update(ms, false);
            parent.Umpires[1].Update(ms, false);

            // Pitch position offset by half the pitch width and length, used as the centre for
            // every ellipse and distance below.
            Vector3D centre = Pitch.Instance.Position.Copy();
            centre.X += PitchDescription.PITCH_WIDTH / 2;
            centre.Y += PitchDescription.PITCH_LENGTH / 2;

            Vector3D ballPos = Ball.Instance.Position.Copy();
            // insideOuterEllipse tests an ellipse 50 units beyond the boundary and insideBoundary
            // tests the boundary ellipse itself. Both use positions from before this frame's ball
            // update.
            bool insideOuterEllipse = IsPointInsideEllipse(ballPos.X, ballPos.Y, parent.PitchDescription.BoundarySizeW + 50, parent.PitchDescription.BoundarySizeH + 50, centre.X, centre.Y);
            bool insideBoundary = IsPointInsideEllipse(ballPos.X, ballPos.Y, parent.PitchDescription.BoundarySizeW, parent.PitchDescription.BoundarySizeH, centre.X, centre.Y);

            // Test matches step the ball with UpdateTest, which also takes the ball age and day.
            if (parent.Mode != GameInstance.GameMode.Test)
                Ball.Instance.Update(false, ms, parent.InningStatistics[parent.InningNumber].Over.Count, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, 0.0f, GameInstance.GameMode.None);
            else
                Ball.Instance.UpdateTest(false, ms, parent.BallAge, parent.Day, PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand, parent.Stumps[0].Position, true, parent.IsFlipped, 0.0f);

            UpdateReplays();

            // Re-read after the update; insideBoundary and insideOuterEllipse still describe the
            // previous position.
            ballPos = Ball.Instance.Position.Copy();

            // Distance in Field boundary radii: 1.0 on that ellipse, and more than 1.1 ends the
            // ball below.
            float dx = (ballPos.X - centre.X) / Field.Instance.BoundaryRadiusW;
            float dy = (ballPos.Y - centre.Y) / Field.Instance.BoundaryRadiusH;
            float dist = (float)Math.Sqrt((dx * dx) + (dy * dy));

            // After the turn-back, the first tick the ball is inside the boundary and no higher
            // than 1 unit gets a lift of one eighth of its speed plus a push of half its speed
            // against its direction.
            if (!bounceBack2 && bounceBack)
            {
                if (insideBoundary && Ball.Instance.Position.Z <= 1.0f)
                {
                    bounceBack2 = true;

                    // Only the local copy is zeroed; the ball keeps its own height.
                    ballPos.Z = 0.0f;
                    float s = Ball.Instance.Velocity.Length();
                    Ball.Instance.Velocity.Z = s * 0.125f;
                    Vector3D addV = Ball.Instance.Velocity.Normalize().Multiply(s * -0.5f);
                    Ball.Instance.Velocity = Ball.Instance.Velocity.Add(addV);
                }
            }

            // Once the ball is more than 70 units beyond the Field radii and below 10 units high,
            // it is sent back toward the centre, once only.
            if (!IsPointInsideEllipse(ballPos.X, ballPos.Y, Field.Instance.BoundaryRadiusW + 70, Field.Instance.BoundaryRadiusH + 70, centre.X, centre.Y) && !bounceBack && ballPos.Z < 10.0f)
            {
                bounceBack = true;

                ballPos.Z = 0.0f;

                // Unit vector from the ball's position toward the centre.
                Vector3D n = centre.Sub(ballPos).Normalize().Multiply(1.0f);
                float c = 0.5f;
                if (!IsPointInsideEllipse(ballPos.X, ballPos.Y, Field.Instance.BoundaryRadiusW + 70, Field.Instance.BoundaryRadiusH + 70, centre.X, centre.Y))
                {
                    // Walks the ball back along its velocity, at most 50 steps, until it is within
                    // 56 units of the radii, just inside the 70-unit turn-back line.
                    for (int q = 0; !IsPointInsideEllipse(Ball.Instance.Position.X, Ball.Instance.Position.Y, Field.Instance.BoundaryRadiusW + 56, Field.Instance.BoundaryRadiusH + 56, centre.X, centre.Y) && q < 50; q++)
                    {
                        Ball.Instance.Position.X -= Ball.Instance.Velocity.X;
                        Ball.Instance.Position.Y -= Ball.Instance.Velocity.Y;
                    }
                    up = true;
                    // Lift is one eighth of the current speed, taken before the speed is replaced
                    // below.
                    n.Z = 1.0f * Ball.Instance.Velocity.Length() * 0.125f;
                    Ball.Instance.Bounced = true;
                }

                // New speed is 0.5*0.4 = 0.2 of the old, along n including its lift. At speed 5, n
                // is (unit horizontal, 0.625) times 1, length about 1.18. At speed 10 it is 2
                // across and 2.5 up, length about 3.2, so it is cut to 1.5.
                Ball.Instance.Velocity = n.Multiply(c * Ball.Instance.Velocity.Length() * 0.4f);

                if (Ball.Instance.Velocity.Length() > 1.5f)
                {
                    Ball.Instance.Velocity = Ball.Instance.Velocity.Normalize().Multiply(1.5f);
                }


            }

            // The ball ends when it is back inside the PitchDescription boundary after a
            // turn-back, in a summary, at rest or held, more than 1.1 radii out, or when dist is
            // NaN. It is scored only if it has bounced or moves slower than 0.1.
            if ((IsPointInsideEllipse(ballPos.X, ballPos.Y, parent.PitchDescription.BoundarySizeW, parent.PitchDescription.BoundarySizeH, centre.X, centre.Y) && bounceBack) || parent.IsSummary || Ball.Instance.State == Ball.BallState.AtRest || Ball.Instance.State == Ball.BallState.Held || dist > 1.1f || float.IsNaN(dist))
            {
                if (Ball.Instance.Bounced || Ball.Instance.Velocity.Length() < 0.1f)
                {
                    Ball.Instance.Stop();

                    parent.InningStatistics[parent.InningNumber].Facing = ofacing;

                    BallStatistics result = new BallStatistics();
                    result.SpeedOffBat = offBat;
                    result.Speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed;

                    result.ID = parent.Batsman[facing1].Name;
                    result.Runs = runs;
                    // Without bat contact, runs are leg byes off the pad or byes otherwise; wides
                    // and no-balls below override this.
                    if (!hit && hitPad)
                    {
                        result.Result = BallStatistics.BallResult.LegBye;
                    }
                    else if (!hit && !hitPad)
                    {
                        result.Result = BallStatistics.BallResult.Bye;
                    }
                    else
                    {
                        result.Result = BallStatistics.BallResult.Default;
                    }
                    // A boundary reached from a throw adds 4 or 6 to the runs already run, so 2
                    // run plus an overthrow four gives 6. Otherwise the boundary replaces them.
                    if (bounceInside)
                    {
                        if (atBound == Ball.BallState.Thrown)
                            result.Runs += 4;
                        else
                            result.Runs = 4;
                    }
                    else
                    {
                        if (atBound == Ball.BallState.Thrown)
                            result.Runs += 6;
                        else
                            result.Runs = 6;

                        // Six distance: straight line from the centre to the stopped ball in
                        // SIZE_RATIO units, halved and stored in parent.Distance.
                        Vector3D ppos = Ball.Instance.Position.Copy();
                        float pdx = (centre.X - ppos.X) / PitchDescriptionManager.SIZE_RATIO;
                        float pdy = (centre.Y - ppos.Y) / PitchDescriptionManager.SIZE_RATIO;
                        float pdist = (float)Math.Sqrt((pdx * pdx) + (pdy * pdy));
                        pdist /= 2.0f;

                        parent.Distance = (int)pdist;
                    }

                    // A wide becomes four wides with 0 in Runs. A no-ball keeps its runs as NoBall
                    // when struck and otherwise becomes four no-balls with 0 runs.
                    if (isWide)
                    {
                        result.Result = BallStatistics.BallResult.FourWides;
                        result.Runs = 0;
                    }
                    else if (isNoBall)
                    {
                        if (hit)
                        {
                            result.Result = BallStatistics.BallResult.NoBall;
                            result.IsNoBall = true;
                        }
                        else
                        {
                            result.Result = BallStatistics.BallResult.FourNoBalls;
                            result.IsNoBall = true;
                            result.Runs = 0;
                        }
                    }
                    result.Batsman = parent.Batsman[ofacing].Name;
                    result.Shot = sshot;
                    result.Intro = parent.Bowler.Name + " to " + parent.Batsman[ofacing].Name + ": " + UpdateIntro();

                    // The fielding area comes from the ball's final resting position.
                    UpdateField(Ball.Instance.Position, ref result);

                    Vector3D pp = Ball.Instance.Position.Copy();
                    pp.Z = 0;
                    Ball.Instance.Distance = 1.0f;

                    // Both branches restore the starting velocity, add the ball to the inning
                    // (0.975 in Test mode, 0.50 otherwise) and switch to choosing the next
                    // delivery. With AutoReplay, a replay carrying the same result is pushed after
                    // the switch, so it sits above the new state on the stack.
                    if (OptionsManager.Instance.AutoReplay)
                    {
                        Ball.Instance.Velocity = initialVel.Copy();
                        parent.InningStatistics[parent.InningNumber].AddBall(result, ofacing, parent.Mode == GameInstance.GameMode.Test ? 0.975f : 0.50f, parent, prevState);
                        SwitchState(true, new GameStateChooseDelivery());

                        GameStateReplay replay = new GameStateReplay(result, prevState);
                        replay.Parent = Parent;
                        parent.State.Push(replay);
                    }
                    else
                    {
                        Ball.Instance.Velocity = initialVel.Copy();
                        parent.InningStatistics[parent.InningNumber].AddBall(result, ofacing, parent.Mode == GameInstance.GameMode.Test ? 0.975f : 0.50f, parent, prevState);

                        SwitchState(true, new GameStateChooseDelivery());
                    }
                }
            }
        }
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.InningNumber > parent.InningStatistics.Length - 1 || parent.InningStatistics[parent.InningNumber] == null)
            {
                return;
            }

            // Match time advances 53.2 units per real second, so a 16 ms frame adds about 0.85 to
            // both clocks.
            TimeManager.Instance.Time += 53.2f * (ms / 1000.0f);
            parent.InningStatistics[parent.InningNumber].UpdateTime(53.2f * (ms / 1000.0f));

            // While this state is on top, contactPoint is set and the ball has neither bounced nor
            // been thrown, the live distance is shown in metres. That is SIZE_RATIO units, halved
            // and divided by 1.25, and it overwrites parent.Distance every frame.
            if (OptionsManager.Instance.WatchCPU && !Ball.Instance.Bounced && !Ball.Instance.Thrown && parent.State.Peek().GetType() == typeof(GameStateBoundary) && contactPoint != null)
            {
                Vector3D ballPos = Ball.Instance.Position.Copy();
                Vector3D centre = Pitch.Instance.Position.Copy();
                centre.X += PitchDescription.PITCH_WIDTH / 2;
                centre.Y += PitchDescription.PITCH_LENGTH / 2;

                float dx = (centre.X - ballPos.X) / PitchDescriptionManager.SIZE_RATIO;
                float dy = (centre.Y - ballPos.Y) / PitchDescriptionManager.SIZE_RATIO;
                float dist = (float)Math.Sqrt((dx * dx) + (dy * dy));
                dist /= 2.0f;
                dist /= 1.25f;
                Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\headerfont.png");
                string message = ((int)dist) + "m";

                parent.Distance = (int)dist;

                int[] len = font.MeasureString(message);
                GameStateMenu.DrawButton(OpenGL.Width / 2 - 120, OpenGL.Height / 2 - len[1] / 2 - 10, OpenGL.Width / 2 + 120, OpenGL.Height / 2 + len[1] / 2 + 10);
                Gl.glColor3f(1, 1, 1);
                font.DrawString(OpenGL.Width / 2 - len[0] / 2, OpenGL.Height / 2 + len[1] / 2, message);

                if (OptionsManager.Instance.RunBar)
                {
                    int radius = 8;
                    // Three circles of radius 8 spaced 26 pixels apart: pcenter = 60 - (52+16)/2 +
                    // 8 = 34, so red, yellow and green sit at x 34, 60 and 86.
                    int pcenter = 60 - ((radius * 2 + 10) * 2 + radius * 2) / 2 + radius;
                    int yy = 30 + font.MeasureString("0")[1] + 100 + radius * 2;

                    OpenGL.DrawFilledCircle(pcenter + radius * 2 + 10 + radius * 2 + 10, yy, radius, Colour.GreenA.Multiply(0.5f));
                    OpenGL.DrawFilledCircle(pcenter + radius * 2 + 10, yy, radius, Colour.YellowA.Multiply(0.5f));
                    OpenGL.DrawFilledCircle(pcenter, yy, radius, Colour.RedA.Multiply(0.5f));
                    Gl.glLineWidth(3);
                    OpenGL.DrawCircle(pcenter, yy, radius, Colour.BlackA);
                    OpenGL.DrawCircle(pcenter + radius * 2 + 10, yy, radius, Colour.BlackA);
                    OpenGL.DrawCircle(pcenter + radius * 2 + 10 + radius * 2 + 10, yy, radius, Colour.BlackA);
                    Gl.glLineWidth(1);
                }
            }

            for (int i = 0; i < option.Count; i++)
                option[i].Draw(-1, ms);

            // Any mouse motion refreshes wakeup; while a gamepad is in use it is never lowered
            // here, and the cursor is not drawn.
            if (SDL.DeltaX != 0 || SDL.DeltaY != 0)
            {
                wakeup = 3;
            }

            if (!SDL.UseGamepad && wakeup > 0)
            {
                wakeup -= ms / 30.0f;
                Gl.glColor3f(1, 1, 1);
                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            }
        }
    }
}
