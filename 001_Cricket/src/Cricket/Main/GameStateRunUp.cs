/*
 * Drives one delivery from the top of the bowler's mark to the ball's release, then switches to
 * GameStateDeliver. The constructor resets the ball and records the start tick. ProcessInput runs
 * each frame: it does first-frame setup, handles menu clicks and the "press any key" wait, starts
 * the run-up, and steps every player in sub-steps through the jump, landing and release. Calculate
 * and CalculateConcentration share one concentration formula. Calculate adds random line and
 * length offsets and stores the result on the parent, while ProcessVisual uses
 * CalculateConcentration to size the human bowler's aim marker. Fields such as land1, locked,
 * landed, jumpStart, cSize, firstRun and waiting carry progress between frames.
 */
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

using Resources.Models;
using Resources.Sprites;
using Resources.Textures;
using Resources.Fonts;

using Tao.OpenGl;
using Tao.Sdl;

using Utility.Graphics;
using Utility.Input;

using System;
using System.Collections.Generic;

namespace Cricket.Main
{
    public class GameStateRunUp : GameState
    {
		private MenuSlider slider;

        /// <summary>
        /// Batting power picked with Key1 to Key4 when BattingMethod is 2. It keeps the value 1
        /// until one of those keys is pressed, and it is copied to the facing batsman's Power on
        /// every sub-step in which method 2 is active.
        /// </summary>
        private float power = 1f;
        /// <summary>
        /// Stays null until the run-up starts. The null test makes the run-up start block run only
        /// once, and the non-null test gates the per-frame stepping loop.
        /// </summary>
        private Player bowler = null;

        /// <summary>
        /// Point the bowler runs toward. It is built when the run-up starts, from the approach X
        /// and a Y that depends on speed, spin, no-balls and rashness.
        /// </summary>
        private Vector3D target = null;

        /// <summary>
        /// These initialisers run when the state is constructed, so they hold the active bowler's
        /// speed range at that moment, not later edits made through the practice menu.
        /// </summary>
        private float minSpeed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MinSpeed;
        private float maxSpeed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed;

        private float timer = 50f;

        /// <summary>
        /// SDL tick count (milliseconds) taken in the constructor. Once more than 2500 ms have
        /// passed, the run-up starts without any key or click.
        /// </summary>
        private int start = 0;

        private float speed = 0f;

        /// <summary>
        /// Index of the menu option under the mouse, or -1 when there is none. It is recomputed on
        /// every unpaused frame, decides which switch case a click triggers, and is passed to Draw
        /// for highlighting.
        /// </summary>
        private int idx = -1;

        private float special = 0f;

        /// <summary>
        /// Becomes true once the jump arc brings the bowler's height down to 0.01 or less. After
        /// that the loop only waits for the bowl animation to finish before releasing the ball.
        /// </summary>
        private bool landed = false;

        /// <summary>
        /// The constructor sets these from the delivery type. They stay 0 for types that have no
        /// per-type maximum.
        /// </summary>
        private float minSpecial;
        private float maxSpecial;

        /// <summary>
        /// Target Y captured before the height and +12 adjustments. The bowl stride starts when the
        /// bowler comes within a few units of it, and the run-up animation stops repeating once the
        /// bowler passes it.
        /// </summary>
        private float tgtY;
        /// <summary>
        /// Scale of the human bowler's aim marker. ProcessVisual pulses it, and Calculate
        /// multiplies a human bowler's concentration by it, so the pulse phase at that moment
        /// matters.
        /// </summary>
        private float cSize = 1f;
        /// <summary>
        /// 0 means cSize is growing; any other value means it is shrinking.
        /// </summary>
        private float cDir;

        /// <summary>
        /// Clickable buttons. CreateMenu builds the main set, and CreateMenu2 appends the 1000 and
        /// 1001 panel toggles once.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();

        private bool bowling = false;

        private int dir = 0;

        /// <summary>
        /// Y at which the delivery jump began, or -1 before the jump. While it is negative, the
        /// human bowler can still steer land1.
        /// </summary>
        private float jumpStart = -1f;

        /// <summary>
        /// Shot chosen with the batting keys, or -1 for none. Values 0 to 7 map to the shot names
        /// drawn in ProcessVisual, and the value is handed to GameStateDeliver at release.
        /// </summary>
        private int locked = -1;

        /// <summary>
        /// Human bowler's aim point. It is copied from ActualPosition on the first frame, steered
        /// by keys during the run-up, and written back to ActualPosition at release.
        /// </summary>
        private Vector3D land1 = new Vector3D();

        /// <summary>
        /// Camera used only to render the rotating powerplay icon. Its offset is set on the first
        /// run.
        /// </summary>
        private Camera2D temp = new Camera2D();
        /// <summary>
        /// When true, ProcessInput stops after the first-run block and ProcessVisual draws a "busy"
        /// overlay instead of the scene UI.
        /// </summary>
        private bool paused = false;

        /// <summary>
        /// Static, so one icon model is built lazily and shared by every run-up state afterward.
        /// </summary>
        private static IsoModel model = null;

        /// <summary>
        /// Translucent overlay colour for the paused screen; the next colour fills the message
        /// buttons.
        /// </summary>
        private Colour black = new Colour(0f, 0f, 0f, 0.25f);
        private Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

        /// <summary>
        /// Duration of the latest frame, passed to MoveTo calls made outside the sub-step loop.
        /// </summary>
        private float lastMS;
        /// <summary>
        /// Cursor countdown. Mouse movement sets it to 3 and each drawn frame subtracts ms/30, so
        /// the cursor and the bottom option strip show until about 90 ms' worth of frames pass
        /// without movement.
        /// </summary>
        private float wakeup;

        /// <summary>
        /// True until the first pass through ProcessInput has done its per-delivery setup. It is
        /// cleared only after menu handling, so both firstRun blocks run on the same frame.
        /// </summary>
        private bool firstRun = true;

        /// <summary>
        /// Random source for the offsets and HUD choices, seeded from the clock's tick count
        /// truncated to int.
        /// </summary>
        private MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

        /// <summary>
        /// Hides option buttons with indices below 1000. ProcessInput sets it from the mouse
        /// position, and ProcessVisual clears it outside practice.
        /// </summary>
        public bool hideOption = true;

        private DateTime lastUpdate = DateTime.Now;
        private int updateLag = 100;
        private DateTime lastSynch = DateTime.Now;

        /// <summary>
        /// Builds the same concentration value as Calculate but without random factors, the marker
        /// size or the pitch-distance term, so ProcessVisual can size the aim marker every frame.
        /// Larger values mean a wider marker. Example: skill 80 (0.8), stamina 6, pace, Test mode,
        /// dry field, 3 valid balls. Stamina term 2 × 0.8 = 1.6, skill term 0.2 × 20 = 4, total
        /// 5.6; the over factor 1 + 0.5 × 0.92 gives about 8.18; the cap 6 − 4 = 2 then cuts it to
        /// 2 before the speed, special and stamina additions.
        /// </summary>
        public float CalculateConcentration()
        {
            float skillF = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f;
            
            bool spin = false;
            switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
            {
                case PlayerDescription.BowlerType.OffSpin:
                case PlayerDescription.BowlerType.LegSpin:
                    spin = true;
                    break;
            }

            float over = 0f;
            int balls = 0;
            // The run-rate term applies only once the bowler has at least one recorded over. It
            // adds that over's runs to the current over's and divides by 6 plus the valid balls
            // bowled so far. Example: 9 runs in the last over plus 3 runs from 2 balls gives 12 /
            // 8 = 1.5 per ball, or 9 per over.
            if (parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count > 0)
            {
                over = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over[parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count - 1].Runs;
                over += parent.InningStatistics[parent.InningNumber].CurrentOver.Runs;
                balls = (6 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls);
            }

            // Average runs per ball
            float or = balls > 0 ? over / balls : 0f;
            // Average runs per over
            or *= 6f;

            // Stamina is divided by 10, so a value of 10 gives a factor of 1 and removes the
            // fatigue penalty added at the end.
            float staminaF = parent.Bowler.Stamina / 10f;

            // If closer to optimal stamina, bowler is more consentrated
            float sRef = spin ? 9 : 8;
            // The distance from the ideal stamina (9 for spin, 8 for pace) is capped at 5, and a
            // skilled bowler feels up to 25% less of it. Example: pace bowler at stamina 5 with
            // skill 0.4 gives 3 × 0.9 = 2.7.
            float bCon = Math.Min(5, Math.Abs(sRef - parent.Bowler.Stamina)) * (1f - (skillF * 0.25f));


            // If the batsmen have a higher OR - increased focus on target
            bCon += (parent.Mode != GameInstance.GameMode.Test ? System.Math.Max(0f, System.Math.Min(or - 4f, 4f)) : 0f) * 1f;

            // If it's raining !!!
            float av = Field.Instance.AverageWater;
            // Water cover above 1 counts as 1, so rain adds at most 2.5.
            float mx = 1f;
            bCon += Math.Min(av, mx) * 2.5f;

            // Player skill 
            bCon += (1f - skillF) * 20f;

            // Concentration grows through the over. At 6 valid balls the factor is 1 + (1 − 0.1 ×
            // skill), about 1.92 for skill 0.8.
            if (!TeamManager.Instance.IsCPUBowling())
            {
                bCon *= 1f + (parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f) * (1f - (0.1f * skillF));
            }
            else
            {
                bCon *= 1f + (parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f) * (1f - (0.1f * skillF));
            }

            // Only in Test mode does an old ball count: every 30 points of age beyond 30 adds 50%,
            // so age 60 multiplies by 1.5.
            if (parent.Mode == GameInstance.GameMode.Test)
            {
                // Old balls
                bCon *= 1f + ((Math.Max(0, parent.BallAge - 30) / 30f) * 0.5f);
            }

            // The value is capped at 10 before the skill ceiling is applied below.
            if (bCon > 10f)
                bCon = 10f;

            // Skill ceiling: 6 − 5 × skill, so skill 1 allows at most 1 and skill 0 allows 6. The
            // later additions are applied on top of this cap.
            bCon = Math.Min(bCon, (6f - (skillF * 5f)));
            // Adds up to 4 for the special amount (full at 20) and up to 4 for speed relative to
            // maximum, both reduced by up to 25% for skill. Example: special 10, speed 135 of 150,
            // skill 0.8: (2 + 3.6) × 0.8 = 4.48.
            bCon += (Math.Min(1f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f) * 4f + ((PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed) / PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed) * 4f) * (1f - (skillF * 0.25f));
            // Low stamina adds up to 4. At stamina 5 this adds 2.
            bCon += (1f - staminaF) * 4f;

            return bCon;
        }

        /// <summary>
        /// First fades the bowler's stored line, length, type, land and special statistics. Then it
        /// computes concentration ("zoom") and random line and length offsets, multiplies them into
        /// an aim offset, and stores it as Circle on both the bowler description and the parent.
        /// ProcessInput adds the parent's Circle to ActualPosition on its first frame.
        /// </summary>
        public void Calculate()
        {
            float skill = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f;

            // This local shadows the bowler field; it holds the innings statistics for the current
            // bowler.
            BowlerStatistics bowler = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name];

            // Keys are copied into a list first, because assigning dictionary values while
            // enumerating Keys can make the .NET enumerator throw InvalidOperationException. The
            // same pattern repeats for each statistic below.
            List<Ball.LineState> DL1 = new List<Ball.LineState>();
            foreach (Ball.LineState key in bowler.StatLine.Keys)
            {
                DL1.Add(key);
            }

