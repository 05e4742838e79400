/*
 * xUnit checks of the ball-flight arithmetic. They step a Ball built without its constructor
 * through FakeUpdate and ThrowTo, and call the static Physics force methods by reflection. Every
 * input is a small round vector, so each expected component can be worked out by hand and compared
 * within Tol. Several tests also check that inputs which should stay unchanged come back
 * unchanged.
 */
using System;
using System.Runtime.Serialization;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Xunit;

namespace Cricket.Tests
{
    // Vector maths of the ball's flight, through Ball's own steps and the (internal) Physics forces its Update adds.
    public class BallFlightTests
    {
        /// <summary>
        /// Slack for float rounding in each compared component.
        /// </summary>
        const float Tol = 1e-4f;

        // Ball() loads textures through OpenGL; these steps read only position, velocity and state.
        static Ball BareBall(Vector3D position, Vector3D velocity)
        {
            // GetUninitializedObject runs no constructor and no field initialiser. Only the fields
            // set below hold values; everything else is default.
            Ball ball = (Ball)FormatterServices.GetUninitializedObject(typeof(Ball));
            ball.Position = position;
            ball.Velocity = velocity;
            return ball;
        }

        static object Physics(string method, object[] args)
        {
            // throwOnError true makes a missing type fail loudly, and Invoke with a null target
            // calls a static method. Invoke also copies ref results back into args, which the
            // collision test reads.
            return typeof(Ball).Assembly.GetType("Physics.Physics", true).GetMethod(method).Invoke(null, args);
        }

        static void Near(float x, float y, float z, Vector3D v)
        {
            Assert.InRange(v.X, x - Tol, x + Tol);
            Assert.InRange(v.Y, y - Tol, y + Tol);
            Assert.InRange(v.Z, z - Tol, z + Tol);
        }

        [Fact]
        public void HitBallFallsAlongTheGravityArc()
        {
            Ball ball = BareBall(new Vector3D(0, 0, 0), new Vector3D(0.5f, 1f, 0.3f));
            ball.state = Ball.BallState.Hit;
            for (int i = 0; i < 20; i++)
                ball.FakeUpdate(1f);
            // Each step adds gravity to the velocity, then the velocity to the position.
            Near(0.5f * 20, 1f * 20, 0.3f * 20 - 0.00982f * 20 * 21 / 2, ball.Position);
            Near(0.5f, 1f, 0.3f - 0.00982f * 20, ball.Velocity);
        }

        [Fact]
        public void ThrownBallHeadsForItsTargetAtThePaceGiven()
        {
            Vector3D start = new Vector3D(10, 20, 1), end = new Vector3D(13, 24, 1);
            Ball ball = BareBall(start, new Vector3D());
            ball.ThrowTo(end, 2.5f);
            // The direction (3, 4, 0) has length 5; scaled to a speed of 2.5 it becomes (1.5, 2,
            // 0).
            Near(1.5f, 2f, 0, ball.Velocity);
            Assert.InRange(ball.Velocity.Length(), 2.5f - Tol, 2.5f + Tol);
            // ThrowTo changes only the velocity: the start position and the target vector are left
            // as they were.
            Near(10, 20, 1, ball.Position);
            Near(13, 24, 1, end);
        }

        [Fact]
        public void WindPushesHorizontallyTowardTheWind()
        {
            Vector3D wind = new Vector3D(3, 0, 4);
            Vector3D push = (Vector3D)Physics("ApplyWind", new object[] { new Vector3D(0, 0, 0), wind, 2f });
            // The expected 1.2 is the wind's X share of its length, 3/5, times 2; nothing is
            // expected on Y or on the vertical Z.
            Near(1.2f, 0, 0, push);
            Near(3, 0, 4, wind);
        }

        [Fact]
        public void MagnusForceGrowsWithSpeedAlongThePerpendicular()
        {
            Vector3D magnus = (Vector3D)Physics("ApplyMagnus", new object[] { new Vector3D(3, 4, 0), new Vector3D(0, 0, 1), 0.002f, 0.5f, 10f, 0.15f });
            // Only Z is expected to be non-zero. Its size is the product written out, which
            // includes the speed |(3, 4, 0)| = 5.
            Near(0, 0, 0.5f * 0.002f * (float)Math.PI * 0.125f * 10f * 5f * 0.15f, magnus);
        }

        [Fact]
        public void EqualBallsExchangeTheirVelocityAlongTheLineOfCentres()
        {
            // One ball above the other: only the vertical components are exchanged.
            object[] args = { new Vector3D(0, 0, 0), new Vector3D(0, 0, 2), new Vector3D(1, 0, 1), new Vector3D(0, 1, -1), 1f, 1f, 0f, 0f };
            Physics("ElasticCollision", args);
            // Ball 1 ends with Z velocity -1 and ball 2 with +1, while their X and Y parts stay
            // the same.
            Near(1, 0, -1, (Vector3D)args[2]);
            Near(0, 1, 1, (Vector3D)args[3]);
        }
    }
}
