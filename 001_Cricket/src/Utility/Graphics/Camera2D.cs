using System;
using Tao.OpenGl;
using Cricket.Utility.Maths;

namespace Utility.Graphics
{
    /// <summary>
    /// Screen camera for the 2D view: a world point p is drawn at p * Zoom - Offset. Follow steers
    /// Velocity toward a target offset, Update moves Offset by it and damps it, and Apply/Undo
    /// wrap drawing in the matching GL matrix.
    /// </summary>
    public class Camera2D
    {
        private Vector2D offset;
        private Vector2D velocity;
        private float zoom;
        private float damp;

        /// <summary>
        /// Starts at offset (0, 0), at rest, with zoom 1 and no damping.
        /// </summary>
        public Camera2D()
        {
            offset = new Vector2D();
            velocity = new Vector2D();
            zoom = 1.0f;
            damp = 1.0f;
        }

        public Vector2D Offset { get { return offset; } set { offset = value; } }
        public Vector2D Velocity { get { return velocity; } set { velocity = value; } }
        public float Zoom { get { return zoom; } set { zoom = value; } }

        /// <summary>
        /// Fraction of the velocity kept per update; 1 keeps it all.
        /// </summary>
        public float Damp { get { return damp; } set { damp = value; } }

        /// <summary>
        /// Pushes the current matrix, then shifts by -Offset and scales X and Y by Zoom. Undo must
        /// follow to pop it.
        /// </summary>
        public void Apply()
        {
            Gl.glPushMatrix();
            Gl.glTranslatef(-offset.X, -offset.Y, 0.0f);
            Gl.glScalef(zoom, zoom, 1.0f);
        }

        public void Undo()
        {
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Aims the velocity at the target offset (x, y). The camera moves at the target's own
        /// speed plus a (1 - Damp) share of the remaining gap, and never so far in one update of
        /// the given ratio that it passes the target.
        /// </summary>
        public void Follow(float x, float y, float speed, float ratio)
        {
            float dx = x - offset.X;
            float dy = y - offset.Y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            if (distance == 0)
            {
                velocity = new Vector2D();
                return;
            }
            float step = Math.Min(distance, Math.Abs(speed) + distance * (1.0f - damp));
            if (ratio > 0)
                step = Math.Min(step, distance / ratio);
            velocity = new Vector2D(dx / distance * step, dy / distance * step);
        }

        /// <summary>
        /// Moves the offset by the velocity scaled by ratio, then damps the velocity.
        /// </summary>
        public void Update(float ratio)
        {
            offset = offset.Add(velocity.Multiply(ratio));
            velocity = velocity.Multiply(damp);
        }
    }
}
