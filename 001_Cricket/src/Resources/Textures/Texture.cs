/*
 * Turns an image into an OpenGL texture and can keep its raw pixels. A plain path is read from
 * disk by LoadTextureBMP. A path of the form archive|entry is split at the first '|', the entry's
 * bytes are fetched through ArchiveManager, and LoadTexture decodes them. Both loaders decode with
 * System.Drawing, widen formats under 24 bits, lock the pixels, generate and bind a texture name,
 * set filtering and repeat wrapping, and upload as BGR or BGRA. Failures are logged rather than
 * thrown, which can leave the id array null. TextureDescription supplies the target type and the
 * transparent colour that the loaders read.
 */
using System;
using Tao.OpenGl;
using System.Drawing;
using System.Drawing.Imaging;
using Resources.Logs;
using Resources.Archives;
using System.IO;
using Cricket;
using Utility.Graphics;

namespace Resources.Textures
{
    public class Texture
    {
        private string filename;
        /// <summary>
        /// This is a one-element array so it can go straight to glGenTextures and glDeleteTextures.
        /// It is null until a loader reaches glGenTextures, and IsIDValid reports that.
        /// </summary>
        private int[] textureID;
        private byte[] data;
        /// <summary>
        /// The loaders set bpp to 3 for 24-bit formats, 4 for 32-bit formats, and 0 for any other
        /// format.
        /// </summary>
        private int bpp, width, height;
        private Bitmap bitmap;

        /// <summary>
        /// Wraps an existing texture name without loading anything, so width, height and bpp stay 0
        /// and Bitmap stays null.
        /// </summary>
        public Texture(int[] id)
        {
            textureID = id;
        }

        /// <summary>
        /// Creates a texture with no id array, so IsIDValid is false. Reading ID here would throw.
        /// </summary>
        public Texture()
        {
            bitmap = null;
            data = null;
            width = -1;
            height = -1;
            bpp = -1;
        }

        public int[] IDPtr
        {
            get { return textureID; }
        }

        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// A path without '|' loads from disk without keeping pixels. Otherwise the path is split
        /// at the first '|': for 'sprites.pak|ball.png' the archive is 'sprites.pak' and the entry
        /// is 'ball.png'.
        /// </summary>
        public Texture(string filename, TextureDescription description)
        {
            this.filename = filename;
            if (filename.IndexOf("|") == -1)
            {
                Cricket.Main.GameInstance.NOPLn("Loading " + filename);
                LoadTextureBMP(filename, false, description);
                return;
            }

            string archiveName = filename.Substring(0, filename.IndexOf("|"));
            string fileName = filename;
            fileName = fileName.Remove(0, fileName.IndexOf("|") + 1);

            Archive archive = ArchiveManager.Instance.OpenArchive(archiveName);
            byte[] data = archive.GetFile(fileName);
            // Archive images go through LoadTexture, which ignores the transparent colour and
            // never keeps pixel data or a Bitmap copy.
            LoadTexture(data, description);
        }
        
        /// <summary>
        /// Decodes an image held in memory. Filename stays null.
        /// </summary>
        public Texture(byte[] data, TextureDescription description)
        {
	        LoadTexture(data, description);
        }  

        public Bitmap Bitmap
        {
            get { return bitmap; }
        }

        /// <summary>
        /// Works like the two-argument path constructor but can keep pixel bytes in Data. storeData
        /// only takes effect for disk files, and this overload leaves Filename null.
        /// </summary>
        public Texture(string filename, bool storeData, TextureDescription description)
        {
            if (filename.IndexOf("|") == -1)
            {
                Cricket.Main.GameInstance.NOPLn("Loading " + filename);
                LoadTextureBMP(filename, storeData, description);
                return;
            }

			string archiveName = filename.Substring(0, filename.IndexOf("|"));
            string fileName = filename;
            fileName = fileName.Remove(0, fileName.IndexOf("|") + 1);

            Archive archive = ArchiveManager.Instance.OpenArchive(archiveName);
            byte[] data = archive.GetFile(fileName);
            LoadTexture(data, description);
        }

