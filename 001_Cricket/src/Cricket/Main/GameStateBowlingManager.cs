/*
 * Shows a bowling-tactics screen for the current innings and lets the player tune two bowlers:
 * Bowler1 and the bowler of the last recorded over. ProcessVisual draws each frame: the two
 * bowlers' figures, the innings totals, a newest-first ball history, and two panels. Each panel
 * holds an aggression track bar, stamina and confidence bars, and line and length buttons that are
 * created lazily and cached in fields. ProcessInput finds the control under the mouse and waits
 * for the button's release. On a click it either leaves the state through RETURN, or cycles a line
 * or length setting and nulls that button so the next ProcessVisual rebuilds its label. The
 * inherited ao flag makes the first ProcessInput build the menu, and each tactic change first
 * points the innings' ManagePlayer at the bowler the control belongs to.
 */
namespace Cricket.Main
{
	using System;
	using System.Collections.Generic;
	
	using Resources.Fonts;
	using Resources.Sprites;
	
	using Tao.OpenGl;
	using Tao.Sdl;
	
	using global::Utility.Graphics;
	using global::Utility.Input;
	using Cricket.Main.GameObject;
	

	public class GameStateBowlingManager : Main.GameStateMenu
	{

		/// <summary>
		/// idx holds the Index of the control under the mouse for this call (-1 for none) and is
		/// passed to each Draw call for highlighting; iIdx is the innings whose statistics are
		/// shown, refreshed from parent.InningNumber.
		/// </summary>
		private int idx = -1, iIdx = -1;
		private long start;
		/// <summary>
		/// Aggression track bars for the left (Bowler1) and right (previous bowler) panels, created
		/// on their first draw and kept from then on.
		/// </summary>
		private MenuTrackBar barAggro1, barAggro2;
		
		/// <summary>
		/// Cycling buttons for line and length with indices 102 to 105; ProcessInput sets one to
		/// null after a click so ProcessVisual recreates it with the new label.
		/// </summary>
		private MenuOption line1,line2,length1,length2;
		
		private Random r = new Random(Sdl.SDL_GetTicks());
		
		/// <summary>
		/// When true, the next ProcessVisual runs a fade-in and clears the flag, so the fade
		/// happens once each time the flag is set.
		/// </summary>
		public bool faded = true;
		
		private List<MenuOption> option = new List<MenuOption>();
		
