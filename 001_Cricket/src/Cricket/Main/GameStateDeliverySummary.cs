/*
 * A scorecard screen that replays one over at a time: the player picks an inning, a bowler and one
 * of that bowler's overs, and each delivery's recorded path is animated over the pitch above a
 * table of ball number, result and speed. On its first call, ProcessInput picks the latest
 * recorded inning and the current bowler. It also appends the unfinished current over to that
 * bowler's over list so it can be viewed, and takes it out again when the screen is left.
 * CreateMenu rebuilds the paging arrows whenever an index changes. ProcessVisual reads the same
 * inning, bowler and over indices, advances the playback fields each frame and draws everything.
 */
using System;
using System.Collections.Generic;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
namespace Cricket.Main
{
    /// <summary>
    /// A menu game state that pages through innings, bowlers and overs and animates the chosen
    /// over's deliveries.
    /// </summary>
    public class GameStateDeliverySummary : GameStateMenu
    {
        /// <summary>
        /// True until the first ProcessInput call, which uses it to select the starting inning,
        /// bowler and over once.
        /// </summary>
        private bool focus;
        /// <summary>
        /// Countdown in milliseconds between balls during playback; set to 100 when a ball's path
        /// has been fully drawn.
        /// </summary>
        private float pause;
        /// <summary>
        /// Index of the ball being animated while playBack is true.
        /// </summary>
        private int playIdx;
        /// <summary>
        /// Milliseconds since the current animation started; one path point is revealed per 3 ms.
        /// </summary>
        private float playTime;
        private float scale = 1.5f;
        /// <summary>
        /// Vertical pixel shift applied to the three table bands drawn under the pitch.
        /// </summary>
        private int offset = 2;
        /// <summary>
        /// True animates the balls one after another; false draws every ball's full path together.
        /// Every button click sets it back to true.
        /// </summary>
        private bool playBack = true;

        /// <summary>
        /// Team2 of the selected inning; used as the key into TeamManager.Instance.TeamList and
        /// drawn in the header.
        /// </summary>
        private string team = "";
        /// <summary>
        /// Inning where the current over was appended on focus, kept so that leaving the screen
        /// removes it from that same inning.
        /// </summary>
        private int focusInning = -1;
        /// <summary>
        /// Selected index into parent.InningStatistics; -1 until the first ProcessInput call.
        /// </summary>
        private int iIdx = -1;
        /// <summary>
        /// Index into the selected inning's BowlingOrder; -1 means no bowler is selected and the
        /// bowler and over rows are hidden.
        /// </summary>
        private int bowlerIdx = -1;
        /// <summary>
        /// Index into the selected bowler's Over list; -1 means the bowler has no overs.
        /// </summary>
        private int overIdx = -1;
        
        /// <summary>
        /// The paging arrow buttons, rebuilt by CreateMenu after every index change.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// When true, the next ProcessVisual call starts a 120 ms fade-in and clears the flag.
        /// </summary>
        public bool faded = true;
        
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

        /// <summary>
        /// Per-ball path colours, picked by ball index mod 6, so a seventh ball reuses the first
        /// colour; the table's ball numbers use the same colour as their path.
        /// </summary>
        private Colour[] slice = new Colour[]
        {
            new Colour(1, 0, 0),
            new Colour(0, 1, 0),
            new Colour(0, 0, 1),
            new Colour(1, 1, 0),
            new Colour(1, 0, 1),
            new Colour(0, 1, 1),
        };

        /// <summary>
        /// Colours for the flattened copy of each path drawn at z = 0, indexed the same way as
        /// slice.
        /// </summary>
        private Colour[] dark_slice = new Colour[]
        {
            new Colour(0.5f, 0, 0.5f, 0.25f),
            new Colour(0.5f, 0, 0.5f, 0.25f),
            new Colour(0.5f, 0, 0.5f, 0.25f),
            new Colour(0.5f, 0, 0.5f, 0.25f),
            new Colour(0.5f, 0, 0.5f, 0.25f),
            new Colour(0.5f, 0, 0.5f, 0.25f),
        };
        