        /// <summary>
        /// TextureManager relies on this to replace entries whose load failed.
        /// </summary>
        public bool IsIDValid
        {
            get { return !(textureID == null); }
        }

        /// <summary>
        /// Reads or writes element 0 of the id array, and throws if there is no array.
        /// </summary>
        public int ID
        {
            get { return textureID[0]; }
            set { textureID[0] = value; }
        }

        public byte[] Data
        {
            get { return data; }
        }

        public int BytesPerPixel
        {
            get { return bpp; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// Loads a disk image and can key out a colour. It copies the result into Bitmap, can pack
        /// the pixels into Data, and then uploads them. The upload builds mipmaps unless the path
        /// contains 'gui'.
        /// </summary>
        private unsafe void LoadTextureBMP(string filename, bool storeData, TextureDescription description)
        {
            // try to load in the texture from a file
            try
            {
                // Any exception while loading is logged below and leaves the texture without an
                // id, so callers must check IsIDValid.
                // System.Drawing does not map Windows separators under Mono, so they are mended here.
                Bitmap bmp = new Bitmap(filename.Replace('\\', Path.DirectorySeparatorChar));

                // set the width and height
                width = bmp.Width;
                height = bmp.Height;

                // check to see if an extension is required for transparency
                if (!filename.ToLower().EndsWith("png"))
                    if (description != null)
                        if (description.Transparent != null)
                        {
                            // Keying applies only to non-PNG files whose description has a
                            // Transparent colour, and only when the image is not already 32-bit
                            // ARGB. MakeTransparent gives alpha 0 to every pixel with exactly that
                            // RGB value.
                            if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
                            {
                                // compute the transparent colour
                                int r = (int)(description.Transparent.Red * 1.0f);
                                // The channels are only cast to int, so Colour components must
                                // already lie in 0-255. For example, a Red of 255 gives r = 255.
                                int g = (int)(description.Transparent.Green * 1.0f);
                                int b = (int)(description.Transparent.Blue * 1.0f);

                                bmp.MakeTransparent(System.Drawing.Color.FromArgb(r, g, b));
                            }
                        }

                // Indexed and 16-bit images have no upload case below, so they are copied to
                // 32-bit ARGB first.
                if (Image.GetPixelFormatSize(bmp.PixelFormat) < 24)
                    bmp = new Bitmap(bmp);

                // Bitmap holds its own copy of the final image, so it stays usable after bmp is
                // disposed below.
                bitmap = new Bitmap(bmp);
                System.Console.WriteLine(filename);

                // store the pixel data
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);

                // store the size and pixel fmt for later use
                bpp = 0;

                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        bpp = 3;
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        bpp = 4;
                        break;
                }

                // check to see if the data is to be stored away
                if (storeData)
                {
                    // allocate the space for the data
                    this.data = new byte[width * height * bpp];
                    byte* ptr = (byte*)(data.Scan0);

                    // copy over the data - this isn't the fastest way, but it works
                    for (int i = 0; i < (width * height * bpp); i++)
                    {
                        
                        // Worked case: with width 3 and bpp 3 each row has 9 pixel bytes. If
                        // Stride is 12, 3 padding bytes are skipped after every ninth byte copied,
                        // so Data ends up packed with no row gaps. When bpp is 0 the array is
                        // empty and nothing is copied.
                        this.data[i] = *ptr;
                        ptr++;
                        // locked rows are padded to Stride bytes: skip the padding after each row
                        if ((i + 1) % (width * bpp) == 0)
                            ptr += data.Stride - width * bpp;
                    }
                }

                // generate the texture ID
                textureID = new int[1];
                // An exception before this point leaves textureID null and IsIDValid false.
                Gl.glGenTextures(1, textureID);

                int textureType = Gl.GL_TEXTURE_2D;

                // Without a description the target is GL_TEXTURE_2D. A description can choose a 1D
                // target, which the single-level uploads below use.
                if (description != null)
                    textureType = description.TextureType;

                Gl.glBindTexture(textureType, textureID[0]);
                
                if (Cricket.Main.GameInstance.VERBOSE)
                    Cricket.Main.GameInstance.NOPLn("TEXTUREID: " + textureID[0] + " - " + textureID.GetHashCode());

                // Nearest filtering is the default, and the checks below may replace it.
                Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);

                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);

