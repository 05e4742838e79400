/*
 * Loads surnames grouped by location from a text file and hands out random picks. Load clears the
 * table and reads lines in sequence. A line containing a comma starts a new group of location
 * keys. Each following line without a comma holds '/'-separated names, which are case-normalised
 * by Cleanup and added to every location in the current group. GetName and GetSurnames then look
 * names up by the exact location key.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
	public class SurnameManager
	{
		private Dictionary<String, List<String>> Names { get; set; }

		private static SurnameManager manager = null;

		/// <summary>
		/// Seeded once from the clock ticks truncated to int, and shared by every GetName call.
		/// </summary>
		private static Random r = new Random((int)DateTime.Now.Ticks);

		public static SurnameManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new SurnameManager();
				}

				return manager;
			}
		}

		public SurnameManager()
		{
			Names = new Dictionary<String, List<String>>();
		}

		public List<String> GetSurnames(String location)
		{
			return Names[location];
		}

		/// <summary>
		/// r.Next() is never negative, so the modulo gives an index in 0..Count-1. A location with
		/// no names divides by zero, and an unknown location throws KeyNotFoundException.
		/// </summary>
		public String GetName(String location)
		{
			return Names[location][r.Next() % Names[location].Count];
		}

		/// <summary>
		/// Upper-cases the first character and any character after a space or hyphen, and
		/// lower-cases the rest. For example, "o'BRIEN-JONES" becomes "O'brien-Jones". An empty
		/// name returns an empty string.
		/// </summary>
		private String Cleanup(String name)
		{
			String s = "";

			for (int i = 0; i < name.Length; i++)
			{
				if (i == 0 || name[i-1] == ' ' || name[i-1] == '-')
				{
					s += Char.ToUpper(name[i]);
				}
				else
				{
					s += Char.ToLower(name[i]);
				}
			}

			return s;
		}

		public void Load(String filename)
		{
			Names.Clear();

			StreamReader k = new StreamReader(filename);
			List<String> locations = new List<string>();

			while (!k.EndOfStream)
			{
				String s = k.ReadLine();

				// Blank header entries are skipped, but a kept entry is used as the key untrimmed,
				// so "England, Wales" gives the key " Wales". A location repeated across headers
				// makes Add throw.
				if (s.IndexOf(",") != -1)
				{
					String[] split = s.Split(',');
					locations.Clear();

					for (int i = 0; i < split.Length; i++)
					{
						if (split[i].Trim().Length > 0)
						{
							Names.Add(split[i], new List<String>());
							locations.Add(split[i]);
						}
					}
				}
				else
				{
					// Name lines read before any header find an empty locations list and are
					// dropped. A blank line adds an empty string to each current location.
					String[] split = s.Split('/');

					for (int i = 0; i < split.Length; i++)
					{
						for (int j = 0; j < locations.Count; j++)
						{
							Names[locations[j]].Add(Cleanup(split[i].Trim()));
						}
					}
				}
			}

			k.Close();
		}
	}
}
