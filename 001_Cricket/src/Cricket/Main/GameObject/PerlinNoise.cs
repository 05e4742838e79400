/*
 * Builds a grid of hashed pseudo-random values and turns it into smoothed, multi-octave noise,
 * mostly as greyscale byte textures. The constructor and Reinit fill the (height+1)×(width+1)
 * table from Noise2D. Smooth2D cosine-blends four neighbouring table cells with wrap-around
 * indexing. PerlinNoise2D sums those blends over octaves and clamps the total to 0..1.
 * GenerateTexture scales that to bytes in row-major order, the same layout GetOffset computes. One
 * MersenneTwister is shared by all instances.
 */
using System;
using Cricket.Utility.Maths;

namespace Cricket.Main.GameObject
{
	public class PerlinNoise
	{
		static MersenneTwister random = new MersenneTwister();
		/// <summary>
		/// Field initializers run before the constructor body, so these terms come from the shared
		/// generator before the constructor reseeds it.
		/// </summary>
		int hashTerm1 = random.Next(1000, 10000), hashTerm2 = random.Next(100000, 1000000), hashTerm3 = random.Next(1000000000, 2000000000);
		int width, height;
		float[][] table;

		public PerlinNoise(int w, int h)
		{
			random = new MersenneTwister((int)DateTime.Now.Ticks ^ random.Next(0, int.MaxValue));
			width = w; height = h;
			table = new float[h+1][];
			for (int i = 0; i < h+1; i++)
			{
				table[i] = new float[w+1];
				for (int j = 0; j < w+1; j++)
				{
					table[i][j] = Noise2D(j, i);
				}
			}
		}

		/// <summary>
		/// Draws new hash terms and refills the existing table in place, keeping its size.
		/// </summary>
		public void Reinit()
		{
			hashTerm1 = random.Next(1000,10000);
			hashTerm2 = random.Next(100000, 1000000);
			hashTerm3 = random.Next(1000000000, 2000000000);
			for (int i = 0; i < height+1; i++)
			{
				for (int j = 0; j < width+1; j++)
				{
					table[i][j] = Noise2D(j, i);
				}
			}
		}

		public float Noise1D(int x)
		{
			int n = (x<<13) ^ x;
			// The masked value lies in 0..2^31-1, and dividing by 2^30 gives 0..2, so the result
			// lies in (-1, 1].
			return (float)(1.0 - ((n * ((n * n * hashTerm1) + hashTerm2) + hashTerm3) & 0x7fffffff) / 1073741824.0);
		}

		public float Noise2D(int x, int y)
		{
			int n = x + y * 57;
			n = (n << 13) ^ n;
			return (float)(1.0 - ((n * ((n * n * hashTerm1) + hashTerm2) + hashTerm3) & 0x7fffffff) / 1073741824.0);
		}

		public float Noise4D(int x, int y, int z, int t)
		{
			float output = Noise2D(x, y);
			while (x > 0 || y > 0 || z > 0 || t > 0)
			{
				// Each step folds the coordinates into one value, then divides them by 256 until
				// none is positive.
				output += Noise1D(x + (int)Noise1D(y + (int)Noise1D(z + (int)(Noise1D(t)*256)) * 256) * 256);
				x/=256;
				y/=256;
				z/=256;
				t/=256;
			}
			// Only values above 1 are folded back; negative sums are returned unchanged.
			while (output > 1.0f)
				output -= 1.0f;
			return output;
		}

		public float WrapNoise2D(int x, int y)
		{
			float xt = (float)x / width, yt=(float)y / height;
			return Noise4D((int)(x * Math.Sin(xt * 2 * Math.PI)), (int)(x * Math.Cos(xt * 2 * Math.PI)),
							(int)(y * Math.Sin(yt * 2 * Math.PI)), (int)(y * Math.Cos(yt * 2 * Math.PI)));
		}

		/// <summary>
		/// Cosine interpolation: a=0 gives x, a=1 gives y, and a=0.5 gives their average.
		/// </summary>
		public float Interpolate2D(float x, float y, float a)
		{
			float ft, f;
			ft = (1.0f - (float)Math.Cos(a * Math.PI)) * 0.5f;
			f = x * (1.0f - ft) + y * ft;
			return f;
		}

		public float Smooth2D(float x, float y)
		{
			int xint = (int)x, yint = (int)y;
			while (xint < 0)
				xint += width;
			while (yint < 0)
				yint += height;
			float v0, v1, v2, v3, i1, i2;
			// The first index is reduced by height and the second by width.
			v0 = table[yint % height][xint % width];
			v1 = table[yint % height][(xint + 1) % width];
			v2 = table[(yint + 1) % height][xint % width];
			v3 = table[(yint + 1) % height][(xint + 1) % width];
			i1 = Interpolate2D(v0, v1, x - (int)x);
			i2 = Interpolate2D(v2, v3, x - (int)x);
			return Interpolate2D(i1, i2, y - (int)y);
		}

		public float PerlinNoise2D(int x, int y, float freq, float persist, int octaves, float amplitude)
		{
			float final = 0;
			int x1, y1, x2, y2;
			float t, t1, t2, t3;
			for (int i = 0; i < octaves; i++)
			{
				x1 = (int)(x * freq) % width;
				y1 = (int)(y * freq) % height;
				// Bilinear weights that together sum to width*height. For example, x1=0 and y1=0
				// put all the weight on the first sample.
				t = Smooth2D(x1, y1) * (width - x1) * (height - y1);
				x2 = x1 - width;
				y2 = y1 - height;
				t1 = Smooth2D(x2, y1) * (x1) * (height - y1);
				t2 = Smooth2D(x1, y2) * (width - x1) * y1;
				t3 = Smooth2D(x2, y2) * x1 * y1;
				t = t + t2 + t1 + t3;
				t /= width * height;
				final += t * amplitude;
				freq *= 2;
				// Each octave weighs persist times the one before it.
				amplitude *= persist;
			}
			if (final < 0)
				final = 0;
			if (final > 1)
				final = 1;
			return final;
		}

		public int GetOffset(int x, int y)
		{
			return y * width + x;
		}

		public byte[] GenerateTexture(float freq, float persist, int octaves, float amplitude)
		{
			// One byte per pixel, with value×255 for a result clamped to 0..1.
			byte[] texture = new byte[width * height];
			int i=0;
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					texture[i++] = (byte)(PerlinNoise2D(x, y, freq, persist, octaves, amplitude)*255);
				}
			return texture;
		}

		public void GenerateTexture(ref byte[] map, float freq, float persist, int octaves, float amplitude, int y, int h)
		{
			// Rows at or past height-1 are never written. For example, with height 100, y=90 and
			// h=20, h becomes 9 and rows 90–98 are filled.
			if (y > height-1)
				return;
			else if (y + h > height-1)
				h = height-1-y;
			int index = y * width;
			for (int y1 = 0; y1 < h; y1++)
				for (int x1 = 0; x1 < width; x1++)
				{
					map[index++] = (byte)(PerlinNoise2D(x1, y1 + y, freq, persist, octaves, amplitude) * 255);
				}
		}

	}
}
