/*
 * Draws one menu list entry that shows an image followed by text, with a tinted frame around it on
 * hover or selection. The two constructors set the inherited geometry, index and text, and choose
 * one of two text layouts. Draw may first build a frame from corner, edge and middle pieces of the
 * "gui" sheet. It then scales the entry's own sprite to the entry's height and writes the text to
 * the right of it with a one-pixel black outline. Draw reads the inherited selected flag and the
 * mouse position on every call.
 */
namespace Cricket.Main
{
  /// <summary>
  /// Menu entry whose Draw adds a scaled sprite before its text; geometry (x1, y1, x2, y2), text,
  /// text2, idx, the layout flags and the hilight and select colours come from MenuList.
  /// </summary>
  public class MenuListImage : MenuList
  {
    /// <summary>
    /// These three keys pick the entry's image: spritesheet is passed to
    /// SpritesheetManager.GetSpriteSheet, sprite and animation index into it, and only frame 0 of
    /// that animation is measured and drawn.
    /// </summary>
    private string spritesheet;
    private string sprite;
    private string animation;

    /// <summary>
    /// Single-text form: sets center and clears justify, so Draw centres text, and empties text2,
    /// which only the justified layout reads.
    /// </summary>
    public MenuListImage(
      int _x1,
      int _y1,
      int _x2,
      int _y2,
      string _text,
      int _idx,
      string _ssheet,
      string _sprite,
      string _animation)
    {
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
    /// Two-text form: sets justify, so Draw writes text2, a space, then text, as one left-aligned
    /// string placed just after the image.
    /// </summary>
    public MenuListImage(
      int _x1,
      int _y1,
      int _x2,
      int _y2,
      string _text,
      string _text2,
      int _idx,
      string _ssheet,
      string _sprite,
      string _animation)
    {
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
    /// Draws the optional frame first, then the image, then the text, so later draws cover earlier
    /// ones. Not selected and not under the mouse means no frame, only image and text.
    /// </summary>
    public override void Draw()
    {
      float _width1;
      int z = 0;

      // A selected entry takes the second branch even while hovered, so the selection colour wins
      // over the hover colour.
      if (!selected && MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
      {
        var imgname = "normal";

        // Both corner widths come from frame 0 of the "gui" sprite's animations. The right corner
        // width also sets the inset of the middle, left and right pieces below.
        _width1 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width;
        float _width2 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topleft"].Frames[0].Width;

        // The frame is drawn 5 pixels further left and 1 pixel higher than the entry's rectangle;
        // the right and bottom edges stay at x2 and y2.
        y1 -= 1;
        x1 -= 5;

        Tao.OpenGl.Gl.glColor3f(hilight.Red, hilight.Green, hilight.Blue);
        // Corners sit at the frame's four extremes; the bottom ones are raised by the top-right
        // corner's height. Example: y2 = 130 with a 6-pixel-high corner gives y = 124.
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_topleft", z, x1, y1);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_topright", z, x2 - _width1, y1);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_bottomleft", z, x1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_bottomright", z, x2 - _width1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height);

        // The top edge is stretched to fill the gap between the corners. Example: x1 = 95 after
        // the shift, x2 = 300 and both corner widths 8 give a start of 103 and a width of 300 - 95
        // - 16 = 189.
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_top", z, x1 + _width2, y1,
          x2 - x1 - _width2 - _width1, Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_top"].Frames[0].Height);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_bottom", z, x1 + _width1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          x2 - x1 - _width2 - _width1, Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_bottom"].Frames[0].Height);

        // The middle fills the interior, inset on every side by the top-right corner's size.
        // Example: a 205 x 31 frame with 8 x 6 corners gives a 189 x 19 middle.
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_middle", z, x1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          x2 - x1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width), y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));

        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_left", z, x1, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_right", z, x2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));

        // Restoring the shift here keeps x1 and y1 unchanged across frames. Without it, the image,
        // the text and every later Draw call would creep left and up.
        y1 += 1;
        x1 += 5;
      }
      else if (selected)
      {
        // The selected frame uses the "box" pieces, tinted with the select colour. The layout is
        // the same as in the hover branch.
        var imgname = "box";

        _width1 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width;
        float _width2 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topleft"].Frames[0].Width;

        y1 -= 1;
        x1 -= 5;

        Tao.OpenGl.Gl.glColor3f(select.Red, select.Green, select.Blue);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_topleft", z, x1, y1);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_topright", z, x2 - _width1, y1);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_bottomleft", z, x1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", imgname + "_bottomright", z, x2 - _width1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height);

        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_top", z, x1 + _width2, y1,
          x2 - x1 - _width2 - _width1, Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_top"].Frames[0].Height);
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_bottom", z, x1 + _width1, y2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          x2 - x1 - _width2 - _width1, Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_bottom"].Frames[0].Height);

        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_middle", z, x1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
            x2 - x1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width), y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));

        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_left", z, x1, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));
        Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", imgname + "_right", z, x2 - Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y1 + Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height,
          Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width, y2 - y1 - (2 * Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Height));

        y1 += 1;
        x1 += 5;
      }

      // The image's native frame size is read only to get its aspect ratio for the scaling below.
      float _width = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation].Frames[0].Width;
      float _height = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(spritesheet).Sprites[sprite].Animations[animation].Frames[0].Height;

      // The image is fitted to the entry's height minus 3 pixels of padding at the top and bottom,
      // and its width is scaled to keep the aspect ratio. Example: y2 - y1 = 30 gives a height of
      // 24, so a 48 x 32 frame draws at 36 x 24.
      float _t1 = (y2 - y1) - 6;
      float _w1 = _width * (_t1 / _height);

      Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet(spritesheet).BlitSpriteScale2D(sprite, animation, z, x1 + 3, y1 + 3, _w1, (y2 - y1) - 6);

      // The font is fetched by its relative path, built with backslash separators, on every Draw
      // call.
      Resources.Fonts.Font _font = Resources.Fonts.FontManager.Instance.GetFont("." + '\\' + "textures" + '\\' + "font_default.png");
      string t1t = text;
      // Three layouts: justified two-part text, left-aligned single text, or centred single text.
      // In every layout the text sits right of the image.
      if (!justify)
      {
        if (!center)
        {
          // Left-aligned text starts 5 pixels right of the scaled image. The x coordinate
          // truncates _w1 to an integer.
          int[] _size = _font.MeasureString(t1t);

          // The outline is made by drawing the string in black, offset one pixel left, right, up
          // and down, then drawing it in white on top.
          Tao.OpenGl.Gl.glColor3f(0, 0, 0.0f);
          // The vertical position is the entry's middle plus half the measured text height.
          // Example: y1 = 100, y2 = 130 and a 12-pixel height give 115 + 6 = 121; the division is
          // integer division.
          _font.DrawString(x1 + (int)_w1 + 5 - 1, ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
          _font.DrawString(x1 + (int)_w1 + 5 + 1, ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
          _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2 - 1, t1t, 1);
          _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2 + 1, t1t, 1);
          Tao.OpenGl.Gl.glColor3f(1, 1, 1.0f);
          _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
        }
        else
        {
          int[] _size = _font.MeasureString(t1t);

          Tao.OpenGl.Gl.glColor3f(0, 0, 0.0f);
          // Centring uses the midpoint of x1 and x2, then shifts right by the image width plus 5
          // pixels. Example: x1 = 100, x2 = 300, text width 40 and _w1 = 36 give 36 + 5 + (200 -
          // 20) = 221.
          _font.DrawString((int)_w1 + 5 + ((x2 + x1) / 2 - _size[0] / 2) - 1, ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
          _font.DrawString((int)_w1 + 5 + ((x2 + x1) / 2 - _size[0] / 2) + 1, ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
          _font.DrawString((int)_w1 + 5 + ((x2 + x1) / 2 - _size[0] / 2), ((y1 + y2) / 2) + _size[1] / 2 - 1, t1t, 1);
          _font.DrawString((int)_w1 + 5 + ((x2 + x1) / 2 - _size[0] / 2), ((y1 + y2) / 2) + _size[1] / 2 + 1, t1t, 1);
          Tao.OpenGl.Gl.glColor3f(1, 1, 1.0f);
          _font.DrawString((int)_w1 + 5 + ((x2 + x1) / 2 - _size[0] / 2), ((y1 + y2) / 2) + _size[1] / 2, t1t, 1);
        }
      }
      else
      {
        // The measurement covers the whole combined string, though only its height is used, for
        // vertical centring.
        int[] _size = _font.MeasureString(text2 + " " + t1t);

        Tao.OpenGl.Gl.glColor3f(0, 0, 0.0f);
        _font.DrawString(x1 + (int)_w1 + 5 - 1, ((y1 + y2) / 2) + _size[1] / 2, text2 + " " + t1t, 1);
        _font.DrawString(x1 + (int)_w1 + 5 + 1, ((y1 + y2) / 2) + _size[1] / 2, text2 + " " + t1t, 1);
        _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2 - 1, text2 + " " + t1t, 1);
        _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2 + 1, text2 + " " + t1t, 1);
        Tao.OpenGl.Gl.glColor3f(1, 1, 1.0f);
        _font.DrawString(x1 + (int)_w1 + 5, ((y1 + y2) / 2) + _size[1] / 2, text2 + " " + t1t, 1);
      }
    }
  }
}
