/*
 * Holds a field's spritesheet name and friction value as plain settable properties, with no
 * validation or defaults beyond the language's own.
 */
namespace Cricket.Main.GameObject
{
    public class FieldDescription
    {
        private string spritesheet;
        private float friction;

        public string Spritesheet
        {
            get { return spritesheet; }
            set { spritesheet = value; }
        }

        public float Friction
        {
            get { return friction; }
            set { friction = value; }
        }
    }
}
