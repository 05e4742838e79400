/*
 * Reads and writes the game's plain-text settings files: per-id player lists, camera
 * configurations and post-processing shader settings. It also rebuilds a challenge game from a
 * scenario file, and each frame it animates and draws the commentary panel and the queued message
 * banner. The defaults and scenario formats are read line by line in a fixed order, while camera
 * and shader files use key=value lines, and LoadShaderConfig reads back exactly the keys
 * SaveShaderConfig writes. LoadScenario works through the shared Pitch, Field and TeamManager
 * singletons and the instance's innings statistics in a set order, and it ends with a chooser
 * state pushed onto the state stack. ProcessCommentary and ProcessMessage are called per frame and
 * are steered by the direction fields that ShowCommentary, HideCommentary and AddMessage set; most
 * of the remaining members are plain accessors over instance fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Tao.OpenGl;
using Tao.Sdl;
using Cricket.Utility.Maths;
using Resources.Fonts;
using Cricket.Main.GameObject;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Windows.Forms;
using Utility.Graphics;
using System.Drawing.Imaging;
using Ionic.Zip;
using System.Management;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        #region Challenge Stuff

        /// <summary>
        /// Maps a zero-based camera index to a number-row key: indexes 0 to 8 give keys 1 to 9, and
        /// index 9 gives key 0, so the tenth camera loaded takes the 0 key. Any other index, such
        /// as a tenth-based eleventh camera at index 10, returns -1.
        /// </summary>
        public int GetKey(int count)
        {
            switch (count)
            {
                case 0:
                    return Sdl.SDLK_1;
                case 1:
                    return Sdl.SDLK_2;
                case 2:
                    return Sdl.SDLK_3;
                case 3:
                    return Sdl.SDLK_4;
                case 4:
                    return Sdl.SDLK_5;
                case 5:
                    return Sdl.SDLK_6;
                case 6:
                    return Sdl.SDLK_7;
                case 7:
                    return Sdl.SDLK_8;
                case 8:
                    return Sdl.SDLK_9;
                case 9:
                    return Sdl.SDLK_0;
            }
            return -1;
        }

        /// <summary>
        /// Reads repeating blocks, each being an integer id line, a batting key line, a count line
        /// and then that many player name lines. The result maps id, then batting key, to the
        /// player list; SaveDefaults writes the same layout.
        /// </summary>
        public Dictionary<int, Dictionary<string, List<string>>> LoadDefaults(String filename)
        {
            Dictionary<int, Dictionary<string, List<string>>> dic = new Dictionary<int, Dictionary<string, List<string>>>();

            StreamReader reader = new StreamReader(filename);
            while (!reader.EndOfStream)
            {
                int id = int.Parse(reader.ReadLine());
                string batting = reader.ReadLine();
                int len = int.Parse(reader.ReadLine());
                List<string> playing = new List<string>();
                for (int i = 0; i < len; i++)
                {
                    String pname = reader.ReadLine();
                    // Names unknown to PlayerDescriptionManager are dropped, so a block with count
                    // 11 and one unknown name stores only 10 names.
                    if (PlayerDescriptionManager.Instance.List.ContainsKey(pname))
                    {
                        playing.Add(pname);
                    }
                }
                if (!dic.ContainsKey(id))
                {
                    dic.Add(id, new Dictionary<string, List<string>>());
                }
                // The empty list added here is replaced on the next line anyway; a repeated id and
                // batting pair later in the file overwrites the earlier block rather than merging
                // with it.
                if (!dic[id].ContainsKey(batting))
                {
                    dic[id].Add(batting, new List<string>());
                }
                dic[id][batting] = playing;
            }
            reader.Close();

            return dic;
        }

        /// <summary>
        /// Writes one block per id and batting key in dictionary enumeration order: the id, the
        /// key, the list count and then each name on its own line, the layout LoadDefaults parses.
        /// Any existing file content is replaced.
        /// </summary>
        public void SaveDefaults(String filename, Dictionary<int, Dictionary<string, List<string>>> list)
        {
            StreamWriter writer = new StreamWriter(filename);
            foreach (int id in list.Keys)
            {
                foreach (string key in list[id].Keys)
                {
                    writer.WriteLine(id);
                    writer.WriteLine(key);
                    writer.WriteLine(list[id][key].Count);
                    for (int i = 0; i < list[id][key].Count; i++)
                    {
                        writer.WriteLine(list[id][key][i]);
                    }
                }
            }
            writer.Close();
        }

        /// <summary>
        /// Parses sections that open with a "[name]" line and hold key=value lines; a blank line or
        /// the end of the file closes the current section. Each closed section gets its key from
        /// GetKey, based on how many cameras were already added, so file order decides keys: the
        /// first section gets key 1. The cameras list is replaced, not appended to.
        /// </summary>
        public void LoadCameraConfig(String filename)
        {
            StreamReader reader = new StreamReader(filename);

            cameras = new List<CameraConfig>();
            CameraConfig config = null;

            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();

                if (String.IsNullOrEmpty(line))
                {
                    // A second blank line in a row does nothing, because config is already null
                    // after the first.
                    if (config != null)
                    {
                        config.Key = GetKey(cameras.Count);
                        cameras.Add(config);
                        config = null;
                    }
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    config = new CameraConfig();
                    // The name is the text between the brackets, so "[Wide]" gives "Wide".
                    config.Name = line.Substring(1, line.Length - 2);
                }
                else if (line.StartsWith("heightFrom"))
                {
                    // Keys are matched by prefix, and the value is the text after the first '=' up
                    // to any second '='; for example "heightFrom=12.5" sets Height1 to 12.5.
                    config.Height1 = float.Parse(line.Split('=')[1]);
                }
                else if (line.StartsWith("heightTo"))
                {
                    config.Height2 = float.Parse(line.Split('=')[1]);
                }
                else if (line.StartsWith("eyeFrom"))
                {
                    config.From1 = float.Parse(line.Split('=')[1]);
                }
                else if (line.StartsWith("eyeTo"))
                {
                    config.From2 = float.Parse(line.Split('=')[1]);
                }
                else if (line.StartsWith("back"))
                {
                    config.Back = float.Parse(line.Split('=')[1]);
                }
                else if (line.StartsWith("dynamic"))
                {
                    // Only the exact value "1" turns Dynamic on; "true" or "0" leave it false.
                    config.Dynamic = line.Split('=')[1] == "1";
                }
            }

            // A final section with no trailing blank line is still added here.
            if (config != null)
            {
                config.Key = GetKey(cameras.Count);
                cameras.Add(config);
            }

            reader.Close();
        }

        /// <summary>
        /// Writes every post-processing flag as on or off and each tuning value as key=value,
        /// grouped under '#' heading lines with blank separators. LoadShaderConfig skips the
        /// headings and blanks because they hold no '=', so a saved file loads back into the same
        /// fields. Numbers are written in the current culture's format, which float.Parse reads
        /// back under the same culture.
        /// </summary>
        public void SaveShaderConfig(String filename)
        {
            StreamWriter writer = new StreamWriter(filename);
            writer.WriteLine("# global settings");
            writer.WriteLine("bloom=" + (postBloom ? "on" : "off"));
            writer.WriteLine("dof=" + (postDOF ? "on" : "off"));
            writer.WriteLine("ssao=" + (postSSAO ? "on" : "off"));
            writer.WriteLine("desaturate=" + (postDesaturate ? "on" : "off"));
            writer.WriteLine("blur=" + (postBlur ? "on" : "off"));
            writer.WriteLine("toon=" + (postToon ? "on" : "off"));
            writer.WriteLine("");
            writer.WriteLine("# blur settings");
            writer.WriteLine("kernelSize=" + blurKernelSize);
            writer.WriteLine("strength=" + blurStrength);
            writer.WriteLine("");
            writer.WriteLine("# toon settings");
            writer.WriteLine("toonThreshold=" + toonThreshold);
            writer.WriteLine("toonThickness=" + toonThickness);
            writer.WriteLine("");
            writer.WriteLine("# desaturate settings");
            writer.WriteLine("desaturateGamma=" + desaturateGamma);
            writer.WriteLine("desaturateBright=" + desaturateBright);
            writer.WriteLine("");
            writer.WriteLine("# bloom settings");
            writer.WriteLine("bloomThreshold=" + bloomThreshold);
            writer.WriteLine("baseIntensity=" + baseIntensity);
            writer.WriteLine("bloomIntensity=" + bloomIntensity);
            writer.WriteLine("");
            writer.WriteLine("# dof settings");
            writer.WriteLine("dofFocalDepth=" + dofFocalDepth);
            writer.WriteLine("dofRange=" + dofRange);
            writer.WriteLine("dofStrength=" + dofStrength);
            writer.WriteLine("");
            writer.WriteLine("# ssao settings");
            writer.WriteLine("ssaoMultiplier=" + ssaoMultiplier);
            writer.Close();
        }

        /// <summary>
        /// Reads key=value lines in any order; keys are trimmed and matched exactly, and unknown
        /// keys are ignored, so fields the file doesn't mention keep their current values. A flag
        /// becomes true only for the exact value "on". A malformed number makes float.Parse or
        /// int.Parse throw, and any fields read before that line stay changed.
        /// </summary>
        public void LoadShaderConfig(String filename)
        {
            StreamReader reader = new StreamReader(filename);
            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();
                // Lines with no '=', such as blanks and the '#' headings SaveShaderConfig writes,
                // are skipped.
                if (line.Length > 0 && line.IndexOf("=") != -1)
                {
                    String key = line.Split('=')[0].Trim();
                    // Only the text between the first and second '=' is taken as the value.
                    String value = line.Split('=')[1].Trim();
                    if (key == "bloom")
                    {
                        postBloom = value == "on";
                    }
                    else if (key == "blur")
                    {
                        postBlur = value == "on";
                    }
                    else if (key == "dof")
                    {
                        postDOF = value == "on";
                    }
                    else if (key == "ssao")
                    {
                        postSSAO = value == "on";
                    }
                    else if (key == "toon")
                    {
                        postToon = value == "on";
                    }
                    else if (key == "desaturate")
                    {
                        postDesaturate = value == "on";
                    }
                    else if (key == "desaturateGamma")
                    {
                        desaturateGamma = float.Parse(value);
                    }
                    else if (key == "desaturateBright")
                    {
                        desaturateBright = float.Parse(value);
                    }
                    else if (key == "bloomThreshold")
                    {
                        bloomThreshold = float.Parse(value);
                    }
                    else if (key == "baseIntensity")
                    {
                        baseIntensity = float.Parse(value);
                    }
                    else if (key == "kernelSize" || key == "blurKernelSize")
                    {
                        // Both key names are accepted for the blur kernel size; SaveShaderConfig
                        // writes "kernelSize".
                        blurKernelSize = int.Parse(value);
                    }
                    else if (key == "strength")
                    {
                        blurStrength = float.Parse(value);
                    }
                    else if (key == "bloomIntensity")
                    {
                        bloomIntensity = float.Parse(value);
                    }
                    else if (key == "dofFocalDepth")
                    {
                        dofFocalDepth = float.Parse(value);
                    }
                    else if (key == "dofRange")
                    {
                        dofRange = float.Parse(value);
                    }
                    else if (key == "dofStrength")
                    {
                        dofStrength = float.Parse(value);
                    }
                    else if (key == "toonThreshold")
                    {
                        toonThreshold = float.Parse(value);
                    }
                    else if (key == "toonThickness")
                    {
                        toonThickness = float.Parse(value);
                    }
                    else if (key == "ssaoMultiplier")
                    {
                        ssaoMultiplier = float.Parse(value);
                    }
                }
            }
            reader.Close();
        }

        public int SquadSize
        {
            get;
            set;
        }

        public static bool IsRegistered
        {
            get
            {
                return _isRegistered;
            }
            set
            {
                _isRegistered = value;
            }
        }

        public SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>> PrevTeams
        {
            get
            {
                return prevTeams;
            }
            set
            {
                prevTeams = value;
            }
        }

        public SortedDictionary<string, SortedDictionary<string, TournamentTeam>> Teams
        {
            get
            {
                return teams;
            }
            set
            {
                teams = value;
            }
        }
        #endregion

        public static void NOP(params object[] arg) { }
        public static void NOPLn(params object[] arg) { }
        /// <summary>
        /// Shortens only the first word to its first letter and keeps the rest as they are: "Alex
        /// Lee Brown" gives "A Lee Brown", and "Alex Brown" gives "A Brown". A single word is
        /// returned unchanged.
        /// </summary>
        public string Strip(String n)
        {
            String name = n;
            String[] bits = name.Split(' ');
            if (bits.Length > 1)
            {
                String ret = "" + bits[0][0];
                for (int i = 1; i < bits.Length; i++)
                {
                    ret += " " + bits[i];
                }
                return ret;
            }
            return n;
        }
        public static void NOP() { }
        public static void NOPLn() { }
        #region dependencies
        public int SplitCount { get { return splitCount; } set { splitCount = value; } }
        public bool IsSplit { get { return isSplit; } set { isSplit = value; } }
        public int DomesticPool { get { return domesticPool; } set { domesticPool = value; } }
        public String DomesticStage { get { return domesticStage; } set { domesticStage = value; } }
        public String DomesticLeague { get { return domesticLeague; } set { domesticLeague = value; } }
        public String[] OfficiatingUmpires { get { return officiatingUmpires; } set { officiatingUmpires = value; } }
        public bool SimulateFromStart { get { return simulateFromStart; } set { simulateFromStart = value; } }
        public float Concentration { get { return concetrantion; } set { concetrantion = value; } }
        public Vector3D Circle { get { return circle; } set { circle = value; } }
        public bool UsedSim { get { return usedSim; } set { usedSim = value; } }
        public float LastSimTime { get { return lastSimTime; } set { lastSimTime = value; } }
        public int LastSimOver { get { return lastSimOver; } set { lastSimOver = value; } }
        public String TournamentName { get { return tournamentName; } set { tournamentName = value; } }
        public int LastPool { get { return lastPool; } set { lastPool = value; } }
        public GameStateSimulate Simulation { get { return simulation; } }
        public int QuickSimInn { get { return quickSimInn; } set { quickSimInn = value; } }
        public int QuickSimEnd { get { return quickSimEnd; } set { quickSimEnd = value; } }
        /// <summary>
        /// Setting SimulateUntilGame to false also writes an empty line to the console.
        /// </summary>
        public bool SimulateUntilGame { get { return simUntilGame; } set { simUntilGame = value; if (!value) Console.WriteLine(""); } }
        /// <summary>
        /// Setting QuickSim to true flags the current innings statistics as simulated. The nested
        /// checks skip this when InningNumber is -1, when there is no statistics array, when the
        /// index is past its end, or when that slot is empty. Setting QuickSim to false never
        /// clears the flag.
        /// </summary>
        public bool QuickSim
        {
            get
            {
                return quickSim;
            }
            set
            {
                quickSim = value;
                if (quickSim)
                {
                    if (this.InningNumber != -1)
                    {
                        if (this.InningStatistics != null)
                        {
                            if (this.InningNumber < this.InningStatistics.Length)
                            {
                                if (this.InningStatistics[this.InningNumber] != null)
                                {
                                    this.InningStatistics[this.InningNumber].WasSimulated = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool IsNetworked { get { return isNetworked; } set { isNetworked = value; } }
        public String HostTeam { get { return hostTeam; } set { hostTeam = value; } }
        public String HostName { get { return hostName; } set { hostName = value; } }
        public bool IsHosting { get { return isHosting; } set { isHosting = value; } }
        public bool IsChallenge { get { return isChallenge; } set { isChallenge = value; } }
        public String ChallengeName { get { return challengeName; } set { challengeName = value; } }
        /// <summary>
        /// Builds a challenge game from a text file read in a fixed order: a skipped line, the
        /// challenge name, a skipped line, the pitch description name, then the batting and bowling
        /// teams each followed by Expected player names, then an innings count and per-innings
        /// blocks, and last the human team name. Of the instance's mode flags, only the challenge
        /// flag is left on. Pitch, field, weather and clouds are generated before the innings are
        /// rebuilt. The method ends by pushing a bowler chooser, after running a blocking batter
        /// chooser if one is needed.
        /// </summary>
        public static void LoadScenario(String file, GameInstance instance, bool test)
        {
            StreamReader reader = new StreamReader(file);
            reader.ReadLine();
            String name = reader.ReadLine();
            reader.ReadLine();
            instance.started = true;
            instance.isCareer = false;
            instance.isTournament = false;
            instance.isSeries = false;
            instance.isChallenge = true;
            instance.isNetworked = false;
            instance.isHosting = false;
            instance.challengeName = name;

            String pitch = reader.ReadLine();
            Pitch.Instance.Description = PitchDescriptionManager.Instance.List[pitch];
            instance.PitchDescription = Pitch.Instance.Description;

            TeamManager.Instance.BattingTeam = reader.ReadLine();
            // Each squad list is cleared and refilled from the file, so afterward each team holds
            // exactly Expected names.
            TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Clear();
            for (int i = 0; i < instance.Expected; i++)
            {
                TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Add(reader.ReadLine());
            }

            TeamManager.Instance.BowlingTeam = reader.ReadLine();
            TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Clear();
            for (int i = 0; i < instance.Expected; i++)
            {
                TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Add(reader.ReadLine());
            }

            // The pitch texture, the spritesheet and then the field are generated from the pitch
            // description. Mode here is still the instance's earlier value, since the file's first
            // innings mode is applied only further down.
            instance.PitchDescription.GeneratePitch(GameInstance.APPFOLDER + "\\textures\\pitch.png", false, false, test, instance.Mode);
            Resources.Sprites.SpritesheetManager.Instance.ReloadSpritesheet(GameInstance.APPFOLDER + "\\textures\\set_pitch.ss");

            Field.Instance.Generate(instance.PitchDescription, test, instance.Mode);
            Field.Instance.SetInstance(instance);

            // Weather is generated before the clouds are built, because the cloud parameters read
            // the description's Temperature and Humidity.
            Pitch.Instance.Description.GenerateWeather(instance.Mode, instance);

            // Both cloud parameters grow as the temperature falls below 40 or the humidity rises;
            // the first divides the temperature term by 20 and the second by 25. Temperatures of
            // 40 or more add nothing.
            instance.clouds = new Clouds(50000, (int)Math.Pow(2, 8), (int)Math.Pow(2, 8),
                (Math.Max(0, 40 - Pitch.Instance.Description.Temperature) / 20 + Pitch.Instance.Description.Humidity / 100) * 1,
                (Math.Max(0, 40 - Pitch.Instance.Description.Temperature) / 25 + Pitch.Instance.Description.Humidity / 100) * 1,
                OptionsManager.Instance.QuickSimulation);

            int inningCount = int.Parse(reader.ReadLine());
            instance.InningStatistics = new InningStatistics[inningCount];

            // InningNumber serves as the write index while innings are loaded and moves forward
            // once per innings.
            instance.InningNumber = 0;
            for (int i = 0; i < inningCount; i++)
            {
                // Each innings block holds a mode, the batting and bowling team names, and then
                // whatever InningStatistics.Read consumes; only the first innings' mode sets the
                // game Mode.
                int mode = int.Parse(reader.ReadLine());
                String bat = reader.ReadLine();
                String bowl = reader.ReadLine();

                // The team manager's sides are set for each innings before NewInning runs, so the
                // new innings sees that innings' batting and bowling teams.
                TeamManager.Instance.BattingTeam = bat;
                TeamManager.Instance.BowlingTeam = bowl;

                instance.InningStatistics[instance.InningNumber] = new InningStatistics();
                if (i == 0)
                {
                    instance.Mode = (GameMode)mode;
                }
                instance.NewInning();
                instance.InningStatistics[instance.InningNumber].Read(reader);

                instance.InningStatistics[instance.InningNumber].Team1 = bat;
                instance.InningStatistics[instance.InningNumber].Team2 = bowl;

                // If neither batter of the last partnership read has a dismissal recorded, that
                // pair is still at the crease. It is moved out of the finished list into
                // CurrentPartnership; if either batter is out, the partnership stays in the list.
                String bat1 = instance.InningStatistics[instance.InningNumber].Partnership[instance.InningStatistics[instance.InningNumber].Partnership.Count - 1].Batter1;
                String bat2 = instance.InningStatistics[instance.InningNumber].Partnership[instance.InningStatistics[instance.InningNumber].Partnership.Count - 1].Batter2;

                if (instance.InningStatistics[instance.inningNumber].Batsman[bat1].HowOut.Length == 0
                    && instance.InningStatistics[instance.inningNumber].Batsman[bat2].HowOut.Length == 0)
                {
                    instance.InningStatistics[instance.InningNumber].CurrentPartnership = instance.InningStatistics[instance.InningNumber].Partnership[instance.InningStatistics[instance.InningNumber].Partnership.Count - 1];
                    instance.InningStatistics[instance.InningNumber].Partnership.RemoveAt(
                    instance.InningStatistics[instance.InningNumber].Partnership.Count - 1);
                }

                instance.InningNumber++;
            }
            // Undoes the final increment so that InningNumber points at the last innings read,
            // which becomes the one in play.
            instance.InningNumber--;
            // Read took the challenge file's empty replay name; the live innings keeps the file NewInning opened for it.
            if (GameInstance.Suite != null && OptionsManager.Instance.SaveHighlights) instance.InningStatistics[instance.InningNumber].ReplayFile = GameInstance.Suite.Filename;

            // The bowling team's keeper becomes the last of its first Expected players whose
            // description has Keeper set; if none has it, Keeper is left unchanged.
            for (int i = 0; i < instance.Expected; i++)
            {
                if (PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]].Keeper)
                {
                    TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Keeper = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i];
                }
            }

            // Every loaded innings, including the live one, is flagged as simulated.
            for (int i = 0; i < instance.InningStatistics.Length; i++)
            {
                if (instance.InningStatistics[i] != null)
                {
                    instance.InningStatistics[i].WasSimulated = true;
                }
            }

            String humanTeam = reader.ReadLine();

            reader.Close();

            // Both sides are set to CPU first, so the later assignment leaves the human team,
            // whichever side it is, on keyboard control.
            TeamManager.Instance.Controls[TeamManager.Instance.BattingTeam] = TeamManager.Control.CPU;
            TeamManager.Instance.Controls[TeamManager.Instance.BowlingTeam] = TeamManager.Control.CPU;
            TeamManager.Instance.Controls[humanTeam] = TeamManager.Control.HumanKeyboard;
            global::Utility.Input.SDL.UseMouse = false;
            global::Utility.Input.SDL.UseGamepad = false;
            // EndOver and Fix run on the live innings before the batter names are taken from its
            // current partnership.
            instance.InningStatistics[instance.InningNumber].EndOver();
            instance.InningStatistics[instance.InningNumber].Fix();
            instance.Batsman[0].Name = instance.inningStatistics[instance.InningNumber].CurrentPartnership.Batter1;
            instance.Batsman[1].Name = instance.inningStatistics[instance.InningNumber].CurrentPartnership.Batter2;
            // The officiating umpires are the first two entries from UmpireManager.
            instance.OfficiatingUmpires[0] = UmpireManager.Instance.GetAtIndex(0);
            instance.OfficiatingUmpires[1] = UmpireManager.Instance.GetAtIndex(1);
            instance.State.Clear();
            GameState s = null;
            // If the file left a batter slot empty, a GameStateChooseBatsman is pushed and run in
            // a local loop that handles input, visuals, OpenGL, SDL input and Windows events until
            // that state is no longer on top of the stack. The outer loop repeats until both names
            // are set, so the caller waits for the player's choice.
            while (String.IsNullOrEmpty(instance.Batsman[0].Name) || String.IsNullOrEmpty(instance.Batsman[1].Name))
            {
                s = new GameStateChooseBatsman(false);
                s.Parent = instance;
                instance.State.Push(s);

                while (instance.State.Peek() == s)
                {
                    s.ProcessInput(1);
                    s.ProcessVisual(1, 1);
                    OpenGL.Update();
                    global::Utility.Input.SDL.Update();
                    Application.DoEvents();
                }
            }
            // The stack is emptied first, so GameStateChooseBowler is the only state when the
            // method returns.
            instance.State.Clear();
            s = new GameStateChooseBowler();
            s.Parent = instance;
            instance.State.Push(s);
        }
        #endregion

        /// <summary>
        /// Animates and draws the commentary panel each frame; nothing happens while a replay state
        /// is on top of the stack. The height moves toward 0 or maxHeight depending on
        /// commentaryDir, with easing: opening slows as the height nears 100 and closing slows as
        /// it nears 0. At height 50 the factor is 0.25 in either direction, and it never drops
        /// below 0.125.
        /// </summary>
        public void ProcessCommentary(float ms)
        {
            if (state.Count > 0 && state.Peek().GetType() == typeof(GameStateReplay)) return;

            float speedMod = 0;

            if (commentaryDir > 0)
            {
                speedMod = Math.Max(0.125f, (float)Math.Pow(1 - (commentaryHeight / 100.0f), 2));
            }
            else if (commentaryDir < 0)
            {
                speedMod = Math.Max(0.125f, (float)Math.Pow((commentaryHeight / 100.0f), 2));
            }

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // The panel's right edge x1 leaves room for twice a width that scales with the
            // boundary's width-to-height ratio, plus padding. For example, a ratio of 1.25 gives a
            // width of 100, so x1 is the screen width minus 220.
            float ratio = Field.Instance.BoundaryRadiusW / Field.Instance.BoundaryRadiusH;
            int width = (int)(80 * ratio);
            int padding = 10;
            int x1 = OpenGL.Width - padding - (width * 2) - padding;
            int y1 = OpenGL.Height - 35 - (int)(commentaryHeight);
            int y2 = y1 + (int)(commentaryHeight);
            // The top limit is 5 pixels plus two "A" line heights above HUDpitch's Y; maxHeight is
            // the span from there down to the panel's bottom edge.
            int maxTop = (int)HUDpitch.Position.Y - 5 - font.MeasureString("A")[1] * 2;
            int maxHeight = y2 - maxTop;

            // When IntelHDFix is set, the panel is drawn at full maxHeight right away, whatever
            // the animated height, and scissoring is skipped below.
            if (IntelHDFix)
            {
                y1 = OpenGL.Height - 35 - maxHeight;
                y2 = y1 + maxHeight;
            }

            // Closing runs at twice the opening rate, a multiplier of 4 against 2; a commentaryDir
            // of 0 leaves the height unchanged.
            commentaryHeight += commentaryDir * commentarySpeed * speedMod * (commentaryDir == 1 ? 2 : 4);

            // Reaching either limit clamps the height and stops the animation.
            if (commentaryHeight > maxHeight)
            {
                commentaryHeight = maxHeight;
                commentaryDir = 0;
            }
            else if (commentaryHeight < 0)
            {
                commentaryHeight = 0;
                commentaryDir = 0;
            }

            // The panel is drawn only once it is taller than 8 pixels.
            if (commentaryHeight > 8)
            {
                Colour col = new Colour(0.4375f, 0.234375f, 0.078125f, 0.8125f);
                GameStateMenu.DrawLabelFull(padding, y1, x1, y2, col);
                int idx = -1;
                float id = 0;
                // Searches backward for the newest commentary entry whose first space-separated
                // token parses as a number, such as "4.2 ..."; if none is found, no text is drawn
                // inside the panel.
                for (int i = inningStatistics[inningNumber].Commentary.Count - 1; i >= 0; i--)
                {
                    if (float.TryParse(inningStatistics[inningNumber].Commentary[i].Split(' ')[0], out id))
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx != -1)
                {
                    if (!IntelHDFix)
                    {
                        Gl.glPushAttrib(Gl.GL_SCISSOR_BOX);
                        Gl.glEnable(Gl.GL_SCISSOR_TEST);
                        // glScissor counts y from the bottom of the window, hence OpenGL.Height -
                        // y2. The box matches the panel so text is clipped at its edges, and the
                        // attribute push and pop restore the previous scissor box.
                        Gl.glScissor(padding, OpenGL.Height - y2, x1 - padding + 1, y2 - y1 + 1);
                    }

                    int y = y1 + 5 + font.MeasureString("A")[1];

                    int c = 0;
                    while (y < y2 - 5)
                    {
                        String txt = "";
                        // Greedy word wrap: words are added while the line fits the panel width
                        // less 10 pixels, and c indexes into the current entry. The first word on
                        // a line moves c past the word and the space after it, while later words
                        // carry a leading space whose length covers that separator. In "Four runs
                        // to leg", "Four" moves c from 0 to 5, and " runs" moves it to 10, the
                        // start of "to".
                        while (font.MeasureString(txt)[0] < x1 - padding + 1 - 10)
                        {
                            bool next = false;
                            if (c < inningStatistics[inningNumber].Commentary[idx].Length)
                            {
                                String word = inningStatistics[inningNumber].Commentary[idx].Substring(c).Split(' ')[0];
                                if (txt.Length > 0)
                                {
                                    word = " " + word;
                                }
                                if (word.Length > 0)
                                {
                                    if (font.MeasureString(txt + word)[0] <= x1 - padding + 1 - 10)
                                    {
                                        txt += word;
                                        c += word.Length + (word[0] == ' ' ? 0 : 1);
                                    }
                                    else
                                    {
                                        next = true;
                                    }
                                }
                            }
                            // Once c reaches the end of the entry, wrapping continues with the
                            // previous entry, skipping empty lines and lines that start with "[",
                            // "*" or a tab; each new entry always starts on a fresh line.
                            if (c >= inningStatistics[inningNumber].Commentary[idx].Length - 1)
                            {
                                c = 0;
                                next = true;
                                idx--;
                                while (idx >= 0 &&
                                    (inningStatistics[inningNumber].Commentary[idx].Length == 0 ||
                                    inningStatistics[inningNumber].Commentary[idx].StartsWith("[") ||
                                    inningStatistics[inningNumber].Commentary[idx].StartsWith("*") ||
                                    inningStatistics[inningNumber].Commentary[idx].StartsWith("\t")))
                                {
                                    idx--;
                                }
                            }
                            // A line ends when the next word won't fit, when the entry ends, or
                            // when no entries remain.
                            if (idx < 0 || next)
                            {
                                break;
                            }
                        }
                        GameState.DrawOutline(padding + 5, y, txt, global::Utility.Graphics.Colour.White, font);
                        if (idx >= 0)
                        {
                            txt = "";
                        }
                        // Moves down one line height plus 2 pixels; drawing stops 5 pixels above
                        // the panel bottom or when no older entry is left.
                        y += font.MeasureString("A")[1] + 2;
                        if (idx < 0)
                        {
                            break;
                        }
                    }

                    if (!IntelHDFix)
                    {
                        Gl.glDisable(Gl.GL_SCISSOR_TEST);
                        Gl.glPopAttrib();
                    }
                }
            }
        }

        public void ShowCommentary()
        {
            // ProcessCommentary raises the height from here and sets the direction back to 0 once
            // it reaches maxHeight.
            commentaryDir = 1;
        }

        public void HideCommentary()
        {
            // ProcessCommentary lowers the height from here and sets the direction back to 0 once
            // it reaches 0.
            commentaryDir = -1;
        }

        /// <summary>
        /// Queues a banner for ProcessMessage; the call is ignored during QuickSim. The three
        /// queues are always enqueued and dequeued together, so their entries stay matched by
        /// position. The display time is multiplied by 20 here and by 3 again when dequeued, so
        /// time 5 becomes a hold of 300, measured in the units of the ms passed to ProcessMessage.
        /// </summary>
        public void AddMessage(String text, Colour colour, int time)
        {
            if (QuickSim) return;
            messageQueue.Enqueue(text);
            colourQueue.Enqueue(colour);
            timeQueue.Enqueue(time * 20);
        }

        /// <summary>
        /// Runs the banner at (x, y) as a small state machine: slideDir 1 slides the label open to
        /// its full width of 10 plus the text width, 0 holds it for currentTime, and -1 slides it
        /// shut, after which currentColour is cleared. A new message is dequeued only when slideDir
        /// is 0 and slide is back to 0, so banners appear one at a time in queue order.
        /// </summary>
        public void ProcessMessage(int x, int y, float ms)
        {
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            if (slideDir == 0 && slide <= 0 && messageQueue.Count > 0)
            {
                currentMessage = messageQueue.Dequeue();
                currentColour = colourQueue.Dequeue();
                currentTime = timeQueue.Dequeue() * 3;
                dimMessage = font.MeasureString(currentMessage);
                slide = 0;
                slideDir = 1;
                totalTime = 0;
            }
            // A non-null currentColour marks a banner in progress and gates both drawing and
            // animation.
            if (currentColour != null)
            {
                // With IntelHDFix, the label and text are drawn at full size without scissoring,
                // while the slide timing below still runs.
                if (IntelHDFix)
                {
                    GameStateMenu.DrawLabelFull(x + 1, y, x + 1 + 10 + dimMessage[0], y + 20, currentColour);
                    GameState.DrawOutline(x + 5, y + 10 + font.MeasureString("A")[1] / 2, currentMessage, global::Utility.Graphics.Colour.White, font);
                }
                else
                {
                    if (slide > 8)
                    {
                        GameStateMenu.DrawLabelFull(x + 1, y, (int)(x + 1 + slide), y + 20, currentColour);

                        // The text is clipped to a box 10 pixels narrower than the open part of
                        // the label, so it is uncovered as the label widens.
                        if (slide > 10)
                        {
                            Gl.glPushAttrib(Gl.GL_SCISSOR_BOX);
                            Gl.glEnable(Gl.GL_SCISSOR_TEST);
                            Gl.glScissor(x, 0, (int)(slide - 10), OpenGL.Height);
                            GameState.DrawOutline(x + 5, y + 10 + font.MeasureString("A")[1] / 2, currentMessage, global::Utility.Graphics.Colour.White, font);
                            Gl.glDisable(Gl.GL_SCISSOR_TEST);
                            Gl.glPopAttrib();
                        }
                    }
                }

                float speedMod = 0;

                if (slideDir > 0)
                {
                    // Uses the same easing as the commentary panel, measured against the full
                    // width. A 90-pixel text gives a full width of 100, so at slide 50 the factor
                    // is 0.25, and it never falls below 0.125.
                    speedMod = Math.Max(0.125f, (float)Math.Pow(1 - (slide / (10 + dimMessage[0])), 2));
                }
                else if (slideDir < 0)
                {
                    speedMod = Math.Max(0.125f, (float)Math.Pow((slide / (10 + dimMessage[0])), 2));
                }

                slide += slideDir * ms * slideSpeed * speedMod * (slideDir < 0 ? 2 : 2);

                // Reaching full width stops the opening and starts the hold timer from zero.
                if (slide >= 10 + dimMessage[0] && slideDir == 1)
                {
                    slide = 10 + dimMessage[0];
                    slideDir = 0;
                    totalTime = 0;
                }
                // During the hold, elapsed ms accumulates until it reaches currentTime, and then
                // closing begins.
                if (slideDir == 0 && slide >= 10 + dimMessage[0])
                {
                    totalTime += ms;
                    if (totalTime >= currentTime)
                    {
                        slideDir = -1;
                    }
                }
                // When closing is done, all banner state is reset and currentColour is cleared, so
                // the next call can dequeue a new message.
                if (slideDir < 0 && slide <= 0)
                {
                    slideDir = 0;
                    slide = 0;
                    currentColour = null;
                    totalTime = 0;
                }
            }
        }

        public float Fade { get { return fade; } set { fade = value; } }
        public String[] Message
        {
            get
            {
                return message;
            }
            // While the shown message's first line is "NO BALL", any new non-null message is
            // dropped; setting null still clears it. Each accepted assignment resets msgIdx to 0.
            set
            {
                if (message != null && message[0].CompareTo("NO BALL") == 0 && value != null)
                {
                    return;
                }
                message = value;
                msgIdx = 0;
            }
        }
        public bool Test { get { return test; } set { test = value; } }
        public int BallsToFace { get { return ballsToFace; } set { ballsToFace = value; } }
        public PracticeBallLength PracticeLength { get { return practiceLength; } set { practiceLength = value; } }
        public PracticeBallSpeed PracticeSpeed { get { return practiceSpeed; } set { practiceSpeed = value; } }
        public Dictionary<string, int> TournamentGameNumber { get { return gameNumber; } }
        public PracticeBallType PracticeType { get { return practiceType; } set { practiceType = value; } }
        public bool IsCareer { get { return isCareer; } set { isCareer = value; } }
        public PracticeMode IsPracticing { get { return isPracticing; } set { isPracticing = value; } }
        public float Deteriorate { get { return deteriorate; } set { deteriorate = value; } }
        public Clouds Cloud { get { return clouds; } }
        /// <summary>
        /// True when the current innings has recorded an even number of overs, such as 0 or 2, and
        /// false after 1 or 3.
        /// </summary>
        public bool IsFlipped
        {
            get
            {
                return InningStatistics[InningNumber].Over.Count % 2 == 0;
            }
        }
        public int InningBreak { get { return inningBreak; } set { inningBreak = value; } }
        public int Over { get { return over; } set { over = value; } }
        public bool HitPadReplay { get { return hitPadReplay; } set { hitPadReplay = value; } }
        public bool RunoutReplay { get { return runoutReplay; } set { runoutReplay = value; } }
        public int Distance { get { return distance; } set { distance = value; } }
        public int Info { get { return info; } set { info = value; } }
        public float[,] Rough { get { return rough; } set { rough = value; } }
        /// <summary>
        /// Keeps a sliding window of the six most recent values, dropping the oldest from the
        /// front.
        /// </summary>
        public void AddExcitement(float v)
        {
            excitement.Add(v);
            while (excitement.Count > 6)
            {
                excitement.RemoveAt(0);
            }
        }
        public int DuckworthLewisRuns
        {
            set
            {
                dlTargetRuns = value;
            }
            get
            {
                return dlTargetRuns;
            }
        }

        public int KnockoutStage { get { return knockoutStage; } set { knockoutStage = value; } }
        public int BestOf { get { return bestOf; } set { bestOf = value; } }
        public int SeriesGames { get { return seriesGames; } set { seriesGames = value; } }
        public String TournamentLocation { get { return tournamentLocation; } set { tournamentLocation = value; } }
        public List<String> TournamentResult { get { return tournamentResult; } set { tournamentResult = value; } }
        public TournamentStages TournamentStage { get { return tournamentStage; } set { tournamentStage = value; } }
        public String TournamentWinner { get { return tournamentWinner; } set { tournamentWinner = value; } }
    }
}
