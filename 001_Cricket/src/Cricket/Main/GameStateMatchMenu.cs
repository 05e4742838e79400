/*
 * Match menu screen: it lays out five clickable options, highlights the one under the mouse, and
 * on a click replaces itself on the parent's state stack with the chosen screen, mostly after
 * animating the options out. The options are built on the first ProcessInput call, signalled by
 * the ao flag that the constructor sets. ProcessVisual starts the in-animation on the first frame
 * it draws. The animate flag ties the two: ProcessInput rebuilds the options and sets it again
 * when they have moved off screen, and ProcessVisual clears it when it starts the animation.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Cricket.Utility.Maths;
using Utility.Graphics;
using Utility.Input;
using Resources;
using Resources.Sprites;
using Resources.Models;
using Resources.Fonts;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// Match menu for Cricket Pro
    /// </summary>
    public class GameStateMatchMenu : GameStateMenu
    {
        /// <summary>
        /// Menu option!
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// Animate?
        /// </summary>
        private bool animate = true;
        /// <summary>
        /// Index of the option under the mouse, or -1 for none; it is recomputed on every input
        /// pass and passed to each option's Draw.
        /// </summary>
        private int highlighted = -1;

        /// <summary>
        /// Initializes a new instance of the GameStateMatchMenu.
        /// </summary>
        public GameStateMatchMenu() : base()
        {
            // Defers building the menu to the first ProcessInput call.
            ao = true;
        }

        /// <summary>
        /// Create the menu.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();
            // Vertical start of the first option: for a height of 600 it is 20 + 290 - 85 = 225.
            // Each option is 200 wide, centred on the screen and 30 tall, with 35 between tops, so
            // the fifth option's top is at 365.
            int start = 20 + (OpenGL.Height - 20) / 2 - 85;

            // The last number on each option is the index that the click switch below acts on;
            // list order only sets the screen position.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "RETURN", 2, false)); start += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "QUICK MATCH", 7, false)); start += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "NEW GAME", 0, false)); start += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "RESUME", 1, false)); start += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, start, OpenGL.Width / 2 + 100, start + 30, "NET PRACTICE", 10, false));
        }

        /// <summary>
        /// Nothing!
        /// </summary>
        public void ProcessNone()
        {
            return;
        }

        /// <summary>
        /// process the synch!
        /// </summary>
        public void ProcessSynch()
        {
            // Animates the options out, then replaces this screen with team selection;
            // ProcessVisual serves as the render callback during the animation.
            GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
            parent.RemoveState();
            parent.AddState(new GameStateSynchTeamSelection(), false);
        }

        /// <summary>
        /// Process Input, and update all states.
        /// </summary>
        /// <param name="ms">Time in Milliseconds since last update.</param>
        public override void ProcessInput(float ms)
        {
            if (ao)
            {
                ao = false;
                CreateMenu();
            }
            // If the first option's left edge is off screen while no animation is pending, the
            // options are rebuilt at their resting positions and the in-animation is set to run
            // again.
            if (option[0].x1 < 0 && !animate)
            {
                CreateMenu();
                animate = true;
            }

            // Check Key Strokes.
            highlighted = -1;
            // When several options lie under the mouse, the last one in the list wins.
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    highlighted = option[i].Index;
                }
            }

            if (SDL.LeftButton && highlighted != -1)
            {
                // Polls input until the button is released, so one click triggers only one action.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                // Most cases animate the options out first, then either remove just this state or
                // clear the whole stack before adding the next screen.
                switch (highlighted)
                {
                    case 2: // Return
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateMainMenu(), false);
                        break;
                    case 3: // Profile
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveAllStates();
                        parent.AddState(new GameStateProfile(true), false);
                        break;
                    case 4: // Logout
                        // Clears every state and sets the game mode to None without adding a new
                        // screen.
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveAllStates();
                        parent.Mode = GameInstance.GameMode.None;
                        break;
                    case 5: // Records
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateRecords(), false);
                        break;
                    case 6: // Achievements
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState(); ;
                        parent.AddState(new GameStateAchievements(), false);
                        break;
                    case 7: // Quick Sim
                        // Clears the parent's quick-sim and simulate-from-start flags before
                        // opening the quick match screen.
                        parent.QuickSim = false;
                        parent.SimulateFromStart = false;
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState(); ;
                        parent.AddState(new GameStateQuickMatch(), false);
                        break;
                    case 0: // New Game
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);
                        break;
                    case 1: // Restore Game
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState(); ;
                        parent.AddState(new GameStateResumeMenu(), false);
                        break;
                    case 10: // Net Practice
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState(); ;
                        parent.AddState(new GameStateNetPractice(), false);
                        break;
                    case 30: // Key Help
                        GameStateMenu.AnimateOut(option, new GameStateMenu.Render(this.ProcessVisual));
                        parent.RemoveState(); ;
                        parent.AddState(new GameStateKeyHelp(), false);
                        break;
                    case 40: // Downloads
                        // Opens an external page and leaves the menu in place.
                        Game.Open("http://game-downloads.example/Downloads.html");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Process Visual, and Render all models, menus and other graphics to the frame buffer.
        /// </summary>
        /// <param name="ms">Time in Milliseconds since last update.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Draws a white backdrop and the logo, then covers the whole screen with Game.black
            // before the header, options and cursor.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            // Get Title Font
            Font fontTitle = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour red = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour green = new Colour(0.00f, 0.69f, 0.73f, 0.00f);
            fontTitle.MeasureString("MAIN");

            DrawHeader("MATCHES");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(highlighted, ms);
            }
            // The cursor is drawn last, so it sits above the options.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (animate)
            {
                // Cleared before AnimateIn, which receives this method as its render callback, so
                // calls back into this method do not start the animation again.
                animate = false;
                GameStateMenu.AnimateIn(option, new GameStateMenu.Render(this.ProcessVisual));
            }
        }
    }
}
