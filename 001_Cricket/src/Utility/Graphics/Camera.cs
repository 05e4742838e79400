namespace Utility.Graphics
{
    /// <summary>
    /// Camera parameter of the 3D model render calls (AnimatedModel.Render3D and the
    /// ModelFrame.BeginRender3D family). Every caller passes null and those methods read none of
    /// its members, so it carries no state.
    /// </summary>
    public class Camera
    {
    }
}
