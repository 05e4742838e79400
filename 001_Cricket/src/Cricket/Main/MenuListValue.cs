/*
 * Draws a menu entry made of a label and a value, written in the entry's text as "label : value".
 * The label is outlined at the left edge. The value is centred inside a button drawn at the right
 * edge with GameStateMenu.DrawButton3. Hover and selection add the same nine-piece "box" frame
 * from the "gui" sheet, differing only in tint. Draw relies on the inherited geometry, flags and
 * colours set by the constructor.
 */
namespace Cricket.Main
{
  /// <summary>
  /// Entry whose Draw splits text at a colon into a left label and a right value box; geometry,
  /// flags and colours come from MenuList.
  /// </summary>
  public class MenuListValue : MenuList
  {
    /// <summary>
    /// Leaves every inherited field at its default, so geometry and text must be set before Draw
    /// runs, since Draw splits text.
    /// </summary>
    public MenuListValue()
    {

    }

    /// <summary>
    /// Sets center and an empty text2, but this Draw reads neither; it always places the label left
    /// and the value right.
    /// </summary>
    public MenuListValue(
      int _x1,
      int _y1,
      int _x2,
      int _y2,
      string _text,
      int _idx)
    {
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
    /// Frame first, then the label, then the value button and the value text. The later draws
    /// appear over the earlier ones.
    /// </summary>
    public override void Draw()
    {
      float _width1;
      int z = 0;

      // Hover applies only when the entry is not selected; a selected entry takes the next branch
      // and the select tint.
      if (!selected && MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
      {
        // Hover uses the same "box" pieces as the selected state, so only the tint colour tells
        // the two apart.
        var imgname = "box";

        _width1 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topright"].Frames[0].Width;
        float _width2 = Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[imgname + "_topleft"].Frames[0].Width;

        // The frame extends 5 pixels left and 1 pixel up past the entry's rectangle; the shift is
        // undone after drawing.
        y1 -= 1;
        x1 -= 5;

        Tao.OpenGl.Gl.glColor3f(hilight.Red, hilight.Green, hilight.Blue);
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
      else if (selected)
      {
        // Apart from the select colour, this branch matches the hover branch piece for piece.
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

        // Undoing the shift keeps the label and value positions below, and later frames, on the
        // entry's own rectangle.
        y1 += 1;
        x1 += 5;
      }

      // Must be exactly two sides. Text and Value
      string[] texts = text.Split(':');
      // Without a colon, texts has one element and texts[1] throws. With several colons, only the
      // first two pieces are used; "a:b:c" shows "b" as the value. Both sides have surrounding
      // spaces trimmed.
      string t1 = texts[0].Trim();
      string t2 = texts[1].Trim();

      Resources.Fonts.Font _font = Resources.Fonts.FontManager.Instance.GetFont("." + '\\' + "textures" + '\\' + "font_default.png");

      // The label's vertical position uses the height of the full untrimmed text, while the value
      // uses its own height.
      int[] _size2 = _font.MeasureString(t2);
      int[] _size1 = _font.MeasureString(text);

      // Label outline: four black copies offset by one pixel in each direction, then the white
      // label on top, 3 pixels inside x1.
      Tao.OpenGl.Gl.glColor3f(0, 0, 0.0f);
      _font.DrawString(x1 + 3 - 1, ((y1 + y2) / 2) + _size1[1] / 2, t1, 1);
      _font.DrawString(x1 + 3 + 1, ((y1 + y2) / 2) + _size1[1] / 2, t1, 1);
      _font.DrawString(x1 + 3, ((y1 + y2) / 2) + _size1[1] / 2 - 1, t1, 1);
      _font.DrawString(x1 + 3, ((y1 + y2) / 2) + _size1[1] / 2 + 1, t1, 1);
      Tao.OpenGl.Gl.glColor3f(1, 1, 1.0f);
      _font.DrawString(x1 + 3, ((y1 + y2) / 2) + _size1[1] / 2, t1, 1);

      // The value box ends 3 pixels inside x2 and is the value's width plus 15 pixels wide.
      // Example: x2 = 300 and a value 20 pixels wide give 262 to 297.
      int _x1 = (x2 - 3) - (15 + _size2[0]);
      int _x2 = x2 - 3;

      // Draws the button with the same span as _x1 and _x2, inset 1 pixel from the entry's top and
      // bottom.
      GameStateMenu.DrawButton3((x2 - 3) - (15 + _size2[0]), (y1 + 1), x2 - 3, (y2 - 1));

      // Black at full alpha starts the value's outline, in the same manner as the label's.
      Tao.OpenGl.Gl.glColor4f(0, 0, 0, 1f);
      // Centres the value in its box. Example: 262 and 297 give a midpoint of 279 after integer
      // division, so a 20-pixel value starts at 269.
      _font.DrawString((_x1 + _x2) / 2 - _size2[0] / 2 - 1, ((y1 + y2) / 2) + _size2[1] / 2, t2, 1);
      _font.DrawString((_x1 + _x2) / 2 - _size2[0] / 2 + 1, ((y1 + y2) / 2) + _size2[1] / 2, t2, 1);
      _font.DrawString((_x1 + _x2) / 2 - _size2[0] / 2, ((y1 + y2) / 2) + _size2[1] / 2 - 1, t2, 1);
      _font.DrawString((_x1 + _x2) / 2 - _size2[0] / 2, ((y1 + y2) / 2) + _size2[1] / 2 + 1, t2, 1);
      Tao.OpenGl.Gl.glColor3f(1, 1, 1.0f);
      _font.DrawString((_x1 + _x2) / 2 - _size2[0] / 2, ((y1 + y2) / 2) + _size2[1] / 2, t2, 1);
    }
  }
}
