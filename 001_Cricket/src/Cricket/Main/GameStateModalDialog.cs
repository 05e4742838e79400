using System;
using System.Collections.Generic;

using Tao.OpenGl;
using Tao.Sdl;

using Resources.Fonts;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main
{
	/// <summary>
	/// Blocking message box. Show() runs its own draw and input loop, without going through the
	/// state stack, until YES/NO (yesNo) or OK is chosen with the mouse, Enter or Escape, and
	/// returns true for YES or OK.
	/// </summary>
	public class GameStateModalDialog : GameStateMenu
	{
		string title;
		string text;
		bool yesNo;

		List<MenuOption> option = new List<MenuOption>();
		List<string> lines = new List<string>();

		Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.5f);
		Colour normal = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

		bool closed;
		bool result;

		/// <summary>Widest a line of the message may be, in pixels.</summary>
		const int MAX_LINE = 600;

		public GameStateModalDialog(string title, string text, bool yesNo) : base()
		{
			this.title = title;
			this.text = text == null ? "" : text;
			this.yesNo = yesNo;

			block = true;

			WrapText();
			CreateMenu();
		}

		/// <summary>Breaks the message into lines no wider than MAX_LINE, at spaces.</summary>
		private void WrapText()
		{
			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
			lines.Clear();
			string line = "";
			foreach (string word in text.Split(' '))
			{
				string next = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && f.MeasureString(next)[0] > MAX_LINE)
				{
					lines.Add(line);
					line = word;
				}
				else
					line = next;
			}
			lines.Add(line);
		}

		private int LineHeight
		{
			get { return FontManager.Instance.GetFont(@".\textures\font_default.png").MeasureString("A")[1] + 6; }
		}

		private void CreateMenu()
		{
			option = new List<MenuOption>();

			int j = OpenGL.Height / 2 + (lines.Count * LineHeight) / 2 + 30;
			if (yesNo)
			{
				int i = OpenGL.Width / 2 - 202;
				option.Add(new MenuOption(i, j, i + 200, j + 30, "YES", 0, false));
				i += 205;
				option.Add(new MenuOption(i, j, i + 200, j + 30, "NO", 1, false));
			}
			else
			{
				int i = OpenGL.Width / 2 - 100;
				option.Add(new MenuOption(i, j, i + 200, j + 30, "OK", 0, false));
			}
		}

		/// <summary>
		/// Draws and polls the dialog until it is answered; true means YES (or OK).
		/// </summary>
		public bool Show()
		{
			closed = false;
			result = false;

			// A click or key still held from whatever opened the dialog must not answer it.
			while (SDL.LeftButton || SDL.Key(Sdl.SDLK_RETURN) || SDL.Key(Sdl.SDLK_ESCAPE))
			{
				SDL.Update();
				System.Windows.Forms.Application.DoEvents();
			}

			// The caller may be in the middle of a 3D frame; draw in 2D and restore after.
			Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
			Gl.glDisable(Gl.GL_LIGHTING);
			Gl.glDisable(Gl.GL_FOG);
			OpenGL.Init2D();
			while (!closed)
			{
				ProcessInput(1);
				ProcessVisual(1, 1);
				OpenGL.Update();
				SDL.Update();
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(16);
			}
			OpenGL.Stop2D();
			Gl.glPopAttrib();
			return result;
		}

		private void Close(bool answer)
		{
			result = answer;
			closed = true;
			while (SDL.LeftButton || SDL.Key(Sdl.SDLK_RETURN) || SDL.Key(Sdl.SDLK_ESCAPE))
				SDL.Update();
		}

		public override void ProcessInput(float ms)
		{
			idx = -1;
			for (int i = 0; i < option.Count; i++)
			{
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
					idx = option[i].Index;
			}

			if (SDL.LeftButton && idx != -1)
				Close(idx == 0);
			else if (SDL.Key(Sdl.SDLK_RETURN))
				Close(true);
			else if (SDL.Key(Sdl.SDLK_ESCAPE))
				Close(!yesNo);
		}

		public override void ProcessVisual(float ms, float ms2)
		{
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 833 / 2, OpenGL.Height / 2 - 644 / 2, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			OpenGL.DrawBox(0, 0, (float)OpenGL.Width, (float)OpenGL.Height, black);

			Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");

			if (!string.IsNullOrEmpty(title))
				DrawHeader(title);

			int w = 0;
			foreach (string l in lines)
				w = Math.Max(w, f.MeasureString(l)[0]);
			int lh = LineHeight;
			int top = OpenGL.Height / 2 - (lines.Count * lh) / 2;

			OpenGL.DrawButton(OpenGL.Width / 2 - w / 2 - 15, top - 15, OpenGL.Width / 2 + w / 2 + 15, top + lines.Count * lh + 15, normal);
			for (int i = 0; i < lines.Count; i++)
			{
				int[] d = f.MeasureString(lines[i]);
				GameState.DrawOutline(OpenGL.Width / 2 - d[0] / 2, top + i * lh + lh / 2 + d[1] / 2, lines[i], Colour.White, f);
			}

			for (int i = 0; i < option.Count; i++)
				option[i].Draw(idx, ms);

			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
