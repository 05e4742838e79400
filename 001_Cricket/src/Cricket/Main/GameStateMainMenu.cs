/*
 * Runs the main menu: it builds a centred column of buttons and tracks which one the mouse is
 * over. A click on a button replaces this state with the screen behind it. The constructor only
 * sets _newstate, so the first ProcessInput call builds the menu. ProcessVisual plays AnimateIn
 * once whenever animate is set. Each MenuOption carries an integer code, and the switch in
 * ProcessInput maps that code to the next state.
 */
using System;
using System.Collections.Generic;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateMainMenu : GameStateMenu
    {
        /// <summary>
        /// Buttons in top-to-bottom order; CreateMenu replaces the list rather than appending to
        /// it.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Set when the next ProcessVisual should play AnimateIn. ProcessVisual clears it, and
        /// ProcessInput sets it again after a rebuild.
        /// </summary>
        private bool animate = true;

        public GameStateMainMenu()
            : base()
        {
            _newstate = true;
        }

        private void CreateMenu()
        {
            option = new List<MenuOption>();

            // parts counts the 35-pixel steps between button tops, not the buttons themselves.
            // Seven buttons give six steps, and the beta entry adds one.
            int parts = 6;
            if (TimeManager.Instance.IsBeta) parts++;

            int x = (OpenGL.Width / 2 - 100);
            // Centres the block in the area below a 20-pixel strip. The block is 35*parts+30 high,
            // the last button being 30 tall. At 800x600 with parts 6: x = 300, and y = (20 + 290)
            // - 240/2 = 190, so the last button ends at 430.
            int y = (20 + (OpenGL.Height - 20) / 2) - ((35 * (parts) + 30) / 2);

            option.Add(new MenuOption(x, y, x + 200, y + 30, "MATCH", 7, false));
            y += 35;

            option.Add(new MenuOption(x, y, x + 200, y + 30, "HIGHLIGHTS", 50, false));
            y += 35;

            option.Add(new MenuOption(x, y, x + 200, y + 30, "PROFILE", 6, false));
            y += 35;

            option.Add(new MenuOption(x, y, x + 200, y + 30, "OPTIONS", 2, false));
            y += 35;

            option.Add(new MenuOption(x, y, x + 200, y + 30, "HELP", 30, false));

            if (TimeManager.Instance.IsBeta)
            {
                y += 35;
                option.Add(new MenuOption(x, y, x + 200, y + 30, "PRE-ORDER", 40, false));
                // Sets Light on the beta-only entry, the one just added.
                option[option.Count - 1].Light = true;
            }

            y += 35;
            option.Add(new MenuOption(x, y, x + 200, y + 30, "LOG OFF", 3, false));

            y += 35;
            option.Add(new MenuOption(x, y, x + 200, y + 30, "QUIT", 4, false));
        }

        public void ProcessNone()
        {
        }

        public void ProcessSynch()
        {
            AnimateOut(option, new Render(this.ProcessVisual));
            parent.RemoveState();
            parent.AddState(new GameStateSynchTeamSelection(), false);
        }

        public override void ProcessInput(float ms)
        {
            if (_newstate == true)
            {
                _newstate = false;
                CreateMenu();
            }

            // If the first button's left edge has gone below zero after the intro animation has
            // run, the list is rebuilt at its home positions. The next frame then animates it in
            // again.
            if (option[0].x1 < 0 && animate == false)
            {
                CreateMenu();
                animate = true;
            }

            // hover ends as the code of the last button under the mouse, or -1 when the mouse is
            // over none.
            hover = -1;

            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
                {
                    hover = option[i].Index;
                }
            }

            if (!global::Utility.Input.SDL.LeftButton || hover == -1)
            {
                return;
            }

            // Spins until the button is released, so one click causes one transition and the next
            // state does not start with the button held.
            while (global::Utility.Input.SDL.LeftButton)
            {
                global::Utility.Input.SDL.Update();
            }

            switch (hover)
            {
                case 10:
                    {
                        // Each transition animates the buttons out with this state's own draw
                        // routine before the state is removed and its successor pushed.
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateNetPractice(), false);
                        return;
                    }
                case 30:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateKeyHelp(), false);
                        return;
                    }
                case 7:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateMatchMenu(), false);
                        return;
                    }
                case 0:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);

                        return;
                    }
                case 1:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateResumeMenu(), false);
                        return;
                    }
                case 2:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateOptionsMenu(), false);
                        return;
                    }
                case 3:
                    {
                        // Clears the remembered profile and saves the options file before every
                        // state is dropped, leaving the profile screen as the only state.
                        OptionsManager.Instance.LastProfile = "";
                        OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");

                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveAllStates();
                        parent.AddState(new GameStateProfile(true), false);
                        return;
                    }
                case 5:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateRecords(), false);
                        return;
                    }
                case 50:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateReplayMenu(), false);
                        return;
                    }
                case 6:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateProfileMenu(), false);
                        return;
                    }
                case 4:
                    {
                        AnimateOut(option, new Render(this.ProcessVisual));
                        // Quit empties the state stack and sets the mode to None instead of
                        // pushing a new state.
                        parent.RemoveAllStates();
                        parent.Mode = GameInstance.GameMode.None;
                        return;
                    }

                case 40:
                    {
                        // Hands the store address to Game.Open and stays on this menu.
                        Game.Open("http://game-store.example/Downloads.html");
                        return;
                    }
            }

        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // Fills the screen with white, then resets the GL colour to white before the logo
            // blit. The 833x644 logo is centred using half its size, 416 and 322.
            global::Utility.Graphics.OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // Covers the whole screen, logo included, with Game.black before the header and
            // buttons are drawn.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour orange = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour yellow = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int[] area = font.MeasureString("MAIN");

            DrawHeader("CRICKET HEROES");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(hover, ms);
            }

            // The cursor is drawn after the buttons so it stays on top of them.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (animate)
            {
                // animate is cleared before AnimateIn is called, because AnimateIn receives this
                // same method as its render callback. Any call back into it finds the flag already
                // off.
                animate = false;
                GameStateMenu.AnimateIn(option, new Render(this.ProcessVisual));
            }
        }
    }
}
