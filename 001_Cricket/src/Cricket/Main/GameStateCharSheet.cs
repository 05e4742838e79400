/*
 * Shows the character sheet for a career player: a row of tabs, and under them a panel whose
 * content depends on the selected mode. CreateMenu throws away and rebuilds the option and slider
 * lists from the player's current description. ProcessInput matches the index of a clicked option
 * to a tab switch, an attribute or training change, a lifestyle change or the shop, and then calls
 * CreateMenu again. ProcessVisual draws those lists, the ranking table in mode 9, and an
 * experience or points bar along the top. Three pieces of state tie these methods together: mode
 * and subMenu, the attribute snapshots taken by the constructor that limit refunds, and the
 * wasShop flag that forces a rebuild once the shop closes.
 */
using System;
using System.Collections.Generic;

namespace Cricket.Main
{
    /// <summary>
    /// Character sheet state for a career player.
    /// </summary>
    public class GameStateCharSheet : GameStateMenu
    {
        /// <summary>
        /// Index of the option under the cursor, worked out again on every ProcessInput, with -1
        /// meaning nothing is hovered. Each option's Draw receives it so the hovered option can be
        /// highlighted. Every option is tested in list order, so where two options overlap the one
        /// added last wins.
        /// </summary>
        private int mouseOverId = -1;
        /// <summary>
        /// Set by the constructor so the first ProcessInput call builds the menu, and cleared as
        /// soon as that build is done.
        /// </summary>
        private bool reset;

        /// <summary>
        /// List containing the menu options for this state.
        /// </summary>
        private List<MenuOption> option;

        /// <summary>
        /// Contains a reference to the list.
        /// </summary>
        private List<MenuSlider> list = new List<MenuSlider>();

        private int key = -1;
        private int error = -1;

        private bool editing = false;

        private global::Utility.Graphics.Colour black = new global::Utility.Graphics.Colour(0f, 0f, 0f, 0.25f);

        /// <summary>
        /// True until the first ProcessVisual call, which starts the fade-in and clears the flag so
        /// the fade runs once.
        /// </summary>
        private bool faded = true;
        /// <summary>
        /// The selected panel: 0 batting, 1 bowling, 2 fielding, 3 equip, 4 train, 5 physique, 6
        /// personal, 7 finances, 9 rankings. It starts at 6, so the sheet opens on the personal
        /// panel. Some tab indices differ from their modes (600 sets 5, 601 sets 6, 602 sets 7, 604
        /// sets 9), and CreateMenu marks a tab selected by comparing it with mode.
        /// </summary>
        private int mode = 6;
        /// <summary>
        /// Experience bar drawn along the top in modes 5 and above. ProcessVisual sets its min,
        /// max, value and rectangle before every draw, so the values given here are overwritten
        /// before they are ever shown.
        /// </summary>
        private MenuSliderOutOf score = new MenuSliderOutOf(0, 0, 0, 0, 0f, 1f, 0f, 1f, "", "EXPERIENCE", true);
        /// <summary>
        /// Bar drawn along the top in modes below 5. In mode 4 it shows the training slots still
        /// free, and in every other such mode it shows the attribute points left out of
        /// startPoints. ProcessVisual refreshes it every frame.
        /// </summary>
        private MenuSliderOutOf points = new MenuSliderOutOf(0, 0, 0, 0, 0f, 1f, 0f, 1f, "", "POINTS", true);

        /// <summary>
        /// Key into PlayerDescriptionManager.Instance.List for the player on this sheet. Most
        /// lookups use it, but CheckEquipment, CheckInjury and the ranking highlight ask parent for
        /// the career player instead.
        /// </summary>
        private string name = "";
        /// <summary>
        /// Points the player held when the state was built. It is the maximum of the points bar, so
        /// the bar shows what share of those opening points is still unspent.
        /// </summary>
        private int startPoints;
        /// <summary>
        /// The prev* fields are snapshots taken once, in the constructor. A decrease button gets
        /// its flag once the current value is at or below its snapshot, which means points can be
        /// refunded only for increases made while this state exists.
        /// </summary>
        private float prevTiming;
        private float prevPlacement;
        private float prevBackfoot;
        private float prevFrontfoot;
        private float prevSpin;
        private float prevPace;
        private float prevSpinOff;
        private float prevSpinLeg;
        private float prevSkill;
        private float prevSeamOff;
        private float prevSeamLeg;
        private float prevSwingOff;
        private float prevSwingLeg;
        private float prevAccuracy;
        private float prevReflexes;

        /// <summary>
        /// Ranking category for mode 9: 0 batting, 1 bowling, 2 all-rounder. ProcessVisual uses it
        /// to pick which score to sort by, and CreateMenu uses it to mark the selected sub-tab.
        /// </summary>
        public int subMenu = 0;
        /// <summary>
        /// Set when the shop is pushed. ProcessVisual checks it so it can rebuild the menu once the
        /// shop is no longer on top, which makes the equipment panel show what was bought.
        /// </summary>
        public bool wasShop = false;

        /// <summary>
        /// Constructor for a game state.
        /// </summary>
        public GameStateCharSheet(string name)
        {
            // Every snapshot below is read from the same player entry and never refreshed
            // afterwards. Timing and skill are taken from OriginalTiming and OriginalSkill, which
            // are the same fields the batting and bowling handlers change.
            this.name = name;
            this.startPoints = GameObject.PlayerDescriptionManager.Instance.List[name].Points;
            this.prevBackfoot = GameObject.PlayerDescriptionManager.Instance.List[name].OffBackfoot;
            this.prevFrontfoot = GameObject.PlayerDescriptionManager.Instance.List[name].OffFrontfoot;
            this.prevPlacement = GameObject.PlayerDescriptionManager.Instance.List[name].Placement;
            this.prevTiming = GameObject.PlayerDescriptionManager.Instance.List[name].OriginalTiming;
            this.prevSkill = GameObject.PlayerDescriptionManager.Instance.List[name].OriginalSkill;
            this.prevPace = GameObject.PlayerDescriptionManager.Instance.List[name].VersusPace;
            this.prevSpin = GameObject.PlayerDescriptionManager.Instance.List[name].VersusSpin;
            this.prevSpinOff = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSpinOff;
            this.prevSpinLeg = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSpinLeg;
            this.prevSeamOff = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSeamOff;
            this.prevSeamLeg = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSeamLeg;
            this.prevSwingOff = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSwingOff;
            this.prevSwingLeg = GameObject.PlayerDescriptionManager.Instance.List[name].MaxSwingLeg;
            this.prevAccuracy = GameObject.PlayerDescriptionManager.Instance.List[name].Accuracy;
            this.prevReflexes = GameObject.PlayerDescriptionManager.Instance.List[name].Reflexes;
            
            // The menu is not built here because CreateMenu calls methods on parent, which this
            // constructor does not set. The first ProcessInput call sees reset and builds it then.
            this.reset = true;
        }

        /// <summary>
        /// Turns an integer into a string with a comma between each group of three digits, counting
        /// from the right. For 1234567 the loop reads 7, 6, 5, then puts a comma in front before
        /// adding 4, and does the same before adding 1, giving "1,234,567". Values below 1000 come
        /// back with no comma.
        /// </summary>
        public string Split(int value)
        {
            string o = value + "";
            string r = "";
            int i = 0;
            for (int n = o.Length - 1; n >= 0; n--)
            {
                // i counts the digits already placed. A comma goes in front before placing the
                // 4th, 7th and later digits, never before the first.
                if (i > 0 && i % 3 == 0)
                {
                    r = "," + r;
                }
                r = o[n] + r;
                i++;
            }

            return r;
        }
        
