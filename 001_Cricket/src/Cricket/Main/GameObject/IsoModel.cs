/*
 * Keeps an editable triangle mesh and draws it with immediate-mode OpenGL. LoadJSON, LoadRAW, the
 * .obj/.mtl reader behind the constructors, GenerateDome and AddQuad fill three lists: a vertex
 * list, index arrays in tris, and per-triangle texture coordinates in texCoord, where texCoord[i]
 * belongs to tris[i]. The removal methods drop both entries together. The shape methods then move
 * vertices in place. Render and RenderShadow copy the vertices into the transform and project
 * working lists, compute per-vertex colours, and emit one triangle per tris entry inside a pushed
 * matrix built from the stored scale, translation and rotation. Quads built by AddQuad must go
 * through Triangulate first, because drawing reads only the first three indices of each entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cricket.Utility.Maths;
using Resources.Textures;
using Utility.Graphics;
using Tao.OpenGl;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using Resources.Logs;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Mesh container whose lists are public or exposed through properties, so callers can replace
    /// or edit them directly. Whoever changes tris must keep texCoord aligned with it, since
    /// textured drawing reads texCoord[i] for every triangle i.
    /// </summary>
    public class IsoModel
    {
        /// <summary>
        /// Working copy of vertex, rebuilt at the start of each Render and RenderShadow. In Render
        /// it is scaled and rotated about its centroid and then used for light distances and the
        /// GetTransformed* helpers.
        /// </summary>
        public List<Vector3D> transform;
        /// <summary>
        /// Positions handed to glVertex3f. Render fills it with the vertex objects themselves,
        /// while RenderShadow fills it with copies of transform.
        /// </summary>
        public List<Vector3D> project;
        /// <summary>
        /// Snapshot written by Backup and read by Restore. Depth lighting also uses it as the
        /// reference distance of each vertex from the centre.
        /// </summary>
        public List<Vector3D> originalVertex;
        
        /// <summary>
        /// Editable positions. Most methods mutate these Vector3D objects in place, so every list
        /// holding the same objects sees each change.
        /// </summary>
        private List<Vector3D> vertex;
        /// <summary>
        /// One coordinate array per triangle, parallel to tris. Arrays have three entries from the
        /// loaders and Triangulate, and four from AddQuad.
        /// </summary>
        private List<Vector2D[]> texCoord;
        /// <summary>
        /// Resized in Render and RenderShadow to one entry per triangle, with each entry a fresh
        /// zero vector.
        /// </summary>
        private List<Vector3D> midPoint;
        /// <summary>
        /// Per-vertex colour sent to glColor4f. Render rebuilds it from lights, depth lighting or
        /// the Strip path.
        /// </summary>
        private List<Colour> colour;
        /// <summary>
        /// Per-vertex colour that depth lighting scales by brightness. It is padded with default
        /// Colour values up to the vertex count.
        /// </summary>
        public List<Colour> baseColour;
        /// <summary>
        /// Each entry indexes into vertex. Loaders produce three indices per entry, while AddQuad
        /// produces four, which only Triangulate consumes correctly.
        /// </summary>
        private List<int[]> tris;
        /// <summary>
        /// Per-vertex number of colours summed during depth-light smoothing, used as the divisor
        /// for the average.
        /// </summary>
        private List<int> vcount = new List<int>();
        /// <summary>
        /// Accumulator for the depth-light smoothing pass. It is grown or zeroed before each use.
        /// </summary>
        private List<Colour> tcolour = new List<Colour>();

        /// <summary>
        /// Left null by the constructors. Render and RenderShadow skip both the CPU scaling and
        /// glScaled while it is null.
        /// </summary>
        private Vector3D scale;
        /// <summary>
        /// Read as angles by RotateX/Y/Z on transform and by glRotatef when drawing. A zero
        /// component skips that axis in the CPU step.
        /// </summary>
        private Vector3D rotate;
        /// <summary>
        /// Overwritten from the x, y, z arguments on every Render and RenderShadow call, so setting
        /// Translation beforehand has no lasting effect.
        /// </summary>
        private Vector3D translate;

        /// <summary>
        /// A null texture selects the untextured, distance-shaded branch in Render, and makes the
        /// Strip branch draw nothing.
        /// </summary>
        private Texture texture;
        /// <summary>
        /// Set only by GetDimensions and read by Project's perspective clamp, so GetDimensions must
        /// run first.
        /// </summary>
        private Vector3D dimension;

        /// <summary>
        /// Shared by all instances. It is created once by CreateDefaultLight with a single white
        /// colour.
        /// </summary>
        public static List<Colour> defaultLightColour;


        /// <summary>
        /// Backing field of Strip. When true, Render uses the time-of-day texture lookup instead of
        /// texCoord.
        /// </summary>
        public bool _strip;

        /// <summary>
        /// Welds triangle corners for indexed drawing. Each corner's position and UV pair is looked
        /// up among the pairs already collected, matching within 0.00001 per component, and is
        /// appended only if new. Every tris entry is then rewritten to point into the returned
        /// arrays, so afterwards tris no longer indexes vertex. For example, two triangles sharing
        /// an edge with equal UVs yield four entries, not six. texCoord must have at least as many
        /// entries as tris. The linear search makes the cost quadratic in the number of corners.
        /// </summary>
        public void GetCoords(ref Vector2D[] tex, ref Vector3D[] vert)
        {
            List<Vector3D> nVert = new List<Vector3D>();
            List<Vector2D> nTex = new List<Vector2D>();


            for (int i = 0; i < tris.Count;i++ )
			{
                for (int j = 0; j < 3; j++)
                {
                    int vN = tris[i][j];

                    //Check to see if there are previous ones in the new arrays
                    int index = -1;

                    // A match needs both the position and the UV to agree, so a seam vertex with
                    // two different UVs stays as two entries.
                    for (int k = 0; k < nVert.Count; k++)
                    {
                        if (Math.Abs(nVert[k].X - vertex[vN].X) < 0.00001f &&
                            Math.Abs(nVert[k].Y - vertex[vN].Y) < 0.00001f &&
                            Math.Abs(nVert[k].Z - vertex[vN].Z) < 0.00001f &&
                            Math.Abs(nTex[k].X - texCoord[i][j].X) < 0.00001f &&
                            Math.Abs(nTex[k].Y - texCoord[i][j].Y) < 0.00001f )
                        {
                            index = k;
                            break;
                        }
                    }

                    //Match not found
                    if (index == -1)
                    {
                        nVert.Add(vertex[vN]);
                        nTex.Add(texCoord[i][j]);
                        index = nVert.Count - 1;
                    }


                    // Rewrites the live index array, so GetCoords must not be called twice on the
                    // same model.
                    tris[i][j] = index;
                }
            }

            // The ref arguments are replaced with new arrays, so whatever the caller passed in is
            // discarded.
            tex = nTex.ToArray();
            vert = nVert.ToArray();
        }

        /// <summary>
        /// Checks if two bounding boxes intersect
        /// </summary>
        public static bool Intersects(Vector3D[] b1, Vector3D[] b2)
        {
            // Index 0 is the minimum corner and index 1 the maximum corner, as built by
            // GetBoundingBox and GetTransformedBounds. The strict comparisons make boxes that only
            // touch count as intersecting: X ranges [0,2] and [2,5] give true.
            return !(b1[0].X > b2[1].X ||
                b1[1].X < b2[0].X ||
                b1[0].Y > b2[1].Y ||
                b1[1].Y < b2[0].Y ||
                b1[0].Z > b2[1].Z ||
                b1[1].Z < b2[0].Z);
        }

        /// <summary>
        /// Shared result array that GetBoundingBox refills on each call. A caller keeping the
        /// returned array sees it change on the next call.
        /// </summary>
        public Vector3D[] bounds = new Vector3D[2];

        /// <summary>
        /// Function to return the relative closest point distances between
        /// the model's vertices and the provided point.
        /// </summary>
        public float[] GetClosestDistance(Vector3D center, float z)
        {
            // Each component starts at float.MaxValue, so if no vertex passes the Z filter the
            // caller gets MaxValue for both.
            float[] distance;
            distance = new float[] { float.MaxValue, float.MaxValue };

            for (int i = 0; i < vertex.Count; i++)
            {
                // Only vertices at or below height z count. The X and Y minima are tracked
                // separately and may come from different vertices: points (1,9) and (8,2) around
                // the origin give (1,2).
                if(vertex[i].Z<=z)
                {
                    Vector3D d = vertex[i].Sub(center);

                    if (Math.Abs(d.X) < distance[0])
                    {
                        distance[0] = Math.Abs(d.X);
                    }
                    if (Math.Abs(d.Y) < distance[1])
                    {
                        distance[1] = Math.Abs(d.Y);
                    }
                }
            }

            return distance;
        }

        /// <summary>
        /// Expands model by moving vertices(vectors) from center
        /// by a set distance.
        /// </summary>
        public void Expand(Vector3D center, float radiusW, float radiusH)
        {
            

            // Pushes each vertex outward in the XY plane along its direction from center. The X
            // part of the unit direction is scaled by radiusW and the Y part by radiusH. For
            // example, vertex (3,4) with center at the origin and both radii 1 has direction
            // (0.6,0.8) and moves to (3.6,4.8).
            for (int i = 0; i < vertex.Count; i++)
            {
                Vector3D v =  vertex[i].Sub(center);
                // Zeroing Z keeps the push horizontal, so the vertex's height does not change.
                v.Z = 0;
                v = v.Normalize();
                v.X *= radiusW;
                v.Y *= radiusH;
                // The vertex is replaced with the result of Add rather than edited in place.
                vertex[i] =  vertex[i].Add(v);
            }

        }

        /// <summary>
        /// Deletes triangles whose centroid lies inside the ellipse with half-axes radiusW and
        /// radiusH around center, ignoring Z. For example, a centroid offset of (3,0) with radiusW
        /// 4 gives r = 0.5625 and is removed. Vertices are left in place, and the matching
        /// texCoord entry is removed as well.
        /// </summary>
        public void RemoveCenter(Vector3D center, float radiusW, float radiusH)
        {
            // Walks backwards so that RemoveAt only shifts entries that have already been visited.
            for (int i = tris.Count - 1; i >= 0; i--)
            {
                int v1 = tris[i][0];
                int v2 = tris[i][1];
                int v3 = tris[i][2];

                Vector3D m = vertex[v1].Add(vertex[v2]).Add(vertex[v3]);
                m = m.Multiply(1.0f / 3.0f);

                m = m.Sub(center);
                float r = 
                ((m.X*m.X) / (radiusW*radiusW)) 
                + ((m.Y * m.Y) /(radiusH*radiusH));

                // The value r is the squared normalised distance. A centroid exactly on the
                // ellipse (r == 1) is removed as well.
                if ( r <= 1)
                {
                    tris.RemoveAt(i);
                    // The guard lets untextured meshes, whose texCoord is empty or shorter, go
                    // through the same removal.
                    if (i < texCoord.Count) texCoord.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes only triangles lying entirely at or below threshold. Triangles that cross it are
        /// kept. As in RemoveCenter, texCoord entries are removed with them.
        /// </summary>
        public void RemoveGround(float threshold)
        {
            // Iterates backwards for the same index-shifting reason as RemoveCenter.
            for (int i = tris.Count - 1; i >= 0; i--)
            {
                int v1 = tris[i][0];
                int v2 = tris[i][1];
                int v3 = tris[i][2];

                float z1 = vertex[v1].Z;
                float z2 = vertex[v2].Z;
                float z3 = vertex[v3].Z;

                // With threshold 0 after Ground, a triangle with Z values 0, 0 and 0.1 is kept,
                // because one corner is above the threshold.
                if ( z1 <= threshold &&
                    z2 <= threshold &&
                    z3 <= threshold)
                {
                    tris.RemoveAt(i);
                    if (i < texCoord.Count) texCoord.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Builds an empty model with all lists allocated. scale stays null, so no scaling is
        /// applied until Scaling is set.
        /// </summary>
        public IsoModel()
        {
            

            originalVertex = new List<Vector3D>();
            this.vertex = new List<Vector3D>();
            this.transform = new List<Vector3D>();
            this.texCoord = new List<Vector2D[]>();
            this.project = new List<Vector3D>();
            this.midPoint = new List<Vector3D>();
            this.colour = new List<Colour>();
            this.baseColour = new List<Colour>();
            this.tris = new List<int[]>();

            rotate = new Vector3D();
            translate = new Vector3D();

            this.texture = null;
        }

        /// <summary>
        /// With no argument, shifts every vertex so the lowest Z becomes 0: Z values 2 and 5 become
        /// 0 and 3. With an argument, subtracts that value instead. An empty mesh is left
        /// unchanged.
        /// </summary>
        public void Ground(float? z = null)
        {
            if (z == null)
            {
                float min = float.MaxValue;

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    if (this.vertex[i].Z < min)
                    {
                        min = this.vertex[i].Z;
                    }
                }

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    // Edits the shared Vector3D objects in place, so lists such as project that
                    // hold the same objects move too.
                    this.vertex[i].Z -= min;
                }
            }
            else
            {
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.vertex[i].Z -= z.Value;
                }
            }
        }

        /// <summary>
        /// Setting Strip to true switches Render to the time-of-day texture path. GenerateDome sets
        /// it itself.
        /// </summary>
        public bool Strip
        {
            get
            {
                return this._strip;
            }
            set
            {
                this._strip = value;
            }
        }

        /// <summary>
        /// Line scanner over a JSON-like file rather than a real JSON parser. After a line
        /// containing "values" it skips one line, then reads comma-separated floats in groups of
        /// three until a line containing "]". It does the same for "indices", where each triple
        /// goes to AddPolygon. It produces no texture coordinates and appends to the existing
        /// vertex list, so the indices are only right on an empty model. The mesh is grounded at
        /// the end.
        /// </summary>
        public void LoadJSON(string filename)
        {
            StreamReader r = new StreamReader(filename);

            while (!r.EndOfStream)
            {
                string line = r.ReadLine();

                // The opening bracket is expected on the line after the key, which is why one line
                // is skipped before the numbers are read.
                if (line.IndexOf("\"values\"") != -1)
                {
                    r.ReadLine();
                    line = r.ReadLine();

                    while (line.IndexOf("]") == -1)
                    {
                        string[] values = line.Split(',');
                        for (int i = 0; i < values.Length; i += 3)
                        {
                            // A group that is cut short is dropped. For example, "1,2,3,4," splits
                            // into five parts and only (1,2,3) is kept; a triple split across two
                            // lines is lost.
                            if (i + 2 >= values.Length)
                                break;
                            vertex.Add(new Vector3D(
                                float.Parse(values[i], CultureInfo.InvariantCulture),
                                float.Parse(values[i + 1], CultureInfo.InvariantCulture),
                                float.Parse(values[i + 2], CultureInfo.InvariantCulture)));
                        }

                        line = r.ReadLine();
                    }
                }

                // Tested on the current line, which after a values block is the "]" line that
                // ended it.
                if(line.IndexOf("\"indices\"")!=-1)
                {
                    r.ReadLine();
                    line = r.ReadLine();

                    while (line.IndexOf("]") == -1)
                    {
                        string[] values = line.Split(',');
                        
                        for (int i = 0; i < values.Length; i += 3)
                        {
                            if (i + 2 >= values.Length)
                                break;
                            // AddPolygon returns an existing index for a triangle that uses the
                            // same three vertices in any order, so repeated faces are stored once.
                            AddPolygon(new int[] { 
                                int.Parse(values[i]),
                                int.Parse(values[i+1]),
                                int.Parse(values[i+2])});
                                

                        }

                        line = r.ReadLine();
                    }
                }

            }

            r.Close();

            // Grounding sets the lowest vertex at Z = 0 before the model is used.
            this.Ground();
        }

        /// <summary>
        /// Reads a plain text mesh. Line one is the texture path. Then comes a count followed by
        /// "x;y;z" vertex lines, a count followed by "u;v" lines, and a count followed by "a;b;c"
        /// triangle lines. Each triangle index is used for both the vertex and the UV list, so both
        /// lists must be indexed the same way. When both src and tgt are given, the texture path
        /// has src replaced with tgt. The mesh is grounded before the texture is created with
        /// mipmaps.
        /// </summary>
        public void LoadRAW(string filename, string src=null, string tgt=null)
        {
            StreamReader r = new StreamReader(filename);

            //Texture
            string texturePath = r.ReadLine();

            if (src != null && tgt != null)
            {
                texturePath = texturePath.Replace(src, tgt);
            }
            // The counts must match the number of lines that follow. Parsing reads exactly that
            // many lines and throws on malformed numbers.
            int count = int.Parse(r.ReadLine());

            for (int i = 0; i < count; i++)
            {
                string line = r.ReadLine();
                string[] coord = line.Split(';');


                vertex.Add(new Vector3D(
                    float.Parse(coord[0], CultureInfo.InvariantCulture),
                    float.Parse(coord[1], CultureInfo.InvariantCulture),
                    float.Parse(coord[2], CultureInfo.InvariantCulture)
                    ));
            }

            count = int.Parse(r.ReadLine());

            List<Vector2D> tc = new List<Vector2D>();
            // texCoord is replaced while vertex and tris are appended to, so this loader expects a
            // fresh model.
            texCoord = new List<Vector2D[]>();

            for (int i = 0; i < count; i++)
            {
                string line = r.ReadLine();
                string[] coord = line.Split(';');
                tc.Add(new Vector2D(
                    float.Parse(coord[0], CultureInfo.InvariantCulture),
                    float.Parse(coord[1], CultureInfo.InvariantCulture)
                    ));
            }

            count = int.Parse(r.ReadLine());

            for (int i = 0; i < count; i++)
            {
                string line = r.ReadLine();
                string[] tri = line.Split(';');

                int v1 = int.Parse(tri[0]);
                int v2 = int.Parse(tri[1]);
                int v3 = int.Parse(tri[2]);
				
				// Triangles are added directly here, without AddPolygon's duplicate check, so
				// texCoord stays one-to-one with tris.
				tris.Add(new int[3] { v1, v2, v3 });

                // Per-corner UVs are copied out of the shared list, giving each triangle its own
                // array as Render expects.
                texCoord.Add(new Vector2D[3] 
                { tc[v1], tc[v2], tc[v3] });
            }

            // Grounding before texture creation means a bad texture path fails only after the
            // geometry has been loaded.
            this.Ground();

            // Assigned through the Texture property; the new texture replaces any previous one.
            this.Texture = new Texture(texturePath, new TextureDescription()
            {
                BuildMipMaps = true
            });
            
            r.Close();
        }
        /// <summary>
        /// Loads an .obj file without a material atlas, so the raw UVs are kept.
        /// </summary>
        public IsoModel(string filename)
        {
            this.Load(filename, null);
        }

        /// <summary>
        /// Loads an .obj file together with an .mtl file, so the UVs are remapped into the tiles of
        /// the atlas layout that Compile produces.
        /// </summary>
        public IsoModel(string filename, string mFilename)
        {
            this.Load(filename, mFilename);
        }

        /// <summary>
        /// Lazily creates a single white light. Later calls leave the existing list untouched.
        /// </summary>
        public static void CreateDefaultLight()
        {
            if (defaultLightColour == null)
            {
                defaultLightColour = new List<Colour>();
                defaultLightColour.Add(new Colour(1, 1, 1, 1));
            }
        }

        /// <summary>
        /// Replaces vertex with deep copies of the backup, so later edits leave the backup intact.
        /// Because the list object is new, anyone holding the old Vertex list no longer sees the
        /// model.
        /// </summary>
        public void Restore()
        {
            this.vertex = new List<Vector3D>();

            for (int i = 0; i < this.originalVertex.Count; i++)
            {
                this.vertex.Add(this.originalVertex[i].Copy());
            }
        }

        /// <summary>
        /// Deep-copies the current vertices, so in-place edits after this call do not reach the
        /// snapshot.
        /// </summary>
        public void Backup()
        {
            originalVertex = new List<Vector3D>();

            for (int i = 0; i < this.vertex.Count; i++)
            {
                this.originalVertex.Add(this.vertex[i].Copy());
            }
        }

        /// <summary>
        /// Builds a dome in spherical coordinates. Y is the angle from the +Z pole, running from 0
        /// to 90−fPhi, and X is the azimuth, from 0 to 360−fTheta. Each cell gets two triangles.
        /// With fTheta = fPhi = 30, Y takes 0, 30 and 60 and X takes twelve values, giving 36
        /// cells. AddVertex with epsilon 0.001 merges shared corners, and all corners at Y = 0
        /// collapse into the pole. The step sizes are truncated to int in the loop increments.
        /// </summary>
        public void GenerateDome( float fTheta, float fPhi, float fRadius)
        {
            // Degrees-to-radians factor, because Math.Sin and Math.Cos take radians.
            const float DEG_TO_RAD = 0.017453292f;

            int X, Y;

            int iIndex = 0;

            // Marks the model for Render's Strip path, which colours the dome by height and time
            // rather than by texCoord.
            Strip = true;

            // Calculate the maximum size of the vertex buffer before the creation
            // of the sphere. This is done in order to speed up the insertion of
            // a vertex inside the buffer
            int vertexCount = ((int)((double)(90f - fPhi) / (int)fPhi) + 1) * ((int)((double)(360f - fTheta) / (int)fTheta) + 1) * 4;

            // Vertex buffer corresponding to a partial sphere (for the symetry)
            float[] vertices = new float[vertexCount * 3];

            // The <= bound includes the last band, whose upper edge at Y + fPhi reaches 90
            // degrees, the horizon.
            for (Y = 0; Y <= 90f - fPhi; Y += (int)fPhi)
            {
                for (X = 0; X <= 360f - fTheta; X += (int)fTheta)
                {
                    // Computation of future vertices

                    vertices[iIndex * 3] = fRadius * (float)Math.Sin(Y * DEG_TO_RAD) * (float)Math.Cos(DEG_TO_RAD * X);
                    vertices[iIndex * 3 + 1] = fRadius * (float)Math.Sin(Y * DEG_TO_RAD) * (float)Math.Sin(DEG_TO_RAD * X);
                    vertices[iIndex * 3 + 2] = fRadius * (float)Math.Cos(Y * DEG_TO_RAD);
                    // Returns the index of an existing vertex within 0.001 of the point, so a
                    // neighbouring cell that computes the same corner reuses it.
                    int v1 = AddVertex(new Vector3D(
                        vertices[iIndex * 3],
                        vertices[iIndex * 3+1],
                        vertices[iIndex * 3+2]
                        ), 0.001f);
                        iIndex++;
                    
                    vertices[iIndex * 3] = fRadius * (float)Math.Sin((Y + fPhi) * DEG_TO_RAD) * (float)Math.Cos(X * DEG_TO_RAD);
                    vertices[iIndex * 3 + 1] = fRadius * (float)Math.Sin((Y + fPhi) * DEG_TO_RAD) * (float)Math.Sin(X * DEG_TO_RAD);
                    vertices[iIndex * 3 + 2] = fRadius * (float)Math.Cos((Y + fPhi) * DEG_TO_RAD);
                    int v2 = AddVertex(new Vector3D(
                        vertices[iIndex * 3],
                        vertices[iIndex * 3+1],
                        vertices[iIndex * 3+2]
                        ), 0.001f);
                        iIndex++;

                    vertices[iIndex * 3] = fRadius * (float)Math.Sin(DEG_TO_RAD * Y) * (float)Math.Cos(DEG_TO_RAD * (X + fTheta));
                    vertices[iIndex * 3 + 1] = fRadius * (float)Math.Sin(DEG_TO_RAD * Y) * (float)Math.Sin(DEG_TO_RAD * (X + fTheta));
                    vertices[iIndex * 3 + 2] = fRadius * (float)Math.Cos(DEG_TO_RAD * Y);
                    int v3 = AddVertex(new Vector3D(
                        vertices[iIndex * 3],
                        vertices[iIndex * 3+1],
                        vertices[iIndex * 3+2]
                        ), 0.001f);
                        iIndex++;

                    // First triangle of the cell: lower-left, upper-left, lower-right in (Y, X)
                    // terms.
                    AddPolygon(new int[3] { v1, v2, v3 });
                    if (Y > -90 && Y < 90)
                    {
                        vertices[iIndex * 3] = fRadius * (float)Math.Sin((Y + fPhi) * DEG_TO_RAD) * (float)Math.Cos(DEG_TO_RAD * (X + fTheta));
                        vertices[iIndex * 3 + 1] = fRadius * (float)Math.Sin((Y + fPhi) * DEG_TO_RAD) * (float)Math.Sin(DEG_TO_RAD * (X + fTheta));
                        vertices[iIndex * 3 + 2] = fRadius * (float)Math.Cos((Y + fPhi) * DEG_TO_RAD);
                        int v4 = AddVertex(new Vector3D(
                        vertices[iIndex * 3],
                        vertices[iIndex * 3+1],
                        vertices[iIndex * 3+2]
                        ), 0.001f);
                        // Second triangle, sharing the v2–v3 diagonal. Duplicates are skipped by
                        // AddPolygon.
                        AddPolygon(new int[3] { v2, v3, v4 });
                        iIndex++;

                    }

                    
                }
            }
        }

        /// <summary>
        /// Builds a texture atlas bitmap from an .mtl file. For each "newmtl" name it reads the
        /// image path from the line twelve lines further on, with the "map_Kd " prefix removed.
        /// Each image is drawn into a 64×64 tile, filling a dim×dim grid row by row. The result is
        /// saved next to the .mtl with a .bmp extension. Load uses the same grid rules to remap
        /// UVs, so the two must stay in step.
        /// </summary>
        public void Compile(string mFilename)
        {
            Dictionary<string, string> MtlSrc =
                new Dictionary<string, string>();

            Dictionary<string, int> ProcessedMtlSrc =
                new Dictionary<string, int>();
            int dim = 0;

            if (mFilename != null && mFilename.EndsWith(".mtl"))
            {
                StreamReader r = new StreamReader(mFilename);

                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();
                    if (line.StartsWith("newmtl"))
                    {
                        // The material name is whatever follows "newmtl ", trimmed. A repeated
                        // name throws on Dictionary.Add.
                        string key = line.Remove(0, "newmtl ".Length).Trim();

                        // Assumes a fixed layout: the map_Kd line is the twelfth line after
                        // newmtl.
                        for (int i = 0; i < 12; i++)
                        {
                            line = r.ReadLine();
                        }

                        string value = line.Remove(0, "map_Kd ".Length).Trim();
                        MtlSrc.Add(key, value);
                    }
                }

                r.Close();

                // Grid side length: 5 materials give ceil(sqrt 5) = 3, so 3 × 3 tiles.
                dim = (int)Math.Ceiling(Math.Sqrt(MtlSrc.Count));

                int x = 0;
                int y = 0;

                // Candidate power-of-two widths. The loop below never picks 2048.
                int[] sizes = new int[] { 64, 128, 256, 512, 1024, 2048 };
                int width = dim * 64;

                // Rounds the width up to the next size below 2048. Three tiles give 192, which
                // becomes 256. Four or more tiles per row (256 and up) stay at the raw value
                // unless it is below 1024, so 17 tiles per row stay at 1088.
                for (int i = 0; i < sizes.Length - 1; i++)
                {
                    if (width < sizes[i])
                    {
                        width = sizes[i];
                        break;
                    }
                }

                // Square bitmap; tiles beyond dim × 64 are left unfilled.
                Bitmap bmp = new Bitmap(width, width, PixelFormat.Format24bppRgb);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp);

                foreach (string mat in MtlSrc.Keys)
                {
                    Bitmap map = new Bitmap(MtlSrc[mat]);

                    graphics.DrawImage(
                        map, x * 64, y * 64, 64, 64);

                    // Tile index in row-major order: x + y × dim. For dim 3, the fifth material is
                    // at (1,1), index 4.
                    ProcessedMtlSrc.Add(mat, x + y * dim);

                    x++;

                    if (x >= dim)
                    {
                        x = 0;
                        y++;
                    }
                }

                // Replaces the last three characters, so "a.mtl" becomes "a.bmp".
                bmp.Save(mFilename.Remove(mFilename.Length - 3) + "bmp");
                graphics.Dispose();
                bmp.Dispose();
            }
        }

        /// <summary>
        /// Resets every list, then works out each material's tile index and atlas width exactly as
        /// Compile does, without drawing anything. It then reads an .obj file with a fixed section
        /// order per group: a "g" line, vertex lines up to a "#" line, "vt" lines up to a "#" line,
        /// then a group block until a line containing " faces". Files not ending in .obj only log
        /// the message. The texture is left null for the caller to set.
        /// </summary>
        private void Load( string filename, string mFilename)
        {
            // Everything is reset, so loading replaces any previous mesh, including its texture.
            vertex = new List<Vector3D>();
            transform = new List<Vector3D>();
            texCoord = new List<Vector2D[]>();
            project = new List<Vector3D>();
            midPoint = new List<Vector3D>();
            colour = new List<Colour>();
            baseColour = new List<Colour>();
            tris = new List<int[]>();

            rotate = new Vector3D();
            translate = new Vector3D();

            texture = null;


            Dictionary<string, string> MtlSrc =
                new Dictionary<string, string>();

            Dictionary<string, int> ProcessedMtlSrc =
                new Dictionary<string, int>();
            int dim = 0;
            int width = 0;
            //Process MTL file for texture sources
            

            if (mFilename != null && mFilename.EndsWith(".mtl"))
            {
                // Same scan as Compile: the image path is taken from twelve lines after each
                // newmtl.
                StreamReader r = new StreamReader(mFilename);

                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();
                    if (line.StartsWith("newmtl"))
                    {
                        string key = line.Remove(0, "newmtl ".Length).Trim();

                        for (int i = 0; i < 12; i++)
                        {
                            line = r.ReadLine();
                        }

                        string value = line.Remove(0, "map_Kd ".Length).Trim();
                        MtlSrc.Add(key, value);
                    }
                }

                r.Close();

                // Without an .mtl file, dim and width stay 0 and ProcessedMtlSrc is empty, so the
                // atlas remapping below is never reached.
                dim = (int)Math.Ceiling(Math.Sqrt(MtlSrc.Count));

                int x = 0;
                int y = 0;

                int[] sizes = new int[] { 64, 128, 256, 512, 1024, 2048 };
                width = dim * 64;

                for (int i = 0; i < sizes.Length - 1; i++)
                {
                    if (width < sizes[i])
                    {
                        width = sizes[i];
                        break;
                    }
                }

                // Must list materials in the same Dictionary key order as Compile so the tile
                // indices match the saved bitmap.
                foreach (string mat in MtlSrc.Keys)
                {
                    ProcessedMtlSrc.Add(mat, x + y * dim);

                    x++;

                    if (x >= dim)
                    {
                        x = 0;
                        y++;
                    }
                }
            }

            {

                // Fraction of the atlas one 64-pixel tile covers: 64/256 = 0.25. Without an .mtl
                // file this is infinite, but it goes unused.
                float sizeScale = 64.0f / (float)width;

                // One flag per UV read, so each UV is moved into its tile only once even when
                // several faces share it.
                List<bool> textureProcessed = new List<bool>();

                // Maps the running count of UVs read to their position in tex.
                Dictionary<int, int> tmpTexIndex = new Dictionary<int, int>();
                {
                    // Only .obj files are parsed. Any other extension leaves an empty model.
                    if (filename.EndsWith(".obj"))
                    {
                        StreamReader r = new StreamReader(filename);

                        List<float[]> vert = new List<float[]>();
                        List<float[]> tex = new List<float[]>();

                        List<int[]> list_tris = new List<int[]>();
                        List<int[]> list_texTri = new List<int[]>();

                        int texCount = 0;
                        while (!r.EndOfStream)
                        {
                            string line = "";

                            //Search for group
                            while (line != null && !line.Equals("g"))
                            {
                                // Skips ahead to a line that is exactly "g". If the end of the
                                // file is reached, the outer loop stops.
                                line = r.ReadLine();
                            }

                            if (line == null)
                                break;

                            // The first line starting with "v" begins the vertex block.
                            while (line != null && !line.StartsWith("v"))
                            {
                                line = r.ReadLine();
                            }

                            if (line == null)
                                break;

                            // Number of vertices read before this group, kept as the base for the
                            // group.
                            int vertCount = vert.Count;

                            // Vertex lines run until a "#" line.
                            while (!line.StartsWith("#"))
                            {
                                // Drops the first three characters, so lines are expected as "v"
                                // plus two spaces before the numbers.
                                line = line.Substring(3);
                                string[] coord = line.Split(' ');

                                vert.Add(new float[3] {
                                    float.Parse(coord[0], CultureInfo.InvariantCulture),
                                    float.Parse(coord[1], CultureInfo.InvariantCulture),
                                    float.Parse(coord[2], CultureInfo.InvariantCulture)
                                });


                                line = r.ReadLine();
                            }

                            // The next line starting with "v" is taken as the start of the texture
                            // coordinate block.
                            while (!line.StartsWith("v"))
                            {
                                line = r.ReadLine();
                            }

                            // Start of this group's UVs in tex.
                            int texCount1 = tex.Count;

                            while (!line.StartsWith("#"))
                            {
                                // "vt " is exactly three characters, and Trim removes any further
                                // padding.
                                line = line.Substring(3).Trim();
                                string[] coord = line.Split(' ');

                                // A UV of (0.2, 0.3) is stored as (0.2, 0.7).
                                float[] tc = new float[] {
                                    float.Parse(coord[0], CultureInfo.InvariantCulture),
                                    //Texture coordinates in .obj are fliped
                                    1-float.Parse(coord[1], CultureInfo.InvariantCulture)};

                                //Remove duplicates
                                int duplicateIndex = -1;

                                // Looks for a duplicate UV within this group, but the next
                                // statement resets duplicateIndex. Every UV therefore gets its own slot, and
                                // tmpTexIndex maps to itself.
                                for (int i = texCount1; i < tex.Count; i++)
                                {
                                    float u = tex[i][0] - tc[0];
                                    float v = tex[i][1] - tc[1];
                                    if (Math.Abs(u) < 0.001f &&
                                        Math.Abs(v) < 0.001f)
                                    {
                                        duplicateIndex = i;
                                        break;
                                    }
                                }
                                duplicateIndex = -1;
                                if (duplicateIndex == -1)
                                {
                                    tex.Add(tc);
                                    tmpTexIndex.Add(texCount, tex.Count - 1);

                                }
                                else
                                {
                                    tmpTexIndex.Add(texCount, duplicateIndex);
                                }

                                texCount++;
                                textureProcessed.Add(false);
                                line = r.ReadLine();
                            }

                            // Skips to the group line that opens the face block.
                            while (!line.StartsWith("g"))
                            {
                                line = r.ReadLine();
                            }

                            // Material of the faces that follow. It stays empty until a usemtl
                            // line appears.
                            string srcKey = "";
                            // Reads until a line containing " faces", which closes the group.
                            // usemtl and f lines are handled as they arrive.
                            while (line.IndexOf(" faces") == -1)
                            {
                                if (line.StartsWith("usemtl"))
                                {
                                    // The name is not trimmed here, unlike the .mtl keys, so it
                                    // only matches when the text after "usemtl " is identical.
                                    srcKey = line.Remove(0, "usemtl ".Length);
                                }

                                if (line.StartsWith("f"))
                                {
                                    line = line.Substring(2);
                                    string[] c = line.Split(' ');
                                    // Sized to the number of corners on the line. Only the first
                                    // three corners are copied into texCoord later.
                                    int[] tri = new int[c.Length];
                                    int[] ti = new int[c.Length];

                                    for (int j = 0; j < c.Length; j++)
                                    {
                                        string[] cv = c[j].Split('/');

                                        // The expression reduces to vert.Count plus the parsed
                                        // index, so indices are relative: -1 is the last vertex
                                        // read and -3 the third from last.
                                        tri[j] = vertCount + (vert.Count - vertCount) + int.Parse(cv[0]);
                                        // Same relative scheme for UVs: -1 gives the last UV added
                                        // to tex.
                                        ti[j] = texCount1 + (tex.Count - texCount1) + int.Parse(cv[1]);

                                        // Replaces the position with the tmpTexIndex entry when
                                        // one exists.
                                        if (tmpTexIndex.ContainsKey(ti[j]))
                                        {
                                            ti[j] = tmpTexIndex[ti[j]];
                                        }
                                    }

                                    list_tris.Add(tri);
                                    list_texTri.Add(ti);

                                    //Find the texture for these polygons
                                    if (ProcessedMtlSrc.ContainsKey(srcKey))
                                    {
                                        // Tile chosen for this material in Compile's row-major
                                        // layout.
                                        int textureIndex = ProcessedMtlSrc[srcKey];

                                        // Tile origin in UV space. For example, index 4 with dim 3
                                        // and sizeScale 0.25 gives (0.25, 0.25).
                                        float newX = (textureIndex % dim) * sizeScale;
                                        float newY = (textureIndex / dim) * sizeScale;

                                        //Process texture coords
                                        for (int j = 0; j < ti.Length; j++)
                                        {
                                            // Each UV is shrunk into its tile once: u 0.5 in that
                                            // tile becomes 0.25 + 0.5 × 0.25 = 0.375.
                                            if (!textureProcessed[ti[j]])
                                            {
                                                textureProcessed[ti[j]] = true;
                                                tex[ti[j]][0] =
                                                    (float)(newX + tex[ti[j]][0] * (float)sizeScale);
                                                tex[ti[j]][1] =
                                                    (float)(newY + tex[ti[j]][1] * (float)sizeScale);
                                            }
                                        }
                                    }

                                }

                                line = r.ReadLine();
                            }

                        }

                        r.Close();

                        // Vertices go into the model only after the whole file has been parsed.
                        for (int i = 0; i < vert.Count; i++)
                        {
                            vertex.Add(new Vector3D(
                                vert[i][0],
                                vert[i][1],
                                vert[i][2]
                                ));
                        }

                        // Each face gets its own three-entry array, in the same order as
                        // list_tris.
                        for (int i = 0; i < list_texTri.Count; i++)
                        {
                            Vector2D tL = new Vector2D(tex[list_texTri[i][0]][0], tex[list_texTri[i][0]][1]);
                            Vector2D tC = new Vector2D(tex[list_texTri[i][1]][0], tex[list_texTri[i][1]][1]);
                            Vector2D tR = new Vector2D(tex[list_texTri[i][2]][0], tex[list_texTri[i][2]][1]);
                            texCoord.Add(new Vector2D[3] { tL, tC, tR });
                        }
                        // Appended directly rather than through AddPolygon, which keeps texCoord
                        // aligned with tris.
                        for (int i = 0; i < list_tris.Count; i++)
                        {
                            tris.Add(list_tris[i]);
                        }
                    }

                    // Logged for every filename, including ones that were not parsed.
                    LogManager.Instance.AddMessage(LogManager.LOG_MESSAGE, "Loaded model: " + filename);
                 }
            }
        }
        /// <summary>
        /// Swaps Y and Z on every vertex. Calling it twice restores the mesh. One swap also mirrors
        /// the model, which reverses triangle winding.
        /// </summary>
        public void Fix()
        {
            for (int i = 0; i < this.vertex.Count; i++)
            {
                float Y = vertex[i].Y;
                vertex[i].Y = vertex[i].Z;
                vertex[i].Z = Y;
            }
        }

        /// <summary>
        /// The setter only stores the reference and loads nothing.
        /// </summary>
        public Texture Texture
        {
            get
            {
                return this.texture;
            }
            set
            {
                this.texture = value;
            }
        }

        /// <summary>
        /// Returns the live list. Assigning a new list leaves transform, project and colour to be
        /// resized on the next Render.
        /// </summary>
        public List<Vector3D> Vertex
        {
            get
            {
                return this.vertex;
            }
            set
            {
                this.vertex = value;
            }
        }

        /// <summary>
        /// Live index list. Replacing it must be matched by a matching TexCoord list for textured
        /// drawing.
        /// </summary>
        public List<int[]> Tris
        {
            get
            {
                return this.tris;
            }
            set
            {
                this.tris = value;
            }
        }

        /// <summary>
        /// Live per-triangle coordinate list, replaced wholesale by ReassignTextureCoords.
        /// </summary>
        public List<Vector2D[]> TexCoord
        {
            get
            {
                return this.texCoord;
            }
            set
            {
                this.texCoord = value;
            }
        }

        /// <summary>
        /// Mirrors the chosen axes through the average vertex position. For example, with c.X = 2,
        /// an X of 5 becomes -1. The centre is computed once before the loop, so every vertex
        /// mirrors about the same point.
        /// </summary>
        public void Flip(bool x, bool y, bool z)
        {
            Vector3D c = this.GetCenter();
            for (int i = 0; i < this.vertex.Count; i++)
            {
                if (x)
                {
                    // Same as 2·c.X − X, which keeps the centre fixed.
                    this.vertex[i].X = c.X - (this.vertex[i].X - c.X);
                }
                if (y)
                {
                    this.vertex[i].Y = c.Y - (this.vertex[i].Y - c.Y);
                }
                if (z)
                {
                    this.vertex[i].Z = c.Z - (this.vertex[i].Z - c.Z);
                }
            }
        }

        /// <summary>
        /// Null means no scaling. When set, Render and RenderShadow apply it to transform and to
        /// the GL matrix.
        /// </summary>
        public Vector3D Scaling
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
            }
        }

        /// <summary>
        /// Angles for Render's CPU rotation of transform and for glRotatef. RenderShadow adds 90 to
        /// X.
        /// </summary>
        public Vector3D Rotation
        {
            get
            {
                return this.rotate;
            }
            set
            {
                this.rotate = value;
            }
        }

        /// <summary>
        /// Overwritten by each Render or RenderShadow call from its x, y, z arguments.
        /// </summary>
        public Vector3D Translation
        {
            get
            {
                return this.translate;
            }
            set
            {
                this.translate = value;
            }
        }

        /// <summary>
        /// Moves every vertex in place by the given offset.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            for (int i = 0; i < this.vertex.Count; i++)
            {
                this.vertex[i].X += x;
                this.vertex[i].Y += y;
                this.vertex[i].Z += z;
            }
        }

        /// <summary>
        /// Same as Translate, applied to any list. Render uses it on transform around the rotation
        /// step.
        /// </summary>
        public void Translate(List<Vector3D> vertex, float x, float y, float z)
        {
            for (int i = 0; i < vertex.Count; i++)
            {
                vertex[i].X += x;
                vertex[i].Y += y;
                vertex[i].Z += z;
            }
        }

        /// <summary>
        /// Per-axis multiply in place, applied to whichever list is passed. Render passes
        /// transform.
        /// </summary>
        public void Scale(List<Vector3D> vertex, float x, float y, float z)
        {
            for (int i = 0; i < vertex.Count; i++)
            {
                vertex[i].X *= x;
                vertex[i].Y *= y;
                vertex[i].Z *= z;
            }
        }

        /// <summary>
        /// Scales the model's own vertices about the origin, not about their centre: X 4 with x = 2
        /// becomes 8.
        /// </summary>
        public void Scale(float x, float y, float z)
        {
            for (int i = 0; i < this.vertex.Count; i++)
            {
                this.vertex[i].X *= x;
                this.vertex[i].Y *= y;
                this.vertex[i].Z *= z;
            }
        }

        /// <summary>
        /// Returns a Vector3D containing bounds in the form
        /// (X1,Y1,Z1) X (X2,Y2,Z2)
        /// </summary>
        public Vector3D[] GetBoundingBox(Vector3D translation = null)
        {
            // New corner objects are created on each call, so corners returned earlier keep their
            // old values while the array slots change. An empty mesh gives an inverted box with
            // min MaxValue and max MinValue.
            bounds[1] = new Vector3D(
                float.MinValue, float.MinValue, float.MinValue);

             bounds[0] = new Vector3D(
                float.MaxValue, float.MaxValue, float.MaxValue);

            for (int i = 0; i < this.vertex.Count; i++)
            {
                bounds[1].X = Math.Max(bounds[1].X, this.vertex[i].X);
                bounds[1].Y = Math.Max(bounds[1].Y,this.vertex[i].Y);
                bounds[1].Z = Math.Max(bounds[1].Z,this.vertex[i].Z);

                bounds[0].X = Math.Min(bounds[0].X, this.vertex[i].X);
                bounds[0].Y = Math.Min(bounds[0].Y, this.vertex[i].Y);
                bounds[0].Z = Math.Min(bounds[0].Z, this.vertex[i].Z);
            }

            // The optional offset moves both corners, giving the box at a placed position without
            // touching the vertices.
            if (translation != null)
            {
                bounds[0].X += translation.X;
                bounds[0].Y += translation.Y;
                bounds[0].Z += translation.Z;

                bounds[1].X += translation.X;
                bounds[1].Y += translation.Y;
                bounds[1].Z += translation.Z;
            }

            // Returns the shared bounds field itself, not a copy.
            return bounds;
        }

        /// <summary>
        /// Size of the axis-aligned box around the vertices. For X from -1 to 3 the width is 4.
        /// </summary>
        public Vector3D GetDimensions()
        {
            Vector3D max = new Vector3D(
                float.MinValue, float.MinValue, float.MinValue);
            Vector3D min = new Vector3D(
                float.MaxValue, float.MaxValue, float.MaxValue);

            for (int i = 0; i < this.vertex.Count; i++)
            {
                max.X = Math.Max(max.X, this.vertex[i].X);
                max.Y = Math.Max(max.Y, this.vertex[i].Y);
                max.Z = Math.Max(max.Z, this.vertex[i].Z);

                min.X = Math.Min(min.X, this.vertex[i].X);
                min.Y = Math.Min(min.Y, this.vertex[i].Y);
                min.Z = Math.Min(min.Z, this.vertex[i].Z);
            }

            // Cached for Project, which clamps its perspective offset to half of dimension.Z.
            this.dimension = new Vector3D(
                max.X - min.X,
                max.Y - min.Y,
                max.Z - min.Z);

            return new Vector3D(
                max.X - min.X,
                max.Y - min.Y,
                max.Z - min.Z);
        }

        /// <summary>
        /// Reads transform, so it is meaningful only after a Render or RenderShadow has sized
        /// transform to match the vertex count.
        /// </summary>
        public Vector3D GetTransformedDimensions()
        {
            Vector3D max = new Vector3D(
                float.MinValue, float.MinValue, float.MinValue);
            Vector3D min = new Vector3D(
                float.MaxValue, float.MaxValue, float.MaxValue);

            // Loops over vertex.Count but reads transform, so the two lists must be the same
            // length.
            for (int i = 0; i < this.vertex.Count; i++)
            {
                max.X = Math.Max(max.X, this.transform[i].X);
                max.Y = Math.Max(max.Y, this.transform[i].Y);
                max.Z = Math.Max(max.Z, this.transform[i].Z);

                min.X = Math.Min(min.X, this.transform[i].X);
                min.Y = Math.Min(min.Y, this.transform[i].Y);
                min.Z = Math.Min(min.Z, this.transform[i].Z);
            }


            return new Vector3D(
                max.X - min.X,
                max.Y - min.Y,
                max.Z - min.Z);
        }

        /// <summary>
        /// Box around project, which Render fills with vertex references and RenderShadow with
        /// copies.
        /// </summary>
        public Vector3D[] GetTransformedBounds()
        {
            Vector3D max = new Vector3D(
                float.MinValue, float.MinValue, float.MinValue);

             Vector3D min = new Vector3D(
                    float.MaxValue, float.MaxValue, float.MaxValue);

            for (int i = 0; i < this.vertex.Count; i++)
            {
                max.X = Math.Max(max.X, this.project[i].X);
                max.Y = Math.Max(max.Y, this.project[i].Y);
                max.Z = Math.Max(max.Z, this.project[i].Z);

                min.X = Math.Min(min.X, this.project[i].X);
                min.Y = Math.Min(min.Y, this.project[i].Y);
                min.Z = Math.Min(min.Z, this.project[i].Z);
            }


            // Ordered min then max, the layout Intersects expects.
            return new Vector3D[2] { min, max };
        }

        /// <summary>
        /// Appends without touching tris, so the caller pairs each call with a polygon.
        /// </summary>
        public void AddTexCoord(Vector2D[] coord)
        {
            this.texCoord.Add(coord);
        }

        /// <summary>
        /// Returns the index of the first vertex within epsilon distance of vert, or appends vert
        /// and returns the new index. The search is linear, so building n vertices costs about n²/2
        /// comparisons. The passed object itself is stored, not a copy.
        /// </summary>
        public int AddVertex(Vector3D vert, float epsilon)
        {
            #region Check to see if vert exists
            for (int i = 0; i < this.vertex.Count; i++)
            {
                float len = this.vertex[i].Sub(vert).Length();

                // Strictly less than epsilon, so an epsilon of 0 never merges.
                if (len < epsilon)
                {
                    return i;
                }
            }

            #endregion

            // Stored by reference; the caller's vector becomes part of the mesh.
            this.vertex.Add(vert);

            return this.vertex.Count - 1;
        }

        /// <summary>
        /// Returns the index of an existing entry that contains each of tri's first three indices,
        /// or appends tri. Order does not matter, so [2,0,1] matches [0,1,2]. Matches are counted
        /// per element of tri, so [0,0,1] matches [0,1,5]. A fourth index is ignored in the
        /// comparison.
        /// </summary>
        public int AddPolygon(int[] tri)
        {
            for (int i = 0; i < this.tris.Count; i++)
            {
                int count = 0;
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // The break counts each tri element at most once, but several tri elements
                        // may match the same stored index.
                        if (tri[j] == this.tris[i][k])
                        {
                            count++;
                            break;
                        }
                    }
                }

                // A count of three means all of tri's first three indices were found in this
                // entry.
                if (count == 3)
                {
                    return i;
                }
            }

            this.tris.Add(tri);

            return tris.Count - 1;
        }

        /// <summary>
        /// Average of the three corners of triangle idx. Corners (0,0,0), (3,0,0) and (0,3,0) give
        /// (1,1,0).
        /// </summary>
        public Vector3D GetMidpoint(int idx)
        {
            // Get indices
            int i1 = this.tris[idx][0];
            int i2 = this.tris[idx][1];
            int i3 = this.tris[idx][2];

            // Get vertices
            Vector3D v1 = this.vertex[i1];
            Vector3D v2 = this.vertex[i2];
            Vector3D v3 = this.vertex[i3];

            // Sum and multiply
            return v1.Add(v2).Add(v3).Multiply(1.0f / 3.0f);
        }

        /// <summary>
        /// Mean of the positions in the given list, not the centre of its bounding box. A cluster
        /// of points on one side pulls it toward them.
        /// </summary>
        public Vector3D GetCenter(List<Vector3D> vertex)
        {
            Vector3D center = new Vector3D();

            for (int i = 0; i < vertex.Count; i++)
            {
                center = center.Add(vertex[i]);
            }

            // Divides by the count; the list is expected to be non-empty.
            center = center.Multiply(1.0f / vertex.Count);

            return center;
        }

        /// <summary>
        /// Same mean over the model's own vertices. Flip and Center rely on it.
        /// </summary>
        public Vector3D GetCenter()
        {
            Vector3D center = new Vector3D();

            for (int i = 0; i < this.vertex.Count; i++)
            {
                center = center.Add(vertex[i]);
            }

            center = center.Multiply(1.0f / this.vertex.Count);

            return center;
        }

        /// <summary>
        /// Averages transform up to vertex.Count, so it needs transform to be filled first, as in
        /// Render.
        /// </summary>
        public Vector3D GetTransformedCenter()
        {
            Vector3D center = new Vector3D();

            for (int i = 0; i < this.vertex.Count; i++)
            {
                center = center.Add(transform[i]);
            }

            center = center.Multiply(1.0f / this.vertex.Count);
            return center;
        }

        /// <summary>
        /// Moves the mesh so the given point, or by default the vertex mean, lands at the origin.
        /// Each entry is replaced with the result of Sub.
        /// </summary>
        public void Center(Vector3D center = null)
        {
            if (center == null)
            {
                center = new Vector3D();

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    center = center.Add(vertex[i]);
                }

                center = center.Multiply(1.0f / this.vertex.Count);
            }
            
            {
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    vertex[i] = vertex[i].Sub(center);
                }
            }
        }

        /// <summary>
        /// Shifts X so the smallest X becomes 0: X values -2 and 3 become 0 and 5. Y and Z are
        /// unchanged.
        /// </summary>
        public void RightJustify()
        {
            float min = float.MaxValue;
            for (int i = 0; i < this.vertex.Count; i++)
            {
                if (vertex[i].X < min)
                {
                    min = vertex[i].X;
                }
            }

            for (int i = 0; i < this.vertex.Count; i++)
            {
                vertex[i].X -= min;
            }
        }

        /// <summary>
        /// Subtracts the vertex mean only on the selected axes. Center(false, false, true) centres
        /// height while keeping the XY layout.
        /// </summary>
        public void Center(bool x, bool y, bool z)
        {
            Vector3D center = new Vector3D();

            for (int i = 0; i < this.vertex.Count; i++)
            {
                center = center.Add(vertex[i]);
            }

            center = center.Multiply(1.0f / this.vertex.Count);

            for (int i = 0; i < this.vertex.Count; i++)
            {
                if (x)
                {
                    vertex[i].X -= center.X;
                }
                if (y)
                {
                    vertex[i].Y -= center.Y;
                }
                if (z)
                {
                    vertex[i].Z -= center.Z;
                }
            }
        }

        /// <summary>
        /// Projects each vertex onto a cylinder of the given radius whose axis passes through the
        /// origin. axis 0, 1 or 2 selects X, Y or Z, and the coordinate along that axis is kept.
        /// For example, axis 2, radius 10 and vertex (3,4,7) give (6,8,7). Any other axis value
        /// leaves the direction unflattened and restores nothing, which places the vertex on a
        /// sphere of that radius.
        /// </summary>
        public void Cylinderize(float epsilon, float axis, float radius)
        {
            for (int i = 0; i < vertex.Count; i++)
            {
                // Direction from the origin, copied so the axis component can be zeroed.
                Vector3D r = vertex[i].Sub(Vector3D.Zero);
                if (axis == 0)
                {
                    r.X = 0;
                }
                else if (axis == 1)
                {
                    r.Y = 0;
                }
                else if (axis == 2)
                {
                    r.Z = 0;
                }
                r = r.Normalize().Multiply(radius);

                // Copied before vertex[i] is replaced, so the axis coordinate can be put back.
                Vector3D cpy = vertex[i].Copy();

                vertex[i] = r;

                if (axis == 0)
                {
                    vertex[i].X = cpy.X;
                }
                else if (axis == 1)
                {
                    vertex[i].Y = cpy.Y;
                }
                else if (axis == 2)
                {
                    vertex[i].Z = cpy.Z;
                }
            }
        }

        /// <summary>
        /// Replaces each vertex with its normalised direction from the origin passed through
        /// Multiply with (rx, ry, rz). Distances from the origin are lost, and only the direction
        /// of each vertex decides where it lands.
        /// </summary>
        public void Ellipsoidize(float epsilon, float rx, float ry, float rz)
        {
            Vector3D e = new Vector3D(rx, ry, rz);

            for (int i = 0; i < vertex.Count; i++)
            {
                Vector3D r = vertex[i].Sub(Vector3D.Zero);

                r = r.Normalize().Multiply(e);

                vertex[i] = r;
            }
        }

        /// <summary>
        /// Cube-to-sphere mapping. Coordinates are doubled first, so a cube spanning ±0.5 maps onto
        /// the unit sphere. The corner (0.5,0.5,0.5) becomes (1,1,1), and each root is sqrt(1/3),
        /// giving about (0.577, 0.577, 0.577), length 1. The radius argument does not enter the
        /// formula. Inputs beyond ±0.5 can make a root's argument negative: Y = 1 with Z = 0 gives
        /// 1 − 2 for the X root, which yields NaN.
        /// </summary>
        public void Spherize(float epsilon, float radius)
        {
            for (int i = 0; i < vertex.Count; i++)
            {
                float x = vertex[i].X* 2.0f;
                float y = vertex[i].Y* 2.0f;
                float z = vertex[i].Z* 2.0f;

                // Each output component uses the original doubled values of the other two, which
                // is why all three are computed before any is written.
                float xx = x * (float)Math.Sqrt(1-y*y*0.5f-z*z*0.5f+y*y*z*z/3.0f);
    float yy = y * (float)Math.Sqrt( 1-z*z*0.5f-x*x*0.5f+z*z*x*x/3.0f );
    float zz = z * (float)Math.Sqrt( 1-x*x*0.5f-y*y*0.5f+x*x*y*y/3.0f );

                vertex[i].X = xx;
                vertex[i].Y = yy;
                vertex[i].Z = zz;

            }
        }

        /// <summary>
        /// Replaces each vertex with its 3D direction from the origin times radius, then restores
        /// the original Z. For example, (3,0,4) with radius 10 becomes (6,0,8) and then (6,0,4).
        /// </summary>
        public void Discize(float epsilon, float radius)
        {
            for (int i = 0; i < vertex.Count; i++)
            {
                float z = vertex[i].Z;
                Vector3D r = vertex[i].Sub(Vector3D.Zero);
                r = r.Normalize().Multiply(radius);

                vertex[i] = r;
                // Only X and Y come from the projection; height is preserved.
                vertex[i].Z = z;
            }
        }

        /// <summary>
        /// Sets each vertex's height from its distance to the origin, measured before any Z
        /// changes. The farthest vertex gets 0 and a vertex at the origin gets radius. With max 10
        /// and radius 2, a vertex at distance 5 gets Z = 1.
        /// </summary>
        public void DiscizeZ(float epsilon, float radius)
        {
            float max = 0;
            for (int i = 0; i < vertex.Count; i++)
            {
                Vector3D v1 = vertex[i].Sub(Vector3D.Zero);
                if (v1.Length() > max) max = v1.Length();
            }

            for (int i = 0; i < vertex.Count; i++)
            {
                Vector3D v1 = vertex[i].Sub(Vector3D.Zero);
                // The distance uses the old Z, so vertices that only differed in height can end up
                // at different heights again.
                vertex[i].Z = (1f - v1.Length() / max) * radius;
            }
        }

        /// <summary>
        /// Shifts all texture coordinates so the smallest U and V land at (u1, v1), without
        /// scaling. With minimum (0.25, 0.5) and u1 = v1 = 0, the pair (0.3, 0.6) becomes (0.05,
        /// 0.1).
        /// </summary>
        public void ReassignTextureCoords(float u1, float v1)
        {
            float xMin = float.MaxValue;
            float yMin = float.MaxValue;
            float xMax = float.MinValue;
            float yMax = float.MinValue;

            for (int i = 0; i < texCoord.Count; i++)
            {
                for (int j = 0; j < texCoord[i].Length; j++)
                {
                    if (texCoord[i][j].X < xMin)
                    {
                        xMin = texCoord[i][j].X;
                    }
                    if (texCoord[i][j].Y < (yMin))
                    {
                        yMin = texCoord[i][j].Y;
                    }
                    if (texCoord[i][j].X > xMax)
                    {
                        xMax = texCoord[i][j].X;
                    }
                    if (texCoord[i][j].Y > (yMax))
                    {
                        yMax = texCoord[i][j].Y;
                    }
                }
            }

            // Built as a new list, so arrays obtained earlier through TexCoord keep their old
            // values.
            List<Vector2D[]> nCoord = new List<Vector2D[]>();

            for (int i = 0; i < texCoord.Count; i++)
            {
                nCoord.Add(new Vector2D[texCoord[i].Length]);
                for (int j = 0; j < texCoord[i].Length; j++)
                {
                    float u = texCoord[i][j].X;
                    float v = texCoord[i][j].Y;

                    // The same offset is applied to every corner, so the relative layout of all
                    // triangles is preserved.
                    nCoord[i][j] = new Vector2D(
                        u1 + u - xMin,
                        v1 + v - yMin);
                }
            }

            // Replaces the list object; references held from the TexCoord getter are detached.
            texCoord = null;
            texCoord = nCoord;

        }
        
        /// <summary>
        /// Subdivides a quad into a detail × detail grid of four-index cells with matching
        /// four-entry UV arrays. Only v1, v2 and v4 (and t1, t2, t4) set the grid steps, so the
        /// patch is the parallelogram they span and v3/t3 do not affect it. With detail 2, four
        /// cells are made and AddVertex merges their shared corners into nine vertices. The cells
        /// have four indices, so Triangulate must run before rendering.
        /// </summary>
        public void AddQuad(float epsilon, Vector3D v1, Vector3D v2, Vector3D v3, Vector3D v4, Vector2D t1, Vector2D t2, Vector2D t3, Vector2D t4, int detail)
        {
            // Vertical and horizontal hashes
            Vector3D vH = v2.Sub(v1).Multiply(1 / (float)detail);
            Vector3D hV =v4.Sub(v1).Multiply(1 / (float)detail);

            Vector2D tH = t2.Sub(t1).Multiply(1 / (float)detail);
            Vector2D tV = t4.Sub(t1).Multiply(1 / (float)detail);


            // Start of the current row, advanced by hV after each row.
            Vector3D lastVertical = v1.Copy();
            Vector2D lastTVertical = t1.Copy();


            for (int i = 0; i < detail; i++)
            {
                Vector3D lastHorizontal = lastVertical.Copy();
                Vector2D lastTHorizontal = lastTVertical.Copy();

                for (int j = 0; j < detail; j++)
                {
                    // Cell corners in order: start, one step along vH, then along both vH and hV,
                    // then along hV only.
                    Vector3D p1 = lastHorizontal.Copy();
                    Vector3D p2 = p1.Add(vH);
                    Vector3D p3 = p2.Add(hV);
                    Vector3D p4 = p1.Add(hV);

                    Vector2D tp1 = lastTHorizontal.Copy();
                    Vector2D tp2 = tp1.Add(tH);
                    Vector2D tp3 = tp2.Add(tV);
                    Vector2D tp4 = tp1.Add(tV);



                    int vP1 = AddVertex(p1, epsilon);
                    int vP2 = AddVertex(p2, epsilon);
                    int vP3 = AddVertex(p3, epsilon);
                    int vP4 = AddVertex(p4, epsilon);

                    // The four-index entry is what Triangulate later splits into two triangles.
                    AddPolygon(new int[4] { vP1, vP2, vP3,vP4 });
                    AddTexCoord(new Vector2D[] { tp1, tp2, tp3, tp4});
                    
                    // Steps along the row by vH and its UV step together, so positions and UVs
                    // stay in step.
                    lastHorizontal = lastHorizontal.Add(vH);
                    lastTHorizontal = lastTHorizontal.Add(tH);
                }

                // Moves to the next row along hV.
                lastVertical = lastVertical.Add(hV);
                lastTVertical = lastTVertical.Add(tV);
            }
        }

        /// <summary>
        /// Returns a new model in which each four-index entry becomes two triangles, (0,1,2) and
        /// (0,2,3), sharing the 0–2 diagonal. Vertices are re-merged through the new model's
        /// AddVertex with the given epsilon. The same Vector3D objects are added, so in-place edits
        /// to one model's vertices show in the other. The texture reference is shared too.
        /// </summary>
        public IsoModel Triangulate(float epsilon)
        {
            IsoModel model = new IsoModel();
            model.Texture = this.texture;
            for (int i = 0; i < this.tris.Count; i++)
            {
                int iL = this.tris[i][0];
                int iC = this.tris[i][1];
                int iR = this.tris[i][2];
                // Reads a fourth index, so every entry in tris must have at least four.
                int iZ = this.tris[i][3];

                Vector3D vL = this.vertex[iL];
                Vector3D vC = this.vertex[iC];
                Vector3D vR = this.vertex[iR];
                Vector3D vZ = this.vertex[iZ];

                Vector2D tL = null;
                Vector2D tC=null;
                Vector2D tR = null;
                Vector2D tZ = null;

                // Without coordinates the corners stay null. They are still copied below if a
                // texture is set.
                if (texCoord.Count > 0)
                {

                    tL = texCoord[i][0];
                    tC = texCoord[i][1];
                    tR = texCoord[i][2];
                    tZ = texCoord[i][3];

                }

                // Merging uses distance, so corners shared by neighbouring quads collapse into one
                // vertex in the new model.
                int iLL = model.AddVertex(vL, epsilon);
                int iLC = model.AddVertex(vC, epsilon);
                int iLR = model.AddVertex(vR, epsilon);
                int iLZ = model.AddVertex(vZ, epsilon);

                // Both halves keep the quad's corner order, so they face the same way.
                model.AddPolygon(new int[3] { iLL, iLC, iLR });
                model.AddPolygon(new int[3] { iLL, iLR, iLZ });

                // Coordinates are added only for textured models, which keeps the new model's
                // texCoord either empty or aligned with its tris.
                if (texture != null)
                {
                    model.AddTexCoord(new Vector2D[3] { tL, tC, tR });
                    model.AddTexCoord(new Vector2D[3] { tL, tR, tZ });
                }
            }

            return model;
        }

        /// <summary>
        /// Rescales each axis on its own to the range [0,1] using the bounding box. For X between 2
        /// and 6, an X of 4 becomes 0.5. An axis where all values are equal computes 0/0, which is
        /// NaN for floats.
        /// </summary>
        public void Normalize()
        {
            Vector3D max = new Vector3D(float.MinValue,
                float.MinValue, float.MinValue);

            Vector3D min = new Vector3D(float.MaxValue,
                float.MaxValue, float.MaxValue);

            for (int i = 0; i < vertex.Count; i++)
            {
                max.X = Math.Max(max.X, vertex[i].X);
                max.Y = Math.Max(max.Y, vertex[i].Y);
                max.Z = Math.Max(max.Z, vertex[i].Z);

                min.X = Math.Min(min.X, vertex[i].X);
                min.Y = Math.Min(min.Y, vertex[i].Y);
                min.Z = Math.Min(min.Z, vertex[i].Z);
            }

            for (int i = 0; i < vertex.Count; i++)
            {
                // Divides by the span measured in the first pass, so all vertices share the same
                // min and max.
                vertex[i].X = (vertex[i].X - min.X) / (max.X-min.X);
                vertex[i].Y = (vertex[i].Y - min.Y) / (max.Y-min.Y);
                vertex[i].Z = (vertex[i].Z - min.Z) / (max.Z-min.Z);
            }
        }

        /// <summary>
        /// Rotation about the X axis by angle in radians; X is unchanged. For example, (0,1,0) at
        /// π/2 becomes (0,0,1).
        /// </summary>
        private Vector3D RotateX(Vector3D vert, float angle)
        {
            return new Vector3D(
                vert.X,
            (float)Math.Cos(angle) * vert.Y -
            (float)Math.Sin(angle) * vert.Z,
            (float)Math.Sin(angle) * vert.Y +
            (float)Math.Cos(angle) * vert.Z);
        }

        /// <summary>
        /// Rotation about the Y axis in radians. For example, (0,0,1) at π/2 becomes (1,0,0).
        /// </summary>
        private Vector3D RotateY(Vector3D vert, float angle)
        {
            return new Vector3D(
                (float)Math.Cos(angle) * vert.X +
                (float)Math.Sin(angle) * vert.Z,
                vert.Y, 
            -(float)Math.Sin(angle) * vert.X +
                (float)Math.Cos(angle) * vert.Z);
        }

        /// <summary>
        /// Rotation about the Z axis in radians. For example, (1,0,0) at π/2 becomes (0,1,0).
        /// </summary>
        private Vector3D RotateZ(Vector3D vert, float angle)
        {
            return new Vector3D(
                (float)Math.Cos(angle) * vert.X -
                (float)Math.Sin(angle) * vert.Y,
                (float)Math.Sin(angle) * vert.X +
                (float)Math.Cos(angle) * vert.Y,
                vert.Z);
        }

        /// <summary>
        /// Maps a point to 2D. The non-perspective branch simply drops Z.
        /// </summary>
        private Vector2D Project(
            float x,
            float y,
            float z,
            float cx,
            float cy,
            float cz,
            bool perspective = false)
        {
            // Offsets x and y by themselves times z/cz, clamped to half of dimension.Z. With x =
            // 10, z = 5, cz = 10 and limit 3, the offset 5 is clamped to 3, giving px = 13.
            if (perspective)
            {

                float bx = x * (z / cz);
                float by = y * (z / cz);

                // dimension is set only by GetDimensions, so that call must come first.
                float limit = dimension.Z * 0.5f;

                if (bx < -limit) bx = -limit;
                if (bx > limit) bx = limit;
                if (by < -limit) by = -limit;
                if (by > limit) by = limit;



                float px = bx + x;
                float py = by + y;
                return new Vector2D(px,py);
            }
            else
            {
                // Orthographic case: X and Y pass through unchanged.
                float px = x;
                float py = y;
                return new Vector2D(px , py);
            }
        }

        /// <summary>
        /// Binds the model's texture for drawing done by the caller. Pair it with EndCache.
        /// </summary>
        public void BeginCache()
        {
            if (texture != null)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture.ID);
            }
        }
        /// <summary>
        /// Disables 2D texturing whether or not BeginCache enabled it.
        /// </summary>
        public void EndCache()
        {
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }

        /// <summary>
        /// When true, Render overwrites colour with brightness from vertex displacement and smooths
        /// it over the triangles.
        /// </summary>
        public bool DepthLighting { get; set; }

        /// <summary>
        /// Draws the model. The steps run in this order: rebuild transform from vertex and apply
        /// CPU scale and rotation; size midPoint and project; point project at the vertices;
        /// compute colours from lights; optionally apply depth lighting; then push a GL matrix of
        /// scale, translation and rotation and emit the triangles. The camera offset is read into
        /// ox and oy.
        /// </summary>
        public void Render(float x, float y, float z, Camera2D camera, float ms, List<Vector3D> lightPosition, List<Colour> lightColour, bool perspective = false)
        {
            float ox = camera.Offset.X;
            float oy = camera.Offset.Y;

            // Guards against Translation having been set to null.
            if (translate == null)
            {
                translate = new Vector3D();
            }

            translate.X = x;
            translate.Y = y;
            translate.Z = z;

            //Transform vertices
            if (this.transform.Count != this.vertex.Count)
            {
                // Rebuilt only when the counts differ. Otherwise existing slots are overwritten,
                // so transform never aliases vertex.
                this.transform.Clear();

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.transform.Add(this.vertex[i].Copy());
                }
            }
            else
            {
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.transform[i] = this.vertex[i].Copy();
                }
            }

            #region DONE IN OPENGL
            // Applies the same scale to the CPU copy, which the lighting distances below are
            // measured against.
            if (this.scale != null)
            {
                this.Scale(this.transform, this.scale.X, this.scale.Y, this.scale.Z);
            }

            // The rotation runs about transform's centroid: shift to the origin, rotate X then Y
            // then Z, and shift back. The centroid point itself stays fixed.
            if (rotate.X != 0 || rotate.Y != 0 || rotate.Z != 0)
            {
                Vector3D c = this.GetCenter(this.transform);

                this.Translate(this.transform, -c.X, -c.Y, -c.Z);

                for (int i = 0; i < this.transform.Count; i++)
                {
                    if (rotate.X != 0)
                    {
                        this.transform[i] = this.RotateX(transform[i], rotate.X);
                    }
                    if (rotate.Y != 0)
                    {
                        this.transform[i] = this.RotateY(transform[i], rotate.Y);
                    }
                    if (rotate.Z != 0)
                    {
                        this.transform[i] = this.RotateZ(transform[i], rotate.Z);

                    }
                }

                this.Translate(this.transform, c.X, c.Y, c.Z);

            }

            #endregion

            // Resized to one slot per triangle whenever the triangle count changes.
            if (this.midPoint.Count != this.tris.Count)
            {
                this.midPoint.Clear();

                for (int i = 0; i < this.tris.Count; i++)
                {
                    this.midPoint.Add(new Vector3D());
                }
            }

            // Grown or shrunk to the vertex count, so the assignment loop below stays in range.
            if (this.project.Count != this.vertex.Count)
            {
                this.project.Clear();

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.project.Add(new Vector3D());
                }
            }

            //Process vertices
            for (int i = 0; i < this.vertex.Count; i++)
            {
                // The vertex object itself is stored, not transform or a copy. The CPU scale and
                // rotation therefore reach only the lighting, and the drawn shape comes from the
                // GL matrix below.
                this.project[i] = this.vertex[i];
            }


            #region Lighting

            // Rebuilt only when too short. A longer list keeps its extra entries.
            if (colour.Count < vertex.Count)
            {
                colour.Clear();
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.colour.Add(new Colour(1, 1, 1, 1));
                }
            }

            // Starts each vertex at transparent black, then adds every light's contribution.
            if (lightColour != null)
            {
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.colour[i].Alpha = 0f;
                    this.colour[i].Red = 0f;
                    this.colour[i].Green = 0f;
                    this.colour[i].Blue = 0f;
                }

                for (int i = 0; i < lightColour.Count; i++)
                {
                    Vector3D lightPos = null;
                    // A supplied position is copied, so its W value, used as the falloff range,
                    // comes from the caller.
                    if (lightPosition != null && i < lightPosition.Count)
                    {
                        lightPos = lightPosition[i].Copy();
                    }
                    else
                    {
                        // Fallback light above the model: the XY of the transformed centre, at Z
                        // equal to the model's height. The range is 1.5 times the diagonal of its
                        // size.
                        Vector3D tCenter = this.GetTransformedCenter();
                        Vector3D tDimension = this.GetTransformedDimensions();
                        float dist = (float)Math.Sqrt(
                            tDimension.X * tDimension.X + tDimension.Y * tDimension.Y + tDimension.Z * tDimension.Z) * 1.5f;
                        // The fourth value is read back as W, the falloff range, below.
                        lightPos = new Vector3D(tCenter.X, tCenter.Y, tDimension.Z, dist);
                    }

                    for (int j = 0; j < this.vertex.Count; j++)
                    {
                        // Distance from the light as a fraction of its range W.
                        float dist = lightPos.Sub(this.transform[j]).Length() / lightPos.W;

                        // Linear falloff. With W = 100 and distance 25, the weight is 0.75; at or
                        // beyond W it is 0.
                        dist = 1.0f - Math.Min(1.0f, dist);

                        // Lights add up, so two white lights at weight 0.6 give 1.2 per channel
                        // before GL uses it.
                        this.colour[j] =
                            this.colour[j].Add(
                            lightColour[i].Multiply(dist));
                    }
                }
            }
            #endregion

            #region Depth Lighting

            // Brightness comes from how far each vertex has moved toward the current vertex mean
            // compared with originalVertex: the ratio is clamped to [0.5, 1] and then squared. A
            // vertex pulled from 10 to 7 gives 0.49, and one pulled to 4 is clamped to 0.5 and
            // gives 0.25. The colours are then averaged over neighbouring triangles.
            if (this.DepthLighting)
            {
                Vector3D center = this.GetCenter();

                // Backup runs only when the list is null. The constructors set an empty list, so
                // the padding loop below fills it instead.
                if (this.originalVertex == null)
                {
                    this.Backup();
                }
                // Padding copies current positions, so vertices without a backup have a ratio of 1
                // and full brightness.
                while (this.originalVertex.Count < this.vertex.Count)
                {
                    this.originalVertex.Add(this.vertex[this.originalVertex.Count].Copy());
                }
                // Cleared and rebuilt with one zero per vertex inside the loop below.
                vcount.Clear();

                if (this.baseColour == null)
                {
                    this.baseColour = new List<Colour>();
                }
                // Padded with default Colour values so every vertex has a base colour to scale.
                while (this.baseColour.Count < this.vertex.Count)
                {
                    this.baseColour.Add(new Colour());
                }

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    vcount.Add(new int());

                    // Distance from the current centre for both the original and current
                    // positions.
                    float l1 = this.originalVertex[i].Sub(center).Length();
                    float l2 = this.vertex[i].Sub(center).Length();
                    float scale = l2 / l1;

                    // The clamp keeps the ratio in [0.5, 1], so a vertex that moved outward stays
                    // at full brightness.
                    if (scale < 0.5f) scale = 0.5f;
                    if (scale > 1f) scale = 1f;
                    // Squaring makes the result range 0.25 to 1.
                    scale *= scale;


                    if (this.baseColour.Count > 0)
                    {
                        this.colour[i].Red = this.baseColour[i].Red * scale;
                        this.colour[i].Green = this.baseColour[i].Green * scale;
                        this.colour[i].Blue = this.baseColour[i].Blue * scale;
                    }
                    else
                    {
                        this.colour[i].Red = scale;
                        this.colour[i].Green = scale;
                        this.colour[i].Blue = scale;
                    }
                    this.colour[i].Alpha = 1.0f;


                }

                //Average all surrounding colours & copy current texture to results
                if (this.tcolour == null || this.tcolour.Count < this.colour.Count)
                {
                    // Reallocated only when too short. Otherwise every slot is reset to opaque
                    // black.
                    this.tcolour = new List<Colour>();

                    for (int i = 0; i < this.colour.Count; i++)
                    {
                        this.tcolour.Add(new Colour(0, 0, 0, 1));
                    }
                }
                else
                {
                    for (int i = 0; i < this.tcolour.Count; i++)
                    {
                        this.tcolour[i].Red = 0f;
                        this.tcolour[i].Green = 0f;
                        this.tcolour[i].Blue = 0f;
                        this.tcolour[i].Alpha = 1f;
                    }
                }

                // Each triangle adds the sum of its three corner colours to each of its corners
                // and adds three to that corner's count. A vertex in two triangles therefore
                // averages six colours, counting itself twice.
                for (int i = 0; i < this.tris.Count; i++)
                {
                    int ia = this.tris[i][0];
                    int ib = this.tris[i][1];
                    int ic = this.tris[i][2];
                    this.tcolour[ia] = this.tcolour[ia].Add(
                        this.colour[ia].Add(
                        this.colour[ib].Add(this.colour[ic])));
                    // A vertex in no triangle keeps a count of 0 and is divided by it below.
                    this.vcount[ia] += 3;

                    this.tcolour[ib] = this.tcolour[ib].Add(
                        this.colour[ib].Add(
                        this.colour[ia].Add(this.colour[ic])));
                    this.vcount[ib] += 3;

                    this.tcolour[ic] = this.tcolour[ic].Add(
                        this.colour[ic].Add(
                        this.colour[ia].Add(this.colour[ib])));
                    this.vcount[ic] += 3;
                }

                // The final per-vertex colour is the average of the colours accumulated for that
                // vertex.
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.colour[i] = this.tcolour[i].Multiply(1.0f / this.vcount[i]);
                }
            }
            #endregion

            // Texturing is enabled only for textured models and switched off again after drawing.
            if (texture != null)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture.ID);
            }

            // Depth testing is on only while this model draws and is disabled before returning.
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            // Pushing keeps the model's scale, translation and rotation from leaking into later
            // drawing. It is popped at the end.
            Gl.glPushMatrix();

            // GL applies the last-specified transform to vertices first, so each vertex is
            // rotated, then translated, then scaled. The translation is therefore scaled as well.
            if (scale != null)
            {
                Gl.glScaled(scale.X, scale.Y, scale.Z);
            }

            if (translate != null)
            {
                Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            }

            // Defaults a null rotation to zero, which also makes the check below pass.
            if (rotate == null)
            {
                rotate = new Vector3D();
            }

            // glRotatef takes degrees, applied about X, then Y, then Z in matrix order.
            if (rotate != null)
            {
                Gl.glRotatef(rotate.X, 1.0f, 0.0f, 0.0f);
                Gl.glRotatef(rotate.Y, 0.0f, 1.0f, 0.0f);
                Gl.glRotatef(rotate.Z, 0.0f, 0.0f, 1.0f);
            }

            // Height-banded drawing used by GenerateDome. U comes from the time of day and V from
            // each vertex's height. texCoord is not read, and nothing is drawn without a texture.
            if (this.Strip)
            {
                #region Circles



                //Temporary implementation  
                
                {
                    // Light direction from TimeManager, scaled below to a point 2000 units out.
                    Vector3D sunPosition = TimeManager.Instance.Light;
                    // Column of the texture chosen by the time of day. For example, 12:00 gives
                    // (12 × 2.6666667 − 13.333333) / 64 ≈ 0.292.
                    float u = (((float)TimeManager.Instance.Hour + (float)TimeManager.Instance.Minute / 60f) * 2.6666667f - 13.333333f) / 64f;

                    // The 2000 matches the divisor used for the falloff below.
                    sunPosition = sunPosition.Multiply(2000);

                    if (texture != null)
                    {


                        float maxZ = float.MinValue;
                        float minZ = float.MaxValue;

                        for (int j = 0; j < this.vertex.Count; j++)
                        {
                            // Proximity to the sun point on a 2000-unit scale. A vertex 500 away
                            // gets 0.75.
                            float dist = Math.Max(0,1 - Math.Min(1.0f,vertex[j].Sub(sunPosition).Length() / 2000f));
                            // Vertices near the sun are brightened up to 1.5 times. A weight of
                            // 0.75 gives 1.375, and vertices out of range stay at 1.
                            float colScale = dist>0?1 + 0.5f * dist:1;
                            colour[j].Red = colour[j].Green = colour[j].Blue = colScale;
                            // Alpha is set to 0 for every vertex in this branch.
                            colour[j].Alpha = 0;

                            // The height range is gathered in the same pass to normalise V below.
                            if (vertex[j].Z < minZ)
                            {
                                minZ = vertex[j].Z;
                            }
                            if (vertex[j].Z > maxZ)
                            {
                                maxZ = vertex[j].Z;
                            }
                        }

                        // The Strip flag does not change the primitive: plain triangles are drawn
                        // from tris.
                        Gl.glBegin(Gl.GL_TRIANGLES);
                        for (int j = 0; j < this.tris.Count; j++)
                        {
                            int jL = this.tris[j][0];
                            int jC = this.tris[j][1];
                            int jR = this.tris[j][2];



                            Gl.glColor4f(
                               colour[jL].Red,
                               colour[jL].Green,
                               colour[jL].Blue,
                               colour[jL].Alpha);

                            // The lowest vertex maps to V = 0.9999 and the highest to just below
                            // 0, so height runs up the texture column.
                            Gl.glTexCoord2f(u, .9999f - (vertex[jL].Z - minZ) / (maxZ - minZ));
                            Gl.glVertex3f(
                                project[jL].X,
                                project[jL].Y,
                                project[jL].Z);

                            Gl.glColor4f(
                               colour[jC].Red,
                               colour[jC].Green,
                               colour[jC].Blue,
                               colour[jC].Alpha);
                            Gl.glTexCoord2f(u, .9999f - (vertex[jC].Z - minZ) / (maxZ - minZ));
                            Gl.glVertex3f(
                                project[jC].X,
                                project[jC].Y,
                                project[jC].Z);

                            Gl.glColor4f(
                               colour[jR].Red,
                               colour[jR].Green,
                               colour[jR].Blue,
                               colour[jR].Alpha);
                            Gl.glTexCoord2f(u, .9999f -(vertex[jR].Z - minZ ) / (maxZ - minZ));
                            Gl.glVertex3f(
                                project[jR].X,
                                project[jR].Y,
                                project[jR].Z);
                        }

                        Gl.glEnd();
                    }


                }

                #endregion

            }
            else
            {
                
                    // Untextured models are shaded by distance from the origin, and textured ones
                    // by the computed per-vertex colours.
                    Gl.glBegin(Gl.GL_TRIANGLES);
                    if (texture == null)
                    {
                        // No texture coordinates are issued in this loop.
                        for (int i = 0; i < this.tris.Count; i++)
                        {
                            int iL = this.tris[i][0];
                            int iC = this.tris[i][1];
                            int iR = this.tris[i][2];

                            // Grey level is distance from the origin divided by 2000: a vertex
                            // 1000 away gets 0.5.
                            Vector3D dist = project[iL].Sub(Vector3D.Zero);
                            float c = dist.Length() / 2000f;
                            Gl.glColor4f(c, c, c, 1f);
                            Gl.glVertex3f(
                                project[iL].X,
                                project[iL].Y,
                                project[iL].Z);

                            dist = project[iC].Sub(Vector3D.Zero);
                            c = dist.Length() / 2000f;
                            Gl.glColor4f(c, c, c, 1f);
                            Gl.glVertex3f(
                                project[iC].X,
                                project[iC].Y,
                                project[iC].Z);

                            dist = project[iR].Sub(Vector3D.Zero);
                            c = dist.Length() / 2000f;
                            Gl.glColor4f(c, c, c, 1f);
                            Gl.glVertex3f(
                                project[iR].X,
                                project[iR].Y,
                                project[iR].Z);
                        }
                    }
                    else
                    {
                        // Uses texCoord[i] for triangle i, so texCoord needs at least as many
                        // entries as tris.
                        for (int i = 0; i < this.tris.Count; i++)
                        {
                            int iL = this.tris[i][0];
                            int iC = this.tris[i][1];
                            int iR = this.tris[i][2];

                            Gl.glColor4f(
                               colour[iL].Red,
                               colour[iL].Green,
                               colour[iL].Blue,
                               colour[iL].Alpha);
                            // Only the first three coordinates of each array are used.
                            Gl.glTexCoord2f(
                                texCoord[i][0].X,
                                texCoord[i][0].Y);
                            Gl.glVertex3f(
                                project[iL].X,
                                project[iL].Y,
                                project[iL].Z);

                            Gl.glColor4f(
                               colour[iC].Red,
                               colour[iC].Green,
                               colour[iC].Blue,
                               colour[iC].Alpha);
                            Gl.glTexCoord2f(
                                texCoord[i][1].X,
                                texCoord[i][1].Y);
                            Gl.glVertex3f(
                                project[iC].X,
                                project[iC].Y,
                                project[iC].Z);

                            Gl.glColor4f(
                               colour[iR].Red,
                               colour[iR].Green,
                               colour[iR].Blue,
                               colour[iR].Alpha);
                            Gl.glTexCoord2f(
                                texCoord[i][2].X,
                                texCoord[i][2].Y);
                            Gl.glVertex3f(
                                project[iR].X,
                                project[iR].Y,
                                project[iR].Z);
                        }
                    }

                    Gl.glEnd();
            }

            // Restores the matrix pushed before drawing.
            Gl.glPopMatrix();

            Gl.glDisable(Gl.GL_DEPTH_TEST);

            if (texture != null)
            {
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }

            // Resets the current GL colour to white so later drawing is not tinted by the last
            // vertex colour.
            Gl.glColor4f(1, 1, 1, 1);

            
        }

        /// <summary>
        /// Draws the model as solid black triangles, with no lighting, no texture and no CPU scale
        /// or rotation. project receives copies of transform, which is itself a copy of vertex. The
        /// GL matrix matches Render's except for an extra 90 degrees about X.
        /// </summary>
        public void RenderShadow(float x, float y, float z, Camera2D camera, float ms, List<Vector3D> lightPosition, List<Colour> lightColour, bool perspective = false)
        {
            float ox = camera.Offset.X;
            float oy = camera.Offset.Y;

            if (translate == null)
            {
                translate = new Vector3D();
            }

            translate.X = x;
            translate.Y = y;
            translate.Z = z;

            //Transform vertices
            if (this.transform.Count != this.vertex.Count)
            {
                // Same resize-or-overwrite rule as in Render.
                this.transform.Clear();

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.transform.Add(this.vertex[i].Copy());
                }
            }
            else
            {
                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.transform[i] = this.vertex[i].Copy();
                }
            }

            if (this.midPoint.Count != this.tris.Count)
            {
                this.midPoint.Clear();

                for (int i = 0; i < this.tris.Count; i++)
                {
                    this.midPoint.Add(new Vector3D());
                }
            }

            if (this.project.Count != this.vertex.Count)
            {
                this.project.Clear();

                for (int i = 0; i < this.vertex.Count; i++)
                {
                    this.project.Add(new Vector3D());
                }
            }

            //Process vertices
            for (int i = 0; i < this.vertex.Count; i++)
            {
                // Unlike Render, copies are stored here, so later in-place edits to vertex do not
                // reach project until the next render.
                this.project[i] = this.transform[i].Copy();
            }

            // Depth testing is enabled only while the shadow triangles are drawn.
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glPushMatrix();

            if (scale != null)
            {
                Gl.glScaled(scale.X, scale.Y, scale.Z);
            }

            if (translate != null)
            {
                Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            }

            if (rotate == null)
            {
                rotate = new Vector3D();
            }

            if (rotate != null)
            {
                // The extra 90 degrees about X maps (x, y, z) to (x, −z, y). A point at height 5,
                // (0,0,5), becomes (0,−5,0), laying the model's height along −Y.
                Gl.glRotatef(rotate.X + 90f, 1.0f, 0.0f, 0.0f);
                Gl.glRotatef(rotate.Y, 0.0f, 1.0f, 0.0f);
                Gl.glRotatef(rotate.Z, 0.0f, 0.0f, 1.0f);
            }

                    // Set once before glBegin, so every shadow vertex is opaque black.
                    Gl.glColor4f(
                       0,
                       0,
                       0,
                       1);

            

            {


                // All triangles go into a single glBegin/glEnd batch.
                Gl.glBegin(Gl.GL_TRIANGLES);
                
                    for (int i = 0; i < this.tris.Count; i++)
                    {
                        int iL = this.tris[i][0];
                        int iC = this.tris[i][1];
                        int iR = this.tris[i][2];

                       
                        Gl.glVertex3f(
                            project[iL].X,
                            project[iL].Y,
                            project[iL].Z);

                        Gl.glVertex3f(
                            project[iC].X,
                            project[iC].Y,
                            project[iC].Z);
                         
                        Gl.glVertex3f(
                            project[iR].X,
                            project[iR].Y,
                            project[iR].Z);
                    }
                    
                Gl.glEnd();
            }

            // Pops the matrix pushed before the shadow was drawn.
            Gl.glPopMatrix();

            Gl.glDisable(Gl.GL_DEPTH_TEST);

            // Resets the colour to white after the black shadow.
            Gl.glColor4f(1, 1, 1, 1);

        }

    }
}
