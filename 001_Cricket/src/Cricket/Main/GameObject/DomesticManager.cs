using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// One bonus-point rule of a domestic league. A Batting rule gives a side Points for every
    /// Step runs it scores in an innings beyond From; a Bowling rule gives the fielding side
    /// Points for every Step wickets it takes beyond From. Max caps the points per innings.
    /// </summary>
    public class PointsRule
    {
        public bool Batting { get; set; }
        public float From { get; set; }
        public float Step { get; set; }
        public float Points { get; set; }
        public float Max { get; set; }
    }

    /// <summary>
    /// A domestic league: its teams, format, points system and stages. Games maps a stage to
    /// its pools, and each pool to its games as [home, away] pairs; in a later stage a side may
    /// be a placeholder such as "A1", the pool key of an earlier stage followed by a rank
    /// index, which NextDomesticStage replaces. StageTop maps a stage to the qualifiers it
    /// takes: a list of { earlier pool key -> number of top teams }.
    /// </summary>
    public class Domestic
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public GameInstance.GameMode Type { get; set; }
        public List<string> Teams { get; set; }
        public int PointsForWin { get; set; }
        public int PointsForTie { get; set; }
        public int PointsForDraw { get; set; }
        public int PointsForNoResult { get; set; }
        public int PointsForLoss { get; set; }
        public List<PointsRule> PointsRules { get; set; }
        public List<string> StageSequence { get; set; }
        public Dictionary<string, Dictionary<string, List<string[]>>> Games { get; set; }
        public Dictionary<string, List<Dictionary<string, int>>> StageTop { get; set; }

        public Domestic()
        {
            Teams = new List<string>();
            PointsRules = new List<PointsRule>();
            StageSequence = new List<string>();
            Games = new Dictionary<string, Dictionary<string, List<string[]>>>();
            StageTop = new Dictionary<string, List<Dictionary<string, int>>>();
            PointsForWin = 4;
            PointsForTie = 2;
            PointsForDraw = 2;
            PointsForNoResult = 2;
            PointsForLoss = 0;
        }

        /// <summary>
        /// Match points for team from the result message: "&lt;team&gt; wins ..." (or "won"),
        /// "Match tied", "Match drawn" / a draw, "Match abandoned" / no result; any other
        /// message naming another winner is a loss.
        /// </summary>
        public float CalculatePrimary(string team, string msg)
        {
            string m = msg.ToLower();
            if (m.IndexOf("abandon") != -1 || m.IndexOf("no result") != -1)
                return PointsForNoResult;
            if (m.IndexOf("tie") != -1)
                return PointsForTie;
            if (m.IndexOf("draw") != -1)
                return PointsForDraw;
            if (m.IndexOf(" win") != -1 || m.IndexOf(" won") != -1)
                return msg.StartsWith(team + " ") ? PointsForWin : PointsForLoss;
            return PointsForLoss;
        }

        /// <summary>
        /// Bonus points team earns from innings idx: batting rules when it batted (Team1),
        /// bowling rules when it fielded (Team2). An abandoned match earns none.
        /// </summary>
        public float CalculateSecondary(string team, string msg, int idx, InningStatistics[] innings)
        {
            if (innings == null || idx < 0 || idx >= innings.Length || innings[idx] == null || msg.ToLower().IndexOf("abandon") != -1)
                return 0;
            float total = 0;
            foreach (PointsRule rule in PointsRules)
            {
                float value;
                if (rule.Batting && team == innings[idx].Team1)
                    value = innings[idx].Runs;
                else if (!rule.Batting && team == innings[idx].Team2)
                    value = innings[idx].Wickets;
                else
                    continue;
                if (rule.Step <= 0 || value < rule.From)
                    continue;
                float points = (float)Math.Floor((value - rule.From) / rule.Step) * rule.Points;
                total += rule.Max > 0 ? Math.Min(points, rule.Max) : points;
            }
            return total;
        }
    }

    /// <summary>
    /// Lazily created singleton holding the domestic leagues, keyed by name.
    ///
    /// data\domestic.bdb is plain text, one "KEY=value" per line; blank lines and lines starting
    /// with '#' are skipped. A league starts with LEAGUE=name and is followed by:
    ///   LOCATION=country            (also the flag animation, in lower case)
    ///   TYPE=game mode name         (GameInstance.GameMode, e.g. T20)
    ///   POINTS=win,tie,draw,no result,loss
    ///   RULE=BAT|BOWL,from,step,points,max   (any number, bonus points)
    ///   TEAMS=team;team;...
    ///   STAGE=stage name            (stages in play order; the first is the league stage)
    ///   TOP=pool:count;pool:count   (qualifiers from earlier pools, for the current stage; a
    ///                                TOP line adds one entry to StageTop[stage])
    ///   POOL=pool key               (a pool of the current stage)
    ///   GAME=home;away              (a game of the current pool)
    /// </summary>
    public class DomesticManager
    {
        private static DomesticManager manager = null;
        protected Dictionary<string, Domestic> list = new Dictionary<string, Domestic>();

        public static DomesticManager Instance
        {
            get
            {
                if (manager == null)
                    manager = new DomesticManager();
                return manager;
            }
        }

        public Dictionary<string, Domestic> DomesticList
        {
            get { return list; }
        }

        public void Load(string filename)
        {
            list = new Dictionary<string, Domestic>();
            Domestic d = null;
            string stage = null, pool = null;

            StreamReader dat = new StreamReader(filename);
            while (!dat.EndOfStream)
            {
                string line = dat.ReadLine().Trim();
                if (line.Length == 0 || line.StartsWith("#") || line.IndexOf('=') == -1)
                    continue;
                string key = line.Substring(0, line.IndexOf('=')).Trim().ToUpper();
                string value = line.Substring(line.IndexOf('=') + 1).Trim();

                if (key == "LEAGUE")
                {
                    d = new Domestic();
                    d.Name = value;
                    list[value] = d;
                    stage = null;
                    pool = null;
                    continue;
                }

                switch (key)
                {
                    case "LOCATION":
                        d.Location = value;
                        break;
                    case "TYPE":
                        d.Type = (GameInstance.GameMode)Enum.Parse(typeof(GameInstance.GameMode), value, true);
                        break;
                    case "POINTS":
                        {
                            string[] p = value.Split(',');
                            d.PointsForWin = int.Parse(p[0]);
                            d.PointsForTie = int.Parse(p[1]);
                            d.PointsForDraw = int.Parse(p[2]);
                            d.PointsForNoResult = int.Parse(p[3]);
                            d.PointsForLoss = int.Parse(p[4]);
                        }
                        break;
                    case "RULE":
                        {
                            string[] p = value.Split(',');
                            PointsRule rule = new PointsRule();
                            rule.Batting = p[0].Trim().ToUpper() == "BAT";
                            rule.From = float.Parse(p[1]);
                            rule.Step = float.Parse(p[2]);
                            rule.Points = float.Parse(p[3]);
                            rule.Max = float.Parse(p[4]);
                            d.PointsRules.Add(rule);
                        }
                        break;
                    case "TEAMS":
                        d.Teams = new List<string>(value.Split(';'));
                        break;
                    case "STAGE":
                        stage = value;
                        pool = null;
                        d.StageSequence.Add(stage);
                        d.Games[stage] = new Dictionary<string, List<string[]>>();
                        d.StageTop[stage] = new List<Dictionary<string, int>>();
                        break;
                    case "TOP":
                        {
                            Dictionary<string, int> top = new Dictionary<string, int>();
                            foreach (string t in value.Split(';'))
                                top[t.Substring(0, t.IndexOf(':'))] = int.Parse(t.Substring(t.IndexOf(':') + 1));
                            d.StageTop[stage].Add(top);
                        }
                        break;
                    case "POOL":
                        pool = value;
                        d.Games[stage][pool] = new List<string[]>();
                        break;
                    case "GAME":
                        {
                            string[] g = value.Split(';');
                            d.Games[stage][pool].Add(new string[] { g[0], g[1] });
                        }
                        break;
                }
            }
            dat.Close();
        }
    }
}
