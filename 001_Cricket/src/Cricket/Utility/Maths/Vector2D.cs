using System;

namespace Cricket.Utility.Maths
{
    /// <summary>
    /// Two float components, used for camera offsets and texture coordinates. Add, Sub and
    /// Multiply return new vectors and leave this one unchanged.
    /// </summary>
    public class Vector2D
    {
        private float x;
        private float y;

        public Vector2D()
        {
        }

        public Vector2D(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }

        public Vector2D Copy()
        {
            return new Vector2D(x, y);
        }

        public Vector2D Add(Vector2D v)
        {
            return new Vector2D(x + v.x, y + v.y);
        }

        public Vector2D Sub(Vector2D v)
        {
            return new Vector2D(x - v.x, y - v.y);
        }

        public Vector2D Multiply(float s)
        {
            return new Vector2D(x * s, y * s);
        }
    }
}
