/*
 * Runs the profile login or registration screen as one menu state, chosen by the constructor flag.
 * On the first input frame it checks the registration row stored in the local database. After
 * that, each frame reads typed text and clicks into the username and password fields and acts on
 * the bottom buttons, calling the web service to log in or register. The result of each action is
 * stored as an error code with a message. ProcessVisual shows that message as a pop-up, and the
 * next left click in ProcessInput either dismisses it or moves to another state.
 */
using System;
using System.Collections.Generic;
using System.Management;

using Tao.OpenGl;

using GameEngine.Database;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateProfileLogin : GameStateMenu
	{
		/// <summary>
		/// Bottom-row buttons; rebuilt by CreateMenu and enabled again at the start of each
		/// ProcessInput that gets past the pop-up check.
		/// </summary>
		private List<MenuOption> option = new List<MenuOption>();
		private int hilight;

		private Colour black = new Colour(0, 0, 0, 0.5f);

		/// <summary>
		/// edit is true while keystrokes go into editText; register selects the REGISTER layout,
		/// shows the password unmasked and enforces the minimum length.
		/// </summary>
		private bool edit, logging, connected, register;

		private string username = "", password = "";

		private bool first = true;
		private float angle = -1;
		private float dist = -1;

		/// <summary>
		/// Which field editText belongs to: 0 for username, 1 for password, -1 for none.
		/// </summary>
		private int editIdx = -1;
		private string editText = "", oldEditText = "";
		/// <summary>
		/// -1 means no pop-up. Other codes set here: 0 serial stored, 1 failure, 2 service
		/// unreachable, 10 registered online, 100 password too short. ProcessInput branches on 0, 1
		/// and 10 when the pop-up is clicked.
		/// </summary>
		private int error = -1;
		private string errorMessage = "";

		private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f), c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);

		/// <summary>
		/// Makes the first ProcessVisual call start the fade-in exactly once.
		/// </summary>
		public bool faded = true;
		private int fidx = -1;

		/// <summary>
		/// Output alphabet for XOR: each result character is one of these 36 symbols.
		/// </summary>
		private static string XOR_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		/// <summary>
		/// Both XOR inputs are padded or cut to this many characters, so every key it produces is
		/// exactly 25 characters long.
		/// </summary>
		private static int XOR_LENGTH = 25;
		private static int XOR_SUBLENGTH = 5;

		private DateTime lastAttempt = DateTime.Now;

        public GameStateProfileLogin(bool _register)
        {
			register = _register;

			hilight = -1;
			ao = true;
			// The username is taken from the active profile, so the caller must have an active
			// profile before it builds this state.
			username = GameObject.ProfileManager.Instance.ActiveProfile.Name;
			password = "";
			editText = "";
            fidx = -1;

			CreateMenu();
		}

		/// <summary>
		/// Returns the ProcessorId of the first Win32_Processor instance reported by WMI, or an
		/// empty string if there is none. The break means only that first instance is read.
		/// </summary>
		private string GetSerial()
		{
			string retVal = string.Empty;
			ManagementClass mc = new ManagementClass("win32_processor");
			ManagementObjectCollection moc = mc.GetInstances();

			foreach (ManagementObject mo in moc)
			{
				if (retVal == "")
				{
					retVal = mo.Properties["processorID"].Value.ToString();
					break;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Mixes two strings into a 25-character code. Each input is lengthened by repeating its
		/// own characters from the start, e.g. "abc" becomes "abcabcabc…", and then cut to 25. Each
		/// pair of character codes is XORed and taken modulo 36 to pick from XOR_CHARS, e.g. 'A'
		/// (65) ^ 'B' (66) = 3, which gives 'D'. An empty s1 throws because s1[0] does not exist.
		/// </summary>
		private static string XOR(string s1, string s2)
		{
			int index = 0;

			while (s1.Length < XOR_LENGTH)
			{
				s1 += s1[index];
				index++;

				if (index >= s1.Length)
					index = 0;
			}

			if (s1.Length > XOR_LENGTH)
				s1 = s1.Remove(XOR_LENGTH);

			while (s2.Length < XOR_LENGTH)
			{
				s2 += s2[index];
				index++;

				if (index >= s2.Length)
					index = 0;
			}

			if (s2.Length > XOR_LENGTH)
				s2 = s2.Remove(XOR_LENGTH);

			string a = string.Empty;

			for (int i = 0; i < s1.Length; i++)
			{
				int a1 = (int)s1[i];
				int a2 = (int)s2[i];

				int x1 = (a1 ^ a2) % XOR_CHARS.Length;

				a += XOR_CHARS[x1];
			}

			return a;
		}

		/// <summary>
		/// Produces the key that Validate accepts for this user name.
		/// </summary>
		public static string GenerateKey(string user)
		{
			return XOR(user, "<registration-key-secret>");
		}

        // check if valid key stored in db
        private bool ValidateDB()
        {
            // if registered return true
            if (GameInstance.IsRegistered)
                return true;

            // check if reg key in db
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main", "select * from status");
            // A null result and an empty status table are both treated as unregistered.
            if (result == null)
            {
                return false;
            }

            if (result.Count == 0)
            {
                return false;
            }

            // The first row holds the user name in column 1, the key in column 2 and the salted
            // processor code in column 3, in the layout written by the insert in ProcessInput case
            // 2.
            string _username = result[0][1].ToString();
            string _password = result[0][2].ToString();
            string serial = result[0][3].ToString();

            // Passes only if the stored key matches the stored name and the stored serial equals
            // this machine's processor ID mixed with the same salt that was used when the row was
            // saved.
            return Validate(_username, _password) && serial.CompareTo(XOR(GetSerial(), "<serial-salt-placeholder>")) == 0 || GameInstance.IsRegistered;
        }

		/// <summary>
		/// Empty input is rejected before XOR can run. The comparison ignores case, so a key typed
		/// in lower case still matches.
		/// </summary>
		private bool Validate(string username, string password)
		{
            if(username.Length == 0 || password.Length == 0)
                return false;

            string xor = XOR(username, "<registration-key-secret>");

            return xor.ToUpper().CompareTo(password.ToUpper()) == 0;
		}

		/// <summary>
		/// Lays out 100-pixel buttons 30 pixels high along the bottom edge, 105 pixels apart. In
		/// login mode sx starts at Width/2 − 155; with Width 800 that gives 245, 350 and 455, so
		/// the three buttons span 245 to 555 around the centre. Register mode has two buttons
		/// starting at Width/2 − 102. The numbers passed are the Index values that ProcessInput
		/// switches on: 3 login or register, 5 offline, 4 return.
		/// </summary>
		private void CreateMenu()
		{
            option = new List<MenuOption>();

            int sx = 0;

            if (!register)
            {
                sx = OpenGL.Width / 2 - 100 - 55;

                option.Add(new MenuOption(sx, OpenGL.Height - 30, sx + 100, OpenGL.Height - 1, "LOGIN", 3, false));
                sx += 105;

                option.Add(new MenuOption(sx, OpenGL.Height - 30, sx + 100, OpenGL.Height - 1, "OFFLINE", 5, false));
                sx += 105;

                option.Add(new MenuOption(sx, OpenGL.Height - 30, sx + 100, OpenGL.Height - 1, "RETURN", 4, false));
            }
            else
            {
                sx = OpenGL.Width / 2 - 100 - 2;

                option.Add(new MenuOption(sx, OpenGL.Height - 30, sx + 100, OpenGL.Height - 1, "REGISTER", 3, false));
                sx += 105;

                option.Add(new MenuOption(sx, OpenGL.Height - 30, sx + 100, OpenGL.Height - 1, "OFFLINE", 5, false));
            }
		}

		/// <summary>
		/// Commits any open edit into username or password, depending on editIdx, then closes
		/// editing. Clicks on the field boxes call it so that typed text is not lost when focus
		/// moves.
		/// </summary>
		private void Update()
		{
			if (editText.Length >= 0)
			{
				edit = false;
                if (editIdx == 0)
                    username = editText;
                else if (editIdx == 1)
                    password = editText;

				editIdx = -1;
				editText = "";
            }
		}

        public override void ProcessInput(float ms)
        {
            // ao is used as a first-frame flag, so the database check runs once per instance of
            // this state.
            if (ao)
            {
                ao = false;

                // check if username & password are stored, otherwise request input
                if (!ValidateDB())
                {
                    error = 1;
                    errorMessage = "You need to register the game to create an online profile.";
                    // Going online is turned off before the pop-up appears. Clicking it then leads
                    // to profile creation through error code 1.
                    GameObject.OptionsManager.Instance.Online = false;
                    return;
                }
            }

            // While a pop-up is shown, all other input is ignored. A left click acts on the code:
            // 0 and 1 replace this state with profile creation, 10 marks the profile logged in and
            // returns to the main menu, and any other code only clears the pop-up.
            if (error != -1)
            {
                // ok message pop-up and redirect to go to profile creation
                if (SDL.LeftButton)
                {
                    if (error == 0)
                    {
                        parent.RemoveState();
                        parent.AddState(new GameStateProfile(true), false);
                    }
                    else if (error == 1)
                    {
                        parent.RemoveState();
                        parent.AddState(new GameStateProfile(true), false);
                        return;
                    }
                    else if (error == 10)
                    {
                        GameObject.ProfileManager.Instance.LoggedIn = true;
                        ModalRenderFadeOut();

                        parent.RemoveAllStates();
                        parent.AddState(new GameStateMainMenu(), false);
                    }

                    error = -1;
                }

                return;
            }

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Disabled = false;
            }

			if (edit)
			{
                // Enter commits the text into whichever field is being edited. The wait loop holds
                // until every key is released, so one press is not read again on the next frame.
                if (SDL.Key(Tao.Sdl.Sdl.SDLK_RETURN) && editText.Length >= 0)
                {
                    edit = false;

                    if (editIdx == 0)
                        username = editText;
                    else
                        password = editText;

                    editIdx = -1;

                    while (SDL.KeyPressed)
                        SDL.Update();
                }
                else if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                {
                    if (editText.Length > 0)
                        editText = editText.Remove(editText.Length - 1);

                    // Each backspace press removes exactly one character, because the loop waits
                    // until the key is up.
                    while (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
                        SDL.Update();
                }
                else
                {
                    char ch = (char)SDL.KeyPress;

                    // With Shift held, letters become upper case and the digit and punctuation
                    // keys are mapped to their shifted symbols by hand before the
                    // allowed-character filter runs.
                    if (SDL.Key(Tao.Sdl.Sdl.SDLK_LSHIFT) || SDL.Key(Tao.Sdl.Sdl.SDLK_RSHIFT))
                    {
                        if (ch >= 'a' && ch <= 'z')
                        {
                            ch = ch.ToString().ToUpper()[0];
                        }

                        if (ch == '-')
                            ch = '_';
                        if (ch == '1')
                            ch = '!';
                        if (ch == '2')
                            ch = '@';
                        if (ch == '3')
                            ch = '#';
                        if (ch == '4')
                            ch = '$';
                        if (ch == '5')
                            ch = '%';
                        if (ch == '6')
                            ch = '^';
                        if (ch == '7')
                            ch = '&';
                        if (ch == '8')
                            ch = '*';
                        if (ch == '9')
                            ch = '(';
                        if (ch == '0')
                            ch = ')';
                        if (ch == '8')
                            ch = '*';
                        if (ch == ';')
                            ch = ':';
                        if (ch == '\'')
                            ch = '"';
                        if (ch == ',')
                            ch = '<';
                        if (ch == '.')
                            ch = '>';
                        if (ch == '/')
                            ch = '?';
                        if (ch == '[')
                            ch = '{';
                        if (ch == ']')
                            ch = '}';
                    }

                    string allowed = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789;:,.'\"-_@!#$%^&*()<>?[]{}";

                    // Only characters in the allowed set are added. The password field stops
                    // growing at 25 characters, while the username field has no cap here.
                    if (allowed.IndexOf(ch) >= 0 && !(editIdx == 1 && editText.Length >= 25))
                        editText += ch;

                    while (SDL.KeyPressed)
                        SDL.Update();
                }
			}

			// selection is the Index of the button under the cursor, or -1 if there is none.
			selection = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					selection = option[i].Index;
				}
			}

			if (!SDL.LeftButton)
				hilight = -1;

			// Acts only on a fresh press. It then waits for release so the click is handled once.
			if (SDL.LeftButton && !SDL.OldLeftButton)
			{
				while (SDL.LeftButton)
					SDL.Update();
                // bw and bh are the size of the two-row field block centred on screen;
                // ProcessVisual uses the same values to draw it.
                int bw = 335;
                int bh = 80;

                // This click happens when the pop-up was shown in ProcessVisual but the earlier
                // error check did not catch it, so the click only closes it.
                if (error > -1)
                {
                    error = -1;
                    errorMessage = "";
                    return;
                }
                // The upper field box, the username row, only commits any pending edit.
                if (SDL.MouseX > GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75 + 10 &&
                    SDL.MouseX <= GameObject.OptionsManager.Instance.Width / 2 + bw / 2 &&
                    SDL.MouseY >= GameObject.OptionsManager.Instance.Height / 2 - bh / 2 &&
                    SDL.MouseY <= GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 30)
                {
                    Update();
                }
                else if (SDL.MouseX > GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75 + 10 &&
                         SDL.MouseX <= GameObject.OptionsManager.Instance.Width / 2 + bw / 2 &&
                         SDL.MouseY >= GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40 &&
                         SDL.MouseY <= GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 30 + 40)
                {
                    Update();
                    edit = true;
                    editIdx = 1;

                    editText = password;
                }

				switch (selection)
				{
                    // OFFLINE: leaves the profile logged out and clears the state stack to the
                    // main menu.
                    case 5:
                        GameObject.ProfileManager.Instance.LoggedIn = false;

                        ModalRenderFadeOut();

                        parent.RemoveAllStates();
                        parent.AddState(new GameStateMainMenu(), false);
                        break;
                    case 4:
                        ModalRenderFadeOut();

						parent.RemoveAllStates();
						parent.AddState(new GameStateProfile(false), false);
						break;
					// LOGIN or REGISTER: a password still being typed is committed first, so the
					// click uses what is on screen.
					case 3:
                        if (edit && editIdx == 1)
                            password = editText;

                        // With an 8-character minimum, "secret1" (7 characters) is refused before
                        // the service is contacted.
                        if (register && password.Length < 8)
                        {
                            error = 100;
                            errorMessage = "Password needs to be at least 8 characters long.";
                            break;
                        }

                        Service.Service service = new Service.Service();

                        try
                        {
                            if (register)
                            {
                                if (!service.RegisterProfile(username, "", password))
                                {
                                    error = 1;
                                    errorMessage = "Error registering profile.";
                                    service.Dispose();
                                }
                                else
                                {
                                    error = 10;
                                    errorMessage = "Successfully registered [" + username + "]";
                                }
                            }
                            else
                            {
                                // A login always checks the active profile's name, not the
                                // username field.
                                if (!service.ValidateProfilePassword(GameObject.ProfileManager.Instance.ActiveProfile.Name, password))
                                {
                                    error = 1;
                                    errorMessage = "Invalid username or password.";
                                    service.Dispose();
                                }
                                else
                                {
                                    GameObject.ProfileManager.Instance.LoggedIn = true;
                                    ModalRenderFadeOut();

                                    parent.RemoveAllStates();
                                    parent.AddState(new GameStateMainMenu(), false);

                                    service.Dispose();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            error = 2;
                            errorMessage = "No internet connection.";
                        }
						break;
					case 2:
                        // Stores the name, the key and the salted processor code in the layout
                        // that ValidateDB reads back. Single quotes are doubled so that they stay
                        // inside the SQL string literals.
                        if (Validate(username, password))
                        {
                            DatabaseManager.Instance.ExecuteCommand("main", "insert into status values(null, '" + username.Replace("'", "''") + "', '" + password.Replace("'", "''") + "', '" + XOR(GetSerial(), "<serial-salt-placeholder>") + "')");
                            error = 0;
                            errorMessage = "Successfully registered!";
                        }
                        else
                        {
                            error = 1;
                            errorMessage = "Incorrect serial key entered.";
                        }
						break;
				}
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// Draws a white backdrop, the logo scaled to 833×644 around the centre and a darkening
			// overlay, with the header and buttons on top.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1, 1, 1);

			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			Resources.Fonts.Font fnt = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour buttonColour = new Colour(0.05f, 0.31f, 0.38f, 0.60f);
            Colour buttonColour2 = new Colour(0, (float)0xB0 / (float)0xFF, (float)0xBA / (float)0xFF, 0f);

			// Only the height s[1] of this measurement is used, to centre the labels vertically in
			// their boxes.
			int[] s = fnt.MeasureString("PLEASE REGISTER");

            if (register)
                DrawHeader("PROFILE REGISTER");
            else
                DrawHeader("PROFILE LOGIN");

            Gl.glColor4f(1, 1, 1, 1);

			for (int i = 0; i < option.Count; i++)
			{
                option[i].Draw(selection, ms);
			}

            int bw = 335;
            int bh = 80;

            // Four boxes in two rows 40 pixels apart: a 75-pixel label column and a wider field
            // column that starts 10 pixels to its right.
            OpenGL.DrawButton(GameObject.OptionsManager.Instance.Width / 2 - bw / 2, GameObject.OptionsManager.Instance.Height / 2 - bh / 2, GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 30, buttonColour);
            Gl.glColor3f(0.75f, 0.75f, 0.75f);
            OpenGL.DrawButton(GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75 + 10, GameObject.OptionsManager.Instance.Height / 2 - bh / 2, GameObject.OptionsManager.Instance.Width / 2 + bw / 2 + 25, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 30, buttonColour);
            OpenGL.DrawButton(GameObject.OptionsManager.Instance.Width / 2 - bw / 2, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40, GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40 + 30, buttonColour);
            OpenGL.DrawButton(GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 75 + 10, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40, GameObject.OptionsManager.Instance.Width / 2 + bw / 2 + 25, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40 + 30, buttonColour);

            Gl.glColor4f(1, 1, 1, 1);

            DrawOutline(GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 5, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 15 + s[1] / 2, "USER", Colour.White, fnt);
            DrawOutline(GameObject.OptionsManager.Instance.Width / 2 - bw / 2 + 5, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40 + 15 + s[1] / 2, "PWD", Colour.White, fnt);

            string p;

            // While editing, character 14 is added after the text being edited. Otherwise the
            // saved username is shown.
            if (editIdx == 0)
                p = editText + (edit ? ((char)14).ToString() : "");
            else
                p = username;

            s = fnt.MeasureString(p);
            fnt.DrawString(OpenGL.Width / 2 - bw / 2 + 75 + 10 + 10, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 15 + s[1] / 2, p, 0);

            p = (editIdx == 1 ? editText : password);

            string pd = "";

            // Registration shows the password as typed, while login replaces each character with
            // an asterisk.
            if (register)
                pd = p;
            else
                for (int i = 0; i < p.Length; i++)
                    pd += "*";

            pd = pd + (edit ? ((char)14).ToString() : "");

            s = fnt.MeasureString(pd);

            fnt.DrawString(OpenGL.Width / 2 - bw / 2 + 75 + 10 + 10, GameObject.OptionsManager.Instance.Height / 2 - bh / 2 + 40 + 15 + s[1] / 2, pd, 0);


            // The pop-up dims the whole screen and centres errorMessage in a full-width bar.
            if (error != -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                s = fnt.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, buttonColour);
                Gl.glColor3f(1, 1, 1);
                fnt.DrawString(OpenGL.Width / 2 - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, errorMessage, 0);
            }

            Gl.glColor4f(1, 1, 1, 1);
            // The mouse cursor sprite is drawn after the form so it appears over it.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (error > -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                s = fnt.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, buttonColour);
                Gl.glColor3f(1, 1, 1);
                fnt.DrawString(OpenGL.Width / 2 - s[0] / 2, OpenGL.Height / 2 + s[1] / 2, errorMessage, 0);
            }

            if (faded)
            {
                faded = false;
                ModalRenderFadeIn();
            }
		}
	}
}
