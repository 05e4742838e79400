/*
 * Shows the end-of-match screen and carries out everything that follows a finished match. On the
 * first input frame after the match, ProcessInput trims the state stack, settles the result text
 * and man of the match, and writes history. In tournament and series play it then applies the
 * post-match consequences: the career calendar, month-end pay, computer players' equipment
 * purchases, experience, form, popularity, injuries, sponsorships, training and an optional online
 * upload. When the player presses Next, or simulate-until-game is on, it adds the match to each
 * player's stored statistics and records the tournament or series result and its summary line. It
 * then clears the stack and pushes the next screen. The one-shot flag ao, the write flag, msg2,
 * manOfMatch, lidx and error are shared between the two methods, and ProcessVisual draws what
 * ProcessInput has settled.
 */
using System;
using System.Media;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Web;

using Cricket;
using Cricket.Main.GameObject;

using Utility;
using Utility.Graphics;
using Utility.Input;
using Tao.OpenGl;
using Resources.Fonts;
using Resources.Sprites;

namespace Cricket.Main
{
    public partial class GameStateEndOfMatch : GameState
    {
        #region " Members "

        #region " Input "

        /// <summary>
        /// Called each frame with the elapsed time. The work runs in a fixed order: an error gate,
        /// a one-shot setup of the result, a hover and click test on the menu options, the one-shot
        /// post-match update, and finally the continue path that stores statistics and replaces the
        /// state stack. The setup and the post-match update both depend on ao and run in the same
        /// call. The continue path can run in that same call when simulate-until-game is set.
        /// </summary>
        public override void ProcessInput(float ms)
        {
            // The three quick-simulation fields are reset on every frame this screen handles,
            // before any early return, so none of them stays active while the result is shown.
            parent.QuickSim = false;
            parent.QuickSimInn = -1;
            parent.QuickSimEnd = -1;

            // While an error is set, this gate takes the whole frame. A left click clears the
            // error, but the frame still returns here, so menu hover and clicks are only handled
            // from the next frame on.
            if (error != 0)
            {
                if (SDL.LeftButton == true)
                {
                    error = 0;
                }
                return;
            }

            // ao is true only until the post-match block further down clears it. This first part
            // fixes the figures that block and the drawing both read, so it has to run before them
            // in the same call.
            if (ao == true)
            {
                // Peek, Clear and Push together keep only the state on top of the stack and
                // discard every state beneath it.
                GameState gameState = parent.State.Peek();
                parent.State.Clear();
                parent.State.Push(gameState);
                CreateMenu();

                // The AND can only clear write, never set it. A Test keeps write true only when it
                // was already true and the match was configured for five days. A shorter Test ends
                // up with write false before WriteHistory runs.
                if (parent.Mode == GameInstance.GameMode.Test) { write = write && parent.MaxDays == 5; }
                WriteHistory();

                parent.QuickSim = false;
                // Each bowler's figures are recalculated for every innings slot that holds
                // statistics. A null slot stands for an innings that was never played and is
                // skipped, so a one-innings match touches only its filled slots.
                for (int i = 0; i < parent.InningStatistics.Length; i++)
                {
                    if (parent.InningStatistics[i] != null)
                    {
                        foreach (string bowler in parent.InningStatistics[i].Bowler.Keys)
                        {
                            parent.InningStatistics[i].Bowler[bowler].Recalculate();
                        }
                    }
                }

                // The result (read by the challenge exits and drawn) and the man of the match (read
                // by UpgradePlayers) are worked out from these figures.
                if (abandon == true)
                {
                    msg2 = "Match abandoned";
                }
                else if (parent.Mode != GameInstance.GameMode.Test)
                {
                    msg2 = GetWinner(parent);
                }
                else
                {
                    // TestWinner returns null when no side won, and that gives "Match drawn".
                    // Otherwise msg2 becomes the winner's name followed by " wins", so it begins
                    // with the winning team's name. The challenge exits in the Test branch below
                    // rely on that prefix.
                    string won = TestWinner();
                    msg2 = won != null ? won + " wins" : "Match drawn";
                }
                // An abandoned match leaves manOfMatch empty, and ProcessVisual then skips the
                // man-of-the-match line altogether.
                manOfMatch = abandon ? "" : CommentaryManager.Instance.GetMOM(parent);
            }

            if (option != null)
            {
                // lidx is rebuilt every frame from the cursor position. The first option in list
                // order under the mouse wins, and its own Index is stored rather than its list
                // position. If nothing is under the cursor, lidx stays -1, which disables the
                // click handling below.
                lidx = -1;
                for (int i = 0; i < option.Count; i++)
                {
                    if (option[i].MouseOver(SDL.MouseX, SDL.MouseY))
                    {
                        lidx = option[i].Index;
                        break;
                    }
                }
            }

            bool quickSim = false;

            // Simulate-until-game forces the continue path on every frame without waiting for a
            // click. The whole screen, including the post-match update and the statistics storage,
            // therefore passes in a single call.
            if (parent.SimulateUntilGame == true)
            {
                quickSim = true;
            }

            // A click counts only when the cursor is over an option. The busy wait pumps SDL until
            // the button is released, so the same press cannot trigger the next screen as well.
            if (SDL.LeftButton == true && lidx != -1)
            {
                // Wait until the mouse button is released
                while (SDL.LeftButton == true)
                {
                    SDL.Update();
                }

                switch (lidx)
                {
                    // Index 0 is the continue option and only sets quickSim. The statistics and
                    // state changes happen further down in this same call.
                    case 0:
                        {
                            quickSim = true;

                            break;
                        }
                    // Index 1 fades out and adds the statistics menu state. It then returns at
                    // once, so nothing after this point runs in this frame.
                    case 1:
                        {
                            this.ModalRenderFadeOut(120.0F);
                            parent.AddState(new GameStateStatsMenu(true, true), false);

                            return;
                        }
                }
            }

            if (ao == true)
            {
                // The generator is seeded from the current tick count cast to int. It is used only
                // for the random rolls that decide whether computer players replace worn
                // equipment.
                Random random = new Random((int)DateTime.Now.Ticks);
                parent.QuickSim = false;
                OptionsManager.Instance.Play = false;

                // The consequences apply only to tournament and series matches that were not
                // abandoned. The calendar, money, equipment, injury and popularity parts also
                // require a career. The experience snapshot and the form changes apply to every
                // tournament or series match.
                if (parent.IsTournament == true || parent.IsSeries == true)
                {
                    if (abandon == false)
                    {
                        if (parent.IsCareer == true)
                        {
                            // Advance the career calendar
                            int last = parent.TournamentResult.Count - 1;
                            // Each stored result string starts with "T1 vs T2: ", as built in the
                            // summary code below. The team names are looked up in the newest entry
                            // with IndexOf. This branch is taken when the list is empty or when
                            // the newest entry contains neither current team, and the match then
                            // counts toward careerGame.
                            if (last == -1 || (parent.TournamentResult[last].IndexOf(TeamManager.Instance.BattingTeam) == -1 && parent.TournamentResult[last].IndexOf(TeamManager.Instance.BowlingTeam) == -1))
                            {
                                parent.careerGame++;
                                // gamesPerDay starts at 1. It can rise to 2 only when at least
                                // three results exist. Both checks need last to be at least 2, so
                                // last - 1 and last - 2 are valid indexes.
                                int gamesPerDay = 1;
                                if (last > gamesPerDay)
                                {
                                    bool shared = false;
                                    for (int j = 1; j <= 2; j++)
                                    {
                                        // Only the part before the first colon is used. For
                                        // example, "AAA vs BBB: ..." gives "AAA vs BBB", which
                                        // splits into first "AAA" and second "BBB". If any team in
                                        // either of the two previous fixtures also appears in the
                                        // newest one, the fixtures do not share a day and
                                        // gamesPerDay stays 1.
                                        string previous = parent.TournamentResult[last - j].Split(new char[] { ':' })[0];
                                        string current = parent.TournamentResult[last].Split(new char[] { ':' })[0];
                                        string previousFirst = previous.Substring(0, previous.IndexOf(" vs"));
                                        string previousSecond = previous.Substring(previous.IndexOf(" vs ") + 4);
                                        string currentFirst = current.Substring(0, current.IndexOf(" vs"));
                                        string currentSecond = current.Substring(current.IndexOf(" vs ") + 4);
                                        if (previousFirst == currentFirst || previousFirst == currentSecond || previousSecond == currentFirst || previousSecond == currentSecond)
                                        {
                                            shared = true;
                                            break;
                                        }
                                    }
                                    if (shared == false)
                                    {
                                        gamesPerDay++;
                                    }
                                }

                                // The calendar moves on only after more than gamesPerDay matches
                                // have been counted. With gamesPerDay 1, the second counted match
                                // makes careerGame 2 and advances the day. A Test adds a week.
                                // Other formats add 3 days when careerDay is a multiple of 6 and 2
                                // days otherwise, so day 12 becomes 15 and day 14 becomes 16.
                                if (parent.careerGame > gamesPerDay)
                                {
                                    parent.careerGame = 0;
                                    parent.prevCareerDay = parent.careerDay;
                                    if (parent.Mode == GameInstance.GameMode.Test)
                                    {
                                        parent.careerDay += 7;
                                    }
                                    else if (parent.careerDay % 6 == 0)
                                    {
                                        parent.careerDay += 3;
                                    }
                                    else
                                    {
                                        parent.careerDay += 2;
                                    }
                                }
                            }
                            else
                            {
                                // When the newest result already involves one of the two current
                                // teams, the day count restarts and the day always advances. A
                                // Test adds 8 days, an innings of at most 20 overs adds 2, and
                                // longer limited-overs formats add 3.
                                parent.careerGame = 0;
                                parent.prevCareerDay = parent.careerDay;
                                if (parent.Mode == GameInstance.GameMode.Test)
                                {
                                    parent.careerDay += 8;
                                }
                                else if (parent.MaximumOvers < 21)
                                {
                                    parent.careerDay += 2;
                                }
                                else
                                {
                                    parent.careerDay += 3;
                                }
                            }

                            // The real calendar date moves by the number of days careerDay
                            // advanced past prevCareerDay. DateTime.AddDays rolls over month and
                            // year ends, so a jump of 3 days near the end of a month lands in the
                            // next month.
                            DateTime previousDate = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                            DateTime currentDate = previousDate.AddDays(parent.careerDay - parent.prevCareerDay);
                            parent.calendarYear = currentDate.Year;
                            parent.calendarMonth = currentDate.Month;
                            parent.calendarDay = currentDate.Day;

                            // Month end: pay salaries and sponsorships
                            if (currentDate.Month != previousDate.Month)
                            {
                                foreach (string name in PlayerDescriptionManager.Instance.List.Keys)
                                {
                                    PlayerDescription player = PlayerDescriptionManager.Instance.List[name];
                                    // Salary depends on the player's current team and is reduced
                                    // by quality of life. For example, a salary of 1000 with
                                    // QualityOfLife 0.25 earns 750.
                                    int earned = (int)(player.Salary(parent.FindPlayerTeam(name)) * (1f - player.QualityOfLife));

                                    // The loop runs backwards so that RemoveAt does not skip the
                                    // next sponsorship. Only the human player is credited with
                                    // sponsorships, and one that expires is removed during that
                                    // player's pass.
                                    for (int k = parent.careerSponsorship.Count - 1; k >= 0 && player.IsPlayer == true; k--)
                                    {
                                        CareerSponsorship sponsorship = parent.careerSponsorship[k];
                                        // Sponsorship money is prorated while less than a month
                                        // has passed since it started. For example, 600 with 15
                                        // days elapsed in a 30-day month adds 300. After a full
                                        // month, the whole amount is added.
                                        DateTime today = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                                        DateTime expiry = sponsorship.Start.AddMonths(sponsorship.Duration);
                                        TimeSpan elapsed = today.Subtract(sponsorship.Start);
                                        int daysInMonth = DateTime.DaysInMonth(parent.calendarYear, parent.calendarMonth);

                                        if (elapsed.TotalDays < daysInMonth)
                                        {
                                            earned += (int)(sponsorship.Amount * (float)elapsed.TotalDays / daysInMonth);
                                        }
                                        else
                                        {
                                            earned += sponsorship.Amount;
                                        }

                                        // A sponsorship expires once the whole days elapsed reach
                                        // the length of its Duration in months, measured from
                                        // Start. A three-month deal that spans 92 days is removed
                                        // on the pass where 92 or more days have elapsed.
                                        if (elapsed.Days >= expiry.Subtract(sponsorship.Start).TotalDays)
                                        {
                                            parent.careerSponsorship.RemoveAt(k);
                                        }
                                    }

                                    // Every player's money changes at month end, computer players
                                    // included. Only the human player also receives sponsorship
                                    // money and the message.
                                    player.Money += earned;

                                    if (player.IsPlayer == true)
                                    {
                                        // The currency entry for the player's nationality gives a
                                        // prefix at index 0 and a multiplier at index 1. Both the
                                        // month's earnings and the new balance are multiplied by
                                        // it before Split formats them for the message.
                                        parent.ModalMessage("You have earned " + RegionalDescriptionManager.Instance.currency[player.Nationality][0]
                                            + Split((int)(earned * (float)RegionalDescriptionManager.Instance.currency[player.Nationality][1]))
                                            + ". You now have " + RegionalDescriptionManager.Instance.currency[player.Nationality][0]
                                            + Split((int)(player.Money * (float)RegionalDescriptionManager.Instance.currency[player.Nationality][1]))
                                            + " in your bank account.", "MONTH END");
                                    }

                                    if (player.IsPlayer == false)
                                    {
                                        // Only computer players have QualityOfLife recomputed
                                        // here. A player rated above 39 in both Timing and Skill
                                        // blends the two forms by those ratings. For example,
                                        // Timing 60 and Skill 40 give (BattingForm*60 +
                                        // BowlingForm*40)/100. Otherwise batting form is used when
                                        // Timing is above 39, and bowling form in every other
                                        // case.
                                        float form = 0f;
                                        if (player.Timing > 39f && player.Skill > 39f)
                                        {
                                            float total = player.Timing + player.Skill;
                                            form = (player.BattingForm * player.Timing + player.BowlingForm * player.Skill) / total;
                                        }
                                        else if (player.Timing > 39f)
                                        {
                                            form = player.BattingForm;
                                        }
                                        else
                                        {
                                            form = player.BowlingForm;
                                        }
                                        // Form is scaled into the MIN_FORM to MAX_FORM range and
                                        // inverted. A form at MAX_FORM gives 0 and a form at
                                        // MIN_FORM gives 1, so poorer form raises this term.
                                        form = 1f - (form - MIN_FORM) / (MAX_FORM - MIN_FORM);

                                        // The four equipment weights add up to 1, so the bat
                                        // counts for half of this score, the helmet for a quarter,
                                        // and pads and gloves for an eighth each.
                                        float equipment = 0f;
                                        equipment += player.DurabilityBat() * 0.5f;
                                        equipment += player.DurabilityPads() * 0.125f;
                                        equipment += player.DurabilityHelmet() * 0.25f;
                                        equipment += player.DurabilityGloves() * 0.125f;

                                        // QualityOfLife is the plain average of three terms:
                                        // inverted form, equipment condition and inverted
                                        // popularity. It feeds back into the next month's pay
                                        // through the (1 - QualityOfLife) factor, and into the
                                        // form multiplier below.
                                        player.QualityOfLife = (form + equipment + (1f - player.Popularity)) / 3f;
                                    }
                                }
                            }

                            // Computer players replace worn equipment
                            foreach (string name in PlayerDescriptionManager.Instance.List.Keys)
                            {
                                PlayerDescription player = PlayerDescriptionManager.Instance.List[name];
                                if (player.IsPlayer == false)
                                {
                                    // The durability list and the types list are parallel, so
                                    // index k in one matches the equipment slot at index k in the
                                    // other. The same weights as in the quality-of-life score are
                                    // used.
                                    List<float> durability = new List<float>();
                                    durability.Add(player.DurabilityBat() * 0.5f);
                                    durability.Add(player.DurabilityPads() * 0.125f);
                                    durability.Add(player.DurabilityHelmet() * 0.25f);
                                    durability.Add(player.DurabilityGloves() * 0.125f);

                                    List<EquipmentDescription.EQUIPMENT_TYPE> types = new List<EquipmentDescription.EQUIPMENT_TYPE>();
                                    types.Add(EquipmentDescription.EQUIPMENT_TYPE.bat);
                                    types.Add(EquipmentDescription.EQUIPMENT_TYPE.pad);
                                    types.Add(EquipmentDescription.EQUIPMENT_TYPE.helmet);
                                    types.Add(EquipmentDescription.EQUIPMENT_TYPE.gloves);

                                    for (int k = 0; k < durability.Count; k++)
                                    {
                                        // A slot is considered only when its weighted durability
                                        // is below 0.125 and the player is not in debt. The chance
                                        // to buy is 1 minus the weighted value, so a weighted 0.1
                                        // is replaced 90% of the time. A successful purchase sets
                                        // the slot to 1, and the check against 0.125 then rules
                                        // that slot out.
                                        if (durability[k] < 0.125f && random.NextDouble() < 1f - durability[k] && player.Money >= 0)
                                        {
                                            int cost = 0;
                                            string best = "";
                                            // The most expensive item the player can afford is
                                            // chosen. On equal cost the first item met is kept. An
                                            // item priced at 0 is never picked, and if nothing is
                                            // affordable, cost stays 0 and no purchase is made.
                                            foreach (string item in EquipmentDescriptionManager.Instance.List[types[k]].Keys)
                                            {
                                                if (EquipmentDescriptionManager.Instance.List[types[k]][item].Cost > cost && player.Money >= EquipmentDescriptionManager.Instance.List[types[k]][item].Cost)
                                                {
                                                    cost = EquipmentDescriptionManager.Instance.List[types[k]][item].Cost;
                                                    best = item;
                                                }
                                            }

                                            if (cost > 0)
                                            {
                                                player.AddEquipment(best, types[k]);
                                                player.Money -= cost;
                                                durability[k] = 1f;
                                                // After a purchase the scan restarts from k = 0,
                                                // because money has dropped and other slots may need
                                                // a fresh check. The bought slot is marked as new,
                                                // which is what stops the restart from buying it
                                                // again (new pads or gloves still weigh below 0.125).
                                                k = -1;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // PreviousExperience is copied for every player in both teams before any
                        // experience is awarded below. It therefore holds the value from before
                        // this match's awards.
                        for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Count; i++)
                        {
                            PlayerDescription player = PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[i]];
                            player.PreviousExperience = player.Experience;
                        }

                        for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Count; i++)
                        {
                            PlayerDescription player = PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i]];
                            player.PreviousExperience = player.Experience;
                        }

                        // The loop is bounded by both ExpectedInnings and the array length, so it
                        // never indexes past either one. Null slots are skipped.
                        for (int m = 0; m < Math.Min(parent.ExpectedInnings, parent.InningStatistics.Length); m++)
                        {
                            if (parent.InningStatistics[m] != null)
                            {
                                foreach (string batsman in parent.InningStatistics[m].Batsman.Keys)
                                {
                                    PlayerDescription player = PlayerDescriptionManager.Instance.List[batsman];
                                    var stats = parent.InningStatistics[m].Batsman[batsman];
                                    float change = 0f;

                                    if (parent.IsCareer == true)
                                    {
                                        // Career experience is two points per run, plus a
                                        // strike-rate bonus in T20 and one-day formats. For
                                        // example, a T20 strike rate of 150 adds (150 - 115) * 2 =
                                        // 70 more. At or below the par value of 115 the bonus is
                                        // 0.
                                        player.Experience += stats.Runs * 2;
                                        if (parent.Mode == GameInstance.GameMode.T20)
                                        {
                                            float par = 115f;
                                            player.Experience += (int)(Math.Max(0f, stats.StrikeRate - par) * 2f);
                                        }
                                        else if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Pro45 || parent.Mode == GameInstance.GameMode.Pro40)
                                        {
                                            float par = 90f;
                                            player.Experience += (int)(Math.Max(0f, stats.StrikeRate - par) * 2f);
                                        }
                                    }

                                    // The batting change compares runs with half the player's
                                    // OriginalTiming, one tenth of the gap per run, capped at 0.1.
                                    // With OriginalTiming 60, 40 runs give (40 - 30)/10 = 1,
                                    // capped to 0.1. Twenty runs give -0.1 when the batsman was
                                    // out, but a not-out innings cannot go below 0.
                                    if (string.IsNullOrEmpty(stats.HowOut))
                                    {
                                        change = Math.Min(0.1f, Math.Max(0f, (stats.Runs - player.OriginalTiming / 2f) / 10f));
                                    }
                                    else
                                    {
                                        change = Math.Min(0.1f, Math.Max(-0.1f, (stats.Runs - player.OriginalTiming / 2f) / 10f));
                                    }

                                    // The two factors of 10 cancel, so the score grows by change *
                                    // strength of the bowling side (Team2) * runs. A negative
                                    // change lowers it.
                                    player.scoreBatting += change * TeamManager.Instance.GetBowlingTeamStrength(parent.InningStatistics[m].Team2) * 10f * stats.Runs / 10f;

                                    if (parent.IsCareer == true)
                                    {
                                        // Injury risk rises by 0.01 for every 50 balls faced, so
                                        // 100 balls add 0.02, and the total is capped at 1.
                                        // ApplyInjury receives the weeks the calendar advanced,
                                        // which is the day difference divided by 7.
                                        player.Injury += stats.Balls / 50f * 0.01f;
                                        if (player.Injury > 1f)
                                        {
                                            player.Injury = 1f;
                                        }

                                        string injuryType = player.InjuryType;
                                        player.ApplyInjury(parent.Mode, (parent.careerDay - parent.prevCareerDay) / 7f, parent);

                                        // The injury type is saved before ApplyInjury so the two
                                        // values can be compared. An empty value that becomes set
                                        // means a new injury, and a set value that becomes empty
                                        // means recovery. Only the human player is told about
                                        // either.
                                        if (string.IsNullOrEmpty(injuryType) && injuryType != player.InjuryType && player.IsPlayer == true)
                                        {
                                            parent.ModalMessage("[" + batsman + "] has been injured: " + player.InjuryType + ". He will be out for " + player.InjuryTime + " week" + (player.InjuryTime > 1f ? "s" : "") + ".", "NOTICE!");
                                        }
                                        else if (!string.IsNullOrEmpty(injuryType) && string.IsNullOrEmpty(player.InjuryType) && player.IsPlayer == true)
                                        {
                                            parent.ModalMessage("[" + batsman + "] has recovered from injury.", "NOTICE!");
                                        }
                                    }

                                    // The mode factor scales change, but the block below keeps
                                    // only its sign. After it, change is one of ±0.0125 or
                                    // ±0.00625, or 0 when form is exactly 1.
                                    switch (parent.Mode)
                                    {
                                        case GameInstance.GameMode.Slog:
                                        case GameInstance.GameMode.T20:
                                        case GameInstance.GameMode.Beach:
                                        case GameInstance.GameMode.HongKongSixes:
                                            change *= 0.125f;
                                            break;
                                        case GameInstance.GameMode.OneDay:
                                        case GameInstance.GameMode.Pro40:
                                        case GameInstance.GameMode.Pro45:
                                        case GameInstance.GameMode.Split:
                                            change *= 0.175f;
                                            break;
                                        case GameInstance.GameMode.Test:
                                            change *= 0.2f;
                                            break;
                                    }

                                    // A positive or negative result becomes a fixed step of
                                    // 0.0125. A change of exactly zero instead pulls batting form
                                    // back toward 1.0 by 0.00625, and leaves it alone when it is
                                    // already 1.
                                    if (change < 0f)
                                    {
                                        change = -0.0125f;
                                    }
                                    else if (change > 0f)
                                    {
                                        change = 0.0125f;
                                    }
                                    else if (player.BattingForm > 1f)
                                    {
                                        change = -0.00625f;
                                    }
                                    else if (player.BattingForm < 1f)
                                    {
                                        change = 0.00625f;
                                    }

                                    if (parent.IsCareer == true)
                                    {
                                        // lifeFactor reduces to 1 - QualityOfLife, so a poorer
                                        // quality of life enlarges the step. For example,
                                        // QualityOfLife 0.2 gives a factor of 1.1, which turns
                                        // 0.0125 into 0.01375. In a career this scaled step also
                                        // changes popularity, which is then held between 0 and 1.
                                        float lifeFactor = 0.75f - (player.QualityOfLife - 0.25f);
                                        change *= 1f + lifeFactor * 0.125f;

                                        player.Popularity += change;
                                        if (player.Popularity < 0f)
                                        {
                                            player.Popularity = 0f;
                                        }
                                        if (player.Popularity > 1f)
                                        {
                                            player.Popularity = 1f;
                                        }

                                        // Equipment wears by the number of balls faced. Slot 3
                                        // loses half as much as slots 0 to 2. These values feed
                                        // the Durability functions used in the quality-of-life
                                        // score and the buying check above.
                                        player.Durability[1] -= stats.Balls;
                                        player.Durability[0] -= stats.Balls;
                                        player.Durability[2] -= stats.Balls;
                                        player.Durability[3] -= stats.Balls / 2;
                                    }

                                    // Batting form is clamped to the range MIN_FORM to MAX_FORM
                                    // after each step, so repeated good or bad innings cannot push
                                    // it beyond either limit.
                                    player.BattingForm += change;
                                    if (player.BattingForm < MIN_FORM)
                                    {
                                        player.BattingForm = MIN_FORM;
                                    }
                                    if (player.BattingForm > MAX_FORM)
                                    {
                                        player.BattingForm = MAX_FORM;
                                    }
                                }

                                foreach (string bowler in parent.InningStatistics[m].Bowler.Keys)
                                {
                                    // A bowler listed without a single over gets no experience,
                                    // form, popularity or injury change from this innings.
                                    if (parent.InningStatistics[m].Bowler[bowler].Over.Count > 0)
                                    {
                                        PlayerDescription player = PlayerDescriptionManager.Instance.List[bowler];
                                        var stats = parent.InningStatistics[m].Bowler[bowler];
                                        float change = 0f;

                                        if (parent.IsCareer == true)
                                        {
                                            // Each wicket is worth 20 career experience points,
                                            // plus an economy bonus in T20 and one-day formats.
                                            // For example, a T20 economy of 6 adds (7.5 - 6) * 2 =
                                            // 3 points. At or above the par value the bonus is 0.
                                            player.Experience += stats.Wickets * 20;
                                            if (parent.Mode == GameInstance.GameMode.T20)
                                            {
                                                float par = 7.5f;
                                                player.Experience += (int)(Math.Max(0f, par - stats.Economy) * 2f);
                                            }
                                            else if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Pro45 || parent.Mode == GameInstance.GameMode.Pro40)
                                            {
                                                float par = 5.5f;
                                                player.Experience += (int)(Math.Max(0f, par - stats.Economy) * 2f);
                                            }
                                        }

                                        if (stats.Wickets > 0)
                                        {
                                            // When the bowler took wickets, the bowling average is
                                            // compared with an expectation that falls as
                                            // OriginalSkill rises. Skill 80 expects 30, so an
                                            // average of 20 gives (30 - 20)/10 = 1, which is
                                            // capped to +0.1.
                                            float average = (float)stats.Runs / (float)stats.Wickets;
                                            float expectedAverage = 28f + (1f - player.OriginalSkill / 100f) * 10f;
                                            change = Math.Min(0.1f, Math.Max(-0.1f, (expectedAverage - average) / 10f));
                                        }
                                        else
                                        {
                                            // A wicketless spell moves change by 0.1 * (1 -
                                            // skill/50). Skill 80 gives -0.06 and skill 25 gives
                                            // +0.05, so higher-rated bowlers are marked down for
                                            // not taking wickets.
                                            change += 0.1f * (1f - player.OriginalSkill / 50f);
                                        }

                                        // The score uses change before the economy term is added.
                                        // It is weighted by the batting strength of Team1, and
                                        // since it is multiplied by the wicket count, a wicketless
                                        // spell leaves the score unchanged.
                                        player.scoreBowling += change * TeamManager.Instance.GetBattingTeamStrength(parent.InningStatistics[m].Team1) * 10f * stats.Wickets;

                                        // The expected economy is set per format and falls with
                                        // OriginalSkill. For example, a T20 bowler with skill 60
                                        // expects 8.5 - 1.5 = 7 runs per over.
                                        float expectedEconomy = 1f;
                                        if (parent.Mode == GameInstance.GameMode.Test)
                                        {
                                            expectedEconomy = 3.5f - 1f * player.OriginalSkill / 100f;
                                        }
                                        else if (parent.Mode == GameInstance.GameMode.OneDay || parent.Mode == GameInstance.GameMode.Split || parent.Mode == GameInstance.GameMode.Pro40 || parent.Mode == GameInstance.GameMode.Pro45)
                                        {
                                            expectedEconomy = 6f - 2f * player.OriginalSkill / 100f;
                                        }
                                        else if (parent.Mode == GameInstance.GameMode.T20)
                                        {
                                            expectedEconomy = 8.5f - 2.5f * player.OriginalSkill / 100f;
                                        }
                                        else
                                        {
                                            expectedEconomy = 12.5f - 2.5f * player.OriginalSkill / 100f;
                                        }

                                        // The economy gap is divided by 2.5, clamped to ±0.1 and
                                        // halved. For example, an economy of 8 against an expected
                                        // 7 gives -0.4, which is clamped to -0.1 and adds -0.05.
                                        change += Math.Min(0.1f, Math.Max(-0.1f, (expectedEconomy - stats.Economy) / 2.5f)) * 0.5f;

                                        if (parent.IsCareer == true)
                                        {
                                            // Bowling raises injury risk a little more slowly than
                                            // batting, by 0.01 per 60 balls, with the same cap of
                                            // 1. The injury messages below follow the same
                                            // before-and-after comparison as for batsmen.
                                            player.Injury += stats.Balls / 60f * 0.01f;
                                            if (player.Injury > 1f)
                                            {
                                                player.Injury = 1f;
                                            }

                                            string injuryType = player.InjuryType;
                                            player.ApplyInjury(parent.Mode, (parent.careerDay - parent.prevCareerDay) / 7f, parent);

                                            if (string.IsNullOrEmpty(injuryType) && injuryType != player.InjuryType && player.IsPlayer == true)
                                            {
                                                parent.ModalMessage("[" + bowler + "] has been injured: " + player.InjuryType + ". He will be out for " + player.InjuryTime + " week" + (player.InjuryTime > 1f ? "s" : "") + ".", "NOTICE!");
                                            }
                                            else if (!string.IsNullOrEmpty(injuryType) && string.IsNullOrEmpty(player.InjuryType) && player.IsPlayer == true)
                                            {
                                                parent.ModalMessage("[" + bowler + "] has recovered from injury.", "NOTICE!");
                                            }
                                        }

                                        switch (parent.Mode)
                                        {
                                            case GameInstance.GameMode.Slog:
                                            case GameInstance.GameMode.T20:
                                            case GameInstance.GameMode.Beach:
                                            case GameInstance.GameMode.HongKongSixes:
                                                change *= 0.125f;
                                                break;
                                            case GameInstance.GameMode.OneDay:
                                            case GameInstance.GameMode.Pro40:
                                            case GameInstance.GameMode.Pro45:
                                            case GameInstance.GameMode.Split:
                                                change *= 0.175f;
                                                break;
                                            case GameInstance.GameMode.Test:
                                                change *= 0.2f;
                                                break;
                                        }

                                        if (change < 0f)
                                        {
                                            change = -0.0125f;
                                        }
                                        else if (change > 0f)
                                        {
                                            change = 0.0125f;
                                        }
                                        else if (player.BowlingForm > 1f)
                                        {
                                            change = -0.00625f;
                                        }
                                        else if (player.BowlingForm < 1f)
                                        {
                                            change = 0.00625f;
                                        }

                                        if (parent.IsCareer == true)
                                        {
                                            float lifeFactor = 0.75f - (player.QualityOfLife - 0.25f);
                                            change *= 1f + lifeFactor * 0.125f;

                                            player.Popularity += change;
                                            if (player.Popularity < 0f)
                                            {
                                                player.Popularity = 0f;
                                            }
                                            if (player.Popularity > 1f)
                                            {
                                                player.Popularity = 1f;
                                            }
                                        }

                                        // Bowling form gets the same fixed step, the same
                                        // quality-of-life scaling and the same clamp as batting
                                        // form. Bowling does not reduce equipment durability.
                                        player.BowlingForm += change;
                                        if (player.BowlingForm < MIN_FORM)
                                        {
                                            player.BowlingForm = MIN_FORM;
                                        }
                                        if (player.BowlingForm > MAX_FORM)
                                        {
                                            player.BowlingForm = MAX_FORM;
                                        }
                                    }
                                }
                            }
                        }

                        if (parent.IsCareer == true)
                        {
                            // New sponsorship offers are made first. Expired sponsorships are then
                            // removed on every career match, not only at month end. The backward
                            // loop keeps RemoveAt from skipping entries.
                            parent.OfferSponsorship();

                            for (int k = parent.careerSponsorship.Count - 1; k >= 0; k--)
                            {
                                CareerSponsorship sponsorship = parent.careerSponsorship[k];
                                DateTime today = new DateTime(parent.calendarYear, parent.calendarMonth, parent.calendarDay);
                                DateTime expiry = sponsorship.Start.AddMonths(sponsorship.Duration);
                                TimeSpan elapsed = today.Subtract(sponsorship.Start);
                                if (elapsed.Days >= expiry.Subtract(sponsorship.Start).TotalDays)
                                {
                                    parent.careerSponsorship.RemoveAt(k);
                                }
                            }

                            // UpgradePlayers runs after all experience and form changes, and after
                            // manOfMatch was set in the setup block. TrainAll then receives both
                            // teams of this match.
                            UpgradePlayers();
                            PlayerDescriptionManager.Instance.TrainAll(TeamManager.Instance.BattingTeam, TeamManager.Instance.BowlingTeam, parent);

                            // The upload runs only for a logged-in profile with online play
                            // enabled. Any exception is written to the console and the rest of the
                            // end-of-match flow carries on. The progress bar is shown at 0 of 1
                            // before the call and at 1 of 1 after it.
                            if (ProfileManager.Instance.LoggedIn == true && OptionsManager.Instance.Online == true)
                            {
                                string careerPlayer = parent.FindCareerPlayer();
                                Game.UpdateBar(0, 1, "Updating career history...");
                                try
                                {
                                    Cricket.Service.Service service = new Cricket.Service.Service();
                                    service.UpdateCareer(ProfileManager.Instance.ActiveProfile.Name, careerPlayer, PlayerDescriptionManager.Instance.Store(careerPlayer), parent.careerDifficulty);
                                    service.Dispose();
                                    Game.UpdateBar(1, 1, "Updating career history...");
                                }
                                catch (Exception ex)
                                {
                                    Console.Write(ex.Message);
                                }
                            }
                        }
                    }
                }

                // Clearing ao stops both one-shot blocks from running on later frames. One frame
                // is then drawn straight away with the settled result.
                ao = false;
                ProcessVisual(ms, 0f);
            }

