/*
 * Holds a cricket match's settings and shared state, and applies a chosen match format's rules to
 * it. Field initialisers set defaults for post-processing effects, commentary queues, camera
 * matrices, pitch-surface grids and the simulation helper. The constructor loads the shared shader
 * programs once, builds empty tournament and innings containers, and gives its game-state stack to
 * the options manager. It then picks the first two teams and runs NewGame with the test flag
 * raised. The Mode setter writes the over limits, power-play counts, slog and field-restriction
 * lists, leg-side limit and ball colour, and may store a format as OneDay or Test. Wickets,
 * ScrollWickets and Fielders are then worked out from the stored mode.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

using Resources.Textures;
using Resources.Models;
using Cricket.Utility.Maths;
using Cricket.Main.GameObject;

using Utility.Graphics;

#endregion

namespace Cricket.Main {
    /// <summary>
    /// The game state controller class.  This is the jist of the program, where every object 
    /// and it's members are initialised, controlled and drawn onto the screen.  Here is
    /// where the game is updated and event handling occurs (the physics incorporated into 
    /// the update).  A game instance holds a stack of 3D surfaces to draw to the screen (States)
    /// along with everything else the program contains managers for.  Game specific code and 
    /// data resides here.
    /// </summary>
    public partial class GameInstance {
        /// <summary>
        /// Both start at the Any member of the Ball enums, so a new instance has no preset delivery
        /// length or line.
        /// </summary>
        public Ball.LengthState length = Ball.LengthState.Any;
        public Ball.LineState line = Ball.LineState.Any;

        /// <summary>
        /// A black colour whose fourth constructor argument is 0.25 rather than full strength.
        /// </summary>
        private Colour black = new Colour(0, 0, 0, 0.25f);
        /// <summary>
        /// The message, colour and time queues are separate collections, so enqueuing into one does
        /// not change the others.
        /// </summary>
        public Queue<string> messageQueue = new Queue<string>();
        public Queue<Colour> colourQueue = new Queue<Colour>();
        public Queue<int> timeQueue = new Queue<int>();
        public float slideSpeed = 6.0f;
        public float commentarySpeed = 6.0f;

        private int cameraDir = -1;

        private List<int> changes = new List<int>();

        /// <summary>
        /// Every post-processing effect flag defaults to true, and the master postprocess flag
        /// below is also true, so every effect starts enabled.
        /// </summary>
        public bool postBlur = true;
        public bool postToon = true;
        public bool postDesaturate = true;
        public bool postBloom = true;
        public bool postDOF = true;
        public bool postSSAO = true;

        /// <summary>
        /// Tuning values for the post-processing effects, grouped by effect: blur, toon,
        /// desaturate, bloom, then depth of field; they are private and have no setters here.
        /// </summary>
        private int blurKernelSize = 5;
        private float blurStrength = 1f;
        private float toonThreshold = 0.4f;
        private float toonThickness = 0.0025f;
        private float desaturateGamma = 0.66f;
        private float desaturateBright = 1.2f;
        private float bloomThreshold = 0.5f;
        private float baseIntensity = 0.7f;
        private float bloomIntensity = 0.5f;
        private float dofFocalDepth = 0.5f;
        private float dofRange = 0.5f;
        private float dofStrength = 0.5f;

        private float ssaoMultiplier = 1000;

        /// <summary>
        /// Starts empty, so any code that reads a camera by index needs at least one entry added
        /// first.
        /// </summary>
        public List<CameraConfig> cameras = new List<CameraConfig>();
        private bool postprocess = true;
        public bool liveAction = true;

        /// <summary>
        /// Empty at construction; entries are keyed by string with a bool value.
        /// </summary>
        protected Dictionary<string, bool> fieldSet = new Dictionary<string, bool>();

        /// <summary>
        /// The maximum number of days a test will be played for.
        /// </summary>
        protected int maxDays = 5;

        /// <summary>
        /// Starts empty and grows only when values are added to it.
        /// </summary>
        public List<float> netHistory = new List<float>();
        public bool actionCam = true;
        public float commentTime = 1000;

        /// <summary>
        /// All three arrays share the ROUGH_W by ROUGH_H grid size, so one cell index fits each of
        /// them; roughOfs holds two floats per cell where rough and roughImg hold one.
        /// </summary>
        public float[,,] roughOfs = new float[ROUGH_W, ROUGH_H, 2];
        public float[,] rough = new float[ROUGH_W, ROUGH_H];
        public int[,] roughImg = new int[ROUGH_W, ROUGH_H];
        public List<float> excitement = new List<float>();
        public GameStateSimulate simulation = new GameStateSimulate();
        /// <summary>
        /// These four simulation markers start at -1, a value no array index can take.
        /// </summary>
        public int quickSimEnd = -1;
        public int quickSimInn = -1;
        public string tournamentName = "";
        public string hostName = "";
        public string hostTeam = "";
        public float lastSimTime = -1;
        public int lastSimOver = -1;

        /// <summary>
        /// Gets or sets the list of slog overs.
        /// </summary>
        public List<int[]> SlogOver {
            // Returns the stored list itself rather than a copy, so changes a caller makes to it
            // show up in the match state; the setter keeps the reference it is given.
            get { return slogOver; }
            set { slogOver = value; }
        }
        /// <summary>
        /// Gets or sets the list of field restriction overs.
        /// </summary>
        public List<int[]> FieldRestrictions {
            // Like SlogOver, this hands out and stores the list reference directly; each entry the
            // Mode setter adds here has three elements.
            get { return fieldRestrictions; }
            set { fieldRestrictions = value; }
        }
        /// <summary>
        /// Gets the game state stack of the game.
        /// </summary>
        public Stack<GameState> State {
            // Read-only property, but the stack it returns is the same object the constructor gave
            // to OptionsManager, so pushes and pops through either reference are seen by both.
            get { return state; }
        }

        public Vector3D circle = new Vector3D();
        public List<float> wicketsSkill = new List<float>();
        public List<int> wicketsRuns = new List<int>();

        /// <summary>
        /// Sized for two names, and both slots are null until assigned.
        /// </summary>
        public string[] officiatingUmpires = new string[2];

        /// <summary>
        /// Captured once when the instance is built, not when an innings actually starts.
        /// </summary>
        private DateTime startInning = DateTime.Now;

        public Vector3D prevEye = new Vector3D();
        public Vector3D eye = new Vector3D();
        public Vector3D target = new Vector3D();
        public Vector3D up = new Vector3D();
        /// <summary>
        /// Each array holds sixteen doubles, the size of a 4x4 matrix.
        /// </summary>
        public double[] modelview = new double[16];
        public double[] projection = new double[16];

        /// <summary>
        /// Gets or sets whether this is a custom match.
        /// </summary>
        public bool IsCustom {
            get { return this.isCustom; }
            set { this.isCustom = value; }
        }

        /// <summary>
        /// Starts empty each time an instance is created.
        /// </summary>
        private List<GameObject.GameObject> toRender = new List<GameObject.GameObject>();
        public DateTime lastCheck = DateTime.Now;

        private int lag = 3;

        /// <summary>
        /// Initialises a new instance of the GameInstance class.
        /// </summary>
        public GameInstance() {
            // The shaders are static and shared by every GameInstance. Each null check means the
            // files load only for the first instance built with the OpenGL2 option on, and later
            // instances reuse them. With the option off none are created, and the fields keep
            // whatever value they already had.
            if (OptionsManager.Instance.OpenGL2) {
                if (GameInstance.shader_desaturate == null) {
                    GameInstance.shader_desaturate = new Shader(@".\shaders\desaturate.vert", @".\shaders\desaturate.frag");
                }
                if (GameInstance.shader_threshold == null) {
                    GameInstance.shader_threshold = new Shader(@".\shaders\threshold.vert", @".\shaders\threshold.frag");
                }
                if (GameInstance.shader_bloom == null) {
                    GameInstance.shader_bloom = new Shader(@".\shaders\bloom.vert", @".\shaders\bloom.frag");
                }
                if (GameInstance.shader_blur == null) {
                    GameInstance.shader_blur = new Shader(@".\shaders\blur.vert", @".\shaders\blur.frag");
                }
                if (GameInstance.shader_toon == null) {
                    GameInstance.shader_toon = new Shader(@".\shaders\toon.vert", @".\shaders\toon.frag");
                }
                if (GameInstance.shader_dof == null) {
                    GameInstance.shader_dof = new Shader(@".\shaders\dof.vert", @".\shaders\dof.frag");
                }
                if (GameInstance.shader_horizontalblur == null) {
                    GameInstance.shader_horizontalblur = new Shader(@".\shaders\horizontalblur.vert", @".\shaders\horizontalblur.frag");
                }
                if (GameInstance.shader_verticalblur == null) {
                    GameInstance.shader_verticalblur = new Shader(@".\shaders\verticalblur.vert", @".\shaders\verticalblur.frag");
                }
                if (GameInstance.shader_ssao == null) {
                    GameInstance.shader_ssao = new Shader(@".\shaders\ssao.vert", @".\shaders\ssao.frag");
                }
            }

            // Links the simulation helper back to this instance before NewGame runs below.
            simulation.Parent = this;

            isPracticing = PracticeMode.None;

            // Tournament containers are recreated empty, so a new instance carries no teams,
            // fixtures, game numbers or results from the last one.
            teams = new SortedDictionary<string, SortedDictionary<string, TournamentTeam>>();
            prevTeams = new SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>>();
            fixture = new Dictionary<string, List<TournamentFixture>>();
            gameNumber = new Dictionary<string, int>();
            tournamentResult = new List<string>();

            offset = new List<Vector2D>();
            slogOver = new List<int[]>();
            fieldRestrictions = new List<int[]>();
            // The new stack is handed to OptionsManager straight away, so both share one stack
            // from here on.
            state = new Stack<GameState>();
            OptionsManager.Instance.GameState = state;

            // Four slots, enough for a test match, but every element is null; code that reads an
            // entry must check for null, as the Mode setter does.
            inningStatistics = new InningStatistics[4];

            mode = GameMode.None;
            // The test flag stays true only while NewGame runs below and is cleared right after it
            // returns.
            test = true;

            string battingTeam = "";
            string bowlingTeam = "";
            // Picks the first two keys in TeamList's enumeration order: the first becomes batting,
            // the second bowling, and the loop stops. With one team the bowling side stays an
            // empty string, and with none both do.
            foreach (string teamKey in TeamManager.Instance.TeamList.Keys) {
                if (battingTeam.Length == 0) {
                    battingTeam = teamKey;
                } else if (bowlingTeam.Length == 0) {
                    bowlingTeam = teamKey;
                    break;
                }
            }

            TeamManager.Instance.BattingTeam = battingTeam;
            TeamManager.Instance.BowlingTeam = bowlingTeam;

            // NewGame runs after the teams, containers and state stack are set, so it can rely on
            // all of them.
            NewGame();
            test = false;

            // Leaves the instance not started even though NewGame has already run.
            started = false;

        }

        /// <summary>
        /// Get or set the mode of the match as an enumeration.
        /// </summary>
        public GameMode Mode {
            get { return mode; }
            set {

                // Every player description gets the value as given, before the switch below can
                // change the stored mode. For example, setting Pro40 sends Pro40 to the
                // descriptions while this instance ends up storing OneDay.
                foreach (string list in PlayerDescriptionManager.Instance.List.Keys) {
                    PlayerDescriptionManager.Instance.List[list].Mode = value;
                }

                this.mode = value;
                this.isPracticing = PracticeMode.None;
                // The current innings index is saved, then raised to 0 if negative, so the Slog
                // lookups below have a usable index. It is put back at the end of the setter, so a
                // value of -1 comes out as -1 again. The index must also be below the
                // inningStatistics length or those lookups throw.
                int oldI = inningNumber;
                if (inningNumber < 0) {
                    inningNumber = 0;
                }
                // Cleared on every set; only the Split case turns it back on.
                isSplit = false;

                switch (mode) {
                    case GameMode.T20:
                        {
                            // Every format in the switch sets MaxFielders to 9; the per-format
                            // counts come from the Fielders property instead.
                            MaxFielders = 9;

                            maximumOvers = 20;
                            // oldMaximumOvers is given the same value at the same time, so it
                            // keeps the format's default if MaximumOvers is changed later.
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 10;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 0;

                            // A fresh two-slot array with filled entries is built only when the
                            // field is null at this point. Otherwise the existing array, including
                            // any null entries, is kept.
                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            // The property is given a new list, dropping any earlier slog entries.
                            // Every format that adds an entry uses two-element arrays starting at
                            // 0.
                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 20 });

                            // This appends to the current innings' own Slog list instead of
                            // replacing it, so setting Mode again adds another entry. Null entries
                            // are skipped.
                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 20 });
                            }

                            // origSlogOver gets its own array with the same values, so later
                            // changes to SlogOver entries do not change the stored original.
                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 20 });

                            // One three-element restriction entry per format;
                            // origFieldRestrictions below gets a separate array with equal values
                            // for the same reason as origSlogOver.
                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 6, 2 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 6, 2 });

                            // The ball colour is a global option, so changing the mode here also
                            // changes it for anything else that reads OptionsManager.
                            OptionsManager.Instance.BallColour = Ball.BallColour.White;

                            break;
                        }
                    case GameMode.Slog:
                        {
                            MaxFielders = 9;

                            maximumOvers = 5;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 1;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 0;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 6 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 6 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 6 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 6, 5 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 6, 5 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.Orange;

                            break;
                        }
                    case GameMode.Beach:
                        {
                            MaxFielders = 9;

                            maximumOvers = 8;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 1;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 0;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 9 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 9 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 9 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 6 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 6 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.Orange;

                            break;
                        }
                    case GameMode.HongKongSixes:
                        {
                            MaxFielders = 9;

                            maximumOvers = 5;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 1;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 0;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 9 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 9 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 9 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 6 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 6 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.Orange;

                            break;
                        }
                    case GameMode.OneDay:
                        {
                            MaxFielders = 9;

                            maximumOvers = 50;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 25;
                            maxBattingPP = 1;
                            maxBowlingPP = 0;
                            ppDuration = 5;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 10 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 10 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 10 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 2 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 2 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.White;

                            break;
                        }
                    case GameMode.Pro40:
                        {
                            MaxFielders = 9;

                            maximumOvers = 40;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 20;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 5;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 10 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 10 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 10 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 2 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 2 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.White;

                            // Pro40 gets its own over limits and is then stored as OneDay.
                            // Afterwards the Mode getter returns OneDay, and Wickets,
                            // ScrollWickets and Fielders take their default branches.
                            mode = GameMode.OneDay;

                            break;

                        }
                    // Split is stored as OneDay like Pro40, and isSplit is the only thing that
                    // tells it apart from the OneDay set up by Pro45.
                    case GameMode.Split:
                        {
                            MaxFielders = 9;

                            maximumOvers = 45;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 20;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 5;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 10 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 10 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 10 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 2 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 2 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.White;

                            mode = GameMode.OneDay;
                            isSplit = true;

                            break;

                        }
                    // Pro45 sets the same numbers as Split but leaves isSplit false, so the two
                    // differ only in that flag.
                    case GameMode.Pro45:
                        {
                            MaxFielders = 9;

                            maximumOvers = 45;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 20;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 5;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[2];
                                for (int i = 0; i < 2; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();
                            SlogOver.Add(new int[] { 0, 10 });

                            if (inningStatistics[inningNumber] != null) {
                                inningStatistics[inningNumber].Slog.Add(new int[] { 0, 10 });
                            }

                            origSlogOver = new List<int[]>();
                            origSlogOver.Add(new int[] { 0, 10 });

                            FieldRestrictions = new List<int[]>();
                            FieldRestrictions.Add(new int[] { 0, 9, 2 });

                            maxLegField = 5;

                            origFieldRestrictions = new List<int[]>();
                            origFieldRestrictions.Add(new int[] { 0, 9, 2 });

                            OptionsManager.Instance.BallColour = Ball.BallColour.White;

                            mode = GameMode.OneDay;

                            break;
                        }
                    // The test format builds a four-slot innings array if none exists and leaves
                    // all slog and restriction lists empty. Unlike the limited-overs cases, it
                    // adds no slog entry to the current innings, and it puts the day limit back to
                    // 5.
                    case GameMode.Test: {

                            MaxFielders = 9;

                            maximumOvers = 90;
                            oldMaximumOvers = maximumOvers;
                            abandonOvers = 1000;
                            maxBattingPP = 0;
                            maxBowlingPP = 0;
                            ppDuration = 0;

                            if (inningStatistics == null) {
                                inningStatistics = new InningStatistics[4];
                                for (int i = 0; i < 4; i++) {
                                    inningStatistics[i] = new InningStatistics();
                                }
                            }

                            SlogOver = new List<int[]>();

                            origSlogOver = new List<int[]>();

                            FieldRestrictions = new List<int[]>();

                            origFieldRestrictions = new List<int[]>();

                            maxLegField = 9;

                            OptionsManager.Instance.BallColour = Ball.BallColour.Red;

                            maxDays = 5;

                            break;
                        }
                }

                // After the switch, underlying enum values 10, 11 and 12 are given the same
                // test-style setup. This branch keeps the existing inningStatistics array
                // unchanged and finishes by storing the mode as Test.
                if ((int)mode > 9 && (int)mode < 13) {
                    MaxFielders = 9;

                    maximumOvers = 90;
                    oldMaximumOvers = maximumOvers;
                    abandonOvers = 1000;
                    maxBattingPP = 0;
                    maxBowlingPP = 0;
                    ppDuration = 0;

                    SlogOver = new List<int[]>();
                    origSlogOver = new List<int[]>();
                    FieldRestrictions = new List<int[]>();
                    origFieldRestrictions = new List<int[]>();

                    OptionsManager.Instance.BallColour = Ball.BallColour.Red;

                    maxLegField = 9;

                    // The day limit comes from the enum value minus 8: 10 gives 2 days, 11 gives 3
                    // and 12 gives 4. It goes through the MaxDays property rather than the field.
                    MaxDays = (int)mode - 8;

                    mode = GameMode.Test;
                }

                // Puts back the index saved at the start, undoing the clamp to 0.
                inningNumber = oldI;
            }
        }

        /// <summary>
        /// Gets or sets the number of maximum overs.
        /// </summary>
        public int MaximumOvers {
            // The setter changes only maximumOvers; oldMaximumOvers keeps the value the last Mode
            // set gave it.
            get { return maximumOvers; }
            set { maximumOvers = value; }
        }

        /// <summary>
        /// The limit of overs that must have been played before the match can be abandoned.
        /// </summary>
        public int AbandonOvers {
            get { return abandonOvers; }
            set { abandonOvers = value; }
        }

        /// <summary>
        /// Gets the scroll window limit for wickets in the current game mode.
        /// </summary>
        public int ScrollWickets {
            get {
                // Reads the stored mode, so Pro40, Pro45 and Split, all stored as OneDay, fall
                // through to 10. Beach gives 4, HongKongSixes gives 5 and every other mode gives
                // 10.
                if (Mode != GameMode.Beach) {
                    if (Mode != GameMode.HongKongSixes) {
                        return 10;
                    }
                    else {
                        return 5;
                    }
                } else {
                    return 4;
                }
            }
        }

        /// <summary>
        /// Gets the number of wickets needed to be taken before an inning stops.
        /// </summary>
        public int Wickets {
            // Same branching as ScrollWickets, but HongKongSixes gives 6 here instead of 5. Beach
            // gives 4 and the rest give 10.
            get {
                if (Mode != GameMode.Beach) {
                    if (Mode != GameMode.HongKongSixes) {
                        return 10;
                    } else {
                        return 6;
                    }
                } else {
                    return 4;
                }
            }
        }

        /// <summary>
        /// Gets the number of fielders in a current game mode.
        /// </summary>
        public int Fielders {
            // Beach gives 3, HongKongSixes gives 4 and every other stored mode gives 9. These can
            // differ from MaxFielders, which the Mode setter always sets to 9.
            get {
                if (Mode != GameMode.Beach) {
                    if (Mode != GameMode.HongKongSixes) {
                        return 9;
                    } else {
                        return 4;
                    }
                } else {
                    return 3;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current innings number.
        /// </summary>
        public int InningNumber {
            // The setter does no range check. A value outside inningStatistics makes the next Mode
            // set throw, unless the value is negative, since the setter lifts those to 0.
            get { return inningNumber; }
            set { inningNumber = value; }
        }
    }
}
