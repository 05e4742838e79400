/*
 * Holds a 2D location, rotation and scale and applies them to the OpenGL matrix. Each one is
 * applied only after it has been assigned through its property, because the setters raise the
 * matching flag. Apply pushes a matrix and Undo pops it, so every Apply must be followed by
 * exactly one Undo.
 */
using Tao.OpenGl;
using Cricket.Utility.Maths;

namespace Resources.Objects
{
    class Orientation2D : OrientationInterface
    {
        //the variables
        private Vector2D location;
        public Vector2D Location
        {
            get { return this.location; }
            set { this.location = value; this.usingLocation = true; }
        }
        private Vector2D rotation;
        public Vector2D Rotation
        {
            get { return this.rotation; }
            set { this.rotation = value; this.usingRotation = true; }
        }
        private Vector2D scale;
        public Vector2D Scale
        {
            get { return this.scale; }
            set { this.scale = value; this.usingScale = true; }
        }
        //constructors and such
        public Orientation2D()
        {
            this.location = new Vector2D();
            this.rotation = new Vector2D();
            this.scale = new Vector2D();

            this.usingLocation = false;
            this.usingRotation = false;
            this.usingScale = false;
        }
        private bool usingLocation;
        private bool usingRotation;
        private bool usingScale;
        public void Apply()
        {
            Gl.glPushMatrix();
            {
                if (this.usingLocation) Gl.glTranslatef(this.location.X, this.location.Y, 0);
                // Only Rotation.X is used, as the angle in degrees about the Z axis.
                if (this.usingRotation) Gl.glRotatef(this.rotation.X, 0, 0, 1);
                // The order is translate, rotate, then scale, with the Z scale kept at 1.
                if (this.usingScale) Gl.glScalef(this.scale.X, this.scale.Y, 1);
            }
        }
        public void Undo()
        {
            Gl.glPopMatrix();
        }
    }
}
