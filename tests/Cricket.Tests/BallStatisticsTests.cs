/*
 * xUnit round trips of match statistics. A two-ball over is written by Serialize or Save and read
 * back by Deserialize or Read, and every field must survive, including the path points. A "next
 * record" line written afterwards checks that each reader consumes exactly its own lines. The
 * bowler and innings tests check a derived run total and the OverEnd flag.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cricket.Main;
using Cricket.Utility.Maths;
using Xunit;

namespace Cricket.Tests
{
    // BallStatistics records go through OverStatistics, which writes and reads an over's balls for saves and network state.
    public class BallStatisticsTests
    {
        static OverStatistics Over()
        {
            OverStatistics over = new OverStatistics();
            // Values such as 131.25 and 40.125 are exact in binary floats, so the text round trip
            // can be compared for exact equality. Aux and Field are empty strings, to check that
            // empty text survives.
            over.Ball.Add(new BallStatistics { ID = "1.1", Batsman = "Adam Ashford", Intro = "Short", Aux = "", Shot = "Pull", Field = "Deep square", Fielder = "Ben Alder",
                Result = BallStatistics.BallResult.Runs, BResult = BallStatistics.BatResult.Middled, Runs = 4, Speed = 131.25f, SpeedOffBat = 88.5f,
                Path = new List<Vector3D> { new Vector3D(1.5f, -2.25f, 3f), new Vector3D(40.125f, 60f, 0.1f) } });
            // This ball leaves Intro, Aux, Shot and Path unset and sets both flags, so defaults
            // and true booleans are covered too.
            over.Ball.Add(new BallStatistics { ID = "1.2", Batsman = "Carl Avery", Field = "", Fielder = "", Result = BallStatistics.BallResult.NoBall,
                BResult = BallStatistics.BatResult.Edge, Runs = 1, IsNoBall = true, Dived = true, Speed = 140.1f });
            return over;
        }

        static string Describe(BallStatistics b)
        {
            // One joined string lets a single Assert.Equal compare every scalar field. Path is
            // left out and compared on its own.
            return string.Join("|", b.ID, b.Batsman, b.Intro, b.Aux, b.Shot, b.Field, b.Fielder, b.Result, b.BResult, b.Runs, b.IsNoBall, b.Dived, b.Speed, b.SpeedOffBat);
        }

        [Fact]
        public void SerializedBallsDeserializeWithEveryField()
        {
            OverStatistics over = Over();
            StringBuilder text = new StringBuilder();
            over.Serialize(text);
            text.AppendLine("next record");

            OverStatistics copy = new OverStatistics();
            StringReader reader = new StringReader(text.ToString());
            copy.Deserialize(reader);

            Assert.Equal(2, copy.Ball.Count);
            for (int i = 0; i < 2; i++)
                Assert.Equal(Describe(over.Ball[i]), Describe(copy.Ball[i]));
            // Runs is derived from the balls, so equal totals show the results and runs came back
            // correctly.
            Assert.Equal(over.Runs, copy.Runs);
            // Reading this line next proves Deserialize stopped at the end of the over's own text.
            Assert.Equal("next record", reader.ReadLine());
        }

        [Fact]
        public void SavedBallsReadBackWithTheirPath()
        {
            OverStatistics over = Over();
            using (MemoryStream file = new MemoryStream())
            {
                // leaveOpen true lets disposing the writer flush its buffer without closing the
                // MemoryStream, which is then rewound and read.
                using (StreamWriter writer = new StreamWriter(file, Encoding.UTF8, 1024, true))
                {
                    over.Save(writer);
                    writer.WriteLine("next record");
                }
                file.Position = 0;

                OverStatistics copy = new OverStatistics();
                StreamReader reader = new StreamReader(file);
                copy.Read(reader);

                Assert.Equal(2, copy.Ball.Count);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(Describe(over.Ball[i]), Describe(copy.Ball[i]));
                    Assert.Equal(over.Ball[i].Path.Count, copy.Ball[i].Path.Count);
                    for (int p = 0; p < over.Ball[i].Path.Count; p++)
                        Assert.Equal(new[] { over.Ball[i].Path[p].X, over.Ball[i].Path[p].Y, over.Ball[i].Path[p].Z },
                            new[] { copy.Ball[i].Path[p].X, copy.Ball[i].Path[p].Y, copy.Ball[i].Path[p].Z });
                }
                Assert.Equal("next record", reader.ReadLine());
            }
        }

        [Fact]
        public void BowlerRunsCountAFiveRunWide()
        {
            BowlerStatistics bowler = new BowlerStatistics();
            OverStatistics over = new OverStatistics();
            over.Ball.Add(new BallStatistics { ID = "1.1", Result = BallStatistics.BallResult.Runs, Runs = 2 });
            over.Ball.Add(new BallStatistics { ID = "1.2", Result = BallStatistics.BallResult.FourWides, Runs = 0 });
            bowler.Over.Add(over);

            bowler.Recalculate();

            Assert.Equal(over.Runs, bowler.Runs);
            // 2 runs plus the FourWides ball, which counts 5 even though its Runs is 0, make 7.
            Assert.Equal(7, bowler.Runs);
        }

        [Fact]
        public void AnInningsSerializedAtAnOversEndComesBackAtAnOversEnd()
        {
            InningStatistics inning = new InningStatistics();
            // Only OverEnd is set; every other field keeps its default.
            inning.OverEnd = true;
            StringBuilder text = new StringBuilder();
            inning.Serialize(text);

            InningStatistics copy = new InningStatistics();
            copy.Deserialize(new StringReader(text.ToString()));

            Assert.True(copy.OverEnd);
        }
    }
}
