/*
 * Loads a catalogue of equipment from a line-based text file, groups it by equipment type and then
 * by name, and can write it back out. Load reads the per-type base values first and uses them to
 * set each item's Cost. GetDefaultEquipment then picks the cheapest name of a type. Save writes
 * names, types and modifiers but not costs, because Load recomputes costs from the modifiers.
 */
using System.Collections.Generic;
using System.IO;

namespace Cricket.Main.GameObject
{
	public class EquipmentDescriptionManager
	{
		private static EquipmentDescriptionManager manager;

		public static EquipmentDescriptionManager Instance
		{
			get
			{
				if (manager == null)
				{
                    manager = new EquipmentDescriptionManager();
				}

				return manager;
			}
		}

		/// <summary>
		/// Type to item name to description. A type has an entry only if Load read at least one
		/// item of that type.
		/// </summary>
		protected Dictionary<EquipmentDescription.EQUIPMENT_TYPE, Dictionary<string, EquipmentDescription>> list;
		private float[] baseCost;

		public EquipmentDescriptionManager()
		{
			list = new Dictionary<EquipmentDescription.EQUIPMENT_TYPE, Dictionary<string, EquipmentDescription>>();
		}

		public Dictionary<EquipmentDescription.EQUIPMENT_TYPE, Dictionary<string, EquipmentDescription>> List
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

		/// <summary>
		/// Returns the name of the lowest-cost item of the type. On a cost tie the first item the
		/// enumeration reaches wins, because the test is a strict less-than. The method returns
		/// null if the type has no items. It throws if the type has no entry at all.
		/// </summary>
		public string GetDefaultEquipment(EquipmentDescription.EQUIPMENT_TYPE type)
		{
			int m = int.MaxValue;
			string ret = "";

			foreach (string name in list[type].Keys)
			{
				if (list[type][name].Cost < m)
				{
					m = list[type][name].Cost;
					ret = name;
				}
			}

			if (ret.Length > 0)
			{
				return ret;
			}

			return null;
		}

		/// <summary>
		/// Writes the base-value count, then each base value, then three lines per item: name, type
		/// as an integer, and modifier. This is the layout Load expects.
		/// </summary>
		public void Save(string filename)
		{
			StreamWriter sw = new StreamWriter(filename);
			sw.WriteLine(baseCost.Length);

			for (int i = 0; i < baseCost.Length; ++i)
			{
				sw.WriteLine(baseCost[i]);
			}

			foreach (EquipmentDescription.EQUIPMENT_TYPE type in list.Keys)
			{
				foreach (string name in list[type].Keys)
				{
					sw.WriteLine(name);
					sw.WriteLine((int)type);
					sw.WriteLine(list[type][name].Modifier);
				}
			}

			sw.Close();
		}

		/// <summary>
		/// Replaces the whole catalogue. Base values must come before any item lines, because costs
		/// are computed from them.
		/// </summary>
		public void Load(string filename)
		{
			list.Clear();
			StreamReader sr = new StreamReader(filename);

			int BCC = int.Parse(sr.ReadLine());
			baseCost = new float[BCC];

			for (int i = 0; i < baseCost.Length; ++i)
			{
				baseCost[i] = float.Parse(sr.ReadLine());
			}

			while (!sr.EndOfStream)
			{
				string name = sr.ReadLine();

				// A blank line is skipped on its own, so blank lines between items do no harm.
				if (name.Length > 0)
				{
					EquipmentDescription.EQUIPMENT_TYPE type = (EquipmentDescription.EQUIPMENT_TYPE)int.Parse(sr.ReadLine());
					float modifier = float.Parse(sr.ReadLine());
					// The cast truncates. For example, a base value of 10 and a modifier of 0.33
					// give 10 × 0.33 × 2.5 = 8.25, so the cost is 8.
					int cost = (int)(baseCost[(int)type] * modifier * 2.5f);

					EquipmentDescription obj = new EquipmentDescription();
					obj.Name = name;
					obj.Modifier = modifier;
					obj.Cost = cost;
					obj.Type = type;

					if (!list.ContainsKey(type))
					{
						list.Add(type, new Dictionary<string, EquipmentDescription>());
					}

					// If a name appears twice under the same type, the first entry is kept.
					if (!list[type].ContainsKey(name))
					{
						list[type].Add(name, obj);
					}
				}
			}

			sr.Close();
		}
	}
}
