/*
 * Shows a two-option records menu over the logo backdrop and sends clicks either back to the
 * profile menu or on to the online score leaderboard. The constructor builds the options once. On
 * each frame, ProcessInput sets aq from the option under the mouse and acts on Escape or a left
 * click. ProcessVisual then draws the backdrop, header, options and cursor, or only the loader
 * while another state type sits on top of the parent's stack.
 */
using System;
using System.Collections.Generic;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main{
    public class GameStateOnlineRecords : GameStateMenu{
        private List<MenuOption> option = new List<MenuOption>();

        public GameStateOnlineRecords(){
            CreateMenu();
        }

        private void CreateMenu(){
            option = new List<MenuOption>();

            // Each option is 200 px wide and 30 px tall, and the options sit 35 px apart starting
            // 50 px above centre. So RETURN spans Height/2-50 to Height/2-20, and BEST SCORES
            // spans Height/2-15 to Height/2+15.
            int y = OpenGL.Height/2 - 50;

            option.Add(new MenuOption(OpenGL.Width/2 - 100, y, OpenGL.Width/2 + 100, y + 30, "RETURN", 0, false));
            y += 35;

            option.Add(
                new MenuOption(OpenGL.Width/2 - 100, y, OpenGL.Width/2 + 100, y + 30, "BEST SCORES", 1, false));
            y += 35;
        }

        public override void ProcessInput(float ms){
            if (!ap){
                // aq ends as the Index of the last listed option under the mouse, or -1 when the
                // mouse is over none.
                aq = -1;
                for (int i = 0; i < option.Count; i++){
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY)){
                        aq = option[i].Index;
                    }
                }

                if (SDL.Key(Tao.Sdl.Sdl.SDLK_ESCAPE)){
                    // If popping this state empties the stack, a fresh profile menu is pushed so
                    // the stack does not stay empty.
                    parent.RemoveState();
                    if (parent.State.Count == 0){
                        parent.AddState(new GameStateProfileMenu(), false);
                    }
                    return;
                }

                if (SDL.LeftButton && aq != -1){
                    // Polling until release stops the same press from being read as a click by
                    // whichever state is on top next.
                    while (SDL.LeftButton){
                        SDL.Update();
                    }
                    switch (aq){
                        case 0:
                            parent.RemoveState();
                            if (parent.State.Count == 0){
                                parent.AddState(new GameStateProfileMenu(), false);
                            }
                            break;
                        case 1:
                            // The leaderboard is pushed above this state, so removing it brings
                            // this menu back.
                            parent.AddState(new GameStateOnlineScoresRecords(), false);
                            break;
                    }
                }
            } else{
                if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed){
                    // When ap is true, any mouse button or key press clears the whole state stack.
                    parent.RemoveAllStates();
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2){
            // While a state of another type is on top, only the loader is updated and this menu is
            // not drawn.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof (GameStateOnlineRecords)){
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            // The 833x644 logo is centred with integer halves, at Width/2-416 and Height/2-322,
            // between the white fill and the Game.black box.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                                                                                 OpenGL.Width/2 - 833/2,
                                                                                 OpenGL.Height/2 - 644/2, (float) (833),
                                                                                 (float) (644));
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font default8p = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour color = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour PADDLE = new Colour(0, 0.69f, 0.73f, 0);

            int[] size = default8p.MeasureString("RECORDS");

            DrawHeader("RECORDS");

            int i = 0;

            for (i = 0; i < option.Count; i++){
                option[i].Draw(aq, ms);
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
    }
}
