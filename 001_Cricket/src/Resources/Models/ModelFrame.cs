/*
 * Holds one frame of an animated model as row-per-vertex float arrays (positions, RGBA colours,
 * face and vertex normals) and feeds them to OpenGL client-side vertex arrays. The 2D paths rotate
 * every vertex on the CPU into projectedList and then offset it by a translation in which z also
 * shifts y. The array-argument BeginRender overload also caches rotated results per rotation
 * bucket and flip flag, so later calls only add the translation. The 3D paths only flip the
 * vertices and leave rotation and translation to a pushed modelview matrix. Each Begin method
 * enables client arrays and is paired with an End method that disables them and, for 3D, pops the
 * matrix. Bounding helpers build axis-aligned boxes over projectedList and push the two corners
 * through a matrix for frustum tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tao.OpenGl;
using Utility.Graphics;
using System.IO;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;

using Tao.Sdl;

namespace Resources.Models
{
    public class ModelFrame
    {
        /// <summary>
        /// Rotated, untranslated vertex arrays, keyed first by the flip flag and then by the GetID
        /// bucket of the rotation. Each value is a snapshot clone of rotatedList (VertexCount rows
        /// by 3). Entries are added once and are never replaced or removed.
        /// </summary>
        private Dictionary<bool, Dictionary<int, float[,]>> cache = new Dictionary<bool, Dictionary<int, float[,]>>();
        /// <summary>
        /// Uses the same keys as cache. Each value is a 2x3 array: row 0 holds the min x,y,z and
        /// row 1 the max x,y,z of the rotated vertices, rounded outward to whole numbers.
        /// </summary>
        private Dictionary<bool, Dictionary<int, float[,]>> cacheBounds = new Dictionary<bool, Dictionary<int, float[,]>>();

        /// <summary>
        /// One row per vertex with columns x, y, z. VertexCount is its Length / 3, and every loop
        /// over the other per-vertex arrays uses that count, so those arrays need at least that
        /// many rows.
        /// </summary>
        public float[,] vertexList;
        /// <summary>
        /// Vertex positions after the latest CPU rotation but before translation. Cache entries are
        /// cloned from this array, and GetProjectedBoundingBox fills it.
        /// </summary>
        public float[,] rotatedList;
        /// <summary>
        /// The array passed to glVertexPointer. Every Begin call rewrites it, and the bounding-box
        /// methods also read it, so their results reflect whichever Begin call ran last.
        /// </summary>
        public float[,] projectedList;
        public float[,] colourList;
        /// <summary>
        /// Lit copy of colourList that the 3D paths hand to glColorPointer, so lighting there never
        /// overwrites the base colours in colourList.
        /// </summary>
        public float[,] tmpColourList;
        public float[,] faceNormalList;
        public float[,] vertexNormalList;
        public float scaleZ = 1;
        public AnimatedModel model;
        public Vector3D[] bounds2 = new Vector3D[2];
        /// <summary>
        /// Column-major modelview built by BeginRender3D from the translation and the three
        /// rotations applied to an identity matrix. It is also returned to the caller.
        /// </summary>
        public float[] matrix = new float[16];
        /// <summary>
        /// Double-precision modelview that BeginRender3D reads after multiplying matrix onto the
        /// current stack top, so it includes whatever matrix the caller had loaded.
        /// </summary>
        public double[] gmatrix = new double[16];
        /// <summary>
        /// Set together with radius by CalculateBoundingSphere. IsVisible calls that method when
        /// center is still null.
        /// </summary>
        public Vector3D center;
        public float radius;
        private bool ignoreLighting = false;

        /// <summary>
        /// Box per region name of model.region, as two corners (min, max). The arrays are reused
        /// between calls and overwritten on each one.
        /// </summary>
        public Dictionary<string, Vector3D[]> rbounds = new Dictionary<string, Vector3D[]>();
        /// <summary>
        /// Min and max corners produced by GetBoundingBox(float[]). That method returns this same
        /// array, so any reference a caller keeps changes on the next call.
        /// </summary>
        public Vector3D[] bounds = new Vector3D[2];
        /// <summary>
        /// The same kind of box as bounds, but used by the double[] matrix overloads.
        /// </summary>
        public Vector3D[] sbounds = new Vector3D[2];
        public Vector3D[] tmpBounds = new Vector3D[2];

        /// <summary>
        /// center is the mean of all vertex positions, and radius is the distance from that mean to
        /// the farthest vertex. Example: with vertices (0,0,0) and (2,0,0), center is (1,0,0) and
        /// radius is 1.
        /// </summary>
        public void CalculateBoundingSphere()
        {
            center = new Vector3D();

            for (int i = 0; i < vertexList.Length / 3; i++)
            {
                center.X += vertexList[i, 0];
                center.Y += vertexList[i, 1];
                center.Z += vertexList[i, 2];
            }

            // Each sum is divided by the vertex count, which gives the centroid rather than the
            // centre of the bounding box.
            center.X /= vertexList.Length / 3;
            center.Y /= vertexList.Length / 3;
            center.Z /= vertexList.Length / 3;

            radius = 0;

            for (int i = 0; i < vertexList.Length / 3; i++)
            {
                Vector3D V = new Vector3D(vertexList[i, 0], vertexList[i, 1], vertexList[i, 2]);
                float d = V.Sub(center).Length();
                if (d > radius)
                    radius = d;
            }
        }

        /// <summary>
        /// The copy shares the model reference but gets new arrays. vertexList and projectedList
        /// are copied element by element, so the source needs both allocated. Colour and normal
        /// arrays are copied only when they exist. rotatedList, tmpColourList, the rotation caches
        /// and the boxes are not carried over, so the copy starts with empty caches.
        /// </summary>
        public ModelFrame Copy()
        {
            ModelFrame ret = new ModelFrame();
            ret.model = model;
            ret.vertexList = new float[VertexCount, 3];
            ret.projectedList = new float[VertexCount, 3];
            if (colourList != null)
                ret.colourList = new float[ColourCount, 4];
            if (faceNormalList != null)
                ret.faceNormalList = new float[FaceNormalCount, 3];
            if (vertexNormalList != null)
                ret.vertexNormalList = new float[VertexNormalCount, 3];

            for (int i = 0; i < VertexCount; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    ret.vertexList[i, k] = vertexList[i, k];
                    ret.projectedList[i, k] = projectedList[i, k];
                }
            }

            // The null test sits in the loop condition, so the loop runs zero times when the list
            // is absent.
            for (int i = 0; colourList != null && i < ColourCount; i++)
            {
                for (int k = 0; k < 4; k++)
                {
                    ret.colourList[i, k] = colourList[i, k];
                }
            }

            for (int i = 0; faceNormalList != null && i < FaceNormalCount; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    ret.faceNormalList[i, k] = faceNormalList[i, k];
                }
            }

            for (int i = 0; vertexNormalList != null && i < VertexNormalCount; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    ret.vertexNormalList[i, k] = vertexNormalList[i, k];
                }
            }

            return ret;
        }

        /// <summary>
        /// Shifts every vertex so that the lowest z becomes 0. Example: z values -3 and 5 become 0
        /// and 8. With no vertices, lowest stays at float.MaxValue and the second loop changes
        /// nothing.
        /// </summary>
        public void Ground()
        {
            float lowest = float.MaxValue;

            for (int i = 0; i < vertexList.Length / 3; i++)
            {
                if (vertexList[i, 2] < lowest)
                {
                    lowest = vertexList[i, 2];
                }
            }

            for (int i = 0; i < vertexList.Length / 3; i++)
            {
                vertexList[i, 2] -= lowest;
            }
        }

        /// <summary>
        /// Rotates row idx of projectedList in place about the x axis by angle radians. Example:
        /// with angle π/2, (0,1,0) becomes (0,0,1).
        /// </summary>
        private void RotateX(int idx, float angle)
        {
            // The old y is saved because the next assignment overwrites y while the z formula
            // still needs its previous value.
            float y = projectedList[idx, 1];
            projectedList[idx, 0] = projectedList[idx, 0];
            projectedList[idx, 1] = (float)Math.Cos(angle) * y - (float)Math.Sin(angle) * projectedList[idx, 2];
            projectedList[idx, 2] = (float)Math.Sin(angle) * y + (float)Math.Cos(angle) * projectedList[idx, 2];
            return;
        }

        /// <summary>
        /// Rotates row idx in place about the y axis. Example: with angle π/2, (1,0,0) becomes
        /// (0,0,-1), since z' = -sin·x + cos·z.
        /// </summary>
        private void RotateY(int idx, float angle)
        {
            float x = projectedList[idx, 0];
            projectedList[idx, 0] = (float)Math.Cos(angle) * x + (float)Math.Sin(angle) * projectedList[idx, 2];
            projectedList[idx, 1] = projectedList[idx, 1];
            projectedList[idx, 2] = -(float)Math.Sin(angle) * x + (float)Math.Cos(angle) * projectedList[idx, 2];
            return;
        }

        /// <summary>
        /// Rotates row idx in place about the z axis. Example: with angle π/2, (1,0,0) becomes
        /// (0,1,0).
        /// </summary>
        private void RotateZ(int idx, float angle)
        {
            float x = projectedList[idx, 0];
            projectedList[idx, 0] = (float)Math.Cos(angle) * x - (float)Math.Sin(angle) * projectedList[idx, 1];
            projectedList[idx, 1] = (float)Math.Sin(angle) * x + (float)Math.Cos(angle) * projectedList[idx, 1];
            projectedList[idx, 2] = projectedList[idx, 2];
            return;
        }

        /// <summary>
        /// Writes the given coordinates into row idx of projectedList unchanged.
        /// </summary>
        private void Project(float x, float y, float z, int idx)
        {
            //Project it
            projectedList[idx, 0] = x;
            projectedList[idx, 1] = y;
            projectedList[idx, 2] = z;
        }

        /// <summary>
        /// Each vertex is flipped on x when flipX is set, then rotated about X, Y and Z in that
        /// order, then passed in translated form to light.Project. light.Project receives
        /// projectedList and colourList by ref and fills row i. The stencil buffer is then prepared
        /// so that only the following draw is blended in. Pair this with EndShadowRender.
        /// </summary>
        public void BeginShadowRender(ShadowLight light, Vector3D rotate, Vector3D translate, Camera2D camera, bool flipX)
        {
            for (int i = 0; i < VertexCount; i++)
            {
                projectedList[i, 0] = (flipX ? -1 : +1) * vertexList[i, 0];
                projectedList[i, 1] = vertexList[i, 1];
                projectedList[i, 2] = vertexList[i, 2];

                if (rotate.X != 0) RotateX(i, rotate.X);
                if (rotate.Y != 0) RotateY(i, rotate.Y);
                if (rotate.Z != 0) RotateZ(i, rotate.Z);


                // translate.Z is subtracted from y and added to z, the same height offset that
                // BeginRender applies, so a larger z moves the point toward smaller y.
                light.Project(translate.X + projectedList[i, 0], translate.Y + projectedList[i, 1] - translate.Z, translate.Z + projectedList[i, 2], i, ref projectedList, ref colourList);
            }
            //Colour stencil.
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            // The test always passes and writes 1, so every pixel the quad covers gets stencil
            // value 1. Colour and depth writes are masked off, so the quad leaves no visible
            // trace.
            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 1);
            Gl.glStencilOp(Gl.GL_REPLACE, Gl.GL_REPLACE, Gl.GL_REPLACE);
            Gl.glDepthMask(false);
            Gl.glColorMask(false, false, false, false);
            // With an identity modelview, the quad spans window-sized coordinates 0..OpenGL.Width
            // by 0..OpenGL.Height under the current projection. The push and pop keep the caller's
            // modelview intact.
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(OpenGL.Width, 0, 0);
            Gl.glVertex3f(OpenGL.Width, OpenGL.Height, 0);
            Gl.glVertex3f(0, OpenGL.Height, 0);
            Gl.glEnd();
            Gl.glPopMatrix();
            Gl.glColorMask(true, true, true, true);
            Gl.glDepthMask(true);

            //Shadow stencil.
            Gl.glStencilFunc(Gl.GL_EQUAL, 1, 1);
            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            // Opaque white is the colour in effect when no colour array is enabled below.
            Gl.glColor4f(1, 1, 1, 1);

            if (colourList != null)
            {
                Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glColorPointer(4, Gl.GL_FLOAT, 0, colourList);
            }
            // The pointer refers to projectedList itself, so the array must not be rewritten
            // before the caller's draw call has run.
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);
        }

        /// <summary>
        /// Number of angle buckets per axis. With 10, each bucket covers 36 degrees, and GetID
        /// yields 10*10*10 = 1000 distinct ids.
        /// </summary>
        private static int DETAIL = 10;

        /// <summary>
        /// Each angle is converted to degrees, truncated and integer-divided by the bucket width,
        /// and the three buckets are combined as digits: x + y*DETAIL + z*DETAIL². Example: (π/2,
        /// 0, π) gives 90, 0 and 180 degrees, so buckets 2, 0 and 5 and id 502. Ids stay distinct
        /// only while every bucket lies in 0..DETAIL-1, which means angles in [0, 2π).
        /// </summary>
        private int GetID(Vector3D rotate)
        {
            int a = 360 / DETAIL;
            int x = (int)(rotate.X / ((float)Math.PI * 2f) * 360) / a;
            int y = (int)(rotate.Y / ((float)Math.PI * 2f) * 360) / a;
            int z = (int)(rotate.Z / ((float)Math.PI * 2f) * 360) / a;
            return x + y * DETAIL + z * DETAIL * DETAIL;
        }

        /// <summary>
        /// Returns the cached array itself, not a copy, or null when either key level is missing.
        /// Callers read from it and must not write to it.
        /// </summary>
        private float[,] GetCachedValue(Vector3D rotate, bool flip)
        {
            int id = GetID(rotate);
            if (!cache.ContainsKey(flip))
                return null;
            if (!cache[flip].ContainsKey(id))
                return null;
            return cache[flip][id];
        }

        /// <summary>
        /// Adds a clone of rotatedList under the rotation's bucket the first time that bucket is
        /// seen. Call it only after rotatedList has been filled for every vertex.
        /// </summary>
        private void UpdateCache(Vector3D rotate, bool flip)
        {
            int id = GetID(rotate);
            if (!cache.ContainsKey(flip))
                cache.Add(flip, new Dictionary<int, float[,]>());
            if (!cache[flip].ContainsKey(id))
            {
                // Clone of a float[,] gives an independent copy of its values, so later rotations
                // written into rotatedList leave this entry unchanged.
                cache[flip].Add(id, (float[,])rotatedList.Clone());
            }
            {
                if (!cacheBounds.ContainsKey(flip))
                    cacheBounds.Add(flip, new Dictionary<int, float[,]>());
                if (!cacheBounds[flip].ContainsKey(id))
                {
                    cacheBounds[flip].Add(id, new float[2, 3]);
                }

                // Sentinel start values that the first vertex replaces. With zero vertices, the
                // stored bounds keep these extreme int values.
                int minX = int.MaxValue;
                int minY = int.MaxValue;
                int maxX = int.MinValue;
                int maxY = int.MinValue;
                int minZ = int.MaxValue;
                int maxZ = int.MinValue;

                for (int i = 0; i < VertexCount; i++)
                {
                    // The comparisons use the raw float, but the stored values are floored for
                    // minima and ceilinged for maxima, so the box grows outward. Example: x values
                    // -1.2 and 3.4 give minX -2 and maxX 4.
                    if (rotatedList[i, 0] < minX)
                        minX = (int)Math.Floor(rotatedList[i, 0]);

                    if (rotatedList[i, 1] < minY)
                        minY = (int)Math.Floor(rotatedList[i, 1]);

                    if (rotatedList[i, 2] < minZ)
                        minZ = (int)Math.Floor(rotatedList[i, 2]);

                    if (rotatedList[i, 0] > maxX)
                        maxX = (int)Math.Ceiling(rotatedList[i, 0]);

                    if (rotatedList[i, 1] > maxY)
                        maxY = (int)Math.Ceiling(rotatedList[i, 1]);

                    if (rotatedList[i, 2] > maxZ)
                        maxZ = (int)Math.Ceiling(rotatedList[i, 2]);
                }
                cacheBounds[flip][id][0, 0] = minX;
                cacheBounds[flip][id][0, 1] = minY;
                cacheBounds[flip][id][0, 2] = minZ;

                cacheBounds[flip][id][1, 0] = maxX;
                cacheBounds[flip][id][1, 1] = maxY;
                cacheBounds[flip][id][1, 2] = maxZ;
            }
        }

        /// <summary>
        /// Renders from the vertexList field. This overload does not allocate projectedList,
        /// rotatedList or colourList, so the other BeginRender overload or GetProjectedBoundingBox
        /// must have allocated them first. On a cache miss the exact angles are used and the result
        /// is stored under their bucket. Later angles in the same bucket reuse that first rotation.
        /// Every vertex colour is reset to opaque white.
        /// </summary>
        public void BeginRender(Vector3D rotate, Vector3D translate, Camera2D camera, bool flipX)
        {
            float[,] cached = GetCachedValue(rotate, flipX);

            if (cached == null)
            {
                for (int i = 0; i < VertexCount; i++)
                {
                    projectedList[i, 0] = (flipX ? -1 : +1) * vertexList[i, 0];
                    // y is negated before rotating whenever rotate.X is at least π/2.
                    projectedList[i, 1] = (rotate.X >= Math.PI / 2 ? -1 : +1) * vertexList[i, 1];
                    projectedList[i, 2] = vertexList[i, 2];

                    if (rotate.X != 0) RotateX(i, rotate.X);
                    if (rotate.Y != 0) RotateY(i, rotate.Y);
                    if (rotate.Z != 0) RotateZ(i, rotate.Z);

                    rotatedList[i, 0] = projectedList[i, 0];
                    rotatedList[i, 1] = projectedList[i, 1];
                    rotatedList[i, 2] = projectedList[i, 2];

                    colourList[i, 0] = 1;
                    colourList[i, 1] = 1;
                    colourList[i, 2] = 1;
                    colourList[i, 3] = 1;

                    // Translation: x + tx, y + ty - tz, z + tz. Example: a rotated vertex (1,2,3)
                    // with translate (10,20,5) becomes (11,17,8).
                    projectedList[i, 0] = translate.X + rotatedList[i, 0];
                    projectedList[i, 1] = translate.Y + rotatedList[i, 1] - translate.Z;
                    projectedList[i, 2] = translate.Z + rotatedList[i, 2];
                }
                // The cache is updated only after the loop, once rotatedList holds every vertex.
                UpdateCache(rotate, flipX);
            }
            else
            {
                for (int i = 0; i < VertexCount; i++)
                {
                    colourList[i, 0] = 1;
                    colourList[i, 1] = 1;
                    colourList[i, 2] = 1;
                    colourList[i, 3] = 1;

                    // A cache hit skips all rotation work and adds only the translation to the
                    // stored rotated position.
                    projectedList[i, 0] = translate.X + cached[i, 0];
                    projectedList[i, 1] = translate.Y + cached[i, 1] - translate.Z;
                    projectedList[i, 2] = translate.Z + cached[i, 2];
                }
            }

            if (colourList != null) 
            {
                Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glColorPointer(4, Gl.GL_FLOAT, 0, colourList);
            }
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);
        }

        /// <summary>
        /// Lazily allocates the working arrays. It rotates every vertex from vertexList into
        /// rotatedList and copies the result back into projectedList, with no flip and no
        /// translation. It returns {minX, minY, maxX, maxY, minZ, maxZ}, rounded outward. This
        /// overwrites projectedList, so an array already bound with glVertexPointer changes as
        /// well.
        /// </summary>
        public int[] GetProjectedBoundingBox(Vector3D rotate)
        {
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            int maxX = int.MinValue;
            int maxY = int.MinValue;
            int minZ = int.MaxValue;
            int maxZ = int.MinValue;

            if (rotatedList == null)
                rotatedList = new float[VertexCount, 3];
            if (projectedList == null)
                projectedList = new float[VertexCount, 3];
            if (colourList == null)
                colourList = new float[VertexCount, 4];

            for (int i = 0; i < VertexCount; i++)
            {
                projectedList[i, 0] = vertexList[i, 0];
                projectedList[i, 1] = vertexList[i, 1];
                projectedList[i, 2] = vertexList[i, 2];

                if (rotate != null)
                {
                    if (rotate.X != 0) RotateX(i, rotate.X);
                    if (rotate.Y != 0) RotateY(i, rotate.Y);
                    if (rotate.Z != 0) RotateZ(i, rotate.Z);

                    rotatedList[i, 0] = projectedList[i, 0];
                    rotatedList[i, 1] = projectedList[i, 1];
                    rotatedList[i, 2] = projectedList[i, 2];
                }

                // When rotate is null, nothing is written to rotatedList here, so projectedList
                // receives whatever rotatedList already held: the last rotation, or zeros if it
                // was just allocated.
                projectedList[i, 0] = rotatedList[i, 0];
                projectedList[i, 1] = rotatedList[i, 1];
                projectedList[i, 2] = rotatedList[i, 2];
            }

            for (int i = 0; i < VertexCount; i++)
            {
                if (projectedList[i, 0] < minX)
                    minX = (int)Math.Floor(projectedList[i, 0]);

                if (projectedList[i, 1] < minY)
                    minY = (int)Math.Floor(projectedList[i, 1]);

                if (projectedList[i, 2] < minZ)
                    minZ = (int)Math.Floor(projectedList[i, 2]);

                if (projectedList[i, 0] > maxX)
                    maxX = (int)Math.Ceiling(projectedList[i, 0]);

                if (projectedList[i, 1] > maxY)
                    maxY = (int)Math.Ceiling(projectedList[i, 1]);

                if (projectedList[i, 2] > maxZ)
                    maxZ = (int)Math.Ceiling(projectedList[i, 2]);
            }

            // The order is min/max x, min/max y, then min/max z. Example: a unit cube from 0 to 1
            // returns {0,0,1,1,0,1}.
            return new int[] { minX, minY, maxX, maxY, minZ, maxZ };
        }

        /// <summary>
        /// Returns the shared 2x3 array that UpdateCache stored for this flip flag and rotation
        /// bucket. It returns null until a render with that flag and bucket has run.
        /// </summary>
        public float[,] GetCachedBounds(Vector3D rotate, bool flipX)
        {
            if (!cacheBounds.ContainsKey(flipX))
                return null;
            int id = GetID(rotate);
            if (!cacheBounds[flipX].ContainsKey(id))
                return null;
            return cacheBounds[flipX][id];
        }

        /// <summary>
        /// Builds the translate-then-rotate matrix for position and rotate, then boxes the current
        /// projectedList through it. The result is the shared bounds array.
        /// </summary>
        public Vector3D[] GetTempBoundingBox(Vector3D rotate, bool flipX, Vector3D position)
        {
            return GetBoundingBox(GetTransform(rotate, position));
        }

        /// <summary>
        /// Computes the bounding sphere if it has not been computed yet and counts every call in
        /// GameInstance.Total. It reports the frame as visible without testing while projectedList
        /// is missing or has a different size from vertexList, for example before the first render.
        /// Otherwise it tests the transformed box against the view frustum and counts a rejection
        /// in GameInstance.Skipped.
        /// </summary>
        public bool IsVisible(Vector3D rotate, bool flipX, Vector3D position, Camera2D cam)
        {
            if (center == null)
                CalculateBoundingSphere();

            Cricket.Main.GameInstance.Total++;

            // Length counts every element, so equal lengths mean the same number of rows at three
            // columns each.
            if (projectedList == null || projectedList.Length != vertexList.Length)
            {
                return true;
            }
            
            Vector3D[] bounds = GetBoundingBox(GetTransform(rotate, position));
            bool ret = OpenGL.IsBoxInFrustum(bounds);
            if (!ret)
                Cricket.Main.GameInstance.Skipped++;

            return ret;
        }

        /// <summary>
        /// Returns the multiple of 2π/detail nearest to a1. Distance is the chord length between
        /// the two points on the unit circle, so angles wrap around. Example with detail 10 and a1
        /// = 1.0: candidate 0.628 lies 0.372 away and candidate 1.257 lies 0.257 away, so the
        /// result is 1.257. An angle just below 2π snaps to 0.
        /// </summary>
        private float SnapTo(float a1, int detail, float offset)
        {
            float best = 0;
            float diff = float.MaxValue;
            for (int i = 0; i < detail; i++)
            {
                float ai = (float)Math.PI * 2 / detail * i;
                float x1 = (float)Math.Cos(a1);
                float y1 = (float)Math.Sin(a1);
                float x2 = (float)Math.Cos(ai);
                float y2 = (float)Math.Sin(ai);

                float di = (float)Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
                // Only a strictly smaller distance replaces the current best, so on a tie the
                // lower multiple wins.
                if (di < diff)
                {
                    if (offset == 0 || Math.Abs(x1) > 0.01f || Math.Abs(y1) > 0.01f)
                    {
                        best = ai;
                        diff = di;
                    }
                }
            }

            return best;
        }

        /// <summary>
        /// When true, the array-argument BeginRender and the 3D Begin methods skip the normal-based
        /// lighting and use the plain colours.
        /// </summary>
        public bool IgnoreLighting
        {
            get { return ignoreLighting; }
            set { ignoreLighting = value;}
        }

        /// <summary>
        /// Positions come from the vertexList argument, which hides the field of the same name, but
        /// VertexCount still counts the field's rows. X and Y rotations are snapped to DETAIL
        /// steps; Z is used as given. The cache is keyed by the unsnapped rotation's truncated
        /// bucket. Unlike the other overload, translate.Z shifts y only and leaves z as rotated.
        /// </summary>
        public void BeginRender(float[,] vertexList, Vector3D rotate, Vector3D translate, Camera2D camera, bool flipX, bool texturize = true)
        {
            if (projectedList == null)
                projectedList = new float[VertexCount, 3];
            if (colourList == null)
                colourList = new float[VertexCount, 4];
            if (tmpColourList == null)
                tmpColourList = new float[VertexCount, 4];
            if (rotatedList == null)
                rotatedList = new float[VertexCount, 3];

            float[,] cached = GetCachedValue(rotate, flipX);
            float rotX = SnapTo(rotate.X, DETAIL, 10);
            float rotY = SnapTo(rotate.Y, DETAIL, 10);
            float rotZ = rotate.Z;
            // On a miss, colourList is not reset, so the lighting below starts from its current
            // values. On a hit, colours are first reset to white.
            if (cached == null)
            {
                for (int i = 0; i < VertexCount; i++)
                {
                    projectedList[i, 0] = (flipX ? -1 : +1) * vertexList[i, 0];
                    projectedList[i, 1] = (rotX >= Math.PI / 2 ? -1 : +1) * vertexList[i, 1];

                    projectedList[i, 2] = vertexList[i, 2];

                    if (rotX != 0) RotateX(i, rotX);
                    if (rotY != 0) RotateY(i, rotY);
                    if (rotZ != 0) RotateZ(i, rotZ);

                    rotatedList[i, 0] = projectedList[i, 0];
                    rotatedList[i, 1] = projectedList[i, 1];
                    rotatedList[i, 2] = projectedList[i, 2];

                    projectedList[i, 0] = translate.X + rotatedList[i, 0];
                    projectedList[i, 1] = translate.Y + rotatedList[i, 1] - translate.Z;
                    // z receives no translation in this overload.
                    projectedList[i, 2] = rotatedList[i, 2];
                }
                UpdateCache(rotate, flipX);
            }
            else
            {
                for (int i = 0; i < VertexCount; i++)
                {
                    colourList[i, 0] = 1;
                    colourList[i, 1] = 1;
                    colourList[i, 2] = 1;
                    colourList[i, 3] = 1;

                    projectedList[i, 0] = translate.X + cached[i, 0];
                    projectedList[i, 1] = translate.Y + cached[i, 1] - translate.Z;
                    projectedList[i, 2] = cached[i, 2];
                }
            }

            if (colourList != null)
            {
                if (texturize)
                {
                    // The light direction is scaled by 200 before the dot product. Any vertex
                    // whose normal has a component of at least 0.005 along the light therefore
                    // reaches the clamp of 1.
                    Vector3D light = TimeManager.Instance.Light.Multiply(200f);
                    Colour ambient = TimeManager.Instance.Ambient;
                    if (vertexNormalList != null && vertexNormalList.Length > 0 && !IgnoreLighting)
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            float lighting = vertexNormalList[i, 0] * light.X + vertexNormalList[i, 1] * light.Y + vertexNormalList[i, 2] * light.Z;
                            if (lighting < 0) lighting *= -1;
                            // The dot product is made positive and clamped to 1, then mapped into
                            // [0.75, 1]. Example: a dot product of 0.4 gives 0.75 + 0.1 = 0.85.
                            if (lighting > 1) lighting = 1;

                            lighting = 0.75f + lighting * 0.25f;

                            {
                                // Each channel becomes ambient*0.125 + colour*lighting*ambient.
                                // Example: ambient 1, colour 1 and lighting 0.85 give 0.975.
                                // Because the result is written back into colourList, it becomes
                                // the input of the next lit call.
                                colourList[i, 0] = ambient.Red * 0.125f + colourList[i, 0] * lighting * ambient.Red;
                                colourList[i, 1] = ambient.Green * 0.125f + colourList[i, 1] * lighting * ambient.Green;
                                colourList[i, 2] = ambient.Blue * 0.125f + colourList[i, 2] * lighting * ambient.Blue;

                                // Height term 0.8 + 0.2*min(1, z/32): z = 16 scales the colour by
                                // 0.9, and z of 32 or more scales it by 1.
                                colourList[i, 0] *= 0.80f + 0.20f * Math.Min(1f, vertexList[i, 2] / 32f);
                                colourList[i, 1] *= 0.80f + 0.20f * Math.Min(1f, vertexList[i, 2] / 32f);
                                colourList[i, 2] *= 0.80f + 0.20f * Math.Min(1f, vertexList[i, 2] / 32f);
                            }
                        }
                    }

                    else
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            tmpColourList[i, 0] = colourList[i, 0];
                            tmpColourList[i, 1] = colourList[i, 1];
                            tmpColourList[i, 2] = colourList[i, 2];
                            tmpColourList[i, 3] = colourList[i, 3];
                        }
                    }

                    // The colour pointer is set only when texturize is true. Otherwise the
                    // colour-array state is left as it was.
                    if (colourList != null) Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                    Gl.glColorPointer(4, Gl.GL_FLOAT, 0, colourList);
                }
            }

            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);
        }

        /// <summary>
        /// Returns the bounds2 array itself.
        /// </summary>
        public Vector3D[] GetBoundingBox()
        {
            return bounds2;
        }

        /// <summary>
        /// Radians are converted to degrees (π/2 becomes 90). The matrix is built on a fresh
        /// identity as translate, then rotate X, Y, Z, so a vertex is rotated about Z first and
        /// translated last. The 16 floats come back in OpenGL column-major order. Push and pop
        /// restore the stack, and the matrix mode stays at MODELVIEW.
        /// </summary>
        public float[] GetTransform(Vector3D rotate, Vector3D translate)
        {
            float rotateX = rotate.X;
            float rotateY = rotate.Y;
            float rotateZ = rotate.Z;

            rotateX = ((rotateX / (float)Math.PI) * 180f);
            rotateY = ((rotateY / (float)Math.PI) * 180f);
            rotateZ = ((rotateZ / (float)Math.PI) * 180f);

            float[] temp = new float[16];

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            Gl.glRotatef(rotateX, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(rotateY, 0.0f, 1.0f, 0.0f);
            Gl.glRotatef(rotateZ, 0.0f, 0.0f, 1.0f);

            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, temp);
            Gl.glPopMatrix();

            return temp;
        }

        /// <summary>
        /// Needs no CPU rotation: x is negated unless flipX is set, which is the opposite sign
        /// convention from the 2D paths, and y is always negated. Lighting goes into tmpColourList.
        /// The matrix is computed, then multiplied onto the current stack inside a push that stays
        /// open until EndRender3D pops it.
        /// </summary>
        public float[] BeginRender3D(float[,] vertexList, Vector3D rotate, Vector3D translate, Camera camera, bool flipX, bool texturize = true)
        {
            if (projectedList == null)
                projectedList = new float[VertexCount, 3];
            if (colourList == null)
                colourList = new float[VertexCount, 4];
            if (tmpColourList == null)
                tmpColourList = new float[VertexCount, 4];

            float rotateX = rotate.X;
            float rotateY = rotate.Y;
            float rotateZ = rotate.Z;

            rotateX = ((rotateX / (float)Math.PI) * 180f);
            rotateY = ((rotateY / (float)Math.PI) * 180f);
            rotateZ = ((rotateZ / (float)Math.PI) * 180f);

            for (int i = 0; i < VertexCount; i++)
            {
                projectedList[i, 0] = (flipX ? 1 : -1) * vertexList[i, 0];
                projectedList[i, 1] = -vertexList[i, 1];
                projectedList[i, 2] = vertexList[i, 2]; 
            }

            if (colourList != null)
            {
                if (texturize)
                {
                    Vector3D light = TimeManager.Instance.Light.Multiply(200f);
                    Colour ambient = TimeManager.Instance.Ambient;
                    if (vertexNormalList != null && vertexNormalList.Length > 0 && !IgnoreLighting)
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            // The negated light vector is normalised. A zero-length light is left
                            // as the zero vector.
                            float x = -light.X;
                            float y = -light.Y;
                            float z = -light.Z;

                            float length = (float)Math.Sqrt((x * x) + (y * y) + (z * z));

                            if (length > 0)
                            {
                                x /= length;
                                y /= length;
                                z /= length;
                            }

                            float lighting = vertexNormalList[i, 0] * x + vertexNormalList[i, 1] * y + vertexNormalList[i, 2] * z;

                            if (lighting < 0) lighting *= -1;
                            if (lighting > 1) lighting = 1;

                            // The final factor depends on height alone: 0.75 + min(1, z/32)*0.25,
                            // so z = 16 gives 0.875 whatever the normal.
                            lighting = 0.75f + Math.Min(1, vertexList[i, 2] / 32) * 0.25f;

                            {
                                tmpColourList[i, 0] = ambient.Red * 0.125f + colourList[i, 0] * lighting * ambient.Red;
                                tmpColourList[i, 1] = ambient.Green * 0.125f + colourList[i, 1] * lighting * ambient.Green;
                                tmpColourList[i, 2] = ambient.Blue * 0.125f + colourList[i, 2] * lighting * ambient.Blue;
                                // Alpha is forced to opaque, unlike BeginRender3DNoUpdate, which
                                // copies alpha from colourList.
                                tmpColourList[i, 3] = 1;
                            }
                        }
                    }

                    else
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            tmpColourList[i, 0] = colourList[i, 0];
                            tmpColourList[i, 1] = colourList[i, 1];
                            tmpColourList[i, 2] = colourList[i, 2];
                            tmpColourList[i, 3] = colourList[i, 3];
                        }
                    }

                    if (colourList != null) Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                    // Pointing at tmpColourList keeps the unlit base colours in colourList for the
                    // next call.
                    Gl.glColorPointer(4, Gl.GL_FLOAT, 0, tmpColourList);
                }
            }

            // This push, load and pop sequence computes matrix from identity without disturbing
            // the caller's stack.
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            Gl.glRotatef(rotateX, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(rotateY, 0.0f, 1.0f, 0.0f);
            Gl.glRotatef(rotateZ, 0.0f, 0.0f, 1.0f);

            Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, matrix);
            Gl.glPopMatrix();

            // This push is left open. Drawing happens under the caller's matrix times matrix, and
            // gmatrix captures that combined result.
            Gl.glPushMatrix();
            Gl.glMultMatrixf(matrix);
            Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, gmatrix);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);

            return matrix;
        }

        /// <summary>
        /// Prepares vertices and colours as BeginRender3D does, with two differences. Lighting uses
        /// the raw dot product with the 200-scaled light, and alpha comes from colourList. The
        /// transform is applied directly to the current matrix inside an open push, without being
        /// read back, so matrix and gmatrix keep their old values. Pair this with EndRender3D.
        /// </summary>
        public void BeginRender3DNoUpdate(float[,] vertexList, Vector3D rotate, Vector3D translate, Camera camera, bool flipX, bool texturize = true)
        {
            if (projectedList == null)
                projectedList = new float[VertexCount, 3];
            if (colourList == null)
                colourList = new float[VertexCount, 4];
            if (tmpColourList == null)
                tmpColourList = new float[VertexCount, 4];

            float rotateX = rotate.X;
            float rotateY = rotate.Y;
            float rotateZ = rotate.Z;

            rotateX = ((rotateX / (float)Math.PI) * 180f);
            rotateY = ((rotateY / (float)Math.PI) * 180f);
            rotateZ = ((rotateZ / (float)Math.PI) * 180f);

            for (int i = 0; i < VertexCount; i++)
            {
                projectedList[i, 0] = (flipX ? 1 : -1) * vertexList[i, 0];
                projectedList[i, 1] = -vertexList[i, 1];
                projectedList[i, 2] = vertexList[i, 2];
            }

            if (colourList != null)
            {
                if (texturize)
                {
                    Vector3D light = TimeManager.Instance.Light.Multiply(200f);
                    Colour ambient = TimeManager.Instance.Ambient;
                    if (vertexNormalList != null && vertexNormalList.Length > 0 && !IgnoreLighting)
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            float lighting = vertexNormalList[i, 0] * light.X + vertexNormalList[i, 1] * light.Y + vertexNormalList[i, 2] * light.Z;

                            if (lighting < 0) lighting *= -1;
                            if (lighting > 1) lighting = 1;

                            lighting = 0.75f + lighting * 0.25f;

                            {
                                tmpColourList[i, 0] = ambient.Red * 0.125f + colourList[i, 0] * lighting * ambient.Red;
                                tmpColourList[i, 1] = ambient.Green * 0.125f + colourList[i, 1] * lighting * ambient.Green;
                                tmpColourList[i, 2] = ambient.Blue * 0.125f + colourList[i, 2] * lighting * ambient.Blue;
                                tmpColourList[i, 3] = colourList[i, 3];
                            }
                        }
                    }

                    else
                    {
                        for (int i = 0; i < colourList.Length / 4; i++)
                        {
                            tmpColourList[i, 0] = colourList[i, 0];
                            tmpColourList[i, 1] = colourList[i, 1];
                            tmpColourList[i, 2] = colourList[i, 2];
                            tmpColourList[i, 3] = colourList[i, 3];
                        }
                    }

                    if (colourList != null) Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                    Gl.glColorPointer(4, Gl.GL_FLOAT, 0, tmpColourList);
                }
            }

            Gl.glPushMatrix();
            Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            Gl.glRotatef(rotateX, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(rotateY, 0.0f, 1.0f, 0.0f);
            Gl.glRotatef(rotateZ, 0.0f, 0.0f, 1.0f);

            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);
        }

        /// <summary>
        /// Flips vertices as the other 3D paths do, draws with a constant opaque black colour and
        /// no colour array, and applies translate and rotation inside an open push. Pair this with
        /// EndRender3DShadow.
        /// </summary>
        public void BeginRender3DShadow(float[,] vertexList, Vector3D rotate, Vector3D translate, Camera camera, bool flipX, bool texturize = true)
        {
            if (projectedList == null)
                projectedList = new float[VertexCount, 3];
            if (colourList == null)
                colourList = new float[VertexCount, 4];
            if (tmpColourList == null)
                tmpColourList = new float[VertexCount, 4];

            float rotateX = rotate.X;
            float rotateY = rotate.Y;
            float rotateZ = rotate.Z;

            rotateX = ((rotateX / (float)Math.PI) * 180f);
            rotateY = ((rotateY / (float)Math.PI) * 180f);
            rotateZ = ((rotateZ / (float)Math.PI) * 180f);

            for (int i = 0; i < VertexCount; i++)
            {
                projectedList[i, 0] = (flipX ? 1 : -1) * vertexList[i, 0];
                projectedList[i, 1] = -vertexList[i, 1];
                projectedList[i, 2] = vertexList[i, 2];
            }

            Gl.glColor4f(0, 0, 0, 1);

            Gl.glPushMatrix();
            Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            Gl.glRotatef(rotateX, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(rotateY, 0.0f, 1.0f, 0.0f);
            Gl.glRotatef(rotateZ, 0.0f, 0.0f, 1.0f);

            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, projectedList);
        }

        /// <summary>
        /// Undoes the state set by BeginShadowRender: white colour, no colour array, blending and
        /// stencil off, and depth test and depth writes back on. The vertex array stays enabled.
        /// </summary>
        public void EndShadowRender()
        {
            Gl.glColor4f(1, 1, 1, 1);
            Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDepthMask(true);
        }

        /// <summary>
        /// The vertex array is disabled only when colourList exists, while the colour array is
        /// always disabled. The pop matches the push left open by BeginRender3D or
        /// BeginRender3DNoUpdate.
        /// </summary>
        public void EndRender3D()
        {
            if (colourList != null)
            {
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
            Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Pops the matrix pushed by BeginRender3DShadow and disables the vertex array.
        /// </summary>
        public void EndRender3DShadow()
        {
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Same client-state teardown as EndRender3D without the matrix pop, matching the 2D
        /// BeginRender calls, which push nothing.
        /// </summary>
        public void EndRender()
        {
            if (colourList != null)
            {
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
            }
            Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
        }

        /// <summary>
        /// Row count of the rectangular array: total elements divided by its three columns.
        /// </summary>
        public int VertexCount
        {
            get
            {
                return vertexList.Length / 3;
            }
        }

        public int FaceNormalCount
        {
            get
            {
                return faceNormalList.Length / 3;
            }
        }

        public int VertexNormalCount
        {
            get
            {
                return vertexNormalList.Length / 3;
            }
        }

        /// <summary>
        /// Colours have four columns (RGBA), so the divisor is 4.
        /// </summary>
        public int ColourCount
        {
            get
            {
                return colourList.Length / 4;
            }
        }

        /// <summary>
        /// Exchanges two coordinate columns of every vertex. Axes are 0 = x, 1 = y, 2 = z. Example:
        /// Swap(1,2) turns (1,2,3) into (1,3,2).
        /// </summary>
        public void Swap(int axis0, int axis1)
        {
            for (int i = 0; i < VertexCount; i++)
            {
                float tmp = vertexList[i, axis0];
                vertexList[i, axis0] = vertexList[i, axis1];
                vertexList[i, axis1] = tmp;
            }
        }

        /// <summary>
        /// Negates one coordinate column, mirroring the frame across the plane of the other two
        /// axes.
        /// </summary>
        public void Flip(int axis)
        {
            for (int i = 0; i < VertexCount; i++)
            {
                vertexList[i, axis] *= -1;
            }
        }

        /// <summary>
        /// min starts at 0, so the vertices move only when some x is negative, and then the
        /// smallest x becomes 0. Example: x values -4 and 2 become 0 and 6, while x values 3 and 5
        /// stay unchanged.
        /// </summary>
        public void RightAlign()
        {
            float min = 0;
            for (int i = 0; i < VertexCount; i++)
            {
                if (vertexList[i, 0] < min)
                {
                    min = vertexList[i, 0];
                }
            }
            for (int i = 0; i < VertexCount; i++)
            {
                vertexList[i, 0] -= min;
            }          
        }

        /// <summary>
        /// Same rule as RightAlign applied to y: the vertices move only when some y is negative,
        /// and then the smallest y becomes 0.
        /// </summary>
        public void TopAlign()
        {

            float min = 0;
            for (int i = 0; i < VertexCount; i++)
            {
                if (vertexList[i, 1] < min)
                {
                    min = vertexList[i, 1];
                }
            }
            for (int i = 0; i < VertexCount; i++)
            {
                vertexList[i, 1] -= min;
            }            
        }

        /// <summary>
        /// Subtracts the mean position from every vertex so that the centroid lands at the origin.
        /// </summary>
        public void Center()
        {
            Vector3D sum = new Vector3D();
            for (int i = 0; i < VertexCount; i++)
            {
                sum.X += vertexList[i, 0];
                sum.Y += vertexList[i, 1];
                sum.Z += vertexList[i, 2];
            }
            sum.X /= VertexCount;
            sum.Y /= VertexCount;
            sum.Z /= VertexCount;
            for (int i = 0; i < VertexCount; i++)
            {
                vertexList[i, 0] -= sum.X;
                vertexList[i, 1] -= sum.Y;
                vertexList[i, 2] -= sum.Z;
            }
        }

        /// <summary>
        /// Returns the mean vertex position without modifying vertexList. This is the same value
        /// Center subtracts.
        /// </summary>
        public Vector3D GetCenter()
        {
            Vector3D sum = new Vector3D();

            for (int i = 0; i < VertexCount; i++)
            {
                sum.X += vertexList[i, 0];
                sum.Y += vertexList[i, 1];
                sum.Z += vertexList[i, 2];
            }

            sum.X /= VertexCount;
            sum.Y /= VertexCount;
            sum.Z /= VertexCount;

            return sum;
        }

        /// <summary>
        /// Writes x, y, z of each normal in order as 4-byte floats in the platform byte order that
        /// BitConverter uses, which makes 12 bytes per normal. LoadNormals reads this layout back.
        /// </summary>
        public void SaveNormals(BinaryWriter norm)
        {
            float[] normArray = new float[vertexNormalList.Length];

            for (int j = 0; j < vertexNormalList.Length / 3; j++)
            {
                normArray[j * 3] = vertexNormalList[j, 0];
                normArray[j * 3 + 1] = vertexNormalList[j, 1];
                normArray[j * 3 + 2] = vertexNormalList[j, 2];
            }

            for (int j = 0; j < normArray.Length; j++)
            {
                byte[] temp = BitConverter.GetBytes(normArray[j]);
                norm.Write(temp);
            }
        }

        /// <summary>
        /// Reads VertexCount * 12 bytes and turns each 4-byte group into a float, then every three
        /// floats into one normal row. Example: 2 vertices give 24 bytes, 6 floats and 2 rows. The
        /// data round-trips only when the saved normal count equals this frame's VertexCount.
        /// </summary>
        public void LoadNormals(BinaryReader norm)
        {
            byte[] bytes = new byte[VertexCount * 3 * 4];
            norm.Read(bytes, 0, VertexCount * 3 * 4);

            float[] normArray = new float[bytes.Length / 4];

            for (int j = 0; j < bytes.Length; j += 4)
            {
                normArray[j / 4] = BitConverter.ToSingle(bytes, j);
            }
            vertexNormalList = new float[VertexCount, 3];

            for (int j = 0; j < (VertexCount * 3); j += 3)
            {
                vertexNormalList[j / 3, 0] = normArray[j];
                vertexNormalList[j / 3, 1] = normArray[j + 1];
                vertexNormalList[j / 3, 2] = normArray[j + 2];
            }
        }

        /// <summary>
        /// Computes one normal per triangle of model.triangleList through the plane of its three
        /// vertices, taken from this frame's vertexList. This must run before
        /// CalculateVertexNormals, which reads faceNormalList.
        /// </summary>
        public void CalculateFaceNormals(AnimatedModel model)
        {
            faceNormalList = new float[model.FaceCount, 3];

            for (int j = 0; j < model.FaceCount; j++)
            {
                int idx0 = model.triangleList[j, 0];
                int idx1 = model.triangleList[j, 1];
                int idx2 = model.triangleList[j, 2];

                Vector3D A = new Vector3D(vertexList[idx0, 0], vertexList[idx0, 1], vertexList[idx0, 2]);
                Vector3D B = new Vector3D(vertexList[idx1, 0], vertexList[idx1, 1], vertexList[idx1, 2]);
                Vector3D C = new Vector3D(vertexList[idx2, 0], vertexList[idx2, 1], vertexList[idx2, 2]);

                Plane plane = new Plane(A, B, C);
                Vector3D normal = plane.Normal;

                faceNormalList[j, 0] = normal.X;
                faceNormalList[j, 1] = normal.Y;
                faceNormalList[j, 2] = normal.Z;
            }
        }

        /// <summary>
        /// For each vertex, every face is scanned (VertexCount × FaceCount checks), the normals of
        /// faces that use the vertex are averaged, and the average is normalised. Example: faces
        /// with normals (0,0,1) and (1,0,0) give (0.5,0,0.5), which normalises to about
        /// (0.707,0,0.707).
        /// </summary>
        public void CalculateVertexNormals(AnimatedModel model)
        {
            vertexNormalList = new float[VertexCount, 3];
            float[] vertexTotal = new float[VertexCount];

            for (int i = 0; i < VertexCount; i++)
            {
                Vector3D normal = new Vector3D(0, 0, 0);
                vertexTotal[i] = 0;
                for (int j = 0; j < model.FaceCount; j++)
                {
                    int idx0 = model.triangleList[j, 0];
                    int idx1 = model.triangleList[j, 1];
                    int idx2 = model.triangleList[j, 2];
                    if (idx0 == i || idx1 == i || idx2 == i)
                    {
                        normal.X += faceNormalList[j, 0];
                        normal.Y += faceNormalList[j, 1];
                        normal.Z += faceNormalList[j, 2];
                        vertexTotal[i] ++;
                    }
                }

                normal.X /= vertexTotal[i];
                normal.Y /= vertexTotal[i];
                normal.Z /= vertexTotal[i];
                normal = normal.Normalize();

                vertexNormalList[i, 0] = normal.X;
                vertexNormalList[i, 1] = normal.Y;
                vertexNormalList[i, 2] = normal.Z;
            }
        }

        /// <summary>
        /// Only the two stored corners go through the matrix. The box is then rebuilt per axis from
        /// their images, so corners that swap order under the transform are put back into min/max
        /// order. Example: images (3,-1,0) and (1,2,5) give min (1,-1,0) and max (3,2,5).
        /// </summary>
        public void TransformBoundingBox(float[] matrix)
        {
            tmpBounds[0] = bounds[0].Multiply(matrix);
            tmpBounds[1] = bounds[1].Multiply(matrix);

            // Resetting to extreme sentinels means the first comparisons always take the first
            // transformed corner.
            bounds[0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            bounds[1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

            if (tmpBounds[0].X < bounds[0].X) bounds[0].X = tmpBounds[0].X;
            if (tmpBounds[0].Y < bounds[0].Y) bounds[0].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z < bounds[0].Z) bounds[0].Z = tmpBounds[0].Z;

            if (tmpBounds[0].X > bounds[1].X) bounds[1].X = tmpBounds[0].X;
            if (tmpBounds[0].Y > bounds[1].Y) bounds[1].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z > bounds[1].Z) bounds[1].Z = tmpBounds[0].Z;

            if (tmpBounds[1].X < bounds[0].X) bounds[0].X = tmpBounds[1].X;
            if (tmpBounds[1].Y < bounds[0].Y) bounds[0].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z < bounds[0].Z) bounds[0].Z = tmpBounds[1].Z;

            if (tmpBounds[1].X > bounds[1].X) bounds[1].X = tmpBounds[1].X;
            if (tmpBounds[1].Y > bounds[1].Y) bounds[1].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z > bounds[1].Z) bounds[1].Z = tmpBounds[1].Z;
        }

        /// <summary>
        /// Same two-corner transform and reorder as TransformBoundingBox, applied to one region's
        /// entry. A region name that is not in rbounds throws KeyNotFoundException.
        /// </summary>
        public void TransformRegionBoundingBox(float[] matrix, string region)
        {
            tmpBounds[0] = rbounds[region][0].Multiply(matrix);
            tmpBounds[1] = rbounds[region][1].Multiply(matrix);

            rbounds[region][0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            rbounds[region][1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

            if (tmpBounds[0].X < rbounds[region][0].X) rbounds[region][0].X = tmpBounds[0].X;
            if (tmpBounds[0].Y < rbounds[region][0].Y) rbounds[region][0].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z < rbounds[region][0].Z) rbounds[region][0].Z = tmpBounds[0].Z;

            if (tmpBounds[0].X > rbounds[region][1].X) rbounds[region][1].X = tmpBounds[0].X;
            if (tmpBounds[0].Y > rbounds[region][1].Y) rbounds[region][1].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z > rbounds[region][1].Z) rbounds[region][1].Z = tmpBounds[0].Z;

            if (tmpBounds[1].X < rbounds[region][0].X) rbounds[region][0].X = tmpBounds[1].X;
            if (tmpBounds[1].Y < rbounds[region][0].Y) rbounds[region][0].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z < rbounds[region][0].Z) rbounds[region][0].Z = tmpBounds[1].Z;

            if (tmpBounds[1].X > rbounds[region][1].X) rbounds[region][1].X = tmpBounds[1].X;
            if (tmpBounds[1].Y > rbounds[region][1].Y) rbounds[region][1].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z > rbounds[region][1].Z) rbounds[region][1].Z = tmpBounds[1].Z;
        }

        /// <summary>
        /// Double-matrix version of the same two-corner transform and reorder, working on sbounds.
        /// </summary>
        public void TransformBoundingBox(double[] matrix)
        {
            tmpBounds[0] = sbounds[0].Multiply(matrix);
            tmpBounds[1] = sbounds[1].Multiply(matrix);

            sbounds[0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            sbounds[1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

            if (tmpBounds[0].X < sbounds[0].X) sbounds[0].X = tmpBounds[0].X;
            if (tmpBounds[0].Y < sbounds[0].Y) sbounds[0].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z < sbounds[0].Z) sbounds[0].Z = tmpBounds[0].Z;

            if (tmpBounds[0].X > sbounds[1].X) sbounds[1].X = tmpBounds[0].X;
            if (tmpBounds[0].Y > sbounds[1].Y) sbounds[1].Y = tmpBounds[0].Y;
            if (tmpBounds[0].Z > sbounds[1].Z) sbounds[1].Z = tmpBounds[0].Z;

            if (tmpBounds[1].X < sbounds[0].X) sbounds[0].X = tmpBounds[1].X;
            if (tmpBounds[1].Y < sbounds[0].Y) sbounds[0].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z < sbounds[0].Z) sbounds[0].Z = tmpBounds[1].Z;

            if (tmpBounds[1].X > sbounds[1].X) sbounds[1].X = tmpBounds[1].X;
            if (tmpBounds[1].Y > sbounds[1].Y) sbounds[1].Y = tmpBounds[1].Y;
            if (tmpBounds[1].Z > sbounds[1].Z) sbounds[1].Z = tmpBounds[1].Z;
        }

        /// <summary>
        /// Takes the min and max over the current projectedList, counting rows by vertexList, then
        /// transforms the box through matrix. It returns the shared bounds array, so the next call
        /// overwrites what a caller holds.
        /// </summary>
        public Vector3D[] GetBoundingBox(float[] matrix)
        {
            bounds[0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            bounds[1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

            for (int i = 0; i < vertexList.Length / 3; i++)
            {
                if (projectedList[i, 0] < bounds[0].X) bounds[0].X = projectedList[i, 0];
                if (projectedList[i, 1] < bounds[0].Y) bounds[0].Y = projectedList[i, 1];
                if (projectedList[i, 2] < bounds[0].Z) bounds[0].Z = projectedList[i, 2];

                if (projectedList[i, 0] > bounds[1].X) bounds[1].X = projectedList[i, 0];
                if (projectedList[i, 1] > bounds[1].Y) bounds[1].Y = projectedList[i, 1];
                if (projectedList[i, 2] > bounds[1].Z) bounds[1].Z = projectedList[i, 2];
            }
            // W is cleared on both corners before the matrix multiply.
            bounds[0].W = 0;
            bounds[1].W = 0;
            TransformBoundingBox(matrix);

            return bounds;
        }

        /// <summary>
        /// For every key in model.region, creates the entry on first use, resets it, and takes min
        /// and max only over vertex indices the region contains. The box is then transformed
        /// through matrix. Entries for keys no longer in model.region stay in rbounds. The returned
        /// dictionary is rbounds itself.
        /// </summary>
        public Dictionary<string, Vector3D[]> GetRegionsBoundingBox(float[] matrix)
        {
            foreach (string key in model.region.Keys)
            {
                if (!rbounds.ContainsKey(key))
                    rbounds.Add(key, new Vector3D[2]);

                rbounds[key][0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
                rbounds[key][1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

                for (int i = 0; i < vertexList.Length / 3; i++)
                {
                    if (model.region[key].Contains(i))
                    {
                        if (projectedList[i, 0] < rbounds[key][0].X) rbounds[key][0].X = projectedList[i, 0];
                        if (projectedList[i, 1] < rbounds[key][0].Y) rbounds[key][0].Y = projectedList[i, 1];
                        if (projectedList[i, 2] < rbounds[key][0].Z) rbounds[key][0].Z = projectedList[i, 2];

                        if (projectedList[i, 0] > rbounds[key][1].X) rbounds[key][1].X = projectedList[i, 0];
                        if (projectedList[i, 1] > rbounds[key][1].Y) rbounds[key][1].Y = projectedList[i, 1];
                        if (projectedList[i, 2] > rbounds[key][1].Z) rbounds[key][1].Z = projectedList[i, 2];
                    }
                }
                rbounds[key][0].W = 0;
                rbounds[key][1].W = 0;
                TransformRegionBoundingBox(matrix, key);
            }
            return rbounds;
        }

        /// <summary>
        /// Same box as the float overload, but counted over projectedList's own rows, without
        /// clearing W, and stored in sbounds.
        /// </summary>
        public Vector3D[] GetBoundingBox(double[] matrix)
        {
            sbounds[0] = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            sbounds[1] = new Vector3D(float.MinValue, float.MinValue, float.MinValue);

            for (int i = 0; i < projectedList.Length / 3; i++)
            {
                if (projectedList[i, 0] < sbounds[0].X) sbounds[0].X = projectedList[i, 0];
                if (projectedList[i, 1] < sbounds[0].Y) sbounds[0].Y = projectedList[i, 1];
                if (projectedList[i, 2] < sbounds[0].Z) sbounds[0].Z = projectedList[i, 2];

                if (projectedList[i, 0] > sbounds[1].X) sbounds[1].X = projectedList[i, 0];
                if (projectedList[i, 1] > sbounds[1].Y) sbounds[1].Y = projectedList[i, 1];
                if (projectedList[i, 2] > sbounds[1].Z) sbounds[1].Z = projectedList[i, 2];
            }

            TransformBoundingBox(matrix);

            return sbounds;
        }
    }
}
