using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

using Cricket.Utility.Maths;
using Resources.Sprites;
using Resources.Textures;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// Lazily created singleton holding every team, the two sides of the current match, who
    /// controls each side and the toss.
    ///
    /// teams.bdb (and the team block of a career save) holds one team per line, comma separated:
    /// name, abbreviation, type, home ground, sprite sheet, flag animation, lockable (1/0),
    /// colour 1 and colour 2 (each "r;g;b;a"), keeper, then the players, the starting lineup and
    /// the squad, each a ';'-joined list of player names. No field may contain ',' and no list
    /// item may contain ';'.
    /// </summary>
    public class TeamManager
    {
        public enum Control
        {
            HumanKeyboard,
            Manage,
            CPU,
            Play
        }

        public enum Choice
        {
            Bat,
            Bowl
        }

        private static TeamManager manager = null;
        private static MersenneTwister r = new MersenneTwister(unchecked((int)DateTime.Now.Ticks));

        /// <summary>
        /// Home names (team name, flag animation or abbreviation, lower case) of the countries
        /// south of the equator; every other team counts as northern.
        /// </summary>
        private static readonly string[] SOUTHERN = { "south africa", "australia", "new zealand", "zimbabwe", "namibia", "argentina", "rsa", "sa", "aus", "nz", "nze", "zim", "nam", "arg" };

        protected Dictionary<string, Team> teamList = new Dictionary<string, Team>();
        protected Dictionary<string, Control> controls = new Dictionary<string, Control>();

        public static TeamManager Instance
        {
            get
            {
                if (manager == null)
                    manager = new TeamManager();
                return manager;
            }
        }

        public Dictionary<string, Team> TeamList
        {
            get { return teamList; }
            set { teamList = value; }
        }

        /// <summary>
        /// Teams that are not lockable, and lockable teams with at least eleven unlocked players,
        /// enough to field a side.
        /// </summary>
        public Dictionary<string, Team> UnlockedTeamList
        {
            get
            {
                Dictionary<string, Team> toReturn = new Dictionary<string, Team>();
                foreach (string name in teamList.Keys)
                {
                    if (!teamList[name].Lockable)
                    {
                        toReturn.Add(name, teamList[name]);
                        continue;
                    }
                    if (teamList[name].UnlockedPlayers.Count >= 11)
                        toReturn.Add(name, teamList[name]);
                }
                return toReturn;
            }
        }

        public string BattingTeam { get; set; }
        public string BowlingTeam { get; set; }
        public string WonToss { get; set; }
        public Choice Choices { get; set; }

        /// <summary>
        /// Players processed by UpdateOnline since it was last reset.
        /// </summary>
        public int Count { get; set; }

        public Dictionary<string, Control> Controls
        {
            get { return controls; }
            set { controls = value; }
        }

        private Control GetControl(string team)
        {
            // A side with no entry counts as keyboard controlled, as the main loop treats it.
            if (team == null || !controls.ContainsKey(team))
                return Control.HumanKeyboard;
            return controls[team];
        }

        public bool IsCPUBatting() { return GetControl(BattingTeam) == Control.CPU; }
        public bool IsCPUBowling() { return GetControl(BowlingTeam) == Control.CPU; }
        public bool IsManagedBatting() { return GetControl(BattingTeam) == Control.Manage; }
        public bool IsManagedBowling() { return GetControl(BowlingTeam) == Control.Manage; }

        /// <summary>
        /// True when nobody plays either side from the keyboard: each side is computer or managed.
        /// </summary>
        public bool IsSimulated()
        {
            Control bat = GetControl(BattingTeam), bowl = GetControl(BowlingTeam);
            return (bat == Control.CPU || bat == Control.Manage) && (bowl == Control.CPU || bowl == Control.Manage);
        }

        /// <summary>
        /// The side of the current match that is not computer controlled, batting side first;
        /// empty when both are.
        /// </summary>
        public string HumanTeam
        {
            get
            {
                if (BattingTeam != null && GetControl(BattingTeam) != Control.CPU)
                    return BattingTeam;
                if (BowlingTeam != null && GetControl(BowlingTeam) != Control.CPU)
                    return BowlingTeam;
                return "";
            }
        }

        /// <summary>
        /// The computer side of the current match, the toss winner when it is one.
        /// </summary>
        public string CPUTeam
        {
            get
            {
                if (WonToss != null && GetControl(WonToss) == Control.CPU)
                    return WonToss;
                if (BattingTeam != null && GetControl(BattingTeam) == Control.CPU)
                    return BattingTeam;
                if (BowlingTeam != null && GetControl(BowlingTeam) == Control.CPU)
                    return BowlingTeam;
                return WonToss;
            }
        }

        /// <summary>
        /// The toss winner chooses: a side stronger with the bat than with the ball bats first,
        /// otherwise it fields, with a one-in-four chance of the other choice. The batting and
        /// bowling sides are swapped to match.
        /// </summary>
        public void MakeCPUChoose()
        {
            string winner = WonToss;
            string other = winner == BattingTeam ? BowlingTeam : BattingTeam;

            bool bat = GetBattingTeamStrength(winner) >= GetBowlingTeamStrength(winner);
            if (r.NextDouble() < 0.25)
                bat = !bat;

            Choices = bat ? Choice.Bat : Choice.Bowl;
            BattingTeam = bat ? winner : other;
            BowlingTeam = bat ? other : winner;
        }

        private List<PlayerDescription> GetDescriptions(string team)
        {
            List<PlayerDescription> toReturn = new List<PlayerDescription>();
            if (team == null || !teamList.ContainsKey(team))
                return toReturn;
            List<string> names = teamList[team].StartingLineup.Count >= 11 ? teamList[team].StartingLineup : teamList[team].Players;
            foreach (string name in names)
                if (name != null && PlayerDescriptionManager.Instance.List.ContainsKey(name))
                    toReturn.Add(PlayerDescriptionManager.Instance.List[name]);
            return toReturn;
        }

        /// <summary>
        /// Mean batting skill (0 to 1) of the side's best seven batsmen.
        /// </summary>
        public float GetBattingTeamStrength(string team)
        {
            List<float> v = GetDescriptions(team).Select(p => p.OriginalTiming / 100f).OrderByDescending(x => x).Take(7).ToList();
            return v.Count == 0 ? 0 : v.Average();
        }

        /// <summary>
        /// Mean bowling skill (0 to 1) of the side's best five bowlers.
        /// </summary>
        public float GetBowlingTeamStrength(string team)
        {
            List<float> v = GetDescriptions(team).Select(p => p.OriginalSkill / 100f).OrderByDescending(x => x).Take(5).ToList();
            return v.Count == 0 ? 0 : v.Average();
        }

        public float GetTeamStrength(string team)
        {
            return (GetBattingTeamStrength(team) + GetBowlingTeamStrength(team)) / 2f;
        }

        /// <summary>
        /// The team that has the player, looking at the two given sides first, then at every
        /// team; null when none has him.
        /// </summary>
        public Team FindTeam(string player, string team1, string team2)
        {
            if (team1 != null && teamList.ContainsKey(team1) && (teamList[team1].Players.Contains(player) || teamList[team1].Squad.Contains(player)))
                return teamList[team1];
            if (team2 != null && teamList.ContainsKey(team2) && (teamList[team2].Players.Contains(player) || teamList[team2].Squad.Contains(player)))
                return teamList[team2];
            string t = GetPlayerTeam(player);
            return t != null ? teamList[t] : null;
        }

        /// <summary>
        /// The name of the team whose flag animation or abbreviation is the given code (any case),
        /// or the code itself when it already names a team; null otherwise.
        /// </summary>
        public string FindTeamName(string code)
        {
            if (code == null)
                return null;
            if (teamList.ContainsKey(code))
                return code;
            foreach (string name in teamList.Keys)
            {
                if ((teamList[name].Animation != null && teamList[name].Animation.Equals(code, StringComparison.InvariantCultureIgnoreCase)) ||
                    (teamList[name].Abbrev != null && teamList[name].Abbrev.Equals(code, StringComparison.InvariantCultureIgnoreCase)))
                    return name;
            }
            return null;
        }

        /// <summary>
        /// The first team whose roster, then whose squad, has the player; null when none.
        /// </summary>
        public string GetPlayerTeam(string player)
        {
            foreach (string name in teamList.Keys)
                if (teamList[name].Players.Contains(player))
                    return name;
            foreach (string name in teamList.Keys)
                if (teamList[name].Squad != null && teamList[name].Squad.Contains(player))
                    return name;
            return null;
        }

        public string GetTeamAt(int idx)
        {
            return teamList.Keys.ElementAt(idx);
        }

        /// <summary>
        /// -1 for the southern hemisphere, 1 for the northern. For a team (name, flag animation or
        /// abbreviation) this is where it is based.
        /// </summary>
        public int GetHemisphere(string team)
        {
            string name = FindTeamName(team) ?? team;
            List<string> keys = new List<string>();
            keys.Add(name.ToLower());
            if (teamList.ContainsKey(name))
            {
                if (teamList[name].Animation != null) keys.Add(teamList[name].Animation.ToLower());
                if (teamList[name].Abbrev != null) keys.Add(teamList[name].Abbrev.ToLower());
            }
            foreach (string k in keys)
                if (SOUTHERN.Contains(k))
                    return -1;
            return 1;
        }

        /// <summary>
        /// For a month counted from zero: the hemisphere whose summer it is, 1 (northern) for
        /// April to September and -1 (southern) for the rest.
        /// </summary>
        public int GetHemisphere(int month)
        {
            return (month >= 3 && month <= 8) ? 1 : -1;
        }

        /// <summary>
        /// Empties every squad, so squads are picked afresh.
        /// </summary>
        public void ClearSquads()
        {
            foreach (Team t in teamList.Values)
                t.Squad.Clear();
        }

        /// <summary>
        /// Refills every squad from the team's roster.
        /// </summary>
        public void ResetSquads()
        {
            foreach (Team t in teamList.Values)
            {
                t.Squad.Clear();
                t.Squad.AddRange(t.Players);
            }
        }

        private static string ColourText(global::Utility.Graphics.Colour c)
        {
            return c.Red + ";" + c.Green + ";" + c.Blue + ";" + c.Alpha;
        }

        private static global::Utility.Graphics.Colour ParseColour(string s)
        {
            string[] v = s.Split(';');
            return new global::Utility.Graphics.Colour(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]), float.Parse(v[3]));
        }

        private static List<string> ParseList(string s)
        {
            return s.Length == 0 ? new List<string>() : new List<string>(s.Split(';'));
        }

        /// <summary>
        /// Reads one team line (see the class comment) and adds or replaces that team.
        /// </summary>
        public void LoadSingle(StreamReader dat)
        {
            string[] v = dat.ReadLine().Split(',');
            Team t = new Team();
            t.Abbrev = v[1];
            t.Type = (Team.TeamType)Enum.Parse(typeof(Team.TeamType), v[2]);
            t.HomeGround = v[3].Length > 0 ? v[3] : null;
            t.Spritesheet = v[4];
            t.Animation = v[5];
            t.Lockable = v[6].CompareTo("1") == 0;
            t.C1 = ParseColour(v[7]);
            t.C2 = ParseColour(v[8]);
            t.Keeper = v[9].Length > 0 ? v[9] : null;
            t.Players = ParseList(v[10]);
            t.StartingLineup = ParseList(v[11]);
            t.Squad = ParseList(v[12]);
            teamList[v[0]] = t;
        }

        /// <summary>
        /// Replaces the team list with the teams in the file. Blank lines are skipped.
        /// </summary>
        public void Load(string filename)
        {
            teamList = new Dictionary<string, Team>();
            StreamReader dat = new StreamReader(filename);
            while (!dat.EndOfStream)
            {
                if (dat.Peek() == '\r' || dat.Peek() == '\n')
                {
                    dat.ReadLine();
                    continue;
                }
                LoadSingle(dat);
            }
            dat.Close();
        }

        /// <summary>
        /// Writes one team as the line LoadSingle reads.
        /// </summary>
        public void Save(StreamWriter stream, string name)
        {
            Team t = teamList[name];
            stream.WriteLine(name + "," + t.Abbrev + "," + t.Type + "," + t.HomeGround + "," + t.Spritesheet + "," + t.Animation + "," + (t.Lockable ? "1" : "0") + ","
                + ColourText(t.C1) + "," + ColourText(t.C2) + "," + t.Keeper + ","
                + String.Join(";", t.Players.ToArray()) + "," + String.Join(";", t.StartingLineup.ToArray()) + "," + String.Join(";", t.Squad.ToArray()));
        }

        public void Save(string filename)
        {
            StreamWriter dat = new StreamWriter(filename);
            foreach (string name in teamList.Keys)
                if (name.Length > 0)
                    Save(dat, name);
            dat.Close();
        }

        /// <summary>
        /// Reads teams.csv from the current directory (header line first): Name, Abbreviation,
        /// Type, Home Ground, Spritesheet, Flag, Lockable (Yes/No), Keeper, Players (';'-joined).
        /// Existing teams are replaced only when overwrite is set. Returns the number imported.
        /// </summary>
        public int Import(bool overwrite)
        {
            int importCount = 0;
            StreamReader dat = new StreamReader("teams.csv");
            dat.ReadLine();
            while (!dat.EndOfStream)
            {
                string line = dat.ReadLine();
                if (line.Trim().Length == 0)
                    continue;
                string[] sDat = line.Split(',');
                for (int t = 0; t < sDat.Length; t++)
                    sDat[t] = sDat[t].Replace("\"", "");

                string name = sDat[0];
                if (teamList.ContainsKey(name) && !overwrite)
                    continue;

                Team team = teamList.ContainsKey(name) ? teamList[name] : new Team();
                team.Abbrev = sDat[1];
                team.Type = (Team.TeamType)Enum.Parse(typeof(Team.TeamType), sDat[2], true);
                team.HomeGround = sDat[3].Length > 0 ? sDat[3] : null;
                team.Spritesheet = sDat[4];
                team.Animation = sDat[5];
                team.Lockable = sDat[6].ToLower().CompareTo("yes") == 0;
                team.Keeper = sDat[7].Length > 0 ? sDat[7] : null;
                team.Players = ParseList(sDat[8]);
                team.StartingLineup = new List<string>(team.Players.Take(11));
                team.Squad = new List<string>(team.Players);
                teamList[name] = team;
                importCount++;
            }
            dat.Close();
            return importCount;
        }

        /// <summary>
        /// Writes every team to teams.csv in the current directory, in the layout Import reads.
        /// </summary>
        public void Export()
        {
            StreamWriter dat = new StreamWriter("teams.csv");
            dat.WriteLine("Name,Abbreviation,Type,Home Ground,Spritesheet,Flag,Lockable,Keeper,Players");
            foreach (string name in teamList.Keys)
            {
                Team t = teamList[name];
                dat.WriteLine(name + "," + t.Abbrev + "," + t.Type + "," + t.HomeGround + "," + t.Spritesheet + "," + t.Animation + "," + (t.Lockable ? "Yes" : "No") + "," + t.Keeper + "," + String.Join(";", t.Players.ToArray()));
            }
            dat.Close();
        }

        /// <summary>
        /// Normal variate from the Box-Muller transform.
        /// </summary>
        private static float Gaussian(float mean, float std)
        {
            double u1 = 1.0 - r.NextDouble(), u2 = r.NextDouble();
            return mean + std * (float)(Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2));
        }

        private static float Clamp(float v, float min, float max)
        {
            return Math.Max(min, Math.Min(max, v));
        }

        /// <summary>
        /// Builds a new player of the given type (0 batsman, 1 bowler, 2 bowling all-rounder,
        /// 3 batting all-rounder, 4 keeper) whose skills are drawn around ave (0 to 1) with spread
        /// std. Specialist skills sit at ave, the other discipline well below it. The player is not
        /// added to any list.
        /// </summary>
        public PlayerDescription GeneratePlayer(string name, string location, int type, float ave, float std, bool isPlayer)
        {
            PlayerDescription pd = new PlayerDescription();
            float batFactor = (type == 0 || type == 3 || type == 4) ? 1f : (type == 2 ? 0.8f : 0.4f);
            float bowlFactor = (type == 1 || type == 2) ? 1f : (type == 3 ? 0.8f : 0.3f);

            pd.Name = name;
            pd.IsPlayer = isPlayer;
            pd.Nationality = location;
            pd.Timing = Clamp(Gaussian(ave * batFactor, std) * 100f, 1, 100);
            pd.Skill = Clamp(Gaussian(ave * bowlFactor, std) * 100f, 1, 100);
            pd.Power = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.Strength = pd.Power;
            pd.Accuracy = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.Reflexes = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.Placement = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.OffFrontfoot = Clamp(Gaussian(ave * batFactor, std) * 100f, 1, 100);
            pd.OffBackfoot = Clamp(Gaussian(ave * batFactor, std) * 100f, 1, 100);
            pd.FieldSpeed = Clamp(Gaussian(ave, std), 0.1f, 1f);
            pd.PitchSpeed = Clamp(Gaussian(ave, std) * 0.4f, 0.05f, 0.4f);
            pd.ThrowStrength = Clamp(Gaussian(ave, std) * 3f, 1f, 3f);
            pd.Fitness = 1;
            pd.BattingForm = 1;
            pd.BowlingForm = 1;
            pd.TrainTime = 8;
            pd.Height = 30 + r.Next() % 5;
            pd.Keeper = type == 4;
            pd.BattingHand = r.NextDouble() < 0.25 ? PlayerDescription.HandType.Left : PlayerDescription.HandType.Right;
            pd.BowlingHand = r.NextDouble() < 0.2 ? PlayerDescription.HandType.Left : PlayerDescription.HandType.Right;
            pd.Type = (PlayerDescription.BowlerType)(r.Next() % 6);
            bool spinner = pd.Type == PlayerDescription.BowlerType.OffSpin || pd.Type == PlayerDescription.BowlerType.LegSpin;
            pd.MinSpeed = spinner ? 70 + r.Next() % 10 : 115 + r.Next() % 15;
            pd.MaxSpeed = pd.MinSpeed + 10 + r.Next() % 15;
            pd.MaxSwingOff = spinner ? 0 : Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20);
            pd.MaxSwingLeg = spinner ? 0 : Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20);
            pd.MaxSeamOff = spinner ? 0 : Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20);
            pd.MaxSeamLeg = spinner ? 0 : Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20);
            pd.MaxSpinOff = pd.Type == PlayerDescription.BowlerType.OffSpin ? Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20) : 0;
            pd.MaxSpinLeg = pd.Type == PlayerDescription.BowlerType.LegSpin ? Clamp(Gaussian(ave * bowlFactor, std) * 20f, 0, 20) : 0;
            pd.VersusPace = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.VersusSpin = Clamp(Gaussian(ave, std) * 100f, 1, 100);
            pd.PreferredBattingPosition = (type == 0 || type == 3 || type == 4) ? r.Next() % 7 : 7 + r.Next() % 4;
            pd.PreferredBowlingPosition = (type == 1 || type == 2) ? r.Next() % 5 : 5 + r.Next() % 6;
            pd.Age = 18 + r.Next() % 15;
            return pd;
        }

        /// <summary>
        /// Generates count players for a nationality around ave/std: batsmen, bowlers,
        /// all-rounders of each kind and keepers in the given numbers, the rest batsmen. Ages are
        /// age plus up to ageSpread. Names are "initials surname" for the location, unique
        /// against the existing lists, the names already handed out and the career player.
        /// </summary>
        public Dictionary<string, PlayerDescription> GenerateTeam(Dictionary<string, PlayerDescription> existing, Dictionary<string, List<string>> usedNames, string location, float ave, float std, int count, int batsmen, int bowlers, int bowlingAllrounders, int battingAllrounders, Dictionary<string, PlayerDescription> existing2, string careerPlayer, int age, int ageSpread)
        {
            Dictionary<string, PlayerDescription> toReturn = new Dictionary<string, PlayerDescription>();
            // ave may be given as a percentage (a baseline) or as a fraction.
            float mean = ave > 1 ? ave / 100f : ave;
            for (int i = 0; i < count; i++)
            {
                int type = i < batsmen ? 0 : i < batsmen + bowlers ? 1 : i < batsmen + bowlers + bowlingAllrounders ? 2 : i < batsmen + bowlers + bowlingAllrounders + battingAllrounders ? 3 : i == count - 1 ? 4 : 0;
                string name;
                do
                {
                    name = NameManager.Instance.GenerateName(location) + " " + SurnameManager.Instance.GetName(location);
                }
                while ((existing != null && existing.ContainsKey(name)) || (existing2 != null && existing2.ContainsKey(name)) || toReturn.ContainsKey(name) || name == careerPlayer
                    || (usedNames != null && usedNames.Values.Any(l => l.Contains(name))));

                PlayerDescription pd = GeneratePlayer(name, location, type, mean, std, false);
                pd.Age = age + (ageSpread > 0 ? r.Next() % (ageSpread + 1) : 0);
                toReturn.Add(name, pd);
            }
            return toReturn;
        }

        /// <summary>
        /// Starts a career: the player joins the player list under name at the given age, and a
        /// new domestic side for the location is generated around him (stage raises its level)
        /// and added to the team list with him in its roster, lineup and squad.
        /// </summary>
        public void GenerateCareer(Dictionary<string, PlayerDescription> existing, Dictionary<string, List<string>> usedNames, string location, int stage, float ave, float std, PlayerDescription pd, string name, int age, int ageSpread)
        {
            pd.Name = name;
            pd.IsPlayer = true;
            pd.Age = age;
            PlayerDescriptionManager.Instance.List[name] = pd;

            Dictionary<string, PlayerDescription> squad = GenerateTeam(existing ?? PlayerDescriptionManager.Instance.List, usedNames, location, ave + 0.05f * stage, std, 19, 6, 6, 2, 2, PlayerDescriptionManager.Instance.List, name, age, ageSpread);

            string teamName = location + " Academy";
            Team team = new Team();
            team.Type = Team.TeamType.Domestic;
            team.Abbrev = "";
            foreach (char c in location)
                if (Char.IsUpper(c) && team.Abbrev.Length < 3)
                    team.Abbrev += c;
            team.Abbrev += "A";
            team.Animation = team.Abbrev;
            team.Spritesheet = "flags";
            if (!SpritesheetManager.Instance.GetSpriteSheet("flags").Sprites["flags"].Animations.ContainsKey(team.Animation))
                UpdateFlags(GenerateRandomFlag(), team.Animation);
            foreach (string key in RegionalDescriptionManager.Instance.NamedList.Keys)
            {
                RegionalDescription rd = RegionalDescriptionManager.Instance.NamedList[key];
                if (rd.Country == location)
                {
                    team.HomeGround = rd.Homeground;
                    team.Spritesheet = rd.Sheet;
                    break;
                }
            }
            team.Players.Add(name);
            foreach (string key in squad.Keys)
            {
                PlayerDescriptionManager.Instance.List[key] = squad[key];
                team.Players.Add(key);
                if (squad[key].Keeper && team.Keeper == null)
                    team.Keeper = key;
            }
            team.StartingLineup.AddRange(team.Players.Take(11));
            team.Squad.AddRange(team.Players);
            teamList[teamName] = team;
        }

        /// <summary>
        /// A flag the size of the existing flags (64 by 40 when there are none) in two or three
        /// random colours, striped horizontally or vertically.
        /// </summary>
        public Bitmap GenerateRandomFlag()
        {
            int w = 64, h = 40;
            Spritesheet flags = SpritesheetManager.Instance.FindSpriteSheet("flags") ? SpritesheetManager.Instance.GetSpriteSheet("flags") : null;
            if (flags != null && flags.Sprites.ContainsKey("flags"))
            {
                foreach (SpriteAnimation a in flags.Sprites["flags"].Animations.Values)
                {
                    if (a.FrameCount > 0)
                    {
                        w = (int)a.Frames[0].Width;
                        h = (int)a.Frames[0].Height;
                        break;
                    }
                }
            }

            Bitmap image = new Bitmap(w, h);
            int stripes = 2 + r.Next() % 2;
            bool vertical = r.Next() % 2 == 0;
            using (Graphics g = Graphics.FromImage(image))
            {
                for (int i = 0; i < stripes; i++)
                {
                    Color c = Color.FromArgb(255, r.Next() % 256, r.Next() % 256, r.Next() % 256);
                    using (SolidBrush b = new SolidBrush(c))
                    {
                        if (vertical)
                            g.FillRectangle(b, i * w / stripes, 0, w / stripes + 1, h);
                        else
                            g.FillRectangle(b, 0, i * h / stripes, w, h / stripes + 1);
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Adds image to the flags sheet as a one-frame animation named animation: the image is
        /// appended below the current flag texture, the new texture is written to
        /// APPFOLDER\textures\flags_custom.png and reloaded, and the sheet points at it.
        /// </summary>
        public void UpdateFlags(Bitmap image, string animation)
        {
            Spritesheet flags = SpritesheetManager.Instance.GetSpriteSheet("flags");
            string texKey = flags.Texture;
            Bitmap atlas;
            using (Bitmap old = new Bitmap(texKey.Replace('\\', Path.DirectorySeparatorChar)))
            {
                atlas = new Bitmap(Math.Max(old.Width, image.Width), old.Height + image.Height);
                using (Graphics g = Graphics.FromImage(atlas))
                {
                    g.DrawImage(old, 0, 0, old.Width, old.Height);
                    g.DrawImage(image, 0, old.Height, image.Width, image.Height);
                }
            }
            int top = atlas.Height - image.Height;

            string file = Game.APPFOLDER + "\\textures\\flags_custom.png";
            atlas.Save(file.Replace('\\', Path.DirectorySeparatorChar), System.Drawing.Imaging.ImageFormat.Png);

            TextureManager.Instance.RemoveTexture(file);
            TextureManager.Instance.AddTexture(file, flags.TextureDescription ?? new TextureDescription());
            flags.Texture = file;

            SpriteFrame frame = new SpriteFrame(0, 0, top, image.Width - 1, top + image.Height - 1);
            frame.CalculateDominantColour(atlas);
            SpriteAnimation anim = new SpriteAnimation(animation);
            anim.AddFrame(frame);
            flags.Sprites["flags"].AddAnimation(anim);
            atlas.Dispose();
        }

        /// <summary>
        /// Fetches the team page at url and brings the roster up to date: every player the page
        /// names stays in the team, the others are dropped from the roster, lineup and squad.
        /// Count goes up by one for each roster player checked.
        /// </summary>
        public void UpdateOnline(string url, string team)
        {
            string page;
            using (WebClient client = new WebClient())
            {
                page = client.DownloadString(url);
            }
            string text = Regex.Replace(page, "<[^>]*>", " ");
            text = WebUtility.HtmlDecode(text);

            Team t = teamList[team];
            List<string> keep = new List<string>();
            foreach (string player in t.Players)
            {
                if (text.IndexOf(player, StringComparison.InvariantCultureIgnoreCase) != -1)
                    keep.Add(player);
                Count++;
            }
            // A page that names none of the players is taken as the wrong page, not as an empty
            // team.
            if (keep.Count == 0)
                return;
            t.Players = keep;
            t.StartingLineup = t.StartingLineup.Where(p => keep.Contains(p)).ToList();
            t.Squad = t.Squad.Where(p => keep.Contains(p)).ToList();
            if (t.Keeper != null && !keep.Contains(t.Keeper))
                t.Keeper = null;
        }
    }
}
