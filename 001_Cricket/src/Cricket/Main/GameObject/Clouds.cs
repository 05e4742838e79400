/*
 * Simulates a drifting cloud layer and the rain that falls from it. Two cloud maps are built from
 * reinitialised Perlin noise shaped by coverage and density. Update blends between them into a
 * bitmap, blurs it twice and uploads it as an OpenGL texture, while a third map is filled a slice
 * at a time and rotated in when the blend reaches its end. The blended image yields a cloud cover
 * fraction and a rain probability, and these, with pitch humidity and temperature, decide when
 * rain starts, how its drop count decays and when it stops; landed drops are reported to the
 * field, and rain spells are timed so OversLost can turn long interruptions into a count. A
 * generating constructor or Generate must run before Update does anything, and these draw a
 * loading screen on the current OpenGL context unless told to hide it.
 */
namespace Cricket.Main.GameObject {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Cricket.Utility.Maths;
    using Resources.Fonts;
    using Resources.Sprites;
    using System.Drawing.Imaging;
    using Tao.OpenGl;
    using global::Utility.Graphics;
    using Font = Resources.Fonts.Font;

    /// <summary>
    /// The parameterless constructor leaves noise null, so Update returns at once until Generate is
    /// called. The three-int constructor picks its own light coverage and density and uses four
    /// noise octaves, while Generate and the six-argument constructor take coverage and density
    /// from the caller and use seven.
    /// </summary>
    public class Clouds {
        /// <summary>
        /// Forces the texture rebuild in Update on its first call, and is cleared as soon as that
        /// rebuild starts.
        /// </summary>
        private bool firstRun;

        /// <summary>
        /// Filled with 16 * 1024 fresh Rain objects each time the textures are generated.
        /// </summary>
        private List<Rain> cache;

        private PerlinNoise noise;

        /// <summary>
        /// Noise threshold as a fraction of 255: GenerateTexture subtracts coverage * 255 from each
        /// noise value before shaping. Update scales it every 250 ms by the pitch temperature.
        /// </summary>
        private float coverage;

        /// <summary>
        /// Base of the power curve in GenerateTexture; values below 1 let pixels above the
        /// threshold rise towards 255, and any value of 1 or more makes every pixel 0.
        /// </summary>
        private float density;

        private float freq;

        private float persist;

        private int octaves;

        private float amplitude;

        private int width;

        private int height;

        /// <summary>
        /// Upper limit for Detail, set from the p argument of the generating paths.
        /// </summary>
        private float updatePeriod;

        /// <summary>
        /// Blend position from 0 to 10000 between map1 and map2. Each texture rebuild adds 100 and
        /// clamps at 10000, and reaching 10000 rotates the maps and takes 10000 off.
        /// </summary>
        private float time;

        /// <summary>
        /// Milliseconds since the last texture rebuild; a rebuild runs once this passes 100 and
        /// then takes 100 off.
        /// </summary>
        private float time2;

        /// <summary>
        /// Millisecond accumulator for the 250 ms weather step; the rain decay step also reads it.
        /// </summary>
        private float time3;

        /// <summary>
        /// Millisecond accumulator for the 250 ms decay of chanceRain.
        /// </summary>
        private float time4;

        /// <summary>
        /// Share of all pixels, from 0 to 1, that are visible and have a colour byte above 220 in
        /// the last uploaded image.
        /// </summary>
        private float cloudCover;

        /// <summary>
        /// Row-major cloud maps of width * height bytes: map1 is the blend start, map2 the blend
        /// end, and map3 the next map, built a slice per Update.
        /// </summary>
        private byte[] map1;
        private byte[] map2;
        private byte[] map3;

        /// <summary>
        /// Frame colour of the loading-screen progress bar.
        /// </summary>
        private Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
        private Colour select = new Colour(0f, 0.69f, 0.73f, 0f);
        private Colour black = new Colour(0, 0, 0, 0.25f);

        /// <summary>
        /// ARGB staging bitmap for the cloud image; imapID holds the OpenGL texture names it is
        /// uploaded to.
        /// </summary>
        private Bitmap imap;
        private int[] imapID;
        /// <summary>
        /// Next row of map3 to generate; it goes back to 0 when the maps rotate, and at height or
        /// above map3 is complete.
        /// </summary>
        private int y;