		protected static Colour
		select = new Colour(0.0f, 0.69f, 0.73f, 0.5f),
		select2 = new Colour(0,0,0.5f, 0),
		light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f),
		dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f),
		light = new Colour(0.35f, 0.35f, 0.35f, 0.75f),
		dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
		
		public GameStateBowlingManager() : base()
		{
			this.start = Sdl.SDL_GetTicks();
			// Setting ao makes the first ProcessInput call build the menu and take the innings
			// number.
			ao = true;
		}
		
		public void CreateMenu()
		{
			option = new List<MenuOption>();
			
			// Builds a single RETURN button, 100 pixels wide and 30 tall, centred horizontally
			// with index 0, which the click switch treats as leaving this state.
			int w = 100;
			int xPos = OpenGL.Width / 2  - w/2;
			option.Add(new MenuOption(xPos, OpenGL.Height - 31, xPos+100, OpenGL.Height - 1, "RETURN", 0, false));
		}
		
		public override void ProcessInput(float ms)
		{
			// If the menu's last option reads "Stop" outside quick simulation, the list is
			// replaced by the RETURN-only menu.
			if(option != null && option.Count>0 && option[option.Count-1].Text.CompareTo("Stop") == 0 && !parent.QuickSim)
			{
				CreateMenu();
			}
			
			if(option != null && option.Count>0)
			{
				// While play or quick simulation runs, every option except the last is disabled,
				// which leaves the last one usable; otherwise all options are enabled.
				if (OptionsManager.Instance.Play || parent.QuickSim)
				{
					for(int t=0; t<option.Count-1; t++)
					{
						option[t].Disabled = true;
					}
				}
				else
				{
					for(int t=0; t<option.Count; t++)
					{
						option[t].Disabled = false;
					}
				}
			}
			
			if (ao)
			{
				if(GameInstance.VERBOSE)
					GameInstance.NOPLn(parent.QuickSim + " : " + parent.QuickSimInn);
				
				iIdx = parent.InningNumber;
					
				CreateMenu();
				ao = false;
			}
			// Hover is found afresh on each call: the first menu option under the mouse wins, then
			// any line or length button under it overrides. The tactic buttons are null until
			// ProcessVisual has built them, hence the null checks.
			idx = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY) == true)
				{
					idx = option[i].Index;
					break;
				}
			}			
			
			if(line1 != null && line1.MouseOver(SDL.MouseX, SDL.MouseY))
				idx = line1.Index;
			if(line2 != null && line2.MouseOver(SDL.MouseX, SDL.MouseY))
				idx = line2.Index;
			if(length1 != null && length1.MouseOver(SDL.MouseX, SDL.MouseY))
				idx = length1.Index;
			if(length2 != null && length2.MouseOver(SDL.MouseX, SDL.MouseY))
				idx = length2.Index;
			
			if (SDL.LeftButton == true && idx != -1)
			{		
				// Spins, pumping SDL, until the button is released, so one press acts once instead
				// of repeating on every call while held.
				while(SDL.LeftButton)
					SDL.Update();
					
				switch (idx)
				{
					case 0: 
						// Fades out before popping this state from the parent's stack.
						ModalRenderFadeOut(120);
						
						parent.RemoveState();
						break;
					// ManagePlayer is set to Bowler1 before BowlingLine is read and changed, the
					// order used for every tactic change in this class. The value cycles -1, 0, 1,
					// 2 and back to -1, where -1 shows as AUTO: 2 becomes 3, which is reset to -1.
					case 102:
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
						parent.InningStatistics[parent.InningNumber].BowlingLine++;
						if(parent.InningStatistics[parent.InningNumber].BowlingLine > 2)
							parent.InningStatistics[parent.InningNumber].BowlingLine = -1;
						// Dropping the button makes ProcessVisual rebuild it with the new label on
						// its next call.
						line1 = null;
						break;
					case 103:
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
						parent.InningStatistics[parent.InningNumber].BowlingLength++;
						if(parent.InningStatistics[parent.InningNumber].BowlingLength > 2)
							parent.InningStatistics[parent.InningNumber].BowlingLength = -1;
						length1 = null;
						break;
					// Same cycles as 102 and 103, but for the previous bowler's buttons in the
					// right panel.
					case 104:
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
						parent.InningStatistics[parent.InningNumber].BowlingLine++;
						if(parent.InningStatistics[parent.InningNumber].BowlingLine > 2)
							parent.InningStatistics[parent.InningNumber].BowlingLine = -1;
						line2 = null;
						break;
					case 105:
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
						parent.InningStatistics[parent.InningNumber].BowlingLength++;
						if(parent.InningStatistics[parent.InningNumber].BowlingLength > 2)
							parent.InningStatistics[parent.InningNumber].BowlingLength = -1;
						length2 = null;
						break;
				}				
			}
		}
		
		/// <summary>
		/// Draws the screen by calling ProcessVisual with a second argument of 0.
		/// </summary>
		public void Render(float ms)
		{				
			this.ProcessVisual(ms, 0);
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			
			// When another state sits above this one on the stack, only the loader is updated and
			// nothing of this screen is drawn.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateBowlingManager))
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			
			iIdx = parent.InningNumber;
			
			// Background: a white fill, the 833x644 logo centred on screen, then Game.black laid
			// over the whole screen.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			
			Gl.glColor3f(1,1,1);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			
			OpenGL.DrawBox(0,0,OpenGL.Width, OpenGL.Height, Game.black);
			
			Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			
			Team team = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];		

			Colour tableheader = new Colour(0.05f,0.31f,0.38f,0.6f);

			
			DrawHeader("BOWLING TACTICS");		
			

			// s is the row height that drives all vertical spacing below.
			int s = 30;
			int w = 100;
			DrawButton6(5, 40, (OpenGL.Width - 5), (40 + w));
			// longest ends as the widest HowOut text, in pixels, among team players who faced a
			// ball or have a dismissal text.
			int longest = 0;
			for (int i = 0; i < team.Players.Count; i++)
			{
				if (parent.InningStatistics[iIdx].Batsman.ContainsKey(team.Players[i]) == true)
				{
					if (parent.InningStatistics[iIdx].Batsman[team.Players[i]].Balls > 0 || parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut.Length != 0)
					{
						int[] size = f.MeasureString(parent.InningStatistics[iIdx].Batsman[team.Players[i]].HowOut);
						if (size[0] > longest)
							longest = size[0];
					}
				}
			}
			
			int drawn = 0;
			int row = 0;
			
			Gl.glLineWidth(1);
			Gl.glDisable(Gl.GL_BLEND);
			
			// Shifts the bowler rows down 5 pixels; the opposite translate after the loop undoes
			// it.
			Gl.glTranslatef(0,5,0);
			List<string> done = new List<string>();
			string prevbowler = "";
			
			// prevbowler stays empty when no over is recorded or no ball intro contains " to ";
			// only a found name is copied into the innings' prevBowler, which the right panel
			// reads.
			if(parent.InningStatistics[parent.InningNumber].Over.Count > 0)
			{
				int id = parent.InningStatistics[parent.InningNumber].Over.Count-1;
				
				for(int i=0; i<parent.InningStatistics[parent.InningNumber].Over[id].Ball.Count; i++)
				{
					if(parent.InningStatistics[parent.InningNumber].Over[id].Ball[i].Intro.IndexOf(" to ") != -1)
					{
						// The previous bowler's name is taken as the text before " to " in the
						// first ball of the last completed over whose intro holds " to ".
						prevbowler = parent.InningStatistics[parent.InningNumber].Over[id].Ball[i].Intro.Remove(parent.InningStatistics[parent.InningNumber].Over[id].Ball[i].Intro.IndexOf(" to "));
						parent.InningStatistics[parent.InningNumber].prevBowler = prevbowler;
						break;
					}
				}
			}
			
			// Draws at most two rows: only the current bowler and the previous bowler get a row,
			// each name once, in BowlingOrder order, and the loop stops once two rows are drawn.
			for (int i = 0; i < parent.InningStatistics[iIdx].BowlingOrder.Count; i++)
			{
				string name = parent.InningStatistics[iIdx].BowlingOrder[i];
				
				if (done.Contains(name) == false)
				{
				
					done.Add(name);
					string fullName = name;
					string[] words = name.Split(' ');
					if (words.Length > 1)
					{
						// Names with several words are shortened to the first initial plus the
						// remaining words; the full name is still used for lookups.
						name = words[0][0]+"";
						for (int j = 1; j < words.Length; j++)
							name += " "+words[j];
					}

					
					// An asterisk marks the bowler currently in action.
					if (parent.Bowler.Name == fullName)
						name += "*";			
					
					if (parent.Bowler.Name == fullName || prevbowler == fullName)
					{
						// Rows alternate background style; row r spans y from 42+r*s to
						// 40+(r+1)*s, e.g. 42 to 70 for the first row and 72 to 100 for the
						// second.
						if (drawn % 2 == 0)
							DrawButton4((14-1), (42+s + (row-1) * s), (OpenGL.Width - 14 - 1), ((42-2)+s + (row) * s));
						else
							DrawButton3((14-1), (42+s + (row-1) * s), (OpenGL.Width - 14 - 1), ((42-2)+s + (row) * s));
						// Score
						Gl.glColor3f(1,1,1);
						
						// Figures show wickets, then runs conceded, right-aligned 20 pixels from
						// the edge; the overs, wides and no-balls summary is centred and the short
						// name left-aligned.
						string score = parent.InningStatistics[iIdx].Bowler[fullName].Wickets + " / " + parent.InningStatistics[iIdx].Bowler[fullName].Runs;
						int[] size = f.MeasureString(score);
						DrawOutline(OpenGL.Width - 20 - size[0], 38 + s + row * s, score, Colour.White, f);
						
						
						string oversText = parent.InningStatistics[iIdx].Bowler[fullName].OverSummary + " overs, " + parent.InningStatistics[iIdx].Bowler[fullName].Wides + "WD, " + parent.InningStatistics[iIdx].Bowler[fullName].NoBalls + "NB";
						size = f.MeasureString(oversText);
						DrawOutline(OpenGL.Width / 2 - size[0] / 2, 38 + s + row * s, oversText, Colour.White, f);
						
						DrawOutline(20, 38 + s + row * s, name, Colour.White, f);

						drawn++;
						row++;
					}
					
					if (drawn > 1)
						break;
				}
			}
			Gl.glTranslatef(0,-5,0);
			Gl.glDisable(Gl.GL_BLEND);
			
			// The totals row sits below the two bowler rows, at 40 + 3*30 = 130.
			int ey = 40 + s + 2 * s;

			string overl = "OVERS " + parent.InningStatistics[iIdx].Over.Count;
			DrawOutline(15, ey, "OVERS", Colour.Yellow, f);
			// Each total is a yellow label plus a white value. The whole "LABEL value" string is
			// measured to place the label, and the value follows at the label's width, so each
			// pair lines up as one left-, right- or centre-aligned string.
			overl = "SCORE " + parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
			int[] sizos = f.MeasureString(overl);
			DrawOutline(OpenGL.Width - 15 - sizos[0], ey, "SCORE", Colour.Yellow, f);
			overl = "EXTRAS " + parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + 
					parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")";
			sizos = f.MeasureString(overl);
			int le = sizos[0];
			DrawOutline(OpenGL.Width / 2 - sizos[0] / 2, ey, "EXTRAS", Colour.Yellow, f);

			sizos = f.MeasureString("OVERS ");
			DrawOutline(15 + sizos[0], ey, parent.InningStatistics[iIdx].Over.Count+"", Colour.White, f);
			overl = parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets;
			sizos = f.MeasureString(overl);
			DrawOutline(OpenGL.Width - 15 - sizos[0], ey, parent.InningStatistics[iIdx].Runs + "/" + parent.InningStatistics[iIdx].Wickets, Colour.White, f);
			
			overl = "EXTRAS ";
			sizos = f.MeasureString(overl);

			int dix =  OpenGL.Width / 2 - (le)/2 + sizos[0];
			int dis = ey;
			
			DrawOutline(dix, dis, parent.InningStatistics[iIdx].Extras + " (WD " + parent.InningStatistics[iIdx].Wides + ", NB " + parent.InningStatistics[iIdx].NoBalls + ", B " + 
					parent.InningStatistics[iIdx].Byes + ", LB " + parent.InningStatistics[iIdx].LegByes + ")", Colour.White, f);
					
			ey+=15;
			
			
			DrawButton6(5, ey, OpenGL.Width -5, ey+40);
			DrawOutline(15, ey+20+sizos[1]/2, "PREVIOUS", Colour.Yellow, f);
			
			// The current over joins the over list only while the history is drawn, so its balls
			// come first, and the Remove call below takes it out again.
			parent.InningStatistics[parent.InningNumber].Over.Add(parent.InningStatistics[parent.InningNumber].CurrentOver);
			
			// mox is the x pen position, starting 10 pixels after the PREVIOUS label. ii and k
			// walk backwards from the newest ball of the newest over. The current over was just
			// added, so ii is at least 0, but k is -1 when that over has no balls.
			int mox = 25+f.MeasureString("PREVIOUS")[0];
			int ii = parent.InningStatistics[parent.InningNumber].Over.Count-1;
			int k = (ii)>-1?parent.InningStatistics[parent.InningNumber].Over[ii].Ball.Count-1:-1;
			
			// Balls are drawn newest first until the pen passes Width-15, with a yellow bar
			// between overs; the loop also ends once the first over's balls are drawn.
			while(mox < OpenGL.Width-15)
			{
				if(k>-1)
				{
					string  ball = parent.InningStatistics[parent.InningNumber].Over[ii].Ball[k].ToString();
						
					sizos = f.MeasureString(ball);
					int oix =  ey+20+sizos[1]/2;
					
					// Colour follows the ball's text: a leading 4 is red, a leading 6 yellow, NB
					// or WD blue, any W or "-5" yellow, anything else white. The checks run in
					// this order, so a WD text stays blue despite its W.
					if(ball[0] == '4')
						DrawOutline(mox, oix, ball, Colour.Red_, f);
						
					else if(ball[0] == '6')
						DrawOutline(mox, oix, ball, Colour.Yellow, f);
					else if(ball.IndexOf("NB") != -1 || ball.IndexOf("WD") != -1)
						DrawOutline(mox, oix, ball, Colour.Blue_, f);
					else if(ball.IndexOf("W") != -1 || ball.IndexOf("-5") != -1)
						DrawOutline(mox, oix, ball, Colour.Yellow, f);
					else
						DrawOutline(mox, oix, ball, Colour.White, f);
					
					mox += sizos[0]+5;
				}
				
				k--;
				
				if(k<0)
				{
					// The separator goes only between overs, never after the oldest one.
					if((ii)>0)
					{
						int nx =  ey+20+sizos[1]/2;
						
						DrawOutline(mox, nx, "|", Colour.Yellow, f);
						
						mox += 10;
					}
						
					ii--;
					
					if(ii<0)
						break;
						
					k = parent.InningStatistics[parent.InningNumber].Over[ii].Ball.Count-1;
				}
			}
			
			
			parent.InningStatistics[parent.InningNumber].Over.Remove(parent.InningStatistics[parent.InningNumber].CurrentOver);
			
			// Two side-by-side panels, each 10*30-30 = 270 pixels tall: the left one for Bowler1,
			// the right one for the previous bowler.
			ey += 45;
			
			DrawButton6(5,ey, OpenGL.Width/2-5, ey+s*10-30);
			DrawButton6(OpenGL.Width/2+5,ey, OpenGL.Width-5, ey+s*10-30);
			
			ey += sizos[1] + 5;

			int nq = 13;
			
			Gl.glColor3f(1,1,0);
			DrawOutline(nq, ey, parent.InningStatistics[parent.InningNumber].Bowler1, Colour.Yellow, f);
			Gl.glColor3f(1,1,1);
			
			// tey keeps the panels' first text line so the right column starts level with the
			// left.
			int tey = ey;
			if(parent.InningStatistics[parent.InningNumber].Bowler1 != null)
			{
			
				ey+=s;
			
				DrawOutline(nq, ey, "BOWLING AGGRESSION", Colour.White, f);
				ey += 5;
				
				// Created once, with the stored aggression halved onto a 0 to 50 scale; a change
				// is written back doubled, so aggression moves in steps of 2. For example, a
				// stored 67 shows as 33, and saving 33 gives 66.
				if(barAggro1 == null)
				{					
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
					barAggro1 = new MenuTrackBar(nq,ey, OpenGL.Width / 2 - 15,ey+20, 0, 50, parent.InningStatistics[parent.InningNumber].BowlingAggression / 2, 1);
				}
				
				ey+=s+10;
				
				DrawOutline(nq, ey, "STAMINA", Colour.White, f);
				ey += 5;

				// Stamina times 10 fills a 0 to 100 bar, so a stamina of 6.5 fills 65.
				DrawBar(nq, ey, OpenGL.Width / 2 - 15, ey + 20, 0, 100, (int)(PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].Bowler1].Stamina * 10));
				ey+=s+10;

				DrawOutline(nq, ey, "CONFIDENCE", Colour.White, f);

				
				ey += 5;
				
				// Confidence is 100 minus ten times a penalty. The penalty adds a fatigue term
				// ((10-stamina)/5)*(100-skill)/10 and runs per (overs+1)/4 capped at 2, subtracts
				// 2 per wicket, and is clamped to 0 to 10; then up to 2.5 is added from
				// AverageWater capped at 1. Runs come from parent.Bowler's entry, overs and
				// wickets from Bowler1's. Example: stamina 5, skill 80, 24 runs, 3 overs, 1 wicket
				// and water 0.4 give 2+1.5-2 = 1.5, plus 1.0, times 10 = 25, so conf is 75. The
				// result spans 100 down to -25.
				int conf = 100 - (int)(Math.Min(10.0f, Math.Max(0.0f,(((10.0f - PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].Bowler1].Stamina) / 5.0f) * (100 - PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].Bowler1].Skill) / 10.0f)
				+ Math.Min(parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Runs / (float)(parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].Bowler1].Over.Count + 1) / 4.0f, 2.0f)
				 - (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].Bowler1].Wickets) * 2)  
				+ Math.Min(Field.Instance.AverageWater, 1.0f) * 2.5f) * 10);
				
				DrawBar(nq, ey, OpenGL.Width / 2 - 15, ey + 20, 0, 100, conf);
				ey+=s+10;

				Gl.glColor3f(1,1,1);
				barAggro1.Draw();
				// Any Update result other than -1 is taken as the new bar value and stored after
				// pointing ManagePlayer at Bowler1.
				int res = barAggro1.Update();
				if(res != -1)
				{											
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
						parent.InningStatistics[parent.InningNumber].BowlingAggression = res*2;
				}
				
				DrawOutline(nq, ey, "LINE", Colour.White, f);
				ey += 5;
				// The label is the LineState name in capitals for the stored line, or AUTO for -1.
				// It is rebuilt only after ProcessInput nulls the button.
				if(line1 == null)
				{
				
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
				
					if(parent.InningStatistics[parent.InningNumber].BowlingLine != -1)
						line1 = new MenuOption(nq, ey, nq+100, ey+20, ((Ball.LineState)parent.InningStatistics[parent.InningNumber].BowlingLine).ToString().ToUpper(), 102, false);
					else
						line1 = new MenuOption(nq, ey, nq+100, ey+20, "AUTO", 102, false);
				}
					
				line1.Draw(idx, ms);
				ey+=s+10;

				DrawOutline(nq, ey, "LENGTH", Colour.White, f);
				ey += 5;
				// Built the same way as the line button, using LengthState and index 103.
				if(length1 == null)
				{
					
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].Bowler1;
				
					if(parent.InningStatistics[parent.InningNumber].BowlingLength != -1)
						length1 = new MenuOption(nq, ey, nq+100, ey+20, ((Ball.LengthState)parent.InningStatistics[parent.InningNumber].BowlingLength).ToString().ToUpper(), 103, false);
					else
						length1 = new MenuOption(nq, ey, nq+100, ey+20, "AUTO", 103, false);
						
				}
					
				length1.Draw(idx, ms);
			}

			ey = tey;

			nq = OpenGL.Width/2 + 5 + 8;
			// The right panel appears only when a previous bowler is known, differs from Bowler1,
			// and has both a player description and bowling figures this innings, so the lookups
			// below find their keys.
			if(parent.InningStatistics[parent.InningNumber].prevBowler != null && parent.InningStatistics[parent.InningNumber].Bowler1.CompareTo(parent.InningStatistics[parent.InningNumber].prevBowler) != 0 && PlayerDescriptionManager.Instance.List.ContainsKey(parent.InningStatistics[parent.InningNumber].prevBowler) && parent.InningStatistics[parent.InningNumber].Bowler.ContainsKey(parent.InningStatistics[parent.InningNumber].prevBowler))
			{
				Gl.glColor3f(1,1,0);
				
				DrawOutline(nq, ey, parent.InningStatistics[parent.InningNumber].prevBowler, Colour.Yellow, f);
				ey+=s;

				DrawOutline(nq, ey, "BOWLING AGGRESSION", Colour.White, f);
				ey += 5;
				
				// Mirrors the left panel for prevBowler, with its own cached bar and buttons 104
				// and 105; ManagePlayer is pointed at prevBowler before each setting is read or
				// written.
				if(barAggro2 == null)
				{					
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
					barAggro2 = new MenuTrackBar(nq ,ey, OpenGL.Width - 15,ey+20, 0, 50, parent.InningStatistics[parent.InningNumber].BowlingAggression / 2, 1);
				}
				
				ey+=s+10;
				
				DrawOutline(nq, ey, "STAMINA", Colour.White, f);
				ey += 5;

				DrawBar(nq, ey, OpenGL.Width - 15, ey + 20, 0, 100, (int)(PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].prevBowler].Stamina * 10));
				ey+=s+10;

				DrawOutline(nq, ey, "CONFIDENCE", Colour.White, f);

				
				ey += 5;
				
				// Same confidence formula as the left panel, but runs, overs and wickets all come
				// from prevBowler's own figures.
				int conf = 100 - (int)(Math.Min(10.0f, Math.Max(0.0f,(((10.0f - PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].prevBowler].Stamina) / 5.0f) * (100 - PlayerDescriptionManager.Instance.List[parent.InningStatistics[parent.InningNumber].prevBowler].Skill) / 10.0f)
				+ Math.Min(parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].prevBowler].Runs / (float)(parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].prevBowler].Over.Count + 1) / 4.0f, 2.0f)
				 - (parent.InningStatistics[parent.InningNumber].Bowler[parent.InningStatistics[parent.InningNumber].prevBowler].Wickets) * 2)  
				+ Math.Min(Field.Instance.AverageWater, 1.0f) * 2.5f) * 10);
				
				DrawBar(nq, ey, OpenGL.Width - 15, ey + 20, 0, 100, conf);
				ey+=s+10;

				Gl.glColor3f(1,1,1);
				this.barAggro2.Draw();
				int res = this.barAggro2.Update();
				if(res != -1)
				{											
						parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
						parent.InningStatistics[parent.InningNumber].BowlingAggression = res*2;
				}

				DrawOutline(nq, ey, "LINE", Colour.White, f);
				ey += 5;
				if(line2 == null)
				{
				
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
				
					if(parent.InningStatistics[parent.InningNumber].BowlingLine != -1)
						line2 = new MenuOption(nq, ey, nq+100, ey+20, ((Ball.LineState)parent.InningStatistics[parent.InningNumber].BowlingLine).ToString().ToUpper(), 104, false);
					else
						line2 = new MenuOption(nq, ey, nq+100, ey+20, "AUTO", 104, false);
				}
					
				line2.Draw(idx, ms);
				ey+=s+10;

				DrawOutline(nq, ey, "LENGTH", Colour.White, f);
				ey += 5;
				if(length2 == null)
				{
					
					parent.InningStatistics[parent.InningNumber].ManagePlayer = parent.InningStatistics[parent.InningNumber].prevBowler;
					
					if(parent.InningStatistics[parent.InningNumber].BowlingLength != -1)
						length2 = new MenuOption(nq, ey, nq+100, ey+20, ((Ball.LengthState)parent.InningStatistics[parent.InningNumber].BowlingLength).ToString().ToUpper(), 105, false);
					else
						length2 = new MenuOption(nq, ey, nq+100, ey+20, "AUTO", 105, false);
				}

				length2.Draw(idx, ms);
			}					
			
			Gl.glColor3f(1,1,1);

			// Menu options, then the mouse cursor sprite, are drawn last so they sit on top of the
			// panels.
			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(idx, ms);
			}

			Gl.glColor3f(1,1,1);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			// Runs the fade-in on the first frame after faded is set, then clears the flag so it
			// does not repeat.
			if (faded == true)
			{
				faded = false;
				
				ModalRenderFadeIn(120);
			}
			
		}		
	}
}
