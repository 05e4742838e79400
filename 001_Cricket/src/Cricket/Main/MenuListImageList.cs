/*
 * Draws one menu row with a caption on the left and, on the right, a picture picked from a list of
 * animation names by the Current index, plus an optional tooltip for each entry. MenuList supplies
 * the bounds, text, selection flag and colours. The constructors fill those in, and Draw reads
 * them every frame. Draw paints the background first: a nine-slice frame from the shared "gui"
 * sheet on an unselected hover, or a flat box when selected. It then draws the picture, then the
 * outlined caption, and finally the current entry's tooltip while the mouse is over the picture.
 */
using System;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Tao.OpenGl;
using Utility.Input;

namespace Cricket.Main
{
    public class MenuListImageList : MenuList
    {
        private String spritesheet;
        private String sprite;
        /// <summary>
        /// Animation names within sprite; Draw shows only the one at index current, always using
        /// frame 0.
        /// </summary>
        private String[] animation;
        /// <summary>
        /// Shared index into animation and, when present, tooltip, so it must be valid for both
        /// arrays.
        /// </summary>
        private int current;
        /// <summary>
        /// One tooltip string per animation entry; null turns the tooltip off entirely.
        /// </summary>
        private String[] tooltip;

        /// <summary>
        /// Centred-caption row with tooltips; tt may be null, otherwise it needs an entry for every
        /// index current can take.
        /// </summary>
        public MenuListImageList(int _x1, int _y1, int _x2, int _y2, String _text,
            int _idx, String _ssheet, String _sprite, String[] _animation, int _current, String[] tt)
        {
            tooltip = tt;
            current = _current;
            spritesheet = _ssheet;
            sprite = _sprite;
            animation = _animation;
            selected = false;
            center = true;
            justify = false;
            text2 = "";
            x1 = _x1;
            y1 = _y1;
            x2 = _x2;
            y2 = _y2;
            text = _text;
            idx = _idx;
        }

        /// <summary>
        /// Justified row with a second text; tooltip is never assigned here, so it stays null and
        /// this row shows no tooltip.
        /// </summary>
        public MenuListImageList(int _x1, int _y1, int _x2, int _y2, String _text, String _text2,
            int _idx, String _ssheet, String _sprite, String[] _animation, int _current)
        {
            current = _current;
            spritesheet = _ssheet;
            sprite = _sprite;
            animation = _animation;
            selected = false;
            center = false;
            justify = true;
            text2 = _text2;
            x1 = _x1;
            y1 = _y1;
            x2 = _x2;
            y2 = _y2;
            text = _text;
            idx = _idx;
        }

        /// <summary>
        /// The setter does no range check; an index outside animation (or outside tooltip when set)
        /// makes the next Draw throw.
        /// </summary>
        public int Current
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>
        /// Grey colour handed to the tooltip's background box.
        /// </summary>
        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 1f);

        public override void Draw()
        {
            // Selection wins over hover. The hover frame places the corners at natural size and
            // stretches the edge and middle pieces between them, sized mostly from the top-right
            // corner's frame and tinted with the highlight colour.
            if ((!selected) && (MouseOver(SDL.MouseX, SDL.MouseY)))
            {
                String _key = "normal";

                float width = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width;
                // height actually holds the top-left corner's width; it is used as the left inset
                // of the top and bottom strips.
                float height = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topleft"].Frames[0].Width;

                Gl.glColor3f(hilight.Red, hilight.Green, hilight.Blue);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_topleft", 0, x1, y1);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_topright", 0, x2 - width, y1);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_bottomright", 0, x2 - width, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_top", 0, x1 + height, y1, x2 - x1 - height - width, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_top"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_bottom", 0, x1 + width, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, x2 - x1 - height - width, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_bottom"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
            }
            else if (selected)
            {
                // A selected row gets a plain box, with select passed for all four colour
                // arguments, instead of the framed look.
                OpenGL.DrawBox(x1, y1, x2, y2, select, select, select, select);
            }

            float width2 = SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation[current]].Frames[0].Width;
            float height2 = SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation[current]].Frames[0].Height;

            // The picture leaves 3 px above and below and keeps the frame's aspect ratio; for
            // example, a 40 px row and a 64x32 frame give height3 = 34 and width3 = 68.
            float height3 = y2 - y1 - 6;
            float width3 = width2 * (height3 / ((float)height2));

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");

            String s;
            s = text;

            int[] sizes = f.MeasureString(s);

            // The picture sits 10 px in from the right edge and is vertically centred on the row.
            SpritesheetManager.Instance.GetSpriteSheet(spritesheet).BlitSpriteScale2D(sprite, animation[current], 0, x2 - width3 - 10, (y1 + y2) / 2 - height3 / 2, width3, height3);

            float startx = x1 + 10;

            // Outline effect: four black copies offset one pixel left, right, up and down, then
            // white text on top; adding half the measured height to the row middle centres the
            // caption vertically.
            Gl.glColor3f(0, 0, 0);
            f.DrawString((int)(startx) - 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
            f.DrawString((int)(startx) + 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
            f.DrawString((int)(startx), (y1 + y2) / 2 + sizes[1] / 2 - 1, s, 1);
            f.DrawString((int)(startx), (y1 + y2) / 2 + sizes[1] / 2 + 1, s, 1);
            Gl.glColor3f(1, 1, 1);
            f.DrawString((int)(startx), (y1 + y2) / 2 + sizes[1] / 2, s, 1);

            // The tooltip appears only while the mouse is in the picture's column (picture left
            // edge to x2) and strictly between the row's top and bottom.
            if (tooltip != null && SDL.MouseX >= (x2 - width3 - 10) && SDL.MouseX < (x2) && SDL.MouseY > y1 && SDL.MouseY < y2)
            {
                s = tooltip[current];
                sizes = f.MeasureString(s);

                // The box starts 5 px left of the picture and 5 px below the row (starty2 works
                // out to y2 + 5). It is the text width plus 10 wide and the text height plus 10
                // tall, with the text inset 5 px.
                int startx2 = (int)(x2 - 10 - width3) - 5;

                int starty2 = y2 + 5 - 5 + 5;

                int endx = startx2 + sizes[0] + 10;

                int endy = y2 + 5 + sizes[1] + 5 + 5;

                GameStateMenu.DrawButton5(startx2, starty2, endx, endy, disable);

                Gl.glColor4f(0f, 0f, 0f, 1f);
                f.DrawString(startx2 + 5 - 1, y2 + 5 + 5 + sizes[1], s, 0);
                f.DrawString(startx2 + 5 + 1, y2 + 5 + 5 + sizes[1], s, 0);
                f.DrawString(startx2 + 5, y2 + 5 + 5 + sizes[1] - 1, s, 0);
                f.DrawString(startx2 + 5, y2 + 5 + 5 + sizes[1] + 1, s, 0);

                Gl.glColor4f(1f, 1f, 1f, 1f);
                f.DrawString(startx2 + 5, y2 + 5 + 5 + sizes[1], s, 0);
            }
        }
    }
}
