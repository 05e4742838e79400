/*
 * Shows a registration screen that gates the game behind a user name and a 25-character key
 * derived from that name. On the first input pass it reads a stored row from the "main" database's
 * status table. If the name, the key and a code derived from the processor ID all match, it skips
 * straight to a GameStateProfile. Otherwise the player types into two fields and then registers,
 * takes the free beta, opens the pre-order page or quits. Keys and machine codes both come from
 * XOR, which folds two strings into a fixed-length string over a 36-character alphabet. A
 * successful registration stores the row that later launches check.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Tao.Sdl;
using Utility.Graphics;
using Utility.Input;
using GameEngine.Database;

namespace Cricket.Main
{
    /// <summary>
    /// Input state falls into two groups: text entry (edit, editIdx, n) and the popup (error,
    /// errorMessage), and a shown popup takes priority over everything else in ProcessInput.
    /// </summary>
    public class GameStateRegister : GameStateMenu
    {
        int hilight = -1;
        private Boolean edit = false;
        private List<MenuOption> option = new List<MenuOption>();
        private Boolean logging = false;
        private Boolean connected = false;

        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.5f);
        private string username = "";
        private string password = "";
        private bool first = true;
        private float angle = -1.0f, dist = -1.0f;
        /// <summary>
        /// Names the field the edit buffer n belongs to: 0 for the user name, 1 for the key, -1 for
        /// none.
        /// </summary>
        private int editIdx = -1;

        /// <summary>
        /// n is the edit buffer and is copied into username or password only when the edit is
        /// committed, text is pasted or another field is clicked.
        /// </summary>
        private string n = "", oldN = "";
        /// <summary>
        /// -1 means no popup, 0 follows a successful registration (dismissing it continues to the
        /// profile), and 1 follows a rejected key.
        /// </summary>
        private int error = -1;
        private string errorMessage = "";

        private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);
        private Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);

        private int fidx;

        private DateTime lastAttempt = DateTime.Now;

        /// <summary>
        /// Output alphabet for XOR: 36 symbols, so each XOR-ed character pair is reduced modulo 36
        /// to pick one.
        /// </summary>
        static string XOR_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        /// <summary>
        /// Both XOR inputs are brought to exactly this length, so every key and machine code has 25
        /// characters.
        /// </summary>
        static int XOR_LENGTH = 25;
        static int XOR_SUBLENGTH = 5;

        /// <summary>
        /// Constructor
        /// </summary>
        public GameStateRegister()
        {
            hilight = -1;
            First = true;

            username = "";
            password = "";

            n = "";

            fidx = -1;

            // Only the bottom button row is built here; the stored-registration check waits for
            // the first ProcessInput call.
            CreateMenu();
        }

        /// <summary>
        /// Returns the processorID of the first Win32_Processor instance that WMI reports, or an
        /// empty string when none is returned; the break stops after that first instance.
        /// </summary>
        private string GetSerial()
        {
            String serial = string.Empty;

            // Determine the CPU ID
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                if (serial == "")
                {
                    serial = mo.Properties["processorID"].Value.ToString();
                    break;
                }
            }

            return serial;
        }

        /// <summary>
        /// Brings both strings to XOR_LENGTH characters, then maps each character pair to
        /// XOR_CHARS[(c1 ^ c2) % 36]. For example, 'A' (65) against 'B' (66) gives 3, which picks
        /// 'D'.
        /// </summary>
        static string XOR(string s1, string s2)
        {
            int i = 0;

            // Appending s1[i] with i counting up repeats the original text, so "ABC" grows to
            // "ABCABC..." until it reaches 25 characters.
            while (s1.Length < XOR_LENGTH)
            {
                s1 += s1[i];

                i++;

                if (i >= s1.Length) i = 0;
            }

            // Longer inputs are cut, so only the first 25 characters affect the result and names
            // sharing a 25-character prefix get the same key.
            if (s1.Length > XOR_LENGTH) s1 = s1.Remove(XOR_LENGTH);

            while (s2.Length < XOR_LENGTH)
            {
                s2 += s2[i];

                i++;

                if (i >= s2.Length) i = 0;
            }

            if (s2.Length > XOR_LENGTH) s2 = s2.Remove(XOR_LENGTH);

            String nstr = "";
            for (i = 0; i < s1.Length; i++)
            {
                int c1 = (int)s1[i], c2 = (int)s2[i];

                int result = (c1 ^ c2) % XOR_CHARS.Length;

                nstr += XOR_CHARS[result];
            }

            return nstr;
        }

        /// <summary>
        /// Produces the key that Validate accepts for a given user name, because both use the same
        /// second argument to XOR.
        /// </summary>
        public static string GenerateKey(string user)
        {
            String result = XOR(user, "REGISTRATION_KEY_SALT_PLACEHOLDER");

            return result;
        }

        /// <summary>
        /// Reads the first row of the status table, taking columns 1 to 3 as user, key and machine
        /// code. It succeeds only if the key fits the user and the machine code equals the one
        /// computed now from this processor. A missing or empty table counts as unregistered.
        /// </summary>
        private bool ValidateDB()
        {
            Game.UpdateLoader(1.0f, true, 500, true);

            List<List<Object>> db = DatabaseManager.Instance.ExecuteQuery("main", "select * from status");

            if (db == null || db.Count == 0) return false;

            string u = db[0][1].ToString();
            string p = db[0][2].ToString();
            string c = db[0][3].ToString();

            return Validate(u, p) && c.CompareTo(XOR(GetSerial(), "MACHINE_KEY_SALT_PLACEHOLDER")) == 0;
        }

        /// <summary>
        /// Rejects empty fields before XOR is reached, then recomputes the key from the user name
        /// and compares without regard to case, so a key typed in lower case is accepted.
        /// </summary>
        private bool Validate(string username, string password)
        {
            Game.UpdateLoader(1.0f, true, 500, true);

            if (username.Length == 0 || password.Length == 0) return false;

            string result = XOR(username, "REGISTRATION_KEY_SALT_PLACEHOLDER");
            GameInstance.NOPLn(result);

            return result.ToUpper().CompareTo(password.ToUpper()) == 0;
        }

        /// <summary>
        /// Creates the main options menu
        /// </summary>
        private void CreateMenu()
        {
            // Four 100-pixel buttons with 5-pixel gaps, starting 207 pixels left of centre, so the
            // row runs from -207 to +208 about the centre. The numeric argument is the Hover value
            // that ProcessInput switches on.
            option = new List<MenuOption>();

            int left = OpenGL.Width / 2 - 207;
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "FREE BETA", 3, false));
            left += 105;
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "PRE-ORDER", 4, false));
            option[1].Light = true;
            left += 105;
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "REGISTER", 2, false));
            left += 105;
            option.Add(new MenuOption(left, OpenGL.Height - 30, left + 100, OpenGL.Height - 1, "QUIT", 0, false));
        }

        /// <summary>
        /// The length test always holds, so any pending edit is committed to the field named by
        /// editIdx and edit mode ends before another field opens.
        /// </summary>
        private void Update()
        {
            if (n.Length >= 0)
            {
                edit = false;
                if (editIdx == 0)
                    username = n;
                else if (editIdx == 1)
                    password = n;
                editIdx = -1;
                n = "";
            }
        }

        /// <summary>
        /// Process user input
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // First is set in the constructor, so the stored registration is checked once, on the
            // first input pass; on success the state replaces itself and stops processing.
            if (First)
            {
                First = false;

                if (ValidateDB())
                {
                    GameInstance.IsRegistered = true;
                    parent.RemoveState();
                    parent.AddState(new GameStateProfile(true), false);
                    return;
                }
            }

            // While a popup is shown, all other input is ignored. A held left button closes it,
            // and closing the success popup (error 0) moves on to the profile screen.
            if (error != -1)
            {
                if (SDL.LeftButton)
                {
                    if (error == 0)
                    {
                        GameInstance.IsRegistered = true;
                        parent.RemoveState();
                        parent.AddState(new GameStateProfile(true), false);
                    }

                    error = -1;
                }

                return;
            }

            for (int i = 0; i < option.Count; i++) option[i].Disabled = false;

            if (edit)
            {
                // A right click while editing pastes the clipboard text, replacing both the buffer
                // and the field at once.
                if (SDL.RightButton && System.Windows.Forms.Clipboard.GetText() != "")
                {
                    n = System.Windows.Forms.Clipboard.GetText();

                    if (editIdx == 0)
                        username = n;
                    else
                        password = n;

                    CreateMenu();
                }

                // Enter commits the buffer; the wait loop drains the key so that one press is not
                // read again on the next frame.
                if (SDL.Key(Sdl.SDLK_RETURN) && n.Length >= 0)
                {
                    edit = false;
                    if (editIdx == 0)
                        username = n;
                    else
                        password = n;
                    editIdx = -1;

                    while (SDL.KeyPressed) SDL.Update();
                }
                else if (SDL.Key(Sdl.SDLK_BACKSPACE))
                {
                    // Removes one character per press; the loop below waits for release, so a held
                    // key deletes only once.
                    if (n.Length > 0) n = n.Remove(n.Length - 1, 1);
                    while (SDL.Key(Sdl.SDLK_BACKSPACE)) SDL.Update();
                }
                else
                {
                    char letter = (char)(SDL.KeyPress);

                    // Shift is applied by hand to the raw key code: letters become upper case, and
                    // number and punctuation keys map to their symbols on a US-style layout.
                    if (SDL.Key(Sdl.SDLK_LSHIFT) || SDL.Key(Sdl.SDLK_RSHIFT))
                    {
                        if (letter >= 'a' && letter <= 'z') letter = letter.ToString().ToUpper()[0];
                        if (letter == '-') letter = '_';
                        if (letter == '1') letter = '!';
                        if (letter == '2') letter = '@';
                        if (letter == '3') letter = '#';
                        if (letter == '4') letter = '$';
                        if (letter == '5') letter = '%';
                        if (letter == '6') letter = '^';
                        if (letter == '7') letter = '&';
                        if (letter == '8') letter = '*';
                        if (letter == '9') letter = '(';
                        if (letter == '0') letter = ')';
                        if (letter == '8') letter = '*';
                        if (letter == ';') letter = ':';
                        if (letter == '\'') letter = '"';
                        if (letter == ',') letter = '<';
                        if (letter == '.') letter = '>';
                        if (letter == '/') letter = '?';
                        if (letter == '[') letter = '{';
                        if (letter == ']') letter = '}';
                    }

                    // Only listed characters are accepted, and the key field stops at 25
                    // characters, the ungrouped key length.
                    string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789;:,.'\"-_@!#$%^&*()<>?[]{}";
                    if (chars.IndexOf(letter) != -1 && (editIdx != 1 || n.Length < 25))
                        n += letter;

                    while (SDL.KeyPressed) SDL.Update();
                }
            }

            // Hover takes the Index of the option under the mouse, which is the value the switch
            // below dispatches on.
            Hover = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    Hover = option[i].Index;
            }

            // Remove mouse hilights
            if (!SDL.LeftButton) hilight = -1;

            // Process user clicks
            if (SDL.LeftButton && !SDL.OldLeftButton)
            {
                // Blocks until the button is released, so each click acts only once.
                while (SDL.LeftButton)
                    SDL.Update();

                int w = 335, h = 80;

                if (error > -1)
                {
                    error = -1;
                    errorMessage = "";
                }
                else
                {
                    // Hit box for the user field: from 85 pixels right of the box's left edge to
                    // its right edge, within the first 30-pixel row. The key field's test below is
                    // the same band moved down 40 pixels.
                    if (SDL.MouseX > OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + w / 2 && SDL.MouseY >= OptionsManager.Instance.Height / 2 - h / 2 && SDL.MouseY <= OptionsManager.Instance.Height / 2 - h / 2 + 30)
                    {
                        // Commits whichever field was being edited before the buffer switches to
                        // this one.
                        Update();
                        edit = true;
                        editIdx = 0;
                        n = username;

                        Social.DisconnectTwitter();
                    }
                    else if (SDL.MouseX > OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + w / 2 && SDL.MouseY >= OptionsManager.Instance.Height / 2 - h / 2 + 40 && SDL.MouseY <= OptionsManager.Instance.Height / 2 - h / 2 + 30 + 40)
                    {
                        Update();
                        edit = true;
                        editIdx = 1;
                        n = password;

                        Social.DisconnectTwitter();
                    }

                    switch (Hover)
                    {
                        // Case values are the option indices from CreateMenu: 0 quit, 3 free beta,
                        // 2 register, 4 pre-order.
                        case 0:
                            parent.RemoveAllStates();
                            break;
                        case 3:
                            TimeManager.Instance.IsBeta = true;

                            parent.RemoveState();
                            parent.AddState(new GameStateProfile(true), false);

                            CreateMenu();
                            break;
                        case 2:
                            if (Validate(username, password))
                            {
                                // Stores the user, the key and this machine's code, doubling
                                // single quotes so that each value stays one SQL string literal;
                                // this is the row ValidateDB reads on later launches.
                                DatabaseManager.Instance.ExecuteCommand("main", "insert into status values(null, '" + username.Replace("'", "''") + "', '" + password.Replace("'", "''") + "', '" + XOR(GetSerial(), "MACHINE_KEY_SALT_PLACEHOLDER").Replace("'", "''") + "')");
                                error = 0;
                                errorMessage = "Successfully registered!";
                            }
                            else
                            {
                                error = 1;
                                errorMessage = "Incorrect serial key entered.";
                            }
                            break;
                        case 4:
                            Game.Open("http://downloads.example/Downloads.html");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Render visuals
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // Later draws cover earlier ones, so the popup overlay dims everything drawn before
            // it.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            // Render background

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            OpenGL.DrawBox(0.0f, 0.0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour background = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour background2 = new Colour(0, 0.69f, 0.73f, 0);

            // ss is used only for its height, ss[1], which centres the labels vertically in the
            // 30-pixel rows.
            int[] ss = font.MeasureString("PLEASE REGISTER");
            DrawHeader("PLEASE REGISTER");

            // Render options
            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(Hover, ms);

            // Render box
            int w = 335, h = 80;
            // Each row is a 75-pixel label box plus a field box starting 10 pixels to its right;
            // the key row sits 40 pixels below the user row.
            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2, OptionsManager.Instance.Height / 2 - h / 2, OptionsManager.Instance.Width / 2 - w / 2 + 75, OptionsManager.Instance.Height / 2 - h / 2 + 30, background);
            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10, OptionsManager.Instance.Height / 2 - h / 2, OptionsManager.Instance.Width / 2 + w / 2 + 25, OptionsManager.Instance.Height / 2 - h / 2 + 30, background);

            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2, OptionsManager.Instance.Height / 2 - h / 2 + 40, OptionsManager.Instance.Width / 2 - w / 2 + 75, OptionsManager.Instance.Height / 2 - h / 2 + 40 + 30, background);
            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - w / 2 + 75 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 40, OptionsManager.Instance.Width / 2 + w / 2 + 25, OptionsManager.Instance.Height / 2 - h / 2 + 40 + 30, background);

            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            // Render labels
            DrawOutline(OptionsManager.Instance.Width / 2 - w / 2 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 15 + ss[1] / 2, "USER", Colour.White, font);
            DrawOutline(OptionsManager.Instance.Width / 2 - w / 2 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 40 + 15 + ss[1] / 2, "KEY", Colour.White, font);

            // Render combos

            string u = (editIdx == 0 ? n + (edit ? '\x000E'.ToString() : "") : username);
            // While the user field is being edited, the buffer is shown with character 0x0E
            // appended at the insertion point.
            ss = font.MeasureString(u);
            font.DrawString(OpenGL.Width / 2 - w / 2 + 75 + 10 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 15 + ss[1] / 2, u, 0);


            // The key is shown as five groups of five. It is padded with '~' to 25 characters,
            // then a dash is inserted at every sixth position. A 25-character string gets dashes
            // at indices 5, 11, 17 and 23, giving 29 characters.
            string p = (editIdx == 1 ? n : password);
            while (p.Length < 25) p += '~';
            for (int i = p.Length, j = 0; j < i; j++)
            {
                if ((j + 1) % 6 == 0) p = p.Insert(j, "-");
            }
            // While the key is being edited and has room left, the marker replaces the character
            // at the typing position. z skips one dash per five typed characters, so after 5
            // characters z is 6, the first slot past the first dash.
            if (editIdx == 1 && n.Length < 25)
            {
                int z = n.Length;
                z += n.Length / 5;
                p = p.Insert(z, '\x000E'.ToString());
                p = p.Remove(z+1, 1);
            }
            u = p;
            ss = font.MeasureString(u);
            font.DrawString(OpenGL.Width / 2 - w / 2 + 75 + 10 + 10, OptionsManager.Instance.Height / 2 - h / 2 + 40 + 15 + ss[1] / 2, p, 0);

            // Render popup box
            if (error != -1)
            {
                // The popup dims the whole screen and centres errorMessage in a band 50 pixels in
                // from each side.
                OpenGL.DrawBox(0.0f, 0.0f, (float)OpenGL.Width, (float)OpenGL.Height, black);

                ss = font.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, background);

                Gl.glColor3f(1, 1, 1);
                font.DrawString(OpenGL.Width / 2 - ss[0] / 2, OpenGL.Height / 2 + ss[1] / 2, errorMessage, 0);
            }

            Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);


            // Render popup box
            if (error > -1)
            {
                OpenGL.DrawBox(0.0f, 0.0f, (float)OpenGL.Width, (float)OpenGL.Height, black);

                ss = font.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, background);

                Gl.glColor3f(1, 1, 1);
                font.DrawString(OpenGL.Width / 2 - ss[0] / 2, OpenGL.Height / 2 + ss[1] / 2, errorMessage, 0);
            }
        }
    }
}
