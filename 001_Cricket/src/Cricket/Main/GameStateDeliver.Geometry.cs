/*
 * Holds the per-delivery state of the deliver phase and the geometry and movement helpers it uses.
 * The constructor clears the ball's flags and creates fresh collections, so no delivery starts
 * with the last one's state. StopAll halts every fielding player who is not mid-dive and drops the
 * throw and chase targets. The helpers do the maths: angle cones, sampled segment hits against
 * circles and boxes, ellipse membership, each batsman's distance to a crease, and distance from
 * the pitch centre scaled to the boundary. RunBack sends both batsmen to opposite ends, and
 * UpdateReplays records one replay frame for every object.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

using Utility.Graphics;

using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
	public partial class GameStateDeliver : GameState
	{
		public float BUFFER = 95, SLIP_TIME = 500f, MAX_TIME = 180;
		public int THROW_DELAY = 400, DIVE_DELAY = 200, MIN_RUN_TIME = 30, DAZED_TIME = 1000, RECHECK_TIME = 50, RUN_RECHECK_TIME = 50, FIELD_TIME = 150;
		public int willHitStumps = -1;
		float ricochet = 0.55f;
		public Vector3D[] divePos = new Vector3D[9];
		public List<Vector3D> pos = new List<Vector3D>();
		public bool msg = true;
		public int dropIdx = -1;
		public bool checkPad = true;
		public string sshot = "", sshot2 = "";
		public bool toCheck = true;
		public int toCheckIdx = -1, lastToCheckIdx = -1, lastCheck = -1;
		public float lastCheckTime = -1;
		public int heldBy = -1;
		public bool checkMove = true;
		public long restTime = -1;
		public List<Vector3D> prev = new List<Vector3D>();
		public bool firstPlace = true;
		public int ballPassed = -1;
		public float expectedZ = -1, boundLeft = -1, boundRight = -1;
		public int notOut = -1;
		public int lidx = -1;
		public bool firstUp = true;
		public bool checkEdge = true;
		public bool posKeeper = true;
		public string shot = "";
		public int runoutTarget = -1;
		public float oldAggro = -1;
		public bool checkBody = true;
		public bool showV2 = true;
		public int pickedUpAt = -1;
		public string fieldedBy = "";
		public float expectedBallTime = -1;
		public List<Vector3D[]> boxes = new List<Vector3D[]>();

		List<Vector3D> kfp = new List<Vector3D>();
		List<float> kfs = new List<float>();
		List<float> kfh = new List<float>();
		List<int> kfi = new List<int>();
		List<Vector3D> bfp = new List<Vector3D>();
		List<float> bfs = new List<float>();
		List<float> bfh = new List<float>();
		List<int> bfi = new List<int>();
		public Camera2D temp = new Camera2D();
		public float timer2 = 50;
		public bool firstSim = true;
		public int locked = -1;
		bool needToDive = true;

		public List<MenuOption> option = new List<MenuOption>();
		public Vector3D mouseDir = new Vector3D();
		public Colour black = new Colour(0, 0, 0, 0.25f), normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
		public float late = -1;
		public float lastLate = -100;
		public bool show = true;
		public float fadeTime = -1;

		/// <summary>
		/// Reads FreeHit from the ball before it clears the other ball flags, so the free-hit
		/// status carries into this delivery while InAir, Solid and Bouncer start false.
		/// </summary>
		public GameStateDeliver(int locked)
		{
			this.locked = locked;

			isFreehit = Ball.Instance.FreeHit;
			Ball.Instance.InAir = false;
			Ball.Instance.Solid = false;
			Ball.Instance.Bouncer = false;
			Ball.Instance.Solid = false;
			Ball.Instance.Bouncer = false;
			Ball.Instance.ClearPre();
			selectShot = false;
			pickedUp = null;
			dazed = new List<string>();
			dived = new List<string>();
			back = false;
			timer = 0;
			inPlace = new Dictionary<string, bool>();
			attacked = new Dictionary<string, bool>();
			sprinted = false;
			toStatic = false;
			toLoft = false;
			dropped = false;
			playedShot = false;
			picked = false;
			backFoot = false;
			aggressiveness = 0;
			power = 0;
			keyPressed = -1;
			// Seeded from the clock's tick count, so each delivery gets a different random
			// sequence depending on when it starts.
			r = new MersenneTwister((int)DateTime.Now.Ticks);
			running = false;
			runningBack = false;
			an = GameState.GameStateEnum.Bowl_Deliver;
			hit = false;
			passed = false;
			hitStumps = false;
			hitPad = false;
			hitBody = false;
			goodBouncer = false;
			ball = null;
			runs = 0;
			nominated = -1;
			boundaryNominated = -1;
			ao = true;
			dazeTime = new Dictionary<string, int>();
		}

		int isLate = -1;
		int isEarly = -1;

		/// <summary>
		/// Both pp and ppr start at the pitch centre: the pitch position plus half the pitch width
		/// and half its length, read when the state is constructed.
		/// </summary>
		public Vector3D pp = Cricket.Main.GameObject.Pitch.Instance.Position.Copy().Add(new Vector3D(PitchDescription.PITCH_WIDTH / 2, PitchDescription.PITCH_LENGTH / 2, 0));
		public Vector3D ppr = Cricket.Main.GameObject.Pitch.Instance.Position.Copy().Add(new Vector3D(PitchDescription.PITCH_WIDTH / 2, PitchDescription.PITCH_LENGTH / 2, 0));
		/// <summary>
		/// Clears both throw targets and the chase and boundary nominations, and stops the bowler,
		/// keeper and fielders. Ends by resetting the in-place flags, so later positioning starts
		/// from nothing.
		/// </summary>
		public void StopAll()
		{
			thrownToBowler = false;
			thrownToKeeper = false;


			// A keeper or fielder whose animation name starts with "dive" is left running, so a
			// dive already under way finishes instead of freezing.
			if (!parent.WicketKeeper.Animation.StartsWith("dive"))
				parent.WicketKeeper.Stop();
			parent.Bowler.Stop();
			for (int i = 0; i < parent.Fielders; i++)
			{
				if (!parent.Fielder[i].Animation.StartsWith("dive"))
					parent.Fielder[i].Stop();
			}
			if (attacked != null)
				attacked.Clear();
			nominated = -1;
			boundaryNominated = -1;
			ResetInPlace();
		}

		/// <summary>
		/// True when the direction from o to p is within a degrees of the direction of v, on either
		/// side; only X and Y are used and v's length does not matter. Example: v=(1,0), o at the
		/// origin, p=(1,1) gives angles 0 and π/4, and with a=45 the limit is 45/360·2π = π/4, so
		/// it returns true.
		/// </summary>
		private bool InAngle(Vector3D p, Vector3D v, Vector3D o, float a)
		{
			float v4y = v.Y;
			float v4x = v.X;

			float v3y = p.Y - o.Y;
			float v3x = p.X - o.X;
			float theta2 = (float)(Math.Atan2(v4y, v4x));
			float theta1 = (float)(Math.Atan2(v3y, v3x));


			return Diff(theta2, theta1) <= a / 360.0f * Math.PI * 2;
		}

		private float[] GetRunningDistance()
		{
			float d1 = 0;
			float d2 = 0;
			float lowEnd = Pitch.Instance.Position.Y + 24;
			float highEnd = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH - 24f;

			Player b1 = parent.Batsman[0];
			Player b2 = parent.Batsman[1];

			bool standing = b1.Velocity.Y == 0 && b2.Velocity.Y == 0;
			bool firstWaiting = b1.Velocity.Y == 0 && b1.Position.Y < b2.Position.Y && b2.Velocity.Y > 0;
			bool secondWaiting = b2.Velocity.Y == 0 && b2.Position.Y < b1.Position.Y && b1.Velocity.Y > 0;

			if (standing || firstWaiting || secondWaiting)
			{
				if (b1.Position.Y < b2.Position.Y)
				{
					d2 = Math.Abs(b2.Position.Y - highEnd);
					d1 = Math.Abs(b1.Position.Y - lowEnd);
				}
				else
				{
					d1 = Math.Abs(b1.Position.Y - highEnd);
					d2 = Math.Abs(b2.Position.Y - lowEnd);
				}
			}
			else
			{
				if (b1.Velocity.Y < 0)
					d1 = Math.Abs(b1.ActualPosition.Y - lowEnd);
				else if (b1.Velocity.Y > 0)
					d1 = Math.Abs(b1.ActualPosition.Y - highEnd);

				if (b2.Velocity.Y < 0)
					d2 = Math.Abs(b2.ActualPosition.Y - lowEnd);
				else if (b2.Velocity.Y > 0)
					d2 = Math.Abs(b2.ActualPosition.Y - highEnd);
			}

			return new float[] { d1, d2 };
		}

		/// <summary>
		/// Measures each batsman to the far end, ignoring velocity: the one with the higher or
		/// equal Y to the low crease, the lower one to the high crease. When both share the same Y,
		/// both are measured to the low crease.
		/// </summary>
		private float[] GetToRunDistance()
		{
			float d1 = 0;
			float d2 = 0;
			float lowEnd = Pitch.Instance.Position.Y + 24;
			float highEnd = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH - 24f;

			Player b1 = parent.Batsman[0];
			Player b2 = parent.Batsman[1];

			if (b1.Position.Y >= b2.Position.Y)
				d1 = Math.Abs(b1.Position.Y - lowEnd);
			else if (b1.Position.Y < b2.Position.Y)
				d1 = Math.Abs(b1.Position.Y - highEnd);

			if (b2.Position.Y >= b1.Position.Y)
				d2 = Math.Abs(b2.Position.Y - lowEnd);
			else if (b2.Position.Y < b1.Position.Y)
				d2 = Math.Abs(b2.Position.Y - highEnd);

			return new float[] { d1, d2 };
		}

		/// <summary>
		/// Walks the segment in 1000 equal steps from (x1,y1) and returns true at the first sample
		/// within r of (x,y). Samples run from the start to 999/1000 of the way along, and the
		/// spacing grows with length: a 1000-unit segment is tested every unit.
		/// </summary>
		private bool LineIntersectsCircle(float x, float y, float r, float x1, float y1, float x2, float y2)
		{
			float dx = (x2 - x1) / 1000;
			float dy = (y2 - y1) / 1000;
			for (int i = 0; i < 1000; i++)
			{
				float ex = x - x1;
				float ey = y - y1;
				float ee = (float)(Math.Sqrt((ex * ex) + (ey * ey)));
				if (ee <= r)
				{
					return true;
				}

				x1 += dx;
				y1 += dy;
			}

			return false;
		}

		/// <summary>
		/// Uses the same 1000-step sampling as the circle test against the box from (x,y) to (x+w,
		/// y+h), with edges counted as inside. With the factor at 1, the centring offsets are zero
		/// and the box stays where it was given.
		/// </summary>
		private bool LineIntersectsBox(float x, float y, float w, float h, float x1, float y1, float x2, float y2)
		{
			float dx = (x2 - x1) / 1000;
			float dy = (y2 - y1) / 1000;
			float w1 = w * 1;
			float h1 = h * 1;
			x += (w / 2) - (w1 / 2);
			y += (h / 2) - (h1 / 2);
			for (int i = 0; i < 1000; i++)
			{
				if (x1 >= x && x1 <= x + w1 && y1 >= y && y1 <= y + h1)
					return true;
				x1 += dx;
				y1 += dy;
			}
			return false;
		}

		/// <summary>
		/// w and h are the semi-axes. The test is strict, so a point exactly on the ellipse counts
		/// as outside. Example: w=2, h=1 centred at the origin and the point (1,0.5) give
		/// 0.25+0.25=0.5, which is inside.
		/// </summary>
		public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
		{
			float x = px - ex;
			float y = py - ey;
			return (x * x) / (w * w) + (y * y) / (h * h) < 1;
		}

		/// <summary>
		/// Does nothing once the ball has been hit. The rate depends on the animation of
		/// Batsman[facing1], but the gain goes to the batsman the inning statistics mark as facing:
		/// 0.0025 per call during a defense animation, otherwise 0.001.
		/// </summary>
		public void UpdateStamina()
		{
			if (hit)
				return;
			if (parent.Batsman[facing1].Animation.StartsWith("defense"))
			{
				parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Stamina += 0.0025f;
			}
			else
				parent.Batsman[parent.InningStatistics[parent.InningNumber].Facing].Stamina += 0.001f;
		}

		/// <summary>
		/// Camera offset and wait time are stored only when GameObjectReplay.DoUpdate is set, but
		/// every ball, stump, player and umpire adds a replay frame on each call.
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
			for (int i = 0; i < parent.Fielders; i++)
				parent.Fielder[i].AddReplay();
		}

		string[] KNOWN_SHOTS = new string[]{ "defense_back", "drive_off", "drive_straight", "drive_on", "drive_off_back", "drive_straight_back", "drive_on_back",
			"cut", "upper_cut", "late_cut", "square_drive", "defense_front", "pull", "hook", "sweep", "reverse_sweep", "leg_glance" };
		public bool hideOption = true;
		DateTime lastUpdate = DateTime.Now;
		int updateLag = 100;
		DateTime lastSynch = DateTime.Now;

		/// <summary>
		/// Gives the ball's distance from the pitch centre with X scaled by the boundary's width
		/// radius and Y by its height radius, so 1 lies on the boundary ellipse and above 1 lies
		/// outside. Z is ignored. Example: radii 500 and 400 with the ball 250 to the side gives
		/// 0.5.
		/// </summary>
		public float CalculateDistance(Vector3D bp)
		{
			float x = bp.X - (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2);
			float y = bp.Y - (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2);
			x /= Field.Instance.BoundaryRadiusW;
			y /= Field.Instance.BoundaryRadiusH;
			float dis = (float)Math.Sqrt(x * x + y * y);

			return dis;
		}

		/// <summary>
		/// Has no effect while forceRun is set. The facing batsman is sent to Y = -(length/2)+20
		/// minus his height and the other to length/2-24. They are put on opposite sides of
		/// Stumps[0], at -24 and +19, and whoever is further right now takes the +19 side, with a
		/// small random X jitter applied in opposite directions.
		/// </summary>
		private void RunBack()
		{
			if (forceRun)
				return;
			run = true;
			running = true;
			runningBack = true;
			ranBack = true;
			parent.Batsman[0].SubState = Player.PlayerSubState.DirectionSouth;
			parent.Batsman[1].SubState = Player.PlayerSubState.DirectionNorth;
			parent.Batsman[0].State = Player.PlayerState.Running;
			parent.Batsman[1].State = Player.PlayerState.Running;
			parent.Batsman[0].RepeatAnimation = true;
			parent.Batsman[1].RepeatAnimation = true;

			if (parent.InningStatistics[parent.InningNumber].Facing == 0)
			{
				Vector3D p1 = parent.Batsman[0].Position.Copy();
				p1.Y = -(PitchDescription.PITCH_LENGTH / 2) + 20
					- PlayerDescriptionManager.Instance.List[parent.Batsman[0].Name].Height;

				Vector3D p2 = parent.Batsman[1].Position.Copy();
				p2.Y = PitchDescription.PITCH_LENGTH / 2 - 24;

				if (p1.X > p2.X)
				{
					p2.X = parent.Stumps[0].Position.X - 24;
					p1.X = parent.Stumps[0].Position.X + 19;
				}
				else
				{
					p1.X = parent.Stumps[0].Position.X - 24;
					p2.X = parent.Stumps[0].Position.X + 19;
				}

				p1.X -= r.Next() % 5 - r.Next() % 10;
				p2.X += r.Next() % 5 - r.Next() % 10;

				// Speed is PitchSpeed × (Stamina/100 + 0.9) × 2. Example: PitchSpeed 3 with
				// stamina 5 gives 3 × 0.95 × 2 = 5.7, and stamina 10 gives exactly double
				// PitchSpeed.
				parent.Batsman[0].MoveTo(lastMS, p1, PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[0].Name).PitchSpeed * (parent.Batsman[0].Stamina / 10.0f * 0.1f + 0.9f) * 2, GameInstance.GameMode.None);
				parent.Batsman[1].MoveTo(lastMS, p2, PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[1].Name).PitchSpeed * (parent.Batsman[1].Stamina / 10.0f * 0.1f + 0.9f) * 2, GameInstance.GameMode.None);
				parent.Batsman[0].SubState = Player.PlayerSubState.DirectionSouth;
				parent.Batsman[0].Animation = "run_up";
				parent.Batsman[0].RepeatAnimation = true;
				parent.Batsman[1].SubState = Player.PlayerSubState.DirectionNorth;
				parent.Batsman[1].Animation = "run_down";
				parent.Batsman[1].RepeatAnimation = true;

			}
			else
			{
				Vector3D p1 = parent.Batsman[0].Position.Copy();
				p1.Y = PitchDescription.PITCH_LENGTH / 2 - 24;
				Vector3D p2 = parent.Batsman[1].Position.Copy();
				p2.Y = -(PitchDescription.PITCH_LENGTH / 2) + 20
					- PlayerDescriptionManager.Instance.List[parent.Batsman[1].Name].Height;

				if (p2.X > p1.X)
				{
					p1.X = parent.Stumps[0].Position.X - 24;
					p2.X = parent.Stumps[0].Position.X + 19;
				}
				else
				{
					p2.X = parent.Stumps[0].Position.X - 24;
					p1.X = parent.Stumps[0].Position.X + 19;
				}

				p2.X -= r.Next() % 5 - r.Next() % 10;
				p1.X += r.Next() % 5 - r.Next() % 10;

				parent.Batsman[0].MoveTo(lastMS, p1, PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[0].Name).PitchSpeed * (parent.Batsman[0].Stamina / 10.0f * 0.1f + 0.9f) * 2, GameInstance.GameMode.None);
				parent.Batsman[1].MoveTo(lastMS, p2, PlayerDescriptionManager.Instance.GetDescription(parent.Batsman[1].Name).PitchSpeed * (parent.Batsman[1].Stamina / 10.0f * 0.1f + 0.9f) * 2, GameInstance.GameMode.None);
				parent.Batsman[1].SubState = Player.PlayerSubState.DirectionSouth;
				parent.Batsman[1].Animation = "run_up";
				parent.Batsman[1].RepeatAnimation = true;
				parent.Batsman[0].SubState = Player.PlayerSubState.DirectionNorth;
				parent.Batsman[0].Animation = "run_down";
				parent.Batsman[0].RepeatAnimation = true;
			}
		}

		/// <summary>
		/// Gives the unsigned smallest angle between two radian angles, between 0 and π. Example: 3
		/// and -3 differ by 6, which wraps to 6-2π ≈ -0.283 and is returned as 0.283.
		/// </summary>
		public float Diff(float a1, float a2)
		{
			float d = Math.Abs(a1 - a2);
			while (d < -Math.PI)
				d += (float)(Math.PI * 2);
			while (d > Math.PI)
				d -= (float)(Math.PI * 2);
			return Math.Abs(d);
		}

		/// <summary>
		/// Same wrapping in degrees. Example: 350 and 10 differ by 340, which wraps to -20 and is
		/// returned as 20.
		/// </summary>
		public float Diff2(float a1, float a2)
		{
			float d = Math.Abs(a1 - a2);
			while (d < -180)
				d += 360;
			while (d > 180)
				d -= 360;
			return Math.Abs(d);
		}

		/// <summary>
		/// Finds where segment a-b crosses segment c-d in the XY plane, or returns null. It moves
		/// b, c and d in place, so callers' vectors are left translated and rotated, and only a is
		/// unchanged. The point is returned with X and Y only.
		/// </summary>
		Vector3D LineLineIntersect(Vector3D a, Vector3D b, Vector3D c, Vector3D d)
		{
			/* Now apply the rotation to both edge points of both segments. This changes the values of
            * the X axis to be a distance along the line a-b and the Y axis a distance from that line;
            * so by discarding Y we are left with the X axis distances that we need.
            */
			b.X -= a.X;
			b.Y -= a.Y;
			c.X -= a.X;
			c.Y -= a.Y;
			d.X -= a.X;
			d.Y -= a.Y;

			float distAB = (float)Math.Sqrt(b.X * b.X + b.Y * b.Y);
			float theCos = b.X / distAB;
			float theSin = b.Y / distAB;
			float newX = c.X * theCos + c.Y * theSin;
			c.Y = c.Y * theCos - c.X * theSin;
			c.X = newX;
			newX = d.X * theCos + d.Y * theSin;
			d.Y = d.Y * theCos - d.X * theSin;
			d.X = newX;

			// Fail if segment c-d does not cross the line a-b.
			if ((c.Y < 0 && d.Y < 0 || c.Y >= 0 && d.Y >= 0))
				return null;

			// Interpolates to where rotated c-d reaches Y=0. Example: rotated c=(2,-1) and d=(4,1)
			// give 4+(2-4)·1/2 = 3 along a-b.
			float abpos = d.X + (c.X - d.X) * d.Y / (d.Y - c.Y);

			// Discard the intersection if it is not within the length of segment a-b.
			if (abpos < 0 || abpos > distAB)
				return null;

			// Rotates the distance along a-b back into world axes and adds a's position.
			float ax = a.X + abpos * theCos;
			float ay = a.Y + abpos * theSin;

			return new Vector3D(ax, ay);
		}

		List<Vector3D> fp = new List<Vector3D>();
		List<float> fs = new List<float>();
		List<float> fh = new List<float>();
		List<int> fi = new List<int>();
		List<string> fn = new List<string>();
		bool[] following = new bool[11];
		int catchIdx = -1;
		List<int> ignore = new List<int>();
	}
}
