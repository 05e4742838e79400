/*
 * Shows the title sequence: a small logo, then a large one, then the registration state. Each key
 * press or click fades out, advances status and sets the game clock to 14:00:00. If the new screen
 * is still a title screen, it sets faded so the next ProcessVisual fades it in. The second press
 * moves status from 1 through 2 to 3, which blanks the screen and replaces this state with
 * GameStateRegister. The status 2 branch word-wraps a text block into a centred panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tao.OpenGl;
using Tao.Sdl;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Models;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    class GameStateTitle : GameState
    {
        /// <summary>
        /// Which screen is shown: 0 small logo, 1 large logo, 2 text panel, and above 2 the move to
        /// registration.
        /// </summary>
        private int status = 0;
        private float frame = 0;
        private Camera cam;
        private float angle;
        /// <summary>
        /// Starts true so the first frame fades in.
        /// </summary>
        public bool faded = true;

        public GameStateTitle() : base()
        {
            _newstate = true;
        }

        public override void ProcessInput(float ms)
        {
            if (_newstate == true)
            {
                _newstate = false;
            }

            if (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseClicked)
            {
                // Waits until the key or mouse button is let go, so one press advances the
                // sequence by only one step.
                while (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseDown)
                {
                    global::Utility.Input.SDL.Update();
                }

                ModalRenderFadeOut(240f);
                status++;

                // Skips the value 2, so a press from status 1 goes straight to 3 and leaves the
                // title screens.
                if (status == 2)
                {
                    status++;
                }

                TimeManager.Instance.SetTime(14, 0, 0);

                if (status > 2)
                {
                    BlankScreen();
                    parent.RemoveState();
                    parent.AddState(new GameStateRegister(), false);
                }
                else
                {
                    faded = true;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // Draws nothing unless this state is on top of the parent's stack, so it stops drawing
            // once replaced.
            if (parent.State.Peek().GetType() != typeof(GameStateTitle)) return;

            global::Utility.Graphics.OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);
            Gl.glColor3f(1, 1, 1);

            if (status == 0)
            {
                SpritesheetManager.Instance.GetSpriteSheet("logo2").BlitSprite2D("logo2", "base", 0, OpenGL.Width / 2 - 118, OpenGL.Height / 2 - 114);
            }
            else if (status == 1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            }
            else if (status == 2)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);

                Font font = FontManager.Instance.GetFont(".\\textures\\headerfont.png");

                Colour grayText = new Colour(0.78125f, 0.09375f, 0.1875f, 0.8125f);

                int left = OpenGL.Width / 2 - 350;
                int right = OpenGL.Width / 2 + 350;
                int top = OpenGL.Height / 2 - 200;

                string str = @"It has come to our attention that certain unscrupulous individuals have been reselling this game without the permission of Example Studio. The only way to purchase the game is to do so at http://game-store.example. If you have purchased the game elsewhere you will not be able to register it and you will only have access to the demo. Example Studio can not be held liable for any damage caused by the illegal software or money that cannot be reclaimed.";

                int xpos = left;
                int ypos = top;

                List<string> lines = new List<string>();

                string[] split = str.Split(' ');
                string line = "";

                for (int i = 0; i < split.Length; i++)
                {
                    // Greedy wrap: each word joins the current line while the measured line plus
                    // 10 pixels still fits the 701-pixel panel width. Otherwise the line is stored
                    // and the word starts a new one.
                    int[] size = font.MeasureString(line + (line.Length > 0 ? " " : "") + split[i]);

                    if (size[0] + 10 < (right - left + 1))
                    {
                        line = line + (line.Length > 0 ? " " : "") + split[i];
                    }
                    else
                    {
                        lines.Add(line);
                        line = split[i];
                    }
                }

                if (line.Length > 0)
                {
                    lines.Add(line);
                }

                int[] area = font.MeasureString(lines[0]);

                // Panel height from the first line's height h for n lines: 10 + (h+5)*(n-1) + h.
                // For h = 20 and n = 4, this gives 105 below the top, so height is 106.
                int y = ypos + 10 + (area[1] + 5) * (lines.Count - 1) + area[1];

                // Used as the panel's right edge: left + 701, which is right + 1.
                int width = xpos + (right - left + 1);
                int height = y - ypos + 1;

                // Re-centres the panel vertically. The loop below then raises it a pixel at a time
                // until its bottom edge lies within OptionsManager.Height - 1.
                ypos = OpenGL.Height / 2 - height / 2;
                y = OpenGL.Height / 2 + height / 2;

                while (y > OptionsManager.Instance.Height - 1)
                {
                    ypos--;
                    y--;
                }

                GameStateMenu.DrawButton5(xpos, ypos, width, y, grayText);

                ypos += area[1];

                // Holds the panel's left edge so xpos can be restored after each centred line.
                int ypos2 = xpos;
                for (int i = 0; i < lines.Count; i++)
                {
                    // Centres each line on the panel's midpoint using its own measured width.
                    xpos = (left + right) / 2 - (font.MeasureString(lines[i])[0]) / 2;

                    // Four black copies offset by one pixel left, right, up and down form an
                    // outline, and the white copy is drawn over them.
                    Gl.glColor4f(0, 0, 0, 1);
                    font.DrawString(xpos + 5 - 1, ypos + 5, lines[i], 0);
                    font.DrawString(xpos + 5 + 1, ypos + 5, lines[i], 0);
                    font.DrawString(xpos + 5, ypos + 5 - 1, lines[i], 0);
                    font.DrawString(xpos + 5, ypos + 5 + 1, lines[i], 0);
                    Gl.glColor4f(1, 1, 1, 1);

                    font.DrawString(xpos + 5, ypos + 5, lines[i], 0);
                    ypos += area[1]+5;
                    xpos = ypos2;
                }
            }

            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(240f);
            }
        }
    }
}
