/*
 * Holds a ball's spritesheet name, radius and mass as plain read/write values. The constructor
 * starts them at "ball", 1.45 and 5.125, and the setters store whatever they are given.
 */
using System.Net.Sockets;
using Resources;
using Resources.Models;
using Resources.Sprites;
using Resources.Textures;
using Resources.Fonts;
using Cricket.Utility;
using Cricket.Utility.Maths;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    public class BallDescription
    {
        private float radius;
        private float mass;
        private string spritesheet;

        /// <summary>
        /// Every field gets a default here, so a new instance can be read at once without any
        /// property being set first.
        /// </summary>
        public BallDescription()
        {
            spritesheet = "ball";
            radius = 1.45f;
            mass = 5.125f;
        }

        public string Spritesheet
        {
            get { return spritesheet; }
            set { spritesheet = value; }
        }

        public float Radius
        {
            get { return radius; }
            set { radius = value; }
        }

        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }
    }
}
