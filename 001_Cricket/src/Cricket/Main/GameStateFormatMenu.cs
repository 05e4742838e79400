/*
 * Shows the match-format menu and turns a choice into match settings on the parent game instance.
 * CreateMenu builds thirteen options and rearranges them into two columns centred on
 * OptionsManager's screen size. Process finds the chosen option from the mouse or from an override
 * index. It reloads player descriptions, allocates innings statistics and sets Mode, and MaxDays
 * for Test-mode choices. A mouse selection then animates out and moves to the time menu, team
 * selection or mode menu; an override only configures the parent. ProcessInput clears squads once,
 * then calls Process with no override. ProcessVisual draws from the idx that Process set.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;

using Resources.Sprites;
using Resources.Fonts;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateFormatMenu : GameStateMenu
    {
        /// <summary>
        /// Set whenever the menu is built; ProcessVisual clears it and plays AnimateIn once.
        /// </summary>
        private bool animate = true;

        private List<MenuOption> option;

        /// <summary>
        /// Stays true until the first ProcessInput, which uses it to reset squads and
        /// SimulateUntilGame once.
        /// </summary>
        private bool first = true;

        /// <summary>
        /// Translates an external override index into an option value; it is cleared and refilled
        /// on every Process call that passes an override.
        /// </summary>
        private Dictionary<int, int> map = new Dictionary<int, int>();

        public GameStateFormatMenu()
        {
            this.CreateMenu();
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            // These provisional rows only fix each option's 201-by-31 size, because every position
            // is replaced by the column layout below.
            int posy = 20 + (OpenGL.Height - 20) / 2 - 190;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "RETURN", (int)MenuOption.Option.Return));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "SLOG", (int)MenuOption.Option.SlogFormat));
            posy += 35;

            // The last argument is true for unregistered games. It is passed for BEACH, HONG KONG
            // SIXES, ONE DAY, PRO-40, PRO-45, SPLIT 45 and every test format, but not for RETURN,
            // SLOG or TWENTY-20.
            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "BEACH", (int)MenuOption.Option.BeachFormat, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "HONG KONG SIXES", (int)MenuOption.Option.HongKongSixesFormat, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "TWENTY-20", (int)MenuOption.Option.T20Format));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "ONE DAY", (int)MenuOption.Option.OneDayFormat, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "PRO-40", (int)MenuOption.Option.Pro40, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "PRO-45", (int)MenuOption.Option.Pro45, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "SPLIT 45", (int)MenuOption.Option.Split, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "TEST MATCH", (int)MenuOption.Option.TestFormat, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "2 DAY GAME", (int)MenuOption.Option.TestSeriesTwoDays, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "3 DAY GAME", (int)MenuOption.Option.TestSeriesThreeDays, !GameInstance.IsRegistered));
            posy += 35;

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, posy, OpenGL.Width / 2 + 100, posy + 30, "4 DAY GAME", (int)MenuOption.Option.TestSeriesFourDays, !GameInstance.IsRegistered));

            int total_number = option.Count;

            // Sizes count both edges, so a box from x1 to x1 + 200 is 201 wide and one 30 high is
            // 31 tall.
            int total_posy = option[0].y2 - option[0].y1 + 1;

            int total_posx = option[0].x2 - option[0].x1 + 1;

            int colums = 2;

            // Integer division: 13 options over 2 columns gives 6 rows.
            int rows = (total_number / colums);

            // Block size used for centring, with 5-pixel gaps: width 1 * (201 + 5) + 201 = 407 and
            // height 5 * (31 + 5) + 31 = 211.
            int no_group_posx = (colums - 1) * (total_posx + 5) + (option[0].x2 - option[0].x1 + 1);

            int no_group_posy = (rows - 1) * (total_posy + 5) + (option[0].y2 - option[0].y1 + 1);

            // Centres on OptionsManager's size rather than the OpenGL size used above. With an 800
            // by 600 setting, the first column starts at x = 400 - 203 = 197 and the top row at y
            // = 300 - 105 = 195.
            int posx = Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - no_group_posx / 2;

            int posy2 = Cricket.Main.GameObject.OptionsManager.Instance.Height / 2 - no_group_posy / 2;

            int temp_posy = posy2;

            List<List<int>> group = new List<List<int>>();

            int current_group = 0;

            for (int i = 0; i < colums; i++)
            {
                group.Add(new List<int>());
            }

            // Columns fill top to bottom. Each option keeps its size, moves to the current cursor,
            // and the cursor then steps down by its height plus 5.
            for (int i = 0; i < option.Count; i++)
            {
                group[current_group].Add(i);

                int px = option[i].x2 - option[i].x1 + 1;

                int py = option[i].y2 - option[i].y1 + 1;

                option[i].x1 = posx;

                option[i].y1 = posy2;

                option[i].x2 = posx + px;

                option[i].y2 = posy2 + py;

                posy2 += py + 5;

                // The column switch happens only after index rows - 1. The first column therefore
                // gets indices 0–5, and every later option lands in the second column: seven
                // entries, the last one row below the 211-pixel block used for centring.
                if (i == (rows - 1))
                {
                    posy2 = temp_posy;
                    posx += px + 5;

                    current_group++;
                }
            }

            // Finds the tallest column and counts how many share that height. With the 6/7 split
            // the count is 1, so the width becomes 0 * 206 + 201 = 201 and posx becomes half the
            // width minus 100.
            int max_group_count = 0;

            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].Count > max_group_count)
                {
                    max_group_count = group[i].Count;
                }
            }

            int group_diff = 0;

            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].Count == max_group_count)
                {
                    group_diff++;
                }
            }

            no_group_posx = (group_diff - 1) * (total_posx + 5) + (option[0].x2 - option[0].x1 + 1);

            posx = Cricket.Main.GameObject.OptionsManager.Instance.Width / 2 - no_group_posx / 2;
        }

        public void Process(float ms, int overrideIdx)
        {
            // If the first option's left edge is negative and no entrance is pending, the layout
            // is rebuilt and the entrance animation re-armed.
            if (option[0].x1 < 0 && !this.animate)
            {
                this.CreateMenu();

                this.animate = true;
            }

            idx = -1;

            // Both flags are cleared on every call, so the formats set up below run with neither
            // tournament nor series set.
            parent.IsTournament = false;

            parent.IsSeries = false;

            // The break makes the first option under the mouse win.
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.idx = option[i].Index;
                    break;
                }
            }

            // Any override other than -1 bypasses the mouse and looks the key up directly; for
            // example, 2 selects ONE DAY and 10 the 2 DAY GAME. A key missing from the map makes
            // the Dictionary indexer throw KeyNotFoundException.
            if (overrideIdx != -1)
            {
                map.Clear();

                map.Add(0, (int)MenuOption.Option.SlogFormat);
                map.Add(13, (int)MenuOption.Option.BeachFormat);
                map.Add(14, (int)MenuOption.Option.HongKongSixesFormat);
                map.Add(1, (int)MenuOption.Option.T20Format);
                map.Add(2, (int)MenuOption.Option.OneDayFormat);
                map.Add(7, (int)MenuOption.Option.Pro40);
                map.Add(8, (int)MenuOption.Option.Pro45);
                map.Add(9, (int)MenuOption.Option.Split);
                map.Add(3, (int)MenuOption.Option.TestFormat);
                map.Add(10, (int)MenuOption.Option.TestSeriesTwoDays);
                map.Add(11, (int)MenuOption.Option.TestSeriesThreeDays);
                map.Add(12, (int)MenuOption.Option.TestSeriesFourDays);

                this.idx = map[overrideIdx];
            }

            // A click or an override starts selection. A click that hits no option leaves idx at
            // -1 and falls through to the Escape check.
            if (SDL.LeftButton || overrideIdx != -1)
            {
                if (this.idx != -1)
                {
                    // Waits for the button release so the click is finished before settings change
                    // or the state is swapped.
                    while (SDL.LeftButton)
                    {
                        SDL.Update();
                    }

                    switch (this.idx)
                    {
                        // Every limited-overs case follows one pattern: reload players.bdb under
                        // APPFOLDER, create two fresh InningStatistics, set Mode and clear
                        // UsedSim.
                        case (int)MenuOption.Option.SlogFormat:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Slog;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.OneDayFormat:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.OneDay;

                                parent.UsedSim = false;
                            } break;

                        case (int)MenuOption.Option.Pro40:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Pro40;

                                parent.UsedSim = false;
                            } break;

                        case (int)MenuOption.Option.Pro45:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Pro45;

                                parent.UsedSim = false;
                            } break;

                        case (int)MenuOption.Option.Split:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Split;

                                parent.UsedSim = false;
                            } break;

                        case (int)MenuOption.Option.BeachFormat:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Beach;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.HongKongSixesFormat:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.HongKongSixes;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.T20Format:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[2];

                                for (int i = 0; i < 2; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.T20;

                                parent.UsedSim = false;
                            } break;
                        // The Test-mode cases allocate four innings and set MaxDays: 5 for TEST
                        // MATCH, and 3, 4 and 2 for the 3, 4 and 2 day games, all sharing
                        // GameMode.Test.
                        case (int)MenuOption.Option.TestFormat:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[4];

                                for (int i = 0; i < 4; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Test;

                                parent.MaxDays = 5;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.TestSeriesThreeDays:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[4];

                                for (int i = 0; i < 4; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Test;

                                parent.MaxDays = 3;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.TestSeriesFourDays:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[4];

                                for (int i = 0; i < 4; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Test;

                                parent.MaxDays = 4;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.TestSeriesTwoDays:
                            {
                                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                parent.InningStatistics = new InningStatistics[4];

                                for (int i = 0; i < 4; i++)
                                {
                                    parent.InningStatistics[i] = new InningStatistics();
                                }

                                parent.Mode = GameInstance.GameMode.Test;

                                parent.MaxDays = 2;

                                parent.UsedSim = false;
                            } break;
                        case (int)MenuOption.Option.Return:
                            {
                                // With an override, Return sets up the same five-day test as TEST
                                // MATCH; from the mouse it goes back to GameStateModeMenu. Either
                                // way the method returns before the shared transition below.
                                if (overrideIdx != -1)
                                {
                                    PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");

                                    parent.InningStatistics = new InningStatistics[4];

                                    for (int i = 0; i < 4; i++)
                                    {
                                        parent.InningStatistics[i] = new InningStatistics();
                                    }

                                    parent.Mode = GameInstance.GameMode.Test;

                                    parent.MaxDays = 5;

                                    parent.UsedSim = false;
                                }
                                else
                                {
                                    GameStateMenu.AnimateOut(option, ProcessVisual);
                                    parent.RemoveState();
                                    parent.AddState(new GameStateModeMenu());
                                }

                                return;
                            }
                    }

                    // Override calls stop once parent is configured, leaving practice mode and the
                    // state stack unchanged.
                    if (overrideIdx != -1)
                    {
                        return;
                    }

                    // Only a mouse selection reaches here. Practice mode is cleared, and Mode
                    // picks the next screen: GameStateTimeMenu for limited-overs formats and
                    // GameStateTeamSelection for every Test-mode choice, including the 2, 3 and 4
                    // day games.
                    parent.IsPracticing = GameInstance.PracticeMode.None;
                    if (parent.Mode != GameInstance.GameMode.Test)
                    {
                        //move to next screen!!
                        GameStateMenu.AnimateOut(option, ProcessVisual);
                        parent.RemoveState();
                        parent.AddState(new GameStateTimeMenu());
                    }
                    else
                    {
                        GameStateMenu.AnimateOut(option, ProcessVisual);
                        parent.RemoveState();
                        parent.AddState(new GameStateTeamSelection());
                    }

                    return;
                }
            }

            // Escape is checked only when no selection returned earlier, and it leaves for the
            // mode menu the same way Return does.
            if (SDL.Key(Sdl.SDLK_ESCAPE))
            {
                GameStateMenu.AnimateOut(option, ProcessVisual);
                parent.RemoveState();
                parent.AddState(new GameStateModeMenu());
                return;
            }
        }

        public override void ProcessInput(float ms)
        {
            // On the first input pass only, SimulateUntilGame is cleared and every team's Squad is
            // set to null, before any format is processed.
            if (this.first)
            {
                this.first = false;

                parent.SimulateUntilGame = false;

                foreach (string key in TeamManager.Instance.TeamList.Keys)
                {
                    TeamManager.Instance.TeamList[key].Squad = null;
                }
            }

            // -1 means no override, so the selection comes from the mouse alone.
            this.Process(ms, -1);
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644 / 2, 833, 644);

            // The black overlay covers the white fill and logo; the header and options are then
            // drawn on top of it.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour bleft = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour bright = new Colour(0.0f, 0.69f, 0.73f, 0.0f);

            //--CONTENT--

            string header = "MATCH FORMAT";

            font.MeasureString(header);

            DrawHeader("SELECT MATCH FORMAT");

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(this.idx, ms);
            }

            // White is restored after the options are drawn, so the cursor is drawn with a white
            // current colour whatever option drawing left set.
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The flag is cleared before AnimateIn, which is handed ProcessVisual, so a call back
            // into this method does not restart the animation.
            if (this.animate)
            {
                this.animate = false;

                GameStateMenu.AnimateIn(this.option, ProcessVisual);
            }
        }
    }
}
