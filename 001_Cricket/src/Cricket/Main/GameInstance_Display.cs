/*
 * Draws one frame of the match view and also advances some match state from inside the draw loop.
 * Simulation flags, an empty state stack or a menu on top end the call at once; otherwise the top
 * of the state stack picks between the live 3D scene, the quick-simulation path and a plain
 * background. The 3D path fills `toRender`, then draws sky, field, pitch, adverts, Test-match
 * rough, time-of-day shadows, players, clouds and the practice nets, optionally through an
 * offscreen buffer with post-process shaders. After the scene it handles rain interruptions, the
 * revised target, overs reduction, the camera-name label and the score, minimap, stamina and clock
 * overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Cricket.Main
{
    public partial class GameInstance
    {
        
        /// <summary>
        /// Returns true only from the first early exit, after switching to 2D mode; every other
        /// path returns false, including the exit for message and chooser states. A negative ratio
        /// makes the 3D path clear the screen and draw with a step of zero. It also makes the
        /// quick-simulation checks that read `originalRatio` fall through to full drawing, so a
        /// caller can force a complete redraw this way.
        /// </summary>
        public bool Display(float ratio)
        {

            // Besides the simulation flags, this exit catches an empty stack, which guards every
            // later `Peek` in the method. It also catches any state derived from GameStateMenu,
            // except that a replay state is never treated as a menu here, whatever its base class.
            // Replays therefore reach the 3D path below.
            if (this.QuickSim || this.SimulateUntilGame || this.SimulateFromStart || this.state.Count == 0 || (this.state.Peek().GetType() != typeof(GameStateReplay) && this.state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu))))
            {
                global::Utility.Graphics.OpenGL.Init2D();
                return true;
            }
            // Both counters are zeroed on every frame that gets past the early exit.
            Skipped = 0;
            Total = 0;
            // This default font is used later for the camera label, the score panel, the HUD bars
            // and the practice history boxes, so it is fetched once per frame.
            Resources.Fonts.Font fnt = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
            // Captured once per frame. Later checks use it to keep drawing the scene during a
            // replay, to hide the live score panel and clock, and to place the camera label.
            bool Replayed = this.state.Peek().GetType() == typeof(GameStateReplay);
            if (this.state.Count > 0)
            {
                // `state.Count > 0` always holds here because of the exit above. With a message,
                // bowler chooser or batsman chooser on top, the method returns false before the
                // depth clear, so this method draws nothing of the scene on that frame.
                if (this.state.Peek().GetType() == typeof(GameStateMessage) || this.state.Peek().GetType() == typeof(GameStateChooseBowler) || this.state.Peek().GetType() == typeof(GameStateChooseBatsman))
                {
                    return false;
                }
            }
            // Only depth is cleared. The colour buffer is cleared further down, and only when
            // ratio is negative.
            Tao.OpenGl.Gl.glClear(Tao.OpenGl.Gl.GL_DEPTH_BUFFER_BIT);
            
            // `&&` binds tighter than `||`, so this reads: (not a summary, and the
            // quick-simulation option off or ratio negative, and neither end-of-match nor a menu
            // on top) OR a replay on top. A replay always takes this branch. A quick-simulation
            // frame with a non-negative ratio drops to the `else if` near the end of the method,
            // which draws only a background and cursor.
            if (!this.IsSummary && (!Cricket.Main.GameObject.OptionsManager.Instance.QuickSimulation || ratio < 0)
                && this.state.Peek().GetType() != typeof(GameStateEndOfMatch) && !this.state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu))
                || this.state.Peek().GetType() == typeof(GameStateReplay))
            {
                // Keeps the caller's sign, because ratio is clamped to zero next. The `quick` test
                // and the world-drawing test below read `originalRatio`, so a forced redraw still
                // draws everything.
                float originalRatio = ratio;
                if (ratio < 0)
                {
                    // A negative ratio clears the whole screen and then advances everything by a
                    // step of 0, so nothing animates on this frame.
                    global::Utility.Graphics.OpenGL.Clear();
                    ratio = 0;
                }

                #region Cameras
                // Each camera whose key is held selects itself and saves the options file, on
                // every frame the key reads as down. The loop does not stop at the first match, so
                // with several keys held the highest index wins. `changes` queues indices for the
                // on-screen camera-name label and skips a repeat of the last one: holding key 2
                // for many frames adds 2 once, while 2, then 3, then 2 queues [2, 3, 2].
                int cameraIndex;
                for (cameraIndex = 0; cameraIndex < this.cameras.Count; cameraIndex++)
                {
                    if (global::Utility.Input.SDL.Key(this.cameras[cameraIndex].Key))
                    {
                        Cricket.Main.GameObject.OptionsManager.Instance.Camera = cameraIndex;
                        Cricket.Main.GameObject.OptionsManager.Instance.Save(APPFOLDER + @"\data\options.ini");

                        if (this.changes.Count == 0 || this.changes[this.changes.Count - 1] != cameraIndex)
                            this.changes.Add(cameraIndex);
                    }
                }
                // F10 toggles the action camera at most once per second through `lastCheck`. After
                // a toggle it pumps SDL input until no key reads as pressed, so the frame blocks
                // while F10 is held down.
                if (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_F10))
                {
                    if (DateTime.Now.Subtract(this.lastCheck).TotalMilliseconds > 1000)
                    {
                        this.lastCheck = DateTime.Now;
                        while (global::Utility.Input.SDL.KeyPressed)
                            global::Utility.Input.SDL.Update();
                        this.actionCam = !this.actionCam;
                    }
                }
                #endregion

                // `quick` is true only when the `quickSim` field is set, the caller's ratio is
                // non-negative and no replay is on top. In that case the 3D scene is skipped and
                // the `else` branch near the end runs the simulation.
                bool quick = this.quickSim && originalRatio >= 0 && !(this.state.Peek().GetType() == typeof(GameStateReplay));
                if (!quick)
                {
                    // Four innings for Test matches and super overs, two otherwise. The same bound
                    // reappears in the scene and shadow checks below, so a new mode must change
                    // all three places together.
                    int maxInnings = this.mode == Cricket.Main.GameInstance.GameMode.Test ? 4 : this.IsSuperOver ? 4 : 2;
                    // The scene is drawn only once the match has started and while the innings
                    // index is below the limit. Menus are skipped unless a replay is on top.
                    if (this.started && this.state.Count > 0 && this.inningNumber < maxInnings && (!this.state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)) || Replayed))
                    {
                        #region Start Sound
                        // The crowd loop needs music volume above 0.01. It is started at volume 0
                        // and faded in when it is not loaded, or when it is silent and not already
                        // fading, so the loop is never restarted while it is fading in or audible.
                        bool crowdPlaying = Cricket.Main.GameObject.OptionsManager.Instance.MusicVolume > 0.01 && GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\crowd0.ogg") != null;
                        if (Cricket.Main.GameObject.OptionsManager.Instance.MusicVolume > 0.01)
                        {
                            if (!crowdPlaying || (GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\crowd0.ogg").Volume <= 0.01f && GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\crowd0.ogg").Fade == GameEngine.Resources.Sound.Sound.FadeEffect.None))
                            {
                                GameEngine.Resources.Sound.Sound sound = GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(@".\music\crowd0.ogg", 0, true);
                                if (sound != null)
                                    GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\crowd0.ogg").FadeIn(0.00033333333f);
                            }
                        }
                        // Menu music is faded out with the same step as the crowd fade-in, and
                        // only while it is still audible above 0.01, so the fade is not restarted
                        // on every frame once the music is quiet.
                        if (Cricket.Main.GameObject.OptionsManager.Instance.MusicVolume > 0.01 && GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\menu.ogg") != null && GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\menu.ogg").Volume > 0.01f)
                        {
                            GameEngine.Resources.Sound.Sound sound = GameEngine.Resources.Sound.SoundManager.Instance.FindSound(@".\music\menu.ogg");
                            if (sound != null)
                                sound.FadeOut(0.00033333333f);
                        }
                        #endregion

                        #region Scene Rendering
                        // `toRender` is rebuilt from scratch each frame. The sheet update, the
                        // shadow pass and the object pass all walk it in insertion order, so the
                        // order of these `Add` calls is the draw order.
                        if ((this.mode != Cricket.Main.GameInstance.GameMode.Test && this.inningNumber < (this.IsSuperOver ? 4 : 2)) || (this.mode == Cricket.Main.GameInstance.GameMode.Test && this.inningNumber < 4))
                        {
                            //Render Scene

                            toRender.Clear();
                            // The two stumps are always first and are drawn even in practice and
                            // on large steps.
                            toRender.Add(this.stump[0]);
                            toRender.Add(this.stump[1]);


                            // In practice mode no umpires are drawn. The `ratio < 9` checks here
                            // and below drop umpires, batsmen, keeper, fielders and bowler on
                            // frames whose step is 9 or more. Stumps and ball are still drawn, and
                            // so is the practice bowler.
                            if (this.isPracticing == PracticeMode.None)
                            {
                                if (ratio < 9)
                                {
                                    toRender.Add(this.umpire[0]);
                                }
                                if (ratio < 9)
                                {
                                    toRender.Add(this.umpire[1]);
                                }
                            }
                            // While `checkNoBall` is set, neither batsman is added. In practice
                            // only `batsman[0]` is ever drawn.
                            if (!checkNoBall)
                            {
                                if (ratio < 9)
                                {
                                    toRender.Add(this.batsman[0]);
                                }
                                if (this.isPracticing == PracticeMode.None)
                                {
                                    if (ratio < 9)
                                    {
                                        toRender.Add(this.batsman[1]);
                                    }
                                }
                            }
                            // Always true at this point, so the ball is added on every frame that
                            // reaches here.
                            if (this.state.Count > 0)
                            {
                                toRender.Add(Cricket.Main.GameObject.Ball.Instance);

                            }

                            // In match play the keeper, the first `Fielders` entries of `fielder`
                            // and the bowler are added under the same step limit. In practice only
                            // the bowler is added, with no step limit.
                            if (this.isPracticing == PracticeMode.None)
                            {
                                if (ratio < 9)
                                {
                                    toRender.Add(this.wicketKeeper);
                                    for (int j = 0; j < this.Fielders; j++)

                                    {
                                        toRender.Add(this.fielder[j]);
                                    }
                                    if (ratio < 9)
                                    {
                                        toRender.Add(this.bowler);
                                    }
                                }
                            }
                            else
                            {
                                toRender.Add(this.bowler);
                            }
                        }
                        // The exact type is compared, so objects of a class derived from Player
                        // would not get their sheets updated here.
                        for (int j = 0; j < this.toRender.Count; j++)
                        {
                            if (this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Player))
                            {
                                (this.toRender[j] as Cricket.Main.GameObject.Player).UpdateSheets();
                            }
                        }
                        #endregion

                        #region Generic Vars
                        // With the OpenGL2 option the whole scene is drawn into an offscreen
                        // buffer. `StopFBO` further down, under the same option, closes it before
                        // post-processing, and the two must stay paired.
                        if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2)
                            global::Utility.Graphics.OpenGL.StartFBO(true);

                        // The camera is placed first so that the model-view-projection, its
                        // inverse and the frustum built from `modelview` and `projection` describe
                        // this frame's view. Reordering these calls would cull against the
                        // previous frame's camera.
                        this.Look(ratio);
                        global::Utility.Graphics.OpenGL.CalculateModelViewProjection();
                        global::Utility.Graphics.OpenGL.InvertModelview();
                        global::Utility.Graphics.OpenGL.SetFrustum(this.modelview, this.projection);


                        // The profiler section name opened here must match the `Stop` call after
                        // the world block. That call runs whether or not the world is drawn.
                        Profiler.Start("GFX_Environment");

                        // Sky and sky clouds are drawn only in match play, so practice frames have
                        // no sky.
                        if (this.isPracticing == PracticeMode.None)
                        {
                            Cricket.Main.GameObject.Field.Instance.RenderSky(false);
                            Cricket.Main.GameObject.Field.Instance.RenderClouds(false);
                        }

                        #endregion
                        // The world is skipped only when QuickSim is on and the caller's ratio is
                        // non-negative. A forced redraw still draws it.
                        if (!this.QuickSim || originalRatio < 0)
                        {
                            #region Draw World

                            // During a rain delay the field is advanced with 100 times the step,
                            // e.g. ratio 1 is passed as 100. The cloud update below does the same,
                            // so the delay passes much faster on screen.
                            if (this.state.Count > 0 && this.state.Peek().GetType() == typeof(GameStateRainDelay))
                                Cricket.Main.GameObject.Field.Instance.Render(camera, ratio * 100, false, this, false);
                            else
                                Cricket.Main.GameObject.Field.Instance.Render(camera, ratio, false, this, false);




                            // These static Pitch fields are set just before the pitch render so
                            // that it sees this match's mode and whether batting practice is
                            // running.
                            Cricket.Main.GameObject.Pitch.mode = this.Mode;
                            Cricket.Main.GameObject.Pitch.practice = this.isPracticing == PracticeMode.Batting;
                            Cricket.Main.GameObject.Pitch.Instance.Render(ratio, camera);

                            #region Adverts

                            // Adverts are drawn only in match play, and only when the sprite sheet
                            // `set_ads_` plus the field's `ad` value is loaded. Both use alpha
                            // 0.35. The first is centred on `Stumps[0]` X and a third of
                            // `BoundaryRadiusH` below it in Y.
                            if (this.isPracticing == PracticeMode.None)
                            {
                                if (Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad) != null)
                                {

                                    float adX = Stumps[0].Position.X;
                                    float adY = Stumps[0].Position.Y - Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH / 3;


                                    float adWidth = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).Sprites["set_ads_" + Cricket.Main.GameObject.Field.Instance.ad].Animations["ad1"].Frames[0].Width;
                                    float adHeight = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).Sprites["set_ads_" + Cricket.Main.GameObject.Field.Instance.ad].Animations["ad1"].Frames[0].Height;
                                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).BlitSprite2DAlpha("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad, "ad1", 0, adX - (adWidth / 2), adY - (adHeight / 2), 0.35f);


                                    // The second advert moves sideways by a third of
                                    // `BoundaryRadiusW`, to the side given by the active batsman's
                                    // hand, and sits at the middle of the pitch length. It is
                                    // rotated by -π/2. With `BoundaryRadiusW` 300 it sits 100
                                    // units right of the stumps for a right-hander and 100 left
                                    // for a left-hander.
                                    adX = Stumps[0].Position.X + (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == Cricket.Main.GameObject.PlayerDescription.HandType.Right ? Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW / 3 : -Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW / 3);
                                    adY = Cricket.Main.GameObject.Pitch.Instance.Position.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2;
                                    adWidth = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).Sprites["set_ads_" + Cricket.Main.GameObject.Field.Instance.ad].Animations["ad2"].Frames[0].Width;
                                    adHeight = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).Sprites["set_ads_" + Cricket.Main.GameObject.Field.Instance.ad].Animations["ad2"].Frames[0].Height;
                                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad).BlitSprite2DRotateAlpha("set_ads_" + Cricket.Main.GameObject.Field.Instance.ad, "ad2", 0, adX - (adWidth / 2), adY - (adHeight / 2), -(float)(Math.PI / 2), 0.35f);
                                }
                            }
                            #endregion
                            // Blending is switched off and the colour reset to opaque white, so
                            // the rough pass and later drawing start from a known state.
                            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                            Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                            // Only Test matches draw pitch rough. The pitch is split into a
                            // ROUGH_W by ROUGH_H grid, and each cell is drawn as a `rough` sprite
                            // whose size and opacity grow with the average wear around it. All
                            // cell blits happen inside the one `glBegin(GL_QUADS)` / `glEnd` pair
                            // below.
                            if (this.mode == Cricket.Main.GameInstance.GameMode.Test)
                            {
                                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("ball").Apply();
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);
                                Tao.OpenGl.Gl.glBlendFunc(Tao.OpenGl.Gl.GL_SRC_ALPHA, Tao.OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                for (int w = 0; w < ROUGH_W; w++)
                                {
                                    for (int h = 0; h < ROUGH_H; h++)
                                    {
                                        // Cell position is the pitch origin, plus the cell's
                                        // fraction of the pitch width or length, plus a fixed
                                        // per-cell jitter from `roughOfs`. Index 0 is the X offset
                                        // and index 1 the Y offset.
                                        float x = Cricket.Main.GameObject.Pitch.Instance.Position.X + ((float)w / ROUGH_W) * Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH + roughOfs[w, h, 0];
                                        float y = Cricket.Main.GameObject.Pitch.Instance.Position.Y + ((float)h / ROUGH_H) * Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH + roughOfs[w, h, 1];
                                        float alpha = 0, t = 0;
                                        // Not flipped: each cell averages `rough` over its 3 by 3
                                        // neighbourhood, clipped at the grid edges. A corner cell
                                        // averages 4 values, an edge cell 6 and an inner cell 9,
                                        // with `t` counting how many were added.
                                        if (!this.IsFlipped)
                                        {

                                            for (int i = -1; i <= 1; i++)
                                            {
                                                if (i + h > -1 && i + h < ROUGH_H)
                                                {
                                                    for (int j = -1; j <= 1; j++)
                                                    {
                                                        if (j + w > -1 && j + w < ROUGH_W)
                                                        {
                                                            alpha += rough[j + w, i + h];
                                                            t++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Flipped: the grid is read mirrored on both axes, so
                                            // cell (w, h) averages the neighbourhood of
                                            // (ROUGH_W-1-w, ROUGH_H-1-h). Draw positions stay the
                                            // same, so the wear pattern turns end for end with the
                                            // view. With ROUGH_W 10, cell 0 reads around column 9.
                                            for (int i = -1; i <= 1; i++)
                                            {
                                                if (i + (ROUGH_H - 1) - h > -1 && i + (ROUGH_H - 1) - h < ROUGH_H)
                                                {
                                                    for (int j = -1; j <= 1; j++)
                                                    {
                                                        if (j + (ROUGH_W - 1) - w > -1 && j + (ROUGH_W - 1) - w < ROUGH_W)
                                                        {
                                                            alpha += rough[j + (ROUGH_W - 1) - w, i + (ROUGH_H - 1) - h];
                                                            t++;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Turns the neighbourhood sum into a mean. The centre cell
                                        // is always in range, so `t` is at least 1 by here.
                                        if (t > 0)
                                            alpha /= t;
                                        // Cells whose mean is 0.01 or less are skipped. Otherwise
                                        // opacity is `alpha * 0.5` and the size is `PITCH_WIDTH/10
                                        // * alpha * 2` by `PITCH_LENGTH/20 * alpha * 2`. A mean of
                                        // 0.5 gives opacity 0.25 and a sprite `PITCH_WIDTH/10` by
                                        // `PITCH_LENGTH/20`. The `roughImg` frame is mirrored the
                                        // same way as the averaging.
                                        if (this.clouds != null)
                                        {
                                            if (this.IsFlipped)
                                            {
                                                if (alpha > 0.01f)
                                                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("ball")._BlitSprite2DAlphaScaleImmediate("ball", "rough", this.roughImg[(ROUGH_W - 1) - w, (ROUGH_H - 1) - h], x, y, alpha * 0.5f, (Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 10f) * alpha * 2, (Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 20f) * alpha * 2);
                                            }
                                            else
                                            {
                                                if (alpha > 0.01f)
                                                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("ball")._BlitSprite2DAlphaScaleImmediate("ball", "rough", this.roughImg[w, h], x, y, alpha * 0.5f, (Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 10f) * alpha * 2, (Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 20f) * alpha * 2);
                                            }
                                        }
                                    }
                                }
                                // Closes the single quad batch opened before the grid loop. `Undo`
                                // then releases what `Apply` set for the `ball` sheet, and
                                // blending is turned off again.
                                Tao.OpenGl.Gl.glEnd();
                                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("ball").Undo();
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                // The delivery's puff effect is drawn only in Test mode, and only
                                // while a deliver state with a non-null `puff` is on top.
                                if (this.state.Peek().GetType() == typeof(GameStateDeliver) && (this.state.Peek() as GameStateDeliver).puff != null)
                                    (this.state.Peek() as GameStateDeliver).puff.Render(ratio, camera);
                            }
                            #endregion
                        }
                        Profiler.Stop("GFX_Environment");

                        Cricket.Main.GameObject.LightManager.Instance.List.Clear();
                        // In a replay or while `udrs` is set, a pad hit draws a translucent blue
                        // strip 6 units wide from `stump[0]` X along the whole pitch length.
                        if (Replayed || udrs)
                        {
                            if (this.hitPadReplay)
                                global::Utility.Graphics.OpenGL.DrawBoxBlend((int)this.stump[0].Position.X - 0, (int)Cricket.Main.GameObject.Pitch.Instance.Position.Y, (int)this.stump[0].Position.X + 6, (int)Cricket.Main.GameObject.Pitch.Instance.Position.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH, new global::Utility.Graphics.Colour(0, 0.45f, 0.9f, 0.3f));
                        }

                        // Objects are skipped only while a dangerous cloud and a rain-delay state
                        // coincide. Otherwise they are drawn while the innings index is in range
                        // and the current innings has an over list, which the ball calls below
                        // need for `Over.Count`.
                        if (this.clouds == null || !this.clouds.IsDangerous || this.state.Count <= 0 || this.state.Peek().GetType() != typeof(GameStateRainDelay))
                        {
                            if ((this.mode != Cricket.Main.GameInstance.GameMode.Test && this.inningNumber < maxInnings) || (this.mode == Cricket.Main.GameInstance.GameMode.Test && this.inningNumber < 4))
                            {
                                if (this.inningStatistics[this.inningNumber].Over != null)
                                {
                                    #region Shadows And Render Remaining

                                    Profiler.Start("GFX_Shadows");

                                    // The model class reads the game mode from a static field, so
                                    // it is set before any player or shadow is drawn.
                                    global::Resources.Models.AnimatedModel.mode = this.Mode;
                                    if (this.toRender != null)
                                    {
                                        // The stencil shadow setup: polygon offset pulls shadow
                                        // geometry toward the viewer, depth writes stop so shadows
                                        // do not hide anything, and the stencil test is enabled.
                                        // Every path below ends by restoring these three states.
                                        Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL);
                                        Tao.OpenGl.Gl.glPolygonOffset(-1.0f, -1.0f);
                                        Tao.OpenGl.Gl.glDepthMask(false);
                                        Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_STENCIL_TEST);
                                        float mul = 0;
                                        // Fractional hour, e.g. 14:30 gives 14.5. The shadow
                                        // strength `mul` depends only on this value and on the
                                        // match mode.
                                        float hour = Cricket.Main.GameObject.TimeManager.Instance.Hour + Cricket.Main.GameObject.TimeManager.Instance.Minute / 60f;
                                        if (this.Mode != GameMode.Test)
                                        {
                                            // Outside Test mode, sun shadows exist from 7:00 to
                                            // 17:30, with `mul = 0.3 - clamp((hour-12)/6*0.3, 0,
                                            // 1)`. Hour 9 clamps to 0 and gives 0.3, hour 15 gives
                                            // 0.15, and hour 17.5 gives 0.025, so shadows are full
                                            // in the morning and fade after noon.
                                            if (hour >= 7 && hour <= 17.5f)
                                            {
                                                mul = 0.3f - (float)Math.Min(1, Math.Max(0, (hour - 12) / 6 * 0.3f));
                                            }
                                            if (mul > 0)
                                            {
                                                // First pass: colour writes off, and every pixel the
                                                // shadow geometry covers gets stencil value 1.
                                                // Nothing visible is drawn in this pass.
                                                Tao.OpenGl.Gl.glClear(Tao.OpenGl.Gl.GL_STENCIL_BUFFER_BIT);
                                                Tao.OpenGl.Gl.glColorMask(false, false, false, false);
                                                Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_ALWAYS, 1, 1);
                                                Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_REPLACE);
                                                // The sun direction is scaled by 2000 and W is set
                                                // to 0, the usual homogeneous convention for a
                                                // direction rather than a point. (0, 0, 1) is passed
                                                // as the second vector.
                                                Cricket.Utility.Maths.Vector3D light = Cricket.Main.GameObject.TimeManager.Instance.Light.Multiply(2000);
                                                light.W = 0;
                                                global::Utility.Graphics.OpenGL.StartShadows(light, new Cricket.Utility.Maths.Vector3D(0, 0, 1));
                                                for (int j = 0; j < this.toRender.Count; j++)
                                                {
                                                    // The ball shadow also needs the over count, the
                                                    // bowler and the mode. The `else if` filter skips
                                                    // objects of exact type Player that are named
                                                    // "Player", unless they are umpires. The rest go to
                                                    // Player's own shadow call with weight 1, or to the
                                                    // generic `RenderShadow`.
                                                    if (this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Ball))
                                                    {
                                                        (this.toRender[j] as Cricket.Main.GameObject.Ball).RenderShadow(ratio, this.inningStatistics[this.inningNumber].Over.Count, this.bowler, camera, Mode);
                                                    }
                                                    else if (!(this.toRender[j].Name.CompareTo("Player") == 0 && this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Player) && (this.toRender[j] as Cricket.Main.GameObject.Player).Role != GameObject.Player.PlayerRole.Umpire))
                                                    {
                                                        if (this.toRender[j] is Cricket.Main.GameObject.Player)
                                                            (this.toRender[j] as Cricket.Main.GameObject.Player).RenderShadow(1, ratio, camera, Mode == Cricket.Main.GameInstance.GameMode.Test);
                                                        else
                                                            this.toRender[j].RenderShadow(ratio, camera);
                                                    }
                                                }
                                                // Second pass: a screen-sized black quad with alpha
                                                // `mul` is drawn in 2D only where the stencil is 1.
                                                // The stencil is zeroed as it goes, so overlapping
                                                // shadows darken only once.
                                                global::Utility.Graphics.OpenGL.StopShadows();
                                                global::Utility.Graphics.OpenGL.Init2D();
                                                Tao.OpenGl.Gl.glColorMask(true, true, true, true);
                                                Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_EQUAL, 1, 1);
                                                Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO);
                                                Tao.OpenGl.Gl.glColor4f(0, 0, 0, mul);
                                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);
                                                Tao.OpenGl.Gl.glBlendFunc(Tao.OpenGl.Gl.GL_SRC_ALPHA, Tao.OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
                                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                                Tao.OpenGl.Gl.glVertex2i(0, 0);
                                                Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, 0);
                                                Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                                Tao.OpenGl.Gl.glVertex2i(0, global::Utility.Graphics.OpenGL.Height);
                                                Tao.OpenGl.Gl.glEnd();
                                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                                global::Utility.Graphics.OpenGL.Stop2D();
                                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                            }
                                            // After 17:30 in limited-overs modes, floodlight
                                            // shadows replace the sun with `mul = min(1,
                                            // (hour-17)/8)`. For example 17.5 gives 0.0625, 21
                                            // gives 0.5, and 1 is reached at 25.
                                            if (hour > 17.5f && Mode != GameMode.Test)
                                            {
                                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL);
                                                Tao.OpenGl.Gl.glPolygonOffset(-1.0f, -1.0f);
                                                Tao.OpenGl.Gl.glDepthMask(false);
                                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_STENCIL_TEST);
                                                mul = (float)Math.Min(1, (hour - 17) / 8);
                                                if (mul > 0)
                                                {
                                                    Tao.OpenGl.Gl.glClear(Tao.OpenGl.Gl.GL_STENCIL_BUFFER_BIT);
                                                    Tao.OpenGl.Gl.glColorMask(false, false, false, false);
                                                    Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_ALWAYS, 1, 1);
                                                    Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_REPLACE);
                                                    // The ball's shadow is drawn once for each of the
                                                    // four floodlights, each in its own
                                                    // `StartShadows`/`StopShadows` pair. Players and
                                                    // stumps get weight 4 instead of 1. Other objects
                                                    // cast no floodlight shadow.
                                                    for (int j = 0; j < this.toRender.Count; j++)
                                                    {
                                                        if (this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Ball))
                                                        {
                                                            for (int i = 0; i < 4; i++)
                                                            {
                                                                global::Utility.Graphics.OpenGL.StartShadows(Cricket.Main.GameObject.TimeManager.Instance.FloodLight[i], new Cricket.Utility.Maths.Vector3D(0, 0, 1));
                                                                (this.toRender[j] as Cricket.Main.GameObject.Ball).RenderShadow(ratio, this.inningStatistics[this.inningNumber].Over.Count, this.bowler, camera, this.Mode);
                                                                global::Utility.Graphics.OpenGL.StopShadows();
                                                            }
                                                        }
                                                        else if (!(this.toRender[j].Name.CompareTo("Player") == 0 && this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Player) && (this.toRender[j] as Cricket.Main.GameObject.Player).Role != GameObject.Player.PlayerRole.Umpire))
                                                        {
                                                            if (this.toRender[j] is Cricket.Main.GameObject.Player)
                                                                (this.toRender[j] as Cricket.Main.GameObject.Player).RenderShadow(4, ratio, camera, Mode == Cricket.Main.GameInstance.GameMode.Test);
                                                            else if (this.toRender[j] is Cricket.Main.GameObject.Stumps)
                                                                (this.toRender[j] as Cricket.Main.GameObject.Stumps).RenderShadow(4, ratio, camera);
                                                        }
                                                    }
                                                    // The same darkening quad as the sun pass, but with
                                                    // the floodlight `mul`.
                                                    global::Utility.Graphics.OpenGL.Init2D();
                                                    Tao.OpenGl.Gl.glColorMask(true, true, true, true);
                                                    Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_EQUAL, 1, 1);
                                                    Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO);
                                                    Tao.OpenGl.Gl.glColor4f(0, 0, 0, mul);
                                                    Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);
                                                    Tao.OpenGl.Gl.glBlendFunc(Tao.OpenGl.Gl.GL_SRC_ALPHA, Tao.OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
                                                    Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                                    Tao.OpenGl.Gl.glVertex2i(0, 0);
                                                    Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, 0);
                                                    Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                                    Tao.OpenGl.Gl.glVertex2i(0, global::Utility.Graphics.OpenGL.Height);
                                                    Tao.OpenGl.Gl.glEnd();
                                                    Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                                    global::Utility.Graphics.OpenGL.Stop2D();
                                                    Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Test matches keep sun shadows until 20:00 with a
                                            // gentler slope of 0.275. Hour 18 gives 0.025 and hour
                                            // 20 gives about -0.067, so no shadow is drawn then.
                                            if (hour >= 7 && hour <= 20)
                                            {
                                                mul = 0.3f - (float)Math.Min(1, Math.Max(0, (hour - 12) / 6 * 0.275f));
                                            }
                                            if (mul > 0)
                                            {
                                                Tao.OpenGl.Gl.glClear(Tao.OpenGl.Gl.GL_STENCIL_BUFFER_BIT);
                                                Tao.OpenGl.Gl.glColorMask(false, false, false, false);
                                                Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_ALWAYS, 1, 1);
                                                Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_KEEP, Tao.OpenGl.Gl.GL_REPLACE);
                                                Cricket.Utility.Maths.Vector3D light = Cricket.Main.GameObject.TimeManager.Instance.Light.Multiply(2000);
                                                light.W = 0;
                                                global::Utility.Graphics.OpenGL.StartShadows(light, new Cricket.Utility.Maths.Vector3D(0, 0, 1));
                                                for (int j = 0; j < this.toRender.Count; j++)
                                                {
                                                    if (this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Ball))
                                                    {
                                                        (this.toRender[j] as Cricket.Main.GameObject.Ball).RenderShadow(ratio, this.inningStatistics[this.inningNumber].Over.Count, this.bowler, camera, Mode);
                                                    }
                                                    else if (!(this.toRender[j].Name.CompareTo("Player") == 0 && this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Player) && (this.toRender[j] as Cricket.Main.GameObject.Player).Role != GameObject.Player.PlayerRole.Umpire))
                                                    {
                                                        if (this.toRender[j] is Cricket.Main.GameObject.Player)
                                                            (this.toRender[j] as Cricket.Main.GameObject.Player).RenderShadow(1, ratio, camera, Mode == Cricket.Main.GameInstance.GameMode.Test);
                                                        else
                                                            this.toRender[j].RenderShadow(ratio, camera);
                                                    }
                                                }
                                                global::Utility.Graphics.OpenGL.StopShadows();
                                                global::Utility.Graphics.OpenGL.Init2D();
                                                Tao.OpenGl.Gl.glColorMask(true, true, true, true);
                                                Tao.OpenGl.Gl.glStencilFunc(Tao.OpenGl.Gl.GL_EQUAL, 1, 1);
                                                Tao.OpenGl.Gl.glStencilOp(Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO, Tao.OpenGl.Gl.GL_ZERO);
                                                Tao.OpenGl.Gl.glColor4f(0, 0, 0, mul);
                                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);
                                                Tao.OpenGl.Gl.glBlendFunc(Tao.OpenGl.Gl.GL_SRC_ALPHA, Tao.OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
                                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                                Tao.OpenGl.Gl.glVertex2i(0, 0);
                                                Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, 0);
                                                Tao.OpenGl.Gl.glVertex2i(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                                Tao.OpenGl.Gl.glVertex2i(0, global::Utility.Graphics.OpenGL.Height);
                                                Tao.OpenGl.Gl.glEnd();
                                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                                global::Utility.Graphics.OpenGL.Stop2D();
                                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                            }
                                        }
                                        // Undoes the shadow setup, so the object pass writes depth
                                        // normally and is not clipped by stale stencil values.
                                        Tao.OpenGl.Gl.glDepthMask(true);
                                        Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_STENCIL_TEST);
                                        Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_POLYGON_OFFSET_FILL);
                                        Profiler.Stop("GFX_Shadows");
                                        Profiler.Start("GFX_Objects");
                                        // The object pass walks `toRender` again with the same
                                        // filter as the shadow pass, so an object skipped there is
                                        // skipped here too.
                                        for (int j = 0; j < this.toRender.Count; j++)
                                        {

                                            if (this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Ball))
                                            {
                                                Profiler.Start("\tGFX_Ball");
                                                (this.toRender[j] as Cricket.Main.GameObject.Ball).Render(ratio, this.inningStatistics[this.inningNumber].Over.Count, this.bowler, camera, Mode, this);
                                                Profiler.Stop("\tGFX_Ball");
                                            }
                                            else if (!(this.toRender[j].Name.CompareTo("Player") == 0 && this.toRender[j].GetType() == typeof(Cricket.Main.GameObject.Player) && (this.toRender[j] as Cricket.Main.GameObject.Player).Role != GameObject.Player.PlayerRole.Umpire))
                                            {

                                                // The facing batsman's name and animation are read
                                                // once per player drawn. They are only used by the
                                                // action-camera test that follows.
                                                if (this.toRender[j] is Cricket.Main.GameObject.Player)
                                                {
                                                    string facingName = this.Batsman[this.InningStatistics[InningNumber].Facing].Name;
                                                    string facingAnimation = this.Batsman[this.InningStatistics[InningNumber].Facing].Animation;
                                                    // With the action camera on and no replay, the
                                                    // condition matches the human-controlled facing
                                                    // batsman (ball not held, thrown or hit, and no
                                                    // "shot" animation), or the human-controlled bowler
                                                    // or keeper. Only the human bowler changes anything:
                                                    // during the run-up or while choosing a delivery,
                                                    // the bowler is drawn in wireframe.
                                                    if (this.actionCam && this.state.Count > 0 && this.state.Peek().GetType() != typeof(GameStateReplay))
                                                    {
                                                        if (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(facingName) && Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[facingName].IsPlayer
                                                            && (this.toRender[j] as Cricket.Main.GameObject.Player).Name == facingName
                                                            && Cricket.Main.GameObject.Ball.Instance.State != GameObject.Ball.BallState.Held && Cricket.Main.GameObject.Ball.Instance.State != GameObject.Ball.BallState.Thrown
                                                            && Cricket.Main.GameObject.Ball.Instance.State != GameObject.Ball.BallState.Hit && facingAnimation.IndexOf("shot") == -1
                                                            || ((Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(this.Bowler.Name) && Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[this.Bowler.Name].IsPlayer
                                                                && (this.toRender[j] as Cricket.Main.GameObject.Player).Name == this.Bowler.Name || Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(this.WicketKeeper.Name) && Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[this.WicketKeeper.Name].IsPlayer
                                                                && (this.toRender[j] as Cricket.Main.GameObject.Player).Name == this.WicketKeeper.Name)))
                                                        {
                                                            if (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List.ContainsKey(this.Bowler.Name) && Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[this.Bowler.Name].IsPlayer
                                                                && (this.toRender[j] as Cricket.Main.GameObject.Player).Name == this.Bowler.Name)
                                                            {
                                                                if (this.state.Peek().GetType() == typeof(GameStateRunUp) || this.state.Peek().GetType() == typeof(GameStateChooseDelivery))
                                                                {
                                                                    Tao.OpenGl.Gl.glPolygonMode(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_LINE);
                                                                    Wireframe = true;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Each player gets its own profiler section named
                                                    // from role and name. `Start` and `Stop` must build
                                                    // the same string.
                                                    Profiler.Start("\tGFX_" + (this.toRender[j] as Cricket.Main.GameObject.Player).Role + "_" + (this.toRender[j] as Cricket.Main.GameObject.Player).Name);
                                                    (this.toRender[j] as Cricket.Main.GameObject.Player).Render(ratio, camera, Mode == Cricket.Main.GameInstance.GameMode.Test, this);
                                                    Profiler.Stop("\tGFX_" + (this.toRender[j] as Cricket.Main.GameObject.Player).Role + "_" + (this.toRender[j] as Cricket.Main.GameObject.Player).Name);
                                                    // Fill mode is restored right after this one player,
                                                    // so the wireframe never leaks to later objects or
                                                    // passes.
                                                    if (Wireframe)
                                                    {
                                                        Tao.OpenGl.Gl.glPolygonMode(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_FILL);
                                                        Wireframe = false;
                                                    }
                                                }
                                                else
                                                {
                                                    Profiler.Start("\tGFX_" + (this.toRender[j].GetType()));
                                                    this.toRender[j].Render(ratio, camera);
                                                    Profiler.Stop("\tGFX_" + (this.toRender[j].GetType()));
                                                }
                                            }
                                        }
                                        Profiler.Stop("GFX_Objects");
                                    }
                                    #endregion
                                }
                            }
                        }

                        #region Clouds
                        // Clouds need `clouds` set and not `quickSim`. The type test lets rain
                        // delay, replay and every non-menu state through.
                        if (!this.quickSim && this.clouds != null && this.state.Count > 0)
                        {
                            if (this.state.Peek().GetType() == typeof(GameStateRainDelay) || !this.state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)) || this.state.Peek().GetType() == typeof(GameStateReplay))
                            {
                                Profiler.Start("GFX_Clouds");
                                // Match play sets zoom to 2.6 here and leaves it there. The HUD
                                // blocks further down divide by 2.6 for their bars and then put
                                // this value back.
                                if (this.isPracticing == PracticeMode.None)
                                    camera.Zoom = 2.6f;
                                
                                // Drawing is skipped while simulating, but the clouds still update
                                // every frame, 100 times faster during a rain delay. That keeps
                                // the weather moving and lets the rain-end checks below react.
                                if (!Cricket.Main.GameObject.OptionsManager.Instance.Simulate && !this.QuickSim)
                                    this.clouds.Render(camera, this);
                                if (this.state.Count > 0 && this.state.Peek().GetType() == typeof(GameStateRainDelay))
                                    this.clouds.Update(camera, ratio * 100);
                                else
                                    this.clouds.Update(camera, ratio);
                                Profiler.Stop("GFX_Clouds");
                            }
                        }
                        #endregion

                        

                        #region Boundary

                        Profiler.Start("GFX_Stadium");

                        // The stadium is drawn every frame. The nets and poles that follow exist
                        // only in match play.
                        Cricket.Main.GameObject.Field.Instance.RenderStadium(this, ratio);

                        #region Screens
                        if (this.isPracticing == PracticeMode.None)
                        {
                            // The 14 pipes are built once, on the first match-play frame, and
                            // cached in `Poles`. They are placed from the pitch position at that
                            // moment, so a later pitch move would not move them. The texture added
                            // first is the one the metal pipes use.
                            if (this.Poles == null)
                            {
                                Resources.Textures.TextureManager.Instance.AddTexture(@".\textures\brushed_metal.jpg", new Resources.Textures.TextureDescription());

                                this.Poles = new Cricket.Main.GameObject.IsoModel[14];

                                Cricket.Utility.Maths.Vector3D center = Cricket.Main.GameObject.Pitch.Instance.Position.Copy();
                                center.X += Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2;
                                center.Y += Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2;
                                // Layout values: `a` and `a2` are heights passed as the third
                                // value of each triple, `cpos` is a small offset, `cx`/`cy` widen
                                // the outer wall entries sideways and toward the near end, and
                                // `ph` pushes them past the far end. Sideways the outer entries
                                // sit `20 + cx` = 245 units beyond the pitch edge.
                                float a = 160;
                                float a2 = 80;
                                float cpos = 1.25f;
                                float cx = 225;
                                float cy = 175;
                                float ph = 375;

                                // Entries 8 to 13 use `wall.jpg`, or `court.jpg` for 13, and span
                                // the outer rectangle. Each `CreatePipe` call gets two coordinate
                                // triples and a texture path. The centre is cast to int before the
                                // offsets are applied, so fractional parts of the pitch position
                                // are dropped.
                                this.Poles[10] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, a, (int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, 0, @".\textures\wall.jpg");
                                this.Poles[11] = this.CreatePipe((int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, a, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, 0, @".\textures\wall.jpg");
                                
                                
                                
                                this.Poles[8] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, a, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, 0, @".\textures\wall.jpg");
                                this.Poles[9] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, a, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, 0, @".\textures\wall.jpg");

                                this.Poles[12] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, a, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, a, @".\textures\wall.jpg");
                                this.Poles[13] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cx, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 - cy, 0, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cx, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2 + ph, 0, @".\textures\court.jpg");


                                // Entries 0 to 7 use brushed metal and follow the inner rectangle
                                // 20 units outside the pitch edges. Those with third value 0 and
                                // `a2` run from the ground up, and the rest run along at height
                                // `a2`.
                                this.Poles[0] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2, a2 - cpos / 2, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20 - cpos / 2, a2 + cpos / 2, @".\textures\brushed_metal.jpg");
                                this.Poles[3] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20 + cpos / 2, a2 - cpos / 2, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20 - cpos / 2, a2 + cpos / 2, @".\textures\brushed_metal.jpg");

                                this.Poles[4] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, a2, (int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 + cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, 0, @".\textures\brushed_metal.jpg");
                                this.Poles[5] = this.CreatePipe((int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 - cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, a2, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, 0, @".\textures\brushed_metal.jpg");
                                this.Poles[6] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, a2, (int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 + cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 0, @".\textures\brushed_metal.jpg");
                                this.Poles[7] = this.CreatePipe((int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 - cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, a2, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 0, @".\textures\brushed_metal.jpg");

                                this.Poles[1] = this.CreatePipe((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 - cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, a2 - cpos / 2, (int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20 + cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, a2 + cpos / 2, @".\textures\brushed_metal.jpg");
                                this.Poles[2] = this.CreatePipe((int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 - cpos / 2, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, a2 - cpos / 2, (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20 + cpos / 2, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, a2 + cpos / 2, @".\textures\brushed_metal.jpg");
                                
                            }

                            #region Net

                            // The four net panels are built once and cached like the poles: the
                            // back at the near end, left and right along the full length, and a
                            // roof at height 80. Each is a 20 by 20 cloth with its orientation
                            // passed last.
                            if (this.Net == null)
                            {
                                this.Net = new Cricket.Main.GameObject.Cloth[4];
                                Cricket.Utility.Maths.Vector3D center = Cricket.Main.GameObject.Pitch.Instance.Position.Copy();
                                center.X += Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2;
                                center.Y += Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2;
                                this.Net[0] = new Cricket.Main.GameObject.Cloth((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 0,
                                    (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 80,
                                    20, 20, Cricket.Main.GameObject.Cloth.Orientation.Back);
                                this.Net[1] = new Cricket.Main.GameObject.Cloth((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 0,
                                    (int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, 80,
                                    20, 20, Cricket.Main.GameObject.Cloth.Orientation.Left);
                                this.Net[2] = new Cricket.Main.GameObject.Cloth((int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 0,
                                    (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, 80,
                                    20, 20, Cricket.Main.GameObject.Cloth.Orientation.Right);
                                this.Net[3] = new Cricket.Main.GameObject.Cloth((int)center.X - Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 - 20, (int)center.Y - Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 - 20, 80,
                                    (int)center.X + Cricket.Main.GameObject.PitchDescription.PITCH_WIDTH / 2 + 20, (int)center.Y + Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH / 2 + 20, 80,
                                    20, 20, Cricket.Main.GameObject.Cloth.Orientation.Top);
                            }

                            // Nets and then poles are drawn every match-play frame from the cached
                            // arrays. Their lengths of 4 and 14 are fixed at creation.
                            for (int i = 0; i < this.Net.Length; i++)
                            {
                                this.Net[i].Render(camera);
                            }

                            for (int i = 0; i < this.Poles.Length; i++)
                            {
                                this.Poles[i].Render(0, 0, 0, camera, 1, null, null);
                            }
                            #endregion
                        }
                        #endregion

                        Profiler.Stop("GFX_Stadium");

                        #endregion

                        // Closes the offscreen buffer opened before the scene, under the same
                        // option.
                        if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2)
                            global::Utility.Graphics.OpenGL.StopFBO();

                        global::Utility.Graphics.OpenGL.Stop3D();

                        // Post-processing starts by downsampling the high-resolution buffer. Each
                        // enabled pass then starts its shader, sets uniforms, draws a
                        // screen-filling quad inside `StartFBO(false)` / `StopFBO` and unbinds its
                        // texture units, so the next pass starts clean. Passes run in a fixed
                        // order: depth of field, bloom, desaturate, motion blur, toon, SSAO.
                        if (Cricket.Main.GameObject.OptionsManager.Instance.OpenGL2)
                        {
                            global::Utility.Graphics.OpenGL.DownsampleFBO(global::Utility.Graphics.OpenGL.hiresColourBuffer[0], global::Utility.Graphics.OpenGL.FBO_HIRES_WIDTH, global::Utility.Graphics.OpenGL.FBO_HIRES_HEIGHT);

                            if (postDOF)
                            {
                                shader_dof.Start();
                                // Uniform locations are looked up by name every frame. A name the
                                // shader lacks gives -1, and GL ignores `glUniform` calls at -1,
                                // so a renamed uniform silently stops working instead of failing.
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "texture0");
                                int texture1 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "texture1");
                                int texture2 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "texture2");
                                int camerarange = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "camerarange");
                                int focalDepth = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "focalDepth");
                                int range = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "range");
                                int strength = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_dof.programId, "strength");
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1i(texture1, 1);
                                Tao.OpenGl.Gl.glUniform1i(texture2, 2);
                                // `camerarange` gets the fixed pair (1, 4000), the same pair the
                                // toon and SSAO passes use.
                                Tao.OpenGl.Gl.glUniform2fv(camerarange, 1, new float[] { 1, 4000 });
                                Tao.OpenGl.Gl.glUniform1f(focalDepth, dofFocalDepth);
                                Tao.OpenGl.Gl.glUniform1f(range, dofRange);
                                Tao.OpenGl.Gl.glUniform1f(strength, dofStrength);

                                global::Utility.Graphics.OpenGL.StartFBO(false);

                                // Texture unit 0 holds depth, 1 the colour buffer and 2 the
                                // high-resolution colour buffer, matching the
                                // `texture0`..`texture2` samplers set above. Texture coordinate
                                // v=1 is paired with screen y=0 on every quad in these passes.
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.depthBuffer[0]);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.colourBuffer[0]);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 2);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.hiresColourBuffer[0]);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();

                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 2);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);

                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_dof.Stop();
                            }

                            if (postBloom)
                            {
                                // Bloom first writes the bright parts of the low-resolution buffer
                                // (set by `bloomThreshold`) with a quad of low-resolution size,
                                // without opening the FBO. It then blurs the low-resolution buffer
                                // once horizontally and once vertically, and composites it over
                                // the colour buffer with `baseIntensity` and `bloomIntensity`.
                                shader_threshold.Start();
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_threshold.programId, "texture0");
                                int threshold = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_threshold.programId, "threshold");
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1f(threshold, bloomThreshold);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.lowresColourBuffer[0]);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.FBO_LOWRES_WIDTH, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.FBO_LOWRES_WIDTH, global::Utility.Graphics.OpenGL.FBO_LOWRES_HEIGHT);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.FBO_LOWRES_HEIGHT);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                shader_threshold.Stop();
                                global::Utility.Graphics.OpenGL.UpdateDownsampledFBO(global::Utility.Graphics.OpenGL.lowresColourBuffer[0], global::Utility.Graphics.OpenGL.FBO_LOWRES_WIDTH, global::Utility.Graphics.OpenGL.FBO_LOWRES_HEIGHT);
                                for (int i = 0; i < 1; i++)
                                {

                                    global::Utility.Graphics.OpenGL.ShaderBlurHorizontal(shader_horizontalblur, global::Utility.Graphics.OpenGL.lowresColourBuffer[0], global::Utility.Graphics.OpenGL.lowresColourBuffer[0], global::Utility.Graphics.OpenGL.FBO_LOWRES_WIDTH, global::Utility.Graphics.OpenGL.FBO_LOWRES_HEIGHT);
                                    global::Utility.Graphics.OpenGL.ShaderBlurVertical(shader_verticalblur, global::Utility.Graphics.OpenGL.lowresColourBuffer[0], global::Utility.Graphics.OpenGL.lowresColourBuffer[0], global::Utility.Graphics.OpenGL.FBO_LOWRES_WIDTH, global::Utility.Graphics.OpenGL.FBO_LOWRES_HEIGHT);
                                }
                                shader_bloom.Start();
                                texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_bloom.programId, "texture0");
                                int texture1 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_bloom.programId, "texture1");
                                int baseIntensity = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_bloom.programId, "baseIntensity");
                                int bloomIntensity = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_bloom.programId, "bloomIntensity");
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1i(texture1, 1);
                                Tao.OpenGl.Gl.glUniform1f(baseIntensity, this.baseIntensity);
                                Tao.OpenGl.Gl.glUniform1f(bloomIntensity, this.bloomIntensity);
                                global::Utility.Graphics.OpenGL.StartFBO(false);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.lowresColourBuffer[0]);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.colourBuffer[0]);
                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_bloom.Stop();
                            }

                            if (postDesaturate)
                            {
                                shader_desaturate.Start();
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_desaturate.programId, "texture0");
                                int gamma = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_desaturate.programId, "gamma");
                                int bright = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_desaturate.programId, "bright");
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1f(gamma, desaturateGamma);
                                Tao.OpenGl.Gl.glUniform1f(bright, desaturateBright);
                                global::Utility.Graphics.OpenGL.StartFBO(false);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.colourBuffer[0]);
                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_desaturate.Stop();
                            }

                            // Motion blur follows the eye's movement since the last frame. The X/Y
                            // delta is turned into a unit vector and divided by the
                            // high-resolution size to get a texture-space step. Speed is the
                            // distance divided by 7.5, times `blurStrength`. A move of (3, 4)
                            // gives direction (0.6, 0.8) and speed 0.667 times strength; no
                            // movement skips the division and gives speed 0.
                            if (this.postBlur)
                            {
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_blur.programId, "texture0");
                                int kernelSize = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_blur.programId, "kernelSize");
                                int motionVector = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_blur.programId, "motionVector");
                                int speed = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_blur.programId, "speed");
                                float x = this.eye.X - this.prevEye.X;
                                float y = this.eye.Y - this.prevEye.Y;
                                float fpveloc = (float)Math.Sqrt(x * x + y * y);
                                if (fpveloc > 0)
                                {
                                    x /= fpveloc;
                                    y /= fpveloc;
                                }
                                x /= global::Utility.Graphics.OpenGL.FBO_HIRES_WIDTH;
                                y /= global::Utility.Graphics.OpenGL.FBO_HIRES_HEIGHT;

                                float fspeed = fpveloc / 7.5f;

                                // Locations were queried before `Start`, which GL allows, but the
                                // `glUniform` calls need the program in use, so they must stay
                                // after `Start`.
                                shader_blur.Start();
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1i(kernelSize, this.blurKernelSize);
                                Tao.OpenGl.Gl.glUniform1f(speed, fspeed * this.blurStrength);
                                Tao.OpenGl.Gl.glUniform2fv(motionVector, 1, new float[] { x, y });
                                global::Utility.Graphics.OpenGL.StartFBO(false);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.hiresColourBuffer[0]);
                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_blur.Stop();
                            }
                            if (this.postToon)
                            {
                                // The toon pass reads colour on unit 0 and depth on unit 1, with
                                // `toonThreshold` and `toonThickness`.
                                shader_toon.Start();
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_toon.programId, "texture0");
                                int texture1 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_toon.programId, "texture1");

                                int threshold = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_toon.programId, "threshold");
                                int thickness = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_toon.programId, "thickness");
                                int camerarange = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_toon.programId, "camerarange");

                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1i(texture1, 1);
                                Tao.OpenGl.Gl.glUniform1f(threshold, this.toonThreshold);
                                Tao.OpenGl.Gl.glUniform1f(thickness, this.toonThickness);
                                Tao.OpenGl.Gl.glUniform2fv(camerarange, 1, new float[] { 1, 4000 });
                                global::Utility.Graphics.OpenGL.StartFBO(false);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.colourBuffer[0]);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.depthBuffer[0]);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_toon.Stop();
                            }

                            if (postSSAO)
                            {
                                // SSAO reads colour and depth like the toon pass and also needs
                                // the offscreen buffer size and `ssaoMultiplier`.
                                shader_ssao.Start();
                                int texture0 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_ssao.programId, "texture0");
                                int texture1 = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_ssao.programId, "texture1");
                                int camerarange = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_ssao.programId, "camerarange");
                                int screensize = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_ssao.programId, "screensize");
                                int aoMultiplier = Tao.OpenGl.Gl.glGetUniformLocationARB(shader_ssao.programId, "aoMultiplier");
                                Tao.OpenGl.Gl.glUniform1i(texture0, 0);
                                Tao.OpenGl.Gl.glUniform1i(texture1, 1);
                                Tao.OpenGl.Gl.glUniform2fv(camerarange, 1, new float[] { 1, 4000 });
                                Tao.OpenGl.Gl.glUniform2fv(screensize, 1, new float[] { global::Utility.Graphics.OpenGL.FBO_WIDTH, global::Utility.Graphics.OpenGL.FBO_HEIGHT });
                                Tao.OpenGl.Gl.glUniform1f(aoMultiplier, this.ssaoMultiplier);
                                global::Utility.Graphics.OpenGL.StartFBO(false);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.colourBuffer[0]);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, global::Utility.Graphics.OpenGL.depthBuffer[0]);
                                Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_QUADS);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 1); Tao.OpenGl.Gl.glVertex2f(0, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 1); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, 0);
                                Tao.OpenGl.Gl.glTexCoord2f(1, 0); Tao.OpenGl.Gl.glVertex2f(global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glTexCoord2f(0, 0); Tao.OpenGl.Gl.glVertex2f(0, global::Utility.Graphics.OpenGL.Height);
                                Tao.OpenGl.Gl.glEnd();
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0 + 1);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                Tao.OpenGl.Gl.glActiveTexture(Tao.OpenGl.Gl.GL_TEXTURE0);
                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
                                Tao.OpenGl.Gl.glBindTexture(Tao.OpenGl.Gl.GL_TEXTURE_2D, 0);
                                global::Utility.Graphics.OpenGL.StopFBO();
                                shader_ssao.Stop();
                            }

                            // Draws the final offscreen result to the screen after every enabled
                            // pass.
                            global::Utility.Graphics.OpenGL.RenderFBO();

                        }

                        global::Utility.Graphics.OpenGL.LagModelviewProjection();
                            
                        #region Rain
                        // Rain interrupts play only at the start of a delivery. When clouds turn
                        // dangerous and a run-up is on top, the run-up is popped and a rain delay
                        // is pushed, unless a rain delay or batsman chooser is already on top.
                        if (this.clouds != null && this.clouds.IsDangerous)
                        {
                            if (this.state.Count == 0 || this.state.Peek().GetType() == typeof(GameStateRunUp))
                            {
                                this.state.Pop();
                                if (this.state.Count == 0 || (this.state.Peek().GetType() != typeof(GameStateRainDelay) && this.state.Peek().GetType() != typeof(GameStateChooseBatsman)))
                                {
                                    GameStateRainDelay gsm = new GameStateRainDelay();
                                    gsm.Parent = this;
                                    this.state.Push(gsm);
                                }
                            }
                        }
                        #endregion

                        #region DL
                        // The revised target is recomputed every frame while a limited-overs match
                        // after the first innings has fewer overs than `oldMaximumOvers`.
                        // `target_value` is the table entry for the original overs. Each
                        // interruption adds the resources after it minus those before it: with 50
                        // overs allowed, 20 bowled and 10 lost, the lookups use 30 and then 20
                        // overs left, at the recorded wickets.
                        if (maximumOvers > 0 && mode != GameInstance.GameMode.Test && inningNumber > 0 && maximumOvers < oldMaximumOvers)
                        {
                            float target_value = (float)Cricket.Main.GameObject.TimeManager.Instance.DuckworthLewis[this.oldMaximumOvers][0];
                            float target_value2 = 0;
                            float resource_after = 0;
                            float total_resources_used = 0;
                            for (int i = 0; i < this.inningStatistics[0].InterruptionOver.Count; i++)
                            {
                                float previous_res = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(this.inningStatistics[0].InterruptionWickets[i],
                                    this.inningStatistics[0].InterruptionLeft[i] - this.inningStatistics[0].InterruptionOver[i]);
                                float new_res = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(this.inningStatistics[0].InterruptionWickets[i],
                                    this.inningStatistics[0].InterruptionLeft[i] - this.inningStatistics[0].InterruptionOver[i] - this.inningStatistics[0].InterruptionTime[i]);
                                float temp = new_res - previous_res;
                                total_resources_used += temp;
                            }
                            // Only first-innings interruptions adjust this figure. Second-innings
                            // interruptions are added into the same running total, which then
                            // adjusts `resource_after`.
                            target_value2 = target_value + total_resources_used;
                            if (this.inningStatistics[this.inningNumber].InterruptionOver.Count > 0)
                            {
                                for (int i = 0; i < this.inningStatistics[this.inningNumber].InterruptionOver.Count; i++)
                                {
                                    float previous_res = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(this.inningStatistics[this.inningNumber].InterruptionWickets[i],
                                        this.inningStatistics[this.inningNumber].InterruptionLeft[i] - this.inningStatistics[this.inningNumber].InterruptionOver[i]);
                                    float new_res = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(this.inningStatistics[this.inningNumber].InterruptionWickets[i],
                                       this.inningStatistics[this.inningNumber].InterruptionLeft[i] - this.inningStatistics[this.inningNumber].InterruptionOver[i] - this.inningStatistics[this.inningNumber].InterruptionTime[i]);
                                    float temp = new_res - previous_res;

                                    total_resources_used += temp;
                                }
                                // `resource_after` starts from the lookup for 0 wickets and the
                                // current `maximumOvers`. The second-innings loop above continues
                                // from the first-innings sum.
                                resource_after = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(0, maximumOvers)
                                    + total_resources_used;
                            }
                            else
                            {
                                resource_after = Cricket.Main.GameObject.TimeManager.Instance.GetDuckworthLewisResources(0, maximumOvers);
                            }
                            // More resources than the adjusted figure: first-innings runs + 235 ×
                            // difference / 100 + 1, truncated. 250 runs with 95 against 90 gives
                            // 262. Fewer: runs scaled by the ratio, plus 1, truncated. 250 runs
                            // with 80 against 90 gives 223. When the two are equal `dlTargetRuns`
                            // is left unchanged.
                            if (resource_after > target_value2)
                            {
                                this.dlTargetRuns = (int)(this.inningStatistics[0].Runs + 235f * (resource_after - target_value2) / 100f + 1);
                            }
                            else if (target_value2 > resource_after)
                            {
                                this.dlTargetRuns = (int)(this.inningStatistics[0].Runs * (resource_after) / (target_value2) + 1);
                            }
                        }
                        #endregion

                        #region Rain End
                        // Rain ends when the clouds are no longer dangerous while the rain delay
                        // is on top. Test matches simply resume with a new delivery choice.
                        if (this.clouds != null && !this.clouds.IsDangerous && this.state.Peek().GetType() == typeof(GameStateRainDelay))
                        {
                            #region Overs Reduction
                            if (this.mode != GameInstance.GameMode.Test)
                            {
                                // The four interruption lists grow together: overs bowled,
                                // wickets, overs allowed before the cut, and overs lost. The
                                // revised-target loops index them in step, so they must always
                                // have the same length.
                                this.inningStatistics[this.inningNumber].InterruptionOver.Add(this.inningStatistics[this.inningNumber].Over.Count);
                                this.inningStatistics[this.inningNumber].InterruptionWickets.Add(this.inningStatistics[this.inningNumber].Wickets);
                                this.inningStatistics[this.inningNumber].InterruptionLeft.Add(this.maximumOvers);
                                int oversLost = this.clouds.OversLost;
                                // Never below zero. 50 overs with 12 lost gives 38.
                                this.maximumOvers = Math.Max(0, this.maximumOvers - oversLost);
                                this.inningStatistics[this.inningNumber].InterruptionTime.Add(oversLost);

                                // Slog-over and fielding-restriction ranges are rescaled from
                                // their original values, truncating. A restriction ending at over
                                // 10 of 50 ends at 8 when 40 remain, or at 9 when 45 remain.
                                for (int i = 0; i < this.slogOver.Count; i++)
                                {
                                    this.slogOver[i][0] = (int)Math.Max(0, ((float)this.origSlogOver[i][0] / oldMaximumOvers) * this.maximumOvers);
                                    this.slogOver[i][1] = (int)Math.Max(0, ((float)this.origSlogOver[i][1] / oldMaximumOvers) * this.maximumOvers);
                                }

                                for (int i = 0; i < this.fieldRestrictions.Count; i++)
                                {
                                    this.fieldRestrictions[i][0] = (int)Math.Max(0, ((float)this.origFieldRestrictions[i][0] / oldMaximumOvers) * this.maximumOvers);
                                    this.fieldRestrictions[i][1] = (int)Math.Max(0, ((float)this.origFieldRestrictions[i][1] / oldMaximumOvers) * this.maximumOvers);
                                }

                                // Too few overs left and fewer than `abandonOvers` bowled in this
                                // innings: the stack is emptied, scorecards dumped and an
                                // abandoned end of match pushed. Past the first innings with at
                                // least `abandonOvers` bowled, the same happens with `CallOff` set
                                // instead.
                                if (this.maximumOvers < this.abandonOvers && this.inningStatistics[this.inningNumber].Over.Count < this.abandonOvers)
                                {
                                    while (this.state.Count > 0)
                                    {
                                        this.state.Pop();
                                    }
                                    this.DumpScorecards(true, true);
                                    GameStateEndOfMatch gsm = new GameStateEndOfMatch();
                                    gsm.Parent = this;
                                    gsm.Abandon = true;
                                    this.state.Clear();
                                    this.state.Push(gsm);
                                }
                                else if (this.inningNumber > 0 && this.maximumOvers < this.abandonOvers && this.inningStatistics[this.inningNumber].Over.Count >= this.abandonOvers)
                                {
                                    while (this.state.Count > 0)
                                    {
                                        this.state.Pop();
                                    }
                                    this.DumpScorecards(true, true);
                                    GameStateEndOfMatch gsm = new GameStateEndOfMatch();
                                    gsm.Parent = this;
                                    gsm.CallOff = true;
                                    this.state.Clear();
                                    this.state.Push(gsm);
                                }
                                else if (this.inningStatistics[this.inningNumber].Over.Count + (this.inningStatistics[this.inningNumber].CurrentOver.Ball.Count > 0 ? 1 : 0) > this.maximumOvers)
                                {
                                    // The limit is set to the overs already completed, so the
                                    // innings counts as full.
                                    this.maximumOvers = this.inningStatistics[this.inningNumber].Over.Count;
                                    for (int i = 0; i < Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BattingTeam].Players.Count; i++)
                                    {
                                        string p = Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BattingTeam].Players[i];
                                        Cricket.Main.GameObject.PlayerDescription pb = Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[p];

                                        pb.Injury += (10 - pb.Stamina) / 10; //Improved stamina means less injury risk
                                    }
                                    for (int i = 0; i < Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam].Players.Count; i++)
                                    {
                                        string p = Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam].Players[i];
                                        Cricket.Main.GameObject.PlayerDescription pb = Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[p];

                                        pb.Injury += (10 - pb.Stamina) / 10; //Improved stamina means less injury risk
                                    }

                                    #region Generic Commentary
                                    // With `IsPCPL`, the close goes into commentary as `[event]`
                                    // blocks holding the total and the top two batsmen and
                                    // bowlers. Otherwise it is a single note. Ten wickets show
                                    // "all out", fewer show " / " and the wicket count, e.g. "-
                                    // 180 / 7".
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.IsPCPL)
                                    {
                                        this.inningStatistics[this.inningNumber].Commentary.Add("[event]Close of innings: " + Cricket.Main.GameObject.TeamManager.Instance.BattingTeam + " - " + this.inningStatistics[this.inningNumber].Runs + (this.inningStatistics[this.inningNumber].Wickets < 10 ? " / " + this.inningStatistics[this.inningNumber].Wickets : " all out") + "[/event]");
                                        List<string> order = new List<string>();
                                        List<int> scores = new List<int>();
                                        foreach (string b in this.inningStatistics[this.inningNumber].Batsman.Keys)
                                        {
                                            order.Add(b);
                                            scores.Add(this.inningStatistics[this.inningNumber].Batsman[b].Runs);
                                        }
                                        // Swap sort by runs, highest first. On equal runs the
                                        // later entry moves up when it is not out (empty
                                        // `HowOut`).
                                        for (int i = 0; i < order.Count; i++)
                                        {
                                            for (int j = (i + 1); j < order.Count; j++)
                                            {
                                                if (scores[j] > scores[i] || (scores[j] == scores[i] && this.inningStatistics[this.inningNumber].Batsman[order[j]].HowOut.Length == 0))
                                                {
                                                    string sc = order[j];
                                                    order[j] = order[i];
                                                    order[i] = sc;
                                                    int n = scores[j];
                                                    scores[j] = scores[i];
                                                    scores[i] = n;
                                                }
                                            }
                                        }
                                        this.inningStatistics[this.inningNumber].Commentary.Add("[event]");
                                        // Reads the first two sorted entries, so at least two
                                        // batsmen must be in the dictionary. Each is listed only
                                        // with runs above 0, as name, runs, "*" if not out and
                                        // balls in brackets, e.g. "38* (41)".
                                        for (int i = 0; i < 2; i++)
                                        {
                                            if (this.inningStatistics[this.inningNumber].Batsman[order[i]].Runs > 0)
                                            {
                                                this.inningStatistics[this.inningNumber].Commentary.Add(
                                                    order[i] + " " + (this.inningStatistics[this.inningNumber].Batsman[order[i]].Runs) + (this.inningStatistics[this.inningNumber].Batsman[order[i]].HowOut.Length == 0 ? "*" : "") + " (" + this.inningStatistics[this.inningNumber].Batsman[order[i]].Balls + ")");

                                            }
                                        }
                                        order.Clear();
                                        scores.Clear();
                                        foreach (string b in this.inningStatistics[this.inningNumber].Bowler.Keys)
                                        {
                                            order.Add(b);
                                            scores.Add(this.inningStatistics[this.inningNumber].Bowler[b].Wickets);
                                        }
                                        // Bowlers are sorted by wickets, with fewer runs conceded
                                        // winning ties. The top two with at least one wicket are
                                        // listed as "wickets / runs", which also needs at least
                                        // two bowlers in the dictionary.
                                        for (int i = 0; i < order.Count; i++)
                                        {
                                            for (int j = (i + 1); j < order.Count; j++)
                                            {
                                                if (scores[j] > scores[i] || (scores[j] == scores[i] && this.inningStatistics[this.inningNumber].Bowler[order[j]].Runs < this.inningStatistics[this.inningNumber].Bowler[order[i]].Runs))
                                                {
                                                    string sc = order[j];
                                                    order[j] = order[i];
                                                    order[i] = sc;
                                                    int n = scores[j];
                                                    scores[j] = scores[i];
                                                    scores[i] = n;
                                                }
                                            }
                                        }
                                        for (int i = 0; i < 2; i++)
                                        {
                                            if (this.inningStatistics[this.inningNumber].Bowler[order[i]].Wickets > 0)
                                            {
                                                this.inningStatistics[this.inningNumber].Commentary.Add(
                                                    order[i] + " " + (this.inningStatistics[this.inningNumber].Bowler[order[i]].Wickets) + " / " + this.inningStatistics[this.inningNumber].Bowler[order[i]].Runs);

                                            }
                                        }
                                        this.inningStatistics[this.inningNumber].Commentary.Add("[/event]");
                                    }
                                    else
                                    {
                                        this.inningStatistics[this.inningNumber].Notes.Add("Close of innings: " + Cricket.Main.GameObject.TeamManager.Instance.BattingTeam + " - " + this.inningStatistics[this.inningNumber].Runs + (this.inningStatistics[this.inningNumber].Wickets < 10 ? " / " + this.inningStatistics[this.inningNumber].Wickets : " all out"));
                                    }
                                    #endregion

                                    // Scorecards are dumped at the interval when the Interval
                                    // option is 1, or 0 outside Test mode. The flags passed are
                                    // true only from the third innings on, and they are read
                                    // before the innings index moves.
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.Interval == 1 || (Cricket.Main.GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                    {
                                        this.DumpScorecards(inningNumber >= 2, inningNumber >= 2);
                                    }
                                    this.inningNumber++;
                                    // Under the same option the display start markers move to the
                                    // new innings, so overs and commentary shown begin afresh.
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.Interval == 1 || (Cricket.Main.GameObject.OptionsManager.Instance.Interval == 0 && this.Mode != GameMode.Test))
                                    {
                                        this.inningNumberStart = this.inningNumber;
                                        this.overStart = 0;
                                        this.commentaryStart = 0;
                                    }
                                    if (this.mode == GameInstance.GameMode.Test)
                                    {
                                        Cricket.Main.GameObject.TimeManager.Instance.Time += 120;
                                    }
                                    bool matchOver = true;

                                    // Only closing the first innings leads on. Teams swap roles,
                                    // the new innings gets fresh statistics with the new batting
                                    // side's list, and the stack is cleared before `NewInning` so
                                    // it starts with no stale states. Any later innings ends the
                                    // match on this path.
                                    if (this.inningNumber < 2)
                                    {
                                        string temp = Cricket.Main.GameObject.TeamManager.Instance.BattingTeam;
                                        Cricket.Main.GameObject.TeamManager.Instance.BattingTeam = Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam;
                                        Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam = temp;
                                        this.inningStatistics[this.inningNumber] = new InningStatistics();
                                        this.inningStatistics[this.inningNumber].BattingList = Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BattingTeam].Players;
                                        this.inningStatistics[this.inningNumber].Start();
                                        this.state.Clear();
                                        this.NewInning();
                                        matchOver = false;

                                        if (Cricket.Main.GameObject.TeamManager.Instance.IsManagedBatting() || Cricket.Main.GameObject.TeamManager.Instance.IsManagedBowling())
                                        {
                                            this.CopyManagementOptions();
                                        }
                                    }
                                    else
                                    {
                                        this.state.Clear();
                                    }
                                    // The match end dumps full scorecards and saves highlights
                                    // before pushing the end-of-match state. The innings break
                                    // pushes an "INNINGS BREAK" match-state screen instead.
                                    if (matchOver)
                                    {
                                        DumpScorecards(true, true);

                                        SaveHighlights();

                                        GameStateEndOfMatch gsm = new GameStateEndOfMatch();
                                        gsm.Parent = this;
                                        this.state.Push(gsm);

                                    }
                                    else
                                    {
                                        GameStateMatchState gso = new GameStateMatchState("INNINGS BREAK", true, false);
                                        gso.Parent = this;
                                        this.state.Push(gso);
                                    }
                                }
                                else
                                {
                                    // Enough overs remain, so play resumes: a delivery choice is
                                    // pushed on top of the stack.
                                    GameStateChooseDelivery gsc = new GameStateChooseDelivery();
                                    gsc.Parent = this;
                                    state.Push(gsc);
                                }
                            }
                            else
                            {
                                GameStateChooseDelivery gsc = new GameStateChooseDelivery();
                                gsc.Parent = this;
                                state.Push(gsc);
                            }
                            #endregion
                        }
                        #endregion

                        #region Cameras
                        // The camera-name label fades for the camera at the head of `changes`.
                        // Phase 0 raises `cameraTime` by 20×ratio until it passes 1000, phase 1
                        // keeps raising it until 2000, and phase 2 lowers it at double rate until
                        // it drops below 0. Then the entry is dequeued and the next one starts.
                        if (this.changes.Count > 0)
                        {
                            if (this.cameraDir == -1)
                            {
                                this.cameraDir = 0;
                                this.cameraTime = 0;
                            }
                            if (this.cameraDir == 0)
                            {
                                this.cameraTime += 20 * ratio; if (this.cameraTime > 1000)
                                    this.cameraDir = 1;
                            }
                            else if (this.cameraDir == 1)
                            {
                                this.cameraTime += 20 * ratio; if (this.cameraTime > 2000)
                                    this.cameraDir = 2;
                            }
                            else if (this.cameraDir == 2)
                            {
                                this.cameraTime -= 20 * ratio * 2; if (this.cameraTime < 0)
                                {
                                    this.cameraDir = -1;
                                    this.changes.RemoveAt(0);
                                }
                            }
                            // Alpha is `cameraTime/1000` clamped to 0..1. At ratio 1 it fades in
                            // over 50 frames, stays full about 75 frames and fades out over 25.
                            if (this.changes.Count > 0)
                            {
                                // The label box hugs the text: 5 px from the left edge and text
                                // width plus 10 wide. It sits above the clock box in practice, or
                                // 27 px from the bottom in match play or a replay.
                                string name = this.cameras[this.changes[0]].Name;
                                int[] size = fnt.MeasureString(name);
                                int y = 10, y2 = 32;
                                int x = global::Utility.Graphics.OpenGL.Width / 2 - (Math.Max(100, size[0]) + 20) / 2;
                                int x2 = x + (Math.Max(100, size[0]) + 20);
                                y = global::Utility.Graphics.OpenGL.Height - 5 - (size[1] + 5) - 5 - 22;
                                y2 = y + 22;
                                x = 5;
                                x2 = x + size[0] + 10;

                                if (this.isPracticing == PracticeMode.None || Replayed)
                                {
                                    y = global::Utility.Graphics.OpenGL.Height - 27;
                                    y2 = y + 22;
                                }

                                global::Utility.Graphics.Colour c = new global::Utility.Graphics.Colour();
                                c.Red = c.Green = c.Blue = 1;
                                c.Alpha = 1 * (float)Math.Max(0, Math.Min(1, cameraTime / 1000f));

                                GameStateMenu.DrawLabelFull(x, y, x2, y2, c);
                                DrawOutlineA(x + (x2 - x) / 2 - size[0] / 2, y + (y2 - y) / 2 + size[1] / 2, name, c, fnt);
                            }
                        }
                        #endregion

                        #region Messages
                        if (this.isPracticing == PracticeMode.None)
                        {
                            // Match-play overlays need a valid innings entry and no simulation.
                            // The score panel on the left is hidden during replays.
                            if (this.inningNumber < this.inningStatistics.Length && this.inningStatistics[this.InningNumber] != null
                            && !Cricket.Main.GameObject.OptionsManager.Instance.Simulate && !QuickSim)
                            {
                                if (!Replayed)
                                {
                                    Cricket.Main.GameObject.Team team = Cricket.Main.GameObject.TeamManager.Instance.TeamList[Cricket.Main.GameObject.TeamManager.Instance.BattingTeam];
                                    string abbrev = team.Abbrev.ToUpper();
                                    // `s` keeps the team abbreviation's width before `abbrev` is
                                    // reused for the score text, so the box fits both.
                                    int[] s = fnt.MeasureString(abbrev), s2;
                                    // ScoreType 0 shows wickets first ("3 - 145"), any other value
                                    // runs first ("145 - 3"). Super overs use the current over's
                                    // figures, and Beach mode shows `GetBeachWickets` with a "*"
                                    // prefix.
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.ScoreType == 0)
                                    {
                                        if (this.IsSuperOver)
                                        {
                                            abbrev = this.inningStatistics[this.inningNumber].CurrentOver.Wickets + " - " + this.inningStatistics[this.inningNumber].CurrentOver.Runs;
                                        }
                                        else
                                        {
                                            abbrev = (this.Mode == GameInstance.GameMode.Beach ? "*" + this.inningStatistics[this.inningNumber].GetBeachWickets() : "" + this.inningStatistics[this.inningNumber].Wickets) + " - " + this.inningStatistics[this.inningNumber].Runs;
                                        }
                                    }
                                    else
                                    {
                                        if (this.IsSuperOver)
                                        {
                                            abbrev = this.inningStatistics[this.inningNumber].CurrentOver.Runs + " - " + this.inningStatistics[this.inningNumber].CurrentOver.Wickets;
                                        }
                                        else
                                        {
                                            abbrev = this.inningStatistics[this.inningNumber].Runs + " - " + (this.Mode == GameInstance.GameMode.Beach ? "*" + this.inningStatistics[this.inningNumber].GetBeachWickets() : "" + this.inningStatistics[this.inningNumber].Wickets);
                                        }
                                    }
                                    s2 = fnt.MeasureString(abbrev);
                                    // The -5 shift applies to everything up to the matching +5
                                    // shift after `ProcessMessage`. The two must stay paired
                                    // because the translation builds up on the current matrix.
                                    Tao.OpenGl.Gl.glTranslatef(
                                        -5,
                                        -5,
                                        0);

                                    // The box is at least 100 px wide. Abbreviation width 30 and
                                    // score width 40 give 30+5+40+10 = 85, so 100 is used. Rows
                                    // are 22 px tall and 23 px apart.
                                    int boxWidth = Math.Max(100, s[0] + 5 + s2[0] + 10), y, y2;
                                    y = 10;
                                    y2 = 32;


                                    GameStateMenu.DrawButton6(10, y, 10 + boxWidth, y2);

                                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team.Animation, 0, 17, (y + y2) / 2 - 6, 20, 11);
                                    global::Utility.Graphics.OpenGL.DrawFrame(17, (y + y2) / 2 - 6, 37, (y + y2) / 2 - 6 + 11, this.black);
                                    GameState.DrawOutline(10 + boxWidth - 5 - s2[0], (y + y2) / 2 + fnt.MeasureString("A")[1] / 2, abbrev, global::Utility.Graphics.Colour.White, fnt);

                                    // Limited-overs matches after the first innings add a REQ row
                                    // with the runs needed, taken from `RequiredRuns`.
                                    if (this.mode != GameInstance.GameMode.Test && this.inningNumber > 0)
                                    {
                                        y += 23;
                                        y2 += 23;

                                        GameStateMenu.DrawButton6(10, y, 10 + boxWidth, y2);
                                        GameState.DrawOutline(15, (y + y2) / 2 + fnt.MeasureString("A")[1] / 2, "REQ", global::Utility.Graphics.Colour.White, fnt);

                                        s2 = fnt.MeasureString("" + this.inningStatistics[this.InningNumber].RequiredRuns(this));
                                        GameState.DrawOutline(10 + boxWidth - 5 - s2[0], (y + y2) / 2 + fnt.MeasureString("A")[1] / 2, "" + this.inningStatistics[this.InningNumber].RequiredRuns(this), global::Utility.Graphics.Colour.White, fnt);

                                      
                                    }
                                    y += 23;
                                    y2 += 23;

                                    GameStateMenu.DrawButton6(10, y, 10 + boxWidth, y2);
                                    GameState.DrawOutline(15, (y + y2) / 2 + fnt.MeasureString("A")[1] / 2, "OVER", global::Utility.Graphics.Colour.White, fnt);
                                    // Overs are shown as completed overs, a dot and valid balls in
                                    // the current over, e.g. "12.3", and right-aligned in the box.
                                    GameState.DrawOutline(10 + boxWidth - 5 - fnt.MeasureString(this.inningStatistics[this.InningNumber].Over.Count + "." + this.inningStatistics[this.InningNumber].CurrentOver.ValidBalls)[0],
                                        (y + y2) / 2 + fnt.MeasureString("A")[1] / 2,
                                        this.inningStatistics[this.InningNumber].Over.Count + "." + this.inningStatistics[this.InningNumber].CurrentOver.ValidBalls, global::Utility.Graphics.Colour.White, fnt);
                                    // Messages are drawn just right of the score box.
                                    ProcessMessage(10 + boxWidth + 1, (10 + y2) / 2 - 10, ratio);
                                    Tao.OpenGl.Gl.glTranslatef(
                                        5,
                                        5,
                                        0);
                                    Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                }
                                global::Utility.Graphics.Colour bc = new global::Utility.Graphics.Colour(0.05f, 0.31f, 0.38f, 0.6f);
                                // The wind angle is turned half way round when the view is
                                // flipped, then brought into 0..2π. The clock uses it to choose a
                                // `WIND_DIR` label.
                                float angle = (float)(Math.Atan2(Cricket.Main.GameObject.Pitch.Instance.Description.Wind.Y, Cricket.Main.GameObject.Pitch.Instance.Description.Wind.X));
                                if (this.IsFlipped)
                                    angle += (float)Math.PI;
                                while (angle > Math.PI * 2)
                                    angle -= (float)(Math.PI * 2);
                                while (angle < 0)
                                    angle += (float)(Math.PI * 2);
                                float w2;
                                // The minimap is an ellipse of height 65 whose width follows the
                                // boundary's shape. Radii of 300 by 250 give width 78.
                                w2 = Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH;
                                int rad, w, h;
                                rad = 55;
                                w = (int)(65 * w2); h = 65;

                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);

                                // `fade` moves toward 1 at 0.05×ratio while either batsman runs,
                                // toward 0 otherwise, and stays within 0..1.
                                if ((Batsman[0].Animation.StartsWith("run") || Batsman[1].Animation.StartsWith("run")))
                                {
                                    fade += ratio * 0.05f;
                                    if (fade > 1)
                                        fade = 1;
                                }
                                else
                                {
                                    fade -= ratio * 0.05f;
                                    if (fade < 0)
                                        fade = 0;
                                }

                                global::Utility.Graphics.Colour ic;
                                // The minimap is drawn with its origin moved down to `Height - 20
                                // - 2h`, and the same shift is undone after the cone.
                                Tao.OpenGl.Gl.glTranslatef(
                                            0,
                                            global::Utility.Graphics.OpenGL.Height - 20 - h * 2,
                                            0);
                                global::Utility.Graphics.Colour c1, c2, c3, c4;
                                c1 = new global::Utility.Graphics.Colour(0.25f, 0.25f, 0.25f, 0.125f);
                                c2 = new global::Utility.Graphics.Colour(0.1f, 0.1f, 0.1f, 0.125f);
                                c3 = new global::Utility.Graphics.Colour(0.25f, 0.25f, 0.25f, 0.125f);
                                c4 = new global::Utility.Graphics.Colour(0.4f, 0.4f, 0.4f, 0.125f);
                                // Layers: a four-colour rim 4 px wider than the ellipse, the
                                // field, then an inner circle at half size.
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w + 4, h + 4, c1, c2, c3, c4, 128);

                                ic = new global::Utility.Graphics.Colour(0.05f, 0.25f, 0.05f, 0.25f);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w, h, ic, 64);
                                ic = new global::Utility.Graphics.Colour(0.05f, 0.35f, 0.05f, 0.25f);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w / 2, h / 2, ic, 64);
                                ic = null;

                                float l, t, r, b;
                                // Every minimap point uses the same mapping: its offset from the
                                // pitch position is divided by the boundary radius on that axis,
                                // multiplied by the ellipse's half size and truncated. An X offset
                                // of 150 with radius 300 and w 78 lands 39 px right of the centre.
                                l = Stumps[0].Position.X - 3 - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                t = Stumps[0].Position.Y - 2 - Cricket.Main.GameObject.Pitch.Instance.Position.Y;
                                r = Stumps[1].Position.X + 3 - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                b = Stumps[1].Position.Y + 2 - Cricket.Main.GameObject.Pitch.Instance.Position.Y;

                                l = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((l / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w) - 3;
                                t = 10 + h + (int)((t / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                r = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((r / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w) + 3;
                                b = 10 + h + (int)((b / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);

                                // The pitch rectangle spans both stumps with 3 units of padding in
                                // X and 2 in Y, plus 3 extra pixels each side. Its colour is given
                                // on a 0..255 scale and multiplied by 1/256, and alpha is then
                                // forced to 1.
                                bc = new global::Utility.Graphics.Colour(185, 122, 87, 1).Multiply(0.00390625f);
                                bc.Alpha = 1;
                                global::Utility.Graphics.OpenGL.DrawBox((int)l, (int)t, (int)r, (int)b, bc);
                                bc = new global::Utility.Graphics.Colour(0.125f, 0.5f, 1f, 0.125f);
                                float xx, yy;
                                float tx, ty;

                                // Dot colours: blue for keeper and bowler, yellow for each
                                // fielder, white for the ball, red for the two batsmen. All are 3
                                // px circles.
                                tx = wicketKeeper.Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                ty = wicketKeeper.Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;

                                xx = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((tx / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w);
                                yy = 10 + h + (int)((ty / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle((int)xx, (int)yy, 3, bc, bc, bc, bc, 6);

                                tx = bowler.Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                ty = bowler.Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;

                                xx = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((tx / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w);
                                yy = 10 + h + (int)((ty / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle((int)xx, (int)yy, 3, bc, bc, bc, bc, 6);

                                bc = new global::Utility.Graphics.Colour(1f, 1f, 0.125f, 0.125f);
                                for (int i = 0; i < Fielders; i++)
                                {
                                    tx = fielder[i].Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                    ty = fielder[i].Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;

                                    xx = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((tx / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w);
                                    yy = 10 + h + (int)((ty / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                    global::Utility.Graphics.OpenGL.DrawFilledCircle((int)xx, (int)yy, 3, bc, bc, bc, bc, 6);
                                }

                                bc = new global::Utility.Graphics.Colour(1f, 1f, 1f, 0.125f);
                                // During the run-up the ball dot follows the bowler instead of the
                                // ball.
                                if (this.state.Peek().GetType() != typeof(GameStateRunUp))
                                {
                                    tx = Cricket.Main.GameObject.Ball.Instance.Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                    ty = Cricket.Main.GameObject.Ball.Instance.Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;
                                }
                                else
                                {
                                    tx = Bowler.Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                    ty = Bowler.Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;
                                }

                                xx = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((tx / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w);
                                yy = 10 + h + (int)((ty / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle((int)xx, (int)yy, 3, bc, bc, bc, bc, 6);

                                bc = new global::Utility.Graphics.Colour(1f, 0f, 0f, 0.25f);
                                for (int i = 0; i < 2; i++)
                                {
                                    tx = Batsman[i].Position.X - Cricket.Main.GameObject.Pitch.Instance.Position.X;
                                    ty = Batsman[i].Position.Y - Cricket.Main.GameObject.Pitch.Instance.Position.Y;

                                    xx = global::Utility.Graphics.OpenGL.Width - 10 - w + (int)((tx / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW) * w);
                                    yy = 10 + h + (int)((ty / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH) * h);
                                    global::Utility.Graphics.OpenGL.DrawFilledCircle((int)xx, (int)yy, 3, bc, bc, bc, bc, 6);
                                }
                                // With BattingMethod 1 and a human batting side, a cone is drawn
                                // at the minimap centre. It reaches `Timing/100 × 45°` either side
                                // of `coneAngle`; Timing 80 gives 36°, about 0.63 rad each way.
                                if (Cricket.Main.GameObject.OptionsManager.Instance.BattingMethod == 1  && !Cricket.Main.GameObject.TeamManager.Instance.IsCPUBatting())
                                {
                                    xx = global::Utility.Graphics.OpenGL.Width - 10 - w;
                                    yy = 10 + h;
                                    float angle1;
                                    angle1 = this.coneAngle;
                                    float halfCone = (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f) * 45 / 360 * 2 * (float)Math.PI;
                                    float s1 = angle1 - halfCone, s2 = angle1 + halfCone;
                                    bc = new global::Utility.Graphics.Colour(0.125f, 0.6f, 0.75f, 0.25f);
                                    global::Utility.Graphics.OpenGL.DrawFilledArc((int)xx, (int)yy, w, h, s1, s2, bc, 6);
                                }
                                Tao.OpenGl.Gl.glTranslatef(
                                            0,
                                            -(global::Utility.Graphics.OpenGL.Height - 20 - h * 2),
                                            0);
                                Resources.Fonts.FontManager.Instance.GetFont(@".\textures\simulatefont_" + Cricket.Main.GameObject.OptionsManager.Instance.Theme + ".bmp");
                                // `barsTimer` counts down by ratio/30 and stops at 0. The bars
                                // show while it is positive, or while a delivery is being chosen,
                                // run up or bowled.
                                if (barsTimer > 0)
                                {
                                    barsTimer = Math.Max(barsTimer - ratio / 30f, 0);
                                }
                                if (barsTimer > 0 || this.state.Peek().GetType() == typeof(GameStateChooseDelivery) || this.state.Peek().GetType() == typeof(GameStateRunUp) || this.state.Peek().GetType() == typeof(GameStateDeliver))
                                {
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.ShowHUD && this.state.Peek().GetType() != typeof(GameStateReplay))
                                    {
                                        // Zoom is divided by the 2.6 set for the clouds while the
                                        // bars are drawn, and put back afterwards, because the
                                        // camera keeps its zoom across frames.
                                        float camZ = camera.Zoom;
                                        camera.Zoom = camera.Zoom / 2.6f;
                                        int bx = 0, by = 0, bx2 = 0, by2 = 0;

                                        if (showBatsman)
                                        {
                                            // The bars are 141 px wide on the right, starting 53
                                            // px down, and each new row goes 16 px higher. The
                                            // fill is the inner 133 px times a 0..1 value: Stamina
                                            // 7.5 of 10 fills 99 px. A fill of 4 px or less is not
                                            // drawn.
                                            float ftper = this.Batsman[this.InningStatistics[InningNumber].Facing].Stamina / 10.0f;
                                            int ft = 4;
                                            string name = this.Batsman[this.InningStatistics[InningNumber].Facing].Name;
                                            // Text up to the first space is dropped, or nothing
                                            // when there is no space. Anything longer than 10
                                            // characters becomes its first 7 characters plus
                                            // "...".
                                            name = name.Substring(name.IndexOf(" ") + 1);
                                            if (name.Length > 10)
                                            {
                                                name = name.Substring(0, 7) + "...";
                                            }
                                            string score = this.inningStatistics[InningNumber].Batsman[this.Batsman[this.InningStatistics[InningNumber].Facing].Name].Runs + " (" + this.inningStatistics[InningNumber].Batsman[this.Batsman[this.InningStatistics[InningNumber].Facing].Name].Balls + ")";

                                            bx2 = global::Utility.Graphics.OpenGL.Width - 10 - 17;
                                            bx = bx2 - 140;
                                            by = 53;
                                            by2 = by + 15;
                                            int ftlength = bx2 - bx + 1;

                                            int nwidth = (int)(ftper * (ftlength - ft * 2));

                                            bc.Red = 0.75f;
                                            bc.Green = 1f;
                                            bc.Blue = 0.75f;
                                            bc.Alpha = 1;
                                            c1.Red = 1;
                                            c1.Green = 0;
                                            c1.Blue = 0;
                                            c1.Alpha = 1;
                                            c2.Red = c2.Green = c2.Blue = 1;
                                            c2.Alpha = 1;

                                            Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);

                                            GameStateMenu.DrawButton4((int)bx, (int)by, (int)bx2, (int)by2, bc);
                                            GameStateMenu.DrawButton4((int)bx + ft, (int)by + ft, (int)bx2 - ft + 1, (int)by2 - ft + 1, c2);

                                            if (nwidth > 4)
                                                GameStateMenu.DrawLabelFull((int)bx + ft, (int)by + ft, (int)bx + ft + nwidth + 1, (int)by2 - ft + 1, c1);

                                            c3.Red = c3.Green = c3.Blue = c3.Alpha = 1;
                                            c3.Alpha = 1;

                                            GameState.DrawOutlineA(bx + (bx2 - bx) / 2 - fnt.MeasureString("STAMINA")[0] / 2, by + (by2 - by) / 2 + fnt.MeasureString("A")[1] / 2, "STAMINA", c3, fnt);

                                            // Focus (1 − Rash) and settled bars appear only once
                                            // the batsman has a statistics entry. The name row
                                            // then lands 48 px above the stamina bar instead of
                                            // 16.
                                            if(this.inningStatistics[InningNumber].Batsman.ContainsKey(this.Batsman[this.InningStatistics[InningNumber].Facing].Name))
                                            {
                                                by -= 16;
                                                by2 -= 16;
                                                nwidth = (int)((1 - Cricket.Main.GameObject.PlayerDescriptionManager.Instance.List[this.Batsman[this.InningStatistics[InningNumber].Facing].Name].Rash) * (ftlength - ft * 2));
                                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                                GameStateMenu.DrawButton4((int)bx, (int)by, (int)bx2, (int)by2, bc);
                                                GameStateMenu.DrawButton4((int)bx + ft, (int)by + ft, (int)bx2 - ft + 1, (int)by2 - ft + 1);

                                                if (nwidth > 4)
                                                    GameStateMenu.DrawLabelFull((int)bx + ft, (int)by + ft, (int)bx + ft + nwidth + 1, (int)by2 - ft + 1, c1);

                                                GameState.DrawOutlineA(bx + (bx2 - bx) / 2 - fnt.MeasureString("FOCUS")[0] / 2, by + (by2 - by) / 2 + fnt.MeasureString("A")[1] / 2, "FOCUS", c3, fnt);

                                                float settled = GetSettled();
                                                by -= 16;
                                                by2 -= 16;
                                                nwidth = (int)(settled * (ftlength - ft * 2));
                                                Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                                GameStateMenu.DrawButton4((int)bx, (int)by, (int)bx2, (int)by2, bc);
                                                GameStateMenu.DrawButton4((int)bx + ft, (int)by + ft, (int)bx2 - ft + 1, (int)by2 - ft + 1);

                                                if (nwidth > 4)
                                                    GameStateMenu.DrawLabelFull((int)bx + ft, (int)by + ft, (int)bx + ft + nwidth + 1, (int)by2 - ft + 1, c1);

                                                GameState.DrawOutlineA(bx + (bx2 - bx) / 2 - fnt.MeasureString("SETTLED")[0] / 2, by + (by2 - by) / 2 + fnt.MeasureString("A")[1] / 2, "SETTLED", c3, fnt);

                                                Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                            }

                                            by -= 16;
                                            by2 -= 16;

                                            bc.Red = bc.Blue = 0.25f;
                                            bc.Green = 1;
                                            bc.Alpha = 1;

                                            GameStateMenu.DrawButton6(bx, by, bx2, by2, bc);
                                            GameState.DrawOutlineA(bx + 3, by + (by2 - by) / 2 + fnt.MeasureString("A")[1] / 2, name, c3, fnt);
                                            GameState.DrawOutlineA(bx2 - 3 - fnt.MeasureString(score)[0], by + (by2 - by) / 2 + fnt.MeasureString("A")[1] / 2, score, c3, fnt);
                                        }
                                        camera.Zoom = camZ;
                                    }
                                }
                                if (barsTimer > 0 || this.state.Peek().GetType() == typeof(GameStateChooseDelivery) || this.state.Peek().GetType() == typeof(GameStateRunUp) || this.state.Peek().GetType() == typeof(GameStateDeliver))
                                {
                                    if (Cricket.Main.GameObject.OptionsManager.Instance.ShowHUD && showBowler && this.state.Peek().GetType() != typeof(GameStateReplay))
                                    {

                                        float camZ = camera.Zoom;
                                        camera.Zoom = camera.Zoom / 2.6f;
                                        // The bowler's block repeats the batsman's layout from 110
                                        // px down. The second bar is CONTROL, 1 − Rash of the
                                        // active bowler's description.
                                        float ftper = this.Bowler.Stamina / 10.0f;
                                        int ft = 4, bbx = 0, bby = 0, bbx2 = 0, bby2 = 0;
                                        this.Bowler.GetSBoundingBox();
                                        this.Bowler.GetModelView();

                                        string name = this.Bowler.Name;
                                        name = name.Substring(name.IndexOf(" ") + 1);
                                        if (name.Length > 10)
                                        {
                                            name = name.Substring(0, 7) + "...";
                                        }
                                        //Wickets / Runs Conceded
                                        string score = "";
                                        if (this.inningStatistics[InningNumber].Bowler.ContainsKey(this.Bowler.Name))
                                        {
                                            // The current over is added to the bowler's overs for
                                            // `Recalculate` and taken out again after reading the
                                            // figures, so the "wickets / runs" shown include the
                                            // over in progress.
                                            this.inningStatistics[InningNumber].Bowler[this.Bowler.Name].Over.Add(this.inningStatistics[this.inningNumber].CurrentOver);
                                            this.inningStatistics[InningNumber].Bowler[this.Bowler.Name].Recalculate();
                                            score = this.inningStatistics[InningNumber].Bowler[this.Bowler.Name].Wickets + " / " + this.inningStatistics[InningNumber].Bowler[this.Bowler.Name].Runs;
                                            this.inningStatistics[InningNumber].Bowler[this.Bowler.Name].Over.Remove(this.inningStatistics[this.inningNumber].CurrentOver);
                                        }

                                        bbx2 = global::Utility.Graphics.OpenGL.Width - 10 - 17;
                                        bbx = bbx2 - 140;
                                        bby = 110;
                                        bby2 = bby + 15;
                                        int ftlength = bbx2 - bbx + 1;

                                        int nwidth = (int)(ftper * (ftlength - ft * 2));

                                        bc.Red = 0.75f;
                                        bc.Green = 1f;
                                        bc.Blue = 0.75f;
                                        bc.Alpha = 1;
                                        c1.Red = 1;
                                        c1.Green = 0;
                                        c1.Blue = 0;
                                        c1.Alpha = 1;
                                        c2.Red = c2.Green = c2.Blue = 1;
                                        c2.Alpha = 1;

                                        Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);

                                        GameStateMenu.DrawButton4((int)bbx, (int)bby, (int)bbx2, (int)bby2, bc);
                                        GameStateMenu.DrawButton4((int)bbx + ft, (int)bby + ft, (int)bbx2 - ft + 1, (int)bby2 - ft + 1, c2);

                                        if (nwidth > 4)
                                            GameStateMenu.DrawLabelFull((int)bbx + ft, (int)bby + ft, (int)bbx + ft + nwidth + 1, (int)bby2 - ft + 1, c1);

                                        c3.Red = c3.Green = c3.Blue = 1;
                                        c3.Alpha = 1;

                                        GameState.DrawOutlineA(bbx + (bbx2 - bbx) / 2 - fnt.MeasureString("STAMINA")[0] / 2, bby + (bby2 - bby) / 2 + fnt.MeasureString("A")[1] / 2, "STAMINA", c3, fnt);

                                        if (this.inningStatistics[InningNumber].Bowler.ContainsKey(this.Bowler.Name))
                                        {
                                            bby -= 16;
                                            bby2 -= 16;
                                            nwidth = (int)((1 - Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash) * (ftlength - ft * 2));
                                            Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                            GameStateMenu.DrawButton4((int)bbx, (int)bby, (int)bbx2, (int)bby2, bc);
                                            GameStateMenu.DrawButton4((int)bbx + ft, (int)bby + ft, (int)bbx2 - ft + 1, (int)bby2 - ft + 1, c2);

                                            if (1 - Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash > 0)
                                                GameStateMenu.DrawLabelFull((int)bbx + ft, (int)bby + ft, (int)bbx + ft + nwidth + 1, (int)bby2 - ft + 1, c1);

                                            GameState.DrawOutlineA(bbx + (bbx2 - bbx) / 2 - fnt.MeasureString("CONTROL")[0] / 2, bby + (bby2 - bby) / 2 + fnt.MeasureString("A")[1] / 2, "CONTROL", c3, fnt);

                                            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
                                        }

                                        bby -= 16;
                                        bby2 -= 16;

                                        bc.Red = bc.Blue = 0.25f;
                                        bc.Green = 1;
                                        bc.Alpha = 1;

                                        GameStateMenu.DrawButton6(bbx, bby, bbx2, bby2, bc);
                                        GameState.DrawOutlineA(bbx + 3, bby + (bby2 - bby) / 2 + fnt.MeasureString("A")[1] / 2, name, c3, fnt);
                                        GameState.DrawOutlineA(bbx2 - 3 - fnt.MeasureString(score)[0], bby + (bby2 - bby) / 2 + fnt.MeasureString("A")[1] / 2, score, c3, fnt);

                                        camera.Zoom = camZ;
                                    }
                                }
                                Tao.OpenGl.Gl.glTranslatef(0, 0, 0);

                                // The overhead pitch sprite sits 10 px from the left and 20 px
                                // above the bottom of the options window height.
                                this.HUDpitch.Position = new Cricket.Utility.Maths.Vector3D(10, Cricket.Main.GameObject.OptionsManager.Instance.Height - 20 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("overhead").Sprites["overhead"].Animations["pitch"].Frames[0].Height, 0);

                                // Commentary is processed every match-play frame, including
                                // replays.
                                ProcessCommentary(ratio);
                                if (!Replayed)
                                {
                                    Resources.Fonts.FontManager.Instance.GetFont(@".\textures\clockfont_" + Cricket.Main.GameObject.OptionsManager.Instance.Theme + ".bmp");
                                    Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                                    // The angle's share of a full turn is scaled to the table
                                    // length, rounded and clamped into range. With eight entries,
                                    // an angle of π gives index 4.
                                    int windIndex = Math.Max(0, Math.Min(WIND_DIR.Length - 1, (int)Math.Round(angle / (Math.PI * 2) * WIND_DIR.Length)));
                                    string clock = Pad(Cricket.Main.GameObject.TimeManager.Instance.Hour, 2) + ":" + Pad(Cricket.Main.GameObject.TimeManager.Instance.Minute, 2) + ":" + Pad(Cricket.Main.GameObject.TimeManager.Instance.Second, 2);
                                    // The box is sized from the fixed template "00:00:00" plus the
                                    // wind label, not from the live clock text, so its width does
                                    // not change as the time ticks.
                                    int[] size = fnt.MeasureString("00:00:00 " + WIND_DIR[windIndex]);
                                    int px = 5;
                                    int py = global::Utility.Graphics.OpenGL.Height - 5 - (size[1] + 5);
                                    GameStateMenu.DrawButton6(px, py, px + size[0] + 10, py + size[1] + 5);
                                    py += size[1] + 5;
                                    GameState.DrawOutline(px + 5, py + (5 + size[1]) / 2 - size[1] / 2 - 5, 1, clock, global::Utility.Graphics.Colour.White, fnt);
                                    GameState.DrawOutline(px + size[0] + 5 - fnt.MeasureString("" + WIND_DIR[windIndex])[0], py + (5 + size[1]) / 2 - size[1] / 2 - 8, 1, "" + WIND_DIR[windIndex], global::Utility.Graphics.Colour.White, fnt);
                                }
                            }
                        }
                        else
                        {
                            // Practice keeps the smaller cone dial (ellipse height 40) when a
                            // human bats with method 1, then draws the timing panel.
                            if (Cricket.Main.GameObject.OptionsManager.Instance.BattingMethod == 1 && !Cricket.Main.GameObject.TeamManager.Instance.IsCPUBatting())
                            {
                                float w2;
                                w2 = Cricket.Main.GameObject.Field.Instance.BoundaryRadiusW / Cricket.Main.GameObject.Field.Instance.BoundaryRadiusH;
                                int rad, w, h;
                                rad = 40;
                                w = (int)(rad * w2); h = rad;


                                global::Utility.Graphics.Colour ic;
                                global::Utility.Graphics.Colour  c1, c2, c3, c4;
                                c1 = new global::Utility.Graphics.Colour(0.25f, 0.25f, 0.25f, 0.125f);
                                c2 = new global::Utility.Graphics.Colour(0.1f, 0.1f, 0.1f, 0.125f);
                                c3 = new global::Utility.Graphics.Colour(0.25f, 0.25f, 0.25f, 0.125f);
                                c4 = new global::Utility.Graphics.Colour(0.4f, 0.4f, 0.4f, 0.125f);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w + 4, h + 4, c1, c2, c3, c4, 128);
                                ic = new global::Utility.Graphics.Colour(0.05f, 0.25f, 0.05f, 0.25f);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w, h, ic, 64);

                                ic = new global::Utility.Graphics.Colour(0.05f, 0.35f, 0.05f, 0.25f);
                                global::Utility.Graphics.OpenGL.DrawFilledCircle(global::Utility.Graphics.OpenGL.Width - 10 - w, 10 + h, w / 2, h / 2, ic, 64);
                                ic = null;
                                int xx, yy;
                                xx = global::Utility.Graphics.OpenGL.Width - 10 - w;
                                yy = 10 + h;
                                float angle1;
                                angle1 = this.coneAngle;
                                float halfCone = (Cricket.Main.GameObject.PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f) * 45 / 360 * 2 * (float)Math.PI;
                                float s1 = angle1 - halfCone, s2 = angle1 + halfCone;
                                global::Utility.Graphics.Colour bc = new global::Utility.Graphics.Colour(0.125f, 0.6f, 0.75f, 0.25f);
                                global::Utility.Graphics.OpenGL.DrawFilledArc((int)xx, (int)yy, w, h, s1, s2, bc, 6);

                            }

                            Tao.OpenGl.Gl.glTranslatef(
                                        -5,
                                        -5,
                                        0);

                            GameStateMenu.DrawButton(
                                10,
                                10,
                                10 + 150,
                                60);

                            Tao.OpenGl.Gl.glColor4f(1, 1, 1, 1);
                            Resources.Fonts.Font header = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\header.png");

                            // TIMED shows hits over balls faced for `Batsman[0]`.
                            fnt.DrawString(15, 31 + 0, "TIMED");
                            header.DrawString(150 - header.MeasureString(Batsman[0].Hit + "/" + Batsman[0].Faced)[0], 31 + 0, Batsman[0].Hit + "/" + Batsman[0].Faced);

                            string rating = "";
                            // The rating is the average score, or 0 before anything is scored,
                            // which gives "D". Thresholds run from A+ above 0.85 down to C above
                            // 0.55. 0.72 gives "B+".
                            float score = Batsman[0].ScoreCount > 0 ? Batsman[0].Score / Batsman[0].ScoreCount : 0;
                            if (score > 0.85f)
                            {
                                rating = "A+";
                            }
                            else if (score > 0.75f)
                            {
                                rating = "A";
                            }
                            else if (score > 0.7f)
                            {
                                rating = "B+";
                            }
                            else if (score > 0.65f)
                            {
                                rating = "B";
                            }
                            else if (score > 0.6f)
                            {
                                rating = "C+";
                            }
                            else if (score > 0.55f)
                            {
                                rating = "C";
                            }
                            else
                            {
                                rating = "D";
                            }

                            fnt.DrawString(15, 55, "RATING");
                            header.DrawString(150 - header.MeasureString(rating)[0], 55, rating);

                            Tao.OpenGl.Gl.glTranslatef(
                                5,
                                5,
                                0);

                            Resources.Fonts.Font fnt2 = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
                            // At most the last six net results are shown, in 50 px boxes 55 px
                            // apart centred at the bottom. Six boxes span 325 px. A result above 0
                            // shows as a truncated percentage, 0.456 as "45%", and anything else
                            // as "-".
                            int shown = System.Math.Min(6, this.netHistory.Count);
                            if (shown > 0)
                            {
                                int rowWidth = (shown - 1) * 55 + 50;

                                for (int i = 0; i < shown; i++)
                                {
                                    GameStateMenu.DrawButton(global::Utility.Graphics.OpenGL.Width / 2 - rowWidth / 2 + i * 55, 
                                        global::Utility.Graphics.OpenGL.Height - 5 - 30,
                                        global::Utility.Graphics.OpenGL.Width / 2 - rowWidth / 2 + (i + 1) * 55 - 5,
                                        global::Utility.Graphics.OpenGL.Height - 5);
                                    string str = this.netHistory[this.netHistory.Count - shown + i] > 0 ? (int)(netHistory[this.netHistory.Count - shown + i] * 100) + "%" : "-";
                                    int[] p2 = fnt2.MeasureString(str);
                                    fnt2.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - rowWidth / 2 + i * 55  + 25 - p2[0] / 2,
                                        global::Utility.Graphics.OpenGL.Height - 5 - 15 + p2[1] / 2,
                                        str);
                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Batting is automatic when the CPU bats, or in quick simulation or simulate
                    // mode, unless the side is managed without an automatic lineup for this
                    // innings. Bowling works the same way, except that quick simulation alone does
                    // not make it automatic.
                    bool autoBatting = (Cricket.Main.GameObject.TeamManager.Instance.IsCPUBatting() || this.QuickSim || Cricket.Main.GameObject.OptionsManager.Instance.Simulate)
                        && (!Cricket.Main.GameObject.TeamManager.Instance.IsManagedBatting() || (this.InningNumber < this.InningStatistics.Length && this.InningNumber > -1 && this.InningStatistics[this.InningNumber].AutoBattingLineup));
                    bool autoBowling = (Cricket.Main.GameObject.TeamManager.Instance.IsCPUBowling() || Cricket.Main.GameObject.OptionsManager.Instance.Simulate)
                        && (!Cricket.Main.GameObject.TeamManager.Instance.IsManagedBowling() || (this.InningNumber < this.InningStatistics.Length && this.InningNumber > -1 && this.InningStatistics[this.InningNumber].AutoBowlingLineup));
                    // The simulation steps only when the stack is empty or the top is a playing
                    // state. Menus, match and innings screens, messages and versus screens stop
                    // it. Lineup and batting-order screens stop it only when ManualSelect is on,
                    // and the bowler and batsman choosers stop it unless quick simulation or
                    // automatic selection covers them.
                    if (this.state.Count == 0
                        || (!this.state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu))
                            && (!Cricket.Main.GameObject.OptionsManager.Instance.ManualSelect || (!this.state.Peek().GetType().IsSubclassOf(typeof(GameStateLineupSelection)) && !this.state.Peek().GetType().IsSubclassOf(typeof(GameStateBattingOrder))))
                            && this.state.Peek().GetType() != typeof(GameStateMatchState)
                            && this.state.Peek().GetType() != typeof(GameStateEndOfMatch)
                            && this.state.Peek().GetType() != typeof(GameStateInningBreak)
                            && this.state.Peek().GetType() != typeof(GameStateMessage)
                            && this.state.Peek().GetType() != typeof(GameStateVersus)
                            && (this.state.Peek().GetType() != typeof(GameStateChooseBowler) || this.quickSim || autoBowling)
                            && (this.state.Peek().GetType() != typeof(GameStateChooseBatsman) || this.quickSim || autoBatting)))
                    {
                        // The simulation is updated with this frame's step before it is rendered,
                        // so what is drawn matches the new state.
                        this.simulation.Update(ratio, 0);
                        this.simulation.Render(ratio);
                    }
                }
            }
            else if (this.InningStatistics != null && this.InningStatistics.Length > 0 && inningNumber <= 2 && Cricket.Main.GameObject.OptionsManager.Instance.QuickSimulation)
            {
                global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, GameState.bc1, GameState.bc2, GameState.bc3, GameState.bc4);
                global::Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0,
                global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);
            }
            // Every drawn frame returns false. Only the early exit at the top returns true.
            return false;
        }
        
    }
}
