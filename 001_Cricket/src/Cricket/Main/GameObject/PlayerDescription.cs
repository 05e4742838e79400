/*
 * Holds one cricket player's attributes, equipment, injuries and career statistics, and derives
 * gameplay values from them. The raw timing and skill fields are combined with a mode-specific
 * modifier, a form multiplier and an injury penalty in the Timing and Skill getters, and Salary
 * reads those getters for every player of every team. Train scales the stored skill fields by the
 * weekly training hours and may raise the injury level, which ApplyInjury later turns into a timed
 * injury using the shared injury table. Equipment sits in three parallel lists, one slot each for
 * bat, pad, gloves and helmet; AddEquipment fills them and the durability and effect methods read
 * them.
 */
#region References
using System;
using System.Collections.Generic;
using System.Linq;
#endregion
namespace Cricket.Main.GameObject
{
    using Cricket.Utility.Maths;

    public class PlayerDescription
    {
        public string Name { get; set; }

        /// <summary>
        /// One career record per game mode; a mode with no entry is simply absent from the
        /// dictionary.
        /// </summary>
        public Dictionary<GameInstance.GameMode, CareerDescription> career = new Dictionary<GameInstance.GameMode, CareerDescription>();
        public bool IsCaptain;
        public int CaptainMatches;
        public int BowlingAction { get; set; }
        public float StartExperience { get; set; }
        public float InjuryHigh { get; set; }
        public float InjuryMid { get; set; }
        public float InjuryLow { get; set; }

        public int TrainTime { get; set; }
        public int TrainCardio { get; set; }
        public int TrainWeights { get; set; }
        public int TrainStretch { get; set; }
        public int TrainBatting { get; set; }
        public int TrainBowling { get; set; }
        public int TrainFielding { get; set; }

        public float QualityOfLife { get; set; }

        /// <summary>
        /// Adds up the six activity blocks; TrainTime is not in the sum and serves in Train only as
        /// the divisor of each block.
        /// </summary>
        public int TotalTraining { get { return TrainCardio + TrainWeights + TrainStretch + TrainBatting + TrainBowling + TrainFielding; } }
        /// <summary>
        /// Each skill block scales by min(hours - 1, 12) / TrainTime, so a single hour gives
        /// nothing and anything past 13 hours is capped. For example, TrainCardio 7 with TrainTime
        /// 10 gives intensity 0.6: pitch and field speed grow by 1.2% and 0.6 is added to the injury
        /// chance. A block left at 0 gives intensity -0.1: the skills shrink by 0.2% and a quarter of
        /// that, 0.025, comes off the injury chance.
        /// </summary>
        public void Train()
        {
            // Accumulates over all blocks: a positive intensity adds in full, a negative one adds
            // only a quarter (so it lowers the chance), and stretching is subtracted at the end.
            float injuryChance = 0;

            // Cardio
            float intensity = ((float)Math.Min(TrainCardio - 1, 12) / (float)TrainTime);
            pitchSpeed *= 1f + 0.02f * intensity;
            fieldSpeed *= 1f + 0.02f * intensity;
            injuryChance += intensity > 0 ? intensity : (intensity * 0.25f);

            // Weights
            intensity = ((float)Math.Min(TrainWeights - 1, 12) / (float)TrainTime);
            throwStrength *= 1f + 0.02f * intensity;
            power *= 1f + 0.02f * intensity;
            // Matches only the bowler types whose name contains "spin" in any case (OffSpin and
            // LegSpin), so only spinners gain top speed from weights.
            if (Type.ToString().ToLower().IndexOf("spin") != -1)
            {
                maxSpeed *= 1f + 0.02f * intensity;
                // 150 is the same top speed the Type setter gives a Fast bowler.
                if (maxSpeed > 150f) maxSpeed = 150f;
            }
            injuryChance += intensity > 0 ? intensity : (intensity * 0.25f);

            // Batting
            intensity = ((float)Math.Min(TrainBatting - 1, 12) / (float)TrainTime);
            timing *= 1f + 0.02f * intensity;
            placement *= 1f + 0.02f * intensity;
            // Form gets the same 2% per unit of intensity, written as an increment rather than a
            // multiply.
            battingForm += battingForm * 0.02f * intensity;
            injuryChance += intensity > 0 ? intensity : (intensity * 0.25f);

            // Bowling
            intensity = ((float)Math.Min(TrainBowling - 1, 12) / (float)TrainTime);
            bowlingForm += bowlingForm * 0.02f * intensity;
            skill *= 1f + 0.02f * intensity;
            injuryChance += intensity > 0 ? intensity : (intensity * 0.25f);

            // Fielding
            intensity = ((float)Math.Min(TrainFielding - 1, 12) / (float)TrainTime);
            accuracy *= 1f + 0.02f * intensity;
            reflexes *= 1f + 0.02f * intensity;
            injuryChance += intensity > 0 ? intensity : (intensity * 0.25f);

            // Stretch
            intensity = ((float)Math.Min(TrainStretch, 12) / (float)TrainTime);
            injuryChance -= intensity;

            // Heavy stretching can push the sum below zero, so it is floored to keep the roll
            // below from comparing against a negative threshold.
            injuryChance = Math.Max(0, injuryChance);

            Random rand = new Random((int)DateTime.Now.Ticks);

            // rand.Next() % 100 gives 0 to 99, so a chance of 0.35 hits on 35 of 100 values and a
            // chance of 1 or more always hits. On a hit, Injury rises by a tenth of the chance
            // (0.35 adds 0.035) and is then held within 0 to 1.
            if (rand.Next() % 100 < injuryChance * 100)
            {
                injury += injuryChance * (IsPlayer ? 0.1f : 0.1f);
                if (injury < 0) injury = 0;
                if (injury > 1) injury = 1;
            }
        }
        public bool DeathBowler { get; set; }
        public float OffBackfoot { get; set; }
        public float OffFrontfoot { get; set; }