            foreach (Ball.LineState key in DL1)
            {
                // Decay factor 0.99 − 0.4 × (1 − skill): skill 1 keeps 99% per delivery, skill 0.5
                // keeps 79%, skill 0 keeps 59%.
                bowler.StatLine[key] *= 0.99f - 0.4f * (1f - skill);
            }

            List<Ball.LengthState> DL2 = new List<Ball.LengthState>();
            foreach (Ball.LengthState key in bowler.StatLength.Keys)
            {
                DL2.Add(key);
            }

            foreach (Ball.LengthState key in DL2)
            {
                bowler.StatLength[key] *= 0.99f - 0.4f * (1f - skill);
            }

            List<PlayerDescription.BallType> DL3 = new List<PlayerDescription.BallType>();
            foreach (PlayerDescription.BallType key in bowler.StatType.Keys)
            {
                DL3.Add(key);
            }

            foreach (PlayerDescription.BallType key in DL3)
            {
                bowler.StatType[key] *= 0.99f - 0.4f * (1f - skill);
            }

            List<int> DL4 = new List<int>(); 
            foreach (int key in bowler.StatLand.Keys)
            {
                DL4.Add(key);
            }

            foreach (int key in DL4)
            {
                bowler.StatLand[key] *= 0.99f - 0.4f * (1f - skill);
            }

            // StatSpecial is nested, a dictionary per ball type keyed by int, so each inner
            // dictionary gets its own key snapshot before decaying.
            DL3 = new List<PlayerDescription.BallType>();
            foreach (PlayerDescription.BallType key in bowler.StatSpecial.Keys)
            {
                DL3.Add(key);
            }

            foreach (PlayerDescription.BallType key in DL3)
            {
                DL4 = new List<int>();
                foreach (int key2 in bowler.StatSpecial[key].Keys)
                {
                    DL4.Add(key2);
                }

                foreach (int key2 in DL4)
                {
                    bowler.StatSpecial[key][key2] *= 0.99f - 0.4f * (1f - skill);
                }
            }

            // From here to the 10 cap the steps repeat CalculateConcentration's formula under
            // different variable names.
            bool spin = false;

            switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
            {
                case PlayerDescription.BowlerType.OffSpin:
                case PlayerDescription.BowlerType.LegSpin:
                    spin = true;
                    break;
            }

            float over = 0f;
            int balls = 0;
            if (parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count > 0)
            {
                over = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over[parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count - 1].Runs;
                over += parent.InningStatistics[parent.InningNumber].CurrentOver.Runs;
                balls = (6 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls);
            }

            // Average runs per ball
            float oR = balls > 0 ? over / balls : 0f;
            // Average runs per over
            oR *= 6f;

            float stamina = parent.Bowler.Stamina / 10f;

            // If closer to optimal stamina, bowler is more consentrated
            float ST = spin ? 9 : 8;
            float zoom = Math.Min(5, Math.Abs(ST - parent.Bowler.Stamina)) * (1f - (skill * 0.25f));

            // If the batsmen have a higher OR - increased focus on target
            zoom += (parent.Mode != GameInstance.GameMode.Test ? System.Math.Max(0f, System.Math.Min(oR - 4f, 4f)) : 0f) * 1f;

            // If it's raining !!!
            float av = Field.Instance.AverageWater;
            float mx = 1f;
            zoom += Math.Min(av, mx) * 2.5f;

            // Player skill 
            zoom += (1f - skill) * 20f;

            if (!TeamManager.Instance.IsCPUBowling())
            {
                zoom *= 1f + (parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f) * (1f - (0.1f * skill));
            }
            else
            {
                zoom *= 1f + (parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f) * (1f - (0.1f * skill));
            }

            if (parent.Mode == GameInstance.GameMode.Test)
            {
                // Old balls
                zoom *= 1f + ((Math.Max(0, parent.BallAge - 30) / 30f) * 0.5f);
            }

            if (zoom > 10f)
                zoom = 10f;

            // Only a human bowler's value is scaled by the pulsing marker size, anywhere from
            // 0.125 up to about 2.75 depending on when this runs.
            if (!TeamManager.Instance.IsCPUBowling())
            {
                zoom *= cSize;
            }

            float ang = (r.Next() % 360) / 360f;
            float lineOffset = 0f;
            float lengthOffset = 0f;
            
            // Batsmen left / right?
            if (PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Right)
            {
                // For a non-negative draw, (n % 10 − 3) / 10 ranges from −0.3 to 0.6, so a
                // right-hander's line drifts mostly to positive X. The left-hander branch mirrors
                // it to −0.6 to 0.3.
                lineOffset = 0f + ((r.Next()%10)-3)/10f;
            }
            else
            {
                lineOffset = 0f + (3 - (r.Next() % 10)) / 10f;
            }

            PlayerDescription.HandType tgtHand = PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name].BattingHand;
            float dC = Ball.Instance.Approach;

            float bE = parent.Stumps[0].Position.X;

            // Target LENGTH
            float targetLength = (spin ? (0.225f * PitchDescription.PITCH_LENGTH) : (0.1f * PitchDescription.PITCH_LENGTH)) + (parent.Stumps[0].Position.Y + 24f);


