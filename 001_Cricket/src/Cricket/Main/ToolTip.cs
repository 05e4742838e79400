/*
 * A menu option that draws nothing of its own until the mouse is over its rectangle, then shows
 * its text as a word-wrapped box near the mouse. MouseOver both returns the hit test and records
 * it in over, and Draw reads over, so MouseOver must run before Draw for the box to appear. Draw
 * wraps the text into lines no wider than 200 px, keeps the box inside the right side of the
 * rectangle and above the bottom of the screen, and outlines each line.
 */
using System;
using System.Collections.Generic;
using Resources.Sprites;
using Tao.OpenGl;
using Resources;

namespace Cricket.Main
{
    public class ToolTip : MenuOption
    {
        public static global::Utility.Graphics.Colour normal = new global::Utility.Graphics.Colour(0.05f, 0.31f, 0.38f, 0.6f), select = new global::Utility.Graphics.Colour(0.00f, 0.69f, 0.73f, 0.0f);
        protected static global::Utility.Graphics.Colour disable = new global::Utility.Graphics.Colour(0.5f, 0.5f, 0.5f, 1.0f);

        private bool light;
        public bool Light
        { 
            get { return light;}
            set { light = value;}
        }
        public bool disableHover = false; // don't draw hover if disabled
        protected bool disabled = false;

        protected bool editing, center;
        protected string text, value;
        protected string sound = ".\\sounds\\button.ogg";
        public int x1, y1, x2, y2;
        protected float fade;

        public bool over = false;


        public ToolTip()
        {
        }
        public ToolTip(int _x1, int _y1, int _x2, int _y2, string _text, int _idx, bool _d)
        {
            this.disabled = _d;
            this.editing = false;
            this.center = true;

            x1 = _x1; y1 = _y1;
            x2 = _x2; y2 = _y2;
            this.text = _text;
            this.idx = _idx;
        }
        public ToolTip(int _x1, int _y1, int _x2, int _y2, string _text, string _value, int _idx)
        {
            this.disabled = false;
            this.editing = false;
            this.center=false;

            x1 = _x1; y1 = _y1;
            x2 = _x2; y2 = _y2;
            this.text = _text;
            this.idx = _idx;
            this.value = _value;
        }

        public string Text
        {
            get { return this.text; }
        }
        public bool Editing
        {
            get { return this.editing; }
            set { this.editing = value; }
        }
        public bool Disabled
        {
            get { return this.disabled; }
            set { this.disabled = value; }
        }
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        public int Index
        {
            get { return this.idx; }
        }        
        
        public override bool MouseOver(int mx, int my)
        {
        	if(disableHover) return false;
            over = false;
            // The test is inclusive on all four edges and fails for a disabled tooltip; over holds
            // the same result that is returned.
            if(!disabled && mx >= x1 && my >= y1 && mx <= x2 && my <= y2) over = true;
            return !disabled && mx >= x1 && my >= y1 && mx <= x2 && my <= y2;
        }

        public override void Draw(int index, float ms)
        {            
            if (over)
            {
                Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");

                int maxWidth = 200;
                // The box starts at the rectangle's horizontal centre but is pulled left so its
                // 200 px text area ends 20 px before x2: with x1 = 0 and x2 = 300, sx moves from
                // 150 to 80.
                int sx = (x1 + x2) / 2;
                if (sx + maxWidth > x2 - 20)
                    sx = x2 - 20 - maxWidth;

                // The box top follows the mouse, 5 px below it.
                int sy = global::Utility.Input.SDL.MouseY + 5;

                List<string> segs = new List<string>();

                // Words split on single spaces are appended while the line with the next word,
                // plus 10 px of padding, stays under 200 px; otherwise the current line is closed
                // and the word starts the next one.
                string[] split = text.Split(' ');
                string build = "";
                for (int i = 0; i < split.Length; i++)
                {
                    int[] extent = font.MeasureString(build + (build.Length > 0 ? " " : "") + split[i]);
                    if (extent[0]+10 < maxWidth)
                    {
                        build += (build.Length > 0 ? " " : "") + split[i];
                    }
                    else
                    {
                        segs.Add(build);
                        build = split[i];
                    }
                }
                // For empty text the loop leaves build empty and adds no line, so an empty line is
                // added here to keep segs[0] readable.
                if (build.Length > 0 || segs.Count == 0)
                    segs.Add(build);

                // Every line uses the first line's height; the box bottom is the top plus 10 px of
                // padding, one line height, and a line height plus 5 px for each further line, so
                // three 14 px lines give sy + 62.
                int[] ext = font.MeasureString(segs[0]);
                int ey = sy + 10 + (ext[1] + 5) * (segs.Count - 1) + ext[1];
                int ex = sx + maxWidth + 10;

                // Moves the box up one pixel at a time until its bottom is within the screen
                // height.
                for (; ey > GameObject.OptionsManager.Instance.Height - 1; ey--)
                    sy--;

                GameStateMenu.DrawButton5(
                    sx, sy,
                    ex, ey, disable);

                // sy becomes the first line's y, then advances by the line height plus 5 for each
                // line, each drawn with a four-offset black outline under white text.
                sy += ext[1];
                for (int i = 0; i < segs.Count; i++)
                {
                    Gl.glColor4f(0, 0, 0, 1);
                    font.DrawString(sx + 5 - 1, sy + 5, segs[i], 0);
                    font.DrawString(sx + 5 + 1, sy + 5, segs[i], 0);
                    font.DrawString(sx + 5, sy + 5 - 1, segs[i], 0);
                    font.DrawString(sx + 5, sy + 5 + 1, segs[i], 0);
                    Gl.glColor4f(1, 1, 1, 1);
                    font.DrawString(sx + 5, sy + 5, segs[i], 0);
                    sy += ext[1] + 5;
                }
            }
        }
    }
}
