/*
 * Lets the player watch replays of innings already played while a match is still running, then
 * puts the live match back as it was. Opening an innings first calls StopHighlights, which closes
 * the live replay suite and, on the first call only, copies the team names and player names into
 * fields. Leaving through RETURN, or through key code 8 once a copy exists, calls LoadHighlights.
 * LoadHighlights reopens the live innings' replay when highlights are being saved, then writes the
 * copied names, the teams and the innings number back. oldIdx, captured on the first input pass,
 * marks the live innings throughout.
 */
namespace Cricket.Main
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Cricket.Main.GameObject;
    using global::Utility.Graphics;
    using global::Utility.Input;

    public class GameStateInGameHighlights : GameStateMenu
    {
        private string[] fielder;
        private string[] batsman;
        private string bowler;
        private string keeper;
        private string team1;
        private string team2;
        private List<MenuOption> option = new List<MenuOption>();
        private bool animate = true;
        private int oldIdx = -1;
        /// <summary>
        /// Set by the first StopHighlights call; while true, the fields above hold the live-match
        /// snapshot that LoadHighlights restores.
        /// </summary>
        private bool loaded = false;

        public GameStateInGameHighlights()
        {
            this.first = true;
        }

        /// <summary>
        /// Creates the menu.
        /// </summary>
        private void CreateMenu()
        {
            this.option = new List<MenuOption>();
            // This menu always adds one button for each innings the mode allows: four for Test and
            // two otherwise, however many replays exist.
            int numInnings = this.parent.Mode == GameInstance.GameMode.Test ? 4 : 2;
            string[] s = new string[] { "1st", "2nd", "3rd", "4th" };
            int yoff = OpenGL.Height / 2 - (numInnings * 35 + 30) / 2;
            this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoff, OpenGL.Width / 2 + 100, yoff + 30, "RETURN", 0, false));
            yoff += 35;

            for (int i = 0; i < numInnings; i++)
            {
                // The last argument is true when an innings has no statistics, no replay file
                // name, or no index file beside it. The index file name comes from replacing .rep
                // with .idx; for example, innings2.rep checks innings2.idx.
                this.option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoff, OpenGL.Width / 2 + 100, yoff + 30, s[i] + " INNING", 1 + i, this.parent.InningStatistics[i] == null || string.IsNullOrEmpty(this.parent.InningStatistics[i].ReplayFile) || !File.Exists(this.parent.InningStatistics[i].ReplayFile.Replace(".rep", ".idx"))));
                yoff += 35;
            }
        }

        /// <summary>
        /// Stops the highlights.
        /// </summary>
        private void StopHighlights()
        {
            // The live suite is closed on every call, even after the snapshot was taken, so it is
            // shut before another innings' replay is opened.
            if (GameInstance.Suite != null)
            {
                GameInstance.Suite.Close(false);
            }
            // Only the first call takes a snapshot, so moving between several innings keeps the
            // state captured before any playback began.
            if (this.loaded)
            {
                return;
            }

            this.loaded = true;
            this.team1 = TeamManager.Instance.BattingTeam;
            this.team2 = TeamManager.Instance.BowlingTeam;

            // Fielder names are copied up to parent.Fielders. Exactly two batsmen are copied, so
            // parent.Batsman must hold at least two entries here.
            this.fielder = new string[this.parent.Fielders];
            for (int i = 0; i < this.parent.Fielders; i++)
            {
                this.fielder[i] = this.parent.Fielder[i].Name;
            }

            this.batsman = new string[2];
            for (int i = 0; i < 2; i++)
            {
                this.batsman[i] = this.parent.Batsman[i].Name;
            }

            this.bowler = this.parent.Bowler.Name;
            this.keeper = this.parent.WicketKeeper.Name;
        }

        private void LoadHighlights(int idx)
        {
            // Closes whichever suite is open; this can still be the live one when RETURN is chosen
            // without watching anything.
            if (GameInstance.Suite != null)
            {
                GameInstance.Suite.Close(false);
            }

            // Nothing is reopened or restored once InningNumber has reached the length of the
            // statistics array; for example, 4 in a Test with four entries.
            if (this.parent.InningNumber < this.parent.InningStatistics.Length)
            {
                if (OptionsManager.Instance.SaveHighlights)
                {
                    // Opens the live innings' replay with FileMode.Create, which ReplaySuite reads as
                    // reopen and append to an existing file, and records from then on only when the
                    // highlight option is turned on. oldIdx, not the idx argument, selects the innings.
                    GameInstance.Suite = new ReplaySuite(this.parent.InningStatistics[this.oldIdx].ReplayFile, FileMode.Create);
                }
                
                // Restoring runs only if StopHighlights took a snapshot. InningNumber goes back to
                // oldIdx, undoing the slot number set when an innings was opened.
                if (this.loaded)
                {
                    TeamManager.Instance.BattingTeam = this.team1;
                    TeamManager.Instance.BowlingTeam = this.team2;

                    this.parent.InningNumber = this.oldIdx;
                    // Each restore skips a null snapshot value or player object instead of writing
                    // through it. Fielders are restored up to the snapshot's length.
                    if (this.bowler != null)
                    {
                        this.parent.Bowler.Name = this.bowler;
                    }

                    if (this.keeper != null)
                    {
                        this.parent.WicketKeeper.Name = this.keeper;
                    }

                    if (this.parent.Batsman != null && this.batsman != null)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            if (this.parent.Batsman[i] != null)
                            {
                                this.parent.Batsman[i].Name = this.batsman[i];
                            }
                        }
                    }

                    if (this.parent.Fielder != null && this.fielder != null)
                    {
                        for (int i = 0; i < this.fielder.Length; i++)
                        {
                            if (this.parent.Fielder[i] != null)
                            {
                                this.parent.Fielder[i].Name = this.fielder[i];
                            }
                        }
                    }
                }
            }
        }

        public override void ProcessInput(float ms)
        {
            if (this.first)
            {
                // CreateMenu reads parent.Mode and parent.InningStatistics, so it runs on the
                // first input pass; oldIdx keeps the live innings for LoadHighlights.
                this.oldIdx = parent.InningNumber;
                this.CreateMenu();
                this.first = false;
            }

            // RETURN left of the screen means an earlier AnimateOut moved the buttons away; they
            // are rebuilt and animated in when this state gets input again.
            if (this.option[0].x1 < 0 && !animate)
            {
                this.CreateMenu();
                this.animate = true;
            }

            if (!this.skip)
            {
                this.selectedIndex = -1;

                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        this.selectedIndex = option[i].Index;
                    }
                }

                // Unlike RETURN, key code 8 restores only when a snapshot exists. It then pops
                // this state and pushes the profile menu if the stack is left empty.
                if (SDL.Key(8))
                {
                    if (this.loaded)
                    {
                        LoadHighlights(this.parent.InningNumber);
                    }

                    GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                    parent.RemoveState();
                    if (this.parent.State.Count == 0)
                    {
                        this.parent.AddState(new GameStateProfileMenu(), false);
                    }
                    return;
                }

                if (SDL.LeftButton && this.selectedIndex != -1)
                {

                    // Busy-waits until the button is released, so the click does not reach the
                    // next state.
                    while (SDL.LeftButton)
                        SDL.Update();

                    switch (this.selectedIndex)
                    {
                        case 0:		//Return
                            // RETURN always goes through LoadHighlights, which reopens the live
                            // suite when SaveHighlights is on, whether or not an innings was
                            // watched.
                            LoadHighlights(this.parent.InningNumber);
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.RemoveState();
                            break;
                        case 1:

                            // The snapshot is taken and the live suite closed before InningNumber
                            // changes to the chosen slot. The replay is then pushed with false as
                            // its second argument, where the post-match menu passes true.
                            StopHighlights();

                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 0;
                            this.parent.AddState(new GameStateHighlight(this.parent.InningStatistics[0].ReplayFile, false), false);
                            break;
                        case 2:

                            StopHighlights();

                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 1;
                            this.parent.AddState(new GameStateHighlight(this.parent.InningStatistics[1].ReplayFile, false), false);
                            break;
                        case 3:

                            StopHighlights();

                            this.parent.InningNumber = 2;
                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.AddState(new GameStateHighlight(this.parent.InningStatistics[2].ReplayFile, false), false);
                            break;
                        case 4:

                            StopHighlights();


                            GameStateMenu.AnimateOut(this.option, new GameStateMenu.Render(ProcessVisual));
                            this.parent.InningNumber = 3;
                            this.parent.AddState(new GameStateHighlight(this.parent.InningStatistics[3].ReplayFile, false), false);
                            break;
                        default:
                            break;
                    }
                }
            }
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
            {
                // While skip is set, any click or key press clears every state without calling
                // LoadHighlights.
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

            // Runs once after each build of the menu, sliding the buttons in with ProcessVisual as
            // the per-frame render callback.
            if (this.animate)
            {
                this.animate = false;
                GameStateMenu.AnimateIn(this.option, new GameStateMenu.Render(ProcessVisual));
            }
        }
    }

}
