/*
 * Lets the bowling side pick the next delivery, then works out how far it will stray. On its first
 * input pass the state builds the bottom menu bar, lists the bowler's deliveries, puts the striker
 * at the crease, aims at the game's line and length and may set the field. A computer or simulated
 * bowler then picks at random, while a human steps through ball, approach, landing spot, movement
 * and speed with keys. Deliver writes the choice into the active bowler's description, Calculate
 * turns skill, stamina, economy, conditions and effort into a random miss stored as Circle and
 * Concentration, and the run-up state takes over.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

using Utility.Input;
using Utility.Graphics;

namespace Cricket.Main
{
	public partial class GameStateChooseDelivery : GameState
	{
		private MenuSlider slider;
		private bool isLeft;
		private MersenneTwister r;
		/// <summary>
		/// The bowler's approach X. It starts from the last ball's approach or stump X - 8, moves
		/// in steps of 1 within stump X - 20 to + 26, and is stored back in Bowler.LastApproach on
		/// delivery.
		/// </summary>
		private float ax;
		private int dir;
		private float angle;
		/// <summary>
		/// Chosen speed, kept within the bowler's MinSpeed..MaxSpeed.
		/// </summary>
		private float speed;
		private float elevation;
		/// <summary>
		/// Chosen movement, kept between 0 and MaxSpecialFor of the chosen type; Deliver copies it
		/// to ActualSpecial.
		/// </summary>
		private float special;
		/// <summary>
		/// Elevation range set by bowler type in the constructor, which starts elevation at
		/// maxElev.
		/// </summary>
		private float minElev;
		private float maxElev;
		private float minSpec;
		private float maxSpec;
		/// <summary>
		/// Landing spot on the pitch: set by AimFor, moved in half steps in ChoosePosition, and
		/// copied into ActualPosition by Deliver.
		/// </summary>
		private Vector3D land;
		/// <summary>
		/// Current step of a human's choice; lockIn moves it on in the enum's order until Done.
		/// </summary>
		private ChooseDeliveryState subState;
		private PlayerDescription description;
		/// <summary>
		/// Index into ballList of the chosen delivery; it wraps at both ends in ChooseBall.
		/// </summary>
		private int idx;
		/// <summary>
		/// Names of the bowlable BallType values in enum order, rebuilt by BuildBallList.
		/// </summary>
		private List<string> ballList;
		private Dictionary<string, string> validBalls;
		private bool chosen;
		private bool ready;
		private float cDir;
		private bool paused;
		/// <summary>
		/// Milliseconds left before held keys are read again; each step resets it (150 for the
		/// ball, 20 for approach, movement and speed, 10 for the spot).
		/// </summary>
		public float wait;
		private Colour black = new Colour(0f, 0f, 0f, 0.25f);

		private float timer = 10;

		private bool fieldSet;

		/// <summary>
		/// Scales a human bowler's concentration in Calculate, after it is capped at 10.
		/// </summary>
		private float cSize = 1f;
		
		/// <summary>
		/// The menu bar is live only while this is above zero and the mouse is in the bottom 35
		/// pixels.
		/// </summary>
		private float wakeup;
		
		/// <summary>
		/// Bottom-bar buttons. Entries with Index 1000 and 1001 come from CreateMenu2 and are lost
		/// whenever CreateMenu rebuilds the list.
		/// </summary>
		List<MenuOption> option = new List<MenuOption>();
		/// <summary>
		/// Index of the option under the mouse this frame, or -1.
		/// </summary>
		int lidx = -1;

		Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

		/// <summary>
		/// True until the first ProcessInput call, which does the one-time setup.
		/// </summary>
		private bool firstRun2 = true;
		
		/// <summary>
		/// Gap between two angles in degrees, folded into 0..180: 360 is taken off the absolute
		/// difference while it is above 180. Example: 350 and 10 give 340, then -20, returned as
		/// 20.
		/// </summary>
		public float Diff2(float a1, float a2)
		{
			float res = (float)Math.Abs(a1 - a2);
			
			// Adjust for negatives
			while (res < -180)
				res += 360;
			
			// Adjust for superpositives
			
			while (res > 180)
				res -= 360;
			
			return (float)Math.Abs(res);
		}

		/// <summary>
		/// The same fold in radians, with pi and 2 pi in place of 180 and 360.
		/// </summary>
		public float Diff(float a1, float a2)
		{
			float res = (float)Math.Abs(a1 - a2);

			// Adjust for negatives

			while (res < -Math.PI)
				res += (float)(2 * Math.PI);

			// Adjust for superpositives

			while (res > Math.PI)
				res -= (float)(2 * Math.PI);

			return (float)Math.Abs(res);
		}
		
		/// <summary>
		/// Rebuilds the bottom bar from scratch with seven 30-pixel buttons: play or simulate
		/// (index 5), simulate 1, 5 or 10 overs (100 to 102), W (110), statistics (6) and menu (0).
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();

			// Icon and tip depend on QuickSim, which is why the simulation buttons rebuild the
			// bar.
			option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, false, "gui", "gui", parent.QuickSim ? "action" : "simulate", parent.QuickSim ? "Play game" : "Simulate inning"));

			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S1", 100, false));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S5", 101, false));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S10", 102, false));
			option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "W", 110, false));

			option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 6, false, "gui", "gui", "stats", "Go to statistics menu"));

			option.Add(new MenuOptionImageOver(0, 0, 30, 30, 0, false, "gui", "gui", "menu", "Go to menu"));

			// Row width is 30 pixels per button with 5-pixel gaps. For seven buttons tW = 6*35+30
			// = 240, so the row starts 120 pixels left of the screen centre.
			int tW = (option.Count - 1) * 35 + 30;
			int pX = OpenGL.Width / 2 - tW / 2;
			
			for (int i = 0; i < option.Count; i++)
			{
				int size = option[i].y2 - option[i].y1;
				
				// Keeps each button's height and sits it on the bottom edge of the screen.
				option[i].y1 = OpenGL.Height - 1 - size;
				option[i].x1 = pX;
				option[i].y2 = option[i].y1 + size;
				option[i].x2 = pX + 30;

				pX += 35;
			}
		}
		
		/// <summary>
		/// Adds the buttons that toggle the batsman and bowler panels, in practice modes with the
		/// HUD on. The check for index 1000 keeps a second call from adding them twice; CreateMenu
		/// removes them, so this must follow every CreateMenu.
		/// </summary>
		public void CreateMenu2()
		{
			if (parent.IsPracticing == GameInstance.PracticeMode.None)
				return;

			if (option == null)
				option = new List<MenuOption>();
			
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].Index == 1000) // already created
				{
					return;
				}
			}
			
			if (OptionsManager.Instance.ShowHUD) 
			{
				option.Add(new MenuOptionImage(
					OpenGL.Width - 25,
					5,
					OpenGL.Width, 
					65, 
					1000, false, 
					"gui", "gui", 
					parent.showBatsman ? "next" : "prev"));
				
				option.Add(new MenuOptionImage(
					OpenGL.Width - 25,
					70,
					OpenGL.Width, 
					130, 
					1001, false,
					"gui", "gui", 
					parent.showBowler ? "next" : "prev"));
			}
		}

		/// <summary>
		/// Resets the ball clock and the last special, and stops playback unless PlayOver is set.
		/// Pace types aim slightly down (-0.65 to -0.01), spinners up (0.8 to 0.85), and any other
		/// type keeps 0.
		/// </summary>
		public GameStateChooseDelivery()
		{
			Ball.Instance.Time = 0;
			PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial = 0;
			if (OptionsManager.Instance.PlayOver == false)
				OptionsManager.Instance.Play = false;
			// Calls SDL.Update until all buttons and keys are up, so the press that led here is
			// not read as a choice.
			while (SDL.LeftButton || SDL.RightButton || SDL.KeyPressed)
				SDL.Update();
			
			ao = true;
			// Seeded from the clock; the ticks are cast to int in the default unchecked context,
			// keeping only their low bits.
			r = new MersenneTwister((int)DateTime.Now.Ticks);
			an = GameState.GameStateEnum.Bowl_ChooseDelivery;
			subState = ChooseDeliveryState.ChooseBall;
			description = PlayerDescriptionManager.Instance.ActiveBowlerDescription;
			validBalls = new Dictionary<string, string>();
			idx = 0;
			// A human starts from the slowest speed.
			speed = PlayerDescriptionManager.Instance.ActiveBowlerDescription.MinSpeed;
			
			minElev = 0;
			maxElev = 0;
			switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
			{
				case PlayerDescription.BowlerType.Fast:
				case PlayerDescription.BowlerType.MediumFast:
				case PlayerDescription.BowlerType.FastMedium:
				case PlayerDescription.BowlerType.Medium:
					maxElev = (float)-0.01f;
					minElev = (float)-0.65f;
					break;
				case PlayerDescription.BowlerType.OffSpin:
				case PlayerDescription.BowlerType.LegSpin:
					maxElev = 0.85f;
					minElev = 0.8f;
					break;
				default:
					break;
			}
			elevation = maxElev;
			angle = 45;
		}

		/// <summary>
		/// The largest movement the bowler can put on a delivery type; 0 for the types with none.
		/// </summary>
		private float MaxSpecialFor(PlayerDescription.BallType t)
		{
			switch (t)
			{
				case PlayerDescription.BallType.SwingLeg: return description.MaxSwingLeg;
				case PlayerDescription.BallType.SwingOff: return description.MaxSwingOff;
				case PlayerDescription.BallType.SeamLeg: return description.MaxSeamLeg;
				case PlayerDescription.BallType.SeamOff: return description.MaxSeamOff;
				case PlayerDescription.BallType.OffSpin: return description.MaxSpinOff;
				case PlayerDescription.BallType.LegSpin: return description.MaxSpinLeg;
				// Normal, ArmBall, TopSpin, Flipper and any other unlisted type return 0.
				default: return 0;
			}
		}

		/// <summary>
		/// Lists the deliveries this bowler can bowl: the stock ball, every type he can move, and
		/// the spinner's variations (arm ball for off-spin; top spinner and flipper for leg-spin).
		/// The value of validBalls is the delivery's animation on the "indicators" sheet.
		/// </summary>
		private void BuildBallList()
		{
			ballList = new List<string>();
			validBalls.Clear();
			displayName.Clear();
			// Walks BallType in declaration order, so ballList and the ChooseBall cycle follow
			// that order.
			foreach (PlayerDescription.BallType t in Enum.GetValues(typeof(PlayerDescription.BallType)))
			{
				// A movement type is offered only if this bowler can move it by more than 0.
				bool ok = t == PlayerDescription.BallType.Normal || MaxSpecialFor(t) > 0;
				if (t == PlayerDescription.BallType.ArmBall)
					ok = description.Type == PlayerDescription.BowlerType.OffSpin;
				else if (t == PlayerDescription.BallType.TopSpin || t == PlayerDescription.BallType.Flipper)
					ok = description.Type == PlayerDescription.BowlerType.LegSpin;
				if (!ok)
					continue;

				string name = t.ToString();
				ballList.Add(name);
				validBalls.Add(name, name.ToLower());
				// Splits the name before its first inner capital for the label: SwingLeg becomes
				// SWING LEG. A name with no inner capital, such as Normal, gets no displayName
				// entry.
				for (int i = 1; i < name.Length; i++)
				{
					if (char.IsUpper(name[i]))
					{
						displayName.Add(name, (name.Substring(0, i) + " " + name.Substring(i)).ToUpper());
						break;
					}
				}
			}
		}

		/// <summary>
		/// The landing spot for a line and length ("Any" picks at random). Off is the side of
		/// the stumps away from the batsman's legs, so it flips for a left-hander.
		/// </summary>
		private Vector3D AimFor(Ball.LineState line, Ball.LengthState length)
		{
			bool spin = description.Type == PlayerDescription.BowlerType.OffSpin || description.Type == PlayerDescription.BowlerType.LegSpin;
			if (line == Ball.LineState.Any)
				line = (Ball.LineState)r.Next(3);
			if (length == Ball.LengthState.Any)
				length = (Ball.LengthState)r.Next(3);

			// Middle line is stump X + 3; off and leg sit 5 to either side and swap sides for a
			// left-hander.
			float x = parent.Stumps[0].Position.X + 3;
			bool left = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == PlayerDescription.HandType.Left;
			if (line == Ball.LineState.Off) x += left ? 5 : -5;
			else if (line == Ball.LineState.Leg) x += left ? -5 : 5;

			// Length is measured from stump Y + 24 by a fraction of the pitch length. For pace,
			// full adds 0.06, good 0.15 and short 0.3 of PITCH_LENGTH; spinners use 0.1, 0.18 and
			// 0.25.
			float y = parent.Stumps[0].Position.Y + 24;
			if (length == Ball.LengthState.Full) y += PitchDescription.PITCH_LENGTH * (spin ? 0.1f : 0.06f);
			else if (length == Ball.LengthState.Good) y += PitchDescription.PITCH_LENGTH * (spin ? 0.18f : 0.15f);
			else y += PitchDescription.PITCH_LENGTH * (spin ? 0.25f : 0.3f);

			return new Vector3D(x, y, 0);
		}

		/// <summary>
		/// Hands the choice to the bowler's description and starts the run-up. RemoveState copies
		/// Elevation, Special and Speed over again as this state is taken off.
		/// </summary>
		private void Deliver()
		{
			subState = ChooseDeliveryState.Done;
			// ballList holds enum names, so parsing gives back the chosen type.
			PlayerDescription.BallType t = (PlayerDescription.BallType)Enum.Parse(typeof(PlayerDescription.BallType), ballList[idx]);
			description.DeliveryType = t;
			description.ActualMaxSpecial = MaxSpecialFor(t);
			description.ActualSpecial = special;
			description.ActualSpeed = speed;
			description.ActualElevation = elevation;
			// A copy, so later edits to land do not move the stored spot.
			description.ActualPosition = land.Copy();
			Ball.Instance.Approach = (int)ax;
			parent.Bowler.LastApproach = ax;

			// Calculate reads the Actual values set just above, so it must come after them.
			Calculate();

			SwitchState(true, new GameStateRunUp());
		}

		/// <summary>
		/// Takes the bowler's choice. The CPU (and a quick simulation) chooses at once; a human
		/// steps through the sub-states: left/right and up/down move the choice, the run key locks
		/// it in and moves on. The bottom bar works as in the run-up.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			if (paused)
				return;

			// One-time setup on the first call; later calls skip it.
			if (firstRun2)
			{
				firstRun2 = false;
				CreateMenu();
				CreateMenu2();
				BuildBallList();
				// A LastApproach of 0 is taken as none yet, giving stump X - 8.
				ax = parent.Bowler.LastApproach != 0 ? parent.Bowler.LastApproach : parent.Stumps[0].Position.X - 8;
				// The ball is bowled at the batsman on strike; a side the CPU does not bat for, or any
				// side in quick simulation (whose run-up is skipped), is put at the crease here, as the
				// run-up does for the CPU.
				PlayerDescriptionManager.Instance.ActiveBatsman = parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Name;
				if (!TeamManager.Instance.IsCPUBatting() || parent.QuickSim)
					parent.ResetBatsman();
				land = AimFor(parent.line, parent.length);

				// The computer sets its field once for each batsman it bowls to; a user's side starts
				// from the computer's field and changes it in the field editor.
				string bat = PlayerDescriptionManager.Instance.ActiveBatsman;
				// fieldSet and parent.FieldSet[bat] keep the field from being set again for the
				// same batsman.
				if ((TeamManager.Instance.IsCPUBowling() || parent.Fielder[0].FieldPosition == null) && !fieldSet && (!parent.FieldSet.ContainsKey(bat) || !parent.FieldSet[bat]))
					SetField();
			}

			// Computer, quick-simulated and simulated bowling choose at random and deliver in this
			// same call. Elevation stays at the constructor's maxElev and land at the AimFor spot.
			if (TeamManager.Instance.IsCPUBowling() || parent.QuickSim || TeamManager.Instance.IsSimulated())
			{
				idx = r.Next(ballList.Count);
				PlayerDescription.BallType t = (PlayerDescription.BallType)Enum.Parse(typeof(PlayerDescription.BallType), ballList[idx]);
				// Speed is uniform in MinSpeed..MaxSpeed and movement uniform in 0..the type's
				// maximum, so 0 for a type with none.
				speed = description.MinSpeed + (float)r.NextDouble() * (description.MaxSpeed - description.MinSpeed);
				special = (float)r.NextDouble() * MaxSpecialFor(t);
				Deliver();
				return;
			}

			lidx = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					lidx = option[i].Index;
					break;
				}
			}

			// Clicks count only while the bar is live.
			hideOption = !(SDL.MouseY > OpenGL.Height - 35 && wakeup > 0);

			if (SDL.LeftButton && lidx != -1 && !hideOption)
			{
				// Waits for release so one click acts once.
				while (SDL.LeftButton)
					SDL.Update();

				switch (lidx)
				{
					case 0:
						parent.AddState(new GameStateInGameMenu(), false);
						return;
					case 6:
						parent.AddState(new GameStateStatsMenu(true, false), false);
						return;
					case 5:
						parent.QuickSim = true;
						parent.QuickSimEnd = 1000;
						parent.Simulation.CreateMenu();
						// Rebuilt so the first button matches the new QuickSim setting.
						CreateMenu();
						return;
					case 100:
					case 101:
					case 102:
						parent.QuickSim = true;
						// Simulates up to the current over count plus 1, 5 or 10. Example: with 12
						// overs in the list, the S5 button sets QuickSimEnd to 17.
						parent.QuickSimEnd = parent.InningStatistics[parent.InningNumber].Over.Count + (lidx == 100 ? 1 : lidx == 101 ? 5 : 10);
						parent.Simulation.CreateMenu();
						CreateMenu();
						return;
					case 110:
						parent.QuickSim = true;
						parent.QuickSimEnd = 10101;
						parent.Simulation.CreateMenu();
						CreateMenu();
						return;
					case 1000:
						parent.showBatsman = !parent.showBatsman;
						// CreateMenu drops the side buttons, so CreateMenu2 adds them back with
						// the flipped arrow.
						CreateMenu();
						CreateMenu2();
						return;
					case 1001:
						parent.showBowler = !parent.showBowler;
						CreateMenu();
						CreateMenu2();
						return;
				}
			}

			// wait spaces out the steps of a held key.
			if (wait > 0)
			{
				wait -= ms;
				return;
			}

			// A or X lowers and D or W raises the value of the current step; S or B1 locks it in.
			bool dec = SDL.Key(OptionsManager.Instance.KeyA) || SDL.Key(OptionsManager.Instance.KeyX);
			bool inc = SDL.Key(OptionsManager.Instance.KeyD) || SDL.Key(OptionsManager.Instance.KeyW);
			bool lockIn = SDL.Key(OptionsManager.Instance.KeyS) || SDL.Key(OptionsManager.Instance.KeyB1);

			// Parsed on every pass, so the movement limits and the skip test use the current ball.
			PlayerDescription.BallType type = (PlayerDescription.BallType)Enum.Parse(typeof(PlayerDescription.BallType), ballList[idx]);
			switch (subState)
			{
				case ChooseDeliveryState.ChooseBall:
					// Wraps both ways: with four balls, decreasing from 0 gives (0+4-1)%4 = 3.
					if (dec) { idx = (idx + ballList.Count - 1) % ballList.Count; wait = 150; }
					else if (inc) { idx = (idx + 1) % ballList.Count; wait = 150; }
					break;
				case ChooseDeliveryState.ChooseApproach:
					// Approach moves one unit per 20 ms, between stump X - 20 and stump X + 26.
					if (dec && ax > parent.Stumps[0].Position.X - 20) { ax -= 1; wait = 20; }
					else if (inc && ax < parent.Stumps[0].Position.X + 26) { ax += 1; wait = 20; }
					break;
				case ChooseDeliveryState.ChoosePosition:
					// The four keys are read separately, so two can move the spot at once. X stays
					// within the pitch width and Y within the first 0.6 of its length.
					if (SDL.Key(OptionsManager.Instance.KeyA) && land.X > Pitch.Instance.Position.X) { land.X -= 0.5f; wait = 10; }
					if (SDL.Key(OptionsManager.Instance.KeyD) && land.X < Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH) { land.X += 0.5f; wait = 10; }
					if (SDL.Key(OptionsManager.Instance.KeyW) && land.Y > Pitch.Instance.Position.Y) { land.Y -= 0.5f; wait = 10; }
					if (SDL.Key(OptionsManager.Instance.KeyX) && land.Y < Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH * 0.6f) { land.Y += 0.5f; wait = 10; }
					break;
				case ChooseDeliveryState.ChooseMovement:
					// Half-unit steps between 0 and the type's maximum.
					if (dec) { special = Math.Max(0, special - 0.5f); wait = 20; }
					else if (inc) { special = Math.Min(MaxSpecialFor(type), special + 0.5f); wait = 20; }
					break;
				case ChooseDeliveryState.ChooseSpeed:
					if (dec) { speed = Math.Max(description.MinSpeed, speed - 1); wait = 20; }
					else if (inc) { speed = Math.Min(description.MaxSpeed, speed + 1); wait = 20; }
					break;
			}

			if (lockIn)
			{
				while (SDL.Key(OptionsManager.Instance.KeyS) || SDL.Key(OptionsManager.Instance.KeyB1))
					SDL.Update();

				// The declaration order of ChooseDeliveryState sets the order of the steps.
				subState++;
				// A delivery with no movement has nothing to choose in the movement step.
				if (subState == ChooseDeliveryState.ChooseMovement && MaxSpecialFor(type) <= 0)
					subState++;
				if (subState == ChooseDeliveryState.Done)
					Deliver();
			}
		}

		public bool faded = true;
		
		private Dictionary<string, string> displayName = new Dictionary<string, string>();

		public bool hideOption = true;
		
		public float Angle
		{
			get
			{
				return angle;
			}
			
			set
			{
				angle = value;
			}
		}
		
		public float Speed
		{
			get
			{
				return speed;
			}
			
			set
			{
				speed = value;
			}
		}
		
		public float Elevation
		{
			get
			{
				return elevation;
			}
			
			set
			{
				elevation = value;
			}
		}
		
		public float Special
		{
			get
			{
				return special;
			}
			
			set
			{
				special = value;
			}
		}
		
		/// <summary>
		/// Mirrors each fielder across the pitch's centre line, shifts it 16 units toward smaller X
		/// and makes that the new OriginalPosition. Example: with the centre at 100, a fielder at
		/// 110 gives d = -10 and X = 74; a second call gives d = 26 and X = 110 again, because it
		/// works from OriginalPosition.
		/// </summary>
		private void FixField()
		{
			for (int i = 0; i < parent.Fielders; i++)
			{
				float d = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - parent.Fielder[i].OriginalPosition.X;
				parent.Fielder[i].Position.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 + d - 16;

				parent.Fielder[i].OriginalPosition = parent.Fielder[i].Position.Copy();
			}
		}

		/// <summary>
		/// Concentration without Calculate's random draws, cSize, landing-depth factor or
		/// difficulty scale; the terms and caps are otherwise the same. Higher values mean a larger
		/// miss.
		/// </summary>
		public float CalculateConcentration()
		{
			float a = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100.0f;

			bool isOffSide = false;
			switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
			{
				case PlayerDescription.BowlerType.OffSpin:
				case PlayerDescription.BowlerType.LegSpin:
					isOffSide = true;
					break;
				default:
					break;
			}

			float totRuns = 0;

			int totBalls = 0;

			// Economy covers the last over in this bowler's list plus the current over. Example: 8
			// runs in that over and 2 off 3 balls now give 10/9*6, about 6.7 an over.
			if (parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count > 0)
			{
				totRuns = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over[parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count - 1].Runs;
				totRuns += parent.InningStatistics[parent.InningNumber].CurrentOver.Runs;

				totBalls = 6 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls;
			}

			float econ = totBalls > 0 ? totRuns / totBalls : 0;
			econ *= 6;

			float stam = parent.Bowler.Stamina / 10f;

			float optimalStamina = isOffSide ? 9 : 8;

			// Sums the gap from the best stamina (9 for spinners, 8 otherwise, capped at 5),
			// economy above 4 an over outside Tests (at most 4), and up to 2.5 for a wet field.
			float conc = Math.Min(5f, Math.Abs(optimalStamina - parent.Bowler.Stamina)) * (1 - a * 0.25f) +
				(parent.Mode != GameInstance.GameMode.Test ? Math.Max(0, Math.Min(econ - 4, 4)) : 0) * (1) + Math.Min(Field.Instance.AverageWater, 1) * 2.5f;

			// Weak bowlers add most: skill 80 gives (1-0.8)*20 = 4 and skill 50 gives 10.
			conc += (1 - a) * 20;

			// Grows through the over: after 3 valid balls, a skill-80 bowler's value rises by
			// 3/6*(1-0.08), i.e. 46%.
			conc *= 1 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f * (1 - 0.1f * a);

			if (parent.Mode == GameInstance.GameMode.Test)
			{
				// In Tests, each 30 of BallAge beyond 30 adds half the value again.
				conc *= 1 + Math.Max(0, parent.BallAge - 30) / 30f * 0.5f;
			}

			if (conc > 10)
				conc = 10;

			// Caps the base at 6 - 5a, which is 2 for skill 80. Effort follows: movement 10 gives
			// min(1,0.5)*4 = 2 and top speed 4, times 0.8, so 4.8 more; full stamina adds 0,
			// giving 6.8.
			conc = Math.Min(conc, 6 - a * 5);

			conc += (Math.Min(1, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20) * 4 +
			         PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed /
			         PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed * 4) * (1 - a * 0.25f);

			conc += (1 - stam) * 4;

			return conc;
		}
		
		/// <summary>
		/// Fades this bowler's line, length, type, landing and movement tallies, then builds
		/// concentration as CalculateConcentration does, with random and difficulty terms added. It
		/// draws a random miss and stores it in the bowler's Circle, parent.Circle and
		/// parent.Concentration. It reads the Actual values that Deliver has just set.
		/// </summary>
		public void Calculate()
		{
			float a = PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100.0f;
			BowlerStatistics b = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name];
			
			// Keys are copied first, so the dictionaries are not written while their keys are
			// being enumerated.
			List<Ball.LineState> s1 = new List<Ball.LineState>();
			foreach (Ball.LineState k in b.StatLine.Keys)
			{
				s1.Add(k);
			}
			foreach (Ball.LineState s in s1)
			{
				// Each tally keeps 0.99 - 0.4(1 - a) of itself: 0.91 for skill 80 and 0.59 for
				// skill 0.
				b.StatLine[s] *= (float)(0.99 - 0.4 * (1 - a));
			}
			
			List<Ball.LengthState> s2 = new List<Ball.LengthState>();
			foreach (Ball.LengthState k in b.StatLength.Keys)
			{
				s2.Add(k);
			}
			foreach (Ball.LengthState s in s2)
			{
				b.StatLength[s] *= (float)(0.99 - 0.4 * (1 - a));
			}
			
			List<PlayerDescription.BallType> s3 = new List<PlayerDescription.BallType>();
			foreach (PlayerDescription.BallType k in b.StatType.Keys)
			{
				s3.Add(k);
			}
			foreach (PlayerDescription.BallType s in s3)
			{
				b.StatType[s] *= (float)(0.99 - 0.4 * (1 - a));
			}
			
			List<int> s4 = new List<int>();
			foreach (int k in b.StatLand.Keys)
			{
				s4.Add(k);
			}
			foreach (int s in s4)
			{
				b.StatLand[s] *= (float)(0.99 - 0.4 * (1 - a));
			}
			
			s3 = new List<PlayerDescription.BallType>();
			foreach (PlayerDescription.BallType k in b.StatSpecial.Keys)
			{
				s3.Add(k);
			}
			foreach (PlayerDescription.BallType s in s3)
			{
				s4 = new List<int>();
				foreach (int k in b.StatSpecial[s].Keys)
				{
					s4.Add(k);
				}
				foreach (int k in s4)
				{
					b.StatSpecial[s][k] *= (float)(0.99 - 0.4 * (1 - a));
				}
			}
			
			bool isOffSide = false;
			switch (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type)
			{
				case PlayerDescription.BowlerType.OffSpin:
				case PlayerDescription.BowlerType.LegSpin:
					isOffSide = true;
					break;
				default:
					break;
			}
			
			float totRuns = 0;
			
			int totBalls = 0;

			if (parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count > 0)
			{
				totRuns = parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over[parent.InningStatistics[parent.InningNumber].Bowler[parent.Bowler.Name].Over.Count - 1].Runs;
				totRuns += parent.InningStatistics[parent.InningNumber].CurrentOver.Runs;
				
				totBalls = 6 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls;
			}
			
			float econ = totBalls > 0 ? totRuns / totBalls : 0;
			econ *= 6;
			
			float stam = parent.Bowler.Stamina / 10f;
			
			float optimalStamina = 8;
			if (isOffSide)
				optimalStamina = 9;
			
			float conc = Math.Min(5f, Math.Abs(optimalStamina - parent.Bowler.Stamina)) * (1 - a * 0.25f) + 
				(parent.Mode != GameInstance.GameMode.Test ? Math.Max(0, Math.Min(econ - 4, 4)) : 0) * (1) + Math.Min(Field.Instance.AverageWater,1) * 2.5f;

			conc += (1 - a) * 20;
			
			if (TeamManager.Instance.IsCPUBowling() == false)
			{
				conc *= 1 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f * (1 - 0.1f * a);
			}
			else
			{
				conc *= 1 + parent.InningStatistics[parent.InningNumber].CurrentOver.ValidBalls / 6f * (1 - 0.1f * a);
			}
			
			if (parent.Mode == GameInstance.GameMode.Test)
			{
				conc *= 1 + Math.Max(0, parent.BallAge - 30) / 30f * 0.5f;
			}

			if (conc > 10)
				conc = 10;

			// cSize scales only a human bowler's value.
			if (TeamManager.Instance.IsCPUBowling() == false)
				conc *= cSize;

			// Draws and drops one number, which shifts every later draw.
			r.Next();
			
			float lDX = 0;
			// Sideways scale in tenths, skewed by batting hand. For non-negative draws, hand value
			// 0 gives -0.3 to 0.6 and the other hand -0.6 to 0.3.
			if (PlayerDescriptionManager.Instance.ActiveBatsmanDescription.BattingHand == 0)
				lDX = (float)(-3 + r.Next() % 10) / 10f;
			else
				lDX =  (float)(3 - r.Next() % 10) / 10f;

			float ldy = 0;
			// Length mark: stump Y + 24 plus 0.225 of the pitch length for spinners, or 0.1 for
			// others.
			float lrr = (isOffSide ? 0.225f : 0.1f) * PitchDescription.PITCH_LENGTH + parent.Stumps[0].Position.Y + 24;
			if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y < lrr)
			{
				// v2 is 1 when the aimed spot sits on the mark and falls to 0 at a full
				// mark-length away.
				float v2 = (1 - Math.Min(1f, Math.Abs(PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y - (float)lrr) / (float)((isOffSide ? 0.225f : 0.1f) * PitchDescription.PITCH_LENGTH)));
				// A spot fuller than the mark gets a large negative error with chance 0.125 for
				// spin or 0.25 for pace, plus the fraction of stamina lost.
				if ((r.NextDouble() < ((isOffSide ? 0.125f : 0.25f) + (1 - stam))))
				{
					// Example for pace at skill 80 with v2 0: -(30 - 8) = -22, before a random
					// factor of 0.5 to 1.
					ldy = (isOffSide ? -10f * (1 + v2 * 0.125f) : -(30 - 10f * a) * (1 + v2 * 0.5f));
					ldy *= (float)(0.5f + 0.5f * r.NextDouble());
					ldy = (ldy + (r.Next() % Math.Min(-1, (int)((isOffSide ? ldy : ldy) * a)))) / 10;
					// Lost stamina raises the error; Stamina 7 multiplies it by 1.3.
					ldy *= 1 + (1 - parent.Bowler.Stamina / 10f);
					if (TeamManager.Instance.IsCPUBowling() && !TeamManager.Instance.IsManagedBowling())
					{
						ldy *= 0.5f;
					}
				}
				else
				{
					// Otherwise the error is small: for skill 80, r.Next() % 4 is 0 to 3, giving
					// 0.5 down to 0.2 before the stamina factor.
					ldy = (5 - r.Next() % Math.Max(1, (int)(5 * a))) / 10f;
					ldy *= 1 + (1 - parent.Bowler.Stamina / 10f);
				}
			}
			else
			{
				// A spot at or beyond the mark gets a small error in the same way, using a float
				// remainder.
				ldy = ((float)((5 - (r.Next() % (5 * a)))) / 10f);
			}

			conc = Math.Min(conc, 6 - a * 5);
			conc += (Math.Min(1, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 20) * 4 + PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed / PlayerDescriptionManager.Instance.ActiveBowlerDescription.MaxSpeed * 4) * (1 - a * 0.25f);
			conc += (1 - stam) * 4;

			// With chance stam/2, the value drops by a quarter.
			if (r.NextDouble() < stam)
				if (r.NextDouble() < 0.5)
					conc *= (float)0.75;
			
			// vhy is 0 when the spot lies 16 or more short of pitch Y + 22, and 1 at or past that
			// point. Example: a spot at pitch Y + 14 gives 1 - 8/16 = 0.5, so a pace bowler's
			// value rises by 0.25*0.5, i.e. 12.5%.
			float vhy = 1 - Math.Max(0, Math.Min(1, 
			                                     (Pitch.Instance.Position.Y + 22 - PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Y) / 16));
			
			conc *= 1 + vhy * vhy * (isOffSide ? 0.25f : 0.5f);
			
			if (!TeamManager.Instance.IsCPUBatting())
			{
                // Against a human batsman the level scales the value by 0.5 + diff/8: a level with
                // int value 0 keeps it whole, 2 gives 0.75 and 4 halves it.
                float diff = 4 - (int)(parent.IsCareer ? (OptionsManager.DifficultyLevel)parent.careerDifficulty : OptionsManager.Instance.Level);
				conc *= 0.5f + 0.5f * diff / 4;
			}

			Vector3D before = new Vector3D();

			GameInstance.NOPLn("LD: " + lDX + " ; " + ldy);
			if (GameInstance.VERBOSE)
				GameInstance.NOP("CONCETRATION: " + conc + " BEFORE: " + before);
			
			// Each direction's miss is its scale times conc capped at 10, raised by an eighth per
			// point of Rash. Example: lDX 0.4, conc 5 and Rash 0 give X = 2.
			before.X += lDX * Math.Min(10, conc) * (1 + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash * (1f / 8f));
			before.Y += ldy * Math.Min(10, conc) * (1 + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Rash * (1f / 8f));
			
			if (GameInstance.VERBOSE)
				GameInstance.NOPLn(" AFTER: " + before);
			
			// Stored both on the bowler's description and on the game.
			PlayerDescriptionManager.Instance.ActiveBowlerDescription.Circle = before;
			parent.Circle = before;
			parent.Concentration = conc;
		}
	}
}
