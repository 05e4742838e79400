/*
 * Draws the delivery-selection screen each frame; this half of the partial class only renders and
 * reads the state that the input half changes. ProcessVisual shows just the loader during quick
 * simulation or CPU bowling, and a "host is busy" panel while paused. Otherwise, in any practice
 * mode except None, it draws a title banner and a help banner for the current subState, plus a
 * panel for that step: the ball indicator, a pulsing approach target, a speed slider or a movement
 * slider. The menu options and the mouse cursor are then drawn on top. The speed and movement
 * steps share the single slider field, and the approach pulse keeps its size and direction in
 * cSize and cDir between frames.
 */
using System;

using Utility.Graphics;

using InputHelper = Utility.Input.SDL;
using ConfigMaths = Cricket.Utility.Maths;
using ConfigResources = Resources;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public partial class GameStateChooseDelivery : GameState
    {
        /// <summary>
        /// Steps of delivery selection; ProcessVisual draws no banners or panels once subState is
        /// Done.
        /// </summary>
        public enum ChooseDeliveryState { ChooseBall, ChooseApproach, ChoosePosition, ChooseMovement, ChooseSpeed, Done };
        /// <summary>
        /// Holds one complete delivery choice; the constructor gives a seam delivery, of normal
        /// sub-type, full length and middle line.
        /// </summary>
        class BallDef
        {
            public Ball.BallType type;
            public PlayerDescription.BallType subType;
            public Ball.LengthState length;
            public Ball.LineState line;
            /// <summary>
            /// Defaults to 25 in the constructor.
            /// </summary>
            public int approach;
            
            public BallDef()
            {
                type = Ball.BallType.Seam;
                subType = PlayerDescription.BallType.Normal;
                length = Ball.LengthState.Full;
                line = Ball.LineState.Middle;
                approach = 25;
            }
        }

        /// <summary>
        /// Draws four gui sprites at the top, bottom, left and right of a circle of radius r around
        /// (x, y), which marks the target's edge. Only x, y and r affect what is drawn.
        /// </summary>
        private void DrawTarget(float x, float y, float r, int d, int ds, Colour ic, Colour oc)
        {
            float arc = (float)Math.PI * 2.0f / d;
            int gap = d / (4 + ds);

            // Moves the current matrix 0.1 along z before the sprites are blitted.
            Tao.OpenGl.Gl.glTranslatef(0.0f, 0.0f, 0.1f);
            
            Tao.OpenGl.Gl.glColor3f(1, 1, 1);

            // Depth writes are off while the markers are blitted and are turned back on at the
            // end, so the markers leave the depth buffer unchanged.
            Tao.OpenGl.Gl.glDepthMask(false);

            float xp = x; float yp = y - r;

           // The top and bottom markers are 7.5 wide and 3 high, offset 1.5 vertically so they sit
           // centred on the circle's edge.
           ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                    "gui",
                    "circle1",
                    0,
                    xp - 3.25f, yp - 1.5f,
                    7.5f, 2.0f * 1.5f);

            xp = x; yp = y + r;
            ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                    "gui",
                    "circle3",
                    0,
                    xp - 3.25f, yp - 1.5f,
                    7.5f, 2.0f * 1.5f);

            // The left and right markers swap those sizes, giving 3 wide by 7.5 high.
            xp = x - r; yp = y;
            ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                    "gui",
                    "circle2",
                   0,
                    xp - 1.5f, yp - 3.25f,
                    2.0f * 1.5f, 7.5f);

            xp = x + r; yp = y;
            ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                    "gui",
                    "circle4",
                    0,
                    xp - 1.5f, yp - 3.25f,
                    2.0f * 1.5f, 7.5f);

            Tao.OpenGl.Gl.glDepthMask(true);
        }

        /// <summary>
        /// ms is the frame time and drives the target pulse and the cursor fade.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Quick simulation only advances the loader; nothing else is drawn.
            if (parent.QuickSim) { Game.UpdateLoader(ms, true, 500, true); return; }

            ConfigResources.Fonts.Font f = ConfigResources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

            // While paused, the scene is drawn, then covered with a black box. A 50-pixel-high
            // panel inset 50 from each side holds the centred message; n[0] and n[1] are the
            // measured text width and height.
            if (paused)
            {
                parent.Display(ms);
                string mess = parent.HostName + " is busy...";

                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                int[] n = f.MeasureString(mess);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);
                Tao.OpenGl.Gl.glColor3f(1, 1, 1);
                f.DrawString(OpenGL.Width / 2 - n[0] / 2, OpenGL.Height / 2 + n[1] / 2, mess, 0);

                return;
            }

            // When the CPU bowls, the player has nothing to choose, so only the loader is shown.
            if (TeamManager.Instance.IsCPUBowling() || parent.QuickSim) { Game.UpdateLoader(ms, true, 500, true); return; }

            // Banners and panels appear only while a step is open and the game is in a practice
            // mode other than None.
            if (subState != ChooseDeliveryState.Done && !parent.QuickSim && !TeamManager.Instance.IsCPUBowling() && parent.IsPracticing != Game.PracticeMode.None)
            {
                Tao.OpenGl.Gl.glColor3f(1, 1, 1);

                string t = "";
                string b = "";

                // Every step except Done sets a title and a help line, so t and b are never empty
                // inside this block.
                switch (subState)
                {
                    case ChooseDeliveryState.ChoosePosition: t = "CHOOSE POSITION"; b = (char)9 + " - lock in position"; break;
                    case ChooseDeliveryState.ChooseBall: t = "CHOOSE DELIVERY"; b = (char)9 + " - lock in delivery"; break;
                    case ChooseDeliveryState.ChooseApproach: t = "CHOOSE APPROACH"; b = (char)9 + " - lock in approach"; break;
                    case ChooseDeliveryState.ChooseMovement: t = "CHOOSE MOVEMENT"; b = (char)0 + "/" + (char)2 + " - reduce, " + (char)1 + "/" + (char)3 + " - increase, " + (char)9 + " - lock in"; break;
                    case ChooseDeliveryState.ChooseSpeed: t = "CHOOSE SPEED"; b = (char)0 + "/" + (char)2 + " - reduce, " + (char)1 + "/" + (char)3 + " - increase, " + (char)9 + " - lock in"; break;
                }

                int[] n = f.MeasureString(t);
                Colour c = new Colour();

                c.Red = 0.75f; c.Green = 1.00f; c.Blue = 0.75f;
                c.Alpha = 1.00f;

                // The title panel is the text width plus 10, centred horizontally and spanning y 5
                // to 25. For text 200 wide on an 800-wide screen, x1 = 210, which gives a panel
                // from 295 to 505.
                int x1 = n[0] + 10;
                int xx1 = OpenGL.Width / 2 - x1 / 2;
                int xx2 = OpenGL.Width / 2 + x1 / 2;

                int y1 = 5;
                int yy1 = 5 + 20;

                GameStateMenu.DrawButton6(xx1, y1, xx2, yy1);

                c.Red = c.Green = c.Blue = 1.0f;
                c.Alpha = 1.0f;
                // The text is centred in the panel; half its height is added to y to place it
                // vertically.
                DrawOutlineA((xx1 + xx2) / 2 - n[0] / 2, (y1 + yy1) / 2 + n[1] / 2, t, c, f);

                n = f.MeasureString(b);

                x1 = n[0] + 10;
                xx1 = OpenGL.Width / 2 - x1 / 2;
                xx2 = OpenGL.Width / 2 + x1 / 2;

                // The help panel uses the same centring, in a band from 60 to 35 pixels above the
                // bottom of the screen.
                y1 = OpenGL.Height - 60;
                yy1 = OpenGL.Height - 35;

                GameStateMenu.DrawButton6(xx1, y1, xx2, yy1);

                c.Red = c.Green = c.Blue = 1.0f;
                c.Alpha = 1.0f;
                DrawOutlineA((xx1 + xx2) / 2 - n[0] / 2, (y1 + yy1) / 2 + n[1] / 2, b, c, f);

                // validBalls maps the selected ballList entry to its animation in the indicators
                // sheet. Its first frame gives the size of the sprite drawn at the screen centre.
                if (subState == ChooseDeliveryState.ChooseBall)
                {
                    int x = (int)ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("indicators").Sprites["indicators"].Animations[validBalls[ballList[idx]]].Frames[0].Width;
                    int y = (int)ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("indicators").Sprites["indicators"].Animations[validBalls[ballList[idx]]].Frames[0].Height;

                    int[] m = f.MeasureString(ballList[idx]);

                    // The panel is widened to whichever is wider, the label or the sprite.
                    int xxx1 = OpenGL.Width / 2 - m[0] / 2;
                    xxx1 = Math.Min(xxx1, OpenGL.Width / 2 - x / 2);

                    int xxx2 = OpenGL.Width / 2 + m[0] / 2;
                    xxx2 = Math.Max(xxx2, OpenGL.Width / 2 + x / 2);

                    // The top of the panel is the sprite's top edge; the bottom reaches past the
                    // label, which starts 20 pixels below the sprite.
                    int yyy1 = OpenGL.Height / 2 - y / 2;
                    yyy1 = Math.Min(yyy1, OpenGL.Height / 2 + y / 2 + 5 + 15);

                    int yyy2 = OpenGL.Height / 2 + y / 2;
                    yyy2 = Math.Max(yyy2, OpenGL.Height / 2 + y / 2 + 5 + 15 + m[1]);

                    // The padding is 15 on the left, top and right, and 5 at the bottom.
                    xxx1 -= 15; yyy1 -= 15; xxx2 += 15; yyy2 += 5;

                    GameStateMenu.DrawButton6(xxx1, yyy1, xxx2, yyy2);

                    ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("indicators").BlitSprite2D(
                        "indicators",
                        validBalls[ballList[idx]],
                        0,
                        OpenGL.Width / 2 - x / 2, OpenGL.Height / 2 - y / 2);

                    Tao.OpenGl.Gl.glColor3f(1, 1, 1);
                    // The friendly name is shown when one is registered; otherwise the raw list
                    // key is drawn. Both are centred using the width of the key measured above.
                    if (displayName.ContainsKey(ballList[idx]))
                    {
                        f.DrawString(OpenGL.Width / 2 - m[0] / 2, OpenGL.Height / 2 + y / 2 + 5 + 15 + m[1] / 2, displayName[ballList[idx]], 1);
                    }
                    else
                    {
                        f.DrawString(OpenGL.Width / 2 - m[0] / 2, OpenGL.Height / 2 + y / 2 + 5 + 15 + m[1] / 2, ballList[idx], 1);
                    }
                }
                else if (subState == ChooseDeliveryState.ChooseApproach)
                {
                    // parent.Look runs before the depth test is enabled and the target drawn;
                    // OpenGL.Stop3D ends that pass before the 2D pulse update.
                    parent.Look(ms);

                    Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_DEPTH_TEST);
                    // The target sits at ax across the pitch and 180 - PITCH_LENGTH/2 along it.
                    // Its radius is (8 - skill/100*3) * cSize, so a skill of 100 gives 5*cSize and
                    // a skill of 50 gives 6.5*cSize.
                    DrawTarget(ax, 180 - PitchDescription.PITCH_LENGTH / 2, (8 - PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100.0f * 3) * cSize, 16, 1, Colour.White, Colour.DarkRed);
                    
                    OpenGL.Stop3D();

                    // cSize grows while cDir is 0 and shrinks otherwise, at (1.1 - skill/100)*0.1
                    // per unit of ms. That is 0.01 at skill 100 and 0.11 at skill 0, so weaker
                    // bowlers pulse faster.
                    cSize += ms * (cDir == 0 ? 1 : -1) * (1.1f - PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100.0f) * 0.1f;

                    // The upper limit is 1.5 + (1 - skill/100), which is 2.0 at skill 50. Passing
                    // it snaps cSize back to 1.5 and reverses the pulse, so weaker bowlers see a
                    // jump back from a larger peak.
                    if (cSize > 1.5f + (1.0f - (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill/100.0f)))
                    {
                        cDir = 1;
                        cSize = 1.5f;
                    }
                    else if (cSize < 0.5f)
                    {
                        cSize = 0.5f;
                        cDir = 0;
                    }
                }
                else if (subState == ChooseDeliveryState.ChooseSpeed)
                {
                    // The label is drawn four times in black, offset by one pixel each way, to
                    // outline the white copy drawn last.
                    string mess = "SPEED";
                    int[] size = f.MeasureString(mess);

                    GameStateMenu.DrawButton6(OpenGL.Width / 2 - size[0] / 2 - 10, OpenGL.Height / 2 - 33, OpenGL.Width / 2 + size[0] / 2 + 10, OpenGL.Height / 2 - 3);
                    Tao.OpenGl.Gl.glColor4f(0.0f, 0.0f, 0.0f, 1.0f);

                    f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);
                    f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);
                    f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2 - 1, mess, 0);
                    f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2 + 1, mess, 0);
                    Tao.OpenGl.Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

                    f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);

                    // The slider range comes from the active bowler's speed limits.
                    float min = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MinSpeed;
                    float max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed;

                    // In career mode a bowler whose type name does not contain "spin" has the top
                    // speed scaled by Strength/70, capped at 1. Strength 56 gives 0.8 of MaxSpeed;
                    // 70 or more leaves it unchanged.
                    if (parent.IsCareer && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToLower().IndexOf("spin") == -1)
                    {
                        max *= Math.Min(1.0f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.Strength / 70.0f);
                    }

                    // The speed slider is the only one built with a "km/h" unit, so an empty Unit
                    // means the movement slider is current and must be replaced.
                    if (slider == null || slider.Unit.Length == 0)
                    {
                        slider = new MenuSlider(OpenGL.Width / 2 - 100, OpenGL.Height / 2 + 2, OpenGL.Width / 2 + 100, OpenGL.Height / 2 + 32, min, max, speed, 1, "km/h", "", false);
                    }

                    // Range and value are copied in every frame, so changes made to speed
                    // elsewhere show immediately.
                    slider.Min = min;
                    slider.Max = max;
                    slider.Value = speed;
                    slider.Draw(-1, ms);
                }
                else if (subState == ChooseDeliveryState.ChooseMovement)
                {
                    // The movement slider appears only for delivery types other than ArmBall,
                    // Normal, TopSpin and Flipper.
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType != PlayerDescription.BallType.ArmBall &&
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType != PlayerDescription.BallType.Normal &&
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType != PlayerDescription.BallType.TopSpin &&
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType != PlayerDescription.BallType.Flipper)
                    {
                        string mess = "SEAM";

                        // The label comes from the type name: "SWING" if it contains swing, "SPIN"
                        // if it contains spin, and "SEAM" otherwise.
                        if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType.ToString().ToLower().IndexOf("swing") != -1) { mess = "SWING"; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType.ToString().ToLower().IndexOf("spin") != -1) { mess = "SPIN"; }

                        int[] size = f.MeasureString(mess);

                        GameStateMenu.DrawButton6(OpenGL.Width / 2 - size[0] / 2 - 10, OpenGL.Height / 2 - 33, OpenGL.Width / 2 + size[0] / 2 + 10, OpenGL.Height / 2 - 3);
                        Tao.OpenGl.Gl.glColor4f(0.0f, 0.0f, 0.0f, 1.0f);

                        f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);
                        f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);
                        f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2 - 1, mess, 0);
                        f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2 + 1, mess, 0);
                        Tao.OpenGl.Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

                        f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 - 18 + size[1] / 2, mess, 0);

                        // The minimum is always 0; the chain below takes the maximum from the
                        // bowler's limit for the current delivery type.
                        float min = 0.0f;
                        float max = 0.0f;

                        if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Normal) { min = 0.0f; max = 0.0f; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.Normal; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SwingLeg) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSwingLeg; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SwingLeg; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SwingOff) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSwingOff; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SwingOff; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SeamLeg) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSeamLeg; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SeamLeg; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SeamOff) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSeamOff; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SeamOff; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpinLeg; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.LegSpin; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin) { min = 0.0f; max = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpinOff; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.OffSpin; }

                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.ArmBall) { min = 0.0f; max = 0.0f; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.ArmBall; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.TopSpin) { min = 0.0f; max = 0.0f; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.TopSpin; }
                        else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Flipper) { min = 0.0f; max = 0.0f; PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.Flipper; }

                        // The movement slider has an empty unit, so a non-empty Unit means the
                        // speed slider is current and a movement slider must be built.
                        if (slider == null || slider.Unit.Length > 0)
                        {
                            slider = new MenuSlider(OpenGL.Width / 2 - 100, OpenGL.Height / 2 + 2, OpenGL.Width / 2 + 100, OpenGL.Height / 2 + 32, min, max, special, 1, "", "", true, false);
                        }

                        slider.Min = min;
                        slider.Max = max;
                        // The slider shows the special value, refreshed every frame like speed.
                        slider.Value = special;
                        slider.Draw(-1, ms);

                        Tao.OpenGl.Gl.glColor3f(1, 1, 1);
                    }
                }
            }

            // Options are drawn from last to first. Those with an Index below 1000 are hidden
            // while hideOption is set; those with 1000 or more are always drawn.
            for (int i = option.Count - 1; i >= 0; i--)
            {
                if ((option[i].Index < 1000 && !hideOption) || option[i].Index > 999)
                {
                    option[i].Draw(lidx, ms);
                }
            }
            
            // Any mouse movement sets wakeup to 3.0. With the mouse in use, it drops by ms/30 per
            // frame, so the cursor stays visible until 90 ms units pass without movement.
            if (InputHelper.DeltaX != 0 || InputHelper.DeltaY != 0) { wakeup = 3.0f; }
            if (!InputHelper.UseGamepad && wakeup > 0)
            {
                wakeup -= ms / 30.0f;

                Tao.OpenGl.Gl.glColor3f(1, 1, 1);
                ConfigResources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D(
                    "gui",
                    "cursor",
                    0,
                    InputHelper.MouseX, InputHelper.MouseY);
            }
        }
    }
}
