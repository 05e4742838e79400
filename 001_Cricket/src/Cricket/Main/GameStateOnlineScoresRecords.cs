/*
 * Fetches online scores for a selectable mode and draws them as a leaderboard. CreateMenu rebuilds
 * the prev, next and return buttons and also performs the fetch. It starts ThreadGetScores, draws
 * a waiting screen and spins until the worker clears running. On a null result it draws an error
 * screen and blocks until a key or click. Because this runs in the constructor and again on each
 * mode click, data holds the latest result by the time ProcessInput and ProcessVisual run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main{
    public class GameStateOnlineScoresRecords : GameStateMenu{
        /// <summary>
        /// Passed to the web service and used to index GameInstance.GAME_MODE_ID. ProcessInput
        /// keeps it within 0 to 2.
        /// </summary>
        private int mode;
        /// <summary>
        /// Holds the rows returned by GetScores, and ProcessVisual reads columns 1 to 6 of each
        /// row. Null means the fetch threw or returned null, and then no rows are drawn.
        /// </summary>
        private object[][] data;

        /// <summary>
        /// Set only when data is null after the first fetch. ProcessInput then pops this state on
        /// its first call, and ProcessVisual draws nothing.
        /// </summary>
        private bool earlyOut;

        /// <summary>
        /// Shared with the worker thread: set before the thread starts and cleared by the worker on
        /// both paths, which ends the wait loop in CreateMenu.
        /// </summary>
        private bool running;

        private List<MenuOption> option = new List<MenuOption>();

        private bool firstWrite = true;

        private CricketHeroesWebService service = new CricketHeroesWebService();

        private Colour black = new Colour(0, 0, 0, 0.25f);

        public GameStateOnlineScoresRecords(){
            ao = true;
            CreateMenu();

            // CreateMenu has already blocked until the fetch finished, so this check sees its
            // final result.
            if (data == null){
                earlyOut = true;
                return;
            }
        }

        /// <summary>
        /// Calls GetScores with the current mode and 10. Any exception leaves data null, and
        /// running is cleared either way so the waiting loop ends.
        /// </summary>
        private void ThreadGetScores(){
            try{
                data = service.GetScores(mode, 10);
                running = false;
            } catch (Exception){
                data = null;
                running = false;
            }
        }

        private void CreateMenu(){
            option = new List<MenuOption>();
            // Prev and next flank the 200 px mode label at the bottom edge. Their boolean is true
            // when mode is at the bound that button moves towards: 0 for prev, 2 for next. Indexes
            // 2 and 3 match the mode cases in ProcessInput, and RETURN is 1.
            option.Add(new MenuOptionImage(OpenGL.Width/2 - 130, OpenGL.Height - 30, OpenGL.Width/2 - 105,
                                           OpenGL.Height - 1, 2, mode == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width/2 + 105, OpenGL.Height - 30, OpenGL.Width/2 + 130,
                                           OpenGL.Height - 1, 3, mode == 2, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width/2 + 135, OpenGL.Height - 30, OpenGL.Width/2 + 235, OpenGL.Height - 1,
                                      "RETURN", 1, false));

            // running is set before Start so that the loop below cannot see false before the
            // worker runs.
            running = true;
            Thread t = new Thread(ThreadGetScores);
            t.Start();

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, bc1, bc2, bc3, bc4);

            Font default8p = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour PADDLE = new Colour(0, 0.69f, 0.73f, 0);

            OpenGL
                .DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                                                                                 OpenGL.Width/2 - 833/2,
                                                                                 OpenGL.Height/2 - 644/2,
                                                                                 (float) (833),
                                                                                 (float) (644));
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            DrawHeader("WAIT...");

            OpenGL.DrawButton(50, OpenGL.Height/2 - 25, OpenGL.Width - 50, OpenGL.Height/2 + 25, c);
            String a = "Contacting server...";
            int[] size = default8p.MeasureString(a);

            // The text is drawn in black one pixel left, right, up and down, then in white at the
            // centre, which gives white text with a black outline.
            Gl.glColor3f(0, 0, 0);
            default8p.DrawString(OpenGL.Width/2 - size[0]/2 - 1, OpenGL.Height/2 + size[1]/2, a, 0);
            default8p.DrawString(OpenGL.Width/2 - size[0]/2 + 1, OpenGL.Height/2 + size[1]/2, a, 0);
            default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2 - 1, a, 0);
            default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2 + 1, a, 0);
            Gl.glColor3f(1, 1, 1);
            default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2, a, 0);

            // The waiting screen is presented before the blocking loop, since nothing else is
            // drawn until the fetch ends.
            OpenGL.Update();

            while (running){
                // Application.DoEvents keeps Windows messages processed while the main thread
                // waits.
                Application.DoEvents();
            }

            if (data == null){
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, bc1, bc2, bc3, bc4);
                OpenGL
                    .DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                                                                                     OpenGL.Width/2 - 833/2,
                                                                                     OpenGL.Height/2 - 644/2,
                                                                                     (float) (833),
                                                                                     (float) (644));
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

                DrawHeader("ERROR!");
                OpenGL.DrawButton(50, OpenGL.Height/2 - 25, OpenGL.Width - 50, OpenGL.Height/2 + 25, c);
                a = "Error contacting server.";
                size = default8p.MeasureString(a);

                Gl.glColor3f(0, 0, 0);
                default8p.DrawString(OpenGL.Width/2 - size[0]/2 - 1, OpenGL.Height/2 + size[1]/2, a, 0);
                default8p.DrawString(OpenGL.Width/2 - size[0]/2 + 1, OpenGL.Height/2 + size[1]/2, a, 0);
                default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2 - 1, a, 0);
                default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2 + 1, a, 0);
                Gl.glColor3f(1, 1, 1);
                default8p.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2, a, 0);

                OpenGL.Update();

                // The error screen stays until any key or mouse click, then control returns to the
                // caller of CreateMenu.
                while (!SDL.KeyPressed && !SDL.MouseClicked){
                    SDL.Update();
                }
            }
        }

        public override void ProcessInput(float ms){
            if (earlyOut){
                parent.RemoveState();
                return;
            }
            if (ao){
                ao = false;
            }

            aq = -1;
            for (int i = 0; i < option.Count; i++){
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY)){
                    aq = option[i].Index;
                }
            }

            if (SDL.Key(Tao.Sdl.Sdl.SDLK_ESCAPE)){
                parent.RemoveState();
                return;
            }

            if (SDL.LeftButton && aq != -1){
                // Waiting for release keeps this press from being read again on the next frame or
                // by the state revealed after RemoveState.
                while (SDL.LeftButton){
                    SDL.Update();
                }
                switch (aq){
                    case 1:
                        parent.RemoveState();
                        return;
                    case 2:
                        // At a bound the mode stays the same, but CreateMenu still runs, so the
                        // same mode is fetched again.
                        if (mode > 0){
                            mode--;
                        }
                        firstWrite = true;
                        CreateMenu();
                        break;
                    case 3:
                        if (mode < 2){
                            mode++;
                        }
                        firstWrite = true;
                        CreateMenu();
                        break;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2){
            if (earlyOut){
                return;
            }
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                                                                                 OpenGL.Width/2 - 833/2,
                                                                                 OpenGL.Height/2 - 644/2, (float) (833),
                                                                                 (float) (644));
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font default8p = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour color = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour PADDLE = new Colour(0, 0.69f, 0.73f, 0);

            int[] size = default8p.MeasureString("RECORDS");

            DrawHeader("SCORE LEADERBOARD");

            int i = 0;

            for (i = 0; i < option.Count; i++){
                option[i].Draw(aq, ms);
            }

            // The scores panel runs from y 40 to 35 px above the bottom edge, inset 60 px on each
            // side.
            OpenGL.DrawButton(60, 40, OpenGL.Width - 60, OpenGL.Height - 35, color);

            int[] sstr = default8p.MeasureString("9999.99");

            Gl.glColor3f(1, 1, 1);
            string str = GameInstance.GAME_MODE_ID[mode];
            size = default8p.MeasureString(str);
            OpenGL.DrawButton(OpenGL.Width/2 - 100, OpenGL.Height - 30, OpenGL.Width/2 + 100, OpenGL.Height - 1, color);
            Gl.glColor3f(1, 1, 1);
            DrawOutline(OpenGL.Width/2 - size[0]/2, OpenGL.Height - 15 + size[1]/2, str, Colour.White, default8p);

            Gl.glColor3f(1, 1, 0);

            // The block is 255 px plus the width of "9999.99" wide and 22 lines of size[1]+2 px
            // tall, where size now measures the mode label. For example, with Height 600 and
            // size[1] 8: height is 220 and sy = 45 + 262 - 110 + 8 = 205.
            int width = 255 + sstr[0];
            int height = (size[1] + 2)*22;

            int sx = OpenGL.Width/2 - width/2;
            int sy = 45 + (OpenGL.Height - 35 - 40)/2 - height/2 + size[1];

            if (data != null){
                // Each row takes two lines: first its 1-based rank and columns 1 to 3 in yellow,
                // then columns 4 to 6 in white.
                for (int ii = 0; ii < data.Length; ii++){
                    Gl.glColor3f(1, 1, 0);

                    DrawOutline(sx, sy, (ii + 1) + " : " + data[ii][1].ToString() + " - " + data[ii][2].ToString() +
                                        " vs " + data[ii][3].ToString(), Colour.Yellow, default8p);
                    sy += size[1] + 2;

                    Gl.glColor3f(1, 1, 1);

                    // int.Parse throws unless columns 5 and 6 hold integer text. Column 6 is shown
                    // as balls/6 "." balls%6, so 47 is shown as 7.5.
                    int runs = int.Parse(data[ii][5].ToString());
                    int balls = int.Parse(data[ii][6].ToString());
                    // Below 10 the line reads column 4 " / " column 5; at 10 or more it reads
                    // column 4 " all out " column 5.
                    if (runs < 10){
                        DrawOutline(sx, sy,
                                    data[ii][4].ToString() + " / " + data[ii][5].ToString() + " in " + balls/6 + "." +
                                    balls%6 + " overs",
                                    Colour.White, default8p);
                    } else{
                        DrawOutline(sx, sy,
                                    data[ii][4].ToString() + " all out " + data[ii][5].ToString() + " in " + balls/6 +
                                    "." + balls%6 + " overs",
                                    Colour.White, default8p);
                    }
                    sy += size[1] + 2;
                }
            }
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
    }
}
