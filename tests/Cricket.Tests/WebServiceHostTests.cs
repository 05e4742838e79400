/*
 * Starts the real site through ServiceHost and drives every web method through the game's
 * generated proxy in one ordered sequence, since later calls depend on the profile, scores,
 * efforts and careers made by earlier ones, ending by deregistering the profile.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Cricket.Tests
{
    public class WebServiceHostTests
    {
        [Fact]
        public void EachWebMethodAnswersThroughTheGamesProxy()
        {
            using (var host = new ServiceHost(Path.Combine(TestPaths.Root, "002_WebService/site"), "Service.asmx"))
            using (var service = new global::Cricket.Service.Service { Url = host.Url })
            {
                Assert.True(service.IsProfileAvailable("ann"));
                Assert.True(service.CreateProfile("ann"));
                Assert.False(service.IsProfileAvailable("ann"));
                Assert.True(service.DoesProfileExist("ann"));
                Assert.False(service.DoesProfileExist("bob"));
                Assert.True(service.RegisterProfile("ann", "", "secret"));
                // Registering an already registered profile is refused.
                Assert.False(service.RegisterProfile("ann", "", "again"));
                Assert.True(service.ValidateProfilePassword("ann", "secret"));
                Assert.False(service.ValidateProfilePassword("ann", "wrong"));

                Assert.True(service.PostMatchScore("ann", 120, 3, 1, "North", "South", 0.5f, 0.8f, 2));
                Assert.True(service.PostMatchScore("ann", 90, 5, 1, "North", "East", 0.9f, 0.5f, 2));
                object[][] scores = service.GetMatchScores(1, 0, 10);
                // Rows come back as object arrays: column 0 the name, 3 the score, 6 the first
                // team; the plain list here keeps posting order, 120 then 90.
                Assert.Equal(new[] { "120", "90" }, scores.Select(r => r[3].ToString()).ToArray());
                Assert.Equal("ann", scores[0][0]);
                Assert.Equal("North", scores[0][6]);
                object[][] ranked = service.GetRankedMatchScores(1, 0, 10);
                Assert.Equal("120", ranked[0][3].ToString());
                // The first argument filters rows; nothing was posted under 2, so the list is
                // empty.
                Assert.Empty(service.GetMatchScores(2, 0, 10));

                Assert.True(service.PostEffort("ann", "Player One", 80, 60, "80 (60)", 0, 0.5f, 1, "North", "South"));
                Assert.True(service.PostEffort("ann", "Player Two", 100, 90, "100 (90)", 0, 0.2f, 1, "North", "South"));
                object[][] efforts = service.GetEfforts(1, 0, 0, 10);
                // The plain list puts Player Two first, while the ranked list below puts Player
                // One first.
                Assert.Equal(new[] { "Player Two", "Player One" }, efforts.Select(r => r[3].ToString()).ToArray());
                Assert.Equal("South", efforts[0][11]);
                Assert.Equal("Player One", service.GetRankedEfforts(1, 0, 0, 10)[0][3].ToString());

                Assert.True(service.UpdateCareer("ann", "Player One", "career 1", 0));
                Assert.True(service.UpdateCareer("ann", "Player One", "career 2", 0));
                Assert.Equal(new[] { "career 1", "career 2" }, service.GetAllCareer("ann", "Player One", 0));

                Assert.True(service.UpdateAchievements("ann", 10, "a,b"));
                Assert.True(service.UpdateAchievements("ann", 20, "c"));
                // Called with -1 and 2, GetEfforts returns the achievements row: one row for ann
                // holding the last score, 20, and the new "c" placed before the earlier "a,b".
                object[][] achievements = service.GetEfforts(-1, 2, 0, 10);
                Assert.Single(achievements);
                Assert.Equal("20", achievements[0][4].ToString());
                Assert.Equal("c,a,b", achievements[0][7]);

                // A wrong password leaves the profile in place; the right one removes it and frees
                // the name.
                Assert.False(service.DeregisterProfile("ann", "wrong"));
                Assert.True(service.DeregisterProfile("ann", "secret"));
                Assert.True(service.IsProfileAvailable("ann"));
            }
        }
    }
}
