/*
 * Checks two behaviours of the TeamManager singleton: that saving the shipped team file and
 * loading it back reproduces every team field for field, and that the batting/bowling control
 * queries follow which side is assigned which Control. Both tests mutate the shared instance, so
 * they sit in a collection that xUnit runs serially.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cricket.Main.GameObject;
using Xunit;

namespace Cricket.Tests
{
    /// <summary>
    /// xUnit does not run tests in parallel within one collection, which keeps these cases from
    /// racing on shared singleton state.
    /// </summary>
    [Collection("Game singletons")]
    public class TeamManagerTests
    {
        /// <summary>
        /// Flattens every compared field into one string, with both colours split into channels and
        /// the three player lists joined by ";", so one equality checks a whole team.
        /// </summary>
        static string Describe(Team t)
        {
            return string.Join("|", t.Abbrev, t.Type, t.HomeGround, t.Spritesheet, t.Animation, t.Lockable,
                t.C1.Red, t.C1.Green, t.C1.Blue, t.C1.Alpha, t.C2.Red, t.C2.Green, t.C2.Blue, t.C2.Alpha, t.Keeper,
                string.Join(";", t.Players), string.Join(";", t.StartingLineup), string.Join(";", t.Squad));
        }

        [Fact]
        public void SavedTeamsLoadBackAsTheShippedTeams()
        {
            string saved = Path.Combine(Path.GetTempPath(), "teams-" + Guid.NewGuid() + ".bdb");
            try
            {
                TeamManager teams = TeamManager.Instance;
                teams.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "teams.bdb"));
                Dictionary<string, Team> shipped = teams.TeamList;
                Assert.True(shipped.Count >= 2);
                Assert.All(shipped.Values, t => Assert.True(t.Players.Count >= 11));

                teams.Save(saved);
                teams.Load(saved);

                // Load must build a new dictionary; if it refilled the old one, the comparisons
                // below would compare it with itself.
                Assert.NotSame(shipped, teams.TeamList);
                Assert.Equal(shipped.Keys, teams.TeamList.Keys);
                foreach (string name in shipped.Keys)
                    Assert.Equal(Describe(shipped[name]), Describe(teams.TeamList[name]));
            }
            finally { File.Delete(saved); }
        }

        [Fact]
        public void ControlQueriesFollowWhoControlsTheBattingAndBowlingSides()
        {
            TeamManager teams = TeamManager.Instance;
            // Avalon is CPU and Borealis is Manage; with Avalon batting, the test expects the CPU
            // batting and managed bowling queries to hold and IsSimulated to be true.
            teams.Controls = new Dictionary<string, TeamManager.Control> { { "Avalon", TeamManager.Control.CPU }, { "Borealis", TeamManager.Control.Manage } };
            teams.BattingTeam = "Avalon";
            teams.BowlingTeam = "Borealis";
            Assert.True(teams.IsCPUBatting());
            Assert.False(teams.IsCPUBowling());
            Assert.False(teams.IsManagedBatting());
            Assert.True(teams.IsManagedBowling());
            Assert.True(teams.IsSimulated());

            // Borealis becomes HumanKeyboard and the sides swap, so the CPU side is now bowling
            // and a human side makes IsSimulated false.
            teams.Controls["Borealis"] = TeamManager.Control.HumanKeyboard;
            teams.BattingTeam = "Borealis";
            teams.BowlingTeam = "Avalon";
            Assert.False(teams.IsCPUBatting());
            Assert.True(teams.IsCPUBowling());
            Assert.False(teams.IsManagedBowling());
            Assert.False(teams.IsSimulated());
        }
    }
}