        public bool IsPlayer { get; set; }

        /// <summary>
        /// These modifiers are added to the raw timing and skill in the Timing, Skill and Original
        /// getters; the Long pair is used in Test mode and the Short pair in every other mode.
        /// </summary>
        public int BatShortMod { get { return batShortMod; } set { batShortMod = value; } }
        public int BatLongMod { get { return batLongMod; } set { batLongMod = value; } }
        public int BowlShortMod { get { return bowlShortMod; } set { bowlShortMod = value; } }
        public int BowlLongMod { get { return bowlLongMod; } set { bowlLongMod = value; } }
        private int batShortMod;
        private int batLongMod;

        private int bowlShortMod;
        private int bowlLongMod;

        public float scoreBatting = 0f;
        public float scoreBowling = 0f;

        public int SkinColour { get { return skinColour; } set { skinColour = value; } }
        public bool IsIndian { get { return isIndian; } set { isIndian = value; } }
        public float Reflexes { get { return reflexes; } set { reflexes = value; } }
        public float Placement { get { return placement; } set { placement = value; } }
        public int PreferredBattingPosition { get { return preferredBattingPosition; } set { preferredBattingPosition = value; } }
        public int PreferredBowlingPosition { get { return preferredBowlingPosition; } set { preferredBowlingPosition = value; } }

        private float strikeRate = 0f;

        /// <summary>
        /// Returns the stored rate while it is positive, otherwise the raw timing field floored at
        /// 50: timing 42 gives 50 and timing 63 gives 63. Storing 0 or a negative value brings the
        /// derived rate back. The raw field is used, so form, mode and injury have no effect here.
        /// </summary>
        public float DefaultStrikeRateODI
        {
            get
            {
                if (strikeRate > 0f) return strikeRate;
                else return Math.Max(50, timing);
            }
            set { strikeRate = value; }
        }
        /// <summary>
        /// Always 1.25 times the ODI rate: an ODI rate of 60 gives 75.
        /// </summary>
        public float DefaultStrikeRateT20
        {
            get { return DefaultStrikeRateODI * 1.25f; }
        }
        /// <summary>
        /// Test is handled before the switch and gets 0.75 times the ODI rate. The T20-style modes
        /// get the T20 rate, while TestChampionship gets the ODI rate, as does any mode not listed.
        /// </summary>
        public float DefaultStrikeRate(GameInstance.GameMode mode)
        {
            if (mode == GameInstance.GameMode.Test) return DefaultStrikeRateODI * 0.75f;
            switch (mode)
            {
                case GameInstance.GameMode.OneDay: return DefaultStrikeRateODI;
                case GameInstance.GameMode.T20: return DefaultStrikeRateT20;
                case GameInstance.GameMode.Beach: return DefaultStrikeRateT20;
                case GameInstance.GameMode.IPL: return DefaultStrikeRateT20;
                case GameInstance.GameMode.ChampionsTrophy: return DefaultStrikeRateODI;
                case GameInstance.GameMode.WorldCup: return DefaultStrikeRateODI;
                case GameInstance.GameMode.TestChampionship: return DefaultStrikeRateODI;
                case GameInstance.GameMode.HongKongSixes: return DefaultStrikeRateT20;
            }
            return DefaultStrikeRateODI;
        }

        public float VersusPace { get { return versusPace; } set { versusPace = value; } }
        public float VersusSpin { get { return versusSpin; } set { versusSpin = value; } }

