/*
 * Aggregates the balls of one over into counts of legal deliveries, runs and wickets, and moves
 * the over to and from a line-based text form. Each writer emits a line holding the ball count,
 * followed by each ball's own output in list order. The matching reader parses that count and
 * rebuilds that many balls in the same order, so Serialize must be paired with Deserialize and
 * Save with Read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Cricket.Main
{
    public class OverStatistics
    {
        protected List<BallStatistics> ball;

        public OverStatistics()
        {
            ball = new List<BallStatistics>();
        }

        public List<BallStatistics> Ball
        {
            get { return ball; }
            set { ball = value; }
        }

        /// <summary>
        /// Counts deliveries whose result is none of the four wide or no-ball kinds; an empty list
        /// gives 0.
        /// </summary>
        public int ValidBalls
        {
            get
            {
                int total = 0;

                for (int i = 0; i < ball.Count; i++)
                {
                    if (ball[i].Result != BallStatistics.BallResult.FourNoBalls &&
                        ball[i].Result != BallStatistics.BallResult.FourWides &&
                        ball[i].Result != BallStatistics.BallResult.Wide && 
                        ball[i].Result != BallStatistics.BallResult.NoBall)
                    {
                        total++;
                    }
                }

                return total;
            }
        }

        public int Runs
        {
            get
            {
                int total = 0;

                for (int i = 0; i < ball.Count; i++)
                {
                    // Each ball's own Runs are added first, then a penalty chosen by result: one
                    // extra for Wide or NoBall, five for FourWides or FourNoBalls. For example, a
                    // NoBall with Runs 2 adds 3, and FourWides with Runs 0 adds 5.
                    total += ball[i].Runs;

                    switch (ball[i].Result)
                    {
                        case BallStatistics.BallResult.Wide:
                        case BallStatistics.BallResult.NoBall:
                            total++;
                            break;

                        case BallStatistics.BallResult.FourWides:
                        case BallStatistics.BallResult.FourNoBalls:
                            total += 5;
                            break;

                        default:
                            break;
                    }
                }

                return total;
            }
        }

        public int Wickets
        {
            get
            {
                int total = 0;

                for (int i = 0; i < ball.Count; i++)
                {
                    // Only a result equal to Wicket is counted.
                    if (ball[i].Result == BallStatistics.BallResult.Wicket)
                    {
                        total++;
                    }
                }

                return total;
            }
        }

        public void Serialize(StringBuilder dat)
        {
            dat.AppendLine(ball.Count + "");

            for (int i = 0; i < ball.Count; i++)
            {
                ball[i].Serialize(dat);
            }
        }

        public void Save(StreamWriter dat)
        {
            dat.WriteLine(ball.Count);

            for (int i = 0; i < ball.Count; i++)
            {
                ball[i].Save(dat);
            }
        }

        public void Deserialize(StringReader dat)
        {
            // The count must be the first line read; a missing or non-numeric line makes int.Parse
            // throw. New balls are appended after whatever the list already holds.
            int count = int.Parse(dat.ReadLine());

            for (int i = 0; i < count; i++)
            {
                BallStatistics br = new BallStatistics();
                br.Deserialize(dat);
                ball.Add(br);
            }
        }

        public void Read(StreamReader dat)
        {
            // Uses the same layout as Deserialize but reads from a stream, and also appends to the
            // current list.
            int count = int.Parse(dat.ReadLine());

            for (int i = 0; i < count; i++)
            {
                BallStatistics br = new BallStatistics();
                br.Read(dat);
                ball.Add(br);
            }
        }
    }
}
