/*
 * Shows a short notice as a textured box that spins and grows to 200 pixels, then spins back and
 * shrinks. A bar of menu icons sits along the bottom of the screen while the notice is shown.
 * While it is up, it keeps the ball, stumps, umpires, bowler and wicket keeper updating and
 * records a replay frame for every actor. The state removes itself when the player clicks, after
 * 4000 ms, once the box has shrunk to nothing, or at once in quick simulation.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Resources.Textures;
using Tao.OpenGl;
using Tao.Sdl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	public class GameStateNotify : GameState
	{
		/// <summary>
		/// Time in SDL milliseconds when the notice was created. All timing is measured from it.
		/// </summary>
		private int start = -1;

		private string texture;

		/// <summary>
		/// Rotation and growth rate per millisecond. It ramps up every frame while below .25.
		/// </summary>
		private float spd = 0.01f;

		/// <summary>
		/// On-screen width and height of the box in pixels, kept between 0 and 200.
		/// </summary>
		private float size = 32;

		/// <summary>
		/// True while the box grows and spins forward. It becomes false 3000 ms after start.
		/// </summary>
		private bool dir = true;

		private Camera2D temp = new Camera2D();

		/// <summary>
		/// Shared by every notice and built only once. Each new notice swaps in its own texture.
		/// </summary>
		private static IsoModel notifyModel;

		private Vector3D light = new Vector3D();

		/// <summary>
		/// Holds the light object itself, so the position set in ProcessVisual reaches the renderer
		/// through this list.
		/// </summary>
		private List<Vector3D> lightList = new List<Vector3D>();

		private List<MenuOption> option = new List<MenuOption>();

		public GameStateNotify(string _texture)
		{
			// CreateMenu reads parent, so the menu is built on the first ProcessInput rather than
			// here.
			ao = true;

			lightList.Add(light);
			start = Sdl.SDL_GetTicks();
			texture = _texture;

			if (notifyModel == null)
			{
				notifyModel = new IsoModel();
				notifyModel.Texture = TextureManager.Instance.GetTexture(@".\textures\power_indicator.bmp");
				// Six quads make a cube from -1 to 1. Only the z = +1 face gets real texture
				// coordinates; the other faces map to a single texel.
				notifyModel.AddQuad(1e-06f, new Vector3D(-1, -1, 1), new Vector3D(1, -1, 1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1), 6);
				notifyModel.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(-1, 1, -1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 6);
				notifyModel.AddQuad(1e-06f, new Vector3D(-1, 1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(-1, 1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 6);
				notifyModel.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(1, -1, -1), new Vector3D(1, -1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 6);
				notifyModel.AddQuad(1e-06f, new Vector3D(-1, -1, -1), new Vector3D(-1, 1, -1), new Vector3D(-1, 1, 1), new Vector3D(-1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 6);
				notifyModel.AddQuad(1e-06f, new Vector3D(1, -1, -1), new Vector3D(1, 1, -1), new Vector3D(1, 1, 1), new Vector3D(1, -1, 1), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), new Vector2D(0, 0), 6);
				notifyModel = notifyModel.Triangulate(1e-06f);

				notifyModel.Normalize();
				notifyModel.Center(null);
				notifyModel.Discize(1e-06f, 1);
				notifyModel.Normalize();
				notifyModel.Scaling = new Vector3D(200, 200, 32);

				notifyModel.GetCenter();
				notifyModel.GetDimensions();
			}

			// Because the model is shared, the texture and the starting rotation must be reset for
			// every notice.
			notifyModel.Texture = TextureManager.Instance.GetTexture(texture);
			notifyModel.Rotation.Y = 0;
		}

		/// <summary>
		/// Builds the icon bar only when the game is not in practice mode; otherwise the list stays
		/// empty. The rectangles given to the constructors are placeholders, and the loop below
		/// lays them out again.
		/// </summary>
		private void CreateMenu()
		{
			option = new List<MenuOption>();

			if (parent.IsPracticing == GameInstance.PracticeMode.None)
			{
				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 200, true, "gui", "gui", "stats", (parent.ViewCommentary ? "Hide commentary" : "Show commentary")));
				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 5, true, "gui", "gui", (parent.QuickSim ? "action" : "simulate"), (parent.QuickSim ? "Play game" : "Simulate inning")));

				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S1", 100, true));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S5", 101, true));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "S10", 102, true));
				option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, "W", 110, true));

				option.Add(new MenuOptionImageOver(OptionsManager.Instance.Width / 2 - 15, 0, OptionsManager.Instance.Width / 2 + 15, 30, 6, true, "gui", "gui", "stats", "Go to statistics menu"));

				option.Add(new MenuOptionImageOver(OpenGL.Width / 2 - 15, 5, OpenGL.Width / 2 + 15, 35, 0, true, "gui", "gui", "menu", "Go to menu"));

				// Eight icons, 30 wide on a 35-pixel pitch, span 7 × 35 + 30 = 275 pixels. The row
				// starts at Width / 2 − 137 and sits on the bottom edge; with a height of 600,
				// each icon runs from y 569 to 599.
				int count = (option.Count - 1) * 35 + 30;
				int x = OpenGL.Width / 2 - count / 2;

				for (int i = 0; i < option.Count; ++i)
				{
					int h = option[i].y2 - option[i].y1;
					option[i].y1 = OpenGL.Height - 1 - h;
					option[i].x1 = x;
					option[i].y2 = option[i].y1 + h;
					option[i].x2 = x + 30;
					x += 35;
				}
			}
		}

		public override void ProcessInput(float ms)
		{
			if (ao)
			{
				ao = false;
				CreateMenu();
			}

			if (Sdl.SDL_GetTicks() - start > 3000)
			{
				dir = false;
			}

			if (SDL.LeftButton || Sdl.SDL_GetTicks() - start > 4000 || (!dir && size <= 0) || parent.QuickSim)
			{
				// Waits until the button is released, so one held press is used up here before the
				// state is removed.
				while (SDL.LeftButton)
				{
					SDL.Update();
				}

				parent.RemoveState();
			}

			// The check comes before the step, so spd can pass .25. For example, .245 + .01 × 16
			// gives .405.
			if (spd < .25f)
			{
				spd += .01f * ms;
			}

			if (dir)
			{
				notifyModel.Rotation.Y = Math.Min(notifyModel.Rotation.Y + (ms * spd), (float)(Math.PI * 2));
				// At spd .25 and a 16 ms frame, the box grows 128 pixels, so it reaches the 200
				// cap within a few frames.
				size = Math.Min(200, size + (spd * ms * 32));
			}
			else
			{
				notifyModel.Rotation.Y = Math.Max(notifyModel.Rotation.Y - (ms * spd), 0);
				// When size reaches 0 while shrinking, the dismissal test above removes the state
				// on the next call.
				size = Math.Max(0, size - (spd * ms * 32));
			}
		}

		/// <summary>
		/// Adds the camera offset and wait time only when GameObjectReplay.DoUpdate is set, but
		/// adds a replay frame for each actor on every call. Batsmen and fielders are recorded here
		/// even though ProcessVisual does not update them.
		/// </summary>
		public void UpdateReplays()
		{
			if (GameObjectReplay.DoUpdate)
			{
				parent.Offset.Add(new Vector2D(parent.Camera.Offset.X, parent.Camera.Offset.Y));
				parent.WaitTimes.Add(parent.waitTime);
			}

			Ball.Instance.AddReplay();
			parent.Stumps[0].AddReplay();
			parent.Stumps[1].AddReplay();
			parent.Bowler.AddReplay();
			parent.WicketKeeper.AddReplay();
			parent.Batsman[0].AddReplay();
			parent.Batsman[1].AddReplay();
			parent.Umpires[0].AddReplay();
			parent.Umpires[1].AddReplay();

			for (int i = 0; i < parent.Fielders; ++i)
			{
				parent.Fielder[i].AddReplay();
			}
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			// Quick simulation draws nothing, and ProcessInput removes the state in the same
			// frame.
			if (parent.QuickSim)
			{
				return;
			}

			notifyModel.Scaling.X = size;
			notifyModel.Scaling.Y = size;
			// The depth never drops below 8, so the box keeps some thickness while small.
			notifyModel.Scaling.Z = Math.Max(8, size / 8);

			if (notifyModel.Rotation.Y >= Math.PI * 2)
			{
				notifyModel.Rotation.Y = (float)(Math.PI * 2);
			}

			light.X = OpenGL.Width * .55f;
			light.Y = OpenGL.Height * .45f;
			light.Z = -50;
			light.W = 1500;

			Ball.Instance.Update(false, ms, 1, PlayerDescription.HandType.Left, parent.Batsman[0].Position, false, false, 0, parent.Mode);
			parent.Stumps[0].Update(ms, false);
			parent.Stumps[1].Update(ms, false);
			parent.Umpires[0].Update(ms, false);
			parent.Umpires[1].Update(ms, false);
			parent.Bowler.Update(ms, false);
			parent.WicketKeeper.Update(ms, false);
			UpdateReplays();

			// Only the depth buffer is cleared, so the box draws over the scene without erasing
			// it.
			Gl.glClear(Tao.OpenGl.Gl.GL_DEPTH_BUFFER_BIT);

			// Subtracting half the size keeps the box centred while it grows and shrinks.
			notifyModel.Render(OpenGL.Width / 2 - size / 2, OpenGL.Height / 2 - size / 2, 0, temp, ms, lightList, IsoModel.defaultLightColour, false);

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(-1, ms);
			}

			// Resets the colour to white so the cursor sprite is drawn untinted.
			Gl.glColor3f(1, 1, 1);

			Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
