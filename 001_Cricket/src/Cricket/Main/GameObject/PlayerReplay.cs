/*
 * Records one player's state for replay and reproduces it later: positions, velocity, dive and
 * defense vectors, current and previous animation with their frames, and tween time. The Player
 * constructor fills a snapshot, taking vectors through Copy, and Copy duplicates a snapshot the
 * same way. IsSame compares two snapshots on a subset of their fields. Write and Read share one
 * fixed binary layout, so Read must consume fields in exactly the order Write emits them.
 */
using System;

using Cricket.Utility.Maths;

namespace Cricket.Main.GameObject
{
	public class PlayerReplay : GameObjectReplay
	{
    	public float DX { get; set; }
    	public float DY { get; set; }
		public float DZ { get; set; }
    	public Vector3D Dive { get; set; }
    	public Vector3D AtDefense { get; set; }
		public string PrevAnimation { get; set; }
		public int PrevFrame { get; set; }
		public float TweenTime { get; set; }
		public PlayerReplay ()
		{
		}
		
		/// <summary>
		/// Previous position is checked only when both sides have one. A missing Dive here matches
		/// any Dive on r, but a Dive here with none on r counts as different. AtDefense,
		/// PrevAnimation, PrevFrame and TweenTime are not compared.
		/// </summary>
		public bool IsSame (PlayerReplay r) {
			if (previousPosition != null && r.previousPosition != null && !previousPosition.IsSame(r.previousPosition))
				return false;
			if (!position.IsSame(r.position))
				return false;
			if (!animation.Equals(r.animation))
				return false;
			if (Dive != null && r.Dive != null && !Dive.IsSame(r.Dive))
				return false;
			if (Dive != null && r.Dive == null)
				return false;
			if (frame != r.frame)
				return false;
			// Velocity uses a 0.01 tolerance, so DX 1.000 against 1.009 still matches, while 1.000
			// against 1.02 does not.
			if (Math.Abs(DX - r.DX) > 0.01f)
				return false;
			if (Math.Abs(DY - r.DY) > 0.01f)
				return false;
			if (Math.Abs(DZ - r.DZ) > 0.01f)
				return false;
			return true;
		}
		
		public PlayerReplay (Player obj) {
			if (obj.PreviousPosition != null) {
				previousPosition = obj.PreviousPosition.Copy ();
			} else
			{
				previousPosition = null;	
			}
			position = obj.Position.Copy ();
			animation = obj.Animation;
			PrevAnimation = obj.prevAnimation;
			PrevFrame = obj.prevFrame;
			frame = obj.Frame;
			// A player without velocity is stored as zero motion, so the snapshot never holds a
			// null velocity.
			if (obj.Velocity != null) {
				DX = obj.Velocity.X;
				DY = obj.Velocity.Y;
				DZ = obj.Velocity.Z;
			}
			else
			{
				DX = DY = DZ = 0.0f;
			}
			if (obj.atDefense != null)
				AtDefense = obj.atDefense.Copy ();
			else
				AtDefense = null;
			if (obj.diveVector != null) {
				Dive = obj.diveVector.Copy ();
			} else
			{
				Dive = null;
			}
			TweenTime = obj.tweenTime;
		}
		
		/// <summary>
		/// Vectors are duplicated through Copy, and the animation strings are shared, which is
		/// harmless because strings are immutable.
		/// </summary>
		public override GameObjectReplay Copy ()
		{
			PlayerReplay newPlayerReplay = new PlayerReplay ();
			newPlayerReplay.position = position.Copy ();
			if (previousPosition != null)
				newPlayerReplay.previousPosition = previousPosition.Copy ();
			else
				newPlayerReplay.previousPosition = null;
			newPlayerReplay.animation = animation;
			newPlayerReplay.frame = frame;
			newPlayerReplay.DX = DX;
			newPlayerReplay.DY = DY;
			newPlayerReplay.DZ = DZ;
			if (Dive != null)
				newPlayerReplay.Dive = Dive.Copy ();
			else
				newPlayerReplay.Dive = null;
			if (AtDefense != null)
				newPlayerReplay.AtDefense = AtDefense.Copy ();
			else
				newPlayerReplay.AtDefense = null;
			newPlayerReplay.PrevFrame = PrevFrame;
			newPlayerReplay.PrevAnimation = PrevAnimation;
			newPlayerReplay.TweenTime = TweenTime;

			return newPlayerReplay;
		}
		
