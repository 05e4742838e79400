using System.Collections.Generic;
using Cricket.Utility.Maths;

namespace Resources.Models
{
    /// <summary>
    /// Stores the list of frames for an animation
    /// </summary>
    public class ModelAnimation
    {
        /// <summary>
        /// Name of animation
        /// </summary>
        public string Name;
        /// <summary>
        /// List of frames that compose the animation
        /// </summary>
        public List<ModelFrame> Frames = new List<ModelFrame>();
        
        /// <summary>
        /// The default rotation of the model in degrees
        /// </summary>
        public Vector3D DefaultRotation;

        /// <summary>
        /// Creates a copy of the animation with the same data, but a different name (if newName is specified, else same name)
        /// </summary>
        /// <param name="newName">New animation name</param>
        /// <returns>A copy of the old animation</returns>
        public ModelAnimation Copy(string newName)
        {
            // Each frame is copied through its own Copy, so editing the new animation's frame list
            // does not change this one.
            ModelAnimation anim = new ModelAnimation();
            // A null newName keeps the current name.
            anim.Name = (newName != null ? newName : Name);
            anim.DefaultRotation = DefaultRotation;
            anim.Frames = new List<ModelFrame>();
            foreach (ModelFrame frame in Frames)
            {
                anim.Frames.Add(frame.Copy());
            }
            return anim;
        }

        /// <summary>
        /// Swaps two axes of the model
        /// </summary>
        /// <param name="axis0">First axis to swap (between X,Y,Z being 0,1,2)</param>
        /// <param name="axis1">Second axis to swap</param>
        public void Swap(int axis0, int axis1)
        {
            // Axis indices must be 0, 1 or 2. Passing the same axis twice leaves every vertex
            // unchanged.
            for (int frameIndex = 0; frameIndex < Frames.Count; frameIndex++)
            {
                // for each vertex
                for (int ptIndex = 0; ptIndex < Frames[frameIndex].VertexCount; ptIndex++)
                {
                    // swap axis0 and axis1
                    float temp = Frames[frameIndex].vertexList[ptIndex, axis0];
                    Frames[frameIndex].vertexList[ptIndex, axis0] = Frames[frameIndex].vertexList[ptIndex, axis1];
                    Frames[frameIndex].vertexList[ptIndex, axis1] = temp;
                }
            }
        }

        /// <summary>
        /// Flips an axis
        /// </summary>
        /// <param name="axis">Axis to flip</param>
        public void Flip(int axis)
        {
            // The axis is a bit mask (1 = X, 2 = Y, 4 = Z). Only the lowest set bit is applied, so
            // 3 flips X alone and 0 changes nothing.
            for (int frameIndex = 0; frameIndex < Frames.Count; frameIndex++)
            {
                // The centre is taken once per frame, before any vertex of that frame is changed,
                // so every point is measured against the same unflipped centre.
                Vector3D center = Frames[frameIndex].GetCenter();
                for (int ptIndex = 0; ptIndex < Frames[frameIndex].VertexCount; ptIndex++)
                {
                    if ((axis & 1) == 1) // check if X bit is set
                    {
                        // Mirrored about the centre, which stays where it was. For centre X 2, a
                        // vertex at X 5 becomes -1.
                        Frames[frameIndex].vertexList[ptIndex, 0] = center.X - (Frames[frameIndex].vertexList[ptIndex, 0] - center.X);
                    }
                    else if ((axis & 2) == 2) // check if Y bit is set
                    {
                        Frames[frameIndex].vertexList[ptIndex, 1] = center.Y - (Frames[frameIndex].vertexList[ptIndex, 1] - center.Y);
                    }
                    else if ((axis & 4) == 4) // check if Z bit is set
                    {
                        Frames[frameIndex].vertexList[ptIndex, 2] = center.Z - (Frames[frameIndex].vertexList[ptIndex, 2] - center.Z);
                    }
                }
            }
        }
    }
}
