/*
 * Shows a scrollable list of the player's Facebook friends, lets the player tick some, and sends
 * each ticked friend a challenge carrying the compressed saved game. The constructor sets ao so
 * that the first CreateMenu loads friendIds; later CreateMenu calls only rebuild the visible rows
 * from start, selected and the row count that fits the screen. ProcessInput toggles rows and
 * handles the up, down, send and cancel options. Sending runs one worker thread per friend while
 * the UI thread waits on running, then posts one wall message. ProcessVisual draws the screen,
 * keeps start in step with the track bar, and shows the error overlay while error is nonzero.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.Server;

using Resources.Fonts;
using Resources.Sprites;
using Tao.Sdl;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

namespace Cricket.Main {
	public class GameStatePostFBChallenge : GameStateMenu {

		/// <summary>
		/// Keys are "last, first" display names sorted alphabetically; values are friend ids. Two
		/// friends with the same full name each keep a row; the later one's key gets trailing
		/// spaces, which are trimmed off the name that is sent.
		/// </summary>
		private SortedDictionary<string, long> friendIds = new SortedDictionary<string, long>();
		private IList<long> friends;
		/// <summary>
		/// Index in friendIds order of the first visible row; the down option caps it so the last
		/// page is still full.
		/// </summary>
		private int start;

		private List<MenuOption> option = new List<MenuOption>();
		private List<MenuList> list = new List<MenuList>();
		/// <summary>
		/// Row under the mouse in list, or -1; rows whose text starts with "&lt;" are never picked.
		/// </summary>
		private int lidx;

		private int pages = -1;

		/// <summary>
		/// 0 means no error; 1 shows the "Could not connect" overlay, and the next left click
		/// leaves this state.
		/// </summary>
		private int error = 0;

		private CricketHeroesWebService service = new CricketHeroesWebService ();

		/// <summary>
		/// Holds friendIds keys exactly, trailing spaces included, so CreateMenu can re-mark rows
		/// after paging.
		/// </summary>
		private List<string> selected;

		private MenuTrackBar bar;

		private Colour black = new Colour (0.0f, 0.0f, 0.0f, 0.25f);

		private int page;

		/// <summary>
		/// Set by the UI thread before each worker starts and cleared by the worker; the send loop
		/// spins on it.
		/// </summary>
		private bool running = false;
		/// <summary>
		/// Arguments for the worker: the player's name, the friend's "first last" name and the
		/// escaped game data.
		/// </summary>
		private object[] param;

		public GameStatePostFBChallenge() {
			selected = new List<string> ();
			ao = true;

			CreateMenu ();
		}

		private void ThreadPostChallenge() {
			// Runs on a worker thread. The UI loop spins until running is cleared here; if
			// PostChallenge throws, the error overlay is raised and running is still cleared.
			try {
				service.PostChallenge (param [0].ToString (), param [1].ToString (), param [2].ToString ());
			} catch(Exception) {
				error = 1;
			} finally {
				running = false;
			}
		}

		public override void ProcessInput(float ms) {
			// While the error overlay is up, all other input is ignored.
			if (error != 0) {
				if (SDL.LeftButton) {
					error = 0;
					parent.RemoveState ();
				}

				return;
			}

			if(error == 0) {
				aq = -1;
				for(int a = 0; a < option.Count; a++) {
					if(option[a].MouseOver(SDL.MouseX, SDL.MouseY)) {
						aq = option[a].Index;

						break;
					}
				}

				lidx = -1;
				for(int b = 0; b < list.Count; b++) {
					if(list[b].MouseOver(SDL.MouseX, SDL.MouseY) && !list[b].Text.StartsWith("<")) {
						lidx = b;

						break;
					}
				}
			}


			if(SDL.LeftButton && lidx != -1 && error == 0) {
				while(SDL.LeftButton) SDL.Update();

				string name = list[lidx].Text;
				if(!name.StartsWith("<")) {
					list[lidx].Selected = !list[lidx].Selected;

					if(list[lidx].Selected) {
						if(!selected.Contains(name)) {
							selected.Add(name);
						}
					} else {
						if(selected.Contains(name))  {
							selected.Remove(name);
						}
					}

					// The menu is rebuilt so the SEND option and the row marks follow the new
					// selection.
					CreateMenu ();

					return;
				}
			} else if(SDL.MouseClicked && SDL.LeftButton && aq != -1 && error == 0) {
				while(SDL.LeftButton) SDL.Update();

				switch(aq) {
				case 0:
					if(start > 0) {
						start--;

						bar.SetValue (start);

						CreateMenu ();
					}
					break;
				case 1:
					Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
					int[] size = font.MeasureString("P");
					// Rows that fit between the header and the buttons; e.g. height 600 and a
					// glyph 16 high give (600 - 108) / 26 = 18 rows.
					int n = (OpenGL.Height - 58 - 50) / (size[1] + 10);

					// With 25 friends and 18 rows, start stops at 7, so rows 7 to 24 are shown.
					if(start + n < friendIds.Count) {
						start++;

						bar.SetValue (start);

						CreateMenu ();
					}
					break;
				case 2:
					try {
						List<long> fbids = new List<long>();

						string me = "";
						try {
							me = Social.GetUser().last_name + ", " + Social.GetUser().first_name;
						}
						catch(Exception ex) {
							// If the user's name cannot be read, nothing is sent and the menu
							// stays open.
							error = 0;
							break;
						}

						// Any old tmp.dat is removed first, so the file read back holds only this
						// save.
						if(System.IO.File.Exists("tmp.dat")) {
							System.IO.File.Delete("tmp.dat");
						}
						parent.SaveGame("tmp.dat");

						var reader = new System.IO.StreamReader("tmp.dat");

						string data = Client.Compress(reader.ReadToEnd());
						// Doubles each single quote in the compressed text before it is sent.
						data = data.Replace("'", "''");

						reader.Close();

						if(System.IO.File.Exists("tmp.dat")) {
							System.IO.File.Delete("tmp.dat");
						}

						for(int a = 0; a < selected.Count; a++) {
							fbids.Add(friendIds[selected[a]]);

							// "Smith, John" splits into "Smith" and " John" and becomes "John
							// Smith"; trailing spaces added for duplicate names are trimmed away.
							string[] tok = selected[a].Split(new char[] { ',' });
							string send = tok[1].Trim() + " " + tok[0].Trim();

							try {
								param = new object[] { me, send, data };
								running = true;
								System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadPostChallenge));
								thread.Start();

								OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

								string s = "Contacting server...";
								Colour dark = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
								Font fo = FontManager.Instance.GetFont(@".\textures\font_default.png");
								int[] si = fo.MeasureString(s);
								OpenGL.DrawButton(50, OpenGL.Height/2 - 25, OpenGL.Width - 50, OpenGL.Height/2 + 25, dark);
								Gl.glColor3f(1f, 1f, 1f);
								fo.DrawString(OpenGL.Width/2 - si[0]/2, OpenGL.Height/2 + si[1]/2, s, 0);
								OpenGL.Update();

								// The handler blocks here, pumping window messages, so challenges
								// go out one friend at a time.
								while(running) {
									System.Windows.Forms.Application.DoEvents();
								}

								// A failed post stops the remaining friends and skips the wall
								// post; the overlay appears on the next frame.
								if(error != 0) {
									return;
								}
							}
							catch(Exception ex) {
								error = 1;
								return;
							}
						}

						// One wall post tags every friend in fbids; Summary is passed the ball
						// count of the over limit, e.g. 20 overs gives 120.
						Social.PostWall(me + " has challenged you to beat his score of " + parent.InningStatistics[0].Runs + " / " + parent.InningStatistics[0].Wickets + " in " + parent.InningStatistics[0].Summary(parent.MaximumOvers * 6) + " overs as " + parent.InningStatistics[0].Team2 + " vs " + parent.InningStatistics[0].Team1 + "!", fbids);
					}
					catch(Exception ex) {
						// Failures here are logged and the error overlay is shown instead of the
						// success message.
						if(GameInstance.VERBOSE) GameInstance.NOPLn(ex.Message);
						error = 1;
						return;
					}

					// This menu is removed before the success message is pushed onto the state
					// stack.
					parent.RemoveState();

					GameState state = new GameStateMessage("FACEBOOK CHALLENGE", "Challenge sent successfully!");
					state.Parent = Parent;
					parent.State.Push(state);

					break;
				case 3:
					parent.RemoveState();
					break;
				}
			} else if(SDL.LeftButton && error != 0) {
				while(SDL.LeftButton) SDL.Update ();
				error = 0;
			}
		}

		public void CreateMenu() {
			option = new List<MenuOption>();
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
			option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));

			int dis = OpenGL.Width/2 - 102;
			option.Add(new MenuOption(dis, OpenGL.Height - 30, dis + 100, OpenGL.Height - 1, "SEND", 2, selected.Count == 0));

			dis += 105;
			option.Add(new MenuOption(dis, OpenGL.Height - 30, dis + 100, OpenGL.Height - 1, "CANCEL", 3, false));

			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			int[] size = font.MeasureString("P");
			int n = (OpenGL.Height - 58 - 50) / (size[1] + 10);

			// The friend list is fetched only on the first build; later rebuilds reuse friendIds.
			if(ao) {
				ao = false;

				SortedDictionary<long, user> f = null;
				try {
					f = Social.GetFriends();
				} catch(Exception ex) {
					// The rows are not rebuilt, and ProcessVisual shows the error overlay.
					error = 1;
					return;
				}

				friendIds = new SortedDictionary<string, long>();
				foreach(long key in f.Keys) {
					string name = f[key].last_name + ", " + f[key].first_name;
					while(friendIds.ContainsKey(name)) name += " ";
					friendIds.Add(name, key);
				}
			}

			list = new List<MenuList>();
			MenuList m;
			
			int k = 0;
			int j = 0;
			foreach(string r in friendIds.Keys) {
				// Only keys with positions start to start + n - 1 get a row; j counts rows from
				// the top, each size[1] + 10 pixels tall with a 2-pixel gap.
				if(k >= start && k < start + n) {
					m = null;

					m = new MenuList(35, 58 + (j * (size[1] + 10)), OpenGL.Width - 60, 58 + ((j + 1) * (size[1] + 10)) - 2, r, j);
					m.Center = false;

					if(selected.Contains(r)) {
						m.Selected = true;
					}

					list.Add(m);
					j++;
				}
				k++;
			} 
		}

		public override void ProcessVisual(float ms, float ms2) {
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width/2 - 416, OpenGL.Height/2 - 322, 833, 644);

			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
			Colour dark = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			String text = "SEND CHALLENGE TO";
			int[] size = font.MeasureString(text);
			OpenGL.DrawButton(OpenGL.Width/2 - size[0]/2 - 10, 1, OpenGL.Width/2 - size[0]/2 + size[0] + 10, 20, dark);
			
			Gl.glColor3f(1.0f, 1.0f, 1.0f);
			font.DrawString(OpenGL.Width/2 - size[0]/2, 18, text, 0);

			GameStateMenu.DrawHeader("SEND CHALLENGE TO");

			OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, dark);

			for(int a = 0; a < option.Count; a++) {
				option[a].Draw(aq, ms);
			}

			// The hovered row is drawn after all the others so that it appears on top.
			int la = -1;
			if(list != null) {
				for(int b = 0; b < list.Count; b++) {
					if(list[b].MouseOver(SDL.MouseX, SDL.MouseY)) {
						la = b;
					} else {
						list[b].Draw();
					}
				}
			}

			if(la != -1) {
				list[la].Draw();
			}

			int[] si = font.MeasureString("P");
			int n = (OpenGL.Height - 58 - 50) / (si[1] + 10);

			//Draw bar
			if(bar == null) {
				// The track bar is made once, on the first frame, from the friend count and the
				// visible row count.
				bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, friendIds.Keys.Count, 0, n);
			}

			int result = bar.Update();
			// A value other than -1 is a new start chosen on the bar, so the rows are rebuilt from
			// it.
			if(result != -1) {
				start = result;
				CreateMenu();
			}

			bar.Draw();

			if(error != 0) {
				String s;
				switch(error) {
				case 1:
					OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, black);

					s = "Could not connect to Facebook.";
					size = font.MeasureString(s);
					OpenGL.DrawButton(50, OpenGL.Height/2 - 25, OpenGL.Width - 50, OpenGL.Height/2 + 25, dark);
					Gl.glColor3f(1f, 1f, 1f);
					font.DrawString(OpenGL.Width/2 - size[0]/2, OpenGL.Height/2 + size[1]/2, s, 0);
					break;
				}
			}

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
			// The cursor is drawn last so it stays above the overlay.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
		}
	}
}