		public void Write (System.IO.BinaryWriter rep)
		{
			rep.Write(position.X);
			rep.Write(position.Y);
			rep.Write(position.Z);
			// With no previous position, the current position is written in its place, so the
			// layout always has six position floats.
			if (previousPosition != null)
			{
				rep.Write(previousPosition.X);
				rep.Write(previousPosition.Y);
				rep.Write(previousPosition.Z);
			} else {
				rep.Write(position.X);
				rep.Write(position.Y);
				rep.Write(position.Z);
			}
			// An int flag of 1 or 0 marks whether three floats follow, and Read checks this same
			// flag.
			if (Dive != null) {
				rep.Write(1);
				rep.Write(Dive.X);
				rep.Write(Dive.Y);
				rep.Write(Dive.Z);
			} else {
				rep.Write(0);
			}
			if (AtDefense != null) {
				rep.Write(1);
				rep.Write(AtDefense.X);
				rep.Write(AtDefense.Y);
				rep.Write(AtDefense.Z);
			} else {
				rep.Write(0);
			}
			rep.Write(frame);
			rep.Write(DX);
			rep.Write(DY);
			rep.Write(DZ);
			// Names are padded with spaces to 64 chars because Read takes back exactly 64 chars. A
			// name longer than 64 would break the layout, so names must be at most 64 characters.
			string anibuffer = animation;
			while (anibuffer.Length < 64)
				anibuffer += " ";
			rep.Write(anibuffer.ToCharArray());
			anibuffer = PrevAnimation;
			// A null previous animation is written as all blanks, and Read turns that back into
			// null.
			if (anibuffer == null)
				anibuffer = "";
			while (anibuffer.Length < 64)
				anibuffer += " ";
			rep.Write(anibuffer.ToCharArray());
			rep.Write(TweenTime);
		}

		public static PlayerReplay Read (System.IO.BinaryReader rep)
		{

			PlayerReplay newPlayerReplay = new PlayerReplay();
			newPlayerReplay.position = new Vector3D();
			// Previous position is always created here, so a snapshot that Write saved without one
			// comes back with a copy of its position.
			newPlayerReplay.previousPosition = new Vector3D();
			newPlayerReplay.position.X = rep.ReadSingle();
			newPlayerReplay.position.Y = rep.ReadSingle();
			newPlayerReplay.position.Z = rep.ReadSingle();
			newPlayerReplay.previousPosition.X = rep.ReadSingle();
			newPlayerReplay.previousPosition.Y = rep.ReadSingle();
			newPlayerReplay.previousPosition.Z = rep.ReadSingle();
			int divecheck = rep.ReadInt32();
			// Any flag other than 1 leaves the vector null.
			if (divecheck == 1)
			{
				newPlayerReplay.Dive = new Vector3D();
				newPlayerReplay.Dive.X = rep.ReadSingle();
				newPlayerReplay.Dive.Y = rep.ReadSingle();
				newPlayerReplay.Dive.Z = rep.ReadSingle();
			}
			
			divecheck = rep.ReadInt32();
			if (divecheck == 1)
			{
				newPlayerReplay.AtDefense = new Vector3D();
				newPlayerReplay.AtDefense.X = rep.ReadSingle();
				newPlayerReplay.AtDefense.Y = rep.ReadSingle();
				newPlayerReplay.AtDefense.Z = rep.ReadSingle();
			}
			
			newPlayerReplay.frame = rep.ReadInt32();
			newPlayerReplay.DX = rep.ReadSingle();
			newPlayerReplay.DY = rep.ReadSingle();
			newPlayerReplay.DZ = rep.ReadSingle();
			Char[] chars = new Char[64];
			chars = rep.ReadChars(64);
			newPlayerReplay.animation = "";
			for (int i = 0; i < 64; i++)
				newPlayerReplay.animation = newPlayerReplay.animation + chars[i];
			// Trim strips the padding, and also any leading or trailing whitespace in the name
			// itself.
			newPlayerReplay.animation = newPlayerReplay.animation.Trim();
			chars = new Char[64];
			chars = rep.ReadChars(64);
			newPlayerReplay.PrevAnimation = "";
			for (int i = 0; i < 64; i++)
				newPlayerReplay.PrevAnimation = newPlayerReplay.PrevAnimation + chars[i];
			newPlayerReplay.PrevAnimation = newPlayerReplay.PrevAnimation.Trim();
			if (newPlayerReplay.PrevAnimation.Length == 0)
				newPlayerReplay.PrevAnimation = null;
			newPlayerReplay.TweenTime = rep.ReadSingle();
			return newPlayerReplay;
		}
		
	}
}
