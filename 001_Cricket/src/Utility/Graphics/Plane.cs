using System;
using Cricket.Utility.Maths;

namespace Utility.Graphics
{
    /// <summary>
    /// Plane through three points. Normal is the unit normal of (b - a) x (c - a), so it follows
    /// the winding order of the points.
    /// </summary>
    public class Plane
    {
        private Vector3D normal;

        public Plane(Vector3D a, Vector3D b, Vector3D c)
        {
            normal = Vector3D.Cross(b.Sub(a), c.Sub(a)).Normalize();
        }

        public Vector3D Normal
        {
            get { return normal; }
        }
    }
}
