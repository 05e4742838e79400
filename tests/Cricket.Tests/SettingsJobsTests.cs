using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Cricket.Main;
using Cricket.Main.GameObject;
using Tao.Sdl;
using Xunit;
using SDL = global::Utility.Input.SDL;

namespace Cricket.Tests
{
    /// <summary>Field editor, key editor and help, option screens, screenshots: through the game's screens (xvfb-run).</summary>
    [Collection("Game singletons")]
    public class SettingsJobsTests
    {
        static void Frame(GameInstance gi) { MatchJobsTests.Frame(gi); }
        static readonly string INI = Game.APPFOLDER + "\\data\\options.ini";
        static OptionsManager Reread() { OptionsManager o = new OptionsManager(); o.Load(INI); return o; }
        static void Press(GameInstance gi, int key) { SDL.SetKey(key, true); Frame(gi); SDL.SetKey(key, false); }

        static void ClickAt(GameInstance gi, int x, int y)
        {
            SDL.UseGamepad = false;
            SDL.Update();
            MatchJobsTests.SetInput("mouseX", x); MatchJobsTests.SetInput("mouseY", y);
            gi.State.Peek().ProcessInput(16f);
            MatchJobsTests.SetInput("leftButton", true); MatchJobsTests.SetInput("oldLeftButton", false);
            Frame(gi);
        }

        static void Click(GameInstance gi, string text, int index = -1)
        {
            MenuOption o = ((IEnumerable)MatchJobsTests.Field(gi.State.Peek(), "option")).Cast<MenuOption>().FirstOrDefault(m => index == -1 ? m.Text == text : m.Index == index);
            Assert.True(o != null, gi.State.Peek().GetType().Name + " has no option " + (text ?? index + ""));
            ClickAt(gi, (o.x1 + o.x2) / 2, (o.y1 + o.y2) / 2);
        }

        /// <summary>Main menu, OPTIONS and the named row.</summary>
        static void OpenOptions(GameInstance gi, string row)
        {
            gi.RemoveAllStates(); gi.AddState(new GameStateMainMenu(), true); Frame(gi);
            Click(gi, "OPTIONS"); Frame(gi);
            Click(gi, row); Frame(gi);
        }

        /// <summary>Runs the steps, then puts the file back and the options as options.ini holds them.</summary>
        static void Restoring(GameInstance gi, string file, Action steps)
        {
            string text = File.ReadAllText(file);
            try { steps(); }
            finally { File.WriteAllText(file, text); OptionsManager.Instance.Load(INI); gi.RemoveAllStates(); }
        }

        [Fact]
        public void FieldEditorSavesAFieldTheEditorReadsBack()
        {
            GameInstance gi = MatchJobsTests.Start();
            Restoring(gi, ".\\data\\fields.bdb", () =>
            {
                MatchJobsTests.StartMatch(gi);
                TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.HumanKeyboard;
                Ball.Instance.State = Ball.BallState.None; // dead ball, as between deliveries
                gi.AddState(new GameStateInGameMenu(), false); // Escape in the match (GameInstance.Loop)
                Frame(gi);
                Click(gi, "FIELD");
                Assert.IsType<GameStateFieldEditor>(gi.State.Peek());
                Frame(gi);
                // AUTO sets a field; the name box, six backspaces over CUSTOM, "slips", Enter; SAVE.
                Click(gi, "AUTO");
                ClickAt(gi, OptionsManager.Instance.Width / 2, 20);
                foreach (char c in "\b\b\b\b\b\bslips\r")
                    Press(gi, c);
                Click(gi, "SAVE");
                Assert.Contains("slips", File.ReadAllLines(".\\data\\fields.bdb"));
                Click(gi, "CANCEL");
                // A new editor reads the file again; previous, then next, shows the saved field from it.
                FieldSettingManager.Instance.List.Clear();
                Frame(gi);
                Click(gi, "FIELD");
                GameStateFieldEditor editor = Assert.IsType<GameStateFieldEditor>(gi.State.Peek());
                Frame(gi);
                Click(gi, null, 0); Click(gi, null, 1);
                Assert.Equal("slips", MatchJobsTests.Field(editor, "n"));
                // Back to the first layout, AUTO, named "slips" and SAVE: "slips" takes the field, the first keeps its own.
                Click(gi, null, 0); Click(gi, "AUTO");
                ClickAt(gi, OptionsManager.Instance.Width / 2, 20);
                foreach (char c in "\b\b\b\b\b\bslips\r")
                    Press(gi, c);
                string[] saved = File.ReadAllLines(".\\data\\fields.bdb");
                Click(gi, "SAVE");
                Assert.Equal(saved.Take(11), File.ReadAllLines(".\\data\\fields.bdb").Take(11));
            });
        }

