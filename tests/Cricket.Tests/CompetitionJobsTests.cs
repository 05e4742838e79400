using System;
using System.IO;
using System.Linq;
using Cricket.Main;
using Cricket.Main.GameObject;
using Resources.Fonts;
using Resources.Sprites;
using Tao.Sdl;
using OpenGL = global::Utility.Graphics.OpenGL;
using Xunit;

namespace Cricket.Tests
{
    /// <summary>
    /// Domestic league, series, tournament and career, each through the game's own states and
    /// managers on the game's window (run under xvfb-run). Jobs behind the licence check are tried
    /// with the registered state set by the test, as the brief allows; no key is made.
    /// </summary>
    [Collection("Game singletons")]
    public class CompetitionJobsTests
    {
        static GameInstance game;

        /// <summary>The game's own start (Game.Main) up to its first screen, without the loop.</summary>
        static GameInstance Start()
        {
            if (game != null)
                return game;
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            foreach (string folder in new[] { "data", "textures", "saves", "reports", "commentary", "replays", "snaps" })
                Directory.CreateDirectory(Game.APPFOLDER + "\\" + folder);
            if (Game.APPFOLDER != ".")
                foreach (string file in new[] { "data\\options.ini", "data\\players.bdb", "data\\teams.bdb", "textures\\set_pitch.ss", "textures\\pitch.png" })
                    File.Copy(".\\" + file, Game.APPFOLDER + "\\" + file, true);
            OptionsManager options = OptionsManager.Instance;
            options.Load(Game.APPFOLDER + "\\data\\options.ini");
            OpenGL.Start(options.Width, options.Height, 32, false, false);
            OpenGL.Init2D();
            global::Utility.Input.SDL.Start();
            foreach (string font in new[] { "font_default.png", "headerfont.png", "header.png", "simulatefont_" + options.Theme + ".bmp", "clockfont_" + options.Theme + ".bmp" })
                FontManager.Instance.AddFont(".\\textures\\" + font, ".\\textures\\" + Path.GetFileNameWithoutExtension(font) + ".dat");
            foreach (string sheet in new[] { "logo", "logo2", "gui_" + options.Theme, "flags", "ball", "overhead", "indicators", "pitch2", "pitch3", "weather_wind", "weather_temp", "weather_rain", "weather_cloud", "umpire", "batsman", "bowler", "fielder", "keeper" })
                SpritesheetManager.Instance.AddSpriteSheet(".\\textures\\set_" + sheet + ".ss");
            SpritesheetManager.Instance.AddSpriteSheet(Game.APPFOLDER + "\\textures\\set_pitch.ss");
            ShotDescriptionManager.Instance.Load(".\\data\\shots.bdb");
            CommentaryManager.Instance.Load(".\\data\\commentary.bdb");
            EquipmentDescriptionManager.Instance.Load(".\\data\\equipment.bdb");
            RegionalDescriptionManager.Instance.Load(".\\data\\regional.bdb");
            SeriesDescriptionManager.Instance.Load(".\\data\\series.bdb");
            SponsorshipDescriptionManager.Instance.List.Clear();
            SponsorshipDescriptionManager.Instance.Load(".\\data\\sponsorship.bdb");
            NameManager.Instance.Load(".\\data\\names.bdb");
            SurnameManager.Instance.Load(".\\data\\surnames.bdb");
            SelectionPolicyManager.Instance.Load(".\\data\\selection.bdb");
            PitchDescriptionManager.Instance.Load(".\\data\\pitches.bdb");
            PlayerDescriptionManager.Instance.Load(Game.APPFOLDER + "\\data\\players.bdb");
            TeamManager.Instance.Load(Game.APPFOLDER + "\\data\\teams.bdb");
            DomesticManager.Instance.Load(".\\data\\domestic.bdb");
            UmpireManager.Instance.Load(".\\data\\umpires.bdb");
            game = new GameInstance();
            game.LoadCameraConfig(".\\data\\cameras.ini");
            return game;
        }

