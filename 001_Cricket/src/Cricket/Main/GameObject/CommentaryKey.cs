/*
 * Builds commentary entries from one semicolon-separated text record and compares them field by
 * field. Load reads a single line, takes every character of fields 0, 4 and 1 as a bowler, length
 * and delivery code, and creates one entry per combination. All other fields, such as lines, edge,
 * shot, result, ranges and text, are copied unchanged into each entry. Equals then matches entries
 * on their codes, Hit and range bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
    public class CommentaryKey
    {
        public PlayerDescription.BowlerType BowlerType { get; set; }
        public PlayerDescription.BallType DeliveryType { get; set; }
        public Ball.LineState LineType { get; set; }
        public Ball.LineState LineType2 { get; set; }
        public Ball.LengthState LengthType { get; set; }
        public EdgeType EdgeType { get; set; }
        public string Shot { get; set; }
        public bool Hit { get; set; }
        /// <summary>
        /// Each range is a two-element array, index 0 the lower bound and index 1 the upper, as
        /// split from "low-high" text by Load.
        /// </summary>
        public float[] MovementRange { get; set; }
        public float[] SpeedRange { get; set; }
        public float[] TimingRange { get; set; }
        public int[] RunRange { get; set; }
        public string Text { get; set; }
        public BallStatistics.BallResult Result { get; set; }

        /// <summary>
        /// Consumes exactly one line of the reader, so repeated calls read successive records; the
        /// result size is the product of the lengths of fields 0, 4 and 1, so "12", "3" and "01"
        /// give 2 x 1 x 2 = 4 entries.
        /// </summary>
        public static List<CommentaryKey> Load(StreamReader bdb)
        {
            int i;
            char sBowler, sLen, sBallType;

            string key = bdb.ReadLine();
            string[] keyBits = key.Split(';');

            List<CommentaryKey> ck = new List<CommentaryKey>();

            for ( i = 0; i < keyBits[0].Length; i ++)
            {
                sBowler = keyBits[0][i];
                // The loop order sets list order: bowler outermost, then length, then delivery
                // type innermost.
                for (int j = 0; j < keyBits[4].Length; j++)
                {
                    sLen = keyBits[4][j];
                    for (int k = 0; k < keyBits[1].Length; k++)
                    {
                        sBallType = keyBits[1][k];

                        CommentaryKey c = new CommentaryKey();
                        // Each character must be a single digit that int.Parse accepts, or parsing
                        // throws.
                        c.BowlerType = (PlayerDescription.BowlerType)int.Parse(sBowler.ToString());
                        c.DeliveryType = (PlayerDescription.BallType)int.Parse(sBallType.ToString());
                        c.LineType = (Ball.LineState)int.Parse(keyBits[2]);
                        c.LineType2 = (Ball.LineState)int.Parse(keyBits[3]);
                        c.LengthType = (Ball.LengthState)int.Parse(sLen.ToString());
                        c.EdgeType = (EdgeType)int.Parse(keyBits[5]);
                        c.Shot = keyBits[6];
                        // Only the exact text "1" sets Hit; anything else, including "true", gives
                        // false.
                        c.Hit = keyBits[7].CompareTo("1") == 0 ? true : false;
                        c.Result = (BallStatistics.BallResult)int.Parse(keyBits[8]);
                        // Each range field is split on '-' and trimmed, so "0.5 - 1.5" gives {0.5,
                        // 1.5}.
                        c.MovementRange = new float[] { float.Parse(keyBits[9].Split('-')[0].Trim()), float.Parse(keyBits[9].Split('-')[1].Trim()) };
                        c.SpeedRange = new float[] { float.Parse(keyBits[10].Split('-')[0].Trim()), float.Parse(keyBits[10].Split('-')[1].Trim()) };
                        c.TimingRange = new float[] { float.Parse(keyBits[11].Split('-')[0].Trim()), float.Parse(keyBits[11].Split('-')[1].Trim()) };
                        c.RunRange = new int[] { int.Parse(keyBits[12].Split('-')[0].Trim()), int.Parse(keyBits[12].Split('-')[1].Trim()) };
                        c.Text = keyBits[13];
                        ck.Add(c);
                    }
                }
            }
            return ck;
        }

        public override bool Equals(object obj)
        {
            CommentaryKey c = (CommentaryKey)obj;

            // Shot and Text are not compared, so entries differing only in wording or shot name
            // count as equal.
            return this.BowlerType == c.BowlerType
                && this.DeliveryType == c.DeliveryType
                && this.LineType == c.LineType
                && this.LineType2 == c.LineType2
                && this.LengthType == c.LengthType
                && this.EdgeType == c.EdgeType
                && this.Result == c.Result
                && this.MovementRange[0] == c.MovementRange[0]
                && this.MovementRange[1] == c.MovementRange[1]
                && this.SpeedRange[0] == c.SpeedRange[0]
                && this.SpeedRange[1] == c.SpeedRange[1]
                && this.TimingRange[0] == c.TimingRange[0]
                && this.TimingRange[1] == c.TimingRange[1]
                && this.RunRange[0] == c.RunRange[0]
                && this.Hit == c.Hit
                && this.RunRange[1] == c.RunRange[1];
        }
    }
}
