/*
 * Holds the game's settings in one shared object and stores them as a plain text file with one
 * value per line. Instance creates that object on first use, and most members are get/set wrappers
 * over private fields, so other code reads and changes settings directly. Save writes the fields
 * in a fixed order, and Load reads them back in exactly that order. Both turn booleans into 1 or
 * 0, enums into integers and the lineups into counted blocks. Load also clamps a few values and
 * accepts files that end before the newest trailing lines. The game state stack and the Play,
 * PlayOver and Simulate flags are runtime state that Save does not write.
 */
using System;
using System.Collections.Generic;
using Resources.Sprites;
using System.IO;

namespace Cricket.Main.GameObject
{
    public class OptionsManager
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read of Instance creates the
        /// shared object.
        /// </summary>
        private static OptionsManager manager;

        /// <summary>
        /// Written as the first line of the options file. Like every string Save writes, it must
        /// not contain a line break, or Load reads every later value from the wrong line.
        /// </summary>
        public String ServerIP
        {
            get { return serverIP; }
            set { serverIP = value; }
        }

        public String ClientIP
        {
            get { return clientIP; }
            set { clientIP = value; }
        }

        /// <summary>
        /// Stored in the file as its integer value, Beginner 0 through Pro 4, by the default enum
        /// numbering; AchievementLevel folds these five into three tiers.
        /// </summary>
        public enum DifficultyLevel
        {
            Beginner,
            Easy,
            Normal,
            Hard,
            Pro
        }

        /// <summary>
        /// Load replaces this with whatever line it reads, so an empty line in the file gives an
        /// empty theme rather than this default.
        /// </summary>
        private String theme = "default";

        private String serverIP = "";
        private String clientIP = "";