            if (quickSim == true)
            {
                // The continue path first waits until no key or mouse button is held, so the press
                // that chose Next does not carry over into the next screen.
                while (SDL.KeyPressed == true || SDL.MouseDown == true)
                {
                    SDL.Update();
                }

                this.ModalRenderFadeOut(120.0F);

                if (parent.IsTournament == true || parent.IsSeries == true)
                {
                    if (abandon == false)
                    {
                        // Every player in both teams gets one match added to their record for this
                        // mode. The per-mode record is created first if it does not exist yet.
                        for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players.Count; i++)
                        {
                            string player = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Players[i];
                            if (!PlayerDescriptionManager.Instance.List[player].career.ContainsKey(parent.Mode)) { PlayerDescriptionManager.Instance.List[player].career.Add(parent.Mode, new CareerDescription()); PlayerDescriptionManager.Instance.List[player].career[parent.Mode].matches += 1; }
                            else PlayerDescriptionManager.Instance.List[player].career[parent.Mode].matches += 1;
                        }

                        // Despite its name, this dictionary collects each bowler's match totals,
                        // wickets at index 0 and runs at index 1, added up over all innings. It is
                        // used for best match figures after the loop.
                        Dictionary<string, int[]> team = new Dictionary<string, int[]>();
                        for (int i = 0; i < TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players.Count; i++)
                        {
                            string player = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Players[i];
                            if (!PlayerDescriptionManager.Instance.List[player].career.ContainsKey(parent.Mode)) { PlayerDescriptionManager.Instance.List[player].career.Add(parent.Mode, new CareerDescription()); PlayerDescriptionManager.Instance.List[player].career[parent.Mode].matches += 1; }
                            else PlayerDescriptionManager.Instance.List[player].career[parent.Mode].matches += 1;
                        }

                        for (int m = 0; m < Math.Min(parent.ExpectedInnings, parent.InningStatistics.Length); m++)
                        {
                            if (parent.InningStatistics[m] != null)
                            {
                                foreach (string batsman in parent.InningStatistics[m].Batsman.Keys)
                                {
                                    // The per-mode record also has to exist for substitutes and
                                    // other batsmen outside the two team lists, because the
                                    // additions below index it directly.
                                    if (!PlayerDescriptionManager.Instance.List[batsman].career.ContainsKey(parent.Mode)) { PlayerDescriptionManager.Instance.List[batsman].career.Add(parent.Mode, new CareerDescription()); }

                                    // Update global statistics
                                    PlayerDescriptionManager.Instance.List[batsman].Runs += parent.InningStatistics[m].Batsman[batsman].Runs;
                                    PlayerDescriptionManager.Instance.List[batsman].BallsFaced += parent.InningStatistics[m].Batsman[batsman].Balls;
                                    PlayerDescriptionManager.Instance.List[batsman].Fours += parent.InningStatistics[m].Batsman[batsman].Fours;
                                    PlayerDescriptionManager.Instance.List[batsman].Sixes += parent.InningStatistics[m].Batsman[batsman].Sixes;
                                    
                                    PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].runs += parent.InningStatistics[m].Batsman[batsman].Runs;
                                    PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].ballsFaced += parent.InningStatistics[m].Batsman[batsman].Balls;
                                    PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].fours += parent.InningStatistics[m].Batsman[batsman].Fours;
                                    PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].sixes += parent.InningStatistics[m].Batsman[batsman].Sixes;

                                    // Scores from 100 up count as hundreds and scores from 50 to
                                    // 99 as fifties. Because of the else, a hundred is never also
                                    // counted as a fifty.
                                    if (parent.InningStatistics[m].Batsman[batsman].Runs > 99) 
                                    {
                                        PlayerDescriptionManager.Instance.List[batsman].Hundreds += 1; 
                                        PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].hundreds++;
                                    }
                                    else if (parent.InningStatistics[m].Batsman[batsman].Runs > 49) 
                                    {
                                        PlayerDescriptionManager.Instance.List[batsman].Fifties += 1;
                                        PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].fifties++;
                                    }

