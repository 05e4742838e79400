/*
 * Shows a full-screen overlay of the current pitch's weather and surface conditions, and closes on
 * the next key press or mouse click. ProcessVisual draws a left panel of four weather icons with
 * their values and a right panel of four clamped 0–100 bars read from the parent's
 * PitchDescription. ProcessInput waits for the input to be released, fades out and pops this state
 * from the parent. The public faded flag makes the first drawn frame start a fade-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using Cricket.Main.GameObject;
using Utility;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateConditions : GameStateMenu
	{
		private List<MenuSlider> list = new List<MenuSlider>();
		public bool faded = true;



		public GameStateConditions()
		{
			ao = true;
		}

		/// <summary>
		/// The state closes only on a fresh press or click, not while a key or button is merely
		/// held.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			if (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseClicked)
			{

				// Pumps SDL until every key and mouse button is released, so the same press is not
				// seen again by the state underneath once this one is removed.
				while (global::Utility.Input.SDL.KeyPressed || global::Utility.Input.SDL.MouseDown)
				{
					global::Utility.Input.SDL.Update();
				}

				// The fade-out runs before RemoveState, so it plays while this screen is still the
				// top state.
				ModalRenderFadeOut(120f);
				parent.RemoveState();
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// When another state type sits on top of the parent's stack, only the loader is
			// advanced and nothing of this screen is drawn.
			if (parent.State.Count > 0)
			{
				if (parent.State.Peek().GetType() != typeof(GameStateConditions))
				{
					Game.UpdateLoader(ms, true, 500, true);
					return;
				}
			}

			// With quick simulation on, nothing is drawn, and the fade-in below is never
			// triggered.
			if (GameObject.OptionsManager.Instance.QuickSimulation)
				return;

			// Paints a white background, centres the 833x644 logo on it, then covers the whole
			// screen with Game.black as a backdrop.
			global::Utility.Graphics.OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1, 1, 1);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - (833 / 2), OpenGL.Height / 2 - (644 / 2), 833, 644);
			global::Utility.Graphics.OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);
			Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\headerfont.png");
			Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			// measure[1] is the height of the header font, and later text uses half of it as a
			// vertical offset to centre labels in their rows.
			int[] measure = f.MeasureString("CONDITIONS");
			DrawHeader("CONDITIONS - " + Pitch.Instance.Description.Name);
			global::Utility.Graphics.OpenGL.DrawButton(20, 50, OpenGL.Width / 2 - 10, OpenGL.Height - 30, c);
			global::Utility.Graphics.OpenGL.DrawButton(OpenGL.Width / 2 + 10, 50, OpenGL.Width - 20, OpenGL.Height - 30, c);


			// Moves everything drawn below down by 25 units; this is undone by the matching
			// translate at the end of the method.
			Gl.glTranslated(0, 25, 0);
			// Uses the width of the wind text to size the left column, so the column is centred
			// around the icon plus that label.
			int[] measshow = f.MeasureString(((int)(Pitch.Instance.Description.Wind.Length() * 10)).ToString() + "kph");
			int height = 0;
			// width is the widest of the four weather icons, so every icon box and value label
			// lines up in one column.
			int width = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Width;
			width = Math.Max(width, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Width);
			width = Math.Max(width, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Width);
			width = Math.Max(width, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Width);

			int height1 = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Height;
			height1 = Math.Max(height1, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Height);
			height1 = Math.Max(height1, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Height);
			height1 = Math.Max(height1, (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Height);

			int height2 = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_temp").Sprites["weather_temp"].Animations["base"].Frames[0].Height;
			int height3 = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").Sprites["weather_cloud"].Animations["base"].Frames[0].Height;
			int height4 = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_rain").Sprites["weather_rain"].Animations["base"].Frames[0].Height;
			int height5 = (int)Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_wind").Sprites["weather_wind"].Animations["base"].Frames[0].Height;

			int theWidth = width + 20 + measshow[0];
			// The block is four rows of the tallest icon with 20-pixel gaps between them, e.g.
			// icons 64 high give (84)*3+64 = 316, and it is centred vertically.
			height = (height1 + 20) * 3 + height1;
			int startY = OpenGL.Height / 2 - height / 2;
			int startX = OpenGL.Width / 4 - theWidth / 2;

			//temperature
			DrawButton(startX, startY, startX + width + 10, startY + height2 + 10);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_temp").BlitSprite2D("weather_temp", "base", 0, startX + 5, startY + 5);
			GameState.DrawOutline(startX + width + 20, startY + height2 / 2 + measure[1] / 2, ((int)Pitch.Instance.Description.Temperature).ToString() + "C", Colour.White, f);

			startY += 20 + height2;
			DrawButton(startX, startY, startX + width + 10, startY + height3 + 10);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_cloud").BlitSprite2D("weather_cloud", "base", 0, startX + 5, startY + 5);
			// A missing Cloud object shows as 0%; otherwise cover is scaled by 100, so 0.35 shows
			// "35%".
			GameState.DrawOutline(startX + width + 20, startY + height3 / 2 + measure[1] / 2, ((parent.Cloud != null) ? ((int)(parent.Cloud.CloudCover * 100)) : 0).ToString() + "%", Colour.White, f);

			// The wind row is drawn third and uses height5, while the rain row after it uses
			// height4.
			startY += 20 + height3;
			DrawButton(startX, startY, startX + width + 10, startY + height5 + 10);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_wind").BlitSprite2D("weather_wind", "base", 0, startX + 5, startY + 5);
			// Wind speed is the vector length times 10, truncated, so a length of 1.57 shows
			// "15kph".
			GameState.DrawOutline(startX + width + 20, startY + height5 / 2 + measure[1] / 2, ((int)(Pitch.Instance.Description.Wind.Length() * 10)).ToString() + "kph", Colour.White, f);

			startY += 20 + height5;
			DrawButton(startX, startY, startX + width + 10, startY + height4 + 10);
			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("weather_rain").BlitSprite2D("weather_rain", "base", 0, startX + 5, startY + 5);
			// The rain icon's row shows the Humidity value as a percentage.
			GameState.DrawOutline(startX + width + 20, startY + height4 / 2 + measure[1] / 2, ((int)Pitch.Instance.Description.Humidity).ToString() + "%", Colour.White, f);




			// The right panel has a fixed 460 height and spans the right half less margins,
			// centred on three quarters of the screen width.
			height = 460;
			theWidth = OpenGL.Width / 2 - 60;
			startY = OpenGL.Height / 2 - height / 2;
			startX = OpenGL.Width * 3 / 4 - theWidth / 2 - 5;

			startY -= 20;
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString("BOUNCE")[0] / 2, startY + 20 + measure[1] / 2, "BOUNCE", Colour.White, f);
			startY += 60;
			// Each pitch value is clamped to 0.8–1.2 and mapped to 0–1, e.g. 1.0 gives 0.5 and
			// shows "50", and 1.3 clamps to 1.2 and shows "100".
			float theAmount = parent.PitchDescription.Bounce;
			if (theAmount < 0.8f)
				theAmount = 0.8f;
			if (theAmount > 1.2f)
				theAmount = 1.2f;
			float f2 = ((theAmount - 0.8f) / 0.4f);
			OpenGL.DrawButton(startX, startY, startX + theWidth, startY + 40, Game.normal);
			// The inner fill is only drawn when it would be wider than 9 pixels, so very small
			// values show an empty bar with just the number.
			if (f2 * (theWidth - 10) > 9)
				DrawButton(startX + 5, startY + 5, startX + 5 + (int)(f2 * (theWidth - 10)), startY + 35);
			string te = ((int)(f2 * 100)).ToString();
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString(te)[0] / 2, startY + 20 + measure[1] / 2, te, Colour.White, f);

			// Each metric takes 120 pixels: 60 for its label and 60 for its bar, repeated for
			// seam, swing and spin.
			startY += 60;
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString("SEAM")[0] / 2, startY + 20 + measure[1] / 2, "SEAM", Colour.White, f);
			startY += 60;
			theAmount = parent.PitchDescription.Seam;
			if (theAmount < 0.8f)
				theAmount = 0.8f;
			if (theAmount > 1.2f)
				theAmount = 1.2f;
			f2 = ((theAmount - 0.8f) / 0.4f);
			OpenGL.DrawButton(startX, startY, startX + theWidth, startY + 40, Game.normal);
			if (f2 * (theWidth - 10) > 9)
				DrawButton(startX + 5, startY + 5, startX + 5 + (int)(f2 * (theWidth - 10)), startY + 35);
			te = ((int)(f2 * 100)).ToString();
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString(te)[0] / 2, startY + 20 + measure[1] / 2, te, Colour.White, f);

			startY += 60;
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString("SWING")[0] / 2, startY + 20 + measure[1] / 2, "SWING", Colour.White, f);
			startY += 60;
			// Swing uses the same clamp, scaling and bar layout as bounce and seam.
			theAmount = parent.PitchDescription.Swing;
			if (theAmount < 0.8f)
				theAmount = 0.8f;
			if (theAmount > 1.2f)
				theAmount = 1.2f;
			f2 = ((theAmount - 0.8f) / 0.4f);
			OpenGL.DrawButton(startX, startY, startX + theWidth, startY + 40, Game.normal);
			if (f2 * (theWidth - 10) > 9)
				DrawButton(startX + 5, startY + 5, startX + 5 + (int)(f2 * (theWidth - 10)), startY + 35);
			te = ((int)(f2 * 100)).ToString();
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString(te)[0] / 2, startY + 20 + measure[1] / 2, te, Colour.White, f);

			startY += 60;
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString("SPIN")[0] / 2, startY + 20 + measure[1] / 2, "SPIN", Colour.White, f);
			startY += 60;
			// Spin uses the same clamp, scaling and bar layout as the other three metrics.
			theAmount = parent.PitchDescription.Spin;
			if (theAmount < 0.8f)
				theAmount = 0.8f;
			if (theAmount > 1.2f)
				theAmount = 1.2f;
			f2 = ((theAmount - 0.8f) / 0.4f);
			OpenGL.DrawButton(startX, startY, startX + theWidth, startY + 40, Game.normal);
			if (f2 * (theWidth - 10) > 9)
				DrawButton(startX + 5, startY + 5, startX + 5 + (int)(f2 * (theWidth - 10)), startY + 35);
			te = ((int)(f2 * 100)).ToString();
			GameState.DrawOutline(startX + theWidth / 2 - f.MeasureString(te)[0] / 2, startY + 20 + measure[1] / 2, te, Colour.White, f);

			startY += 60;
			Gl.glTranslated(0, -25, 0);
			// faded starts true, so the fade-in runs once after the first full draw; faded is then
			// cleared so later frames skip it.
			if (faded == true)
			{
				faded = false;
				ModalRenderFadeIn(120f);
			}

		}
	}
}
