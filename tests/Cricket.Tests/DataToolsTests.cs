/*
 * Round-trips the game's data files through their managers as the data tools do: load a shipped
 * .bdb file, export it to CSV, edit or extend the CSV, import it, save it, reload it, then check
 * what changed. Every test runs inside InCopyOfShippedData, so the managers read and write a
 * throwaway copy of the data folder. The tests reach the managers through their singleton Instance
 * properties. Each file is reloaded after Save, so every check reads what was actually written,
 * not the manager's memory.
 */
using System;
using System.IO;
using System.Linq;
using Cricket.Main;
using Cricket.Main.GameObject;
using Xunit;

namespace Cricket.Tests
{
    /// <summary>
    /// The jobs of the data tools (GameData, Editor, ShotEditor), done through the managers as the
    /// forms' buttons do, in a temporary working folder that holds a copy of the shipped data.
    /// </summary>
    [Collection("Game singletons")]
    public class DataToolsTests
    {
        /// <summary>
        /// PLAYERS and TEAMS are built on Game.APPFOLDER. PITCHES and SHOTS are relative, so they
        /// resolve against whatever current directory InCopyOfShippedData has set.
        /// </summary>
        static readonly string PLAYERS = Game.APPFOLDER + "\\data\\players.bdb";
        static readonly string TEAMS = Game.APPFOLDER + "\\data\\teams.bdb";
        const string PITCHES = ".\\data\\pitches.bdb";
        const string SHOTS = ".\\data\\shots.bdb";

