/*
 * Draws the pitch and describes how it plays. Pitch is a lazily created singleton game object
 * whose Render blits the "pitch" sprite centred on the origin. Outside practice, Beach and
 * HongKongSixes it also stacks two overlay sprites whose opacity follows the singleton
 * description's swing, seam and spin. PitchDescription holds behaviour, boundary and weather
 * values. GenerateWeather rolls weather and shifts behaviour by mode, options and tournament
 * results, then clamps it to 0.8–1.2. GeneratePitch paints a noisy texture from those values,
 * blurs it behind a progress screen, adds white markings, saves it and can write a matching
 * spritesheet file.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Resources;
using Resources.Models;
using Resources.Textures;
using Resources.Sprites;
using Cricket.Utility;
using System.Drawing;
using System.IO;
using Cricket.Utility.Maths;
using Tao.OpenGl;
using Resources.Fonts;
using Utility.Graphics;
using GameMode = Cricket.Main.GameInstance.GameMode;

namespace Cricket.Main.GameObject
{
    public class Pitch : GameObject
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance creates the
        /// one shared Pitch.
        /// </summary>
        private static Pitch pitchInstance = null;

        /// <summary>
        /// Shared flags read by every Render call. practice adds a z lift and a dark overlay and
        /// hides the extra layers; mode decides whether those layers are drawn.
        /// </summary>
        public static bool practice = false;
        public static GameMode mode = GameMode.None;

        /// <summary>
        /// Half-transparent green drawn over the whole pitch area when practice is set.
        /// </summary>
        public static Colour darkGreen = new Colour(0f, 0.35f, 0f, 0.5f);

        protected PitchDescription description;

        public Pitch()
        {
            alpha = 1f;
            id = "Pitch";
            sheet = "pitch";
            sprite = "pitch";
            animation = "base";
            frame = 0;

            // Anchor at minus half the width and length, so with 80 by 200 the sprite's corner
            // sits at (-40, -100) and the pitch is centred on the origin.
            ar = new Vector3D((-(PitchDescription.PITCH_WIDTH / 2)), (- (PitchDescription.PITCH_LENGTH / 2)), 0);
        }

        /// <summary>
        /// Setting a description also copies its Spritesheet into sheet, so the value must not be
        /// null. Render sets sheet back to "pitch" before it draws.
        /// </summary>
        public PitchDescription Description
        {
            get { return description; }
            set { description = value; sheet=value.Spritesheet; }
        }

        public static Pitch Instance
        {
            get
            {
                // The first access creates the instance; later reads return that same object.
                if (pitchInstance == null)
                {
                    pitchInstance = new Pitch();
                }
                return pitchInstance;
            }
        }

        /// <summary>
        /// Collisions with other objects leave the pitch unchanged.
        /// </summary>
        public override void GameObjectCollisionCallBack(GameObject obj)
        {
        }

        public override void Update(float ratio, bool constrain=false)
        {
            // The base update runs with constrain false, whatever the caller passes.
            base.Update(ratio, false);
        }
        
        public override void Render(float ratio, global::Utility.Graphics.Camera2D camera)
        {
            // Every frame draws from the "pitch" sheet, and nothing at all is drawn while that
            // sheet is not loaded.
            sheet = "pitch";
            if (Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet) != null)
            {
                if (practice)
                {
                    // In practice the whole pitch is drawn 0.1 higher on z. The matching -0.1 at
                    // the end restores the transform, so the two translations must stay paired.
                    Gl.glTranslatef(0, 0, 0.1f);
                }

                Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite3DAlpha(sprite, animation, frame, ar.X, ar.Y, 1f);
                if (practice)
                {
                    global::Utility.Graphics.OpenGL.DrawBox(ar.X, ar.Y, ar.X + PitchDescription.PITCH_WIDTH, ar.Y + PitchDescription.PITCH_LENGTH, darkGreen);
                }

                // adding some extra stuff to the pitch image to make it "different" in cricket
                if ((!Pitch.practice) && (Pitch.mode != GameMode.HongKongSixes) && (Pitch.mode != GameMode.Beach))
                {
                    // Reads the singleton's Description, which must be set. alpha1 falls as swing
                    // and seam rise. With both at 1 it is 1 - 2 / 2 / 1.33 ≈ 0.248, so alpha2 ≈
                    // 0.124, and with spin 1 alpha3 = (0.752 + 0.25) × 0.5 ≈ 0.501.
                    float alpha1 = Math.Max(0, 1f - (Pitch.Instance.Description.Swing + Pitch.Instance.Description.Seam) / 2f / 1.33f);
                    float alpha2 = alpha1 * 0.5f;
                    float alpha3 = (1f - alpha1 + Pitch.Instance.Description.Spin * 0.25f) * 0.5f;
                    float d = 0.01f;

                    // Each overlay goes 0.01 further along z so the three layers do not share a
                    // depth, and the -2d step afterwards returns to the base. With the example
                    // values pitch2 is blitted at 1 - 0.124 × 0.25 ≈ 0.969 opacity and pitch3 at
                    // about 0.875.
                    Gl.glTranslatef(0, 0, d);
                    SpritesheetManager.Instance.GetSpriteSheet("pitch2").BlitSprite3DAlpha("pitch2", "base", frame, ar.X, ar.Y, 1 - alpha2 * 0.25f);
                    Gl.glTranslatef(0, 0, d);
                    SpritesheetManager.Instance.GetSpriteSheet("pitch3").BlitSprite3DAlpha("pitch3", "base", frame, ar.X, ar.Y, 1 - alpha3 * 0.25f);

                    Gl.glTranslatef(0, 0, -(d * 2f));
                }

                if (practice)
                {
                    Gl.glTranslatef(0, 0, -0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Setters store values as given, without range checks. Only GenerateWeather clamps the four
    /// behaviour values.
    /// </summary>
    public class PitchDescription
    {
        private Colour black = new Colour(0f, 0f, 0f, 0.25f);

        /// <summary>
        /// normal fills the progress bar frame in GeneratePitch.
        /// </summary>
        public static Colour normal = new global::Utility.Graphics.Colour(0.05f, 0.31f, 0.38f, 0.6f);
        public static Colour select = new global::Utility.Graphics.Colour(0f, 0.69f, 0.73f, 0f);
        public static Colour bc1 = new Colour(1f, 1f, 1f, 0.5f);
        public static Colour bc2 = new Colour(0.95f, 0.95f, 0.95f, 0.5f);
        public static Colour bc3 = new Colour(0.85f, 0.85f, 0.85f, 0.5f);
        public static Colour bc4 = new Colour(0.9f, 0.9f, 0.9f, 0.5f);

        /// <summary>
        /// These are public and writable. GeneratePitch writes PITCH_WIDTH × PITCH_LENGTH pixels
        /// into a 256 × 256 bitmap, so neither may exceed 256, and its fixed marking columns mirror
        /// correctly only at width 80. OFFSET is computed once at class load as 80 - 22 = 58 and
        /// does not follow later changes to PITCH_WIDTH.
        /// </summary>
        public static int PITCH_WIDTH = 80;
        public static int PITCH_LENGTH = 200;
        public static int OFFSET = PITCH_WIDTH - 22;
        /// <summary>
        /// Shared by both GenerateWeather overloads across all instances; seeded once from the
        /// clock's ticks truncated to int.
        /// </summary>
        private static MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

        /// <summary>
        /// Four labels, indexed 0 to 3.
        /// </summary>
        public static string[] ATTRIBUTE = new string[] {"NONE", "MINIMAL", "AVERAGE", "EXTREME"};

        private string name;
        private string spritesheet;
        private string location;

        public int Type
        {
            get;
            set;
        }

        // behaviour parameters
        private int layout;
        private float bounce;
        private float spin;
        private float seam;
        private float swing;
        private float deteriorate;
        private float friction;

        // boundary parameters
        private float boundarySize;
        private float boundarySizeW;
        private float boundarySizeH;

        // weather parameters
        private float minTemp;
        private float maxTemp;
        private float minWind;
        private float maxWind;
        private float minHumid;
        private float maxHumid;

        // weather results
        private float temperature;
        private Vector3D wind;
        private float humidity;

        private bool lockable;

        /// <summary>
        /// Only name, bounce, spin and seam get values here. Swing, deteriorate and friction start
        /// at 0, the other strings and wind start null, and spin stays at 0.5 until GenerateWeather
        /// clamps it.
        /// </summary>
        public PitchDescription()
        {
            name = "DefaultPitch";

            bounce = 0.95f;
            spin = 0.5f;
            seam = (1);
        }

        public bool Lockable
        {
            get { return lockable; }
            set { lockable = value; }
        }

        /// <summary>
        /// GenerateWeather adds to this value rather than replacing it, so each call compounds the
        /// last; a value of 0 stays 0.
        /// </summary>
        public float Deteriorate
        {
            get { return deteriorate; }
            set { deteriorate = value; }
        }

        /// <summary>
        /// Stores the given reference. GenerateWeather replaces it with a new vector, and Copy
        /// needs it non-null.
        /// </summary>
        public Vector3D Wind
        {
            get { return wind; }
            set { wind = value; }
        }

        public int Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        public float Friction
        {
            get { return friction; }
            set { friction = value; }
        }

        public string Location
        {
            get { return location; }
            set { location = value; }
        }


        public float Temperature
        { get { return temperature; } set { temperature = value; } }
        public float Humidity
        { get { return humidity; } set { humidity = value; } }

        /// <summary>
        /// Rolls this pitch's weather and reshapes its behaviour for a match. Temperature feeds
        /// humidity, the shared generator is drawn in a fixed order, and the clamp runs after every
        /// adjustment. The mode argument drives the deterioration settings, while instance.Mode
        /// drives the zeroing and tournament checks.
        /// </summary>
        public void GenerateWeather(GameMode mode, GameInstance instance)
        {
            // A uniform draw raised to 0.25 leans towards maxTemp: a draw of 0.5 gives 0.84, so a
            // 10 to 30 range yields about 26.8.
            temperature = minTemp + (float)Math.Pow(r.NextDouble(), 0.25) * (maxTemp - minTemp);

            // Power 1.5 leans the other way, towards minHumid: a draw of 0.5 becomes about 0.35.
            humidity = minHumid + (float)Math.Pow(r.NextDouble(), 1.5) * (maxHumid - minHumid);
            // Higher temperature shrinks the exponent and lifts a humidity below 1. Humidity 0.5
            // at temperature 20 gets exponent 0.5 and becomes about 0.71; at 40 the exponent is 0
            // and humidity becomes 1.
            humidity = (float)Math.Pow(humidity, 1 - temperature / 40f);

            float max = 0.25f;
            float min = 0.25f;
            float d = 0.5f;

            // Only min keeps its mode value past the following steps, because d and max are then
            // replaced by PitchVariation / 6.
            if ((mode == GameMode.T20) || (mode == GameMode.HongKongSixes))
            {
                max = 0.25f;
                min = 0.75f;
                d = 0.5f;
            }
            else if ((mode == GameMode.Pro45) || (mode == GameMode.Pro40) || (mode == GameMode.OneDay))
            {
                max = 0.125f;
                min = 0.75f;
                d = 0.5f;
            }
            
            d /= 2;
            min /= 2;

            // Example: T20 with PitchVariation 3 gives d = max = 0.5 and min = 0.75 / 2 - 0.25 =
            // 0.125. Modes outside both branches start min at 0.125 and land at -0.125, which the
            // floor below lifts to 0.1.
            d = (float)OptionsManager.Instance.PitchVariation / 6;
            max = (float)OptionsManager.Instance.PitchVariation / 6;
            min -= (float)OptionsManager.Instance.PitchVariation / 6 * 0.5f;

            // Modes other than Test count one step less: PitchVariation 3 gives var = 2 / 6 ≈
            // 0.333 outside Test and 0.5 in Test.
            float var = (float)(OptionsManager.Instance.PitchVariation - (mode == GameMode.Test ? 0 : 1)) / 6;

            if (min < 0.1f) { min = 0.1f; }

            // Two results are drawn and discarded, moving the shared sequence on before the
            // deterioration draws.
            r.NextDouble();
            r.NextDouble();

            // Both terms scale the current deteriorate, so the change is proportional. With
            // deteriorate 1, d 0.5, max 0.5, min 0.1 and both draws at 0.25, it gains 0.5 × 0.5 -
            // 0.5 × 0.1 = 0.2 and reaches 1.2.
            deteriorate += (float)Math.Pow(r.NextDouble(), d) * deteriorate * max - (float)Math.Pow(r.NextDouble(), d) * deteriorate * min;


            // The zeroed values do not survive: the clamp below lifts them to 0.8.
            if ((instance.Mode == GameMode.Beach) || (instance.Mode == GameMode.HongKongSixes))
            {
                spin = 0;
                seam = 0;
                swing = 0;
            }
            else
            {
                // Each value is multiplied by 0.5 + var, so var 0.333 turns spin 1 into about
                // 0.833 and var 0.5 leaves it unchanged.
                spin += spin * (var - 0.5f);
                seam += seam * (var - 0.5f);
                swing += swing * (var - 0.5f);
            }



            // Only tournaments and series outside the six listed modes reach the draw count.
            if ((instance.IsTournament) || (instance.IsSeries))
            {
                if ((instance.Mode != GameMode.OneDay) && (instance.Mode != GameMode.Pro40) && (instance.Mode != GameMode.Pro45) && (instance.Mode != GameMode.HongKongSixes) && (instance.Mode != GameMode.Split) && (instance.Mode != GameMode.T20))
                {
                    int draws = 0;
                    int total = instance.TournamentResult.Count;

                    // An empty result list skips the block, which also avoids a division by zero.
                    if (total > 0)
                    {
                        for (int i = 0; i < instance.TournamentResult.Count; i++)
                        {
                            // Any result whose lower-cased text contains "draw" counts.
                            if (instance.TournamentResult[i].ToLower().IndexOf("draw") != -1)
                            {
                                draws++;
                            }
                        }

                        // If fewer than half the results are draws, spin, seam and swing lose a
                        // quarter. One draw in four gives 0.25 > 0, so spin 1 drops to 0.75 before
                        // the clamp raises it to 0.8; exactly half draws gives 0 and no change.
                        float result = 0.5f - ((float)draws / (float)total);
                        float alpha = result > 0 ? 0.25f : 0;
                        spin -= spin * alpha;
                        seam -= seam * alpha;
                        swing -= swing * alpha;
                    }
                    

                }
            }


            // Bounce, spin, seam and swing leave this method within 0.8 to 1.2, whatever the steps
            // above produced. Bounce is changed only by this clamp.
            if (bounce < 0.8f)
            {
                bounce = 0.8f ;
            }
            if (spin < 0.8f)
            {
                spin = 0.8f ;
            }
            if (seam < 0.8f)
            {
                seam = 0.8f ;
            }
            if (swing < 0.8f)
            {
                swing = 0.8f ;
            }
            if (bounce > 1.2f)
            {
                bounce = 1.2f;
            }
            if (spin > 1.2f)
            {
                spin = 1.2f;
            }
            if (seam > 1.2f)
            {
                seam = 1.2f;
            }
            if (swing > 1.2f)
            {
                swing = 1.2f;
            }

            // The direction is uniform around the circle, and the vector lies flat with length
            // windSpeed and z 0.
            float windAngle = (float)(r.NextDouble() * Math.PI * 2);
            // The float remainder keeps speed between minWind and maxWind; dividing by 20 scales
            // it, so 10 to 30 gives 0.5 to 1.5. If maxWind equals minWind the speed is minWind / 20.
            float windSpeed = (minWind + (maxWind > minWind ? (r.Next() % (maxWind - minWind)) : 0f)) / 20f;
            this.wind = new Vector3D((float)Math.Cos(windAngle) * windSpeed, (float)Math.Sin(windAngle) * windSpeed, 0);

        }

        /// <summary>
        /// Follows on from an earlier pitch. Temperature and humidity drift from prev's by a factor
        /// in [0.95, 1.05) and are clamped to this pitch's own ranges, wind is rolled afresh, and
        /// behaviour values and deteriorate are left alone. A prev temperature of 20 with factor
        /// 1.03 gives 20.6 if that lies in range.
        /// </summary>
        public void GenerateWeather(PitchDescription prev)
        {
            temperature = (float)Math.Min(maxTemp, Math.Max(minTemp, prev.Temperature * (0.95f + r.NextDouble() * 0.1f)));
            humidity = (float)Math.Min(maxHumid, Math.Max(minHumid, prev.Humidity * (0.95f + r.NextDouble() * 0.1f)));

            float windAngle = (float)(r.NextDouble() * Math.PI * 2);
            // Same wind draw as the other overload.
            float windSpeed = (minWind + (maxWind > minWind ? (r.Next() % (maxWind - minWind)) : 0f)) / 20f;
            this.wind = new Vector3D((float)Math.Cos(windAngle) * windSpeed, (float)Math.Sin(windAngle) * windSpeed, 0);
        }

        public float MinTemperature
        { get { return minTemp; } set { minTemp = value; } }
        public float MaxTemperature
        { get { return maxTemp; } set { maxTemp = value; } }

        public float MinHumidity
        { get { return minHumid; } set { minHumid = value; } }
        public float MaxHumidity
        { get { return maxHumid; } set { maxHumid = value; } }

        public float MinWind
        { get { return minWind; } set { minWind = value; } }
        public float MaxWind
        { get { return maxWind; } set { maxWind = value; } }

        public float BoundarySize
        { get { return boundarySize; } set { boundarySize = value; } }
        /// <summary>
        /// BSW, BSH, OBW and OBH read or write the stored radii directly, and these setters do not
        /// update boundarySize.
        /// </summary>
        public float BSW
        { get { return boundarySizeW; } set { boundarySizeW = value; } }
        public float BSH
        { get { return boundarySizeH; } set { boundarySizeH = value; } }
        public float OBW { get { return boundarySizeW; } }
        public float OBH { get { return boundarySizeH; } }
        /// <summary>
        /// The getters return Field.Instance's radii, not the stored fields. The setters store the
        /// field and recompute boundarySize as the hypotenuse, so W 30 with H 40 gives 50.
        /// </summary>
        public float BoundarySizeW
        { get { return Field.Instance.BoundaryRadiusW; } set { boundarySizeW = value; this.boundarySize = (float)Math.Sqrt(boundarySizeW * boundarySizeW + boundarySizeH * boundarySizeH); } }
        public float BoundarySizeH
        { get { return Field.Instance.BoundaryRadiusH; } set { boundarySizeH = value; this.boundarySize = (float)Math.Sqrt(boundarySizeW * boundarySizeW + boundarySizeH * boundarySizeH); } }

        /// <summary>
        /// The copy gets this object's name, sheet, behaviour, boundary, weather ranges, friction
        /// and a new wind vector. Type, Layout, Location, Lockable, Deteriorate, temperature and
        /// humidity are not copied and keep the constructor's values. wind must be set, or reading
        /// its X throws.
        /// </summary>
        public PitchDescription Copy()
        {
            PitchDescription copy = new PitchDescription();
            copy.Name = name;
            copy.Spritesheet = spritesheet;
            copy.Bounce = bounce;
            copy.Spin = spin;
            copy.Seam = seam;
            copy.Swing = swing;
            // The next two setters overwrite this value. H is set while the copy's W is still 0,
            // then W recomputes from both, so the copy ends with sqrt(W² + H²) of the source's
            // stored radii.
            copy.BoundarySize = boundarySize;
            copy.BoundarySizeH = boundarySizeH;
            copy.BoundarySizeW = boundarySizeW;
            copy.MinTemperature = minTemp;
            copy.MaxTemperature = maxTemp;
            copy.MinWind = minWind;
            copy.MaxWind = maxWind;
            copy.MinHumidity = minHumid;
            copy.MaxHumidity = maxHumid;
            copy.Friction = friction;
            copy.Wind = new Vector3D(wind.X, wind.Y, wind.Z);
            return copy;
        }

        /// <summary>
        /// Returns one opaque pixel colour with per-pixel noise. Outside practice, brightness mixes
        /// this instance's bounce with the singleton description's swing, seam and spin, while the
        /// colour weights use this instance's own seam, swing and spin.
        /// </summary>
        private Color GeneratePixel(MersenneTwister r, bool practice)
        {
            int grassColourMax = 195;
            int grassColourMin = 180;
            int grassColourBlue = 125;
            int grassColourVari = 20;

            int grassColourP_R = 131;
            int grassColourP_G = 114;
            int grassColourP_B = 61;

            if (practice)
            {
                grassColourMax = 40;
                grassColourMin = 180;
                grassColourBlue = 40;
            }
            else
            {
                // Brightness averages four terms, and with no singleton description the three 1.2
                // - value terms add 0. Bounce 1 with all three at 1 gives (0 + 0.2 + 0.2 + 0.2) /
                // 4 = 0.15.
                float brightness = Bounce - 1f;

                int count = 1;

                brightness += 1.2f - (Pitch.Instance.Description != null ? Pitch.Instance.Description.Swing : 1.2f);
                count++;
                brightness += 1.2f - (Pitch.Instance.Description != null ? Pitch.Instance.Description.Seam : 1.2f);
                count++;
                brightness += 1.2f - (Pitch.Instance.Description != null ? Pitch.Instance.Description.Spin : 1.2f);
                count++;

                brightness = count > 0 ? (brightness / count) : 0;

                // this is the main conversion where the pitch colour is created from the pitch characteristics
                float brightness_r = (0.5f + brightness) * 0.4f;
                // With seam, swing and spin at 1 and brightness 0.15, the raw weights are red
                // 0.26, green 0.2 and blue 0.4.
                float brightness_g = (seam - 1f + (swing - 0.6f)) * 0.5f;
                float brightness_b = spin - 0.6f;
                float brightness_l = (float)Math.Sqrt(brightness_r * brightness_r + brightness_g * brightness_g + brightness_b * brightness_b);
                brightness_r /= brightness_l;
                brightness_g /= brightness_l;
                brightness_b /= brightness_l;
                // After both divisions each weight equals its raw value over the sum of the three,
                // so they add to 1: about 0.302, 0.233 and 0.465 in the example.
                brightness_l = brightness_r + brightness_g + brightness_b;
                brightness_r /= brightness_l;
                brightness_g /= brightness_l;
                brightness_b /= brightness_l;


                // Higher brightness means less noise: 0.15 gives 20 × 0.85 = 17.
                grassColourVari = (int)(grassColourVari * (1f - brightness));

                // The weights blend three fixed triples into about 192, 185 and 88 in the example,
                // then 216, 208 and 99 after the 1.125 boost. grassColourMax feeds red,
                // grassColourMin green and grassColourBlue blue.
                grassColourMax = (int)(107f * brightness_g + 205f * brightness_b + 238f * brightness_r);
                grassColourMin = (int)(230f * brightness_g + 133f * brightness_b + 232f * brightness_r);
                grassColourBlue = (int)(35f * brightness_g + 63f * brightness_b + 170f * brightness_r);

                grassColourMax = (int)(grassColourMax * 1.125f);
                grassColourMin = (int)(grassColourMin * 1.125f);
                grassColourBlue = (int)(grassColourBlue * 1.125f);

            }

            // Each channel is its base minus the noise plus a draw below twice the noise, scaled
            // by 0.825. In the example red lands between about 164 and 191.
            int r_ = (int)(((float)grassColourMax - (float)grassColourVari + (float)r.Next(grassColourVari * 2)) * 0.825f);
            int g_ = (int)(((float)grassColourMin - (float)grassColourVari + (float)r.Next(grassColourVari * 2)) * 0.825f);
            int b_ = (int)(((float)grassColourBlue - (float)grassColourVari + (float)r.Next(grassColourVari * 2)) * 0.825f);

            // Channels are capped at 255 and floored at 131, 114 and 61 for red, green and blue,
            // with alpha fixed at 255.
            return Color.FromArgb(255, Math.Max(grassColourP_R, Math.Min(r_, 255)), Math.Max(grassColourP_G, Math.Min(g_, 255)), Math.Max(grassColourP_B, Math.Min(b_, 255)));
        }

        /// <summary>
        /// Builds, saves and returns the pitch texture; the caller receives the Bitmap and must
        /// dispose it. hide suppresses all screen drawing. Practice, Beach and HongKongSixes get
        /// plain green instead of GeneratePixel colours.
        /// </summary>
        public Bitmap GeneratePitch(String filename, bool generateSpritesheet, bool practice, bool hide, GameMode mode)
        {
            Resources.Fonts.Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            // The loading screen is a white fill, a centred logo, a Game.black overlay and a bar.
            // The caption is drawn four times in black at one-pixel offsets and once in white on
            // top, so it reads as outlined text, and Update shows the frame.
            if (!hide)
            {
                global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                    global::Utility.Graphics.OpenGL.Width / 2 - 416, global::Utility.Graphics.OpenGL.Height / 2 - 322,
                    833, 644);

                global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, Game.black);
                global::Utility.Graphics.OpenGL.DrawButton(50, global::Utility.Graphics.OpenGL.Height / 2 - 25, global::Utility.Graphics.OpenGL.Width - 50, global::Utility.Graphics.OpenGL.Height / 2 + 25, normal);

                string str = "Generating pitch texture...";
                int[] loc = font.MeasureString(str);
                Gl.glColor3f(0, 0, 0);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2 - 1, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2 + 1, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2 - 1, str);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2 + 1, str);

                Gl.glColor3f(1, 1, 1);
                font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                global::Utility.Graphics.OpenGL.Update();
            }

            // A local generator, separate from the shared one used for weather.
            MersenneTwister r = new MersenneTwister((int)DateTime.Now.Ticks);

            // Only the top-left PITCH_WIDTH × PITCH_LENGTH area is painted. The rest of the new
            // 32-bit ARGB bitmap stays transparent black, and the blur later pulls the pitch edge
            // towards it.
            Bitmap pitch = new Bitmap(256, 256, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            for (int x = 0; x < PITCH_WIDTH; x++)
            {
                for (int y = 0; y < PITCH_LENGTH; y++)
                {
                    Color c = Color.Green;

                    if ((mode != GameMode.Beach) && (mode != GameMode.HongKongSixes) && (!practice))
                    {
                        c = GeneratePixel(r, practice);
                    }
                                        
                    int u = 255;

                    float x__ = 1f;
                    float y__ = 1f;

                    float wide = 0.5f;
                    if (x <= PITCH_WIDTH * wide) { x__ = 1f - (float)x / (float)(PITCH_WIDTH * wide); } else if (x >= PITCH_WIDTH * (1 - wide)) { x__ = 1f - ((float)(PITCH_WIDTH - x) / (float)(PITCH_WIDTH * wide)); }
                    if (y <= PITCH_LENGTH * wide) { y__ = 1f - (float)y / (float)(PITCH_LENGTH * wide); } else if (y >= PITCH_LENGTH * (1 - wide)) { y__ = 1f - ((float)(PITCH_LENGTH - y) / (float)(PITCH_LENGTH * wide)); }

                    x__ = (x__ + y__) * 0.5f;
                    x__ *= 0.5f + (float)r.NextDouble() * 0.5f;
                    x__ = Math.Min(x__, 1f);
                    // This fixes the factor at 0.125 after the edge-based value, so every painted
                    // pixel gets alpha (int)(255 × 0.125) = 31. The random draw above still
                    // advances r.
                    x__ = 0.125f;

                    u = (int)(255f * x__);

                    pitch.SetPixel(x, y, Color.FromArgb(u, c.R, c.G, c.B));
                }
            }

            // N counts every pixel visit over three passes: 256 × 256 × 3 = 196608. The screen
            // refreshes each time prog reaches N / 100 = 1966, and prog2 keeps the running total
            // for the bar.
            int N = (pitch.Height) * (pitch.Width) * 3, prog = 0;
            int prog2 = 0;
            
            // Three in-place box-blur passes set each pixel to the integer mean of itself and its
            // in-bounds neighbours, 3 at corners, 4 on edges and 5 inside. Left and upper
            // neighbours are already updated in the current pass. A pixel at alpha 31 with three
            // neighbours at 31 and one transparent becomes (4 × 31) / 5 = 24.
            for (int z = 0; z < 3; z++)
            {
                for (int y = 0; y < pitch.Height; y++)
                {
                    for (int x = 0; x < pitch.Width; x++)
                    {
                        int t = 0, r_ = 0, g_ = 0, b_ = 0, a_ = 0;
                        if (x > 0)
                        {
                            Color c = pitch.GetPixel(x - 1, y);
                            a_ += c.A;
                            r_ += c.R;
                            g_ += c.G;
                            b_ += c.B;
                            t++;
                        }
                        if (x < pitch.Width - 1)
                        {
                            Color c = pitch.GetPixel(x + 1, y);
                            a_ += c.A;
                            r_ += c.R;
                            g_ += c.G;
                            b_ += c.B;
                            t++;
                        }
                        if (y < pitch.Height - 1)
                        {
                            Color c = pitch.GetPixel(x, y + 1);
                            a_ += c.A;
                            r_ += c.R;
                            g_ += c.G;
                            b_ += c.B;
                            t++;
                        }
                        if (y > 0)
                        {
                            Color c = pitch.GetPixel(x, y - 1);
                            a_ += c.A;
                            r_ += c.R;
                            g_ += c.G;
                            b_ += c.B;
                            t++;
                        }
                        {
                            Color c = pitch.GetPixel(x, y);
                            a_ += c.A;
                            r_ += c.R;
                            g_ += c.G;
                            b_ += c.B;
                            t++;
                        }
                        pitch.SetPixel(x, y, Color.FromArgb(a_ / t, r_ / t, g_ / t, b_ / t));

                        prog++; prog2++;
                        if ((prog >= N / 100) && (!hide))
                        {
                            global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

                            Gl.glColor3f(1.0f, 1.0f, 1.0f);
                            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                                global::Utility.Graphics.OpenGL.Width / 2 - 416, global::Utility.Graphics.OpenGL.Height / 2 - 322,
                                833, 644);

                            global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, Game.black);
                            global::Utility.Graphics.OpenGL.DrawButton(50, global::Utility.Graphics.OpenGL.Height / 2 - 25, global::Utility.Graphics.OpenGL.Width - 50, global::Utility.Graphics.OpenGL.Height / 2 + 25, normal);

                            // The bar grows with prog2 / N across Width - 110 pixels, starting 55
                            // from the left.
                            GameStateMenu.DrawButton(55, global::Utility.Graphics.OpenGL.Height / 2 - 25 + 5, 55 + (int)(((float)prog2 / (float)N) * (global::Utility.Graphics.OpenGL.Width - 110)), global::Utility.Graphics.OpenGL.Height / 2 + 20);

                            string str = "Generating pitch texture...";
                            int[] loc = font.MeasureString(str);
                            Gl.glColor3f(0, 0, 0);
                            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2 - 1, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2 + 1, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2 - 1, str);
                            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2 + 1, str);

                            Gl.glColor3f(1, 1, 1);
                            font.DrawString(global::Utility.Graphics.OpenGL.Width / 2 - loc[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + loc[1] / 2, str);
                            global::Utility.Graphics.OpenGL.Update();
                            prog = 0;
                        }
                    }
                }
            }

            // Markings are painted after the blur so they stay sharp. shine is white at alpha 64
            // and replaces the pixels it covers.
            Color shine = Color.FromArgb(64, 255, 255, 255);
            // Full-width two-pixel lines at rows 22–23 and, mirrored, 176–177.
            for (int x = 0; x < PITCH_WIDTH; x++)
            {
                for (int w = 0; w < 2; w++)
                {
                    pitch.SetPixel(x, 22 + w, shine);
                    pitch.SetPixel(x, PITCH_LENGTH - 1 - 22 - w, shine);
                }
            }
            // Here y runs along the width, giving rows 4–5 and 194–195 across columns 10 to 69.
            for (int y = 10; y < PITCH_WIDTH - 10; y++)
            {
                for (int w = 0; w < 2; w++)
                {
                    pitch.SetPixel(y, 4 + w, shine);
                    pitch.SetPixel(y, PITCH_LENGTH - 1 - 4 - w, shine);
                }
            }
            // Columns 10–11 and 68–69 over the first and last 22 rows, 0–21 and 178–199.
            for (int y = 0; y < 22; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    pitch.SetPixel(10 + x, y, shine);
                    pitch.SetPixel(69 - x, y, shine);
                    pitch.SetPixel(10 + x, PITCH_LENGTH - 1 - y, shine);
                    pitch.SetPixel(69 - x, PITCH_LENGTH - 1 - y, shine);
                }
            }
            // Short two-pixel marks at columns 19–20 and 57–58, on rows 2–6 and 193–197.
            for (int y = 0; y < 5; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    pitch.SetPixel(19 + x, 2 + y, shine);
                    pitch.SetPixel(PITCH_WIDTH - 1 - 21 - x, 2 + y, shine);
                    pitch.SetPixel(19 + x, PITCH_LENGTH - 1 - 6 + y, shine);
                    pitch.SetPixel(PITCH_WIDTH - 1 - 21 - x, PITCH_LENGTH - 1 - 6 + y, shine);
                }
            }

            // Backslashes become the platform separator only for saving. The unaltered filename is
            // used for the spritesheet path and the texture removal.
            pitch.Save(filename.Replace('\\', Path.DirectorySeparatorChar));

            if (generateSpritesheet)
            {
                // The sheet path drops the last three characters and adds "ss", so "pitch.png"
                // becomes "pitch.ss".
                GenerateSpritesheet(filename.Remove(filename.Length - 3) + "ss");
            }

            // Removes the texture held under filename from the texture manager.
            TextureManager.Instance.RemoveTexture(filename);

            return pitch;
        }

        /// <summary>
        /// Writes a fixed XML sheet named "pitch" with one sprite, one "base" animation and one
        /// frame starting at 0,0, sized by the pitch constants. Values are concatenated without
        /// escaping, and an existing file is overwritten. The texture entry is filename plus "raw",
        /// so "pitch.ss" yields "pitch.ssraw".
        /// </summary>
        public void GenerateSpritesheet(String filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            sw.WriteLine("<spritesheet name=\"pitch\">");
            sw.WriteLine("\t<sprite name=\"pitch\">");
            sw.WriteLine("\t\t<texture name=\"" + filename + "raw\">");
            sw.WriteLine("\t\t</texture>");
            sw.WriteLine("\t\t<animation name=\"base\">");
            sw.WriteLine("\t\t\t<frame>");
            sw.WriteLine("\t\t\t\t<x>0</x>");
            sw.WriteLine("\t\t\t\t<y>0</y>");
            sw.WriteLine("\t\t\t\t<w>" + PITCH_WIDTH + "</w>");
            // The width is written as <w> and the length as <h>.
            sw.WriteLine("\t\t\t\t<h>" + PITCH_LENGTH + "</h>");
            sw.WriteLine("\t\t\t</frame>");
            sw.WriteLine("\t\t</animation>");
            sw.WriteLine("\t</sprite>");
            sw.WriteLine("</spritesheet>");
            sw.Close();
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Spritesheet
        {
            get { return spritesheet; }
            set { spritesheet = value; }
        }

        /// <summary>
        /// These four setters take any value; only GenerateWeather keeps bounce, swing, spin and
        /// seam within 0.8 to 1.2.
        /// </summary>
        public float Bounce
        {
            get { return bounce; }
            set { bounce = value; }
        }

        public float Swing
        {
            get { return swing; }
            set { swing = value; }
        }

        public float Spin
        {
            get { return spin; }
            set { spin = value; }
        }

        public float Seam
        {
            get { return seam; }
            set { seam = value; }
        }
    }
}