        public Vector3D Circle { get { return circle; } set { circle = value; } }

        public List<String> Bats { get { return bats; } set { bats = value; } }
        public List<String> Gloves { get { return gloves; } set { gloves = value; } }
        public List<String> Pads { get { return pads; } set { pads = value; } }
        public List<String> Helmets { get { return helmets; } set { helmets = value; } }

        public int Money { get { return money; } set { money = value; } }
        public bool Lockable { get { return lockable; } set { lockable = value; } }

        public float BowlingForm { get { return bowlingForm; } set { bowlingForm = value; } }
        public float BattingForm { get { return battingForm; } set { battingForm = value; } }

        // Fielding
        public int Stumpings { get { return fieldStumpings; } set { fieldStumpings = value; } }
        public int Catches { get { return fieldCatches; } set { fieldCatches = value; } }
        public int Runouts { get { return fieldRunOuts; } set { fieldRunOuts = value; } }
        /// <summary>
        /// Counts dismissals the player took part in as a fielder, summing the three stored
        /// counters.
        /// </summary>
        public int FieldingWickets { get { return Runouts + Catches + Stumpings; } }

        public float VZ { get { return vz; } set { vz = value; } }
        public PlayerRole Role { get { return role; } set { role = value; } }

        /// <summary>
        /// A negative value is stored as 0, so Points never reads below zero.
        /// </summary>
        public int Points { get { return points; } set { points = value; if (points < 0) points = 0; } }
        public string Nationality { get { return nationality; } set { nationality = value; } }

        /// <summary>
        /// Left-pads the decimal text of v with zeros up to width w; Pad(7, 3) gives "007", and a
        /// number already w or more digits long is returned as it is.
        /// </summary>
        private string Pad(int v, int w)
        {
            string s = "" + v;
            while (s.Length < w) s = "0" + s;
            return s;
        }

        public float Strength { get { return strength; } set { strength = value; } }
        public float Weight { get { return weight; } set { weight = value; } }

        public Dictionary<string, float> DeliveryProficiency { get { return deliveryProficiency; } set { deliveryProficiency = value; } }
        public Dictionary<string, float> ShotProficiency { get { return shotProficiency; } set { shotProficiency = value; } }

        /// <summary>
        /// Computes a salary from how strong the given home team is compared with the rest of the
        /// league, using the batting figures when this player's Timing exceeds Skill and the
        /// bowling figures otherwise (a tie gives bowling). Each team average and the league
        /// average count only players whose adjusted Timing or Skill is above 49.
        /// </summary>
        public int Salary(string home)
        {
            float homeAvgBat = 0, homeAvgBowl = 0;

            float lowAvgBat = float.MaxValue, lowAvgBowl = float.MaxValue;
            float highAvgBat = 0, highAvgBowl = 0;

            // League-wide sum, then average, of the batting and bowling values above 49
            float leagueBatAverage = 0;
            int leagueBatCount = 0;
            float leagueBowlAverage = 0;
            int leagueBowlCount = 0;

            // Team entries hold player keys, which are resolved through PlayerDescriptionManager,
            // so every key in a team must exist there.
            foreach (string key in TeamManager.Instance.TeamList.Keys)
            {
                float avgBat = 0, avgBowl = 0;
                int nBat = 0, nBowl = 0;

                for (int i = 0; i < TeamManager.Instance.TeamList[key].Players.Count; i++)
                {
                    PlayerDescription player = PlayerDescriptionManager.Instance.List[TeamManager.Instance.TeamList[key].Players[i]];

                    if (player.Timing > 49)
                    {
                        leagueBatAverage += player.Timing;
                        leagueBatCount++;
                        avgBat += player.Timing;
                        nBat++;
                    }
                    if (player.Skill > 49)
                    {
                        leagueBowlAverage += player.Skill;
                        leagueBowlCount++;
                        avgBowl += player.Skill;
                        nBowl++;
                    }
                }

                // A team with no player above 49 keeps an average of 0 and therefore becomes the
                // lowest team average.
                if (nBat > 0) avgBat /= nBat;
                if (nBowl > 0) avgBowl /= nBowl;

                if (avgBat < lowAvgBat) lowAvgBat = avgBat;
                if (avgBowl < lowAvgBowl) lowAvgBowl = avgBowl;
                if (avgBat > highAvgBat) highAvgBat = avgBat;
                if (avgBowl > highAvgBowl) highAvgBowl = avgBowl;

                if (key == home)
                {
                    homeAvgBat = avgBat;
                    homeAvgBowl = avgBowl;
                }
            }

            leagueBatAverage /= leagueBatCount;
            leagueBowlAverage /= leagueBowlCount;

            // The cast applies only to Math.Max, so the division by 5 is an integer division.
            // Example: league average 80 gives (80 - 70) / 5 = 2, and a home team halfway between
            // the lowest and highest averages gives (int)(6416 * 0.5) = 3208, so 1500 + 2 * 3208 =
            // 7916. A league average of 74 or less gives exactly 1500.
            int salaryBat = 1500 + (int)Math.Max(leagueBatAverage - 70, 0) / 5 * (int)(6416 * ((homeAvgBat - lowAvgBat) / (highAvgBat - lowAvgBat)));
            int salaryBowl = 1500 + (int)Math.Max(leagueBowlAverage - 70, 0) / 5 * (int)(6416 * ((homeAvgBowl - lowAvgBowl) / (highAvgBowl - lowAvgBowl)));

            if (Timing > Skill) return salaryBat; else return salaryBowl;
        }

