using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// A local player profile.
    /// </summary>
    public class UserProfile
    {
        public string Name { get; set; }

        public UserProfile(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Lazily created singleton holding the local profiles and the one in use. The profile names
    /// are kept one per line in APPFOLDER\data\profiles.dat; each profile also has its own
    /// folders APPFOLDER\saves\, squads\ and lineups\ + the name with spaces turned into '_',
    /// as the save, squad and lineup screens expect.
    /// </summary>
    public class ProfileManager
    {
        private static ProfileManager manager = null;
        protected List<UserProfile> list = new List<UserProfile>();

        public static ProfileManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new ProfileManager();
                    manager.Load();
                }
                return manager;
            }
        }

        public UserProfile ActiveProfile { get; set; }

        /// <summary>
        /// True once the active profile has signed in to the online service.
        /// </summary>
        public bool LoggedIn { get; set; }

        public List<UserProfile> ProfileList
        {
            get { return list; }
        }

        private static string ListFile
        {
            get { return Game.APPFOLDER + "\\data\\profiles.dat"; }
        }

        private static string[] Folders(string name)
        {
            string folder = name.Replace(' ', '_');
            return new string[] { Game.APPFOLDER + "\\saves\\" + folder, Game.APPFOLDER + "\\squads\\" + folder, Game.APPFOLDER + "\\lineups\\" + folder };
        }

        /// <summary>
        /// Reads the profile list from disk; no file means no profiles.
        /// </summary>
        public void Load()
        {
            list = new List<UserProfile>();
            if (!File.Exists(ListFile))
                return;
            foreach (string line in File.ReadAllLines(ListFile))
                if (line.Trim().Length > 0)
                    list.Add(new UserProfile(line.Trim()));
        }

        private void Save()
        {
            List<string> names = new List<string>();
            foreach (UserProfile p in list)
                names.Add(p.Name);
            File.WriteAllLines(ListFile, names.ToArray());
        }

        public bool Find(string name)
        {
            foreach (UserProfile p in list)
                if (p.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Adds a profile and its folders; false when the name is empty or already taken.
        /// </summary>
        public bool New(string name)
        {
            if (String.IsNullOrEmpty(name) || Find(name))
                return false;
            list.Add(new UserProfile(name));
            Save();
            Recreate(name);
            return true;
        }

        /// <summary>
        /// Removes a profile with its folders; false when there is no such profile.
        /// </summary>
        public bool Delete(string name)
        {
            UserProfile found = list.Find(p => p.Name == name);
            if (found == null)
                return false;
            list.Remove(found);
            Save();
            foreach (string folder in Folders(name))
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            if (ActiveProfile == found)
                ActiveProfile = null;
            return true;
        }

        /// <summary>
        /// Makes sure the profile is listed and that its folders exist, creating what is
        /// missing.
        /// </summary>
        public void Recreate(string name)
        {
            if (!Find(name))
            {
                list.Add(new UserProfile(name));
                Save();
            }
            foreach (string folder in Folders(name))
                Directory.CreateDirectory(folder);
            // The save and resume screens list only existing .sv files, and SAVE overwrites a
            // selected one, so a profile starts with empty "EMPTY" slots as the lineup screen does.
            if (Directory.GetFiles(Folders(name)[0], "*.sv").Length == 0)
                for (int i = 0; i < SAVE_SLOTS; i++)
                    File.WriteAllText(Folders(name)[0] + "\\save" + i + ".sv", "EMPTY\r\n");
        }

        private const int SAVE_SLOTS = 20;
    }
}
