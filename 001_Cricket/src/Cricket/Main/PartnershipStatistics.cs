/*
 * Holds the two batters of a partnership with its run and ball totals, and writes and reads them
 * one value per line. Serialize and Deserialize use a four-line layout of the names, runs and
 * balls. Save and Read use six lines that also carry Runs1 and Runs2, so each writer must be
 * paired with its own reader.
 */
using System;
using System.Text;
using System.IO;

namespace Cricket.Main
{
    public class PartnershipStatistics
    {
        protected string batsman1, batsman2;
        protected int runs, runs1, runs2, balls;

        /// <summary>
        /// Runs1 and Runs2 are not written here, so a Deserialize of this output leaves them at
        /// their current values.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {
            dat.AppendLine(batsman1);
            dat.AppendLine(batsman2);
            dat.AppendLine(runs + "");
            dat.AppendLine(balls + "");
        }

        public void Save(StreamWriter dat)
        {
            dat.WriteLine(batsman1);
            dat.WriteLine(batsman2);
            dat.WriteLine(runs);
            dat.WriteLine(runs1);
            dat.WriteLine(runs2);
            dat.WriteLine(balls);
        }

        public void Deserialize(StringReader dat)
        {
            batsman1 = dat.ReadLine();
            batsman2 = dat.ReadLine();
            runs = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());
        }

        /// <summary>
        /// The line order must match Save exactly; each numeric line goes through int.Parse, which
        /// throws on a missing or non-numeric line.
        /// </summary>
        public void Read(StreamReader dat)
        {
            batsman1 = dat.ReadLine();
            batsman2 = dat.ReadLine();
            runs = int.Parse(dat.ReadLine());
            runs1 = int.Parse(dat.ReadLine());
            runs2 = int.Parse(dat.ReadLine());
            balls = int.Parse(dat.ReadLine());
        }

        /// <summary>
        /// Names start as empty strings, while the counters keep their default of zero.
        /// </summary>
        public PartnershipStatistics()
        {
            batsman1 = "";
            batsman2 = "";
        }

        public String Batter1
        {
            get { return batsman1; }
            set { batsman1 = value; }
        }

        public String Batter2
        {
            get { return batsman2; }
            set { batsman2 = value; }
        }

        public int Runs
        {
            get { return runs; }
            set { runs = value; }
        }

        public int Runs1
        {
            get { return runs1; }
            set { runs1 = value; }
        }

        public int Runs2
        {
            get { return runs2; }
            set { runs2 = value; }
        }

        public int Balls
        {
            get { return balls; }
            set { balls = value; }
        }
    }
}