        /// <summary>
        /// Returns true when any piece of the career player's equipment is at or below 15% of its
        /// maximum durability, judged by the lowest durability-to-maximum ratio. For example, 250
        /// out of 2000 gives 0.125, which lights the EQUIP tab. If the player has no durability
        /// entries, min stays at float.MaxValue and the result is false.
        /// </summary>
        public bool CheckEquipment()
        {
            GameObject.PlayerDescription player = GameObject.PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()];
            float min = float.MaxValue;
            for (int i = 0; i < player.Durability.Count; i++ )
            {
                min = Math.Min(min, (float)player.Durability[i] / (float)player.MaxDurability[i]);
            }
            return (min <= 0.15f);
        }

        /// <summary>
        /// True when the career player's injury level is at least 0.5 and InjuryTime is below 1.
        /// For example, Injury 0.6 with InjuryTime 0 gives true, while the same injury with
        /// InjuryTime 2 gives false. CreateMenu uses the result to light the PHYSIQUE and TRAIN
        /// tabs.
        /// </summary>
        public bool CheckInjury()
        {
            return (GameObject.PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()].Injury >= 0.5f && GameObject.PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()].InjuryTime < 1f);
        }

        /// <summary>
        /// Creates the options for this game state.
        /// </summary>
        public void CreateMenu()
        {
            // Both lists are replaced, not cleared, so nothing from the previous mode is left
            // behind. Every handler in ProcessInput calls this after changing player data, so
            // button flags and slider values always match the latest numbers. ProcessVisual also
            // calls it after the shop closes.
            this.option = new List<MenuOption>();
            this.list = new List<MenuSlider>();

            // Both checks run before any tab is added so their results can light the tabs as they
            // are created.
            bool cantTrain = this.CheckInjury();
            bool equipment = this.CheckEquipment();

            GameObject.PlayerDescription pl = GameObject.PlayerDescriptionManager.Instance.List[name];

            // Every tab starts with the same rectangle, and the layout loop further down
            // overwrites all four coordinates. Here only the label, the index that ProcessInput
            // switches on, and the selected flag matter.
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "PERSONAL", 601, this.mode == 6));
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "BATTING", 0, this.mode == 0));
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "BOWLING", 1, this.mode == 1));
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "FIELDING", 2, this.mode == 2));
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "PHYSIQUE", 600, this.mode == 5));
            // Light is set on the most recent option, which is the PHYSIQUE tab here and the TRAIN
            // tab in the next check.
            if (cantTrain)
            {
                option[option.Count - 1].Light = true;
            }
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "TRAIN", 4, this.mode == 4));
            if (cantTrain)
            {
                option[option.Count - 1].Light = true;
            }
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "EQUIP", 3, this.mode == 3));
            if (equipment)
            {
                option[option.Count - 1].Light = true;
            }
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "FINANCES", 602, this.mode == 7));
            // The FINANCES tab lights up when money is below 1000 for each year of age past 18. At
            // age 25 the line is 7000, so a balance of 5000 lights it. At age 18 or younger the
            // line is zero or below.
            if (pl.Money < 1000 * (pl.Age - 18))
            {
                option[option.Count - 1].Light = true;
            }
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "RANKINGS", 604, this.mode == 9));
            // RETURN is index 5 and its selected flag is always false. Clicking it removes this
            // state.
            option.Add(new MenuOption(0, global::Utility.Graphics.OpenGL.Height - 30, 100, global::Utility.Graphics.OpenGL.Height - 1, "RETURN", 5, false));

            int w = ((option.Count - 1) * (100 + 5)) + 100;
            // pages is the number of tabs per row. It is as many 105-pixel slots as fit in the
            // width less 50, capped at half the tab count rounded up. With the ten tabs and a
            // width of 1024, (1024-50)/105 = 9, which is capped to 5, so the tabs form two rows of
            // five.
            int pages = (global::Utility.Graphics.OpenGL.Width - 50) / 105;
            if (pages > ((int)Math.Ceiling((double)((float)option.Count / 2f))))
            {
                pages = ((int)Math.Ceiling((double)((float)option.Count / 2f)));
            }
            // Width of one row: five buttons take 4*105+100 = 520 pixels. At a width of 1024 the
            // row starts at x = 512-260 = 252, which centres it.
            w = ((pages - 1) * (100 + 5)) + 100;
            int x1 = (global::Utility.Graphics.OpenGL.Width / 2) - (w / 2);
            int y1 = global::Utility.Graphics.OpenGL.Height - 30;
            // This loop places every option that is in the list when it runs. It has to come
            // before the mode switch below, or the panel content would be moved into the tab grid.
            // Everything added later keeps the coordinates it was given.
            for (int i = 0; i < option.Count; i++)
            {
                // Every pages entries a new row starts 35 pixels higher, again centred. The first
                // row sits at Height-30, along the bottom of the screen.
                if (i > 0 && i % pages == 0)
                {
                    y1 -= 35;
                    x1 = (global::Utility.Graphics.OpenGL.Width / 2) - (w / 2);
                }

                option[i].x1 = x1;
                option[i].x2 = x1 + 100;
                x1 += 100 + 5;
                option[i].y1 = y1;
                option[i].y2 = option[i].y1 + 30;
            }

            int y;
            switch (mode)
            {
                case 0:
                    // Panel heading. Its index is -1, the same value ProcessInput uses for nothing
                    // hovered, so clicking it does nothing.
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "BATTING", -1, true));

                    // Centres a block of six rows: each row is 30 pixels tall with a 35-pixel
                    // pitch, so the block is 6*35-5 = 205 high and integer halving gives 102. At a
                    // height of 768 the first row starts at y = 282.
                    y = (global::Utility.Graphics.OpenGL.Height / 2) - (6 * 35 - 5) / 2;

                    // Each attribute row is a decrease image button, an increase image button, a
                    // label with index 1000 that is not highlighted, and a slider. The slider
                    // shows OriginalTiming/0.5 on a 0 to 200 scale, so one point, which is 0.5 of
                    // timing, moves it one step. The increase flag reads pl.Timing, not
                    // OriginalTiming.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 6, pl.OriginalTiming <= prevTiming, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 7, pl.Points == 0 || pl.Timing / 0.5f >= 200, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "SKILL", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 200, pl.OriginalTiming / 0.5f, 1, "", "", true));
                    y += 35;

                    // Placement moves in steps of 0.25, shown as Placement/0.25 on a 0 to 400
                    // scale. The increase flag is set at a placement of 100.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 9, pl.Placement <= prevPlacement, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 10, pl.Points == 0 || pl.Placement / 0.25f >= 400, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "PLACEMENT", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 400, pl.Placement / 0.25f, 1, "", "", true));
                    y += 35;

                    // Front foot and back foot move in whole units, with no scaling, up to a flag
                    // at 100.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 12, pl.OffFrontfoot <= prevFrontfoot, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 13, pl.Points == 0 || pl.OffFrontfoot >= 100, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "FRONT FOOT", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 100, pl.OffFrontfoot, 1, "", "", true));
                    y += 35;
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 15, pl.OffBackfoot <= prevBackfoot, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 16, pl.Points == 0 || pl.OffBackfoot >= 100, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "BACK FOOT", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 100, pl.OffBackfoot, 1, "", "", true));
                    y += 35;
                    // Pace and spin move in steps of 0.025, and the increase flag is set at 1.1,
                    // which is 44 steps. The decrease check allows 0.0001 over the snapshot to
                    // absorb float rounding after repeated 0.025 steps. The slider input is
                    // clamped with Math.Min so it never goes past 44.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 18, pl.VersusPace <= prevPace + 0.0001f, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 19, pl.Points == 0 || pl.VersusPace >= 1.1f, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "PACE", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 44, Math.Min(1.1f, pl.VersusPace) / 0.025f, 1, "", "", true));
                    y += 35;
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 21, pl.VersusSpin <= prevSpin + 0.0001f, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 22, pl.Points == 0 || pl.VersusSpin >= 1.1f, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "SPIN", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 44, Math.Min(1.1f, pl.VersusSpin) / 0.025f, 1, "", "", true));
                    break;
                case 1:

                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "BOWLING", -1, true));

                    // The block height depends on the bowler type. If the type's name contains
                    // "spin", the panel has three rows, 2*35+30 = 100 pixels, so it starts 50
                    // above the centre. Any other type has six rows, 5*35+30 = 205, so it starts
                    // 102 above the centre.
                    y = (global::Utility.Graphics.OpenGL.Height / 2) - (((pl.Type.ToString().ToLower().IndexOf("spin") != -1) ? 2 : 5) * 35 + 30) / 2;

                    // Bowling skill works like batting timing: OriginalSkill moves in steps of 0.5
                    // on a 0 to 200 slider, and the increase flag reads pl.Skill.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 23, pl.OriginalSkill <= prevSkill, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 24, pl.Points == 0 || pl.Skill / 0.5f >= 200, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "SKILL", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 200, pl.OriginalSkill / 0.5f, 1, "", "", true));
                    y += 35;

                    // Off-spinners show MaxSpinOff first and MaxSpinLeg second, labelled DOOSRA.
                    // Leg-spinners show the same two fields in the other order, with MaxSpinOff
                    // labelled GOOGLY. The indices 25/26 and 28/29 stay tied to the fields, so the
                    // same handlers serve both layouts. Each field moves in steps of 0.25, up to
                    // 80 steps, which is a value of 20.
                    if (pl.Type == GameObject.PlayerDescription.BowlerType.OffSpin)
                    {
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 25, pl.MaxSpinOff <= prevSpinOff, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 26, pl.Points == 0 || pl.MaxSpinOff / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "OFF-SPINNER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSpinOff / 0.25f, 1, "", "", true));
                        y += 35;

                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 28, pl.MaxSpinLeg <= prevSpinLeg, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 29, pl.Points == 0 || pl.MaxSpinLeg / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "DOOSRA", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSpinLeg / 0.25f, 1, "", "", true));
                        y += 35;
                    }
                    else if (pl.Type == GameObject.PlayerDescription.BowlerType.LegSpin)
                    {
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 28, pl.MaxSpinLeg <= prevSpinLeg, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 29, pl.Points == 0 || pl.MaxSpinLeg / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "LEG-SPINNER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSpinLeg / 0.25f, 1, "", "", true));
                        y += 35;

                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 25, pl.MaxSpinOff <= prevSpinOff, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 26, pl.Points == 0 || pl.MaxSpinOff / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "GOOGLY", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSpinOff / 0.25f, 1, "", "", true));
                        y += 35;
                    }
                    else
                    {
                        // Bowler types not matched above get swing and seam rows and a speed row.
                        // The OFF-CUTTER row changes MaxSeamLeg through indices 34/35, and the
                        // LEG-CUTTER row changes MaxSeamOff through 36/37. All of them use steps
                        // of 0.25 up to 80 steps.
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 30, pl.MaxSwingOff <= prevSwingOff, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 31, pl.Points == 0 || pl.MaxSwingOff / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "OUTSWINGER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSwingOff / 0.25f, 1, "", "", true));
                        y += 35;
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 32, pl.MaxSwingLeg <= prevSwingLeg, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 33, pl.Points == 0 || pl.MaxSwingLeg / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "INSWINGER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSwingLeg / 0.25f, 1, "", "", true));
                        y += 35;
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 34, pl.MaxSeamLeg <= prevSeamLeg, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 35, pl.Points == 0 || pl.MaxSeamLeg / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "OFF-CUTTER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSeamLeg / 0.25f, 1, "", "", true));
                        y += 35;
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 36, pl.MaxSeamOff <= prevSeamOff, "gui", "gui", "dec"));
                        option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 37, pl.Points == 0 || pl.MaxSeamOff / 0.25f >= 80, "gui", "gui", "inc"));
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "LEG-CUTTER", 1000, false) { disableHover = true });
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 80, pl.MaxSeamOff / 0.25f, 1, "", "", true));
                        y += 35;

                        // Strength raises the top speed toward 150. The share is
                        // (Strength-100)/30, capped at 1. For example, MaxSpeed 130 with Strength
                        // 115 gives 130 + 20*0.5 = 140. A strength of 130 or more gives 150, and a
                        // strength below 100 makes the share negative, which pulls the speed below
                        // MaxSpeed.
                        float maxSpeed = pl.MaxSpeed + (150 - pl.MaxSpeed) * (float)Math.Min((pl.Strength - 100) / (130f - 100), 1f);
                        option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "MAX SPEED", 1000, false) { disableHover = true });
                        // Speed is shown only, with no buttons. It is divided by 1.5 so that 150
                        // km/h fills the 0 to 100 range, and 1.5 is passed with the km/h unit, so
                        // 140 appears as a value of about 93.3.
                        list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 100, maxSpeed / 1.5f, 1.5f, "km/h", "", true));
                    }

                    break;
                case 2:

                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "FIELDING", -1, true));

                    // The fielding panel has two rows, so the block is 2*35-5 = 65 pixels tall and
                    // starts 32 above the centre.
                    y = (global::Utility.Graphics.OpenGL.Height / 2) - (2 * 35 - 5) / 2;

                    // Accuracy and reflexes move in whole units up to a flag at 100. Each decrease
                    // button compares against its own snapshot.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 40, pl.Accuracy <= prevAccuracy, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 41, pl.Points == 0 || pl.Accuracy >= 100, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "SKILL", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 100, pl.Accuracy, 1, "", "", true));
                    y += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y + 30, 42, pl.Reflexes <= this.prevReflexes, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y + 30, 43, pl.Points == 0 || pl.Reflexes >= 100, "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y + 30, "REFLEXES", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y + 30, 0, 100, pl.Reflexes, 1, "", "", true));
                    y += 35;

                    break;
                case 3:

                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "EQUIP", -1, true));

                    // Equipment rows start at y = 115, just below the panel heading that spans 80
                    // to 105.
                    int topy = 115;

                    // Font
                    Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

                    // Equipment and Durability are read at indices 0 to 3, so both need at least
                    // four entries. Each row has a fixed label, the item text, and a short slider
                    // at the right edge of the panel.
                    string suffix = pl.Equipment[0];
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "BAT", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, global::Utility.Graphics.OpenGL.Width - 160 - 55, topy + 30, suffix, 1000, true) { disableHover = true });
                    // Durability is divided by 20 on a 0 to 100 slider, so 2000 fills it.
                    // CheckEquipment does not use this scale and instead compares each value with
                    // MaxDurability.
                    list.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width - 160 - 50, topy, global::Utility.Graphics.OpenGL.Width - 160, topy + 30, 0, 100, pl.Durability[0] / 20, 1, "", "", true));
                    topy += 35;
                    suffix = pl.Equipment[1];
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "PADS", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, global::Utility.Graphics.OpenGL.Width - 160 - 55, topy + 30, suffix, 1000, true) { disableHover = true });
                    list.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width - 160 - 50, topy, global::Utility.Graphics.OpenGL.Width - 160, topy + 30, 0, 100, pl.Durability[1] / 20, 1, "", "", true));
                    topy += 35;
                    suffix = pl.Equipment[2];
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "GLOVES", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, global::Utility.Graphics.OpenGL.Width - 160 - 55, topy + 30, suffix, 1000, true) { disableHover = true });
                    list.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width - 160 - 50, topy, global::Utility.Graphics.OpenGL.Width - 160, topy + 30, 0, 100, pl.Durability[2] / 20, 1, "", "", true));
                    topy += 35;
                    suffix = pl.Equipment[3];
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "HELMET", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, global::Utility.Graphics.OpenGL.Width - 160 - 55, topy + 30, suffix, 1000, true) { disableHover = true });
                    list.Add(new MenuSlider(global::Utility.Graphics.OpenGL.Width - 160 - 50, topy, global::Utility.Graphics.OpenGL.Width - 160, topy + 30, 0, 100, pl.Durability[3] / 20, 1, "", "", true));
                    topy += 35;

                    // The shop button is placed at Height-110, one 35-pixel row above the bottom
                    // edge of the panel, and is centred. ProcessInput handles its index, 5000.
                    topy = global::Utility.Graphics.OpenGL.Height - 40 - 30 - 5 - 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 50, topy, (global::Utility.Graphics.OpenGL.Width / 2) + 50, topy + 30, "SHOP", 5000, false));

                    break;

                case 9:
                    // Only the heading and the three category buttons are built here.
                    // ProcessVisual works out and draws the ranking table itself on every frame,
                    // so scores are always current.
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "RANKINGS", -1, true));
                    int topy2 = 115;
                    Resources.Fonts.Font f2 = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
                    topy2 = global::Utility.Graphics.OpenGL.Height - 40 - 30 - 5 - 35;
                    // The three category buttons are 3*105-5 = 310 pixels wide together, centred
                    // at the same height as the shop button.
                    w = (100 + 5) * 3 - 5;

                    int x2 = (global::Utility.Graphics.OpenGL.Width / 2) - (w / 2);
                    option.Add(new MenuOption(x2, topy2, x2 + 100, topy2 + 30, "BATTING", 10000, subMenu == 0));
                    x2 += 100 + 5;
                    option.Add(new MenuOption(x2, topy2, x2 + 100, topy2 + 30, "BOWLING", 10001, subMenu == 1));
                    x2 += 100 + 5;
                    option.Add(new MenuOption(x2, topy2, x2 + 100, topy2 + 30, "ALL-ROUNDER", 10002, subMenu == 2));
                    break;
                case 4:
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "TRAIN", -1, true));
                    // y1 is reused as the row cursor here, after the tab layout loop has finished
                    // with it. The six training rows are centred the same way as the batting rows.
                    y1 = (global::Utility.Graphics.OpenGL.Height / 2) - (6 * 35 - 5) / 2;

                    // A training decrease flag is set when that category's count is 0. The
                    // increase flags are set once TotalTraining equals TrainTime, or when a
                    // per-row limit of 8 is reached. Clicking these buttons changes slot counts
                    // only, never points.
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 50, pl.TrainWeights == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 51, (pl.TotalTraining == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "WEIGHTS", 1000, false) { disableHover = true });
                    // Each training slider runs from 0 to TrainTime, so a full bar means every
                    // slot has gone to this category.
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainWeights, 1, "", "", true));
                    y1 += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 52, pl.TrainCardio == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 53, (pl.TrainCardio == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "CARDIO", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainCardio, 1, "", "", true));
                    y1 += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 54, pl.TrainStretch == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 55, (pl.TrainStretch == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "STRETCHING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainStretch, 1, "", "", true));
                    y1 += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 56, pl.TrainBatting == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 57, (pl.TrainBatting == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "BATTING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainBatting, 1, "", "", true));
                    y1 += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 58, pl.TrainBowling == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 59, (pl.TrainBowling == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "BOWLING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainBowling, 1, "", "", true));
                    y1 += 35;

                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) - 130, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 105, y1 + 30, 60, pl.TrainFielding == 0, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage((global::Utility.Graphics.OpenGL.Width / 2) + 105, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 130, y1 + 30, 61, (pl.TrainFielding == 8) || (pl.TotalTraining == pl.TrainTime), "gui", "gui", "inc"));
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 100, y1, (global::Utility.Graphics.OpenGL.Width / 2) - 10, y1 + 30, "FIELDING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) - 5, y1, (global::Utility.Graphics.OpenGL.Width / 2) + 100, y1 + 30, 0, pl.TrainTime, pl.TrainFielding, 1, "", "", true));
                    y1 += 35;
                    break;

                case 5:
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "PHYSIQUE", -1, true));
                    // The physique panel is shown only, with no buttons. Its six rows are centred
                    // like the others, in a slightly wider layout with the labels at -110 and the
                    // sliders from +5.
                    int y3 = (global::Utility.Graphics.OpenGL.Height / 2) - (6 * 35 - 5) / 2;

                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "STRENGTH", 1000, false) { disableHover = true });
                    // Each value is brought to a 0 to 100 scale and truncated to an integer.
                    // Strength is divided by 1.2 (96 gives 80), ThrowStrength is taken as a
                    // fraction of 3, FieldSpeed as a fraction of 1, PitchSpeed as a fraction of
                    // 0.4, Fitness as a fraction of 1.25, and Injury is multiplied by 100.
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) +5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)(pl.Strength / 1.2f), 1, "", "", true));
                    y3 += 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "THROWING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) + 5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)((pl.ThrowStrength / 3)*100), 1, "", "", true));
                    y3 += 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "RUNNING", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) + 5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)((pl.FieldSpeed / 1.0)*100), 1, "", "", true));
                    y3 += 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "RUNNING (PADS)", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) + 5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)((pl.PitchSpeed / 0.4) * 100), 1, "", "", true));
                    y3 += 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "FITNESS", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) + 5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)((pl.Fitness / 1.25f) * 100), 1, "", "", true));
                    y3 += 35;
                    option.Add(new MenuOption((global::Utility.Graphics.OpenGL.Width / 2) - 110, y3, (global::Utility.Graphics.OpenGL.Width / 2), y3 + 30, "INJURY", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider((global::Utility.Graphics.OpenGL.Width / 2) + 5, y3, (global::Utility.Graphics.OpenGL.Width / 2) + 110, y3 + 30, 0, 100, (int)(pl.Injury * 100), 1, "", "", true));
                    y3 += 35;
                    break;
                case 7:
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "FINANCES", -1, true));
                    topy = 115;
                    f = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

                    // quality of life
                    pl.QualityOfLife = Math.Max(0.25f, pl.QualityOfLife);
                    // Savings are the share of salary not spent on lifestyle. At 0.6 lifestyle and
                    // a salary of 5000 that is 0.4*5000 = 2000, truncated to an integer.
                    int savings = (int)((1 - pl.QualityOfLife) * pl.Salary(parent.FindPlayerTeam()));
                    
                    // The nationality's currency entry gives a prefix at [0] and a multiplier at
                    // [1]. Money is multiplied, truncated, then split with commas, so a balance of
                    // 12345.6 with a multiplier of 1 shows as the prefix followed by "12,345".
                    suffix = Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][0] + "" + Split((int)(pl.Money * (float)Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][1]));
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "BANK", 1000, false) { disableHover = true });
                    // Value boxes are sized to the measured text plus 10 pixels, so long amounts
                    // widen the box rather than being cut off.
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;
                    // The decrease flag is set below 0.26 and the increase flag above 0.975. These
                    // limits are a little inside the 0.25 and 1 clamps used by the handlers, so
                    // float drift from 0.05 steps does not leave a button live at a limit.
                    option.Add(new MenuOptionImage(285, topy, 315, topy + 30, 1001, pl.QualityOfLife < 0.26, "gui", "gui", "dec"));
                    option.Add(new MenuOptionImage(480, topy, 510, topy + 30, 1002, pl.QualityOfLife > 0.975, "gui", "gui", "inc"));
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "LIFESTYLE", 1000, false) { disableHover = true });
                    // The lifestyle slider runs from 0 to 1 and is passed 100 with "%", the same
                    // pattern used for the form and sponsor sliders.
                    list.Add(new MenuSlider(320, topy, 475, topy + 30, 0f, 1f, pl.QualityOfLife, 100, "%", "", true));
                    topy += 35;
                    suffix = Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][0] + "" + Split((int)(pl.Salary(parent.FindPlayerTeam()) * (float)Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][1])) + "/MONTH";
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "SALARY", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;
                    suffix = Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][0] + "" + Split((int)(savings * (float)Cricket.Main.GameObject.RegionalDescriptionManager.Instance.currency[pl.Nationality][1])) + "/MONTH";
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "SAVINGS", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "SPONSORS", 1000, false) { disableHover = true });
                    // Sponsors are read in groups of three, and each sponsor still gets its own
                    // 35-pixel row: a slider for the contract share left, then its text.
                    for (int i = 0; i < this.parent.careerSponsorship.Count; i += 3)
                    {
                        suffix = "";
                        for (int j = 0; j < 3; j++ )
                        {
                            if (i + j < this.parent.careerSponsorship.Count)
                            {
                                CareerSponsorship sponsor = this.parent.careerSponsorship[i + j];
                                DateTime dt = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                                TimeSpan diff = dt.Subtract(sponsor.Start);
                                // diff is the time from the start to today, and diff2 is the time
                                // from today to the end, which is the start plus Duration months.
                                // Together they make the full length of the contract.
                                DateTime end = sponsor.Start.AddMonths(sponsor.Duration);
                                TimeSpan diff2 = end.Subtract(dt);
                                // Progress is 1 minus elapsed time over the contract's length
                                // (elapsed plus remaining), the share of the contract left: 1 on
                                // the start day, 0 at its end. The value is passed to the slider
                                // without clamping.
                                float progress = 1 - ((float)diff.TotalDays / (float)(diff + diff2).TotalDays);

                                if (j > 0)
                                {
                                    suffix += ",";
                                }
                                suffix += this.parent.careerSponsorship[i + j].Name + " - R" + this.parent.careerSponsorship[i + j].Amount;

                                // Progress sliders sit at x 285 to 385. The text box starts at 390
                                // and is at least 150 pixels wide.
                                list.Add(new MenuSlider(285, topy, 385, topy + 30, 0f, 1f, progress, 100, "", "", true));
                                option.Add(new MenuOption(390, topy, 400 + (Math.Max(150, f.MeasureString(suffix)[0])), topy + 30, suffix, 1000, true) { disableHover = true });
                                topy += 35;
                            }
                        }
                    }

                    // With no sponsors the loop adds no rows, so a single NONE box is placed next
                    // to the SPONSORS label.
                    if (parent.careerSponsorship.Count == 0)
                    {
                        suffix = "NONE";
                        option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    }

                    break;
                case 6:
                    option.Add(new MenuOption(150, 80, global::Utility.Graphics.OpenGL.Width - 150, 105, "PERSONAL", -1, true));
                    topy = 115;
                    f = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "AGE", 1000, false) { disableHover = true });
                    // Age is drawn as plain text in a box sized to the measured digits.
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(pl.Age + "")[0], topy + 30, pl.Age + "", 1000, true) { disableHover = true });
                    topy += 35;
                    suffix = this.parent.FindPlayerTeam().ToUpper();
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "TEAM", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "HISTORY", 1000, false) { disableHover = true });
                    // History entries are joined with ", " three to a row. The inner break stops
                    // at the end of the list, so a last row can hold one or two entries. The box
                    // width is capped at Width-160 so it stays inside the panel.
                    for (int i = 0; i < pl.History.Count; i+= 3)
                    {
                        suffix = "";
                        for (int j = 0; j < 3; j++)
                        {
                            if (i + j > pl.History.Count - 1)
                            {
                                break;
                            }
                            suffix += (j > 0 ? ", " : "") + pl.History[i + j].ToUpper();
                        }
                        option.Add(new MenuOption(285, topy, Math.Min(295 + f.MeasureString(suffix)[0], global::Utility.Graphics.OpenGL.Width - 160), topy + 30, suffix, 1000, true) { disableHover = true });
                        topy += 35;
                    }

                    suffix = "";
                    // Role comes from original timing and skill. If both are above 39 the player
                    // is an all-rounder, batting when timing is higher and bowling otherwise, ties
                    // included. Otherwise timing above 49 makes a batsman, and after that skill
                    // above 49 makes a bowler. If none of these hold, suffix stays empty.
                    if(pl.OriginalTiming > 39f && pl.OriginalSkill > 39f)
                    {

                        if(pl.OriginalTiming > pl.OriginalSkill)
                        {
                            suffix = "BATTING ALL-ROUNDER";
                        }
                        else
                        {
                            suffix = "BOWLING ALL-ROUNDER";
                        }
                    }
                    else if (pl.OriginalTiming > 49f)
                    {
                        suffix = "BATSMAN";
                        // A batting position of -1 adds no prefix. Positions 0 and 1 give OPENING,
                        // 2 to 4 give TOP ORDER, and anything higher gives LOWER ORDER.
                        if (pl.PreferredBattingPosition > -1)
                        {
                            if (pl.PreferredBattingPosition < 2)
                            {
                                suffix = "OPENING " + suffix;
                            }
                            else if (pl.PreferredBattingPosition < 5)
                            {
                                suffix = "TOP ORDER " + suffix;
                            }
                            else
                            {
                                suffix = "LOWER ORDER " + suffix;
                            }
                        }
                    }
                    else if (pl.OriginalSkill > 49f)
                    {
                        suffix = "BOWLER";
                        // DEATH comes before the position check. A non-death bowler with position
                        // 0 or 1 is OPENING, and any other position of 0 or more is CHANGE.
                        if(pl.DeathBowler)
                        {
                            suffix = "DEATH " + suffix;
                        }
                        else if (pl.PreferredBowlingPosition > -1)
                        {
                            if (pl.PreferredBowlingPosition < 2)
                            {
                                suffix = "OPENING " + suffix;
                            }
                            else
                            {
                                suffix = "CHANGE " + suffix;
                            }
                        }
                    }
                    // The captain text is appended to whatever role was chosen, including an empty
                    // one.
                    if(pl.IsCaptain)
                    {
                        suffix += ", CAPTAIN";
                    }

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "ROLE", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;
                    // This sets the STATUS text now, but it is drawn only after the form and
                    // popularity rows. None of those rows touch suffix, and anything added between
                    // here and the STATUS row must not change it either.
                    if(pl.InjuryTime > 0)
                    {
                        suffix = "INJURED";
                    }
                    else
                    {
                        // Injury bands, each below the next limit: under 0.25 HEALTHY, under 0.5
                        // TIRED, under 0.75 FATIGUED, and EXHAUSTED from 0.75 up. INJURED replaces
                        // all of these whenever InjuryTime is positive.
                        if (pl.Injury < 0.25f)
                        {
                            suffix = "HEALTHY";
                        }
                        else if (pl.Injury < 0.50f)
                        {
                            suffix = "TIRED";
                        }
                        else if (pl.Injury < 0.75f)
                        {
                            suffix = "FATIGUED";
                        }
                        else
                        {
                            suffix = "EXHAUSTED";
                        }
                    }

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "BATTING FORM", 1000, false) { disableHover = true });
                    // Form sliders take their range from the GameStateEndOfMatch constants, so
                    // they follow any change to those limits.
                    list.Add(new MenuSlider(285, topy, 385, topy + 30, GameStateEndOfMatch.MIN_FORM, GameStateEndOfMatch.MAX_FORM, pl.BattingForm, 100, "", "", true));
                    topy += 35;
                    option.Add(new MenuOption(160, topy, 280, topy + 30, "BOWLING FORM", 1000, false) { disableHover = true });
                    list.Add(new MenuSlider(285, topy, 385, topy + 30, GameStateEndOfMatch.MIN_FORM, GameStateEndOfMatch.MAX_FORM, pl.BowlingForm, 100, "", "", true));
                    topy += 35;

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "POPULARITY", 1000, false) { disableHover = true });
                    // Popularity is multiplied by 100 and truncated, so 0.457 is shown as 45.
                    list.Add(new MenuSlider(285, topy, 385, topy + 30, 0, 100, (int)(pl.Popularity * 100), 1, "", "", true));
                    topy += 35;

                    option.Add(new MenuOption(160, topy, 280, topy + 30, "STATUS", 1000, false) { disableHover = true });
                    option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                    topy += 35;
                    // The injury type and recovery rows appear only while InjuryTime is positive,
                    // which matches the INJURED status above.
                    if (pl.InjuryTime > 0)
                    {
                        option.Add(new MenuOption(160, topy, 280, topy + 30, "INJURY", 1000, false) { disableHover = true });
                        option.Add(new MenuOption(285, topy, 295 + f.MeasureString(pl.InjuryType.ToUpper())[0], topy + 30, pl.InjuryType.ToUpper(), 1000, true) { disableHover = true });
                        topy += 35;

                        option.Add(new MenuOption(160, topy, 280, topy + 30, "RECOVERY", 1000, false) { disableHover = true });
                        // InjuryTime counts weeks. The whole part gives the weeks and the fraction
                        // times seven gives the days, truncated. For 2.5 that is 2 weeks and
                        // (int)3.5 = 3 days, shown as "2 WEEKS 3 DAYS". For 1.0 it is "1 WEEK",
                        // and for 0.5 it is "0 WEEK 3 DAYS".
                        int iday = (int)((pl.InjuryTime - (int)pl.InjuryTime) * 7);
                        int iweek = (int)pl.InjuryTime;
                        suffix = iweek + " WEEK" + ((iweek > 1) ? "S" : "") + ((iday > 0) ? (" " + iday + " DAY" + ((iday > 1) ? "S" : "")) : "");
                        option.Add(new MenuOption(285, topy, 295 + f.MeasureString(suffix)[0], topy + 30, suffix, 1000, true) { disableHover = true });
                        topy += 35;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each game state will have the opportunity to process input.
        /// </summary>
        /// <param name="ms">Milliseconds since the last update</param>
        public override void ProcessInput(float ms)
        {
            // Create the menu
            if (this.reset)
            {
                // This is the deferred first build the constructor asked for. From here on, only
                // the click handlers and the return from the shop rebuild the menu.
                this.CreateMenu();
                this.reset = false;
            }

            // Find any mouseover options
            this.mouseOverId = -1;
            // Labels carry index 1000 and headings -1. A label can still set mouseOverId, but the
            // dispatch below has no case for 1000, so clicking one does nothing.
            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.option[i].MouseOver(global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY))
                {
                    this.mouseOverId = this.option[i].Index;
                }
            }

            // On LMB
            if (global::Utility.Input.SDL.LeftButton && this.mouseOverId != -1)
            {
                // Polls SDL until the button is released, so one press triggers one action instead
                // of repeating on every frame while held.
                while (global::Utility.Input.SDL.LeftButton)
                {
                    global::Utility.Input.SDL.Update();
                }

                GameObject.PlayerDescription pl = GameObject.PlayerDescriptionManager.Instance.List[name];

                // Tab cases set mode and rebuild. Because they return, the Escape check at the end
                // is skipped for that frame.
                switch (this.mouseOverId)
                {
                    case 0:
                        mode = 0; CreateMenu(); return;
                    case 1:
                        mode = 1; CreateMenu(); return;
                    case 2:
                        mode = 2; CreateMenu(); return;
                    case 3:
                        mode = 3; CreateMenu(); return;
                    case 4:
                        mode = 4; CreateMenu(); return;
                    case 600: //phys
                        mode = 5; CreateMenu(); return;
                    case 601:
                        mode = 6; CreateMenu(); return;
                    case 602:
                        mode = 7; CreateMenu(); return;
                    case 603://manage
                        mode = 8; CreateMenu(); return;
                    case 604://ranks
                        mode = 9; CreateMenu(); return;
                    case 5:
                        // Removes this state and returns at once, so nothing further in this
                        // method runs.
                        parent.RemoveState(); return;

                    //BAT
                    case 6:
                        // Each attribute pair refunds a point on decrease and spends one on
                        // increase. The step sizes match the slider scaling in CreateMenu, so one
                        // point is one slider step. These handlers do no range checks of their
                        // own; the limits exist only as the flags given to the buttons when the
                        // menu is built.
                        pl.OriginalTiming -= 0.5f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 7:
                        pl.OriginalTiming += 0.5f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 9:
                        pl.Placement -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 10:
                        pl.Placement += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 12:
                        pl.OffFrontfoot -= 1;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 13:
                        pl.OffFrontfoot += 1;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 15:
                        pl.OffBackfoot -= 1;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 16:
                        pl.OffBackfoot += 1;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 18:
                        // Pace and spin move by 0.025 per point, the step that both the 44-step
                        // slider and the snapshot tolerance are built around.
                        pl.VersusPace -= 0.025f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 19:
                        pl.VersusPace += 0.025f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 21:
                        pl.VersusSpin -= 0.025f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 22:
                        pl.VersusSpin += 0.025f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    //BOWL
                    case 23:
                        // Bowling skill changes OriginalSkill in steps of 0.5, while the increase
                        // flag in CreateMenu reads pl.Skill.
                        pl.OriginalSkill -= 0.5f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 24:
                        pl.OriginalSkill += 0.5f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    // Indices 25/26 and 28/29 stay tied to MaxSpinOff and MaxSpinLeg, whichever
                    // label the spinner layout puts on those rows.
                    case 25:
                        pl.MaxSpinOff -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 26:
                        pl.MaxSpinOff += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 28:
                        pl.MaxSpinLeg -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 29:
                        pl.MaxSpinLeg += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 30:
                        pl.MaxSwingOff -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 31:
                        pl.MaxSwingOff += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 32:
                        pl.MaxSwingLeg -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 33:
                        pl.MaxSwingLeg += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 34:
                        pl.MaxSeamLeg -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 35:
                        pl.MaxSeamLeg += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 36:
                        pl.MaxSeamOff -= 0.25f;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 37:
                        pl.MaxSeamOff += 0.25f;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    //Fielding
                    case 40:
                        // Fielding changes are whole units, one per point, limited only by the
                        // button flags set in CreateMenu.
                        pl.Accuracy -= 1;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 41:
                        pl.Accuracy += 1;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    case 42:
                        pl.Reflexes -= 1;
                        pl.Points += 1;
                        this.CreateMenu();
                        return;
                    case 43:
                        pl.Reflexes += 1;
                        pl.Points -= 1;
                        this.CreateMenu();
                        return;

                    //Train
                    case 50:
                        // Training handlers change one category count by one slot and leave Points
                        // alone. The TIMESLOTS bar reads TotalTraining, which these handlers do
                        // not set.
                        pl.TrainWeights -= 1;
                        this.CreateMenu();
                        return;
                    case 51:
                        pl.TrainWeights += 1;
                        this.CreateMenu();
                        return;

                    case 52:
                        pl.TrainCardio -= 1;
                        this.CreateMenu();
                        return;
                    case 53:
                        pl.TrainCardio += 1;
                        this.CreateMenu();
                        return;

                    case 54:
                        pl.TrainStretch -= 1;
                        this.CreateMenu();
                        return;
                    case 55:
                        pl.TrainStretch += 1;
                        this.CreateMenu();
                        return;

                    case 56:
                        pl.TrainBatting -= 1;
                        this.CreateMenu();
                        return;
                    case 57:
                        pl.TrainBatting += 1;
                        this.CreateMenu();
                        return;

                    case 58:
                        pl.TrainBowling -= 1;
                        this.CreateMenu();
                        return;
                    case 59:
                        pl.TrainBowling += 1;
                        this.CreateMenu();
                        return;

                    case 60:
                        pl.TrainFielding -= 1;
                        this.CreateMenu();
                        return;
                    case 61:
                        pl.TrainFielding += 1;
                        this.CreateMenu();
                        return;

                    case 10000:
                        // Changing the ranking category only rebuilds the menu to move the
                        // selected marker. ProcessVisual sorts again on the next frame using the
                        // new subMenu.
                        this.subMenu = 0;
                        this.CreateMenu();
                        return;
                    case 10001:
                        this.subMenu = 1;
                        this.CreateMenu();
                        return;
                    case 10002:
                        this.subMenu = 2;
                        this.CreateMenu();
                        return;

                    case 1001:
                        // Lifestyle moves in steps of 0.05 and is clamped to 0.25, so 0.27 becomes
                        // 0.22 and then 0.25. This keeps the same lower limit that CreateMenu
                        // applies when showing finances.
                        pl.QualityOfLife -= 0.05f;
                        if (pl.QualityOfLife < 0.25f)
                        {
                            pl.QualityOfLife = 0.25f;
                        }
                        this.CreateMenu();
                        return;

                    case 1002:
                        // Clamped at 1, so 0.98 becomes 1.03 and then 1.
                        pl.QualityOfLife += 0.05f;
                        if (pl.QualityOfLife > 1)
                        {
                            pl.QualityOfLife = 1;
                        }
                        this.CreateMenu();
                        return;

                    case 5000:
                        // Fades out, then pushes the shop with this state's parent so the shop
                        // shares the same game state stack. This case uses break instead of
                        // return, so the Escape check below still runs this frame.
                        this.ModalRenderFadeOut(120);
                        GameState g = new GameStateShop();
                        g.Parent = this.Parent;
                        parent.State.Push(g);
                        this.wasShop = true;
                        break;
                    default:
                        break;
                }
            }

            // On ESC key
            if (global::Utility.Input.SDL.Key(8))
            {
                parent.RemoveState();
            }
        }

        /// <summary>
        /// Pads a number with leading zeros to at least w characters, so Pad(5, 2) gives "05".
        /// Longer values come back unchanged, so Pad(123, 2) gives "123".
        /// </summary>
        public string Pad(int v, int w)
        {
            string str = v + "";
            while (str.Length < w)
            {
                str = "0" + str;
            }
            return str;
        }

        /// <summary>
        /// Each game state will have the opportunity to process the visual aspects.
        /// </summary>
        /// <param name="ms">Milliseconds since the last update</param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When any other state is on top of the stack, such as the shop, this frame only
            // updates the loader and draws nothing for the sheet.
            if (parent.State.Count > 0)
            {
                if (parent.State.Peek().GetType() != typeof(GameStateCharSheet))
                {
                    Game.UpdateLoader(ms, true, 500, true);
                    return;
                }
            }

            // Once this sheet is back on top after a shop visit, the menu is rebuilt once so
            // equipment, durability and money reflect what happened in the shop.
            if (parent.State.Count > 0)
            {
                if (parent.State.Peek().GetType() != typeof(GameStateShop))
                {
                    if (wasShop)
                    {
                        CreateMenu();
                        wasShop = false;
                    }
                }
            }

            // Builds the background in layers: a white fill, the centred logo at 833 by 644, then
            // a full-screen Game.black box over both.
            global::Utility.Graphics.OpenGL.DrawBox(0, 0, global::Utility.Graphics.OpenGL.Width, global::Utility.Graphics.OpenGL.Height, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White, global::Utility.Graphics.Colour.White);
            Tao.OpenGl.Gl.glColor3f(1f, 1f, 1f);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, global::Utility.Graphics.OpenGL.Width / 2 - 416, global::Utility.Graphics.OpenGL.Height / 2 - 322, 833, 644);
            global::Utility.Graphics.OpenGL.DrawBox(0f, 0f, (float)global::Utility.Graphics.OpenGL.Width, (float)global::Utility.Graphics.OpenGL.Height, Game.black);

            // Get a reference to the font we'll be using
            Resources.Fonts.Font f = Resources.Fonts.FontManager.Instance.GetFont(@".\textures\font_default.png");

            // Create the colour
            global::Utility.Graphics.Colour col = new global::Utility.Graphics.Colour(0.05f, 0.31f, 0.38f, 0.6f);
            global::Utility.Graphics.Colour col2 = new global::Utility.Graphics.Colour(0f, 0.69f, 0.73f, 0f);

            // The measured height of "CONTROLS" serves as the line height for the ranking table.
            int[] size = f.MeasureString("CONTROLS");

            // Header text: the name, the level, and the game calendar date as day, month and
            // two-digit year, each zero-padded to two digits, so day 3 becomes "03".
            string menu = name + " - L" + GameObject.PlayerDescriptionManager.Instance.List[name].Level + " - " + Pad(parent.calendarDay, 2) + "." + Pad(parent.calendarMonth, 2) + "." + Pad(parent.calendarYear % 100, 2);
            GameStateMenu.DrawHeader(menu);
            // The panel fills the space from under the heading bar (y = 105) to just above the tab
            // rows (Height-75), with 150 pixels of margin on each side.
            global::Utility.Graphics.OpenGL.DrawButton(150, 105, global::Utility.Graphics.OpenGL.Width - 150, global::Utility.Graphics.OpenGL.Height - 40 - 30 - 5, col);
            
            for (int i = 0; i < this.option.Count; i++)
            {
                // Draw options as buttons
                option[i].Draw(this.mouseOverId, ms);
            }
            // Sliders are drawn with -1 as the hover index, so they never show a hover state.
            for (int i = 0; i < this.list.Count; i++)
            {
                // Draw sliders
                list[i].Draw(-1, ms);
            }

            // Rankings are rebuilt from scratch on every frame, so scores updated elsewhere appear
            // straight away.
            if (mode == 9)
            {
                List<string> p = new List<string>();
                List<float> sc = new List<float>();
                // get players
                foreach (string t in GameObject.TeamManager.Instance.TeamList.Keys)
                {
                    // Only players on domestic teams are gathered. p and sc are filled side by
                    // side, so sc[k] is always the score of p[k].
                    if (GameObject.TeamManager.Instance.TeamList[t].Type == GameObject.Team.TeamType.Domestic)
                    {
                        foreach (string i in GameObject.TeamManager.Instance.TeamList[t].Players)
                        {
                            p.Add(i);
                            if (subMenu == 0)
                            {
                                sc.Add(GameObject.PlayerDescriptionManager.Instance.List[i].scoreBatting);
                            }
                            else if (subMenu == 1)
                            {
                                sc.Add(GameObject.PlayerDescriptionManager.Instance.List[i].scoreBowling);
                            }
                            else if (subMenu == 2)
                            {
                                // The all-rounder score is the mean of the batting and bowling
                                // scores, but only when both are positive. Otherwise it is 0,
                                // which keeps the player off the table.
                                if (GameObject.PlayerDescriptionManager.Instance.List[i].scoreBowling > 0 && GameObject.PlayerDescriptionManager.Instance.List[i].scoreBatting > 0)
                                {
                                    sc.Add((GameObject.PlayerDescriptionManager.Instance.List[i].scoreBatting + GameObject.PlayerDescriptionManager.Instance.List[i].scoreBowling) / 2);
                                }
                                else
                                {
                                    sc.Add(0);
                                }
                            }
                        }
                    }
                }

                // sort
                for (int i = 0; i < p.Count; i++)
                {
                    // An exchange sort into descending order that swaps both lists together so
                    // names stay matched to scores. The comparison is strict, so equal scores are
                    // not swapped.
                    for (int j = i + 1; j < p.Count; j++)
                    {
                        if (sc[j] > sc[i])
                        {
                            string e = p[i];
                            p[i] = p[j];
                            p[j] = e;

                            float ef = sc[i];
                            sc[i] = sc[j];
                            sc[j] = ef;
                        }
                    }
                }

                // display
                int limit = (global::Utility.Graphics.OpenGL.Height - 40 - 30 - 5 - 35 - 115) / (size[1] + 5);
                // limit is the number of rows that fit between y = 115 and the button row at
                // Height-110, at the measured line height plus 5. At a height of 768 with 20-pixel
                // lines that is 543/25 = 21 rows, capped at the number of players.
                limit = Math.Min(limit, p.Count);
                // miss stays true when the career player is not among the first limit entries.
                bool miss = true;
                string me = this.parent.FindCareerPlayer();
                for (int i = 0; i < limit; i++)
                {
                    if (p[i] == me)
                    {
                        miss = false;
                        break;
                    }
                }
                int pos = -1;
                if (miss)
                {
                    // When the career player falls below the visible rows, the last row is kept
                    // free and their true position is found, so they can be shown there in red.
                    limit--;
                    for (int i = 0; i < p.Count; i++)
                    {
                        if (p[i] == me)
                        {
                            pos = i;
                            break;
                        }
                    }
                }

                // The table is 400 pixels wide and centred. Rank sits at the left edge, the name
                // 50 pixels in, and the score is right-aligned.
                int w = 400;
                
                int x1 = (global::Utility.Graphics.OpenGL.Width / 2) - (w / 2);
                int y1 = 115 + size[1];
                int total = 0;

                for (int i = 0; i < limit; i++)
                {
                    // The list is sorted in descending order, so the first non-positive score
                    // means every later one is also non-positive and the table ends there.
                    if (sc[i] <= 0)
                    {
                        break;
                    }
                    total++;

                    GameState.DrawOutline(x1, y1, (i + 1) + "", global::Utility.Graphics.Colour.White, f);
                    GameState.DrawOutline(x1 + 50, y1, p[i], global::Utility.Graphics.Colour.White, f);

                    int[] sizeS = f.MeasureString(sc[i].ToString("f2"));
                    GameState.DrawOutline(x1 + w - sizeS[0], y1, sc[i].ToString("f2"), global::Utility.Graphics.Colour.White, f);

                    y1 += sizeS[1] + 5;
                }
                if (miss)
                {
                    // The extra row shows the 1-based rank after "...", in red, but only when the
                    // career player was found and has a positive score.
                    if (pos >= 0 && sc[pos] > 0)
                    {
                        GameState.DrawOutline(x1, y1, "..." + (pos + 1) + "", global::Utility.Graphics.Colour.Red_, f);
                        GameState.DrawOutline(x1 + 50, y1, p[pos], global::Utility.Graphics.Colour.Red_, f);

                        int[] sizeS = f.MeasureString(sc[pos].ToString("f2"));
                        GameState.DrawOutline(x1 + w - sizeS[0], y1, sc[pos].ToString("f2"), global::Utility.Graphics.Colour.Red_, f);
                    }
                }

                // When no positive score was drawn, a centred box says there are no records
                // instead of showing an empty table.
                if (total == 0)
                {
                    string nP = "There are no records to show.";
                    size = f.MeasureString(nP);

                    global::Utility.Graphics.OpenGL.DrawButton(175, global::Utility.Graphics.OpenGL.Height / 2 - 25, global::Utility.Graphics.OpenGL.Width - 175, global::Utility.Graphics.OpenGL.Height / 2 + 25, col);
                    Tao.OpenGl.Gl.glColor3f(1f, 1f, 1f);
                    GameState.DrawOutline(global::Utility.Graphics.OpenGL.Width / 2 - size[0] / 2, global::Utility.Graphics.OpenGL.Height / 2 + size[1] / 2, nP, global::Utility.Graphics.Colour.White, f);
                }
            }

            // The experience bar runs from the level's starting experience to the next level's, so
            // it shows progress within the current level only.
            this.score.Min = GameObject.PlayerDescriptionManager.Instance.List[name].StartExperience;
            this.score.Max = GameObject.PlayerDescriptionManager.Instance.List[name].NextExperience;
            this.score.Value = GameObject.PlayerDescriptionManager.Instance.List[name].Experience;
            this.score.X1 = 150;
            this.score.Y1 = 45;
            this.score.X2 = global::Utility.Graphics.OpenGL.Width - 150;
            this.score.Y2 = 75;
            
            // In mode 4 the bar shows the free training slots out of TrainTime and its label
            // changes to TIMESLOTS.
            if (mode == 4)
            {
                this.points.Min = 0;
                this.points.Max = GameObject.PlayerDescriptionManager.Instance.List[name].TrainTime;
                this.points.Value = GameObject.PlayerDescriptionManager.Instance.List[name].TrainTime - GameObject.PlayerDescriptionManager.Instance.List[name].TotalTraining;
                this.points.X1 = 150;
                this.points.Y1 = 45;
                this.points.X2 = global::Utility.Graphics.OpenGL.Width - 150;
                this.points.Y2 = 75;
                this.points.msg = "TIMESLOTS";
            }
            else
            {
                // In other modes the bar shows the points left out of those held at construction,
                // so spending points shrinks it.
                this.points.Min = 0;
                this.points.Max = this.startPoints;
                this.points.Value = GameObject.PlayerDescriptionManager.Instance.List[name].Points;
                this.points.X1 = 150;
                this.points.Y1 = 45;
                this.points.X2 = global::Utility.Graphics.OpenGL.Width - 150;
                this.points.Y2 = 75;
                this.points.msg = "POINTS";
            }

            // Modes 0 to 4 (batting, bowling, fielding, equip, train) show the points bar.
            // Physique, personal, finances and rankings show the experience bar instead.
            if (this.mode < 5)
            {
                this.points.Draw();
            }
            else
            {
                this.score.Draw();
            }

            // Blending is turned off before the cursor is drawn, so the cursor is drawn without
            // blending against the screen behind it.
            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_BLEND);
            Resources.Sprites.SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, global::Utility.Input.SDL.MouseX, global::Utility.Input.SDL.MouseY);

            // Runs once, on the first drawn frame, and pairs with the fade-out used before the
            // shop is opened.
            if (this.faded)
            {
                this.faded = false;
                this.ModalRenderFadeIn(120);
            }
        }
    }
}
