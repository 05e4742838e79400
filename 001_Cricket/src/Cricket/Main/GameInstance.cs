/*
 * Holds the game's state as a large set of fields, most of them public, that other parts of the
 * partial class read and write. It also has a commentary switch and small helpers that pad text to
 * a fixed width. Setting ViewCommentary stores the flag and then calls ShowCommentary or
 * HideCommentary, so what is shown follows the value just assigned. The padding helpers add one
 * character at a time until the target length is reached, and they never shorten their input.
 */
using System.Collections.Generic;
using System.Drawing;
using Cricket.Main.GameObject;
using GameEngine.Resources.Sound;
using Utility.Graphics;
using Player = Cricket.Main.GameObject.Player;
using Stumps = Cricket.Main.GameObject.Stumps;

namespace Cricket.Main
{
    public partial class GameInstance
    {
        private bool _viewCommentary;
        public int slideDir;
        public float slide;
        public string currentMessage;
        public global::Utility.Graphics.Colour currentColour;
        public int currentTime;
        public int[] dimMessage;
        public float totalTime;
        public float commentaryHeight;
        public float commentaryDir;
        private float cameraTime;
        public float barsTimer;
        public Cloth[] Net;
        public IsoModel[] Poles;
        public float deteriorate;
        protected int ballAge;
        public int careerGame;
        public int calendarMonth;
        public int calendarDay;
        public int careerDifficulty;
        public int calendarYear;
        public int calendarYear2;
        public int calendarMonth2;
        public int calendarDay2;
        public bool toNational;
        public int careerDay;
        public int prevCareerDay;
        public int careerStage;
        public int ftpIndex;
        public List<string> careerFTPTeams;
        public List<GameMode> careerFTPMode;
        public List<int> careerFTPDay;
        public List<int> careerFTPMonth;
        public List<int> careerFTPYear;
        public List<CareerSponsorship> careerSponsorship;
        public List<CareerItem> careerItem;
        public TournamentBackup backup;
        protected int commentaryStart;
        protected int day;
        protected int dayStart;
        protected int inningNumberStart;
        protected int overStart;
        public int over;
        protected PitchDescription pitch;
        public GameMode mode;
        protected global::Utility.Graphics.Camera2D camera;
        protected GameObject.GameObject HUDpitch;
        protected GameObject.GameObject[] HUDbatsman;
        protected Player bowler;
        protected Player[] batsman;
        protected Player wicketKeeper;
        protected Player[] fielder;
        protected Stumps[] stump;
        protected Player[] umpire;
        /// <summary>
        /// A stack, so Peek or Pop returns the state pushed most recently.
        /// </summary>
        protected Stack<GameState> state;
        protected InningStatistics[] inningStatistics;
        protected PlayerDescription.HandType lastHand;
        protected int maxFielders;
        protected int inningNumber;
        protected int maximumOvers;
        protected List<int[]> slogOver;
        protected List<int[]> fieldRestrictions;
        public int maxLegField;
        protected bool started;
        protected float angle;
        protected float lastWind;
        protected float lastAngle;
        protected int angleDir;
        protected int maxBattingPP;
        protected int maxBowlingPP;
        protected int ppDuration;
        protected List<Cricket.Utility.Maths.Vector2D> offset;
        protected Clouds clouds;
        /// <summary>
        /// Two levels of string keys, each kept sorted by the default string comparer, so
        /// enumeration visits outer keys in order and, within each, inner keys in order.
        /// </summary>
        public SortedDictionary<string, SortedDictionary<string, TournamentTeam>> teams;
        /// <summary>
        /// Like teams, but with one more level of sorted string keys on the outside.
        /// </summary>
        public SortedDictionary<string, SortedDictionary<string, SortedDictionary<string, TournamentTeam>>> prevTeams;
        public Dictionary<string, List<TournamentFixture>> fixture;
        public Dictionary<string, int> gameNumber;
        public int seriesGames;
        public int tournamentTeams;
        public GameMode tournamentMode;
        public int pools;
        public TournamentFixture currentFixture;
        public string tournamentWinner;
        public bool isTournament;
        public bool isChallenge;
        public string challengeName;
        public bool isSeries;
        public bool isTournamentDone;
        public TournamentStages tournamentStage;
        public List<string> tournamentResult;
        public string tournamentLocation;
        public bool hitPadReplay;
        public bool udrs;
        public bool runoutReplay;
        public int dots;
        public float dotTiming;
        public bool isCareer;
        public PracticeMode isPracticing;
        public PracticeBallSpeed practiceSpeed;
        public PracticeBallLength practiceLength;
        public PracticeBallType practiceType;
        public int ballsToFace;
        public bool test;
        public string domesticLeague;
        public string domesticStage;
        public int domesticPool;
        public bool isSplit;
        public int splitCount;
        public int lastInningBreak;
        public int inningBreak;
        public int dlTargetRuns;
        public int oldMaximumOvers;
        public int abandonOvers;
        public List<int[]> origSlogOver;
        public List<int[]> origFieldRestrictions;
        public int info;
        public int distance;
        public bool showStats;
        public Sound crowd;
        public string[] message;
        public int msgIdx;
        public float fade;
        public bool fastSim;
        public bool isCustom;
        public bool quickSim;
        public bool usedSim;
        public bool simulateFromStart;
        public int lastPool;
        public bool isNetworked;
        public bool isHosting;
        public float concetrantion;
        public int leftOver;
        public float coneAngle;
        public bool showBatsman;
        public bool showBowler;
        public bool simUntilGame;
        private bool isFlipped;
        public int knockoutStage;
        public int bestOf;
        private bool waiting;
        public float waitTime;
        public bool render;
        public float ODiff;

