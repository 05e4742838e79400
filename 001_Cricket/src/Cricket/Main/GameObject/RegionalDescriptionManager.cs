/*
 * Reads countries, their currency, and their teams grouped by level from a text file. It then
 * makes per-call team names by filling the "$x" placeholder with modifier words. Load must run
 * before GenerateTeamNames, because GenerateTeamNames indexes the country and level directly. The
 * manager indexes teams twice: by country and level for name generation, and by team name through
 * NamedList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Cricket.Main.GameObject
{
	public class RegionalDescriptionManager
	{
		private static RegionalDescriptionManager manager;

		public static RegionalDescriptionManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new RegionalDescriptionManager();
				}

				return manager;
			}
		}

		/// <summary>
		/// Country to level to the teams at that level, in file order.
		/// </summary>
		protected Dictionary<string, Dictionary<int, List<RegionalDescription>>> list;
		protected Dictionary<string, RegionalDescription> namedList;
		/// <summary>
		/// Replacement words for the "$x" placeholder in team names.
		/// </summary>
		protected List<string> modifiers;
		/// <summary>
		/// Country to a two-element array: the symbol string and the value float. Only a country's
		/// first appearance in the file records these.
		/// </summary>
		public Dictionary<string, Object[]> currency;

		public Dictionary<string, RegionalDescription> NamedList { get { return namedList; } }

		public RegionalDescriptionManager()
		{
			list = new Dictionary<string, Dictionary<int, List<RegionalDescription>>>();
			namedList = new Dictionary<string, RegionalDescription>();
			modifiers = new List<string>();
			currency = new Dictionary<string, object[]>();
		}

		/// <summary>
		/// Returns each team's file name mapped to its generated name. Within one call, each "$x"
		/// name gets a different modifier, because the indices already drawn are kept in used.
		/// Names without "$x" map to themselves. If two teams share a file name, the first result
		/// is kept.
		/// </summary>
		public Dictionary<string, string> GenerateTeamNames(string country, int level)
		{
			Random random = new Random((int)DateTime.Now.Ticks);
			Dictionary<string, string> ret = new Dictionary<string, string>();
			List<int> used = new List<int>();

			for (int i = 0; i < list[country][level].Count; ++i)
			{
				string name = list[country][level][i].Name;
				string orig = name;

				if (name.IndexOf("$x") != -1)
				{
					int r = random.Next() % modifiers.Count;

					while (used.Contains(r))
					{
						r = random.Next() % modifiers.Count;
					}

					string mod = modifiers[r];
					used.Add(r);
					name = name.Replace("$x", mod);
				}

				if (!ret.ContainsKey(orig))
				{
					ret.Add(orig, name);
				}
			}

			return ret;
		}

		public void Load(string filename)
		{
			// currency is cleared too, so a reload starts fresh.
			currency.Clear();
			modifiers.Clear();
			list.Clear();
			namedList.Clear();
			StreamReader sr = new StreamReader(filename);

			// The file may repeat whole blocks, each holding a modifier list and then a country
			// list. Later blocks append to the collections already built.
			while (!sr.EndOfStream)
			{
				int count = int.Parse(sr.ReadLine());

				for (int i = 0; i < count; ++i)
				{
					modifiers.Add(sr.ReadLine());
				}

				count = int.Parse(sr.ReadLine());

				for (int i = 0; i < count; ++i)
				{
					string country = sr.ReadLine();

					string symbol = sr.ReadLine();
					float value = float.Parse(sr.ReadLine(), CultureInfo.InvariantCulture);

					// This is the number of level groups that follow for this country. Each group
					// is a level number and a team count, and each team takes four lines.
					int lines = int.Parse(sr.ReadLine());

					if (!list.ContainsKey(country))
					{
						list.Add(country, new Dictionary<int, List<RegionalDescription>>());
						currency.Add(country, new object[] { symbol, value });
					}

					for (int l = 0; l < lines; ++l)
					{
						int level = int.Parse(sr.ReadLine());
						int teamCount = int.Parse(sr.ReadLine());

						if (!list[country].ContainsKey(level))
						{
							list[country].Add(level, new List<RegionalDescription>());
						}

						for (int j = 0; j < teamCount; ++j)
						{
							RegionalDescription team = new RegionalDescription();
							team.Country = country;
							team.Name = sr.ReadLine();
                            team.Animation = sr.ReadLine();
                            team.Sheet = sr.ReadLine();
							team.Homeground = sr.ReadLine();

							// If a team name repeats, namedList.Add throws and the message is
							// printed. By then the team is already in its level list, so it
							// appears there while NamedList keeps the earlier team.
							try
							{
								list[country][level].Add(team);
								namedList.Add(team.Name, team);
							}
							catch (Exception ex)
							{
								Console.Write(ex.Message);
							}
						}
					}
				}
			}

			sr.Close();
		}
	}
}
