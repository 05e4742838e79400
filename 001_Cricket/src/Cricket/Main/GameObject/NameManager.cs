/*
 * Keeps one shared table of surnames for each location, loaded from a text file, and picks random
 * entries from it as well as short random letter strings. Callers reach it through Instance and
 * must call Load before GetSurname. Every instance draws from one static Random seeded from the
 * clock.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject {
    public class NameManager {
        public NameManager() {
            Names = new Dictionary<string, List<string>>();
        }

        public static NameManager Instance {
            get {
                if (manager == null)
                    manager = new NameManager();

                return manager;
            }
        }

        public string GenerateName(string location) {
            string letters = "ABCDEFGHIJKLMNOPRSTW";
            // Length is 1 or 2; r.Next() is never negative, so each modulo here stays in range.
            int length = 1 + (r.Next() % 2);

            string name = "";

            for (int i = 0; i < length; ++i) {
                name += letters[r.Next() % letters.Length];
            }

            return name;
        }

        public string GetSurname(string location) {
            // Throws KeyNotFoundException for a location that Load did not read, and an index is
            // picked from that location's list by modulo.
            return Names[location][r.Next() % Names[location].Count];
        }

        /// <summary>
        /// Expects repeated blocks of a location line, a count line, then that many name lines;
        /// Clear first drops names from any earlier load. A repeated location makes Dictionary.Add
        /// throw, and a non-numeric count makes int.Parse throw.
        /// </summary>
        public void Load(string filename) {
            Names.Clear();

            System.IO.StreamReader sr = new System.IO.StreamReader(filename);

            while (sr.EndOfStream == false) {
                // Location Name
                string location = sr.ReadLine();

                Names.Add(location, new List<string>());
                int count = int.Parse(sr.ReadLine());
                
                for (int i = 0; i < count; ++i) {
                    Names[location].Add(sr.ReadLine());
                }
            }

            sr.Close();
        }


        private static NameManager manager = null;
        private Dictionary<string, List<string>> Names { get; set; }
        static private Random r = new Random((int)(DateTime.Now.Ticks));
    }
}