        /// <summary>
        /// Target number of rain drops. It starts at no more than 32 * 1024, the decay step caps it
        /// at 16 * 1024, and below 1024 the rain stops.
        /// </summary>
        private int rainDensity;
        /// <summary>
        /// Raised by a random amount when rain starts and shrunk every 250 ms.
        /// </summary>
        private float chanceRain;

        private List<Rain> rain;
        private bool raining;

        /// <summary>
        /// Game times from TimeManager at the start and end of the latest rain spell; each spell's
        /// length is added to totalTimeLost, and checkTimeLost tells OversLost there is a new total
        /// to check.
        /// </summary>
        private float startTime;
        private float stopTime;
        private float totalTimeLost;
        private bool checkTimeLost;

        /// <summary>
        /// rainProb at the moment the current rain started; the higher it was, the more often the
        /// decay step may let the drop count grow.
        /// </summary>
        private float lastProb;

        /// <summary>
        /// Darkness of the visible cloud averaged over all pixels and scaled by humidity / 100,
        /// recomputed at each texture rebuild.
        /// </summary>
        private float rainProb;

        public float Time1 {
            get {
                return this.time;
            }
            set {
                this.time = value;
            }
        }
        public float Time2 {
            get {
                return this.time2;
            }
            set {
                this.time2 = value;
            }
        }

        public float Time3 {
            get {
                return this.time3;
            }
            set {
                this.time3 = value;
            }
        }

        public float Time4 {
            get {
                return this.time4;
            }
            set {
                this.time4 = value;
            }
        }

        public int RainDensity {
            get {
                return this.rainDensity;
            }
            set {
                this.rainDensity = value;
            }
        }

        public float ChanceRain {
            get {
                return this.chanceRain;
            }
            set {
                this.chanceRain = value;
            }
        }

        public float CloudCover {
            get {
                return this.cloudCover;
            }
            set {
                this.cloudCover = value;
            }
        }

        public float StartTime {
            get {
                return this.startTime;
            }
            set {
                this.startTime = value;
            }
        }

        public float TotalTimeLost {
            get {
                return this.totalTimeLost;
            }
            set {
                this.totalTimeLost = value;
            }
        }

        public bool CheckTimeLost {
            get {
                return this.checkTimeLost;
            }
            set {
                this.checkTimeLost = value;
            }
        }

        public float LastProbability {
            get {
                return this.lastProb;
            }
            set {
                this.lastProb = value;
            }
        }

        public float RainProbability {
            get {
                return this.rainProb;
            }
            set {
                this.rainProb = value;
            }
        }

        public float StopTime {
            get {
                return this.stopTime;
            }
            set {
                this.stopTime = value;
            }
        }

        /// <summary>
        /// True exactly while rain is falling.
        /// </summary>
        public bool IsDangerous {
            get { return raining; }
        }

        private Vector3D wind = new Vector3D();
        private Vector3D tex = new Vector3D();

        /// <summary>
        /// Kept by the Detail setter within 1 to updatePeriod.
        /// </summary>
        private int detail = 100;

        /// <summary>
        /// Seeded from the current tick count cast to int, so each run gets a different weather
        /// sequence.
        /// </summary>
        private MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

        public Clouds() {

        }

        /// <summary>
        /// Draws one frame of the loading screen with a progress bar filled to ratio (0 to 1), or
        /// nothing when hide is set. Generate calls it before building each noise map, so the
        /// window shows progress during the slow work.
        /// </summary>
        private void UpdateBar(float ratio, bool hide) {
            if (hide) {
                return;
            }

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            // Order matters: a white base, the logo centred at 833 by 644, then a full-screen box
            // in Game.black drawn over both.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, this.normal);
            // The fill spans from x = 55 to 55 + ratio * (Width - 110), five pixels inside each
            // end of the frame; at Width 1024 and ratio 0.5 it ends at x = 512.
            GameStateMenu.DrawButton(55, OpenGL.Height / 2 - 25 + 5, 55 + (int)(ratio * (OpenGL.Width - 110)), OpenGL.Height / 2 + 20);

            string text = "Generating cloud texture...";
            int[] size = f.MeasureString(text);
            // Drawing the text four times in black, shifted one pixel left, right, up and down,
            // and then once in white gives the label a black outline.
            Gl.glColor3f(0f, 0f, 0f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 - 1, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 + 1, text);
            Gl.glColor3f(1f, 1f, 1f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, text);
            // Presents the frame before the caller goes on with generation.
            OpenGL.Update();
        }

