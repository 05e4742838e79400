/*
 * Holds injury kinds, each with a probability, a type code, a min-max range and a recovery value,
 * in a name-keyed dictionary reached through one lazily created shared instance. Load fills that
 * dictionary from a text file of five-line records, and Save writes the same layout back, so a
 * saved file can be loaded again.
 */
using Cricket.Main.GameObject;
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
    public class InjuryDescription
    {
        public string name;
        public float probability;
        public int type;
        public int min;
        public int max;
        public float recovery;
    }
    //Singleton class
    public class InjuryDescriptionManager
    {
        private static InjuryDescriptionManager manager;

        public static InjuryDescriptionManager Instance { 
            get
            {
                // The instance is built on the first read of Instance and reused on every read
                // after that.
                if (manager == null)
                {
                    manager = new InjuryDescriptionManager();
                }
                return manager;
            }
        }

        protected Dictionary<string, InjuryDescription> list;

        public InjuryDescriptionManager()
        {
            this.list = new Dictionary<string, InjuryDescription>();
        }


        public Dictionary<string, InjuryDescription> List
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
            }
        }

        public void Load(string filename)
        {
            StreamReader sr = new StreamReader(filename);

            // Loading replaces the dictionary rather than adding to it, so any entries held before
            // the call are dropped.
            this.list = new Dictionary<string, InjuryDescription>();
            // Each pass reads one five-line record: name, probability, type, a min-max pair and
            // recovery. A file that ends partway through a record makes ReadLine return null, and
            // the parse that follows throws.
            while (sr.EndOfStream == false)
            {
                string name = sr.ReadLine();
                float prob = float.Parse(sr.ReadLine());
                int iType = int.Parse(sr.ReadLine());
                string minmax = sr.ReadLine();
                // The pair is split on a dash, so "2-5" gives min 2 and max 5.
                int min = int.Parse(minmax.Split('-')[0]), max = int.Parse(minmax.Split('-')[1]);
                float recovery = float.Parse(sr.ReadLine());
                InjuryDescription injuryDescription = new InjuryDescription();

                injuryDescription.max = max;
                injuryDescription.min = min;
                injuryDescription.probability = prob;
                injuryDescription.recovery = recovery;
                injuryDescription.type = iType;
                injuryDescription.name = name;
                
                // Add throws on a name already loaded, so each name must appear only once in the
                // file.
                list.Add(name, injuryDescription);
            }
            sr.Close();
        }

        public void Save(string filename)
        {
            StreamWriter sw = new StreamWriter(filename);
            foreach(string key in list.Keys)
            {
                sw.WriteLine(key);
                sw.WriteLine(list[key].probability);
                sw.WriteLine(list[key].type);
                // Joins min and max with a dash, matching the split done in Load.
                sw.WriteLine( list[key].min + "-" + list[key].max);
                sw.WriteLine(list[key].recovery);
            }
            sw.Close();
        }
    }
}
