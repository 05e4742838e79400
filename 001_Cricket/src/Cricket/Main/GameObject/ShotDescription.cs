/*
 * Stores named shot parameters and reads and writes them as a text file. ShotDescriptionManager
 * keeps a dictionary from name to ShotDescription, which is reachable through the lazily created
 * Instance. Load replaces that dictionary from a file made of a count line followed by one line of
 * sixteen comma-separated fields per shot. Save writes the same layout back in the dictionary's
 * key order. The two stay symmetric, including an offset on MinX that both of them apply when
 * Width2 is negative.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cricket.Utility.Maths;
using System.IO;

namespace Cricket.Main.GameObject
{
    public class ShotDescription
    {
        /// <summary>
        /// The file stores these values as their integer positions 0, 1 and 2, so reordering them
        /// changes the meaning of saved files.
        /// </summary>
        public enum TopEdgeType { None, Edge, Sky };
        private float minHeight, maxHeight, minX;
        private Vector3D direction;
        private float width, width2;
        /// <summary>
        /// difficulty, minAngle and maxAngle are public fields, and Load assigns them directly.
        /// </summary>
        public float difficulty;
        private float bias;
        /// <summary>
        /// If the batsman misses it, then it's a TopEdge (or sky)
        /// Given the height of the ball and the x, then it is a TopEdge
        /// </summary>
        private TopEdgeType canTopEdge;

        public float minAngle;
        public float maxAngle;

        private string uiName;
        private float power;

        public float Power
        {
            get { return power; }
            set { power = value; }
        }

        public string UIName
        {
            get { return uiName; }
            set { uiName = value; }
        }

        public ShotDescription()
        {
            minX = 0;
            minHeight = maxHeight = 0;
            // Direction is created here because Load writes X, Y and Z into this instance rather
            // than assigning a new vector.
            direction = new Vector3D();
        }

        public float Width2
        {
            get { return width2; }
            set { width2 = value; }
        }

        public TopEdgeType CanTopEdge
        {
            get { return canTopEdge; }
            set { canTopEdge = value; }
        }

        public float Bias
        {
            get { return bias; }
            set { bias = value; }
        }

        public float MinHeight
        {
            get { return minHeight; }
            set { minHeight = value; }
        }

        public float MaxHeight
        {
            get { return maxHeight; }
            set { maxHeight = value; }
        }

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public float MinX
        {
            get { return minX; }
            set { minX = value; }
        }

        public Vector3D Direction
        {
            get { return direction; }
            set { direction = value; }
        }
    }

    public class ShotDescriptionManager
    {
        protected Dictionary<string, ShotDescription> shotList;
        private static ShotDescriptionManager manager;

        public static ShotDescriptionManager Instance
        {
            get
            {
                if (manager == null)
                    manager = new ShotDescriptionManager();
                return manager;
            }
        }

        public ShotDescriptionManager()
        {
            shotList = new Dictionary<string, ShotDescription>();
        }

        public Dictionary<string, ShotDescription> ShotList
        {
            get { return shotList; }
            set { shotList = value; }
        }

        public void UpdateShot(string name, ShotDescription sd)
        {
            // Adds the shot under name or replaces the entry already there. A null name makes the
            // dictionary throw.
            if (shotList.ContainsKey(name))
            {
                shotList[name] = sd;
            }
            else
            {
                shotList.Add(name, sd);
            }
        }

        public void RemoveShot(string name)
        {
            // A name that is not present is ignored.
            if (shotList.ContainsKey(name))
            {
                shotList.Remove(name);
            }
        }

        public void Load(string filename)
        {
            // Earlier entries are discarded before any parsing. If a line fails to parse, the
            // dictionary holds only the shots read before it.
            shotList = new Dictionary<string, ShotDescription>();
            StreamReader reader = new StreamReader(filename);
            // The first line gives how many shot lines follow. Lines after that count are not
            // read, and a missing line gives a null that fails at Split.
            int numShots = int.Parse(reader.ReadLine());
            for (int i = 0; i < numShots; ++i)
            {
                string str = reader.ReadLine();
                // Fields are split on every comma, so a name or UIName containing a comma shifts
                // the later fields. A line with fewer than sixteen fields throws, and extra fields
                // are ignored.
                string[] words = str.Split(new char[]{','});
                ShotDescription sd = new ShotDescription();
                string name = words[0];
                // The invariant culture makes '.' the decimal separator whatever the machine
                // locale is, which matches how Save formats the numbers.
                sd.MinHeight = float.Parse(words[1], CultureInfo.InvariantCulture);
                sd.MaxHeight = float.Parse(words[2], CultureInfo.InvariantCulture);
                sd.MinX = float.Parse(words[3], CultureInfo.InvariantCulture);
                sd.Direction.X = float.Parse(words[4], CultureInfo.InvariantCulture);
                sd.Direction.Y = float.Parse(words[5], CultureInfo.InvariantCulture);
                sd.Direction.Z = float.Parse(words[6], CultureInfo.InvariantCulture);
                sd.Width = float.Parse(words[7], CultureInfo.InvariantCulture);
                sd.Bias = float.Parse(words[8], CultureInfo.InvariantCulture);

                // The integer is cast without a range check, so values outside 0 to 2 are stored
                // unchanged.
                sd.CanTopEdge = (ShotDescription.TopEdgeType)int.Parse(words[9]);
                sd.Width2 = float.Parse(words[10], CultureInfo.InvariantCulture);
                sd.UIName = words[11];

                sd.Power = float.Parse(words[12], CultureInfo.InvariantCulture);
                sd.minAngle = float.Parse(words[13], CultureInfo.InvariantCulture);
                sd.maxAngle = float.Parse(words[14], CultureInfo.InvariantCulture);
                sd.difficulty = float.Parse(words[15], CultureInfo.InvariantCulture);

                // A negative Width2 shifts MinX by 4 on load; Save takes the 4 off again.
                if (sd.Width2 < 0)
                {
                    // For example, a line with MinX 1.5 and Width2 -0.2 gives a shot holding MinX
                    // 5.5, and Save writes 1.5 back.
                    sd.MinX += 4;
                }


                // A name that appears twice in the file makes Add throw, unlike UpdateShot, which
                // replaces the entry.
                shotList.Add(name, sd);
            }
            reader.Close();
        }

        public void Save(string filename)
        {
            StreamWriter writer = new StreamWriter(filename);

            // The count comes first so that Load's first ReadLine can read it.
            writer.WriteLine(shotList.Keys.Count);
            foreach (string name in shotList.Keys)
            {
                writer.Write(name + ",");
                // The offset follows Width2 as it is at save time. A shot whose Width2 changed
                // sign after loading is written with a MinX that differs by 4 from the one it was
                // loaded with.
                writer.Write(shotList[name].MinHeight.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].MaxHeight.ToString(CultureInfo.InvariantCulture) + "," + (shotList[name].Width2 < 0 ? shotList[name].MinX - 4 : shotList[name].MinX).ToString(CultureInfo.InvariantCulture) + ",");
                writer.Write(shotList[name].Direction.X.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].Direction.Y.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].Direction.Z.ToString(CultureInfo.InvariantCulture) + ",");
                writer.Write(shotList[name].Width.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].Bias.ToString(CultureInfo.InvariantCulture) + ",");
                // UIName is written without escaping, so a comma in it breaks the field layout on
                // the next Load.
                writer.Write((int)shotList[name].CanTopEdge + "," + shotList[name].Width2.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].UIName + ",");
                writer.Write(shotList[name].Power.ToString(CultureInfo.InvariantCulture) + ",");
                writer.Write(shotList[name].minAngle.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].maxAngle.ToString(CultureInfo.InvariantCulture) + "," + shotList[name].difficulty.ToString(CultureInfo.InvariantCulture));

                // Each shot ends with a line break and has no separator after difficulty, matching
                // the sixteen fields that Load reads.
                writer.WriteLine();
            }

            
            // Closing the writer flushes the buffered text to the file.
            writer.Close();
        }
    }
}
