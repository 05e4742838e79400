/*
 * Spawns a burst of star particles around a point and tracks when the whole burst has faded. The
 * constructor places num particles at random angles within radius rd of (x, y), each moving
 * outward along its own angle at speed v. Update advances only the live particles and then sets
 * Dead when every particle is dead. Render draws only the live ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public class StarParticleSystem
    {
        private List<StarParticle> particle;
        /// <summary>
        /// False until an Update finds every particle dead.
        /// </summary>
        private bool dead;

        public StarParticleSystem()
        {
        }

        /// <summary>
        /// Shared by all systems and seeded once from the clock.
        /// </summary>
        static Random r = new Random((int)DateTime.Now.Ticks);
        public StarParticleSystem(int x, int y, float rd, float d, float v, int num)
        {
            this.dead = false;
            this.particle = new List<StarParticle>();
            for (int i = 0; i < num; i++)
            {
                float angle = (float)(r.NextDouble() * Math.PI * 2);
                // Distance is uniform in [0, rd), so particles cluster more densely near the
                // centre.
                float radius = (float)r.NextDouble() * rd;
                float px = x + (float)Math.Cos(angle) * radius;
                float py = y + (float)Math.Sin(angle) * (float)radius;

                float dx = (float)Math.Cos(angle) * v;
                // The y velocity is always negative or zero, e.g. angle π/2 and 3π/2 both give −v,
                // while dx keeps the sign of its cosine; StarParticle then adds a positive y pull
                // on every update.
                float dy = Math.Abs((float)Math.Sin(angle) * v) * -1.0f;

                Vector2D p = new Vector2D(px, py);
                Vector2D vel = new Vector2D(dx, dy);

                // Every particle starts fully opaque, with alpha 1, and fades at rate d.
                StarParticle pp = new StarParticle(p, vel, 1, d);

                this.particle.Add(pp);

            }
        }

        public bool Dead
        {
            get
            {
                return this.dead;
            }
        }

        public void Render()
        {
            for (int i = 0; i < this.particle.Count; i++)
            {
                if (!this.particle[i].Dead)
                {
                    this.particle[i].Render();
                }
            }
        }

        public void Update(float ms)
        {
            int dc = 0;
            for (int i = 0; i < this.particle.Count; i++)
            {
                if (!this.particle[i].Dead)
                {
                    this.particle[i].Update(ms);
                }
            }

            // Dead particles are counted after the update pass so that particles dying this frame
            // are included; with num 0, the count matches at once and the first Update sets Dead.
            for (int i = 0; i < this.particle.Count; i++)
            {
                if (this.particle[i].Dead)
                {
                    dc++;
                }
            }

            if (dc == this.particle.Count)
            {
                this.dead = true;
            }
            else
            {
                this.dead = false;
            }
        }
    }
}
