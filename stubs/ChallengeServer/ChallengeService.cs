// Stand-in for the older game server that the game's first wsdl proxy calls (challenges and online scores).
// That server is not in this repository; this one keeps what is posted, in memory, and returns it.
using System.Collections.Generic;
using System.Linq;
using System.Web.Services;

namespace Stubs
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class ChallengeService : WebService
    {
        // Challenge rows: id, challenger, challenged, data, hidden. Score rows: id, name, team, opponent, runs, wickets, balls, mode.
        static readonly List<object[]> challenges = new List<object[]>();
        static readonly List<object[]> scores = new List<object[]>();

        [WebMethod]
        public List<object[]> GetChallenges(string name)
        {
            lock (challenges) return challenges.Where(c => (string)c[2] == name).ToList();
        }

        [WebMethod]
        public void PostChallenge(string challenger, string challenged, string data)
        {
            lock (challenges) challenges.Add(new object[] { challenges.Count + 1, challenger, challenged, data, 0 });
        }

        [WebMethod]
        public void UpdateChallenge(int id, int hidden)
        {
            lock (challenges) foreach (object[] c in challenges.Where(c => (int)c[0] == id)) c[4] = hidden;
        }

        [WebMethod]
        public string GetPoster(int id)
        {
            lock (challenges) return challenges.Where(c => (int)c[0] == id).Select(c => c[1] + "," + c[2]).FirstOrDefault() ?? "";
        }

        [WebMethod]
        public List<object[]> GetScores(int mode, int count)
        {
            lock (scores) return scores.Where(s => (int)s[7] == mode).OrderByDescending(s => (int)s[4]).Take(count).ToList();
        }

        [WebMethod]
        public void AddScore(string name, string team, string opponent, int runs, int wickets, int balls, int mode)
        {
            lock (scores) scores.Add(new object[] { scores.Count + 1, name, team, opponent, runs, wickets, balls, mode });
        }
    }
}
