/*
 * Models the cricket ball's flight, its wear, its replays and its drawing. One shared ball,
 * Ball.Instance, is advanced each frame by Update, or by UpdateTest in Test mode. Each step
 * applies gravity, swing, spin drift and wind while the ball is in the air, then a pitch or
 * outfield bounce response on landing, and finally brings the ball to rest. The Find* and Will*
 * methods copy the shared ball, step the copy with the same Update until a stop condition, and
 * return a position that often carries the step count in Z or W. Two shared sphere models hold
 * wear: PushBack dents them, Discolour tints them, GetDamage and GetOutside measure them and Fix
 * pulls them back. Replay frames are stored with null entries for unchanged frames and restored
 * through SetReplay.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

using Tao.OpenGl;

using Cricket.Utility.Maths;
using Resources.Sprites;
using Resources.Textures;


using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Both the live singleton and the throwaway prediction copies are instances of this class.
    /// Several updates only happen when `this == Ball.Instance`, so stepping a copy never touches
    /// the live ball's trail, path or bowl path.
    /// </summary>
    public class Ball : GameObject
    {
        public enum BallState
        {
            None,
            Bowled,
            Hit,
            Thrown,
            Caught,
            AtRest,
            Held
        }

        public enum BallSubType
        {
            Seam,
            Swing,
            Spin
        }

        public enum BallType
        {
            Seam,
            Spin,
            TopSpin,
            Flipper
        }

        public enum LineState
        {
            Leg,
            Middle,
            Off,
            Any
        }

        /// <summary>
        /// Values of OptionsManager.BallColour, matching the textures Render picks: 0 red (Test),
        /// 1 pink, 2 white; orange has no texture of its own and keeps the last one.
        /// </summary>
        public static class BallColour
        {
            public const int Red = 0;
            public const int Pink = 1;
            public const int White = 2;
            public const int Orange = 3;
        }

        public enum LengthState
        {
            Short,
            Good,
            Full,
            Any
        }

        private static float TRAIL_SPEED = 2.5f;

        /// <summary>
        /// One generator is shared by every ball and seeded from the clock. Fix uses it to pick
        /// vertices at random, and Update uses it for the splash chance and the sand shade on the
        /// beach.
        /// </summary>
        private static MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

        private Vector3D pred = null;
        /// <summary>
        /// Holds the displacement of the most recent Update step, position minus the previous
        /// position. It is zero after a step in which the ball is at rest.
        /// </summary>
        public Vector3D lastUpdate = new Vector3D();
        private Vector3D prevPosition = new Vector3D();
        /// <summary>
        /// Backs BouncedAt. At the first on-pitch landing Update stores ar here with Z set to 0,
        /// then overwrites it in the same step with a copy of Position because Bounced is still
        /// false at that point.
        /// </summary>
        private Vector3D bouncePosition = null;
        private Vector3D target = null;
        private Vector3D hitPosition = null;

        /// <summary>
        /// Render clamps this to the range 0.5–1.5 while the bowler is neither running nor bowling,
        /// and passes it to DrawTarget.
        /// </summary>
        private float cSize = 1;

        /// <summary>
        /// Created on first read of Instance. Every prediction method copies this object, not the
        /// caller.
        /// </summary>
        private static Ball ballInstance = null;

        /// <summary>
        /// Static, so every Ball, prediction copies included, shares the same two meshes and the
        /// same wear. Limited-overs modes alternate between them by over parity.
        /// </summary>
        private static IsoModel model = null;
        private static IsoModel model2 = null;
              
        /// <summary>
        /// These are per-step rotation rates for the three render angles. Update adds rate × ratio
        /// to each angle and wraps the result into 0–2π. They are halved at each landing.
        /// </summary>
        private float angleInc = 0.0f;
        private float angleInc2 = 0.0f;
        private float angleInc3 = 0.0f;

        public float angle = 0.0f;
        public float angle2 = 0.0f;
        public float angle3 = 0.0f;

        /// <summary>
        /// Set at the first contact with the ground. It gates swing, spin drift, the first-bounce
        /// pitch response and the line and length classification.
        /// </summary>
        private bool bounced = false;
        private bool thrown = false;

        public LineState[] Lines = { LineState.Leg, LineState.Middle, LineState.Off };
        public LengthState[] Lengths = { LengthState.Short, LengthState.Good, LengthState.Full };

        public BallType[] Types = { BallType.Seam, BallType.Spin };
        public BallSubType[] SubTypes = { BallSubType.Seam, BallSubType.Swing, BallSubType.Spin };

        /// <summary>
        /// Cleared whenever State is set to Hit.
        /// </summary>
        public List<Vector3D> history = new List<Vector3D>();

        /// <summary>
        /// Reused for the fielder's stepped position inside FindBestPosition's inner loop, so no
        /// vector is allocated on each step.
        /// </summary>
        private Vector3D tfp = new Vector3D();

        /// <summary>
        /// The trail is kept only for the singleton and trimmed to the last four positions each
        /// Update. The path is recorded after a hit while the ball moves faster than 1. The bowl
        /// path collects positions over the pitch rectangle during a delivery.
        /// </summary>
        private List<Vector3D> trail = null, path = null, bowlPath = null;

        private bool recording = false;

        /// <summary>
        /// CalculateDirection sets the direction as a heading in degrees, from 0 up to 360, taken
        /// from velocity X and Y. The distance is set from outside.
        /// </summary>
        private float direction = 0.0f, distance = 0.0f;

        private int approach;

        public float Timing
        {
            get;
            set;
        }

        private int special = 0;

        private bool solid = false;

        private bool inAir = false;

        private bool freehit = false;

        public bool WasBoundary { get; set; }
        public bool WasSix { get; set; }

        private int oneForOver = 0;

        /// <summary>
        /// This is the displacement per unit of ratio. Update adds velocity × ratio to the position
        /// each step.
        /// </summary>
        protected Vector3D velocity;
        protected Vector3D backSpinVector;
        protected Vector3D sideSpinVector;

        public BallState state;
        protected BallType type;
        protected BallSubType subType;
        protected BallDescription description;

        protected float backSpin;
        protected float sideSpin;

        /// <summary>
        /// Set at the first touchdown of a bowled, unbounced ball. lastLine2 is written only by
        /// Update, not by UpdateTest.
        /// </summary>
        protected LineState lastLine;
        protected LineState lastLine2;
        protected LengthState lastLength;
        protected float lastAngle;
        protected bool lastLand;

        protected bool bouncer;

        /// <summary>
        /// This is the elapsed-ratio counter for replaying the `pre` point list inside Update. It
        /// advances by ratio on each step.
        /// </summary>
        private float preCnt;

        public Vector3D HitPosition
        {
            get { return hitPosition; }
            set { hitPosition = value; }
        }

        public Vector3D Target
        {
            get { return target; }
        }

        /// <summary>
        /// Update writes a copy of the velocity here just after the first-bounce response on the
        /// pitch.
        /// </summary>
        public Vector3D VelocityAfterPitching
        {
            get { return velocityAtPitch; }
            set { velocityAtPitch = value; }
        }

        /// <summary>
        /// cTime is exposed as Time, and Render compares it with a timing threshold before drawing
        /// the target.
        /// </summary>
        private float cDir = 0, cTime;

        private Vector3D velocityAtPitch = null;

        public Vector3D Pred
        {
            get
            {
                return pred;
            }
            set
            {
                pred = value;
            }
        }

        /// <summary>
        /// Builds the shared meshes if needed, gives the ball a default bowled seam state and a
        /// start position, and creates empty trail and replay lists. Copy calls this too and then
        /// overwrites most fields.
        /// </summary>
        public Ball()
        {
            CreateModel();

            id = "Ball";
            sheet = "ball";
            sprite = "ball";
            animation = "pink";
            frame = 0;

            description = new BallDescription();

            ar = new Vector3D(10, 220, 15);

            // These are only starting values. Copy, Restore and the game's setters replace them.
            SetParameters(BallState.Bowled, BallType.Seam, new Vector3D(-0.25f, -4, -0.1f), 5, 0, new Vector3D(1, 0.5f, 0), new Vector3D(1, 0, 0));

            trail = new List<Vector3D>();
            replay = new List<GameObjectReplay>();

            solid = true;
        }

        /// <summary>
        /// Replays at a fractional frame index. For example, idx 4.25 gives i = 4, j = 5 and a =
        /// 0.75, and each continuous value is tweened between frames i and j with a.
        /// </summary>
        public void SetReplay(float idx)
        {
            int i = (int)(idx);
            float a = 1.0f - (idx - (int)idx);

            int j = i < replay.Count - 1 ? i + 1 : i;
            // A null frame means nothing changed since the previous stored frame, so both indices
            // walk back to the nearest stored frame. j never goes below i, and i stops at 0, which
            // AddReplay always stores.
            while (i > 0 && replay[i] == null)
                i--;
            while (j > i && replay[j] == null)
                j--;

            // A null previous position in frame i stays null rather than being tweened.
            this.previousPosition = replay[i].PreviousPosition != null ? GameObjectReplay.Tween(replay[i].PreviousPosition, replay[j].PreviousPosition, a) : null;
            this.ar = GameObjectReplay.Tween(replay[i].Position, replay[j].Position, a);

            // Discrete values cannot be blended, so the animation, frame and state come from frame
            // i alone.
            this.animation = replay[i].Animation;
            this.frame = replay[i].Frame;

            this.state = ((BallReplay)replay[i]).state;

            this.angleInc = GameObjectReplay.Tween(((BallReplay)replay[i]).angleInc, ((BallReplay)replay[j]).angleInc, a);
            this.angleInc2 = GameObjectReplay.Tween(((BallReplay)replay[i]).angleInc2, ((BallReplay)replay[j]).angleInc2, a);
            this.angleInc3 = GameObjectReplay.Tween(((BallReplay)replay[i]).angleInc3, ((BallReplay)replay[j]).angleInc3, a);

            this.angle = GameObjectReplay.Tween(((BallReplay)replay[i]).angle, ((BallReplay)replay[j]).angle, a);
            this.angle2 = GameObjectReplay.Tween(((BallReplay)replay[i]).angle2, ((BallReplay)replay[j]).angle2, a);
            this.angle3 = GameObjectReplay.Tween(((BallReplay)replay[i]).angle3, ((BallReplay)replay[j]).angle3, a);
        }

        /// <summary>
        /// Restores one exact frame by copying its vectors. idx must point at a stored frame, not a
        /// null placeholder, because the entry is dereferenced directly.
        /// </summary>
        public override void SetReplay(int idx)
        {
            this.previousPosition = replay[idx].PreviousPosition != null ? replay[idx].PreviousPosition.Copy() : null;
            this.ar = replay[idx].Position.Copy();

            this.animation = replay[idx].Animation;
            this.frame = replay[idx].Frame;

            this.state = ((BallReplay)replay[idx]).state;

            this.angleInc = ((BallReplay)replay[idx]).angleInc;
            this.angleInc2 = ((BallReplay)replay[idx]).angleInc2;
            this.angleInc3 = ((BallReplay)replay[idx]).angleInc3;

            this.angle = ((BallReplay)replay[idx]).angle;
            this.angle2 = ((BallReplay)replay[idx]).angle2;
            this.angle3 = ((BallReplay)replay[idx]).angle3;
        }

        /// <summary>
        /// Same as the indexed overload, but for a frame that is passed in. The frame must be a
        /// BallReplay because of the casts.
        /// </summary>
        public override void SetReplay(GameObjectReplay r)
        {
            this.previousPosition = r.PreviousPosition != null ? r.PreviousPosition.Copy() : null;
            this.ar = r.Position.Copy();

            this.animation = r.Animation;
            this.frame = r.Frame;

            this.state = ((BallReplay)r).state;

            this.angleInc = ((BallReplay)r).angleInc;
            this.angleInc2 = ((BallReplay)r).angleInc2;
            this.angleInc3 = ((BallReplay)r).angleInc3;

            this.angle = ((BallReplay)r).angle;
            this.angle2 = ((BallReplay)r).angle2;
            this.angle3 = ((BallReplay)r).angle3;
        }

        /// <summary>
        /// Records at most one entry per call while GameObjectReplay.DoUpdate is set. The first
        /// frame is always stored, so later null entries can be resolved by walking back.
        /// </summary>
        public override void AddReplay()
        {
            if (GameObjectReplay.DoUpdate)
            {
                BallReplay rep = new BallReplay(this);
                if (replay.Count == 0)
                {
                    replay.Add(rep);
                    return;
                }
                // Scans back to the newest non-null frame only. If the new frame matches it, a
                // null is appended, so the list still has one entry per recorded frame and indices
                // stay aligned with time.
                bool changed = true;
                for (int i = replay.Count - 1; i >= 0; i--)
                {
                    if (replay[i] != null && rep.IsSame((BallReplay)replay[i]))
                    {
                        changed = false;
                        break;
                    }
                    else if (replay[i] != null)
                        break;
                }
                if (changed)
                    replay.Add(rep);
                else
                    replay.Add(null);
            }
        }

        /// <summary>
        /// One value per line. The order must match Deserialize exactly. The comma-joined values are
        /// written and parsed with the invariant culture; the other numbers use the current culture,
        /// so the same culture must be used to save and load. A null position is written as 0,0,0.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {            
            dat.AppendLine(angle.ToString(CultureInfo.InvariantCulture) + "," + angle2.ToString(CultureInfo.InvariantCulture) + "," + angle3.ToString(CultureInfo.InvariantCulture));
            dat.AppendLine(angleInc.ToString(CultureInfo.InvariantCulture) + "," + angleInc2.ToString(CultureInfo.InvariantCulture) + "," + angleInc3.ToString(CultureInfo.InvariantCulture));
            dat.AppendLine(bounced ? "1" : "0");
            dat.AppendLine(thrown ? "1" : "0");
            dat.AppendLine("" + direction);
            dat.AppendLine("" + distance);
            dat.AppendLine("" + approach);
            dat.AppendLine("" + special);
            dat.AppendLine(solid ? "1" : "0");
            dat.AppendLine(inAir ? "1" : "0");
            dat.AppendLine(freehit ? "1" : "0");
            dat.AppendLine(oneForOver + "");

            if (ar != null)
                dat.AppendLine(ar.X.ToString(CultureInfo.InvariantCulture) + "," + ar.Y.ToString(CultureInfo.InvariantCulture) + "," + ar.Z.ToString(CultureInfo.InvariantCulture));
            else
                dat.AppendLine("0,0,0");

            if (prevPosition != null)
                dat.AppendLine(prevPosition.X.ToString(CultureInfo.InvariantCulture) + "," + prevPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + prevPosition.Z.ToString(CultureInfo.InvariantCulture));
            else
                dat.AppendLine("0,0,0");

            // Animation name and frame come last, each on its own line. Velocity, spin and state
            // are not written by this method.
            dat.AppendLine(animation);
            dat.AppendLine("" + frame);
        }

        /// <summary>
        /// Reads the lines in Serialize's exact order. Position and previous position are parsed
        /// into the existing ar and prevPosition objects, so both must be non-null before the call.
        /// </summary>
        public void Deserialize(StringReader dat)
        {
            string[] vals = dat.ReadLine().Split(',');
            this.angle = float.Parse(vals[0], CultureInfo.InvariantCulture);
            this.angle2 = float.Parse(vals[1], CultureInfo.InvariantCulture);
            this.angle3 = float.Parse(vals[2], CultureInfo.InvariantCulture);

            vals = dat.ReadLine().Split(',');
            this.angleInc = float.Parse(vals[0], CultureInfo.InvariantCulture);
            this.angleInc2 = float.Parse(vals[1], CultureInfo.InvariantCulture);
            this.angleInc3 = float.Parse(vals[2], CultureInfo.InvariantCulture);

            // A boolean line counts as true only when it is exactly "1". Any other text, including
            // "true", reads as false.
            this.bounced = dat.ReadLine().CompareTo("1") == 0;
            this.thrown = dat.ReadLine().CompareTo("1") == 0;

            // Parsed with the current culture, matching Serialize's plain string concatenation for
            // these values.
            this.direction = float.Parse(dat.ReadLine());
            this.distance = float.Parse(dat.ReadLine());
            this.approach = int.Parse(dat.ReadLine());

            this.special = int.Parse(dat.ReadLine());

            this.solid = dat.ReadLine().CompareTo("1") == 0;

            this.inAir = dat.ReadLine().CompareTo("1") == 0;

            this.freehit = dat.ReadLine().CompareTo("1") == 0;

            this.oneForOver = int.Parse(dat.ReadLine());

            vals = dat.ReadLine().Split(',');
            ar.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            ar.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            ar.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);

            vals = dat.ReadLine().Split(',');
            prevPosition.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            prevPosition.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            prevPosition.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);

            this.animation = dat.ReadLine();
            this.frame = int.Parse(dat.ReadLine());
        }

        public List<Vector3D> Trail
        {
            get { return trail; }
            set { trail = value; }
        }

        /// <summary>
        /// The setter replaces the static mesh for every Ball at once, not just this instance.
        /// </summary>
        public IsoModel Model
        {
            get { return model; }
            set { model = value; }
        }

        public IsoModel Model2
        {
            get { return model2; }
            set { model2 = value; }
        }

        public float Time
        {
            get { return cTime; }
            set { cTime = value; }
        }

        public int OneForOver
        {
            get { return oneForOver; }
            set { oneForOver = value; }
        }

        public bool FreeHit
        {
            get { return freehit; }
            set { freehit = value; }
        }

        public bool InAir
        {
            get { return inAir; }
            set { inAir = value; }
        }

        public bool Bouncer
        {
            get { return bouncer; }
            set { bouncer = value; }
        }

        public bool Solid
        {
            get { return solid; }
            set { solid = value; }
        }

        public Vector3D BouncedAt
        {
            get { return bouncePosition; }
            set { bouncePosition = value; }
        }

        public int Special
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
        /// Copies state from another ball into this existing object. The source's position,
        /// velocity, spin vectors, previous position and BouncedAt must be non-null, and its replay
        /// list must hold no null placeholders, since each of these is dereferenced with Copy.
        /// </summary>
        public void Restore(Ball ball)
        {
            this.id = ball.id;
            this.sheet = ball.sheet;
            this.sprite = ball.sprite;
            this.animation = ball.animation;
            this.frame = ball.frame;

            this.ar = ball.ar.Copy();
            this.timer = ball.timer;
            this.alpha = ball.alpha;

            // The replay frames and trail points are deep-copied, so later changes to the source
            // do not leak into this ball.
            this.replay = new List<GameObjectReplay>();
            for (int i = 0; i < ball.replay.Count; i++)
                this.replay.Add(ball.replay[i].Copy());

            this.velocity = ball.velocity.Copy();
            this.backSpinVector = ball.backSpinVector.Copy();
            this.sideSpinVector = ball.sideSpinVector.Copy();

            this.state = ball.state;
            this.type = ball.type;
            this.subType = ball.subType;
            // The description is assigned by reference, so both balls share one BallDescription.
            this.description = ball.description;

            this.backSpin = ball.backSpin;
            this.sideSpin = ball.sideSpin;

            this.lastLine = ball.lastLine;
            this.lastLine2 = ball.lastLine2;
            this.lastLength = ball.lastLength;
            this.lastAngle = ball.lastAngle;
            this.lastLand = ball.lastLand;

            this.angleInc = ball.angleInc;
            this.angleInc2 = ball.angleInc2;
            this.angleInc3 = ball.angleInc3;

            this.angle = ball.angle;
            this.angle2 = ball.angle2;
            this.angle3 = ball.angle3;

            this.bounced = ball.bounced;
            this.thrown = ball.thrown;

            this.prevPosition = ball.prevPosition.Copy();

            this.trail = new List<Vector3D>();
            // This is assigned through the property before the trail loop and needs a non-null
            // BouncedAt on the source.
            BouncedAt = ball.BouncedAt.Copy();
            for (int i = 0; i < ball.trail.Count; i++)
                this.trail.Add(ball.trail[i].Copy());

            this.direction = ball.direction;
            this.distance = ball.distance;
            this.approach = ball.approach;

            this.bouncer = ball.bouncer;
        }

        /// <summary>
        /// Creates an independent ball for prediction or rollback. Vectors and lists are
        /// deep-copied, null replay placeholders are kept as nulls, and the description is shared.
        /// Special, freehit, inAir, oneForOver, history and the pre list are not carried over, so a
        /// copy starts with inAir false.
        /// </summary>
        public Ball Copy()
        {
            // The constructor runs CreateModel, which builds nothing once the meshes exist, and
            // default parameters that the lines below overwrite.
            Ball ball = new Ball();
            
            ball.VelocityAfterPitching = VelocityAfterPitching != null ? VelocityAfterPitching.Copy() : null;

            ball.id = this.id;
            ball.sheet = this.sheet;
            ball.sprite = this.sprite;
            ball.animation = this.animation;
            ball.frame = this.frame;

            ball.ar = this.ar.Copy();
            ball.timer = this.timer;
            ball.alpha = this.alpha;

            ball.replay = new List<GameObjectReplay>();
            for (int i = 0; i < replay.Count; i++)
            {
                if (replay[i] == null)
                    ball.replay.Add(null);
                else
                    ball.replay.Add(replay[i].Copy());
            }

            ball.velocity = this.velocity.Copy();
            ball.backSpinVector = this.backSpinVector.Copy();
            ball.sideSpinVector = this.sideSpinVector.Copy();

            ball.state = this.state;
            ball.type = this.type;
            ball.subType = this.subType;
            ball.description = this.description;

            ball.backSpin = this.backSpin;
            ball.sideSpin = this.sideSpin;

            ball.lastLine = this.lastLine;
            ball.lastLine2 = this.lastLine2;
            ball.lastLength = this.lastLength;
            ball.lastAngle = this.lastAngle;
            ball.lastLand = this.lastLand;

            ball.angleInc = this.angleInc;
            ball.angleInc2 = this.angleInc2;
            ball.angleInc3 = this.angleInc3;

            ball.angle = this.angle;
            ball.angle2 = this.angle2;
            ball.angle3 = this.angle3;

            ball.bounced = this.bounced;
            ball.thrown = this.thrown;

            // The copy always gets non-null path lists, even when the source's lists are null.
            ball.path = new List<Vector3D>();
            ball.bowlPath = new List<Vector3D>();
            if (path != null)
                for (int i = 0; i < path.Count; i++)
                    ball.path.Add(path[i].Copy());

            if (bowlPath != null)
                for (int i = 0; i < bowlPath.Count; i++)
                    ball.bowlPath.Add(bowlPath[i].Copy());

            // If the source has no previous position, the copy keeps the fresh vector from its
            // constructor.
            if (this.prevPosition != null)
                ball.prevPosition = this.prevPosition.Copy();

            ball.trail = new List<Vector3D>();
            for (int i = 0; i < trail.Count; i++)
                ball.trail.Add(trail[i].Copy());

            ball.direction = this.direction;
            ball.distance = this.distance;
            ball.approach = this.approach;

            ball.bouncer = this.bouncer;
            
            ball.BouncedAt = BouncedAt != null ? BouncedAt.Copy() : null;

            return ball;
        }

        public int Approach
        {
            get
            {
                return this.approach;
            }
            set
            {
                this.approach = value;
            }
        }

        /// <summary>
        /// Builds the two shared ball meshes once each. Each mesh starts as a cube of six quads, is
        /// triangulated and normalised, then spherized and centred. Each vertex gets a white base
        /// colour, and Backup stores the original vertex positions that all damage measures compare
        /// against.
        /// </summary>
        public static void CreateModel()
        {
            if (model == null)
            {
                // Registers the ball textures before they are looked up. Render later swaps the
                // mesh texture according to the colour option.
                TextureManager.Instance.AddTexture(@".\textures\test_ball_texture.bmp", new TextureDescription());
                TextureManager.Instance.AddTexture(@".\textures\odi_ball_texture.bmp", new TextureDescription());
                TextureManager.Instance.AddTexture(@".\textures\slog_ball_texture.bmp", new TextureDescription());

                model = new IsoModel();
                model.Texture = TextureManager.Instance.GetTexture(@".\textures\odi_ball_texture.bmp");
                // Each quad is one cube face with its corners, texture coordinates and subdivision
                // count 8. The last two faces use zero texture coordinates throughout.
                model.AddQuad(1e-06f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model.AddQuad(1e-06f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 8);
                model.AddQuad(1e-06f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 8);
                // Triangulate returns a new mesh, so the result is reassigned before the shape is
                // normalised and turned into a sphere.
                model = model.Triangulate(1e-06f);
                model.Normalize();
                model.Center();
                model.Spherize(1e-06f, 4);
                model.Center();
                model.GetDimensions();
                model.DepthLighting = true;
                // Gives each vertex a white base colour, one entry per vertex. Discolour and Fix
                // index these entries by vertex number.
                for (int i = 0; i < model.Vertex.Count; i++)
                    model.baseColour.Add(new Colour(1, 1, 1, 1));
                // Backup must run after the final shape is set, because originalVertex is the
                // reference for GetDamage, GetOutside, Fix and PushBack.
                model.Backup();
            }

            // The second mesh is built the same way, so the two can wear independently in the
            // limited-overs modes.
            if (model2 == null)
            {
                TextureManager.Instance.AddTexture(@".\textures\test_ball_texture.bmp", new TextureDescription());
                TextureManager.Instance.AddTexture(@".\textures\odi_ball_texture.bmp", new TextureDescription());
                TextureManager.Instance.AddTexture(@".\textures\slog_ball_texture.bmp", new TextureDescription());

                model2 = new IsoModel();
                model2.Texture = TextureManager.Instance.GetTexture(@".\textures\odi_ball_texture.bmp");
                model2.AddQuad(1e-06f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model2.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model2.AddQuad(1e-06f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model2.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 8);
                model2.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 8);
                model2.AddQuad(1e-06f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 8);
                model2 = model2.Triangulate(1e-06f);
                model2.Normalize();
                model2.Center();
                model2.Spherize(1e-06f, 4);
                model2.Center();
                model2.GetDimensions();
                model2.DepthLighting = true;
                for (int i = 0; i < model2.Vertex.Count; i++)
                    model2.baseColour.Add(new Colour(1, 1, 1, 1));
                model2.Backup();
            }
        }

        /// <summary>
        /// Scales GetDamage of the shared ball to a 0–100 integer score. For example, a mean
        /// relative deviation of 0.01 gives 20, and 0.06 gives 120, which is capped at 100. Update
        /// uses it to reduce swing, spin and seam.
        /// </summary>
        public float GetConvertedDamage(int over, GameInstance.GameMode mode)
        {
            int damage = (int)Math.Min(100f, Instance.GetDamage(over, mode) * 2000f);
            return damage;
        }

        /// <summary>
        /// Returns the fraction of vertices pushed out more than 5% beyond their original distance
        /// from the centre. For example, 200 such vertices out of 1000 gives 0.2. Dents, which move
        /// vertices inward, do not count.
        /// </summary>
        public float GetOutside(int over, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            // OneDay, Pro40, Pro45 and Split wear Model on even overs and Model2 on odd overs, so
            // over 3 uses Model2. Every other mode always uses Model.
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            if (model != null && model.Vertex != null)
            {
                Vector3D center = model.GetCenter();
                float outside = 0;
                for (int i = 0; i < model.Vertex.Count; i++)
                {
                    // Vertices with no stored original are skipped but still count in the divisor
                    // below.
                    if (model.originalVertex != null && model.originalVertex.Count > i)
                    {
                        float current = model.Vertex[i].Sub(center).Length();
                        float original = model.originalVertex[i].Sub(center).Length();
                        if (current > original * 1.05f)
                            outside++;
                    }
                }
                return outside / model.Vertex.Count;
            }
            return 0;
        }

        /// <summary>
        /// Repeats until at most 20% of vertices sit more than 5% outside their original radius.
        /// Each pass visits, in random order, every vertex beyond its original radius, moves it
        /// halfway back toward its original position and lightens its colour.
        /// </summary>
        public void Fix(int over, GameInstance.GameMode mode, float p)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            if (model != null && model.Vertex != null)
            {
                // GetOutside is recomputed after each full pass, so several passes may run before
                // the ratio drops to 0.2.
                while (GetOutside(over, mode) > 0.2f)
                {
                    Vector3D center = model.GetCenter();
                    List<int> candidates = new List<int>();
                    for (int i = 0; i < model.Vertex.Count; i++)
                    {
                        if (model.originalVertex != null && model.originalVertex.Count > i)
                        {
                            float current = model.Vertex[i].Sub(center).Length();
                            float original = model.originalVertex[i].Sub(center).Length();
                            // Candidates use the plain "beyond original" test, which is wider than
                            // GetOutside's 5% margin, so slightly bulged vertices are also pulled
                            // in.
                            if (current > original)
                                candidates.Add(i);
                        }
                    }

                    while (candidates.Count > 0)
                    {
                        // Only a processed vertex is removed from the candidate list. Every
                        // candidate was chosen because its current radius exceeds its original
                        // one, so each is processed when it is picked.
                        int pick = r.Next() % candidates.Count;
                        int v = candidates[pick];
                        if (model.originalVertex != null && model.originalVertex.Count > v)
                        {
                            float current = model.Vertex[v].Sub(center).Length();
                            float original = model.originalVertex[v].Sub(center).Length();
                            if (current > original)
                            {
                                // The midpoint of the original and current positions halves the
                                // offset. For example, a vertex at radius 1.2 with original 1.0
                                // moves to 1.1 if it lies along the same direction.
                                model.Vertex[v] = model.originalVertex[v].Add(model.Vertex[v]).Multiply(0.5f);
                                // Blends each channel a quarter of the way toward 1. For example,
                                // 0.5 becomes 0.625.
                                model.baseColour[v].Red = 0.25f + 0.75f * model.baseColour[v].Red;
                                model.baseColour[v].Green = 0.25f + 0.75f * model.baseColour[v].Green;
                                model.baseColour[v].Blue = 0.25f + 0.75f * model.baseColour[v].Blue;
                                candidates.RemoveAt(pick);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mean relative radial deviation over all vertices, measured from the current centre. For
        /// example, one vertex dented from 1.0 to 0.9 among ten undamaged ones gives 0.1 / 10 =
        /// 0.01.
        /// </summary>
        public float GetDamage(int over, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            if (model != null && model.Vertex != null)
            {
                Vector3D center = model.GetCenter();
                float damage = 0;
                for (int i = 0; i < model.Vertex.Count; i++)
                {
                    if (model.originalVertex != null && model.originalVertex.Count > i)
                    {
                        float current = model.Vertex[i].Sub(center).Length();
                        float original = model.originalVertex[i].Sub(center).Length();
                        // Dents and bulges both add, because the absolute difference is taken.
                        damage += Math.Abs(current - original) / original;
                    }
                }
                return damage / model.Vertex.Count;
            }
            return 0;
        }

        /// <summary>
        /// Dents the active mesh around vertex idx. It walks triangle neighbours out to `depth`
        /// rings and pushes each reached vertex inward along its original normal. The push fades
        /// linearly with ring distance and is limited so no vertex is dented by more than 10% of
        /// its original radius.
        /// </summary>
        public void PushBack(int idx, int depth, float pushBack, int over, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            // Each stack entry is a vertex index paired with its ring distance from idx. The walk
            // is depth-first, and the ring limit bounds it rather than the order.
            Stack<int[]> open = new Stack<int[]>();
            open.Push(new int[] { idx, 0 });
            List<int> visited = new List<int>();
            Vector3D center = model.GetCenter();
            while (open.Count > 0)
            {
                int[] current = open.Pop();
                try
                {
                    // A vertex is marked visited when popped, not when pushed. A vertex pushed
                    // from two neighbours before either is popped can therefore be processed once
                    // for each pop.
                    visited.Add(current[0]);
                    // Vertices at the depth limit take no push and add no neighbours. With depth 0
                    // nothing is changed.
                    if (current[1] >= depth)
                        continue;
                    // Scans every triangle for ones that contain the current vertex and queues
                    // that triangle's other two corners one ring further out.
                    for (int f = 0; f < model.Tris.Count; f++)
                    {
                        if (model.Tris[f][0] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][1]))
                                open.Push(new int[] { model.Tris[f][1], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][2]))
                                open.Push(new int[] { model.Tris[f][2], current[1] + 1 });
                        }
                        else if (model.Tris[f][1] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][0]))
                                open.Push(new int[] { model.Tris[f][0], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][2]))
                                open.Push(new int[] { model.Tris[f][2], current[1] + 1 });
                        }
                        else if (model.Tris[f][2] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][0]))
                                open.Push(new int[] { model.Tris[f][0], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][1]))
                                open.Push(new int[] { model.Tris[f][1], current[1] + 1 });
                        }
                    }

                    // Linear falloff by ring. For example, with depth 4, ring 0 gets 1, ring 2
                    // gets 0.5 and ring 3 gets 0.25.
                    float falloff = 1f - (float)current[1] / (float)depth;
                    int v = current[0];
                    float length = model.Vertex[v].Sub(center).Length();
                    float originalLength = model.originalVertex[v].Sub(center).Length();
                    float dent = Math.Abs(length - originalLength);
                    float limit = 0.1f;
                    // The push is applied only if it keeps the total dent below 10% of the
                    // original radius. For example, with original radius 1, existing dent 0.02,
                    // pushBack 0.05 and falloff 1, the total is 0.07, which is under 0.1, so the
                    // vertex moves by min(0.05, 0.08) / 2 = 0.025.
                    if (dent + falloff * pushBack < limit * originalLength)
                    {
                        // The applied amount is half of the allowed push, and Test matches halve
                        // it again.
                        float amount = Math.Min(falloff * pushBack, limit * originalLength - dent) / 2f;
                        if (mode == GameInstance.GameMode.Test)
                            amount *= 0.5f;
                        // Moving along the original direction from the centre keeps dents radial
                        // even after earlier pushes have shifted the vertex.
                        Vector3D normal = model.originalVertex[v].Sub(center).Normalize();
                        model.Vertex[v] = model.Vertex[v].Sub(normal.Multiply(amount));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Tints the active mesh around vertex idx with the same ring walk as PushBack. Each
        /// reached vertex's base colour is blended toward `colour` by ratio, scaled by the ring
        /// falloff.
        /// </summary>
        public void Discolour(int idx, int depth, float ratio, System.Drawing.Color colour, int over, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            Stack<int[]> open = new Stack<int[]>();
            open.Push(new int[] { idx, 0 });
            List<int> visited = new List<int>();
            while (open.Count > 0)
            {
                int[] current = open.Pop();
                visited.Add(current[0]);
                // Only vertices nearer than `depth` rings are tinted, so depth 0 leaves every
                // colour unchanged.
                if (current[1] < depth)
                {
                    for (int f = 0; f < model.Tris.Count; f++)
                    {
                        if (model.Tris[f][0] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][1]))
                                open.Push(new int[] { model.Tris[f][1], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][2]))
                                open.Push(new int[] { model.Tris[f][2], current[1] + 1 });
                        }
                        else if (model.Tris[f][1] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][0]))
                                open.Push(new int[] { model.Tris[f][0], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][2]))
                                open.Push(new int[] { model.Tris[f][2], current[1] + 1 });
                        }
                        else if (model.Tris[f][2] == current[0])
                        {
                            if (!visited.Contains(model.Tris[f][0]))
                                open.Push(new int[] { model.Tris[f][0], current[1] + 1 });
                            if (!visited.Contains(model.Tris[f][1]))
                                open.Push(new int[] { model.Tris[f][1], current[1] + 1 });
                        }
                    }

                    int v = current[0];
                    // For example, with ratio 0.4, depth 4 and ring 1, the blend amount is 0.4 ×
                    // 0.75 = 0.3.
                    float amount = ratio * (1f - (float)current[1] / (float)depth);
                    // Colour bytes are divided by 256, so a channel of 255 maps to about 0.996
                    // rather than 1.
                    model.baseColour[v].Red = model.baseColour[v].Red * (1f - amount) + colour.R / 256f * amount;
                    model.baseColour[v].Green = model.baseColour[v].Green * (1f - amount) + colour.G / 256f * amount;
                    model.baseColour[v].Blue = model.baseColour[v].Blue * (1f - amount) + colour.B / 256f * amount;
                }
            }
        }

        /// <summary>
        /// Returns the index of the transformed vertex nearest to p, or -1 when the transform list
        /// is empty. The index can then be passed to PushBack or Discolour.
        /// </summary>
        public int FindClosestVertex(Vector3D p, int over, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            // Originals are backed up first, so the damage methods have a reference even for a
            // mesh that skipped CreateModel's Backup.
            if (model.originalVertex == null)
                model.Backup();

            float lowest = float.MaxValue;
            int closest = -1;
            // Searches the transformed positions, so p must be given in the same space as the
            // rendered mesh, not in mesh-local coordinates.
            for (int i = 0; i < model.transform.Count; i++)
            {
                float d = model.transform[i].Sub(p).Length();
                if (d < lowest)
                {
                    lowest = d;
                    closest = i;
                }
            }
            return closest;
        }

        public float Direction
        {
            get { return direction; }
        }

        public float Distance
        {
            get { return distance; }
            set { distance = value; }
        }

        /// <summary>
        /// Converts the XY velocity heading to degrees in 0–360. For example, velocity (0, 1) gives
        /// atan2 of π/2, which becomes 90, and (0, -1) gives -π/2, which is shifted to 3π/2 and
        /// becomes 270.
        /// </summary>
        public void CalculateDirection()
        {
            direction = (float)Math.Atan2(velocity.Y, velocity.X);
            if (direction < 0)
                direction += (float)(Math.PI * 2.0);
            direction = (float)(direction / (Math.PI * 2.0) * 360.0);
        }

        /// <summary>
        /// Setting a description also switches the sprite sheet to the one it names.
        /// </summary>
        public BallDescription Description
        {
            get { return description; }
            set
            {
                description = value;
                sheet = description.Spritesheet;
            }
        }

        /// <summary>
        /// Aims the velocity straight at `end` with speed `factor` per unit ratio and remembers a
        /// copy of the target. For example, from (0, 0, 0) to (3, 4, 0) with factor 10, the
        /// velocity is (6, 8, 0).
        /// </summary>
        public void MoveTo(Vector3D end, float factor)
        {
            target = end.Copy();
            velocity = end.Sub(ar).Normalize().Multiply(factor);
        }

        /// <summary>
        /// Gives the same result as MoveTo: a normalised direction to `end` scaled by factor, with
        /// a copy kept as the target.
        /// </summary>
        public void ThrowTo(Vector3D end, float factor)
        {
            target = end.Copy();
            velocity = end.Sub(ar);
            velocity = velocity.Normalize().Multiply(factor);
        }

        public bool Land
        {
            get { return lastLand; }
            set { lastLand = value; }
        }

        public float Angle
        {
            get { return lastAngle; }
            set { lastAngle = value; }
        }

        public bool Thrown
        {
            get { return thrown; }
            set { thrown = value; }
        }

        public bool Bounced
        {
            get { return bounced; }
            set { bounced = value; }
        }

        /// <summary>
        /// Lazily creates the shared ball. The setter lets the game swap in another ball, and every
        /// prediction method then copies the new one.
        /// </summary>
        public static Ball Instance
        {
            get
            {
                if (ballInstance == null)
                    ballInstance = new Ball();
                return ballInstance;
            }
            set { ballInstance = value; }
        }

        public bool Recording
        {
            get { return recording; }
            set { recording = value; }
        }

        public List<Vector3D> Path
        {
            get { return path; }
            set { path = value; }
        }

        public List<Vector3D> BowlPath
        {
            get { return bowlPath; }
        }

        public int HeldBy
        {
            get;
            set;
        }

        /// <summary>
        /// Every state change stops path recording. Hit starts a fresh path with recording on and
        /// clears history, and Bowled starts a fresh bowl path.
        /// </summary>
        public BallState State
        {
            get { return state; }
            set
            {
                state = value;
                recording = false;
                if (value == BallState.Hit)
                {
                    path = new List<Vector3D>();
                    recording = true;
                    history.Clear();
                }
                if (value == BallState.Bowled)
                    bowlPath = new List<Vector3D>();
            }
        }

        public BallType Type
        {
            get { return type; }
            set { type = value; }
        }

        public BallSubType SubType
        {
            get { return subType; }
            set { subType = value; }
        }

        public Vector3D Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public float BackSpin
        {
            get { return backSpin; }
            set { backSpin = value; }
        }

        public float SideSpin
        {
            get { return sideSpin; }
            set { sideSpin = value; }
        }

        public Vector3D BackSpinVelocity
        {
            get { return backSpinVector; }
            set { backSpinVector = value; }
        }

        public Vector3D SideSpinVelocity
        {
            get { return sideSpinVector; }
            set { sideSpinVector = value; }
        }

        /// <summary>
        /// Sets the delivery state directly, without the side effects of the State setter. The spin
        /// vectors are stored by reference, not copied.
        /// </summary>
        public void SetParameters(BallState s, BallType t, Vector3D v, float bs, float ss, Vector3D bsv, Vector3D ssv)
        {
            state = s;
            type = t;
            velocity = v;
            backSpin = bs;
            sideSpin = ss;
            backSpinVector = bsv;
            sideSpinVector = ssv;
        }

        /// <summary>
        /// Steps a copy of the shared ball until it leaves 99.5% of the boundary ellipse around the
        /// pitch centre or slows to 0.01. It returns that position with Z replaced by the number of
        /// steps taken.
        /// </summary>
        public Vector3D FindBoundaryPosition(float ratio)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            // Every prediction from here on copies Instance, so the result is the same whichever
            // Ball the method is called on.
            Ball fBall = Instance.Copy();
            // The ellipse is centred on the middle of the pitch rectangle, with the field's
            // boundary radii shrunk by 0.5%.
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.995f, Field.Instance.BoundaryRadiusH * 0.995f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 0.01f)
            {
                steps++;
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
            }
            fBall.Position.Z = steps;
            return fBall.Position;
        }

        /// <summary>
        /// Same walk as FindBoundaryPosition, but it stops once speed drops to 1 and leaves Z as
        /// the copy's real height.
        /// </summary>
        public Vector3D FindStopPosition(float ratio)
        {
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.995f, Field.Instance.BoundaryRadiusH * 0.995f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 1f)
            {
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
            }
            return fBall.Position;
        }

        /// <summary>
        /// Distance from p to the segment a–b, not the infinite line. Points beyond either end
        /// measure to that endpoint. For example, with a = (0, 0), b = (10, 0) and p = (5, 3), t is
        /// 0.5 and the distance is 3.
        /// </summary>
        public float DistancePointToLine(Vector3D a, Vector3D b, Vector3D p)
        {
            Vector3D line = b.Sub(a);
            Vector3D toPoint = p.Sub(a);
            float c1 = Vector3D.Dot(toPoint, line);
            // The projection falls before a, so the nearest point is a itself.
            if (c1 <= 0)
                return p.Sub(a).Length();

            float c2 = Vector3D.Dot(line, line);
            // The projection falls past b, so the nearest point is b.
            if (c2 <= c1)
                return p.Sub(b).Length();

            float t = c1 / c2;
            Vector3D closest = a.Add(line.Multiply(t));
            return p.Sub(closest).Length();
        }

        /// <summary>
        /// Intersects segment a–b with segment p–q in the XY plane. It returns null when either
        /// segment lies entirely on one side of the other's line. An endpoint lying exactly on the
        /// other line counts as crossing.
        /// </summary>
        public Vector3D LinesIntersect(Vector3D a, Vector3D b, Vector3D p, Vector3D q)
        {
            float a1 = b.Y - a.Y;
            float b1 = a.X - b.X;
            float c1 = b.X * a.Y - a.X * b.Y;

            float r3 = a1 * p.X + b1 * p.Y + c1;
            float r4 = a1 * q.X + b1 * q.Y + c1;
            // The signs of r3 and r4 show which side of line a–b each of p and q lies on. Equal
            // non-zero signs mean p–q does not reach that line.
            if (r3 != 0 && r4 != 0 && Math.Sign(r3) == Math.Sign(r4))
                return null;

            float a2 = q.Y - p.Y;
            float b2 = p.X - q.X;
            float c2 = q.X * p.Y - p.X * q.Y;

            float r1 = a2 * a.X + b2 * a.Y + c2;
            float r2 = a2 * b.X + b2 * b.Y + c2;
            if (r1 != 0 && r2 != 0 && Math.Sign(r1) == Math.Sign(r2))
                return null;

            // With parallel segments denom is 0, and the division below is then a float division
            // by zero.
            float denom = a1 * b2 - a2 * b1;
            // Half of |denom| is added away from zero before dividing. On floats this moves each
            // coordinate half a unit further from zero, so num 3 with denom 2 gives 2 rather than
            // 1.5.
            float offset = denom < 0 ? -denom / 2 : denom / 2;

            float num = b1 * c2 - b2 * c1;
            Vector3D intersection = new Vector3D();
            intersection.X = (num < 0 ? num - offset : num + offset) / denom;
            num = a2 * c1 - a1 * c2;
            intersection.Y = (num < 0 ? num - offset : num + offset) / denom;
            return intersection;
        }

        /// <summary>
        /// Two phases. First the shared ball is stepped until it is as far from pp as p is, and
        /// that point is kept as a fallback. Then it is re-run until its boundary-normalised
        /// distance from pp exceeds p's. The result is the position just before that crossing, with
        /// W set to the step count of the second run.
        /// </summary>
        public Vector3D FindPassLinePosition2(float ratio, Vector3D p, Vector3D pp, float dx, float dy, float d)
        {
            int steps = 0;
            Ball fBall = Instance.Copy();
            // Plain Euclidean distance is used in this phase, so the fallback point can differ
            // from the elliptical crossing found below.
            while (fBall.Position.Sub(pp).Length() < p.Sub(pp).Length() && fBall.Velocity.Length() > 0.1f)
            {
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
            }
            Vector3D pass = fBall.Position.Copy();

            fBall = Instance.Copy();
            Vector3D result = pass;
            // Offsets are divided by the boundary radii, so distances are compared in
            // ellipse-normalised units. For example, a point halfway to the boundary along either
            // axis has distance 0.5.
            float px = (p.X - pp.X) / Field.Instance.BoundaryRadiusW;
            float py = (p.Y - pp.Y) / Field.Instance.BoundaryRadiusH;
            float pd = (float)Math.Sqrt(px * px + py * py);
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.985f, Field.Instance.BoundaryRadiusH * 0.985f, pp.X, pp.Y) && fBall.Velocity.Length() > 0.01f)
            {
                steps++;
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                float bx = (fBall.Position.X - pp.X) / Field.Instance.BoundaryRadiusW;
                float by = (fBall.Position.Y - pp.Y) / Field.Instance.BoundaryRadiusH;
                float bd = (float)Math.Sqrt(bx * bx + by * by);
                // The previous position is returned so the point still lies within p's normalised
                // distance.
                if (bd > pd)
                {
                    result = fBall.PreviousPosition.Copy();
                    break;
                }
            }
            // If no crossing happens, the first-phase point is returned with W set to the steps
            // taken before the ball left 98.5% of the ellipse or stopped.
            if (result != null)
                result.W = steps;
            return result;
        }

        /// <summary>
        /// Finds where the shared ball first becomes farther from p than it was at the start. It
        /// returns the position one step earlier, with Z set to the step count, or null if the ball
        /// leaves 99.5% of the boundary or slows to 0.01 first.
        /// </summary>
        public Vector3D FindPassPosition(float ratio, Vector3D p)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            Vector3D pass = null;
            float start = p.Sub(fBall.Position).Length();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.995f, Field.Instance.BoundaryRadiusH * 0.995f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 0.01f)
            {
                steps++;
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                float d = p.Sub(fBall.Position).Length();
                // The comparison is against the starting distance, not the previous step's, so a
                // ball moving away from p from the outset stops after one step.
                if (d > start)
                {
                    pass = fBall.PreviousPosition.Copy();
                    break;
                }
            }
            if (pass != null)
                pass.Z = steps;
            return pass;
        }

        /// <summary>
        /// Returns the first stepped position at or below Y = p.Y, with W set to the step count. It
        /// returns null if the ball leaves 99.5% of the boundary or slows to 0.1 first.
        /// </summary>
        public Vector3D FindPassPositionY(float ratio, Vector3D p)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            Vector3D pass = null;
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.995f, Field.Instance.BoundaryRadiusH * 0.995f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 0.1f)
            {
                steps++;
                fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.Y <= p.Y)
                {
                    pass = fBall.Position.Copy();
                    break;
                }
            }
            if (pass != null)
                pass.W = steps;
            return pass;
        }

        /// <summary>
        /// Steps the shared ball with the given over until it drops to height 0.1, slows to 1, or
        /// leaves the boundary ellipse or a box of 95% of its radii. It returns that position with
        /// Z replaced by the steps taken.
        /// </summary>
        public Vector3D FindBouncePosition(float ratio, int over)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            // The box test also stops the walk near the ellipse's four extremes, where the full
            // ellipse would still let the ball continue.
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, boardCenter.X, boardCenter.Y) && Math.Abs(fBall.Position.X - boardCenter.X) < Field.Instance.BoundaryRadiusW * 0.95f && Math.Abs(fBall.Position.Y - boardCenter.Y) < Field.Instance.BoundaryRadiusH * 0.95f && fBall.Velocity.Length() > 1f)
            {
                steps++;
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.Z <= 0.1f)
                    break;
            }
            fBall.Position.Z = steps;
            return fBall.Position;
        }

        /// <summary>
        /// Stops at the first step where the ball is below height 5, or when it leaves 98.75% of
        /// the boundary or slows to 1. The position keeps its real Z, and W holds the steps.
        /// </summary>
        public Vector3D FindCatchPosition(float ratio, int over)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.9875f, Field.Instance.BoundaryRadiusH * 0.9875f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 1f)
            {
                steps++;
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.Z < 5f)
                    break;
            }
            fBall.Position.W = steps;
            return fBall.Position;
        }

        /// <summary>
        /// Like FindCatchPosition, but the ball must also have come within 8 units past y, meaning
        /// Y ≤ y + 8. It uses the full ellipse and 95% box limits of FindBouncePosition.
        /// </summary>
        public Vector3D FindSlipCatchPosition(float y, float ratio, int over)
        {
            int steps = 0;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, boardCenter.X, boardCenter.Y) && Math.Abs(fBall.Position.X - boardCenter.X) < Field.Instance.BoundaryRadiusW * 0.95f && Math.Abs(fBall.Position.Y - boardCenter.Y) < Field.Instance.BoundaryRadiusH * 0.95f && fBall.Velocity.Length() > 1f)
            {
                steps++;
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.Z < 5f && fBall.Position.Y <= y + 8f)
                    break;
            }
            fBall.Position.W = steps;
            return fBall.Position;
        }

        /// <summary>
        /// The box is given as [minimum corner, maximum corner] in XY. Returns true as soon as a
        /// stepped position lies inside it, height ignored.
        /// </summary>
        public bool WillCatch(Vector3D[] box, float ratio, int over)
        {
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            bool caught = false;
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW, Field.Instance.BoundaryRadiusH, boardCenter.X, boardCenter.Y) && Math.Abs(fBall.Position.X - boardCenter.X) < Field.Instance.BoundaryRadiusW * 0.95f && Math.Abs(fBall.Position.Y - boardCenter.Y) < Field.Instance.BoundaryRadiusH * 0.95f && fBall.Velocity.Length() > 1f)
            {
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.X >= box[0].X && fBall.Position.X <= box[1].X && fBall.Position.Y >= box[0].Y && fBall.Position.Y <= box[1].Y)
                {
                    caught = true;
                    break;
                }
                // Once the ball's Y has reached the box's lower edge without entering, it cannot
                // come back in on this path, so the walk ends with false.
                if (fBall.Position.Y <= box[0].Y)
                    break;
            }
            return caught;
        }

        /// <summary>
        /// Returns true if any stepped position falls inside any of the XY boxes before the ball
        /// leaves half the boundary radii or slows to 1.
        /// </summary>
        public bool WillField(List<Vector3D[]> box, float ratio, int over)
        {
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.5f, Field.Instance.BoundaryRadiusH * 0.5f, boardCenter.X, boardCenter.Y) && fBall.Velocity.Length() > 1f)
            {
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);
                for (int i = 0; i < box.Count; i++)
                {
                    if (fBall.Position.X >= box[i][0].X && fBall.Position.X <= box[i][1].X && fBall.Position.Y >= box[i][0].Y && fBall.Position.Y <= box[i][1].Y)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs a throwaway forward simulation of the shared ball until its speed falls to 0.1. It
        /// does so only when history is null.
        /// </summary>
        public void GenerateHistory(float ratio)
        {
            if (history == null)
            {
                Ball fBall = Instance.Copy();
                while (fBall.Velocity.Length() > 0.1f)
                    fBall.Update(false, ratio, 1, PlayerDescription.HandType.Right, new Vector3D(), false, false, 0, GameInstance.GameMode.None);
            }
        }

        /// <summary>
        /// Predicts where the shared ball reaches the keeper's Y line. Y is clamped to kp.Y and Z
        /// to the ground. There is no boundary limit, so the walk ends only on crossing kp.Y or
        /// slowing to 0.01.
        /// </summary>
        public Vector3D FindKeeperPosition(float ratio, Vector3D kp, int over)
        {
            Ball fBall = Instance.Copy();
            while (fBall.Velocity.Length() > 0.01f)
            {
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, new Vector3D(), false, false, 0, GameInstance.GameMode.None);
                if (fBall.Position.Y < kp.Y)
                    break;
            }
            // A ball that stopped short of the keeper is projected onto kp.Y, so the result always
            // lies on that line.
            if (fBall.Position.Y > kp.Y)
                fBall.Position.Y = kp.Y;
            fBall.Position.Z = 0;
            return fBall.Position;
        }

        /// <summary>
        /// Test-mode twin of FindKeeperPosition, stepping with UpdateTest and the match day.
        /// </summary>
        public Vector3D FindKeeperPositionTest(float ratio, Vector3D kp, int over, int day)
        {
            Ball fBall = Instance.Copy();
            while (fBall.Velocity.Length() > 0.01f)
            {
                fBall.UpdateTest(false, ratio, over, day, PlayerDescription.HandType.Right, new Vector3D(), false, false, 0);
                if (fBall.Position.Y < kp.Y)
                    break;
            }
            if (fBall.Position.Y > kp.Y)
                fBall.Position.Y = kp.Y;
            fBall.Position.Z = 0;
            return fBall.Position;
        }

        public LineState LastLine2
        {
            get { return lastLine2; }
            set { lastLine2 = value; }
        }

        public LineState LastLine
        {
            get { return lastLine; }
            set { lastLine = value; }
        }

        public LengthState LastLength
        {
            get { return lastLength; }
            set { lastLength = value; }
        }

        public Vector3D PreviousPosition
        {
            get { return prevPosition; }
        }

        /// <summary>
        /// Standard ellipse test in XY about centre (ex, ey). For example, with w 100 and h 50, the
        /// point (60, 30) from the centre gives 0.36 + 0.36 = 0.72, so it is inside.
        /// </summary>
        public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
        {
            float x = px - ex, y = py - ey;
            return ((x * x) / (w * w) + (y * y) / (h * h)) <= 1;
        }

        //version of epsilon calculation
        private bool nearlyEqual(float a, float b)
        {
            // Absolute tolerance of 0.0001, independent of the size of the values.
            return (Math.Abs(a - b) < 0.0001f);
        }

        /// <summary>
        /// Tells which side of the directed line a→b the point p lies on, in XY. It returns 1 for
        /// the left side, -1 for the right and 0 on the line. For example, with a = (0, 0), b = (1,
        /// 1) and p = (0, 1), the point is above y = x, so the result is 1.
        /// </summary>
        public int FindSide(Vector3D p, Vector3D a, Vector3D b)
        {
            float X = a.X, Y = a.Y, x = b.X, y = b.Y, x1 = p.X, y1 = p.Y;

            // Vertical and horizontal lines are handled separately so the slope below never
            // divides by a near-zero X difference.
            if (nearlyEqual(x - X, 0))
            {
                if (x1 < x)
                {
                    return y > Y ? 1 : -1;
                }
                else if (x1 > x)
                {
                    return y > Y ? -1 : 1;
                }
                else
                    return 0;
            }
            else if (nearlyEqual(y - Y, 0))
            {
                if (y1 < y)
                {
                    return x > X ? -1 : 1;
                }
                else if (y1 > y)
                {
                    return x > X ? 1 : -1;
                }
                else
                    return 0;
            }
            else
            {
                // General case: compare p's Y with the line's Y at p's X, then flip the sign when
                // the line runs toward decreasing X.
                double m = (y - Y) / (x - X);
                double c = Y - X * m;
                double Y1 = m * x1 + c;
                if (m != 0)
                {
                    if (y1 > Y1)
                    {
                        return x > X ? 1 : -1;
                    }
                    else if (y1 < Y1)
                    {
                        return x > X ? -1 : 1;
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Chooses which fielder should go for the ball and where. The result's XY is an offset
        /// meeting point, Z is the chosen fielder's index from idx, and the result is null only if
        /// no fielder qualifies. fp, spd, idx and, when given, fn are parallel per-fielder lists.
        /// </summary>
        public Vector3D FindBestPosition(float ratio, int over, Vector3D bp, List<Vector3D> fp, List<float> spd, List<float> height, List<int> idx, bool fallback, List<string> fn)
        {
            int cnt = 0;
            float lowest = float.MaxValue;
            Vector3D best = null;
            Vector3D boardCenter = Pitch.Instance.Position.Copy();
            boardCenter.X += PitchDescription.PITCH_WIDTH / 2;
            boardCenter.Y += PitchDescription.PITCH_LENGTH / 2;
            Ball fBall = Instance.Copy();

            // If the ball is at rest or nearly so, no flight is simulated. The fielder who can
            // reach it soonest, at distance / (speed × ratio), wins, and the spot is offset by
            // (-8, -26) with W set to 0.
            if (Instance.State == BallState.AtRest || Instance.Velocity.Length() < 0.1f)
            {
                float z = fBall.Position.Z;
                fBall.Position.Z = 0.0f;
                for (int i = 0; i < fp.Count; i++)
                {
                    float d = fBall.Position.Sub(fp[i]).Length();
                    // For example, at distance 60 with speed 2 and ratio 1, the time is 30 steps.
                    // The `best == null` test guarantees the first fielder is taken even if the
                    // time is infinite.
                    float time = d / (spd[i] * ratio);
                    if (time <= lowest || best == null)
                    {
                        Vector3D pos = fBall.Position.Copy();
                        pos.X -= 8;
                        pos.Y -= 26;
                        pos.Z = idx[i];
                        pos.W = 0;

                        lowest = time;

                        best = pos;
                    }
                }
                fBall.Position.Z = z;
                
                if (best != null) 
                    return best;
            }

            // Walks the live flight inside 98% of the boundary. cnt counts the steps so far and
            // gives each fielder the same number of running steps to check whether they can meet
            // the ball there.
            fBall = Instance.Copy();
            while (IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.98f, Field.Instance.BoundaryRadiusH * 0.98f, boardCenter.X, boardCenter.Y))
            {
                fBall.Update(false, ratio, over, PlayerDescription.HandType.Right, Vector3D.Zero, false, false, 0, GameInstance.GameMode.None);

                float z = fBall.Position.Z;
                // Only points at height 8 or below are considered reachable. Higher points just
                // advance cnt.
                if (fBall.Position.Z <= 8)
                {
                    // The ball point is shifted by (-8, -16) and grounded while fielders are
                    // tested, then restored after the fielder loop.
                    fBall.Position.X -= 8;
                    fBall.Position.Y -= 16;
                    fBall.Position.Z = 0;
                    for (int i = 0; i < fp.Count; i++)
                    {
                        // Each fielder runs in a straight line toward the ball point at spd ×
                        // ratio per step. The direction is normalised from the XY offset.
                        float x2 = fp[i].X, y2 = fp[i].Y;
                        float dx = fBall.Position.X - x2, dy = fBall.Position.Y - y2;
                        float dL = (float)Math.Sqrt(dx * dx + dy * dy);
                        dx /= dL;
                        dy /= dL;
                        dx *= ratio * spd[i];
                        dy *= ratio * spd[i];

                        bool intersect = false;
                        float time = 0;
                        int side = 0;
                        float lsX = 0, lsY = 0, sX = 0, sY = 0;
                        int newSide = 0;
                        // Steps the fielder up to cnt + 1 times, counting the steps in `time`. The
                        // fielder meets the ball if they pass it or if the ball point falls in
                        // their body box.
                        for (int j = 0; j <= cnt; j++)
                        {
                            tfp.X = x2;
                            tfp.Y = y2;
                            // The side is that of the live ball relative to the line from the
                            // predicted point to the fielder's stepped position. A change of this
                            // side, or of the sign of the fielder-to-ball X or Y offset, means the
                            // fielder has crossed the ball's position.
                            newSide = FindSide(Instance.Position, fBall.Position, tfp);
                            sX = (float)Math.Sign(x2 - fBall.Position.X);
                            sY = (float)Math.Sign(y2 - fBall.Position.Y);
                            if (j > 0)
                            {
                                if (newSide != side || sX != lsX || sY != lsY)
                                {
                                    intersect = true;
                                    break;
                                }
                            }
                            lsX = sX;
                            lsY = sY;
                            side = newSide;

                            x2 += dx;
                            y2 += dy;
                            // The body box is 20 wide and 36 deep from the fielder's stepped
                            // position.
                            if (fBall.Position.X >= x2 && fBall.Position.X <= x2 + 20 && fBall.Position.Y >= y2 && fBall.Position.Y <= y2 + 36)
                            {
                                intersect = true;
                                break;
                            }

                            time++;
                        }

                        // A fielder whose name contains "slip" is ignored while the ball is beyond
                        // them in Y and still moving faster than 2.5.
                        if (fn != null && fn[i].IndexOf("slip") != -1 && fBall.Position.Y > fp[i].Y && fBall.Velocity.Length() > 2.5f)
                        {
                        }
                        else
                        {
                            if (intersect)
                            {
                                // The fielder with index 9 only counts while the point lies within
                                // half the boundary radii of the pitch centre.
                                if (idx[i] == 9)
                                {
                                    if (!IsPointInsideEllipse(fBall.Position.X, fBall.Position.Y, Field.Instance.BoundaryRadiusW * 0.5f, Field.Instance.BoundaryRadiusH * 0.5f, boardCenter.X, boardCenter.Y))
                                        intersect = false;
                                }
                            }

                            // The first fielder in list order that meets the ball sooner than any
                            // earlier pick wins, and the loop over fielders stops there.
                            if (intersect && time < lowest)
                            {
                                lowest = time;
                                best = fBall.Position.Copy();
                                best.Z = idx[i];
                                break;
                            }
                        }
                    }
                    fBall.Position.X += 8;
                    fBall.Position.Y += 16;
                    fBall.Position.Z = z;

                    // The walk ends at the first flight point where some fielder qualifies, or
                    // once the copy has almost stopped.
                    if (best != null || fBall.Velocity.Length() <= 0.1f)
                        break;
                }
                cnt++;
            }

            // No fielder meets the flight, so the ball's final point is scored by reach time for
            // each fielder nearer than every earlier one. The winner's spot is offset by (-8,
            // -16).
            if (best == null)
            {
                fBall.Position.Z = 0;
                float dist = float.MaxValue;
                for (int i = 0; i < fp.Count; i++)
                {
                    float d = fBall.Position.Sub(fp[i]).Length();
                    if (d < dist)
                    {
                        dist = d;

                        float time = dist / (spd[i] * ratio);
                        if (best == null || time < lowest)
                        {
                            if (fBall.Position.Z < 8)
                            {
                                best = fBall.Position.Copy();
                                best.Y -= 16;
                                best.X -= 8;
                                best.Z = idx[i];

                                lowest = time;
                            }
                        }
                    }
                }

                if (best != null)
                    return best;
            }

            return best;
        }

        /// <summary>
        /// Steps a copy of this ball, not the shared one, with the given hand. It stops once the
        /// ball reaches y, is no longer moving toward lower Y, or slows to 0.1. W holds the steps
        /// taken.
        /// </summary>
        public Vector3D FindPassPosition(float ratio, float over, PlayerDescription.HandType hand, float y)
        {
            Ball ball = this.Copy();
            int time = 0;

            Vector3D w = new Vector3D();

            while (ball.Position.Y > y && ball.Velocity.Length() > 0.1f && ball.Velocity.Y < 0)
            {
                ball.Update(false, ratio, over, hand, w, false, false, 0, GameInstance.GameMode.None);
                time++;
            }
            ball.Position.W = time;
            return ball.Position;
        }

        /// <summary>
        /// Test-mode variant that does not require negative Y velocity, shifts the result 8 left
        /// and does not record a step count.
        /// </summary>
        public Vector3D FindPassPositionTest(float ratio, float over, int day, PlayerDescription.HandType hand, float y)
        {
            Ball ball = this.Copy();

            Vector3D w = new Vector3D();

            while (ball.Position.Y > y && ball.Velocity.Length() > 0.1f)
            {
                ball.UpdateTest(false, ratio, over, day, hand, w, false, false, 0);
            }
            ball.Position.X -= 8;
            return ball.Position;
        }

        /// <summary>
        /// Gravity multiplier for spin deliveries. The first two terms reduce to min(2.5, speed /
        /// 20), then 1.125 is added along with the special bonus, the sum is floored at 2 and
        /// scaled by 0.75. For example, speed 40, special 15 and skill 50 give (2 + 1.125 + 0.5 ×
        /// 2) × 0.75 ≈ 3.09.
        /// </summary>
        public float CalculateDip()
        {
            return Math.Max(2, 2.5f - (2.5f - Math.Min(2.5f, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed / 20f)) + 1.125f + Math.Min(1, PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial / 30f) * (1.5f + PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f)) * 0.75f;
        }

        /// <summary>
        /// Gravity-only step with no swing, bounce or trail. Spin deliveries still in flight before
        /// a bounce use gravity scaled by the dip factor.
        /// </summary>
        public void FakeUpdate(float ratio)
        {
            if (state != BallState.Hit && !Bounced && (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin))
            {
                float dip = CalculateDip();
                this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.00982f * dip).Multiply(ratio));
            }
            else
                this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.00982f).Multiply(ratio));

            this.Position = this.Position.Add(velocity.Multiply(ratio));
        }

        public void ClearTrail()
        {
            trail.Clear();
        }

        /// <summary>
        /// When filled, Update places the ball along these points by elapsed ratio instead of by
        /// its integrated velocity. preRatio is the ratio spacing between points.
        /// </summary>
        private List<Vector3D> pre = new List<Vector3D>();
        private float preRatio = -1;

        public void ClearPre()
        {
            pre.Clear();
        }

        public void Calculate(float ratio, float over, PlayerDescription.HandType hand, Vector3D a2, bool doSplash, bool flip, float cloudCover)
        {
        }

        /// <summary>
        /// Advances the ball one step of size ratio. In order it records the previous position,
        /// trail and paths; turns the render angles; applies air forces while above height 0.2;
        /// moves; resolves any landing on the pitch or outfield; and settles the ball at rest when
        /// slow and low. The a2 XY is the reference for line classification, and flip reverses the
        /// wind.
        /// </summary>
        public void Update(bool sim, float ratio, float over, PlayerDescription.HandType hand, Vector3D a2, bool doSplash, bool flip, float cloudCover, GameInstance.GameMode mode)
        {
            // A held ball is frozen completely. Even the previous position and lastUpdate are left
            // as they were.
            if (state == BallState.Held)
                return;

            // The previous position must be taken before moving, because the touchdown test
            // compares the old and new heights.
            prevPosition = this.Position.Copy();
            // Only the live ball feeds the trail and paths, so prediction copies stepping through
            // Update leave them untouched.
            if (this == Ball.Instance)
                trail.Add(this.Position.Copy());

            if (this == Ball.Instance && recording && velocity.Length() > 1)
            {
                path.Add(this.Position.Copy());
            }
            // Bowl-path points are collected only while the ball is over the pitch rectangle.
            if (this == Ball.Instance && state == BallState.Bowled && ar.X >= Pitch.Instance.Position.X && ar.X <= Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH && ar.Y >= Pitch.Instance.Position.Y && ar.Y <= Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH)
            {
                if (bowlPath == null) 
                    bowlPath = new List<Vector3D>();
                bowlPath.Add(ar.Copy());
            }

            // After each step the trail holds at most the last four positions.
            while (trail.Count > 4)
                trail.RemoveAt(0);

            if (state != BallState.AtRest && state != BallState.None)
            {
                // Each angle advances by its rate × ratio and is wrapped by one turn. Rates stay
                // small enough that one correction is enough.
                angle += angleInc * ratio;
                if (angle > Math.PI * 2.0)
                    angle -= (float)(Math.PI * 2.0f);
                if (angle < 0.0)
                    angle += (float)(Math.PI * 2.0f);

                angle2 += angleInc2 * ratio;
                if (angle2 > Math.PI * 2.0)
                    angle2 -= (float)(Math.PI * 2.0f);
                if (angle2 < 0.0)
                    angle2 += (float)(Math.PI * 2.0f);

                angle3 += angleInc3 * ratio;
                if (angle3 > Math.PI * 2.0f)
                    angle3 -= (float)(Math.PI * 2.0f);
                if (angle3 < 0.0)
                    angle3 += (float)(Math.PI * 2.0f);

                Vector3D vel = this.Velocity.Copy();

                float pr = 1.0f;
                // This is the steepest allowed downward speed. For spin deliveries it is scaled by
                // the dip, so a dip of 2.7 allows -5.4.
                float minVz = -2.0f;
                float vpVz = Velocity.Z;

                // Air forces apply only above height 0.2. Lower balls are treated as at or on the
                // ground.
                if (Position.Z > 0.2f)
                {
                    // Unbounced spin deliveries get gravity scaled by the dip, and hit or thrown
                    // balls get a stronger constant. Other cases, such as a pace delivery still in
                    // flight, get no gravity term in this block.
                    if (state != BallState.Hit && !Bounced && (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin))
                    {
                        float dip = CalculateDip();
                        minVz *= dip;
                        this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.00982f * dip).Multiply(ratio));
                    }
                    else if (state == BallState.Hit || state == BallState.Thrown)
                        this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.012275f).Multiply(ratio));
                    // Swing applies to non-spin bowler types on a bowled, unthrown, unbounced ball
                    // below height 20.
                    if (!thrown && Position.Z < 20 && State != BallState.Hit && !bounced && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToUpper().IndexOf("SPIN") == -1)
                    {
                        // For example, at temperature 25 the base factor is 1, and at 20 it is
                        // 1.25. In simulated play it also fades with the over, down to a floor of
                        // 0.25 for over 15 onward.
                        float swingP = sim ? Math.Max(0.25f, ((20 - over) / 20f)) / (Pitch.Instance.Description.Temperature / 25f) : 1f / (Pitch.Instance.Description.Temperature / 25f);
                        // Raising to (1 − cloud cover) pulls the factor toward 1, and full cloud
                        // cover gives exactly 1.
                        swingP = (float)Math.Pow(swingP, 1f - cloudCover);

                        // Scaled by the pitch's swing, 0.9 and the remaining ball condition. For
                        // example, a damage score of 40 keeps 60%. The result is capped at 1 and
                        // then halved.
                        swingP *= Pitch.Instance.Description.Swing * 0.9f * (1f - (Instance.GetConvertedDamage((int)over, mode) / 100f));
                        if (swingP > 1f)
                            swingP = 1f;
                        swingP *= 0.5f;

                        // cY is 26 units down the pitch from its start. Swing power peaks when the
                        // ball is level with it.
                        int cY = (int)(Pitch.Instance.Position.Y + 26f);
                        int bY = (int)(Position.Y);

                        // p is 1 minus the Y gap as a share of pitch length. The next two lines
                        // make it p² × p = p³, so half a pitch length away gives 0.125, which is
                        // then scaled by speed / 5.
                        float power = 1 - Math.Min(1.0f, (float)Math.Abs(cY - bY) / PitchDescription.PITCH_LENGTH);
                        power *= power;
                        power *= (float)Math.Pow(power, 0.5f);
                        power *= velocity.Length() / 5f;
                        // The Magnus force from backspin about backSpinVector is added, weighted
                        // by this power and the swing factor.
                        this.Velocity = this.Velocity.Add(Physics.Physics.ApplyMagnus(Velocity, backSpinVector, 2.3f / 1000f, description.Radius, this.backSpin * power, 0.15f).Multiply(ratio * swingP));
                    }
                    // Spin bowlers also drift sideways before the bounce.
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                    {
                        if (!Bounced)
                        {
                            float swingD = 0.0f;
                            // Drift direction: a right-handed bowler's leg spin drifts +X and off
                            // spin −X, and a left-handed bowler's is reversed. Other delivery
                            // types do not drift.
                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right)
                            {
                                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
                                    swingD = 1;
                                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
                                    swingD = -1;
                            }
                            else
                            {
                                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
                                    swingD = -1;
                                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
                                    swingD = 1;
                            }
                            // For example, a side spin of 20 gives power 0.15, so the X push is
                            // 0.15² × 0.1 = 0.00225 per unit ratio before the speed factor.
                            float power = Math.Min(1f, this.sideSpin / 20f) * 0.15f;

                            // The factor is 1 at speed 70 and 0 at 90 and above. It grows above 1
                            // for slower balls, so speed 60 gives 1.5.
                            float swingP = 1.0f - Math.Min(1.0f, (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed - 70f) / 20.0f);
                            Velocity = Velocity.Add(new Vector3D(power * power * swingD * 0.1f * ratio * swingP, 0, 0));
                        }
                    }
                    // Wind acts only above height 16 and not on thrown balls. It grows with the
                    // square of height up to 100, so at height 50 it is a quarter strength, and it
                    // weakens as speed rises.
                    if (!sim && !thrown && ar.Z > 16)
                        this.Velocity = this.Velocity.Add(Physics.Physics.ApplyWind(vel, Pitch.Instance.Description.Wind, 0.01f / velocity.Length() * (float)Math.Pow(Math.Min(1, ar.Z / 100.0f), 2) * (flip ? -1 : 1)).Multiply(ratio * 0.125f * 0.75f));
                }

                if (Bounced && State == BallState.Bowled)
                {
                    // After the bounce, a bowled ball gets extra downward pull, 0.01 × (1 + height
                    // / 4 × (1 − speed / 50)).
                    Velocity = Velocity.Add(new Vector3D(0.0f, 0.0f, -0.01f * (1f + Position.Z / 4f * (1f - Velocity.Length() / 5f * 0.1f))));
                }

                // The fall speed is clamped only when this step carries it past minVz. A ball
                // already falling faster than minVz before the step keeps its speed.
                if (vpVz >= minVz && Velocity.Z <= minVz)
                    Velocity.Z = minVz;

                Velocity = Velocity.Multiply(pr);

                this.Position = this.Position.Add(Velocity.Multiply(ratio));

                // Playback of `pre` overrides the integrated position. For example, with preCnt 3
                // and preRatio 2, i is 1 and s is 0.5, so the ball sits midway between pre[1] and
                // pre[2].
                if (pre.Count > 0)
                {
                    int i = Math.Min(pre.Count - 1, (int)(preCnt / preRatio));
                    int j = Math.Min(pre.Count - 1, i + 1);
                    float s = preCnt / preRatio - i;
                    Position = pre[i].Multiply(1.0f - s).Add(pre[j].Multiply(s));
                    preCnt += ratio;
                }

                bool isDismissed = false;
                // A landing is detected when this step takes the ball from height 0.209 or more to
                // below 0.22.
                if (isDismissed || (Position.Z < 0.22 && PreviousPosition.Z >= 0.209))
                {
                    Vector3D cp = Position.Copy();
                    if (!bounced && state == BallState.Bowled)
                    {
                        // Line of a bowled ball's first landing: for the Right hand, X below a2.X
                        // + 4 is Leg, above a2.X + 12 is Off and between is Middle. Left swaps Leg
                        // and Off.
                        if (hand == PlayerDescription.HandType.Right)
                        {
                            if (cp.X < a2.X + 4)
                            {
                                lastLine = LineState.Leg;
                                lastLine2 = LineState.Leg;
                            }
                            else if (cp.X > a2.X + 12)
                            {
                                lastLine = LineState.Off;
                                lastLine2 = LineState.Off;
                            }
                            else
                            {
                                lastLine = LineState.Middle;
                                lastLine2 = LineState.Middle;
                            }
                        }
                        else
                        {
                            if (cp.X < a2.X + 4)
                            {
                                lastLine = LineState.Off;
                                lastLine2 = LineState.Off;
                            }
                            else if (cp.X > a2.X + 12)
                            {
                                lastLine = LineState.Leg;
                                lastLine2 = LineState.Leg;
                            }
                            else
                            {
                                lastLine = LineState.Middle;
                                lastLine2 = LineState.Middle;
                            }
                        }

                        // Length is measured from the pitch start. Beyond 65% of its length is
                        // Short, 45–65% is Good and nearer is Full.
                        if (Position.Y > Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH * 0.65f)
                            lastLength = LengthState.Short;
                        else if (Position.Y > Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH * 0.45f)
                            lastLength = LengthState.Good;
                        else
                            lastLength = LengthState.Full;
                    }

                    Vector3D pitchPos = Pitch.Instance.Position;
                    // The first landing of a delivery on the pitch: the ball is not yet bounced,
                    // not hit or thrown, and inside the pitch rectangle.
                    if (!bounced && state != BallState.Hit && state != BallState.Thrown && Position.X >= pitchPos.X && Position.X <= pitchPos.X + PitchDescription.PITCH_WIDTH && Position.Y >= pitchPos.Y && Position.Y <= pitchPos.Y + PitchDescription.PITCH_LENGTH)
                    {
                        // bouncePosition is set only if empty. The BouncedAt assignment after this
                        // branch overwrites it in the same step.
                        if (bouncePosition == null)
                        {
                            bouncePosition = ar.Copy();
                            bouncePosition.Z = 0;
                        }

                        // The spin factor is the pitch spin capped at 1, times the pitch spin
                        // again, times (1 − damage / 150), then halved. Seam deliveries use 1
                        // instead.
                        float spinP = Pitch.Instance.Description.Spin;
                        if (spinP > 1)
                            spinP = 1;
                        spinP *= Pitch.Instance.Description.Spin * (1f - (Instance.GetConvertedDamage((int)over, mode) / 150f));
                        spinP *= 0.5f;
                        if (type == BallType.Seam)
                            spinP = 1;
                        // The seam factor is the pitch seam squared, times (1 − damage / 150).
                        // Non-seam deliveries use 1.
                        float seamP = Pitch.Instance.Description.Seam;
                        seamP *= Pitch.Instance.Description.Seam * (1f - (Instance.GetConvertedDamage((int)over, mode) / 150f));
                        if (type != BallType.Seam)
                            seamP = 1;

                        // Sideways kick off the pitch along sideSpinVector, scaled by sideSpin and
                        // the two factors. Seam deliveries get half the coefficient of spin types.
                        if (type != BallType.Seam)
                            this.Velocity = this.Velocity.Add(sideSpinVector.Multiply(0.025f * spinP * seamP * sideSpin));
                        else
                            this.Velocity = this.Velocity.Add(sideSpinVector.Multiply(0.0125f * spinP * seamP * sideSpin));
                        // Backspin is consumed by the bounce, so no further Magnus swing follows.
                        backSpin = 0;

                        if (type == BallType.Seam)
                        {
                            // Seam rebound: Vz is reversed and scaled by bounce × 0.7 × min(1,
                            // |Vz|). For example, Vz −0.5 with bounce 1 gives 0.175, which the
                            // floor then raises to 0.7.
                            this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.7f * Math.Min(1, Math.Abs(Velocity.Z));
                            this.Velocity.Z *= 1.0f;
                            if (Velocity.Z < 0.7)
                                Velocity.Z = 0.7f;
                        }
                        else
                        {
                            // Spin rebound: Vz −1.5 with bounce 1 becomes 1.2 and then, after the
                            // 0.45 factor, 0.54.
                            this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.8f * Math.Min(1, Math.Abs(Velocity.Z));
                            this.Velocity.Z *= 0.45f;
                        }
                        // Flippers skid on faster, with horizontal speed up by 2.5%. Top spin
                        // kicks 12.5% higher and starts a forward roll.
                        if (type == BallType.Flipper)
                        {
                            this.Velocity.X *= 1.025f;
                            this.Velocity.Y *= 1.025f;
                        }
                        if (type == BallType.TopSpin)
                        {
                            this.Velocity.Z *= 1.125f;
                            angleInc2 = 0.01f;
                        }

                        // A seam delivery with a side-spin vector takes its roll rate from seamP ×
                        // the vector's X.
                        if (type == BallType.Seam && sideSpinVector.Length() > 0)
                        {
                            angleInc = seamP * sideSpinVector.X;
                        }

                        // Recorded after all first-bounce adjustments, so it is the exact velocity
                        // leaving the pitch.
                        this.VelocityAfterPitching = Velocity.Copy();
                    }
                    else if (Position.X >= pitchPos.X && Position.X <= pitchPos.X + PitchDescription.PITCH_WIDTH && Position.Y >= pitchPos.Y && Position.Y <= pitchPos.Y + PitchDescription.PITCH_LENGTH)
                    {
                        // Any later landing on the pitch reverses Vz at 0.425 × bounce and caps it
                        // at 0.45 × bounce.
                        this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.425f;
                        if (this.Velocity.Z > 0.45 * Pitch.Instance.Description.Bounce)
                            this.Velocity.Z = (float)(0.45 * Pitch.Instance.Description.Bounce);
                    }
                    else
                    {
                        // Outfield landing: the ball is grounded, and speed is scaled by a
                        // friction factor that depends on speed and on whether the ball arrives
                        // from a flagged lofted flight.
                        Position.Z = 0;

                        float speedP = -Pitch.Instance.Description.Friction;

                        float vz = Velocity.Z;
                        {
                            float mP1 = 0.9f;
                            float mP2 = 0.2f;
                            float mTest = 4.85f;
                            // mP runs from about 1.02 at speeds up to 2.95 to 1.1 at 4.85 and
                            // above. For example, friction 0.9 at speed 5 gives −0.99, and −0.995
                            // is the strongest allowed.
                            float mP = mP1 + mP2 * Math.Min(1, Math.Max(2.95f, velocity.Length()) / mTest);
                            speedP = Math.Max(-0.995f, speedP * mP);

                            if (mode == GameInstance.GameMode.Beach)
                                speedP *= 0.9f;
                        }
                        // Vz is reversed at 70% here. Below it is scaled again by |speedP|, and
                        // the result is clamped to 0.01–0.45.
                        Velocity.Z *= -0.7f;

                        float inAirSpeedP = 1;
                        bool bInAir = inAir;
                        // A ball flagged inAir loses the flag on its first outfield landing, and
                        // its speed factor becomes 1 / |Vz|. For example, Vz −2 gives 0.5, which
                        // drops to 0.125 on the beach.
                        if (inAir)
                        {
                            inAir = false;
                            speedP = 1f / Math.Abs(vz);
                            if (mode == GameInstance.GameMode.Beach)
                                speedP *= 0.25f;
                        }
                        else
                        {
                            // Grounded contacts with Vz above −0.1 adjust the factor slightly by
                            // Vz. For example, Vz 0 gives 1.0025 times the friction factor.
                            if (vz > -0.1f)
                            {
                                speedP = Math.Min(0.99f, speedP * (1 + (0.1f + vz) * 0.025f));
                            }
                        }

                        // Only the size of speedP matters, because each component is scaled by its
                        // absolute value.
                        Velocity.X *= Math.Abs(speedP);
                        Velocity.Y *= Math.Abs(speedP);
                        Velocity.Z *= Math.Abs(speedP);

                        if (Velocity.Z < 0.01)
                            Velocity.Z = 0.01f;
                        if (bInAir)
                        {
                            Velocity.X *= Math.Abs(inAirSpeedP);
                            Velocity.Y *= Math.Abs(inAirSpeedP);
                        }
                        if (Velocity.Z > 0.45)
                            Velocity.Z = 0.45f;

                        // Water on the field slows the ball by up to 5% per landing, more toward
                        // the boundary. For example, depth 1 at the boundary, with normalised
                        // distance 1, takes the full 0.05. A splash is also drawn, on a coin flip,
                        // for fast falling balls when doSplash is set.
                        float d = Field.Instance.GetWater(Position);
                        if (doSplash && d > 0 && Velocity.Length() > 1.0f && vz < 0 && Position.Z < 0)
                        {
                            if (r.NextDouble() < 0.5)
                                Field.Instance.AddSplash(Position, Velocity.Length(), true);
                        }
                        if (d > 0)
                        {
                            float dp = 0.05f;
                            float bpX = (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - Position.X) / Field.Instance.BoundaryRadiusW;
                            float bpY = (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 - Position.Y) / Field.Instance.BoundaryRadiusH;

                            float dx = (float)Math.Sqrt(bpX * bpX + bpY * bpY);
                            dp *= dx;
                            Velocity = Velocity.Multiply(1 - Math.Max(0, Math.Min(0.05f, d * dp)));
                        }

                        // Beach landings throw up a sand-coloured splash whose brightness varies
                        // randomly between 98% and 100%.
                        if (mode == GameInstance.GameMode.Beach)
                        {
                            float cox = 0.98f + (float)r.NextDouble() * 0.02f;
                            float cr = 199f * cox / 255f, cg = 209f * cox / 255f, cb = 120f * cox / 255f, ca = 255f * cox / 255f;

                            Vector3D holdInAir = null;

                            // For a lofted landing, the shared ball's velocity is swapped for (5,
                            // 0, 1) only while AddSplash runs, then restored component by
                            // component.
                            if (bInAir)
                            {
                                holdInAir = Instance.Velocity.Copy();
                                Instance.Velocity.X = 5;
                                Instance.Velocity.Y = 0;
                                Instance.Velocity.Z = 1;
                            }
                                                    
                            Field.Instance.AddSplash(Position, bInAir ? 20 : Velocity.Length(), true, new Colour(cr, cg, cb, ca), 12);

                            if (bInAir)
                            {
                                Instance.Velocity.X = holdInAir.X;
                                Instance.Velocity.Y = holdInAir.Y;
                                Instance.Velocity.Z = holdInAir.Z;
                            }
                        }
                    }
                    // Every landing marks the ball bounced and halves its spin rates. BouncedAt is
                    // taken only at the first landing.
                    if (!this.Bounced)
                        BouncedAt = Position.Copy();
                    this.Bounced = true;
                    this.angleInc *= 0.5f;
                    this.angleInc2 *= 0.5f;
                    this.angleInc3 *= 0.5f;
                }
                // Keeps the ball above 0.2. This also counts as a bounce, so a ball that slips
                // under the height without the landing test firing is still marked bounced.
                if (Position.Z <= 0.2f)
                {
                    this.Position.Z = 0.21f;
                    if (!this.Bounced)
                        BouncedAt = Position.Copy();
                    this.Bounced = true;
                }

                // Before the bounce, a spin-type delivery rolls at sideSpin × sideSpinVector.X.
                // After a hit, the roll rates follow the live ball's X and Y velocity, not this
                // instance's.
                if (!bounced && state != BallState.Hit)
                {
                    if (type == BallType.Spin)
                        angleInc = sideSpin * sideSpinVector.X;
                }
                else if (state == BallState.Hit)
                {
                    angleInc = Ball.Instance.Velocity.X;
                    angleInc3 = Ball.Instance.Velocity.Y;
                }

                float l = Velocity.Length();
                // Slower than 0.5 and no higher than 1 counts as stopped. Velocity is zeroed and
                // the state becomes AtRest, which skips all motion on later steps.
                if (l < 0.5f && Position.Z <= 1)
                {
                    Velocity = Vector3D.Zero;
                    state = BallState.AtRest;
                }
            }

            // Computed from ar and the copy taken at the start of the step.
            lastUpdate.X = ar.X - prevPosition.X;
            lastUpdate.Y = ar.Y - prevPosition.Y;
            lastUpdate.Z = ar.Z - prevPosition.Z;
        }

        /// <summary>
        /// Test-mode version of Update. It differs in these ways: wear always uses the Test
        /// setting; swing skips the 0.9 factor; pace bowlers with no special get an extra late
        /// sideways force; the first-bounce spin and seam factors change with the day and over in
        /// simulated play; lastLine2 is not set; and `pre` playback does not run.
        /// </summary>
        public void UpdateTest(bool sim, float ratio, float over, int day, PlayerDescription.HandType hand, Vector3D a2, bool doSplash, bool flip, float cloudCover)
        {
            // The mode is fixed, so the damage calls below always read Model.
            GameInstance.GameMode mode = GameInstance.GameMode.Test;

            if (state == BallState.Held)
                return;

            prevPosition = this.Position.Copy();
            if (this == Ball.Instance)
                trail.Add(this.Position.Copy());

            if (this == Ball.Instance && recording && velocity.Length() > 1)
            {
                path.Add(this.Position.Copy());
            }
            // Unlike Update, there is no null guard here, so bowlPath must already exist. Setting
            // State to Bowled creates it.
            if (this == Ball.Instance && state == BallState.Bowled && ar.X >= Pitch.Instance.Position.X && ar.X <= Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH && ar.Y >= Pitch.Instance.Position.Y && ar.Y <= Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH)
                bowlPath.Add(ar.Copy());

            while (trail.Count > 4)
                trail.RemoveAt(0);

            if (state != BallState.AtRest && state != BallState.None)
            {
                angle += angleInc * ratio;
                if (angle > Math.PI * 2.0)
                    angle -= (float)(Math.PI * 2.0f);
                if (angle < 0.0)
                    angle += (float)(Math.PI * 2.0f);

                angle2 += angleInc2 * ratio;
                if (angle2 > Math.PI * 2.0)
                    angle2 -= (float)(Math.PI * 2.0f);
                if (angle2 < 0.0)
                    angle2 += (float)(Math.PI * 2.0f);

                angle3 += angleInc3 * ratio;
                if (angle3 > Math.PI * 2.0f)
                    angle3 -= (float)(Math.PI * 2.0f);
                if (angle3 < 0.0)
                    angle3 += (float)(Math.PI * 2.0f);

                Vector3D vel = this.Velocity.Copy();

                float pr = 1.0f;
                float minVz = -2.0f;
                float vpVz = Velocity.Z;

                if (Position.Z > 0.2f)
                {
                    if (state != BallState.Hit && !Bounced && (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin))
                    {
                        float dip = CalculateDip();
                        minVz *= dip;
                        this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.00982f * dip).Multiply(ratio));
                    }
                    else if (state == BallState.Hit || state == BallState.Thrown)
                        this.Velocity = Velocity.Add(Physics.Physics.ApplyGravity(0.012275f).Multiply(ratio));
                    if (!thrown && Position.Z < 20 && State != BallState.Hit && !bounced && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().ToUpper().IndexOf("SPIN") == -1)
                    {
                        float swingP = sim ? Math.Max(0.25f, ((20 - over) / 20f)) / (Pitch.Instance.Description.Temperature / 25f) : 1f / (Pitch.Instance.Description.Temperature / 25f);
                        swingP = (float)Math.Pow(swingP, 1 - cloudCover);

                        // Same swing scaling as Update, without the 0.9 factor.
                        swingP *= Pitch.Instance.Description.Swing * (1f - (Instance.GetConvertedDamage((int)over, mode) / 100f));

                        if (swingP > 1)
                            swingP = 1;
                        swingP *= 0.5f;

                        int cY = (int)(Pitch.Instance.Position.Y + 26f);
                        int bY = (int)(Position.Y);

                        float power = 1 - Math.Min(1.0f, (float)Math.Abs(cY - bY) / (float)PitchDescription.PITCH_LENGTH);
                        power *= power;
                        power *= (float)Math.Pow(power, 0.5f);
                        power *= velocity.Length() / 5f;
                        this.Velocity = this.Velocity.Add(Physics.Physics.ApplyMagnus(Velocity, backSpinVector, 2.3f / 1000f, description.Radius, this.backSpin * power, 0.15f).Multiply(ratio * swingP));

                        // An extra sideways force for pace bowler types whose special is 0. It
                        // grows from over 40 and reaches full strength at over 90.
                        if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type.ToString().IndexOf("spin") == -1 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpecial == 0 && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type != PlayerDescription.BowlerType.OffSpin && PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type != PlayerDescription.BowlerType.LegSpin)
                        {
                            swingP = 1;
                            // For example, over 65 gives (65 − 40) / 50 = 0.5, and overs 40 or
                            // earlier give 0.
                            float over90 = Math.Max(0, Math.Min(1, (over - 40f) / 50f));
                            power = over90;
                            power *= velocity.Length() / 5f;
                            power *= (1 - Math.Min(1.0f, (float)Math.Abs(cY - bY)  / (float)PitchDescription.PITCH_LENGTH));
                            power *= PlayerDescriptionManager.Instance.ActiveBowlerDescription.Skill / 100f;
                            // The spin axis is temporarily set to ±1 in X by bowling hand, with
                            // unit backspin, for this one Magnus call. Both values are restored
                            // afterwards so the normal swing state is untouched.
                            float n = backSpinVector.X, o = backSpin;
                            backSpinVector.X = PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right ? 1 : -1;
                            backSpin = 1;
                            // This call uses a coefficient of 2.0 / 100, against 2.3 / 1000 for
                            // ordinary swing.
                            this.Velocity = this.Velocity.Add(Physics.Physics.ApplyMagnus(Velocity, backSpinVector, 2.0f / 100f, description.Radius, this.backSpin * power, 0.15f).Multiply(ratio * swingP));
                            backSpinVector.X = n;
                            backSpin = o;
                        }
                    }
                    if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin || PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                    {
                        if (!Bounced)
                        {
                            float swingD = 0.0f;
                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right)
                            {
                                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
                                    swingD = 1;
                                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
                                    swingD = -1;
                            }
                            else
                            {
                                if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.LegSpin)
                                    swingD = -1;
                                else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.DeliveryType == PlayerDescription.BallType.OffSpin)
                                    swingD = 1;
                            }

                            float power = Math.Min(1, this.sideSpin / 20) * 0.15f;

                            float swingP = 1.0f - Math.Min(1.0f, (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualSpeed - 70f) / 20.0f);

                            Velocity = Velocity.Add(new Vector3D(power * power * swingD * 0.1f * ratio * swingP, 0, 0));
                        }
                    }

                    if (!sim && !thrown && ar.Z > 16)
                        this.Velocity = this.Velocity.Add(Physics.Physics.ApplyWind(vel, Pitch.Instance.Description.Wind, 0.01f / velocity.Length() * (float)Math.Pow(Math.Min(1, ar.Z / 100.0f), 2) * (flip ? -1 : 1)).Multiply(ratio * 0.125f * 0.75f));
                }

                if (Bounced && State == BallState.Bowled)
                {
                    Velocity = Velocity.Add(new Vector3D(0.0f, 0.0f, -0.01f * (1f + Position.Z / 4f * (1f - Velocity.Length() / 5f * 0.1f))));
                }

                if (vpVz >= minVz && Velocity.Z <= minVz)
                    Velocity.Z = minVz;

                Velocity = Velocity.Multiply(pr);

                this.Position = this.Position.Add(Velocity.Multiply(ratio));

                bool isDismissed = false;
                if (isDismissed || (Position.Z < 0.22 && PreviousPosition.Z >= 0.209))
                {
                    Vector3D cp = Position.Copy();
                    if (!bounced && state == BallState.Bowled)
                    {
                        if (hand == PlayerDescription.HandType.Right)
                        {
                            if (cp.X < a2.X + 4)
                            {
                                lastLine = LineState.Leg;
                            }
                            else if (cp.X > a2.X + 12)
                            {
                                lastLine = LineState.Off;
                            }
                            else
                            {
                                lastLine = LineState.Middle;
                            }
                        }
                        else
                        {
                            if (cp.X < a2.X + 4)
                            {
                                lastLine = LineState.Off;
                            }
                            else if (cp.X > a2.X + 12)
                            {
                                lastLine = LineState.Leg;
                            }
                            else
                            {
                                lastLine = LineState.Middle;
                            }
                        }

                        // Here the length bands are absolute Y values, 0.65 and 0.45 of
                        // PITCH_LENGTH, and are not offset by the pitch position as in Update.
                        if (Position.Y > PitchDescription.PITCH_LENGTH * 0.65f)
                            lastLength = LengthState.Short;
                        else if (Position.Y > PitchDescription.PITCH_LENGTH * 0.45f)
                            lastLength = LengthState.Good;
                        else
                            lastLength = LengthState.Full;
                    }

                    Vector3D pitchPos = Pitch.Instance.Position;
                    if (!bounced && state != BallState.Hit && state != BallState.Thrown && Position.X >= pitchPos.X && Position.X <= pitchPos.X + PitchDescription.PITCH_WIDTH && Position.Y >= pitchPos.Y && Position.Y <= pitchPos.Y + PitchDescription.PITCH_LENGTH)
                    {
                        if (bouncePosition == null)
                        {
                            bouncePosition = ar.Copy();
                            bouncePosition.Z = 0;
                        }

                        // In simulated play spin grows with the day and the over. For example, day
                        // 3 at over 50 gives 0.75 + 4 / 5 × 0.25 = 0.95, capped at 1, before the
                        // pitch and wear factors.
                        float spinP = sim ? 0.75f + (day + Math.Min(1, over / 50f)) / 5f * 0.25f : 1f;
                        if (spinP > 1)
                            spinP = 1;
                        spinP *= Pitch.Instance.Description.Spin * (1f - (Instance.GetConvertedDamage((int)over, mode) / 150f));
                        spinP *= 0.5f;
                        if (type == BallType.Seam)
                            spinP = 1;
                        // In simulated play seam fades to 0.9 by over 60, then scales with the
                        // pitch seam and wear.
                        float seamP = sim ? 1 - Math.Min(0.25f, Math.Min(1, over / 60f) * 0.1f) : 1f;
                        seamP *= Pitch.Instance.Description.Seam * (1f - (Instance.GetConvertedDamage((int)over, mode) / 150f));
                        if (type != BallType.Seam)
                            seamP = 1;

                        if (type != BallType.Seam)
                            this.Velocity = this.Velocity.Add(sideSpinVector.Multiply(0.025f * spinP * seamP * sideSpin));
                        else
                            this.Velocity = this.Velocity.Add(sideSpinVector.Multiply(0.0125f * spinP * seamP * sideSpin));
                        backSpin = 0;

                        if (type == BallType.Seam)
                        {
                            this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.7f * Math.Min(1, Math.Abs(Velocity.Z));
                            this.Velocity.Z *= 1.0f;
                            if (Velocity.Z < 0.7)
                                Velocity.Z = 0.7f;
                        }
                        else
                        {
                            this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.8f * Math.Min(1, Math.Abs(Velocity.Z));
                            this.Velocity.Z *= 0.45f;
                        }
                        if (type == BallType.Flipper)
                        {
                            this.Velocity.X *= 1.025f;
                            this.Velocity.Y *= 1.025f;
                        }
                        if (type == BallType.TopSpin)
                        {
                            this.Velocity.Z *= 1.125f;
                            angleInc2 = 0.01f;
                        }

                        if (type == BallType.Seam && sideSpinVector.Length() > 0)
                        {
                            angleInc = seamP * sideSpinVector.X;
                        }

                        this.VelocityAfterPitching = Velocity.Copy();
                    }
                    else if (Position.X >= pitchPos.X && Position.X <= pitchPos.X + PitchDescription.PITCH_WIDTH && Position.Y >= pitchPos.Y && Position.Y <= pitchPos.Y + PitchDescription.PITCH_LENGTH)
                    {
                        this.Velocity.Z *= -Pitch.Instance.Description.Bounce * 0.425f;
                        if (this.Velocity.Z > 0.45 * Pitch.Instance.Description.Bounce)
                            this.Velocity.Z = (float)(0.45 * Pitch.Instance.Description.Bounce);
                    }
                    else
                    {
                        Position.Z = 0;

                        float speedP = -Pitch.Instance.Description.Friction;
                        float vz = Velocity.Z;
                        {
                            float mP1 = 0.9f;
                            float mP2 = 0.2f;
                            float mTest = 4.85f;
                            float mP = mP1 + mP2 * Math.Min(1, Math.Max(2.95f, velocity.Length()) / mTest);
                            speedP = Math.Max(-0.995f, speedP * mP);

                            if (mode == GameInstance.GameMode.Beach)
                                speedP *= 0.9f;
                        }
                        Velocity.Z *= -0.7f;

                        float inAirSpeedP = 1;
                        bool bInAir = inAir;
                        if (inAir)
                        {
                            inAir = false;
                            speedP = 1f / Math.Abs(vz);
                            if (mode == GameInstance.GameMode.Beach)
                                speedP *= 0.25f;
                        }
                        else
                        {
                            if (vz > -0.1f)
                            {
                                speedP = Math.Min(0.99f, speedP * (1 + (0.1f + vz) * 0.025f));
                            }
                        }

                        Velocity.X *= Math.Abs(speedP);
                        Velocity.Y *= Math.Abs(speedP);
                        Velocity.Z *= Math.Abs(speedP);

                        if (Velocity.Z < 0.01)
                            Velocity.Z = 0.01f;
                        if (bInAir)
                        {
                            Velocity.X *= Math.Abs(inAirSpeedP);
                            Velocity.Y *= Math.Abs(inAirSpeedP);
                        }
                        if (Velocity.Z > 0.45)
                            Velocity.Z = 0.45f;

                        float d = Field.Instance.GetWater(Position);
                        if (doSplash && d > 0 && Velocity.Length() > 1.0f && vz < 0 && Position.Z < 0)
                        {
                            if (r.NextDouble() < 0.5)
                                Field.Instance.AddSplash(Position, Velocity.Length(), true);
                        }
                        if (d > 0)
                        {
                            float dp = 0.05f;
                            float bpX = (Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2 - Position.X) / Field.Instance.BoundaryRadiusW;
                            float bpY = (Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2 - Position.Y) / Field.Instance.BoundaryRadiusH;

                            float dx = (float)Math.Sqrt(bpX * bpX + bpY * bpY);
                            dp *= dx;

                            Velocity = Velocity.Multiply(1 - Math.Max(0, Math.Min(0.05f, d * dp)));
                        }

                        if (mode == GameInstance.GameMode.Beach)
                        {
                            float cox = 0.98f + (float)r.NextDouble() * 0.02f;
                            float cr = 199f * cox / 255f, cg = 209f * cox / 255f, cb = 120f * cox / 255f, ca = 255f * cox / 255f;

                            Field.Instance.AddSplash(Position, bInAir ? 20 : Velocity.Length(), true, new Colour(cr, cg, cb, ca), 12);
                        }
                    }
                    if (!this.Bounced)
                        BouncedAt = Position.Copy();
                    this.Bounced = true;
                    this.angleInc *= 0.5f;
                    this.angleInc2 *= 0.5f;
                    this.angleInc3 *= 0.5f;
                }
                if (Position.Z <= 0.2)
                {
                    this.Position.Z = 0.21f;
                    if (!this.Bounced)
                        BouncedAt = Position.Copy();
                    this.Bounced = true;
                }

                if (!bounced && state != BallState.Hit)
                {
                    if (type == BallType.Spin)
                        angleInc = sideSpin * sideSpinVector.X;
                }
                else if (state == BallState.Hit)
                {
                    // As in Update, after a hit the roll rates follow the shared ball's velocity.
                    angleInc = Ball.Instance.Velocity.X;
                    angleInc3 = Ball.Instance.Velocity.Y;
                }

                float l = Velocity.Length();
                if (l < 0.5f && Position.Z <= 1)
                {
                    Velocity = Vector3D.Zero;
                    state = BallState.AtRest;
                }
            }

            lastUpdate.X = ar.X - prevPosition.X;
            lastUpdate.Y = ar.Y - prevPosition.Y;
            lastUpdate.Z = ar.Z - prevPosition.Z;
        }

        /// <summary>
        /// Kills all motion and spin, and resets the animation timer and frame. The state, position
        /// and trail are left as they are.
        /// </summary>
        public override void Stop()
        {
            velocity = new Vector3D();
            timer = 0;
            frame = 0;
            sideSpin = 0;
            backSpin = 0;
        }

        /// <summary>
        /// Only the trail is cleared. The paths, replay and state are kept.
        /// </summary>
        public void Reset()
        {
            trail.Clear();
        }

        public float AngleInc
        {
            get
            {
                return angleInc;
            }
            set
            {
                angleInc = value;
            }
        }

        public float AngleInc2
        {
            get
            {
                return angleInc2;
            }
            set
            {
                angleInc2 = value;
            }
        }

        public float AngleInc3
        {
            get
            {
                return angleInc3;
            }
            set
            {
                angleInc3 = value;
            }
        }

        /// <summary>
        /// Draws four arc sprites at distance r above, below, left and right of (x, y), forming a
        /// ring. Depth writes are off so the ring does not hide later geometry, and the small Z
        /// lift is undone afterwards.
        /// </summary>
        private void DrawTarget(float x, float y, float r, int d, int ds, Colour ic, Colour oc, float _angle)
        {
            Gl.glTranslatef(0, 0, 0.1f);

            Gl.glColor3f(1, 1, 1);

            // With depth writes off, the arcs are still depth-tested but leave the depth buffer
            // unchanged.
            Gl.glDepthMask(false);
            float tx = x;
            float ty = y - r;
            // The top and bottom arcs are 7.5 × 3 sprites centred on their point, and the side
            // arcs use the transposed size.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle1", 0, tx - 3.25f, ty - 1.5f, 7.5f, 3f);

            tx = x;
            ty = y + r;
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle3", 0, tx - 3.25f, ty - 1.5f, 7.5f, 3f);

            tx = x - r;
            ty = y;
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle2", 0, tx - 1.5f, ty - 3.25f, 3f, 7.5f);

            tx = x + r;
            ty = y;
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", "circle4", 0, tx - 1.5f, ty - 3.25f, 3f, 7.5f);

            Gl.glDepthMask(true);

            Gl.glTranslatef(0, 0, -0.1f);

            Gl.glColor3f(1, 1, 1);
        }

        public bool Stipple
        {
            get;
            set;
        }

        /// <summary>
        /// Draws the active mesh at the ball's position, rotated by the three angles. Unlike
        /// Render, it does no state check.
        /// </summary>
        public void Process(float ratio, int over, Player bowler, Camera2D camera, GameInstance.GameMode mode)
        {
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }
            model.Rotation = new Vector3D(angle3, angle2, angle);
            model.Render(ar.X, ar.Y, ar.Z, camera, ratio, null, null, false);
        }

        /// <summary>
        /// Skipped while the ball is held or in state None.
        /// </summary>
        public void RenderShadow(float ratio, int over, Player bowler, Camera2D camera, GameInstance.GameMode mode)
        {
            if (state == BallState.Held)
                return;

            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }
            if (state != BallState.None)
            {
                model.Rotation = new Vector3D(angle3, angle2, angle);
                model.RenderShadow(ar.X, ar.Y, ar.Z, camera, ratio, null, null, false);
            }
        }

        /// <summary>
        /// Draws the ball and, for a human batter, an aiming ring at the bowler's target. The ring
        /// appears when the difficulty level is 0 or the ball's time passes a timing-based
        /// threshold. When Stipple is set, the recent trail is drawn as two layers of large points.
        /// </summary>
        public void Render(float ratio, int over, Player bowler, Camera2D camera, GameInstance.GameMode mode, GameInstance instance = null)
        {
            if (state == BallState.Held)
                return;

            // The ring size is kept between 0.5 and 1.5 outside the run-up and delivery, and cDir
            // records which limit was hit.
            if (bowler == null || bowler.State != Player.PlayerState.Running && bowler.State != Player.PlayerState.Bowling)
            {
                if (cSize > 1.5f)
                {
                    cSize = 1.5f;

                    cDir = 1;
                }
                else if (cSize < 0.5f)
                {
                    cSize = 0.5f;

                    cDir = 0;
                }
            }
            IsoModel model = null;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay:
                case GameInstance.GameMode.Pro40:
                case GameInstance.GameMode.Pro45:
                case GameInstance.GameMode.Split:
                    model = over % 2 == 0 ? Model : Model2;
                    break;
                default:
                    model = Model;
                    break;
            }

            // The colour option re-textures the shared mesh each frame, so the choice reaches
            // every instance that draws it.
            switch (OptionsManager.Instance.BallColour)
            {
                case 0:
                    animation = "base";
                    model.Texture = TextureManager.Instance.GetTexture(@".\textures\small_test_ball_texture.bmp");
                    break;
                case 1:
                    animation = "pink";
                    model.Texture = TextureManager.Instance.GetTexture(@".\textures\small_slog_ball_texture.bmp");
                    break;
                case 2:
                    animation = "white";
                    model.Texture = TextureManager.Instance.GetTexture(@".\textures\small_odi_ball_texture.bmp");
                    break;
            }

            if (state != BallState.None)
            {
                // No target ring is drawn while the game's top state is a replay.
                if (instance == null || instance.State.Peek().GetType() != typeof(GameStateReplay))
                {
                    // The threshold is 1 − timing / 200 + (1 + level) / 5. For example, timing 50
                    // and level 1 give 1.15, so the ring shows once Time exceeds 115.
                    if (OptionsManager.Instance.Level == 0 || cTime / 100f > 1 - PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing  / 100.0f * 0.5f + (1 + (int)OptionsManager.Instance.Level) / 5f)
                    {
                        if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition != null)
                        {
                            Vector3D ac = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Copy();
                            // The ring radius is 6 + (8 + level) × max(0.25, 1 − timing / 100).
                            // For example, timing 50 and level 1 give 6 + 9 × 0.5 = 10.5.
                            int ifac = 8 + (int)OptionsManager.Instance.Level;
                            // The ring is drawn only when a human is batting and the ball is not
                            // yet hit or thrown.
                            if (ac != null && !TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting() && State != Ball.BallState.Hit && State != Ball.BallState.Thrown)
                                DrawTarget(ac.X, ac.Y, 6f + ifac * Math.Max(0.25f, (1 - PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f)), 16, 1, Colour.White, Colour.DarkRed, cSize);
                        }
                    }
                }
                Gl.glEnable(Gl.GL_DEPTH_TEST);
                // A trail needs at least two stored points and a moving ball.
                if (trail != null && trail.Count > 1 && velocity.Length() > 0)
                {
                    Gl.glEnable(Gl.GL_BLEND);
                    Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                    if (Stipple)
                    {

                        // The first pass draws half-transparent dark points and the second
                        // brighter white ones at the same spots. Each pass first appends the
                        // ball's current position to the trail.
                        Gl.glEnable(Gl.GL_POINT_SMOOTH);
                        Gl.glPointSize(12);
                        Gl.glColor4f(0, 0, 0, 0.5f);
                        Gl.glBegin(Gl.GL_POINTS);
                        trail.Add(ar.Copy());
                        for (int i = 0; i < trail.Count; i++)
                        {
                            Gl.glVertex3f(trail[i].X, trail[i].Y, trail[i].Z + 1);
                        }
                        Gl.glEnd();

                        Gl.glPointSize(12);
                        Gl.glColor4f(1, 1, 1, 0.75f);
                        Gl.glBegin(Gl.GL_POINTS);
                        trail.Add(ar.Copy());
                        for (int i = 0; i < trail.Count; i++)
                        {
                            Gl.glVertex3f(trail[i].X, trail[i].Y, trail[i].Z + 1);
                        }
                        Gl.glEnd();

                        Gl.glDisable(Gl.GL_POINT_SMOOTH);
                        Gl.glPointSize(1);
                        Gl.glColor4f(1, 1, 1, 1f);

                        trail.RemoveAt(trail.Count-1);
                    }
                    Gl.glDisable(Gl.GL_BLEND);
                }
                // Depth testing is off before the ball mesh is drawn, so the ball is not hidden by
                // scenery.
                Gl.glDisable(Gl.GL_DEPTH_TEST);

                model.Rotation = new Vector3D(angle3, angle2, angle);
                // The mesh is drawn one unit above ar, the same lift used for the trail points.
                model.Render(ar.X, ar.Y, ar.Z + 1, camera, ratio, null, null, false);
            }
            else
            {
                // In state None no ball is drawn, but the aiming ring follows the same rules as
                // above.
                if (instance == null || instance.State.Peek().GetType() != typeof(GameStateReplay))
                {
                    if (OptionsManager.Instance.Level == 0 || cTime / 100f > 1 - PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100.0f * 0.5f + (1 + (int)OptionsManager.Instance.Level) / 5f)
                    {
                        if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition != null)
                        {
                            Vector3D ac = PlayerDescriptionManager.Instance.ActiveBowlerDescription.ActualPosition.Copy();
                            int ifac = 8 + (int)OptionsManager.Instance.Level;
                            if (ac != null && !TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting() && State != Ball.BallState.Hit && State != Ball.BallState.Thrown)
                                DrawTarget(ac.X, ac.Y, 6f + ifac * Math.Max(0.25f, (1 - PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f)), 16, 1, Colour.White, Colour.DarkRed, cSize);
                        }
                    }
                }
            }
        }
    }
}
