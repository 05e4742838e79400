/*
 * Handles field placement lookup, on-screen menus, batting and bowling factors, and a
 * caught-review replay for the delivery game state. UpdateField turns a ball position into a polar
 * angle and an elliptic distance, then records the fielding position and fielder in the ball's
 * statistics. CreateMenu rebuilds the shared option list for career, normal or practice play, and
 * CreateMenu2 adds two panel buttons to it in practice. ProcessSim switches to quick simulation
 * and rebuilds the menu. GetPitchEase, both GetSettled overloads and GetLBWProb combine pitch,
 * player and innings data into numeric factors, and CheckUDRS_Caught replays the ball path with a
 * trace before showing the umpire's decision.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Resources;
using Resources.Fonts;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;
using Utility.Graphics;
using Tao.OpenGl;

namespace Cricket.Main
{
	public partial class GameStateDeliver: GameState
	{		
		/// <summary>
		/// Works on the offset from the pitch centre. Example: an offset of exactly BoundaryRadiusH
		/// along Y gives theta π/2, angle 90 and distance 1. Values below 1 lie inside the ellipse
		/// with those two radii.
		/// </summary>
		void UpdateField(Vector3D pos, ref BallStatistics result)
		{
			float x = pos.X - Pitch.Instance.Position.X;
			float y = pos.Y - Pitch.Instance.Position.Y;
			float theta = (float) Math.Atan2(y, x);
			
			// Atan2 returns values in (-π, π], so adding 2π to negatives keeps the angle within
			// [0, 360).
			if (theta < 0) theta += 2 * (float)Math.PI;
			
			float angle = theta / (2.0f * (float)Math.PI) * 360;
			// Dividing X and Y by separate radii makes the distance elliptic rather than circular.
			x = x / Field.Instance.BoundaryRadiusW;
			y = y / Field.Instance.BoundaryRadiusH;
			float distance = (float)Math.Sqrt(x*x + y*y);
			
			// when simulating, defensive shots are spread between mid-off and mid-on
			if (parent.QuickSim && sshot.StartsWith("defense"))
			{
				double rx = r.NextDouble();
				
				// About three in four simulated defensive shots are recorded as mid-off.
				if (rx < 0.75) result.Field = "mid-off";
				else result.Field = "mid-on";
			}
			else result.Field = parent.InningStatistics[parent.InningNumber].FindPosition(angle, distance);
			
			// Dived is true only when the recorded fielder is in the dived collection.
			result.Fielder = fieldedBy;
			result.Dived = dived.Contains(fieldedBy);
		}
		
		/// <summary>
		/// Always starts a new option list, so earlier buttons, including any added by CreateMenu2,
		/// are discarded.
		/// </summary>
		void CreateMenu()
		{
			option = new List<MenuOption>();
			
			if (parent.IsCareer)
			{
				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5 ,false, "gui", "gui", (parent.QuickSim ? "action" : "simulate"), (parent.QuickSim ? "Play game": "Simulate inning")));
				option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, false, "gui", "gui", "menu", "Go to menu"));
				
				// Buttons are 30 wide and placed at a 35 pitch, so the row width is (count - 1) *
				// 35 + 30. With two buttons that gives 65, and the row starts at Width / 2 - 32.
				int c = ((option.Count - 1) * 35) + 30;
				int x = OpenGL.Width / 2 - c/2;
				for (int i=0; i < option.Count; i++)
				{
					// Only each button's height survives from its constructor. The loop moves the
					// button to the bottom edge and sets its x range.
					int w = option[i].y2 - option[i].y1;
					option[i].y1 = OpenGL.Height - 1 - w;
					option[i].x1 = x;
					option[i].y2 = option[i].y1 + w;
					option[i].x2 = x + 30;
					x += 35;
				}
			}
			else if (parent.IsPracticing == GameInstance.PracticeMode.None)
			{
				//quicksim buttons
				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, false, "gui", "gui", (parent.QuickSim ? "action" : "simulate"), (parent.QuickSim ? "Play game": "Simulate inning")));

				// These text buttons use indices 100, 101, 102 and 110. Their constructor
				// positions are replaced by the loop below, which gives a 240-wide row for the
				// seven buttons.
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S1", 100, false));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S5", 101, false));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S10", 102, false));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "W", 110, false));
				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 6, false, "gui", "gui", "stats", "Go to statistics menu"));

				option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, false, "gui", "gui", "menu", "Go to menu"));
				
				int c = ((option.Count - 1) * 35) + 30;
				int x = OpenGL.Width / 2 - c/2;
				for (int i=0; i < option.Count; i++)
				{
					int w = option[i].y2 - option[i].y1;
					option[i].y1 = OpenGL.Height - 1 - w;
					option[i].x1 = x;
					option[i].y2 = option[i].y1 + w;
					option[i].x2 = x + 30;
					x += 35;
				}
			}
			else
			{
				// practice
				// batsman
				
				int c = 205;
				// The right-hand column holds seven 25-high buttons at a 30 pitch. 6 * 30 + 25 =
				// 205 centres the column vertically.
				int y = OpenGL.Height / 2 - c/2;
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 10, true, "gui", "gui", "batter_right", "Right-handed batsman"));
				y += 30;
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 11, true, "gui", "gui", "batter_left", "Left-handed batsman")); 
				y += 30;
				
				// bowler
				
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 12, true, "gui", "gui", "bowler_right", "Right-handed bowler")); 
				y += 30;
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 13, true, "gui", "gui", "bowler_left", "Left-handed bowler")); 
				y += 30;
				
				// speeds/spins
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 14, true, "gui", "gui", "delivery_fast", "Fast")); 
				y += 30;
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 15, true, "gui", "gui", "delivery_spin_off", "Off-spin"));
				y += 30;
				option.Add(new MenuOptionImageOver(OpenGL.Width - 30, y, OpenGL.Width - 5, y + 25, 16, true, "gui", "gui", "delivery_spin_leg", "Leg-spin"));
				
				// length
				
				c = 175;
				y = OpenGL.Height / 2 - c/2;
				
				PlayerDescription pd = PlayerDescriptionManager.Instance.List[Parent.Bowler.Name];
	
				// The left-hand column holds the length and line choices, from index 17 to index
				// 24, in the same 30-pixel steps.
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 17, true, "gui", "gui", "short", "Short"));
				y += 30;
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 18, true, "gui", "gui", "good", "Good")); 
				y += 30;
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 19, true, "gui", "gui", "full", "Full")); 
				y += 30;
				
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 24, true, "gui", "gui", "any_length", "Any")); 
				y += 30;

				// line
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 20, true, "gui", "gui", "off", "Off"));
				y += 30;
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 21, true, "gui", "gui", "middle", "Middle")); 
				y += 30;
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 22, true, "gui", "gui", "leg", "Leg")); 
				y += 30;
				option.Add(new MenuOptionImageOver(5, y, 35, y + 25, 23, true, "gui", "gui", "any_line", "Any")); 
				
				// The menu button sits at the top centre with index 0 in practice mode.
				option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 13, 5, OpenGL.Width / 2 + 13, 35, 0, true, "gui", "gui", "menu", "Go to menu"));
			}		
		}
		
		/// <summary>
		/// Runs only in practice mode. The check for an existing index 1000 stops repeated calls
		/// from adding the two panel buttons again. The buttons are added only when the HUD is
		/// shown, and each arrow image follows the showBatsman or showBowler flag.
		/// </summary>
		public void CreateMenu2()
		{
			if (Parent.IsPracticing == GameInstance.PracticeMode.None) 
				return;
			
			if (option == null)
				option = new List<MenuOption>();
			
			for (int i=0; i < option.Count; i++)
				if (option[i].Index == 1000)
					return;
			
			if (OptionsManager.Instance.ShowHUD)
			{
				option.Add(new MenuOptionImage(OpenGL.Width - 25, 5, OpenGL.Width, 65, 1000, false, "gui", "gui", (parent.showBatsman ? "next" : "prev")));
				option.Add(new MenuOptionImage(OpenGL.Width - 25, 70, OpenGL.Width, 130, 1001, false, "gui", "gui", (parent.showBowler ? "next" : "prev")));
			}
		}
		
		public void ProcessNone()
		{
		}
		
		/// <summary>
		/// Sets quick simulation for the current innings with an end value of 1000. It then
		/// rebuilds the menu, which now shows the "Play game" button because QuickSim is already
		/// true.
		/// </summary>
		public void ProcessSim()
		{
			Parent.QuickSim = true; 
			Parent.QuickSimEnd = 1000; 
			Parent.QuickSimInn = Parent.InningNumber;
			parent.Simulation.CreateMenu();
		}
		
		/// <summary>
		/// Averages "1 - pitch factor" terms for the bowler's type, read from whether the
		/// lower-cased type name contains "spin". For a non-spin bowler outside quick sim, v starts
		/// at Bounce - 1 and gains 1 - Swing and 1 - Seam, giving n = 2. Example: Bounce 1, Swing
		/// 0.5 and Seam 0.5 give (0 + 0.5 + 0.5) / 2 = 0.5. In quick sim, the bounce term is reset
		/// to 0.
		/// </summary>
		public float GetPitchEase()
		{
			float v = Pitch.Instance.Description.Bounce - 1;
			int n = 0;
			
			if (parent.QuickSim)
			{
				v = 0;
				n = 0;
			}
			
			if (PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type.ToString().ToLower().IndexOf("spin") == -1)
			{
				//1 - is.. we want to know how easy it is for the bowler not how difficult
				v += 1 - Pitch.Instance.Description.Swing;
				n += 1;
			}
			
			if (PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type.ToString().ToLower().IndexOf("spin") == -1)
			{
				//1 - is.. we want to know how easy it is for the bowler not how difficult
				v += 1 - Pitch.Instance.Description.Seam;
				n += 1;
			}
			
			if (PlayerDescriptionManager.Instance.List[parent.Bowler.Name].Type.ToString().ToLower().IndexOf("spin") != -1)
			{
				v += 1 - Pitch.Instance.Description.Spin;
				n += 1;
			}
			
			if (n > 0) return (v / n);
			
			return 0;
		}
		
		/// <summary>
		/// Estimates how settled the facing batsman is. The base is the mean usable shot
		/// probability per bowler, averaged over the bowling order, and scaled by how many of the
		/// needed balls the batsman has faced. m is 1 in quick sim and otherwise the mean of spin,
		/// seam and swing, which scales the number of balls needed.
		/// </summary>
		public float GetSettled()
		{
			float m = 1.0f;
			
			if (!parent.QuickSim)
			{
				m = 0;
				m += Pitch.Instance.Description.Spin;
				m += Pitch.Instance.Description.Seam;
				m += Pitch.Instance.Description.Swing;
				m /= 3;
			}
			
			// The facing batsman is found by the innings' Facing index into parent.Batsman.
			BatsmanStatistics stats = parent.InningStatistics[parent.InningNumber].Batsman[((Player)parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing]).Name];
			
			float average = 0;
			float n = 0;
			
			foreach(string s in parent.InningStatistics[parent.InningNumber].BowlingOrder)
			{
				float bowlShotAverage = 0;
				float shots = 0;
				
				foreach(string shot in ShotDescriptionManager.Instance.ShotList.Keys)
				{
					float p = stats.GetShotProbability(s, shot);
					
					// Negative probabilities are skipped, and bowlers with none left are not
					// counted in n.
					if (p >= 0)
					{
						bowlShotAverage += p;
						shots++;
					}
				}
					
				if (shots > 0)
				{
					bowlShotAverage /= shots;

					average += bowlShotAverage;
					n++;
				}
			}
			
			if (n > 0)
				average /= n;
			
			// The strike-rate gap from 100 is clamped to ±30 and scaled to -1..1. A strike rate of
			// 115 gives 0.5.
			float diff = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRate(parent.Mode) - 100;
			
			if (diff < -30)
				diff = -30;
			if (diff > 30)
				diff = 30;
			
			diff /= 30.0f;
			
			float timing = Math.Min(((float) PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100), 0.95f);
			float difficultyCheck = 3;
			// CPU batting keeps difficultyCheck at 3. Otherwise it is 4 minus the career or
			// options difficulty level.
			if (!TeamManager.Instance.IsCPUBatting()) difficultyCheck = 4 - (int)(parent.IsCareer ? (OptionsManager.DifficultyLevel)parent.careerDifficulty : OptionsManager.Instance.Level);
			// The multiplier is truncated to an int, so timing keeps its value at level 0, becomes
			// 0 at level 2, and (level - 2) / 2 truncated otherwise.
			timing *= (int)Math.Abs(((2 - (int)(parent.IsCareer ? (OptionsManager.DifficultyLevel)parent.careerDifficulty : OptionsManager.Instance.Level)) / 2.0f));
			
			// Balls needed to settle grows with lower difficultyCheck and worse timing (smaller
			// timing), and shrinks for batsmen whose default strike rate is above 100. Example:
			// difficultyCheck 3, timing 0.5, diff 0 gives 2 + 18 = 20 balls.
			float balls = ((4 - difficultyCheck) * 2) + ((12 * (2 - timing)) - diff * difficultyCheck);
			
			// Test and OneDay use larger constants. Example: Test with difficultyCheck 3, timing
			// 0.5 and diff 0 gives 8 + 42 = 50 balls.
			if (parent.Mode == GameInstance.GameMode.Test)
				balls = ((4 - difficultyCheck) * 8) + ((28 * (2 - timing)) - diff * difficultyCheck);
			else if (parent.Mode == GameInstance.GameMode.OneDay)
				balls = ((4 - difficultyCheck) * 4) + ((20 * (2 - timing)) - diff * difficultyCheck);
			
			balls *= m;
			
			// The faced fraction is capped at 1, turned into a percentage and floored at 0. It is
			// multiplied by the average and truncated, so r moves in hundredths. Example: average
			// 0.8 with 10 of 20 balls faced gives 40, so 0.40.
			int l = (int)(average * Math.Max(0, Math.Min(1, stats.Balls / (balls)) * 100));
			
			float r = l / 100.0f;
			
			// The 0.80 factor applies only to a Test outside quick sim. Every other case uses
			// 0.90, so 0.40 becomes 0.36.
			if (!parent.QuickSim && parent.Mode == GameInstance.GameMode.Test)
				r *= 0.80f;
			else r *= 0.90f;
			
			// Short formats get a bonus capped at 1. Continuing the example, T20 turns 0.36 into
			// 0.46.
			if (parent.Mode == GameInstance.GameMode.Beach || parent.Mode == GameInstance.GameMode.Club || parent.Mode == GameInstance.GameMode.HongKongSixes)
				r = Math.Min(1, r + 0.125f);
			else if (parent.Mode == GameInstance.GameMode.T20)
				r = Math.Min(1,  r + 0.10f);
			else if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Pro40 || parent.Mode == GameInstance.GameMode.Pro45)
				r = Math.Min(1, r + 0.075f);
				
			return r;
		}
		
		/// <summary>
		/// Same idea for the batsman at idx, with four differences. m also averages bounce. Each
		/// bowler's mean is weighted by the balls faced from that bowler. Timing is scaled by
		/// stamina, and the difficulty base is 5. There is no timing level multiplier and no final
		/// 0.8/0.9 factor.
		/// </summary>
		public float GetSettled(int idx)
		{
			float m = 1.0f;
			
			if (!parent.QuickSim)
			{
				m = 0;
				m += Pitch.Instance.Description.Bounce;
				m += Pitch.Instance.Description.Spin;
				m += Pitch.Instance.Description.Seam;
				m += Pitch.Instance.Description.Swing;
				m /= 4;
			}
			
			BatsmanStatistics stats = parent.InningStatistics[parent.InningNumber].Batsman[((Player)parent.Batsman[idx]).Name];
			PlayerDescription desc = PlayerDescriptionManager.Instance.List[((Player)parent.Batsman[idx]).Name];
			
			float vAverage = 0;
			float shotBalls = 0;
			foreach(string s in parent.InningStatistics[parent.InningNumber].BowlingOrder)
			{
				float vbowlShotAverage = 0;
				int shotCount = 0;
				
				foreach(string shot in ShotDescriptionManager.Instance.ShotList.Keys)
				{
					// Every shot probability here is taken against the looped bowler s, and
					// negative values are skipped.
					float shotProb = stats.GetShotProbability(s, shot);
					if (shotProb < 0) continue;
					shotCount++;
					vbowlShotAverage += shotProb;
				}
				
				// A bowler with no usable shot values is left out of the weighting.
				if (shotCount == 0) continue;
				vbowlShotAverage /= shotCount;
				// A bowler with zero shot balls adds nothing. If every bowler does, vAverage stays
				// 0.
				vAverage += (vbowlShotAverage*stats.GetShotBalls(s));
				shotBalls+= stats.GetShotBalls(s);
			}
			
			if (shotBalls > 0)
				vAverage /= shotBalls;
			
			float diff = desc.DefaultStrikeRate(parent.Mode) - 100;
			
			if (diff < -30)
				diff = -30;
			if (diff > 30)
				diff = 30;
			
			diff /= 30.0f;
			
			float timing = Math.Min(((float) desc.Timing / 100), 0.95f);

			// Stamina 10 keeps full timing and stamina 0 halves it. Stamina 6 gives a factor of
			// 0.8.
			timing *= (0.5f + (desc.Stamina / 10.0f) * 0.5f);	// effect stamina

			float difficultyCheck = 3;
			if (!TeamManager.Instance.IsCPUBatting()) difficultyCheck = 5 - (int)(parent.IsCareer ? (OptionsManager.DifficultyLevel)parent.careerDifficulty : OptionsManager.Instance.Level);
			
			float balls = ((4 - difficultyCheck) * 2) + ((12 * (2 - timing)) - diff * difficultyCheck);
			
			if (parent.Mode == GameInstance.GameMode.Test)
				balls = ((4 - difficultyCheck) * 8) + ((28 * (2 - timing)) - diff * difficultyCheck);
			else if (parent.Mode == GameInstance.GameMode.OneDay)
				balls = ((4 - difficultyCheck) * 4) + ((20 * (2 - timing)) - diff * difficultyCheck);
			
			balls *= m;
			
			int l = (int)(vAverage * Math.Max(0, Math.Min(1, stats.Balls / (balls)) * 100));
			
			float r = l / 100.0f;
			
			if (parent.Mode == GameInstance.GameMode.Beach || parent.Mode == GameInstance.GameMode.Club || parent.Mode == GameInstance.GameMode.HongKongSixes)
				r = Math.Min(1, r + 0.125f);
			else if (parent.Mode == GameInstance.GameMode.T20)
				r = Math.Min(1,  r + 0.10f);
			else if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Pro40 || parent.Mode == GameInstance.GameMode.Pro45)
				r = Math.Min(1, r + 0.075f);
				
			return r;
		}
	
		/// <summary>
		/// Combines four terms from the pad contact held in hitPadAt and velocityAtPad. c is the
		/// ball's side offset from the stumps over 16, mirrored for left-handers. d is 1 -
		/// |velocity X|. e falls from 1 at Z = 0 to 0 at Z = 10. f falls as the contact height
		/// moves away from the stump top, over 48 units.
		/// </summary>
		public float GetLBWProb()
		{
			float a = velocityAtPad.X;
			bool rhb = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand == PlayerDescription.HandType.Right;
			
			
			float b = (rhb ? parent.Stumps[0].Position.X - Ball.Instance.Position.X : Ball.Instance.Position.X - parent.Stumps[0].Position.X);
			float c = b / 16.0f;
			float d = (float) Math.Min(1.0f, 1.0f - Math.Abs(a));
			float e = (float) Math.Max(0.0f, Math.Min(1, (10.0f - hitPadAt.Z) / 10));
			float f = Math.Min(1, 1.0f - Math.Abs(parent.Stumps[0].Position.Y + parent.Stumps[0].Height - hitPadAt.Y) / 48.0f);

			bool pitched = false;
			
			Vector3D c1 = Ball.Instance.BouncedAt != null ? Ball.Instance.BouncedAt.Copy() : Ball.Instance.Position.Copy();
			// The bounce point, or the current position if the ball has not bounced, must lie in a
			// narrow X window around the stumps. The window's sides depend on batting hand, and
			// any point outside it returns 0.
			if ((rhb && c1.X > parent.Stumps[0].Position.X + parent.Stumps[0].Width) || (!rhb && c1.X < parent.Stumps[0].Position.X)) return 0;
			else if ((rhb && c1.X < parent.Stumps[0].Position.X - 6) || (!rhb && c1.X > parent.Stumps[0].Position.X + 8)) return 0;
			pitched = true;
			
			// Example: d 0.8, e 0.5, f 0.9 and c 0.2 average to 0.6.
			float diff = pitched ? (d + e + f + c) / 4 : 0;
			
			bool hitStumps = false;
			
			if (pitched)
			{
				int xI = 0;
				Vector3D fr = hitPadAt.Copy();
				xI = 0;
				// The pad contact is stepped along velocityAtPad until it passes the end of the
				// pitch. The 100-step cap bounds the loop if Y never gets there.
				while(fr.Y > -Cricket.Main.GameObject.PitchDescription.PITCH_LENGTH/2 && xI < 100)
				{
					fr = fr.Add(velocityAtPad.Multiply(1.0f));
				
					xI++;
					
					// The hit box spans stump X - 8 to X + 10 and stump Y - 5 to Y + 11.
					if (fr.X + 4 >= parent.Stumps[0].Position.X - 4 && 
					    fr.Y + 5 >= parent.Stumps[0].Position.Y && 
					    fr.X <= parent.Stumps[0].Position.X + 10 &&                    
					    fr.Y <= parent.Stumps[0].Position.Y + 11)
					{
						hitStumps = true;
						
						break;
					}
					
					if (hitStumps)
						break;
				}
			}

			// The averaged value survives only if the projected path reaches the stump box.
			if (!hitStumps)
				diff = 0;
				
			GameInstance.NOPLn(new object[]{"PITCHED: " + pitched + " P1: " + d + " P2: " + e + " P3: " + f + " SDIFF: " + diff});
			
			return diff;
		}
		
		/// <summary>
		/// Returns false straight away when CheckUDRS_NoBall is true. Otherwise it saves the camera
		/// offset and ball state, so they can be restored after the blocking replay.
		/// </summary>
		public bool CheckUDRS_Caught()
		{
			if (CheckUDRS_NoBall())
				return false;
			
			Ball.Instance.Stipple = true;
			Vector2D prev = parent.Camera.Offset.Copy();
			
			int ballAgainst = -1;
			int batsmanAgainst = -1;
			
			// find time
			for (int i=0; i < parent.Bowler.Replay.Count-1; i++)
			{
				if (ballAgainst == -1)
				{
					if (parent.Bowler.Replay[i] != null)
					{
						if (parent.Bowler.Replay[i].Animation.IndexOf("bowl") != -1)
						{
							parent.Bowler.SetReplay(i);
							ballAgainst = i;
						}
					}
				}
				
				if (batsmanAgainst == -1)
				{
					if (parent.Batsman[facing1].Replay[i] != null)
					{
						if (IsShot(parent.Batsman[facing1].Replay[i].Animation))
						{					
							parent.Batsman[facing1].SetReplay(i);
							batsmanAgainst = i;
						}
					}
				}
				
				if (ballAgainst != -1 && batsmanAgainst != -1)
					break;
			}
			
			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");			 
			Vector3D p = Ball.Instance.Position.Copy();
			Vector3D v = Ball.Instance.Velocity.Copy();
			
			PlayerDescription.HandType ht = PlayerDescriptionManager.Instance.List[parent.Batsman[facing1].Name].BattingHand;
			
			// diff comes from GetFaintProb when faint is set, and otherwise is random in 0.25..1.
			float diff = faint ? GetFaintProb() : 0.25f + (float)r.NextDouble() * 0.75f;
				
			int[] targs = new int[50];
			// The trace peaks near sample 25 * (1 - diff). Each random -50..50 value is scaled by
			// magic² and (1 - diff)², and magic falls to 0 at 25 samples from the peak. Example:
			// diff 0.6 puts the peak at sample 10 with at most ±8 pixels.
			int targI = (int) (25 * (1 - diff));
			
			for (int i=0; i < 50; i++)
			{
				targs[i] = -50 + (r.Next() % 101);
				float magic = (1.0f - Math.Min(1.0f, Math.Abs(i - targI) / 25.0f));
				targs[i] = (int) (targs[i] * magic * magic * (1.0f - diff) * (1.0f - diff));
			}

			int max = 0;
			
			int s = 0;
			Colour c1 = new Colour();
			Colour col = new Colour();
			c1.Red = c1.Green = c1.Blue = 0;
			c1.Alpha = 0.5f;
			col.Red = col.Green = col.Blue = 1;
			col.Alpha = 0.5f;
			
			List<Vector3D> rp = new List<Vector3D>();
			
			// The replay path is the bowled path followed by the post-contact path. The trail
			// grows one point per frame.
			for (int i=0; i < Ball.Instance.BowlPath.Count; i++) rp.Add(Ball.Instance.BowlPath[i]);
			for (int i=0; i < Ball.Instance.Path.Count; i++) rp.Add(Ball.Instance.Path[i]);
			
			List<Vector3D> subRp = new List<Vector3D>();
			
			List<Vector3D> tt = Ball.Instance.Trail;
			for (int i=0; i < rp.Count; i++)
			{
				subRp.Add(rp[i]);
				
				Ball.Instance.Trail = subRp;
				Ball.Instance.Position = rp[i].Copy();				
				parent.Display(1.0f);
				Gl.glColor4f(1, 1, 1, 1);
				
				int left = 50;
				int top = OpenGL.Height / 2 - 100;
				int right = left + 200;
				int bottom = top + 200;
				int ballRad = 4;
				
				Gl.glColor4f(1, 1, 1, 1);
				GameStateMenu.DrawButton6(left, top, right, bottom, col);
				OpenGL.DrawBox(left + ballRad, top + ballRad, right - ballRad, bottom - ballRad, c1);
				OpenGL.DrawLine(left + ballRad, (top + bottom) / 2, right - ballRad, (top + bottom) / 2, Colour.White);
				Gl.glDisable(Gl.GL_BLEND);
				
				// Within five frames of ballPassed, each frame reveals five more trace samples.
				if (i >= ballPassed - 5 && i <= ballPassed + 5)
				{
					s += 5;
					
					// Integer division makes magic 142 / 50 = 2, so each sample is 2 pixels wide.
					// The trace grows leftward from the right edge of the panel.
					float magic = (150 - ballRad * 2) / 50;
					float x0 = right - ballRad - s * magic;
					
					Gl.glLineWidth(2.0f);
					for (int ix=0; ix < Math.Min(49, s); ix++)
					{
						// Each sample is drawn as a vertical yellow line mirrored about the
						// midline. max keeps its largest half-height.
						int ym = (top + bottom) / 2 - targs[ix + 1];
						float x1 = x0 + magic;
						int ym1 = (top + bottom) / 2 + targs[ix + 1];
						max = Math.Max(max, Math.Abs(ym1 - (top + bottom) / 2));
						OpenGL.DrawLine((int) x1, ym, (int) x1, ym1, Colour.Yellow);
						
						x0 = x1;
					}
					Gl.glLineWidth(1.0f);
				}
				
				OpenGL.Update();
				
				// Each frame waits about 100 ms while pumping window messages. Frames near
				// ballPassed wait twice as long.
				for (int j=0; j < 10; j++)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
				
				if (i >= ballPassed - 5 && i <= ballPassed + 5)
				{
					for (int j=0; j < 10; j++)
					{
						Application.DoEvents();
						Thread.Sleep(10);
					}
				}
				
				Application.DoEvents();
				
				// The replay stops once 49 samples are shown or the path runs out.
				if (s >= 49)
					break;
			}
			
			Ball.Instance.Trail = tt;
			
			// Holds the final frame for about two seconds before ball and camera state are
			// restored.
			for (int i=0; i < 200; i++)
			{
				Thread.Sleep(10);
				Application.DoEvents();
			}
			
			Ball.Instance.Position = p.Copy();
			Ball.Instance.Velocity = v.Copy();
			
			parent.Camera.Offset = prev.Copy();
			Ball.Instance.Stipple = false;
			
			// The catch is awarded only for a faint edge whose drawn trace had a non-zero height.
			// When faint is false, the result is always not out.
			if (!faint || max == 0)
			{
				GameStateModalDialog m = new GameStateModalDialog("", "The umpire has decided that there is insufficient evidence to award the catch. " + parent.Batsman[facing1].Name + " will continue batting.", false);
				m.Parent = Parent;
				m.Show();
				return false;
			}
			else
			{
				GameStateModalDialog m = new GameStateModalDialog("", "The umpire has decided that there is sufficient evidence to award the catch. " + parent.Batsman[facing1].Name + " has been given out.", false);
				m.Parent = Parent;
				m.Show();
				return true;
			}
		}
		
		/// <summary>
		/// Returns true when anim is equal under CompareTo to an entry in KNOWN_SHOTS.
		/// </summary>
		bool IsShot(string anim)
		{
			for (int i=0; i < KNOWN_SHOTS.Length; i++)
			{
				if (KNOWN_SHOTS[i].CompareTo(anim) == 0)
					return true;
			}
			
			return false;
		}
	}
}
