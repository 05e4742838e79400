/*
 * Tells career mode where the human-controlled player sits and what they should be doing right
 * now, and works out how settled a batsman is. Every lookup goes through the TeamManager and
 * PlayerDescriptionManager singletons. Team names key TeamList, each team holds name lists Players
 * and an optional Squad, and each name's description carries IsPlayer and IsCaptain flags. The
 * Should… properties combine the current batting and bowling team names, IsCareer, the state stack
 * and, in most cases, the current innings record to choose the player's role. ModalMessage runs
 * its own frame loop and returns only once its message leaves the top of the state stack.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Utility.Graphics;
using Utility.Input;

using System.Windows.Forms;
using System.Threading;

namespace Cricket.Main {
	public partial class GameInstance {

		/// <summary>
		/// True if any name in the team's Players, or in its Squad when one exists, has a
		/// description flagged IsPlayer. Players is checked first, and the Squad loop's condition
		/// allows a null Squad.
		/// </summary>
		public bool IsPlayerInTeam (string team) {
			for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++) {
				if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[team].Players[i]].IsPlayer)
					return true;
			}
			for (int i = 0; TeamManager.Instance.TeamList[team].Squad != null && i < TeamManager.Instance.TeamList[team].Squad.Count; i++) {
				if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[team].Squad[i]].IsPlayer)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the key of the team holding the IsPlayer description, or null. Every team's
		/// Players is searched before any Squad, so a team fielding the player wins over another
		/// team that only holds them in reserve. Names without a description are skipped by the
		/// ContainsKey test.
		/// </summary>
		public string FindPlayerTeam () {
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				for (int i = 0; i < TeamManager.Instance.TeamList[key].Players.Count; i++) {
					if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[key].Players[i]) &&
						PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[key].Players[i]].IsPlayer)
						return key;
				}
			}
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				for (int i = 0; TeamManager.Instance.TeamList[key].Squad != null && i < TeamManager.Instance.TeamList[key].Squad.Count; i++) {
					if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[key].Squad[i]) &&
						PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[key].Squad[i]].IsPlayer)
						return key;
				}
			}
			return null;
		}
		/// <summary>
		/// Same two-pass search as the overload above, but by exact name. For example, a name in
		/// team A's Squad and in team B's Players returns B. Returns null when no team lists the
		/// name.
		/// </summary>
		public string FindPlayerTeam (string player) {
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				for (int i = 0; i < TeamManager.Instance.TeamList[key].Players.Count; i++) {
					if (TeamManager.Instance.TeamList[key].Players[i]==(player))
						return key;
				}
			}
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				for (int i = 0; TeamManager.Instance.TeamList[key].Squad != null && i < TeamManager.Instance.TeamList[key].Squad.Count; i++) {
					if (TeamManager.Instance.TeamList[key].Squad[i]==(player))
						return key;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the name, not the team, of the first IsPlayer description found, searching all
		/// Players before any Squad. Returns null when there is none, and WasSelected and the
		/// captain properties handle that null.
		/// </summary>
		public string FindCareerPlayer () {
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				for (int i = 0; i < TeamManager.Instance.TeamList[key].Players.Count; i++) {
					if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[key].Players[i]) &&
						PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[key].Players[i]].IsPlayer)
						return TeamManager.Instance.TeamList[key].Players[i];
				}
			}
			foreach (string key in TeamManager.Instance.TeamList.Keys) {
				if (TeamManager.Instance.TeamList[key].Squad != null) {
					for (int i = 0; i < TeamManager.Instance.TeamList[key].Squad.Count; i++) {
						if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[key].Squad[i]) &&
							PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[key].Squad[i]].IsPlayer)
							return TeamManager.Instance.TeamList[key].Squad[i];
					}
				}
			}
			return null;
		}
		public void ModalMessage(string message, string title) {
			GameStateMessage gsm = new GameStateMessage(title, message);
			gsm.Parent = this;
			State.Push(gsm);
			// The loop ends only when something other than gsm is on top of the state stack, or the
			// stack is empty, which normally happens when the message pops itself.
			while (State.Count > 0 && State.Peek() == gsm) {
				// The caller is blocked, so each pass draws one frame by hand. It clears, updates
				// the message with fixed arguments, and calls the OpenGL and SDL updates. It then
				// pumps Windows Forms messages so input still arrives, and sleeps 16 ms, which is
				// roughly 60 frames per second.
				OpenGL.Clear();
				gsm.Update(1, 1);
				OpenGL.Update();
				SDL.Update();
				Application.DoEvents();
				Thread.Sleep(16);
			}
		}

		/// <summary>
		/// True during a career match with a running state and a valid current innings when a
		/// Players member of either the batting or bowling team is flagged IsPlayer. Squads are not
		/// consulted, so a player held only in reserve gives false.
		/// </summary>
		public bool CareerPlaying {
			get {
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				if (!IsCareer)
					return false;
				if (state.Count <= 0)
					return false;
				// This guard protects every InningStatistics[InningNumber] read below.
				// InningNumber must lie in 0..Length-1 and the entry must be non-null.
				if ((this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null)) {
					for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Count; i++) {
						if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[i]) && PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[i]].IsPlayer)
							return true;
					}
					for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Count; i++) {
						if (PlayerDescriptionManager.Instance.List.ContainsKey(TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]) && PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].IsPlayer)
							return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// If there is no career player, Contains(null) is false.
		/// </summary>
		public bool WasSelected {
			get {
				string careerPlayer = FindCareerPlayer();
				// Only the Players lists of the current batting and bowling teams count, so a
				// career player listed only in a Squad reads as not selected. Unlike the Should…
				// properties, the team names are not checked against TeamList first.
				return (TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Contains(careerPlayer) || TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Contains(careerPlayer));
			}
		}
		/// <summary>
		/// True when, in a career match the player was selected for and with a valid current
		/// innings, the current WicketKeeper's description is flagged IsPlayer.
		/// </summary>
		public bool ShouldKeep {
			get {
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				if (IsCareer && WasSelected && state.Count > 0) {
					if ((this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null)) {
						return (PlayerDescriptionManager.Instance.List.ContainsKey(WicketKeeper.Name) && PlayerDescriptionManager.Instance.List[WicketKeeper.Name].IsPlayer);
					}
				}
				return false;
			}
		}
		public bool ShouldCaptain {
			get {
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				string careerPlayer = FindCareerPlayer();
				// The Contains test confirms selection and keeps a null careerPlayer away from the
				// description indexer. WasSelected repeats the same test with a second
				// FindCareerPlayer search.
				if (TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Contains(careerPlayer) ||
					TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Contains(careerPlayer)) {
					if (IsCareer && WasSelected && state.Count > 0) {
						// Reads IsCaptain only; unlike ShouldKeep, no current innings needs to
						// exist.
						return PlayerDescriptionManager.Instance.List[careerPlayer].IsCaptain;
					}
				}
				return false;
			}
		}
		public bool ShouldCaptainBat {
			get {
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				string careerPlayer = FindCareerPlayer();
				// The && chain short-circuits at Contains, so a null or unselected careerPlayer
				// never reaches the description indexer. Only the batting team's Players is
				// checked, so this is true only while the captain's side bats.
				return (TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Contains(careerPlayer) &&
					IsCareer && WasSelected && state.Count > 0 && PlayerDescriptionManager.Instance.List[careerPlayer].IsCaptain);
			}
		}
		public bool ShouldCaptainBowl {
			get {
				// Team names are tested for null before ContainsKey, here and in the properties
				// below.
				if (TeamManager.Instance.BattingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (TeamManager.Instance.BowlingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				string careerPlayer = FindCareerPlayer();
				// Mirror of ShouldCaptainBat for the bowling side: true only while the career
				// captain's side is in the field.
				return (TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Contains(careerPlayer) &&
					IsCareer && WasSelected && state.Count > 0 && PlayerDescriptionManager.Instance.List[careerPlayer].IsCaptain);
			}
		}
		public bool ShouldPlay {
			get {
				if (TeamManager.Instance.BattingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (TeamManager.Instance.BowlingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				// Inside a valid career innings the player was selected for, this is true when the
				// player is either batter, the bowler or the wicket keeper.
				if (IsCareer && WasSelected && state.Count > 0) {
					if ((this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null)) {
						return (
							(PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter1) && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter1].IsPlayer)
							|| (PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter2) && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter2].IsPlayer)
							|| (PlayerDescriptionManager.Instance.List.ContainsKey(bowler.Name) && PlayerDescriptionManager.Instance.List[bowler.Name].IsPlayer)) || (PlayerDescriptionManager.Instance.List.ContainsKey(WicketKeeper.Name) && PlayerDescriptionManager.Instance.List[WicketKeeper.Name].IsPlayer);
					}
				}
				// In every other case, including when IsCareer is false or the innings is missing,
				// only the wicket-keeper test decides.
				return (PlayerDescriptionManager.Instance.List.ContainsKey(WicketKeeper.Name) && PlayerDescriptionManager.Instance.List[WicketKeeper.Name].IsPlayer);
			}
		}
		/// <summary>
		/// Facing holds the index of the batter on strike: ShouldBat pairs Batter1 with Facing 0.
		/// So Batter1 with Facing 1, or Batter2 with Facing 0, means the player is the non-striker.
		/// Unlike ShouldPlay, this does not require WasSelected.
		/// </summary>
		public bool ShouldBatOffStrike {
			get {
				if (TeamManager.Instance.BattingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (TeamManager.Instance.BowlingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				if (IsCareer && state.Count > 0) {
					if ((this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null)) {
						return (
							(PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter1) && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter1].IsPlayer && this.InningStatistics[InningNumber].Facing == 1) ||
							(PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter2) && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter2].IsPlayer && this.InningStatistics[InningNumber].Facing == 0));
					}
				}
				return false;
			}
		}
		/// <summary>
		/// True when the player is the batter on strike: Batter1 with Facing 0, or Batter2 with
		/// Facing 1.
		/// </summary>
		public bool ShouldBat {
			get {
				if (TeamManager.Instance.BattingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (TeamManager.Instance.BowlingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				if (IsCareer && state.Count > 0) {
					if ((this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null)) {
						return (
						(PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter1) &&
							this.InningStatistics[InningNumber].Facing == 0 &&
							PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter1].IsPlayer && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter1].IsPlayer) ||
						(PlayerDescriptionManager.Instance.List.ContainsKey(this.InningStatistics[InningNumber].Batter2) &&
							this.InningStatistics[InningNumber].Facing == 1 &&
							PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter2].IsPlayer && PlayerDescriptionManager.Instance.List[this.InningStatistics[InningNumber].Batter2].IsPlayer));
					}
				}
				return false;
			}
		}
		/// <summary>
		/// True in a career match with a valid current innings when the current bowler's
		/// description is flagged IsPlayer.
		/// </summary>
		public bool ShouldBowl {
			get {
				if (TeamManager.Instance.BattingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BattingTeam)) return false;
				if (TeamManager.Instance.BowlingTeam == null) return false;
				if (!TeamManager.Instance.TeamList.ContainsKey(TeamManager.Instance.BowlingTeam)) return false;
				return (IsCareer && state.Count > 0 &&
					(this.InningStatistics != null) && (InningNumber < this.InningStatistics.Length) && (InningNumber > -1) && (this.InningStatistics[InningNumber] != null) &&
					PlayerDescriptionManager.Instance.List.ContainsKey(bowler.Name) && PlayerDescriptionManager.Instance.List[bowler.Name].IsPlayer);
			}
		}
		/// <summary>
		/// Returns a 0..1 settledness factor for the striker. It takes the batsman's average shot
		/// probability against the bowlers and scales it by how far their ball count has progressed
		/// towards an expected settling length. A format bonus is then added.
		/// </summary>
		public float GetSettled () {

			// Short formats count as fully settled at once.
			if (Mode == GameMode.Beach || Mode == GameMode.Community || Mode == GameMode.HongKongSixes)
				return 1;

			float highSpin = 1;
			if (!QuickSim) {
				// Outside QuickSim, the mean of the pitch's spin, seam and swing later scales the
				// settling length. For example, a mean of 1.2 stretches 26 balls to 31.2.
				highSpin = (Pitch.Instance.Description.Spin + Pitch.Instance.Description.Seam + Pitch.Instance.Description.Swing) / 3f;
			}
			// Batsman[Facing] picks the striker, whose record in the current innings holds the
			// per-bowler shot probabilities.
			BatsmanStatistics bat = this.InningStatistics[InningNumber].Batsman[Batsman[this.InningStatistics[InningNumber].Facing].Name];
			float prob = 0, c_prob = 0;
			// prob is a mean of means. For each bowler in BowlingOrder, the non-negative shot
			// probabilities are averaged, then those averages are averaged across bowlers that had
			// at least one. Bowlers at 0.6 and 1.0 give 0.8. Negative entries are skipped, and
			// with no data at all prob stays 0.
			foreach (string key in this.InningStatistics[InningNumber].BowlingOrder) {
				float shot_prob = 0;
				float shot_c_prob = 0;
				foreach (string key_shot in ShotDescriptionManager.Instance.ShotList.Keys) {
					float shot_adjust_prob = bat.GetShotProbability(key, key_shot);
					if (shot_adjust_prob >= 0) {
						shot_prob += shot_adjust_prob;
						shot_c_prob++;
					}
				}
				if (shot_c_prob > 0) {
					shot_prob /= shot_c_prob;
					prob += shot_prob;
					c_prob++;
				}
			}
			if (c_prob > 0)
				prob /= c_prob;
			{
				// Strike rate minus 100 is clamped to ±30 and scaled to -1..1, so 115 gives 0.5
				// and 160 gives 1. Timing becomes a fraction capped at 0.95.
				float adjust_strikerate = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRate(Mode) - 100f;
				if (adjust_strikerate < -30)
					adjust_strikerate = -30;
				if (adjust_strikerate > 30)
					adjust_strikerate = 30;
				adjust_strikerate /= 30f;
				float adjust_timing = Math.Min (PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f, 0.95f);

				// level is 3 while the CPU bats, else 4 minus the options level.
				float level = 3;
				if (!TeamManager.Instance.IsCPUBatting())
					level = 4 - (int)OptionsManager.Instance.Level;

				// The int cast truncates this factor to 1 when the integer options level is 0 or
				// 4, and to 0 for 1 to 3. So timing only shortens the length at those two levels.
				adjust_timing *= (int)(Math.Abs((2 - (int)(OptionsManager.Instance.Level)) / 2f));
				// Expected balls to settle, by format. Trace for level 3, timing factor 0 and
				// strike adjust 0: the default gives 2 + 24 = 26, Test gives 8 + 56 = 64, and
				// OneDay gives 4 + 40 = 44. A higher strike rate or a counted timing shortens it.
				float overs = (4f - level) * 2f + 12f * (2f - adjust_timing) - adjust_strikerate * level;

				if (Mode == GameMode.Test)
					overs = (4f - level) * 8f + 28f * (2f - adjust_timing - adjust_strikerate * 0.5f);
				else if (Mode == GameMode.OneDay)
					overs = (4f - level) * 4f + 20f * (2f - adjust_timing) - adjust_strikerate * level;
				overs *= highSpin;
				// Balls divided by that length is clamped to 0..1 before scaling to 100, then
				// multiplied by prob and truncated to a whole percentage. Thirteen balls of 26 at
				// prob 0.8 gives 40, so 0.4.
				int max_bat_chance = (int)(prob * Math.Max(0, Math.Min(1, bat.Balls / overs) * 100));
				float settledFactor = max_bat_chance / 100f;

				// The format bonus is capped at 1. T20 turns 0.4 into 0.5, OneDay, Pro40 and Pro45
				// add 0.075, and other formats such as Test get none.
				if (Mode == GameMode.Beach || Mode == GameMode.Community || Mode == GameMode.HongKongSixes)
					settledFactor = Math.Min (1f, settledFactor + 0.125f);
				else if (Mode == GameMode.T20)
					settledFactor = Math.Min (1f, settledFactor + 0.1f);
				else if (Mode == GameMode.OneDay || Mode == GameMode.Pro40 || Mode == GameMode.Pro45)
					settledFactor = Math.Min (1f, settledFactor + 0.075f);
				return settledFactor;
			}
		}
		/// <summary>
		/// Same calculation as GetSettled() but for the batsman at index idx of Batsman rather than
		/// the striker. idx must point at a batsman who has a record in the current innings,
		/// because Batsman[idx].Name keys that lookup directly.
		/// </summary>
		public float GetSettled (int idx) {

			if (Mode == GameMode.Beach || Mode == GameMode.Community || Mode == GameMode.HongKongSixes)
				return 1;

			float highSpin = 1;
			if (!QuickSim) {
				highSpin = (Pitch.Instance.Description.Spin + Pitch.Instance.Description.Seam + Pitch.Instance.Description.Swing) / 3f;
			}
			BatsmanStatistics bat = this.InningStatistics[InningNumber].Batsman[Batsman[idx].Name];
			float prob = 0, c_prob = 0;
			// Same mean of per-bowler shot-probability means as above, with negative entries
			// skipped.
			foreach (string key in this.InningStatistics[InningNumber].BowlingOrder) {
				float shot_prob = 0;
				float shot_c_prob = 0;
				foreach (string key_shot in ShotDescriptionManager.Instance.ShotList.Keys) {
					float shot_adjust_prob = bat.GetShotProbability(key, key_shot);
					if (shot_adjust_prob >= 0) {
						shot_prob += shot_adjust_prob;
						shot_c_prob++;
					}
				}
				if (shot_c_prob > 0) {
					shot_prob /= shot_c_prob;
					prob += shot_prob;
					c_prob++;
				}
			}
			if (c_prob > 0)
				prob /= c_prob;
			{
				float adjust_strikerate = PlayerDescriptionManager.Instance.ActiveBatsmanDescription.DefaultStrikeRate(Mode) - 100f;
				if (adjust_strikerate < -30)
					adjust_strikerate = -30;
				if (adjust_strikerate > 30)
					adjust_strikerate = 30;
				adjust_strikerate /= 30f;
				float adjust_timing = Math.Min(PlayerDescriptionManager.Instance.ActiveBatsmanDescription.Timing / 100f, 0.95f);
				
				float level = 3;
				if (!TeamManager.Instance.IsCPUBatting())
					level = 4 - (int)OptionsManager.Instance.Level;

				// Same truncation as above: timing counts only at integer options levels 0 and 4.
				adjust_timing *= (int)(Math.Abs((2 - (int)(OptionsManager.Instance.Level)) / 2f));
				float overs = (4f - level) * 2f + 12f * (2f - adjust_timing) - adjust_strikerate * level;

				if (Mode == GameMode.Test)
					overs = (4f - level) * 8f + 28f * (2f - adjust_timing - adjust_strikerate * 0.5f);
				else if (Mode == GameMode.OneDay)
					overs = (4f - level) * 4f + 20f * (2f - adjust_timing) - adjust_strikerate * level;
				overs *= highSpin;
				// A batsman 52 balls into a 64-ball Test length at prob 0.5 gives 81.25 × 0.5,
				// truncated to 40, which is 0.4. Test then gets no format bonus.
				int max_bat_chance = (int)(prob * Math.Max (0, Math.Min (1, bat.Balls / overs) * 100));
				float settledFactor = max_bat_chance / 100f;

				if (Mode == GameMode.Beach || Mode == GameMode.Community || Mode == GameMode.HongKongSixes)
					settledFactor = Math.Min(1f, settledFactor + 0.125f);
				else if (Mode == GameMode.T20)
					settledFactor = Math.Min (1f, settledFactor + 0.1f);
				else if (Mode == GameMode.OneDay || Mode == GameMode.Pro40 || Mode == GameMode.Pro45)
					settledFactor = Math.Min (1f, settledFactor + 0.075f);
				return settledFactor;
			}
		}
	}
}
