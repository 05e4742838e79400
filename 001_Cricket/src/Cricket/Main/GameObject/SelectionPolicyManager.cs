namespace Cricket.Main.GameObject
{
    using Cricket.Main.GameObject;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Holds selection weightings per team and game mode, with one default set per mode for teams
    /// that have none of their own.
    /// </summary>
    public class SelectionPolicyManager
    {
        private static SelectionPolicyManager manager;
        private Dictionary<GameInstance.GameMode, SelectionPolicy> defaultPolicy;
        private Dictionary<string, Dictionary<GameInstance.GameMode, SelectionPolicy>> list;

        static SelectionPolicyManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionPolicyManager"/> class.
        /// </summary>
        private SelectionPolicyManager()
        {
            this.defaultPolicy = new Dictionary<GameInstance.GameMode, SelectionPolicy>();
            this.list = new Dictionary<string, Dictionary<GameInstance.GameMode, SelectionPolicy>>();
        }

        /// <summary>
        /// Created lazily on first access with no locking, so first use is assumed to come from a
        /// single thread.
        /// </summary>
        public static SelectionPolicyManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new SelectionPolicyManager();
                }
                return manager;
            }
        }

        /// <summary>
        /// Gets the policy.
        /// </summary>
        /// <param name="team">The team.</param>
        /// <param name="mode">The mode.</param>
        public SelectionPolicy GetPolicy(string team, GameInstance.GameMode mode)
        {
            // Falls back to the default only when the team or this mode for the team is missing;
            // if the default has no entry for the mode either, the indexer throws
            // KeyNotFoundException.
            if (this.list.ContainsKey(team) && this.list[team].ContainsKey(mode))
            {
                return this.list[team][mode];
            }
            return this.defaultPolicy[mode];
        }

        /// <summary>
        /// Loads the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public void Load(string filename)
        {
            // Records are read as groups of twelve lines: a space-separated list of mode numbers,
            // a team name, then ten numbers in the fixed order below. A file that ends partway
            // through a record gives null to float.Parse, which throws.
            StreamReader reader = new StreamReader(filename);
            while (!reader.EndOfStream)
            {
                string gamemodes = reader.ReadLine();
                // Splitting on single spaces means doubled or trailing spaces yield empty entries,
                // and int.Parse then throws on them.
                string[] gamemodeList = gamemodes.Split(new char[] { ' ' });
                string team = reader.ReadLine();
                // float.Parse uses the current culture, so the decimal separator in the file must
                // match the machine's locale.
                float batSkill = float.Parse(reader.ReadLine());
                float batPlacement = float.Parse(reader.ReadLine());
                float batPower = float.Parse(reader.ReadLine());
                float batStrikeRate = float.Parse(reader.ReadLine());
                float bowlSkill = float.Parse(reader.ReadLine());
                float bowlSeam = float.Parse(reader.ReadLine());
                float bowlSwing = float.Parse(reader.ReadLine());
                float bowlSpin = float.Parse(reader.ReadLine());
                float allroundBat = float.Parse(reader.ReadLine());
                float allroundBowl = float.Parse(reader.ReadLine());
                // One record can apply the same weightings to several modes, e.g. a first line "0
                // 2" stores the policy under both mode 0 and mode 2.
                for (int i = 0; i < gamemodeList.Length; i++)
                {
                    // The number is cast to the enum without range checking, so an undefined value
                    // is stored under a mode no caller asks for.
                    GameInstance.GameMode mode = (GameInstance.GameMode)int.Parse(gamemodeList[i]);
                    // A separate object is built per mode so that modes sharing a record never
                    // share one instance.
                    SelectionPolicy policy = new SelectionPolicy
                    {
                        BatSkill = batSkill,
                        BatPlacement = batPlacement,
                        BatPower = batPower,
                        BatStrikeRate = batStrikeRate,
                        BowlSeam = bowlSeam,
                        BowlSkill = bowlSkill,
                        BowlSpin = bowlSpin,
                        BowlSwing = bowlSwing,
                        AllroundBat = allroundBat,
                        AllroundBowl = allroundBowl
                    };

                    // An empty team line makes the record a default; a later record for the same
                    // team and mode replaces the earlier one.
                    if (string.IsNullOrEmpty(team))
                    {
                        if (!this.defaultPolicy.ContainsKey(mode))
                        {
                            this.defaultPolicy.Add(mode, policy);
                        }
                        else
                        {
                            this.defaultPolicy[mode] = policy;
                        }
                    }
                    else if (this.list.ContainsKey(team))
                    {
                        if (this.list[team].ContainsKey(mode))
                        {
                            this.list[team][mode] = policy;
                        }
                        else
                        {
                            this.list[team].Add(mode, policy);
                        }
                    }
                    else
                    {
                        this.list.Add(team, new Dictionary<GameInstance.GameMode, SelectionPolicy>());
                        this.list[team].Add(mode, policy);
                    }
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Saves the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public void Save(string filename)
        {
        }
    }

    public class SelectionPolicy
    {
        /// <summary>
        /// Gets or sets the bat skill.
        /// </summary>
        /// <value>
        /// The bat skill.
        /// </value>
        public float BatSkill { get; set; }

        /// <summary>
        /// Gets or sets the bat placement.
        /// </summary>
        /// <value>
        /// The bat placement.
        /// </value>
        public float BatPlacement { get; set; }
        /// <summary>
        /// Gets or sets the bat power.
        /// </summary>
        /// <value>
        /// The bat power.
        /// </value>
        public float BatPower { get; set; }
        /// <summary>
        /// Gets or sets the bat strike rate.
        /// </summary>
        /// <value>
        /// The bat strike rate.
        /// </value>
        public float BatStrikeRate { get; set; }
        /// <summary>
        /// Gets or sets the bowl skill.
        /// </summary>
        /// <value>
        /// The bowl skill.
        /// </value>
        public float BowlSkill { get; set; }
        /// <summary>
        /// Gets or sets the bowl seam.
        /// </summary>
        /// <value>
        /// The bowl seam.
        /// </value>
        public float BowlSeam { get; set; }
        /// <summary>
        /// Gets or sets the bowl swing.
        /// </summary>
        /// <value>
        /// The bowl swing.
        /// </value>
        public float BowlSwing { get; set; }
        /// <summary>
        /// Gets or sets the bowl spin.
        /// </summary>
        /// <value>
        /// The bowl spin.
        /// </value>
        public float BowlSpin { get; set; }
        /// <summary>
        /// Gets or sets the allround bat.
        /// </summary>
        /// <value>
        /// The allround bat.
        /// </value>
        public float AllroundBat { get; set; }
        /// <summary>
        /// Gets or sets the allround bowl.
        /// </summary>
        /// <value>
        /// The allround bowl.
        /// </value>
        public float AllroundBowl { get; set; }
    }
}