        /// <summary>
        /// Copies every .bdb file from the data folder beside the test assembly into a fresh temp
        /// folder and makes that folder the current directory. The job's saves then overwrite only
        /// the copies.
        /// </summary>
        static void InCopyOfShippedData(Action job)
        {
            string old = Directory.GetCurrentDirectory();
            // The Guid gives each run its own folder, so a copy left behind by an earlier run
            // never collides.
            string temp = Path.Combine(Path.GetTempPath(), "datatools-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(temp, "data"));
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), "*.bdb"))
                File.Copy(f, Path.Combine(temp, "data", Path.GetFileName(f)));
            Directory.SetCurrentDirectory(temp);
            try { job(); }
            finally
            {
                // The finally block restores the directory before deleting the temp folder, so the
                // delete never targets the current directory. Both steps run even when an
                // assertion throws.
                Directory.SetCurrentDirectory(old);
                Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// Each player reload goes through here, so equipment.bdb, read from the current
        /// directory's copy, is loaded before players.bdb every time.
        /// </summary>
        static void LoadPlayers()
        {
            EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
            PlayerDescriptionManager.Instance.Load(PLAYERS);
        }

        /// <summary>
        /// The Contains check makes a stale expected string fail the test outright rather than
        /// leave the file unchanged. Replace swaps every occurrence, not just the first.
        /// </summary>
        static void Replace(string file, string from, string to)
        {
            string text = File.ReadAllText(file);
            Assert.Contains(from, text);
            File.WriteAllText(file, text.Replace(from, to));
        }

        [Fact]
        public void PlayersExportThenEditedCsvImportChangesPlayersFile()
        {
            InCopyOfShippedData(() =>
            {
                PlayerDescriptionManager players = PlayerDescriptionManager.Instance;
                LoadPlayers();
                int count = players.List.Count;
                // The values are captured before export so they can be compared after each import.
                // The second player's row is never edited.
                string first = players.GetPlayer(0), second = players.GetPlayer(1);
                float timing = players.List[first]._Timing, running = players.List[second].PitchSpeed;
                players.Export();
                foreach (string csv in new[] { "players-general.csv", "players-bowling.csv", "players-batting.csv", "players-fielding.csv" })
                    Assert.Equal(count + 1, File.ReadAllLines(csv).Length);

                string[] batting = File.ReadAllLines("players-batting.csv");
                // Row 1 is the first player, which shows that export keeps GetPlayer's order. In
                // the batting file, column 1 is the value read back as _Timing (88 here).
                string[] cols = batting[1].Split(',');
                Assert.Equal(first, cols[0]);
                cols[1] = "88";
                batting[1] = string.Join(",", cols);
                File.WriteAllLines("players-batting.csv", batting);
                // The new player gets a row in each of the four files, keyed by the name in the
                // first column.
                File.AppendAllText("players-general.csv", "Zed Newman,33,1,No\n");
                File.AppendAllText("players-bowling.csv", "Zed Newman,fast,70,Left,1,120,150,3,3,4,4,0,0\n");
                File.AppendAllText("players-batting.csv", "Zed Newman,40,Right,10,50,0.8,1,1,70\n");
                File.AppendAllText("players-fielding.csv", "Zed Newman,55,50,0.9,No\n");

                // With false, import adds only the one name it does not know. The first player
                // keeps his old timing even though his CSV row now says 88.
                Assert.Equal(1, players.Import(false));
                players.Save(PLAYERS);
                LoadPlayers();
                Assert.Equal(count + 1, players.List.Count);
                Assert.Equal(timing, players.List[first]._Timing);
                Assert.Equal(40, players.List["Zed Newman"]._Timing);
                Assert.Equal(PlayerDescription.HandType.Left, players.List["Zed Newman"].BowlingHand);

                // With true, every row is applied, so the return is count + 1, and the edited 88
                // reaches the first player.
                Assert.Equal(count + 1, players.Import(true));
                players.Save(PLAYERS);
                LoadPlayers();
                Assert.Equal(count + 1, players.List.Count);
                Assert.Equal(88, players.List[first]._Timing);
                // The 4 is the number of decimal places the float comparison keeps.
                Assert.Equal(running + 0.0125, players.List[second].PitchSpeed, 4); // Import adds 0.0125 to running speed
            });
        }

        [Fact]
        public void TeamsExportThenEditedCsvImportChangesTeamsFile()
        {
            InCopyOfShippedData(() =>
            {
                TeamManager teams = TeamManager.Instance;
                LoadPlayers();
                teams.Load(TEAMS);
                int count = teams.TeamList.Count;
                string first = teams.TeamList.Keys.First();
                string abbrev = teams.TeamList[first].Abbrev;
                teams.Export();
                Assert.Equal(count + 1, File.ReadAllLines("teams.csv").Length);

                // The match includes the surrounding commas, so only the abbreviation field right
                // after the first team's name changes to XYZ.
                Replace("teams.csv", first + "," + abbrev + ",", first + ",XYZ,");
                // The new team lists its players separated by semicolons: the new player followed
                // by the first team's whole list. That is why Cobalt ends up one player larger.
                File.AppendAllText("teams.csv", "Cobalt,COB,International,Cobalt Ground,flags,cobalt,No,Zed Newman,Zed Newman;" + string.Join(";", teams.TeamList[first].Players) + "\n");

                // As with players, false adds only Cobalt and leaves the XYZ edit unapplied until
                // the import with true.
                Assert.Equal(1, teams.Import(false));
                teams.Save(TEAMS);
                teams.Load(TEAMS);
                Assert.Equal(count + 1, teams.TeamList.Count);
                Assert.Equal(abbrev, teams.TeamList[first].Abbrev);
                Assert.Equal("COB", teams.TeamList["Cobalt"].Abbrev);
                Assert.Equal("Zed Newman", teams.TeamList["Cobalt"].Keeper);

                Assert.Equal(count + 1, teams.Import(true));
                teams.Save(TEAMS);
                teams.Load(TEAMS);
                Assert.Equal("XYZ", teams.TeamList[first].Abbrev);
                Assert.Equal(teams.TeamList[first].Players.Count + 1, teams.TeamList["Cobalt"].Players.Count);
            });
        }

        [Fact]
        public void VenuesExportThenEditedCsvImportChangesPitchesFile()
        {
            InCopyOfShippedData(() =>
            {
                PitchDescriptionManager pitches = PitchDescriptionManager.Instance;
                pitches.Load(PITCHES);
                int count = pitches.List.Count;
                string first = pitches.GetName(0);
                PitchDescription shipped = pitches.List[first];
                float bounce = shipped.Bounce, friction = shipped.Friction, width = shipped.OBW;
                pitches.Export();
                Assert.Equal(count + 1, File.ReadAllLines("venues.csv").Length);

                // The bounce column follows the name and location, so the edit sets the first
                // venue's bounce to 1.7 and nothing else.
                Replace("venues.csv", first + "," + shipped.Location + "," + bounce + ",", first + "," + shipped.Location + ",1.7,");
                File.AppendAllText("venues.csv", "Cobalt Ground,Cobalt,1.1,0.9,1,1.3,1200,1300,12-28,45-65,0-12,0.9,0.02,Horizontal\n");

                Assert.Equal(1, pitches.Import(false));
                pitches.Save(PITCHES);
                pitches.Load(PITCHES);
                Assert.Equal(count + 1, pitches.List.Count);
                Assert.Equal(bounce, pitches.List[first].Bounce);
                PitchDescription added = pitches.List["Cobalt Ground"];
                // The expected values trace the new row: bounce 1.1, OBW 1200, and "12-28" split
                // into a minimum of 12 and a maximum of 28. Friction 0.9 becomes 0.9 × 1.025 =
                // 0.9225, and the layout is compared as its int value.
                Assert.Equal(new float[] { 1.1f, 1200, 12, 28, 0.9225f, (int)Field.FieldLayout.Horizontal },
                    new float[] { added.Bounce, added.OBW, added.MinTemperature, added.MaxTemperature, added.Friction, added.Layout });

                Assert.Equal(count + 1, pitches.Import(true));
                pitches.Save(PITCHES);
                pitches.Load(PITCHES);
                Assert.Equal(1.7f, pitches.List[first].Bounce);
                Assert.Equal(friction * 1.025, pitches.List[first].Friction, 4); // Import raises friction by 2.5%
                // The width is not edited, so after the overwriting import it must equal the
                // shipped value.
                Assert.Equal(width, pitches.List[first].OBW);
            });
        }

        [Fact]
        public void EditorChangesAndRemovesPlayerAndVenueThenSaves()
        {
            InCopyOfShippedData(() =>
            {
                PlayerDescriptionManager players = PlayerDescriptionManager.Instance;
                LoadPlayers();
                int count = players.List.Count;
                string changed = players.GetPlayer(1), removed = players.GetPlayer(2);
                PlayerDescription pd = players.List[changed];
                // The change goes through UpdatePlayer, as the editor does, and is read back as
                // _Timing after the reload.
                pd.Timing = 81;
                players.UpdatePlayer(changed, pd);
                players.RemovePlayer(removed);
                players.Save(PLAYERS);
                LoadPlayers();
                Assert.Equal(count - 1, players.List.Count);
                Assert.Equal(81, players.List[changed]._Timing);
                Assert.False(players.List.ContainsKey(removed));

                PitchDescriptionManager pitches = PitchDescriptionManager.Instance;
                pitches.Load(PITCHES);
                string venue = pitches.GetName(0), gone = pitches.GetName(1);
                // Venue 0 is taken by index through GetPitch, while venue 1 is removed by the name
                // GetName returned.
                PitchDescription pitch = pitches.GetPitch(0);
                pitch.Bounce = 1.3f;
                pitches.UpdatePitch(venue, pitch);
                pitches.RemovePitch(gone);
                pitches.Save(PITCHES);
                pitches.Load(PITCHES);
                // Only the edited venue remains after venue 1 is removed, which holds only when
                // the shipped pitches file has exactly two venues.
                Assert.Equal(new[] { venue }, pitches.List.Keys.ToArray());
                Assert.Equal(1.3f, pitches.List[venue].Bounce);
            });
        }

        [Fact]
        public void ShotEditorChangesShotAndGameLoadsTheSavedFile()
        {
            InCopyOfShippedData(() =>
            {
                ShotDescriptionManager shots = ShotDescriptionManager.Instance;
                shots.Load(SHOTS);
                int count = shots.ShotList.Count;
                string changed = shots.ShotList.Keys.First(), removed = shots.ShotList.Keys.Last();
                ShotDescription sd = shots.ShotList[changed];
                sd.Power = 1.5f;
                // MinX is captured after Width2 is changed. Each reload must return it unchanged,
                // so setting Width2 must not move MinX through a save.
                sd.Width2 = -2;
                float minX = sd.MinX;
                shots.UpdateShot(changed, sd);
                shots.RemoveShot(removed);
                shots.Save(SHOTS);

                for (int i = 0; i < 2; i++)
                {
                    // As Game loads it; twice, so a save of a loaded file is checked too.
                    shots.Load(SHOTS);
                    Assert.Equal(count - 1, shots.ShotList.Count);
                    Assert.False(shots.ShotList.ContainsKey(removed));
                    Assert.Equal(1.5f, shots.ShotList[changed].Power);
                    Assert.Equal(minX, shots.ShotList[changed].MinX);
                    shots.Save(SHOTS);
                }
            });
        }

        [Fact]
        public void ShotWithAFractionalMinXSavesAndLoadsBack()
        {
            InCopyOfShippedData(() =>
            {
                ShotDescriptionManager shots = ShotDescriptionManager.Instance;
                shots.Load(SHOTS);
                string name = shots.ShotList.Keys.First();
                // The fractional value has to survive a save and load, so a MinX of 2.5 must come
                // back as 2.5, not as a whole number.
                shots.ShotList[name].MinX = 2.5f;
                shots.Save(SHOTS);
                shots.Load(SHOTS);
                Assert.Equal(2.5f, shots.ShotList[name].MinX);
            });
        }
    }
}