        [Fact]
        public void KeyEditorWritesKeysToOptionsIniAndHelpPages()
        {
            GameInstance gi = MatchJobsTests.Start();
            Restoring(gi, INI, () =>
            {
                // CONTROLS: the Q slot, then P; the B5 slot, then M. A fresh manager reads them back.
                OpenOptions(gi, "CONTROLS");
                Assert.IsType<GameStateKeyEditor>(gi.State.Peek());
                Click(gi, null, 6); Press(gi, Sdl.SDLK_p);
                Click(gi, null, 100); Press(gi, Sdl.SDLK_m);
                Assert.Equal(new[] { Sdl.SDLK_p, Sdl.SDLK_m }, new[] { Reread().KeyQ, Reread().KeyB5 });
                // MAIN MENU > HELP: the next page, then RETURN to the main menu.
                OpenOptions(gi, "RETURN");
                Click(gi, "HELP");
                GameStateKeyHelp help = Assert.IsType<GameStateKeyHelp>(gi.State.Peek());
                Frame(gi);
                Click(gi, null, 3);
                Assert.Equal(1, MatchJobsTests.Field(help, "page"));
                Click(gi, "RETURN");
                Assert.IsType<GameStateMainMenu>(gi.State.Peek());
            });
        }

        [Fact]
        public void OptionScreensSaveWhatTheNextStartReads()
        {
            GameInstance gi = MatchJobsTests.Start();
            OptionsManager o = OptionsManager.Instance;
            Restoring(gi, INI, () =>
            {
                // Next resolution, sound +, commentary +, harder, PCPL format, Twitter.
                foreach (var step in new[] { ("VISUAL", 104), ("AUDIO", 5), ("AUDIO", 11), ("GAMEPLAY", 6), ("REPORTS", o.IsPCPL ? 700 : 701), ("SOCIAL", o.UseTwitter ? 1003 : 1004) })
                {
                    OpenOptions(gi, step.Item1);
                    Click(gi, null, step.Item2);
                }
                OptionsManager read = Reread();
                Assert.NotEqual(o.Width, o.NewWidth);
                Assert.Equal(new object[] { o.NewWidth, o.SoundVolume, o.CommentaryVolume, o.Level, o.IsPCPL, o.UseTwitter },
                    new object[] { read.NewWidth, read.SoundVolume, read.CommentaryVolume, read.Level, read.IsPCPL, read.UseTwitter });
            });
        }

        /// <summary>Holds a real key (XTest, as xdotool does) over one frame: SDL.Update reads it from X.</summary>
        static void HoldKey(GameInstance gi, string keysym)
        {
            IntPtr dpy = GameStartTests.XOpenDisplay(null); uint code = GameStartTests.XKeysymToKeycode(dpy, GameStartTests.XStringToKeysym(keysym));
            GameStartTests.XTestFakeKeyEvent(dpy, code, true, 0); GameStartTests.XFlush(dpy); Thread.Sleep(300);
            Frame(gi);
            GameStartTests.XTestFakeKeyEvent(dpy, code, false, 0); GameStartTests.XCloseDisplay(dpy);
            Thread.Sleep(300); SDL.Update();
        }

        [Fact]
        public void F11SavesTheFrameUnderSnapsAndF12CopiesIt()
        {
            GameInstance gi = MatchJobsTests.Start();
            OpenOptions(gi, "RETURN");
            Array.ForEach(Directory.GetFiles(Game.APPFOLDER + "\\snaps"), File.Delete);
            HoldKey(gi, "F11");
            string snap = Directory.GetFiles(Game.APPFOLDER + "\\snaps", "snap-*.jpg").Single();
            Assert.Equal(global::Utility.Graphics.OpenGL.Width, System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(snap))).Width);
            // F12: Mono keeps the image in this process; other X clients get nothing (no WinForms loop serves them).
            System.Windows.Forms.Clipboard.Clear();
            HoldKey(gi, "F12");
            Assert.True(System.Windows.Forms.Clipboard.ContainsImage());
            gi.RemoveAllStates();
        }

        [Fact]
        public void OptionsSavedWithTheDefaultSpeedOpenGameplayAtVeryFast()
        {
            GameInstance gi = MatchJobsTests.Start();
            Restoring(gi, INI, () =>
            {
                // The speed line (the ninth) as the manager's default 120 saves it.
                string[] lines = File.ReadAllLines(INI);
                lines[8] = "120";
                File.WriteAllLines(INI, lines);
                OptionsManager.Instance.Load(INI);
                OpenOptions(gi, "GAMEPLAY");
                Assert.IsType<GameStateGamePlayOptionsMenu>(gi.State.Peek());
                Assert.Contains(((IEnumerable)MatchJobsTests.Field(gi.State.Peek(), "option")).Cast<MenuOption>(), m => m.Text == "VERY FAST");
            });
        }
    }
}