        /// <summary>
        /// Setting focus makes the first ProcessInput call run the selection setup.
        /// </summary>
        public GameStateDeliverySummary()
        {
            focus = true;
        }
        
        /// <summary>
        /// Rebuilds the arrow buttons from iIdx, bowlerIdx and overIdx, so it needs iIdx to be set
        /// by ProcessInput first. Indices 0/1 page innings, 2/3 page bowlers and 10/11 page overs,
        /// matching the switch in ProcessInput. Each button's boolean is true when its index is at
        /// that end of the range.
        /// </summary>
        private void CreateMenu()
        {
            // Locate the current state
            int idx = parent.InningNumber;

            // Clamps to the last array slot; for example, InningNumber 4 with an array of length 4
            // gives 3.
            while (idx >= parent.InningStatistics.Length)
                idx--;

            // Steps back past innings with no statistics yet, stopping at 0.
            while (idx > 0 && parent.InningStatistics[idx] == null)
                idx--;
            
            // In a split game with SplitCount above 0, the last inning that can be paged to is
            // fixed at 1.
            if (parent.IsSplit && parent.SplitCount > 0)
                idx = 1;
            
            // Uses the selected inning, not idx; idx only bounds the next-inning arrow.
            team = parent.InningStatistics[iIdx].Team2;

            option = new List<MenuOption>();
            
            // Inning arrows sit in the header row (y 2 to 32), left at x 155 and right 185 px from
            // the right edge.
            option.Add(new MenuOptionImage(155, 2, 185, 32, 0, iIdx == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, iIdx == idx, "gui", "gui", "next"));
            
            // Both arrow rows depend on a bowler being selected; the over arrows also test overIdx
            // for -1, meaning the bowler has no overs.
            if (bowlerIdx != -1)
            {
                // Bowler arrows occupy the row from y 44 to 74.
                option.Add(new MenuOptionImage(155, 44, 185, 74, 2, bowlerIdx == -1 || bowlerIdx == 0, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 44, OpenGL.Width - 190 + 35, 74, 3, bowlerIdx == parent.InningStatistics[iIdx].BowlingOrder.Count - 1 , "gui", "gui", "next"));
            }

            if (bowlerIdx != -1)
            {
                // Over arrows occupy the row from y 81 to 111, under the bowler row.
                option.Add(new MenuOptionImage(155, 81, 185, 111, 10, overIdx == -1 || overIdx == 0, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 81, OpenGL.Width - 190 + 35, 111, 11, overIdx == -1 || bowlerIdx == -1 || overIdx == parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1, "gui", "gui", "next"));
            }
        }
        
        /// <summary>
        /// On the first call this selects the starting indices. On every call it hit-tests the
        /// buttons. A click on a button pages, and any other key or click leaves the screen.
        /// </summary>
        public override void ProcessInput(float ms) 
        {
            // Locate the current state
            int idx = parent.InningNumber;
            
            while (idx >= parent.InningStatistics.Length)
                idx--;
            
             while (idx > 0 && parent.InningStatistics[idx] == null)
                idx--;
            
            // Keeps the latest recorded inning before the split override, so the screen opens on
            // that inning even when paging is capped at 1.
            int ci = idx; //current inning
            
            if (parent.IsSplit && parent.SplitCount > 0)
                idx = 1;
            
            if (focus)
            {
                focus = false;
            
                iIdx = ci;
                
                bowlerIdx = -1;
                
                // The name of the bowler now bowling, matched against BowlingOrder entries with
                // CompareTo.
                string bowler = parent.Bowler.Name;
                
                // Selects the bowler currently bowling; if they are not yet in BowlingOrder,
                // bowlerIdx stays -1 and the bowler and over rows are hidden.
                for (int i = 0; i < parent.InningStatistics[iIdx].BowlingOrder.Count; i++)
                    if (parent.InningStatistics[iIdx].BowlingOrder[i].CompareTo(bowler) == 0)
                    {
                        bowlerIdx = i;
                        break;
                    }
                
                focusInning = iIdx;
                
                 // An over in progress is not yet in the bowler's Over list. It is appended here
                 // so it can be viewed, and it is removed again on exit.
                 if (parent.InningStatistics[iIdx].CurrentOver != null && parent.InningStatistics[iIdx].CurrentOver.Ball.Count > 0)
                     parent.InningStatistics[iIdx].Bowler[bowler].Over.Add(parent.InningStatistics[iIdx].CurrentOver);

                // Selects the bowler's last over, which is the in-progress one whenever it was
                // just appended.
                if (bowlerIdx != -1)
                    overIdx = parent.InningStatistics[iIdx].Bowler[bowler].Over.Count - 1;
                
                CreateMenu();
            }

            // -1 means no button is under the cursor; the first button that reports MouseOver
            // wins.
            mouseover = -1;
            
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    mouseover = option[i].Index;
                    break;
                }
            }

