/*
 * Keeps a width × height × depth grid where each cell has an occupied flag and a Colour, plus
 * eight per-corner iso-surface values and colours. Init allocates all four arrays from the current
 * sizes and ends with Fill, so the sized constructor and Load both start from a solid white model.
 * Empty, Fill, SetVoxel and Hollow then edit that model, and GenerateIsoSurface derives corner
 * data from occupancy. Save and Load persist only occupancy, as text rows of 0 and 1. Render and
 * RenderShadows draw each occupied cell as a unit cube at its integer position after the translate
 * and rotate steps.
 */
namespace Resources.Voxels 
{
	using System;
    using System.IO;
    using System.Drawing;
    using System.Windows.Forms;
	using Tao.OpenGl;
	using Cricket.Utility.Maths;
	using Utility.Graphics;
	
    internal class VoxelModel
    {
        /// <summary>
        /// Grid sizes; they bound every loop and the first three indices of all four arrays, and
        /// change only in the sized constructor and Load, both of which reallocate through Init.
        /// </summary>
        private int width;
        private int height;
        private int depth;
        /// <summary>
        /// Applied at draw time as glTranslatef followed by rotations in degrees about X, Y and Z;
        /// Init replaces both vectors with new ones, so Load discards any transform set earlier.
        /// </summary>
        private Vector3D translate;
        private Vector3D rotate;
        private VoxelRenderMethod method; 

        // voxel data
        private Colour[,,] voxel;
        /// <summary>
        /// Occupancy is the only per-cell data written by Save and read by Load, and both draw
        /// methods skip any cell whose flag is false.
        /// </summary>
        private bool[,,] occupied;
        /// <summary>
        /// The fourth index is a corner slot 0–7; GenerateIsoSurface sets a slot to 1.0 when the
        /// voxel at that corner of the cell's 2×2×2 block is occupied, and opacity holds that
        /// voxel's colour in the same slot.
        /// </summary>
        private float[,,,] value;
        private Colour[,,,] opacity;

        // constructor.
        public VoxelModel()
        {            
            // value and opacity are not assigned here and stay null like voxel and occupied; with
            // all sizes 0 the loops elsewhere do nothing, but indexed accessors fail until Load
            // allocates the arrays.
            width = height = depth = 0;
            voxel = null;
            occupied = null;
            translate = new Vector3D();
            rotate = new Vector3D();            
        }

        /// <summary>
        /// The new model's own Init allocates and fills it white, and the loops then overwrite each
        /// cell's flag, colour and all eight corner slots. Voxel colours go through the Colour
        /// constructor, while opacity entries are handed over as they are.
        /// </summary>
        public VoxelModel Copy()
        {
            VoxelModel model = new VoxelModel(width, height, depth);
            model.Translate = new Vector3D(translate);
            model.Rotate = new Vector3D(rotate);
            model.RenderMethod = method;
            for (int i = 0; i < width; i++)
                for(int j = 0; j < height; j++)
                    for(int k = 0; k < depth; k++)
                    {
                        model.SetVoxel(i, j, k, occupied[i,j,k], new Colour(voxel[i,j,k]));       
                        for(int v = 0; v < 8; v++)
                        {
                            model.SetIsoSurfaceValue(i, j, k, v, value[i,j,k,v]);
                            model.SetIsoSurfaceOpacity(i, j, k, v, opacity[i,j,k,v]);
                        }
                    }
            return model;
        }