                // A path containing 'flag', 'logo' or 'stadium' in any letter case gets linear
                // filtering, so 'Flags/India.bmp' matches. For paths without 'gui', the upload
                // branch below sets the GL_TEXTURE_2D filters again.
                if (filename.ToLower().IndexOf("flag") != -1 || filename.ToLower().IndexOf("logo") != -1 || filename.ToLower().IndexOf("stadium") != -1)
                {
                    Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
                    Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                }

                // upload the data
                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        if (Cricket.Main.GameInstance.VERBOSE)
                            Cricket.Main.GameInstance.NOPLn(filename + " = 24bit");

                        // The check is case-sensitive. Paths without 'gui' get a full mipmap chain
                        // with trilinear minification, and gluBuild2DMipmaps also rescales sizes
                        // that are not powers of two. Paths with 'gui' upload one level and keep
                        // the filters set above.
                        if (filename.IndexOf("gui") == -1)
                        {
                            // BGR is the byte order System.Drawing uses for 24-bit pixels in
                            // memory.
                            Glu.gluBuild2DMipmaps(Gl.GL_TEXTURE_2D, Gl.GL_RGB, bmp.Width, bmp.Height, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR_MIPMAP_LINEAR);
                            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR); 
                        } else 
                        {
                            // A 1D target uploads only the first row, which is width pixels long.
                            if (textureType == Gl.GL_TEXTURE_2D)
                                Gl.glTexImage2D(textureType, 0, Gl.GL_RGB, bmp.Width, bmp.Height, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                            else
                                Gl.glTexImage1D(textureType, 0, Gl.GL_RGB, bmp.Width, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                        }
                        
                        bmp.UnlockBits(data);
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        if (Cricket.Main.GameInstance.VERBOSE)
                            Cricket.Main.GameInstance.NOPLn(filename + " = 32bit");
                        if (filename.IndexOf("gui") == -1)
                        {
                            // BGRA is the in-memory order of System.Drawing's 32-bit pixels. A
                            // colour keyed out above reaches GL here with alpha 0.
                            Glu.gluBuild2DMipmaps(Gl.GL_TEXTURE_2D, Gl.GL_RGBA, bmp.Width, bmp.Height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR_MIPMAP_LINEAR);
                            Gl.glTexParameterf(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR); 
                        } else 
                        {
                            if (textureType == Gl.GL_TEXTURE_2D)
                                Gl.glTexImage2D(textureType, 0, Gl.GL_RGBA, bmp.Width, bmp.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                            else
                                Gl.glTexImage1D(textureType, 0, Gl.GL_RGBA, bmp.Width, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                        }

                        bmp.UnlockBits(data);
                        break;

                }
                bmp.Dispose();
            }
            catch (Exception e)
            {
				// Only the message is logged, at level 2, and the texture keeps whatever state it
				// had reached. For example, a missing file throws in the Bitmap constructor,
				// leaving no id and width and height unset.
				LogManager.Instance.AddMessage(2, e.Message);
            }
        }

        /// <summary>
        /// Decodes image bytes using the same format widening and format cases as LoadTextureBMP.
        /// It always uploads a single level with nearest filtering, and applies no colour key, no
        /// name-based filters, no stored pixels and no Bitmap copy.
        /// </summary>
        private void LoadTexture(byte[] data, TextureDescription description)
        {
            try
            {
                MemoryStream ms = new MemoryStream(data);
                Bitmap bmp = new Bitmap(ms);
                // Formats under 24 bits per pixel have no upload case, so they are copied into a
                // new 32-bit ARGB bitmap.
                if (Image.GetPixelFormatSize(bmp.PixelFormat) < 24)
                    bmp = new Bitmap(bmp);

                // store the pixel data
                BitmapData d = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);

                // store the size and pixel fmt for later use
                width = bmp.Width;
                height = bmp.Height;
                bpp = 0;

                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        bpp = 3;
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        bpp = 4;
                        break;
                }

                // generate the texture ID
                textureID = new int[1];
                Gl.glGenTextures(1, textureID);

                int textureType = Gl.GL_TEXTURE_2D;

                if (description != null)
                    textureType = description.TextureType;

                Gl.glBindTexture(textureType, textureID[0]);
                Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);

                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
                

