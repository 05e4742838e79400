/*
 * Shows the audio options screen, where the sound, commentary and music volumes are each changed
 * in steps of 0.1 by a pair of buttons on either side of a labelled slider. CreateMenu builds the
 * option list from the current volumes in OptionsManager, ProcessVisual draws it, and ProcessInput
 * reads the mouse and keyboard. Each volume change is clamped, written to options.ini and followed
 * by a full CreateMenu, so the sliders show the new value. The animate flag links the two loops:
 * when it is set, the next ProcessVisual plays the slide-in animation once.
 */
using System;
using System.Drawing;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    /// <summary>
    /// Sets the audio options of the game.
    /// </summary>
    public class GameStateAudioOptionsMenu : GameStateMenu
    {
        /// <summary>
        /// Holds the Index of the option under the mouse, or -1 when the mouse is over none;
        /// ProcessInput sets it and both the click switch and Draw read it.
        /// </summary>
        private int highlight = -1;
        /// <summary>
        /// When true, ProcessInput stops handling menu input and waits for any click or key, then
        /// goes back to the main menu.
        /// </summary>
        private bool isPopped;

        /// <summary>
        /// List of options.
        /// </summary>
        private System.Collections.Generic.List<MenuOption> option = new System.Collections.Generic.List<MenuOption>();
        /// <summary>
        /// Animates the menu.
        /// </summary>
        private bool animate = true;

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public GameStateAudioOptionsMenu()
        {
            this.CreateMenu();
        }

        /// <summary>
        /// Creates the menu options.
        /// </summary>
        private void CreateMenu()
        {
            // The list is rebuilt rather than edited, because each slider takes its volume only
            // when it is constructed; rerunning CreateMenu is how a changed volume reaches the
            // screen.
            option = new System.Collections.Generic.List<MenuOption>();

            // Top row position; for example, a 600 pixel high window gives 20 + 290 - 67 = 243,
            // and each later row sits 35 pixels lower with a 30 pixel height.
            int y = 20 + (global::Utility.Graphics.OpenGL.Height - 20) / 2 - 67;
            option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 115, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 115, y + 30,
                        "RETURN", 0));

            y += 35;
            // The numbers 4 and 5 on this row's images are the values that the switch in
            // ProcessInput matches with case 4 and case 5.
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 - 145, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 120, y + 30, 4, false,
                        "gui", "gui", "dec"));
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 + 120, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 145, y + 30, 5, false,
                       "gui", "gui", "inc"));
            // The labels use indices 3000, 1000 and 2000, which have no case in the switch, so
            // clicking a label only highlights it.
            option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 115, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 5, y + 30,
                        "SOUND", 3000, true));
            option.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width / 2, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 115, y + 30,
                        0, 1, Cricket.Main.GameObject.OptionsManager.Instance.SoundVolume,
                        100, "%"));

            y += 35;
            // The commentary row uses 10 and 11 and the music row uses 6 and 7, so the case
            // numbers do not follow the screen order.
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 - 145, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 120, y + 30, 10, false,
                        "gui", "gui", "dec"));
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 + 120, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 145, y + 30, 11, false,
                       "gui", "gui", "inc"));
            option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 115, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 5, y + 30,
                        "COMMENTARY", 1000, true));
            option.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width / 2, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 115, y + 30,
                        0, 1, Cricket.Main.GameObject.OptionsManager.Instance.CommentaryVolume,
                        100, "%"));

            y += 35;
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 - 145, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 120, y + 30, 6, false,
                        "gui", "gui", "dec"));
            option.Add(new MenuOptionImage(global::Utility.Graphics.OpenGL.Width / 2 + 120, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 145, y + 30, 7, false,
                       "gui", "gui", "inc"));
            option.Add(new MenuOption(global::Utility.Graphics.OpenGL.Width / 2 - 115, y,
                            global::Utility.Graphics.OpenGL.Width / 2 - 5, y + 30,
                        "MUSIC", 2000, true));
            option.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width / 2, y,
                            global::Utility.Graphics.OpenGL.Width / 2 + 115, y + 30,
                        0, 1, Cricket.Main.GameObject.OptionsManager.Instance.MusicVolume,
                        100, "%"));
        }
        /// <summary>
        /// Responds to user input.
        /// </summary>
        /// <param name="ms">Milliseconds since last update.</param>
        public override void ProcessInput(float ms)
        {
            // A negative left edge on RETURN means the options have been moved off the left of the
            // screen. While no slide-in is pending, the layout is rebuilt at its resting positions
            // and animate is set, so the next frame slides it in again.
            if (option[0].x1 < 0 && animate == false)
            {
                    this.CreateMenu();
                    animate = true;
            }

            if (!this.isPopped)
            {
                // Cleared on every pass and then set by the scan; if options overlap, the last
                // match in list order wins.
                highlight = -1;
                for (int i = 0; i < option.Count; i++)
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY) == true)
                        highlight = option[i].Index;

                // Backspace does the same as RETURN: it slides the options out, removes this
                // state, and adds a fresh options menu if the stack is then empty.
                if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                {
                    GameStateMenu.AnimateOut(option, this.ProcessVisual);
                    this.parent.RemoveState();

                    if (this.parent.State.Count == 0)
                        this.parent.AddState(new GameStateOptionsMenu(), false);
                }
                else if (SDL.LeftButton && highlight != -1)
                {
                    // Blocks until the button is released, so one click gives one step instead of
                    // one step per frame while the button is held.
                    while (SDL.LeftButton == true)
                        SDL.Update();

                    switch (highlight)
                    {
                        case 0:
                            GameStateMenu.AnimateOut(option, this.ProcessVisual);
                            this.parent.RemoveState();

                            if (this.parent.State.Count == 0)
                                this.parent.AddState(new GameStateOptionsMenu(), false);
                            break;

                        case 4:
                            // The value is clamped after the step, so float drift or a value near
                            // the limit cannot go out of range; for example, 0.05 - 0.1 = -0.05
                            // becomes 0.
                            GameObject.OptionsManager.Instance.SoundVolume -= 0.1f;
                            if (GameObject.OptionsManager.Instance.SoundVolume < 0)
                                GameObject.OptionsManager.Instance.SoundVolume = 0;
                            // Each change is saved at once, so nothing needs to be saved when the
                            // screen closes.
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            this.CreateMenu();
                            break;

                        case 5:
                            GameObject.OptionsManager.Instance.SoundVolume += 0.1f;
                            if (GameObject.OptionsManager.Instance.SoundVolume > 1.0f)
                                GameObject.OptionsManager.Instance.SoundVolume = 1.0f;
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            this.CreateMenu();
                            break;

                        case 6:
                            GameObject.OptionsManager.Instance.MusicVolume -= 0.1f;
                            if (GameObject.OptionsManager.Instance.MusicVolume < 0)
                                GameObject.OptionsManager.Instance.MusicVolume = 0;
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            // Music volume is also pushed into SoundManager, so music that is
                            // already playing changes at once; sound volume above is only stored
                            // and saved.
                            GameEngine.Resources.Sound.SoundManager.Instance.MusicVolume = GameObject.OptionsManager.Instance.MusicVolume;
                            this.CreateMenu();
                            break;

                        case 7:
                            GameObject.OptionsManager.Instance.MusicVolume += 0.1f;
                            if (GameObject.OptionsManager.Instance.MusicVolume > 1.0f)
                                GameObject.OptionsManager.Instance.MusicVolume = 1.0f;
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            GameEngine.Resources.Sound.SoundManager.Instance.MusicVolume = GameObject.OptionsManager.Instance.MusicVolume;
                            this.CreateMenu();
                            break;

                        case 10:
                            GameObject.OptionsManager.Instance.CommentaryVolume -= 0.1f;
                            if (GameObject.OptionsManager.Instance.CommentaryVolume < 0)
                                GameObject.OptionsManager.Instance.CommentaryVolume = 0;
                            // Plays a sample commentary clip at the new volume as a preview,
                            // before the value is saved.
                            GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(@".\sounds\commentary\1.ogg", GameObject.OptionsManager.Instance.CommentaryVolume);
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            this.CreateMenu();
                            break;

                        case 11:
                            GameObject.OptionsManager.Instance.CommentaryVolume += 0.1f;
                            if (GameObject.OptionsManager.Instance.CommentaryVolume > 1.0f)
                                GameObject.OptionsManager.Instance.CommentaryVolume = 1.0f;
                            GameEngine.Resources.Sound.SoundManager.Instance.PlaySound(@".\sounds\commentary\1.ogg", GameObject.OptionsManager.Instance.CommentaryVolume);
                            GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            this.CreateMenu();
                            break;

                    }
                }
            }
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
            {
                // The popped branch slides the options out, clears the flag and waits until every
                // button and key is released, so the same press does not reach the main menu. It
                // then clears the whole state stack and leaves only the main menu.
                GameStateMenu.AnimateOut(option, this.ProcessVisual);
                this.isPopped = false;

                while (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
                    SDL.Update();

                parent.State.Clear();
                parent.AddState(new Cricket.Main.GameStateMainMenu(), true);
            }
        }

        /// <summary>
        /// Handles the appearance of the menu.
        /// </summary>
        /// <param name="ms">Milliseconds since last frame.</param>
        /// <param name="ms2">ms2.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Drawing order matters: a white base, then the logo, then Game.black over the whole
            // screen, then the header, the options and the cursor on top.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height,
                Colour.White, Colour.White,
                Colour.White, Colour.White);

            //Draws the background.
            Tao.OpenGl.Gl.glColor3f(1, 1, 1);
            // The logo is drawn at 833 by 644, offset by about half of each size, so it is centred
            // on the screen.
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo")
                .BlitSpriteScale2D("logo", "base", 0,
                    OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour text = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour text_highlight = new Colour(0f, 0.69f, 0.73f, 0.0f);
            int height = font.MeasureString("AUDIO")[1];

            GameStateMenu.DrawHeader("AUDIO OPTIONS");

            // Each option receives the highlight index and draws itself differently when it
            // matches.
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(highlight, ms);

            //Blits the cursor.
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").
                BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);

            // The flag is cleared before AnimateIn because ProcessVisual is itself passed to
            // AnimateIn as the draw callback; if that callback ran while the flag was still set,
            // it would start the animation again.
            if (animate)
            {
                this.animate = false;
                GameStateMenu.AnimateIn(option, this.ProcessVisual);
            }
        }
    }
}
