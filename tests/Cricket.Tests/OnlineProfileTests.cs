/*
 * Drives the profile screens against a web service run in-process by ServiceHost, on the
 * GameInstance shared through MatchJobsTests.Start. The reflection and input helpers repeat those
 * of MatchJobsTests. ClickAt also moves SDL's own pointer, and Type presses keys one at a time.
 * Profiles reads the service's SQLite database directly, so the tests check the stored profile
 * rows themselves. Each test saves the options, service URL, registered flag and profile it
 * changes and restores them in finally, then writes options.ini back so the file matches.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Cricket.Main;
using Cricket.Main.GameObject;
using Xunit;
using SDL = global::Utility.Input.SDL;

namespace Cricket.Tests
{
    /// <summary>
    /// The online profile screens against the web service hosted on loopback: GameStateProfile with
    /// Online on creates a profile online, GameStateProfileLogin registers its password, and PLAY
    /// then LOGIN (a wrong password, then the right one) signs in; on the game's window (xvfb-run).
    /// The online screens need a registered copy, so the test sets the registered flag and clears it.
    /// </summary>
    [Collection("Game singletons")]
    public class OnlineProfileTests
    {
        const string NAME = "onlinetester";
        static readonly BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, ANY);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        static void SetInput(string name, object value)
        {
            typeof(SDL).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>Puts the pointer at (x, y), in SDL's own state too since the screens re-read it, and presses the left button.</summary>
        static void ClickAt(GameInstance gi, int x, int y)
        {
            SDL.UseGamepad = false;
            SDL.WarpMouse(x, y);
            SDL.Update();
            SetInput("mouseX", x);
            SetInput("mouseY", y);
            gi.State.Peek().ProcessInput(16f);
            SetInput("leftButton", true);
            SetInput("oldLeftButton", false);
            MatchJobsTests.Frame(gi);
        }

        static void Click(GameInstance gi, string text)
        {
            // FirstOrDefault with the assertion below gives a failure message naming the screen
            // and the missing option, instead of a bare exception from First.
            MenuOption o = ((IEnumerable)Field(gi.State.Peek(), "option")).Cast<MenuOption>().FirstOrDefault(m => m.Text == text);
            Assert.True(o != null, gi.State.Peek().GetType().Name + " has no option " + text);
            ClickAt(gi, (o.x1 + o.x2) / 2, (o.y1 + o.y2) / 2);
        }

        /// <summary>Presses each key in turn as the key state SDL.Update leaves (lower case letters and digits).</summary>
        static void Type(GameInstance gi, string text)
        {
            bool[] oldKey = (bool[])typeof(SDL).GetField("oldKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (char ch in text)
            {
                // Clearing the previous state of this key makes SetKey read as a new press. The
                // char is used as the array index, so only characters within the array's length
                // can be typed.
                oldKey[ch] = false;
                SDL.SetKey(ch, true);
                gi.State.Peek().ProcessInput(16f);
                // Each key is released after its pass. In "wrongpass" the second s is then a new
                // press and not a held key.
                SDL.SetKey(ch, false);
            }
        }

        static DataTable Profiles(ServiceHost host)
        {
            // Opens the service's database file under the hosted site's App_Data folder and reads
            // the profile rows directly.
            return new WebService.DataContext(Path.Combine(host.Site, "App_Data", "service.db")).ExecuteQuery("select name, status, password, salt from profiles");
        }

        [Fact]
        public void AProfileIsCreatedOnlineRegisteredAndLoggedInThroughTheProfileScreens()
        {
            GameInstance gi = MatchJobsTests.Start();
            OptionsManager options = OptionsManager.Instance;
            bool online = options.Online;
            string last = options.LastProfile;
            // The original service URL is kept here so the finally block can put it back after
            // pointing the setting at the loopback host.
            object url = Cricket.Properties.Settings.Default["Cricket_Service_Service"];
            using (var host = new ServiceHost(Path.Combine(TestPaths.Root, "002_WebService/site"), "Service.asmx"))
            {
                try
                {
                    Cricket.Properties.Settings.Default["Cricket_Service_Service"] = host.Url;
                    GameInstance._isRegistered = true;
                    // Deletes any local profile left with this name, so CREATE starts from
                    // nothing.
                    ProfileManager.Instance.Delete(NAME);
                    options.Online = false;
                    gi.RemoveAllStates();
                    gi.AddState(new GameStateProfile(false), false);
                    MatchJobsTests.Frame(gi);

                    // ONLINE on, a name typed into the name box, CREATE.
                    Click(gi, "OFFLINE");
                    Assert.True(options.Online);
                    ClickAt(gi, options.Width / 2, 65);
                    Type(gi, NAME);
                    Click(gi, "CREATE");
                    Assert.IsType<GameStateProfileLogin>(gi.State.Peek());
                    Assert.True(ProfileManager.Instance.Find(NAME));
                    DataTable rows = Profiles(host);
                    Assert.Single(rows.Rows);
                    Assert.Equal(NAME, rows.Rows[0]["name"]);
                    // Creating the profile stores its row with an empty password. The password is
                    // only filled in by REGISTER.
                    Assert.Equal("", rows.Rows[0]["password"]);

                    // REGISTER with a password of 8 characters or more; the message's click goes to the main menu.
                    ClickAt(gi, options.Width / 2 + 50, options.Height / 2 + 15);
                    Type(gi, "secret123");
                    Click(gi, "REGISTER");
                    Assert.Equal(10, Field(gi.State.Peek(), "error"));
                    SetInput("leftButton", true);
                    MatchJobsTests.Frame(gi);
                    Assert.IsType<GameStateMainMenu>(gi.State.Peek());
                    Assert.True(ProfileManager.Instance.LoggedIn);
                    rows = Profiles(host);
                    Assert.Single(rows.Rows);
                    string salt = rows.Rows[0]["salt"].ToString();
                    Assert.NotEqual("", salt);
                    // The stored password is MD5.GenerateText of the typed password with the
                    // stored salt, so the plain text is never kept.
                    Assert.Equal(WebService.MD5.GenerateText("secret123", salt), rows.Rows[0]["password"]);

                    // PLAY the profile online: its login screen.
                    gi.RemoveAllStates();
                    gi.AddState(new GameStateProfile(false), false);
                    MatchJobsTests.Frame(gi);
                    MenuList row = ((IEnumerable)Field(gi.State.Peek(), "list")).Cast<MenuList>().First(m => m.Text == NAME);
                    // Clicking the row selects that profile, as the check on the private selection
                    // confirms before PLAY.
                    ClickAt(gi, (row.x1 + row.x2) / 2, (row.y1 + row.y2) / 2);
                    Assert.Equal(NAME, Field(gi.State.Peek(), "selected"));
                    Click(gi, "PLAY");
                    Assert.IsType<GameStateProfileLogin>(gi.State.Peek());
                    // PLAY makes the profile active but not logged in until the login succeeds.
                    Assert.False(ProfileManager.Instance.LoggedIn);
                    Assert.Equal(NAME, ProfileManager.Instance.ActiveProfile.Name);

                    // A wrong password: the message, whose click goes back to the profile screen, which plays the last profile again.
                    ClickAt(gi, options.Width / 2 + 50, options.Height / 2 + 15);
                    Type(gi, "wrongpass");
                    Click(gi, "LOGIN");
                    Assert.Equal("Invalid username or password.", Field(gi.State.Peek(), "errorMessage"));
                    Assert.False(ProfileManager.Instance.LoggedIn);
                    SetInput("leftButton", true);
                    MatchJobsTests.Frame(gi);
                    Assert.IsType<GameStateProfile>(gi.State.Peek());
                    // A second frame lets the profile screen play the last profile again, which
                    // brings back its login screen.
                    MatchJobsTests.Frame(gi);
                    Assert.IsType<GameStateProfileLogin>(gi.State.Peek());

                    // The right password: logged in, on the main menu.
                    ClickAt(gi, options.Width / 2 + 50, options.Height / 2 + 15);
                    Type(gi, "secret123");
                    Click(gi, "LOGIN");
                    Assert.IsType<GameStateMainMenu>(gi.State.Peek());
                    Assert.True(ProfileManager.Instance.LoggedIn);
                    Assert.Equal(NAME, ProfileManager.Instance.ActiveProfile.Name);
                    // Logging in adds no row, so the service still holds exactly one profile.
                    Assert.Single(Profiles(host).Rows);
                }
                finally
                {
                    GameInstance._isRegistered = false;
                    Cricket.Properties.Settings.Default["Cricket_Service_Service"] = url;
                    gi.RemoveAllStates();
                    ProfileManager.Instance.Delete(NAME);
                    options.Online = online;
                    options.LastProfile = last;
                    // Saving the options after restoring them keeps the file in step with the
                    // restored values.
                    options.Save(Game.APPFOLDER + "\\data\\options.ini");
                }
            }
        }

        [Fact]
        public void PlayingAProfileOfflineAddsASharedStatsFilesRowsAndRunsNoOtherLine()
        {
            GameInstance gi = MatchJobsTests.Start();
            OptionsManager options = OptionsManager.Instance;
            bool online = options.Online, share = options.ShareStats;
            // The active profile is the one Start created, and PLAY below replays it offline.
            string last = options.LastProfile, profile = ProfileManager.Instance.ActiveProfile.Name;
            string shared = Game.APPFOLDER + "\\share\\Other-stats", rows = "select count(*) from bowling_history where player in (\"Local Bowler\", \"Shared Bowler\")";
            string[] idx = File.Exists("share.idx") ? File.ReadAllLines("share.idx") : new string[0];
            try
            {
                GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "insert into bowling_history(player, team, mode, balls, runs, wickets) values(\"Local Bowler\", \"Local XI\", 1, 24, 30, 1)");
                // Another profile's file: its new row, then the command its owner's cumulative CLEAR runs.
                File.WriteAllLines(shared, new[] { "insert into bowling_history values(null, \"Shared Bowler\", \"Shared XI\", 1, 24, 18, 3)", "delete from bowling_history where mode = 1" });
                options.Online = false;
                options.ShareStats = true;
                gi.RemoveAllStates();
                gi.AddState(new GameStateProfile(false), false);
                MatchJobsTests.Frame(gi);
                MenuList row = ((IEnumerable)Field(gi.State.Peek(), "list")).Cast<MenuList>().First(m => m.Text == profile);
                ClickAt(gi, (row.x1 + row.x2) / 2, (row.y1 + row.y2) / 2);
                Click(gi, "PLAY");
                Assert.IsType<GameStateMainMenu>(gi.State.Peek());
                // Two rows means PLAY kept the local row and ran the shared insert but not the
                // shared delete.
                Assert.Equal("2", GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", rows)[0][0] + "");
            }
            finally
            {
                File.Delete(shared);
                File.WriteAllLines("share.idx", idx);
                GameEngine.Database.DatabaseManager.Instance.ExecuteCommand("main", "delete from bowling_history where player in (\"Local Bowler\", \"Shared Bowler\")");
                gi.RemoveAllStates();
                options.Online = online;
                options.ShareStats = share;
                options.LastProfile = last;
                options.Save(Game.APPFOLDER + "\\data\\options.ini");
            }
        }
    }
}