                                    // An innings without a dismissal counts as not out only if at
                                    // least one ball was faced. The innings count below uses the
                                    // same ball rule, so a batsman who faced nothing has neither.
                                    if (parent.InningStatistics[m].Batsman[batsman].HowOut == null || parent.InningStatistics[m].Batsman[batsman].HowOut.Length == 0)
                                    {
                                        if (parent.InningStatistics[m].Batsman[batsman].Balls > 0) 
                                        { 
                                            PlayerDescriptionManager.Instance.List[batsman].NotOuts += 1; 
                                            PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].notOuts++; 
                                        }
                                    }

                                    if (parent.InningStatistics[m].Batsman[batsman].Balls > 0)
                                    {
                                        PlayerDescriptionManager.Instance.List[batsman].Innings += 1;
                                        PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].innings++;

                                        // The off-side shot ratings each grow by up to 10%, split
                                        // by the front-foot and back-foot shares. For example,
                                        // frontFoot 3 and backFoot 1 give shares of 0.75 and 0.25,
                                        // so OffFrontfoot grows 7.5% and OffBackfoot 2.5%. A sum
                                        // of 0 skips this step, which avoids dividing by zero.
                                        float sf = PlayerDescriptionManager.Instance.List[batsman].frontFoot + PlayerDescriptionManager.Instance.List[batsman].backFoot;
                                        if (sf > 0)
                                        {
                                            float ff = PlayerDescriptionManager.Instance.List[batsman].frontFoot / sf;
                                            float bf = PlayerDescriptionManager.Instance.List[batsman].backFoot / sf;

                                            PlayerDescriptionManager.Instance.List[batsman].OffBackfoot += PlayerDescriptionManager.Instance.List[batsman].OffBackfoot * bf * 0.1f;
                                            PlayerDescriptionManager.Instance.List[batsman].OffFrontfoot += PlayerDescriptionManager.Instance.List[batsman].OffFrontfoot * ff * 0.1f;
                                        }
                                    }

                                    // A higher score replaces the record along with its not-out
                                    // flag. An equal score can only turn the not-out flag on. The
                                    // per-mode high score is updated only when the global record
                                    // is beaten or matched.
                                    if (parent.InningStatistics[m].Batsman[batsman].Runs > PlayerDescriptionManager.Instance.List[batsman].HighestScore)
                                    {
                                        PlayerDescriptionManager.Instance.List[batsman].HighestScore = parent.InningStatistics[m].Batsman[batsman].Runs;
                                        PlayerDescriptionManager.Instance.List[batsman].HighestNotOut = (parent.InningStatistics[m].Batsman[batsman].HowOut == null || parent.InningStatistics[m].Batsman[batsman].HowOut.Length == 0);
                                        PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].highestScore = parent.InningStatistics[m].Batsman[batsman].Runs;
                                        PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].highestNotOut = (parent.InningStatistics[m].Batsman[batsman].HowOut == null || parent.InningStatistics[m].Batsman[batsman].HowOut.Length == 0);
                                    }
                                    else if (parent.InningStatistics[m].Batsman[batsman].Runs == PlayerDescriptionManager.Instance.List[batsman].HighestScore)
                                    {
                                        if (parent.InningStatistics[m].Batsman[batsman].HowOut == null || parent.InningStatistics[m].Batsman[batsman].HowOut.Length == 0)
                                        {
                                            PlayerDescriptionManager.Instance.List[batsman].HighestNotOut = true;
                                            PlayerDescriptionManager.Instance.List[batsman].career[parent.Mode].highestNotOut = true;
                                        }
                                    }
                                }

                                foreach (string bowler in parent.InningStatistics[m].Bowler.Keys)
                                {
                                    if (!PlayerDescriptionManager.Instance.List[bowler].career.ContainsKey(parent.Mode)) { PlayerDescriptionManager.Instance.List[bowler].career.Add(parent.Mode, new CareerDescription()); }

                                    if (parent.InningStatistics[m].Bowler[bowler].Over.Count > 0)
                                    {
                                        // Update global statistics
                                        PlayerDescriptionManager.Instance.List[bowler].RunsConceded += parent.InningStatistics[m].Bowler[bowler].Runs;
                                        PlayerDescriptionManager.Instance.List[bowler].Wickets += parent.InningStatistics[m].Bowler[bowler].Wickets;

                                        PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].runsConceded += parent.InningStatistics[m].Bowler[bowler].Runs;
                                        PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].wickets += parent.InningStatistics[m].Bowler[bowler].Wickets;

                                        // Balls are counted by walking every ball of every over,
                                        // so the total follows the over records and not the
                                        // separate Balls field.
                                        for (int o = 0; o < parent.InningStatistics[m].Bowler[bowler].Over.Count; o++)
                                        {
                                            for (int b = 0; b < parent.InningStatistics[m].Bowler[bowler].Over[o].Ball.Count; b++)
                                            {
                                                PlayerDescriptionManager.Instance.List[bowler].Balls += 1;
                                                PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].balls++;

                                            }
                                        }

                                        // More wickets set new best figures. With equal wickets,
                                        // fewer runs conceded replace the stored runs, and so does
                                        // a stored value of 0.
                                        if (parent.InningStatistics[m].Bowler[bowler].Wickets > PlayerDescriptionManager.Instance.List[bowler].MostWickets)
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].MostWickets = parent.InningStatistics[m].Bowler[bowler].Wickets;
                                            PlayerDescriptionManager.Instance.List[bowler].MostRuns = parent.InningStatistics[m].Bowler[bowler].Runs;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].mostWickets = parent.InningStatistics[m].Bowler[bowler].Wickets;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].mostRuns = parent.InningStatistics[m].Bowler[bowler].Runs;
                                        }
                                        else if (parent.InningStatistics[m].Bowler[bowler].Wickets == PlayerDescriptionManager.Instance.List[bowler].MostWickets)
                                        {
                                            if (parent.InningStatistics[m].Bowler[bowler].Runs < PlayerDescriptionManager.Instance.List[bowler].MostRuns || PlayerDescriptionManager.Instance.List[bowler].MostRuns == 0)
                                            {
                                                PlayerDescriptionManager.Instance.List[bowler].MostRuns = parent.InningStatistics[m].Bowler[bowler].Runs;
                                                PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].mostRuns = parent.InningStatistics[m].Bowler[bowler].Runs;
                                            }
                                        }

                                        if(parent.InningStatistics[m].Bowler[bowler].Balls > 0)
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].innings2++;
                                        }
                                        
                                        // The bowler's wickets are summed over innings 0 through m
                                        // of this match. Ten or more in total counts as a
                                        // ten-wicket haul, even when they are spread over both
                                        // innings.
                                        int wicketsSoFar = 0;

                                        for (int i = 0; i <= m; i++)
                                        {
                                            if (parent.InningStatistics[i].Bowler.ContainsKey(bowler))
                                            {
                                                wicketsSoFar += parent.InningStatistics[i].Bowler[bowler].Wickets;	                     
                                            }
                                        }

                                        if (wicketsSoFar >= 10)
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].TenWicketHauls += 1;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].twHauls++;
                                        }

                                        // Five or more wickets in one innings count as a
                                        // five-wicket haul. Exactly four count as a four-wicket
                                        // haul, and because of the else a five-for is never also
                                        // counted as a four-for.
                                        if (parent.InningStatistics[m].Bowler[bowler].Wickets > 4)
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].FiveWicketHauls += 1;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].fwHauls++;
                                        }
                                        else if (parent.InningStatistics[m].Bowler[bowler].Wickets > 3)
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].FourWicketHauls += 1;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].fwHauls2++;
                                        }

                                        if (!team.ContainsKey(bowler)) { team.Add(bowler, new int[] { parent.InningStatistics[m].Bowler[bowler].Wickets, parent.InningStatistics[m].Bowler[bowler].Runs }); }
                                        else { team[bowler][0] += parent.InningStatistics[m].Bowler[bowler].Wickets; team[bowler][1] += parent.InningStatistics[m].Bowler[bowler].Runs; }

                                        // Best innings figures for this mode are replaced by more
                                        // wickets, or by the same number of wickets for fewer
                                        // runs.
                                        if (parent.InningStatistics[m].Bowler[bowler].Wickets > PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets
                                        || (parent.InningStatistics[m].Bowler[bowler].Wickets == PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets
                                        && parent.InningStatistics[m].Bowler[bowler].Runs < PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bRuns))
                                        {
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets = parent.InningStatistics[m].Bowler[bowler].Wickets;
                                            PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bRuns = parent.InningStatistics[m].Bowler[bowler].Runs;
                                        }
                                    }
                                }
                            }
                        }

                        // Best match figures are compared in the same way as best innings figures,
                        // but using the totals collected over all innings of this match.
                        foreach (string bowler in team.Keys)
                        {
                            if (team[bowler][0] > PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets2
                                        || (team[bowler][0] == PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets2
                                        && team[bowler][1] < PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bRuns2))
                            {
                                PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bWickets2 = team[bowler][0];
                                PlayerDescriptionManager.Instance.List[bowler].career[parent.Mode].bRuns2 = team[bowler][1];
                            }
                        }
                    }
                }
                
                // Test matches record their result through UpdateTest in the branch below.
                if (parent.Mode != GameInstance.GameMode.Test )
                {
                    // The innings with index 1 belongs to the side batting when the match ended,
                    // and index 0 to the bowling side. The TournamentResult is therefore filled in
                    // crosswise, and an abandoned match gives the batting side zero figures.
                    done = true;

                    if (parent.IsTournament == true || parent.IsSeries == true)
                    {
                        TournamentResult result = new TournamentResult();
                        if (abandon == true || callOff == true)
                        {
                            result.Abandon = true;
                        }

                        result.Runs.Add(TeamManager.Instance.BattingTeam, abandon == false ? parent.InningStatistics[1].Runs : 0);
                        result.Runs.Add(TeamManager.Instance.BowlingTeam, parent.InningStatistics[0].Runs);
                        result.Wickets.Add(TeamManager.Instance.BattingTeam, abandon == false ? parent.InningStatistics[1].Wickets : 0);
                        result.Wickets.Add(TeamManager.Instance.BowlingTeam, parent.InningStatistics[0].Wickets);
                        // Overs are completed overs plus the legal balls of the current over as a
                        // fraction. For example, 19 overs and 3 legal balls give 19.5.
                        result.Overs.Add(TeamManager.Instance.BattingTeam, abandon == false ? parent.InningStatistics[1].Over.Count + parent.InningStatistics[1].ValidBalls / 6f : 0f);
                        result.Overs.Add(TeamManager.Instance.BowlingTeam, parent.InningStatistics[0].Over.Count + parent.InningStatistics[0].ValidBalls / 6f);


                        string won = null;

                        if (abandon == false)
                        {
                            // The first-innings total is the target unless a Duckworth-Lewis
                            // target is set, which is any value other than -1. Winning, losing and
                            // equal results update the pool table for the current fixture.
                            if ((parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) > parent.InningStatistics[1].Runs)
                            {
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Wins += 1;
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Losses += 1;
                                UpdateNonTest(TeamManager.Instance.BowlingTeam + " wins");
                                won = TeamManager.Instance.BowlingTeam;
                            }
                            else if (parent.InningStatistics[1].Runs > (parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs))
                            {
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Losses += 1;
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Wins += 1;
                                UpdateNonTest(TeamManager.Instance.BattingTeam + " wins");
                                won = TeamManager.Instance.BattingTeam;
                            }
                            else if ((parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) == parent.InningStatistics[1].Runs)
                            {
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Draws += 1;
                                parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Draws += 1;
                                UpdateNonTest("Match drawn");
                            }
                        }
                        else
                        {
                            parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BowlingTeam].Draws += 1;
                            parent.TeamList[parent.CurrentFixture.Pool][TeamManager.Instance.BattingTeam].Draws += 1;
                            UpdateNonTest("Match abandoned");
                        }
                        
                        // won stays null for a tie or an abandoned match, so AddResult gets the
                        // fixture and figures without a winner.
                        parent.AddResult(parent.CurrentFixture, result, won);
                    
                        // t1 is the side that batted first and t2 the chasing side, both as
                        // upper-case Animation names. These names begin the summary line, for
                        // example "T1 vs T2: ".
                        string t1 = TeamManager.Instance.TeamList[TeamManager.Instance.BowlingTeam].Animation.ToUpper();
                        string t2 = TeamManager.Instance.TeamList[TeamManager.Instance.BattingTeam].Animation.ToUpper();
                        string summary = "";
                        summary = t1 + " vs " + t2 + ": ";
                        string home = "";
                        // home is the key of the team whose Animation matches the pitch location.
                        // When several teams match, the last one found wins, and home stays empty
                        // when none matches. CalculateScores receives it.
                        foreach (string key in TeamManager.Instance.TeamList.Keys)
                        {
                            if (TeamManager.Instance.TeamList[key].Animation.ToUpper().CompareTo(Pitch.Instance.Description.Location) == 0)
                            {
                                home = key;
                            }
                        }

                        #region " New Update "
                        if (abandon == false)
                        {
                            // In a super over, innings 2 and 3 decide the winner by runs. If those
                            // are level, the side that lost fewer wickets in its main innings wins
                            // by 10 minus those wickets. When every comparison is equal, no result
                            // text is added.
                            if (parent.IsSuperOver)
                            {
                                if (parent.InningStatistics[3].Runs > parent.InningStatistics[2].Runs)
                                {
                                    summary += "" + t2 + " wins by " + (parent.InningStatistics[3].Runs - parent.InningStatistics[2].Runs) + " runs (S/O)";
                                }
                                else if (parent.InningStatistics[2].Runs > parent.InningStatistics[3].Runs)
                                {
                                    summary += "" + t1 + " wins by " + (parent.InningStatistics[2].Runs - parent.InningStatistics[3].Runs) + " runs (S/O)";
                                }
                                else if (parent.InningStatistics[1].Wickets < parent.InningStatistics[0].Wickets)
                                {
                                    summary += "" + t2 + " wins by " + (10 - parent.InningStatistics[1].Wickets) + " wickets (S/O)";
                                }
                                else if (parent.InningStatistics[0].Wickets < parent.InningStatistics[1].Wickets)
                                {
                                    summary += "" + t1 + " wins by " + (10 - parent.InningStatistics[0].Wickets) + " wickets (S/O)";
                                }
                            }
                            else if ((parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) > parent.InningStatistics[1].Runs)
                            {
                                // The runs margin is measured against the target. For example, a
                                // target of 250 against 230 gives "T1 wins by 20 runs", and "
                                // (D/L)" is added when a Duckworth-Lewis target was used.
                                summary += "" + t1 + " wins by " + ((parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) - parent.InningStatistics[1].Runs) + " runs";
                                if (parent.DuckworthLewisRuns != -1)
                                {
                                    summary += " (D/L)";
                                }

                                // write lets team scores and achievements be updated only once for
                                // each match. The winner is passed first to CalculateScores and
                                // UpdateAchievements is given the margin.
                                if (write == true)
                                {
                                    float[] scores = CalculateScores(TeamManager.Instance.BowlingTeam, TeamManager.Instance.BattingTeam, home, true);

                                    UpdateTeamScore(TeamManager.Instance.BowlingTeam, scores[0]);
                                    UpdateTeamScore(TeamManager.Instance.BattingTeam, scores[1]);
                                    UpdateAchievements(t1, 1, (parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) - parent.InningStatistics[1].Runs);
                                    write = false;
                                }
                            }
                            else if (parent.InningStatistics[1].Runs > (parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs))
                            {
                                if (parent.Mode == GameInstance.GameMode.Beach)
                                {
                                    summary += "" + t2 + " wins by " + (parent.InningStatistics[1].Runs - parent.InningStatistics[0].Runs) + " wickets";
                                    if (parent.DuckworthLewisRuns != -1)
                                    {
                                        summary += " (D/L)";
                                    }
                                }
                                else
                                {
                                    // The wickets margin is the wickets allowed in an innings
                                    // minus those lost. For example, 10 allowed and 4 lost give
                                    // "by 6 wickets".
                                    summary += "" + t2 + " wins by " + (parent.Wickets - parent.InningStatistics[1].Wickets) + " wickets";
                                    if (parent.DuckworthLewisRuns != -1)
                                    {
                                        summary += " (D/L)";
                                    }
                                }

                                if (write == true)
                                {
                                    float[] scores = CalculateScores(TeamManager.Instance.BattingTeam, TeamManager.Instance.BowlingTeam, home, true);

                                    UpdateTeamScore(TeamManager.Instance.BattingTeam, scores[0]);
                                    UpdateTeamScore(TeamManager.Instance.BowlingTeam, scores[1]);
                                    UpdateAchievements(t2, 0, 10 - parent.InningStatistics[1].Wickets);
                                    write = false;
                                }
                            }
                            else if ((parent.DuckworthLewisRuns != -1 ? parent.DuckworthLewisRuns : parent.InningStatistics[0].Runs) == parent.InningStatistics[1].Runs)
                            {
                                summary += "Match tied";

                                if (write == true)
                                {
                                    float[] scores = CalculateScores(TeamManager.Instance.BattingTeam, TeamManager.Instance.BowlingTeam, home, false);

                                    UpdateTeamScore(TeamManager.Instance.BattingTeam, scores[0]);
                                    UpdateTeamScore(TeamManager.Instance.BowlingTeam, scores[1]);
                                    UpdateAchievements("", -1, -1);
                                    write = false;
                                }
                            }
                        }
                        else { summary += "Match abandoned"; }
                        #endregion
                        // The scoreline adds each innings as runs and wickets, or "all out" once
                        // 10 wickets have fallen, for example " : T1 250 / 7 vs T2 230 all out".
                        // An abandoned summary gets only the first innings, and super-over figures
                        // are appended in brackets.
                        summary += " : " + t1 + " " + parent.InningStatistics[0].Runs + (parent.InningStatistics[0].Wickets < 10 ? " / " + parent.InningStatistics[0].Wickets : " all out");
                        if (summary.IndexOf("abandoned") == -1) { summary += " vs " + t2 + " " + parent.InningStatistics[1].Runs + (parent.InningStatistics[1].Wickets < 10 ? " / " + parent.InningStatistics[1].Wickets : " all out"); }
                        if (parent.IsSuperOver && abandon == false)
                        {
                            summary += " (S/O: " + parent.InningStatistics[2].Runs + " / " + parent.InningStatistics[2].Wickets + " vs " + parent.InningStatistics[3].Runs + " / " + parent.InningStatistics[3].Wickets + ")";
                        }
                        // This summary is the string the career calendar later splits on its first
                        // colon and " vs " when it decides how many days to advance.
                        parent.TournamentResult.Add(summary);

                        parent.InningNumber = 0;
                        // All states are removed first. The next screen is then pushed onto the
                        // empty stack, so it becomes the only active state.
                        parent.RemoveAllStates();

                        // Push achievements view onto the stack before proceeding to tournament view or main menu!
                        bool pushed = false;
                        if (parent.IsChallenge == false)
                        {
                            if (parent.IsTournament == true || parent.IsSeries == true || update.Count > 0)
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = null;

                                if (parent.IsTournament == true || parent.IsSeries == true)
                                {
                                    gameState = new GameStateTournamentView();
                                }
                                else
                                {
                                    gameState = new GameStateMainMenu();
                                }
                                gameState.Parent = parent;
                                parent.State.Push(gameState);

                                if (update.Count > 0)
                                {
                                    GameState achievements = new GameStateAchievementsDialog(update);
                                    achievements.Parent = Parent;

                                    // The achievements dialog is not pushed onto the stack. The
                                    // first loop waits for any held key or click to be released.
                                    // The second draws the dialog and pumps SDL, OpenGL and
                                    // Windows Forms events until a new key or click, so the window
                                    // stays responsive while it waits.
                                    while (SDL.KeyPressed == true || SDL.MouseClicked == true)
                                    {
                                        SDL.Update();
                                    }

                                    while (!(SDL.KeyPressed == true || SDL.MouseClicked == true))
                                    {
                                        achievements.ProcessVisual(ms, ms);
                                        SDL.Update();
                                        OpenGL.Update();

                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                }
                            }

                            if (parent.IsTournament == true || parent.IsSeries == true)
                            {
                                // An extra tournament view is pushed when a human-controlled
                                // batting side has batInc set, or a human-controlled bowling side
                                // has bowlInc set. It then sits above the view pushed before it.
                                if ((TeamManager.Instance.IsCPUBatting() == false && batInc == true) || (TeamManager.Instance.IsCPUBowling() == false && bowlInc == true))
                                {
                                    parent.InningStatistics = null;
                                    GameState gameState = new GameStateTournamentView();
                                    gameState.Parent = parent;
                                    parent.State.Push(gameState);                                   
                                }
                            }
                        }
                        
                        if (parent.IsChallenge == true)
                        {
                            if (summary.StartsWith(TeamManager.Instance.HumanTeam))
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = new GameStateChallengeDialog();
                                gameState.Parent = parent;
                                parent.State.Push(gameState);
                            }
                        }

                        
                        // The main menu is the fallback whenever no other exit pushed a screen.
                        // InningStatistics is cleared on every exit before the new state is
                        // pushed.
                        if (pushed == false)
                        {
                            parent.InningStatistics = null;
                            GameState gameState = new GameStateMainMenu();
                            gameState.Parent = parent;
                            parent.State.Push(gameState);
                        }
                    }
                    else
                    {
                        parent.InningNumber = 0;
                        parent.RemoveAllStates();
                        // A match outside a tournament or series also resets the game mode to
                        // None. The tournament and series exits keep their mode.
                        parent.Mode = GameInstance.GameMode.None;

                        // Push achievements view onto the stack before proceeding to tournament view or main menu!
                        bool pushed = false;
                        if (parent.IsChallenge == false)
                        {
                            if (parent.IsTournament == true || parent.IsSeries == true || update.Count > 0)
                            {
                                pushed = true;

                                parent.InningStatistics = null;

                                GameState gameState = null;

                                if (parent.IsTournament == true || parent.IsSeries == true)
                                {
                                    gameState = new GameStateTournamentView();
                                }
                                else
                                {
                                    gameState = new GameStateMainMenu();
                                }
                                gameState.Parent = parent;

                                // In this branch, unlike the tournament exit above, the
                                // achievements dialog is shown before the next state is pushed.
                                if (update.Count > 0)
                                {
                                    GameState achievements = new GameStateAchievementsDialog(update);
                                    achievements.Parent = Parent;

                                    while (SDL.KeyPressed == true || SDL.MouseClicked == true)
                                    {
                                        SDL.Update();
                                    }

                                    while (!(SDL.KeyPressed == true || SDL.MouseClicked == true))
                                    {
                                        achievements.ProcessVisual(ms, ms);
                                        SDL.Update();
                                        OpenGL.Update();

                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                }

                                if (parent.IsTournament == true || parent.IsSeries == true)
                                {
                                    if ((TeamManager.Instance.IsCPUBatting() == false && batInc == true) || (TeamManager.Instance.IsCPUBowling() == false && bowlInc == true))
                                    {
                                        GameState gtv = new GameStateTournamentView();
                                        gtv.Parent = parent;
                                        parent.State.Push(gtv);
                                    }
                                    else
                                    {
                                        parent.State.Push(gameState);
                                    }
                                }
                                else
                                {
                                    parent.State.Push(gameState);
                                }
                            }
                        }

                        if (parent.IsChallenge == true)
                        {
                            if (msg2.StartsWith(TeamManager.Instance.HumanTeam))
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = new GameStateChallengeDialog();
                                gameState.Parent = parent;
                                parent.State.Push(gameState);
                            }
                        }


                        if (pushed == false)
                        {
                            parent.InningStatistics = null;
                            GameState gameState = new GameStateMainMenu();
                            gameState.Parent = parent;
                            parent.State.Push(gameState);
                        }
                    }
                }
                else
                {
                    // The Test branch records the result, then repeats the limited-overs exit.
                    if (parent.IsTournament == true || parent.IsSeries == true)
                    {
                        // A Test winner is recorded through UpdateTest. When there is no winner,
                        // an empty team name is passed together with the text "Match drawn".
                        string won = TestWinner();
                        UpdateTest(won ?? "", won != null ? won + " wins" : "Match drawn");
                        parent.InningNumber = 0;
                        parent.RemoveAllStates();

                        // Push achievements view onto the stack before proceeding to tournament view or main menu!
                        bool pushed = false;
                        if (parent.IsChallenge == false)
                        {
                            if (parent.IsTournament == true || parent.IsSeries == true || update.Count > 0)
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = null;

                                if (parent.IsTournament == true || parent.IsSeries == true)
                                {
                                    gameState = new GameStateTournamentView();
                                }
                                else
                                {
                                    gameState = new GameStateMainMenu();
                                }
                                gameState.Parent = parent;
                                parent.State.Push(gameState);

                                if (update.Count > 0)
                                {
                                    GameState achievements = new GameStateAchievementsDialog(update);
                                    achievements.Parent = Parent;

                                    while (SDL.KeyPressed == true || SDL.MouseClicked == true)
                                    {
                                        SDL.Update();
                                    }

                                    while (!(SDL.KeyPressed == true || SDL.MouseClicked == true))
                                    {
                                        achievements.ProcessVisual(ms, ms);
                                        SDL.Update();
                                        OpenGL.Update();

                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                }
                            }

                            if (parent.IsTournament == true || parent.IsSeries == true)
                            {
                                if ((TeamManager.Instance.IsCPUBatting() == false && batInc == true) || (TeamManager.Instance.IsCPUBowling() == false && bowlInc == true))
                                {
                                    parent.InningStatistics = null;
                                    GameState gameState = new GameStateTournamentView();
                                    gameState.Parent = parent;
                                    parent.State.Push(gameState);                                   
                                }
                            }
                        }
                        
                        if (parent.IsChallenge == true)
                        {
                            // For a Test, msg2 starts with the winner's name only when there is a
                            // winner, so a drawn or abandoned Test never opens the challenge
                            // dialog.
                            if (msg2.StartsWith(TeamManager.Instance.HumanTeam))
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = new GameStateChallengeDialog();
                                gameState.Parent = parent;
                                parent.State.Push(gameState);
                            }
                        }

                        
                        if (pushed == false)
                        {
                            parent.InningStatistics = null;
                            GameState gameState = new GameStateMainMenu();
                            gameState.Parent = parent;
                            parent.State.Push(gameState);
                        }
                    }
                    else
                    {
                        parent.InningNumber = 0;
                        parent.RemoveAllStates();
                        // A Test outside a tournament or series resets the mode as well. Apart
                        // from that, this exit handles the achievements, challenge and fallback
                        // cases in the same way as the limited-overs exit.
                        parent.Mode = GameInstance.GameMode.None;

                        // Push achievements view onto the stack before proceeding to tournament view or main menu!
                        bool pushed = false;
                        if (parent.IsChallenge == false)
                        {
                            if (parent.IsTournament == true || parent.IsSeries == true || update.Count > 0)
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = null;

                                if (parent.IsTournament == true || parent.IsSeries == true)
                                {
                                    gameState = new GameStateTournamentView();
                                }
                                else
                                {
                                    gameState = new GameStateMainMenu();
                                }
                                gameState.Parent = parent;
                                parent.State.Push(gameState);

                                if (update.Count > 0)
                                {
                                    GameState achievements = new GameStateAchievementsDialog(update);
                                    achievements.Parent = Parent;

                                    while (SDL.KeyPressed == true || SDL.MouseClicked == true)
                                    {
                                        SDL.Update();
                                    }

                                    while (!(SDL.KeyPressed == true || SDL.MouseClicked == true))
                                    {
                                        achievements.ProcessVisual(ms, ms);
                                        SDL.Update();
                                        OpenGL.Update();

                                        System.Windows.Forms.Application.DoEvents();
                                    }
                                }
                            }

                            if (parent.IsTournament == true || parent.IsSeries == true)
                            {
                                if ((TeamManager.Instance.IsCPUBatting() == false && batInc == true) || (TeamManager.Instance.IsCPUBowling() == false && bowlInc == true))
                                {
                                    parent.InningStatistics = null;
                                    GameState gameState = new GameStateTournamentView();
                                    gameState.Parent = parent;
                                    parent.State.Push(gameState);
                                }
                            }
                        }

                        if (parent.IsChallenge == true)
                        {
                            if (msg2.StartsWith(TeamManager.Instance.HumanTeam))
                            {
                                pushed = true;

                                parent.InningStatistics = null;
                                GameState gameState = new GameStateChallengeDialog();
                                gameState.Parent = parent;
                                parent.State.Push(gameState);
                            }
                        }


                        if (pushed == false)
                        {
                            parent.InningStatistics = null;
                            GameState gameState = new GameStateMainMenu();
                            gameState.Parent = parent;
                            parent.State.Push(gameState);
                        }
                    }
                }
            }
        }

        #endregion

        #region " Visual "

        /// <summary>
        /// Draws the result and the man of the match over the menu backdrop, with the Next and
        /// statistics buttons where ProcessInput reads them, and the connection notice while error
        /// is set.
        /// </summary>
        public override void ProcessVisual(float ms, float ms2)
        {
            // While simulating until the next game, only the loader is drawn and the result screen
            // is skipped completely.
            if (parent.SimulateUntilGame)
            {
                Game.UpdateLoader(ms, true);
                return;
            }

            // The layers are drawn in order: a white fill, the logo centred at 833 by 644 pixels,
            // and then a full-screen box in Game.black over both.
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Colour.White, Colour.White, Colour.White, Colour.White);
            Gl.glColor3f(1, 1, 1);
            SpritesheetManager.Instance.GetSpriteSheet("logo").BlitSpriteScale2D("logo", "base", 0, OpenGL.Width / 2 - 416, OpenGL.Height / 2 - 322, 833, 644);
            OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, Game.black);

            Font font = FontManager.Instance.GetFont(".\\textures\\font_default.png");
            Colour colour = new Colour(0.05f, 0.31f, 0.38f, 0.6f);
            // The line spacing is the height of "P" plus 2 pixels. The result panel spans two
            // lines above and below the screen centre, and the man-of-the-match line sits one line
            // below the result.
            int gap = font.MeasureString("P")[1] + 2;

            GameStateMenu.DrawHeader("END OF MATCH");
            OpenGL.DrawButton(60, OpenGL.Height / 2 - 2 * gap, OpenGL.Width - 60, OpenGL.Height / 2 + 2 * gap, colour);
            DrawOutline(OpenGL.Width / 2 - font.MeasureString(msg2)[0] / 2, OpenGL.Height / 2 - gap / 2, msg2, Colour.White, font);
            if (!string.IsNullOrEmpty(manOfMatch))
            {
                string mom = "Man of the match: " + manOfMatch;
                DrawOutline(OpenGL.Width / 2 - font.MeasureString(mom)[0] / 2, OpenGL.Height / 2 + gap, mom, Colour.White, font);
            }

            // Each option draws itself with lidx, which holds the Index found by the hover test in
            // ProcessInput. The hovered option can therefore be drawn differently from the rest.
            for (int i = 0; i < option.Count; i++)
            {
                option[i].Draw(lidx, ms);
            }

            // While an error is set, a second dark layer and a centred notice cover the menu.
            // ProcessInput ignores everything except the click that dismisses it.
            if (error != 0)
            {
                OpenGL.DrawBox(0, 0, OpenGL.Width, OpenGL.Height, black);
                string s = "Could not connect to Facebook.";
                int[] size = font.MeasureString(s);
                OpenGL.DrawButton(50, OpenGL.Height / 2 - 25, OpenGL.Width - 50, OpenGL.Height / 2 + 25, colour);
                Gl.glColor3f(1.0f, 1.0f, 1.0f);
                font.DrawString(OpenGL.Width / 2 - size[0] / 2, OpenGL.Height / 2 + size[1] / 2, s, 0);
            }

            Gl.glColor3f(1.0f, 1.0f, 1.0f);
            // The cursor sprite is drawn last, so it appears on top of every panel and overlay.
            SpritesheetManager.Instance.GetSpriteSheet("gui").BlitSprite2D("gui", "cursor", 0, SDL.MouseX, SDL.MouseY);

            // faded starts a single fade-in and is cleared first, so later frames draw without
            // fading.
            if (faded)
            {
                faded = false;
                ModalRenderFadeIn(120);
            }
        }

        #endregion

        #endregion
    }
}
