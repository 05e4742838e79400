/*
 * Declares an internal contract of two parameterless void methods, Apply and Undo.
 */
namespace Resources.Objects {
    interface OrientationInterface {
        void Apply();
        void Undo();
    }
}
