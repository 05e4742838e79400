/*
 * Models one star sprite that drifts, spins and fades out. Each Update adds a fixed pull to the y
 * velocity, moves the star by velocity times the elapsed ms, turns it and lowers alpha by decay
 * per ms. Once alpha reaches zero, the star is marked dead. Render draws it at its current
 * position, angle and alpha.
 */
using System;
using Cricket.Utility.Maths;

namespace Cricket.Main
{
    public class StarParticle
    {
        public StarParticle()
        {
        }

        private Vector2D position;
        private Vector2D velocity;
        private float alpha;
        private float decay;
        private bool dead;
        private float angle;
        private float angleInc;

        /// <summary>
        /// Shared by all particles and seeded once from the clock.
        /// </summary>
        static Random r = new Random((int)DateTime.Now.Ticks);
        public StarParticle(Vector2D _p, Vector2D _v, float _a, float _d)
        {
            this.position = _p;
            this.velocity = _v;
            this.alpha = _a;
            this.decay = _d;
            this.dead = false;

            this.angle = (float)(r.NextDouble() * Math.PI * 2);
            // Spin direction is picked with even odds, at 0.01 radians per ms either way.
            this.angleInc = r.NextDouble() < 0.5 ? -0.01f : 0.01f;
        }

        public bool Dead
        {
            get
            {
                return this.dead;
            }
        }

        public Vector2D Position
        {
            get 
            {
                return this.position; 
            }
            set
            {
                this.position = value;
            }
        }

        public Vector2D Velocity
        {
            get 
            {
                return this.velocity; 
            }
            set
            {
                this.velocity = value;
            }
        }

        public void Render()
        {
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DRotateAlpha("gui", "star", 0, this.position.X, this.position.Y, this.angle, this.alpha);
        }

        public void Update(float ms)
        {
            // The pull is added once per call and isn't scaled by ms.
            this.velocity = this.velocity.Add(new Vector2D(0f, 0.025f));

            this.position = this.position.Add(this.velocity.Multiply(ms));

            // E.g. alpha 1 with decay 0.001 reaches zero after 1000 ms of updates in total.
            this.alpha -= this.decay * ms;

            this.angle += this.angleInc * ms;

            // Alpha is clamped at zero so Render never gets a negative value.
            if (this.alpha <= 0f)
            {
                this.alpha = 0f;
                this.dead = true;
            }
        }
    }
}
