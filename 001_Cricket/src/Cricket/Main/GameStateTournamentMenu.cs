/*
 * Lets the player set up a custom tournament or series, then hands the chosen settings to the
 * parent state and moves on to team selection. CreateMenu rebuilds the whole list of buttons and
 * sliders from the fields after every change, so the fields are the only state that lasts between
 * frames. ProcessInput finds the button under the mouse, maps its index to an edit of those
 * fields, and then calls CreateMenu again. The list of locations is filled on the first input
 * frame, and CreateMenu runs only after that, so ProcessVisual depends on ProcessInput having run
 * at least once. Which layout is built depends on parent.IsTournament.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

using Tao.OpenGl;

using Resources.Sprites;
using Resources.Fonts;

using Utility;
using Utility.Graphics;
using Utility.Input;



using Cricket.Main.GameObject;

namespace Cricket.Main
{
    /// <summary>
    /// The base class supplies parent, selectedIndex and DrawHeader, which are all used below.
    /// </summary>
    class GameStateTournamentMenu : GameStateMenu
    {
        /// <summary>
        /// Menu option array
        /// </summary>
        #region Base Menu Variables

        List<MenuOption> option;
        /// <summary>
        /// Slider rows are only drawn and are never hit-tested; their values change only through
        /// the arrow buttons beside them.
        /// </summary>
        List<MenuSlider> slider;
        /// <summary>
        /// Set to true in the constructor and cleared on the first ProcessInput call, which is when
        /// the locations are gathered and the first menu is built.
        /// </summary>
        bool initialise;

        #endregion

        /// <summary>
        /// Tournament Variables
        /// </summary>
        #region Game Attributes
        
        GameInstance.GameMode mode;
        /// <summary>
        /// Starts at the smaller of 6 and the number of teams, and is changed by cases 3 and 4.
        /// </summary>
        int teams;
        /// <summary>
        /// Number of pools; the menu's edits try to keep it a divisor of teams.
        /// </summary>
        int pools;
        /// <summary>
        /// Games per series; case 2 doubles this when home/away is on.
        /// </summary>
        int games = 1;
        /// <summary>
        /// Stepped by 2 in cases 31 and 32, so it runs 1, 3, 5, 7, 9.
        /// </summary>
        int bestOf = 1;
        /// <summary>
        /// This first value is replaced by the first international team when ProcessInput first
        /// runs.
        /// </summary>
        string location = TeamManager.Instance.GetTeamAt(0);
        bool homeAway = true;
        /// <summary>
        /// Index into stages, held between 0 and stages.Length - 1; the default of 1 selects "KNOCK
        /// OUT".
        /// </summary>
        int knockOut = 1;
        /// <summary>
        /// Number of teams carried out of each pool; the menu shows it against teams / pools - 1.
        /// </summary>
        int carry = 1;
        /// <summary>
        /// Toggles only between 15 and 20.
        /// </summary>
        int squad = 15;
        string[] stages = { "ROUND-ROBIN", "KNOCK OUT", "SUPER 6'S", "ELIMINATOR" };
        /// <summary>
        /// Keys of international teams, in the order the team dictionary enumerates them; filled
        /// once by ProcessInput.
        /// </summary>
        List<string> locations = new List<string>();

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        #region Constructor

        public GameStateTournamentMenu()
        {
            // No menu is built here; that waits for the first ProcessInput call.
            mode = GameInstance.GameMode.OneDay;
            // With only 4 teams loaded, teams starts at 4 rather than 6.
            teams = Math.Min(6, TeamManager.Instance.TeamList.Count);
            pools = 1;

            initialise = true;
        }

        #endregion

        /// <summary>
        /// Compares value with 2^0 through 2^15, so it accepts only 1, 2, 4, …, 32768.
        /// </summary>
        public bool IsPower2(int value)
        {
            // For example, 8 matches at i = 3 and returns true, while 6, 0, negative values and
            // 65536 fall through to false.
            for (int i = 0; i < 16; i++)
            {
                int v = (int)(Math.Pow(2, i));
                if (v == value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each row is 30 pixels tall and rows are 35 apart. The tournament layout has 12 rows
        /// spanning 415 pixels, so it starts 207 above centre; the series layout has 8 rows
        /// spanning 275 pixels, so it starts 137 above centre.
        /// </summary>
        public void CreateMenu()
        {
            // New lists are made on every call, so the buttons always show the current field
            // values.
            option = new List<MenuOption>();
            slider = new List<MenuSlider>();

            // The number on each button is the index that ProcessInput's switch acts on. Arrow
            // buttons sit 5 to 30 pixels outside each 300-pixel row.
            if (parent.IsTournament)
            {
                int h = OpenGL.Height / 2 - 207;
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "RETURN", 1, false));
                h += 35;

                // Assumes the mode's integer value is a valid index into GAME_MODE_ID.
                string gamemode = GameInstance.GAME_MODE_ID[(int)mode];
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, gamemode, 0, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 7, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 8, false, "gui", "gui", "next"));
                h += 35;

                // Team slider, with TEAMS buttons 3 and 4 beside it.
                slider.Add(new MenuSlider(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, 3, TeamManager.Instance.TeamList.Count, teams, 1, "", "TEAMS", true, false));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 3, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 4, false, "gui", "gui", "next"));
                h += 35;

                // Index 20 is used by the squad, home/away and carry labels, and no case handles
                // 20, so clicking those labels does nothing; only their arrows act.
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "SQUAD SIZE: " + squad, 20, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 100, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 101, false, "gui", "gui", "next"));
                h += 35;

                // The pools slider passes teams >> 1, half the team count rounded down, so 12
                // teams give 6.
                slider.Add(new MenuSlider(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, 1, teams >> 1, pools, 1, "", "POOLS", true, false));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 5, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 6, false, "gui", "gui", "next"));
                h += 35;

                // Math.Max(10, teams) matches the upper bound used by case 13.
                slider.Add(new MenuSlider(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, 1, Math.Max(10, teams), games, 1, "", "GAMES", true, false));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 12, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 13, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "HOME/AWAY: " + (homeAway ? "YES" : "NO"), 20, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 21, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 22, false, "gui", "gui", "next"));
                h += 35;

                // With 12 teams in 2 pools, this shows a maximum of 5.
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "CARRY/POOL: " + carry + "/" + (teams / pools - 1), 20, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 51, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 52, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "KNOCK OUT STAGE: " + stages[knockOut], 23, true));
                // Each arrow gets true for its flag when knockOut is already at that end of the
                // stages array.
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 24, knockOut == 0, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 25, knockOut == stages.Length - 1, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "FINALS GAMES: " + bestOf, 30, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 31, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 32, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "LOCATION: " + TeamManager.Instance.TeamList[location].Animation.ToUpper(), 9, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 10, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 11, false, "gui", "gui", "next"));
                h += 35;

                // OK gets the same flag as the end-stop arrows whenever teams does not divide
                // evenly into pools.
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "OK", 2, teams % pools != 0));
            }
            else
            {
                // In series mode, buttons 5 and 6 beside the games slider change games, not pools;
                // case 5 and case 6 branch on IsTournament to match.
                int h = OpenGL.Height / 2 - 137;
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "RETURN", 1, false));
                h += 35;

                string gamemode = GameInstance.GAME_MODE_ID[(int)mode];
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, gamemode, 0, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 7, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 8, false, "gui", "gui", "next"));
                h += 35;

                slider.Add(new MenuSlider(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, 3, TeamManager.Instance.TeamList.Count, teams, 1, "", "TEAMS", true, false));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 3, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 4, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "SQUAD SIZE: " + squad, 20, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 100, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 101, false, "gui", "gui", "next"));
                h += 35;

                // Series games are limited to 10, which matches the cap in case 6.
                slider.Add(new MenuSlider(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, 1, 10, games, 1, "", "GAMES", true, false));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 5, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 6, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "HOME/AWAY: " + (homeAway ? "YES" : "NO"), 20, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 21, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 22, false, "gui", "gui", "next"));
                h += 35;

                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "LOCATION: " + TeamManager.Instance.TeamList[location].Animation.ToUpper(), 9, true));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 - 180, h, OpenGL.Width / 2 - 155, h + 30, 10, false, "gui", "gui", "prev"));
                option.Add(new MenuOptionImage(OpenGL.Width / 2 + 155, h, OpenGL.Width / 2 + 180, h + 30, 11, false, "gui", "gui", "next"));
                h += 35;

                // In series mode OK always gets false for its flag.
                option.Add(new MenuOption(OpenGL.Width / 2 - 150, h, OpenGL.Width / 2 + 150, h + 30, "OK", 2, false));
            }
        }

        /// <summary>
        /// Each frame this resets the hover index, handles the e key, and then acts on at most one
        /// click.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            if (initialise)
            {
                initialise = false;

                // Runs once per instance because initialise stays false afterwards.
                foreach(string s in TeamManager.Instance.TeamList.Keys)
                {
                    if (TeamManager.Instance.TeamList[s].Type == Team.TeamType.International)
                    {
                        locations.Add(s);
                    }
                }
                // Throws if no team has the International type, since the list would be empty.
                location = locations[0];
                // Built here rather than in the constructor because location must first point into
                // locations.
                CreateMenu();
            }

            // Set to -1 so that nothing is highlighted when the mouse is over no button.
            selectedIndex = -1;

            // The first button under the cursor wins; buttons do not overlap in either layout.
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    selectedIndex = option[i].Index;
                    break;
                }
            }

            // The e key leaves the menu without applying any settings.
            if (SDL.Key(Tao.Sdl.Sdl.SDLK_e))
            {
                parent.RemoveState();
                parent.AddState(new GameStateModeMenu(), false);
                return;
            }

            if (SDL.LeftButton && selectedIndex != -1)
            {
                // Keeps polling SDL until the button is released, so holding the button down
                // triggers its action only once.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                // Every case except 1 and 2 edits a field and then rebuilds the menu.
                switch (selectedIndex)
                {
                    case 1:
                        parent.RemoveState();
                        parent.AddState(new GameStateModeMenu(), false);
                        break;
                    // Lowers teams (never below 2), then lowers pools until it divides teams and
                    // is even, or reaches 1. For example, teams 10→9 with 3 pools: 9 % 3 is 0 but
                    // 3 is odd, so pools becomes 2; 9 % 2 is not 0, so pools becomes 1.
                    case 3:
                        if(teams > 2) teams--;
                        while(pools > 1 && (teams % pools != 0 || pools % 2 != 0)) pools--;
                        // With pools at 1 this is teams - 1; for 9 teams, carry becomes 8.
                        carry = teams / pools - 1;
                        CreateMenu();
                        break;
                    // Unlike case 3, this only needs pools to divide teams. For example, teams
                    // 9→10 with 3 pools gives 2 pools, because 10 % 2 is 0.
                    case 4:
                        if (teams < TeamManager.Instance.TeamList.Count) teams++;
                        while (pools > 1 && teams % pools != 0) pools--;
                        carry = teams / pools - 1;
                        CreateMenu();
                        break;
                    // Button 5 means pools in a tournament and games in a series, because
                    // CreateMenu puts different rows at that position.
                    case 5:
                        if(parent.IsTournament)
                        {
                            if (pools > 1) pools--;
                            while (pools > 1 && teams % pools != 0) pools--;
                        }
                        else
                        {
                            if (games > 1) games--;
                        }
                        CreateMenu();
                        break;
                    // Buttons 100 and 101 both switch between 15 and 20, so either arrow toggles
                    // the squad size.
                    case 100:
                        if (squad == 15) squad = 20;
                        else squad = 15;
                        CreateMenu();
                        break;
                    case 101:
                        if (squad == 20) squad = 15;
                        else squad = 20;
                        CreateMenu();
                        break;
                    // Buttons 12 and 13 exist only in the tournament layout; the upper bound
                    // matches the games slider there.
                    case 12:
                        if (games > 1) games--;
                        CreateMenu();
                        break;
                    case 13:
                        if (games < Math.Max(10, teams)) games++;
                        CreateMenu();
                        break;
                    // In a tournament this finds the next pool count above the current one that
                    // divides teams and stays below teams - 1. If none exists, the old value is
                    // restored.
                    case 6:
                        if (parent.IsTournament)
                        {
                            int orig = pools;

                            // For example, 12 teams and 2 pools: pools goes to 3, 12 % 3 is 0, so
                            // it stays at 3.
                            if (pools < teams - 1) pools++;

                            while(pools < teams && pools < teams - 1 && teams % pools != 0) pools++;

                            // For example, 7 teams and 1 pool: pools climbs from 2 to 6, 7 % 6 is
                            // not 0, so it falls back to 1.
                            if (teams % pools != 0 || pools >= teams)
                                pools = orig;
                        }
                        else
                        {
                            if (games < 10) games++;
                        }
                        // Carry is reset to its maximum for the new pool size.
                        carry = teams / pools - 1;
                        CreateMenu();
                        break;
                    case 7:
                        // Steps down, skipping modes whose VALID_MODE_ID entry is false. From 0 it
                        // wraps to the last enum value without checking VALID_MODE_ID.
                        if ((int)mode > 0)
                        {
                            mode = (GameInstance.GameMode)((int)(mode) - 1);
                            while (!GameInstance.VALID_MODE_ID[(int)mode])
                            {
                                mode = (GameInstance.GameMode)((int)(mode) - 1);
                            }
                        }
                        else
                        {
                            mode = (GameInstance.GameMode)((int)(Enum.GetValues(typeof(GameInstance.GameMode)).Length - 1));
                        }
                        carry = teams / pools - 1;
                        CreateMenu();
                        break;
                    case 21:
                        homeAway = !homeAway;
                        CreateMenu();
                        break;
                    // Lower bound 1, upper bound teams / pools - 1; with 12 teams in 3 pools,
                    // carry can range from 1 to 3.
                    case 51:
                        if (carry > 1) carry--;
                        CreateMenu();
                        break;
                    case 52:
                        if (carry < teams / pools - 1) carry++;
                        CreateMenu();
                        break;
                    // Cases 24 and 25 clamp knockOut to the ends of stages and do not wrap.
                    case 24:
                        if (knockOut > 0) knockOut--;
                        CreateMenu();
                        break;
                    case 25:
                        if (knockOut < stages.Length - 1) knockOut++;
                        CreateMenu();
                        break;
                    // Steps by 2, so from 1 the next values are 3, 5, 7 and then 9, where case 32
                    // stops.
                    case 31:
                        if (bestOf > 1) bestOf -= 2;
                        CreateMenu();
                        break;
                    case 32:
                        if (bestOf < 9) bestOf += 2;
                        CreateMenu();
                        break;
                    // Buttons 21 and 22 both flip homeAway.
                    case 22:
                        homeAway = !homeAway;
                        CreateMenu();
                        break;
                    // Steps up, skipping modes whose VALID_MODE_ID entry is false. From the last
                    // enum value it wraps to Slog.
                    case 8:
                        if ((int)mode < Enum.GetValues(typeof(GameInstance.GameMode)).Length - 1)
                        {
                            mode = (GameInstance.GameMode)((int)(mode) + 1);
                            while (!GameInstance.VALID_MODE_ID[(int)mode])
                            {
                                mode = (GameInstance.GameMode)((int)(mode) + 1);
                            }
                        }
                        else
                        {
                            mode = GameInstance.GameMode.Slog;
                        }
                        CreateMenu();
                        break;
                    // Finds the current location and moves to the previous one; from the first
                    // entry it wraps to the last.
                    case 10:
                        for (int i = 0; i < locations.Count; i++)
                        {
                            if (locations[i] == location && i > 0)
                            {
                                location = locations[i - 1];
                                break;
                            }
                            else if (locations[i] == location)
                            {
                                location = locations[locations.Count - 1];
                                break;
                            }
                        }
                        CreateMenu();
                        break;
                    // Moves to the next location; from the last entry it wraps to the first.
                    case 11:
                        for (int i = 0; i < locations.Count; i++)
                        {
                            if (locations[i] == location && i < locations.Count - 1)
                            {
                                location = locations[i + 1];
                                break;
                            }
                            else if (locations[i] == location)
                            {
                                location = locations[0];
                                break;
                            }
                        }
                        CreateMenu();
                        break;
                    // Writes every setting to parent, then replaces this state with team selection
                    // for the chosen number of teams.
                    case 2:
                        parent.ResetMode();
                        parent.Mode = mode;
                        parent.DomesticLeague = "";
                        parent.TournamentName = "CUSTOM";
                        parent.TournamentPools = pools;
                        parent.TournamentTeams = teams;
                        // With home/away on, 3 games per series become 6.
                        parent.SeriesGames = games * (homeAway ? 2 : 1);
                        parent.KnockoutStage = knockOut;
                        parent.SquadSize = squad;
                        // Series mode stores -1 because it has no pools to carry teams from.
                        parent.TournamentTop = (parent.IsTournament ? carry : -1);
                        parent.BestOf = bestOf;
                        parent.TournamentLocation = TeamManager.Instance.TeamList[location].Animation.ToUpper();

                        parent.RemoveState();
                        parent.AddState(new GameStateTournamentTeamSelection(teams), false);
                        break;
                }
            }
        }

        /// <summary>
        /// If another state type is on top of the stack, this paints black and skips the menu.
        /// Otherwise it draws the white backdrop and logo, then the menu.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateTournamentMenu))
            {
                global::Utility.Graphics.OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1f, 1f, 1f);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            }
            
            {
                // This full-screen box in Game.black is drawn after the logo, on top of it.
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

                if (parent.IsTournament)
                {
                    // Tournament is checked first, and the series header appears only when the
                    // state is not a tournament.
                    DrawHeader("TOURNAMENT");
                }
                else if (parent.IsSeries)
                {
                    DrawHeader("SERIES");
                }

                for (int i = 0; i < option.Count; i++)
                {
                    // Buttons whose index equals selectedIndex can render as hovered.
                    option[i].Draw(selectedIndex, ms);
                }

                for (int i = 0; i < slider.Count; i++)
                {
                    // Sliders are passed -1, so they never receive the hovered index.
                    slider[i].Draw(-1, ms);
                }

                // The cursor is drawn last so it appears above every menu element.
                SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
            }
        }
    }
}
