/*
 * Shows and edits batting tactics for the two batters at the crease in the current innings, as a
 * menu game state on the parent's state stack. ProcessInput checks the mouse against the RETURN
 * option and the per-batter check boxes, leaves the state on Backspace or RETURN, and on a click
 * toggles the keep-strike or quick-single setting. ProcessVisual draws the scoreboard, a strip of
 * recent balls and two tactic columns each frame. It creates track bars and check boxes on first
 * use and writes slider changes back into the innings statistics. The two methods share idx, the
 * hovered option index, and the check-box fields: ProcessInput nulls a check box after toggling it
 * so the next ProcessVisual rebuilds it with the new value. Before every tactic read or write, the
 * innings' ManagePlayer is set to the batter concerned; GetSettled derives a 0–1 confidence figure
 * for a named batter.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using System.Xml.XPath;
using Tao.OpenGl;
using Tao.Sdl;
using Gl = Tao.OpenGl.Gl;
using Utility.Input;
using Utility.Graphics;
using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
    public class GameStateBattingManager:GameStateMenu
    {
        /// <summary>
        /// Index of the option or check box under the mouse, or -1 when none; ProcessInput
        /// recomputes it and ProcessVisual passes it to each Draw call.
        /// </summary>
        private int idx = -1;
        /// <summary>
        /// Innings index used by ProcessVisual for the scoreboard; it is reset to
        /// parent.InningNumber on every input pass and every frame.
        /// </summary>
        private int iIdx=-1;
        private long start;
        /// <summary>
        /// Seeded from the SDL tick count, so each instance gets a different sequence.
        /// </summary>
        private Random r = new Random(Sdl.SDL_GetTicks());
        private List<MenuOption> option = new List<MenuOption>(); 
        public bool faded = true;
		private MenuTrackBar barAggro1;
        private MenuTrackBar barAggro2;

        private MenuTrackBar barRAggro1;
        private MenuTrackBar barRAggro2;

        private MenuOption keep1;
        private MenuOption keep2;

        private MenuOption quick1;
        private MenuOption quick2;

        /// <summary>
        /// Records the start tick and sets the inherited ao flag so the first ProcessInput call
        /// builds the menu.
        /// </summary>
        public GameStateBattingManager()
            : base()
        {
            start = Sdl.SDL_GetTicks();
            ao = true;
        }

        /// <summary>
        /// Rebuilds the option list with a single RETURN button, 100 px wide, centred horizontally
        /// in the bottom 30 px strip. With a width of 800, k is 400 and the button spans x 350 to
        /// 450. Its index 0 is what case 0 in ProcessInput handles.
        /// </summary>
        public void CreateMenu()
        {
            option = new List<MenuOption>();
            int w = 100;
            int k = OpenGL.Width >> 1;
            int x1 = (k - (w >> 1));
            option.Add(new MenuOption(x1, OpenGL.Height - 31, x1 + 100, OpenGL.Height - 1, "RETURN", 0, false));
        }

        public override void ProcessInput(float ms)
        {
            // A list whose last entry reads "Stop" is replaced by the plain RETURN menu once quick
            // simulation is off.
            if (option != null && option.Count > 0 && option[option.Count - 1].Text.CompareTo("Stop")==0 && parent.QuickSim == false)
            {
                CreateMenu();
            }
            if (option != null && option.Count > 0)
            {
                // While play or quick simulation runs, every option but the last is disabled; the
                // last entry stays clickable.
                if (GameObject.OptionsManager.Instance.Play == true || parent.QuickSim == true)
                {
                    for (int k = 0; k < option.Count - 1; k++)
                    {
                        option[k].Disabled = true;
                    }
                }
                else
                {
                    for (int k = 0; k < option.Count; k++)
                    {
                        option[k].Disabled = false;
                    }
                }
            }

            // The ao flag makes this first-pass setup run once: it syncs the innings index and
            // builds the menu.
            if (ao == true)
            {
                if (GameInstance.VERBOSE)
                {
                    GameInstance.NOPLn(new object[] { parent.QuickSim + " : " + parent.QuickSimInn });
                }
                iIdx = parent.InningNumber;
                CreateMenu();
                ao = false;
            }

            idx = -1;

            // Plain options are tested first and the loop stops at the first hit; the check boxes
            // are tested afterwards, so a hovered check box overrides any option index found here.
            for (int k = 0; k < option.Count; k++)
            {
                if (option[k].MouseOver(SDL.MouseX, SDL.MouseY) == true)
                {
                    idx = option[k].Index;
                    break;
                }
            }
            if (keep1 != null && keep1.MouseOver(SDL.MouseX, SDL.MouseY) == true)
            {
                idx = keep1.Index;
            }
            if (keep2 != null && keep2.MouseOver(SDL.MouseX, SDL.MouseY) == true)
            {
                idx = keep2.Index;
            }
            if (quick1 != null && quick1.MouseOver(SDL.MouseX, SDL.MouseY) == true)
            {
                idx = quick1.Index;
            }
            if (quick2 != null && quick2.MouseOver(SDL.MouseX, SDL.MouseY) == true)
            {
                idx = quick2.Index;
            }
            // Backspace fades out over 120 ms and pops this state, before any click is handled.
            if (SDL.Key(Sdl.SDLK_BACKSPACE) == true)
            {
                ModalRenderFadeOut(120f);
				parent.RemoveState();
                return;
            }
            if (SDL.LeftButton == true && idx != -1)
            {
                // Waits until the button is released, pumping SDL events, so one press triggers
                // one action and does not repeat on later frames.
                while (SDL.LeftButton == true)
                {
                    SDL.Update();
                }
                switch (idx)
                {
                    case 0:
                        ModalRenderFadeOut(120f);
						parent.RemoveState();
                        return;                        
                    // Indices 102 and 103 are the keep-strike boxes for Batter1 and Batter2; 201
                    // and 202 are the quick-single boxes. ManagePlayer is set before the toggle,
                    // and the box is nulled so ProcessVisual recreates it showing the new value.
                    case 102:
                        parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                        parent.InningStatistics[parent.InningNumber].KeepStrike = !parent.InningStatistics[parent.InningNumber].KeepStrike;
                        keep1 = null;
                        break;
                    case 103:
                        parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                        parent.InningStatistics[parent.InningNumber].KeepStrike = !parent.InningStatistics[parent.InningNumber].KeepStrike;
                        keep2 = null;
                        break;
                    case 201:
                        parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                        parent.InningStatistics[parent.InningNumber].TakeQuickSingle = !parent.InningStatistics[parent.InningNumber].TakeQuickSingle;
                        quick1 = null;
                        break;
                    case 202:
                        parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                        parent.InningStatistics[parent.InningNumber].TakeQuickSingle = !parent.InningStatistics[parent.InningNumber].TakeQuickSingle;
                        quick2 = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one frame through ProcessVisual with a second time argument of zero.
        /// </summary>
        public void Render(float ms)
        {
            this.ProcessVisual(ms,0.0f);
        }

        /// <summary>
        /// Returns a confidence value in 0–1, truncated to two decimals, for the batter named bat
        /// in the current innings. The value is an average shot probability weighted by balls
        /// faced, scaled by how far the batter is through a settling period. The timing, stamina
        /// and default strike rate come from ActiveBatsmanDescription, not from a lookup by bat.
        /// </summary>
        public float GetSettled(String bat)
        {
            #region settled
            BatsmanStatistics batsmanStats = parent.InningStatistics[parent.InningNumber].Batsman[bat];
            float shotProbTotal = 0.0f;
            float ballTotal = 0.0f;
            // For each bowler, the shot probabilities of all shots are averaged and then weighted
            // by balls faced from that bowler. With averages of 0.6 and 0.9 over 10 and 20 balls,
            // the result is (6 + 18) / 30 = 0.8.
            foreach (String bowl in parent.InningStatistics[parent.InningNumber].BowlingOrder)
            {
                float shotProbability = 0.0f;
                int shotCount = 0;
                foreach (String shot in ShotDescriptionManager.Instance.ShotList.Keys)
                {
                    shotCount++;
                    shotProbability += batsmanStats.GetShotProbability(bowl, shot);
                }
                shotProbability /= shotCount;
                shotProbTotal += shotProbability * batsmanStats.GetShotBalls(bowl);
                ballTotal += batsmanStats.GetShotBalls(bowl);
            }
            // When no balls have been faced, every weight is zero, so shotProbTotal stays 0 and
            // the division is skipped.
            if (ballTotal > 0)
            {
                shotProbTotal /= ballTotal;
            }

            // The format's default strike rate minus 100 is clamped to ±30, then divided by 30 to
            // give a factor from -1 to 1. An ODI default of 115 gives 15 / 30 = 0.5.
            float strikeRateFactor = ((parent.Mode == GameInstance.GameMode.OneDay ? PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRateODI : PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRateT20) - 100f);
            if(strikeRateFactor < -30)
            {
                strikeRateFactor = -30;
            }
            if(strikeRateFactor > 30)
            {
                strikeRateFactor = 30;
            }
            strikeRateFactor /= 30;

            // Timing is capped at 0.95 of 100 and scaled by stamina from half to full strength.
            // Timing 80 with stamina 10 gives 0.8 × 1.0 = 0.8, and with stamina 0 it gives 0.4.
            float timingFactor = Math.Min(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f, 0.95f) * (0.5f + PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Stamina / 10f * 0.5f);
            float ballsToSettle = 6.0f * (2 - timingFactor)-strikeRateFactor*3;
            // Balls needed to settle. Test matches take longer. With timingFactor = 0.8 and strikeRateFactor = 1, a Test
            // needs 18 * 1.2 - 3 = 18.6 balls and other formats need 12 * 1.2 - 3 = 11.4 balls.
            if (parent.Mode == GameInstance.GameMode.Test)
            {
                ballsToSettle = 18.0f * (2 - timingFactor) - strikeRateFactor * 3;
            }
            else
            {
                ballsToSettle = 12.0f * (2 - timingFactor) - strikeRateFactor * 3;
            }
            // The share of the settling period faced is capped at 1, turned into a percentage and
            // scaled by the shot probability, then truncated. With 0.8, 6 balls and 11.4 to
            // settle: 6 / 11.4 = 0.526, then 52.6 × 0.8 = 42.1, cast to 42, returned as 0.42.
            int settl = (int)(shotProbTotal * (Math.Max(0, Math.Min(1.0f, batsmanStats.Balls / ballsToSettle) * 100f)));
            float settled = settl / 100.0f;
            return settled;
            #endregion
        }
        
        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state is on top of the stack, this frame only updates the loader and
            // draws nothing else.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBattingManager))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            this.iIdx = parent.InningNumber;

            // The background is layered: a white fill, the logo scaled to 833×644 and centred,
            // then a full-screen box in Game.black.
            OpenGL.DrawBox(0,0,OpenGL.Width,OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White); 
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            Team team = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];

            Colour opacPane = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            int menuPtr = 30;
            int menuOffset = 100;

			DrawHeader("BATTING TACTICS");

            DrawButton6(5, 40, OpenGL.Width - 5, 40 + menuOffset);

            // Measures the widest how-out text among players who have faced a ball or been
            // dismissed.
            int maxHowOutWidth = 0;
            for (int k = 0; k < team.Players.Count; k++)
            {
                if (parent.InningStatistics[iIdx].Batsman.ContainsKey(team.Players[k]) == true)
                {
                    if (parent.InningStatistics[iIdx].Batsman[team.Players[k]].Balls > 0 || parent.InningStatistics[iIdx].Batsman[team.Players[k]].HowOut.Length != 0)
                    {
                        int[] howOutSize = font.MeasureString(parent.InningStatistics[iIdx].Batsman[team.Players[k]].HowOut);
                        if (howOutSize[0] > maxHowOutWidth)
                        {
                            maxHowOutWidth = howOutSize[0];
                        }
                    }
                }
            }

            int xSize = 0;

            int rowCount = 0;

            Gl.glLineWidth(1.0f);
            Gl.glDisable(Gl.GL_BLEND);
            // The batter rows are drawn shifted down 5 px; the matching translate after the loop
            // undoes it.
            Gl.glTranslatef(0.0f, 5.0f, 0.0f);
            // The batting order may list a name more than once, so drawn makes sure each batter is
            // drawn only once.
            List<String> drawn = new List<String>();
            for (int k = 0; k < parent.InningStatistics[iIdx].BattingOrder.Count; k++)
            {
                String b = parent.InningStatistics[iIdx].BattingOrder[k];
                if (drawn.Contains(b) == false)
                {
                    drawn.Add(b);
                    String p = b;
                    // Multi-word names are shortened to the first initial plus the remaining
                    // words, so "Ann Lee Ray" becomes "A Lee Ray"; a single-word name stays as it
                    // is.
                    String[] nameParts = b.Split(' ');
                    if (nameParts.Length > 1)
                    {
                        b = "" + nameParts[0][0];
                        for (int y = 1; y < nameParts.Length; y++)
                        {
                            b += " " + nameParts[y];
                        }
                    }
                    // An asterisk marks the batter on strike: Batter1 when Facing is 0, Batter2
                    // when Facing is 1.
                    if (parent.InningStatistics[iIdx].Batter1 != null && parent.InningStatistics[iIdx].Facing == 0 && parent.InningStatistics[iIdx].Batter1.CompareTo(p) == 0)
                    {
                        b += "*";
                    }
                    else if (parent.InningStatistics[iIdx].Batter2 != null && parent.InningStatistics[iIdx].Facing == 1 && parent.InningStatistics[iIdx].Batter2.CompareTo(p) == 0)
                    {
                        b += "*";
                    }
                    // Only not-out batters get a row. rowCount counts the rows drawn and alternates the
                    // row style.
                    if (parent.InningStatistics[iIdx].Batsman[p].HowOut.Length == 0)
                    {
                        if (rowCount % 2 == 0)
                        {
                            // Row k spans y = 42 + 30(k − 1) to 40 + 30k, and row styles
                            // alternate. Row 0 covers 12–40 and row 1 covers 42–70, with text at y
                            // 68 and 98 before the 5 px shift.
                            DrawButton4(13, 42 + menuPtr + (rowCount - 1) * menuPtr, OpenGL.Width - 15, 40 + menuPtr + (rowCount) * menuPtr);
                        }
                        else
                        {
                            DrawButton3(13, 42 + menuPtr + (rowCount - 1) * menuPtr, OpenGL.Width - 15, 40 + menuPtr + (rowCount) * menuPtr);
                        }
                        Gl.glColor3f(1f, 1f, 1f);

                        // The right side shows runs (balls) right-aligned 20 px from the edge; the
                        // middle shows boundary counts centred; the left shows the short name.
                        string s = parent.InningStatistics[iIdx].Batsman[p].Runs + " (" + parent.InningStatistics[iIdx].Batsman[p].Balls + ")";
                        int[] x = font.MeasureString(s);
                        GameState.DrawOutline(OpenGL.Width - 20 - x[0], 38 + menuPtr + (rowCount) * menuPtr, s, Colour.White, font);


                        string i = parent.InningStatistics[iIdx].Batsman[p].Fours + "x4, " + parent.InningStatistics[iIdx].Batsman[p].Sixes + "x6";
                        x = font.MeasureString(i);
                        GameState.DrawOutline(OpenGL.Width / 2 - (x[0] / 2), 38 + menuPtr + (rowCount) * menuPtr, i, Colour.White, font);

                        GameState.DrawOutline(20, 38 + menuPtr + (rowCount) * menuPtr, b, Colour.White, font);
                        rowCount++;
                        xSize++;
                    }
                    // Drawing stops once two not-out rows are shown, so only the pair at the
                    // crease gets a row.
                    if (rowCount > 1)
                    {
                        break;
                    }
                }

            }
            Gl.glTranslatef(0.0f, -5.0f, 0.0f);
            Gl.glDisable(Gl.GL_BLEND);

            // The summary line sits below the two batter rows at y 130. Each item is drawn as a
            // yellow label, then a white value offset by the label's measured width.
            int extsd = 40 + menuPtr + 2 * menuPtr;
            string over = "OVERS " + parent.InningStatistics[iIdx].Over.Count;

            GameState.DrawOutline(15, extsd, "OVERS", Colour.Yellow, font);
            over = "SCORE " + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
            int[] extra = font.MeasureString(over);
            GameState.DrawOutline(OpenGL.Width - 15 - extra[0], extsd, "SCORE", Colour.Yellow, font);
            over = "EXTRAS " + parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")";
            extra = font.MeasureString(over);
            // xSize holds the width of the whole extras string so that the label and the value,
            // drawn separately, line up as one centred piece.
            xSize = extra[0];
            GameState.DrawOutline(OpenGL.Width/ 2 - extra[0] / 2, extsd, "EXTRAS", Colour.Yellow, font);


            extra = font.MeasureString("OVERS ");
            GameState.DrawOutline(15 + extra[0], extsd, "" + parent.InningStatistics[iIdx].Over.Count, Colour.White, font);

            over = "" + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
            extra = font.MeasureString(over);
            GameState.DrawOutline(OpenGL.Width - 15 - extra[0], extsd, "" + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets, Colour.White, font);
            over = "EXTRAS ";
            extra = font.MeasureString(over);
            GameState.DrawOutline(OpenGL.Width/2-xSize/2+extra[0], extsd, parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")", Colour.White, font);
            extsd += 15;

            DrawButton6(5, extsd, OpenGL.Width-5, extsd+40);

            GameState.DrawOutline(15, extsd + 20+extra[1] / 2, "PREVIOUS", Colour.Yellow, font);
            // The current over is appended to the list of overs for the duration of the strip, so
            // its balls are shown first; the Remove call after the loop takes it back out.
            parent.InningStatistics[parent.InningNumber].Over.Add(parent.InningStatistics[parent.InningNumber].CurrentOver);
            int xxx = 25 + font.MeasureString("PREVIOUS")[0];
            int overNo = parent.InningStatistics[parent.InningNumber].Over.Count - 1;
			// The walk starts at the last ball of the last over, with -1 when there are no overs,
			// and goes backwards while moving right. It stops when the x position passes Width −
			// 15 or no overs remain.
			int ballNo = (overNo > -1)?parent.InningStatistics[parent.InningNumber].Over [overNo].Ball.Count - 1:-1;
            while (xxx < OpenGL.Width - 15)
            {
                if (ballNo > -1)
                {
                    string print = parent.InningStatistics[parent.InningNumber].Over[overNo].Ball[ballNo].ToString();
                    extra = font.MeasureString(print);
                    int hii = extsd + 20 + extra[1] / 2;
                    // Colour is chosen by the ball's text, in this order: a leading '4' is red and
                    // a leading '6' is yellow. Any NB or WD is blue, then any W or "-5" is yellow,
                    // and everything else is white. The order matters: "WD" contains W but is
                    // caught by the blue case first.
                    if (print[0] == '4')
                    {
                        GameState.DrawOutline(xxx, hii, print, Colour.Red_, font);
                    }
                    else if (print[0] == '6')
                    {
                        GameState.DrawOutline(xxx, hii, print, Colour.Yellow, font);
                    }
                    else if (print.IndexOf("NB") != -1 || print.IndexOf("WD") != -1)
                    {
                        GameState.DrawOutline(xxx, hii, print, Colour.Blue_, font);
                    }
                    else if (print.IndexOf("W") != -1 || print.IndexOf("-5") != -1)
                    {
                        GameState.DrawOutline(xxx, hii, print, Colour.Yellow, font);
                    }
                    else
                    {
                        GameState.DrawOutline(xxx, hii, print, Colour.White, font);
                    }
                    xxx += extra[0] + 5;
                }
                ballNo--;
                if (ballNo < 0)
                {
                    // A yellow bar separates overs when the walk steps back into an earlier over.
                    // None is drawn after over 0, since the loop ends there.
                    if (overNo > 0)
                    {
                        int hii = extsd + 20 + extra[1] / 2;
                        GameState.DrawOutline(xxx, hii, "|", Colour.Yellow, font);
                        xxx += 10;
                    }
                    overNo--;
                    if (overNo < 0)
                    {
                        break;
                    }
                    ballNo = parent.InningStatistics[parent.InningNumber].Over[overNo].Ball.Count - 1;
                }
            }
            parent.InningStatistics[parent.InningNumber].Over.Remove(parent.InningStatistics[parent.InningNumber].CurrentOver);

            extsd += 45;
            // Two side-by-side panels split the screen width, holding the Batter1 and Batter2
            // tactic columns.
            DrawButton6(5, extsd, OpenGL.Width/2-5, extsd+menuPtr*11-30);
            DrawButton6(OpenGL.Width/2+5, extsd, OpenGL.Width-5, extsd+menuPtr*11-30);

            // extra[1] is the text height from the most recent MeasureString call, used as line
            // spacing.
            extsd += extra[1] + 5;

            int mdOffsetBtn = 13;
            
            
            Gl.glColor3f(1.0f, 1.0f, 0.0f);
		
            GameState.DrawOutline(mdOffsetBtn, extsd, parent.InningStatistics[parent.InningNumber].Batter1, Colour.Yellow, font);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // bEx saves the column's top y so the Batter2 column can start at the same height.
            int bEx = extsd;
            if(parent.InningStatistics[parent.InningNumber].Batter1!=null)
            {
                extsd += menuPtr;
                GameState.DrawOutline(mdOffsetBtn, extsd, "BATTING AGGRESSION", Colour.White, font);
            
                extsd += 5;
                // Track bars are built only on the first frame with a batter, so their position
                // and range are fixed then. The bar shows 0–50 from BattingAggression / 6 with
                // integer division, so 155 shows as 25.
                if(barAggro1 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    barAggro1 = new MenuTrackBar(mdOffsetBtn, extsd, OpenGL.Width/2-15, extsd+20,0,50,parent.InningStatistics[parent.InningNumber].BattingAggression/6,1);
                }

                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd , "RUNNING AGGRESSION", Colour.White, font);
                extsd += 5;
                if(barRAggro1 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    // The running-aggression bar maps RunningAggression / 2 onto 0–50, so a stored
                    // 100 appears as 50.
                    barRAggro1 = new MenuTrackBar(mdOffsetBtn, extsd, OpenGL.Width / 2 - 15, extsd + 20, 0, 50, parent.InningStatistics[parent.InningNumber].RunningAggression/2,1);
                }

                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd, "STAMINA", Colour.White, font);
                extsd += 5;

                // Stamina times 10 is drawn against a 0–100 bar, so stamina 7.5 fills 75.
                DrawBar(mdOffsetBtn, extsd, OpenGL.Width / 2 - 15, extsd + 20, 0, 100, (int)(PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].Batter1].Stamina * 10));
                
                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd, "CONFIDENCE", Colour.White, font);
                extsd += 5;

                int batsmanIndex1 = parent.InningStatistics[parent.InningNumber].Facing;
                // The index passed to parent.GetSettled is Facing when Batter1 is the batter at
                // that index, otherwise the other index of the pair: (0 + 1) % 2 = 1, (1 + 1) % 2
                // = 0.
                float settled = parent.GetSettled(parent.InningStatistics[parent.InningNumber].Batter1 == parent.Batsman[batsmanIndex1].Name?batsmanIndex1:(batsmanIndex1+1)%2);

                DrawBar(mdOffsetBtn, extsd, OpenGL.Width / 2 - 15, extsd + 20, 0, 100, (int)(settled*100));

                extsd += menuPtr+10;

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                barAggro1.Draw();
                // Update returning -1 is treated as no new value; any other value is scaled back
                // up, ×6 for batting aggression and ×2 for running aggression, and stored for
                // Batter1. A bar at 30 writes 180.
                int val = barAggro1.Update();
                if(val !=-1)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    parent.InningStatistics[parent.InningNumber].BattingAggression = val*6;
                }


                barRAggro1.Draw();
                val = barRAggro1.Update();
                if (val != -1)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    parent.InningStatistics[parent.InningNumber].RunningAggression = val*2;
                }

                if (keep1 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    // The check box takes its index 102 and its checked state from KeepStrike,
                    // read after ManagePlayer is set to Batter1.
                    keep1 = new MenuCheckBox(mdOffsetBtn, extsd, mdOffsetBtn+150, extsd + 20, "KEEP STRIKE", 102, false, parent.InningStatistics[parent.InningNumber].KeepStrike);
                }

                keep1.Draw(idx, ms);

                extsd += menuPtr + 10;

                if (quick1 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter1;
                    quick1 = new MenuCheckBox(mdOffsetBtn, extsd, mdOffsetBtn + 150, extsd + 20, "QUICK SINGLES", 201, false, parent.InningStatistics[parent.InningNumber].TakeQuickSingle);
                }
                quick1.Draw(idx, ms);
            }
            // The Batter2 column repeats the Batter1 layout at the saved top y, starting 13 px
            // right of the centre divider.
            extsd = bEx;
            mdOffsetBtn = OpenGL.Width / 2 + 5 + 8;

            Gl.glColor3f(1.0f, 1.0f, 0.0f);
		
            GameState.DrawOutline(mdOffsetBtn, extsd, parent.InningStatistics[parent.InningNumber].Batter2, Colour.Yellow, font);
            if(parent.InningStatistics[parent.InningNumber].Batter2!=null)
            {
                extsd += menuPtr;
                GameState.DrawOutline(mdOffsetBtn, extsd, "BATTING AGGRESSION", Colour.White, font);
            
                extsd += 5;
                if(barAggro2 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    barAggro2 = new MenuTrackBar(mdOffsetBtn, extsd, OpenGL.Width - 15, extsd + 20, 0, 50, parent.InningStatistics[parent.InningNumber].BattingAggression/6, 1);
                }

                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd, "RUNNING AGGRESSION", Colour.White, font);
                extsd += 5;
                if(barRAggro2 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    barRAggro2 = new MenuTrackBar(mdOffsetBtn, extsd, OpenGL.Width - 15, extsd + 20, 0, 50, parent.InningStatistics[parent.InningNumber].RunningAggression/2, 1);
                }

                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd, "STAMINA", Colour.White, font);
                extsd += 5;

                DrawBar(mdOffsetBtn, extsd, OpenGL.Width - 15, extsd + 20, 0, 100, (int)(PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].Batter2].Stamina * 10));

                extsd += menuPtr + 10;

                GameState.DrawOutline(mdOffsetBtn, extsd, "CONFIDENCE", Colour.White, font);
                extsd += 5;

                int batsmanIndex2 = parent.InningStatistics[parent.InningNumber].Facing;
                // The same index choice as for Batter1: Facing when Batter2 is the batter at that
                // index, otherwise the other one.
                float settled = parent.GetSettled(parent.InningStatistics[parent.InningNumber].Batter2 == parent.Batsman[batsmanIndex2].Name ? batsmanIndex2 : (batsmanIndex2 + 1) % 2);

                DrawBar(mdOffsetBtn, extsd, OpenGL.Width - 15, extsd + 20, 0, 100, (int)(settled * 100));

                extsd += menuPtr + 10;

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                // Both Batter2 bars are drawn before either is updated; each change is written for
                // Batter2 through ManagePlayer, with the same ×6 and ×2 scaling.
                barAggro2.Draw();
                barRAggro2.Draw();
                int val = barAggro2.Update();
                if (val != -1)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    parent.InningStatistics[parent.InningNumber].BattingAggression = val*6;
                }
                val = barRAggro2.Update();
                if (val != -1)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    parent.InningStatistics[parent.InningNumber].RunningAggression = val*2;
                }
                if (keep2 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    // The Batter2 check boxes carry indices 103 and 202, matching the cases in
                    // ProcessInput.
                    keep2 = new MenuCheckBox(mdOffsetBtn, extsd, mdOffsetBtn + 150, extsd + 20, "KEEP STRIKE", 103, false, parent.InningStatistics[parent.InningNumber].KeepStrike);
                }

                keep2.Draw(idx, ms);

                extsd += menuPtr + 10;

                if (quick2 == null)
                {
                    parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Batter2;
                    quick2 = new MenuCheckBox(mdOffsetBtn, extsd, mdOffsetBtn + 150, extsd + 20, "QUICK SINGLES", 202, false, parent.InningStatistics[parent.InningNumber].TakeQuickSingle);
                }

                quick2.Draw(idx,ms);
            }

            for (int k = 0; k < option.Count; k++)
            {
                option[k].Draw(idx, ms);
            }
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The cursor sprite is drawn last so it sits above the menu.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            
            // The first frame that gets this far starts a 120 ms fade-in and clears the public
            // flag, so the fade runs once unless something sets faded to true again.
            if (faded == true)
            {
                faded = false;
                ModalRenderFadeIn(120f);
            }
        }

        protected static Colour select = new Colour(0.0f, 0.69f, 0.73f, 0.5f);
        /// <summary>
        /// Colour channels here are given as 0–255 values divided by 255.
        /// </summary>
        protected static Colour select2 = new Colour(0.0f / 255.0f, 0.0f / 255.0f, 127.5f / 255.0f, 0.0f);
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
    }
}
