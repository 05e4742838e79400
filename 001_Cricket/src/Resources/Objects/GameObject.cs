/*
 * Base game object with a settable name that defaults to "default game object", a Type property
 * returning the runtime type, and empty Display and Update hooks.
 */
using Cricket.Utility.Maths;

namespace Resources.Objects
{
    class GameObject : GameObjectInterface
    {
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public System.Type Type
        {
            get { return this.GetType(); }
        }
        public GameObject()
        {
            this.name = "default game object";
        }
        public void Display()
        {
        }
        public void Update()
        {
        }
    }
}