                switch (bmp.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        // The internal format is given as bpp, the legacy component count: 3 means
                        // RGB and 4 means RGBA.
                        if (textureType == Gl.GL_TEXTURE_2D)
                            Gl.glTexImage2D(textureType, 0, bpp, bmp.Width, bmp.Height, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, d.Scan0);
                        else
                            Gl.glTexImage1D(textureType, 0, bpp, bmp.Width, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, d.Scan0);
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        if (textureType == Gl.GL_TEXTURE_2D)
                            Gl.glTexImage2D(textureType, 0, bpp, bmp.Width, bmp.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, d.Scan0);
                        else
                            Gl.glTexImage1D(textureType, 0, bpp, bmp.Width, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, d.Scan0);
                        break;

                }

                bmp.UnlockBits(d);
                bmp.Dispose();
                // GDI+ needs the source stream open for as long as the Bitmap exists, so the
                // stream is closed only after the bitmap is disposed.
                ms.Close();
            }
            catch (Exception exception)
            {
				// Nothing is rethrown. textureID stays null unless glGenTextures had already run.
				LogManager.Instance.AddMessage(2, exception.Message);
            }
        }
    }

    /// <summary>
    /// Settings a caller hands to Texture. The loaders read only TextureType and, for disk files,
    /// Transparent. The filters take effect only when Apply is called.
    /// </summary>
    public class TextureDescription
    {
        private int textureType, magFilter, minFilter;
        private bool buildMipmaps;
        private Colour transparent;

        /// <summary>
        /// The defaults are a 2D target, nearest filtering, mipmaps on and no transparent colour.
        /// </summary>
        public TextureDescription()
        {
            textureType = Gl.GL_TEXTURE_2D;
            magFilter = Gl.GL_NEAREST;
            minFilter = Gl.GL_NEAREST;
            buildMipmaps = true;
            transparent = null;
        }

        public TextureDescription(int type, int filter1, int filter2, bool mipmap)
        {
            textureType = type;
            MagFilter = filter1;
            MinFilter = filter2;
            buildMipmaps = mipmap;
            transparent = null;
        }

        public int TextureType
        {
            get { return textureType; }
            set { textureType = value; }
        }

        public int MagFilter
        {
            get { return magFilter; }
            set { magFilter = value; magFilter = Gl.GL_NEAREST_MIPMAP_NEAREST; }
        }

        public int MinFilter
        {
            get { return minFilter; }
            set { minFilter = value; minFilter = Gl.GL_NEAREST_MIPMAP_NEAREST; }
        }

        public bool BuildMipMaps
        {
            get { return buildMipmaps; }
            set { buildMipmaps = value; }
        }

        public Colour Transparent
        {
            get { return transparent; }
            set { transparent = value; }
        }

        /// <summary>
        /// Sets the stored filters on whatever texture is currently bound to textureType, so that
        /// texture must be bound first.
        /// </summary>
        public void Apply()
        {
            Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MAG_FILTER, magFilter);
            Gl.glTexParameteri(textureType, Gl.GL_TEXTURE_MIN_FILTER, minFilter);
        }
    }
}
