/*
 * Screen for linking the game to Facebook, with a row of five 100-pixel buttons spanning y from
 * Height-30 to Height-1 (allow/disallow, sync, test, cancel, OK), one editable USER field near the
 * centre, and a full-width message overlay. Each frame ProcessInput does one of three things: it
 * dismisses an open message, feeds key presses into the text buffer while the field is being
 * edited, or dispatches a button click by the button's Index. ProcessVisual then redraws
 * everything from the same fields. Setting changes go through OptionsManager.Instance, and only
 * the OK and SYNC paths write them to data\options.ini.
 */
using System;
using System.Collections.Generic;

using Tao.Sdl;
using Tao.OpenGl;

using Cricket.Main.GameObject;

using Utility.Input;
using Utility.Graphics;

using Resources.Sprites;
namespace Cricket.Main
{
    public class GameStateSocialFacebookMenu : GameStateMenu
    {
        private int hilight = -1;

        /// <summary>
        /// Buttons rebuilt by CreateMenu; ProcessInput picks the action by each button's Index
        /// value, not by its position in this list.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// True while key presses go into the buffer n instead of to the buttons; clicking the USER
        /// value box sets it, and Return clears it.
        /// </summary>
        private bool edit = false;

        private Colour black = new Colour(0, 0, 0, 0.5f);

        /// <summary>
        /// Value shown in the USER field. The constructor loads it from OptionsManager, and it is
        /// written back on OK or after a successful SYNC.
        /// </summary>
        private string username = "";
        private string password = "";

        private bool first = true;

        private bool logging = false;
        private float angle = -1f;
        private float dist = -1f;

        /// <summary>
        /// Names the field that the buffer n belongs to. Only 0, the user field, is handled, and -1
        /// means none; while it is 0 the field draws n instead of username.
        /// </summary>
        private int editIdx = -1;
        /// <summary>
        /// Edit buffer. It is copied from username when editing starts and copied back only when
        /// Return is pressed.
        /// </summary>
        private string n = "";
        private string oldN = "";

