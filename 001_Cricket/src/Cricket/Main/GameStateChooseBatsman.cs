/*
 * A screen state that picks the next batsman for the batting side, either by the player clicking a
 * row or by the computer scoring the squad. ProcessVisual draws one row per squad member and, on
 * hover, records the row index and name in idx and player. ProcessInput then acts on a left click,
 * or runs the computer search itself. Either path adds the player to the batting order, puts them
 * in a crease slot through InningStatistics and parent.Batsman, and switches to bowler choice or
 * delivery choice. The stage field carries the two-click reserve flow across frames, and Update
 * builds an end-of-over scorecard into the commentary.
 */
using System;
using Utility.Graphics;
using Utility.Input;
using Cricket.Main.GameObject;
using Resources.Sprites;
using Resources.Fonts;
using Tao.OpenGl;
using System.Collections.Generic;

namespace Cricket.Main
{
	/// <summary>
	/// Covers both user-driven and computer-driven selection. The two paths share the same
	/// slot-filling rules: a new batsman gets a Batter1 or Batter2 entry, a name and stamina of 10
	/// in parent.Batsman, and a CopyArcs call.
	/// </summary>
	public class GameStateChooseBatsman : GameStateMenu
	{
		/// <summary>
		/// The state's kind, as State reports it.
		/// </summary>
		private GameState.GameStateEnum En
		{
			get { return s; }
			set { s = value; }
		}

		/// <summary>
		/// _retire is kept so that a later click treats the crease as empty, as if nobody were
		/// still in. The constructor sets the state kind and clears any hovered row with idx = -1.
		/// </summary>
		public GameStateChooseBatsman(bool _retire)
		{
			this.retire = _retire;
			this.En = GameState.GameStateEnum.Bat_ChooseBatsman;
			this.idx = -1;
			if (GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(new object[]
				{
					"CHOOSE BATSMAN"
				});
			}
			// Polls input until the click that opened this screen is released, then resets the
			// mouse, so that this click cannot select a row on the first frame.
			while (global::Utility.Input.SDL.MouseClicked)
			{
				global::Utility.Input.SDL.Update();
			}
			global::Utility.Input.SDL.ResetMouse();
		}

		/// <summary>
		/// Appends one space at a time until v reaches w characters. It never truncates, so a
		/// longer string comes back unchanged; for example Pad("Ali", 5) gives "Ali  ".
		/// </summary>
		public string Pad(string v, int w)
		{
			while (v.Length < w)
			{
				v += " ";
			}
			return v;
		}

