/*
 * Models one cricket player (fielder, keeper, batsman, bowler or umpire) by holding its position,
 * velocity, animation name and frame, and advancing them in Update by a time ratio. Callers steer
 * it through MoveTo, WalkTo, DiveTo, SetVelocity, Stop and the State, SubState, Role and Animation
 * setters, most of which end in SwitchAnimation, which maps the state pair to an animation name.
 * UpdateSheets must succeed before anything updates or draws: it resolves the team sprite sheet
 * and, in 3D mode, paints a texture file in team and skin colours. Render, RenderNoUpdate and
 * RenderShadow turn the same fields into a facing rotation and draw the role's cached model, and
 * Render also keeps the matrices and bounding boxes the getters return. AddReplay and the
 * SetReplay overloads record and restore per-tick snapshots, while Serialize and Deserialize write
 * and read a fixed 20-line text form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Resources.Models;
using Resources.Sprites;
using Cricket.Utility;
using Cricket.Utility.Maths;
using Utility.Graphics;
using Resources.Textures;
using Tao.OpenGl;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// The fields ar, animation, frame, sheet, sprite, timer, replay, previousPosition and Name
    /// used throughout are not declared here and come from GameObject. Role decides nearly every
    /// branch: the model key, the texture path, frame timing and the facing rules.
    /// </summary>
    public class Player : GameObject
    {
        public float Angle { get { return angle; } }
        /// <summary>
        /// Serialize stores these as integers and Deserialize casts them back, so inserting or
        /// reordering members changes what saved data means. SwitchAnimation also tests the
        /// lower-cased state name for "waiting", so renaming the Waiting members changes batsman
        /// behaviour.
        /// </summary>
        public enum PlayerState 
        {
            Waiting,
            Waiting2,
            Waiting3,
            Running,
            Throwing,
            Bowling,
            Hitting,
            Hit,
            FumbleLow,
            FumbleHigh,
            Celebrating,
            Celebrate,
            Pickup,
            Catch,
            CatchSlip,
            CatchOutfield,
            CatchReverse
        }
        /// <summary>
        /// Update and SwitchAnimation find batting strokes by checking whether the lower-cased
        /// member name contains "shot", so every stroke must keep the Shot prefix and no other
        /// member may contain it. WTrigger1 and WTrigger2 share the integer values of AppealArms
        /// and AppealKneel, so a switch on subState treats them as those appeals. Values are
        /// serialized as integers, which makes their order significant.
        /// </summary>
        public enum PlayerSubState 
        {
            DirectionNorth,
            DirectionSouth,
            DirectionEast,
            DirectionWest,
            Runup,
            Bowl,
            AppealArms,
            AppealKneel,
            ShotCut,
            ShotPull,
            ShotCoverDrive,
            ShotStraightDrive,
            ShotOnDrive,
            ShotCoverDriveBack,
            ShotStraightDriveBack,
            ShotOnDriveBack,
            ShotSweep,
            ShotReverseSweep,
            ShotForwardDefensive,
            ShotBackfootDefensive,
            ShotSquareDrive,
            ShotHook,
            ShotLegGlance,
            ShotUpperCut,
            ShotLateCut,
            ShotLeave,
            ShotDuck,
            ShotScoop,
            HitHigh,
            HitMid,
            HitLow,
            Celebrate,
            FumbleLow,
            FumbleHigh,
            WTrigger1 = AppealArms,
            WTrigger2 = AppealKneel
        }
        /// <summary>
        /// Each role selects a model key in ModelCache and a sprite prefix in UpdateSheets; the
        /// value is serialized as an integer.
        /// </summary>
        public enum PlayerRole 
        {
            Fielder,
            Keeper,
            Batsman,
            Bowler,
            Umpire
        }
        /// <summary>
        /// Selects runup_fast or runup_slow in SwitchAnimation; the bowling animation itself comes
        /// from the active bowler description.
        /// </summary>
        public enum PlayerSubRole 
        {
            Seamer,
            Spinner
        }
        public float angle;
        /// <summary>
        /// Set by DiveTo, and true only when the dive target's height is above 5.
        /// </summary>
        public bool inAir;

        /// <summary>
        /// Facing direction used by the render methods. Each render pass overwrites them and turns
        /// them into a yaw through Atan2; RenderNoUpdate leaves them alone while InReplay is set,
        /// so the last values keep deciding the facing.
        /// </summary>
        public float dx, dy;

        /// <summary>
        /// Restores the snapshot at idx without tweening. The entry is cast to PlayerReplay, so the
        /// list must hold player snapshots, and the dive vector and positions go through Copy.
        /// </summary>
        public override void SetReplay(int idx)
        {
            previousPosition = replay[idx].PreviousPosition != null ? replay[idx].PreviousPosition.Copy() : null;
            ar = replay[idx].Position.Copy();
            animation = replay[idx].Animation;
            frame = replay[idx].Frame;
            diveVector = (replay[idx] as PlayerReplay).Dive != null ? (replay[idx] as PlayerReplay).Dive.Copy() : null;

            // Velocity can be set to null through its setter, so a vector is made before its
            // components are written.
            if (Velocity == null)
                Velocity = new Vector3D();

            Velocity.X = ((PlayerReplay)replay[idx]).DX;
            Velocity.Y = ((PlayerReplay)replay[idx]).DY;
            Velocity.Z = ((PlayerReplay)replay[idx]).DZ;

            // These are Render3D's blend arguments, so restoring them lets a replay blend poses as
            // the live game did; this overload leaves tweenTime as it is, unlike the other two.
            this.prevAnimation = ((PlayerReplay)replay[idx]).PrevAnimation;
            this.prevFrame     = ((PlayerReplay)replay[idx]).PrevFrame;
        }
        /// <summary>
        /// Plays back at a fractional index. The whole part picks the entry for discrete state, and
        /// positions are tweened between that entry and the next. Null entries mean "unchanged
        /// since the last real entry", so both indices are walked back to real snapshots. Example:
        /// idx 4.25 gives one = 4, two = 5 and dif = 0.75; if entry 5 is null, two falls back to 4
        /// and the position holds still.
        /// </summary>
        public void SetReplay(float idx)
        {
            int one = (int)idx;
            // dif is one minus the fractional part and is passed unchanged to
            // GameObjectReplay.Tween as its weight.
            float dif = 1.0f - (idx - one);
            // two is chosen before one is clamped. An idx past the end therefore still lands on
            // the last entry once the loops below pull both indices back into range.
            int two = one < replay.Count - 1 ? one + 1 : one;
            while (one > replay.Count - 1) one--;
            while (one > 0 && replay[one] == null) one--;
            while (two > replay.Count - 1 || (two > one && replay[two] == null)) two--;

            // Only the two positions are interpolated. Animation, frame, dive vector, velocity and
            // blend state all come from entry one, so they change in steps.
            previousPosition = replay[one].PreviousPosition != null ? GameObjectReplay.Tween(replay[one].PreviousPosition, replay[two].PreviousPosition, dif) : null;
            ar = GameObjectReplay.Tween(replay[one].Position, replay[two].Position, dif);
            diveVector = (replay[one] as PlayerReplay).Dive != null ? (replay[one] as PlayerReplay).Dive.Copy() : null;
            animation = replay[one].Animation;
            frame = replay[one].Frame;

            if (Velocity == null)
                Velocity = new Vector3D();

            Velocity.X = ((PlayerReplay)replay[one]).DX;
            Velocity.Y = ((PlayerReplay)replay[one]).DY;
            Velocity.Z = ((PlayerReplay)replay[one]).DZ;

            this.prevAnimation = ((PlayerReplay)replay[one]).PrevAnimation;
            this.prevFrame = ((PlayerReplay)replay[one]).PrevFrame;
            this.tweenTime = ((PlayerReplay)replay[one]).TweenTime;
        }
        /// <summary>
        /// Restores from a snapshot object instead of an index. diveVector is assigned directly, so
        /// afterwards the player and the snapshot refer to the same Dive vector, while the other
        /// overloads go through Copy.
        /// </summary>
        public override void SetReplay(GameObjectReplay r)
        {
            previousPosition = r.PreviousPosition != null ? r.PreviousPosition.Copy() : null;
            ar = r.Position.Copy();
            animation = r.Animation;
            frame = r.Frame;
            if (Velocity == null)
                Velocity = new Vector3D();

            Velocity.X = ((PlayerReplay)r).DX;
            Velocity.Y = ((PlayerReplay)r).DY;
            Velocity.Z = ((PlayerReplay)r).DZ;
            diveVector = (r as PlayerReplay).Dive;

            this.prevAnimation = ((PlayerReplay)r).PrevAnimation;
            this.prevFrame     = ((PlayerReplay)r).PrevFrame;
            this.tweenTime     = ((PlayerReplay)r).TweenTime;
        }
        /// <summary>
        /// Adds one entry per call while GameObjectReplay.DoUpdate is set, so a list index always
        /// equals a recorded tick. When the new snapshot IsSame as the latest real entry, a null is
        /// stored instead. The float SetReplay and the render code's replay lookups walk back over
        /// these nulls.
        /// </summary>
        public override void AddReplay()
        {
            if (GameObjectReplay.DoUpdate)
            {
                PlayerReplay r = new PlayerReplay(this);

                if (replay.Count == 0)
                    replay.Add(r);
                else
                {
                    // The loop stops at the first non-null entry from the end whichever way the
                    // comparison goes, so only the latest real snapshot is compared. The first
                    // entry is always real because an empty list takes r directly.
                    bool same = true;
                    for (int i = replay.Count - 1; i >= 0; i--)
                        if (replay[i] != null)
                            if (!r.IsSame((PlayerReplay)replay[i]))
                            {
                                same = false;
                                break;
                            }
                            else break;

                    if (same)
                        replay.Add(null);
                    else
                        replay.Add(r);
                }
            }
        }

        /// <summary>
        /// Writes 20 lines in a fixed order that Deserialize reads back one for one, so a new field
        /// must go in the same place in both. Vectors are written as x,y,z in invariant culture and
        /// a null vector as 0,0,0. The five enums go as integers on one comma-separated line, and
        /// booleans as 1 or 0.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {
            if (ar != null)
                dat.AppendLine(ar.X.ToString(CultureInfo.InvariantCulture) + "," + ar.Y.ToString(CultureInfo.InvariantCulture) + "," + ar.Z.ToString(CultureInfo.InvariantCulture));
            else dat.AppendLine("0,0,0");
            dat.AppendLine(animation);
            dat.AppendLine(frame + "");
            dat.AppendLine(fieldPosition);
            dat.AppendLine(power + "");
            dat.AppendLine((int)state + "," + (int)subState + "," + (int)role + "," + (int)subRole + "," + (int)prevState);
            dat.AppendLine(animationDone ? "1" : "0");
            dat.AppendLine(repeatAnimation ? "1" : "0");
            dat.AppendLine(moving ? "1" : "0");
            if (sourcePosition != null)
                dat.AppendLine(sourcePosition.X.ToString(CultureInfo.InvariantCulture) + "," + sourcePosition.Y.ToString(CultureInfo.InvariantCulture) + "," + sourcePosition.Z.ToString(CultureInfo.InvariantCulture));
            else dat.AppendLine("0,0,0");
            if (targetPosition != null)
                dat.AppendLine(targetPosition.X.ToString(CultureInfo.InvariantCulture) + "," + targetPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + targetPosition.Z.ToString(CultureInfo.InvariantCulture));
            else dat.AppendLine("0,0,0");
            dat.AppendLine(targetAnimation);
            if (velocity != null)
                dat.AppendLine(velocity.X.ToString(CultureInfo.InvariantCulture) + "," + velocity.Y.ToString(CultureInfo.InvariantCulture) + "," + velocity.Z.ToString(CultureInfo.InvariantCulture));
            else dat.AppendLine("0,0,0");
            if (originalPos != null)
                dat.AppendLine(originalPos.X.ToString(CultureInfo.InvariantCulture) + "," + originalPos.Y.ToString(CultureInfo.InvariantCulture) + "," + originalPos.Z.ToString(CultureInfo.InvariantCulture));
            else dat.AppendLine("0,0,0");
            dat.AppendLine(lastApproachX + "");
            dat.AppendLine(test ? "1" : "0");
            dat.AppendLine(score + "");
            dat.AppendLine(scoreCount + "");
            dat.AppendLine(hit + "");
            dat.AppendLine(faced + "");
        }
        /// <summary>
        /// Reads the 20 lines Serialize wrote. It writes field by field into the existing ar,
        /// sourcePosition, targetPosition, velocity and originalPos objects, so each must be
        /// non-null before the call or a NullReferenceException is thrown. Enums and flags are
        /// assigned to the fields directly, bypassing the State, SubState and Role setters, so no
        /// animation switch or sheet lookup runs while loading.
        /// </summary>
        public void Deserialize(StringReader dat)
        {
            string line = dat.ReadLine();
            string[] vals = line.Split(',');
            ar.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            ar.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            ar.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);
            animation = dat.ReadLine();
            frame = int.Parse(dat.ReadLine());
            fieldPosition = dat.ReadLine();
            power = float.Parse(dat.ReadLine());
            line = dat.ReadLine();
            vals = line.Split(',');
            state = (PlayerState)int.Parse(vals[0]);
            subState = (PlayerSubState)int.Parse(vals[1]);
            role = (PlayerRole)int.Parse(vals[2]);
            subRole = (PlayerSubRole)int.Parse(vals[3]);
            prevState = (PlayerState)int.Parse(vals[4]);
            // Any text other than exactly "1" reads as false.
            animationDone = dat.ReadLine().CompareTo("1") == 0;
            repeatAnimation = dat.ReadLine().CompareTo("1") == 0;
            moving = dat.ReadLine().CompareTo("1") == 0;
            line = dat.ReadLine();
            vals = line.Split(',');
            sourcePosition.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            sourcePosition.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            sourcePosition.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);
            line = dat.ReadLine();
            vals = line.Split(',');
            targetPosition.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            targetPosition.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            targetPosition.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);
            targetAnimation = dat.ReadLine();
            line = dat.ReadLine();
            vals = line.Split(',');
            velocity.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            velocity.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            velocity.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);
            line = dat.ReadLine();
            vals = line.Split(',');
            originalPos.X = float.Parse(vals[0], CultureInfo.InvariantCulture);
            originalPos.Y = float.Parse(vals[1], CultureInfo.InvariantCulture);
            originalPos.Z = float.Parse(vals[2], CultureInfo.InvariantCulture);
            lastApproachX = float.Parse(dat.ReadLine());
            test = dat.ReadLine().CompareTo("1") == 0;
            score = float.Parse(dat.ReadLine());
            scoreCount = int.Parse(dat.ReadLine());
            hit = int.Parse(dat.ReadLine());
            faced = int.Parse(dat.ReadLine());
        }
        /// <summary>
        /// ForceStop, Stop and the batsman reset at the end of Update save the state here before
        /// they change it.
        /// </summary>
        public PlayerState PrevState { get { return prevState; } set { prevState = value; } }
        /// <summary>
        /// Called at the start of MoveTo, WalkTo and DiveTo. Clearing atDefense lets the next
        /// switch into Hitting capture a fresh ball position for the batsman's defensive turn.
        /// </summary>
        public void Reset()
        {
            atDefense = null;
            tail.Clear();
        }
        /// <summary>
        /// Ball position that SwitchAnimation captures on entering Hitting. The render methods turn
        /// a batsman toward it during defense animations, and null turns that off.
        /// </summary>
        public Vector3D atDefense = new Vector3D();
        /// <summary>
        /// Pitch centre, written only inside Face. The render methods read it as a fallback facing
        /// target and to decide dive mirroring, so it holds whatever the last Face call stored.
        /// </summary>
        private Vector3D pp = new Vector3D();
        /// <summary>
        /// When set, throw animations face along this vector instead of toward the pitch centre.
        /// </summary>
        public Vector3D throwDir;
        /// <summary>
        /// Read only by RenderNoUpdate, where it skips recomputing the facing direction.
        /// </summary>
        public bool InReplay;
        /// <summary>
        /// Returns Position shifted by 8 on X and 16 on Y. One cached vector is overwritten on
        /// every read, so a caller holding an earlier result sees it change on the next read.
        /// </summary>
        public Vector3D ActualPosition 
        { 
            get 
            { 
                if (actualPosition == null)
                    actualPosition = new Vector3D();
                actualPosition.X = Position.X + 8;
                actualPosition.Y = Position.Y + 16;
                actualPosition.Z = Position.Z;
                return actualPosition;
            } 
        }
        private Vector3D actualPosition;
        public Vector3D Position { get { return ar; } set { ar = value; } }
        public int Faced { get { return faced; } set { faced = value; } }
        public int Hit { get { return hit; } set { hit = value; } }
        public int ScoreCount { get { return scoreCount; } set { scoreCount = value; } }
        public float Score { get { return score; } set { score = value; } }
        public bool Test { get { return test; } set { test = value; } }
        public float LastApproach { get { return lastApproachX; } set { lastApproachX = value; } }
        public Vector3D Target { set { targetPosition = value; } get { return targetPosition; } }
        /// <summary>
        /// The render methods only check whether this name contains "slip", and if it does they
        /// drop the Y component of a dive's direction.
        /// </summary>
        protected string fieldPosition;
        protected List<Vector3D> tail = new List<Vector3D>();
        /// <summary>
        /// Timer threshold for one frame step, recomputed by Update on every call. The renderers
        /// draw frame + timer / maxTimer to place the pose between frames.
        /// </summary>
        protected float maxTimer;
        protected float power;
        /// <summary>
        /// A direct write skips SwitchAnimation; the State property runs it.
        /// </summary>
        public PlayerState state;
        /// <summary>
        /// As with state: the SubState property runs SwitchAnimation, and a direct write does not.
        /// </summary>
        public PlayerSubState subState;
        protected PlayerRole role;
        protected PlayerSubRole subRole;
        /// <summary>
        /// True once a non-repeating animation reaches its last frame or the player stops. Update
        /// returns early while it is set, except during dives.
        /// </summary>
        protected bool animationDone;
        protected bool repeatAnimation;
        protected bool moving;
        private Vector3D divePosition;
        protected Vector3D sourcePosition;
        /// <summary>
        /// Destination for MoveTo, WalkTo and DiveTo; Update steers fielders toward it and stops on
        /// arrival. Stop sets it to a copy of the current position, and ForceStop sets it to null,
        /// which Update reads as having no destination.
        /// </summary>
        protected Vector3D targetPosition;
        /// <summary>
        /// Animation chosen by the last move command; Serialize saves it.
        /// </summary>
        protected string targetAnimation;
        protected Vector3D velocity;
        protected Vector3D originalPos;
        protected float lastApproachX;
        protected bool test;
        protected float score;
        protected int scoreCount;
        protected int hit;
        protected int faced;
        protected PlayerState prevState;
        /// <summary>
        /// Velocity at the start of a dive. The render methods read its X and Y to orient the
        /// diving body even after Update has slowed the real velocity.
        /// </summary>
        public Vector3D diveVector;
        /// <summary>
        /// When true, setting Animation keeps the given name instead of letting SwitchAnimation
        /// replace it with one derived from state and subState.
        /// </summary>
        public bool IgnoreSwitch;
        /// <summary>
        /// Successive distinct non-"base" animation names. Update uses it to find the animation a
        /// hit or leave blends from, and ResetTween clears it.
        /// </summary>
        private List<string> animHistory = new List<string>();
        /// <summary>
        /// Last frame seen for each animation name, so a blend can start from the pose where the
        /// earlier animation stopped.
        /// </summary>
        protected Dictionary<string, int> lastframe = new Dictionary<string, int>();
        /// <summary>
        /// Blend source passed to Render3D. A null prevAnimation and a prevFrame of -1 are the
        /// values ResetTween sets.
        /// </summary>
        public string prevAnimation;
        public int prevFrame = -1;
        /// <summary>
        /// Blend progress passed to Render3D. Update adds 5 per unit of ratio and caps it at 100,
        /// so a full blend takes 20 units of ratio.
        /// </summary>
        public float tweenTime;
        public float Alpha { get { return alpha; } set { alpha = value; } }
        /// <summary>
        /// Frame count of the current animation: from the role's 3D model when there is one,
        /// else from the sprite sheet; -1 when neither has the animation.
        /// </summary>
        public int Frames
        {
            get
            {
                // Any role not listed falls to the "bowler" model key, and that is the only way
                // Bowler reaches it.
                string key = role == PlayerRole.Fielder ? "fielder" : role == PlayerRole.Keeper ? "keeper" : role == PlayerRole.Batsman ? "batsman" : role == PlayerRole.Umpire ? "umpire" : "bowler";
                AnimatedModel m = ModelCache.FetchModel(key);
                if (m != null && animation != null && m.Animations.ContainsKey(animation))
                    return m.Animations[animation].Frames.Count;
                if (Resources.Sprites.SpritesheetManager.Instance.FindSpriteSheet(sheet) && Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites.ContainsKey(sprite) &&
                    Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations.ContainsKey(animation))
                    return Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount;
                return -1;
            }
        }

        /// <summary>
        /// Starts with empty sheet, sprite and animation names, which the Role setter and
        /// UpdateSheets fill in later. sourcePosition and targetPosition start null, which Update
        /// reads as having no destination, and maxTimer is 10 until the first Update recomputes it.
        /// </summary>
        public Player()
        {
            id = "Player";
            sheet = "";
            sprite = "";
            animation = "";
            frame = 0;
            velocity = new Vector3D();
            originalPos = new Vector3D();

            maxTimer = 10;
            lastApproachX = -10;
            replay = new List<GameObjectReplay>();
        }
        public string FieldPosition { get { return fieldPosition; } set { fieldPosition = value;} }
        /// <summary>
        /// Stamina lives in the shared player description looked up by Name, not in this object.
        /// With no description the getter reports 10 and the setter discards the value.
        /// </summary>
        public float Stamina { 
            get 
            { 
                if (PlayerDescriptionManager.Instance.List.ContainsKey(Name))
                    return PlayerDescriptionManager.Instance.List[Name].Stamina; 
                return 10;
            } 
            set 
            { 
                // Clamps to 0–10 before storing, so -3 becomes 0 and 12 becomes 10.
                float tmp = value;
                
                if (tmp < 0) 
                    tmp = 0;
                else if (tmp > 10) 
                    tmp = 10;
                

                if (PlayerDescriptionManager.Instance.List.ContainsKey(Name))
                    PlayerDescriptionManager.Instance.List[Name].Stamina = tmp; 
            } 
        }
        public Vector3D OriginalPosition
        {
            get { return originalPos; }
            set { originalPos = value; }
        }
        /// <summary>
        /// SetPosition records the current position through Copy as the home spot, and
        /// ResetPosition puts a Copy of that spot back into ar.
        /// </summary>
        public void SetPosition() { originalPos = ar.Copy(); }
        public void ResetPosition() { ar = originalPos.Copy(); }
        public float Power
        {
            get { return power; }
            set { power = value; }
        }
        public Vector3D Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        /// <summary>
        /// Every assignment triggers SwitchAnimation, which may pick a new animation, reset the
        /// frame and rewrite subState. Because it reads both state and subState, the later of two
        /// assignments decides the result.
        /// </summary>
        public PlayerState State
        {
            get { return state; }
            set
            {
                if (animation.IndexOf("div") != -1)
                {
                    Console.Write("");
                }
                state = value;
                SwitchAnimation();
            }
        }
        public PlayerSubState SubState
        {
            get { return subState; }
            set
            {
                subState = value;
                SwitchAnimation();
            }
        }
        /// <summary>
        /// Order matters. SwitchSpritesheet sets default sheet names, SwitchAnimation picks an
        /// animation for the new role, and UpdateSheets resolves the team sheet and texture.
        /// UpdateSheets runs three times per assignment: once inside each helper and once here.
        /// </summary>
        public PlayerRole Role
        {
            get { return role; }
            set
            {
                role = value;
                SwitchSpritesheet();
                SwitchAnimation();
                UpdateSheets();
            }
        }
        public PlayerSubRole SubRole
        {
            get { return subRole; }
            set 
            { 
                subRole = value;
                SwitchAnimation();
            }
        }
        public bool RepeatAnimation
        {
            get { return repeatAnimation; }
            set { repeatAnimation = value; }
        }
        private static Dictionary<string, bool> check = new Dictionary<string, bool>();
        private static List<string> fileCache = new List<string>();
        /// <summary>
        /// Scales the colour so its weighted brightness sqrt(0.299r² + 0.587g² + 0.114b²) equals b
        /// while keeping the channel ratios. Example: grey 0.5 has brightness 0.5, so b = 0.9
        /// multiplies each channel by 1.8, giving 0.9. Black has brightness 0 and is returned
        /// unchanged, which avoids dividing by zero.
        /// </summary>
        private Colour Brighten(Colour c, float b)
        {
            float wr = 0.299f;
            float wg = 0.587f;
            float wb = 0.114f;

            float p = (float)(Math.Sqrt(c.Red * c.Red * wr + c.Green * c.Green * wg + c.Blue * c.Blue * wb));
            if (p > 0)
            {
                float r = b / p;
                return new Colour(c.Red * r, c.Green * r, c.Blue * r);
            }
            return c;
        }

        /// <summary>
        /// Moves each channel away from the same weighted brightness p by factor s: s below 1 pulls
        /// toward grey and s above 1 pushes away. Example: pure red (1,0,0) has p ≈ 0.547, and s =
        /// 0.8 gives about (0.909, 0.109, 0.109).
        /// </summary>
        private Colour Saturate(Colour c, float s)
        {
            float pr = 0.299f;
            float pg = 0.587f;
            float pb = 0.114f;
            float p = (float)Math.Sqrt(c.Red * c.Red * pr + c.Green * c.Green * pg + c.Blue * c.Blue * pb);
            return new Colour(p + (c.Red - p) * s, p + (c.Green - p) * s, p + (c.Blue - p) * s);
        }

        private System.Drawing.Color Convert(Colour c)
        {
            return System.Drawing.Color.FromArgb(255, Math.Max(0, Math.Min(255, (int)(c.Red * 255.0f))), Math.Max(0, Math.Min(255, (int)(c.Green * 255.0f))), Math.Max(0, Math.Min(255, (int)(c.Blue * 255.0f))));
        }

        /// <summary>
        /// Picks the team sprite sheet for the current role and, when 3D is on, makes sure the
        /// team- and skin-coloured texture file exists and is loaded. Returns false when the player
        /// cannot be drawn yet (no real name, or no team found outside Test mode). Every render and
        /// update stops early on false.
        /// </summary>
        public bool UpdateSheets()
        {
            // Umpires need neither a team sheet nor a repainted texture, so they always pass.
            if (role == PlayerRole.Umpire)
                return true;

            // Later code indexes player descriptions by Name, so a player with no name, or the
            // name "Player", is refused.
            if (String.IsNullOrEmpty(Name) || Name.CompareTo("Player") == 0)
                return false;

            string stype = "";

            // stype is the sprite sheet prefix. Any role other than batsman, bowler or fielder
            // falls to the keeper prefix, which after the umpire exit means only Keeper.
            if (role == PlayerRole.Batsman)
            {
                stype = "batsman_";
                sprite = "batsman";
            }
            else if (role == PlayerRole.Bowler)
            {
                stype = "bowler_";
                sprite = "bowler";
            }
            else if (role == PlayerRole.Fielder)
            {
                stype = "fielder_";
                sprite = "fielder";
            }
            else
            {
                stype = "keeper_";
                sprite = "keeper";
            }
            // The team is looked up by player name among the batting and bowling sides. In Test
            // mode, when no team is found, abbr stays empty and the sheet name is the bare prefix,
            // such as "batsman_".
            Team t = TeamManager.Instance.FindTeam(Name, TeamManager.Instance.BattingTeam, TeamManager.Instance.BowlingTeam);
            if (t == null && !test) 
                return false;
            string abbr = "";
            abbr = t != null ? t.Abbrev : "";

            // pic is the stock texture read from the working folder. picz is the generated file
            // under Game.APPFOLDER, named from the Test marker, the team's Animation key and the
            // player's SkinColour, so each team and skin tone gets its own file. Example: outside
            // Test mode, a fielder with team key K and skin 40 gets
            // Cricketer_clothing_team1_K40.png.
            string pic = String.Empty, picz = String.Empty;
            Colour c = null, cz = null;

            // The batsman takes the batting team's flag colour and the other three roles take the
            // bowling team's. c is the flag's dominant colour times 1.125, and cz is c times a
            // further 1.25; the two colours are used for different pixel classes below.
            if (role == PlayerRole.Batsman)
            {
                pic       = ".\\models\\batsman\\Cricketer_skin_character1.png";
                picz      = Game.APPFOLDER+"\\models\\batsman\\Cricketer_skin_character1_" + (test ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
                c = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation].Frames[0].DominantColour;
                c = c.Multiply(1.125f);
                cz = c.Multiply(1.25f);
            }
            else if (role == PlayerRole.Fielder)
            {
                pic = ".\\models\\fielder\\Cricketer_clothing_team1.png";
                picz = Game.APPFOLDER+"\\models\\fielder\\Cricketer_clothing_team1_" + (test ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
                c = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation].Frames[0].DominantColour;
                c = c.Multiply(1.125f);
                cz = c.Multiply(1.25f);
            }
            else if (role == PlayerRole.Keeper)
            {
                pic = ".\\models\\wicketkeeper\\Cricketer_clothing_team1.png";
                picz = Game.APPFOLDER+"\\models\\wicketkeeper\\Cricketer_clothing_team1_" + (test ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
                c = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation].Frames[0].DominantColour;
                c = c.Multiply(1.125f);
                cz = c.Multiply(1.25f);
            }
            else if (role == PlayerRole.Bowler)
            {
                pic = ".\\models\\bowler\\Cricketer_skin_character1.png";
                picz = Game.APPFOLDER+"\\models\\bowler\\Cricketer_skin_character1_" + (test ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
                try
                {
                    c = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation].Frames[0].DominantColour;
                }
                catch (Exception)
                {
                    Console.WriteLine("");
                }
                c = c.Multiply(1.125f);
                cz = c.Multiply(1.25f);
            }
            else
                return true;

            // Test mode ignores team colours and paints with white.
            if (test)
            {
                c = Colour.White;
                cz = Colour.White;
            }
            
            c.Fix();
            cz.Fix();

            // Both colours are brought to weighted brightness 0.9 by Brighten and then pulled 20%
            // toward grey by Saturate.
            c = Saturate(Brighten(c, 0.9f), 0.8f);
            cz = Saturate(Brighten(cz, 0.9f), 0.8f);
            c.Fix();
            cz.Fix();

            // The per-team sprite sheet is built only when SpritesheetManager does not have it. If
            // its .ss file is absent on disk, it is copied from the stock sheet with three header
            // lines naming the team sheet, sprite and texture, and the stock bitmap is copied
            // beside it when the team bitmap is absent. The sheet is then registered whether it
            // was just written or already on disk.
            if (!SpritesheetManager.Instance.FindSpriteSheet(stype + abbr))
            {
                string file = Game.APPFOLDER+"\\textures\\set_" + stype + abbr + ".ss";
                if (!Cricket.Utility.File.DoesExist(file))
                {
                    string[] lines = new string[3];
                    if (role == PlayerRole.Batsman)
                    {
                        lines[0] = "<spritesheet name=\"batsman_" + abbr + "\">";
                        lines[1] = "\t<sprite name=\"batsman\">";
                        lines[2] = "\t  <texture name=\"" + Game.APPFOLDER+"\\textures\\set_batsman_" + abbr + ".bmp\">";
                    }
                    else if (role == PlayerRole.Bowler)
                    {
                        lines[0] = "<spritesheet name=\"bowler_" + abbr + "\">";
                        lines[1] = "\t<sprite name=\"bowler\">";
                        lines[2] = "\t  <texture name=\"" + Game.APPFOLDER+"\\textures\\set_bowler_" + abbr + ".bmp\">";
                    }
                    else if (role == PlayerRole.Fielder)
                    {
                        lines[0] = "<spritesheet name=\"fielder_" + abbr + "\">";
                        lines[1] = "\t<sprite name=\"fielder\">";
                        lines[2] = "\t  <texture name=\"" + Game.APPFOLDER+"\\textures\\set_fielder_" + abbr + ".bmp\">";
                    }
                    else
                    {
                        lines[0] = "<spritesheet name=\"keeper_" + abbr + "\">";
                        lines[1] = "\t<sprite name=\"keeper\">";
                        lines[2] = "\t  <texture name=\"" + Game.APPFOLDER+"\\textures\\set_keeper_" + abbr + ".bmp\">";
                    }
                    // stype without its trailing underscore names the stock file, so "fielder_"
                    // reads set_fielder.ss.
                    Cricket.Utility.File.CopyFile(".\\textures\\set_" + stype.Substring(0, stype.Length - 1) + ".ss", file, lines);
                    
                    if (!Cricket.Utility.File.DoesExist(Game.APPFOLDER+"\\textures\\set_" + stype + abbr + ".bmp"))
                        Cricket.Utility.File.CopyFile(".\\textures\\set_" + stype.Substring(0, stype.Length - 1) + ".bmp", Game.APPFOLDER+"\\textures\\set_" + stype + abbr + ".bmp");
                }
                SpritesheetManager.Instance.AddSpriteSheet(file);
            }

            // From here the sheet name carries the team abbreviation. Update only steps frames
            // while SpritesheetManager finds this sheet.
            sheet = stype + abbr;

            // In 2D mode no repainted texture is needed.
            if (!OptionsManager.Instance.Use3D)
                return true;

            // fileCache and check are static and shared by every Player. fileCache remembers
            // generated files found on disk, and check records files written in this process, so
            // each team and skin combination is painted at most once.
            if (!fileCache.Contains(picz) && System.IO.File.Exists(picz))
                fileCache.Add(picz);

            
            if (!check.ContainsKey(picz) || check[picz] == false)
            {
                if (!fileCache.Contains(picz))
                {
                    Color[] tones = new Color[]
                    {
                        Color.FromArgb(255, 229, 200), Color.FromArgb(255, 218, 190),
                        Color.FromArgb(255, 206, 180), Color.FromArgb(255, 195, 170),
                        Color.FromArgb(240, 184, 160), Color.FromArgb(225, 172, 150),
                        Color.FromArgb(210, 161, 140), Color.FromArgb(195, 149, 130),
                        Color.FromArgb(180, 138, 120), Color.FromArgb(165, 126, 110),
                        Color.FromArgb(150, 114, 100), Color.FromArgb(135, 103, 90),
                        Color.FromArgb(120, 92, 80), Color.FromArgb(105, 80, 70),
                        Color.FromArgb(90, 69, 60), Color.FromArgb(75, 57, 50),
                        Color.FromArgb(60, 46, 40), Color.FromArgb(45, 34, 30)
                    };
                    float skin = PlayerDescriptionManager.Instance.List[Name].SkinColour / 100f;
                    // SkinColour 50 gives skin 0.5 and lower = (int)(0.5 × 18) = 9. lower and upper
                    // are capped at the last entry, so 100 gives lower = upper = 17.
                    int lower = Math.Min((int)(skin * (float)tones.Length), tones.Length - 1);
                    int upper = Math.Min(lower + 1, tones.Length - 1);
                    // blend measures how far skin lies past lower's position on a scale with
                    // tones.Length − 1 steps, and the three channels mix tones[lower] and
                    // tones[upper] by it. Example: SkinColour 25 gives skin 0.25, lower 4, upper 5
                    // and blend 0.25 − 4/17 ≈ 0.015, so the result is almost exactly tones[4].
                    float blend = skin - (float)lower / (float)(tones.Length - 1);
                    float red = (float)tones[lower].R * (1f - blend) + (float)tones[upper].R * blend;
                    float green = (float)tones[lower].G * (1f - blend) + (float)tones[upper].G * blend;
                    float blue = (float)tones[lower].B * (1f - blend) + (float)tones[upper].B * blend;
                    Color skinTone = Color.FromArgb((int)red, (int)green, (int)blue);
                    // Pixels within 42 of lightSkin, or within 20 of darkSkin, on every channel
                    // are repainted with skinTone in the second pass.
                    Color lightSkin = Color.FromArgb(219, 171, 142);
                    Color darkSkin = Color.FromArgb(194, 129, 100);
                    // Capping each channel at 1 keeps its product with a shade of at most 255
                    // inside Color.FromArgb's 0–255 range; FromArgb throws ArgumentException above
                    // it.
                    c.Red = Math.Min(c.Red, 1f);
                    c.Green = Math.Min(c.Green, 1f);
                    c.Blue = Math.Min(c.Blue, 1f);
                    cz.Red = Math.Min(cz.Red, 1f);
                    cz.Green = Math.Min(cz.Green, 1f);
                    cz.Blue = Math.Min(cz.Blue, 1f);
                     
                    // Pixels are always read from the untouched source and written to a copy, so
                    // both passes classify source colours. A pixel that matches in both passes
                    // ends with the skin colour because that pass runs last.
                    using (Bitmap source = new Bitmap(pic))
                    {
                        using (Bitmap target = new Bitmap(source))
                        {
                            // The first pass covers rows 256–511 for batsman and bowler and rows
                            // 0–255 for fielder and keeper. The second pass always covers rows
                            // 256–511, so the stock image must be at least 512 pixels tall or
                            // GetPixel throws.
                            int rowStart = 0;
                            int rowEnd = 256;
                            if (role == PlayerRole.Batsman || role == PlayerRole.Bowler)
                            {
                                rowStart = 256;
                                rowEnd = 512;
                            }
                            else if (role == PlayerRole.Keeper)
                            {
                                rowStart = 0;
                                rowEnd = 256;
                            }
                            
                            for (int i = rowStart; i < rowEnd; i++)
                            {
                                for (int j = 0; j < source.Width; j++)
                                {
                                    Color pixel = source.GetPixel(j, i);
                                    // rg is red minus green and gb is green minus blue; together
                                    // they choose among the three pixel classes below.
                                    float rg = (float)pixel.R - (float)pixel.G;
                                    float gb = (float)pixel.G - (float)pixel.B;
                                    // Fielder only: near-black pixels, with every channel under
                                    // 16, become the team colour c at full shade 255.
                                    if (role == PlayerRole.Fielder && ((int)pixel.R) < 16 
                                        && ((int)pixel.G) < 16
                                        && ((int)pixel.B) < 16)
                                    {
                                        float shade = 255f;
                                        target.SetPixel(j, i, Color.FromArgb((int)(c.Red * shade), (int)(c.Green * shade), (int)(c.Blue * shade)));
                                    }
                                    else if ((float)Math.Abs(Math.Abs(rg) - Math.Abs(gb)) < 8f && (int)pixel.R > 168)
                                    {
                                        // Pixels whose |R−G| and |G−B| differ by under 8 and whose
                                        // red exceeds 168 get c scaled by their own brightness.
                                        // Example: (200,200,200) gives shade 600/768 × 255 ≈ 199,
                                        // so a c.Red of 0.5 becomes red 99.
                                        float shade = (float)(pixel.R + pixel.G + pixel.B) / 768f * 255f;
                                        target.SetPixel(j, i, Color.FromArgb((int)(c.Red * shade), (int)(c.Green * shade), (int)(c.Blue * shade)));
                                    }
                                    else if (rg < 0f && gb > 0f)
                                    {
                                        // Pixels where green exceeds both red and blue take the
                                        // stronger colour cz at the same brightness-based shade.
                                        float shade = (float)(pixel.R + pixel.G + pixel.B) / 768f * 255f;
                                        target.SetPixel(j, i, Color.FromArgb((int)(cz.Red * shade), (int)(cz.Green * shade), (int)(cz.Blue * shade)));
                                    }
                                }
                                // Game.UpdateLoader runs every 16 rows of this GetPixel/SetPixel
                                // loop, so a 256-row band makes 16 calls.
                                if (i % 16 == 0)
                                    Game.UpdateLoader(1.5f, false, 500, true);
                            }

                            int colStart = 0;
                            int colEnd = source.Width;
                            rowStart = 256;
                            rowEnd = 512;

                            for (int k = rowStart; k < rowEnd; k++)
                            {
                                for (int l = colStart; l < colEnd; l++)
                                {
                                    Color pixel = source.GetPixel(l, k);
                                    if ((Math.Abs(pixel.R - lightSkin.R) < 42 && Math.Abs(pixel.G - lightSkin.G) < 42 && Math.Abs(pixel.B - lightSkin.B) < 42) || (Math.Abs(pixel.R - darkSkin.R) < 20 && Math.Abs(pixel.G - darkSkin.G) < 20 && Math.Abs(pixel.B - darkSkin.B) < 20))
                                    {
                                        // Repainted pixels keep their shading. shade runs from 0.5
                                        // for black to just under 1.0 for white; for example,
                                        // (219,171,142) sums to 532 and gives 0.5 + 532/768 × 0.5
                                        // ≈ 0.846 times skinTone.
                                        float shade = 0.5f + (float)(pixel.R + pixel.G + pixel.B) / 768f * 0.5f;
                                        target.SetPixel(l, k, Color.FromArgb((int)((float)skinTone.R * shade), (int)((float)skinTone.G * shade), (int)((float)skinTone.B * shade)));
                                    }
                                }
                                if (k % 16 == 0)
                                    Game.UpdateLoader(1.5f, false, 500, true);
                            }
                            // Once saved, the file is found by the fileCache test on later calls,
                            // and check records it for this process.
                            target.Save(picz);
                        }
                    }
                    check.Add(picz, true);
                }
            }
            // The texture is registered under its own path. Render and GetTexture later fetch it
            // by the same path, built from role, team key and SkinColour, when their isTest
            // matches Test.
            if (TextureManager.Instance.GetTexture(picz) == null)
                TextureManager.Instance.AddTexture(picz, new TextureDescription());

            return true;
        }
        public string Sheet { get { return sheet; } set { sheet = value; } }
        public string Sprite { get { return sprite; } set { sprite = value; } }
        /// <summary>
        /// Sets the stock sheet, sprite and starting animation with frame 0 for batsman, bowler and
        /// fielder; keeper and umpire keep their current names. UpdateSheets then swaps in the
        /// team-specific sheet when it succeeds.
        /// </summary>
        private void SwitchSpritesheet()
        {
            switch (role)
            {
                case PlayerRole.Batsman:
                    sheet = "batsman";
                    sprite = "batsman";
                    animation = "base";
                    frame = 0;
                    break;
                case PlayerRole.Bowler:
                    sheet = "bowler";
                    sprite = "bowler";
                    animation = "base";
                    frame = 0;
                    break;
                case PlayerRole.Fielder:
                    sheet = "fielder";
                    sprite = "fielder";
                    animation = "run_right";
                    frame = 0;
                    break;
            }

            UpdateSheets();
        }
        /// <summary>
        /// Classifies the player's offset from the pitch centre by its larger axis: 0 toward +X, 1
        /// toward −X, 2 toward −Y and 3 toward +Y, with equal offsets going to the Y test. Example:
        /// dx = 30 and dy = 10 give 0, which SwitchAnimation maps to throw_left or pickup_left.
        /// </summary>
        private int GetDirection()
        {
            Vector3D tmp = Pitch.Instance.Position.Copy();
            tmp.X += PitchDescription.PITCH_WIDTH / 2;
            tmp.Y += PitchDescription.PITCH_LENGTH / 2;
            float dx = ar.X - tmp.X;
            float dy = ar.Y - tmp.Y;
            if (Math.Abs(dx) > Math.Abs(dy))
                if (dx > 0)
                    return 0;
                else
                    return 1;
            else
                if (dy < 0)
                    return 2;
                else
                    return 3;
        }
        /// <summary>
        /// Chooses the animation first from state and then from subState, which overrides it for
        /// keeper, bowler and umpire, and for a batsman outside the Waiting states. It does nothing
        /// while a walk animation plays, so state changes cannot interrupt WalkTo.
        /// </summary>
        private void SwitchAnimation()
        {
            if (animation.IndexOf("walk") == -1)
            {
                int currentFrame = frame;
                string currentAnim = animation;

                repeatAnimation = false;
                frame = 0;

                // Leaving a dive goes through the Animation setter, which resets the frame and,
                // unless IgnoreSwitch is set, calls SwitchAnimation again for "base". That inner
                // call finishes the work, and the outer call then repeats it for the same state.
                if (this.animation.StartsWith("dive"))
                    Animation = "base";
                // States without a case here (Running, Bowling, Hit, Celebrating) keep whatever
                // animation is already set.
                switch (state)
                {
                    case PlayerState.Waiting: animation = "base"; break;
                    case PlayerState.Waiting2: animation = "base2"; break;
                    case PlayerState.Waiting3: animation = "base3"; break;
                    case PlayerState.FumbleHigh: animation = "fumble_high"; subState = PlayerSubState.FumbleHigh; break;
                    case PlayerState.FumbleLow: animation = "fumble_low"; subState = PlayerSubState.FumbleLow; break;
                    case PlayerState.Hitting: animation = "base"; break;
                    case PlayerState.Celebrate: animation = "celebrate"; break;
                    case PlayerState.Throwing: 
                        subState = PlayerSubState.DirectionNorth;
                        animation = "throw"; 
                        repeatAnimation = false;
                        // In 2D the sheet has one throw per direction, picked from where the
                        // player stands relative to the pitch centre. In 3D a single "throw" is
                        // used and the render code turns the model.
                        if (!OptionsManager.Instance.Use3D)
                        {
                            int dir = GetDirection();
                            switch (dir)
                            {
                                case 0: animation = "throw_left"; break;
                                case 1: animation = "throw_right"; break;
                                case 2: animation = "throw_down"; break;
                                case 3: animation = "throw_up"; break;
                            }
                        }
                        break;
                    case PlayerState.Pickup: 
                        subState = PlayerSubState.DirectionNorth;
                        animation = "pickup"; 
                        repeatAnimation = false;
                        if (!OptionsManager.Instance.Use3D)
                        {
                            int dir = GetDirection();
                            switch (dir)
                            {
                                case 0: animation = "pickup_left"; break;
                                case 1: animation = "pickup_right"; break;
                                case 2: animation = "pickup_down"; break;
                                case 3: animation = "pickup_up"; break;
                            }
                        }
                        break;
                    case PlayerState.Catch: 
                        subState = PlayerSubState.DirectionNorth;
                        animation = "catch"; 
                        repeatAnimation = false; 
                        break;
                    case PlayerState.CatchSlip:
                        subState = PlayerSubState.DirectionNorth;
                        animation = "catch_slip";
                        repeatAnimation = false;
                        break;
                    case PlayerState.CatchOutfield:
                        subState = PlayerSubState.DirectionNorth;
                        animation = "catch_outfield";
                        repeatAnimation = false;
                        break;
                    case PlayerState.CatchReverse:
                        subState = PlayerSubState.DirectionNorth;
                        animation = "catch_reverse";
                        repeatAnimation = false;
                        break;
                }

                // Fielders never reach the sub-state mapping. A batsman reaches it only outside
                // the three Waiting states, because the test looks for "waiting" in the state
                // name, so a batsman's idle stance is decided by state alone.
                if ((role != PlayerRole.Fielder && role != PlayerRole.Batsman) || (role == PlayerRole.Batsman && state.ToString().ToLower().IndexOf("waiting") == -1))
                {
                    switch (subState)
                    {
                        case PlayerSubState.Runup:
                            switch (subRole)
                            {
                                // Run-ups loop (repeatAnimation is set after this switch); a
                                // sub-role with no case keeps the previous animation.
                                case PlayerSubRole.Seamer: animation = "runup_fast"; break;
                                case PlayerSubRole.Spinner: animation = "runup_slow"; break;
                            }
                            repeatAnimation = true;
                            break;
                        case PlayerSubState.AppealArms:
                            // Appeals call Stop first, which halts movement and faces the pitch
                            // unless a busy animation is still playing, and then pick the appeal
                            // animation.
                            Stop();
                            animation = "appeal_stand";
                            break;
                        case PlayerSubState.AppealKneel:
                            Stop();
                            animation = "appeal_kneel";
                            break;
                        case PlayerSubState.Bowl:
                            switch (subRole)
                            {
                                case PlayerSubRole.Seamer: animation = "bowl_fast"; break;
                                case PlayerSubRole.Spinner: animation = "bowl_slow"; break;
                            }
                            // Whatever the subRole chose, the final bowling animation comes from
                            // the active bowler description's type: leg spin gives bowl_leg, off
                            // spin gives bowl_off and every other type gives bowl_fast.
                            if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.LegSpin)
                                animation = "bowl_leg";
                            else if (PlayerDescriptionManager.Instance.ActiveBowlerDescription.Type == PlayerDescription.BowlerType.OffSpin)
                                animation = "bowl_off";
                            else
                                animation = "bowl_fast";
                            repeatAnimation = false;
                            break;
                        // The hit and stroke cases write state = Hitting to the field directly,
                        // not through State, so no second switch runs.
                        case PlayerSubState.HitHigh:
                            animation = "hit_head";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.FumbleLow:
                            animation = "fumble_low";
                            state = PlayerState.Catch;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.FumbleHigh:
                            animation = "fumble_high";
                            state = PlayerState.Catch;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.HitMid:
                            animation = "hit_arm";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.HitLow:
                            animation = "hit_mid";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotBackfootDefensive:
                            animation = "defense_back";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotScoop:
                            animation = "scoop";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotCoverDrive:
                            animation = "drive_off";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotStraightDrive:
                            animation = "drive_straight";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotOnDrive:
                            animation = "drive_on";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotCoverDriveBack:
                            animation = "drive_off_back";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotStraightDriveBack:
                            animation = "drive_straight_back";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotOnDriveBack:
                            animation = "drive_on_back";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotCut:
                            animation = "cut";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotUpperCut:
                            animation = "upper_cut";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotLateCut:
                            animation = "late_cut";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotSquareDrive:
                            animation = "square_drive";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotForwardDefensive:
                            animation = "defense_front";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotLeave:
                            animation = "leave";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotDuck:
                            animation = "duck";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotPull:
                            animation = "pull";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotHook:
                            animation = "hook";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotSweep:
                            animation = "sweep";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotReverseSweep:
                            animation = "reverse_sweep";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                        case PlayerSubState.ShotLegGlance:
                            animation = "leg_glance";
                            state = PlayerState.Hitting;
                            repeatAnimation = false;
                            break;
                    }
                }

                // The first switch into Hitting after Reset records the ball position; later
                // switches keep it until Reset clears atDefense.
                if (state == PlayerState.Hitting && atDefense == null)
                    atDefense = Ball.Instance.Position.Copy();

                frame = 0;
                animationDone = false;
                // If the change resolved to the animation already playing, its frame is kept.
                // Example: a batsman at frame 7 of "base" who is set to Waiting again stays at
                // frame 7 instead of restarting.
                if (currentAnim.CompareTo(animation) == 0)
                    frame = currentFrame;
                UpdateSheets();
            }
        }
        /// <summary>
        /// Sets velocity to a scaled copy of v and marks the player moving. Fielders and keepers
        /// get a run animation from the dominant axis, with ties going to run_up or run_down. When
        /// a 3D model is loaded, the single looping "run" replaces the directional sprite names,
        /// and other roles keep their animation.
        /// </summary>
        public void SetVelocity(Vector3D v, float factor)
        {
            velocity = v.Copy().Multiply(factor);
            moving = true;
            switch (role)
            {
                case PlayerRole.Fielder:
                case PlayerRole.Keeper:
                        if (Math.Abs(velocity.X) > Math.Abs(velocity.Y))
                        {
                            if (velocity.X < 0)
                            {
                                animation = "run_left";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_right";
                                repeatAnimation = true;
                            }
                        }
                        else
                        {
                            if (velocity.Y < 0)
                            {
                                animation = "run_up";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_down";
                                repeatAnimation = true;
                            }
                        }

                        AnimatedModel m = null;

                        if (role == PlayerRole.Fielder)
                        {
                            m = ModelCache.FetchModel("fielder");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Keeper)
                        {
                            m = ModelCache.FetchModel("keeper");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Bowler)
                        {
                            m = ModelCache.FetchModel("bowler");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }

                    break;
            }
            animationDone = false;
        }
        /// <summary>
        /// Turns a stationary player toward the pitch centre and marks the animation done. While a
        /// stump, throw, pick, catch, appeal or fumble animation is unfinished it returns without
        /// changes, so those actions play out.
        /// </summary>
        public void Face()
        {
            if (!animationDone)
            {
                if (!(animation.IndexOf("stump") == -1 && animation.IndexOf("throw") == -1 &&
                      animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 &&
                      animation.IndexOf("appeal") == -1 && animation.IndexOf("fumble") == -1))
                    return;
            }

            // pp is stored in a field because the render methods reuse it as the pitch centre.
            pp.X = Pitch.Instance.Position.X + PitchDescription.PITCH_WIDTH / 2;
            pp.Y = Pitch.Instance.Position.Y + PitchDescription.PITCH_LENGTH / 2;
            float dx = pp.X - ar.X;
            float dy = pp.Y - ar.Y;
            switch (role)
            {
                case PlayerRole.Fielder:
                case PlayerRole.Keeper:
                    // For sprites, the non-repeating run animation toward the centre serves as the
                    // standing pose. With a 3D model, fielders and keepers take the looping "base"
                    // animation and the renderer turns them.
                    if (Math.Abs(dx) > Math.Abs(dy))
                    {
                        if (dx < 0)
                        {
                            animation = "run_left";
                            repeatAnimation = false;
                        }
                        else
                        {
                            animation = "run_right";
                            repeatAnimation = false;
                        }
                    }
                    else
                    {
                        if (dy < 0)
                        {
                            animation = "run_up";
                            repeatAnimation = false;
                        }
                        else
                        {
                            animation = "run_down";
                            repeatAnimation = false;
                        }
                    }

                    AnimatedModel m = null;

                    if (role == PlayerRole.Fielder)
                    {
                        m = ModelCache.FetchModel("fielder");

                        if (m != null)
                        {
                            animation = "base";
                            repeatAnimation = true;
                        }
                    }
                    else if (role == PlayerRole.Keeper)
                    {
                        m = ModelCache.FetchModel("keeper");

                        if (m != null)
                        {
                            animation = "base";
                            repeatAnimation = true;
                        }
                    }
                    else if (role == PlayerRole.Bowler)
                    {
                        m = ModelCache.FetchModel("bowler");

                        if (m != null)
                        {
                            animation = "run";
                            repeatAnimation = true;
                        }
                    }

                    break;
            }
            // Marking the animation done makes Update return early on later calls, freezing
            // position and frame until a new command clears it. A player in a fumble sub-state is
            // also reset to Waiting.
            animationDone = true;
            if (subState == PlayerSubState.FumbleLow || subState == PlayerSubState.FumbleHigh)
            {
                subState = PlayerSubState.DirectionNorth;
                state = PlayerState.Waiting;
            }
        }
        /// <summary>
        /// Heads toward end at factor distance per unit of ratio and picks a run animation. It
        /// ignores the call during a dive or an unfinished throw, pick, catch, appeal or fumble.
        /// Being within d of end on both X and Y counts as arrival, where d is 5, or 2 once the
        /// ball is at rest; with d = 5, a player at (97,52) heading for (100,50) stops and faces
        /// the pitch.
        /// </summary>
        public void MoveTo(float ms, Vector3D end, float factor, GameInstance.GameMode mode)
        {
            if (animation.IndexOf("dive") != -1)
                return;

            if (!animationDone)
            {
                if (!(animation.IndexOf("throw") == -1 && animation.IndexOf("pick") == -1 && 
                      animation.IndexOf("catch") == -1 && animation.IndexOf("appeal") == -1 &&
                      animation.IndexOf("fumble") == -1))
                    return;
            }

            int d = 5;
            if (Ball.Instance.State == Ball.BallState.AtRest)
                d = 2;

            if (Math.Abs(end.X - ar.X) < d && Math.Abs(end.Y - ar.Y) < d)
            {
                Stop();
                Face();
                return;
            }

            // Beach mode runs at 90% speed, as WalkTo does.
            if (mode == GameInstance.GameMode.Beach)
                factor *= 0.9f;


            Reset();
            moving = true;
            sourcePosition = ar;
            targetPosition = end;
            // Unlike WalkTo, the speed is not divided by ms; Update multiplies velocity by ratio
            // on every call.
            Velocity = end.Sub(ar).Normalize().Multiply(factor);
            if (float.IsNaN(velocity.X) || float.IsNaN(velocity.Y) || float.IsNaN(velocity.Z))
                Console.Write("");

            string lastAnim = animation;

            if (!animation.StartsWith("dive"))
            {
                switch (role)
                {
                    case PlayerRole.Fielder:
                    case PlayerRole.Keeper:
                    case PlayerRole.Bowler:
                        // Ties between axes choose left or right here, and a zero component counts
                        // as left or up, unlike SetVelocity.
                        if (Math.Abs(velocity.X) >= Math.Abs(velocity.Y))
                        {
                            if (velocity.X <= 0)
                            {
                                animation = "run_left";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_right";
                                repeatAnimation = true;
                            }
                        }
                        else
                        {
                            if (velocity.Y <= 0)
                            {
                                animation = "run_up";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_down";
                                repeatAnimation = true;
                            }
                        }

                        AnimatedModel m = null;

                        if (role == PlayerRole.Fielder)
                        {
                            m = ModelCache.FetchModel("fielder");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Keeper)
                        {
                            m = ModelCache.FetchModel("keeper");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Bowler)
                        {
                            m = ModelCache.FetchModel("bowler");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }

                        break;
                }
            }

            animationDone = false;

            // Looping is forced on whatever the branch above set.
            repeatAnimation = true;
            targetAnimation = animation;
            // When the animation changed, the old frame is wrapped into the new animation's length
            // so it stays a valid index; frame 14 going into a 10-frame run becomes 4.
            if (animation.CompareTo(lastAnim) != 0)
            {
                AnimatedModel m = null;

                if (role == PlayerRole.Fielder)
                    m = ModelCache.FetchModel("fielder");
                else if (role == PlayerRole.Batsman)
                    m = ModelCache.FetchModel("batsman");
                else if (role == PlayerRole.Keeper)
                    m = ModelCache.FetchModel("keeper");
                else if (role == PlayerRole.Bowler)
                    m = ModelCache.FetchModel("bowler");
                if (m == null)
                {
                    this.frame = this.frame % Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount;
                }
                else
                    this.frame = this.frame % m.Animations[animation].Frames.Count;
            }
        }
        /// <summary>
        /// Walks toward end at factor / ms per unit of ratio, so factor 2 and ms 16 give 0.125. The
        /// animation is walk_up when heading toward −Y and walk otherwise; both names make
        /// SwitchAnimation ignore state changes until something else replaces them. There is no
        /// arrival test here, and Update stops the player within 1 unit of the target.
        /// </summary>
        public void WalkTo(float ms, Vector3D end, float factor, GameInstance.GameMode mode)
        {
            if (mode == GameInstance.GameMode.Beach)
                factor *= 0.9f;

            Reset();
            moving = true;
            sourcePosition = ar;
            targetPosition = end;
            Velocity = end.Sub(ar).Normalize().Multiply(factor / ms);
            string lastAnim = animation;

            string nextAnim = velocity.Y < 0 ? "walk_up" : "walk";

            animation = nextAnim;
            animationDone = false;

            repeatAnimation = true;
            targetAnimation = animation;
            AnimatedModel m = null;

            if (role == PlayerRole.Batsman)
            {
                m = ModelCache.FetchModel("batsman");
                // A batsman whose frame is beyond the walk animation's length restarts at frame 0.
                if (m != null && frame >= m.Animations[animation].Frames.Count)
                    frame = 0;
            }
        }
        /// <summary>
        /// Launches a dive toward end: factor sets the horizontal speed, the target's height sets
        /// the vertical speed, and fielders and keepers get the "dive" animation. It does nothing
        /// when already diving, and stops and faces instead when within 6 units (3D distance) of
        /// end.
        /// </summary>
        public void DiveTo(float ms, Vector3D end, float factor)
        {
            if (animation.IndexOf("dive") != -1)
                return;
            
            if (end.Sub(ar).Length() < 6)
            {
                Stop();
                Face();
                return;
            }

            Reset();
            moving = true;
            sourcePosition = ar;
            targetPosition = end;
            divePosition = ar.Copy();
            // Targets above height 4 give dz = min(60, Z) / 15, so Z 30 gives 2 and anything above
            // 60 gives 4, and end.X is nudged one unit in the ball's X direction. Lower targets
            // are flattened to Z 0. end is changed in place, and targetPosition refers to the same
            // vector.
            float dz = 1.0f;
            if (end.Z > 4)
            {
                dz = Math.Min(60, end.Z) / 15.0f;
                if (Ball.Instance.Velocity.X < 0)
                    end.X -= 1;
                else if (Ball.Instance.Velocity.X > 0)
                    end.X += 1;
            }
            else 
                end.Z = 0;
            
            // The direction is normalised before scaling, so factor and dz set the horizontal and
            // vertical components independently.
            Velocity = end.Sub(ar).Normalize();
            Velocity.X *= factor;
            Velocity.Y *= factor;
            Velocity.Z *= dz;

            diveVector = velocity.Copy();
            inAir = false;
            // Targets with Z in (4, 5] get vertical speed but leave inAir false.
            if (end.Z > 5)
                inAir = true;

            Vector3D tmp = Pitch.Instance.Position.Copy();
            tmp.X += PitchDescription.PITCH_WIDTH / 2;
            tmp.Y += PitchDescription.PITCH_LENGTH / 2;
            string lastAnim = animation;

            // Picks a run animation as MoveTo does; fielders and keepers then have it replaced by
            // "dive" below.
            if (!animation.StartsWith("dive"))
            {
                switch (role)
                {
                    case PlayerRole.Fielder:
                    case PlayerRole.Keeper:
                    case PlayerRole.Bowler:
                        if (Math.Abs(velocity.X) >= Math.Abs(velocity.Y))
                        {
                            if (velocity.X <= 0)
                            {
                                animation = "run_left";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_right";
                                repeatAnimation = true;
                            }
                        }
                        else
                        {
                            if (velocity.Y <= 0)
                            {
                                animation = "run_up";
                                repeatAnimation = true;
                            }
                            else
                            {
                                animation = "run_down";
                                repeatAnimation = true;
                            }
                        }

                        AnimatedModel m = null;

                        if (role == PlayerRole.Fielder)
                        {
                            m = ModelCache.FetchModel("fielder");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Keeper)
                        {
                            m = ModelCache.FetchModel("keeper");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }
                        else if (role == PlayerRole.Bowler)
                        {
                            m = ModelCache.FetchModel("bowler");

                            if (m != null)
                            {
                                animation = "run";
                                repeatAnimation = true;
                            }
                        }

                        break;
                }
            }

            animationDone = false;

            repeatAnimation = true;
            targetAnimation = animation;
            if (animation.CompareTo(lastAnim) != 0)
                frame = 0;

            // sheet carries the team suffix, so prefix tests identify the role's sheet. Keeper
            // sheets always dive. On other sheets, except bowler and batsman ones, fielders and
            // keepers dive and bowlers keep "run".
            if (sheet.StartsWith("keeper"))
            {
                if (velocity.X < 0)
                {
                    frame = 0;
                    animation = "dive";
                    animationDone = false;
                    repeatAnimation = true;
                }
                else
                {
                    frame = 0;
                    animation = "dive";
                    animationDone = false;
                    repeatAnimation = true;
                }

                AnimatedModel m = null;

                if (role == PlayerRole.Keeper)
                {
                    m = ModelCache.FetchModel("keeper");

                    if (m != null)
                    {
                        animation = "dive";
                        animationDone = false;
                        repeatAnimation = true;
                    }
                }
            }
            else if (!sheet.StartsWith("bowler") && !sheet.StartsWith("batsman"))
            {
                if (fieldPosition != null && fieldPosition.IndexOf("slip") != -1)
                {
                    if (role == PlayerRole.Fielder)
                    {
                        animation = "dive";
                        animationDone = false;
                        repeatAnimation = true;
                        return;
                    }
                    else if (role == PlayerRole.Keeper)
                    {
                        animation = "dive";
                        animationDone = false;
                        repeatAnimation = true;
                        return;
                    }
                    else if (role == PlayerRole.Bowler)
                    {
                        animation = "run";
                        repeatAnimation = true;
                        return;
                    }
                }
                else
                {
                    if (role == PlayerRole.Fielder)
                    {
                        animation = "dive";
                        animationDone = false;
                        repeatAnimation = true;
                        return;
                    }
                    else if (role == PlayerRole.Keeper)
                    {
                        animation = "dive";
                        animationDone = false;
                        repeatAnimation = true;
                        return;
                    }
                    else if (role == PlayerRole.Bowler)
                    {
                        animation = "run";
                        repeatAnimation = true;
                    }
                }
            }
        }
        public bool Moving { get { return moving; } set { moving = value; } }
        public float MaxTimer { get { return maxTimer; } set { maxTimer = value; } }
        /// <summary>
        /// Assigning an animation that contains "stump" calls ForceStop first. The setter then
        /// resets the frame and the done flag. Unless the player is an umpire or IgnoreSwitch is
        /// true, it runs SwitchAnimation, which can replace the assigned name with one derived from
        /// state and subState.
        /// </summary>
        public override string Animation
        {
            get
            {
                return animation;
            }
            set
            {
                if (value.IndexOf("stump") != -1)
                    ForceStop();

                frame = 0;
                animation = value;
                animationDone = false;
                if (role != PlayerRole.Umpire && !IgnoreSwitch)
                    SwitchAnimation();
            }
        }
        public float Timer { get { return timer; } set { timer = value; } }
        /// <summary>
        /// Stops unconditionally. It saves state into prevState, resets to Waiting and
        /// DirectionNorth, clears velocity, timer and frame, and sets targetPosition to null so
        /// Update has no destination. Face then replaces "waiting" with a facing animation for
        /// fielders and keepers.
        /// </summary>
        public void ForceStop()
        {
            prevState = state;
            state = PlayerState.Waiting;
            subState = PlayerSubState.DirectionNorth;
            repeatAnimation = false;
            animationDone = true;
            animation = "waiting";
            Velocity = new Vector3D();
            targetPosition = null;
            moving = false;
            timer = 0.0f;
            frame = 0;

            Face();
        }
        /// <summary>
        /// Stops only when no dive, throw, pick, catch, appeal or fumble animation is playing;
        /// otherwise it returns and the player keeps its velocity. Unlike ForceStop, it keeps
        /// state, except when ending a fumble, and sets targetPosition to a copy of Position.
        /// </summary>
        public override void Stop()
        {
            if (!(animation.IndexOf("div") == -1 && animation.IndexOf("throw") == -1 && 
                  animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 && 
                  animation.IndexOf("appeal") == -1 && animation.IndexOf("fumble") == -1))
                return;
            else
            {
                prevState = state;
                repeatAnimation = false;
                animationDone = true;
                if (subState == PlayerSubState.FumbleLow || subState == PlayerSubState.FumbleHigh)
                {
                    subState = PlayerSubState.DirectionNorth;
                    state = PlayerState.Waiting;
                }
                Velocity = new Vector3D();
                targetPosition = Position.Copy();
                moving = false;
                timer = 0.0f;
                frame = 0;

                Face();
            }
        }
        public bool AnimationDone { get { return animationDone; } set { animationDone = value; } }
        /// <summary>
        /// Drops all blend state and history, so the next animation change starts with no blend
        /// source.
        /// </summary>
        public override void ResetTween()
        {
            prevAnimation = null;
            prevFrame = -1;
            tweenTime = 0.0f;
            lastframe.Clear();
            animHistory.Clear();
        }
        /// <summary>
        /// Advances one step scaled by ratio. The order is blend bookkeeping, steering, dive
        /// damping, gravity, movement and arrival, then per-role frame timing and the frame step.
        /// It returns early when UpdateSheets fails or a non-dive animation is done; constrain true
        /// stops fielders from being raised to their FieldSpeed.
        /// </summary>
        public override void Update(float ratio, bool constrain = false)
        {
            // Only animations containing "div" may leave the ground; all others are held at Z 0.
            if (animation.IndexOf("div") == -1)
                ar.Z = 0;

            if (!lastframe.ContainsKey(animation))
                lastframe.Add(animation, this.frame);
            else lastframe[animation] = this.frame;

            // History skips "base" animations and consecutive repeats, so the entry before last is
            // the previous action animation.
            if (animHistory.Count == 0 || animHistory[animHistory.Count - 1] != animation)
                if (animation.IndexOf("base") == -1)
                    animHistory.Add(animation);

            // A blend starts only on entering a leave, duck, hit_ or stump animation, from the
            // previous history entry at the frame it was last seen. Example: history ending run,
            // hit_head sets prevAnimation to run, prevFrame to lastframe[run] and tweenTime to 0.
            // The prevAnimation check stops the blend restarting on every call.
            if (animHistory.Count > 1 && animHistory[animHistory.Count - 2] != animation && 
                animation.IndexOf("base") == -1 && lastframe.ContainsKey(animation))
            {
                if (animation.IndexOf("leave") != -1 || 
                    animation.IndexOf("duck") != -1 ||
                    animation.IndexOf("hit_") != -1 ||
                    animation.IndexOf("stump") != -1)
                {
                    if (prevAnimation != animHistory[animHistory.Count - 2])
                    {
                        tweenTime = 0.0f;
                        prevAnimation = animHistory[animHistory.Count - 2];
                        prevFrame = lastframe[prevAnimation];
                    }
                }
            }

            tweenTime += ratio * 5;
            if (tweenTime > 100)
                tweenTime = 100;

            // A player that UpdateSheets refuses advances neither frame nor position.
            if (!UpdateSheets()) return;

            
            // A finished animation freezes the player, including its position; dives keep moving
            // until they land.
            if (animationDone && !animation.StartsWith("div"))
                return;
            // Only fielders and umpires pass the role test. They are re-aimed at targetPosition on
            // each call at their current speed, and fielders are raised to at least their
            // FieldSpeed unless constrain is true. Example: speed 0.5 with FieldSpeed 1.2 becomes
            // 1.2 toward the target.
            if (targetPosition != null && 
                !animation.StartsWith("div") && 
                role != PlayerRole.Bowler && 
                role != PlayerRole.Keeper && 
                role != PlayerRole.Batsman)
            {
                float l = velocity.Length();
                if (role == PlayerRole.Batsman && l < 0.01f && state == PlayerState.Running)
                {
                    float speed = PlayerDescriptionManager.Instance.List[Name].PitchSpeed;
                    if (l < speed)
                        l = speed;
                }
                else if (role == PlayerRole.Fielder && !constrain)
                {
                    float speed = PlayerDescriptionManager.Instance.List[Name].FieldSpeed;
                    if (l < speed)
                        l = speed;
                }

                // Direction comes from the current target and length from l, so the path follows
                // any change to targetPosition.
                Velocity = targetPosition.Sub(ar);
                Velocity = velocity.Normalize();
                Velocity = velocity.Multiply(l);
            }
            else if (role == PlayerRole.Batsman && !moving)
                Velocity = new Vector3D(0, 0, 0);
                
            // timer accumulates ratio and is compared below with the per-frame threshold t.
            timer += ratio;

            // Dives lose 2.5% of their velocity per call when on the ground and not rising, and
            // airborne keepers lose 1%; the factor does not depend on ratio.
            if (animation.StartsWith("dive"))
            {
                float factor = 1.0f;
                if (ar.Z <= 0 && velocity.Z <= 0)
                {
                    if (role == PlayerRole.Keeper)
                        factor = 0.975f;
                    else
                        factor = 0.975f;
                }
                else if (ar.Z > 0 && role == PlayerRole.Keeper)
                    factor = 0.99f;

                if (animation.CompareTo("dive_left") == 0 || animation.CompareTo("dive_right") == 0)
                    Velocity = velocity.Multiply(factor);
                else
                    Velocity = velocity.Multiply(factor);
            }
            

            // Gravity acts on anything above ground, scaled by ratio, except during the Bowl
            // sub-state.
            if (SubState != PlayerSubState.Bowl && Position.Z > 0)
            {
                velocity = velocity.Add(Physics.Physics.ApplyGravity(0.0982f).Multiply(ratio));
            }
            // Hitting the ground sets both Z and vertical speed to 0.
            if (Position.Z < 0)
            {
                Position.Z = 0;
                velocity.Z = 0;
            }
            Vector3D old = ar.Copy();
            Vector3D prev = Position.Copy();
            // Position moves by velocity × ratio, and PreviousPosition is updated only for steps
            // longer than 1 unit.
            Position = Position.Add(velocity.Multiply(ratio));
            if (Position.Sub(prev).Length() > 1.0f)
                PreviousPosition = prev;

            // handOverride flags an overshoot: the horizontal distance to the target grew during
            // this step. Example: with target X 100, moving from X 99.5 to X 100.7 raises the
            // distance from 0.5 to 0.7. Batsmen are exempt.
            bool handOverride = false;
            if (targetPosition != null && role != PlayerRole.Batsman)
            {
                Vector3D t1 = old.Copy();
                Vector3D t2 = ar.Copy();
                Vector3D t3 = targetPosition.Copy();
                t1.Z = 0;
                t2.Z = 0;
                t3.Z = 0;
                float t4 = t1.Sub(t3).Length();
                float t5 = t2.Sub(t3).Length();
                if (t5 > t4)
                    handOverride = true;
            }

            // Arrival: outside strokes and bowling, a moving player within 1 unit of its target,
            // or one that overshot it, stops. A diver stops only once on the ground and slower
            // than 1.
            if (role != PlayerRole.Umpire)
            {
                if (SubState.ToString().ToLower().IndexOf("shot") == -1 && 
                    subState != PlayerSubState.Bowl && 
                    moving && targetPosition != null && 
                    (ar.Sub(targetPosition).Length() < (role == PlayerRole.Batsman ? 1 : 1) || handOverride))
                    if (!Animation.StartsWith("div") || ar.Z <= 0)
                        if (!Animation.StartsWith("div") || Velocity.Length() < 1)
                        {
                            {
                                Velocity = Vector3D.Zero;
                                Stop();
                            }
                        }
                // A dive ends when its height is under 1, it is not rising, and its horizontal
                // speed is under 0.25. A fielder then switches to dive_stand from frame 0. Other
                // roles return to the state-driven animation through SwitchAnimation at once, and
                // a fielder already in dive_stand does so once it is done.
                if (moving && animation.StartsWith("div") && ar.Z < 1 && velocity.Z <= 0 && Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y) < 0.25)
                {
                    if (animation != "dive_stand" && role == PlayerRole.Fielder)
                    {
                        animation = "dive_stand";
                        frame = 0;
                        repeatAnimation = false;
                        animationDone = false;
                        Velocity = Vector3D.Zero;
                        Stop();
                    }
                    else
                    {
                        if (animation.IndexOf("stand") == -1 || animationDone)
                            SwitchAnimation();
                    }
                }
                else if (animation.StartsWith("div") && animation.IndexOf("stand") != -1 && animationDone)
                {
                    // A finished dive_stand returns to the state-driven animation.
                    SwitchAnimation();
                }
            }
            // m2 is the role's model or null; null means the sprite sheet's frame counts are used
            // below.
            AnimatedModel m2 = null;

            if (role == PlayerRole.Fielder)
                m2 = ModelCache.FetchModel("fielder");
            if (role == PlayerRole.Keeper)
                m2 = ModelCache.FetchModel("keeper");
            if (role == PlayerRole.Batsman)
                m2 = ModelCache.FetchModel("batsman");
            if (role == PlayerRole.Umpire)
                m2 = ModelCache.FetchModel("umpire");
            if (role == PlayerRole.Bowler)
                m2 = ModelCache.FetchModel("bowler");

            // t is the timer threshold for one frame step, so a larger t means a slower animation.
            // It starts at the previous maxTimer, and the role blocks below overwrite it.
            float t = maxTimer;

            if (role == PlayerRole.Batsman)
            {
                if (m2 != null && m2.Animations.ContainsKey(animation))
                {
                    // Batsman strokes vary frame duration around the frame of impact, which is
                    // half the frame count. Example for a 20-frame drive (impact 10): frame 3
                    // gives easing −80/11/1.3 ≈ −5.6 and t ≈ 6.4, while frame 12 (impact + 2)
                    // gives easing 30 and t = 42, holding the follow-through.
                    int frameOfImpact = m2.Animations[animation].Frames.Count / 2;
                    bool def = subState == PlayerSubState.ShotForwardDefensive;
                    bool defBack = subState == PlayerSubState.ShotBackfootDefensive;
                    float easing = 0;
                    // In "hit" animations, before impact t shrinks by up to 95/(impact+1) for
                    // names containing back or pull, or 80/(impact+1) otherwise; after impact
                    // easing is +35/(impact+1).
                    if (animation.IndexOf("hit") != -1)
                    {
                        if (frame < frameOfImpact)
                            easing = (animation.IndexOf("back") != -1 || animation.IndexOf("pull") != -1  ? -95 : -80) / (frameOfImpact + 1.0f) / (1 + frame / (float)frameOfImpact);
                        else
                            easing = 35 / (frameOfImpact + 1.0f);
                    }
                    else if (def && frameOfImpact + 2 == frame)
                    {
                        // Forward defence holds two frames past impact and back-foot defence holds
                        // at impact itself, each adding 55.
                        easing = 55;
                    }
                    else if (defBack && frameOfImpact == frame)
                    {
                        easing = 55;
                    }
                    else if (!def && !defBack && frameOfImpact + 2 == frame)
                    {
                        easing = 30;
                    }
                    else if (frame < frameOfImpact + 2)
                        if (def || defBack)
                            easing = (-55 / (frameOfImpact + 1.0f));
                        else
                        {
                            if (animation.IndexOf("reverse") == -1)
                                easing = (animation.IndexOf("back") != -1 || animation.IndexOf("pull") != -1 ? -85 : -80) / (frameOfImpact + 1.0f) / (1 + frame / (float)frameOfImpact);
                            else
                                easing = (-60 / (frameOfImpact + 1.0f));
                        }

                    // Leave and duck animations use a base of 10 instead of 12. Sub-states that
                    // are not strokes, with non-hit animations, use a flat 4.
                    int m = 12;
                    if (animation.IndexOf("leave") != -1 || animation.IndexOf("duck") != -1)
                            m = 10;
                    if (this.SubState.ToString().ToLower().IndexOf("shot") != -1 || animation.IndexOf("hit") != -1)
                        t = ((float)m2.Animations[animation].Frames.Count / (float)m2.Animations[animation].Frames.Count) * (m + easing);
                    else t = 4.0f;
                }
                else
                {
                    // Sprite batsmen follow the same scheme using Frames from the sheet. Once the
                    // ball is hit, strokes other than defence use easing −9 (three quarters of
                    // 12), which speeds the rest of the stroke.
                    int frameOfImpact = this.Frames / 2;
                    bool def = subState == PlayerSubState.ShotForwardDefensive;
                    bool defBack = subState == PlayerSubState.ShotBackfootDefensive;
                    float easing = 0;
                    if (def && frameOfImpact + 2 == frame)
                    {
                        easing = 55;
                    }
                    else if (defBack && frameOfImpact == frame)
                    {
                        easing = 55;
                    }
                    else if (!def && !defBack && frameOfImpact + 2 == frame)
                    {
                        easing = 30;
                    }
                    else if (frame < frameOfImpact + 2)
                        if (def || defBack)
                            easing = (-55 / (frameOfImpact + 1.0f));
                        else
                        {
                            if (animation.IndexOf("reverse") == -1)
                                easing = (-60 / (frameOfImpact + 1.0f));
                            else
                                easing = (-60 / (frameOfImpact + 1.0f));
                        }

                    int m = 12;
                    if (Ball.Instance.State == Ball.BallState.Hit && animation.IndexOf("defense") == -1)
                    {
                        easing = -m * 0.75f;
                    }
                    if (animation.IndexOf("leave") != -1 || animation.IndexOf("duck") != -1)
                        m = 10;

                    if (this.Frames != -1 && this.SubState.ToString().ToLower().IndexOf("shot") != -1)
                        t = m + easing;
                    else t = 4.0f;
                }
            }
            else if (role == PlayerRole.Fielder || role == PlayerRole.Keeper || role == PlayerRole.Bowler)
            {
                // Fielding roles use fixed thresholds by animation name, tested in this order, so
                // "idle_stump" gets 6 before the general "stump" rule gives 2.
                if (animation.IndexOf("idle_stump") != -1)
                    t = 6.0f;
                else if (animation.IndexOf("fumble") != -1)
                    t = 2.5f;
                else if (animation.IndexOf("stump") != -1)
                    t = 2;
                else if (animation.IndexOf("celebrate") != -1)
                    t = 2;
                else if (animation.IndexOf("pick") != -1)
                    t = 2.5f;
                else if (animation.IndexOf("catch") != -1)
                    t = 1.0f;
                else if (animation.IndexOf("throw") == -1 && animation.IndexOf("dive") == -1)
                    t = 4.0f;
                else if (animation.IndexOf("dive") != -1)
                    t = 2.5f;
                else if (animation.IndexOf("throw") != -1)
                    t = 1.0f;
                else if (Velocity != null && Velocity.Length() > 0)
                    t = Math.Max(1, (3 - Velocity.Length()) * 10);
                else
                    t = 1.0f;
            }
            // Bowlers then override those values: bowl_fast and runup_fast take 2.75, and other
            // bowl animations and dives take 5.
            if (role == PlayerRole.Bowler)
            {
                if (animation.IndexOf("pick") != -1)
                    t = 2.5f;
                else if (animation.IndexOf("catch") != -1)
                    t = 1.0f;
                else if (animation.IndexOf("bowl_fast") != -1)
                    t = (4.0f - 1.25f);
                else if (animation.IndexOf("bowl") != -1)
                    t = 5.0f;
                else if (animation.IndexOf("runup_fast") != -1)
                    t = (4.0f - 1.25f);
                else if (animation.IndexOf("throw") == -1 && animation.IndexOf("dive") == -1)
                    t = 4.0f;
                else if (animation.IndexOf("dive") != -1)
                    t = 5.0f;
                else 
                    t = 1.0f;
            }
            // The 3D "run" animation always uses 2.5, whatever the role.
            if (animation == "run")
                t = 2.5f;

            // Umpires step at 7 but hold signal poses with a threshold of 200: "out" waits on its
            // last frame, while "wide" and "noball" wait on their middle 3D frame (frame 15 of 30)
            // or on the last sprite frame.
            if (role == PlayerRole.Umpire)
            {
                t = 7.0f;
                if (animation.IndexOf("out") != -1)
                {
                    if (m2 != null && frame == m2.Animations[animation].Frames.Count - 1 || (m2 == null && frame == this.Frames - 1))
                        t = 200.0f;
                }
                else if (animation.IndexOf("wide") != -1)
                {
                    if (m2 != null && frame == m2.Animations[animation].Frames.Count / 2 || (m2 == null && frame == this.Frames - 1))
                        t = 200.0f;
                }
                else if (animation.IndexOf("noball") != -1)
                {
                    if (m2 != null && frame == m2.Animations[animation].Frames.Count / 2 || (m2 == null && frame == this.Frames - 1))
                        t = 200.0f;
                }
            }
            
            // maxTimer is kept for the renderers, which use timer / maxTimer as the fraction
            // between frames.
            maxTimer = t;
            // The frame is wrapped into the current animation's length in case the animation
            // changed under it.
            if (m2 != null && m2.Animations.ContainsKey(animation))
                frame %= m2.Animations[animation].Frames.Count;
            else if (Resources.Sprites.SpritesheetManager.Instance.FindSpriteSheet(sheet) &&
                     frame > Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount - 1)
                frame %= Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount;
            // A stationary fielder, bowler or keeper in a non-action animation is marked done
            // before the frame step, so its frame does not advance.
            if (!moving)
            {
                if (role == PlayerRole.Fielder || role == PlayerRole.Bowler || role == PlayerRole.Keeper)
                    if (animation.IndexOf("throw") == -1 && animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 &&
                        animation.IndexOf("appeal") == -1 && animation.IndexOf("idle") == -1 && animation.IndexOf("celebrate") == -1 && 
                        animation.IndexOf("stump") == -1 && animation.IndexOf("fumble") == -1)
                    {
                        animationDone = true;
                        if (subState == PlayerSubState.FumbleLow || subState == PlayerSubState.FumbleHigh)
                            subState = PlayerSubState.DirectionNorth;
                    }
            }
            // A frame steps when timer reaches t and the sheet is registered; this gate applies in
            // 3D too. Animations loop to frame 0, except dives and every umpire animation, which
            // hold their last frame, so in a 10-frame dive frame 9 stays 9.
            if (!animationDone && timer >= t && Resources.Sprites.SpritesheetManager.Instance.FindSpriteSheet(sheet))
            {
                timer = 0;
                if (m2 != null)
                {
                    if (m2.Animations.ContainsKey(animation))
                    {
                        frame++;
                        if (frame >= m2.Animations[animation].Frames.Count)
                            if (animation.IndexOf("dive") == -1 && role != PlayerRole.Umpire)
                                frame = 0;
                            else frame = m2.Animations[animation].Frames.Count - 1;
                    }
                }
                else 
                {
                    frame++;
                    if (frame >= Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount)
                        if (animation.IndexOf("dive") == -1 && role != PlayerRole.Umpire)
                            frame = 0;
                        else frame = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount - 1;
                }
                // On the last frame of a non-repeating animation, the animation is marked done.
                // Action animations other than dives also call Stop, which hands over to Face.
                if ((m2 != null && frame == m2.Animations[animation].Frames.Count - 1 || m2 == null && frame == this.Frames - 1) && !repeatAnimation)
                {
                    if (state == PlayerState.Hitting || subState.ToString().ToLower().IndexOf("shot") != -1 || animation.IndexOf("pick") != -1 || animation.IndexOf("catch") != -1 || animation.IndexOf("throw") != -1 || animation.IndexOf("appeal") != -1 || animation.IndexOf("stump") != -1 || animation.IndexOf("celebrate") != -1 || animation.IndexOf("fumble") != -1)
                        repeatAnimation = false;
                    animationDone = true;
                    if (subState == PlayerSubState.FumbleLow || subState == PlayerSubState.FumbleHigh)
                        subState = PlayerSubState.DirectionNorth;
                    if (animation.IndexOf("div") == -1)
                        if (animation.IndexOf("pick") != -1 || animation.IndexOf("catch") != -1 || animation.IndexOf("throw") != -1 || animation.IndexOf("appeal") != -1 || animation.IndexOf("stump") != -1 || animation.IndexOf("celebrate") != -1 || animation.IndexOf("fumble") != -1)
                            Stop();
                }
            }
            // Animations containing "four" always loop.
            if (animation.IndexOf("four") != -1)
                repeatAnimation = true;
            // A looping animation never stays done: the flag is cleared and the step ends.
            if (animationDone && repeatAnimation)
            {
                animationDone = false;
                return;
            }
            // Finished action animations fall back to "base", except for umpires, and the player
            // stops. A batsman is then put back into a waiting stance through SubState and State,
            // so SwitchAnimation runs: Waiting and Waiting2 are kept, and any other state becomes
            // Waiting3.
            if (animationDone)
            {
                if (animation.IndexOf("throw") != -1 || animation.IndexOf("catch") != -1 || animation.IndexOf("pick") != -1 || animation.IndexOf("appeal") != -1 || animation.IndexOf("stump") != -1 || animation.IndexOf("fumble") != -1)
                    if (role != PlayerRole.Umpire)
                        animation = "base";
                Stop();
                if (role == PlayerRole.Batsman)
                {
                    prevState = state;
                    if (state == PlayerState.Waiting)
                    {
                        this.SubState = PlayerSubState.DirectionNorth;
                        this.State = PlayerState.Waiting;
                        repeatAnimation = false;
                    }
                    else if (state == PlayerState.Waiting2)
                    {
                        SubState = PlayerSubState.DirectionNorth;
                        State = PlayerState.Waiting2;
                        repeatAnimation = false;
                    }
                    else
                    {
                        this.SubState = PlayerSubState.DirectionNorth;
                        this.State = PlayerState.Waiting3;
                        repeatAnimation = false;
                    }
                }
            }
        }
        /// <summary>
        /// Height comes from the player description by name; umpires and unknown names use 32.
        /// </summary>
        public override float Height
        {
            get
            {
                if (role != PlayerRole.Umpire && 
                    Name != null && 
                    PlayerDescriptionManager.Instance.List.ContainsKey(this.Name))
                    return PlayerDescriptionManager.Instance.List[Name].Height;
                return 32;
            }
        }
        public override float Width
        {
            get
            {
                return 16;
            }
        }
        /// <summary>
        /// Returns the absolute angular difference in radians, reduced by whole turns. Example: 0.1
        /// and 6.2 differ by 6.1, which reduces to about 0.183.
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
        /// Returns the angle of (dx, dy) in radians, from −π to π, as Math.Atan2 does. The render
        /// code adds π/2 to it for the model's yaw.
        /// </summary>
        public float Atan2(float dy, float dx)
        {
            float d = (float)Math.Sqrt(dy * dy + dx * dx);
            if (d != 0)
            {
                dy /= d;
                dx /= d;
            }
            dx *= d;
            dy *= d;

            return (float)Math.Atan2(dy, dx);
        }
        /// <summary>
        /// Matrices captured by Render just after drawing: modelview from Render3D's return value,
        /// and modelviewd from the model's gmatrix. GetModelView hands out modelviewd.
        /// </summary>
        public float[] modelview = new float[16];
        public double[] modelviewd = new double[16];
        /// <summary>
        /// Bounding boxes from the last 3D Render: bounds and sbounds from the two matrices, and
        /// rbounds per named region. Until such a Render has run, they hold two null entries and an
        /// empty dictionary.
        /// </summary>
        public Vector3D[] bounds = new Vector3D[2];
        public Vector3D[] sbounds = new Vector3D[2];
        public Dictionary<string, Vector3D[]> rbounds = new Dictionary<string, Vector3D[]>();
        public Vector3D center = new Vector3D();

        public double[] GetModelView()
        {
            return modelviewd;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a region the last Render did not compute, including
        /// before any Render.
        /// </summary>
        public Vector3D[] GetBoundingBox(string region)
        {
            return rbounds[region];
        }

        public Vector3D[] GetBoundingBox()
        {
            return bounds;
        }

        public Vector3D GetCenter()
        {
            AnimatedModel m2 = null;

            if (role == Player.PlayerRole.Fielder)
                m2 = ModelCache.FetchModel("fielder");
            if (role == Player.PlayerRole.Keeper)
                m2 = ModelCache.FetchModel("keeper");
            if (role == Player.PlayerRole.Bowler)
                m2 = ModelCache.FetchModel("bowler");
            if (role == Player.PlayerRole.Batsman)
                m2 = ModelCache.FetchModel("batsman");

            // Uses the model for the current role. With no model (an umpire, or 3D display off)
            // the offset is zero, so the centre is the player's position.
            return m2 == null ? new Vector3D() : m2.GetCenter(this.animation, this.frame);
        }

        public Vector3D[] GetSBoundingBox()
        {
            return sbounds;
        }
        #region rendershadow
        /// <summary>
        /// Shared by every Player. The render methods add their yaw, roll and half turns to this
        /// one static vector, draw, and restore it before returning, so each draw starts from zero
        /// rotation.
        /// </summary>
        private static Vector3D default_rotation = new Vector3D(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Static scratch positions filled from replay entries when orienting pick, catch and idle
        /// animations.
        /// </summary>
        private static Vector3D tmpPos = new Vector3D();
        private static Vector3D tmpDiff = new Vector3D();
        private static Vector3D tmpPos2 = new Vector3D();
        private static Vector3D tmpDiff2 = new Vector3D();
        /// <summary>
        /// Draws the shadow of the role's 3D model using Render's facing rules, with two
        /// differences: stump animations take their direction from the pitch centre pp instead of
        /// the nearer stumps, and fumbles are not grouped with picks and catches. With lights equal
        /// to 1 it calls Render3DShadow once; otherwise Begin3DShadow, Cache3DShadow and
        /// End3DShadow run in that order. Without a model for the animation, nothing is drawn.
        /// </summary>
        public void RenderShadow(int lights, float ratio, global::Utility.Graphics.Camera2D camera, bool isTest)
        {
            #region New Bugfix
            if (!UpdateSheets()) return;


            if (role == PlayerRole.Fielder || role == PlayerRole.Keeper || role == PlayerRole.Bowler)
            {
                AnimatedModel m = null;

                if (role == PlayerRole.Fielder)
                    m = ModelCache.FetchModel("fielder");
                else if (role == PlayerRole.Keeper)
                    m = ModelCache.FetchModel("keeper");
                else if (role == PlayerRole.Bowler)
                    m = ModelCache.FetchModel("bowler");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    // X, Y and Z are saved so the shared rotation can be restored; X gets a half
                    // turn for fielding roles.
                    float x = default_rotation.X;
                    default_rotation.X += (float)Math.PI;
                    float y = default_rotation.Y;
                    float z = default_rotation.Z;
                    bool canFlip = false;

                    dx = 0;
                    dy = 0;

                    if (animation.IndexOf("stump") != -1)
                    {
                        dx = Position.X - pp.X;
                        dy = Position.Y - pp.Y;
                        if (role == PlayerRole.Keeper)
                            dx *= -1;
                    }
                    else if (animation.IndexOf("pick") != -1 || animation.IndexOf("catch") != -1)
                    {
                        // With ball replay data and more than 20 entries for this player, the
                        // direction points at an earlier recorded ball position; otherwise it
                        // points at the pitch centre.
                        if (Ball.Instance.Replay.Count > 0 && this.Replay.Count > 20)
                        {
                            int third = Ball.Instance.Replay.Count - 1;
                            int first = Math.Max(0, third - 20);
                            while (first > 0 && Ball.Instance.Replay[first] == null)
                                first--;
                            tmpPos = Ball.Instance.Replay[first].Position;
                            int framesCount = this.Replay.Count;
                            int second = 20;
                            while (second > 0 && this.Replay[second] == null)
                                second--;
                            tmpPos2 = this.Replay[second].Position;
                            
                            dx = tmpPos.X - ar.X;
                            dy = tmpPos.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                        }
                        else
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                        }
                    }
                    else if (velocity != null && velocity.Length() > 0.0001f && animation.IndexOf("pick") == -1 && animation.IndexOf("throw") == -1 && animation.IndexOf("catch") == -1 && animation.IndexOf("appeal") == -1 && animation.IndexOf("fumble") == -1)
                    {
                        dx = velocity.X;
                        dy = velocity.Y;
                        if (this.role == PlayerRole.Keeper)
                        {
                            dx = -dx;
                            dy = -dy;
                        }
                    }
                    else 
                        if (Ball.Instance.State == Ball.BallState.Thrown ||
                            ((!moving || (velocity != null && velocity.Length() < 0.1f)) && 
                             (animation.IndexOf("pick") == -1 && 
                              animation.IndexOf("throw") == -1 && 
                              animation.IndexOf("catch") == -1 && 
                              animation.IndexOf("appeal") == -1 && 
                              animation.IndexOf("fumble") == -1) && 
                              (role == PlayerRole.Fielder || role == PlayerRole.Bowler || role == PlayerRole.Keeper)))
                        {
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = Ball.Instance.Position.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                                dy = -dy;
                        }
                        else if (animation.IndexOf("appeal") == -1) 
                        {
                            if (Ball.Instance.Replay.Count > 0 && this.Replay.Count > 20)
                            {
                                int third = Ball.Instance.Replay.Count - 1;
                                int first = Math.Max(0, third - 20);
                                while (first > 0 && Ball.Instance.Replay[first] == null)
                                    first--;
                                tmpPos = Ball.Instance.Replay[first].Position;
                                int framesCount = this.Replay.Count;
                                int second = 20;
                                while (second > 0 && this.Replay[second] == null)
                                    second--;
                                tmpPos2 = this.Replay[second].Position;
                                dx = tmpPos.X - tmpPos2.X;
                                dy = tmpPos.Y - tmpPos2.Y;
                                if (role != PlayerRole.Keeper && (role != PlayerRole.Bowler || Ball.Instance.State != Ball.BallState.Bowled))
                                    dy = -dy;
                            }
                            else
                            {
                                dx = pp.X - ar.X;
                                dy = -(pp.Y - ar.Y);
                            }
                        }

                    if (animation.IndexOf("throw") != -1)
                    {
                        if (throwDir != null)
                        {
                            dx = throwDir.X;
                            dy = throwDir.Y;
                        }
                        else
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                        }
                        if (role == PlayerRole.Keeper)
                        {
                            dx = -dx;
                            dy = -dy;
                        }
                    }
                    if (Ball.Instance.State != Ball.BallState.Held &&
                            (animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 && animation.IndexOf("base") != -1)
                       )
                    {
                        if (role == PlayerRole.Bowler || role == PlayerRole.Keeper)
                        {
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = -(Ball.Instance.Position.Y - ar.Y);
                            if (role == PlayerRole.Keeper)
                                dx *= -1;
                        }
                    }

                    if (animation.IndexOf("appeal") == -1 && animation.IndexOf("runup") == -1 && animation.IndexOf("bowl") == -1)
                        if (animation.IndexOf("dive") != -1)
                        {
                            dx = diveVector.X;
                            dy = diveVector.Y;
                            if (fieldPosition != null)
                                if (fieldPosition.IndexOf("slip") != -1)
                                    dy = 0;
                            if (role == PlayerRole.Keeper)
                                dy = 0;

                            if (role != PlayerRole.Keeper)
                            {
                                default_rotation.Y += (float)Math.PI / 2;

                                if (ar.X < pp.X)
                                {
                                    if (dx > 0 && dy < 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy < 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy > 0) { }
                                    else if (dx > 0 && dy > 0) { }

                                    else if (Math.Abs(dy) < 0.001f && dx < 0) { }
                                    else if (Math.Abs(dy) < 0.001f && dx > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                }
                                else if (ar.X > pp.X)
                                {
                                    if (dx < 0 && dy > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx > 0 && dy > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy < 0) { }
                                    else if (dx > 0 && dy < 0) { }

                                    else if (Math.Abs(dy) < 0.001f && dx > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                }
                                float angle = Atan2(dy, dx);

                                default_rotation.Z += angle;
                            }
                            else
                            {
                                if (dx < 0)
                                {
                                    default_rotation.Y += (float)Math.PI / 2;
                                    default_rotation.Z -= (float)Math.PI;
                                }
                                else
                                {
                                    default_rotation.Y += (float)Math.PI / 2;
                                    canFlip = true;
                                }

                                float angle = Atan2(dy, dx);

                                default_rotation.Z += angle;
                            }
                        }
                        else default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);

                    if (Ball.Instance.State == Ball.BallState.Thrown && animation.IndexOf("throw") == -1)
                    {
                        dx = Ball.Instance.Position.X - ar.X;
                        dy = Ball.Instance.Position.Y - ar.Y;
                        if (role == PlayerRole.Keeper)
                        {
                            dx *= -1;
                            dy *= -1;
                        }
                        default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);
                    }
                    else if ((role == PlayerRole.Fielder || role == PlayerRole.Bowler) &&
                             animation.IndexOf("catch") == -1 && animation.IndexOf("throw") == -1)
                               {
                        if (!moving || velocity == null || velocity.Length() < 0.01f)
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                            default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);
                        }
                    }

                    if (role == PlayerRole.Keeper)
                        default_rotation.Z += (float)Math.PI;
                    ar.Y -= 10.0f;
                    ar.Y += 10.0f;

                    if (frame > m.Animations[animation].Frames.Count - 1)
                        frame = m.Animations[animation].Frames.Count - 1;

                    // The model is drawn 8 further on X and 20 further on Y than ar; the shift is
                    // undone before returning.
                    ar.X += 8;
                    ar.Y += 20;

                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation), 
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        Texture pic = m.Texture;
                        if (role == PlayerRole.Fielder)
                        {
                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\fielder\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }
                        else if (role == PlayerRole.Keeper)
                        {
                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\wicketkeeper\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }
                        else if (role == PlayerRole.Bowler)
                        {
                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\bowler\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }

                        if (lights == 1)
                        {
                            
                            m.Render3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, canFlip || (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right), true);
                        }
                        else
                        {
                            
                            m.Begin3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, canFlip || (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right), true);
                            m.Cache3DShadow(lights, default_rotation, ar, null, animation, frame + timer / maxTimer, canFlip || (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right), true);
                            m.End3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, canFlip || (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right), true);
                            m.Texture = pic;
                        }
                    }

                    default_rotation.Y = y;
                    default_rotation.Z = z;
                    default_rotation.X = x;
                    ar.X -= 8;
                    ar.Y -= 20;
                    return;

                }
            }
            else if (role == PlayerRole.Batsman)
            {
                AnimatedModel m = ModelCache.FetchModel("batsman");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20;

                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation), 
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        Resources.Textures.Texture pic = m.Texture;
                        m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\batsman\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        // During a defence stroke the batsman is turned toward atDefense for the
                        // shadow and turned back afterwards.
                        if (state == PlayerState.Hitting && atDefense != null)
                            if (animation.IndexOf("defense") != -1)
                            {
                                float dx = ar.X - atDefense.X;
                                float dy = ar.Y - atDefense.Y;
                                float ang = Atan2(dy, dx);
                                default_rotation.Z += ang + (float)Math.PI / 2.0f;
                            }
                        if (lights == 1)
                        {
                            
                            // The mirror argument is true for every batsman who does not bat
                            // left-handed.
                            m.Render3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, (PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand == PlayerDescription.HandType.Left == false), true);
                        }
                        else
                        {
                            
                            m.Begin3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, (PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand == PlayerDescription.HandType.Left == false), true);
                            m.Cache3DShadow(lights, default_rotation, ar, null, animation, frame + timer / maxTimer, (PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand == PlayerDescription.HandType.Left == false), true);
                            m.End3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, (PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand == PlayerDescription.HandType.Left == false), true);
                            
                        }
                        if (state == PlayerState.Hitting && atDefense != null)
                            if (animation.IndexOf("defense") != -1)
                            {
                                float dx = ar.X - atDefense.X;
                                float dy = ar.Y - atDefense.Y;
                                float ang = Atan2(dy, dx);
                                default_rotation.Z -= ang + (float)Math.PI / 2.0f;
                            }

                        m.texture = pic;
                    }

                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }
            else if (role == PlayerRole.Umpire)
            {
                AnimatedModel m = ModelCache.FetchModel("umpire");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20; 
                    default_rotation.X += (float)Math.PI;
                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation), 
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        if (lights == 1)
                        {
                            
                            m.Render3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, false, true);
                        }
                        else
                        {
                            
                            m.Begin3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, false, true);
                            m.Cache3DShadow(lights, default_rotation, ar, null, animation, frame + timer / maxTimer, false, true);
                            m.End3DShadow(default_rotation, ar, null, animation, frame + timer / maxTimer, false, true);
                            
                        }
                    }
                    default_rotation.X -= (float)Math.PI;
                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }
            #endregion
        }
        #endregion
        #region Render
        /// <summary>
        /// Draws the role's 3D model and records the draw's matrices and bounding boxes. For
        /// fielding roles the facing is built in stages, each able to overwrite the last: base
        /// direction by animation and motion, throw direction, a bowler or keeper watching the
        /// loose ball, dive roll and mirroring, a thrown ball, and a still fielder or bowler facing
        /// the pitch centre. instance must be non-null when a fielding role plays a non-idle stump
        /// animation, because it supplies the stumps.
        /// </summary>
        public void Render(float ratio, global::Utility.Graphics.Camera2D camera, bool isTest, GameInstance instance = null)
        {
            #region New Bugfix

            bool b = UpdateSheets();

            if (!b) return;

            if (role == PlayerRole.Fielder || role == PlayerRole.Keeper || role == PlayerRole.Bowler)
            {
                AnimatedModel m = null;

                if (role == PlayerRole.Fielder)
                    m = ModelCache.FetchModel("fielder");
                else if (role == PlayerRole.Keeper)
                    m = ModelCache.FetchModel("keeper");
                else if (role == PlayerRole.Bowler)
                    m = ModelCache.FetchModel("bowler");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    // X, Y and Z are saved so the shared rotation can be restored before return; X
                    // gets a half turn for fielding roles.
                    float x = default_rotation.X;
                    default_rotation.X += (float)Math.PI;
                    float y = default_rotation.Y;
                    float z = default_rotation.Z;
                    bool canFlip = false;

                    // dx and dy start at zero, so a player no branch sets gets Atan2(0, 0) = 0.
                    dx = 0;
                    dy = 0;

                    if (animation.IndexOf("stump") != -1 && animation.IndexOf("idle") == -1)
                    {
                        // Picks the nearer of the two stumps and points from it toward the player;
                        // keepers have dy negated.
                        int i = Position.Sub(instance.Stumps[0].Position).Length() < Position.Sub(instance.Stumps[1].Position).Length() ? 0 : 1;
                        dx = Position.X - instance.Stumps[i].Position.X;
                        dy = Position.Y - instance.Stumps[i].Position.Y;
                        if (role == PlayerRole.Keeper)
                            dy = -dy;
                    }
                    else if (animation.IndexOf("pick") != -1 || animation.IndexOf("catch") != -1 || animation.IndexOf("fumble") != -1)
                    {
                        // When there is ball replay data and this player has more than 20 entries,
                        // the player aims at the ball's position 21 entries before the end of its
                        // replay, walked back past null placeholders; otherwise it aims at the
                        // pitch centre pp. Keepers negate both components.
                        if (Ball.Instance.Replay.Count > 0 && this.Replay.Count > 20)
                        {
                            int third = Ball.Instance.Replay.Count - 1;
                            int first = Math.Max(0, third - 20);
                            while (first > 0 && Ball.Instance.Replay[first] == null)
                                first--;
                            tmpPos = Ball.Instance.Replay[first].Position;
                            int framesCount = this.Replay.Count;
                            int second = 20;
                            while (second > 0 && this.Replay[second] == null)
                                second--;
                            tmpPos2 = this.Replay[second].Position;

                            dx = tmpPos.X - ar.X;
                            dy = tmpPos.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                        }
                        else
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                        }
                    }
                    else if (velocity != null && velocity.Length() > 0.0001f && animation.IndexOf("pick") == -1 && animation.IndexOf("throw") == -1 && animation.IndexOf("catch") == -1 && animation.IndexOf("appeal") == -1 && animation.IndexOf("fumble") == -1)
                    {
                        // A moving player faces along its velocity.
                        dx = velocity.X;
                        dy = velocity.Y;
                        if (this.role == PlayerRole.Keeper)
                        {
                            dx = -dx;
                            dy = -dy;
                        }
                    }
                    else
                        if (Ball.Instance.State == Ball.BallState.Thrown ||
                            ((!moving || (velocity != null && velocity.Length() < 0.1f)) &&
                             (animation.IndexOf("pick") == -1 &&
                              animation.IndexOf("throw") == -1 &&
                              animation.IndexOf("catch") == -1 &&
                              animation.IndexOf("appeal") == -1 &&
                              animation.IndexOf("fumble") == -1) &&
                              (role == PlayerRole.Fielder || role == PlayerRole.Bowler || role == PlayerRole.Keeper)))
                        {
                            // A still player, or anyone while the ball is thrown, faces the ball;
                            // keepers have dy negated.
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = Ball.Instance.Position.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                                dy = -dy;
                        }
                        else if (animation.IndexOf("appeal") == -1)
                        {
                            // The remaining non-appeal cases take the direction from this player's
                            // replay entry 20 to that earlier ball position. dy is negated except
                            // for keepers, and for bowlers while the ball is Bowled.
                            if (Ball.Instance.Replay.Count > 0 && this.Replay.Count > 20)
                            {
                                int third = Ball.Instance.Replay.Count - 1;
                                int first = Math.Max(0, third - 20);
                                while (first > 0 && Ball.Instance.Replay[first] == null)
                                    first--;
                                tmpPos = Ball.Instance.Replay[first].Position;
                                int framesCount = this.Replay.Count;
                                int second = 20;
                                while (second > 0 && this.Replay[second] == null)
                                    second--;
                                tmpPos2 = this.Replay[second].Position;
                                dx = tmpPos.X - tmpPos2.X;
                                dy = tmpPos.Y - tmpPos2.Y;
                                if (role != PlayerRole.Keeper && (role != PlayerRole.Bowler || Ball.Instance.State != Ball.BallState.Bowled))
                                    dy = -dy;
                            }
                            else
                            {
                                dx = pp.X - ar.X;
                                dy = -(pp.Y - ar.Y);
                            }
                        }

                    // Throws face throwDir when it is set, and the pitch centre otherwise.
                    if (animation.IndexOf("throw") != -1)
                    {
                        if (throwDir != null)
                        {
                            dx = throwDir.X;
                            dy = throwDir.Y;
                        }
                        else
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                        }
                        if (role == PlayerRole.Keeper)
                        {
                            dx = -dx;
                            dy = -dy;
                        }
                    }
                    // A bowler or keeper in a base animation watches the ball while it is not
                    // held, with dy negated, and dx too for keepers.
                    if (Ball.Instance.State != Ball.BallState.Held &&
                            (animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 && animation.IndexOf("base") != -1)
                       )
                    {
                        if (role == PlayerRole.Bowler || role == PlayerRole.Keeper)
                        {
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = -(Ball.Instance.Position.Y - ar.Y);
                            if (role == PlayerRole.Keeper)
                                dx *= -1;
                        }
                    }

                    // Appeal, runup and bowl animations keep default_rotation.Z as it was; all
                    // others get a yaw here.
                    if (animation.IndexOf("appeal") == -1 && animation.IndexOf("runup") == -1 && animation.IndexOf("bowl") == -1)
                        if (animation.IndexOf("dive") != -1)
                        {
                            // A dive rolls the model a quarter turn about Y and aims along
                            // diveVector. Slip fielders and keepers drop the Y component, so they
                            // dive along X only.
                            dx = diveVector.X;
                            dy = diveVector.Y;
                            if (fieldPosition != null)
                                if (fieldPosition.IndexOf("slip") != -1)
                                    dy = 0;
                            if (role == PlayerRole.Keeper)
                                dy = 0;

                            if (role != PlayerRole.Keeper)
                            {
                                default_rotation.Y += (float)Math.PI / 2;

                                // Left of the pitch centre, dives with negative dy, or with dy
                                // near zero and positive dx, add a half turn and set canFlip.
                                // Right of it, the same happens for positive dy, or dy near zero
                                // with positive dx. canFlip later becomes part of Render3D's
                                // mirror argument.
                                if (ar.X < pp.X)
                                {
                                    if (dx > 0 && dy < 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy < 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy > 0) { }
                                    else if (dx > 0 && dy > 0) { }

                                    else if (Math.Abs(dy) < 0.001f && dx < 0) { }
                                    else if (Math.Abs(dy) < 0.001f && dx > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                }
                                else if (ar.X > pp.X)
                                {
                                    if (dx < 0 && dy > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx > 0 && dy > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                    else if (dx < 0 && dy < 0) { }
                                    else if (dx > 0 && dy < 0) { }

                                    else if (Math.Abs(dy) < 0.001f && dx > 0) { canFlip = true; default_rotation.Z += (float)Math.PI; }
                                }
                                float angle = Atan2(dy, dx);

                                default_rotation.Z += angle;
                            }
                            else
                            {
                                // Keepers roll the same quarter turn. Diving toward −X takes away
                                // a half turn, and diving toward +X sets canFlip instead.
                                if (dx < 0)
                                {
                                    default_rotation.Y += (float)Math.PI / 2;
                                    default_rotation.Z -= (float)Math.PI;
                                }
                                else
                                {
                                    default_rotation.Y += (float)Math.PI / 2;
                                    canFlip = true;
                                }

                                float angle = Atan2(dy, dx);

                                default_rotation.Z += angle;
                            }
                        }
                        else default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);

                    // While the ball is thrown, anyone not throwing turns to follow it, overriding
                    // the yaw set above, including a dive's.
                    if (Ball.Instance.State == Ball.BallState.Thrown && animation.IndexOf("throw") == -1)
                    {
                        dx = Ball.Instance.Position.X - ar.X;
                        dy = Ball.Instance.Position.Y - ar.Y;
                        if (role == PlayerRole.Keeper)
                        {
                            dx *= -1;
                            dy *= -1;
                        }
                        default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);
                    }
                    else if ((role == PlayerRole.Fielder || role == PlayerRole.Bowler) &&
                             animation.IndexOf("catch") == -1 && animation.IndexOf("throw") == -1)
                    {
                        // A stationary fielder or bowler that is not catching or throwing faces
                        // the pitch centre instead. Example: dx 0 and dy 10 give yaw π/2 + π/2 =
                        // π.
                        if (!moving || velocity == null || velocity.Length() < 0.01f)
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                            default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);
                        }
                    }

                    // Keepers get a final half turn. Where a branch above negated both keeper
                    // components, Atan2 was already shifted by a half turn, and the two cancel.
                    if (role == PlayerRole.Keeper)
                        default_rotation.Z += (float)Math.PI;
                    ar.Y -= 10.0f;
                    ar.Y += 10.0f;

                    // A frame beyond the model animation's end is clamped to its last frame before
                    // it is used as an index.
                    if (frame > m.Animations[animation].Frames.Count - 1)
                        frame = m.Animations[animation].Frames.Count - 1;

                    ar.X += 8;
                    ar.Y += 20;

                    // Only visible models are drawn, and the visibility test uses the full
                    // rotation including the animation's own DefaultRotation.
                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation),
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                        
                    {
                        // The model's texture is swapped for the generated team-and-skin file and
                        // put back after the matrices are read.
                        Texture pic = m.Texture;
                        if (role == PlayerRole.Fielder)
                        {
                            
                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\fielder\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }
                        else if (role == PlayerRole.Keeper)
                        {

                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\wicketkeeper\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }
                        else if (role == PlayerRole.Bowler)
                        {

                            m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\bowler\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        }

                        // Mirrored when any of these holds: the dive set canFlip; the bowler bowls
                        // right-handed; a non-diving fielder bowls right-handed with Skill above 0
                        // or bats right-handed; or a keeper or bowler with an instance plays a
                        // stump animation with ar.X + 8 beyond stump 0's X + 5. Operator
                        // precedence binds that last group with its && terms. The three blend
                        // arguments follow.
                        float[] mv = m.Render3D(default_rotation, ar, null, animation, frame + timer / maxTimer,
                            canFlip || (role == PlayerRole.Bowler &&
                                        PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand ==
                                        PlayerDescription.HandType.Right) || (role == PlayerRole.Fielder && this.animation.IndexOf("dive") == -1 && ((PlayerDescriptionManager.Instance.List[this.Name].Skill > 0 && PlayerDescriptionManager.Instance.List[this.Name].BowlingHand == PlayerDescription.HandType.Right) || PlayerDescriptionManager.Instance.List[this.Name].BattingHand == PlayerDescription.HandType.Right)) || ((role == PlayerRole.Keeper && instance != null) || (role == PlayerRole.Bowler && instance != null)) && this.animation.IndexOf("stump") != -1 && this.ar.X + 8 > instance.Stumps[0].Position.X + 5, prevAnimation, prevFrame, tweenTime);

                        // These are copied right after the draw, while the model's gmatrix still
                        // holds this draw's matrix, and the bounding boxes are then computed from
                        // both.
                        for (int i = 0; i < 16; i++)
                        {
                            modelview[i] = mv[i];
                            modelviewd[i] = m.gmatrix[i];
                        }
                        bounds = m.GetBoundingBox(animation, (int)frame, modelview);
                        rbounds = m.GetRegionsBoundingBox(animation, (int)frame, modelview);
                        sbounds = m.GetBoundingBox(animation, (int)frame, modelviewd);
                        
                        m.Texture = pic;
                    }

                    default_rotation.Y = y;
                    default_rotation.Z = z;
                    default_rotation.X = x;
                    ar.X -= 8;
                    ar.Y -= 20;
                    return;

                }
            }
            else if (role == PlayerRole.Batsman)
            {
                // Batsmen are drawn without a visibility test.
                AnimatedModel m = ModelCache.FetchModel("batsman");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20;

                    {
                        Resources.Textures.Texture pic = m.Texture;
                        m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(Game.APPFOLDER + "\\models\\batsman\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png");
                        // During a defence stroke the batsman is turned by π/2 plus the angle from
                        // atDefense to the player, and turned back by the same amount after
                        // drawing. default_rotation ends unchanged because neither position moves
                        // in between.
                        if (state == PlayerState.Hitting && atDefense != null)
                            if (animation.IndexOf("defense") != -1)
                            {
                                float dx = ar.X - atDefense.X;
                                float dy = ar.Y - atDefense.Y;
                                float ang = Atan2(dy, dx);
                                default_rotation.Z += ang + (float)Math.PI / 2.0f;
                            }
                        
                        // Mirrored for every batsman who does not bat left-handed, with blend
                        // arguments as for the other roles.
                        float[] mv = m.Render3D(default_rotation, ar, null, animation, frame + timer / maxTimer, (PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand == PlayerDescription.HandType.Left == false), prevAnimation, prevFrame, tweenTime);
                        
                        for (int i = 0; i < 16; i++)
                        {
                            modelview[i] = mv[i];
                            modelviewd[i] = m.gmatrix[i];
                        }
                        bounds = m.GetBoundingBox(animation, (int)frame, modelview);
                        rbounds = m.GetRegionsBoundingBox(animation, (int)frame, modelview);
                        sbounds = m.GetBoundingBox(animation, (int)frame, modelviewd);
                        

                        if (state == PlayerState.Hitting && atDefense != null)
                            if (animation.IndexOf("defense") != -1)
                            {
                                float dx = ar.X - atDefense.X;
                                float dy = ar.Y - atDefense.Y;
                                float ang = Atan2(dy, dx);
                                default_rotation.Z -= ang + (float)Math.PI / 2.0f;
                            }

                        m.texture = pic;
                    }

                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }
            else if (role == PlayerRole.Umpire)
            {
                AnimatedModel m = ModelCache.FetchModel("umpire");

                // Umpires get their half turn about X only around the draw, and only when visible.
                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20;

                    {
                        if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation),
                            (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                        {
                            default_rotation.X += (float)Math.PI;
                            float[] mv = m.Render3D(default_rotation, ar, null, animation, frame + timer / maxTimer, false, prevAnimation, prevFrame, tweenTime);

                            for (int i = 0; i < 16; i++)
                            {
                                modelview[i] = mv[i];
                                modelviewd[i] = m.gmatrix[i];
                            }
                            
                            bounds = m.GetBoundingBox(animation, (int)frame, modelview);
                            rbounds = m.GetRegionsBoundingBox(animation, (int)frame, modelview);
                            sbounds = m.GetBoundingBox(animation, (int)frame, modelviewd);

                            default_rotation.X -= (float)Math.PI;
                        }
					}

                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }

            // With no model for the animation, only the frame is kept in range, and nothing is
            // drawn here.
            if (Resources.Sprites.SpritesheetManager.Instance.FindSpriteSheet(sheet) &&
                frame > Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount - 1)
                frame %= Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount;
            // In 2D a dive shows its last frame.
            if (animation.IndexOf("dive") != -1)
            {
                if (OptionsManager.Instance.Use3D == false)
                {
                    frame = Frames - 1;
                }
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// Builds the generated texture path that UpdateSheets writes, for fielder, keeper and
        /// bowler from the bowling team and for batsman from the batting team; umpires get an empty
        /// string. The name matches UpdateSheets' picz when isTest equals Test.
        /// </summary>
        public string GetTexture(bool isTest)
        {
            AnimatedModel m = null;

            if (role == Player.PlayerRole.Fielder)
                m = ModelCache.FetchModel("fielder");
            if (role == Player.PlayerRole.Keeper)
                m = ModelCache.FetchModel("keeper");
            if (role == Player.PlayerRole.Bowler)
                m = ModelCache.FetchModel("bowler");
            string bmp = "";

            if (role == PlayerRole.Fielder)
                bmp = Game.APPFOLDER + "\\models\\fielder\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
            else if (role == PlayerRole.Keeper)
                bmp = Game.APPFOLDER + "\\models\\wicketkeeper\\Cricketer_clothing_team1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
            else if (role == PlayerRole.Bowler)
                bmp = Game.APPFOLDER + "\\models\\bowler\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";

            if (role == Player.PlayerRole.Batsman)
            {
                AnimatedModel m2 = ModelCache.FetchModel("batsman");
                bmp = Game.APPFOLDER + "\\models\\batsman\\Cricketer_skin_character1_" + (isTest ? "_test_" : "") + TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation + PlayerDescriptionManager.Instance.List[Name].SkinColour + ".png";
            }
            return bmp;
        }
        /// <summary>
        /// Returns ModelCache's model for the role, the umpire included; the result is null when
        /// the cache returns none.
        /// </summary>
        public AnimatedModel GetModel()
        {
            AnimatedModel m = null;

            if (role == Player.PlayerRole.Fielder)
                m = ModelCache.FetchModel("fielder");
            if (role == Player.PlayerRole.Keeper)
                m = ModelCache.FetchModel("keeper");
            if (role == Player.PlayerRole.Bowler)
                m = ModelCache.FetchModel("bowler");
            if (role == Player.PlayerRole.Batsman)
                m = ModelCache.FetchModel("batsman");
            if (role == Player.PlayerRole.Umpire)
                m = ModelCache.FetchModel("umpire");
            return m;
        }
        /// <summary>
        /// Fills tmpPos with the ball's position 21 entries before the end of its replay, and
        /// tmpPos2 with this player's entry 20, each walked back past null placeholders. Example:
        /// with 50 ball entries the ball index starts at 29. It returns false and touches neither
        /// when the ball has no replay or this player has 20 entries or fewer.
        /// </summary>
        private bool FetchReplayPositions()
        {
            if (Ball.Instance.Replay.Count == 0 || this.Replay.Count <= 20)
                return false;

            int first = Math.Max(0, Ball.Instance.Replay.Count - 21);
            while (first > 0 && Ball.Instance.Replay[first] == null)
                first--;
            tmpPos = Ball.Instance.Replay[first].Position;

            int second = 20;
            while (second > 0 && this.Replay[second] == null)
                second--;
            tmpPos2 = this.Replay[second].Position;
            return true;
        }
        /// <summary>
        /// Draws with Render3DNoUpdate and records no matrices or bounds. The facing rules are a
        /// shorter form of Render's: stump animations get no direction of their own, a held ball
        /// makes every fielding role face the pitch centre, and a keeper's throw negates only dy.
        /// While InReplay is true the direction step is skipped, and dx and dy keep their values.
        /// </summary>
        public void RenderNoUpdate(float ratio, global::Utility.Graphics.Camera2D camera, bool isTest)
        {
            if (!UpdateSheets()) return;

            if (role == PlayerRole.Fielder || role == PlayerRole.Keeper || role == PlayerRole.Bowler)
            {
                AnimatedModel m = GetModel();

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    // X, Y and Z are saved so the shared rotation can be restored before return; X
                    // gets a half turn.
                    float x = default_rotation.X;
                    default_rotation.X += (float)Math.PI;
                    float y = default_rotation.Y;
                    float z = default_rotation.Z;
                    bool canFlip = false;

                    if (!InReplay)
                    {
                        dx = 0;
                        dy = 0;

                        // busy marks action animations, which never take their direction from
                        // velocity or from the ball's current position.
                        bool busy = animation.IndexOf("pick") != -1 || animation.IndexOf("throw") != -1 ||
                                    animation.IndexOf("catch") != -1 || animation.IndexOf("appeal") != -1 ||
                                    animation.IndexOf("fumble") != -1;

                        if (animation.IndexOf("pick") != -1 || animation.IndexOf("catch") != -1)
                        {
                            if (FetchReplayPositions())
                            {
                                dx = tmpPos.X - ar.X;
                                dy = tmpPos.Y - ar.Y;
                                if (role == PlayerRole.Keeper)
                                {
                                    dx = -dx;
                                    dy = -dy;
                                }
                            }
                            else
                            {
                                dx = pp.X - ar.X;
                                dy = pp.Y - ar.Y;
                            }
                        }
                        else if (velocity != null && velocity.Length() > 0.0001f && !busy)
                        {
                            dx = velocity.X;
                            dy = velocity.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                        }
                        else if ((!moving || (velocity != null && velocity.Length() < 0.1f)) && !busy)
                        {
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = Ball.Instance.Position.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                            {
                                dx = -dx;
                                dy = -dy;
                            }
                        }
                        else if (animation.IndexOf("appeal") == -1)
                        {
                            if (FetchReplayPositions())
                            {
                                dx = tmpPos.X - tmpPos2.X;
                                dy = tmpPos.Y - tmpPos2.Y;
                                if (role != PlayerRole.Keeper && (role != PlayerRole.Bowler || Ball.Instance.State != Ball.BallState.Bowled))
                                    dy = -dy;
                            }
                            else
                            {
                                dx = pp.X - ar.X;
                                dy = -(pp.Y - ar.Y);
                            }
                        }

                        if (animation.IndexOf("throw") != -1)
                        {
                            if (throwDir != null)
                            {
                                dx = throwDir.X;
                                dy = throwDir.Y;
                            }
                            else
                            {
                                dx = pp.X - ar.X;
                                dy = pp.Y - ar.Y;
                            }
                            if (role == PlayerRole.Keeper)
                                dy = -dy;
                        }
                        // A bowler or keeper in a base animation watches the ball while it is not
                        // held, with dy negated; unlike Render, the keeper's dx is not flipped.
                        if (Ball.Instance.State != Ball.BallState.Held &&
                            animation.IndexOf("pick") == -1 && animation.IndexOf("catch") == -1 && animation.IndexOf("base") != -1 &&
                            (role == PlayerRole.Bowler || role == PlayerRole.Keeper))
                        {
                            dx = Ball.Instance.Position.X - ar.X;
                            dy = -(Ball.Instance.Position.Y - ar.Y);
                        }
                        // Once the ball is held, every fielding role faces the pitch centre,
                        // overriding the steps above; keepers have dy negated.
                        if (Ball.Instance.State == Ball.BallState.Held)
                        {
                            dx = pp.X - ar.X;
                            dy = pp.Y - ar.Y;
                            if (role == PlayerRole.Keeper)
                                dy = -dy;
                        }
                    }

                    // A dive rolls a quarter turn about Y for every role and aims along
                    // diveVector, with slip fielders and keepers aiming along X only. Non-keepers
                    // add a half turn and set canFlip for negative dy left of the pitch centre and
                    // for positive dy right of it. Keepers take away a half turn toward −X and set
                    // canFlip toward +X.
                    if (animation.IndexOf("appeal") == -1 && animation.IndexOf("runup") == -1 && animation.IndexOf("bowl") == -1)
                    {
                        if (animation.IndexOf("dive") != -1)
                        {
                            dx = diveVector.X;
                            dy = diveVector.Y;
                            if ((fieldPosition != null && fieldPosition.IndexOf("slip") != -1) || role == PlayerRole.Keeper)
                                dy = 0;

                            default_rotation.Y += (float)Math.PI / 2;

                            if (role != PlayerRole.Keeper)
                            {
                                if (ar.X < pp.X)
                                {
                                    if ((dx > 0 && dy < 0) || (dx < 0 && dy < 0))
                                    {
                                        canFlip = true;
                                        default_rotation.Z += (float)Math.PI;
                                    }
                                    else if (!((dx < 0 && dy > 0) || (dx > 0 && dy > 0) || (Math.Abs(dy) < 0.001f && dx < 0)) &&
                                             Math.Abs(dy) < 0.001f && dx > 0)
                                        canFlip = true;
                                }
                                else if (ar.X > pp.X)
                                {
                                    if ((dx < 0 && dy > 0) || (dx > 0 && dy > 0))
                                    {
                                        canFlip = true;
                                        default_rotation.Z += (float)Math.PI;
                                    }
                                    else if (!((dx < 0 && dy < 0) || (dx > 0 && dy < 0)) &&
                                             Math.Abs(dy) < 0.001f && dx > 0)
                                        canFlip = true;
                                }
                            }
                            else if (dx < 0)
                                default_rotation.Z -= (float)Math.PI;
                            else
                                canFlip = true;

                            // The dive direction's angle is added to whatever half turns were
                            // applied above.
                            default_rotation.Z += Atan2(dy, dx);
                        }
                        else
                            default_rotation.Z = (float)Math.PI / 2.0f + Atan2(dy, dx);
                    }

                    if (role == PlayerRole.Keeper)
                        default_rotation.Z += (float)Math.PI;
                    ar.Y -= 10.0f;
                    ar.Y += 10.0f;

                    if (frame > m.Animations[animation].Frames.Count - 1)
                        frame = m.Animations[animation].Frames.Count - 1;

                    ar.X += 8;
                    ar.Y += 20;

                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation),
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        Texture pic = m.Texture;
                        // The texture path comes from GetTexture, which builds the same name
                        // Render uses.
                        m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(GetTexture(isTest));
                        m.Render3DNoUpdate(default_rotation, ar, null, animation, frame + timer / maxTimer,
                            canFlip || (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Right), true);
                        m.Texture = pic;
                    }

                    default_rotation.Y = y;
                    default_rotation.Z = z;
                    default_rotation.X = x;
                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }

            if (role == PlayerRole.Batsman)
            {
                AnimatedModel m = ModelCache.FetchModel("batsman");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20;

                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation),
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        Texture pic = m.Texture;
                        m.Texture = Resources.Textures.TextureManager.Instance.GetTexture(GetTexture(isTest));

                        // The defence turn is computed before and after the draw from the same
                        // positions, so the two changes cancel.
                        bool defending = state == PlayerState.Hitting && atDefense != null && animation.IndexOf("defense") != -1;
                        float turn = 0;
                        if (defending)
                        {
                            turn = Atan2(ar.Y - atDefense.Y, ar.X - atDefense.X) + (float)Math.PI / 2.0f;
                            default_rotation.Z += turn;
                        }

                        // Mirrored unless the batsman bats left-handed, which is the same
                        // condition Render writes as == Left == false.
                        m.Render3DNoUpdate(default_rotation, ar, null, animation, frame + timer / maxTimer,
                            PlayerDescriptionManager.Instance.GetDescription(Name).BattingHand != PlayerDescription.HandType.Left, true);

                        if (defending)
                        {
                            turn = Atan2(ar.Y - atDefense.Y, ar.X - atDefense.X) + (float)Math.PI / 2.0f;
                            default_rotation.Z -= turn;
                        }

                        m.texture = pic;
                    }

                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }

            if (role == PlayerRole.Umpire)
            {
                AnimatedModel m = ModelCache.FetchModel("umpire");

                if (m != null && m.Animations.ContainsKey(animation))
                {
                    ar.X += 8;
                    ar.Y += 20;

                    if (m.Animations[animation].Frames[frame].IsVisible(default_rotation.Add(m.Animations[animation].DefaultRotation),
                        (role == PlayerRole.Bowler && PlayerDescriptionManager.Instance.ActiveBowlerDescription.BowlingHand == PlayerDescription.HandType.Left), ar, camera))
                    {
                        // The half turn about X is applied only around the umpire's draw.
                        default_rotation.X += (float)Math.PI;
                        m.Render3DNoUpdate(default_rotation, ar, null, animation, frame + timer / maxTimer, false, true);
                        default_rotation.X -= (float)Math.PI;
                    }

                    ar.X -= 8;
                    ar.Y -= 20;
                    return;
                }
            }

            // With no model for the animation, only the frame is kept in range; in 2D a dive then
            // shows its last frame.
            if (Resources.Sprites.SpritesheetManager.Instance.FindSpriteSheet(sheet) &&
                frame > Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount - 1)
                frame %= Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].FrameCount;

            if (animation.IndexOf("dive") != -1 && !OptionsManager.Instance.Use3D)
                frame = Frames - 1;
        }
    }
}