        public List<string> History { get; set; }

        public List<string> InjuryHistory { get; set; }
        public List<DateTime> InjuryDate { get; set; }
        public List<int> InjuryDuration { get; set; }

        public string InjuryType { get; set; }
        public float Injury { get { return injury; } set { injury = value; } }
        public float InjuryTime { get { return injuryTime; } set { injuryTime = value; } }
        public int MaxInjuryTime { get { return maxInjuryTime; } set { maxInjuryTime = value; } }

        public int Age { get { return age; } set { age = value; } }
        public float NextExperience { get { return nextExperience; } set { nextExperience = value; } }
        public int Level { get { return level; } set { level = value; } }
        public float PreviousExperience { get { return previousExperience; } set { previousExperience = value; } }
        public float Experience { get { return experience; } set { experience = value; } }

        public float Aggression { get { return aggression; } set { aggression = value; } }
        public string LastShot { get { return lastShot; } set { lastShot = value; } }
        public float Rash { get { return rash; } set { rash = value; } }
        public int BatPosition { get { return batPosition; } set { batPosition = value; } }
        public int BowlPosition { get { return bowlPosition; } set { bowlPosition = value; } }

        public int Wickets { get { return wickets; } set { wickets = value; } }
        public int Balls { get { return balls; } set { balls = value; } }
        public int RunsConceded { get { return runsConceded; } set { runsConceded = value; } }
        /// <summary>
        /// Returns -1 when no wickets have been taken, so callers can tell the missing value from a
        /// real average.
        /// </summary>
        public float BowlingAverage { get { if (wickets <= 0) return -1; return ((float)runsConceded / (float)wickets); } }
        /// <summary>
        /// Runs conceded per six balls, -1 before any ball: 30 runs from 24 balls gives 7.5.
        /// </summary>
        public float RPO { get { if (balls <= 0) return -1; return ((float)runsConceded / (float)balls) * 6; } }
        /// <summary>
        /// Balls bowled per wicket, -1 when there are no wickets.
        /// </summary>
        public float StrikeRate2 { get { if (wickets <= 0) return -1; return ((float)balls / (float)(float)wickets); } }

        /// <summary>
        /// Four-wicket hauls are stored in fwHauls, while FiveWicketHauls reads and writes
        /// fwHauls2.
        /// </summary>
        public int FourWicketHauls { get { return fwHauls; } set { fwHauls = value; } }
        public int TenWicketHauls { get { return twHauls; } set { twHauls = value; } }
        public int FiveWicketHauls { get { return fwHauls2; } set { fwHauls2 = value; } }
        public int Fours { get { return fours; } set { fours = value; } }
        public int Sixes { get { return sixes; } set { sixes = value; } }
        public int MostWickets { get { return mostWickets; } set { mostWickets = value; } }
        public int MostRuns { get { return mostRuns; } set { mostRuns = value; } }
        /// <summary>
        /// Runs per 100 balls faced, -1 before any ball: 45 runs from 30 balls gives 150.
        /// </summary>
        public float StrikeRate { get { if (ballsFaced <= 0) return -1; return ((float)runs / (float)ballsFaced) * 100; } }
        public int BallsFaced { get { return ballsFaced; } set { ballsFaced = value; } }
        public int Fifties { get { return fifties; } set { fifties = value; } }
        public int Hundreds { get { return hundreds; } set { hundreds = value; } }
        public int HighestScore { get { return highestScore; } set { highestScore = value; } }
        public bool HighestNotOut { get { return highestNotOut; } set { highestNotOut = value; } }
        public int Runs { get { return runs; } set { runs = value; } }
        public int Innings { get { return innings; } set { innings = value; } }
        public int NotOuts { get { return notOuts; } set { notOuts = value; } }
        /// <summary>
        /// Dismissals are innings minus not-outs: 120 runs in 5 innings with 1 not out gives 30.
        /// The value is -1 when the player has never been dismissed.
        /// </summary>
        public float BattingAverage { get { if ((innings - notOuts) <= 0) return -1; return ((float)runs / (float)(innings - notOuts)); } }

