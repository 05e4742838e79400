/*
 * Shows a captaincy screen for the current innings that flips auto/manual switches stored on the
 * parent's InningStatistics entry for InningNumber. ProcessInput builds the option list on its
 * first call and hit-tests the mouse each frame into selected. On a click it changes the matching
 * setting and rebuilds the options so their labels show the new value. ProcessVisual draws the
 * background, title, options, sliders and cursor, and plays the entry animation whenever the
 * animate flag is set. Leaving, by key code 8 or the RETURN option, animates out, pops this state
 * and rebuilds the menu beneath it when that menu is a GameStateInGameMenu.
 */
using System;
using System.Collections.Generic;

using Cricket.Main.GameObject;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
    /// <summary>
    /// Every setting handled here lives in parent.InningStatistics[parent.InningNumber], so changes
    /// apply to the innings in progress rather than to this object.
    /// </summary>
    public class GameStateCaptaincyManager : GameStateMenu
    {
        /// <summary>
        /// Sliders drawn under the options with no highlight; CreateMenu recreates this list
        /// together with option.
        /// </summary>
        private List<MenuSlider> list = new List<MenuSlider>();

        /// <summary>
        /// Clickable rows. Each carries an Index that ProcessInput's switch dispatches on, and that
        /// Index is not its position in the list: field placing is at position 3 but has Index 10.
        /// </summary>
        protected List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Starts true so the first ProcessVisual plays AnimateIn. ProcessVisual clears it, and
        /// ProcessInput sets it again after rebuilding a menu that has left the screen.
        /// </summary>
        bool animate = true;

        public GameStateCaptaincyManager()
            : base()
        {
            // Building the menu is deferred to the first ProcessInput call rather than done here;
            // CreateMenu reads the parent's innings data.
            _fade = true;
        }

        /// <summary>
        /// Rebuilds the list from scratch at fresh positions, which also undoes any movement of the
        /// options. It must be called again after every setting change for the labels to update.
        /// </summary>
        public void CreateMenu()
        {
            option = new List<MenuOption>();

            list = new List<MenuSlider>();

            int height = 5;

            // Centres a stack of height rows, each 30 tall on a 35 pitch, in the area below a
            // 20-pixel top band. The stack is (5-1)*35+30 = 170 tall, so on a 600-pixel screen the
            // first row starts at 20 + 290 - 85 = 225.
            int yoffset = 20 + ((OpenGL.Height - 20) / 2) - ((((height - 1) * 35) + 30) / 2);

            // Each row is 200 pixels wide and centred horizontally; the last constructor argument
            // is the Index that ProcessInput switches on.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "RETURN", 0));
            yoffset += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "BATTING LINEUP: " + (parent.InningStatistics[parent.InningNumber].AutoBattingLineup ? "AUTO" : "MANUAL"), 1));
            yoffset += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "BOWLING LINEUP: " + (parent.InningStatistics[parent.InningNumber].AutoBowlingLineup ? "AUTO" : "MANUAL"), 2));
            yoffset += 35;
            // Listed fourth but given Index 10, matching case 10 in ProcessInput.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "FIELD PLACING: " + (parent.InningStatistics[parent.InningNumber].AutoFielding ? "AUTO" : "MANUAL"), 10));
            yoffset += 35;
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "DECISION MAKING: " + (parent.InningStatistics[parent.InningNumber].AutoDecisions ? "AUTO" : "MANUAL"), 3));
        }

        public override void ProcessInput(float ms)
        {
            // On the first call after construction, the options are built before hit-testing so
            // that option[0] below exists.
            if (_fade)
            {
                CreateMenu();

                _fade = false;
            }

            // Once the first option has been moved left of the screen and no entry animation is
            // pending, the menu is rebuilt at its home positions. animate is then set so the next
            // ProcessVisual animates the menu back in.
            if (option[0].x1 < 0 && !animate)
            {
                CreateMenu();

                animate = true;
            }

            // selected holds the Index of the first option under the mouse, or -1 when none is;
            // ProcessVisual also passes it to each option for highlighting.
            selected = -1;

            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    selected = option[i].Index;
                    break;
                }
            }

            // Key code 8 leaves the screen the same way as the RETURN option.
            if (SDL.Key(8))
            {
                AnimateOut(option, new Render(ProcessVisual));
                // After popping, Peek returns the state beneath. If that state is a
                // GameStateInGameMenu it is rebuilt so its own labels reflect the changes made
                // here.
                parent.RemoveState();

                if (parent.State.Peek().GetType() == typeof(GameStateInGameMenu))
                {
                    (parent.State.Peek() as GameStateInGameMenu).CreateMenu();
                }
            }
            else if (SDL.LeftButton && selected != -1)
            {
                // Spins on SDL.Update until the button is released, so one press triggers one
                // action instead of repeating on every frame the button stays down.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (selected)
                {
                    case 0:
                        AnimateOut(option, new Render(ProcessVisual));

                        parent.RemoveState();

                        if (parent.State.Peek().GetType() == typeof(GameStateInGameMenu))
                        {
                            (parent.State.Peek() as GameStateInGameMenu).CreateMenu();
                        }
                        break;
                    case 1:
                        parent.InningStatistics[parent.InningNumber].AutoBattingLineup = 
                            !parent.InningStatistics[parent.InningNumber].AutoBattingLineup;
                        // Rebuild so the row's AUTO/MANUAL text shows the toggled value.
                        CreateMenu();
                        break;
                    case 2:
                        parent.InningStatistics[parent.InningNumber].AutoBowlingLineup =
                            !parent.InningStatistics[parent.InningNumber].AutoBowlingLineup;
                        CreateMenu();
                        break;
                    case 3:
                        parent.InningStatistics[parent.InningNumber].AutoDecisions =
                            !parent.InningStatistics[parent.InningNumber].AutoDecisions;
                        CreateMenu();
                        break;
                    case 4:
                        // Aggression values move in steps of 10 and are clamped to 0..200; for
                        // example, 5 minus 10 gives -5, which is reset to 0.
                        parent.InningStatistics[parent.InningNumber].BattingAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].BattingAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].BattingAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 5:
                        parent.InningStatistics[parent.InningNumber].BattingAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].BattingAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].BattingAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 6:
                        parent.InningStatistics[parent.InningNumber].BowlingAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].BowlingAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 7:
                        parent.InningStatistics[parent.InningNumber].BowlingAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].BowlingAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 8:
                        parent.InningStatistics[parent.InningNumber].FieldAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].FieldAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].FieldAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 9:
                        parent.InningStatistics[parent.InningNumber].FieldAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].FieldAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].FieldAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 10:
                        parent.InningStatistics[parent.InningNumber].AutoFielding = 
                            !parent.InningStatistics[parent.InningNumber].AutoFielding;
                        CreateMenu();
                        break;
                    case 11:
                        parent.InningStatistics[parent.InningNumber].RunningAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].RunningAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].RunningAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 12:
                        // Running aggression uses a ceiling of 100 instead of 200.
                        parent.InningStatistics[parent.InningNumber].RunningAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].RunningAggression > 100)
                        {
                            parent.InningStatistics[parent.InningNumber].RunningAggression = 100;
                        }

                        CreateMenu();
                        break;
                    case 13:
                        parent.InningStatistics[parent.InningNumber].KeepStrike = 
                            !parent.InningStatistics[parent.InningNumber].KeepStrike;
                        CreateMenu();
                        break;
                    case 14:
                        // Line and length move in steps of 1 and are clamped to -1..2.
                        parent.InningStatistics[parent.InningNumber].BowlingLine -= 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLine < -1)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLine = -1;
                        }

                        CreateMenu();
                        break;
                    case 15:
                        parent.InningStatistics[parent.InningNumber].BowlingLine += 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLine > 2)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLine = 2;
                        }

                        CreateMenu();
                        break;
                    case 16:
                        parent.InningStatistics[parent.InningNumber].BowlingLength -= 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLength < -1)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLength = -1;
                        }

                        CreateMenu();
                        break;
                    case 17:
                        parent.InningStatistics[parent.InningNumber].BowlingLength += 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLength > 2)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLength = 2;
                        }

                        CreateMenu();
                        break;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            // The 833x644 logo is centred by offsetting half its size from the screen centre, then
            // covered by a full-screen box in Game.black.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font0 = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // Byte components 13, 80 and 97 are scaled into the 0..1 range, with 0.6 alpha.
            Colour c1 = new Colour((1.0f / 255.0f) * 13, (1.0f / 255.0f) * 80, (1.0f / 255.0f) * 97, 0.6f);

            int[] space = font0.MeasureString("MANAGE");

            // The first element of MeasureString's result is used as the text width. The button
            // spans that width plus 10 pixels on each side, between y 1 and 20.
            OpenGL.DrawButton(OpenGL.Width / 2 - (space[0] / 2) - 10, 1, (OpenGL.Width / 2) - (space[0] / 2) + space[0] + 10, 20, c1);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            font0.DrawString((OpenGL.Width / 2) - (space[0] / 2), 18, "MANAGE");

            DrawHeader("CAPTAINCY MANAGEMENT");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(selected, ms);
            }

            for (int i = 0; i < list.Count; i++)
            {
                // Sliders are passed -1 so none is drawn highlighted.
                list[i].Draw(-1, ms);
            }

            // Draw the game cursor - this is needed for in-game menus
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The flag is cleared before AnimateIn, which receives ProcessVisual as its Render
            // callback. Any call back into this method during the animation therefore sees the
            // flag false and does not start another animation.
            if (animate)
            {
                animate = false;
                AnimateIn(option, new Render(ProcessVisual));
            }
        }
    }
}
