/*
 * Shows the top-level options menu: seven stacked buttons, each opening a settings screen by
 * pushing a new state onto parent. CreateMenu lays the buttons out from the current screen size.
 * ProcessInput maps the hovered button's Index to an action once the left mouse button is
 * released, and ProcessVisual draws the background, header, buttons and cursor. The animate flag
 * is set when the menu is built and cleared by the next ProcessVisual, which then starts
 * AnimateIn. RETURN or key 8 removes this state and adds the main menu if no states remain.
 */
using System;
using System.Collections.Generic;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using Resources.Sprites;
using Resources.Fonts;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateOptionsMenu : GameStateMenu
    {
        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Starts true so that the first ProcessVisual plays AnimateIn.
        /// </summary>
        private bool animate = true;
        private bool back;

        public GameStateOptionsMenu() : base()
        {
            this.CreateMenu();
        }

        private void CreateMenu()
        {
            option = new List<MenuOption>();

            // Centres the block below a 20-pixel top band, then shifts it up 120 pixels. Example
            // for a 480-high screen: 20 + 230 - 120 = 130, so the seven 30-high buttons start at
            // 130, 165 and so on up to 340, each 200 wide and centred.
            int height = 20 + (OpenGL.Height - 20) / 2 - 120;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "RETURN", 0, false));
            height += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "VISUAL", 1, false));
            height += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "AUDIO", 2, false));
            height += 35;
            // Index, not list position, picks the action in ProcessInput: GAMEPLAY carries 4 and
            // REPORTS carries 6, though they are the fourth and fifth buttons.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "GAMEPLAY", 4, false));
            height += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "REPORTS", 6, false));
            height += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "CONTROLS", 3, false));
            height += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, height, OpenGL.Width / 2 + 100, height + 30, "SOCIAL", 5, false));
        }

        public override void ProcessInput(float ms)
        {

            // When the first button's left edge is negative and no animation is pending, the
            // buttons are rebuilt at their home positions and animate is set, so the next draw
            // plays AnimateIn again.
            if (option[0].x1 < 0 && !animate)
            {
                this.CreateMenu();

                animate = true;
            }

            if (!this.back)
            {
                // Reset every frame. If hover areas overlap, the later button in the list wins,
                // because the loop does not stop at the first hit.
                selected = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        selected = option[i].Index;
                    }
                }
                // Returns straight after removing this state, so the click handling below does not
                // run for a state that is no longer on the stack.
                if (SDL.Key(8))
                {
                    AnimateOut(option, ProcessVisual);
                    parent.RemoveState();
                    if (parent.State.Count == 0)
                    {
                        parent.AddState(new GameStateMainMenu(), false);
                    }
                    return;
                }

                if (SDL.LeftButton && selected != -1)
                {
                    // Blocks until the mouse button is released, polling SDL.Update, so the press
                    // is over before the next state reads input.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }
                    switch (selected)
                    {
                        case 0:
                            AnimateOut(option, ProcessVisual);
                            parent.RemoveState();
                            // The main menu is added only when removing this state emptied the
                            // stack.
                            if (parent.State.Count == 0)
                            {
                                parent.AddState(new GameStateMainMenu(), false);
                            }
                            break;
                        case 1:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateVideoOptionsMenu(), false);
                            break;
                        case 3:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateKeyEditor(), false);
                            break;
                        case 2:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateAudioOptionsMenu(), false);
                            break;
                        case 4:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateGamePlayOptionsMenu(), false);
                            break;
                        case 5:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateSocialMenu(), false);
                            break;
                        case 6:
                            AnimateOut(option, ProcessVisual);
                            parent.AddState(new GameStateCommentaryOptionsMenu(), false);
                            break;
                    }



                }
            }
            else
            {
                // While back is set, any mouse click or key press clears every state from parent.
                if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
                {
                    parent.RemoveAllStates();
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // Draws a full-screen white box, then the logo centred at 833 by 644, then a
            // full-screen Game.black box over both.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour colour2 = new Colour(0f, 0.69f, 0.73f, 0f);
            int width = font.MeasureString("OPTIONS")[0];

            DrawHeader("OPTIONS");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(selected, ms);
            }
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            // Cleared before AnimateIn, which receives ProcessVisual itself. A redraw through that
            // callback therefore finds animate false and does not start the animation again.
            if (animate)
            {
                animate = false;
                AnimateIn(option, ProcessVisual);
            }
        }
    }
}
