/*
 * Runs the control options screen, where the player rebinds keyboard keys and gamepad buttons and
 * adjusts two sensitivity values, all held on OptionsManager.Instance. CreateMenu builds the
 * clickable options from the current bindings and saves the options file. It runs from the
 * constructor and again after every change, so the labels always show the stored values.
 * ProcessInput moves between three modes kept in fields. In hover mode the option under the mouse
 * becomes selected. In editing mode, started by clicking a binding slot, the next key or gamepad
 * press is checked by a CheckExists overload and then stored. In error mode, input is blocked
 * until a left click. ProcessVisual draws the menu, the key prompt, the error message and the
 * cursor from those same fields.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;

namespace Cricket.Main
{
    /// <summary>
    /// <b>GameState</b> is a mode of operation for the game, like the main menu, champion selection or
    /// gameplay mode. Each state has a set of code-instructions to handle user input, updating state variables
    /// and drawing the frame. GameStateKeyEditor describes a gamestate for the control options screen.
    /// </summary>
    public class GameStateKeyEditor:GameStateMenu
    {
        /// <summary>
        /// The menu options.
        /// </summary>
        private List<MenuOption> option;
        /// <summary>
        /// The menu sliders.
        /// </summary>
        private List<MenuSlider> list = new List<MenuSlider>();
        /// <summary>
        /// The selected key.
        /// </summary>
        private int key = -1;
        /// <summary>
        /// Editing a key boolean flag.
        /// </summary>
        private bool editing;
        /// <summary>
        /// Error flag
        /// </summary>
        private int error = -1;
        /// <summary>
        /// Overlay colour for the error message.
        /// </summary>
        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.25f);
        /// <summary>
        /// The fade flag
        /// </summary>
        private bool faded = true;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public GameStateKeyEditor()
        {
            // Builds the options before the first frame; because CreateMenu also saves, the
            // options file is written once each time this state is constructed.
            CreateMenu();
        }
        /// <summary>
        /// Processes input forthis frame.
        /// Dependent on user controls and mouse position, perform appropriate changes
        /// to gamestate variables.
        /// </summary>
        /// <param name="ms">Milliseconds from last frame.</param>
        public override void ProcessInput(float ms)
        {
            // Error mode: error is set to 0 when a duplicate binding is rejected. Until a left
            // click resets it to -1, every other input is ignored and the rest of this frame's
            // input is skipped.
            if (error != -1)
            {
                if (SDL.LeftButton)
                    error = -1;
                return;
            }

            // Hover mode recomputes the selection from the mouse every frame. While editing,
            // selected is left untouched, so it still names the slot being rebound when the key or
            // button arrives.
            if (!editing)
            {
                selected = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        // selected stores the option's Index, not its list position. The switch
                        // statements below test the Index values that CreateMenu gives each
                        // option.
                        selected = option[i].Index;
                        break;
                    }
                }
            }
            else
            {
                // A gamepad press is handled before the keyboard. GetGamepadButton returns -1 when
                // no button is down.
                if (SDL.GetGamepadButton() != -1)
                {
                    // Captures the button, then the next line spins on SDL.Update until both the
                    // button and the left mouse button are released, so neither is still held when
                    // this state next reads input.
                    int button = SDL.GetGamepadButton();
                    while (SDL.GetGamepadButton() != -1 || SDL.LeftButton) SDL.Update();
                    // Editing ends before the duplicate test, so a rejected button leaves the old
                    // binding in place and the player must click the slot again.
                    editing = false;
                    // The second CheckExists argument is this slot's position in CheckExists'
                    // gamepad array (JB1 0, JB2 1, JB3 2, JB4 3, Left 4, Right 5, Up 6, Down 7),
                    // so the slot is not compared with itself. A slot with no case here only ends
                    // editing, unless a key is also pressed this frame.
                    switch (selected)
                    {
                        // Index 8 is the A option, whose label also shows KeyLeft. Example: if
                        // KeyRight already holds 2 and 2 is pressed, CheckExists(2, 4) finds j[5]
                        // == 2 and returns true, so error is set and KeyLeft keeps its value.
                        case 8:
                            if (CheckExists(button, 4)) {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyLeft = button;
                            // Rebuilding refreshes the "/button" suffix on the label and saves the
                            // new binding at once.
                            CreateMenu();
                            return;
                        case 10:
                            if (CheckExists(button,5))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyRight = button;
                            CreateMenu();
                            return;
                        case 12:
                            if (CheckExists(button,7))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyDown = button;
                            CreateMenu();
                            return;
                        case 16:
                            if (CheckExists(button,6))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyUp = button;
                            CreateMenu();
                            return;
                        // Index 4 is the B4 option and Index 5 is B3, matching the Index values
                        // used in CreateMenu.
                        case 4:
                            if (CheckExists(button,3))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyJB4 = button;
                            CreateMenu();
                            return;
                        case 5:
                            if (CheckExists(button,2))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyJB3 = button;
                            CreateMenu();
                            return;
                        case 14:
                            if (CheckExists(button,0))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyJB1 = button;
                            CreateMenu();
                            return;
                        case 15:
                            if (CheckExists(button,1))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyJB2 = button;
                            CreateMenu();
                            return;
                    }
                }

                // Keyboard binding: SDL.KeyPress gives the key code. Each case pairs a slot Index
                // with the char tag that CheckExists(char, int) uses to skip that slot's own
                // field.
                if (SDL.KeyPressed)
                {
                    key = SDL.KeyPress;
                    // As with the gamepad path, editing is cleared first, so a rejected key ends
                    // editing with the old value still stored.
                    editing = false;

                    switch (selected)
                    {
                        case 4:
                            // Example: if the pressed code already sits in KeyQ, CheckExists('4',
                            // code) returns true at its KeyQ test, so error is set and KeyB4 is
                            // unchanged. Pressing KeyB4's own current key passes, because the '4'
                            // tag skips KeyB4.
                            if (CheckExists('4',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB4 = key;
                            CreateMenu();
                            break;
                        case 5:
                            if (CheckExists('3',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB3 = key;
                            CreateMenu();
                            break;
                        case 6:
                            if (CheckExists('q',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyQ = key;
                            CreateMenu();
                            break;
                        case 7:
                            if (CheckExists('e',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyE = key;
                            CreateMenu();
                            break;
                        case 8:
                            if (CheckExists('a',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyA = key;
                            CreateMenu();
                            break;
                        case 9:
                            if (CheckExists('s',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyS = key;
                            CreateMenu();
                            break;
                        case 10:
                            if (CheckExists('d',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyD = key;
                            CreateMenu();
                            break;
                        case 11:
                            if (CheckExists('z',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyZ = key;
                            CreateMenu();
                            break;
                        case 12:
                            if (CheckExists('x',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyX = key;
                            CreateMenu();
                            break;
                        case 13:
                            if (CheckExists('c',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyC = key;
                            CreateMenu();
                            break;
                        case 14:
                            if (CheckExists('1',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB1 = key;
                            CreateMenu();
                            break;
                        case 15:
                            if (CheckExists('2',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB2 = key;
                            CreateMenu();
                            break;
                        case 16:
                            if (CheckExists('w',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyW = key;
                            CreateMenu();
                            break;
                        // Indices 100, 101, 201 and 202 are the B5 to B8 slots. CreateMenu only
                        // creates them when BattingMethod is not 2, so otherwise they cannot be
                        // selected.
                        case 100:
                            if (CheckExists('5',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB5 = key;
                            CreateMenu();
                            break;
                        case 101:
                            if (CheckExists('6',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.KeyB6 = key;
                            CreateMenu();
                            break;
                        case 201:
                                if (CheckExists('7',key))
                                {
                                    error = 0;
                                    return;
                                }
                                OptionsManager.Instance.KeyB7 = key;
                                CreateMenu();
                                break;
                        case 202:
                                if (CheckExists('8',key))
                                {
                                    error = 0;
                                    return;
                                }
                                OptionsManager.Instance.KeyB8 = key;
                                CreateMenu();
                                break;
                        case 102:
                            if (CheckExists('!',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.Key1 = key;
                            CreateMenu();
                            break;
                        case 103:
                            if (CheckExists('@',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.Key2 = key;
                            CreateMenu();
                            break;
                        case 104:
                            if (CheckExists('#',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.Key3 = key;
                            CreateMenu();
                            break;
                        case 105:
                            if (CheckExists('$',key))
                            {
                                error = 0;
                                return;
                            }
                            OptionsManager.Instance.Key4 = key;
                            CreateMenu();
                            break;
                    }
                }
                // While editing, the method always returns here, so the click and Backspace
                // handling below never run. Backspace pressed during editing is taken as a binding
                // instead of leaving the screen.
                return;
            }
            // Only hover mode reaches this point. The next line spins until the mouse button is
            // released, so one click acts once instead of on every frame it is held.
            if (SDL.LeftButton && selected != -1)
            {
                while (SDL.LeftButton) SDL.Update();
                // Indices 17 to 99 are actions rather than bindings, and everything else starts
                // editing. A binding slot must keep an Index below 17 or of at least 100. Indices
                // 18, 19 and 24 to 99 match no case and fall through to the Backspace check.
                if (selected >= 17 && selected < 100)
                {
                    switch (selected)
                    {
                        // 20 to 21 sensitivity
                        case 20:
                                // Steps by 0.1 and clamps to [0, 1]. Example: 0.05 becomes -0.05
                                // and is clamped to 0.
                                OptionsManager.Instance.Sensitivity -= 0.1f;
                                if (OptionsManager.Instance.Sensitivity < 0.0f)
                                    OptionsManager.Instance.Sensitivity = 0.0f;
                                // Rebuilds the menu and saves the new sensitivity to the options
                                // file.
                                CreateMenu();
                                return;
                        case 21:
                                OptionsManager.Instance.Sensitivity += 0.1f;
                                if (OptionsManager.Instance.Sensitivity > 1.0f)
                                    OptionsManager.Instance.Sensitivity = 1.0f;
                                CreateMenu();
                                return;
                        // 22 to 23 sensitivity 2
                        case 22:
                                // Sensitivity2 moves in finer 0.05 steps with the same [0, 1]
                                // clamp.
                                OptionsManager.Instance.Sensitivity2 -= 0.05f;
                                if (OptionsManager.Instance.Sensitivity2 < 0.0f)
                                    OptionsManager.Instance.Sensitivity2 = 0.0f;
                                CreateMenu();
                                return;
                        case 23:
                                OptionsManager.Instance.Sensitivity2 += 0.05f;
                                if (OptionsManager.Instance.Sensitivity2 > 1.0f)
                                    OptionsManager.Instance.Sensitivity2 = 1.0f;
                                CreateMenu();
                                return;
                        case 17:
                                // Index 17 is the RETURN option; removing the state leaves this
                                // screen.
                                parent.RemoveState();
                                return;

                    }
                }
                else
                {
                    // set selected key
                    key = -1;
                    // key is reset and editing begins. The next line waits until no key is down,
                    // so a key still held when the slot was clicked is not bound immediately.
                    editing = true;
                    while (SDL.KeyPressed) SDL.Update();
                    return;
                }
            }

            // Backspace leaves the screen, but only in hover mode and only on frames where no
            // handled click returned earlier.
            if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                parent.RemoveState();
        }
        /// <summary>
        /// Draws text centred across the screen, broken at spaces into lines that fit between
        /// 50 px margins; the last line sits on y and earlier lines above it. With outline set the
        /// lines are drawn outlined, otherwise plain white.
        /// </summary>
        private void DrawJustifiedText(int y, string text, Font f, bool outline)
        {
            List<string> lines = new List<string>();
            string line = "";
            // Greedy word wrap: each word joins the current line unless the joined line would be
            // wider than the screen minus 100 px, in which case the line is stored and the word
            // starts a new one.
            foreach (string word in text.Split(' '))
            {
                string next = line.Length == 0 ? word : line + " " + word;
                // The line.Length > 0 test means a single word wider than the limit is still
                // placed on its own line rather than producing an empty line.
                if (line.Length > 0 && f.MeasureString(next)[0] > OpenGL.Width - 100)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                    line = next;
            }
            // The last line is always added, so empty text still yields one empty line.
            lines.Add(line);

            // Line pitch is the height of "P" plus 5 px.
            int h = f.MeasureString("P")[1] + 5;
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            for (int i = 0; i < lines.Count; i++)
            {
                int[] size = f.MeasureString(lines[i]);
                // Lines stack upward from y. Example: with 3 lines, h = 20 and y = 500, they are
                // drawn at 460, 480 and 500.
                int ly = y - (lines.Count - 1 - i) * h;
                if (outline)
                    DrawOutline(OpenGL.Width / 2 - size[0] / 2, ly, lines[i], Colour.White, f);
                else
                    f.DrawString(OpenGL.Width / 2 - size[0] / 2, ly, lines[i]);
            }
        }

        /// <summary>
        /// Processes visual for this frame.
        /// Draw the elements of this gamestate to screen.
        /// </summary>
        /// <param name="ms">Milliseconds from last frame.</param>
        /// <param name="ms2">Seconds from last frame.</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state is on top of the parent's stack, this frame only calls
            // Game.UpdateLoader and skips all drawing. The test compares exact types, so a
            // subclass on top also counts as another state.
            if (parent.State.Count>0 && parent.State.Peek().GetType()!=typeof(GameStateKeyEditor))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The 833 x 644 logo is offset by about half its size, so its middle sits at the
            // screen centre, over the white backdrop.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // The Game.black box is drawn over the logo, before the header, options and text.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // This colour fills both the key prompt box and the error box.
            Colour col = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            int[] width = f.MeasureString("CONTROLS");

            DrawHeader("CONTROL OPTIONS");

            // Options receive the selected Index, which lets them mark the hovered one. Sliders
            // receive -1, so none is marked.
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(selected, ms);

            for (int i = 0; i < list.Count; i++)
                list[i].Draw(-1, ms);

            Gl.glDisable(Gl.GL_BLEND);

            // The hint's last line sits at Height - 90. Longer wrapped text grows upward, away
            // from the prompt box that starts at Height - 65.
            DrawJustifiedText(OpenGL.Height - 90, "You can use key combinations for diagonals - in this case it is not necessary to set the keys for the diagonals explicitly.",
                              f, false);

            // Example prompt: with text 120 px wide and a width of 800, the box spans x 325 to 475
            // and y Height-65 to Height-35. The text y is Height-50 plus half its height, around
            // the box's middle.
            if (editing)
            {
                string str = "Press a key...";
                width = f.MeasureString(str);
                OpenGL.DrawButton(OpenGL.Width / 2 - width[0] / 2 - 15, OpenGL.Height - 65, OpenGL.Width / 2 + width[0] / 2 + 15, OpenGL.Height - 35, col);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                f.DrawString(OpenGL.Width / 2 - width[0] / 2, OpenGL.Height - 50 + width[1] / 2, str);
            }

            // Drawn after the menu and prompt, so the translucent black overlay covers them. The
            // box keeps 50 px side margins and is 50 px tall around the vertical centre. The
            // cursor is drawn after it, so it stays on top.
            if (error != -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                string str = "The key has already been assigned to another button.";
                width = f.MeasureString(str);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, col);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                f.DrawString(OpenGL.Width / 2 - width[0] / 2, OpenGL.Height / 2 + width[1] / 2, str);
            }

            // Cursor
           SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // faded starts true and is cleared here, so this instance runs
            // ModalRenderFadeIn(120.0f) on its first drawn frame only.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120.0f);
            }
        }

        /// <summary>
        /// Rebuilds every option from the current OptionsManager values and saves them. It must run
        /// after any binding or sensitivity change so the labels match the stored values.
        /// </summary>
        public void CreateMenu()
        {
            // Both lists are replaced on each call, discarding the old options. No slider is added
            // to list here.
            option = new List<MenuOption>();
            list = new List<MenuSlider>();
            // Base y for the grids. Example: with Height 600 it is 20 + 290 - 65 = 245.
            int offset_y = 20 + (OpenGL.Height - 20)/2 - 65;
            int left = 202;    // Keyboard controls
            int col1w = (275), col2w = (175);
            // The key grid and button columns together span 550 px and are centred. Example: with
            // Width 800, left is 125, key columns start at 125, 225 and 325, and button columns at
            // 500 and 600.
            int width = col1w + col2w + 100;
            left = OpenGL.Width/2 - width/2;

            int midpt_return = OpenGL.Width/2-50;
            // RETURN is 100 px wide, centred, fills the bottom 30 px, and carries Index 17, which
            // ProcessInput treats as leave.
            option.Add(new MenuOption(midpt_return, OpenGL.Height - 30, midpt_return + 100, OpenGL.Height - 1, "RETURN", 17, false));

            // Rows are 35 px apart with 30 px cells, leaving a 5 px gap. With Height 600 the first
            // key row is at y 280.
            offset_y += 35;
            // Each option takes a rectangle, a glyph string, the bound key cast to a char, and the
            // Index that ProcessInput switches on. Changing an Index means changing the matching
            // switch case too.
            option.Add(new MenuOption(left, offset_y, left + 75, offset_y+30, "\u0004", ((char)OptionsManager.Instance.KeyQ).ToString(), 6));
            // A KeyW of 273 is shown as char 19 instead of (char)273; other values go through
            // ushort to char. When KeyUp is set and the gamepad is enabled, "/" and the button
            // number are appended, for example "w/3".
            option.Add(new MenuOption(left + 100, offset_y, left + 175, offset_y+30, "\u0003", ((char)(OptionsManager.Instance.KeyW==273 ? 19 : (ushort)OptionsManager.Instance.KeyW)).ToString()+(OptionsManager.Instance.KeyUp!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyUp:""), 16));
            option.Add(new MenuOption(left + 200, offset_y, left + 275, offset_y+30, "\u0005", ((char)OptionsManager.Instance.KeyE).ToString(), 7));

            offset_y += 35;
            // Same substitution as W: KeyA 276 is shown as char 16. KeyD 275 becomes 17 and KeyX
            // 274 becomes 18 in the lines below.
            option.Add(new MenuOption(left, offset_y, left + 75, offset_y + 30, "\u0000", ((char)(OptionsManager.Instance.KeyA==276 ? 16 : (ushort)OptionsManager.Instance.KeyA)).ToString()+(OptionsManager.Instance.KeyLeft!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyLeft:""), 8));
            option.Add(new MenuOption(left + 100, offset_y, left + 175, offset_y + 30, "\u0008", ((char)OptionsManager.Instance.KeyS).ToString(), 9));
            option.Add(new MenuOption(left + 200, offset_y, left + 275, offset_y + 30, "\u0001", ((char)(OptionsManager.Instance.KeyD==275 ? 17 : (ushort)OptionsManager.Instance.KeyD)).ToString()+(OptionsManager.Instance.KeyRight!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyRight:""), 10));

            offset_y += 35;
            option.Add(new MenuOption(left, offset_y, left + 75, offset_y+30, "\u0006", ((char)OptionsManager.Instance.KeyZ).ToString(), 11));
            option.Add(new MenuOption(left + 100, offset_y, left + 175, offset_y+30, "\u0002", ((char)(OptionsManager.Instance.KeyX==274 ? 18 : (ushort)OptionsManager.Instance.KeyX)).ToString()+(OptionsManager.Instance.KeyDown!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyDown:""), 12));
            option.Add(new MenuOption(left + 200, offset_y, left + 275, offset_y+30, "\u0007", ((char)OptionsManager.Instance.KeyC).ToString(), 13));

            offset_y += 35;
            // When BattingMethod is not 2, the button column has four rows (B1 to B8); otherwise
            // it has only B1 to B4.
            if (OptionsManager.Instance.BattingMethod!=2)
            {
                // The column starts at base + 37, 2 px below the first key row at base + 35.
                // Example: with Height 600 it is at 282.
                offset_y = 20 + (OpenGL.Height - 20)/2 - 65+37;    // buttons (2 columns)
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y+30, "\t", ((char)OptionsManager.Instance.KeyB1) + (OptionsManager.Instance.KeyJB1!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyJB1:""), 14));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\n", ((char)OptionsManager.Instance.KeyB2) + (OptionsManager.Instance.KeyJB2 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB2 : ""), 15));

                offset_y += 35;
                // B3 gets Index 5 and B4 gets Index 4, matching the cases in ProcessInput.
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y + 30, "\v", ((char)OptionsManager.Instance.KeyB3) + (OptionsManager.Instance.KeyJB3 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB3 : ""), 5));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\f", ((char)OptionsManager.Instance.KeyB4) + (OptionsManager.Instance.KeyJB4 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB4 : ""), 4));

                offset_y += 35;
                // The B5 to B8 slots show no gamepad suffix and have no gamepad case in
                // ProcessInput.
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y + 30, "\x14", ((char)OptionsManager.Instance.KeyB5).ToString(), 100));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\x15", ((char)OptionsManager.Instance.KeyB6).ToString(), 101));

                offset_y += 35;
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y + 30, "\x18", ((char)OptionsManager.Instance.KeyB7).ToString(), 201));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\x19", ((char)OptionsManager.Instance.KeyB8).ToString(), 202));
            }
            else
            {
                 // The two-row layout starts 17 px higher, at 265 for Height 600.
                 offset_y = 20 + (OpenGL.Height - 20)/2 - 82+37;    // buttons (2 columns)
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y+30, "\t", ((char)OptionsManager.Instance.KeyB1) + (OptionsManager.Instance.KeyJB1!=-1 && SDL.IsGamepadEnabled ? "/"+OptionsManager.Instance.KeyJB1:""), 14));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\n", ((char)OptionsManager.Instance.KeyB2) + (OptionsManager.Instance.KeyJB2 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB2 : ""), 15));

                offset_y += 35;
                option.Add(new MenuOption(left + 375, offset_y, left + 450, offset_y + 30, "\v", ((char)OptionsManager.Instance.KeyB3) + (OptionsManager.Instance.KeyJB3 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB3 : ""), 5));
                option.Add(new MenuOption(left + 475, offset_y, left + 550, offset_y + 30, "\f", ((char)OptionsManager.Instance.KeyB4) + (OptionsManager.Instance.KeyJB4 != -1 && SDL.IsGamepadEnabled ? "/" + OptionsManager.Instance.KeyJB4 : ""), 4));

            }

            OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
        }

        /// <summary>
        /// Gamepad duplicate test: k is the pressed button and key is the array position of the
        /// slot being set, which is skipped. It returns true if any other gamepad slot already
        /// holds k. Example: JB2 = 3 and 3 pressed for JB1 (position 0) gives j[1] == 3, so true.
        /// Keyboard fields are not compared, so the same number can be both a key and a button.
        /// </summary>
        private bool CheckExists(int k, int key)
        {
            // The array order defines the positions that callers pass as key; reordering it breaks
            // every call in ProcessInput.
            int[] j = { OptionsManager.Instance.KeyJB1, OptionsManager.Instance.KeyJB2, OptionsManager.Instance.KeyJB3,
                            OptionsManager.Instance.KeyJB4, OptionsManager.Instance.KeyLeft, OptionsManager.Instance.KeyRight,
                            OptionsManager.Instance.KeyUp, OptionsManager.Instance.KeyDown };

            // 8 is the array length; a new gamepad slot needs both an array entry and a larger
            // bound.
            for (int i = 0; i < 8; i++)
                if (i != key && j[i] == k)
                    return true;

            return false;
        }

        /// <summary>
        /// Keyboard duplicate test: k is a char tag naming the slot being set (for example 'q' for
        /// KeyQ or '!' for Key1) and key is the new code. It returns true at the first other
        /// keyboard field that holds that code, and false if none does. Gamepad fields are not
        /// compared.
        /// </summary>
        private bool CheckExists(char k, int key)
        {
            if (k != 'q' && key == OptionsManager.Instance.KeyQ)
                return (true);
            if (k != 'e' && key == OptionsManager.Instance.KeyE)
                return (true);
            if (k != 'z' && key == OptionsManager.Instance.KeyZ)
                return (true);
            if (k != 'c' && key == OptionsManager.Instance.KeyC)
                return (true);
            if (k != 'a' && key == OptionsManager.Instance.KeyA)
                return (true);
            if (k != 's' && key == OptionsManager.Instance.KeyS)
                return (true);
            if (k != 'd' && key == OptionsManager.Instance.KeyD)
                return (true);
            if (k != 'w' && key == OptionsManager.Instance.KeyW)
                return (true);
            if (k != 'x' && key == OptionsManager.Instance.KeyX)
                return (true);
            if (k != '1' && key == OptionsManager.Instance.KeyB1)
                return (true);
            if (k != '2' && key == OptionsManager.Instance.KeyB2)
                return (true);
            if (k != '3' && key == OptionsManager.Instance.KeyB3)
                return (true);
            if (k != '4' && key == OptionsManager.Instance.KeyB4)
                return (true);
            if (k != '5' && key == OptionsManager.Instance.KeyB5)
                return (true);
            if (k != '6' && key == OptionsManager.Instance.KeyB6)
                return (true);
            if (k != '7' && key == OptionsManager.Instance.KeyB7)
                return (true);
            if (k != '8' && key == OptionsManager.Instance.KeyB8)
                return (true);
            if (k != '!' && key == OptionsManager.Instance.Key1)
                return (true);
            if (k != '@' && key == OptionsManager.Instance.Key2)
                return (true);
            if (k != '#' && key == OptionsManager.Instance.Key3)
                return (true);
            if (k != '$' && key == OptionsManager.Instance.Key4)
                return (true);

            // No other keyboard field holds the code, so the caller may store it.
            return (false);
        }
    }
}