            if (SDL.LeftButton && mouseover != -1)
            {
                // Polls input until the button is released, so one click pages only once.
                while (SDL.LeftButton) { SDL.Update(); }
                
                // Any page change restarts playback from the first ball of the newly selected
                // over.
                playBack = true;
                playIdx = 0;
                playTime = 0;
                
                switch (mouseover)
                {
                    // Previous inning: selects the first bowler in that inning's order and their
                    // latest over.
                    case 0: 
                        if (iIdx > 0)
                        {
                            iIdx--;
                            bowlerIdx = 0;
                            overIdx = parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1;
                            CreateMenu();
                        }
                        break;
                    case 1:
                        // Next inning, bounded by idx, which may have been capped at 1 in a split
                        // game.
                        if (iIdx < idx)
                        {
                            iIdx++;
                            // The next inning may have no bowlers yet, which leaves both bowlerIdx
                            // and overIdx at -1 and hides those rows.
                            bowlerIdx = parent.InningStatistics[iIdx].BowlingOrder.Count > 0 ? 0 : -1;
                            overIdx = bowlerIdx == -1 ? -1 : parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1;
                            CreateMenu();
                        }
                        break;
                    // Bowler paging also jumps to the newly selected bowler's last over.
                    case 2:
                        if (bowlerIdx > 0)
                        {
                            bowlerIdx--;
                            overIdx = parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1;
                            CreateMenu();
                        }
                        break;
                    case 3:
                        if (bowlerIdx < parent.InningStatistics[iIdx].BowlingOrder.Count - 1)
                        {
                            bowlerIdx++;
                            overIdx = parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1;
                            CreateMenu();
                        }
                        break;
                    // Over paging stays within the current bowler's Over list.
                    case 10:
                        if (overIdx > 0)
                        {
                            overIdx--;
                            CreateMenu();
                        }
                        break;
                    case 11:
                        if (overIdx < parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count - 1)
                        {
                            overIdx++;
                            CreateMenu();
                        }
                        break;
                }
			}
			else if (SDL.KeyPressed || SDL.MouseClicked)
			{
				//wait for release
				while (SDL.KeyPressed || SDL.MouseDown)
				{
					SDL.Update();
				}
                
                // Fades out over 120 ms before leaving the screen.
                ModalRenderFadeOut(120f);

                // The loop below starts at 1 to skip the first entry; finding any GameStateMenu
                // subclass among the rest means this screen was opened over a menu.
                GameState[] state = parent.State.ToArray();

                bool menuBelow = false;

                for (int i = 1; i < state.Length; i++)
                    if (state[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                    {
                        menuBelow = true;
                        break;
                    }

                // The removal key is the current bowler's name, the same lookup the Add on focus
                // used.
                string bowler = parent.Bowler.Name;
                
				// With a menu underneath, this screen simply pops back to it; otherwise it
				// switches to GameStateChooseBowler. Both paths first take back the temporarily
				// appended over.
				if (state.Length > 1 && menuBelow)
                {
                    // Undoes the Add made on focus, using focusInning rather than iIdx because the
                    // player may have paged to a different inning since then.
                    if (parent.InningStatistics[focusInning].CurrentOver != null && parent.InningStatistics[focusInning].CurrentOver.Ball.Count > 0)
                         parent.InningStatistics[focusInning].Bowler[bowler].Over.Remove(parent.InningStatistics[focusInning].CurrentOver);

                    parent.RemoveState();
                }
				else
				{
                    if (parent.InningStatistics[focusInning].CurrentOver != null && parent.InningStatistics[focusInning].CurrentOver.Ball.Count > 0)
                         parent.InningStatistics[focusInning].Bowler[bowler].Over.Remove(parent.InningStatistics[focusInning].CurrentOver);
                    
                    
					// Replaces this screen with the bowler choice screen.
					SwitchState(true, new GameStateChooseBowler());
                }
			}
        }
        
        /// <summary>
        /// Draws the background, header, selection rows, animated paths and result table, and
        /// advances playback. While another state is on top, it only updates the loader.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateDeliverySummary))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }
            
            // A white backdrop, then the centred 833x644 logo, then a Game.black box over the
            // whole screen.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            
			Gl.glColor3f(1, 1, 1);
				
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            
            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            
            // The team name from the selected inning must be present in TeamList for the flag
            // lookup to succeed.
            Team team_a = TeamManager.Instance.TeamList[team];
            
            Colour col = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            
            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, col);
            