        /// <summary>
        /// Each cell's corners come from the eight voxels i..i+1, j..j+1, k..k+1; slots whose voxel
        /// is empty keep what they held (0 after Init), so values only ever rise to 1.0. Example:
        /// in a 2×1×1 model with both voxels occupied, cell (0,0,0) gets slots 7 and 6, and cell
        /// (1,0,0) gets only slot 7.
        /// </summary>
        public void GenerateIsoSurface()
        {
            // for each voxel.
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                    {
                        // Slot by offset (dx,dy,dz): (0,0,0)→7, (1,0,0)→6, (1,1,0)→2, (0,1,0)→3,
                        // (0,0,1)→4, (1,0,1)→5, (1,1,1)→1, (0,1,1)→0.
                        if (IsOccupied(i, j, k))            
                        {
                            this.SetIsoSurfaceValue(i, j, k, 7, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 7, voxel[i, j, k]);
                        }
                        // IsOccupied returns false past the far edges, so the voxel[i + 1, ...]
                        // read below only runs on in-range indices, even in the last layer.
                        if (IsOccupied(i + 1, j, k))        
                        {
                            this.SetIsoSurfaceValue(i, j, k, 6, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 6, voxel[i + 1, j, k]);
                        }
                        if (IsOccupied(i + 1, j + 1, k))    
                        {
                            this.SetIsoSurfaceValue(i, j, k, 2, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 2, voxel[i + 1, j + 1, k]);
                        }
                        if (IsOccupied(i, j + 1, k))        
                        {
                            this.SetIsoSurfaceValue(i, j, k, 3, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 3, voxel[i, j + 1, k]);
                        }
                        if (IsOccupied(i, j, k + 1))        
                        {
                            this.SetIsoSurfaceValue(i, j, k, 4, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 4, voxel[i, j, k + 1]);
                        }
                        if (IsOccupied(i + 1, j, k + 1))    
                        {
                            this.SetIsoSurfaceValue(i, j, k, 5, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 5, voxel[i + 1, j, k + 1]);
                        }
                        if (IsOccupied(i + 1, j + 1, k + 1))
                        {
                            this.SetIsoSurfaceValue(i, j, k, 1, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 1, voxel[i + 1, j + 1, k + 1]);
                        }
                        if (IsOccupied(i, j + 1, k + 1))    
                        {
                            this.SetIsoSurfaceValue(i, j, k, 0, 1.0f);
                            this.SetIsoSurfaceOpacity(i, j, k, 0, voxel[i, j + 1, k + 1]);
                        }
                    }
        }

        // initialises the voxel model.
        public void Init()
        {
            // Resets the transform as well as the data, so calling Init on a live model also
            // discards translate and rotate.
            translate = new Vector3D();
            rotate = new Vector3D();
            
            voxel = new Colour[width, height, depth];            
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                        voxel[i,j,k] = new Colour();

            occupied = new bool[width, height, depth];                        
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                        occupied[i, j, k] = false;

			value = new float[width, height, depth, 8];
			for (int i = 0; i < width; i++)
				for (int j = 0; j < height; j++)
					for (int k = 0; k < depth; k++)
						for (int v = 0; v < 8; v++)
							value[i, j, k, v] = 0.0f;
			
			opacity = new Colour[width, height, depth, 8];
			for (int i = 0; i < width; i++)
				for (int j = 0; j < height; j++)
					for (int k = 0; k < depth; k++)
						for (int v = 0; v < 8; v++)
							opacity[i, j, k, v] = new Colour();  
            // Fill runs last, so a freshly initialised model is fully occupied and white; callers
            // wanting an empty grid call Empty afterwards, and Load overwrites only the occupancy.
            Fill();
        }

		// iso surface method.
		public void SetIsoSurfaceValue(int x, int y, int z, int vertex, float val)
		{
			// Neither this nor the other three corner accessors check bounds: indices outside the
			// grid or a vertex outside 0–7 throw IndexOutOfRangeException.
			value[x,y,z,vertex] = val;
		}
		
		// iso surface method.
		public float GetIsoSurfaceValue(int x, int y, int z, int vertex)
		{
			return value[x,y,z,vertex];
		}
		
		// iso surface method.
		public void SetIsoSurfaceOpacity(int x, int y, int z, int vertex, Colour val)
		{
			opacity[x,y,z,vertex] = val;
		}
		
		// iso surface method.
		public Colour GetIsoSurfaceOpacity(int x, int y, int z, int vertex)
		{
			return opacity[x,y,z,vertex];
		}

