/*
 * Shows a pitch map for one bowler in one innings: where each delivery first came down to ground
 * height, split by right- or left-handed batsmen and coloured by outcome. It can also export every
 * innings, bowler and hand combination as JPEG images inside a zip archive. The first ProcessInput
 * call after construction picks the latest recorded innings and the current bowler, and adds the
 * unfinished over to that bowler's overs. It then builds the arrow buttons through CreateMenu.
 * Arrow clicks change the shared selection fields that ProcessVisual reads when drawing, and any
 * other key or click removes that over and leaves the screen. Extract sets the same fields itself
 * and calls ProcessVisual directly for each combination.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Resources.Fonts;
using Resources.Models;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;
using Ionic.Zip;
using System.Drawing.Imaging;
using System.Drawing;
using Resources;

namespace Cricket.Main
{
	/// <summary>
	/// Pitch map screen showing where a bowler's deliveries landed.
	/// </summary>
	public class GameStatePitchMap : GameStateMenu
	{
		/// <summary>
		/// While true, the next ProcessVisual call with ms below 10 starts a fade-in and clears
		/// this flag, so the fade runs once.
		/// </summary>
		public bool faded = true;
		private float pause;
		/// <summary>
		/// Radius of the legend circles; delivery circles use tolerance minus scale, so 4.5 - 1.5
		/// gives 3.0.
		/// </summary>
		private float tolerance = 4.5f;
		/// <summary>
		/// A landing point closer than this to any earlier point in the list is not drawn, so
		/// overlapping deliveries show as one circle.
		/// </summary>
		private float group = 2.5f;
		/// <summary>
		/// For boundary and wicket markers this is multiplied by playTime/150, so they pulse: at
		/// playTime 0 the radius is 4.5, and at 125 it is 4.5 - 1.5 * 0.833 = 3.25.
		/// </summary>
		private float scale = 1.5f;
		private int offset = 2;
		/// <summary>
		/// Direction of the pulse: 0 while playTime rises toward 125, 1 while it falls back to 0.
		/// </summary>
		private int playIdx;
		private float playTime;
		private bool playBack = true;
		/// <summary>
		/// Team name used as the key into TeamManager.TeamList for the header text and flag.
		/// </summary>
		private string team = "";
		/// <summary>
		/// Innings index captured when the screen opened, so on exit the over added to that innings
		/// is removed from the same place.
		/// </summary>
		private int fidx = -1;
		/// <summary>
		/// iIdx is the innings index, iIdx2 is the bowler's position in that innings' BowlingOrder
		/// (-1 when there is none), and iIdx3 is 0 for right-handed batsmen and 1 for left-handed.
		/// </summary>
		private int iIdx = -1;
		private int iIdx2 = -1;
		private int iIdx3 = -1;
		protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
		protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
		protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
		protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
		private List<MenuOption> option = new List<MenuOption>();
		private Colour[] slice = new Colour[] { new Colour(1f, 0f, 0f, 1f), new Colour(0f, 1f, 0f, 1f), new Colour(0f, 0f, 1f, 1f), new Colour(1f, 1f, 0f, 1f), new Colour(1f, 0f, 1f, 1f), new Colour(0f, 1f, 1f, 1f) };
		private Colour[] dark_slice = new Colour[] { new Colour(0.5f, 0f, 0.5f, 0.25f), new Colour(0.5f, 0f, 0.5f, 0.25f), new Colour(0.5f, 0f, 0.5f, 0.25f), new Colour(0.5f, 0f, 0.5f, 0.25f), new Colour(0.5f, 0f, 0.5f, 0.25f),
			new Colour(0.5f, 0f, 0.5f, 0.25f)};

		public GameStatePitchMap()
		{
			// Makes the first ProcessInput call run its one-time setup block.
			ao = true;
		}

		/// <summary>
        /// Creates the menu.
        /// </summary>
        private void CreateMenu()
		{
			// Ii walks down from InningNumber to the highest index that lies inside
			// InningStatistics and, if above 0, is not null; it caps the next-innings arrow.
			int Ii = parent.InningNumber;
			for (; Ii >= parent.InningStatistics.Length; Ii--)
				;
			for (; Ii > 0 && parent.InningStatistics[Ii] == null; Ii--)
				;

			// In a split match with SplitCount above zero, the last selectable innings is forced
			// to 1.
			if (parent.IsSplit && parent.SplitCount > 0)
				Ii = 1;

			// Uses the selected innings' Team2 for the header, while Extract sets Team1.
			team = parent.InningStatistics[iIdx].Team2;

			option = new List<MenuOption>();

			// Option indices 0/1 step the innings, 2/3 the bowler and 10/11 the batting hand;
			// ProcessInput switches on these values. Each boolean argument is true when the
			// selection is already at that end of its range.
			option.Add(new MenuOptionImage(155, 2, 185, 32, 0, (iIdx == 0), "gui", "gui", "prev"));
			option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 2, OpenGL.Width - 190 + 35, 32, 1, (iIdx == Ii), "gui", "gui", "next"));

			// Bowler arrows are added only when a bowler is selected.
			if (iIdx2 != -1)
			{
				option.Add(new MenuOptionImage(155, 44, 185, 74, 2, (iIdx2 == 0), "gui", "gui", "prev"));
				option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 44, OpenGL.Width - 190 + 35, 74, 3, (iIdx2 == -1 || iIdx2 == parent.InningStatistics[iIdx].BowlingOrder.Count - 1), "gui", "gui", "next"));
			}

			// Hand arrows are also added only when a bowler is selected.
			if (iIdx2 != -1)
			{
				option.Add(new MenuOptionImage(155, 81, 185, 111, 10, (iIdx3 == 0), "gui", "gui", "prev"));
				option.Add(new MenuOptionImage(OpenGL.Width - 190 + 5, 81, OpenGL.Width - 190 + 35, 111, 11, (iIdx3 == 1), "gui", "gui", "next"));
			}
		}

		/// <summary>
		/// Extracts this instance.
		/// </summary>
		public unsafe void Extract(DateTime now)
		{
			// Loops over every innings up to InningNumber that has statistics, every bowler key
			// that also appears in BowlingOrder, and both hands. It renders each one and adds a
			// JPEG to the zip. Any exception ends the whole export silently, and the selection
			// fields keep the last combination processed.
			try
			{
				// The archive name joins the batting team, the bowling team and the timestamp; '/'
				// and ':' from the date text are replaced because Windows file names cannot
				// contain them.
				String file = "\\reports\\" + Cricket.Main.GameObject.TeamManager.Instance.BattingTeam + " vs " + Cricket.Main.GameObject.TeamManager.Instance.BowlingTeam + " " + now.ToString() + ".zip";
				file = file.Replace('/', '-');
				file = file.Replace(':', '.');
				ZipFile export = new ZipFile(Game.APPFOLDER + file);

				String name_ext = "pitchmap";

				List<String> cleanup = new List<string>(); 

				for (int i = 0; i <= parent.InningNumber; i++)
				{
					if (i < parent.InningStatistics.Length && parent.InningStatistics[i] != null)
					{
						iIdx = i;

						team = parent.InningStatistics[iIdx].Team1;

						foreach (String bname in parent.InningStatistics[i].Bowler.Keys)
						{
							// A bowler with statistics but no BowlingOrder entry keeps iIdx2 at -1
							// and is skipped.
							iIdx2 = -1;
							for (int j = 0; j < parent.InningStatistics[i].BowlingOrder.Count; j++)
							{
								if (parent.InningStatistics[i].BowlingOrder[j].CompareTo(bname) == 0)
								{
									iIdx2 = j;
									break;
								}

							}

							if (iIdx2 != -1)
							{
								for (int k = 0; k < 2; k++)
								{
									iIdx3 = k;

									// For bowler B in innings 1 with left-handers (k = 1) this
									// gives "pitchmap-B-1-1.jpg", written relative to the working
									// directory.
									String strIdx = bname + "-" + i + "-" + k;

									String filename = name_ext + "-" + strIdx;

									// force to be processed
									ProcessVisual(10, 1);

									Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
									// glReadPixels returns RGBA, 4 bytes per pixel, starting from
									// the bottom row of the framebuffer.
									byte[] bytes = new byte[OpenGL.Width * OpenGL.Height * 4];
									Gl.glReadPixels(0, 0, OpenGL.Width, OpenGL.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, bytes);

									// 24-bit bitmaps store pixels as BGR and may pad rows, so
									// pixels are placed by Stride rather than Width * 3.
									Bitmap b = new Bitmap(OpenGL.Width, OpenGL.Height, PixelFormat.Format24bppRgb);
									try
									{
										BitmapData bmpData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.WriteOnly, b.PixelFormat);
										byte* ptr = (byte*)(void*)bmpData.Scan0; 

										// fill in bitmap data vertically flipped 
										int bytes_idx = 0; 

										for (int h = 0; h < OpenGL.Height; h++)
										{
											for (int w = 0; w < OpenGL.Width; w++)
											{
												// Reorders RGBA to BGR and drops alpha.
												byte bl = (byte)Math.Min(bytes[bytes_idx + 2] * 1, 255);
												byte g = (byte)Math.Min(bytes[bytes_idx + 1] * 1, 255);
												byte r = (byte)Math.Min(bytes[bytes_idx + 0] * 1, 255);

												// Flips vertically: with height 600, framebuffer row
												// h = 0 (the bottom) goes to bitmap row 599.
												int bmp_idx = (b.Height - 1 - h) * bmpData.Stride + w * 3;
												ptr[bmp_idx + 0] = bl;
												ptr[bmp_idx + 1] = g;
												ptr[bmp_idx + 2] = r;

												bytes_idx += 4;
											}
										}

										b.UnlockBits(bmpData); 

										b.Save(filename + ".jpg");
										export.AddFile(filename + ".jpg");
										cleanup.Add(filename + ".jpg");
									}
									finally
									{
										// Disposes the bitmap even if locking or saving throws.
										if (b != null)
											b.Dispose();
									}

								}

							}
						}

					}



				}

				// The temporary JPEGs are deleted only after Save, so they still exist while the
				// archive is written.
				export.Save();

				foreach(String s in cleanup)
				{
					File.Delete(s); 
				}

			}
			catch (Exception)
			{

			}
		}


		/// <summary>
		/// Processes the input.
		/// </summary>
		/// <param name="ms"></param>
		public override void ProcessInput(float ms)
		{
			// Same downward walk as CreateMenu; Idx keeps the latest recorded innings before the
			// split override changes Ii.
			int Ii = parent.InningNumber;
			for (; Ii >= parent.InningStatistics.Length; Ii--)
				;
			for (; Ii > 0 && parent.InningStatistics[Ii] == null; Ii--)
				;

			int Idx = Ii;

			if (parent.IsSplit && parent.SplitCount > 0)
				Ii = 1;

			// One-time setup: select the latest innings, the right-handers view and the bowler
			// currently bowling.
			if (ao)
			{
				ao = false;

				iIdx = Idx;
				iIdx2 = -1;
				iIdx3 = 0;

				// If the current bowler is not in that innings' BowlingOrder, iIdx2 stays -1,
				// which hides the bowler arrows and the map.
				String bowler = parent.Bowler.Name;

				for (int i = 0; i < parent.InningStatistics[iIdx].BowlingOrder.Count; i++)
				{
					if (parent.InningStatistics[iIdx].BowlingOrder[i].CompareTo(bowler) == 0)
					{
						iIdx2 = i;
						break;
					}

				}

				// Keep track of last inning for when charting
				fidx = iIdx;

				// An unfinished over with at least one ball is appended to the bowler's overs so
				// its deliveries appear; it is removed again when the screen is left.
				if (parent.InningStatistics[iIdx].CurrentOver != null && parent.InningStatistics[iIdx].CurrentOver.Ball.Count > 0)
					parent.InningStatistics[iIdx].Bowler[bowler].Over.Add(parent.InningStatistics[iIdx].CurrentOver);


				CreateMenu();
			}

			// aq holds the Index of the first hovered option, or -1.
			aq = -1;
			for (int i = 0; i < option.Count; i++)
			{

				// Are we moused over the option?
				if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
				{
					aq = option[i].Index; break;
				}
			}

			if (SDL.LeftButton && aq != -1)
			{
				// Waits for the button to be released so that one click steps only once.
				while (SDL.LeftButton)
					SDL.Update();

				// Any arrow click restarts the pulse animation.
				playBack = true;
				playIdx = 0;
				playTime = 0;

				switch (aq)
				{
					// Changing innings resets the bowler to the first entry of BowlingOrder.
					case 0:
						if (iIdx > 0)
						{
							iIdx--;
							iIdx2 = 0;

							CreateMenu();
							return;
						}
						
						break;
					case 1:
						if (iIdx < Ii)
						{
							iIdx++;
							iIdx2 = 0; 

							CreateMenu();
							return;
						}
						break;
					case 2:
						if (iIdx2 > 0)
						{
							iIdx2--;

							CreateMenu();
							return;
						}
						break;
					case 3:
						// Stops at the last bowler in BowlingOrder.
						if (iIdx2 < parent.InningStatistics[iIdx].BowlingOrder.Count - 1)
						{
							iIdx2++;

							CreateMenu();
							return;
						}

						break;

					// The hand selection only takes 0 (right) or 1 (left).
					case 10:
						if (iIdx3 > 0)
						{
							iIdx3--;

							CreateMenu();
							return;
						}

						break;
					case 11:
						if (iIdx3 < 1)
						{
							iIdx3++;

							CreateMenu();
							return;
						}
						break;
				}
			}
			else if (SDL.KeyPressed || SDL.MouseClicked)
			{
				// Waits for release so the key or click is not seen again by the next state.
				while (SDL.KeyPressed || SDL.MouseDown)
					SDL.Update();

				ModalRenderFadeOut(120);

				GameState[] s = parent.State.ToArray();

				// are we indirectly within a menu? 
				bool nostack = false;

				// Index 0 is skipped, leaving the screen itself out. Finding a menu state below it
				// means the screen was opened from a menu, so it pops back to it.
				for (int i = 1; i < s.Length; i++)
				{
					if (s[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
					{
						nostack = true; 
						break;
					}
				}

				String bowler = parent.Bowler.Name;


				if (s.Length > 1 && nostack)
				{
					// Removes the over added during setup, using fidx and the current bowler's
					// name.
					if (parent.InningStatistics[fidx].CurrentOver != null && parent.InningStatistics[fidx].CurrentOver.Ball.Count > 0)
						parent.InningStatistics[fidx].Bowler[bowler].Over.Remove(parent.InningStatistics[fidx].CurrentOver);

					parent.RemoveState();
				}
				else
				{
					if (parent.InningStatistics[fidx].CurrentOver != null && parent.InningStatistics[fidx].CurrentOver.Ball.Count > 0)
						parent.InningStatistics[fidx].Bowler[bowler].Over.Remove(parent.InningStatistics[fidx].CurrentOver);

					// When not opened from a menu, it moves on to choosing the next bowler.
					SwitchState(true, new GameStateChooseBowler());
				}

			}
		}

		/// <summary>
		/// Processes the visual.
		/// </summary>
		/// <param name="ms"></param>
		public override void ProcessVisual(float ms, float ms2)
		{
			// While another state is on top of the stack, for example during a transition, only
			// the loader is updated.
			if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStatePitchMap))
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}

			// Draws a white background, then the centred logo, then a dark overlay over the whole
			// screen.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, ((OpenGL.Width / 2) - (833 / 2)), (OpenGL.Height / 2) - (644 / 2), 833f, 644f);

			// draw transparent black box
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

			Resources.Fonts.Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");

			// Looks up the team by the name in the team field, which supplies the flag sprite
			// drawn next to the header.
			Team team = TeamManager.Instance.TeamList[this.team];

			Colour dark = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

			OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, dark);

			Gl.glColor3f(1, 1, 1);
			DrawOutline(200, 25, this.team, Colour.White, f);
			SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags", team.Animation, 0, OpenGL.Width - 190 - 5 - 37, 5, 37, 24);

			OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, dark);

			if (iIdx2 != -1 && iIdx != -1)
			{

				DrawButton6(190, 42, OpenGL.Width - 190, 42 + 35, dark);
				DrawButton6(190, 79, OpenGL.Width - 190, 79 + 35, dark);

				// Bowler name and hand label are centred by measuring their text width.
				DrawOutline(OpenGL.Width / 2 - f.MeasureString(parent.InningStatistics[iIdx].BowlingOrder[iIdx2])[0] / 2, 67, parent.InningStatistics[iIdx].BowlingOrder[iIdx2], Colour.White, f);
				String str = (iIdx3 == 0 ? "To Right-Handers" : "To Left-Handers");
				DrawOutline(OpenGL.Width / 2 - f.MeasureString(str)[0] / 2, 104, str, Colour.White, f);

				float PITCH_WIDTH = SpritesheetManager.Instance.GetSpriteSheet("pitch").Sprites["pitch"].Animations["base"].Frames[0].Width;
				float PITCH_HEIGHT = SpritesheetManager.Instance.GetSpriteSheet("pitch").Sprites["pitch"].Animations["base"].Frames[0].Height * 2;

				Vector3D Point = Pitch.Instance.Position.Copy();
				Point.X += PitchDescription.PITCH_WIDTH / 2;
				Point.Y += PitchDescription.PITCH_LENGTH / 2;

				int Ii = parent.InningNumber;
				for (; Ii >= parent.InningStatistics.Length; Ii--)
					;
				for (; Ii > 0 && parent.InningStatistics[Ii] == null; Ii--)
					;

				// The 3D map is drawn only if the selected bowler has at least one over.
				if (parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over.Count > 0)
				{
					OpenGL.Init3D(60.0f, 1.0f, 10000.0f);

					Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);

					// Camera looks at the pitch from above and behind; the X scale of -1 mirrors
					// the view.
					parent.LookAt(0.0f, 200.0f, 175.0f, 0, 0, 0, 0, 0, 1);

					Gl.glScaled(-1, 1, 1);

					Pitch.Instance.Render(ms, parent.Camera);

					Gl.glDisable(Gl.GL_BLEND);

					parent.Stumps[0].Render(ms, parent.Camera);

					// Parallel lists, one entry per plotted delivery: landing point, result, runs
					// and Aux text.
					List<Vector3D> list = new List<Vector3D>();
					List<BallStatistics.BallResult> list2 = new List<BallStatistics.BallResult>();
					List<int> list3 = new List<int>();
					List<String> list4 = new List<String>();
					PlayerDescription.HandType hand = (iIdx3 == 0 ? PlayerDescription.HandType.Right : PlayerDescription.HandType.Left);

					for (int k = 0; k < parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over.Count; k++)
					{
						for (int i = 0; i < parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball.Count; i++)
						{
							for (int j = 0; j < parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Path.Count; j++)
							{
								// Takes the first path point at or below Z = 1 for a batsman of
								// the chosen hand; the break limits each ball to one point.
								if (parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Path[j].Z <= 1 &&
									PlayerDescriptionManager.Instance.List[parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Batsman].BattingHand == hand)
								{
									list.Add(parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Path[j]);
									list2.Add(parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Result);
									list3.Add(parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Runs);
									list4.Add(parent.InningStatistics[iIdx].Bowler[parent.InningStatistics[iIdx].BowlingOrder[iIdx2]].Over[k].Ball[i].Aux);
									break;
								}
							}
						}
					}

					// First pass draws runs of 1–3 in red and 0-run deliveries in blue, including
					// 0-run run-outs. Other wickets and boundaries are left for the second pass,
					// so they are drawn on top.
					for (int l = 0; l < list.Count; l++)
					{
						Vector3D v = list[l];
						if (v != null)
						{
							bool found = true;
							// The distance test checks every earlier point, even ones the other
							// pass skips. Two points 2.0 apart with group 2.5 leave only the
							// first.
							for (int n = 0; n < l; n++)
							{
								Vector3D v1 = list[n];
								if (v1 != null)
								{
									if (v.Sub(v1).Length() < group)
									{
										found = false;
										break;
									}
								}
							}
							if (found)
							{

								int xx = (int)v.X;
								int yy = (int)v.Y;

								Colour col = null;

								if (list3[l] > 0)
								{
									if (list3[l] < 4)
										col = Colour.RedA;
								}
								else
								{
									if (list2[l] == BallStatistics.BallResult.Wicket &&
										list4[l].ToLower().IndexOf("run out") == -1)
									{
									}
									else if (list3[l] == 0)
									{
										col = Colour.BlueA;
									}
								}

								if (col != null)
									OpenGL.DrawFilledCircle(xx, yy, tolerance - scale, col, 16);
							}
						}
					}

					// Second pass draws boundaries (4+ runs) in yellow and wickets that are not
					// run-outs in white, both with the pulsing radius.
					for (int l = 0; l < list.Count; l++)
					{
						Vector3D v = list[l];
						if (v != null)
						{
							bool found = true;
							for (int n = 0; n < l; n++)
							{
								Vector3D v1 = list[n];
								if (v1 != null)
								{
									if (v.Sub(v1).Length() < group)
									{
										found = false;
										break;
									}
								}
							}
							if (found)
							{

								int xx = (int)v.X;
								int yy = (int)v.Y;

								Colour col = null;

								bool zoom = false;

								if (list3[l] > 0)
								{
									if (list3[l] >= 4)
                                    {
                                        zoom = true;
										col = Colour.YellowA;
                                    }
								}
								else
								{
									if (list2[l] == BallStatistics.BallResult.Wicket &&
										list4[l].ToLower().IndexOf("run out") == -1)
									{
                                        zoom = true;
										col = Colour.WhiteA;
									}
								}

								if (col != null)
									OpenGL.DrawFilledCircle(xx, yy, tolerance - scale * (zoom ? (playTime / 150.0f) : 1), col, 16);
							}
						}
					}

					OpenGL.Stop3D();

					int MARGIN = (int)(OpenGL.Height - PITCH_HEIGHT * 2 - 8);

					// The legend width is the text width of "BOUNDARY" plus 20.
					int[] sizeRect = f.MeasureString("BOUNDARY");
					sizeRect[0] += 20;

					// Legend rows stack upward from 20 pixels above the bottom: WICKET, DOT,
					// BOUNDARY, RUNS. PITCH_HEIGHT now holds the text height, and each row sits
					// that height plus 5 pixels higher.
					MARGIN = OpenGL.Height - 20;
					PITCH_HEIGHT = sizeRect[1];

					// Draw Backing Rectangle
					DrawButton6(OpenGL.Width / 2 - sizeRect[0] / 2 - 10, (int)(MARGIN - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5) - 10 - (int)(((int)sizeRect[1]) * 1.5), OpenGL.Width / 2 + sizeRect[0] / 2 + 10, MARGIN + 10, dark);

					// Draw Wicket Box
					OpenGL.DrawFilledCircle(OpenGL.Width / 2 - sizeRect[0] / 2, MARGIN - sizeRect[1] / 2, tolerance, Colour.WhiteA, 8);
					DrawOutline(OpenGL.Width / 2 - sizeRect[0] / 2 + 20, MARGIN, "WICKET", Colour.White, f);

					// Draw Dot Box
					OpenGL.DrawFilledCircle(OpenGL.Width / 2 - sizeRect[0] / 2, (int)(MARGIN - sizeRect[1] / 2 - PITCH_HEIGHT - 5), tolerance, Colour.BlueA, 8);
					DrawOutline(OpenGL.Width / 2 - sizeRect[0] / 2 + 20, (int)(MARGIN - PITCH_HEIGHT - 5), "DOT", Colour.White, f);

					// Draw Boundary Box
					OpenGL.DrawFilledCircle(OpenGL.Width / 2 - sizeRect[0] / 2, (int)(MARGIN - sizeRect[1] / 2 - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5), tolerance, Colour.YellowA, 8);
					DrawOutline(OpenGL.Width / 2 - sizeRect[0] / 2 + 20, (int)(MARGIN - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5), "BOUNDARY", Colour.White, f);

					// Draw Runs Box
					OpenGL.DrawFilledCircle(OpenGL.Width / 2 - sizeRect[0] / 2, (int)(MARGIN - sizeRect[1] / 2 - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5), tolerance, Colour.RedA, 8);
					DrawOutline(OpenGL.Width / 2 - sizeRect[0] / 2 + 20, (int)(MARGIN - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5 - PITCH_HEIGHT - 5), "RUNS", Colour.White, f);

					// Triangle wave: playTime climbs by ms to 125, then falls back to 0. At 16 ms
					// per frame, one climb takes about 8 frames.
					if (playIdx == 0)
					{
						playTime += ms;
						if (playTime > 125)
						{
							playTime = 125;
							playIdx = 1;
						}
					}
					else
					{
						playTime -= ms;
						if (playTime < 0)
						{
							playTime = 0;
							playIdx = 0;
						}
					}
				}
			}

			Gl.glColor4f(1, 1, 1, 1);
			// Options are drawn after the map, with aq marking the hovered one.
			for (int i = 0; i < option.Count; i++)
				option[i].Draw(aq, ms);

			Gl.glColor3f(1, 1, 1);
			// The cursor is drawn only for ms below 10, so exported frames (ms = 10) leave it out.
			if (ms < 10)
				SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

			if (ms < 10 && faded)
			{
				faded = false;

				ModalRenderFadeIn(120);
			}
		}
	}
}