        public bool Slip { get { return slip; } set { slip = value; } }

        public float Popularity { get; set; }

        /// <summary>
        /// The diff value is subtracted from the remaining injury time on every call. Recovery is
        /// handled before a new injury is considered, so an injury that ends in this call can be
        /// followed by a new one in the same call. Injury types are scanned in dictionary order,
        /// and the break means at most one new injury per call.
        /// </summary>
        public void ApplyInjury(GameInstance.GameMode mode, float diff, GameInstance instance)
        {
            Random rand = new Random((int)DateTime.Now.Ticks);

            if (injuryTime > 0)
            {
                injuryTime -= diff;
                if (injuryTime <= 0)
                {
                    injuryTime = 0;
                    // InjuryType must still be a key of the injury table whenever injuryTime is
                    // positive. On recovery the injury level is scaled by that type's recovery
                    // factor and the type is cleared.
                    Injury *= InjuryDescriptionManager.Instance.List[InjuryType].recovery;
                    InjuryType = "";
                }
            }

            if (injuryTime <= 0)
            {
                foreach (string key in InjuryDescriptionManager.Instance.List.Keys)
                {
                    // A type qualifies only once the injury level has reached its probability, and
                    // it then fires with one tenth of that probability.
                    if (Injury >= InjuryDescriptionManager.Instance.List[key].probability && rand.NextDouble() < InjuryDescriptionManager.Instance.List[key].probability * 0.1f)
                    {
                        float n = (float)rand.NextDouble();
                        // n grows with how far Injury is past the threshold, relative to the
                        // remaining range, and is doubled outside Test mode. Example: probability
                        // 0.2, Injury 0.6 and a draw of 0.5 give n = (0.4 / 0.8) * 0.5 = 0.25, or
                        // 0.5 outside Test; with min 3 and max 11 that adds (int)(3 + 8 * 0.5) =
                        // 7.
                        n = ((Injury - InjuryDescriptionManager.Instance.List[key].probability) / (1 - InjuryDescriptionManager.Instance.List[key].probability)) * n;
                        n *= mode == GameInstance.GameMode.Test ? 1 : 2;
                        InjuryTime += (int)(InjuryDescriptionManager.Instance.List[key].min + ((InjuryDescriptionManager.Instance.List[key].max - InjuryDescriptionManager.Instance.List[key].min) * n));
                        InjuryType = key;
                        // The three history lists grow together, so the same index gives the type,
                        // date and duration of one injury.
                        InjuryHistory.Add(key);
                        // The date is built from the game instance's calendar, not from the system
                        // clock.
                        InjuryDate.Add(new DateTime(instance.calendarYear, instance.calendarMonth, instance.calendarDay));
                        InjuryDuration.Add((int)InjuryTime);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Parallel lists indexed by slot: 0 bat, 1 pad, 2 gloves, 3 helmet.
        /// </summary>
        public List<string> Equipment = new List<string>();
        public List<int> Durability = new List<int>();
        public List<int> MaxDurability = new List<int>();

        /// <summary>
        /// Creates the history lists and equips a default item in each of the four slots through
        /// AddEquipment, so each name must exist in EquipmentDescriptionManager before any player
        /// is constructed.
        /// </summary>
        public PlayerDescription()
        {
            History = new List<string>();
            InjuryHistory = new List<string>();
            InjuryDate = new List<DateTime>();
            InjuryDuration = new List<int>();

            AddEquipment("Koukaborra Kahuna Prodigy 40 Junior", EquipmentDescription.EQUIPMENT_TYPE.bat);
            AddEquipment("Koukaborra Kahuna 150", EquipmentDescription.EQUIPMENT_TYPE.pad);
            AddEquipment("Honts County Mettle", EquipmentDescription.EQUIPMENT_TYPE.gloves);
            AddEquipment("Gonn & Moare Purist Pro", EquipmentDescription.EQUIPMENT_TYPE.helmet);

            ThrowStrength = 3f;
        }

        /// <summary>
        /// Each slot's value is (current - 25% of max) / max: full durability gives 0.75, a quarter
        /// left gives 0, and less gives a negative value; max 200 with 20 left gives (20 - 50) /
        /// 200 = -0.15.
        /// </summary>
        public float DurabilityBat() { return ((float)Durability[0] - ((float)MaxDurability[0] * 0.25f)) / (float)MaxDurability[0]; }
        public float DurabilityHelmet() { return ((float)Durability[3] - ((float)MaxDurability[3] * 0.25f)) / (float)MaxDurability[3]; }
        public float DurabilityPads() { return ((float)Durability[1] - ((float)MaxDurability[1] * 0.25f)) / (float)MaxDurability[1]; }
        public float DurabilityGloves() { return ((float)Durability[2] - ((float)MaxDurability[2] * 0.25f)) / (float)MaxDurability[2]; }
        
        /// <summary>
        /// Starts from 1 plus a quarter of the item's modifier and subtracts wear only once
        /// durability falls below a quarter of its maximum, because positive durability values are
        /// clipped to 0. Example: modifier 2 and durability value -0.15 give 1.5 - 0.15 = 1.35.
        /// </summary>
        public float EffectBat()
        {
            float mod = 1f + ((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat][Equipment[0]].Modifier * 0.25f);
            float dur = Math.Min(DurabilityBat(), 0);
            return mod + dur;
        }

        public float EffectHelmet()
        {
            float mod = 1f + ((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.helmet][Equipment[3]].Modifier * 0.25f);
            float dur = Math.Min(DurabilityHelmet(), 0);
            return mod + dur;
        }

        public float EffectPads()
        {
            float mod = 1f + ((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.pad][Equipment[1]].Modifier * 0.25f);
            float dur = Math.Min(DurabilityPads(), 0);
            return mod + dur;
        }

        /// <summary>
        /// Picks the slot from the type and scales that slot's base durability by the item's
        /// modifier. A higher modifier shortens a bat's life (1 - 0.1 × modifier) and lengthens
        /// every other item's (1 + 0.1 × modifier): with a base of 100 and modifier 2, a bat gets
        /// 80 and a pad gets 120. The new item starts at full durability.
        /// </summary>
        public void AddEquipment(string name, EquipmentDescription.EQUIPMENT_TYPE type)
        {
            int index = -1;
            float eff_mod = 1f;

            switch (type)
            {
                case EquipmentDescription.EQUIPMENT_TYPE.bat:
                    index = 0;
                    eff_mod = 1f - (((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.bat][name].Modifier * 0.1f));
                    break;
                case EquipmentDescription.EQUIPMENT_TYPE.pad:
                    index = 1;
                    eff_mod = 1f + (((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.pad][name].Modifier * 0.1f));
                    break;
                case EquipmentDescription.EQUIPMENT_TYPE.gloves:
                    index = 2;
                    eff_mod = 1f + (((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.gloves][name].Modifier * 0.1f));
                    break;
                case EquipmentDescription.EQUIPMENT_TYPE.helmet:
                    index = 3;
                    eff_mod = 1f + (((float)EquipmentDescriptionManager.Instance.List[EquipmentDescription.EQUIPMENT_TYPE.helmet][name].Modifier * 0.1f));
                    break;
            }

            // Grows all three lists together with blank entries so a slot can be filled before the
            // lower slots, keeping the lists the same length.
            while (Equipment.Count <= index)
            {
                Equipment.Add("");
                Durability.Add(0);
                MaxDurability.Add(0);
            }

            Equipment[index] = name;
            Durability[index] = (int)((float)EquipmentDescription.BASE_DURABILITY[index] * eff_mod);
            MaxDurability[index] = Durability[index];
        }

        public enum HandType
        {
            Left,
            Right,
            None,
            Switch
        }

        public enum BowlerType
        {
            Fast,
            MediumFast,
            FastMedium,
            Medium,
            OffSpin,
            LegSpin
        }

        public enum BallType
        {
            Normal,
            SeamLeg,
            SeamOff,
            SwingLeg,
            SwingOff,
            OffSpin,
            LegSpin,
            TopSpin,
            ArmBall,
            Flipper
        }

        public enum PlayerRole
        {
            Batsman,
            Bowler,
            AllRounder
        }

        protected bool slip = false;
        protected HandType bowlingHand;
        protected BowlerType type;
        protected float minSpeed;
        protected float maxSpeed;
        protected float maxSwingOff;
        protected float maxSwingLeg;
        protected float maxSeamOff;
        protected float maxSeamLeg;
        protected float maxSpinOff;
        protected float maxSpinLeg;
        /// <summary>
        /// Raw bowling value; the Skill property adds the mode modifier, form and injury penalty on
        /// top of it.
        /// </summary>
        public float skill;

        protected float height;

        protected BallType ballType;

        protected float actualSpeed;
        protected float actualMaxSpecial;
        protected float actualElevation;
        protected float actualSpecial;
        protected Vector3D actualPosition;

        protected bool keeper;
        protected float stamina;

        protected HandType battingHand;
        protected float power;
        /// <summary>
        /// Raw batting value; the Timing property adds the mode modifier, form and injury penalty
        /// on top of it.
        /// </summary>
        public float timing;

        protected float pitchSpeed;
        protected float throwStrength;
        protected float accuracy;
        protected float fieldSpeed;

        protected float fitness;

        public float Stamina { get { return stamina; } set { stamina = value; } }

        /// <summary>
        /// The copy is built through the constructor, so it gets the default equipment and empty
        /// histories, not the source's. Only the physical, bowling, batting and fielding
        /// attributes, stamina and Rash are carried over. Assigning Type may reset the speeds, but
        /// MinSpeed and MaxSpeed are set afterwards, so the source's speeds are kept.
        /// </summary>
        public PlayerDescription Copy()
        {
            PlayerDescription n = new PlayerDescription();

            n.stamina = stamina;

            n.BowlingHand = bowlingHand;
            n.Type = type;
            n.MinSpeed = minSpeed;
            n.MaxSpeed = maxSpeed;
            n.MaxSwingOff = maxSwingOff;
            n.MaxSwingLeg = maxSwingLeg;
            n.MaxSeamOff = maxSeamOff;
            n.MaxSeamLeg = maxSeamLeg;
            n.MaxSpinOff = maxSpinOff;
            n.MaxSpinLeg = maxSpinLeg;
            n.Skill = skill;

            n.Height = height;

            n.Keeper = keeper;

            n.BattingHand = battingHand;
            n.Power = power;
            n.Timing = timing;

            n.PitchSpeed = pitchSpeed;
            n.ThrowStrength = throwStrength;
            n.Accuracy = accuracy;
            n.FieldSpeed = fieldSpeed;
            n.Rash = rash;
            return n;
        }

        public float ActualMaxSpecial { get { return actualMaxSpecial; } set { actualMaxSpecial = value; } }
        public Vector3D OldActual { get; set; }
        public Vector3D ActualPosition { get { return actualPosition; } set { actualPosition = value; } }
        public float ActualSpeed { get { return actualSpeed; } set { actualSpeed = value; } }
        public float ActualElevation { get { return actualElevation; } set { actualElevation = value; } }
        public float ActualSpecial { get { return actualSpecial; } set { actualSpecial = value; } }

        public bool Keeper { get { return keeper; } set { keeper = value; } }

        /// <summary>
        /// Stores the type and, unless the static Ignore flag is set, overwrites the speed range
        /// from a fixed table: MediumFast gives 110 to 140, and both spin types give 70 to 90. With
        /// Ignore set, the existing speeds are kept.
        /// </summary>
        public BowlerType Type
        {
            get { return type; }
            set
            {
                type = value;

                if (Ignore) return;

                switch (type)
                {
                    default: break;

                    case BowlerType.Fast: minSpeed = 120; maxSpeed = 150; break;
                    case BowlerType.MediumFast: minSpeed = 110; maxSpeed = 140; break;
                    case BowlerType.FastMedium: minSpeed = 100; maxSpeed = 130; break;
                    case BowlerType.Medium: minSpeed = 90; maxSpeed = 120; break;
                    case BowlerType.OffSpin:
                    case BowlerType.LegSpin: minSpeed = 70; maxSpeed = 90; break;
                }
            }
        }
        public HandType BowlingHand { get { return bowlingHand; } set { bowlingHand = value; } }
        public BallType DeliveryType { get { return ballType; } set { ballType = value; } }

        public float Height { get { return height; } set { height = value; } }

        public float MinSpeed { get { return minSpeed; } set { minSpeed = value; } }
        public float MaxSpeed { get { return maxSpeed; } set { maxSpeed = value; } }
        public float MaxSeamOff { get { return maxSeamOff; } set { maxSeamOff = value; } }
        public float MaxSeamLeg { get { return maxSeamLeg; } set { maxSeamLeg = value; } }
        public float MaxSwingOff { get { return maxSwingOff; } set { maxSwingOff = value; } }
        public float MaxSwingLeg { get { return maxSwingLeg; } set { maxSwingLeg = value; } }
        public float MaxSpinOff { get { return maxSpinOff; } set { maxSpinOff = value; } }
        public float MaxSpinLeg { get { return maxSpinLeg; } set { maxSpinLeg = value; } }
        /// <summary>
        /// Adds the mode modifier, multiplies by bowlingForm, then divides by 1 + InjuryTime, but
        /// only for a player with IsPlayer set and at least one unit of injury time. Example: skill
        /// 70, short modifier 5, form 1.1 and InjuryTime 3 give 75 × 1.1 / 4 = 20.625. Form starts
        /// at 0, so the value is 0 until form is set.
        /// </summary>
        public float Skill
        {
            get
            {
                return (skill + (Mode == GameInstance.GameMode.Test ? BowlLongMod : BowlShortMod)) * bowlingForm * (!IsPlayer || InjuryTime < 1f ? 1f : 1f / (1f + InjuryTime));
            }
            set
            {
                skill = value;
            }
        }

        public HandType BattingHand { get { return battingHand; } set { battingHand = value; } }
        public GameInstance.GameMode Mode { get; set; }
        public float Power { get { return power; } set { power = value; } }
        /// <summary>
        /// Built the same way as Skill, using the batting modifiers and battingForm.
        /// </summary>
        public float Timing
        {
            get
            {
                return (timing + (Mode == GameInstance.GameMode.Test ? BatLongMod : BatShortMod)) * battingForm * (!IsPlayer || InjuryTime < 1f ? 1f : 1f / (1f + InjuryTime));
            }
            set
            {
                timing = value;
            }
        }

        /// <summary>
        /// Raw accessors that skip modifiers, form and injury; writing through them is the same as
        /// writing through the Skill or Timing setter.
        /// </summary>
        public float _Skill { get { return skill; } set { skill = value; } }
        public float _Timing { get { return timing; } set { timing = value; } }

        /// <summary>
        /// Includes the mode modifier but neither form nor injury; the setter writes the raw value
        /// with no modifier removed.
        /// </summary>
        public float OriginalSkill
        {
            get
            {
                return (skill + (Mode == GameInstance.GameMode.Test ? BowlLongMod : BowlShortMod));
            }
            set
            {
                skill = value;
            }
        }
        public float OriginalTiming
        {
            get
            {
                return (timing + (Mode == GameInstance.GameMode.Test ? BatLongMod : BatShortMod));
            }
            set
            {
                timing = value;
            }
        }

        public float PitchSpeed { get { return pitchSpeed; } set { pitchSpeed = value; } }
        public float ThrowStrength { get { return throwStrength; } set { throwStrength = value; } }
        public float Accuracy { get { return accuracy; } set { accuracy = value; } }
        public float Fitness { get { return fitness; } set { fitness = value; } }
        public float FieldSpeed { get { return fieldSpeed; } set { fieldSpeed = value; } }
        protected Vector3D circle;
        private int skinColour;
        private float reflexes;
        private float placement;

        private float aggression;
        private string lastShot;
        private float rash;

        private int wickets = 0;
        private int balls = 0;
        private int runsConceded = 0;

        private int batPosition = 0;
        private int bowlPosition = 0;

        private int fwHauls = 0;
        private int fwHauls2 = 0;
        private int twHauls = 0;

        private int catches;

        private int fours;
        private int sixes;
        private int runs = 0;
        private int innings = 0;
        private int notOuts = 0;
        private int fifties = 0;
        private int hundreds = 0;
        private int ballsFaced = 0;
        private int highestScore = 0;

        private int mostWickets = 0;
        private int mostRuns = 0;

        private bool highestNotOut = false;

        private bool isIndian;
        private float versusPace;
        private float versusSpin;

        public int frontFoot = 0;
        public int backFoot = 0;

        /// <summary>
        /// -1 means no preferred position has been set.
        /// </summary>
        private int preferredBattingPosition = -1;
        private int preferredBowlingPosition = -1;

        private int money;

        private int fieldRunOuts;
        private int fieldCatches;
        private int fieldStumpings;

        private float vz;
        private PlayerRole role;
        private float nextExperience;
        private float experience;
        private float previousExperience;
        private int level;

        private int age;
        private float injury;
        private float injuryTime;
        private int maxInjuryTime;

        private Dictionary<string, float> deliveryProficiency = new Dictionary<string, float>();
        private Dictionary<string, float> shotProficiency = new Dictionary<string, float>();
        private float weight;
        private float strength;
        private string nationality;
        private int points;

        /// <summary>
        /// Both forms multiply into Skill and Timing, and Train changes them in proportion to their
        /// current value, so a form of 0 stays 0 through training.
        /// </summary>
        private float bowlingForm;
        private float battingForm;

        private bool lockable;

        private List<String> bats = new List<string>();
        private List<String> gloves = new List<string>();
        private List<String> pads = new List<string>();
        private List<String> helmets = new List<string>();

        private static MersenneTwister r;
        /// <summary>
        /// Static, so one setting affects the Type setter of every player instance at once.
        /// </summary>
        public static bool Ignore = false;
    }
}
