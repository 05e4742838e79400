/*
 * Shows a batting tactics screen for player p and writes the choices into the parent's
 * InningStatistics entry for the current innings. CreateMenu marks that entry as managing p, then
 * builds RETURN, prev/next arrows around aggression and running sliders (or an AUTO label when a
 * value is 0), keep-strike and quick-single checkboxes, a stamina slider and a confidence slider
 * fed by GetSettled. ProcessInput builds the menu on its first call, hit-tests the mouse into
 * selected, and on a click adjusts the setting and rebuilds the menu. ProcessVisual fades in once
 * and, while another state type is on top, only drives the loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cricket.Main.GameObject;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
    /// <summary>
    /// Leaving this screen uses a 120 modal fade rather than the slide animation used by the
    /// captaincy screen.
    /// </summary>
    public class GameStateManageBatsman : GameStateMenu
    {
        private List<MenuSlider> list = new List<MenuSlider>();

        protected List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// Starts true so the first drawn frame runs ModalRenderFadeIn once.
        /// </summary>
        public bool faded = true;

        /// <summary>
        /// Player name, used as the key into PlayerDescriptionManager.Instance.List and stored on
        /// the innings as ManagePlayer.
        /// </summary>
        string p;

        public GameStateManageBatsman(string player)
            : base()
        {
            p = player;
            
            _fade = true;
        }

        /// <summary>
        /// Returns a confidence fraction. In Beach, TestFirstClass and HongKongSixes modes it is 1.
        /// Otherwise it is timing multiplied by how far the facing batsman's ball count has reached
        /// an ideal count, so the result ranges from 0 up to timing.
        /// </summary>
        public float GetSettled()
        {
            if (parent.Mode == GameInstance.GameMode.Beach || parent.Mode == GameInstance.GameMode.TestFirstClass ||
                parent.Mode == GameInstance.GameMode.HongKongSixes)
            {
                return 1.0f;
            }
            else
            {
                // Pitch factor that scales the ideal ball count. It is 1 under QuickSim, otherwise
                // the mean of spin, seam and swing; for example, 0.6, 0.3 and 0.3 give 0.4.
                float modifier = 1.0f;

                if (!parent.QuickSim)
                {
                    modifier = 0.0f;

                    modifier += Pitch.Instance.Description.Spin;
                    modifier += Pitch.Instance.Description.Seam;
                    modifier += Pitch.Instance.Description.Swing;
                    modifier /= 3;
                }

                // Statistics are looked up for the batsman currently facing, through
                // Batsman[Facing].Name, not by p.
                BatsmanStatistics stats = parent.InningStatistics[parent.InningNumber].Batsman[
                    parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name];

                // timing is the mean, over bowlers, of each bowler's mean non-negative shot
                // probability. Negative probabilities are skipped, and a bowler with none adds
                // nothing. If no bowler contributes, timing stays 0 and the result is 0.
                float timing = 0;
                {
                    float factor = 0;

                    foreach (string bowler in parent.InningStatistics[parent.InningNumber].BowlingOrder)
                    {
                        float played = 0;
                        int total = 0;

                        foreach (string shot in ShotDescriptionManager.Instance.ShotList.Keys)
                        {
                            float chance = stats.GetShotProbability(bowler, shot);

                            if (chance >= 0)
                            {
                                played += chance;
                                total++;
                            }
                        }

                        if (total > 0)
                        {
                            played /= total;

                            timing += played;
                            factor++;
                        }
                    }

                    if (factor > 0)
                    {
                        timing /= factor;
                    }
                }

                // The strike rate's distance from 100 is clamped to ±30 and scaled to -1..1; a
                // rate of 115 gives 15/30 = 0.5.
                float form = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRate(parent.Mode) - 100;

                if (form < -30)
                {
                    form = -30;
                }

                if (form > 30)
                {
                    form = 30;
                }

                form /= 30.0f;

                // Timing rating as a fraction, capped at 0.95.
                float hitting = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f;

                if (hitting > 0.95f)
                {
                    hitting = 0.95f;
                }
                
                // scale is 3 when the CPU bats, otherwise 4 minus the level. The (4 - scale) term
                // below shrinks as scale grows.
                float scale = 3;

                if (!TeamManager.Instance.IsCPUBatting())
                {
                    scale = 4 - (int)OptionsManager.Instance.Level;
                }

                // The int cast truncates the factor. Level 0 gives |2/2| = 1 and keeps hitting;
                // levels 1, 2 and 3 give 0.5, 0 and 0.5, all truncated to 0, which removes hitting
                // from the formula.
                hitting *= (int)Math.Abs((2 - (int)OptionsManager.Instance.Level) / 2.0f);

                // Ideal ball count before settling. For example, in the default branch with CPU
                // batting (scale 3), hitting 0.8 and form 0.5: 1*2 + (12*1.2 - 0.5*3) = 2 + 14.4 -
                // 1.5 = 14.9.
                float ideal = ((4 - scale) * 2) + (12 * (2 - hitting) - form * scale);

                // Test and OneDay use larger constants, so more balls are needed to settle. In
                // Test, form is weighted by 28*0.5 = 14 instead of by scale.
                if (parent.Mode == GameInstance.GameMode.Test)
                {
                    ideal = ((4 - scale) * 8) + (28 * (2 - hitting - form * 0.5f));
                }
                else if (parent.Mode == GameInstance.GameMode.OneDay)
                {
                    ideal = ((4 - scale) * 4) + (20 * (2 - hitting) - form * scale);
                }

                ideal *= modifier;

                // Balls/ideal is capped at 1 and floored at 0, turned into a percentage,
                // multiplied by timing and truncated to a whole number. Continuing the example
                // with 10 balls and timing 0.6: 10/14.9 = 0.671, 67.1*0.6 = 40.3, so conf is 40
                // and the result is 0.40.
                int conf = (int)(timing * (Math.Max(0, (Math.Min(1, stats.Balls / ideal) * 100))));

                float result = (float)conf / 100;

                return result;
            }
        }

        /// <summary>
        /// Rebuilds every option and slider from the current innings data; ProcessInput calls it
        /// after each change so values and checkbox states refresh. It first records on the innings
        /// that p alone is being managed.
        /// </summary>
        public void CreateMenu()
        {
            parent.InningStatistics[parent.InningNumber].GenericManage = false;
            parent.InningStatistics[parent.InningNumber].ManagePlayer = p;

            option = new List<MenuOption>();

            list = new List<MenuSlider>();

            int height = 7;

            // Seven rows on a 35 pitch, plus 30 and 60 extra, are centred below the 20-pixel band.
            // That totals 335, so on a 600-pixel screen the first row starts at 20 + 290 - 167 =
            // 143.
            int yoffset = 20 + ((OpenGL.Height - 20) / 2) - (((height * 35) + 30 + 60) / 2);

            option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "RETURN", 0));
            // A 50 step leaves a wider gap under RETURN than the 35 between later rows.
            yoffset += 50;


            // Arrow images on either side of the row carry Indexes 4 and 5, which lower and raise
            // BattingAggression in ProcessInput.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 130, yoffset, OpenGL.Width / 2 - 105, yoffset + 30, 4, false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 105, yoffset, OpenGL.Width / 2 + 130, yoffset + 30, 5, false, "gui", "gui", "next"));

            // A BattingAggression of 0 is shown as an AUTO label. Its Index 100 has no case in
            // ProcessInput, so only the arrows change the value.
            if (parent.InningStatistics[parent.InningNumber].BattingAggression > 0)
            {
                // Slider range 0..200 matches the clamp applied when the arrows are clicked.
                list.Add(new MenuSlider(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, 0, 200, parent.InningStatistics[parent.InningNumber].BattingAggression, 0.5f, "%", "AGGRESSION"));
            }
            else
            {
                option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "AGGRESSION: AUTO", 100, true));
            }

            yoffset += 35;

            // Indexes 11 and 12 lower and raise RunningAggression, clamped to 0..100.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 130, yoffset, OpenGL.Width / 2 - 105, yoffset + 30, 11, false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 105, yoffset, OpenGL.Width / 2 + 130, yoffset + 30, 12, false, "gui", "gui", "next"));

            if (parent.InningStatistics[parent.InningNumber].RunningAggression > 0)
            {
                list.Add(new MenuSlider(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, 0, 100, parent.InningStatistics[parent.InningNumber].RunningAggression, 1, "%", "RUNNING"));
            }
            else
            {
                option.Add(new MenuOption(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "RUNNING: AUTO", 100, true));
            }

            yoffset += 35;

            // Ticked from KeepStrike; clicking Index 13 toggles the value and rebuilds the menu.
            option.Add(new MenuCheckBox(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "KEEP STRIKE", 13, false, parent.InningStatistics[parent.InningNumber].KeepStrike));

            yoffset += 35;

            // Index 18 toggles TakeQuickSingle.
            option.Add(new MenuCheckBox(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, "QUICK SINGLE", 18, false, parent.InningStatistics[parent.InningNumber].TakeQuickSingle));

            yoffset += 35;

            // Stamina slider runs 0..10, taken from the player description looked up by p.
            list.Add(new MenuSlider(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, 0, 10, PlayerDescriptionManager.Instance.List[p].Stamina, 10, "%", "STAMINA"));

            yoffset += 35;

            // Work out current confidence level

            int conf = (int)(GetSettled() * 100);

            // GetSettled's 0..1 fraction is turned into a whole percentage for the 0..100 slider;
            // in modes where it returns 1, the slider shows 100.
            list.Add(new MenuSlider(OpenGL.Width / 2 - 100, yoffset, OpenGL.Width / 2 + 100, yoffset + 30, 0, 100, conf, 1, "%", "CONFIDENCE"));
        }

        public override void ProcessInput(float ms)
        {
            // The first call builds the menu before hit-testing so the option list is filled.
            if (_fade)
            {
                CreateMenu();

                _fade = false;
            }

            selected = -1;

            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    selected = option[i].Index;
                    break;
                }
            }

            // Key code 8 and the RETURN option both fade out over 120 and pop this state; unlike
            // the captaincy screen, no menu beneath is rebuilt.
            if (SDL.Key(8))
            {
                ModalRenderFadeOut(120);

                parent.RemoveState();
            }
            else if (SDL.LeftButton && selected != -1)
            {
                // Waits for release so one click applies one step.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (selected)
                {
                    case 0:
                        ModalRenderFadeOut(120);

                        parent.RemoveState();
                        break;
                    case 1:
                        parent.InningStatistics[parent.InningNumber].AutoBattingLineup = 
                            !parent.InningStatistics[parent.InningNumber].AutoBattingLineup;
                        CreateMenu();
                        break;
                    case 2:
                        parent.InningStatistics[parent.InningNumber].AutoBowlingLineup =
                            !parent.InningStatistics[parent.InningNumber].AutoBowlingLineup;
                        CreateMenu();
                        break;
                    case 3:
                        parent.InningStatistics[parent.InningNumber].AutoDecisions =
                            !parent.InningStatistics[parent.InningNumber].AutoDecisions;
                        CreateMenu();
                        break;
                    case 4:
                        // Arrow clicks step aggression by 10 within 0..200; for example, 200 plus
                        // 10 is clamped back to 200.
                        parent.InningStatistics[parent.InningNumber].BattingAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].BattingAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].BattingAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 5:
                        parent.InningStatistics[parent.InningNumber].BattingAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].BattingAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].BattingAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 6:
                        parent.InningStatistics[parent.InningNumber].BowlingAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].BowlingAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 7:
                        parent.InningStatistics[parent.InningNumber].BowlingAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].BowlingAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 8:
                        parent.InningStatistics[parent.InningNumber].FieldAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].FieldAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].FieldAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 9:
                        parent.InningStatistics[parent.InningNumber].FieldAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].FieldAggression > 200)
                        {
                            parent.InningStatistics[parent.InningNumber].FieldAggression = 200;
                        }

                        CreateMenu();
                        break;
                    case 10:
                        parent.InningStatistics[parent.InningNumber].AutoFielding =
                            !parent.InningStatistics[parent.InningNumber].AutoFielding;
                        CreateMenu();
                        break;
                    case 11:
                        parent.InningStatistics[parent.InningNumber].RunningAggression -= 10;

                        if (parent.InningStatistics[parent.InningNumber].RunningAggression < 0)
                        {
                            parent.InningStatistics[parent.InningNumber].RunningAggression = 0;
                        }

                        CreateMenu();
                        break;
                    case 12:
                        parent.InningStatistics[parent.InningNumber].RunningAggression += 10;

                        if (parent.InningStatistics[parent.InningNumber].RunningAggression > 100)
                        {
                            parent.InningStatistics[parent.InningNumber].RunningAggression = 100;
                        }

                        CreateMenu();
                        break;
                    case 13:
                        parent.InningStatistics[parent.InningNumber].KeepStrike =
                            !parent.InningStatistics[parent.InningNumber].KeepStrike;
                        CreateMenu();
                        break;
                    // Placed out of numeric order; switch matches by value, so its position has no
                    // effect.
                    case 18:
                        parent.InningStatistics[parent.InningNumber].TakeQuickSingle =
                            !parent.InningStatistics[parent.InningNumber].TakeQuickSingle;
                        CreateMenu();
                        break;
                    case 14:
                        parent.InningStatistics[parent.InningNumber].BowlingLine -= 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLine < -1)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLine = -1;
                        }

                        CreateMenu();
                        break;
                    case 15:
                        parent.InningStatistics[parent.InningNumber].BowlingLine += 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLine > 2)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLine = 2;
                        }

                        CreateMenu();
                        break;
                    case 16:
                        parent.InningStatistics[parent.InningNumber].BowlingLength -= 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLength < -1)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLength = -1;
                        }

                        CreateMenu();
                        break;
                    case 17:
                        parent.InningStatistics[parent.InningNumber].BowlingLength += 1;

                        if (parent.InningStatistics[parent.InningNumber].BowlingLength > 2)
                        {
                            parent.InningStatistics[parent.InningNumber].BowlingLength = 2;
                        }

                        CreateMenu();
                        break;
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While a different state type is on top of the stack, only the loader is updated and
            // the menu is not drawn.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateManageBatsman))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font0 = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            int[] space = font0.MeasureString(p);

            DrawHeader("BATTING TACTICS");

            // Options are highlighted by the selected Index; sliders get -1 so none is
            // highlighted.
            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(selected, ms);
            }

            for (int i = 0; i < list.Count; i++)
            {
                list[i].Draw(-1, ms);
            }

            // Draw the game cursor - this is needed for in-game menus
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // Cleared before the fade starts so the fade-in runs only once, on the first drawn
            // frame.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