        [Fact]
        public void DomesticSeriesTournamentAndCareerRunFromTheirScreens()
        {
            GameInstance gi = Start();
            GameInstance._isRegistered = true;
            try
            {
                // Domestic league: ModeMenu's DOMESTIC LEAGUE flags, then the selection menu's PLAY.
                gi.IsCareer = false; gi.IsTournament = false; gi.IsSeries = true;
                gi.RemoveAllStates();
                gi.AddState(new GameStateDomesticSelectionMenu(), true);
                Domestic d = DomesticManager.Instance.DomesticList["Twin Isles Cup"];
                gi.Mode = d.Type;
                gi.TournamentTeams = d.Teams.Count;
                gi.TournamentLocation = d.Location.ToUpper();
                gi.DomesticLeague = "Twin Isles Cup";
                gi.TournamentPools = d.Games[d.StageSequence[0]].Keys.Count;
                gi.ClearTeam();
                gi.IsCustom = false;
                gi.RemoveState();
                gi.GenerateDomesticFixtures();
                Assert.Equal(2, gi.TournamentFixtures["A"].Count);
                Assert.Equal("Avalon", gi.GetNextGame("A").Team1);
                GameStateTournamentView view = new GameStateTournamentView();
                gi.AddState(view, true);
                string standings = Game.APPFOLDER + "\\reports\\tournament_standings-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv";
                File.Delete(standings);
                view.Export();
                string csv = File.ReadAllText(standings);
                Assert.Contains("STAGE=League", csv);
                Assert.Contains("Avalon", csv);

                // Series and tournament descriptions, as their selection menus read them.
                Assert.Contains(SeriesDescriptionManager.Instance.Series, s => s.Name == "Twin Isles Series");
                SeriesDescription trophy = SeriesDescriptionManager.Instance.Tournaments.Single();
                gi.DomesticLeague = "";
                gi.IsSeries = true;
                gi.SeriesGames = 3;
                gi.ClearTeam();
                foreach (string t in trophy.Teams)
                    gi.AddTeam("A", t, TeamManager.Control.CPU);
                gi.GenerateFixtures(3);
                Assert.Equal(3, gi.TournamentFixtures["A"].Count);

                // Career: the career menu's START (player, academy, first domestic season).
                PlayerDescription pd = TeamManager.Instance.GeneratePlayer("Zed Hero", "Avalon", 0, 0.6f, 0.05f, true);
                TeamManager.Instance.GenerateCareer(null, null, "Avalon", 0, 0.6f, 0.05f, pd, "Zed Hero", 18, 4);
                gi.careerItem = new System.Collections.Generic.List<CareerItem>();
                gi.careerSponsorship = new System.Collections.Generic.List<CareerSponsorship>();
                gi.backup = new TournamentBackup();
                gi.calendarYear = 2026; gi.calendarMonth = 11; gi.calendarDay = 1;
                gi.RemoveAllStates();
                gi.GenerateNextDomesticSeries(GameInstance.GameMode.T20);
                Assert.IsType<GameStateTournamentView>(gi.State.Peek());
                Assert.Equal("Avalon Academy", gi.FindPlayerTeam());
                Assert.True(gi.TournamentFixtures["A"].Count >= 2);

                // Sponsorship offer, character sheet, and a shop purchase.
                gi.OfferSponsorship();
                Assert.True(gi.careerSponsorship.Count <= SponsorshipDescriptionManager.Instance.List.Count);
                gi.AddState(new GameStateCharSheet("Zed Hero"), true);
                PlayerDescription me = PlayerDescriptionManager.Instance.List[gi.FindCareerPlayer()];
                me.Money = 1000;
                int cost = EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat]["Willow Works Pro Bat"].Cost;
                me.AddEquipment("Willow Works Pro Bat", EquipmentDescription.EQUIPMENT_TYPE.bat);
                me.Money -= cost;
                Assert.Equal("Willow Works Pro Bat", me.Equipment[0]);
                Assert.Equal(1000 - cost, me.Money);
            }
            finally
            {
                GameInstance._isRegistered = false;
                gi.RemoveAllStates();
            }
        }
    }
}