        /// <summary>
        /// A public field rather than a property, and Save does not write it, so each new instance
        /// starts with it false.
        /// </summary>
        public bool OUT_DEBUG = false;
        private bool saveGraphs = false;
        private bool reviews;
        private bool manualSelect = false;
        private int battingMethod;
        private int cloneField;
        private int simSpeed;
        private bool timingBar;
        private bool runBar;
        private bool playOver;
        /// <summary>
        /// Neither Save nor Load touches this stack, so it only carries runtime state set through
        /// GameState and is lost with the instance.
        /// </summary>
        private Stack<GameState> gameState;
        private int width = 640;
        private int height = 480;
        private DifficultyLevel level = DifficultyLevel.Normal;
        private float soundVolume = 1f;
        private float musicVolume = 1f;
        private float speed = 120f;
        private bool fullscreen = false;
        private bool watchCPU = true;
        private bool autoReplay = false;
        private bool quickSimulation = false;
        private bool simulate;
        /// <summary>
        /// Default key codes for the first control set. The constructor assigns the same values
        /// again, and Load overwrites each one from the file.
        /// </summary>
        private int keyA = 97;
        private int keyW = 119;
        private int keyS = 115;
        private int keyD = 100;
        private int keyZ = 122;
        private int keyX = 120;
        private int keyC = 99;
        private int keyQ = 113;
        private int keyE = 101;
        /// <summary>
        /// These keys, and key1 to key4 and keyB7 and keyB8 below, have no initializer and stay 0
        /// until Load or a setter gives them a value.
        /// </summary>
        private int keyJB1;
        private int keyJB2;
        private int keyJB3;
        private int keyJB4;
        private int keyLeft;
        private int keyRight;
        private int keyUp;
        private int keyDown;
        /// <summary>
        /// keyB1 to keyB4 sit in the middle of the options file, but keyB5 and keyB6 are the last
        /// two lines, after IsPCPL, so Load reads them inside its second try block.
        /// </summary>
        private int keyB1 = 105;
        private int keyB2 = 111;
        private int keyB3 = 107;
        private int keyB4 = 108;
        private int keyB5 = 117;
        private int keyB6 = 106;
        private int keyB7;
        private int keyB8;
        private int key1;
        private int key2;
        private int key3;
        private int key4;
        /// <summary>
        /// Saved as 1 or 0; Load sets it true only when its line is exactly 1.
        /// </summary>
        public bool ShareStats
        {
            get;
            set;
        }
        /// <summary>
        /// Exposed as BallColour. Save writes it, but Load reads its line without assigning it, so
        /// BallColour keeps the value it had before Load.
        /// </summary>
        private int ball = 0;
        private int cloudDetail = 0;
        private int grassDetail = 0;
        /// <summary>
        /// Starts at 0 for a new instance, but Load sets it to 3 when its first try block fails.
        /// </summary>
        public int Interval
        {
            get;
            set;
        }
        private bool animateCloud = false;
        private bool perspective = false;
        /// <summary>
        /// Saved twice, once in the middle of the file and again after KeyJB4. Load reads both
        /// lines into this field, so the later line decides the value.
        /// </summary>
        private float sensitivity = 0.25f;
        /// <summary>
        /// Also saved twice; the copy written after KeyDown is read last and so survives Load.
        /// </summary>
        private float sensitivity2 = 0.05f;
        private bool play;
        /// <summary>
        /// Any failure in Load's first try block resets this to false, even when its own line read
        /// 1 and a later line in that block was the one that failed.
        /// </summary>
        public bool IsVALROLIX
        {
            get;
            set;
        }
        public bool IsPCPL
        {
            get;
            set;
        }
        public bool OpenGL2
        {
            get;
            set;
        }
        /// <summary>
        /// The only detail setting that starts above 0 here; the constructor sets the same value
        /// again.
        /// </summary>
        private int fieldDetail = 1;
        /// <summary>
        /// Load reads this outside the try blocks, so a file that ends before its line makes Load
        /// throw.
        /// </summary>
        public int Camera
        {
            get;
            set;
        }
        /// <summary>
        /// These strings go out as single lines. A null value is written as an empty line and comes
        /// back from Load as an empty string, not null.
        /// </summary>
        private string twitterUser = "";
        private string twitterPassword = "";
        private bool useTwitter;
        private bool useFacebook;
        private string facebookUser = "";
        public bool SaveHighlights
        {
            get;
            set;
        }
        /// <summary>
        /// Saved and loaded separately from Width and Height; Load does not copy these values into
        /// Width or Height.
        /// </summary>
        public int NewMode
        {
            get;
            set;
        }
        public int NewWidth
        {
            get;
            set;
        }
        public int NewHeight
        {
            get;
            set;
        }
        /// <summary>
        /// Auto-property that ShowHUD wraps, so both names read and write the same stored value.
        /// </summary>
        public bool showHUD
        {
            get;
            set;
        }
        /// <summary>
        /// Auto-property that PitchVariation wraps, so both names share one value.
        /// </summary>
        public int pitchVariation
        {
            get;
            set;
        }
        /// <summary>
        /// If this is null when saved, WriteLine writes an empty line, so after Load it holds an
        /// empty string.
        /// </summary>
        public string LastProfile
        {
            get;
            set;
        }
        /// <summary>
        /// Load raises any stored value below 1 to 1, so after a load it is at least 1.
        /// </summary>
        public int FrameSkip
        {
            get;
            set;
        }
        public bool Use3D
        {
            get;
            set;
        }
        /// <summary>
        /// Maps each key to an ordered list of strings. It is null until Load or the DefaultLineups
        /// setter fills it, and Save needs it non-null, so one of those must run before Save.
        /// </summary>
        private Dictionary<string, List<string>> defaultLineups;
        private int scoreType;
        public bool Online
        {
            get;
            set;
        }
        public bool ShowHUD
        {
            get
            {
                return showHUD;
            }
            set
            {
                showHUD = value;
            }
        }
        public int PitchVariation
        {
            get
            {
                return pitchVariation;
            }
            set
            {
                pitchVariation = value;
            }
        }
        public int ScoreType
        {
            get
            {
                return scoreType;
            }
            set
            {
                scoreType = value;
            }
        }
        public bool SaveGraphs
        {
            get
            {
                return saveGraphs;
            }
            set
            {
                saveGraphs = value;
            }
        }
        public int Key1
        {
            get { return key1; }
            set { key1 = value; }
        }
        public int Key2
        {
            get { return key2; }
            set { key2 = value; }
        }
        public int Key3
        {
            get { return key3; }
            set { key3 = value; }
        }
        public int Key4
        {
            get { return key4; }
            set { key4 = value; }
        }
        /// <summary>
        /// The setter stores the caller's dictionary itself, not a copy, so later changes made
        /// through that reference are what Save writes.
        /// </summary>
        public Dictionary<string, List<string>> DefaultLineups
        {
            get { return defaultLineups; }
            set { defaultLineups = value; }
        }
        public bool Reviews
        {
            get
            {
                return reviews;
            }
            set
            {
                reviews = value;
            }
        }
        public string FacebookUser
        {
            get { return facebookUser; }
            set { facebookUser = value; }
        }
        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }
        public string TwitterUser
        {
            get { return twitterUser; }
            set { twitterUser = value; }
        }
        public string TwitterPassword
        {
            get { return twitterPassword; }
            set { twitterPassword = value; }
        }
        public bool UseTwitter
        {
            get { return useTwitter; }
            set { useTwitter = value; }
        }
        public bool UseFacebook
        {
            get { return useFacebook; }
            set { useFacebook = value; }
        }
        public int FieldDetail
        {
            get
            {
                return fieldDetail;
            }
            set
            {
                fieldDetail = value;
            }
        }
        public bool Simulate
        {
            get
            {
                return simulate;
            }
            set
            {
                simulate = value;
            }
        }
        public bool Play
        {
            get
            {
                return play;
            }
            set
            {
                play = value;
            }
        }
        public bool PlayOver
        {
            get
            {
                return playOver;
            }
            set
            {
                playOver = value;
            }
        }
        /// <summary>
        /// Returns and stores the same stack reference, so pushes made through the getter change
        /// the stack this object holds.
        /// </summary>
        public Stack<GameState> GameState
        {
            get
            {
                return gameState;
            }
            set
            {
                gameState = value;
            }
        }
        public float Sensitivity
        {
            get
            {
                return sensitivity;
            }
            set
            {
                sensitivity = value;
            }
        }
        public float Sensitivity2
        {
            get
            {
                return sensitivity2;
            }
            set
            {
                sensitivity2 = value;
            }
        }
        /// <summary>
        /// Backed by pitchDetail, declared further down; it is the third line of the options file.
        /// </summary>
        public int PitchDetail
        {
            get
            {
                return pitchDetail;
            }
            set
            {
                pitchDetail = value;
            }
        }
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public bool Perspective
        {
            get
            {
                return perspective;
            }
            set
            {
                perspective = value;
            }
        }

        public bool QuickSimulation
        {
            get
            {
                return quickSimulation;
            }
            set
            {
                quickSimulation = value;
            }
        }

        public int CloudDetail
        {
            get
            {
                return cloudDetail;
            }
            set
            {
                cloudDetail = value;
            }
        }
        public int GrassDetail
        {
            get
            {
                return grassDetail;
            }
            set
            {
                grassDetail = value;
            }
        }
        public bool AnimatedClouds
        {
            get
            {
                return animateCloud;
            }
            set
            {
                animateCloud = value;
            }
        }
        private int pitchDetail;

        /// <summary>
        /// Creates the shared object on first access and returns that same object afterwards. The
        /// constructor is also public, so an object built with new is separate, and its changes are
        /// not seen through Instance.
        /// </summary>
        public static OptionsManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new OptionsManager();
                }

                return manager;
            }
        }

        /// <summary>
        /// Sets the same detail, sensitivity and key defaults that the field initializers give;
        /// every other field keeps its initializer or its type default.
        /// </summary>
        public OptionsManager()
        {
            this.ball = 0;
            this.cloudDetail = 0;
            this.grassDetail = 0;
            this.animateCloud = false;

            this.sensitivity = 0.25f;

            this.sensitivity2 = 0.05f;

            this.fieldDetail = 1;

            this.keyA = 97;
            this.keyW = 119;
            this.keyS = 115;
            this.keyD = 100;
            this.keyZ = 122;
            this.keyX = 120;
            this.keyC = 99;
            this.keyQ = 113;
            this.keyE = 101;
            this.keyB1 = 105;
            this.keyB2 = 111;
            this.keyB3 = 107;
            this.KeyB4 = 108;
            this.keyB5 = 117;
            this.keyB6 = 106;
        }

        public bool WatchCPU
        {
            get
            {
                return watchCPU;
            }
            set
            {
                watchCPU = value;
            }
        }

        public bool AutoReplay
        {
            get
            {
                return autoReplay;
            }
            set
            {
                autoReplay = value;
            }
        }

        public int BallColour
        {
            get
            {
                return ball;
            }
            set
            {
                ball = value;
            }
        }

        /// <summary>
        /// An auto-property, so it starts at 0, while SoundVolume and MusicVolume start at 1 from
        /// their field initializers.
        /// </summary>
        public float CommentaryVolume
        {
            get;
            set;
        }

        public float SoundVolume
        {
            get
            {
                return soundVolume;
            }
            set
            {
                soundVolume = value;
            }
        }

        public float MusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                musicVolume = value;
            }
        }

        /// <summary>
        /// The setter accepts any value; only Load clamps it to the 0 to 4 range.
        /// </summary>
        public float Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }

        public bool Fullscreen
        {
            get
            {
                return fullscreen;
            }
            set
            {
                fullscreen = value;
            }
        }

        public int KeyB7
        {
            get
            {
                return keyB7;
            }
            set
            {
                keyB7 = value;
            }
        }
        public int KeyB8
        {
            get
            {
                return keyB8;
            }
            set
            {
                keyB8 = value;
            }
        }

        public int KeyB6
        {
            get
            {
                return keyB6;
            }
            set
            {
                keyB6 = value;
            }
        }

        public int KeyB5
        {
            get
            {
                return keyB5;
            }
            set
            {
                keyB5 = value;
            }
        }

        public int KeyB1
        {
            get
            {
                return keyB1;
            }
            set
            {
                keyB1 = value;
            }
        }

        public int KeyB2
        {
            get
            {
                return keyB2;
            }
            set
            {
                keyB2 = value;
            }
        }

        public int KeyB3
        {
            get
            {
                return keyB3;
            }
            set
            {
                keyB3 = value;
            }
        }

        public int KeyB4
        {
            get
            {
                return keyB4;
            }
            set
            {
                keyB4 = value;
            }
        }

        public int KeyLeft
        {
            get
            {
                return keyLeft;
            }
            set
            {
                keyLeft = value;
            }
        }

        public int KeyRight
        {
            get
            {
                return keyRight;
            }
            set
            {
                keyRight = value;
            }
        }

        public int KeyUp
        {
            get
            {
                return keyUp;
            }
            set
            {
                keyUp = value;
            }
        }

        public int KeyDown
        {
            get
            {
                return keyDown;
            }
            set
            {
                keyDown = value;
            }
        }

        public int KeyJB1
        {
            get
            {
                return keyJB1;
            }
            set
            {
                keyJB1 = value;
            }
        }

        public int KeyJB2
        {
            get
            {
                return keyJB2;
            }
            set
            {
                keyJB2 = value;
            }
        }

        public int KeyJB3
        {
            get
            {
                return keyJB3;
            }
            set
            {
                keyJB3 = value;
            }
        }

        public int KeyJB4
        {
            get
            {
                return keyJB4;
            }
            set
            {
                keyJB4 = value;
            }
        }

        public int KeyA
        {
            get
            {
                return keyA;
            }
            set
            {
                keyA = value;
            }
        }

        public int KeyW
        {
            get
            {
                return keyW;
            }
            set
            {
                keyW = value;
            }
        }

        public int KeyS
        {
            get
            {
                return keyS;
            }
            set
            {
                keyS = value;
            }
        }

        public int KeyD
        {
            get
            {
                return keyD;
            }
            set
            {
                keyD = value;
            }
        }

        public int KeyZ
        {
            get
            {
                return keyZ;
            }
            set
            {
                keyZ = value;
            }
        }

        public int KeyX
        {
            get
            {
                return keyX;
            }
            set
            {
                keyX = value;
            }
        }

        public int KeyC
        {
            get
            {
                return keyC;
            }
            set
            {
                keyC = value;
            }
        }

        public int KeyQ
        {
            get
            {
                return keyQ;
            }
            set
            {
                keyQ = value;
            }
        }

        public int KeyE
        {
            get
            {
                return keyE;
            }
            set
            {
                keyE = value;
            }
        }

        /// <summary>
        /// Folds the five difficulty levels into three tiers: Beginner and Easy give 0, Normal and
        /// Hard give 1, and Pro gives 2. A value outside the enum, such as -1 cast from the file,
        /// matches no case and also gives 0.
        /// </summary>
        public int AchievementLevel
        {
            get
            {
                switch (Level)
                {
                    case OptionsManager.DifficultyLevel.Beginner:
                    case OptionsManager.DifficultyLevel.Easy:
                        return 0;
                    case OptionsManager.DifficultyLevel.Normal:
                    case OptionsManager.DifficultyLevel.Hard:
                        return 1;
                    case OptionsManager.DifficultyLevel.Pro:
                        return 2;
                }
                return 0;
            }
        }

        public DifficultyLevel Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public int BattingMethod
        {
            get
            {
                return battingMethod;
            }
            set
            {
                battingMethod = value;
            }
        }

        /// <summary>
        /// Writes one value per line in a fixed order that Load reads back with no keys or markers.
        /// Any new setting must therefore go at the same position in both methods. StreamWriter
        /// creates the file at name, or overwrites it if it exists.
        /// </summary>
        public void Save(string name)
        {
            StreamWriter writer = new StreamWriter(name);

            writer.WriteLine(serverIP);
            writer.WriteLine(clientIP);
            writer.WriteLine(this.pitchDetail);
            writer.WriteLine(this.width);
            writer.WriteLine(this.height);
            // The enum goes out as its integer, so Normal is written as 2 and Pro as 4.
            writer.WriteLine((int)this.level);
            writer.WriteLine(this.soundVolume);
            writer.WriteLine(this.musicVolume);
            writer.WriteLine(this.speed);
            // Fullscreen, watchCPU and autoReplay are written as 1 or 0, but Load tests these
            // three against 0, so any text other than 0 reads back as true.
            if (this.fullscreen)
            {
                writer.WriteLine(1);
            }
            else
            {
                writer.WriteLine(0);
            }
            writer.WriteLine(this.keyA);
            writer.WriteLine(this.keyW);
            writer.WriteLine(this.keyS);
            writer.WriteLine(this.keyD);
            writer.WriteLine(this.keyZ);
            writer.WriteLine(this.keyX);
            writer.WriteLine(this.keyC);
            writer.WriteLine(this.keyQ);
            writer.WriteLine(this.keyE);
            writer.WriteLine(this.keyB1);
            writer.WriteLine(this.keyB2);
            writer.WriteLine(this.keyB3);
            writer.WriteLine(this.keyB4);
            if (this.watchCPU)
            {
                writer.WriteLine(1);
            }
            else
            {
                writer.WriteLine(0);
            }
            if (this.autoReplay)
            {
                writer.WriteLine(1);
            }
            else
            {
                writer.WriteLine(0);
            }
            // Load reads this ball line only to step past it.
            writer.WriteLine(ball);
            writer.WriteLine(cloudDetail);
            writer.WriteLine(grassDetail);
            if (animateCloud)
                writer.WriteLine(1);
            else
                writer.WriteLine(0);
            if (this.quickSimulation)
            {
                writer.WriteLine(1);
            }
            else
            {
                writer.WriteLine(0);
            }
            if (perspective)
            {
                writer.WriteLine(1);
            }
            else
            {
                writer.WriteLine(0);
            }

            // First copies of the two sensitivities; both are written again after KeyJB4 and
            // KeyDown, and Load keeps those later copies.
            writer.WriteLine(sensitivity);
            writer.WriteLine(sensitivity2);
            writer.WriteLine(fieldDetail);
            writer.WriteLine(twitterUser);
            writer.WriteLine(twitterPassword);
            writer.WriteLine(useTwitter ? 1 : 0);
            writer.WriteLine(useFacebook ? 1 : 0);
            writer.WriteLine(facebookUser);
            writer.WriteLine(theme);
            writer.WriteLine(defaultLineups.Keys.Count);
            foreach (string key in defaultLineups.Keys)
            {
                writer.WriteLine(key);
                writer.WriteLine(defaultLineups[key].Count);
                for (int i = 0; i < defaultLineups[key].Count; i++)
                {
                    writer.WriteLine(defaultLineups[key][i]);
                }
            }
            // The lines from here on come after the variable-length lineup block, so Load finds
            // them only if each count in that block matches the entries that follow it.
            writer.WriteLine(timingBar ? 1 : 0);
            writer.WriteLine(this.simSpeed);
            writer.WriteLine(runBar ? 1 : 0);
            writer.WriteLine(cloneField);
            writer.WriteLine(battingMethod);
            writer.WriteLine(manualSelect ? 1 : 0);
            writer.WriteLine(reviews ? 1 : 0);
            writer.WriteLine(key1);
            writer.WriteLine(key2);
            writer.WriteLine(key3);
            writer.WriteLine(key4);
            writer.WriteLine(saveGraphs ? 1 : 0);
            writer.WriteLine(Online ? 1 : 0);
            writer.WriteLine(scoreType);
            writer.WriteLine(Use3D ? 1 : 0);
            writer.WriteLine(FrameSkip);
            writer.WriteLine( LastProfile );
            writer.WriteLine(keyJB1);
            writer.WriteLine(keyJB2);
            writer.WriteLine(keyJB3);
            writer.WriteLine(keyJB4);

            // Second copy of sensitivity. Load reads it after the first copy, so this is the value
            // that remains.
            writer.WriteLine(Sensitivity);
            writer.WriteLine(keyLeft);
            writer.WriteLine(keyRight);
            writer.WriteLine(keyUp);
            writer.WriteLine(keyDown);
            // Second copy of sensitivity2; like Sensitivity above, it overrides the earlier line
            // when loaded.
            writer.WriteLine(Sensitivity2);
            writer.WriteLine(PitchVariation);
            writer.WriteLine(ShowHUD ? 1 : 0);
            writer.WriteLine(NewMode);
            writer.WriteLine(NewWidth);
            writer.WriteLine(NewHeight);
            writer.WriteLine(SaveHighlights ? 1 : 0);
            // The last eight values below are the ones Load reads inside its try blocks, so files
            // written before they existed still load.
            writer.WriteLine(CommentaryVolume);
            writer.WriteLine(Camera);
            writer.WriteLine(OpenGL2 ? 1 : 0);
            writer.WriteLine(IsVALROLIX ? 1 : 0);
            writer.WriteLine(Interval);
            writer.WriteLine(KeyB7);
            writer.WriteLine(KeyB8);
            writer.WriteLine(ShareStats ? 1 : 0);
            writer.WriteLine(IsPCPL ? 1 : 0);
            writer.WriteLine(keyB5);
            writer.WriteLine(keyB6);

            // Close flushes the writer's buffer to the file and releases it; until this runs, the
            // file may hold only part of the data.
            writer.Close();
        }

        public bool ManualSelect
        {
            get { return manualSelect; }
            set { manualSelect = value; }
        }

        public int CloneField
        {
            get { return cloneField; }
            set { cloneField = value; }
        }

        public bool RunBar
        {
            get { return runBar; }
            set { runBar = value; }
        }

        public int SimSpeed
        {
            get { return simSpeed;}
            set { simSpeed = value; }
        }

        public bool TimingBar
        {
            get { return timingBar; }
            set { timingBar = value; }
        }

        /// <summary>
        /// Reads the file written by Save line by line, in the same order, and assigns each field
        /// as it goes. Fields change one at a time, so if a line before the try blocks is missing
        /// or does not parse, Load throws. In that case the earlier fields are already replaced and
        /// the later ones still hold their old values.
        /// </summary>
        public void Load(string name)
        {
            // When the file is missing, the path is switched to the backup name, e.g.
            // data/options.ini becomes data/backup_options.ini. A name without options.ini is left
            // as it is, and the StreamReader then throws FileNotFoundException.
            if (!File.Exists(name))
            {
                name = name.Replace("options.ini", "backup_options.ini");
            }
            StreamReader reader = new StreamReader(name);

            this.serverIP = reader.ReadLine();
            this.clientIP = reader.ReadLine();
            this.pitchDetail = int.Parse(reader.ReadLine());
            this.width = int.Parse(reader.ReadLine());
            this.height = int.Parse(reader.ReadLine());
            // Any integer casts to the enum without error, and only values above 4 are pulled back
            // to Pro; for example, a stored 9 becomes Pro.
            this.level = (DifficultyLevel)int.Parse(reader.ReadLine());
            if ((int)level > 4)
                level = DifficultyLevel.Pro;
            this.soundVolume = float.Parse(reader.ReadLine());
            this.musicVolume = float.Parse(reader.ReadLine());
            this.speed = float.Parse(reader.ReadLine());
            // Speed is clamped to 0..4 on load, the five speeds the options screens list. Example:
            // a stored 120 becomes 4.
            if (speed < 0)
                speed = 0;
            if (speed > 4)
                speed = 4;
            // Only the exact text 0 gives false; 1 or any other text, even a blank line, gives
            // true.
            if (reader.ReadLine().CompareTo("0") == 0)
                this.fullscreen = false;
            else
                this.fullscreen = true;
            this.keyA = int.Parse(reader.ReadLine());
            this.keyW = int.Parse(reader.ReadLine());
            this.keyS = int.Parse(reader.ReadLine());
            this.keyD = int.Parse(reader.ReadLine());
            this.keyZ = int.Parse(reader.ReadLine());
            this.keyX = int.Parse(reader.ReadLine());
            this.keyC = int.Parse(reader.ReadLine());
            this.keyQ = int.Parse(reader.ReadLine());
            this.keyE = int.Parse(reader.ReadLine());
            this.keyB1 = int.Parse(reader.ReadLine());
            this.keyB2 = int.Parse(reader.ReadLine());
            this.keyB3 = int.Parse(reader.ReadLine());
            this.keyB4 = int.Parse(reader.ReadLine());
            if (reader.ReadLine().CompareTo("0") == 0)
                this.watchCPU = false;
            else
                this.watchCPU = true;
            if (reader.ReadLine().CompareTo("0") == 0)
                this.autoReplay = false;
            else
                this.autoReplay = true;
            // Whatever the line above held, this sets autoReplay to false, so it is false after
            // every Load.
            this.autoReplay = false;
            // This is the ball line written by Save. It is read only to move past it, so
            // BallColour keeps the value it had before Load.
            reader.ReadLine();
            cloudDetail = int.Parse(reader.ReadLine());

            grassDetail = int.Parse(reader.ReadLine());

            // From here on, flags are tested against 1: only the exact text 1 gives true, and 0, a
            // blank line or any other text gives false.
            animateCloud = reader.ReadLine().CompareTo("1") == 0;
            this.quickSimulation = reader.ReadLine().CompareTo("1") == 0;
            this.perspective = reader.ReadLine().CompareTo("1") == 0;
            this.sensitivity = float.Parse(reader.ReadLine());
            this.sensitivity2 = float.Parse(reader.ReadLine());
            this.fieldDetail = int.Parse(reader.ReadLine());

            twitterUser = reader.ReadLine();
            twitterPassword = reader.ReadLine();
            useTwitter = reader.ReadLine().CompareTo("1") == 0;
            useFacebook = reader.ReadLine().CompareTo("1") == 0;
            facebookUser = reader.ReadLine();

            // The theme is taken as the raw line, so an empty line gives an empty theme rather
            // than default.
            theme = reader.ReadLine();

            // Rebuilds defaultLineups from scratch and drops any dictionary set before. A key that
            // appears twice makes Dictionary.Add throw ArgumentException, and a count larger than
            // the entries that follow makes a later Parse fail.
            int count = int.Parse(reader.ReadLine());
            defaultLineups = new Dictionary<string, List<string>>();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadLine();
                defaultLineups.Add(key, new List<string>());
                int count2 = int.Parse(reader.ReadLine());
                for (int j = 0; j < count2; j++)
                {
                    defaultLineups[key].Add(reader.ReadLine());
                }
            }
            // These lines follow the lineup block, matching the order Save writes them.
            this.timingBar = reader.ReadLine().CompareTo("1") == 0;
            this.simSpeed = int.Parse(reader.ReadLine());
            this.runBar = reader.ReadLine().CompareTo("1") == 0;
            this.cloneField = int.Parse(reader.ReadLine());
            this.battingMethod = int.Parse(reader.ReadLine());
            this.manualSelect = reader.ReadLine().CompareTo("1") == 0;
            this.reviews = reader.ReadLine().CompareTo("1") == 0;
            this.key1 = int.Parse(reader.ReadLine());
            this.key2 = int.Parse(reader.ReadLine());
            this.key3 = int.Parse(reader.ReadLine());
            this.key4 = int.Parse(reader.ReadLine());
            this.saveGraphs = reader.ReadLine().CompareTo("1") == 0;
            this.Online = reader.ReadLine().CompareTo("1") == 0;
            this.scoreType = int.Parse(reader.ReadLine());
            this.Use3D = reader.ReadLine().CompareTo("1") == 0;
            // Stored values below 1 are raised to 1: a stored 0 or -2 becomes 1, and a stored 3
            // stays 3.
            this.FrameSkip = Math.Max(1, int.Parse(reader.ReadLine()));
            this.LastProfile = reader.ReadLine();
            // These go through the property setters, which write the same private fields that Save
            // reads.
            this.KeyJB1 = int.Parse(reader.ReadLine());
            this.KeyJB2 = int.Parse(reader.ReadLine());
            this.KeyJB3 = int.Parse(reader.ReadLine());
            this.KeyJB4 = int.Parse(reader.ReadLine());
            // Second sensitivity line; it replaces the value read earlier from the middle of the
            // file.
            this.Sensitivity = float.Parse(reader.ReadLine());
            this.KeyLeft = int.Parse(reader.ReadLine());
            this.KeyRight = int.Parse(reader.ReadLine());
            this.KeyUp = int.Parse(reader.ReadLine());
            this.KeyDown = int.Parse(reader.ReadLine());
            // Second sensitivity2 line; it likewise replaces the earlier value.
            this.Sensitivity2 = float.Parse(reader.ReadLine());
            this.PitchVariation = int.Parse(reader.ReadLine());
            this.ShowHUD = reader.ReadLine().CompareTo("1") == 0;
            // NewMode, NewWidth and NewHeight are read into their own properties and leave Width
            // and Height as loaded above.
            this.NewMode = int.Parse(reader.ReadLine());
            this.NewWidth = int.Parse( reader.ReadLine() );
            this.NewHeight = int.Parse( reader.ReadLine() );
            this.SaveHighlights = reader.ReadLine().CompareTo( "1" ) == 0;
            // Read outside any try block, so a file that ends anywhere up to the OpenGL2 line
            // makes Load throw instead of falling back to defaults.
            this.CommentaryVolume = float.Parse( reader.ReadLine() );
            this.Camera = int.Parse( reader.ReadLine() );
            this.OpenGL2 = reader.ReadLine().CompareTo( "1" ) == 0;
            // These five lines may be missing from older files. At end of file ReadLine returns
            // null, the CompareTo or Parse call throws, and the catch applies defaults. Only
            // IsVALROLIX (false) and Interval (3) are reset; KeyB7, KeyB8 and ShareStats keep
            // whatever they held before.
            try
            {
                this.IsVALROLIX = reader.ReadLine().CompareTo("1") == 0;
                this.Interval = int.Parse(reader.ReadLine() );
                this.KeyB7 = int.Parse(reader.ReadLine());
                this.KeyB8 = int.Parse(reader.ReadLine());
                this.ShareStats = reader.ReadLine().CompareTo("1") == 0;
            }
            catch (Exception)
            {
                this.IsVALROLIX = false;
                this.Interval = 3;
            }
            // Added after those; a file written before them keeps the current values.
            try
            {
                // If the first try block failed because the file ended, this block fails on its
                // first line too, so IsPCPL, keyB5 and keyB6 all keep the values they had before.
                this.IsPCPL = reader.ReadLine().CompareTo("1") == 0;
                this.keyB5 = int.Parse(reader.ReadLine());
                this.keyB6 = int.Parse(reader.ReadLine());
            }
            catch (Exception)
            {
            }

            // Reached only when no exception escaped earlier; the reader is released after the
            // last optional line.
            reader.Close();
        }
    }
}
