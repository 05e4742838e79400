/*
 * Draws one menu row with an optional icon on the left, a caption, and a word-wrapped tooltip
 * shown while the mouse hovers over the row. MenuList supplies bounds, text, flags and colours;
 * the constructors set them and Draw reads them each frame. Draw paints a nine-slice "box" frame
 * for hover or selection, then the icon, then the caption in one of three layouts chosen by center
 * and justify. Last comes the tooltip, which is wrapped into lines, placed near the mouse and kept
 * above the bottom of the height given by OptionsManager.
 */
using System;
using System.Collections.Generic;
using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class MenuListImageTooltip : MenuList
    {
        private String spritesheet;
        private String sprite;
        /// <summary>
        /// A single animation name; an empty string means no icon is drawn and no space is reserved
        /// for one.
        /// </summary>
        private String animation;
        /// <summary>
        /// Tooltip text, split on spaces and wrapped into lines when drawn.
        /// </summary>
        private String tip;

        /// <summary>
        /// Row with a centred caption and no second text.
        /// </summary>
        public MenuListImageTooltip(int _x1, int _y1, int _x2, int _y2, String _text,
            int _idx, String _ssheet, String _sprite, String _animation, String _tip)
        {
            tip = _tip;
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
        /// Justified row: Draw shows _text2, a space, then _text, left-aligned after the icon.
        /// </summary>
        public MenuListImageTooltip(int _x1, int _y1, int _x2, int _y2, String _text, String _text2,
            int _idx, String _ssheet, String _sprite, String _animation, String _tip)
        {
            tip = _tip;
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

        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 1f);

        public override void Draw()
        {
            // Gates the tooltip at the end of Draw.
            bool hovered = false;

            // Hover framing only applies when not selected; the selected branch below wins
            // otherwise, and only the hover case sets hovered for the tooltip.
            if ((!selected) && (MouseOver(SDL.MouseX, SDL.MouseY)))
            {
                hovered = true;
                String _key = "box";

                float width = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width;
                // height holds the top-left corner's width, used as the left inset of the top and
                // bottom strips.
                float height = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topleft"].Frames[0].Width;
                // x1 and y1 are the row's own fields, widened 5 px left and 1 px up just while the
                // frame is drawn and restored at the end of the branch. Without the restore, the
                // row would creep left and up every frame.
                y1 -= 1; x1 -= 5;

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
                y1 += 1; x1 += 5;
            }
            else if (selected)
            {
                // Same framing as the hover case, but tinted with the select colour; x1 and y1 are
                // widened and restored the same way.
                String _key = "box";

                float width = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width;
                float height = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topleft"].Frames[0].Width;
                y1 -= 1; x1 -= 5;

                Gl.glColor3f(select.Red, select.Green, select.Blue);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_topleft", 0, x1, y1);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_topright", 0, x2 - width, y1);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", _key + "_bottomright", 0, x2 - width, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_top", 0, x1 + height, y1, x2 - x1 - height - width, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_top"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_bottom", 0, x1 + width, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, x2 - x1 - height - width, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_bottom"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", _key + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[_key + "_topright"].Frames[0].Height);
                y1 += 1; x1 += 5;
            }

            float width2 = 0;
            float height2 = 0;
            float width3 = 0;
            float height3 = 0;

            // With an empty animation name, width3 stays 0, so every caption layout starts 5 px
            // after x1 (or 5 px right of centre).
            if (animation.Length > 0)
            {
                width2 = SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation].Frames[0].Width;
                height2 = SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation].Frames[0].Height;

                // The icon is inset 3 px and scaled to the row height minus 6, keeping its aspect
                // ratio; for example, a 30 px row and a 16x16 frame give a 24x24 icon.
                height3 = y2 - y1 - 6;
                width3 = width2 * (height3 / ((float)height2));

                SpritesheetManager.Instance.GetSpriteSheet(spritesheet).BlitSpriteScale2D(sprite, animation, 0, x1 + 3, y1 + 3, width3, height3);
            }

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");

            String s;
            s = text;

            if (!justify)
            {
                // Left layout: the caption starts 5 px right of the icon and is vertically
                // centred, with a one-pixel black outline under white text.
                if (!center)
                {
                    int[] sizes = f.MeasureString(s);
                    Gl.glColor3f(0, 0, 0);
                    f.DrawString(x1 + (int)width3 + 5 - 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                    f.DrawString(x1 + (int)width3 + 5 + 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                    f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2 - 1, s, 1);
                    f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2 + 1, s, 1);

                    Gl.glColor3f(1, 1, 1);
                    f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                }
                else
                {
                    // Centred layout: the caption is centred on the row midpoint, then shifted
                    // right by the icon width plus 5. For example, x1 = 100, x2 = 300, width3 = 20
                    // and a 60 px caption start at 20 + 5 + 200 - 30 = 195.
                    int[] sizes = f.MeasureString(s);
                    Gl.glColor3f(0, 0, 0);
                    f.DrawString((int)width3 + 5 + (x2 + x1) / 2 - sizes[0] / 2 - 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                    f.DrawString((int)width3 + 5 + (x2 + x1) / 2 - sizes[0] / 2 + 1, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                    f.DrawString((int)width3 + 5 + (x2 + x1) / 2 - sizes[0] / 2, (y1 + y2) / 2 + sizes[1] / 2 - 1, s, 1);
                    f.DrawString((int)width3 + 5 + (x2 + x1) / 2 - sizes[0] / 2, (y1 + y2) / 2 + sizes[1] / 2 + 1, s, 1);

                    Gl.glColor3f(1, 1, 1);
                    f.DrawString((int)width3 + 5 + (x2 + x1) / 2 - sizes[0] / 2, (y1 + y2) / 2 + sizes[1] / 2, s, 1);
                }
            }
            else
            {
                // Justified layout: text2 and text are joined by a space and left-aligned after
                // the icon, using the same outline drawing as the other layouts.
                int[] sizes = f.MeasureString(text2 + " " + s);
                Gl.glColor3f(0, 0, 0);
                f.DrawString(x1 + (int)width3 + 5 - 1, (y1 + y2) / 2 + sizes[1] / 2, text2 + " " + s, 1);
                f.DrawString(x1 + (int)width3 + 5 + 1, (y1 + y2) / 2 + sizes[1] / 2, text2 + " " + s, 1);
                f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2 - 1, text2 + " " + s, 1);
                f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2 + 1, text2 + " " + s, 1);

                Gl.glColor3f(1, 1, 1);
                f.DrawString(x1 + (int)width3 + 5, (y1 + y2) / 2 + sizes[1] / 2, text2 + " " + s, 1);
            }

            // draw tooltip
            if (hovered)
            {
                // The wrap width is 200 px, doubled for tips longer than 128 characters.
                int maxlinelength = 200;

                if (tip.Length > 128)
                {
                    maxlinelength = 400;
                }

                // The tooltip starts at the row's horizontal midpoint and is pulled left so the
                // wrap width ends 20 px before x2. For example, x1 = 100 and x2 = 500 give tx =
                // 300; since 300 + 200 > 480, tx becomes 280.
                int tx = (x1 + x2) / 2;

                if ((tx + maxlinelength) > (x2 - 20))
                {
                    tx = (x2 - 20) - maxlinelength;
                }

                // The top follows the mouse, 5 px below the pointer.
                int ty = SDL.MouseY + 5;

                // get it line by line

                List<String> lines = new List<string>();
                String[] words = tip.Split(' ');

                String line = "";

                // Greedy wrap: each word joins the current line while the measured line plus 10 px
                // of padding stays under the wrap width. Otherwise the line is stored and the word
                // starts a new one, so a single word wider than the limit is never split.
                for (int i = 0; i < words.Length; i++)
                {
                    int[] sizes2 = f.MeasureString(line + ((line.Length > 0) ? " " : "") + words[i]);
                    if (sizes2[0] + 10 < maxlinelength)
                    {
                        line = line + ((line.Length > 0) ? " " : "") + words[i];
                    }
                    else
                    {
                        lines.Add(line);
                        line = words[i];
                    }
                }

                // An empty tip yields no lines, and then no tooltip is drawn.
                if (line.Length > 0)
                {
                    lines.Add(line);
                }

                if (lines.Count == 0)
                {
                    return;
                }

                // Only the first line is measured, and its height is used for every line.
                int[] lineSize = f.MeasureString(lines[0]);

                // Box height is 5 px of padding above and below plus the line heights and 5 px
                // gaps; for example, 12 px lines and 3 lines give bottom = ty + 10 + 17 * 2 + 12 =
                // ty + 56.
                int bottom = ty + 10 + (lineSize[1] + 5) * (lines.Count - 1) + lineSize[1];

                // The width comes from the wrap width, not from the longest line, so short tips
                // still get the full-width box.
                int right = tx + maxlinelength + 10;

                // Slides the box up one pixel at a time until its bottom is at most OptionsManager
                // Height - 1; a tip taller than that height pushes ty below 0.
                while (bottom > (OptionsManager.Instance.Height - 1))
                {
                    ty -= 1;
                    bottom -= 1;
                }

                // White is set as the current colour before DrawButton6, which takes no colour
                // argument.
                Gl.glColor4f(1f, 1f, 1f, 1f);

                GameStateMenu.DrawButton6(tx, ty, right, bottom);

                // draw each line

                ty += lineSize[1];

                for (int i = 0; i < lines.Count; i++)
                {
                    Gl.glColor4f(0f, 0f, 0f, 1f);
                    // Same outline as the caption: four black one-pixel offsets, then white text
                    // on top.
                    f.DrawString(tx + 5 - 1, ty + 5, lines[i], 0);
                    f.DrawString(tx + 5 + 1, ty + 5, lines[i], 0);
                    f.DrawString(tx + 5, ty + 5 - 1, lines[i], 0);
                    f.DrawString(tx + 5, ty + 5 + 1, lines[i], 0);

                    Gl.glColor4f(1f, 1f, 1f, 1f);
                    f.DrawString(tx + 5, ty + 5, lines[i], 0);
                    ty += lineSize[1] + 5;
                }
            }
        }
    }
}