            Gl.glColor3f(1, 1, 1);
            
            GameState.DrawOutline(200, 25, team, Colour.White, font);
            
            // The team flag is drawn at 37x24 at the right end of the header bar.
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team_a.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);
            
            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, col);
            
            // The bowler name and over caption rows are drawn only when both a bowler and an
            // inning are selected.
            if (bowlerIdx != -1 && iIdx != -1)
            {
                DrawButton6(190, 42, OpenGL.Width - 190, 77, col);
                
                DrawButton6(190, 79, OpenGL.Width - 190, 114, col);
                
                GameState.DrawOutline(OpenGL.Width / 2 - font.MeasureString(parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx])[0] / 2, 67, parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx], Colour.White, font);
                
                string temp = "";

                // For example, overIdx 2 for a bowler with five overs gives "Over 3 of 5".
                if (overIdx != -1)
                    temp = "Over " + (overIdx + 1) + " of " + parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count;
                else
                    temp = "Has not bowled yet";
                
                GameState.DrawOutline(OpenGL.Width / 2 - font.MeasureString(temp)[0] / 2, 104, temp, Colour.White, font);
                
                int width = (int)SpritesheetManager.Instance.GetSpriteSheet("pitch").Sprites["pitch"].Animations["base"].Frames[0].Width;
                int height = (int)SpritesheetManager.Instance.GetSpriteSheet("pitch").Sprites["pitch"].Animations["base"].Frames[0].Height * 2;
                
                Vector3D center = Pitch.Instance.Position.Copy();
                center.X += PitchDescription.PITCH_WIDTH / 2;
                center.Y += PitchDescription.PITCH_LENGTH / 2;

                OverStatistics cs = null;
                
                int idx = parent.InningNumber;
            
                while (idx >= parent.InningStatistics.Length)
                    idx--;
                
                while (idx > 0 && parent.InningStatistics[idx] == null)
                    idx--;

                // Range check before reading the over, because overIdx can be -1.
                if (overIdx > -1 && overIdx < parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over.Count)
                    cs = parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[bowlerIdx]].Over[overIdx];
                
                if (cs != null && cs.Ball.Count > 0)
                {
                    // During playback this checks the path of the ball being animated, and
                    // otherwise the first ball; nothing is animated or tabled when that Path is
                    // null.
                    if (cs.Ball[playBack ? playIdx : 0].Path != null)
                    {
                        // When the pause runs out, the next ball starts. After the last ball,
                        // playback switches to showing every ball; for a 6-ball over, playIdx
                        // reaching 6 (above 5) sets playBack false.
                        if (pause > 0)
                        {
                            pause -= ms;
                            
                            if (pause <= 0)
                            {
                                playIdx++;
                                playTime = 0;
                                
                                if (playIdx > cs.Ball.Count - 1)
                                {
                                    playBack = false;
                                    playIdx = 0;
                                }
                            }
                        }
                        else if (playBack)
                        {
                            // A path of 120 points is fully drawn after 360 ms, and a 100 ms pause
                            // follows.
                            playTime += ms;
                            
                            if (playTime / 3 > cs.Ball[playIdx].Path.Count)
                                 pause = 100;
                        }
                        else
                        {
                            // With every ball shown, playTime keeps growing, so all paths end up
                            // drawn in full.
                            playTime += ms;
                            
                            if (playTime / 3 > cs.Ball[0].Path.Count && playIdx < 1000)
                                playIdx++;
                        }

                        // Perspective projection with a 60 degree field of view and a 1 to 10000
                        // depth range.
                        OpenGL.Init3D(60.0f, 1, 10000);
                        
                        // Camera at (0, 200, 175) looking at the origin with Z as up.
                        parent.LookAt(0, 200, 175, 0, 0, 0, 0, 0, 1f);

                        // Mirrors the scene along X before the field, pitch and first stumps are
                        // drawn.
                        Gl.glScaled(-1f, 1f, 1f);

                        Field.Instance.RenderRope();

                        Pitch.Instance.Render(ms, parent.Camera);

                        parent.Stumps[0].Render(ms, parent.Camera);
                        
                        Gl.glLineWidth(2f);

                        // During playback this is the animated ball; otherwise Ball.Count, which
                        // selects the branch that draws every ball.
                        idx = playBack ? playIdx : cs.Ball.Count;
                        
                        if (idx < cs.Ball.Count)
                        {    
                            // The path is drawn twice: first flattened onto the ground (z = 0) in
                            // dark_slice, then in full 3D in slice.
                            Vector3D origin = cs.Ball[idx].Path[0];

                            double xa = origin.X;
                            double ya = origin.Y;
                            double za = 0.0; 

                            // Only the first playTime / 3 points are joined; for example, playTime
                            // 30 draws segments up to point 9.
                            for (int j = 1; j < (int)Math.Min(playTime / 3, cs.Ball[idx].Path.Count); j++)
                            {
                                Vector3D vector = cs.Ball[idx].Path[j];

                                double xb = vector.X;
                                double yb = vector.Y;
                                double zb = 0.0;

                                OpenGL.DrawLine3D((float)xa, (float)ya, (float)za, (float)xb, (float)yb, (float)zb, dark_slice[idx % slice.Length]);

                                xa = xb;
                                ya = yb;
                                za = zb;
                            }
                            
                            xa = origin.X;
                            ya = origin.Y;
                            za = origin.Z;

                            for (int j = 1; j < (int)Math.Min(playTime / 3, cs.Ball[idx].Path.Count); j++)
                            {
                                Vector3D vector = cs.Ball[idx].Path[j];

                                double xb = vector.X;
                                double yb = vector.Y;
                                double zb = vector.Z;

                                OpenGL.DrawLine3D((float)xa, (float)ya, (float)za, (float)xb, (float)yb, (float)zb, slice[idx % slice.Length]);
        
                                xa = xb;
                                ya = yb;
                                za = zb;
                            }
                        }
                        else
                        {
                            // Draws every ball of the over, each limited by the same playTime / 3
                            // reveal.
                            for (idx = 0; idx < cs.Ball.Count; idx++)
                            {
                                Vector3D origin = cs.Ball[idx].Path[0];

                                double xa = origin.X;
                                double ya = origin.Y;
                                double za = 0.0; 

                                for (int j = 1; j < Math.Min(cs.Ball[idx].Path.Count, (int)(playTime / 3)); j++)
                                {
                                    Vector3D vector = cs.Ball[idx].Path[j];

                                    double xb = vector.X;
                                    double yb = vector.Y;
                                    double zb = 0.0;

                                    OpenGL.DrawLine3D((float)xa, (float)ya, (float)za, (float)xb, (float)yb, (float)zb, dark_slice[idx % slice.Length]);

                                    xa = xb;
                                    ya = yb;
                                    za = zb;
                                }
                                
                                xa = origin.X;
                                ya = origin.Y;
                                za = origin.Z;

                                for (int j = 1; j < Math.Min(cs.Ball[idx].Path.Count, (int)(playTime / 3)); j++)
                                {
                                    Vector3D vector = cs.Ball[idx].Path[j];

                                    double xb = vector.X;
                                    double yb = vector.Y;
                                    double zb = vector.Z;

                                    OpenGL.DrawLine3D((float)xa, (float)ya, (float)za, (float)xb, (float)yb, (float)zb, slice[idx % slice.Length]);

                                    xa = xb;
                                    ya = yb;
                                    za = zb;
                                }
                            }
                        }
                        
                        // Leaves 3D mode before the 2D table is drawn.
                        OpenGL.Stop3D();
                        
                        int x = 50;
                        // Column spacing is the screen width minus 100 px of margin and the width
                        // of "00000", divided by at least 6. An over shorter than six balls
                        // therefore keeps six-ball spacing.
                        int tab = (OpenGL.Width - x * 2 - font.MeasureString("00000")[0]) / Math.Max(6, cs.Ball.Count);

                        // Row height is the width of "P" plus 20 px, capped at one eleventh of the
                        // screen height minus 105.
                        height = (int)Math.Min(font.MeasureString("P")[0] + 20, (OpenGL.Height - 40 - 65) / 11);
                        
                        // The three-row table sits two rows above the bottom edge with an 8 px
                        // margin.
                        int yy = (int)(OpenGL.Height - height * 2 - 8);
                        
                        // Three bands, each wide enough for the "RESULT" label or all ball columns
                        // plus "00000"; the middle band uses DrawButton3 and the outer two use
                        // DrawButton4.
                        DrawButton4(x - 5, yy + offset - height, x + Math.Max(font.MeasureString("RESULT")[0], tab * cs.Ball.Count) + 5 + font.MeasureString("00000")[0], yy);
						DrawButton3(x - 5, yy + offset, x + Math.Max(font.MeasureString("RESULT")[0], tab * cs.Ball.Count) + 5 + font.MeasureString("00000")[0], (int)(yy +height));
						DrawButton4(x - 5, yy + offset + height, x + Math.Max(font.MeasureString("RESULT")[0], tab * cs.Ball.Count) + 5 + font.MeasureString("00000")[0], (int)(yy + height * 2));
                        
                        GameState.DrawOutline(x, yy - 2, "BALL", Colour.Yellow, font);
                        GameState.DrawOutline(x, (int)(yy + height - 2), "RESULT", Colour.Yellow, font);
                        GameState.DrawOutline(x, (int)(yy + height * 2 - 2), "SPEED", Colour.Yellow, font);
                        
                        // During playback only balls up to the one animating are listed; otherwise
                        // every ball is. Column n starts at x + tab * (n + 1), leaving room for
                        // the row labels.
                        for (idx = 0; idx <= Math.Min(cs.Ball.Count - 1, playBack ? playIdx : cs.Ball.Count); idx++)
                        {
                            GameState.DrawOutline(x + tab + tab * idx, yy - 2, (idx + 1).ToString(), slice[idx % slice.Length], font);
                            GameState.DrawOutline(x + tab + tab * idx, (int)(yy + height - 2), cs.Ball[idx].ToString(), Colour.White, font);
                            // Speed is written with two decimal places.
                            GameState.DrawOutline(x + tab + tab * idx, (int)(yy + height * 2 - 2), cs.Ball[idx].Speed.ToString("f2"), Colour.White, font);
                        }
                        
                        Gl.glLineWidth(1f);
                    }
                }
            }
            
            Gl.glColor4f(1, 1, 1, 1);
            
            // The buttons are drawn after the scene so they sit on top of it.
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(mouseover, ms);
            
            Gl.glColor3f(1, 1, 1);
                
			// The cursor sprite is drawn last, at the mouse position.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            
            // The fade-in runs only on the first frame after faded is set.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120f);
            }
        }
    }
}
