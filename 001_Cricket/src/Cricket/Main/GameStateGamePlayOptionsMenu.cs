/*
 * Builds and runs the gameplay options screen: a column of rows, each with a previous arrow, a
 * label, the current value and a next arrow, all read from the shared OptionsManager singleton.
 * CreateMenu lays the rows out from the current screen size and option values. ProcessInput turns
 * the clicked entry's Index into a change of one setting, saves the options file and calls
 * CreateMenu again so labels and arrow flags show the new value. ProcessVisual draws the
 * background, header, rows and cursor, and plays the entry animation on the first frame and after
 * a back-out rebuild. Leaving pops this state from the parent's stack and pushes
 * GameStateOptionsMenu if the stack is then empty.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;
using Cricket.Main.GameObject;


namespace Cricket.Main
{
	public class GameStateGamePlayOptionsMenu : GameStateMenu
	{
		/// <summary>
		/// Display names indexed by the stored option value. Each array's Length - 1 is the upper
		/// bound that a next arrow clamps to, or the modulus for cycling, so adding a name widens
		/// the reachable range.
		/// </summary>
		private static string[] SPEED = new string[] { "VERY SLOW", "SLOW", "NORMAL", "FAST", "VERY FAST" };
		private static string[] VARIATIONS = new string[] { "A ROAD", "FLAT", "DRY", "NORMAL", "SPICEY", "DEVILISH" };
		private static string[] LEVEL = new string[] { "BEGINNER", "EASY", "NORMAL", "HARD", "PRO" };
		private static string[] SIM = new string[] { "SLOW", "NORMAL", "FAST" };
		private static string[] BATTING = new string[] { "STANDARD", "CONE" };
		private static string[] SCORE = new string[] { "AUSTRALIAN", "ENGLISH" };
        /// <summary>
        /// Only bounds Interval in cases 1000 and 1001; CreateMenu builds no row for it.
        /// </summary>
        private static string[] INTERVAL = new string[] { "INTERVAL", "INNING", "DAY", "SUMMARY" };

        /// <summary>
        /// Sliders drawn with no highlight; CreateMenu replaces this with an empty list on every
        /// rebuild.
        /// </summary>
        private List<MenuSlider> list = new List<MenuSlider>();
        /// <summary>
        /// Every entry that is hit-tested and drawn, rebuilt from scratch by each CreateMenu call.
        /// Each entry's Index is the number the switch in ProcessInput matches on.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// When true, the next ProcessVisual starts AnimateIn. It starts true, so the first frame
        /// animates the rows in.
        /// </summary>
        private bool animate = true;
        /// <summary>
        /// While true, hit-testing is skipped, and any click or key press clears the whole state
        /// stack instead.
        /// </summary>
        private bool building;

        public GameStateGamePlayOptionsMenu()
        {
            // Built at once so that option[0], read at the top of ProcessInput, exists before the
            // first frame.
            CreateMenu();
        }

        void CreateMenu()
        {
            option = new List<MenuOption>();
            list = new List<MenuSlider>();
            // Top of the first row, placed so the nine rows of 35 px sit near the vertical centre.
            // With Height 768: 20 + 748 / 2 - 155 = 239, and integer division drops any odd half
            // pixel.
            int step = 20 + (OpenGL.Height - 20) / 2 - 155;

            //ADD RETURN TO THE LIST
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 + 115, step + 30, "RETURN", 0, false));
            // Rows are 30 px tall and 35 px apart, which leaves a 5 px gap; every row below adds
            // the same step.
            step += 35;

            //DIFFICULTY
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 5, OptionsManager.Instance.Level == OptionsManager.DifficultyLevel.Beginner, "gui", "gui", "prev"));
            // Each setting row adds four entries, from left to right: a prev arrow from centre -
            // 145 to centre - 120, a next arrow from centre + 120 to centre + 145, a label and a
            // value. An arrow's bool is true when the value sits at that arrow's end of the range;
            // for example, Level PRO (index 4 = LEVEL.Length - 1) flags the next arrow.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 6, (int)OptionsManager.Instance.Level == LEVEL.Length - 1, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "DIFFICULTY", 9, true));
            // The value entry's index, 9000, has no case in ProcessInput, so clicking the value
            // does nothing. Clicking the label (index 9) cycles the level.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, LEVEL[(int)OptionsManager.Instance.Level], 9000, false));
            step += 35;

            //SCORE
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 201, OptionsManager.Instance.ScoreType == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 202, OptionsManager.Instance.ScoreType == 1, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "SCORING", 200, true));
            // ScoreType indexes SCORE directly; the arrows only reach 0 or 1 because they step
            // modulo SCORE.Length.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, SCORE[OptionsManager.Instance.ScoreType], 20000, false));
            step += 35;

            //SPEED
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 2, (int)OptionsManager.Instance.Speed == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 3, (int)OptionsManager.Instance.Speed == SPEED.Length - 1, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "SPEED", 1, true));
            // Speed is a float, so it is truncated to an int for the lookup.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, SPEED[(int)OptionsManager.Instance.Speed], 10001, false));
            step += 35;

            //VARIATION

            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 14, OptionsManager.Instance.PitchVariation == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 15, OptionsManager.Instance.PitchVariation == VARIATIONS.Length - 1, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "VARIATION", 16, true));
            // PitchVariation indexes VARIATIONS directly, and cases 14 and 15 keep it within 0 to
            // 5.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, VARIATIONS[OptionsManager.Instance.PitchVariation], 16000, false));
            step += 35;

            //TIMING

            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 600, !OptionsManager.Instance.TimingBar, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 601, OptionsManager.Instance.TimingBar, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "BATTING AIDS", 13, true));
            // A two-state row: the prev arrow is flagged when the timing bar is off, the next
            // arrow when it is on, and either arrow flips it.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, OptionsManager.Instance.TimingBar ? "ON" : "OFF", 13000, false));
            step += 35;

            //BATTING TYPE
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 300, OptionsManager.Instance.BattingMethod == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 301, OptionsManager.Instance.BattingMethod == BATTING.Length - 1, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "BATTING", 20, true));
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, BATTING[OptionsManager.Instance.BattingMethod], 20001, false));
            step += 35;

            //CLONE CODE
            string text = "";
            // The stored values map to names in the order 0 ADVANCED, 1 BASIC, 2 INTERMEDIATE, so
            // the arrows step through them in that order rather than by difficulty.
            if (OptionsManager.Instance.CloneField == 0)
            {
                text = "ADVANCED";
            }
            else if (OptionsManager.Instance.CloneField == 1)
            {
                text = "BASIC";
            }
            else if (OptionsManager.Instance.CloneField == 2)
            {
                text = "INTERMEDIATE";
            }
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 400, OptionsManager.Instance.CloneField == 0, "gui", "gui", "prev"));
            // The next arrow is flagged at value 2, the last of the three names.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 401, OptionsManager.Instance.CloneField == 2, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "FIELD SETTING", 17, true));
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, text, 17000, false));
            step += 35;

            //LINEUP METHOD
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, step, OpenGL.Width / 2 - 120, step + 30, 500, !OptionsManager.Instance.ManualSelect, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, step, OpenGL.Width / 2 + 145, step + 30, 501, OptionsManager.Instance.ManualSelect, "gui", "gui", "next"));
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, step, OpenGL.Width / 2 - 5, step + 30, "LINEUPS", 21, true));
            // This is the ninth and last row; its top is the first row's top + 8 * 35. With Height
            // 768 that is 239 + 280 = 519, and the row ends at 549.
            option.Add(new MenuOption(OpenGL.Width / 2, step, OpenGL.Width / 2 + 115, step + 30, OptionsManager.Instance.ManualSelect ? "MANUAL" : "DEFAULT", 21000, false));
        }

        public override void ProcessInput(float ms)
        {
            //Visually back out
            if ((option[0].x1 < 0)&&!animate)
            {
                // The first entry's left edge is negative, which means the rows have been shifted
                // off the left of the screen while no entry animation is pending. Rebuilding
                // restores the computed positions, and setting animate makes the next
                // ProcessVisual play AnimateIn again.
                CreateMenu();
                animate = true;
            }
            if (!building)
            {
                // If no entry is under the mouse, selected stays -1. If entries overlap, the last
                // matching one in the list wins, since the loop keeps overwriting.
                selected = -1;
                for (int i = 0; i < option.Count; i++)
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                        selected = option[i].Index;

                // Key code 8 leaves the screen the same way as the RETURN entry.
                if (SDL.Key(8))
                {
                    AnimateOut(option, ProcessVisual);
                    // RemoveState runs after AnimateOut, which receives ProcessVisual for drawing.
                    // If this was the only state, GameStateOptionsMenu is pushed so the stack is
                    // never left empty.
                    parent.RemoveState();
                    if (parent.State.Count == 0)
                        parent.AddState(new GameStateOptionsMenu(), false);
                    // Returning stops any click from also being handled on the state just removed.
                    return;
                }

                if (SDL.LeftButton)
                {
                    if (selected != -1)
                    {
                        // Spins until the button is released, so one click applies exactly one
                        // change instead of one per frame while the button is held.
                        while (SDL.LeftButton)
                            SDL.Update();
                        // Every setting case follows the same order: change the value, write
                        // options.ini under Game.APPFOLDER, then call CreateMenu so the value text
                        // and arrow flags match the new setting.
                        switch (selected)
                        {
                            case (0): // Back
                                //Back
                                AnimateOut(option, ProcessVisual);
                                parent.RemoveState();
                                if (parent.State.Count == 0)
                                    parent.AddState(new GameStateOptionsMenu(), false);
                                break;
                            case (2): //Speed -
                                // Clamped at 0, so pressing the arrow on VERY SLOW leaves it
                                // unchanged.
                                OptionsManager.Instance.Speed = (float)Math.Max(OptionsManager.Instance.Speed - 1, 0);
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (3): //Speed +
                                // Clamped at SPEED.Length - 1 = 4. For example, VERY FAST (4) + 1
                                // gives Math.Min(5, 4) = 4.
                                OptionsManager.Instance.Speed = (float)Math.Min(OptionsManager.Instance.Speed + 1, (float)SPEED.Length - 1);
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (5): //level -
                                // The enum is cast to int to step it, clamped at 0 (BEGINNER),
                                // then cast back.
                                OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)Math.Max((int)OptionsManager.Instance.Level - 1, 0);
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (6): // level +
                                // LEVEL.Length - 1 is the last index of LEVEL (PRO), so LEVEL has
                                // to list one name per DifficultyLevel.
                                OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)Math.Min((int)OptionsManager.Instance.Level + 1, LEVEL.Length - 1);
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (201):
                                // With two names, stepping modulo 2 makes both arrows toggle: 0
                                // goes to 1 and 1 goes to 0.
                                OptionsManager.Instance.ScoreType = (OptionsManager.Instance.ScoreType + 1) % SCORE.Length;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (202):
                                OptionsManager.Instance.ScoreType = (OptionsManager.Instance.ScoreType + 1) % SCORE.Length;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (7): // Replay
                            case (8):
                                OptionsManager.Instance.AutoReplay = !OptionsManager.Instance.AutoReplay;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (9):
                                // Clicking the DIFFICULTY label cycles with wraparound: PRO (4) +
                                // 1 = 5, and 5 % 5 = 0 gives BEGINNER.
                                OptionsManager.Instance.Level = (OptionsManager.DifficultyLevel)(((int)OptionsManager.Instance.Level + 1) % LEVEL.Length);
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (10):
                                OptionsManager.Instance.WatchCPU = !OptionsManager.Instance.WatchCPU;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (11): //Auto-replay
                                OptionsManager.Instance.AutoReplay = !OptionsManager.Instance.AutoReplay;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (12): // Fast sim
                                OptionsManager.Instance.QuickSimulation = !OptionsManager.Instance.QuickSimulation;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (23):
                                OptionsManager.Instance.ShowHUD = !OptionsManager.Instance.ShowHUD;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (14): //Pitch choice
                                // Clamped below at 0 (A ROAD).
                                if (OptionsManager.Instance.PitchVariation > 0)
                                    OptionsManager.Instance.PitchVariation -= 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (15): //Pitch choice
                                // Clamped above at VARIATIONS.Length - 1 = 5 (DEVILISH).
                                if (OptionsManager.Instance.PitchVariation < VARIATIONS.Length - 1)
                                    OptionsManager.Instance.PitchVariation += 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (16):
                                OptionsManager.Instance.RunBar = !OptionsManager.Instance.RunBar;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (300):
                                OptionsManager.Instance.BattingMethod -= 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (301):
                                OptionsManager.Instance.BattingMethod += 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (400):
                                OptionsManager.Instance.CloneField -= 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (401):
                                OptionsManager.Instance.CloneField += 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (500):
                                // LINEUPS has two states, so both of its arrows flip ManualSelect.
                                OptionsManager.Instance.ManualSelect = !OptionsManager.Instance.ManualSelect;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (501):
                                OptionsManager.Instance.ManualSelect = !OptionsManager.Instance.ManualSelect;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;

                            case (600):
                                OptionsManager.Instance.TimingBar = !OptionsManager.Instance.TimingBar;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (601):
                                OptionsManager.Instance.TimingBar = !OptionsManager.Instance.TimingBar;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;


                            case (1000):
                                // Interval is kept within 0 to INTERVAL.Length - 1 = 3 by this
                                // case and case 1001.
                                if (OptionsManager.Instance.Interval > 0)
                                    OptionsManager.Instance.Interval -= 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (1001):
                                if (OptionsManager.Instance.Interval < INTERVAL.Length-1)
                                    OptionsManager.Instance.Interval += 1;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (999):
                                OptionsManager.Instance.IsPCPL = !OptionsManager.Instance.IsPCPL;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (10000):
                                OptionsManager.Instance.ShareStats = !OptionsManager.Instance.ShareStats;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (100):
                                OptionsManager.Instance.SaveGraphs = !OptionsManager.Instance.SaveGraphs;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;
                            case (22):
                                OptionsManager.Instance.Reviews = !OptionsManager.Instance.Reviews;
                                OptionsManager.Instance.Save(Game.APPFOLDER + "\\data\\options.ini");
                                CreateMenu();
                                break;

                        }
                    }
                }
            }
            else if (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
                parent.RemoveAllStates();
        }

        /// <summary>
        /// Draws in back-to-front order: a white backdrop, the logo, a Game.black overlay, the
        /// header, the rows, any sliders and finally the cursor.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            SpritesheetManager sheetmanager = SpritesheetManager.Instance;
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            // The logo is scaled to 833 x 644 and offset by about half that size, so it is centred
            // on the screen.
            sheetmanager.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // Drawn over the whole screen after the logo, so everything drawn later appears on top
            // of the logo.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);	// Match Score BG colour
            Colour c2 = new Colour(0.00f, 0.69f, 0.73f, 0.00f);
            font.MeasureString("GAMEPLAY");

            DrawHeader("GAMEPLAY OPTIONS");

            for (int i = 0; i < option.Count; i++)
                option[i].Draw(selected, ms);
            for (int i = 0; i < list.Count; i++)
                list[i].Draw(-1, ms);

            // The cursor is drawn last so that it sits above every row.
            sheetmanager.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            if (animate)
            {
                // The flag is cleared before the call, so a ProcessVisual call made through the
                // callback given to AnimateIn does not start the animation again.
                animate = false;
                AnimateIn(option, ProcessVisual);
            }
            
        }
    }
}
