/*
 * Draws a menu button that shows one centred image inside a nine-slice frame from the "gui" sheet
 * and pops up a text label below it while the mouse is over it. Each Draw first paints the frame
 * in its normal or select state, then paints the "select" frame again on top at an alpha held in
 * fade, which moves toward 1 while the button is highlighted and toward 0 otherwise, so
 * highlighting blends in over time instead of switching. The image size is looked up on every
 * frame to centre it, and a failed lookup is only logged. The popup is shifted with the GL matrix
 * stack when it would cross either side of the screen, and SetBounds lets callers move the button
 * between frames.
 */
using System;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Input;
using Resources.Fonts;
using Resources;

namespace Cricket.Main
{
    public class MenuOptionImageOver : MenuOption
    {
        /// <summary>
        /// sheet, sprite and animation name the centred image; popOver is the text shown in the
        /// hover popup.
        /// </summary>
        private string sheet, sprite, animation, popOver;
        /// <summary>
        /// Opacity of the select overlay, kept within 0 to 1 and carried from one Draw call to the
        /// next.
        /// </summary>
        private float fade;

        public MenuOptionImageOver(int _x1, int _y1, int _x2, int _y2, int _idx, bool _d, string _sheet, string _sprite, string _animation, string _p)
        {
            // Sets the alpha of the disable colour, which Draw passes to DrawButton5 as the colour
            // of the popup box.
            disable.Alpha = 1.0f;
            this.popOver = _p;

            this.disabled = _d;
            this.editing = false;
            this.selectable = true;
            
            this.x1 = _x1;
            this.y1 = _y1;
            this.x2 = _x2;
            this.y2 = _y2;
            this.idx = _idx;
            this.sheet = _sheet;
            this.sprite = _sprite;
            this.animation = _animation;
            
        }

        /// <summary>
        /// Only the rectangle changes; fade is kept, so a highlight that is part way through its
        /// blend continues at the new position.
        /// </summary>
        public void SetBounds(int _x1, int _y1, int _x2, int _y2){
            x1 = _x1;
            y1 = _y1;
            x2 = _x2;
            y2 = _y2;
        }
        
