using System;
using System.Linq;

using Cricket.Utility.Maths;


namespace Physics
{
    /// <summary>
    /// Static helpers for ball flight and sphere contact. Vectors are treated with Z as up, since
    /// gravity acts along negative Z.
    /// </summary>
    class Physics
    {
        public static Boolean CollideSpheres(ref Vector3D a1, ref Vector3D a2, float r1, float r2, Vector3D v1, Vector3D v2, ref float dt, float ms)
        {
            // Calculate the distance (length) between the two points/spheres.

            float distance = a1.Sub(a2).Length();


            // If the distance between the two points is inferior or equal to the
            // radii of both points (combined); then the two points are
            //	colliding.

            if (distance > r1 + r2)
            {
                return false; // Not colliding
            }


            // My second test stops false collisions; as if two spheres are
            // perpendicular then it would detect a collision when neither
            // of the points are moving.

            // To fix this all we need to do is calculate the angle that both
            // vectors are pointing at.

            if (v1.Length() == 0 || v2.Length() == 0)
            {
                return true; // Colliding
            }


            // Get the angles between each vector and the
            // a1 to a2.

            float a1x = a2.X - a1.X;
            float a1y = a2.Y - a1.Y;
            float a1z = a2.Z - a1.Z;

            // Dot product of each velocity with the unit direction from a1 to a2, dividing each
            // term by the distance instead of normalizing first. If both spheres sit at the same
            // point, distance is zero and these become NaN.
            float costheta1 = v1.X * a1x / distance + v1.Y * a1y / distance + v1.Z * a1z / distance;
            float costheta2 = v2.X * a1x / distance + v2.Y * a1y / distance + v2.Z * a1z / distance;


            // Set paused to after the collision (add over extended time)
            dt = (r1 + r2 - distance) / (costheta1 - costheta2) * ms;


            // Refresh object velocity after collision
            v1 = new Vector3D();
            v2 = new Vector3D();

            return true;
        }


        /// <summary>
        /// Updates v1 and v2 in place by exchanging momentum along the line of centres. The dt and
        /// e parameters are not read here.
        /// </summary>
        public static void ElasticCollision(ref Vector3D a1, ref Vector3D a2, ref Vector3D v1, ref Vector3D v2, float mass1, float mass2, float dt, float e)
        {
            // Get vector between point a1 and a2.
            Vector3D a1ToA2 = a1.Sub(a2).Normalize();


            // Get the orthoganal for both vectors.
            // Basically projecting the orthoganal vector onto the normalised
            // a1 to a2 vector.
            float v1ortho = Vector3D.Dot(v1, a1ToA2);
            float v2ortho = Vector3D.Dot(v2, a1ToA2);


            // Calculate the mean for both orthogonals (as a float).
            float mean = 2 * ((v1ortho) - (v2ortho)) / (mass1 + mass2);


            // Subtract the "mean of the ball 1" from "a1 to a2 vector"; then
            //	multiple result by momentum for ball 2.
            v1 = v1.Sub(a1ToA2.Multiply(mean * mass2));


            // Add the "mean of the ball 2" to "a1 to a2 vector"; then
            //	multiple result by momentum for ball 1.
            v2 = v2.Add(a1ToA2.Multiply(mean * mass1));
        }


        /// <summary>
        /// Returns only the new velocity for the first body. The impulse magnitude is the square
        /// root of |relative normal speed| times mass1 times mass2.
        /// </summary>
        public static Vector3D InelasticCollision(Vector3D a1, Vector3D a2, Vector3D v1, Vector3D v2, float mass1, float mass2)
        {
            Vector3D v = v2.Sub(v1);

            Vector3D A = a2.Sub(a1).Normalize();

            float projection = Math.Abs(Vector3D.Dot(v, A));

            A = A.Multiply((float)Math.Sqrt(projection * mass1 * mass2));

            return v1.Sub(A.Multiply(1.0f / mass1));
        }


        public static Vector3D ApplyGravity(float gravity)//apply gravity
        {
            return new Vector3D(0, 0, -gravity);
        }


        /// <summary>
        /// Horizontal push of fixed magnitude toward the wind relative to the body. Z is cleared
        /// after normalizing, so the result is shorter than force whenever the relative wind has a
        /// vertical part.
        /// </summary>
        public static Vector3D ApplyWind(Vector3D input, Vector3D wind, float force)
        {
            Vector3D ta = wind.Sub(input).Normalize();

            ta.Z = 0;

            return ta.Multiply(force);
        }


        /// <summary>
        /// Quadratic drag with a coefficient of 0.5 acting on a cross-section of pi r squared,
        /// directed against the velocity.
        /// </summary>
        public static Vector3D ApplyDrag(Vector3D input, float airMassDensity, float ballRadius, float force)
        {
            float c = 0.5f;

            float velocity = input.Length();

            float dragforce = 0.5f * airMassDensity * (float)Math.PI * ballRadius * ballRadius * velocity * velocity * c * force;

            Vector3D ta = input.Normalize();

            Vector3D ft = ta.Multiply(-dragforce);

            return ft;
        }


        /// <summary>
        /// Scales the given perpendicular vector. The direction comes entirely from perp, so it
        /// should be unit length for magnusforce to be the magnitude.
        /// </summary>
        public static Vector3D ApplyMagnus(Vector3D input, Vector3D perp, float airMassDensity, float ballRadius, float rpm, float force)
        {
            float velocity = input.Length();

            float magnusforce = 0.5f * airMassDensity * (float)Math.PI * ballRadius * ballRadius * ballRadius * rpm * velocity * force;

            Vector3D TA = perp.Multiply(magnusforce);

            return TA;
        }
    }
}
