/*
 * Drives the profile-selection screen: it lists the stored local profiles in a scrollable panel,
 * lets the player type a new name, and offers toggle-online, PLAY, CREATE, ERASE and QUIT buttons.
 * CreateMenu rebuilds the buttons and the visible rows from the fields selected, username and
 * start, so every input handler that changes one of them calls it afterwards. ProcessInput handles
 * the edit box, row clicks and button clicks. On PLAY or CREATE it makes the chosen profile
 * active, may replay shared stat files, and replaces the whole state stack with either the main
 * menu or the login screen. ProcessVisual draws the screen, the scroll bar and any error overlay.
 */
namespace Cricket.Main
{
    using Cricket.Main.GameObject;
    using Resources.Fonts;
    using Resources.Sprites;
    using Cricket.Service;
    using Tao.OpenGl;
    using System;
    using System.Collections.Generic;
    using System.Management;
    using global::Utility.Graphics;
    using global::Utility.Input;
    using System.Data.SQLite;
    using GameEngine.Database;
    using global::System.IO;

    public class GameStateProfile : GameStateMenu
    {
        /// <summary>
        /// Set to -1 in the constructor and on several input paths.
        /// </summary>
        private int hilight;
        /// <summary>
        /// True while keystrokes go into the name field rather than to the buttons.
        /// </summary>
        private bool edit;
        /// <summary>
        /// Buttons for the current frame, rebuilt from scratch by every CreateMenu call.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        private Colour black = new Colour(0f, 0f, 0f, 0.25f);
        private bool logging;
        private bool connected;
        private string username = "";
        private MenuTrackBar bar;
        /// <summary>
        /// Index into ProfileManager.Instance.ProfileList of the first profile shown in the panel;
        /// changed by the arrow buttons and by the scroll bar.
        /// </summary>
        private int start;
        private bool first = true;
        private float angle = -1f;
        private float dist = -1f;
        /// <summary>
        /// Only the rows currently visible, so row i here is profile start + i in the profile list.
        /// </summary>
        private List<MenuList> list;
        /// <summary>
        /// Row under the mouse in the current input pass, or -1.
        /// </summary>
        private int lidx;
        /// <summary>
        /// 0 while the name field is being edited, -1 otherwise.
        /// </summary>
        private int editIdx = -1;
        /// <summary>
        /// Text shown in the name field; each accepted keystroke is also copied into username.
        /// </summary>
        private string n = "";
        private string oldN = "";
        /// <summary>
        /// -1 means no error overlay; any other value blocks normal input until the next left
        /// click.
        /// </summary>
        private int error = -1;
        private string errorMessage = "";
        private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);
        private Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);
        private int fidx = -1;
        private DateTime lastAttempt = DateTime.Now;
        /// <summary>
        /// Name of the chosen profile, or "-1" when none is chosen; CreateMenu marks the row whose
        /// text equals it.
        /// </summary>
        private string selected = "-1";
        /// <summary>
        /// Public so another state can request a fade-in; ProcessVisual clears it after starting
        /// the fade once.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// With autoSet, the last used profile is preselected, and ao makes the first ProcessInput
        /// call continue with that profile without a click.
        /// </summary>
        public GameStateProfile(bool autoSet = true)
        {
            hilight = -1;
            ao = true;
            username = "";
            n = "NEW PROFILE";
            fidx = -1;

            // A null or empty LastProfile leaves selected at "-1" and username empty, so nothing
            // is preselected.
            if (autoSet && OptionsManager.Instance.LastProfile != null && OptionsManager.Instance.LastProfile.Length > 0)
            {
                selected = OptionsManager.Instance.LastProfile;
                username = selected;
            }

            CreateMenu();
        }

        /// <summary>
        /// Reads the processorID property of the first instance returned by the WMI win32_processor
        /// class and returns it as a string; returns an empty string if WMI returns no instances.
        /// </summary>
        private string GetSerial()
        {
            String serial = String.Empty;

            //Get the serialnumber from the processor
            ManagementClass managClass = new ManagementClass("win32_processor");
            ManagementObjectCollection managCollec = managClass.GetInstances();

            foreach (ManagementObject managObj in managCollec)
            {
                if (serial == "")
                {
                    serial = managObj.Properties["processorID"].Value.ToString();
                    break;
                }
            }
            return serial;
        }

        /// <summary>
        /// Rebuilds the button row and the visible profile rows from the current online flag,
        /// selected, username and start, so it must run after any of these changes.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();

            // An unregistered game is forced offline before the ONLINE/OFFLINE button label is
            // chosen.
            if (!GameInstance.IsRegistered)
            {
                OptionsManager.Instance.Online = false;
            }

            // Although named startY, this is the left x of the first button: five buttons 100 wide
            // at a 105 step span Width/2-260 to Width/2+260, for example 140 to 660 on an 800-wide
            // window.
            int startY = OpenGL.Width / 2 - 260;

            // Each button carries the index that ProcessInput switches on: 10 toggles online mode,
            // 0 plays, 1 creates, 4 erases and 5 quits; the last argument is true when the game is
            // unregistered.
            option.Add(new MenuOption(startY, OpenGL.Height - 30, startY + 100, OpenGL.Height - 1, OptionsManager.Instance.Online ? "ONLINE" : "OFFLINE", 10, !GameInstance.IsRegistered));
            startY += 105;
            // The last argument is true when selected names no stored profile, which also covers
            // the "-1" sentinel unless a profile has that name.
            option.Add(new MenuOption(startY, OpenGL.Height - 30, startY + 100, OpenGL.Height - 1, "PLAY", 0, !ProfileManager.Instance.Find(selected)));
            startY += 105;
            // The last argument is true when no name is typed, or when offline and a local profile
            // with that name already exists.
            option.Add(new MenuOption(startY, OpenGL.Height - 30, startY + 100, OpenGL.Height - 1, "CREATE", 1, username.Length == 0 || (!OptionsManager.Instance.Online && ProfileManager.Instance.Find(username))));
            startY += 105;
            option.Add(new MenuOption(startY, OpenGL.Height - 30, startY + 100, OpenGL.Height - 1, "ERASE", 4, !ProfileManager.Instance.Find(selected)));
            startY += 105;
            option.Add(new MenuOption(startY, OpenGL.Height - 30, startY + 100, OpenGL.Height - 1, "QUIT", 5, false));

            // Scroll arrows at the right edge of the panel, indices 2 (up) and 3 (down), 24 pixels
            // wide around x = Width - 40.
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 110, OpenGL.Width - 40 + 12, 135, 2, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 60 - 25, OpenGL.Width - 40 + 12, OpenGL.Height - 60, 3, false, "gui", "gui", "down"));

            list = new List<MenuList>();

            int startX = 0;

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] dim = font.MeasureString("P");
            // Number of rows that fit in the panel, each the font height plus 10; for example a
            // 600-high window with a 16-pixel glyph gives (600-160)/26 = 16 rows.
            int boxes = (OpenGL.Height - 60 - 100) / (dim[1] + 10);
            
            for (var i = 0; i < ProfileManager.Instance.ProfileList.Count; i++)
            {
                // Only profiles start through start+boxes-1 get rows; startX counts the rows made
                // so far and sets each row's y, which starts at 108.
                if (i >= start && i < start + boxes)
                {
                    string str = ProfileManager.Instance.ProfileList[i].Name;
                    int[] dim2 = font.MeasureString(str);
                    // Each row runs from x = 35 to Width - 60 and stops 2 pixels short of the next
                    // row's top, leaving a gap between rows.
                    MenuList ml = new MenuList(35, 108 + (startX) * (dim[1] + 10), OpenGL.Width - 60, 108 + (startX + 1) * (dim[1] + 10) - 2, str, startX);
                    ml.Center = false;

                    // Selection is restored by name, so at most the one row whose text equals
                    // selected is marked after a rebuild.
                    if (str.CompareTo(selected) == 0)
                        ml.Selected = true;

                    list.Add(ml);
                    startX++;
                }
            }
        }
        
        /// <summary>
        /// Given to GameStateDialog as the decline action; it takes no action of its own.
        /// </summary>
        public void ProcessNo()
        {
        }

        /// <summary>
        /// Confirm action of the warning dialogs and the offline PLAY action: activates the profile
        /// named by selected, remembers it in options.ini, optionally replays shared stat files,
        /// and replaces every state with the main menu.
        /// </summary>
        public void ProcessYes()
        {
            // Fades out before the state stack is replaced at the end of this method.
            ModalRenderFadeOut(120);

            // The first profile whose name matches exactly wins; if none matches, ActiveProfile
            // keeps whatever value it already had.
            for (var i = 0; i < ProfileManager.Instance.ProfileList.Count; i++)
            {
                if (ProfileManager.Instance.ProfileList[i].Name.CompareTo(selected) == 0)
                {
                    ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList[i];
                    break;
                }
            }

            OptionsManager.Instance.LastProfile = selected;
            OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
            ProfileManager.Instance.LoggedIn = false;
            // LoggedIn is cleared before Recreate is called with the active profile's name.
            ProfileManager.Instance.Recreate(ProfileManager.Instance.ActiveProfile.Name);
            // Shared stat files are replayed only when the ShareStats option is on; the same loop
            // appears three more times in ProcessInput.
            if (OptionsManager.Instance.ShareStats)
            {
                try
                {
                    List<string> files = Game.ListFiles();
                    int c = 0;
                    int L = files.Count;

                    foreach (string str in files)
                    {

                        // Takes the text after the last '/' and before the first '-' as the owning
                        // profile name; for example "dir/p1-stats.txt" gives "p1".
                        string tmpstr = str.Substring(str.LastIndexOf("/") + 1);
                        string pr = tmpstr.Split('-')[0];

                        // Files owned by the active profile are skipped, so only other profiles'
                        // stat files are replayed.
                        if (ProfileManager.Instance.ActiveProfile != null && pr != ProfileManager.Instance.ActiveProfile.Name)
                        {
                            string fil = Game.GetFilename(str);
                            // The processed list is re-read for each file, so names added by
                            // earlier iterations are seen because share.idx is rewritten after
                            // each file.
                            List<string> processed = Game.GetProcessedShare();


                            // A file already named in the processed list is not fetched or
                            // executed again; for a new file, each line goes to
                            // GameInstance.ExecuteShared in order.
                            if (!processed.Contains(fil))
                            {
                                Game.UpdateBar(c, L, "Processing shared folder");
                                Game.GetFile(str);
                                string[] lines = File.ReadAllLines(fil);

                                for (int i = 0; i < lines.Length; i++)
                                {
                                    GameInstance.ExecuteShared(lines[i]);
                                }
                                processed.Add(fil);
                                // share.idx is rewritten after every processed file, so an
                                // exception later in the loop does not lose the record of files
                                // already replayed.
                                File.WriteAllLines("share.idx", processed.ToArray());
                            }

                            // Runs whether or not this file was processed this time; File.Delete
                            // does not throw when the local copy does not exist.
                            File.Delete(fil);

                        }

                        // Counts every listed file, including the ones skipped, so the progress
                        // bar reaches the total file count.
                        c++;
                    }
                }
                catch (Exception e)
                {
                    // Any exception stops the remaining files but is only printed, and the state
                    // change below still happens.
                    Console.WriteLine(e.Message);
                }
            }
            // Clearing all states first means the new state becomes the only one on the stack.
            parent.RemoveAllStates();
            parent.AddState(new GameStateMainMenu(), false);
        }

        /// <summary>
        /// Handles one input pass: the one-time automatic continue, the error overlay, the edit
        /// box, and then row and button clicks; most branches return early so only one of them acts
        /// per call.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // ao is set by the constructor; ao is cleared before the loop, so the automatic
            // continue is tried at most once, and only if CreateMenu marked a row as matching the
            // last profile.
            if (ao)
            {
                ao = false;
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i].Selected)
                    {
                        // Offline, this repeats ProcessYes without the fade and goes straight to
                        // the main menu.
                        if (!OptionsManager.Instance.Online)
                        {
                            for (var j = 0; j < ProfileManager.Instance.ProfileList.Count; j++)
                            {
                                if (ProfileManager.Instance.ProfileList[j].Name.CompareTo(selected) == 0)
                                {
                                    ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList[j];
                                    break;
                                }
                            }

                            OptionsManager.Instance.LastProfile = selected;
                            OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            ProfileManager.Instance.LoggedIn = false;
                            ProfileManager.Instance.Recreate(ProfileManager.Instance.ActiveProfile.Name);
                            if (OptionsManager.Instance.ShareStats)
                            {
                                try
                                {
                                    List<string> files = Game.ListFiles();
                                    int c = 0;
                                    int L = files.Count;

                                    foreach (string str in files)
                                    {
                                        string tmpstr = str.Substring(str.LastIndexOf("/") + 1);
                                        string pr = tmpstr.Split('-')[0];

                                        if (ProfileManager.Instance.ActiveProfile != null && pr != ProfileManager.Instance.ActiveProfile.Name)
                                        {
                                            string fil = Game.GetFilename(str);
                                            List<string> processed = Game.GetProcessedShare();


                                            if (!processed.Contains(fil))
                                            {
                                                Game.UpdateBar(c, L, "Processing shared folder");
                                                Game.GetFile(str);
                                                string[] lines = File.ReadAllLines(fil);

                                                for (int j = 0; j < lines.Length; j++)
                                                {
                                                    GameInstance.ExecuteShared(lines[j]);
                                                }
                                                processed.Add(fil);
                                                File.WriteAllLines("share.idx", processed.ToArray());
                                            }

                                            File.Delete(fil);

                                        }

                                        c++;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message);
                                }
                            }
                            parent.RemoveAllStates();
                            parent.AddState(new GameStateMainMenu(), false);
                        }
                        else
                        {
                            // Online, the server is asked whether the profile exists; a missing
                            // profile or any exception shows a dialog whose confirm action is
                            // ProcessYes, and this pass ends.
                            try
                            {
                                Service ser = new Service();
                                if (!ser.DoesProfileExist(selected))
                                {
                                    GameStateDialog gd = new GameStateDialog("WARNING!", "That user doesn't exist. You won't be able to use the online features. Proceed?", ProcessYes, ProcessNo);
                                    gd.Parent = Parent;
                                    parent.State.Push(gd);

                                    ser.Dispose();
                                    return;
                                }
                                ser.Dispose();
                            }
                            catch (Exception)
                            {
                                // Any exception from Service, including its construction, lands
                                // here and pushes the same kind of dialog with a different
                                // message.
                                GameStateDialog gd = new GameStateDialog("WARNING!", "No internet connection. You won't be able to use the online features. Proceed?", ProcessYes, ProcessNo);
                                gd.Parent = Parent;
                                parent.State.Push(gd);


                                return;
                            }

                            // The profile exists online, so it is activated the same way as
                            // offline but ends on the login screen instead of the main menu.
                            for (var j = 0; j < ProfileManager.Instance.ProfileList.Count; j++)
                            {
                                if (ProfileManager.Instance.ProfileList[j].Name.CompareTo(selected) == 0)
                                {
                                    ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList[j];
                                    break;
                                }
                            }

                            OptionsManager.Instance.LastProfile = selected;
                            OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            ProfileManager.Instance.LoggedIn = false;
                            ProfileManager.Instance.Recreate(ProfileManager.Instance.ActiveProfile.Name);
                            if (OptionsManager.Instance.ShareStats)
                            {
                                try
                                {
                                    List<string> files = Game.ListFiles();
                                    int c = 0;
                                    int L = files.Count;

                                    foreach (string str in files)
                                    {
                                        string tmpstr = str.Substring(str.LastIndexOf("/") + 1);
                                        string pr = tmpstr.Split('-')[0];

                                        if (ProfileManager.Instance.ActiveProfile != null && pr != ProfileManager.Instance.ActiveProfile.Name)
                                        {
                                            string fil = Game.GetFilename(str);
                                            List<string> processed = Game.GetProcessedShare();


                                            if (!processed.Contains(fil))
                                            {
                                                Game.UpdateBar(c, L, "Processing shared folder");
                                                Game.GetFile(str);
                                                string[] lines = File.ReadAllLines(fil);

                                                for (int j = 0; j < lines.Length; j++)
                                                {
                                                    GameInstance.ExecuteShared(lines[j]);
                                                }
                                                processed.Add(fil);
                                                File.WriteAllLines("share.idx", processed.ToArray());
                                            }

                                            File.Delete(fil);

                                        }

                                        c++;
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message);
                                }
                            }
                            parent.RemoveAllStates();
                            // The online path hands over to GameStateProfileLogin with false,
                            // while CREATE online passes true.
                            parent.AddState(new GameStateProfileLogin(false), false);
                        }
                        return;
                    }
                }
            }

            // While an error is shown, all other input is ignored; a left click clears it, and
            // code 0 also replaces this state with the title screen.
            if (error != -1)
            {
                if (SDL.LeftButton)
                {
                    if (error == 0)
                    {
                        parent.RemoveState();
                        parent.AddState(new GameStateTitle(), false);
                    }
                    error = -1;
                }
                return;
            }

            // Edit mode returns after each handled key, so a single pass never both types and
            // clicks a button.
            if (edit)
            {
                hilight = -1;
                // Key 13 ends editing and copies n into username when editIdx is 0; waiting until
                // no key is pressed stops the same press from being read again next pass.
                if (SDL.Key(13) && n.Length >= 0)
                {
                    edit = false;
                    if (editIdx == 0)
                    {
                        username = n;
                    }

                    editIdx = -1;

                    while (SDL.KeyPressed)
                    {
                        SDL.Update();
                    }
                    CreateMenu();
                    return;
                }
                // Key 8 removes the last character if there is one, then waits for the key to be
                // released so one press deletes one character.
                if (SDL.Key(8))
                {
                    if (n.Length > 0)
                    {
                        n = n.Remove(n.Length - 1);
                    }
                    username = n;

                    while (SDL.Key(8))
                    {
                        SDL.Update();
                    }
                    CreateMenu();
                    return;
                }

                // Any other pressed key is read once, mapped, and appended only if it is in the
                // allowed set below.
                if (SDL.KeyPressed)
                {
                    char key = (char)SDL.KeyPress;
                    // While key 303 or 304 is down, lower-case letters become upper case and each
                    // listed character becomes its paired one, for example '-' becomes '_' and '1'
                    // becomes '!'.
                    if (SDL.Key(303) || SDL.Key(304))
                    {
                        if (key >= 'a' && key <= 'z')
                            key = key.ToString().ToUpper()[0];
                        if (key == '-')
                            key = '_';
                        if (key == '1')
                            key = '!';
                        if (key == '2')
                            key = '@';
                        if (key == '3')
                            key = '#';
                        if (key == '4')
                            key = '$';
                        if (key == '5')
                            key = '%';
                        if (key == '6')
                            key = '^';
                        if (key == '7')
                            key = '&';
                        if (key == '8')
                            key = '*';
                        if (key == '9')
                            key = '(';
                        if (key == '0')
                            key = ')';
                        if (key == '8')
                            key = '*';
                        if (key == ';')
                            key = ':';
                        if (key == '\'')
                            key = '"';
                        if (key == ',')
                            key = '<';
                        if (key == '.')
                            key = '>';
                        if (key == '/')
                            key = '?';
                        if (key == '[')
                            key = '{';
                        if (key == ']')
                            key = '}';
                    }

                    // Only letters, digits and '_' are kept, so most paired characters such as '!'
                    // are dropped, while upper-case letters and '_' pass.
                    string lchar = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_";
                    if (lchar.IndexOf(key) != -1)
                    {
                        if (editIdx != 1 || n.Length < 25)
                        {
                            n += key.ToString();
                        }
                    }

                    // username follows n on every key, so CREATE uses the typed text even before
                    // key 13 ends editing.
                    username = n;

                    while (SDL.KeyPressed)
                    {
                        SDL.Update();
                    }

                    CreateMenu();
                    return;
                }
            }

            {
                // aq keeps the index of the last button under the mouse, because the loop does not
                // stop at the first match; ProcessVisual also passes aq to each button's Draw.
                aq = -1;

                for (var i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        aq = option[i].Index;
                    }
                }

                lidx = -1;
                // The first row under the mouse wins; lidx is a position in the visible list, not
                // in the profile list.
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        lidx = i;
                        break;
                    }
                }
                // Clicking a row toggles it: selecting sets both selected and username to its
                // text, and deselecting resets them to "-1" and an empty name.
                if (SDL.LeftButton && lidx != -1)
                {
                    // This loop ends only when the button is up, so the button-click check below
                    // does not also fire for this click.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    list[lidx].Selected = !list[lidx].Selected;

                    if (list[lidx].Selected)
                    {
                        selected = list[lidx].Text;
                        username = selected;
                    }
                    else
                    {
                        selected = "-1";
                        username = "";
                    }
                    // The rebuild marks rows only by name, so choosing a new row clears the
                    // previous row's mark.
                    CreateMenu();
                }

                if (!SDL.LeftButton)
                {
                    hilight = -1;
                }

                // Acts once per press; the later switch uses aq as computed before the wait for
                // release.
                if (SDL.LeftButton && !SDL.OldLeftButton)
                {
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }


                    int asz = 335;
                    if (error > -1)
                    {
                        error = -1;
                        errorMessage = "";
                        return;
                    }

                    // The name field spans 167 pixels either side of the window centre and y from
                    // 50 to 80, the same box ProcessVisual draws; clicking it starts editing with
                    // an empty name.
                    if (SDL.MouseX >OptionsManager.Instance.Width / 2 - asz / 2 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + asz / 2 && SDL.MouseY >=50 && SDL.MouseY <= 80)
                    {
                        edit = true;
                        editIdx = 0;
                        n = "";
                        Social.DisconnectTwitter();
                    }

                    // aq is -1 when no button was under the mouse, and then no case runs.
                    switch (aq)
                    {
                        // Toggles online mode, saves it, and rebuilds so the button label and the
                        // CREATE flag change with it.
                        case 10:
                            OptionsManager.Instance.Online = !OptionsManager.Instance.Online;
                            OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                            CreateMenu();
                            return;
                        case 0:
                            // Offline PLAY goes through ProcessYes, which includes the fade and
                            // the shared-stats replay.
                            if (!OptionsManager.Instance.Online)
                            {
                                ProcessYes();
                            }
                            else
                            {
                                try
                                {
                                    // Online PLAY checks the profile on the server first; a
                                    // missing profile or any exception shows a dialog, and
                                    // confirming it leads to ProcessYes and the main menu rather
                                    // than the login screen.
                                    Service ser = new Service();
                                    if (!ser.DoesProfileExist(selected))
                                    {
                                        GameStateDialog gd = new GameStateDialog("WARNING!", "That user doesn't exist. You won't be able to use the online features. Proceed?", ProcessYes, ProcessNo);
                                        gd.Parent = Parent;
                                        parent.State.Push(gd);

                                        ser.Dispose();
                                        return;
                                    }
                                    ser.Dispose();
                                }
                                catch (Exception)
                                {
                                    GameStateDialog gd = new GameStateDialog("WARNING!", "No internet connection. You won't be able to use the online features. Proceed?", ProcessYes, ProcessNo);
                                    gd.Parent = Parent;
                                    parent.State.Push(gd);


                                    return;
                                }

                                for (var i = 0; i < ProfileManager.Instance.ProfileList.Count; i++)
                                {
                                    if (ProfileManager.Instance.ProfileList[i].Name.CompareTo(selected) == 0)
                                    {
                                        ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList[i];
                                        break;
                                    }
                                }

                                OptionsManager.Instance.LastProfile = selected;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                ProfileManager.Instance.LoggedIn = false;
                                ProfileManager.Instance.Recreate(ProfileManager.Instance.ActiveProfile.Name);
                                // Unlike the automatic continue, a clicked online PLAY fades out
                                // and does not replay shared stat files before opening the login
                                // screen.
                                ModalRenderFadeOut(120);
                                parent.RemoveAllStates();
                                parent.AddState(new GameStateProfileLogin(false), false);
                            }
                            return;
                        case 1:
                            // New is called before the online checks, so its result only decides
                            // the offline outcome; online creation continues even when it returns
                            // false.
                            bool valid = ProfileManager.Instance.New(username);

                            if (valid || OptionsManager.Instance.Online)
                            {
                                if (OptionsManager.Instance.Online)
                                {
                                    try
                                    {
                                        Service ser = new Service();
                                        // A name that is taken online sets error 2 and stays on
                                        // this screen.
                                        if (!ser.IsProfileAvailable(username))
                                        {
                                            error = 2;
                                            errorMessage = "User [" + username + "] already exists online.";
                                            ser.Dispose();
                                            CreateMenu();
                                            return;
                                        }

                                        // A failed online creation sets error 4 but still
                                        // continues to the login screen below.
                                        if (!ser.CreateProfile(username))
                                        {
                                            error = 4;
                                            errorMessage = "Error creating online profile. You won't be able to use the online features.";
                                            ser.Dispose();
                                        }
                                        else
                                        {
                                            ser.Dispose();
                                        }

                                        // The first local profile whose name matches username
                                        // becomes active.
                                        for (var i = 0; i < ProfileManager.Instance.ProfileList.Count; i++)
                                        {
                                            if (ProfileManager.Instance.ProfileList[i].Name.CompareTo(username) == 0)
                                            {
                                                ProfileManager.Instance.ActiveProfile = ProfileManager.Instance.ProfileList[i];
                                                break;
                                            }
                                        }

                                        ProfileManager.Instance.LoggedIn = false;
                                        ProfileManager.Instance.Recreate(ProfileManager.Instance.ActiveProfile.Name);
                                        ModalRenderFadeOut(120);
                                        parent.RemoveAllStates();
                                        // true marks this as the path that follows creating a
                                        // profile.
                                        parent.AddState(new GameStateProfileLogin(true), false);
                                        return;
                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception, including constructing Service, sets
                                        // error 3 and falls through to select the name and reload,
                                        // as offline creation does.
                                        string str = e.Message;
                                        Console.WriteLine(str);
                                        error = 3;
                                        errorMessage = "No internet connection. You won't be able to use the online features.";
                                    }
                                }
                                // After a create that stays on this screen, the new name becomes
                                // the selection and the profile list is reloaded before the rows
                                // are rebuilt.
                                selected = username;
                                ProfileManager.Instance.Load();
                                CreateMenu();
                            }
                            else
                            {
                                // Offline and New returned false, so error 1 shows the name as
                                // already existing.
                                error = 1;
                                errorMessage = "User [" + username + "] already exists.";
                                CreateMenu();
                            }
                            return;
                        // Scrolls up one row and stops at 0; the scroll bar is moved to match.
                        case 2:
                            if (start <= 0)
                            {
                                return;
                            }
                            start--;
                            bar.SetValue(start);
                            CreateMenu();
                            return;
                        case 3:
                            {
                                Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                                int[] dim = font.MeasureString("P");

                                // Recomputes the row count the same way CreateMenu does, so start
                                // never passes count minus boxes; for example 20 profiles and 16
                                // rows cap start at 4.
                                int boxes = (OpenGL.Height - 60 - 100) / (dim[1] + 10);

                                if (start + boxes < ProfileManager.Instance.ProfileList.Count)
                                {
                                    start++;
                                    bar.SetValue(start);
                                    CreateMenu();
                                }
                                return;
                            }

                        // Erases the selected profile; on success the selection is cleared and the
                        // list reloaded, otherwise error 1 shows a message using username.
                        case 4:
                            if (ProfileManager.Instance.Delete(selected))
                            {
                                selected = "-1";
                                ProfileManager.Instance.Load();
                                CreateMenu();
                            }
                            else
                            {
                                error = 1;
                                errorMessage = "Problem deleting user [" + username + "].";
                            }
                            return;
                        // Quit fades out, removes every state and sets the game mode to None.
                        case 5:
                            ModalRenderFadeOut(120);
                            parent.RemoveAllStates();
                            parent.Mode = GameInstance.GameMode.None;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the screen; while another state such as a warning dialog is on top of the stack,
        /// only the loader is updated and drawn.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateProfile))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            // Paints a white background, the logo centred at 833x644, and then Game.black over the
            // whole window.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);


            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            int[] dim = f.MeasureString("PLEASE REGISTER");
            DrawHeader("SELECT PROFILE");

            Gl.glColor4f(1, 1, 1, 1);

            for (var i = 0; i < option.Count; i++)
            {
                option[i].Draw(aq, ms);
            }
            int asz = 335;
            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - asz / 2 , 50, OptionsManager.Instance.Width / 2 + asz / 2, 80, c1);
            Gl.glColor4f(1, 1, 1, 1);
            // Character 14 is appended to the shown name only while editing.
            string str = n + (edit ? "" + (char)14 : "");
            dim = f.MeasureString(str);
            // The text starts 10 pixels inside the field, and its y is the field's midpoint (65)
            // plus half the text height.
            DrawOutline(OpenGL.Width / 2 - asz / 2 + 10, 65 + dim[1] / 2, str, Colour.White, f);

            OpenGL.DrawButton(20, 90, OpenGL.Width - 20, OpenGL.Height - 50, c1);
            int[] d = f.MeasureString("P");

            // Same row-count formula as CreateMenu, so the scroll bar's page size matches the rows
            // shown.
            int boxes = (OpenGL.Height - 60 - 100) / (d[1] + 10);

            // The scroll bar is created once, on the first draw, with a range of the profile count
            // at that moment and a page size of boxes.
            if (bar == null)
            {
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 100, OpenGL.Width - 40 + 12, OpenGL.Height - 60, 0, ProfileManager.Instance.ProfileList.Count, 0, boxes);
            }
            for (var i = 0; i < list.Count; i++)
            {
                list[i].Draw();
            }

            // Any value other than -1 from the bar is taken as the new first row, and the visible
            // rows are rebuilt at once.
            int r = bar.Update();
            if (r != -1)
            {
                start = r;
                CreateMenu();
            }
            bar.Draw();

            // The error overlay dims the whole screen and centres errorMessage in a 50-pixel-high
            // box.
            if (error != -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                dim = f.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c1);
                Gl.glColor3f(1, 1, 1);
                f.DrawString(OpenGL.Width / 2 - dim[0] / 2, OpenGL.Height / 2 + dim[1] / 2, errorMessage, 0);
            }


            Gl.glColor4f(1, 1, 1, 1);
            // The cursor sprite is drawn at the mouse position after the panel and before the
            // second overlay pass.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (error > -1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                dim = f.MeasureString(errorMessage);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, c1);
                Gl.glColor3f(1, 1, 1);
                f.DrawString(OpenGL.Width / 2 - dim[0] / 2, OpenGL.Height / 2 + dim[1] / 2, errorMessage, 0);
            }

            // The fade-in starts on the first draw after faded is set, then faded is cleared so it
            // runs once.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