        /// <summary>
        /// Resets the weather state and builds the cloud layer for a w by h texture: p becomes
        /// updatePeriod, c the coverage and d the density, and hide suppresses the loading screen.
        /// It leaves map1 and map2 filled, map3 zeroed, rain stopped, the time-lost record cleared
        /// and a new OpenGL texture name in imapID[0]. Calling it again replaces the maps, bitmap,
        /// rain lists and texture name.
        /// </summary>
        public void Generate(int p, int w, int h, float c, float d, bool hide) {
            if (!hide) {
                Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, this.normal);

                string text = "Generating cloud texture...";
                int[] size = f.MeasureString(text);
                Gl.glColor3f(0f, 0f, 0f);
                f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 + size[1] / 2, text);
                f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 + size[1] / 2, text);
                f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 - 1, text);
                f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 + 1, text);
                Gl.glColor3f(1f, 1f, 1f);
                f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, text);
                OpenGL.Update();
            }

            // Both vectors are replaced, so texture scrolling starts from offset zero.
            this.wind = new Vector3D();
            this.tex = new Vector3D();

            this.coverage = c;
            this.density = d;

            this.time = 0;

            this.updatePeriod = p;

            this.width = w;
            this.height = h;

            this.noise = new PerlinNoise(w, h);

            // Noise settings for GenerateTexture; the three-int constructor uses the same values
            // except for four octaves.
            this.freq = 0.015f;

            this.persist = 0.65f;

            this.octaves = 7;

            this.amplitude = 1;

            this.time = 0;
            this.time2 = 0;
            this.rainDensity = 0;
            this.chanceRain = 0;

            raining = false;

            firstRun = true;

            this.rain = new List<Rain>();

            // map1 and map2 each come from freshly reinitialised noise, so the blend runs between
            // two different cloud patterns; the bar is advanced before each slow step.
            noise.Reinit();
            this.UpdateBar(0.5f, hide);
            map1 = GenerateTexture(coverage, density);
            noise.Reinit();
            this.UpdateBar(1f, hide);
            map2 = GenerateTexture(coverage, density);
            // map3 starts zeroed, and Update fills it a slice at a time.
            map3 = new byte[width * height];

            // Seeds the bitmap from map1 only: grey level v / 255 * 32 and full alpha where v
            // exceeds 64, so a value of 200 gives grey 25. The first Update rebuilds the whole
            // image.
            imap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            BitmapData d1 = imap.LockBits(new Rectangle(0, 0, imap.Width, imap.Height), ImageLockMode.ReadOnly, imap.PixelFormat);

            int i = 0;
            // The pointer walk treats the pixels as one packed run of width * 4 bytes per row,
            // which matches the stride GDI+ uses for 32-bit pixels.
            unsafe { byte* ptr = (byte*)d1.Scan0;
            for (int o = 0; o < height; o++) {
                for (int j = 0; j < width; j++) {
                    byte v1 = this.map1[i];
                    byte v2 = this.map2[i];

                    byte v = v1;

                    ptr[0] = ptr[1] = ptr[2] = (byte)((v / 255f) * 32);
                    ptr[3] = (byte)(v > 64 ? 255 : 0);

                    ptr += 4;

                    i++;
                }
            }}
            imap.UnlockBits(d1);

            // Creates one texture name with linear filtering and uploads the staged pixels to it;
            // Update later replaces its contents with RGBA data.
            imapID = new int[1];
            Gl.glGenTextures(1, imapID);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, imapID[0]);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, width, height, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, d1.Scan0);

            totalTimeLost = 0f;
            checkTimeLost = false;

            cache = new List<Rain>();
            for (int i2 = 0; i2 < 1024 * 16; i2++) {
                cache.Add(new Rain());
            }
        }

        /// <summary>
        /// Builds the cloud layer like Generate, but picks its own light coverage and density,
        /// draws the loading screen every time and uses four noise octaves. time2, time3 and time4
        /// are not set here, so they start at their default of zero.
        /// </summary>
        public unsafe Clouds(int p, int w, int h) {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour select = new Colour(0f, 0.69f, 0.73f, 0f);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 416, (OpenGL.Height / 2) - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, normal);

            string text = "Generating cloud texture...";
            int[] size = f.MeasureString(text);
            Gl.glColor3f(0f, 0f, 0f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, OpenGL.Height / 2 + size[1] / 2, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 - 1, text);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 + 1, text);
            Gl.glColor3f(1f, 1f, 1f);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, text);
            OpenGL.Update();

            this.wind = new Vector3D();
            this.tex = new Vector3D();

            // NextDouble is below 1, so startCoverage and startDensity stay under 0.1 and the
            // clamps below do not change them.
            float startCoverage = (float)r.NextDouble() * 0.1f;
            float startDensity = (float)r.NextDouble() * 0.1f;
            if (startCoverage < 0f) {
                startCoverage = 0f;
            }
            if (startDensity < 0f) {
                startDensity = 0f;
            }
            if (startCoverage > 1f) {
                startCoverage = 1f;
            }
            if (startDensity > 1f) {
                startDensity = 1f;
            }

            this.coverage = startCoverage;
            this.density = startDensity;

            this.time = 0;

            this.updatePeriod = p;

            this.width = w;
            this.height = h;

            this.noise = new PerlinNoise(w, h);

            this.freq = 0.015f;

            this.persist = 0.65f;

            this.octaves = 4;

            this.amplitude = 1;

            this.rainDensity = 0;
            this.chanceRain = 0;

            raining = false;

            firstRun = true;

            this.rain = new List<Rain>();

            noise.Reinit();
            this.UpdateBar(0.5f, false);
            map1 = GenerateTexture(coverage, density);
            noise.Reinit();
            this.UpdateBar(1f, false);
            map2 = GenerateTexture(coverage, density);
            map3 = new byte[width * height];

            imap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            BitmapData d1 = imap.LockBits(new Rectangle(0, 0, imap.Width, imap.Height), ImageLockMode.ReadOnly, imap.PixelFormat);

            int i = 0;
            byte* ptr = (byte*)d1.Scan0;
            // ptr2 starts at the same address as ptr and moves in step with it, so its writes land
            // on the pixel just written: each pixel ends with colour 0 and with alpha v where v
            // exceeds 64, otherwise 0.
            byte* ptr2 = (byte*)d1.Scan0;
            for (int o = 0; o < height; o++) {
                for (int j = 0; j < width; j++) {
                    byte v1 = map1[i];
                    byte v2 = map2[i];

                    byte v = v1;

                    // Before that overwrite, v = 100 gives Math.Min(255, 128 + 50) = 178.
                    ptr[0] = ptr[1] = ptr[2] = (byte)Math.Min(255, 128 + v * 0.5f);
                    ptr[3] = (byte)(v > 64 ? 255 : 0);
                    ptr += 4;

                    ptr2[0] = ptr2[1] = ptr2[2] = 0;
                    ptr2[3] = (byte)(v > 64 ? v : 0);
                    ptr2 += 4;
                    i++;
                }
            }
            imap.UnlockBits(d1);

            // Two texture names are generated, but only imapID[0] is bound and filled, here and in
            // Update.
            imapID = new int[2];
            Gl.glGenTextures(2, imapID);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, imapID[0]);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, width, height, 0, Gl.GL_BGR, Gl.GL_UNSIGNED_BYTE, d1.Scan0);

            totalTimeLost = 0f;
            checkTimeLost = false;

            cache = new List<Rain>();
            for (int i2 = 0; i2 < 1024 * 16; i2++) {
                cache.Add(new Rain());
            }
        }

        /// <summary>
        /// Same as calling Generate on a new instance.
        /// </summary>
        public Clouds(int p, int w, int h, float c, float d, bool hide) {
            Generate(p, w, h, c, d, hide);
        }

        public Vector3D Wind {
            get { return this.wind; }
            set { this.wind = value; }
        }

        public float Time {
            get { return time; }
            set { time = value; }
        }

        public float UpdatePeriod {
            get { return updatePeriod; }
            set { updatePeriod = value; }
        }

        public float Frequency {
            get { return freq; }
            set { freq = value; }
        }

        public float Persistence {
            get { return persist; }
            set { persist = value; }
        }

        public int Octaves {
            get { return octaves; }
            set { octaves = value; }
        }

        public float Amplitude {
            get { return amplitude; }
            set { amplitude = value; }
        }

        public int Detail {
            get { return detail; }
            // Clamps to at least 1 and at most updatePeriod, with the upper check last: with
            // updatePeriod 50, 80 becomes 50 and 0 becomes 1, and an updatePeriod below 1 wins
            // over the lower bound.
            set { detail = value; if (detail < 1) detail = 1; if (detail > updatePeriod) detail = (int)updatePeriod; }
        }

        /// <summary>
        /// stopTime minus startTime; this is the length of the last finished spell only when read
        /// after the rain has stopped.
        /// </summary>
        public float TimeLost {
            get {
                return stopTime - startTime;
            }
        }

        /// <summary>
        /// Turns accumulated rain time into a count. It returns 0 until a spell has ended and while
        /// totalTimeLost is at most 3600; above that it returns one per started 240 units beyond
        /// 3600 and clears checkTimeLost, so later reads return 0 until another spell ends.
        /// </summary>
        public int OversLost {
            get {
                if (!checkTimeLost) {
                    return 0;
                }

                if (totalTimeLost > 3600f) {
                    this.checkTimeLost = false;
                    // Example: a total of 4000 gives ceil(400 / 240) = 2.
                    return (int)Math.Max(0d, Math.Ceiling((totalTimeLost - 3600f) / 240f));
                }

                return 0;
            }
        }

        /// <summary>
        /// Blurs img in place with a radius of 3. The weight is 3 - |dy| + |dx|. The centre weight
        /// of 3 keeps the weight sum above zero, so the division is always defined. Neighbours
        /// outside the image are skipped, not clamped. Colour and alpha are averaged separately, and
        /// all three colour channels get the value read from the first byte.
        /// </summary>
        public unsafe void FilterImage(Bitmap img) {
            // The lock covers width by height from the fields, so img must be at least that size;
            // the offsets below assume rows of width * 4 bytes with no padding.
            BitmapData bitmapData = img.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            int radius = 3;

            byte* ptr = (byte*)bitmapData.Scan0;
            // Each pixel is overwritten as soon as its sums are done, so neighbours above, and to
            // the left on the same row, are read already blurred, while those below and to the
            // right are still original.
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    int colourSum = 0, alphaSum = 0, weightSum = 0;
                    for (int i = -radius; i <= radius; i++) {
                        if (y + i > -1 && y + i < height) {
                            for (int j = -radius; j <= radius; j++) {
                                if (x + j > -1 && x + j < width) {
                                    // At the top-left corner only offsets 0 to 3 in each direction
                                    // count, and their weights add up to 48; offsets straight up
                                    // or down by 3 weigh 0, while straight left or right by 3
                                    // weigh 6.
                                    int val = 3 - Math.Abs(i) + Math.Abs(j);
                                    colourSum += ptr[i * width * 4 + j * 4] * val;
                                    alphaSum += ptr[i * width * 4 + j * 4 + 3] * val;
                                    weightSum += val;
                                }
                            }
                        }
                    }

                    ptr[0] = ptr[1] = ptr[2] = (byte)((float)colourSum / (float)weightSum);
                    ptr[3] = (byte)((float)alphaSum / (float)weightSum);
                    ptr += 4;
                }
            }

            img.UnlockBits(bitmapData);
        }

        public Vector3D Tex {
            get { return this.tex; }
        }

        /// <summary>
        /// Advances clouds and rain by ms milliseconds. The order within a call is: map rotation,
        /// drop movement, rain decay, chanceRain decay, the 250 ms weather step with rain start,
        /// wind scroll, one slice of map3, the texture rebuild, and only then do the three timers
        /// take ms. It reads the Pitch, Field and TimeManager singletons.
        /// </summary>
        public unsafe void Update(Camera2D camera, float ms) {
            // Null only after the parameterless constructor, before Generate has run.
            if (noise == null) {
                return;
            }

            // Once the blend has reached map2, the maps shift down: map2 becomes the start and
            // map3 the end, the slice generator restarts at row 0 on fresh noise, and the texture
            // offset returns to zero.
            if (time >= 10000) {
                y = 0;
                this.noise.Reinit();

                // The copies must run in this order; copying map3 first would lose map2.
                map2.CopyTo(map1, 0);
                map3.CopyTo(map2, 0);

                time -= 10000;
                tex.X = tex.Y = 0;
            }

            if (raining) {
                // Walks backwards so RemoveAt(i) does not skip a drop; drops added at the end are
                // not visited until the next call.
                for (int i = rain.Count - 1; i >= 0; i--) {
                    rain[i].Update(ms);

                    if (rain[i].IsTouchingGround) {
                        Field.Instance.AddRain(rain[i].Position, rain[i].Velocity.Length());

                        Field.Instance.AddSplash(rain[i].Position, rain[i].Velocity.Length(), false);

                        // A landed drop is reused when the count matches rainDensity. When the
                        // count is below it, a new drop is added and the landed one is left as it
                        // is; when above, the landed drop is removed.
                        if (rain.Count == rainDensity) {
                            rain[i].Init();
                        } else if (rain.Count < rainDensity) {
                            rain.Add(new Rain());
                        } else {
                            rain.RemoveAt(i);
                        }
                    }
                }
            }

            // time3 is not reduced here, so once it passes 16 this step runs on every Update until
            // the 250 ms step takes 250 off it. Each run scales rainDensity by a random factor and
            // truncates.
            if (raining && time3 > 16f) {
                // Both random checks must pass for the wider factor range of 0.95 to 1.025, which
                // can raise the count; otherwise the factor lies between 0.975 and 1 and can only
                // shrink it, e.g. 2000 * 0.99 = 1980.
                if (r.NextDouble() > 0.80 && r.NextDouble() >= 1 - lastProb) {
                    rainDensity = (int)(rainDensity * (0.95f + (r.NextDouble() * 0.075f)));
                } else {
                    rainDensity = (int)(rainDensity * (0.975f + (r.NextDouble() * 0.025f)));
                }
                // Caps the count at 16 * 1024, below the 32 * 1024 allowed when rain starts.
                if (rainDensity > 1024 * 16) {
                    rainDensity = 1024 * 16;
                }

                while (rain.Count < rainDensity) {
                    rain.Add(new Rain());
                }

                // Below 1024 drops the rain ends: the spell's length is added to totalTimeLost and
                // OversLost is told to check the new total. The trimming loop below still runs
                // this time.
                if (rainDensity < 1024) {
                    raining = false;
                    stopTime = TimeManager.Instance.Time;
                    totalTimeLost += stopTime - startTime;
                    checkTimeLost = true;
                }

                // Trims the excess one drop at a time, each time scanning the whole list for the
                // drop with the largest Position.Z.
                while (rain.Count > rainDensity) {
                    float height = -1;
                    int index = -1;

                    for (int i = 0; i < rain.Count; i++) {
                        if (rain[i].Position.Z > height) {
                            height = rain[i].Position.Z;
                            index = i;
                        }
                    }

                    if (index != -1) {
                        rain.RemoveAt(index);
                    }
                }
            }

            // Every 250 ms chanceRain is multiplied by 0.995 times a factor from rainProb: with
            // rainProb 0.5 that factor is min(1, 0.75), giving 0.746 in all; at rainProb 1/3 or
            // below the factor is 1.
            if (time4 > 250) {
                chanceRain *= 0.995f * Math.Min(1, (1 - rainProb) * 1.5f);
                time4 -= 250;
            }

            // The 250 ms weather step. Field water is updated only while it is dry, and with the
            // frame's ms rather than 250.
            if (time3 > 250) {
                if (!raining) {
                    Field.Instance.UpdateWater(ms);
                }

                // At a temperature of 25, coverage and density stay put; at 35 they are multiplied
                // by 0.9 and 0.95 on each step, and below 25 they grow. The change compounds, and
                // each later slice of map3 is shaped with the new values.
                coverage *= 1 - (Pitch.Instance.Description.Temperature - 25f) / 100f;
                density *= 1 - (Pitch.Instance.Description.Temperature - 25f) / 200f;
                time3 -= 250;

                if (!raining) {
                    float d1 = (float)r.NextDouble();
                    float d2 = (float)r.NextDouble();

                    // Rain starts only when three random checks pass: r.Next() % 100 above 95, d1
                    // below rainProb, and a draw under the pitch humidity.
                    if (r.Next() % 100 > 95 && d1 < rainProb && r.Next(100) < Pitch.Instance.Description.Humidity) {
                        lastProb = rainProb;
                        startTime = TimeManager.Instance.Time;
                        raining = true;
                        chanceRain += d2;
                        // d2 sets the drop count: with d2 0.5, d1 0.2 and rainProb 0.4 it is 0.5 *
                        // (0.5 + 0.08) * 32768 = 9502 after truncation, capped at 32 * 1024. The
                        // old drop list is replaced, not reused.
                        rainDensity = Math.Min(1024 * 32, (int)(d2 * (0.5f + (d1 * rainProb)) * 1024 * 32));
                        rain = new List<Rain>();
                        for (int i = 0; i < rainDensity; i++) {
                            rain.Add(new Rain());
                        }
                    }
                }
            }

            // The offset moves by wind over texture size per 10000 ms: a wind X of 5 on a
            // 256-pixel texture over a 16 ms frame adds about 0.00003, and Y moves opposite to the
            // wind's Y.
            if (Pitch.Instance.Description != null && Pitch.Instance.Description.Wind != null) {
                tex.X += Pitch.Instance.Description.Wind.X * (1f / width) * ms / 10000;
                tex.Y -= Pitch.Instance.Description.Wind.Y * (1f / height) * ms / 10000;
            }

            // Builds height / 16 rows of map3 per call, so a 256-row map takes 16 calls. With
            // height below 16 the slice is 0 rows and y never advances.
            if (y < height) {
                GenerateTexture(ref map3, coverage, density, y, height / 16);
                y += height / 16;
            }

            int time2MaxValue = 100;
            // Rebuilds the image on the first call, when time2 is exactly 0, or once more than 100
            // ms have built up. time2 then drops by 100, so a backlog is worked off over later
            // calls.
            if (imap != null && (firstRun || time2 == 0 || time2 > time2MaxValue)) {
                firstRun = false;
                if (time2 > 0) {
                    time2 -= time2MaxValue;
                }

                // The blend advances by 100 per rebuild rather than by elapsed time, so going from
                // map1 to map2 takes 100 rebuilds.
                this.time += time2MaxValue;
                if (time > 10000) {
                    time = 10000;
                }

                BitmapData d = imap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

                int i = 0;
                // ratio weights map1: at time 2500 it is 0.75, so val = 0.75 * map1 + 0.25 * map2.
                float ratio = (10000 - time) / 10000;
                float inv = 1 - ratio;
                byte* ptr = (byte*)d.Scan0;
                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++) {
                        byte val = (byte)((map1[i] * ratio) + (map2[i] * inv));

                        // Colour stays between 200 and 254 (val 255 gives 254.78, truncated), and
                        // only pixels with val above 64 are opaque.
                        ptr[0] = ptr[1] = ptr[2] = (byte)Math.Min(255, 200 + (val / 256f) * 55);
                        ptr[3] = (byte)(val > 64 ? 255 : 0);

                        ptr += 4;
                        i++;
                    }
                }

                imap.UnlockBits(d);
                // Two blur passes soften both the shading and the hard alpha edge left by the 64
                // threshold.
                FilterImage(imap);
                FilterImage(imap);

                d = imap.LockBits(new Rectangle(0, 0, imap.Width, imap.Height), ImageLockMode.ReadOnly, imap.PixelFormat);

                Gl.glBindTexture(Gl.GL_TEXTURE_2D, imapID[0]);

                // GDI+ stores 32-bit ARGB pixels as B, G, R, A bytes, which is why BGRA is passed
                // as the source format.
                Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, imap.Width, imap.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, d.Scan0);

                imap.UnlockBits(d);

                d = imap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // Measures the blurred image: pixels with any alpha add their darkness to
                // rainProb, and those brighter than 220 count as cover. Every colour byte was at
                // least 200 before blurring, and the blur is a weighted average, so the darkness
                // of a pixel is at most 55 / 255, about 0.22.
                this.rainProb = 0;
                this.cloudCover = 0;
                ptr = (byte*)d.Scan0;
                for (int y = 0; y < height; y++) {
                    for (int x = 0; x < width; x++) {
                        if (ptr[3] > 0) {
                            this.rainProb += 1 - (ptr[0] / 255f);
                            this.cloudCover += ptr[0] > 220 ? 1 : 0;
                        }
                        ptr += 4;
                    }
                }

                imap.UnlockBits(d);

                // Both sums are divided by the whole pixel count, transparent pixels included, so
                // clear sky lowers both values.
                this.cloudCover /= (width * height);
                this.rainProb /= (width * height);
                this.rainProb *= (Pitch.Instance.Description.Humidity / 100f);
            }

            // The timers advance after the checks, so each call sees the time built up before it;
            // the first call, with time2 at 0, rebuilds at once.
            time2 += ms;
            time3 += ms;
            time4 += ms;
        }

        /// <summary>
        /// OpenGL texture names; index 0 holds the cloud image.
        /// </summary>
        public int[] IMap {
            get {
                return imapID;
            }
        }

        /// <summary>
        /// Draws falling rain as translucent 2-pixel lines in the camera's space; the cloud texture
        /// is not drawn here, and nothing is drawn while it is dry.
        /// </summary>
        public void Render(Camera2D c, GameInstance instance) {
            Gl.glColor4f(1f, 1f, 1f, 0.6f);

            if (raining) {
                c.Apply();
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                Gl.glLineWidth(2f);
                // All drops emit into one GL_LINES batch, from last to first, with the alpha 0.6
                // colour set above.
                Gl.glBegin(Gl.GL_LINES);

                for (int i = rain.Count - 1; i >= 0; i--) {
                    rain[i].Render(c, 100);
                }

                Gl.glEnd();
                // Line width, colour, blending and camera are put back so later drawing is
                // unaffected.
                Gl.glLineWidth(1f);

                Gl.glColor4f(1, 1, 1, 1);
                Gl.glDisable(Gl.GL_BLEND);

                c.Undo();
            }
        }

        /// <summary>
        /// Returns the noise map from reinitialised noise, shaped in place. Each value v becomes
        /// 255 - density ^ max(0, v - coverage * 255) * 255, floored at 0: values at or under the
        /// threshold give 0, and with density below 1 the values above it climb steeply towards
        /// 255.
        /// </summary>
        public byte[] GenerateTexture(float coverage, float density) {
            this.noise.Reinit();
            byte[] map = this.noise.GenerateTexture(freq, persist, octaves, amplitude);

            int b = 0;
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    // map holds bytes, so these clamps never change v.
                    int v = map[b];
                    if (v < 0) {
                        v = 0;
                    }
                    if (v > 255) {
                        v = 255;
                    }

                    float v1 = v - (coverage * 255);
                    if (v1 < 0) {
                        v1 = 0;
                    }

                    // With coverage 0.05 and density 0.05 the threshold is 12.75: v 12 gives 0, v
                    // 14 gives about 248, and v 100 gives 255. A density of 0 turns every value
                    // over the threshold into 255.
                    float v2 = 255 - (float)(Math.Pow(density, v1) * 255);
                    if (v2 < 0) {
                        v2 = 0;
                    }

                    map[b++] = (byte)(v2);
                }
            }

            return map;
        }

        /// <summary>
        /// Shapes rows y to y + h - 1 of map in place, in the same way as the full-map overload,
        /// after the noise fills those rows; those rows must lie inside map.
        /// </summary>
        public void GenerateTexture(ref byte[] map, float coverage, float density, int y, int h) {
            int b = y * width;
            // Unlike the full-map overload this does not call Reinit, so every slice of one map3
            // pass uses the noise state left by the last Reinit.
            this.noise.GenerateTexture(ref map, freq, persist, octaves, amplitude, y, h);

            for (int i = 0; i < h; i++) {
                for (int x = 0; x < width; x++) {
                    int v = map[b];
                    if (v < 0) {
                        v = 0;
                    }
                    if (v > 255) {
                        v = 255;
                    }

                    float v1 = v - (coverage * 255);
                    if (v1 < 0) {
                        v1 = 0;
                    }

                    float v2 = 255 - (float)(Math.Pow(density, v1) * 255);
                    if (v2 < 0) {
                        v2 = 0;
                    }

                    map[b++] = (byte)(v2);
                }
            }
        }

        public static Colour bc1 = new Colour(1, 1, 1, 0.5f);
        public static Colour bc2 = new Colour(0.95f, 0.95f, 0.95f, 0.5f);
        public static Colour bc3 = new Colour(0.85f, 0.85f, 0.85f, 0.5f);
        public static Colour bc4 = new Colour(0.9f, 0.9f, 0.9f, 0.5f);
    }
}
