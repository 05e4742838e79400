/*
 * Shows a scrollable list of grounds filtered by game mode and lets the player pick one with the
 * mouse. It then sets up the match pitch and field and moves on to the toss state. CreateMenu
 * rebuilds the buttons and the visible rows from the fields start and selected, so every change to
 * either is followed by a call to it. ProcessInput builds the menu on its first call and maps the
 * mouse to button and row indices. ProcessVisual draws everything, creates the track bar and shows
 * a stats tooltip for the hovered row. ChooseRandom sets a pitch without the menu, preferring
 * grounds whose location matches either team.
 */
using System;
using System.Collections.Generic;
using Utility.Input;
using Utility.Graphics;
using Resources.Sprites;
using Resources.Fonts;
using Cricket.Main.GameObject;
using Tao.OpenGl;

namespace Cricket.Main
{
    internal class GameStateVenueSelection : GameStateMenu
    {
        /// <summary>
        /// Keys of the rows now in list, in the same order, so list[i] and listV[i] describe the
        /// same ground; ChooseRandom overwrites it with every filtered key.
        /// </summary>
        private List<string> listV;
        /// <summary>
        /// Buttons hit-tested each frame by ProcessInput; their Index values 0 to 3 select the case
        /// in the input switch.
        /// </summary>
        private List<MenuOption> option;
        private List<MenuList> list;

        /// <summary>
        /// Position, within the filtered grounds, of the first row shown; moved in steps of 5 by
        /// the arrow buttons and set directly by the track bar.
        /// </summary>
        private int start;
        /// <summary>
        /// Index into list of the row under the mouse, or -1 when the mouse is over no row.
        /// </summary>
        private int lidx;
        /// <summary>
        /// Key of the chosen ground, or empty when none is chosen; CreateMenu builds START with
        /// selected.Length == 0 as its last argument.
        /// </summary>
        private string selected;

        /// <summary>
        /// Created in the first ProcessVisual call, so the scroll cases in ProcessInput depend on a
        /// frame having been drawn before they call SetValue.
        /// </summary>
        private MenuTrackBar bar;

        public void CreateMenu()
        {
            option = new List<MenuOption>();

            // Scroll arrows are 24 px wide and centred 40 px from the right edge; index 0 scrolls
            // up and index 1 scrolls down.
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));
            