		/// <summary>
		/// Appends an end-of-over block to the current innings commentary in this order: a blank
		/// line, a summary line, a blank line, two aligned score lines, and a blank line. The
		/// IsPCPL option switches square-bracket framing for [overend]/[scores] tags.
		/// </summary>
		private void Update()
		{
			this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("");
			if (OptionsManager.Instance.IsPCPL)
			{
				List<string> commentary = this.parent.InningStatistics[this.parent.InningNumber].Commentary;
				object[] array = new object[13];
				array[0] = "[overend]End of over ";
				// Over.Count is used as the number of the over just ended. The next element reads
				// the last entry, so at least one over must be recorded.
				array[1] = this.parent.InningStatistics[this.parent.InningNumber].Over.Count;
				array[2] = " (";
				array[3] = this.parent.InningStatistics[this.parent.InningNumber].Over[this.parent.InningStatistics[this.parent.InningNumber].Over.Count - 1].Runs;
				array[4] = " runs) ";
				array[5] = TeamManager.Instance.BattingTeam;
				array[6] = " ";
				array[7] = this.parent.InningStatistics[this.parent.InningNumber].Runs;
				array[8] = " / ";
				array[9] = this.parent.InningStatistics[this.parent.InningNumber].Wickets;
				array[10] = " (RR: ";
				float runRate = this.parent.InningStatistics[this.parent.InningNumber].RunRate;
				// The run rate is shown with two decimals; for example 4.5 becomes "4.50".
				array[11] = runRate.ToString("f2");
				array[12] = ")[/overend]";
				commentary.Add(string.Concat(array));
			}
			else
			{
				List<string> commentary2 = this.parent.InningStatistics[this.parent.InningNumber].Commentary;
				object[] array = new object[13];
				array[0] = "[ End of over ";
				array[1] = this.parent.InningStatistics[this.parent.InningNumber].Over.Count;
				array[2] = " (";
				array[3] = this.parent.InningStatistics[this.parent.InningNumber].Over[this.parent.InningStatistics[this.parent.InningNumber].Over.Count - 1].Runs;
				array[4] = " runs) ";
				array[5] = TeamManager.Instance.BattingTeam;
				array[6] = " ";
				array[7] = this.parent.InningStatistics[this.parent.InningNumber].Runs;
				array[8] = " / ";
				array[9] = this.parent.InningStatistics[this.parent.InningNumber].Wickets;
				array[10] = " (RR: ";
				float runRate = this.parent.InningStatistics[this.parent.InningNumber].RunRate;
				array[11] = runRate.ToString("f2");
				array[12] = ") ]";
				commentary2.Add(string.Concat(array));
			}
			this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("");
			// Column widths come from the Strip results, while the padding below is applied to the
			// unstripped names.
			string batter1 = this.Strip(this.parent.InningStatistics[this.parent.InningNumber].Batter1);
			string batter2 = this.Strip(this.parent.InningStatistics[this.parent.InningNumber].Batter2);
			string bowler1 = this.Strip(this.parent.InningStatistics[this.parent.InningNumber].Bowler1);
			// A null or empty previous bowler becomes "", and the second bowler column is then
			// left blank.
			string prevBowler = this.Strip((this.parent.InningStatistics[this.parent.InningNumber].prevBowler != null && this.parent.InningStatistics[this.parent.InningNumber].prevBowler.Length > 0) ? this.parent.InningStatistics[this.parent.InningNumber].prevBowler : "");
			// Each batter column is the longer name plus 5; for names of 5 and 8 characters that
			// gives 13.
			int width = Math.Max(batter1.Length, batter2.Length) + 5;
			int bowlerWidth = Math.Max(bowler1.Length, prevBowler.Length) + 5;
			// The format is name, runs, "*" if slot 0 is on strike, then balls, fours and sixes,
			// for example "Smith         34* (40b 3x4 1x6)".
			string batter1Line = this.Pad(this.parent.InningStatistics[this.parent.InningNumber].Batter1, width) + " " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter1].Runs + ((this.parent.InningStatistics[this.parent.InningNumber].Facing == 0) ? "*" : "") + " (" + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter1].Balls + "b " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter1].Fours + "x4 " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter1].Sixes + "x6)";
			string batter2Line = this.Pad(this.parent.InningStatistics[this.parent.InningNumber].Batter2, width) + " " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter2].Runs + ((this.parent.InningStatistics[this.parent.InningNumber].Facing == 1) ? "*" : "") + " (" + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter2].Balls + "b " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter2].Fours + "x4 " + this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].Batter2].Sixes + "x6)";
			// Bowler figures read overs-maidens-runs-wickets, where overs is the count of entries
			// in that bowler's Over list.
			string bowler1Line = this.Pad(this.parent.InningStatistics[this.parent.InningNumber].Bowler1, bowlerWidth) + " " + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].Bowler1].Over.Count + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].Bowler1].Maidens + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].Bowler1].Runs + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].Bowler1].Wickets;
			string prevBowlerLine = (prevBowler.Length <= 0) ? "" : (this.Pad(this.parent.InningStatistics[this.parent.InningNumber].prevBowler, bowlerWidth) + " " + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].prevBowler].Over.Count + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].prevBowler].Maidens + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].prevBowler].Runs + "-" + this.parent.InningStatistics[this.parent.InningNumber].Bowler[this.parent.InningStatistics[this.parent.InningNumber].prevBowler].Wickets);
			// Swaps the lines so that the striker's line always comes first.
			if (this.parent.InningStatistics[this.parent.InningNumber].Facing == 1)
			{
				string temp = batter1Line;
				batter1Line = batter2Line;
				batter2Line = temp;
			}
			// Each batter line is joined to a bowler figure with five spaces. Both lines are then
			// padded to the longer length so their closing brackets or tags line up.
			string firstLine = batter1Line + "     " + bowler1Line;
			string secondLine = batter2Line + "     " + prevBowlerLine;
			width = Math.Max(firstLine.Length, secondLine.Length);
			firstLine = this.Pad(firstLine, width);
			secondLine = this.Pad(secondLine, width);
			if (OptionsManager.Instance.IsPCPL)
			{
				// In the PCPL format the two lines share one [scores] tag pair, opened on the
				// first line and closed on the second.
				this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("[scores]" + firstLine);
				this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add(secondLine + "[/scores]");
			}
			else
			{
				this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("[ " + firstLine + " ]");
				this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("[ " + secondLine + " ]");
			}
			this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("");
		}

		/// <summary>
		/// Called every frame. In human control it does nothing until a hovered row is clicked. In
		/// computer control it picks and places a batsman at once, then switches state.
		/// </summary>
		public override void ProcessInput(float ms)
		{
			// Verbose-only dump of the state stack and innings number.
			for (int i = 0; i < this.parent.State.Count; i++)
			{
				if (GameInstance.VERBOSE)
				{
					GameInstance.NOPLn(new object[]
					{
						i + " : " + this.parent.State.ToArray()[i]
					});
				}
			}
			if (GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(new object[]
				{
					this.parent.InningNumber
				});
			}
			// The computer picks in these cases: a managed side with auto batting lineup, a quick
			// sim, or an unmanaged CPU side. ProcessVisual checks the same condition to show a
			// loader instead of the list.
			bool computerPicks = false;
			if ((TeamManager.Instance.IsManagedBatting() && this.parent.InningStatistics[this.parent.InningNumber].AutoBattingLineup) || (this.parent.QuickSim || (TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting())))
			{
				// In career mode, ShouldCaptainBat hands the choice back to the user even when the
				// computer would otherwise pick.
				computerPicks = (!this.parent.IsCareer || !this.parent.ShouldCaptainBat);
			}
			if (!computerPicks)
			{
				// idx > -1 only after ProcessVisual has seen the cursor over an eligible row, so a
				// click elsewhere is ignored.
				if (global::Utility.Input.SDL.LeftButton && this.idx > -1)
				{
					// Waits for both buttons to be released before acting, so the next state does
					// not see the same press.
					while (global::Utility.Input.SDL.LeftButton || global::Utility.Input.SDL.RightButton)
					{
						global::Utility.Input.SDL.Update();
					}
					global::Utility.Input.SDL.ResetMouse();
					// Clicking a row past index 10 in a squad larger than 11 runs in stages. The
					// first such click (stage 1) sends the player in as batsman and stays on this
					// screen. A later click on any row (stage 2 or more) removes the clicked player
					// from the squad and leaves the screen.
					bool reserveStage = (this.idx > 10 || this.stage > 0) && TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Count > 11;
					if (reserveStage)
					{
						// The first reserve click makes stage 1, and any later click makes it 2 or
						// more.
						this.stage++;
					}
					if (!reserveStage || this.stage == 1)
					{
						// The name joins the batting order before placement, so the computer
						// search and later screens skip this player.
						this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Add(this.player);
						if (this.player != null && this.player.Length > 0)
						{
							if (OptionsManager.Instance.IsPCPL)
							{
								this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("[ball=\"\"][i]The new batsman is " + this.player + ".[/i][/ball]");
							}
							else
							{
								this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("The new batsman is " + this.player + ".");
							}
						}
						// Front-foot and back-foot counts are reset only in innings 0 and 1.
						if (this.parent.InningNumber == 0 || this.parent.InningNumber == 1)
						{
							PlayerDescriptionManager.Instance.List[this.player].frontFoot = 0;
							PlayerDescriptionManager.Instance.List[this.player].backFoot = 0;
						}
						// True when either crease slot's name has an innings entry whose HowOut is
						// empty, meaning a partner is still batting.
						bool someoneIn = (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(this.parent.Batsman[0].Name) && string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[0].Name].HowOut) && this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[0].Name].HowOut.CompareTo("retired") != 0) || (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(this.parent.Batsman[1].Name) && string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[1].Name].HowOut) && this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[1].Name].HowOut.CompareTo("retired") != 0);
						if (this.retire)
						{
							// After a retirement the crease is handled as if nobody remained in.
							someoneIn = false;
						}
						// Outside Hong Kong Sixes and Beach, or whenever a partner is in, the
						// first empty slot is filled. If both slots are named, the slot chosen by
						// LastFacing is filled: LastFacing 1 replaces slot 0, and any other value
						// replaces slot 1.
						if ((this.parent.Mode != GameInstance.GameMode.HongKongSixes && this.parent.Mode != GameInstance.GameMode.Beach) || someoneIn)
						{
							if (string.IsNullOrEmpty(this.parent.Batsman[0].Name))
							{
								this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
								this.parent.Batsman[0].Name = this.player;
								this.parent.Batsman[0].Stamina = 10f;
								this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
							}
							else if (string.IsNullOrEmpty(this.parent.Batsman[1].Name))
							{
								this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
								this.parent.Batsman[1].Name = this.player;
								this.parent.Batsman[1].Stamina = 10f;
								this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
							}
							else if (this.parent.InningStatistics[this.parent.InningNumber].LastFacing == 1)
							{
								this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
								this.parent.Batsman[0].Name = this.player;
								this.parent.Batsman[0].Stamina = 10f;
								this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
							}
							else
							{
								this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
								this.parent.Batsman[1].Name = this.player;
								this.parent.Batsman[1].Stamina = 10f;
								this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
							}
						}
						else if (!this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(this.parent.Batsman[0].Name) || this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[0].Name].HowOut.CompareTo("retired") == 0)
						{
							// With nobody in during Hong Kong Sixes or Beach, slot 0 is refilled
							// when its name has no entry or was retired. Otherwise slot 1 is
							// refilled.
							this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
							this.parent.Batsman[0].Name = this.player;
							this.parent.Batsman[0].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
							this.parent.Batsman[1].Name = this.player;
							this.parent.Batsman[1].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
					}
					else
					{
						// On a stage 2 or later click, the clicked player is dropped from the
						// squad instead of going in to bat.
						TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Remove(this.player);
						GameInstance.NOPLn(new object[]
						{
							"REMOVED: " + this.player
						});
					}
					// The screen stays open only after the first reserve click (stage 1), so the
					// player can choose whom to leave out.
					if (!reserveStage || this.stage > 1)
					{
						this.ModalRenderFadeOut(120f);
						// With 0 or 6 valid balls, or once the over has ended, a new bowler is
						// chosen first; otherwise play continues with the next delivery.
						if (this.parent.InningStatistics[this.parent.InningNumber].ValidBalls == 0 || this.parent.InningStatistics[this.parent.InningNumber].ValidBalls == 6 || this.parent.InningStatistics[this.parent.InningNumber].OverEnd)
						{
							base.SwitchState(true, new GameStateChooseBowler());
						}
						else
						{
							// At the last wicket in Hong Kong Sixes, strike goes to slot 0 if its
							// batsman is not out, and to slot 1 otherwise.
							if (this.parent.Mode == GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Wickets == this.parent.Wickets - 1)
							{
								if (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[0].Name].HowOut))
								{
									this.parent.InningStatistics[this.parent.InningNumber].Facing = 0;
								}
								else
								{
									this.parent.InningStatistics[this.parent.InningNumber].Facing = 1;
								}
							}
							base.SwitchState(true, new GameStateChooseDelivery());
						}
					}
				}
				return;
			}
			if (GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(new object[]
				{
					"INSIDE"
				});
			}
			// The computer path starts here. aggressiveness is rebuilt from zero for each pick
			// using the slog overs, wickets and run rate.
			this.aggressiveness = 0f;
			if (this.parent.InningNumber == 0)
			{
				bool inSlogOver = false;
				float slogProgress = -1f;
				// Finds the first slog-over range [start, end] that contains the current over
				// count. slogProgress runs from 0 at start to 1 at end; for example, range [40,
				// 50] at over 45 gives 0.5.
				for (int j = 0; j < this.parent.SlogOver.Count; j++)
				{
					if (this.parent.InningStatistics[this.parent.InningNumber].Over.Count >= this.parent.SlogOver[j][0] && this.parent.InningStatistics[this.parent.InningNumber].Over.Count <= this.parent.SlogOver[j][1])
					{
						slogProgress = ((float)this.parent.InningStatistics[this.parent.InningNumber].Over.Count - (float)this.parent.SlogOver[j][0]) / (float)(this.parent.SlogOver[j][1] - this.parent.SlogOver[j][0]);
						inSlogOver = true;
						break;
					}
				}
				if (inSlogOver)
				{
					// Inside a slog range the bonus ranges from 20 to 40, and is 30 in the example
					// above. Outside any range it is a flat 10.
					this.aggressiveness += 20f * (1f + slogProgress);
				}
				else
				{
					this.aggressiveness += 10f;
				}
				if (this.parent.InningStatistics[this.parent.InningNumber].Wickets > 0)
				{
					// Integer arithmetic. Math.Min(0, …) turns this into a bonus only when runs
					// per wicket exceed 20. For example, 100 runs for 2 wickets gives 20 - 50 =
					// -30, halved to -15, so 15 is added. With 60 runs for 4 wickets nothing
					// changes.
					this.aggressiveness -= (float)(Math.Min(0, 20 - this.parent.InningStatistics[this.parent.InningNumber].Runs / this.parent.InningStatistics[this.parent.InningNumber].Wickets) / 2);
				}
				else
				{
					this.aggressiveness += 5f;
				}
				// Above a run rate of 5, 2 is taken off per run over 5. Otherwise 4 × (4 - rate)
				// is added, which is +4 at 3.0 but -2 at 4.5.
				if (this.parent.InningStatistics[this.parent.InningNumber].RunRate > 5f)
				{
					this.aggressiveness -= (this.parent.InningStatistics[this.parent.InningNumber].RunRate - 5f) * 2f;
				}
				else
				{
					this.aggressiveness += (4f - this.parent.InningStatistics[this.parent.InningNumber].RunRate) * 4f;
				}
			}
			else
			{
				bool inSlogOver = false;
				float slogProgress = -1f;
				for (int k = 0; k < this.parent.SlogOver.Count; k++)
				{
					if (this.parent.InningStatistics[this.parent.InningNumber].Over.Count >= this.parent.SlogOver[k][0] && this.parent.InningStatistics[this.parent.InningNumber].Over.Count <= this.parent.SlogOver[k][1])
					{
						slogProgress = ((float)this.parent.InningStatistics[this.parent.InningNumber].Over.Count - (float)this.parent.SlogOver[k][0]) / (float)(this.parent.SlogOver[k][1] - this.parent.SlogOver[k][0]);
						inSlogOver = true;
						break;
					}
				}
				if (inSlogOver)
				{
					this.aggressiveness += 20f * (1f + slogProgress);
				}
				else
				{
					this.aggressiveness += 10f;
				}
				if (this.parent.InningStatistics[this.parent.InningNumber].Wickets > 0)
				{
					this.aggressiveness -= (float)(Math.Min(0, 20 - this.parent.InningStatistics[this.parent.InningNumber].Runs / this.parent.InningStatistics[this.parent.InningNumber].Wickets) / 2);
				}
				else
				{
					this.aggressiveness += 5f;
				}
				// The required rate comes from the current runs, the first-innings total, the
				// balls bowled so far (overs × 6) and the maximum balls in the innings.
				float requiredRate = InningStatistics.RequiredRunRate(this.parent.InningStatistics[this.parent.InningNumber].Runs, this.parent.InningStatistics[0].Runs, this.parent.InningStatistics[this.parent.InningNumber].Over.Count * 6, this.parent.MaximumOvers * 6);
				if (requiredRate > 5f)
				{
					// The required rate only decides whether this applies. The amount is scaled by
					// the current RunRate, 4 per run above 5.
					this.aggressiveness -= (this.parent.InningStatistics[this.parent.InningNumber].RunRate - 5f) * 4f;
				}
			}
			if (GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(new object[]
				{
					"OUTSIDE"
				});
			}
			// The pick starts empty. batsmanIn is the not-out batsman, taken from Batter1 or, if
			// that is empty, from Batter2, and is excluded from the search.
			this.player = "";
			string batsmanIn = this.parent.InningStatistics[this.parent.InningNumber].Batter1;
			if (batsmanIn.Length == 0)
			{
				batsmanIn = this.parent.InningStatistics[this.parent.InningNumber].Batter2;
			}
			float bestScore = float.MinValue;
			int bestIndex = -1;
			Team team = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam];
			if (GameInstance.VERBOSE)
			{
				GameInstance.NOPLn(new object[]
				{
					"CHECKING ORDER"
				});
			}
			// Counts squad members with Skill above 50. Reserves are only considered when more
			// than five such players exist.
			int strongPlayers = 0;
			for (int l = 0; l < team.Players.Count; l++)
			{
				if (PlayerDescriptionManager.Instance.List[team.Players[l]].Skill > 50f)
				{
					strongPlayers++;
				}
			}
			int runs = this.parent.InningStatistics[this.parent.InningNumber].Runs;
			int wickets = this.parent.InningStatistics[this.parent.InningNumber].Wickets;
			// Wickets are floored at 1 to avoid dividing by zero. A collapse means fewer than 30
			// runs per wicket after more than 3 wickets; for example, 100 runs for 4 wickets gives
			// 25.
			int runsPerWicket = runs / Math.Max(wickets, 1);
			bool collapse = runsPerWicket < 30 && wickets > 3;
			for (int m = 0; m < team.Players.Count; m++)
			{
				if (GameInstance.VERBOSE)
				{
					GameInstance.NOPLn(new object[]
					{
						m + " / " + team.Players.Count
					});
				}
				// Only players with an entry in this innings' Batsman table can be picked, and
				// they must be not out, not batsmanIn and not already in the batting order.
				if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(team.Players[m]))
				{
					if (this.parent.InningStatistics[this.parent.InningNumber].Batsman[team.Players[m]].HowOut.Length == 0 && team.Players[m].CompareTo(batsmanIn) != 0)
					{
						// For example, Power 250, Timing 60 and PitchSpeed 0.3 give 0.5 + 0.6 +
						// 0.2 = 1.3.
						float score = PlayerDescriptionManager.Instance.List[team.Players[m]].Power / 500f + PlayerDescriptionManager.Instance.List[team.Players[m]].Timing / 100f + PlayerDescriptionManager.Instance.List[team.Players[m]].PitchSpeed / 1.5f;
						if (PlayerDescriptionManager.Instance.List[team.Players[m]].PreferredBattingPosition > -1)
						{
							float positionPenalty;
							// A preferred position earlier than the current order length carries
							// no penalty. Otherwise the penalty is the gap divided by 11; for
							// example, a preferred position of 7 with 3 batted gives 4/11 ≈ 0.36,
							// leaving about 64% of the score.
							if (PlayerDescriptionManager.Instance.List[team.Players[m]].PreferredBattingPosition < this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Count)
							{
								positionPenalty = 0f;
							}
							else
							{
								positionPenalty = (float)Math.Abs(PlayerDescriptionManager.Instance.List[team.Players[m]].PreferredBattingPosition - this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Count) / 11f;
							}
							score *= 1f - positionPenalty;
						}
						else
						{
							// Players with no preferred position (-1) keep half their score.
							score *= 0.5f;
						}
						// The strict comparison means that on a tie the earlier squad member stays
						// the pick.
						if (score > bestScore && !this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Contains(team.Players[m]))
						{
							// Squad indices 11 and above, the reserves, are eligible only during a
							// collapse in a side with more than five strong players.
							if (m < 11 || (strongPlayers > 5 && collapse))
							{
								bestScore = score;
								this.player = team.Players[m];
								bestIndex = m;
							}
						}
					}
				}
			}
			// With manual select on, the pick becomes the first of the first Expected squad
			// members not yet in the order. bestIndex keeps the scored search's index.
			if (OptionsManager.Instance.ManualSelect)
			{
				for (int n = 0; n < this.parent.Expected; n++)
				{
					if (!this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Contains(team.Players[n]))
					{
						this.player = team.Players[n];
						break;
					}
				}
			}
			// index is the crease slot a new batsman would fill: slot 0 when LastFacing is 1, and
			// slot 1 otherwise.
			int index = (this.parent.InningStatistics[this.parent.InningNumber].LastFacing == 1) ? 0 : 1;
			// Outside Beach and Hong Kong Sixes, if that slot's batsman is still not out, there is
			// no vacancy. The state is removed without placing the pick.
			if (this.parent.Mode != GameInstance.GameMode.Beach && this.parent.Mode != GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(this.parent.Batsman[index].Name) && (this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[index].Name].HowOut == null || this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[index].Name].HowOut.Length == 0))
			{
				if (GameInstance.VERBOSE)
				{
					GameInstance.NOPLn(new object[]
					{
						"FALSE ALARM"
					});
				}
				this.parent.RemoveState();
			}
			else
			{
				// When a reserve (index above 10) is picked from a squad larger than 11, the
				// unused squad member with the lowest Skill of at least 50, other than the pick,
				// is removed.
				if (team.Players.Count > 11 && bestIndex > 10)
				{
					int removeIndex = -1;
					int lowestSkill = int.MaxValue;
					for (int num14 = 0; num14 < team.Players.Count; num14++)
					{
						if (!this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Contains(team.Players[num14]) && team.Players[num14].CompareTo(this.player) != 0 && PlayerDescriptionManager.Instance.List[team.Players[num14]].Skill >= 50f && PlayerDescriptionManager.Instance.List[team.Players[num14]].Skill < (float)lowestSkill)
						{
							lowestSkill = (int)PlayerDescriptionManager.Instance.List[team.Players[num14]].Skill;
							removeIndex = num14;
						}
					}
					if (removeIndex > -1)
					{
						GameInstance.NOPLn(new object[]
						{
							"REMOVED: " + team.Players[removeIndex]
						});
						team.Players.Remove(team.Players[removeIndex]);
					}
				}
				// At the last wicket in Hong Kong Sixes with no fresh player, the first batsman in
				// the order who was dismissed, and not just retired, is sent back in as the runner.
				if (bestIndex == -1 && this.parent.Mode == GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Wickets == this.parent.Wickets - 1)
				{
					for (int num18 = 0; num18 < this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Count; num18++)
					{
						if (this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num18]].HowOut.Length > 0 && this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num18]].HowOut.CompareTo("retired") != 0)
						{
							bestIndex = num18;
							this.player = this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num18];
							break;
						}
					}
				}
				// If the pick has no player description, no one is placed and an innings-break
				// screen is added instead.
				if (!PlayerDescriptionManager.Instance.List.ContainsKey(this.player))
				{
					GameStateMatchState ns = new GameStateMatchState("INNINGS BREAK", true, false);
					this.parent.AddState(ns, false);
				}
				else
				{
					// From here the steps match the click path: add to the order, post commentary,
					// reset foot counts in innings 0 and 1, then fill a slot.
					this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Add(this.player);
					if (this.player != null && this.player.Length > 0)
					{
						if (OptionsManager.Instance.IsPCPL)
						{
							this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("[ball=\"\"][i]The new batsman is " + this.player + ".[/i][/ball]");
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Commentary.Add("The new batsman is " + this.player + ".");
						}
					}
					if (this.parent.InningNumber == 0 || this.parent.InningNumber == 1)
					{
						PlayerDescriptionManager.Instance.List[this.player].frontFoot = 0;
						PlayerDescriptionManager.Instance.List[this.player].backFoot = 0;
					}
					// In standard modes the slot follows LastFacing, the same way as index above.
					if (this.parent.Mode != GameInstance.GameMode.Beach && this.parent.Mode != GameInstance.GameMode.HongKongSixes)
					{
						if (this.parent.InningStatistics[this.parent.InningNumber].LastFacing == 1)
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
							this.parent.Batsman[0].Name = this.player;
							this.parent.Batsman[0].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
							this.parent.Batsman[1].Name = this.player;
							this.parent.Batsman[1].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
					}
					else if (this.parent.Mode == GameInstance.GameMode.Beach)
					{
						// The new player takes the slot whose batsman is out. If slot 0's name is
						// known, its state decides; otherwise slot 1's name does; and if neither
						// is known, slot 0 is used.
						string name = this.parent.Batsman[0].Name;
						string name2 = this.parent.Batsman[1].Name;
						int slot;
						if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(name))
						{
							slot = (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[name].HowOut) ? 1 : 0);
						}
						else if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(name2))
						{
							slot = (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[name2].HowOut) ? 0 : 1);
						}
						else
						{
							slot = 0;
						}
						if (slot == 0)
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
							this.parent.Batsman[0].Name = this.player;
							this.parent.Batsman[0].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
							this.parent.Batsman[1].Name = this.player;
							this.parent.Batsman[1].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
					}
					else if (this.parent.Mode == GameInstance.GameMode.HongKongSixes)
					{
						// Hong Kong Sixes picks the slot by the same rule as Beach, and repeats
						// the runner search when there is still no fresh pick.
						string name3 = this.parent.Batsman[0].Name;
						string name4 = this.parent.Batsman[1].Name;
						int slot;
						if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(name3))
						{
							slot = (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[name3].HowOut) ? 1 : 0);
						}
						else if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(name4))
						{
							slot = (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[name4].HowOut) ? 0 : 1);
						}
						else
						{
							slot = 0;
						}
						if (bestIndex == -1)
						{
							for (int num17 = 0; num17 < this.parent.InningStatistics[this.parent.InningNumber].BattingOrder.Count; num17++)
							{
								if (this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num17]].HowOut.Length > 0 && this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num17]].HowOut.CompareTo("retired") != 0)
								{
									bestIndex = num17;
									this.player = this.parent.InningStatistics[this.parent.InningNumber].BattingOrder[num17];
									break;
								}
							}
						}
						if (slot == 0)
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter1 = this.player;
							this.parent.Batsman[0].Name = this.player;
							this.parent.Batsman[0].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Batter2 = this.player;
							this.parent.Batsman[1].Name = this.player;
							this.parent.Batsman[1].Stamina = 10f;
							this.parent.InningStatistics[this.parent.InningNumber].CopyArcs(this.player);
						}
					}
					// At the last wicket in Hong Kong Sixes, strike is set the same way as on the
					// click path.
					if (this.parent.Mode == GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Wickets == this.parent.Wickets - 1)
					{
						if (string.IsNullOrEmpty(this.parent.InningStatistics[this.parent.InningNumber].Batsman[this.parent.Batsman[0].Name].HowOut))
						{
							this.parent.InningStatistics[this.parent.InningNumber].Facing = 0;
						}
						else
						{
							this.parent.InningStatistics[this.parent.InningNumber].Facing = 1;
						}
					}
					// The next state is chosen as on the click path: a new bowler at 0 or 6 valid
					// balls or at over end, and the next delivery otherwise.
					if (this.parent.InningStatistics[this.parent.InningNumber].ValidBalls == 0 || this.parent.InningStatistics[this.parent.InningNumber].ValidBalls == 6 || this.parent.InningStatistics[this.parent.InningNumber].OverEnd)
					{
						base.SwitchState(true, new GameStateChooseBowler());
					}
					else
					{
						base.SwitchState(true, new GameStateChooseDelivery());
					}
				}
			}
		}

		/// <summary>
		/// Draws the selection list and does hit-testing. Hovering an eligible row sets idx and
		/// player for ProcessInput. During quick sim, or while another state is on top and no modal
		/// is open, only the loader is drawn.
		/// </summary>
		public override void ProcessVisual(float ms, float ms2)
		{
			if (this.parent.QuickSim)
			{
				Game.UpdateLoader(ms, true, 500, true);
				return;
			}
			if (!GameState.Modal && this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof(GameStateChooseBatsman))
			{
				if (!this.parent.QuickSim)
				{
					Game.UpdateLoader(ms, true, 500, true);
				}
				return;
			}
			// When the computer is choosing, matching ProcessInput, the loader is shown in place
			// of the list.
			if ((TeamManager.Instance.IsManagedBatting() && this.parent.InningStatistics[this.parent.InningNumber].AutoBattingLineup) || (this.parent.QuickSim || (TeamManager.Instance.IsCPUBatting() && !TeamManager.Instance.IsManagedBatting())))
			{
				if (!this.parent.IsCareer || !this.parent.ShouldCaptainBat)
				{
					Game.UpdateLoader(ms, true, 500, true);
					return;
				}
			}
			// A white backdrop and the centred 833×644 logo are drawn, then covered with a
			// full-screen Game.black box.
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1f, 1f, 1f);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833f, 644f);
			OpenGL.DrawBox(0f, 0f, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);
			Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Team team = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam];
			Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
			Colour colour2 = new Colour(0f, 0.69f, 0.73f, 0f);
			int width = (int)SpritesheetManager.Instance.GetSpriteSheet("ball").Sprites["ball"].Animations["base"].Frames[0].Width;
			int height = (int)SpritesheetManager.Instance.GetSpriteSheet("ball").Sprites["ball"].Animations["base"].Frames[0].Height;
			int lineHeight = font.MeasureString("T")[1];
			// The header shows "SELECT RUNNER" at the last wicket in Hong Kong Sixes, "SELECT
			// PLAYER TO LEAVE OUT" once a reserve click has set stage, and "SELECT NEW BATSMAN"
			// otherwise.
			if (this.stage == 0)
			{
				if (this.parent.Mode == GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Wickets == this.parent.Wickets - 1)
				{
					GameStateMenu.DrawHeader("SELECT RUNNER");
				}
				else
				{
					GameStateMenu.DrawHeader("SELECT NEW BATSMAN");
				}
			}
			else
			{
				GameStateMenu.DrawHeader("SELECT PLAYER TO LEAVE OUT");
			}
			OpenGL.DrawButton(5, 45, OpenGL.Width - 5, OpenGL.Height - 5, colour);
			int[] array = font.MeasureString("P");
			// The list is built once and reused for every row. Series and tournament games get a
			// fifth FORM column.
			if (this.list == null)
			{
				if (this.parent.IsSeries || this.parent.IsTournament)
				{
					this.list = new MenuListValueColumns(15, 0, OpenGL.Width - 10, array[0] - 2, "", 0, new string[]
					{
						"BATTING",
						"TEMPO",
						"POWER",
						"FORM",
						"HAND"
					}, new float[5], null);
				}
				else
				{
					this.list = new MenuListValueColumns(15, 0, OpenGL.Width - 10, array[0] - 2, "", 0, new string[]
					{
						"BATTING",
						"TEMPO",
						"POWER",
						"HAND"
					}, new float[4], null);
				}
			}
			if (this.option == null)
			{
				// The column header buttons sit one column width plus 5 apart: BATTING at step 1,
				// TEMPO at step 2, POWER at step 3 and FORM at step 4, with HAND at ColumnStart.
				// For example, with start 300 and width 100 they are at 405, 510, 615, 720 and
				// 300.
				int columnStart = (this.list as MenuListValueColumns).ColumnStart;
				int columnWidth = (this.list as MenuListValueColumns).ColumnWidth;
				int x = columnStart + columnWidth + 5;
				this.option = new MenuOption(x, 50, x + columnWidth, 75, "BATTING", -1, true);
			}
			if (this.option2 == null)
			{
				int columnStart2 = (this.list as MenuListValueColumns).ColumnStart;
				int columnWidth2 = (this.list as MenuListValueColumns).ColumnWidth;
				int x2 = columnStart2 + columnWidth2 + 5;
				x2 += columnWidth2 + 5;
				this.option2 = new MenuOption(x2, 50, x2 + columnWidth2, 75, "TEMPO", -1, true);
			}
			if (this.option5 == null)
			{
				int columnStart3 = (this.list as MenuListValueColumns).ColumnStart;
				int columnWidth3 = (this.list as MenuListValueColumns).ColumnWidth;
				int x3 = columnStart3 + columnWidth3 + 5;
				x3 += columnWidth3 + 5;
				x3 += columnWidth3 + 5;
				this.option5 = new MenuOption(x3, 50, x3 + columnWidth3, 75, "POWER", -1, true);
			}
			if (this.option3 == null)
			{
				int columnStart4 = (this.list as MenuListValueColumns).ColumnStart;
				int columnWidth4 = (this.list as MenuListValueColumns).ColumnWidth;
				int x4 = columnStart4 + columnWidth4 + 5;
				x4 += columnWidth4 + 5;
				x4 += columnWidth4 + 5;
				x4 += columnWidth4 + 5;
				this.option3 = new MenuOption(x4, 50, x4 + columnWidth4, 75, "FORM", -1, true);
			}
			if (this.option4 == null)
			{
				int columnStart5 = (this.list as MenuListValueColumns).ColumnStart;
				int columnWidth5 = (this.list as MenuListValueColumns).ColumnWidth;
				int x5 = columnStart5;
				this.option4 = new MenuOption(x5, 50, x5 + columnWidth5, 75, "HAND", -1, true);
			}
			this.option.Draw(-1, ms);
			this.option2.Draw(-1, ms);
			this.option4.Draw(-1, ms);
			this.option5.Draw(-1, ms);
			if (this.parent.IsSeries || this.parent.IsTournament)
			{
				this.option3.Draw(-1, ms);
			}
			// The row pitch is capped at 40 and shrinks so that 11 rows fit. A height of 600 gives
			// 515/11 = 46, so 40 is used; a height of 480 gives 35.
			int rowPitch = Math.Min(40, (OpenGL.Height - 70 - 5 - 10) / 11);
			string batsmanIn = this.parent.InningStatistics[this.parent.InningNumber].Batter1;
			if (batsmanIn.Length == 0)
			{
				batsmanIn = this.parent.InningStatistics[this.parent.InningNumber].Batter2;
			}
			for (int i = 0; i < team.Players.Count; i++)
			{
				string rowName = team.Players[i];
				// Column values are scaled towards 0–1: timing over 100, power over 125, and form
				// as stored.
				float originalTiming = PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).OriginalTiming / 100f;
				float battingForm = PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).BattingForm;
				float strikeRate = 0f;
				float power = PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).Power / 125f;
				if (this.parent.Mode == GameInstance.GameMode.Test)
				{
					// The strike rate is capped at 1. Test mode divides the ODI rate by 75,
					// one-day formats divide it by 110, and other formats divide the T20 rate by
					// 150. For example, an ODI rate of 88 in OneDay gives 0.8.
					strikeRate = Math.Min(1f, (float)PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).DefaultStrikeRateODI / 75f);
				}
				else if (this.parent.Mode == GameInstance.GameMode.OneDay || this.parent.Mode == GameInstance.GameMode.Pro40 || this.parent.Mode == GameInstance.GameMode.Pro45 || this.parent.Mode == GameInstance.GameMode.Split)
				{
					strikeRate = Math.Min(1f, (float)PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).DefaultStrikeRateODI / 110f);
				}
				else
				{
					strikeRate = Math.Min(1f, (float)PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).DefaultStrikeRateT20 / 150f);
				}
				// The "*" marks the striker, taken from Facing and the matching Batter name.
				if (this.parent.InningStatistics[this.parent.InningNumber].Facing == 0 && this.parent.InningStatistics[this.parent.InningNumber].Batter1.CompareTo(rowName) == 0)
				{
					rowName += "*";
				}
				else if (this.parent.InningStatistics[this.parent.InningNumber].Facing == 1 && this.parent.InningStatistics[this.parent.InningNumber].Batter2.CompareTo(rowName) == 0)
				{
					rowName += "*";
				}
				(this.list as MenuListValueColumns).Text = rowName;
				(this.list as MenuListValueColumns).ColumnValues[1] = originalTiming;
				(this.list as MenuListValueColumns).ColumnValues[2] = strikeRate;
				(this.list as MenuListValueColumns).ColumnValues[3] = power;
				if (this.parent.IsSeries || this.parent.IsTournament)
				{
					(this.list as MenuListValueColumns).ColumnValues[4] = battingForm;
				}
				(this.list as MenuListValueColumns).Y1 = 80 + i * rowPitch;
				(this.list as MenuListValueColumns).Y2 = 80 + i * rowPitch + 30;
				this.list.Index = i;
				// This indexes Batsman by every squad name, so each squad member must already have
				// an innings entry.
				bool runnerCandidate = this.parent.Mode == GameInstance.GameMode.HongKongSixes && this.parent.InningStatistics[this.parent.InningNumber].Wickets == this.parent.Wickets - 1 && this.parent.InningStatistics[this.parent.InningNumber].Batsman[team.Players[i]].HowOut.Length > 0;
				// A hovered row is selectable when the player is a runner candidate, or is not
				// out, is not batsmanIn and the user controls the choice. Hovering an ineligible
				// row clears idx, while leaving all rows keeps the last selection.
				if (this.list.MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
				{
					if (runnerCandidate || (this.parent.InningStatistics[this.parent.InningNumber].Batsman[team.Players[i]].HowOut.Length == 0 && team.Players[i].CompareTo(batsmanIn) != 0 && ((this.parent.IsCareer && this.parent.ShouldCaptainBat) || !TeamManager.Instance.IsCPUBatting() || (TeamManager.Instance.IsManagedBatting() && !this.parent.InningStatistics[this.parent.InningNumber].AutoBattingLineup))))
					{
						this.idx = i;
						this.player = team.Players[i];
					}
					else
					{
						if (!TeamManager.Instance.IsCPUBatting())
						{
							this.idx = -1;
						}
						this.idx = -1;
					}
				}
				// Current batsmen are drawn in dark red, dismissed players in olive, and everyone
				// else in white.
				if (this.parent.InningStatistics[this.parent.InningNumber].Batter1.CompareTo(team.Players[i]) == 0 || this.parent.InningStatistics[this.parent.InningNumber].Batter2.CompareTo(team.Players[i]) == 0)
				{
					(this.list as MenuListValueColumns).TextColour = new Colour(0.5f, 0f, 0f, 1f);
				}
				else if (this.parent.InningStatistics[this.parent.InningNumber].Batsman.ContainsKey(team.Players[i]) && this.parent.InningStatistics[this.parent.InningNumber].Batsman[team.Players[i]].HowOut.Length > 0)
				{
					(this.list as MenuListValueColumns).TextColour = new Colour(0.5f, 0.5f, 0f, 1f);
				}
				else
				{
					(this.list as MenuListValueColumns).TextColour = new Colour(1f, 1f, 1f, 1f);
				}
				this.list.Draw();
				Colour colour3 = new Colour(0.75f, 1f, 0.75f, 1f);
				// The batting hand is drawn in the HAND column, centred by subtracting half its
				// measured width from the column midpoint.
				GameStateMenu.DrawLabelFull(this.option4.x1, this.list.y1 + 4, this.option4.x2, this.list.y2 - 4, colour3);
				string hand = PlayerDescriptionManager.Instance.GetDescription(team.Players[i]).BattingHand.ToString().ToUpper();
				GameState.DrawOutline((this.option4.x1 + this.option4.x2) / 2 - font.MeasureString(hand)[0] / 2, this.list.y1 + 7 + font.MeasureString("A")[1], hand, Colour.White, font);
			}
			Gl.glColor3f(1f, 1f, 1f);
			// The cursor sprite is drawn last so it sits above the list.
			SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);
			// The fade-in runs once, on the first frame the list is actually drawn.
			if (this.faded)
			{
				this.faded = false;
				this.ModalRenderFadeIn(120f);
			}
		}

		/// <summary>
		/// The hovered eligible row index, or -1 when none is selected; ProcessInput only acts when
		/// it is above -1.
		/// </summary>
		private int idx;

		/// <summary>
		/// The name to place, set either by hover in ProcessVisual or by the computer search.
		/// </summary>
		private string player;

		/// <summary>
		/// Rebuilt from zero for each computer pick from the slog overs, wickets and run rate.
		/// </summary>
		private float aggressiveness;

		protected MenuOption option;

		protected MenuOption option2;

		protected MenuOption option3;

		protected MenuOption option4;

		protected MenuOption option5;

		protected MenuList list;

		/// <summary>
		/// 0 normally. Each click in the reserve flow increments it, and stage 1 keeps the screen
		/// open for the leave-out choice.
		/// </summary>
		private int stage;

		/// <summary>
		/// Set from the constructor; when true, a click places the batsman as if nobody were still
		/// in.
		/// </summary>
		private bool retire;

		/// <summary>
		/// Starts true so that ProcessVisual triggers the fade-in on its first full draw.
		/// </summary>
		public bool faded = true;

		protected static Colour hilight = new Colour(0.73f, 0.69f, 0f, 0.75f);
	}
}
