using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Cricket.Main;
using Cricket.Main.GameObject;
using Xunit;
using Xunit.Abstractions;

namespace Cricket.Tests
{
    /// <summary>
    /// Plays the game as a new user would, from GameStateTitle through the real GameInstance.Loop:
    /// title, registration (FREE BETA, no key), a new profile, main menu, MATCH, QUICK MATCH as a
    /// simulated T20 to its end screen, and QUIT. Needs a DISPLAY (CI runs it under xvfb-run).
    ///
    /// The states poll Utility.Input.SDL, whose Update refills its key and mouse state each frame
    /// from SDL_GetKeyState and SDL_GetMouseState, so state set on it directly is overwritten; and
    /// SDL 1.2's SDL_PushEvent only queues an event, it does not change the polled state. So the
    /// driver sends real X input through XTest (as xdotool does) to the game's window, holding
    /// each key and button long enough for a frame to see it, and waits on the state stack.
    /// </summary>
    public class GameStartTests
    {
        private readonly ITestOutputHelper output;
        public GameStartTests(ITestOutputHelper output) { this.output = output; }

        [DllImport("libX11.so.6")] internal static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] internal static extern int XFlush(IntPtr dpy);
        [DllImport("libX11.so.6")] internal static extern int XCloseDisplay(IntPtr dpy);
        [DllImport("libX11.so.6")] internal static extern byte XKeysymToKeycode(IntPtr dpy, IntPtr keysym);
        [DllImport("libX11.so.6")] internal static extern IntPtr XStringToKeysym(string s);
        [DllImport("libXtst.so.6")] internal static extern int XTestFakeKeyEvent(IntPtr dpy, uint keycode, bool down, ulong delay);
        [DllImport("libXtst.so.6")] internal static extern int XTestFakeButtonEvent(IntPtr dpy, uint button, bool down, ulong delay);
        [DllImport("libXtst.so.6")] internal static extern int XTestFakeMotionEvent(IntPtr dpy, int screen, int x, int y, ulong delay);

        private IntPtr dpy;
        private GameInstance game;
        private volatile bool finished;

        [Fact]
        public void NewUserPlaysQuickSimulatedT20AndQuits()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")), "needs a DISPLAY: run under xvfb-run");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "data/cricket.db", "data/profiles.dat" })
                File.Delete(Path.Combine(dir, f));
            if (Directory.Exists(Path.Combine(dir, "commentary")))
                Directory.Delete(Path.Combine(dir, "commentary"), true);

            dpy = XOpenDisplay(null);
            Assert.NotEqual(IntPtr.Zero, dpy);

            game = Game.Start();
            Exception failure = null;
            List<string> seen = new List<string>();
            Thread driver = new Thread(() =>
            {
                try { Drive(seen); }
                catch (Exception e) { failure = e; game.RemoveAllStates(); }
            });
            driver.IsBackground = true;
            driver.Start();

            game.Loop();
            finished = true;
            Game.Stop();
            driver.Join(5000);
            XCloseDisplay(dpy);
            output.WriteLine(string.Join(" -> ", seen));

