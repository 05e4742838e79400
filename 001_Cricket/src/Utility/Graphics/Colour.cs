using System;
using System.Drawing;

namespace Utility.Graphics
{
    /// <summary>
    /// Colour with float red, green, blue and alpha channels. Arithmetic methods return new
    /// instances rather than changing this one.
    /// </summary>
    public class Colour
    {
        /// <summary>
        /// Holds the amount of red in the colour.
        /// 0.0f to 1.0f
        /// </summary>
        private float red;

        /// <summary>
        /// Holds the amount of green in the colour.
        /// 0.0f to 1.0f
        /// </summary>
        private float green;

        /// <summary>
        /// Holds the amount of blue in the colour.
        /// 0.0f to 1.0f
        /// </summary>
        private float blue;

        /// <summary>
        /// Holds the alpha value for the colour.
        /// 0.0f to 1.0f
        /// </summary>
        private float alpha;

        /// <summary>
        /// Changes any red, green or blue values that are out of bounds
        /// to be within 0.0f and 1.0f.
        /// </summary>
        public void Fix()
        {
            // Only red, green and blue are clamped. Alpha is left as it is, so Add or Multiply can
            // leave alpha outside 0.0f to 1.0f.
            if(red < 0.0f) red = 0.0f;
            if (red > 1.0f) red = 1.0f;

            if (green < 0.0f) green = 0.0f;
            if (green > 1.0f) green = 1.0f;

            if (blue < 0.0f) blue = 0.0f;
            if (blue > 1.0f) blue = 1.0f;  
        }

        /// <summary>
        /// Create a colour with no colours and no alpha value.
        /// </summary>
        public Colour()
        {
            // Alpha 0.0f also applies to the three-float constructor and to every named colour
            // ending in A.
            red = green = blue = alpha = 0.0f;
        }

        /// <summary>
        /// Create a colour with red, green and blue values
        /// and an alpha value.
        /// </summary>
        /// <param name="newRed">New red value.</param>
        /// <param name="newGreen">New green value.</param>
        /// <param name="newBlue">New blue value.</param>
        /// <param name="newAlpha">New alpha value.</param>
        public Colour(float newRed, float newGreen, float newBlue, float newAlpha)
        {
            red = newRed;
            green = newGreen;
            blue = newBlue;
            alpha = newAlpha;
        }

        /// <summary>
        /// Create a colour with red, green and blue values
        /// but with an alpha value of 0.0f.
        /// </summary>
        /// <param name="newRed">New red value.</param>
        /// <param name="newGreen">New green value.</param>
        /// <param name="newBlue">New blue value.</param>
        public Colour(float newRed, float newGreen, float newBlue)
        {
            red = newRed;
            green = newGreen;
            blue = newBlue;
            alpha = 0.0f;
        }

        /// <summary>
        /// Create a colourfrom a System.Drawing colour value.
        /// Alpha value is taken from the colour.
        /// </summary>
        /// <param name="c">Colour to create from.</param>
        public Colour(System.Drawing.Color c)
        {
            // Channels are divided by 256, so a byte of 255 gives about 0.996f and never exactly
            // 1.0f. For example, White gives 0.996f on each channel, not 1.0f.
            red = c.R / 256.0f;
            green = c.G / 256.0f;
            blue = c.B / 256.0f;
            alpha = c.A / 256.0f;
        }

        /// <summary>
        /// Create a colour from a System.Drawing colour value and provide
        /// an alpha value.
        /// </summary>
        /// <param name="c">Colour to create from.</param>
        /// <param name="a">Alpha value.</param>
        public Colour(System.Drawing.Color c, float a)
        {
            // Same 256 divisor as the constructor above. Only the alpha comes from the caller
            // instead of c.A.
            red = c.R / 256.0f;
            green = c.G / 256.0f;
            blue = c.B / 256.0f;
            alpha = a;
        }

        /// <summary>
        /// Copy constructor. Copy the data from the new colour
        /// into this colour.
        /// </summary>
        /// <param name="c">Colour to copy from.</param>
        public Colour(Colour c)
        {
            // Values are copied, so later changes to c do not affect this colour.
            red = c.Red;
            green = c.Green;
            blue = c.Blue;
            alpha = c.Alpha;
        }

        /// <summary>
        /// Pads a string to a defined length.
        /// </summary>
        /// <param name="v">String to change.</param>
        /// <param name="w">Length to pad to.</param>
        /// <returns>Returns the string.</returns>
        private string Pad(string v, int w)
        {
            // Only pads. A string already at or beyond w characters is returned unchanged, never
            // cut.
            while (v.Length < w)
            {
                v = "0" + v;
            }
            return v;
        }

