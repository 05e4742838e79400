/*
 * Draws a menu entry made of a square tick box followed by a wider labelled button, both built
 * from nine-piece "gui" sprites. Draw takes the index of the highlighted entry and the elapsed
 * milliseconds. It fades the inherited alpha toward 1 when this entry's idx matches and toward 0
 * otherwise, and uses that alpha to blend a "select" sprite set over the "normal" one. The bounds
 * x1 and x2 are rewritten in turn to each sub-rectangle and restored before the call ends; y1 and
 * y2 never change. The tick state is read and set through Checked and shown as an outlined "X".
 */
using System;
using Resources.Sprites;
using Resources.Fonts;
using Utility.Graphics;
using Tao.OpenGl;

namespace Cricket.Main
{
    /// <summary>
    /// A menu option with a tick state. It shares the inherited bounds, text, idx, disabled, value
    /// and alpha with other options, so the menu can draw it like any other entry.
    /// </summary>
    public class MenuCheckBox : MenuOption
    {

        #region Member Variables

        /// <summary>
        /// Whether the "X" is drawn inside the square box on the next Draw. Set by the constructor
        /// and by the Checked property.
        /// </summary>
        protected bool check;
        /// <summary>
        /// Starts false in the constructor and is not read by Draw.
        /// </summary>
        protected bool show;
        /// <summary>
        /// Starts true in the constructor and is not read by Draw.
        /// </summary>
        protected bool interactable;

        /// <summary>
        /// The option's value; "*" marks the label red.
        /// </summary>
        protected string code
        {
            get { return this.value; }
        }

        #endregion

        /// <summary>
        /// _d becomes disabled and _c the initial tick state. The rectangle runs from (_x1,_y1) to
        /// (_x2,_y2), and _idx is compared with the highlighted index in Draw.
        /// </summary>
        public MenuCheckBox(int _x1, int _y1, int _x2, int _y2, string _text, int _idx, bool _d, bool _c)
        {
            this.check = _c;
            this.disabled = _d;
            this.show = false;
            this.interactable = true;
            this.x1 = _x1;
            this.y1 = _y1;
            this.x2 = _x2;
            this.y2 = _y2;
            this.text = _text;
            this.idx = _idx;
        }

        #region Inherited Functions

        /// <summary>
        /// Plain read and write of the tick state, with no redraw or validation, so the new state
        /// only appears on the next Draw.
        /// </summary>
        public bool Checked
        {
            get { return check; }
            set { check = value; }
        }

        /// <summary>
        /// index is the highlighted entry and ms the time since the last frame. Draw fades alpha,
        /// then paints three parts in order: the square box, the wide button to its right, and the
        /// tick and label over them. Because x1 and x2 are reused as scratch, each part sets them
        /// before use.
        /// </summary>
        public override void Draw(int index, float ms)
        {
            string sNormal = "normal";
            string sSelect = "select";

            // A disabled entry drops to alpha 0 at once rather than fading, so it never shows the
            // select overlay.
            if (this.disabled)
                alpha = 0.0f;
            else
                if (this.idx == index)
                {
                    // The rate is 0.025 per millisecond, so a full fade takes 40 ms. For example,
                    // with ms = 16 alpha rises 0.4 per frame: 0, 0.4, 0.8, then clamped at 1.0.
                    // Fading out below runs at the same rate and clamps at 0.
                    alpha += ms * (0.025f);
                    if (alpha > 1.0f)
                        alpha = 1.0f;
                }
                else
                {
                    alpha -= ms * (0.025f);
                    if (alpha < 0.0f)
                        alpha = 0.0f;
                }

            // render the gui button with text rectangle.
            if (this.disabled) Gl.glColor3f(0.5f, 0.5f, 0.5f);
            // The full right and bottom edges are saved here. x2 is about to be narrowed for the
            // square box, and later parts need the original width.
            int tempx2 = x2;
            int tempy2 = y2;
            // Makes the box as wide as it is tall, counting both edge pixels. For example, x1 =
            // 100, y1 = 50, y2 = 80 gives x2 = 131.
            x2 = x1 + (y2 - y1 + 1);

            // dif is the width of the top-right corner sprite. It is used as the right inset for
            // both corner columns and the top and bottom strips.
            float dif = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width;
            // difl is the width of the top-left corner sprite, used as the left inset of the top
            // strip. The bottom strip starts at x1 + dif instead, but both strips use the same
            // stretched width.
            float difl = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topleft"].Frames[0].Width;

            // corners
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_topleft", 0, x1, y1);
            // Corners are placed against the edges. Right corners start dif before x2, and bottom
            // corners start the top-right corner's height above y2.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_topright", 0, x2 - dif, y1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_bottomright", 0, x2 - dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);

            // sides
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_top", 0, x1 + difl, y1, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_top"].Frames[0].Height);
            // The top and bottom strips stretch horizontally to fill the gap between the corners
            // and keep their own sprite height.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_bottom", 0, x1 + dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_bottom"].Frames[0].Height);

