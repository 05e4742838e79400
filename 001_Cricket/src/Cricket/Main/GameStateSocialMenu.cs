/*
 * Social settings screen with a RETURN button and one row each for Twitter and Facebook. Each row
 * has prev and next arrows around a fixed label and an ON/OFF value. ProcessInput maps the hovered
 * option to its Index, and a click on either arrow flips that service's flag in
 * OptionsManager.Instance, saves it to data\options.ini at once, and rebuilds the rows so the text
 * and arrow flags match. ProcessVisual draws the shared menu backdrop and starts the entry
 * animation on its first call.
 */
using System;
using System.Collections.Generic;

using Tao.Sdl;
using Tao.OpenGl;

using Cricket.Main.GameObject;

using Resources.Fonts;
using Resources.Sprites;

using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
    public class GameStateSocialMenu : GameStateMenu
    {
        private List<MenuOption> option = new List<MenuOption>();

        private bool animate = true;

        public GameStateSocialMenu()
        {
            this.CreateMenu();
        }

        /// <summary>
        /// Rows are 30 pixels tall on a 35-pixel step from bottom = 20 + (Height - 20) / 2 - 50. At
        /// Height 768 that is 344, putting RETURN at 344, Twitter at 379 and Facebook at 414. Each
        /// prev arrow gets the negated setting and each next arrow the setting itself as its extra
        /// argument.
        /// </summary>
        private void CreateMenu()
        {
            this.option = new List<MenuOption>();

            int bottom = 20 + (OpenGL.Height - 20) / 2 - 50;

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, bottom, OpenGL.Width / 2 + 115, bottom + 30, "RETURN", 0));

            bottom += 35;
            
            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, bottom, OpenGL.Width / 2 - 120, bottom + 30, 1003, !OptionsManager.Instance.UseTwitter, "gui", "gui", "prev"));
            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, bottom, OpenGL.Width / 2 + 145, bottom + 30, 1004, OptionsManager.Instance.UseTwitter, "gui", "gui", "next"));

            // Labels (Index 1 and 2) and values (100 and 200) have no case in ProcessInput, so
            // clicking them does nothing.
            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, bottom, OpenGL.Width / 2 - 5, bottom + 30, "TWITTER", 1, true));
            this.option.Add(new MenuOption(OpenGL.Width / 2, bottom, OpenGL.Width / 2 + 115, bottom + 30, (OptionsManager.Instance.UseTwitter ? "ON" : "OFF"), 100));

            bottom += 35;

            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, bottom, OpenGL.Width / 2 - 120, bottom + 30, 2003, !OptionsManager.Instance.UseFacebook, "gui", "gui", "prev"));
            this.option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, bottom, OpenGL.Width / 2 + 145, bottom + 30, 2004, OptionsManager.Instance.UseFacebook, "gui", "gui", "next"));

            this.option.Add(new MenuOption(OpenGL.Width / 2 - 115, bottom, OpenGL.Width / 2 - 5, bottom + 30, "FACEBOOK", 2, true));
            this.option.Add(new MenuOption(OpenGL.Width / 2, bottom, OpenGL.Width / 2 + 115, bottom + 30, (OptionsManager.Instance.UseFacebook ? "ON" : "OFF"), 200));
        }

        public override void ProcessInput(float ms)
        {
            if (!this.ap)
            {
                this.aq = -1;

                for (int i = 0; i < option.Count; i++)
                {
                    if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.aq = option[i].Index;
                    }
                }

                // Backspace acts like RETURN: it pops this state and, if the stack is then empty,
                // pushes a new main menu so there is still a state to run.
                if (SDL.Key(Sdl.SDLK_BACKSPACE))
                {
                    parent.RemoveState();

                    if (parent.State.Count == 0)
                    {
                        parent.AddState(new GameStateMainMenu(), false);
                    }

                    return;
                }

                // Fires while the left button is down over an option; waiting for release keeps
                // the toggle from repeating every frame.
                if (SDL.LeftButton && aq != -1)
                {
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    switch (this.aq)
                    {
                        case 0:
                            {
                                parent.RemoveState();

                                if (parent.State.Count == 0)
                                {
                                    parent.AddState(new GameStateMainMenu(), false);
                                }

                                break;
                            }
                        // Both arrows flip the same boolean, because with two values either
                        // direction gives the other one.
                        case 1003:
                        case 1004:
                            OptionsManager.Instance.UseTwitter = !OptionsManager.Instance.UseTwitter;
                            OptionsManager.Instance.Save(Game.APPFOLDER + @"\data\options.ini");
                            this.CreateMenu();
                            break;
                        case 2003:
                        case 2004:
                            OptionsManager.Instance.UseFacebook = !OptionsManager.Instance.UseFacebook;
                            OptionsManager.Instance.Save(Game.APPFOLDER + @"\data\options.ini");
                            this.CreateMenu();
                            break;
                    }
                }
            }
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
            {
                parent.RemoveAllStates();
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font pf = FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.00f);

            int[] si = pf.MeasureString("SOCIAL");

            GameStateMenu.DrawHeader("SOCIAL");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The entry animation runs once, on the first draw. The flag is cleared before the
            // call so that a call back into ProcessVisual from AnimateIn does not start it again.
            if (animate)
            {
                animate = false;
                AnimateIn(option, ProcessVisual);
            }
        }
    }
}
