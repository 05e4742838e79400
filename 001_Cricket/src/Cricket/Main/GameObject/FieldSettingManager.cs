/*
 * Keeps the named fielding placements in one shared manager that the Instance property creates on
 * first use. The first read of Instance loads a table of named points into Position. Add builds a
 * FieldSetting from names in that table, with Z set to 0. Load and Save use a text format: a count
 * line, then for each setting a name line and nine comma-separated x,y,z,w lines in invariant
 * culture. Index keeps a selection inside the list, and Valid reports whether it points at an
 * entry.
 */
namespace Cricket.Main.GameObject
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using System.Linq;
	using System.IO;
	using Cricket.Utility.Maths;

	public class FieldSettingManager
	{
		/// <summary>
		/// This is created and filled on the first read of Instance. A manager built with the
		/// public constructor has no Position table, so Add with any point names fails on it.
		/// </summary>
		private static FieldSettingManager manager;
		protected List<FieldSetting> list;
		private int idx;
		private bool valid;
		
		private Dictionary<string, float[]> position;

		public static FieldSettingManager Instance
		{
			get
			{
				if (manager == null)
				{
					manager = new FieldSettingManager();
					manager.LoadPositions(@".\data\positions.bdb");
				}
				return manager;
			}
		}

		public Dictionary<string, float[]> Position { get { return this.position; }  }

		public FieldSettingManager()
		{
			list = new List<FieldSetting>();
		}

		private void LoadPositions(string name)
		{
			// Each line is key;a;b;c;d, parsed in the current culture, unlike Load and Save. A
			// repeated key makes Dictionary.Add throw, as does a line with fewer than five fields.
			StreamReader rdr = new StreamReader(name);
			this.position = new Dictionary<string, float[]>();
			while(!rdr.EndOfStream)
			{
				string line  = rdr.ReadLine();
				string[] parts = line.Split(new char[] {';'});
				if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
				{
					GameInstance.NOPLn(line);
				}
				this.position.Add(parts[0], new float[4]);
				this.position[parts[0]][0] = float.Parse(parts[1]);
				this.position[parts[0]][1] = float.Parse(parts[2]);
				this.position[parts[0]][2] = float.Parse(parts[3]);
				this.position[parts[0]][3] = float.Parse(parts[4]);
			}
			rdr.Close();

		}

		/// <summary>
		/// Linear search that returns the first setting whose name compares equal, or null when
		/// none does.
		/// </summary>
		public FieldSetting GetField(string name)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Name.CompareTo(name) == 0)
					return list[i];
			}
			return null;
		}

		public bool Valid
		{
			get
			{
				return valid;
			}
		}

		public int Index
		{
			get
			{
				return idx;
			}
			// Out-of-range values are clamped, not rejected. With three settings, 7 becomes 2 and
			// -4 becomes 0. With an empty list, 0 is then lowered to -1, so Valid becomes false.
			set
			{
				this.idx = value;
				if (idx < 0)
					idx = 0;
				if (idx > list.Count - 1)
					idx = list.Count - 1;
				valid = (idx > -1 && idx < list.Count);
			}
		}

		public FieldSetting GetField(int idx)
		{
			return (FieldSetting) list[idx];
		}

		public List<FieldSetting> List
		{
			get
			{
				return list;
			}
			set
			{
				this.list = value;
			}
		}

		/// <summary>
		/// Does nothing when a setting with this name already exists. Each name in positions must
		/// be a key of the Position table, or the lookup throws.
		/// </summary>
		public void Add(string name, string[] positions)
		{
			bool found = false;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Name.CompareTo(name) == 0)
				{
					found = true;
					break;
				}
			}
			
			if (!found)
			{
				FieldSetting f = new FieldSetting();
				f.Name = name;
				for (int i = 0; i < positions.Length; i++)
				{
					f.Position.Add(new Vector3D(position[positions[i]]));
					f.Position[i].Z = 0.0f;
				}
				list.Add(f);
			}
		}

		public void Load(string filename)
		{
			StreamReader rdr = new StreamReader(filename);
			// Read settings are added after those already in the list, with no check for repeated
			// names. Each setting must have exactly nine point lines.
			int count = int.Parse(rdr.ReadLine());
			for (int i = 0; i < count; i++)
			{
				FieldSetting f = new FieldSetting();
				string settingName = rdr.ReadLine();
				f.Name = settingName;
				for (int j = 0; j < 9; j++)
				{
					string line  = rdr.ReadLine();
					string[] parts = line.Split(new char[] { ',' });
					f.Position.Add(new Vector3D(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture)));
				}
				list.Add(f);
			}
			rdr.Close();
		}

		/// <summary>
		/// Reads settings in file order until one is named field, stores it over the list entry
		/// with that name, then stops. If the list has no such entry, the setting is dropped.
		/// </summary>
		public void Load(string filename, string field)
		{
			StreamReader rdr = new StreamReader(filename);
			int count = int.Parse(rdr.ReadLine());
			for (int i = 0; i < count; i++)
			{
				FieldSetting f = new FieldSetting();
				string settingName = rdr.ReadLine();
				f.Name = settingName;
				for (int j = 0; j < 9; j++)
				{
					string line  = rdr.ReadLine();
					string[] parts = line.Split(new char[] { ',' });
					f.Position.Add(new Vector3D(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture)));
				}
				if (settingName.CompareTo(field) == 0)
				{
					for (int s = 0; s < list.Count; s++)
					{
						if (list[s].Name.CompareTo(field) == 0)
						{
							list[s] = f;
							break;
						}
					}
					break;
				}
			}
			rdr.Close();

		}

		/// <summary>
		/// Only the first nine points of each setting are written. A setting with fewer than nine
		/// makes the indexer throw partway through the file.
		/// </summary>
		public void Save(string filename)
		{
			StreamWriter wtr = new StreamWriter(filename);
			wtr.WriteLine(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				wtr.WriteLine(list[i].Name);
				for (int j = 0; j < 9; j++)
				{
					wtr.WriteLine(list[i].Position[j].X.ToString(CultureInfo.InvariantCulture) + "," + list[i].Position[j].Y.ToString(CultureInfo.InvariantCulture) + "," + list[i].Position[j].Z.ToString(CultureInfo.InvariantCulture) + "," + list[i].Position[j].W.ToString(CultureInfo.InvariantCulture));
				}
			}
			wtr.Close();
		}
	}

	public class FieldSetting
	{
		private string name;
		private List<Vector3D> position;
		
		public FieldSetting()
		{
			name = "Default";
			position = new List<Vector3D>();
		}
		
		public string Name { get { return name; } set { name = value; } }
		
		public List<Vector3D> Position { get { return position; } set { position = value; } }
	}
}