        /// <summary>
        /// Counts occupied cells in the 3×3×3 block centred on (x,y,z), itself included, skipping
        /// positions outside the grid, and only 27 counts as interior. Since off-grid positions are
        /// skipped, a voxel on any grid face reaches at most 18 and is never interior. The centre
        /// is indexed without a bounds check. Example: in a solid 3×3×3 model only (1,1,1) is
        /// interior.
        /// </summary>
        public bool IsInterior(int x, int y, int z)
        {
            if (occupied[x, y, z])
            {
            
                int counter = 0;
                for (int i = x - 1; i <= x + 1; i++)
                {
                    for (int j = y - 1; j <= y + 1; j++)
                    {
                        for (int k = z - 1; k <= z + 1; k++)
                        {
                            if (i > -1 && j > -1 && k > -1 && i < width && j < height && k < depth)
                            {
                                if (occupied[i, j, k])
                                    counter++;
                            }
                        }
                    }
                }
                // is the current voxel completely surrounded.
                if (counter == 27)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Clears occupancy of interior voxels and leaves their colours. Example: a solid 5×5×5
        /// model keeps its 98-voxel shell and clears the 27 voxels at indices 1–3 on every axis.
        /// </summary>
        public void Hollow()
        {
            // Results go into a separate array because IsInterior reads occupied; clearing in
            // place would make later voxels see new holes beside them, fail the 27 count and
            // survive, leaving a partial shell.
            bool[,,] temp = new bool[width, height, depth];

            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                        temp[i, j, k] = false;

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    for (int k = 0; k < depth; k++)
                    {
                        // if the voxel is on the interior, remove it.
                        if (IsInterior(i, j, k))
                        {
                            temp[i, j, k] = false;
                        }
                        else
                        {
                            temp[i, j, k] = occupied[i, j, k];
                        }
                    }
                }
            }

            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                        occupied[i, j, k] = temp[i, j, k];
        }

        // constructor.
        public VoxelModel(int w, int h, int z)
        {
            width = w;
            height = h;
            depth = z;
            Init();
        }
        
        // constructor.
        public VoxelModel(string filename)
        {
            // Load sets the sizes and runs Init, so this ends in the same allocated state as the
            // sized constructor, with occupancy from the file and every colour white.
            Load(filename);
        }
        
        public int Width
        {
            get
            {
                return width;
            }
        }
        
        public int Height
        {
            get
            {
                return height;
            }
        }
        
        public int Depth
        {
            get
            {
                return depth;
            }
        }
        
        public Vector3D Translate
        {
            get
            {
                return translate;
            }
            
            set
            {
                translate = value;
            }
        }
        
        public Vector3D Rotate
        {
            get
            {
                return rotate;
            }
            
            set
            {
                rotate = value;
            }
        }
        
        /// <summary>
        /// Sets flag and colour without bounds checks and leaves the corner arrays untouched, so
        /// GenerateIsoSurface has to run again for them to match.
        /// </summary>
        public void SetVoxel(int x, int y, int z, bool o, Colour c)
        {
            occupied[x, y, z] = o;
            voxel[x, y, z] = c;
        }
        
        public Colour GetVoxel(int x, int y, int z)
        {
            return voxel[x, y, z];
        }
        
        /// <summary>
        /// The bounds-checked occupancy query: any index outside the grid, negatives included,
        /// yields false, and short-circuiting keeps the array read behind the range tests.
        /// </summary>
        public bool IsOccupied(int x, int y, int z)
        {
            return (x >= 0 && x < width && y >= 0 && y < height && z >= 0 && z < depth && occupied[x,y,z]) ? true : false;
        }
        
        /// <summary>
        /// Every cell gets a new black Colour and is marked empty; corner data is left as it was.
        /// </summary>
        public void Empty()
        {
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                    {
                        voxel[i, j, k] = new Colour(Color.Black);
                        occupied[i, j, k] = false;
                    }
        }
        
        public void Fill()
        {
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < depth; k++)
                    {
                        voxel[i, j, k] = new Colour(Color.White);
                        occupied[i, j, k] = true;
                    }
        } 
        