            // middle
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            // The left and right strips are as wide as a corner. They stretch vertically over y2 -
            // y1 minus two corner heights, so they meet the corners exactly.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);

            // alpha render button with select
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_topleft", 0, x1, y1, alpha);
            // Same layout as the normal pieces, using select sprites drawn with alpha. When alpha
            // is 0 the overlay adds nothing, and at 1 the box looks fully highlighted.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_topright", 0, x2 - dif, y1, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_bottomright", 0, x2 - dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_top", 0, x1 + difl, y1, alpha, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_top"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_bottom", 0, x1 + dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_bottom"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);

            // PART 2 - BUTTON (Norm) + CHECKABLE BOX


            if (this.disabled) Gl.glColor3f(0.5f, 0.5f, 0.5f);
            // tx1 keeps the entry's left edge so that it can be restored after the button and
            // label have been drawn.
            int tx1 = x1;
            // The button starts right after the box plus a 5-pixel gap. In the example (100, 50,
            // 80) that is 100 + 31 + 5 = 136, and it runs to the saved right edge.
            x1 = tx1 + (tempy2 - y1 + 1) + 5;
            x2 = tempx2;


            // corners
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_topleft", 0, x1, y1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_topright", 0, x2 - dif, y1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", sNormal + "_bottomright", 0, x2 - dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);

            // sides
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_top", 0, x1 + difl, y1, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_top"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_bottom", 0, x1 + dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_bottom"].Frames[0].Height);

            // middle
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", sNormal + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sNormal + "_topright"].Frames[0].Height);

            // alpha render button with select
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_topleft", 0, x1, y1, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_topright", 0, x2 - dif, y1, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", sSelect + "_bottomright", 0, x2 - dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_top", 0, x1 + difl, y1, alpha, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_top"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_bottom", 0, x1 + dif, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, x2 - x1 - difl - dif, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_bottom"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", sSelect + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[sSelect + "_topright"].Frames[0].Height);
            // Switching back to the box rectangle gives the centre point for the tick. This must
            // happen after the button is drawn and before the "X" is placed.
            x1 = tx1;
            // This recomputes the same square box edge as before, since y1 and y2 are unchanged.
            x2 = x1 + (y2 - y1 + 1);


            //  Now Draw the Checked X!
            // Draw Check
            Gl.glColor3f(1, 1, 1);
            // The font is looked up by path on every call. It measures and draws both the tick and
            // the label.
            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // The "X" is centred in the box. Half its measured width (element 0) is subtracted
            // horizontally, and half its height (element 1) is added to the vertical midpoint,
            // matching how the label is positioned below.
            if (check)
                GameState.DrawOutline((x1 + x2) / 2 - f.MeasureString("X")[0] / 2, (y1 + y2) / 2 + f.MeasureString("X")[1] / 2, "X", Colour.White, f);


            // PART 3 - TEXT
            string text = this.text;
            // The label is laid out over the button. x2 goes back to the saved right edge for
            // good, so the entry's original width is in place when the call returns.
            x2 = tempx2;
            // The label's x1 is 5 pixels further right than the button's. With the 8-pixel offset
            // in the draw calls, the text starts at 141 + 8 = 149 in the example.
            x1 = tx1 + (tempy2 - y1 + 1) + 10;
            int[] dim = f.MeasureString(text);
            Gl.glColor3f(0, 0, 0);
            // Four black copies are drawn offset by one pixel left, right, up and down. They form
            // an outline behind the coloured text drawn last, so they must come first.
            f.DrawString(x1 + 8 - 1, (y1 + y2) / 2 + dim[1] / 2, text, 1);
            f.DrawString(x1 + 8 + 1, (y1 + y2) / 2 + dim[1] / 2, text, 1);
            f.DrawString(x1 + 8, (y1 + y2) / 2 + dim[1] / 2 - 1, text, 1);
            f.DrawString(x1 + 8, (y1 + y2) / 2 + dim[1] / 2 + 1, text, 1);
            // The red or white colour set here applies only to the final, unshifted copy of the
            // label.
            if (this.code != null && this.code.CompareTo("*") == 0)
                Gl.glColor3f(1, 0f, 0f);
            else Gl.glColor3f(1, 1, 1);
            // After this, x1 is set back to tx1. Together with x2 above, this leaves the bounds as
            // they were when Draw began.
            f.DrawString(x1 + 8, (y1 + y2) / 2 + dim[1] / 2, text, 1);

            // reset x1.
            x1 = tx1;
        }

        #endregion

    }
}
