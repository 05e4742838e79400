namespace Utility.Graphics
{
    /// <summary>
    /// One texture coordinate pair; a new one is (0, 0).
    /// </summary>
    public class TextureCoordinate
    {
        private float u;
        private float v;

        public TextureCoordinate()
        {
        }

        public float U { get { return u; } set { u = value; } }
        public float V { get { return v; } set { v = value; } }
    }
}
