/*
 * Moves one short-lived point under gravity and draws it as a dot that fades out. Update advances
 * it by a time ratio, counts down its life and stops it at the ground, Z = 0. Render draws nothing
 * once life reaches zero.
 */
using System;

using Cricket.Utility.Maths;
using Tao.OpenGl;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// A single point that flies under gravity for a limited life, drawn as a fading dot.
    /// </summary>
    public class Particle : GameObject
    {
        protected Vector3D velocity;
        protected float life;
        protected float maxLife;
        protected Colour colour;

        public Particle(Vector3D p, Vector3D v, float life, Colour c)
        {
            ar = p.Copy();
            velocity = v.Copy();
            this.life = life;
            // Keeps the starting life so Render can scale alpha by life / maxLife; with life 30,
            // after 15 units of ratio the dot has half its colour's alpha.
            this.maxLife = life;
            colour = c;
        }

        public bool IsDead
        {
            get { return life <= 0; }
        }

        public override void Update(float ratio, bool constrain = false)
        {
            previousPosition = ar.Copy();
            // Velocity gets gravity first, and the position step then uses the new velocity.
            velocity = velocity.Add(global::Physics.Physics.ApplyGravity(0.00982f).Multiply(ratio));
            ar = ar.Add(velocity.Multiply(ratio));
            life -= ratio;
            // A particle that reaches the ground stops there.
            if (ar.Z < 0)
            {
                ar.Z = 0;
                velocity = new Vector3D();
            }
        }

        public override void Render(float ratio, Camera2D camera)
        {
            // This return also covers a particle made with zero life, so the fade never divides by
            // a zero maxLife.
            if (IsDead)
                return;
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glPointSize(2.0f);
            Gl.glBegin(Gl.GL_POINTS);
            Gl.glColor4f(colour.Red, colour.Green, colour.Blue, colour.Alpha * life / maxLife);
            Gl.glVertex3f(ar.X, ar.Y, ar.Z);
            Gl.glEnd();
            // Resets point size, blending and colour so later drawing is not affected.
            Gl.glPointSize(1.0f);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }
    }
}
