/*
 * Holds a collision point, an index and a caught flag. Copy builds a new instance that copies the
 * point through the point's own Copy and takes the index and flag by value.
 */
using System;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public class BallCollision
    {
        Vector3D point;
        int idx;
        bool caught;

        public BallCollision Copy()
        {
            BallCollision bc = new BallCollision();
            bc.Point = point.Copy();
            bc.Index = idx;
            bc.Caught = caught;

            return bc;
        }
        public BallCollision()
        {
            // Index starts at -1 rather than the int default of 0, and Copy carries whatever value
            // it holds.
            idx = -1;
        }

        public Vector3D Point
        {
            get { return point; }
            set { point = value; }
        }

        public int Index
        {
            get { return idx; }
            set { idx = value; }
        }

        public bool Caught
        {
            get { return caught; }
            set { caught = value; }
        }
    }
}