        /// <summary>
        /// Gets the hex representation of the colour.
        /// </summary>
        /// <returns>Hexadecimal string.</returns>
        public string GetHex()
        {
            // Each channel is scaled by 255, so 1.0f becomes 255, which is "FF", and 0.5f
            // becomes 127, which is "7F". Values are truncated toward zero. Alpha is not included,
            // so the result is six characters for channels in range.
            return Pad(((int)(red*255)).ToString("X"), 2) + Pad(((int)(green*255)).ToString("X"), 2) + Pad(((int)(blue*255)).ToString("X"), 2);
        }

        public float Red { get { return red; } set { red = value; } }
        public float Green { get { return green; } set { green = value; } }
        public float Blue { get { return blue; } set { blue = value; } }
        public float Alpha { get { return alpha; } set { alpha = value; } }

        /// <summary>
        /// The A variants take their RGB from System.Drawing but force alpha to 0.0f.
        /// </summary>
        public static Colour IndianRedA { get { return new Colour(System.Drawing.Color.IndianRed, 0.0f); } }
        public static Colour GreyA { get { return new Colour(System.Drawing.Color.Gray, 0.0f); } }
        public static Colour YellowGreenA { get { return new Colour(System.Drawing.Color.YellowGreen, 0.0f); } }

        public static Colour DarkRedA { get { return new Colour(System.Drawing.Color.DarkRed, 0.0f); } }
        public static Colour BlackA { get { return new Colour(System.Drawing.Color.Black, 0.0f); } }
        public static Colour WhiteA { get { return new Colour(System.Drawing.Color.White, 0.0f); } }

        /// <summary>
        /// These variants keep the System.Drawing alpha, so a named colour with A = 255 gives about
        /// 0.996f.
        /// </summary>
        public static Colour IndianRed { get { return new Colour(System.Drawing.Color.IndianRed); } }
        public static Colour Grey { get { return new Colour(System.Drawing.Color.Gray); } }
        public static Colour YellowGreen { get { return new Colour(System.Drawing.Color.YellowGreen); } }

        public static Colour DarkRed { get { return new Colour(System.Drawing.Color.DarkRed); } }
        public static Colour Black { get { return new Colour(System.Drawing.Color.Black); } }
        public static Colour White { get { return new Colour(System.Drawing.Color.White); } }

        /// <summary>
        /// Multiply also scales alpha, so this gives 0.85f for red, green and alpha.
        /// </summary>
        public static Colour Yellow { get { return new Colour(1.0f, 1.0f, 0.0f, 1.0f).Multiply(0.85f); } }
        public static Colour BrightYellow { get { return new Colour(1.0f, 1.0f, 0.0f, 1.0f); } }
        /// <summary>
        /// The trailing underscore keeps these names apart from the Red, Green and Blue channel
        /// properties.
        /// </summary>
        public static Colour Orange_ { get { return new Colour(1.0f, 0.647f, 0.0f, 1.0f); } }
        public static Colour Red_ { get { return new Colour(1.0f, 0.0f, 0.0f,1.0f); } }
        public static Colour Green_ { get { return new Colour(0.0f, 1.0f, 0.0f,1.0f); } }
        public static Colour DarkGreen { get { return new Colour(0.0f, 0.5f, 0.0f, 1.0f); } }

        public static Colour YellowA { get { return new Colour(1.0f, 1.0f, 0.0f, 0.0f); } }
        public static Colour RedA { get { return new Colour(1.0f, 0.0f, 0.0f, 0.0f); } }
        public static Colour BlueA { get { return new Colour(0.0f, 0.0f, 1.0f, 0.0f); } }
        public static Colour Blue_ { get { return new Colour(0.0f, 0.0f, 1.0f,1.0f); } }
        public static Colour GreenA { get { return new Colour(0.0f, 1.0f, 0.0f, 0.0f); } }

        /// <summary>
        /// Add a colour to this colour.
        /// </summary>
        /// <param name="c">Colour to add to this colour.</param>
        public Colour Add(Colour c)
        {
            // Sums are not clamped. Call Fix on the result to bring red, green and blue back into
            // range.
            Colour newC = new Colour();
            newC.Red = Red + c.Red;
            newC.Green = Green + c.Green;
            newC.Blue = Blue + c.Blue;
            newC.Alpha = Alpha + c.Alpha;
            return newC;
        }

        /// <summary>
        /// Multiply the colour by a scalar.
        /// </summary>
        /// <param name="v">Scalar to multiply the colour by.</param>
        public Colour Multiply(float v)
        {
            // Scales all four channels, alpha included. A factor above 1 can push values past
            // 1.0f, and a negative factor gives negative values.
            Colour newC = new Colour();

            newC.Red = Red * v;
            newC.Green = Green * v;
            newC.Blue = Blue * v; 
            newC.Alpha = Alpha * v; 
            
            return newC;
        }

        public override string ToString()
        {
            return "R: " + red + " G: " + green + " B: " + blue + " A: " + alpha;
        }
    }
}
