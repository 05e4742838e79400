/*
 * Runs the tournament, series or domestic league screen. It shows the standings table and next
 * fixture for one pool at a time. Once the competition is finished, it shows a waving winner's
 * flag with star particles and a player-of-the-series line. ProcessInput runs every frame before
 * ProcessVisual and does several jobs: it re-checks career national selection, auto-simulates
 * CPU-only fixtures in career mode or while SimulateUntilGame is set, and dispatches clicks on the
 * buttons that CreateMenu lays out. Almost all state lives on the shared parent game object
 * (pools, fixtures, career flags, innings statistics), so a change made by one branch is seen on
 * the next frame. Export writes the current standings and setup to CSV files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;


using System.Security.Cryptography;

using Tao.Sdl;
using Tao.OpenGl;



using Resources;
using Resources.Fonts;
using Resources.Sprites;
using Resources.Textures;

using Utility;
using Utility.Graphics;
using Utility.Input;

using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class GameStateTournamentView : GameStateMenu
    {
        /// <summary>
        /// Static and seeded from the clock's tick count, so every instance shares one sequence; it
        /// is used only to place and size the star particle systems on the winner screen.
        /// </summary>
        private static Random r = new Random((int)DateTime.Now.Ticks);
        /// <summary>
        /// Index of the pool whose table, fixture and prev/next buttons are shown; GetPoolName
        /// turns it into the key used for parent.TeamList and parent.GetNextGame.
        /// </summary>
        private int pool;
        /// <summary>
        /// Scroll offset for the results list, moved by the option indices 3 and 4 in ProcessInput;
        /// starts at 0 and never goes below 0.
        /// </summary>
        private int start;
        /// <summary>
        /// Quarter-opacity black, drawn over the whole screen behind the export success or failure
        /// message.
        /// </summary>
        private Colour black = new Colour(0.0f, 0.0f, 0.0f, 0.25f);
        protected static Colour select2 = new Colour(0f, 1f * 0.69f, 1f * 0.73f, 0.5f);
        protected static Colour disable = new Colour(0.5f, 0.5f, 0.5f, 1.0f);
        protected static Colour light2 = new Colour(0.3f, 0.3f, 0.4f, 0.8f);
        protected static Colour dark2 = new Colour(0.1f, 0.1f, 0.15f, 0.8f);
        protected static Colour light = new Colour(0.35f, 0.35f, 0.35f, 0.75f);
        protected static Colour dark = new Colour(0.15f, 0.15f, 0.2f, 0.75f);
        /// <summary>
        /// option holds the buttons rebuilt by CreateMenu; error is the export overlay state: -1
        /// for none, 0 after a successful Export and 1 after an exception, and any click or key
        /// press resets it to -1.
        /// </summary>
        List<MenuOption> option = new List<MenuOption>();int error = -1;
        /// <summary>
        /// Milliseconds accumulated by ProcessVisual on the winner screen; the flag wave advances
        /// one column each time it passes 5.
        /// </summary>
        private float timer;
        /// <summary>
        /// Lazily built 32x32 grid of [screenX, screenY, depth] triples for the flag mesh; it stays
        /// null until the competition is done and is then kept between frames so the wave keeps its
        /// phase.
        /// </summary>
        private float[][][] point;
        /// <summary>
        /// Ten star particle systems on the winner screen, created on the first winner frame and
        /// replaced one by one as each reports Dead.
        /// </summary>
        private List<StarParticleSystem> particle;
        /// <summary>
        /// While true, the next ProcessVisual call runs ModalRenderFadeIn once and clears it.
        /// </summary>
        public bool faded = true;
        /// <summary>
        /// Last seen parent.TournamentPools; when it changes, ProcessInput resets pool to 0 and
        /// rebuilds the menu so the prev/next buttons match the new pool count.
        /// </summary>
        private int prevPools;
        private bool first = true;

        /// <summary>
        /// Setting ao here makes the first ProcessInput call take its one-time setup branch, which
        /// chooses the first pool with a pending fixture and builds the menu.
        /// </summary>
        public GameStateTournamentView()
        {
            ao = true;
            start = 0;
        }

        /// <summary>
        /// Decides whether the career player is called up to the national team. It takes the
        /// average Timing and Skill of the players rated 50 or more, and the player qualifies by
        /// matching either average. The player also needs Popularity of at least 0.2 and
        /// careerStage 4. If an FTP game is due, the player is added to the national side, the
        /// current state is snapshotted into parent.backup, and the FTP is loaded. checkToEnd true
        /// accepts any FTP game; false needs one that exists but has not started.
        /// </summary>
        public void CheckNationalSelection(bool checkToEnd)
        {
            // A career player with no entry in the description list leaves the method at once,
            // before any team lookups.
            string careerPlayer = parent.FindCareerPlayer();
            if (!PlayerDescriptionManager.Instance.List.ContainsKey(careerPlayer))
                return;
            float avgTiming = 0.0f;int count = 0;
            
            PlayerDescription desc = PlayerDescriptionManager.Instance.List[parent.FindCareerPlayer()];
            
            // When the national team has a non-empty Squad, the averages are taken over it;
            // otherwise over the full Players list.
            List<string> players = TeamManager.Instance.TeamList[desc.Nationality].Squad != null && TeamManager.Instance.TeamList[desc.Nationality].Squad.Count > 0 ?
                                    TeamManager.Instance.TeamList[desc.Nationality].Squad : TeamManager.Instance.TeamList[desc.Nationality].Players;
            foreach (string p in players)
            {
                // Only players rated 50 or more count. For example, timings of 40, 60 and 70 give
                // an average of (60+70)/2 = 65. If nobody reaches 50, count stays 0 and the
                // average stays 0, so any career player meets it.
                if (PlayerDescriptionManager.Instance.List[p].Timing >= 50.0f)
                {
                    avgTiming += PlayerDescriptionManager.Instance.List[p].Timing;
                    count++;
                }
            }
            // Guards the division so an empty or all-weak roster leaves the average at 0 rather
            // than dividing by zero.
            if (count > 0)
                avgTiming /= (float)count;
            
            {
                // The timing count is reused here, so it is reset to 0 before the skill pass.
                float avgSkill = 0.0f;count = 0;
                foreach (string p in players)
                {
                    if (PlayerDescriptionManager.Instance.List[p].Skill >= 50.0f)
                    {
                        avgSkill += PlayerDescriptionManager.Instance.List[p].Skill;
                        count++;
                    }
                }
                if (count > 0)
                    avgSkill /= (float)count;

                // Either rating is enough: a player with timing 66 against an average of 65
                // qualifies even with low skill.
                if (desc.Timing >= avgTiming || desc.Skill >= avgSkill)
                {
                    if (desc.Popularity >= 0.2f && parent.careerStage == 4)
                    {
                        // At season end (checkToEnd) any remaining FTP game triggers selection.
                        // During the season, the next FTP must exist but not have started yet, so
                        // the call-up is not repeated once the series is under way.
                        if ((checkToEnd && parent.HasAnyFTPGame()) ||
                            (!checkToEnd && parent.HasFTPGame() && !parent.HasFTPStarted()))
                        {
                            parent.ModalMessage("Congratulations! You have been selected to play" + parent.NextFTP(), "NOTICE!");

                            // toNational is the flag ProcessInput, CreateMenu and
                            // CheckLocalTransfer test to keep the player in the national side.
                            parent.toNational = true;
                            // The player is added to Players, and also to Squad when a squad is in
                            // use, so whichever list the team uses for selection includes them.
                            TeamManager.Instance.TeamList[desc.Nationality].Players.Add(parent.FindCareerPlayer());
                            if (TeamManager.Instance.TeamList[desc.Nationality].Squad != null && TeamManager.Instance.TeamList[desc.Nationality].Squad.Count > 0)
                                TeamManager.Instance.TeamList[desc.Nationality].Squad.Add(parent.FindCareerPlayer());

                            // The snapshot must be taken before LoadFTP replaces the domestic
                            // tournament, so that parent.backup.Restore can bring the domestic
                            // state back once the FTP games run out.
                            parent.ftpIndex = parent.GetFTPIndex();
                            parent.backup = new TournamentBackup();
                            parent.backup.Copy(parent);
                            parent.LoadFTP();
                            // Returning here skips the undo block below, which would otherwise
                            // remove the player straight away.
                            return;
                        }
                    }
                }
                
                // Undo path: when the player is flagged national but no FTP game remains, they are
                // removed from Players and Squad, the flags are cleared and the domestic snapshot
                // is restored. The same sequence appears at the top of ProcessInput.
                if (!parent.HasFTPGame() && parent.toNational)
                {
                    if (TeamManager.Instance.TeamList[desc.Nationality].Players.Contains(parent.FindCareerPlayer()))
                        TeamManager.Instance.TeamList[desc.Nationality].Players.Remove(parent.FindCareerPlayer());
                    if (TeamManager.Instance.TeamList[desc.Nationality].Squad != null && TeamManager.Instance.TeamList[desc.Nationality].Squad.Contains(parent.FindCareerPlayer()))
                        TeamManager.Instance.TeamList[desc.Nationality].Squad.Remove(parent.FindCareerPlayer());
                    parent.IsTouramentDone = false;
                    parent.toNational = false;
                    // Restore relies on the backup made when the player was selected; it is
                    // reached only while toNational is set, which is the state in which that
                    // backup was taken.
                    parent.backup.Restore(parent);
                }
            }
        }

        /// <summary>
        /// Handles the Return button once a career competition is finished. It picks the next
        /// domestic series from the mode just played, or at the end of the cycle runs national
        /// selection, ages and retires players, offers transfers and starts a new T20 series. For
        /// anything other than a finished, registered career, it drops every state and returns to
        /// the main menu.
        /// </summary>
        public void CheckLocalTransfer()
        {
            if (parent.IsTouramentDone && parent.IsCareer && GameInstance.IsRegistered)
            {   
                // The mode just completed chooses what follows: T20 leads to Pro45, OneDay leads
                // to a four-day Test series, and any other mode takes the season-end branch.
                GameInstance.GameMode modeNext = parent.Mode;

                if (modeNext == GameInstance.GameMode.T20)
                {
                    parent.GenerateNextDomesticSeries(GameInstance.GameMode.Pro45);
                }
                else if (modeNext == GameInstance.GameMode.OneDay)
                {
                    parent.GenerateNextDomesticSeries(GameInstance.GameMode.Test);
                    // Test series generated here are limited to four days.
                    parent.MaxDays = 4;
                }
                else
                {
                    // Season-end selection check; with checkToEnd true, any remaining FTP game
                    // lets the player be called up.
                    CheckNationalSelection(true);
                
                    // date is built from calendarYear, so date.Year always equals calendarYear.
                    // While toNational is set, the comparison below is false and the method
                    // returns without aging or transfers.
                    DateTime date = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                
                    if (parent.toNational)
                    {
                        if (parent.calendarYear != date.Year)
                            parent.AgeRetirePlayers();
                        else
                            return;
                    }
                    
                    parent.AgeRetirePlayers();
                    
                    // A horizontal transfer is offered only when no vertical transfer was offered.
                    if (!parent.OfferVerticalTransfer())
                        parent.OfferHorizontalTransfer();
                    parent.GenerateNextDomesticSeries(GameInstance.GameMode.T20);
                }
                // After scheduling the next domestic series the screen stays as it is; only the
                // paths below switch to the main menu.
                return;
            }
            else if (parent.IsTouramentDone && parent.IsCareer && !GameInstance.IsRegistered)
            {
                // Unregistered career players get a thank-you notice, then fall through to the
                // main-menu switch below.
                parent.ModalMessage("Thanks for playing. To play a full career purchase CricketHeroes online at http://www.game-store.example!", "THANK YOU!");

            }
            // Fade out, clear the whole state stack, then push a fresh main menu so this screen is
            // not left underneath it.
            ModalRenderFadeOut();
            parent.RemoveAllStates();
            GameState state = new GameStateMainMenu();state.Parent = parent;
            parent.State.Push(state);
        
        }

        /// <summary>
        /// Rebuilds the button list for the current pool and stage. Each button carries the Index
        /// that ProcessInput's switch handles. Prev/next pool arrows appear for multi-pool series
        /// or the pool stage of a tournament. An unfinished competition gets nine bottom-row
        /// buttons, 100 px wide at a 105 px pitch; a finished one gets Return and Records.
        /// </summary>
        private void CreateMenu()
        {
            option = new List<MenuOption>();
            int x;

            if (((parent.IsSeries && parent.TournamentPools > 1)
                 || (parent.IsTournament && parent.TournamentStage == GameInstance.TournamentStages.Pool)))
            {
                // The arrows sit at Width/2-85 and Width/2+55, on either side of the pool label
                // drawn at the top; prev is disabled on pool 0 and next on the last pool.
                x = OpenGL.Width / 2 - 85;
                option.Add(new MenuOptionImage(x, 57, x + 30, 57 + 30, 0, pool == 0, "gui", "gui", "prev"));
                x += 140;
                option.Add(new MenuOptionImage(x, 57, x + 30, 57 + 30, 1, pool >= parent.TournamentPools - 1, "gui", "gui", "next"));
            }
            
            if (!parent.IsTouramentDone)
            {
                // Nine buttons span 9*105-5 = 940 px, so starting at Width/2-470 centres the row.
                x = OpenGL.Width / 2 - 470;
                
                // In career mode with a national call-up, the player is put back into the national
                // Players list, guarding against an earlier undo having removed them.
                if (parent.IsCareer & parent.toNational)
                {
                    string player = parent.FindCareerPlayer();string nation = PlayerDescriptionManager.Instance.List[player].Nationality;

                    if (!TeamManager.Instance.TeamList[nation].Players.Contains(player))
                        TeamManager.Instance.TeamList[nation].Players.Add(player);
                }

                // skip starts true and is cleared by any reason the next fixture needs the user.
                // SKIP is enabled only for a fully known fixture between two CPU teams that does
                // not include the career player's team.
                bool skip = true;string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                string Team1 = "", Team2 = "";
                if (next != null)
                {
                    if (first)
                    {
                        first = false;
                    }

                    Team1 = next.Team1;Team2 = next.Team2;

                    // Unresolved fixture sides (null teams) make SKIP unavailable, because
                    // auto-simulation stops on such a fixture.
                    if (Team1 == null || Team2 == null)
                       skip = false;
                    
                    if ((Team1 != null && parent.Teams[currPool][Team1].Control != TeamManager.Control.CPU) || (Team2 != null && parent.Teams[currPool][Team2].Control != TeamManager.Control.CPU)
                        || parent.IsPlayerInTeam(Team1) || parent.IsPlayerInTeam(Team2))
                        skip = false;
                }
                else
                    skip = false;
                
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "MENU", 13, false));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "TEAMS", 20, false));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "FIXTURES", 11, false));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RESULTS", 12, false));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RECORDS", 6, false));
                x += 105;
                // Export is disabled when the game is not registered.
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "EXPORT", 15, !GameInstance.IsRegistered));
                x += 105;
                // The same slot (Index 10) opens the character sheet in career mode and simulates
                // the next game otherwise.
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, parent.IsCareer ? "CAREER" : "SIMULATE", 10, false));
                x += 105;
                // Index 100 only sets parent.SimulateUntilGame; the loop that simulates games
                // lives at the top of ProcessInput.
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "SKIP", 100, !skip));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "PLAY", 2, false));
            }
            else
            {
                // Two buttons span 205 px, so starting at Width/2-102 roughly centres them.
                x = OpenGL.Width / 2 - 102;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RETURN", 5, false));
                x += 105;
                option.Add(new MenuOption(x, OpenGL.Height - 30, x + 100, OpenGL.Height - 1, "RECORDS", 6, false));
            }
        }

        /// <summary>
        /// Per-frame logic. First it settles the career national state. Then it may auto-simulate
        /// CPU fixtures, which ends the frame early. Next come pool-count and first-run setup and
        /// the export overlay dismissal. If every pool is finished it starts the next game, and
        /// otherwise it handles hover and clicks on the menu buttons. Each branch that starts a
        /// simulation or pushes a state returns at once so nothing else runs that frame.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // A national call-up with no FTP games left is undone here: the player leaves the
            // national lists, the flags are cleared and the pre-selection snapshot is restored.
            if (parent.IsCareer && parent.toNational && !parent.HasFTPGame())
            {
                string player = parent.FindCareerPlayer(); PlayerDescription desc = PlayerDescriptionManager.Instance.List[player];

                if (TeamManager.Instance.TeamList[desc.Nationality].Players.Contains(player))
                    TeamManager.Instance.TeamList[desc.Nationality].Players.Remove(player);
                if (TeamManager.Instance.TeamList[desc.Nationality].Squad != null && TeamManager.Instance.TeamList[desc.Nationality].Squad.Contains(player))
                    TeamManager.Instance.TeamList[desc.Nationality].Squad.Remove(player);
                parent.IsTouramentDone = false;
                parent.toNational = false;
                parent.backup.Restore(parent);
            }
            // Re-checked every frame while the player is still domestic, so a call-up happens as
            // soon as a not-yet-started FTP game becomes available.
            if (parent.IsCareer && !parent.toNational)
                CheckNationalSelection(false);
            
            // While the first calendar date is before the second, career mode simulates fixtures
            // on its own. One CPU-only game is handed to ProcessSim per pass, until a fixture
            // needs the user or none is left.
            if (parent.IsCareer && !parent.toNational)
            {
                DateTime date = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                DateTime date2 = new DateTime(parent.calendarYear2, parent.calendarMonth2, parent.calendarDay2);
                
                if (date.CompareTo(date2) < 0)
                {
                    // Before each simulated game the innings counter returns to 0, and every
                    // existing innings record is emptied and given a fresh current over and
                    // partnership; a missing array is created with four slots.
                    parent.InningNumber = 0;
                
                    if (parent.InningStatistics == null)
                        parent.InningStatistics = new InningStatistics[4];
                    for (int i = 0; i < parent.InningStatistics.Length; i++)
                    {
                        if (parent.InningStatistics[i] != null)
                        {
                            parent.InningStatistics[i].Batsman.Clear();
                            parent.InningStatistics[i].Bowler.Clear();
                            parent.InningStatistics[i].BattingOrder.Clear();
                            parent.InningStatistics[i].BowlingOrder.Clear();
                            parent.InningStatistics[i].Over.Clear();
                            if (parent.InningStatistics[i].CurrentOver != null)
                                parent.InningStatistics[i].CurrentOver.Ball.Clear();
                            parent.InningStatistics[i].Runs = 0;
                            parent.InningStatistics[i].Wickets = 0;
                            parent.InningStatistics[i].CurrentOver = new OverStatistics();
                            parent.InningStatistics[i].CurrentPartnership = new PartnershipStatistics();
                            parent.InningStatistics[i].LastWicket = "";
                        }
                    }
                
                    // fastSim stays true for the auto-simulated game and is cleared on the frames
                    // where no auto-simulation applies.
                    parent.fastSim = true;
                    string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                    string Team1 = "", Team2 = "";
                    if (next != null)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        Team1 = next.Team1;Team2 = next.Team2;
                        // A fixture whose sides are not yet decided stops auto-simulation, and the
                        // menu is rebuilt if SKIP mode was running so its buttons reflect the
                        // stop.
                        if ((Team1 == null || Team2 == null))
                        {
                            if (parent.SimulateUntilGame)
                                CreateMenu();
                            parent.SimulateUntilGame = false;
                            return;
                        }
                    }
                    else
                    {
                        if (parent.SimulateUntilGame)
                            CreateMenu();
                        parent.SimulateUntilGame = false;
                        return;
                    }
                    // Only when both teams are CPU-controlled, and in career mode neither contains
                    // the career player, is the game simulated without asking; otherwise
                    // auto-simulation stops at this fixture.
                    if (parent.TeamList[currPool][next.Team1].Control == TeamManager.Control.CPU && parent.TeamList[currPool][next.Team2].Control == TeamManager.Control.CPU && (!parent.IsCareer || (!parent.IsPlayerInTeam(next.Team1) && !parent.IsPlayerInTeam(next.Team2))))
                    {
                        ProcessSim();
                        return;
                    }
                    else
                    {
                        if (parent.SimulateUntilGame)
                            CreateMenu();
                        parent.SimulateUntilGame = false;
                        return;
                    }
                }
                else
                    parent.fastSim = false;
            }
            else
                parent.fastSim = false;
            // SKIP mode repeats the auto-simulation steps for any game type. Each pass simulates
            // one CPU-only fixture and returns, and SimulateUntilGame is cleared, with the menu
            // rebuilt, at the first fixture that is undecided, missing or involves a human or the
            // career player.
            if (parent.SimulateUntilGame)
            {
                parent.fastSim = true;
                parent.InningNumber = 0;

                if (parent.InningStatistics == null)
                    parent.InningStatistics = new InningStatistics[4];
                for (int i = 0; i < parent.InningStatistics.Length; i++)
                {
                    if (parent.InningStatistics[i] != null)
                    {
                        parent.InningStatistics[i].Batsman.Clear();
                        parent.InningStatistics[i].Bowler.Clear();
                        parent.InningStatistics[i].BattingOrder.Clear();
                        parent.InningStatistics[i].BowlingOrder.Clear();
                        parent.InningStatistics[i].Over.Clear();
                        if (parent.InningStatistics[i].CurrentOver != null)
                            parent.InningStatistics[i].CurrentOver.Ball.Clear();
                        parent.InningStatistics[i].Runs = 0;
                        parent.InningStatistics[i].Wickets = 0;
                        parent.InningStatistics[i].CurrentOver = new OverStatistics();
                        parent.InningStatistics[i].CurrentPartnership = new PartnershipStatistics();
                        parent.InningStatistics[i].LastWicket = "";
                    }
                }

                string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                string Team1 = "", Team2 = "";
                if (next != null)
                {
                    if (first)
                    {
                        first = false;
                    }
                    Team1 = next.Team1;
                    Team2 = next.Team2;
                    if ((Team1 == null || Team2 == null))
                    {
                        if (parent.SimulateUntilGame)
                            CreateMenu();
                        parent.SimulateUntilGame = false;
                        return;
                    }
                }
                else
                {
                    if (parent.SimulateUntilGame)
                        CreateMenu();
                    parent.SimulateUntilGame = false;
                    return;
                }
                if (parent.TeamList[currPool][next.Team1].Control == TeamManager.Control.CPU && parent.TeamList[currPool][next.Team2].Control == TeamManager.Control.CPU && (!parent.IsCareer || (!parent.IsPlayerInTeam(next.Team1) && !parent.IsPlayerInTeam(next.Team2))))
                {
                    ProcessSim();
                    return;
                }
                else
                {
                    if (parent.SimulateUntilGame)
                        CreateMenu();
                    parent.SimulateUntilGame = false;
                    return;
                }
            }
            else
                parent.fastSim = false;
            // prevPools starts at 0, so this also runs on the first frame of any competition with
            // pools.
            if (prevPools != parent.TournamentPools)
            {
                prevPools = parent.TournamentPools;
                pool = 0;
                CreateMenu();
            }

            // One-time setup: InningNumber -1 and a null InningStatistics mark that no match is in
            // progress, and the view jumps to the first pool that still has a fixture. If none has
            // one, pool keeps its value.
            if (ao)
            {
                parent.InningNumber = -1;
                
                ao = false;
                for (int i = 0; i < parent.TournamentPools; i++)
                {
                    string currPool = parent.GetPoolName(i);TournamentFixture next = parent.GetNextGame(currPool);
                    if (next != null)
                    {
                        pool = i;
                        break;
                    }
                }
                parent.InningStatistics = null;
                CreateMenu();
            }

            // While the export message is showing, input does nothing except dismiss it.
            if (error != -1)
            {
                if (SDL.MouseClicked || SDL.KeyPressed)
                {
                    error = -1;
                }
            }
            else
            {
                // done ends up true only if no pool has a pending fixture.
                bool done = true;
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                {
                    for (int i = 0; i < parent.TournamentPools; i++)
                    {
                        string currPool = parent.GetPoolName(i);TournamentFixture next = parent.GetNextGame(currPool);
                        if (next != null)
                        {done = false;break;}
                    }
                }
                else
                {
                    const int LEAGUE_POOL = 0;
                    // Domestic leagues are probed over pool indices 0 to 25, skipping those for
                    // which GetPoolName returns null, instead of relying on TournamentPools.
                    for (int i = LEAGUE_POOL; i < 26; i++)
                    {
                        string currPool = parent.GetPoolName(i);TournamentFixture next = currPool == null ? null : parent.GetNextGame(currPool);
                        if (next != null)
                        {
                            done = false;break;
                        }
                    }
                }
                // For a tournament or league (not a series) with no fixtures left in any pool, the
                // next game is started from the first pool and the menu rebuilt. This happens
                // without a click.
                if (!parent.IsSeries && !parent.IsTouramentDone)
                {
                    if (done)
                    {
                        if (parent.IsCareer)
                            parent.actionCam = true;
                        parent.StartNextGame(parent.GetPoolName(parent.FindFirstPool()), false);
                        CreateMenu();
                        return;
                    }
                }
                // aq is cleared, then set to the Index of the option under the mouse; when options
                // overlap, the later one in the list wins. The same value is passed to each
                // option's Draw.
                aq = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].Text != null)
                    {
                        // SIMULATE and PLAY are disabled whenever the shown pool has no next
                        // fixture. CAREER occupies the same slot as SIMULATE but is not matched
                        // here, so it stays enabled.
                        if (option[i].Text.CompareTo("SIMULATE") == 0 || option[i].Text.CompareTo("PLAY") == 0)
                        {
                            string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                            if (next == null)
                                option[i].Disabled = true;
                            else
                                option[i].Disabled = false;
                        }
                    }
                }
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {aq = option[i].Index;}
                }
                if (SDL.LeftButton && aq != -1)
                {
                    // Spins until the mouse button is released, so one click dispatches exactly
                    // once rather than on every frame the button is held.
                    while (SDL.LeftButton)
                        SDL.Update();
                    switch (aq)
                    {
                        case 0:
                            // FindPool steps from the current pool in the given direction; the
                            // bounds check keeps the index from moving below the first pool, and
                            // LastPool records the choice on the parent.
                            if (pool > 0)
                                pool = parent.FindPool(pool, -1);
                            parent.LastPool = pool;
                            CreateMenu();
                            return;
                        case 1:
                            if (pool < parent.TournamentPools - 1)
                                pool = parent.FindPool(pool, 1);
                            parent.LastPool = pool;
                            CreateMenu();
                            return;
                        // PLAY: the venue's pitch is loaded into the shared Pitch instance before
                        // the match starts. Quick-sim flags are cleared so the game is played
                        // rather than simulated. Only this screen's state is removed, unlike
                        // ProcessSim, which clears every state.
                        case 2:
                            {
                                {
                                    string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                                    if (next != null)
                                    {
                                        parent.PitchDescription = PitchDescriptionManager.Instance.List[next.Venue];
                                        Pitch.Instance.Description = parent.PitchDescription;
                                    }
                                }
                            
                                if (parent.IsCareer)
                                    parent.actionCam = true;
                                parent.QuickSim = false;
                                parent.SimulateFromStart = false;
                                parent.QuickSimEnd = -1;
                                parent.InningNumber = 0;
                                parent.RemoveState();
                                parent.ResetMode();
                                parent.StartNextGame(parent.GetPoolName(pool), false);
                                parent.SimulateFromStart = false;
                            }
                            return;
                        case 3:
                            if (start > 0)
                                start--;
                            CreateMenu();
                            return;
                        // Scrolls the results list down while rows remain below. Example: Height
                        // 768 gives y = 658; with 8 teams and a font height of 16, height =
                        // 113+8*21+50 = 331, so (658-331)/21 = 15 rows fit and start rises until
                        // it reaches TournamentResult.Count-15.
                        case 4:
                            {
                                Font small = FontManager.Instance.GetFont(".\\textures\\font_default.png");
                                int[] size = small.MeasureString("P");
                                string currPool = parent.GetPoolName(pool);
                                int y = OpenGL.Height - 75 - 35;
                                int height = 113 + parent.TeamList[currPool].Keys.Count * (size[1] + 5) + 25 + 25;
                                int count = (y - height) / (size[1] + 5);
                                if (start < parent.TournamentResult.Count - count)
                                    start++;
                                CreateMenu();
                            }
                            return;
                        case 13:
                            {
                                ModalRenderFadeOut();GameState state = new GameStateInGameMenu();state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            return;
                        case 20:
                            {
                                ModalRenderFadeOut();GameState state = new GameStateTournamentTeams();state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            return;
                        case 6:
                            {
                                ModalRenderFadeOut();GameState state = new GameStatePlayerRecords();state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            return;
                        case 11:
                            {
                                ModalRenderFadeOut();GameState state = new GameStateTournamentFixtures(pool);state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            return;
                        case 12:
                            {
                                ModalRenderFadeOut();GameState state = new GameStateTournamentResults();state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            return;
                        // In career mode this slot opens the career player's character sheet.
                        // Otherwise it clears the innings statistics and simulates the next game:
                        // straight away when both teams are CPU-controlled, or after a
                        // confirmation dialog whose answers call ProcessSim or ProcessNone.
                        case 10:
                            if (parent.IsCareer)
                            {
                                ModalRenderFadeOut();GameState state = new GameStateCharSheet(parent.FindCareerPlayer());state.Parent = Parent;
                                parent.State.Push(state);
                            }
                            else
                            {
                                parent.InningNumber = 0;
                
                                if (parent.InningStatistics == null)
                                    parent.InningStatistics = new InningStatistics[4];
                                for (int i = 0; i < parent.InningStatistics.Length; i++)
                                {
                                    if (parent.InningStatistics[i] != null)
                                    {
                                        parent.InningStatistics[i].Batsman.Clear();
                                        parent.InningStatistics[i].Bowler.Clear();
                                        parent.InningStatistics[i].BattingOrder.Clear();
                                        parent.InningStatistics[i].BowlingOrder.Clear();
                                        parent.InningStatistics[i].Over.Clear();
                                        if (parent.InningStatistics[i].CurrentOver != null)
                                            parent.InningStatistics[i].CurrentOver.Ball.Clear();
                                        parent.InningStatistics[i].Runs = 0;
                                        parent.InningStatistics[i].Wickets = 0;
                                        parent.InningStatistics[i].CurrentOver = new OverStatistics();
                                        parent.InningStatistics[i].CurrentPartnership = new PartnershipStatistics();
                                        parent.InningStatistics[i].LastWicket = "";
                                    }
                                }
                                string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                                // next comes from GetNextGame for the shown pool; the SIMULATE
                                // button is disabled above when that is null.
                                if (parent.TeamList[currPool][next.Team1].Control == TeamManager.Control.CPU && parent.TeamList[currPool][next.Team2].Control == TeamManager.Control.CPU)
                                {
                                    ModalRenderFadeOut();ProcessSim();
                                }
                                else
                                {
                                    GameState state = new GameStateDialog("WARNING!", "Are you sure you want to simulate the next game?", ProcessSim, ProcessNone);state.Parent = Parent;
                                    parent.State.Push(state);
                                }
                            }
                            return;
                        case 100:
                            parent.SimulateUntilGame = true;
                            return;
                        // RETURN: a finished career goes on to the domestic transfer step, or,
                        // when called up, loads the next FTP. Any other case opens the in-game
                        // menu.
                        case 5:
                            if (parent.IsTouramentDone && parent.IsCareer)
                            {
                                if (!parent.toNational)
                                    CheckLocalTransfer();
                                else
                                {
                                    if (parent.HasFTPGame())
                                    {
                                        parent.ftpIndex = parent.GetFTPIndex();
                                        parent.LoadFTP();
                                    }
                                }
                            }
                            else
                            {
                                ModalRenderFadeOut();GameState state = new GameStateInGameMenu();state.Parent = Parent;
                                parent.State.Push(state);
                            }

                            return;
                        // Export success or failure is recorded in error for ProcessVisual to
                        // show. The exception message goes to NOPLn. This case uses break rather
                        // than return, so the Backspace check below runs on the same frame.
                        case 15:
                            {
                                try
                                {
                                    Export();
                                    error = 0;
                                }
                                catch (Exception ex)
                                {
                                    error = 1;
                                    GameInstance.NOPLn(ex.Message);
                                }
                            }
                            break;
                    }
                    // Only reached after the export case; if Backspace is held then, every state
                    // is dropped and the main menu is pushed.
                    if (SDL.Key(Sdl.SDLK_BACKSPACE))
                    {
                        ModalRenderFadeOut();
                        parent.RemoveAllStates();
                        GameState state = new GameStateMainMenu();state.Parent = parent;
                        parent.State.Push(state);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the next fixture of the shown pool as a quick simulation. The venue's pitch is
        /// loaded, all states are cleared and the mode reset, and the game is started. Then the
        /// quick-sim flags are set: simulate to ball 1000, over 4 innings for Test or 2 otherwise,
        /// with the last-sim markers at -1. Finally the simulation menu is built and
        /// SimulateFromStart is set.
        /// </summary>
        public void ProcessSim()
        {
            {
                string currPool = parent.GetPoolName(pool);TournamentFixture next = parent.GetNextGame(currPool);
                if (next != null)
                {
                    parent.PitchDescription = PitchDescriptionManager.Instance.List[next.Venue];
                    Pitch.Instance.Description = parent.PitchDescription;
                }
            }

            parent.RemoveAllStates();
            parent.ResetMode();
            parent.StartNextGame(parent.GetPoolName(pool), false);
            OptionsManager.Instance.QuickSimulation = true;
            parent.UsedSim = true;
            parent.QuickSim = true;
            parent.QuickSimEnd = 1000;
            parent.QuickSimInn = parent.Mode == GameInstance.GameMode.Test ? 4 : 2;
            parent.LastSimTime = -1;parent.LastSimOver = -1;
            parent.Simulation.CreateMenu();
            parent.SimulateFromStart = true;
        }

        /// <summary>
        /// No-op used as the "no" callback of the simulate confirmation dialog.
        /// </summary>
        public void ProcessNone()
        {
        }

        /// <summary>
        /// Writes two CSV files. The first, under APPFOLDER's reports folder, holds the standings
        /// for every pool, each block being a STAGE line, a header, one sorted row per team and a
        /// NEXT fixture line. The second, under a reports folder relative to the working directory,
        /// lists the league or tournament name, the numeric game mode and every team name. Slashes
        /// in the short date are replaced with dashes so the date can be part of a file name. An
        /// exception propagates to the caller, which sets error to 1.
        /// </summary>
        public void Export()
        {
            StreamWriter writer = new StreamWriter(Game.APPFOLDER + "\\reports\\tournament_standings-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv");
            
            foreach (string c in parent.TeamList.Keys)
            {
                {
                    // Domestic leagues label each block with DomesticStage; tournaments use the
                    // pool letter, semis or finals; anything else is labelled SERIES.
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0)
                        writer.WriteLine("STAGE=" + parent.DomesticStage);
                    else
                    {
                        writer.Write("STAGE=");
                        if (parent.IsTournament)
                            switch (parent.TournamentStage)
                            {
                                case GameInstance.TournamentStages.Pool:writer.WriteLine("POOL " + c);
                                    break;
                                case GameInstance.TournamentStages.Semis:writer.WriteLine("SEMI-FINALS");
                                    break;
                                case GameInstance.TournamentStages.Finals:writer.WriteLine("FINALS");
                                    break;
                            }
                        else
                            writer.WriteLine("SERIES");
                    }
                }

                // Columns are Team,P,W,L,D, then BP only for a domestic league with points rules,
                // then Pt, then NRR for every mode except Test; the data rows below follow the
                // same conditions.
                writer.Write("Team,P,W,L,D");
                if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    writer.Write(",BP");
                writer.Write(",Pt");
                if (parent.Mode != GameInstance.GameMode.Test)
                    writer.Write(",NRR");writer.WriteLine();

                List<string> names = new List<string>();
                foreach (string s in parent.TeamList[c].Keys)
                {
                    names.Add(s);
                }

                // Teams are ordered by sorting a list of positions into names: for each slot j,
                // every later slot l is swapped in when it ranks higher, so slot j ends up holding
                // the best remaining team. Example with points 2,6,4: j=0 gives 6,2,4, then j=1
                // gives 6,4,2.
                List<int> indices = new List<int>();
                for (int j = 0; j < names.Count; j++)
                    indices.Add(j);
                // Without a domestic league the ranking is Points, with ties broken by net run
                // rate over MaximumOvers, except in Test mode, where ties keep their order.
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                {
                    for (int j = 0; j < names.Count; j++)
                    {
                        for (int l = j + 1; l < names.Count; l++)
                        {
                            if (parent.TeamList[c][names[indices[l]]].Points > parent.TeamList[c][names[indices[j]]].Points)
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            }
                            else if (parent.Mode != GameInstance.GameMode.Test && (parent.TeamList[c][names[indices[l]]].Points == parent.TeamList[c][names[indices[j]]].Points && parent.TeamList[c][names[indices[l]]].CalculateNRR(parent.MaximumOvers) >
                                                parent.TeamList[c][names[indices[j]]].CalculateNRR(parent.MaximumOvers)))
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            }
                        }
                    }
                }
                else
                {
                    // Domestic leagues rank by _Points, then Wins, then Draws.
                    for (int j = 0; j < names.Count; j++)
                    {
                        for (int l = j + 1; l < names.Count; l++)
                        {
                            if (parent.TeamList[c][names[indices[l]]]._Points > parent.TeamList[c][names[indices[j]]]._Points)
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            }
                            else if (parent.TeamList[c][names[indices[l]]]._Points == parent.TeamList[c][names[indices[j]]]._Points)
                            {
                                if (parent.TeamList[c][names[indices[l]]].Wins > parent.TeamList[c][names[indices[j]]].Wins)
                                {
                                    int temp = indices[j];
                                    indices[j] = indices[l];
                                    indices[l] = temp;
                                }
                                else if (parent.TeamList[c][names[indices[l]]].Wins == parent.TeamList[c][names[indices[j]]].Wins &&
                                        parent.TeamList[c][names[indices[l]]].Draws > parent.TeamList[c][names[indices[j]]].Draws)
                                {
                                    int temp = indices[j];
                                    indices[j] = indices[l];
                                    indices[l] = temp;
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < names.Count; i++)
                {
                    writer.Write(names[indices[i]] + "," + parent.TeamList[c][names[indices[i]]].Played + "," + parent.TeamList[c][names[indices[i]]].Wins + "," + parent.TeamList[c][names[indices[i]]].Losses + "," + parent.TeamList[c][names[indices[i]]].Draws);
                    // Bonus and league points are written to two decimals; tournament Points are
                    // written as they are.
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                        writer.Write("," + parent.TeamList[c][names[indices[i]]].BP.ToString("f2"));
                    if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                        writer.Write("," + parent.TeamList[c][names[indices[i]]].Points);
                    else
                        writer.Write("," + parent.TeamList[c][names[indices[i]]]._Points.ToString("f2"));
                    if (parent.Mode != GameInstance.GameMode.Test)
                        writer.Write("," + parent.TeamList[c][names[indices[i]]].CalculateNRR(parent.MaximumOvers));
                    writer.WriteLine();
                }

                // NEXT shows both abbreviations, the venue and the time split as hours and
                // minutes: a Time of 1430 gives 14h30, while 905 gives 9h5 because minutes are not
                // zero-padded.
                TournamentFixture next = parent.GetNextGame(c);
                string next_ = "";
                if (next != null)
                {
                    if (first)
                    {
                        first = false;
                    }
                    next_ = TeamManager.Instance.TeamList[next.Team1].Abbrev.ToUpper() + " vs " + TeamManager.Instance.TeamList[next.Team2].Abbrev.ToUpper() + ", " + next.Venue + " @ " + next.Time / 100 + "h" + next.Time % 100;
                }
                else
                    next_ = "TBA";
                writer.WriteLine("NEXT=" + next_);
                
            }
            writer.Close();
            
            writer = new StreamWriter(".\\reports\\tournament_setup-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv");
            // The domestic league name is written when it is not null, otherwise the tournament
            // name.
            writer.WriteLine(parent.DomesticLeague != null ? parent.DomesticLeague : parent.TournamentName);
            writer.WriteLine((int)parent.Mode);
            foreach (string c in parent.TeamList.Keys)
                foreach (string t in parent.TeamList[c].Keys)
                    writer.WriteLine(t);
            writer.Close();
        }

        /// <summary>
        /// Draws the screen each frame. During SKIP mode only the loading animation is shown. When
        /// another state is on top of the stack, only the full-screen logo is drawn behind it.
        /// Otherwise it draws the background, header and stage label, then either the sorted
        /// standings and next fixture or the winner screen, then the buttons, the export overlay,
        /// the cursor and a one-time fade-in.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            if (parent.SimulateUntilGame)
            {
                Game.UpdateLoader(ms, true, 500, true);
                return;
            }

            // Any other state type on top means this view only paints a backdrop for it.
            if (parent.State.Count > 0 && parent.State.Peek().GetType() != typeof(GameStateTournamentView))
            {
                SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, 0, 0, OpenGL.Width, OpenGL.Height);
                return;
            }

            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);

            // The centred logo is dimmed by a full-screen box in Game.black drawn over it.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);
            
            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            Colour highlight = new Colour(0.0f, 0.69f, 0.73f, 0.0f);
            int[] size = font.MeasureString("TOURNAMENT");
            
            if (parent.IsTournament)
            {
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                    GameStateMenu.DrawHeader(parent.TournamentName);
                else
                    GameStateMenu.DrawHeader(parent.DomesticLeague);
            }
            else
            {
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                    GameStateMenu.DrawHeader(parent.TournamentName);
                else
                    GameStateMenu.DrawHeader(parent.DomesticLeague);
            }
            
            OpenGL.DrawButton(10, 50, OpenGL.Width - 10, OpenGL.Height - 40, colour);
            
            Gl.glColor3f(1.0f, 1.0f, 0.0f);
            // CheckDone is run for the shown pool on every frame before drawing.
            string currPool = parent.GetPoolName(pool);parent.CheckDone(currPool);
            // Single-pool domestic leagues show DomesticStage as the title; tournaments and
            // multi-pool series show a pool, semi-final or final label in a small box. The +7/-7
            // translations shift only that box and label down.
            if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && parent.TournamentPools < 2)
            {
                size = font.MeasureString(parent.DomesticStage);
                DrawOutline(OpenGL.Width / 2 - size[0] / 2, 67, parent.DomesticStage, Colour.Yellow, font);
            }
            else if (parent.IsTournament || (parent.IsSeries && parent.TournamentPools > 1))
            {
                Gl.glTranslatef(0, 7, 0);
                OpenGL.DrawButton(OpenGL.Width / 2 - 50, 52, OpenGL.Width / 2 + 50, 82, colour);
                switch (parent.TournamentStage)
                {
                    case GameInstance.TournamentStages.Pool:
                        size = font.MeasureString("POOL " + currPool);
                        DrawOutline(OpenGL.Width / 2 - size[0] / 2, 67 + size[1] / 2, "POOL " + currPool, Colour.Yellow, font);
                        break;
                    case GameInstance.TournamentStages.Semis:
                        size = font.MeasureString("SEMI-FINALS");
                        DrawOutline(OpenGL.Width / 2 - size[0] / 2, 67 + size[1] / 2, "SEMI-FINALS", Colour.Yellow, font);
                        break;
                    case GameInstance.TournamentStages.Finals:
                        size = font.MeasureString("FINALS");
                        DrawOutline(OpenGL.Width / 2 - size[0] / 2, 67 + size[1] / 2, "FINALS", Colour.Yellow, font);
                        break;
                }
                Gl.glTranslatef(0, -7, 0);
            }
            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            
            int y = 125;
            // A pool index whose name is not in TeamList falls back to the first pool, so the
            // table lookups below do not miss.
            if (!parent.TeamList.ContainsKey(currPool))
            {
                pool = parent.FindFirstPool();
                currPool = parent.GetPoolName(pool);
            }
            
            if (parent.IsSeries) y -= 20;
            
            if (!parent.IsTouramentDone)
            {
                Gl.glColor3f(1.0f, 1.0f, 0.0f);
            
                List<string> names = new List<string>();
                foreach (string s in parent.TeamList[currPool].Keys)
                {
                    names.Add(s);
                }
                
                int mx = 0;
                for (int i = 0; i < names.Count; i++)
                    mx = Math.Max(mx, font.MeasureString(names[i])[0]);
                
                // Columns share the space right of the widest team name. Example: Width 1024,
                // widest name 150 px, non-Test, no BP: width = 829, catCount = 6, gap = 138, and
                // x2 = 195, so columns sit at 195, 333, 471, 609, 747 and 885.
                int width = OpenGL.Width - 25 - mx - 20;
                int catCount = (parent.Mode == GameInstance.GameMode.Test ? 5 : 6) + (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0 ? 1 : 0);
                int gap = width / catCount;int x2 = 25 + mx + 20;
                Gl.glTranslatef(0, 7, 0);

                // A single-pool series has no stage label, so its header strip sits 20 px higher
                // (text at 83 instead of 103), matching the y -= 20 applied to series rows.
                if (parent.IsSeries && parent.TournamentPools < 2)
                {
                    OpenGL.DrawButton(18, 53 + size[1] - 4, OpenGL.Width - 18, 53 + size[1] * 2, colour);
                    DrawOutline(x2, 83, "P", Colour.Yellow, font);
                    int count = 1;
                    DrawOutline(x2 + gap * count, 83, "W", Colour.Yellow, font);
                    count++;
                    DrawOutline(x2 + gap * count, 83, "L", Colour.Yellow, font);
                    count++;
                    DrawOutline(x2 + gap * count, 83, "D", Colour.Yellow, font);
                    count++;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x2 + gap * count, 83, "BP", Colour.Yellow, font);
                        count++;
                    }
                    DrawOutline(x2 + gap * count, 83, "Pt", Colour.Yellow, font);
                    count++;
                    if (parent.Mode != GameInstance.GameMode.Test)
                        DrawOutline(x2 + gap * count, 83, "NRR", Colour.Yellow, font);
                }
                else
                {
                    OpenGL.DrawButton(18, 73 + size[1] - 4, OpenGL.Width - 18, 73 + size[1] * 2, colour);
                    DrawOutline(x2, 103, "P", Colour.Yellow, font);
                    int count = 1;
                    DrawOutline(x2 + gap * count, 103, "W", Colour.Yellow, font);
                    count++;
                    DrawOutline(x2 + gap * count, 103, "L", Colour.Yellow, font);
                    count++;
                    DrawOutline(x2 + gap * count, 103, "D", Colour.Yellow, font);
                    count++;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x2 + gap * count, 103, "BP", Colour.Yellow, font);
                        count++;
                    }
                    DrawOutline(x2 + gap * count, 103, "Pt", Colour.Yellow, font);
                    count++;
                    if (parent.Mode != GameInstance.GameMode.Test)
                        DrawOutline(x2 + gap * count, 103, "NRR", Colour.Yellow, font);
                }
                Gl.glTranslatef(0, -7, 0);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                // Same ranking as Export: Points with an NRR tie-break outside Test for
                // tournaments, and _Points, then Wins, then Draws for domestic leagues.
                List<int> indices = new List<int>();
                for (int j = 0; j < names.Count; j++)
                    indices.Add(j);
                if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                {
                    for (int j = 0; j < names.Count; j++)
                    {
                        for (int l = j + 1; l < names.Count; l++)
                        {
                            if (parent.TeamList[currPool][names[indices[l]]].Points > parent.TeamList[currPool][names[indices[j]]].Points)
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            } 
                            else if (parent.Mode != GameInstance.GameMode.Test && (parent.TeamList[currPool][names[indices[l]]].Points == parent.TeamList[currPool][names[indices[j]]].Points && parent.TeamList[currPool][names[indices[l]]].CalculateNRR(parent.MaximumOvers) >
                                                parent.TeamList[currPool][names[indices[j]]].CalculateNRR(parent.MaximumOvers)))
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < names.Count; j++)
                    {
                        for (int l = j + 1; l < names.Count; l++)
                        {
                            if (parent.TeamList[currPool][names[indices[l]]]._Points > parent.TeamList[currPool][names[indices[j]]]._Points)
                            {
                                int temp = indices[j];
                                indices[j] = indices[l];
                                indices[l] = temp;
                            }
                            else if (parent.TeamList[currPool][names[indices[l]]]._Points == parent.TeamList[currPool][names[indices[j]]]._Points)
                            {
                                if (parent.TeamList[currPool][names[indices[l]]].Wins > parent.TeamList[currPool][names[indices[j]]].Wins)
                                {
                                    int temp = indices[j];
                                    indices[j] = indices[l];
                                    indices[l] = temp;
                                }
                                else if (parent.TeamList[currPool][names[indices[l]]].Wins == parent.TeamList[currPool][names[indices[j]]].Wins &&
                                        parent.TeamList[currPool][names[indices[l]]].Draws > parent.TeamList[currPool][names[indices[j]]].Draws)
                                {
                                    int temp = indices[j];
                                    indices[j] = indices[l];
                                    indices[l] = temp;
                                }
                            }
                        }
                    }
                }
                
                int[] size2 = font.MeasureString("P");
                y = 110;
                
                if (parent.IsSeries)
                    y -= 20;

                // Each row is size2[1]+20 tall plus a 5 px shift, and the bands alternate between
                // two button styles for even and odd rows.
                y += size2[1] + 20;
                for (int i = 0; i < names.Count; i++)
                {
                    if (i % 2 == 0)
                        GameStateMenu.DrawButton4(18, y + 2 - (size2[1] + 20) + 2, OpenGL.Width - 18, y + 2);
                    else
                        GameStateMenu.DrawButton3(18, y + 2 - (size2[1] + 20) + 2, OpenGL.Width - 18, y + 2);
                    y -= 5;
                    Colour col = new Colour(1.0f, 1.0f, 1.0f, 1.0f);
                    // The colour is found by searching every pool for the team: red for the career
                    // player's team or a Play team, yellow for Manage and white for CPU. A later
                    // match overrides an earlier one.
                    foreach (string poolName in parent.TeamList.Keys)
                    {
                        foreach (string team in parent.TeamList[poolName].Keys)
                        {
                            if (team == names[indices[i]])
                            {
                                if (parent.IsCareer && parent.IsPlayerInTeam(team))
                                    col = new Colour(1.0f, 0.0f, 0.0f, 1.0f);
                                else if (parent.TeamList[poolName][team].Control == TeamManager.Control.CPU)
                                    col = new Colour(1.0f, 1.0f, 1.0f, 1.0f);
                                else if (parent.TeamList[poolName][team].Control == TeamManager.Control.Manage)
                                    col = new Colour(1.0f, 1.0f, 0.0f, 1.0f);
                                else if (parent.TeamList[poolName][team].Control == TeamManager.Control.Play)
                                    col = new Colour(1.0f, 0.0f, 0.0f, 1.0f);
                            }
                        }
                    }
                    DrawOutline(25, y, names[indices[i]], col, font);
                    int count = 1;
                    DrawOutline(x2, y, "" + parent.TeamList[currPool][names[indices[i]]].Played, col, font);
                    DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]].Wins, col, font);count++;
                    DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]].Losses, col, font);count++;
                    DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]].Draws, col, font);count++;
                    if (parent.DomesticLeague != null && parent.DomesticLeague.Length > 0 && DomesticManager.Instance.DomesticList[parent.DomesticLeague].PointsRules.Count > 0)
                    {
                        DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]].BP.ToString("f2"), col, font);
                        count++;
                    }
                    if (parent.DomesticLeague == null || parent.DomesticLeague.Length == 0)
                        DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]].Points, col, font);
                    else
                        DrawOutline(x2 + gap * count, y, "" + parent.TeamList[currPool][names[indices[i]]]._Points.ToString("f2"), col, font);
                    count++;
                    if (parent.Mode != GameInstance.GameMode.Test)
                        DrawOutline(x2 + gap * count, y, "" + string.Format("{0:0.00}", parent.TeamList[currPool][names[indices[i]]].CalculateNRR(parent.MaximumOvers)), col, font);
                    
                    y += size2[1] + 20;
                    y += 5;
                }

                // Fixture sides of two characters ending in a digit refer back to earlier games in
                // the pool. A leading 'w' means the winner and 'l' the loser of the game that many
                // places before the current one. Example: "w2" with Game(currPool) = 5 resolves to
                // the winner of fixture 3. A side without that form gets int.MaxValue, so
                // resolution happens only when both sides are references to games already played.
                // Otherwise both sides become null and the line shows TBA.
                y = OpenGL.Height - 65;
                TournamentFixture next = parent.GetNextGame(currPool);
                Colour colGame = Colour.White;
                bool red = false;
                string Team1 = "", Team2 = "", next_ = "";
                if (next != null)
                {
                    if (first)
                    {
                        first = false;
                    }
                    Team1 = next.Team1;Team2 = next.Team2;
                    if ((Team1 != null && Team1.Length == 2 && char.IsDigit(Team1[1])) || (Team2 != null && Team2.Length == 2 && char.IsDigit(Team2[1])))
                    {
                        int gamesBack1 = Team1 != null && char.IsDigit(Team1[1]) ? int.Parse("" + Team1[1]) : int.MaxValue;
                        int gamesBack2 = Team2 != null && char.IsDigit(Team2[1]) ? int.Parse("" + Team2[1]) : int.MaxValue;
                        if (parent.Game(currPool) >= gamesBack1 && parent.Game(currPool) >= gamesBack2)
                        {
                            if (Team1[0] == 'w')
                                Team1 = parent.fixture[currPool][parent.Game(currPool) - gamesBack1].Winner;
                            else if (Team1[0] == 'l')
                                Team1 = parent.fixture[currPool][parent.Game(currPool) - gamesBack1].Team1 == parent.fixture[currPool][parent.Game(currPool) - gamesBack1].Winner ? parent.fixture[currPool][parent.Game(currPool) - gamesBack1].Team2 : parent.fixture[currPool][parent.Game(currPool) - gamesBack1].Team1;
                            if (Team2[0] == 'w')
                                Team2 = parent.fixture[currPool][parent.Game(currPool) - gamesBack2].Winner;
                            else if (Team2[0] == 'l')
                                Team2 = parent.fixture[currPool][parent.Game(currPool) - gamesBack2].Team1 == parent.fixture[currPool][parent.Game(currPool) - gamesBack2].Winner ? parent.fixture[currPool][parent.Game(currPool) - gamesBack2].Team2 : parent.fixture[currPool][parent.Game(currPool) - gamesBack2].Team1;
                            // Resolved names are written back into the fixture object, so later
                            // frames and ProcessInput see real team names.
                            next.Team1 = Team1;
                            next.Team2 = Team2;
                        }
                        else
                        {
                            Team1 = null;
                            Team2 = null;
                        }
                    }
                    if (Team1 != null && Team2 != null)
                        next_ = TeamManager.Instance.TeamList[Team1].Abbrev.ToUpper() + " vs " + TeamManager.Instance.TeamList[Team2].Abbrev.ToUpper() + ", " + next.Venue + " @ " + next.Time / 100 + "h" + next.Time % 100;
                    else
                    {
                        next_ = "TBA";
                        // Clearing next makes the drawing step below print TBA instead of team
                        // abbreviations.
                        next = null;
                    }
                }
                else
                    next_ = "TBA";
                // The fixture text is drawn red when either side is in this pool and not
                // CPU-controlled, marking a game the user takes part in.
                red = Team1 != null && parent.Teams[currPool].ContainsKey(Team1) && parent.Teams[currPool][Team1].Control != TeamManager.Control.CPU || (Team2 != null && parent.Teams[currPool].ContainsKey(Team2) && parent.Teams[currPool][Team2].Control != TeamManager.Control.CPU);
                string prev = "Next Game: " + next_;
                int[] prevsize = font.MeasureString(prev);
                OpenGL.DrawButton(OpenGL.Width / 2 - prevsize[0] / 2 - 10, y - prevsize[1] / 2 - 10, OpenGL.Width / 2 + prevsize[0] / 2 + 10, y + prevsize[1] / 2 + 10, colour);
                x2 = OpenGL.Width / 2 - font.MeasureString(prev)[0] / 2;
                Gl.glColor3f(1.0f, 1.0f, 0.0f);
                DrawOutline(x2, y + prevsize[1] / 2, "Next Game:", Colour.Yellow, font);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                size2 = font.MeasureString("Next Game: ");
                if (next != null)
                    DrawOutline(x2 + size2[0], y + prevsize[1] / 2, TeamManager.Instance.TeamList[Team1].Abbrev.ToUpper() + " vs " + TeamManager.Instance.TeamList[Team2].Abbrev.ToUpper() + ", " + next.Venue + " @ " + next.Time / 100 + "h" + next.Time % 100, red ? Colour.Red_ : Colour.White, font);
                else
                    DrawOutline(x2 + size2[0], y + prevsize[1] / 2, "TBA", Colour.White, font);
                
                Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                // Winner screen: res[0] is the first entry GetTopTeams returns for the shown pool.
                // Its flag animation is looked up by a case-insensitive name match and drawn as a
                // textured 32x32 vertex mesh whose depth wave scrolls sideways.
                string[] res = parent.GetTopTeams(currPool);
                int num = 32, sep = 10;float pi_div = 4.0f, angle = 45.0f;
                timer += ms;
                
                string tex = "";string anim = "";
                foreach (string team in TeamManager.Instance.TeamList.Keys)
                    if (team.ToUpper().CompareTo(res[0].ToUpper()) == 0)
                    {
                        tex = "flags";
                        anim = TeamManager.Instance.TeamList[team].Animation;
                        break;
                    }

                Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(tex).Texture).ID);
                Gl.glBegin(Gl.GL_QUADS);
                float x1 = SpritesheetManager.Instance.GetSpriteSheet(tex).Sprites[tex].Animations[anim].Frames[0].X1;
                float y1 = SpritesheetManager.Instance.GetSpriteSheet(tex).Sprites[tex].Animations[anim].Frames[0].Y1;
                float x2 = SpritesheetManager.Instance.GetSpriteSheet(tex).Sprites[tex].Animations[anim].Frames[0].X2;
                float y2 = SpritesheetManager.Instance.GetSpriteSheet(tex).Sprites[tex].Animations[anim].Frames[0].Y2;
                float width = TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(tex).Texture).Width;
                float height = TextureManager.Instance.GetTexture(SpritesheetManager.Instance.GetSpriteSheet(tex).Texture).Height;
                // The mesh is 32 points at 10 px spacing, so it spans 320 px centred on the
                // screen. The particles are spread horizontally across that square and vertically
                // over its top 160 px (top to y3).
                int x = OpenGL.Width / 2 - num / 2 * sep;
                int top = OpenGL.Height / 2 - num / 2 * sep;
                int x3 = OpenGL.Width / 2 + num / 2 * sep;
                int y3 = top + num / 2 * sep;
                if (particle == null)
                {
                    particle = new List<StarParticleSystem>();
                    for (int i = 0; i < 10; i++)
                    {
                        // Each star system gets a random position in that area, a size of 16 to
                        // 32, a rate of 0.005 to 0.015, a value of 0.05 to 0.1 and a count of 4 to
                        // 7.
                        StarParticleSystem ps = new StarParticleSystem((int)((float)r.NextDouble() * (x3 - x) + x), (int)((float)r.NextDouble() * (y3 - top) + top), ((float)r.NextDouble() * 0.5f + 0.5f) * 32.0f, 0.005f + 0.01f * (float)r.NextDouble(), ((float)r.NextDouble() * 0.5f + 0.5f) * 0.1f, 4 + r.Next() % 4);
                        particle.Add(ps);
                    }
                }
                if (point == null)
                {
                    point = new float[num][][];

                    for (int i = 0; i < num; i++)
                    {
                        point[i] = new float[num][];

                        for (int j = 0; j < num; j++)
                        {
                            point[i][j] = new float[3];
                            point[i][j][0] = OpenGL.Width / 2 - num / 2 * sep + j * sep;
                            point[i][j][1] = OpenGL.Height / 2 - num / 2 * sep + i * sep;
                            // Depth is sin(j*pi/16)*5 because j/4*45/360*2pi reduces to that, so
                            // one full wave spans the 32 columns: column 0 is 0, column 8 is +5
                            // and column 24 is -5.
                            point[i][j][2] = (float)Math.Sin(j / pi_div * angle / 360 * 3.1415926535897931f * 2) * 5;
                        }
                    }
                }
                else if (timer > 5)
                {
                    timer -= 5;
                    for (int i = 0; i < num; i++)
                    {
                        float point_ = point[i][0][2];
                        for (int j = 0; j < num - 1; j++)
                        {
                            point[i][j][2] = point[i][j + 1][2];
                        }
                        point[i][num - 1][2] = point_;
                    }
                }

                // Each vertex is pulled toward the screen centre by depth/60 of its distance.
                // Example: depth 5 on a point 160 px left of centre moves it about 13.3 px inward,
                // which gives the perspective-like bulge.
                float ax = 60;
                for (int i = 0; i < num - 1; i++)
                {
                    for (int j = 0; j < num - 1; j++)
                    {

                        // Texture coordinates map each grid cell proportionally into the frame's
                        // X1..X2 and Y1..Y2 rectangle and are divided by the texture size to get
                        // 0..1 values. The loops draw 31x31 quads from the 32x32 points.
                        float x_ = ((float)j / (float)num) * (x2 - x1) + x1;
                        float y_ = ((float)i / (float)num) * (y2 - y1) + y1;
                        float x_1 = ((float)(j + 1) / (float)num) * (x2 - x1) + x1;
                        float y_1 = ((float)(i + 1) / (float)num) * (y2 - y1) + y1;

                        float c1x = (-point[i][j][0] + OptionsManager.Instance.Width / 2) * point[i][j][2] / ax + point[i][j][0];
                        float c1y = (-point[i][j][1] + OptionsManager.Instance.Height / 2) * point[i][j][2] / ax + point[i][j][1];
                        float c2x = (-point[i][j + 1][0] + OptionsManager.Instance.Width / 2) * point[i][j + 1][2] / ax + point[i][j + 1][0];
                        float c2y = (-point[i][j + 1][1] + OptionsManager.Instance.Height / 2) * point[i][j + 1][2] / ax + point[i][j + 1][1];

                        float c3x = (-point[i + 1][j + 1][0] + OptionsManager.Instance.Width / 2) * point[i + 1][j + 1][2] / ax + point[i + 1][j + 1][0];
                        float c3y = (-point[i + 1][j + 1][1] + OptionsManager.Instance.Height / 2) * point[i + 1][j + 1][2] / ax + point[i + 1][j + 1][1];
                        float c4x = (-point[i + 1][j][0] + OptionsManager.Instance.Width / 2) * point[i + 1][j][2] / ax + point[i + 1][j][0];
                        float c4y = (-point[i + 1][j][1] + OptionsManager.Instance.Height / 2) * point[i + 1][j][2] / ax + point[i + 1][j][1];

                        // Shading is 1 - clamp((depth+5)/10, 0, 0.75)*0.5: depth -5 gives 1.0,
                        // depth 0 gives 0.75, and any depth of 2.5 or more gives 0.625.
                        float colour1 = 1.0f - Math.Min(0.75f, Math.Max(0.0f, (point[i][j][2] + 5) / 10.0f)) * 0.5f;
                        float colour2 = 1.0f - Math.Min(0.75f, Math.Max(0.0f, (point[i][j + 1][2] + 5) / 10.0f)) * 0.5f;
                        float colour3 = 1.0f - Math.Min(0.75f, Math.Max(0.0f, (point[i + 1][j + 1][2] + 5) / 10.0f)) * 0.5f;
                        float colour4 = 1.0f - Math.Min(0.75f, Math.Max(0.0f, (point[i + 1][j][2] + 5) / 10.0f)) * 0.5f;
                        Gl.glColor3f(colour1, colour1, colour1);
                        Gl.glTexCoord2f(x_ / width, y_ / height);
                        Gl.glVertex2f(c1x, c1y);
                        Gl.glColor3f(colour2, colour2, colour2);
                        Gl.glTexCoord2f(x_1 / width, y_ / height);
                        Gl.glVertex2f(c2x, c2y);
                        Gl.glColor3f(colour3, colour3, colour3);
                        Gl.glTexCoord2f(x_1 / width, y_1 / height);
                        Gl.glVertex2f(c3x, c3y);
                        Gl.glColor3f(colour4, colour4, colour4);
                        Gl.glTexCoord2f(x_ / width, y_1 / height);
                        Gl.glVertex2f(c4x, c4y);
                    }
                }

                Gl.glEnd();
                Gl.glDisable(Gl.GL_TEXTURE_2D);
                // Each system is drawn, then advanced by the frame time, and replaced with a new
                // random one once Dead, so ten stars are always active.
                for (int i = 0; i < particle.Count; i++)
                {
                    particle[i].Render();
                    particle[i].Update(ms);
                    if (particle[i].Dead)
                    {
                        StarParticleSystem ps = new StarParticleSystem((int)((float)r.NextDouble() * (x3 - x) + x), (int)((float)r.NextDouble() * (y3 - top) + top), ((float)r.NextDouble() * 0.5f + 0.5f) * 32.0f, 0.005f + 0.01f * (float)r.NextDouble(), ((float)r.NextDouble() * 0.5f + 0.5f) * 0.1f, 4 + r.Next() % 4);
                        particle[i] = ps;
                    }
                }

                // Man of the series score is Runs + 20*Wickets + Catches + 2*Runouts + Stumpings,
                // counted once per player across every team in any pool. Example: 300 runs, 5
                // wickets and 2 catches score 402.
                Dictionary<string, int> playerIndices = new Dictionary<string, int>();
                foreach (string poolName in parent.TeamList.Keys)
                    foreach (string team in parent.TeamList[poolName].Keys)
                    {
                        for (int i = 0; i < TeamManager.Instance.TeamList[team].Players.Count; i++)
                        {
                            string player = TeamManager.Instance.TeamList[team].Players[i];
                            if (!playerIndices.ContainsKey(player))
                            {
                                playerIndices.Add(player, 0);
                                PlayerDescription desc = PlayerDescriptionManager.Instance.List[player];
                                playerIndices[player] += desc.Runs;
                                playerIndices[player] += desc.Wickets * 20;
                                playerIndices[player] += desc.Catches;
                                playerIndices[player] += desc.Runouts * 2;
                                playerIndices[player] += desc.Stumpings;
                            }
                        }
                    }

                // Starting at -1 means even a player with a score of 0 can be chosen; the strict
                // comparison keeps the first player found when scores tie.
                int count2 = -1;
                string player2 = "";
                foreach (string player in playerIndices.Keys)
                    if (playerIndices[player] > count2)
                    {
                        count2 = playerIndices[player];
                        player2 = player;
                    }

                // Domestic leagues read "league" and "series", tournaments "tournament" and
                // "Tournament", and anything else "series" and "Series".
                string champ = res[0] + " has won the " + ((parent.DomesticLeague != null && parent.DomesticLeague.Length > 0) ? "league" : (parent.IsTournament ? "tournament" : "series")) + "!";
                string champ2 = "Man of the " + ((parent.DomesticLeague != null && parent.DomesticLeague.Length > 0) ? "series" : (parent.IsTournament ? "Tournament" : "Series")) + ": " + player2;
                size = font.MeasureString(champ);
                int[] size2 = font.MeasureString(champ2);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                DrawOutline(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 - size2[1] / 2, champ, Colour.White, font);
                DrawOutline(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2 + size2[1] / 2, champ2, Colour.White, font);
            }
            
            // Every button is drawn with the hovered index from ProcessInput so it can show its
            // highlight.
            for (int i = 0; i < option.Count; i++)
                option[i].Draw(aq, ms);
            
            // The export result covers the screen with the dimming box and a centred message until
            // ProcessInput clears error.
            if (error == 0)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                string result = "Tournament results successfully exported!";
                size = font.MeasureString(result);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, colour);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, result);
            }
            else if (error == 1)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);

                string result = "Error exporting tournament results.";
                size = font.MeasureString(result);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, colour);

                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, result);
            }

            // The cursor is drawn last so it stays above the buttons and overlays.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            if (faded)
            {
                faded = false;
                ModalRenderFadeIn();
            }
        }
    }
}
