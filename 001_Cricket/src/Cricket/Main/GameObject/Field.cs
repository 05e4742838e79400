using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Cricket.Utility.Maths;
using Resources.Sprites;
using Utility.Graphics;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Lazily created singleton for the outfield of the current ground: the boundary ellipse
    /// (centred on the pitch position, as the ball's boundary tests expect), the mowing pattern,
    /// a grid of standing water fed by rain and dried by the sun, the splashes, the sky colours
    /// through the day and the advert set shown at the ground.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Mowing pattern of the outfield; the value is column 16 of pitches.bdb and the Layout
        /// name in venues.csv.
        /// </summary>
        public enum FieldLayout
        {
            Solid = 0,
            Horizontal,
            Vertical,
            Checkered
        }

        public static int ROWS = 32;
        public static int COLUMNS = 32;

        /// <summary>
        /// Splashes kept alive at once; older ones are dropped first.
        /// </summary>
        private static int MAX_SPLASH = 256;

        private static Field fieldInstance = null;
        private static MersenneTwister r = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));

        private float boundaryRadius = 70, boundaryRadiusW = 70, boundaryRadiusH = 70;
        private float[,] water = new float[ROWS, COLUMNS];
        private List<Splash> splash = new List<Splash>();
        private FieldLayout layout = FieldLayout.Solid;
        private Colour grass1 = new Colour(0.30f, 0.55f, 0.20f, 1f);
        private Colour grass2 = new Colour(0.27f, 0.50f, 0.18f, 1f);
        private GameInstance instance;
        private PitchDescription description;

        /// <summary>
        /// Number of the advert sheet, "set_ads_" + ad.
        /// </summary>
        public int ad = 0;

        /// <summary>
        /// Extent of the field (the boundary's bounding box); rain falls inside it.
        /// </summary>
        public float sX, sY, eX, eY;

        /// <summary>
        /// Sun colour (red, green, blue) for each hour from 5:00, one row per hour.
        /// </summary>
        public float[,] sunColours;

        public static Field Instance
        {
            get
            {
                if (fieldInstance == null)
                    fieldInstance = new Field();
                return fieldInstance;
            }
        }

        public Field()
        {
            UpdateExtent();
        }

        public float BoundaryRadius { get { return boundaryRadius; } set { boundaryRadius = value; } }
        public float BoundaryRadiusW { get { return boundaryRadiusW; } set { boundaryRadiusW = value; UpdateExtent(); } }
        public float BoundaryRadiusH { get { return boundaryRadiusH; } set { boundaryRadiusH = value; UpdateExtent(); } }

        private Vector3D Centre
        {
            get { return Pitch.Instance.Position != null ? Pitch.Instance.Position : new Vector3D(); }
        }

        private void UpdateExtent()
        {
            Vector3D c = Centre;
            sX = c.X - boundaryRadiusW;
            eX = c.X + boundaryRadiusW;
            sY = c.Y - boundaryRadiusH;
            eY = c.Y + boundaryRadiusH;
        }

        public void SetInstance(GameInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Sets the field up for a ground: boundary sizes, mowing pattern, grass colours (sand
        /// for beach cricket), the advert set, the sky colours and dry ground. hide leaves the
        /// advert set unchanged.
        /// </summary>
        public void Generate(PitchDescription pitch, bool hide, GameInstance.GameMode mode)
        {
            description = pitch;
            boundaryRadius = pitch.BoundarySize;
            boundaryRadiusW = pitch.BSW;
            boundaryRadiusH = pitch.BSH;
            UpdateExtent();

            layout = Enum.IsDefined(typeof(FieldLayout), pitch.Layout) ? (FieldLayout)pitch.Layout : FieldLayout.Solid;

            if (mode == GameInstance.GameMode.Beach)
            {
                grass1 = new Colour(0.85f, 0.78f, 0.55f, 1f);
                grass2 = new Colour(0.80f, 0.73f, 0.50f, 1f);
            }
            else
            {
                // Drier, hotter grounds have paler grass.
                float dry = Math.Max(0f, Math.Min(1f, (pitch.Temperature - 15f) / 30f));
                grass1 = new Colour(0.30f + 0.15f * dry, 0.55f - 0.05f * dry, 0.20f + 0.05f * dry, 1f);
                grass2 = new Colour(grass1.Red * 0.9f, grass1.Green * 0.9f, grass1.Blue * 0.9f, 1f);
            }

            if (!hide)
            {
                List<int> ads = new List<int>();
                for (int i = 0; i < 100; i++)
                    if (SpritesheetManager.Instance.FindSpriteSheet("set_ads_" + i))
                        ads.Add(i);
                if (ads.Count > 0)
                    ad = ads[r.Next() % ads.Count];
            }

            // Light from 5:00 onwards: deep orange at sunrise and sunset, white at noon, dark blue
            // at night.
            sunColours = new float[24, 3];
            for (int h = 0; h < 24; h++)
            {
                float e = (float)Math.Sin(Math.PI * h / 14.0);
                if (h <= 14 && e > 0)
                {
                    sunColours[h, 0] = 1.0f;
                    sunColours[h, 1] = 0.55f + 0.45f * e;
                    sunColours[h, 2] = 0.30f + 0.70f * e;
                }
                else
                {
                    sunColours[h, 0] = 0.25f;
                    sunColours[h, 1] = 0.30f;
                    sunColours[h, 2] = 0.50f;
                }
            }

            ClearSplash();
            ResetWater();
        }

        private bool Cell(Vector3D p, out int row, out int column)
        {
            row = (int)((p.Y - sY) / (eY - sY) * ROWS);
            column = (int)((p.X - sX) / (eX - sX) * COLUMNS);
            return row >= 0 && row < ROWS && column >= 0 && column < COLUMNS;
        }

        public float GetWater(int row, int column)
        {
            return water[row, column];
        }

        /// <summary>
        /// Water standing at a point of the field; none outside it.
        /// </summary>
        public float GetWater(Vector3D p)
        {
            int row, column;
            if (!Cell(p, out row, out column))
                return 0;
            return water[row, column];
        }

        public void SetWater(int row, int column, float value)
        {
            water[row, column] = value;
        }

        public void ResetWater()
        {
            water = new float[ROWS, COLUMNS];
        }

        public float AverageWater
        {
            get
            {
                float total = 0;
                for (int i = 0; i < ROWS; i++)
                    for (int j = 0; j < COLUMNS; j++)
                        total += water[i, j];
                return total / (ROWS * COLUMNS);
            }
        }

        /// <summary>
        /// A rain drop landing at p with the given speed wets its cell.
        /// </summary>
        public void AddRain(Vector3D p, float speed)
        {
            int row, column;
            if (Cell(p, out row, out column))
                water[row, column] = Math.Min(2f, water[row, column] + 0.0005f * speed);
        }

        /// <summary>
        /// The ground dries: faster when it is hot, slower when it is humid.
        /// </summary>
        public void UpdateWater(float ms)
        {
            float temperature = description != null ? description.Temperature : 20f;
            float humidity = description != null ? description.Humidity : 50f;
            float rate = 0.00002f * ms * Math.Max(0.1f, temperature / 20f) * Math.Max(0.1f, 1f - humidity / 100f);
            for (int i = 0; i < ROWS; i++)
                for (int j = 0; j < COLUMNS; j++)
                    water[i, j] = Math.Max(0f, water[i, j] - rate);
        }

        /// <summary>
        /// Adds a splash at p; ball splashes throw up many drops, rain splashes a few.
        /// </summary>
        public void AddSplash(Vector3D p, float speed, bool ball, Colour colour = null, int life = 6)
        {
            Splash s = ball ? new Splash(16, p, speed * 0.25f, 1.0f, life) : new Splash(2, p, speed * 0.1f, 0.5f, life);
            if (colour != null)
                s.Colour = colour;
            splash.Add(s);
            if (splash.Count > MAX_SPLASH)
                splash.RemoveAt(0);
        }

        public void ClearSplash()
        {
            splash.Clear();
        }

        private void Vertex(float angle, float scale, float z)
        {
            Vector3D c = Centre;
            Gl.glVertex3f(c.X + (float)Math.Cos(angle) * boundaryRadiusW * scale, c.Y + (float)Math.Sin(angle) * boundaryRadiusH * scale, z);
        }

        /// <summary>
        /// Draws the outfield in its mowing pattern, the standing water, and moves and draws the
        /// splashes. hide skips the outfield; practice skips water and splashes.
        /// </summary>
        public void Render(Camera2D camera, float ratio, bool hide, GameInstance instance, bool practice)
        {
            if (instance != null)
                this.instance = instance;

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Colour ambient = TimeManager.Instance.Ambient;
            if (!hide)
            {
                // The outfield is cut into grid cells inside the boundary; the pattern picks
                // which of the two grass colours each cell gets.
                float cw = (eX - sX) / COLUMNS, ch = (eY - sY) / ROWS;
                Vector3D c = Centre;
                Gl.glBegin(Gl.GL_QUADS);
                for (int i = 0; i < ROWS; i++)
                {
                    for (int j = 0; j < COLUMNS; j++)
                    {
                        float x = sX + (j + 0.5f) * cw, y = sY + (i + 0.5f) * ch;
                        float dx = (x - c.X) / boundaryRadiusW, dy = (y - c.Y) / boundaryRadiusH;
                        if (dx * dx + dy * dy > 1.1f)
                            continue;
                        bool alt = layout == FieldLayout.Horizontal ? i % 2 == 1 : layout == FieldLayout.Vertical ? j % 2 == 1 : layout == FieldLayout.Checkered ? (i + j) % 2 == 1 : false;
                        Colour g = alt ? grass2 : grass1;
                        Gl.glColor4f(g.Red * ambient.Red, g.Green * ambient.Green, g.Blue * ambient.Blue, 1f);
                        Gl.glVertex3f(sX + j * cw, sY + i * ch, -0.05f);
                        Gl.glVertex3f(sX + (j + 1) * cw, sY + i * ch, -0.05f);
                        Gl.glVertex3f(sX + (j + 1) * cw, sY + (i + 1) * ch, -0.05f);
                        Gl.glVertex3f(sX + j * cw, sY + (i + 1) * ch, -0.05f);
                    }
                }
                Gl.glEnd();
            }

            if (!practice)
            {
                float cw = (eX - sX) / COLUMNS, ch = (eY - sY) / ROWS;
                Gl.glBegin(Gl.GL_QUADS);
                for (int i = 0; i < ROWS; i++)
                {
                    for (int j = 0; j < COLUMNS; j++)
                    {
                        if (water[i, j] <= 0.001f)
                            continue;
                        Gl.glColor4f(0.35f, 0.40f, 0.55f, Math.Min(0.5f, water[i, j] * 0.5f));
                        Gl.glVertex3f(sX + j * cw, sY + i * ch, -0.04f);
                        Gl.glVertex3f(sX + (j + 1) * cw, sY + i * ch, -0.04f);
                        Gl.glVertex3f(sX + (j + 1) * cw, sY + (i + 1) * ch, -0.04f);
                        Gl.glVertex3f(sX + j * cw, sY + (i + 1) * ch, -0.04f);
                    }
                }
                Gl.glEnd();

                for (int k = splash.Count - 1; k >= 0; k--)
                {
                    splash[k].Update(ratio);
                    if (splash[k].IsDead)
                        splash.RemoveAt(k);
                    else
                        splash[k].Render(ratio, camera);
                }
            }
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Fills the screen with a sky gradient lit by the time of day. hide draws nothing.
        /// </summary>
        public void RenderSky(bool hide)
        {
            if (hide)
                return;
            Colour a = TimeManager.Instance.Ambient;
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glOrtho(0, 1, 0, 1, -1, 1);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glDepthMask(false);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glColor4f(0.45f * a.Red, 0.65f * a.Green, 0.95f * a.Blue, 1f);
            Gl.glVertex2f(0, 1);
            Gl.glVertex2f(1, 1);
            Gl.glColor4f(0.80f * a.Red, 0.88f * a.Green, 1.0f * a.Blue, 1f);
            Gl.glVertex2f(1, 0);
            Gl.glVertex2f(0, 0);
            Gl.glEnd();
            Gl.glDepthMask(true);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Greys the sky by the cloud cover of the current match. hide draws nothing.
        /// </summary>
        public void RenderClouds(bool hide)
        {
            if (hide || instance == null || instance.Cloud == null)
                return;
            float cover = Math.Max(0f, Math.Min(1f, instance.Cloud.CloudCover));
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glOrtho(0, 1, 0, 1, -1, 1);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glDepthMask(false);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glColor4f(0.6f, 0.6f, 0.65f, cover * 0.8f);
            Gl.glVertex2f(0, 1);
            Gl.glVertex2f(1, 1);
            Gl.glColor4f(0.7f, 0.7f, 0.75f, cover * 0.4f);
            Gl.glVertex2f(1, 0);
            Gl.glVertex2f(0, 0);
            Gl.glEnd();
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDepthMask(true);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Draws the stands: a sloping ring just outside the boundary, lit by the time of day.
        /// </summary>
        public void RenderStadium(GameInstance instance, float ratio)
        {
            if (instance != null)
                this.instance = instance;
            Colour a = TimeManager.Instance.Ambient;
            int steps = 64;
            Gl.glBegin(Gl.GL_QUAD_STRIP);
            for (int i = 0; i <= steps; i++)
            {
                float angle = (float)(Math.PI * 2 * i / steps);
                Gl.glColor4f(0.55f * a.Red, 0.55f * a.Green, 0.58f * a.Blue, 1f);
                Vertex(angle, 1.08f, 0f);
                Gl.glColor4f(0.40f * a.Red, 0.40f * a.Green, 0.45f * a.Blue, 1f);
                Vertex(angle, 1.30f, 30f);
            }
            Gl.glEnd();
            Gl.glColor4f(1, 1, 1, 1);
        }

        /// <summary>
        /// Draws the boundary rope.
        /// </summary>
        public void RenderRope()
        {
            int steps = 128;
            Gl.glLineWidth(2f);
            Gl.glColor4f(1f, 1f, 1f, 1f);
            Gl.glBegin(Gl.GL_LINE_LOOP);
            for (int i = 0; i < steps; i++)
                Vertex((float)(Math.PI * 2 * i / steps), 1f, 0.1f);
            Gl.glEnd();
            Gl.glLineWidth(1f);
        }
    }
}
