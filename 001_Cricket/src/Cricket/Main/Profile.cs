/*
 * Times named code sections by wall clock. Profiler.Start stamps a start time for a name, Stop
 * stamps the stop time and keeps a copy in a short per-name history, and GetTime averages that
 * history in whole milliseconds. All state lives in static dictionaries shared by every caller,
 * and Stop needs an earlier Start for the same name.
 */
using System;
using System.Collections.Generic;


using Cricket.Main.GameObject;

namespace Cricket.Main
{
    public class Profile
    {
        public string ID;
        public DateTime Start;
        public DateTime Stop;

        /// <summary>
        /// The window stores copies because the Profile in instance is reused and overwritten by
        /// the next Start and Stop.
        /// </summary>
        public Profile Copy()
        {
            Profile r = new Profile();
            r.ID = ID;
            r.Start = Start;
            r.Stop = Stop;
            return r;
        }

        public int Time
        {
            get { return (int)(Stop - Start).TotalMilliseconds; }
        }
    }

    public class Profiler
    {
        public static Dictionary<string, Profile> instance = new Dictionary<string, Profile>();
        public static Dictionary<string, List<Profile>> window = new Dictionary<string, List<Profile>>();

        public static void Dump(string key)
        {
            Console.WriteLine();
            Console.WriteLine(key + " : " + GetTime(key));
            Console.WriteLine();
        }

        public static void Dump()
        {
            Console.WriteLine();
            foreach (string key in window.Keys)
            {
                Console.WriteLine(key + " : " + GetTime(key));
            }
            Console.WriteLine();
        }

        public static void Start(string name)
        {
            if (!instance.ContainsKey(name))
                instance.Add(name, new Profile { ID = name, Start = DateTime.Now });
            else
                instance[name].Start = DateTime.Now;
        }

        public static void Stop(string name)
        {
            instance[name].Stop = DateTime.Now;
            if (!window.ContainsKey(name))
                window.Add(name, new List<Profile>());

            // Trimming happens before the add, so a name can hold up to 11 samples.
            while (window[name].Count > 10)
            {
                window[name].RemoveAt(0);
            }
            window[name].Add(instance[name].Copy());
        }

        public static int GetTime(string name)
        {
            int ret = 0;

            for (int i = 0; i < window[name].Count; ++i)
                ret += window[name][i].Time;

            // Integer average: samples of 3, 4 and 4 ms give 11 / 3 = 3.
            ret /= window[name].Count;

            return ret;
        }

        public static int GetGroupTime(string name)
        {
            // Names are split on commas without trimming, so "a, b" looks up " b"; the result is
            // the sum of each name's average.
            string[] sp = name.Split(',');
            int ret = 0;

            for (int i = 0; i < sp.Length; ++i)
            {
                ret += GetTime(sp[i]);
            }

            return ret;
        }
    }
}
