/*
 * Holds one ball snapshot for replays: ball state, three angles with their increments, velocity,
 * position, previous position, frame and animation name. Snapshots are built from a live Ball,
 * compared within a 0.01 tolerance, cloned, and written to or read from a fixed binary layout
 * whose field order Write and Read must keep the same.
 */
using System;
using System.Windows;
using Gl = Tao.OpenGl.Gl;
using System.IO;
using Utility.Graphics;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using System.Runtime.Serialization.Formatters.Binary;
using Tao.OpenGl;
using Tao.Sdl;
using System.Security.Cryptography;


namespace Cricket.Main.GameObject
{
	public class BallReplay : GameObjectReplay
	{
		public Ball.BallState state;
		public float angleInc;
		public float angleInc2;
		public float angleInc3;
		public float angle;
		public float angle2;
		public float angle3;
		public Vector3D velocity;

		/// <summary>
		/// Two snapshots are equal when their state matches and each angle, increment, velocity and
		/// position agrees within 0.01; frame, animation and previous position are not compared.
		/// </summary>
		public bool IsSame(BallReplay r)
		{
			if (this.state != r.state) //	Ball State
				return false;
			if (Math.Abs(this.angleInc - r.angleInc) > 0.01f) //	Angle Inc
				return false;
			if (Math.Abs(this.angleInc2 - r.angleInc2) > 0.01f) //	Angle Inc2
				return false;
			if (Math.Abs(this.angleInc3 - r.angleInc3) > 0.01f) //	Angle Inc3
				return false;
			if (Math.Abs(this.angle - r.angle) > 0.01f) //	Angle 1
				return false;
			if (Math.Abs(this.angle2 - r.angle2) > 0.01f) //	Angle 2
				return false;
			if (Math.Abs(this.angle3 - r.angle3) > 0.01f) //	Angle 3
				return false;
			if (Math.Abs(this.angle - r.angle) > 0.01f)
				return false;
			if (!this.velocity.IsSame(r.velocity)) //	Velocity
				return false;
			if (!this.position.IsSame(r.Position)) //	Attributes
				return false;
			return true;

		}

		/// <summary>
		/// Layout: an int for the state, six floats for the increments and angles, three floats
		/// each for velocity, position and previous position, an int for the frame, then the
		/// animation name padded with spaces to 64 chars.
		/// </summary>
		public void Write(BinaryWriter rep)
		{
			rep.Write((int)state); //	Ball State
			rep.Write(angleInc); //	Angle Inc
			rep.Write(angleInc2); //	Angle Inc2
			rep.Write(angleInc3); //	Angle Inc3
			rep.Write(angle); //	Angle 1
			rep.Write(angle2); //	Angle 2
			rep.Write(angle3); //	Angle 3
			rep.Write(velocity.X); //	Velocity
			rep.Write(velocity.Y);
			rep.Write(velocity.Z);
			rep.Write(this.position.X); //	Attributes
			rep.Write(this.position.Y);
			rep.Write(this.position.Z);
			// A null previous position is written as the current position, so Read always finds
			// three floats and never leaves previousPosition null.
			if (this.previousPosition != null)
			{
				rep.Write(this.previousPosition.X);
				rep.Write(this.previousPosition.Y);
				rep.Write(this.previousPosition.Z);
			}
			else
			{
				rep.Write(this.position.X);
				rep.Write(this.position.Y);
				rep.Write(this.position.Z);
			}
			rep.Write(this.frame);
			string str = animation;

			// Read takes exactly 64 chars and trims them, so any trailing spaces in a name are
			// lost.
			while (str.Length < 64)
				str += " ";
			rep.Write(str.ToCharArray());
		}

		public static new BallReplay Read(BinaryReader rep)
		{
			BallReplay newb = new BallReplay();

			newb.state = (Ball.BallState)rep.ReadInt32();

			newb.angleInc = rep.ReadSingle();
			newb.angleInc2 = rep.ReadSingle();
			newb.angleInc3 = rep.ReadSingle();
			newb.angle = rep.ReadSingle();
			newb.angle2 = rep.ReadSingle();
			newb.angle3 = rep.ReadSingle();

			newb.velocity = new Vector3D();
			newb.velocity.X = rep.ReadSingle();
			newb.velocity.Y = rep.ReadSingle();
			newb.velocity.Z = rep.ReadSingle();
			newb.position = new Vector3D();
			newb.previousPosition = new Vector3D();
			newb.position.X = rep.ReadSingle();
			newb.position.Y = rep.ReadSingle();
			newb.position.Z = rep.ReadSingle();
			newb.previousPosition.X = rep.ReadSingle();
			newb.previousPosition.Y = rep.ReadSingle();
			newb.previousPosition.Z = rep.ReadSingle();
			newb.frame = rep.ReadInt32();

			char[] anim = new char[64];
			anim = rep.ReadChars(64);

			newb.animation = "";
			for (int i = 0; i < 64; i++)
				newb.animation += anim[i];
			newb.animation = newb.animation.Trim();
			return newb;
		}

		public BallReplay()
			: base()
		{
		}

		/// <summary>
		/// Position, previous position and velocity are taken through Copy(), and a missing
		/// previous position stays null.
		/// </summary>
		public BallReplay(Ball obj)
		{
			previousPosition = obj.PreviousPosition != null ? obj.PreviousPosition.Copy() : null;
			position = obj.Position.Copy();
			animation = obj.Animation;
			frame = obj.Frame;
			state = obj.State;
			angleInc = obj.AngleInc;
			angleInc2 = obj.AngleInc2;
			angleInc3 = obj.AngleInc3;
			angle = obj.angle;
			angle2 = obj.angle2;
			angle3 = obj.angle3;
			velocity = obj.Velocity.Copy();
		}

		public override GameObjectReplay Copy()
		{
			BallReplay b = new BallReplay();

			b.position = position.Copy();
			b.previousPosition = previousPosition != null ? previousPosition.Copy() : null;
			b.animation = animation;
			b.frame = frame;
			b.angle = angle;
			b.angle2 = angle2;
			b.angle3 = angle3;
			b.angleInc = angleInc;
			b.angleInc2 = angleInc2;
			b.angleInc3 = angleInc3;
			b.velocity = velocity.Copy();
			b.state = state;

			return b;
		}
	}
}
