/*
 * Shows a full-screen inspection of the match ball: a damage bar, a 3D ball model the player can
 * rotate, and two menu options. One option returns to the previous state and the other asks the
 * umpire to change the ball. ProcessInput does one-time setup on its first call, choosing the
 * model and texture from the game mode and saving the model's rotation so it can be restored on
 * exit. After that it handles, in order, the umpire's message, menu clicks and trackball dragging.
 * ProcessVisual redraws the screen each frame from the error code and highlighted option that
 * ProcessInput sets. Drags pass through trackball_ptov and mouseMotion, which share lastPos and
 * turn each movement into a rotation about one model axis.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Cricket.Main.GameObject;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;
using Resources.Textures;

namespace Cricket.Main {
    public class GameStateBallState : GameStateMenu {
        /// <summary>
        /// -1 when the mouse is over no option, otherwise the Index of the option under the cursor;
        /// set by ProcessInput and passed to each option's Draw.
        /// </summary>
        private int highlightedOption = -1;
        /// <summary>
        /// True until the first ProcessInput call has run the one-time setup.
        /// </summary>
        private bool outOf;
        public float angle;

        /// <summary>
        /// Model rotation from before this screen opened, put back on RETURN.
        /// </summary>
        private float oldX;
        private float oldY;
        private float oldZ;

        private float pause;
        private int playIdx;
        private float playTime;

        private IsoModel _model;

        private void trackball_ptov(float x, float y, int width, int height, Utility.Maths.Vector3D v) {
            /* Given the x,y position of the mouse, return the 3D projection of this point, onto the surface of the trackball. */
            float d, a;

            // Pixel coordinates are scaled to -1..1 with Y flipped to point up. Z = cos(π/2·d),
            // with d capped at 1, so the screen centre maps to (0,0,1) and points on or outside
            // the unit circle get Z near 0. Example: the top-left pixel gives (-1,1,~0), which
            // becomes (-0.707,0.707,~0) after the normalising below.
            v.X = (2.0f * x - width) * (1.0f / width);
            v.Y = (height - 2.0f * y) * (1.0f / height);

            d = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);

            v.Z = (float)Math.Cos((Math.PI / 2.0f) * ((d < 1.0f) ? d : 1.0f));

            a = (float)(1.0f / Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z));
            v.X *= a;
            v.Y *= a;
            v.Z *= a;
        }

        /// <summary>
        /// Trackball point of the previous mouse position; resetMotion sets it when a drag starts
        /// and mouseMotion advances it.
        /// </summary>
        Utility.Maths.Vector3D lastPos = new Utility.Maths.Vector3D();
        Utility.Maths.Vector3D axis = new Utility.Maths.Vector3D();

        private void resetMotion(float x, float y) {
            trackball_ptov(x, y, OpenGL.Width, OpenGL.Height, lastPos);
        }

        private void mouseMotion(float x, float y) {
            Utility.Maths.Vector3D curPos = new Utility.Maths.Vector3D();

            trackball_ptov(x, y, OpenGL.Width, OpenGL.Height, curPos);

            float dX = curPos.X - lastPos.X;
            float dY = curPos.Y - lastPos.Y;
            float dZ = curPos.Z - lastPos.Z;

            if (dX != 0 || dY != 0 || dZ != 0) {
                // The rotation angle grows with the distance moved on the sphere: 90 times the
                // length of the difference vector.
                angle = 90.0f * (float)Math.Sqrt(dX * dX + dY * dY + dZ * dZ);

                axis.X = dX;
                axis.Y = dY;
                axis.Z = dZ;

                // Snaps the axis to its dominant component, with ties going to X and then Y, so
                // exactly one axis entry is nonzero.
                float max = (float)Math.Max(Math.Abs(axis.X), Math.Max(Math.Abs(axis.Y), Math.Abs(axis.Z)));

                if (max == Math.Abs(axis.X)) {
                    axis.X = (float)Math.Sign(axis.X);
                    axis.Y = 0;
                    axis.Z = 0;
                }
                else if (max == Math.Abs(axis.Y)) {
                    axis.X = 0;
                    axis.Y = (float)Math.Sign(axis.Y);
                    axis.Z = 0;
                }
                else {
                    axis.X = 0;
                    axis.Y = 0;
                    axis.Z = (float)Math.Sign(axis.Z);
                }
                
                // Because only one axis entry is nonzero, each call changes a single rotation:
                // horizontal movement turns about Z, vertical about X, depth about Y. Example: dX
                // 0.1, dY 0.02, dZ 0 gives angle ≈ 9.18, so Rotation.Z rises by about 45.9.
                _model.Rotation.Z += angle * (float)Math.Sign(axis.X) * 5;
                _model.Rotation.X += angle * (float)Math.Sign(axis.Y) * 5;
                _model.Rotation.Y += angle * (float)Math.Sign(axis.Z) * 5;

                // lastPos advances only when the mouse moved, so the next difference is measured
                // from here.
                lastPos.X = curPos.X;
                lastPos.Y = curPos.Y;
                lastPos.Z = curPos.Z;
            }
        }

        Colour black = new Colour(0, 0, 0, 0.25f);

        bool dragging = false;

        /// <summary>
        /// -1 means no message is shown, 0 means the ball was replaced, 1 means the request was
        /// refused; while it is not -1, ProcessInput only waits for dismissal.
        /// </summary>
        int error = -1;
        /// <summary>
        /// Both stay -1 until the first pixel position of a drag has been recorded.
        /// </summary>
        int lastX = -1;
        int lastY = -1;

        public GameStateBallState() {
            outOf = true;
        }

        float tolerance = 4.5f;

        float group = 2.5f;

        float scale = 1.5f;

        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Layout width is (n-1)*75+70, so two options span 145 px starting at Width/2-72, each 70
        /// wide with a 5 px gap; the x values passed to the constructors are overwritten by the
        /// loop.
        /// </summary>
        private void CreateMenu() {
            option = new List<MenuOption>();
            
            option.Add(new MenuOption(0, OptionsManager.Instance.Height - 35, 0, OptionsManager.Instance.Height - 5, "RETURN", 0));
            option.Add(new MenuOption(0, OptionsManager.Instance.Height - 35, 0, OptionsManager.Instance.Height - 5, "CHANGE", 1, parent.IsCareer || TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsCPUBatting() == false));
            
            int w = ((option.Count - 1) * 75) + 70;
            int x = (OpenGL.Width / 2) - (w / 2);

            for (int i = 0; i < option.Count; i++) {
                option[i].x1 = x;
                option[i].x2 = x + 70;

                x += 75;
            }
        }

        int offset = 2;

        bool playBack = true;
        string team = "";

        int fidx = -1;
        int iIdx = -1;
        int iIdx2 = -1;
        int iIdx3 = -1;

        public override void ProcessInput(float ms) {
            if (outOf == true) {
                outOf = false;

                // Finds the highest-indexed innings that has statistics; at least one must exist
                // or the lookup below fails.
                int last = -1;
                for (int i = parent.InningStatistics.Length - 1; i >= 0; i--) {
                    if (parent.InningStatistics[i] != null) { last = i; break; }
                }

                // In limited-overs modes an even over count shows Model and an odd count shows
                // Model2; other modes always show Model.
                if (parent.Mode == GameInstance.GameMode.OneDay ||
                    parent.Mode == GameInstance.GameMode.Pro40 ||
                    parent.Mode == GameInstance.GameMode.Pro45 ||
                    parent.Mode == GameInstance.GameMode.Split)
                    _model = (parent.InningStatistics[last].Over.Count % 2 == 0) ? Ball.Instance.Model : Ball.Instance.Model2;
                else
                    _model = Ball.Instance.Model;

                oldX = _model.Rotation.X;
                oldY = _model.Rotation.Y;
                oldZ = _model.Rotation.Z;

                // Zeroed so the inspection always starts from the same orientation.
                _model.Rotation.X = 0;
                _model.Rotation.Y = 0;
                _model.Rotation.Z = 0;

                if (parent.Mode == GameInstance.GameMode.Slog)
                    _model.Texture = TextureManager.Instance.GetTexture(".\\textures\\slog_ball_texture.bmp");
                else if (parent.Mode == GameInstance.GameMode.Test)
                    _model.Texture = TextureManager.Instance.GetTexture(".\\textures\\test_ball_texture.bmp");
                else
                    _model.Texture = TextureManager.Instance.GetTexture(".\\textures\\odi_ball_texture.bmp");

                CreateMenu();
            }

            // While a message is shown, a click or key press clears it. The loop then waits until
            // the button is released, so the same press is not read as a menu click or drag on the
            // next call. Returning here skips all other input handling.
            if (error != -1) {
                if (SDL.LeftButton || SDL.KeyPressed) {
                    error = -1;

                    while (SDL.LeftButton) { SDL.Update(); }
                }
                
                return;
            }

            // Check if the options are clicked

            highlightedOption = -1;
            
            for (int i = 0; i < option.Count; i++) {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY)) {
                    highlightedOption = option[i].Index;

                    break;
                }
            }

            if (SDL.LeftButton && highlightedOption != -1) {
                // Waiting for release keeps this click from starting a drag on the next frame.
                while (SDL.LeftButton) { SDL.Update(); }

                playBack = true;
                playIdx = 0;
                playTime = 0;

                switch (highlightedOption) {
                    case 0:
                        _model.Rotation.X = oldX;
                        _model.Rotation.Y = oldY;
                        _model.Rotation.Z = oldZ;

                        parent.RemoveState();

                        return;

                    case 1:
                        // Replaces the ball only when GetOutside exceeds 0.2 for the over count of
                        // parent.InningNumber's statistics; Fix is given the same 0.2.
                        if (Ball.Instance.GetOutside(parent.InningStatistics[parent.InningNumber].Over.Count, parent.Mode) > 0.2f) {
                            error = 0;
                            Ball.Instance.Fix(parent.InningStatistics[parent.InningNumber].Over.Count, parent.Mode, 0.2f);
                        }
                        else
                            error = 1;

                        return;
                }
            }

            // Drag sequence: the first frame with the button down sets the trackball origin, the
            // next records the pixel position, and later frames pass the position to mouseMotion.
            if (SDL.LeftButton) {
                if (dragging == false) {
                    dragging = true;

                    resetMotion(SDL.MouseX, SDL.MouseY);
                } else {
                    if (lastX == -1 || lastY == -1) { lastX = SDL.MouseX; lastY = SDL.MouseY; return; }

                    int dX = SDL.MouseX - lastX;
                    int dY = SDL.MouseY - lastY;

                    lastX = SDL.MouseX; lastY = SDL.MouseY;

                    mouseMotion(lastX, lastY);
                }

                return;
            } else {
                if (SDL.LeftButton == false)                {
                    dragging = false;

                    lastX = -1; lastY = -1;

                    return;
                }
            }

            if (SDL.KeyPressed || SDL.MouseClicked) {
                while (SDL.KeyPressed == true || SDL.MouseDown == true) { SDL.Update(); }

                ModalRenderFadeOut(120);

                GameState[] s = parent.State.ToArray();
                bool check = false;
                for (int i = 1; i < s.Length; i++) {
                    if (s[i].GetType().IsSubclassOf(typeof(GameStateMenu)) == true) {
                        check = true; break;
                    }
                }

                string name = parent.Bowler.Name;

                _model.Rotation.X = oldX;
                _model.Rotation.Y = oldY;
                _model.Rotation.Z = oldZ;
                if (s.Length > 1)
                    if (check) {
                        parent.RemoveState();
                        return;
                    }

                SwitchState(true, new GameStateChooseBowler());
            }
        }

        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);

        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

        Colour[] slice = new Colour[] {
            new Colour(1.0f, 0.0f, 0.0f, 1.0f),
            new Colour(0.0f, 1.0f, 0.0f, 1.0f),
            new Colour(0.0f, 0.0f, 1.0f, 1.0f),
            new Colour(1.0f, 1.0f, 0.0f, 1.0f),
            new Colour(1.0f, 0.0f, 1.0f, 1.0f),
            new Colour(0.0f, 1.0f, 1.0f, 1.0f),
        };

        Colour[] dark_slice = new Colour[] {
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
            new Colour(0.5f, 0.0f, 0.5f, 0.25f),
        };

        public bool faded = true;

        public override void ProcessVisual(float ms, float ms2) {
            // When another state sits above this one on the stack, only the loader is updated and
            // nothing else is drawn.
            if (parent.State.Count > 0) {
                if (parent.State.Peek().GetType() != typeof(GameStateBallState)) {
                    Game.UpdateLoader(ms, true, 500);

                    return;
                }
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            string team = TeamManager.Instance.BowlingTeam;

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Team o = TeamManager.Instance.TeamList[team];
            
            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, new Colour(0.05f, 0.31f, 0.38f, 0.6f));

            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);

            GameState.DrawOutline(200, 25, team, Colour.White, f);
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", o.Animation, 0, OpenGL.Width - 195 - 37, 5f, 37, 24);

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, new Colour(0.05f, 0.31f, 0.38f, 0.6f));

            int i;
            for (i = parent.InningStatistics.Length - 1; i >= 0; i--) {
                if (parent.InningStatistics[i] != null) {
                    break;
                }
            }

            // Damage is scaled by 1000 and truncated, so 0.0456 shows as "45% DAMAGE".
            int percent = (int)(Ball.Instance.GetDamage(parent.InningStatistics[i].Over.Count, parent.Mode) * 1000);
            string name = percent + "% DAMAGE";
            int[] sizes = f.MeasureString(name);

            OpenGL.DrawButton(50, 55, OpenGL.Width - 50, 105, new Colour(0.05f, 0.31f, 0.38f, 0.6f));

            // The bar maps the percentage onto Width-110 px from x=55, which leaves a 5 px margin
            // inside the panel; with Width 1024 and 45%, width is 0.45·914 ≈ 411. At 0% no bar is
            // drawn.
            int width = (int)(((float)percent / 100.0f) * (OpenGL.Width - 100 - 10));
            if (width > 0) DrawButton(55, 60, 55 + width, 100);

            GameState.DrawOutline(OpenGL.Width / 2 - (sizes[0] / 2), 80 + (sizes[1] / 2), name, Colour.White, f);

            Tao.OpenGl.Gl.glColor4f(1f, 1f, 1f, 1);

            for (i = 0; i < option.Count; i++)
                option[i].Draw(highlightedOption, ms);

            // 60° field of view with near 1 and far 10000; the camera sits 3.5 units along
            // negative Y, looks at the origin with Z up, and the ball is drawn at the origin.
            OpenGL.Init3D(60.0f, 1.0f, 10000.0f);
            parent.LookAt(0, -3.50f, 0, 0, 0, 0, 0, 0, 1);
            _model.Render(0, 0, 0, parent.Camera, ms, null, null);
            OpenGL.Stop3D();

            // The message overlay is drawn after the ball, so its dark box dims the whole scene
            // behind the text.
            if (error != -1) {
                switch (error) {
                    case 0:
                        OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                        name = "The umpire has decided that the ball has lost its shape. A new ball has been issued.";
                        sizes = f.MeasureString(name);

                        OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, new Colour(0.05f, 0.31f, 0.38f, 0.6f));

                        Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        f.DrawString(OpenGL.Width / 2 - sizes[0] / 2, OpenGL.Height / 2 + (sizes[1] / 2), name, 0);

                        break;
                    case 1:
                        OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                        name = "The umpire has decided that the ball has not lost its shape.";
                        sizes = f.MeasureString(name);

                        OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, new Colour(0.05f, 0.31f, 0.38f, 0.6f));

                        Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                        f.DrawString(OpenGL.Width / 2 - sizes[0] / 2, OpenGL.Height / 2 + (sizes[1] / 2), name, 0);
                        break;
                }
            }

            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);

            // The cursor is drawn last so it stays above every overlay.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The fade-in runs only once, on the first frame drawn.
            if (faded == true) {
                faded = false;

                ModalRenderFadeIn(120);
            }
        }
    }
}
