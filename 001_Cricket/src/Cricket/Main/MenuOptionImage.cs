/*
 * Draws one image menu button as a stretched frame built from the "gui" sprite sheet, with a
 * second "select" frame faded over it, then centres a chosen sprite image on top. The constructor
 * stores the rectangle, position index, disabled flag and the sheet, sprite and animation names,
 * and SetBounds can move the rectangle later. Each Draw call advances the highlight alpha by the
 * elapsed milliseconds, so the fade only progresses while Draw is called every frame with the
 * currently selected index.
 */
using Tao.OpenGl;
using Utility.Graphics;
using Resources;
using Resources.Sprites;
using Resources.Fonts;

namespace Cricket.Main
{
	public class MenuOptionImage : MenuOption
	{
		/// <summary>
		/// Sheet, sprite and animation names of the centred image; only frame 0 of that animation
		/// is ever drawn.
		/// </summary>
		string sheet;
		string sprite;
		string animation;
		bool fix;
		bool selected;

		/// <summary>
		/// Set when the button is disabled: drawn at half brightness, no highlight, no clicks.
		/// </summary>
		bool draw
		{
			get { return this.disabled; }
			set { this.disabled = value; }
		}

		/// <summary>
		/// _idx is compared against the index passed to Draw to decide whether this button fades
		/// its highlight in; _d goes through draw to the disabled flag.
		/// </summary>
		public MenuOptionImage(int _x1, int _y1, int _x2, int _y2, int _idx, bool _d, string _sheet, string _sprite, string _animation)
		{
			draw = _d;
			selected = false;
			fix = true;
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
			idx = _idx;

			sheet = _sheet;
			sprite = _sprite;
			animation = _animation;
		}

		/// <summary>
		/// Only replaces the rectangle; Draw recomputes every piece from x1, y1, x2 and y2 on each
		/// call, so the new bounds show on the next frame.
		/// </summary>
		public void SetBounds(int _x1, int _y1, int _x2, int _y2)
		{
			x1 = _x1;
			y1 = _y1;
			x2 = _x2;
			y2 = _y2;
		}

		/// <summary>
		/// index is the currently selected option and ms the frame time in milliseconds, which
		/// scales the fade step.
		/// </summary>
		public override void Draw(int index, float ms)
		{
			// Prefixes of animation names in the "gui" sprite: each frame piece is looked up as
			// prefix plus a suffix such as "_topleft" or "_middle".
			string state = "normal";
			string state2 = "select";

			// A disabled button snaps alpha to zero, so the highlight never shows and starts from
			// nothing once the button is enabled again.
			if (draw)
				alpha = 0.0f;
			else if (idx == index)
			{
				// Fades at 0.025 per millisecond and clamps at 1: at 16 ms per frame alpha goes
				// 0.4, 0.8, then 1.0, so a full fade takes about 40 ms. Fading out below mirrors
				// this and clamps at 0.
				alpha += ms * 0.025f;

				if (alpha > 1.0f)
					alpha = 1.0f;
			}
			else
			{
				alpha -= ms * 0.025f;

				if (alpha < 0.0f)
					alpha = 0.0f;
			}

			// The grey stays the current GL colour for every frame piece below until the reset to
			// white.
			if (draw)
				Gl.glColor3f(0.5f, 0.5f, 0.5f);

			// Corner widths inset the top and bottom edges; the bottom pieces are placed using the
			// top-right piece's height, and the left, right and middle pieces use the top-right
			// size for both insets.
			float rightWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width;
			float leftWidth = SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topleft"].Frames[0].Width;

			// Corners are drawn at native size, edges stretched along one axis and the middle
			// stretched to fill: for x1=0, x2=200 with 10-pixel corners the top edge starts at
			// x=10 and is scaled to 180 wide.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_topleft", 0, x1, y1);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_topright", 0, x2 - rightWidth, y1);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", state + "_bottomright", 0, x2 - rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", state + "_top", 0, x1 + leftWidth, y1, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_top"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", state + "_bottom", 0, x1 + rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_bottom"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", state + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", state + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSpriteScale2D("gui", state + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state + "_topright"].Frames[0].Height);

			// The same frame is drawn again from the "select" pieces at the current alpha, so at
			// alpha 0 only the normal frame shows and at 1 the select frame fully covers it.
			// Horizontal insets reuse the normal pieces' leftWidth and rightWidth.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_topleft", 0, x1, y1, alpha);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_topright", 0, x2 - rightWidth, y1, alpha);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_bottomleft", 0, x1, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlpha2("gui", state2 + "_bottomright", 0, x2 - rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", state2 + "_top", 0, x1 + leftWidth, y1, alpha, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_top"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", state2 + "_bottom", 0, x1 + rightWidth, y2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha, x2 - x1 - leftWidth - rightWidth, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_bottom"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", state2 + "_middle", 0, x1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha, x2 - x1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", state2 + "_left", 0, x1, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2DAlphaScale2("gui", state2 + "_right", 0, x2 - SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width, y1 + SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height, alpha, SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Width, y2 - y1 - 2 * SpritesheetManager.Instance.GetSpriteSheet("gui").Sprites["gui"].Animations[state2 + "_topright"].Frames[0].Height);

			// Returns the GL colour to white so the grey tint does not carry into the drawing that
			// follows.
			Gl.glColor3f(1, 1, 1);

			// The size is cast to int so the centring below uses integer division.
			int w = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].Frames[0].Width;
			int h = (int)SpritesheetManager.Instance.GetSpriteSheet(sheet).Sprites[sprite].Animations[animation].Frames[0].Height;

			// Centred on the rectangle: x1=100, x2=300 and w=64 give x = 200 - 32 = 168.
			SpritesheetManager.Instance.GetSpriteSheet(sheet).BlitSprite2D(sprite, animation, 0, (x1 + x2) / 2 - w / 2, (y1 + y2) / 2 - h / 2);
		}
	}
}
