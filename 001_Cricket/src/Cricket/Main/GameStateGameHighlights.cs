/*
 * Shows a menu of saved innings replays for a finished match and opens the chosen one in a
 * highlight player. The constructor reads each replay file once and sorts the suites by innings.
 * The menu is built on the first ProcessInput call, because it needs the parent's game mode.
 * Buttons 1 to 4 push a GameStateHighlight for the matching sorted suite onto the parent's state
 * stack, and RETURN or key code 8 pops this state. ProcessVisual draws the menu every frame and
 * plays the slide-in whenever animate is set.
 */
namespace Cricket.Main
{
    using Cricket.Main.GameObject;
    using System;
    using System.Collections.Generic;
    using global::Utility.Graphics;
    using global::Utility.Input;

    public class GameStateGameHighlights : GameStateMenu
    {
        private List<string> files;
        /// <summary>
        /// Holds the suites in ascending innings order after the constructor runs; element i backs
        /// menu button i + 1.
        /// </summary>
        private List<ReplaySuite> suites;
        private string[] fielder;
        private string[] batsman;
        private string bowler;
        private string keeper;
        private string team1;
        private string team2;
        private List<MenuOption> option = new List<MenuOption>();
        private bool animate = true;
        private int oldIdx = -1;

        public GameStateGameHighlights(List<string> _files)
        {
            this.first = true;
            this.files = _files;
            this.suites = new List<ReplaySuite>();

            foreach (string s in _files)
            {
                // Each suite is opened only to read its properties, then closed right away, so no
                // replay file stays open while the menu is shown.
                this.suites.Add(new ReplaySuite(s, System.IO.FileMode.Open));
                this.suites[this.suites.Count - 1].Close(false);
            }

            {
                // This exchange sort on Inning lets pass i swap in any later suite with a lower
                // innings. For example, innings 2, 0, 1 become 0, 2, 1 after pass 0 and 0, 1, 2
                // after pass 1. The files list keeps its original order.
                for (int i = 0; i < this.suites.Count; i++)
                {
                    for (int j = i + 1; j < this.suites.Count; j++)
                    {
                        if (this.suites[j].Inning < this.suites[i].Inning)
                        {
                            ReplaySuite rs = this.suites[j];
                            this.suites[j] = this.suites[i];
                            this.suites[i] = rs;
                        }
                    }
                }
            }
        }

        private void CreateMenu()
        {
            this.option = new List<MenuOption>();
            // Test matches allow four innings and every other mode two, but only as many innings
            // buttons are added as there are suites.
            int numInnings = this.parent.Mode == GameInstance.GameMode.Test ? 4 : 2;
            string[] s = new string[] { "1st", "2nd", "3rd", "4th" };
            // This centres RETURN plus one 35-pixel row per innings button. For example, with a
            // height of 600 and three buttons, yoff is 300 - 135 / 2 = 233, so RETURN spans 233 to
            // 263 and the first innings starts at 268.
            int yoff = OpenGL.Height / 2 - (Math.Min(numInnings, this.suites.Count) * 35 + 30) / 2;
            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoff, OpenGL.Width / 2 + 100, yoff + 30, "RETURN", 0, false));
            yoff += 35;

            for (int i = 0; i < Math.Min(numInnings, this.suites.Count); i++)
            {
                // The label comes from the file name, taking the part after the first '-' and
                // before the extension. For example, "x-2.rep" gives index 2 and the label "3rd
                // INNING". Any other name makes int.Parse or the array lookup throw.
                int idx = int.Parse(System.IO.Path.GetFileNameWithoutExtension(this.suites[i].Filename).Split(new char[] { '-' })[1]);
                // The last argument is true only when the suite holds at least one batch; Index 1
                // + i is the value ProcessInput switches on.
                this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoff, OpenGL.Width / 2 + 100, yoff + 30, s[idx] + " INNING", 1 + i, this.suites[i] != null && this.suites[i].Batches > 0));
                yoff += 35;
            }
        }

        public override void ProcessInput(float ms)
        {
            if (this.first)
            {
                // CreateMenu reads parent.Mode, so the menu is built on the first input pass
                // rather than in the constructor.
                this.oldIdx = parent.InningNumber;
                this.CreateMenu();
                this.first = false;
            }

            // A negative left edge on RETURN means an earlier AnimateOut left the buttons off
            // screen; when this state gets input again, they are rebuilt and animated back in.
            if (this.option[0].x1 < 0 && !animate)
            {
                this.CreateMenu();
                this.animate = true;
            }

            if (!this.skip)
            {
                this.selectedIndex = -1;

                for (int i = 0; i < this.option.Count; i++)
                {
                    if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.selectedIndex = this.option[i].Index;
                    }
                }

                // Key code 8 leaves the menu. If that empties the parent's state stack, the
                // profile menu is pushed in its place.
                if (SDL.Key(8))
                {
                    GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                    this.parent.RemoveState();
                    if (this.parent.State.Count == 0)
                    {
                        this.parent.AddState(new GameStateProfileMenu(), false);
                    }
                    return;
                }

                if (SDL.LeftButton && this.selectedIndex != -1)
                {
                    // Waits until the button is released, so the same click is not picked up by
                    // the state that comes next.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    // Case n opens suites[n - 1], which after the sort holds the n-th lowest
                    // innings. InningNumber is set to that slot, not to the suite's Inning value.
                    switch (this.selectedIndex)
                    {
                        case 0: // return
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.RemoveState();
                            return;
                        case 1: // 1-st inning
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 0;
                            this.parent.AddState(new GameStateHighlight(this.suites[0].Filename, true), false);
                            return;
                        case 2:
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 1;
                            this.parent.AddState(new GameStateHighlight(this.suites[1].Filename, true), false);
                            return;
                        case 3:
                            this.parent.InningNumber = 2;
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.AddState(new GameStateHighlight(this.suites[2].Filename, true), false);
                            return;
                        case 4:
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 3;
                            this.parent.AddState(new GameStateHighlight(this.suites[3].Filename, true), false);
                            return;
                    }
                }
            }
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
            {
                GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                this.parent.RemoveAllStates();
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White); //background

            Tao.OpenGl.Gl.glColor3f(1f, 1f, 1f);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 644 / 2, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black); //box in front of background

            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour col = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour col2 = new Colour(0f, 0.69f, 0.73f, 0f);
            float size = font.MeasureString("RECORDS")[0];

            GameStateMenu.DrawHeader("SELECT AN INNING");

            for (int i = 0; i < this.option.Count; i++)
            {
                this.option[i].Draw(this.selectedIndex, ms);
            }

            // Blit Cursor
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // animate is true at start and after each rebuild, so AnimateIn runs once per build,
            // with ProcessVisual as its per-frame render callback.
            if (this.animate)
            {
                this.animate = false;
                GameStateMenu.AnimateIn(this.option, new GameStateMenu.Render(ProcessVisual));
            }
        }
    }
}
