/*
 * Shows a profile-data menu whose buttons open the commentary, screenshot and report folders under
 * the application folder, or return to the profile menu. CreateMenu builds four buttons.
 * ProcessInput finds the one under the mouse and acts once the mouse button is released.
 * ProcessVisual draws the buttons and plays the intro animation the first time after a build.
 * State changes animate the current buttons out before the parent's state stack is altered.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.VisualStyles;
using Resources;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Cricket.Utility;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateRecordings : GameStateMenu
    {
        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// True while the intro animation still has to play; ProcessVisual clears it and calls
        /// AnimateIn.
        /// </summary>
        bool animate = true;
        /// <summary>
        /// Index of the hovered button or -1, passed to Draw for highlighting.
        /// </summary>
        int value = -1;
        public GameStateRecordings()
        {
            // The buttons are built on the first ProcessInput.
            newLoad = true;
        }

        private void CreateMenu()
        {
            option = new List<MenuOption>();
            // Centres the four buttons (three 35-pixel steps plus a 30-pixel button, 135 in all)
            // in the area below the top 20 pixels; with Height 600 that gives 20 + 290 - 67 = 243.
            int y = 20 + (OpenGL.Height - 20) / 2 - (3 * 35 + 30) / 2;

            // The indexes 3, 5, 7 and 6 choose the cases in ProcessInput's switch; they do not
            // follow the order on screen.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "RETURN", 3, false));
            y += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "COMMENTARY", 5, false));
            y += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "SCREENSHOTS", 7, false));
            y += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, y, OpenGL.Width / 2 + 100, y + 30, "REPORTS", 6, false));
        }

        /// <summary>
        /// Opens a folder under the application folder in the desktop's file manager.
        /// </summary>
        static void OpenFolder(string folder)
        {
            // Backslashes are turned into the platform's separator so the same folder string works
            // on any platform.
            string path = (Game.APPFOLDER + "\\" + folder).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            Game.Open(path);
        }

        public void ProcessNone()
        {
        }

        public void ProcessSynch()
        {
            // The buttons animate out while this state is still on the stack, then it is replaced
            // by the team-selection state.
            AnimateOut(this.option, ProcessVisual);
            parent.RemoveState();

            parent.AddState(new GameStateSynchTeamSelection(), false);
            return;
        }

        public override void ProcessInput(float ms)
        {

            if (newLoad)
            {
                newLoad = false;
                CreateMenu();
            }

            //create the menu with appropriate options
            if (option[0].x1 < 0 && !animate)
            {
                // Reached when the first button's left edge is off the screen and no intro is
                // pending; the buttons are rebuilt and animate is set so ProcessVisual plays
                // AnimateIn again.
                CreateMenu();
                animate = true;
            }

            value = -1;
            // With no break, the last option under the mouse wins.
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    value = option[i].Index;
                }
            }

            if (SDL.LeftButton && value != -1)
            {
                while (SDL.LeftButton) SDL.Update();
                // The loop above polls SDL until the button is released, so each press runs one
                // action, after release.
                switch (value)
                {
                    case 9: break;
                    case 7: OpenFolder("snaps"); break;
                    // Each state change animates the buttons out first, while ProcessVisual can
                    // still draw them, and only then alters the parent's stack.
                    case 30: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateKeyHelp(), false); break;
                    case 8: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateRecordings(), false); break;
                    case 0: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false); break;
                    case 1: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateResumeMenu(), false); break;
                    case 2: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateOptionsMenu(), false); break;
                    // RETURN clears the whole stack rather than just this state before the profile
                    // menu is pushed.
                    case 3: AnimateOut(this.option, ProcessVisual); parent.RemoveAllStates();
                        parent.AddState(new GameStateProfileMenu(), false); break;
                    case 10: AnimateOut(this.option, ProcessVisual); parent.RemoveState();
                        parent.AddState(new GameStateNetPractice(), false); break;
                    case 40: Game.Open(@"http://game-site.example/Downloads.html"); break;
                    case 5: OpenFolder("commentary"); break;
                    case 6: OpenFolder("reports"); break;
                    // Clears every state and sets the parent's mode to None without pushing a new
                    // state.
                    case 4: AnimateOut(this.option, ProcessVisual); parent.RemoveAllStates();
                        parent.Mode = GameInstance.GameMode.None; break;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour c2 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour c3 = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            int width = font.MeasureString("MAIN")[0];

            DrawHeader("PROFILE DATA");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(value, ms);
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // animate is cleared before AnimateIn runs, because ProcessVisual itself is passed to
            // it as the draw routine.
            if (animate)
            {
                animate = false;
                AnimateIn(this.option, ProcessVisual);
            }
        }
    }
}
