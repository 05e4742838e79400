using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Cricket.Utility.Maths;

namespace Cricket.Main
{
    /// <summary>
    /// The record of one delivery: who bowled to whom, what happened and how the ball travelled.
    /// </summary>
    public class BallStatistics
    {
        /// <summary>
        /// What the delivery counts as in the scorecard. The statistics only tally Default, Dot,
        /// Wicket, Wide, NoBall, FourWides, FourNoBalls, Bye and LegBye, so the other names the
        /// delivery code writes are the same results under another name: Runs is a scoring ball,
        /// Out and RunOut are wickets, and the beach penalties Miss and Bounced (Runs -5) are
        /// legal balls that count their runs.
        /// </summary>
        public enum BallResult
        {
            Default,
            Dot,
            Wicket,
            Wide,
            NoBall,
            FourWides,
            FourNoBalls,
            Bye,
            LegBye,
            Runs = Default,
            Out = Wicket,
            RunOut = Wicket,
            Miss = Default,
            Bounced = Default
        }

        /// <summary>
        /// How the ball came off the bat, in the order of EdgeType. (int)BResult picks the batting
        /// commentary, and no caller tells the two spellings of an edge apart, so each pair shares
        /// a value; None, Middled and Miss all mean no edge.
        /// </summary>
        public enum BatResult
        {
            None,
            Edge,
            Inside,
            TopEdge,
            BottomEdge,
            LeadingEdge,
            Middled = None,
            Miss = None,
            Edged = Edge,
            InsideEdge = Inside,
            TopEdged = TopEdge,
            BottomEdged = BottomEdge
        }

        public string ID { get; set; }
        public string Batsman { get; set; }
        public string Intro { get; set; }
        public string Aux { get; set; }
        public string Shot { get; set; }
        public string Field { get; set; }
        public string Fielder { get; set; }
        public BallResult Result { get; set; }
        public BatResult BResult { get; set; }
        public int Runs { get; set; }
        public bool IsNoBall { get; set; }
        public bool Dived { get; set; }
        public float Speed { get; set; }
        public float SpeedOffBat { get; set; }
        public List<Vector3D> Path { get; set; }

        public BallStatistics()
        {
            ID = "";
            Batsman = "";
            Intro = "";
            Aux = "";
            Shot = "";
            Result = BallResult.Default;
            BResult = BatResult.None;
            Path = new List<Vector3D>();
        }

        /// <summary>
        /// Short form for the scorecards: runs, W for a wicket, and the extras as NB, WD, B and LB
        /// after their runs. A beach penalty shows as -5.
        /// </summary>
        public override string ToString()
        {
            switch (Result)
            {
                case BallResult.Wicket:
                    return "W";
                case BallResult.Wide:
                    return (Runs > 0 ? Runs + "" : "") + "WD";
                case BallResult.NoBall:
                    return (Runs != 0 ? Runs + "" : "") + "NB";
                case BallResult.FourWides:
                    return "5WD";
                case BallResult.FourNoBalls:
                    return "5NB";
                case BallResult.Bye:
                    return Runs + "B";
                case BallResult.LegBye:
                    return Runs + "LB";
                default:
                    return Runs + "";
            }
        }

        /// <summary>
        /// The in-memory form leaves out the path. Deserialize reads the same lines in the same
        /// order.
        /// </summary>
        public void Serialize(StringBuilder dat)
        {
            dat.AppendLine(ID);
            dat.AppendLine(Batsman);
            dat.AppendLine(Intro);
            dat.AppendLine(Aux);
            dat.AppendLine(Shot);
            dat.AppendLine(Field);
            dat.AppendLine(Fielder);
            dat.AppendLine(((int)Result).ToString());
            dat.AppendLine(((int)BResult).ToString());
            dat.AppendLine(Runs.ToString());
            dat.AppendLine((IsNoBall) ? "1" : "0");
            dat.AppendLine((Dived) ? "1" : "0");
            dat.AppendLine(Speed.ToString("R"));
            dat.AppendLine(SpeedOffBat.ToString("R"));
        }

        /// <summary>
        /// The file layout is the Serialize lines, then the path as a count line and one "x;y;z"
        /// line per point. Read must follow this exact order.
        /// </summary>
        public void Save(StreamWriter dat)
        {
            dat.WriteLine(ID);
            dat.WriteLine(Batsman);
            dat.WriteLine(Intro);
            dat.WriteLine(Aux);
            dat.WriteLine(Shot);
            dat.WriteLine(Field);
            dat.WriteLine(Fielder);
            dat.WriteLine((int)Result);
            dat.WriteLine((int)BResult);
            dat.WriteLine(Runs);
            dat.WriteLine((IsNoBall) ? 1 : 0);
            dat.WriteLine((Dived) ? 1 : 0);
            dat.WriteLine(Speed.ToString("R"));
            dat.WriteLine(SpeedOffBat.ToString("R"));

            dat.WriteLine((Path != null) ? Path.Count : 0);
            if (Path != null)
            {
                for (int i = 0; i < Path.Count; ++i)
                    dat.WriteLine(Path[i].X.ToString("R") + ";" + Path[i].Y.ToString("R") + ";" + Path[i].Z.ToString("R"));
            }
        }

        public void Deserialize(StringReader dat)
        {
            ID = dat.ReadLine();
            Batsman = dat.ReadLine();
            Intro = dat.ReadLine();
            Aux = dat.ReadLine();
            Shot = dat.ReadLine();
            Field = dat.ReadLine();
            Fielder = dat.ReadLine();
            Result = (BallResult)int.Parse(dat.ReadLine());
            BResult = (BatResult)int.Parse(dat.ReadLine());
            Runs = int.Parse(dat.ReadLine());
            IsNoBall = (dat.ReadLine().CompareTo("1") == 0);
            Dived = (dat.ReadLine().CompareTo("1") == 0);
            Speed = float.Parse(dat.ReadLine());
            SpeedOffBat = float.Parse(dat.ReadLine());
        }

        public void Read(StreamReader dat)
        {
            ID = dat.ReadLine();
            Batsman = dat.ReadLine();
            Intro = dat.ReadLine();
            Aux = dat.ReadLine();
            Shot = dat.ReadLine();
            Field = dat.ReadLine();
            Fielder = dat.ReadLine();
            Result = (BallResult)int.Parse(dat.ReadLine());
            BResult = (BatResult)int.Parse(dat.ReadLine());
            Runs = int.Parse(dat.ReadLine());
            IsNoBall = (dat.ReadLine().CompareTo("1") == 0);
            Dived = (dat.ReadLine().CompareTo("1") == 0);
            Speed = float.Parse(dat.ReadLine());
            SpeedOffBat = float.Parse(dat.ReadLine());

            // The path is replaced, not appended to.
            Path = new List<Vector3D>();
            int count = int.Parse(dat.ReadLine());
            for (int i = 0; i < count; ++i)
            {
                string[] xyz = dat.ReadLine().Split(';');
                Path.Add(new Vector3D(float.Parse(xyz[0]), float.Parse(xyz[1]), float.Parse(xyz[2])));
            }
        }
    }
}
