/*
 * Shows the highlights stored in one replay file as a scrollable, filterable list and starts
 * replays from it. The constructor reads every batch of the suite into a dictionary keyed by its
 * shortened comment, and CreateMenu builds the buttons and the rows that fall in the current
 * scroll window and filter. ProcessInput turns hover and clicks into a row selection, a filter or
 * scroll change, or a replay. Before a replay it stores the players' current names and pushes a
 * GameStateReplay onto the Parent's state stack; VIEW also loads one batch's recorded movement
 * into the Parent's players, ball and stumps first. RETURN writes the saved names back and removes
 * this state.
 */
using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;

using Utility.Input;
using Utility.Graphics;

using Resources.Sprites;
using Resources.Fonts;

using Tao.OpenGl;

namespace Cricket.Main
{
    class GameStateHighlight : GameStateMenu
    {
        /// <summary>
        /// Maps each shortened, unique comment shown in the list to its batch; both the rows and
        /// the VIEW lookup go through these keys.
        /// </summary>
        private Dictionary<string, ReplayBatch> comments;
        /// <summary>
        /// Looked up with the parsed selected index to find a replay file path in ProcessErase and
        /// ProcessLoad.
        /// </summary>
        private Dictionary<int, string> names;

        /// <summary>
        /// Rebuilt on every CreateMenu call; each button carries the Index that the switch in
        /// ProcessInput acts on.
        /// </summary>
        private List<MenuOption> option;
        /// <summary>
        /// Holds only the rows on screen; a row's position here plus start gives its index in the
        /// filtered key list.
        /// </summary>
        private List<MenuList> list;

        /// <summary>
        /// Index, in the filtered key list, of the first visible row; moved by the up and down
        /// buttons and by the track bar.
        /// </summary>
        private int start;
        /// <summary>
        /// Position in list of the row under the mouse, or -1 when there is none.
        /// </summary>
        private int lidx;

        /// <summary>
        /// While non-zero, hover and clicks are ignored and a message is drawn for code 1; the next
        /// left click sets it back to zero.
        /// </summary>
        private int error;

        /// <summary>
        /// Created on the first ProcessVisual call, so it is null until the screen has been drawn
        /// once.
        /// </summary>
        private MenuTrackBar bar;

        /// <summary>
        /// Filter: 0 shows every batch, and 1 to 4 show only batches whose Type cast to int equals
        /// Mode - 1. For example, Mode 3 (WICKETS) keeps batches with Type value 2.
        /// </summary>
        public int Mode;
        /// <summary>
        /// Kept after the constructor closes it, because VIEW reads its Mode, Location and Umpire
        /// names and VIEW ALL passes it to the replay state.
        /// </summary>
        public ReplaySuite suite;

        /// <summary>
        /// When true, viewing a highlight first rebuilds teams, time, pitch, field and a new game
        /// from the recorded data.
        /// </summary>
        private bool recreate;

        /// <summary>
        /// Names held from before the first replay so that RETURN can put them back; while fielder
        /// is null, nothing has been saved yet.
        /// </summary>
        private string[] fielder;
        private string[] batsman;
        private string bowler;
        private string keeper;
        private string team1;
        private string team2;

        /// <summary>
        /// Deletes the selected replay file and the .idx file stored with it, then rebuilds the
        /// menu.
        /// </summary>
        public void ProcessErase()
        {
            // Any failure is swallowed so that the menu is still rebuilt. This includes a selected
            // value of -1 with no matching entry in names.
            try
            {
                System.IO.File.Delete(names[int.Parse(selected)]);
                System.IO.File.Delete(names[int.Parse(selected)].Replace(".rep", ".idx"));
            }
            catch (Exception)
            {
            }
            // comments is cleared to an empty dictionary before the rebuild, which CreateMenu reads
            // through comments.Keys.
            comments = new Dictionary<string, ReplayBatch>();
            CreateMenu();
        }

        public void ProcessNone() { }
        public void ProcessLoad()
        {
            string filename = names[int.Parse(selected)];
        }