            Assert.Null(failure);
            Assert.Empty(game.State);
            Assert.False(GameInstance.IsRegistered);
            Assert.True(ProfileManager.Instance.Find("tester"));
            string[] reports = Directory.GetFiles(Path.Combine(dir, "commentary"), "*.txt");
            Assert.NotEmpty(reports);
            // The first innings report names the format (the order of the listing is not fixed).
            Assert.Contains(reports, r => File.ReadAllText(r).Contains("FORMAT: T20"));
        }

        private void Drive(List<string> seen)
        {
            // Title: each key press steps a screen once its fade has ended.
            WaitTop(typeof(GameStateTitle), 60, seen);
            Until(() => Top() == typeof(GameStateRegister), 120, () => { Key("space"); Thread.Sleep(4000); });
            seen.Add("GameStateRegister");

            // Registration: no key is entered; FREE BETA goes on unregistered.
            Until(() => Top() == typeof(GameStateProfile), 60, () => { Click("FREE BETA"); Thread.Sleep(3000); });
            seen.Add("GameStateProfile");

            // A new profile: click the name box, type it, CREATE, then PLAY.
            Thread.Sleep(2000);
            Until(() => ProfileManager.Instance.Find("tester"), 60, () =>
            {
                ClickAt(OptionsManager.Instance.Width / 2, 65);
                foreach (char c in "tester") Key(c.ToString());
                Key("Return");
                Click("CREATE");
                Thread.Sleep(2000);
            });
            Until(() => Top() == typeof(GameStateMainMenu), 60, () => { Click("PLAY"); Thread.Sleep(3000); });
            seen.Add("GameStateMainMenu");

            Until(() => Top() == typeof(GameStateMatchMenu), 60, () => { Click("MATCH"); Thread.Sleep(3000); });
            seen.Add("GameStateMatchMenu");
            Until(() => Top() == typeof(GameStateQuickMatch), 60, () => { Click("QUICK MATCH"); Thread.Sleep(3000); });
            seen.Add("GameStateQuickMatch");

            // FORMAT: step back from ODI to T20; SIMULATION: ON.
            Thread.Sleep(2000);
            Until(() => Field(TopState(), "mode").Equals(GameInstance.GameMode.T20), 60, () => { Click(7); Thread.Sleep(1500); });
            Until(() => (bool)Field(TopState(), "simulate"), 60, () => { Click(21); Thread.Sleep(1500); });
            Until(() => Top() != typeof(GameStateQuickMatch), 60, () => { Click("OK"); Thread.Sleep(3000); });

            // The toss is still called by the user; the rest of the match is simulated.
            Type last = null;
            Until(() => Top() == typeof(GameStateEndOfMatch), 1500, () =>
            {
                Type top = Top();
                if (top != last && top != null) { seen.Add(top.Name); last = top; }
                if (top == typeof(GameStateToss))
                {
                    if (!Click("HEADS")) ClickAt(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2);
                }
                else if (top == typeof(GameStateChooseBatOrField))
                    Click("BAT");
                else if (top == typeof(GameStateMessage))
                    ClickAt(OptionsManager.Instance.Width / 2, OptionsManager.Instance.Height / 2);
                Thread.Sleep(2000);
            });
            seen.Add("GameStateEndOfMatch");
            Assert.Equal(GameInstance.GameMode.T20, game.Mode);

            // From the end screen back to the main menu, then QUIT.
            Until(() => Top() == typeof(GameStateMainMenu), 300, () =>
            {
                Type top = Top();
                if (top != last && top != null) { seen.Add(top.Name); last = top; }
                if (!Click("Next") && !Click("CONTINUE") && !Click("MENU") && !Click("RETURN")) Key("Return");
                Thread.Sleep(3000);
            });
            Until(() => finished, 60, () => { Click("QUIT"); Thread.Sleep(3000); });
            seen.Add("quit");
        }

        private GameState TopState()
        {
            try { return game.State.Count > 0 ? game.State.Peek() : null; }
            catch (InvalidOperationException) { return null; }
        }

        private Type Top()
        {
            GameState s = TopState();
            return s == null ? null : s.GetType();
        }

        private static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f.GetValue(o);
            }
            return null;
        }

        private void WaitTop(Type t, int seconds, List<string> seen)
        {
            Until(() => Top() == t, seconds, () => Thread.Sleep(500));
            seen.Add(t.Name);
        }

        private void Until(Func<bool> done, int seconds, Action step)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!finished && !done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("stuck on " + Top());
                step();
            }
        }

        /// <summary>
        /// Clicks the centre of the top state's menu option with this text (or index) once it has
        /// stopped sliding in; false when the top state has no such option.
        /// </summary>
        private bool Click(string text) { return Click(o => o.Text == text); }
        private bool Click(int index) { return Click(o => o.Index == index); }

        private bool Click(Func<MenuOption, bool> match)
        {
            MenuOption o = null;
            int x = int.MinValue;
            for (int i = 0; i < 20; i++)
            {
                GameState s = TopState();
                List<MenuOption> options = s == null ? null : Field(s, "option") as List<MenuOption>;
                MenuOption next = options == null ? null : options.ToList().FirstOrDefault(m => m != null && match(m));
                if (next == null) return false;
                if (next == o && next.x1 == x) break;
                o = next; x = next.x1;
                Thread.Sleep(300);
            }
            ClickAt((o.x1 + o.x2) / 2, (o.y1 + o.y2) / 2);
            return true;
        }

        private void ClickAt(int x, int y)
        {
            XTestFakeMotionEvent(dpy, -1, x, y, 0); XFlush(dpy);
            Thread.Sleep(400);
            XTestFakeButtonEvent(dpy, 1, true, 0); XFlush(dpy);
            Thread.Sleep(400);
            XTestFakeButtonEvent(dpy, 1, false, 0); XFlush(dpy);
            Thread.Sleep(300);
        }

        private void Key(string keysym)
        {
            uint code = XKeysymToKeycode(dpy, XStringToKeysym(keysym));
            XTestFakeKeyEvent(dpy, code, true, 0); XFlush(dpy);
            Thread.Sleep(400);
            XTestFakeKeyEvent(dpy, code, false, 0); XFlush(dpy);
            Thread.Sleep(200);
        }
    }
}