            // The target length is 0.225 of the pitch length for spin or 0.1 for pace, measured
            // past Stumps[0].Y + 24. Only a landing point with a smaller Y takes this branch, and
            // closeness falls from 1 at the target to 0 one full target span away.
            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y < targetLength)
            {
                // If the delivery's length IS short 

                // How close to the target? 1 is spot on the target
                float closeness = 1f - Math.Min(1f, Math.Abs(PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y - targetLength) / (spin ? (0.225f * PitchDescription.PITCH_LENGTH) : (0.1f * PitchDescription.PITCH_LENGTH)));

                // Chance is 0.125 (spin) or 0.25 (pace) plus the missing stamina fraction. A pace
                // bowler at stamina 5 takes this branch with probability 0.75.
                if (r.NextDouble() < (spin ? 0.125f : 0.25f) + (1f - stamina))
                {
                    // Reverse swing
                    lengthOffset = spin ? -10f * (1f + closeness * 0.125f) : (-(30f - 10f * skill) * (1f + closeness * 0.50f));
                    // A random factor between 0.5 and 1 keeps offsets from repeating.
                    lengthOffset *= 0.5f + (float)r.NextDouble() * 0.5f;
                    // Math.Max(1, …) keeps the modulus at least 1 when offset × skill truncates to
                    // 0. Dividing by 10 brings the value into pitch units.
                    lengthOffset = (lengthOffset + (r.Next() % Math.Max(1, Math.Abs((int)(lengthOffset * skill))))) / 10f;
                    // Tiredness magnifies the offset by up to 2×: stamina 5 gives 1.5×.
                    lengthOffset *= 1f + (1f - (parent.Bowler.Stamina / 10f));
                    // Fully CPU-controlled bowling halves the offset, while managed bowling keeps
                    // all of it.
                    if (TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
                    {
                        lengthOffset *= 0.5f;
                    }
                }
                else
                {
                    // Normal swing
                    lengthOffset = (5 - r.Next() % Math.Max(1, (int)(5 * skill))) / 10f;
                    // The same fatigue multiplier as the other branch, applied to the small
                    // offset.
                    lengthOffset *= 1f + (1f - (parent.Bowler.Stamina / 10f));
                }
            }
            else
            {
                // For a length at or past the target, the offset is (5 − draw mod 5 × skill) / 10.
                // With skill 0.8 and a non-negative draw the remainder is below 4, so the offset
                // falls in (0.1, 0.5].
                lengthOffset = (5f - r.Next() % (5f * skill)) / 10f;
            }

            // Same skill ceiling and additions as CalculateConcentration.
            zoom = Math.Min(zoom, (6f - (skill * 5f)));
            zoom += (Math.Min(1f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f) * 4f + ((PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed) / PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed) * 4f) * (1f - (skill * 0.25f));
            zoom += (1f - stamina) * 4f;

            // Two independent draws: a bowler at stamina 8 gets the 0.75 reduction with
            // probability 0.8 × 0.5 = 0.4.
            if (r.NextDouble() < stamina && r.NextDouble() < 0.5)
            {
                zoom *= 0.75f;
            }

            // Distance term: (pitch Y + 22 − lengthOffset) / 16, clamped to [−1, 1] and subtracted
            // from 1, giving 0 to 2. Example: 8 / 16 = 0.5 gives dR 0.5, and for pace zoom is
            // multiplied by 1 + 0.25 × 0.5 = 1.125.
            float dR1 = Pitch.Instance.Position.Y + 22f - lengthOffset;
            float dR = 1f - Math.Max(-1f, Math.Min(1f, (dR1 / 16f)));

            zoom *= 1f + (dR * dR * (spin ? 0.25f : 0.5f));

            // Ratio of wides to runs conceded, or 0 when the bowler has conceded no runs, which
            // avoids dividing by zero.
            float rt = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Runs > 0 ? ((float)parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Wides / (float)parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Runs) : 0;

            // In quick simulation a wide-prone bowler is steadied: a ratio of 0.1 divides zoom by
            // 1 + 2 = 3.
            if (parent.QuickSim)
            {
                zoom /= 1 + (rt / 0.05f);
            }

            // With a human batting, the difficulty level (career or options) scales the result:
            // level 0 keeps it, level 4 halves it, each step in between removes 12.5%.
            if (!TeamManager.Instance.IsCPUBatting())
            {
                float cLv = 4 - (int)(parent.IsCareer ? ((OptionsManager.DifficultyLevel)parent.careerDifficulty) : (OptionsManager.Instance.Level));
                zoom *= 0.5f + (0.5f * (cLv / 4f));                
            }

            // The aim offset starts at zero, and only X and Y are set below.
            Vector3D sZ = new Vector3D();

            GameInstance.NOPLn("LD: " + lineOffset + " ; " + lengthOffset);
            if (GameInstance.VERBOSE)
                GameInstance.NOP("CONCETRATION: " + zoom + " BEFORE: " + sZ);

            // Concentration above 10 counts as 10. Rash widens line errors by up to 50% and length
            // errors by up to 12.5%. Example: lineOffset 0.3, zoom 4, rash 0.2 gives X = 0.3 × 4 ×
            // 1.1 = 1.32.
            sZ.X += lineOffset * Math.Min(10f, zoom) * (1f + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash * 0.5f);
            sZ.Y += lengthOffset * Math.Min(10f, zoom) * (1f + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash * 0.125f);

            if (GameInstance.VERBOSE)
                GameInstance.NOPLn(" AFTER: " + sZ);

            // The same vector object is stored on the description and on the parent, together with
            // the final concentration.
            PlayerDescriptionManager.Instance.ActiveBowlerDescription.Circle = sZ;

            parent.Circle = sZ;
            parent.Concentration = zoom;
        }

        /// <summary>
        /// Adds the two panel toggle buttons (indices 1000 and 1001), only in practice mode and
        /// only when the HUD is shown. The scan for 1000 keeps repeated calls from adding
        /// duplicates.
        /// </summary>
        public void CreateMenu2()
        {
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
                return;

            if (option == null)
            {
                option = new List<MenuOption>();
            }

            for (int i = 0; i < option.Count; i++) 
            {
                if (option[i].Index == 1000)
                {
                    return;
                }
            }

            if (OptionsManager.Instance.ShowHUD)
            {
                // The arrow image reflects whether the batsman panel is currently shown. The
                // second button does the same for the bowler panel.
                option.Add(new MenuOptionImage(OpenGL.Width - 25, 5, OpenGL.Width, 65, 1000, false, "gui", "gui", parent.showBatsman ? "next" : "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width - 25, 70, OpenGL.Width, 130, 1001, false, "gui", "gui", parent.showBowler ? "next" : "prev"));
            }
        }

        /// <summary>
        /// Builds one of three button layouts. In career it appends a simulate/play toggle and a
        /// menu button. In a normal match it rebuilds a centred bottom bar. In practice it rebuilds
        /// side panels for hands, bowler type, length and line. Initial coordinates are
        /// placeholders where the layout loops below rewrite them.
        /// </summary>
        private void CreateMenu()
        {
            int w;
            int x, y, w2;

            if (parent.IsCareer)
            {
                // The icon and tooltip follow QuickSim, so the same index 5 reads "Play game"
                // while simulating.
                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, false, "gui", "gui", parent.QuickSim ? "action" : "simulate", parent.QuickSim ? "Play game" : "Simulate inning"));
                option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, false, "gui", "gui", "menu", "Go to menu"));

                // Two 30-pixel buttons with a 5-pixel gap make 65 pixels, centred on the screen
                // width.
                w = 30 + 35;
                x = OpenGL.Width / 2 - w / 2;
                // Only the last two entries, the ones just appended, are moved to the bottom edge.
                // Anything already in the list keeps its place.
                for (y = option.Count - 2; y < option.Count; y++)
                {
                    // The button's original height is kept while it is anchored so its bottom sits
                    // at Height − 1.
                    w2 = option[y].y2 - option[y].y1;
                    option[y].y1 = OpenGL.Height - 1 - w2;
                    option[y].x1 = x;
                    option[y].y2 = option[y].y1 + w2;
                    option[y].x2 = x + 30;

                    x += 35;
                }
                return;
            }

            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                // A fresh list is built so rebuilding after a click does not duplicate buttons.
                option = new List<MenuOption>();

                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, false, "gui", "gui", parent.QuickSim ? "action" : "simulate", parent.QuickSim ? "Play game" : "Simulate inning"));
                // Indices 100, 101 and 102 simulate 1, 5 or 10 more overs, and 110 sets the
                // quick-simulation end to 10101. The switch in ProcessInput handles them.
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S1", 100, false));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S5", 101, false));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S10", 102, false));
                option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "W", 110, false));
                option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 6, false, "gui", "gui", "stats", "Go to statistics menu"));
                option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, false, "gui", "gui", "menu", "Go to menu"));

                // Seven buttons at a 35-pixel pitch, with the last one 30 wide: 6 × 35 + 30 = 240
                // pixels, centred.
                w = (option.Count - 1) * 35 + 30;
                x = OpenGL.Width / 2 - w / 2;
                for (y = 0; y < option.Count; y++)
                {
                    w2 = option[y].y2 - option[y].y1;
                    option[y].y1 = OpenGL.Height - 1 - w2;
                    option[y].x1 = x;
                    option[y].y2 = option[y].y1 + w2;
                    option[y].x2 = x + 30;

                    x += 35;
                }

                return;
            }

            option = new List<MenuOption>();
            // This height is used only to centre the right-hand column vertically.
            w = 25 * 7 + 5 * 6; // 7 items, 6 pads
            int y2 = OpenGL.Height / 2 - w / 2;

            // A button is drawn selected when its setting matches. The batsman lookup uses innings
            // 0's facing index, as cases 10 and 11 in ProcessInput do when they change it.
            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 10, PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[0].Facing].Name].BattingHand == PlayerDescription.HandType.Right, "gui", "gui", "batter_right", "Right-handed batsman"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 11, PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[0].Facing].Name].BattingHand == PlayerDescription.HandType.Left, "gui", "gui", "batter_left", "Left-handed batsman"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 12, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].BowlingHand == PlayerDescription.HandType.Right, "gui", "gui", "bowler_right", "Right-handed bowler"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 13, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].BowlingHand == PlayerDescription.HandType.Left, "gui", "gui", "bowler_left", "Left-handed bowler"));
            y2 += 30;

            // Fast is selected for any bowler who is neither off-spin nor leg-spin.
            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 14, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type != PlayerDescription.BowlerType.OffSpin && PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type != PlayerDescription.BowlerType.LegSpin, "gui", "gui", "delivery_fast", "Fast"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 15, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type == PlayerDescription.BowlerType.OffSpin, "gui", "gui", "delivery_spin_off", "Off-spin"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y2, OpenGL.Width - 5, y2 + 25, 16, PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type == PlayerDescription.BowlerType.LegSpin, "gui", "gui", "delivery_spin_leg", "Leg-spin"));

            // The left column is recentred on a fixed 175-pixel height.
            w = 175;
            y2 = OpenGL.Height / 2 - w / 2;

            // For a spinner keepOrig is false, so every length button is drawn selected whatever
            // parent.length holds.
            bool keepOrig = PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type != PlayerDescription.BowlerType.OffSpin && PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type != PlayerDescription.BowlerType.LegSpin;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 17, !keepOrig || parent.length == Ball.LengthState.Short, "gui", "gui", "short", "Short"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 18, !keepOrig || parent.length == Ball.LengthState.Good, "gui", "gui", "good", "Good"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 19, !keepOrig || parent.length == Ball.LengthState.Full, "gui", "gui", "full", "Full"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 24, !keepOrig || parent.length == Ball.LengthState.Any, "gui", "gui", "any_length", "Any"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 20, parent.line == Ball.LineState.Off, "gui", "gui", "off", "Off"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 21, parent.line == Ball.LineState.Middle, "gui", "gui", "middle", "Middle"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 22, parent.line == Ball.LineState.Leg, "gui", "gui", "leg", "Leg"));
            y2 += 30;

            option.Add(new MenuOptionImageOver(5, y2, 35, y2 + 25, 23, parent.line == Ball.LineState.Any, "gui", "gui", "any_line", "Any"));
            
            // Index 0 opens the in-game menu.
            option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 13, 5, OpenGL.Width / 2 + 13, 35, 0, false, "gui", "gui", "menu", "Go to menu"));
        }

        /// <summary>
        /// Each run-up starts from a zeroed ball clock and cleared pre-delivery data. The special
        /// range follows the delivery type: swing, seam and spin types take their per-type maximum
        /// from the bowler description, while Normal, ArmBall, TopSpin and Flipper get 0. Any other
        /// type leaves both fields at their default 0.
        /// </summary>
        public GameStateRunUp()
        {
            Ball.Instance.Time = 0f;
            Ball.Instance.ClearPre();

            bowler = null;

            speed = 0f;
            special = 0f;

            firstRun = true;

            // Tick count used for the 2500 ms automatic start in ProcessInput.
            start = Sdl.SDL_GetTicks();

            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Normal)
            {
                minSpecial = 0f;
                maxSpecial = 0f;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.Normal;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SwingLeg)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSwingLeg;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SwingLeg;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SwingOff)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSwingOff;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SwingOff;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SeamLeg)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSeamLeg;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SeamLeg;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.SeamOff)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSeamOff;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.SeamOff;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpinLeg;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.LegSpin;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
            {
                minSpecial = 0f;
                maxSpecial = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpinOff;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.OffSpin;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.ArmBall)
            {
                minSpecial = 0f;
                maxSpecial = 0f;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.ArmBall;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.TopSpin)
            {
                minSpecial = 0f;
                maxSpecial = 0f;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.TopSpin;
            }
            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Flipper)
            {
                minSpecial = 0f;
                maxSpecial = 0f;
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType = PlayerDescription.BallType.Flipper;
            }
        }

        /// <summary>
        /// Records one replay frame for every object on the field. Camera offset and wait time are
        /// stored only when the replay system asks for an update. ProcessInput calls this once per
        /// sub-step, and again right before returning mid-jump.
        /// </summary>
        public void UpdateReplays()
        {
            if (GameObjectReplay.DoUpdate)
            {
                parent.Offset.Add(new Vector2D(parent.Camera.Offset.X, parent.Camera.Offset.Y));
                parent.WaitTimes.Add(parent.waitTime);
            }

            Ball.Instance.AddReplay();

            parent.Stumps[0].AddReplay();
            parent.Stumps[1].AddReplay();
            parent.Bowler.AddReplay();
            parent.WicketKeeper.AddReplay();
            parent.Batsman[0].AddReplay();
            parent.Batsman[1].AddReplay();
            parent.Umpires[0].AddReplay();
            parent.Umpires[1].AddReplay();

            // Only the first Fielders entries of the array are live players.
            for (int i = 0; i < parent.Fielders; i++)
            {
                parent.Fielder[i].AddReplay();
            }
        }

        /// <summary>
        /// first triggers the one-time keeper setup and circle offset, and waiting holds the "press
        /// any key" prompt until input arrives.
        /// </summary>
        private bool first = true;
        private bool waiting = true;

        /// <summary>
        /// Works out the vertical release velocity (VZ) of the ball. For a CPU bowler it repeatedly
        /// simulates the flight from the release point, nudging Z velocity by 0.01 until the
        /// landing Y reaches the description's ActualPosition.Y. It stores the prediction in
        /// Ball.Pred, then restores the ball. A human bowler's VZ is left at 0.
        /// </summary>
        private void Process(float ms)
        {
            // The release point sits at the bowler's position, raised to the bowler's height.
            Vector3D Pos = parent.Bowler.Position.Copy();
            Pos.Z = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height;

            Vector3D Act = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition;
            bool spin = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin;

            // Y velocity is negative: the ball travels toward decreasing Y, at 1/40 of the
            // delivery speed, so 120 gives −3.
            float spd = -PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed / 40f;
            Vector3D New = new Vector3D();
            Vector3D Velocity = new Vector3D();
            Velocity.X = 0f;
            Velocity.Y = spd;
            Velocity.Z = 0f;

            // Starting 20 units ahead in Y matches where ProcessInput holds the ball in the hand.
            Vector3D Start = Pos.Copy();
            Start.Y += 20f;

            Vector3D Pred = null;

            if (Ball.Instance.FreeHit)
            {
                parent.Message = new string[] { "FREE HIT" };
            }

            if (TeamManager.Instance.IsCPUBowling())
            {
                Velocity.X = 0f;
                // Initial guess: upward (+1) for spin, downward (−1) for pace.
                if (spin)
                {
                    Velocity.Z = 1f;
                }
                else
                {
                    Velocity.Z = -1f;
                }

                // oD starts at −1 so the first pass can never satisfy D < oD. inc remembers
                // whether the previous step got closer.
                float oZ = 0f;
                float oD = -1f;
                bool inc = false;

                // Move xZ forward, until ball falls on spot ...
                while (true)
                {
                    // Each trial restarts the shared ball from the release point with the trial
                    // velocity.
                    Ball.Instance.Position = Start.Copy();
                    Ball.Instance.Velocity = Velocity.Copy();
                    Ball.Instance.State = Ball.BallState.Bowled;
                    Ball.Instance.Bounced = false;

                    // Move it..
                    float oY = 0f;
                    // The ball advances until it reaches the ground or bounces. oY keeps the Y
                    // from before the last update.
                    while (Ball.Instance.Position.Z > 0f && !Ball.Instance.Bounced)
                    {
                        oY = Ball.Instance.Position.Y;
                        Ball.Instance.Update(true, ms, 0f, PlayerDescription.HandType.Left, New, false, false, parent.Cloud != null ? parent.Cloud.CloudCover : 0f, GameInstance.GameMode.None);
                    }
                    // Landing Y is taken from the last step above ground, and clearing the state
                    // keeps the trial from counting as a real delivery.
                    Ball.Instance.Position.Y = oY;
                    Ball.Instance.State = Ball.BallState.None;
                    
                    // Check distance
                    float D = Math.Abs(Ball.Instance.Position.Y - Act.Y);
                    // The search stops when a step got closer and is within (1 − skill) × 6 units
                    // (1.2 for skill 80), or when the distance starts growing again after
                    // improving. Both exits keep the previous step's Z velocity.
                    if ((D < oD && D < (1f - PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f) * 6f) || 
                        (inc && D > oD))
                    {
                        Pred = Ball.Instance.Position.Copy();
                        Velocity.Z = oZ;
                        break;
                    }
                    
                    inc = D < oD;
                    oZ = Velocity.Z;
                    oD = D;
 
                    // If the trial landed at a smaller Y than the target, Z velocity drops by
                    // 0.01; otherwise it rises by 0.01.
                    if (Ball.Instance.Position.Y < Act.Y)
                    {
                        Velocity.Z -= 0.01f;
                    }
                    else
                    {
                        Velocity.Z += 0.01f;
                    }
                }
                if (GameInstance.VERBOSE)
                    GameInstance.NOPLn("\nACTUAL-Y: " + PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y + " PRED-Y: " + Pred.Y + "\n");
                // The prediction keeps the simulated Y but takes X from the intended landing spot
                // and lies on the ground.
                Ball.Instance.Pred = Pred.Copy();
                Ball.Instance.Pred.X = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.X;
                Ball.Instance.Pred.Z = 0;
                // The shared ball is reset so none of the trial flights remain in its state.
                Ball.Instance.Position = Start.Copy();
                Ball.Instance.Velocity = new Vector3D();
                Ball.Instance.State = Ball.BallState.None;
                Ball.Instance.Bounced = false;
                Ball.Instance.BouncedAt = null;
            }
            
            // This overwrites the −1000 that ProcessInput sets on the first frame.
            PlayerDescriptionManager.Instance.ActiveBowlerDescription.VZ = Velocity.Z;

            GameInstance.NOPLn("V.Z: " + Velocity.Z);
        }

        /// <summary>
        /// Switches the match into quick simulation until over 1000 of the current innings and
        /// turns the simulate option off. It uses the same settings as button 5 outside career.
        /// </summary>
        public void ProcessSim()
        {
            parent.QuickSim = true;
            parent.QuickSimEnd = 1000;
            parent.QuickSimInn = parent.InningNumber;

            OptionsManager.Instance.Simulate = false;

            parent.Simulation.CreateMenu();
        }

        public void ProcessNone()
        {

        }

        /// <summary>
        /// Standard ellipse test with semi-axes w and h centred at (ex, ey). Example: a point 3
        /// units right of the centre with w = 4 gives 9 / 16 ≤ 1, so it is inside.
        /// </summary>
        public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
        {
            float dx = px - ex;
            float dy = py - ey;
            return (dx * dx) / (w * w) + (dy * dy) / (h * h) <= 1;
        }

        /// <summary>
        /// Runs every frame. It does one-time setup, hit-tests and dispatches menu clicks, waits
        /// for a key outside practice, starts the run-up, and then steps the run-up, jump and
        /// release. On release it switches to GameStateDeliver.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // IgnoreSwitch is raised around the keeper's state and animation changes, as with the
            // bowler later, so they are applied together.
            if (first)
            {
                parent.WicketKeeper.IgnoreSwitch = true;
                parent.WicketKeeper.State = Player.PlayerState.Waiting;
                parent.WicketKeeper.SubState = Player.PlayerSubState.DirectionSouth;
                parent.WicketKeeper.Animation = "idle_stumps";
                parent.WicketKeeper.RepeatAnimation = false;
                parent.WicketKeeper.IgnoreSwitch = false;

                first = false;

                // The aim offset from Calculate is added once here. land1 then starts from the
                // offset spot.
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Add(parent.Circle);
                // A human bowler's aim during the run-up starts from the chosen spot.
                land1 = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Copy();
            }

            // The bottom strip is 35 pixels. Exactly on the boundary neither branch runs, so the
            // previous visibility is kept.
            if (SDL.MouseY > (OpenGL.Height - 35) && wakeup > 0f)
            {
                hideOption = false;
            }
            else if (SDL.MouseY < (OpenGL.Height - 35) || wakeup <= 0f)
            {
                hideOption = true;
            }

            // Menus are built lazily on the first frame, once screen sizes and match state can be
            // read.
            if (option == null || option.Count == 0)
            {
                CreateMenu();
                CreateMenu2();
            }

            lastMS = ms;

            int i;
            if (firstRun)
            {
                Ball.Instance.Timing = 0f;

                // A free hit adds an event line to the commentary, wrapped in [event] tags when
                // IsPCPL is set, between two blank lines.
                if (Ball.Instance.FreeHit)
                {
                    parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                    if (OptionsManager.Instance.IsPCPL)
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add("[event]" + CommentaryManager.Instance.GetEventCommentary(-33, parent) + "[/event]");
                    }
                    else
                    {
                        parent.InningStatistics[parent.InningNumber].Commentary.Add(CommentaryManager.Instance.GetEventCommentary(-33, parent));
                    }
                    parent.InningStatistics[parent.InningNumber].Commentary.Add("");
                }
                
                for (i = 0; i < parent.Fielders; i++)
                {
                    parent.Fielder[i].Face();
                }
                parent.commentTime = 1000f;
                // VZ is set to −1000 until Process writes the computed value. Quick simulation
                // skips Process, so there it stays −1000.
                PlayerDescriptionManager.Instance.ActiveBowlerDescription.VZ = -1000f;
                // The bowler's start of run-up position is saved before the bowler moves.
                parent.Bowler.OriginalPosition = parent.Bowler.Position.Copy();
                
                // Rash rises for variations and falls for the bowler's stock ball. Example: a pace
                // bowler with skill 0.6 bowling a swing ball with ActualSpecial 10 gains 0.1 × 0.7
                // × 1.5 = 0.105, while a Normal ball loses 0.06.
                float skill = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f;
                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                {
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash -= 0.1f * skill;
                    }
                    else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.TopSpin ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.ArmBall ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Flipper ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Normal)
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash += 0.1f * (1f - skill * 0.5f);
                    }
                    else
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash += 0.1f * (1f - (skill * 0.5f)) * (1f + Math.Min(1f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f));
                    }
                }
                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)
                {
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash -= 0.1f * skill;
                    }
                    else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.TopSpin ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.ArmBall ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Flipper ||
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Normal)
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash += 0.1f * (1f - skill * 0.5f);
                    }
                    else
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash += 0.1f * (1f - (skill * 0.5f)) * (1f + Math.Min(1f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f));
                    }
                }
                else 
                {
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.Normal)
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash -= 0.1f * skill;
                    }
                    else
                    {
                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash += 0.1f * (1f - (skill * 0.5f)) * (1f + Math.Min(1f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f));
                    }
                }

                // Rash is clamped to [0, 1] after the adjustment.
                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash < 0f)
                {
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash = 0f;
                }
                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash > 1f)
                {
                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash = 1f;
                }
                
            }

            // While paused nothing below runs, including the menu handling and the second
            // first-run block.
            if (paused)
            {
                return;
            }

            if (option != null)
            {
                idx = -1;

                // The first option whose area contains the mouse wins.
                for (i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        idx = option[i].Index;
                        break;
                    }
                }
            }

            if (SDL.LeftButton && idx != -1)
            {
                int a = parent.InningStatistics[parent.InningNumber].Facing;
                int b = (a + 1) % 2;

                // The loop busy-waits until the button is released, so one press triggers only one
                // action.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (idx)
                {
                    // Cases 1 to 3 return at once because a management screen now sits on top of
                    // this state.
                    case 0:
                        parent.AddState(new GameStateInGameMenu(), false);
                        break;
                    case 1:
                        parent.AddState(new GameStateManageBatsman(parent.InningStatistics[parent.InningNumber].Batter1), false);
                        return;
                    case 2:
                        parent.AddState(new GameStateManageBatsman(parent.InningStatistics[parent.InningNumber].Batter2), false);
                        return;
                    case 3:
                        parent.AddState(new GameStateManageBowler(PlayerDescriptionManager.Instance.ActiveBowler), false);
                        return;
                    // The simulate targets count from the innings' current over total, so 100
                    // stops one over later.
                    case 100:
                        parent.QuickSim = true; 
                        parent.QuickSimEnd = parent.InningStatistics[parent.InningNumber].Over.Count + 1;

                        parent.Simulation.CreateMenu();
                        CreateMenu();
                        break;
                    case 101:
                        parent.QuickSim = true;
                        parent.QuickSimEnd = parent.InningStatistics[parent.InningNumber].Over.Count + 5;

                        parent.Simulation.CreateMenu();
                        CreateMenu();
                        break;
                    case 102:
                        parent.QuickSim = true; 
                        parent.QuickSimEnd = parent.InningStatistics[parent.InningNumber].Over.Count + 10;

                        parent.Simulation.CreateMenu();
                        CreateMenu();
                        break;
                    // In career, index 5 only turns off live action and does not start a
                    // simulation.
                    case 5:
                        if (parent.IsCareer)
                        {
                            parent.liveAction = false;
                            break;
                        }
                        parent.QuickSim = true;
                        parent.QuickSimEnd = 1000;

                        parent.Simulation.CreateMenu();
                        CreateMenu();
                        break;
                    case 6:
                        parent.AddState(new GameStateStatsMenu(true, false), false);
                        break;
                    // Powerplay, declaration and new ball change match state, so the bar is
                    // rebuilt to reflect them.
                    case 7:
                        parent.NextBowlingPowerplay();
                        CreateMenu();
                        break;
                    case 8:
                        parent.Declare();
                        CreateMenu();
                        break;
                    case 9:
                        parent.TakeNewBall();
                        CreateMenu();
                        break;
                    case 110:
                        parent.QuickSim = true;
                        parent.QuickSimEnd = 10101;

                        parent.Simulation.CreateMenu();
                        CreateMenu();
                        break;
                    // Practice buttons change the setting and push a delivery chooser on top. The
                    // check after the switch then finds another state on top and returns.
                    case 10:
                        PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[0].Facing].Name].BattingHand = PlayerDescription.HandType.Right;
                        GameState gs = new GameStateChooseDelivery();
                        gs.Parent = Parent;
                        parent.State.Push(gs);
                        break;
                    case 11:
                        PlayerDescriptionManager.Instance.List[parent.Batsman[parent.InningStatistics[0].Facing].Name].BattingHand = PlayerDescription.HandType.Left;
                        GameState gs2 = new GameStateChooseDelivery();
                        gs2.Parent = Parent;
                        parent.State.Push(gs2);
                        break;
                    case 12:
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].BowlingHand = PlayerDescription.HandType.Right;
                        GameState gs3 = new GameStateChooseDelivery();
                        gs3.Parent = Parent;
                        parent.State.Push(gs3);
                        break;
                    case 13:
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].BowlingHand = PlayerDescription.HandType.Left;
                        GameState gs4 = new GameStateChooseDelivery();
                        gs4.Parent = Parent;
                        parent.State.Push(gs4);
                        break;
                    case 14:
                        // Choosing Fast overwrites the bowler's speed range and swing and seam
                        // limits with fixed preset values.
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type = PlayerDescription.BowlerType.Fast;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpeed = 150f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MinSpeed = 130f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSwingLeg = 10f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSwingOff = 10f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSeamLeg = 20f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSeamOff = 20f;
                        GameState gs5 = new GameStateChooseDelivery();
                        gs5.Parent = Parent;
                        parent.State.Push(gs5);
                        break;
                    case 15:
                        // NOTE can't have 1 speed without the other...

                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type = PlayerDescription.BowlerType.OffSpin;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpeed = 100f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MinSpeed = 60f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpinOff = 20f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpinLeg = 0;

                        GameState gs6 = new GameStateChooseDelivery();
                        gs6.Parent = Parent;
                        parent.State.Push(gs6);
                        break;
                    case 16:
                        // NOTE can't have 1 speed without the other...

                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type = PlayerDescription.BowlerType.LegSpin;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpeed = 100f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MinSpeed = 60f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpinOff = 10f;
                        PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpinLeg = 20f;

                        GameState gs7 = new GameStateChooseDelivery();
                        gs7.Parent = Parent;
                        parent.State.Push(gs7);
                        break;
                    case 17:
                        parent.length = Ball.LengthState.Short;

                        GameState gs8 = new GameStateChooseDelivery();
                        gs8.Parent = Parent;
                        parent.State.Push(gs8);
                        break;
                    case 18:
                        parent.length = Ball.LengthState.Good;

                        GameState gs9 = new GameStateChooseDelivery();
                        gs9.Parent = Parent;
                        parent.State.Push(gs9);
                        break;
                    case 19:
                        parent.length = Ball.LengthState.Full;

                        GameState gs10 = new GameStateChooseDelivery();
                        gs10.Parent = Parent;
                        parent.State.Push(gs10);
                        break;
                    case 20:
                        parent.line = Ball.LineState.Off;

                        GameState gs11 = new GameStateChooseDelivery();
                        gs11.Parent = Parent;
                        parent.State.Push(gs11);
                        break;
                    case 21:
                        parent.line = Ball.LineState.Middle;

                        GameState gs12 = new GameStateChooseDelivery();
                        gs12.Parent = Parent;
                        parent.State.Push(gs12);
                        break;
                    case 22:
                        parent.line = Ball.LineState.Leg;

                        GameState gs13 = new GameStateChooseDelivery();
                        gs13.Parent = Parent;
                        parent.State.Push(gs13);
                        break;
                    case 23:
                        parent.line = Ball.LineState.Any;

                        GameState gs14 = new GameStateChooseDelivery();
                        gs14.Parent = Parent;
                        parent.State.Push(gs14);
                        break;
                    case 24:
                        parent.length = Ball.LengthState.Any;

                        GameState gs15 = new GameStateChooseDelivery();
                        gs15.Parent = Parent;
                        parent.State.Push(gs15);
                        break;
                    // Panel toggles rebuild both menus so the arrow images match the new
                    // visibility.
                    case 1000:
                        parent.showBatsman = !parent.showBatsman;
                        CreateMenu();
                        CreateMenu2();
                        break;
                    case 1001:
                        parent.showBowler = !parent.showBowler;
                        CreateMenu();
                        CreateMenu2();
                        break;
                    // Returns before the rest of the frame runs.
                    case 200:
                        parent.ViewCommentary = !parent.ViewCommentary;
                        CreateMenu();
                        return;
                    default:
                        break;
                }
            }

            // Per-delivery reset: boundary flags and ball, bat and field descriptions are cleared
            // so the previous ball's text does not carry over.
            if (firstRun)
            {
                Ball.Instance.WasBoundary = false;
                Ball.Instance.WasSix = false;

                parent.InningStatistics[parent.InningNumber].BallDescr1 = null;
                parent.InningStatistics[parent.InningNumber].BallDescr2 = null;
                parent.InningStatistics[parent.InningNumber].BatDescr = null;
                parent.InningStatistics[parent.InningNumber].FieldDescr = null;

                if (Ball.Instance.FreeHit)
                {
                    parent.AddMessage("FREE HIT", new Colour(1f, 0f, 0f, 0.75f), 5);
                }

                // Places the icon camera relative to the pitch geometry.
                temp.Offset = new Vector2D(-260 - PitchDescription.OFFSET, -50 - PitchDescription.PITCH_LENGTH / 2);

                // Built once per process: a six-quad box, with the first two faces textured from
                // two quarters of the image and the rest untextured. It is then processed and
                // scaled to 32 × 32 × 8.
                if (model == null)
                {
                    model = new IsoModel();
                    model.Texture = TextureManager.Instance.GetTexture(".\\textures\\replay.bmp");

                    model.AddQuad(0.000001f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
                        new Vector2D(0, 0), new Vector2D(0.5f, 0f), new Vector2D(0.5f, 0.5f), new Vector2D(0f, 0.5f)
                        , 3);

                    model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1),
                        new Vector2D(0.5f, 0.5f), new Vector2D(1, 0.5f), new Vector2D(1f, 1), new Vector2D(0.5f, 1f)
                        , 3);

                    model.AddQuad(0.000001f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1),
                        new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0)
                        , 3);

                    model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1),
                        new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0)
                        , 3);

                    model.AddQuad(0.000001f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1)
                        , new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 3);

                    model.AddQuad(0.000001f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1)
                        , new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 3);

                    model = model.Triangulate(0.000001f);
                    model.Normalize();
                    model.Center(null);
                    model.Discize(0.000001f, 1f);
                    model.Normalize();
                    model.Scaling = new Vector3D(32, 32, 8);
                    model.GetCenter();
                    model.GetDimensions();
                }

                // The spin of the icon restarts with each delivery.
                model.Rotation = new Vector3D();

                Ball.Instance.Time = 0f;

                // Stats are shown on about half of the deliveries.
                parent.ShowStats = r.NextDouble() > 0.5;

                int a = parent.InningStatistics[parent.InningNumber].Facing;
                int b = (a + 1) % 2;

                speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MinSpeed;

                // HUD info choice. A quarter of the time it picks 1 (33%), 0 (17%), 2 (25%) or 3
                // (25%). Otherwise, 4 comes up 25% of the time, or 5 is used.
                float rn = (float)r.NextDouble();
                if (rn < 0.25f)
                {
                    rn = (float)r.NextDouble();
                    if (rn < 0.33f)
                    {
                        parent.Info = 1; // Current partnership
                    }
                    else if (rn < 0.5)
                    {
                        parent.Info = 0; // Runrate
                    }
                    else if (rn < 0.75f)
                    {
                        parent.Info = 2; // Current bowler breakdown
                    }
                    else 
                    {
                        // Without a current partnership, 3 falls back to 2.
                        parent.Info = 3; // Highest partnership
                        if (parent.InningStatistics[parent.InningNumber].CurrentPartnership == null)
                        {
                            parent.Info = 2;
                        }
                    }
                }
                else
                {
                    rn = (float)r.NextDouble();
                    if (rn < 0.25f)
                    {
                        parent.Info = 4; // Current bowler analysis
                    }
                    else
                    {
                        // This is reached with probability 0.75 × 0.75, and a bowler with fewer
                        // than two recorded overs is switched to 4.
                        parent.Info = 5; // 25% chance of nothing
                        
                        if (parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(PlayerDescriptionManager.Instance.ActiveBowler))
                            if (parent.InningStatistics[parent.InningNumber].Bowler[PlayerDescriptionManager.Instance.ActiveBowler].Over.Count < 2)
                            {
                                parent.Info = 4;
                            }

                        // From the second innings on, after more than 5 overs, 6 comes up a
                        // quarter of the time. Otherwise 7 is chosen, except in split play when
                        // the split condition below fails.
                        if (parent.InningNumber > 0)
                        {
                            if (parent.InningStatistics[parent.InningNumber].Over.Count > 5)
                            {
                                if (r.NextDouble() > 0.75)
                                {
                                    parent.Info = 6; // Overall win vs loss 
                                }
                                else if ((parent.Mode == GameInstance.GameMode.Split || parent.IsSplit) && parent.SplitCount < 3 && parent.InningStatistics[(parent.InningNumber + 1) % 2].Wickets != parent.Wickets)
                                {
                                    bool f = parent.InningNumber > 0 && (parent.InningStatistics[0].Wickets == 0 || parent.InningStatistics[0].Over.Count >= 45);
                                    if (f)
                                    {
                                        parent.Info = 7; // Overall win vs loss 
                                    }
                                }
                                else
                                {
                                    parent.Info = 7; // Overall win vs loss
                                }
                            }
                        }
                        
                    }
                }

                // A six off the previous ball overrides every choice above.
                if (parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count > 0)
                {
                    if (parent.InningStatistics[parent.InningNumber].CurrentOver.Ball[parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count - 1].Runs == 6)
                    {
                        parent.Info = 8; // Six
                    }
                }

                // Early in an over, with fewer than 2 balls, any positive choice is reset to 0,
                // even a six.
                if (parent.Info > 0)
                {
                    if (parent.InningStatistics[parent.InningNumber].CurrentOver.Ball.Count < 2)
                    {
                        parent.Info = 0;
                    }
                }

                Field.Instance.ClearSplash();

                firstRun = false;

                if (parent.Bowler != null && PlayerDescriptionManager.Instance.List.ContainsKey(parent.Bowler.Name))
                {
                    float bowlSpeed = PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpeed / 150f;
                }
            }

            // Outside practice and quick simulation, nothing else runs after the first frame until a key or click. The
            // loop waits for release so the same press does not also start the run-up.
            if (waiting && parent.IsPracticing == GameInstance.PracticeMode.None && !parent.QuickSim)
            {
                // start was recorded at construction, so if this wait lasts more than 2500 ms the
                // run-up begins on the first frame after it ends.
                if (SDL.KeyPressed || SDL.MouseClicked)
                {
                    while (SDL.KeyPressed || SDL.MouseClicked)
                    {
                        SDL.Update();
                    }

                    waiting = false;
                }

                return;
            }

            // Starts the run-up once. Triggers are a key or click, 2500 ms since construction,
            // quick simulation, or a simulated match.
            if (bowler == null && 
                (SDL.KeyPressed || Sdl.SDL_GetTicks() - start > 2500 || SDL.MouseClicked || parent.QuickSim || TeamManager.Instance.IsSimulated()))
            {
                Ball.Instance.State = Ball.BallState.None;

                bowler = parent.Bowler;

                bool spin = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin;
       
                float skilF = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f;

                // Target Y is pitch Y + pitch length − 26, plus 16 for spin or height + 4 for
                // pace. From that it subtracts 12 × (speed ratio × (1 − 0.05 × skill))², and adds
                // 2 per no-ball up to 6. Example: 135 of 150 at skill 0.8 gives (0.9 × 0.96)² × 12
                // ≈ 8.96.
                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualMaxSpecial > 0f)
                {
                    target = new Vector3D(Ball.Instance.Approach, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH - 26f + (spin ? 16f : PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height + 4f)
                        - (float)Math.Pow((Math.Min(150f, PlayerDescriptionManager.Instance.List[bowler.Name].ActualSpeed) / (float)PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed) * (1f - skilF * 0.05f), 2.0) * 12f
                        + Math.Min(6, parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].NoBalls * 2)
                        , 0);
                }
                else
                {
                    target = new Vector3D(Ball.Instance.Approach, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH - 26f + (spin ? 16f : PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height + 4f)
                        - (float)Math.Pow((Math.Min(150f, PlayerDescriptionManager.Instance.List[bowler.Name].ActualSpeed) / (float)PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed) * (1f - skilF * 0.05f), 2.0) * 12f
                        + Math.Min(6, parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].NoBalls * 2)
                        , 0);
                }

                // The current over is added to the bowler's overs and stats are recalculated, so
                // the NoBalls read on the next line include this over. It is removed and
                // recalculated again right after.
                parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Add(parent.InningStatistics[parent.InningNumber].CurrentOver);
                parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Recalculate();

                // A rash bowler's target moves back by (4 − no-balls, at least 0) × Rash. Example:
                // rash 0.5 with 1 no-ball gives 1.5.
                target.Y -= (Math.Max(0, 4 - parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].NoBalls)) * PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash;

                parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Remove(parent.InningStatistics[parent.InningNumber].CurrentOver);
                parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Recalculate();

                // tgtY keeps the value before the height correction, and the stride checks compare
                // against it.
                tgtY = target.Y;

                float fr = 1;
                // fr is 1, so half the bowler's height is taken off, then 12 is added back.
                target.Y -= PlayerDescriptionManager.Instance.ActiveBowlerDescription.Height * ((spin ? 0.5f : 0.5f) / fr);
                target.Y += 12f;

                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("TARGETY: " + target.Y + " / " + (Pitch.Instance.Position.Y + 177));

                bowler.Position.X = Ball.Instance.Approach;

                parent.ResetNonFacing();
                
                float pX = bowler.Position.X;

                // In simulation the bowler is placed at the release spot and the ball is marked
                // bowled without any animation. Process runs only outside quick simulation.
                if (OptionsManager.Instance.Simulate || parent.QuickSim)
                {
                    bowler.Position.Y = 170 - PitchDescription.PITCH_LENGTH / 2;
                    bowler.Position.X = Ball.Instance.Approach;
                    bowler.Position.Z = 0;
                    bowler.Stop();
                    bowler.SubState = Player.PlayerSubState.DirectionNorth;
                    Ball.Instance.State = Ball.BallState.Bowled;

                    if (!parent.QuickSim)
                    {
                        Process(ms);
                    }

                    if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                        GameInstance.NOPLn("LAND: " + bowler.Position.Y);

                    for (i = 0; i < parent.Fielders; i++)
                    {
                        parent.Fielder[i].ForceStop();
                    }

                    // The locked shot (normally −1 here) goes to the delivery state.
                    SwitchState(true, new GameStateDeliver(locked));

                    return;
                }

                // A human bowler's pace factor includes MaxSpeed / 150, and the spinner call
                // multiplies by it again. Example: a human spinner with MaxSpeed 90 runs at 0.6 ×
                // 0.6 = 0.36. A human pace bowler at 150 runs at 1 × 1.75.
                float spd = 1;
                if (!TeamManager.Instance.IsCPUBowling())
                {
                    spd = PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f;
                }

                // Movement is stopped before MoveTo so the new target and speed replace any
                // earlier motion.
                parent.Bowler.ForceStop();

                if (spin)
                {
                    bowler.SubRole = Player.PlayerSubRole.Spinner;
                    bowler.MoveTo(lastMS, target, 1f * spd * (PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f), parent.Mode);

                    bowler.IgnoreSwitch = true;
                    bowler.Animation = "runup_slow";
                    bowler.IgnoreSwitch = false;
                }
                else
                {
                    bowler.SubRole = Player.PlayerSubRole.Seamer;
                    bowler.MoveTo(lastMS, target, 1f * spd * (1f + (PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f * 0.75f)), parent.Mode);

                    bowler.IgnoreSwitch = true;
                    bowler.Animation = "runup_fast";
                    bowler.IgnoreSwitch = false;
                    if (bowler.Velocity.Y > -1f)
                    {
                        Console.WriteLine("");
                    }
                }

                // E is the centre of the pitch.
                Vector3D E = Pitch.Instance.Position.Copy().Add(new Vector3D(PitchDescription.PITCH_WIDTH / 2, PitchDescription.PITCH_LENGTH / 2, 0f));
                for (i = 0; i < parent.Fielders; i++)
                {
                    // Fielders outside an ellipse of 28% of the boundary radii around the pitch
                    // centre walk in toward the centre, and those already inside stay put.
                    if (!IsPointInsideEllipse(parent.Fielder[i].Position.X, parent.Fielder[i].Position.Y, Field.Instance.BoundaryRadiusW * 0.28f, Field.Instance.BoundaryRadiusH * 0.28f, Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2, Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2))
                    {
                        parent.Fielder[i].MoveTo(lastMS, E, 0.125f, parent.Mode);
                    }
                }

                if (TeamManager.Instance.IsCPUBatting())
                {
                    parent.ResetBatsman();
                }

                int a = parent.InningStatistics[parent.InningNumber].Facing;
                int b = (a + 1) % 2;

                // The non-striker walks to a point 106 units before Stumps[1] in Y, keeping his X.
                Vector3D tgt = new Vector3D(parent.Batsman[b].Position.X, parent.Stumps[1].Position.Y - 26f - 40f, 0f);

                tgt.Y -= 40f;
                parent.Batsman[b].WalkTo(ms, tgt, 0.125f, GameInstance.GameMode.None);
            
                // The repeating run-up animation plays until the bowler passes tgtY.
                bowler.SubState = Player.PlayerSubState.Runup;
                bowler.RepeatAnimation = true;
                bowler.AnimationDone = false;
            }

            // A menu click may have pushed another state on top. In that case this frame stops
            // here.
            if (parent.State.Count == 0 || parent.State.Peek().GetType() != typeof(GameStateRunUp))
            {
                return;
            }

            // Outside practice, each of the four nets is collided with the ball and updated.
            if (parent.IsPracticing == GameInstance.PracticeMode.None && parent.Net != null)
            {
                for (i = 0; i < 4; i++)
                {
                    parent.Net[i].CollideBall(ms);
                    parent.Net[i].Update(ms);
                }
            }

            if (bowler != null)
            {
                bool spin = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin;
                
                SDL.DX = 0;
                SDL.DY = 0;

                // Whenever the bowler has come to a stop, movement toward the target is restarted.
                if (bowler.Velocity.Length() == 0f)
                {
                    float spd = 1;
                    if (!TeamManager.Instance.IsCPUBowling())
                    {
                        spd = PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f;
                    }

                    bowler.MoveTo(lastMS, target, 1f * spd * (PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f), parent.Mode);
                }

                bool alt = TeamManager.Instance.IsCPUBowling() || TeamManager.Instance.IsManagedBowling();
                int x = (int)Math.Ceiling((alt ? 16 : 4 )+ (ms / 1.5f));
                x = (int)(ms / 1.5f);

                // Number of sub-steps: ceil(ms / 2) for CPU or managed bowling, otherwise int(ms /
                // 1.5). At 16 ms that is 8 or 10. Below 1.5 ms a human frame gets 0 sub-steps and
                // the loop does not run.
                if (alt)
                {
                    x = (int)Math.Ceiling(ms / 2);
                }

                Vector3D spds = bowler.Velocity.Copy();

                for (int j = 0; j < x; j++)
                {
                    // The animation frame and timer are saved so they can be restored while the
                    // bowler is in the air before landing. The jump is then driven by position
                    // instead of the animation clock.
                    int oldA = bowler.Frame;
                    float oldB = bowler.Timer;

                    for (int z = 0; z < parent.Fielders; z++)
                    {
                        parent.Fielder[z].Update(ms / x, true);
                    }

                    bowler.Update(ms / x, false);

                    // The ball sits in the hand: 20 ahead in Y, and 16 to the right for a
                    // right-arm bowler.
                    Ball.Instance.Position = bowler.Position.Copy();
                    Ball.Instance.Position.Y += 20f;

                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right)
                    {
                        Ball.Instance.Position.X += 16f;
                    }

                    if (!landed && bowler.State == Player.PlayerState.Bowling)
                    {
                        bowler.Frame = oldA;
                        bowler.Timer = oldB;
                    }

                    // Past tgtY the run-up loop stops repeating and the animation is marked done,
                    // ready for the bowl stride.
                    if (bowler.Position.Y <= tgtY && bowler.SubState == Player.PlayerSubState.Runup)
                    {
                        bowler.RepeatAnimation = false;
                        bowler.AnimationDone = true;
                        bowler.Frame = 0;
                    }

                    AnimatedModel bowlerModel = ModelCache.FetchModel("bowler");
                    int frames = bowlerModel != null ? 16 - 1 : 16 - 1;

                    float skilF = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed / (PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed * 0.75f);
                    skilF = (float)Math.Pow(skilF, 2.0);
                    skilF = 1f; 

                    // Steering the aim is allowed once the bowler passes 190 − length / 2 and
                    // before the jump starts. dir flips to −1 for reversed camera views and
                    // action-camera batting. Each sub-step moves 2 / x units, so a held key shifts
                    // land1 by 2 per frame whatever x is. Q, E, Z and C move diagonally.
                    if (bowler.Position.Y > 190 - PitchDescription.PITCH_LENGTH / 2 && jumpStart < 0)
                    {
                        int dir = 1;
                        if (parent.cameras[OptionsManager.Instance.Camera].From1 > 0f || (parent.IsCareer && parent.ShouldBowl))
                        {
                            dir = 1;
                        }
                        else if (parent.cameras[OptionsManager.Instance.Camera].From1 < 0f && !parent.actionCam || parent.actionCam && parent.ShouldBat)
                        {
                            dir = -1;
                        }

                        if (parent.actionCam && parent.ShouldBat)
                        {
                            dir = -1;
                        }

                        // Width
                        if (SDL.Key(OptionsManager.Instance.KeyA) || SDL.Key(OptionsManager.Instance.KeyQ) || SDL.Key(OptionsManager.Instance.KeyZ))
                        {
                            if (land1.X > Pitch.Instance.Position.X)
                            {
                                land1.X -= 2f/x * skilF * dir;
                            }
                        }

                        if (SDL.Key(OptionsManager.Instance.KeyD) || SDL.Key(OptionsManager.Instance.KeyE) || SDL.Key(OptionsManager.Instance.KeyC))
                        {
                            if (land1.X < Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH)
                            {
                                land1.X += 2f / x * skilF * dir;
                            }
                        }

                        // Length
                        if (SDL.Key(OptionsManager.Instance.KeyW) || SDL.Key(OptionsManager.Instance.KeyQ) || SDL.Key(OptionsManager.Instance.KeyE))
                        {
                            if (land1.Y > Pitch.Instance.Position.Y)
                            {
                                land1.Y -= 2f / x * skilF * dir;
                            }
                        }

                        if (SDL.Key(OptionsManager.Instance.KeyX) || SDL.Key(OptionsManager.Instance.KeyZ) || SDL.Key(OptionsManager.Instance.KeyC))
                        {
                            // Length can be pushed out only to 0.6 of the pitch length beyond the
                            // pitch origin.
                            if (land1.Y < Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH * 0.6f)
                            {
                                land1.Y += 2f / x * skilF * dir;
                            }
                        }
                    }

                    // The bowl stride starts within 6 units of tgtY, plus 2 per no-ball up to 4,
                    // or once the landing and animation are both complete.
                    if (bowler.Position.Y <= tgtY + (spin ? 6 : 6) + Math.Min(4, parent.InningStatistics[parent.InningNumber].Bowler[bowler.Name].NoBalls * 2) || (landed && bowler.AnimationDone))
                    {
                        // The bowler is kept moving by placing a target 0.5 units ahead in Y
                        // whenever he has stopped or reached the old target.
                        if (!bowler.Moving || bowler.Position.Y <= bowler.Target.Y)
                        {
                            bowler.Moving = true;
                            bowler.Target.Y = bowler.Position.Y - 0.5f;
                        }

                        // Entered once: the animation jumps to frame 6 and a jump velocity is set.
                        // Spinners keep their forward speed with Z 3; pace bowlers slow to 75%
                        // with Z 1.5. jumpStart is recorded.
                        if (bowler.SubState != Player.PlayerSubState.Bowl)
                        {
                            bowler.State = Player.PlayerState.Bowling;
                            bowler.SubState = Player.PlayerSubState.Bowl;

                            bowler.RepeatAnimation = false;
                            bowler.AnimationDone = false;
                            bowler.Frame = bowlerModel != null ? 6 : 6;

                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                            {
                                bowler.Velocity.Y *= 1f;
                                bowler.Velocity.Z = 3f;
                            }
                            else
                            {
                                bowler.Velocity.Y *= 0.75f;
                                bowler.Velocity.Z = 1.5f;
                            }

                            jumpStart = bowler.Position.Y;
                        }

                        if (!landed && bowler.AnimationDone == false)
                        {
                            if (jumpStart < 0f)
                            {
                                jumpStart = bowler.Position.Y;
                            }

                            // speedF is the speed ratio plus half of special / 20. Example: 135 of
                            // 150 with special 0 gives 0.9.
                            float speedF = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed / PlayerDescriptionManager.Instance.List[parent.Bowler.Name].MaxSpeed + (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20f) * 0.5f;

                            // The angle runs from π/2 to π across 30 × speedF units of travel, so
                            // height falls from its peak to zero. Example: speedF 0.9, 6.75 units
                            // in: AF = 0.75π, and a pace bowler's height is sin(0.75π) × 6.3 ≈
                            // 4.45.
                            float AF = (float)Math.PI * (Math.Min(1f, Math.Abs(bowler.Position.Y - jumpStart) / Math.Abs(30f * speedF))) + (float)(Math.PI / 2);
                            if(AF > Math.PI)
                            {
                                AF = (float) Math.PI;
                            }

                            bowler.Position.Z = (float)Math.Sin(AF)* (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin ? 6.5f + 2f * speedF : 4.5f + 2f * speedF);
                            // Touching down zeroes vertical speed and cuts forward speed to 25%
                            // (spin) or 50% (pace).
                            if(bowler.Position.Z <= 0.01f )
                            {
                                landed = true;
                                bowler.Velocity.Z = 0f;
                                bowler.Velocity.Y *= spin ? 0.25f : 0.5f;
                            }
                            else if (bowler.Frame > frames)
                            {
                                bowler.Frame = frames;
                            }

                            Ball.Instance.Position = bowler.Position.Copy();
                            Ball.Instance.Position.Y += 20f;
                            // In the air the ball is held at height 32.
                            Ball.Instance.Position.Z = 32f;

                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right)
                            {
                                Ball.Instance.Position.X += 16f;
                            }

                            // Returning mid-jump skips the remaining sub-steps, the batting keys,
                            // and the batsman and umpire updates for this frame.
                            UpdateReplays();
                            return;
                        }
                    }

                    if (landed)
                    {
                        if(bowler.AnimationDone || bowler.Frame >= frames)
                        {
                            // Setting SubState back to Runup makes this release block run only
                            // once.
                            if (bowler.SubState == Player.PlayerSubState.Bowl)
                            {
                                Vector3D h2 = bowler.Velocity.Copy();
                                bowler.SubState = Player.PlayerSubState.Runup;

                                bowler.Position.Z = 0f;

                                // Follow-through carries the bowler on by MaxSpeed / 40 × 20
                                // (spin) or × 30 (pace). For MaxSpeed 140, pace, that is 105
                                // units.
                                parent.Bowler.MoveTo(lastMS, new Vector3D(parent.Bowler.Target.X, parent.Bowler.Position.Y - (PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed / 40f * (spin ? 20 : 30)), 0f), 1f * (PlayerDescriptionManager.Instance.List[bowler.Name].MaxSpeed / 150f) * 0.75f, parent.Mode);
                                // Process runs before the human aim is written. Only its CPU
                                // branch reads ActualPosition.
                                Process(ms);

                                if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                                    GameInstance.NOPLn("LAND: " + bowler.Position.Y);

                                if (!TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
                                {
                                    // A human bowler's landing spot becomes land1, and both names
                                    // then refer to the same vector object.
                                    PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition = land1;
                                }

                                // The ball leaves from the hand position with the Bowled state.
                                // Fielders are stopped before the delivery state takes over.
                                Ball.Instance.State = Ball.BallState.Bowled;
                                Ball.Instance.Position = bowler.Position.Copy();
                                Ball.Instance.Position.Y += 20f;
                                Ball.Instance.Position.Z = 32f;
                                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right)
                                {
                                    Ball.Instance.Position.X += 16f;
                                }

                                for (i = 0; i < parent.Fielders; i++)
                                {
                                    parent.Fielder[i].ForceStop();
                                }

                                SwitchState(true, new GameStateDeliver(locked));  

                                return;
                            }
                        }
                    }

                    // Only a keyboard-controlled batting team can pick a shot, move the batsman or
                    // set power during the run-up.
                    if (TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] == TeamManager.Control.HumanKeyboard)
                    {
                        // Allow batsmen to alter left/right position
                        if (OptionsManager.Instance.BattingMethod == 0)
                        {
                            // With BattingMethod 0 the first held key in the order B3, B4, B1, B2,
                            // B5 to B8 sets locked. The value stays until another key replaces it.
                            if (SDL.Key(OptionsManager.Instance.KeyB3))
                            {
                                locked = 2;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB4))
                            {
                                locked = 3;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB1))
                            {
                                locked = 0;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB2))
                            {
                                locked = 1;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB5))
                            {
                                locked = 4;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB6))
                            {
                                locked = 5;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB7))
                            {
                                locked = 6;
                            }
                            else if (SDL.Key(OptionsManager.Instance.KeyB8))
                            {
                                locked = 7;
                            }
                        }

                        // While neither B1 nor B2 is held, the batsman can be moved. The key roles
                        // swap with the camera direction, as in the aim steering.
                        if (!SDL.Key(OptionsManager.Instance.KeyB1) && !SDL.Key(OptionsManager.Instance.KeyB2))
                        {
                            if (OptionsManager.Instance.BattingMethod == 2)
                            {
                                if (SDL.Key(OptionsManager.Instance.Key1))
                                {
                                    // Power steps are quarters of 75: 18.75, 37.5, 56.25 and 75.
                                    power = 75f / 4;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key2))
                                {
                                    power = 75f / 2;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key3))
                                {
                                    power = 75f * 3 / 4;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key4))
                                {
                                    power = 75f;
                                }

                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = power;
                            }

                            if (parent.cameras[OptionsManager.Instance.Camera].From1 > 0f && ((!parent.actionCam || !parent.ShouldBat) && SDL.Key(OptionsManager.Instance.KeyA)) || ((parent.cameras[OptionsManager.Instance.Camera].From1 < 0f && !parent.actionCam) || (parent.actionCam && parent.ShouldBat)) && SDL.Key(OptionsManager.Instance.KeyD))
                            {
                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.X -= 0.1f * ms; 
                            }

                            if (parent.cameras[OptionsManager.Instance.Camera].From1 > 0f && ((!parent.actionCam || !parent.ShouldBat) && SDL.Key(OptionsManager.Instance.KeyD)) || ((parent.cameras[OptionsManager.Instance.Camera].From1 < 0f && !parent.actionCam) || (parent.actionCam && parent.ShouldBat)) && SDL.Key(OptionsManager.Instance.KeyA))
                            {
                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.X += 0.1f * ms;
                            }

                            if (parent.cameras[OptionsManager.Instance.Camera].From1 > 0f && ((!parent.actionCam || !parent.ShouldBat) && SDL.Key(OptionsManager.Instance.KeyW)) || ((parent.cameras[OptionsManager.Instance.Camera].From1 < 0f && !parent.actionCam) || (parent.actionCam && parent.ShouldBat)) && SDL.Key(OptionsManager.Instance.KeyX))
                            {
                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y -= 0.1f * ms;
                                // Stepping back is clamped at −0.55 of the pitch length.
                                if (parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y < 0f - PitchDescription.PITCH_LENGTH * 0.55f)
                                {
                                    parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y = 0 - PitchDescription.PITCH_LENGTH * 0.55f;
                                }
                            }

                            if (parent.cameras[OptionsManager.Instance.Camera].From1 > 0f && ((!parent.actionCam || !parent.ShouldBat) && SDL.Key(OptionsManager.Instance.KeyX)) || ((parent.cameras[OptionsManager.Instance.Camera].From1 < 0f && !parent.actionCam) || (parent.actionCam && parent.ShouldBat)) && SDL.Key(OptionsManager.Instance.KeyW))
                            {
                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Position.Y += 0.1f * ms;
                            }
                        }
                        else
                        {
                            // While B1 or B2 is held, method 2 still sets power, and method 1
                            // turns the shot cone instead of moving.
                            if (OptionsManager.Instance.BattingMethod == 2)
                            {
                                if (SDL.Key(OptionsManager.Instance.Key1))
                                {
                                    power = 75f/4;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key2))
                                {
                                    power = 75f / 2; ;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key3))
                                {
                                    power = 75f*3/4;
                                }
                                else if (SDL.Key(OptionsManager.Instance.Key4))
                                {
                                    power = 75f;
                                }

                                parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Power = power;
                            }

                            if (OptionsManager.Instance.BattingMethod == 1)
                            {
                                if (!SDL.Key(OptionsManager.Instance.KeyS))
                                {
                                    if (SDL.Key(OptionsManager.Instance.KeyA))
                                    {
                                        // A and D rotate the cone by 0.075 radians per ms,
                                        // wrapping to stay within 0 to 2π.
                                        parent.ConeAngle -= (1f * ms) * 0.075f;
                                        if (parent.ConeAngle < 0f)
                                        {
                                            parent.ConeAngle += (float)(Math.PI * 2);
                                        }
                                    }
                                    else if (SDL.Key(OptionsManager.Instance.KeyD))
                                    {
                                        parent.ConeAngle += (1f * ms) * 0.075f;
                                        if (parent.ConeAngle > (Math.PI * 2))
                                        {
                                            parent.ConeAngle -= (float)(Math.PI * 2);
                                        }
                                    }
                                    else if (SDL.Key(OptionsManager.Instance.KeyW))
                                    {
                                        // W and X flip the angle by a half turn: W moves it into
                                        // the lower half (0 to π), X into the upper half (π to
                                        // 2π).
                                        if (parent.ConeAngle > Math.PI)
                                        {
                                            parent.ConeAngle -= (float)Math.PI;
                                        }
                                    }
                                    else if (SDL.Key(OptionsManager.Instance.KeyX))
                                    {
                                        if (parent.ConeAngle < Math.PI)
                                        {
                                            parent.ConeAngle += (float)Math.PI;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Batsmen and umpires advance by the same sub-step time as the bowler, and a
                    // replay frame is stored per sub-step.
                    parent.Batsman[0].Update(ms/x, false);
                    parent.Batsman[1].Update(ms/x, false);

                    parent.Umpires[0].Update(ms/x, false);
                    parent.Umpires[1].Update(ms/x, false);
                
                    UpdateReplays();
                }
            }
        }

        /// <summary>
        /// Draws four arc sprites at the top, bottom, left and right of a circle of radius r around
        /// (x, y), lifted 0.1 in Z. Depth writes are off while drawing so the marker does not hide
        /// later geometry.
        /// </summary>
        private void DrawTarget(float x, float y, float r, int sides, int div, Colour ic, Colour oc)
        {
            Gl.glTranslatef(0f, 0f, 0.1f);

            Gl.glColor3f(1f, 1f, 1f);

            Gl.glDepthMask(false);

            float xx = x;
            float yy = y - r;

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle1", 0, xx - 3.25f, yy - 1.5f, 7.5f, 3.0f);

            xx = x;
            yy = y + r;

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle3", 0, xx - 3.25f, yy - 1.5f, 7.5f, 3.0f);

            xx = x - r;
            yy = y;

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle2", 0, xx - 1.5f, yy - 3.25f, 3f, 7.5f);

            xx = x + r;
            yy = y;

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle4", 0, xx - 1.5f, yy - 3.25f, 3f, 7.5f);
            Gl.glDepthMask(true);
            Gl.glColor3f(1f, 1f, 1f);
        }

        /// <summary>
        /// Draws this state's overlays each frame. It shows only the loader during quick
        /// simulation, and only the busy overlay when paused. Otherwise it draws the human aim
        /// marker, option buttons, the powerplay icon, the cursor, the timing bar, the shot label
        /// and the wait prompt, and it advances the match clock.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.QuickSim)
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            parent.barsTimer = 1f;

            Font defFont = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                
            if (paused)
            {
                parent.Display(ms);

                // The busy message is centred using the font's measured width and height.
                string BusyText = parent.HostName + " is busy...";

                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                int[] d = defFont.MeasureString(BusyText);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);

                Gl.glColor3f(1f, 1f, 1f);
                defFont.DrawString(OpenGL.Width / 2 - d[0] / 2, OpenGL.Height / 2 + d[1] / 2, BusyText, 0);

                return;
            }

            // Only a human bowler sees the aim marker, sized (4 + concentration) × cSize around
            // land1.
            if (!TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
            {
                parent.Look(ms);

                float zoom = CalculateConcentration();
                Gl.glEnable(Gl.GL_DEPTH_TEST);
                DrawTarget(land1.X, land1.Y, (4 + zoom) * cSize,  16, 1, Colour.White, Colour.DarkRed);
                OpenGL.Stop3D();

                Gl.glColor3f(1f, 1f, 1f);

                Gl.glDisable(Gl.GL_DEPTH_TEST);

                // The marker grows 0.0025 per ms until it exceeds 1.75 + (1 − skill), 2.15 for
                // skill 0.6. It is then set to 1.75 and shrinks to 0.125 before growing again.
                cSize += ms * ((cDir == 0) ? 1 : -1) * 0.0025f;
                if (cSize > 1.75f + (1f - (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f)))
                {
                    cDir = 1;
                    cSize = 1.75f;
                }
                else if (cSize < 0.125f)
                {
                    cSize = 0.125f;
                    cDir = 0;
                }
            }

            Team Teemo = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam];

            // The ball clock runs at 1.5× frame time while the bowler is moving.
            if (parent.Bowler.Moving)
            {
                Ball.Instance.Time += ms * 1.5f;
            }

            cSize += ms * cDir == 0 ? 0.1f : -0.1f;
            if (cSize > 1.25f)
            {
                cDir = 1f;
            }
            else if (cSize < 1f)
            {
                cSize = 1f;
                cDir = 0f;
            }


            // Outside practice the option bar is never hidden, whatever ProcessInput decided.
            if (parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                hideOption = false;
            }

            // Draw button options
            for (int i = option.Count - 1; i >= 0; i--)
            {
                // Indices of 1000 and above (panel toggles) are always drawn, and the rest only
                // when not hidden. Drawing runs from last to first.
                if (option[i].Index < 1000 && !hideOption || option[i].Index > 999)
                {
                    option[i].Draw(idx, ms);
                }
            }

            // The later drawing reads innings and batsman statistics, so it stops when those
            // entries are absent or another state is on top.
            if (parent.InningNumber >= parent.InningStatistics.Length)
            {
                return;
            }

            if (!parent.InningStatistics[parent.InningNumber].Batsman.ContainsKey(parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name))
            {
                return;
            }

            if (parent.State.Peek().GetType() != typeof(GameStateRunUp))
            {
                return;
            }

            // Powerplay 0 shows the batting icon and 1 the bowling icon, spinning at 0.05 per ms.
            // Any other value shows none.
            int powerplay = parent.IsPowerplay;
            if (powerplay == 0)
            {
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\bat_powerplay.bmp");
                model.Rotation.Y += ms * 0.05f;
                model.Render(16, OpenGL.Height / 2 - 16, 0f, temp, ms, null, IsoModel.defaultLightColour, false);
            }
            else if (powerplay == 1)
            {
                model.Texture = TextureManager.Instance.GetTexture(".\\textures\\bowl_powerplay.bmp");
                model.Rotation.Y += ms * 0.05f;
                model.Render(16, OpenGL.Height / 2 - 16, 0f, temp, ms, null, IsoModel.defaultLightColour, false);
            }

            // Any mouse movement restarts the cursor countdown.
            if(SDL.DeltaX != 0 || SDL.DeltaY != 0)
            {
                wakeup = 3f;
            }

            if (!SDL.UseGamepad)
            {
                if (wakeup > 0f)
                {
                    wakeup -= ms / 30f;
                    Gl.glColor3f(1f, 1f, 1f);
                    SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
                }
            }

            // The match clock and the innings time advance by the same amount, scaled by the
            // second frame time and by ODiff relative to ms.
            TimeManager.Instance.Time += GameInstance.TIME_UPDATE * GameInstance.TIME_UPDATE2 * (ms2 / 1000f) / (ms / parent.ODiff);
            parent.InningStatistics[parent.InningNumber].UpdateTime(GameInstance.TIME_UPDATE * GameInstance.TIME_UPDATE2 * (ms2 / 1000f) / (ms / parent.ODiff));

            int facing = parent.InningStatistics[parent.InningNumber].Facing;

            if (!TeamManager.Instance.IsCPUBatting())
            {
                // The timing bar shows for a human batting team, and in career only when the
                // facing batsman is the player and ShouldBat is set.
                if (!parent.IsCareer || parent.ShouldBat && PlayerDescriptionManager.Instance.List[parent.Batsman[facing].Name].IsPlayer)
                {
                    if (OptionsManager.Instance.TimingBar)
                    {
                        float oldZoom = parent.Camera.Zoom;

                        // While a shot label occupies the same row, the bar is drawn shifted by 24
                        // in Y, and the shift is undone afterward.
                        if (locked != -1 && OptionsManager.Instance.TimingBar)
                        {
                            Gl.glTranslatef(0f, 24f, 0f);
                        }

                        if (parent.IsPracticing == GameInstance.PracticeMode.None)
                        {
                            // Outside practice the camera zoom is set to 2.6 for drawing and
                            // restored after the bar.
                            parent.Camera.Zoom = 2.6f;
                        }

                        int barX1 = OpenGL.Width / 2 - 120;
                        int barX2 = barX1 + 240;
                        int barY1 = 5;
                        int barY2 = 27;

                        // The bar's width scales with the batsman's Timing and with easier
                        // difficulty. Timing 60 at level 1 gives 0.6 × (pitch width / 3) × 2.
                        int barWidth = (int)(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f * (PitchDescription.PITCH_WIDTH / 3) * (1f + (4 - (int)(parent.IsCareer ? ((OptionsManager.DifficultyLevel)parent.careerDifficulty) : (OptionsManager.Instance.Level))) / 3f));

                        float ballOffset = Ball.Instance.Position.Y - (parent.Batsman[facing].Position.Y + PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Height);
                        ballOffset /= 16f;
                        if (ballOffset < -0.5f)
                        {
                            ballOffset = -0.5f;
                        }
                        if (ballOffset > 0.5f)
                        {
                            ballOffset = 0.5f;
                        }
                        ballOffset *= -1f;

                        Gl.glColor4f(1f, 1f, 1f, 1f);

                        // The frame spans 240 pixels, and the white label inside it is centred on
                        // barWidth.
                        GameStateMenu.DrawButton4(barX1, barY1, barX2, barY2);
                        GameStateMenu.DrawLabelFull((barX1 + barX2) / 2 - barWidth / 2, barY1 + 4, (barX1 + barX2) / 2 + barWidth / 2, barY2 - 4, Colour.White);

                        Gl.glColor4f(1f, 1f, 1f, 1f);

                        if (parent.IsPracticing == GameInstance.PracticeMode.None)
                        {
                            parent.Camera.Zoom = oldZoom;
                        }

                        if (locked != -1 && OptionsManager.Instance.TimingBar)
                        {
                            Gl.glTranslatef(0f, -24f, 0f);
                        }
                    }
                }
            }

            if (locked != -1 && OptionsManager.Instance.TimingBar)
            {
                // locked values 0 to 7 name the shot picked during the run-up. Any other value
                // shows "-".
                string shot = "-";
                if (locked == 0)
                {
                    shot = "Front Foot";
                }
                else if (locked == 1)
                {
                    shot = "Back Foot";
                }
                else if (locked == 2)
                {
                    shot = "Front Foot Loft";
                }
                else if (locked == 3)
                {
                    shot = "Back Foot Loft";
                }
                else if (locked == 4)
                {
                    shot = "Front Foot Dab";
                }
                else if (locked == 5)
                {
                    shot = "Back Foot Dab";
                }
                else if (locked == 6)
                {
                    shot = "Front Foot Chip";
                }
                else if (locked == 7)
                {
                    shot = "Back Foot Chip";
                }

                shot = shot.ToUpper();

                int[] shotSize = defFont.MeasureString(shot);

                Colour shotColour = new Colour();
                shotColour.Red = 0.75f;
                shotColour.Green = 1f;
                shotColour.Blue = 0.75f;
                shotColour.Alpha = 1f;

                int shotX1 = OpenGL.Width / 2 - 60;
                int shotX2 = shotX1 + 120;
                int shotY1 = 5;
                int shotY2 = 27;

                GameStateMenu.DrawButton6(shotX1, shotY1, shotX2, shotY2);

                shotColour.Red = shotColour.Green = shotColour.Blue = 1f;
                shotColour.Alpha = 1f;

                // The outlined text is centred in the 120-pixel box using its measured size.
                GameState.DrawOutlineA((shotX1 + shotX2) / 2 - shotSize[0] / 2, (shotY1 + shotY2) / 2 + shotSize[1] / 2, shot, shotColour, defFont);

                Gl.glColor4f(1f, 1f, 1f, 1f);
            }

            // The prompt matches the wait in ProcessInput and disappears once a key or click
            // clears waiting.
            if (waiting && parent.IsPracticing == GameInstance.PracticeMode.None)
            {
                string wait = "Press any key for next delivery...";

                int[] size = defFont.MeasureString(wait);

                OpenGL.DrawButton(OpenGL.Width / 2 - size[0] / 2 - 15, OpenGL.Height / 2 - 25, OpenGL.Width / 2 + size[0] / 2 + 15, OpenGL.Height / 2 + 25, normal);

                Gl.glColor3f(1f, 1f, 1f);

                defFont.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, wait, 0);
            }

            // Blending is turned off and colour reset to white so later drawing starts from a
            // known state.
            Gl.glDisable(Gl.GL_BLEND);

            Gl.glColor4f(1f, 1f, 1f, 1f);
        }
    }
}
