/*
 * Draws a selectable menu entry that cycles through a list of images: a nine-slice frame from the
 * "gui" sheet, an outlined text label on the left, and on the right the image whose animation name
 * is picked by the Current index. The same index also picks the tooltip line, so the animation and
 * tooltip arrays are parallel and are read together on every Draw. When the mouse is over the
 * image area, a boxed tooltip is drawn below the entry. Current wraps values past the end of the
 * animation list, so callers can step it forward without bounds checks.
 */
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Input;
using Resources.Fonts;
using Resources;

namespace Cricket.Main
{
    public class MenuOptionImageList : MenuOption
    {
        /// <summary>
        /// Sheet and sprite that hold the displayed images; each entry of animation is an animation
        /// name within that sprite.
        /// </summary>
        private string sheet, sprite;
        /// <summary>
        /// animation and tooltip are both indexed by current, so tooltip needs an entry for every
        /// index that animation can be read at.
        /// </summary>
        private string[] animation, tooltip;
        int current;

        public MenuOptionImageList(int _x1, int _y1, int _x2, int _y2, string _text, int _idx, bool _d, string _sheet, string _sprite, string[] _animation, int _current, string[] tt)
        {
            // Sets the alpha of the disable colour, which Draw passes to DrawButton5 as the colour
            // of the tooltip box.
            disable.Alpha = 1.0f;
            this.tooltip = tt;
            // Stored as given, without the modulo that the Current setter applies, so _current
            // must already be a valid index into both _animation and tt.
            this.current = _current;
            
            this.text = _text;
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
        
        public override void Draw(int index, float ms)
        {
            // Disabled wins over selection; otherwise the entry is highlighted when the menu's
            // highlighted index equals this entry's idx. The result prefixes every gui piece name,
            // such as "select_topleft".
            string state = (this.disabled == true ? "disable" : (idx == index ? "select" : "normal"));

            float cornerWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width,
                cornerWidth2 = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topleft"].Frames[0].Width;

            // Nine-slice frame: the four corners are blitted unscaled, then the edges and middle
            // are stretched to fill the gaps. With x1 = 100, x2 = 300 and 8 px corners, the top
            // edge starts at 108 and is 184 px wide.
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

            // The middle and the side edges are sized from the topright corner frame alone, inset
            // by its width and height on each side.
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
                       
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] extent = font.MeasureString(text);
            // The image size is needed to right-align the image and to size the hover area and the
            // tooltip box below.
            int w = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation[current]].Frames[0].Width;
            int h = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation[current]].Frames[0].Height;

            int x = x1 + 10;
            // Places the text y half the text height below the vertical centre: with y1 = 100, y2
            // = 140 and a 16 px text height, y is 128.
            int y = (y1 + y2) / 2 + extent[1] / 2;
            // A black copy offset by one pixel in each of four directions, then the white text on
            // top, gives the label a one-pixel outline.
            Gl.glColor3f(0, 0, 0);
            font.DrawString(x - 1, y, text, 0);
            font.DrawString(x + 1, y, text, 0);
            font.DrawString(x, y - 1, text, 0);
            font.DrawString(x, y + 1, text, 0);
            Gl.glColor3f(1, 1, 1);
            font.DrawString(x, y, text, 0);
            // The image sits 10 px in from the right edge and is centred vertically.
            SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite2D(sprite, animation[current], 0, x2 - 10 - w, (y1 + y2) / 2 - h / 2);
            
            // The hover zone spans from the image's left edge to x2 horizontally and lies strictly
            // between y1 and y2 vertically; disabled is not checked here.
            if (
                SDL.MouseX >= x2 - w - 10
                && SDL.MouseX < x2
                && SDL.MouseY > y1
                && SDL.MouseY < y2
                )
            {
                extent = font.MeasureString(tooltip[current]);
                // The tooltip box starts 5 px left of the image and 5 px below the entry (r2 works
                // out to y2 + 5); it is the text width plus 10 px wide and the text height plus 10
                // px tall.
                int r1 = x2 - 10 - w - 5;
                int r2 = y2 + 5 - 5 + 5;
                int r3 = r1 + extent[0] + 10;
                int r4 = y2 + 5 + extent[1] + 5 + 5;
                GameStateMenu.DrawButton5(r1, r2,
                    r3, r4, disable);
                Gl.glColor4f(0, 0, 0, 1);
                // The tooltip text is outlined the same way as the label, with its y at the box
                // top plus 5 px plus the text height.
                font.DrawString(r1 + 5 - 1, y2 + 5 + 5 + extent[1], tooltip[current], 0);
                font.DrawString(r1 + 5 + 1, y2 + 5 + 5 + extent[1], tooltip[current], 0);
                font.DrawString(r1 + 5, y2 + 5 + 5 + extent[1] - 1, tooltip[current], 0);
                font.DrawString(r1 + 5, y2 + 5 + 5 + extent[1] + 1, tooltip[current], 0);
                Gl.glColor4f(1, 1, 1, 1);
                font.DrawString(r1 + 5, y2 + 5 + 5 + extent[1], tooltip[current], 0);
            }
            
        }

        public int Current
        {
            get { return current; }
            // For a non-negative value the index wraps: with three animations, setting 4 gives 1.
            set { current = value%animation.Length; }
        }
    }
}