        /// <summary>
        /// The getter only returns the stored flag, while the setter also drives the display.
        /// </summary>
        public bool ViewCommentary {
            get { return _viewCommentary; }
            // Runs on every assignment and does not compare with the old value, so assigning true
            // twice calls ShowCommentary twice.
            set
            {
                _viewCommentary = value;
                if (_viewCommentary)
                    ShowCommentary();
                else
                    HideCommentary();
            }
        }

        public long UniqueID { get; set; }
        public bool IsSuperOver { get; set; }


        /// <summary>
        /// Returns exactly w spaces. Zero or a negative w gives an empty string, because the loop
        /// condition is false at once.
        /// </summary>
        private string Pad(int w)
        {
            string r = "";
            while (r.Length < w)
                r += " ";
            return r;
        }

        /// <summary>
        /// Left-aligns t by appending spaces until its length is w. For example, Pad2("ab", 5)
        /// gives "ab   ". A t already w or more long comes back unchanged rather than cut. A null t
        /// throws when Length is read.
        /// </summary>
        private string Pad2(string t, int w)
        {
            string r = t;
            while (r.Length < w)
                r = r + " ";
            return r;
        }

        /// <summary>
        /// Gives the same string as Pad(w), since every character is a space. It only builds it by
        /// prepending rather than appending.
        /// </summary>
        private string PadLeft(int w)
        {
            string r = "";
            while (r.Length < w)
                r = " " + r;
            return r;
        }

        /// <summary>
        /// Right-aligns t by prepending spaces until its length is w. For example, PadLeft("7", 3)
        /// gives "  7" and PadLeft("123", 2) gives "123" unchanged. A null t throws when Length is
        /// read.
        /// </summary>
        private string PadLeft(string t, int w)
        {
            string r = t;
            while (r.Length < w)
                r = " " + r;
            return r;
        }

        /// <summary>
        /// Repeats c until the string is w characters long. For example, Replicate('-', 4) gives
        /// "----", and a w of zero or less gives an empty string.
        /// </summary>
        private string Replicate(char c, int w)
        {
            string r = "";
            while (r.Length < w)
                r += c;
            return r;
        }
    }
}
