/*
 * Holds a vertex-animated triangle mesh. It has one shared triangle index list and one shared
 * texture coordinate list, plus named animations whose frames each carry their own vertex
 * positions. Loaders fill it from a binary model layout, from .c3d text, from .cc3d binary with
 * quantised vertices and occlusion shading cached in a companion .amb file, or from an IsoModel;
 * SaveModel writes the binary layout back. The animated render paths clamp the fractional frame,
 * blend its two neighbouring frames into the shared tweenList buffer and draw triangleList through
 * the frame's own setup. Static models draw the "base" frame from vertex buffers made by IsStatic.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

using Resources.Textures;

using Utility.Graphics;

using Cricket.Main;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

using Tao.OpenGl;

#endregion

namespace Resources.Models
{
    //
    ///////////////////////////////////////////////////////////////////
    /// <summary>
    /// A complex 3D model with fixed mesh animation.
    /// </summary>
    
    public class AnimatedModel
    {
        #region Static Data

        public static bool InvertFaces = false;
        /// <summary>
        /// Position and rotation read by RenderStatic's visibility test. Callers set them before
        /// calling RenderStatic, or Render3D on a static model, because neither call passes a
        /// transform of its own to that test.
        /// </summary>
        public static Vector3D staticPosition = new Vector3D();
        public static Vector3D staticRotation = new Vector3D();

        /// <summary>
        /// Checked by RenderStatic: in Test mode, the time-of-day grey level for textures whose
        /// file name contains "light" is forced to zero.
        /// </summary>
        public static GameInstance.GameMode mode = GameInstance.GameMode.None;

        #endregion

        #region Properties

        /// <summary>
        /// Named integer lists filled by LoadRegion. Each name must be new, because Dictionary.Add
        /// throws on a duplicate key.
        /// </summary>
        public Dictionary<string, List<int> > region = new Dictionary<string, List<int>>();

        /// <summary>
        /// Upward axis, Z, handed to OpenGL.StartShadows for every flood light in Cache3DShadow.
        /// </summary>
        private static Vector3D up = new Vector3D(0, 0, 1);

        #endregion

        #region Public Data

        /// <summary>
        /// Animations keyed by name. Every frame indexes into the same triangleList and
        /// textureCoordinateList and blends through the one tweenList, so all frames need the same
        /// vertex count and vertex order.
        /// </summary>
        public Dictionary<string, ModelAnimation> Animations = new Dictionary<string, ModelAnimation>();

        /// <summary>
        /// Scratch buffer for the blended pose. It is allocated on the first render with that
        /// frame's vertex count, then reused by every later render of any animation.
        /// </summary>
        public float[,] tweenList;
        /// <summary>
        /// One row per triangle, each holding three 16-bit vertex indices, drawn as
        /// GL_UNSIGNED_SHORT and shared by all frames.
        /// </summary>
        public ushort[,] triangleList;
        /// <summary>
        /// One row of two floats per vertex. LoadC3D and LoadCC3D set it to null when the file
        /// holds no coordinates; TextureCoordinateCount, SaveModel and IsStatic then throw when
        /// they read its Length.
        /// </summary>
        public float[,] textureCoordinateList;

        public Texture texture;

        Random r = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Key the texture was registered under in TextureManager. The loaders fill it; SaveModel
        /// falls back to the texture's Filename when it is null.
        /// </summary>
        public string textureName;

        /// <summary>
        /// When true, Render3D turns on alpha testing with GL_GREATER 0, so fragments with zero
        /// alpha are discarded.
        /// </summary>
        public bool alphaTest;

        /// <summary>
        /// Single-element arrays holding OpenGL buffer names created by the IsStatic setter; Close
        /// deletes whichever exist.
        /// </summary>
        public int[] vboVertex;
        public int[] vboFaces;
        public int[] vboTexture;
        public bool isStatic = false;

        public float scaleZ = 1;

        public float[] matrix = new float[16];
        /// <summary>
        /// Copy of the current frame's gmatrix, refreshed on every non-static Render3D call so
        /// callers can read the transform last used.
        /// </summary>
        public double[] gmatrix = new double[16];

        #endregion

        #region Accessors

        /// <summary>
        /// Adds a new list under name, then reads one integer per line from the file into it. A
        /// duplicate name makes Add throw before the file is opened; a blank or non-numeric line
        /// makes Int32.Parse throw.
        /// </summary>
        public void LoadRegion(string name, string filename)
        {
            region.Add(name, new List<int>());

            StreamReader read = new StreamReader(filename);

            while (!read.EndOfStream)
            {
                region[name].Add(Int32.Parse(read.ReadLine()));
            }

            read.Close();
        }

        public bool AlphaTest
        {
            get { return alphaTest; }
            set { alphaTest = value; }
        }
        /// <summary>
        /// Length of a two-dimensional array counts every element, so halving it gives the row
        /// count: a 100 by 2 list has Length 200 and yields 100.
        /// </summary>
        public int TextureCoordinateCount { get { return textureCoordinateList.Length / 2; } }

        #endregion

        #region Methods

        #region Constructors

        public bool cullFaces = true;

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="AnimatedModel" /> class.
        /// </summary>
        public AnimatedModel()
        {
        }

        /// <summary>
        /// Loads the model from the specified file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="scale">The scale.</param>

        public void LoadModel(string filename, Vector3D scale)
        {

            // Open the file for reading

            BinaryReader read = new BinaryReader(new FileStream(filename, FileMode.Open));

            // Read in the texture coordinates
            int textureCoordinateCount = read.ReadInt32();

            // Layout read here, in order: an int32 coordinate count with two floats each; an int32
            // triangle count with three uint16 indices each; a 128-character null-padded texture
            // name; an int32 animation count; then, per animation, a 128-character name and an
            // int32 frame count; and per frame an int32 vertex count followed by three floats per
            // vertex.
            textureCoordinateList = new float[textureCoordinateCount, 2];

            for (int textureCoordinateIndex = 0; textureCoordinateIndex < textureCoordinateCount; textureCoordinateIndex++)
            {

                textureCoordinateList[textureCoordinateIndex, 0] = read.ReadSingle();
                textureCoordinateList[textureCoordinateIndex, 1] = read.ReadSingle();

            }

            // Read in the triangles

            int triangleCount = read.ReadInt32();

            triangleList = new ushort[triangleCount, 3];

            for (int triangleIndex = 0; triangleIndex < triangleCount; triangleIndex++)
            {

                triangleList[triangleIndex, 0] = read.ReadUInt16();
                triangleList[triangleIndex, 1] = read.ReadUInt16();
                triangleList[triangleIndex, 2] = read.ReadUInt16();

            }

            // Get the texture

            char[] chr = new char[128];

            // ReadChars takes 128 characters through the reader's encoding, UTF-8 by default, so
            // for ASCII names this is exactly 128 bytes. The name ends at the first null, or after
            // all 128 characters.
            chr = read.ReadChars(128);

            textureName = "";
            for (int i = 0; i < 128; i++)
            {
                if (((chr[i] == 0)))
                {
                    break;
                }
                textureName = textureName + chr[i];
            }

            // An unknown texture name is registered with a default TextureDescription before the
            // lookup, so GetTexture finds an entry; a name already known keeps its existing
            // description.
            if (!TextureManager.Instance.FindTexture(textureName)) TextureManager.Instance.AddTexture(textureName, new TextureDescription());

            Texture = TextureManager.Instance.GetTexture(textureName);

            // Read in the animation data

            int animationCount = read.ReadInt32();

            for (int animationIndex = 0; animationIndex < animationCount; animationIndex++)
            {

                chr = read.ReadChars(128);
                string animationName = "";
                int maxl;
                for (maxl = 0; maxl < 128 ; maxl++)
                {
                    if (((chr[maxl] == 0)))
                    {
                        break;
                    }
                    animationName = animationName + chr[maxl];
                }

                ModelAnimation animation = new ModelAnimation();

                int frameCount = read.ReadInt32();

                for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
                {

                    int vertexCount = read.ReadInt32();

                    ModelFrame frame = new ModelFrame();
                    frame.vertexList = new float[vertexCount, 3];

                    for (int vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
                    {

                        // The second and third stored components go into indices 2 and 1, while
                        // scale is applied in file order. File values (1,2,3) with scale (2,2,2)
                        // become (2,6,4). SaveModel writes index 2 before index 1, which restores
                        // the file order.
                        frame.vertexList[vertexIndex, 0] = read.ReadSingle() * scale.X;
                        frame.vertexList[vertexIndex, 2] = read.ReadSingle() * scale.Y;
                        frame.vertexList[vertexIndex, 1] = read.ReadSingle() * scale.Z;



                    }

                    animation.Frames.Add(frame);

                }

                // Add throws if two animations in the file share a name.
                Animations.Add(animationName, animation);

            }

            read.Close();

        }

        /// <summary>
        /// Writes the layout LoadModel reads, with each vertex's second and third components
        /// swapped as LoadModel swaps them back.
        /// CreateNew throws if the file already exists.
        /// </summary>
        public void SaveModel(string filename)
        {
            BinaryWriter write = new BinaryWriter(new FileStream(filename, FileMode.CreateNew));

            // Counts come from total element counts: Length / 2 for the two-column coordinate list
            // and Length / 3 for the triangle rows.
            write.Write(textureCoordinateList.Length / 2);

            for (int i = 0; i < textureCoordinateList.Length / 2; i++)
            {
                write.Write(textureCoordinateList[i, 0]);
                write.Write(textureCoordinateList[i, 1]);
            }

            write.Write(triangleList.Length / 3);
            for (int i = 0; i < triangleList.Length / 3; i++)
            {
                // Casting to short keeps the same 16 bits, so LoadModel's ReadUInt16 recovers
                // indices above 32767 unchanged.
                write.Write((short)triangleList[i, 0]);
                write.Write((short)triangleList[i, 1]);
                write.Write((short)triangleList[i, 2]);
            }

            char[] chr = new char[128];
            // Names must fit in 128 characters, because a longer one overruns chr and throws.
            // Shorter names leave the rest of the buffer as nulls, which LoadModel reads as the
            // end of the name.
            if (textureName == null) textureName = texture.Filename;
            for (int i = 0; i < textureName.Length ; i++)
                chr[i] = textureName[i];
            write.Write(chr,0,128);

            write.Write(Animations.Keys.Count);
            foreach (string key in Animations.Keys)
            {
                chr = new char[128];
                for (int i = 0; i < key.Length; i++) chr[i] = key[i];
                write.Write(chr, 0, 128);

                write.Write(Animations[key].Frames.Count);
                for (int j = 0; j < Animations[key].Frames.Count; j++)
                {
                    write.Write(Animations[key].Frames[j].vertexList.Length / 3);
                    for (int i = 0; i < Animations[key].Frames[j].vertexList.Length / 3; i++)
                    {
                        // Index 2 is written before index 1, so the stored order matches the
                        // layout LoadModel reads and swaps back.
                        write.Write(Animations[key].Frames[j].vertexList[i, 0]);
                        write.Write(Animations[key].Frames[j].vertexList[i, 2]);
                        write.Write(Animations[key].Frames[j].vertexList[i, 1]);
                    }
                }
            }
            write.Close();

        }

        public void SaveNormals(string filename)
        {
            // Writes each frame's normals back to back, in Animations key order, with no header or
            // counts. LoadNormals must read into a model whose animations and frames enumerate in
            // the same order with the same sizes. CreateNew throws if the file already exists.
            BinaryWriter write = new BinaryWriter(new FileStream(filename, FileMode.CreateNew));
            foreach (string key in Animations.Keys)
            {
                for (int j = 0; j < Animations[key].Frames.Count; j++)
                {
                    Animations[key].Frames[j].SaveNormals(write);
                }
            }
            write.Close();
        }

        public void LoadNormals(string filename)
        {
            // Reads normals in the same key and frame order SaveNormals wrote them; each frame's
            // LoadNormals consumes its own share of the stream.
            BinaryReader read = new BinaryReader(new FileStream(filename, FileMode.Open));
            foreach (string key in Animations.Keys)
            {
                for (int j = 0; j < Animations[key].Frames.Count; j++)
                {
                    Animations[key].Frames[j].LoadNormals(read);
                }
            }
            read.Close();
        }

		/// <summary>
		/// Generates an animation model by the specified IsoModel base model.
		/// </summary>
		/// <param name="model">The IsoModel.</param>

		public AnimatedModel(IsoModel model)
		{

            // GetCoords fills both arrays through ref. Missing texture coordinates are replaced
            // with (0,0) in that array before copying.
            Vector2D[] texCoords = null;
            Vector3D[] vertices = null;
            model.GetCoords(ref texCoords, ref vertices);

            textureCoordinateList = new float[texCoords.Length, 2];
            for (int i = 0; i < texCoords.Length; i++)
            {
                if (texCoords[i] == null) texCoords[i] = new Vector2D(0, 0);
                textureCoordinateList[i, 0] = texCoords[i].X;
                textureCoordinateList[i, 1] = texCoords[i].Y;
            }

            ModelFrame frame = new ModelFrame();
            frame.vertexList = new float[vertices.Length, 3];
            // Colours start white and fully opaque, since this source carries no shading data.
            frame.colourList = new float[vertices.Length, 4];
            for (int i = 0; i < vertices.Length; i++)
            {
                frame.vertexList[i, 0] = vertices[i].X;
                frame.vertexList[i, 1] = vertices[i].Y;
                frame.vertexList[i, 2] = vertices[i].Z;
                frame.colourList[i, 0] = 1;
                frame.colourList[i, 1] = 1;
                frame.colourList[i, 2] = 1;
                frame.colourList[i, 3] = 1;
            }
            
            triangleList = new ushort[model.Tris.Count, 3];
            for (int i = 0; i < model.Tris.Count; i++)
            {
                // Each triangle copies as many indices as its source entry holds; an entry longer
                // than three would run past the row.
                for (int j = 0; j < model.Tris[i].Length; j++)
                {
                    triangleList[i, j] = (ushort)model.Tris[i][j];
                }
            }

            // Ground runs on the single frame before it is stored, so its lowest vertex sits at Z
            // 0.
            frame.Ground();

            ModelAnimation animation = new ModelAnimation();
            animation.Frames.Add(frame);

            // Stored under "base", the key that IsStatic and RenderStatic read frame 0 from.
            Animations.Add("base", animation);

            Texture = model.Texture;

		}

        public void RenderShadows(string filename, string sheet)
        {

            // Draws every frame of every animation side by side into the back buffer under a 2D
            // camera. It then reads the buffer into a bitmap saved at filename and writes a
            // matching .ss sprite sheet giving each frame's rectangle. Render receives texturize
            // false here, the only difference from RenderBaked.
            Camera2D camera = new Camera2D();
            camera.Zoom = 1;
            camera.Apply();

            Gl.glDrawBuffer(Gl.GL_BACK);
            // The buffer is cleared to red; the clear colour is set back to white after the
            // readback.
            Gl.glClearColor(1.0f, 0.0f, 0.0f, 0.0f);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            // x and y are the top-left corner of the next slot, my is the tallest frame extent in
            // the current row, and mx is the one-pixel gap between slots and rows.
            int originx = 2;
            int originy = 2;

            int x = originx;
            int y = originy;

            int my = 0;
            int mx = 1;

            Gl.glScalef(1, 1, 1);

            Dictionary<string, List<int[]> > bounds = new Dictionary<string, List<int[]>>();
            // Fixed view: 15 degrees about X, about 0.262 radians, and 180 degrees about Y, which
            // is pi. Each animation's DefaultRotation is added to it for the bounding box, and
            // again inside Render for drawing.
            Vector3D rot = new Vector3D((15 / 360.0f) * (float)(2 * Math.PI), (180.0f / 360.0f) * (float)(2 * Math.PI), 0);

            foreach (KeyValuePair<string, ModelAnimation> kvp in Animations)
            {

                if (!bounds.ContainsKey(kvp.Key))
                {
                    bounds.Add(kvp.Key, new List<int[]>());
                }

                int frameI = 0;
                foreach (ModelFrame f in kvp.Value.Frames)
                {

                    //Draw Overlays
                    Gl.glColor4f(1, 1, 1, 1);
                    // The projected box is [minX, minY, maxX, maxY]. tw and th are its size; mx2
                    // and my2 are its minimum corner, which the drawing offset subtracts so that
                    // corner lands at (x, y). For a box (-10,-20,30,40) at x = y = 2: drawn at
                    // (12,22), rectangle (2,2,42,62), and x moves on to 2 + 40 + 1 + 10 = 53.
                    int[] xy = f.GetProjectedBoundingBox(rot.Add(kvp.Value.DefaultRotation));
                    
                    int tw = xy[2] - xy[0];
                    int th = xy[3] - xy[1];

                    xy[2] = xy[2] - xy[0];
                    xy[3] = xy[3] - xy[1];
                    int mx2 = xy[0];
                    int my2 = xy[1];
                    xy[0] = 0;
                    xy[1] = 0;

                    // A frame that would reach the window's right edge wraps to a new row, placed
                    // below the tallest extent seen so far plus the gap.
                    if (x + (-mx2) + tw + mx >= OpenGL.Width)
                    {
                        x = originx;
                        y = y + my + mx;


                    }
                    // Render looks the animation up by its Name property rather than by the
                    // dictionary key, so the two must match.
                    Render(rot, new Vector3D((x - mx2),((y - my2)),0), camera, kvp.Value.Name, (float)frameI,false,false);
                    bounds[kvp.Key].Add(new int[4] { x, y, x +tw, y +th });

                    x += (tw + mx-mx2);
                    if (th - my2 > my) my = th - my2;

                    frameI++;

                }
            }

            Gl.glReadBuffer(Gl.GL_BACK);

            byte[] pixels = new byte[OpenGL.Width * OpenGL.Height * 4];
            // glReadPixels returns rows from the bottom up, four bytes per pixel. The loop writes
            // read row i to image row Height - 1 - i, so at a height of 600 the first row read
            // becomes row 599. Alpha is dropped.
            Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height);
            int index = 0;
            for (int i = 0; i < OpenGL.Height; i++)
            {
                for (int j = 0; j < OpenGL.Width; j++)
                {
                    image.SetPixel(j, OpenGL.Height - 1 - i, System.Drawing.Color.FromArgb(pixels[index], pixels[index + 1], pixels[index + 2]));
                    index += 4;
                }
            }


            image.Save(filename);

            Gl.glClearColor(1.0f, 1.0f, 1.0f, 1.0f);

            // The sheet name replaces the last three characters of filename with "ss", so
            // "frames.png" gives "frames.ss".
            filename = filename.Substring(0, filename.Length - 3) + "ss";
            StreamWriter write = new StreamWriter(filename);
            // The sheet and the sprite both take the sheet name. The texture name is left empty
            // with black marked transparent, and each animation lists its frames in drawing order
            // with x, y, width and height.
            write.WriteLine("<spritesheet name=\"" + sheet + "\">");
            write.WriteLine("\t<sprite name=\"" + sheet + "\">");
            write.WriteLine("\t\t<texture name=\"\">");
            write.WriteLine("\t\t\t<transparent>0,0,0</transparent>");
            write.WriteLine("\t\t</texture>");
            foreach (string key in bounds.Keys)
            {
                write.WriteLine("\t\t<animation name=\"" + key + "\">");
                for (int i = 0; i < bounds[key].Count; i++)
                {
                    write.WriteLine("\t\t\t<frame>");
                    write.WriteLine("\t\t\t\t<x>" + bounds[key][i][0] + "</x>");
                    write.WriteLine("\t\t\t\t<y>" + bounds[key][i][1] + "</y>");
                    write.WriteLine("\t\t\t\t<w>" + (bounds[key][i][2] - bounds[key][i][0]) + "</w>");
                    write.WriteLine("\t\t\t\t<h>" + (bounds[key][i][3] - bounds[key][i][1]) + "</h>");
                    write.WriteLine("\t\t\t</frame>");
                }
                write.WriteLine("\t\t</animation>");

            }
            write.WriteLine("\t</sprite>");
            write.WriteLine("</spritesheet>");

            write.Close();

            // Undo pairs with the Apply at the start of the method.
            camera.Undo();

        }

        public void RenderBaked(string filename, string sheet)
        {

            // Same packing, readback and sprite sheet export as RenderShadows, but Render is
            // passed texturize true, so frames are drawn with their texture.
            Camera2D camera = new Camera2D();
            camera.Zoom = 1;
            camera.Apply();

            Gl.glDrawBuffer(Gl.GL_BACK);
            Gl.glClearColor(1.0f, 0.0f, 0.0f, 0.0f);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            int originx = 2;
            int originy = 2;

            int x = originx;
            int y = originy;

            int my = 0;
            int mx = 1;

            Gl.glScalef(1, 1, 1);

            Dictionary<string, List<int[]>> bounds = new Dictionary<string, List<int[]>>();
            Vector3D rot = new Vector3D((15 / 360.0f) * (float)(2 * Math.PI), (180.0f / 360.0f) * (float)(2 * Math.PI), 0);

            foreach (KeyValuePair<string, ModelAnimation> kvp in Animations)
            {

                if (!bounds.ContainsKey(kvp.Key))
                {
                    bounds.Add(kvp.Key, new List<int[]>());
                }

                int frameI = 0;
                foreach (ModelFrame f in kvp.Value.Frames)
                {

                    //Draw Overlays
                    Gl.glColor4f(1, 1, 1, 1);
                    int[] xy = f.GetProjectedBoundingBox(rot.Add(kvp.Value.DefaultRotation));

                    int tw = xy[2] - xy[0];
                    int th = xy[3] - xy[1];

                    xy[2] = xy[2] - xy[0];
                    xy[3] = xy[3] - xy[1];
                    int mx2 = xy[0];
                    int my2 = xy[1];
                    xy[0] = 0;
                    xy[1] = 0;

                    if (x + (-mx2) + tw + mx >= OpenGL.Width)
                    {
                        x = originx;
                        y = y + my + mx;


                    }
                    Render(rot, new Vector3D((x - mx2), ((y - my2)), 0), camera, kvp.Value.Name, (float)frameI, false,true);
                    bounds[kvp.Key].Add(new int[4] { x, y, x + tw, y + th });

                    x += (tw + mx - mx2);
                    if (th - my2 > my) my = th - my2;

                    frameI++;

                }
            }

            Gl.glReadBuffer(Gl.GL_BACK);

            byte[] pixels = new byte[OpenGL.Width * OpenGL.Height * 4];
            Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(OpenGL.Width, OpenGL.Height);
            int index = 0;
            for (int i = 0; i < OpenGL.Height; i++)
            {
                for (int j = 0; j < OpenGL.Width; j++)
                {
                    image.SetPixel(j, OpenGL.Height - 1 - i, System.Drawing.Color.FromArgb(pixels[index], pixels[index + 1], pixels[index + 2]));
                    index += 4;
                }
            }


            image.Save(filename);

            Gl.glClearColor(1.0f, 1.0f, 1.0f, 1.0f);

            filename = filename.Substring(0, filename.Length - 3) + "ss";
            StreamWriter write = new StreamWriter(filename);
            write.WriteLine("<spritesheet name=\"" + sheet + "\">");
            write.WriteLine("\t<sprite name=\"" + sheet + "\">");
            write.WriteLine("\t\t<texture name=\"\">");
            write.WriteLine("\t\t\t<transparent>0,0,0</transparent>");
            write.WriteLine("\t\t</texture>");
            foreach (string key in bounds.Keys)
            {
                write.WriteLine("\t\t<animation name=\"" + key + "\">");
                for (int i = 0; i < bounds[key].Count; i++)
                {
                    write.WriteLine("\t\t\t<frame>");
                    write.WriteLine("\t\t\t\t<x>" + bounds[key][i][0] + "</x>");
                    write.WriteLine("\t\t\t\t<y>" + bounds[key][i][1] + "</y>");
                    write.WriteLine("\t\t\t\t<w>" + (bounds[key][i][2] - bounds[key][i][0]) + "</w>");
                    write.WriteLine("\t\t\t\t<h>" + (bounds[key][i][3] - bounds[key][i][1]) + "</h>");
                    write.WriteLine("\t\t\t</frame>");
                }
                write.WriteLine("\t\t</animation>");

            }
            write.WriteLine("\t</sprite>");
            write.WriteLine("</spritesheet>");

            write.Close();

            camera.Undo();

        }

        public void Scale(Vector3D scale)
        {

            // Multiplies components by storage index in every frame (0 by X, 1 by Y, 2 by Z), with
            // no swap, unlike the scale argument of LoadModel.
            foreach (string key in Animations.Keys)
            {

                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {
                        Animations[key].Frames[i].vertexList[j, 0] *= scale.X;
                        Animations[key].Frames[i].vertexList[j, 1] *= scale.Y;
                        Animations[key].Frames[i].vertexList[j, 2] *= scale.Z;
                    }
                }

            }


        }

        public void Normalize()
        {

            foreach (string key in Animations.Keys)
            {

                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    // Bounds start at the opposite extremes so the first vertex sets both. Each
                    // frame is measured on its own, so frames of one animation can be stretched by
                    // different amounts.
                    Vector3D max = new Vector3D(float.MinValue, float.MinValue, float.MinValue);
                    Vector3D min = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {
                        max.X = Math.Max(max.X, Animations[key].Frames[i].vertexList[j, 0]);
                        max.Y = Math.Max(max.Y, Animations[key].Frames[i].vertexList[j, 1]);
                        max.Z = Math.Max(max.Z, Animations[key].Frames[i].vertexList[j, 2]);

                        min.X = Math.Min(min.X, Animations[key].Frames[i].vertexList[j, 0]);
                        min.Y = Math.Min(min.Y, Animations[key].Frames[i].vertexList[j, 1]);
                        min.Z = Math.Min(min.Z, Animations[key].Frames[i].vertexList[j, 2]);
                    }

                    float xRange = max.X - min.X;
                    float yRange = max.Y - min.Y;
                    float zRange = max.Z - min.Z;
                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {

                        // Each axis is mapped onto 0 to 1: X from -2 to 6 becomes (x + 2) / 8, so
                        // 2 maps to 0.5. A flat axis divides by 1 instead of 0, leaving every
                        // value on it at 0.
                        Animations[key].Frames[i].vertexList[j, 0] = (Animations[key].Frames[i].vertexList[j, 0] - min.X) / (xRange != 0 ? max.X - min.X : 1);
                        Animations[key].Frames[i].vertexList[j, 1] = (Animations[key].Frames[i].vertexList[j, 1] - min.Y) / (yRange != 0 ? max.Y - min.Y : 1);
                        Animations[key].Frames[i].vertexList[j, 2] = (Animations[key].Frames[i].vertexList[j, 2] - min.Z) / (zRange != 0 ? max.Z - min.Z : 1);
                    }
                }

            }


        }

        public void Center()
        {

            foreach (string key in Animations.Keys)
            {

                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    Vector3D max = new Vector3D(float.MinValue, float.MinValue, float.MinValue);
                    Vector3D min = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {
                        max.X = Math.Max(max.X, Animations[key].Frames[i].vertexList[j, 0]);
                        max.Y = Math.Max(max.Y, Animations[key].Frames[i].vertexList[j, 1]);
                        max.Z = Math.Max(max.Z, Animations[key].Frames[i].vertexList[j, 2]);

                        min.X = Math.Min(min.X, Animations[key].Frames[i].vertexList[j, 0]);
                        min.Y = Math.Min(min.Y, Animations[key].Frames[i].vertexList[j, 1]);
                        min.Z = Math.Min(min.Z, Animations[key].Frames[i].vertexList[j, 2]);
                    }

                    float xRange = max.X - min.X;
                    float yRange = max.Y - min.Y;
                    float zRange = max.Z - min.Z;

                    // The shift is half the extent, subtracted from every vertex. An axis running
                    // 0 to 1 ends up -0.5 to 0.5, while one running -2 to 6 shifts by 4 to -6 to
                    // 2. Each frame uses its own extent.
                    xRange /= 2; yRange /= 2; zRange /= 2;

                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {

                        Animations[key].Frames[i].vertexList[j, 0] = (Animations[key].Frames[i].vertexList[j, 0] - xRange);
                        Animations[key].Frames[i].vertexList[j, 1] = (Animations[key].Frames[i].vertexList[j, 1] - yRange);
                        Animations[key].Frames[i].vertexList[j, 2] = (Animations[key].Frames[i].vertexList[j, 2] - zRange);
                    }
                }

            }


        }

        public void Ground(float z = 0)
        {

            foreach (string key in Animations.Keys)
            {

                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    // Per frame, Z is shifted so the lowest vertex lands at -z. Z from 3 to 10
                    // becomes 0 to 7 with the default z of 0, and -1 to 6 with z = 1; X and Y are
                    // left as they are.
                    Vector3D min = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {
                        min.X = Math.Min(min.X, Animations[key].Frames[i].vertexList[j, 0]);
                        min.Y = Math.Min(min.Y, Animations[key].Frames[i].vertexList[j, 1]);
                        min.Z = Math.Min(min.Z, Animations[key].Frames[i].vertexList[j, 2]);
                    }

                    for (int j = 0; j < Animations[key].Frames[i].VertexCount; j++)
                    {

                        Animations[key].Frames[i].vertexList[j, 2] = (Animations[key].Frames[i].vertexList[j, 2] - min.Z - z);
                    }
                }

            }


        }

        private void LoadC3D(string filename, float[] scale, bool swap)
        {



            using (StreamReader reader = new StreamReader(filename))
            {
                // Text layout, one item per line: the triangle count and one comma-separated index
                // triple per triangle; the coordinate count; the texture file name; the coordinate
                // pairs; the animation count; then per animation its name and frame count; and per
                // frame a vertex count, an origin line, a size line and one comma-separated
                // quantised vertex per line.
                int numberOfTriangles = Int32.Parse(reader.ReadLine());

                triangleList = new ushort[numberOfTriangles, 3];
                for (int i = 0; i < numberOfTriangles; i++)
                {
                    string[] parts = reader.ReadLine().Split(',');
                    for (int j = 0; j < parts.Length; j++)
                    {
                        triangleList[i, j] = UInt16.Parse(parts[j]);
                    }
                }

                int numberTextureCoordinateVerts = Int32.Parse(reader.ReadLine());

                textureName = reader.ReadLine();

                string currentDirectory = System.IO.Directory.GetCurrentDirectory();
                // The texture resolves relative to the model's folder, found from the last
                // backslash only. The working directory is switched there for AddTexture and then
                // set back. With no backslash, dir is null and the key becomes a backslash
                // followed by the name.
                string dir = filename.LastIndexOf("\\") != -1 ? filename.Substring(0, filename.LastIndexOf("\\")) : null;

                if (dir != null)System.IO.Directory.SetCurrentDirectory(dir);

                textureName = dir+"\\"+textureName;

                TextureManager.Instance.AddTexture(textureName, null);

                Texture = TextureManager.Instance.GetTexture(textureName);

                System.IO.Directory.SetCurrentDirectory(currentDirectory);

                

                if (numberTextureCoordinateVerts == 0)
                {
                    textureCoordinateList = null;
                }
                else
                {

                //Load the Texture Coordinate List
                    textureCoordinateList = new float[numberTextureCoordinateVerts, 2];
                    for (int i = 0; i < numberTextureCoordinateVerts; i++)
                    {
                        string[] parts = reader.ReadLine().Split(',');
                        for (int j = 0; j < parts.Length; j++)
                        {
                            textureCoordinateList[i, j] = float.Parse(parts[j]);
                        }
                    }

                }

                //Load the Animation definitions
                int numberAnimations = Int32.Parse(reader.ReadLine());
                for (int a = 0; a < numberAnimations; a++)
                {

                    //Load and construct animation
                    string animationName = reader.ReadLine();
                    ModelAnimation animation = new ModelAnimation();
                    animation.Name = animationName;
                    Animations.Add(animationName, animation);

                    //Load the frames
                    int numberFrames = Int32.Parse(reader.ReadLine());

                    for (int i = 0; i < numberFrames; i++)
                    {

                        //Load and construct the frame
                        int numberVerts = Int32.Parse(reader.ReadLine());
                        ModelFrame frame = new ModelFrame();
                        animation.Frames.Add(frame);
                        frame.vertexList = new float[numberVerts, 3];
                        frame.projectedList = new float[numberVerts, 3];
                        frame.vertexNormalList = new float[numberVerts, 3];
                        frame.faceNormalList = new float[numberOfTriangles, 3];

                        //Get the origin and the normalization size.
                        string[] parts = reader.ReadLine().Split(',');
                        float[] ori = new float[3] { float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]) };
                        parts = reader.ReadLine().Split(',');
                        float[] siz = new float[3] { float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]) };

                        //Load the verts and normalize them according to the above
                        for (int j = 0; j < numberVerts; j++)
                        {
                            parts = reader.ReadLine().Split(',');

                            for (int k = 0; k < parts.Length; k++)
                            {
                                // Stored values map linearly from 0..65535 onto origin..origin +
                                // size, then scale is applied per component. With origin -1, size
                                // 2 and a stored 49151, the result is about 0.5 before scaling.
                                frame.vertexList[j, k] = float.Parse(parts[k]) / 65535.0f * siz[k] + ori[k];
                                frame.vertexList[j, k] *= scale[k];
                            }

                        }

                        // The frame's Center runs first and Ground last, so grounding acts on the
                        // axes as they stand after the optional Swap(1, 2).
                        frame.Center();
                        frame.colourList = new float[numberVerts, 4];

                        if (swap) frame.Swap(1, 2);

                        frame.Ground();

                    }


                }


            }

        }

        /// <summary>
        /// Writes the per-vertex shading that LoadAMB reads back: a 16-bit animation count, then
        /// per animation a 128-character null-terminated name and a 16-bit frame count, then per
        /// frame a 16-bit colour count followed by red, green and blue floats. Alpha is not stored.
        /// </summary>
        private void SaveAMB(string filename)
        {

            BinaryWriter write = new BinaryWriter(new FileStream(filename, FileMode.CreateNew));

            write.Write((short)Animations.Keys.Count);

            foreach (string key in Animations.Keys)
            {

                char[] chr = new char[128];

                for (int i = 0; i < key.Length; i++) chr[i] = key[i];
                // A key of exactly 128 characters leaves no room for this terminator and throws;
                // shorter keys are padded with nulls.
                chr[key.Length] = '\0';

                // Written through the writer's encoding, so the field is 128 bytes only for ASCII
                // keys; LoadAMB reads it back as 128 characters.
                write.Write(chr);

                write.Write((short)Animations[key].Frames.Count);
                
                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    write.Write((short)Animations[key].Frames[i].ColourCount);
                    
                    for(int j = 0; j < Animations[key].Frames[i].ColourCount; j++)
                    {

                        write.Write(Animations[key].Frames[i].colourList[j, 0]);
                        write.Write(Animations[key].Frames[i].colourList[j, 1]);
                        write.Write(Animations[key].Frames[i].colourList[j, 2]);
                    
                    }

                }

            }

            write.Close();

        }
        /// <summary>
        /// Overwrites colours of animations that are already loaded, matched by key and frame
        /// index; an unknown key throws. Each stored value v becomes 0.75 + 0.25 * v, so 0 gives
        /// 0.75, 0.5 gives 0.875 and 1 gives 1. Alpha is left as it was.
        /// </summary>
        private void LoadAMB(string filename)
        {

            BinaryReader read = new BinaryReader(new FileStream(filename, FileMode.Open));

            Int16 num = read.ReadInt16();

            for (int i = 0; i < num; i++)
            {
                char[] chr = new char[128];
                read.Read(chr, 0, 128);
                string key = "";
                for (int l = 0; l < chr.Length; l++)
                {
                    if (((chr[l] == 0)))
                    {
                        break;
                    }
                    key = key + chr[l];
                }

                short frames = read.ReadInt16();

                for (int j = 0; j < frames; j++)
                {

                    Int16 count = read.ReadInt16();

                    // The loop runs over the frame's own colour count, so the stored count must
                    // equal it for the stream to stay aligned.
                    for (int k = 0; k < Animations[key].Frames[j].ColourCount; k++)
                    {
                        Animations[key].Frames[j].colourList[k, 0] = 0.75f + 0.25f * read.ReadSingle();
                        Animations[key].Frames[j].colourList[k, 1] = 0.75f + 0.25f * read.ReadSingle();
                        Animations[key].Frames[j].colourList[k, 2] = 0.75f + 0.25f * read.ReadSingle();
                    }
                }
            }

            read.Close();

        }

        /// <summary>
        /// Möller–Trumbore ray-triangle test. It returns the distance t along d, in multiples of
        /// d's length, or -1 for a miss, a ray parallel to the triangle, or a hit closer than
        /// 0.00001. Both windings count. A ray from (0.25,0.25,1) along (0,0,-1) against (0,0,0),
        /// (1,0,0), (0,1,0) gives det 1, u 0.25, v 0.25 and t 1.
        /// </summary>
        public float Intersect(Vector3D p, Vector3D d, Vector3D v0, Vector3D v1, Vector3D v2)
        {
            Vector3D e1, e2;  //Edge1, Edge2
            Vector3D P, Q, T;
            float det, inv_det, u, v;
            float t;

            //Find vectors for two edges sharing v0
            e1 = v1.Sub(v0);
            e2 = v2.Sub(v0);
            //Begin calculating determinant - also used to calculate U parameter
            P = Vector3D.Cross(d, e2);
            //if determinant is near zero, ray lies in plane of triangle
            det = Vector3D.Dot(e1, P);
            //NOT CULLING
            if (det > -0.00001f && det < 0.00001f) return -1;
            inv_det = 1.0f / det;

            //calculate distance from v0 to ray origin
            T = p.Sub(v0);

            //Calculate U Paramter and test bound
            u = inv_det * Vector3D.Dot(T, P);
            //The intersection lies outside of the triangle
            if (u < 0.0f || u > 1.0f) return -1;

            //prepare to test V parameter
            Q = Vector3D.Cross(T, e1);

            //Calculate V paramter and test bound
            v = inv_det * Vector3D.Dot(d, Q);
            //The intersection lies outside of the triangle
            if (v < 0.0f || u + v > 1.0f) return -1;

            // u and v are the barycentric weights of v1 and v2 and have passed their range tests,
            // so t here is the hit distance along the ray.
            t = inv_det * Vector3D.Dot(e2, Q);

            if (t > 0.00001f) return t;
            return -1;
        }

        private void LoadCC3D(string filename, float[] scale, bool swap)
        {
            // The occlusion pass below runs only when no .amb file sits beside the model. Its path
            // is formed by replacing ".cc3d", a case-sensitive match.
            bool hasAMB = File.Exists(filename.Replace(".cc3d", ".amb"));

            //Set up the directions for ray tracing the ambient occlusion
            Vector3D[] dirs = null;
            // Walks a 5 by 5 by 5 grid over -1..1 in steps of 0.5 and keeps only points where
            // every component is ±1, the cube corners. Each is scaled to unit length, about ±0.577
            // per component. The loop test fails on reaching (1,1,1) before that point is checked,
            // so dirs ends with the other seven corners.
            List<Vector3D> p_dirs = new List<Vector3D>();
            float px = -1;
            float py = -1;
            float pz = -1;
            float incrw = 0.5f;
            while (px < 1 || py < 1 || pz < 1)
            {

                float x = px - 0;
                float y = py - 0;
                float z = pz - 0;

                int dims = 0;
                if (Math.Abs(x) == 1) dims++;
                if (Math.Abs(y) == 1) dims++;
                if (Math.Abs(z) == 1) dims++;

                if ((dims > 2))
                {
                    Console.WriteLine(x + " ; " + y + " ; " + z);
                    float l = (float)Math.Sqrt(x * x + y * y + z * z);
                    x /= l;
                    y /= l;
                    z /= l;
                    p_dirs.Add(new Vector3D(x, y, z));
                }

                px += incrw;
                if (px > 1)
                {
                    px = -1;
                    py += incrw;
                    if (py > 1)
                    {
                        py = -1;
                        pz += incrw;
                    }
                }
            }
            dirs = p_dirs.ToArray();
            int num = dirs.Length;
            Console.WriteLine(num);

            using (BinaryReader reader = new BinaryReader(new FileStream(filename, FileMode.Open)))
            {

                int numberOfTriangles = reader.ReadInt32();
                //Load all the triangles
                triangleList = new ushort[numberOfTriangles, 3];
                for (int t = 0; t < numberOfTriangles; t++)
                {
                    // Indices are 32-bit in the file but kept as 16-bit for GL_UNSIGNED_SHORT
                    // drawing; a value above 65535 keeps only its low 16 bits.
                    triangleList[t, 0] = (ushort)reader.ReadUInt32();
                    triangleList[t, 1] = (ushort)reader.ReadUInt32();
                    triangleList[t, 2] = (ushort)reader.ReadUInt32();
                }

                //Load and initialize the texture
                int numberTextureVertices = reader.ReadInt32();

                // The 128-character name must contain a null: Remove cuts at the first one, and an
                // IndexOf result of -1 would make Remove throw.
                textureName = new string(reader.ReadChars(128)).Trim();
                textureName = textureName.Remove(textureName.IndexOf('\0'));

                string currentDirectory = System.IO.Directory.GetCurrentDirectory();
                string dir = filename.LastIndexOf("\\") != -1 ? filename.Substring(0, filename.LastIndexOf("\\")) : null;

                if (dir != null) System.IO.Directory.SetCurrentDirectory(dir);

                // The texture is registered under the model path plus "_" plus its file name, so
                // textures sharing a file name across models stay apart. The file itself loads
                // relative to the model's folder, made current just for this call.
                TextureManager.Instance.AddTexture(filename + "_" + textureName, textureName, null);

                textureName = filename + "_" + textureName;

                Texture = TextureManager.Instance.GetTexture(textureName);

                System.IO.Directory.SetCurrentDirectory(currentDirectory);



                //Initialise texture coordinates if there are any
                if (numberTextureVertices == 0)
                {
                    textureCoordinateList = null;
                }
                else
                {
                    textureCoordinateList = new float[numberTextureVertices, 2];
                    for (int t = 0; t < numberTextureVertices; t++)
                    {
                        textureCoordinateList[t,0] = reader.ReadSingle();
                        textureCoordinateList[t,1] = reader.ReadSingle();
                    }
                }

                //Load all the animations
                int numberOfAnimations = reader.ReadInt32();
                for (int an = 0; an < numberOfAnimations; an++)
                {
                    Console.WriteLine(an +" / "+ numberOfAnimations);
                    //Construct the model animation
                    string animationName = new string(reader.ReadChars(128)).Trim();
                    animationName = animationName.Remove(animationName.IndexOf('\0'));
                    ModelAnimation animation = new ModelAnimation();
                    animation.Name = animationName;
                    Animations.Add(animationName, animation);

                    //Load all the frames
                    int numberOfFrames = reader.ReadInt32();
                    for (int fr = 0; fr < numberOfFrames; fr++)
                    {
                        Console.WriteLine("\t"+fr+" / "+numberOfFrames);
                        //Construct the model frame
                        int numberOfVertices = reader.ReadInt32();
                        ModelFrame frame = new ModelFrame();
                        frame.model = this;
                        animation.Frames.Add(frame);
                        frame.vertexList = new float[numberOfVertices, 3];
                        frame.projectedList = new float[numberOfVertices, 3];
                        frame.vertexNormalList = new float[numberOfVertices, 3];
                        frame.faceNormalList = new float[numberOfTriangles, 3];
                        frame.colourList = new float[numberOfVertices, 4];
                     
                        //Read the origin and size part of the frame
                        float[] ori = new float[3] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
                        float[] siz = new float[3] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };

                        //Read the vertices
                        for (int vt = 0; vt < numberOfVertices; vt++)
                        {
                            // Each stored uint16 maps from 0..65535 onto origin..origin + size for
                            // its axis, with the per-frame origin and size read just above, before
                            // scale is applied, as in LoadC3D.
                            frame.vertexList[vt, 0] = ((float)reader.ReadUInt16() / 65535.0f) * siz[0] + ori[0];
                            frame.vertexList[vt, 1] = ((float)reader.ReadUInt16() / 65535.0f) * siz[1] + ori[1];
                            frame.vertexList[vt, 2] = ((float)reader.ReadUInt16() / 65535.0f) * siz[2] + ori[2];

                            frame.vertexList[vt, 0] *= scale[0];
                            frame.vertexList[vt, 1] *= scale[1];
                            frame.vertexList[vt, 2] *= scale[2];

                            // Colours start white and opaque; the occlusion pass or LoadAMB later
                            // overwrites red, green and blue.
                            frame.colourList[vt, 0] = 1;
                            frame.colourList[vt, 1] = 1;
                            frame.colourList[vt, 2] = 1;
                            frame.colourList[vt, 3] = 1;
                        }

                        //Calculate the AO component for each vertex
                        if (!hasAMB)
                        {
                            // Occlusion shading per vertex: for each direction in dirs, a ray from
                            // the vertex is tested against every triangle that does not use that
                            // vertex, stopping at the first hit closer than max_range.
                            float max_range = 20;

                            List<Thread> threads = new List<Thread>();

                            int num_threads = 1;
                            List<Vector3D> verts = new List<Vector3D>();
                            for (int vt = 0; vt < numberOfVertices; vt++)
                            {
                                verts.Add(new Vector3D(frame.vertexList[vt, 0], frame.vertexList[vt, 1], frame.vertexList[vt, 2]));
                            }

                            for (int thr = 0; thr < num_threads; thr++)
                            {
                                int th = thr;

                                // The slot th covers vertices from th * n / k up to (th + 1) * n /
                                // k, for n vertices and k = num_threads; with k at 1, one pass
                                // covers all vertices on the calling thread.
                                for (int vt = (int)(th * ((float)numberOfVertices / (float)num_threads));  vt < Math.Min(numberOfVertices, (int)((th + 1) * ((float)numberOfVertices / (float)num_threads))); vt++)
                                {

                                    float fr2 = 0;
                                    float fr2t = 0;
                                    Vector3D nv = new Vector3D(frame.vertexList[vt, 0], frame.vertexList[vt, 1], frame.vertexList[vt, 2]);

                                    for (int nt = 0; nt < num; nt++)
                                    {
                                        float min_iv = max_range;

                                        for(int fc = 0; fc < FaceCount; fc++)
                                        {
                                            if (triangleList[fc, 0] == vt
                                                || triangleList[fc, 1] == vt
                                                || triangleList[fc, 2] == vt)
                                            {
                                            }
                                            else
                                            {
                                                int map = triangleList[fc, 0];
                                                Vector3D v0 = verts[map];
                                                map = triangleList[fc, 1];
                                                Vector3D v1 = verts[map];
                                                map = triangleList[fc, 2];
                                                Vector3D v2 = verts[map];


                                                float iv = Intersect(nv, dirs[nt], v0, v1, v2);
                                                // Intersect returns either -1 or a value above
                                                // 0.00001, so any hit nearer than 20 sets min_iv and
                                                // ends the search over faces.
                                                if (iv < min_iv && iv > -1)
                                                {
                                                    min_iv = iv;
                                                    break;
                                                }
                                            }
                                        }
                                        // Each direction adds +1 when blocked and -1 when open,
                                        // and the shade is 1 - sum / count. With seven directions,
                                        // all blocked gives 0, none blocked gives 2, and three
                                        // blocked gives 1 + 1/7, about 1.14, so the result lies
                                        // between 0 and 2.
                                        if (min_iv > -1 && min_iv < max_range)
                                        {
                                            fr2+=1;
                                            fr2t++;
                                        }
                                        else
                                        {
                                            fr2 -= 1;
                                            fr2t++;
                                        }
                                    }

                                    fr2 = 1.0f - (fr2 / fr2t);
                                    if (fr2 < 0) fr2 = 0;
                                    // Red, green and blue get the same shade; alpha stays at 1.
                                    frame.colourList[vt, 2] = frame.colourList[vt, 1] = frame.colourList[vt, 0] = fr2;
                                }
                            }

                            for (int thr = 0; thr < threads.Count; thr++)
                            {
                                threads[thr].Join();
                            }
                        }

                        //Center up the vertices and place on ground
                        frame.Center();
                    
                        // The occlusion above used the vertices as loaded, before this Center, the
                        // optional Swap and Ground move them.
                        if (swap) frame.Swap(1, 2);

                        frame.Ground();

                    }
                }

            }

            // When the .amb file is missing, the colours just computed are saved and kept as
            // computed. When it exists, they are loaded and remapped to 0.75 + 0.25 * v.
            if (!File.Exists(filename.Replace(".cc3d", ".amb"))) SaveAMB(filename.Replace(".cc3d", ".amb"));
            else LoadAMB(filename.Replace(".cc3d", ".amb"));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimatedModel" /> class loading the model from the specified file.
        /// </summary>
        /// <param name="filename">The model filename.</param>
        /// <param name="scale">The model scale.</param>
		public AnimatedModel(string filename, float[] scale, bool swap)
		{
            // A .c3d extension, matched case-insensitively, selects the text loader; every other
            // name goes to the binary .cc3d loader.
            if (filename.ToLower().EndsWith(".c3d")) LoadC3D(filename, scale, swap);
            else LoadCC3D(filename, scale, swap);
		}
        #endregion

        #region Accessors

        //Properties

        public Texture Texture
        {
            get { return texture; }
            set { texture = value; }
        }
        /// <summary>
        /// Row count of triangleList, from its total element count divided by three.
        /// </summary>
        public int FaceCount    {       get { return triangleList.Length / 3;   }  }

        #endregion

        #region Methods

        //Other

        /// <summary>
        /// Prepares the render state for shadow rendering.
        /// </summary>
        public void BeginShadowRender(Vector3D rotate, Vector3D translate)
        {            
            // Only enables depth testing; EndShadowRender disables it again.
            Gl.glEnable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Enables depth testing. When there is a texture and texturize is true, it also binds the
        /// texture on unit 0 and enables the texture coordinate array. Non-static models point that
        /// array at textureCoordinateList, while static ones leave it for RenderStatic to point at
        /// the texture buffer. EndRender undoes this state.
        /// </summary>
        public void BeginRender(bool texturize = true)
        {

            Gl.glEnable(Gl.GL_DEPTH_TEST);

            if ((texture != null))
            {
                if (texturize)
                {
                    
                    Gl.glActiveTexture(Gl.GL_TEXTURE0);
                    Gl.glClientActiveTexture(Gl.GL_TEXTURE0);

                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);

                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture.ID);
                    if (!IsStatic)
                    {
                        Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, textureCoordinateList);
                    }
                    
                }
            }
        }

        public void EndShadowRender()
        {
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Ends the render state.
        /// </summary>
        public void EndRender()
        {

            // Texture state is torn down only when a texture exists, matching BeginRender; depth
            // testing is disabled in either case, so it does not stay on after a draw.
            if ((texture != null))
            {

                Gl.glClientActiveTexture(Gl.GL_TEXTURE0);
                Gl.glActiveTexture(Gl.GL_TEXTURE0);

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);

                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
            }

            

            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Prepares the animation model for rendering now by calculating the face and vertex normals (essential step to make rendering the model light correctly).
        /// </summary>

        public void Prepare()
        {

            // For every frame of every animation, face normals are computed before vertex normals,
            // each call receiving this model.
            foreach (string key in Animations.Keys)
            {

                for (int i = 0; i < Animations[key].Frames.Count; i++)
                {
                    Animations[key].Frames[i].CalculateFaceNormals(this);
                    Animations[key].Frames[i].CalculateVertexNormals(this);
                }

            }
        }

        /// <summary>
        /// Returns the gap between two angles in radians, folded into 0..pi. For example, 0.1 and
        /// 6.2 give 6.1, which is over pi; it becomes about -0.183 after subtracting 2 pi, so 0.183
        /// is returned.
        /// </summary>
        public float Diff(float a1, float a2)
        {
            float c = Math.Abs(a1 - a2);

            while (c < -Math.PI)
            {
                c += 2 * (float)Math.PI;
            }
            while (c > Math.PI)
            {
                c -= 2 * (float)Math.PI;
            }
            return Math.Abs(c);
        }

        /// <summary>
        /// Draws the animation model with a specified translation and rotation matrix.
        /// </summary>
        /// <param name="rotate">The rotation transformation.</param>
        /// <param name="translate">The translation transformation.</param>
        /// <param name="animation">The animation name to render.</param>
        /// <param name="frame">The frame of the animation to render.</param>
        /// <param name="flipX">if set to <c>true</c> flip the x-axis.</param>
		public void Render(Vector3D rotate, Vector3D translate, Camera2D camera, string animation, float frame,bool flipX, bool texturize = true)
		{



            // The frame is clamped to the animation's range, then split into a whole frame f and a
            // fraction. With four frames, 2.25 blends frames 2 and 3 at 0.75 and 0.25, so an X of
            // 10 and 14 becomes 11. A frame of 3.7 is clamped to 3 and uses frame 3 alone.
            if (frame < 0)frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;
            
            int f = (int)(frame);

            // tweenList is sized once, from the first frame ever rendered, so every animation
            // drawn later must have that same vertex count.
            if (tweenList == null) tweenList = new float[Animations[animation].Frames[f].VertexCount, 3];

            // g stops at the last frame, so the final frame blends with itself rather than with
            // frame 0.
            int g = Math.Min(Animations[animation].Frames.Count - 1, f + 1);
            float tweenAmount = frame - (int)(frame);
            float tweenInvAmount = 1 - tweenAmount;

            for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
			{

                tweenList[i, 0] = Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 0] * tweenAmount;
                tweenList[i, 1] = Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 1] * tweenAmount;
                tweenList[i, 2] = Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 2] * tweenAmount;
			}

            Gl.glDepthFunc(Gl.GL_LEQUAL);
            // Both windings are drawn; culling is off during the draw and is left off afterwards.
            Gl.glDisable(Gl.GL_CULL_FACE);

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Add(Animations[animation].DefaultRotation);
            float theta = rotate.Y;


            Animations[animation].Frames[f].scaleZ = 1;
            BeginRender(texturize);
            // The frame receives the blended tweenList together with the transform, camera, flip
            // and texturize flags, and sets up the rest of the draw state.
            Animations[animation].Frames[f].BeginRender(tweenList, rotate, translate, camera, flipX,texturize);

            // FaceCount * 3 indices are read from triangleList, covering every triangle of the
            // mesh.
            Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, triangleList);

            Animations[animation].Frames[f].EndRender();

            EndRender();

            rotate.Y = theta;

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Sub(Animations[animation].DefaultRotation); 
            Gl.glDisable(Gl.GL_CULL_FACE);
		}

        /// <summary>
        /// Gets the bounding box for the animation model.
        /// </summary>
        /// <param name="animation">The animation name to use.</param>
        /// <param name="frame">The frame of animation to use.</param>
        /// <param name="matrix">The transformation matrix.</param>
        /// <returns>the bounding box of the model as an array of vectors.</returns>
        public Vector3D[] GetBoundingBox(string animation, int frame, float[] matrix)
        {
            // Passes through to the chosen frame, which applies the given float matrix.
            return Animations[animation].Frames[frame].GetBoundingBox(matrix);
        }

        /// <summary>
        /// Gets the bounding box for the animation model.
        /// </summary>
        /// <param name="animation">The animation name to use.</param>
        /// <param name="frame">The frame of animation to use.</param>
        /// <returns>the bounding box of the model as an array of vectors.</returns>
        public Dictionary<string, Vector3D[]> GetRegionsBoundingBox(string animation, int frame, float[] matrix)
        {
            // Per-region boxes come from the chosen frame with the given matrix.
            return Animations[animation].Frames[frame].GetRegionsBoundingBox(matrix);
        }

        /// <summary>
        /// Gets the bounding box for the animation model.
        /// </summary>
        /// <param name="animation">The animation name to use.</param>
        /// <param name="frame">The frame of animation to use.</param>
        /// <param name="matrix">The transformation matrix.</param>
        /// <returns>the bounding box of the model as an array of vectors.</returns>
        public Vector3D[] GetBoundingBox(string animation, int frame, double[] matrix)
        {
            return Animations[animation].Frames[frame].GetBoundingBox(matrix);
        }

        /// <summary>
        /// Gets the center of a particular frame of animation.
        /// </summary>
        /// <param name="animation">The animation name.</param>
        /// <param name="frame">The frame of the animation.</param>
        /// <returns>the centre vertex of the frame of animation.</returns>
        public Vector3D GetCenter(string animation, int frame)
        {
            return Animations[animation].Frames[frame].GetCenter();
        }


        public void Close()
        {
            // Deletes any buffers that IsStatic created.
            if(vboVertex != null) Gl.glDeleteBuffers(1, vboVertex);
            if(vboFaces != null) Gl.glDeleteBuffers(1, vboFaces);
            if(vboTexture != null) Gl.glDeleteBuffers(1, vboTexture);

        }

        public bool IsStatic
        {
            get { return isStatic; }
            set
            {
                isStatic = value;
                // On the first switch to true, creates three buffers and uploads frame 0 of
                // "base", the texture coordinates and the triangle indices; later switches only
                // flip the flag. Sizes are in bytes: 12 per vertex, 8 per coordinate pair and 6
                // per triangle, so 100 vertices take 1200 bytes. A model with no "base" animation
                // throws here.
                if (isStatic && vboVertex == null)
                {
                    vboVertex = new int[1];
                    vboFaces = new int[1];
                    vboTexture = new int[1];
                    Gl.glGenBuffers(1, vboVertex);
                    Gl.glGenBuffers(1, vboFaces);
                    Gl.glGenBuffers(1, vboTexture);

                    Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vboVertex[0]);
                    Gl.glBufferData(Gl.GL_ARRAY_BUFFER, (IntPtr)(4 * 3 * Animations["base"].Frames[0].VertexCount), Animations["base"].Frames[0].vertexList, Gl.GL_STATIC_DRAW);
                    Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vboTexture[0]);
                    Gl.glBufferData(Gl.GL_ARRAY_BUFFER, (IntPtr)(4 * 2 * TextureCoordinateCount), textureCoordinateList, Gl.GL_STATIC_DRAW);
                    Gl.glBindBuffer(Gl.GL_ELEMENT_ARRAY_BUFFER, vboFaces[0]);
                    Gl.glBufferData(Gl.GL_ELEMENT_ARRAY_BUFFER, (IntPtr)(2 * 3 * FaceCount), triangleList, Gl.GL_STATIC_DRAW);
                    // Both bindings are cleared, so later client-array draws from managed arrays
                    // are not read as offsets into a bound buffer.
                    Gl.glBindBuffer(Gl.GL_ELEMENT_ARRAY_BUFFER, 0);
                    Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, 0);
                }
            }
        }

        /// <summary>
        /// Draws the static model from its vertex buffers.
        /// </summary>
        public void RenderStatic()
        {
            // The draw is skipped when the base frame is not visible at the shared staticRotation
            // and staticPosition.
            if (!Animations["base"].Frames[0].IsVisible(staticRotation, false, staticPosition, null)) return;

            BeginRender();

            // Textures whose file name contains "light" are blended with a grey level c = min(1,
            // (hour + minute / 60 - 17) * 0.75): 17:40 gives 0.5, 18:00 gives 0.75, and 1 is
            // reached at about 18:20. Test mode forces 0, and a null texture throws here.
            if (texture.Filename.IndexOf("light") != -1)
            {
                float i = (TimeManager.Instance.Hour + TimeManager.Instance.Minute / 60.0f);
                float c = Math.Min(1, (i - 17) * 0.75f);
                if (mode == GameInstance.GameMode.Test) c = 0;

                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                Gl.glColor4f(c, c, c, 1);
            }


            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vboVertex[0]);
            // With a buffer bound, the pointer arguments are byte offsets into it, hence
            // IntPtr.Zero.
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, IntPtr.Zero);
            Gl.glEnableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
            Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, vboTexture[0]);
            Gl.glTexCoordPointer(2, Gl.GL_FLOAT, 0, IntPtr.Zero);

            Gl.glBindBuffer(Gl.GL_ELEMENT_ARRAY_BUFFER, vboFaces[0]);
            Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, IntPtr.Zero);
            Gl.glBindBuffer(Gl.GL_ELEMENT_ARRAY_BUFFER, 0);

            Gl.glBindBuffer(Gl.GL_ARRAY_BUFFER, 0);
            Gl.glDisableClientState(Gl.GL_TEXTURE_COORD_ARRAY);
            Gl.glDisableClientState(Gl.GL_VERTEX_ARRAY);


            EndRender();
            // Blending and the white colour are reset under the same condition that set them.
            if (texture.Filename.IndexOf("light") != -1)
            {
                Gl.glDisable(Gl.GL_BLEND);
                Gl.glColor4f(1, 1, 1, 1);
            }
        }

        public float[] Render3D(Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX,string prevAnimation = null,int prevFrame = 0,float tweenTime = 0)
        {

            // A static model draws from its buffers without using any argument and returns null
            // instead of a matrix.
            if (IsStatic)
            {
                RenderStatic();
                return null;
            }
            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;

            int f = (int)(frame);

            if (tweenList == null) tweenList = new float[Animations[animation].Frames[f].VertexCount, 3];

            int next = Math.Min(Animations[animation].Frames.Count - 1, f + 1);
            float tweenAmount = frame - (int)(frame);
            float tweenInvAmount = 1 - tweenAmount;

            // Cross-fade: when a different, known previous animation is given, the blended pose is
            // mixed with frame prevFrame of that animation by tp = tweenTime / 100. A tweenTime of
            // 25 takes 25% of the new pose and 75% of the old. prevFrame is used as given, so it
            // must be a valid frame of prevAnimation.
            if (prevAnimation != null && Animations.ContainsKey(prevAnimation) && prevAnimation != animation)
            {
                float tp = tweenTime / 100.0f;
                for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
                {

                    tweenList[i, 0] = (Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 0] * tweenAmount) * tp + Animations[prevAnimation].Frames[prevFrame].vertexList[i, 0] * (1 - tp);
                    tweenList[i, 1] = (Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 1] * tweenAmount) * tp + Animations[prevAnimation].Frames[prevFrame].vertexList[i, 1] * (1 - tp);
                    tweenList[i, 2] = (Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 2] * tweenAmount) * tp + Animations[prevAnimation].Frames[prevFrame].vertexList[i, 2] * (1 - tp);
                }
            }
            else
            {
                for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
                {

                    tweenList[i, 0] = Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 0] * tweenAmount;
                    tweenList[i, 1] = Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 1] * tweenAmount;
                    tweenList[i, 2] = Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[next].vertexList[i, 2] * tweenAmount;
                }
            }

            Gl.glDepthFunc(Gl.GL_LEQUAL);

            // Wireframe mode enables culling and passes false as the frame's last argument;
            // otherwise culling is off and true is passed.
            if (!Cricket.Main.GameInstance.Wireframe) Gl.glDisable(Gl.GL_CULL_FACE);
            else Gl.glEnable(Gl.GL_CULL_FACE);

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Add(Animations[animation].DefaultRotation);
            float theta = rotate.Y;


            Animations[animation].Frames[f].scaleZ = 1;
            BeginRender(true);
            float[] matrix = Animations[animation].Frames[f].BeginRender3D(tweenList, rotate, translate, camera, flipX, !Cricket.Main.GameInstance.Wireframe);

            // Copies the transform the frame just built into this model's gmatrix.
            for (int g = 0; g < 16; g++) gmatrix[g] = Animations[animation].Frames[f].gmatrix[g];
            if (AlphaTest)
            {
                Gl.glEnable(Gl.GL_ALPHA_TEST);
                Gl.glAlphaFunc(Gl.GL_GREATER, 0);
            }           
			Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, triangleList);
            if (AlphaTest)
            {
                Gl.glDisable(Gl.GL_ALPHA_TEST);
            }
	
			Animations[animation].Frames[f].EndRender3D();

            EndRender();

            rotate.Y = theta;

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Sub(Animations[animation].DefaultRotation);

            
            Gl.glDisable(Gl.GL_CULL_FACE);
            // Returns the matrix produced by the frame's BeginRender3D.
            return matrix;
        }

        public void Render3DNoUpdate(Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX, bool texturize = true)
        {



            // Same clamping and blending as Render3D, without the static path or cross-fade. It
            // calls the frame's BeginRender3DNoUpdate and does not copy gmatrix.
            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;

            int f = (int)(frame);

            if (tweenList == null) tweenList = new float[Animations[animation].Frames[f].VertexCount, 3];

            int g = Math.Min(Animations[animation].Frames.Count - 1, f + 1);
            float tweenAmount = frame - (int)(frame);
            float tweenInvAmount = 1 - tweenAmount;

            for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
            {

                tweenList[i, 0] = Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 0] * tweenAmount;
                tweenList[i, 1] = Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 1] * tweenAmount;
                tweenList[i, 2] = Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 2] * tweenAmount;
            }

            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glDisable(Gl.GL_CULL_FACE);

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Add(Animations[animation].DefaultRotation);


            Animations[animation].Frames[f].scaleZ = 1;
            BeginRender(texturize);
            Animations[animation].Frames[f].BeginRender3DNoUpdate(tweenList, rotate, translate, camera, flipX, texturize);

            Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, triangleList);

            Animations[animation].Frames[f].EndRender3D();

            EndRender();

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Sub(Animations[animation].DefaultRotation);

            Gl.glDisable(Gl.GL_CULL_FACE);
        }
        public void Render3DShadow(Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX, bool texturize = true)
        {



            // Blends the pose as Render3D does, but never calls BeginRender or EndRender, so the
            // model sets no texture or depth state of its own; the frame's shadow begin and end
            // calls bracket the draw.
            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;

            int f = (int)(frame);

            if (tweenList == null) tweenList = new float[Animations[animation].Frames[f].VertexCount, 3];

            int g = Math.Min(Animations[animation].Frames.Count - 1, f + 1);
            float tweenAmount = frame - (int)(frame);
            float tweenInvAmount = 1 - tweenAmount;

            for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
            {

                tweenList[i, 0] = Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 0] * tweenAmount;
                tweenList[i, 1] = Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 1] * tweenAmount;
                tweenList[i, 2] = Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 2] * tweenAmount;
            }

            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glDisable(Gl.GL_CULL_FACE);

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Add(Animations[animation].DefaultRotation);
            float theta = rotate.Y;


            Animations[animation].Frames[f].scaleZ = 1;
            Animations[animation].Frames[f].BeginRender3DShadow(tweenList, rotate, translate, camera, flipX, texturize);

            Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, triangleList);

            Animations[animation].Frames[f].EndRender3DShadow();

            rotate.Y = theta;

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Sub(Animations[animation].DefaultRotation);

            Gl.glDisable(Gl.GL_CULL_FACE);
        }

        public void Begin3DShadow(Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX, bool texturize = true)
        {



            // First of three calls made with the same animation and frame. This one fills
            // tweenList and sets depth and culling state; Cache3DShadow then draws that pose once
            // per light; End3DShadow closes the frame's shadow state.
            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;

            int f = (int)(frame);

            if (tweenList == null) tweenList = new float[Animations[animation].Frames[f].VertexCount, 3];

            int g = Math.Min(Animations[animation].Frames.Count - 1, f + 1);
            float tweenAmount = frame - (int)(frame);
            float tweenInvAmount = 1 - tweenAmount;

            for (int i = 0; i < Animations[animation].Frames[f].VertexCount; i++)
            {

                tweenList[i, 0] = Animations[animation].Frames[f].vertexList[i, 0] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 0] * tweenAmount;
                tweenList[i, 1] = Animations[animation].Frames[f].vertexList[i, 1] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 1] * tweenAmount;
                tweenList[i, 2] = Animations[animation].Frames[f].vertexList[i, 2] * tweenInvAmount + Animations[animation].Frames[g].vertexList[i, 2] * tweenAmount;
            }

            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glDisable(Gl.GL_CULL_FACE);

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Add(Animations[animation].DefaultRotation);
        }

        public void Cache3DShadow(int lights,Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX, bool texturize = true)
        {
            // Uses whatever tweenList Begin3DShadow left behind; rotate is passed as given,
            // without the animation's DefaultRotation added.
            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;
            int f = (int)(frame);
            Animations[animation].Frames[f].scaleZ = 1;
            Animations[animation].Frames[f].BeginRender3DShadow(tweenList, rotate, translate, camera, flipX, texturize);
            // Draws the mesh once per flood light between StartShadows and StopShadows, so lights
            // must not exceed the number of flood lights TimeManager holds.
            for (int i = 0; i < lights;i++)
            {
                OpenGL.StartShadows(TimeManager.Instance.FloodLight[i], up);
                Gl.glDrawElements(Gl.GL_TRIANGLES, FaceCount * 3, Gl.GL_UNSIGNED_SHORT, triangleList);
                OpenGL.StopShadows();
            }

        }
        public void End3DShadow(Vector3D rotate, Vector3D translate, Camera camera, string animation, float frame, bool flipX, bool texturize = true)
        {

            if (frame < 0) frame = 0;
            else if (frame > Animations[animation].Frames.Count - 1) frame = Animations[animation].Frames.Count - 1;
            int f = (int)(frame);

            // Closes the frame's shadow state; culling is left disabled afterwards.
            Animations[animation].Frames[f].EndRender3DShadow();

            if (Animations[animation].DefaultRotation != null) rotate = rotate.Sub(Animations[animation].DefaultRotation);

            Gl.glDisable(Gl.GL_CULL_FACE);
        }
        #endregion

        #endregion
    }
}
