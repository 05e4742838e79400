/*
 * Holds a triangle mesh as flat arrays of positions, colours, texture coordinates, normals and
 * ushort indices, and draws it with OpenGL vertex arrays. CreateFromTriangleList fills the arrays
 * from a list of triangles, then computes face normals followed by vertex normals. Render draws
 * plain coloured triangles. RenderCartoon computes a per-vertex light intensity, looks it up in a
 * 1D texture and adds a thick black outline. RenderShadows redraws the mesh in grey once per
 * light. Every render applies Translate and then Rotate about X, Y and Z inside a matrix push and
 * pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tao.OpenGl;
using Cricket.Utility.Maths;
using Utility.Graphics;
using Resources.Textures;

namespace Resources.Models
{
    /// <summary>
    /// Summary description for Model.
    /// </summary>
    class Model
    {
        #region Variables and Properties
        /// <summary>
        /// used for rotating the object
        /// </summary>
        private Vector3D translate;
        /// <summary>
        /// Offset applied with glTranslatef before the rotations in every render method.
        /// </summary>
        public Vector3D Translate
        {
            get { return translate; }
            set { translate = value; }
        }
        private Vector3D rotate;
        /// <summary>
        /// Angles in degrees for each axis, applied in X, Y, Z order after the translation.
        /// </summary>
        public Vector3D Rotate
        {
            get { return rotate; }
            set { rotate = value; }
        }
        /// <summary>
        /// One row per triangle, holding three indices into vertexList.
        /// </summary>
        private ushort[,] triangleList;
        public int TriangleCount
        {
            // Length of a two-dimensional array counts every element, so dividing by the row width
            // gives the rows: a [10,3] array has Length 30 and holds 10 triangles.
            get { return triangleList.Length / 3; }
        }
        private float[,] vertexList;
        public int VertexCount
        {
            get { return vertexList.Length / 3; }
        }
        protected float[,] faceNormalList;
        public int FaceNormalCount
        {
            get { return faceNormalList.Length / 3; }
        }
        protected float[,] vertexNormalList;
        public int VertexNormalCount
        {
            get { return vertexNormalList.Length / 3; }
        }
        private float[,] colourList;
        public int ColourCount
        {
            // Four floats per colour: red, green, blue and alpha.
            get { return colourList.Length / 4; }
        }
        /// <summary>
        /// Two floats per vertex; RenderCartoon overwrites the first with light intensity and the
        /// second with zero on every call.
        /// </summary>
        private float[,] textureCoordinateList;
        public int TextureCoordinateCount
        {
            get { return textureCoordinateList.Length / 2; }
        }
        private Texture texture;
        public Texture Texture
        {
            get { return texture; }
            set { texture = value; }
        }
        #endregion
        #region Constructors

        public Model() { }
        /// <summary>
        /// The parameterless constructor leaves every array null, so the counts and render methods
        /// need this constructor, or arrays filled some other way, first.
        /// </summary>
        public Model(List<Triangle> list)
        {
            CreateFromTriangleList(list);
        }
        #endregion

        #region Loading

        /// <summary>
        /// used to populate the model from a list of triangles
        /// </summary>
        /// <param name="list">the list of triangles to use</param>
        private void CreateFromTriangleList(List<Triangle> list)
        {
            List<IndexedTriangle> iTriangleList = new List<IndexedTriangle>();
            List<Vector3D> pointList = new List<Vector3D>();
            List<Colour> colourList = new List<Colour>();
            List<TextureCoordinate> textureCoordinateList = new List<TextureCoordinate>();

            //go through this list of triangles and remove those subpoints and stuff
            for (int triangleIndex = 0; triangleIndex < list.Count; triangleIndex++)
            {
                IndexedTriangle newTriangle = new IndexedTriangle();
                for (int pointIndex = 0; pointIndex < 3; pointIndex++)
                {
                    //loop through each of the three points
                    bool exists = false;
                    // Every corner is appended as a new vertex, so vertices are never shared: n
                    // triangles give 3n vertices, and triangle i uses indices 3i, 3i+1 and 3i+2.
                    if (!exists)
                    {
                        //only add it in if it doesn't already exist
                        colourList.Add(list[triangleIndex].Colour[pointIndex]);
                        pointList.Add(list[triangleIndex].Point[pointIndex]);
                        textureCoordinateList.Add(list[triangleIndex].Texture[pointIndex]);
                        newTriangle.Index[pointIndex] = pointList.Count - 1;
                    }
                }
                iTriangleList.Add(newTriangle);
            }
            //init the arrays
            this.triangleList = new ushort[iTriangleList.Count, 3];
            this.vertexList = new float[pointList.Count, 3];
            this.colourList = new float[colourList.Count, 4];
            this.textureCoordinateList = new float[textureCoordinateList.Count, 2];

            //populate the triangle list
            //copy the contents across
            for (int i = 0; i < iTriangleList.Count; i++)
            {
                // Indices are cast to ushort, so they must not exceed 65535, which limits a model
                // to 21845 triangles.
                this.triangleList[i, 0] = (ushort)iTriangleList[i].A;
                this.triangleList[i, 1] = (ushort)iTriangleList[i].B;
                this.triangleList[i, 2] = (ushort)iTriangleList[i].C;
            }
            //copies the points across
            for (int i = 0; i < pointList.Count; i++)
            {
                this.vertexList[i, 0] = pointList[i].X;
                this.vertexList[i, 1] = pointList[i].Y;
                this.vertexList[i, 2] = pointList[i].Z;
            }
            //copies the colours across
            for (int i = 0; i < colourList.Count; i++)
            {
                this.colourList[i, 0] = colourList[i].Red;
                this.colourList[i, 1] = colourList[i].Green;
                this.colourList[i, 2] = colourList[i].Blue;
                this.colourList[i, 3] = colourList[i].Alpha;
            }
            //copies the texture coordinates across
            for (int i = 0; i < textureCoordinateList.Count; i++)
            {
                this.textureCoordinateList[i, 0] = textureCoordinateList[i].U;
                this.textureCoordinateList[i, 1] = textureCoordinateList[i].V;
            }
            // Face normals must be computed first, because vertex normals average them.
            this.CalculateFaceNormals();
            this.CalculateVertexNormals();
        }
        public void CalculateFaceNormals()
        {
            // One normal per triangle, taken from the Plane through its three corners.
            this.faceNormalList = new float[this.TriangleCount, 3];
            for (int i = 0; i < this.TriangleCount; i++)
            {
                int p1 = this.triangleList[i, 0];
                int p2 = this.triangleList[i, 1];
                int p3 = this.triangleList[i, 2];
                Vector3D point1 = new Vector3D(this.vertexList[p1, 0], this.vertexList[p1, 1], this.vertexList[p1, 2]);
                Vector3D point2 = new Vector3D(this.vertexList[p2, 0], this.vertexList[p2, 1], this.vertexList[p2, 2]);
                Vector3D point3 = new Vector3D(this.vertexList[p3, 0], this.vertexList[p3, 1], this.vertexList[p3, 2]);
                Plane p = new Plane(point1, point2, point3);
                this.faceNormalList[i, 0] = p.Normal.X;
                this.faceNormalList[i, 1] = p.Normal.Y;
                this.faceNormalList[i, 2] = p.Normal.Z;
            }
        }
        public void CalculateVertexNormals()
        {
            this.vertexNormalList = new float[this.VertexCount, 3];
            float[] triangleCount = new float[this.VertexCount];
            // For each vertex, sums the normals of every triangle that uses it, divides by that
            // count and normalizes, checking VertexCount times TriangleCount triangles. With the
            // unshared vertices from CreateFromTriangleList, each vertex belongs to one triangle
            // and gets that face's normal. A vertex used by no triangle divides zero by zero.
            for (int vertexIndex = 0; vertexIndex < this.VertexCount; vertexIndex++)
            {
                Vector3D vectorNormal = new Vector3D(0, 0, 0);
                triangleCount[vertexIndex] = 0;
                for (int triangleIndex = 0; triangleIndex < this.TriangleCount; triangleIndex++)
                {
                    int p1 = this.triangleList[triangleIndex, 0];
                    int p2 = this.triangleList[triangleIndex, 1];
                    int p3 = this.triangleList[triangleIndex, 2];
                    if ((p1 == vertexIndex) || (p2 == vertexIndex) || (p3 == vertexIndex))
                    {
                        vectorNormal.X += this.faceNormalList[triangleIndex, 0];
                        vectorNormal.Y += this.faceNormalList[triangleIndex, 1];
                        vectorNormal.Z += this.faceNormalList[triangleIndex, 2];
                        triangleCount[vertexIndex]++;
                    }
                }
                vectorNormal.X /= triangleCount[vertexIndex];
                vectorNormal.Y /= triangleCount[vertexIndex];
                vectorNormal.Z /= triangleCount[vertexIndex];
                vectorNormal = vectorNormal.Normalize();
                this.vertexNormalList[vertexIndex, 0] = vectorNormal.X;
                this.vertexNormalList[vertexIndex, 1] = vectorNormal.Y;
                this.vertexNormalList[vertexIndex, 2] = vectorNormal.Z;
            }
        }
        #endregion
        #region Render
        /// <summary>
        /// Draws with per-vertex colours only; normals and texture coordinates are not used, and
        /// both arrays it enables are disabled again before the pop.
        /// </summary>
        public void Render()
        {
            Gl.glPushMatrix();

                Gl.glTranslatef(translate.X, translate.Y, translate.Z);

                Gl.glRotatef(rotate.X, 1, 0, 0);
                Gl.glRotatef(rotate.Y, 0, 1, 0);
                Gl.glRotatef(rotate.Z, 0, 0, 1);
                Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glColorPointer(4, Gl.GL_FLOAT, 0, this.colourList);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, this.vertexList);
                // Reads TriangleCount * 3 indices from triangleList as unsigned shorts.
                Gl.glDrawElements(Gl.GL_TRIANGLES, this.TriangleCount * 3, Gl.GL_UNSIGNED_SHORT, this.triangleList);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);

            Gl.glPopMatrix();
        }
        /// <summary>
        /// used to render the model using best style shading
        /// </summary>
        /// <param name="lights">the lights used to render the model with</param>
        public void RenderCartoon(List<Utility.Graphics.Light> lights)
        {
            Gl.glPushMatrix();
                //apply transformations
                Gl.glTranslatef(translate.X, translate.Y, translate.Z);
                Gl.glRotatef(rotate.X, 1, 0, 0);
                Gl.glRotatef(rotate.Y, 0, 1, 0);
                Gl.glRotatef(rotate.Z, 0, 0, 1);

                Vector3D point = new Vector3D();
                Vector3D normal = new Vector3D();
                Vector3D light = new Vector3D();
                // Each vertex's intensity is the largest of the clamped dot products between its
                // normal and the direction to each light. It is stored as the u coordinate, so the
                // 1D texture turns brightness into a colour band. For a normal of (0,1,0), a light
                // straight above gives 1, one 60 degrees off gives 0.5, and one below gives 0.
                // Light positions are compared with untransformed vertices, so Translate and
                // Rotate do not change the shading.
                for (int i = 0; i < this.VertexCount; i++)
                {
                    float intensity = 0;

                    textureCoordinateList[i, 0] = 0;
                    textureCoordinateList[i, 1] = 0;
                    for (int j = 0; j < lights.Count; j++)
                    {
                        normal.X = this.vertexNormalList[i, 0];
                        normal.Y = this.vertexNormalList[i, 1];
                        normal.Z = this.vertexNormalList[i, 2];

                        point.X = this.vertexList[i, 0];
                        point.Y = this.vertexList[i, 1];
                        point.Z = this.vertexList[i, 2];

                        light.X = lights[j].Position.X - point.X;
                        light.Y = lights[j].Position.Y - point.Y;
                        light.Z = lights[j].Position.Z - point.Z;
                        light = light.Normalize();

                        float factor = Vector3D.Dot(light, normal);
                        if (factor < 0) {
                            factor = 0;
                        }
                        intensity = factor;

                        if (intensity > 1) intensity = 1;
                        if (intensity > textureCoordinateList[i, 0])
                        {
                            textureCoordinateList[i, 0] = intensity;
                        }
                    }
                }
                Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_FILL);
                Gl.glEnable(Gl.GL_TEXTURE_1D);
                Gl.glActiveTextureARB(Gl.GL_TEXTURE0);
                Gl.glClientActiveTextureARB(Gl.GL_TEXTURE0);
                // Texture must be set before this call; its ID selects the 1D shading ramp.
                Gl.glBindTexture(Gl.GL_TEXTURE_1D, texture.ID);

                Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
                Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, this.textureCoordinateList);
                Gl.glEnableClientState(Gl.GL_COLOR_ARRAY);
                Gl.glColorPointer(4, Gl.GL_FLOAT, 0, this.colourList);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, this.vertexList);
                Gl.glDrawElements(Gl.GL_TRIANGLES, this.TriangleCount * 3, Gl.GL_UNSIGNED_SHORT, this.triangleList);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glDisableClientState(Gl.GL_COLOR_ARRAY);
            
                Gl.glDisable(Gl.GL_TEXTURE_1D);
                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);

                // Outline pass: with front faces chosen for culling, back faces are drawn as
                // 5-pixel black lines, which can show where they extend past the filled front
                // faces when face culling is enabled.
                Gl.glCullFace(Gl.GL_FRONT);
                Gl.glPolygonMode(Gl.GL_BACK, Gl.GL_LINE);
                Gl.glDepthFunc(Gl.GL_LESS);
                Gl.glLineWidth(5);
                Gl.glColor3f(0, 0, 0);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, this.vertexList);
                Gl.glDrawElements(Gl.GL_TRIANGLES, this.TriangleCount * 3, Gl.GL_UNSIGNED_SHORT, this.triangleList);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                // Resets the cull face, colour and back-face fill; the line width is left at 5.
                Gl.glCullFace(Gl.GL_BACK);
                Gl.glDepthFunc(Gl.GL_LESS);
                Gl.glColor3f(1, 1, 1);
                Gl.glPolygonMode(Gl.GL_BACK, Gl.GL_FILL);
            Gl.glPopMatrix();
        }
        /// <summary>
        /// Draws the mesh once per light in dark grey between OpenGL.BeginProjectedShadows, which
        /// receives the light with e and n, and EndProjectedShadows, applying the model's own
        /// translation and rotation inside.
        /// </summary>
        public void RenderShadows(List<Utility.Graphics.Light> l, Vector3D e, Vector3D n)
        {
            for (int i = 0; i < l.Count; i++)
            {
                OpenGL.BeginProjectedShadows(l[i], e, n);
                Gl.glPushMatrix();
                //apply transformations
                Gl.glTranslatef(translate.X, translate.Y, translate.Z);
                Gl.glRotatef(rotate.X, 1, 0, 0);
                Gl.glRotatef(rotate.Y, 0, 1, 0);
                Gl.glRotatef(rotate.Z, 0, 0, 1);

                Gl.glColor3f(0.2F, 0.2F, 0.2F);
                Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, this.vertexList);
                Gl.glDrawElements(Gl.GL_TRIANGLES, this.TriangleCount * 3, Gl.GL_UNSIGNED_SHORT, this.triangleList);
                Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);
                Gl.glPopMatrix();
                OpenGL.EndProjectedShadows();
            }
        }
        #endregion

    }
}
