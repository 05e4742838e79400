/*
 * Restores a match from a line-per-value save file (LoadGameFB) or from a text blob
 * (DeserializeGame), writes part of the match state to a stream (Save), and packs or unpacks the
 * live positions of the players, ball and stumps as text (SerializeUpdate, DeserializeUpdate).
 * Every reader takes lines in a fixed order, so the text must match field for field or every later
 * value shifts. Both loaders delete the pitch image, reload pitch descriptions, parse their
 * fields, then pass the test-mode flag to each existing actor and run the same Reset sequence.
 * SerializeUpdate and DeserializeUpdate must visit the actors in the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Cricket.Main
{
	public partial class GameInstance
	{
		/// <summary>
		/// Reads a save file line by line; a missing line makes ReadLine return null, and the
		/// CompareTo or Parse on it then throws. The file's first line is read and discarded.
		/// </summary>
		public void LoadGameFB(string filename)
		{
			// Starts as not networked, not hosting and tournament not finished; a tournament save
			// can set isTournamentDone back to true further down.
			isTournamentDone = false;
			isNetworked = false;
			isHosting = false;
			// The pitch image is removed before the pitch descriptions are reloaded from the data
			// file.
			if (File.Exists(".\\textures\\pitch.png"))
			{
				File.Delete(".\\textures\\pitch.png");
			}
			Main.GameObject.PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
			StreamReader reader = new StreamReader(filename);
			reader.ReadLine();
			// A flag line of exactly "1" means a pitch-wear block follows; any other text skips it
			// and goes straight to the keeper names.
			bool hasPitchState = reader.ReadLine().CompareTo("1") == 0;
			if (hasPitchState)
			{
				// These parses pass no culture, so they use the current culture, unlike the
				// stamina lines, which use the invariant culture.
				day = int.Parse(reader.ReadLine());
				over = int.Parse(reader.ReadLine());
				ballAge = int.Parse(reader.ReadLine());
				inningBreak = int.Parse(reader.ReadLine());
				lastInningBreak = int.Parse(reader.ReadLine());
				deteriorate = float.Parse(reader.ReadLine());
				// Each rough cell takes four lines (wear, image index, two offsets), with x as the
				// outer loop. A 10 by 10 grid would take 400 lines.
				for (int x = 0; x < ROUGH_W; x++)
				{
					for (int y = 0; y < ROUGH_H; y++)
					{
						rough[x, y] = float.Parse(reader.ReadLine());
						roughImg[x, y] = int.Parse(reader.ReadLine());
						roughOfs[x, y, 0] = int.Parse(reader.ReadLine());
						roughOfs[x, y, 1] = int.Parse(reader.ReadLine());
					}
				}
			}
			var teamManager = Main.GameObject.TeamManager.Instance;
			var playerManager = Main.GameObject.PlayerDescriptionManager.Instance;
			// The keepers are stored under the batting and bowling team keys that are current
			// before this load; the team flags further down can change those keys afterwards.
			teamManager.TeamList[teamManager.BattingTeam].Keeper = reader.ReadLine();
			teamManager.TeamList[teamManager.BowlingTeam].Keeper = reader.ReadLine();
			// Read consumes its own block, which sits between the keeper names and the
			// batting-team flag.
			Read(reader);
			// A "1" flag is followed by the team name and exactly Expected player names. The list
			// is cleared first, so the names replace the old line-up rather than adding to it. The
			// name must already be a TeamList key.
			if (reader.ReadLine().CompareTo("1") == 0)
			{
				teamManager.BattingTeam = reader.ReadLine();
				teamManager.TeamList[teamManager.BattingTeam].Players.Clear();
				for (int i = 0; i < Expected; i++)
				{
					teamManager.TeamList[teamManager.BattingTeam].Players.Add(reader.ReadLine());
				}
			}
			if (reader.ReadLine().CompareTo("1") == 0)
			{
				teamManager.BowlingTeam = reader.ReadLine();
				teamManager.TeamList[teamManager.BowlingTeam].Players.Clear();
				for (int i = 0; i < Expected; i++)
				{
					teamManager.TeamList[teamManager.BowlingTeam].Players.Add(reader.ReadLine());
				}
			}
			// Exactly 22 lines of "name,stamina". For example, "X,0.75" sets X's stamina to 0.75.
			// Every name must already be in the player list, or the indexer throws.
			for (int i = 0; i < 22; i++)
			{
				string[] parts = reader.ReadLine().Split(',');
				playerManager.List[parts[0]].Stamina = float.Parse(parts[1], CultureInfo.InvariantCulture);
			}
			// "1" selects a tournament and "2" a series; any other value leaves both false and
			// skips the whole block up to the OverEnd resets.
			string competition = reader.ReadLine();
			isTournament = competition.CompareTo("1") == 0;
			isSeries = competition.CompareTo("2") == 0;
			if (isTournament || isSeries)
			{
				if (isSeries)
				{
					// Only a series has this extra games line, which comes before the location.
					seriesGames = int.Parse(reader.ReadLine());
				}
				tournamentLocation = reader.ReadLine();
				knockoutStage = int.Parse(reader.ReadLine());
				bestOf = int.Parse(reader.ReadLine());
				int count = int.Parse(reader.ReadLine());
				// Each pool is its name and team count, then for each team: name, control code,
				// wins, losses, draws and a result count. A repeated pool or team name throws from
				// Add.
				teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
				for (int i = 0; i < count; i++)
				{
					string poolName = reader.ReadLine();
					int teamCount = int.Parse(reader.ReadLine());
					teams.Add(poolName, new SortedDictionary<string, TournamentTeam>());
					for (int j = 0; j < teamCount; j++)
					{
						string teamName = reader.ReadLine();
						TournamentTeam team = new TournamentTeam(teamName, (Main.GameObject.TeamManager.Control)int.Parse(reader.ReadLine()));
						team.Wins = int.Parse(reader.ReadLine());
						team.Losses = int.Parse(reader.ReadLine());
						team.Draws = int.Parse(reader.ReadLine());
						int resultCount = int.Parse(reader.ReadLine());
						for (int k = 0; k < resultCount; k++)
						{
							// Each result starts with a line that is discarded, so one result
							// takes eight lines.
							reader.ReadLine();
							TournamentResult result = new TournamentResult();
							string firstTeam = reader.ReadLine();
							// Runs are parsed as integers and stored as floats, so a value such as
							// "12.5" throws here.
							result.Runs.Add(firstTeam, (float)int.Parse(reader.ReadLine()));
							result.Wickets.Add(firstTeam, int.Parse(reader.ReadLine()));
							result.Overs.Add(firstTeam, float.Parse(reader.ReadLine()));
							string secondTeam = reader.ReadLine();
							result.Runs.Add(secondTeam, (float)int.Parse(reader.ReadLine()));
							result.Wickets.Add(secondTeam, int.Parse(reader.ReadLine()));
							result.Overs.Add(secondTeam, float.Parse(reader.ReadLine()));
							team.Result.Add(result);
						}
						teams[poolName].Add(teamName, team);
					}
				}
				count = int.Parse(reader.ReadLine());
				// Fixtures are grouped by name. Each fixture takes four lines: home, away, start
				// time and venue.
				fixture = new Dictionary<string, List<TournamentFixture>>();
				for (int i = 0; i < count; i++)
				{
					string group = reader.ReadLine();
					int fixtureCount = int.Parse(reader.ReadLine());
					fixture.Add(group, new List<TournamentFixture>());
					for (int j = 0; j < fixtureCount; j++)
					{
						string home = reader.ReadLine();
						string away = reader.ReadLine();
						int time = int.Parse(reader.ReadLine());
						string venue = reader.ReadLine();
						TournamentFixture match = new TournamentFixture(group, home, away, this);
						match.Time = time;
						match.Venue = venue;
						fixture[group].Add(match);
					}
				}
				count = int.Parse(reader.ReadLine());
				gameNumber = new Dictionary<string, int>();
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadLine();
					gameNumber.Add(key, int.Parse(reader.ReadLine()));
				}
				// This flag is parsed as an integer, so unlike the string flags a non-numeric line
				// throws instead of reading as false.
				TournamentKnockout = int.Parse(reader.ReadLine()) == 1;
				tournamentTeams = int.Parse(reader.ReadLine());
				pools = int.Parse(reader.ReadLine());
				string currentGroup = reader.ReadLine();
				// An empty group line means there is no current fixture and no further lines for
				// it. Otherwise home and away follow, read left to right as arguments, then time
				// and venue.
				if (currentGroup.Length > 0)
				{
					currentFixture = new TournamentFixture(currentGroup, reader.ReadLine(), reader.ReadLine(), this);
					currentFixture.Time = int.Parse(reader.ReadLine());
					currentFixture.Venue = reader.ReadLine();
				}
				tournamentWinner = reader.ReadLine();
				isTournamentDone = reader.ReadLine().CompareTo("1") == 0;
				// The stage is read as a raw integer and cast, so a value outside TournamentStages
				// is kept as is.
				tournamentStage = (GameInstance.TournamentStages)int.Parse(reader.ReadLine());
				count = int.Parse(reader.ReadLine());
				tournamentResult = new List<string>();
				for (int i = 0; i < count; i++)
				{
					tournamentResult.Add(reader.ReadLine());
				}
				// Stats for unknown players are skipped by consuming their 23 lines, so following
				// reads stay aligned.
				count = int.Parse(reader.ReadLine());
				for (int i = 0; i < count; i++)
				{
					string name = reader.ReadLine();
					if (playerManager.List.ContainsKey(name))
					{
						// The 23 lines are 21 counters (HighestNotOut is trimmed and read as 1 for
						// true) followed by batting and bowling form as floats.
						var stats = playerManager.List[name];
						stats.Runs = int.Parse(reader.ReadLine());
						stats.BallsFaced = int.Parse(reader.ReadLine());
						stats.Fours = int.Parse(reader.ReadLine());
						stats.Sixes = int.Parse(reader.ReadLine());
						stats.Hundreds = int.Parse(reader.ReadLine());
						stats.Fifties = int.Parse(reader.ReadLine());
						stats.NotOuts = int.Parse(reader.ReadLine());
						stats.HighestScore = int.Parse(reader.ReadLine());
						stats.HighestNotOut = int.Parse(reader.ReadLine().Trim()) == 1;
						stats.Innings = int.Parse(reader.ReadLine());
						stats.RunsConceded = int.Parse(reader.ReadLine());
						stats.Wickets = int.Parse(reader.ReadLine());
						stats.Balls = int.Parse(reader.ReadLine());
						stats.MostWickets = int.Parse(reader.ReadLine());
						stats.MostRuns = int.Parse(reader.ReadLine());
						stats.FourWicketHauls = int.Parse(reader.ReadLine());
						stats.FiveWicketHauls = int.Parse(reader.ReadLine());
						stats.TenWicketHauls = int.Parse(reader.ReadLine());
						stats.Catches = int.Parse(reader.ReadLine());
						stats.Runouts = int.Parse(reader.ReadLine());
						stats.Stumpings = int.Parse(reader.ReadLine());
						stats.BattingForm = float.Parse(reader.ReadLine());
						stats.BowlingForm = float.Parse(reader.ReadLine());
					}
					else
					{
						for (int k = 0; k < 23; k++)
						{
							reader.ReadLine();
						}
					}
				}
			}
			// The first innings always has OverEnd cleared; the second is cleared only when
			// inningNumber is above zero, so inningStatistics[1] is not touched in the first
			// innings.
			inningStatistics[0].OverEnd = false;
			if (inningNumber > 0)
			{
				inningStatistics[1].OverEnd = false;
			}
			started = true;
			if (IsCareer)
			{
				// Career saves replace both manager dictionaries with empty ones before LoadSingle
				// fills them. Anything set on the earlier entries in this method no longer reaches
				// the new dictionaries.
				playerManager.List = new Dictionary<string, Main.GameObject.PlayerDescription>();
				teamManager.TeamList = new Dictionary<string, Main.GameObject.Team>();
				int count = int.Parse(reader.ReadLine());
				for (int i = 0; i < count; i++)
				{
					playerManager.LoadSingle(reader);
				}
				count = int.Parse(reader.ReadLine());
				for (int i = 0; i < count; i++)
				{
					teamManager.LoadSingle(reader);
				}
			}
			reader.Close();
			FieldSet.Clear();
			// Passes the test-mode flag to each actor that exists; the null checks let a load run
			// before the actors are created.
			bool isTest = mode == GameInstance.GameMode.Test;
			for (int i = 0; i < Fielders; i++)
			{
				if (fielder != null && fielder[i] != null)
				{
					fielder[i].Test = isTest;
				}
			}
			if (batsman != null && batsman[0] != null)
			{
				batsman[0].Test = isTest;
			}
			if (batsman != null && batsman[1] != null)
			{
				batsman[1].Test = isTest;
			}
			if (bowler != null)
			{
				bowler.Test = isTest;
			}
			if (wicketKeeper != null)
			{
				wicketKeeper.Test = isTest;
			}
			global::Utility.Input.SDL.UseGamepad = false;
			// The resets run only after all state is parsed, in this order.
			ResetField();
			ResetBowler();
			ResetBall();
			ResetKeeper();
			ResetFielder(true);
			ResetStumps();
			ResetUmpires();
			ResetCamera();
			ResetBatsman();
			// -1 is the value Save writes back unchanged for the target runs.
			dlTargetRuns = -1;
		}

		/// <summary>
		/// Appends the state of each actor to one builder in a fixed order: two batsmen, bowler,
		/// keeper, Fielders fielders, ball, two stumps. Every one of these must be non-null.
		/// </summary>
		public string SerializeUpdate()
		{
			StringBuilder builder = new StringBuilder();
			batsman[0].Serialize(builder);
			batsman[1].Serialize(builder);
			bowler.Serialize(builder);
			wicketKeeper.Serialize(builder);
			for (int i = 0; i < Fielders; i++)
			{
				fielder[i].Serialize(builder);
			}
			Main.GameObject.Ball.Instance.Serialize(builder);
			stump[0].Serialize(builder);
			stump[1].Serialize(builder);
			return builder.ToString();
		}

		/// <summary>
		/// The argument is the serialized text itself and is read as a string, not as a file
		/// path.
		/// </summary>
		public void DeserializeUpdate(string text)
		{
			// Reads in exactly the order SerializeUpdate writes. If any Deserialize reads more or
			// fewer lines than its Serialize wrote, every actor after it gets shifted data.
			StringReader reader = new StringReader(text);
			batsman[0].Deserialize(reader);
			batsman[1].Deserialize(reader);
			bowler.Deserialize(reader);
			wicketKeeper.Deserialize(reader);
			for (int i = 0; i < Fielders; i++)
			{
				fielder[i].Deserialize(reader);
			}
			Main.GameObject.Ball.Instance.Deserialize(reader);
			stump[0].Deserialize(reader);
			stump[1].Deserialize(reader);
			reader.Close();
		}

		/// <summary>
		/// Same parsing as LoadGameFB for the pitch and team sections, but from a string, with no
		/// leading line to discard and no competition block. Any exception is caught and only
		/// logged when debug output and VERBOSE are both on, so state parsed before the failure
		/// stays in place.
		/// </summary>
		public void DeserializeGame(string text)
		{
			try
			{
				isTournamentDone = false;
				if (File.Exists(".\\textures\\pitch.png"))
				{
					File.Delete(".\\textures\\pitch.png");
				}
				Main.GameObject.PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
				StringReader reader = new StringReader(text);
				bool hasPitchState = reader.ReadLine().CompareTo("1") == 0;
				if (hasPitchState)
				{
					day = int.Parse(reader.ReadLine());
					over = int.Parse(reader.ReadLine());
					ballAge = int.Parse(reader.ReadLine());
					inningBreak = int.Parse(reader.ReadLine());
					lastInningBreak = int.Parse(reader.ReadLine());
					deteriorate = float.Parse(reader.ReadLine());
					for (int x = 0; x < ROUGH_W; x++)
					{
						for (int y = 0; y < ROUGH_H; y++)
						{
							rough[x, y] = float.Parse(reader.ReadLine());
							roughImg[x, y] = int.Parse(reader.ReadLine());
							roughOfs[x, y, 0] = int.Parse(reader.ReadLine());
							roughOfs[x, y, 1] = int.Parse(reader.ReadLine());
						}
					}
				}
				// Deserialize consumes a block here, in the slot where the file loader reads
				// keeper names and calls Read.
				Deserialize(reader);
				var teamManager = Main.GameObject.TeamManager.Instance;
				var playerManager = Main.GameObject.PlayerDescriptionManager.Instance;
				if (reader.ReadLine().CompareTo("1") == 0)
				{
					teamManager.BattingTeam = reader.ReadLine();
					teamManager.TeamList[teamManager.BattingTeam].Players.Clear();
					for (int i = 0; i < Expected; i++)
					{
						teamManager.TeamList[teamManager.BattingTeam].Players.Add(reader.ReadLine());
					}
				}
				if (reader.ReadLine().CompareTo("1") == 0)
				{
					teamManager.BowlingTeam = reader.ReadLine();
					teamManager.TeamList[teamManager.BowlingTeam].Players.Clear();
					for (int i = 0; i < Expected; i++)
					{
						teamManager.TeamList[teamManager.BowlingTeam].Players.Add(reader.ReadLine());
					}
				}
				for (int i = 0; i < 22; i++)
				{
					string[] parts = reader.ReadLine().Split(',');
					playerManager.List[parts[0]].Stamina = float.Parse(parts[1], CultureInfo.InvariantCulture);
				}
				// The active batsman and bowler names follow the 22 stamina lines. Tournament and
				// series are then forced off, because this text carries no competition data.
				playerManager.ActiveBatsman = reader.ReadLine();
				playerManager.ActiveBowler = reader.ReadLine();
				isTournament = false;
				isSeries = false;
				inningStatistics[0].OverEnd = false;
				if (inningNumber > 0)
				{
					inningStatistics[1].OverEnd = false;
				}
				reader.Close();
				// The pitch is rebuilt in two cases. The first needs a set mode, a pitch, no
				// tournament or series, and test false. The second needs the relative pitch image
				// to be missing, a pitch, and no tournament or series. The rebuild writes the
				// image, reloads the spritesheet, generates the field and then binds it to this
				// instance.
				if ((mode != GameInstance.GameMode.None && PitchDescription != null && !IsTournament && !IsSeries && !test) || (!File.Exists(".\\textures\\pitch.png") && PitchDescription != null && !IsTournament && !IsSeries))
				{
					PitchDescription.GeneratePitch(APPFOLDER + "\\textures\\pitch.png", false, false, true, mode);
					Resources.Sprites.SpritesheetManager.Instance.ReloadSpritesheet(APPFOLDER + "\\textures\\set_pitch.ss");
					Main.GameObject.Field.Instance.Generate(PitchDescription, true, Mode);
					Main.GameObject.Field.Instance.SetInstance(this);
				}
				started = true;
				FieldSet.Clear();
				bool isTest = mode == GameInstance.GameMode.Test;
				for (int i = 0; i < Fielders; i++)
				{
					if (fielder != null && fielder[i] != null)
					{
						fielder[i].Test = isTest;
					}
				}
				if (batsman != null && batsman[0] != null)
				{
					batsman[0].Test = isTest;
				}
				if (batsman != null && batsman[1] != null)
				{
					batsman[1].Test = isTest;
				}
				if (bowler != null)
				{
					bowler.Test = isTest;
				}
				if (wicketKeeper != null)
				{
					wicketKeeper.Test = isTest;
				}
				global::Utility.Input.SDL.UseGamepad = false;
				// With clouds null, a later Save writes the single 0 weather flag.
				clouds = null;
				ResetField();
				ResetBowler();
				ResetBall();
				ResetKeeper();
				ResetFielder(true);
				ResetStumps();
				ResetUmpires();
				ResetCamera();
				ResetBatsman();
				dlTargetRuns = -1;
			}
			catch (Exception ex)
			{
				// The message and the stack trace are logged under the same two conditions, one
				// after the other.
				if (Main.GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
				{
					NOPLn(new object[] { ex.Message });
				}
				if (Main.GameObject.OptionsManager.Instance.OUT_DEBUG && VERBOSE)
				{
					NOPLn(new object[] { ex.StackTrace });
				}
			}
		}

		/// <summary>
		/// Writes, in order: the water grid (row-major, ROWS times COLUMNS lines), weather, over
		/// limits, restriction tables, innings statistics, a mode code, actors, pitch and weather
		/// details, and team controls. Every value goes on its own line.
		/// </summary>
		public void Save(StreamWriter dat)
		{
			for (int row = 0; row < Main.GameObject.Field.ROWS; row++)
			{
				for (int column = 0; column < Main.GameObject.Field.COLUMNS; column++)
				{
					dat.WriteLine(Main.GameObject.Field.Instance.GetWater(row, column));
				}
			}
			// Weather is a flag line, then 13 values when clouds exist. Booleans are written as 1
			// or 0.
			if (clouds != null)
			{
				dat.WriteLine(1);
				dat.WriteLine(clouds.Time1);
				dat.WriteLine(clouds.Time2);
				dat.WriteLine(clouds.Time3);
				dat.WriteLine(clouds.Time4);
				dat.WriteLine(clouds.RainDensity);
				dat.WriteLine(clouds.ChanceRain);
				dat.WriteLine(clouds.IsDangerous ? 1 : 0);
				dat.WriteLine(clouds.StartTime);
				dat.WriteLine(clouds.StopTime);
				dat.WriteLine(clouds.TotalTimeLost);
				dat.WriteLine(clouds.CheckTimeLost ? 1 : 0);
				dat.WriteLine(clouds.LastProbability);
				dat.WriteLine(clouds.RainProbability);
			}
			else
			{
				dat.WriteLine(0);
			}
			dat.WriteLine(dlTargetRuns);
			dat.WriteLine(oldMaximumOvers);
			dat.WriteLine(maximumOvers);
			dat.WriteLine(abandonOvers);
			// Each list is written as its count, then each array's length, then its elements. A
			// list holding one two-element array writes 1, 2 and then the two values.
			dat.WriteLine(origSlogOver.Count);
			for (int i = 0; i < origSlogOver.Count; i++)
			{
				dat.WriteLine(origSlogOver[i].Length);
				for (int j = 0; j < origSlogOver[i].Length; j++)
				{
					dat.WriteLine(origSlogOver[i][j]);
				}
			}
			dat.WriteLine(origFieldRestrictions.Count);
			for (int i = 0; i < origFieldRestrictions.Count; i++)
			{
				dat.WriteLine(origFieldRestrictions[i].Length);
				for (int j = 0; j < origFieldRestrictions[i].Length; j++)
				{
					dat.WriteLine(origFieldRestrictions[i][j]);
				}
			}
			dat.WriteLine(inningNumber);
			// The bound is inclusive, so inningNumber 1 saves both the first and second innings.
			for (int i = 0; i <= inningNumber; i++)
			{
				inningStatistics[i].Save(dat);
			}
			// Test matches write a code chosen by maxDays: 5 gives 3, 4 gives 12, 3 gives 11 and 2
			// gives 10. Any other day count writes no mode line. Non-test matches write 9 when
			// split, otherwise the numeric mode.
			if (mode == GameInstance.GameMode.Test)
			{
				if (maxDays == 5)
				{
					dat.WriteLine(3);
				}
				else if (maxDays == 4)
				{
					dat.WriteLine(12);
				}
				else if (maxDays == 3)
				{
					dat.WriteLine(11);
				}
				else if (maxDays == 2)
				{
					dat.WriteLine(10);
				}
			}
			else if (isSplit)
			{
				dat.WriteLine(9);
			}
			else
			{
				dat.WriteLine((int)mode);
			}
			// The fielder count is followed by each fielder's name, current position and original
			// position. Every fielder element must be non-null here.
			dat.WriteLine(fielder.Length);
			for (int i = 0; i < fielder.Length; i++)
			{
				dat.WriteLine(fielder[i].Name);
				// Vectors are written as comma-joined components in the invariant culture's number
				// format.
				dat.WriteLine(fielder[i].Position.X.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].Position.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(fielder[i].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
			}
			// Each single actor gets a 1 or 0 presence flag. On 1 its name and two vectors follow;
			// on 0 nothing follows.
			if (wicketKeeper != null)
			{
				dat.WriteLine(1);
				dat.WriteLine(wicketKeeper.Name);
				dat.WriteLine(wicketKeeper.Position.X.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.Position.Y.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.Position.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(wicketKeeper.OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				dat.WriteLine(0);
			}
			if (bowler != null)
			{
				dat.WriteLine(1);
				dat.WriteLine(bowler.Name);
				dat.WriteLine(bowler.Position.X.ToString(CultureInfo.InvariantCulture) + "," + bowler.Position.Y.ToString(CultureInfo.InvariantCulture) + "," + bowler.Position.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(bowler.OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + bowler.OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + bowler.OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				dat.WriteLine(0);
			}
			if (batsman != null)
			{
				// Both batsmen share one flag, so a non-null array with a null element throws
				// here.
				dat.WriteLine(1);
				dat.WriteLine(batsman[0].Name);
				dat.WriteLine(batsman[0].Position.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].Position.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(batsman[0].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(batsman[1].Name);
				dat.WriteLine(batsman[1].Position.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].Position.Z.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(batsman[1].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				dat.WriteLine(0);
			}
			// The pitch block is seven lines when a pitch is set, otherwise one blank line. Wind
			// is saved as X and Y only. Temperature and humidity are written with the writer's own
			// number format.
			if (PitchDescription != null)
			{
				var description = Main.GameObject.Pitch.Instance.Description;
				dat.WriteLine(PitchDescription.Name);
				dat.WriteLine(description.Temperature);
				dat.WriteLine(description.Humidity);
				dat.WriteLine(description.Wind.X.ToString(CultureInfo.InvariantCulture) + "," + description.Wind.Y.ToString(CultureInfo.InvariantCulture));
				dat.WriteLine(Main.GameObject.TimeManager.Instance.Time);
				dat.WriteLine(Main.GameObject.TeamManager.Instance.BattingTeam);
				dat.WriteLine(Main.GameObject.TeamManager.Instance.BowlingTeam);
			}
			else
			{
				dat.WriteLine();
			}
			// Controls are written as a count followed by key and integer pairs, in the order the
			// dictionary enumerates its keys.
			var controls = Main.GameObject.TeamManager.Instance.Controls;
			dat.WriteLine(controls.Keys.Count);
			foreach (string key in controls.Keys)
			{
				dat.WriteLine(key);
				dat.WriteLine((int)controls[key]);
			}
		}
	}
}
