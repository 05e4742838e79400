/*
 * Shows a scorecard of batting partnerships for one innings and lets the user step between innings
 * before leaving the screen. ProcessInput picks the latest innings with statistics on its first
 * call and moves iIdx with the prev and next image options. On a key press or a click away from
 * those options, it fades out and either pops this state or switches to bowler selection.
 * ProcessVisual rebuilds the partnership list p whenever shrinkModal is set, then draws one row
 * per partnership with a bar split into three run shares, plus a footer with overs, score and
 * extras. A change of innings must set shrinkModal and call CreateMenu to keep the rows and
 * buttons in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resources.Sprites;
using Resources.Fonts;
using Cricket.Main;
using Cricket.Main.GameObject;
using Tao.OpenGl;
using Utility.Input;
using Utility.Graphics;

namespace Cricket.Main
{
    public class GameStatePartnershipScorecard : GameStateMenu
    {
        /// <summary>
        /// Rows to draw: the innings' finished partnerships plus its current one. ProcessVisual
        /// rebuilds this list only while shrinkModal is set; the constructor sets that flag so the
        /// first draw fills it.
        /// </summary>
        protected List<PartnershipStatistics> p;
        /// <summary>
        /// True until the first ProcessInput call, which selects the latest innings and builds the
        /// menu.
        /// </summary>
        private bool firstRun2 = true;
        /// <summary>
        /// Index into option of the button under the mouse, or -1 when none; reset on every
        /// ProcessInput and passed to each option's Draw.
        /// </summary>
        private int idx = -1;
        /// <summary>
        /// Set when the shown innings changes, so the next ProcessVisual copies that innings'
        /// partnerships into p again.
        /// </summary>
        private bool shrinkModal;
        /// <summary>
        /// Index into parent.InningStatistics of the innings on screen. It stays -1 until
        /// ProcessInput first runs, and ProcessVisual indexes with it, so input must be processed
        /// before the first draw.
        /// </summary>
        private int iIdx = -1;

        private List<MenuOption> option = new List<MenuOption>();

        /// <summary>
        /// While true, the next full ProcessVisual starts a 120 fade-in and clears the flag.
        /// </summary>
        public bool faded = true;

        public GameStatePartnershipScorecard()
        {
            this.shrinkModal = true;
        }

        /// <summary>
        /// Rebuilds the prev button (id 0, left) and next button (id 1, right). Each gets a flag
        /// saying whether iIdx already sits at its end: 0 for prev, the last reachable innings for
        /// next.
        /// </summary>
        private void CreateMenu()
        {
            // Highest usable innings: clamp InningNumber to the array's last index, then walk back
            // over null entries, stopping at 0. E.g. InningNumber 3 with length 4 and entry 3 null
            // gives 2.
            int max = this.parent.InningNumber;
            while (max >= parent.InningStatistics.Length)
                --max;

            while (max > 0 && parent.InningStatistics[max] == null)
                --max;

            // With a split and a positive SplitCount, only innings 0 and 1 can be reached.
            if (this.parent.IsSplit && this.parent.SplitCount > 0)
                max = 1;

            this.option = new List<MenuOption>();

            this.option.Add(new MenuOptionImage (155, 2,
                185, 2+30,
                0, this.iIdx == 0, "gui", "gui", "prev"));
            this.option.Add(new MenuOptionImage(OpenGL.Width - (5+185) + 5, 2,
                OpenGL.Width-(5+185)+35, 2+30,
                1, this.iIdx == max, "gui", "gui", "next"));
        }
        public override void ProcessInput(float ms)
        {
            // Same limit as CreateMenu, so the buttons' end flags and the bounds checks below
            // agree.
            int max = this.parent.InningNumber;
            while (max >= parent.InningStatistics.Length)
                --max;

            while (max > 0 && parent.InningStatistics[max] == null)
                --max;

            // realMax keeps the value before the split cap, so the first call shows the latest
            // innings that has statistics.
            int realMax = max;

            if (this.parent.IsSplit && this.parent.SplitCount > 0)
                max = 1;

            if (this.firstRun2)
            {
                iIdx = realMax;
                CreateMenu();
                this.firstRun2 = false;
            }

            idx = -1;
            // The first option under the cursor wins; idx stays -1 when the mouse is over none.
            for (int i = 0; i < option.Count; ++i)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = i;
                    break;
                }

            if (SDL.LeftButton && idx != -1)
            {
                // Spins until the button is released, so one press moves one innings rather than
                // one per frame.
                while (SDL.LeftButton)
                    SDL.Update();

                switch (idx)
                {
                    case 0:
                        // Stepping stops at 0 and at max; a press at either end changes nothing
                        // and keeps the rows as they are.
                        if (iIdx > 0)
                        {
                            --iIdx;
                            // Forces p to be rebuilt for the new innings and refreshes the end
                            // flags on the buttons.
                            shrinkModal = true;
                            CreateMenu();
                        }
                        break;
                    case 1:
                        if (iIdx < max)
                        {
                            ++iIdx;
                            shrinkModal = true;
                            CreateMenu();
                        }
                        break;
                }
            }


            // Any key, or a click that did not land on an option, closes the screen after input is
            // released.
            if (SDL.KeyPressed || (SDL.MouseClicked && idx == -1))
            {
                while (SDL.KeyPressed || SDL.MouseDown)
                    SDL.Update();

                ModalRenderFadeOut(120);

                GameState[] arr = this.parent.State.ToArray();
                bool matchState = false;

                // Scans the whole state stack, not just the top, for a match-state or end-of-match
                // screen.
                for (int i = 0; i < arr.Length; ++i)
                    if (arr[i].GetType() == typeof(GameStateEndOfMatch) ||
                        arr[i].GetType() == typeof(GameStateMatchState))
                        matchState = true;

                bool menuState = false;

                for (int i = 0; i < arr.Length; ++i)
                    if (arr[i].GetType().IsSubclassOf(typeof(GameStateMenu)))
                        menuState = true;

                // Pops back when a match-state or end-of-match screen is present, or when the
                // stack holds more than two states and any of them is a menu. Otherwise it hands
                // over to GameStateChooseBowler.
                if ((arr.Length > 2 && menuState != false) ||
                    matchState)
                {
                    parent.RemoveState();
                }
                else
                {
                    SwitchState(true, new GameStateChooseBowler());
                }
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state sits on top of the stack, only the loader is updated and nothing
            // of the scorecard is drawn.
            if (this.parent.State.Count > 0 && this.parent.State.Peek().GetType() != typeof(GameStatePartnershipScorecard))
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            // Clear
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height,
                Colour.White, Colour.White, Colour.White, Colour.White);

            // Colour Background
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // Centres the 833 by 644 logo; the black box drawn next is laid over it.
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0,
                (OpenGL.Width / 2) - (833 / 2), (OpenGL.Height / 2) - (644 / 2), 833, 644);

            // Blend Modal
            OpenGL.DrawBox(0, 0, (float)OpenGL.Width, (float)OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            // Team1 of the selected innings serves both as the TeamList key for the flag and as
            // the header text.
            Team team = TeamManager.Instance.TeamList[parent.InningStatistics[iIdx].Team1];
            Colour c = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            OpenGL.DrawButton(190, 0, OpenGL.Width - 190, 35, c);
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            GameState.DrawOutline(190 + 10, 25,
                parent.InningStatistics[iIdx].Team1, Colour.White, f);
            SpritesheetManager.Instance.GetSpriteSheet("flags").BlitSpriteScale2D("flags",
                team.Animation, 0, OpenGL.Width - 195 - 37, 5, 37, 24);

            OpenGL.DrawButton(5, 40, OpenGL.Width - 5, OpenGL.Height - 5, c);

            // Copies the list, so later changes to the innings' Partnership list show only after
            // the next rebuild.
            if (this.shrinkModal)
            {
                p = new List<PartnershipStatistics>();
                for (int i = 0; i < parent.InningStatistics[iIdx].Partnership.Count; ++i)
                    p.Add(parent.InningStatistics[iIdx].Partnership[i]);

                PartnershipStatistics ps = parent.InningStatistics[iIdx].CurrentPartnership;
                // The current partnership is added only while both batter names are non-empty.
                if (ps.Batter1.Length > 0 && ps.Batter2.Length > 0)
                    p.Add(parent.InningStatistics[iIdx].CurrentPartnership);

                this.shrinkModal = false;
            }

            int maxScore = 0;
            for (int i = 0; i < p.Count; ++i)
                if (p[i].Runs > maxScore)
                    maxScore = p[i].Runs;

            if (maxScore == 0)
                maxScore = 1;

            // longest becomes the widest left label plus 30 and marks where bars start; longest2
            // becomes the leftmost score x and marks where bars end. If p is empty, both keep
            // their extreme values, and sizeString keeps the size of "A" for the row and footer
            // heights.
            int longest = Int32.MinValue;
            int longest2 = Int32.MaxValue;
            int[] sizeString = f.MeasureString("A");
            for (int i = 0; i < p.Count; ++i)
            {
                string name1 = p[i].Batter1;
                string name2 = p[i].Batter2;
                string s = name1 + "/" + name2;
                // The asterisk is added when neither batter has a HowOut entry, and the width is
                // measured on full names, so labels drawn with initials fit inside.
                if (parent.InningStatistics[iIdx].Batsman[name1].HowOut.Length == 0 &&
                    parent.InningStatistics[iIdx].Batsman[name2].HowOut.Length == 0)
                    s += "*";
                sizeString = f.MeasureString(s);
                if ((10 + 20) + sizeString[0] > longest)
                    longest = 10 + 20 + (int)sizeString[0];
                string score = p[i].Runs + " (" + p[i].Balls + ")";
                sizeString = f.MeasureString(score);
                if (OpenGL.Width - 20 - sizeString[0] < longest2)
                    longest2 = (int)(OpenGL.Width - 20 - sizeString[0]);
            }
            // Row height is the text height plus 20, capped so 11 rows fit between header and
            // footer. E.g. height 600 gives (600-40-70)/11 = 44; text 16 high gives 36, so size is
            // 36.
            int size = (int)Math.Min(sizeString[1] + 20, ((OpenGL.Height-40)-70) / 11);

            // The modelview translations here and inside the loop are cumulative and balanced:
            // text sits 3 up and bars 1 up from this base. After the loop a net 5 up remains for
            // the footer, undone before the options are drawn.
            Gl.glTranslatef(0, 2, 0);
            for (int i = 0; i < p.Count; ++i)
            {
                // Row i spans y from 44+i*size to 42+(i+1)*size, with backgrounds alternating
                // between two styles.
                if ((i % 2) == 0)
                {
                    GameStateMenu.DrawButton4(10, 40 + 4 + size + ((i - 1) * size),
                        OpenGL.Width - 10, 40 + 2 + size + ((i - 0) * size));
                }
                else
                {
                    GameStateMenu.DrawButton3(10, 40 + 4 + size + ((i - 1) * size),
                        OpenGL.Width - 10, 40 + 2 + size + ((i - 0) * size));
                }

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                string name1 = p[i].Batter1;
                string name2 = p[i].Batter2;
                string[] splitString;
                // Shortens the first word to its initial when there are several words. E.g. "John
                // Smith Jr" becomes "J Smith Jr"; a single-word name is kept whole.
                splitString = name1.Split(' ');
                if (splitString.Length > 1)
                {
                    name1 = splitString[0][0] + "";
                    for (int j = 1; j < splitString.Length; ++j)
                        name1 = name1 + " " + splitString[j];
                }
                splitString = name2.Split(' ');
                if (splitString.Length > 1)
                {
                    name2 = splitString[0][0] + "";
                    for (int j = 1; j < splitString.Length; ++j)
                        name2 = name2 + " " + splitString[j];
                }
                string s = name1 + "/" + name2;
                // Only the last row gets an asterisk, and only while there are fewer than 10 rows.
                if (i == p.Count - 1 && p.Count < 10)
                    s += "*";
                Gl.glTranslatef(0, -5, 0);
                GameState.DrawOutline(10 + 5, 40 + size + (i * size) - 2, s, Colour.White, f);
                string score = p[i].Runs + " (" + p[i].Balls + ")";
                sizeString = f.MeasureString(score);
                // The score is right-aligned 20 pixels from the screen edge.
                GameState.DrawOutline(OpenGL.Width - 20 - sizeString[0], 40 + size + (i * size) - 2, score, Colour.White, f);

                Gl.glTranslatef(0, 2, 0);

                // Draws the bar track from just after longest to just before longest2; the
                // coloured segments go inside it with 12 pixels of padding.
                GameStateMenu.DrawButton5((longest + 10) - 1, 20 + size + ((i - 0) * size) - 1, longest2 - 1 - 8, 40 - 1 + size + ((i - 0) * size));
                GameStateMenu.DrawButton3(10 + longest, 20 + size + ((i - 0) * size), longest2 - 1 - 9, 40 - 2 + size + ((i - 0) * size));

                // A partnership with no runs keeps an empty track, which also avoids dividing by
                // zero.
                if (p[i].Runs > 0)
                {
                    // Shares of the bar width W = longest2-longest-24. E.g. Runs 50, Runs1 20,
                    // Runs2 25, W 400 gives yellow 160, red 200 and green 40 for the remaining 5.
                    // Each width is truncated, so the total can fall short of W by a few pixels.
                    float p1 = (p[i].Runs1 > 0) ? (float)p[i].Runs1 / (float)p[i].Runs : 0;
                    float p2 = (p[i].Runs2 > 0) ? (float)p[i].Runs2 / (float)p[i].Runs : 0;
                    int run3 = p[i].Runs - p[i].Runs2 - p[i].Runs1;
                    float p3 = (float)run3 / (float)p[i].Runs;
                    OpenGL.DrawBox(longest + 12,
                        22 + size + ((i - 0) * size),
                        longest + 12 + (int)(p1 * (longest2 - longest - 24)),
                        38 + size - 2 + ((i - 0) * size),
                        Colour.Yellow, Colour.Yellow,
                        Colour.Yellow, Colour.Yellow);

                    // Each count is centred in its segment and drawn only when it is above zero.
                    if (p[i].Runs1 > 0)
                        GameState.DrawOutline((
                            (longest + 12) + 
                            (longest + 12 + (int)(p1 * (longest2-longest-24)))) / 2 - f.MeasureString(""+p[i].Runs1)[0] / 2,
                            40 + size - 4 + ((i - 0) * size), (p[i].Runs1).ToString(), Colour.White, f);

                    OpenGL.DrawBox(longest + 12 + (int)(p1 * (longest2 - longest - 24)),
                        22 + size + ((i - 0) * size),
                        longest + 12 + (int)(p1 * (longest2 - longest - 24)) + (int)(p2 * (longest2 - longest - 24)),
                        38 + size - 2 + ((i - 0) * size),
                        Colour.IndianRed, Colour.IndianRed,
                        Colour.IndianRed, Colour.IndianRed);

                    if (p[i].Runs2 > 0)
                        GameState.DrawOutline((
                            (longest + 12 + (int)(p1 * (longest2 - longest - 24))) +
                            (longest + 12 + (int)(p1 * (longest2 - longest - 24)) + (int)(p2 * (longest2 - longest - 24)))) / 2 -
                            f.MeasureString("" + p[i].Runs2)[0] / 2,
                            40 + size - 4 + ((i - 0) * size), (p[i].Runs2).ToString(), Colour.White, f);

                    // The green segment starts where yellow and red end, so the three segments are
                    // laid out in order without gaps.
                    OpenGL.DrawBox(
                        longest + 12 + (int)(p1 * (longest2 - longest - 24)) + (int)(p2 * (longest2 - longest - 24)),
                        22 + size + ((i - 0) * size),
                        longest + 12 + (int)(p1 * (longest2 - longest - 24)) +
                        (int)(p2 * (longest2 - longest - 24)) + (int)(p3 * (longest2 - longest - 24)),
                        38 + size - 2 + ((i - 0) * size),
                        Colour.DarkGreen, Colour.DarkGreen,
                        Colour.DarkGreen, Colour.DarkGreen);

                    if (run3 > 0)
                        GameState.DrawOutline((
                            (longest + 12 + (int)(p1 * (longest2 - longest - 24)) + (int)(p2 * (longest2 - longest - 24))) +
                            (longest + 12 + (int)(p1 * (longest2 - longest - 24)) +
                            (int)(p2 * (longest2 - longest - 24)) + (int)(p3 * (longest2 - longest - 24)))) / 2 -
                            f.MeasureString("" + run3)[0] / 2,
                            40 + size - 4 + ((i - 0) * size), ("" + run3), Colour.White, f);
                }
                Gl.glTranslatef(0, -2, 0);
                Gl.glTranslatef(0, 5, 0);
            }
            // Undoes the base shift and leaves the net 5 up that the footer is drawn at.
            Gl.glTranslatef(0, -2, 0);
            Gl.glTranslatef(0, -5, 0);
            Gl.glDisable(Gl.GL_BLEND);

            // Footer: OVERS on the left, SCORE on the right and EXTRAS centred, each as a caption
            // box followed by a value box.
            string str1 = "OVERS " + this.parent.InningStatistics[this.iIdx].Summary(-1);
            GameStateMenu.DrawLabelLeft("normal", 15,
                OpenGL.Height - 10 - sizeString[1],
                20 + f.MeasureString("OVERS ")[0], OpenGL.Height-5);
            GameState.DrawOutline(20,
                OpenGL.Height - 10,
                "OVERS", Colour.Yellow, f);
            string str2 = "SCORE " + this.parent.InningStatistics[this.iIdx].Runs + "/" +
                this.parent.InningStatistics[this.iIdx].Wickets;
            int[] widRight = f.MeasureString(str2);
            // The SCORE caption starts at Width-20 minus the width of "SCORE runs/wickets", so the
            // value after it ends near the right margin.
            GameStateMenu.DrawLabelLeft("normal", (int)(OpenGL.Width - 20) - widRight[0] - 5,
                OpenGL.Height - 10 - sizeString[1],
                (int)(OpenGL.Width - 20) - widRight[0] - 5 + f.MeasureString("SCORE ")[0],
                OpenGL.Height - 5);
            GameState.DrawOutline(((int)OpenGL.Width - 20) - widRight[0], OpenGL.Height - 10,
                "SCORE", Colour.Yellow, f);
            string str3 = "EXTRAS " + this.parent.InningStatistics[this.iIdx].Extras +
                " (WD " + this.parent.InningStatistics[this.iIdx].Wides +
                ", NB " + this.parent.InningStatistics[this.iIdx].NoBalls +
                ", B " + this.parent.InningStatistics[this.iIdx].Byes +
                ", LB " + this.parent.InningStatistics[this.iIdx].LegByes + ")";
            widRight = f.MeasureString(str3);
            // midWid holds the width of the full extras line, which centres both its caption and
            // its value.
            int midWid = widRight[0];
            GameStateMenu.DrawLabelLeft("normal",
                (OpenGL.Width / 2) - widRight[0] / 2 - 5,
                OpenGL.Height - 10 - sizeString[1],
                (OpenGL.Width / 2) - widRight[0] / 2 + 5 + f.MeasureString("EXTRAS ")[0],
                OpenGL.Height - 5);
            GameState.DrawOutline((OpenGL.Width / 2) - widRight[0] / 2, OpenGL.Height - 10,
                "EXTRAS", Colour.Yellow, f);
            widRight = f.MeasureString("OVERS ");
            GameStateMenu.DrawLabelRight("disable", 15 + widRight[0],
                OpenGL.Height - 10 - sizeString[1],
                25 + widRight[0] + f.MeasureString(this.parent.InningStatistics[this.iIdx].Summary(-1))[0],
                OpenGL.Height - 5);
            GameState.DrawOutline(20 + widRight[0],
                OpenGL.Height - 10,
                "" + this.parent.InningStatistics[this.iIdx].Summary(-1), Colour.White, f);
            // The score value is measured on its own and right-aligned at Width-20 within its box.
            widRight = f.MeasureString("" + this.parent.InningStatistics[this.iIdx].Runs + "/" +
                this.parent.InningStatistics[this.iIdx].Wickets);
            GameStateMenu.DrawLabelRight("disable",
                (int)((int)(OpenGL.Width - 20) - widRight[0]) - 5,
                OpenGL.Height - 10 - sizeString[1],
                (int)((int)(OpenGL.Width - 20) - widRight[0]) - 5 + 5 + 5 + f.MeasureString("" + this.parent.InningStatistics[this.iIdx].Runs +
                    "/" + this.parent.InningStatistics[this.iIdx].Wickets)[0],
                OpenGL.Height - 5);
            GameState.DrawOutline(((int)OpenGL.Width - 20) - widRight[0],
                OpenGL.Height - 10, "" + this.parent.InningStatistics[this.iIdx].Runs +
                    "/" + this.parent.InningStatistics[this.iIdx].Wickets,
                Colour.White, f);
            widRight = f.MeasureString("EXTRAS ");
            GameStateMenu.DrawLabelRight("disable",
                (int)(OpenGL.Width / 2 - midWid / 2 + widRight[0] - 5),
                OpenGL.Height - 10 - sizeString[1],
                (int)(OpenGL.Width / 2 - midWid / 2 + widRight[0] + 5) + (int)f.MeasureString(
                    "" + this.parent.InningStatistics[this.iIdx].Extras + " (WD " +
                    this.parent.InningStatistics[this.iIdx].Wides +
                    ", NB " + this.parent.InningStatistics[this.iIdx].NoBalls +
                    ", B " + this.parent.InningStatistics[this.iIdx].Byes +
                    ", LB " + this.parent.InningStatistics[this.iIdx].LegByes + ")")[0],
                OpenGL.Height - 5);
            GameState.DrawOutline((OpenGL.Width / 2) - midWid / 2 + widRight[0],
                OpenGL.Height - 10, "" + this.parent.InningStatistics[this.iIdx].Extras + " (WD " +
                    this.parent.InningStatistics[this.iIdx].Wides +
                    ", NB " + this.parent.InningStatistics[this.iIdx].NoBalls +
                    ", B " + this.parent.InningStatistics[this.iIdx].Byes +
                    ", LB " + this.parent.InningStatistics[this.iIdx].LegByes + ")", Colour.White, f);

            // Restores the translation to where it was before the rows were drawn, so the buttons
            // and cursor are drawn unshifted.
            Gl.glTranslatef(0, 5, 0);
            for (int i = 0; i < option.Count; ++i)
                option[i].Draw(idx, ms);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The cursor sprite is drawn last so it stays on top of the buttons.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (this.faded)
            {
                this.faded = false;
                ModalRenderFadeIn(120);
            }
        }

        /// <summary>
        /// Shared translucent colours; each alpha is below 1, so whatever is drawn underneath shows
        /// through.
        /// </summary>
        protected static Colour select = new Colour(0.0f, 0.69f, 0.73f, 0.5f);

        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);

        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
    }
}
