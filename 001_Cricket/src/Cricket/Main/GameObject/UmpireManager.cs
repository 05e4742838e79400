using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cricket.Main.GameObject
{
    /// <summary>
    /// One umpire: his country and his tendencies, each rated 0 to 5, to call wides and no-balls,
    /// to hear nicks and to give LBWs.
    /// </summary>
    public class Umpire
    {
        public string Name { get; set; }
        public string Country { get; set; }
        public float Wide { get; set; }
        public float Noball { get; set; }
        public float Nick { get; set; }
        public float Lbw { get; set; }
    }

    /// <summary>
    /// Lazily created singleton holding the umpires, keyed by name.
    ///
    /// data\umpires.bdb is plain text, one umpire per line: name,country,wide,noball,nick,lbw
    /// (the four ratings 0 to 5). Blank lines are skipped.
    /// </summary>
    public class UmpireManager
    {
        private static UmpireManager manager = null;
        protected Dictionary<string, Umpire> list = new Dictionary<string, Umpire>();

        public static UmpireManager Instance
        {
            get
            {
                if (manager == null)
                    manager = new UmpireManager();
                return manager;
            }
        }

        public Dictionary<string, Umpire> UmpireList
        {
            get { return list; }
        }

        /// <summary>
        /// The name of the umpire at idx in file order, or null when there are not that many.
        /// </summary>
        public string GetAtIndex(int idx)
        {
            return idx >= 0 && idx < list.Count ? list.Keys.ElementAt(idx) : null;
        }

        public void Load(string filename)
        {
            list = new Dictionary<string, Umpire>();
            StreamReader dat = new StreamReader(filename);
            while (!dat.EndOfStream)
            {
                string line = dat.ReadLine();
                if (line.Trim().Length == 0)
                    continue;
                string[] v = line.Split(',');
                Umpire u = new Umpire();
                u.Name = v[0];
                u.Country = v[1];
                u.Wide = float.Parse(v[2]);
                u.Noball = float.Parse(v[3]);
                u.Nick = float.Parse(v[4]);
                u.Lbw = float.Parse(v[5]);
                list[u.Name] = u;
            }
            dat.Close();
        }
    }
}
