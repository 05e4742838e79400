/*
 * Saves and restores a game's state as plain text, one value per line, and holds the field-placing
 * and powerplay checks used during play. Serialize writes the water grid, over limits, slog-over
 * and field-restriction tables, innings, mode, player positions, pitch conditions, clock and team
 * controls in a fixed order, and Deserialize reads them back in that same order, so the two must
 * change together. Read takes a StreamReader in a different layout: it has an optional cloud and
 * rain section after the water grid, reads the clock and team names only inside the pitch section,
 * and reads no toss winner line. All three write into the shared Field, Pitch, TimeManager,
 * TeamManager and PlayerDescriptionManager instances as well as this object's fields. FixField and
 * the powerplay methods compare the current inning's over count with the restriction table, the
 * maximum overs, the powerplay duration and the slog-over windows.
 */
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        /// <summary>
        /// Appends the state to dat with one AppendLine per value and no field names, so a reader
        /// depends on position alone. Sections that may be absent start with a 1/0 flag or, for the
        /// pitch, a name line that is empty when there is no pitch.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {

             // Water values are written row by row, ROWS times COLUMNS lines in all, with GetWater
             // taking the row index first.
             for (int i = 0; i < Field.ROWS; i++) {
				 for (int j = 0; j < Field.COLUMNS; j++) {
                     dat.AppendLine("" + Field.Instance.GetWater(i,j));
                 }
            }
            
            // These integers are formatted with the current culture, as are the temperature,
            // humidity and time further down, and the matching reads parse them the same way.
            dat.AppendLine("" + dlTargetRuns);
            dat.AppendLine("" + oldMaximumOvers);
            dat.AppendLine("" + maximumOvers);
            dat.AppendLine("" + abandonOvers);
            // Each table is written as its row count, then for each row its length and one line
            // per value, so rows of different lengths round-trip; {{0,10,2},{10,40,5}} becomes
            // 2,3,0,10,2,3,10,40,5.
            dat.AppendLine("" + origSlogOver.Count);
            for(int i = 0; i < origSlogOver.Count; i++){
                int[] mat = origSlogOver[i];
                dat.AppendLine("" + mat.Length);
                for(int j = 0; j < mat.Length; j++){
                    dat.AppendLine("" + mat[j]);
                }
            }
            dat.AppendLine("" + origFieldRestrictions.Count);
            for(int i = 0; i < origFieldRestrictions.Count; i++){
                int[] mat = origFieldRestrictions[i];
                dat.AppendLine("" + mat.Length);
                for(int j = 0; j < mat.Length; j++){
                    dat.AppendLine("" + mat[j]);
                }
            }

			// Only innings 0 through inningNumber are written, so an inningNumber of -1 writes the
			// number and no statistics.
			dat.AppendLine("" + inningNumber);
            for(int i = 0; i <= inningNumber; i++) {
                inningStatistics[i].Serialize(dat);
            }
            // The mode is stored as its integer value and cast back on load, so the enum's numeric
            // values must stay stable for saved data to load.
            dat.AppendLine("" + (int)mode);
			// Each fielder takes three lines: name, current position and original position.
			dat.AppendLine("" + fielder.Length);
            for(int i = 0; i < fielder.Length; i++) {
                dat.AppendLine(fielder[i].Name);
                // Coordinates use the invariant culture because they are joined with commas; a
                // culture whose decimal mark is a comma would add extra fields and break the Split
                // on load.
                dat.AppendLine(fielder[i].Position.X.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].Position.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(fielder[i].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + fielder[i].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
            }
            // 1 means a three-line wicket keeper record follows, 0 means none does.
            if(wicketKeeper != null) {
                dat.AppendLine("1");
                dat.AppendLine(wicketKeeper.Name);
                dat.AppendLine(wicketKeeper.Position.X.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.Position.Y.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.Position.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(wicketKeeper.OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + wicketKeeper.OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
            } else {
                dat.AppendLine("0");
            }
            if(bowler != null) {
                dat.AppendLine("1");
                dat.AppendLine(bowler.Name);
                dat.AppendLine(bowler.Position.X.ToString(CultureInfo.InvariantCulture) + "," + bowler.Position.Y.ToString(CultureInfo.InvariantCulture) + "," + bowler.Position.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(bowler.OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + bowler.OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + bowler.OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
            } else {
                dat.AppendLine("0");
            }
            // One flag covers both batsmen: when set, batsman[0] and batsman[1] each get name,
            // position and original position, six lines in all.
            if(batsman != null) {
                dat.AppendLine("1");
                dat.AppendLine(batsman[0].Name);
                dat.AppendLine(batsman[0].Position.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].Position.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(batsman[0].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[0].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(batsman[1].Name);
                dat.AppendLine(batsman[1].Position.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].Position.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].Position.Z.ToString(CultureInfo.InvariantCulture));
                dat.AppendLine(batsman[1].OriginalPosition.X.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].OriginalPosition.Y.ToString(CultureInfo.InvariantCulture) + "," + batsman[1].OriginalPosition.Z.ToString(CultureInfo.InvariantCulture));
            } else {
                dat.AppendLine("0");
            }
            // The pitch name doubles as the presence flag: an empty line tells the reader to skip
            // temperature, humidity and wind.
            if (PitchDescription != null) {
                dat.AppendLine(PitchDescription.Name);
                dat.AppendLine("" + Pitch.Instance.Description.Temperature);
                dat.AppendLine("" + Pitch.Instance.Description.Humidity);
                // Wind keeps only X and Y; a null wind is saved as 0,0 and so loads back as a zero
                // vector, not null.
                if (Pitch.Instance.Description.Wind != null) {
                    dat.AppendLine(Pitch.Instance.Description.Wind.X.ToString(CultureInfo.InvariantCulture) + "," + Pitch.Instance.Description.Wind.Y.ToString(CultureInfo.InvariantCulture));
                } else {
                    dat.AppendLine("0,0");
                }
            } else {
                dat.AppendLine();
            }
			// The clock, team names and toss winner are written whether or not a pitch exists.
			dat.AppendLine("" + TimeManager.Instance.Time);
            dat.AppendLine(TeamManager.Instance.BattingTeam);
            dat.AppendLine(TeamManager.Instance.BowlingTeam);
            dat.AppendLine(TeamManager.Instance.WonToss);
            // Controls are written as a count followed by key and integer value pairs.
            dat.AppendLine("" + TeamManager.Instance.Controls.Keys.Count);
            foreach (string key in TeamManager.Instance.Controls.Keys) {
                dat.AppendLine(key);
                dat.AppendLine("" + (int)TeamManager.Instance.Controls[key]);
            }
        }

        /// <summary>
        /// Loads state from a stream whose layout is not the one Serialize writes: a 1/0 cloud flag
        /// and, when 1, thirteen cloud lines follow the water grid, the clock and team names sit
        /// inside the pitch section, and no toss winner is read. A short stream makes ReadLine
        /// return null and the next Parse throw, with earlier fields already changed.
        /// </summary>
        public void Read(StreamReader dat)
        {
			int x, y;
			for (x = 0; x < Field.ROWS; x++) {
				for (y = 0; y < Field.COLUMNS; y++) {
					Field.Instance.SetWater(y, x, float.Parse(dat.ReadLine()));
				}
            }
            
            // Only the exact value 1 turns on the cloud section; any other integer skips it and
            // leaves every cloud value at the zero defaults below.
            bool readClouds = int.Parse(dat.ReadLine()) == 1;
            float time1 = 0, time2 = 0, time3 = 0, time4 = 0;
            int rainDensity = 0;
            float chanceRain = 0;
            float startTime = 0, stopTime = 0, totalTimeLost = 0;
            bool checkTimeLost = false;
            float lastProb = 0, rainProb = 0;

            if(readClouds){
                time1 = float.Parse(dat.ReadLine());
                time2 = float.Parse(dat.ReadLine());
                time3 = float.Parse(dat.ReadLine());
                time4 = float.Parse(dat.ReadLine());
                rainDensity = int.Parse(dat.ReadLine());
                chanceRain = float.Parse(dat.ReadLine());

                // This line is read and dropped so that the lines after it stay aligned.
                dat.ReadLine();
                            
                startTime = float.Parse(dat.ReadLine());
                stopTime = float.Parse(dat.ReadLine());
                totalTimeLost = float.Parse(dat.ReadLine());
                // checkTimeLost is true only when the line is exactly 1.
                checkTimeLost = dat.ReadLine().CompareTo("1") == 0;
                lastProb = float.Parse(dat.ReadLine());
                rainProb = float.Parse(dat.ReadLine());
            }
            
            dlTargetRuns = int.Parse(dat.ReadLine());
            oldMaximumOvers = int.Parse(dat.ReadLine());
            maximumOvers = int.Parse(dat.ReadLine());
            abandonOvers = int.Parse(dat.ReadLine());
            // maxOvers keeps the loaded value for reassignment after Mode is set.
            int maxOvers = maximumOvers;
            // Both tables are rebuilt as new lists, so previous contents are dropped; a row count
            // of 0 gives an empty list.
            int rows = int.Parse(dat.ReadLine());
            origSlogOver = new List<int[]>();
            for(int i = 0; i < rows; i++){
                int cols = int.Parse(dat.ReadLine());
                int[] mat = new int[cols];
                for(int j = 0; j < cols; j++){
                    mat[j] = int.Parse(dat.ReadLine());
                }
                origSlogOver.Add(mat);
            }
            rows = int.Parse(dat.ReadLine());
            origFieldRestrictions = new List<int[]>();
            for(int i = 0; i < rows; i++){
                int cols = int.Parse(dat.ReadLine());
                int[] mat = new int[cols];
                for(int j = 0; j < cols; j++){
                    mat[j] = int.Parse(dat.ReadLine());
                }
                origFieldRestrictions.Add(mat);
            }

			inningNumber = int.Parse(dat.ReadLine());
            bool ignorePrevious = false;
            inningStatistics = new InningStatistics[4];
            // An inningNumber of -1 means no innings were saved: slot 0 gets empty statistics and
            // no statistics lines are read. Otherwise innings 0 through inningNumber are read into
            // an array of four slots.
            if(inningNumber == -1){
                inningStatistics[0] = new InningStatistics();
                ignorePrevious = true;
            }
            if(!ignorePrevious) {
                for(int i = 0; i <= inningNumber; i++) {
                    InningStatistics stats = new InningStatistics();
                    stats.Read(dat);
                    inningStatistics[i] = stats;
                }
            }
            int modeInt = int.Parse(dat.ReadLine());
            Mode = (GameInstance.GameMode)modeInt;

            // Reassigning here means the saved over limit is the one that stays, whatever
            // assigning Mode does to maximumOvers.
            maximumOvers = maxOvers;

			int length = int.Parse(dat.ReadLine());
			// A new fielder array is built only for a positive count; with 0 the existing fielder
			// array is left as it was.
			if (length > 0) {
                fielder = new Player[length];
                for(int i = 0; i < length; i++) {
                    fielder[i] = new Player();
                    fielder[i].Name = dat.ReadLine();
                    string txt = dat.ReadLine();
                    string[] values = txt.Split(',');
                    fielder[i].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                    txt = dat.ReadLine();
                    values = txt.Split(',');
                    fielder[i].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                }
			}
            length = int.Parse(dat.ReadLine());            
            if(length != 0) {
                // An existing wicket keeper object is overwritten in place; a new one is made only
                // if none exists.
                if (wicketKeeper == null) {
                    wicketKeeper = new Player();
                }
                wicketKeeper.Name = dat.ReadLine();
                string txt = dat.ReadLine();
                string[] values = txt.Split(',');
                wicketKeeper.Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                wicketKeeper.OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
            }

            length = int.Parse(dat.ReadLine());
			if (length != 0) {
                if (bowler == null) {
                    bowler = new Player();
                }
				bowler.Name = dat.ReadLine();
				string txt = dat.ReadLine();
				string[] values = txt.Split(',');
				bowler.Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
				txt = dat.ReadLine();
				values = txt.Split(',');
				bowler.OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                // The loaded bowler's name also becomes PlayerDescriptionManager's active bowler.
                PlayerDescriptionManager.Instance.ActiveBowler = bowler.Name;
            }
            length = int.Parse(dat.ReadLine());
            if(length != 0){
                // Both batsmen are created together only when the array is missing; an existing
                // pair is overwritten in place.
                if (batsman == null) {
                    batsman = new Player[2];
                    batsman[0] = new Player();
                    batsman[1] = new Player();
                }
                batsman[0].Name = dat.ReadLine();
                string txt = dat.ReadLine();
                string[] values = txt.Split(',');
                batsman[0].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[0].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                batsman[1].Name = dat.ReadLine();
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[1].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[1].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
            }

			// An empty line means no pitch section: temperature, humidity, wind, clock and team
			// lines are then not read, and the controls count comes next.
			string pdStr = dat.ReadLine();
            if (pdStr.Length > 0) {
                // The description is looked up by name in PitchDescriptionManager's list, and
                // assigning PitchDescription also copies its boundary sizes into Field before it
                // is handed to Pitch.
                PitchDescription = PitchDescriptionManager.Instance.List[pdStr];
                Pitch.Instance.Description = PitchDescription;
                Pitch.Instance.Description.Temperature = float.Parse(dat.ReadLine());
                Pitch.Instance.Description.Humidity = float.Parse(dat.ReadLine());
                pdStr = dat.ReadLine();
                string[] wind = pdStr.Split(',');
                // Wind is rebuilt from two comma-separated values with Z set to 0, so the line
                // must hold at least two fields.
                Pitch.Instance.Description.Wind = new Vector3D(float.Parse(wind[0], CultureInfo.InvariantCulture), float.Parse(wind[1], CultureInfo.InvariantCulture), 0);
                TimeManager.Instance.Time = float.Parse(dat.ReadLine());
                TeamManager.Instance.BattingTeam = dat.ReadLine();
                TeamManager.Instance.BowlingTeam = dat.ReadLine();

                //Only create a cloud object if the pitch was selected through the restart
                if (Pitch.Instance.Description != null && !IsTournament) {
                    // The new Clouds gets the values from the cloud section, or zeros and false
                    // when the cloud flag was not 1; in tournaments no Clouds is made here.
                    clouds = new Clouds();
                    clouds.Time1 = time1;
                    clouds.Time2 = time2;
                    clouds.Time3 = time3;
                    clouds.Time4 = time4;
                    clouds.RainDensity = rainDensity;
                    clouds.ChanceRain = chanceRain;
                    clouds.StartTime = startTime;
                    clouds.StopTime = stopTime;
                    clouds.TotalTimeLost = totalTimeLost;
                    clouds.CheckTimeLost = checkTimeLost;
                    clouds.LastProbability = lastProb;
                    clouds.RainProbability = rainProb;
                }
            }
            // Controls are replaced entirely: cleared, then refilled from the count of key and
            // value pairs, each integer cast to TeamManager.Control.
            length = int.Parse(dat.ReadLine());
			TeamManager.Instance.Controls.Clear();
			for (int i = 0; i < length; i++) {
				string key = dat.ReadLine();
				int value = int.Parse(dat.ReadLine());
				TeamManager.Instance.Controls.Add(key, (TeamManager.Control)value);
			}

            // For tournament or series games loaded with no innings, inningNumber is set to -1
            // again at the end; slot 0 keeps the empty statistics made earlier.
            if (isTournament || isSeries) {
                if (ignorePrevious) {
                    inningNumber = -1;
                }
            }
        }

        /// <summary>
        /// Reads the line sequence Serialize writes, from a StringReader. Unlike Read there is no
        /// cloud flag, the clock, team names and toss winner are read after the pitch section
        /// whether or not a pitch was present, and existing player objects are reused.
        /// </summary>
        public void Deserialize(StringReader dat)
        {
            int x, y;
            for (x = 0; x < Field.ROWS; x++) {
                for (y = 0; y < Field.COLUMNS; y++) {
                    Field.Instance.SetWater(y, x, float.Parse(dat.ReadLine()));
                }
            }

            // This format carries no cloud data, so these stay at zero and false and any Clouds
            // built below gets those values.
            float time1 = 0, time2 = 0, time3 = 0, time4 = 0;
            int rainDensity = 0;
            float chanceRain = 0;
            float startTime = 0, stopTime = 0, totalTimeLost = 0;
            bool checkTimeLost = false;
            float lastProb = 0, rainProb = 0;

            dlTargetRuns = int.Parse(dat.ReadLine());
            oldMaximumOvers = int.Parse(dat.ReadLine());
            maximumOvers = int.Parse(dat.ReadLine());
            abandonOvers = int.Parse(dat.ReadLine());
            int maxOvers = maximumOvers;
            int rows = int.Parse(dat.ReadLine());
            origSlogOver = new List<int[]>();
            for(int i = 0; i < rows; i++){
                int cols = int.Parse(dat.ReadLine());
                int[] mat = new int[cols];
                for(int j = 0; j < cols; j++){
                    mat[j] = int.Parse(dat.ReadLine());
                }
                origSlogOver.Add(mat);
            }
            rows = int.Parse(dat.ReadLine());
            origFieldRestrictions = new List<int[]>();
            for(int i = 0; i < rows; i++){
                int cols = int.Parse(dat.ReadLine());
                int[] mat = new int[cols];
                for(int j = 0; j < cols; j++){
                    mat[j] = int.Parse(dat.ReadLine());
                }
                origFieldRestrictions.Add(mat);
            }

            inningNumber = int.Parse(dat.ReadLine());
            inningStatistics = new InningStatistics[4];
            // With inningNumber -1 no statistics are read and every slot of the new array stays
            // null.
            for(int i = 0; i <= inningNumber; i++) {
                InningStatistics stats = new InningStatistics();
                stats.Deserialize(dat);
                inningStatistics[i] = stats;
            }
            int modeInt = int.Parse(dat.ReadLine());
            Mode = (GameInstance.GameMode)modeInt;

            // Reapplied after Mode, as in Read, so the saved over limit is what remains.
            maximumOvers = maxOvers;

            int length = int.Parse(dat.ReadLine());
            if (length > 0) {
                // An existing fielder array and its Player objects are overwritten in place and
                // new ones are made only where missing, so an existing array needs at least length
                // slots.
                if (fielder == null) {
                    fielder = new Player[length];
                }
                for (int i = 0; i < length; i++) {
                    if (fielder[i] == null) {
                        fielder[i] = new Player();
                    }
                    fielder[i].Name = dat.ReadLine();
                    string txt = dat.ReadLine();
                    string[] values = txt.Split(',');
                    fielder[i].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                    txt = dat.ReadLine();
                    values = txt.Split(',');
                    fielder[i].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                }
            }
            length = int.Parse(dat.ReadLine());
            if (length != 0) {
                if (wicketKeeper == null) {
                    wicketKeeper = new Player();
                }
                wicketKeeper.Name = dat.ReadLine();
                string txt = dat.ReadLine();
                string[] values = txt.Split(',');
                wicketKeeper.Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                wicketKeeper.OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
            }

            length = int.Parse(dat.ReadLine());
            if (length != 0) {
                if (bowler == null) {
                    bowler = new Player();
                }
                bowler.Name = dat.ReadLine();
                string txt = dat.ReadLine();
                string[] values = txt.Split(',');
                bowler.Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                bowler.OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                PlayerDescriptionManager.Instance.ActiveBowler = bowler.Name;
            }
            length = int.Parse(dat.ReadLine());
            if (length != 0) {
                if (batsman == null) {
                    batsman = new Player[2];
                    batsman[0] = new Player();
                    batsman[1] = new Player();
                }
                batsman[0].Name = dat.ReadLine();
                string txt = dat.ReadLine();
                string[] values = txt.Split(',');
                batsman[0].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[0].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                batsman[1].Name = dat.ReadLine();
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[1].Position = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
                txt = dat.ReadLine();
                values = txt.Split(',');
                batsman[1].OriginalPosition = new Vector3D(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture), float.Parse(values[2], CultureInfo.InvariantCulture));
            }

            string pdStr = dat.ReadLine();
            if (pdStr.Length > 0) {
                PitchDescription = PitchDescriptionManager.Instance.List[pdStr];
                Pitch.Instance.Description = PitchDescription;
                Pitch.Instance.Description.Temperature = float.Parse(dat.ReadLine());
                Pitch.Instance.Description.Humidity = float.Parse(dat.ReadLine());
                pdStr = dat.ReadLine();
                string[] wind = pdStr.Split(',');
                Pitch.Instance.Description.Wind = new Vector3D(float.Parse(wind[0], CultureInfo.InvariantCulture), float.Parse(wind[1], CultureInfo.InvariantCulture), 0);
                // In tournaments no Clouds object is created here, so any existing clouds stays as
                // it was.
                if (Pitch.Instance.Description != null && !IsTournament) {
                    clouds = new Clouds();
                    clouds.Time1 = time1;
                    clouds.Time2 = time2;
                    clouds.Time3 = time3;
                    clouds.Time4 = time4;
                    clouds.RainDensity = rainDensity;
                    clouds.ChanceRain = chanceRain;
                    clouds.StartTime = startTime;
                    clouds.StopTime = stopTime;
                    clouds.TotalTimeLost = totalTimeLost;
                    clouds.CheckTimeLost = checkTimeLost;
                    clouds.LastProbability = lastProb;
                    clouds.RainProbability = rainProb;
                }
            }
            // Read unconditionally, matching Serialize, which writes these lines whether or not a
            // pitch exists.
            TimeManager.Instance.Time = float.Parse(dat.ReadLine());
            TeamManager.Instance.BattingTeam = dat.ReadLine();
            TeamManager.Instance.BowlingTeam = dat.ReadLine();
            TeamManager.Instance.WonToss = dat.ReadLine();
            // The team line is printed only when both OUT_DEBUG and VERBOSE are set.
            if (OptionsManager.Instance.OUT_DEBUG && VERBOSE) {
                NOPLn(TeamManager.Instance.BattingTeam + " / " + TeamManager.Instance.BowlingTeam + " / " + TeamManager.Instance.WonToss);
            }
            length = int.Parse(dat.ReadLine());

            // Clearing first makes the loaded map replace any current entries.
            TeamManager.Instance.Controls.Clear();
            for (int i = 0; i < length; i++) {
                string key = dat.ReadLine();
                int value = int.Parse(dat.ReadLine());
                TeamManager.Instance.Controls.Add(key, (TeamManager.Control)value);
            }
        }
        /// <summary>
        /// Left-pads txt with '0' up to length; a string already that long or longer is returned
        /// unchanged, so Pad("7", 3) gives "007" and Pad("1234", 3) gives "1234".
        /// </summary>
        public string Pad(string txt, int length) {
			while (txt.Length < length) {
				txt = "0" + txt;
			}
			return txt;
        }

        public int MaxFielders
        {
            get
            {
                return maxFielders;
            }
            set
            {
                maxFielders = value;
            }
        }

        /// <summary>
        /// Setting the pitch also pushes its BoundarySize, BSW and BSH into Field's boundary radii,
        /// so the value must not be null; FixField divides by the W and H radii set here.
        /// </summary>
        public Cricket.Main.GameObject.PitchDescription PitchDescription
        {
            get
            {
                return pitch;
            }
            set
            {
                pitch = value;
                Field.Instance.BoundaryRadius = pitch.BoundarySize;
                Field.Instance.BoundaryRadiusW = pitch.BSW;
                Field.Instance.BoundaryRadiusH = pitch.BSH;
            }
        }

        public int MaxBattingPowerplay
        {
            get
            {
                return maxBattingPP;
            }
        }

        public int MaxBowlingPowerplay
        {
            get
            {
                return maxBowlingPP;
            }
        }

        /// <summary>
        /// Counted in overs: the powerplay checks below add it to and multiply it into over counts.
        /// </summary>
        public int PowerplayDuration
        {
            get
            {
                return ppDuration;
            }
        }

        /// <summary>
        /// Tests an axis-aligned ellipse centered at (ex, ey) with half-widths w and h, the
        /// boundary counting as inside; with w = 2, h = 1 and a point 2 units right of the center,
        /// 4/4 + 0 = 1, so the result is true.
        /// </summary>
        public bool IsPointInsideEllipse(float px, float py, float w, float h, float ex, float ey)
        {
            float dx = px - ex;
            float dy = py - ey;
            return (dx * dx) / (w * w) + (dy * dy) / (h * h) <= 1;
        }

         /// <summary>
         /// Enforces the field restriction for the current over and moves fielders who break it.
         /// The limit starts at this.Fielders, and each FieldRestrictions row {firstOver, lastOver,
         /// limit} whose inclusive range holds the current over count replaces it, later rows
         /// winning when ranges overlap.
         /// </summary>
         public void FixField()
        {
            // Check field restrictions
            int maxFielders = this.Fielders;
            for (int i = 0; i < this.FieldRestrictions.Count; i++) {
                if (this.InningStatistics[this.InningNumber].Over.Count >= this.FieldRestrictions[i][0] && this.InningStatistics[this.InningNumber].Over.Count <= this.FieldRestrictions[i][1]) {
                    maxFielders = this.FieldRestrictions[i][2];
                }
            }

            // Fielders are checked in index order, so the first maxFielders found outside keep
            // their places and each later outside fielder is moved in.
            int outsideFielders = 0;
            for (int i = 0; i < this.Fielders; i++) {
                // Offsets are measured from the pitch center, the pitch position plus half the
                // pitch width and length.
                float dx = Fielder[i].Position.X - Pitch.Instance.Position.X - PitchDescription.PITCH_WIDTH / 2;
                float dy = Fielder[i].Position.Y - Pitch.Instance.Position.Y - PitchDescription.PITCH_LENGTH / 2;
                float angle = (float)Math.Atan2(dy, dx);
                if (angle < 0) {
                    angle += (float)Math.PI * 2;
                }
                // Dividing by the W and H radii turns the offset into an elliptical distance where
                // 1.0 is the boundary ellipse; above 0.51 counts as outside the inner ring and
                // above 0.99 as at the boundary.
                dx /= Field.Instance.BoundaryRadiusW;
                dy /= Field.Instance.BoundaryRadiusH;
                float distToEllipseCenter = (float)Math.Sqrt(dx * dx + dy * dy);

                bool isOutside = false;
                if (distToEllipseCenter > .51) {
                    outsideFielders++;
                    isOutside = true;
                }
                bool isNearOutside = false;
                if (distToEllipseCenter > .99) {
                    isNearOutside = true;
                }
                // An extra outside fielder is moved along the same angle to 0.5 * 0.9 = 0.45 of
                // the radii, inside the 0.51 ring; with a limit of 2 and three fielders at 0.7,
                // the third is pulled to 0.45. The count was already raised, so a moved fielder
                // still counts.
                if (isOutside && outsideFielders > maxFielders) {
                    Fielder[i].Position.X = Pitch.Instance.Position.X + (float)Math.Cos(angle) * .50f * .90f * Field.Instance.BoundaryRadiusW;
                    Fielder[i].Position.Y = Pitch.Instance.Position.Y + (float)Math.Sin(angle) * .50f * .90f * Field.Instance.BoundaryRadiusH;
                    Fielder[i].Position.Z = 0;
                } else if (isNearOutside) {
                    Fielder[i].Position.X = Pitch.Instance.Position.X + (float)Math.Cos(angle) * .95f * Field.Instance.BoundaryRadiusW;
                    Fielder[i].Position.Y = Pitch.Instance.Position.Y + (float)Math.Sin(angle) * .95f * Field.Instance.BoundaryRadiusH;
                    Fielder[i].Position.Z = 0;
                }
            }
        }


        /// <summary>
        /// True once the batting side still has powerplays left and the over count reaches
        /// MaximumOvers minus three powerplay lengths; with 50 overs and ppDuration 5 that is from
        /// 35 overs on.
        /// </summary>
        public bool MustTakeBattingPowerplay()
        {
            if (inningStatistics[inningNumber].BattingPowerplays > 0)
            {
                if (inningStatistics[inningNumber].Over.Count >= MaximumOvers - ppDuration * 3)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same threshold as the batting check, applied to the bowling powerplays left.
        /// </summary>
        public bool MustTakeBowlingPowerplay()
        {
            if (inningStatistics[inningNumber].BowlingPowerplays > 0)
            {
                if (inningStatistics[inningNumber].Over.Count >= MaximumOvers - ppDuration * 3)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        public bool CanTakeBattingPowerplay()
        {

            // With no slog-over windows a batting powerplay can never be taken.
            if (slogOver == null || slogOver.Count == 0)
            {
                return false;
            }
            int processedOvers = inningStatistics[inningNumber].Over.Count;

            // Inside any slog window [start, end), end excluded, the answer is false; the field
            // restrictions in FixField use inclusive ranges instead.
            for (int i = 0; i < slogOver.Count; i++)
            {
                if (processedOvers >= slogOver[i][0] && processedOvers < slogOver[i][1])
                {
                    return false;
                }
            }
            // totalPowerplayOvers is every remaining powerplay, batting and bowling, times
            // ppDuration. With slogOver[0] = {0, 10}, ppDuration 5, 50 overs and one of each left,
            // the total is 10, so the over count must be from 15 to 40, and the current over must
            // exist with no ball bowled yet.
            int totalPowerplayOvers = inningStatistics[inningNumber].BattingPowerplays * ppDuration + inningStatistics[inningNumber].BowlingPowerplays * ppDuration;
            if (inningStatistics[inningNumber].Over.Count + 1 > slogOver[0][1] + ppDuration && //Number of overs so far + 1 > When slog overs end + a powerplay
                inningStatistics[inningNumber].Over.Count + totalPowerplayOvers <= MaximumOvers && //Powerplay will not run out of overs
                inningStatistics[inningNumber].BattingPowerplays > 0 &&
                inningStatistics[inningNumber].CurrentOver != null && inningStatistics[inningNumber].CurrentOver.Ball.Count == 0 //Powerplay cannot be taken in the middle of an over
               )
            {
                return true;
            }
            return false;
        }
    }
}
