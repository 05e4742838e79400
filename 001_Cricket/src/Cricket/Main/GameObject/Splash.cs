/*
 * Simulates a burst of particles that all start at one point. Each particle gets a random
 * horizontal push and an upward speed, and its state is held across lists that share the
 * particle's index. Update applies gravity, moves each particle and removes it once it falls back
 * through the ground or its life runs out. Render draws each live particle as a tinted point plus
 * a dark point on the ground plane as its shadow. IsDead turns true once no particles remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using Cricket.Utility.Maths;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Emits splash sprites from a location.
    /// </summary>
    public class Splash : GameObject
    {
    	protected List<Vector3D> position;
    	protected List<Vector3D> prevPosition;
    	protected List<Vector3D> velocity;
    	protected Colour colour;
    	protected List<float> rand;
    	protected List<float> life;
    	
    	public Splash()
    	{
    		rand = new List<float>();
    		life = new List<float>();
    		colour = new Colour(0.5f, 0.5f, 0.9f, 0.75f);
    	}
    	
    	public Colour Colour { get { return colour; } set { colour = value; } }

        /// <summary>
        /// count is the number of particles; speed sets the upward launch speed, mod scales the
        /// horizontal spread, and lmod sets how widely lifetimes vary.
        /// </summary>
        public Splash(int count, Vector3D p, float speed, float mod, int lmod = 6)
        {
            rand = new List<float>();
            colour = new Colour(0.5f, 0.5f, 0.9f, 0.75f);
            prevPosition = new List<Vector3D>();
            position = new List<Vector3D>();
            velocity = new List<Vector3D>();
            life = new List<float>();
            for (int i = 0; i < count; i++)
            {
                position.Add(p.Copy());
                prevPosition.Add(p.Copy());
                // A brightness factor in [0.75, 1) multiplies the colour at render time, so
                // particles differ slightly in shade.
                rand.Add(0.75f + (float)(r.NextDouble() * 0.25f));
                float alpha = (float)(r.NextDouble() * Math.PI * 2);
                float beta = (float)(r.NextDouble() * Math.PI * 2);
                // speed is normalised as the Z part together with the horizontal part, so a larger
                // speed leaves less horizontal motion. For example, cos 1, sin 0 and speed 1 give
                // (0.707, 0, 0.707) times 0.33*mod. Z is overwritten on the next line.
                Vector3D vel = new Vector3D((float)Math.Cos(alpha), (float)Math.Sin(beta), speed).Normalize().Multiply(0.33f * mod);
                // Upward speed is between half of speed and the full value.
                vel.Z = (0.5f + (float)(r.NextDouble() * 0.5f)) * speed;
                velocity.Add(vel);
                // With the default lmod of 6 and a non-negative draw, life is 6 to 11. Render
                // divides it by 12 to get alpha.
                life.Add(6 + r.Next() % lmod);
            }
        }

        public bool IsDead
        {
            get
            {
                // A null list covers the parameterless constructor, which never creates position.
                return (position == null || position.Count == 0);
            }
        }

        public override void Update(float ratio, bool constrain = false)
        {
            // Walking backwards means RemoveAt only shifts entries that have already been visited.
            for (int k = position.Count - 1; k >= 0; k--)
            {
            	// Update velocity
                velocity[k] = velocity[k].Add(global::Physics.Physics.ApplyGravity(0.00982f).Multiply(ratio));
                
                // Update position
                prevPosition[k] = position[k].Copy();
                // The position uses the velocity that was just updated and is scaled by the same
                // ratio as gravity and life.
                position[k] = position[k].Add(velocity[k].Multiply(ratio));

                // Reduce life
                life[k] -= (ratio);

                // Cleanup when under ground
                if((position[k].Z <= 0 && velocity[k].Z < 0) || life[k] <= 0)
                {
                    // A particle is removed when it is at or below ground and still falling, so
                    // one launched from Z=0 survives its rise. It is also removed when its life
                    // reaches zero.
                    position.RemoveAt(k);
                    velocity.RemoveAt(k);
                    life.RemoveAt(k);
                }
            }
        }

        public override void Render(float ratio, Camera2D camera)
        {
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			Gl.glPointSize(2.0f);
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
            Gl.glBegin(Gl.GL_POINTS);
            // Shadows etc.
            for (int i = 0; i < position.Count; i++)
            {
                // Alpha is life/12, so particles fade as they age. For example, a life of 6 gives
                // 0.5.
                Gl.glColor4f(colour.Red * rand[i], colour.Green * rand[i], colour.Blue * rand[i], life[i] / 12.0f);
                Gl.glVertex3f(position[i].X, position[i].Y, position[i].Z);

                Gl.glColor4f(0,0,0, 0.25f);
                // The shadow sits at the same x and y on the Z=0 plane with a fixed alpha of 0.25.
                Gl.glVertex3f(position[i].X, position[i].Y, 0.0f);
            }
            Gl.glEnd();
			Gl.glDisable(Gl.GL_LINE_SMOOTH);
	        Gl.glDisable(Gl.GL_BLEND);
			// Point size and colour are reset to 1 and opaque white, so later drawing is neither
			// enlarged nor tinted.
			Gl.glPointSize(1.0f);
			Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
        }
        
        private static MersenneTwister r = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));
    }
}
