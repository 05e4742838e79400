/*
 * Holds the records a cricket tournament keeps. These are fixtures pairing two teams with a pool,
 * start time, venue and winner; per-match results keyed by team name; team standings built from
 * win, loss and draw counts plus net run rate; and a set of per-player statistic counters. The
 * TournamentFixture constructors choose a start time at random and, in two overloads, a venue from
 * PitchDescriptionManager based on the GameInstance mode and tournament location. TournamentTeam
 * keeps its TournamentResult list and derives games played, points and net run rate from it. The
 * Copy methods rebuild each dictionary and list so that a snapshot does not share mutable
 * collections with the original.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using Cricket.Utility;
using Cricket.Utility.Maths;
using Cricket.Main;
using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class TournamentFixture
    {
        protected string pool;
        protected string team1;
        protected string team2;
        /// <summary>
        /// Every constructor that takes teams sets this to either 930 or 1430; the parameterless
        /// constructor leaves it 0.
        /// </summary>
        protected int time;
        protected string venue;
        /// <summary>
        /// Stays null until assigned through Winner; no constructor sets it.
        /// </summary>
        protected string winner;

        /// <summary>
        /// A field-by-field copy is enough here because every field is a string or an int, so the
        /// copy has no shared collections.
        /// </summary>
        public TournamentFixture Copy()
        {
            TournamentFixture f = new TournamentFixture();

            f.pool = pool;
            f.team1 = team1;
            f.team2 = team2;
            f.time = time;
            f.venue = venue;
            f.winner = winner;

            return f;
        }

        public TournamentFixture()
        {
        }

        /// <summary>
        /// Leaves venue null. The time comes from the parity of one random draw, giving roughly
        /// even odds of 930 or 1430.
        /// </summary>
        public TournamentFixture(string p, string t1, string t2)
        {
            pool = p;
            team1 = t1;
            team2 = t2;

            // A random draw is consumed even when Test mode later overrides the time, so each
            // construction advances the shared generator once for the time.
            int code = rnd.Next() % 2;

            if (code == 0)
                time = 930;
            else
                time = 1430;
        }

        /// <summary>
        /// Uses the supplied venue as given. In Test mode the time is always 930, whatever the
        /// random draw gave.
        /// </summary>
        public TournamentFixture(string p, string t1, string t2, string v, GameInstance gi)
        {
            pool = p;
            team1 = t1;
            team2 = t2;
            venue = v;

            int code = rnd.Next() % 2;

            if (code == 0)
                time = 930;
            else
                time = 1430;

            if (gi.Mode == GameInstance.GameMode.Test)
                time = 930;
        }

        /// <summary>
        /// Picks the venue with a second random draw. Tournaments and series prefer venues for
        /// TournamentLocation; otherwise, or when that list is null or empty, any venue is used.
        /// </summary>
        public TournamentFixture(string p, string t1, string t2, GameInstance gi)
        {
            pool = p;
            team1 = t1;
            team2 = t2;

            int code = rnd.Next() % 2;

            if (code == 0)
                time = 930;
            else
                time = 1430;

            if (gi.Mode == GameInstance.GameMode.Test)
                time = 930;

            // Stays null outside tournaments and series, so the fallback below then supplies the
            // full venue list.
            List<string> l = null;
            if(gi.IsTournament || gi.IsSeries)
                l = PitchDescriptionManager.Instance.GetVenuesByTeam(gi.TournamentLocation);

            if(l == null || l.Count == 0)
            {
                l = PitchDescriptionManager.Instance.GetAllVenues();
            }
            // The remainder of the draw maps it onto a valid index. For example, a draw of 17 over
            // 5 venues gives index 2.
            int index = rnd.Next() % l.Count;
            venue = l[index];
        }

        /// <summary>
        /// Chooses the venue from the caller's index instead of at random. This lets callers spread
        /// fixtures across venues in a repeatable way, while the time is still random.
        /// </summary>
        public TournamentFixture(string p, string t1, string t2, int vi, GameInstance gi)
        {
            pool = p;
            team1 = t1;
            team2 = t2;

            int code = rnd.Next() % 2;

            if (code == 0)
                time = 930;
            else
                time = 1430;

            if (gi.Mode == GameInstance.GameMode.Test)
                time = 930;

            // Beach mode takes pitches whose Type is 2, HongKongSixes takes Type 1, and other
            // modes take the venues for TournamentLocation. Which venue an index reaches depends
            // on the enumeration order of PitchList's keys.
            List<string> l = null;
            if(gi.IsTournament || gi.IsSeries)
            {
                l = new List<string>();
                if (gi.Mode == GameInstance.GameMode.Beach)
                {
                    Dictionary<string, PitchDescription> pl = PitchDescriptionManager.Instance.PitchList;

                    foreach (string v in pl.Keys)
                    {
                        if (pl[v].Type == 2)
                            l.Add(v);
                    }
                }
                else if (gi.Mode == GameInstance.GameMode.HongKongSixes)
                {
                    Dictionary<string, PitchDescription> pl = PitchDescriptionManager.Instance.PitchList;

                    foreach (string v in pl.Keys)
                    {
                        if (pl[v].Type == 1)
                            l.Add(v);
                    }
                }
                else
                    l = PitchDescriptionManager.Instance.GetVenuesByTeam(gi.TournamentLocation);
            }

            // Covers a non-tournament game as well as a filter that matched nothing.
            if (l == null || l.Count == 0)
            {
                l = PitchDescriptionManager.Instance.GetAllVenues();
            }
            // The index wraps, so any non-negative vi is valid. For example, vi 7 over 5 venues
            // selects index 2.
            venue = l[vi % l.Count];
        }

        public string Winner
        {
            get { return winner; }
            set { winner = value; }
        }

        public int Time
        {
            get { return time; }
            set { time = value; }
        }

        public string Venue
        {
            get { return venue; }
            set { venue = value; }
        }

        public string Pool
        {
            get { return pool; }
            set { pool = value; }
        }

        public string Team1
        {
            get { return team1; }
            set { team1 = value; }
        }

        public string Team2
        {
            get { return team2; }
            set { team2 = value; }
        }

        /// <summary>
        /// One generator is shared by all fixtures and is created once per type.
        /// </summary>
        private static MersenneTwister rnd = new MersenneTwister();
    }

    /// <summary>
    /// A single match's innings figures, keyed by team name. NRR calculation expects both teams of
    /// the match to be present in runs, overs and wickets.
    /// </summary>
    public class TournamentResult
    {
        protected Dictionary<string, float> runs;
        protected Dictionary<string, float> overs;
        protected Dictionary<string, int> wickets;
        protected bool abandon;

        /// <summary>
        /// Builds new dictionaries entry by entry, so editing the copy's figures leaves the source
        /// result unchanged.
        /// </summary>
        public TournamentResult Copy()
        {
            TournamentResult r = new TournamentResult();

            r.abandon = abandon;

            r.runs = new Dictionary<string, float>();
            foreach (string t in runs.Keys)
            {
                r.runs.Add(t, runs[t]);
            }

            r.overs = new Dictionary<string, float>();
            foreach (string t in overs.Keys)
            {
                r.overs.Add(t, overs[t]);
            }

            r.wickets = new Dictionary<string, int>();
            foreach (string t in wickets.Keys)
            {
                r.wickets.Add(t, wickets[t]);
            }

            return r;
        }

        public TournamentResult()
        {
            runs = new Dictionary<string, float>();
            overs = new Dictionary<string, float>();
            wickets = new Dictionary<string, int>();
            abandon = false;
        }

        public bool Abandon
        {
            get { return abandon; }
            set { abandon = value; }
        }

        public Dictionary<string, int> Wickets
        {
            get { return wickets; }
            set { wickets = value; }
        }

        public Dictionary<string, float> Runs
        {
            get { return runs; }
            set { runs = value; }
        }

        public Dictionary<string, float> Overs
        {
            get { return overs; }
            set { overs = value; }
        }

        /// <summary>
        /// Returns the first key in runs that differs from the given name, or null when runs holds
        /// no such key.
        /// </summary>
        public string GetOtherTeam(string homeTeam)
        {
            foreach (string t in runs.Keys)
            {
                if (t.CompareTo(homeTeam) != 0)
                    return t;
            }

            return null;
        }
    }

    /// <summary>
    /// A team's standing in the tournament. The integer counts feed Played and Points, and the
    /// stored results feed CalculateNRR.
    /// </summary>
    public class TournamentTeam
    {
        protected string team;
        protected TeamManager.Control control;
        protected int wins;
        protected int losses;
        protected int draws;
        protected List<TournamentResult> result;
        /// <summary>
        /// Stored as-is through _Points and BP. It is independent of the computed Points property
        /// below.
        /// </summary>
        protected float points;
        protected float bp;

        /// <summary>
        /// Copies each TournamentResult through its own Copy, so the new team's result history is
        /// fully separate.
        /// </summary>
        public TournamentTeam Copy()
        {
            TournamentTeam t = new TournamentTeam();

            t.team = team;
            t.control = control;
            t.wins = wins;
            t.losses = losses;
            t.draws = draws;
            t.points = points;
            t.bp = bp;
            t.result = new List<TournamentResult>();
            for (int i = 0; i < result.Count; i++)
                t.result.Add(result[i].Copy());

            return t;
        }

        public float BP
        {
            get { return bp; }
            set { bp = value; }
        }

        public float _Points
        {
            get { return points; }
            set { points = value; }
        }

        public int Played
        {
            get { return wins + losses + draws; }
        }

        /// <summary>
        /// Four for a win, one for a draw, none for a loss. For example, 3 wins, 2 draws and 1 loss
        /// give 14.
        /// </summary>
        public int Points
        {
            get { return wins * 4 + draws; }
        }

        public TournamentTeam()
        {
            result = new List<TournamentResult>();
        }

        public TournamentTeam(string t, TeamManager.Control c)
        {
            team = t;
            control = c;
            result = new List<TournamentResult>();
        }

        public TeamManager.Control Control
        {
            get { return control; }
            set { control = value; }
        }

        public string Team
        {
            get { return team; }
        }

        public List<TournamentResult> Result
        {
            get { return result; }
            set { result = value; }
        }

        public int Wins
        {
            get { return wins; }
            set { wins = value; }
        }

        public int Losses
        {
            get { return losses; }
            set { losses = value; }
        }

        public int Draws
        {
            get { return draws; }
            set { draws = value; }
        }

        /// <summary>
        /// Sums, over every non-abandoned result, the team's run rate minus the opponent's. It does
        /// not pool runs and overs across the whole tournament. A side with 10 wickets down is
        /// charged the full maxOvers rather than the overs it actually faced.
        /// </summary>
        public float CalculateNRR(int maxOvers)
        {
            float nrr = 0f;
            for (int i = 0; i < result.Count; i++)
            {
                string another = result[i].GetOtherTeam(team);

                // Abandoned matches add nothing, so their figures are never read.
                if (!result[i].Abandon)
                {
                    // For example, with maxOvers 50, scoring 250 in 50 overs against an opponent
                    // bowled out for 200 in 40 overs gives 5.0 minus 4.0, which adds 1.0.
                    float r = result[i].Runs[team] 
                        / (result[i].Wickets[team] == 10 ? maxOvers : result[i].Overs[team]);
                    float ar = result[i].Runs[another] 
                        / (result[i].Wickets[another] == 10 ? maxOvers : result[i].Overs[another]);
                    nrr += (r - ar);
                }
            }

            return nrr;
        }
    }

    /// <summary>
    /// Per-player batting, bowling and fielding totals exposed as public fields. It holds no logic,
    /// and every counter starts at zero or false.
    /// </summary>
    public class TournamentStats
    {
        public int innings;

        public int runs;
        public int ballsFaced;
        public bool highestNotOut;
        public int highestScore;
        public int fours;
        public int sixes;

        public int fifties;
        public int hundreds;
        public int notOuts;

        public int wickets;
        public int balls;
        public int runsConceded;
        public int fourWickets;
        public int fiveWickets;
        public int tenWickets;

        public int mostWickets;
        public int mostRuns;

        public int catches;
        public int stumpings;
        public int runouts;

        public TournamentStats()
        {
        }
    }
}