        /// <summary>
        /// Applies the same Mode filter as CreateMenu, in the same dictionary enumeration order, so
        /// the index in selected finds the same key that its row showed.
        /// </summary>
        public List<string> GetKeys()
        {
            List<string> keys = new List<string>();
            foreach (string s in comments.Keys)
                if ((int)comments[s].Type == (Mode - 1) || Mode == 0)
                    keys.Add(s);
            return keys;
        }

        /// <summary>
        /// Rebuilds every button and visible row from comments, Mode, start and selected. It is
        /// called after any of these change, because the selected row and the highlighted filter
        /// are fixed when each button or row is built.
        /// </summary>
        public void CreateMenu()
        {
            option = new List<MenuOption>();

            // Up arrow (index 0) and down arrow (index 1) sit at the right edge, just above and
            // below the area the track bar covers.
            option.Add(new MenuOptionImage(
                OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85,//start
                0, false, "gui", "gui", "up"));
            option.Add(new MenuOptionImage(
               OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55,
               1, false, "gui", "gui", "down"));

            list = new List<MenuList>();

            int i = 0;
            int c = 0;

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int[] dim = font.MeasureString("P");
            // Counts the rows that fit between the top margin of 58 and the bottom margin of 50,
            // each one glyph height plus 10 pixels tall. For a window 768 pixels high and a
            // 20-pixel glyph, (768 - 108) / 30 = 22 rows.
            int entries = (OpenGL.Height - 58 - 50) / (dim[1] + 10);

            List<string> keys = new List<string>();
            foreach (string s in comments.Keys)
                if ((int)comments[s].Type == (Mode - 1) || Mode==0)
                    keys.Add(s);

            // i counts every filtered key and c counts only the keys drawn. Keys outside [start,
            // start + entries) are skipped but still advance i. For example, with start 5, the key
            // at i = 5 is drawn as c = 0 with its top at y = 58.
            foreach (string s in keys)
            {
                if (i >= start && i < start + entries)
                {
                    int[] measure = font.MeasureString(s);
                    // Each row is one glyph height plus 10 pixels tall, and its bottom stops 2
                    // pixels short of the next row's top to leave a gap.
                    MenuList row = new MenuList(
                        35,
                        58 + (c * (dim[1] + 10)),
                        OpenGL.Width - 60,
                        58 + ((c + 1) * (dim[1] + 10)) - 2,
                        s,
                        c
                        );
                    row.Center = false;
                    // selected holds the index of the clicked row in the whole filtered list, the
                    // same numbering as i.
                    if (i == int.Parse(selected))
                        row.Selected = true;
                    list.Add(row);

                    c++;
                }
                i++;
            }
            // Eight buttons, each 100 pixels wide, are placed along the bottom edge at 105-pixel
            // steps, starting 365 pixels left of the centre. The last argument is Mode == n for
            // the five filter buttons, so only the current filter gets true. VIEW gets true when
            // no row is selected, and VIEW ALL gets true when no rows are shown.
            int x = ((OpenGL.Width / 2) - (365));
            option.Add(new MenuOption(
                    x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                    "ALL", 3, Mode == 0));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "4's", 5, Mode == 1));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "6's", 6, Mode == 2));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "WICKETS", 7, Mode == 3));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "EVENTS", 8, Mode == 4));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "VIEW", 10, (string.IsNullOrEmpty(selected) || selected == "-1")));
            x += 105;
            option.Add(new MenuOption(
               x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
               "VIEW ALL", 11, list.Count == 0));
            x += 105;
            option.Add(new MenuOption(
                x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1,
                "RETURN", 4, false));
            
        }

        /// <summary>
        /// Held as text: "-1" means no selection; any other value is the index of the chosen key in
        /// GetKeys().
        /// </summary>
        private string selected = "-1";
        /// <summary>
        /// Half-transparent black laid over the whole screen behind the error message.
        /// </summary>
        private Colour black = new Colour(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// Triggers a single fade-in on the first draw after the state is created.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// create is stored as recreate. Each batch is loaded by setting Marker before calling
        /// Load, and the suite is closed once all batches are read.
        /// </summary>
        public GameStateHighlight(string file, bool create = true)
        {
            this.recreate = create;
            selected = "-1";
            suite = ReplaySuite.Open(file);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            comments = new Dictionary<string, ReplayBatch>();
            for (int i = 0; i < suite.Batches; i++)
            {
                suite.Marker = i;
                ReplayBatch rb = suite.Load();
                // With a window 1024 pixels wide, the shortened comment may be up to 1024 - 150 =
                // 874 pixels wide.
                int maxWidth = OpenGL.Width - 120 - 30;
                string shortComment = "";
                // The comment is cut one character at a time until its measured width reaches
                // maxWidth, then the last character is dropped so the text stays within the
                // available width.
                for (int t = 0; t < rb.Comment.Length; t++)
                {
                    shortComment += rb.Comment[t];
                    if (font.MeasureString(shortComment)[0] >= maxWidth)
                    {
                        shortComment = shortComment.Substring(0, shortComment.Length - 1);
                        break;
                    }
                }
                // "..." is always appended, even when the whole comment fits. The shortened text
                // becomes the dictionary key, so spaces are appended until it is unique.
                shortComment += "...";
                // For example, two batches that both shorten to "Great six" become the keys "Great
                // six..." and "Great six... ".
                while (comments.ContainsKey(shortComment))
                    shortComment += " ";
                comments.Add(shortComment, rb);
            }
            
            suite.Close(false);

            CreateMenu();
        }

        /// <summary>
        /// Runs every frame. It records what the mouse is over, then acts on at most one click,
        /// checking rows before buttons.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (error == 0)
            {
                // aq is also passed to each button's Draw in ProcessVisual, so the hover found
                // here is what gets shown.
                aq = -1;
                for (int i = 0; i < option.Count; i++)
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        aq = option[i].Index;
                        break;
                    }

                lidx = -1;
                for (int i = 0; i < list.Count; i++)
                    if (list[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        lidx = i;
                        break;
                    }
            }
            // A row click needs only the left button to be down, while a button click also needs
            // SDL.MouseClicked.
            if (SDL.LeftButton &&((lidx != -1) && error==0))
            {
                // Polls until the button is released, so one press acts once and is not seen again
                // on the next frame.
                while (SDL.LeftButton)
                    SDL.Update();
                string text = list[lidx].Text;
                // A second click on the selected row clears the selection. A click on another row
                // selects it, and CreateMenu then rebuilds every row from selected, so the old row
                // loses its mark.
                list[lidx].Selected = !list[lidx].Selected;
                if (list[lidx].Selected)
                    selected = "" + (start + lidx);
                else
                    selected = "-1";
                CreateMenu();
            }
            else if (SDL.MouseClicked && SDL.LeftButton && aq != -1 && error==0)
            {
                while (SDL.LeftButton)
                    SDL.Update();


                switch (aq)
                {
                    case 10:
                        {
                        
                            // selected must be a valid index into the current filtered keys. The
                            // filter buttons reset it to -1, so an old index is not applied to
                            // another filter's list.
                            ReplayBatch batch = comments[GetKeys()[int.Parse(selected)]];
                        
                            // The match mode is set before the pitch is generated and the field is
                            // built, because both take Parent.Mode. NewGame runs last, on the new
                            // pitch.
                            if (this.recreate)
                            {
                                TeamManager.Instance.BattingTeam = batch.BattingTeam;
                                TeamManager.Instance.BowlingTeam = batch.BowlingTeam;

                                TimeManager.Instance.Time = batch.Time;

                                Parent.Mode = suite.Mode;
                                Parent.PitchDescription = PitchDescriptionManager.Instance.PitchList[suite.Location];
                                Parent.PitchDescription.GeneratePitch(Game.APPFOLDER + "\\textures\\pitch.png", false, false, false, Parent.Mode);
                                Parent.PitchDescription.GenerateWeather(Parent.PitchDescription);

                                Pitch.Instance.Description = Parent.PitchDescription;
                                Field.Instance.Generate(Parent.PitchDescription, false, Parent.Mode);
                                Parent.NewGame();
                            }

                            // Team names are captured after any recreation, on the first replay
                            // only, so that RETURN restores these values, not the ones loaded from
                            // a batch below.
                            bool save = fielder == null;
                            if (save)
                            {
                                team1 = TeamManager.Instance.BattingTeam;
                                team2 = TeamManager.Instance.BowlingTeam;
                            }

                            TeamManager.Instance.BattingTeam = batch.BattingTeam;
                            TeamManager.Instance.BowlingTeam = batch.BowlingTeam;

                            // Each recorded list is added item by item to a new List, so the
                            // Parent's list objects stay separate from the batch's list objects.
                            Parent.Offset = new List<Utility.Maths.Vector2D>();
                            for (int i = 0; i < batch.Camera.Count; i++)
                                Parent.Offset.Add(batch.Camera[i]);

                            Parent.WaitTimes = new List<float>();
                            for (int i = 0; i < batch.WaitTimes.Count; i++)
                                Parent.WaitTimes.Add(batch.WaitTimes[i]);
                        
                            // Umpire names come from the suite, while player names come from the
                            // batch.
                            for (int i = 0; i < 2; i++)
                            {
                                Parent.Umpires[i].Name = suite.Umpire[i];
                                Parent.Umpires[i].Role = Player.PlayerRole.Umpire;
                                Parent.Umpires[i].Replay = new List<GameObjectReplay>();
                                for (int j = 0; j < batch.Umpire[i].Count; j++)
                                    Parent.Umpires[i].Replay.Add(batch.Umpire[i][j]);
                            }

                            // Each player's current name is saved, on the first replay only, before
                            // being overwritten with the recorded name. RETURN writes these saved
                            // names back, which is how the original names come back after the replay.
                            if (save)
                                fielder = new string[Parent.Fielders];
                            for (int i = 0; i < Parent.Fielders; i++)
                            {
                                if (save)
                                    fielder[i] = Parent.Fielder[i].Name;
                                Parent.Fielder[i].Name = batch.FielderName[i];
                                Parent.Fielder[i].Role = Player.PlayerRole.Fielder;
                                Parent.Fielder[i].Replay = new List<GameObjectReplay>();
                                for (int j = 0; j < batch.Fielder[i].Count; j++)
                                    Parent.Fielder[i].Replay.Add(batch.Fielder[i][j]);
                            }
                            if (save)
                                batsman = new string[2];
                            for (int s = 0; s < 2; s++)
                            {
                                if (save)
                                    batsman[s] = Parent.Batsman[s].Name;
                                Parent.Batsman[s].Name = batch.BatsmanName[s];
                                Parent.Batsman[s].Role = Player.PlayerRole.Batsman;
                                Parent.Batsman[s].Replay = new List<GameObjectReplay>();
                                for (int j = 0; j < batch.Batsman[s].Count; j++)
                                    Parent.Batsman[s].Replay.Add(batch.Batsman[s][j]);
                            }
                            if (save)
                                bowler = Parent.Bowler.Name;
                            PlayerDescriptionManager.Instance.ActiveBowler = batch.BowlerName;
                            Parent.Bowler.Name = batch.BowlerName;
                            Parent.Bowler.Role = Player.PlayerRole.Bowler;
                            Parent.Bowler.Replay = new List<GameObjectReplay>();
                            for (int i = 0; i < batch.Bowler.Count; i++)
                                Parent.Bowler.Replay.Add(batch.Bowler[i]);

                            if (save)
                                keeper = Parent.WicketKeeper.Name;
                            Parent.WicketKeeper.Name = batch.KeeperName;
                            Parent.WicketKeeper.Role = Player.PlayerRole.Keeper;
                            Parent.WicketKeeper.Replay = new List<GameObjectReplay>();
                            for (int i = 0; i < batch.Keeper.Count; i++)
                                Parent.WicketKeeper.Replay.Add(batch.Keeper[i]);

                            Ball.Instance.Replay = new List<GameObjectReplay>();
                            for (int i = 0; i < batch.Ball.Count; i++)
                                Ball.Instance.Replay.Add(batch.Ball[i]);

                            for (int s = 0; s < 2; s++)
                            {
                                Parent.Stumps[s].Replay = new List<GameObjectReplay>();
                                for (int j = 0; j < batch.Stump[s].Count; j++)
                                    Parent.Stumps[s].Replay.Add(batch.Stump[s][j]);
                            }

                            // The replay state is given this state's Parent rather than one of its
                            // own, so it drives the same players whose Replay lists were just
                            // filled.
                            GameStateReplay replay = new GameStateReplay();
                            //Using the parents reference !
                            replay.Parent = this.Parent;
                            Parent.State.Push(replay);
                            Field.Instance.SetInstance(this.Parent);
                            // Returning here skips the Backspace check for this frame.
                            return;
                        }
                    case 11:
                        {

                            // VIEW ALL plays every batch in dictionary order and ignores the
                            // current filter. Batch data and names are handed over unchanged; only
                            // the current names are saved for RETURN, on the first replay only.
                            List<ReplayBatch> batches = new List<ReplayBatch>();
                            foreach (string s in comments.Keys)
                            {
                                batches.Add(comments[s]);
                            }
                            if (this.recreate)
                            {
                                // The first batch decides teams and time for the whole sequence.
                                // This indexes batches[0], so it needs at least one recorded
                                // highlight.
                                TeamManager.Instance.BattingTeam = batches[0].BattingTeam;
                                TeamManager.Instance.BowlingTeam = batches[0].BowlingTeam;

                                TimeManager.Instance.Time = batches[0].Time;
                                // As in VIEW, the match mode is set before the pitch and field
                                // are generated.
                                Parent.Mode = suite.Mode;
    
                                Parent.PitchDescription = PitchDescriptionManager.Instance.PitchList[suite.Location];
                                Parent.PitchDescription.GeneratePitch(Game.APPFOLDER + "\\textures\\pitch.png", false, false, false, Parent.Mode);
                                Parent.PitchDescription.GenerateWeather(Parent.PitchDescription);

                                Pitch.Instance.Description = Parent.PitchDescription;
                                Field.Instance.Generate(Parent.PitchDescription, false, Parent.Mode);
                                Parent.NewGame();
                            }

                            // Saves the teams and all player names, but only if no earlier replay
                            // has saved them.
                            if (fielder == null)
                            {
                                team1 = TeamManager.Instance.BattingTeam;
                                team2 = TeamManager.Instance.BowlingTeam;

                                fielder = new string[Parent.Fielders];
                                for (int i = 0; i < Parent.Fielders; i++)
                                {
                                    fielder[i] = Parent.Fielder[i].Name;
                                }
                                batsman = new string[2];
                                for (int s = 0; s < 2; s++)
                                {
                                    batsman[s] = Parent.Batsman[s].Name;
                                }
                                bowler = Parent.Bowler.Name;
                                keeper = Parent.WicketKeeper.Name;
                            }
                            // Unlike VIEW, this does not fill the players' Replay lists here; the
                            // whole batch list goes to the replay state together with the suite.
                            GameStateReplay replay = new GameStateReplay(batches, this.suite);
                            //Using the parents reference !
                            replay.Parent = this.Parent;
                            Parent.State.Push(replay);
                            Field.Instance.SetInstance(this.Parent);
                            return;

                        }
                    // Each filter button clears the selection, because the old index belongs to
                    // the previous filtered list, sets Mode and rebuilds. start is left unchanged.
                    case 3:
                        {
                            selected = "-1";
                            Mode = 0;
                            CreateMenu();

                            return;
                        }

                    case 5:
                        {
                            selected = "-1";
                            Mode = 1;
                            CreateMenu();

                            return;
                        }
                    case 6:
                        {
                            selected = "-1";
                            Mode = 2;
                            CreateMenu();

                            return;
                        }
                    case 7:
                        {
                            selected = "-1";
                            Mode = 3;
                            CreateMenu();

                            return;
                        }
                    case 8:
                        {
                            selected = "-1";
                            Mode = 4;
                            CreateMenu();

                            return;
                        }
                    case 0:
                        {
                            // Scrolls up one row and keeps the track bar in step.
                            if (start > 0)
                            {
                                start--;
                                bar.SetValue(start);
                                CreateMenu();
                            }

                            break;
                        }
                    case 1:
                        {

                            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int[] dim = font.MeasureString("P");
                            int entries = (OpenGL.Height - 58 - 50) / (dim[1] + 10);

                            // Scrolling down stops once start + entries reaches the key count.
                            // With 30 keys and 22 rows, start goes up to at most 8.
                            if (start + entries < comments.Count)
                            {
                                start++;
                                bar.SetValue(start);
                                CreateMenu();
                            }

                            break;
                        }

                    case 4:
                        {
                            // Restores the saved team names. The bowler, keeper, batsmen and
                            // fielders get their names back only when those names were saved; the
                            // loop over fielders is bounded by the saved array's length.
                            TeamManager.Instance.BattingTeam = team1;
                            TeamManager.Instance.BowlingTeam = team2;

                            if (bowler != null)
                                Parent.Bowler.Name = bowler;
                            if (keeper != null)
                                Parent.WicketKeeper.Name = keeper;
                            if (Parent.Batsman != null && batsman != null)
                                for (int i = 0; i < 2; i++)
                                {
                                    if (Parent.Batsman[i] != null)
                                        Parent.Batsman[i].Name = batsman[i];
                                }
                            if (Parent.Fielder != null && fielder != null)
                                for (int i = 0; i < fielder.Length; i++)
                                {
                                    if (Parent.Fielder[i] != null)
                                        Parent.Fielder[i].Name = fielder[i];
                                }
                    


                            // Fades out, then removes this state from the Parent.
                            ModalRenderFadeOut(120f);
                            this.Parent.RemoveState();
                            return;
                        }

                    default:
                        break;

                }
            }
            else
                if (SDL.LeftButton && error!=0)
                {
                    // Any left click dismisses the error: the code waits for release, then clears
                    // error so input is handled again on the next frame.
                    while (SDL.LeftButton)
                        SDL.Update();
                    error = 0;
                }
            // Backspace leaves through the same fade and RemoveState as RETURN, but does not write
            // the saved names back.
            if (SDL.Key(Tao.Sdl.Sdl.SDLK_BACKSPACE))
            {
                ModalRenderFadeOut(120f);
                this.Parent.RemoveState();
            }
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state, such as a pushed replay, is on top of the stack, this only
            // blacks out the screen.
            if (Parent.State.Count > 0 && Parent.State.Peek().GetType() != typeof(GameStateHighlight))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black,Colour.Black);

                return;
            }

            // Draw order: a white background, the logo centred at 833 by 644 pixels, then
            // Game.black laid over both, and then the header and panel.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height,
                Colour.White,Colour.White, Colour.White,Colour.White);

            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base",
                 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);


            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");



            Colour boxc = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            Colour boxc2 = new Colour(0.0f, 0.69f, 0.73f, 0f);

            int[] ln = font.MeasureString("SAVED GAMES");



            GameStateMenu.DrawHeader("SELECT A HIGHLIGHT");
            OpenGL.DrawButton(20, 50, OpenGL.Width - 20, OpenGL.Height - 50, boxc);



            for (int i = 0; i < option.Count; i++)
                option[i].Draw(aq, ms);

            for (int i = 0; i < list.Count; i++)
                list[i].Draw();

            int[] dim = font.MeasureString("P");
            int entries = (OpenGL.Height - 58 - 50) / (dim[1] + 10);
            // The track bar covers 0 up to the total key count, with a page of entries rows.
            // Update returns -1 when nothing changed; otherwise it returns the new first row.
            if (bar == null)
            {
                bar = new MenuTrackBar(
                    OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85,
                    0, comments.Keys.Count,
                    0, entries);
            }
            int result = bar.Update();
            
            if (result != -1)
            {
                start = result;
                CreateMenu();
            }
            bar.Draw();
            // The error overlay is drawn after the list and the bar, so it covers them.
            if (error != 0)
            {
                string str;
                switch (error)
                {
                    case 1:
                        {
                            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                            str = "The selected game is incompatible with this version of Cricket Heroes.";

                            ln = font.MeasureString(str);
                            OpenGL.DrawButton(
                                50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, boxc);

                            Gl.glColor3f(1f, 1f, 1f);
                            // The message is centred: x is half the window width minus half the
                            // measured text width.
                            font.DrawString(((OpenGL.Width / 2) - (ln[0] / 2)), (OpenGL.Height / 2) + (ln[1] / 2), str, 0);

                            break;
                        }
                }
            }

            // The cursor is drawn last so that it appears above everything else.
            Gl.glColor3f(1f, 1f, 1f);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor",
                0, SDL.MouseX, SDL.MouseY);
            // faded is cleared before the fade-in starts, so the fade runs only once.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120f);
            }
        }



    }
}
