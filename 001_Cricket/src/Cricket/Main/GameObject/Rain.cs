/*
 * Moves a single rain streak in a straight line at constant velocity and draws it as a two-vertex
 * segment. Init places it at a random point over the Field rectangle at height 100, with a random
 * downward speed plus a share of the pitch's wind when a wind vector exists. Update advances it by
 * elapsed time, and IsTouchingGround turns true once it has dropped to height 50 or below.
 */
using System;
using Tao.OpenGl;
using Cricket.Utility.Maths;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// A single falling rain streak over the field.
    /// </summary>
    public class Rain
    {
    	private Vector3D position;
    	private float length;
    	private Vector3D velocity;
    	private Vector3D p1 = new Vector3D();
    	private Vector3D p2 = new Vector3D();
    	
    	public Rain()
    	{
    		Init();
    	}
    	
		public void Init()
		{
			float extentX = Field.Instance.eX - Field.Instance.sX;
			float extentY = Field.Instance.eY - Field.Instance.sY;
			// x and y are uniform over the Field rectangle; z always starts at 100.
			position = new Vector3D(Field.Instance.sX + (float)r.NextDouble() * extentX, Field.Instance.sY + (float)r.NextDouble() * extentY, 100f);
			length = 20;
			// Fall speed is 2.455 scaled by a factor in [0.5, 1), so Z velocity lies between about
			// -1.23 and -2.455 per unit of Update time.
			velocity = new Vector3D(0, 0, -2.455f * (0.5f + 0.5f * (float)r.NextDouble()));
			// Wind, when the pitch description supplies it, adds a tenth of its vector, which
			// gives the streak a horizontal drift.
			if(Pitch.Instance.Description != null && Pitch.Instance.Description.Wind != null) velocity = velocity.Add(Pitch.Instance.Description.Wind.Multiply(0.1f));
		}
    	
    	public Rain(Vector3D p, float l, Vector3D v)
    	{
    		position = p;
    		length = l;
    		velocity = v;
    	}
    	
    	public Vector3D Position
    	{
    		get {  
    			return position;
    		}
    		set {
    			position = value;
    		}
    	}
    	
    	public Vector3D Velocity
    	{
    		get {  
    			return velocity;
    		}
    		set {
    			velocity = value;
    		}
    	}
    	
    	public float Length
    	{
    		get {
    			return length;
    		}
    		set {
    			length = value;
    		}
    	}
    	
    	public bool IsTouchingGround
    	{
    		get {
    			return position.Z <= 50;
    		}
    	}
        
        public void Update(float ms)
        {
        	// Velocity never changes here, so the streak travels in a straight line.
        	position = position.Add(velocity.Multiply(ms));
        }
        
        private void Project(float x, float y, float z, float cx, float cy, float cz, Vector3D p)
        {
        	p.X = x;
        	p.Y = y;
        	p.Z = z;
        }

        public void Render(Camera2D c, float cameraHeight)
        {
            float cheatZoom = length;
            // The segment points along the direction of travel, and its drawn length equals length
            // whatever the speed.
            Vector3D direction = velocity.Normalize().Multiply(cheatZoom);
            Vector3D tail = position.Add(direction);
            // Head alpha rises with height: 0.75 at Z=100 and 0.625 at Z=50, while the tail uses a
            // lower base so the streak fades along its length.
            Gl.glColor4f(0.7f - 0.525f, 0.7f - 0.525f, 0.8f, 0.5f + position.Z / 100.0f * 0.25f);
            // Only vertices are emitted, so this must run between a glBegin and glEnd that the
            // caller opens.
            Gl.glVertex3f(position.X, position.Y, position.Z);
            Gl.glColor4f(0.65f - 0.525f, 0.65f - 0.525f, 0.75f, 0.25f + tail.Z / 100.0f * 0.25f);
            Gl.glVertex3f(tail.X, tail.Y, tail.Z);
        }
        
        private static MersenneTwister r = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));
    }
}
