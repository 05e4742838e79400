/*
 * Shows a title header and one line of message text, centred in a button-shaped box over the logo
 * background. A left click, counted only after release, closes it. With no follow-up state, the
 * message pops itself and the screen below shows again. With a follow-up state, that state
 * receives this state's parent and replaces the whole stack.
 */
using Resources.Fonts;
using Resources.Sprites;
using System.Drawing;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateMessage : GameStateMenu
    {
        private string title;
        private string msg;
        /// <summary>
        /// The state to switch to after the click; null means simply pop back.
        /// </summary>
        private Cricket.Main.GameState state;

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public GameStateMessage(string _title, string _msg)
        {
            title = _title;
            msg = _msg;
            state = null;
        }

        public GameStateMessage(string _title, string _msg, Cricket.Main.GameState _state)
        {
            title = _title;
            msg = _msg;
            state = _state;
        }

        /// <summary>
        /// Responds to user input.
        /// </summary>
        /// <param name="ms">Milliseconds since last update.</param>
        public override void ProcessInput(float ms)
        {
            if (global::Utility.Input.SDL.LeftButton == true)
            {
                // Waits for release, so the click is not seen again by the state shown next.
                while (global::Utility.Input.SDL.LeftButton)
                    global::Utility.Input.SDL.Update();

                if (state == null)
                    parent.State.Pop();
                else
                {
                    // The follow-up state is pushed directly onto the stack, so its Parent is set
                    // here first.
                    state.Parent = Parent;
                    parent.State.Clear();
                    parent.State.Push(state);
                }
            }
        }

        /// <summary>
        /// Handles the appearance of the menu.
        /// </summary>
        /// <param name="ms">Milliseconds since last frame.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White,
                Colour.White, Colour.White, Colour.White);

            //Draws the background.
            Tao.OpenGl.Gl.glColor3f(1, 1, 1);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo")
                .BlitSpriteScale2D("logo", "base", 0,
                    OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour text = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour text_highlight = new Colour(0f, 0.69f, 0.73f, 0.0f);

            GameStateMenu.DrawHeader(title);

            // Element 0 is the measured width and element 1 the height. The box adds 15 pixels on
            // each side and is a fixed 50 pixels tall; for example, a 200 pixel wide message on an
            // 800 pixel wide screen gives a box from 285 to 515.
            int[] length = font.MeasureString(msg);
            OpenGL.DrawButton(OpenGL.Width / 2 - length[0] / 2 - 15, OpenGL.Height / 2 - 25,
                OpenGL.Width / 2 + length[0] / 2 + 15, OpenGL.Height / 2 + 25, text);

            Tao.OpenGl.Gl.glColor3f(1, 1, 1);
            // The text starts half its width left of centre, with y offset by half the measured
            // height.
            font.DrawString(OpenGL.Width / 2 - length[0] / 2, OpenGL.Height / 2 + length[1] / 2, msg);

            //Blits the cursor.
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").
                BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);
        }
    }
}
