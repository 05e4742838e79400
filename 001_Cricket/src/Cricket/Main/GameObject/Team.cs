/*
 * Describes a cricket team through player names, starting lineup, squad, keeper, home ground,
 * colours, type and display assets. Most members are plain accessors over private fields. Copy
 * builds a new team from part of this state. UnlockedPlayers filters the player list by looking
 * each name up in the player description registry and, for lockable players, in the active
 * profile's unlock records in the main database.
 */
using System;
using System.Collections.Generic;
using Utility.Graphics;
using Utility;

namespace Cricket.Main.GameObject
{
    public class Team
    {
        /// <summary>
        /// Country is an alias with the same value as International, so the two compare equal and a
        /// team set to either reports the same Type.
        /// </summary>
        public enum TeamType { International, IPL, Domestic, Professional, Custom, Country = International }

        private List<string> players;
        private List<string> startingLineup;
        /// <summary>
        /// Public field that also backs Squad, so both give the same list instance.
        /// </summary>
        public List<string> squad;

        private string spritesheet, animation;

        private bool lockable = false;
        private Colour colour1, colour2;
        private TeamType teamType = TeamType.International;

        public string Abbrev { get; set; }
        private string homeGround = null;
        private string keeper;

        /// <summary>
        /// Lists start empty, so Copy and UnlockedPlayers can iterate a new team without null
        /// checks unless a setter later assigns null.
        /// </summary>
        public Team()
        {
            players = new List<string>();
            startingLineup = new List<string>();
            squad = new List<string>();

            colour1 = new Colour(0, 0, 0, 1);
            colour2 = new Colour(0, 0, 0, 1);
        }

        public List<string> Squad
        {
            get { return squad; }
            set { squad = value; }
        }

        public string Keeper
        {
            get { return keeper; }
            set { keeper = value; }
        }

        public TeamType Type
        {
            get { return teamType; }
            set { teamType = value; }
        }

        public string HomeGround
        {
            get { return homeGround; }
            set { homeGround = value; }
        }

        public Colour C1
        {
            get { return colour1; }
            set { colour1 = value; }
        }
        public Colour C2
        {            
            get { return colour2; }
            set { colour2 = value; }
        }

        /// <summary>
        /// Carries over only spritesheet, animation, both colours, players and starting lineup into
        /// fresh lists; keeper, home ground, squad, type, lockable and Abbrev keep the new team's
        /// defaults.
        /// </summary>
        public Team Copy()
        {
            Team toReturn = new Team();
            toReturn.Spritesheet = spritesheet;
            toReturn.Animation = animation;
            toReturn.Players = new List<string>();
            toReturn.StartingLineup = new List<string>();
            toReturn.C1 = colour1;
            toReturn.C2 = colour2;

            // Skips repeated names, so players ["A","B","A"] become ["A","B"] in the copy.
            for (int i = 0; i < players.Count; i++)
            {
                if (!toReturn.Players.Contains(players[i]))
                {
                    toReturn.Players.Add(players[i]);
                }
            }

            // The lineup is copied entry by entry, keeping any duplicates and their order.
            for (int i = 0; i < startingLineup.Count; i++)
            {
                toReturn.StartingLineup.Add(startingLineup[i]);
            }


            return toReturn;
        }

        public bool Lockable
        {
            get { return lockable;   }
            set { lockable = value; }
        }

        public string Spritesheet
        {
            get { return spritesheet; }
            set { spritesheet = value; }
        }

        public string Animation
        {
            get { return animation; }
            set { animation = value; }
        }

        /// <summary>
        /// Builds a new list on each read, so it runs one database query per lockable player every
        /// time it is accessed.
        /// </summary>
        public List<string> UnlockedPlayers
        {
            get
            {
                List<string> toReturn = new List<string>();
                for (int i = 0; i < players.Count; i++)
                {
                    if (PlayerDescriptionManager.Instance.List[players[i]].Lockable == false)
                    {
                        toReturn.Add(players[i]);
                    }
                    else
                    {
                        // Doubling each quote keeps the name inside the double-quoted query
                        // literal, so He said "x" becomes He said ""x"".
                        string escapedName = players[i] == null ? players[i] : players[i].Replace("\"", "\"\"");
                        // With no active profile the query filters on an empty profile name.
                        string profile = ProfileManager.Instance.ActiveProfile == null ? "" : ProfileManager.Instance.ActiveProfile.Name.Replace("\"", "\"\"");
                        List<List<object>> results = GameEngine.Database.DatabaseManager.Instance.ExecuteQuery("main", "select * from unlocked where description=\"" + escapedName + "\" and type==0 and profile=\"" + profile + "\"");

                        // A lockable player counts as unlocked only when the query returns at
                        // least one row with at least one column.
                        if (results != null && results.Count>0 && results[0].Count > 0)
                        {
                            toReturn.Add(players[i]);
                        }
                    }
                }

                return toReturn;
            }
        }

        public List<string> Players
        {
            get { return players; }
            set { players = value; }
        }

        public List<string> StartingLineup
        {
            get { return startingLineup; }
            set { startingLineup = value; }
        }
    }
}
