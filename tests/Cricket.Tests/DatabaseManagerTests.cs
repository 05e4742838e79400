/*
 * Opens a new database file under the name "main", creates a batting history table, writes three
 * innings rows with plain SQL, and reads them back twice: once through a raw query and once
 * through the player description manager's career totals. It runs in the non-parallel collection
 * because both managers are process-wide instances that other tests also use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cricket.Main;
using Cricket.Main.GameObject;
using GameEngine.Database;
using Xunit;

namespace Cricket.Tests
{
    // Game singletons ("main" database, TeamManager): run alone, after the parallel tests, so no other test
    // (the lobby server's opens "main" too) swaps them in mid-test.
    [CollectionDefinition("Game singletons", DisableParallelization = true)]
    public class GameSingletons { }

    /// <summary>
    /// Joining the collection defined above keeps this test from overlapping any other test that
    /// reopens "main".
    /// </summary>
    [Collection("Game singletons")]
    public class DatabaseManagerTests
    {
        [Fact]
        public void RowsWrittenToACreatedTableComeBackFromQueriesAndPlayerHistory()
        {
            // The GUID gives each run its own file, and the finally block deletes that file even
            // when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), "cricket-" + Guid.NewGuid() + ".db");
            try
            {
                DatabaseManager db = DatabaseManager.Instance;
                // "main" is the name the player history queries read from.
                db.OpenConnection("main", file, true, false, false);
                // A new file has no tables, so the table must be missing before CreateTable and
                // present after it.
                Assert.False(db.DoesTableExist("main", "batting_history"));
                db.CreateTable("main", "batting_history", "id",
                    new[] { "player", "team", "mode", "runs", "balls", "fours", "sixes", "not_out" },
                    new[] { "text", "text", "integer", "integer", "integer", "integer", "integer", "integer" });
                Assert.True(db.DoesTableExist("main", "batting_history"));

                // The mode column stores the enum's integer value, which is how the per-mode
                // totals later tell T20 rows from Test rows.
                int t20 = (int)GameInstance.GameMode.T20;
                db.ExecuteCommand("main", "insert into batting_history values(null, 'Adam Ashford', 'Avalon', " + t20 + ", 72, 40, 8, 2, 0)");
                db.ExecuteCommand("main", "insert into batting_history values(null, 'Adam Ashford', 'Avalon', " + t20 + ", 104, 60, 9, 4, 1)");
                db.ExecuteCommand("main", "insert into batting_history values(null, 'Ben Alder', 'Avalon', " + t20 + ", 12, 10, 1, 0, 0)");

                // Integer columns come back as long, hence 1L and 72L; the ids run 1, 2 and 3
                // because each insert passes null for the id.
                List<List<object>> rows = db.ExecuteQuery("main", "select id, player, runs from batting_history order by id");
                Assert.Equal(3, rows.Count);
                Assert.Equal(new object[] { 1L, "Adam Ashford", 72L }, rows[0].ToArray());
                Assert.Equal(new object[] { 3L, "Ben Alder", 12L }, rows[2].ToArray());

                PlayerDescriptionManager players = PlayerDescriptionManager.Instance;
                // Worked: this player's two T20 rows hold 72 and 104 runs, so the total is 176,
                // with one fifty (72) and one hundred (104); the expected innings count is 1 even
                // though there are two rows, and one of those rows has not_out set.
                Assert.Equal(176, players.GetRuns("Adam Ashford", GameInstance.GameMode.T20));
                Assert.Equal(1, players.GetInnings("Adam Ashford", GameInstance.GameMode.T20));
                Assert.Equal(1, players.GetFifites("Adam Ashford", GameInstance.GameMode.T20));
                Assert.Equal(1, players.GetHundreds("Adam Ashford", GameInstance.GameMode.T20));
                // No row carries the Test mode value, so the Test total is zero.
                Assert.Equal(0, players.GetRuns("Adam Ashford", GameInstance.GameMode.Test));
            }
            finally { File.Delete(file); }
        }
    }
}