        public override void Draw(int index, float ms)
        {
            // The base frame ignores disabled here; a disabled button instead gets a grey GL
            // colour and a fade of zero.
            string state = (idx == index ? "select" : "normal");
            // Sets the current GL colour to grey before the frames are blitted; it is set back to
            // white only after both frame passes.
            if(disabled) Gl.glColor3f(0.5f, 0.5f, 0.5f);
            if (disabled)
                fade = 0;
            else if (idx == index)
            {
                // fade moves by 0.025 per millisecond, so a full blend takes 40 ms of elapsed
                // time; with ms = 16 each frame adds 0.4, and the clamp stops it at 1.0 on the
                // third frame.
                fade += 0.025f * ms;
                if (fade > 1.0f) fade = 1.0f;
            }
            else
            {
                // Falls back at the same rate when another option is highlighted, clamped at 0 so
                // the overlay disappears fully.
                fade -= 0.025f * ms;
                if (fade < 0.0f) fade = 0.0f;
            }

            float cornerWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                cornerWidth2 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topleft"].Frames[0].Width;

            // The overlay pass always uses the select pieces, so when state is already "select" it
            // draws the same pieces again on top.
            string state2;
            state2 = "select";

            // Base nine-slice frame: unscaled corners, then stretched edges and middle; with x1 =
            // 100, x2 = 300 and 8 px corners the top edge runs from 108 for 184 px. The side
            // insets and the middle are sized from the topright corner frame.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_topleft", 0, x1, y1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_topright", 0, x2 - cornerWidth, y1);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_bottomright", 0, x2 - cornerWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                "gui",
                state + "_top",
                0,
                x1 + cornerWidth2,
                y1,
                x2 - x1 - cornerWidth2 - cornerWidth,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_top"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                "gui",
                state + "_bottom",
                0,
                x1 + cornerWidth,
                y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height,
                x2 - x1 - cornerWidth2 - cornerWidth,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_bottom"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                "gui",
                state + "_middle",
                0,
                x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height,
                x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                "gui",
                state + "_left",
                0,
                x1,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D(
                "gui",
                state + "_right",
                0,
                x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);

            // A second pass with the same geometry draws the select frame at alpha fade over the
            // base frame.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_topleft", 0, x1, y1, fade);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_topright", 0, x2 - cornerWidth, y1, fade);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, fade);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_bottomright", 0, x2 - cornerWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, fade);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2(
                "gui",
                state2 + "_top",
                0,
                x1 + cornerWidth2,
                y1,
                fade,
                x2 - x1 - cornerWidth2 - cornerWidth,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_top"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2(
                "gui",
                state2 + "_bottom",
                0,
                x1 + cornerWidth,
                y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height,
                fade,
                x2 - x1 - cornerWidth2 - cornerWidth,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_bottom"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2(
                "gui",
                state2 + "_middle",
                0,
                x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height,
                fade,
                x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2(
                "gui",
                state2 + "_left",
                0,
                x1,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height,
                fade,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2(
                "gui",
                state2 + "_right",
                0,
                x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width,
                y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height,
                fade,
                SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width,
                y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);

            // Sets the current colour back to white, replacing the grey set for a disabled button,
            // before the image is drawn.
            Gl.glColor3f(1.0f, 1.0f, 1.0f);            
                     
            // w and h stay 0 if the image's frame cannot be looked up; the exception is caught,
            // and the names and message are printed only when both OUT_DEBUG and VERBOSE are on.
            int w = 0, h = 0;
            try
            {
                w = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].Frames[0].Width;
                h = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].Frames[0].Height;
            }
            catch(Exception ex){
            	if(GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE) GameInstance.NOPLn("AN: " + sheet + ", " + sprite + ", " + animation);
            	if(GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE) GameInstance.NOPLn("EX: " + ex.Message);
            }
            // Centres the image in the button: with x1 = 100, x2 = 300 and w = 32, the image's
            // left edge is at 184.
            SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite2D(sprite, animation, 0, (x1 + x2) / 2 - w / 2, (y1 + y2) / 2 - h / 2);
            
            
            // The popup appears while MouseOver, which is not defined in this class, reports the
            // current mouse position as inside.
            if (MouseOver(SDL.MouseX, SDL.MouseY))
            {
            	// Keeps the bounds so they can be put back once the popup is drawn.
            	int _x1 = x1, _y1 = y1, _x2 = x2, _y2 = y2;
                Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                
                int[] extent = font.MeasureString(popOver);
                
                // The popup is centred under the button, 5 px wider than the text on each side and
                // the text height plus 10 px tall: with x1 = 100, x2 = 300 and a 60 px wide text,
                // it spans 165 to 235.
                int popupLeft = x1 + (x2 - x1) / 2 - extent[0] / 2 - 5;
                // The popup starts 5 px below the button.
                int popupTop = y2 + 5;
                int popupRight = x1 + (x2 - x1) / 2 + extent[0] / 2 + 5;
                int popupBottom = y2 + 5 + extent[1] + 5 + 5;
                // If the popup would pass the right screen edge, everything drawn next is shifted
                // left by the overflow: with Width = 800 and popupRight = 820 the shift is -21,
                // and the right edge lands at 799.
                if (popupRight > GameObject.OptionsManager.Instance.Width - 1)
                {
                    Gl.glPushMatrix();
                    Gl.glTranslatef(GameObject.OptionsManager.Instance.Width - 1 - popupRight, 0, 0);
                }
                // A popup that starts left of the screen is shifted right so its left edge lands
                // at 1: popupLeft = -12 gives a shift of 13. Both shifts can apply together, each
                // with its own pushed matrix.
                if (popupLeft < 0)
                {
                    Gl.glPushMatrix();
                    Gl.glTranslatef(-popupLeft + 1, 0, 0);
                }
                GameStateMenu.DrawButton5(popupLeft, popupTop,
                    popupRight, popupBottom, disable);
                // The text is drawn outlined, 5 px in from the popup's left, with its y at the
                // popup top plus 5 px plus the text height.
                GameState.DrawOutline(popupLeft + 5, popupTop + 5 + extent[1], popOver, global::Utility.Graphics.Colour.White, font);
                // One matrix is popped for each shift above that pushed one, so the pushes and
                // pops stay balanced.
                if (popupRight > GameObject.OptionsManager.Instance.Width - 1)
                {
                    Gl.glPopMatrix();
                }
                if (popupLeft < 0)
                {
                    Gl.glPopMatrix();
                }
                // Puts back the bounds saved before the popup was drawn.
                x1 = _x1; y1 = _y1; x2 = _x2; y2 = _y2;
            }
            
        }
    }
}
