/*
 * Gives each drawn field object its sprite state, timed frame stepping, drawing and a replay log,
 * and defines the snapshots that log holds. GameObject.Update saves the prior position and
 * advances the frame on a timer. AddReplay then appends a GameObjectReplay, or null when nothing
 * changed, but only while the static flag that GameObjectReplay.Update switches on one call in
 * three is set. SetReplay plays the log back by index. GameObjectReplay also has a three-line text
 * form and Tween blends, and StumpsReplay adds stump state and eight vector lists with a binary
 * layout that Write and Read must keep in the same field order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Cricket.Utility.Maths;
using Resources.Sprites;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Base of every drawn object on the field (ball, players, stumps, pitch, splashes). It holds
    /// the position (ar), the sprite sheet, sprite, animation and frame used to draw it, an
    /// animation timer and the replay snapshots recorded by AddReplay.
    /// </summary>
    public class GameObject
    {
        /// <summary>
        /// Timer units each animation frame is shown for by the base Update.
        /// </summary>
        public static float FRAME_DELAY = 4.0f;

        protected string id = "";
        /// <summary>
        /// Sheet, sprite and animation together name the frames to draw. CurrentAnimation looks up
        /// sheet in SpritesheetManager, then sprite inside it, then animation inside that sprite.
        /// An empty sheet or sprite name turns drawing off.
        /// </summary>
        protected string sheet = "";
        protected string sprite = "";
        protected string animation = "";
        /// <summary>
        /// Index into the current animation's frames. The Frame setter does not check it against
        /// FrameCount, so Width and Height clamp it when they read a frame size.
        /// </summary>
        protected int frame = 0;
        /// <summary>
        /// Collects the ratio passed to Update; it is set back to zero, not reduced, each time a
        /// frame advances.
        /// </summary>
        protected float timer = 0.0f;
        /// <summary>
        /// Only Render uses this, passing it to the sprite blit; it starts fully opaque at 1.
        /// </summary>
        protected float alpha = 1.0f;
        /// <summary>
        /// Zero (or below) means "take the size from the current sprite frame"; any positive value
        /// overrides it.
        /// </summary>
        protected float width = 0.0f;
        protected float height = 0.0f;

        /// <summary>
        /// Render and RenderShadow pass only X and Y of this position to the sprite sheet; Z is
        /// kept, compared and replayed.
        /// </summary>
        protected Vector3D ar = new Vector3D();
        /// <summary>
        /// Null until the first Update, or until SetReplay restores a snapshot that has one; Update
        /// stores ar.Copy() here.
        /// </summary>
        protected Vector3D previousPosition = null;

        /// <summary>
        /// One entry per recorded step. A null entry means "same as the last stored snapshot", so
        /// the list index still matches the recording step and SetReplay(i) can address any step.
        /// </summary>
        protected List<GameObjectReplay> replay = new List<GameObjectReplay>();

        public GameObject()
        {
        }

        /// <summary>
        /// The kind of object ("Ball", "Player", "Stumps", "Pitch"), as set in its constructor; a
        /// player is given his own name in its place.
        /// </summary>
        public string Name
        {
            get { return id; }
            set { id = value; }
        }

        public Vector3D Position
        {
            get { return ar; }
            set { ar = value; }
        }

        public Vector3D PreviousPosition
        {
            get { return previousPosition; }
            set { previousPosition = value; }
        }

        /// <summary>
        /// Setting a new animation restarts it from its first frame.
        /// </summary>
        public virtual string Animation
        {
            get { return animation; }
            set
            {
                // No comparison is made with the old name, so assigning the current animation
                // again also restarts it. Resetting frame keeps the index from pointing past the
                // end of a shorter animation.
                animation = value;
                frame = 0;
                timer = 0.0f;
            }
        }

        public int Frame
        {
            get { return frame; }
            set { frame = value; }
        }

        public string Sheet
        {
            get { return sheet; }
            set { sheet = value; }
        }

        public string Sprite
        {
            get { return sprite; }
            set { sprite = value; }
        }

        public List<GameObjectReplay> Replay
        {
            get { return replay; }
            set { replay = value; }
        }

        /// <summary>
        /// The current frame of the sprite animation, or null when the sheet is not loaded or has
        /// no such sprite or animation.
        /// </summary>
        protected SpriteAnimation CurrentAnimation
        {
            get
            {
                // FindSpriteSheet is asked first so that an unloaded sheet gives null here instead
                // of reaching GetSpriteSheet.
                if (String.IsNullOrEmpty(sheet) || String.IsNullOrEmpty(sprite) || animation == null || !SpritesheetManager.Instance.FindSpriteSheet(sheet))
                    return null;
                Spritesheet s = SpritesheetManager.Instance.GetSpriteSheet(sheet);
                // Each level is checked with ContainsKey before it is indexed, so a missing sprite
                // or animation yields null rather than a lookup of a missing key.
                if (s == null || !s.Sprites.ContainsKey(sprite) || !s.Sprites[sprite].Animations.ContainsKey(animation))
                    return null;
                return s.Sprites[sprite].Animations[animation];
            }
        }

        /// <summary>
        /// A set width wins; otherwise the width of the current sprite frame.
        /// </summary>
        public virtual float Width
        {
            get
            {
                // For example, after Width = 32 the getter returns 32 whatever the sprite is;
                // after Width = 0 it falls back to the frame's width.
                if (width > 0)
                    return width;
                SpriteAnimation a = CurrentAnimation;
                // Math.Min keeps the index in range: with frame 6 and FrameCount 4 it reads frame
                // 3. With no animation or no frames the width is 0.
                return a != null && a.FrameCount > 0 ? a.Frames[Math.Min(frame, a.FrameCount - 1)].Width : 0;
            }
            set { width = value; }
        }

        /// <summary>
        /// A set height wins; otherwise the height of the current sprite frame.
        /// </summary>
        public virtual float Height
        {
            get
            {
                if (height > 0)
                    return height;
                SpriteAnimation a = CurrentAnimation;
                // Same clamping as Width: frame 6 of a four-frame animation gives the height of
                // frame 3, and no frames gives 0.
                return a != null && a.FrameCount > 0 ? a.Frames[Math.Min(frame, a.FrameCount - 1)].Height : 0;
            }
            set { height = value; }
        }

        /// <summary>
        /// Steps the sprite animation: every FRAME_DELAY timer units the frame advances. Past the
        /// last frame it wraps to 0, or, with constrain, holds the last frame.
        /// </summary>
        public virtual void Update(float ratio, bool constrain = false)
        {
            // The previous position is taken on every call, before the timer check, so it is
            // always one update old even when the frame does not advance.
            previousPosition = ar != null ? ar.Copy() : null;
            // Trace with FRAME_DELAY 4 and ratio 1.5: the timer reads 1.5, 3.0, then 4.5, which
            // advances one frame and resets it to 0. The extra 0.5 is dropped, so the next advance
            // again takes three calls.
            timer += ratio;
            if (timer < FRAME_DELAY)
                return;
            timer = 0.0f;
            SpriteAnimation a = CurrentAnimation;
            // With no usable animation the timer has already been reset, but the frame stays where
            // it is.
            if (a == null || a.FrameCount == 0)
                return;
            frame++;
            // With FrameCount 4, frame 3 becomes 4, which wraps to 0, or stays at 3 when constrain
            // is true.
            if (frame >= a.FrameCount)
                frame = constrain ? a.FrameCount - 1 : 0;
        }

        /// <summary>
        /// Draws the current sprite frame on the ground plane at the position, when the sheet is
        /// loaded.
        /// </summary>
        public virtual void Render(float ratio, Camera2D camera)
        {
            // This guard also ensures GetSpriteSheet below is reached only for a sheet that
            // FindSpriteSheet reported and that holds this sprite and animation.
            if (CurrentAnimation == null)
                return;
            // Only the X and Y of the position are passed, together with the current frame and
            // alpha.
            SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite3DAlpha(sprite, animation, frame, ar.X, ar.Y, alpha);
        }

        /// <summary>
        /// Draws the sprite's shadow cast from the base light, or from straight above when no base
        /// light is set.
        /// </summary>
        public virtual void RenderShadow(float ratio, Camera2D camera)
        {
            if (CurrentAnimation == null)
                return;
            // Only the light's X, Y, Z and the object's X, Y reach the shadow blit; the object's
            // own Z is not used.
            Vector3D l = LightManager.Instance.BaseLight != null && LightManager.Instance.BaseLight.Position != null ? LightManager.Instance.BaseLight.Position : new Vector3D(ar.X, ar.Y, 100);
            SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite2DShadow(sprite, animation, frame, ar.X, ar.Y, l.X, l.Y, l.Z);
        }

        /// <summary>
        /// Records one snapshot per update while recording is on. A snapshot equal to the last
        /// stored one is kept as null, which SetReplay reads as "unchanged".
        /// </summary>
        public virtual void AddReplay()
        {
            // When the flag is off nothing is appended, so replay indices count recorded steps
            // rather than every update.
            if (!GameObjectReplay.DoUpdate)
                return;
            GameObjectReplay r = new GameObjectReplay(this);
            // Walks back past null entries to the most recent real snapshot. The break after the
            // first non-null entry means only that one entry is compared, never older ones.
            for (int i = replay.Count - 1; i >= 0; i--)
            {
                if (replay[i] == null)
                    continue;
                // Previous position is not part of the test, so a step that differs only there is
                // stored as null and plays back with the earlier entry's previous position. For
                // example, after [A], an unchanged step gives [A, null], and a moved step gives
                // [A, null, B].
                if (replay[i].Position.IsSame(r.Position) && replay[i].Animation == r.Animation && replay[i].Frame == r.Frame)
                {
                    replay.Add(null);
                    return;
                }
                break;
            }
            // Reached when the list is empty, holds only nulls, or the latest snapshot differs.
            // When the list is filled only by this method, entry 0 is therefore always a real
            // snapshot.
            replay.Add(r);
        }

        /// <summary>
        /// Restores the snapshot at idx, stepping back over null entries to the last stored one.
        /// </summary>
        public virtual void SetReplay(int idx)
        {
            // Example: with replay [A, null, null, B], SetReplay(2) steps to 1, then 0, and
            // restores A; SetReplay(3) restores B. The walk stops at index 0 and does not go
            // further back.
            while (idx > 0 && replay[idx] == null)
                idx--;
            SetReplay(replay[idx]);
        }

        public virtual void SetReplay(GameObjectReplay r)
        {
            // Only previous position, position, animation and frame come back; timer, alpha, size,
            // sheet and sprite keep their current values.
            previousPosition = r.PreviousPosition != null ? r.PreviousPosition.Copy() : null;
            ar = r.Position.Copy();
            // The field is set directly rather than through the Animation property, whose setter
            // would reset frame to 0 and discard the frame assigned next.
            animation = r.Animation;
            frame = r.Frame;
        }

        /// <summary>
        /// Halts the animation on its first frame.
        /// </summary>
        public virtual void Stop()
        {
            // The animation name is kept, so later Update calls advance from frame 0 again as
            // usual.
            timer = 0.0f;
            frame = 0;
        }

        /// <summary>
        /// The base object does not blend animations; this restarts the frame timer.
        /// </summary>
        public virtual void ResetTween()
        {
            // Frame is left as it is; only the wait until the next frame change starts over.
            timer = 0.0f;
        }

        /// <summary>
        /// Called when obj touches this object; the base object does not react.
        /// </summary>
        public virtual void GameObjectCollisionCallBack(GameObject obj)
        {
        }
    }

    /// <summary>
    /// One recorded step of a GameObject: position, previous position, animation name and frame.
    /// Its static members decide, for all objects at once, which updates get recorded.
    /// </summary>
    public class GameObjectReplay
    {
        protected Vector3D position;
        protected Vector3D previousPosition;
        protected String animation;
        protected int frame;

        /// <summary>
        /// SKIP and total form a counter shared by every object; see Update below.
        /// </summary>
        private static int SKIP = 2;
        private static int total = 0;

        /// <summary>
        /// Starts true, so AddReplay records even before the first call to Update.
        /// </summary>
        private static bool update = true;

        /// <summary>
        /// Weights a by r and b by 1 - r, the same blend as the float overload.
        /// </summary>
        public static Vector3D Tween(Vector3D a, Vector3D b, float r)
        {
            return a.Multiply(r).Add(b.Multiply(1 - r));
        }

        public static Vector2D Tween(Vector2D a, Vector2D b, float r)
        {
            return a.Multiply(r).Add(b.Multiply(1 - r));
        }

        public static float Tween(float a, float b, float r)
        {
            // With a = 4, b = 8 and r = 0.25 the result is 1 + 6 = 7; r = 1 returns a and r = 0
            // returns b.
            return (a * r) + (b * (1 - r));
        }

        /// <summary>
        /// AddReplay reads this to decide whether the current step records a snapshot.
        /// </summary>
        public static bool DoUpdate { set { update = true; } get { return update; } }

        /// <summary>
        /// Trace from total 0: call 1 gives total 1, flag off; call 2 gives total 2, flag off; call
        /// 3 gives total 3, which exceeds SKIP, so total returns to 0 and the flag turns on. Every
        /// object's AddReplay between two calls sees the same value, so all objects record on the
        /// same steps.
        /// </summary>
        public static void Update()
        {
            total++;
            if (total > SKIP)
            {
                total = 0;
                update = true;
            }
            else
            {
                update = false;
            }
        }

        /// <summary>
        /// Leaves position null. Copy and StumpsReplay.Read fill it in themselves, but Deserialize
        /// needs an existing position to write into.
        /// </summary>
        public GameObjectReplay()
        {

        }

        /// <summary>
        /// Reads the animation through the virtual Animation getter, so a subclass override decides
        /// the stored name.
        /// </summary>
        public GameObjectReplay(GameObject obj)
        {
            previousPosition = obj.PreviousPosition != null ? obj.PreviousPosition.Copy() : null;
            position = obj.Position.Copy();
            animation = obj.Animation;
            frame = obj.Frame;
        }

        public virtual GameObjectReplay Copy()
        {
            // Each vector is copied with Copy rather than shared with the source snapshot; a null
            // previous position stays null.
            GameObjectReplay r = new GameObjectReplay();
            r.position = this.position.Copy();
            r.previousPosition = this.previousPosition != null ? this.previousPosition.Copy() : null;
            r.animation = this.animation;
            r.frame = this.frame;
            return r;
        }

        /// <summary>
        /// Text form is three lines: "x,y,z", the animation name and the frame. Previous position
        /// is not written. The position uses the invariant culture's format.
        /// </summary>
        public virtual void Serialize(StringBuilder dat)
        {
            // With the invariant culture the decimal separator is always ".", so the commas only
            // split components. For example, position (1.5, -2, 0) is written as "1.5,-2,0".
            dat.AppendLine(position.X.ToString(CultureInfo.InvariantCulture) + "," + position.Y.ToString(CultureInfo.InvariantCulture) + "," + position.Z.ToString(CultureInfo.InvariantCulture));
            dat.AppendLine(animation);
            // The frame follows on its own line, after the animation name.
            dat.AppendLine(frame + "");
        }

        /// <summary>
        /// Reads the three lines written by Serialize, in the same order. float.Parse uses the
        /// invariant culture too, so text is read back under the same format rules it was written
        /// with. Previous position is left unchanged.
        /// </summary>
        public virtual void Deserialize(StringReader dat)
        {
            String line = dat.ReadLine();
            // Expects exactly the "x,y,z" line from Serialize; the parts are parsed in the same X,
            // Y, Z order.
            string[] parts = line.Split(',');
            // The values are written into the existing position object, so position must already
            // be set, as it is after the GameObject constructor or Copy.
            position.X = float.Parse(parts[0], CultureInfo.InvariantCulture);
            position.Y = float.Parse(parts[1], CultureInfo.InvariantCulture);
            position.Z = float.Parse(parts[2], CultureInfo.InvariantCulture);
            animation = dat.ReadLine();
            // The third line must hold an integer; int.Parse throws a FormatException otherwise.
            frame = int.Parse(dat.ReadLine());
        }

        public virtual Vector3D PreviousPosition
        {
            set { previousPosition = value; }
            get { return previousPosition; }
        }

        public virtual Vector3D Position
        {
            set { position = value; }
            get { return position; }
        }

        public String Animation
        {
            set { animation = value; }
            get { return animation; }
        }

        public int Frame
        {
            set { frame = value; }
            get { return frame; }
        }
    }

    public class StumpsReplay : GameObjectReplay
    {
        /// <summary>
        /// Compared first by IsSame and written first by Write, as an int.
        /// </summary>
        public Stumps.StumpState state;

        /// <summary>
        /// Each of the eight lists holds the vectors copied from the matching list of a Stumps. A
        /// list is null when the source list was null, and Read also leaves it null when the stored
        /// count is zero.
        /// </summary>
        public List<Vector3D> offset;

        public List<Vector3D> rotation;

        public List<Vector3D> rvelocity;

        public List<Vector3D> velocity;

        public List<Vector3D> brotation;

        public List<Vector3D> boffset;

        public List<Vector3D> bvelocity;

        public List<Vector3D> brvelocity;

        /// <summary>
        /// Compares state and animation, then each list pair in turn. Position, previous position
        /// and frame are not compared. A pair is checked only when both lists exist, so a null list
        /// against a filled one counts as the same.
        /// </summary>
        public bool IsSame(StumpsReplay r)
        {
            if (this.state != r.state)
            {
                return false;
            }
            if (this.animation != r.Animation)
            {
                return false;
            }
            if (this.offset != null && r.offset != null)
            {
                // The loop runs over this list's count. If this list has 3 entries and r has 2, i
                // = 2 fails the length test and the method returns false. If this list has 2 and r
                // has 3, matching first two entries pass. A null entry on either side is skipped.
                for (int i = 0; i < offset.Count; i++)
                {
                    if (i >= offset.Count || i >= r.offset.Count || (offset[i] != null && r.offset[i] != null && !this.offset[i].IsSame(r.offset[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.rotation != null && r.rotation != null)
            {
                for (int i = 0; i < rotation.Count; i++)
                {
                    if (i >= rotation.Count || i >= r.rotation.Count || (rotation[i] != null && r.rotation[i] != null && !this.rotation[i].IsSame(r.rotation[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.rvelocity != null && r.rvelocity != null)
            {
                for (int i = 0; i < rvelocity.Count; i++)
                {
                    if (i >= rvelocity.Count || i >= r.rvelocity.Count || (rvelocity[i] != null && i < r.rvelocity.Count && r.rvelocity[i] != null && !this.rvelocity[i].IsSame(r.rvelocity[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.velocity != null && r.velocity != null)
            {
                for (int i = 0; i < velocity.Count; i++)
                {
                    if (i >= velocity.Count || i >= r.velocity.Count || (velocity[i] != null && r.velocity[i] != null && !this.velocity[i].IsSame(r.velocity[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.brotation != null && r.brotation != null)
            {
                for (int i = 0; i < brotation.Count; i++)
                {
                    if (i >= brotation.Count || i >= r.brotation.Count || (brotation[i] != null && r.brotation[i] != null && !this.brotation[i].IsSame(r.brotation[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.boffset != null && r.boffset != null)
            {
                for (int i = 0; i < boffset.Count; i++)
                {
                    if (i >= boffset.Count || i >= r.boffset.Count || (boffset[i] != null && r.boffset[i] != null && !this.boffset[i].IsSame(r.boffset[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.bvelocity != null && r.bvelocity != null)
            {
                for (int i = 0; i < bvelocity.Count; i++)
                {
                    if (i >= bvelocity.Count || i >= r.bvelocity.Count || (bvelocity[i] != null && r.bvelocity[i] != null && !this.bvelocity[i].IsSame(r.bvelocity[i])))
                    {
                        return false;
                    }
                }
            }
            if (this.brvelocity != null && r.brvelocity != null)
            {
                for (int i = 0; i < brvelocity.Count; i++)
                {
                    if (i >= brvelocity.Count || i >= r.brvelocity.Count || (brvelocity[i] != null && r.brvelocity[i] != null && !this.brvelocity[i].IsSame(r.brvelocity[i])))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the layout that Write produces, field for field: state, position, previous
        /// position, frame, a 64-character animation name, then eight count-prefixed vector lists
        /// in the order offset, rotation, rvelocity, velocity, brotation, boffset, bvelocity,
        /// brvelocity. Changing either method's order without the other misreads every later field.
        /// </summary>
        public static StumpsReplay Read(BinaryReader rep)
        {
            StumpsReplay r = new StumpsReplay();
            // The stored int is cast straight back to the enum; no range check is made.
            r.state = (Stumps.StumpState)rep.ReadInt32();
            r.position = new Vector3D();
            r.previousPosition = new Vector3D();
            r.position = new Vector3D();
            r.previousPosition = new Vector3D();
            r.position.X = rep.ReadSingle();
            r.position.Y = rep.ReadSingle();
            r.position.Z = rep.ReadSingle();
            r.previousPosition.X = rep.ReadSingle();
            r.previousPosition.Y = rep.ReadSingle();
            r.previousPosition.Z = rep.ReadSingle();
            r.frame = rep.ReadInt32();
            // Exactly 64 characters are read, matching Write's padding, and Trim removes the
            // padding spaces. Spaces at either end of the original name are lost as well.
            char[] str = new char[64];
            str = rep.ReadChars(64);
            r.animation = "";
            for(int ch=0;ch<64;ch++)
                r.animation = r.animation + str[ch];
            r.animation = r.animation.Trim();
            // A count of zero (or a negative count) leaves the list null, so a list written empty
            // reads back as null rather than as an empty list.
            int count = rep.ReadInt32();
            if (count > 0)
            {
                r.offset = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.offset.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.rotation = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.rotation.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.rvelocity = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.rvelocity.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.velocity = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.velocity.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.brotation = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.brotation.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.boffset = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.boffset.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.bvelocity = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.bvelocity.Add(n);
            }
            count = rep.ReadInt32();
            if (count > 0)
            {
                r.brvelocity = new List<Vector3D>();
            }
            for (int i = 0; i < count; i++)
            {
                Vector3D n = new Vector3D();
                n.X = rep.ReadSingle();
                n.Y = rep.ReadSingle();
                n.Z = rep.ReadSingle();
                r.brvelocity.Add(n);
            }
            return r;
        }

        /// <summary>
        /// Binary layout: int state, three floats for position, three for previous position, int
        /// frame, the animation padded to 64 characters, then for each of the eight lists an int
        /// count followed by three floats per vector. Read must stay in this order.
        /// </summary>
        public void Write(BinaryWriter rep)
        {
            rep.Write((int)state);
            rep.Write(position.X);
            rep.Write(position.Y);
            rep.Write(position.Z);
            // A null previous position is written as a copy of the position, so the layout size is
            // fixed and Read always returns a non-null previous position.
            if (previousPosition != null)
            {
                rep.Write(previousPosition.X);
                rep.Write(previousPosition.Y);
                rep.Write(previousPosition.Z);
            }
            else
            {
                rep.Write(position.X);
                rep.Write(position.Y);
                rep.Write(position.Z);
            }
            rep.Write(frame);
            String anim = animation;
            // Spaces pad the name to 64 characters, the fixed width that Read takes back with
            // ReadChars(64) before trimming.
            while(anim.Length<64)
                anim=anim+" ";
            rep.Write(anim.ToCharArray());
            // A null list is written as a count of 0, with no vectors after it; every list below
            // follows the same pattern.
            if (offset != null)
            {
                rep.Write(offset.Count);
                for (int i = 0; i < offset.Count; i++)
                {
                    rep.Write(offset[i].X);
                    rep.Write(offset[i].Y);
                    rep.Write(offset[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (rotation != null)
            {
                rep.Write(rotation.Count);
                for (int i = 0; i < rotation.Count; i++)
                {
                    rep.Write(rotation[i].X);
                    rep.Write(rotation[i].Y);
                    rep.Write(rotation[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (rvelocity != null)
            {
                rep.Write(rvelocity.Count);
                for (int i = 0; i < rvelocity.Count; i++)
                {
                    rep.Write(rvelocity[i].X);
                    rep.Write(rvelocity[i].Y);
                    rep.Write(rvelocity[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (velocity != null)
            {
                rep.Write(velocity.Count);
                for (int i = 0; i < velocity.Count; i++)
                {
                    rep.Write(velocity[i].X);
                    rep.Write(velocity[i].Y);
                    rep.Write(velocity[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (brotation != null)
            {
                rep.Write(brotation.Count);
                for (int i = 0; i < brotation.Count; i++)
                {
                    rep.Write(brotation[i].X);
                    rep.Write(brotation[i].Y);
                    rep.Write(brotation[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (boffset != null)
            {
                rep.Write(boffset.Count);
                for (int i = 0; i < boffset.Count; i++)
                {
                    rep.Write(boffset[i].X);
                    rep.Write(boffset[i].Y);
                    rep.Write(boffset[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (bvelocity != null)
            {
                rep.Write(bvelocity.Count);
                for (int i = 0; i < bvelocity.Count; i++)
                {
                    rep.Write(bvelocity[i].X);
                    rep.Write(bvelocity[i].Y);
                    rep.Write(bvelocity[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
            if (brvelocity != null)
            {
                rep.Write(brvelocity.Count);
                for (int i = 0; i < brvelocity.Count; i++)
                {
                    rep.Write(brvelocity[i].X);
                    rep.Write(brvelocity[i].Y);
                    rep.Write(brvelocity[i].Z);
                }
            }
            else
            {
                rep.Write(0);
            }
        }

        public StumpsReplay()
        {

        }

        /// <summary>
        /// Takes the base snapshot fields and the stump state, then copies each list entry by entry
        /// with Copy. A null source list stays null, and every entry of a non-null list must be
        /// non-null, since Copy is called on each.
        /// </summary>
        public StumpsReplay(Stumps obj)
        {
            previousPosition = obj.PreviousPosition != null ? obj.PreviousPosition.Copy() : null;
            position = obj.Position.Copy();
            animation = obj.Animation;
            frame = obj.Frame;
            // The State from the Stumps is stored, and IsSame compares it first.
            this.state = obj.State;
            if (obj.offset != null)
            {
                offset = new List<Vector3D>();
                for (int i = 0; i < obj.offset.Count; i++)
                {
                    offset.Add(obj.offset[i].Copy());
                }
            }
            if (obj.rotation != null)
            {
                rotation = new List<Vector3D>();
                for (int i = 0; i < obj.rotation.Count; i++)
                {
                    rotation.Add(obj.rotation[i].Copy());
                }
            }
            if (obj.rvelocity != null)
            {
                rvelocity = new List<Vector3D>();
                for (int i = 0; i < obj.rvelocity.Count; i++)
                {
                    rvelocity.Add(obj.rvelocity[i].Copy());
                }
            }
            if (obj.velocity != null)
            {
                velocity = new List<Vector3D>();
                for (int i = 0; i < obj.velocity.Count; i++)
                {
                    velocity.Add(obj.velocity[i].Copy());
                }
            }
            if (obj.brotation != null)
            {
                brotation = new List<Vector3D>();
                for (int i = 0; i < obj.brotation.Count; i++)
                {
                    brotation.Add(obj.brotation[i].Copy());
                }
            }
            if (obj.boffset != null)
            {
                boffset = new List<Vector3D>();
                for (int i = 0; i < obj.boffset.Count; i++)
                {
                    boffset.Add(obj.boffset[i].Copy());
                }
            }
            if (obj.bvelocity != null)
            {
                bvelocity = new List<Vector3D>();
                for (int i = 0; i < obj.bvelocity.Count; i++)
                {
                    bvelocity.Add(obj.bvelocity[i].Copy());
                }
            }
            if (obj.brvelocity != null)
            {
                brvelocity = new List<Vector3D>();
                for (int i = 0; i < obj.brvelocity.Count; i++)
                {
                    brvelocity.Add(obj.brvelocity[i].Copy());
                }
            }
        }

        /// <summary>
        /// Returns a StumpsReplay, so a caller holding it as a GameObjectReplay still keeps the
        /// state and all eight lists. The lists are rebuilt entry by entry with Copy, and a null
        /// list stays null.
        /// </summary>
        public override GameObjectReplay Copy()
        {
            StumpsReplay r = new StumpsReplay();
            r.position = this.position.Copy();
            r.previousPosition = this.previousPosition != null ? this.previousPosition.Copy() : null;
            r.animation = this.animation;
            r.frame = this.frame;
            r.state = this.state;
            if (offset != null)
            {
                r.offset = new List<Vector3D>();
                for (int i = 0; i < offset.Count; i++)
                {
                    r.offset.Add(offset[i].Copy());
                }
            }
            if (rotation != null)
            {
                r.rotation = new List<Vector3D>();
                for (int i = 0; i < rotation.Count; i++)
                {
                    r.rotation.Add(rotation[i].Copy());
                }
            }
            if (rvelocity != null)
            {
                r.rvelocity = new List<Vector3D>();
                for (int i = 0; i < rvelocity.Count; i++)
                {
                    r.rvelocity.Add(rvelocity[i].Copy());
                }
            }
            if (velocity != null)
            {
                r.velocity = new List<Vector3D>();
                for (int i = 0; i < velocity.Count; i++)
                {
                    r.velocity.Add(velocity[i].Copy());
                }
            }
            if (brotation != null)
            {
                r.brotation = new List<Vector3D>();
                for (int i = 0; i < brotation.Count; i++)
                {
                    r.brotation.Add(brotation[i].Copy());
                }
            }
            if (boffset != null)
            {
                r.boffset = new List<Vector3D>();
                for (int i = 0; i < boffset.Count; i++)
                {
                    r.boffset.Add(boffset[i].Copy());
                }
            }
            if (bvelocity != null)
            {
                r.bvelocity = new List<Vector3D>();
                for (int i = 0; i < bvelocity.Count; i++)
                {
                    r.bvelocity.Add(bvelocity[i].Copy());
                }
            }
            if (brvelocity != null)
            {
                r.brvelocity = new List<Vector3D>();
                for (int i = 0; i < brvelocity.Count; i++)
                {
                    r.brvelocity.Add(brvelocity[i].Copy());
                }
            }
            return r;
        }
    }
}
