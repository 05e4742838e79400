/*
 * Runs the career-mode setup screen. The user types a player name and steps through role,
 * difficulty, home location and role-specific batting and bowling choices before starting a new
 * career. The first ProcessInput call builds the location list and then the menu. Later calls
 * handle typing while the name box is being edited, and map a click on an option's index to a
 * change in one selection field followed by a full CreateMenu rebuild. START turns the selections
 * into a generated player, seeds the parent's career and calendar and shows a notice; RETURN swaps
 * in the mode menu. ProcessVisual draws the backdrop, the options and the name box each frame.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;
using Resources.Fonts;
using Resources.Sprites;
using Tao.OpenGl;
using Utility.Graphics;
using Utility.Input;

#endregion

namespace Cricket.Main {
    /// <summary>
    /// Selections are plain integer indexes into the label arrays below. CreateMenu reads them to
    /// build the row labels, and START reads them to shape the generated player, so these fields
    /// are the only state that survives each menu rebuild.
    /// </summary>
    public class GameStateCareerMenu : GameStateMenu {
        /// <summary>
        /// Difficulty labels indexed by level. The difficulty arrows compare level with 0 and
        /// LEVEL.Length - 1 to flag the end items.
        /// </summary>
        public static string[] LEVEL = {"BEGINNER", "EASY", "NORMAL", "HARD", "PRO"};
        /// <summary>
        /// Batting hand: 0 maps to HandType.Right and 1 to HandType.Left at START. The arrow
        /// handlers keep it at 0 or 1.
        /// </summary>
        public int batHand;
        /// <summary>
        /// Bowling hand, with the same 0 right / 1 left mapping as batHand. START reads it only for
        /// types 1 to 3.
        /// </summary>
        public int bowlHand;
        /// <summary>
        /// Starts at 2, which selects NORMAL in LEVEL.
        /// </summary>
        public int level = 2;

        /// <summary>
        /// Index into BATORDER. At START it picks the band for PreferredBattingPosition: OPENER
        /// 0-1, TOP 2-3, MIDDLE 4-6, LOWER 6-8.
        /// </summary>
        public int order;
        /// <summary>
        /// Index into BOWLORDER. At START, 0 gives bowling position 0-1, 1 gives 2-3, and 2 or 3
        /// give 4. A value of 3 also sets DeathBowler, whatever the role.
        /// </summary>
        public int order2;
        /// <summary>
        /// Index into PACE, read only when style2 is below 2. Values 0 to 3 select Fast,
        /// MediumFast, FastMedium and Medium in that order.
        /// </summary>
        public int pace;

        //Mouse Pressing
        private int startY;

        /// <summary>
        /// Index into BATSTYLE. At START, 0 shifts the batting attributes toward Timing and
        /// Placement, 2 shifts them toward Power and Strength, and 1 leaves them as generated.
        /// </summary>
        public int style;
        /// <summary>
        /// Index into BOWLSTYLE. Values 0 and 1 (swing, seam) are pace styles that also get a PACE
        /// row; 2 and 3 are off and leg spin with a fixed bowler type.
        /// </summary>
        public int style2;
        /// <summary>
        /// Index into PLAYER_TYPES, the chosen role. It selects the lower block of rows in
        /// CreateMenu and the attribute branch at START.
        /// </summary>
        public int type;
        private bool first = true;
        private float angle = -1;
        private float dist = -1;
        /// <summary>
        /// The name being typed. START creates the player under this string and later looks it up
        /// with PlayerDescriptionManager.Instance.List[n]. While it equals the placeholder NAME,
        /// the START option is built with its last argument true.
        /// </summary>
        private string n = "";
        private string oldN = "";
        private int error = -1;
        private int hilight = 0;
        /// <summary>
        /// Replaced by a new list on each CreateMenu call. It stays empty until the first
        /// ProcessInput, so a frame drawn before that shows no options.
        /// </summary>
        private List<MenuOption> option = new List<MenuOption>();
        /// <summary>
        /// True from a click on the name box until Enter is pressed with a non-empty name. While it
        /// is set, keystrokes change n.
        /// </summary>
        private bool edit = false;
        private Vector3D pp;
        private Vector2D click;
        private Colour c = new Colour(0.05f, 0.25f, 0.05f, 0.25f);
        private Colour c2 = new Colour(0.05f, 0.35f, 0.05f, 0.25f);
        private int fidx = -1;
        private Vector2D topLeft = new Vector2D();
        private bool showScores = false;
        /// <summary>
        /// Lets ProcessVisual start the fade-in on its first frame only.
        /// </summary>
        public bool faded = true;
        public string[] PACE = {"FAST", "MEDIUM-FAST", "FAST-MEDIUM", "MEDIUM"};
        /// <summary>
        /// Role labels indexed by type: 0 batsman, 1 bowler, 2 and 3 all-rounders, 4 keeper. These
        /// numbers are the case labels used in CreateMenu and at START.
        /// </summary>
        public string[] PLAYER_TYPES = {"BATSMAN", "BOWLER", "BOWLING ALLROUNDER", "BATTING ALLROUNDER", "KEEPER"};
        public string[] BATORDER = {"OPENER", "TOP", "MIDDLE", "LOWER"};
        public string[] BOWLSTYLE = {"SWING", "SEAM", "OFF SPIN", "LEG SPIN"};
        public string[] BOWLORDER = {"OPENER", "FIRST CHANGE", "OTHER", "DEATH"};
        public string[] BATSTYLE = {"ACCUMULATOR", "MEASURED", "AGGRESSIVE"};
        /// <summary>
        /// Index 0 is right and 1 is left, matching the HandType mapping at START.
        /// </summary>
        public string[] HAND = {"RIGHT", "LEFT"};
        /// <summary>
        /// Replaced on the first ProcessInput by the first entry of locations. CreateMenu and START
        /// both index TeamManager's TeamList with it.
        /// </summary>
        private string location = "South Africa";
        /// <summary>
        /// Distinct country names taken from RegionalDescriptionManager, in the order its keys
        /// enumerate. The location arrows step through this list.
        /// </summary>
        private List<string> locations = new List<string>();

        /// <summary>
        /// Loads the player and team databases from the application's data folder. It sets ao so
        /// that the first ProcessInput builds the location list and the menu; the menu is not built
        /// here.
        /// </summary>
        public GameStateCareerMenu() {
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            hilight = -1;
            ao = true;
            n = "NAME";
            oldN = "NAME";
            fidx = -1;
        }

        /// <summary>
        /// Rebuilds option from the current selection fields. It lays out a centred top block (name
        /// box, role, difficulty, location, START/RETURN) and then a role-specific block centred in
        /// the remaining height. Each selectable row is a 200-pixel label with a 30-pixel prev
        /// image on its left and a next image on its right. Indexes follow the pattern base for
        /// prev, base + 1 for next and base + 2 for the label (10/11/12 bat hand, 20/21/22 bat
        /// order, and so on). ProcessInput's switch relies on these indexes.
        /// </summary>
        private void CreateMenu() {
            // AddMenu is used only to centre the role block vertically. The 5 stands for the top
            // block, and each case adds the extra row count given to that role.
            int AddMenu = 5;

            switch (type) {
                case 0:
                case 4:
                    AddMenu += 3;
                    break;
                case 1:
                    AddMenu += 5;
                    if (style2 < 2)
                        AddMenu++;
                    break;
                case 2:
                case 3:
                    AddMenu += 6;
                    if (style2 < 2)
                        AddMenu++;
                    break;
            }

            // Rows are 30 pixels high, spaced 35 apart, and the first starts at y 50.
            int y = 50;
            option = new List<MenuOption>();

            // Index 10 with an empty label is the name box itself. ProcessVisual draws the typed
            // name over it.
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                y + 30, "", 10, false));
            // The name box's top edge is kept so ProcessInput can hit-test clicks on it and
            // ProcessVisual can draw the name there.
            startY = y;
            y += 35;
            // Role row: label index 16, with arrows 0 and 1 beside it.
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                y + 30, "ROLE: " + PLAYER_TYPES[type], 16, false));
            // The bool passed after the index is true when the selection is already at that end,
            // here the first role.
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 0,
                type == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 1,
                type == PLAYER_TYPES.Length - 1, "gui", "gui", "next"));
            y += 35;
            // Difficulty row: label index 99, with arrows 200 and 201.
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                y + 30, "DIFFICULTY: " + LEVEL[level], 99, false));
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 200,
                level == 0, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 201,
                level == LEVEL.Length - 1, "gui", "gui", "next"));
            y += 35;
            // The label shows the Animation text of the team stored under the location key,
            // upper-cased. The location arrows are 13 and 14, and the label is 15.
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                y + 30, "LOCATION: " + TeamManager.Instance.TeamList[location].Animation.ToUpper(), 15, false));
            // Reading locations[0] needs a non-empty list. ProcessInput has already read
            // locations[0] before its first CreateMenu call.
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 13,
                location == locations[0], "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 14,
                        location == locations[locations.Count - 1], "gui", "gui", "next"));
            y += 35;

            // START and RETURN share one row. With integer division d / 2 is 102, so START spans
            // Width/2 - 102 to Width/2 - 2 and RETURN spans Width/2 + 3 to Width/2 + 103.
            int d = 205;
            // The last argument is true while the name is still the placeholder NAME.
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - d / 2, y, OptionsManager.Instance.Width / 2 - d / 2 + 100, y + 30, "START", 100, n == "NAME"));
            option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - d / 2 + 105, y, OptionsManager.Instance.Width / 2 - d / 2 + 205, y + 30, "RETURN", 101, false));
            y += 35;

            // Centres the role block in the height left below the top block. For a batsman at
            // height 600, y is 225 here and AddMenu is 8, so the block height is 3 * 35 + 30 =
            // 135. y then becomes 225 + 375/2 - 135/2 = 225 + 187 - 67 = 345.
            y += (OptionsManager.Instance.Height - y) / 2 - ((AddMenu - 5) * 35 + 30) / 2;

          
            // Batsman and keeper get the same three rows. Bowler and all-rounders get both batting
            // and bowling rows.
            switch (type) {
                case 0: //Batsman
                    // Batsman rows: hand 10-12, order 20-22, style 30-32.
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "HAND: " + HAND[batHand], 12, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 10,
                        batHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 11,
                        batHand == 1, "gui", "gui", "next"));
                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "ORDER: " + BATORDER[order], 22, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 20,
                        order == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 21,
                        order == BATORDER.Length - 1, "gui", "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "STYLE: " + BATSTYLE[style], 32, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 30,
                        style == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 31,
                        style == BATSTYLE.Length - 1, "gui", "gui", "next"));
                    y += 35;
                    break;
                // The keeper rows are built exactly like the batsman rows, with the same indexes.
                case 4: //Keeper
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "HAND: " + HAND[batHand], 12, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 10,
                        batHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 11,
                        batHand == 1, "gui", "gui", "next"));
                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "ORDER: " + BATORDER[order], 22, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 20,
                        order == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 21,
                        order == BATORDER.Length - 1, "gui", "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "STYLE: " + BATSTYLE[style], 32, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 30,
                        style == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 31,
                        style == BATSTYLE.Length - 1, "gui", "gui", "next"));
                    y += 35;
                    break;
                case 1: //Bowler
                    // Bowler rows: bat hand 10-12, bowl hand 40-42, bowl order 50-52, bowl style
                    // 60-62, and pace 70-72 for pace styles.
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100,
                        y + 30, "BAT HAND: " + HAND[batHand], 12, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30, 10,
                        batHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30, 11,
                        batHand == 1, "gui", "gui", "next"));
                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100, y + 30,
                        "BOWL HAND: " + HAND[bowlHand], 42, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30,
                        40, bowlHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30,
                        41, bowlHand == 1, "gui", "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100, y + 30,
                        "ORDER: " + BOWLORDER[order2], 52, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30,
                        50, order2 == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30,
                        51, order2 == BOWLORDER.Length - 1, "gui", "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100, y + 30,
                        "STYLE: " + BOWLSTYLE[style2], 62, false));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30,
                        60, style2 == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30,
                        61, style2 == BOWLSTYLE.Length - 1, "gui", "gui", "next"));

                    y += 35;
                    // The pace row exists only for swing and seam (style2 0 or 1), since the spin
                    // styles take a fixed bowler type at START.
                    if (style2 < 2) {
                        option.Add(new MenuOption(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100, y + 30,
                            "PACE: " + PACE[pace], 72, false));
                        option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 - 135, y, OptionsManager.Instance.Width / 2 - 105, y + 30,
                            70, pace == 0, "gui", "gui", "prev"));
                        option.Add(new MenuOptionImage(OptionsManager.Instance.Width / 2 + 105, y, OptionsManager.Instance.Width / 2 + 135, y + 30,
                            71, pace == PACE.Length - 1, "gui", "gui", "next"));

                        y += 35;
                    }
                    break;
                case 2:
                case 3:
                    // All-rounders get two side-by-side columns, with batting on the left and
                    // bowling on the right. fullWidth is 555, and fullWidth / 2 truncates to 277.
                    // The left column's centre is therefore Width/2 - 142 and the right column's
                    // is Width/2 + 138; at width 800 those are 258 and 538.
                    int boxWidth = 270;
                    int fullWidth = boxWidth * 2 + 15;
                    int x = OptionsManager.Instance.Width / 2 - fullWidth / 2 + boxWidth / 2;
                    // yy keeps the first row's height so the bowling column can start level with
                    // the batting column.
                    int yy = y;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BAT HAND: " + HAND[batHand], 12, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 10, batHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 11, batHand == 1, "gui", "gui", "next"));
                    y += 35;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BAT ORDER: " + BATORDER[order], 22, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 20, order == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 21, order == BATORDER.Length - 1, "gui",
                        "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BAT STYLE: " + BATSTYLE[style], 32, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 30, style == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 31, style == BATSTYLE.Length - 1, "gui",
                        "gui", "next"));

                    y += 35;

                    // Back to the top row for the right-hand bowling column.
                    y = yy;
                    x = OptionsManager.Instance.Width / 2 - fullWidth / 2 + boxWidth + boxWidth / 2 + 10;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BOWL HAND: " + HAND[bowlHand], 42, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 40, bowlHand == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 41, bowlHand == 1, "gui", "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BOWL ORDER: " + BOWLORDER[order2], 52, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 50, order2 == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 51, order2 == BOWLORDER.Length - 1, "gui",
                        "gui", "next"));

                    y += 35;
                    option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "BOWL STYLE: " + BOWLSTYLE[style2], 62, false));
                    option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 60, style2 == 0, "gui", "gui", "prev"));
                    option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 61, style2 == BOWLSTYLE.Length - 1, "gui",
                        "gui", "next"));

                    y += 35;
                    if (style2 < 2) {
                        option.Add(new MenuOption(x - 100, y, x + 100, y + 30, "PACE: " + PACE[pace], 72, false));
                        option.Add(new MenuOptionImage(x - 135, y, x - 105, y + 30, 70, pace == 0, "gui", "gui", "prev"));
                        option.Add(new MenuOptionImage(x + 105, y, x + 135, y + 30, 71, pace == PACE.Length - 1, "gui",
                            "gui", "next"));
                        y += 35;
                    }
                    break;
            }
        }

        /// <summary>
        /// Called each frame. On the first call (ao set by the constructor) it collects the
        /// distinct countries, takes the first as location and builds the menu; an empty region
        /// list would make locations[0] throw. After that it handles typing while edit is set,
        /// finds the hovered option, and acts on a fresh left click.
        /// </summary>
        public override void ProcessInput(float ms) {
            if (ao) {
                locations = new List<string>();
                // Contains removes duplicates, so several regions of one country give a single
                // entry, kept at the position of the first such region.
                foreach (string key in RegionalDescriptionManager.Instance.NamedList.Keys) {
                    if (!locations.Contains(RegionalDescriptionManager.Instance.NamedList[key].Country)) {
                        locations.Add(RegionalDescriptionManager.Instance.NamedList[key].Country);
                    }
                }
                location = locations[0];
                ao = false;
                CreateMenu();
            }

            pp = Pitch.Instance.Position.Copy();
            pp.X += PitchDescription.PITCH_WIDTH / 2;
            pp.Y += PitchDescription.PITCH_LENGTH / 2;

            // While editing, only one of three branches runs per call. Enter with a non-empty name
            // ends editing, key 8 removes the last character, and anything else may append one.
            // Each branch spins until the key is released, so one press adds or removes exactly
            // one character, and the frame blocks while a key is held.
            if (edit) {
                // Enter with an empty name skips this branch and reaches the last one, which
                // appends nothing for it.
                if (SDL.Key(13) && n.Length > 0) {
                    if (fidx != -1) {
                        FieldSettingManager.Instance.List[FieldSettingManager.Instance.Index].Name = n;
                    }
                    edit = false;
                    // Spins on SDL.Update until every key is up, so the same Enter press is not
                    // handled again on the next call.
                    while (SDL.KeyPressed) {
                        SDL.Update();
                    }
                    CreateMenu();
                }
                else if (SDL.Key(8)) {
                    // Removing from an empty name is skipped, so repeated presses of key 8 leave n
                    // as an empty string.
                    if (n.Length > 0) {
                        n = n.Remove(n.Length - 1);
                    }
                    while (SDL.Key(8)) {
                        SDL.Update();
                    }
                    CreateMenu();
                }
                else {
                    // Only letters, space and comma are accepted. The key value is read as a char,
                    // and every other key is dropped.
                    if (((char) SDL.KeyPress >= 'a' && (char) SDL.KeyPress <= 'z') || ((char) SDL.KeyPress >= 'A' && (char) SDL.KeyPress <= 'Z') || (char) SDL.KeyPress == ' ' || (char) SDL.KeyPress == ',') {
                        // If key 304 or 303 is held, the letter is upper-cased; otherwise the char
                        // is appended as reported. Space and comma are unchanged by ToUpper.
                        if ((SDL.Key(304) || SDL.Key(303))) {
                            n += char.ToUpper((char) SDL.KeyPress);
                        }
                        else {
                            n += (char) SDL.KeyPress;
                        }
                    }
                    while (SDL.KeyPressed) {
                        SDL.Update();
                    }
                    // The menu is rebuilt on every editing pass, even when nothing was typed, so
                    // the START option's placeholder check keeps up with n.
                    CreateMenu();
                }
            }

            // aq ends as the Index of the last option, in list order, whose area contains the
            // mouse, or -1 if none does. ProcessVisual passes it to each option's Draw.
            aq = -1;
            for (int i = 0; i < option.Count; i++) {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY)) {
                    aq = option[i].Index;
                }
            }
            // Acts only on the frame the left button goes down (down now, up last frame), so a
            // held button triggers once.
            if (SDL.LeftButton && !SDL.OldLeftButton) {
                // A click inside the 200-by-30 name box starts editing and returns. The return
                // keeps the click from also running case 10 (bat hand back), because the name box
                // option carries index 10 too.
                if (SDL.MouseX > OptionsManager.Instance.Width / 2 - 100 && SDL.MouseX <= OptionsManager.Instance.Width / 2 + 100 && SDL.MouseY >= startY && SDL.MouseY <= startY + 30) {
                    edit = true;
                    return;
                }
                // Each prev/next case moves its field by one only while the result stays in range,
                // then rebuilds the menu so the labels and end flags match.
                switch (aq) {
                    // Changing role keeps every other selection. CreateMenu just shows the rows
                    // the new role uses, and hidden values still apply at START.
                    case 0:
                        if (type > 0)
                            type--;
                        CreateMenu();
                        break;
                    case 1:
                        if (type < PLAYER_TYPES.Length - 1)
                            type++;
                        CreateMenu();
                        break;
                    case 10:
                        if (batHand > 0)
                            batHand--;
                        CreateMenu();
                        break;
                    case 11:
                        if (batHand < 1)
                            batHand++;
                        CreateMenu();
                        break;
                    case 13:
                        //Previous Location
                        aq = locations.IndexOf(location);
                        // At the first entry the position stays 0, so location is reassigned
                        // unchanged.
                        if (aq > 0) {
                            aq--;
                        }
                        location = locations[aq];
                        CreateMenu();
                        break;
                    case 14:
                        //Next Location
                        aq = locations.IndexOf(location);
                        // At the last entry the position stays at Count - 1, so location does not
                        // wrap around.
                        if (aq < locations.Count - 1) {
                            aq++;
                        }
                        location = locations[aq];
                        CreateMenu();
                        break;
                    case 20:
                        if (order > 0)
                            order--;
                        CreateMenu();
                        break;
                    case 21:
                        if (order < BATORDER.Length - 1)
                            order++;
                        CreateMenu();
                        break;
                    case 30:
                        if (style > 0)
                            style--;
                        CreateMenu();
                        break;
                    case 31:
                        if (style < BATSTYLE.Length - 1)
                            style++;
                        CreateMenu();
                        break;
                    case 40:
                        if (bowlHand > 0)
                            bowlHand--;
                        CreateMenu();
                        break;
                    case 41:
                        if (bowlHand < 1)
                            bowlHand++;
                        CreateMenu();
                        break;
                    case 50:
                        if (order2 > 0)
                            order2--;
                        CreateMenu();
                        break;
                    case 51:
                        if (order2 < BOWLORDER.Length - 1)
                            order2++;
                        CreateMenu();
                        break;
                    case 60:
                        if (style2 > 0)
                            style2--;
                        CreateMenu();
                        break;
                    case 61:
                        if (style2 < BOWLSTYLE.Length - 1)
                            style2++;
                        CreateMenu();
                        break;
                    case 70:
                        if (pace > 0)
                            pace--;
                        CreateMenu();
                        break;
                    case 71:
                        if (pace < PACE.Length - 1)
                            pace++;
                        CreateMenu();
                        break;
                    case 100:
                        //START
                        float ave = 0.6f;
                        float std = 0.05f;
                        // The player is created under name n. Later lookups such as
                        // PlayerDescriptionManager.Instance.List[n] use that same string.
                        PlayerDescription pd = TeamManager.Instance.GeneratePlayer(n, location, type, ave, std, true);
                        pd.Age = 18;
                        // Seeded from the current tick count truncated to int. Next() is
                        // non-negative, so each % k gives 0 to k - 1 and the position bands below
                        // stay exact.
                        Random rnd = new Random((int)DateTime.Now.Ticks);
                        // The static Ignore flag stays raised for the role-specific edits and is
                        // lowered again before the attributes shared by every role are set.
                        PlayerDescription.Ignore = true;
                        // Batsman and keeper share one branch. The two all-rounder branches differ
                        // only in which of Skill and Timing is pulled toward the other.
                        switch (type) {
                            case 0:
                            case 4:
                                // Example: order 2 gives 4 + (0, 1 or 2), so positions 4 to 6.
                                // MIDDLE and LOWER can both give 6. Any other order value keeps
                                // the generated position.
                                if (order == 0) {
                                    pd.PreferredBattingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order == 1) {
                                    pd.PreferredBattingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order == 2) {
                                    pd.PreferredBattingPosition = 4 + rnd.Next() % 3; //4-6
                                }
                                else if (order == 3) {
                                    pd.PreferredBattingPosition = 6 + rnd.Next() % 3; //6-8
                                }

                                // Batter training split: weights 2, stretch 1, fielding 1, cardio
                                // 2, bowling 0 and batting 2 sum to the TrainTime of 8.
                                pd.TrainTime = 8;
                                pd.TrainWeights = 2;
                                pd.TrainStretch = 1;
                                pd.TrainFielding = 1;
                                pd.TrainCardio = 2;
                                pd.TrainBowling = 0;
                                pd.TrainBatting = 2;


                                // ACCUMULATOR trades 10% of Power and Strength for 10% more Timing
                                // and Placement and a 10% lower ODI strike rate; AGGRESSIVE does
                                // the reverse. The int-cast fields truncate: Power 55 becomes 49
                                // here (49.5 cut down) or 60 under AGGRESSIVE.
                                if (style == 0) {
                                    pd.Power = (int) (pd.Power * 0.9f);
                                    pd.Strength = (int) (pd.Strength * 0.9f);
                                    pd.Timing *= 1.1f;
                                    pd.Placement = (int) (pd.Placement * 1.1f);
                                    pd.DefaultStrikeRateODI *= 0.9f;
                                }
                                else if (style == 2) {
                                    pd.Power = (int) (pd.Power * 1.1f);
                                    pd.Strength = (int) (pd.Strength * 1.1f);
                                    pd.Timing *= 0.9f;
                                    pd.Placement = (int) (pd.Placement * 0.9f);
                                    pd.DefaultStrikeRateODI *= 1.1f;
                                }

                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                // For batsman and keeper, Timing is set to ave * 100 = 60 after
                                // the style step, and both matchup ratings are 0.69 (0.6 * 1.15).
                                pd.VersusSpin = ave * 1.15f;
                                pd.VersusPace = ave * 1.15f;
                                pd.Timing = (int) (ave * 100);
                                break;
                            case 1:
                                // For bowlers, any order2 above 1 gives bowling position 4 with no
                                // random spread.
                                if (order2 == 0) {
                                    pd.PreferredBowlingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order2 == 1) {
                                    pd.PreferredBowlingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order2 > 1) {
                                    pd.PreferredBowlingPosition = 4;
                                }

                                // Bowler training split mirrors the batter's, with bowling 2 and
                                // batting 0, and again sums to 8.
                                pd.TrainTime = 8;
                                pd.TrainWeights = 2;
                                pd.TrainStretch = 1;
                                pd.TrainFielding = 1;
                                pd.TrainCardio = 2;
                                pd.TrainBowling = 2;
                                pd.TrainBatting = 0;

                                if (bowlHand == 0) {
                                    pd.BowlingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BowlingHand = PlayerDescription.HandType.Left;
                                }
                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                // Pace styles take their bowler type from pace; spin styles set it
                                // directly. Each style zeroes every movement maximum except its
                                // own, which gets (int)(0.6 * 7) = 4.
                                if (style2 < 2) {
                                    if (pace == 0)
                                        pd.Type = PlayerDescription.BowlerType.Fast;
                                    else if (pace == 1)
                                        pd.Type = PlayerDescription.BowlerType.MediumFast;
                                    else if (pace == 2)
                                        pd.Type = PlayerDescription.BowlerType.FastMedium;
                                    else if (pace == 3)
                                        pd.Type = PlayerDescription.BowlerType.Medium;
                                    if (style2 == 0) //swing
                                    {
                                        pd.MaxSeamLeg = 0;
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = (int) (ave * 7);
                                    }
                                    else if (style2 == 1) //Seam
                                    {
                                        pd.MaxSeamLeg = (int) (ave * 7);
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = 0;
                                    }
                                }
                                else if (style2 == 2) //Off Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.OffSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinLeg = 0;
                                    pd.MaxSpinOff = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }
                                else if (style2 == 3) //Leg Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.LegSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinOff = 0;
                                    pd.MaxSpinLeg = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }

                                // Bowler matchup ratings stay at ave, 0.6, without the 1.15 boost
                                // the other roles get, and Skill becomes 60.
                                pd.VersusSpin = ave;
                                pd.VersusPace = ave;
                                pd.Skill = (int) (ave * 100);
                                break;
                            case 2:
                                if (order == 0) {
                                    pd.PreferredBattingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order == 1) {
                                    pd.PreferredBattingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order == 2) {
                                    pd.PreferredBattingPosition = 4 + rnd.Next() % 3; //4-6
                                }
                                else if (order == 3) {
                                    pd.PreferredBattingPosition = 6 + rnd.Next() % 3; //6-8
                                }

                                // All-rounders start with Skill and Timing both at 60 before the
                                // style adjustment.
                                pd.Skill = (int) (ave * 100);
                                pd.Timing = (int) (ave * 100);

                                if (style == 0) {
                                    pd.Power = (int) (pd.Power * 0.9f);
                                    pd.Strength = (int) (pd.Strength * 0.9f);
                                    pd.Timing *= 1.1f;
                                    pd.Placement = (int) (pd.Placement * 1.1f);
                                    pd.DefaultStrikeRateODI *= 0.9f;
                                }
                                else if (style == 2) {
                                    pd.Power = (int) (pd.Power * 1.1f);
                                    pd.Strength = (int) (pd.Strength * 1.1f);
                                    pd.Timing *= 0.9f;
                                    pd.Placement = (int) (pd.Placement * 0.9f);
                                    pd.DefaultStrikeRateODI *= 1.1f;
                                }

                                // Bowling all-rounder: each step raises Skill and lowers Timing by
                                // 1% until Skill is at least Timing. With ACCUMULATOR, Timing 66
                                // and Skill 60 cross after five steps at about 62.8 and 63.1. With
                                // the other styles Timing is not above Skill, so the loop does not
                                // run.
                                while (pd.Skill < pd.Timing) {
                                    pd.Timing *= 0.99f;
                                    pd.Skill *= 1.01f;
                                }

                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                // Same bowling-position bands as for the bowler: 0-1, 2-3, or a
                                // fixed 4.
                                if (order2 == 0) {
                                    pd.PreferredBowlingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order2 == 1) {
                                    pd.PreferredBowlingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order2 > 1) {
                                    pd.PreferredBowlingPosition = 4;
                                }

                                if (bowlHand == 0) {
                                    pd.BowlingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BowlingHand = PlayerDescription.HandType.Left;
                                }
                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                if (style2 < 2) {
                                    if (pace == 0)
                                        pd.Type = PlayerDescription.BowlerType.Fast;
                                    else if (pace == 1)
                                        pd.Type = PlayerDescription.BowlerType.MediumFast;
                                    else if (pace == 2)
                                        pd.Type = PlayerDescription.BowlerType.FastMedium;
                                    else if (pace == 3)
                                        pd.Type = PlayerDescription.BowlerType.Medium;
                                    if (style2 == 0) //swing
                                    {
                                        pd.MaxSeamLeg = 0;
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = (int) (ave * 7);
                                    }
                                    else if (style2 == 1) //Seam
                                    {
                                        pd.MaxSeamLeg = (int) (ave * 7);
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = 0;
                                    }
                                }
                                else if (style2 == 2) //Off Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.OffSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinLeg = 0;
                                    pd.MaxSpinOff = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }
                                else if (style2 == 3) //Leg Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.LegSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinOff = 0;
                                    pd.MaxSpinLeg = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }

                                pd.VersusSpin = ave * 1.15f;
                                pd.VersusPace = ave * 1.15f;
                                // The fixed training parts sum to 5. The Timing > Skill branch
                                // adds 1 bowling and 2 batting to reach TrainTime's 8; without it,
                                // TrainBowling and TrainBatting keep their generated values.
                                pd.TrainTime = 8;
                                pd.TrainWeights = 1;
                                pd.TrainStretch = 1;
                                pd.TrainFielding = 1;
                                pd.TrainCardio = 2;
                                if (pd.Timing > pd.Skill) {
                                    pd.TrainBowling = 1;
                                    pd.TrainBatting = 2;
                                }
                                break;
                            case 3:
                                if (order == 0) {
                                    pd.PreferredBattingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order == 1) {
                                    pd.PreferredBattingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order == 2) {
                                    pd.PreferredBattingPosition = 4 + rnd.Next() % 3; //4-6
                                }
                                else if (order == 3) {
                                    pd.PreferredBattingPosition = 6 + rnd.Next() % 3; //6-8
                                }

                                pd.Skill = (int) (ave * 100);
                                pd.Timing = (int) (ave * 100);

                                if (style == 0) {
                                    pd.Power = (int) (pd.Power * 0.9f);
                                    pd.Strength = (int) (pd.Strength * 0.9f);
                                    pd.Timing *= 1.1f;
                                    pd.Placement = (int) (pd.Placement * 1.1f);
                                    pd.DefaultStrikeRateODI *= 0.9f;
                                }
                                else if (style == 2) {
                                    pd.Power = (int) (pd.Power * 1.1f);
                                    pd.Strength = (int) (pd.Strength * 1.1f);
                                    pd.Timing *= 0.9f;
                                    pd.Placement = (int) (pd.Placement * 0.9f);
                                    pd.DefaultStrikeRateODI *= 1.1f;
                                }

                                // Batting all-rounder, the mirror case: each step raises Timing
                                // and lowers Skill by 1% until Timing is at least Skill. With
                                // AGGRESSIVE, Timing 54 and Skill 60 cross after six steps at
                                // about 57.3 and 56.5. With the other styles Timing already is at
                                // least Skill.
                                while (pd.Skill > pd.Timing) {
                                    pd.Timing *= 1.01f;
                                    pd.Skill *= 0.99f;
                                }

                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                if (order2 == 0) {
                                    pd.PreferredBowlingPosition = rnd.Next() % 2; //0-1
                                }
                                else if (order2 == 1) {
                                    pd.PreferredBowlingPosition = 2 + rnd.Next() % 2; //2-3
                                }
                                else if (order2 > 1) {
                                    pd.PreferredBowlingPosition = 4;
                                }

                                if (bowlHand == 0) {
                                    pd.BowlingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BowlingHand = PlayerDescription.HandType.Left;
                                }
                                if (batHand == 0) {
                                    pd.BattingHand = PlayerDescription.HandType.Right;
                                }
                                else {
                                    pd.BattingHand = PlayerDescription.HandType.Left;
                                }

                                if (style2 < 2) {
                                    if (pace == 0)
                                        pd.Type = PlayerDescription.BowlerType.Fast;
                                    else if (pace == 1)
                                        pd.Type = PlayerDescription.BowlerType.MediumFast;
                                    else if (pace == 2)
                                        pd.Type = PlayerDescription.BowlerType.FastMedium;
                                    else if (pace == 3)
                                        pd.Type = PlayerDescription.BowlerType.Medium;
                                    if (style2 == 0) //swing
                                    {
                                        pd.MaxSeamLeg = 0;
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = (int) (ave * 7);
                                    }
                                    else if (style2 == 1) //Seam
                                    {
                                        pd.MaxSeamLeg = (int) (ave * 7);
                                        pd.MaxSeamOff = 0;
                                        pd.MaxSpinLeg = 0;
                                        pd.MaxSpinOff = 0;
                                        pd.MaxSwingLeg = 0;
                                        pd.MaxSwingOff = 0;
                                    }
                                }
                                else if (style2 == 2) //Off Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.OffSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinLeg = 0;
                                    pd.MaxSpinOff = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }
                                else if (style2 == 3) //Leg Spin
                                {
                                    pd.Type = PlayerDescription.BowlerType.LegSpin;
                                    pd.MaxSeamLeg = 0;
                                    pd.MaxSeamOff = 0;
                                    pd.MaxSpinOff = 0;
                                    pd.MaxSpinLeg = (int) (ave * 7);
                                    pd.MaxSwingLeg = 0;
                                    pd.MaxSwingOff = 0;
                                }

                                pd.VersusSpin = ave * 1.15f;
                                pd.VersusPace = ave * 1.15f;
                                // The same training split as the bowling all-rounder, including
                                // the Timing > Skill check that fills in the batting and bowling
                                // parts.
                                pd.TrainTime = 8;
                                pd.TrainWeights = 1;
                                pd.TrainStretch = 1;
                                pd.TrainFielding = 1;
                                pd.TrainCardio = 2;
                                if (pd.Timing > pd.Skill) {
                                    pd.TrainBowling = 1;
                                    pd.TrainBatting = 2;
                                }
                                break;
                        }
                        // Sets the bowling speed range from the final Type: fast 120-135,
                        // fast-medium 115-130, medium-fast 110-120, medium 100-120, both spins
                        // 70-90. For batsman and keeper, Type is whatever GeneratePlayer produced.
                        // A Type outside these cases keeps its generated speeds.
                        switch (pd.Type) {
                            case PlayerDescription.BowlerType.Fast:
                                pd.MinSpeed = 120;
                                pd.MaxSpeed = 135;
                                break;
                            case PlayerDescription.BowlerType.FastMedium:
                                pd.MinSpeed = 115;
                                pd.MaxSpeed = 130;
                                break;
                            case PlayerDescription.BowlerType.MediumFast:
                                pd.MinSpeed = 110;
                                pd.MaxSpeed = 120;
                                break;
                            case PlayerDescription.BowlerType.Medium:
                                pd.MinSpeed = 100;
                                pd.MaxSpeed = 120;
                                break;
                            case PlayerDescription.BowlerType.OffSpin:
                                pd.MinSpeed = 70;
                                pd.MaxSpeed = 90;
                                break;
                            case PlayerDescription.BowlerType.LegSpin:
                                pd.MinSpeed = 70;
                                pd.MaxSpeed = 90;
                                break;
                        }
                        // DeathBowler follows order2 for every role, including batsman and keeper.
                        if (order2 == 3) {
                            pd.DeathBowler = true;
                        }
                        else {
                            pd.DeathBowler = false;
                        }
                        // From here the attributes are set the same way for every role: 60 for the
                        // shot, accuracy and reflex ratings, fixed throw strength and fitness, 5
                        // points and no popularity.
                        PlayerDescription.Ignore = false;
                        pd.OffFrontfoot = (int) (ave * 100);
                        pd.OffBackfoot = (int) (ave * 100);
                        pd.Accuracy = (int) (ave * 100);
                        pd.Reflexes = (int) (ave * 100);
                        pd.ThrowStrength = 2.75f;
                        // Strength ends up equal to Power, including any style scaling Power
                        // received.
                        pd.Strength = pd.Power;
                        pd.Fitness = 1;
                        pd.Points = 5;
                        pd.Popularity = 0;
                        // Nationality takes the country string itself, not the upper-cased team
                        // Animation text shown in the menu.
                        pd.Nationality = location;
                        // Seeds the career for pd at the chosen location, with the same ave and
                        // std used above and age 18.
                        TeamManager.Instance.GenerateCareer(null, null, location, 0, ave, std, pd, n, 18, 4);
                        // The parent's career lists and tournament backup are replaced by new
                        // ones, so nothing from an earlier career carries over.
                        parent.careerItem = new List<CareerItem>();
                        parent.careerSponsorship = new List<CareerSponsorship>();
                        parent.backup = new TournamentBackup();
                        // The tournament location uses the same upper-cased Animation text as the
                        // LOCATION label, and its hemisphere picks the starting month.
                        parent.TournamentLocation = TeamManager.Instance.TeamList[location].Animation.ToUpper();
                        int hemisphere =
                            TeamManager.Instance.GetHemisphere(parent.TournamentLocation);
                        // Months are counted from zero here, as the inline labels show: -1 starts
                        // in May and 1 in December, both in the current year. Any other result
                        // leaves calendarMonth and calendarYear as they were.
                        switch (hemisphere) {
                            case -1: //Southern Hemisphere
                                parent.calendarMonth = 4; //May
                                parent.calendarYear = DateTime.Now.Year;
                                break;
                            case 1: //Northern Hemisphere
                                parent.calendarMonth = 11; //Dec
                                parent.calendarYear = DateTime.Now.Year;
                                break;
                        }
                        parent.calendarDay = 1;
                        parent.careerStage = 0;
                        // The second set of calendar fields starts as a copy of the first date.
                        parent.calendarYear2 = parent.calendarYear;
                        parent.calendarMonth2 = parent.calendarMonth;
                        parent.calendarDay2 = parent.calendarDay;
                        // The next domestic T20 series and the FTP are generated once the start
                        // date is in place.
                        parent.GenerateNextDomesticSeries(GameInstance.GameMode.T20);
                        parent.GenerateNextFTP();

                        // Blocks until both mouse buttons are up, so the START click is not seen
                        // again as a new press.
                        while (SDL.LeftButton || SDL.RightButton) {
                            SDL.Update();
                        }

                        // For each teammate other than the new player, only the first matching
                        // rule applies. A shared preferred batting position sets Timing to 95% of
                        // the new player's. Otherwise a shared bowling position sets Skill to 95%.
                        // Otherwise, if both are keepers, Accuracy and Timing are set to 95%.
                        // Example: a new player with Timing 60 gives such a teammate 57.
                        string name = parent.FindPlayerTeam();
                        foreach (string pd_k in TeamManager.Instance.TeamList[name].Players) {
                            if (pd_k != n) {
                                PlayerDescription pd0 = PlayerDescriptionManager.Instance.List[pd_k];
                                PlayerDescription pdn = PlayerDescriptionManager.Instance.List[n];
                                if (pd0.PreferredBattingPosition == pdn.PreferredBattingPosition) {
                                    pd0.Timing = pdn.Timing * 0.95f;
                                }
                                else if (pd0.PreferredBowlingPosition == pdn.PreferredBowlingPosition) {
                                    pd0.Skill = pdn.Skill * 0.95f;
                                }
                                else if (pd0.Keeper && pdn.Keeper) {
                                    pd0.Accuracy = pdn.Accuracy * 0.95f;
                                    pd0.Timing = pdn.Timing * 0.95f;
                                }
                            }
                        }
                        // Every player in the database, not only this team, gets scoreBatting and
                        // scoreBowling of 500.
                        foreach (string key in PlayerDescriptionManager.Instance.List.Keys) {
                            PlayerDescriptionManager.Instance.List[key].scoreBatting = 500;
                            PlayerDescriptionManager.Instance.List[key].scoreBowling = 500;
                        }
                        // The team name is looked up again through FindPlayerTeam for the message
                        // and for the history entry.
                        parent.ModalMessage("[" + n + "] has been selected in the " + parent.FindPlayerTeam() + " squad. Good luck!", "NOTICE!");
                        PlayerDescriptionManager.Instance.List[n].History.Add(parent.FindPlayerTeam());
                        break;

                    // The difficulty arrows move level by one and rebuild the menu. In the shown
                    // code, level drives the DIFFICULTY label.
                    case 200:
                        level--;
                        CreateMenu();
                        break;
                    case 201:
                        level++;
                        CreateMenu();
                        break;
                    // RETURN fades out over 120, the same value the fade-in uses. It then removes
                    // this state and adds the mode menu.
                    case 101:
                        ModalRenderFadeOut(120);
                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one frame in this order: white backdrop, the logo scaled to 833 by 644 and
        /// centred, a Game.black box over the whole screen, the header, and every option drawn with
        /// the hovered index aq. The name box and cursor come last, so they sit on top. The first
        /// frame also starts the fade-in.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2) {
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            // 416 and 322 are half the drawn logo size, rounded down, so the logo is centred on
            // screen.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
              OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f), colour2 = new Colour(0, 0.69f, 0.73f, 0.0f);
            Colour colour5 = colour;
            int[] size = f.MeasureString("CAREER MODE");
            GameStateMenu.DrawHeader("CAREER MODE");
            Gl.glColor4f(1, 1, 1, 1);
            for (int i = 0; i < option.Count; i++) {
                this.option[i].Draw(this.aq, ms);
            }
            // While editing, the character with code 14 is appended to the displayed name; n
            // itself is not changed.
            string name = n + (edit ? ((char)14).ToString() : "");
            size = f.MeasureString(name);
            int y = startY;
            // The name box is drawn at startY, the same rectangle ProcessInput hit-tests for
            // starting an edit.
            OpenGL.DrawButton(OptionsManager.Instance.Width / 2 - 100, y, OptionsManager.Instance.Width / 2 + 100, y + 30, colour5);
            // Four black copies offset by one pixel left, right, up and down, then a white copy on
            // top, give the name a dark outline.
            Gl.glColor4f(0, 0, 0, 1);
            // Text is centred horizontally from the measured width and placed half the measured
            // height below the box's midline at y + 15.
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 - 1, y + 15 + size[1] / 2, name, 0);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2 + 1, y + 15 + size[1] / 2, name, 0);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, y + 15 + size[1] / 2 - 1, name, 0);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, y + 15 + size[1] / 2 + 1, name, 0);
            Gl.glColor4f(1, 1, 1, 1);
            f.DrawString(OpenGL.Width / 2 - size[0] / 2, y + 15 + size[1] / 2, name, 0);

            Gl.glColor4f(1, 1, 1, 1);
            // The cursor sprite is drawn at the raw mouse position after everything else, so
            // nothing covers it.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // faded starts true, so the 120 fade-in runs on the first frame only.
            if (faded) {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }
    }
}
