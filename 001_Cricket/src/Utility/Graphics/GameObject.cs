/*
 * Geometry helpers for drawing: an axis-aligned cube that gives its eight corner points, a
 * triangle held as three integer indices, and a light whose direction is worked out from its
 * position each time the position is set.
 */
using System;
using Cricket.Utility.Maths;

namespace Utility.Graphics
{
    class Cube
    {
        private Vector3D position;
        private float dimensions;

        private Vector3D[] points;

        public Cube()
        {
            position = new Vector3D();
            dimensions = 0.0f;
            points = null;
        }

        public Cube(Vector3D newPosition, float newDimension)
        {
            position = newPosition;
            dimensions = newDimension;
            points = null;
        }

        public Vector3D[] Points
        {
            get
            {
                // The array is made once and then reused, and each read of Points refills all
                // eight corners from the current position and dimensions, so an array a caller
                // kept is overwritten by the next read.
                if (points == null)
                    points = new Vector3D[8];
                // Indices 0 to 3 form the face at Y plus dimensions and 4 to 7 the face at Y; with
                // position (0,0,0) and dimensions 2, point 1 is (2,2,2) and point 7 is (0,0,0).
                points[0] = new Vector3D(position.X, position.Y + dimensions, position.Z + dimensions);
                points[1] = new Vector3D(position.X + dimensions, position.Y + dimensions, position.Z + dimensions);
                points[2] = new Vector3D(position.X + dimensions, position.Y + dimensions, position.Z);
                points[3] = new Vector3D(position.X, position.Y + dimensions, position.Z);
                points[4] = new Vector3D(position.X, position.Y, position.Z + dimensions);
                points[5] = new Vector3D(position.X + dimensions, position.Y, position.Z + dimensions);
                points[6] = new Vector3D(position.X + dimensions, position.Y, position.Z);
                points[7] = new Vector3D(position.X, position.Y, position.Z);

                return points;
            }
        }
    }

    class IndexedTriangle
    {
        private int[] index;

        public IndexedTriangle()
        {
            this.index = new int[3];
        }

        public IndexedTriangle(int a, int b, int c)
        {
            this.index = new int[3];
            index[0] = a;
            index[1] = b;
            index[2] = c;
        }

        /// <summary>
        /// The setter accepts an array of any length, but A, B and C read only slots 0 to 2.
        /// </summary>
        public int[] Index { get { return index; } set { index = value; } }
        public int A { get { return index[0]; } }
        public int B { get { return index[1]; } }
        public int C { get { return index[2]; } }
    }

    public class Light
    {
        private Vector3D position;
        private Vector3D direction;

        public Light()
        {
            position = new Vector3D();
        }

        /// <summary>
        /// Direction is assigned only here, from the new position, so it follows every change to
        /// Position.
        /// </summary>
        public Vector3D Position { get { return position; } set { position = value; direction = value.Normalize(); } }
        public Vector3D Direction { get { return direction; } }
    }
}
