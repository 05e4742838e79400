/*
 * Declares an internal contract of two parameterless void methods, Display and Update.
 */
namespace Resources.Objects {
    interface GameObjectInterface {
        void Display();
        void Update();
    }
}
