/*
 * Runs the game's main loop over a stack of game states, and holds the static settings, mode
 * tables and small option types the rest of the game reads. Each pass pumps SDL events, manages
 * menu music, starts or ends quick simulation and opens the in-game menu on Escape. During
 * play-along, captain or career play it also hands team control to the CPU or the keyboard for the
 * pass. Elapsed SDL ticks build up until a 60 Hz step is due; that step either draws the top state
 * or advances it hidden under quick simulation, then draws the version tag and updates input. The
 * team controls and the quickSim value changed for the pass are put back before sound is updated
 * and the next pass starts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Timers;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;
using Utility.Graphics;
using Utility.Input;
using Resources.Textures;
using Resources.Fonts;
using Tao.OpenGl;
using Tao.Sdl;
using GameEngine;
using System.Security.Authentication.ExtendedProtection;
using GameEngine.Resources.Sound;
using System.Xml.Serialization;
using Ionic.Zip;
using Ionic.Zlib;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Collections.Concurrent;
namespace Cricket.Main
{
	public partial class GameInstance
	{
		/// <summary>
		/// The base folder is the working directory when Game.PERMISSIONS is set, otherwise a
		/// CricketHeroes folder under the user's roaming application data.
		/// </summary>
		public static string APPFOLDER = Cricket.Main.Game.PERMISSIONS ? "." : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CricketHeroes";

		public enum GameMode
		{ Slog, T20, OneDay, Test, Tournament, Career, None, Pro40, Pro45, Split, Tag10, Tag11, Tag12, Beach, HongKongSixes,
			// Named by callers but set by no code: kept after the 15 modes that GAME_MODE_ID, VALID_MODE_ID and REGISTERED_MODE index.
			BlastT20, IPL, ChampionsTrophy, WorldCup, TestChampionship, TestFirstClass, Limitless, Community, Club }

		public enum TournamentStages
		{ Pool, Quarters, Semis, Finals }

		public static bool Ignore;
		public static bool VERBOSE = false;
		/// <summary>
		/// Display names indexed by (int)GameMode over its first 15 values, Slog to HongKongSixes,
		/// so OneDay shows as ODI and Tag10, Tag11 and Tag12 show as 2-Day, 3-Day and 4-Day.
		/// </summary>
		public static string[] GAME_MODE_ID = new string[] { "Slog", "T20", "ODI", "Test", "_TOURNAMENT_", "_CAREER_", "_NONE_", "Pro40", "Pro45", "Split", "2-Day", "3-Day", "4-Day", "Beach", "Hong Kong 6's" };
		/// <summary>
		/// Parallel to GAME_MODE_ID: false only for the Tournament, Career and None entries.
		/// </summary>
		public static bool[] VALID_MODE_ID = new bool[] { true, true, true, true, false, false, false, true, true, true, true, true, true, true, true };
		/// <summary>
		/// Parallel to GAME_MODE_ID: true only for Slog, T20, OneDay and Test.
		/// </summary>
		public static bool[] REGISTERED_MODE = new bool[] { true, true, true, true, false, false, false, false, false, false, false, false, false, false, false };
		//	Game modes that are valid and registered with the game, tournament, career and none are only for internal game use however
		public static string[] TEAM_TYPE_ID = { "International", "IPL", "Domestic" };//	Team lists available for different modes
		public static string[] TIME_ID = { "Day", "Day/Night" };
		public static char[] WIND_DIR = new char[] { '\u0001', '\u0005', '\u0003', '\u0004', '\0', '\u0006', '\u0002', '\u0007' };
		public static ReplaySuite Suite = null;

		public static float TIME_UPDATE = 1.1f, TIME_UPDATE2 = 103.0f;

		public static int ROUGH_W = 20, ROUGH_H = 40;

		public static bool IntelHDFix = false;
		public static bool GLSLShader = false;
		public static bool LimitedPCPL = false;

		public static bool _isRegistered = false;
		//	The flag to indicate if the game is to be a registered copy of the game or a demo copy of the game.

		private static MersenneTwister rnd = new MersenneTwister((int)DateTime.Now.Ticks);

		public static Shader shader_ssao = null;
		public static Shader shader_blur = null;
		public static Shader shader_toon = null;
		public static Shader shader_dof = null;
		public static Shader shader_horizontalblur = null;
		public static Shader shader_verticalblur = null;
		public static Shader shader_threshold = null;
		public static Shader shader_bloom = null;
		public static Shader shader_desaturate = null;


		public static int Skipped = 0, Total = 0;

		public static bool Wireframe = false;

		public static bool checkLBW = false;
		public static bool checkNoBall = false;
		public static int checkRunout = -1;

		public enum PracticeMode
		{ Batting, Bowling, None }
		public enum PracticeBallType
		{ Normal, OffSpin, LegSpin, ArmBall, TopSpin, Flipper, SeamLeg, SeamOff, SwingOff, SwingLeg }
		public enum PracticeBallLength
		{ Full, Good, Short }
		public enum PracticeBallSpeed
		{ Slow, Medium, Fast }
		public class CameraConfig
		{
			public string Name;
			public float Height1;
			public float Height2;
			public float From1;
			public float From2;
			public float Back;
			public int Key;
			public bool Dynamic;

			public CameraConfig()
			{ }
		}


		/// <summary>
		/// Runs until the state stack is empty; each pass performs at most one 60 Hz step, so a
		/// slow pass drops the extra frames instead of catching up.
		/// </summary>
		public void Loop()
		{
			Tao.Sdl.Sdl.SDL_GetTicks();
			float time = 0, time2 = 0;
			float counter = 0;
			float counter3 = 0;

			List<float> frameTimes = new List<float>();

			int tick = Tao.Sdl.Sdl.SDL_GetTicks();
			int ticktime = tick;

			while (state.Count > 0)
			{
				// Speed 2 gives 70, and each step up or down adds or removes 10, so Speed 3 gives
				// 80; baseGameSpeed keeps this value even after batting practice lowers gameSpeed.
				float gameSpeed = 70f + 10f * (OptionsManager.Instance.Speed - 2);
				float frameRate = 60f;
				float baseGameSpeed = gameSpeed;

				Sdl.SDL_PumpEvents();

				// Only while a menu state is on top: menu.ogg is started and faded in at 0.30/900
				// when it is absent, or silent and not fading, and crowd0.ogg is faded out if its
				// volume is above 1.01.
				if (OptionsManager.Instance.MusicVolume > 0.01 && state.Count > 0 && state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)))
				{
					bool menuMusicFound = null != SoundManager.Instance.FindSound(".\\music\\menu.ogg");

					if (OptionsManager.Instance.MusicVolume > 0.01)
					{
						if (!menuMusicFound || (SoundManager.Instance.FindSound(".\\music\\menu.ogg").Volume <= 0.01f && SoundManager.Instance.FindSound(".\\music\\menu.ogg").Fade == Sound.FadeEffect.None))
						{
							Sound menuMusic = SoundManager.Instance.PlaySound(".\\music\\menu.ogg", 0, true);
							if (menuMusic != null)
								SoundManager.Instance.FindSound(".\\music\\menu.ogg").FadeIn(0.30f / 900);
						}
					}

					if (OptionsManager.Instance.MusicVolume > 0.01 && SoundManager.Instance.FindSound(".\\music\\crowd0.ogg") != null && SoundManager.Instance.FindSound(".\\music\\crowd0.ogg").Volume > 1.01f)
					{
						Sound sound = SoundManager.Instance.FindSound(".\\music\\crowd0.ogg");
						if (sound != null)
							sound.FadeOut(0.30f / 900);
					}
				}

				if (state.Count > 0)
				{
					// Once play reaches a selection or delivery screen with SimulateFromStart set,
					// quick simulation starts with QuickSimEnd 10000, a limit the over check below
					// reaches only through MaximumOvers outside Test mode.
					if (state.Peek().GetType() == typeof(GameStateChooseBowler) || state.Peek().GetType() == typeof(GameStateChooseBatsman) || state.Peek().GetType() == typeof(GameStateChooseDelivery) || state.Peek().GetType() == typeof(GameStateRunUp) || state.Peek().GetType() == typeof(GameStateDeliver))
					{
						if (!QuickSim && SimulateFromStart)
						{
							QuickSim = true;
							QuickSimEnd = 10000;
						}
					}
				}

				// Quick simulation ends once play passes innings QuickSimInn, or once the current
				// innings reaches QuickSimEnd overs; outside Test matches MaximumOvers caps this,
				// so with 20 overs and QuickSimEnd 10000 it stops at 20.
				if (QuickSim && InningNumber != -1 && InningStatistics != null && InningStatistics.Length > 0 && InningNumber < InningStatistics.Length && InningStatistics[InningNumber] != null)
				{
					if (QuickSimInn != -1 && InningNumber > QuickSimInn)
					{
						QuickSim = false;
					}
					if (InningStatistics[InningNumber].Over.Count >= (Mode != GameMode.Test ? Math.Min(MaximumOvers, QuickSimEnd) : QuickSimEnd))
					{
						QuickSim = false;
					}
				}

				if (SDL.Key(Sdl.SDLK_ESCAPE) && !IsNetworked)
				{
					//	Put up in game menu
					if (state.Count == 0 || state.Peek().GetType() != typeof(GameStateEndOfMatch))
					{
						// Escape pulls the end back to one below the overs bowled, so the over
						// check above stops quick simulation on the next pass; quickSim is off
						// only while simulation.CreateMenu runs and is then set again.
						if (QuickSim)
						{
							if (InningStatistics != null && InningNumber < InningStatistics.Length && InningStatistics[InningNumber] != null)
								QuickSimEnd = InningStatistics[InningNumber].Over.Count - 1;
							QuickSimInn = -1;
							QuickSim = false;
							simulation.CreateMenu();
							QuickSim = true;
						}
						// No menu is stacked over a dialog; the in-game menu is pushed only when
						// the top is the tournament view or is neither a menu nor the title
						// screen.
						if (state.Count <= 0 || state.Peek().GetType() != typeof(GameStateDialog))
						{
							if (state.Count > 0 && state.Peek().GetType() == typeof(GameStateEndOfMatch) && inningNumber == 2)
							{
								if (IsTournament)
								{
									RemoveAllStates();
									GameState game = new GameStateTournamentView();
									game.Parent = this;
									state.Push(game);
								}
								else
								{
									RemoveAllStates();
									GameState g = new GameStateMainMenu();
									g.Parent = this;
									state.Push(g);
								}
							}
							else if (state.Count == 0 || state.Peek().GetType() == typeof(GameStateTournamentView) || (!state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)) && state.Peek().GetType() != typeof(GameStateTitle)))
								AddState(new GameStateInGameMenu(), false);
						}
					}
				}

				// Milliseconds since the previous pass feed three accumulators: time for the fixed
				// step, counter for pacing visible quick simulation, and counter3, which hidden
				// quick simulation resets.
				int time_ticks = Tao.Sdl.Sdl.SDL_GetTicks() - ticktime;
				ticktime = Tao.Sdl.Sdl.SDL_GetTicks();
				time += time_ticks;
				counter += time_ticks;
				counter3 += time_ticks;

				// A CPU side counts here only under quick simulation, and a managed side counts
				// only when its current innings uses an automatic lineup.
				bool quickSimCPUBat = TeamManager.Instance.IsCPUBatting() && quickSim && (!TeamManager.Instance.IsManagedBatting() || (InningStatistics != null && InningNumber > -1 && InningNumber < InningStatistics.Length && InningStatistics[InningNumber] != null && InningStatistics[InningNumber].AutoBattingLineup));
				bool quickSimCPUBowl = TeamManager.Instance.IsCPUBowling() && quickSim && (!TeamManager.Instance.IsManagedBowling() || (InningStatistics != null && InningNumber > -1 && InningNumber < InningStatistics.Length && InningStatistics[InningNumber] != null && InningStatistics[InningNumber].AutoBowlingLineup));

				// True means the step may run without drawing. This holds for an empty stack, any
				// top state that is not a menu or one of the listed match screens, the
				// fall-of-wicket screen, match state when both sides are CPU, and selection
				// screens the CPU settles or a long simulation (QuickSimEnd over 1000) passes
				// through.
				bool ignoreAnimation = state.Count == 0 ||
					(state.Count > 0 && (!(state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)) ||
											state.Peek().GetType() == typeof(GameStateMatchState) ||
											state.Peek().GetType() == typeof(GameStateEndOfMatch) ||
											state.Peek().GetType() == typeof(GameStateInningBreak) ||
											state.Peek().GetType() == typeof(GameStateMessage) ||
											state.Peek().GetType() == typeof(GameStateVersus)) ||
											state.Peek().GetType() == typeof(GameStateFallOfWicket) ||
											(state.Peek().GetType() == typeof(GameStateChooseBowler) && (quickSimCPUBowl || (quickSim && quickSimEnd > 1000))) ||
											(state.Peek().GetType() == typeof(GameStateMatchState) && quickSimCPUBat && quickSimCPUBowl) ||
											(state.Peek().GetType() == typeof(GameStateChooseBatsman) && (quickSimCPUBat || (quickSim && quickSimEnd > 1000)))
										)
									);
				//	Used to just fully run the game and not render everrything to the window, either for simulation or just buggy to have to fiddle with passed in variable stuff

				bool originalQuickSim = quickSim;

				// Controls as they were before any override below; a side missing from Controls is
				// taken as HumanKeyboard. Both are written back after the step.
				TeamManager.Control savedBatControl = TeamManager.Instance.BattingTeam != null && TeamManager.Instance.Controls.ContainsKey(TeamManager.Instance.BattingTeam)
					? TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam]
					: TeamManager.Control.HumanKeyboard;

				TeamManager.Control savedBowlControl = TeamManager.Instance.BowlingTeam != null && TeamManager.Instance.Controls.ContainsKey(TeamManager.Instance.BowlingTeam)
					? TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam]
					: TeamManager.Control.HumanKeyboard;
				bool shouldCaptain = ShouldCaptain;
				// Play-along and captain modes hand both sides to the CPU. On delivery screens the
				// side named by ShouldBat or ShouldBowl then gets the keyboard, and with neither
				// the delivery is simulated hidden.
				if (ShouldPlay || shouldCaptain)
				{
					ignoreAnimation = false;

					quickSim = false;
					TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.CPU;
					TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.CPU;
					if (state.Count > 0 && !state.Peek().GetType().IsSubclassOf(typeof(GameStateMenu)))
					{
						if ((state.Peek().GetType() == typeof(GameStateChooseDelivery) || state.Peek().GetType() == typeof(GameStateRunUp) || state.Peek().GetType() == typeof(GameStateDeliver) || state.Peek().GetType() == typeof(GameStateBoundary) || state.Peek().GetType() == typeof(GameStateFallOfWicket)))
						{
							if (ShouldBat)
							{
								liveAction = true;
								TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
							}
							if (ShouldBowl)
							{
								liveAction = true;
								TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.HumanKeyboard;
							}
							if (!liveAction)
							{
								ignoreAnimation = true;
								quickSim = true;
								TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.CPU;
								TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.CPU;
							}
						}
						else if (shouldCaptain && (state.Peek().GetType() == typeof(GameStateChooseBatsman) || state.Peek().GetType() == typeof(GameStateChooseBowler)))
						{
							string careerPlayer = FindCareerPlayer();
							string careerTeam = FindPlayerTeam(careerPlayer);
							if (careerTeam == TeamManager.Instance.BattingTeam && state.Peek().GetType() == typeof(GameStateChooseBatsman))
							{
								TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.HumanKeyboard;
							}
							else if (careerTeam == TeamManager.Instance.BowlingTeam && state.Peek().GetType() == typeof(GameStateChooseBowler))
							{
								TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.HumanKeyboard;
							}
							else
							{
								ignoreAnimation = true;
								quickSim = true;
							}
						}
					}
				}
				else if (IsCareer)
				{
					if (liveAction && (FindPlayerTeam() == TeamManager.Instance.BattingTeam || FindPlayerTeam() == TeamManager.Instance.BowlingTeam) || (!liveAction || !quickSim))
					{
						if (!ShouldPlay && state.Count > 0)
						{
							if ((state.Peek().GetType() == typeof(GameStateChooseDelivery) || state.Peek().GetType() == typeof(GameStateChooseBatsman) || state.Peek().GetType() == typeof(GameStateChooseBowler) || state.Peek().GetType() == typeof(GameStateRunUp) || state.Peek().GetType() == typeof(GameStateDeliver) || state.Peek().GetType() == typeof(GameStateBoundary) || state.Peek().GetType() == typeof(GameStateFallOfWicket)))
							{
								// On these match screens a career player who was not selected
								// always runs hidden; a selected one runs hidden unless liveAction
								// is set, and then both sides are CPU and drawn.
								if (WasSelected)
								{
									if (!liveAction)
									{
										ignoreAnimation = true;
										quickSim = true;
									}
									else
									{
										ignoreAnimation = false;
										quickSim = false;
										TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.CPU;
										TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.CPU;
									}
								}
								else
								{
									ignoreAnimation = true;
									quickSim = true;
								}
							}
						}
					}
				}
				// The value the handling above chose; a change made later in the pass is kept.
				bool handledQuickSim = quickSim;
				bool firstRender = true;
				int loops = 0;
				if (!IsCareer)
				{
					// Outside a career the action camera is switched off on every pass.
					actionCam = false;
				}
				// The empty loop drains time in whole frames of 1000/60 ≈ 16.67 ms, so a 40 ms
				// backlog leaves 6.67 ms and still runs a single step.
				if (time >= 1000.0f / frameRate)
				{
					string stateName = state.Peek().GetType().ToString();
					Profiler.Start(stateName);
					Ignore = false;
					loops++;
					for (; time >= 1000.0f / frameRate; time -= (1000.0f / frameRate))
					{
					}
					float exSpeed = OptionsManager.Instance.Speed;

					if (state.Count > 0)
					{
						// Batting practice lowers gameSpeed to 50 for run-up and delivery, but
						// only gameTimeInc and gameTimeStd see it: every step is scaled by
						// baseGameSpeed × gameTimeStd, so at base 70 it drops from about 2.04 to
						// 70 × 0.0208 ≈ 1.46.
						if (state.Peek().GetType() == typeof(GameStateRunUp) || state.Peek().GetType() == typeof(GameStateDeliver))
						{
							if (isPracticing == PracticeMode.Batting)
								gameSpeed = 50;
						}
					}
					// Game time per step. At gameSpeed = 70: gameTimeStd = 1/60 × 70/60 ≈ 0.0194, and
					// after the ×1.5 below it is ≈ 0.0292.
					float gameTimeInc = ((1.0f / frameRate) * gameSpeed);
					float gameTimeStd = 1000 / (frameRate) / 1000 * (gameSpeed / 60.0f);

					// ODiff base multiplier is 1.1667 below speed 3 and 1.4667 from speed 3. With
					// baseGameSpeed = 70 and the ×1.5, that gives 70 × 0.0167 × 1.1667 × 1.5 ≈ 2.04.
					if (OptionsManager.Instance.Speed < 3.0f)
					{
						ODiff = 1000 / frameRate / 1000 * (1.0f + 0.1666666f);
					}
					else
					{
						ODiff = 1000 / frameRate / 1000 * (1.0f + 0.4666667f);
					}

					if (quickSim && ignoreAnimation)
					{
						gameTimeStd = 1000 / (frameRate) / 1000 * (gameSpeed / 60.0f);
					}
					gameTimeStd *= 1.5f;
					ODiff *= 1.5f;

					ODiff = baseGameSpeed * ODiff;

					OptionsManager.Instance.Speed = exSpeed;
					GameObjectReplay.Update();
					// firstRender is set to true before each step, so render is true here unless
					// hidden quick simulation (quickSim with ignoreAnimation) turns it off.
					render = firstRender;
					firstRender = false;
					if (quickSim && ignoreAnimation)
					{
						render = false;
					}
					bool done2D = false;
					// Drawn steps go through Display; hidden ones call UpdateOnly with the step
					// times (time2 + 1), and time2 stays 0 in this method, so that factor is 1.
					if (render)
					{
						OpenGL.Clear();

						if (stateName == "Cricket.Main.GameStateRunUp" || stateName == "Cricket.Main.GameStateDeliver")
						{
							Profiler.Start("GFX_TotalRender");
							// Display's result is kept in done2D, and only a true result leads to
							// OpenGL.Stop2D after the version tag is drawn.
							done2D = Display(baseGameSpeed * gameTimeStd);
							Profiler.Stop("GFX_TotalRender");
						}
						else
							done2D = Display(baseGameSpeed * gameTimeStd);
					}
					else
						UpdateOnly(baseGameSpeed * gameTimeStd * (time2 + 1.0f));

					bool animateIgnore = state.Count == 0 || (state.Count > 0 && (state.Peek().GetType() == typeof(GameStateChooseDelivery) || state.Peek().GetType() == typeof(GameStateRunUp) || state.Peek().GetType() == typeof(GameStateDeliver)));
					bool quickSimCPUBoth = quickSim && TeamManager.Instance.IsCPUBowling() && TeamManager.Instance.IsCPUBatting();
					// With SimulateFromStart and an innings under way, quick simulation is
					// switched back on unless CareerPlaying is set or a career match is in live
					// action; because this runs after handledQuickSim was taken, the change
					// outlasts the pass.
					if (simulateFromStart && InningNumber != -1 && InningStatistics != null && InningStatistics.Length > 0 && InningNumber < InningStatistics.Length && InningStatistics[InningNumber] != null && !CareerPlaying)
					{
						if (!IsCareer || !liveAction)
							quickSim = true;
					}

					// Hidden quick simulation only advances the top state's input here; drawing is
					// left to simulation further down.
					if (quickSim && ignoreAnimation)
					{
						GameState st = state.Peek();
						st.ProcessInput(baseGameSpeed * gameTimeStd);
					}
					else if (state.Count > 0)
					{
						// Visible quick simulation on delivery screens is paced by counter: it
						// waits (2 − SimSpeed)² × 12.5 ms, 50 ms at SimSpeed 0 and 12.5 ms at 1,
						// and not at all when both sides are CPU; other screens run every step.
						if (!quickSim || ((counter >= (quickSimCPUBoth ? 0 : (2 - OptionsManager.Instance.SimSpeed) * (2 - OptionsManager.Instance.SimSpeed)) * 12.5f && animateIgnore) || !animateIgnore))
						{
							counter = 0;

							if (quickSim && OptionsManager.Instance.Play)
							{
								// With Play set, this inner loop drives the top state with no
								// frame timing, clearing and flipping the screen and pumping
								// Windows messages, until the top state's type name contains menu,
								// choose or match, or Play is cleared.
								while (OptionsManager.Instance.Play && (state.Peek().GetType().ToString().ToLower().IndexOf("menu") == -1 && state.Peek().GetType().ToString().ToLower().IndexOf("choose") == -1 && state.Peek().GetType().ToString().ToLower().IndexOf("match") == -1))
								{
									OpenGL.Clear();
									GameState st = state.Peek();
									if (quickSim)
									{
										if (ignoreAnimation && !Ignore)
											simulation.Render(baseGameSpeed * gameTimeStd);
									}
									if (render)
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
										if (!Ignore)
											st.ProcessVisual(baseGameSpeed * gameTimeStd, gameTimeInc);
									}
									else
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
									}
									OpenGL.Update();
									Application.DoEvents();
								}
								// The state the loop stopped on is processed once here.
								if ((state.Peek().GetType().ToString().ToLower().IndexOf("menu") != -1 || state.Peek().GetType().ToString().ToLower().IndexOf("choose") != -1 || state.Peek().GetType().ToString().ToLower().IndexOf("match") != -1))
								{
									GameState st = state.Peek();
									if (render)
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
										if (!Ignore)
											st.ProcessVisual(baseGameSpeed * gameTimeStd, gameTimeInc);
									}
									else
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
									}
								}
							}
							else if (quickSim)
							{
								GameState st = state.Peek();
								// Without Play, delivery screens set Play so the next visible pass
								// runs the loop above; only selection, menu, replay, match-state,
								// message and end-of-match screens are processed in this branch.
								if (animateIgnore)
									OptionsManager.Instance.Play = true;
								if ((st.GetType() == typeof(GameStateChooseDelivery) || st.GetType() == typeof(GameStateChooseBatsman) || st.GetType() == typeof(GameStateChooseBowler) || st.GetType().IsSubclassOf(typeof(GameStateMenu)) || st.GetType() == typeof(GameStateReplay) || st.GetType() == typeof(GameStateMatchState) || st.GetType() == typeof(GameStateMessage) || st.GetType() == typeof(GameStateEndOfMatch)))
								{
									if (render)
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
										if (!Ignore)
											st.ProcessVisual(baseGameSpeed * gameTimeStd, gameTimeInc);
									}
									else
									{
										st.ProcessInput(baseGameSpeed * gameTimeStd);
									}
								}

							}
							else
							{
								GameState st = state.Peek();
								if (render)
								{
									Profiler.Start(st.GetType() + "_input");
									st.ProcessInput(baseGameSpeed * gameTimeStd);
									Profiler.Stop(st.GetType() + "_input");
									Profiler.Start(st.GetType() + "_render");
									if (!Ignore)
										st.ProcessVisual(baseGameSpeed * gameTimeStd, gameTimeInc);
									Profiler.Stop(st.GetType() + "_render");
								}
								else
								{
									st.ProcessInput(baseGameSpeed * gameTimeStd);
									while (time >= (1000.0f / frameRate))
									{
										float t = Math.Min(time, (1000.0f / frameRate));
										float t2 = (t / (1000.0f / frameRate));
										st.ProcessInput(baseGameSpeed * gameTimeStd * t2);
										time -= t;
									}
								}
							}
						}
					}
					// A quickSim change made after handledQuickSim was taken, such as the
					// SimulateFromStart one above, replaces originalQuickSim so the restore below
					// keeps it.
					if (quickSim != handledQuickSim)
						originalQuickSim = quickSim;
					// Hidden quick simulation: simulation advances and draws the match, the top
					// state draws over it when simulation.skipped is set, and render is turned on
					// so the version tag and Stop2D still run.
					if (quickSim && ignoreAnimation)
					{
						counter3 = 0;
						simulation.ProcessInput(baseGameSpeed * gameTimeStd);
						if (!Ignore)
							simulation.Render(baseGameSpeed * gameTimeStd);
						if (simulation.skipped && state.Count > 0 && !Ignore)
							state.Peek().ProcessVisual(baseGameSpeed * gameTimeStd, baseGameSpeed * gameTimeStd);
						render = true;
					}
					if (render)
					{
						if (!Ignore)
						{
							Gl.glEnable(Gl.GL_BLEND);
							Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
							Gl.glColor4f(1, 1, 1, 0.25f);
							// The version tag is drawn at 25% opacity in the bottom-right corner,
							// in a box 10 px larger than the text and 5 px in from the edges, with
							// the text centred; a 40×12 text gives a 50×22 box from (Width−55,
							// Height−27) to (Width−5, Height−5).
							string version = "v" + Cricket.Main.Game.VERSION;
							Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
							int[] tsSize = font.MeasureString(version);
							int tagWidth = tsSize[0] + 10;
							int tagHeight = tsSize[1] + 10;

							GameStateMenu.DrawButton7(OpenGL.Width - 5 - tagWidth, OpenGL.Height - 5 - tagHeight, OpenGL.Width - 5, OpenGL.Height - 5);
							GameState.DrawOutlineA(OpenGL.Width - 5 - tagWidth / 2 - tsSize[0] / 2, OpenGL.Height - 5 - tagHeight / 2 + tsSize[1] / 2, version, Colour.White, font);

							Gl.glDisable(Gl.GL_BLEND);
							OpenGL.Update();
						}
						if (done2D)
							OpenGL.Stop2D();
					}
					SDL.Update();
					Profiler.Stop(stateName);
				}
				// Undoes this pass's temporary quickSim overrides from the play-along and career
				// handling.
				quickSim = originalQuickSim;

				// Gives both sides back the controls saved before the overrides, for any side
				// still present in Controls.
				if (ShouldPlay || shouldCaptain)
				{
					if (TeamManager.Instance.Controls.ContainsKey(TeamManager.Instance.BattingTeam))
						TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = savedBatControl;
					if (TeamManager.Instance.Controls.ContainsKey(TeamManager.Instance.BowlingTeam))
						TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = savedBowlControl;
				}
				// Sound is updated only while at least one of music, sound or commentary volume is
				// above 0.01.
				if (OptionsManager.Instance.MusicVolume > 0.01 || OptionsManager.Instance.SoundVolume > 0.01 || OptionsManager.Instance.CommentaryVolume > 0.01)
					SoundManager.Instance.Update(baseGameSpeed);
				tick = Tao.Sdl.Sdl.SDL_GetTicks();
			}
		}
	}
}
