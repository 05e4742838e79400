/*
 * Shows a modal screen where the player enters Twitter credentials, turns Twitter use on or off,
 * tests the connection and saves. ProcessInput runs each frame and works in one of three modes.
 * While a message is up, a click clears it. While a field is being edited, keystrokes build the
 * buffer n and Return commits it. Otherwise, clicks on the two field boxes start editing, and the
 * button row dispatches on each option's Index. ProcessVisual draws the same 335x80 centred field
 * layout that ProcessInput hit-tests, so the geometry must change in both places together.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Cricket.Main
{
    public class GameStateSocialTwitterMenu : GameStateMenu
    {

        int hilight;
        /// <summary>
        /// True while a text field has keyboard focus; all buttons are disabled and key presses go
        /// to n instead of the mouse logic.
        /// </summary>
        bool edit;
        bool acceptingInput;
        /// <summary>
        /// Index of the option under the mouse, or -1; recomputed each non-editing frame and used
        /// both by the click switch and by MenuOption.Draw.
        /// </summary>
        int current = -1;
        bool logging;
        bool connected;

        /// <summary>
        /// Rebuilt by CreateMenu; its order here does not matter, since clicks dispatch on each
        /// option's Index, not its list position.
        /// </summary>
        List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Half-transparent black laid over the whole screen behind the message box.
        /// </summary>
        global::Utility.Graphics.Colour black = new global::Utility.Graphics.Colour(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// Working copies of the stored credentials; only the OK button writes them back to
        /// OptionsManager.
        /// </summary>
        string username = "";
        string password = "";
        bool first = true;

        float angle = -1;
        float dist = -1;
        /// <summary>
        /// 0 targets username, 1 targets password, -1 means neither field is being edited; it picks
        /// which field shows n and which one receives it on Return.
        /// </summary>
        int editIdx = -1;

        /// <summary>
        /// Edit buffer, seeded from the chosen field when editing starts.
        /// </summary>
        string n = "";
        string oldN = "";

        /// <summary>
        /// -1 means no message; the code sets 0 to show errorMessage in an overlay that blocks
        /// other input.
        /// </summary>
        int error = -1;
        string errorMessage = "";

        global::Utility.Graphics.Colour c = new global::Utility.Graphics.Colour(0.05f, 0.25f, 0.05f, 0.25f);
        global::Utility.Graphics.Colour c2 = new global::Utility.Graphics.Colour(0.05f, 0.35f, 0.05f, 0.25f);

        int fidx = -1;
        DateTime lastAttempt = DateTime.Now;

        /// <summary>
        /// Loads the saved credentials so the fields open with stored values; CreateMenu must run
        /// here because ProcessInput loops over option from the first frame.
        /// </summary>
        public GameStateSocialTwitterMenu()
        {
            hilight = -1;
            acceptingInput = true;
            username = Cricket.Main.GameObject.OptionsManager.Instance.TwitterUser;
            password = Cricket.Main.GameObject.OptionsManager.Instance.TwitterPassword;
            n = "";
            fidx = -1;
            CreateMenu();
        }

        /// <summary>
        /// Lays out four 100 px buttons 105 px apart, starting 205 px left of centre; for an 800 px
        /// wide screen they start at x 195, 300, 405 and 510. The index arguments 3, 2, 0 and 1 are
        /// the case values in ProcessInput's switch. Calling it again refreshes the ALLOW/DISALLOW
        /// label after UseTwitter changes.
        /// </summary>
        void CreateMenu()
        {
            option = new List<MenuOption>();
            int x = global::Utility.Graphics.OpenGL.Width / 2 - 205;
            option.Add(new MenuOption(x, global::Utility.Graphics.OpenGL.Height-30, x + 100, global::Utility.Graphics.OpenGL.Height - 1, GameObject.OptionsManager.Instance.UseTwitter ? "DISALLOW" : "ALLOW", 3, false));
            x += 105;
            option.Add(new MenuOption(x, global::Utility.Graphics.OpenGL.Height-30, x + 100, global::Utility.Graphics.OpenGL.Height - 1, "TEST", 2, false));
            x += 105;
            option.Add(new MenuOption(x, global::Utility.Graphics.OpenGL.Height-30, x + 100, global::Utility.Graphics.OpenGL.Height - 1, "CANCEL", 0, false));
            x += 105;
            option.Add(new MenuOption(x, global::Utility.Graphics.OpenGL.Height-30, x + 100, global::Utility.Graphics.OpenGL.Height - 1, "OK", 1, false));
        }

        override public void ProcessInput(float ms)
        {
            // Any held left button clears the message, and the early return keeps that click from
            // reaching the fields or buttons.
            if (error != -1)
            {
                if (global::Utility.Input.SDL.LeftButton)
                {
                    error = -1;
                }
                return;
            }

            // Re-enabled every frame, so the edit branch below must disable them again each frame
            // it runs.
            for (int s = 0; s < option.Count; s++)
            {
                option[s].Disabled = false;
            }

            if (edit)
            {
                hilight = -1;

                for (int s = 0; s < option.Count; s++)
                {
                    option[s].Disabled = true;
                }

                // Return commits the buffer to the field picked by editIdx; any value other than 0
                // writes the password.
                if (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_RETURN))
                {
                    if (n.Length >= 0)
                    {
                        edit = false;

                        if (editIdx == 0)
                        {
                            username = n;
                        }
                        else
                        {
                            password = n;
                        }
                        editIdx = -1;

                        // Spins on Update until all keys are released, so one press is not read
                        // again on the next frame; the whole frame waits meanwhile.
                        while (global::Utility.Input.SDL.KeyPressed)
                        {
                            global::Utility.Input.SDL.Update();
                        }
                    }
                }
                else if (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                {
                    // Drops the last character; an empty buffer is left as is.
                    if (n.Length > 0)
                    {
                        n = n.Remove(n.Length - 1);
                    }
                    while (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                    {
                        global::Utility.Input.SDL.Update();
                    }
                }
                else
                {
                    char c = (char)global::Utility.Input.SDL.KeyPress;

                    // With either shift key held, lower-case letters become upper case and digits
                    // and punctuation become their shifted symbols, for example '2' becomes '@'
                    // and '[' becomes '{'.
                    if (global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_LSHIFT) || global::Utility.Input.SDL.Key(Tao.Sdl.Sdl.SDLK_RSHIFT))
                    {
                        if (c >= 'a' && c <= 'z')
                        {
                            c = c.ToString().ToUpper()[0];
                        }
                        if (c == '-')
                        {
                            c = '_';
                        }
                        if (c == '1')
                        {
                            c = '!';
                        }
                        if (c == '2')
                        {
                            c = '@';
                        }
                        if (c == '3')
                        {
                            c = '#';
                        }
                        if (c == '4')
                        {
                            c = '$';
                        }
                        if (c == '5')
                        {
                            c = '%';
                        }
                        if (c == '6')
                        {
                            c = '^';
                        }
                        if (c == '7')
                        {
                            c = '&';
                        }
                        if (c == '8')
                        {
                            c = '*';
                        }
                        if (c == '9')
                        {
                            c = '(';
                        }
                        if (c == '0')
                        {
                            c = ')';
                        }
                        if (c == '8')
                        {
                            c = '*';
                        }
                        if (c == ';')
                        {
                            c = ':';
                        }
                        if (c == '\'')
                        {
                            c = '"';
                        }
                        if (c == ',')
                        {
                            c = '<';
                        }
                        if (c == '.')
                        {
                            c = '>';
                        }
                        if (c == '/')
                        {
                            c = '?';
                        }
                        if (c == '[')
                        {
                            c = '{';
                        }
                        if (c == ']')
                        {
                            c = '}';
                        }
                    }

                    // Only characters in this list are appended; anything else, such as a space or
                    // a key code with no printable character, is ignored, but the release wait
                    // below still runs.
                    string keyvalid = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789;:,.'\"-_@!#$%^&*()<>?[]{}";

                    if (keyvalid.IndexOf(c) != -1)
                    {
                        n += c;
                    }

                    while (global::Utility.Input.SDL.KeyPressed)
                    {
                        global::Utility.Input.SDL.Update();
                    }
                }

                // The return keeps the mouse and button logic from running while a field has
                // focus.
                CreateMenu();
                return;
            }

            // If options overlap, the last one in the list under the mouse wins.
            current = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
                {
                    current = option[i].Index;
                }
            }

            if (!global::Utility.Input.SDL.LeftButton)
            {
                hilight = -1;
            }

            // Acts only on the press edge, then waits for release so the click is handled once and
            // is not seen as a new press next frame.
            if (global::Utility.Input.SDL.LeftButton && !global::Utility.Input.SDL.OldLeftButton)
            {
                while (global::Utility.Input.SDL.LeftButton)
                {
                    global::Utility.Input.SDL.Update();
                }

                // The field box is 335x80, centred on the OptionsManager size. The value areas run
                // from 85 px right of the box's left edge to its right edge. The user row covers
                // the first 30 px, and the password row starts 40 px lower. At 1024x768 the box's
                // left edge is 345, so the values span x 430 to 679, user at y 344 to 374 and
                // password at 384 to 414.
                int width = 335;
                int height = 80;
                if (error > -1)
                {
                    error = -1;
                    errorMessage = "";
                    return;
                }
                else if (global::Utility.Input.SDL.MouseX > Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75+10 && global::Utility.Input.SDL.MouseX <= Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 + width / 2 && global::Utility.Input.SDL.MouseY >= Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 && global::Utility.Input.SDL.MouseY <= Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 30)
                {
                    // Clicking the user value starts editing with the buffer seeded from the
                    // current username, and calls Social.DisconnectTwitter before the credentials
                    // can change.
                    edit = true;
                    n = username;
                    editIdx = 0;
                    Social.DisconnectTwitter();
                }
                else if (global::Utility.Input.SDL.MouseX > Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75 + 10 && global::Utility.Input.SDL.MouseX <= Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 + width / 2 && global::Utility.Input.SDL.MouseY >= Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 40 && global::Utility.Input.SDL.MouseY <= Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 30 + 40)
                {
                    // Same as above for the password row, with editIdx 1.
                    edit = true;
                    n = password;
                    editIdx = 1;
                    Social.DisconnectTwitter();
                }

                switch (current)
                {
                    case 0:
                        // cancel
                        parent.RemoveState();
                        break;
                    case 3:
                        // The toggle writes straight to the shared options, disconnects, and
                        // rebuilds the buttons so the first label flips between ALLOW and
                        // DISALLOW.
                        Cricket.Main.GameObject.OptionsManager.Instance.UseTwitter = !Cricket.Main.GameObject.OptionsManager.Instance.UseTwitter;
                        Social.DisconnectTwitter();
                        CreateMenu();
                        break;

                    case 2:
                        // test
                        try
                        {
                            // The test posts a tweet through Social. If nothing is thrown, it
                            // reports success. If an exception's message exactly equals the
                            // duplicate-status text, that also counts as success; any other
                            // exception is reported as a failure. Either way error becomes 0 and
                            // the overlay shows.
                            Social.PostTweet(" registered Cricket Heroes to update Twitter.");
                            error = 0;
                            errorMessage = "Successfully connected to Twitter!";
                        }
                        catch (Exception e)
                        {
                            if (e.Message.CompareTo("<error>Status is a duplicate.</error>") == 0)
                            {
                                errorMessage = "Successfully connected to Twitter!";
                            }
                            else
                            {
                                errorMessage = "Error connecting to Twitter!";
                            }
                            error = 0;
                        }
                        CreateMenu();
                        break;

                    case 1:
                        // OK copies the working credentials into the options, saves them to
                        // data\options.ini under Game.APPFOLDER, then leaves this state.
                        Cricket.Main.GameObject.OptionsManager.Instance.TwitterUser = username;
                        Cricket.Main.GameObject.OptionsManager.Instance.TwitterPassword = password;
                        Cricket.Main.GameObject.OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");

                        parent.RemoveState();
                        break;
                }
            }
        }

        override public void ProcessVisual(float ms, float ms2)
        {
            // Clears to white, draws the 833x644 logo centred (its half sizes are 416 and 322),
            // then darkens everything with Game.black.
            global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);

            Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, global::Utility.Graphics.OpenGL.Width / 2 - 416, global::Utility.Graphics.OpenGL.Height / 2 - 322, 833f, 644f);

            global::Utility.Graphics.OpenGL.DrawBox(0.0f, 0.0f, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, Game.black);

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
            global::Utility.Graphics.Colour header = new global::Utility.Graphics.Colour(0.05f, 0.31f, 0.38f, 0.6f);
            global::Utility.Graphics.Colour header2 = new global::Utility.Graphics.Colour(0.0f, 0.69f, 0.73f, 0.0f);

            // Measured before drawing the header; its height is reused further down to centre the
            // USER and PWD labels vertically in their rows.
            int[] size = font.MeasureString("CONNECT TO TWITTER");
            DrawHeader("CONNECT TO TWITTER");

            Tao.OpenGl.Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(this.current, ms);
            }

            int width = 335;
            int height = 80;
            // Four boxes: the two 75 px label boxes on the left and the value boxes from +85 to
            // the right edge. Each row is 30 px high, and the second row is 40 px lower; these
            // must match the click rectangles in ProcessInput.
            global::Utility.Graphics.OpenGL.DrawButton(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2, Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 30, header);
            global::Utility.Graphics.OpenGL.DrawButton(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75+10, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2, Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 + width / 2, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 30, header);
            global::Utility.Graphics.OpenGL.DrawButton(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2+40, Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 40 + 30, header);
            global::Utility.Graphics.OpenGL.DrawButton(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 75 + 10, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2+40, Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 + width / 2, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 40 + 30, header);

            Tao.OpenGl.Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            
            // Labels sit 5 px inside the left boxes, placed from the height measured for the
            // header text.
            font.DrawString(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 5, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 15 + size[1] / 2, "USER", 0);
            font.DrawString(Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - width / 2 + 5, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 40 + 15 + size[1] / 2, "PWD", 0);

            string s = (editIdx == 0) ? n + ((edit) ? "\u000E" : "") : username;
            size = font.MeasureString(s);
            // Values start 10 px inside their boxes. Here x is based on OpenGL.Width while y is
            // based on the OptionsManager height, so both sizes need to agree for the text to line
            // up.
            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - width / 2 + 75 + 10+10, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 15 + size[1] / 2, s, 0);

            s = (editIdx == 1) ? n + ((edit) ? "\u000E" : "") : password;
            size = font.MeasureString(s);
            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - width / 2 + 75 + 10+10, Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - height / 2 + 40 + 15 + size[1] / 2, s, 0);

            // The message box spans the screen width less 50 px on each side and is 50 px tall
            // around the vertical centre, with the text centred from its measured size.
            if (error != -1)
            {
                global::Utility.Graphics.OpenGL.DrawBox(0.0f, 0.0f, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, black);
                size = font.MeasureString(errorMessage);
                global::Utility.Graphics.OpenGL.DrawButton(50, global::Utility.Graphics.OpenGL.Height / 2 - 25, global::Utility.Graphics.OpenGL.Width - 50, global::Utility.Graphics.OpenGL.Height / 2 + 25, header);

                Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - size[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + size[1] / 2, errorMessage, 0);
            }

            Tao.OpenGl.Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            // The cursor sprite is drawn at the raw mouse position.
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);

            // The code only ever sets error to -1 or 0. So whenever the first overlay was drawn,
            // this block runs too, and draws the overlay again on top of the cursor.
            if (error > -1)
            {

                global::Utility.Graphics.OpenGL.DrawBox(0.0f, 0.0f, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, black);
                size = font.MeasureString(errorMessage);
                global::Utility.Graphics.OpenGL.DrawButton(50, global::Utility.Graphics.OpenGL.Height / 2 - 25, global::Utility.Graphics.OpenGL.Width - 50, global::Utility.Graphics.OpenGL.Height / 2 + 25, header);

                Tao.OpenGl.Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - size[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + size[1] / 2, errorMessage, 0);
            }
        }
    }
}
