/*
 * Projects a point onto the ground plane z = 0 away from a light, storing the shadow point and a
 * black colour that fades with height.
 */
using System;

using Cricket.Utility.Maths;


namespace Resources.Models
{
    public class ShadowLight
    {
        public Vector3D Position { get; set; }


        public ShadowLight(Vector3D position)
        {
            Position = position;
        }


        public void Project(float x, float y, float z, int idx, ref float[,] p, ref float[,] c)
        {
            float px = x - Position.X;
            float py = y - Position.Y;

            // With the light at height 10 and a point at 5, the ratio is 0.5, which pushes the
            // shadow out by half the point's horizontal offset from the light, and alpha is
            // sqrt(0.5) * 0.25, about 0.18.
            float ratio = (float)Math.Min(1.0f, z / Position.Z);

            p[idx, 0] = x + px * ratio;
            p[idx, 1] = y + py * ratio;
            p[idx, 2] = 0.0f;

            float ration = 1.0f - ratio;

            c[idx, 0] = 0.0f;
            c[idx, 1] = 0.0f;
            c[idx, 2] = 0.0f;
            c[idx, 3] = (float)Math.Pow(ration, 0.5) * 0.25f;
        }
    }
}
