/*
 * Builds and runs the quick-match setup screen: a column of menu rows for match format, team type
 * and simulation on/off, plus return and OK buttons. CreateMenu rebuilds the whole option list
 * from the current mode, type and simulate fields, so every handler that changes one of them calls
 * it again to refresh the labels. ProcessInput maps the hovered option's Index to an action. OK
 * reloads team and player data and sets the parent's match flags. It then drives the format, time,
 * team, control, lineup, umpire and venue selection states without showing them, and replaces the
 * state stack with the toss. ProcessVisual draws the rows and plays the slide-in animation
 * whenever animate is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resources.Fonts;
using Utility.Graphics;
using Cricket.Main.GameObject;
using Utility.Input;
using Resources.Sprites;
using Tao.OpenGl;

namespace Cricket.Main
{
    class GameStateQuickMatch : GameStateMenu
    {
        /// <summary>
        /// Rebuilt from scratch by each CreateMenu call; hit testing walks it in order, so the
        /// first hovered entry wins.
        /// </summary>
        List<MenuOption> option;
        List<MenuSlider> slider;  

        /// <summary>
        /// Used through its integer value as an index into GameInstance.GAME_MODE_ID, VALID_MODE_ID
        /// and REGISTERED_MODE; changed only by the Index 7 and 8 arrow handlers.
        /// </summary>
        GameInstance.GameMode mode = GameInstance.GameMode.OneDay;
        /// <summary>
        /// Cycled by the Index 14 and 15 arrows, with IPL stepped over in both directions.
        /// </summary>
        Team.TeamType type = Team.TeamType.International;

        int games = 1;
        int teams = TeamManager.Instance.TeamList.Count;
        int pools = 1;
        /// <summary>
        /// Toggled between 0 and 1 by the Index 18 and 19 handlers; stepping past either end wraps
        /// to the other value.
        /// </summary>
        int time = 0;

        /// <summary>
        /// When true, OK sets up a quick simulation with every team under CPU control; when false
        /// it clears those settings.
        /// </summary>
        bool simulate = false;
        /// <summary>
        /// Starts true so the first ProcessVisual plays AnimateIn; ProcessVisual clears it, and
        /// ProcessInput sets it again after rebuilding a menu that was moved off screen.
        /// </summary>
        bool animate = true;

        /// <summary>
        /// Distinct upper-cased pitch locations; filled only on the first CreateMenu call, because
        /// later calls find the list non-empty.
        /// </summary>
        List<String> destinations = new List<string>();

        public GameStateQuickMatch()
        {
            // ao marks the first ProcessInput call, which builds the menu and loads the data
            // files.
            ao = true;
        }

        public void CreateMenu()
        {
            option = new List<MenuOption>();
            slider = new List<MenuSlider>();

            if (destinations.Count == 0)
            {
                foreach (PitchDescription pd in PitchDescriptionManager.Instance.List.Values)
                {
                    String country = pd.Location.ToUpper();

                    // The comparison is made after ToUpper, so locations "India" and "INDIA" give
                    // a single entry.
                    if (!destinations.Contains(country))
                    {
                        destinations.Add(country);
                    }
                }
            }

            // height is the distance of the current row's top edge above the screen centre; each
            // row subtracts 35 (30 tall plus a 5 pixel gap), giving tops at centre-85, -50, -15,
            // +20 and +55 for return, format, teams, simulation and OK.
            int height = 85;
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 115, OpenGL.Height / 2 - height + 30, "RETURN", 1));

            height -= 35;
            #region Mode
            String text = "FORMAT";
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 5, OpenGL.Height / 2 - height + 30, text, 0, true));
            // The value cell (Index 1000) shows the mode name; no case in ProcessInput handles
            // 1000, so clicking it does nothing.
            option.Add(new MenuOption(OpenGL.Width / 2 + 0, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 115, OpenGL.Height / 2 - height + 30, GameInstance.GAME_MODE_ID[(int)mode].ToUpper(), 1000, false));

            // The arrows sit 5 pixels outside the 230 pixel wide row; Index 7 steps the mode down
            // and 8 steps it up.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 120, OpenGL.Height / 2 - height + 30, 7, false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 145, OpenGL.Height / 2 - height + 30, 8, false, "gui", "gui", "next"));
            #endregion

            height -= 35;
            #region Team Type
            text = "TEAMS";
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 5, OpenGL.Height / 2 - height + 30, text, 3, true));
            option.Add(new MenuOption(OpenGL.Width / 2 + 0, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 115, OpenGL.Height / 2 - height + 30, GameInstance.TEAM_TYPE_ID[(int)type].ToUpper(), 3000, false));

            // Both team-type arrows receive !GameInstance.IsRegistered as their flag.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 120, OpenGL.Height / 2 - height + 30, 14, !GameInstance.IsRegistered, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 145, OpenGL.Height / 2 - height + 30, 15, !GameInstance.IsRegistered, "gui", "gui", "next"));
            #endregion
            
            height -= 35;
            #region Sim
            // The prev arrow's flag is true while simulation is off, the next arrow's while it is
            // on; Index 20 and 21 both just toggle simulate.
            option.Add(new MenuOptionImage(OpenGL.Width / 2 - 145, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 120, OpenGL.Height / 2 - height + 30, 20, simulate == false, "gui", "gui", "prev"));
            option.Add(new MenuOptionImage(OpenGL.Width / 2 + 120, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 145, OpenGL.Height / 2 - height + 30, 21, simulate == true, "gui", "gui", "next"));

            option.Add(new MenuOption(OpenGL.Width / 2 - 115, OpenGL.Height / 2 - height, OpenGL.Width / 2 - 5, OpenGL.Height / 2 - height + 30, "SIMULATION", 100, true));
            // Index 10000 has no handler; only the label (100) and the arrows toggle simulation.
            option.Add(new MenuOption(OpenGL.Width / 2 + 0, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 115, OpenGL.Height / 2 - height + 30, (simulate == false ? "OFF" : "ON"), 10000));
            #endregion

            height -= 35;

            #region OK
            // OK is Index 2; its flag is true unless the game is registered or REGISTERED_MODE is
            // set for the current mode.
            option.Add(new MenuOption(OpenGL.Width / 2 - 115, OpenGL.Height / 2 - height, OpenGL.Width / 2 + 115, OpenGL.Height / 2 - height + 30, "OK", 2, !(GameInstance.IsRegistered || GameInstance.REGISTERED_MODE[(int)mode])));
            #endregion
        }

        public override void ProcessInput(float ms)
        {
            // First call only: build the layout, then load the player and team databases from the
            // data folder.
            if (ao)
            {
                CreateMenu();
                ao = false;

                PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
                TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            }

            // If the first option has been moved left of the screen after the intro animation has
            // run, the layout is rebuilt and animate is set so the next ProcessVisual slides it in
            // again.
            if (option[0].x1 < 0 && !animate)
            {
                CreateMenu();
                animate = true;
            }

            // idx holds the Index of the hovered option, not its list position, and is -1 when
            // nothing is under the cursor.
            idx = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    idx = option[i].Index;
                    break;
                }
            }

            // Key code 8 animates the rows out and goes to the mode menu; the return skips mouse
            // handling for this frame.
            if (SDL.Key(8))
            {
                GameStateMenu.AnimateOut(option, ProcessVisual);
                parent.RemoveState();
                parent.AddState(new GameStateModeMenu());

                return;
            }

            #region Mouse Input
            if (SDL.LeftButton && idx != -1)
            {
                // Spins until the button is released, so one click fires one action rather than
                // repeating every frame.
                while (SDL.LeftButton)
                    SDL.Update();

                switch (idx)
                {
                    case 1:
                        #region Return
                        GameStateMenu.AnimateOut(option, ProcessVisual);
                        parent.RemoveState();
                        parent.AddState(new GameStateMatchMenu());
                        #endregion

                        break;
                    case 7:
                        #region Mode -
                        // Down: steps once, then keeps stepping past modes whose VALID_MODE_ID
                        // entry is false; from value 0 it wraps to the last enum value, which is
                        // taken without the validity check.
                        if (mode > 0)
                        {
                            mode = (GameInstance.GameMode)(mode - 1);

                            while (!GameInstance.VALID_MODE_ID[(int)mode])
                                mode--;
                        }
                        else
                            mode = (GameInstance.GameMode)(Enum.GetValues(typeof(GameInstance.GameMode)).Length - 1);

                        CreateMenu();
                        #endregion

                        break;
                    case 8:
                        #region Mode +
                        // Up: steps and skips invalid modes the same way; at the last enum value
                        // it wraps to GameMode.Slog.
                        if (mode < (GameInstance.GameMode)(Enum.GetValues(typeof(GameInstance.GameMode)).Length - 1))
                        {
                            mode = mode + 1;

                            while (!GameInstance.VALID_MODE_ID[(int)mode])
                                mode = (GameInstance.GameMode)mode + 1;
                        }
                        else
                            mode = GameInstance.GameMode.Slog;

                        CreateMenu();
                        #endregion

                        break;
                    case 20:
                    case 21:
                        #region Simulation T/F
                        simulate = !simulate;
                        CreateMenu();
                        #endregion
                        
                        break;
                    case 14:
                        #region Team Type -
                        // The bounds treat International as the lowest and Domestic as the highest
                        // value; stepping down from International wraps to Domestic, and landing
                        // on IPL is replaced by International.
                        if (type > Team.TeamType.International)
                            type--;
                        else
                            type = Team.TeamType.Domestic;

                        if (type == Team.TeamType.IPL)
                            type = Team.TeamType.International;

                        CreateMenu();
                        #endregion
                        
                        break;
                    case 15:
                        #region Team Type +
                        if (type < Team.TeamType.Domestic)
                            type = type + 1;
                        else
                            type = Team.TeamType.International;

                        // Up: landing on IPL is replaced by Domestic, so IPL is never selected
                        // from this screen.
                        if (type == Team.TeamType.IPL)
                            type = Team.TeamType.Domestic;

                        CreateMenu();
                        #endregion
                        
                        break;
                    case 100:
                        #region Simulation T/F
                        simulate = !simulate;
                        CreateMenu();
                        #endregion
                        
                        break;
                    case 18:
                        #region Time -
                        if (time > 0)
                            time--;
                        else
                            time = 1;

                        CreateMenu();
                        #endregion
                        
                        break;
                    case 19:
                        #region Time +
                        if (time < 1)
                            time++;
                        else
                            time = 0;

                        CreateMenu();
                        #endregion
                        
                        break;
                    case 2:
                        #region OK
                        // Both databases are reloaded on every OK press, with squads cleared after
                        // the team load and reset after the player load.
                        TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
                        TeamManager.Instance.ClearSquads();
                        PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
                        TeamManager.Instance.ResetSquads();

                        // Every match-type flag on the parent is reset, so a quick match never
                        // runs as a career, tournament, series or practice session.
                        parent.IsCareer = false;
                        parent.SimulateUntilGame = false;
                        parent.SimulateFromStart = false;
                        parent.QuickSim = false;
                        parent.DomesticLeague = "";
                        parent.IsTournament = false;
                        parent.IsSeries = false;
                        parent.IsPracticing = GameInstance.PracticeMode.None;

                        if (simulate)
                        {
                            OptionsManager.Instance.QuickSimulation = true;

                            parent.UsedSim = true;
                            parent.QuickSim = true;
                            parent.QuickSimEnd = 1000;
                            // This reads the mode selected on this screen, because parent.Mode is
                            // set only later, by the format menu.
                            parent.QuickSimInn = (mode == GameInstance.GameMode.Test ? 4 : 2);
                            parent.LastSimTime = -1;
                            parent.LastSimOver = -1;
                            parent.Simulation.CreateMenu();
                            parent.SimulateFromStart = true;

                            // Keys are copied first so the loop below does not write to the
                            // collection it is enumerating.
                            List<String> keys = new List<String>();
                            foreach (String key in TeamManager.Instance.Controls.Keys)
                                keys.Add(key);

                            foreach(String key in keys)
                                TeamManager.Instance.Controls[key] = TeamManager.Control.CPU;
                        }
                        else
                        {
                            OptionsManager.Instance.QuickSimulation = false;

                            parent.UsedSim = false;
                            parent.QuickSim = false;
                            parent.QuickSimEnd = -1;
                            parent.SimulateFromStart = false;
                        }

                        // Candidate arguments for the time menu: only 0 for Test, 0 or 1
                        // otherwise; one is picked at random below.
                        List<int> count = new List<int>();

                        if (mode == GameInstance.GameMode.Test)
                        {
                            count.Add(0);
                        }
                        else
                        {
                            count.Add(0);
                            count.Add(1);
                        }

                        GameStateMenu.AnimateOut(option, ProcessVisual);

                        #region Load matches
                        // Each selection state is created, given the parent and driven directly
                        // without being pushed, so its choice is applied with no screen shown.
                        GameStateFormatMenu gsfm = new GameStateFormatMenu();
                        gsfm.Parent = Parent;
                        gsfm.Process(0, (int)mode);

                        GameStateTimeMenu gstm = new GameStateTimeMenu();
                        gstm.Parent = Parent;
                        Random rand = new Random((int)DateTime.Now.Ticks);
                        // rand.Next() is never negative, so the modulo is a valid index: always 0
                        // for Test, and 0 or 1 with about equal chance otherwise.
                        gstm.Process(0, count[rand.Next() % count.Count]);

                        GameStateTeamSelection gsts = new GameStateTeamSelection();
                        gsts.Parent = Parent;
                        gsts.Type = type;
                        // ChooseRandom runs twice on the same selector after Type restricts it to
                        // the chosen team type.
                        gsts.ChooseRandom();
                        gsts.ChooseRandom();

                        // The squads of the current batting and bowling teams are set to null
                        // before the control and lineup choices are made.
                        TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Squad = null;
                        TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Squad = null;

                        GameStateControlSelection gscs = new GameStateControlSelection();
                        gscs.ChooseRandom();

                        GameStateLineupSelection gsls = new GameStateLineupSelection(true);
                        gsls.Parent = Parent;
                        gsls.ChooseRandom();

                        GameStateUmpireSelection.GlobalAutoSelect(parent);

                        GameStateVenueSelection gsvs = new GameStateVenueSelection();
                        gsvs.Parent = Parent;
                        gsvs.ChooseRandom();
                        
                        // Everything on the state stack, including this screen, is dropped and the
                        // toss becomes the only state.
                        parent.State.Clear();

                        GameState gst = new GameStateToss();
                        gst.Parent = parent;

                        parent.State.Push(gst);
                        #endregion
                        #endregion

                        break;
                    default:
                        break;
                }

            }
            #endregion
        }

        public override void ProcessVisual(float ms, float ms2)
        {
            // White background, the centred 833x644 logo, then a full-screen Game.black box drawn
            // over it.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1, 1, 1);

            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, (OpenGL.Width / 2) - 833 / 2, (OpenGL.Height / 2) - 644 / 2, 833, 644);

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(@".\textures\font_default.png");
            Colour highlight = new Colour(13.0f / 255.0f, 80.0f / 255.0f, 98.0f / 255.0f, 0.6f);
            Colour shadow = new Colour(0, 176.0f / 255.0f, 187.0f / 255.0f, 0);

            int[] measure = font.MeasureString("QUICK MATCH");

            DrawHeader("QUICK MATCH");

            for (int i = 0; i < option.Count; i++)
            {
                // Each option gets the hovered Index so it can decide for itself whether to
                // highlight.
                option[i].Draw(idx, ms);
            }

            for (int i = 0; i < slider.Count; i++)
            {
                slider[i].Draw(-1, ms);
            }

            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // The flag is cleared before calling AnimateIn, which is handed ProcessVisual, so a
            // call back into this method does not start the animation again.
            if (animate)
            {
                animate = false;
                GameStateMenu.AnimateIn(option, ProcessVisual);
            }
        }
    }
}