        /// <summary>
        /// Format: width, height and depth on one line each, then width × height lines (i outer, j
        /// inner) of depth characters, '1' occupied and '0' empty. Colours, transform, render
        /// method and corner data are not written. Example: a 2×1×3 model writes 2, 1, 3, then two
        /// lines of three digits.
        /// </summary>
        public void Save(string filename)
        {
            StreamWriter writer = new StreamWriter(filename);
            writer.WriteLine(width);
            writer.WriteLine(height);
            writer.WriteLine(depth);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    for (int k = 0; k < depth; k++)
                    {
                        if (occupied[i, j, k])
                            writer.Write(1);
                        else
                            writer.Write(0);
                    }
                    writer.WriteLine();
                }
            }
            writer.Close();
        }
        
        /// <summary>
        /// Int32.Parse throws when a size line is missing or not a number. After Init fills the
        /// grid, each row is read as exactly depth characters and anything other than '1' clears
        /// the cell; if the file ends early, unread buffer slots stay '\0' and those cells become
        /// empty.
        /// </summary>
        public void Load(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            this.width = Int32.Parse(reader.ReadLine());
            this.height = Int32.Parse(reader.ReadLine());
            this.depth = Int32.Parse(reader.ReadLine());
            Init();
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    char[] row = new char[depth];
                    reader.ReadBlock(row, 0, depth);
                    // Consumes the line break after each row so the next ReadBlock starts on the
                    // next row; rows must hold exactly depth characters to stay aligned.
                    reader.ReadLine();
                    for (int k = 0; k < depth; k++)
                    {
                        if (row[k] == '1')
                            occupied[i,j,k] = true;
                        else
                            occupied[i,j,k] = false;
                    }
                }
            }
            reader.Close();
        }

        // enum for render method.
        public enum VoxelRenderMethod
        {
            None,
            Cubes,
            PointSprites
        }

        /// <summary>
        /// Selects the branch in Render only; left unset it is None, so Render draws nothing, and
        /// RenderShadows emits cube geometry whatever this holds.
        /// </summary>
        public VoxelRenderMethod RenderMethod
        {
            get
            {
                return method;
            }

            set
            {
                method = value;
            }
        }

        /// <summary>
        /// Passes l, e and n to OpenGL.BeginProjectedShadows, then uses the same translate and
        /// rotate sequence as Render so the shadow matches the model's placement. Every occupied
        /// cell is drawn in one flat 0.4 grey.
        /// </summary>
        public void RenderShadows(Utility.Graphics.Light l, Vector3D e, Vector3D n)
        {
            Utility.Graphics.OpenGL.BeginProjectedShadows(l, e, n);
            Tao.OpenGl.Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            Tao.OpenGl.Gl.glRotatef(rotate.X, 1.0f, 0.0f, 0.0f);
            Tao.OpenGl.Gl.glRotatef(rotate.Y, 0.0f, 1.0f, 0.0f);
            Tao.OpenGl.Gl.glRotatef(rotate.Z, 0.0f, 0.0f, 1.0f);
            Tao.OpenGl.Gl.glColor3f(0.4f, 0.4f, 0.4f);
            Tao.OpenGl.Gl.glBegin(Gl.GL_TRIANGLES);
            // x, y and z mirror i, j and k as floats; y resets per i and z per j, so voxel (i,j,k)
            // spans [i,i+1]×[j,j+1]×[k,k+1] in model space.
            float x = 0.0f, y = 0.0f, z = 0.0f;
            for (int i = 0; i < width; i++)
            {
                y = 0.0f;
                for (int j = 0; j < height; j++)
                {
                    z = 0.0f;
                    for (int k = 0; k < depth; k++)
                    {
                        if (occupied[i, j, k])
                        {
                            // front face  
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                            // Each face is two triangles sharing a diagonal, corners listed a,b,c
                            // then c,d,a, so one voxel emits 36 vertices.
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                            // top face
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z);
                            // left face
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                            // right face
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z);
                            // back face
                            Tao.OpenGl.Gl.glVertex3f(x, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z + 1.0f);
                            // bottom face
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x, y + 1.0f, z);
                            Tao.OpenGl.Gl.glVertex3f(x, y, z);
                        }
                        z+=1.0f;
                    }
                    y += 1.0f;
                }
                x += 1.0f;
            }
            Tao.OpenGl.Gl.glEnd();
            Utility.Graphics.OpenGL.EndProjectedShadows();
        }
      
        // renders the voxel model in OpenGL.
        public void Render()
        {
            // The push and pop around the whole draw keep the model transform from leaking into
            // later drawing, on every branch including None.
            Gl.glPushMatrix();
            Gl.glTranslatef(translate.X, translate.Y, translate.Z);
            // Because OpenGL post-multiplies, vertices are rotated about Z first, then Y, then X,
            // and translated last.
            Gl.glRotatef(rotate.X, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(rotate.Y, 0.0f, 1.0f, 0.0f);
            Gl.glRotatef(rotate.Z, 0.0f, 0.0f, 1.0f);
            switch (method)
            {
                case VoxelRenderMethod.Cubes:
                    // One quad batch for the whole model; each occupied voxel sets its colour once
                    // and emits six four-vertex faces, shared faces included, so a full 2×2×2
                    // model sends 192 vertices.
                    Gl.glBegin(Gl.GL_QUADS);
                    float x = 0.0f, y = 0.0f, z = 0.0f;
                    // for each occupied slot.
                    for (int i = 0; i < width; i++)
                    {
                        y = 0.0f;
                        for (int j = 0; j < height; j++)
                        {
                            z = 0.0f;
                            for (int k = 0; k < depth; k++)
                            {
                                if(occupied[i,j,k])
                                {
                                    Gl.glColor3f(voxel[i, j, k].Red, voxel[i, j, k].Green, voxel[i, j, k].Blue);
                                    // front face  
                                    Gl.glVertex3f(x, y, z);
                                    Gl.glVertex3f(x + 1.0f, y, z);
                                    Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                                    Gl.glVertex3f(x, y, z + 1.0f);
                                    // top face
                                    Gl.glVertex3f(x, y + 1.0f, z);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                                    Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                                    // left face
                                    Gl.glVertex3f(x, y, z);
                                    Gl.glVertex3f(x, y, z + 1.0f);
                                    Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                                    Gl.glVertex3f(x, y + 1.0f, z);
                                    // right face
                                    Gl.glVertex3f(x + 1.0f, y, z);
                                    Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                                    // back face
                                    Gl.glVertex3f(x, y, z + 1.0f);
                                    Gl.glVertex3f(x + 1.0f, y, z + 1.0f);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z + 1.0f);
                                    Gl.glVertex3f(x, y + 1.0f, z + 1.0f);
                                    // bottom face
                                    Gl.glVertex3f(x, y, z);
                                    Gl.glVertex3f(x + 1.0f, y, z);
                                    Gl.glVertex3f(x + 1.0f, y + 1.0f, z);
                                    Gl.glVertex3f(x, y + 1.0f, z); 
                                }                                
                                z+=1.0f;
                            }
                            y += 1.0f;                        
                        }
                        x += 1.0f;
                    }
                    Gl.glEnd();
                    break;
                case VoxelRenderMethod.PointSprites:
                    Gl.glEnable(Gl.GL_POINT_SPRITE_ARB);
                    Gl.glBegin(Gl.GL_POINTS);
                    // These are the variables declared in the Cubes case, which share the switch
                    // block's scope; that case's initialiser does not run on this path.
                    x = 0.0f; y = 0.0f; z = 0.0f;
                    for (int i = 0; i < width; i++)
                    {
                        y = 0.0f;
                        for (int j = 0; j < height; j++)
                        {
                            z = 0.0f;
                            for (int k = 0; k < depth; k++)
                            {
                                if (occupied[i, j, k])
                                {
                                    Gl.glColor3f(voxel[i, j, k].Red, voxel[i, j, k].Green, voxel[i, j, k].Blue);
                                    // The point sits at the voxel's lowest corner, half a unit off
                                    // on each axis from the centre of the cube the Cubes branch
                                    // draws.
                                    Gl.glVertex3f(x, y, z);
                                }
                                z += 1.0f;
                            }
                            y += 1.0f;
                        }
                        x += 1.0f;
                    }
                    Gl.glEnd();
                    Gl.glDisable(Gl.GL_POINT_SPRITE_ARB);
                    break;
                case VoxelRenderMethod.None:
                default:
                    break;
            }
            Gl.glPopMatrix();
        }
    }
}