        /// <summary>
        /// -1 when no message is shown. 0 while errorMessage is drawn as an overlay that blocks all
        /// other input until the left button is pressed.
        /// </summary>
        private int error = -1;
        private string errorMessage = "";

        Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);
        Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);

        int fidx = -1;

        bool connected = false;

        DateTime lastAttempt = DateTime.Now;

        public GameStateSocialFacebookMenu()
            : base()
        {
            this.hilight = -1;
            this.ao = true;

            this.username = OptionsManager.Instance.FacebookUser;
            this.n = "";
            this.fidx = -1;

            this.CreateMenu();
        }

        /// <summary>
        /// Rebuilds the buttons from scratch so the ALLOW/DISALLOW label and the extra flag on SYNC
        /// follow the current UseFacebook value. Buttons are 100 pixels wide on a 105-pixel step
        /// starting 255 left of centre. At Width 1024 they start at x 257, 362, 467, 572 and 677,
        /// and the last one ends at 777.
        /// </summary>
        private void CreateMenu()
        {
            this.option = new List<MenuOption>();

            int y = OpenGL.Width / 2 - 255;

            this.option.Add(new MenuOption(y, OpenGL.Height - 30, y + 100, OpenGL.Height - 1, (OptionsManager.Instance.UseFacebook ? "DISALLOW" : "ALLOW"), 3));

            y += 105;

            // SYNC gets a true flag whenever Facebook use is off.
            this.option.Add(new MenuOption(y, OpenGL.Height - 30, y + 100, OpenGL.Height - 1, "SYNC", 4, !OptionsManager.Instance.UseFacebook));

            y += 105;

            this.option.Add(new MenuOption(y, OpenGL.Height - 30, y + 100, OpenGL.Height - 1, "TEST", 2));

            y += 105;

            this.option.Add(new MenuOption(y, OpenGL.Height - 30, y + 100, OpenGL.Height - 1, "CANCEL", 0));

            y += 105;

            this.option.Add(new MenuOption(y, OpenGL.Height - 30, y + 100, OpenGL.Height - 1, "OK", 1));
        }

        public override void ProcessInput(float ms)
        {
            // While a message is up no other input is handled. Pressing the left button clears it,
            // and normal handling resumes on the next frame.
            if (error != -1)
            {
                if (SDL.LeftButton)
                {
                    error = -1;
                }

                return;
            }

            // Every button is re-enabled each frame, then disabled again below while the text
            // field has focus.
            for (int i = 0; i < option.Count; i++)
            {
                this.option[i].Disabled = false;
            }

            if (this.edit)
            {
                this.hilight = -1;

                for (int i = 0; i < option.Count; i++)
                {
                    this.option[i].Disabled = true;
                }

                // Return ends editing and commits the buffer to the field chosen by editIdx.
                if (SDL.Key(Sdl.SDLK_RETURN))
                {
                    if (this.n.Length >= 0)
                    {
                        this.edit = false;

                        switch (this.editIdx)
                        {
                            case 0:
                                this.username = n;
                                break;
                        }

                        this.editIdx = -1;

                        // Spin until the key is released so the same press is not read again on
                        // the next frame.
                        while (SDL.KeyPressed)
                        {
                            SDL.Update();
                        }
                    }
                }
                else if (SDL.Key(Sdl.SDLK_BACKSPACE))
                {
                    // An empty buffer is left as it is.
                    if (n.Length > 0)
                    {
                        n = n.Remove(n.Length - 1);
                    }

                    // Waiting for release means holding Backspace deletes one character per press
                    // rather than one per frame.
                    while (SDL.Key(Sdl.SDLK_BACKSPACE))
                    {
                        SDL.Update();
                    }
                }
                else
                {
                    // Any other key code is treated as a character, and codes outside the allowed
                    // set below are dropped.
                    char ch = (char)SDL.KeyPress;

                    // With either Shift key held, letters become upper case and number and
                    // punctuation keys map to their shifted symbols as on a US keyboard, e.g. '2'
                    // becomes '@' and '/' becomes '?'.
                    if (SDL.Key(Sdl.SDLK_LSHIFT) || SDL.Key(Sdl.SDLK_RSHIFT))
                    {
                        if (ch >= 'a' && ch <= 'z')
                        {
                            ch = ch.ToString().ToUpper()[0];
                        }

                        if (ch == '-')
                        {
                            ch = '_';
                        }
                        else if (ch == '1')
                        {
                            ch = '!';
                        }
                        else if (ch == '2')
                        {
                            ch = '@';
                        }
                        else if (ch == '3')
                        {
                            ch = '#';
                        }
                        else if (ch == '4')
                        {
                            ch = '$';
                        }
                        else if (ch == '5')
                        {
                            ch = '%';
                        }
                        else if (ch == '6')
                        {
                            ch = '^';
                        }
                        else if (ch == '7')
                        {
                            ch = '&';
                        }
                        else if (ch == '8')
                        {
                            ch = '*';
                        }
                        else if (ch == '9')
                        {
                            ch = '(';
                        }
                        else if (ch == '0')
                        {
                            ch = ')';
                        }
                        else if (ch == ';')
                        {
                            ch = ':';
                        }
                        else if (ch == '\'')
                        {
                            ch = '"';
                        }
                        else if (ch == ',')
                        {
                            ch = '<';
                        }
                        else if (ch == '.')
                        {
                            ch = '>';
                        }
                        else if (ch == '/')
                        {
                            ch = '?';
                        }
                        else if (ch == '[')
                        {
                            ch = '{';
                        }
                        else if (ch == ']')
                        {
                            ch = '}';
                        }
                    }

                    // Only these characters are accepted, so spaces and non-printing keys add
                    // nothing to the buffer.
                    string allcharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789;:,.'\"-_@!#$%^&*()<>?[]{}";

                    if (allcharacters.IndexOf(ch) != -1)
                    {
                        n += ch;
                    }

                    while (SDL.KeyPressed)
                    {
                        SDL.Update();
                    }
                }

                // Rebuild so the button row follows the current settings after this frame's edit.
                this.CreateMenu();
            }
            else
            {
                // aq ends up as the Index of the last button under the mouse, or -1 when the mouse
                // is over none.
                this.aq = -1;

                for (int i = 0; i < option.Count; i++)
                {
                    if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.aq = option[i].Index;
                    }
                }

                if (!SDL.LeftButton)
                {
                    this.hilight = -1;
                }

                // Acts once per press: only on the frame the button goes down, then it waits for
                // release before handling the click.
                if (SDL.LeftButton && !SDL.OldLeftButton)
                {
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    // Same geometry as ProcessVisual. With w 335 and h 80, the USER value box
                    // spans x from 82 left of centre to 167 right of it, and y from centre-40 to
                    // centre-10.
                    int w = 335;
                    int h = 80;

                    if (this.error > -1)
                    {
                        this.error = -1;
                        this.errorMessage = "";
                        return;
                    }

                    // A click inside the value box starts editing with the current username in the
                    // buffer.
                    if (SDL.MouseX > OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + w / 2 && SDL.MouseY >= OptionsManager.Instance.Height / 2 - h / 2 && SDL.MouseY <= OptionsManager.Instance.Height / 2 - h / 2 + 30)
                    {
                        edit = true;
                        editIdx = 0;
                        n = username;
                    }

                    switch (this.aq)
                    {
                        // ALLOW/DISALLOW flips the setting, calls Social.DisconnectFacebook either
                        // way, and rebuilds the row so the label changes; nothing is saved here.
                        case 3:
                            OptionsManager.Instance.UseFacebook = !OptionsManager.Instance.UseFacebook;
                            Social.DisconnectFacebook();
                            CreateMenu();
                            break;
                        // TEST posts to the wall and reports the outcome in the message overlay;
                        // any exception gives the failure text.
                        case 2:
                            try
                            {
                                Social.PostWall(" registered Cricket Heroes to update Facebook.");

                                error = 0;
                                errorMessage = "Successfully connected to Facebook!";
                            }
                            catch (Exception)
                            {
                                error = 0;
                                errorMessage = "Error connecting to Facebook!";
                            }

                            CreateMenu();
                            break;
                        // SYNC stores the fetched first and last name joined by a space and saves
                        // options. On an exception nothing changes, and the message is printed
                        // only when VERBOSE is set.
                        case 4:
                            try
                            {
                                // Get Facebook names!!!
                                var facebook = Social.GetUser();

                                username = facebook.first_name + " " + facebook.last_name;
                                OptionsManager.Instance.FacebookUser = username;

                                OptionsManager.Instance.Save(Game.APPFOLDER + @"\data\options.ini");
                            }
                            catch (Exception ex)
                            {
                                if (GameInstance.VERBOSE)
                                {
                                    GameInstance.NOPLn(ex.Message);
                                }
                            }
                            break;
                        // OK stores the field value and saves options before leaving the screen.
                        case 1:
                            {
                                OptionsManager.Instance.FacebookUser = username;

                                OptionsManager.Instance.Save(Game.APPFOLDER + @"\data\options.ini");

                                parent.RemoveState();
                            }
                            break;
                        // CANCEL leaves without saving, but a toggle made with ALLOW/DISALLOW
                        // stays set in OptionsManager.Instance.
                        case 0:
                            {
                                parent.RemoveState();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws back to front: white background, scaled logo, the Game.black tint, header,
        /// buttons, the USER label and value boxes with their text, the message overlay when one is
        /// open, and the cursor.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Resources.Fonts.Font pf = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.00f);

            // The height of the header text is reused below to place the USER label and value
            // vertically.
            int[] si = pf.MeasureString("CONNECT TO FACEBOOK");

            DrawHeader("CONNECT TO FACEBOOK");

            Gl.glColor4f(1, 1, 1, 1);

            int i = 0;
            for (i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }

            int w = 335;
            int h = 80;

            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2, OptionsManager.Instance.Height / 2 - h / 2, OptionsManager.Instance.Width / 2 - w / 2 + 75, OptionsManager.Instance.Height / 2 - h / 2 + 30, c);

            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10, OptionsManager.Instance.Height / 2 - h / 2, OptionsManager.Instance.Width / 2 + w / 2, OptionsManager.Instance.Height / 2 - h / 2 + 30, c);

            Gl.glColor4f(1, 1, 1, 1);

            pf.DrawString(OptionsManager.Instance.Width / 2 - w / 2 + 5, OptionsManager.Instance.Height / 2 - h / 2 + 15 + si[1] / 2, "USER", 0);
            
            // While the field is being edited it shows the buffer with character 14 appended.
            // After Return, editIdx is -1 and the stored username shows again.
            string un = (this.editIdx == 0) ? n + (this.edit ? ((char)14).ToString() : "") : this.username;

            si = pf.MeasureString(un);
            pf.DrawString(OpenGL.Width / 2 - w / 2 + 75 + 10 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 15 + si[1] / 2, un, 0);

            // The overlay dims the screen with half-transparent black, then draws a box inset 50
            // pixels from each side and 50 tall around the centre. The text is centred by half its
            // measured width.
            if (error != -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                si = pf.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c);
                Gl.glColor3f(1, 1, 1);
                pf.DrawString(OpenGL.Width / 2 - si[0] / 2, OpenGL.Height / 2 + si[1] / 2, errorMessage, 0);
            }

            Gl.glColor4f(1, 1, 1, 1);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (error > -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                si = pf.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c);
                Gl.glColor3f(1, 1, 1);
                pf.DrawString(OpenGL.Width / 2 - si[0] / 2, OpenGL.Height / 2 + si[1] / 2, errorMessage, 0);
            }
        }
    }
}
