/*
 * Loads a glyph sheet laid out as a 16 by 16 grid into one OpenGL texture, together with a table
 * of per-glyph pixel sizes read from a text file. It then draws strings as immediate-mode textured
 * quads, one per character. Each character picks grid cell code mod 256, at column n % 16 and row
 * n / 16. The drawing variants share that lookup and differ in alpha testing, blending, vertical
 * stacking and scaling. The two measuring methods add up the same per-character advances that
 * DrawString and the width-scaled DrawStringScale use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Tao.OpenGl;
using Cricket.Main;
using Resources.Logs;

namespace Resources.Fonts
{
    public class Font
    {
        /// <summary>
        /// Holds the one texture name generated in LoadFont; it is still null if loading fails
        /// before that point.
        /// </summary>
        private int[] textureID;
        /// <summary>
        /// fontWidth is one sixteenth of the bitmap width, that is, the width of one grid cell. The
        /// texture sizes turn glyph pixel sizes into texture-coordinate spans.
        /// </summary>
        private int fontWidth, textureWidth, textureHeight;
        /// <summary>
        /// Maps each cell index 0 to 255 to two numbers from the metrics file. The draw code uses
        /// the first as the glyph's width in pixels and the second as its height.
        /// </summary>
        private Dictionary<int, int[]> dim;

        /// <summary>
        /// Leaves every field unset, so drawing or measuring needs an instance built by the other
        /// constructor, which runs LoadFont.
        /// </summary>
        public Font() { }


        /// <summary>
        /// filename is the glyph sheet image and filename2 is the metrics text file read first.
        /// </summary>
        public Font(string filename, string filename2)
        {
            LoadFont(filename, filename2);
        }


        public int[] IDPtr
        {
            get { return textureID; }
        }


        public void DrawString(int x, int y, string str, int dummy = 0)
        {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            // The alpha test drops texels with alpha 0, which LoadFont gives to every pure black
            // pixel of the sheet, so glyph backgrounds leave the screen unchanged.
            Gl.glAlphaFunc(Gl.GL_GREATER, 0);

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                // A '~' draws nothing and moves on by the width of cell 65, without the 2-pixel
                // gap that drawn glyphs add.
                if (str[i] != '~')
                {
                    // A char is never negative, so Abs changes nothing; the modulo folds codes
                    // above 255 back onto the grid, so code 321 uses cell 65.
                    int frameNumber = System.Math.Abs((int)str[i]) % 256;

                    // For 'A' (65) this gives column 1 and row 4, so fu = 0.0625 and fv = 0.25.
                    float fu = (frameNumber % 16) / 16.0f;
                    float fv = (frameNumber / 16) / 16.0f;

                    // Dividing by the full texture size, not the cell size, makes the quad sample
                    // only the top-left part of the cell, as wide and tall as the glyph.
                    float U2 = dim[frameNumber][0] / (float)textureWidth;
                    float V2 = dim[frameNumber][1] / (float)textureHeight;
                    
                    // The quad spans from y - h to y (y + h - h is just y), with the cell's top
                    // texture edge placed at y - h.
                    Gl.glTexCoord2f(fu, 1.0f - fv);
                    Gl.glVertex2f(x, y - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                    Gl.glVertex2f(x + dim[frameNumber][0], y - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                    Gl.glVertex2f(x + dim[frameNumber][0], y + dim[frameNumber][1] - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                    Gl.glVertex2f(x, y + dim[frameNumber][1] - dim[frameNumber][1]);

                    // Each glyph advances the pen by its own width plus 2 pixels; for example, a
                    // glyph 9 wide moves x on by 11.
                    x += dim[frameNumber][0] + 2;
                }
                else
                {
                    x += dim[65][0];
                }
            }
            Gl.glEnd();

            Gl.glDisable(Gl.GL_ALPHA_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }


        /// <summary>
        /// Uses the same layout as DrawString but leaves alpha testing alone, so zero-alpha texels
        /// are drawn unless the caller has already enabled alpha testing or blending.
        /// </summary>
        public void DrawStringA(int x, int y, string str, int dummy = 0)
        {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != '~')
                {
                    int frameNumber = System.Math.Abs((int)str[i]) % 256;

                    float fu = (frameNumber % 16) / 16.0f;
                    float fv = (frameNumber / 16) / 16.0f;

                    float U2 = dim[frameNumber][0] / (float)textureWidth;
                    float V2 = dim[frameNumber][1] / (float)textureHeight;

                    Gl.glTexCoord2f(fu, 1.0f - fv);
                    Gl.glVertex2f(x, y - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                    Gl.glVertex2f(x + dim[frameNumber][0], y - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                    Gl.glVertex2f(x + dim[frameNumber][0], y + dim[frameNumber][1] - dim[frameNumber][1]);

                    Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                    Gl.glVertex2f(x, y + dim[frameNumber][1] - dim[frameNumber][1]);

                    x += dim[frameNumber][0] + 2;
                }
                else
                {
                    x += dim[65][0];
                }
            }
            Gl.glEnd();

            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }


        /// <summary>
        /// Like DrawString, but it blends with source alpha and gives every vertex the colour white
        /// with the given alpha, so alpha 0.5 draws the text half see-through.
        /// </summary>
        public void DrawString(int x, int y, string str, int dummy, float alpha)
        {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glAlphaFunc(Gl.GL_GREATER, 0);

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != '~')
                {
                    int frameNumber = System.Math.Abs((int)str[i]) % 256;

                    float fu = (frameNumber % 16) / 16.0f;
                    float fv = (frameNumber / 16) / 16.0f;

                    float U2 = dim[frameNumber][0] / (float)textureWidth;
                    float V2 = dim[frameNumber][1] / (float)textureHeight;

                    // The colour is set before each vertex, and OpenGL keeps this current colour
                    // after the method returns, so later drawing inherits the alpha unless it sets
                    // its own colour.
                    Gl.glColor4f(1.0f, 1.0f, 1.0f, alpha);
                    Gl.glTexCoord2f(fu, 1.0f - fv);
                    Gl.glVertex2f(x, y - dim[frameNumber][1]);

                    Gl.glColor4f(1.0f, 1.0f, 1.0f, alpha);
                    Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                    Gl.glVertex2f(x + dim[frameNumber][0], y - dim[frameNumber][1]);

                    Gl.glColor4f(1.0f, 1.0f, 1.0f, alpha);
                    Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                    Gl.glVertex2f(x + dim[frameNumber][0], y + dim[frameNumber][1] - dim[frameNumber][1]);

                    Gl.glColor4f(1.0f, 1.0f, 1.0f, alpha);
                    Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                    Gl.glVertex2f(x, y + dim[frameNumber][1] - dim[frameNumber][1]);

                    x += dim[frameNumber][0] + 2;
                }
                else
                {
                    x += dim[65][0];
                }
            }
            Gl.glEnd();

            
            Gl.glDisable(Gl.GL_ALPHA_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            
            Gl.glDisable(Gl.GL_BLEND);
        }


        /// <summary>
        /// Stacks the characters down a column: each glyph is centred on x and y grows by the
        /// glyph's height plus 2 after each one.
        /// </summary>
        public void DrawStringVertical(int x, int y, string str, int dummy = 0)
        {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glAlphaFunc(Gl.GL_GREATER, 0);

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != '~')
                {
                    int n = System.Math.Abs((int)str[i]) % 256;

                    float fu = (n % 16) / 16.0f;
                    float fv = (n / 16) / 16.0f;

                    float U2 = dim[n][0] / (float)textureWidth;
                    float V2 = dim[n][1] / (float)textureHeight;

                    Gl.glTexCoord2f(fu, 1.0f - fv);
                    // The half width uses integer division, so a glyph 9 wide starts 4 pixels left
                    // of x.
                    Gl.glVertex2f(x - dim[n][0] / 2, y - dim[n][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                    Gl.glVertex2f(x - dim[n][0] / 2 + dim[n][0], y - dim[n][1]);

                    Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                    Gl.glVertex2f(x - dim[n][0] / 2 + dim[n][0], y + dim[n][1] - dim[n][1]);

                    Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                    Gl.glVertex2f(x - dim[n][0] / 2, y + dim[n][1] - dim[n][1]);

                    y += dim[n][1] + 2;
                }
                else
                {
                    // A '~' adds the width of cell 65 to y, not a height.
                    y += dim[65][0];
                }
            }
            Gl.glEnd();

            Gl.glDisable(Gl.GL_ALPHA_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }


        /// <summary>
        /// Scales glyph widths and advances by nw over the cell width. nh only moves the start up
        /// by nh; the quads keep their unscaled pixel heights.
        /// </summary>
        public void DrawStringScale(int x, int y, float nw, float nh, string str, int dummy)
        {
            // The cast truncates, so nh 12.7 moves the start up by 12.
            y = (int)(y - nh);

            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glAlphaFunc(Gl.GL_GREATER, 0);

            int sw = fontWidth;

            // With a cell width of 16 and nw 32 the ratio is 2, so a glyph 10 wide is drawn 20
            // wide and advances (10 + 2) * 2 = 24.
            float ratio = nw / sw;

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                // This variant has no '~' case, so a '~' is drawn from its own cell like any other
                // character.
                int frameNumber = System.Math.Abs((int)str[i]) % 256;

                float fu = (frameNumber % 16) / 16.0f;
                float fv = (frameNumber / 16) / 16.0f;

                float U2 = dim[frameNumber][0] / (float)textureWidth;
                float V2 = dim[frameNumber][1] / (float)textureHeight;

                Gl.glTexCoord2f(fu, 1.0f - fv);
                Gl.glVertex2f(x, y);

                Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                Gl.glVertex2f(x + (dim[frameNumber][0] / (float)sw) * nw, y);

                Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                // The bottom edge adds the glyph's own height unscaled, so every quad runs from
                // the shifted y down by that height.
                Gl.glVertex2f(x + (dim[frameNumber][0] / (float)sw) * nw, y + dim[frameNumber][1]);

                Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                Gl.glVertex2f(x, y + dim[frameNumber][1]);

                // The advance is truncated per character, so the rounding error can build up along
                // long strings.
                x += (int)((dim[frameNumber][0] + 2) * ratio);
            }
            Gl.glEnd();

            Gl.glDisable(Gl.GL_ALPHA_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }


        /// <summary>
        /// Derives each glyph's width from the target height nh, keeping its aspect ratio. The
        /// quad is nh tall, and the advance uses the same nh ratio.
        /// </summary>
        public void DrawStringScale(int x, int y, float nh, string str, int dummy)
        {
            y = (int)(y - nh);

            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glAlphaFunc(Gl.GL_GREATER, 0);

            Gl.glBegin(Gl.GL_QUADS);
            for (int i = 0; i < str.Length; i++)
            {
                int frameNumber = System.Math.Abs((int)str[i]) % 256;

                float fu = (frameNumber % 16) / 16.0f;
                float fv = (frameNumber / 16) / 16.0f;

                float U2 = dim[frameNumber][0] / (float)textureWidth;
                float V2 = dim[frameNumber][1] / (float)textureHeight;

                // A glyph 8 wide and 16 tall with nh 32 is drawn 16 wide and advances (8 + 2) * 2
                // = 20.
                float nw = dim[frameNumber][0] * (nh / dim[frameNumber][1]);

                Gl.glTexCoord2f(fu, 1.0f - fv);
                Gl.glVertex2f(x, y);

                Gl.glTexCoord2f(fu + U2, 1.0f - fv);
                Gl.glVertex2f(x + nw, y);

                Gl.glTexCoord2f(fu + U2, 1.0f - (fv + V2));
                Gl.glVertex2f(x + nw, y + nh);

                Gl.glTexCoord2f(fu, 1.0f - (fv + V2));
                Gl.glVertex2f(x, y + nh);

                x += (int)((dim[frameNumber][0] + 2) * (nh / dim[frameNumber][1]));
            }
            Gl.glEnd();

            Gl.glDisable(Gl.GL_ALPHA_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
        }


        /// <summary>
        /// Returns the total advance in pixels, each character adding its width plus 2, the same as
        /// DrawString for text with no '~'.
        /// </summary>
        public int[] MeasureString(string text)
        {
            int count = 0;
            int n;

            for (n = 0; n < text.Length; n++)
            {
                int frameNumber = System.Math.Abs((int)text[n]) % 256;
                count += dim[frameNumber][0] + 2;
            }

            int[] values = new int[2];
            values[0] = count;
            // The second value is the grid cell width, not a height taken from the glyphs.
            values[1] = fontWidth;

            return values;
        }


        /// <summary>
        /// Uses the same ratio and the same per-character truncation as DrawStringScale with nw and
        /// nh, so the first value matches how far that method moves x. The second value is nh
        /// truncated.
        /// </summary>
        public int[] MeasureStringScaled(string text, float nw, float nh)
        {
            int count = 0;
            int imageWidth = fontWidth;
            int n;
            float ratio = nw / imageWidth;

            for (n = 0; n < text.Length; n++)
            {
                int frameNumber = System.Math.Abs((int)text[n]) % 256;
                count += (int)((dim[frameNumber][0] + 2) * ratio);
            }

            int[] values = new int[2];
            values[0] = count;
            values[1] = (int) nh;

            return values;
        }


        /// <summary>
        /// Reads the metrics file before touching the image, then uploads the image as the texture;
        /// filename is the image path and filename2 the metrics path.
        /// </summary>
        private void LoadFont(string filename, string filename2)
        {
            try
            {
                dim = new Dictionary<int, int[]>();

                StreamReader r = new StreamReader(filename2);
                // Two header lines are skipped without checking what they hold.
                r.ReadLine();
                r.ReadLine();

                int i;
                // Exactly 256 lines of the form index=a;b must follow; a missing line, a bad
                // number or an index that repeats throws and ends loading in the catch below.
                for (i = 0; i < 256; i++)
                {
                    string line = r.ReadLine();
                    string[] toks = line.Split('=');
                    int pos = int.Parse(toks[0]);
                    toks = toks[1].Split(';');
                    int start = int.Parse(toks[0]);
                    int stop = int.Parse(toks[1]);
                    // A negative first value is replaced by the second, so the pair -1;12 becomes
                    // 12;12.
                    if (start < 0) start = stop;
                    dim.Add(pos, new int[] { start, stop });
                }

                r.Close();

                // System.Drawing does not map Windows separators under Mono, so they are mended here.
                Bitmap bitmap = new Bitmap(filename.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                // Rotating by 180 degrees and mirroring horizontally amounts to a vertical flip.
                // OpenGL puts the first row of data at t = 0, so the image's top row ends up at t
                // = 1, which is why the draw methods use 1 - fv for a cell's top edge.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                // Turns every pixel of exactly black into a fully transparent one, which the alpha
                // test in the draw methods then discards.
                bitmap.MakeTransparent(Color.FromArgb(0, 0, 0));
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);

                fontWidth = bitmap.Width / 16;
                textureWidth = bitmap.Width;
                textureHeight = bitmap.Height;

                textureID = new int[1];
                Gl.glGenTextures(1, textureID);

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID[0]);
                // Only level 0 is uploaded, so the minifying filter must be one without mipmaps;
                // nearest filtering also keeps the glyph pixels sharp.
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);

                // 24-bit images are uploaded as RGB and the three 32-bit formats as RGBA; any
                // other pixel format uploads no image into the texture.
                switch (bitmap.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, bitmap.Width, bitmap.Height, 0, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                        break;

                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppPArgb:
                    case PixelFormat.Format32bppArgb:
                        Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, bitmap.Width, bitmap.Height, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                        break;
                }

                // Scan0 is only valid while the bits are locked, so the unlock has to wait until
                // glTexImage2D has copied the pixels.
                bitmap.UnlockBits(data);
                bitmap.Dispose(); bitmap.Dispose();
            }
            catch (System.Exception ex)
            {
                // Any failure is logged and swallowed, so the constructor still returns and the
                // font keeps whatever fields were set before the failure.
                if (GameInstance.VERBOSE) GameInstance.NOPLn(ex.Message);
                if (GameInstance.VERBOSE) GameInstance.NOPLn(ex.StackTrace);
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "CREATE FONT -> " + ex.Message);
            }
        }
    }
}