            // START runs from Width/2-102 to Width/2-2 and RETURN, after a 5 px gap, from
            // Width/2+3 to Width/2+103, centring the pair.
            int x=OpenGL.Width / 2 - 102;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "START", 2, selected.Length == 0));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 3, false));

            list = new List<MenuList>();
            listV = new List<string>();
            
            // Entries are copied into a new dictionary so removals leave the manager's list
            // untouched, and keys are gathered first because a dictionary cannot be changed while
            // it is enumerated.
            Dictionary<string, PitchDescription> d = PitchDescriptionManager.Instance.PitchList;
            Dictionary<string, PitchDescription> grounds = new Dictionary<string, PitchDescription>();
            foreach (string key in d.Keys)
                grounds.Add(key, d[key]);
            
            List<string> remove = new List<string>();
            foreach(string key in grounds.Keys)
            {
                // Beach keeps only Type 2 grounds, HongKongSixes only Type 1, and every other mode
                // only Type 0.
                if(parent.Mode==GameInstance.GameMode.Beach&&grounds[key].Type!=2)
                    remove.Add(key);
                else if(parent.Mode==GameInstance.GameMode.HongKongSixes&&grounds[key].Type!=1)
                    remove.Add(key);
                
                else if(parent.Mode!=GameInstance.GameMode.Beach&&parent.Mode!=GameInstance.GameMode.HongKongSixes&&grounds[key].Type!=0)
                    remove.Add(key);
            }
            foreach (string s in remove)
                grounds.Remove(s);

            int idx = 0, row=0;
            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            int[] m = f.MeasureString("P");
            // Rows that fit between y=58 and Height-50, each font height plus 10 px; with Height
            // 768 and a 20 px font, 660 / 30 gives 22 rows.
            int z = (OpenGL.Height - 58 - 50) / (m[1] + 10);
            foreach (string key in grounds.Keys)
            {
                // Only grounds at positions start to start+z-1 become rows. row restarts at 0, so
                // row positions and listV line up with what is visible.
                if (idx >= start&&idx<start+z)
                {
                    int[] m2 = f.MeasureString("(" + grounds[key].Location + ")");
                    // Row r spans from 58 + r*(h+10) down to 2 px above the next row; it shows the
                    // ground key and a flag sprite picked by the lowercased location.
                    MenuListImage mi = new MenuListImage(35, 58 + row * (m2[1] + 10), OpenGL.Width - 60, 58 + (row + 1) * (m2[1] + 10) - 2, key, "", row, "flags", "flags", grounds[key].Location.ToLower());

                    // Rebuilt rows are re-marked from the stored key, so the selection survives
                    // scrolling and any other row is left unmarked.
                    if (selected.CompareTo(key) == 0)
                        mi.Selected = true;
                    list.Add(mi);
                    listV.Add(key);
                    row++;
                }
                idx++;
            }
        }

        /// <summary>
        /// Picks a ground at random without user input and applies it the same way the START button
        /// does, including reloading the pitch spritesheet.
        /// </summary>
        public void ChooseRandom()
        {
            String t1 = TeamManager.Instance.BattingTeam;
            String t2 = TeamManager.Instance.BowlingTeam;
            List<string> validPitches = new List<string>();

            if (parent.Mode == GameInstance.GameMode.Beach)
            {
                Dictionary<string, PitchDescription> f = PitchDescriptionManager.Instance.PitchList;
                foreach (string v in f.Keys)
                    if (f[v].Type == 2)
                        validPitches.Add(v);
            }
            else if (parent.Mode == GameInstance.GameMode.HongKongSixes)
            {
                Dictionary<string, PitchDescription> f = PitchDescriptionManager.Instance.PitchList;
                foreach (string v in f.Keys)
                    if (f[v].Type == 1)
                        validPitches.Add(v);
            }
            else
            {
                Dictionary<string, PitchDescription> d = PitchDescriptionManager.Instance.PitchList;
                Dictionary<string, PitchDescription> grounds = new Dictionary<string, PitchDescription>();
                foreach (string key in d.Keys)
                    grounds.Add(key, d[key]);

                List<string> remove = new List<string>();
                foreach (string key in grounds.Keys)
                {
                    if (parent.Mode == GameInstance.GameMode.Beach && grounds[key].Type != 2)
                        remove.Add(key);
                    else if (parent.Mode == GameInstance.GameMode.HongKongSixes && grounds[key].Type != 1)
                        remove.Add(key);

                    else if (parent.Mode != GameInstance.GameMode.Beach && parent.Mode != GameInstance.GameMode.HongKongSixes && grounds[key].Type != 0)
                        remove.Add(key);
                }
                foreach (string s in remove)
                    grounds.Remove(s);


                // Holds every filtered key here, not only a visible page, and is used as the
                // fallback pool.
                listV = new List<string>();
                foreach (string key in grounds.Keys)
                    listV.Add(key);

                // Keeps grounds whose Location equals, ignoring case, the Animation value of the
                // batting or bowling team.
                foreach (string s in listV)
                    if (PitchDescriptionManager.Instance.List[s].Location.ToLower().CompareTo(TeamManager.Instance.TeamList[t1].Animation.ToLower())==0||PitchDescriptionManager.Instance.List[s].Location.ToLower().CompareTo(TeamManager.Instance.TeamList[t2].Animation.ToLower())==0)
                        validPitches.Add(s);
                // When neither team matches any ground, every filtered ground becomes a candidate.
                if(validPitches.Count==0)
                    foreach (string s in listV)
                        validPitches.Add(s);
            }


            // Seeded from the clock ticks cast to int; Next() is never negative, so the modulo
            // yields a valid index, but validPitches must not be empty because an integer modulo
            // by zero throws DivideByZeroException.
            Random rand = new Random((int)DateTime.Now.Ticks);
            parent.PitchDescription = PitchDescriptionManager.Instance.PitchList[validPitches[rand.Next() % (validPitches.Count)]];

            // The pitch texture and the field are generated only when the match is not simulated
            // from the start.
            if(!parent.SimulateFromStart)
                parent.PitchDescription.GeneratePitch(Game.APPFOLDER+@"\textures\pitch.png", false, false, false, parent.Mode);

            Pitch.Instance.Description = parent.PitchDescription;

            if (!parent.SimulateFromStart)
                Field.Instance.Generate(parent.PitchDescription, false, parent.Mode);
            // The pitch spritesheet is removed and added again so the manager loads it afresh.
            SpritesheetManager.Instance.RemoveSpriteSheet(Game.APPFOLDER + @"\textures\set_pitch.ss");
            SpritesheetManager.Instance.AddSpriteSheet(Game.APPFOLDER + @"\textures\set_pitch.ss");
        }

        /// <summary>
        /// Nine strengths ordered low to high, indexed by the tooltip's swing, seam and spin
        /// formulas; outfieldLabels has three speeds indexed by friction.
        /// </summary>
        private string[] levelLabels = { "NEGLIGIBLE", "LOW", "INSUBSTANTIAL", "BELOW AVERAGE", "AVERAGE", "ABOVE AVERAGE", "MODERATE", "HIGH", "MAXIMAL" };
        private string[] outfieldLabels = { "SLOW", "MODERATE", "FAST" };

        /// <summary>
        /// True until the first frame is drawn, which triggers a single fade-in.
        /// </summary>
        public bool faded = true;
        private bool first = true;
        /// <summary>
        /// Time at which the hovered row last changed; lastIdx is the row it was measured for.
        /// </summary>
        private DateTime hoverStart = DateTime.Now;
        private int lastIdx = -1;

        public GameStateVenueSelection()
        {
            selected = "";
        }

        public override void ProcessInput(float ms)
        {
            // The menu is built on the first input call rather than in the constructor, since
            // CreateMenu reads parent.Mode.
            if (first)
            {
                first = false;
                CreateMenu();
            }

            // Reset every frame; the first option under the mouse wins.
            index = -1;
            for (int i = 0; i < option.Count; i++)
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.index = option[i].Index;
                    break;
                }

            lidx = -1;
            for (int i = 0; i < list.Count; i++)
                if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.lidx = i;
                    break;
                }

            #region input

            // A row click is handled before the buttons. The loop waits for release so one press
            // toggles once instead of every frame; clicking the chosen row clears selected, and
            // clicking another replaces it.
            if (SDL.LeftButton&&lidx!=-1)
            {
                while (SDL.LeftButton)
                    SDL.Update();
                string t = list[lidx].Text;
                list[lidx].Selected = !list[lidx].Selected;
                if (list[lidx].Selected)
                    selected = t;
                else
                    selected = "";
                CreateMenu();
            }
            else if (SDL.MouseClicked && SDL.LeftButton && index != -1)
            {
                // Waits for release so the chosen action runs only once per press.
                while (SDL.LeftButton)
                    SDL.Update();
                
                switch (index)
                {
                    case 0:
                        // Scrolls up by 5 and clamps at 0, so start 3 becomes -2 and then 0.
                        if (start > 0)
                        {
                            start-=5;
                            if (start < 0)
                                start = 0;
                            this.bar.SetValue(start);
                            CreateMenu();
                        }
                        break;
                    case 1:
                        Font d = FontManager.Instance.GetFont(@".\textures\font_default.png");
                        int[] m = d.MeasureString("P");
                        int z = (OpenGL.Height - 58 - 50) / (m[1] + 10);

                        // Scrolls only while rows remain past the view, then clamps so the last
                        // page is full: with 30 pitches and z 22, start 5 becomes 10, 32 exceeds
                        // 30, so start is set to 8.
                        if (start + z < PitchDescriptionManager.Instance.PitchList.Keys.Count)
                        {
                            start+=5;
                            if (start + z > PitchDescriptionManager.Instance.PitchList.Keys.Count)
                                start = (PitchDescriptionManager.Instance.PitchList.Keys.Count) - z;
                            this.bar.SetValue(start);
                            CreateMenu();
                        }
                        break;

                    case 2:
                        ModalRenderFadeOut(120.0f);
                        // selected must be a key of PitchList here; START is built from whether it
                        // is empty.
                        parent.PitchDescription = PitchDescriptionManager.Instance.PitchList[selected];
                        if (!parent.SimulateFromStart)
                            parent.PitchDescription.GeneratePitch(Game.APPFOLDER+@"\textures\pitch.png", false, false, false, parent.Mode);

                        SpritesheetManager.Instance.ReloadSpritesheet(Game.APPFOLDER + @"\textures\set_pitch.ss");
                        
                        Pitch.Instance.Description = parent.PitchDescription;
                        if (!parent.SimulateFromStart)
                            Field.Instance.Generate(parent.PitchDescription, false, parent.Mode);
                        // This state is replaced on the stack by the toss state, and the method
                        // returns at once so the Escape check is skipped.
                        parent.RemoveState();
                        parent.AddState(new GameStateToss(), false);
                        return;
                    // RETURN and Escape both replace this state with control selection.
                    case 3:
                        ModalRenderFadeOut(120.0f);
                        parent.RemoveState();
                        parent.AddState(new GameStateControlSelection(), false);
                        return;
                }
            }

            if (SDL.Key(Tao.Sdl.Sdl.SDLK_ESCAPE))
            {
                ModalRenderFadeOut(120.0f);
                parent.RemoveState();
                parent.AddState(new GameStateControlSelection(), false);
            }
            #endregion
        }

        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 0.5f);
 
        public override void ProcessVisual(float ms, float ms2)
        {
            // While another state sits on top of the stack, this one only paints the screen black.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateVenueSelection))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // The Game.black box is drawn over the logo.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font f = FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour c1 = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour c2 = new Colour(0.00f, 0.69f, 00.73f, 0.0f);

            int[] m = f.MeasureString("SELECT VENUE");

            GameStateMenu.DrawHeader("SELECT VENUE");

            OpenGL.DrawButton(20, 50, OpenGL.Width-20, OpenGL.Height-50, c1);

            for (int i = 0; i < option.Count; i++)
                option[i].Draw(index, ms);
            // A row that throws while drawing is skipped so the rest of the frame still draws.
            for (int i = 0; i < list.Count; i++)
                try
                {
                    list[i].Draw();
                }
                catch (Exception)
                {
                    Console.Write("");
                }

            int[] mm = f.MeasureString("P");
            int zz = (OpenGL.Height - 58 - 50) / (mm[1] + 10);
            // Built once, from the full pitch count and the visible row count zz; Update returns a
            // new start value, or -1 when the bar did not move.
            if (bar == null)
                bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, PitchDescriptionManager.Instance.PitchList.Keys.Count,0,zz);

            int n = bar.Update();
            if (n != -1)
            {
                start = n;
                CreateMenu();
            }

            this.bar.Draw();


            // A change of hovered row restarts the hover timer, so the tooltip needs one second on
            // the same row.
            if (lidx != lastIdx)
            {
                lastIdx = lidx;
                hoverStart = DateTime.Now;
            }

            // The tooltip appears at once while the right button is held, or after more than one
            // second of hovering.
            if(lidx!=-1)
                if (SDL.RightButton || DateTime.Now.Subtract(hoverStart).TotalSeconds > 1)
                {
                    // maxwidth is the widest value text, used to size the tooltip beside a fixed
                    // 100 px label column.
                    int maxwidth = f.MeasureString(outfieldLabels[Math.Min(outfieldLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Friction - 0.9f) * 30))] ?? "")[0];
                    maxwidth = Math.Max(maxwidth, f.MeasureString((int)(PitchDescriptionManager.Instance.List[listV[lidx]].OBW / 2) + "m")[0]);
                    maxwidth = Math.Max(maxwidth, f.MeasureString((int)(PitchDescriptionManager.Instance.List[listV[lidx]].OBH / 2) + "m")[0]);
                    maxwidth = Math.Max(maxwidth, f.MeasureString(levelLabels[Math.Min(levelLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Swing)/0.375f))] ?? "")[0]);
                    maxwidth = Math.Max(maxwidth, f.MeasureString(levelLabels[Math.Min(levelLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Seam)/0.375f))] ?? "")[0]);
                    maxwidth = Math.Max(maxwidth, f.MeasureString(levelLabels[Math.Min(levelLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Spin)/0.375f))] ?? "")[0]);
                    maxwidth = Math.Max(maxwidth, f.MeasureString(outfieldLabels[Math.Min(outfieldLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Friction - 0.9f) * 30))] ?? "")[0]);
                    int x = SDL.MouseX + 30;
                    int y=SDL.MouseY;

                    int x1 = x + maxwidth + 10 + 100;
                    // m was measured from "SELECT VENUE", so its height sets the line spacing;
                    // when the box would pass the bottom edge, both y and y1 move up by the
                    // overflow.
                    int y1 = y + m[1] * 5+30;

                    if (y1 > OpenGL.Height)
                    {
                        y -= (y1 - OpenGL.Height);
                        y1 -= (y1 - OpenGL.Height);
                    }

                    GameStateMenu.DrawButton5(x, y, x1, y1, disable);

                    DrawOutline(x + 5, y + m[1] + 5, string.Format("WIDTH"), Colour.Yellow, f);
                    DrawOutline(x + 5, y + m[1] * 2 + 5, string.Format("HEIGHT"), Colour.Yellow, f);
                    DrawOutline(x + 5, y + m[1] * 3 + 5, string.Format("SWING"), Colour.Yellow, f);
                    DrawOutline(x + 5, y + m[1] * 4 + 5, string.Format("SEAM"), Colour.Yellow, f);
                    DrawOutline(x + 5, y + m[1] * 5 + 5, string.Format("SPIN"), Colour.Yellow, f);
                    DrawOutline(x + 5, y + m[1] * 6 + 5, string.Format("OUTFIELD"), Colour.Yellow, f);

                    // Width and height are shown as OBW/2 and OBH/2 with a metre suffix, truncated
                    // to whole numbers.
                    DrawOutline(x + 5+100, y + m[1] + 5, "" + ((int)(PitchDescriptionManager.Instance.List[listV[lidx]].OBW/2))+"m", Colour.White, f);
                    DrawOutline(x + 5+100, y + m[1] * 2 + 5, "" + ((int)(PitchDescriptionManager.Instance.List[listV[lidx]].OBH/2))+"m", Colour.White, f);
                    // Index is (Swing-0.8)*(9/0.41), capped at 8; Swing 1.0 gives 0.2*21.95 =
                    // 4.39, so 4, "AVERAGE".
                    DrawOutline(x + 5+100, y + m[1] * 3 + 5, levelLabels[Math.Min(levelLabels.Length-1,(int)((PitchDescriptionManager.Instance.List[listV[lidx]].Swing - 0.8f)*(levelLabels.Length / 0.41f)))] ?? "", Colour.White, f);
                    DrawOutline(x + 5+100, y + m[1] * 4 + 5, levelLabels[Math.Min(levelLabels.Length-1, (int)((PitchDescriptionManager.Instance.List[listV[lidx]].Seam - 0.8f)*(levelLabels.Length / 0.41f)))] ?? "", Colour.White, f);
                    DrawOutline(x + 5+100, y + m[1] * 5 + 5, levelLabels[Math.Min(levelLabels.Length-1, (int)((PitchDescriptionManager.Instance.List[listV[lidx]].Spin - 0.8f)*(levelLabels.Length / 0.41f)))] ?? "", Colour.White, f);
                    // Index is (Friction-0.9)*30, capped at 2; Friction 0.95 gives 1.5, so 1,
                    // "MODERATE".
                    DrawOutline(x + 5+100, y + m[1] * 6 + 5, outfieldLabels[Math.Min(outfieldLabels.Length-1, (int)((PitchDescriptionManager.Instance.List[listV[lidx]].Friction - 0.9f) * 30))] ?? "", Colour.White, f);

                }

            // The cursor is drawn last so it sits above the menu and the tooltip.
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The fade-in runs only on the first drawn frame.
            if(faded)
            {
                faded=false;
                ModalRenderFadeIn(120.0f);
            }
        }
    }
}
