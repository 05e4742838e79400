/*
 * Shows player statistics as a game state: ranked batting, bowling and fielding tables, pool
 * standings from earlier periods, a career summary for one player, and CSV export of the three
 * tables. CreateMenu rebuilds the clickable options and the filtered, sorted list of player keys
 * for the current mode and team filter. ProcessInput changes mode, team, period, pool or scroll
 * position and then calls CreateMenu again. ProcessVisual draws from that list each frame. The
 * first ProcessInput call has to build the menu before the first draw reads option or valid.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Utility.Graphics;
using Utility.Input;

using Resources.Fonts;
using Resources.Sprites;

using Cricket.Main.GameObject;

using System.IO;

namespace Cricket.Main
{
    /// <summary>
    ///  This state is responsible for displaying the player records menu
    /// </summary>
    public class GameStatePlayerRecords : GameStateMenu
    {
        /// <summary>
        /// Get the time index by name
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private int GetTimeIndex(string time)
        {
            // Positions follow the enumeration order of parent.PrevTeams' keys, so GetTime,
            // GetTimeIndex and GetLastTimeIndex agree only while that dictionary is unchanged. A
            // period not found gives -1. CompareTo is the culture-aware string comparison, and a
            // null time never compares equal to a key, so it also ends at -1.
            int n = 0;

            foreach (string key in parent.PrevTeams.Keys)
            {
                if (key.CompareTo(time) == 0)
                {
                    return (n);
                }

                n++;
            }

            return (-1);
        }

        /// <summary>
        /// Get the time by index
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string GetTime(int idx)
        {
            // Walks the keys until the counter reaches idx. An idx below zero, or at or past the
            // key count, falls through to null. Example: keys in the order A, B, C give B for idx
            // 1 and null for idx 3.
            int n = 0;

            foreach (string key in parent.PrevTeams.Keys)
            {
                if (n == idx)
                {
                    return (key);
                }

                n++;
            }

            return (null);
        }

        private int GetLastTimeIndex()
        {
            // With three periods this is 2, the index at which CreateMenu raises the next-period
            // arrow's flag and at which case 103 stops advancing. With no periods it is -1.
            return (parent.PrevTeams.Keys.Count - 1);
        }

        /// <summary>
        /// Get the pool index by pool name
        /// </summary>
        /// <param name="pool"></param>
        /// <returns></returns>
        private int GetPoolIndex(string time, string pool)
        {
            // This is the same linear search as GetTimeIndex, one level down.
            // parent.PrevTeams[time] must exist because the indexer is used directly. A pool name
            // that is not found gives -1. CreateMenu and cases 100 and 101 compare this index with
            // 0 and with GetLastPoolIndex(time).
            int n = 0;

            foreach (string key in parent.PrevTeams[time].Keys)
            {
                if (key.CompareTo(pool) == 0)
                {
                    return (n);
                }

                n++;
            }

            return (-1);
        }

        private int GetLastPoolIndex(string time)
        {
            // This is the pool count of the given period minus one. Case 101 clamps to it, so pool
            // never moves past the last key.
            return (parent.PrevTeams[time].Keys.Count - 1);
        }

        /// <summary>
        /// Get the pool by index
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string GetPool(string time, int idx)
        {
            // Walks the pools of one period in key order, and an out-of-range idx gives null.
            // Cases 9, 102 and 103 call it with 0 to land on the first pool of a period after the
            // period changes, because pool names are looked up per period.
            int n = 0;

            foreach (string key in parent.PrevTeams[time].Keys)
            {
                if (n == idx)
                {
                    return (key);
                }

                n++;
            }

            return (null);
        }

        /// <summary>
        /// Get the teams
        /// </summary>
        /// <returns></returns>
        private int GetTeams()
        {
            string team = string.Empty;
            List<string> leagueIds = new List<string>();
            // Counting starts at 1 because team index 0 stands for "ALL". The result is 1 plus
            // every league team plus each previous-pool id not in the league lists. An id outside
            // the league lists is counted once for each pool it appears in, because only league
            // ids go into leagueIds. Example: leagues with 4 and 3 teams, plus 2 outside ids each in
            // one pool, give 1 + 7 + 2 = 10, so team runs from 0 to 9.
            int count = 1;

            // League ids are counted in the same nested order that GetTeam walks: leagues first,
            // then previous pools. This keeps the number returned here in line with the positions
            // GetTeam resolves, and CreateMenu and case 103 use that number as the upper bound of
            // the team selector.
            foreach (string league in parent.TeamList.Keys)
            {
                foreach (string id in parent.TeamList[league].Keys)
                {
                    count++;
                    leagueIds.Add(id);
                }
            }
            foreach (string time in parent.PrevTeams.Keys)
            {
                foreach (string pool in parent.PrevTeams[time].Keys)
                {
                    foreach (string id in parent.PrevTeams[time][pool].Keys)
                    {
                        if (!leagueIds.Contains(id))
                        {
                            count++;
                        }
                    }
                }
            }

            return (count);
        }

        private string GetTeam(int teamNumber)
        {
            // Resolves a selector position to a team id by replaying the GetTeams order: league
            // ids first, then previous-pool ids that are not league ids. The position it looks for
            // is the team field, matched when idx + 1 equals it, because position 0 means "ALL".
            // Example: leagues holding A, B and then C, with team 3, step past A (idx 0 to 1) and
            // B (1 to 2), then match C because 2 + 1 == 3. A position past the last team leaves
            // name empty and returns string.Empty.
            string name = string.Empty;

            int idx = 0;
            List<string> leagueIds = new List<string>();

            foreach (string league in parent.TeamList.Keys)
            {
                foreach (string id in parent.TeamList[league].Keys)
                {
                    leagueIds.Add(id);
                    // break leaves only the inner loop. The check after that loop then returns the
                    // match before idx can move on.
                    if ((idx + 1) == team)
                    {
                        name = id;
                        break;
                    }
                    idx++;
                }

                // Both tests hold only right after the break, because idx is not incremented on a
                // match. Otherwise the walk carries on into the next league.
                if (name.Length > 0 && (idx + 1) == team)
                {
                    return (name);
                }
            }
            // By now leagueIds holds every league id, so only ids outside the leagues advance idx
            // here. An id present in several pools takes one position per pool, as it does in
            // GetTeams.
            foreach (string time in parent.PrevTeams.Keys)
            {
                foreach (string pool in parent.PrevTeams[time].Keys)
                {
                    foreach (string id in parent.PrevTeams[time][pool].Keys)
                    {
                        if (!leagueIds.Contains(id))
                        {
                            if ((idx + 1) == team)
                            {
                                name = id;
                                break;
                            }
                            idx++;
                        }
                    }

                    if (name.Length > 0 && (idx + 1) == team)
                    {
                        return (name);
                    }
                }
            }

            return (name);
        }

        /// <summary>
        /// Get the team the player is in
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        private string FindTeam(string player)
        {
            // Searches three places in order and returns the first team id whose list holds the
            // player key: league teams' Players, then league teams' StartingLineup, then the
            // Players of teams from previous pools. Every id met must be a key of
            // TeamManager.Instance.TeamList, since the indexer is used directly. In CreateMenu an
            // exception from here is caught and ends the filtering. A player no team lists gives
            // null, which no team id compares equal to, so that player drops out of any
            // single-team filter.
            string team = string.Empty;

            // get the league teams
            foreach (string league in parent.TeamList.Keys)
            {
                foreach (string id in parent.TeamList[league].Keys)
                {
                    foreach (string e in TeamManager.Instance.TeamList[id].Players)
                    {
                        if (e.CompareTo(player) == 0)
                        {
                            return (id);
                        }
                    }
                }
            }

            // This second pass runs only when no league team lists the player under Players, so a
            // Players entry wins over a StartingLineup entry.
            foreach (string league in parent.TeamList.Keys)
            {
                foreach (string id in parent.TeamList[league].Keys)
                {
                    foreach (string e in TeamManager.Instance.TeamList[id].StartingLineup)
                    {
                        if (e.CompareTo(player) == 0)
                        {
                            return (id);
                        }
                    }
                }
            }

            // get the previous teams
            foreach (string time in parent.PrevTeams.Keys)
            {
                foreach (string pool in parent.PrevTeams[time].Keys)
                {
                    // For teams from previous pools only Players is searched. StartingLineup is
                    // not consulted at this stage.
                    foreach (string id in parent.PrevTeams[time][pool].Keys)
                    {
                        foreach (string e in TeamManager.Instance.TeamList[id].Players)
                        {
                            if (e.CompareTo(player) == 0)
                            {
                                return (id);
                            }
                        }
                    }
                }
            }

            // Null means no team lists the player. CreateMenu compares GetTeam(team) against it,
            // and that comparison is never equal.
            return (null);
        }

        /// <summary>
        /// Create the menu options
        /// </summary>
        public void CreateMenu()
        {
            // Each call builds option from scratch, so the arrows' and tabs' flags match the
            // current mode, team, time and pool. ProcessInput calls this after each change,
            // ProcessVisual calls it when the track bar moves, and Export calls it once per
            // section. Each option's Index is the code ProcessInput switches on: 0 and 1 for page
            // up and down, 4 return, 5 to 7 for the list modes, 8 export, 9 pools, 10000 career,
            // and 100 to 103 for the arrows.
            this.option = new List<MenuOption>();

            // Pools and career have no scrolling list, so they get no page images. ProcessVisual
            // likewise skips the track bar in those two modes.
            if (this.mode != 3 && this.mode != 4)
            {
                this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
                this.option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 30 - 50, OpenGL.Width - 40 + 12, OpenGL.Height - 30 - 25, 1, false, "gui", "gui", "down"));
            }

            // Buttons are 100 pixels wide on a 105 stride and centred as a group. With career
            // there are seven buttons, so at a width of 1024, x = 512 - (6 * 105 + 100) / 2 = 147,
            // and RETURN ends at 147 + 630 + 100 = 877.
            int x = (OpenGL.Width / 2) - (((parent.IsCareer)?(6):(5)) * 105 + 100) / 2;
            // The final argument of each MenuOption is a flag that is raised for the current
            // mode's own button. POOLS also gets it when parent.PrevTeams is empty, and EXPORT
            // gets it in career mode or when GameInstance.IsRegistered is false.
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "POOLS", 9, (mode == 3 || parent.PrevTeams.Keys.Count == 0)));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "BATTING", 5, (mode == 0)));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "BOWLING", 6, (mode == 1)));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "FIELDING", 7, (mode == 2)));
            if (parent.IsCareer)
            {
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "CAREER", 10000, (mode == 4)));
            }
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "EXPORT", 8, ((mode == 4 || !GameInstance.IsRegistered))));
            x += 105;
            option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 4, false));

            if (mode == 3) // tournaments
            {
                // The period arrows sit around one third of the width and the pool arrows around
                // two thirds, 140 pixels apart, matching the PERIOD and POOL labels ProcessVisual
                // centres on those thirds. Each arrow's flag is raised at the first or last index.
                x = OpenGL.Width / 3 - 85;

                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 102, (GetTimeIndex(time) == 0), "gui", "gui", "prev"));
                x += 140;
                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 103, (GetTimeIndex(time) >= GetLastTimeIndex()), "gui", "gui", "next"));

                x = OpenGL.Width / 3 * 2 - 85;
                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 100, (GetPoolIndex(time, pool) == 0), "gui", "gui", "prev"));
                x += 140;
                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 101, (GetPoolIndex(time, pool) >= GetLastPoolIndex(time)), "gui", "gui", "next"));
            }
            else if (mode != 4)
            {
                // In the list modes the arrows step the team selector through positions 0 to
                // GetTeams() - 1. The next arrow is flagged once team reaches count - 1; for
                // example, count 10 with team 9 raises it.
                int count = GetTeams();

                x = OpenGL.Width / 2 - 135;
                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 102, (team == 0), "gui", "gui", "prev"));
                x += 240;
                option.Add(new MenuOptionImage(x, 59, x + 30, 89, 103, (team >= count - 1), "gui", "gui", "next"));
            }

            // determine the valid records
            this.valid = new List<string>();

            // valid was just replaced by a new list, so nothing from the previous mode survives.
            // Modes 3 and 4 match none of the branches and leave valid empty. If a lookup throws,
            // the message goes to the console and valid keeps only the keys added before the
            // exception; sorting still runs on those.
            try
            {
                foreach (string key in PlayerDescriptionManager.Instance.List.Keys)
                {
                    if (mode == 0)
                    {
                        // A batting row needs at least one innings. With team 0 ("ALL") the team
                        // test short-circuits, so GetTeam and FindTeam are not called at all.
                        if (PlayerDescriptionManager.Instance.List[key].Innings > 0 && (team == 0 || GetTeam(team).CompareTo(FindTeam(key)) == 0))
                        {
                            this.valid.Add(key);
                        }
                    }
                    else if (mode == 1)
                    {
                        // Bowling rows require Balls above zero, so players who never bowled a
                        // ball are left out even if they batted.
                        if (PlayerDescriptionManager.Instance.List[key].Balls > 0 && (team == 0 || GetTeam(team).CompareTo(FindTeam(key)) == 0))
                        {
                            this.valid.Add(key);
                        }
                    }
                    else if (mode == 2)
                    {
                        // Fielding rows need at least one catch, stumping or run out. The team
                        // filter is checked only after that.
                        if (PlayerDescriptionManager.Instance.List[key].Catches > 0 || PlayerDescriptionManager.Instance.List[key].Stumpings > 0 || PlayerDescriptionManager.Instance.List[key].Runouts > 0)
                        {
                            if (team == 0 || GetTeam(team).CompareTo(FindTeam(key)) == 0)
                            {
                                this.valid.Add(key);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }

            {
                // Uses an exchange sort: for each position i, every later entry that ranks higher
                // is swapped into i, so position i then holds the best remaining entry. Batting
                // ranks by Runs, then by higher BattingAverage. Bowling ranks by Wickets, then by
                // lower BowlingAverage. Fielding ranks by FieldingWickets, then by lower
                // BowlingAverage. Example for batting, with A (50 runs, avg 20), B (80, 30) and C
                // (80, 40): at i=0, B then C are swapped in, giving C, A, B; at i=1, B moves ahead
                // of A, ending C, B, A.
                for (int i = 0; i < valid.Count; i++)
                {
                    for (int j = i + 1; j < valid.Count; j++)
                    {
                        if (mode == 0)
                        {
                            if (PlayerDescriptionManager.Instance.List[valid[j]].Runs > PlayerDescriptionManager.Instance.List[valid[i]].Runs)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                            else if (PlayerDescriptionManager.Instance.List[valid[j]].Runs == PlayerDescriptionManager.Instance.List[valid[i]].Runs && PlayerDescriptionManager.Instance.List[valid[j]].BattingAverage > PlayerDescriptionManager.Instance.List[valid[i]].BattingAverage)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                        }
                        else if (mode == 1)
                        {
                            if (PlayerDescriptionManager.Instance.List[valid[j]].Wickets > PlayerDescriptionManager.Instance.List[valid[i]].Wickets)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                            else if (PlayerDescriptionManager.Instance.List[valid[j]].Wickets == PlayerDescriptionManager.Instance.List[valid[i]].Wickets && PlayerDescriptionManager.Instance.List[valid[j]].BowlingAverage < PlayerDescriptionManager.Instance.List[valid[i]].BowlingAverage)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                        }
                        else if (mode == 2)
                        {
                            if (PlayerDescriptionManager.Instance.List[valid[j]].FieldingWickets > PlayerDescriptionManager.Instance.List[valid[i]].FieldingWickets)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                            else if (PlayerDescriptionManager.Instance.List[valid[j]].FieldingWickets == PlayerDescriptionManager.Instance.List[valid[i]].FieldingWickets && PlayerDescriptionManager.Instance.List[valid[j]].BowlingAverage < PlayerDescriptionManager.Instance.List[valid[i]].BowlingAverage)
                            {
                                string str = valid[j];
                                valid[j] = valid[i];
                                valid[i] = str;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This translucent black is laid over the whole screen behind the export result message.
        /// </summary>
        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.25f);

        /// <summary>
        /// Holds the export result that ProcessVisual shows: -1 for none, 0 for success, 1 for
        /// failure. While it is not -1, ProcessInput only waits for a click or key press to reset
        /// it.
        /// </summary>
        private int error = -1;
        /// <summary>
        /// Set by the constructor, so the first ProcessInput builds the menu and scrolls before
        /// handling any input. ProcessVisual reads option and valid directly, so ProcessInput has
        /// to run once before the first draw.
        /// </summary>
        private bool firstUpdate;

        /// <summary>
        /// Sets the row order of the two career tables in ProcessVisual. A game mode missing from
        /// the player's career data is drawn as a row of dashes.
        /// </summary>
        public GameInstance.GameMode[] MODES = new GameInstance.GameMode[] { GameInstance.GameMode.T20, GameInstance.GameMode.OneDay, GameInstance.GameMode.Test };

        public GameStatePlayerRecords()
        {
            this.firstUpdate = true;
        }

        /// <summary>
        /// Scroll to display player
        /// </summary>
        public void ScrollToPlayer()
        {
            // Finds the first entry in valid whose description has IsPlayer set and moves start
            // back one page from it, clamped at 0. If no entry matches, start is left as it was,
            // and the mode switches set it to 0 first. displayed is the number of rows that fit: a
            // height of 768 and a 16-pixel font give (768 - 77 - 88) / 21 = 28. A player at
            // position 40 then gives start 12, and one at position 10 gives 0.
            for (int x = 0; x < this.valid.Count; x++)
            {
                if (PlayerDescriptionManager.Instance.List[this.valid[x]].IsPlayer)
                {
                    Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                    int height = font.MeasureString("P")[1];
                    int displayed = (OpenGL.Height - 77 - 88) / (height + 5);

                    this.start = Math.Max(0, x - displayed);

                    break;
                }
            }
        }

        /// <summary>
        /// Holds the clickable options rebuilt by CreateMenu. ProcessVisual draws them all, and
        /// ProcessInput hit-tests them in list order.
        /// </summary>
        private List<MenuOption> option = null;

        /// <summary>
        /// Holds the keys of PlayerDescriptionManager.Instance.List that pass the current mode's
        /// filter, in ranked order. It is empty in pools and career modes, and ProcessVisual, the
        /// page buttons, the track bar and Export all read it.
        /// </summary>
        private List<string> valid = null;

        // start where in the records to display - the first one
        private int start = 0;

        // mode - 0 is batting, 1 is bowling, 2 is fielding records
        private int mode = 0;

        // menu track bar
        private MenuTrackBar bar = null;

        // for the pools
        private string time = string.Empty;
        /// <summary>
        /// time and pool are keys into parent.PrevTeams and into parent.PrevTeams[time]. Case 9
        /// sets both before mode 3 is entered, and ProcessVisual indexes with them directly in that
        /// mode.
        /// </summary>
        private string pool = string.Empty;

        /// <summary>
        /// Team selector position: 0 means every team, and 1 and above are resolved by GetTeam in
        /// the order GetTeams counts. The selector also filters CreateMenu and names the export
        /// file.
        /// </summary>
        private int team = 0;

        /// <summary>
        /// Process modal player records menu input
        /// </summary>
        /// <param name="ms"></param>
        public override void ProcessInput(float ms)
        {
            // On the first call only the menu is built and the list scrolled. Input is not handled
            // until the next frame.
            if (this.firstUpdate)
            {
                this.firstUpdate = false;

                this.CreateMenu();
                this.ScrollToPlayer();

                return;
            }
            else if (this.error != -1)
            {
                // While an export message is showing, any click or key press dismisses it and is
                // otherwise swallowed.
                if (SDL.MouseClicked || SDL.KeyPressed)
                {
                    this.error = -1;
                }

                return;
            }

            // state holds the Index of the first option under the mouse, or -1. ProcessVisual
            // passes it to each option's Draw as well.
            this.state = -1;

            for (int i = 0; i < this.option.Count; i++)
            {
                if (this.option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    this.state = this.option[i].Index;
                    break;
                }
            }

            // SDL.Key(8) leaves the screen at once, ahead of any click handling and without the
            // fade that RETURN uses.
            if (SDL.Key(8))
            {
                parent.RemoveState();
                return;
            }

            if (SDL.MouseClicked && SDL.LeftButton && this.state != -1)
            {
                // Busy-waits until the left button is released, calling SDL.Update so LeftButton
                // refreshes. One press therefore triggers one action, but the frame stalls until
                // release.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }

                switch (this.state)
                {
                    case 0:
                        {
                            // Pages up by one screenful of rows, clamped at 0, using the same
                            // displayed formula as ScrollToPlayer and ProcessVisual. SetValue
                            // keeps the track bar thumb in step. The bar is created lazily in
                            // ProcessVisual and set to null by the mode switches.
                            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int height = font.MeasureString("P")[1];
                            int displayed = (OpenGL.Height - 77 - 88) / (height + 5);

                            this.start -= displayed;
                            if (this.start < 0)
                            {
                                this.start = 0;
                            }

                            this.bar.SetValue(this.start);

                            this.CreateMenu();
                        }
                        break;
                    case 1:
                        {
                            // Pages down, clamped so start is at most valid.Count - displayed + 1
                            // and at least 0. Example with 28 rows per page: 50 records at start
                            // 20 give 48, clamped to 23, while 10 records give -17, clamped to 0.
                            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int height = font.MeasureString("P")[1];
                            int displayed = (OpenGL.Height - 77 - 88) / (height + 5);

                            this.start += displayed;
                            if (this.start > valid.Count - displayed + 1)
                            {
                                this.start = valid.Count - displayed + 1;
                            }
                            if (this.start < 0)
                            {
                                this.start = 0;
                            }

                            this.bar.SetValue(this.start);

                            this.CreateMenu();
                        }
                        break;
                    case 4:
                        {
                            // return
                            this.ModalRenderFadeOut(120.0f);

                            // After RemoveState, the state now on top is cast with as and its
                            // faded field is set directly. This screen must therefore have been
                            // pushed over a GameStateTournamentView.
                            parent.RemoveState();
                            (parent.State.Peek() as GameStateTournamentView).faded = true;
                        }
                        break;
                    case 5:
                        {
                            // batting
                            this.mode = 0;
                            // Each mode switch resets start and drops the track bar so
                            // ProcessVisual builds a new one sized to the new valid.Count. It then
                            // rebuilds the list and scrolls to the player.
                            this.start = 0;
                            this.bar = null;

                            this.CreateMenu();
                            this.ScrollToPlayer();
                        }
                        break;
                        case 10000:
                        {
                            // career
                            this.mode = 4;
                            this.start = 0;
                            this.bar = null;

                            // Career mode leaves valid empty, so ScrollToPlayer finds nothing and
                            // start stays 0.
                            this.CreateMenu();
                            this.ScrollToPlayer();
                        }
                        break;
                    case 6:
                        {
                            // bowling
                            this.mode = 1;
                            this.start = 0;
                            this.bar = null;

                            this.CreateMenu();
                            this.ScrollToPlayer();
                        }
                        break;
                    case 7:
                        {
                            // fielding
                            this.mode = 2;
                            this.start = 0;
                            this.bar = null;

                            this.CreateMenu();
                            this.ScrollToPlayer();
                        }
                        break;
                    case 9:
                        {
                            // pools
                            this.time = GetTime(0);
                            // Starts on the first period in key order and on that period's first
                            // pool.
                            this.pool = GetPool(time, 0);

                            this.mode = 3;
                            this.start = 0;
                            this.bar = null;

                            this.CreateMenu();
                            this.ScrollToPlayer();
                        }
                        break;
                    case 8:
                        {
                            // export
                            try
                            {
                                // Export runs with the current team filter, cycles the modes
                                // itself and restores the one shown. Any exception, whether from
                                // opening the file or from a write, sets error to 1 instead of 0.
                                Export();
                                this.error = 0;
                            }
                            catch (System.Exception)
                            {
                                this.error = 1;
                            }
                        }
                        break;
                    case 100:
                        {
                            // Moves to the previous pool, clamped at index 0. If pool is not
                            // found, GetPoolIndex gives -1, and Max(-2, 0) still lands on the
                            // first pool.
                            this.pool = GetPool(time, Math.Max(GetPoolIndex(time, pool) - 1, 0));

                            this.CreateMenu();
                        }
                        break;
                    case 101:
                        {
                            // Moves to the next pool, clamped at GetLastPoolIndex(time). Example:
                            // with pools X, Y, Z and Z shown, Min(3, 2) = 2, so Z stays.
                            this.pool = GetPool(time, Math.Min(GetPoolIndex(time, pool) + 1, GetLastPoolIndex(time)));

                            this.CreateMenu();
                        }
                        break;
                    case 102:
                        {
                            // The same arrow codes serve two selectors. In pools mode they step
                            // the period and reset pool to the first pool of the new period,
                            // because the old pool name need not exist there. In the list modes
                            // they step the team position, clamped at 0 for 102 and at GetTeams()
                            // - 1 for 103.
                            if (mode == 3)
                            {
                                this.time = GetTime(Math.Max(GetTimeIndex(time) - 1, 0));
                                this.pool = GetPool(time, 0);
                            }
                            else
                            {
                                this.team = Math.Max(0, this.team - 1);
                            }

                            this.CreateMenu();
                        }
                        break;
                    case 103:
                        {
                            if (mode == 3)
                            {
                                this.time = GetTime(Math.Min(GetTimeIndex(time) + 1, GetLastTimeIndex()));
                                this.pool = GetPool(time, 0);
                            }
                            else
                            {
                                int count = GetTeams();
                                this.team = Math.Min(count - 1, this.team + 1);
                            }

                            this.CreateMenu();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Export tournament results
        /// </summary>
        public void Export()
        {
            // Writes into the reports folder under Game.APPFOLDER. The file name is built from the
            // team filter ("ALL", or the team id with spaces turned into underscores) and today's
            // short date with slashes turned into dashes; that date text follows the current
            // culture. The file holds three sections. Each starts with a NAME=count line,
            // followed, when count is above zero, by a header row and one comma-separated row per
            // player in the ranked order of valid.
            StreamWriter sw = new StreamWriter(Game.APPFOLDER + "\\reports\\" + "player_records-" + ((team == 0) ? ("ALL") : (GetTeam(team).Replace(" ", "_"))) + "-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv");

            // Each section sets the mode field and rebuilds this.valid for that mode, and the shown
            // mode is restored afterwards.
            int shownMode = this.mode;
            try
            {
            for (int section = 0; section < 3; section++)
            {
                this.mode = section;
                // CreateMenu both filters and sorts valid for this section and rebuilds option,
                // using the current team filter. Each section therefore lists what the matching
                // tab would show.
                this.CreateMenu();

                if (section == 0)
                {
                    sw.WriteLine("BATTING=" + valid.Count);
                    if (valid.Count > 0)
                    {
                        sw.WriteLine("Name,Inns,NO,Runs,HS,Ave,SR,100,50,4s,6s");
                        foreach (string name in this.valid)
                        {
                            sw.Write(name + "," + PlayerDescriptionManager.Instance.List[name].Innings + "," + PlayerDescriptionManager.Instance.List[name].NotOuts + "," + PlayerDescriptionManager.Instance.List[name].Runs + "," + PlayerDescriptionManager.Instance.List[name].HighestScore + ((PlayerDescriptionManager.Instance.List[name].HighestNotOut) ? ("*") : ("")));
                            // Averages are cast to int, so 45.8 is written as 45. A negative
                            // average is written as a dash, as on screen.
                            if (PlayerDescriptionManager.Instance.List[name].BattingAverage >= 0)
                            {
                                sw.Write("," + (int)PlayerDescriptionManager.Instance.List[name].BattingAverage);
                            }
                            else
                            {
                                sw.Write(",-");
                            }
                            sw.WriteLine("," + (int)PlayerDescriptionManager.Instance.List[name].StrikeRate + "," + PlayerDescriptionManager.Instance.List[name].Hundreds + "," + PlayerDescriptionManager.Instance.List[name].Fifties + "," + PlayerDescriptionManager.Instance.List[name].Fours + "," + PlayerDescriptionManager.Instance.List[name].Sixes);
                        }
                    }
                }
                else if (section == 1)
                {
                    sw.WriteLine("BOWLING=" + valid.Count);
                    if (valid.Count > 0)
                    {
                        // The last two bowling columns depend on parent.Mode: five- and ten-wicket
                        // hauls for Test, four- and five-wicket hauls otherwise. Each row below
                        // writes the same pair.
                        sw.Write("Name,Wkts,BBI,Ave,Econ,SR");
                        if (parent.Mode == GameInstance.GameMode.Test)
                        {
                            sw.WriteLine(",5w,10w");
                        }
                        else
                        {
                            sw.WriteLine(",4w,5w");
                        }
                        foreach (string name in this.valid)
                        {
                            // Best bowling is written as wickets/runs from MostWickets and
                            // MostRuns, for example 4/23.
                            sw.Write(name + "," + PlayerDescriptionManager.Instance.List[name].Wickets + "," + PlayerDescriptionManager.Instance.List[name].MostWickets + "/" + PlayerDescriptionManager.Instance.List[name].MostRuns);
                            if (PlayerDescriptionManager.Instance.List[name].BowlingAverage >= 0)
                            {
                                sw.Write("," + (int)PlayerDescriptionManager.Instance.List[name].BowlingAverage);
                            }
                            else
                            {
                                sw.Write(",-");
                            }
                            // Economy is written with one decimal, while the screen shows two.
                            // Strike rate is truncated to int, with a dash for a negative value.
                            sw.Write("," + PlayerDescriptionManager.Instance.List[name].RPO.ToString("f1"));
                            if (PlayerDescriptionManager.Instance.List[name].StrikeRate2 >= 0)
                            {
                                sw.Write("," + (int)PlayerDescriptionManager.Instance.List[name].StrikeRate2);
                            }
                            else
                            {
                                sw.Write(",-");
                            }
                            if (parent.Mode == GameInstance.GameMode.Test)
                            {
                                sw.Write("," + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls + "," + PlayerDescriptionManager.Instance.List[name].TenWicketHauls);
                            }
                            else
                            {
                                sw.Write("," + PlayerDescriptionManager.Instance.List[name].FourWicketHauls + "," + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls);
                            }
                            sw.WriteLine();
                        }
                    }
                }
                else if (section == 2)
                {
                    sw.WriteLine("FIELDING=" + valid.Count);
                    if (valid.Count > 0)
                    {
                        sw.WriteLine("Name,Catches,Runouts,Stumpings");
                        foreach (string name in this.valid)
                        {
                            sw.WriteLine(name + "," + PlayerDescriptionManager.Instance.List[name].Catches + "," + PlayerDescriptionManager.Instance.List[name].Runouts + "," + PlayerDescriptionManager.Instance.List[name].Stumpings);
                        }
                    }
                }
            }
            }
            finally
            {
                // CreateMenu runs again here, so option and valid match the restored mode even
                // when a section threw.
                this.mode = shownMode;
                this.CreateMenu();
            }

            sw.Close();
        }

        /// <summary>
        /// Trim the name to a two word version
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string TrimName(string name)
        {
            // Keeps only the uppercase letters of the first word and appends the remaining words
            // unchanged. "John Smith" gives "J Smith", "JohnPaul de Vries" gives "JP de Vries",
            // and a single word "smith" gives an empty string. The split is on single spaces, so a
            // doubled space yields an empty word that is appended as an extra space.
            string t = "";

            string[] s = name.Split(' ');
            for (int c = 0; c < s[0].Length; c++)
            {
                if (Char.IsUpper(s[0][c]))
                {
                    t += s[0][c];
                }
            }
            for (int c = 1; c < s.Length; c++)
            {
                t += " " + s[c];
            }

            return (t);
        }

        /// <summary>
        /// Process modal player records screen visual output
        /// </summary>
        /// <param name="ms"></param>
        public override void ProcessVisual(float ms, float ms2)
        {
            // When another state has been pushed above this one, the screen is just filled with
            // black and nothing else is drawn. Otherwise the frame starts with a white fill, then
            // the logo centred at 833 by 644, then Game.black over it.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStatePlayerRecords))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
            else
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
                Gl.glColor3f(1, 1, 1);
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            }

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");

            Colour boxColour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);

            int[] p = font.MeasureString("RECORDS");

            DrawHeader("PLAYER STATISTICS");
            OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, boxColour);

            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(this.state, ms);
            }

            // count is the absolute position in valid, and n is the on-screen row, starting at 1
            // because the headings occupy y 73. Row n is drawn at y = 73 + n * (height + 5).
            // displayed uses the same formula as ProcessInput, so paging and drawing agree.
            int count = 0;
            int n = 1;
            int height = font.MeasureString("P")[1];
            int displayed = (OpenGL.Height - 77 - 88 - 0) / (height + 5);

            Gl.glColor3f(1.0f, 1.0f, 0.0f);

            string text = string.Empty;
            string extra = string.Empty;

            // Each translation in this method is paired: this +7 is undone at the end, each mode
            // block undoes its +30 or +45, and each row undoes its -2 after its text. A change
            // left unpaired would carry over into whatever is drawn next.
            Gl.glTranslatef(0, 7, 0);

            // The team selector label sits between the arrows CreateMenu placed: "ALL" for
            // position 0, otherwise the id GetTeam resolves. A second box below it frames the
            // column headings.
            if (mode != 3 && mode != 4)
            {
                if (this.team == 0)
                {
                    text = "ALL";
                }
                else
                {
                    text = this.GetTeam(this.team) ;
                }
                OpenGL.DrawButton(OpenGL.Width / 2 - 100, 52, OpenGL.Width / 2 + 100, 82, boxColour);
                p = font.MeasureString(text);
                DrawOutline(OpenGL.Width / 2 - p[0] / 2, 67 + p[1] / 2, text, Colour.Yellow, font);

                OpenGL.DrawButton(30, 73 + p[1] - 4, OpenGL.Width -60, 73 + p[1] * 2, boxColour);
            }

            if (mode == 0) // Batting records
            {
                if (valid.Count > 0)
                {
                    // x position of name column
                    int x;
                    int size;

                    // determine the column widths
                    x = 35;
                    size = 100;
                    
                    // The name column is as wide as the longest name plus 20, and at least 100
                    // pixels. The count increments here are reset to 0 right after. The other
                    // columns share what remains: at a width of 1024 with size 180, (1024 - 70 -
                    // 180 - 50) / 9 = 80, so Inns sits at 215 and 6s at 215 + 9 * 80 = 935.
                    foreach (string name in this.valid)
                    {
                        int[] h = font.MeasureString(name);
                        if (h[0] + 20 > size)
                        {
                            size = h[0] + 20;
                        }

                        count++;
                    }
                    count = 0;

                    int spacing = (OpenGL.Width - x - x - size - 50) / 9;

                    // draw batting records here
                    Gl.glTranslatef(0, 30, 0);

                    DrawOutline(x, 73, "Name", Colour.Yellow, font);
                    DrawOutline(x + size, 73, "Inns", Colour.Yellow, font);
                    DrawOutline(x + size + spacing, 73, "NO", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 2, 73, "Runs", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 3, 73, "HS", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 4, 73, "Ave", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 5, 73, "SR", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 6, 73, "100", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 7, 73, "50", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 8, 73, "4s", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 9, 73, "6s", Colour.Yellow, font);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    foreach (string name in this.valid)
                    {
                        // Only entries from start to start + displayed - 1 are drawn. count keeps
                        // rising past them, so stripe parity is taken from the absolute position
                        // and each player's stripe colour stays fixed while scrolling.
                        if (count >= start && count < start + displayed)
                        {
                            if (count % 2 == 0)
                            {
                                Gl.glColor3f(0.0f, 0.0f, 0.25f);
                            }
                            else
                            {
                                Gl.glColor3f(0.0f, 0.25f, 0.0f);
                            }

                            if (count % 2 == 0)
                            {
                                GameStateMenu.DrawButton4(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }
                            else
                            {
                                GameStateMenu.DrawButton3(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }

                            Gl.glTranslatef(0, -2, 0);

                            Colour c = Colour.White;
                            // In a career game the career player's row text is drawn in
                            // Colour.Red_. FindCareerPlayer is called once per visible row.
                            if (parent.IsCareer)
                            {
                                if (parent.FindCareerPlayer() == name)
                                {
                                    c = Colour.Red_;
                                }
                            }

                            Gl.glColor3f(1.0f, 1.0f, 1.0f);

                            DrawOutline(x, 73 + n * (height + 5), name, c, font);

                            DrawOutline(x + size, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Innings, c, font);
                            DrawOutline(x + size + spacing, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].NotOuts, c, font);
                            DrawOutline(x + size + spacing * 2, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Runs, c, font);
                            DrawOutline(x + size + spacing * 3, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].HighestScore + ((PlayerDescriptionManager.Instance.List[name].HighestNotOut) ? ("*") : ("")), c, font);
                            // A negative BattingAverage is shown as a dash. The screen shows two
                            // decimals where the export truncates to int.
                            if (PlayerDescriptionManager.Instance.List[name].BattingAverage >= 0)
                            {
                                DrawOutline(x + size + spacing * 4, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].BattingAverage.ToString("f2"), c, font);
                            }
                            else
                            {
                                DrawOutline(x + size + spacing * 4, 73 + n * (height + 5), "-", c, font);
                            }
                            DrawOutline(x + size + spacing * 5, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].StrikeRate.ToString("f2"), c, font);

                            DrawOutline(x + size + spacing * 6, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Hundreds, c, font);
                            DrawOutline(x + size + spacing * 7, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Fifties, c, font);
                            DrawOutline(x + size + spacing * 8, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Fours, c, font);
                            DrawOutline(x + size + spacing * 9, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Sixes, c, font);

                            n++;

                            Gl.glTranslatef(0, 2, 0);
                        }

                        count++;
                    }

                    Gl.glTranslatef(0, -30, 0);
                }
                else
                {
                    text = "There are no records to show.";
                    p = font.MeasureString(text);

                    OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, boxColour);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    DrawOutline(OpenGL.Width / 2 - p[0] / 2, OpenGL.Height / 2 + p[1] / 2, text, Colour.White, font);
                }
            }
            else if (this.mode == 4) // career stuff
            {
                // Inside this branch, start and mode name locals. Here start is a 50-pixel offset
                // of the first stat column from the mode label, not the scroll position, and mode
                // is the game mode of each row. y begins two text lines above 73, and the whole
                // block is moved down 45 pixels.
                int y = 73 - height * 2;
                int x = 35;

                Gl.glTranslatef(0, 45, 0);

                // The career player's key must be in PlayerDescriptionManager.Instance.List
                // because the indexer is used directly. CreateMenu offers this mode only when
                // parent.IsCareer is true.
                Cricket.Main.GameObject.PlayerDescription player = PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()];

                // for each game mode, display that mode's records
                int start = 50;
                // Twelve batting columns share the width left after the label offset. At a width
                // of 1024, (1024 - 70 - 50 - 50) / 12 = 71, so Mat sits at 85 and 6s at 85 + 11 *
                // 71 = 866.
                int spacing = (OpenGL.Width - x - x - start - 50) / 12;

                // headings
                DrawOutline(35, y, "BATTING AVERAGES", Colour.White, font);
                y += height + 10;
                DrawOutline(x + start, y, "Mat", Colour.Yellow, font);
                DrawOutline(x + start + spacing, y, "Inns", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 2, y, "NO", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 3, y, "Runs", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 4, y, "HS", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 5, y, "Ave", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 6, y, "BF", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 7, y, "SR", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 8, y, "100", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 9, y, "50", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 10, y, "4s", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 11, y, "6s", Colour.Yellow, font);
                y += height + 10;

                foreach (GameInstance.GameMode mode in MODES)
                {
                    DrawOutline(x, y, GameInstance.GAME_MODE_ID[(int)mode], Colour.White, font);

                    if (player.career.ContainsKey(mode))
                    {
                        // Matches gets the captaincy count in brackets when it is above zero, for
                        // example "12 (3)". Averages and strike rates above -1 show two decimals;
                        // anything else shows a dash.
                        DrawOutline(x + start, y, "" + player.career[mode].matches + ((player.career[mode].captain > 0)?(" (" +player.career[mode].captain + ")"):("")), Colour.White, font);
                        DrawOutline(x + start + spacing, y, "" + player.career[mode].innings, Colour.White, font);
                        DrawOutline(x + start + spacing * 2, y, "" + player.career[mode].notOuts, Colour.White, font);
                        DrawOutline(x + start + spacing * 3, y, "" + player.career[mode].runs, Colour.White, font);
                        DrawOutline(x + start + spacing * 4, y, "" + player.career[mode].highestScore + ((player.career[mode].highestNotOut)?("*"):("")), Colour.White, font);
                        DrawOutline(x + start + spacing * 5, y, "" + ((player.career[mode].BattingAve > -1)?(player.career[mode].BattingAve.ToString("f2")):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 6, y, "" + player.career[mode].ballsFaced, Colour.White, font);
                        DrawOutline(x + start + spacing * 7, y, "" + ((player.career[mode].BattingSR > -1)?(player.career[mode].BattingSR.ToString("f2")):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 8, y, "" + player.career[mode].hundreds, Colour.White, font);
                        DrawOutline(x + start + spacing * 9, y, "" + player.career[mode].fifties, Colour.White, font);
                        DrawOutline(x + start + spacing * 10, y, "" + player.career[mode].fours, Colour.White, font);
                        DrawOutline(x + start + spacing * 11, y, "" + player.career[mode].sixes, Colour.White, font);
                    }
                    else
                    {
                        DrawOutline(x + start, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 2, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 3, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 4, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 5, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 6, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 7, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 8, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 9, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 10, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 11, y, "-", Colour.White, font);
                    }

                    y += height + 10;
                }

                y += height + 10;

                // for each game mode, display that mode's records
                spacing = (OpenGL.Width - x - x - start - 50) / 13;

                // headings
                DrawOutline(35, y, "BOWLING AVERAGES", Colour.White, font);
                y += height + 10;
                // Thirteen bowling columns are spaced (width - 170) / 13 apart, which is 65 pixels
                // at a width of 1024, so 10w sits at 85 + 12 * 65 = 865.
                DrawOutline(x + start, y, "Mat", Colour.Yellow, font);
                DrawOutline(x + start + spacing, y, "Inns", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 2, y, "Balls", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 3, y, "Runs", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 4, y, "Wkts", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 5, y, "BBI", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 6, y, "BBM", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 7, y, "Ave", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 8, y, "Econ", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 9, y, "SR", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 10, y, "4w", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 11, y, "5w", Colour.Yellow, font);
                DrawOutline(x + start + spacing * 12, y, "10w", Colour.Yellow, font);
                y += height + 10;

                foreach (GameInstance.GameMode mode in MODES)
                {
                    DrawOutline(x, y, GameInstance.GAME_MODE_ID[(int)mode], Colour.White, font);

                    if (player.career.ContainsKey(mode))
                    {
                        DrawOutline(x + start, y, "" + player.career[mode].matches + ((player.career[mode].captain > 0)?(" (" +player.career[mode].captain + ")"):("")), Colour.White, font);
                        DrawOutline(x + start + spacing, y, "" + player.career[mode].innings2, Colour.White, font);
                        DrawOutline(x + start + spacing * 2, y, "" + player.career[mode].balls, Colour.White, font);
                        DrawOutline(x + start + spacing * 3, y, "" + player.career[mode].runsConceded, Colour.White, font);
                        DrawOutline(x + start + spacing * 4, y, "" + player.career[mode].wickets, Colour.White, font);
                        // Best figures show wickets/runs when either value is above zero, and a
                        // dash otherwise. BBI reads bWickets and bRuns, and BBM reads bWickets2
                        // and bRuns2. The 4w, 5w and 10w columns come from fwHauls2, fwHauls and
                        // twHauls, in that order.
                        DrawOutline(x + start + spacing * 5, y, "" + ((player.career[mode].bRuns > 0 || player.career[mode].bWickets > 0)?(player.career[mode].bWickets + "/" + player.career[mode].bRuns):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 6, y, "" + ((player.career[mode].bRuns2 > 0 || player.career[mode].bWickets2 > 0)?(player.career[mode].bWickets2 + "/" + player.career[mode].bRuns2):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 7, y, "" + ((player.career[mode].BowlingAve > -1)?(player.career[mode].BowlingAve.ToString("f2")):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 8, y, "" + ((player.career[mode].Econ > -1)?(player.career[mode].Econ.ToString("f2")):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 9, y, "" + ((player.career[mode].BowlingSR > -1)?(player.career[mode].BowlingSR.ToString("f2")):("-")), Colour.White, font);
                        DrawOutline(x + start + spacing * 10, y, "" + player.career[mode].fwHauls2, Colour.White, font);
                        DrawOutline(x + start + spacing * 11, y, "" + player.career[mode].fwHauls, Colour.White, font);
                        DrawOutline(x + start + spacing * 12, y, "" + player.career[mode].twHauls, Colour.White, font);
                    }
                    else
                    {
                        DrawOutline(x + start, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 2, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 3, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 4, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 5, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 6, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 7, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 8, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 9, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 10, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 11, y, "-", Colour.White, font);
                        DrawOutline(x + start + spacing * 12, y, "-", Colour.White, font);
                    }

                    y += height + 10;
                }

                Gl.glTranslatef(0, -45, 0);
            }
            else if (mode == 1) // Bowling records
            {
                if (valid.Count > 0)
                {
                    // x position of name column
                    int x;
                    int size;

                    // determine the column widths
                    x = 35;
                    size = 100;

                    foreach (string name in this.valid)
                    {
                        int[] h = font.MeasureString(name);
                        if (h[0] + 20 > size)
                        {
                            size = h[0] + 20;
                        }

                        count++;
                    }
                    count = 0;

                    // Seven columns follow the name, each a sixth of the remaining width apart,
                    // the last at x + size + spacing * 6. The two haul columns switch headings
                    // with parent.Mode, as the export does.
                    int spacing = (OpenGL.Width - x - x - size - 50) / 6;

                    // draw bowling records here
                    Gl.glTranslatef(0, 30, 0);

                    DrawOutline(x, 73, "Name", Colour.Yellow, font);
                    DrawOutline(x + size, 73, "Wkts", Colour.Yellow, font);
                    DrawOutline(x + size + spacing, 73, "BBI", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 2, 73, "Ave", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 3, 73, "Econ", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 4, 73, "SR", Colour.Yellow, font);

                    if (parent.Mode == GameInstance.GameMode.Test)
                    {
                        DrawOutline(x + size + spacing * 5, 73, "5w", Colour.Yellow, font);
                        DrawOutline(x + size + spacing * 6, 73, "10w", Colour.Yellow, font);
                    }
                    else
                    {
                        DrawOutline(x + size + spacing * 5, 73, "4w", Colour.Yellow, font);
                        DrawOutline(x + size + spacing * 6, 73, "5w", Colour.Yellow, font);
                    }

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    foreach (string name in this.valid)
                    {
                        if (count >= start && count < start + displayed)
                        {
                            if (count % 2 == 0)
                            {
                                Gl.glColor3f(0.0f, 0.0f, 0.25f);
                            }
                            else
                            {
                                Gl.glColor3f(0.0f, 0.25f, 0.0f);
                            }

                            if (count % 2 == 0)
                            {
                                GameStateMenu.DrawButton4(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }
                            else
                            {
                                GameStateMenu.DrawButton3(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }

                            Gl.glTranslatef(0, -2, 0);

                            Colour c = Colour.White;
                            if (parent.IsCareer)
                            {
                                if (parent.FindCareerPlayer() == name)
                                {
                                    c = Colour.Red_;
                                }
                            }

                            Gl.glColor3f(1.0f, 1.0f, 1.0f);

                            DrawOutline(x, 73 + n * (height + 5), name, c, font);

                            DrawOutline(x + size, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Wickets, c, font);
                            DrawOutline(x + size + spacing, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].MostWickets + "/" + PlayerDescriptionManager.Instance.List[name].MostRuns, c, font);
                            if (PlayerDescriptionManager.Instance.List[name].BowlingAverage >= 0)
                            {
                                DrawOutline(x + size + spacing * 2, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].BowlingAverage.ToString("f2"), c, font);
                            }
                            else
                            {
                                DrawOutline(x + size + spacing * 2, 73 + n * (height + 5), "-", c, font);
                            }
                            // Economy is shown with two decimals here, against one in the export.
                            // Negative averages and strike rates show as a dash.
                            DrawOutline(x + size + spacing * 3, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].RPO.ToString("f2"), c, font);
                            if (PlayerDescriptionManager.Instance.List[name].StrikeRate2 >= 0)
                            {
                                DrawOutline(x + size + spacing * 4, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].StrikeRate2.ToString("f2"), c, font);
                            }
                            else
                            {
                                DrawOutline(x + size + spacing * 4, 73 + n * (height + 5), "-", c, font);
                            }

                            if (parent.Mode == GameInstance.GameMode.Test)
                            {
                                DrawOutline(x + size + spacing * 5, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls, c, font);
                                DrawOutline(x + size + spacing * 6, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].TenWicketHauls, c, font);
                            }
                            else
                            {
                                DrawOutline(x + size + spacing * 5, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].FourWicketHauls, c, font);
                                DrawOutline(x + size + spacing * 6, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].FiveWicketHauls, c, font);
                            }

                            n++;

                            Gl.glTranslatef(0, 2, 0);
                        }

                        count++;
                    }

                    Gl.glTranslatef(0, -30, 0);
                }
                else
                {
                    text = "There are no records to show.";
                    p = font.MeasureString(text);

                    OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, boxColour);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    DrawOutline(OpenGL.Width / 2 - p[0] / 2, OpenGL.Height / 2 + p[1] / 2, text, Colour.White, font);
                }
            }
            else if (mode == 2) // Fielding records
            {
                if (valid.Count > 0)
                {
                    // x position of name column
                    int x;
                    int size;

                    // determine the column widths
                    x = 35;
                    size = 100;

                    foreach (string name in this.valid)
                    {
                        int[] h = font.MeasureString(name);
                        if (h[0] + 20 > size)
                        {
                            size = h[0] + 20;
                        }

                        count++;
                    }
                    count = 0;

                    // Three fielding columns follow the name. At a width of 1024 with size 180
                    // they sit 724 / 3 = 241 pixels apart.
                    int spacing = (OpenGL.Width - x - x - size - 50) / 3;

                    // draw fielding records here
                    Gl.glTranslatef(0, 30, 0);

                    DrawOutline(x, 73, "Name", Colour.Yellow, font);
                    DrawOutline(x + size, 73, "Catches", Colour.Yellow, font);
                    DrawOutline(x + size + spacing, 73, "Runouts", Colour.Yellow, font);
                    DrawOutline(x + size + spacing * 2, 73, "Stumpings", Colour.Yellow, font);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    foreach (string name in this.valid)
                    {
                        if (count >= start && count < start + displayed)
                        {
                            if (count % 2 == 0)
                            {
                                Gl.glColor3f(0.0f, 0.0f, 0.25f);
                            }
                            else
                            {
                                Gl.glColor3f(0.0f, 0.25f, 0.0f);
                            }

                            if (count % 2 == 0)
                            {
                                GameStateMenu.DrawButton4(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }
                            else
                            {
                                GameStateMenu.DrawButton3(x - 5, 73 + n * (height + 5) - height - 2, OpenGL.Width - 60, 73 + n * (height + 5) + 2);
                            }

                            Gl.glTranslatef(0, -2, 0);

                            Colour c = Colour.White;
                            if (parent.IsCareer)
                            {
                                if (parent.FindCareerPlayer() == name)
                                {
                                    c = Colour.Red_;
                                }
                            }

                            Gl.glColor3f(1.0f, 1.0f, 1.0f);

                            DrawOutline(x, 73 + n * (height + 5), name, c, font);

                            DrawOutline(x + size, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Catches, c, font);
                            DrawOutline(x + size + spacing, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Runouts, c, font);
                            DrawOutline(x + size + spacing * 2, 73 + n * (height + 5), "" + PlayerDescriptionManager.Instance.List[name].Stumpings, c, font);

                            n++;

                            Gl.glTranslatef(0, 2, 0);
                        }

                        count++;
                    }

                    Gl.glTranslatef(0, -30, 0);
                }
                else
                {
                    text = "There are no records to show.";
                    p = font.MeasureString(text);

                    OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, boxColour);

                    Gl.glColor3f(1.0f, 1.0f, 1.0f);

                    DrawOutline(OpenGL.Width / 2 - p[0] / 2, OpenGL.Height / 2 + p[1] / 2, text, Colour.White, font);
                }
            }
            else if (mode == 3) // Tournaments records
            {
                // The labels are centred on the same thirds of the width as the period and pool
                // arrows CreateMenu placed.
                p = font.MeasureString("PERIOD " + time);

                OpenGL.DrawButton(OpenGL.Width / 3 - p[0] / 2 - 5, 52, OpenGL.Width / 3 + p[0] / 2 + 5, 82, boxColour);
                DrawOutline(OpenGL.Width / 3 - p[0] / 2, 67 + p[1] / 2, "PERIOD " + time, Colour.Yellow, font);

                p = font.MeasureString("POOL " + pool);

                OpenGL.DrawButton(OpenGL.Width / 3 * 2 - p[0] / 2 - 5, 52, OpenGL.Width / 3 * 2 + p[0] / 2 + 5, 82, boxColour);
                DrawOutline(OpenGL.Width / 3 * 2 - p[0] / 2, 67 + p[1] / 2, "POOL " + pool, Colour.Yellow, font);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                // x position of the first column
                int x;
                int y = 78 + 20 + 20;

                if (parent.IsSeries)
                {
                    y -= 20;
                }

                Gl.glColor3f(1, 1, 0);

                List<string> teams = new List<string>();
                // teams holds the team ids of the selected pool in key order. The loop variable
                // team shadows the team field here, so the selector position plays no part in this
                // mode.
                foreach (string team in parent.PrevTeams[time][pool].Keys)
                {
                    teams.Add(team);
                }

                int maxNameLength = 0;
                for (int i = 0; i < teams.Count; i++)
                {
                    maxNameLength = Math.Max(maxNameLength, font.MeasureString(teams[i])[0]);
                }

                // The columns after the longest team name share the rest of the width. There are 5
                // in Test (P, W, L, D, Pt) and 6 otherwise, adding NRR, plus one for BP when the
                // domestic league has points rules. The local spacing here is that extra count,
                // not pixels. Example: width 1024, longest name 200, non-Test with BP gives (1024
                // - 25 - 200 - 20) / 7 = 111.
                int columnSpace = OpenGL.Width - 25 - maxNameLength - 20;
                int t = (parent.Mode == GameInstance.GameMode.Test)?(5):(6);

                int spacing = 0;
                if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                {
                    spacing = 1;
                }
                int columnWidth = columnSpace / (t + spacing);

                x = 25;

                x += maxNameLength + 20;

                int x2 = x;

                // Series games draw the headings 20 pixels higher (at 83 instead of 103), matching
                // rows that also start 20 higher below.
                if (parent.IsSeries)
                {
                    DrawOutline(x2, 83, "P", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 83, "W", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 83, "L", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 83, "D", Colour.Yellow, font); x2 += columnWidth;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x2, 83, "BP", Colour.Yellow, font); x2 += columnWidth;
                    }
                    DrawOutline(x2, 83, "Pt", Colour.Yellow, font); x2 += columnWidth;
                    if (parent.Mode != GameInstance.GameMode.Test)
                    {
                        DrawOutline(x2, 83, "NRR", Colour.Yellow, font);
                    }
                }
                else
                {
                    DrawOutline(x2, 103, "P", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 103, "W", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 103, "L", Colour.Yellow, font); x2 += columnWidth;
                    DrawOutline(x2, 103, "D", Colour.Yellow, font); x2 += columnWidth;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x2, 103, "BP", Colour.Yellow, font); x2 += columnWidth;
                    }
                    DrawOutline(x2, 103, "Pt", Colour.Yellow, font); x2 += columnWidth;
                    if (parent.Mode != GameInstance.GameMode.Test)
                    {
                        DrawOutline(x2, 103, "NRR", Colour.Yellow, font);
                    }
                }

                Gl.glColor3f(1, 1, 1);

                // get the right order
                List<int> order = new List<int>();
                for (int c = 0; c < teams.Count; c++)
                {
                    order.Add(c);
                }

                // order holds indexes into teams, so the sorts reorder positions without moving
                // team ids. Without a domestic league, teams rank by Points, with ties broken by
                // higher net run rate outside Test. With a domestic league they rank by _Points,
                // then Wins, then Draws. Both are exchange sorts like the one in CreateMenu, and
                // CalculateNRR is recomputed for every comparison.
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                {
                    for (int i = 0; i < teams.Count; i++)
                    {
                        for (int j = i + 1; j < teams.Count; j++)
                        {
                            if (parent.PrevTeams[time][pool][teams[order[j]]].Points > parent.PrevTeams[time][pool][teams[order[i]]].Points)
                            {
                                int temp = order[i];
                                order[i] = order[j];
                                order[j] = temp;
                            }
                            else if (parent.Mode != GameInstance.GameMode.Test && parent.PrevTeams[time][pool][teams[order[j]]].Points == parent.PrevTeams[time][pool][teams[order[i]]].Points && parent.PrevTeams[time][pool][teams[order[j]]].CalculateNRR(parent.MaximumOvers) > parent.PrevTeams[time][pool][teams[order[i]]].CalculateNRR(parent.MaximumOvers))
                            {
                                int temp = order[i];
                                order[i] = order[j];
                                order[j] = temp;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < teams.Count; i++)
                    {
                        for (int j = i + 1; j < teams.Count; j++)
                        {
                            if (parent.PrevTeams[time][pool][teams[order[j]]]._Points > parent.PrevTeams[time][pool][teams[order[i]]]._Points)
                            {
                                int temp = order[i];
                                order[i] = order[j];
                                order[j] = temp;
                            }
                            else if (parent.PrevTeams[time][pool][teams[order[j]]]._Points == parent.PrevTeams[time][pool][teams[order[i]]]._Points)
                            {
                                if (parent.PrevTeams[time][pool][teams[order[j]]].Wins > parent.PrevTeams[time][pool][teams[order[i]]].Wins ||
                                    (parent.PrevTeams[time][pool][teams[order[j]]].Wins == parent.PrevTeams[time][pool][teams[order[i]]].Wins && parent.PrevTeams[time][pool][teams[order[j]]].Draws > parent.PrevTeams[time][pool][teams[order[i]]].Draws))
                                { 
                                    int temp = order[i];
                                    order[i] = order[j];
                                    order[j] = temp;
                                }
                            }
                        }
                    }
                }

                int[] hp = font.MeasureString("P");

                // Rows start at 110, or 90 in a series, plus one row step of font height + 20.
                // With a 16-pixel font the first row's text sits at 146 and its stripe runs from
                // 114 to 148.
                y = 80 + 20 + 10;
                if (parent.IsSeries)
                {
                    y -= 20;
                }

                y += hp[1] + 20;

                // Every team in the pool is drawn, with no scrolling. Stripes alternate by ranked
                // position.
                for (int i = 0; i < teams.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        GameStateMenu.DrawButton4(18, y + 2 - (hp[1] + 20) + 2, OpenGL.Width - 18, y + 2);
                    }
                    else
                    {
                        GameStateMenu.DrawButton3(18, y + 2 - (hp[1] + 20) + 2, OpenGL.Width - 18, y + 2);
                    }

                    Gl.glTranslatef(0, -2, 0);

                    Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

                    Colour c = Colour.White;

                    DrawOutline(25, y, teams[order[i]], c, font);

                    // id counts columns after Played, so an optional BP column shifts Pt and NRR
                    // right by one. These tests repeat the conditions the headings used, keeping
                    // values under their labels.
                    int id = 1;
                    DrawOutline(x, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].Played, c, font);
                    DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].Wins, c, font); id++;
                    DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].Losses, c, font); id++;
                    DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].Draws, c, font); id++;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].BP.ToString("f2"), c, font); id++;
                    }
                    // Points is printed as stored when there is no domestic league, and _Points
                    // with two decimals otherwise; each is the field its sort ranked by.
                    if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                    {
                        DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]].Points, c, font); id++;
                    }
                    else
                    {
                        DrawOutline(x + columnWidth * id, y, "" + parent.PrevTeams[time][pool][teams[order[i]]]._Points.ToString("f2"), c, font); id++;
                    }
                    if (parent.Mode != GameInstance.GameMode.Test)
                    {
                        DrawOutline(x + columnWidth * id, y, string.Format("{0:0.00}", parent.PrevTeams[time][pool][teams[order[i]]].CalculateNRR(parent.MaximumOvers)), c, font);
                    }

                    y += hp[1] + 20;

                    Gl.glTranslatef(0, 2, 0);
                }
            }

            Gl.glTranslatef(0, -7, 0);

            displayed = (OpenGL.Height - 77 - 88 - 0) / (height + 5);


            if (this.mode != 3 && this.mode != 4)
            {
                // The track bar is made lazily with range 0 to valid.Count and a page of displayed
                // rows, and mode switches set it to null to force a fresh one. A result other than
                // -1 from Update becomes the new start. CreateMenu then re-runs filtering and
                // sorting.
                if (this.bar == null)
                {
                    this.bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid.Count, 0, displayed);
                }

                int result = this.bar.Update();
                if (result != -1)
                {
                    this.start = result;

                    this.CreateMenu();
                }

                this.bar.Draw();
            }

            int[] measured;
            string message;

            // Export messages draw over everything except the cursor. ProcessInput clears error on
            // the next click or key press.
            if (this.error == 0)
            {
                OpenGL.DrawBox(0f, 0f, OpenGL.Width, OpenGL.Height, this.black);

                message = "Tournament results successfully exported!";
                measured = font.MeasureString(message);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, boxColour);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                font.DrawString(OpenGL.Width / 2 - measured[0] / 2, OpenGL.Height / 2 + measured[1] / 2, message, 0);
            }
            else if (this.error == 1)
            {
                OpenGL.DrawBox(0f, 0f, OpenGL.Width, OpenGL.Height, this.black);

                message = "Error exporting tournament results.";
                measured = font.MeasureString(message);

                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, boxColour);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);

                font.DrawString(OpenGL.Width / 2 - measured[0] / 2, OpenGL.Height / 2 + measured[1] / 2, message, 0);
            }

            // The cursor is drawn last so it stays on top of the menus and messages.
            Gl.glColor3f(1, 1, 1);
            Spritesheet ss = SpritesheetManager.Instance.GetSpriteSheet("gui");
            ss.BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }

        protected static Colour mselect = new Colour(0.0f, 0.69f, 0.73f, 0.5f);
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
    }
}
