/*
 * Draws the overlay for each frame of a delivery and moves the match clock on. Before drawing, it
 * checks where the ball is against the facing batsman to set the early and late flags and counts
 * down the appeal timer. It returns early under quick simulation, pause, missing innings data, or
 * when another state is on top of the parent's stack. It then draws, in order: a pitch minimap
 * with an arrow for each batsman while they run, the option buttons, the spinning powerplay model,
 * the mouse cursor, the appeal bar, the timing bar with its verdict, and the locked shot-type
 * label. Fields such as late, lastLate, lockTime, fadeTime, hide and locked carry the timing
 * result from one frame to the next.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

using Cricket.Main.GameObject;
using Resources.Textures;
using Resources.Fonts;
using Resources.Sprites;
using System.Linq;
using Cricket.Utility.Maths;
using Utility.Graphics;

namespace Cricket.Main
{
    public partial class GameStateDeliver : GameState
    {
        /// <summary>
        /// Counters declared static, so every instance of the state shares them.
        /// </summary>
        public static int played = 0, notPlayed = 0, tapped = 0;
        public static float MAXSPEED = 3.75f;

        /// <summary>
        /// Shared powerplay icon, which is rendered whenever IsPowerplay is 0 or 1, so it has to be
        /// assigned before ProcessVisual reaches that branch.
        /// </summary>
        public static IsoModel model = null;

        /// <summary>
        /// Draws a dashed, outlined circle of radius r centred on (x, y), split into d arcs of
        /// 2π/d. Each dash is n = d/(4+ds) arcs, followed by a gap of ds arcs. Each arc is drawn
        /// first as a 5 px line in oc and then as a 2 px line in ic on top, so ic shows with an oc
        /// border. For example, d=40 and ds=1 give n=8, and the outer loop runs at i=0, 9, 18, 27
        /// and 36, drawing five dashes of eight arcs each. Vertex offsets are truncated to whole
        /// pixels.
        /// </summary>
        private void DrawTarget(float x, float y, float r, int d, int ds, Colour ic, Colour oc)
        {
            float t = 0;
            float segment = (float)(Math.PI * 2.0 / (float)d);
            int n = d / (4 + ds);
            int i;
            for (i = 0; i < d; )
            {
                int j;
                for (j = 0; j < n; j++)
                {
                    {
                        Gl.glLineWidth(5);
                        Gl.glColor4f(oc.Red, oc.Green, oc.Blue, oc.Alpha);
                        Gl.glBegin(Gl.GL_LINES);
                        {
                            // The arc runs from the previous angle t - segment up to t, so the
                            // first arc ends at angle 0.
                            Gl.glVertex2f(x + ((int)(Math.Cos(t - segment) * r)), y + ((int)(Math.Sin(t - segment) * r)));
                            Gl.glVertex2f(x + ((int)(Math.Cos(t) * r)), y + ((int)(Math.Sin(t) * r)));
                        }
                        Gl.glEnd();
                    }
                    {
                        Gl.glLineWidth(2);
                        Gl.glColor4f(ic.Red, ic.Green, ic.Blue, ic.Alpha);
                        Gl.glBegin(Gl.GL_LINES);
                        {
                            Gl.glVertex2f(x + ((int)(Math.Cos(t - segment) * r)), y + ((int)(Math.Sin(t - segment) * r)));
                            Gl.glVertex2f(x + ((int)(Math.Cos(t) * r)), y + ((int)(Math.Sin(t) * r)));
                        }
                        Gl.glEnd();
                    }
                    t += segment;
                }
                // Skips the gap by moving the angle on by ds arcs without drawing them.
                t += (segment * ds);
                i += ds;
                i += n;
            }
            // Resets the colour to white so the next drawing is not tinted with ic.
            Gl.glColor3f(1, 1, 1);
        }
        
        /// <summary>
        /// ms is the frame time and also drives the fade, lock and cursor timers. ms2 feeds only
        /// the clock step passed to MoveClock.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Quick simulation shows only the loader and returns, so the clock and timers do not
            // move on in this method.
            if (parent.QuickSim)
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            // The facing index must be 0 or 1 and that batsman must exist before their position is
            // read. Otherwise the method returns before even the appeal timer or the pause screen.
            if (parent.InningNumber >= parent.InningStatistics.Length || parent.InningStatistics[parent.InningNumber] == null ||
                        !(parent.InningStatistics[parent.InningNumber].Facing == 0 || parent.InningStatistics[parent.InningNumber].Facing == 1) ||
                        parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing] == null)
            {
                return;
            }
            else
            {
                // A value of -1 means the outcome is not yet decided. The checks keep running
                // while either flag is still undecided.
                if (isLate == -1 || isEarly == -1)
                {
                    // The ball has gone below the batsman's Y without being hit while bowled or
                    // held, so it counts as late. lastLate=1 pins the timing marker to the late
                    // end of the bar.
                    if (isEarly == -1 && Ball.Instance.Position.Y < parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y && !hit)
                    {
                        if (Ball.Instance.State == Ball.BallState.Bowled || Ball.Instance.State == Ball.BallState.Held)
                        {
                            isLate = 1;
                            lastLate = 1;
                        }
                    }
                    // A shot was played and missed, the ball is still bowled and more than 16
                    // units above the batsman's Y, and the batsman's animation is past its halfway
                    // frame. This counts as early: lastLate=0 pins the marker at the early end and
                    // the late flag is cleared.
                    if (playedShot && !hit && Ball.Instance.Position.Y > parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y + 16 &&
                        Ball.Instance.State == Ball.BallState.Bowled && ((float)parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Frame / (float)parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Frames) > 0.5f)
                    {
                        isEarly = 1;
                        lastLate = 0;
                        isLate = -1;
                    }
                }
            }

            // This may go below zero. The appeal bar further down is drawn only while it is
            // positive.
            if (appealTime > 0)
                appealTime -= ms;

            Font area_font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            
            // While paused, the scene is drawn by the parent and then covered with a black screen
            // and a centred message naming the host. The early return keeps the clock from moving
            // during the pause.
            if (paused)
            {
                parent.Display(ms);
                string text = parent.HostName + " is busy...";
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                int[] extentsOptions = area_font.MeasureString(text);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);
                Gl.glColor3f(1, 1, 1);
                // Centres the text by taking half its measured width from the screen centre and
                // adding half its height to the vertical centre.
                area_font.DrawString((OpenGL.Width / 2) - (extentsOptions[0] / 2), (OpenGL.Height / 2) + (extentsOptions[1] / 2), text, 0);
                return;
            }

            if (parent.InningNumber >= parent.InningStatistics.Length)
            {
                return;
            }
            if (parent.InningStatistics[parent.InningNumber] == null)
            {
                return;
            }
            // The facing batsman must already have an entry in this innings' batting statistics
            // before the overlay is drawn.
            if (!parent.InningStatistics[parent.InningNumber].Batsman.ContainsKey(parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name))
            {
                return;
            }

            // Draws nothing when any other state has been pushed above this one.
            if (parent.State.Peek().GetType() != typeof(GameStateDeliver))
            {
                return;
            }
            
            // The puff effect is stepped once per frame and released once it reports itself dead.
            if (puff != null)
            {
                puff.Update(ms, false);
                if (puff.IsDead)
                {
                    puff = null;
                }
            }

            // The clock step works out to TIME_UPDATE2 · ms2 · ODiff / (1000 · ms). When ms equals
            // ODiff it is simply TIME_UPDATE2 · ms2 / 1000.
            MoveClock(GameInstance.TIME_UPDATE2 * ms2/1000.0f/(ms/parent.ODiff));



            // Minimap shown while the batsmen run. The 30 px shift applied here is undone at the
            // end of the block, because translations build up on the current matrix.
            if (running || runningBack)
            {
                if (!hideOption)
                {
                    Gl.glTranslatef(0, -30, 0);
                }

                // The frame is 5 px larger on each side than the pitch rectangle, which spans the
                // pitch length across the screen and the pitch width down from 10 px below the top
                // edge.
                GameStateMenu.DrawButton6(OpenGL.Width / 2 - PitchDescription.PITCH_LENGTH / 2 - 5, 
                    OpenGL.Height - 10 - PitchDescription.PITCH_WIDTH - 5,
                    OpenGL.Width / 2 + PitchDescription.PITCH_LENGTH / 2 + 5, 
                    OpenGL.Height - 5);

                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Texture tex = TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(Pitch.Instance.Sheet).Texture);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex.ID);
                // Alpha test drops fully transparent texels so the pitch sprite's empty areas do
                // not cover the frame.
                Gl.glEnable(Gl.GL_ALPHA_TEST);
                Gl.glAlphaFunc(Gl.GL_GREATER, 0f);
                // Always takes frame 0 of the pitch animation.
                SpriteFrame sf = SpritesheetManager.Instance.GetSpriteSheet(Pitch.Instance.Sheet).Sprites[Pitch.Instance.Sprite].Animations[Pitch.Instance.Animation].Frames[0];
                Gl.glColor4f(1, 1, 1, 1);
                Gl.glBegin(Gl.GL_QUADS);
                {
                    // Texture coordinates are transposed against the vertices: the sprite's X
                    // range runs down the screen and its Y range runs across it, turning the
                    // sprite so the pitch lies horizontally.
                    Gl.glTexCoord2f((float)sf.X1 / (float)tex.Width, (float)sf.Y1 / (float)tex.Height);
                    Gl.glVertex2f((int)(OpenGL.Width / 2 - PitchDescription.PITCH_LENGTH / 2),
                    (int)(OpenGL.Height - 10 - PitchDescription.PITCH_WIDTH));

                    Gl.glTexCoord2f((float)sf.X1 / (float)tex.Width, (float)sf.Y2 / (float)tex.Height);
                    Gl.glVertex2f((int)(OpenGL.Width / 2 + PitchDescription.PITCH_LENGTH / 2),
                    (int)(OpenGL.Height - 10 - PitchDescription.PITCH_WIDTH));

                    Gl.glTexCoord2f((float)sf.X2 / (float)tex.Width, (float)sf.Y2 / (float)tex.Height);
                    Gl.glVertex2f((int)(OpenGL.Width / 2 + PitchDescription.PITCH_LENGTH / 2),
                    (int)(OpenGL.Height - 10));

                    Gl.glTexCoord2f((float)sf.X2 / (float)tex.Width, (float)sf.Y1 / (float)tex.Height);
                    Gl.glVertex2f((int)(OpenGL.Width / 2 - PitchDescription.PITCH_LENGTH / 2),
                    (int)(OpenGL.Height - 10));
                }
                Gl.glEnd();
                // Texturing and alpha test are switched off again so later 2D drawing is not
                // affected.
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
                Gl.glDisable(Gl.GL_ALPHA_TEST);

                // Moves the origin to the pitch rectangle's corner so batsman markers can be
                // placed in pitch-relative coordinates. This is undone after the loop.
                Gl.glTranslatef((int)(OpenGL.Width / 2 - PitchDescription.PITCH_LENGTH / 2),
                    (int)(OpenGL.Height - 10 - PitchDescription.PITCH_WIDTH), 0);


                for (int i = 0; i < 2; i++)
                {
                    // The batsman's Y offset becomes the screen x and the X offset becomes the
                    // screen y, matching the transposed pitch image.
                    int tx = (int)(parent.Batsman[i].Position.X - Pitch.Instance.Position.X);
                    int ty = (int)(parent.Batsman[i].Position.Y - Pitch.Instance.Position.Y);
                    // Clamps the position to between 20 and PITCH_LENGTH-26 so the arrow stays
                    // over the pitch image.
                    if (ty < 20)
                    {
                        ty = 20;
                    }
                    if (ty > PitchDescription.PITCH_LENGTH - 26)
                    {
                        ty = PitchDescription.PITCH_LENGTH - 26;
                    }
                    // With no Y velocity, the direction comes from where the batsman stands: the
                    // one with the lower Y gets "prevb" and the other gets "nextb". While moving,
                    // the sign of Y velocity decides instead.
                    if (parent.Batsman[i].Velocity == null || parent.Batsman[i].Velocity.Y == 0)
                    {
                        if (parent.Batsman[i].Position.Y < parent.Batsman[(i+1)%2].Position.Y)
                        {
                            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "prevb", 0, ty, tx);
                        }
                        else
                        {
                            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "nextb", 0, ty, tx);
                        }
                    }
                    else if (parent.Batsman[i].Velocity.Y < 0)
                    {
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "prevb", 0, ty, tx);
                    }
                    else
                    {
                        SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "nextb", 0, ty, tx);
                    }
                }

                Gl.glTranslatef(-(int)(OpenGL.Width / 2 - PitchDescription.PITCH_LENGTH / 2),
                    -(int)(OpenGL.Height - 10 - PitchDescription.PITCH_WIDTH), 0);

                if (!hideOption)
                {
                    Gl.glTranslatef(0, 30, 0);
                }
            }



            // Outside practice, all options are always shown.
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                hideOption = false;
            }

            // Walks backwards so earlier options are drawn last and end up on top. Indexes below
            // 1000 are hidden with hideOption, and indexes of 1000 or more are always drawn.
            for (int j = option.Count - 1; j >= 0; j--)
            {
                if ((option[j].Index < 1000 && !hideOption) || option[j].Index > 999)
                {
                    option[j].Draw(lidx, ms);
                }
            }

            // IsPowerplay 0 and 1 choose between the two powerplay textures. Any other value draws
            // no model.
            int powerplayType = parent.IsPowerplay;
            if (powerplayType == 0)
            {
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\bat_powerplay.bmp");
                // The spin is tied to frame time: 0.05 per ms, or 50 units per second.
                model.Rotation.Y += ms * 0.05f;
                model.Render(16, (OpenGL.Height / 2) - 16, 0, temp, ms, null, IsoModel.defaultLightColour, false);

            }
            else if (powerplayType == 1)
            {
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\bowl_powerplay.bmp");
                model.Rotation.Y += ms * 0.05f;
                model.Render(16, (OpenGL.Height / 2) - 16, 0, temp, ms, null, IsoModel.defaultLightColour, false);

            }

            // Any mouse movement shows the cursor again.
            if (global::Utility.Input.SDL.DeltaX != 0 || 
                global::Utility.Input.SDL.DeltaY != 0)
            {
                wakeup = 3;
            }
            if (!global::Utility.Input.SDL.UseGamepad && wakeup > 0)
            {
                // Losing ms/30 per frame means a wakeup of 3 lasts about 90 ms after the last
                // movement, whatever the frame rate.
                wakeup -= ms / 30;
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);
            }


            if (appealTime > 0)
            {
                // The appeal bar is shown only when a human bowls or the bowling is managed, and
                // never on a free hit.
                if (!TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling())
                {
                    if (!isFreehit)
                    {
                        // The bar is 30×140 px, placed 10 px from the left and 30 px from the top
                        // of the screen height, with a 4 px border.
                        int w = 30;
                        int h = 140;
                        int x0 = 10;
                        int y0 = OpenGL.Height - 20 - 10 - h;
                        int x1 = x0 + w;
                        int y1 = y0 + h;
                        int w0 = 4;
                        // Fill height is the share of MAX_TIME left, applied to the inner height
                        // of 132 px. For example, appealTime = MAX_TIME/2 gives tar = 66.
                        int tar = (int)((appealTime / MAX_TIME) * ((float)(h - w0 * 2)));

                        Colour bar0 = new Colour();
                        Colour bar1 = new Colour();
                        Colour border = new Colour(); 
                        Colour fill = new Colour();
                        bar0.Red = 0.25f;
                        bar0.Green = 0.125f;
                        bar0.Blue = 0.0f;
                        bar0.Alpha = 0.5f;
                        // The top colour grows with the fill, from (0.25, 0.125, 0) when empty to
                        // (1.0, 0.475, 0) when full, while bar0 stays dark.
                        bar1.Red = 0.25f + ((float)tar / ((float)(h - w0 * 2)) * (0.75f));
                        bar1.Green = 0.125f + ((float)tar / ((float)(h - w0 * 2)) * (0.35f));
                        bar1.Blue = 0.0f;
                        bar1.Alpha = 0.5f;
                        border.Red = border.Green = border.Blue = 0.0f;
                        border.Alpha = 0.5f;
                        fill.Red = fill.Green = fill.Blue = 1.0f;
                        fill.Alpha = 0.5f;

                        FontManager.Instance.GetFont(".\\textures\\simulatefont_" + OptionsManager.Instance.Theme + ".bmp");

                        Gl.glColor4f(1, 1, 1, 1);
                        GameStateMenu.DrawButton6(x0,
                            y0,
                            x1,
                            y1, fill);
                        OpenGL.DrawBox(x0 + w0,
                            y0 + w0,
                            x1 - w0,
                            y1 - w0, border);
                        // The fill rises from the inner bottom edge by tar pixels. Passing bar1
                        // twice and bar0 twice makes it shade between the two colours.
                        OpenGL.DrawBox(x0 + w0,
                            y1 - w0 - tar,
                            x1 - w0,
                            y1 - w0,
                            bar1, bar1, bar0, bar0);

                        // The vertical label's start is placed half its width before the bar's
                        // centre, moved back by the width of one "A".
                        GameState.DrawOutlineVertical((x0 + x1) / 2,
                            (y0 + y1) / 2 - area_font.MeasureString("APPEAL")[0] / 2 - area_font.MeasureString("A")[0],
                                1, "APPEAL", Colour.White, area_font);
                    }
                }
            }

            if (!hide && !TeamManager.Instance.IsCPUBatting())
            {
                // In career mode, the bar appears only when the player's side bats and the facing
                // batsman is the player.
                if (!parent.IsCareer || (parent.ShouldBat && PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].IsPlayer))
                {
                    if (OptionsManager.Instance.TimingBar)
                    {
                        // The camera zoom is saved, forced to 2.6 outside practice, and restored
                        // after the bar is drawn.
                        float z = parent.Camera.Zoom;
                        if (parent.IsPracticing == GameInstance.PracticeMode.None)
                        {
                            parent.Camera.Zoom = 2.6f;
                        }
                        // Holding hide's starting value keeps the 24 px shift and its undo
                        // balanced, even if hide becomes true part-way through this block.
                        bool temph = hide;
                        if (!temph && locked != -1 && OptionsManager.Instance.TimingBar)
                        {
                            Gl.glTranslatef(0, 24, 0);
                        }

                        // The bar is 240 px wide, centred, and runs from 5 to 27 px.
                        int x0 = OpenGL.Width / 2 - 120;
                        int x1 = x0 + 240;
                        int y0 = 5;
                        int y1 = 27;

                        // Marker width is Timing/100 · PITCH_WIDTH/3 · (1 + (4 - level)/3), where
                        // level comes from careerDifficulty in career mode. Level 4 gives a
                        // multiplier of 1 and level 1 gives 2. The result is never below 16 px.
                        int ts = (int)(((PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f) * (PitchDescription.PITCH_WIDTH / 3)) * (1 + (4.0f - (int)(parent.IsCareer ? (int)parent.careerDifficulty : (int)OptionsManager.Instance.Level)) / 3));
                        ts = Math.Max(ts, 16);
                        // Distance of the ball from the batsman's contact height in units of 16,
                        // clamped to ±0.5, negated and moved up by 0.5, so it runs from 0 (early)
                        // to 1 (late) as the ball comes on; that is the marker's place on the bar.
                        float ball_x = (Ball.Instance.Position.Y - (parent.Batsman[facing1].Position.Y + PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Height));
                        ball_x = ball_x / 16.0f;
                        if (ball_x < -0.5f)
                        {
                            ball_x = -0.5f;
                        }
                        if (ball_x > 0.5f)
                        {
                            ball_x = 0.5f;
                        }
                        ball_x = 0.5f - ball_x;

                        // late always holds the live position, and lastLate holds it once locked.
                        late = ball_x;

                        // Once lastLate has been set, the marker is frozen at that position
                        // instead of following the ball.
                        if (lastLate > -1f)
                        {
                            ball_x = lastLate;
                        }

                        finalTimingIndicator = ball_x;
                        // Maps the 0..1 position onto the 232 px inner width. For example, 0.5
                        // gives 116.
                        int ts_x = (int)(finalTimingIndicator * (x1 - x0 - 8));

                        string s = "";
                        // The target zone is ts wide and centred on the bar. If ts = 40, the zone
                        // runs from x0+100 to x0+140. The verdict is EARLY when the marker ends
                        // before it (ts_x < 56), LATE when it starts after it (ts_x > 136), and
                        // PERFECT when they overlap.
                        if (x0 + 4 + ts_x + ts < (x0 + x1) / 2 - ts / 2)
                        {
                            s = "EARLY";
                        }
                        else if (x0 + 4 + ts_x > (x0 + x1) / 2 + ts / 2)
                        {
                            s = "LATE";
                        }
                        else
                        {
                            s = "PERFECT!";
                        }

                        // Edge flags replace the timing verdict, checked in this order: bottom,
                        // top, inside, plain, leading. A top edge on a shot whose name contains
                        // "straight" or "drive", in any case, reads as TOE END.
                        if (bottomEdged)
                        {
                            s = "BOTTOM EDGE";
                        }
                        else if (topEdged)
                        {
                            if (sshot != null &&
                                    (sshot.ToLower().IndexOf("straight") != -1 ||
                                    sshot.ToLower().IndexOf("drive") != -1))
                            {
                                s = "TOE END";
                            }
                            else
                            {
                                s = "TOP EDGE";
                            }
                        }
                        else if (insideEdge)
                        {
                            s = "INSIDE EDGE";
                        }
                        else if (edged)
                        {
                            s = "EDGE";
                        }
                        else if (leadingEdge && !edged)
                        {
                            s = "LEADING EDGE";
                        }
                        // Every part of the bar gets this white, scaled by lockTime, added to its
                        // base colour. Its alpha falls from 1 to 0.5 as the lock runs, and is then
                        // multiplied by fadeTime capped at 1.
                        Colour fcolour = new Colour(1f, 1f, 1f, 1f).Multiply(lockTime);

                        Colour labelBorderColour = Colour.Grey.Add(fcolour);
                        if (lockTime > 0f)
                        {
                            labelBorderColour.Alpha = 1f - lockTime * 0.5f;
                        }
                        else
                        {
                            labelBorderColour.Alpha = 1f;
                        }

                        if (lockTime >= 1f)
                        {
                            labelBorderColour.Alpha *= Math.Min(1, fadeTime);
                        }

                        Gl.glColor4f(1, 1, 1, 1);
                        GameStateMenu.DrawButton4(x0, y0, x1, y1);

                        Colour tarColour = Colour.Red_.Add(fcolour);
                        if (lockTime > 0f)
                        {
                            tarColour.Alpha = 1f - lockTime * 0.5f;
                        }
                        else
                        {
                            tarColour.Alpha = 1f;
                        }
                        if (lockTime >= 1f)
                        {
                            tarColour.Alpha *= Math.Min(1, fadeTime);
                        }

                        GameStateMenu.DrawLabelFull((x0 + x1) / 2 - ts / 2, y0 + 4, (x0 + x1) / 2 + ts / 2, y1 - 4, tarColour);

                        Colour ballColour = Colour.BrightYellow.Add(fcolour);
                        if (lockTime > 0f)
                        {
                            ballColour.Alpha = 1f - lockTime * 0.5f;
                        }
                        else
                        {
                            ballColour.Alpha = 1f;
                        }
                        if (lockTime >= 1f)
                        {
                            ballColour.Alpha *= Math.Min(1, fadeTime);
                        }

                        // Clamps the marker inside the bar's right edge. This happens after the
                        // verdict is chosen, so the verdict uses the unclamped position.
                        if (x0 + 4 + ts_x + ts > x1)
                        {
                            ts_x = x1 - x0 - 4 - ts;
                        }

                        GameStateMenu.DrawButton6(x0 + 4 + ts_x, y0 + 4, x0 + 4 + ts_x + ts, y1 - 4, ballColour);

                        // After locking, lockTime climbs by ms/30 per frame and so takes about 30
                        // ms to reach 1. fadeTime then starts at 10 and falls by the same rate,
                        // giving 300 ms. Only its final 30 ms below 1 is visible as a fade.
                        // Reaching 0 sets hide, which stops both the timing bar and the shot
                        // label.
                        if (lockTime < 1 && lastLate > -1f)
                        {
                            lockTime += (ms/30.0f);
                            if (lockTime > 1f)
                            {
                                lockTime = 1;
                                fadeTime = 10;
                            }
                        }
                        else if (lockTime >= 1)
                        {
                            fadeTime -= (ms/30.0f);
                            if (fadeTime < 0)
                            {
                                fadeTime = 0;
                                hide = true;
                            }
                        }

                        int[] extents2 = area_font.MeasureString(s);
                        ballColour.Red = ballColour.Green = ballColour.Blue = 1.0f;
                        ballColour.Alpha = 1 * Math.Max(0.0f, Math.Min(1.0f, fadeTime));
                        GameState.DrawOutlineA((x0 + x1) / 2 - (extents2[0] / 2), (y0 + y1) / 2 + (extents2[1] / 2), s, ballColour, area_font);                    

                        Gl.glColor4f(1, 1, 1, 1);
                        if (parent.IsPracticing == GameInstance.PracticeMode.None)
                        {
                            parent.Camera.Zoom = z;
                        }
                        if (!temph && locked != -1 && OptionsManager.Instance.TimingBar)
                        {
                            Gl.glTranslatef(0, -24, 0);
                        }


                    }
                }
            }

            // The first contact with bat, pad or body copies the live position into lastLate, but
            // only while lastLate is still below -1. From the next frame on, the marker stays at
            // that point.
            if (hit || hitPad || hitBody)
            {
                if (lastLate < -1f)
                {
                    lastLate = late;
                }
            }

            // Once the ball is thrown, the batsmen run or a fielder holds it, show is cleared as
            // soon as the lockLate effect has died.
            if (Ball.Instance.Thrown || running || runningBack || heldBy != -1)
            {
                if (lockLate != null && lockLate.IsDead)
                {
                    show = false;
                } 
            }

            if (!hide)
            {
                // Values 0 to 7 of locked name the chosen shot. Any other value that is not -1
                // shows "-".
                if (locked != -1 && OptionsManager.Instance.TimingBar)
                {
                    string txt = "-";
                    if (locked == 0)
                    {
                        txt = "Front Foot";
                    }
                    else if (locked == 1)
                    {
                        txt = "Back Foot";
                    }
                    else if (locked == 2)
                    {
                        txt = "Front Foot Loft";
                    }
                    else if (locked == 3)
                    {
                        txt = "Back Foot Loft";
                    }
                    else if (locked == 4)
                    {
                        txt = "Front Foot Dab";
                    }
                    else if (locked == 5)
                    {
                        txt = "Back Foot Dab";
                    }
                    else if (locked == 6)
                    {
                        txt = "Front Foot Chip";
                    }
                    else if (locked == 7)
                    {
                        txt = "Back Foot Chip";
                    }

                    txt = txt.ToUpper();

                    int[] extents = area_font.MeasureString(txt);
                    Colour flashColour = new Colour();
                    flashColour.Red = 0.75f;
                    flashColour.Green = 1.0f;
                    flashColour.Blue = 0.75f;
                    // A negative fadeTime counts as fully visible, and otherwise the alpha is
                    // fadeTime clamped to 0..1.
                    flashColour.Alpha = 1 * Math.Max(0.0f, Math.Min(1.0f, fadeTime < 0 ? 1 : fadeTime));

                    // The label sits in the same 5..27 px band as the timing bar but is only 120
                    // px wide. The 24 px shift applied to the timing bar while a shot is locked
                    // keeps the two from overlapping.
                    int x0 = OpenGL.Width / 2 - 60;
                    int x1 = x0 + 120;
                    int y0 = 5;
                    int y1 = 27;
                    GameStateMenu.DrawButton6(x0, y0, x1, y1);
                    flashColour.Red = flashColour.Green = flashColour.Blue = 1.0f;
                    flashColour.Alpha = 1 * Math.Max(0.0f, Math.Min(1.0f, fadeTime < 0 ? 1 : fadeTime));
                    GameState.DrawOutlineA((x0 + x1) / 2 - (extents[0] / 2), (y0 + y1) / 2 + (extents[1] / 2), txt, flashColour, area_font);

                    Gl.glColor4f(1, 1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Moves the match clock on by TIME_UPDATE times t and the batsmen's time in by 1.33 t; in
        /// Test mode the session breaks follow the clock.
        /// </summary>
        private void MoveClock(float t)
        {
            TimeManager.Instance.Time += GameInstance.TIME_UPDATE * t;
            parent.InningStatistics[parent.InningNumber].UpdateTime(1.33f * t);
            if (parent.Mode == GameInstance.GameMode.Test)
            {
                float progTime = TimeManager.Instance.Time;
                // The breaks come at clock values of 45000, 54000 and 63000. Each call moves
                // InningBreak on by one stage at most, so a jump from 44000 to 55000 sets stage 1
                // in this call and stage 2 in the next.
                if (parent.InningBreak < 1 && progTime >= 45000f)
                {
                    parent.InningBreak = 1;
                }
                else if (parent.InningBreak == 1 && progTime >= 54000f)
                {
                    parent.InningBreak = 2;
                }
                else if (parent.InningBreak == 2 && progTime >= 63000f)
                {
                    parent.InningBreak = 3; 
                }
            }
        }

    }
}
