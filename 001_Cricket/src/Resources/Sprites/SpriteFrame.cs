/*
 * Describes one sprite frame as a pixel rectangle (x1,y1)-(x2,y2) on a larger texture sheet, and
 * draws that rectangle as OpenGL immediate-mode quads. Every Blit method divides the frame's pixel
 * corners by sheet dimensions supplied by the caller (w,h or tw,th) to get normalized texture
 * coordinates, so those arguments must be the sheet's size in pixels. The variants cover plain,
 * mirrored, scaled, rotated, tinted, leaning "perspective" and shadow quads. Shadow variants
 * switch blending on and, on every path that draws, leave it disabled with the colour reset to
 * white. CalculateDominantColour samples a Bitmap over the same rectangle, and the static
 * GetBounds sizes a rotated box.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Imaging;


using Tao.OpenGl;

using Cricket;

namespace Resources.Sprites
{
    public class SpriteFrame
    {
		private int id;
		/// <summary>
		/// Corners are in sheet pixels. Width and Height count both ends, so x1=0, x2=31 gives a
		/// Width of 32.
		/// </summary>
		private int x1, y1, x2, y2;
		private Utility.Graphics.Colour dominantColour;
        private string model = "";
        private string material = "";
		
		/// <summary>
		/// Gives a zero-sized rectangle at the origin; the dominant colour is whatever Colour's
		/// parameterless constructor produces until CalculateDominantColour or the setter replaces
		/// it.
		/// </summary>
		public SpriteFrame() {
			id = 0;
			x1 = y1 = x2 = y2 = 0;
			dominantColour = new Utility.Graphics.Colour();
		}
		
		public SpriteFrame(int newID, int newX1, int newY1, int newX2, int newY2) {
			id = newID;
			x1 = newX1; y1 = newY1; x2 = newX2; y2 = newY2;
			dominantColour = new Utility.Graphics.Colour();
		}

        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        public string Material
        {
            get { return material; }
            set { material = value; }
        }

		/// <summary>
		/// Finds the most frequent sufficiently coloured pixel inside the frame and stores it in
		/// dominantColour. Each exact RGB triple is counted under an "R,G,B" string key. A triple
		/// becomes the winner only when its running count passes the best so far and all three
		/// channel pairs differ by more than 8, so greys never win. Ties go to the colour that
		/// reached the count first. If no pixel qualifies, the result is White. Pixels with x == x2
		/// or y == y2 are not visited, because both loops stop before the far corner.
		/// </summary>
		public void CalculateDominantColour(Bitmap bmp) {
			// Tracks only qualifying colours; counts of rejected grey colours never raise it.
			float highestCount = 0;
			Utility.Graphics.Colour highestColour = Utility.Graphics.Colour.White;
			Dictionary<string, int> colourCounts = new Dictionary<string, int>();
			
			for(int y = y1; y < y2; ++y) {
				for(int x = x1; x < x2; ++x) {
                    // Writes "error" and skips the pixel when the bitmap is null or the coordinate
                    // falls outside it, so a null bitmap prints once per pixel and yields White.
                    if (bmp != null && y > -1 && x > -1 && y < bmp.Height && x < bmp.Width)
                    {
                        Color col = bmp.GetPixel(x, y);
                        // A pixel is ignored as near-black only when every channel is 16 or less;
                        // (10,10,40) is still counted because blue exceeds 16.
                        if (col.R > 16 || col.G > 16 || col.B > 16)
                        {
                            string colstr = col.R + "," + col.G + "," + col.B;

                            if (!colourCounts.ContainsKey(colstr)) colourCounts.Add(colstr, 0);
                            ++colourCounts[colstr];

                            // (200,100,50) passes, with differences 100, 50 and 150. (120,120,130)
                            // fails because its red-green difference is 0, even if it is the most
                            // common colour.
                            if (colourCounts[colstr] > highestCount &&
                                Math.Abs(col.R - col.G) > 8 &&
                                Math.Abs(col.G - col.B) > 8 &&
                                Math.Abs(col.R - col.B) > 8)
                            {
                                highestCount = colourCounts[colstr];
                                // Converts byte channels to the 0..1 float range with full alpha;
                                // 200 becomes about 0.784.
                                highestColour = new Utility.Graphics.Colour(col.R / 255.0f, col.G / 255.0f, col.B / 255.0f, 1.0f);
                            }
                        }
                    }
                    else Console.Write("error");
				}
			}
			dominantColour = highestColour;
		}

        public Utility.Graphics.Colour DominantColour
        {
            get { return dominantColour; }
            set { dominantColour = value; }
        }
		
		public int X1 { get { return x1; } set { x1 = value; } }
		public int Y1 { get { return y1; } set { y1 = value; } }
		public int X2 { get { return x2; } set { x2 = value; } }
		public int Y2 { get { return y2; } set { y2 = value; } }
		public int ID { get { return id; } set { id = value; } }

        /// <summary>
        /// Inclusive span: x1=32, x2=63 gives 32, while the texture coordinates run from x1/w to
        /// x2/w.
        /// </summary>
        public float Width { get { return (x2 - x1 + 1); } }
        public float Height { get { return (y2 - y1 + 1); } }
		
		/// <summary>
		/// Draws the frame unscaled with its top-left at (x,y). With x1=32, x2=63 and w=256, u runs
		/// from 0.125 to about 0.246 across a 32-unit-wide quad.
		/// </summary>
		public void BlitSprite2D(float x, float y, float w, float h) {
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
				Gl.glVertex2f(x + 0, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
				Gl.glVertex2f(x + Width, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
				Gl.glVertex2f(x + Width, y + Height);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
				Gl.glVertex2f(x + 0, y + Height);
			Gl.glEnd();
		}

        /// <summary>
        /// Same quad as BlitSprite2D but sent with an explicit z of 0.
        /// </summary>
        public void BlitSprite3D(float x, float y, float w, float h)
        {
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
            Gl.glVertex3f(x + 0, y + 0, 0);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
            Gl.glVertex3f(x + Width, y + 0, 0);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
            Gl.glVertex3f(x + Width, y + Height, 0);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
            Gl.glVertex3f(x + 0, y + Height, 0);
            Gl.glEnd();
        }

        /// <summary>
        /// Draws the frame with its bottom edge fixed and its top edge pulled toward a point 260
        /// right of and 50 below the camera offset. The offset is shifted for the maths and shifted
        /// back at the end, so the passed camera is altered during the call. Terms multiplied by
        /// 0.00f vanish, leaving the bottom corners at y+(y2-y1). The top corners move by a
        /// fraction (y2-y1)*0.05/100 of their distance to that point. For y2-y1 = 100 the fraction
        /// is 0.05, so a corner 200 units away moves 10 units toward it.
        /// </summary>
        public void BlitSprite2DPerspective(float x, float y, float w, float h, Utility.Graphics.Camera2D camera)
        {
            camera.Offset.X += 260; camera.Offset.Y += 50;
            float x1a = (-x + camera.Offset.X) * 0.00f + (x);
            float y1a = (-y + camera.Offset.Y) * 0.00f + (y + (y2 - y1));

            float x2a = (-(x + (x2 - x1)) + camera.Offset.X) * 0.00f + (x + (x2 - x1));
            float y2a = (-(y + (y2 - y1)) + camera.Offset.Y) * 0.00f + (y + (y2 - y1));


            float y4a = (-(x + (x2 - x1)) + camera.Offset.X) * ((((y2 - y1)) * 0.05f) / 100) + (x + (x2 - x1));
            float y4b = (-(y + (y2 - y1)) + camera.Offset.Y) * ((((y2 - y1)) * 0.05f) / 100) + y;

            float y3a = (-x + camera.Offset.X) * ((((y2 - y1)) * 0.05f) / 100) + x;
            float y3b = (-y + camera.Offset.Y) * ((((y2 - y1)) * 0.05f) / 100) + y;

            Gl.glBegin(Gl.GL_QUADS);
            // Bottom vertices sample y2 and top vertices sample y1, so the image stays upright.
            // The winding is bottom-left, bottom-right, top-right, top-left.
            Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
            Gl.glVertex2f(x1a, y1a);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
            Gl.glVertex2f(x2a, y2a);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
            Gl.glVertex2f(y4a, y4b);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
            Gl.glVertex2f(y3a, y3b);
            Gl.glEnd();
            camera.Offset.X -= 260; camera.Offset.Y -= 50;
        }

        /// <summary>
        /// Rotates a w-by-h rectangle about its centre by a radians and returns its axis-aligned
        /// bounds. The four values passed to Vector3D's constructor are left, top, width and
        /// height, with the same +1 inclusive sizing as Width. Example: w=10, h=20, a=π/2 gives
        /// corner x values of ±10 and y values of ±5. Width and height are 21 and 11, and the
        /// returned left and top are x-5 and y+5.
        /// </summary>
        public static Cricket.Utility.Maths.Vector3D GetBounds(float x, float y, float w, float h, float a)
        {
            float left = -w / 2.0f;
            float top = -h / 2.0f;
            float right = w / 2.0f;
            float bottom = h / 2.0f;

            float cos = (float)Math.Cos((double)a), sin = (float)Math.Sin((double)a);
            float minX, maxX, minY, maxY;
            // Standard 2D rotation of each corner offset: x' = px·cos − py·sin and y' = py·cos +
            // px·sin.
            float x1 = (left * cos - top * sin), y1 = (top * cos + left * sin);
            float x2 = (right * cos - top * sin), y2 = (top * cos + right * sin);
            float x3 = (right * cos - bottom * sin), y3 = (bottom * cos + right * sin);
            float x4 = (left * cos - bottom * sin), y4 = (bottom * cos + left * sin);
            minX = x1;
            if (x2 < minX) minX = x2;
            if (x3 < minX) minX = x3;
            if (x4 < minX) minX = x4;
            minY = y1;
            if (y2 < minY) minY = y2;
            if (y3 < minY) minY = y3;
            if (y4 < minY) minY = y4;
            maxX = x1;
            if (x2 > maxX) maxX = x2;
            if (x3 > maxX) maxX = x3;
            if (x4 > maxX) maxX = x4;
            maxY = y1;
            if (y2 > maxY) maxY = y2;
            if (y3 > maxY) maxY = y3;
            if (y4 > maxY) maxY = y4;

            // The +1 matches the inclusive-pixel convention of the Width and Height properties.
            float pw = maxX - minX + 1;
            float ph = maxY - minY + 1;

            return new Cricket.Utility.Maths.Vector3D(x + w / 2.0f + minX, y + h / 2.0f + minY, pw, ph);
        }

        /// <summary>
        /// Rotates the frame by a radians about its centre, which is placed at (x+Width/2,
        /// y+Height/2). Corners are rotated on the CPU around the origin, and only the translation
        /// goes on the matrix stack, which push/pop restores. The corner at (left,top) samples y2,
        /// so compared with BlitSprite2D the image is vertically inverted. The current colour is
        /// set to white afterward.
        /// </summary>
        public void BlitSprite2DRotate(float x, float y, float w, float h, float a)
        {
            float left = -Width / 2.0f;
            float top = -Height / 2.0f;
            float right = Width / 2.0f;
            float bottom = Height / 2.0f;

            Gl.glPushMatrix();
            Gl.glTranslatef(x + Width / 2.0f, y + Height / 2.0f, 0.0f);

            float cos = (float)Math.Cos((double)a), sin = (float)Math.Sin((double)a);
            float x1 = (left * cos - top * sin), y1 = (top * cos + left * sin);
            float x2 = (right * cos - top * sin), y2 = (top * cos + right * sin);
            float x3 = (right * cos - bottom * sin), y3 = (bottom * cos + right * sin);
            float x4 = (left * cos - bottom * sin), y4 = (bottom * cos + left * sin);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glPopMatrix();
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Like BlitSprite2DRotate but sized nw by nh instead of the frame size. The quad is
        /// centred at (x+nw/2, y+nh), so when unrotated it spans y+nh/2 to y+3·nh/2, half a height
        /// lower than the rotate-only variant.
        /// </summary>
        public void BlitSprite2DRotateScale(float x, float y, float w, float h, float a, float nw, float nh)
        {
            float left = -nw / 2.0f;
            float top = -nh / 2.0f;
            float right = nw / 2.0f;
            float bottom = nh / 2.0f;

            Gl.glPushMatrix();
            Gl.glTranslatef(x + nw / 2.0f, y + nh, 0.0f);

            float cos = (float)Math.Cos((double)a), sin = (float)Math.Sin((double)a);
            float x1 = (left * cos - top * sin), y1 = (top * cos + left * sin);
            float x2 = (right * cos - top * sin), y2 = (top * cos + right * sin);
            float x3 = (right * cos - bottom * sin), y3 = (bottom * cos + right * sin);
            float x4 = (left * cos - bottom * sin), y4 = (bottom * cos + left * sin);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glPopMatrix();
            Gl.glColor3f(1, 1, 1);
        }

        /// <summary>
        /// Casts a translucent black shadow quad from the sprite's bottom edge toward a direction
        /// taken from atan2(lx, ly) minus 0.06 rad. It draws nothing once lz exceeds 20. Opacity
        /// follows lz: at lz=12 the far edge gets 0.467 and the base 0.592; at lz=18 both are 0.8;
        /// for lz at or below 3.6 the far edge is 0 and the base 0.125. Both are halved when sent
        /// as alpha.
        /// </summary>
        public void BlitSprite2DShadow(float x, float y, float w, float h, float lx, float ly, float lz, bool offset)
        {
            if (lz > 20.0f) return;
            float highestOpacity = Math.Max(0.0f, Math.Min(0.8f - (18.0f - lz) / 18.0f, lz / 20.0f));
            float lowestOpacity = Math.Min(0.8f, highestOpacity + 0.125f);
            // Shadow length grows with the distance of lz from 12 and is capped at 1.5 heights.
            // lz=12 gives Height/4, lz=16 gives 1.25·Height, and lz=18 would give 1.75·Height but
            // is capped.
            float dist = ((Math.Abs(12.0f - lz) / 4.0f) * Height) + (Height / 4.0f);
            if (dist > Height * 1.50f) dist = Height * 1.50f;

            // Blending is switched on here and explicitly disabled at the end, so GL_BLEND is off
            // after the call even if the caller had it on.
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);

            float ang = (float)(Math.Atan2((double)lx, (double)ly) - 0.06);
            float cos = (float)Math.Cos((double)ang), sin = (float)Math.Sin((double)ang);
            // The base edge sits on the sprite's bottom line; the far edge is that line displaced
            // by dist along the computed angle.
            float x1 = x, y1 = y + Height;
            float x2 = x + Width, y2 = y + Height;
            float x3 = x + Width + cos * dist, y3 = y + Height + sin * dist;
            float x4 = x + cos * dist, y4 = y + Height + sin * dist;
            // The base corners get the larger alpha and the far corners the smaller, so the shadow
            // fades away from the sprite. The base samples y2, so the shadow is the sprite image
            // stretched out from its bottom row.
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glColor3f(1, 1, 1);
            Gl.glDisable(Gl.GL_BLEND);
        }

        /// <summary>
        /// Same shadow geometry and opacity as BlitSprite2DShadow, but each texture coordinate is
        /// paired with the opposite corner on the base and on the far edge. This mirrors the
        /// sampled image horizontally.
        /// </summary>
        public void BlitSprite2DShadowFlip(float x, float y, float w, float h, float lx, float ly, float lz, bool offset)
        {
            if (lz > 20.0f) return;
            float highestOpacity = Math.Max(0.0f, Math.Min(0.8f - (18.0f - lz) / 18.0f, lz / 20.0f));
            float lowestOpacity = Math.Min(0.8f, highestOpacity + 0.125f);
            float dist = ((Math.Abs(12.0f - lz) / 4.0f) * Height) + (Height / 4.0f);
            if (dist > Height * 1.50f) dist = Height * 1.50f;

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);

            float ang = (float)(Math.Atan2((double)lx, (double)ly) - 0.06);
            float cos = (float)Math.Cos((double)ang), sin = (float)Math.Sin((double)ang);
            float x1 = x, y1 = y + Height;
            float x2 = x + Width, y2 = y + Height;
            float x3 = x + Width + cos * dist, y3 = y + Height + sin * dist;
            float x4 = x + cos * dist, y4 = y + Height + sin * dist;
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glEnd();
            Gl.glColor3f(1, 1, 1);
            Gl.glDisable(Gl.GL_BLEND);
        }
		
		/// <summary>
		/// Shadow for a sprite drawn at size nw by nh. Those values replace Width and Height for
		/// the base edge, the length (capped at 1.5·nh) and the placement. The opacity rules are
		/// unchanged.
		/// </summary>
		public void BlitSpriteScale2DShadow(float x, float y, float w, float h, float nw, float nh, float lx, float ly, float lz, bool offset) {
            if (lz > 20.0f) return;
            float highestOpacity = Math.Max(0.0f, Math.Min(0.8f - (18.0f - lz) / 18.0f, lz / 20.0f));
            float lowestOpacity = Math.Min(0.8f, highestOpacity + 0.125f);
            float dist = ((Math.Abs(12.0f - lz) / 4.0f) * nh) + (nh / 4.0f);
            if (dist > nh * 1.50f) dist = nh * 1.50f;

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);

            float ang = (float)(Math.Atan2((double)lx, (double)ly) - 0.06);
            float cos = (float)Math.Cos((double)ang), sin = (float)Math.Sin((double)ang);
            float x1 = x, y1 = y + nh;
            float x2 = x + nw, y2 = y + nh;
            float x3 = x + nw + cos * dist, y3 = y + nh + sin * dist;
            float x4 = x + cos * dist, y4 = y + nh + sin * dist;
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glColor3f(1, 1, 1);
            Gl.glDisable(Gl.GL_BLEND);
		}

        /// <summary>
        /// Builds the shadow in local space: the base runs from -nw/2 to nw/2 at y=0 and extends
        /// dist along local +y, then everything is rotated by a. The angle comes directly from a,
        /// not from lx and ly. With offset true the origin is the sprite's bottom centre (x+nw/2,
        /// y+nh); otherwise it is (x,y) as given.
        /// </summary>
        public void BlitSpriteScale2DRotateShadow(float x, float y, float w, float h, float nw, float nh, float lx, float ly, float lz, bool offset,float a)
        {
            if (lz > 20.0f) return;
            float highestOpacity = Math.Max(0.0f, Math.Min(0.8f - (18.0f - lz) / 18.0f, lz / 20.0f));
            float lowestOpacity = Math.Min(0.8f, highestOpacity + 0.125f);
            float dist = ((Math.Abs(12.0f - lz) / 4.0f) * nh) + (nh / 4.0f);
            if (dist > nh * 1.50f) dist = nh * 1.50f;

            float left = -nw / 2.0f;
            float top = 0.0f;
            float right = nw / 2.0f;
            float bottom = dist;
            
            // The push happens after the lz early return, so every path that pushes also reaches
            // the pop.
            Gl.glPushMatrix();
            if (offset) Gl.glTranslatef(x + nw / 2.0f, y + nh, 0.0f);
            else Gl.glTranslatef(x, y, 0.0f);

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);

            float ang = a;
            float cos = (float)Math.Cos((double)ang), sin = (float)Math.Sin((double)ang);
            float x1 = (left * cos - top * sin), y1 = (top * cos + left * sin);
            float x2 = (right * cos - top * sin), y2 = (top * cos + right * sin);
            float x3 = (right * cos - bottom * sin), y3 = (bottom * cos + right * sin);
            float x4 = (left * cos - bottom * sin), y4 = (bottom * cos + left * sin);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glPopMatrix();
            Gl.glColor3f(1, 1, 1);
            Gl.glDisable(Gl.GL_BLEND);
        }
		
		/// <summary>
		/// Builds the same quad, in the same vertex and texture-coordinate order, as
		/// BlitSpriteScale2DShadow, with no offset parameter.
		/// </summary>
		public void BlitSpriteScale2DShadowFlip(float x, float y, float w, float h, float nw, float nh, float lx, float ly, float lz) {
            if (lz > 20.0f) return;
            float highestOpacity = Math.Max(0.0f, Math.Min(0.8f - (18.0f - lz) / 18.0f, lz / 20.0f));
            float lowestOpacity = Math.Min(0.8f, highestOpacity + 0.125f);
            float dist = ((Math.Abs(12.0f - lz) / 4.0f) * nh) + (nh / 4.0f);
            if (dist > nh * 1.50f) dist = nh * 1.50f;

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);

            float ang = (float)(Math.Atan2((double)lx, (double)ly) - 0.06);
            float cos = (float)Math.Cos((double)ang), sin = (float)Math.Sin((double)ang);
            float x1 = x, y1 = y + nh;
            float x2 = x + nw, y2 = y + nh;
            float x3 = x + nw + cos * dist, y3 = y + nh + sin * dist;
            float x4 = x + cos * dist, y4 = y + nh + sin * dist;
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x1, y1);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, lowestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y2) / h);
            Gl.glVertex2f(x2, y2);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x2) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x3, y3);
            Gl.glColor4f(0.0f, 0.0f, 0.0f, highestOpacity * 0.5f);
            Gl.glTexCoord2f((float)(this.x1) / w, (float)(this.y1) / h);
            Gl.glVertex2f(x4, y4);
            Gl.glEnd();
            Gl.glColor3f(1, 1, 1);
            Gl.glDisable(Gl.GL_BLEND);
		}
		
		/// <summary>
		/// Mirrors the frame left to right: the texture's x1 column is placed at the quad's right
		/// edge and x2 at its left.
		/// </summary>
		public void BlitSprite2DFlipHoriz(float x, float y, float w, float h) {
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
				Gl.glVertex2f(x + Width, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
				Gl.glVertex2f(x + 0, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
				Gl.glVertex2f(x + 0, y + Height);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
				Gl.glVertex2f(x + Width, y + Height);
			Gl.glEnd();
		}

        /// <summary>
        /// Same leaning geometry and temporary camera shift as BlitSprite2DPerspective, with the x
        /// texture coordinates swapped so the image is mirrored left to right.
        /// </summary>
        public void BlitSprite2DFlipHorizPerspective(float x, float y, float w, float h, Utility.Graphics.Camera2D camera)
        {
            camera.Offset.X += 260; camera.Offset.Y += 50;
            float x1a = (-x + camera.Offset.X) * 0.00f + (x);
            float y1a = (-y + camera.Offset.Y) * 0.00f + (y + (y2 - y1));

            float x2a = (-(x + (x2 - x1)) + camera.Offset.X) * 0.00f + (x + (x2 - x1));
            float y2a = (-(y + (y2 - y1)) + camera.Offset.Y) * 0.00f + (y + (y2 - y1));


            float y4a = (-(x + (x2 - x1)) + camera.Offset.X) * ((((y2 - y1)) * 0.05f) / 100) + (x + (x2 - x1));
            float y4b = (-(y + (y2 - y1)) + camera.Offset.Y) * ((((y2 - y1)) * 0.05f) / 100) + y;

            float y3a = (-x + camera.Offset.X) * ((((y2 - y1)) * 0.05f) / 100) + x;
            float y3b = (-y + camera.Offset.Y) * ((((y2 - y1)) * 0.05f) / 100) + y;
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
            Gl.glVertex2f(x1a, y1a);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
            Gl.glVertex2f(x2a, y2a);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);

            Gl.glVertex2f(y4a, y4b);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
            Gl.glVertex2f(y3a, y3b);
            Gl.glEnd();

            camera.Offset.X -= 260; camera.Offset.Y -= 50;
        }

		/// <summary>
		/// Mirrored draw stretched to w2 by h2 instead of the frame's own size; w and h remain the
		/// sheet dimensions.
		/// </summary>
		public void BlitSprite2DFlipHorizScale(float x, float y, float w, float h, float w2, float h2) {
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
				Gl.glVertex2f(x + w2, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
				Gl.glVertex2f(x + 0, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
				Gl.glVertex2f(x + 0, y + h2);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
				Gl.glVertex2f(x + w2, y + h2);
			Gl.glEnd();
		}

        /// <summary>
        /// Mirrored leaning draw at size w2 by h2. The lean fraction is h2*0.05/100, so taller
        /// draws lean more; h2 = 200 gives 0.1. The camera offset is shifted by (260,50) for the
        /// calculation and restored afterward.
        /// </summary>
        public void BlitSprite2DFlipHorizScalePerspective(float x, float y, float w, float h, float w2, float h2, Utility.Graphics.Camera2D camera)
        {
            camera.Offset.X += 260; camera.Offset.Y += 50;
            float x1a = (-x + camera.Offset.X) * 0.00f + (x);
            float y1a = (-y + camera.Offset.Y) * 0.00f + (y + h2);

            float x2a = (-(x + w2) + camera.Offset.X) * 0.00f + (x + w2);
            float y2a = (-(y + h2) + camera.Offset.Y) * 0.00f + (y + h2);

            float y4a = (-(x + w2) + camera.Offset.X) * ((h2 * 0.05f) / 100) + (x + w2);
            float y4b = (-(y + h2) + camera.Offset.Y) * ((h2 * 0.05f) / 100) + y;

            float y3a = (-x + camera.Offset.X) * ((h2 * 0.05f) / 100) + x;
            float y3b = (-y + camera.Offset.Y) * ((h2 * 0.05f) / 100) + y;
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
            Gl.glVertex2f(x1a, y1a);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
            Gl.glVertex2f(x2a, y2a);
            Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);

            Gl.glVertex2f(y4a, y4b);
            Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
            Gl.glVertex2f(y3a, y3b);
            Gl.glEnd();

            camera.Offset.X -= 260; camera.Offset.Y -= 50;
        }

		/// <summary>
		/// Sets the GL current colour before drawing and does not reset it, so later quads keep
		/// this tint until something else sets the colour.
		/// </summary>
		public void BlitSpriteColour2D(float x, float y, float w, float h, Utility.Graphics.Colour c) {
			Gl.glColor4f(c.Red, c.Green, c.Blue, c.Alpha);
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y1) / h);
				Gl.glVertex2f(x + 0, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y1) / h);
				Gl.glVertex2f(x + Width, y + 0);
				Gl.glTexCoord2f((float)(x2) / w, (float)(y2) / h);
				Gl.glVertex2f(x + Width, y + Height);
				Gl.glTexCoord2f((float)(x1) / w, (float)(y2) / h);
				Gl.glVertex2f(x + 0, y + Height);
			Gl.glEnd();
		}
		
		/// <summary>
		/// Here w and h are the drawn size and tw, th are the sheet dimensions, unlike the methods
		/// where w and h are the sheet size. The quad sits at z=0.001.
		/// </summary>
		public void BlitSpriteScale2D(float x, float y, float w, float h, float tw, float th) {
			Gl.glBegin(Gl.GL_QUADS);
				Gl.glTexCoord2f((float)(x1) / tw, (float)(y1) / th);
				Gl.glVertex3f(x, y, 0.001f);
				Gl.glTexCoord2f((float)(x2) / tw, (float)(y1) / th);
				Gl.glVertex3f(x + w, y + 0, 0.001f);
				Gl.glTexCoord2f((float)(x2) / tw, (float)(y2) / th);
				Gl.glVertex3f(x + w, y + h, 0.001f);
				Gl.glTexCoord2f((float)(x1) / tw, (float)(y2) / th);
				Gl.glVertex3f(x + 0, y + h, 0.001f);
			Gl.glEnd();
		}
		
		/// <summary>
		/// Emits four vertices without glBegin/glEnd. The caller must already be inside a GL_QUADS
		/// block, which lets many frames share one block.
		/// </summary>
		public void BlitSpriteScale2DImmediate(float x, float y, float w, float h, float tw, float th) {
			Gl.glTexCoord2f((float)(x1) / tw, (float)(y1) / th);
			Gl.glVertex3f(x, y, 0.001f);
			Gl.glTexCoord2f((float)(x2) / tw, (float)(y1) / th);
			Gl.glVertex3f(x + w, y + 0, 0.001f);
			Gl.glTexCoord2f((float)(x2) / tw, (float)(y2) / th);
			Gl.glVertex3f(x + w, y + h, 0.001f);
			Gl.glTexCoord2f((float)(x1) / tw, (float)(y2) / th);
			Gl.glVertex3f(x + 0, y + h, 0.001f);
		}

        /// <summary>
        /// Leaning draw at size w by h, with the sheet size in tw, th. The top corners move toward
        /// the shifted camera point by h*0.05/100 of their distance; h = 64 gives 0.032. The camera
        /// offset is restored before returning.
        /// </summary>
        public void BlitSpriteScale2DPerspective(float x, float y, float w, float h, float tw, float th, Utility.Graphics.Camera2D camera)
        {
            camera.Offset.X += 260; camera.Offset.Y += 50;
            float x1a = (-x + camera.Offset.X) * 0.00f + (x);
            float y1a = (-y + camera.Offset.Y) * 0.00f + (y + h);

            float x2a = (-(x + w) + camera.Offset.X) * 0.00f + (x + w);
            float y2a = (-(y + h) + camera.Offset.Y) * 0.00f + (y + h);

            float y4a = (-(x + w) + camera.Offset.X) * ((h * 0.05f) / 100) + (x + w);
            float y4b = (-(y + h) + camera.Offset.Y) * ((h * 0.05f) / 100) + y;

            float y3a = (-x + camera.Offset.X) * ((h * 0.05f) / 100) + x;
            float y3b = (-y + camera.Offset.Y) * ((h * 0.05f) / 100) + y;
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f((float)(x1) / tw, (float)(y2) / th);
            Gl.glVertex2f(x1a, y1a);
            Gl.glTexCoord2f((float)(x2) / tw, (float)(y2) / th);
            Gl.glVertex2f(x2a, y2a);
            Gl.glTexCoord2f((float)(x2) / tw, (float)(y1) / th);
            Gl.glVertex2f(y4a, y4b);
            Gl.glTexCoord2f((float)(x1) / tw, (float)(y1) / th);
            Gl.glVertex2f(y3a, y3b);
            Gl.glEnd();

            camera.Offset.X -= 260; camera.Offset.Y -= 50;
        }
    }
}
