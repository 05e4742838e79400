/*
 * Shows a statistics screen built from the batting, bowling and innings history tables: a batting
 * table, a bowling table and a format summary, filtered by game format, team group and single
 * team. ProcessInput loads batting data on its first call. After that it turns clicks and typed
 * keys into changes of mode, format, teamType, steam or the search text, each followed by a
 * refetch into batData or bowlData, the shared valid name list, and a CreateMenu rebuild.
 * ProcessVisual draws the view that mode selects from those lists, paging from start and driving a
 * track bar. valid must stay index-aligned with batData or bowlData, so each fetch, removal and
 * sort moves both together.
 */
using System;
using System.IO;

using System.Collections.Generic;


using Tao.OpenGl;
using Tao.Sdl;
using Resources.Sprites;
using Utility.Graphics;
using Utility.Input;

using GameEngine;

using Cricket.Main.GameObject;
using GameEngine.Database;

namespace Cricket.Main
{
    /// <summary>
    /// Inherits from GameStateMenu; parent, ao and aq used below are not declared here, and all of
    /// this screen's own view state lives in the fields that follow.
    /// </summary>
    public class GameStateCumulative : GameStateMenu
    {
        /// <summary>
        /// Index into TEAM_TYPE, read by GenerateIn: 0 applies no team filter, 1 limits queries to
        /// teams whose Type is Country, and 2 limits them to Domestic teams.
        /// </summary>
        private int teamType = 0;
        /// <summary>
        /// Player names for the current list view, in the same order as batData (mode 0) or
        /// bowlData (mode 1); each fetch replaces it, so after the format view is built it holds
        /// the bowling names.
        /// </summary>
        List<string> valid;
        /// <summary>
        /// Copies of valid taken at the end of FetchBatData and FetchBowlingData, so the format
        /// summary can still name the top batsman after the bowling fetch has replaced valid.
        /// </summary>
        List<string> validBat;
        List<string> validBowl;
        /// <summary>
        /// Clickable controls, rebuilt from scratch by CreateMenu whenever the state that decides
        /// their flags changes.
        /// </summary>
        List<MenuOption> option;
        /// <summary>
        /// Teams seen in the current format's history. FetchBatData recreates it and
        /// FetchBowlingData only adds to it; steam is kept only while it appears here.
        /// </summary>
        List<string> teams;
        /// <summary>
        /// Selected single team, or null for all teams; when set, it adds a team condition to the
        /// per-player queries and appears in export file names.
        /// </summary>
        string steam;
        /// <summary>
        /// Labels shown on the team-type button, indexed by teamType; its length sets the wrap when
        /// the button cycles.
        /// </summary>
        private static string[] TEAM_TYPE = { "ALL", "COUNTRY", "DOMESTIC" };
        /// <summary>
        /// Surname search text typed into the search box; empty means no search is active.
        /// </summary>
        private string n = "";
        private string oldN = "";
        /// <summary>
        /// Semi-transparent fill drawn over the whole screen behind the export result message.
        /// </summary>
        private Colour black = new Colour(0, 0, 0, 0.25f);
        /// <summary>
        /// Export outcome: -1 none, 0 written, 1 failed. While it is not -1, ProcessInput handles
        /// nothing but the next click or key, which sets it back to -1.
        /// </summary>
        private int error = -1;
        /// <summary>
        /// Index into GameInstance.GAME_MODE_ID and VALID_MODE_ID; every history query filters on
        /// mode equal to it, and CLEAR deletes only rows with this value.
        /// </summary>
        private int format = 1;
        #region Accessors
        /// <summary>
        /// Index into valid of the first row drawn; the paging buttons, the search and the track
        /// bar all set it.
        /// </summary>
        private int start;
        /// <summary>
        /// Current view: 0 is the batting table, 1 the bowling table, 2 the format summary. The
        /// search box, team selector, paging arrows and track bar exist only while it is below 2.
        /// </summary>
        private int mode;
        /// <summary>
        /// Row index of the last search hit, -1 when there is none; FindNext resumes just after it
        /// and ProcessVisual paints that row in IndianRed.
        /// </summary>
        public int lastFound = -1;
        protected static Colour mselect = new Colour(0, 0.69f, 0.73f, 0.5f),
			                light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f),
		                    dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f),
                            light = new Colour(0.35f, 0.35f, 0.35f, 0.75f),
                            dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);

        /// <summary>
        /// Vertical track bar for the list views; it is set to null whenever the row count may
        /// change, so ProcessVisual builds a new one sized to valid.Count.
        /// </summary>
        private MenuTrackBar bar;
        /// <summary>
        /// Set by a click in the surname box; while true and mode is below 2, ProcessInput treats
        /// key presses as search text.
        /// </summary>
        private bool edit = false;
        private string time;
        private string pool;
        /// <summary>
        /// Read by GetTeam as a 1-based position in its team ordering.
        /// </summary>
        private int team;
        /// <summary>
        /// Batting totals per player, aligned with valid after FetchBatData and sorted by runs,
        /// highest first.
        /// </summary>
        public List<BatData> batData;
        /// <summary>
        /// Bowling totals per player, aligned with valid after FetchBowlingData and sorted by
        /// wickets, highest first.
        /// </summary>
        public List<BowlData> bowlData;

        /// <summary>
        /// Lines of the format summary as title/value pairs, titles at even indices and values at
        /// odd ones; ProcessVisual relies on this for colour and spacing.
        /// </summary>
        public List<string> formatData;
        #endregion
        /// <summary>
        /// Sets ao so that the first ProcessInput call loads batting data and builds the menu
        /// before any input is handled.
        /// </summary>
        public GameStateCumulative()
		{
			ao = true;
		}
        /// <summary>
        /// Doubles every double quote so the value can sit inside the double-quoted string literals
        /// the queries build; for example a"b becomes a""b. Null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\"", "\"\"");
        }
        /// <summary>
        /// Callback for the cancel choice of the CLEAR dialog; changes nothing.
        /// </summary>
        private void ProcessNone() { }
        /// <summary>
        /// Callback for the confirm choice of the CLEAR dialog. It deletes the current format's
        /// rows from all three history tables, then refetches whatever the current mode shows and
        /// resets paging and search, so no row index points past the emptied lists.
        /// </summary>
        private void ProcessClear()
        {
            DatabaseManager.Instance.ExecuteCommand("main", "delete from batting_history where mode = " + format);
            DatabaseManager.Instance.ExecuteCommand("main", "delete from bowling_history where mode = " + format);
            DatabaseManager.Instance.ExecuteCommand("main", "delete from innings_history where mode = " + format);
            // The format view refetches both lists before FetchFormatData because that method
            // fetches only a list that is null or empty, and would otherwise summarise the old
            // data.
            switch (mode)
            {
                case 0: FetchBatData(); start = 0; lastFound = -1; CreateMenu(); break;
                case 1: FetchBowlingData(); start = 0; lastFound = -1; CreateMenu(); break;
                case 2: FetchBatData(); FetchBowlingData(); FetchFormatData(); start = 0; lastFound = -1; CreateMenu(); break;
            }
        }
        /// <summary>
        /// Returns the position of time among the parent.PrevTeams keys in enumeration order, or -1
        /// when no key compares equal.
        /// </summary>
        private int GetTimeIndex(string time)
        {
            int idx = 0;
            foreach (string key in parent.PrevTeams.Keys)
            {
                if (key.CompareTo(time) == 0) return idx;
                idx++;
            }
            return -1;
        }
        /// <summary>
        /// Inverse of GetTimeIndex: the key at position idx in the same enumeration order, or null
        /// when idx is negative or past the last key.
        /// </summary>
        private string GetTime(int idx)
        {
            int i = 0;
            foreach (string key in parent.PrevTeams.Keys)
            {
                if (i == idx) return key;
                i++;
            }
            return null;
        }
        /// <summary>
        /// Position of the last PrevTeams key; -1 when there are no keys.
        /// </summary>
        private int GetLastTimeIndex()
        {
            return parent.PrevTeams.Keys.Count - 1;
        }
        /// <summary>
        /// Same search as GetTimeIndex one level down, over the keys stored under time; the
        /// PrevTeams indexer runs before the loop, so time must already be a key there.
        /// </summary>
        private int GetPoolIndex(string time, string pool)
        {
            int idx = 0;
            foreach (string key in parent.PrevTeams[time].Keys)
            {
                if (key.CompareTo(pool) == 0) return idx;
                idx++;
            }
            return -1;
        }
        /// <summary>
        /// Position of the last key stored under time, or -1 if there are none.
        /// </summary>
        private int GetLastPoolIndex(string time)
        {
            return parent.PrevTeams[time].Keys.Count - 1;
        }
        /// <summary>
        /// The key at position idx under time, or null when idx is out of range.
        /// </summary>
        private string GetPool(string time, int idx)
        {
            int i = 0;
            foreach (string key in parent.PrevTeams[time].Keys)
            {
                if (i == idx) return key;
                i++;
            }
            return null;
        }
        /// <summary>
        /// Counts one plus the entries in the order GetTeam walks: every key under each TeamList
        /// entry, then every PrevTeams team key that is not among those. A key missing from
        /// TeamList adds one each time it appears. Example: keys A and B under TeamList and B and C
        /// under PrevTeams give 1 + 2 + 1 = 4.
        /// </summary>
        private int GetTeams()
        {
            string toReturn = string.Empty;
            List<string> ts = new List<string>();
            int length = 1;
            foreach (string key in parent.TeamList.Keys)
            {
                foreach (string poolKey in parent.TeamList[key].Keys)
                {
                    length++;
                    ts.Add(poolKey);
                }
            }
            foreach (string key in parent.PrevTeams.Keys)
            {
                foreach (string poolKey in parent.PrevTeams[key].Keys)
                {
                    foreach (string teamKey in parent.PrevTeams[key][poolKey].Keys)
                    {
                        if (!ts.Contains(teamKey))
                            length++;
                    }
                }
            }
            return length;
        }
        /// <summary>
        /// Walks the TeamList keys, then the PrevTeams keys not already seen, in the same order as
        /// GetTeams, and returns the key whose 1-based position equals the team field. With the
        /// GetTeams example, team 1 is A, 2 is B and 3 is C; a position of 0 or past the end yields
        /// an empty string.
        /// </summary>
        private string GetTeam(int teamNumber)
        {
            string toReturn = string.Empty;
            int i = 0;
            List<string> ts = new List<string>();
            foreach (string key in parent.TeamList.Keys)
            {
                foreach (string poolKey in parent.TeamList[key].Keys)
                {
                    ts.Add(poolKey);
                    if (i + 1 == team)
                    {
                        toReturn = poolKey;
                        break;
                    }
                    i++;
                }
                // The inner break leaves only the pool loop, so this check carries the hit out of
                // the outer loop.
                if (toReturn.Length > 0 && i + 1 == team) return toReturn;
            }
            foreach (string key in parent.PrevTeams.Keys)
            {
                foreach (string poolKey in parent.PrevTeams[key].Keys)
                {
                    foreach (string teamKey in parent.PrevTeams[key][poolKey].Keys)
                    {
                        if (!ts.Contains(teamKey))
                        {
                            if (i + 1 == team)
                            {
                                toReturn = teamKey;
                                break;
                            }
                            i++;
                        }
                    }
                    // Carries a hit found in the innermost loop out through the pool loop.
                    if (toReturn.Length > 0 && i + 1 == team) return toReturn;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Finds the team that holds a player name. It checks, in this order, the Players of each
        /// team keyed under TeamList, then their StartingLineup, then the Players of teams keyed
        /// under PrevTeams. The first name that CompareTo reports equal wins; it returns null when
        /// no list holds the name.
        /// </summary>
        private string FindTeam(string player)
        {
            string toReturn = string.Empty;
            foreach (string key in parent.TeamList.Keys)
            {
                foreach (string poolKey in parent.TeamList[key].Keys)
                {
                    foreach (string playerKey in Cricket.Main.GameObject.TeamManager.Instance.TeamList[poolKey].Players)
                    {
                        if (playerKey.CompareTo(player) == 0) return poolKey;
                    }
                }
            }
            foreach (string key in parent.TeamList.Keys)
            {
                foreach (string poolKey in parent.TeamList[key].Keys)
                {
                    foreach (string playerKey in Cricket.Main.GameObject.TeamManager.Instance.TeamList[poolKey].StartingLineup)
                    {
                        if (playerKey.CompareTo(player) == 0) return poolKey;
                    }
                }
            }
            foreach (string key in parent.PrevTeams.Keys)
            {
                foreach (string poolKey in parent.PrevTeams[key].Keys)
                {
                    foreach (string teamKey in parent.PrevTeams[key][poolKey].Keys)
                    {
                        foreach (string playerKey in Cricket.Main.GameObject.TeamManager.Instance.TeamList[teamKey].Players)
                        {
                            if (playerKey.CompareTo(player) == 0) return teamKey;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Rebuilds option from mode, format, teamType, valid, teams and n, so it must run after
        /// any of these changes and after a fetch has created valid and teams. The last flag of
        /// each control is true for the tab matching mode, for EXPORT when valid is empty, for a
        /// format arrow at its end of GAME_MODE_ID, for the team arrows when teams is empty, and
        /// for the search arrow when n is empty.
        /// </summary>
        public void CreateMenu()
        {
            option = new List<MenuOption>();
            if (mode != 2)
            {
                // Paging arrows at the right edge, with indices 0 and 1; the format view has no
                // list to page, so it gets no arrows.
                option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, 60, OpenGL.Width - 40 + 12, 85, 0, false, "gui", "gui", "up"));
                option.Add(new MenuOptionImage(OpenGL.Width - 40 - 12, OpenGL.Height - 80, OpenGL.Width - 40 + 12, OpenGL.Height - 55, 1, false, "gui", "gui", "down"));
            }
            // Seven 100-pixel buttons with 5-pixel gaps span 7*100 + 6*5 = 730 pixels, so starting
            // 365 left of centre centres the row.
            int xCoord = (OpenGL.Width/2) - 365;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, TEAM_TYPE[teamType], (int)GameState.MenuOptionID.CUMULATIVE_TEAM_TYPE, false));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "BATTING", (int)GameState.MenuOptionID.CUMULATIVE_VIEW_BAT, mode == 0));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "BOWLING", (int)GameState.MenuOptionID.CUMULATIVE_VIEW_BOWL, mode == 1));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "FORMAT", (int)GameState.MenuOptionID.CUMULATIVE_VIEW_FORMAT, mode == 2));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "CLEAR", (int)GameState.MenuOptionID.CUMULATIVE_CLEAR, false));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "EXPORT", (int)GameState.MenuOptionID.CUMULATIVE_EXPORT, (valid.Count == 0)));
            xCoord += 105;
            option.Add(new MenuOption(xCoord, OpenGL.Height - 30, xCoord + 100, OpenGL.Height - 1, "RETURN", (int)GameState.MenuOptionID.GENERIC_RETURN, false));

            // The format arrows sit on either side of the label box ProcessVisual draws from x 70
            // to 270: the left arrow at 35, the right one at 35+240 = 275.
            xCoord = 35;
            option.Add(new MenuOptionImage(xCoord, 57, xCoord + 30, 87, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_LEFT, format == 0, "gui", "gui", "prev"));
            xCoord += 200 + 40;
            option.Add(new MenuOptionImage(xCoord, 57, xCoord + 30, 87, (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT, format == (GameInstance.GAME_MODE_ID.Length - 1), "gui", "gui", "next"));
            if (mode < 2)
            {
                // Team arrows flank the team name box: the left one at 275+35 = 310, the right one
                // at Width-95, just past the box's right edge at Width-100.
                xCoord += 35;
                option.Add(new MenuOptionImage(xCoord, 57, xCoord + 30, 87, (int)GameState.MenuOptionID.CUMULATIVE_TEAM_LEFT, (teams.Count == 0), "gui", "gui", "prev"));
                xCoord = OpenGL.Width - 100 +5;
                option.Add(new MenuOptionImage(xCoord, 57, xCoord+30, 87, (int)GameState.MenuOptionID.CUMULATIVE_TEAM_RIGHT, (teams.Count == 0), "gui", "gui", "next"));
            }
            if (mode < 2)
            {
                // The search arrow sits on the surname box row, y 92 to 122, the same band the
                // click test in ProcessInput uses.
                xCoord = OpenGL.Width - 100 +5;
                option.Add(new MenuOptionImage(xCoord, 92, xCoord + 30, 122, (int)GameState.MenuOptionID.CUMULATIVE_SEARCH, String.IsNullOrEmpty(n), "gui", "gui", "next"));
            }
        }
        /// <summary>
        /// Adds a comma every three digits from the right by walking the decimal string backwards
        /// and prepending characters; count is the number of digits already placed. Example
        /// 1234567: after 7, 6 and 5 count is 3, so a comma goes in, and again after 4, 3 and 2,
        /// giving 1,234,567. Values under 1000 come back unchanged.
        /// </summary>
        public string Split(int value)
        {
            string rev = "" + value;
            string ret = "";
            int count = 0;
            for (int i = rev.Length - 1; i >= 0; i--)
            {
                if (count > 0 && count % 3 == 0)
                {
                    ret = ',' + ret;
                }
                ret = rev[i] + ret;
                count++;
            }
            return ret;
        }
        /// <summary>
        /// Replaces the first word of a multi-word name with its first character and keeps the
        /// other words: First Last becomes F Last, and First Middle Last becomes F Middle Last. A
        /// one-word name, or an empty string, is returned as given.
        /// </summary>
        public string Squash(string name)
        {
            string[] parse = name.Split(' ');
            if (parse.Length > 1)
            {
                name = parse[0][0] + "";
                for (int j = 1; j < parse.Length; j++)
                {
                    name += " " + parse[j];
                }
            }
            return name;
        }
        /// <summary>
        /// Builds the SQL fragment that limits a query to teams of the selected type; queries
        /// append it to both the outer select and the subquery. teamType 0 returns null, which
        /// string concatenation turns into nothing, so no filter applies. Otherwise every
        /// TeamManager team whose Type matches is escaped and quoted, so teams X and Y give: and
        /// team in ("X","Y").
        /// </summary>
        private string GenerateIn()
        {
            if (teamType == 0)
                return null;
            string ts = "";
            foreach (string key in TeamManager.Instance.TeamList.Keys)
            {
                if ((teamType == 1 && TeamManager.Instance.TeamList[key].Type == Team.TeamType.Country)
                    || (teamType == 2 && TeamManager.Instance.TeamList[key].Type == Team.TeamType.Domestic))
                {
                    ts = ts + (ts.Length > 0 ? "," : "") + "\"" + EscapeSql(key) + "\"";
                }
            }
            return " and team in (" + ts + ")";
        }
        /// <summary>
        /// Builds six title/value pairs for the format view: most runs, most wickets, best batting
        /// innings, best bowling figures, and the highest and lowest team totals. The first two
        /// come from batData and bowlData. The other four query the history tables directly for the
        /// current format and team type, without steam.
        /// </summary>
        public void FetchFormatData()
        {
            // Each fetch replaces valid, so after both calls valid holds the bowling names; the
            // summary uses validBat and validBowl instead. A list that already has entries is
            // reused as it is.
            if (batData == null || batData.Count == 0)
                FetchBatData();
            if (bowlData == null || bowlData.Count == 0)
                FetchBowlingData();

            formatData = new List<string>();
            {
                formatData.Add("MOST PROLIFIC BATSMAN");
                int best = -1;
                for (int i = 0; i < batData.Count; i++)
                {
                    // Strict > keeps the first of equal totals. Because FetchBatData leaves
                    // batData sorted by runs, highest first, a non-empty list lands on index 0.
                    if (best == -1 || batData[i].runs > batData[best].runs)
                    {
                        best = i;
                    }
                }
                if (best != -1)
                {
                    // Dismissals are innings minus not-outs, and an average over zero or fewer
                    // shows as '-'. Example: 10 innings, 2 not out and 300 runs give 8 outs and
                    // AVE 37.50; 300 runs off 250 balls give S/R 120.00. balls is positive here
                    // because the fetch counts only innings with balls>0.
                    int outs = batData[best].inns - batData[best].no;
                    formatData.Add(Squash(validBat[best]) + "      INN: " + Split(batData[best].inns) + "  N/O: " + Split(batData[best].no) 
                        + "  RUNS: " + Split(batData[best].runs) + "  H/S: " + batData[best].hs
                        + (batData[best].hsNO ? "*" : "")
                        + "  AVE: " + (outs <= 0 ? "-" : "" + ((float)(batData[best].runs) / (float)(outs)).ToString("f2")) + "  S/R: " + ((float)(batData[best].runs) / (float)(batData[best].balls) * 100f).ToString("f2")
                        + "  50x" + Split(batData[best].fifties) + "  100x" + Split(batData[best].hundreds) + "  4x" + Split(batData[best].fours)
                        + "  6x" + Split(batData[best].sixes));
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
            {
                int best = -1;
                for (int i = 0; i < bowlData.Count; i++)
                {
                    // Most wickets, first of equals; bowlData is already sorted by wickets, so
                    // this is index 0 whenever there is data.
                    if (best == -1 || bowlData[i].wkt > bowlData[best].wkt)
                    {
                        best = i;
                    }
                }
                formatData.Add("MOST PROLIFIC BOWLER");
                if (best != -1)
                {
                    // AVE is runs per wicket, ECO is runs per six balls and S/R is balls per
                    // wicket; with 150 runs, 5 wickets and 180 balls they read 30.00, 5.00 and
                    // 36.00. With no wickets, AVE and S/R show '-'.
                    formatData.Add(Squash(validBowl[best]) + "      INN: " + Split(bowlData[best].inns) + "  WKT: " + Split(bowlData[best].wkt) 
                        + "  RUNS: " + Split(bowlData[best].runs) + "  BALLS: " + Split(bowlData[best].balls)
                        + "  AVE: " + (bowlData[best].wkt <= 0 ? "-" : "" + ((float)(bowlData[best].runs) / (float)(bowlData[best].wkt)).ToString("f2")) + "  ECO: " + ((float)(bowlData[best].runs) / (float)(bowlData[best].balls) * 6f).ToString("f2")
                        + "  S/R: " + (bowlData[best].wkt <= 0 ? "-" : "" + ((float)(bowlData[best].balls) / (float)(bowlData[best].wkt)).ToString("f2"))
                        + "  4x" + Split(bowlData[best].fours) + "  5x" + Split(bowlData[best].fives));
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
            {
                // Rows from the single innings with the most runs in this format. GenerateIn is
                // added to both the subquery and the outer query, so the maximum and the rows come
                // from the same team group.
                List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main",
                    "select distinct player, runs, balls, not_out, team from batting_history where mode=" + format + " and runs = (select max(runs) from batting_history where mode=" + format + GenerateIn() + ")" + GenerateIn());
                int best = -1;
                if (result != null && result.Count > 0)
                {
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (best == -1 || int.Parse(result[i][3].ToString()) == 1)
                        {
                            best = i;
                            break;
                        }
                    }
                }
                formatData.Add("BEST BATTING");
                if (best != -1)
                {
                    // Rendered as the short name, the runs, '*' if not out, the balls in brackets,
                    // then the team column after vs.
                    formatData.Add(Squash(result[best][0].ToString()) + " " + result[best][1].ToString() + (result[best][3].ToString() == "1" ? "*" : "") + " (" + result[best][2].ToString() + ") vs " + result[best][4]);
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
            {
                // Rows from the innings with the most wickets; among those the loop keeps the row
                // with the fewest runs conceded, so 6 for 30 beats 6 for 45.
                List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main",
                    "select distinct player, wickets, runs, team from bowling_history where mode=" + format + " and wickets = (select max(wickets) from bowling_history where mode=" + format + GenerateIn() + ")" + GenerateIn());
                int best = -1;
                if (result != null && result.Count > 0)
                {
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (best == -1 || int.Parse(result[i][2].ToString()) < int.Parse(result[best][2].ToString()))
                        {
                            best = i;
                        }
                    }
                }
                formatData.Add("BEST BOWLING");
                if (best != -1)
                {
                    formatData.Add(Squash(result[best][0].ToString()) + " " + result[best][1].ToString() + " / " + result[best][2].ToString() + " vs " + result[best][3]);
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
            {
                // Highest team total: rows at the maximum runs, keeping the one with the fewest
                // wickets lost among ties.
                List<List<object>> result2 = DatabaseManager.Instance.ExecuteQuery("main",
                    "select distinct team1, team2, runs, wickets from innings_history where mode=" + format + " and runs = (select max(runs) from innings_history where mode=" + format + GenerateIn() + ")" + GenerateIn());
                int best = -1;
                if (result2 != null && result2.Count > 0)
                {
                    for (int i = 0; i < result2.Count; i++)
                    {
                        if (best == -1 || int.Parse(result2[i][3].ToString()) < int.Parse(result2[best][3].ToString()))
                        {
                            best = i;
                        }
                    }
                }
                formatData.Add("HIGHEST TOTAL");
                if (best != -1)
                {
                    // Printed as team1, then runs / wickets, then vs team2.
                    formatData.Add(result2[best][0].ToString() + " " + result2[best][2].ToString() + " / " + result2[best][3].ToString() + " vs " + result2[best][1].ToString());
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
            {
                // Lowest team total. Innings with neither runs nor wickets cannot set the minimum;
                // among rows at that minimum, the loop keeps the one with the most wickets.
                List<List<object>> result2 = DatabaseManager.Instance.ExecuteQuery("main",
                    "select distinct team1, team2, runs, wickets from innings_history where mode=" + format + " and runs = (select min(runs) from innings_history where mode=" + format + GenerateIn() + " and (runs>0 or wickets>0))" + GenerateIn());
                int best = -1;
                if (result2 != null && result2.Count > 0)
                {
                    for (int i = 0; i < result2.Count; i++)
                    {
                        if (best == -1 || int.Parse(result2[i][3].ToString()) > int.Parse(result2[best][3].ToString()))
                        {
                            best = i;
                        }
                    }
                }
                formatData.Add("LOWEST TOTAL");
                if (best != -1)
                {
                    formatData.Add(result2[best][0].ToString() + " " + result2[best][2].ToString() + " / " + result2[best][3].ToString() + " vs " + result2[best][1].ToString());
                }
                else
                {
                    formatData.Add("No data.");
                }
            }
        }
        /// <summary>
        /// Loads bowling totals for the current format, team type and steam into bowlData, and
        /// rebuilds valid and validBowl to match. Unlike FetchBatData, it does not recreate teams:
        /// it needs the list FetchBatData created and adds bowling teams to it, so teams holds the
        /// teams from both fetches.
        /// </summary>
        public void FetchBowlingData()
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main",
                "select distinct player, team from bowling_history where mode=" + format + GenerateIn());
            valid = new List<string>();
            validBowl = new List<string>();
            bowlData = new List<BowlData>();
            if (result == null || result.Count == 0)
                return;
            for (int i = 0; i < result.Count; i++)
            {
                // Only names known to PlayerDescriptionManager are kept, and each name enters
                // valid once even if it appears with several teams.
                if (PlayerDescriptionManager.Instance.List.ContainsKey(result[i][0].ToString()))
                {
                    if(!valid.Contains(result[i][0].ToString()))
                        valid.Add(result[i][0].ToString());
                    if (!teams.Contains(result[i][1].ToString()))
                        teams.Add(result[i][1].ToString());
                }
            }
            // A selected team that no longer appears in the data falls back to all teams before
            // the per-player queries use it.
            if (!teams.Contains(steam))
                steam = null;
            // One set of queries per player; each branch appends exactly one entry, so bowlData[i]
            // lines up with valid[i] for the field writes below.
            for (int i = 0; i < valid.Count; i++)
            {
                // Totals cover only innings with balls>0; a count(*) of 0 means the player bowled
                // no ball under these filters.
                result = DatabaseManager.Instance.ExecuteQuery("main",
                    "select count(*),sum(runs), sum(balls), sum(wickets) from bowling_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + " and balls>0" + GenerateIn());
                if (result != null && result[0][0].ToString() != "0")
                {
                    bowlData.Add(new BowlData()
                    {
                        inns = int.Parse(result[0][0].ToString()),
                        runs = int.Parse(result[0][1].ToString()),
                        balls = int.Parse(result[0][2].ToString()),
                        wkt = int.Parse(result[0][3].ToString())
                    });
                    // Best figures are the innings with the most wickets. Rows are ordered by runs
                    // ascending and the first row is used, so 5/20 beats 5/35.
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                        "select wickets, runs from bowling_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=@p0" : "") + " and wickets=(select max(wickets) from bowling_history where player=\"" + EscapeSql(valid[i]) + "\" " + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + "and mode=" + format + GenerateIn() + ")" + GenerateIn() + " order by runs asc", steam);
                    bowlData[i].bWkt = int.Parse(result[0][0].ToString());
                    bowlData[i].bRuns = int.Parse(result[0][1].ToString());

                    // Counts innings with exactly four wickets, then innings with more than four,
                    // then innings with ten; the history holds innings, not matches.
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                        "select count(*) from bowling_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + " and wickets=4" + GenerateIn());
                    bowlData[i].fours = int.Parse(result[0][0].ToString());
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                        "select count(*), count(case when wickets>9 then 1 end) from bowling_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + " and wickets>4" + GenerateIn());
                    // Both counts come from the same wickets>4 rows, so an innings of ten or more
                    // is counted in fives as well as in tens.
                    bowlData[i].fives = int.Parse(result[0][0].ToString());
                    bowlData[i].tens = int.Parse(result[0][1].ToString());
                }
                else
                {
                    // Placeholder with inns 0; the pass below removes it together with its name.
                    bowlData.Add(new BowlData());
                }
            }
            // Walks backwards so that RemoveAt does not shift entries not yet checked, and removes
            // from bowlData and valid together.
            for (int i = bowlData.Count - 1; i >= 0; i--)
            {
                if (bowlData[i].inns == 0)
                {
                    bowlData.RemoveAt(i);
                    valid.RemoveAt(i);
                }
            }
            // Exchange sort, most wickets first; each swap also moves the name in valid, so the
            // lists stay aligned. Example wickets 3, 7, 5: i=0 swaps with 7 to give 7, 3, 5, then
            // i=1 swaps 3 and 5 to give 7, 5, 3.
            for (int i = 0; i < bowlData.Count; i++)
            {
                for (int j = i + 1; j < bowlData.Count; j++)
                {
                    if (bowlData[j].wkt > bowlData[i].wkt)
                    {
                        BowlData tmp = bowlData[i].Copy();
                        bowlData[i] = bowlData[j].Copy();
                        bowlData[j] = tmp;

                        string tmp2 = valid[i];
                        valid[i] = valid[j];
                        valid[j] = tmp2;
                    }
                }
            }
            // validBowl keeps this order for FetchFormatData after another fetch replaces valid.
            for (int i = 0; i < valid.Count; i++)
            {
                validBowl.Add(valid[i]);
            }
        }
        /// <summary>
        /// Loads batting totals for the current format, team type and steam into batData, and
        /// rebuilds valid, validBat and teams to match. It is the first fetch ProcessInput runs,
        /// and it creates the teams list that FetchBowlingData and CreateMenu read.
        /// </summary>
        public void FetchBatData()
        {
            List<List<object>> result = DatabaseManager.Instance.ExecuteQuery("main",
                "select distinct player, team from batting_history where mode=" + format + GenerateIn());
            valid = new List<string>();
            validBat = new List<string>();
            batData = new List<BatData>();
            // teams starts empty here and gains only the teams of players who pass the
            // PlayerDescriptionManager check.
            teams = new List<string>();
            // With no rows, valid, validBat, batData and teams stay empty rather than null, so
            // CreateMenu and ProcessVisual can still read their counts.
            if (result == null || result.Count == 0)
                return;
            for (int i = 0; i < result.Count; i++)
            {
                if (PlayerDescriptionManager.Instance.List.ContainsKey(result[i][0].ToString()))
                {
                    if(!valid.Contains(result[i][0].ToString()))
                        valid.Add(result[i][0].ToString());
                    if (!teams.Contains(result[i][1].ToString()))
                        teams.Add(result[i][1].ToString());
                }
            }
            if (!teams.Contains(steam))
                steam = null;
            for (int i = 0; i < valid.Count; i++)
            {
                // Only innings with at least one ball faced count, so a 0 off 0 adds no innings,
                // runs or not-out. The not-out count is the sum of not_out, and the highest-score
                // check below compares that column with 1.
                result = DatabaseManager.Instance.ExecuteQuery("main",
                    "select count(*),sum(runs), sum(balls), sum(fours), sum(sixes), sum(not_out) from batting_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + " and balls>0" + GenerateIn());
                if (result != null && result[0][0].ToString() != "0")
                {
                    batData.Add(new BatData()
                    {
                        inns = int.Parse(result[0][0].ToString()),
                        runs = int.Parse(result[0][1].ToString()),
                        balls = int.Parse(result[0][2].ToString()),
                        fours = int.Parse(result[0][3].ToString()),
                        sixes = int.Parse(result[0][4].ToString()),
                        no = int.Parse(result[0][5].ToString())
                    });
                    // Fifties are innings of 50 to 99 and hundreds are 100 or more, so a century
                    // is not also counted as a fifty; these two counts carry no balls>0 condition.
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                    "select count(*) from batting_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + " and runs>49 and runs<100" + GenerateIn());
                    batData[i].fifties = int.Parse(result[0][0].ToString());
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                        "select count(*) from batting_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + (steam!=null?" and team=\""+EscapeSql(steam)+"\"":"") + " and runs>99"+GenerateIn());
                    batData[i].hundreds = int.Parse(result[0][0].ToString());

                    // Rows at the player's highest score, of which only the first is read. Empty
                    // fields are replaced by 0 before parsing, and with no rows hs stays -1.
                    result = DatabaseManager.Instance.ExecuteQuery("main",
                        "select runs, not_out from batting_history where player=\"" + EscapeSql(valid[i]) + "\" and mode=" + format + " and runs=(select max(runs) from batting_history where player=\"" + EscapeSql(valid[i]) + "\" " + (steam != null ? " and team=\"" + EscapeSql(steam) + "\"" : "") + "and mode=" + format + GenerateIn() + ")" + GenerateIn());
                    int hs = -1;
                    bool no = false;
                    if (result != null && result.Count > 0 && result[0].Count > 0)
                    {
                        for (int r = 0; r < result[0].Count; r++){
                            if (result[0][r].ToString().Length == 0)
                                result[0][r] = "0";
                        }
                        hs = int.Parse(result[0][0].ToString());
                        // A highest score made not out is marked with * wherever it is shown.
                        no = (result[0][1].ToString().CompareTo("1") == 0);
                    }
                    batData[i].hs = hs;
                    batData[i].hsNO = no;
                }
                else
                {
                    batData.Add(new BatData());
                }
            }
            // Walks backwards so that RemoveAt does not shift entries not yet checked, and removes
            // placeholders from batData and valid together.
            for (int i = batData.Count - 1; i >= 0; i--)
            {
                if (batData[i].inns == 0)
                {
                    batData.RemoveAt(i);
                    valid.RemoveAt(i);
                }
            }
            // Exchange sort by runs, highest first, moving the names in valid in step.
            for (int i = 0; i < batData.Count; i++)
            {
                for (int j = i + 1; j < batData.Count; j++)
                {
                    if (batData[j].runs > batData[i].runs)
                    {
                        BatData tmp = batData[i].Copy();
                        batData[i] = batData[j].Copy();
                        batData[j] = tmp;

                        string tmp2 = valid[i];
                        valid[i] = valid[j];
                        valid[j] = tmp2;
                    }
                }
            }
            // validBat keeps the batting order for the format summary after FetchBowlingData
            // overwrites valid.
            for (int i = 0; i < valid.Count; i++)
            {
                validBat.Add(valid[i]);
            }
        }
        /// <summary>
        /// Moves the view to the next player after lastFound whose surname contains n, ignoring
        /// case; an empty n clears the search and returns to the top. Among the later rows it picks
        /// the one where the text appears earliest in the surname, the first such row on ties: for
        /// n = son, A Johnson matches at 4 and B Sonny at 0, so B Sonny wins. With no later hit it
        /// restarts once from the top.
        /// </summary>
        public void FindNext()
        {
            if(string.IsNullOrEmpty(n)) {
                lastFound = -1;
                start = 0;
                bar.SetValue(0);
                return;
            }
            // numRecords is how many rows fit: a 768-pixel screen with a 15-pixel glyph height
            // gives (768-77-88-30)/20 = 28.
            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
            int y = font.MeasureString("P")[1];
            int numRecords = (OpenGL.Height - 77 - 88 - 30) / (y + 5);

            // A new bar is made on each search, so its range matches the current valid.Count.
            bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid.Count, 0, numRecords);

            string surNam = n.ToLower();
            int found = -1;
            int minIndex = int.MaxValue;
            for (int i = lastFound + 1; i < valid.Count; i++)
            {
                // The surname is every word after the first; a one-word name is searched whole.
                string[] names = valid[i].Split(' ');
                string name = names.Length > 1 ? names[1] : names[0];
                for (int j = 2; j < names.Length; j++)
                {
                    name += " " + names[j];
                }
                name = name.ToLower();

                int index = name.IndexOf(surNam);
                if (index != -1 && index < minIndex)
                {
                    minIndex = index;
                    found = i;
                }
            }
            if (found != -1)
            {
                lastFound = found;
                start = found;
                bar.SetValue(start);
            }
            else
            {
                // Clearing lastFound and calling again searches from row 0. On that call lastFound
                // is -1, so a second miss does not recurse further.
                if (lastFound != -1)
                {
                    lastFound = -1;
                    this.FindNext();
                }
            }
        }
        /// <summary>
        /// Runs once per frame. The first call only loads batting data and builds the menu. After
        /// that, an export message takes input until it is dismissed, the surname box takes typed
        /// text while edit is on, and a left click on a control runs its case below once the button
        /// is released.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            
            if (ao)
            {
                ao = false;
                this.FetchBatData();
                this.CreateMenu();
                return;
            }
            // While an export result is shown, the next click or key dismisses it and nothing else
            // is handled this frame.
            if (error != -1)
            {
                if (SDL.MouseClicked || SDL.KeyPressed)
                {
                    error = -1;
                }
                return;
            }
            // Only the list views have the surname box, and the track bar that editing resets.
            if (edit && mode < 2)
            {
                // Enter with text runs the search and ends editing. The wait loop holds until
                // every key is released, so the same press is not read again next frame.
                if (SDL.Key(Sdl.SDLK_RETURN) && n.Length > 0)
                {
                    this.CreateMenu();
                    FindNext();
                    edit = false;
                    while (SDL.KeyPressed)
                    {
                        SDL.Update();
                    }
                }
                else if (SDL.Key(Sdl.SDLK_BACKSPACE))
                {
                    // Backspace drops the last character and restarts the search from the top,
                    // since a shorter text can match rows before the old hit.
                    if (n.Length > 0)
                    {
                        n = n.Remove(n.Length - 1);
                    }
                    this.CreateMenu();
                    lastFound = -1;
                    start = 0;
                    bar.SetValue(0);
                    FindNext();
                    while (SDL.Key(Sdl.SDLK_BACKSPACE))
                    {
                        SDL.Update();
                    }
                }
                else
                {
                    // Accepts only letters, space and comma; a held Shift makes the character
                    // upper case, and the search reruns after each accepted key.
                    if ((SDL.KeyPress >= 'a' && SDL.KeyPress <= 'z') || (SDL.KeyPress >= 'A' && SDL.KeyPress <= 'Z') || SDL.KeyPress == ' ' || SDL.KeyPress == ',')
                    {
                        if (SDL.Key(Sdl.SDLK_LSHIFT) || SDL.Key(Sdl.SDLK_RSHIFT))
                            n += char.ToUpper((char)SDL.KeyPress);
                        else
                            n += (char)SDL.KeyPress;
                        this.CreateMenu();
                        FindNext();
                    }
                    // Waits for key release whether or not the key was accepted, so rejected keys
                    // do not repeat either.
                    while (SDL.KeyPressed)
                    {
                        SDL.Update();
                    }
                }
            }
            // A press that starts inside the surname box, x 35 to Width-100 and y 92 to 122, turns
            // editing on; comparing LeftButton with OldLeftButton catches only the frame the
            // button goes down.
            if (SDL.LeftButton && !SDL.OldLeftButton && SDL.MouseX >= 35 && SDL.MouseX <= OpenGL.Width - 100 && SDL.MouseY >= 92 && SDL.MouseY <= 122)
            {
                edit = true;
            } 
            if (error != -1)
            {
                if (SDL.MouseClicked || SDL.KeyPressed)
                {
                    error = -1;
                }
                return;
            }
            // aq receives the Index of the first control under the mouse, or -1; ProcessVisual
            // passes it to each control's Draw.
            aq = -1;
            for (int i = 0; i < option.Count; i++)
            {
                if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                {
                    aq = option[i].Index;
                    break;
                }
            }
            if (SDL.MouseClicked && SDL.LeftButton && aq != -1)
            {
                // The action runs only after the button is released, so a held button fires once.
                while (SDL.LeftButton)
                {
                    SDL.Update();
                }
                switch (aq)
                {
                    // Pages up by one screen of rows, stopping at 0.
                    case (int)GameState.MenuOptionID.CUMULATIVE_TEAM_UP:
                        {
                            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int y = font.MeasureString("P")[1];
                            int numRecords = (OpenGL.Height - 77 - 88 - 30) / (y + 5);
                            start -= numRecords;
                            if (start < 0)
                            {
                                start = 0;
                            }
                            bar.SetValue(start);
                            this.CreateMenu();
                            break;
                        }
                    // Pages down by one screen, capped at valid.Count - numRecords + 1 and never
                    // below 0. With 50 rows and 28 per page, start goes from 0 to 28, is clamped
                    // to 23, and stays at 23 on later clicks.
                    case (int)GameState.MenuOptionID.CUMULATIVE_TEAM_DOWN:
                        {
                            Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
                            int y = font.MeasureString("P")[1];
                            int numRecords = (OpenGL.Height - 77 - 88 - 30) / (y + 5);

                            start += numRecords;
                            if (start > valid.Count - numRecords + 1)
                            {
                                start = valid.Count - numRecords + 1;
                            }
                            if (start < 0)
                            {
                                start = 0;
                            }
                            bar.SetValue(start);
                            this.CreateMenu();
                            break;
                        }

                    case (int)GameState.MenuOptionID.GENERIC_RETURN:
                        {
                            // Fades out, then replaces this state with the profile menu.
                            this.ModalRenderFadeOut(120);
                            parent.RemoveState();
                            parent.AddState(new GameStateProfileMenu(), false);
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_TEAM_TYPE:
                        {
                            // Cycles ALL, COUNTRY, DOMESTIC and back. The new filter changes which
                            // players exist, so the data is refetched and paging and search are
                            // reset; the format view refetches both lists first for the reason
                            // given in ProcessClear.
                            teamType = (teamType + 1) % TEAM_TYPE.Length;
                            switch (mode)
                            {
                                case 0: FetchBatData(); start = 0; lastFound = -1; CreateMenu(); break;
                                case 1: FetchBowlingData(); start = 0; lastFound = -1; CreateMenu(); break;
                                case 2: FetchBatData(); FetchBowlingData(); FetchFormatData(); start = 0; lastFound = -1; CreateMenu(); break;
                            }
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_EXPORT:
                        {
                            // Each mode writes its own file under reports in Game.APPFOLDER. The
                            // name carries steam, empty for all teams, and the current time with /
                            // and : replaced, since Windows file names cannot hold them.
                            switch (mode)
                            {
                                case 0:
                                    {
                                        try
                                        {
                                            StreamWriter writer = new StreamWriter(Game.APPFOLDER + @"\reports\cumulative-bat-" + (steam != null ? steam : "") + "-" + System.DateTime.Now.ToString().Replace("/", "-").Replace(":", ".") + ".csv");
                                            // The columns follow the batting table on screen, with
                                            // the averages computed the same way and '-' where the
                                            // divisor is 0.
                                            writer.WriteLine("Name,Inns,NO,Runs,HS,Ave,SR,100,50,4s,6s");
                                            for (int i = 0; i < valid.Count; i++)
                                            {
                                                writer.Write(TrimName(valid[i]) + "," + batData[i].inns + "," + batData[i].no + "," + batData[i].runs + "," + batData[i].hs + (batData[i].hsNO ? "*" : "") + ",");
                                                if (batData[i].runs >= 0 && (batData[i].inns - batData[i].no) > 0)
                                                    writer.Write(((float)(batData[i].runs) / (float)(batData[i].inns - batData[i].no)).ToString("f2") + ",");
                                                else
                                                    writer.Write("-,");
                                                if (batData[i].runs >= 0 && batData[i].balls > 0)
                                                    writer.Write(((float)(batData[i].runs) / (float)(batData[i].balls) * 100f).ToString("f2") + ",");
                                                else
                                                    writer.Write("-,");
                                                writer.Write(batData[i].hundreds + "," + batData[i].fifties + "," + batData[i].fours + "," + batData[i].sixes);
                                                writer.WriteLine();
                                            }
                                            writer.Close();
                                            // On success, the exported message stays up until the
                                            // next click or key.
                                            error = 0;
                                        }
                                        catch (Exception e)
                                        {
                                            // Any exception while creating or writing the file
                                            // sets error to 1 instead, and ProcessVisual shows the
                                            // failure message.
                                            error = 1;
                                        }
                                        break;
                                    }
                                case 1:
                                    {
                                        try
                                        {
                                            StreamWriter writer = new StreamWriter(Game.APPFOLDER + @"\reports\cumulative-bowl-" + (steam != null ? steam : "") + "-" + System.DateTime.Now.ToString().Replace("/", "-").Replace(":", ".") + ".csv");
                                            // The last two headings depend on parent.Mode: Test
                                            // gets 5w and 10w, any other mode 4w and 5w, matching
                                            // the values written on each row.
                                            writer.Write("Name,Wkts,BBI,Ave,Econ,SR,");
                                            if (parent.Mode == GameInstance.GameMode.Test)
                                                writer.WriteLine("5w,10w");
                                            else
                                                writer.WriteLine("4w,5w");
                                            for (int i = 0; i < valid.Count; i++)
                                            {
                                                // BBI is the best wickets / runs pair from the
                                                // max-wickets query in FetchBowlingData.
                                                writer.Write(TrimName(valid[i]) + "," + bowlData[i].wkt + "," + bowlData[i].bWkt + "/" + bowlData[i].bRuns + ",");
                                                if (bowlData[i].wkt > 0)
                                                    writer.Write(((float)(bowlData[i].runs) / (float)(bowlData[i].wkt)).ToString("f2") + ",");
                                                else
                                                    writer.Write("-,");
                                                if (bowlData[i].balls > 0)
                                                    writer.Write(((float)(bowlData[i].runs) / (float)(bowlData[i].balls) * 6f).ToString("f2") + ",");
                                                else
                                                    writer.Write("-,");
                                                if (bowlData[i].wkt > 0)
                                                    writer.Write(((float)(bowlData[i].balls) / (float)(bowlData[i].wkt)).ToString("f2") + ",");
                                                else
                                                    writer.Write("-,");
                                                if (parent.Mode == GameInstance.GameMode.Test)
                                                    writer.Write(bowlData[i].fives + "," + bowlData[i].tens);
                                                else
                                                    writer.Write(bowlData[i].fours + "," + bowlData[i].fives);
                                                writer.WriteLine();
                                            }
                                            writer.Close();
                                            error = 0;
                                        }
                                        catch (Exception e)
                                        {
                                            error = 1;
                                        }
                                        break;
                                    }
                                case 2:
                                    {
                                        try
                                        {
                                            // The format view exports its summary lines as they
                                            // are, one per line, without CSV columns.
                                            StreamWriter writer = new StreamWriter(Game.APPFOLDER + @"\reports\cumulative-format-" + (steam != null ? steam : "") + "-" + System.DateTime.Now.ToString().Replace("/", "-").Replace(":", ".") + ".csv");
                                            for (int i = 0; i < formatData.Count; i++)
                                            {
                                                writer.WriteLine(formatData[i]);
                                            }
                                            writer.Close();
                                            error = 0;
                                        }
                                        catch (Exception e)
                                        {
                                            error = 1;
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_CLEAR:
                        {
                            // Asks for confirmation first: the dialog is pushed above this state
                            // and calls ProcessClear or ProcessNone depending on the choice. While
                            // the dialog is on top, ProcessVisual only paints black.
                            GameStateDialog gstate = new GameStateDialog("WARNING!", "Are you sure you want to clear out all data for [" + GameInstance.GAME_MODE_ID[format]+"]?", this.ProcessClear, this.ProcessNone);
                            gstate.Parent = this.Parent;
                            parent.State.Push(gstate);
                            break;
                        }
                    // Switching view refetches, resets search and paging, and drops the bar so
                    // ProcessVisual rebuilds it for the new row count.
                    case (int)GameState.MenuOptionID.CUMULATIVE_VIEW_BAT:
                        {
                            FetchBatData();
                            lastFound = -1;
                            mode = 0;
                            start = 0;
                            bar = null;
                            CreateMenu();
                            break;
                        }
                    // Both lists are fetched before FetchFormatData so it summarises fresh data;
                    // afterwards valid holds the bowling names.
                    case (int)GameState.MenuOptionID.CUMULATIVE_VIEW_FORMAT:
                        {
                            FetchBatData();
                            FetchBowlingData();
                            FetchFormatData();
                            lastFound = -1;
                            mode = 2;
                            start = 0;
                            bar = null;
                            CreateMenu();
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_VIEW_BOWL:
                        {
                            FetchBowlingData();
                            lastFound = -1;
                            mode = 1;
                            start = 0;
                            bar = null;
                            CreateMenu();
                            break;
                        }
                    // Steps steam backwards through teams, with null (all teams) before the first
                    // entry: for teams X, Y, Z it goes null, Z, Y, X, null. A steam not found in
                    // teams becomes null.
                    case (int)GameState.MenuOptionID.CUMULATIVE_TEAM_LEFT:
                        {
                            int sel = -1;
                            if (steam != null)
                            {
                                for (int i = 0; i < teams.Count; i++)
                                {
                                    if (teams[i] == steam)
                                    {
                                        sel = i;
                                        break;
                                    }
                                }
                            }
                            else
                                sel = teams.Count;
                            if (sel > 0)
                            {
                                sel--;
                                steam = (teams[sel]);
                            }
                            else
                                steam = null;
                            // Refetches only the lists the current view uses, then resets search,
                            // paging and the bar.
                            if(mode == 0 || mode == 2)
                                this.FetchBatData();
                            if (mode == 1 || mode == 2)
                                this.FetchBowlingData();
                            if (mode == 2)
                                FetchFormatData();
                            lastFound = -1;
                            start = 0;
                            bar = null;
                            this.CreateMenu();
                            break;
                        }
                    // Steps forward: null, X, Y, Z, null for the same teams. An unknown steam
                    // leaves sel at -1 and so moves to the first team; with no teams it stays
                    // null.
                    case (int)GameState.MenuOptionID.CUMULATIVE_TEAM_RIGHT:
                        {
                            int sel = -1;
                            if (steam != null)
                            {
                                for (int i = 0; i < teams.Count; i++)
                                {
                                    if (teams[i] == steam)
                                    {
                                        sel = i;
                                        break;
                                    }
                                }
                            }
                            if (sel < teams.Count-1)
                            {
                                sel++;
                                steam = (teams[sel]);
                            }
                            else
                                steam = null;
                            if (mode == 0 || mode == 2)
                                this.FetchBatData();
                            if (mode == 1 || mode == 2)
                                this.FetchBowlingData();
                            if (mode == 2)
                                FetchFormatData();
                            lastFound = -1;
                            start = 0;
                            bar = null;
                            this.CreateMenu();
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_LEFT:
                        {
                            // Moves to the previous format flagged true in VALID_MODE_ID, wrapping
                            // from 0 to the last entry and skipping formats flagged false. Example
                            // flags false, true, true, false: from 1 it tries 0 (skipped), wraps
                            // to 3 (skipped) and stops on 2.
                            do
                            {
                                format--;
                                if (format < 0)
                                    format = GameInstance.VALID_MODE_ID.Length - 1;
                            
                            } while (!GameInstance.VALID_MODE_ID[format]);
                            if (mode == 0 || mode == 2)
                                this.FetchBatData();
                            if (mode == 1 || mode == 2)
                                this.FetchBowlingData();
                            if (mode == 2)
                                FetchFormatData();
                            lastFound = -1;
                            start = 0;
                            bar = null;
                            this.CreateMenu();
                            break;
                        }
                    case (int)GameState.MenuOptionID.CUMULATIVE_FORMAT_RIGHT:
                        {
                            // Same search forwards, wrapping past the last entry to 0.
                            do
                            {
                                format++;
                                if (format > GameInstance.VALID_MODE_ID.Length - 1)
                                    format = 0;

                            } while (!GameInstance.VALID_MODE_ID[format]);
                            if (mode == 0 || mode == 2)
                                this.FetchBatData();
                            if (mode == 1 || mode == 2)
                                this.FetchBowlingData();
                            if (mode == 2)
                                FetchFormatData();
                            lastFound = -1;
                            start = 0;
                            bar = null;
                            this.CreateMenu();
                            break;
                        }
                    // Runs the next search step with the current text, the same as pressing Enter.
                    case (int)GameState.MenuOptionID.CUMULATIVE_SEARCH:
                        {
                            CreateMenu();
                            FindNext();
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Shortens a multi-word name to the capital letters of its first word followed by the
        /// other words, so FirstName Last becomes FN Last and Ab Cd becomes A Cd. One-word names
        /// are returned unchanged. The table and export name columns use it.
        /// </summary>
        public string TrimName(string name)
        {
            string name2 = "";
            string[] split = name.Split(' ');
            if (split.Length == 1)
                return name;
            for (int i = 0; i < split[0].Length; i++)
            {
                if (char.IsUpper(split[0][i]))
                    name2 += split[0][i];
            }
            for (int i = 1; i < split.Length; i++)
            {
                name2 += " " + split[i];
            }
            return name2;
        }
        /// <summary>
        /// Draws the screen each frame: the backdrop and header, the controls, the table or summary
        /// for mode, the format label, the search and team boxes, the track bar, any export
        /// message, and finally the cursor. When another state is on top of the stack, such as the
        /// CLEAR dialog, it only fills the screen black.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateCumulative))
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.Black, Colour.Black, Colour.Black, Colour.Black);
                return;
            }
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
			Gl.glColor3f(1, 1, 1);
			SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
			OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
			Resources.Fonts.Font font = Resources.Fonts.FontManager.Instance.GetFont(".\\textures\\font_default.png");
			Colour light = new Colour(0.05f, 0.31f, 0.38f, 0.6f), dark = new Colour(0, 0.69f, 0.73f, 0);
			int[] size = font.MeasureString("RECORDS");
			GameStateMenu.DrawHeader("CUMULATIVE STATISTICS");
			OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, light);

			for (int i = 0; i < option.Count; i++)
			{
				option[i].Draw(aq, ms);
			}
            int index = 0;
            int numRecords = 1;
            int y = font.MeasureString("P")[1];
            // shown is the number of rows that fit, by the same formula FindNext and the paging
            // cases use. numRecords counts the rows drawn so far, starting from 1, which places
            // the first row one step below the headings at y 73.
            int shown = (OpenGL.Height - 77 - 88 - 30) / (y + 5);
            
            Gl.glColor3f(1, 1, 0);
            string name = string.Empty;
            string num = string.Empty;
            if (mode == 0)
            {
                if (valid.Count > 0)
                {
                    int startX = 35;
                    int length = 0;
                    int coord = 100;
                    // The name column is as wide as the widest name in valid plus 20 pixels, and
                    // at least 100.
                    foreach (string s in valid)
                    {
                        int[] ffs = font.MeasureString(s);
                        if (ffs[0] + 20 > coord)
                            coord = ffs[0] + 20;
                        index++;
                    }
                    index = 0;
                    // Divides the width left after the two 35-pixel margins, the name column and
                    // 50 more pixels into nine steps for the ten numeric columns. Example: a width
                    // of 1024 and a 200-pixel name column give (1024-70-200-50)/9 = 78.
                    int space = (OpenGL.Width - (startX * 2) - coord - 50) / 9;
                    // Shifts the whole table down 71 pixels; the opposite translate after the loop
                    // undoes it, so later drawing is not moved.
                    Gl.glTranslatef(0, 71, 0);
                    GameState.DrawOutline(startX, 73, "Name", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord, 73, "Inns", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 1, 73, "NO", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 2, 73, "Runs", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 3, 73, "HS", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 4, 73, "Ave", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 5, 73, "SR", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 6, 73, "100", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 7, 73, "50", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 8, 73, "4s", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 9, 73, "6s", Colour.Yellow, font);
                    Gl.glColor3f(1, 1, 1);
                    for (int i = 0; i < valid.Count; i++)
                    {
                        // Only rows from start to start+shown-1 are drawn, so start decides which
                        // slice of valid is visible.
                        if (index >= start && index < start + shown)
                        {
                            length++;
                            // Shading alternates on the row's index in valid rather than on its
                            // screen position, so a row keeps its shade as the list scrolls.
                            if (i % 2 == 0) Gl.glColor3f(0, 0, 0.25f);
                            else Gl.glColor3f(0, 0.25f, 0);
                            if (i % 2 == 0)
                                GameStateMenu.DrawButton4(startX - 5, 73 + numRecords * (y + 5) - y - 2, OpenGL.Width - 60, 73 + numRecords * (y + 5) + 2);
                            else
                                GameStateMenu.DrawButton3(startX - 5, 73 + numRecords * (y + 5) - y - 2, OpenGL.Width - 60, 73 + numRecords * (y + 5) + 2);
                            // The text is lifted 2 pixels inside its stripe, and the translate
                            // back at the end of the row restores the offset.
                            Gl.glTranslatef(0, -2, 0);
                            Colour c = Colour.White;
                            if ((int)i == lastFound)
                                c = Colour.IndianRed;

                            GameState.DrawOutline(startX, 73 + numRecords * (y + 5), TrimName(valid[i]), c, font);
                            GameState.DrawOutline(startX + coord, 73 + numRecords * (y + 5), "" + batData[i].inns, c, font);
                            GameState.DrawOutline(startX + coord + space * 1, 73 + numRecords * (y + 5), "" + batData[i].no, c, font);
                            GameState.DrawOutline(startX + coord + space * 2, 73 + numRecords * (y + 5), "" + batData[i].runs, c, font);
                            GameState.DrawOutline(startX + coord + space * 3, 73 + numRecords * (y + 5), batData[i].hs + (batData[i].hsNO ? "*" : ""), c, font);
                            // Average is runs per dismissal, shown as '-' with no dismissals; SR
                            // is runs per 100 balls.
                            if (batData[i].runs >= 0 && (batData[i].inns - batData[i].no) > 0)
                                GameState.DrawOutline(startX + coord + space * 4, 73 + numRecords * (y + 5), ((float)(batData[i].runs) / (float)(batData[i].inns - batData[i].no)).ToString("f2"), c, font);
                            else
                                GameState.DrawOutline(startX + coord + space * 4, 73 + numRecords * (y + 5), "-", c, font);
                            if (batData[i].runs >= 0 && batData[i].balls > 0)
                                GameState.DrawOutline(startX + coord + space * 5, 73 + numRecords * (y + 5), ((float)(batData[i].runs) / (float)(batData[i].balls)*100f).ToString("f2"), c, font);
                            else
                                GameState.DrawOutline(startX + coord + space * 5, 73 + numRecords * (y + 5), "-", c, font);
                            GameState.DrawOutline(startX + coord + space * 6, 73 + numRecords * (y + 5), "" + batData[i].hundreds, c, font);
                            GameState.DrawOutline(startX + coord + space * 7, 73 + numRecords * (y + 5), "" + batData[i].fifties, c, font);
                            GameState.DrawOutline(startX + coord + space * 8, 73 + numRecords * (y + 5), "" + batData[i].fours, c, font);
                            GameState.DrawOutline(startX + coord + space * 9, 73 + numRecords * (y + 5), "" + batData[i].sixes, c, font);

                            numRecords++;
                            Gl.glTranslatef(0, 2, 0);
                        }
                        index++;
                    }
                    Gl.glTranslatef(0, -71, 0);
                }
                else
                {
                    // When valid is empty, a centred message replaces the table.
                    string text = "There are no records to show.";
                    size = font.MeasureString(text);
                    OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, light);
                    Gl.glColor3f(1, 1, 1);
                    GameState.DrawOutline(OpenGL.Width / 2 - (size[0] / 2), OpenGL.Height / 2 + size[1] / 2, text, Colour.White, font);
                }
            }
            if (mode == 1)
            {
                if (valid.Count > 0)
                {
                    int startX = 35;
                    int length = 0;
                    int coord = 100;
                    foreach (string s in valid)
                    {
                        int[] ffs = font.MeasureString(s);
                        if (ffs[0] + 20 > coord)
                            coord = ffs[0] + 20;
                        index++;
                    }
                    index = 0;
                    // Six steps for the seven numeric columns of the bowling table.
                    int space = (OpenGL.Width - (startX * 2) - coord - 50) / 6;
                    Gl.glTranslatef(0, 71, 0);
                    GameState.DrawOutline(startX, 73, "Name", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord, 73, "Wkts", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 1, 73, "BBI", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 2, 73, "Ave", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 3, 73, "Econ", Colour.Yellow, font);
                    GameState.DrawOutline(startX + coord + space * 4, 73, "SR", Colour.Yellow, font);
                    // Headings and values switch on parent.Mode, not on format: Test shows five-
                    // and ten-wicket counts, other modes show four- and five-wicket counts.
                    if (parent.Mode == GameInstance.GameMode.Test)
                    {
                        GameState.DrawOutline(startX + coord + space * 5, 73, "5w", Colour.Yellow, font);
                        GameState.DrawOutline(startX + coord + space * 6, 73, "10w", Colour.Yellow, font);
                    }
                    else
                    {
                        GameState.DrawOutline(startX + coord + space * 5, 73, "4w", Colour.Yellow, font);
                        GameState.DrawOutline(startX + coord + space * 6, 73, "5w", Colour.Yellow, font);
                    }
                    Gl.glColor3f(1, 1, 1);
                    for (int i = 0; i < valid.Count; i++)
                    {
                        if (index >= start && index < start + shown)
                        {
                            length++;
                            if (i % 2 == 0) Gl.glColor3f(0, 0, 0.25f);
                            else Gl.glColor3f(0, 0.25f, 0);
                            if (i % 2 == 0)
                                GameStateMenu.DrawButton4(startX - 5, 73 + numRecords * (y + 5) - y - 2, OpenGL.Width - 60, 73 + numRecords * (y + 5) + 2);
                            else
                                GameStateMenu.DrawButton3(startX - 5, 73 + numRecords * (y + 5) - y - 2, OpenGL.Width - 60, 73 + numRecords * (y + 5) + 2);
                            Gl.glTranslatef(0, -2, 0);
                            Colour c = Colour.White;
                            if ((int)i == lastFound)
                                c = Colour.IndianRed;
                            GameState.DrawOutline(startX, 73 + numRecords * (y + 5), TrimName(valid[i]), c, font);
                            GameState.DrawOutline(startX + coord, 73 + numRecords * (y + 5), "" + bowlData[i].wkt, c, font);
                            // BBI is the best innings as wickets/runs, for example 5/20.
                            GameState.DrawOutline(startX + coord + space * 1, 73 + numRecords * (y + 5), bowlData[i].bWkt + "/" + bowlData[i].bRuns, c, font);
                            if (bowlData[i].wkt > 0)
                                GameState.DrawOutline(startX + coord + space * 2, 73 + numRecords * (y + 5), ((float)(bowlData[i].runs) / (float)(bowlData[i].wkt)).ToString("f2"), c, font);
                            else
                                GameState.DrawOutline(startX + coord + space * 2, 73 + numRecords * (y + 5), "-", c, font);
                            if (bowlData[i].balls > 0)
                                GameState.DrawOutline(startX + coord + space * 3, 73 + numRecords * (y + 5), ((float)(bowlData[i].runs) / (float)(bowlData[i].balls) * 6f).ToString("f2"), c, font);
                            else
                                GameState.DrawOutline(startX + coord + space * 3, 73 + numRecords * (y + 5), "-", c, font);
                            if (bowlData[i].wkt > 0)
                                GameState.DrawOutline(startX + coord + space * 4, 73 + numRecords * (y + 5), ((float)(bowlData[i].balls) / (float)(bowlData[i].wkt)).ToString("f2"), c, font);
                            else
                                GameState.DrawOutline(startX + coord + space * 4, 73 + numRecords * (y + 5), "-", c, font);
                            if (parent.Mode == GameInstance.GameMode.Test)
                            {
                                GameState.DrawOutline(startX + coord + space * 5, 73 + numRecords * (y + 5), "" + bowlData[i].fives, c, font);
                                GameState.DrawOutline(startX + coord + space * 6, 73 + numRecords * (y + 5), "" + bowlData[i].tens, c, font);
                            }
                            else
                            {
                                GameState.DrawOutline(startX + coord + space * 5, 73 + numRecords * (y + 5), "" + bowlData[i].fours, c, font);
                                GameState.DrawOutline(startX + coord + space * 6, 73 + numRecords * (y + 5), "" + bowlData[i].fives, c, font);
                            }
                            numRecords++;
                            Gl.glTranslatef(0, 2, 0);
                        }
                        index++;
                    }
                    Gl.glTranslatef(0, -71, 0);
                }
                else
                {
                    string text = "There are no records to show.";
                    size = font.MeasureString(text);
                    OpenGL.DrawButton(75, OpenGL.Height / 2 - 25, OpenGL.Width - 75, OpenGL.Height / 2 + 25, light);
                    Gl.glColor3f(1, 1, 1);
                    GameState.DrawOutline(OpenGL.Width / 2 - (size[0] / 2), OpenGL.Height / 2 + size[1] / 2, text, Colour.White, font);
                }
            }
            // Summary lines alternate between a yellow title and a white value. Each line moves
            // down 20 pixels, with 20 more after each value, which separates the pairs.
            if(mode == 2)
            {
                int startX = 35;
                int line = 115;
                Colour c = null;
                for (int i = 0; i < formatData.Count; i++)
                {
                    if (i % 2 == 0)
                        c = Colour.Yellow;
                    else
                        c = Colour.White;
                    GameState.DrawOutline(startX, line, formatData[i], c, font);
                    line += 20;
                    if (i % 2 != 0)
                        line += 20;
                }
            }
            // Format name centred in the box from x 70 to 270, whose centre is 170.
            size = font.MeasureString(GameInstance.GAME_MODE_ID[format]);
            OpenGL.DrawButton(70, 57, 270, 87, light);
            GameState.DrawOutline(170 - size[0] / 2, 72 + size[1] / 2, GameInstance.GAME_MODE_ID[format], Colour.Yellow, font);

            if (mode < 2)
            {
                int startX = 35;
                int line = 92;
                // While edit is on, an extra character is appended after the text.
                string text = "SURNAME: " + n + (edit ? "\x0e" : "");
                size = font.MeasureString(text);
                Colour c = light;

                OpenGL.DrawButton(startX, line, OpenGL.Width - 100, line+30, c);
                startX += 3;

                // The text is drawn four times in black, offset by one pixel, then once in white
                // on top, which gives it an outline.
                Gl.glColor4f(0.0f, 0.0f, 0.0f, 1);
                font.DrawString(startX + 5, line + 15 + size[1] / 2, text);
                font.DrawString(startX + 5 + 1, line + 15 + size[1] / 2, text);
                font.DrawString(startX + 5, line + 15 + size[1] / 2 - 1, text);
                font.DrawString(startX + 5, line + 15 + size[1] / 2 + 1, text);
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 1);
                font.DrawString(startX + 5, line + 15 + size[1] / 2, text);

                // The team box starts at 35+240+35+35 = 345, just right of the left team arrow at
                // 310 to 340, and shows steam or ALL.
                startX = 35;
                startX += 200 + 40;
                startX += 35;
                startX += 35;
                line = 57;
                text = steam != null ? steam: "ALL";
                OpenGL.DrawButton(startX, line, OpenGL.Width - 100, line + 30, c);
                startX += 3;

                Gl.glColor4f(0.0f, 0.0f, 0.0f, 1);
                font.DrawString(startX + 5, line + 15 + size[1] / 2, text);
                font.DrawString(startX + 5 + 1, line + 15 + size[1] / 2, text);
                font.DrawString(startX + 5, line + 15 + size[1] / 2 - 1, text);
                font.DrawString(startX + 5, line + 15 + size[1] / 2 + 1, text);
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 1);
                font.DrawString(startX + 5, line + 15 + size[1] / 2, text);
                
            }
            numRecords = (OpenGL.Height - 77 - 88) / (y + 5);
            if (mode < 2)
            {
                // A bar dropped by a view, team or format change is rebuilt here with the range 0
                // to valid.Count.
                if (bar == null)
                    bar = new MenuTrackBar(OpenGL.Width - 40 - 12, 90, OpenGL.Width - 40 + 12, OpenGL.Height - 85, 0, valid.Count, 0, numRecords);

                // A value other than -1 from Update becomes the new first row, and the menu is
                // rebuilt with it.
                int value = bar.Update();
                if (value != -1)
                {
                    start = value;
                    CreateMenu();
                }

                bar.Draw();
            }
            // The export result covers the screen with a dim overlay and a message until
            // ProcessInput sees a click or key and resets error.
            if(error == 0)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                string text = "Tournament results successfully exported!";
			    size = font.MeasureString(text);
			    OpenGL.DrawButton(50, OpenGL.Height / 2- 25, OpenGL.Width-50, OpenGL.Height / 2+ 25, light);
                Gl.glColor3f(1, 1, 1);
                font.DrawString(OpenGL.Width / 2 - (size[0] / 2), OpenGL.Height / 2 + size[1] / 2, text);
            }
            else if (error == 1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                string text = "Error exporting tournament results.";
                size = font.MeasureString(text);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, light);
                Gl.glColor3f(1, 1, 1);
                font.DrawString(OpenGL.Width / 2 - (size[0] / 2), OpenGL.Height / 2 + size[1] / 2, text);
            }

            // The cursor is drawn last, so it sits above everything else.
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);
        }
        /// <summary>
        /// Batting totals for one player as filled by FetchBatData; hs is -1 when no highest score
        /// was read, and hsNO marks that score as not out.
        /// </summary>
        public class BatData
        {
            public int inns;
            public int no;
            public int runs;
            public int hs;
            public bool hsNO;
            public int balls;
            public int hundreds;
            public int fifties;
            public int fours;
            public int sixes;
            /// <summary>
            /// Field-by-field copy used when the runs sort swaps entries.
            /// </summary>
            public BatData Copy()
            {
                BatData copy = new BatData();
                copy.inns = this.inns;
                copy.no = this.no;
                copy.runs = this.runs;
                copy.hs = this.hs;
                copy.hsNO = this.hsNO;
                copy.balls = this.balls;
                copy.hundreds = this.hundreds;
                copy.fifties = this.fifties;
                copy.fours = this.fours;
                copy.sixes = this.sixes;
                return copy;
            }
        }
        /// <summary>
        /// Bowling totals for one player as filled by FetchBowlingData: innings, balls, runs and
        /// wickets, best figures in bWkt and bRuns, and counts of four-wicket, five-plus and
        /// ten-plus innings.
        /// </summary>
        public class BowlData
        {
            public int inns;
            public int balls;
            public int runs;
            public int wkt;
            public int bWkt;
            public int bRuns;
            public int fours;
            public int fives;
            public int tens;
            /// <summary>
            /// Field-by-field copy used when the wickets sort swaps entries.
            /// </summary>
            public BowlData Copy()
            {
                BowlData copy = new BowlData();
                copy.inns = this.inns;
                copy.balls = this.balls;
                copy.runs = this.runs;
                copy.wkt = this.wkt;
                copy.bWkt = this.bWkt;
                copy.bRuns = this.bRuns;
                copy.fours = this.fours;
                copy.fives = this.fives;
                copy.tens = this.tens;
                return copy;
            }
        }
    }
}
